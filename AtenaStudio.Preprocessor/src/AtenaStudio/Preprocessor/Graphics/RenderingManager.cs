/*
 * Keeps one RenderingProperties entry for each model entity (points, curves, surfaces, solids, 2D
 * and 3D interfaces, conditions, monitors, selections and spring types) and draws the viewport
 * from those entries. Model events either rebuild an entity's whole entry through the
 * get*Properties builders or flip one visibility flag on it. Most handlers do nothing while
 * ActiveState reports deserializing or importing. During that time, or whenever
 * Settings.NeedToUpdateRenderingProperties is set, the next DrawModel_BeforePostModel rebuilds
 * every dictionary and the BVH. Each frame calls DrawModel_BeforePostModel for geometry in a fixed
 * order, then DrawModel_AfterPostModel for labels and overlays outside selection mode.
 */
using AtenaStudio;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using GShark.Collections;
using GShark.Core;
using GShark.Geometry;
using GShark.Operation;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using QuickFont;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Vector3 = GShark.Geometry.Vector3;

namespace AtenaStudio.Preprocessor.Graphics {
    public partial class RenderingManager : IDisposable {
        /// <summary>
        /// A selection colour change affects more than one field, so the whole entry is rebuilt
        /// instead of patching a single property. The indexer assignment adds the selection if it
        /// has no entry yet.
        /// </summary>
        private void AmSelection_IsSelectedColorChanged(object sender, EventArgs e) {
            if (ActiveState.Deserializing || ActiveState.Importing) {
                return;
            }

            var am_selection = sender as AmSelection;
            AmSelections[am_selection] = getAmSelectionProperties(am_selection);
        }

        /// <summary>
        /// Generic form of the rebuild-one-entry pattern. Besides deserializing and importing, it
        /// also skips while a select-all switch is in progress. This avoids rebuilding entries one
        /// by one while many selection flags change at once. The indexer assignment either replaces
        /// an entry or adds a new one.
        /// </summary>
        private void updateProperties<T>(Dictionary<T, RenderingProperties> collection, T key, Func<T, RenderingProperties> getPropertiesFunc) {
            if (ActiveState.Deserializing || ActiveState.Importing || ActiveState.IsSwitchSelectAllInProcess) {
                return;
            }

            collection[key] = getPropertiesFunc(key);
        }

        /// <summary>
        /// Only IsItemVisible is copied, so colours and sizes in the entry are kept. Unlike the
        /// geometry handler below there is no ContainsKey guard, so the condition must already have
        /// an entry or the dictionary read throws.
        /// </summary>
        private void AmCondition_IsVisibleChanged(object sender, EventArgs e) {
            if (ActiveState.Deserializing || ActiveState.Importing) {
                return;
            }

            var am_condition = sender as AmCondition;
            AmConditions[am_condition].IsItemVisible = am_condition.IsVisible;
        }

        /// <summary>
        /// Same pattern as the condition handler: the monitor must already be registered in
        /// AmMonitors.
        /// </summary>
        private void AmMonitor_IsVisibleChanged(object sender, EventArgs e) {
            if (ActiveState.Deserializing || ActiveState.Importing) {
                return;
            }

            var am_monitor = sender as AmMonitor;
            AmMonitors[am_monitor].IsItemVisible = am_monitor.IsVisible;
        }

        /// <summary>
        /// Same pattern as the condition handler: the selection must already be registered in
        /// AmSelections.
        /// </summary>
        private void AmSelection_IsVisibleChanged(object sender, EventArgs e) {
            if (ActiveState.Deserializing || ActiveState.Importing) {
                return;
            }

            var am_selection = sender as AmSelection;
            AmSelections[am_selection].IsItemVisible = am_selection.IsVisible;
        }

        private void Layer_IsVisibleChanged(object sender, EventArgs e) {
            if (ActiveState.Importing || ActiveState.Deserializing) {
                return;
            }
            // Each layer in the subtree writes its own IsVisible value, not the value of the layer
            // that raised the event. For example, if parent A turns off and child B is still
            // visible, B's geometry gets IsLayerVisible = true.
            var layer = sender as Layer;
            //If layer is invisible - we should hide all entities which bound to this layer
            //    If layer is turned ON - we should return entities to viewport in case of its visibility bound with its origin visibility
            //    The layer visibility is applied to all entities within this layer and its child layers.
            var layerHierarchy = new Stack<Layer>();
            // An explicit stack walks the layer tree depth first without recursion. Every layer is
            // popped once, so each geometry entry is written only by its own layer.
            layerHierarchy.Push(layer);
            while (layerHierarchy.Count > 0) {
                var currentLayer = layerHierarchy.Pop();
                var isVisible = currentLayer.IsVisible;
                // The switch indexers read without a ContainsKey check, so every geometry in the
                // layer must already have an entry in the dictionary for its type. Unknown object
                // types are skipped.
                foreach (var geom in currentLayer.AllGeometry) {
                    switch (geom.GmObjectType) {
                        case GmObjectType.Point:
                            Points[geom as GmPoint].IsLayerVisible = isVisible;
                            break;
                        case GmObjectType.Curve:
                            Curves[geom as GmCurve].IsLayerVisible = isVisible;
                            break;
                        case GmObjectType.Surface:
                            Surfaces[geom as GmSurface].IsLayerVisible = isVisible;
                            break;
                        case GmObjectType.Solid:
                            Solids[geom as GmSolid].IsLayerVisible = isVisible;
                            break;
                        case GmObjectType.Interface2d:
                            Interfaces2d[geom as GmInterface2d].IsLayerVisible = isVisible;
                            break;
                        case GmObjectType.Interface3d:
                            Interfaces3d[geom as GmInterface3d].IsLayerVisible = isVisible;
                            break;
                        default:
                            break;
                    }
                }

                foreach (var childLayer in currentLayer.ChildNodes) {
                    layerHierarchy.Push(childLayer);
                }
            }
            // Layer visibility changes which geometry counts toward the scene extent, so the
            // bounding box is flagged for recomputation.
            DataCenter.Instance.NeedToUpdateBoundingBox = true; // update bounding box mesh item
        }

        /// <summary>
        /// New geometry on a layer gets a freshly built entry. Because assignment adds missing
        /// keys, this also registers the object.
        /// </summary>
        private void Layer_GmObjectAdded(GmObject gmObject) {
            updateGmObjectProperties(gmObject);
        }

        /// <summary>
        /// Bulk version of the handler above, building one entry per added object.
        /// </summary>
        private void Layer_GmObjectsAdded(IEnumerable<GmObject> gmObjects) {
            foreach (var gm_object in gmObjects) {
                updateGmObjectProperties(gm_object);
            }
        }

        /// <summary>
        /// A frozen layer's transparent colour reaches entries only when they are rebuilt. So every
        /// entity kind in the layer and its descendants is rebuilt, using the same stack walk as
        /// the visibility handler.
        /// </summary>
        private void Layer_IsFrozenTransparentColorChanged(object sender, EventArgs e) {
            if (ActiveState.Importing || ActiveState.Deserializing) {
                return;
            }

            var layer = sender as Layer;
            var layerHierarchy = new Stack<Layer>();
            layerHierarchy.Push(layer);
            while (layerHierarchy.Count > 0) {
                var currentLayer = layerHierarchy.Pop();
                foreach (var solid in currentLayer.Solids) {
                    updateGmObjectProperties(solid.Value);
                }
                foreach (var surface in currentLayer.Surfaces) {
                    updateGmObjectProperties(surface.Value);
                }
                foreach (var curve in currentLayer.Curves) {
                    updateGmObjectProperties(curve.Value);
                }
                foreach (var point in currentLayer.Points) {
                    updateGmObjectProperties(point.Value);
                }
                foreach (var Interface2d in currentLayer.Interfaces2d) {
                    updateGmObjectProperties(Interface2d.Value);
                }
                foreach (var Interface3d in currentLayer.Interfaces3d) {
                    updateGmObjectProperties(Interface3d.Value);
                }
                foreach (var childLayer in currentLayer.ChildNodes) {
                    layerHierarchy.Push(childLayer);
                }
            }
        }

        private void GmInterface3d_IsVisibleChanged(object sender, EventArgs e) {
            GmObject_IsVisibleChanged(sender as GmInterface3d, Interfaces3d);
        }

        private void GmInterface2d_IsVisibleChanged(object sender, EventArgs e) {
            GmObject_IsVisibleChanged(sender as GmInterface2d, Interfaces2d);
        }

        private void GmSolid_IsVisibleChanged(object sender, EventArgs e) {
            GmObject_IsVisibleChanged(sender as GmSolid, Solids);
        }

        private void GmSurface_IsVisibleChanged(object sender, EventArgs e) {
            GmObject_IsVisibleChanged(sender as GmSurface, Surfaces);
        }

        private void GmCurve_IsVisibleChanged(object sender, EventArgs e) {
            GmObject_IsVisibleChanged(sender as GmCurve, Curves);
        }

        private void GmPoint_IsVisibleChanged(object sender, EventArgs e) {
            GmObject_IsVisibleChanged(sender as GmPoint, Points);
        }

        /// <summary>
        /// Shared body for the six geometry visibility handlers above. The ContainsKey guard lets
        /// untracked objects raise the event harmlessly. The bounding box is flagged even when no
        /// entry was changed.
        /// </summary>
        private void GmObject_IsVisibleChanged<T>(T sender, Dictionary<T, RenderingProperties> collection)
            where T : GmObject {
            if (collection.ContainsKey(sender)) {
                collection[sender].IsItemVisible = sender.IsVisible;
            }

            DataCenter.Instance.NeedToUpdateBoundingBox = true; // update bounding box mesh item
        }

        /// <summary>
        /// Adding or removing geometry from an element type's FE mesh parameters can change how
        /// that geometry is drawn, so each affected object's entry is rebuilt.
        /// </summary>
        private void ElementType_FEMeshParams_GeometryItemsAddedOrRemoved(IEnumerable<GmObject> gmObjects) {
            foreach (var gm_object in gmObjects) {
                updateGmObjectProperties(gm_object);
            }
        }

        /// <summary>
        /// Single-object version of the handler above.
        /// </summary>
        private void ElementType_FEMeshParams_GeometryAddedOrRemoved(GmObject gmObject) {
            updateGmObjectProperties(gmObject);
        }

        /// <summary>
        /// A locked solid is hidden no matter what its IsVisible is. Unlocking restores the
        /// entity's own visibility rather than simply showing it. Objects without an entry are
        /// ignored.
        /// </summary>
        private void GmSolid_IsLockedUpdated(object sender, EventArgs e) {
            var solid = sender as GmSolid;
            if (Solids.ContainsKey(solid)) {
                if (solid.IsLocked) {
                    Solids[solid].IsItemVisible = false;
                }
                else {
                    Solids[solid].IsItemVisible = solid.IsVisible;
                }
            }
        }

        /// <summary>
        /// Same lock rule as for solids, applied to surfaces.
        /// </summary>
        private void GmSurface_IsLockedUpdated(object sender, EventArgs e) {
            var surface = sender as GmSurface;
            if (Surfaces.ContainsKey(surface)) {
                if (surface.IsLocked) {
                    Surfaces[surface].IsItemVisible = false;
                }
                else {
                    Surfaces[surface].IsItemVisible = surface.IsVisible;
                }
            }
        }

        /// <summary>
        /// Same lock rule as for solids, applied to curves.
        /// </summary>
        private void GmCurve_IsLockedUpdated(object sender, EventArgs e) {
            var curve = sender as GmCurve;
            if (Curves.ContainsKey(curve)) {
                if (curve.IsLocked) {
                    Curves[curve].IsItemVisible = false;
                }
                else {
                    Curves[curve].IsItemVisible = curve.IsVisible;
                }
            }
        }

        /// <summary>
        /// Same lock rule as for solids, applied to points.
        /// </summary>
        private void GmPoint_IsLockedUpdated(object sender, EventArgs e) {
            var point = sender as GmPoint;
            if (Points.ContainsKey(point)) {
                if (point.IsLocked) {
                    Points[point].IsItemVisible = false;
                }
                else {
                    Points[point].IsItemVisible = point.IsVisible;
                }
            }
        }

        /// <summary>
        /// Draws the model geometry for a frame, or runs a selection pass. The draw order below
        /// sets which items end up on top and which are written first during selection.
        /// </summary>
        public void DrawModel_BeforePostModel() {
            // Full rebuild is lazy: the flag is cleared only after every dictionary and the BVH
            // have been rebuilt.
            if (Settings.NeedToUpdateRenderingProperties) {
                updateAllRenderingProperties();
                Settings.NeedToUpdateRenderingProperties = false;
            }

            // Frustum-culling selection uses the BVH rather than drawn geometry. It skips all GL
            // drawing and returns straight after processSelection.
            bool isSelectingBvh = IsSelectionMode && SelectionManager.Instance.SelectionMethod == SelectionMethod.FrustumCulling;
            if (isSelectingBvh) {
                processSelection();
                return;
            }

            setupLight();
            // The lighting state is stored in the _wasLighting field so later steps can restore
            // it. Lines, points and overlays below are drawn unlit.
            _wasLighting = GL.IsEnabled(EnableCap.Lighting);
            if (_wasLighting) {
                disableLighting();
            }

            // Polygon offset with factor 1 and units -2 applies to both filled and line polygons.
            // It stays on for the whole draw and is turned off near the end.
            GL.Enable(EnableCap.PolygonOffsetFill);
            GL.Enable(EnableCap.PolygonOffsetLine);
            GL.PolygonOffset(1, -2);
            // Colour and normal client arrays are turned off so array state left by earlier
            // drawing does not feed into the draws below.
            GL.DisableClientState(ArrayCap.ColorArray);
            GL.DisableClientState(ArrayCap.NormalArray);

            if (IsSelectionMode) {
                // initSelection runs before the first draw call, so every item drawn below is part
                // of the selection pass.
                initSelection();
            }

            //Solids
            drawSolidsContourLines();
            drawSolidsSurfaceLines();

            //Surfaces
            drawSurfacesContourLines();
            drawSurfacesSurfaceLines();

            //Curves
            drawCurvesControlPolygons();

            //Surfaces
            drawSurfacesControlPolygons();

            //Points
            drawPoints();

            //Draw the Curves
            drawCurves();

            //DrawModel - preview - Axisymmetric entity
            if (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe) {
                // In Wireframe style the axisymmetric preview is drawn here, before the surface
                // meshes. The other styles draw it after the interiors further down.
                drawAxisymmetricPreview();
            }

            //Surfaces
            drawSurfacesMesh();
            drawSurfacesSelectionLines();

            //Interfaces2D
            drawInterfaces2dSelectionLines();

            //Interfaces3d
            drawInterfaces3dSelectionLines();

            drawInterfaces2dMesh();

            //Solids
            drawSolidsSelectionLines();

            //LCSs
            if (Settings.ShowShellBeamLCSs) {
                drawCurveLCSs();
                drawSurfaceLCSs();
                drawSolidLCSs();
            }

            drawSpringTypes();

            drawAmMonitors();
            drawAmConditions();
            drawAmSelections();

            // Outside selection mode, lighting is turned back on before the filled interiors so
            // they are shaded. In selection mode it stays off until after the interiors.
            if (_wasLighting && !IsSelectionMode) {
                enableLighting();
            }

            // Filled interiors are drawn only in styles other than Wireframe and
            // WireframeSurfaceMesh.
            if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe && Settings.DisplayStyle != ViewportDisplayStyle.WireframeSurfaceMesh) {
                //Draw objects with different order
                if (IsSelectionMode && !SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Solids)) {
                    drawSolidsInterior();
                    drawSurfacesInterior();
                }
                else {
                    drawSurfacesInterior();
                    drawSolidsInterior();
                }

                drawInterfaces2dInterior();
                drawInterfaces3dInterior();
            }

            // Second half of the lighting restore: in selection mode lighting comes back only
            // after the interiors.
            if (_wasLighting && IsSelectionMode) {
                enableLighting();
            }

            // Complements the Wireframe-only preview earlier: in every other display style the
            // preview is drawn after the interiors.
            if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe) {
                drawAxisymmetricPreview();
            }

            // Turns off the polygon offset enabled at the start, so later drawing is not shifted.
            GL.Disable(EnableCap.PolygonOffsetFill);
            GL.Disable(EnableCap.PolygonOffsetLine);

            // isSelectingBvh is always false here because of the early return above, so this runs
            // for every non-BVH selection pass.
            if (IsSelectionMode && !isSelectingBvh) {
                processSelection();
            }
        }

        /// <summary>
        /// Draws dynamic items, labels, auxiliary elements and the cursor message, but only outside
        /// selection mode. It sets up its own polygon offset and client-array state the same way as
        /// the method above.
        /// </summary>
        public void DrawModel_AfterPostModel() {
            if (!IsSelectionMode) {
                GL.Enable(EnableCap.PolygonOffsetFill);
                GL.Enable(EnableCap.PolygonOffsetLine);
                GL.PolygonOffset(1, -2);
                GL.DisableClientState(ArrayCap.ColorArray);
                GL.DisableClientState(ArrayCap.NormalArray);
                // drawDynamic runs before lighting is checked, so it draws with whatever lighting
                // is currently on. Everything after it is drawn unlit.
                drawDynamic();
                // This local copy, not the _wasLighting field, decides whether lighting is turned
                // back on at the end of this method.
                bool wasLightingBefore = GL.IsEnabled(EnableCap.Lighting);
                if (wasLightingBefore) {
                    disableLighting();
                }

                drawHighlightedBOData();
                drawPointLabels();
                drawCurveLabels();
                drawSurfaceLabels();
                drawSolidLabels();
                drawAmMonitorLabels();
                drawAmSelectionLabels();
                drawAmConditionLabels();
                drawInterfaces2dLabels();
                drawInterfaces3dLabels();

                drawAuxiliaryElements();
                drawActiveCursorMessage();
                if (wasLightingBefore) {
                    enableLighting();
                }

                GL.Disable(EnableCap.PolygonOffsetFill);
                GL.Disable(EnableCap.PolygonOffsetLine);
            }
        }

        /// <summary>
        /// Rebuilds every condition entry. It iterates a ToArray snapshot so writing to the
        /// dictionary cannot disturb the enumeration.
        /// </summary>
        public void UpdateAmConditionProperties() {
            foreach (var am_condition in AmConditions.ToArray()) {
                AmConditions[am_condition.Key] = getAmConditionProperties(am_condition.Key);
            }
        }

        /// <summary>
        /// An entity is visible only if its kind's global Show* setting is on and its own entry
        /// reports IsVisible. The entry reads have no ContainsKey guard.
        /// </summary>
        private bool isVisibleEntity(IProjectEntity entity) {
            if (entity is GmPoint) {
                if (!Settings.ShowPoints) { return false; }
                return Points[(entity as GmPoint)].IsVisible;
            }
            else if (entity is GmCurve) {
                if (!Settings.ShowCurves) { return false; }
                return Curves[(entity as GmCurve)].IsVisible;
            }
            else if (entity is GmSurface) {
                if (!Settings.ShowSurfaces) { return false; }
                return Surfaces[(entity as GmSurface)].IsVisible;
            }
            else if (entity is GmSolid) {
                if (!Settings.ShowSolids) { return false; }
                return Solids[(entity as GmSolid)].IsVisible;
            }
            else if (entity is GmInterface2d) {
                if (!Settings.ShowInterfaces2d) { return false; }
                return Interfaces2d[(entity as GmInterface2d)].IsVisible;
            }
            else if (entity is GmInterface3d) {
                if (!Settings.ShowInterfaces3d) { return false; }
                return Interfaces3d[(entity as GmInterface3d)].IsVisible;
            }
            else if (entity is AmCondition) {
                if (!Settings.ShowConditions) { return false; }
                // When not all conditions are shown, a condition also needs a non-empty interval
                // list under its Id in ShownConditionsInIntervals. For example, a missing entry, a
                // null list or a list with zero items returns false before the entry is read.
                if (!Settings.ShowAllConditions) {
                    if (!Settings.ShownConditionsInIntervals.TryGetValue(entity.Id, out var integrationTimes) || (integrationTimes == null) || (integrationTimes.Count == 0)) {
                        return false;
                    }
                }
                return AmConditions[entity as AmCondition].IsVisible;
            }
            else if (entity is AmMonitor) {
                if (!Settings.ShowMonitors) { return false; }
                return AmMonitors[entity as AmMonitor].IsVisible;
            }
            else if (entity is SpringType) {
                // Spring types need both the element-type switch and the spring-type switch turned
                // on.
                if (!Settings.ShowElementTypes || !Settings.ShowSpringTypes) { return false; }
                return SpringTypes[entity as SpringType].IsVisible;
            }
            else {
                // An entity of any other kind breaks into the debugger and is treated as not
                // visible.
                System.Diagnostics.Debugger.Break();
            }
            return false;
        }

        /// <summary>
        /// Builds a fresh entry for one geometry object and adds or replaces it in the dictionary
        /// for its type. Object types not listed in the switch are ignored.
        /// </summary>
        private void updateGmObjectProperties(GmObject geometry) {
            switch (geometry.GmObjectType) {
                case GmObjectType.Point:
                    Points[geometry as GmPoint] = getPointProperties(geometry as GmPoint);
                    break;
                case GmObjectType.Curve:
                    Curves[geometry as GmCurve] = getCurveProperties(geometry as GmCurve);
                    break;
                case GmObjectType.Surface:
                    Surfaces[geometry as GmSurface] = getSurfaceProperties(geometry as GmSurface);
                    break;
                case GmObjectType.Solid:
                    Solids[geometry as GmSolid] = getSolidProperties(geometry as GmSolid);
                    break;
                case GmObjectType.Interface2d:
                    Interfaces2d[geometry as GmInterface2d] = getInterface2dProperties(geometry as GmInterface2d);
                    break;
                case GmObjectType.Interface3d:
                    Interfaces3d[geometry as GmInterface3d] = getInterface3dProperties(geometry as GmInterface3d);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each dictionary is cleared before it is refilled, so entries for entities that
        /// DataCenter no longer lists are dropped. constructBvh runs only after all ten
        /// dictionaries are rebuilt.
        /// </summary>
        private void updateAllRenderingProperties() {
            Solids.Clear();
            foreach (var solid in DataCenter.Instance.GmSolids) {
                Solids[solid] = getSolidProperties(solid);
            }
            Surfaces.Clear();
            foreach (var surface in DataCenter.Instance.GmSurfaces) {
                Surfaces[surface] = getSurfaceProperties(surface);
            }
            Curves.Clear();
            foreach (var curve in DataCenter.Instance.GmCurves) {
                Curves[curve] = getCurveProperties(curve);
            }
            Points.Clear();
            foreach (var point in DataCenter.Instance.GmPoints) {
                Points[point] = getPointProperties(point);
            }
            Interfaces2d.Clear();
            foreach (var Interface2d in DataCenter.Instance.GmInterfaces2d) {
                Interfaces2d[Interface2d] = getInterface2dProperties(Interface2d);
            }
            Interfaces3d.Clear();
            foreach (var Interface3d in DataCenter.Instance.GmInterfaces3d) {
                Interfaces3d[Interface3d] = getInterface3dProperties(Interface3d);
            }
            AmConditions.Clear();
            foreach (var am_condition in DataCenter.Instance.AmConditions) {
                AmConditions[am_condition] = getAmConditionProperties(am_condition);
            }
            AmMonitors.Clear();
            foreach (var am_monitor in DataCenter.Instance.AmMonitors) {
                AmMonitors[am_monitor] = getAmMonitorProperties(am_monitor);
            }
            AmSelections.Clear();
            foreach (var am_selection in DataCenter.Instance.AmSelections) {
                AmSelections[am_selection] = getAmSelectionProperties(am_selection);
            }
            SpringTypes.Clear();
            foreach (var springType in DataCenter.Instance.ElementTypes.SpringTypes) {
                SpringTypes[springType] = getSpringTypeProperties(springType);
            }
            constructBvh();
        }

        /// <summary>
        /// Shared builder for entries tied to a geometry object and an optional related entity. The
        /// larger selected sizes are used if the geometry is selected or focused, or if the entity
        /// is selected.
        /// </summary>
        private RenderingProperties setupRenderingProperties<T>(GmObject gmObject,
                                                                T entity,
                                                                float selectedPointSize,
                                                                float selectedLineWidth,
                                                                float pointSize,
                                                                float lineWidth,
                                                                Color color) where T : IDrawable, IProjectEntity {
            var renderingProperties = new RenderingProperties();
            if (gmObject.IsSelected || gmObject.IsFocused || (entity != null && entity.IsSelected)) {
                renderingProperties.PointSize = selectedPointSize;
                renderingProperties.LineWidth = selectedLineWidth;
            }
            else {
                renderingProperties.PointSize = pointSize;
                renderingProperties.LineWidth = lineWidth;
            }

            // Colours are set only when the geometry has a layer and that layer is not frozen.
            // Otherwise PointOrLineColor and FillColor keep RenderingProperties' defaults.
            if (gmObject.Layer != null && !gmObject.Layer.IsFrozen) {
                // The colour source follows the geometry's own state. For example, if the geometry
                // is unselected but the entity is selected, the selected sizes are used but the
                // colour is computed for the entity.
                if (gmObject.IsSelected || gmObject.IsFocused) {
                    renderingProperties.PointOrLineColor = createColorForEntity(gmObject, ColorsHelper.Color4FromMediaColor(color));
                }
                else {
                    renderingProperties.PointOrLineColor = createColorForEntity(entity, ColorsHelper.Color4FromMediaColor(color));
                }
                // The fill colour always matches the point or line colour.
                renderingProperties.FillColor = renderingProperties.PointOrLineColor;
            }
            return renderingProperties;
        }
    }
}
