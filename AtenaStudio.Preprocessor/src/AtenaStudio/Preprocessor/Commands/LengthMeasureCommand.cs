/*
 * Interactive measurement of the distance between two points in the CAD scene, run as one shared
 * instance whose fields persist between runs. DoExecute sends a call with no argument to start(),
 * and sends mouse clicks and command-line text to the phase handlers. IsSelectingStartPoint
 * decides whether input fills StartPoint or EndPoint. Update copies the focused point or the
 * cursor into the current end, shows the live difference and length, and refreshes two preview
 * buffers. Picking an existing point advances the phases through ReactOnSelectionChange. Apply
 * logs the result and returns to the start phase, so measurements repeat until Escape in the start
 * phase exits.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using OpenTK;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class LengthMeasureCommand : CADCommand
    {

        #region Singleton

        private static readonly LengthMeasureCommand _instance;
        /// <summary>
        /// The static constructor builds the single instance, and the private constructor passes
        /// the display name and sets the message that start() posts.
        /// </summary>
        static LengthMeasureCommand()
        {
            _instance = new LengthMeasureCommand();
        }
        private LengthMeasureCommand() : base("Measure length")
        {
            _startInformation = "Start measuring length...";
        }
        public static LengthMeasureCommand Instance => _instance;

        #endregion

        /// <summary>
        /// Measured ends. Each holds a location and, when bound to an existing model point, that
        /// GmPoint. Apply reports the point by Id, and setupDBOData uses the binding to decide
        /// which markers to draw.
        /// </summary>
        public PointExpressionsCmdData StartPoint = PointExpressionsCmdData.Zero;
        public PointExpressionsCmdData EndPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// Phase flag: true while the first point is being chosen, false while the second is. Every
        /// input handler branches on it, and in this class only StartSelectingStartPoint and
        /// StartSelectingEndPoint change it.
        /// </summary>
        public bool IsSelectingStartPoint = true;

        /// <summary>
        /// Preview drawables registered in DBOs by start(). Each Update refills them from
        /// setupDBOData or clears them.
        /// </summary>
        private CurveDBO _currentCurveDBO = new CurveDBO();
        private PointDBO _currentPointDBO = new PointDBO();

        #region Events

        /// <summary>
        /// Static events let settings panels follow the command. The placing events fire on a phase
        /// change, and the WasSet actions fire whenever a point's value is replaced.
        /// </summary>
        public static event EventHandler StartPointPlacingWasStarted;
        public static event EventHandler EndPointPlacingWasStarted;
        public static event Action StartPointWasSet;
        public static event Action EndPointWasSet;

        #endregion


        #region Commands methods

        /// <summary>
        /// Главный метод. Аргументом являются либо точка и ее данные от OnMouseDown, либо строка из коммандной строки.
        /// В случае отсутсвия аргумента, идет инициализация команды
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        protected override void DoExecute(object parameter)
        {
            // An argument whose ToString is blank counts as no argument, so an empty command-line
            // entry reinitializes the command the same way the initial call does.
            if (parameter == null || string.IsNullOrWhiteSpace(parameter.ToString()))
            {
                start();
            }
            else if (parameter is CcPoint3d)
            {
                // The clicked location is not read. The click only confirms the value Update last
                // wrote into the current end point.
                processPointFromMouseClick();
            }
            else if (parameter is string text)
            {
                // Text that fails to parse, or that names an id with no matching point, is dropped
                // without changing the phase.
                if (tryParseCommandLineText(text, out GmPoint commandLinePoint))
                {
                    processPointFromCmdLine(commandLinePoint);
                }
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Escape steps back one phase. During end-point selection it discards the second point and
        /// restarts at the first; during start-point selection it leaves the command.
        /// </summary>
        public override void Escape()
        {
            if (!IsSelectingStartPoint)
            {
                // ReactOnSelectionChange is suppressed while the bound start point is unselected,
                // so that selection change is not handled as a new pick.
                DontReactOnSelectionChange = true;
                StartPoint.GmPoint?.Unselect();
                DontReactOnSelectionChange = false;

                EndPoint.SetAsZero();
                EndPoint.UnlockAll();
                // Raising EndPointWasSet after zeroing lets listeners display the cleared second
                // point.
                EndPointWasSet?.Invoke();

                StartSelectingStartPoint();
                RaiseWasEscaped();
            }
            else
            {
                Exit();
            }
        }

        public override void Update()
        {
            base.Update();

            // A focused model point takes priority over the raw cursor position. The cursor is
            // used only when nothing is focused and SetOnlyUnfixedCoordinates returns true. The
            // GmPoint link is then dropped, so the end becomes a free location.
            if (IsSelectingStartPoint)
            {
                GmPoint gmPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                if (gmPoint != null)
                {
                    StartPoint.SetGmPoint(gmPoint);
                    StartPointWasSet?.Invoke();
                }
                else if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(StartPoint, ActiveState.PointUnderCursor))
                {
                    StartPoint.GmPoint = null;
                    StartPointWasSet?.Invoke();
                }
            }
            else
            {
                GmPoint gmPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                if (gmPoint != null)
                {
                    EndPoint.SetGmPoint(gmPoint);
                    EndPointWasSet?.Invoke();
                }
                else if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(EndPoint, ActiveState.PointUnderCursor))
                {
                    EndPoint.GmPoint = null;
                    EndPointWasSet?.Invoke();
                }

                // The difference is start minus end. For example, start (0,0,0) and end (3,4,0)
                // give (-3,-4,0) and length 5.
                CcVector3d diff = StartPoint.Location - EndPoint.Location;
                // The project's coordinate format string is spliced into each composite format
                // item, so one setting controls all three components.
                string message = string.Format("Diff vector = ({0:" + ProjectSettings.Instance.ViewCoordinatesFormat + "}, {1:" + ProjectSettings.Instance.ViewCoordinatesFormat + "}, {2:" + ProjectSettings.Instance.ViewCoordinatesFormat + "})", diff.X, diff.Y, diff.Z);
                message += $"\n\nLength = {(StartPoint.Location - EndPoint.Location).Length.ToInvariantString(ProjectSettings.Instance.ViewCoordinatesFormat)} ";
                ActiveState.CursorMessage = new Tuple<MessageType, string>(MessageType.Information, message);
            }
            // setupDBOData leaves a buffer null when it has nothing for it. A null buffer clears
            // its drawable, so the line from the end-point phase disappears once the start phase
            // resumes.
            setupDBOData(out CurveBOData curveBOData, out PointBOData pointBOData);
            if (curveBOData != null)
                _currentCurveDBO.UpdateBuffers(curveBOData);
            else
                _currentCurveDBO.Clear();

            if (pointBOData != null)
                _currentPointDBO.UpdateBuffers(pointBOData);
            else
                _currentPointDBO.Clear();
        }

        public override void Apply()
        {
            if (StartPoint != null && EndPoint != null)
            {
                // Each end is labelled with its model Id when bound to a GmPoint; otherwise it is
                // labelled only with its coordinates.
                string s1 = StartPoint.GmPoint != null ? $"Id={StartPoint.GmPoint.Id} ({StartPoint.Location.X}, {StartPoint.Location.Y}, {StartPoint.Location.Z})" : $"({StartPoint.Location.X}, {StartPoint.Location.Y}, {StartPoint.Location.Z})";
                string s2 = EndPoint.GmPoint != null ? $"Id={EndPoint.GmPoint.Id} ({EndPoint.Location.X}, {EndPoint.Location.Y}, {EndPoint.Location.Z})" : $"({EndPoint.Location.X}, {EndPoint.Location.Y}, {EndPoint.Location.Z})";
                // The logged result uses ViewValuesFormat, while the live cursor message uses
                // ViewCoordinatesFormat, so the two can be formatted differently.
                string resultLength = (StartPoint.Location - EndPoint.Location).Length.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat);
                CcVector3d diff = StartPoint.Location - EndPoint.Location;
                string resultVector = $"({diff.X.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)}, {diff.Y.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)}, {diff.Z.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)})";

                MessageCenter.Instance.InfoMessage($"Length is {resultLength} and diff vector is ({resultVector}) between points {s1} and {s2}.");
            }

            // After reporting, the selection is cleared and the command returns to start-point
            // selection instead of exiting, so another measurement can follow at once.
            base.RaiseUnselectAll();
            RaiseWasApplied();

            StartSelectingStartPoint();
        }

        /// <summary>
        /// Picking an existing point advances the phases. The first pick binds StartPoint and moves
        /// to end selection; the second binds EndPoint and applies immediately. A focus change to
        /// anything other than a GmPoint is ignored.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            if (DontReactOnSelectionChange)
                return;

            if (!(SelectionManager.Instance.LastFocusedEntity is GmPoint gmPoint))
                return;

            if (IsSelectingStartPoint)
            {
                StartPoint.SetGmPoint(gmPoint);
                StartPointWasSet?.Invoke();
                StartSelectingEndPoint();
            }
            else
            {
                EndPoint.SetGmPoint(gmPoint);
                EndPointWasSet?.Invoke();
                Apply();
            }
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Undo(CommandStamp stamp)
        {
        }

        public override void Redo(CommandStamp stamp)
        {
        }

        #endregion


        #region Methods

        public void StartSelectingStartPoint()
        {
            IsSelectingStartPoint = true;

            // Cursor drawing is switched off and the scene goes to placing (clicks pick the point,
            // as in line creation) on every phase change, so both phases start from the same view
            // state.
            ActiveState.DrawPointUnderCursor = false;
            Scene.ControlMode = SceneControlMode.Place;

            // Clearing focus matters because Update copies the first focused GmPoint into the
            // current end. If the point just picked stayed focused, it would also be taken for the
            // next end.
            base.RaiseUnfocusAll();
            base.RaiseForceToRedraw();
            StartPointPlacingWasStarted?.Invoke(this, null);
        }

        public void StartSelectingEndPoint()
        {
            IsSelectingStartPoint = false;

            ActiveState.DrawPointUnderCursor = false;
            Scene.ControlMode = SceneControlMode.Place;

            base.RaiseUnfocusAll();
            base.RaiseForceToRedraw();
            EndPointPlacingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// Initialization for a call with no argument. It resets the points, locks selection to one
        /// entity type, registers the preview drawables, opens the length-measure settings and
        /// point collection, then enters start-point selection.
        /// </summary>
        private void start()
        {
            MessageCenter.Instance.InfoMessage(_startInformation);

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;

            //чтобы при выделение вершин последние не натралкивались на ребра и на поверхности
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);

            StartPoint.SetAsZero();
            StartPoint.UnlockAll();
            StartPoint.SetAsZero();
            EndPoint.UnlockAll();

            DBOs.Add(_currentCurveDBO);
            DBOs.Add(_currentPointDBO);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.LengthMeasure);

            PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmPoint);

            StartSelectingStartPoint();
        }

        private void processPointFromMouseClick()
        {
            if (IsSelectingStartPoint)
            {
                StartSelectingEndPoint();
            }
            else
            {
                Apply();
            }
            RaiseForceToRedraw();
        }

        /// <summary>
        /// A command-line point overwrites the current end, including coordinates Update filled in,
        /// then advances exactly as a click would.
        /// </summary>
        private void processPointFromCmdLine(GmPoint point)
        {
            if (IsSelectingStartPoint)
            {
                StartPoint.SetGmPoint(point);
                StartSelectingEndPoint();
            }
            else
            {
                EndPoint.SetGmPoint(point);
                Apply();
            }
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Accepts either the id of an existing point or an absolute location, with spaces ignored.
        /// Input beginning with the relative-coordinate marker is rejected. A positive id is looked
        /// up among the model's points, and any other successful parse is wrapped in a new GmPoint
        /// at the location. Returns true only when a point was produced.
        /// </summary>
        private bool tryParseCommandLineText(string text, out GmPoint point)
        {
            text = text.Replace(" ", "");             //удаляем все пробелы
            point = null;
            if (!text.StartsWith(ParserHelper.StartForRelativeCoordinatesEntering.ToString()) &&
                ParserHelper.TryParseIdOrLocation(text, out int id, out CcPoint3d location))
            {
                if (id > 0)
                {
                    FindHelper.TryFindEntity(id, DataCenter.Instance.GmPoints, out point, MessageDisplayType.MLCenter);
                }
                else
                {
                    point = new GmPoint(location);
                }
            }
            return (point != null);
        }

        /// <summary>
        /// Builds the preview geometry. In the start phase it is a single marker at StartPoint. In
        /// the end phase it is a line whose indices 0 and 1 join the two vertices, plus markers;
        /// the start marker is left out when StartPoint is bound to a GmPoint.
        /// </summary>
        private void setupDBOData(out CurveBOData curveBOData, out PointBOData pointBOData)
        {
            curveBOData = null;
            pointBOData = null;
            if (IsSelectingStartPoint)
            {
                pointBOData = new PointBOData();
                pointBOData.PointsVertices = new[] { StartPoint.Location.ToVector3() };
            }
            else
            {
                curveBOData = new CurveBOData();
                curveBOData.LinesVertices = new[] { StartPoint.Location.ToVector3(), EndPoint.Location.ToVector3() };
                curveBOData.LinesIndices = new[] { 0, 1 };

                pointBOData = new PointBOData();
                if (StartPoint.GmPoint == null)
                    pointBOData.PointsVertices = new[] { StartPoint.Location.ToVector3(), EndPoint.Location.ToVector3() };
                else
                    pointBOData.PointsVertices = new[] { EndPoint.Location.ToVector3() };
            }
        }

        #endregion

    }
}
