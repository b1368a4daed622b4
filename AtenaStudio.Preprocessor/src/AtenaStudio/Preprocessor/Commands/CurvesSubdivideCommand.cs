/*
 * Splits existing curves into pieces, either from an interactive session or from a recorded
 * script, using one subdivision method held in CcSubdivisionParameters_Curves. DoExecute sends
 * each kind of input to its handler. The interactive session switches between picking a near point
 * and selecting curves, and the IsSelectingNearPoint flag decides how command-line text, Escape,
 * Update and selection changes behave. Two point buffers preview the near point and the planned
 * split locations. Apply and processScript both end in subdivideCurves, which splits the curves,
 * can merge the new points, and writes a script line through ToScript that TryParseScript can read
 * back.
 */
using CALMENO.GeometryLibrary;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class CurvesSubdivideCommand : CADCommand, IScriptable
    {
        /// <summary>
        /// The single shared instance, built once by the static constructor; the constructor is
        /// private, so Instance is the only way to reach the command.
        /// </summary>
        private static readonly CurvesSubdivideCommand _instance;
        static CurvesSubdivideCommand()
        {
            _instance = new CurvesSubdivideCommand();
        }

        private readonly string _selectCurvesPrompt = "Curve Ids to subdivided ";
        private readonly string _locateNearPointPrompt = $"Locate near point of subdivision{RegularMessages.EscapeToCancel}";

        /// <summary>
        /// Preview buffer for the planned split locations of the selected curves; UpdateDBO fills
        /// it, and startInteraction registers it in DBOs.
        /// </summary>
        private PointDBO _currentPointDBO = new PointDBO();
        public CcSubdivisionMethod_Curves Mode = CcSubdivisionMethod_Curves.Divisions;
        public CcSubdivisionParameters_Curves Parameters = new CcSubdivisionParameters_Curves();
        /// <summary>
        /// Marker for the near point while it is being located; Update fills it during that phase
        /// and clears it otherwise.
        /// </summary>
        private PointDBO _tempPointDBO = new PointDBO();

        /// <summary>
        /// Phase flag: true while waiting for the near point, false while selecting curves; set
        /// only by the two Start methods.
        /// </summary>
        public bool IsSelectingNearPoint;
        /// <summary>
        /// Coordinates and locks of the near point; StartSelectingNearPoint resets it, and Apply
        /// turns it into a GmPoint before subdividing.
        /// </summary>
        public PointExpressionsCmdData NearPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// When true, subdivideCurves merges the new split points with nearby existing points after
        /// splitting.
        /// </summary>
        public bool CollapseNewPoints;

        /// <summary>
        /// Raised by StartSelectingCurvesToSubdivide, so listeners can follow the phase change.
        /// </summary>
        public event Action SelectingCurvesStarted;
        public event Action SelectingNearPointStarted;
        /// <summary>
        /// Raised whenever Update moves the near point, whether it snapped to a focused point or
        /// followed the cursor.
        /// </summary>
        public event Action NearPointLocationWasSet;

        private CurvesSubdivideCommand() : base("Curves subdivide")
        {
            _startInformation = "Start subdividing curves...";
        }

        public static CurvesSubdivideCommand Instance => _instance;

        /// <summary>
        /// Dispatches on the runtime type of the parameter; any type not tested here is ignored
        /// without a message.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
                return;
            }

            if (parameter is string)
            {
                processCommandLine(parameter.ToString());
                return;
            }

            // Tuple layout shared with ToScript and TryParseScript: curves, subdivision
            // parameters, near point (null unless given), collapse flag.
            if (parameter is Tuple<List<GmCurve>, CcSubdivisionParameters_Curves, GmPoint, bool>)
            {
                processScript(parameter as Tuple<List<GmCurve>, CcSubdivisionParameters_Curves, GmPoint, bool>);
                return;
            }

            // A bare location becomes the near point, and the command moves straight to curve
            // selection.
            if(parameter is CcPoint3d point)
            {
                NearPoint.SetGmPoint(new GmPoint(point));
                StartSelectingCurvesToSubdivide();
                return;
            }
        }

        /// <summary>
        /// Registers both preview buffers before the settings window opens, then picks the first
        /// phase from the current method.
        /// </summary>
        protected override void startInteraction()
        {
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            MessageCenter.Instance.InfoMessage(_startInformation);

            DBOs.Clear();
            DBOs.Add(_currentPointDBO);

            TempDBOs.Clear();
            TempDBOs.Add(_tempPointDBO);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.CurvesSubdivide);

            // A method of None is replaced by Divisions, so the session always starts with a
            // usable method.
            if(Parameters.Method == CcSubdivisionMethod_Curves.None)
            {
                Parameters.Method = CcSubdivisionMethod_Curves.Divisions;
            }

            // Only the NearPoint method needs a location before curves are chosen; every other
            // method goes straight to curve selection.
            if (Parameters.Method == CcSubdivisionMethod_Curves.NearPoint)
            {
                StartSelectingNearPoint();
            }
            else
            {
                StartSelectingCurvesToSubdivide();
            }
        }

        /// <summary>
        /// Reads text according to the phase: a point while locating the near point, otherwise a
        /// list of curve ids.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            if (IsSelectingNearPoint)
            {
                // A parse failure leaves the phase unchanged and shows no message.
                if (CommandLineHelper.TryParse(text, out GmPoint point))
                {
                    NearPoint.SetGmPoint(point);
                    StartSelectingCurvesToSubdivide();
                }
            }
            else
            {
                // For example "3, 7" selects curves 3 and 7; ids that are not found, or curves
                // that fail the subdivide predicate, are skipped. Curves are only selected here;
                // splitting waits for Apply.
                if (ParserHelper.TryParseArraySeparatedByComma(text, out int[] ids))
                {
                    if (FindHelper.TryFindEntities(ids, DataCenter.Instance.GmCurves, out List<GmCurve> curves))
                    {
                        foreach (GmCurve c in curves)
                        {
                            if (GmObjectConstants.Curve_SubdividePredicate(c))
                            {
                                c.Select();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs a parsed script tuple under the script stamp, passing false for showBox where Apply
        /// passes true.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var p = parameter as Tuple<List<GmCurve>, CcSubdivisionParameters_Curves, GmPoint, bool>;
            var curves = p.Item1;
            var subdivisionParameters = p.Item2;
            var nearPoint = p.Item3;
            var collapseNewPoints = p.Item4;

            subdivideCurves(curves, subdivisionParameters, nearPoint, collapseNewPoints, ActiveState.StampOfScriptExecuteCommand, false, out List<GmCurve> subdividedCurves);
        }

        /// <summary>
        /// Escape steps back in three stages: it first clears a curve selection, then returns to
        /// near-point picking, and in that phase exits.
        /// </summary>
        public override void Escape()
        {
            if (!IsSelectingNearPoint && DataCenter.Instance.SelectedGmCurves.Count() > 0)
            {
                // The flag is raised around the unselect, so the command's own selection handling
                // is held off while the selection is cleared.
                DontReactOnSelectionChange = true;
                RaiseUnselectAll();
                DontReactOnSelectionChange = false;

                UpdateDBO();

                RaiseWasEscaped();
            }
            else if (!IsSelectingNearPoint)
            {
                StartSelectingNearPoint();
            }
            else
            {
                Exit();
            }
        }

        /// <summary>
        /// While locating the near point, a focused existing point takes priority; otherwise only
        /// unlocked coordinates follow the cursor.
        /// </summary>
        public override void Update()
        {
            if (IsSelectingNearPoint)
            {
                var point = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                if (point != null)
                {
                    CmdHelperFunctions.UpdatePointAfterMouseMove(this, point, NearPoint, () => NearPointLocationWasSet?.Invoke());
                }
                else
                {
                    if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(NearPoint, ActiveState.PointUnderCursor))
                    {
                        // The near point no longer refers to an existing point, so Apply will find
                        // or create a point at this location, and the preview uses the new
                        // location.
                        NearPoint.GmPoint = null;
                        Parameters.NearPoint = NearPoint.Location;
                        NearPointLocationWasSet?.Invoke();
                    }
                }

                // The marker is rebuilt on every update from the current NearPoint location.
                var data = new PointBOData();
                data.PointsVertices = new OpenTK.Vector3[] { NearPoint.Location.ToVector3() };
                if (data != null)
                {
                    _tempPointDBO.UpdateBuffers(data);
                }
            }
            else
            {
                _tempPointDBO.Clear();
            }

            base.Update();
        }

        /// <summary>
        /// A new stamp is taken first, so the near point, the split curves and any merged points
        /// share one stamp and undo together.
        /// </summary>
        public override void Apply()
        {
            NewStamp();
            // Subdivision does not run when the near point cannot be resolved.
            if (!NearPoint.TryFindOrCreateGmPoint(Stamp, false, out GmPoint nearPoint, true))
            {
                MessageCenter.Instance.ErrorMessage($"Near point was not found or is invalid.");
                return;
            }
            // The split is made at the chosen point (typed, clicked or locked), which the history
            // line records, not where the cursor last was.
            Parameters.NearPoint = nearPoint.Location;

            // On success the message lists the ids, e.g. "Curves (2): 3, 7 were subdivided."; the
            // preview is refreshed, undo is saved and the selection is cleared.
            if (subdivideCurves(DataCenter.Instance.SelectedGmCurves.ToList(), Parameters, nearPoint, CollapseNewPoints, Stamp, true, out List<GmCurve> subdividedCurves))
            {
                MessageCenter.Instance.SuccessMessage($"Curves ({subdividedCurves.Count}): {subdividedCurves.Select(c => c.Id).ToArray().ToStringSeparatedByComma()} were subdivided.");

                UpdateDBO();

                SendUndoSaved(this);
                RaiseUnselectAll();
                RaiseWasApplied();
            }
        }

        public override void Exit()
        {
            base.Exit();
        }

        /// <summary>
        /// In the near-point phase, picking one existing point finishes the phase, since that phase
        /// allows only one selected entity.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            if (IsSelectingNearPoint && DataCenter.Instance.SelectedGmPoints.Count() > 0)
            {
                StartSelectingCurvesToSubdivide();
            }

            // The split preview is rebuilt after every selection change so it matches the current
            // selection.
            UpdateDBO();

            RaiseGeometrySelectionWasChanged();
        }

        /// <summary>
        /// Gathers the split locations of each selected curve under the current Parameters; curves
        /// that return null add nothing.
        /// </summary>
        public void UpdateDBO()
        {
            PointBOData pointData = null;
            List<CcPoint3d> locations = new List<CcPoint3d>();

            if (DataCenter.Instance.SelectedGmCurves.Count() > 0)
            {
                foreach (GmCurve curve in DataCenter.Instance.SelectedGmCurves)
                {
                    List<CcPoint3d> loc = curve.GetSubdivisionLocations(Parameters);
                    if (loc != null)
                    {
                        locations.AddRange(loc);
                    }
                }
            }
            if (locations.Count > 0)
            {
                pointData = new CcPointMesh(locations).CreateBOData() as PointBOData;
            }

            // With no locations the buffer is cleared, so markers from an earlier selection
            // disappear.
            if (pointData != null)
            {
                _currentPointDBO.UpdateBuffers(pointData);
            }
            else
            {
                _currentPointDBO.Clear();
            }
        }

        /// <summary>
        /// Restores every data-center collection listed here for the stamp, not only curves, then
        /// forces a redraw.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmSelections,
                DataCenter.Instance.Layers);

            RaiseForceToRedraw(null);
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.GmSolids,
                DataCenter.Instance.ElementTypes,
                DataCenter.Instance.AmConditions,
                DataCenter.Instance.AmMonitors,
                DataCenter.Instance.AmSelections,
                DataCenter.Instance.Layers);

            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Writes the curve ids, then the single argument that matches the method, then
        /// collapseNewPoints only when it is true. For example, curves 3 and 7 with Divisions 4
        /// write the ids and a divisions value of 4 and no collapse argument.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<List<GmCurve>, CcSubdivisionParameters_Curves, GmPoint, bool>)
            {
                var p = parameter as Tuple<List<GmCurve>, CcSubdivisionParameters_Curves, GmPoint, bool>;

                string parameters = new object[] { p.Item1.Select(c => c.Id).ToArray().ToStringSeparatedByComma() }.ToStringSeparatedByComma(new[] { "curves" }, new[] { true });

                switch (p.Item2.Method)
                {
                    // A method of None produces no script; a parameter that is not the tuple also
                    // gives null.
                    case CcSubdivisionMethod_Curves.None:
                        return null;

                    case CcSubdivisionMethod_Curves.Divisions:
                        parameters += ", " + new object[] { p.Item2.Divisions }.ToStringSeparatedByComma(new[] { "divisions" }, new[] { false });
                        break;

                    case CcSubdivisionMethod_Curves.NearPoint:
                        parameters += ", " + new object[] { ScriptHelper.CreateScriptFromGmPoint(p.Item3, true) }.ToStringSeparatedByComma(new[] { "nearPoint" }, new[] { true });
                        break;

                    case CcSubdivisionMethod_Curves.NormalizedParameter:
                        parameters += ", " + new object[] { p.Item2.NormalizedParameter }.ToStringSeparatedByComma(new[] { "parameter" }, new[] { false });
                        break;

                    case CcSubdivisionMethod_Curves.RelativeLength:
                        parameters += ", " + new object[] { p.Item2.RelativeLength }.ToStringSeparatedByComma(new[] { "relativeLength" }, new[] { false });
                        break;

                    case CcSubdivisionMethod_Curves.StepLength:
                        parameters += ", " + new object[] { p.Item2.StepLength }.ToStringSeparatedByComma(new[] { "stepLength" }, new[] { false });
                        break;

                    case CcSubdivisionMethod_Curves.Length:
                        parameters += ", " + new object[] { p.Item2.Length }.ToStringSeparatedByComma(new[] { "length" }, new[] { false });
                        break;
                }

                if (p.Item4)
                {
                    parameters += ", " + new object[] { p.Item4 }.ToStringSeparatedByComma(new[] { "collapseNewPoints" }, new[] { false });
                }

                return ScriptManager.CreateScript(GetType().Name, parameters);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Expects exactly eight arguments in this order: ids, divisions, nearPoint, parameter,
        /// relativeLength, stepLength, length, collapseNewPoints. Any other count, or a value that
        /// fails to parse, returns false with a null result.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 8)
            {

                if (!ConvertHelper.TryIronPythonListToStandardArray(args[0], out int[] ids))
                {
                    return false;
                }

                List<GmCurve> curves = new List<GmCurve>();
                foreach (var id in ids)
                {
                    // Ids that are not found, or curves that fail the subdivide predicate, are
                    // left out, so the list can end up empty.
                    if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmCurves, out GmCurve c) && GmObjectConstants.Curve_SubdividePredicate(c))
                    {
                        curves.Add(c);
                    }
                }

                var parameters = new CcSubdivisionParameters_Curves();

                // Each non-null method argument sets Method, and later ones override earlier ones:
                // if both divisions and length are given, the method is Length.
                if (args[1] != null)
                {
                    if (!ParserHelper.TryParse(args[1].ToString(), out int div))
                    {
                        return false;
                    }

                    parameters.Divisions = div;
                    parameters.Method = CcSubdivisionMethod_Curves.Divisions;
                }

                // Stays null unless a near point is supplied, and it travels in the tuple as null.
                GmPoint np = null;
                if (args[2] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[2], false, out np))
                    {
                        return false;
                    }

                    parameters.NearPoint = np.Location;
                    parameters.Method = CcSubdivisionMethod_Curves.NearPoint;
                }

                if (args[3] != null)
                {
                    if (!ParserHelper.TryParse(args[3].ToInvariantString(), out double ptrCoeff))
                    {
                        return false;
                    }

                    parameters.NormalizedParameter = ptrCoeff;
                    parameters.Method = CcSubdivisionMethod_Curves.NormalizedParameter;
                }

                if (args[4] != null)
                {
                    if (!ParserHelper.TryParse(args[4].ToInvariantString(), out double relLength))
                    {
                        return false;
                    }

                    parameters.RelativeLength = relLength;
                    parameters.Method = CcSubdivisionMethod_Curves.RelativeLength;
                }

                if (args[5] != null)
                {
                    if (!ParserHelper.TryParse(args[5].ToInvariantString(), out double stepLength))
                    {
                        return false;
                    }

                    parameters.StepLength = stepLength;
                    parameters.Method = CcSubdivisionMethod_Curves.StepLength;
                }

                if (args[6] != null)
                {
                    if (!ParserHelper.TryParse(args[6].ToInvariantString(), out double length))
                    {
                        return false;
                    }

                    parameters.Length = length;
                    parameters.Method = CcSubdivisionMethod_Curves.Length;
                }

                // The collapse flag defaults to false when its argument is null.
                bool collapseNewPoints = false;
                if (args[7] != null)
                {
                    if (!ParserHelper.TryParse(args[7].ToString(), out collapseNewPoints))
                    {
                        return false;
                    }
                }

                result = new Tuple<List<GmCurve>, CcSubdivisionParameters_Curves, GmPoint, bool>(curves, parameters, np, collapseNewPoints);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears the near point's values and locks so that earlier input does not carry over, then
        /// allows picking or placing a single point.
        /// </summary>
        public void StartSelectingNearPoint()
        {
            IsSelectingNearPoint = true;

            NearPoint.SetAsZero();
            NearPoint.UnlockAll();

            ActiveState.DrawPointUnderCursor = false;
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.SelectPredicate = null;
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            Scene.ControlMode = SceneControlMode.Place;
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            // With one selection allowed, picking a point hands control to ReactOnSelectionChange,
            // which then starts curve selection.
            SelectionManager.Instance.MaxNumberOfSelectedEntities = 1;

            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmPoint);

            ShowPrompt(_locateNearPointPrompt);

            SelectingNearPointStarted?.Invoke();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Only curves that pass the subdivide predicate can be selected, and -1 removes the limit
        /// on how many.
        /// </summary>
        public void StartSelectingCurvesToSubdivide()
        {
            IsSelectingNearPoint = false;

            ActiveState.CursorInteracting = true;
            ActiveState.DrawPointUnderCursor = false;
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
            Scene.ControlMode = SceneControlMode.SelectPre;
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            ActiveState.SelectPredicate = GmObjectConstants.Curve_SubdividePredicate;
            SelectionManager.Instance.MaxNumberOfSelectedEntities = -1;
            ShowPrompt(_selectCurvesPrompt);

            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);
            SelectingCurvesStarted?.Invoke();
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Checks the demo limit, converts parametrized surfaces, splits each curve in order,
        /// optionally merges the new points, then records one script line for the curves that were
        /// split.
        /// </summary>
        private bool subdivideCurves(List<GmCurve> curves, CcSubdivisionParameters_Curves parameters, GmPoint nearPoint, bool collapseNewPoints, CommandStamp stamp, bool showBox, out List<GmCurve> subdividedCurves)
        {
            subdividedCurves = new List<GmCurve>();

            // The limit is checked against curves times divisions; for example 3 curves with 4
            // divisions check 12.
            if (!DataCenter.CheckDemoModeLimits(curves.Count * parameters.Divisions))
            {
                return false;
            }

            if (!CmdHelperFunctions.TryToConvertParametrizedSurfaces(curves.OfType<GmSimpleCurve>(), stamp, false))
            {
                return false;
            }

            var newPoints = new HashSet<GmPoint>();
            // Taken before any split, so the list holds only points that already existed on layers
            // that are not frozen; these are the targets for merging.
            var excludedPoints = DataCenter.Instance.GmPoints.Where(p => !p.Layer.IsFrozen).ToList();

            foreach (var curve in curves)
            {
                // The message log is on only around Subdivide, so the errors caught are those of
                // this call, and TryToReportErrorsOfCcErrorLog reports them.
                CcMessageLog.Active = true;
                bool success = curve.Subdivide(parameters, showBox, stamp, out var curvesOut);
                CcMessageLog.Active = false;

                if (success)
                {
                    subdividedCurves.Add(curve);
                    // Keeps only the interior split points. For example, a curve A–B split into
                    // A–P and P–B adds A, P and B to the set (P only once), and removing A and B
                    // leaves P.
                    foreach (var c in curvesOut)
                    {
                        newPoints.Add(c.StartPoint);
                        newPoints.Add(c.EndPoint);
                    }
                    newPoints.Remove(curve.StartPoint);
                    newPoints.Remove(curve.EndPoint);
                }
                else
                {
                    CmdHelperFunctions.TryToReportErrorsOfCcErrorLog();
                    // The first failure stops the loop and returns false; curves split earlier in
                    // the loop are not undone here, and no script is recorded.
                    return false;
                }
            }

            if (collapseNewPoints)
            {
                // The handler is attached only during Collapse, so geometry about to change is
                // saved for undo only by this merge.
                CcGeometryOrganizer.GeometryIsGoingToBeModified += CcGeometryOrganizer_GeometryIsGoingToBeModified;
                CcGeometryOrganizer.Collapse(newPoints.Select(p => p.CcGeometry), excludedPoints.Select(p => p.CcGeometry),
                    out Dictionary<CcGeometryBase, List<CcGeometryBase>> groups, out HashSet<CcGeometryBase> groupCaught);
                CcGeometryOrganizer.GeometryIsGoingToBeModified -= CcGeometryOrganizer_GeometryIsGoingToBeModified;

                // Members of all merge groups are gathered and deduplicated before conversion,
                // since one piece of geometry may sit in more than one group.
                var forConvertion = new List<CcGeometryBase>();
                foreach (var list in groups.Values)
                {
                    forConvertion.AddRange(list);
                }

                Data.GeometricModel.BrepConverter.ConvertAfterCollapsing(forConvertion.Distinct(), groupCaught, stamp);
            }

            // The script lists only the curves that were split, and it reuses the same parameters,
            // near point and collapse flag.
            if (subdividedCurves.Count > 0)
            {
                var script = ToScript(new Tuple<List<GmCurve>, CcSubdivisionParameters_Curves, GmPoint, bool>(subdividedCurves, parameters, nearPoint, collapseNewPoints));

                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }

            PreWindowManager.Instance?.UpdateAllRenderingProperties();
            RaiseForceToRedraw();

            return true;
        }

        /// <summary>
        /// Saves geometry under the running script's stamp, or under the active command's stamp
        /// when no script is running, so undo can restore it.
        /// </summary>
        private static void CcGeometryOrganizer_GeometryIsGoingToBeModified(IEnumerable<CcGeometryBase> geometryCollection)
        {
            DataCenter.Instance.SaveCcGeometryObjects(geometryCollection, ActiveState.StampOfScriptExecuteCommand ?? ActiveState.ActiveInteractiveCommand.Stamp);
        }
    }
}
