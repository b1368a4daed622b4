/*
 * Interactive definition of a ray by two points in the CAD scene, run as one shared instance.
 * StartPoint is the ray origin and EndPoint fixes the direction. DoExecute sends a call with no
 * argument to start(), and sends clicks and command-line text to the phase handlers;
 * ReactOnSelectionChange advances the phases when an existing point is picked. Update copies the
 * focused point or the cursor into the current end and refreshes the preview buffers. Apply
 * resolves both ends to model points, builds a ray of unit direction from origin toward the second
 * point, calls CreateRBO on visible unfrozen surfaces and restarts. Exit calls CreateRBO on every
 * surface.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using OpenTK;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RayCastCommand : CADCommand, IScriptable
    {

        #region Singleton

        private static readonly RayCastCommand _instance;
        /// <summary>
        /// The static constructor builds the single instance, and the private constructor passes
        /// the display name and sets the message that start() posts.
        /// </summary>
        static RayCastCommand()
        {
            _instance = new RayCastCommand();
        }
        private RayCastCommand() : base("_Ray cast")
        {
            _startInformation = "Start casting rays...";
        }
        public static RayCastCommand Instance => _instance;

        #endregion

        /// <summary>
        /// Origin and direction points. Each holds a location and, optionally, the GmPoint it is
        /// bound to; setupDBOData checks that binding when choosing markers.
        /// </summary>
        public PointExpressionsCmdData StartPoint = PointExpressionsCmdData.Zero;
        public PointExpressionsCmdData EndPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// True while the origin is being chosen and false while the direction point is. In this
        /// class only StartSelectingStartPoint and StartSelectingEndPoint change it.
        /// </summary>
        public bool IsSelectingStartPoint = true;

        private CurveDBO _currentCurveDBO = new CurveDBO();
        private PointDBO _currentPointDBO = new PointDBO();

        #region Events

        public static event EventHandler StartPointPlacingWasStarted;
        public static event EventHandler EndPointPlacingWasStarted;
        /// <summary>
        /// RayOriginWasSet and RayDirectionWasSet fire whenever StartPoint or EndPoint receives a
        /// new value, including the zeroing on Escape.
        /// </summary>
        public static event Action RayOriginWasSet;
        public static event Action RayDirectionWasSet;

        #endregion


        #region Commands methods

        /// <summary>
        /// Главный метод. Аргументом являются либо точка и ее данные от OnMouseDown, либо строка из коммандной строки.
        /// В случае отсутсвия аргумента, идет инициализация команды
        /// </summary>
        /// <exception cref="NotImplementedException"></exception>
        protected override void DoExecute(object parameter)
        {
            // A blank argument counts as no argument and reinitializes the command.
            if (parameter == null || string.IsNullOrWhiteSpace(parameter.ToString()))
            {
                start();
            }
            else if (parameter is CcPoint3d)
            {
                // The clicked location is not read. The click confirms the value Update last wrote
                // into the current end.
                processPointFromMouseClick();
            }
            else if (parameter is string text)
            {
                if (tryParseCommandLineText(text, out GmPoint commandLinePoint))
                {
                    processPointFromCmdLine(commandLinePoint);
                }
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Escape discards the direction point and returns to origin selection. When already
        /// selecting the origin, it leaves the command.
        /// </summary>
        public override void Escape()
        {
            if (!IsSelectingStartPoint)
            {
                // ReactOnSelectionChange is suppressed while the origin point is unselected, so
                // that change is not handled as a pick.
                DontReactOnSelectionChange = true;
                StartPoint.GmPoint?.Unselect();
                DontReactOnSelectionChange = false;

                EndPoint.SetAsZero();
                EndPoint.UnlockAll();
                RayDirectionWasSet?.Invoke();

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

            // A focused GmPoint takes priority. Otherwise the cursor position is used when
            // SetOnlyUnfixedCoordinates returns true, and the point is unbound from any GmPoint.
            if (IsSelectingStartPoint)
            {
                GmPoint gmPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                if (gmPoint != null)
                {
                    StartPoint.SetGmPoint(gmPoint);
                    RayOriginWasSet?.Invoke();
                }
                else if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(StartPoint, ActiveState.PointUnderCursor))
                {
                    StartPoint.GmPoint = null;
                    RayOriginWasSet?.Invoke();
                }
            }
            else
            {
                GmPoint gmPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
                if (gmPoint != null)
                {
                    EndPoint.SetGmPoint(gmPoint);
                    RayDirectionWasSet?.Invoke();
                }
                else if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(EndPoint, ActiveState.PointUnderCursor))
                {
                    EndPoint.GmPoint = null;
                    RayDirectionWasSet?.Invoke();
                }

            }
            // A null buffer clears its drawable, so the origin-to-direction line vanishes in the
            // origin phase.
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

        /// <summary>
        /// Apply does not itself return to origin selection; castRay does that only when both ends
        /// resolve. Otherwise the phase stays unchanged while RaiseWasApplied is still raised.
        /// </summary>
        public override void Apply()
        {
            castRay();
            RaiseWasApplied();
        }

        /// <summary>
        /// The first picked point becomes the origin and advances the phase; the second becomes the
        /// direction point and applies immediately. A focus change to anything other than a GmPoint
        /// is ignored.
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
                RayOriginWasSet?.Invoke();
                StartSelectingEndPoint();
            }
            else
            {
                EndPoint.SetGmPoint(gmPoint);
                RayDirectionWasSet?.Invoke();
                Apply();
            }
        }

        /// <summary>
        /// Before leaving, CreateRBO is called on all surfaces, including hidden ones and those on
        /// frozen layers that castRay skips.
        /// </summary>
        public override void Exit()
        {
            foreach (GmSurface gmSurface in DataCenter.Instance.GmSurfaces)
            {
                gmSurface.CreateRBO();
            }

            base.Exit();
        }

        public override void Undo(CommandStamp stamp)
        {
        }

        public override void Redo(CommandStamp stamp)
        {
        }

        public string ToScript(object parameter)
        {
            return null;
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            return false;
        }

        #endregion


        #region Methods

        public void StartSelectingStartPoint()
        {
            IsSelectingStartPoint = true;

            ActiveState.DrawPointUnderCursor = false;
            Scene.ControlMode = SceneControlMode.Place;

            // Clearing focus keeps Update from copying the point just picked into the next end,
            // because Update reads the first focused GmPoint.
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
        /// Resets the points, registers the preview drawables, opens the ray-cast settings and the
        /// point collection, then enters origin selection.
        /// </summary>
        private void start()
        {
            MessageCenter.Instance.InfoMessage(_startInformation);

            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;

            StartPoint.SetAsZero();
            StartPoint.UnlockAll();
            StartPoint.SetAsZero();
            EndPoint.UnlockAll();

            DBOs.Add(_currentCurveDBO);
            DBOs.Add(_currentPointDBO);

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.RayCast);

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
        /// A command-line point overwrites the current end, then advances as a click would.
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
        /// Accepts an existing point's id or an absolute location, with spaces ignored, and rejects
        /// the relative-coordinate marker. A positive id is looked up among the model's points;
        /// otherwise the location is wrapped in a new GmPoint. Returns true only when a point was
        /// produced.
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

        private void castRay()
        {
            base.RaiseUnhighlightAll();

            // Both ends are resolved to GmPoints under the command's Stamp, and nothing further
            // happens unless both succeed.
            bool isStartPointFound = StartPoint.TryFindOrCreateGmPoint(Stamp, true, out GmPoint startDralarenPoint, true);
            bool isEndPointFound = EndPoint.TryFindOrCreateGmPoint(Stamp, true, out GmPoint endDralarenPoint, true);
            if (isStartPointFound && isEndPointFound)
            {
                startDralarenPoint.Unselect();
                endDralarenPoint.Unselect();
                castRay(startDralarenPoint, endDralarenPoint);
                // Resetting both ends to Zero clears the finished ray's input before origin
                // selection resumes.
                StartPoint = PointExpressionsCmdData.Zero;
                EndPoint = PointExpressionsCmdData.Zero;
                base.RaiseUnfocusAll();
                base.RaiseForceToRedraw();
                StartSelectingStartPoint();
            }
        }

        private void castRay(GmPoint startPoint, GmPoint endPoint)
        {
            // The direction is the unit vector from origin toward the second point, so only
            // direction matters. For example, origin (1,0,0) and second point (1,0,5) give
            // direction (0,0,1).
            CcRay ray = new CcRay(startPoint.Location, (endPoint.Location - startPoint.Location).ToUnitVector());

            // Only surfaces that are visible and whose layer is not frozen are rebuilt here.
            foreach (GmSurface gmSurface in DataCenter.Instance.GmSurfaces.Where(s => s.IsVisible && !s.Layer.IsFrozen))
            {
                gmSurface.CreateRBO();
            }
        }

        /// <summary>
        /// The preview is an origin marker in the first phase. In the second it is a line with
        /// indices 0 and 1 plus markers; the origin marker is omitted when StartPoint is bound to a
        /// GmPoint.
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
