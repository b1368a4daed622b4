/*
 * Static helpers shared by the preprocessor's interactive geometry commands. One group feeds a
 * command's point input (a PointExpressionsCmdData with X/Y/Z view models) from mouse moves,
 * viewport picks, typed point ids, command-line text and Escape, and always respects the per-axis
 * locks. A second group copies, separates, collapses, translates, rotates, scales, extrudes or
 * revolves the selected geometry: it saves affected objects under the command stamp, runs
 * CcGeometryOrganizer and BrepConverter, rebuilds render objects, and reports counts. Each of
 * these runs inside a CcMessageLog batch that is ended before sendMessage reads its counters. The
 * rest reports log errors and warnings, turns extruded, revolved and ruled surfaces into planar or
 * trimmed ones, maps analysis types to modules, and offers to reuse existing points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.UserInterface;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Graphics;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.ObjectModel;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.GlobalParameters;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Holds no state of its own. Everything shared between calls lives in ActiveState, DataCenter,
    /// SelectionManager, PreWindowManager and the ref/out arguments the caller keeps between calls.
    /// </summary>
    public static class CmdHelperFunctions
    {
        #region Point from input in view or relative zone
        /// <summary>
        /// Copies each axis of newCoords into coords when the matching fixedCoords flag is false.
        /// fixedCoords is read at indices 0, 1 and 2 as X, Y and Z, so it needs at least three
        /// entries. Returns true when at least one axis was free, and false when all three are
        /// fixed and coords is untouched. Example: fixed {true,false,false}, coords (1,2,3),
        /// newCoords (7,8,9) gives (1,8,9) and true.
        /// </summary>
        public static bool SetOnlyUnfixedCoordinates(ref CcPoint3d coords, CcPoint3d newCoords, bool[] fixedCoords)
        {
            if (!fixedCoords[0]) coords.X = newCoords.X;
            if (!fixedCoords[1]) coords.Y = newCoords.Y;
            if (!fixedCoords[2]) coords.Z = newCoords.Z;

            if (!fixedCoords[0] || !fixedCoords[1] || !fixedCoords[2])
                return true;

            return false;
        }

        /// <summary>
        /// Applies the same rule to command point data, whose lock flags live on each axis. When
        /// all three axes are locked it returns false and changes nothing. Otherwise it writes only
        /// the unlocked axes and returns true, even if the new numbers equal the old ones. It does
        /// not touch the GmPoint link, so callers that want the input detached from a model point
        /// must clear it themselves, as UpdatePointAfterMouseMove does.
        /// </summary>
        public static bool SetOnlyUnfixedCoordinates(PointExpressionsCmdData point, CcPoint3d coordsToSet)
        {
            if (point.ValueOrExpressionX.IsLocked && point.ValueOrExpressionY.IsLocked && point.ValueOrExpressionZ.IsLocked)
            {
                return false;
            }
            if (!point.ValueOrExpressionX.IsLocked)
            {
                point.ValueOrExpressionX.Value = coordsToSet.X;
                // Clearing the expression turns this axis into a plain number. Otherwise the
                // expression would still drive the axis and could override the value just written.
                // Locked axes keep both their value and their expression.
                point.ValueOrExpressionX.ExpressionObject = null;
            }
            if (!point.ValueOrExpressionY.IsLocked)
            {
                point.ValueOrExpressionY.Value = coordsToSet.Y;
                point.ValueOrExpressionY.ExpressionObject = null;
            }
            if (!point.ValueOrExpressionZ.IsLocked)
            {
                point.ValueOrExpressionZ.Value = coordsToSet.Z;
                point.ValueOrExpressionZ.ExpressionObject = null;
            }
            return true;
        }
        #endregion

        #region Point from selection in viewport or control zone or from command line
        /// <summary>
        /// Handles a point id typed for one point input. Blank or whitespace text detaches the
        /// input from any model point. Otherwise the text must parse as an int and name an existing
        /// GmPoint. A parse failure is reported in the message-center line and an unknown id in a
        /// box, and either one returns without changes. A newly chosen point is attached, its three
        /// values and expressions are copied into the view models, all three axes are locked, and
        /// the viewports are redrawn.
        /// </summary>
        public static void ProcessPointId(PointExpressionsCmdData cmdPointId, string newPointIdString, InteractiveCommand command,
           ParametricInputViewModel pointXViewModel, ParametricInputViewModel pointYViewModel, ParametricInputViewModel pointZViewModel)
        {
            if (String.IsNullOrWhiteSpace(newPointIdString))
            {
                GmPoint previousGmPoint = cmdPointId.GmPoint;
                cmdPointId.GmPoint = null;
                // The comparison runs after the field was cleared, so it is true only when a point
                // was attached before. Clearing an already empty input therefore causes no redraw.
                if (previousGmPoint != cmdPointId.GmPoint)
                {
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                }
                return;
            }
            int newId;
            bool newIsParsed = ParserHelper.TryParse(newPointIdString, out newId, MessageDisplayType.MLCenter, true);
            if (!newIsParsed) return;

            if (!FindHelper.TryFindEntity(newId, DataCenter.Instance.GmPoints, out GmPoint newGmPoint, MessageDisplayType.Box, false)) return;

            // Re-entering the id of the point that is already attached skips the view-model update
            // and the redraw.
            if (cmdPointId.GmPoint == null || cmdPointId.GmPoint != newGmPoint)
            {
                cmdPointId.GmPoint = newGmPoint;
                pointXViewModel.SetValueAndExpression(newGmPoint.ValueOrExpressionX.Value, newGmPoint.ValueOrExpressionX.ExpressionObject);
                pointYViewModel.SetValueAndExpression(newGmPoint.ValueOrExpressionY.Value, newGmPoint.ValueOrExpressionY.ExpressionObject);
                pointZViewModel.SetValueAndExpression(newGmPoint.ValueOrExpressionZ.Value, newGmPoint.ValueOrExpressionZ.ExpressionObject);
                // Locking all three axes after copying keeps mouse moves and
                // SetOnlyUnfixedCoordinates from overwriting coordinates that now come from the
                // chosen point.
                pointXViewModel.IsLocked = true;
                pointYViewModel.IsLocked = true;
                pointZViewModel.IsLocked = true;
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        /// <summary>
        /// Toggles a mode in which coordinates are picked from an existing point, driven by the
        /// RichCommand's checked state. On check, it saves the current selection filter, selection
        /// limit, scene control mode and two ActiveState flags into selectPointProperties, which is
        /// passed by ref so the caller keeps the saved values. It then switches to selecting one
        /// point at a time, with automatic place/select switching and under-cursor drawing off. On
        /// uncheck it restores the saved values. Viewports are redrawn in both cases.
        /// </summary>
        public static void SelectPointCoordinates(InteractiveCommand interactiveCommand, RichCommand selectPointCommand, ref SelectPointProperties selectPointProperties)
        {
            if (selectPointCommand.IsChecked)
            {
                interactiveCommand.IsSelectingCoordinates = true;
                // Initialized marks the saved values as valid. Unchecking without an earlier check
                // then skips the restore branch instead of applying default values.
                selectPointProperties.Initialized = true;
                selectPointProperties.SelectionEntityType = SelectionManager.Instance.SelectionEntityType;
                selectPointProperties.MaxNumberOfSelectedEntities = SelectionManager.Instance.MaxNumberOfSelectedEntities;
                selectPointProperties.ControlMode = AtenaStudio.Graphics.Scene.ControlMode;
                selectPointProperties.AutoSwitchPlaceAndSelect = ActiveState.AutoSwitchBetweenPlaceAndSelectPoint;
                selectPointProperties.DrawPointUnderCursor = ActiveState.DrawPointUnderCursor;
                AtenaStudio.Graphics.Scene.ControlMode = SceneControlMode.SelectPre;
                // Restricting selection to points and capping it at one entity makes a single
                // click yield exactly one point to copy coordinates from.
                SelectionManager.Instance.SelectOnly(SelectionEntityType.Points, true);
                SelectionManager.Instance.MaxNumberOfSelectedEntities = 1;
                ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
                ActiveState.DrawPointUnderCursor = false;
            }
            else if (selectPointProperties.Initialized)
            {
                interactiveCommand.IsSelectingCoordinates = false;
                AtenaStudio.Graphics.Scene.ControlMode = selectPointProperties.ControlMode;
                SelectionManager.Instance.SelectOnly(selectPointProperties.SelectionEntityType, true);
                SelectionManager.Instance.MaxNumberOfSelectedEntities = selectPointProperties.MaxNumberOfSelectedEntities;
                ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = selectPointProperties.AutoSwitchPlaceAndSelect;
                ActiveState.DrawPointUnderCursor = selectPointProperties.DrawPointUnderCursor;
            }
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }
        #endregion

        /// <summary>
        /// Mouse-move handler for one point input. If a point is hovered and no axis is locked, the
        /// whole input is linked to that point. Otherwise, if at least one axis is free, the
        /// hovered point's location, or the free cursor position when nothing is hovered, goes into
        /// the free axes, and the input is unlinked from any GmPoint. When all axes are locked
        /// nothing changes and pointWasSet is not invoked.
        /// </summary>
        public static void UpdatePointAfterMouseMove(InteractiveCommand command, GmPoint focusedPoint, PointExpressionsCmdData pointData, Action pointWasSet)
        {
            if (focusedPoint != null && !pointData.IsAnyLocked)
            {
                pointData.SetGmPoint(focusedPoint);
                pointWasSet?.Invoke();
            }
            else if (!pointData.IsAllLocked)
            {
                // Example: Z locked at 0 while hovering a point at (1,2,5) gives (1,2,0). That no
                // longer matches the hovered point, which is why GmPoint is cleared next.
                var newPoint = focusedPoint != null ? focusedPoint.Location : ActiveState.PointUnderCursor;
                SetOnlyUnfixedCoordinates(pointData, newPoint);
                pointData.GmPoint = null;
                pointWasSet?.Invoke();
            }
        }

        /// <summary>
        /// Selection-change handler for one point input. In pick-coordinates mode it takes the
        /// focused point and locks all axes. With no lock it links the point. With some locks it
        /// copies only the free axes. previousPoint receives the resulting location so the next
        /// relative command-line entry starts from it. In normal mode the callbacks run as
        /// actionWasSet, an optional reselect, then nextActionAfterSet. In pick mode the point is
        /// always reselected and actionWasSelected runs.
        /// </summary>
        public static void ReactOnSelectionChange(InteractiveCommand command, ref CcPoint3d previousPoint, GmPoint focusedPoint, PointExpressionsCmdData pointData, Action actionWasSet, Action nextActionAfterSet, Action actionWasSelected, bool changeSelectionStatusIfActionWasSet = true)
        {
            if (command.IsSelectingCoordinates)
            {
                pointData.SetGmPoint(focusedPoint);
                pointData.SetLocks(true, true, true);
            }
            else if (!pointData.IsAnyLocked)
            {
                pointData.SetGmPoint(focusedPoint);
            }
            else
            {
                SetOnlyUnfixedCoordinates(pointData, focusedPoint.Location);
            }
            previousPoint = pointData.Location;
            if (!command.IsSelectingCoordinates)
            {
                actionWasSet?.Invoke();
                if (changeSelectionStatusIfActionWasSet)
                {
                    // DontReactOnSelectionChange is raised only around SetSelected, so the
                    // selection change this call causes is not handled again as new input. It is
                    // lowered right after so later user selections are processed.
                    command.DontReactOnSelectionChange = true;
                    focusedPoint.SetSelected(SelectionManager.Instance.CreateNewSelectionStatus(focusedPoint));
                    command.DontReactOnSelectionChange = false;
                }
                nextActionAfterSet?.Invoke();
            }
            else
            {
                command.DontReactOnSelectionChange = true;
                focusedPoint.SetSelected(SelectionManager.Instance.CreateNewSelectionStatus(focusedPoint));
                command.DontReactOnSelectionChange = false;
                actionWasSelected?.Invoke();
            }
        }

        /// <summary>
        /// Command-line handler. Empty text applies the command. With distanceData, text containing
        /// a comma is split at the first comma: the part before it is read as a number or, failing
        /// that, as an expression (a failure is shown in a box and aborts). Only the rest is parsed
        /// as the point. Example: "2.5,P" sets the distance to 2.5 and passes "P" on. Without a
        /// comma, the distance is left unchanged and the whole text is the point.
        /// </summary>
        public static void ReactOnCommandLine(InteractiveCommand command, string text, ref CcPoint3d previousPoint,
            PointExpressionsCmdData pointData, Action actionWasSet, Action actionAfterSet, ValueOrExpressionCmdData distanceData = null)
        {
            if (String.IsNullOrEmpty(text))
            {
                command.Apply();
                return;
            }

            GmPoint targetPoint;
            if (distanceData != null)
            {
                var splittedText = text.Split(new char[] { ',' });
                if (splittedText.Length > 1)
                {
                    var sizeText = splittedText[0];
                    // Taking the substring after the first comma, instead of the second split
                    // element, keeps any further commas in the point text intact.
                    text = text.Substring(splittedText[0].Length + 1);

                    if (double.TryParse(sizeText, out double distanceValue))
                    {
                        distanceData.Value = distanceValue;
                    }
                    else if (EntityParserHelper.TryParseExpression(sizeText, out ExpressionObject expressionObject,
                        MessageDisplayType.Box))
                    {
                        distanceData.ExpressionObject = expressionObject;
                    }
                    else return;
                }
            }

            // The point text is resolved against previousPoint. On failure nothing changes and
            // previousPoint stays as it was.
            var success = CommandLineHelper.TryParse(text, previousPoint, out targetPoint);
            if (success)
            {
                // previousPoint moves to the new point so chained relative entries build on each
                // other.
                previousPoint = targetPoint.Location;
                pointData.SetGmPoint(targetPoint);
                actionWasSet?.Invoke();
                actionAfterSet?.Invoke();
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        /// <summary>
        /// Escape handler. It unselects the model point linked to one input, with the
        /// selection-change reaction muted so the unselect is not handled as input. It then zeroes
        /// and unlocks a second input, which may be the same object, and runs the callbacks in
        /// order. escapeWasRaised is invoked without a null check, so callers must always pass it.
        /// </summary>
        public static void ReactOnEscape(InteractiveCommand command, PointExpressionsCmdData pointToUnselect, PointExpressionsCmdData pointToZero, Action pointToZeroWasSet, Action nextAction, Action escapeWasRaised)
        {
            command.DontReactOnSelectionChange = true;
            pointToUnselect.GmPoint?.Unselect();
            command.DontReactOnSelectionChange = false;
            pointToZero.SetAsZero();
            pointToZero.UnlockAll();
            pointToZeroWasSet?.Invoke();
            nextAction?.Invoke();
            escapeWasRaised.Invoke();
        }

        /// <summary>
        /// Finishes a coordinate pick. It refreshes the three view models from their data, updates
        /// the shown id, then unchecks the RichCommand and executes it. Executing it while
        /// unchecked drives the toggle's off path, which SelectPointCoordinates handles by
        /// restoring the saved selection settings.
        /// </summary>
        public static void ReactOnPointWasSelected(ParametricInputViewModel x, ParametricInputViewModel y, ParametricInputViewModel z, Action updateId, RichCommand command)
        {
            x.UpdateProperties(true);
            y.UpdateProperties(true);
            z.UpdateProperties(true);
            updateId?.Invoke();
            command.IsChecked = false;
            command.Execute(null);
        }

        #region Collapse
        /// <summary>
        /// Returns false, with an error message, when the given hierarchy holds two different
        /// simple curves that both belong to a 2D interface, or two different surfaces that both
        /// belong to a 3D interface. The Count pre-checks skip the quadratic pair scans when no
        /// member has an interface. Only the first offending pair is reported. fromCommand tells
        /// the logger whether an interactive command is active.
        /// </summary>
        private static bool canCollapseGeometry(AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup completeSelectedGeometryHierarchy)
        {
            if (completeSelectedGeometryHierarchy.CurvesCount > 0)
            {
                if (completeSelectedGeometryHierarchy.Curves.Count(c => c is GmSimpleCurve && (c as GmSimpleCurve).ParentInterface != null) > 0)
                {
                    foreach (var curvePair1 in completeSelectedGeometryHierarchy.Curves)
                    {
                        foreach (var curvePair2 in completeSelectedGeometryHierarchy.Curves)
                        {
                            if (curvePair1 != curvePair2 && curvePair1 is GmSimpleCurve && curvePair2 is GmSimpleCurve)
                            {
                                var curve1 = curvePair1 as GmSimpleCurve;
                                var curve2 = curvePair2 as GmSimpleCurve;
                                if (curve1.ParentInterface != null && curve2.ParentInterface != null)
                                {
                                    bool fromCommand = ActiveState.ActiveInteractiveCommand != null;
                                    MessageLoggingCenter.Instance.ErrorMessage(string.Format("Collapse hasn't been performed, because both curves {0}, {1} have an interface 2d.", curve1.Id,
                                        curve2.Id), null, fromCommand);
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            if (completeSelectedGeometryHierarchy.SurfacesCount > 0)
            {
                if (completeSelectedGeometryHierarchy.Surfaces.Count(s => s.ParentInterface != null) > 0)
                {
                    foreach (var surface1 in completeSelectedGeometryHierarchy.Surfaces)
                    {
                        foreach (var surface2 in completeSelectedGeometryHierarchy.Surfaces)
                        {
                            if (surface1 != surface2 && surface1.ParentInterface != null && surface2.ParentInterface != null)
                            {
                                bool fromCommand = ActiveState.ActiveInteractiveCommand != null;
                                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Collapse hasn't been performed, because both surfaces {0}, {1} have an interface 3d.",
                                    surface1.Id, surface2.Id), null, fromCommand);
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Copies, separates or collapses the selection. The choice follows the runtime type of
        /// command, and any other type throws NotImplementedException. Flow: open a log batch, take
        /// the top-level selected objects, save their whole hierarchy under the stamp, build the
        /// set of unselected geometry they may separate from, run the operation, rebuild render
        /// objects, end the batch and report. resultCount is the number of duplicates, of objects
        /// changed by separation, or of collapse groups.
        /// </summary>
        public static void CollapseSeparateCopySelectedGeometry(InteractiveCommand command, bool respectLayers, out int resultCount, out AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup savedSelectedGeometry)
        {
            CcMessageLog.StartBatch(CcLogMode.Full);
            if (CcMessageLog.Active) CcMessageLog.Init("CollapseSeparateCopySelectedGeometry");
            resultCount = 0;
            // A running script's stamp wins over the command's own, so changes made while a script
            // executes are recorded under the script command.
            var stamp = ActiveState.StampOfScriptExecuteCommand ?? command.Stamp;

            var selectedHighestGeometry = TopologyExplorer.GetOnlyTheHighestGeometry(DataCenter.Instance.SelectedGmPoints, 
                DataCenter.Instance.SelectedGmCurves, DataCenter.Instance.SelectedGmSurfaces, DataCenter.Instance.SelectedGmSolids,
                DataCenter.Instance.SelectedGmInterfaces2d, DataCenter.Instance.SelectedGmInterfaces3d);
            // This copy is taken before the operation. Separation later swaps
            // selectedHighestGeometry for replacement objects, so only this out value keeps the
            // set as selected.
            savedSelectedGeometry = new AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup(selectedHighestGeometry);

            //! There is a chance, that collapsing of separated point/curve causes two or more separations. 
            //! These separations can join some technological and nontechnological geometry together. This 
            //! can cause the removal of the geometry, which wasn't selected and we need to have it saved.
            //! If the new geometry will be created to other id as the separated one, it will be detected 
            //! as a new geometry. Previously created old geometry with the same id will cause an internal
            //! exception during a change tracking.
            foreach (var gmObject in TopologyExplorer.GetCompleteGeometryHiarchy(selectedHighestGeometry.Points, selectedHighestGeometry.Curves, selectedHighestGeometry.Surfaces, selectedHighestGeometry.Solids, selectedHighestGeometry.Interfaces2d, selectedHighestGeometry.Interfaces3d).AllGeometry)
            {
                // Saving happens before any change so change tracking holds the prior state of
                // everything the operation may touch.
                DataCenter.Instance.SaveGmObject(gmObject, stamp);
            }
            // The dependent sets are held in HashSets so the Contains tests in the filters below
            // stay cheap over the whole model.
            var dependentPoints = new HashSet<GmPoint>(DataCenter.Instance.SelectedOrDependentGmPoints);
            var dependentCurves = new HashSet<GmCurve>(DataCenter.Instance.SelectedOrDependentGmCurves);
            var dependentSurfaces = new HashSet<GmSurface>(DataCenter.Instance.SelectedOrDependentGmSurfaces);
            // The partner set excludes selected or dependent points, curves and surfaces, frozen
            // layers, hole surfaces and solids, curves that are segments of a compound curve, and
            // points whose parent curves are all such segments. A point with no parent curves is
            // also excluded, because All over an empty list is true. Solids and interfaces are
            // filtered only by their own selection flag.
            var nonselectedHighestGeometry = TopologyExplorer.GetOnlyTheHighestGeometry(DataCenter.Instance.GmPoints.Where(p => !dependentPoints.Contains(p) && !p.Layer.IsFrozen && !p.ParentCurves.All(c => c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                DataCenter.Instance.GmCurves.Where(c => !dependentCurves.Contains(c) && !c.Layer.IsFrozen && !(c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                DataCenter.Instance.GmSurfaces.Where(s => !dependentSurfaces.Contains(s) && !s.Layer.IsFrozen && !s.IsHoleSurface),
                DataCenter.Instance.GmSolids.Where(ss => !ss.IsSelected && !ss.Layer.IsFrozen && !ss.IsHoleSolid),
                DataCenter.Instance.GmInterfaces2d.Where(i => !i.IsSelected && !i.Layer.IsFrozen),
                DataCenter.Instance.GmInterfaces3d.Where(i => !i.IsSelected && !i.Layer.IsFrozen));

            if (command is EntitiesCopyCommand)
            {
                Dictionary<CcGeometryBase, CcGeometryBase> duplicatedCcGeometry;
                CcGeometryDuplicater.Duplicate(selectedHighestGeometry.AllCcGeometry, out duplicatedCcGeometry);
                BrepConverter.Convert(duplicatedCcGeometry, respectLayers, stamp);
                resultCount = duplicatedCcGeometry.Count;
            }
            else if (command is EntitiesSeparateCommand)
            {
                // The handler saves geometry just before CcGeometryOrganizer modifies it, so
                // change tracking also covers objects outside the selection. Unsubscribing with a
                // new delegate instance works because delegates with the same target and method
                // compare equal.
                CcGeometryOrganizer.GeometryIsGoingToBeModified += new Action<IEnumerable<CcGeometryBase>>(CcGeometryOrganizer_GeometryIsGoingToBeModified);
                Dictionary<CcGeometryBase, CcGeometryBase> changed;
                List<CcGeometryBase> addedList;
                bool separated = CcGeometryOrganizer.Separate(nonselectedHighestGeometry.AllCcGeometry, selectedHighestGeometry.AllCcGeometry, out changed, out addedList);
                CcGeometryOrganizer.GeometryIsGoingToBeModified -= new Action<IEnumerable<CcGeometryBase>>(CcGeometryOrganizer_GeometryIsGoingToBeModified);
                if (separated)
                {
                    BrepConverter.ConvertAfterSeparation(changed, addedList, respectLayers, stamp);
                    // After this swap, the refresh loop below works on the objects that exist
                    // after separation rather than on replaced ones.
                    BrepConverter.ReplaceOriginWithNewGeometry(ref selectedHighestGeometry, changed);
                    resultCount = changed.Values.Count;
                }
            }
            else if (command is EntitiesCollapseCommand)
            {
                CcGeometryOrganizer.GeometryIsGoingToBeModified += new Action<IEnumerable<CcGeometryBase>>(CcGeometryOrganizer_GeometryIsGoingToBeModified);
                Dictionary<CcGeometryBase, List<CcGeometryBase>> collapsed;
                HashSet<CcGeometryBase> notCollapsed;
                CcGeometryOrganizer.Collapse(selectedHighestGeometry.AllCcGeometry, out collapsed, out notCollapsed);
                CcGeometryOrganizer.GeometryIsGoingToBeModified -= new Action<IEnumerable<CcGeometryBase>>(CcGeometryOrganizer_GeometryIsGoingToBeModified);
                var affectedGeometry = new List<CcGeometryBase>();
                // Collapse groups are flattened and deduplicated, because one object can be
                // affected through several groups.
                foreach (var affectedList in collapsed.Values) affectedGeometry.AddRange(affectedList);

                BrepConverter.ConvertAfterCollapsing(affectedGeometry.Distinct(), notCollapsed, stamp);
                resultCount = collapsed.Keys.Count;
            }
            else throw new NotImplementedException();

            // Refreshes every object in the hierarchy: points reread their location, and each
            // object rebuilds its render object and is marked resolved. A trimmed surface also
            // gets its background surface and that surface's boundary vertices and edges rebuilt
            // the same way.
            foreach (var gmObject in TopologyExplorer.GetCompleteGeometryHiarchy(selectedHighestGeometry.Points, selectedHighestGeometry.Curves, selectedHighestGeometry.Surfaces, selectedHighestGeometry.Solids, selectedHighestGeometry.Interfaces2d, selectedHighestGeometry.Interfaces3d).AllGeometry)
            {
                if (gmObject is GmPoint) (gmObject as GmPoint).RefreshLocationFromCcPoint(stamp);
                if (gmObject is GmTrimSurface)
                {
                    GmSurface backgroundSurface = (gmObject as GmTrimSurface).BackgroundSurface;
                    foreach (var vertex in backgroundSurface.OuterBoundary.Vertices)
                    {
                        vertex.RefreshLocationFromCcPoint(stamp);
                        vertex.CreateRBO(false);
                        vertex.SetResolved();
                    }
                    foreach (var edge in backgroundSurface.OuterBoundary.Edges)
                    {
                        edge.CreateRBO(false);
                        edge.SetResolved();
                    }
                    backgroundSurface.CreateRBO(false);
                    backgroundSurface.SetResolved();
                }
                gmObject.CreateRBO(false);
                gmObject.SetResolved();
            }
            // The batch is ended before reporting. sendMessage and
            // setupPartOfErrorWarningSuccessMessage read the Batch counters this batch collected.
            CcMessageLog.EndBatch();

            // No result message is produced while a script line is executing.
            if (ActiveState.ScriptLineExecutingCommand == null)
            {
                string localizedMessage;
                MessageType messageType;
                // An empty top-level set gives an information message saying nothing was done,
                // whatever the log holds. Otherwise the result text carries the status and the
                // count.
                if (selectedHighestGeometry.AllCcGeometry.Count() == 0)
                {
                    if (command is EntitiesCopyCommand)
                    {
                        localizedMessage = Localization.Commands.NoGeometryCopied;
                    }
                    else if (command is EntitiesSeparateCommand)
                    {
                        localizedMessage = Localization.Commands.NoGeometrySeparated;
                    }
                    else if (command is EntitiesCollapseCommand)
                    {
                        localizedMessage = Localization.Commands.NoGeometryCollapsed;
                    }
                    else throw new NotImplementedException();
                    messageType = MessageType.Information;
                    sendMessage(messageType, localizedMessage);
                }
                else
                {
                    if (command is EntitiesCopyCommand)
                    {
                        localizedMessage = Localization.Commands.EntitiesCopyResultMessage;
                    }
                    else if (command is EntitiesSeparateCommand)
                    {
                        localizedMessage = Localization.Commands.EntitiesSeparateResultMessage;
                    }
                    else if (command is EntitiesCollapseCommand)
                    {
                        localizedMessage = Localization.Commands.EntitiesCollapseResultMessage;
                    }
                    else throw new NotImplementedException();
                    var message = setupModifyResultMessage(localizedMessage, resultCount, out messageType);
                    sendMessage(messageType, message);
                }
            }
        }

        /// <summary>
        /// Maps the batch counters to a message type and status text. No errors and no warnings
        /// gives Success. Both gives Error with both counts. Warnings only gives Warning. Errors
        /// only, the fall-through case, gives Error.
        /// </summary>
        private static string setupPartOfErrorWarningSuccessMessage(out MessageType messageType)
        {
            if (!CcMessageLog.BatchHasWarnings && !CcMessageLog.BatchHasErrors)
            {
                messageType = MessageType.Success;
                return Localization.Commands.Successfully;
            }
            else if (CcMessageLog.BatchHasWarnings && CcMessageLog.BatchHasErrors)
            {
                messageType = MessageType.Error;
                return String.Format(Localization.Commands.WithErrorsAndWarnings, CcMessageLog.BatchErrorsCount, CcMessageLog.BatchWarningsCount);
            }
            else if (CcMessageLog.BatchHasWarnings)
            {
                messageType = MessageType.Warning;
                return String.Format(Localization.Commands.WithWarningsOnly, CcMessageLog.BatchWarningsCount);
            }
            messageType = MessageType.Error;
            return String.Format(Localization.Commands.WithErrorsOnly, CcMessageLog.BatchErrorsCount);
        }

        private static string setupModifyResultMessage(string localizedMessage, int count, out MessageType messageType)
        {
            // The localized format receives the status text as {0} and the count as {1}.
            return String.Format(localizedMessage, setupPartOfErrorWarningSuccessMessage(out messageType), count);
        }

        /// <summary>
        /// For each key, collapses that key's set of entities and adds the newly created geometry
        /// to completeAddedGeometryList. Objects merged away go into deletedSet and are taken out
        /// of modifiedSet. Objects left uncollapsed go into modifiedSet unless already deleted.
        /// This keeps the two sets disjoint across the point, curve and surface passes that
        /// TransformSelectedGeometry makes. The key only groups entities and is not otherwise used.
        /// </summary>
        private static void collapseSharedAfterExtrusionOrRevolving<T, U>(Dictionary<T, HashSet<U>> entitiesToCollapse, List<CcGeometryBase> completeAddedGeometryList,
            HashSet<CcGeometryBase> deletedSet, HashSet<CcGeometryBase> modifiedSet) where U : CcGeometryBase
        {
            if (entitiesToCollapse.Count > 0)
            {
                foreach (var entityPair in entitiesToCollapse)
                {
                    List<CcGeometryBase> addedList;
                    Dictionary<CcGeometryBase, List<CcGeometryBase>> collapsed;
                    HashSet<CcGeometryBase> notCollapsed;
                    addedList = CcGeometryOrganizer.Collapse(entityPair.Value, out collapsed, out notCollapsed);
                    completeAddedGeometryList.AddRange(addedList);
                    foreach (var pair in collapsed.Values)
                    {
                        foreach (var pairCcGeometryBase in pair)
                        {
                            if (modifiedSet.Contains(pairCcGeometryBase)) modifiedSet.Remove(pairCcGeometryBase);
                            deletedSet.Add(pairCcGeometryBase);
                        }
                    }
                    foreach (var individualCollapsedGeometry in notCollapsed)
                    {
                        if (!deletedSet.Contains(individualCollapsedGeometry))
                            modifiedSet.Add(individualCollapsedGeometry);
                    }
                }
            }
        }

        #endregion

        #region Transforming
        /// <summary>
        /// Drops from the selection any 2D interface whose two curves have a parent surface outside
        /// the complete selected hierarchy, and any 3D interface whose surfaces have a parent solid
        /// outside it. Example: an interface between curves on surfaces S1 and S2 with only S1
        /// selected is removed. A null Surfaces or Solids collection skips the test and keeps the
        /// interface. Returns true when anything was removed, so the caller rebuilds the hierarchy.
        /// copying only changes the logged wording.
        /// </summary>
        private static bool filterInterfacesWhichArePartiallyTransformed(AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup selectedHighestGeometry,
            AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup completeSelectedGeometryHierarchy, bool copying)
        {
            string copyingExpression = copying ? "copied" : "transformed";
            bool removed = false;
            if (selectedHighestGeometry.Interfaces2d != null)
            {
                var interfacesWithSurfaces = new List<GmInterface2d>();
                foreach (var interface2d in selectedHighestGeometry.Interfaces2d)
                {
                    var interfaceSurfaces = new List<GmSurface>();
                    interfaceSurfaces.AddRange(interface2d.FirstCurve.ParentSurfaces);
                    interfaceSurfaces.AddRange(interface2d.SecondCurve.ParentSurfaces);
                    bool allSurfacesSelected = true;
                    foreach (var surface in interfaceSurfaces)
                    {
                        if (completeSelectedGeometryHierarchy.Surfaces != null && !completeSelectedGeometryHierarchy.Surfaces.Contains(surface))
                        {
                            allSurfacesSelected = false;
                            break;
                        }
                    }
                    if (!allSurfacesSelected) interfacesWithSurfaces.Add(interface2d);
                }
                if (interfacesWithSurfaces.Count > 0)
                {
                    selectedHighestGeometry.RemoveGmObjects(interfacesWithSurfaces);
                    removed = true;
                    if (CcMessageLog.Active) CcMessageLog.AddError(String.Format("Interfaces 2d ({0}): {1} weren't {2}, because bound surfaces weren't {2} too.",
                        interfacesWithSurfaces.Count, interfacesWithSurfaces.Select(i => i.Id).ToArray().ToStringSeparatedByComma(), copyingExpression));
                }
            }
            if (selectedHighestGeometry.Interfaces3d != null)
            {
                var interfacesWithSolids = new List<GmInterface3d>();
                foreach (var interface3d in selectedHighestGeometry.Interfaces3d)
                {
                    var interfaceSolids = new List<GmSolid>();
                    interfaceSolids.AddRange(interface3d.FirstSurface.ParentSolids);
                    interfaceSolids.AddRange(interface3d.SecondSurface.ParentSolids);
                    bool allSolidsSelected = true;
                    foreach (var solid in interfaceSolids)
                    {
                        if (completeSelectedGeometryHierarchy.Solids != null && !completeSelectedGeometryHierarchy.Solids.Contains(solid))
                        {
                            allSolidsSelected = false;
                            break;
                        }
                    }
                    if (!allSolidsSelected) interfacesWithSolids.Add(interface3d);
                }
                if (interfacesWithSolids.Count > 0)
                {
                    selectedHighestGeometry.RemoveGmObjects(interfacesWithSolids);
                    removed = true;
                    if (CcMessageLog.Active) CcMessageLog.AddError(String.Format("Interfaces 3d ({0}): {1} weren't {2}, because bound solids weren't {2} too.",
                        interfacesWithSolids.Count, interfacesWithSolids.Select(i => i.Id).ToArray().ToStringSeparatedByComma(), copyingExpression));
                }
            }
            return removed;
        }

        /// <summary>
        /// Translates, rotates or scales the selection, chosen by the parameters' runtime type. It
        /// can make several copies, extrude or revolve, and collapse the result onto unselected
        /// geometry. The ref counters are increased, not overwritten, so repeated calls add up. It
        /// returns false before any change when a sweep is asked of solids or interfaces or when an
        /// object would leave the allowed space. Otherwise it returns whether the batch logged no
        /// errors.
        /// </summary>
        public static bool TransformSelectedGeometry(InteractiveCommand command,
            TransformationCommandParameters parameters, bool canCopy, int copiesCount, bool canCollapse, bool respectLayers,
            ref int mTransformedCount, ref int mDuplicatedCount, ref int mCollapsedCount,
            out AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup savedSelectedGeometry)
        {
            CcMessageLog.StartBatch(CcLogMode.Full);
            if (CcMessageLog.Active) CcMessageLog.Init("TransformSelectedGeometry");
            // The active layer is restored at the end, because respectLayers switches it per
            // object while transforming.
            var originalActiveLayer = ActiveState.Layer;
            savedSelectedGeometry = null;
            var stamp = ActiveState.StampOfScriptExecuteCommand ?? command.Stamp;
            bool scaling = parameters is ScalingParameters;
            bool rotation = parameters is RotationParameters;
            bool translation = parameters is TranslationParameters;
            // Extrusion only applies to translation and revolving only to rotation. Other
            // parameter types leave both flags false.
            bool extrude = translation && ((TranslationParameters)parameters).CanExtrude;
            bool revolve = rotation && ((RotationParameters)parameters).CanRevolve;
            if (revolve || extrude)
            {
                bool solids = DataCenter.Instance.SelectedGmSolids.Count() > 0;
                bool interfaces = DataCenter.Instance.SelectedGmInterfaces2d.Count() > 0 || DataCenter.Instance.SelectedGmInterfaces3d.Count() > 0;
                // Any selected solid or interface blocks a sweep. When both are present the
                // message names solids.
                if (solids || interfaces)
                {
                    var stringToReport = solids ? "solids" : "interfaces";
                    if (revolve)
                    {
                        if (CcMessageLog.Active) CcMessageLog.AddError(String.Format("Revolving of {0} is not allowed.", stringToReport));
                        return false;
                    }
                    else if (extrude)
                    {
                        if (CcMessageLog.Active) CcMessageLog.AddError(String.Format("Extrusion of {0} is not allowed.", stringToReport));
                        return false;
                    }
                }
            }

            // A top-level set already saved in DataCenter takes precedence over the current
            // selection.
            var selectedHighestGeometry = DataCenter.Instance.SavedSelectedOnlyTheHighestGmObjects ?? TopologyExplorer.GetOnlyTheHighestGeometry(DataCenter.Instance.SelectedGmPoints, DataCenter.Instance.SelectedGmCurves, DataCenter.Instance.SelectedGmSurfaces, DataCenter.Instance.SelectedGmSolids,
                DataCenter.Instance.SelectedGmInterfaces2d, DataCenter.Instance.SelectedGmInterfaces3d);

            // Each top-level object is checked before anything is saved or changed, and the first
            // one that would end up out of space aborts the whole call.
            foreach (var gmObject in selectedHighestGeometry.GmObjects)
            {
                if (translation)
                {
                    if (!gmObject.CanTranslate((TranslationParameters)parameters))
                    {
                        if (CcMessageLog.Active) CcMessageLog.AddError("Translation was not confirmed, because final translated geometry is out of space.");
                        return false;
                    }
                }
                else if (rotation)
                {
                    if (!gmObject.CanRotate((RotationParameters)parameters))
                    {
                        if (CcMessageLog.Active) CcMessageLog.AddError("Rotation was not confirmed, because final rotated geometry is out of space.");
                        return false;
                    }
                }
                else if (scaling)
                {
                    if (!gmObject.CanScale((ScalingParameters)parameters))
                    {
                        if (CcMessageLog.Active) CcMessageLog.AddError("Scaling was not confirmed, because final scaled geometry is out of space.");
                        return false;
                    }
                }
            }

            var completeSelectedGeometryHierarchy = TopologyExplorer.GetCompleteGeometryHiarchy(selectedHighestGeometry.Points, selectedHighestGeometry.Curves, selectedHighestGeometry.Surfaces, selectedHighestGeometry.Solids,
                selectedHighestGeometry.Interfaces2d, selectedHighestGeometry.Interfaces3d);
            // When the filter removed interfaces, the hierarchy is rebuilt so that saving and
            // every later step use only what is still selected.
            if (filterInterfacesWhichArePartiallyTransformed(selectedHighestGeometry, completeSelectedGeometryHierarchy, canCopy))
            {
                completeSelectedGeometryHierarchy = TopologyExplorer.GetCompleteGeometryHiarchy(selectedHighestGeometry.Points, selectedHighestGeometry.Curves, selectedHighestGeometry.Surfaces, selectedHighestGeometry.Solids,
                    selectedHighestGeometry.Interfaces2d, selectedHighestGeometry.Interfaces3d);
            }
            foreach (var gmObject in completeSelectedGeometryHierarchy.AllGeometry)
            {
                DataCenter.Instance.SaveGmObject(gmObject, stamp);
            }

            savedSelectedGeometry = new AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup(selectedHighestGeometry);
            var dependentPoints = new HashSet<GmPoint>(DataCenter.Instance.SelectedOrDependentGmPoints);
            var dependentCurves = new HashSet<GmCurve>(DataCenter.Instance.SelectedOrDependentGmCurves);
            var dependentSurfaces = new HashSet<GmSurface>(DataCenter.Instance.SelectedOrDependentGmSurfaces);
            // Same partner set as in CollapseSeparateCopySelectedGeometry, except that locked
            // points, curves and surfaces are also excluded here.
            var nonselectedHighestGeometry = TopologyExplorer.GetOnlyTheHighestGeometry(
                DataCenter.Instance.GmPoints.Where(p => !dependentPoints.Contains(p) && !p.Layer.IsFrozen && !p.IsLocked && !p.ParentCurves.All(c => c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                DataCenter.Instance.GmCurves.Where(c => !dependentCurves.Contains(c) && !c.Layer.IsFrozen && !c.IsLocked && !(c is GmSimpleCurve && (c as GmSimpleCurve).ParentCompoundCurve != null)),
                DataCenter.Instance.GmSurfaces.Where(s => !dependentSurfaces.Contains(s) && !s.Layer.IsFrozen && !s.IsLocked && !s.IsHoleSurface),
                DataCenter.Instance.GmSolids.Where(ss => !ss.IsSelected && !ss.Layer.IsFrozen && !ss.IsHoleSolid),
                DataCenter.Instance.GmInterfaces2d.Where(i => !i.IsSelected && !i.Layer.IsFrozen),
                DataCenter.Instance.GmInterfaces3d.Where(i => !i.IsSelected && !i.Layer.IsFrozen));

            int duplicated = 0;
            int collapsed = 0;
            int transformed = 0;
            CcVector3d initialScaleFactor = scaling ? ((ScalingParameters)parameters).ScaleFactor : CcVector3d.Unset;
            var scaleFactor = initialScaleFactor;
            // One pass per copy when copying, otherwise a single pass. With canCopy and
            // copiesCount 0 the loop body never runs and all counters stay at 0.
            int count = canCopy ? copiesCount : 1;
            // Taken once, so every copy pass duplicates the selection as it was, not the previous
            // copy.
            var completeSelectedCcGeometryList = selectedHighestGeometry.AllCcGeometry.ToList();
            // For rotation, the arc's start point is the origin of the turn and its end point the
            // first rotated position. end and mid begin at that step and are rotated once more in
            // every later pass.
            CcPoint3d origin = CcPoint3d.Unset, start = CcPoint3d.Unset, end = CcPoint3d.Unset, center = CcPoint3d.Unset, mid = CcPoint3d.Unset;
            if (rotation)
            {
                var rotationCmd = (RotationParameters)parameters;
                origin = rotationCmd.Arc.PointAtStart;
                start = rotationCmd.Arc.PointAtEnd;
                center = rotationCmd.Arc.Center;
                mid = rotationCmd.Arc.MidPoint;
                end = start;
            }
            // Each pass adjusts the parameters for step j, copies or separates, transforms, merges
            // sweep results, optionally collapses, and refreshes render objects.
            for (int j = 0; j < count; j++)
            {
                if (j > 0)
                {
                    if (scaling)
                    {
                        // The scale factor compounds per pass because each pass scales a fresh
                        // duplicate of the unscaled selection. Example: factor (2,2,1) gives
                        // (2,2,1), (4,4,1) and (8,8,1) for passes 0, 1 and 2.
                        scaleFactor.X *= initialScaleFactor.X;
                        scaleFactor.Y *= initialScaleFactor.Y;
                        scaleFactor.Z *= initialScaleFactor.Z;
                    }
                    else if (translation)
                    {
                        var translationCmd = (TranslationParameters)parameters;
                        // From the second pass on, the offset is the per-step delta times j.
                        // Example: delta (1,0,0) at j = 2 gives (2,0,0).
                        var newVector = translationCmd.TranslationDelta * j;
                        translationCmd.PositionDelta = newVector;
                        parameters = translationCmd;
                    }
                    else if (rotation)
                    {
                        end.Rotate(origin, start, center);
                        mid.Rotate(origin, start, center);
                        var rotationCmd = (RotationParameters)parameters;
                        // Rebuilding the arc from the fixed origin through the advanced mid and
                        // end points widens the sweep by one step each pass.
                        rotationCmd.Arc = new CcCircularArc(origin, mid, end);
                        parameters = rotationCmd;
                    }
                }
                // Plain transform without a sweep. When copying, the selection is duplicated and
                // turned into model objects, and the duplicates become the set to transform. When
                // moving, the selection is first separated from the partner set, so geometry it
                // shares with unselected objects is split off rather than dragged along.
                if (!extrude && !revolve)
                {
                    if (canCopy)
                    {
                        Dictionary<CcGeometryBase, CcGeometryBase> duplicated1;
                        CcGeometryDuplicater.Duplicate(completeSelectedCcGeometryList, out duplicated1);
                        BrepConverter.Convert(duplicated1, respectLayers, stamp);
                        // Non-geometric links (element types, mesh parameters, analysis items) are copied
                        // from each original to its duplicate only when one of those flags is
                        // asked for.
                        if (parameters.AssignItems.HasFlag(AssignItemsEnum.ElementTypes) || parameters.AssignItems.HasFlag(AssignItemsEnum.FEMeshParams)
                            || parameters.AssignItems.HasFlag(AssignItemsEnum.Analysis))
                            foreach (var pair in duplicated1)
                        {
                            var original = pair.Key;
                            var newObject = pair.Value;
                            GmObject originalGmObject = null;
                            GmObject newGmObject = null;
                            // Both objects of a pair are looked up by Id in the DataCenter
                            // collection that matches their Cc object type. Interfaces are split
                            // into 2D and 3D by the Cc class.
                            switch (original.ObjectType)
                            {
                                case CcObjectType.Point:
                                    originalGmObject = DataCenter.Instance.GmPoints[original.Id];
                                    newGmObject = DataCenter.Instance.GmPoints[newObject.Id];
                                    break;
                                case CcObjectType.Curve:
                                    originalGmObject = DataCenter.Instance.GmCurves[original.Id];
                                    newGmObject = DataCenter.Instance.GmCurves[newObject.Id];
                                    break;
                                case CcObjectType.Surface:
                                    originalGmObject = DataCenter.Instance.GmSurfaces[original.Id];
                                    newGmObject = DataCenter.Instance.GmSurfaces[newObject.Id];
                                    break;
                                case CcObjectType.Solid:
                                    originalGmObject = DataCenter.Instance.GmSolids[original.Id];
                                    newGmObject = DataCenter.Instance.GmSolids[newObject.Id];
                                    break;
                                case CcObjectType.Interface:
                                    if (original is CcInterface2d)
                                    {
                                        originalGmObject = DataCenter.Instance.GmInterfaces2d[original.Id];
                                        newGmObject = DataCenter.Instance.GmInterfaces2d[newObject.Id];
                                    }
                                    else
                                    {
                                        originalGmObject = DataCenter.Instance.GmInterfaces3d[original.Id];
                                        newGmObject = DataCenter.Instance.GmInterfaces3d[newObject.Id];
                                    }
                                    break;
                            }
                            if (originalGmObject != null && newGmObject != null)
                                originalGmObject.CopyAllNonGeometryLinks(new List<GmObject> { newGmObject }, parameters.Stamp, parameters.AssignItems);
                        }
                        // Adding the originals to the partner set lets a later collapse merge
                        // copies that land on them.
                        nonselectedHighestGeometry.AddGmObjects(selectedHighestGeometry.GmObjects);
                        selectedHighestGeometry = new AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup(duplicated1.Values);
                        selectedHighestGeometry = TopologyExplorer.GetOnlyTheHighestGeometry(selectedHighestGeometry.GmObjects);
                        duplicated += duplicated1.Values.Count;
                    }
                    else
                    {
                        Dictionary<CcGeometryBase, CcGeometryBase> changed;
                        List<CcGeometryBase> addedList;
                        // Objects changed by separation count as new ones in the duplicated
                        // counter.
                        if (CcGeometryOrganizer.Separate(nonselectedHighestGeometry.AllCcGeometry, selectedHighestGeometry.AllCcGeometry, out changed, out addedList))
                        {
                            BrepConverter.ConvertAfterSeparation(changed, addedList, respectLayers, stamp);
                            BrepConverter.ReplaceOriginWithNewGeometry(ref selectedHighestGeometry, changed);
                            if (PreWindowManager.Instance != null && PreWindowManager.Instance.ElementsTreeVM != null) 
                                PreWindowManager.Instance.ElementsTreeVM.GeometryTreeVM.UpdatePropertiesCount();
                            duplicated += changed.Values.Count;
                        }
                    }
                }

                //!If geometry is extruded, it's created in temporary mode, which could cause problems with finding identical points, curves, surfaces with one ccGeometryBase backing even with new different id.
                var isTemporalDataCenterProcessing = ActiveState.DataCenter_SaveAddedItemsToList;
                // While this flag is set, DataCenter records the entities it adds in
                // BatchOfAddedItems, which the sweep path reads per object. The previous value is
                // put back after the pass.
                ActiveState.DataCenter_SaveAddedItemsToList = true;
                var extrudeOrRevolvePointSegmentHelper = new HashSet<CcGeometryBase>();
                var extrudeOrRevolveCurveSegmentHelper = new HashSet<CcGeometryBase>();
                var extrudeOrRevolveCcGeometryList = new List<CcGeometryBase>();
                var extrudeOrRevolveEntityList = new List<IProjectEntity>();
                // The save-before-modify handler is attached only for sweeps and detached at the
                // end of the sweep branch below.
                if (extrude || revolve) CcGeometryOrganizer.GeometryIsGoingToBeModified += new Action<IEnumerable<CcGeometryBase>>(CcGeometryOrganizer_GeometryIsGoingToBeModified);

                if (scaling)
                {
                    //!Finding whole scale isn't so easy as above way with linked together geometry. Scale factors of each components need to be multiplied unlinked, because
                    //! transformator instance is vewed as whole.
                    parameters = new ScalingParameters(stamp, false, ((ScalingParameters)parameters).ScaleCenter, scaleFactor, parameters.AssignItems);
                    foreach (var gmObject in selectedHighestGeometry.AllGeometry)
                    {
                        gmObject.Scale((ScalingParameters)parameters);
                    }
                }
                else if (translation || rotation)
                {
                    foreach (var gmObject in selectedHighestGeometry.AllGeometry)
                    {
                        if (extrude || revolve)
                        {
                            //! One step of extrusion can result in deleting of some new geometry after successful collapse. Extrusion must be performed one object after another.
                            //! This is preparation for collapsing of newly created transformations in a latter part of this method.
                            DataCenter.Instance.BatchOfAddedItems.Clear();
                        }

                        // With respectLayers, geometry created for an object goes to that object's
                        // layer.
                        if (respectLayers) ActiveState.Layer = gmObject.Layer;

                        if (translation) gmObject.Translate((TranslationParameters)parameters);
                        else gmObject.Rotate((RotationParameters)parameters);

                        if (extrude || revolve)
                        {
                            Dictionary<CcGeometryBase, List<CcGeometryBase>> collapsedGeometry;
                            HashSet<CcGeometryBase> notCollapsedGeometry;
                            // Merges duplicates inside what this object's sweep just created. New
                            // geometry and every added entity are gathered for the whole pass.
                            // Objects merged away go to the point helper set and objects left as
                            // they were go to the curve helper set.
                            var addedGeometry = CcGeometryOrganizer.Collapse(DataCenter.Instance.BatchOfAddedItems.OfType<GmObject>().Select(o => o.CcGeometry), out collapsedGeometry, out notCollapsedGeometry);
                            extrudeOrRevolveCcGeometryList.AddRange(addedGeometry);
                            extrudeOrRevolveEntityList.AddRange(DataCenter.Instance.BatchOfAddedItems);
                            foreach (var collapsedList in collapsedGeometry.Values)
                            {
                                foreach (var ccGeometryBase in collapsedList)
                                {
                                    extrudeOrRevolvePointSegmentHelper.Add(ccGeometryBase);
                                }
                            }
                            foreach (var ccGeometryBase in notCollapsedGeometry)
                            {
                                extrudeOrRevolveCurveSegmentHelper.Add(ccGeometryBase);
                            }
                        }
                    }
                }
                DataCenter.Instance.GmPoints.UpdateAllCoordinates();

                if (!canCopy && !extrude && !revolve)
                {
                    //! If geometry was translated or rotated/scaled, it can cause some new geometry, but duplicated counter is still zero. because new geometry is created during translation/rotation/scaling instead of copying.
                    //! Collapsed geometry isn't procedured correctly. New geometry can cause collapsing in the next cycle.
                    transformed= TopologyExplorer.GetCompleteGeometryHiarchy(selectedHighestGeometry.Points, selectedHighestGeometry.Curves, selectedHighestGeometry.Surfaces, selectedHighestGeometry.Solids, selectedHighestGeometry.Interfaces2d, selectedHighestGeometry.Interfaces3d).EntitiesCount;
                }

                if (extrude || revolve)
                {
                    //! Today's extrusion creates geometry, which is on top of the extruded one. So curves/points and surfaces/curves need to be manually 
                    //! collapsed to have one volume extruded. Whole extruded geometry needs to be collapsed individually surface by surface, because
                    //! surfaces don't share same curves (the shared curves are doubled with the same id).

                    Dictionary<CcPoint, HashSet<CcSimpleCurve>> dictionaryWithPointsToCollapse = new Dictionary<CcPoint, HashSet<CcSimpleCurve>>();
                    CcSimpleCurve[] curvesAssembly = extrudeOrRevolveEntityList.OfType<GmSimpleCurve>().Select(c => c.CcSimpleCurve).ToArray();
                    for (int firstIndex = 0; firstIndex < curvesAssembly.Length; firstIndex++)
                    {
                        CcSimpleCurve o = curvesAssembly[firstIndex];
                        CcPoint ccPointStart = o.VertexAtStart;
                        CcPoint ccPointEnd = o.VertexAtEnd;
                        for (int secondIndex = firstIndex+1; secondIndex < curvesAssembly.Length; ++secondIndex)
                        {
                            CcSimpleCurve i = curvesAssembly[secondIndex];
                            CcPoint ccStartIterationPoint = i.VertexAtStart;
                            CcPoint ccEndIterationPoint = i.VertexAtEnd;
                            if (o.IsGeometricallySameAs(i, true))
                            {
                                if (ccPointStart == ccStartIterationPoint || ccPointStart == ccEndIterationPoint)
                                {
                                    if (!dictionaryWithPointsToCollapse.ContainsKey(ccPointStart)) dictionaryWithPointsToCollapse[ccPointStart] = new HashSet<CcSimpleCurve>();
                                    dictionaryWithPointsToCollapse[ccPointStart].Add(o);
                                    dictionaryWithPointsToCollapse[ccPointStart].Add(i);
                                    break;
                                }
                                else if (ccPointEnd == ccStartIterationPoint || ccPointEnd == ccEndIterationPoint)
                                {
                                    if (!dictionaryWithPointsToCollapse.ContainsKey(ccPointEnd)) dictionaryWithPointsToCollapse[ccPointEnd] = new HashSet<CcSimpleCurve>();
                                    dictionaryWithPointsToCollapse[ccPointEnd].Add(o);
                                    dictionaryWithPointsToCollapse[ccPointEnd].Add(i);
                                    break;
                                }
                            }
                        }
                    }
                    // Surfaces made in this pass are grouped the same way, when geometrically the
                    // same and sharing one outer-boundary curve, keyed by that curve.
                    var surfaceAssembly = extrudeOrRevolveEntityList.OfType<GmSurface>().Select(s=>s.CcSurface).ToArray();
                    Dictionary<CcSimpleCurve, HashSet<CcSurface>> dictionaryWithCurvesToCollapse = new Dictionary<CcSimpleCurve, HashSet<CcSurface>>();
                    for (int first = 0; first < surfaceAssembly.Length; first++)
                    {
                        CcSurface o = surfaceAssembly[first];
                        HashSet<CcSimpleCurve> boundaryCurvesHashSet1 = o.SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary);
                        for (int second = first+1; second < surfaceAssembly.Length; second++)
                        {
                            CcSurface secondSurface = surfaceAssembly[second];
                            bool shouldBreak = false;
                            if (o.IsGeometricallySameAs(secondSurface, true))
                            {
                                HashSet<CcSimpleCurve> boundaryCurvesHashSet2 = secondSurface.SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary);
                                foreach (CcSimpleCurve curveAtI in boundaryCurvesHashSet1)
                                {
                                    foreach (CcSimpleCurve curveAtK in boundaryCurvesHashSet2)
                                    {
                                        if (curveAtI == curveAtK)
                                        {
                                            if (!dictionaryWithCurvesToCollapse.ContainsKey(curveAtI)) dictionaryWithCurvesToCollapse[curveAtI] = new HashSet<CcSurface>();
                                            dictionaryWithCurvesToCollapse[curveAtI].Add(o);
                                            dictionaryWithCurvesToCollapse[curveAtI].Add(secondSurface);
                                            shouldBreak = true;
                                            break;
                                        }
                                    }
                                    if (shouldBreak) break;
                                }
                            }
                            if (shouldBreak) break;
                        }
                    }

                    // Solids made in this pass are grouped when geometrically the same and sharing
                    // one outer-boundary surface, keyed by that surface.
                    var solidAssembly = extrudeOrRevolveEntityList.OfType<GmSolid>().Select(s => s.CcSolid).ToArray();
                    Dictionary<CcSurface, HashSet<CcSolid>> dictionaryWithSurfacesToCollapse = new Dictionary<CcSurface, HashSet<CcSolid>>();
                    for (int first = 0; first < solidAssembly.Length; first++)
                    {
                        CcSolid o = solidAssembly[first];
                        HashSet<CcSurface> boundarySurfacesHashSet1 = o.SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary);
                        for (int second = first + 1; second < solidAssembly.Length; second++)
                        {
                            CcSolid secondSolid = solidAssembly[second];
                            bool shouldBreak = false;
                            if (o.IsGeometricallySameAs(secondSolid, true))
                            {
                                HashSet<CcSurface> boundarySurfacesHashSet2 = secondSolid.SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary);
                                foreach (CcSurface curveAtI in boundarySurfacesHashSet1)
                                {
                                    foreach (CcSurface curveAtK in boundarySurfacesHashSet2)
                                    {
                                        if (curveAtI == curveAtK)
                                        {
                                            if (!dictionaryWithSurfacesToCollapse.ContainsKey(curveAtI)) dictionaryWithSurfacesToCollapse[curveAtI] = new HashSet<CcSolid>();
                                            dictionaryWithSurfacesToCollapse[curveAtI].Add(o);
                                            dictionaryWithSurfacesToCollapse[curveAtI].Add(secondSolid);
                                            shouldBreak = true;
                                            break;
                                        }
                                    }
                                    if (shouldBreak) break;
                                }
                            }
                            if (shouldBreak) break;
                        }
                    }

                    // Collapsing runs points, then curves, then surfaces. Each call updates the
                    // shared helper sets, so the deleted and modified sets stay disjoint.
                    collapseSharedAfterExtrusionOrRevolving(dictionaryWithPointsToCollapse, extrudeOrRevolveCcGeometryList, extrudeOrRevolvePointSegmentHelper, extrudeOrRevolveCurveSegmentHelper);
                    collapseSharedAfterExtrusionOrRevolving(dictionaryWithCurvesToCollapse, extrudeOrRevolveCcGeometryList, extrudeOrRevolvePointSegmentHelper, extrudeOrRevolveCurveSegmentHelper); 
                    collapseSharedAfterExtrusionOrRevolving(dictionaryWithSurfacesToCollapse, extrudeOrRevolveCcGeometryList, extrudeOrRevolvePointSegmentHelper, extrudeOrRevolveCurveSegmentHelper);

                    var unique = extrudeOrRevolvePointSegmentHelper.Distinct();
                    BrepConverter.ConvertAfterCollapsing(unique, extrudeOrRevolveCurveSegmentHelper, stamp);

                    // Everything created by the sweep is marked collapsible, and the whole
                    // hierarchy of the swept source is marked not collapsible.
                    foreach (var mExtruded in extrudeOrRevolveCcGeometryList)
                    {
                        if (mExtruded.Brep != null) mExtruded.Brep.IsCollapsible = true;
                    }
                    foreach (var originalCcObject in TopologyExplorer.GetCompleteGeometryHiarchy(selectedHighestGeometry.Points, selectedHighestGeometry.Curves, selectedHighestGeometry.Surfaces, selectedHighestGeometry.Solids, selectedHighestGeometry.Interfaces2d, selectedHighestGeometry.Interfaces3d).AllCcGeometry)
                    {
                        originalCcObject.Brep.IsCollapsible = false;
                    }
                    // The top-level swept entities become the selection for the collapse and the
                    // refresh that follow.
                    selectedHighestGeometry = new AtenaStudio.Preprocessor.Data.GeometricModel.EntitiesGroup(extrudeOrRevolveEntityList.OfType<GmObject>());
                    selectedHighestGeometry = TopologyExplorer.GetOnlyTheHighestGeometry(selectedHighestGeometry.AllGeometry);
                    // Example: 10 objects created and 3 merged away add 7 to the duplicated
                    // counter.
                    duplicated += extrudeOrRevolveCcGeometryList.Count - unique.Count();

                    // BatchOfAddedItems is left holding every entity this pass's sweeps created,
                    // not only the last object's.
                    DataCenter.Instance.BatchOfAddedItems.Clear();
                    DataCenter.Instance.BatchOfAddedItems.AddRange(extrudeOrRevolveEntityList);
                    CcGeometryOrganizer.GeometryIsGoingToBeModified -= new Action<IEnumerable<CcGeometryBase>>(CcGeometryOrganizer_GeometryIsGoingToBeModified);
                }
                ActiveState.DataCenter_SaveAddedItemsToList = isTemporalDataCenterProcessing;
                // Collapses the selection onto the partner set. For sweeps, affected objects whose
                // Id is no longer in DataCenter are dropped before conversion. Each remaining
                // distinct affected object adds one to collapsed.
                if (canCollapse)
                {
                    Dictionary<CcGeometryBase, List<CcGeometryBase>> collapsedGeometry;
                    HashSet<CcGeometryBase> notcollapsed;
                    CcGeometryOrganizer.Collapse(nonselectedHighestGeometry.AllCcGeometry, selectedHighestGeometry.AllCcGeometry, out collapsedGeometry, out notcollapsed);
                    var affectedGeometry = new List<CcGeometryBase>();
                    foreach (var affectedList in collapsedGeometry.Values) affectedGeometry.AddRange(affectedList);
                    var preUnique = affectedGeometry.Distinct().ToList();
                    if (extrude || revolve)
                    {
                        foreach (var ccGeometry in preUnique.ToArray())
                        {
                            switch (ccGeometry.ObjectType)
                            {
                                case CcObjectType.Point:
                                    if (!DataCenter.Instance.GmPoints.ContainsKey(ccGeometry.Id))
                                    {
                                        preUnique.Remove(ccGeometry);
                                    }
                                    break;
                                case CcObjectType.Curve:
                                    if (!DataCenter.Instance.GmCurves.ContainsKey(ccGeometry.Id))
                                    {
                                        preUnique.Remove(ccGeometry);
                                    }
                                    break;
                                case CcObjectType.Surface:
                                    if (!DataCenter.Instance.GmSurfaces.ContainsKey(ccGeometry.Id))
                                    {
                                        preUnique.Remove(ccGeometry);
                                    }
                                    break;
                                case CcObjectType.Solid:
                                    if (!DataCenter.Instance.GmSolids.ContainsKey(ccGeometry.Id))
                                    {
                                        preUnique.Remove(ccGeometry);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                    BrepConverter.ConvertAfterCollapsing(preUnique, notcollapsed, stamp);
                    collapsed += preUnique.Count;
                }
                // Refresh pass. Points reread their location and simple curves set up beam data
                // and render objects. Compound curves refresh their segment vertices, rebuild
                // segment render objects and update rendering properties. Trimmed surfaces rebuild
                // their background surface and its boundary. Every object then rebuilds its own
                // render object and is marked resolved.
                foreach (var gmObject in TopologyExplorer.GetCompleteGeometryHiarchy(selectedHighestGeometry.Points, selectedHighestGeometry.Curves, selectedHighestGeometry.Surfaces, selectedHighestGeometry.Solids, selectedHighestGeometry.Interfaces2d, selectedHighestGeometry.Interfaces3d).AllGeometry)
                {
                    var gmPoint = gmObject as GmPoint;
                    if (gmPoint != null) gmPoint.RefreshLocationFromCcPoint(stamp);
                    else
                    {
                        var gmSimpleCurve = gmObject as GmSimpleCurve;
                        if (gmSimpleCurve != null) gmSimpleCurve.SetupBeamBODataAndRBOs();
                        else
                        {
                            var gmCompoundCurve = gmObject as GmCompoundCurve;
                            if (gmCompoundCurve != null)
                            {
                                foreach (var segmentPoint in gmCompoundCurve.SegmentVertices)
                                {
                                    segmentPoint.RefreshLocationFromCcPoint(stamp);
                                }
                                foreach (var edge in gmCompoundCurve.SegmentCurves)
                                {
                                    edge.CreateRBO(false);
                                    edge.SetResolved();
                                }
                                foreach (var vertex in gmCompoundCurve.SegmentVertices)
                                {
                                    vertex.CreateRBO(false);
                                    vertex.SetResolved();
                                }
                                PreWindowManager.Instance?.UpdateAllRenderingProperties();
                            }
                            else
                            {
                                var gmTrimSurface = gmObject as GmTrimSurface;
                                if (gmTrimSurface != null)
                                {
                                    GmSurface backgroundSurface = gmTrimSurface.BackgroundSurface;
                                    foreach (var vertex in backgroundSurface.OuterBoundary.Vertices)
                                    {
                                        vertex.RefreshLocationFromCcPoint(stamp);
                                        vertex.CreateRBO(false);
                                        vertex.SetResolved();
                                    }
                                    foreach (var edge in backgroundSurface.OuterBoundary.Edges)
                                    {
                                        edge.CreateRBO(false);
                                        edge.SetResolved();
                                    }
                                    backgroundSurface.CreateRBO(false);
                                    backgroundSurface.SetResolved();
                                }
                            }
                        }
                    }
                    gmObject.CreateRBO(false);
                    gmObject.SetResolved();
                }
            }
            // The counters are added to the caller's totals, so a command that calls this several
            // times keeps running sums.
            mTransformedCount += transformed;
            mDuplicatedCount += duplicated;
            mCollapsedCount += collapsed;
            // Flags the bounding box for an update, refreshes link ids, restores the active layer
            // and ends the batch before any reporting.
            DataCenter.Instance.NeedToUpdateBoundingBox = true;
            DataCenter.Instance.UpdateAllLinkIds();
            ActiveState.Layer = originalActiveLayer;
            CcMessageLog.EndBatch();

            if (ActiveState.ScriptLineExecutingCommand == null)
            {
                string localizedMessage;
                MessageType messageType;
                // Message choice mirrors CollapseSeparateCopySelectedGeometry, here keyed by the
                // rotate, translate and scale command types.
                if (selectedHighestGeometry.AllCcGeometry.Count() == 0)
                {
                    if (command is EntitiesRotateCommand)
                    {
                        localizedMessage = Localization.Commands.NoGeometryRotated;
                    }
                    else if (command is EntitiesTranslateCommand)
                    {
                        localizedMessage = Localization.Commands.NoGeometryTranslated;
                    }
                    else if (command is EntitiesScaleCommand)
                    {
                        localizedMessage = Localization.Commands.NoGeometryScaled;
                    }
                    else throw new NotImplementedException();
                    messageType = MessageType.Information;
                    sendMessage(messageType, localizedMessage);
                }
                else
                {
                    if (command is EntitiesRotateCommand)
                    {
                        localizedMessage = Localization.Commands.EntitiesRotateResultMessage;
                    }
                    else if (command is EntitiesTranslateCommand)
                    {
                        localizedMessage = Localization.Commands.EntitiesTranslateResultMessage;
                    }
                    else if (command is EntitiesScaleCommand)
                    {
                        localizedMessage = Localization.Commands.EntitiesScaleResultMessage;
                    }
                    else throw new NotImplementedException();
                    var message = setupTransformResultMessage(localizedMessage, transformed, duplicated, collapsed, out messageType);
                    sendMessage(messageType, message);
                }
            }

            // Any error logged in this batch, including a removed interface, makes the result
            // false even when geometry was changed.
            return !CcMessageLog.BatchHasErrors;
        }

        private static string setupTransformResultMessage(string localizedMessage, int transformedCount, int newCount, int collapsedCount, out MessageType messageType)
        {
            // The localized format receives the status as {0}, transformed as {1}, new as {2} and
            // collapsed as {3}.
            return String.Format(localizedMessage, setupPartOfErrorWarningSuccessMessage(out messageType), transformedCount, newCount, collapsedCount);
        }
        #endregion

        #region Final CcErrorLog analysis
        /// <summary>
        /// Builds the details text with an errors section, then a warnings section, separated by a
        /// line break when both exist. CursorInteracting is switched off while the message is
        /// posted and then set back. The message goes to the log file only outside scripting and
        /// only when the batch has errors or warnings.
        /// </summary>
        private static void sendMessage(MessageType messageType, string message)
        {
            StringBuilder CcMessageLogDetails = new StringBuilder();
            if (CcMessageLog.BatchHasErrors)
            {
                CcMessageLogDetails.AppendFormat(String.Format("Errors ({0}):\n{1}", CcMessageLog.BatchErrorsCount, CcMessageLog.BatchErrorDetails()));
            }
            if (CcMessageLog.BatchHasWarnings)
            {
                if (CcMessageLog.BatchHasErrors) CcMessageLogDetails.AppendLine();
                CcMessageLogDetails.AppendFormat(String.Format("Warnings ({0}):\n{1}", CcMessageLog.BatchWarningsCount, CcMessageLog.BatchWarningDetails()));
            }
            bool originalcursorInteracting = ActiveState.CursorInteracting;
            ActiveState.CursorInteracting = false;
            bool logToFile = !ActiveState.Scripting && (CcMessageLog.BatchHasErrors || CcMessageLog.BatchHasWarnings);
            MessageLoggingCenter.Instance.NewMessage(messageType, message, CcMessageLogDetails.ToString(), logToFile);
            ActiveState.CursorInteracting = originalcursorInteracting;
        }

        private static void CcGeometryOrganizer_GeometryIsGoingToBeModified(IEnumerable<CcGeometryBase> geometryCollection)
        {
            // Saves geometry about to be modified, under the script stamp when a script runs,
            // otherwise under the active interactive command's stamp. Without a script stamp this
            // needs an active interactive command.
            DataCenter.Instance.SaveCcGeometryObjects(geometryCollection, ActiveState.StampOfScriptExecuteCommand ?? ActiveState.ActiveInteractiveCommand.Stamp);
        }

        public static void CheckVisibilityOfActiveLayer()
        {
            // ActiveState.Layer is cast to Layer to read its visibility and name. A hidden active
            // layer only triggers a warning.
            if (!(ActiveState.Layer as Layer).IsVisible)
            {
                RegularMessages.WarnHiddenActiveLayer((ActiveState.Layer as Layer).Name);
            }
        }

        /// <summary>
        /// Reports errors from the whole log, not just a batch. It posts the error, clears the
        /// previous highlight, then highlights the logged error objects when there are any, or
        /// turns highlight drawing off otherwise. Returns whether errors were found, so callers can
        /// stop.
        /// </summary>
        public static bool TryToReportErrorsOfCcErrorLog()
        {
            bool hasErrors = CcMessageLog.HasErrors;
            if (hasErrors)
            {
                MessageLoggingCenter.Instance.ErrorMessage(CcMessageLog.ResultString, CcMessageLog.ErrorDetails(), !ActiveState.Scripting);
                if (ActiveState.HighlightedRBO != null) ActiveState.HighlightedRBO.Clear();
                if (CcMessageLog.ErrorBOData.Count > 0)
                {
                    ActiveState.HighlightedRBO = new HighlightedRBO(CcMessageLog.ErrorBOData);
                    ActiveState.DrawHighlightedRBO = true;
                }
                else ActiveState.DrawHighlightedRBO = false;
            }
            return hasErrors;
        }

        /// <summary>
        /// Warning counterpart of the error report, without any highlighting.
        /// </summary>
        public static bool TryToReportWarningsOfCcErrorLog()
        {
            bool hasWarnings = CcMessageLog.HasWarnings;
            if (hasWarnings)
            {
                MessageLoggingCenter.Instance.WarningMessage(CcMessageLog.ResultString, CcMessageLog.WarningDetails(), !ActiveState.Scripting);
            }
            return hasWarnings;
        }
        #endregion

        #region Convert parametrized surfaces
        /// <summary>
        /// Replaces each extruded, revolved or ruled surface. A planar one is rebuilt as a
        /// polygonal surface when every edge is a line, otherwise as a planar surface, and put in
        /// place under the same id. A non-planar one gets a trimmed surface from TrimSurface.
        /// Parent solids, the parent interface and non-geometry links move to the new surface. The
        /// method returns false at the first surface that cannot be converted; surfaces handled
        /// before it stay converted.
        /// </summary>
        public static bool TryToConvertParametrizedSurfaces(IEnumerable<GmSurface> parametrizedSurfaces, CommandStamp stamp)
        {
            foreach (var parametrizedSurface in parametrizedSurfaces)
            {
                var edges = parametrizedSurface.OuterBoundary.Edges;
                var vertices = parametrizedSurface.OuterBoundary.Vertices;
                bool isPlanar = parametrizedSurface.IsPlanar;
                GmSurface surface = null;
                if (isPlanar)
                {
                    // The boundary curves are detached from the old surface before the new one is
                    // built and reattached to the new surface afterwards.
                    foreach (var curve in edges)
                    {
                        curve.RemoveParentSurface(parametrizedSurface, stamp);
                    }
                    if (edges.All(e => e is GmLineCurve))
                    {
                        surface = GmSurface.Create(CcPolygonalSurface.Create(edges.Select(e => e.CcSimpleCurve).OfType<CcLineCurve>().ToList()), stamp: stamp);
                    }
                    else
                    {
                        surface = GmSurface.Create(CcPlanarSurface.Create(edges.Select(e => e.CcSimpleCurve).ToList()), stamp: stamp);
                    }
                }
                else
                {
                    surface = TrimSurface(parametrizedSurface, stamp);
                }
                if (surface == null) return false;
                if (!isPlanar)
                {
                    // The original surface's boundary edges are replaced one by one with the edges
                    // of a brep duplicate, at the same index and orientation. The brep is then
                    // converted back to model objects, so the original keeps a boundary of its own
                    // next to the trimmed surface.
                    CcSurfaceBrep helperCcSurfaceBrep = parametrizedSurface.CcSurface.SurfaceBrep.Duplicate(parametrizedSurface.CcSurface) as CcSurfaceBrep;
                    for (int num = 0; num < helperCcSurfaceBrep.OuterBoundary.Edges.Count; num++)
                    {
                        parametrizedSurface.CcSurface.ReplaceOuterBoundaryEdge(helperCcSurfaceBrep.OuterBoundary.Edges[num], num, helperCcSurfaceBrep.OuterBoundary.EdgesOrientations[num]);
                    }
                    BrepConverter.Convert(parametrizedSurface.CcSurface.SurfaceBrep, stamp);
                }
                else
                {
                    foreach (var curve in edges)
                    {
                        curve.AddParentSurface(surface, stamp);
                    }

                    // Removing and re-adding under the same id keeps references by id pointing at
                    // the new surface. stamp != null decides whether the change is tracked.
                    var parametrizedSurfaceId = parametrizedSurface.Id;
                    DataCenter.Instance.GmSurfaces.Remove(parametrizedSurface.Id, stamp != null, stamp);
                    DataCenter.Instance.GmSurfaces.Add(parametrizedSurfaceId, surface, stamp != null, stamp);
                }
                // ToArray takes a snapshot, because RemoveParentSolid changes ParentSolids during
                // the loop.
                foreach (var solid in parametrizedSurface.ParentSolids.ToArray())
                {
                    surface.AddParentSolid(solid, stamp);
                    parametrizedSurface.RemoveParentSolid(solid, stamp);
                    solid.OuterBoundary.ReplaceSurface(parametrizedSurface, surface, stamp);
                }
                if (parametrizedSurface.ParentInterface != null)
                {
                    surface.SetParentInterface(parametrizedSurface.ParentInterface, true, stamp);
                }
                surface.TakeAllNonGeometryLinks(parametrizedSurface, stamp);
                // edges and vertices were read before the boundary replacement, so they belong to
                // the trimmed surface and are made non-virtual. The original surface's new
                // boundary objects are locked and marked virtual.
                if (!isPlanar)
                {
                    parametrizedSurface.LoadLinksFromCcGeometry(null, true);
                    foreach (var item in edges)
                    {
                        item.CcCurve.IsT3dVirtual = false;
                        item.LoadLinksFromCcGeometry(null, true);
                    }
                    foreach (var point in vertices)
                    {
                        point.CcPoint.IsT3dVirtual = false;
                    }
                    foreach (var item in parametrizedSurface.OuterBoundary.Edges)
                    {
                        item.IsLocked = true;
                        item.CcCurve.IsT3dVirtual = true;
                    }
                    foreach (var point in parametrizedSurface.OuterBoundary.Vertices)
                    {
                        point.IsLocked = true;
                        point.CcPoint.IsT3dVirtual = true;
                    }
                }
                PreWindowManager.Instance?.UpdateAllRenderingProperties();
            }
            return true;
        }

        /// <summary>
        /// Collects the extruded, revolved and ruled surfaces adjacent to the given curves and
        /// converts them. With exceptCommonSurfaces, a surface reached through a second curve is
        /// dropped and remembered, so later visits skip it. Example: c1 and c2 both bound S while
        /// only c1 bounds T; only T is converted. Without the flag both are converted.
        /// </summary>
        public static bool TryToConvertParametrizedSurfaces(IEnumerable<GmSimpleCurve> curves, CommandStamp stamp, bool exceptCommonSurfaces = false)
        {
            var parametrizedSurfaces = new HashSet<GmSurface>();
            var copiedSurfaces = new List<GmSurface>();
            foreach (var item in curves)
            {
                foreach (var surface in item.ParentSurfaces)
                {
                    if (!exceptCommonSurfaces || !copiedSurfaces.Contains(surface))
                    {
                        if (surface is GmExtrudedSurface || surface is GmRevolvedSurface || surface is GmRuledSurface)
                        {
                            if (exceptCommonSurfaces && parametrizedSurfaces.Contains(surface))
                            {
                                parametrizedSurfaces.Remove(surface);
                                copiedSurfaces.Add(surface);
                            }
                            else parametrizedSurfaces.Add(surface);
                        }
                    }
                }
            }
            return TryToConvertParametrizedSurfaces(parametrizedSurfaces, stamp);
        }
        #endregion

        #region Auxiliary method for non-rectengular surfaces
        public static GmTrimSurface TrimSurface(GmSurface surface, CommandStamp stamp)
        {
            // Trims the surface against its own boundary, with no extra trim curves.
            return TrimSurface(surface, null, stamp);
        }

        /// <summary>
        /// Trims a surface with the given curves, or with its own boundary when trimCurves is null.
        /// It returns the trimmed model surface, or null for a null input, no trim result, or an
        /// existing surface that is not a trimmed one. The surface and the trim curves are saved
        /// first. Non-geometry links move from the input to the result, and log errors are shown at
        /// the end.
        /// </summary>
        public static GmTrimSurface TrimSurface(GmSurface surface, List<GmSimpleCurve> trimCurves, CommandStamp stamp)
        {
            if (surface == null) return null;
            // Activating the log makes the Trim call record its diagnostics for the HasErrors
            // check at the end. The flag is left on afterwards.
            CcMessageLog.Active = true;
            surface.SaveToDataCenter(stamp);
            bool surfaceWasTrimmed;
            CcTrimSurface ccTrimSurface;
            if (trimCurves != null)
            {
                foreach (var curve in trimCurves)
                {
                    curve.SaveToDataCenter(stamp);
                }
                var trimcurves = trimCurves != null ? trimCurves.Select(c => c.CcSimpleCurve).ToList() : null;
                surfaceWasTrimmed = surface.Trim(trimcurves, true, CcSurfaceMeshLevel.All, out ccTrimSurface, stamp);
            }
            else surfaceWasTrimmed = surface.Trim(true, out ccTrimSurface, stamp);
            GmTrimSurface result = null;
            if (ccTrimSurface != null)
            {
                // A negative Id means the trim result has no model object yet, so one is created.
                // A trimmed input is replaced under its own id; any other input is added with a
                // new id. Otherwise the existing surface is looked up by id.
                if (ccTrimSurface.Id < 0)
                {
                    result = new GmTrimSurface(ccTrimSurface, null, stamp);
                    if (surface is GmTrimSurface)
                    {
                        var idHelper = surface.Id;
                        DataCenter.Instance.GmSurfaces.Remove(idHelper, stamp != null, stamp);
                        DataCenter.Instance.GmSurfaces.Add(idHelper, result, stamp != null, stamp);
                        foreach (var edge in surface.OuterBoundary.Edges)
                        {
                            edge.LoadLinksFromCcGeometry(stamp, true);
                        }
                        result.BackgroundSurface.LoadLinksFromCcGeometry(null, true);
                        if (result.HasHoleSurfaces)
                        {
                            result.LoadLinksFromCcGeometry(null, true);
                        }
                    }
                    else DataCenter.Instance.GmSurfaces.Add(result, stamp != null, stamp);

                    // The background surface's boundary edges and vertices are locked.
                    foreach (var edge in result.BackgroundSurface.OuterBoundary.Edges)
                    {
                        edge.IsLocked = true;
                    }
                    foreach (var vertex in result.BackgroundSurface.OuterBoundary.Vertices)
                    {
                        vertex.IsLocked = true;
                    }
                }
                else
                {
                    GmSurface helperObject;
                    if (FindHelper.TryFindEntity(ccTrimSurface.Id, DataCenter.Instance.GmSurfaces, out helperObject, MessageDisplayType.MLCenter, false)) result = helperObject as GmTrimSurface;
                }
                if (result != null)
                {
                    result.TakeAllNonGeometryLinks(surface, stamp);
                    if (DataCenter.Instance.GmSurfaces.Contains(surface)) surface.LoadLinksFromCcGeometry(null, true);
                }
            }
            // The trim curves reload their links only when trimming actually happened.
            if (surfaceWasTrimmed && trimCurves != null)
            {
                foreach (var trimCurve in trimCurves)
                {
                    trimCurve.LoadLinksFromCcGeometry(stamp, true);
                }
            }
            if (CcMessageLog.HasErrors)
            {
                // The third argument is true only when no script is running.
                MessageCenter.Instance.ErrorMessage(CcMessageLog.ErrorDetails(), null, ActiveState.StampOfScriptExecuteCommand == null);
            }
            return result;
        }
        #endregion

        #region Simple helper methods
        /// <summary>
        /// Maps an analysis type to its solver module. Static, Dynamic, Transport and Creep map
        /// directly.
        /// </summary>
        public static AtenaModule GetAtenaModule(AnalysisType analysisType)
        {
            switch (analysisType)
            {
                case AnalysisType.Static:
                    return AtenaModule.Statics;
                case AnalysisType.Dynamic:
                    return AtenaModule.Dynamics;
                case AnalysisType.Transport:
                    return AtenaModule.Transport;
                case AnalysisType.Creep:
                    return AtenaModule.Creep;
                // Unknown analysis types map to the static module.
                default:
                    return AtenaModule.Statics;
            }
        }

        /// <summary>
        /// Looks for a point at exactly this location and asks whether to reuse it. Returns null
        /// when none exists, true with point set when accepted, and false when declined. Under
        /// scripting no dialog appears and the answer is No, so scripts never reuse a point found
        /// this way.
        /// </summary>
        public static bool? JoinFoundIdenticalPoint(CcPoint3d location, ref GmPoint point)
        {
            var foundPoint = DataCenter.Instance.GmPoints.FindIdenticalPoint(location);
            if (foundPoint != null)
            {
                MessageBoxResult result;
                if (ActiveState.Scripting) result = MessageBoxResult.No;
                else
                {
                    result = MessageBoxStd.Show(MessageType.Warning, "Already existing point", String.Format(
                    "Do you want to use the found point {0} instead of creating a new point?", foundPoint.Id),
                    MessageBoxButton.YesNo);
                }
                if (result == MessageBoxResult.Yes)
                {
                    point = foundPoint;
                    return true;
                }
                else return false;
            }
            return null;
        }

        /// <summary>
        /// Like JoinFoundIdenticalPoint, but matches the closest point within tolerance. Under
        /// scripting the answer is Yes, so scripts always reuse a point found within tolerance.
        /// </summary>
        public static bool? JoinFoundClosestPointInTolerance(CcPoint3d location, double tolerance, ref GmPoint point)
        {
            var foundPoint = DataCenter.Instance.GmPoints.FindClosestPoint(location, tolerance);
            if (foundPoint != null)
            {
                MessageBoxResult result;
                if (ActiveState.Scripting) result = MessageBoxResult.Yes;
                else
                {
                    result = MessageBoxStd.Show(MessageType.Warning, "Already existing point", String.Format(
                    "Do you want to use the found point {0} instead of creating a new point?", foundPoint.Id),
                    MessageBoxButton.YesNo);
                }
                if (result == MessageBoxResult.Yes)
                {
                    point = foundPoint;
                    return true;
                }
                else return false;
            }
            return null;
        }
        #endregion
    }
}
