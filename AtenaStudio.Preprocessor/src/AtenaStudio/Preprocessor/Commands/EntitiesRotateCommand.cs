/*
 * Runs an interactive and scriptable rotate command. The user selects geometry, then locates up to
 * three points that, together with an angle or radius, define a circular arc, and the selection is
 * rotated along that arc; it can also be copied, collapsed or revolved into higher-dimension
 * entities. A single static instance keeps the current step in _rotationPhase, and mouse clicks,
 * command-line points, Enter, Escape and Ctrl move it through SelectingGeometry,
 * LocatingFirstPoint, LocatingSecondPoint and LocatingThirdPoint. While the third point is being
 * located, Update rotates the selected objects and loads their display data into four per-type
 * buffers, and setupTemporaryDBOData draws the helper points, arc and labels. Apply and
 * processScript both go through rotateSelectedGeometry, which builds the arc with getRotationArc,
 * transforms through CmdHelperFunctions and records a script line from ToScript; TryParseScript
 * reads such lines back into the tuple that DoExecute hands to processScript.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Graphics;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Singleton command reached through Instance; all interaction state lives in instance fields
    /// and is reset in startInteraction, while the locating, set and selected events are static and
    /// raised by that one instance.
    /// </summary>
    public sealed class EntitiesRotateCommand : CADCommand, IScriptable, ISelectGeometryCommand
    {
        /// <summary>
        /// When true, Apply passes CopiesCount as the copy count and Update previews CopiesCount
        /// steps; when false, Apply passes 0, which rotateSelectedGeometry turns into a no-copy
        /// transform, and the preview draws a single step.
        /// </summary>
        public bool CanCopy;
        /// <summary>
        /// Backing field of CanRevolve; change it through the property so reactOnCanRevolveChanged
        /// updates curve freezing and the select predicate.
        /// </summary>
        bool _canRevolve;
        /// <summary>
        /// Current step of the interaction; every handler branches on it, and only the Start*
        /// methods assign it.
        /// </summary>
        EntitiesRotatePhases _rotationPhase;
        /// <summary>
        /// Chooses how getRotationArc builds the arc and how many located points
        /// setupTemporaryDBOData draws in the third phase.
        /// </summary>
        EntitiesRotateMethods _method;

        /// <summary>
        /// Prompt texts shown by the Start* methods; being readonly fields, they are built once
        /// when the singleton is constructed.
        /// </summary>
        readonly string _selectGeometryPrompt = $"{AtenaStudio.Localization.Commands.SelectGeometryToRotate} {RegularMessages.EnterToConfirmSelectionEscapeToCancel}";
        readonly string _locateFirstPointPrompt = $"{String.Format(RegularMessages.PointCoordsOrRelativeOrId, "First point")} {RegularMessages.CtrlToSelectMore}";
        readonly string _locateSecondPointPrompt = $"{String.Format(RegularMessages.PointCoordsOrRelativeOrId, "Second point")} {RegularMessages.CtrlToSelectMore}";
        readonly string _locateThirdPointPrompt = $"{String.Format(RegularMessages.PointCoordsOrRelativeOrId, "Third point")} {RegularMessages.CtrlToSelectMore}";

        /// <summary>
        /// The three input points in the order the user locates them; their meaning depends on
        /// Method, e.g. center, start and angle point for CenterStartAngle, or axis start and end
        /// for AxisStartAxisEndAngle, where getRotationArc ignores ThirdPoint although Update still
        /// moves it with the cursor.
        /// </summary>
        public PointExpressionsCmdData FirstPoint = PointExpressionsCmdData.Zero;
        public PointExpressionsCmdData SecondPoint = PointExpressionsCmdData.Zero;
        public PointExpressionsCmdData ThirdPoint = PointExpressionsCmdData.Zero;
        /// <summary>
        /// Angle in degrees for the angle methods, radius for StartEndRadius, 90 by default; while
        /// not locked, getRotationArc overwrites its value from the cursor geometry during the
        /// preview.
        /// </summary>
        public ValueOrExpressionCmdData AngleOrRadius = new ValueOrExpressionCmdData(new ValueOrExpression(90, null));
        /// <summary>
        /// Revolve options forwarded into RotationParameters; startInteraction forces
        /// CanCreateSolidsAfterRevolve to false in 2D and axisymmetric spaces.
        /// </summary>
        public bool KeepParametric = true;
        public bool CanCreateSurfacesAfterRevolve = true;
        public bool CanCreateSolidsAfterRevolve = true;
        /// <summary>
        /// Last location confirmed by a click; CmdHelperFunctions.ReactOnSelectionChange receives
        /// it by ref, and startInteraction resets it to zero.
        /// </summary>
        CcPoint3d _previousPoint = CcPoint3d.Zero;

        //---
        static readonly EntitiesRotateCommand _instance;

        /// <summary>
        /// Locating events are raised at the end of the matching Start* method; the WasSet events
        /// fire whenever a point changes or is reset, and the WasSelected events are handed to
        /// CmdHelperFunctions.ReactOnSelectionChange.
        /// </summary>
        public static event EventHandler FirstPointLocatingWasStarted;
        public static event EventHandler SecondPointLocatingWasStarted;
        public static event EventHandler ThirdPointLocatingWasStarted;
        public static event Action FirstPointWasSet;
        public static event Action SecondPointWasSet;
        public static event Action ThirdPointWasSet;
        public static event Action FirstPointWasSelected;
        public static event Action SecondPointWasSelected;
        public static event Action ThirdPointWasSelected;
        /// <summary>
        /// Options that ToScript writes only when they differ from the parser defaults:
        /// RespectLayers only when false, CopiesCount only when positive (above one when
        /// revolving), AssignItems only when not All.
        /// </summary>
        public bool RespectLayers = true;
        public bool CanCollapse = true;
        public int CopiesCount = 1;
        public AssignItemsEnum AssignItems = AssignItemsEnum.All;
        /// <summary>
        /// Phase left when Ctrl was pressed, so OnKeyUp can return to it; None means no Ctrl detour
        /// is active.
        /// </summary>
        EntitiesRotatePhases _savedRotationPhase;
        /// <summary>
        /// Running totals filled by TransformSelectedGeometry through ref; they add up over every
        /// Apply in one session, are reset in startInteraction and are reported by Exit.
        /// </summary>
        int _duplicatedCount;
        int _collapsedCount;
        int _rotatedCount;

        //--
        Dictionary<GmObjectType, DBO> _currentDBOMap = new Dictionary<GmObjectType, DBO>();
        /// <summary>
        /// Helper-graphics buffers for the located points, the arc and its guide lines; filled by
        /// setupTemporaryDBOData and registered as TempDBOs in startInteraction.
        /// </summary>
        PointDBO _tempPointDBO = new PointDBO();
        CurveDBO _tempCurveDBO = new CurveDBO();

        /// <summary>
        /// Creates the single instance returned by Instance.
        /// </summary>
        static EntitiesRotateCommand()
        {
            _instance = new EntitiesRotateCommand();
        }

        //---
        private EntitiesRotateCommand() : base(AtenaStudio.Localization.Commands.EntitiesRotateUndoRedo)
        {
            // The start format takes the key hint text; the end format takes the rotated,
            // duplicated and collapsed counts (see Exit).
            _startInformation = AtenaStudio.Localization.Commands.EntitiesRotateStartInformationFmt;
            _endInformation = AtenaStudio.Localization.Commands.EntitiesRotateEndInformationFmt;
        }

        //--- 
        public static EntitiesRotateCommand Instance
        {
            get { return _instance; }
        }

        //--- 
        public EntitiesRotateMethods Method
        {
            get
            {
                return _method;
            }
            set
            {
                if (_method != value)
                {
                    _method = value;
                }
            }
        }

        #region EXECUTE
        /// <summary>
        /// Dispatches on the parameter's runtime type: null starts the interaction, a CcPoint3d is
        /// a click whose location Update has already tracked, a string is command-line input, and
        /// the eight-item tuple produced by TryParseScript runs a script; any other type throws.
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
            else if (parameter is Tuple<EntitiesRotateMethods, EntitiesGroup, GmPoint, GmPoint, GmPoint, ValueOrExpression,
                int, Tuple<bool, bool, bool, bool, bool, bool, AssignItemsEnum>>)
            {
                processScript(parameter);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        #endregion
        #region UNDO/REDO
        /// <summary>
        /// Restores the stamped changes into the data collections and then forces a redraw so the
        /// view matches them.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }
        #endregion
        #region ESCAPE
        /// <summary>
        /// Steps back one phase: from the third point to the second, from the second to the first,
        /// each time resetting the points located at or after the phase it returns to; from the
        /// first point back to geometry selection with everything unselected. From the selection
        /// phase, or whenever nothing is selected, the command exits.
        /// </summary>
        public override void Escape()
        {
            if (DataCenter.Instance.SelectedGmObjectsCount == 0)
            {
                Exit();
                return;
            }

            if (_rotationPhase == EntitiesRotatePhases.LocatingThirdPoint)
            {
                cleanDBOsAndTempDBOs();
                setDefaultThirdPoint();
                setDefaultSecondPoint();
                StartLocatingSecondPoint();
                RaiseWasEscaped();
            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingSecondPoint)
            {
                cleanDBOsAndTempDBOs();
                setDefaultThirdPoint();
                setDefaultSecondPoint();
                setDefaultFirstPoint();
                StartLocatingFirstPoint();
                RaiseWasEscaped();
            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingFirstPoint)
            {
                cleanDBOsAndTempDBOs();
                setDefaultFirstPoint();
                setDefaultSecondPoint();
                setDefaultThirdPoint();
                // The unselect is wrapped so that ReactOnSelectionChange and Update ignore it; the
                // selection change is then announced once explicitly.
                DontReactOnSelectionChange = true;
                RaiseUnselectAll(null);
                DontReactOnSelectionChange = false;
                RaiseGeometrySelectionWasChanged();
                StartSelectingGeometry();
                RaiseWasEscaped();
            }
            else if (_rotationPhase == EntitiesRotatePhases.SelectingGeometry)
            {
                Exit();
            }


        }
        #endregion
        #region KEY HANDLERS
        /// <summary>
        /// Holding Ctrl switches to geometry selection so more entities can be added mid-way; the
        /// phase left is saved only on the first key-down, because repeated key-down events find
        /// the phase already at SelectingGeometry and skip the save.
        /// </summary>
        public override void OnKeyDown(Key key)
        {
            if (MainWindow.ControlDown)
            {
                if (_rotationPhase != EntitiesRotatePhases.SelectingGeometry)
                {
                    _savedRotationPhase = _rotationPhase;
                    cleanDBOsAndTempDBOs();
                    StartSelectingGeometry();
                }
            }

            base.OnKeyDown(key);
        }
        /// <summary>
        /// On Ctrl release, the preview buffers are cleared and the saved point phase is restarted
        /// if it differs from the current one; the saved phase is forgotten whether or not it was
        /// used.
        /// </summary>
        public override void OnKeyUp(Key key)
        {
            if (!MainWindow.ControlDown)
            {
                if (_savedRotationPhase != EntitiesRotatePhases.None && _rotationPhase != _savedRotationPhase)
                {
                    cleanDBOsAndTempDBOs();

                    switch (_savedRotationPhase)
                    {
                        case EntitiesRotatePhases.None:
                        case EntitiesRotatePhases.SelectingGeometry:
                            break;
                        case EntitiesRotatePhases.LocatingFirstPoint:
                            StartLocatingFirstPoint();
                            break;
                        case EntitiesRotatePhases.LocatingSecondPoint:
                            StartLocatingSecondPoint();
                            break;
                        case EntitiesRotatePhases.LocatingThirdPoint:
                            StartLocatingThirdPoint();
                            break;
                    }
                }
                _savedRotationPhase = EntitiesRotatePhases.None;
            }

            base.OnKeyUp(key);
        }
        #endregion

        //---
        private void clearDBOMap()
        {
            (_currentDBOMap[GmObjectType.Point] as PointDBO).Clear();
            (_currentDBOMap[GmObjectType.Curve] as CurveDBO).Clear();
            (_currentDBOMap[GmObjectType.Surface] as SurfaceDBO).Clear();
            (_currentDBOMap[GmObjectType.Solid] as SolidDBO).Clear();
        }
        ///--
        public override void Update()
        {
            // Skipped while a coordinate is being picked or selection changes are suppressed, so
            // those changes neither move the points nor rebuild the preview.
            if (IsSelectingCoordinates || DontReactOnSelectionChange)
                return;

            // First focused point, or null when the cursor is over no point;
            // UpdatePointAfterMouseMove gets it together with the point to move and that point's
            // WasSet event.
            GmPoint focusedPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();
            if (_rotationPhase == EntitiesRotatePhases.LocatingFirstPoint)
            {
                CmdHelperFunctions.UpdatePointAfterMouseMove(this, focusedPoint, FirstPoint, FirstPointWasSet);
                // Only the helper graphics show in the first two phases, so the per-type preview
                // buffers are emptied; clearDBOMap requires all four map keys, which
                // initializeDBOsIfNeeded adds.
                clearDBOMap();
            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingSecondPoint)
            {
                CmdHelperFunctions.UpdatePointAfterMouseMove(this, focusedPoint, SecondPoint, SecondPointWasSet);
                clearDBOMap();
            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingThirdPoint)
            {
                CmdHelperFunctions.UpdatePointAfterMouseMove(this, focusedPoint, ThirdPoint, ThirdPointWasSet);
                // The preview uses the command's own angle or radius and its lock state, so an
                // unlocked value is recomputed from the cursor here; when no arc can be built, for
                // example at a zero angle, the preview buffers are cleared instead.
                if (getRotationArc(_method, FirstPoint.Location, SecondPoint.Location, ThirdPoint.Location,
                    AngleOrRadius.ValueOrExpression, AngleOrRadius.IsLocked, out CcCircularArc arc))
                {
                    // Built with true as the second argument and AssignItemsEnum.None, whereas
                    // rotateSelectedGeometry passes false and the user's assign items.
                    RotationParameters parameters = new RotationParameters(Stamp, true, arc, CanRevolve, KeepParametric, CanCreateSurfacesAfterRevolve,
                                                                           CanCreateSolidsAfterRevolve, AssignItemsEnum.None);

                    // Fast mode covers the whole preview loop; DisableFastMode follows after the
                    // last copy.
                    CcGlobals.EnableFastMode(CcFastMode.All);

                    CcPoint3d arcEnd = arc.PointAtEnd;
                    CcPoint3d arcStart = arc.PointAtStart;
                    CcPoint3d arcMid = arc.MidPoint;
                    CcPoint3d arcCenter = arc.Center;
                    // Only the highest-level geometry of the selection is rotated, chosen from the
                    // selected points, curves, surfaces, solids and both interface kinds.
                    EntitiesGroup selectedEntities = TopologyExplorer.GetOnlyTheHighestGeometry(DataCenter.Instance.SelectedGmPoints,
                        DataCenter.Instance.SelectedGmCurves, DataCenter.Instance.SelectedGmSurfaces, DataCenter.Instance.SelectedGmSolids,
                        DataCenter.Instance.SelectedGmInterfaces2d, DataCenter.Instance.SelectedGmInterfaces3d);

                    List<PointBOData> pointsDboData = new List<PointBOData>();
                    List<CurveBOData> curvesDboData = new List<CurveBOData>();
                    List<SurfaceBOData> surfacesDboData = new List<SurfaceBOData>();
                    List<SolidBOData> solidsDboData = new List<SolidBOData>();

                    // The four lists gather display data across all passes, and the buffers are
                    // reloaded after each pass with the growing lists, so after the loop they hold
                    // every step. For example, CopiesCount 3 with copying on gives three passes,
                    // while copying off gives one.
                    int copies = CanCopy ? CopiesCount : 1;
                    CcPoint3d tempEnd = arcEnd;
                    CcPoint3d tempMid = arcMid;
                    for (int i = 0; i < copies; i++)
                    {
                        // From the second pass on, tempEnd and tempMid go through Rotate with the
                        // arc's start, end and center, and the arc from the fixed start through
                        // them replaces parameters.Arc.
                        if (i > 0)
                        {
                            //Calc new arc:
                            tempEnd.Rotate(arcStart, arcEnd, arcCenter);
                            tempMid.Rotate(arcStart, arcEnd, arcCenter);
                            arc = new CcCircularArc(arcStart, tempMid, tempEnd);
                            parameters.Arc = arc;
                        }

                        //Apply:
                        foreach (GmObject gmObject in selectedEntities.AllGeometry)
                        {
                            // Each pass rotates the same selected objects with the arc currently
                            // held in parameters; their display data is read right after.
                            gmObject.Rotate(parameters);
                        }

                        //Fill arrays:
                        if (selectedEntities.Points.Count > 0)
                        {
                            // Objects with a dynamic mesh that is not in space are skipped, while
                            // null meshes pass. When revolving, a point also contributes its curve
                            // and surface data, regardless of the create-surfaces option.
                            IEnumerable<GmPoint> points = selectedEntities.Points.Where(
                                p =>
                                (p.DynamicMesh == null || GmObjectConstants.IsMeshInSpace(p.DynamicMesh)) &&
                                (p.CurveDynamicMesh == null || GmObjectConstants.IsMeshInSpace(p.CurveDynamicMesh)) &&
                                (p.SurfaceDynamicMesh == null || GmObjectConstants.IsMeshInSpace(p.SurfaceDynamicMesh))
                            );
                            pointsDboData.AddRange(points.Select(p => p.DBOData).Where(dbo => dbo != null));

                            if (CanRevolve)
                            {
                                curvesDboData.AddRange(points.Select(p => p.CurveDBOData).Where(dbo => dbo != null));
                                surfacesDboData.AddRange(points.Select(p => p.SurfaceDBOData).Where(dbo => dbo != null));
                            }
                        }
                        if (selectedEntities.Curves.Count > 0)
                        {
                            IEnumerable<GmCurve> curves = selectedEntities.Curves.Where(
                                c =>
                                (c.DynamicMesh == null || GmObjectConstants.IsMeshInSpace(c.DynamicMesh)) &&
                                (c.SurfaceDynamicMesh == null || GmObjectConstants.IsMeshInSpace(c.SurfaceDynamicMesh))
                            );
                            curvesDboData.AddRange(curves.Select(c => c.DBOData).Where(dbo => dbo != null));

                            // Surface data from curves, and solid data from surfaces, are added
                            // only when revolving with the matching create option on.
                            if (CanRevolve && CanCreateSurfacesAfterRevolve)
                            {
                                surfacesDboData.AddRange(curves.Select(c => c.SurfaceDBOData).Where(s => s != null));
                            }
                        }
                        if (selectedEntities.Surfaces.Count > 0)
                        {
                            IEnumerable<GmSurface> surfaces = selectedEntities.Surfaces.Where(
                                s =>
                                (s.DynamicMesh == null || GmObjectConstants.IsMeshInSpace(s.DynamicMesh)) &&
                                (s.SolidDynamicMesh == null || GmObjectConstants.IsMeshInSpace(s.SolidDynamicMesh))
                            );
                            surfacesDboData.AddRange(surfaces.Select(s => s.DBOData).Where(dbo => dbo != null));

                            if (CanRevolve && CanCreateSolidsAfterRevolve)
                            {
                                solidsDboData.AddRange(surfaces.Select(s => s.SolidDBOData).Where(ss => ss != null));
                            }
                        }
                        // Solids and interfaces are filtered on their single mesh; 2D interfaces
                        // go to the surface list and 3D interfaces to the solid list.
                        if (selectedEntities.Solids.Count > 0)
                        {
                            solidsDboData.AddRange(selectedEntities.Solids.Where(s => GmObjectConstants.IsMeshInSpace(s.DynamicMesh)).Select(ss => ss.DBOData).Where(dbo => dbo != null));
                        }
                        if (selectedEntities.Interfaces2d.Count > 0)
                        {
                            surfacesDboData.AddRange(selectedEntities.Interfaces2d.Where(i2d => GmObjectConstants.IsMeshInSpace(i2d.DynamicMesh)).Select(f => f.DBOData).Where(dbo => dbo != null));
                        }
                        if (selectedEntities.Interfaces3d.Count > 0)
                        {
                            solidsDboData.AddRange(selectedEntities.Interfaces3d.Where(i3d => GmObjectConstants.IsMeshInSpace(i3d.DynamicMesh)).Select(f => f.DBOData).Where(dbo => dbo != null));
                        }

                        //Load buffers:
                        (_currentDBOMap[GmObjectType.Point] as PointDBO).UpdateBuffers(pointsDboData);
                        (_currentDBOMap[GmObjectType.Curve] as CurveDBO).UpdateBuffers(curvesDboData);
                        (_currentDBOMap[GmObjectType.Surface] as SurfaceDBO).UpdateBuffers(surfacesDboData);
                        (_currentDBOMap[GmObjectType.Solid] as SolidDBO).UpdateBuffers(solidsDboData);
                    }

                    CcGlobals.DisableFastMode();
                }
                else
                {
                    clearDBOMap();
                }
            }

            // Runs in every phase; in the selection phase both helper buffers get null data.
            // Listeners are notified afterwards.
            setupTemporaryDBOData();
            RaiseWasUpdated();
        }
        //---
        /// <summary>
        /// The point whose pick toggle was pressed last (FirstPoint, SecondPoint or ThirdPoint).
        /// </summary>
        public PointExpressionsCmdData PickedPoint;

        /// <summary>
        /// A point clicked while a pick toggle is pressed becomes the point of that toggle, in any
        /// point phase; otherwise it becomes the point of the phase.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // Selections made by the command itself are ignored through
            // DontReactOnSelectionChange.
            if (DontReactOnSelectionChange)
                return;

            if (_rotationPhase == EntitiesRotatePhases.LocatingFirstPoint ||
                _rotationPhase == EntitiesRotatePhases.LocatingSecondPoint ||
                _rotationPhase == EntitiesRotatePhases.LocatingThirdPoint)
            {
                // Only a focused GmPoint counts; focusing any other entity during a point phase is
                // ignored.
                GmPoint p = SelectionManager.Instance.LastFocusedEntity as GmPoint;
                if (p == null)
                    return;

                // With a pick toggle active, PickedPoint chooses the receiving point whatever the
                // phase; the helper then assigns the point, raises the events and may advance
                // through switchToNextPhase.
                if (IsSelectingCoordinates ? PickedPoint == FirstPoint : _rotationPhase == EntitiesRotatePhases.LocatingFirstPoint)
                {
                    CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint, p, FirstPoint, FirstPointWasSet,
                                                              switchToNextPhase, FirstPointWasSelected);
                }
                else if (IsSelectingCoordinates ? PickedPoint == SecondPoint : _rotationPhase == EntitiesRotatePhases.LocatingSecondPoint)
                {
                    CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint, p, SecondPoint, SecondPointWasSet,
                                                              switchToNextPhase, SecondPointWasSelected);
                }
                else if (IsSelectingCoordinates ? PickedPoint == ThirdPoint : _rotationPhase == EntitiesRotatePhases.LocatingThirdPoint)
                {
                    CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint, p, ThirdPoint, ThirdPointWasSet,
                                                              switchToNextPhase, ThirdPointWasSelected);
                }
            }
            else if (_rotationPhase == EntitiesRotatePhases.SelectingGeometry)
            {
                // In the selection phase, a selection moves on to the first point only when the
                // project setting allows it, Ctrl is not held (Ctrl means adding more) and at
                // least one object is selected.
                if (ProjectSettings.Instance.AutoSwitchToNextPhaseWhenGeometryIsSelected)
                    if (!MainWindow.ControlDown)
                        if (DataCenter.Instance.SelectedGmObjectsCount > 0)
                            switchToNextPhase();

                this.RaiseGeometrySelectionWasChanged();
            }
        }

        //--- 
        public override void Apply()
        {
            //Enter
            if (Settings.ActiveState.EnterWasPressed)
                if (switchToNextPhase(false))
                    return;

            // Enter in an earlier phase only advances, because switchToNextPhase(false) returns
            // true; in the third phase it returns false and the apply continues. A fresh stamp
            // groups this apply's changes for undo, typed coordinates are found or created as
            // GmPoints under it, and a failure leaves the command in its phase.
            NewStamp();

            //Find point object:
            if (!FirstPoint.TryFindOrCreateGmPoint(Stamp, true, out GmPoint firstPoint))
                return;

            GmPoint secondPoint = null;
            if (SecondPoint != null)
                if (!SecondPoint.TryFindOrCreateGmPoint(Stamp, true, out secondPoint))
                    return;

            // ThirdPoint is resolved even for AxisStartAxisEndAngle, where getRotationArc does not
            // use it.
            GmPoint thirdPoint = null;
            if (ThirdPoint != null)
                if (!ThirdPoint.TryFindOrCreateGmPoint(Stamp, true, out thirdPoint))
                    return;

            bool done;
            // 0 means rotate in place, because rotateSelectedGeometry passes copiesCount > 0 as
            // the copy flag.
            int copies = CanCopy ? CopiesCount : 0;
            using (new WaitCursor())
            {
                // Cursor interaction is switched off for the transform under a wait cursor, then
                // restored to its earlier value.
                var cursorInteracting = ActiveState.CursorInteracting;
                ActiveState.CursorInteracting = false;
                done = rotateSelectedGeometry(_method, firstPoint, secondPoint, thirdPoint, AngleOrRadius.ValueOrExpression, copies, CanCollapse,
                                              CanRevolve, KeepParametric, CanCreateSurfacesAfterRevolve, CanCreateSolidsAfterRevolve,
                                              RespectLayers, Stamp, AssignItems);
                ActiveState.CursorInteracting = cursorInteracting;
            }

            // A false result still continues when any counter is above zero; the counters add up
            // over the session, so earlier applies count too.
            if (!done)
                if (_rotatedCount == 0 && _duplicatedCount == 0 && _collapsedCount == 0)
                    return;

            // After a transform the command is reset for the next rotation: buffers cleared, undo
            // entry sent, selection, focus and highlights dropped, points reset, the saved
            // highest-geometry selection released, the project marked for saving, and the phase
            // returned to geometry selection.
            cleanDBOsAndTempDBOs();
            SendUndoSaved(this);
            RaiseUnselectAll();
            RaiseUnfocusAll();
            RaiseUnhighlightAll();
            RaiseForceToRedraw();
            RaiseWasApplied();

            setDefaultSecondPoint();
            setDefaultThirdPoint();
            setDefaultFirstPoint();

            DataCenter.Instance.ReleaseSavedSelectedOnlyTheHighestGeometry();
            PreProject.Instance.NeedToSave = true;

            StartSelectingGeometry();
        }

        //--- 
        public override void Exit()
        {
            //Report:
            if (!Settings.ActiveState.Scripting)
                MessageCenter.Instance.EndEventMessageWithoutTime(String.Format(_endInformation, _rotatedCount, _duplicatedCount, _collapsedCount));

            // Counts are reported unless a script is running. The selection type is saved here
            // only when leaving from the selection phase, because point phases save it on entry.
            if (_rotationPhase == EntitiesRotatePhases.SelectingGeometry)
                this.SaveSelectionType();

            // Removes the freezing and tooltips that reactOnCanRevolveChanged puts on
            // non-revolvable curves, so they do not outlive the command.
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                curve.IsFrozen = false;
                curve.ToolTip = null;
            }
            DataCenter.Instance.ReleaseSavedSelectedOnlyTheHighestGeometry();

            base.Exit();
        }

        #region COMMAND LINE
        protected override void processCommandLine(string text)
        {
            // Unparsable text is ignored, as is any text outside the point phases; a parsed point
            // fills the point of the current phase, raises its WasSet event and advances, and the
            // third point applies at once.
            if (!CommandLineHelper.TryParse(text, out GmPoint gmPoint))
                return;

            if (_rotationPhase != EntitiesRotatePhases.LocatingFirstPoint &&
                _rotationPhase != EntitiesRotatePhases.LocatingSecondPoint &&
                _rotationPhase != EntitiesRotatePhases.LocatingThirdPoint)
                return;

            if (_rotationPhase == EntitiesRotatePhases.LocatingFirstPoint)
            {
                FirstPoint.SetGmPoint(gmPoint);
                FirstPointWasSet?.Invoke();
                StartLocatingSecondPoint();
            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingSecondPoint)
            {
                SecondPoint.SetGmPoint(gmPoint);
                SecondPointWasSet?.Invoke();
                StartLocatingThirdPoint();
            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingThirdPoint)
            {
                ThirdPoint.SetGmPoint(gmPoint);
                ThirdPointWasSet?.Invoke();
                Apply();
            }
        }
        #endregion
        #region MOUSE CLICK
        protected override void processMouseClick()
        {
            if (_rotationPhase != EntitiesRotatePhases.LocatingFirstPoint &&
                _rotationPhase != EntitiesRotatePhases.LocatingSecondPoint &&
                _rotationPhase != EntitiesRotatePhases.LocatingThirdPoint)
                return;

            // The clicked location already sits in the phase's point through Update, so a click
            // only records it in _previousPoint and advances; the third click applies.
            if (_rotationPhase == EntitiesRotatePhases.LocatingFirstPoint)
            {
                _previousPoint = FirstPoint.Location;
                StartLocatingSecondPoint();
            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingSecondPoint)
            {
                _previousPoint = SecondPoint.Location;
                StartLocatingThirdPoint();
            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingThirdPoint)
            {
                _previousPoint = ThirdPoint.Location;
                Apply();
            }
        }
        #endregion
        #region START INTERACTION
        protected override void startInteraction()
        {
            base.startInteraction();
            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            //Report:
            MessageCenter.Instance.StartEventMessageWithoutTime(String.Format(_startInformation, $"{AtenaStudio.Localization.Commands.EnterToConfirm}, {AtenaStudio.Localization.Commands.EscapeToLeave}"));

            // Counters, the previous point and all three points start fresh for each session.
            _duplicatedCount = 0;
            _collapsedCount = 0;
            _rotatedCount = 0;
            _previousPoint = CcPoint3d.Zero;

            setDefaultFirstPoint();
            setDefaultSecondPoint();
            setDefaultThirdPoint();

            // Solids cannot be created in 2D or axisymmetric spaces, so the option is switched
            // off; ToScript likewise writes createSolids only for 3D.
            if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
                CanCreateSolidsAfterRevolve = false;

            // The four per-type buffers are created once and reused across sessions;
            // ClearDBOsAndTempDBOs runs before they and the two helper buffers are added to DBOs
            // and TempDBOs.
            initializeDBOsIfNeeded();
            ClearDBOsAndTempDBOs();
            DBOs.AddRange(_currentDBOMap.Values);
            TempDBOs.Add(_tempPointDBO);
            TempDBOs.Add(_tempCurveDBO);

            this.SelectAccordingToSavedSelectionType();
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.EntitiesRotate);
            // Applies the current CanRevolve state to curve freezing and the select predicate,
            // since the property setter reacts only to changes.
            reactOnCanRevolveChanged();
            StartSelectingGeometry();
        }
        #endregion
        #region SCRIPT
        /// <summary>
        /// Serializes the eight-item tuple (method, entities, three points, angle or radius,
        /// copies, and a nested tuple of collapse, revolve, keepParametric, createSurfaces,
        /// createSolids, respectLayers and assignItems) into a keyword-argument call named after
        /// the class; any other parameter type throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<EntitiesRotateMethods, EntitiesGroup, GmPoint, GmPoint, GmPoint, ValueOrExpression,
                int, Tuple<bool, bool, bool, bool, bool, bool, AssignItemsEnum>>)
            {
                var parameters = parameter as Tuple<EntitiesRotateMethods, EntitiesGroup, GmPoint, GmPoint, GmPoint, ValueOrExpression,
                int, Tuple<bool, bool, bool, bool, bool, bool, AssignItemsEnum>>;

                EntitiesRotateMethods method = parameters.Item1;
                EntitiesGroup selectedEntities = parameters.Item2;
                GmPoint firstPoint = parameters.Item3;
                GmPoint secondPoint = parameters.Item4;
                GmPoint thirdPoint = parameters.Item5;
                ValueOrExpression angleOrRadius = parameters.Item6;
                int copiesCount = parameters.Item7;
                bool canCollapse = parameters.Rest.Item1;
                bool canRevolve = parameters.Rest.Item2;
                bool keepParametric = parameters.Rest.Item3;
                bool createSurfaces = parameters.Rest.Item4;
                bool createSolids = parameters.Rest.Item5;
                bool respectLayers = parameters.Rest.Item6;
                AssignItemsEnum assignItems = parameters.Rest.Item7;

                // Points and the angle or radius become script text; in the bool arrays below,
                // each point's flag is set when its Id is below 1.
                string arg1 = ScriptHelper.CreateScriptFromGmPoint(firstPoint, true);
                string arg2 = ScriptHelper.CreateScriptFromGmPoint(secondPoint, true);
                string arg3 = thirdPoint != null ? ScriptHelper.CreateScriptFromGmPoint(thirdPoint, true) : null;
                string arg4 = angleOrRadius != null ? ScriptHelper.CreateScriptFromValueOrExpression(angleOrRadius, false) : null;

                // Each method writes its own argument names, and TryParseScript maps them back.
                // StartEndInterior, for example, writes startPoint, endPoint and interiorPoint and
                // reads back as StartInteriorEnd with the interior point in the middle, which
                // builds the same arc.
                string args = "";
                switch (method)
                {
                    case EntitiesRotateMethods.AxisStartAxisEndAngle:
                        args = ConvertHelper.ToStringSeparatedByComma(
                                new object[] { arg1, arg2, arg4 },
                                new string[] { "startPoint", "endPoint", "angle" },
                                new bool[] { firstPoint.Id < 1, secondPoint.Id < 1, false });
                        break;
                    case EntitiesRotateMethods.CenterStartAngle:
                        args = ConvertHelper.ToStringSeparatedByComma(
                                new object[] { arg1, arg2, arg4, arg3 },
                                new string[] { "center", "startPoint", "angle", "anglePoint" },
                                new bool[] { firstPoint.Id < 1, secondPoint.Id < 1, false, thirdPoint.Id < 1 });
                        break;
                    case EntitiesRotateMethods.StartEndRadius:
                        args = ConvertHelper.ToStringSeparatedByComma(
                                new object[] { arg1, arg2, arg4, arg3 },
                                new string[] { "startPoint", "endPoint", "radius", "radiusPoint" },
                                new bool[] { firstPoint.Id < 1, secondPoint.Id < 1, false, thirdPoint.Id < 1 });
                        break;
                    case EntitiesRotateMethods.StartInteriorEnd:
                        args = ConvertHelper.ToStringSeparatedByComma(
                                new object[] { arg1, arg2, arg3 },
                                new string[] { "startPoint", "interiorPoint", "endPoint" },
                                new bool[] { firstPoint.Id < 1, secondPoint.Id < 1, thirdPoint.Id < 1 });
                        break;
                    case EntitiesRotateMethods.StartEndInterior:
                        args = ConvertHelper.ToStringSeparatedByComma(
                                new object[] { arg1, arg2, arg3 },
                                new string[] { "startPoint", "endPoint", "interiorPoint" },
                                new bool[] { firstPoint.Id < 1, secondPoint.Id < 1, thirdPoint.Id < 1 });
                        break;
                }

                // Copies are written when not revolving and above 0, or when revolving and above
                // 1. A revolve with one copy leaves it out because the parser raises copies to 1
                // whenever revolve is set; a plain rotation with one copy writes copies=1.
                if ((copiesCount > 1 && canRevolve) || (copiesCount > 0 && !canRevolve))
                    args = $"{args}, {ConvertHelper.ToStringSeparatedByComma(new object[] { copiesCount }, new string[] { "copies" }, new bool[] { false })}";

                // collapse is written every time; the revolve group and createSolids follow only
                // when revolving, createSolids only in 3D.
                args = $"{args}, {ConvertHelper.ToStringSeparatedByComma(new object[] { canCollapse }, new string[] { "collapse" }, new bool[] { false })}";

                if (canRevolve)
                {
                    args = $"{args}, {ConvertHelper.ToStringSeparatedByComma(new object[] { canRevolve, keepParametric, createSurfaces }, new string[] { "revolve", "keepParametric", "createSurfaces" }, new bool[] { false, false, false })}";

                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                        args = $"{args}, {ConvertHelper.ToStringSeparatedByComma(new object[] { createSolids }, new string[] { "createSolids" }, null)}";
                }

                // respectLayers is written only when false, since the parser defaults it to true.
                if (!respectLayers)
                    args = $"{args}, {ConvertHelper.ToStringSeparatedByComma(new object[] { respectLayers }, new string[] { "respectLayers" }, null)}";

                args += ScriptHelper.CreateScriptBodyFromSelectedGeometryGroup(selectedEntities);

                // Assign items are written only when not All, as a list of the set flags among
                // Analysis, FEMeshParams and ElementTypes; with none of those set, the list holds
                // None. Analysis combined with ElementTypes, for example, writes both names.
                if (assignItems != AssignItemsEnum.All)
                {
                    List<string> strAssignItems = new List<string>();
                    if (assignItems.HasFlag(AssignItemsEnum.Analysis))
                    {
                        strAssignItems.Add(AssignItemsEnum.Analysis.ToString());
                    }
                    if (assignItems.HasFlag(AssignItemsEnum.FEMeshParams))
                    {
                        strAssignItems.Add(AssignItemsEnum.FEMeshParams.ToString());
                    }
                    if (assignItems.HasFlag(AssignItemsEnum.ElementTypes))
                    {
                        strAssignItems.Add(AssignItemsEnum.ElementTypes.ToString());
                    }

                    //Default value:
                    if (strAssignItems.Count == 0)
                    {
                        strAssignItems.Add(AssignItemsEnum.None.ToString());
                    }

                    args = args + ", " + ConvertHelper.ToStringSeparatedByComma(
                        new object[] { ConvertHelper.ToStringSeparatedByComma(strAssignItems.ToArray()) }, new[] { "assignItems" }, new bool[] { true });
                }

                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Reads a call with exactly 23 positional arguments; any other count returns false with a
        /// null result. In order: center, startPoint, endPoint, angle, anglePoint, radius,
        /// radiusPoint, interiorPoint, angle range, copies, collapse, revolve, keepParametric,
        /// createSurfaces, createSolids and respectLayers, then the geometry arguments, then
        /// assignItems. A null argument keeps its default, and any parse failure returns false.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 23)
            {
                EntitiesGroup selectedEntities = new EntitiesGroup();
                // The alias is used in error messages; the debugger break is reached only when the
                // command has no entry in CommandMap.
                if (!CommandMap.TryGetKey(nameof(EntitiesRotateCommand), out string alias))
                    Debugger.Break();

                int i = 0;
                GmPoint firstPoint = null;
                GmPoint secondPoint = null;
                GmPoint thirdPoint = null;
                ValueOrExpression angleOrRadius = null;
                GmPoint anglePoint = null;
                ValueOrExpression radius = null;
                GmPoint radiusPoint = null;
                GmPoint interiorPoint = null;

                //center:
                if (args[i] != null)
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out firstPoint))
                        return false;
                // The locals keep the interactive names: center goes to firstPoint, startPoint to
                // secondPoint and endPoint to thirdPoint; the binding below reassigns them per
                // method.
                i++;

                //startPoint:
                if (args[i] != null)
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out secondPoint))
                        return false;
                i++;

                //endPoint:
                if (args[i] != null)
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out thirdPoint))
                        return false;
                i++;

                //angle:
                if (args[i] != null)
                {
                    // The angle may be a number or an expression; an expression keeps its
                    // ExpressionObject alongside the value.
                    if (!EntityParserHelper.TryParseValueOrExpression(args[i].ToInvariantString(), out double angleValue, out ExpressionObject angleExpression, out _, MessageDisplayType.MLCenter))
                        return false;
                    angleOrRadius = new ValueOrExpression(angleValue, angleExpression);
                }
                i++;

                //anglePoint:
                if (args[i] != null)
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out anglePoint))
                        return false;
                i++;

                //radius and radiusPoint:
                if (args[i] != null)
                {
                    if (!EntityParserHelper.TryParseValueOrExpression(args[i].ToInvariantString(), out double radiusValue, out ExpressionObject radiusExpression, out _, MessageDisplayType.MLCenter))
                        return false;
                    radius = new ValueOrExpression(radiusValue, radiusExpression);

                    // radius requires radiusPoint in the next slot; both slots are skipped
                    // together after this block.
                    if (args[i + 1] == null)
                    {
                        RegularMessages.ErrorRequiredParameterNotFound(alias, "radiusPoint");
                        return false;
                    }
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i + 1], true, out radiusPoint))
                        return false;
                }
                i++;
                i++;

                //interiorPoint:
                if (args[i] != null)
                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[i], false, out interiorPoint))
                        return false;
                i++;

                //angle range:
                CcAngleRange orientation = CcAngleRange.ZeroPlus360;
                // The angle range matters only for the center, start and end form, where it
                // selects how the triangle angle is expressed; the default is ZeroPlus360.
                if (args[i] != null)
                    if (!ParserHelper.TryParse(args[i].ToString(), out orientation))
                        return false;
                i++;

                //copies:
                int copies = 0;
                ExpressionObject copiesExpression = null;
                if (args[i] != null)
                {
                    if (!EntityParserHelper.TryParseValueOrExpression(args[i].ToInvariantString(), out double copiesValue, out copiesExpression, out _, MessageDisplayType.MLCenter))
                        return false;
                    // ZeroTolerance is added before truncating, so a result below a whole number
                    // by less than the tolerance still truncates to that number.
                    copies = copiesExpression != null ? (int)(copiesExpression.Result + CcSettings.ZeroTolerance) : (int)(copiesValue + CcSettings.ZeroTolerance);
                }
                i++;

                bool collapse = false;
                if (args[i] != null)
                    if (!ParserHelper.TryParse(args[i].ToString(), out collapse))
                        return false;
                i++;

                //revolve:
                bool revolve = false;
                if (args[i] != null)
                    if (!ParserHelper.TryParse(args[i].ToString(), out revolve))
                        return false;
                // A revolve needs at least one copy, so a missing or zero copies value becomes 1;
                // ToScript relies on this when it leaves copies=1 out.
                if (revolve && copies < 1)
                    copies = 1;
                i++;

                bool keepParametric = false;
                if (args[i] != null)
                    if (!ParserHelper.TryParse(args[i].ToString(), out keepParametric))
                        return false;
                i++;

                bool createSurfaces = false;
                if (args[i] != null)
                    if (!ParserHelper.TryParse(args[i].ToString(), out createSurfaces))
                        return false;
                i++;

                bool createSolids = false;
                // createSolids is read only when the current space type offers solids; otherwise
                // its slot is skipped and the value stays false.
                if (GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Solid))
                    if (args[i] != null)
                        if (!ParserHelper.TryParse(args[i].ToString(), out createSolids))
                            return false;
                i++;

                bool respectLayers = true;
                if (args[i] != null)
                    if (!ParserHelper.TryParse(args[i].ToString(), out respectLayers))
                        return false;
                i++;

                // Consumes the geometry arguments and advances i past them through the ref.
                ScriptHelper.FillGeometryGroupAccordingToScriptArguments(selectedEntities, args, ref i);

                // When revolving, curves failing Curve_Revolve are dropped, the same predicate
                // reactOnCanRevolveChanged uses interactively.
                if (revolve && selectedEntities.Curves != null)
                {
                    //Remove unsupported curves:
                    selectedEntities.Curves = selectedEntities.Curves.Where(c => GmObjectConstants.Curve_Revolve(c)).ToList();
                }
                i++;

                //assignItems:
                AssignItemsEnum assignItems = AssignItemsEnum.All;
                // A given list starts from None and ORs in each flag; a missing list means All.
                if (args[i] != null)
                {
                    if (!ConvertHelper.TryIronPythonListToStandardArray(args[i], out AssignItemsEnum[] tempList))
                        return false;
                    
                    assignItems = AssignItemsEnum.None;

                    foreach (AssignItemsEnum arr in tempList)
                    {
                        assignItems |= arr;
                    }

                }


                // The forms are tried in order and the first complete one wins: center+start+end,
                // center+start+angle+anglePoint, start+end+angle, start+end+radius+radiusPoint,
                // start+interior+end. A script giving center, startPoint and endPoint therefore
                // uses the triangle form even when an angle is also set.
                EntitiesRotateMethods binding = EntitiesRotateMethods.CenterStartAngle;
                GmPoint p1 = null, p2 = null, p3 = null;
                ValueOrExpression angle = null;

                if (firstPoint != null && secondPoint != null && thirdPoint != null)
                {
                    binding = EntitiesRotateMethods.CenterStartAngle;
                    p1 = firstPoint;
                    p2 = secondPoint;
                    p3 = thirdPoint;
                    // The three points must form a valid triangle; its first angle, shifted by the
                    // angle range, becomes the rotation angle in degrees. An Angles[0] of π/2, for
                    // example, gives 90° with ZeroPlus360, 270° with Minus180Plus180 and −270°
                    // with Minus360Zero.
                    CcPolygon polygon = new CcPolygon(false, p1.Location, p2.Location, p3.Location);
                    if (!polygon.IsValid)
                    {
                        MessageLoggingCenter.Instance.ErrorMessage("Rotation center, start and end points don't create a valid triangle.");
                        return false;
                    }
                    double a;
                    switch (orientation)
                    {
                        case CcAngleRange.ZeroPlus360:
                            a = polygon.Angles[0];
                            break;
                        case CcAngleRange.Minus180Plus180:
                            a = polygon.Angles[0] + Math.PI;
                            break;
                        case CcAngleRange.Minus360Zero:
                            a = polygon.Angles[0] - 2 * Math.PI;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                    angle = new ValueOrExpression(CcAngle.ToDegrees(a), null);
                }
                else if (firstPoint != null && secondPoint != null && angleOrRadius != null && anglePoint != null)
                {
                    binding = EntitiesRotateMethods.CenterStartAngle;
                    p1 = firstPoint;
                    p2 = secondPoint;
                    p3 = anglePoint;
                    angle = angleOrRadius;
                }
                else if (secondPoint != null && thirdPoint != null && angleOrRadius != null)
                {
                    binding = EntitiesRotateMethods.AxisStartAxisEndAngle;
                    p1 = secondPoint;
                    p2 = thirdPoint;
                    angle = angleOrRadius;
                }
                else if (secondPoint != null && thirdPoint != null && radius != null && radiusPoint != null)
                {
                    binding = EntitiesRotateMethods.StartEndRadius;
                    p1 = secondPoint;
                    p2 = thirdPoint;
                    p3 = radiusPoint;
                    angle = radius;
                }
                else if (secondPoint != null && interiorPoint != null && thirdPoint != null)
                {
                    binding = EntitiesRotateMethods.StartInteriorEnd;
                    p1 = secondPoint;
                    p2 = interiorPoint;
                    p3 = thirdPoint;
                }
                else
                {
                    string usageArgs = "(center, startPoint, angle, anglePoint), (startPoint, endPoint, angle), (startPoint, endPoint, radius, radiusPoint), (startPoint, interiorPoint, endPoint)";
                    RegularMessages.ErrorUndefinedParametersInScript(alias, usageArgs);
                    return false;
                }

                result = new Tuple<EntitiesRotateMethods, EntitiesGroup, GmPoint, GmPoint, GmPoint, ValueOrExpression,
                int, Tuple<bool, bool, bool, bool, bool, bool, AssignItemsEnum>>(
                    binding, selectedEntities, p1, p2, p3, angle, copies,
                    new Tuple<bool, bool, bool, bool, bool, bool, AssignItemsEnum>(collapse, revolve, keepParametric, createSurfaces, createSolids, respectLayers, assignItems));
                return true;
            }

            result = null;
            return false;
        }
        #endregion

        //---
        public EntitiesRotatePhases RotatePhase
        {
            // Exposes the phase read-only; only the Start* methods change it.
            get { return _rotationPhase; }
        }

        //Revolve
        public bool CanRevolve
        {
            get { return _canRevolve; }
            // Setting a new value reapplies curve freezing and the select predicate; setting the
            // same value does nothing.
            set
            {
                if (_canRevolve != value)
                {
                    _canRevolve = value;
                    reactOnCanRevolveChanged();
                }
            }
        }

        public SelectionEntityType SavedSelectionType { get; set; }

        #region START SELECT/LOCATE
        /// <summary>
        /// Enters the selection phase: the entity type may change again, the saved selection type
        /// is restored, and the scene goes to selection mode without drawing the cursor point.
        /// </summary>
        public void StartSelectingGeometry()
        {
            _rotationPhase = EntitiesRotatePhases.SelectingGeometry;
            ShowPrompt(_selectGeometryPrompt);
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
            SelectionManager.Instance.SetCanChangeSelectionEntityType(true);
            this.SelectAccordingToSavedSelectionType();
            startLocatingOrSelecting(SceneControlMode.SelectPre, false);
            this.RaiseGeometrySelectingWasStarted();
        }
        /// <summary>
        /// Each point phase saves the selection type when it comes from geometry selection, limits
        /// selection to points and puts the scene in place mode with the cursor point drawn; the
        /// second and third Start methods repeat these steps.
        /// </summary>
        public void StartLocatingFirstPoint()
        {
            EntitiesRotatePhases lastPhase = _rotationPhase;
            _rotationPhase = EntitiesRotatePhases.LocatingFirstPoint;
            ShowPrompt(_locateFirstPointPrompt);
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            if (lastPhase == EntitiesRotatePhases.SelectingGeometry)
                this.SaveSelectionType();
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            startLocatingOrSelecting(SceneControlMode.Place, true);
            FirstPointLocatingWasStarted?.Invoke(this, null);
        }
        public void StartLocatingSecondPoint()
        {
            EntitiesRotatePhases lastPhase = _rotationPhase;
            _rotationPhase = EntitiesRotatePhases.LocatingSecondPoint;
            ShowPrompt(_locateSecondPointPrompt);
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            if (lastPhase == EntitiesRotatePhases.SelectingGeometry)
                this.SaveSelectionType();
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            startLocatingOrSelecting(SceneControlMode.Place, true);
            SecondPointLocatingWasStarted?.Invoke(this, null);
        }
        public void StartLocatingThirdPoint()
        {
            EntitiesRotatePhases lastPhase = _rotationPhase;
            _rotationPhase = EntitiesRotatePhases.LocatingThirdPoint;
            ShowPrompt(_locateThirdPointPrompt);
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            if (lastPhase == EntitiesRotatePhases.SelectingGeometry)
                this.SaveSelectionType();
            // Entering the third phase saves the highest-level selection; Apply and Exit release
            // it.
            DataCenter.Instance.SaveSelectedOnlyTheHighestGeometry();
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            startLocatingOrSelecting(SceneControlMode.Place, true);
            ThirdPointLocatingWasStarted?.Invoke(this, null);
        }
        #endregion
        #region UTILS
        /// <summary>
        /// Adds any missing per-type buffer; startInteraction and processScript call it before the
        /// buffers are used.
        /// </summary>
        private void initializeDBOsIfNeeded()
        {
            if (!_currentDBOMap.ContainsKey(GmObjectType.Point))
                _currentDBOMap[GmObjectType.Point] = new PointDBO();
            if (!_currentDBOMap.ContainsKey(GmObjectType.Curve))
                _currentDBOMap[GmObjectType.Curve] = new CurveDBO();
            if (!_currentDBOMap.ContainsKey(GmObjectType.Surface))
                _currentDBOMap[GmObjectType.Surface] = new SurfaceDBO();
            if (!_currentDBOMap.ContainsKey(GmObjectType.Solid))
                _currentDBOMap[GmObjectType.Solid] = new SolidDBO();
        }
        /// <summary>
        /// Advances one phase and returns true; in the third phase it applies only when apply is
        /// true and returns false, which lets Apply tell an Enter that advances from an Enter that
        /// finishes.
        /// </summary>
        private bool switchToNextPhase(bool apply)
        {
            if (_rotationPhase == EntitiesRotatePhases.SelectingGeometry)
                StartLocatingFirstPoint();
            else if (_rotationPhase == EntitiesRotatePhases.LocatingFirstPoint)
                StartLocatingSecondPoint();
            else if (_rotationPhase == EntitiesRotatePhases.LocatingSecondPoint)
                StartLocatingThirdPoint();
            else if (_rotationPhase == EntitiesRotatePhases.LocatingThirdPoint)
            {
                if (apply)
                    Apply();
                return false;
            }
            return true;
        }
        /// <summary>
        /// Parameterless form handed to CmdHelperFunctions.ReactOnSelectionChange and used for the
        /// automatic switch; in the third phase it applies.
        /// </summary>
        private void switchToNextPhase()
        {
            switchToNextPhase(true);
        }
        /// <summary>
        /// Empties the per-type and helper buffers while leaving them registered in DBOs and
        /// TempDBOs.
        /// </summary>
        private void cleanDBOsAndTempDBOs()
        {
            foreach (DBO dbo in _currentDBOMap.Values)
            {
                dbo.Clear();
            }
            _tempPointDBO.Clear();
            _tempCurveDBO.Clear();
        }
        /// <summary>
        /// Each setDefault method sets its point to zero, unlocks its coordinates and raises its
        /// WasSet event so subscribers see the reset.
        /// </summary>
        private void setDefaultSecondPoint()
        {
            SecondPoint.SetAsZero();
            SecondPoint.UnlockAll();
            SecondPointWasSet?.Invoke();
        }
        private void setDefaultThirdPoint()
        {
            ThirdPoint.SetAsZero();
            ThirdPoint.UnlockAll();
            ThirdPointWasSet?.Invoke();
        }
        private void setDefaultFirstPoint()
        {
            FirstPoint.SetAsZero();
            FirstPoint.UnlockAll();
            FirstPointWasSet?.Invoke();
        }
        /// <summary>
        /// Sets whether the point under the cursor is drawn and which scene mode is active, then
        /// clears focus and redraws.
        /// </summary>
        private void startLocatingOrSelecting(SceneControlMode mode, bool drawPointUnderCursor)
        {
            ActiveState.DrawPointUnderCursor = drawPointUnderCursor;
            Scene.ControlMode = mode;
            RaiseUnfocusAll();
            RaiseForceToRedraw();
        }
        /// <summary>
        /// Builds the helper graphics for the current phase: one point in the first phase; both
        /// points and the line between them in the second; in the third, the located points plus,
        /// when an arc exists, the arc, its center-to-start and center-to-end segments, the axis
        /// for AxisStartAxisEndAngle, and text labels. Outside the point phases both buffers get
        /// null.
        /// </summary>
        private void setupTemporaryDBOData()
        {
            CurveBOData tempCboData = null;
            PointBOData tempPboData = null;

            //Delete temporary text:
            TempText.Clear();

            if (_rotationPhase == EntitiesRotatePhases.LocatingFirstPoint)
            {
                tempPboData = new PointBOData();
                tempPboData.PointsVertices = new[] { FirstPoint.Location.ToVector3() };
            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingSecondPoint)
            {
                tempPboData = new PointBOData();
                tempCboData = new CurveBOData();

                tempPboData.PointsVertices = new[] { FirstPoint.Location.ToVector3(), SecondPoint.Location.ToVector3() };
                tempCboData.LinesVertices = new[] { FirstPoint.Location.ToVector3(), SecondPoint.Location.ToVector3() };
                tempCboData.LinesIndices = new[] { 0, 1 };

            }
            else if (_rotationPhase == EntitiesRotatePhases.LocatingThirdPoint)
            {
                tempPboData = new PointBOData();

                //Temp BO for points:
                if (Method == EntitiesRotateMethods.AxisStartAxisEndAngle ||
                    Method == EntitiesRotateMethods.CenterStartAngle ||
                    Method == EntitiesRotateMethods.StartEndRadius)
                {
                    tempPboData.PointsVertices = new[] { FirstPoint.Location.ToVector3(), SecondPoint.Location.ToVector3() };
                }
                else
                {
                    tempPboData.PointsVertices = new[] { FirstPoint.Location.ToVector3(), SecondPoint.Location.ToVector3(), ThirdPoint.Location.ToVector3() };
                }

                //Show arc:
                if (getRotationArc(Method, FirstPoint.Location, SecondPoint.Location, ThirdPoint.Location, AngleOrRadius.ValueOrExpression, AngleOrRadius.IsLocked, out CcCircularArc arc))
                {
                    // For the angle methods, a negative angle makes the drawn arc use the reversed
                    // plane.
                    if (AngleOrRadius.Result < 0)
                        if (Method == EntitiesRotateMethods.CenterStartAngle
                            || Method == EntitiesRotateMethods.AxisStartAxisEndAngle)
                        {
                            CcPlane plane = arc.Plane;
                            plane.Reverse();
                            arc.Plane = plane;
                        }
                    CcCurveMesh arcMesh = arc.CreateCurveMesh(CcCurveMeshLevel.Lines);
                    if (arcMesh != null)
                    {
                        //Vectors for moments:
                        CcCurveMesh vectorMesh = new CcCurveMesh
                        {
                            LinesVertices = new CcPointList { arc.Center, arc.StartPoint, arc.EndPoint },
                            LinesIndices = new List<int> { 0, 1, 0, 2 }
                        };

                        // Index pairs (0,1) and (0,2) draw center-to-start and center-to-end; the
                        // axis method adds the segment between the two axis points as vertices 3
                        // and 4.
                        if (Method == EntitiesRotateMethods.AxisStartAxisEndAngle)
                        {
                            vectorMesh.LinesVertices.Add(FirstPoint.Location);
                            vectorMesh.LinesVertices.Add(SecondPoint.Location);
                            vectorMesh.LinesIndices.Add(3);
                            vectorMesh.LinesIndices.Add(4);
                        }

                        arcMesh = new CcCurveMesh(new[] { arcMesh, vectorMesh });

                        tempCboData = arcMesh.CreateBOData() as CurveBOData;

                        // The angle label sits halfway between the center and the arc midpoint,
                        // e.g. center (0,0,0) and midpoint (2,0,0) put it at (1,0,0); it shows the
                        // entered angle for the angle methods and the arc's own angle in degrees
                        // otherwise.
                        CcPoint3d centerPoint = ((arc.Center + arc.MidPoint) / 2);
                        var angleValue = Method == EntitiesRotateMethods.CenterStartAngle ||
                                         Method == EntitiesRotateMethods.AxisStartAxisEndAngle
                                         ? AngleOrRadius.Result : CcAngle.ToDegrees(arc.Angle);
                        TempText.Add((centerPoint, angleValue.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + "°"));

                        if(Method == EntitiesRotateMethods.StartEndRadius)
                        {
                            // The radius label sits halfway between the arc start and the center.
                            CcPoint3d centerRadiusPoint = (arc.PointAtStart + arc.Center) / 2;
                            TempText.Add((centerRadiusPoint, arc.Radius.ToInvariantString(ProjectSettings.Instance.ViewValuesFormat)));
                        }
                    }
                }
            }

            // Both buffers are updated on every call, with null when the phase draws no such data.
            _tempCurveDBO.UpdateBuffers(tempCboData);
            _tempPointDBO.UpdateBuffers(tempPboData);
        }
        /// <summary>
        /// Runs a parsed script call without interaction: the buffers are ensured, the scripted
        /// entities become the selection, the rotation runs under the script stamp, and the command
        /// exits.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var parameters = parameter as Tuple<EntitiesRotateMethods, EntitiesGroup, GmPoint, GmPoint, GmPoint, ValueOrExpression,
            int, Tuple<bool, bool, bool, bool, bool, bool, AssignItemsEnum>>;

            EntitiesRotateMethods method = parameters.Item1;
            EntitiesGroup selectedEntities = parameters.Item2;
            GmPoint firstPoint = parameters.Item3;
            GmPoint secondPoint = parameters.Item4;
            GmPoint thirdPoint = parameters.Item5;
            ValueOrExpression angleOrRadius = parameters.Item6;
            int copiesCount = parameters.Item7;
            bool canCollapse = parameters.Rest.Item1;
            bool canRevolve = parameters.Rest.Item2;
            bool keepParametric = parameters.Rest.Item3;
            bool createSurfaces = parameters.Rest.Item4;
            bool createSolids = parameters.Rest.Item5;
            bool respectLayers = parameters.Rest.Item6;
            AssignItemsEnum assignItems = parameters.Rest.Item7;

            initializeDBOsIfNeeded();
            DataCenter.Instance.UnselectAll();
            foreach (GmObject gmObject in selectedEntities.AllGeometry)
                gmObject.Select();

            rotateSelectedGeometry(method, firstPoint, secondPoint, thirdPoint, angleOrRadius, copiesCount, canCollapse, 
                                   canRevolve, keepParametric, createSurfaces, createSolids, respectLayers,
                                   ActiveState.StampOfScriptExecuteCommand, assignItems);
            Exit();
        }
        /// <summary>
        /// Builds the arc for a method from up to three locations and the angle or radius; returns
        /// false when the angle is within AngleTolerance of zero, otherwise the arc's validity.
        /// With isLockedAngleOrRadius false, CenterStartAngle and StartEndRadius measure the value
        /// from the points and write it into the AngleOrRadius field rather than the parameter;
        /// rotateSelectedGeometry passes true, so applying never overwrites it.
        /// </summary>
        private bool getRotationArc(EntitiesRotateMethods method, CcPoint3d firstPoint, CcPoint3d secondPoint, CcPoint3d thirdPoint, ValueOrExpression angleOrRadius,
                                    bool isLockedAngleOrRadius, out CcCircularArc arc)
        {
            arc = CcCircularArc.Unset;
            CcPoint3d arcCenter = CcPoint3d.Unset;
            double arcAngle = 0;
            CcPlane arcPlane = CcPlane.Unset;
            double arcCenterDeltaZ = 0;

            switch (method)
            {
                case EntitiesRotateMethods.AxisStartAxisEndAngle:
                    // Axis method: the center is the axis midpoint, the plane has the axis as
                    // normal through the first point, and a quarter of the axis length is the
                    // third constructor argument. An axis from (0,0,0) to (0,0,4), for example,
                    // gives center (0,0,2), a length term of 1 and a normal along z.
                    arcCenter = (firstPoint + secondPoint) / 2;
                    arcAngle = CcAngle.ToRadians(angleOrRadius.Result);
                    arcCenterDeltaZ = CcPoint3d.Distance(firstPoint, secondPoint) / 4;
                    arcPlane = CcPlane.CreateFromNormal(firstPoint, secondPoint - firstPoint);
                    break;
                case EntitiesRotateMethods.CenterStartAngle:
                    // When unlocked, the angle is the one between center→start and center→third
                    // point; start (1,0,0) and third (0,1,0) about the origin, for example, give
                    // 90°. The plane spans those two directions, and for a non-positive angle the
                    // third direction is flipped and the plane reversed.
                    arcCenter = firstPoint;
                    if (isLockedAngleOrRadius)
                    {
                        arcAngle = CcAngle.ToRadians(angleOrRadius.Result);
                    }
                    else
                    {
                        arcAngle = CcVector3d.Angle(secondPoint - firstPoint, thirdPoint - firstPoint);
                        AngleOrRadius.ExpressionObject = null;
                        AngleOrRadius.Value = CcAngle.ToDegrees(arcAngle);
                    }

                    if (arcAngle > 0)
                    {
                        arcPlane = new CcPlane(firstPoint, secondPoint - firstPoint, thirdPoint - firstPoint);
                    }
                    else
                    {
                        //Negative angle:
                        arcPlane = new CcPlane(firstPoint, secondPoint - firstPoint, -(thirdPoint - firstPoint));
                        arcPlane.Reverse();
                    }

                    // The center-to-start distance becomes the third constructor argument.
                    arcCenterDeltaZ = CcPoint3d.Distance(firstPoint, secondPoint);
                    break;
                case EntitiesRotateMethods.StartEndRadius:
                    CcPoint3d startPoint = firstPoint;
                    CcPoint3d endPoint = secondPoint;
                    CcPoint3d radiusPoint = thirdPoint;

                    // The three points must span a valid plane; otherwise the angle stays 0 and
                    // the method returns false.
                    arcPlane = new CcPlane(startPoint, endPoint, radiusPoint);
                    if (arcPlane.IsValid)
                    {
                        double radius;
                        if (isLockedAngleOrRadius)
                        {
                            radius = angleOrRadius.Result;
                        }
                        else
                        {
                            // When unlocked, the radius is the larger distance from the radius
                            // point to start or end; start (0,0,0), end (2,0,0) and radius point
                            // (1,3,0), for example, give √10 ≈ 3.16.
                            radius = Math.Max((radiusPoint - startPoint).Length, (radiusPoint - endPoint).Length);
                            AngleOrRadius.ExpressionObject = null;
                            AngleOrRadius.Value = radius;
                        }
                        arcCenterDeltaZ = radius;

                        // The center lies on the chord's perpendicular bisector in the plane, at
                        // sqrt(r² − (chord/2)²) from the chord midpoint along −arbPlaneNormal;
                        // chord 2 with radius 2, for example, gives an offset of √3 ≈ 1.73. The
                        // radius must be at least half the chord, or the square root gets a
                        // negative argument and yields NaN.
                        CcVector3d startEndUnitVector = (endPoint - startPoint).ToUnitVector();
                        CcPoint3d startEndMidPoint = (startPoint + endPoint) / 2;
                        CcVector3d arbPlaneNormal = CcVector3d.CrossProduct(startEndUnitVector, arcPlane.Normal);
                        double halfDist = (startPoint - endPoint).Length / 2;
                        double value = Math.Sqrt((radius * radius) - (halfDist * halfDist));
                        arcCenter = startEndMidPoint - (value * arbPlaneNormal);

                        arcPlane = new CcPlane(arcCenter, startPoint, endPoint);
                        arcAngle = CcVector3d.Angle(startPoint - arcCenter, endPoint - arcCenter);
                    }

                    break;
                case EntitiesRotateMethods.StartInteriorEnd:
                    // The through-points methods take the center, angle, plane and radius from an
                    // arc through the points; StartEndInterior only reorders the points so the
                    // interior one is passed in the middle.
                    CcCircularArc arcStartInteriorEnd = new CcCircularArc(firstPoint, secondPoint, thirdPoint);
                    arcCenter = arcStartInteriorEnd.Center;
                    arcAngle = arcStartInteriorEnd.Angle;
                    arcPlane = arcStartInteriorEnd.Plane;
                    arcCenterDeltaZ = arcStartInteriorEnd.Radius;
                    break;
                case EntitiesRotateMethods.StartEndInterior:
                    CcCircularArc arcStartEndInterior = new CcCircularArc(firstPoint, thirdPoint, secondPoint);
                    arcCenter = arcStartEndInterior.Center;
                    arcAngle = arcStartEndInterior.Angle;
                    arcPlane = arcStartEndInterior.Plane;
                    arcCenterDeltaZ = arcStartEndInterior.Radius;
                    break;
            }

            if (CcMath.EpsilonEquals(arcAngle, 0, CcSettings.AngleTolerance))
                return false;

            //Output:
            arc = new CcCircularArc(arcPlane, arcCenter, arcCenterDeltaZ, arcAngle);
            // The arc is built from the plane, center, length term and angle; its IsValid is
            // returned.
            return arc.IsValid;
        }
        /// <summary>
        /// Shared by Apply and processScript: checks the demo-mode limits, builds the arc with the
        /// given angle or radius treated as locked, transforms the selected or dependent geometry
        /// through CmdHelperFunctions, which updates the three counters by ref and returns the
        /// affected group, and records a script line once any counter is above zero.
        /// </summary>
        private bool rotateSelectedGeometry(EntitiesRotateMethods method, GmPoint firstPoint, GmPoint secondPoint, GmPoint thirdPoint, ValueOrExpression angleOrRadius, int copiesCount, bool canCollapse,
                                            bool canRevolve, bool keepParametric, bool createSurfaces, bool createSolids, bool respectLayers, CommandStamp stamp, AssignItemsEnum assignItems)
        {
            int copiedCount = 0;
            if (copiesCount > 0)
            {
                // The demo limit counts copies times selected-or-dependent points, so 3 copies of
                // a selection with 10 such points ask for 30; without copying it checks 0.
                copiedCount = copiesCount * DataCenter.Instance.SelectedOrDependentGmPoints.Count();
            }
            if (!DataCenter.CheckDemoModeLimits(copiedCount))
            {
                return false;
            }

            // A missing third point is passed as Unset; of the methods, only the axis method does
            // without it.
            if (!getRotationArc(method, firstPoint.Location, secondPoint.Location, thirdPoint != null ? thirdPoint.Location : CcPoint3d.Unset,
                angleOrRadius, true, out CcCircularArc arc))
                return false;

            RotationParameters parameters = new RotationParameters(stamp, false, arc, canRevolve, keepParametric, createSurfaces,
                                                                   createSolids, assignItems);
            // The message log is active only during the transform.
            CcMessageLog.Active = true;
            bool result = CmdHelperFunctions.TransformSelectedGeometry(this, parameters, copiesCount > 0, copiesCount, canCollapse, respectLayers,
                                                         ref _rotatedCount, ref _duplicatedCount, ref _collapsedCount,
                                                         out EntitiesGroup selectedOrDependentEntities);
            CcMessageLog.Active = false;

            //Create script:
            if ((_rotatedCount > 0) || (_duplicatedCount > 0) || (_collapsedCount > 0))
            {
                // The script records the group returned by the transform rather than the selection
                // passed in.
                string script = ToScript(new Tuple<EntitiesRotateMethods, EntitiesGroup, GmPoint, GmPoint, GmPoint, ValueOrExpression,
                    int, Tuple<bool, bool, bool, bool, bool, bool, AssignItemsEnum>>(method, selectedOrDependentEntities,
                                                                                     firstPoint, secondPoint, thirdPoint, angleOrRadius,
                                                                                     copiesCount, new Tuple<bool, bool, bool, bool, bool, bool, AssignItemsEnum>(
                                                                                     canCollapse, canRevolve, keepParametric, createSurfaces, createSolids, respectLayers, assignItems)));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            return result;
        }
        /// <summary>
        /// While revolving is on, only curves that pass Curve_Revolve can be selected; other curves
        /// are unselected, frozen and given the current cursor message as tooltip, with a redraw if
        /// any was unselected. Turning revolve off clears the predicate and unfreezes every curve.
        /// </summary>
        private void reactOnCanRevolveChanged()
        {
            if (CanRevolve)
            {
                ActiveState.SelectPredicate = GmObjectConstants.Curve_Revolve;
                bool needRedraw = false;
                foreach (GmCurve curve in DataCenter.Instance.GmCurves.Where(c => !GmObjectConstants.Curve_Revolve(c)))
                {
                    needRedraw |= curve.Unselect();
                    curve.IsFrozen = true;
                    curve.ToolTip = ActiveState.CursorMessage?.Item2;
                }

                if (needRedraw)
                    RaiseForceToRedraw();
            }
            else
            {
                ActiveState.SelectPredicate = null;
                foreach (GmCurve curve in DataCenter.Instance.GmCurves)
                {
                    curve.IsFrozen = false;
                    curve.ToolTip = null;
                }
            }
        }
        #endregion
    }
}
