using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Class implementing curves projection command.
    /// </summary>
    public sealed class CurvesOnSurfaceProjectCommand : CADCommand, IScriptable
    {
        #region Private Fields

        /// <summary>
        /// Single shared instance. The constructor is private, so all access goes through Instance.
        /// </summary>
        private static readonly CurvesOnSurfaceProjectCommand _instance = new CurvesOnSurfaceProjectCommand();

        private readonly string _selectSurfacePrompt = "Select surface on which you want to project." + RegularMessages.EscapeToCancel;
        private readonly string _selectCurvesLoopPrompt = "Select curves which you want to project on surface." + RegularMessages.EscapeToCancel;
        private readonly string _locateStartPointPrompt = "Locate start point of projection vector" + RegularMessages.CtrlToSelectMore;
        private readonly string _locateEndPointPrompt = "Locate end point of projection vector " + RegularMessages.CtrlToSelectMore;
        private readonly string _selectProjectDirectionPrompt = "Set project direction" + RegularMessages.EscapeToCancel;

        #endregion Private Fields

        #region Public Fields

        /// <summary>
        /// Method of curve projection on surface.
        /// </summary>
        public CcProjectingMethods Method;

        /// <summary>
        /// Start point of projection.
        /// </summary>
        public PointExpressionsCmdData ProjectStartPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// End point of projection.
        /// </summary>
        public PointExpressionsCmdData ProjectEndPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// Direction of curve projection.
        /// </summary>
        public CcVector3d ProjectDirection = CcVector3d.Zero;

        /// <summary>
        /// Preview preprocessor objects.
        /// </summary>
        private Dictionary<GmObjectType, DBO> _currentDBOMap = new Dictionary<GmObjectType, DBO>();

        /// <summary>
        /// Current phase of the command.
        /// </summary>
        public CurvesOnSurfaceProjectPhases Phase;

        #endregion Public Fields

        #region Private Constructors

        private CurvesOnSurfaceProjectCommand() : base("Project curves on surface")
        {
            _startInformation = "Start projecting curves on surface...";
        }

        #endregion Private Constructors

        #region Public Properties

        /// <summary>
        /// Gets <see cref="CurvesOnSurfaceProjectCommand"/> instance.
        /// </summary>
        public static CurvesOnSurfaceProjectCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Implementation of a predicate that filters selected project entities in the way that only
        /// <see cref="GmSurface"/> entities can be selected.
        /// </summary>
        public Predicate<IProjectEntity> SelectSurfacesPredicate
        {
            get
            {
                // Accepts surfaces only. Used both as the selection filter and to keep existing
                // selections in StartSelectingSurface.
                return e =>
                {
                    if (!(e is GmSurface))
                        return false;
                    return true;
                };
            }
        }

        /// <summary>
        /// Implementation of a predicate that filters selected project entities in the way that only
        /// <see cref="GmCurve"/> entities can be selected.
        /// </summary>
        public Predicate<IProjectEntity> SelectedCurvesPredicate
        {
            get
            {
                return e =>
                {
                    if (!(e is GmCurve))
                        return false;
                    return true;
                };
            }
        }

        #endregion Public Properties

        #region Public Delegates And Events

        /// <summary>
        /// The event is raised when <see cref="CurvesOnSurfaceProjectCommand"/> command can start selecting surface. 
        /// </summary>
        public static event Action SurfaceSelectingWasStarted;

        /// <summary>
        /// The event is raised when <see cref="CurvesOnSurfaceProjectCommand"/> command can start selecting curves. 
        /// </summary>
        public static event Action CurvesSelectingWasStarted;

        /// <summary>
        /// The event is raised when <see cref="CurvesOnSurfaceProjectCommand"/> command can start selecting point (projection start).
        /// </summary>
        public static event EventHandler StartPointLocatingWasStarted;

        /// <summary>
        /// The event is raised when <see cref="CurvesOnSurfaceProjectCommand"/> command has set point (projection start).
        /// </summary>
        public static event Action StartPointWasSet;

        /// <summary>
        /// The event is raised when <see cref="CurvesOnSurfaceProjectCommand"/> command can start selecting point (projection end).
        /// </summary>
        public static event EventHandler EndPointLocatingWasStarted;

        /// <summary>
        /// The event is raised when <see cref="CurvesOnSurfaceProjectCommand"/> command has set point (projection end).
        /// </summary>
        public static event Action EndPointWasSet;

        /// <summary>
        /// The event is raised when <see cref="CurvesOnSurfaceProjectCommand"/> command can start setting projection direction.
        /// </summary>
        public static event Action DirectionSelectingWasStarted;

        #endregion Public Delegates And Events

        #region Protected Methods

        protected override void DoExecute(object parameter)
        {
            // Empty or whitespace input starts the interactive command. This is checked before the
            // string branch, so only non-blank text reaches processCmdText.
            if (parameter == null || string.IsNullOrWhiteSpace(parameter.ToString()))
            {
                start();
            }
            else if (parameter is string)
            {
                processCmdText(parameter.ToString());
            }
            else if (parameter is CcPoint3d)
            {
                // A click in empty space keeps the start or end point Update took from the cursor
                // and goes on, as selecting a snapped point does in ReactOnSelectionChange.
                if (Phase == CurvesOnSurfaceProjectPhases.LocatingProjectStartPoint)
                    StartLocatingProjectEndPoint();
                else if (Phase == CurvesOnSurfaceProjectPhases.LocatingProjectEndPoint)
                    StartSelectingCurves();
            }
            else if (parameter is Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, PointExpressionsCmdData, PointExpressionsCmdData>)
            {
                processScriptParams(parameter as Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, PointExpressionsCmdData, PointExpressionsCmdData>);
            }
            else if (parameter is Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, Nullable<CcVector3d>>)
            {
                processScriptParams(parameter as Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, Nullable<CcVector3d>>);
            }
            else
            {
                // Any other parameter type is rejected.
                throw new ArgumentException("Unsupported parameter.", nameof(parameter));
            }
        }

        #endregion Protected Methods

        #region Public Methods

        /// <summary>
        /// Method checks the command phase and immediately starts another command phase.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            base.ReactOnSelectionChange();

            // Only the first selected surface is used, here and in ShowPreview and Apply.
            var gmSurface = DataCenter.Instance.SelectedGmSurfaces.FirstOrDefault();
            if (gmSurface != null)
            {
                // Each selection change moves forward one phase. The phase is chosen by method
                // after the surface, then start point, then end point, then curves.
                switch (Phase)
                {
                    case CurvesOnSurfaceProjectPhases.SelectingSurface:
                        if (gmSurface != null)
                        {
                            if (Method == CcProjectingMethods.ByVector_StartEnd)
                            {
                                StartLocatingProjectStartPoint();
                            }
                            else if (Method == CcProjectingMethods.ByVector_Direction)
                            {
                                StartSelectingProjectDirection();
                            }
                            else
                            {
                                StartSelectingCurves();
                            }
                        }
                        break;

                    case CurvesOnSurfaceProjectPhases.LocatingProjectStartPoint:
                        StartLocatingProjectEndPoint();
                        break;

                    case CurvesOnSurfaceProjectPhases.LocatingProjectEndPoint:
                        StartSelectingCurves();
                        break;
                }
            }
            // Raised on every selection change, whether or not a surface is selected.
            RaiseGeometrySelectionWasChanged(null);
        }

        /// <summary>
        /// Create curves by projecting selected base curves on selected surface and set them as
        /// preview objects in the Mvvm.
        /// Returns true if it is possible to create curves by projecting selected objects, otherwise
        /// return false.
        /// </summary>
        public bool ShowPreview()
        {
            // Clear preview.
            _currentDBOMap[GmObjectType.Curve].Clear();
            _currentDBOMap[GmObjectType.Point].Clear();
            PreWindowManager.Instance.RedrawAllViewports(false, true);

            var gmSurface = DataCenter.Instance.SelectedGmSurfaces.FirstOrDefault();
            if (gmSurface == null) return false;

            var baseCurves = DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>();
            // Count() runs the OfType query again each time it is called.
            if (baseCurves.Count() == 0) return false;

            bool result = true;
            try
            {
                // Waiting is ended in finally, so an exception from the projection cannot leave
                // the wait state on.
                PreWindowManager.Instance.StartWaiting();

                // Methods other than the two handled here pass no direction.
                var direction = new Nullable<CcVector3d>();
                if (Method == CcProjectingMethods.ByVector_StartEnd)
                {
                    direction = ProjectEndPoint.Location - ProjectStartPoint.Location;
                }
                else if (Method == CcProjectingMethods.ByVector_Direction)
                {
                    direction = ProjectDirection;
                }

                List<List<CcPoint3d>> projectedPoints;
                var projectedCurves = createNurbsCurves(gmSurface, baseCurves, Method, direction, out projectedPoints);
                // The preview fails only when both curves and points are missing. Points alone are
                // still drawn.
                if (projectedCurves == null && projectedPoints == null)
                {
                    result = false;
                }

                if (projectedCurves != null)
                {
                    
                    var curveMeshList = new List<CcCurveMesh>();
                    foreach (var curve in projectedCurves)
                    {
                        var mesh = curve.CreateCurveMesh(CcCurveMeshLevel.Lines);
                        if (mesh != null)
                            curveMeshList.Add(mesh);
                    }    
                    if (curveMeshList.Count > 0)
                    {
                        var compositeMesh = new CcCurveMesh(curveMeshList);
                        (_currentDBOMap[GmObjectType.Curve] as CurveDBO).UpdateBuffers(compositeMesh.CreateBOData() as CurveBOData);
                    }
                }

                if (projectedPoints != null)
                {
                    var pointMeshList = new List<CcPointMesh>();
                    foreach (var curve in projectedPoints)
                    {
                        // The constructor result is never null, so every point list gets a mesh.
                        var mesh = new CcPointMesh(curve);
                        if (mesh != null)
                            pointMeshList.Add(mesh);
                    }

                    if (pointMeshList.Count > 0)
                    {
                        var compositeMesh = new CcPointMesh(pointMeshList);
                        (_currentDBOMap[GmObjectType.Point] as PointDBO).UpdateBuffers(compositeMesh.CreateBOData() as PointBOData);
                    }
                }
            }
            finally
            {
                PreWindowManager.Instance.EndWaiting();
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
            return result;
        }

        /// <summary>
        /// Method clears preview objects.
        /// </summary>
        public void HidePreview()
        {
            _currentDBOMap[GmObjectType.Curve].Clear();
            _currentDBOMap[GmObjectType.Point].Clear();
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        /// <summary>
        /// Creates a list of <see cref="CcNurbsCurve"/> over the specified <see cref="GmSurface"/> from
        /// the specified a list of base <see cref="GmSimpleCurve"/>.
        /// </summary>
        /// <param name="selectedSurface">
        /// A surface over which new <see cref="CcNurbsCurve"/> will be created.
        /// </param>
        /// <param name="selectedCurves">
        /// A list of curves on the base of which new <see cref="CcNurbsCurve"/> will be created.
        /// </param>
        /// <param name="method">
        /// Method of projection.
        /// </param>
        /// <param name="direction">
        /// Direction of projection.
        /// </param>
        private List<CcNurbsCurve> createNurbsCurves(GmSurface selectedSurface, IEnumerable<GmSimpleCurve> selectedCurves,
            CcProjectingMethods method, Nullable<CcVector3d> direction, out List<List<CcPoint3d>> projectedPoints)
        {
            List<CcNurbsCurve> projectedCurves;
            CcNurbsSurface projectingSurface;
            bool success = CcProjectingTool.ProjectCurvesOnSurface(selectedSurface.CcSurface,
                selectedCurves.Select(c => c.CcSimpleCurve), method, direction, true, out projectedPoints,
                out projectedCurves, out projectingSurface);
            if (success)
            {
                return projectedCurves;
            }
            return null;
        }

        /// <summary>
        /// Method creates curves by projecting a set of base curves on the surface.
        /// </summary>
        public override void Apply()
        {
            base.Apply();

            var selectedSurface = DataCenter.Instance.SelectedGmSurfaces.FirstOrDefault();
            var selectedCurves = DataCenter.Instance.SelectedGmCurves.OfType<GmSimpleCurve>();

            // A new stamp is taken before projecting so that every save and add in this apply
            // shares one undo step.
            NewStamp();

            bool projectionSuccess;
            // ByVector_StartEnd uses the point pair, so the script records points. The other methods
            // record only a direction, which exists only for ByVector_Direction.
            if (Method == CcProjectingMethods.ByVector_StartEnd)
                projectionSuccess = ProjectCurvesOnSurface(selectedSurface, Method, ProjectStartPoint, ProjectEndPoint, selectedCurves, Stamp);
            else
            {
                Nullable<CcVector3d> direction = new Nullable<CcVector3d>();
                if (Method == CcProjectingMethods.ByVector_Direction)
                {
                    direction = ProjectDirection;
                }
                projectionSuccess = ProjectCurvesOnSurface(selectedSurface, Method, direction, selectedCurves, Stamp, true);
            }
            // On failure the command stays in its current phase with the selection kept, so the
            // user can adjust and apply again.
            if (projectionSuccess)
            {
                SendUndoSaved(this);
                RaiseUnmarkedAll(null);
                RaiseForceToRedraw(null);
                RaiseWasApplied(null);
                // After a successful apply the command starts over with surface selection instead
                // of exiting.
                StartSelectingSurface();
            }
        }

        /// <summary>
        /// Defines actions to be executed when start point or end point (in a depedence of current
        /// <see cref="Phase"/>) will be updated in a view and adjusts this start or end point
        /// with snapping specified in a settings window.
        /// </summary>
        public override void Update()
        {
            if (Phase == CurvesOnSurfaceProjectPhases.LocatingProjectStartPoint)
            {
                // A hovered existing point takes precedence over the free cursor position and is
                // linked by reference.
                var hoveredGmPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                if (hoveredGmPoint != null)
                {
                    ProjectStartPoint.SetGmPoint(hoveredGmPoint);
                    StartPointWasSet?.Invoke();
                    return;
                }

                // When only cursor coordinates are used, the link to a point is cleared so that a
                // stale point id is not scripted.
                if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(ProjectStartPoint, ActiveState.PointUnderCursor))
                {
                    ProjectStartPoint.GmPoint = null;
                    StartPointWasSet?.Invoke();
                    return;
                }
            }
            else if (Phase == CurvesOnSurfaceProjectPhases.LocatingProjectEndPoint)
            {
                var hoveredGmPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                if (hoveredGmPoint != null)
                {
                    ProjectEndPoint.SetGmPoint(hoveredGmPoint);
                    EndPointWasSet?.Invoke();
                    return;
                }

                if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(ProjectEndPoint, ActiveState.PointUnderCursor))
                {
                    ProjectEndPoint.GmPoint = null;
                    EndPointWasSet?.Invoke();
                    return;
                }
            }
        }

        /// <summary>
        /// Project selected <paramref name="curves"/> on selected <paramref name="surface"/> using
        /// specified <paramref name="method"/> of projecting and set projected curves on the
        /// <paramref name="surface"/> layer with specified <paramref name="stamp"/>.
        /// <paramref name="direction"/> is the responsible of <paramref name="method"/>.
        /// </summary>
        /// <param name="surface">Surface on which curves will be projected..</param>
        /// <param name="method">Method of projecting curves on surface</param>
        /// <param name="direction">Direction of projecting.</param>
        /// <param name="curves">Curves which will be projected..</param>
        /// <param name="stamp">Stamp which will be inserted in undo/redo operations.</param>
        /// <param name="createScript">Determine whether a script will be created.</param>
        public bool ProjectCurvesOnSurface(GmSurface surface, CcProjectingMethods method, Nullable<CcVector3d> direction,
            IEnumerable<GmSimpleCurve> curves, CommandStamp stamp, bool createScript)
        {
            // Returns before anything is saved when there is no surface or no curve, so an empty
            // call leaves no undo entries.
            if (surface == null || curves.Count() == 0)
                return false;

            // The surface and the source curves are saved under the stamp before any new curve is
            // added, so the undo for this stamp can restore them together with the additions.
            DataCenter.Instance.GmSurfaces.Save(surface, stamp, true);
            foreach (var curve in curves)
            {
                DataCenter.Instance.GmCurves.Save(curve, stamp, true);
            }

            List<List<CcPoint3d>> projectedPoints;
            var projectedCurves = createNurbsCurves(surface, curves, method, direction, out projectedPoints);
            // A failed projection returns false after the source entities were already saved under
            // the stamp.
            if (projectedCurves == null)
                return false;

            for (int i = 0; i < projectedCurves.Count; i++)
            {
                var projectedGmCurve = new GmNurbsCurve(projectedCurves[i], stamp: stamp);
                if (projectedGmCurve == null)
                {
                    return false;
                }

                // The second argument is true only when a stamp exists, so calls without a stamp
                // add curves without linking them to an undo step.
                DataCenter.Instance.GmCurves.Add(projectedGmCurve, stamp != null, stamp);
            }

            // The script is added only after all curves were created, so a failed projection is
            // never recorded.
            if (createScript)
            {
                var argsStr = ToScript(new Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, Nullable<CcVector3d>>(surface, curves, method, direction));
                ScriptManager.Instance.ScriptHistory.AddScript(argsStr);
            }
            RaiseForceToRedraw(null);
            return true;
        }

        public bool ProjectCurvesOnSurface(GmSurface surface, CcProjectingMethods method, PointExpressionsCmdData projectionStart,
            PointExpressionsCmdData projectionEnd, IEnumerable<GmSimpleCurve> curves, CommandStamp stamp)
        {
            // Passes end minus start as the direction, e.g. start (0,0,0) and end (0,0,-1) give
            // (0,0,-1). It sets createScript to false because this overload records its own script
            // with both points, so the step is not recorded twice.
            if (projectionStart == null || projectionEnd == null)
                return false;
            var result = ProjectCurvesOnSurface(surface, method, projectionEnd.Location - projectionStart.Location, curves, stamp, createScript: false);
            if (result)
            {
                // The tuple is built with IEnumerable<GmCurve> so that it matches the first branch
                // of ToScript. IEnumerable<T> is covariant, so the GmSimpleCurve sequence fits,
                // but Tuple itself is not, so the declared generic types must match exactly.
                var argsStr = ToScript(new Tuple<GmSurface, IEnumerable<GmCurve>, CcProjectingMethods, PointExpressionsCmdData, PointExpressionsCmdData>(surface, curves, method, projectionStart, projectionEnd));
                ScriptManager.Instance.ScriptHistory.AddScript(argsStr);
            }
            return result;
        }

        public override void Escape()
        {
            switch (Phase)
            {
                case CurvesOnSurfaceProjectPhases.SelectingSurface:
                    if (DataCenter.Instance.SelectedGmSurfaces.FirstOrDefault() != null)
                    {
                        // This suppresses ReactOnSelectionChange while the selection is cleared,
                        // so clearing does not advance the phase.
                        DontReactOnSelectionChange = true;
                        RaiseUnmarkedAll(null);
                        DontReactOnSelectionChange = false;
                    }
                    else
                    {
                        // Escape with nothing selected in the first phase leaves the command.
                        Exit();
                    }
                    break;

                case CurvesOnSurfaceProjectPhases.SelectingCurves:
                    // Copied to an array first, because unselecting changes the selected
                    // collection being enumerated.
                    foreach (var gmCurve in DataCenter.Instance.SelectedGmCurves.ToArray())
                    {
                        gmCurve.Unselect();
                    }
                    // Escape steps back one phase. For ByVector_StartEnd that is the end point; every
                    // other method returns to surface selection.
                    if (Method == CcProjectingMethods.ByVector_StartEnd)
                    {
                        StartLocatingProjectEndPoint();
                    }
                    else
                    {
                        StartSelectingSurface();
                    }
                    break;

                case CurvesOnSurfaceProjectPhases.LocatingProjectStartPoint:
                    StartSelectingSurface();
                    break;

                case CurvesOnSurfaceProjectPhases.LocatingProjectEndPoint:
                    StartLocatingProjectStartPoint();
                    break;

                case CurvesOnSurfaceProjectPhases.SelectingProjectDirection:
                    StartSelectingSurface();
                    break;
            }
        }

        /// <summary>
        /// Exit from the command.
        /// </summary>        
        public override void Exit()
        {
            // Exit also runs after script execution, when start() never created the preview
            // objects, so the keys are checked first.
            if (_currentDBOMap.ContainsKey(GmObjectType.Point))
            {
                _currentDBOMap[GmObjectType.Point].Clear();
            }
            if (_currentDBOMap.ContainsKey(GmObjectType.Curve))
            {
                _currentDBOMap[GmObjectType.Curve].Clear();
            }
            base.Exit();
        }

        /// <summary>
        /// Undo action of this command.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            // Points are included because script replay may create projection points under the
            // same stamp.
            UndoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Redo action of this command.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp,
                DataCenter.Instance.GmPoints,
                DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces,
                DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// Generates the script based on command parameters.
        /// </summary>
        public string ToScript(object parameter)
        {
            // Type tests on Tuple match only the exact generic arguments. A tuple declared with
            // IEnumerable<GmSimpleCurve> and two points would reach the exception branch instead.
            if (parameter is Tuple<GmSurface, IEnumerable<GmCurve>, CcProjectingMethods, PointExpressionsCmdData, PointExpressionsCmdData>)
            {
                var gmArgsSet = parameter as Tuple<GmSurface, IEnumerable<GmCurve>, CcProjectingMethods, PointExpressionsCmdData, PointExpressionsCmdData>;
                var gmSurface = gmArgsSet.Item1;
                var gmCurves = gmArgsSet.Item2;
                var method = gmArgsSet.Item3;
                var projStart = gmArgsSet.Item4;
                var projEnd = gmArgsSet.Item5;

                // The found or created points are used only to build their script text and ids.
                GmPoint projStartPoint;
                projStart.TryFindOrCreateGmPoint(null, false, out projStartPoint);
                GmPoint projEndPoint;
                projEnd.TryFindOrCreateGmPoint(null, false, out projEndPoint);
                var projStartArg = ScriptHelper.CreateScriptFromGmPoint(projStartPoint, true);
                var projEndArg = ScriptHelper.CreateScriptFromGmPoint(projEndPoint, true);

                var args = new object[] { gmSurface.Id, gmCurves.Select(c => c.Id).ToArray().ToStringSeparatedByComma(), method, projStartArg, projEndArg };
                var names = new[] { "surface", "curves", "projectMethod", "projectStart", "projectEnd" };
                // Points with an id below 1 are written as quoted strings, and existing points are
                // written unquoted. Only the surface id and method are never quoted; the
                // comma-joined curve id list always is.
                var areStrings = new[] { false, true, false, projStartPoint.Id < 1, projEndPoint.Id < 1 };

                var argsStr = args.ToStringSeparatedByComma(names, areStrings);
                return ScriptManager.CreateScript(this.GetType().Name, argsStr);
            }
            else if (parameter is Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, Nullable<CcVector3d>>)
            {
                var gmArgsSet = parameter as Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, Nullable<CcVector3d>>;
                var gmSurface = gmArgsSet.Item1;
                var gmCurves = gmArgsSet.Item2;
                var method = gmArgsSet.Item3;
                Nullable<CcVector3d> projDirection = gmArgsSet.Item4;

                String argsStr;
                if (!projDirection.HasValue)
                {
                    // With no direction, the projectDirection argument is left out.
                    var args = new object[] { gmSurface.Id, gmCurves.Select(c => c.Id).ToArray().ToStringSeparatedByComma(), method };
                    var names = new[] { "surface", "curves", "projectMethod" };
                    var areStrings = new[] { false, true, false };
                    argsStr = args.ToStringSeparatedByComma(names, areStrings);
                }
                else
                {
                    // Invariant formatting keeps the decimal separator independent of the user's
                    // culture so the script parses back.
                    var projDirectionStr = String.Format("{0}, {1}, {2}", projDirection.Value.X.ToInvariantString(), projDirection.Value.Y.ToInvariantString(), projDirection.Value.Z.ToInvariantString());
                    argsStr = null;
                    var args = new object[] { gmSurface.Id, gmCurves.Select(c => c.Id).ToArray().ToStringSeparatedByComma(), method, projDirectionStr };
                    var names = new[] { "surface", "curves", "projectMethod", "projectDirection" };
                    var areStrings = new[] { false, true, false, true };
                    argsStr = args.ToStringSeparatedByComma(names, areStrings);
                }
                return ScriptManager.CreateScript(this.GetType().Name, argsStr);
            }
            else
            {
                throw new ArgumentException("Unsupported parameter.", nameof(parameter));
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // A script call carries exactly six arguments: surface, curves, method, start, end and
            // direction. Any other count is rejected. The last three may be null.
            if (args.Length == 6)
            {
                int i = 0;
                int surfaceId;
                if (!ParserHelper.TryParse(args[i].ToString(), out surfaceId))
                {
                    return false;
                }
                GmSurface gmSurface;
                if (!FindHelper.TryFindEntity(surfaceId, DataCenter.Instance.GmSurfaces, out gmSurface))
                {
                    return false;
                }

                i++;
                List<GmCurve> gmCurves = null;
                int[] curvesIds;
                // If the curve list cannot be converted or the ids cannot be found, gmCurves stays
                // null and parsing fails.
                if (ConvertHelper.TryIronPythonListToStandardArray<int>(args[i], out curvesIds))
                {
                    FindHelper.TryFindEntities(curvesIds, DataCenter.Instance.GmCurves, out gmCurves);
                }
                if (gmCurves == null)
                {
                    return false;
                }
                // Curves that are not GmSimpleCurve are dropped here without failing the parse.
                var gmSimpleCurves = gmCurves.OfType<GmSimpleCurve>().ToList();

                i++;
                CcProjectingMethods method;
                if (!ParserHelper.TryParse(args[i].ToString(), out method))
                {
                    return false;
                }
                i++;

                PointExpressionsCmdData projStart = null;
                if (args[i] != null)
                {
                    var projStartPoints = ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out GmPoint point);
                    if (!projStartPoints)
                        return false;
                    projStart = new PointExpressionsCmdData(point);
                }
                i++;
                PointExpressionsCmdData projEnd = null;
                if (args[i] != null)
                {
                    var projEndPoints = ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out GmPoint point);
                    if (!projEndPoints)
                        return false;
                    projEnd = new PointExpressionsCmdData(point);
                }
                i++;
                // Stays without a value when the script passes None, which leaves the direction to
                // the projection method.
                CcVector3d? direction = new Nullable<CcVector3d>();
                if (args[i] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out GmPoint point))
                        return false;
                    // The direction is given in script as a point, and its location is read as a
                    // vector.
                    direction = (CcVector3d)point.Location;
                }

                // Which tuple is produced depends only on the method. DoExecute dispatches on the
                // tuple type, so this choice selects which processScriptParams overload runs. For
                // ByVector_StartEnd, start or end may still be null if the script passed None.
                if (method == CcProjectingMethods.ByVector_StartEnd)
                {
                    result = new Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, PointExpressionsCmdData, PointExpressionsCmdData>(gmSurface, gmSimpleCurves, method, projStart, projEnd);
                }
                else
                {
                    result = new Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, Nullable<CcVector3d>>(gmSurface, gmSimpleCurves, method, direction);
                }
                return true;
            }
            return false;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Method starts preparation for selecting a surface in the way that <see
        /// cref="SelectSurfacesPredicate"/> will be set up and corresponding commad prompt will be
        /// displayed.
        /// </summary>
        public void StartSelectingSurface()
        {
            Phase = CurvesOnSurfaceProjectPhases.SelectingSurface;

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
            ActiveState.DrawPointUnderCursor = false;

            Scene.ControlMode = SceneControlMode.None;
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Surfaces);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            ActiveState.SelectPredicate = SelectSurfacesPredicate;

            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmSurface);
            ShowPrompt(_selectSurfacePrompt);

            // The valid selection is snapshotted before everything is unselected, and only
            // surfaces are reselected. Without the copy, the unselect loop would empty the query.
            var selectedSurfaces = DataCenter.Instance.SelectedGmSurfaces.Where(s => SelectSurfacesPredicate(s)).ToArray();
            foreach (var s in DataCenter.Instance.GmSurfaces)
            {
                s.Unselect();
            }
            foreach (var s in selectedSurfaces)
            {
                s.Select();
            }

            RaiseForceToRedraw(null);
            SurfaceSelectingWasStarted?.Invoke();
        }

        /// <summary>
        /// Method starts preparation for selecting start projection point.
        /// </summary>
        public void StartLocatingProjectStartPoint()
        {
            Phase = CurvesOnSurfaceProjectPhases.LocatingProjectStartPoint;

            // Point phases let the cursor either pick existing points or place a free point.
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.DrawPointUnderCursor = true;
            ShowPrompt(_locateStartPointPrompt);
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            Scene.ControlMode = SceneControlMode.Place;
            RaiseUnfocusAll(null);
            RaiseForceToRedraw(null);
            StartPointLocatingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// Method starts preparation for selecting end projection point.
        /// </summary>
        public void StartLocatingProjectEndPoint()
        {
            Phase = CurvesOnSurfaceProjectPhases.LocatingProjectEndPoint;

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.DrawPointUnderCursor = true;
            ShowPrompt(_locateEndPointPrompt);
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            Scene.ControlMode = SceneControlMode.Place;
            RaiseUnfocusAll(null);
            RaiseForceToRedraw(null);
            EndPointLocatingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// Method starts preparation for selecting curves in the way that <see
        /// cref="SelectedCurvesPredicate"/> will be set up and corresponding commad prompt will be
        /// displayed.
        /// </summary>
        public void StartSelectingCurves()
        {
            Phase = CurvesOnSurfaceProjectPhases.SelectingCurves;

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
            ActiveState.DrawPointUnderCursor = false;

            Scene.ControlMode = SceneControlMode.None;
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            ActiveState.SelectPredicate = SelectedCurvesPredicate;

            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);
            ShowPrompt(_selectCurvesLoopPrompt);

            // Same snapshot and reselect as for surfaces, keeping only curves.
            var selectedCurves = DataCenter.Instance.SelectedGmCurves.Where(s => SelectedCurvesPredicate(s)).ToArray();
            foreach (var c in DataCenter.Instance.GmCurves)
            {
                c.Unselect();
            }
            foreach (var c in selectedCurves)
            {
                c.Select();
            }

            RaiseForceToRedraw(null);
            CurvesSelectingWasStarted?.Invoke();
        }

        public void StartSelectingProjectDirection()
        {
            Phase = CurvesOnSurfaceProjectPhases.SelectingProjectDirection;

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
            ActiveState.DrawPointUnderCursor = false;

            // Direction phase switches to free scene control. The direction itself is set outside
            // this method.
            Scene.ControlMode = SceneControlMode.None;
            ShowPrompt(_selectProjectDirectionPrompt);

            RaiseForceToRedraw(null);
            DirectionSelectingWasStarted?.Invoke();
        }

        private void start()
        {
            // Check that all entities on active layer are visible before command is started.
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            // Generate preview.
            _currentDBOMap[GmObjectType.Point] = new PointDBO();
            _currentDBOMap[GmObjectType.Curve] = new CurveDBO();
            DBOs.AddRange(_currentDBOMap.Values);

            StartSelectingSurface();
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.CurvesOnSurfaceProject);
        }

        private void processCmdText(string text)
        {
        }

        /// <summary>
        /// Processes <paramref name="paramSet"/> of parameters obtained from script manager.
        /// </summary>
        /// <param name="paramSet">
        /// Parameters obtained from script managers specifying parameters of curve projection.
        /// </param>
        private void processScriptParams(Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, PointExpressionsCmdData, PointExpressionsCmdData> paramSet)
        {
            GmSurface baseGmSurface = paramSet.Item1;
            IEnumerable<GmSimpleCurve> baseGmCurves = paramSet.Item2;
            CcProjectingMethods method = paramSet.Item3;
            PointExpressionsCmdData projectionStart = paramSet.Item4;
            PointExpressionsCmdData projectionEnd = paramSet.Item5;

            // Uses the script execution stamp so that the replayed step is undone as one unit. The
            // result is ignored and the command exits either way.
            ProjectCurvesOnSurface(baseGmSurface, method, projectionStart, projectionEnd, baseGmCurves, ActiveState.StampOfScriptExecuteCommand);

            Exit();
        }

        /// <summary>
        /// Processes <paramref name="paramSet"/> of parameters obtained from script manager.
        /// </summary>
        /// <param name="paramSet">
        /// Parameters obtained from script managers specifying parameters of curve projection.
        /// </param>
        private void processScriptParams(Tuple<GmSurface, IEnumerable<GmSimpleCurve>, CcProjectingMethods, Nullable<CcVector3d>> paramSet)
        {
            var baseGmSurface = paramSet.Item1;
            IEnumerable<GmSimpleCurve> baseGmCurves = paramSet.Item2;
            var method = paramSet.Item3;
            Nullable<CcVector3d> direction = paramSet.Item4;

            // createScript is true so that replayed direction-based projections are recorded again
            // in the history.
            ProjectCurvesOnSurface(baseGmSurface, method, direction, baseGmCurves, ActiveState.StampOfScriptExecuteCommand, true);

            Exit();
        }

        #endregion Private Methods
    }
}
