/*
 * Swaps interfaces 2d that the user selects, types as ids, or passes in from a script, all through
 * one shared command instance. Interactive use begins in startInteraction, which limits selection
 * to interfaces 2d. Typed ids add to the selection, and an empty line calls Apply, which swaps the
 * current selection under a new undo stamp and reports it. A script passes a list straight to
 * processScript, which swaps under the running script's stamp and then exits. Every non-empty swap
 * goes through swapInterfaces2d, which calls TopologyModifier and then writes the matching script
 * to history; Undo and Redo replay a stamp across all DataCenter collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Collections;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>Interactive command to swap selected interface 2d(s).</summary>
    /// <seealso cref="AtenaStudio.Preprocessor.Commands.CADCommand" />
    /// <seealso cref="AtenaStudio.Preprocessor.Interfaces.IScriptable" />
    public sealed class Interfaces2dSwapCommand : CADCommand, IScriptable
    {
        #region Fields

        /// <summary>
        /// The only instance, built once by the static constructor; the constructor is private, so
        /// Instance is the one way to reach the command.
        /// </summary>
        private static readonly Interfaces2dSwapCommand _instance;
        
        /// <summary>Count of the swapped geometries.</summary>
        private int _swappedCount;
        /// <summary>
        /// Prompt asking for comma-separated ids; shown when interaction starts and again when
        /// Escape clears a non-empty selection.
        /// </summary>
        private readonly string _selectInterfaces2dPrompt = AtenaStudio.Localization.Commands.Interfaces2dSeparatedByComma;

        #endregion

        static Interfaces2dSwapCommand()
        {
            _instance = new Interfaces2dSwapCommand();
        }

        #region Properties

        public static Interfaces2dSwapCommand Instance
        {
            get { return _instance; }
        }

        #endregion

        /// <summary>Initializes a new instance of the <see cref="Interfaces2dSwapCommand"/> class.</summary>
        private Interfaces2dSwapCommand() : base(AtenaStudio.Localization.Commands.Interfaces2dSwapUndoRedo)
        {
            // The start text is a format string whose {0} receives the Enter and Escape hints in
            // startInteraction; the end text receives the session's swapped count in Exit.
            _startInformation = AtenaStudio.Localization.Commands.Interfaces2dSwapStartInfo;
            _endInformation = AtenaStudio.Localization.Commands.Interfaces2dSwapEndInfo;
        }

        #region Override Methods (CADCommand)

        /// <summary>Handles the execute.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <exception cref="NotImplementedException"></exception>
        protected override void DoExecute(object parameter)
        {
            // The parameter type chooses the path: null starts interactive mode, a string is a
            // command line (an empty one confirms), and a List<GmInterface2d> is a script argument
            // of the type TryParseScript returns; any other type throws.
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is string)
            {
                processCommandLine(parameter.ToString());
            }
            else if (parameter is List<GmInterface2d>)
            {
                processScript(parameter as List<GmInterface2d>);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>Reacts on selection change.</summary>
        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();
            // processCommandLine raises the same event after typed ids, so selection by clicking
            // and by typing both end in this notification.
            RaiseGeometrySelectionWasChanged();
        }

        /// <summary>Applies this instance.</summary>
        public override void Apply()
        {
            base.Apply();
            IEnumerable<GmInterface2d> selectedInterfaces2d = DataCenter.Instance.SelectedGmInterfaces2d;
            // An empty selection returns at once, with no stamp, message, undo entry or redraw.
            if (selectedInterfaces2d.Count() == 0)
            {
                return;
            }
            // A fresh stamp is created before the swap and handed to it, so the changes are tagged
            // with that stamp, which Undo and Redo later receive.
            NewStamp();
            swapInterfaces2d(selectedInterfaces2d, Stamp);

            if (selectedInterfaces2d.Count() > 0)
            {
                // Ids are listed in ascending order; a selection with ids 7 and 3 reports a count
                // of 2 and the ids 3 then 7, joined by ConvertHelper.
                var message = String.Format(
                    "Swapped interfaces 2d ({0}): {1}. ",
                    selectedInterfaces2d.Count(),
                    ConvertHelper.ToStringSeparatedByComma(
                        selectedInterfaces2d
                        .Select(s => s.Id)
                        .OrderBy(id => id)
                        .ToArray()));
                // Running total for the session, reset only in startInteraction and reported by
                // Exit; two applies of 2 and 3 interfaces give 5.
                _swappedCount += selectedInterfaces2d.Count();
                MessageCenter.Instance.SuccessMessage(message);
            }
            else
            {
                MessageCenter.Instance.InfoMessage("Nothing was done");
            }
            // After a swap the undo entry is saved first, then marks are cleared, the view is
            // redrawn and the applied event is raised.
            SendUndoSaved(this);
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        /// <summary>Escapes the action.</summary>
        public override void Escape()
        {
            // Checks all selected geometry, not only interfaces 2d: with nothing selected Escape
            // leaves the command, otherwise it only clears the selection and the command keeps
            // running.
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
            {
                this.Exit();
            }
            else
            {
                ShowPrompt(_selectInterfaces2dPrompt);
                // The flag is set just around RaiseUnmarkedAll and cleared right after, so only
                // this unmarking runs with it set.
                DontReactOnSelectionChange = true;
                RaiseUnmarkedAll();
                DontReactOnSelectionChange = false;
                RaiseWasEscaped();
                RaiseForceToRedraw();
            }
        }

        /// <summary>Exits from this instance.</summary>
        public override void Exit()
        {
            if (!ActiveState.Scripting)
            {
                // The end message with the session total is skipped while scripting; base.Exit
                // runs in both cases.
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _swappedCount));
            }
            base.Exit();
        }

        /// <summary>
        /// Undoes the specified stamp.
        /// </summary>
        /// <param name="stamp">Stamp information.</param>
        public override void Undo(CommandStamp stamp)
        {
            // The stamp is undone across every DataCenter collection, not only interfaces 2d, and
            // the view is redrawn afterwards.
            UndoAndLink(
                stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d,
                DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmLoadCases,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmSelections,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Redoes the specified stamp.
        /// </summary>
        /// <param name="stamp">Stamp information.</param>
        public override void Redo(CommandStamp stamp)
        {
            // Mirrors Undo: the same collections, in the same order, go to RedoAndLink.
            RedoAndLink(
                stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.GmInterfaces2d,
                DataCenter.Instance.GmInterfaces3d,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmLoadCases,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmSelections,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }
        #endregion

        #region IScriptable Members

        /// <summary>
        /// Only sequences of interfaces 2d become script; the body stores them under the key
        /// "interfaces2d", and the script is named after the class, Interfaces2dSwapCommand.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is IEnumerable<GmInterface2d>)
            {
                string scriptBody = ScriptHelper.CreateScriptBodyFromGeometryList(parameter as IEnumerable<GmInterface2d>, "interfaces2d");
                return ScriptManager.CreateScript(GetType().Name, scriptBody);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Exactly one argument is accepted and converted to a list of interfaces 2d; any other
        /// count or a failed conversion returns false with result left null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 1)
            {
                List<GmInterface2d> interfaces2d;
                if (ScriptHelper.TryConvertParameterToGeometryCollection(args[0], out interfaces2d))
                {
                    result = interfaces2d;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        #endregion

        /// <summary>Starts the interaction.</summary>
        protected override void startInteraction()
        {
            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, string.Format("{0}, {1}", AtenaStudio.Localization.Commands.EnterToConfirm, AtenaStudio.Localization.Commands.EscapeToLeave)));
            // Selection is limited to interfaces 2d and the entity type is locked, so clicks
            // during the command pick only these objects.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Interfaces2d, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            ShowPrompt(_selectInterfaces2dPrompt);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.Interfaces2dSwap);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmInterface2d);
            // The session total starts from zero each time interaction starts.
            _swappedCount = 0;
            // ToArray captures the selection before RaiseUnmarkedAll runs, because a lazy query
            // evaluated after the unmarking could see changed IsSelected values; the loop then
            // selects those interfaces again so they carry into the command.
            GmInterface2d[] selectedInterfaces2d = DataCenter.Instance.GmInterfaces2d.Where(s => s.IsSelected).ToArray();
            RaiseUnmarkedAll();
            foreach (var gm in selectedInterfaces2d)
            {
                gm.Select();
            }
            RaiseForceToRedraw();
        }

        /// <summary>Processes the command line.</summary>
        /// <param name="text">The text.</param>
        protected override void processCommandLine(string text)
        {
            // An empty line is the confirm step and runs Apply on the current selection.
            if (string.IsNullOrEmpty(text))
            {
                Apply();
                return;
            }
            // Ids are split on commas with empty pieces dropped, so "3,,5" gives "3" and "5"; ids
            // that fail to parse or match no interface 2d are skipped without a message, and each
            // match is selected without first clearing the selection.
            string[] idStrings = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var idString in idStrings)
            {
                GmInterface2d gm;
                if (ParserHelper.TryParseEntityFromId<GmInterface2d>(idString, DataCenter.Instance.GmInterfaces2d, out gm))
                {
                    gm.Select();
                }
            }
            RaiseGeometrySelectionWasChanged();
            RaiseForceToRedraw();
        }

        /// <summary>Processes the script.</summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="parameter">The parameter.</param>
        protected override void processScript<T>(T parameter)
        {
            // DoExecute calls this only with a List<GmInterface2d>, so the cast succeeds; the swap
            // uses the running script command's stamp instead of a new one, and the command exits
            // straight after.
            var interfaces2d = parameter as List<GmInterface2d>;
            swapInterfaces2d(interfaces2d, ActiveState.StampOfScriptExecuteCommand);
            Exit();
        }

        /// <summary>Swaps the interfaces2d.</summary>
        /// <param name="interfaces2d">The interfaces2d.</param>
        /// <param name="stamp">The stamp.</param>
        private void swapInterfaces2d(IEnumerable<GmInterface2d> interfaces2d, CommandStamp stamp)
        {
            // Empty input returns before TopologyModifier is called, so no script reaches history.
            if (interfaces2d.Count() == 0)
            {
                return;
            }
            TopologyModifier.SwapInterfaces2d(interfaces2d, stamp);
            // The script is built after the swap from the same sequence, so the history entry
            // names exactly the interfaces that were swapped.
            string script = ToScript(interfaces2d);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }
    }
}
