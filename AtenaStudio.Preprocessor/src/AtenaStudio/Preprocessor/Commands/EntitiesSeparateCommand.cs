/*
 * Runs the separate operation on selected geometry, interactively or from a script, using the same
 * shared helper as the collapse command. DoExecute sends null to startInteraction, a string to an
 * empty command-line handler, and a Tuple of EntitiesGroup and bool to script replay. Apply and
 * script replay both stop early when DataCenter.CheckDemoModeLimits(0) fails. Otherwise they pass
 * a respect-layers flag to CmdHelperFunctions.CollapseSeparateCopySelectedGeometry. When the
 * helper reports changes, they record a script that stores that flag alongside the output group,
 * so replay uses the same value. _newCount adds up changes until Exit reports it.
 */
using System;
using System.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Commands
{
    using Commands = AtenaStudio.Localization.Commands;

    /// <summary>
    /// Command used for "opening" or "collapsing" curves on their ends.
    /// </summary>
    public sealed class EntitiesSeparateCommand : CADCommand, IScriptable, ISelectGeometryCommand
    {
        #region Singleton

        /// <summary>
        /// Holds instance of command.
        /// </summary>
        static private readonly EntitiesSeparateCommand _instance = new EntitiesSeparateCommand();

        /// <summary>
        /// Gets instance of command.
        /// </summary>
        static public EntitiesSeparateCommand Instance
        {
            get { return _instance; }
        }

        #endregion Signleton

        #region Fields

        /// <summary>
        /// Gets or sets the the current value which sets whether the command takes into acount layers or not.
        /// </summary>
        public bool RespectLayers = true;

        /// <summary>
        /// Holds number of separated geometry during this activating of command.
        /// </summary>
        private int _newCount;

        /// <summary>
        /// Holds prompt used during command.
        /// </summary>
        private readonly string _selectGeometryPrompt = Commands.SelectGeometryToSeparate;

        #endregion Fields

        #region Init

        /// <summary>
        /// Private constructor.
        /// </summary>
        private EntitiesSeparateCommand()
            : base(Commands.EntitiesSeparateUndoRedo)
        {
            // The start format receives the confirm/escape hint; the end format receives
            // _newCount.
            _startInformation = Commands.EntitiesSeparateStartInformationFmt;
            _endInformation = Commands.EntitiesSeparateEndInformationFmt;
        }

        #endregion Init

        #region Commands Interface

        /// <summary>
        /// Performs the command.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // User interaction
            if (parameter == null)
            {
                startInteraction();
                return;
            }

            // Command line
            if (parameter is string)
            {
                processCommandLine((parameter as string));
                return;
            }

            // Script
            if (parameter is Tuple<EntitiesGroup, bool>)
            {
                // A script parameter must be this exact tuple type; any other non-null, non-string
                // parameter is ignored.
                processScript<Tuple<EntitiesGroup, bool>>(parameter as Tuple<EntitiesGroup, bool>);
                return;
            }
        }

        /// <summary>
        /// Actives if the non-empty selection is changed and set an appropriate command model in relation to it.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // Unlike the collapse command, this defers to the base reaction and applies no
            // duplicity filtering.
            base.ReactOnSelectionChange();
            RaiseGeometrySelectionWasChanged();
        }

        /// <summary>
        /// Performs the command.
        /// </summary>
        public override void Apply()
        {
            base.Apply();
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
                return;
            // When the demo-mode check fails, Apply returns before taking a stamp, so nothing is
            // changed or recorded.
            if (!DataCenter.CheckDemoModeLimits(0))
                return;

            NewStamp();
            CcMessageLog.Active = true;

            bool originalState = ActiveState.CursorInteracting;
            ActiveState.CursorInteracting = false;
            // Cursor interaction is off only for this call and then goes back to its earlier
            // value.
            CmdHelperFunctions.CollapseSeparateCopySelectedGeometry(this, RespectLayers, out int numberOfChanged, out EntitiesGroup oldGeometryGroup);
            ActiveState.CursorInteracting = originalState;

            CcMessageLog.Active = false;

            // Example: Apply calls changing 4 and then 0 objects leave _newCount at 4. The second
            // call records no script and sends no undo notice.
            _newCount += numberOfChanged;

            if (numberOfChanged > 0)
            {
                // The script stores RespectLayers as it is now, so a later replay reproduces this
                // call even if the field has changed since.
                string script = ToScript(new Tuple<EntitiesGroup, bool>(oldGeometryGroup, RespectLayers));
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
            // With nothing selected, Escape ends the command; otherwise it only clears marks and
            // stays active.
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
            {
                Exit();
                return;
            }

            // Selection reactions are muted while unmarking, then re-enabled before the redraw.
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
            // The end message is suppressed while scripting, because script replay also calls
            // Exit.
            if (!ActiveState.Scripting)
                MessageCenter.Instance.EndEventMessageWithoutTime(String.Format(_endInformation, _newCount));

            // Saves the selection entity type that startInteraction restores on the next
            // activation.
            this.SaveSelectionType();

            base.Exit();
        }

        #endregion Commands Interface

        #region Help Methods

        /// <summary>
        /// Called at command evoking.
        /// Prepare all or performs interaction steps.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();

            // Runs before any message or selection setup.
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            MessageCenter.Instance.StartEventMessageWithoutTime(String.Format(_startInformation, String.Format("{0}, {1}", Commands.EnterToConfirm, Commands.EscapeToLeave)));
            this.SelectAccordingToSavedSelectionType();
            SelectionManager.Instance.SetCanChangeSelectionEntityType(true);
            ShowPrompt(_selectGeometryPrompt);
            // Zeroed on every activation, so counts never carry over between activations.
            _newCount = 0;

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.EntitiesSeparate);

            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Processes the notion from the command line.
        /// </summary>
        protected override void processCommandLine(string text)
        {

        }

        /// <summary>
        /// Processes the notion from the script.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            // A failed demo-mode check returns before selecting, changing or calling Exit.
            if (!DataCenter.CheckDemoModeLimits(0))
                return;
            // The flag comes from the script tuple, not from RespectLayers, so replay leaves the
            // public field unchanged.
            var args = (parameter as Tuple<EntitiesGroup, bool>);
            var geometryToSeparates = args.Item1;
            var respectLayers = args.Item2;

            // The selection is replaced by the scripted objects, because the helper acts on the
            // current selection.
            DataCenter.Instance.UnselectAll();
            foreach (var geom in geometryToSeparates.GmObjects)
                geom.Select();

            CcMessageLog.Active = true;

            CmdHelperFunctions.CollapseSeparateCopySelectedGeometry(this, respectLayers, out int numberOfChanged, out EntitiesGroup newGeometryGroup);

            CcMessageLog.Active = false;
            // Only a replay that changes something is re-recorded in the script history.
            if (numberOfChanged > 0)
            {
                string script = ToScript(new Tuple<EntitiesGroup, bool>(newGeometryGroup, respectLayers));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }

            Exit();
        }

        #endregion Help Methods

        #region AdvancedUndoRedo

        /// <summary>
        /// Undo the last action.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Redo last undone action.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }

        #endregion AdvancedUndoRedo

        #region ISelectGeometryCommand

        public SelectionEntityType SavedSelectionType { get; set; }

        #endregion

        #region IScriptable

        /// <summary>
        /// Returns null for any other parameter type. The script text is the named respectLayers
        /// value followed by the whole geometry body.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<EntitiesGroup, bool>)
            {
                var arguments = (parameter as Tuple<EntitiesGroup, bool>);
                var geometry = arguments.Item1;
                var respectLayers = arguments.Item2;

                string text = ConvertHelper.ToStringSeparatedByComma(new object[] { respectLayers }, new string[] { "respectLayers" });
                text += ScriptHelper.CreateScriptBodyFromSelectedGeometryGroup(geometry);
                return ScriptManager.CreateScript(GetType().Name, text);
            }

            return null;
        }

        /// <summary>
        /// Expects seven arguments: index 0 is respectLayers and indexes 1 to 6 hold the geometry.
        /// A null flag falls back to true, while a flag that does not parse makes the whole parse
        /// fail. i is already 1 when the geometry is filled, so the geometry reading starts after
        /// the flag.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 7)
            {
                int i = 0;
                var respectLayersAsObj = args[i++];
                bool respectLayers = true;
                if (respectLayersAsObj != null)
                    if (!ParserHelper.TryParse(respectLayersAsObj.ToString(), out respectLayers))
                        return false;
                var geometry = new EntitiesGroup();
                ScriptHelper.FillGeometryGroupAccordingToScriptArguments(geometry, args, ref i);

                result = new Tuple<EntitiesGroup, bool>(geometry, respectLayers);
                return true;
            }
            return false;
        }

        #endregion IScriptable
    }
}
