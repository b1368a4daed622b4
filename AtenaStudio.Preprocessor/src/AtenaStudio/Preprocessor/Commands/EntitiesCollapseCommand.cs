/*
 * Runs the collapse operation on selected geometry, either interactively or by replaying a
 * recorded script. DoExecute picks the path from its parameter: null starts interaction, a string
 * goes to an empty command-line handler, and an EntitiesGroup is replayed. Interactive Apply and
 * script replay both call CmdHelperFunctions.CollapseSeparateCopySelectedGeometry with true as its
 * second argument. That is the argument the separate command takes from RespectLayers. When the
 * helper reports changes, each path records a script built from the helper's output group.
 * _collapsedCount adds up these changes across Apply calls, and Exit reports the total.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
    using Commands = AtenaStudio.Localization.Commands;

    /// <summary>
    /// Command used for collapsing the selected geometry.
    /// </summary>
    public sealed class EntitiesCollapseCommand : CADCommand, IScriptable, ISelectGeometryCommand
    {
        #region Singleton

        /// <summary>
        /// Holds instance of this command class.
        /// </summary>
        private static readonly EntitiesCollapseCommand _instance = new EntitiesCollapseCommand();

        /// <summary>
        /// Gets instance of this class.
        /// </summary>
        public static EntitiesCollapseCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Singleton

        #region Fields

        /// <summary>
        /// Holds number of collapsed geometry during this activating of command.
        /// </summary>
        private int _collapsedCount;

        /// <summary>
        /// The setter acts only on a real change. Switching it on reruns ReactOnSelectionChange so
        /// the current selection is filtered at once. Switching it off leaves the selection as it
        /// is.
        /// </summary>
        public bool SelectOnlyDuplicities
        {
            get { return _selectOnlyDuplicities; }
            set
            {
                if (_selectOnlyDuplicities != value)
                {
                    _selectOnlyDuplicities = value;
                    if(_selectOnlyDuplicities)
                        ReactOnSelectionChange();
                }
            }
        }
        /// <summary>
        /// Defaults to false, so duplicity filtering is off until the settings turn it on.
        /// </summary>
        bool _selectOnlyDuplicities;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Private confstructor.
        /// </summary>
        private EntitiesCollapseCommand()
            : base(Commands.EntitiesCollapseUndoRedo)
        {
            // The start format receives the confirm/escape hint in startInteraction, and the end
            // format receives _collapsedCount in Exit.
            _startInformation = Commands.EntitiesCollapseStartInformationFmt;
            _endInformation = Commands.EntitiesCollapseEndInformationFmt;
        }

        #endregion Constructors

        #region Help Methods

        /// <summary>
        /// Called at command evoking.
        /// Processes evoking command parameters or starts interactive mode. 
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // User interaction!
            if (parameter == null)
            {
                startInteraction();
                return;
            }

            // Command line!
            if (parameter is string)
            {
                processCommandLine((parameter as string));
                return;
            }

            // Script!
            if (parameter is EntitiesGroup)
            {
                // T is object here; processScript casts it back to EntitiesGroup. Parameters of
                // any other type fall through and do nothing.
                processScript<object>(parameter);
                return;
            }
        }

        /// <summary>
        /// Actives if the non-empty selection is changed and set an appropriate command model in relation to it.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // The filter below changes the selection itself, which would call back into this
            // method. The flag set around it stops that recursion.
            if (DontReactOnSelectionChange)
                return;

            if (SelectOnlyDuplicities)
            {
                DontReactOnSelectionChange = true;
                DataCenter.Instance.FilterOnlySelectedGmDuplicities(null);
                RaiseForceToRedraw();
                DontReactOnSelectionChange = false;
            }
            // Raised on every call that passes the guard, whether or not filtering ran.
            RaiseGeometrySelectionWasChanged();
        }

        /// <summary>
        /// Called at command evoking.
        /// Prepares all or performs interaction steps. 
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();

            MessageCenter.Instance.StartEventMessageWithoutTime(String.Format(_startInformation, String.Format("{0}, {1}", Commands.EnterToConfirm, Commands.EscapeToLeave)));
            // Reset once per activation; Apply adds to it, so the count covers every Apply until
            // Exit.
            _collapsedCount = 0;

            SelectionManager.Instance.SetCanChangeSelectionEntityType(true);
            // Restores the selection entity type that Exit saved through SaveSelectionType at the
            // end of the previous activation.
            this.SelectAccordingToSavedSelectionType();

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.EntitiesCollapse);

            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Processes notion from the command line.
        /// </summary>
        protected override void processCommandLine(string text)
        {

        }

        protected override void processScript<T>(T parameter)
        {
            var geometryToSeparates = (parameter as EntitiesGroup);

            // The selection is replaced by exactly the scripted objects, because the helper works
            // on the current selection.
            DataCenter.Instance.UnselectAll();
            foreach (var geom in geometryToSeparates.GmObjects)
                geom.Select();

            // The message log is active only while the helper runs, in this path and in Apply.
            CcMessageLog.Active = true;
            CmdHelperFunctions.CollapseSeparateCopySelectedGeometry(this, true, out int numberOfChanged, out EntitiesGroup newGeometryGroup);
            CcMessageLog.Active = false;

            // A script is recorded only when something changed, so empty replays leave the history
            // untouched.
            if (numberOfChanged > 0)
            {
                string script = ToScript(newGeometryGroup);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }

            // A script replay is one-shot: the command exits right after it.
            Exit();
        }

        /// <summary>
        /// Performs the active command.
        /// </summary>
        public override void Apply()
        {
            base.Apply();
            // With an empty selection, Apply stops after base.Apply. No stamp, script, undo notice
            // or redraw events are produced.
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
                return;

            // The stamp is taken before the helper runs, but SendUndoSaved below is sent only if
            // the helper changed something.
            NewStamp();

            CcMessageLog.Active = true;

            bool originalState = ActiveState.CursorInteracting;
            // Cursor interaction is turned off for the helper call and then restored to its
            // earlier value, not forced back to true.
            ActiveState.CursorInteracting = false;
            CmdHelperFunctions.CollapseSeparateCopySelectedGeometry(this, true, out int numberOfChanged, out EntitiesGroup oldGeometryGroup);
            ActiveState.CursorInteracting = originalState;

            CcMessageLog.Active = false;

            // Example: two Apply calls changing 3 and 2 objects make Exit report 5.
            _collapsedCount += numberOfChanged;
            if (numberOfChanged > 0)
            {
                string script = ToScript(oldGeometryGroup);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                SendUndoSaved(this);
            }

            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        /// <summary>
        /// Escape command.
        /// </summary>
        public override void Escape()
        {
            // Escape checks selected curves, not all selected objects. With none selected it
            // exits; otherwise it only unmarks and the command stays active.
            if (DataCenter.Instance.SelectedGmCurves.Count() == 0)
            {
                Exit();
                return;
            }

            // Selection reactions are suppressed while unmarking so that ReactOnSelectionChange
            // does not rerun the duplicity filter.
            DontReactOnSelectionChange = true;

            RaiseUnmarkedAll();

            DontReactOnSelectionChange = false;
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Prepares command to exit state.
        /// </summary>
        public override void Exit()
        {
            // The end message is skipped during scripting, so script replay, which also calls
            // Exit, reports no count.
            if (!ActiveState.Scripting)
                MessageCenter.Instance.EndEventMessageWithoutTime(String.Format(_endInformation, _collapsedCount));

            this.SaveSelectionType();

            base.Exit();
        }

        /// <summary>
        /// Undo last action.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            // Both undo and redo act through the stamp on DataCenter's collections and then force
            // a redraw.
            UndoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Redoes the last undone action.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }

        #endregion Help Methods

        #region ISelectGeometryCommand

        public SelectionEntityType SavedSelectionType { get; set; }

        #endregion
        #region IScriptable

        private readonly string _selectGeometryPrompt = Commands.SelectGeometryToCollapse;
        /// <summary>
        /// Returns null for anything other than an EntitiesGroup. When the body is not empty, its
        /// first two characters are dropped; the separate command keeps them after its
        /// respectLayers value.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is EntitiesGroup)
            {
                var geometry = parameter as EntitiesGroup;

                string text = string.Empty;
                text += ScriptHelper.CreateScriptBodyFromSelectedGeometryGroup(geometry);
                if (text != string.Empty)
                    text = text.Remove(0, 2);
                return ScriptManager.CreateScript(GetType().Name, text);
            }
            return null;
        }

        /// <summary>
        /// Accepts exactly six arguments, all read as geometry starting at index 0; any other count
        /// returns false with a null result.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 6)
            {
                int i = 0;
                var geometry = new EntitiesGroup();
                ScriptHelper.FillGeometryGroupAccordingToScriptArguments(geometry, args, ref i);
                result = geometry;
                return true;
            }
            return false;
        }
        #endregion IScriptable
    }
}
