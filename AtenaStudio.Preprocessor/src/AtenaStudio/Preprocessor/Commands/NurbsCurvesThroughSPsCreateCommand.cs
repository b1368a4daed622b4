/*
 * Builds NURBS curves that pass through an ordered list of sample points, either interactively or
 * from a script. Interactively, startInteraction resets state and registers two preview buffers;
 * mouse clicks, command-line input and picking existing points append to SamplePoints, Update
 * redraws the preview as the cursor moves, and Apply creates the curve under a new undo stamp.
 * Apply then starts the next curve from the new curve's end point, so curves can be chained. On
 * the script path, TryParseScript turns raw arguments into a tuple that DoExecute hands to
 * processScript. Each created curve is written back to the script history through ToScript, and
 * Exit reports the counters _newCurvesCount and _newPointsCount.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Graphics;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class NurbsCurvesThroughSPsCreateCommand : CADCommand, IScriptable
    {
        #region Singleton implementation
        /// <summary>
        /// One instance, built in the static constructor and reached through Instance; the private
        /// constructor passes the undo/redo label and sets the start and end message formats.
        /// </summary>
        private static readonly NurbsCurvesThroughSPsCreateCommand _instance;
        static NurbsCurvesThroughSPsCreateCommand()
        {
            _instance = new NurbsCurvesThroughSPsCreateCommand();
        }
        public static NurbsCurvesThroughSPsCreateCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private NurbsCurvesThroughSPsCreateCommand() : base(Localization.Commands.NurbsCurveThroughSPsCreateUndoRedo)
        {
            _startInformation = Localization.Commands.NurbsCurveThroughSPsStartInformationFmt;
            _endInformation = Localization.Commands.NurbsCurveThroughSPsCreateEndInformationFmt;
        }
        #endregion

        /// <summary>
        /// These are static events, shared by every listener. SamplePointsCollectionWasChanged is
        /// raised here whenever SamplePoints grows or is cleared; the other two are passed on to
        /// CmdHelperFunctions.
        /// </summary>
        public static event Action SamplePointWasSet;
        public static event Action SamplePointsCollectionWasChanged;
        public static event Action SamplePointWasSelected;

        private readonly string _placeSPPrompt =
            string.Format(RegularMessages.PointCoordsOrRelativeOrId.ToString(), Localization.Commands.Point);

        /// <summary>
        /// Degree is passed to CcNurbsCurve.CreateThroughPoints, and Update draws a curve preview
        /// only once SamplePoints.Count reaches it; scripts overwrite it.
        /// </summary>
        public int Degree = 3;
        /// <summary>
        /// This is the ordered input list. In addGmNurbsCurve the first and last entries become the
        /// curve's end points and the entries in between become interior interpolation points.
        /// </summary>
        public List<PointExpressionsCmdData> SamplePoints = new List<PointExpressionsCmdData>();
        /// <summary>
        /// SamplePoint is the point currently being placed, following the cursor, command line or a
        /// selected point. AddSamplePoint stores an entry built from it.
        /// </summary>
        public PointExpressionsCmdData SamplePoint = PointExpressionsCmdData.Zero;
        /// <summary>
        /// CurveName is passed to the new GmNurbsCurve and reset to null after each Apply.
        /// </summary>
        public string CurveName;

        /// <summary>
        /// _currentDBO holds the curve or point preview and is registered in DBOs. _tempPointDBO is
        /// a one-vertex marker at SamplePoint and is registered in TempDBOs.
        /// </summary>
        private CurveDBO _currentDBO = new CurveDBO();
        private PointDBO _tempPointDBO = new PointDBO();

        /// <summary>
        /// _previousPoint is passed by reference to the CmdHelperFunctions calls and is reset to
        /// zero at every start.
        /// </summary>
        private CcPoint3d _previousPoint = CcPoint3d.Zero;

        private NurbsCurveThroughSPsCreatePhases _nurbsCurveCreatePhase;

        /// <summary>
        /// These counters are reset at start, raised only outside scripting, and shown in the end
        /// message by Exit.
        /// </summary>
        private int _newCurvesCount;
        private int _newPointsCount;

        /// <summary>
        /// The case is chosen by parameter type: null starts interaction, a CcPoint3d is a click, a
        /// string is command-line text, and the three-item tuple comes from TryParseScript. The
        /// clicked point value itself is not read, because AddSamplePoint uses SamplePoint.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is CcPoint3d)
            {
                processMouseClick();
            }
            else if (parameter is string)
            {
                processCommandLine((string)parameter);
            }
            else if (parameter is Tuple<int, List<GmPoint>, string>)
            {
                processScript(parameter as Tuple<int, List<GmPoint>, string>);
            }
            else
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
        }
        /// <summary>
        /// Undo and Redo restore points, curves, global parameters and layers together under the
        /// stamp, then force a redraw.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, 
                DataCenter.Instance.GlobalParameters, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, 
                DataCenter.Instance.GlobalParameters, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }
        /// <summary>
        /// Every start resets counters, lists and SamplePoint, so a restarted command never keeps
        /// points from an earlier run.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            MessageCenter.Instance.StartEventMessageWithoutTime(
                string.Format(_startInformation, 
                    string.Format("{0}, {1}", Localization.Commands.EnterToConfirm,
                        Localization.Commands.EscapeToLeave)));
            DBOs.Add(_currentDBO);
            TempDBOs.Add(_tempPointDBO);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.NurbsCurvesThroughSPsCreate);
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            // The cursor point is drawn by this command's own _tempPointDBO marker, fed in
            // setupTemporaryDBOData.
            ActiveState.DrawPointUnderCursor = false;
            PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmPoint);
            _previousPoint = CcPoint3d.Zero;
            _newCurvesCount = 0;
            _newPointsCount = 0;
            SamplePoints.Clear();
            // SamplePoint is zeroed and unlocked so no coordinate from the previous run stays
            // fixed.
            SamplePoint.SetAsZero();
            SamplePoint.UnlockAll();
            RaiseUnmarkedAll();
            StartPlacingSP();
        }
        protected override void processMouseClick()
        {
            AddSamplePoint();
        }
        /// <summary>
        /// Parsing of typed coordinates or point ids is delegated to the helper, with
        /// AddSamplePoint as the callback that adds the point.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            CmdHelperFunctions.ReactOnCommandLine(this, text,
                ref _previousPoint, SamplePoint, SamplePointWasSet,
                AddSamplePoint, null);
        }
        /// <summary>
        /// Item1 is the degree, Item2 the points and Item3 the name. SetGmPoint links each entry to
        /// its GmPoint, so addGmNurbsCurve reuses those points instead of creating new ones.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var samplePointTuple = parameter as Tuple<int, List<GmPoint>, string>;
            Degree = samplePointTuple.Item1;
            SamplePoints.Clear();
            foreach (var point in samplePointTuple.Item2)
            {
                PointExpressionsCmdData data = PointExpressionsCmdData.Zero;
                data.SetGmPoint(point);
                SamplePoints.Add(data);
            }
            CurveName = samplePointTuple.Item3;
            // A curve needs a start and an end point, so with fewer than two points the script
            // exits without creating anything.
            if (SamplePoints.Count < 2)
            {
                Exit();
                return;
            }
            // Script runs use the stamp held by ActiveState rather than NewStamp. The command
            // exits after a single curve.
            addGmNurbsCurve(ActiveState.StampOfScriptExecuteCommand);
            Exit();
        }
        /// <summary>
        /// Escape works in two steps. With points in the list, the helper resets the cursor point
        /// relative to the first sample point and the list is cleared. With an empty list, the
        /// command exits.
        /// </summary>
        public override void Escape()
        {
            if (SamplePoints.Count > 0)
            {
                CmdHelperFunctions.ReactOnEscape(this, SamplePoints[0], SamplePoint, SamplePointWasSet, null,
                    () => this.RaiseWasEscaped());
                SamplePoints.Clear();
                SamplePointsCollectionWasChanged?.Invoke();
            }
            else
            {
                Exit();
            }
        }
        /// <summary>
        /// The preview is skipped while coordinates are being picked.
        /// </summary>
        public override void Update()
        {
            if (IsSelectingCoordinates)
            {
                return;
            }
            var point = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
            CmdHelperFunctions.UpdatePointAfterMouseMove(this, point, SamplePoint, SamplePointWasSet);
            // Once enough points exist, the preview curve starts at the first sample point, uses
            // all later sample points as interior points, and ends at the live cursor point.
            // Example: with Degree 3 and samples A, B, C, the interior points are B and C, the
            // start is A and the end is SamplePoint.
            if (SamplePoints.Count >= Degree)
            {
                List<CcPoint3d> samplePoints =
                    new List<CcPoint3d>(SamplePoints.Select(p => p.Location));
                var curve = CcNurbsCurve.CreateThroughPoints(Degree, samplePoints.GetRange(1, samplePoints.Count - 1),
                    new CcPoint(samplePoints.First(), 0), new CcPoint(SamplePoint.Location, 0), 0, null, true);
                // A null curve leaves the previous preview buffer as it was, but the cursor marker
                // is still updated.
                if (curve != null)
                {
                    // A missing mesh or buffer data, or a mesh outside the allowed space, clears
                    // the preview and returns early. In that case the cursor marker is not
                    // refreshed and WasUpdated is not raised.
                    if (curve.CurveMesh == null
                    || !GmObjectConstants.IsMeshInSpace(curve.CurveMesh)
                    || curve.CurveBOData == null)
                    {
                        _currentDBO.Clear();
                        return;
                    }
                    else
                    {
                        // The sample points are attached as interpolation vertices so they are
                        // drawn together with the curve.
                        var customCurveData = curve.CurveBOData;
                        customCurveData.PointsInterpolationVertices = new OpenTK.Vector3[SamplePoints.Count];
                        for (int i = 0; i < SamplePoints.Count; i++)
                        {
                            customCurveData.PointsInterpolationVertices[i] = SamplePoints[i].Location.ToVector3();
                        }
                        _currentDBO.UpdateBuffers(customCurveData);
                    }
                }
            }
            else if (SamplePoints.Count > 0)
            {
                var customCurveData = new CurveBOData();
                customCurveData.PointsInterpolationVertices = new OpenTK.Vector3[SamplePoints.Count];
                for (int i = 0; i < SamplePoints.Count; i++)
                {
                    customCurveData.PointsInterpolationVertices[i] = SamplePoints[i].Location.ToVector3();
                }
                _currentDBO.UpdateBuffers(customCurveData);
            }
            else
            {
                _currentDBO.Clear();
            }
            setupTemporaryDBOData();
            RaiseWasUpdated();
        }
        /// <summary>
        /// The flag lets Apply unselect everything without that change adding sample points. Only a
        /// focused GmPoint is handled.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            if (DontReactOnSelectionChange)
            {
                return;
            }
            if (!(SelectionManager.Instance.LastFocusedEntity is GmPoint point))
            {
                return;
            }
            CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint, point, 
                SamplePoint, SamplePointWasSet, null, SamplePointWasSelected, false);
            // Each handled selection appends the picked point, linked to its GmPoint, as a new
            // sample point.
            PointExpressionsCmdData data = new PointExpressionsCmdData(point);
            SamplePoints.Add(data);
            SamplePointsCollectionWasChanged?.Invoke();
        }
        public override void Apply()
        {
            base.Apply();
            // With fewer than two points Apply does nothing beyond base.Apply.
            if (SamplePoints.Count < 2)
            {
                return;
            }
            _nurbsCurveCreatePhase = NurbsCurveThroughSPsCreatePhases.None;
            // A fresh stamp is taken before creation so that the points and curve added by
            // addGmNurbsCurve share one undo step.
            NewStamp();
            cleanDBOsAndTempDBOs();
            GmNurbsCurve curve = addGmNurbsCurve(Stamp);
            // If creation fails, the previews are already cleared and SamplePoints is kept.
            if (curve == null)
            {
                return;
            }
            RegularMessages.SuccEntityWasAdded(curve.ToString());
            GmPoint lastPoint = curve.EndPoint;
            SendUndoAdded(this);
            SamplePoints.Clear();
            CurveName = null;
            DontReactOnSelectionChange = true;
            RaiseUnselectAll();
            DontReactOnSelectionChange = false;
            // The curve's end point becomes the first sample point of the next curve and is
            // selected, so the next curve chains from it.
            if (lastPoint != null)
            {
                SamplePoints.Add(new PointExpressionsCmdData(lastPoint));
                lastPoint.Select();
            }
            RaiseUnfocusAll();
            RaiseForceToRedraw();
            RaiseWasApplied();
            StartPlacingSP();
        }
        public override void Exit()
        {
            // The summary with curve and point counts is shown only for interactive use.
            if (!ActiveState.Scripting)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(
                    string.Format(_endInformation, _newCurvesCount, _newPointsCount));
            }
            base.Exit();
        }
        #region IScriptable

        /// <summary>
        /// Only the four-item tuple built in addGmNurbsCurve is accepted; Item4, the curve id, is
        /// not written. Each point is written as "[id]" when linked to a GmPoint, otherwise as
        /// bracketed coordinates (x,y,z in 3D, x,y otherwise). The trailing comma is then removed,
        /// e.g. "[5],[7]".
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<int, List<PointExpressionsCmdData>, string, int>)
            {
                var tubleData = parameter as Tuple<int, List<PointExpressionsCmdData>, string, int>;
                var sb = new StringBuilder();
                foreach (var item in tubleData.Item2)
                {
                    sb.Append('[');
                    if (item.GmPoint != null)
                    {
                        sb.Append(item.GmPoint.Id);
                    }
                    else
                    {
                        var place = item.Location;
                        if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                        {
                            sb.Append(ConvertHelper.ToStringSeparatedByComma(
                            new double[] { place.X, place.Y, place.Z }, null, null, true));
                        }
                        else
                        {
                            sb.Append(ConvertHelper.ToStringSeparatedByComma(
                            new double[] { place.X, place.Y }, null, null, true));
                        }
                    }
                    sb.Append(']');
                    sb.Append(',');
                }
                sb.Remove(sb.Length - 1, 1);
                // The script uses named arguments degree, points and name, with the command's type
                // name as the function.
                string inputs = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { tubleData.Item1, sb.ToString(), tubleData.Item3 },
                    new string[] { "degree", "points", "name" }, new bool[] { false, true, false });
                return ScriptManager.CreateScript(GetType().Name, inputs, "");
            }
            else
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
        }

        /// <summary>
        /// Exactly five arguments are expected: args[0] is the degree, and args[4] is the name or
        /// null. Points come either from args[1] as a list or, when args[1] is null, from an id
        /// range in args[2] and args[3].
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 5)
            {
                var i = 0;
                if (!ParserHelper.TryParse(args[i].ToString(), out int degree))
                {
                    return false;
                }
                i++;
                List<GmPoint> points;
                if (args[i] == null)
                {
                    i++;
                    if (!ParserHelper.TryParse(args[i].ToString(), out int firstId)
                        || !ParserHelper.TryParse(args[i + 1].ToString(), out int lastId))
                    {
                        return false;
                    }
                    // The range is inclusive in either order, and ids with no point are skipped.
                    // Example: 9 and 5 collect points 5 to 9 in ascending order.
                    var smallId = firstId < lastId ? firstId : lastId;
                    var bigId = firstId < lastId ? lastId : firstId;
                    points = new List<GmPoint>();
                    for (int j = smallId; j <= bigId; j++)
                    {
                        if (DataCenter.Instance.GmPoints.ContainsKey(j))
                        {
                            points.Add(DataCenter.Instance.GmPoints[j]);
                        }
                    }
                    i++;
                }
                else
                {
                    if (!ScriptHelper.TryCreateOrFindPointsFromIronPythonList(args[i], true, out points))
                    {
                        return false;
                    }
                    // Both branches leave i at 3, so the following increment always reads the name
                    // from args[4].
                    i++;
                    i++;
                }
                i++;
                string name = null;
                if (args[i] != null)
                {
                    ParserHelper.TryParse(args[i].ToString(), out name);
                }
                result = new Tuple<int, List<GmPoint>, string>(degree, points, name);
                return true;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// The phase is read-only outside the class. Apply sets it to None, and StartPlacingSP sets
        /// it to PlacingSP.
        /// </summary>
        public NurbsCurveThroughSPsCreatePhases NurbsCurveCreatePhase { get => _nurbsCurveCreatePhase;}

        public void StartPlacingSP()
        {
            _nurbsCurveCreatePhase = NurbsCurveThroughSPsCreatePhases.PlacingSP;
            ShowPrompt(_placeSPPrompt);
            AtenaStudio.Graphics.Scene.ControlMode = AtenaStudio.Graphics.SceneControlMode.Place;
            RaiseForceToRedraw();
        }
        /// <summary>
        /// The stored entry is a new PointExpressionsCmdData built from SamplePoint with
        /// CloneTypes.WithLinks, not the SamplePoint instance itself.
        /// </summary>
        public void AddSamplePoint()
        {
            var point = new PointExpressionsCmdData(SamplePoint, CloneTypes.WithLinks);
            SamplePoints.Add(point);
            SamplePointsCollectionWasChanged?.Invoke();
        }
        private void setupTemporaryDBOData()
        {
            var pointData = new PointBOData();
            var point = SamplePoint.Location.ToVector3();
            pointData.PointsVertices = new OpenTK.Vector3[] { point };
            _tempPointDBO.UpdateBuffers(pointData);
        }
        private void cleanDBOsAndTempDBOs()
        {
            _currentDBO.Clear();
            _tempPointDBO.Clear();
        }
        /// <summary>
        /// An Id of 0 marks a point not yet in DataCenter. Add returning 0 counts as failure. A
        /// point that already exists is saved under the stamp instead.
        /// </summary>
        private bool addOrSavePoint(GmPoint point, CommandStamp stamp)
        {
            if (point.Id == 0)
            {
                if (DataCenter.Instance.GmPoints.Add(point, true, stamp) == 0)
                {
                    return false;
                }
                // Success messages and the point counter are skipped while scripting.
                if (!ActiveState.Scripting)
                {
                    RegularMessages.SuccEntityWasAdded(point.ToString());
                    _newPointsCount++;
                }
            }
            else
            {
                DataCenter.Instance.GmPoints.Save(point, stamp);
            }
            return true;
        }
        private GmNurbsCurve addGmNurbsCurve(CommandStamp stamp)
        {
            var inputPoints = new List<CcPoint3d>();
            // The interior points are indices 1 to Count-2. Example: four samples give interior
            // points 1 and 2, and two samples give none.
            for (int i = 1; i < SamplePoints.Count - 1; i++)
            {
                inputPoints.Add(SamplePoints[i].Location);
            }
            GmPoint startPoint;
            // An end point linked to an existing GmPoint is reused; otherwise a new point is built
            // at its location.
            if (SamplePoints.First().GmPoint != null)
            {
                startPoint = SamplePoints.First().GmPoint;
            }
            else
            {
                startPoint = new GmPoint(SamplePoints.First().Location);
            }
            GmPoint endPoint;
            if (SamplePoints.Last().GmPoint != null)
            {
                endPoint = SamplePoints.Last().GmPoint;
            }
            else
            {
                endPoint = new GmPoint(SamplePoints.Last().Location);
            }
            // The geometry log is switched on only around creation, so any error logged then is
            // reported and stops creation with a null result.
            CcMessageLog.Active = true;
            var curve = CcNurbsCurve.CreateThroughPoints(
                Degree, inputPoints,
                startPoint.CcPoint, endPoint.CcPoint,
                0, null, true);
            CcMessageLog.Active = false;
            if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
            {
                return null;
            }
            if (!GmObjectConstants.IsMeshInSpace(curve.CurveMesh))
            {
                return null;
            }
            // Both end points are stored under the stamp before the curve, and a failure on either
            // point stops creation.
            if (!addOrSavePoint(startPoint, stamp)
                || !addOrSavePoint(endPoint, stamp))
            {
                return null;
            }
            GmNurbsCurve gmCurve = new GmNurbsCurve(curve, CurveName, stamp);
            // The second argument is true only when a stamp exists.
            DataCenter.Instance.GmCurves.Add(gmCurve, stamp != null, stamp);
            // A closed curve is split into two curves, so it adds two to the counter.
            if (gmCurve.IsClosed)
            {
                var parms = new CcSubdivisionParameters_Curves();
                parms.Divisions = 2;
                parms.Method = CcSubdivisionMethod_Curves.Divisions;
                List<GmCurve> subdividedCurves = null;
                gmCurve.Subdivide(parms, true, stamp, out subdividedCurves);
                if (!ActiveState.Scripting)
                {
                    _newCurvesCount += 2;
                }
            }
            else
            {
                if (!ActiveState.Scripting)
                {
                    _newCurvesCount++;
                }
            }

            // Every created curve, whether interactive or scripted, is recorded in the script
            // history with the current degree, points and name.
            var tuple = new Tuple<int, List<PointExpressionsCmdData>, string, int>(Degree, SamplePoints, CurveName, gmCurve.Id);
            var resultScript = ToScript(tuple);
            ScriptManager.Instance.ScriptHistory.AddScript(resultScript, true, true);
            return gmCurve;
        }
        /// <summary>
        /// Fits a new NURBS curve to an existing one's sample points. Control points and sample
        /// points are flattened into x,y,z triples.
        /// </summary>
        private void addFittedGmNurbsCurve(GmNurbsCurve curve, CommandStamp stamp)
        {
            int degree = curve.CcNurbsCurve.Degree;
            double[] controlPoints = new double[curve.CcNurbsCurve.ControlPointsCount * 3];
            int i = 0;
            foreach (var cp in curve.CcNurbsCurve.ControlPoints)
            {
                controlPoints[i++] = cp.Location.X;
                controlPoints[i++] = cp.Location.Y;
                controlPoints[i++] = cp.Location.Z;
            }
            double[] samplePoints = new double[curve.CcNurbsCurve.SamplePoints.Count * 3];
            i = 0;
            foreach (var p in curve.CcNurbsCurve.SamplePoints)
            {
                samplePoints[i++] = p.X;
                samplePoints[i++] = p.Y;
                samplePoints[i++] = p.Z;
            }
            double[] weights = curve.CcNurbsCurve.ControlPoints.Select(cp => cp.Weight).ToArray();
            // The knot array gets two extra slots, repeating the first and last knots. Example:
            // knots 0,0,1,1 become 0,0,0,1,1,1.
            double[] knots = new double[curve.CcNurbsCurve.KnotsCount + 2];
            for(i = 0; i < knots.Length; i++)
            {
                if (i == 0)
                {
                    knots[i] = curve.CcNurbsCurve.Knots.First();
                }
                else if (i == knots.Length - 1)
                {
                    knots[i] = curve.CcNurbsCurve.Knots.Last();
                }
                else
                    knots[i] = curve.CcNurbsCurve.Knots[i - 1];
            }
            RennoVex.FittingParams flag = RennoVex.FittingParams.FitNurbsCurveFlag;
            double sumErrorBefore = 0, sumErrorAfter = 0;
            // The control points, weights and knots are passed by reference, so on success they
            // hold the fitted values. The two error sums are returned the same way.
            var result = RennoVex.GeometryOperations.FitNurbsCurve(degree, ref controlPoints, ref weights, ref knots, samplePoints, flag, ref sumErrorBefore, ref sumErrorAfter);
            if (result)
            {
                // The flattened control points are read back in triples to build the fitted curve,
                // which is highlighted and stored without a name.
                var controlPointsList = new List<CcPoint3d>();
                for (i = 0; i < controlPoints.Length; i+=3)
                {
                    controlPointsList.Add(new CcPoint3d(controlPoints[i], controlPoints[i + 1], controlPoints[i + 2]));
                }
                
                var fittedCurve = new GmNurbsCurve(CcNurbsCurve.Create(degree, controlPointsList, knots, weights), null, stamp);
                fittedCurve.Highlight();
                DataCenter.Instance.GmCurves.Add(fittedCurve, stamp != null, stamp);
                MessageCenter.Instance.InfoMessage(string.Format("Sum error before: {0}, sum error after: {1}", sumErrorBefore, sumErrorAfter));
            }
        }

    }
}
