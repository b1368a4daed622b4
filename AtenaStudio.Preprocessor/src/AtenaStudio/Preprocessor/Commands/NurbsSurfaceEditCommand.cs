/*
 * Lets the user edit the control points of one NURBS surface, either by moving the selected points
 * along a vector or by giving them a new weight. Work on a surface begins in DoExecute, which
 * refuses surfaces that belong to a solid, registers the preview display objects and enters
 * control-point selection. From there, selection changes, Ctrl key presses, Escape and mouse
 * clicks move _phase from selecting points to locating the start point and then the end point.
 * Update redraws a preview on a duplicated surface. Apply and script execution both change the
 * real geometry through changeControlPoints, which saves the surface under a stamp for undo and
 * records a script line. ToScript and TryParseScript convert between script text and the tuple
 * parameters that DoExecute accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// The private constructor and static Instance make one shared object, so _surface, _phase,
    /// SelectedControlPoints, StartPoint and EndPoint persist between editing sessions. They are
    /// only partly reset by Exit and start.
    /// </summary>
    public sealed class NurbsSurfaceEditCommand : CADCommand, IScriptable
    {
        #region Singleton code

        /// <summary>
        /// Assigned once in the static constructor before any member is used; it is never replaced.
        /// </summary>
        private static readonly NurbsSurfaceEditCommand _instance;

        static NurbsSurfaceEditCommand()
        {
            _instance = new NurbsSurfaceEditCommand();
        }

        #endregion Singleton code

        #region Prompts

        /// <summary>
        /// Shown through ShowPrompt when a phase begins. The two selection prompts are chosen by
        /// Action. The two locating prompts carry the Ctrl hint because holding Ctrl during
        /// location returns to selection (see OnKeyDown).
        /// </summary>
        private readonly string _selectControlPointsToTranslatePrompt = "Select control points which you want to translate" + RegularMessages.EscapeToLeave;
        private readonly string _selectControlPointsToChangePrompt = "Select control points which you want to change weight" + RegularMessages.EscapeToLeave;
        private readonly string _locateStartPointPrompt = "Locate start point of translation vector" + RegularMessages.CtrlToSelectMore;
        private readonly string _locateEndPointPrompt = "Locate end point of translation vector " + RegularMessages.CtrlToSelectMore;

        #endregion Prompts

        #region Variables

        /// <summary>
        /// Assigned only in start. ReactOnSelectionChange, Update and Escape dereference it without
        /// a null check, so they rely on start having run first.
        /// </summary>
        private GmNurbsSurface _surface;
        /// <summary>
        /// Decides the branch taken by Update, Escape, OnKeyDown and processPointFromMouseClick. It
        /// is written only by StartSelectingControlPoints, StartLocatingStartPoint and
        /// StartLocatingEndPoint.
        /// </summary>
        private NurbsSurfaceEditPhases _phase;

        /// <summary>
        /// Which action to do.
        /// </summary>
        public NurbsSurfaceEditActions Action;

        /// <summary>
        /// Preserve current phase when user hold Ctrl key (toggle select points mode).
        /// </summary>
        private NurbsSurfaceEditPhases _savedPhase = NurbsSurfaceEditPhases.None;

        /// <summary>
        /// Temporary DBOs.
        /// </summary>
        private Dictionary<GmObjectType, DBO> _currentDBOMap = new Dictionary<GmObjectType, DBO>();

        /// <summary>
        /// Cursor markers for the translation vector: a single point while the start is located,
        /// and two points plus a line while the end is located. setupTemporaryDBOData fills them
        /// and start adds them to TempDBOs.
        /// </summary>
        private PointDBO _tempPointDBO = new PointDBO();
        private CurveDBO _tempCurveDBO = new CurveDBO();

        #endregion Variables

        #region Properties

        /// <summary>
        /// Points which user has selected.
        /// </summary>
        public List<GmControlPoint> SelectedControlPoints { get; private set; } = new List<GmControlPoint>();

        /// <summary>
        /// Start point (of translation vector) set by user. Is invalid until the second phase (it has not been set)
        /// </summary>
        public PointExpressionsCmdData StartPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// End point (of translation vector) set by user. Is invalid until the second phase (it has not been set)
        /// </summary>
        public PointExpressionsCmdData EndPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// New weight set by user.
        /// </summary>
        public double NewWeight { get; set; } = 1.0;

        #endregion Properties

        #region Initialization

        /// <summary>
        /// The base receives the text describing the command. _startInformation is shown as an info
        /// message each time start succeeds.
        /// </summary>
        private NurbsSurfaceEditCommand()
            : base("NURBS surface edited")
        {
            _startInformation = "Start editing a NURBS surface...";
        }

        /// <summary>
        /// The only way to reach the command, since the constructor is private.
        /// </summary>
        public static NurbsSurfaceEditCommand Instance
        {
            get => _instance;
        }

        #endregion Initialization

        #region Events

        /// <summary>
        /// Raised when the command is started in 1. phase (select control points and RB).
        /// </summary>
        public static event EventHandler ControlPointsSelectingWasStarted;

        /// <summary>
        /// Raised when user selected control points and change current chasing ring from 1. phase to 2. phase.
        /// </summary>
        public static event Action ControlPointsWereSet;

        /// <summary>
        /// The locating events fire once when a phase begins. The "WasSet" events fire from Update
        /// each time the point follows the cursor or a focused point, and again on the click, so a
        /// listener can receive them many times per phase.
        /// </summary>
        public static event EventHandler StartPointLocatingWasStarted;
        public static event Action StartPointWasSet;
        public static event EventHandler EndPointLocatingWasStarted;
        public static event Action EndPointWasSet;
        #endregion Events

        #region Properties

        /// <summary>
        /// Read-only for callers; use the Start... methods to change the phase so that prompts,
        /// selection filters and events stay consistent with it.
        /// </summary>
        public NurbsSurfaceEditPhases Phase { get => _phase; }

        public GmNurbsSurface Surface { get => _surface; }

        #endregion Properties


        /// <summary>
        /// Start editing of a NURBS surface, process a clicked point, or change control points according to script parameters.
        /// </summary>
        /// <param name="parameter">surfaceToEdit, clicked point, or script parameters</param>
        protected override void DoExecute(object parameter)
        {
            // The parameter is dispatched by its runtime type: a surface starts editing on it,
            // null starts on the first selected NURBS surface, a point is a click, and the two
            // tuple shapes come from scripts. Any other value throws NotSupportedException.
            if (parameter is GmNurbsSurface surfaceToEdit)
            {
                start(surfaceToEdit);
            }
            else if (parameter == null)
            {
                // Keyword or chord: the selected NURBS surface is edited.
                var selected = DataCenter.Instance.SelectedGmSurfaces.OfType<GmNurbsSurface>().FirstOrDefault();
                // When no NURBS surface is selected, only a warning is shown and the phase stays
                // as it was.
                if (selected != null)
                {
                    start(selected);
                }
                else
                {
                    MessageCenter.Instance.WarningMessage("Select a NURBS surface to edit.");
                }
            }
            else if (parameter is CcPoint3d)
            {
                // The clicked coordinates are not read here; Update has already copied the cursor
                // or focused point into StartPoint or EndPoint, so the click only advances the
                // phase.
                processPointFromMouseClick();
            }
            else if (parameter is Tuple<GmNurbsSurface, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData> translateControlPointsTuple)
            {
                // Script input is applied at once through changeControlPoints using the script
                // stamp. It bypasses the phases and needs no earlier start.
                processScriptParams(translateControlPointsTuple);
            }
            else if (parameter is Tuple<GmNurbsSurface, List<GmControlPoint>, double> changeWeightsTuple)
            {
                processScriptParams(changeWeightsTuple);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        public override void OnKeyDown(Key key)
        {
            // Pressing Ctrl while a point is being located remembers that phase, clears the
            // preview and returns to selection so more control points can be added. The phase test
            // keeps a repeated key-down from overwriting _savedPhase with the selection phase.
            if (MainWindow.ControlDown && _phase != NurbsSurfaceEditPhases.SelectingControlPoints)
            {
                _savedPhase = _phase;
                cleanDBOsAndTempDBOs();
                StartSelectingControlPoints();
            }
            base.OnKeyDown(key);
        }

        public override void OnKeyUp(Key key)
        {
            // On Ctrl release, only a phase that Ctrl actually saved is restarted, and it is then
            // reset, so a later key release does not jump back to it.
            if (!MainWindow.ControlDown && _savedPhase != NurbsSurfaceEditPhases.None && _phase != _savedPhase)
            {
                cleanDBOsAndTempDBOs();
                // Only the two locating phases are restored. StartPoint keeps its earlier value,
                // so restoring the end-point phase continues from the same start.
                switch (_savedPhase)
                {
                    case NurbsSurfaceEditPhases.LocatingStartPoint:
                        StartLocatingStartPoint();
                        break;
                    case NurbsSurfaceEditPhases.LocatingEndPoint:
                        StartLocatingEndPoint();
                        break;
                }

                _savedPhase = NurbsSurfaceEditPhases.None;
            }

            base.OnKeyUp(key);
        }

        public override void ReactOnSelectionChange()
        {
            // In translate mode the selection is read only during the selection phase. A change
            // without Ctrl and with at least one selected point advances straight to locating the
            // start point, while Ctrl lets points accumulate. ControlPointsWereSet is raised even
            // when the list is empty.
            if (Action == NurbsSurfaceEditActions.TranslatingControlPoints)
            {
                if (_phase == NurbsSurfaceEditPhases.SelectingControlPoints)
                {
                    SelectedControlPoints = _surface.ControlPoints.Where(c => c.IsSelected).ToList();

                    if (!MainWindow.ControlDown && SelectedControlPoints.Count > 0)
                    {
                        StartLocatingStartPoint();
                    }
                    ControlPointsWereSet?.Invoke();
                }
            }
            else
            {
                // When changing weights, every selection change refreshes the list and the phase
                // never advances, so the preview in Update follows the selection directly.
                SelectedControlPoints = _surface.ControlPoints.Where(c => c.IsSelected).ToList();
                ControlPointsWereSet?.Invoke();
            }

            base.ReactOnSelectionChange();
        }

        /// <summary>
        /// NewStamp must come before changeControlPoints so the saved surface is filed under the
        /// new stamp for Undo. The preview is cleared before the real geometry changes.
        /// SelectedControlPoints is cleared only afterwards, because changeControlPoints also
        /// writes it into the script.
        /// </summary>
        public override void Apply()
        {
            base.Apply();
            NewStamp();
            cleanDBOsAndTempDBOs();
            changeControlPoints(_surface, SelectedControlPoints, Action, StartPoint, EndPoint, NewWeight, Stamp);
            SelectedControlPoints.Clear();

            SendUndoSaved(this);
            RaiseUnfocusAll(null);
            RaiseUnhighlightAll(null);
            RaiseWasApplied(null);
            PreProject.Instance.NeedToSave = true;

            // The command stays active after applying and waits for the next set of control points
            // on the same surface.
            StartSelectingControlPoints();
        }

        public override void Update()
        {
            if (Action == NurbsSurfaceEditActions.TranslatingControlPoints)
            {
                if (_phase == NurbsSurfaceEditPhases.LocatingStartPoint)
                {
                    // An existing focused point takes priority and links StartPoint to it.
                    // Otherwise only the coordinates that SetOnlyUnfixedCoordinates reports as
                    // changed are taken from the cursor, and the GmPoint link is dropped so the
                    // location stands on its own.
                    var focusedCursorPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                    if (focusedCursorPoint != null)
                    {
                        StartPoint.SetGmPoint(focusedCursorPoint);
                        StartPointWasSet?.Invoke();
                    }
                    else
                    {
                        if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(StartPoint, ActiveState.PointUnderCursor))
                        {
                            StartPoint.GmPoint = null;
                            StartPointWasSet?.Invoke();
                        }
                    }
                }
                else if (_phase == NurbsSurfaceEditPhases.LocatingEndPoint)
                {
                    var focusedCursorPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                    if (focusedCursorPoint != null)
                    {
                        EndPoint.SetGmPoint(focusedCursorPoint);
                        EndPointWasSet?.Invoke();
                    }
                    else
                    {
                        if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(EndPoint, ActiveState.PointUnderCursor))
                        {
                            EndPoint.GmPoint = null;
                            EndPointWasSet?.Invoke();
                        }
                    }
                }

                // The preview works on a copy of the kernel surface so the real surface stays
                // untouched until Apply. Each selected point is moved from its original location,
                // so repeated Update calls do not add up. Example: start (0,0,0) and end (1,2,0)
                // give the vector (1,2,0), so a control point at (3,0,1) is previewed at (4,2,1)
                // with its weight kept.
                if (_phase == NurbsSurfaceEditPhases.LocatingEndPoint)
                {
                    CcGlobals.EnableFastMode(CcFastMode.All);
                    var newSurface = _surface.CcNurbsSurface.DuplicateSurface(false) as CcNurbsSurface;
                    var vector = EndPoint.Location - StartPoint.Location;
                    foreach (var cp in SelectedControlPoints)
                    {
                        var newLocation = cp.ControlPoint.Location;
                        newLocation.Translate(ref vector);
                        newSurface.SetControlPoint(cp.U, cp.V, newLocation, cp.ControlPoint.Weight);
                    }
                    var surfaceData = newSurface?.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles)?.CreateBOData() as SurfaceBOData;
                    // When no mesh data can be made from the copy, the surface preview is cleared
                    // rather than left showing an old shape.
                    if (surfaceData != null)
                    {
                        (_currentDBOMap[GmObjectType.Surface] as SurfaceDBO).UpdateBuffers(surfaceData);
                    }
                    else
                    {
                        _currentDBOMap[GmObjectType.Surface] ?.Clear();
                    }
                    CcGlobals.DisableFastMode();
                }

                // In phases other than the two locating ones both outputs are null, so the
                // temporary markers keep whatever buffers they last had.
                setupTemporaryDBOData(out CurveBOData curveBOData, out PointBOData pointBOData);

                if (curveBOData != null)
                {
                    _tempCurveDBO.UpdateBuffers(curveBOData);
                }

                if (pointBOData != null)
                {
                    _tempPointDBO.UpdateBuffers(pointBOData);
                }
            }
            else // (Action == NurbsSurfaceEditActions.ChangingWeights)
            {
                // The weight preview runs on every Update whatever the phase. It sets NewWeight on
                // each selected point of a copy and meshes both triangles and surface lines.
                CcGlobals.EnableFastMode(CcFastMode.All);
                var newSurface = _surface.CcNurbsSurface.DuplicateSurface(false) as CcNurbsSurface;
                foreach (var cp in SelectedControlPoints)
                {
                    newSurface.SetControlPoint(cp.U, cp.V, cp.ControlPoint.Location, NewWeight);
                }
                var surfaceData = newSurface?.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles | CcSurfaceMeshLevel.SurfaceLines)?.CreateBOData() as SurfaceBOData;
                if (surfaceData != null)
                {
                    (_currentDBOMap[GmObjectType.Surface] as SurfaceDBO).UpdateBuffers(surfaceData);
                }
                else
                {
                    _currentDBOMap[GmObjectType.Surface] ?.Clear();
                }
                CcGlobals.DisableFastMode();
            }

            base.Update();
        }

        /// <summary>
        /// Escape steps back one stage. In selection, the first press clears selected points and a
        /// press with none selected exits. From the end point it clears the preview and relocates
        /// the start point.
        /// </summary>
        public override void Escape()
        {
            if (Action == NurbsSurfaceEditActions.TranslatingControlPoints)
            {
                switch (_phase)
                {
                    case NurbsSurfaceEditPhases.SelectingControlPoints:
                        if (_surface.HasSelectedControlPoint())
                        {
                            _surface.UnselectUnfocusControlPoints();
                            RaiseForceToRedraw(null);
                        }
                        else
                        {
                            Exit();
                        }
                        break;
                    case NurbsSurfaceEditPhases.LocatingStartPoint:
                        StartSelectingControlPoints();
                        break;
                    case NurbsSurfaceEditPhases.LocatingEndPoint:
                        cleanDBOsAndTempDBOs();
                        StartLocatingStartPoint();
                        break;
                }
            }
            else // (Action == NurbsSurfaceEditActions.ChangingWeight)
            {
                if (_surface.HasSelectedControlPoint())
                {
                    _surface.UnselectUnfocusControlPoints();
                    RaiseForceToRedraw(null);
                }
                else
                {
                    Exit();
                }
            }
        }

        /// <summary>
        /// _surface is not reset here; the null-conditional covers an Exit reached before any
        /// surface was started, such as a refusal in start.
        /// </summary>
        public override void Exit()
        {
            _surface?.UnselectUnfocusControlPoints();
            SelectedControlPoints.Clear();
            ActiveState.EditedEntity = null;
            RaiseForceToRedraw(null);
            base.Exit();
        }

        /// <summary>
        /// Restores the surface saved in changeControlPoints under this stamp, and relinks it with
        /// the layers.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.GmSurfaces, DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.GmSurfaces, DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }

        public string ToScript(object parameter)
        {
            // Start and end points are resolved to GmPoints with TryFindOrCreateGmPoint before
            // being written. Their per-argument flag is set only when the resolved point's Id is
            // below 1, so points with an assigned id are written differently from ones without.
            if (parameter is Tuple<GmNurbsSurface, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData> translateControlPointsTuple)
            {
                var surface = translateControlPointsTuple.Item1;
                var controlPointsToTranslate = translateControlPointsTuple.Item2;
                var startPoint = translateControlPointsTuple.Item3;
                var endPoint = translateControlPointsTuple.Item4;

                startPoint.TryFindOrCreateGmPoint(null, false, out GmPoint startGmPoint);
                endPoint.TryFindOrCreateGmPoint(null, false, out GmPoint endGmPoint);

                string startPointScript = ScriptHelper.CreateScriptFromGmPoint(startGmPoint, true);
                string endPointScript = ScriptHelper.CreateScriptFromGmPoint(endGmPoint, true);
                
                // Control-point Ids are joined into one nested comma list; the flag array marks
                // that argument with true.
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        surface.Id,
                        ConvertHelper.ToStringSeparatedByComma(controlPointsToTranslate.Select(cp => cp.Id).ToArray()),
                        startPointScript,
                        endPointScript
                    },
                    new string[] { "surface", "controlPoints", "startPoint", "endPoint" },
                    new bool[] { false, true, startGmPoint.Id < 1, endGmPoint.Id < 1 });
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else if (parameter is Tuple<GmNurbsSurface, List<GmControlPoint>, double> changeWeightsTuple)
            {
                var surface = changeWeightsTuple.Item1;
                var controlPointsToChange = changeWeightsTuple.Item2;
                var newWeight = changeWeightsTuple.Item3;

                // The weight is written with the invariant culture so the decimal separator does
                // not depend on the machine's locale.
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        surface.Id,
                        ConvertHelper.ToStringSeparatedByComma(controlPointsToChange.Select(cp => cp.Id).ToArray()),
                        newWeight.ToInvariantString()
                    },
                    new string[] { "surface", "controlPoints", "newWeight" },
                    new bool[] { false, true, false });
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Accepts exactly five arguments: surface id, control-point id list, start point, end
        /// point and weight. Any other count returns false with no message, and every failure
        /// leaves result null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 5)
            {
                int index = 0;

                if (!ParserHelper.TryParse<int>(args[index].ToString(), out int surfaceId, MessageDisplayType.Box))
                {
                    return false;
                }

                if (!FindHelper.TryFindEntity(surfaceId, DataCenter.Instance.GmSurfaces, out GmSurface foundSurface, MessageDisplayType.None))
                {
                    return false;
                }
                if (!(foundSurface is GmNurbsSurface))
                {
                    RegularMessages.ErrorNotTypeOf("Surface", "NurbsSurface", MessageDisplayType.Box);
                    return false;
                }
                var surface = foundSurface as GmNurbsSurface;

                index++;
                if (!ConvertHelper.TryIronPythonListToStandardArray(args[index], out int[] controlPointsIds, MessageDisplayType.Box))
                {
                    return false;
                }
                var controlPointsToTranslate = new List<GmControlPoint>();
                foreach (var cpId in controlPointsIds)
                {
                    // A control-point id missing from the surface is reported and skipped, so the
                    // result can hold fewer points than ids, or none at all.
                    var found = surface.ControlPoints.FirstOrDefault(c => c.Id == cpId);
                    if (found == null)
                    {
                        RegularMessages.ErrorNotFoundEntity("Control point", cpId, MessageDisplayType.Box);
                        continue;
                    }
                    controlPointsToTranslate.Add(found);
                }

                index++;
                // Both point arguments must be non-null for a translation. If either is missing,
                // the call is read as a weight change taken from the fifth argument.
                if (args[index] != null && args[index + 1] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[index], false, out GmPoint startPoint, MessageDisplayType.Box))
                    {
                        return false;
                    }
                    var startPointExperession = new PointExpressionsCmdData(startPoint);

                    index++;
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[index], false, out GmPoint endPoint, MessageDisplayType.Box))
                    {
                        return false;
                    }
                    var endPointExpression = new PointExpressionsCmdData(endPoint);

                    result = new Tuple<GmNurbsSurface, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData>(surface, controlPointsToTranslate,
                                                                                                            startPointExperession, endPointExpression);
                }
                else
                {
                    // Skips both point slots so index reaches the weight at position 4.
                    index++;
                    index++;

                    if (!ParserHelper.TryParse<double>(args[index].ToInvariantString(), out double newWeight, MessageDisplayType.Box))
                    {
                        return false;
                    }

                    result = new Tuple<GmNurbsSurface, List<GmControlPoint>, double>(surface, controlPointsToTranslate, newWeight);
                }

                return true;
            }

            return false;
        }

        #region Private methods

        /// <summary>
        /// Move control points from position of startPoint to position of endPoint.
        /// </summary>
        /// <param name="parameter">surfaceToEdit, control points, startPoint, endPoint</param>
        private void processScriptParams(Tuple<GmNurbsSurface, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData> parameter)
        {
            var surfaceToEdit = parameter.Item1;
            var selectedCps = parameter.Item2;
            var startPoint = parameter.Item3;
            var endPoint = parameter.Item4;

            // The weight argument is irrelevant for translation, so 0 is passed.
            changeControlPoints(surfaceToEdit, selectedCps, NurbsSurfaceEditActions.TranslatingControlPoints, startPoint, endPoint, 0, ActiveState.StampOfScriptExecuteCommand);
            RaiseForceToRedraw(null);
        }

        private void processScriptParams(Tuple<GmNurbsSurface, List<GmControlPoint>, double> parameter)
        {
            var surfaceToEdit = parameter.Item1;
            var selectedCps = parameter.Item2;
            var newWeight = parameter.Item3;

            changeControlPoints(surfaceToEdit, selectedCps, NurbsSurfaceEditActions.ChangingWeights, null, null, newWeight, ActiveState.StampOfScriptExecuteCommand);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// The surface is saved before any change so Undo can restore the prior state. Kernel
        /// messages from the edit are collected in one batch and reported together. A translation
        /// vector is computed once from end minus start: with start (0,0,0) and end (0,0,3), a
        /// point at (2,0,1) moves to (2,0,4) and keeps its weight.
        /// </summary>
        private void changeControlPoints(GmNurbsSurface surface, List<GmControlPoint> cps, NurbsSurfaceEditActions action,
                                        PointExpressionsCmdData startPoint, PointExpressionsCmdData endPoint, double newWeight, CommandStamp stamp)
        {
            CcMessageLog.StartBatch(CcLogMode.Full);
            DataCenter.Instance.GmSurfaces.Save(surface, stamp);
            if (action == NurbsSurfaceEditActions.TranslatingControlPoints)
            {
                var vector = endPoint.Location - startPoint.Location;
                foreach (var cp in cps)
                {
                    var newLocation = cp.ControlPoint.Location;
                    newLocation.Translate(ref vector);
                    surface.CcNurbsSurface.SetControlPoint(cp.U, cp.V, newLocation, cp.ControlPoint.Weight);
                }
            }
            else // (action == NurbsSurfaceEditActions.ChangingWeights)
            {
                foreach (var cp in cps)
                {
                    surface.CcNurbsSurface.SetControlPoint(cp.U, cp.V, cp.ControlPoint.Location, newWeight);
                }
            }
            // UpdateGeometry runs before UpdateControlPoints so the GmControlPoint wrappers are
            // rebuilt from the changed geometry. The render object is then recreated for drawing.
            surface.CcNurbsSurface.UpdateGeometry();
            surface.UpdateControlPoints();
            surface.UnselectUnfocusControlPoints();
            surface.CreateRBO();
            CcMessageLog.EndBatch();

            if (CcMessageLog.BatchHasErrors)
            {
                MessageLoggingCenter.Instance.ErrorMessage(CcMessageLog.BatchResultString, CcMessageLog.BatchErrorDetails());
            }

            // The script is recorded even when the batch reported errors.
            string script;
            if (action == NurbsSurfaceEditActions.TranslatingControlPoints)
            {
                script = ToScript(new Tuple<GmNurbsSurface, List<GmControlPoint>, PointExpressionsCmdData, PointExpressionsCmdData>
                                                                                            (surface, cps, startPoint, endPoint));
            }
            else
            {
                script = ToScript(new Tuple<GmNurbsSurface, List<GmControlPoint>, double>(surface, cps, newWeight));
            }
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        private bool canEditSurface(GmNurbsSurface surface, bool showErrorMessage)
        {
            // A surface that belongs to any solid is refused. One parent solid gives the wording
            // "a solid", two or more give "solids".
            if (surface.ParentSolids.Count() > 0)
            {
                if (showErrorMessage)
                {
                    string word = surface.ParentSolids.Count() > 1 ? "solids" : "a solid";
                    MessageBoxStd.Show(MessageType.Warning, caption: "Cannot edit control points",
                                       message: "You cannot edit control points because the selected nurbs surface is a part of " + word + ".");
                }
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Start editing of the NURBS surface.
        /// </summary>
        /// <param name="surface">NURBS surface to edit</param>
        private void start(GmNurbsSurface surface)
        {
            // A refused surface ends the command through Exit, so no phase or display object is
            // set up.
            if (!canEditSurface(surface, true))
            {
                Exit();
                return;
            }

            ActiveState.EditedEntity = surface;
            _surface = surface;

            MessageCenter.Instance.InfoMessage(_startInformation);
            // The four DBO entries must exist before cleanDBOsAndTempDBOs runs, because it indexes
            // all four keys. Clearing and re-adding makes the display lists contain exactly this
            // command's objects.
            initializeDBOsIfNeeded();
            ClearDBOsAndTempDBOs();
            DBOs.AddRange(_currentDBOMap.Values);
            TempDBOs.Add(_tempPointDBO);
            TempDBOs.Add(_tempCurveDBO);

            // Opens the settings panel for this command, where values such as Action and NewWeight
            // are presumably exposed; nothing here sets them.
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.NurbsSurfaceEdit);

            StartSelectingControlPoints();
        }

        /// <summary>
        /// Cursor points are hidden and the selection filter is locked to NURBS control points, so
        /// clicks pick points of the surface only.
        /// </summary>
        public void StartSelectingControlPoints()
        {
            _phase = NurbsSurfaceEditPhases.SelectingControlPoints;

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
            ActiveState.DrawPointUnderCursor = false;

            SelectionManager.Instance.SelectOnly(SelectionEntityType.NurbsSurfaceControlPoints, true);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            if (Action == NurbsSurfaceEditActions.TranslatingControlPoints)
            {
                ShowPrompt(_selectControlPointsToTranslatePrompt);
            }
            else
            {
                ShowPrompt(_selectControlPointsToChangePrompt);
            }
            RaiseUnfocusAll(null);
            RaiseForceToRedraw(null);

            ControlPointsSelectingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// The selection filter switches to points and the scene to Place mode, so the start can
        /// either snap to an existing point or come from the cursor (see Update).
        /// </summary>
        public void StartLocatingStartPoint()
        {
            _phase = NurbsSurfaceEditPhases.LocatingStartPoint;

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.DrawPointUnderCursor = true;
            ShowPrompt(_locateStartPointPrompt);

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points, true);
            Scene.ControlMode = SceneControlMode.Place;

            RaiseUnfocusAll(null);
            RaiseForceToRedraw(null);

            StartPointLocatingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// Uses the same settings as the start phase; only the phase, the prompt and the event
        /// differ, and StartPoint keeps its value.
        /// </summary>
        public void StartLocatingEndPoint()
        {
            _phase = NurbsSurfaceEditPhases.LocatingEndPoint;

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.DrawPointUnderCursor = true;
            ShowPrompt(_locateEndPointPrompt);

            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points, true);
            Scene.ControlMode = SceneControlMode.Place;

            RaiseUnfocusAll(null);
            RaiseForceToRedraw(null);

            EndPointLocatingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// Decide what to do with the selected point accorging to current state.
        /// </summary>
        private void processPointFromMouseClick()
        {
            // A click advances one stage: selection to start point, start point to end point, and
            // end point to Apply. Apply then returns to selection. In None nothing happens.
            switch (_phase)
            {
                case NurbsSurfaceEditPhases.None:
                    break;
                case NurbsSurfaceEditPhases.SelectingControlPoints:
                    StartLocatingStartPoint();
                    ControlPointsWereSet?.Invoke();
                    break;
                case NurbsSurfaceEditPhases.LocatingStartPoint:
                    StartPointWasSet?.Invoke();
                    StartLocatingEndPoint();
                    break;
                case NurbsSurfaceEditPhases.LocatingEndPoint:
                    EndPointWasSet?.Invoke();
                    Apply();
                    break;
            }
        }

        /// <summary>
        /// Clean DBOs and TempDBOs.
        /// </summary>
        private void cleanDBOsAndTempDBOs()
        {
            // Assumes initializeDBOsIfNeeded has run; a missing key would throw
            // KeyNotFoundException.
            _currentDBOMap[GmObjectType.Point].Clear();
            _currentDBOMap[GmObjectType.Curve].Clear();
            _currentDBOMap[GmObjectType.Surface].Clear();
            _currentDBOMap[GmObjectType.Solid].Clear();
            _tempPointDBO.Clear();
            _tempCurveDBO.Clear();
        }

        /// <summary>
        /// Create DBOs which do not exist yet.
        /// </summary>
        private void initializeDBOsIfNeeded()
        {
            // Creating each entry only when absent lets repeated calls to start reuse the same
            // display objects.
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
        /// Set temporary DBO data according to current phase of the command.
        /// </summary>
        /// <param name="curveBOData">Data of OpenGL line strip.</param>
        /// <param name="pointBOData">Data of OpenGL points.</param>
        private void setupTemporaryDBOData(out CurveBOData curveBOData, out PointBOData pointBOData)
        {
            curveBOData = null;
            pointBOData = null;
            if (_phase == NurbsSurfaceEditPhases.LocatingStartPoint)
            {
                pointBOData = new PointBOData();
                // In the start phase a single marker follows the start point.
                pointBOData.PointsVertices = new OpenTK.Vector3[] { StartPoint.Location.ToVector3() };
            }
            else if (_phase == NurbsSurfaceEditPhases.LocatingEndPoint)
            {
                curveBOData = new CurveBOData();
                // In the end phase, indices 0 and 1 join the start and end into one segment
                // showing the translation vector, and both ends are also drawn as points.
                curveBOData.LinesVertices = new OpenTK.Vector3[] { StartPoint.Location.ToVector3(), EndPoint.Location.ToVector3() };
                curveBOData.LinesIndices = new int[] { 0, 1 };

                pointBOData = new PointBOData();
                pointBOData.PointsVertices = new OpenTK.Vector3[]
                {
                    StartPoint.Location.ToVector3(),
                    EndPoint.Location.ToVector3()
                }; ;
            }
        }
        #endregion Private methods
    }
}
