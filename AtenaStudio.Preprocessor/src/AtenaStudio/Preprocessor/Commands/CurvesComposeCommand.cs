/*
 * Merges a chain of selected simple curves into one compound curve, started in one of three ways:
 * interactive selection confirmed by Apply, a comma-separated id list typed on the command line,
 * or a script tuple of curves and an optional name. Interactive start freezes curves that fail the
 * compose rule, restricts selection to curves and locks collections, and Exit undoes the freezing
 * and the locks. With AutoSelectLongestPath on, each selection change or command-line entry
 * extends the selection along the longest path between the two boundary points. composeCurves
 * separates the chain from surrounding geometry, builds the compound curve, records a script line,
 * hides inner vertices, links the segments to their parent and moves an element type onto the new
 * curve.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class CurvesComposeCommand : CADCommand, IScriptable
    {
        #region Singleton

        private static readonly CurvesComposeCommand _instance;

        /// <summary>
        /// The static constructor creates the only instance once, before Instance is first read;
        /// the private constructor stops other code from making more.
        /// </summary>
        static CurvesComposeCommand()
        {
            _instance = new CurvesComposeCommand();
        }

        public static CurvesComposeCommand Instance
        {
            get { return _instance; }
        }

        #endregion

        /// <summary>
        /// Totals for the end message. startInteraction resets them and each successful compose
        /// adds to them, so several Applies in one session are reported together; script runs go
        /// straight to composeCurves without a reset.
        /// </summary>
        private int _newCurvesCount;
        private int _deletedCurvesCount;
        private int _deletedPointsCount;

        /// <summary>
        /// Optional name for the next compound curve; Apply clears it after use, so a name is
        /// applied to a single compose only.
        /// </summary>
        public string CurveName;
        private readonly string _selectCurvesPrompt = Localization.Commands.SimpleCurvesSeparatedByComma;
        public bool AutoSelectLongestPath = true;

        private CurvesComposeCommand()
            : base(Localization.Commands.CurvesComposeUndoRedo)
        {
            _startInformation = Localization.Commands.CurvesComposeStartInformation;
            _endInformation = Localization.Commands.CurvesComposeEndInformation;
        }

        /// <summary>
        /// Dispatches on the parameter type: null starts interaction, a string is command-line
        /// input, and the tuple built by TryParseScript runs the script path; any other type does
        /// nothing.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is String)
            {
                processCommandLine(parameter.ToString());
            }
            else if (parameter is Tuple<List<GmSimpleCurve>, string>) // script command
            {
                processScript(parameter);
            }
        }

        public override void ReactOnSelectionChange()
        {
            // FindLongestPath selects curves itself, which raises selection changes; this flag
            // stops those from re-entering here.
            if (DontReactOnSelectionChange)
            {
                return;
            }

            if (AutoSelectLongestPath)
            {
                FindLongestPath();
            }
            RaiseGeometrySelectionWasChanged();
        }

        public override void Apply()
        {
            base.Apply();

            // OfType drops compound curves from the selection, so only simple curves are composed.
            var selectedCurves = DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>();

            if (selectedCurves.Count() == 0)
            {
                return;
            }

            // If the set as a whole fails the rule, it returns before NewStamp, so nothing is
            // recorded for undo.
            if (!GmObjectConstants.Curves_ComposePredicate(selectedCurves.OfType<IProjectEntity>()))
            {
                return;
            }

            // A fresh stamp before composing gives separation, the new curve and the element-type
            // moves one shared stamp, so they undo as one step.
            NewStamp();

            composeCurves(selectedCurves, Stamp, CurveName);
            CurveName = null;

            SendUndoSaved(this);
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
        }

        public override void Escape()
        {
            // Escape works in two stages: with a selection it clears it and stays in the command;
            // with nothing selected it leaves.
            if (DataCenter.Instance.SelectedGmObjects.Count() == 0)
            {
                Exit();
                return;
            }

            // The flag stops the unmarking from triggering FindLongestPath, which could reselect
            // curves right after they were cleared.
            DontReactOnSelectionChange = true;
            RaiseUnmarkedAll();
            DontReactOnSelectionChange = false;
            RaiseWasEscaped();
            RaiseForceToRedraw();
        }

        public override void Exit()
        {
            // The summary message is skipped while scripting; the cleanup below runs in both
            // modes, including after processScript.
            if (!ActiveState.Scripting)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, this._newCurvesCount, this._deletedCurvesCount, this._deletedPointsCount));
            }
            foreach (var c in DataCenter.Instance.GmCurves)
            {
                c.IsFrozen = false;
                c.ToolTip = null;
            }
            DataCenter.Instance.UnlockAllCollections();
            base.Exit();
        }

        #region Worker functions

        protected override void startInteraction()
        {
            base.startInteraction();
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, $"{Localization.Commands.EnterToConfirm}, {Localization.Commands.EscapeToLeave}"));

            CurveName = null;
            _newCurvesCount = 0;
            _deletedPointsCount = 0;
            _deletedCurvesCount = 0;
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            ShowPrompt(_selectCurvesPrompt);
            // Locks collections, passing the curve collection; Exit calls UnlockAllCollections to
            // reverse this.
            DataCenter.Instance.LockAllCollections(new[]
            {
                DataCenter.Instance.GmCurves
            });
            foreach (var item in DataCenter.Instance.GmCurves)
            {
                // Curves failing the per-curve rule are frozen so they cannot be picked; if a
                // cursor message is present after the check, its second item becomes the curve's
                // tooltip. The message is cleared once the loop ends.
                item.IsFrozen = !GmObjectConstants.Curve_ComposePredicate(item);
                if (item.IsFrozen && ActiveState.CursorMessage != null)
                {
                    item.ToolTip = ActiveState.CursorMessage.Item2;
                }
            }
            ActiveState.CursorMessage = null;
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.CurvesCompose);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);
            // Later interactive picks are filtered by the same rule used for freezing.
            ActiveState.SelectPredicate = GmObjectConstants.Curve_ComposePredicate;
            RaiseUnmarkedAll();
            RaiseForceToRedraw();
        }

        protected override void processCommandLine(string text)
        {
            // Empty input acts as confirmation; typed ids only add to the selection and never
            // compose by themselves.
            if (String.IsNullOrEmpty(text))
            {
                Apply();
                return;
            }
            // RemoveEmptyEntries drops blanks, so "3,,7" yields the two ids "3" and "7"; ids that
            // fail to parse or fail the rule are skipped.
            var idStrs = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var idStr in idStrs)
            {
                GmCurve c;
                if (ParserHelper.TryParseEntityFromId<GmCurve>(idStr, DataCenter.Instance.GmCurves, out c, MessageDisplayType.Box))
                {
                    if (GmObjectConstants.Curve_ComposePredicate(c))
                    {
                        c.Select();
                    }
                }
            }
            if (AutoSelectLongestPath)
            {
                FindLongestPath();
            }
            else
            {
                // Only a redraw is needed here, because FindLongestPath already redraws.
                RaiseForceToRedraw();
            }

            RaiseGeometrySelectionWasChanged();
        }

        protected override void processScript<T>(T parameter)
        {
            // The stamp comes from the running script rather than NewStamp, and Exit afterwards
            // restores curve state.
            var p = parameter as Tuple<List<GmSimpleCurve>, string>;
            composeCurves(p.Item1, ActiveState.StampOfScriptExecuteCommand, p.Item2);
            Exit();
        }

        public override void Undo(CommandStamp stamp)
        {
            // The listed collections are the ones composing can touch: points, curves, element
            // types, conditions, monitors and layers; Redo must list the same ones.
            UndoAndLink(stamp, new IPreprocessorCollection[] {
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.Layers
                });
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, new IPreprocessorCollection[] {
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.Layers
            });
            RaiseForceToRedraw();
        }

        public string ToScript(object parameter)
        {
            // With an empty name the operands are the curve list only; otherwise a "name" argument
            // made by ConvertHelper is appended. Any other parameter type yields null.
            if (parameter is Tuple<IEnumerable<GmSimpleCurve>, string> t)
            {
                var name = t.Item2;
                string strCurves = ScriptHelper.CreateScriptBodyFromGeometryList(t.Item1, "curves");
                string operands;
                if (string.IsNullOrEmpty(name))
                {
                    operands = strCurves;
                }
                else
                {
                    operands = strCurves + ", " + ConvertHelper.ToStringSeparatedByComma(new object[] { name }, new string[] { "name" }, new bool[1], true, -1, null);
                }
                return ScriptManager.CreateScript(GetType().Name, operands, "");
            }
            return null;
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Expects exactly two arguments, curves then name; a null second argument gives a null
            // name and an unnamed curve.
            if (args.Length == 2)
            {
                int i = 0;
                List<GmSimpleCurve> composeCurveGeometry = null;
                if (ScriptHelper.TryConvertParameterToGeometryCollection(args[i], out List<GmCurve> curves))
                {
                    // Curves that fail the compose rule are dropped without an error, so the
                    // resulting list may be shorter than the input; an empty list fails the parse.
                    composeCurveGeometry = curves.Where(c => GmObjectConstants.Curve_ComposePredicate(c)).OfType<GmSimpleCurve>().ToList();
                    if (composeCurveGeometry.Count == 0)
                        return false;
                }
                else
                {
                    return false;
                }
                string name = args[1]?.ToString();
                result = new Tuple<List<GmSimpleCurve>, string>(composeCurveGeometry, name);
                return true;
            }
            return false;
        }

        public void FindLongestPath()
        {
            // Acts only when the selected curves have exactly two boundary points; for any other
            // count the selection stays as it is and only a redraw happens.
            var boundaryPoints = TopologyExplorer.FindBoundaryPointsOfCurves(DataCenter.Instance.SelectedGmCurves);

            if (boundaryPoints.Count() == 2)
            {
                // The curves on the path between the two points are selected with the flag set, so
                // these selections do not call back into this method.
                DontReactOnSelectionChange = true;
                foreach (var c in TopologyExplorer.FindLongestDefinitePath(boundaryPoints.First(), boundaryPoints.Last(), DataCenter.Instance.SelectedGmCurves, mustBeSelected: false))
                {
                    c.Select();
                }
                DontReactOnSelectionChange = false;
            }
            RaiseForceToRedraw();
        }

        private static void CcGeometryOrganizer_GeometryIsGoingToBeModified(IEnumerable<CcGeometryBase> geometryCollection)
        {
            // Saves geometry about to be changed under the script stamp when a script runs,
            // otherwise under the active interactive command's stamp, so separation can be undone.
            DataCenter.Instance.SaveCcGeometryObjects(geometryCollection, ActiveState.StampOfScriptExecuteCommand ?? ActiveState.ActiveInteractiveCommand.Stamp);
        }

        private void composeCurves(IEnumerable<GmSimpleCurve> segmentCurves, CommandStamp stamp, string name = null)
        {
            CcMessageLog.Active = true;

            // If every segment shares the first segment's layer, the active layer is switched to
            // it while the new curve is added and restored afterwards.
            var firstLayer = segmentCurves.ElementAt(0).Layer;
            bool allInTheSameLayer = segmentCurves.All(c => c.Layer == firstLayer);

            // Psin 3.
            var boundaryPoints = new List<GmPoint>();
            foreach (var segment in segmentCurves)
            {
                boundaryPoints.Add(segment.StartPoint);
                boundaryPoints.Add(segment.EndPoint);
            }
            var dependentPoints = boundaryPoints.Distinct();
            var dependentCurves = segmentCurves;

            // Collects surrounding geometry, leaving out the chain's own points and curves, frozen
            // layers, hole surfaces and solids, selected solids and interfaces, points whose
            // parent curves all belong to compound curves, and simple curves already inside a
            // compound curve.
            var entitiesGroup = TopologyExplorer.GetOnlyTheHighestGeometry(
                DataCenter.Instance.GmPoints.Where(p => !dependentPoints.Contains(p) && !p.Layer.IsFrozen && !p.ParentCurves.All(c => c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)), // Psin 3
                DataCenter.Instance.GmCurves.Where(c => !dependentCurves.Contains(c) && !c.Layer.IsFrozen && (!(c is GmSimpleCurve) || (c as GmSimpleCurve).ParentCompoundCurve == null)), // Psin 3, 4
                DataCenter.Instance.GmSurfaces.Where(s => !s.Layer.IsFrozen && !s.IsHoleSurface), // Psin 5, 6
                DataCenter.Instance.GmSolids.Where(ss => !ss.IsSelected && !ss.Layer.IsFrozen && !ss.IsHoleSolid),
                DataCenter.Instance.GmInterfaces2d.Where(i => !i.IsSelected && !i.Layer.IsFrozen),
                DataCenter.Instance.GmInterfaces3d.Where(i => !i.IsSelected && !i.Layer.IsFrozen)
            );

            // The handler is attached only for the Separate call, so saves happen during this
            // separation alone and not for other commands.
            CcGeometryOrganizer.GeometryIsGoingToBeModified += CcGeometryOrganizer_GeometryIsGoingToBeModified;
            bool separated = CcGeometryOrganizer.Separate(entitiesGroup.AllCcGeometry, segmentCurves.Select(c => c.CcSimpleCurve), out Dictionary<CcGeometryBase, CcGeometryBase> changedFromTo, out List<CcGeometryBase> changedCcGeometryCollection);
            CcGeometryOrganizer.GeometryIsGoingToBeModified -= CcGeometryOrganizer_GeometryIsGoingToBeModified;

            // When separation changed geometry, the changed objects are converted back under the
            // same stamp before the compound curve is built.
            if (separated)
            {
                BrepConverter.ConvertAfterSeparation(changedFromTo, changedCcGeometryCollection, true, stamp);
            }

            // A null result means the segments could not be joined; the else branch then reports
            // any logged errors.
            var cc_cc = CcCompoundCurveCreator.Create(segmentCurves.Select(c => c.CcSimpleCurve));
            if (cc_cc != null)
            {
                var cc_cc_gm = GmCompoundCurve.Create(cc_cc, name, stamp);
                if (cc_cc_gm != null)
                {
                    var originalLayer = ActiveState.Layer;
                    if (allInTheSameLayer)
                    {
                        ActiveState.Layer = firstLayer;
                    }
                    // The script is built from the created curve's segment list, not from the
                    // input sequence.
                    var script = ToScript(new Tuple<IEnumerable<GmSimpleCurve>, string>(cc_cc_gm.SegmentCurves, name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Psin 1
                    DataCenter.Instance.GmCurves.Add(cc_cc_gm, stamp != null, stamp);

                    if (allInTheSameLayer)
                    {
                        ActiveState.Layer = originalLayer;
                    }

                    // Psin 2
                    foreach (GmPoint p in cc_cc_gm.SegmentVertices)
                    {
                        if (p != cc_cc_gm.StartPoint && p != cc_cc_gm.EndPoint)
                        {
                            p.IsVisibleInCollection = false;
                        }
                    }

                    // Psin 4
                    foreach (GmSimpleCurve gsc in cc_cc_gm.SegmentCurves)
                    {
                        gsc.SetParentCompoundCurve(cc_cc_gm);
                    }

                    if (!ActiveState.Scripting)
                    {
                        // In interactive mode the new curve is frozen so it cannot be picked for
                        // another compose in this session; Exit unfreezes it.
                        cc_cc_gm.IsFrozen = true;
                    }

                    // Psin 8
                    var gmSegmentWithElementType = cc_cc_gm.SegmentCurves.FirstOrDefault(c => c.ElementType != null);
                    if (gmSegmentWithElementType != null)
                    {
                        var elementType = gmSegmentWithElementType.ElementType;
                        cc_cc_gm.SetElementType(elementType, false, true, stamp);
                        foreach (var gm_cc in cc_cc_gm.SegmentCurves)
                        {
                            gm_cc.SetElementType(null, true, false, stamp);
                        }
                    }

                    PreWindowManager.Instance?.UpdateAllRenderingProperties();

                    // Three segments through four vertices add 3 deleted curves and 4 - 2 = 2
                    // deleted points, since both ends stay.
                    _newCurvesCount++;
                    _deletedCurvesCount += cc_cc_gm.SegmentCurves.Count;
                    _deletedPointsCount += cc_cc_gm.SegmentVertices.Count - 2;
                    if (!ActiveState.Scripting)
                    {
                        RegularMessages.SuccEntityWasAdded(cc_cc_gm.ToString());
                    }
                }
            }
            else
            {
                if (CcMessageLog.HasErrors)
                {
                    // Cursor interaction is paused while the error is shown, with a box only
                    // outside scripting, and then restored to its earlier value.
                    bool wasCursorInteracting = ActiveState.CursorInteracting;
                    ActiveState.CursorInteracting = false;
                    MessageLoggingCenter.Instance.ErrorMessage(CcMessageLog.ErrorDetails(), showBox: !ActiveState.Scripting);
                    ActiveState.CursorInteracting = wasCursorInteracting;
                }
            }
        }
        #endregion
    }
}
