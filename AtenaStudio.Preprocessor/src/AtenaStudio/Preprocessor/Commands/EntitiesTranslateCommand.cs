/*
 * Drives the interactive and scripted translation of selected geometry, optionally copying,
 * collapsing or extruding it. Interactively, the single shared instance moves through phases:
 * selecting geometry, then locating a start point, a vector, or a direction with distance, and for
 * the start-and-end method also an end point. Clicks, command-line text, Enter, Escape and the
 * Ctrl key move between these phases. While a point is being located, Update rebuilds preview
 * buffers from the current translation vector, and Apply turns the located data into GmPoints and
 * passes them to translateSelectedGeometry under a new undo stamp. Scripts go through
 * TryParseScript, which builds the same parameter tuple that ToScript writes and processScript
 * executes.
 */
using AtenaStudio.Graphics;
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Diagnostics;

namespace AtenaStudio.Preprocessor.Commands
{
	using Commands = AtenaStudio.Localization.Commands;
    /// <summary>
    /// "Translate" command.
    /// </summary>
    public sealed class EntitiesTranslateCommand : CADCommand, IScriptable, ISelectGeometryCommand
    {
        #region Singleton

        /// <summary>
        /// The singleton instance of this class.
        /// </summary>
        private static readonly EntitiesTranslateCommand _instance = new EntitiesTranslateCommand();

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        public static EntitiesTranslateCommand Instance
        {
            get { return _instance; }
        }

        #endregion


        #region Private data members
        
        /// <summary>
        /// The variable, which keeps the current translating phase.
        /// </summary>
        private EntitiesTranslatePhases _translationPhase;

        /// <summary>
        /// Pressing control when the current translation phase is LocatingStartPoint or LocatingEndPoint leads to SelectingGeometry.
        /// But the original TranslationPhase should be remembered for the situation when Control is released.
        /// </summary>
        private EntitiesTranslatePhases _savedTranslationPhase;


        /// <summary>
        /// DuplicatedCount.
        /// </summary>
        private int _duplicatedCount;

        /// <summary>
        /// Collapsed Count.
        /// </summary>
        private int _collapsedCount;

        /// <summary>
        /// Translated Count.
        /// </summary>
        private int _translatedCount;

        /// <summary>
        /// The variable to determine, whether the Extruding checkbox is checked.
        /// </summary>
        private bool _isExtruding;

        /// <summary>
        /// Coordinates of the start point.
        /// </summary>
        public PointExpressionsCmdData StartDirectionVectorPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// Coordinates of the end point.
        /// </summary>
        public PointExpressionsCmdData EndPoint = PointExpressionsCmdData.Zero;

        /// <summary>
        /// Distance.
        /// </summary>
        public ValueOrExpressionCmdData Distance = ValueOrExpressionCmdData.Zero;

        /// <summary>
        /// Chosen Method.
        /// </summary>
        private EntitiesTranslateMethods _method;

        /// <summary>
        /// A map, which contains DBOs, which are reinitialized each time the curve and surface extrusion option is changed in the settings.
        /// </summary>
        Dictionary<GmObjectType, DBO> _currentDBOMap = new Dictionary<GmObjectType, DBO>();

        /// <summary>
        /// DBO for highlight selected points, which will be regenerated each time selected geometry or translation vector changes.
        /// </summary>
        PointDBO _tempPointDBO = new PointDBO();

        /// <summary>
        /// DBO for highlight selected curves, which will be regenerated each time selected geometry or translation vector changes.
        /// </summary>
        CurveDBO _tempCurveDBO = new CurveDBO();

        #endregion


        #region Prompts

        /// <summary>
        /// The text of the prompt, shown when geometry is selected.
        /// </summary>
        private readonly string _selectGeometryPrompt = Commands.SelectGeometryToTranslate + " " + RegularMessages.EnterToConfirmSelectionEscapeToCancel;

        /// <summary>
        /// The text of the prompt to locate start point.
        /// </summary>
        private readonly string _locateStartPointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Commands.StartTranslationPoint) + " " + RegularMessages.CtrlToSelectMore;

        /// <summary>
        /// The text of the prompt to locate end point.
        /// </summary>
        private readonly string _locateEndPointPrompt = string.Format(RegularMessages.PointCoordsOrRelativeOrId, Commands.EndTranslationPoint) + " " + RegularMessages.CtrlToSelectMore;

        /// <summary>
        /// The text of the prompt to locate the translation vector.
        /// </summary>
        private readonly string _locateVectorPrompt = RegularMessages.VectorCoordsOrId;

        /// <summary>
        /// The text of the prompt to locate the distance and direction.
        /// </summary>
        private readonly string _locateDistanceAndDirectionPrompt = RegularMessages.DistanceAndDirectionCoords;

        #endregion


        #region Unique events

        /// <summary>
        /// Occurs, when start point locating is started.
        /// </summary>
        public static event EventHandler StartPointLocatingWasStarted;

        /// <summary>
        /// Occurs, when end point locating is started.
        /// </summary>
        public static event EventHandler EndPointLocatingWasStarted;

        /// <summary>
        /// Occurs, when the start point was finally set.
        /// </summary>
        public static event Action StartPointWasSet;

        /// <summary>
        /// Occurs, when the end point was finally set.
        /// </summary>
        public static event Action EndPointWasSet;

        /// <summary>
        /// Occurs, when the start point was selected.
        /// </summary>
        public static event Action StartPointWasSelected;

        /// <summary>
        /// Occurs, when the end point was selected.
        /// </summary>
        public static event Action EndPointWasSelected;

        #endregion


        #region Private constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntitiesTranslateCommand"/> class.
        /// </summary>
        private EntitiesTranslateCommand() : base (Commands.EntitiesTranslateUndoRedo)
        {
            // The start and end messages are format strings: startInteraction fills the start one
            // with the Enter and Escape hints, and Exit fills the end one with the translated,
            // duplicated and collapsed counts.
            _startInformation = Commands.EntitiesTranslateStartInformationFmt;

            _endInformation = Commands.EntitiesTranslateEndInformationFmt;
        }

        #endregion


        #region Public API

        /// <summary>
        /// Gets the collided action plus its parameters.
        /// </summary>
        /// <param name="parameter">The parameters.</param>
        protected override void DoExecute(object parameter)
        {
            // If there are now parameters start command
            if (parameter == null)
            {
                // A null parameter starts a new interactive session; the other branches route a
                // click, command-line text or a parsed script tuple to their handlers.
                startInteraction();
            }
            // If method is called by clicking a mouse button
            else if (parameter is CcPoint3d)
            {
                // The clicked coordinates in the parameter are not read here; processMouseClick
                // works with the point locations that Update has already set from the cursor.
                processMouseClick();
            }
            // If method is called by sending it a text box command
            else if (parameter is string)
            {
                processCommandLine(parameter.ToString());
            }
            else if (parameter is Tuple<EntitiesTranslateMethods, EntitiesGroup, GmPoint, GmPoint, ValueOrExpression, int, bool,
                                        Tuple<bool, bool, bool, bool, bool, AssignItemsEnum
                                    >>)
            {
                // The tuple type must match exactly the one TryParseScript builds and ToScript
                // reads: method, group, first point, second point, distance, copies count and
                // collapse flag, then a nested tuple of extrude, keep-parametric, create-surfaces,
                // create-solids, respect-layers and assign-items.
                processScript(parameter);
            }
            else
            {
                // Any other parameter type is rejected with an exception.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Undoes the specified stamp.
        /// </summary>
        /// <param name="stamp">The stamp.</param>
        public override void Undo(CommandStamp stamp)
        {
            // Undo and redo both restore the stamp's changes in the shared DataCenter collections
            // and then request a redraw so the scene shows the restored geometry.
            UndoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Redoes the specified stamp.
        /// </summary>
        /// <param name="stamp">The stamp.</param>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw();
        }

        /// <summary>
        /// Does everything related to escaping the current command.
        /// </summary>
        public override void Escape()
        {
            // Escape steps back one level at a time: from the end point to the start point, from a
            // start point with a selection back to an empty geometry selection, and only otherwise
            // out of the command.
            if (_translationPhase == EntitiesTranslatePhases.LocatingEndPoint)
            {
                // Only the preview and the end point are reset here, so the user re-enters the
                // start-point phase with the same selection.
                cleanDBOsAndTempDBOs();
                setDefaultEndPoint();
                StartLocatingStartPoint();
                RaiseWasEscaped();
            }
            
            // If we are at intermediate stage when start point is located and geometry is selected
            else if (_translationPhase == EntitiesTranslatePhases.LocatingStartPoint && DataCenter.Instance.SelectedGmObjectsCount > 0)
            {
                // The flag is raised around the unselect so that ReactOnSelectionChange and Update
                // ignore the events it fires; it is lowered again before unhighlighting and the
                // selection-changed notification.
                DontReactOnSelectionChange = true;
                RaiseUnselectAll();
                DontReactOnSelectionChange = false;
                RaiseUnhighlightAll();
                RaiseGeometrySelectionWasChanged();
                // Both points and the distance go back to zero and unlocked before geometry
                // selection restarts.
                setDefaultStartPoint();
                setDefaultEndPoint();
                StartSelectingGeometry();
                RaiseWasEscaped();
            }
            else
            {
                // With nothing located or selected, Escape ends the command, and Exit reports the
                // counts and restores the curve settings.
                Exit();
            }
        }

        /// <summary>
        /// Does everything related with the pressing of a specified keyboard key.
        /// </summary>
        /// <param name="key">The key.</param>
        public override void OnKeyDown(Key key)
        {
            // Holding Ctrl in either locating phase drops into geometry selection so more geometry
            // can be added, and the phase being left is stored so OnKeyUp can return to it. In
            // SelectingGeometry the check fails, so a repeated key-down never overwrites the saved
            // phase with SelectingGeometry.
            if (MainWindow.ControlDown && _translationPhase != EntitiesTranslatePhases.SelectingGeometry)
            {
                cleanDBOsAndTempDBOs();
                _savedTranslationPhase = _translationPhase;
                StartSelectingGeometry();
            }

            // The base handler still receives every key after the phase logic.
            base.OnKeyDown(key);
        }

        /// <summary>
        /// Does everything related to the releasing of a specified keyboard key.
        /// </summary>
        /// <param name="key">The key.</param>
        public override void OnKeyUp(Key key)
        {
            // Acts only once Ctrl is no longer held; a key-up while Ctrl is still down only
            // reaches the base handler.
            if (!MainWindow.ControlDown)
            {
                cleanDBOsAndTempDBOs();

                // The phases differ after a Ctrl press has switched to selection: a saved
                // LocatingStartPoint restarts the start-point phase and a saved LocatingEndPoint
                // the end-point phase, while None or SelectingGeometry leave selection as it is.
                // Resetting the saved phase to None afterwards makes a second key-up do nothing.
                if (_translationPhase != _savedTranslationPhase)
                {
                    switch(_savedTranslationPhase)
                    {
                        case EntitiesTranslatePhases.None:
                        case EntitiesTranslatePhases.SelectingGeometry:
                            break;

                        case EntitiesTranslatePhases.LocatingStartPoint:
                            StartLocatingStartPoint();
                            break;

                        case EntitiesTranslatePhases.LocatingEndPoint:
                            StartLocatingEndPoint();
                            break;
                    }

                    _savedTranslationPhase = EntitiesTranslatePhases.None;
                }
            }

            base.OnKeyUp(key);
        }

        /// <summary>
        /// Gets the centroid of the selected geometry.
        /// </summary>
        /// <returns></returns>
        private CcPoint3d getCentroidOfSelectedGeometry()
        {
            // Uses the geometry that SaveSelectedOnlyTheHighestGeometry stored when a locating
            // phase began, if there is one, and otherwise wraps the live selection in a new group.
            var allSelectedGeometry = DataCenter.Instance.SavedSelectedOnlyTheHighestGmObjects ?? new EntitiesGroup(DataCenter.Instance.SelectedGmObjects);

            // The centroid is the plain, unweighted mean of the centroids of the group's geometry:
            // two pieces with centroids (0,0,0) and (2,4,0) give (1,2,0). With no selected objects
            // the origin is returned.
            if (allSelectedGeometry.GmObjects.Count() > 0)
            {
                double x = allSelectedGeometry.AllCcGeometry.Sum(c => c.Centroid.X) / allSelectedGeometry.AllCcGeometry.Count();
                double y = allSelectedGeometry.AllCcGeometry.Sum(c => c.Centroid.Y) / allSelectedGeometry.AllCcGeometry.Count();
                double z = allSelectedGeometry.AllCcGeometry.Sum(c => c.Centroid.Z) / allSelectedGeometry.AllCcGeometry.Count();

                return new CcPoint3d(x, y, z);
            }

            return CcPoint3d.Zero;
        }

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public override void Update()
        {
            // Nothing is recomputed while a pick toggle is picking coordinates or while selection
            // events are being suppressed.
            if (IsSelectingCoordinates || DontReactOnSelectionChange) return;

            // The first focused point, if there is one, takes precedence over the free cursor
            // position in every branch below.
            var focusedGmPoint = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();

            if (_translationPhase == EntitiesTranslatePhases.LocatingStartPoint)
            {
                // In the start-point phase, StartDirectionVectorPoint holds something different
                // for each method: an actual start point, a translation vector, or a unit
                // direction whose length is kept in Distance.
                switch (Method)
                {
                    case EntitiesTranslateMethods.StartAndEndPoint:
                        // The start-and-end method lets the shared helper update the start point
                        // from the focused point or the cursor and raise StartPointWasSet.
                        CmdHelperFunctions.UpdatePointAfterMouseMove(this, focusedGmPoint, StartDirectionVectorPoint, StartPointWasSet);
                        break;
                    case EntitiesTranslateMethods.TranslationVector:
                        // For the vector method the stored value is the offset from the selection
                        // centroid to the cursor: centroid (1,1,0) and cursor (4,5,0) give
                        // (3,4,0). The GmPoint link is cleared because the value is a vector, not
                        // a located point.
                        var centroid = getCentroidOfSelectedGeometry();
                        var translationVector = (focusedGmPoint?.Location ?? ActiveState.PointUnderCursor) - centroid;
                        CmdHelperFunctions.SetOnlyUnfixedCoordinates(StartDirectionVectorPoint, (CcPoint3d)translationVector);
                        StartDirectionVectorPoint.GmPoint = null;
                        StartPointWasSet?.Invoke();
                        break;
                    case EntitiesTranslateMethods.DistanceDirection:
                        centroid = getCentroidOfSelectedGeometry();
                        // The same offset is split into a unit direction and a length: centroid
                        // (1,1,0) and cursor (4,5,0) give direction (0.6,0.8,0) and distance 5.
                        var normalizedDirection = ((focusedGmPoint?.Location ?? ActiveState.PointUnderCursor) - centroid).ToUnitVector();
                        var distance = ((focusedGmPoint?.Location ?? ActiveState.PointUnderCursor) - centroid).Length;
                        CmdHelperFunctions.SetOnlyUnfixedCoordinates(StartDirectionVectorPoint, (CcPoint3d)normalizedDirection);
                        StartDirectionVectorPoint.GmPoint = null;
                        // A locked distance keeps its value and only the direction follows the
                        // cursor; otherwise the measured length replaces it and any expression is
                        // dropped.
                        if (!Distance.IsLocked)
                        {
                            Distance.Value = distance;
                            Distance.ExpressionObject = null;
                        }
                        StartPointWasSet?.Invoke();
                        break;
                }
            }
            else if (_translationPhase == EntitiesTranslatePhases.LocatingEndPoint)
            {
                // In the end-point phase only the end point follows the cursor, and the start
                // point stays where it was located.
                CmdHelperFunctions.UpdatePointAfterMouseMove(this, focusedGmPoint, EndPoint, EndPointWasSet);
            }

            // A preview is drawn once a full vector can be formed: in the end-point phase, or
            // already in the start-point phase for the vector and distance-direction methods,
            // where the start-point phase is the last one.
            if (_translationPhase == EntitiesTranslatePhases.LocatingEndPoint ||
                _translationPhase == EntitiesTranslatePhases.LocatingStartPoint && _method != EntitiesTranslateMethods.StartAndEndPoint)
            {
                // Fast mode is switched on only for this preview pass and is switched off after
                // the four buffers are filled.
                CcGlobals.EnableFastMode();

                // Only the highest-level selected objects are moved for the preview, grouped by
                // kind into points, curves, surfaces, solids, and 2D and 3D interfaces.
                var allSelectedGeometry = TopologyExplorer.GetOnlyTheHighestGeometry(DataCenter.Instance.SelectedGmPoints,
                                                                                     DataCenter.Instance.SelectedGmCurves,
                                                                                     DataCenter.Instance.SelectedGmSurfaces,
                                                                                     DataCenter.Instance.SelectedGmSolids,
                                                                                     DataCenter.Instance.SelectedGmInterfaces2d,
                                                                                     DataCenter.Instance.SelectedGmInterfaces3d);

                List<PointBOData> tempPointBos = new List<PointBOData>();
                List<CurveBOData> tempCurveBos = new List<CurveBOData>();
                List<SurfaceBOData> tempSurfaceBos = new List<SurfaceBOData>();
                List<SolidBOData> tempSolidBos = new List<SolidBOData>();


                // Without copying a single pass is drawn; with copying there is one pass per copy.
                int duplicatesCount = IsCopying ? CopiesCount : 1;

                CcVector3d totalTranslationVector;
                if (_method == EntitiesTranslateMethods.StartAndEndPoint)
                {
                    // Start-and-end: the vector runs from the start point to the end point, so
                    // (1,0,0) to (4,4,0) gives (3,4,0).
                    totalTranslationVector = EndPoint.Location - StartDirectionVectorPoint.Location;
                }
                else if (_method == EntitiesTranslateMethods.TranslationVector)
                {
                    // It can be the case, when end point is still not located, but translation vector is already located and end point is 0.
                    // So, subtraction is not used here.
                    totalTranslationVector = (CcVector3d)StartDirectionVectorPoint.Location;
                }
                else if (_method == EntitiesTranslateMethods.DistanceDirection)
                {
                    // Distance-direction scales the unit direction by the evaluated distance:
                    // direction (0.6,0.8,0) and distance 10 give (6,8,0). The stored direction is
                    // normalized again here, so a typed non-unit direction gives the same result.
                    totalTranslationVector = Distance.Result * ((CcVector3d)StartDirectionVectorPoint.Location).ToUnitVector();
                }
                else
                {
                    // Every current method has a branch above; any other enum value throws.
                    throw new NotImplementedException();
                }

                for (int i = 0; i < duplicatesCount; ++i)
                {
                    // Pass i uses i times the full vector, and the full vector is passed as well.
                    // With three copies and a vector of (2,0,0) the passes get (0,0,0), (2,0,0)
                    // and (4,0,0).
                    CcVector3d currentTranslationVector = totalTranslationVector * i;

                    // Here the parameters are built with true as the second argument and
                    // AssignItemsEnum.None, whereas translateSelectedGeometry uses false, a zero
                    // current vector and the user's assign options.
                    var parameters = new TranslationParameters(Stamp, true, currentTranslationVector, totalTranslationVector, IsExtruding, IsKeepingParametric, IsCreatingSurfacesAfterExtruding, IsCreatingSolidsAfterExtruding, AssignItemsEnum.None);

                    foreach (GmObject currentObjectToTranslate in allSelectedGeometry.AllGeometry)
                    {
                        // GmCurves, GmSolids, GmSurfaces, GmInterfaces2d and GmInterfaces3d have no any physical properties and can not be translated directly.
                        // Physical properties are set in the children.
                        currentObjectToTranslate.Translate(parameters);
                    }

                    if (allSelectedGeometry.Points.Count > 0)
                    {
                        // A point's preview buffers are collected only if each of its dynamic
                        // meshes (its own, the curve one and the surface one) is either absent or
                        // passes IsMeshInSpace.
                        var temporaryGmPoints = allSelectedGeometry.Points.Where(p => (p.DynamicMesh == null || GmObjectConstants.IsMeshInSpace(p.DynamicMesh)) &&
                                                                                      (p.CurveDynamicMesh == null || GmObjectConstants.IsMeshInSpace(p.CurveDynamicMesh)) &&
                                                                                      (p.SurfaceDynamicMesh == null || GmObjectConstants.IsMeshInSpace(p.SurfaceDynamicMesh)));
                        tempPointBos.AddRange(temporaryGmPoints.Select(p => p.DBOData).Where(dbo => dbo != null));

                        // When extruding, the curve buffers attached to the points are collected
                        // as well and drawn with the curve preview.
                        if (IsExtruding)
                        {
                            tempCurveBos.AddRange(temporaryGmPoints.Select(p => p.CurveDBOData).Where(dbo => dbo != null));
                        }
                    }

                    if (allSelectedGeometry.Curves.Count > 0)
                    {
                        var temporaryGmCurves = allSelectedGeometry.Curves.Where(c => (c.DynamicMesh == null || GmObjectConstants.IsMeshInSpace(c.DynamicMesh)) &&
                                                                                      (c.SurfaceDynamicMesh == null || GmObjectConstants.IsMeshInSpace(c.SurfaceDynamicMesh)));

                        tempCurveBos.AddRange(temporaryGmCurves.Select(c => c.DBOData).Where(dbo => dbo != null));

                        // Surface buffers attached to curves are shown only when extruding with
                        // surface creation on; likewise, solid buffers attached to surfaces need
                        // solid creation.
                        if (IsExtruding && IsCreatingSurfacesAfterExtruding)
                        {
                            tempSurfaceBos.AddRange(temporaryGmCurves.Select(c => c.SurfaceDBOData).Where(s => s != null));
                        }
                    }

                    if (allSelectedGeometry.Surfaces.Count > 0)
                    {
                        var temporaryGmSurfaces = allSelectedGeometry.Surfaces.Where(s => (s.DynamicMesh == null || GmObjectConstants.IsMeshInSpace(s.DynamicMesh)) &&
                                                                                          (s.SolidDynamicMesh == null || GmObjectConstants.IsMeshInSpace(s.SolidDynamicMesh)));

                        tempSurfaceBos.AddRange(temporaryGmSurfaces.Select(s => s.DBOData).Where(dbo => dbo != null));

                        if (IsExtruding && IsCreatingSolidsAfterExtruding)
                        {
                            tempSolidBos.AddRange(temporaryGmSurfaces.Select(s => s.SolidDBOData).Where(ss => ss != null));
                        }
                    }

                    if (allSelectedGeometry.Solids.Count > 0)
                    {
                        // Here should be explicitly asked whether dynamic mesh exits. Because even if collection does not contain any selected solid, selected intersection may appear.
                        tempSolidBos.AddRange(allSelectedGeometry.Solids.Where(s => GmObjectConstants.IsMeshInSpace(s.DynamicMesh)).Select(ss => ss.DBOData).Where(dbo => dbo != null));
                    }

                    // 2D interfaces are drawn with the surface buffers and 3D interfaces with the
                    // solid buffers.
                    if (allSelectedGeometry.Interfaces2d.Count > 0)
                    {
                        tempSurfaceBos.AddRange(allSelectedGeometry.Interfaces2d.Where(i2d => GmObjectConstants.IsMeshInSpace(i2d.DynamicMesh)).Select(f => f.DBOData).Where(dbo => dbo != null));
                    }

                    if (allSelectedGeometry.Interfaces3d.Count > 0)
                    {
                        tempSolidBos.AddRange(allSelectedGeometry.Interfaces3d.Where(i3d => GmObjectConstants.IsMeshInSpace(i3d.DynamicMesh)).Select(f => f.DBOData).Where(dbo => dbo != null));
                    }
                }

                (_currentDBOMap[GmObjectType.Point] as PointDBO).UpdateBuffers(tempPointBos);
                (_currentDBOMap[GmObjectType.Curve] as CurveDBO).UpdateBuffers(tempCurveBos);
                (_currentDBOMap[GmObjectType.Surface] as SurfaceDBO).UpdateBuffers(tempSurfaceBos);
                (_currentDBOMap[GmObjectType.Solid] as SolidDBO).UpdateBuffers(tempSolidBos);

                CcGlobals.DisableFastMode();
            }
            else
            {
                // Outside a preview all four buffers are cleared. The indexer needs the four
                // entries that initializeDBOsIfNeeded creates, which startInteraction does before
                // the session starts.
                _currentDBOMap[GmObjectType.Point].Clear();
                _currentDBOMap[GmObjectType.Curve].Clear();
                _currentDBOMap[GmObjectType.Surface].Clear();
                _currentDBOMap[GmObjectType.Solid].Clear();
            }

            // The markers, guide line and length label are rebuilt on every update; in the
            // selection phase none are built and the label list is cleared.
            setupTemporaryDBOData();

            RaiseWasUpdated();
        }

        /// <summary>
        /// The point whose pick toggle was pressed last (StartDirectionVectorPoint or EndPoint).
        /// </summary>
        public PointExpressionsCmdData PickedPoint;

        /// <summary>
        /// A point clicked while a pick toggle is pressed becomes the point of that toggle, in
        /// either phase; otherwise a point clicked while the start or end point is located
        /// (selected through the place and select switch) becomes that point, as a click does.
        /// </summary>
        public override void ReactOnSelectionChange()
        {
            // Selection changes made by the command itself, such as the unselect in Escape, are
            // ignored.
            if (DontReactOnSelectionChange)
                return;

            // Only a focused point counts; focusing a curve or any other entity does nothing.
            GmPoint p = SelectionManager.Instance.LastFocusedEntity as GmPoint;
            if (p == null)
                return;

            // With a pick toggle pressed, the target is the point the toggle named, compared by
            // reference, in either phase. Without a toggle, the start point reacts only in the
            // start phase of the start-and-end method and the end point only in the end phase. The
            // helper then sets the point and continues, to the end-point phase after a start point
            // and to Apply after an end point.
            if (IsSelectingCoordinates ? PickedPoint == StartDirectionVectorPoint : _translationPhase == EntitiesTranslatePhases.LocatingStartPoint && Method == EntitiesTranslateMethods.StartAndEndPoint)
            {
                CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint, p, StartDirectionVectorPoint, StartPointWasSet,
                                                          StartLocatingEndPoint, StartPointWasSelected);
            }
            else if (IsSelectingCoordinates ? PickedPoint == EndPoint : _translationPhase == EntitiesTranslatePhases.LocatingEndPoint)
            {
                CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint, p, EndPoint, EndPointWasSet,
                                                          Apply, EndPointWasSelected);
            }
        }

        /// <summary>
        /// Since points can be selected, geometry that does not have dependent points will be skipped,
        /// so the transition there will not happen.
        /// </summary>
        /// <returns>Whether the phase switched.</returns>
        private bool switchToNextPhase()
        {
            // Enter in selection moves on to the start-point phase, and Enter in the start-point
            // phase moves on only for the start-and-end method. Every other case returns false, so
            // Apply goes on to translate.
            if (_translationPhase == EntitiesTranslatePhases.SelectingGeometry)
            {
                StartLocatingStartPoint();
                return true;
            }
            else if (_translationPhase == EntitiesTranslatePhases.LocatingStartPoint)
            {
                if (Method == EntitiesTranslateMethods.StartAndEndPoint)
                {
                    StartLocatingEndPoint();
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Applies the user input data.
        /// </summary>
        public override void Apply()
        {
            // Enter advances the phase only when a phase remains: Enter while locating a
            // translation vector falls through and translates at once.
            base.Apply();

            if (ActiveState.EnterWasPressed && switchToNextPhase()) return;

            // A fresh stamp is made before the points are resolved, because TryFindOrCreateGmPoint
            // takes this stamp.
            NewStamp();

            GmPoint firstPoint;
            // If the first point cannot be found or created, the method returns with the geometry
            // untouched and the phase unchanged.
            if (!StartDirectionVectorPoint.TryFindOrCreateGmPoint(Stamp, true, out firstPoint)) return;

            GmPoint secondPoint = null;
            // A second point exists only for the start-and-end method. For the other two it stays
            // null and the vector comes from firstPoint alone.
            if (EndPoint != null && Method == EntitiesTranslateMethods.StartAndEndPoint) 
            {
                if (!EndPoint.TryFindOrCreateGmPoint(Stamp, true, out secondPoint)) return;
            }

            bool newGeometryWasCreated;

            using (new WaitCursor())
            {
                // Cursor interaction is switched off during the translation and then restored to
                // its earlier value.
                var cursorInteracting = ActiveState.CursorInteracting;

                ActiveState.CursorInteracting = false;

                // A copies count of 0 means a plain move; when copying, CopiesCount copies are
                // requested.
                newGeometryWasCreated = translateSelectedGeometry(Method,
                                                                  firstPoint,
                                                                  secondPoint, 
                                                                  Distance.ValueOrExpression, 
                                                                  IsCopying ? CopiesCount : 0, 
                                                                  IsCollapsing, 
                                                                  IsExtruding, 
                                                                  IsKeepingParametric, 
                                                                  IsCreatingSurfacesAfterExtruding,
                                                                  IsCreatingSolidsAfterExtruding,
                                                                  RespectLayers,
                                                                  AssignItems,
                                                                  Stamp);

                ActiveState.CursorInteracting = cursorInteracting;
            }

            // Returns without leaving the phase when nothing was created and the session counters,
            // which add up across applies since startInteraction, are all still zero.
            if (!newGeometryWasCreated && _translatedCount == 0 && _duplicatedCount == 0 && _collapsedCount == 0)
            {
                return;
            }

            // After a translation the preview is cleared, the undo entry is saved, selection,
            // focus and highlighting are dropped, and both points are reset, so the command starts
            // over at geometry selection.
            cleanDBOsAndTempDBOs();

            SendUndoSaved(this);

            RaiseUnselectAll();
            RaiseUnfocusAll();
            RaiseUnhighlightAll();
            RaiseForceToRedraw();
            RaiseWasApplied();

            setDefaultStartPoint();
            setDefaultEndPoint();

            PreProject.Instance.NeedToSave = true;

            // The saved highest-level geometry belonged to the finished translation and is
            // released before the next selection.
            DataCenter.Instance.ReleaseSavedSelectedOnlyTheHighestGeometry();

            StartSelectingGeometry();
        }

        /// <summary>
        /// Exits this instance.
        /// </summary>
        public override void Exit()
        {
            // The summary with the three counts is not posted while a script runs.
            if (!ActiveState.Scripting)
            {
                MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _translatedCount, _duplicatedCount, _collapsedCount));
            }

            // The selection type is saved here only from the selection phase, because leaving
            // selection for a locating phase already saves it.
            if (_translationPhase == EntitiesTranslatePhases.SelectingGeometry)
            {
                this.SaveSelectionType();
            }

            // Restore settings.
            foreach (var curve in DataCenter.Instance.GmCurves)
            {
                // Curves frozen by reactOnIsExtrudingChanged are unfrozen and their tooltips
                // cleared, whatever the extruding state.
                curve.IsFrozen = false;
                curve.ToolTip = null;
            }

            DataCenter.Instance.ReleaseSavedSelectedOnlyTheHighestGeometry();

            base.Exit();
        }

        /// <summary>
        /// Starts the interaction with the user.
        /// </summary>
        protected override void startInteraction()
        {
            base.startInteraction();

            CmdHelperFunctions.CheckVisibilityOfActiveLayer();

            MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, string.Format("{0}, {1}", Commands.EnterToConfirm, Commands.EscapeToLeave)));

            // The counters and the previous point are reset at the start of every session; Apply
            // and the script-history refresh read these counts.
            _duplicatedCount = 0;
            _collapsedCount = 0;
            _translatedCount = 0;
            _previousPoint = CcPoint3d.Zero;

            setDefaultStartPoint();
            setDefaultEndPoint();

            // Solid creation is switched off in the 2D and axisymmetric space types.
            if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
            {
                IsCreatingSolidsAfterExtruding = false;
            }

            // The preview buffers are created once and reused. After both lists are cleared, the
            // preview buffers are registered as DBOs and the two marker buffers as TempDBOs.
            initializeDBOsIfNeeded();

            ClearDBOsAndTempDBOs();
            DBOs.AddRange(_currentDBOMap.Values);
            TempDBOs.Add(_tempPointDBO);
            TempDBOs.Add(_tempCurveDBO);

            this.SelectAccordingToSavedSelectionType();

            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
            PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.EntitiesTranslate);

            // The current extruding setting is applied to curve selection and freezing before
            // selection begins, because the property setter only does this when the value changes.
            reactOnIsExtrudingChanged();

            StartSelectingGeometry();
        }

        /// <summary>
        /// Processes the text entered in the command line.
        /// </summary>
        /// <param name="text">The text.</param>
        protected override void processCommandLine(string text)
        {
            GmPoint point;
            // Text that does not parse as a point is ignored, and so is any point entered outside
            // the two locating phases.
            if (!CommandLineHelper.TryParse(text, out point)) return;

            if (_translationPhase != EntitiesTranslatePhases.LocatingStartPoint && _translationPhase != EntitiesTranslatePhases.LocatingEndPoint) return;

            if (_translationPhase == EntitiesTranslatePhases.LocatingStartPoint)
            {
                // A typed start point completes the vector and distance-direction methods at once
                // through Apply; for start-and-end it moves on to the end point.
                StartDirectionVectorPoint.SetGmPoint(point);
                StartPointWasSet?.Invoke();

                switch (Method)
                {
                    case EntitiesTranslateMethods.TranslationVector:
                    case EntitiesTranslateMethods.DistanceDirection:
                        Apply();
                        break;

                    case EntitiesTranslateMethods.StartAndEndPoint:
                        StartLocatingEndPoint();
                        break;
                }
            }
            else if (_translationPhase == EntitiesTranslatePhases.LocatingEndPoint)
            {
                // A typed end point is set, announced and applied immediately.
                EndPoint.SetGmPoint(point);
                EndPointWasSet?.Invoke();
                Apply();
            }
        }

        /// <summary>
        /// Processes the click of the mouse.
        /// </summary>
        protected override void processMouseClick()
        {
            // Clicks outside the two locating phases are ignored.
            if (_translationPhase != EntitiesTranslatePhases.LocatingStartPoint && _translationPhase != EntitiesTranslatePhases.LocatingEndPoint) return;

            if (_translationPhase == EntitiesTranslatePhases.LocatingStartPoint)
            {
                // The location stored by the last Update is remembered as the previous point
                // before the phase moves on or the translation is applied.
                _previousPoint = StartDirectionVectorPoint.Location;

                switch (Method)
                {
                    case EntitiesTranslateMethods.TranslationVector:
                    case EntitiesTranslateMethods.DistanceDirection:
                        Apply();
                        break;

                    case EntitiesTranslateMethods.StartAndEndPoint:
                        StartLocatingEndPoint();
                        break;
                }
            }
            else if (_translationPhase == EntitiesTranslatePhases.LocatingEndPoint)
            {
                _previousPoint = EndPoint.Location;
                Apply();
            }
        }

        /// <summary>
        /// Creates the script data.
        /// </summary>
        /// <param name="parameter">The script parameter.</param>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<EntitiesTranslateMethods, EntitiesGroup, GmPoint, GmPoint, ValueOrExpression, int, bool,
                                   Tuple<bool, bool, bool, bool, bool, AssignItemsEnum
                                >>)
            {
                var data = parameter as Tuple<EntitiesTranslateMethods, EntitiesGroup, GmPoint, GmPoint, ValueOrExpression, int, bool,
                                            Tuple<bool, bool, bool, bool, bool, AssignItemsEnum>>;

                var method = data.Item1;
                var group = data.Item2;
                var firstPoint = data.Item3;
                var secondPoint = data.Item4;
                var distance = data.Item5;
                var copiesCount = data.Item6;
                var isCollapsing = data.Item7;
                var isExtruding = data.Rest.Item1;
                var isKeepingParametric = data.Rest.Item2;
                var isCreatingSurfaceAfterExtruding = data.Rest.Item3;
                var isCreatingSolidsAfterExtruding = data.Rest.Item4;
                var respectLayers = data.Rest.Item5;
                var assignItems = data.Rest.Item6;

                string translateOptionsScript;

                // The second point is scripted only when present, which is the start-and-end case.
                string firstPointScript = ScriptHelper.CreateScriptFromGmPoint(firstPoint, true);
                string secondPointScript = secondPoint != null ? ScriptHelper.CreateScriptFromGmPoint(secondPoint, true) : null;

                switch (method)
                {
                    // Start-and-end writes startPoint and endPoint; each flag is true for a point
                    // whose Id is below 1.
                    case EntitiesTranslateMethods.StartAndEndPoint:
                        {
                            translateOptionsScript = ConvertHelper.ToStringSeparatedByComma(new object[] { firstPointScript,
                                                                                                           secondPointScript },
                                                                                                           new string[] { "startPoint",
                                                                                                                          "endPoint" },
                                                                                                           new bool[] { firstPoint.Id < 1,
                                                                                                                        secondPoint.Id < 1 });
                        }
                        break;

                    // Distance-direction writes the distance value or expression, then the
                    // direction point, with the flag set only for the direction.
                    case EntitiesTranslateMethods.DistanceDirection:
                        {
                            var distanceScript = ScriptHelper.CreateScriptFromValueOrExpression(distance, false);
                            translateOptionsScript = ConvertHelper.ToStringSeparatedByComma(new object[] { distanceScript,
                                                                                                           firstPointScript }, 
                                                                                                           new string[] { "distance",
                                                                                                                          "direction" },
                                                                                                           new bool[] { false,
                                                                                                                        true });
                        }
                        break;

                    case EntitiesTranslateMethods.TranslationVector:
                        {
                            // The vector method writes a single translationVector entry with its
                            // flag set.
                            translateOptionsScript = ConvertHelper.ToStringSeparatedByComma(new object[] { firstPointScript },
                                                                                                           new string[] { "translationVector" },
                                                                                                           new bool[] { true });
                        }
                        break;

                    default:
                        throw new NotImplementedException();
                }
                // Copies are written when above one with extruding, or above zero without. One
                // copy with extruding is left out because TryParseScript raises the count to at
                // least 1 when extrude is set: copies 1 with extruding writes nothing, while
                // copies 1 without extruding writes it.
                if ((copiesCount > 1 && isExtruding) || (copiesCount > 0 && !isExtruding))
                {
                    translateOptionsScript = $"{translateOptionsScript}, {ConvertHelper.ToStringSeparatedByComma(new object[] { copiesCount }, new string[] { "copies" }, new bool[1])}";
                }

                // The collapse flag is always written.
                translateOptionsScript = $"{translateOptionsScript}, {ConvertHelper.ToStringSeparatedByComma(new object[] { isCollapsing }, new string[] { "collapse" }, new bool[1])}";

                if (isExtruding)
                {
                    // The extrude options appear only when extruding, and createSolids is added
                    // only in the 3D space type.
                    translateOptionsScript = $"{translateOptionsScript}, {ConvertHelper.ToStringSeparatedByComma(new object[] { isExtruding, isKeepingParametric, isCreatingSurfaceAfterExtruding }, new string[] { "extrude", "keepParametric", "createSurfaces" }, new bool[3])}";
                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                    {
                        translateOptionsScript = $"{translateOptionsScript}, {ConvertHelper.ToStringSeparatedByComma(new object[] { isCreatingSolidsAfterExtruding }, new string[] { "createSolids" })}";
                    }
                }

                // respectLayers is written only when it is off, because its parsed default is on.
                if (!respectLayers)
                {
                    translateOptionsScript = $"{translateOptionsScript}, {ConvertHelper.ToStringSeparatedByComma(new object[] { respectLayers }, new string[] { "respectLayers" })}";
                }

                // The selected group is appended as the script body by ScriptHelper.
                translateOptionsScript += ScriptHelper.CreateScriptBodyFromSelectedGeometryGroup(group);

                // Assign items are written only when they differ from the default of all three
                // flags. Each set flag is listed by name and an empty set is written as None, so
                // ElementTypes with Analysis writes those two names.
                if (assignItems != (AssignItemsEnum.ElementTypes | AssignItemsEnum.FEMeshParams | AssignItemsEnum.Analysis))
                {
                    var assignItemsOptions = new List<string>();
                    if (assignItems.HasFlag(AssignItemsEnum.ElementTypes)) assignItemsOptions.Add(AssignItemsEnum.ElementTypes.ToString());
                    if (assignItems.HasFlag(AssignItemsEnum.FEMeshParams)) assignItemsOptions.Add(AssignItemsEnum.FEMeshParams.ToString());
                    if (assignItems.HasFlag(AssignItemsEnum.Analysis)) assignItemsOptions.Add(AssignItemsEnum.Analysis.ToString());
                    if (assignItemsOptions.Count == 0) assignItemsOptions.Add(AssignItemsEnum.None.ToString());

                    translateOptionsScript = $"{translateOptionsScript}, {ConvertHelper.ToStringSeparatedByComma(new object[] { ConvertHelper.ToStringSeparatedByComma(assignItemsOptions.ToArray()) }, new string[] { "assignItems" }, new bool[] { true })}";
                }

                // The script is named after this class.
                return ScriptManager.CreateScript(this.GetType().Name, translateOptionsScript);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Parses the properties, which where set by the user in the textbox.
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <param name="result">The result.</param>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // The script supplies exactly 19 arguments; any other count fails without a result.
            if (args.Length == 19)
            {
                EntitiesGroup group = new EntitiesGroup();

                // The command name used in error messages is looked up from the map; if it is
                // missing, execution breaks into an attached debugger.
                if (!CommandMap.TryGetKey("EntitiesTranslateCommand", out string command))
                {
                    Debugger.Break();
                }

                // Arguments are read in a fixed order: start point, end point, distance,
                // direction, translation vector, copies, collapse, extrude, keep parametric,
                // create surfaces, create solids and respect layers, then the geometry group and
                // finally the assign items. A null argument keeps that option's default.
                int nextArgumentIndex = 0;

                GmPoint firstPoint = null;
                if (args[nextArgumentIndex] != null && !ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[nextArgumentIndex], false, out firstPoint))
                {
                    return false;
                }
                nextArgumentIndex++;

                GmPoint secondPoint = null;
                if (args[nextArgumentIndex] != null && !ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[nextArgumentIndex], false, out secondPoint))
                {
                    return false;
                }
                nextArgumentIndex++;


                ValueOrExpression distance = null;
                GmPoint direction = null;
                if (args[nextArgumentIndex] != null)
                {
                    // The distance is evaluated as a value or an expression. When it is given, a
                    // direction is required, and a missing one is reported as an error.
                    if (!EntityParserHelper.TryParseValueOrExpression(args[nextArgumentIndex].ToInvariantString(), out double result1, out var expression, out _, MessageDisplayType.MLCenter))
                    {
                        return false;
                    }

                    distance = new ValueOrExpression(result1, expression);

                    if (args[nextArgumentIndex + 1] == null)
                    {
                        RegularMessages.ErrorRequiredParameterNotFound(command, "direction");
                        return false;
                    }

                    if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[nextArgumentIndex + 1], true, out direction))
                    {
                        return false;
                    }
                }
                // The two increments skip the distance and direction slots together, whether or
                // not a distance was given, so the translation vector is always read at index 4.
                nextArgumentIndex++;
                nextArgumentIndex++;


                GmPoint translationVector = null;
                if (args[nextArgumentIndex] != null && !ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[nextArgumentIndex], true, out translationVector))
                {
                    return false;
                }
                nextArgumentIndex++;


                int copiesCount = 0;
                if (args[nextArgumentIndex] != null)
                {
                    if (!EntityParserHelper.TryParseValueOrExpression(args[nextArgumentIndex].ToInvariantString(), out double result1, out var expression, out _, MessageDisplayType.MLCenter))
                    {
                        return false;
                    }

                    // The evaluated count, taken from the expression when there is one, is raised
                    // by the zero tolerance before truncation. A result just under a whole number,
                    // within that tolerance, therefore still counts as that number, while 2.5
                    // becomes 2.
                    copiesCount = (int)((expression?.Result ?? result1) + CcSettings.ZeroTolerance);
                }
                nextArgumentIndex++;


                bool isCollapsing = false;
                if (args[nextArgumentIndex] != null && !ParserHelper.TryParse(args[nextArgumentIndex].ToString(), out isCollapsing))
                {
                    return false;
                }
                nextArgumentIndex++;


                bool isExtruding = false;
                if (args[nextArgumentIndex] != null && !ParserHelper.TryParse(args[nextArgumentIndex].ToString(), out isExtruding))
                {
                    return false;
                }
                // Extruding needs at least one copy, so a missing or zero copies count becomes 1.
                if (isExtruding && copiesCount < 1)
                {
                    copiesCount = 1;
                }
                nextArgumentIndex++;


                // Keep parametric, create surfaces, create solids and respect layers default to
                // true when their argument is null.
                bool keepParametric = true;
                if (args[nextArgumentIndex] != null && !ParserHelper.TryParse(args[nextArgumentIndex].ToString(), out keepParametric))
                {
                    return false;
                }
                nextArgumentIndex++;


                bool createSurface = true;
                if (args[nextArgumentIndex] != null && !ParserHelper.TryParse(args[nextArgumentIndex].ToString(), out createSurface))
                {
                    return false;
                }
                nextArgumentIndex++;

                
                bool createSolid = true;
                // Create solids is parsed only if the project's space type offers solids;
                // otherwise it stays true whatever was passed, and its slot is still skipped.
                if (GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(GmObjectType.Solid) &&
                    args[nextArgumentIndex] != null && !ParserHelper.TryParse(args[nextArgumentIndex].ToString(), out createSolid))
                {
                    return false;
                }
                nextArgumentIndex++;

                
                bool respectLayers = true;
                if (args[nextArgumentIndex] != null && !ParserHelper.TryParse(args[nextArgumentIndex].ToString(), out respectLayers))
                {
                    return false;
                }
                nextArgumentIndex++;


                // The group filler reads the geometry arguments from the current index and moves
                // the index past them.
                ScriptHelper.FillGeometryGroupAccordingToScriptArguments(group, args, ref nextArgumentIndex);


                // When extruding, curves that fail the extrusion predicate are dropped from the
                // group, matching the selection filter that reactOnIsExtrudingChanged sets.
                if (isExtruding && group.Curves != null)
                {
                    group.Curves = group.Curves.Where(c => GmObjectConstants.Curve_Extrusion(c)).ToList();
                }

                // One more slot is skipped before the assign items are read.
                nextArgumentIndex++;


                // Without an argument all three assign flags are set; a given list replaces that
                // set with the OR of its items, so an empty list gives None.
                AssignItemsEnum assignItems = AssignItemsEnum.ElementTypes | AssignItemsEnum.FEMeshParams | AssignItemsEnum.Analysis;
                if (args[nextArgumentIndex] != null)
                {
                    if (!ConvertHelper.TryIronPythonListToStandardArray<AssignItemsEnum>(args[nextArgumentIndex], out var assignItemsArray))
                    {
                        return false;
                    }

                    assignItems = AssignItemsEnum.None;

                    foreach (var item in assignItemsArray)
                    {
                        assignItems |= item;
                    }
                }


                // The method follows from the arguments given, in this order of precedence: start
                // and end points, then distance with direction, then translation vector. For
                // example, a start point with a translation vector but no end point uses the
                // vector method and drops the start point. When none of the three forms is
                // complete, an error names them.
                var translationMethod = EntitiesTranslateMethods.StartAndEndPoint;
                GmPoint finalFirstPoint = null;
                GmPoint finalSecondPoint = null;

                if (firstPoint != null && secondPoint != null)
                {
                    translationMethod = EntitiesTranslateMethods.StartAndEndPoint;
                    finalFirstPoint = firstPoint;
                    finalSecondPoint = secondPoint;
                }
                else if (distance != null && direction != null)
                {
                    translationMethod = EntitiesTranslateMethods.DistanceDirection;
                    // For the distance-direction and vector methods the direction or vector
                    // travels as the first point, as Apply does with StartDirectionVectorPoint.
                    finalFirstPoint = direction;
                }
                else if (translationVector != null)
                {
                    translationMethod = EntitiesTranslateMethods.TranslationVector;
                    finalFirstPoint = translationVector;
                }
                else
                {
                    string translationMethodParameters = "(startPoint, endPoint), (distance, direction), (translationVector)";
                    RegularMessages.ErrorUndefinedParametersInScript(command, translationMethodParameters);
                    return false;
                }

                result = new Tuple<EntitiesTranslateMethods, EntitiesGroup, GmPoint, GmPoint, ValueOrExpression, int, bool, Tuple<bool, bool, bool, bool, bool, AssignItemsEnum>>(
                                translationMethod,
                                group,
                                finalFirstPoint,
                                finalSecondPoint,
                                distance,
                                copiesCount,
                                isCollapsing,
                                new Tuple<bool, bool, bool, bool, bool, AssignItemsEnum>(
                                            isExtruding,
                                            keepParametric,
                                            createSurface,
                                            createSolid,
                                            respectLayers,
                                            assignItems
                                ));

                return true;
            }
            result = null;
            return false;
        }
        #endregion


        #region Public properties

        /// <summary>
        /// Gets the translation phase.
        /// </summary>
        public EntitiesTranslatePhases TranslationPhase
        {
            get { return _translationPhase; }
        }

        /// <summary>
        /// Chosen Method.
        /// </summary>
        public EntitiesTranslateMethods Method
        {
            get { return _method; }
            set
            {
                // Changing the method does not update the prompt or the phase;
                // showPromptIfPlacingStartPoint and StartLocatingStartPoint read it when the
                // start-point phase begins.
                if (_method != value)
                {
                    _method = value;
                }
            }
        }

        /// <summary>
        /// Is Copying.
        /// </summary>
        public bool IsCopying;

        /// <summary>
        /// Is Extruding.
        /// </summary>
        public bool IsExtruding
        {
            get
            {
                return _isExtruding;
            }

            set
            {
                // Only an actual change reapplies the curve filtering and freezing in
                // reactOnIsExtrudingChanged.
                if (_isExtruding != value)
                {
                    _isExtruding = value;
                    reactOnIsExtrudingChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the selection type, which was saved while geometry was selected.
        /// </summary>
        public SelectionEntityType SavedSelectionType { get; set; }

        /// <summary>
        /// Is Collapsing.
        /// </summary>
        public bool IsCollapsing = true;

        /// <summary>
        /// A set of option which can used be to set the way new geometry is assigned to exising one.
        /// </summary>
        public AssignItemsEnum AssignItems = AssignItemsEnum.ElementTypes | AssignItemsEnum.FEMeshParams | AssignItemsEnum.Analysis;

        /// <summary>
        /// The previous point, which is used for validation of the values, entered with command line.
        /// </summary>
        private CcPoint3d _previousPoint = CcPoint3d.Zero;

        /// <summary>
        /// Count of copies of the selected geometry.
        /// </summary>
        public int CopiesCount = 1;

        /// <summary>
        /// Making of surfaces after dragging makes sense only if surfaces themselves are dragged and if curves were dragged while "Create surfaces" flag is enabled.
        /// </summary>
        public bool IsCreatingSurfacesAfterExtruding = true;

        /// <summary>
        /// Making of solids after dragging makes sense only if surfaces themselves are dragged and if surfaces were dragged while "Create solids" flag is enabled.
        /// </summary>
        public bool IsCreatingSolidsAfterExtruding = true;

        /// <summary>
        /// If creating surfaces after extruding is checked, this option allows to control "parametricity" of the resulting objects.
        /// </summary>
        public bool IsKeepingParametric = true;

        /// <summary>
        /// Since extrusion is currently possible only in 2D, this option makes sense only there.
        /// </summary>
        public bool RespectLayers = true;

        /// <summary>
        /// Switches the mode of the command to geometry selection.
        /// </summary>
        public void StartSelectingGeometry()
        {
            // In the selection phase the cursor point is hidden, automatic switching between
            // placing and selecting points is off, the selection type can change, and the
            // previously saved selection type is restored.
            _translationPhase = EntitiesTranslatePhases.SelectingGeometry;
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
            ActiveState.DrawPointUnderCursor = false;
            
            ShowPrompt(_selectGeometryPrompt);
            SelectionManager.Instance.SetCanChangeSelectionEntityType(true);
            Scene.ControlMode = SceneControlMode.SelectPre;

            this.SelectAccordingToSavedSelectionType();
            RaiseUnfocusAll();
            RaiseForceToRedraw();
            RaiseGeometrySelectingWasStarted();
        }

        /// <summary>
        /// Switches the mode of the command from translation to start point locating.
        /// </summary>
        public void StartLocatingStartPoint()
        {
            // The previous phase decides whether the selection type must be saved before selection
            // is restricted to points.
            var oldPhase = _translationPhase;

            _translationPhase = EntitiesTranslatePhases.LocatingStartPoint;
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.DrawPointUnderCursor = true;
            
            showPromptIfPlacingStartPoint();

            if (oldPhase == EntitiesTranslatePhases.SelectingGeometry)
            {
                this.SaveSelectionType();
            }

            // While locating, only points can be selected and the scene is put into placing mode.
            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            Scene.ControlMode = SceneControlMode.Place;

            if (_method != EntitiesTranslateMethods.StartAndEndPoint)
            {
                // When translating by a direction and distance or translating by a vector, it is undesirable to select internal points of re-built curves, because it leads to undesirable non-parametric curves.
                DataCenter.Instance.SaveSelectedOnlyTheHighestGeometry();
            }

            RaiseUnfocusAll();
            RaiseForceToRedraw();

            // Listeners are told that the start-point phase has begun.
            StartPointLocatingWasStarted?.Invoke(this, null);
        }

        /// <summary>
        /// Switches the mode of the command from start point locating to end point locating.
        /// </summary>
        public void StartLocatingEndPoint()
        {
            // Entering from selection saves the selection type, as the start-point phase does.
            var oldPhase = _translationPhase;

            _translationPhase = EntitiesTranslatePhases.LocatingEndPoint;
            ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = true;
            ActiveState.DrawPointUnderCursor = true;

            ShowPrompt(_locateEndPointPrompt);

            if (oldPhase == EntitiesTranslatePhases.SelectingGeometry)
            {
                this.SaveSelectionType();
            }

            SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Points);
            Scene.ControlMode = SceneControlMode.Place;

            // The highest-level geometry of the current selection is saved for every method here;
            // in the start-point phase this happens only for the vector and distance-direction
            // methods.
            DataCenter.Instance.SaveSelectedOnlyTheHighestGeometry();

            RaiseUnfocusAll();
            RaiseForceToRedraw();

            // Listeners are told that the end-point phase has begun.
            EndPointLocatingWasStarted?.Invoke(this, null);
        }

        #endregion


        #region Non-Public methods

        /// <summary>
        /// Executes the command with the data parsed from a script.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            // The tuple comes from TryParseScript, and its items are in the same order that
            // ToScript reads.
            var data = parameter as Tuple<EntitiesTranslateMethods, EntitiesGroup, GmPoint, GmPoint, ValueOrExpression, int, bool,
                                            Tuple<bool, bool, bool, bool, bool, AssignItemsEnum>>;

            var method = data.Item1;
            var group = data.Item2;
            var firstPoint = data.Item3;
            var secondPoint = data.Item4;
            var distance = data.Item5;
            var copiesCount = data.Item6;
            var isCollapsing = data.Item7;
            var isExtruding = data.Rest.Item1;
            var isKeepingParametric = data.Rest.Item2;
            var isCreatingSurfaces = data.Rest.Item3;
            var isCreatingSolids = data.Rest.Item4;
            var respectLayers = data.Rest.Item5;
            var assignItems = data.Rest.Item6;

            // The preview buffers are created if a script runs before any interactive session, so
            // the calls that index the map find all four entries.
            initializeDBOsIfNeeded();

            // The script's group replaces the current selection, because the translation works on
            // the selected geometry.
            DataCenter.Instance.UnselectAll();
            foreach (var geometry in group.AllGeometry)
            {
                geometry.Select();
            }

            // The script's own stamp is used instead of a new one, and the parsed copies count is
            // passed through, where zero means no copies.
            translateSelectedGeometry(method,
                                      firstPoint,
                                      secondPoint,
                                      distance,
                                      copiesCount,
                                      isCollapsing,
                                      isExtruding, 
                                      isKeepingParametric,
                                      isCreatingSurfaces,
                                      isCreatingSolids,
                                      respectLayers,
                                      assignItems,
                                      ActiveState.StampOfScriptExecuteCommand);

            //Restore default values.
            StartDirectionVectorPoint.UnlockAll();
            // Both points are unlocked again and the command exits after the script has run.
            EndPoint.UnlockAll();

            Exit();
        }

        /// <summary>
        /// Does everything related to both extruding options change.
        /// </summary>
        private void reactOnIsExtrudingChanged()
        {
            if (IsExtruding)
            {
                // While extruding, the selection predicate admits only curves that pass
                // Curve_Extrusion.
                ActiveState.SelectPredicate = GmObjectConstants.Curve_Extrusion;

                // Unfocus and unselect all curves that can not be extruded.
                bool somethingChanged = false;
                // Each non-extrudable curve is unselected and frozen, and gets the cursor message
                // text as its tooltip when there is one. A redraw is requested only if some
                // unselect reported a change.
                foreach (var curve in DataCenter.Instance.GmCurves.Where(c => !GmObjectConstants.Curve_Extrusion(c)))
                {
                    somethingChanged |= curve.Unselect();

                    curve.IsFrozen = true;
                    curve.ToolTip = ActiveState.CursorMessage != null ? ActiveState.CursorMessage.Item2 : null;
                }

                if (somethingChanged)
                {
                    RaiseForceToRedraw();
                }
            }
            else
            {
                // Turning extruding off removes the predicate and unfreezes every curve.
                ActiveState.SelectPredicate = null;

                // Restore settings.
                foreach (var curve in DataCenter.Instance.GmCurves)
                {
                    curve.IsFrozen = false;
                    curve.ToolTip = null;
                }
            }
        }

        /// <summary>
        /// Sets coordinates of the PointStart to the default.
        /// </summary>
        private void setDefaultStartPoint()
        {
            // The start point and the distance are zeroed and unlocked together, because the
            // distance is start-phase input of the distance-direction method. The event lets
            // listeners show the reset values.
            StartDirectionVectorPoint.SetAsZero();
            StartDirectionVectorPoint.UnlockAll();
            Distance.SetZero();
            Distance.IsLocked = false;

            StartPointWasSet?.Invoke();
        }

        /// <summary>
        /// Sets coordinates of the PointEnd to the default.
        /// </summary>
        private void setDefaultEndPoint()
        {
            // The end point is zeroed and unlocked, and listeners are notified.
            EndPoint.SetAsZero();
            EndPoint.UnlockAll();

            EndPointWasSet?.Invoke();
        }

        /// <summary>
        /// Updates data of _tempCurveDBO and _tempPointDBO, which are used to highlight selected points and selected curves of the selected geometry, which tend to create new points or make new curves.
        /// </summary>
        private void setupTemporaryDBOData()
        {
            CurveBOData curveBOData = null;
            PointBOData pointBOData = null;

            // The label list is cleared on every call, so no label remains in the selection phase.
            TempText.Clear();

            if (_translationPhase != EntitiesTranslatePhases.SelectingGeometry)
            {
                string viewCoordinatesFormat = ProjectSettings.Instance.ViewCoordinatesFormat;

                switch (_method)
                {
                    case EntitiesTranslateMethods.StartAndEndPoint:

                        // In the start phase of start-and-end only the start marker is drawn.
                        if (_translationPhase == EntitiesTranslatePhases.LocatingStartPoint)
                        {
                            pointBOData = new PointBOData();
                            pointBOData.PointsVertices = new Vector3[] { StartDirectionVectorPoint.Location.ToVector3() };
                        }
                        else
                        {
                            pointBOData = new PointBOData();

                            // The start marker is drawn only when the start point is not bound to
                            // an existing GmPoint; the end marker is always drawn.
                            if (StartDirectionVectorPoint.GmPoint == null)
                            {
                                pointBOData.PointsVertices = new Vector3[] { StartDirectionVectorPoint.Location.ToVector3(), EndPoint.Location.ToVector3() };
                            }
                            else
                            {
                                pointBOData.PointsVertices = new Vector3[] { EndPoint.Location.ToVector3() };
                            }

                            curveBOData = new CurveBOData();
                            curveBOData.LinesVertices = new Vector3[] { StartDirectionVectorPoint.Location.ToVector3(), EndPoint.Location.ToVector3() };
                            curveBOData.LinesIndices = new int[] { 0, 1 };

                            // The line from start to end is labelled with its length at its
                            // midpoint, using the project's coordinate format: start (0,0,0) and
                            // end (3,4,0) give the label 5 at (1.5,2,0).
                            var middlePoint = (StartDirectionVectorPoint.Location + EndPoint.Location) / 2;

                            TempText.Add((middlePoint, $"{(StartDirectionVectorPoint.Location - EndPoint.Location).Length.ToInvariantString(viewCoordinatesFormat)}"));
                        }
                        break;

                    case EntitiesTranslateMethods.TranslationVector:
                        // For the vector method the guide runs from the selection centroid to the
                        // centroid plus the vector and is labelled with the vector's length.
                        var centroid = getCentroidOfSelectedGeometry();
                        var endPoint = centroid + StartDirectionVectorPoint.Location;

                        pointBOData = new PointBOData();
                        pointBOData.PointsVertices = new Vector3[] { centroid.ToVector3(), endPoint.ToVector3() };

                        curveBOData = new CurveBOData();
                        curveBOData.LinesVertices = new Vector3[] { centroid.ToVector3(), endPoint.ToVector3() };
                        curveBOData.LinesIndices = new int[] { 0, 1 };

                        TempText.Add(((centroid + endPoint) / 2, $"{((CcVector3d)StartDirectionVectorPoint.Location).Length.ToInvariantString(viewCoordinatesFormat)}"));
                        break;

                    case EntitiesTranslateMethods.DistanceDirection:
                        // For distance-direction the guide ends at the centroid plus the distance
                        // along the unit direction. The label shows the evaluated distance rather
                        // than a measured length, so a negative distance is shown as negative.
                        centroid = getCentroidOfSelectedGeometry();
                        endPoint = centroid + Distance.Result * ((CcVector3d)StartDirectionVectorPoint.Location).ToUnitVector();

                        pointBOData = new PointBOData();
                        pointBOData.PointsVertices = new Vector3[] { centroid.ToVector3(), endPoint.ToVector3() };

                        curveBOData = new CurveBOData();
                        curveBOData.LinesVertices = new Vector3[] { centroid.ToVector3(), endPoint.ToVector3() };
                        curveBOData.LinesIndices = new int[] { 0, 1 };

                        TempText.Add(((centroid + endPoint) / 2, $"{Distance.Result.ToInvariantString(viewCoordinatesFormat)}"));
                        break;
                }
            }

            // Both marker buffers are always updated, with null data where nothing was built.
            _tempCurveDBO.UpdateBuffers(curveBOData);
            _tempPointDBO.UpdateBuffers(pointBOData);
        }

        /// <summary>
        /// Cleans all geometric buffers and temporary translation buffers, so the memory is saved.
        /// Should be called before activating external editors.
        /// </summary>
        private void cleanDBOsAndTempDBOs()
        {
            // The map stays empty until initializeDBOsIfNeeded runs, and indexing a missing key
            // would throw, so the four buffers are cleared only once they exist.
            if (_currentDBOMap.Count > 0)
            {
                _currentDBOMap[GmObjectType.Point].Clear();
                _currentDBOMap[GmObjectType.Curve].Clear();
                _currentDBOMap[GmObjectType.Surface].Clear();
                _currentDBOMap[GmObjectType.Solid].Clear();
            }
            _tempPointDBO.Clear();
            _tempCurveDBO.Clear();
        }

        /// <summary>
        /// Shows different prompts, depending on which method is chosen.
        /// </summary>
        private void showPromptIfPlacingStartPoint()
        {
            // The prompt follows the chosen method; an unknown method throws.
            switch (Method)
            {
                case EntitiesTranslateMethods.StartAndEndPoint:
                    ShowPrompt(_locateStartPointPrompt);
                    break;

                case EntitiesTranslateMethods.TranslationVector:
                    ShowPrompt(_locateVectorPrompt);
                    break;

                case EntitiesTranslateMethods.DistanceDirection:
                    ShowPrompt(_locateDistanceAndDirectionPrompt);
                    break;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Initializes a new DBOs if it needs.
        /// </summary>
        private void initializeDBOsIfNeeded()
        {
            // Each missing entry is created and existing buffers are kept, so repeated sessions
            // reuse the same instances.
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
        /// Gets selected gm-objects and translates them according to the new start point and end point coordinates.
        /// </summary>
        /// <returns>Whether new geometry was created.</returns>
        private bool translateSelectedGeometry(EntitiesTranslateMethods method, GmPoint firstPoint, GmPoint secondPoint, ValueOrExpression distance, int copiesCount, bool isCollapsing, bool isExtruding, bool keepParametric, bool createSurfaces, bool createSolids, bool respectLayers, AssignItemsEnum assignItems, CommandStamp stamp)
        {
            var approximateNumberOfNewPoints = 0;

            // The demo-mode check uses an estimate of copies times selected-or-dependent points,
            // so 3 copies of 10 points gives 30. Without copies the estimate is 0, and
            // intersections and new points are not counted.
            if (copiesCount > 0)
            {
                approximateNumberOfNewPoints = copiesCount * DataCenter.Instance.SelectedOrDependentGmPoints.Count();
            }

            // No checking for intersections and new points.
            if (!DataCenter.CheckDemoModeLimits(approximateNumberOfNewPoints))
            {
                // Exceeding the limit returns false before anything is moved.
                return false;
            }

            CcVector3d totalTranslationVector;
            if (method == EntitiesTranslateMethods.StartAndEndPoint)
            {
                // The vector is computed as in Update: end minus start, the distance times the
                // unit direction, or the vector point itself.
                totalTranslationVector = secondPoint.Location - firstPoint.Location;
            }
            else if (method == EntitiesTranslateMethods.DistanceDirection)
            {
                CcVector3d normalized = ((CcVector3d)firstPoint.Location).ToUnitVector();
                // Each component is multiplied separately, which gives the same result as scaling
                // the unit vector.
                totalTranslationVector = new CcVector3d(distance.Result * normalized.X, distance.Result * normalized.Y, distance.Result * normalized.Z);
            }
            else if (method == EntitiesTranslateMethods.TranslationVector)
            {
                totalTranslationVector = (CcVector3d)firstPoint.Location;
            }
            else
            {
                throw new NotImplementedException();
            }

            // The final parameters carry a zero current vector and the full vector, together with
            // the caller's extruding, parametric, surface, solid and assign options.
            var dragParameters = new TranslationParameters(stamp, false, CcVector3d.Zero, totalTranslationVector, isExtruding, keepParametric, createSurfaces, createSolids, assignItems);

            // The message log is active only while the transform runs.
            CcMessageLog.Active = true;

            EntitiesGroup transformedGroup;

            // The helper transforms the selection, copying when the copies count is positive, and
            // adds to the three session counters by reference. It also returns the group that was
            // transformed, which is then recorded in the script.
            var newGeometryWasCreated = CmdHelperFunctions.TransformSelectedGeometry(this, 
                                                                                     dragParameters,
                                                                                     copiesCount > 0,
                                                                                     copiesCount,
                                                                                     isCollapsing,
                                                                                     respectLayers,
                                                                                     ref _translatedCount,
                                                                                     ref _duplicatedCount,
                                                                                     ref _collapsedCount,
                                                                                     out transformedGroup);

            CcMessageLog.Active = false;

            // A script is added to the history when any session counter is above zero; it records
            // the transformed group rather than the original selection.
            if (_translatedCount > 0 || _duplicatedCount > 0 || _collapsedCount > 0)
            {
                // Refresh script preview.
                string script = ToScript(new Tuple<EntitiesTranslateMethods, EntitiesGroup, GmPoint, GmPoint, ValueOrExpression, int, bool,
                                                   Tuple<bool, bool, bool, bool, bool, AssignItemsEnum
                                                >>(method,
                                                   transformedGroup,
                                                   firstPoint,
                                                   secondPoint,
                                                   distance,
                                                   copiesCount,
                                                   isCollapsing,
                                                   new Tuple<bool, bool, bool, bool, bool, AssignItemsEnum>(
                                                               isExtruding,
                                                               keepParametric,
                                                               createSurfaces,
                                                               createSolids,
                                                               respectLayers,
                                                               assignItems
                                                   )));
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }

            return newGeometryWasCreated;
        }

        #endregion
    }
}
