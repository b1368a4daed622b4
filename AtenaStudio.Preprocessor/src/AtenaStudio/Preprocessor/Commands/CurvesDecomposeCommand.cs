/*
 * Splits compound curves into their segment curves, working in one of three ways: interactively on
 * the current selection, from comma-separated ids typed on the command line, or from a script that
 * passes a list of compound curves. DoExecute chooses the path from the parameter type. The
 * interactive path starts in startInteraction, which freezes every curve that fails the decompose
 * predicate and locks the collections; Apply then decomposes the selected compound curves under a
 * fresh stamp. decomposeCurves records a script, calls Decompose with the stamp and updates the
 * counters that Exit reports. Undo and Redo replay that stamp, and Exit unfreezes the curves and
 * unlocks the collections.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands {
    using Commands = AtenaStudio.Localization.Commands;

    public sealed class CurvesDecomposeCommand : CADCommand,  IScriptable {
        #region Instance
        /**********************************************************************
        * Read-Only Fields
        **********************************************************************/
        private static readonly CurvesDecomposeCommand _instance;

        /**********************************************************************
        * Static Constructor
        **********************************************************************/
        static CurvesDecomposeCommand() => _instance = new CurvesDecomposeCommand();

        /**********************************************************************
        * Properties
        **********************************************************************/
        public static CurvesDecomposeCommand Instance => _instance;
        #endregion

        #region Fields

        /**********************************************************************
        * Read-Only Fields
        **********************************************************************/
        private readonly string _selectCurvesPrompt = Commands.CompoundCurvesSeparatedByComma;

        /**********************************************************************
        * Fields
        **********************************************************************/
        private int _deletedCompoundCurvesCount;
        /// <summary>
        /// Running totals for the end message printed by Exit; they are reset only in
        /// startInteraction, so each Apply before Exit adds to them.
        /// </summary>
        private int _newSegmentVerticesCount;
        private int _newSegmentCurvesCount;
        #endregion

        #region Constructors
        private CurvesDecomposeCommand()
            : base(Commands.CurvesDecomposeUndoRedo) {
            // The start text takes one format argument (the key hints), and the end text takes
            // three: deleted compound curves, new segment curves and new vertices, in that order.
            _startInformation = Commands.CurvesDecomposeStartInformation;
            _endInformation = Commands.CurvesDecomposeEndInformation;
        }
        #endregion

        #region Methods

        /**********************************************************************
        * Custom Properties Member Methods
        **********************************************************************/
        protected override void DoExecute(object parameter) {
            // A null parameter starts the interactive mode, a string is command-line input, and a
            // List<GmCompoundCurve> is what TryParseScript produces; any other type throws.
            if (parameter == null) {
                startInteraction();
            }
            else if (parameter is string) {
                processCommandLine(parameter.ToString());
            }
            else if (parameter is List<GmCompoundCurve>) {
                processScript((parameter as List<GmCompoundCurve>));
            }
            else
                throw new NotImplementedException();
        }

        public override void ReactOnSelectionChange() {
            // Escape sets this flag while it unmarks everything, so clearing the marks does not
            // raise another selection change.
            if (DontReactOnSelectionChange) return;
            RaiseGeometrySelectionWasChanged(null);
        }

        public override void Apply() {
            base.Apply();

            // select compound curves
            var compoundCurves = DataCenter.Instance.SelectedGmCurves.OfType<GmCompoundCurve>();
            // Nothing to decompose: no stamp is created and no undo step is saved.
            if (compoundCurves.Count() == 0) return;

            // One stamp for the whole batch, so the following SendUndoSaved makes it a single undo
            // step.
            NewStamp();
            decomposeCurves(compoundCurves, Stamp);
            SendUndoSaved(this);
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        public override void Escape() {
            // Pressing Escape twice: the first press clears the selection, and the second, once
            // nothing is selected, leaves the command.
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0) {
                Exit();
            }
            else {
                DontReactOnSelectionChange = true;
                RaiseUnmarkedAll();
                DontReactOnSelectionChange = false;
                RaiseWasEscaped();
                RaiseForceToRedraw();
            }
        }

        public override void Exit() {
            // The summary message is skipped during script execution.
            if (!ActiveState.Scripting) {
                MessageCenter.Instance.EndEventMessageWithoutTime(
                    string.Format(_endInformation,
                    _deletedCompoundCurvesCount,
                    _newSegmentCurvesCount,
                    _newSegmentVerticesCount));
            }

            // unlock all curves
            foreach (var curve in DataCenter.Instance.GmCurves) {
                // Clears the freezing and tooltips set by startInteraction and decomposeCurves, so
                // curves can be picked by other commands again.
                curve.IsFrozen = false;
                curve.ToolTip = null;
            }

            DataCenter.Instance.UnlockAllCollections();
            base.Exit();
        }

        protected override void startInteraction() {
            base.startInteraction();
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, $"{Commands.EnterToConfirm}, {Commands.EscapeToLeave}"));

            // prepare for selection
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            // prepare for information
            _deletedCompoundCurvesCount = 0;
            _newSegmentVerticesCount = 0;
            _newSegmentCurvesCount = 0;

            // prepare for pick
            ShowPrompt(_selectCurvesPrompt);
            // The curve collections stay locked until Exit calls UnlockAllCollections.
            DataCenter.Instance.LockAllCollections(DataCenter.Instance.GmCurves);
            foreach (var curve in DataCenter.Instance.GmCurves) {
                // Frozen curves cannot be picked. When the predicate rejects a curve, it may leave
                // a reason in CursorMessage, and Item2 of that reason becomes the curve's tooltip.
                curve.IsFrozen = !GmObjectConstants.Curve_DecomposePredicate(curve);

                // if it was frozen by SelectPredicate, set tool tip to with the reason
                if (curve.IsFrozen && ActiveState.CursorMessage != null) {
                    curve.ToolTip = ActiveState.CursorMessage.Item2;
                }
            }

            // clear cursor message
            ActiveState.CursorMessage = null;

            // select only compound curve
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.CurvesDecompose);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);
            // Later picks are filtered by the same predicate, so the selection only ever holds
            // decomposable curves.
            ActiveState.SelectPredicate = GmObjectConstants.Curve_DecomposePredicate;
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        protected override void processCommandLine(string text) {
            // An empty line (Enter) confirms, decomposing whatever is currently selected.
            if (string.IsNullOrEmpty(text)) {
                Apply();
                return;
            }

            // For example, "3,,5" gives "3" and "5", because empty entries are dropped. An id that
            // fails to parse shows a message box, and a curve that fails the predicate is skipped
            // without notice.
            var ids = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var id in ids) {
                if (ParserHelper.TryParseEntityFromId(id,
                    DataCenter.Instance.GmCurves,
                    out var gmCurve,
                    errorDisplay: MessageDisplayType.Box)) {
                    if (GmObjectConstants.Curve_DecomposePredicate(gmCurve)) {
                        // It can be more fastly to select the curve directly.
                        // But in future may be 3D, so it will be necessary to select a object instead of curve
                        gmCurve.Select();
                    }
                }
            }

            // inform all observer
            RaiseGeometrySelectionWasChanged();
            RaiseForceToRedraw();
        }

        protected override void processScript<T>(T parameter) {
            // The script path decomposes the given curves directly under the stamp of the running
            // script and exits; it does not use the selection or Apply.
            var parameterCurves = (parameter as IEnumerable<GmCompoundCurve>);
            decomposeCurves(parameterCurves, ActiveState.StampOfScriptExecuteCommand);
            Exit();
        }

        /// <summary>
        /// Reverts everything recorded under the stamp in the listed collections, which includes
        /// the curves and points that Decompose created or removed.
        /// </summary>
        public override void Undo(CommandStamp stamp) {
            UndoAndLink(
               stamp,
               DataCenter.Instance.GmPoints,
               DataCenter.Instance.GmCurves,
               DataCenter.Instance.ElementTypes,
               DataCenter.Instance.AmConditions,
               DataCenter.Instance.AmMonitors,
               DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp) {
            RedoAndLink
                (stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public string ToScript(object parameter) {
            if (parameter is IEnumerable<GmCompoundCurve>) {
                // The compound curves are serialized as the "curves" argument under this class's
                // name, which lets TryParseScript read them back.
                var parameters = ScriptHelper.CreateScriptBodyFromGeometryList(parameter as IEnumerable<GmCompoundCurve>, "curves", false);
                return ScriptManager.CreateScript(GetType().Name, parameters);
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result) {
            result = null;

            // Exactly one argument is accepted. Curves that are not compound are dropped by
            // OfType, but a single compound curve failing the predicate rejects the whole script.
            // If no compound curves remain, the result is an empty list and the method still
            // returns true.
            if (args.Length == 1) {
                var index = 0;
                if (!ScriptHelper.TryConvertParameterToGeometryCollection(args[index], out List<GmCurve> curves)) {
                    return false;
                }

                var compoundCurves = curves.OfType<GmCompoundCurve>().ToList();
                if (compoundCurves.Any(c => !GmObjectConstants.Curve_DecomposePredicate(c))) {
                    return false;
                }

                result = compoundCurves;
                return true;
            }

            return false;
        }

        private void decomposeCurves(IEnumerable<GmCompoundCurve> curves, CommandStamp stamp) {
            var array = curves.ToArray();
            // The script is built before decomposition, while the compound curves still exist, and
            // is added to the script history.
            var script = ToScript(array);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            // Iterates over a snapshot, because Apply passes a lazy filter over the selection,
            // which Decompose can change.
            foreach (var curve in curves.ToArray()) {
                curve.Decompose(stamp);

                if (!ActiveState.Scripting) {
                    // If it was frozen, set tool tip
                    foreach (var segmentCurve in curve.SegmentCurves) {
                        // New segments follow the same freezing rule as startInteraction, so
                        // unsuitable ones cannot be picked for a further decomposition; this is
                        // done only outside scripting.
                        segmentCurve.IsFrozen = !GmObjectConstants.Curve_DecomposePredicate(segmentCurve);
                        if (segmentCurve.IsFrozen && ActiveState.CursorMessage != null) {
                            segmentCurve.ToolTip = ActiveState.CursorMessage.Item2;
                        }
                    }

                    ActiveState.CursorMessage = null;
                }

                _deletedCompoundCurvesCount++;
                // The two end vertices already existed. For example, three segments have four
                // vertices, which adds 2 new vertices and 3 new curves.
                _newSegmentVerticesCount += curve.SegmentVertices.Count - 2;
                _newSegmentCurvesCount += curve.SegmentCurves.Count;
            }

            // Rendering is refreshed once after the whole batch, not after each curve.
            PreWindowManager.Instance.UpdateAllRenderingProperties();
        }
        #endregion
    }
}
