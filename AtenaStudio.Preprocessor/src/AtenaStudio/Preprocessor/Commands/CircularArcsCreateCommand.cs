/*
 * Builds circular arcs, or full circles made of two half arcs with an optional surface, from three
 * points whose roles depend on the chosen method. The command runs either interactively or from a
 * script. DoExecute sends each call on by parameter type: null starts interaction, a click or
 * typed text confirms the point of the current phase, and a tuple replays a script. The phase
 * moves from first to second to third point; Update rebuilds the preview through setupDBOs on each
 * mouse move, and the third confirmation runs Apply, which resolves the points and calls
 * createArcOrCircle. createArcOrCircle stores the points, curves and surface under one stamp and
 * records a script line made by ToScript, which TryParseScript reads back into the same tuple
 * shape for processScript.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Creates circular arcs or circles from three points.
    /// </summary>   
    public sealed class CircularArcsCreateCommand : CADCommand, IScriptable
    {
        #region Fields

        /// <summary>
        /// The one shared instance, built in the static constructor; the constructor is private, so
        /// no other instance can be made.
        /// </summary>
        private static readonly CircularArcsCreateCommand _instance;

        /// <summary>
        /// Optional name for the stored arc. In the arc branch of createArcOrCircle it is given to
        /// the new curve, and ToScript writes it as "name" when it is not null; the two half arcs
        /// of a circle are stored without it.
        /// </summary>
        public string? ArcName;
        /// <summary>
        /// Chooses how the three inputs are read (for example start, interior and end, or center,
        /// start and angle point). The prompts, the preview, createArc and ToScript all switch on
        /// it.
        /// </summary>
        public CircularArcsCreateMethods Method;
        /// <summary>
        /// When true, a full circle is built instead of an arc. createArcOrCircle also switches to
        /// a circle for CenterStartAngle when the angle value is exactly 360.
        /// </summary>
        public bool CreateCircle;

        /// <summary>
        /// Current interaction step. Only the three StartPlacing methods set it; Update, clicks,
        /// typed input and Escape read it.
        /// </summary>
        private CircularArcsCreatePhases _phase;

        /// <summary>
        /// Counters of created curves and points. startInteraction resets them, createArcOrCircle
        /// and addOrSavePoint raise them only outside scripting, and Exit reports them in the end
        /// message.
        /// </summary>
        private int _newCurvesCount;
        private int _newPointsCount;

        /// <summary>
        /// Radius is used only by StartEndRadius and Angle, in degrees, only by CenterStartAngle.
        /// While a value is unlocked, setupDBOs overwrites it with the value of the previewed arc.
        /// Once it is locked, Apply passes it to createArc, which then uses it instead of deriving
        /// it from the third point.
        /// </summary>
        public ValueOrExpressionCmdData Radius = ValueOrExpressionCmdData.Zero;
        public ValueOrExpressionCmdData Angle = ValueOrExpressionCmdData.Zero;
        /// <summary>
        /// The three point inputs. Their roles depend on Method; ToScript lists the role name of
        /// each input per method. An input holds a location and may refer to an existing GmPoint.
        /// </summary>
        public PointExpressionsCmdData FirstPoint = PointExpressionsCmdData.Zero;
        public PointExpressionsCmdData SecondPoint = PointExpressionsCmdData.Zero;
        public PointExpressionsCmdData ThirdPoint = PointExpressionsCmdData.Zero;
        /// <summary>
        /// Used only when a circle is made: a surface bounded by the two half arcs is also created
        /// and stored.
        /// </summary>
        public bool CreateCircularSurface = true;

        /// <summary>
        /// Preview buffers kept for the life of the instance. startInteraction puts the three
        /// current ones into DBOs and the two temp ones into TempDBOs, and setupDBOs refills all
        /// five on every update.
        /// </summary>
        private PointDBO _currentPointDBO = new PointDBO();
        private CurveDBO _currentCurveDBO = new CurveDBO();
        private SurfaceDBO _currentSurfaceDBO = new SurfaceDBO();
        private PointDBO _tempPointDBO = new PointDBO();
        private CurveDBO _tempCurveDBO = new CurveDBO();
        /// <summary>
        /// Location of the last confirmed point. Clicks store it, the command-line helper receives
        /// it by reference and may change it, and startInteraction resets it to zero.
        /// </summary>
        private CcPoint3d _previousPoint = CcPoint3d.Zero;
        #endregion // Fields

        #region Properties      

        /// <summary>
        /// Gets instance of this class.
        /// </summary>
        public static CircularArcsCreateCommand Instance { get { return _instance; } } 

        #endregion // Properties
        
        #region Constructors

        /// <summary>
        /// Runs once before the first use of the type, so Instance is never null.
        /// </summary>
        static CircularArcsCreateCommand()
        {
            _instance = new CircularArcsCreateCommand();
        }
        #endregion // Constructors
        /// <summary>
        /// Raised with this command as sender and null arguments at the end of the matching
        /// StartPlacing method, after the prompt and the redraw.
        /// </summary>
        public static event EventHandler FirstPointPlacingWasStarted;
        public static event EventHandler SecondPointPlacingWasStarted;
        public static event EventHandler ThirdPointPlacingWasStarted;
        /// <summary>
        /// Passed to the helper functions that set an input from mouse moves, selection, typed text
        /// or escape.
        /// </summary>
        public static event Action FirstPointWasSet;
        public static event Action SecondPointWasSet;
        public static event Action ThirdPointWasSet;
        /// <summary>
        /// Passed only from ReactOnSelectionChange, when a selected GmPoint becomes the input whose
        /// pick toggle was pressed.
        /// </summary>
        public static event Action FirstPointWasSelected;
        public static event Action? ThirdPointWasSelected;
        public static event Action SecondPointWasSelected;
        /// <summary>
        /// Raised from setupDBOs when an unlocked radius or angle is overwritten with the value of
        /// the previewed arc.
        /// </summary>
        public static event Action? RadiusOrAngleWasSet;

        #region Methods

        /// <summary>
        /// Gives the base class the undo/redo label and stores the start and end message formats.
        /// Exit fills the end format with the curve count first and the point count second.
        /// </summary>
        private CircularArcsCreateCommand() :
            base(Localization.Commands.CircularArcsCreateUndoRedo)
        {
            _startInformation = Localization.Commands.CircularArcsCreateStartInformationFmt;
            _endInformation = Localization.Commands.CircularArcsCreateEndInformationFmt;
        }

        #region Enums


        /// <summary>
        /// Read-only view of the current phase for code outside the command.
        /// </summary>
        public CircularArcsCreatePhases Phase { get { return _phase; } }
        #endregion

        /// <summary>
        /// Chooses the action by the runtime type of the parameter. The tuple check uses a
        /// non-nullable ValueOrExpression, but nullable reference annotations do not exist at
        /// runtime. Tuples built by TryParseScript and createArcOrCircle with ValueOrExpression?
        /// therefore match too.
        /// </summary>
        protected override void DoExecute(object? parameter)
        {
            if (parameter == null)
            {
                startInteraction();
            }
            else if (parameter is Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression, GmPoint, bool, Tuple<bool, bool, string?>>)
            {
                processScript(parameter);
            }
            else if (parameter is CcPoint3d)
            {
                // The clicked location is not read here. Update has already moved the input of the
                // current phase to the cursor or to a focused point.
                processMouseClick();
            }
            else if (parameter is string)
            {
                processCommandLine((string)parameter);
            }
            else
            {
                // Any other parameter type throws.
                throw new NotImplementedException();    //the other options are not allowed
            }
        }
        /// <summary>
        /// The end message is skipped while scripting, just as the counters it reports are only
        /// raised outside scripting.
        /// </summary>
        public override void Exit()
        {
            if (!ActiveState.Scripting)
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _newCurvesCount, _newPointsCount));

            base.Exit();
        }

        /// <summary>
        /// Escape steps back one phase. The helper gets the previous input, the current input, the
        /// set event of the current input and two callbacks: one restarts the previous phase and
        /// the other raises WasEscaped. In the first phase, Escape leaves the command.
        /// </summary>
        public override void Escape()
        {
            if (_phase == CircularArcsCreatePhases.PlacingThirdPoint)
            {
                CmdHelperFunctions.ReactOnEscape(this, SecondPoint, ThirdPoint, ThirdPointWasSet, () => StartPlacingSecondPoint(),
                    () =>
                    {
                        RaiseWasEscaped();
                    });
                return;
            }
            if (_phase == CircularArcsCreatePhases.PlacingSecondPoint)
            {
                CmdHelperFunctions.ReactOnEscape(this, FirstPoint, SecondPoint, SecondPointWasSet, () => StartPlacingFirstPoint(),
                    () =>
                    {
                        RaiseWasEscaped();
                    });
                return;
            }
            Exit();
        }

        /// <summary>
        /// The point whose pick toggle was pressed last (FirstPoint, SecondPoint or ThirdPoint).
        /// </summary>
        public PointExpressionsCmdData PickedPoint;

        /// <summary>
        /// A point clicked while a pick toggle is pressed becomes the point of that toggle, in any
        /// phase.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // Does nothing while Apply selects the end point in code, or when coordinates are not
            // being picked.
            if (DontReactOnSelectionChange || !IsSelectingCoordinates)
                return;

            // Only a focused GmPoint is used; focus on any other entity is ignored.
            if (!(AtenaStudio.Preprocessor.Graphics.SelectionManager.Instance.LastFocusedEntity is GmPoint p))
                return;

            // A local copy of the location is passed by reference, so whatever the helper writes
            // back does not reach _previousPoint.
            var previousPoint = p.Location;
            // PickedPoint is compared by reference with the three inputs. If it matches none of
            // them, the selection is ignored.
            if (PickedPoint == FirstPoint)
                CmdHelperFunctions.ReactOnSelectionChange(this, ref previousPoint, p, FirstPoint, FirstPointWasSet, null, FirstPointWasSelected);
            else if (PickedPoint == SecondPoint)
                CmdHelperFunctions.ReactOnSelectionChange(this, ref previousPoint, p, SecondPoint, SecondPointWasSet, null, SecondPointWasSelected);
            else if (PickedPoint == ThirdPoint)
                CmdHelperFunctions.ReactOnSelectionChange(this, ref previousPoint, p, ThirdPoint, ThirdPointWasSet, null, ThirdPointWasSelected);
        }

        /// <summary>
        /// Runs after mouse movement. While coordinates are being picked, the inputs and the
        /// preview are left as they are.
        /// </summary>
        public override void Update()
        {
            if (IsSelectingCoordinates)
                return;

            // The first focused GmPoint, or null, is given to the helper together with the input
            // of the current phase and its set event.
            GmPoint? selectedPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
            if (_phase == CircularArcsCreatePhases.PlacingFirstPoint)
            {
                CmdHelperFunctions.UpdatePointAfterMouseMove(this, selectedPoint, FirstPoint, FirstPointWasSet);
            }
            else if (_phase == CircularArcsCreatePhases.PlacingSecondPoint)
            {
                CmdHelperFunctions.UpdatePointAfterMouseMove(this, selectedPoint, SecondPoint, SecondPointWasSet);
            }
            else if (_phase == CircularArcsCreatePhases.PlacingThirdPoint)
            {
                CmdHelperFunctions.UpdatePointAfterMouseMove(this, selectedPoint, ThirdPoint, ThirdPointWasSet);
            }

            // The preview is rebuilt after the input has moved, so it shows the new position.
            setupDBOs();
            RaiseWasUpdated();
        }

        public override void Apply()
        {
            // A fresh stamp groups every entity created by this apply, so one undo removes them
            // all.
            NewStamp();

            GmPoint? firstPoint;
            // Each input resolves to an existing GmPoint or a new one with Id 0. If any of the
            // three fails, nothing is created, the inputs and phase stay as they are, and
            // WasApplied is still raised.
            var firstSuccess = FirstPoint.TryFindOrCreateGmPoint(Stamp, true, out firstPoint);
            GmPoint? secondPoint;
            var secondSuccess = SecondPoint.TryFindOrCreateGmPoint(Stamp, true, out secondPoint);
            GmPoint? thirdPoint;
            var thirdSuccess = ThirdPoint.TryFindOrCreateGmPoint(Stamp, true, out thirdPoint);
            if (firstSuccess && secondSuccess && thirdSuccess)
            {
                // The resolved points are deselected before the geometry is built.
                firstPoint!.Unselect();
                secondPoint!.Unselect();
                thirdPoint!.Unselect();

                // Radius is passed only for StartEndRadius and Angle only for CenterStartAngle,
                // and each only when locked. In every other case null is passed and createArc
                // derives the value from the third point.
                ValueOrExpression? radiusOrAngle = Method == CircularArcsCreateMethods.StartEndRadius ?
                                    (Radius.IsLocked ? Radius.ValueOrExpression : null) :
                                    (Method == CircularArcsCreateMethods.CenterStartAngle ?
                                    (Angle.IsLocked ? Angle.ValueOrExpression : null) : null);
                // On failure the method returns before SendUndoAdded and before the inputs are
                // reset, so the points can be corrected and applied again; WasApplied is not
                // raised on this path.
                if (!createArcOrCircle(firstPoint!, secondPoint!, thirdPoint!, Method, radiusOrAngle, true, CreateCircle, CreateCircularSurface, ArcName,
                        Stamp, out GmPoint? startPoint, out GmPoint? endPoint, out ValueOrExpression? newRadius))
                    return;

                // Registers this command's stamp so undo and redo can find the new entities.
                SendUndoAdded(this);

                // Unlocks and zeroes both values, so the next arc derives its radius or angle from
                // its own points again.
                Radius.IsLocked = false;
                Angle.IsLocked = false;
                Radius.SetZero();
                Angle.SetZero();

                // For the two methods that take start, interior and end points, the end point of
                // the new arc becomes the first input of the next one. The phase then goes
                // straight to the second point, so consecutive arcs form a chain. The flag hides
                // the code-driven Select call from ReactOnSelectionChange.
                if (!CreateCircle && (Method == CircularArcsCreateMethods.StartEndInterior || Method == CircularArcsCreateMethods.StartInteriorEnd))
                {
                    DontReactOnSelectionChange = true;
                    endPoint!.Select();
                    DontReactOnSelectionChange = false;
                    FirstPoint.SetGmPoint(endPoint!);
                    SecondPoint.SetAsZero();
                    ThirdPoint.SetAsZero();
                    StartPlacingSecondPoint();
                }
                else
                {
                    // For circles and for the other methods, all inputs are cleared and the
                    // three-point cycle starts again.
                    FirstPoint.SetAsZero();
                    SecondPoint.SetAsZero();
                    ThirdPoint.SetAsZero();
                    StartPlacingFirstPoint();
                }
            }
            // Raised both after a successful creation and after a failed point resolution.
            RaiseWasApplied();
        }

        /// <summary>
        /// A click confirms the input of the current phase, keeps its location in _previousPoint
        /// and moves on. The third click creates the geometry through Apply.
        /// </summary>
        protected override void processMouseClick()
        {
            if (_phase == CircularArcsCreatePhases.PlacingFirstPoint)
            {
                _previousPoint = FirstPoint.Location;
                StartPlacingSecondPoint();
            }
            else if (_phase == CircularArcsCreatePhases.PlacingSecondPoint)
            {
                _previousPoint = SecondPoint.Location;
                StartPlacingThirdPoint();
            }
            else if (_phase == CircularArcsCreatePhases.PlacingThirdPoint)
            {
                _previousPoint = ThirdPoint.Location;
                Apply();
            }
        }

        /// <summary>
        /// Typed coordinates, a relative entry or an id set the point of the current phase and move
        /// on, as a click does.
        /// </summary>
        protected override void processCommandLine(string text)
        {
            // Follows the same transitions as a click. The helper gets the next step
            // (StartPlacingSecondPoint, StartPlacingThirdPoint or Apply) and calls it once the
            // text has set the point.
            if (_phase == CircularArcsCreatePhases.PlacingFirstPoint)
                CmdHelperFunctions.ReactOnCommandLine(this, text, ref _previousPoint, FirstPoint, FirstPointWasSet, StartPlacingSecondPoint);
            else if (_phase == CircularArcsCreatePhases.PlacingSecondPoint)
                CmdHelperFunctions.ReactOnCommandLine(this, text, ref _previousPoint, SecondPoint, SecondPointWasSet, StartPlacingThirdPoint);
            else if (_phase == CircularArcsCreatePhases.PlacingThirdPoint)
                CmdHelperFunctions.ReactOnCommandLine(this, text, ref _previousPoint, ThirdPoint, ThirdPointWasSet, Apply);
        }

        /// <summary>
        /// Resets all interaction state: the inputs are zeroed and unlocked, the counters and
        /// _previousPoint are cleared, the buffers are registered again, the scene is put into
        /// place mode, and the settings panel and curve list are shown. The first phase then
        /// starts.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();
            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, $"{Localization.Commands.EnterToConfirm}, {Localization.Commands.EscapeToLeave}"));
            // Switching between placing and selecting points is turned on for this command.
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;

            FirstPoint.SetAsZero();
            FirstPoint.UnlockAll();
            SecondPoint.SetAsZero();
            SecondPoint.UnlockAll();
            ThirdPoint.SetAsZero();
            ThirdPoint.UnlockAll();
            // The temp buffers are registered here and the current ones below. setupDBOs only
            // refills buffers, so these registrations must be in place before the first Update.
            TempDBOs.Clear();
            TempDBOs.Add(_tempPointDBO);
            TempDBOs.Add(_tempCurveDBO);
            _newCurvesCount = 0;
            _newPointsCount = 0;
            _previousPoint = CcPoint3d.Zero;
            ActiveState.DrawPointUnderCursor = false;

            Scene.ControlMode = SceneControlMode.Place;

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.CircularArcsCreate);
            PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);

            // Surface first, then curve, then point, so the point buffer comes last in DBOs.
            DBOs.Clear();
            DBOs.Add(_currentSurfaceDBO);
            DBOs.Add(_currentCurveDBO);
            DBOs.Add(_currentPointDBO);

            // Markings from earlier commands are cleared before the first prompt.
            RaiseUnmarkedAll();
            StartPlacingFirstPoint();
        }

        /// <summary>
        /// DoExecute calls this only for the matching tuple type, so the cast succeeds. Items 2, 3
        /// and 5 are the points in method order, item 1 is the method, item 4 the radius or angle,
        /// item 6 the join flag, and item 7 holds circle, surface and name. The script stamp is
        /// used instead of a new one, and the result and out values are ignored.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var tuple = parameter as Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression, GmPoint, bool, Tuple<bool, bool, string?>>;

            createArcOrCircle(tuple!.Item2, tuple.Item3, tuple.Item5, tuple.Item1, tuple.Item4, tuple.Item6, tuple.Item7.Item1, tuple.Item7.Item2, tuple.Item7.Item3, ActiveState.StampOfScriptExecuteCommand, out GmPoint? dummyStartPoint,
                out GmPoint? dummyEndPoint, out ValueOrExpression? dummyRadiusOrAngle);

            RaiseForceToRedraw();
        }

        /// <summary>
        /// Fills the preview buffers for the current phase. The first phase shows the first input
        /// only. The second shows a line between the first two inputs with its length, plus
        /// markers. The third builds the real arc and shows the arc or circle, markers, helper
        /// lines, angle and radius labels and a half-size arc. Buffers left without data in a phase
        /// receive null at the end.
        /// </summary>
        private void setupDBOs()
        {
            SurfaceBOData? surfaceVertices = null;
            CurveBOData? curveVertices = null;
            PointBOData? pointVertices = null, tempPointVertices = null;
            CurveBOData? tempCurveVertices = null;
            // Labels are rebuilt on every call, so old values never stay on screen.
            TempText.Clear();

            if (_phase == CircularArcsCreatePhases.PlacingFirstPoint)
            {
                // For CenterStartAngle the first input is the center. It goes to the temp point
                // buffer, not the regular point buffer used for points on the arc.
                if (Method == CircularArcsCreateMethods.CenterStartAngle)
                {
                    tempPointVertices = new PointBOData()
                    {
                        PointsVertices = new Vector3[] { FirstPoint.Location.ToVector3() }
                    };
                }
                else
                {
                    pointVertices = new PointBOData()
                    {
                        PointsVertices = new Vector3[] { FirstPoint.Location.ToVector3() }
                    };
                }
            }
            else if (_phase == CircularArcsCreatePhases.PlacingSecondPoint)
            {
                tempCurveVertices = new CurveBOData()
                {
                    LinesVertices = new Vector3[]
                    {
                        FirstPoint.Location.ToVector3(),
                        SecondPoint.Location.ToVector3()
                    },
                    LinesIndices = new int[] { 0, 1 }
                };
                // The label shows the distance between the first two inputs at their midpoint. For
                // example, (0,0,0) and (3,4,0) give "5" at (1.5,2,0), in the format set in the
                // project settings.
                TempText.Add(((FirstPoint.Location + SecondPoint.Location) / 2.0, (FirstPoint.Location - SecondPoint.Location).Length.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)));
                // In these methods the second input is an interior or direction point, not an arc
                // endpoint, so it is drawn as a temp point. The first input is drawn only when it
                // is not an existing GmPoint.
                if (Method == CircularArcsCreateMethods.StartInteriorEnd || Method == CircularArcsCreateMethods.StartDirectionAtStartEnd)
                {
                    if (FirstPoint.GmPoint == null)
                    {
                        pointVertices = new PointBOData()
                        {
                            PointsVertices = new Vector3[] { FirstPoint.Location.ToVector3() }
                        };
                    }
                    tempPointVertices = new PointBOData()
                    {
                        PointsVertices = new Vector3[] { SecondPoint.Location.ToVector3() }
                    };
                }
                else if (Method == CircularArcsCreateMethods.StartEndRadius ||
                    Method == CircularArcsCreateMethods.StartEndInterior ||
                    Method == CircularArcsCreateMethods.StartEndDirectionAtStart)
                {
                    // In these methods the second input is the end point and is drawn as a regular
                    // point. The first input is added only when it is not an existing GmPoint.
                    pointVertices = new PointBOData();
                    if (FirstPoint.GmPoint == null)
                    {
                        pointVertices.PointsVertices = new Vector3[] { FirstPoint.Location.ToVector3(), SecondPoint.Location.ToVector3() };
                    }
                    else
                    {
                        pointVertices.PointsVertices = new Vector3[] { SecondPoint.Location.ToVector3() };
                    }
                }
                else if (Method == CircularArcsCreateMethods.CenterStartAngle)
                {
                    // For CenterStartAngle the second input is the start point on the arc and the
                    // first input, the center, goes to the temp buffer.
                    if (SecondPoint.GmPoint == null)
                    {
                        pointVertices = new PointBOData()
                        {
                            PointsVertices = new Vector3[] { SecondPoint.Location.ToVector3() }
                        };
                    }
                    tempPointVertices = new PointBOData()
                    {
                        PointsVertices = new Vector3[] { FirstPoint.Location.ToVector3() }
                    };
                }
            }
            else if (_phase == CircularArcsCreatePhases.PlacingThirdPoint)
            {
                // The points are resolved under the current Stamp. If any fails, the method
                // returns before the buffers are updated, so the previous preview stays on screen.
                bool s1 = FirstPoint.TryFindOrCreateGmPoint(Stamp, true, out GmPoint? cmdFirstPoint);
                bool s2 = SecondPoint.TryFindOrCreateGmPoint(Stamp, true, out GmPoint? cmdSecondPoint);
                bool s3 = ThirdPoint.TryFindOrCreateGmPoint(Stamp, true, out GmPoint? cmdThirdPoint);
                if (!s1 || !s2 || !s3)
                    return;

                ValueOrExpression? radiusOrAngle = Method == CircularArcsCreateMethods.StartEndRadius ?
                                    (Radius.IsLocked ? Radius.ValueOrExpression : null) :
                                    (Method == CircularArcsCreateMethods.CenterStartAngle ?
                                    (Angle.IsLocked ? Angle.ValueOrExpression : null) : null);
                // Fast mode covers only the arc construction and is turned off right after it.
                CcGlobals.EnableFastMode(CcFastMode.All);
                var arc = createArc(Method, cmdFirstPoint!, cmdSecondPoint!, radiusOrAngle, cmdThirdPoint!, out GmPoint? startPoint, out GmPoint? endPoint, out ValueOrExpression? newRadiusOrAngle);
                CcGlobals.DisableFastMode();
                // An invalid arc clears all five buffers. If its mesh is also null or out of
                // space, the next check returns and the buffers stay cleared.
                if (!arc.IsValid)
                {
                    _currentSurfaceDBO.Clear();
                    _currentCurveDBO.Clear();
                    _currentPointDBO.Clear();
                    _tempPointDBO.Clear();
                    _tempCurveDBO.Clear();
                }
                var curveMesh = arc.CreateCurveMesh(CcCurveMeshLevel.Lines);
                // A mesh that is null or out of space ends the update without touching the
                // buffers; only the labels are gone.
                if (curveMesh == null || !GmObjectConstants.IsMeshInSpace(curveMesh))
                    return;

                // While a value is unlocked, the settings show what the preview derived. The angle
                // is converted to degrees; for example, an arc of π/2 radians shows 90.
                if (Method == CircularArcsCreateMethods.StartEndRadius && !Radius.IsLocked)
                {
                    Radius.Value = arc.Radius;
                    RadiusOrAngleWasSet?.Invoke();
                }
                else if (Method == CircularArcsCreateMethods.CenterStartAngle && !Angle.IsLocked)
                {
                    Angle.Value = CcAngle.ToDegrees(arc.Angle);
                    RadiusOrAngleWasSet?.Invoke();
                }
                // The angle label sits on the line from the center toward the arc's mid point, at
                // a quarter of the radius; with radius 4 it is 1 unit from the center. The radius
                // label sits halfway between the start point and the center.
                var direction = (arc.MidPoint - arc.Center).ToUnitVector();
                var angleTextLocation = arc.Center + (arc.Center - arc.PointAtStart).Length / 4.0 * direction;
                var radiusTextLocation = (arc.PointAtStart + arc.Center) / 2;
                TempText.Add((angleTextLocation, CcAngle.ToDegrees(arc.Angle).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + "°"));
                TempText.Add((radiusTextLocation, arc.Radius.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)));

                // list collects regular point markers and otherPoints collects temp markers; for
                // circles only the circle's start and mid points are added.
                var list = new List<Vector3>();

                // The circle is derived from the arc. Its surface mesh is built only when
                // CreateCircularSurface is set. If a mesh is null or out of space, fast mode is
                // turned off and the method returns without updating the buffers.
                if (CreateCircle)
                {
                    CcGlobals.EnableFastMode(CcFastMode.All);
                    var circle = new CcCircle(arc);
                    if (circle.IsValid)
                    {
                        if (CreateCircularSurface)
                        {
                            var circleSurfaceMesh = circle.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles);
                            if (circleSurfaceMesh == null || !GmObjectConstants.IsMeshInSpace(circleSurfaceMesh))
                            {
                                CcGlobals.DisableFastMode();
                                return;
                            }
                            surfaceVertices = circleSurfaceMesh.CreateBOData() as SurfaceBOData;
                        }
                        var circleCurveMesh = circle.CreateCurveMesh(CcCurveMeshLevel.Lines);
                        if (circleCurveMesh == null || !GmObjectConstants.IsMeshInSpace(circleCurveMesh))
                        {
                            CcGlobals.DisableFastMode();
                            return;
                        }
                        curveVertices = circleCurveMesh.CreateBOData() as CurveBOData;
                        // These are the two points where the half arcs meet when createArcOrCircle
                        // stores the circle.
                        list.Add(circle.StartPoint.ToVector3());
                        list.Add(circle.MidPoint.ToVector3());
                    }
                    CcGlobals.DisableFastMode();
                }
                else
                {
                    curveVertices = curveMesh?.CreateBOData() as CurveBOData;
                }
                pointVertices = new PointBOData();
                tempPointVertices = new PointBOData();
                tempCurveVertices = new CurveBOData();
                var otherPoints = new List<Vector3>();

                // Markers are added only for inputs that are not existing GmPoints, and never for
                // circles. The first input goes to the temp markers only for CenterStartAngle. The
                // second goes to the regular markers only for the start-end methods. The third
                // goes there only for StartInteriorEnd and StartDirectionAtStartEnd.
                if (FirstPoint.GmPoint == null && !CreateCircle)
                {
                    if (Method == CircularArcsCreateMethods.CenterStartAngle)
                    {
                        otherPoints.Add(FirstPoint.Location.ToVector3());
                    }
                    else
                    {
                        list.Add(FirstPoint.Location.ToVector3());
                    }
                }
                if (SecondPoint.GmPoint == null && !CreateCircle)
                {
                    if (Method == CircularArcsCreateMethods.StartEndInterior || Method == CircularArcsCreateMethods.StartEndRadius || Method == CircularArcsCreateMethods.StartEndDirectionAtStart)
                    {
                        list.Add(SecondPoint.Location.ToVector3());
                    }
                    else
                    {
                        otherPoints.Add(SecondPoint.Location.ToVector3());
                    }
                }
                if (ThirdPoint.GmPoint == null && !CreateCircle)
                {
                    if (Method == CircularArcsCreateMethods.StartInteriorEnd || Method == CircularArcsCreateMethods.StartDirectionAtStartEnd)
                    {
                        list.Add(ThirdPoint.Location.ToVector3());
                    }
                    else
                    {
                        otherPoints.Add(ThirdPoint.Location.ToVector3());
                    }
                }
                // For these two methods the end of the computed arc is shown. For every method
                // except CenterStartAngle the computed center is also marked.
                if (!CreateCircle && (Method == CircularArcsCreateMethods.StartEndRadius || Method == CircularArcsCreateMethods.CenterStartAngle))
                {
                    list.Add(arc.PointAtEnd.ToVector3());
                }
                if (!CreateCircle && Method != CircularArcsCreateMethods.CenterStartAngle)
                {
                    list.Add(arc.Center.ToVector3());
                }
                pointVertices.PointsVertices = list.ToArray();

                tempPointVertices.PointsVertices = otherPoints.ToArray();

                // Helper lines are pairs of indices into LinesVertices. For StartInteriorEnd,
                // {0,2,1,2} joins the first and third inputs to the center. For CenterStartAngle,
                // {0,1,0,2} joins the center to the start and to the arc end. The direction
                // methods join the start to the direction point and both arc ends to the center.
                switch (Method)
                {
                    case CircularArcsCreateMethods.StartInteriorEnd:
                        tempCurveVertices.LinesVertices = new Vector3[]
                        {
                            FirstPoint.Location.ToVector3(),
                            ThirdPoint.Location.ToVector3(),
                            arc.Center.ToVector3()
                        };
                        tempCurveVertices.LinesIndices = new int[] { 0, 2, 1, 2 };
                        break;
                    case CircularArcsCreateMethods.StartEndInterior:
                        tempCurveVertices.LinesVertices = new Vector3[]
                        {
                            FirstPoint.Location.ToVector3(),
                            SecondPoint.Location.ToVector3(),
                            arc.Center.ToVector3()
                        };
                        tempCurveVertices.LinesIndices = new int[] { 0, 2, 1, 2 };
                        break;
                    case CircularArcsCreateMethods.CenterStartAngle:
                        tempCurveVertices.LinesVertices = new Vector3[]
                        {
                            FirstPoint.Location.ToVector3(),
                            SecondPoint.Location.ToVector3(),
                            arc.PointAtEnd.ToVector3()
                        };
                        tempCurveVertices.LinesIndices = new int[] { 0, 1, 0, 2 };
                        break;
                    case CircularArcsCreateMethods.StartEndDirectionAtStart:
                        tempCurveVertices.LinesVertices = new Vector3[]
                        {
                            FirstPoint.Location.ToVector3(),
                            SecondPoint.Location.ToVector3(),
                            ThirdPoint.Location.ToVector3(),
                            arc.Center.ToVector3()
                        };
                        tempCurveVertices.LinesIndices = new int[] { 0, 2, 0, 3, 1, 3 };
                        break;
                    case CircularArcsCreateMethods.StartDirectionAtStartEnd:
                        tempCurveVertices.LinesVertices = new Vector3[]
                        {
                            FirstPoint.Location.ToVector3(),
                            SecondPoint.Location.ToVector3(),
                            ThirdPoint.Location.ToVector3(),
                            arc.Center.ToVector3()
                        };
                        tempCurveVertices.LinesIndices = new int[] { 0, 1, 0, 3, 2, 3 };
                        break;
                    case CircularArcsCreateMethods.StartEndRadius:
                        tempCurveVertices.LinesVertices = new Vector3[]
                        {
                            FirstPoint.Location.ToVector3(),
                            SecondPoint.Location.ToVector3(),
                            arc.Center.ToVector3()

                        };
                        tempCurveVertices.LinesIndices = new int[] { 0, 2, 1, 2 };
                        break;
                }
                // The arc is scaled by 0.5 about its center only after all its values have been
                // read; its mesh is merged with the helper lines. With radius 4, a radius-2 copy
                // marks the swept angle.
                if (arc.IsValid)
                {
                    arc.Scale(arc.Center, 0.5);
                    var scaledCurveMesh = arc.CreateCurveMesh(CcCurveMeshLevel.Lines);
                    if (scaledCurveMesh != null)
                    {
                        var scaledArcVertices = scaledCurveMesh.CreateBOData() as CurveBOData;
                        BOHelper.JoinVerticesAndIndicesArrays(new Vector3[][] { tempCurveVertices.LinesVertices, scaledArcVertices!.LinesVertices },
                            new int[][] { tempCurveVertices.LinesIndices, scaledArcVertices.LinesIndices },
                            out List<Vector3> mergedVertices, out List<int> mergedIndices);
                        tempCurveVertices.LinesVertices = mergedVertices.ToArray();
                        tempCurveVertices.LinesIndices = mergedIndices.ToArray();
                    }
                }
            }
            // All five buffers are refreshed together; a buffer that got no data this phase
            // receives null.
            _currentSurfaceDBO.UpdateBuffers(surfaceVertices);
            _currentCurveDBO.UpdateBuffers(curveVertices);
            _currentPointDBO.UpdateBuffers(pointVertices);
            _tempPointDBO.UpdateBuffers(tempPointVertices);
            _tempCurveDBO.UpdateBuffers(tempCurveVertices);
        }

        /// <summary>
        /// Turns three GmPoints into a geometric arc according to the method, and reports through
        /// the out values which inputs are the start and end. For CenterStartAngle the end point is
        /// a new GmPoint at the arc's end. newRadiusOrAngle is set only when the value was derived
        /// instead of given. An unknown method throws.
        /// </summary>
        private CcCircularArc createArc(CircularArcsCreateMethods method, GmPoint firstPoint, GmPoint secondPoint, ValueOrExpression? radiusOrAngle, GmPoint thirdPoint,
                                        out GmPoint? startPoint, out GmPoint? endPoint, out ValueOrExpression? newRadiusOrAngle)
        {
            endPoint = null;
            startPoint = null;
            newRadiusOrAngle = null;
            CcCircularArc arc;
            if (method == CircularArcsCreateMethods.StartInteriorEnd)
            {
                // The arc constructor takes start, interior and end in that order, so
                // StartEndInterior reorders its inputs to match.
                startPoint = firstPoint;
                var interiorPoint = secondPoint;
                endPoint = thirdPoint;
                arc = new CcCircularArc(startPoint.Location, interiorPoint.Location, endPoint.Location);
            }
            else if (method == CircularArcsCreateMethods.StartEndInterior)
            {
                startPoint = firstPoint;
                endPoint = secondPoint;
                var interiorPoint = thirdPoint;
                arc = new CcCircularArc(startPoint.Location, interiorPoint.Location, endPoint.Location);
            }
            else if (method == CircularArcsCreateMethods.StartEndDirectionAtStart)
            {
                startPoint = firstPoint;
                endPoint = secondPoint;
                // The third input is a point on the tangent at the start. The direction is the
                // vector from the start to it; for example, start (0,0,0) and direction point
                // (1,0,0) give the tangent +x.
                CcPoint3d directionAtStartPoint = thirdPoint.Location;
                arc = new CcCircularArc(startPoint.Location, directionAtStartPoint - startPoint.Location, endPoint.Location);
            }
            else if (method == CircularArcsCreateMethods.StartDirectionAtStartEnd)
            {
                startPoint = firstPoint;
                CcPoint3d directionAtStartPoint = secondPoint.Location;
                endPoint = thirdPoint;
                arc = new CcCircularArc(startPoint.Location, directionAtStartPoint - startPoint.Location, endPoint.Location);
            }
            else if (method == CircularArcsCreateMethods.CenterStartAngle)
            {
                var centerPoint = firstPoint;
                startPoint = secondPoint;
                var anglePoint = thirdPoint;
                // The plane goes through the center and is spanned by center-to-start and
                // center-to-angle-point. The angle is either the given degrees converted to
                // radians, or the angle measured in that plane between those vectors. The angle
                // point sets only the angle; the radius is the distance from the center to the
                // start.
                var plane = new CcPlane(centerPoint.Location, startPoint.Location - centerPoint.Location, anglePoint.Location - centerPoint.Location);
                double angle = radiusOrAngle != null ? CcAngle.ToRadians(radiusOrAngle.Result) :
                                          CcVector3d.Angle(startPoint.Location - centerPoint.Location, anglePoint.Location - centerPoint.Location, plane, true);
                if (radiusOrAngle == null)
                {
                    newRadiusOrAngle = new ValueOrExpression(CcAngle.ToDegrees(angle), null);
                }
                var radius = (centerPoint.Location - startPoint.Location).Length;
                arc = new CcCircularArc(plane, centerPoint.Location, radius, angle);
                endPoint = new GmPoint(arc.EndPoint);
            }
            else if (method == CircularArcsCreateMethods.StartEndRadius)
            {
                startPoint = firstPoint;
                endPoint = secondPoint;
                var anglePoint = thirdPoint;
                // The plane goes through start, end and radius point. Collinear points give an
                // invalid plane, and Unset is returned.
                var plane = new CcPlane(startPoint.Location, endPoint.Location, anglePoint.Location);
                if (!plane.IsValid)
                    return CcCircularArc.Unset;
                // Without a given radius, the radius is the larger of the radius point's distances
                // to the start and the end. Start (0,0,0), end (6,0,0) and radius point (3,4,0)
                // give 5 and 5, so the radius is 5.
                var radius = radiusOrAngle != null ? radiusOrAngle.Result :
                    Math.Max((anglePoint.Location - startPoint.Location).Length, (anglePoint.Location - endPoint.Location).Length);
                if (radiusOrAngle == null)
                {
                    newRadiusOrAngle = new ValueOrExpression(radius, null);
                }
                // The center lies on the perpendicular bisector of the chord. In the example, the
                // half chord is 3 and the offset is sqrt(25-9) = 4, so the center is the midpoint
                // (3,0,0) moved 4 along the cross product of chord and normal. The angle between
                // the vectors from the center to the ends is then about 73.74 degrees (cos 7/25).
                var startEndDirection = (endPoint.Location - startPoint.Location).ToUnitVector();
                var midPoint = (startPoint.Location + endPoint.Location) / 2;
                var horizontalDirection = CcVector3d.CrossProduct(startEndDirection, plane.Normal);
                var halfStartEndDistance = (startPoint.Location - endPoint.Location).Length / 2;
                var verticalDistance = Math.Sqrt(radius * radius - halfStartEndDistance * halfStartEndDistance);
                var center = midPoint - verticalDistance * horizontalDirection;
                var newPlane = new CcPlane(center, startPoint.Location, endPoint.Location);
                var angle = CcVector3d.Angle(startPoint.Location - center, endPoint.Location - center);
                arc = new CcCircularArc(newPlane, center, radius, angle);
            }
            else
            {
                throw new NotImplementedException();
            }
            return arc;
        }

        /// <summary>
        /// A point with Id 0 is new and is added under the stamp; outside scripting it is reported
        /// and counted. An Add result of 0 means failure and gives false. A point that already has
        /// an Id is saved under the stamp instead.
        /// </summary>
        private bool addOrSavePoint(GmPoint point, CommandStamp stamp)
        {
            if (point.Id == 0)
            {
                if (DataCenter.Instance.GmPoints.Add(point, true, stamp) != 0)
                {
                    if (!ActiveState.Scripting)
                    {
                        RegularMessages.SuccEntityWasAdded(point.ToString());
                        _newPointsCount++;
                    }
                }
                else
                    return false; //error - point wasn't added
            }
            else
            {
                DataCenter.Instance.GmPoints.Save(point, stamp);
            }
            return true;
        }

        /// <summary>
        /// Builds and stores an arc or circle. It builds the geometry, fills in a derived radius or
        /// angle, and creates library curves with the message log active. Interactively it joins
        /// new points to existing ones within the coordinate tolerance; while scripting only the
        /// end or joint point, and only if asked. It then records the script and stores points,
        /// curves and any surface under the stamp. Library errors, out-of-space meshes and failed
        /// point adds return false.
        /// </summary>
        private bool createArcOrCircle(GmPoint firstPoint, GmPoint secondPoint, GmPoint thirdPoint,
            CircularArcsCreateMethods method, ValueOrExpression? radiusOrAngle, bool joinIdenticalEndPoint,
            bool createCircle, bool createCircularSurface, string? arcName, CommandStamp stamp, out GmPoint? startPoint, out GmPoint? endPoint, out ValueOrExpression? newRadiusOrAngle)
        {
            bool scripting = ActiveState.Scripting;
            var arc = createArc(method, firstPoint, secondPoint, radiusOrAngle, thirdPoint, out startPoint, out endPoint, out newRadiusOrAngle);

            // A derived value replaces null, so the script records the concrete radius or angle
            // rather than leaving it out.
            if (radiusOrAngle == null && newRadiusOrAngle != null)
            {
                radiusOrAngle = newRadiusOrAngle;
            }
            // The check is on Value being exactly 360, so a value such as 359.9999 still produces
            // an arc.
            if (method == CircularArcsCreateMethods.CenterStartAngle && radiusOrAngle is not null && radiusOrAngle.Value == 360)
            {
                createCircle = true;
            }
            if (!createCircle)    //ARC
            {
                // The log is on only while the curve is created, so the error check reports errors
                // from this call.
                CcMessageLog.Active = true;
                var ccArc = CcCircularArcCurve.Create(arc, true, startPoint!.CcPoint, endPoint!.CcPoint);
                CcMessageLog.Active = false;
                if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog() || !GmObjectConstants.IsMeshInSpace(ccArc.CurveMesh))
                {
                    return false;
                }

                // Interactively, a new start point near an existing one is replaced by that point
                // and the arc's start is rewired to it. The input that holds the start (the second
                // input for CenterStartAngle, the first otherwise) is updated, so the script
                // refers to the existing point. For the end point, a true result rewires the end,
                // a false result clears joinIdenticalEndPoint, and null changes nothing.
                if (!ActiveState.Scripting)
                {
                    if (startPoint!.Id == 0)
                    {
                        if (CmdHelperFunctions.JoinFoundClosestPointInTolerance(startPoint.Location, CcSettings.CoordinateTolerance, ref startPoint) == true)
                        {
                            ccArc.ReplaceStartPoint(startPoint.CcPoint);
                            if (method == CircularArcsCreateMethods.CenterStartAngle)
                            {
                                secondPoint = startPoint;
                            }
                            else
                            {
                                firstPoint = startPoint;
                            }
                        }
                    }
                    if (endPoint!.Id == 0)
                    {
                        var endPointJoined = CmdHelperFunctions.JoinFoundClosestPointInTolerance(endPoint.Location, CcSettings.CoordinateTolerance, ref endPoint);
                        if (endPointJoined == true)
                        {
                            ccArc.ReplaceEndPoint(endPoint.CcPoint);
                        }
                        else if (endPointJoined == false)
                        {
                            joinIdenticalEndPoint = false;
                        }
                    }
                }
                else if (joinIdenticalEndPoint)
                {
                    if (CmdHelperFunctions.JoinFoundClosestPointInTolerance(endPoint.Location, CcSettings.CoordinateTolerance, ref endPoint) == true)
                    {
                        ccArc.ReplaceEndPoint(endPoint.CcPoint);
                    }
                }

                // The script line is added to the history before the points and the curve are
                // stored, using the inputs as updated by the joining above.
                var script = ToScript(new Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression?, GmPoint, bool, Tuple<bool, bool, string?>>
                    (method, firstPoint, secondPoint, radiusOrAngle, thirdPoint, joinIdenticalEndPoint, new Tuple<bool, bool, string?>(createCircle, createCircularSurface, arcName)));
                ScriptManager.Instance.ScriptHistory.AddScript(script);

                // The start point is stored before the end point; if storing the start fails, the
                // end is not tried and nothing is added to the curves.
                if (!addOrSavePoint(startPoint, stamp) || !addOrSavePoint(endPoint, stamp))
                {
                    return false;
                }

                // The curve is stored under the same stamp as its points.
                var arcToBeSaved = new GmCircularArcCurve(ccArc, arcName, stamp);

                DataCenter.Instance.GmCurves.Add(arcToBeSaved, true, stamp);
                if (!scripting)
                {
                    _newCurvesCount++;
                    RegularMessages.SuccEntityWasAdded(arcToBeSaved.ToString());
                }
            }
            else    //CIRCLE
            {
                // The circle is stored as two half arcs. The first runs from the circle start
                // through parameter π/2 to the circle mid point, and the second from the mid point
                // through 3π/2 to the circle end. Both are bound to startPoint at their outer
                // ends, so the circle closes on one point, and the shared mid point becomes a new
                // GmPoint.
                var correspondingCircle = new CcCircle(arc);
                var midPointBetweenFirstAndSecondPoint = correspondingCircle.PointAt(Math.PI / 2);
                var firstArc = new CcCircularArc(correspondingCircle.StartPoint, midPointBetweenFirstAndSecondPoint, correspondingCircle.MidPoint);
                var midPointBetweenSecondAndThirdPoint = correspondingCircle.PointAt(3 * Math.PI / 2);
                var secondArc = new CcCircularArc(correspondingCircle.MidPoint, midPointBetweenSecondAndThirdPoint, correspondingCircle.EndPoint);
                var midPoint = new CcPoint(correspondingCircle.MidPoint);

                // The log stays on across both Create calls and is turned off on every path out of
                // this block.
                CcMessageLog.Active = true;
                var ccFirstArc = CcCircularArcCurve.Create(firstArc, true, startPoint!.CcPoint, midPoint);
                if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                {
                    CcMessageLog.Active = false;
                    return false;
                }
                var ccSecondArc = CcCircularArcCurve.Create(secondArc, false, midPoint, startPoint.CcPoint);
                CcMessageLog.Active = false;
                if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                {
                    return false;
                }

                var centerPointOfCircle = new GmPoint(midPoint);

                // Interactively, the joining of the arc branch is done twice. For the start, the
                // first arc's start and the second arc's end are rewired. For the joint point, the
                // first arc's end and the second arc's start are rewired.
                if (!ActiveState.Scripting)
                {
                    if (startPoint.Id == 0)
                    {
                        if (CmdHelperFunctions.JoinFoundClosestPointInTolerance(startPoint.Location, CcSettings.CoordinateTolerance, ref startPoint) == true)
                        {
                            ccFirstArc.ReplaceStartPoint(startPoint.CcPoint);
                            ccSecondArc.ReplaceEndPoint(startPoint.CcPoint);
                            if (method == CircularArcsCreateMethods.CenterStartAngle)
                            {
                                secondPoint = startPoint;
                            }
                            else
                            {
                                firstPoint = startPoint;
                            }
                        }
                    }
                    if (centerPointOfCircle.Id == 0)
                    {
                        var centerPointJoined = CmdHelperFunctions.JoinFoundClosestPointInTolerance(centerPointOfCircle.Location, CcSettings.CoordinateTolerance, ref centerPointOfCircle);
                        if (centerPointJoined == true)
                        {
                            ccFirstArc.ReplaceEndPoint(centerPointOfCircle.CcPoint);
                            ccSecondArc.ReplaceStartPoint(centerPointOfCircle.CcPoint);
                        }
                        else if (centerPointJoined == false)
                        {
                            joinIdenticalEndPoint = false;
                        }
                    }
                }
                else if (joinIdenticalEndPoint)
                {
                    if (CmdHelperFunctions.JoinFoundClosestPointInTolerance(centerPointOfCircle.Location, CcSettings.CoordinateTolerance, ref centerPointOfCircle) == true)
                    {
                        ccFirstArc.ReplaceEndPoint(centerPointOfCircle.CcPoint);
                        ccSecondArc.ReplaceStartPoint(centerPointOfCircle.CcPoint);
                    }
                }

                // The script records the circle with the same inputs, so replaying it makes the
                // circle again instead of a single arc.
                var script = ToScript(new Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression?, GmPoint, bool, Tuple<bool, bool, string?>>
                    (method, firstPoint, secondPoint, radiusOrAngle, thirdPoint, joinIdenticalEndPoint, new Tuple<bool, bool, string?>(createCircle, createCircularSurface, arcName)));
                ScriptManager.Instance.ScriptHistory.AddScript(script);

                // Only the start point goes through addOrSavePoint; the joint point is handled
                // below.
                if (!addOrSavePoint(startPoint, stamp))
                {
                    return false;
                }

                // The joint point is added only when it was not joined to an existing point.
                // Outside scripting the point counter goes up by one either way.
                if (centerPointOfCircle.Id == 0)
                {
                    DataCenter.Instance.GmPoints.Add(centerPointOfCircle, true, stamp);
                }
                if (!scripting)
                {
                    _newPointsCount++;
                }

                // The half arcs are stored without arcName, under the same stamp, and count as two
                // curves.
                var firstArcToBeSaved = new GmCircularArcCurve(ccFirstArc);
                var secondArcToBeSaved = new GmCircularArcCurve(ccSecondArc);
                DataCenter.Instance.GmCurves.Add(firstArcToBeSaved, true, stamp);
                DataCenter.Instance.GmCurves.Add(secondArcToBeSaved, true, stamp);
                if (!scripting)
                {
                    RegularMessages.SuccEntityWasAdded(firstArcToBeSaved.ToString());
                    RegularMessages.SuccEntityWasAdded(secondArcToBeSaved.ToString());
                    _newCurvesCount++;
                    _newCurvesCount++;
                }
                // The surface is bounded by the curves of the two stored half arcs. It is created
                // after they are stored, so a surface error returns false with the arcs already in
                // place.
                if (createCircularSurface)
                {
                    CcMessageLog.Active = true;
                    var circularSurface = CcSurfaceCreator.Create(new CcSimpleCurve[] { firstArcToBeSaved.CcSimpleCurve, secondArcToBeSaved.CcSimpleCurve });
                    CcMessageLog.Active = false;
                    if (CmdHelperFunctions.TryToReportErrorsOfCcErrorLog())
                    {
                        return false;
                    }
                    var circularSurfaceToBeSaved = GmSurface.Create(circularSurface);
                    DataCenter.Instance.GmSurfaces.Add(circularSurfaceToBeSaved, true, stamp);
                    if (!scripting)
                    {
                        RegularMessages.SuccEntityWasAdded(circularSurfaceToBeSaved.ToString());
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Sets the first phase and shows the prompt for the method's first input: the center for
        /// CenterStartAngle, the start for the others. It then clears focus, redraws and raises the
        /// start event.
        /// </summary>
        public void StartPlacingFirstPoint()
        {
            _phase = CircularArcsCreatePhases.PlacingFirstPoint;
            switch (Method)
            {
                case CircularArcsCreateMethods.StartInteriorEnd:
                case CircularArcsCreateMethods.StartEndInterior:
                case CircularArcsCreateMethods.StartDirectionAtStartEnd:
                case CircularArcsCreateMethods.StartEndRadius:
                case CircularArcsCreateMethods.StartEndDirectionAtStart:
                    ShowPrompt(_startPointPrompt);
                    break;
                case CircularArcsCreateMethods.CenterStartAngle:
                    ShowPrompt(_centerPointPrompt);
                    break;
            }
            RaiseUnfocusAll();
            RaiseForceToRedraw();
            FirstPointPlacingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// Prompt texts are formatted once per instance from the shared coordinates-relative-or-id
        /// message and the name of the role.
        /// </summary>
        private readonly string _startPointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Localization.Commands.StartPoint);
        private readonly string _interiorPointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Localization.Commands.InteriorPoint);
        private readonly string _centerPointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Localization.Commands.CenterPoint);
        private readonly string _radiusPointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Localization.Commands.RadiusPoint);
        private readonly string _endPointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Localization.Commands.EndPoint);
        private readonly string _anglePointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Localization.Commands.AnglePoint);
        private readonly string _directionAtStartPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Localization.Commands.DirectionAtStart);

        /// <summary>
        /// Shows the prompt for the second input: interior, end, direction or start, depending on
        /// the method.
        /// </summary>
        public void StartPlacingSecondPoint()
        {
            _phase = CircularArcsCreatePhases.PlacingSecondPoint;
            switch (Method)
            {

                case CircularArcsCreateMethods.StartInteriorEnd:
                    ShowPrompt(_interiorPointPrompt);
                    break;
                case CircularArcsCreateMethods.StartEndRadius:
                case CircularArcsCreateMethods.StartEndInterior:
                case CircularArcsCreateMethods.StartEndDirectionAtStart:
                    ShowPrompt(_endPointPrompt);
                    break;
                case CircularArcsCreateMethods.StartDirectionAtStartEnd:
                    ShowPrompt(_directionAtStartPrompt);
                    break;
                case CircularArcsCreateMethods.CenterStartAngle:
                    ShowPrompt(_startPointPrompt);
                    break;
            }
            RaiseUnfocusAll();
            RaiseForceToRedraw();
            SecondPointPlacingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// Shows the prompt for the third input: end, interior, direction, radius point or angle
        /// point, depending on the method.
        /// </summary>
        public void StartPlacingThirdPoint()
        {
            _phase = CircularArcsCreatePhases.PlacingThirdPoint;
            switch (Method)
            {
                case CircularArcsCreateMethods.StartInteriorEnd:
                case CircularArcsCreateMethods.StartDirectionAtStartEnd:
                    ShowPrompt(_endPointPrompt);
                    break;
                case CircularArcsCreateMethods.StartEndInterior:
                    ShowPrompt(_interiorPointPrompt);
                    break;
                case CircularArcsCreateMethods.StartEndDirectionAtStart:
                    ShowPrompt(_directionAtStartPrompt);
                    break;
                case CircularArcsCreateMethods.StartEndRadius:
                    ShowPrompt(_radiusPointPrompt);
                    break;
                case CircularArcsCreateMethods.CenterStartAngle:
                    ShowPrompt(_anglePointPrompt);
                    break;
            }
            RaiseUnfocusAll();
            RaiseForceToRedraw();
            ThirdPointPlacingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// Undo and redo go to the base class with the point, curve, surface, global parameter and
        /// layer collections, then force a redraw.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GlobalParameters, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
                DataCenter.Instance.GmSurfaces, DataCenter.Instance.GlobalParameters, DataCenter.Instance.Layers);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Writes the creation tuple as a script call named after this class. The three points are
        /// written under role names chosen by method. A radius or angle value is written only for
        /// its method. The join, circle and surface flags are appended only when true, and the name
        /// only when not null. The boolean arrays flag the point entries whose Id is 0.
        /// </summary>
        public string ToScript(object? parameter)
        {
            if (parameter is Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression, GmPoint, bool, Tuple<bool, bool, string?>>)
            {
                var scriptParameters = (parameter as Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression, GmPoint, bool, Tuple<bool, bool, string?>>)!;

                var method = scriptParameters.Item1;
                var firstPoint = scriptParameters.Item2;
                var secondPoint = scriptParameters.Item3;
                var radiusOrAngle = scriptParameters.Item4;
                var thirdPoint = scriptParameters.Item5;
                var joinIdenticalEndPoint = scriptParameters.Item6;
                // This item is written under the key createCircle, which TryParseScript reads back
                // in the circle position.
                var createSpecialArc = scriptParameters.Item7.Item1;
                var createCircularSurface = scriptParameters.Item7.Item2;
                var arcName = scriptParameters.Item7.Item3;

                var firstPointInInvariantString = ScriptHelper.CreateScriptFromGmPoint(firstPoint, true);
                var secondPointInInvariantString = ScriptHelper.CreateScriptFromGmPoint(secondPoint, true);
                var thirdPointInInvariantString = ScriptHelper.CreateScriptFromGmPoint(thirdPoint, true);
                string firstPointName;
                string secondPointName;
                string thirdPointName;
                switch (method)
                {
                    case CircularArcsCreateMethods.StartInteriorEnd:
                        firstPointName = "startPoint";
                        secondPointName = "interiorPoint";
                        thirdPointName = "endPoint";
                        break;
                    case CircularArcsCreateMethods.StartEndInterior:
                        firstPointName = "startPoint";
                        secondPointName = "endPoint";
                        thirdPointName = "interiorPoint";
                        break;
                    case CircularArcsCreateMethods.StartEndDirectionAtStart:
                        firstPointName = "startPoint";
                        secondPointName = "endPoint";
                        thirdPointName = "directionAtStart";
                        break;
                    case CircularArcsCreateMethods.StartDirectionAtStartEnd:
                        firstPointName = "startPoint";
                        secondPointName = "directionAtStart";
                        thirdPointName = "endPoint";
                        break;
                    case CircularArcsCreateMethods.CenterStartAngle:
                        firstPointName = "centerPoint";
                        secondPointName = "startPoint";
                        thirdPointName = "anglePoint";
                        break;
                    case CircularArcsCreateMethods.StartEndRadius:
                        firstPointName = "startPoint";
                        secondPointName = "endPoint";
                        thirdPointName = "radiusPoint";
                        break;
                    default:
                        throw new NotImplementedException();
                }
                string parametersBody;
                // Radius and angle are written as "radius" and "angleInDegrees" in fourth
                // position, between the second and third points.
                if (method == CircularArcsCreateMethods.StartEndRadius)
                {
                    var radius = ScriptHelper.CreateScriptFromValueOrExpression(radiusOrAngle!, false);
                    parametersBody = new object[] { method, firstPointInInvariantString, secondPointInInvariantString, radius, thirdPointInInvariantString }
                                        .ToStringSeparatedByComma
                                        (
                                            new[] { "method", firstPointName, secondPointName, "radius", thirdPointName },
                                            new[] { false, firstPoint.Id == 0, secondPoint.Id == 0, false, thirdPoint.Id == 0 }
                                        );
                }
                else if (method == CircularArcsCreateMethods.CenterStartAngle)
                {
                    var angle = ScriptHelper.CreateScriptFromValueOrExpression(radiusOrAngle!, false);
                    parametersBody = new object[] { method, firstPointInInvariantString, secondPointInInvariantString, angle, thirdPointInInvariantString }
                                        .ToStringSeparatedByComma
                                        (
                                            new[] { "method", firstPointName, secondPointName, "angleInDegrees", thirdPointName },
                                            new[] { false, firstPoint.Id == 0, secondPoint.Id == 0, false, thirdPoint.Id == 0 }
                                        );
                }
                else
                {
                    parametersBody = new object[] { method, firstPointInInvariantString, secondPointInInvariantString, thirdPointInInvariantString }
                                        .ToStringSeparatedByComma
                                        (
                                            new[] { "method", firstPointName, secondPointName, thirdPointName },
                                            new[] { false, firstPoint.Id == 0, secondPoint.Id == 0, thirdPoint.Id == 0 }
                                        );
                }
                if (joinIdenticalEndPoint)
                {
                    parametersBody += ", " + new object[] { joinIdenticalEndPoint }.ToStringSeparatedByComma(new[] { "joinIdenticalEndPoint" }, new[] { false });
                }

                if (createSpecialArc)
                {
                    parametersBody += ", " + new object[] { createSpecialArc }.ToStringSeparatedByComma(new[] { "createCircle" }, new[] { false });
                }

                if (createCircularSurface)
                {
                    parametersBody += ", " + new object[] { createCircularSurface }.ToStringSeparatedByComma(new[] { "createCircularSurface" }, new[] { false });
                }
                if (arcName != null)
                {
                    parametersBody += ", " + new object[] { arcName }.ToStringSeparatedByComma(new[] { "name" }, new[] { false });
                }
                // The third argument is an empty string.
                return ScriptManager.CreateScript(GetType().Name, parametersBody, "");
            }
            else
            {
                // Any other parameter type throws.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Accepts exactly 14 positional arguments: method, start, end, interior, center, angle,
        /// angle point, radius, radius point, direction at start, join flag, createCircle,
        /// createCircularSurface and name. Any other count gives false. The start point is required
        /// and the others may be null. A point or value that fails to parse gives false.
        /// </summary>
        public bool TryParseScript(object[] args, out object? result)
        {
            result = null;
            if (args.Length == 14)
            {
                var argsIndex = 0;
                if (!ParserHelper.TryParse<CircularArcsCreateMethods>(args[argsIndex].ToString(), out CircularArcsCreateMethods method))
                    return false;
                argsIndex++;

                if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[argsIndex], true, out GmPoint startPoint))
                    return false;
                argsIndex++;

                GmPoint? endPoint = null;
                if (args[argsIndex] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[argsIndex], true, out endPoint))
                        return false;
                }
                argsIndex++;

                GmPoint? interiorPoint = null;
                if (args[argsIndex] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[argsIndex], true, out interiorPoint))
                        return false;
                }
                argsIndex++;

                GmPoint? centerPoint = null;
                if (args[argsIndex] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[argsIndex], true, out centerPoint))
                        return false;
                }
                argsIndex++;
                // Angle and radius may be a number or an expression; the parsed number and
                // expression object make the ValueOrExpression.
                ValueOrExpression? angle = null;
                if (args[argsIndex] != null)
                {
                    if (!EntityParserHelper.TryParseValueOrExpression(args[argsIndex].ToInvariantString(), out double dresult, out var expressionObject, out _, MessageDisplayType.MLCenter))
                        return false;
                    angle = new ValueOrExpression(dresult, expressionObject);
                }

                argsIndex++;
                GmPoint? anglePoint = null;
                if (args[argsIndex] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[argsIndex], true, out anglePoint))
                        return false;
                }

                argsIndex++;
                ValueOrExpression? radius = null;
                if (args[argsIndex] != null)
                {
                    if (!EntityParserHelper.TryParseValueOrExpression(args[argsIndex].ToInvariantString(), out double dresult, out var expressionObject, out _, MessageDisplayType.MLCenter))
                        return false;
                    radius = new ValueOrExpression(dresult, expressionObject);
                }
                argsIndex++;
                GmPoint? radiusPoint = null;
                if (args[argsIndex] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[argsIndex], true, out radiusPoint))
                        return false;
                }
                argsIndex++;
                GmPoint? directionAtStart = null;
                if (args[argsIndex] != null)
                {
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[argsIndex], true, out directionAtStart))
                        return false;
                }
                argsIndex++;
                bool joinIdenticalEndpoint = false;
                if (args[argsIndex] != null)
                {
                    // A join flag that does not parse makes the whole call fail. For the two flags
                    // below, the parse result does not affect the return value, and whatever the
                    // out value holds is used.
                    if (!ParserHelper.TryParse<bool>(args[argsIndex].ToString(), out joinIdenticalEndpoint))
                        return false;
                }
                argsIndex++;
                bool createCircle = false;
                if (args[argsIndex] != null)
                {
                    ParserHelper.TryParse<bool>(args[argsIndex].ToString(), out createCircle);
                }
                argsIndex++;
                bool createCircularSurface = false;
                if (args[argsIndex] != null)
                {
                    ParserHelper.TryParse<bool>(args[argsIndex].ToString(), out createCircularSurface);
                }
                argsIndex++;
                string? arcName = null;
                if (args[argsIndex] != null)
                {
                    // The name is taken as the argument's string form.
                    arcName = args[argsIndex].ToString();
                }
                var totherParameters = new Tuple<bool, bool, string?>(createCircle, createCircularSurface, arcName);
                // Each case puts the points in the order createArc expects; for example,
                // StartEndInterior gives (start, end, null, interior). Points that were not
                // supplied stay null, and a radius or angle goes into the tuple only for its own
                // method.
                switch (method)
                {
                    case CircularArcsCreateMethods.StartInteriorEnd:
                        result = new Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression?, GmPoint, bool, Tuple<bool, bool, string?>>(method, startPoint, interiorPoint, null, endPoint, joinIdenticalEndpoint, totherParameters);
                        return true;
                    case CircularArcsCreateMethods.StartEndInterior:
                        result = new Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression?, GmPoint, bool, Tuple<bool, bool, string?>>(method, startPoint, endPoint, null, interiorPoint, joinIdenticalEndpoint, totherParameters);
                        return true;
                    case CircularArcsCreateMethods.CenterStartAngle:
                        result = new Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression?, GmPoint, bool, Tuple<bool, bool, string?>>(method, centerPoint, startPoint, angle, anglePoint, joinIdenticalEndpoint, totherParameters);
                        return true;
                    case CircularArcsCreateMethods.StartEndDirectionAtStart:
                        result = new Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression?, GmPoint, bool, Tuple<bool, bool, string?>>(method, startPoint, endPoint, null, directionAtStart, joinIdenticalEndpoint, totherParameters);
                        return true;
                    case CircularArcsCreateMethods.StartDirectionAtStartEnd:
                        result = new Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression?, GmPoint, bool, Tuple<bool, bool, string?>>(method, startPoint, directionAtStart, null, endPoint, joinIdenticalEndpoint, totherParameters);
                        return true;
                    case CircularArcsCreateMethods.StartEndRadius:
                        result = new Tuple<CircularArcsCreateMethods, GmPoint, GmPoint, ValueOrExpression?, GmPoint, bool, Tuple<bool, bool, string?>>(method, startPoint, endPoint, radius, radiusPoint, joinIdenticalEndpoint, totherParameters);
                        return true;
                }
                return true;
            }
            return false;
        }
        #endregion // Methods
    }
}
