/*
 * Swaps interfaces 3d that the user selects, types as ids, or passes in from a script, all through
 * one shared command instance. Interactive use begins in startInteraction, which limits selection
 * to interfaces 3d. Typed ids add to the selection, and an empty line calls Apply, which swaps the
 * current selection under a new undo stamp and reports it. A script passes a list straight to
 * processScript, which swaps under the running script's stamp and then exits. Every non-empty swap
 * goes through swapInterfaces3d, which calls TopologyModifier and then writes the matching script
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
    /// <summary>Interactive command to swap selected interface 3d(s).</summary>
    /// <seealso cref="AtenaStudio.Preprocessor.Commands.CADCommand" />
    /// <seealso cref="AtenaStudio.Preprocessor.Interfaces.IScriptable" />
    public sealed class Interfaces3dSwapCommand : CADCommand, IScriptable
    {
        #region Fields

        /// <summary>
        /// The only instance, built once by the static constructor; the constructor is private, so
        /// Instance is the one way to reach the command.
        /// </summary>
        private static readonly Interfaces3dSwapCommand _instance;
        
        /// <summary>Count of the swapped geometries.</summary>
        private int _swappedCount;
        /// <summary>
        /// Prompt asking for comma-separated ids; shown when interaction starts and again when
        /// Escape clears a non-empty selection.
        /// </summary>
        private readonly string _selectInterfaces3dPrompt = AtenaStudio.Localization.Commands.Interfaces3dSeparatedByComma;

        #endregion

        static Interfaces3dSwapCommand()
        {
            _instance = new Interfaces3dSwapCommand();
        }

        #region Properties

        public static Interfaces3dSwapCommand Instance
        {
            get { return _instance; }
        }

        #endregion

        /// <summary>Initializes a new instance of the <see cref="Interfaces3dSwapCommand"/> class.</summary>
        private Interfaces3dSwapCommand() : base(AtenaStudio.Localization.Commands.Interfaces3dSwapUndoRedo)
        {
            // The start text is a format string whose {0} receives the Enter and Escape hints in
            // startInteraction; the end text receives the session's swapped count in Exit.
            _startInformation = AtenaStudio.Localization.Commands.Interfaces3dSwapStartInfo;
            _endInformation = AtenaStudio.Localization.Commands.Interfaces3dSwapEndInfo;
        }

        #region Override Methods (CADCommand)

        /// <summary>Handles the execute.</summary>
        /// <param name="parameter">The parameter.</param>
        /// <exception cref="NotImplementedException"></exception>
        protected override void DoExecute(object parameter)
        {
            // The parameter type chooses the path: null starts interactive mode, a string is a
            // command line (an empty one confirms), and a List<GmInterface3d> is a script argument
            // of the type TryParseScript returns; any other type throws.
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is string)
            {
                processCommandLine(parameter.ToString());
            }
            else if (parameter is List<GmInterface3d>)
            {
                processScript(parameter as List<GmInterface3d>);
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
            IEnumerable<GmInterface3d> selectedInterfaces3d = DataCenter.Instance.SelectedGmInterfaces3d;
            // An empty selection returns at once, with no stamp, message, undo entry or redraw.
            if (selectedInterfaces3d.Count() == 0)
            {
                return;
            }
            // A fresh stamp is created before the swap and handed to it, so the changes are tagged
            // with that stamp, which Undo and Redo later receive.
            NewStamp();
            swapInterfaces3d(selectedInterfaces3d, Stamp);

            if (selectedInterfaces3d.Count() > 0)
            {
                // Ids are listed in ascending order; a selection with ids 12 and 4 reports a count
                // of 2 and the ids 4 then 12, joined by ConvertHelper.
                var message = String.Format(
                    "Swapped interfaces 3d ({0}): {1}. ",
                    selectedInterfaces3d.Count(),
                    ConvertHelper.ToStringSeparatedByComma(
                        selectedInterfaces3d
                        .Select(s => s.Id)
                        .OrderBy(id => id)
                        .ToArray()));
                // Running total for the session, reset only in startInteraction and reported by
                // Exit; applies of 1 and 4 interfaces give 5.
                _swappedCount += selectedInterfaces3d.Count();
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
            // Checks all selected geometry, not only interfaces 3d: with nothing selected Escape
            // leaves the command, otherwise it only clears the selection and the command keeps
            // running.
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
            {
                this.Exit();
            }
            else
            {
                ShowPrompt(_selectInterfaces3dPrompt);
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
            // The stamp is undone across every DataCenter collection, not only interfaces 3d, and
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
        /// Only sequences of interfaces 3d become script; the body stores them under the key
        /// "interfaces3d", and the script is named after the class, Interfaces3dSwapCommand.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is IEnumerable<GmInterface3d>)
            {
                string scriptBody = ScriptHelper.CreateScriptBodyFromGeometryList(parameter as IEnumerable<GmInterface3d>, "interfaces3d");
                return ScriptManager.CreateScript(GetType().Name, scriptBody);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Exactly one argument is accepted and converted to a list of interfaces 3d; any other
        /// count or a failed conversion returns false with result left null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 1)
            {
                List<GmInterface3d> interfaces3d;
                if (ScriptHelper.TryConvertParameterToGeometryCollection(args[0], out interfaces3d))
                {
                    result = interfaces3d;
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
            // Selection is limited to interfaces 3d and the entity type is locked, so clicks
            // during the command pick only these objects.
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Interfaces3d, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            ShowPrompt(_selectInterfaces3dPrompt);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.Interfaces3dSwap);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmInterface3d);
            // The session total starts from zero each time interaction starts.
            _swappedCount = 0;
            // ToArray captures the selection before RaiseUnmarkedAll runs, because a lazy query
            // evaluated after the unmarking could see changed IsSelected values; the loop then
            // selects those interfaces again so they carry into the command.
            GmInterface3d[] selectedInterfaces3d = DataCenter.Instance.GmInterfaces3d.Where(s => s.IsSelected).ToArray();
            RaiseUnmarkedAll();
            foreach (var gm in selectedInterfaces3d)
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
            // Ids are split on commas with empty pieces dropped, so "8,,2" gives "8" and "2"; ids
            // that fail to parse or match no interface 3d are skipped without a message, and each
            // match is selected without first clearing the selection.
            string[] idStrings = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var idString in idStrings)
            {
                GmInterface3d gm;
                if (ParserHelper.TryParseEntityFromId<GmInterface3d>(idString, DataCenter.Instance.GmInterfaces3d, out gm))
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
            // DoExecute calls this only with a List<GmInterface3d>, so the cast succeeds; the swap
            // uses the running script command's stamp instead of a new one, and the command exits
            // straight after.
            var interfaces3d = parameter as List<GmInterface3d>;
            swapInterfaces3d(interfaces3d, ActiveState.StampOfScriptExecuteCommand);
            Exit();
        }

        /// <summary>Swaps the interfaces3d.</summary>
        /// <param name="interfaces3d">The interfaces3d.</param>
        /// <param name="stamp">The stamp.</param>
        private void swapInterfaces3d(IEnumerable<GmInterface3d> interfaces3d, CommandStamp stamp)
        {
            // Empty input returns before TopologyModifier is called, so no script reaches history.
            if (interfaces3d.Count() == 0)
            {
                return;
            }
            TopologyModifier.SwapInterfaces3d(interfaces3d, stamp);
            // The script is built after the swap from the same sequence, so the history entry
            // names exactly the interfaces that were swapped.
            string script = ToScript(interfaces3d);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }
    }
}
