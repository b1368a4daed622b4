/*
 * Runs an interactive edit of one NURBS curve's control points: it either moves a chosen set of
 * them by the vector from a start point to an end point, or gives them all one new weight. It also
 * replays the same edits from scripts. DoExecute is the single entry: a curve or null starts a
 * session, a clicked point advances the phase, and the two tuple shapes come from TryParseScript.
 * The phase field drives the sequence SelectingControlPoints, LocatingStartPoint,
 * LocatingEndPoint, then Apply, and selection starts again afterwards. Update previews the result
 * on a duplicate of the curve, and the stored curve's geometry is changed only in
 * changeControlPoints, which saves it for undo first and records the equivalent script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using GlobalsOrtho = CALMENO.GeometryLibrary.CcGlobals;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class NurbsCurveEditCommand : CADCommand, IScriptable
    {
        #region Instance

        /// <summary>
        /// The constructor is private, so this is the only instance, and its fields carry over from
        /// one editing session to the next unless a start step overwrites them.
        /// </summary>
        private static readonly NurbsCurveEditCommand _instance = new NurbsCurveEditCommand();

        public static NurbsCurveEditCommand Instance => _instance;

        #endregion

        #region Events

        /// <summary>
        /// Static notifications raised as each phase begins or its input is set; the EventHandler
        /// ones pass this instance as sender and null as the arguments.
        /// </summary>
        public static event EventHandler ControlPointsSelectingWasStarted;
        public static event Action ControlPointsWereSet;
        public static event EventHandler StartPointLocatingWasStarted;
        public static event Action StartPointWasSet;
        public static event EventHandler EndPointLocatingWasStarted;
        public static event Action EndPointWasSet;

        #endregion

        #region Properties

        public NurbsCurveEditPhases Phase => _phase;
        public GmNurbsCurve Curve => _curve;

        #endregion

        #region Fields

        private GmNurbsCurve _curve;
        private NurbsCurveEditPhases _phase;
        /// <summary>
        /// Chooses the kind of edit. Update, Escape, ReactOnSelectionChange,
        /// StartSelectingControlPoints and changeControlPoints treat every value other than
        /// TranslatingControlPoints as a weight change.
        /// </summary>
        public NurbsCurveEditActions Action;

        /// <summary>
        /// Ends of the translation vector. Update fills them from a focused point or from the
        /// cursor, and the shift applied to each control point is EndPoint minus StartPoint.
        /// </summary>
        public PointExpressionsCmdData StartPoint = PointExpressionsCmdData.Zero;
        public PointExpressionsCmdData EndPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// Rebuilt from the curve's IsSelected flags on each selection change, and cleared after
        /// Apply and on Exit.
        /// </summary>
        public List<GmControlPoint> SelectedControlPoints { get; private set; } = new List<GmControlPoint>();
        /// <summary>
        /// Weight given to every selected control point when changing weights; Update previews it
        /// and Apply writes it.
        /// </summary>
        public double NewWeight { get; set; } = 1.0;

        /// <summary>
        /// This is the phase to return to when Ctrl is released. OnKeyDown saves it only outside the
        /// selecting phase so that a held Ctrl does not save the selecting phase over the real one.
        /// </summary>
        private NurbsCurveEditPhases _savedPhase;

        private readonly string _selectControlPointsToTranslatePrompt = $"Select control points which you want to translate{RegularMessages.EscapeToLeave}";
        private readonly string _selectControlPointsToChangePrompt = $"Select control points which you want to change weight{RegularMessages.EscapeToLeave}";
        private readonly string _locateStartPointPrompt = $"Locate start point of translation vector{RegularMessages.CtrlToSelectMore}";
        private readonly string _locateEndPointPrompt = $"Locate end point of translation vector {RegularMessages.CtrlToSelectMore}";

        /// <summary>
        /// One display object per geometry type, created once by initializeDBOsIfNeeded. Only the
        /// Curve entry receives preview data here; the other entries are only cleared.
        /// </summary>
        private Dictionary<GmObjectType, DBO> _currentDBOMap = new Dictionary<GmObjectType, DBO>();

        /// <summary>
        /// Helper graphics for the translation vector, a point marker and a line, filled by
        /// setupTemporaryDBOData.
        /// </summary>
        private PointDBO _tempPointDBO = new PointDBO();
        private CurveDBO _tempCurveDBO = new CurveDBO();

        #endregion

        #region Constructors

        private NurbsCurveEditCommand() : base("NURBS curve edited")
        {
            this._startInformation = "Start editing a NURBS curve...";
        }

        #endregion

        #region Command Members

        protected override void DoExecute(object parameter)
        {
            // The parameter's type picks the path: a curve starts editing, null edits the first
            // selected NURBS curve, a CcPoint3d is a confirming click, and the two tuple shapes
            // are script calls for translation and for weight change. Any other type does nothing.
            if (parameter is GmNurbsCurve)
            {
                start(parameter as GmNurbsCurve);
            }
            else if (parameter == null)
            {
                // Keyword or chord: the selected NURBS curve is edited.
                var selected = DataCenter.Instance.SelectedGmCurves.OfType<GmNurbsCurve>().FirstOrDefault();
                if (selected != null)
                {
                    start(selected);
                }
                else
                {
                    // No NURBS curve among the selected curves leaves the command without a curve
                    // or phase change.
                    MessageCenter.Instance.WarningMessage("Select a NURBS curve to edit.");
                }
            }
            else if (parameter is CcPoint3d)
            {
                // The clicked coordinates are not read here. StartPoint and EndPoint were already
                // filled by Update while the cursor moved, so the click only advances the phase.
                processPointFromMouseClick();
            }
            else if (parameter is Tuple<GmNurbsCurve, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData>)
            {
                processScriptParams(parameter as Tuple<GmNurbsCurve, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData>);
            }
            else if (parameter is Tuple<GmNurbsCurve, List<GmControlPoint>, double>)
            {
                processScriptParams(parameter as Tuple<GmNurbsCurve, List<GmControlPoint>, double>);
            }
        }

        public override void OnKeyDown(Key key)
        {
            // Pressing Ctrl while locating a point drops the vector and curve previews and goes
            // back to control point selection, so more points can be added before the move is
            // finished.
            if (MainWindow.ControlDown && _phase != NurbsCurveEditPhases.SelectingControlPoints)
            {
                cleanDBOsAndTempDBOs();
                _savedPhase = _phase;
                StartSelectingControlPoints();
            }

            base.OnKeyDown(key);
        }

        public override void OnKeyUp(Key key)
        {
            // Only the two locating phases are resumed; for any other saved phase the command
            // stays in selection. Resetting _savedPhase to None keeps later key-ups from resuming
            // again. StartPoint and EndPoint keep their values across the detour.
            if (!MainWindow.ControlDown && _savedPhase != NurbsCurveEditPhases.None && _phase != _savedPhase)
            {
                cleanDBOsAndTempDBOs();

                switch (_savedPhase)
                {
                    case NurbsCurveEditPhases.LocatingStartPoint: StartLocatingStartPoint(); break;
                    case NurbsCurveEditPhases.LocatingEndPoint: StartLocatingEndPoint(); break;
                }

                _savedPhase = NurbsCurveEditPhases.None;
            }

            base.OnKeyUp(key);
        }

        public override void ReactOnSelectionChange()
        {
            // In translation mode the selection is read only while selecting. Without Ctrl, a
            // non-empty selection jumps straight to locating the start point, so one click both
            // picks and advances, while holding Ctrl keeps adding points. _curve must already have
            // been set by start.
            if (Action == NurbsCurveEditActions.TranslatingControlPoints)
            {
                if (_phase == NurbsCurveEditPhases.SelectingControlPoints)
                {
                    SelectedControlPoints = _curve.ControlPoints.Where(c => c.IsSelected).ToList();

                    if (!MainWindow.ControlDown && SelectedControlPoints.Count > 0)
                    {                        
                        StartLocatingStartPoint();
                    }

                    ControlPointsWereSet?.Invoke();
                }
            }
            else
            {
                // In weight mode there are no further phases, so the selection is refreshed
                // whatever the phase and the preview in Update follows it.
                SelectedControlPoints = _curve.ControlPoints.Where(c => c.IsSelected).ToList();
                ControlPointsWereSet?.Invoke();
            }
            
            base.ReactOnSelectionChange();
        }

        public override void Apply()
        {
            base.Apply();
            
            // The new stamp must exist before changeControlPoints, because the undo copy saved
            // there is tagged with it.
            NewStamp();

            // Previews are cleared before the stored curve changes.
            cleanDBOsAndTempDBOs();

            changeControlPoints(_curve, SelectedControlPoints, Action, StartPoint, EndPoint, NewWeight, Stamp);
            
            SelectedControlPoints.Clear();

            SendUndoSaved(this);
            RaiseUnfocusAll();
            RaiseUnhighlightAll();
            RaiseWasApplied();

            PreProject.Instance.NeedToSave = true;

            // Returning to selection lets the next edit be made on the same curve without leaving
            // the command.
            StartSelectingControlPoints();
        }

        public override void Update()
        {
            if (Action == NurbsCurveEditActions.TranslatingControlPoints)
            {
                // The point for the current locating phase is taken first from a focused geometric
                // point and linked with SetGmPoint. Otherwise it comes from the cursor position
                // and the link is dropped. The event fires only when a value was taken, and for
                // the cursor only when SetOnlyUnfixedCoordinates returns true.
                if (_phase == NurbsCurveEditPhases.LocatingStartPoint)
                {
                    var point = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                    if (point != null)
                    {
                        StartPoint.SetGmPoint(point);
                        StartPointWasSet?.Invoke();
                    }
                    else if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(StartPoint, ActiveState.PointUnderCursor))
                    {
                        StartPoint.GmPoint = null;
                        StartPointWasSet?.Invoke();
                    }
                }
                else if (_phase == NurbsCurveEditPhases.LocatingEndPoint)
                {
                    var point = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                    if (point != null)
                    {
                        EndPoint.SetGmPoint(point);
                        EndPointWasSet?.Invoke();
                    }
                    else if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(EndPoint, ActiveState.PointUnderCursor))
                    {
                        EndPoint.GmPoint = null;
                        EndPointWasSet?.Invoke();
                    }
                }

                // The translated curve is previewed only once both ends exist. Control points are
                // moved on a duplicate, so the stored curve is untouched until Apply. For example,
                // start (0,0,0) and end (1,2,0) shift every selected point by (1,2,0) and keep its
                // weight.
                if (_phase == NurbsCurveEditPhases.LocatingEndPoint)
                {
                    // Fast mode is enabled only around the duplicate, move and mesh work, and
                    // disabled again below.
                    GlobalsOrtho.EnableFastMode(CcFastMode.All);
                    var duplicatedCurve = _curve.CcNurbsCurve.DuplicateCurve() as CcNurbsCurve;

                    var translation = EndPoint.Location - StartPoint.Location;

                    foreach (var curveControlPoint in SelectedControlPoints)
                    {
                        var changedLocation = curveControlPoint.ControlPoint.Location;
                        changedLocation.Translate(ref translation);
                        duplicatedCurve.SetControlPoint(curveControlPoint.U, changedLocation, curveControlPoint.ControlPoint.Weight);
                    }

                    // If no mesh or no CurveBOData results, the curve preview is cleared rather
                    // than left showing an older shape.
                    var newCurveBOData = duplicatedCurve.CreateCurveMesh(CcCurveMeshLevel.Lines)?.CreateBOData() as CurveBOData;

                    if (newCurveBOData != null)
                        (_currentDBOMap[GmObjectType.Curve] as CurveDBO).UpdateBuffers(newCurveBOData);
                    else
                        _currentDBOMap[GmObjectType.Curve].Clear();

                    GlobalsOrtho.DisableFastMode();
                }

                // The vector helpers are rebuilt in both locating phases. A null result leaves
                // that helper's buffers as they were, which is the case for both helpers while
                // selecting.
                setupTemporaryDBOData(out var curveBOData, out var pointBOData);

                if (curveBOData != null)
                    _tempCurveDBO.UpdateBuffers(curveBOData);
                if (pointBOData != null)
                    _tempPointDBO.UpdateBuffers(pointBOData);

            }
            else
            {
                // Weight mode previews on every update in any phase. Each selected point keeps its
                // position and takes NewWeight; raising a weight from 1.0 to 2.0 pulls the curve
                // toward that point.
                GlobalsOrtho.EnableFastMode(CcFastMode.All);
                var duplicatedCurve = _curve.CcNurbsCurve.DuplicateCurve() as CcNurbsCurve;

                foreach (var cp in SelectedControlPoints)
                {
                    duplicatedCurve.SetControlPoint(cp.U, cp.ControlPoint.Location, NewWeight);
                }

                var newCurveBOData = (duplicatedCurve.CreateCurveMesh(CcCurveMeshLevel.Lines))?.CreateBOData() as CurveBOData;

                if (newCurveBOData != null)
                    (_currentDBOMap[GmObjectType.Curve] as CurveDBO).UpdateBuffers(newCurveBOData);
                else
                    _currentDBOMap[GmObjectType.Curve].Clear();

                GlobalsOrtho.DisableFastMode();
            }

            base.Update();
        }

        public override void Escape()
        {
            // Escape steps back one phase: from end point to start point with the previews
            // cleared, and from start point to selection. In selection it first clears any
            // selected control points and exits only when none are selected. In phase None it does
            // nothing.
            if (Action == NurbsCurveEditActions.TranslatingControlPoints)
            {
                switch (_phase)
                {
                    case NurbsCurveEditPhases.None: return;
                    case NurbsCurveEditPhases.SelectingControlPoints:

                        if (_curve.HasSelectedControlPoint())
                        {
                            _curve.UnselectUnfocusControlPoints();
                            RaiseForceToRedraw();
                            return;
                        }

                        Exit();
                        return;
                    case NurbsCurveEditPhases.LocatingStartPoint: StartSelectingControlPoints(); return;
                    case NurbsCurveEditPhases.LocatingEndPoint:
                        cleanDBOsAndTempDBOs();
                        StartLocatingStartPoint();
                        return;
                }
            }
            else
            {
                // Weight mode has no phases to step back through, so Escape either clears the
                // selection or exits.
                if (_curve.HasSelectedControlPoint())
                {
                    _curve.UnselectUnfocusControlPoints();
                    RaiseForceToRedraw();
                    return;
                }

                Exit();
                return;
            }
        }

        public override void Exit()
        {
            // _curve may still be null if no curve was started yet, hence the null-conditional
            // call.
            _curve?.UnselectUnfocusControlPoints();
            SelectedControlPoints.Clear();

            // Clearing EditedEntity undoes the marking made in start.
            ActiveState.EditedEntity = null;

            RaiseForceToRedraw();
            base.Exit();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Restores the curve copy that changeControlPoints saved under this stamp.
            UndoAndLink(stamp, DataCenter.Instance.GmCurves, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmCurves, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        #endregion

        #region IScriptable Members

        public string ToScript(object parameter)
        {
            // A translation is written as the curve id, the control point ids as a nested list,
            // and the two points as point scripts built from the points found or created here.
            if (parameter is Tuple<GmNurbsCurve, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData>)
            {
                var paramPack = parameter as Tuple<GmNurbsCurve, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData>;

                GmNurbsCurve curve = paramPack.Item1;
                List<GmControlPoint> cps = paramPack.Item2;
                PointExpressionsCmdData startPoint = paramPack.Item3;
                PointExpressionsCmdData endPoint = paramPack.Item4;

                startPoint.TryFindOrCreateGmPoint(null, false, out GmPoint startGmPoint);
                endPoint.TryFindOrCreateGmPoint(null, false, out GmPoint endGmPoint);

                string sStartPointScript = ScriptHelper.CreateScriptFromGmPoint(startGmPoint, true);
                string sEndPointScript = ScriptHelper.CreateScriptFromGmPoint(endGmPoint, true);

                // The field names and flag array line up with the values array by position.
                string str = ConvertHelper.ToStringSeparatedByComma(new object[] { curve.Id, ConvertHelper.ToStringSeparatedByComma(cps.Select(cp => cp.Id).ToArray(), null, null), sStartPointScript, sEndPointScript },
                                                                    new[] { "curve", "controlPoints", "startPoint", "endPoint" },
                                                                    new[] { false, true, startGmPoint.Id < 1, endGmPoint.Id < 1 });  //only add name if the point is new!
                return ScriptManager.CreateScript(GetType().Name, str);
            }
            else if (parameter is Tuple<GmNurbsCurve, List<GmControlPoint>, double>)
            {
                var paramPack = parameter as Tuple<GmNurbsCurve, List<GmControlPoint>, double>;

                GmNurbsCurve curve = paramPack.Item1;
                List<GmControlPoint> cps = paramPack.Item2;
                double newWeight = paramPack.Item3;               

                // The weight is written with ToInvariantString, and TryParseScript reads it back
                // through the same conversion.
                string str = ConvertHelper.ToStringSeparatedByComma(new object[] { curve.Id, ConvertHelper.ToStringSeparatedByComma(cps.Select(cp => cp.Id).ToArray(), null, null), newWeight.ToInvariantString() },
                                                                    new[] { "curve", "controlPoints", "newWeight" },
                                                                    new[] { false, true, false });
                return ScriptManager.CreateScript(GetType().Name, str);
            }

            // Any other parameter gives null.
            return null;
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly five arguments are accepted, and i walks them in order: curve id, control
            // point ids, start point, end point, weight.
            var expectedLength = 5;
            if (args.Length == expectedLength)
            {
                int i = 0;

                if (ParserHelper.TryParse(args[i].ToString(), out int curveId)
                        && FindHelper.TryFindEntity(curveId, DataCenter.Instance.GmCurves, out GmCurve gmCurve, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
                {
                    // An id that names a curve of another type is reported and rejects the script.
                    if (!(gmCurve is GmNurbsCurve))
                    {
                        RegularMessages.ErrorNotTypeOf("Curve", "NurbsCurve");
                        return false;
                    }

                    var curve = (gmCurve as GmNurbsCurve);
                    i++;

                    if (ConvertHelper.TryIronPythonListToStandardArray(args[i], out int[] cpsIds, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                    {
                        List<GmControlPoint> cps = new List<GmControlPoint>();

                        foreach (var cpId in cpsIds)
                        {
                            var cp = curve.ControlPoints.FirstOrDefault(c => c.Id == cpId);

                            // An unknown control point id is reported and skipped, so parsing goes
                            // on with the ids that matched, and an empty list is still accepted.
                            if (cp == null)
                            {
                                RegularMessages.ErrorNotFoundEntity("Control point", cpId);
                                continue;
                            }

                            cps.Add(cp);
                        }

                        i++;
                        // Translation needs both point slots to be non-null. If either is null, i
                        // moves past both to index 4 and that argument is parsed as the weight.
                        if (args[i] != null && args[i + 1] != null)
                        {
                            if (ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out GmPoint startPoint))
                            {
                                PointExpressionsCmdData sp = new PointExpressionsCmdData(startPoint);

                                i++;
                                // If either point cannot be found or created, the branch falls
                                // through and the method returns false.
                                if (ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out GmPoint endPoint))
                                {
                                    PointExpressionsCmdData ep = new PointExpressionsCmdData(endPoint);

                                    result = new Tuple<GmNurbsCurve, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData>(curve, cps, sp, ep);
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            i++;
                            i++;

                            if (ParserHelper.TryParse(args[i].ToInvariantString(), out double newWeight))
                            {
                                result = new Tuple<GmNurbsCurve, List<GmControlPoint>, double>(curve, cps, newWeight);
                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Shared by Apply and both script paths; the stamp decides which undo group the saved copy
        /// joins. Geometry library messages are collected in an errors-only batch and reported once
        /// at the end.
        /// </summary>
        private void changeControlPoints(GmNurbsCurve curve,
                                         List<GmControlPoint> cps,
                                         NurbsCurveEditActions action,
                                         PointExpressionsCmdData startPoint,
                                         PointExpressionsCmdData endPoint,
                                         double newWeight,
                                         CommandStamp stamp)
        {
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            //Save for undo before changing happens!
            DataCenter.Instance.GmCurves.Save(curve, stamp);

            if (action == NurbsCurveEditActions.TranslatingControlPoints)
            {
                // The weight path passes null points, which are read only in this branch and in
                // the matching ToScript call.
                var translation = endPoint.Location - startPoint.Location;

                foreach (var curveControlPoint in cps)
                {
                    var changedLocation = curveControlPoint.ControlPoint.Location;
                    changedLocation.Translate(ref translation);
                    // Each control point is addressed by its U and keeps its current weight.
                    curve.CcNurbsCurve.SetControlPoint(curveControlPoint.U, changedLocation, curveControlPoint.ControlPoint.Weight);
                }
            }
            else
            {
                foreach (var cp in cps)
                {
                    curve.CcNurbsCurve.SetControlPoint(cp.U, cp.ControlPoint.Location, newWeight);
                }
            }

            // Geometry is rebuilt, the SamplePoints list is cleared, the control point objects are
            // refreshed and unselected, and then the render object is recreated, so the render
            // data comes from the updated geometry.
            curve.CcNurbsCurve.UpdateGeometry();
            curve.CcNurbsCurve.SamplePoints?.Clear();
            curve.UpdateControlPoints();
            curve.UnselectUnfocusControlPoints();

            //create rbo of the changed object
            curve.CreateRBO(false);
            CcMessageLog.EndBatch();
            if (CcMessageLog.BatchHasErrors)
            {
                MessageLoggingCenter.Instance.ErrorMessage(CcMessageLog.BatchResultString, CcMessageLog.BatchErrorDetails());
            }

            // The edit goes into the script history as a call of this command with the same curve,
            // control points and points or weight.
            string script;
            if (action == NurbsCurveEditActions.TranslatingControlPoints)
            {
                script = ToScript(new Tuple<GmNurbsCurve, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData>(curve, cps, startPoint, endPoint));
            }
            else
            {
                script = ToScript(new Tuple<GmNurbsCurve, List<GmControlPoint>, double>(curve, cps, newWeight));
            }

            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// Script runs use the stamp of the executing script command instead of NewStamp, and skip
        /// the phase, preview and event handling of Apply.
        /// </summary>
        private void processScriptParams(Tuple<GmNurbsCurve, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData> parameter)
        {
            GmNurbsCurve curve = parameter.Item1;
            List<GmControlPoint> cps = parameter.Item2;
            PointExpressionsCmdData startPoint = parameter.Item3;
            PointExpressionsCmdData endPoint = parameter.Item4;

            // The 0.0 weight is ignored because the action is translation.
            changeControlPoints(curve, cps, NurbsCurveEditActions.TranslatingControlPoints, startPoint, endPoint, 0.0, ActiveState.StampOfScriptExecuteCommand);
            RaiseForceToRedraw();
        }

        private void processScriptParams(Tuple<GmNurbsCurve, List<GmControlPoint>, double> parameter)
        {
            GmNurbsCurve curve = parameter.Item1;
            List<GmControlPoint> cps = parameter.Item2;
            double newWeight = parameter.Item3;

            // Null points are passed because the weight action never reads them.
            changeControlPoints(curve, cps, NurbsCurveEditActions.ChangingWeights, null, null, newWeight, ActiveState.StampOfScriptExecuteCommand);
            RaiseForceToRedraw();
        }

        private bool canEditCurve(GmNurbsCurve curve, bool showErrorMessage)
        {
            // A curve that belongs to any surface is refused. The warning says "a surface" for one
            // parent and "surfaces" for two or more.
            if (curve.ParentSurfaces.Count() > 0)
            {
                if (showErrorMessage)
                {
                    var numberOfSurfaces = curve.ParentSurfaces.Count() > 1 ? "surfaces" : "a surface";
                    MessageBoxStd.Show(MessageType.Warning, "Cannot edit control points", "You cannot edit control points because the selected nurbs curve is a part of " + numberOfSurfaces + ".");
                }

                return false;
            }

            return true;
        }

        private void start(GmNurbsCurve curve)
        {
            // A refused curve ends the command before any state is set.
            if (!canEditCurve(curve, true))
            {
                Exit();
                return;
            }

            // The curve is marked as edited, then display objects are created once and registered
            // with the base lists, the settings panel is shown, and selection begins.
            ActiveState.EditedEntity = curve;
            _curve = curve;

            MessageCenter.Instance.InfoMessage(_startInformation);

            initializeDBOsIfNeeded();

            ClearDBOsAndTempDBOs();

            // The four map entries and the two helper objects are added after the base lists are
            // cleared.
            DBOs.AddRange(_currentDBOMap.Values);

            TempDBOs.Add(_tempPointDBO);
            TempDBOs.Add(_tempCurveDBO);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.NurbsCurveEdit);
            StartSelectingControlPoints();
        }

        public void StartSelectingControlPoints()
        {
            // Selection is limited to NURBS control points and the selection type is locked.
            // Cursor point drawing and the place/select auto-switch are off because no location is
            // being picked.
            _phase = NurbsCurveEditPhases.SelectingControlPoints;

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;           
            ActiveState.DrawPointUnderCursor = false;

            SelectionManager.Instance.SelectOnly(SelectionEntityType.NurbsCurveControlPoints);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
                      
            // The prompt reflects Action, so it should be set before selection starts.
            if (Action == NurbsCurveEditActions.TranslatingControlPoints)
            {
                ShowPrompt(_selectControlPointsToTranslatePrompt);
            }
            else
            {
                ShowPrompt(_selectControlPointsToChangePrompt);
            }
            //clear state
            RaiseUnfocusAll();
            RaiseForceToRedraw();
            
            ControlPointsSelectingWasStarted?.Invoke(this, null);
        }

        public void StartLocatingStartPoint()
        {
            // The scene switches to Place mode with point selection, so Update can take either a
            // focused point or the cursor location as StartPoint.
            _phase = NurbsCurveEditPhases.LocatingStartPoint;
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.DrawPointUnderCursor = true;

            ShowPrompt(_locateStartPointPrompt);
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            Scene.ControlMode = SceneControlMode.Place;

            RaiseUnfocusAll();
            RaiseForceToRedraw();

            StartPointLocatingWasStarted?.Invoke(this, null);
        }

        public void StartLocatingEndPoint()
        {
            // Same setup as for the start point; Update now fills EndPoint and starts the curve
            // preview.
            _phase = NurbsCurveEditPhases.LocatingEndPoint;
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.DrawPointUnderCursor = true;

            ShowPrompt(_locateEndPointPrompt);
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            Scene.ControlMode = SceneControlMode.Place;

            RaiseUnfocusAll();
            RaiseForceToRedraw();

            EndPointLocatingWasStarted?.Invoke(this, null);
        }

        private void processPointFromMouseClick()
        {
            // A click advances one phase: selection to start point, start point to end point, and
            // end point to Apply. A click in selection advances whether or not points are
            // selected.
            switch (_phase)
            {
                case NurbsCurveEditPhases.None:
                    break;
                case NurbsCurveEditPhases.SelectingControlPoints:
                    StartLocatingStartPoint();
                    ControlPointsWereSet?.Invoke();
                    break;
                case NurbsCurveEditPhases.LocatingStartPoint:
                    StartPointWasSet?.Invoke();
                    StartLocatingEndPoint();
                    break;
                case NurbsCurveEditPhases.LocatingEndPoint:
                    EndPointWasSet?.Invoke();
                    Apply();
                    break;
            }
        }

        /// <summary>
        /// initializeDBOsIfNeeded must have run first, since the dictionary indexer throws
        /// KeyNotFoundException for a missing type.
        /// </summary>
        private void cleanDBOsAndTempDBOs()
        {
            _currentDBOMap[GmObjectType.Point].Clear();
            _currentDBOMap[GmObjectType.Curve].Clear();
            _currentDBOMap[GmObjectType.Surface].Clear();
            _currentDBOMap[GmObjectType.Solid].Clear();
            _tempPointDBO.Clear();
            _tempCurveDBO.Clear();
        }

        /// <summary>
        /// Each entry is created only once, so the same display objects are reused across sessions.
        /// </summary>
        private void initializeDBOsIfNeeded()
        {
            if (!_currentDBOMap.ContainsKey(GmObjectType.Point))
            {
                _currentDBOMap[GmObjectType.Point] = new PointDBO();
            }
            if (!_currentDBOMap.ContainsKey(GmObjectType.Curve))
            {
                _currentDBOMap[GmObjectType.Curve] = new CurveDBO();
            }
            if (!_currentDBOMap.ContainsKey(GmObjectType.Surface))
            {
                _currentDBOMap[GmObjectType.Surface] = new SurfaceDBO();
            }
            if (!_currentDBOMap.ContainsKey(GmObjectType.Solid))
            {
                _currentDBOMap[GmObjectType.Solid] = new SolidDBO();
            }
        }

        /// <summary>
        /// In the start phase it builds one marker at StartPoint. In the end phase it builds a line
        /// with indices 0 and 1 from StartPoint to EndPoint, plus markers at both ends. Other
        /// phases leave both outputs null.
        /// </summary>
        void setupTemporaryDBOData(out CurveBOData curveBOData, out PointBOData pointBOData)
        {
            curveBOData = null;
            pointBOData = null;

            if (_phase == NurbsCurveEditPhases.LocatingStartPoint)
            {
                pointBOData = new PointBOData();
                pointBOData.PointsVertices = new[] { StartPoint.Location.ToVector3() };
            }
            else if (_phase == NurbsCurveEditPhases.LocatingEndPoint)
            {
                curveBOData = new CurveBOData();
                curveBOData.LinesVertices = new[] { StartPoint.Location.ToVector3(), EndPoint.Location.ToVector3() };
                curveBOData.LinesIndices = new int[] { 0, 1 };

                pointBOData = new PointBOData();
                pointBOData.PointsVertices = new[] { StartPoint.Location.ToVector3(), EndPoint.Location.ToVector3() };
            }
        }

        #endregion
    }
}
