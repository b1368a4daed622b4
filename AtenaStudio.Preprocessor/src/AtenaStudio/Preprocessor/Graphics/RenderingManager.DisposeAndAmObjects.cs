/*
 * Detaches the renderer from model change events and draws analytic-model objects (conditions,
 * selections and monitors) as graphic symbols and labels. Dispose removes handlers from the
 * DataCenter collections and from static per-type events on geometry, layers, analytic objects,
 * mesh parameters, materials and element types. Each draw method walks a dictionary that pairs an
 * analytic object with its RenderingProperties and skips hidden entries. For each visible assigned
 * geometry item it picks a color from the layer's frozen and transparent state and passes the
 * result to drawGraphicsSymbols. The label methods use the same guards and hand the same
 * dictionary to drawAmObjectLabels.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using QuickFont;
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Data = AtenaStudio.Preprocessor.Data;
using Interfaces = AtenaStudio.Preprocessor.Interfaces;
namespace AtenaStudio.Preprocessor.Graphics {
    public partial class RenderingManager : IDisposable {
        /// <summary>
        /// Most of these events are accessed through the type name, so they are static. A static
        /// event keeps a reference to this instance through its handler, so a missing removal here
        /// keeps the manager alive and lets its handlers run after disposal. Any subscription added
        /// elsewhere needs a matching removal in this method.
        /// </summary>
        public void Dispose() {
            DataCenter.Instance.GmPoints.CollectionChanged -= GmPoints_CollectionChanged;
            DataCenter.Instance.GmCurves.CollectionChanged -= GmCurves_CollectionChanged;
            DataCenter.Instance.GmSurfaces.CollectionChanged -= GmSurfaces_CollectionChanged;
            DataCenter.Instance.GmSolids.CollectionChanged -= GmSolids_CollectionChanged;
            DataCenter.Instance.GmInterfaces2d.CollectionChanged -= GmInterfaces2d_CollectionChanged;
            DataCenter.Instance.GmInterfaces3d.CollectionChanged -= GmInterfaces3d_CollectionChanged;
            DataCenter.Instance.AmConditions.CollectionChanged -= AmConditions_CollectionChanged;
            DataCenter.Instance.AmMonitors.CollectionChanged -= AmMonitors_CollectionChanged;
            DataCenter.Instance.AmSelections.CollectionChanged -= AmSelections_CollectionChanged;
            DataCenter.Instance.ElementTypes.SpringTypes.CollectionChanged -= SpringTypes_CollectionChanged;
            // Selected, focused and highlighted all share one handler per geometry type, and each
            // event holds its own subscription, so each one has to be removed separately.
            GmPoint.IsSelectedChanged -= GmPoint_IsSFHChanged;
            GmPoint.IsFocusedChanged -= GmPoint_IsSFHChanged;
            GmPoint.IsHighlightedChanged -= GmPoint_IsSFHChanged;
            GmPoint.IsVisibleChanged -= GmPoint_IsVisibleChanged;
            GmPoint.IsLockedUpdated -= GmPoint_IsLockedUpdated;
            GmCurve.IsSelectedChanged -= GmCurve_IsSFHChanged;
            GmCurve.IsFocusedChanged -= GmCurve_IsSFHChanged;
            GmCurve.IsHighlightedChanged -= GmCurve_IsSFHChanged;
            GmCurve.IsVisibleChanged -= GmCurve_IsVisibleChanged;
            GmCurve.IsLockedUpdated -= GmCurve_IsLockedUpdated;
            GmSurface.IsSelectedChanged -= GmSurface_IsSFHChanged;
            GmSurface.IsFocusedChanged -= GmSurface_IsSFHChanged;
            GmSurface.IsHighlightedChanged -= GmSurface_IsSFHChanged;
            GmSurface.IsVisibleChanged -= GmSurface_IsVisibleChanged;
            GmSurface.IsLockedUpdated -= GmSurface_IsLockedUpdated;
            // The beam-surface selection event also goes to the surface handler, so it is removed
            // along with the other surface events.
            GmSurface.IsSelectedBeamSurfaceChanged -= GmSurface_IsSFHChanged;
            GmSolid.IsSelectedChanged -= GmSolid_IsSFHChanged;
            GmSolid.IsFocusedChanged -= GmSolid_IsSFHChanged;
            GmSolid.IsHighlightedChanged -= GmSolid_IsSFHChanged;
            GmSolid.IsVisibleChanged -= GmSolid_IsVisibleChanged;
            GmSolid.IsLockedUpdated -= GmSolid_IsLockedUpdated;
            GmInterface2d.IsSelectedChanged -= GmInterface2d_IsSFHChanged;
            GmInterface2d.IsFocusedChanged -= GmInterface2d_IsSFHChanged;
            GmInterface2d.IsHighlightedChanged -= GmInterface2d_IsSFHChanged;
            GmInterface2d.IsVisibleChanged -= GmInterface2d_IsVisibleChanged;
            GmInterface3d.IsSelectedChanged -= GmInterface3d_IsSFHChanged;
            GmInterface3d.IsFocusedChanged -= GmInterface3d_IsSFHChanged;
            GmInterface3d.IsHighlightedChanged -= GmInterface3d_IsSFHChanged;
            GmInterface3d.IsVisibleChanged -= GmInterface3d_IsVisibleChanged;
            Data.Layer.IsVisibleChanged -= Layer_IsVisibleChanged;
            Data.Layer.IsFrozenChanged -= Layer_IsFrozenTransparentColorChanged;
            Data.Layer.IsTransparentChanged -= Layer_IsFrozenTransparentColorChanged;
            Data.Layer.ColorChanged -= Layer_IsFrozenTransparentColorChanged;
            Data.Layer.GmObjectAdded -= Layer_GmObjectAdded;
            Data.Layer.GmObjectsAdded -= Layer_GmObjectsAdded;
            AmMonitor.IsVisibleChanged -= AmMonitor_IsVisibleChanged;
            AmMonitor.IsSelectedChanged -= AmMonitor_IsSelectedColorChanged;
            AmMonitor.ColorChanged -= AmMonitor_IsSelectedColorChanged;
            AmCondition.IsVisibleChanged -= AmCondition_IsVisibleChanged;
            AmCondition.IsSelectedChanged -= AmCondition_IsSelectedChanged;
            AmLoadCase.ColorChanged -= AmLoadCase_IsSelectedColorChanged;
            AmLoadCase.IsSelectedChanged -= AmLoadCase_IsSelectedColorChanged;
            AmSelection.IsVisibleChanged -= AmSelection_IsVisibleChanged;
            AmSelection.IsSelectedChanged -= AmSelection_IsSelectedColorChanged;
            AmSelection.ColorChanged -= AmSelection_IsSelectedColorChanged;
            // FEMeshParams and ElementType, further down, share the two geometry add/remove
            // handlers, so both sets of events are removed.
            FEMeshParams.GeometryItemAddedOrRemoved -= ElementType_FEMeshParams_GeometryAddedOrRemoved;
            FEMeshParams.GeometryItemsAddedOrRemoved -= ElementType_FEMeshParams_GeometryItemsAddedOrRemoved;
            FEMeshParams.ColorChanged -= FEMeshParams_IsSelectedVisibleColorChanged;
            FEMeshParams.IsVisibleChanged -= FEMeshParams_IsSelectedVisibleColorChanged;
            // The four FEMesh parameter kinds each raise their own selection event, and all of
            // them go to the same handler.
            FEMeshTypeParams.IsSelectedChanged -= FEMeshParams_IsSelectedVisibleColorChanged;
            FEMeshSizeParams.IsSelectedChanged -= FEMeshParams_IsSelectedVisibleColorChanged;
            FEMeshAdvancedParams.IsSelectedChanged -= FEMeshParams_IsSelectedVisibleColorChanged;
            FEMeshExtrusionParams.IsSelectedChanged -= FEMeshParams_IsSelectedVisibleColorChanged;
            Material.ColorChanged -= Material_IsSelectedVisibleColorChanged;
            Material.IsSelectedChanged -= Material_IsSelectedVisibleColorChanged;
            Material.IsVisibleChanged -= Material_IsSelectedVisibleColorChanged;
            ElementType.ColorChanged -= ElementType_IsSelectedVisibleColorChanged;
            ElementType.IsSelectedChanged -= ElementType_IsSelectedVisibleColorChanged;
            ElementType.IsVisibleChanged -= ElementType_IsSelectedVisibleColorChanged;
            ElementType.GeometryItemAddedOrRemoved -= ElementType_FEMeshParams_GeometryAddedOrRemoved;
            ElementType.GeometryItemsAddedOrRemoved -= ElementType_FEMeshParams_GeometryItemsAddedOrRemoved;
        }
        /// <summary>
        /// Draws nothing if either the boundary condition or the load case entity type is blocked,
        /// or if conditions are switched off. This method is gated by cannotDrawEntityType and not
        /// by IsSelectionMode, unlike the selection and monitor methods.
        /// </summary>
        private void drawAmConditions() {
            if(cannotDrawEntityType(SelectionEntityType.BoundaryConditions) || cannotDrawEntityType(SelectionEntityType.LoadCases) || !Settings.ShowConditions)
                return;
            foreach(KeyValuePair<AmCondition, RenderingProperties> amCondition in AmConditions) {
                AmCondition amCond = amCondition.Key;
                // Hidden conditions are skipped, and so are conditions with no symbol type. For
                // these, AssignedGeometry is never walked.
                if(amCondition.Value.IsVisible && amCond.SymbolType != GraphicsSymbolType.None) {
                    // Restarts at zero for each condition, so it indexes that condition's own
                    // VectorDirections.
                    int directionCounter = 0;
                    foreach(GmObject assignedGeo in amCond.AssignedGeometry) {
                        if(isVisible(assignedGeo)) {
                            // VectorDirections is parallel to AssignedGeometry, so the counter
                            // advances for every item, visible or not, and each item takes the
                            // direction at its own position. Scalar conditions ignore
                            // VectorDirections and always use the Z axis.
                            CcVector3d vecDir = amCond.IsScalar ? CcVector3d.ZAxis : amCond.VectorDirections[directionCounter];
                            // These are parallel lists: entry i of isReverses is the reverse flag
                            // for entry i of directions.
                            List<CcVector3d> directions = new List<CcVector3d>();
                            List<bool> isReverses = new List<bool>();
                            // Splits the vector into its non-zero axis components and draws one
                            // symbol for each. For example, (3, 0, -2) gives (3, 0, 0) not
                            // reversed and (0, 0, -2) reversed, so two symbols are drawn. A zero
                            // vector gives no entries, and nothing is drawn for that item.
                            if(amCond.RepresentVectorDirectionWithMoreSymbols) {
                                if(vecDir.X != 0) {
                                    directions.Add(new CcVector3d(vecDir.X, 0, 0));
                                    isReverses.Add(vecDir.X < 0);
                                }
                                if(vecDir.Y != 0) {
                                    directions.Add(new CcVector3d(0, vecDir.Y, 0));
                                    isReverses.Add(vecDir.Y < 0);
                                }
                                if(vecDir.Z != 0) {
                                    directions.Add(new CcVector3d(0, 0, vecDir.Z));
                                    isReverses.Add(vecDir.Z < 0);
                                }
                            } else {
                                // Draws a single symbol along the full vector. It is reversed only
                                // when the condition implements IBcHasLocalLCS and the project
                                // space type is not Atena3D.
                                directions.Add(vecDir);
                                if(amCond is Interfaces.IBcHasLocalLCS && ProjectSettings.Instance.SpaceType != SpaceType.Atena3D)
                                    isReverses.Add(true);
                                else
                                    isReverses.Add(false);
                            }
                            Color4 symbolColor;
                            // The frozen-layer color replaces the load case color. The
                            // transparency step below still runs, so an item on a frozen,
                            // transparent layer gets the frozen color with the geometry's alpha.
                            if(assignedGeo.Layer.IsFrozen)
                                symbolColor = Settings.FrozenColor;
                            else
                                symbolColor = createColorForEntity<AmCondition>(amCond, ColorsHelper.Color4FromMediaColor(amCond.LoadCase.Color));
                            if(assignedGeo.Layer.IsTransparent)
                                symbolColor.A = getAlphaChannel(assignedGeo);
                            // Scales only the RGB channels and keeps alpha, so symbol outlines
                            // follow the fill's transparency. For example, with a coefficient of
                            // 0.5, a fill of (0.8, 0.4, 0.2, 1) gives lines of (0.4, 0.2, 0.1, 1).
                            Color4 symbolLinesColor = new Color4(symbolColor.R * colorCoeffOfGraphicSymbolLines,
                                symbolColor.G * colorCoeffOfGraphicSymbolLines,
                                symbolColor.B * colorCoeffOfGraphicSymbolLines, symbolColor.A);
                            // The spread is computed once per geometry item and is shared by all
                            // component symbols drawn in the loop below.
                            GraphicsSymbolSpread symbolSpread = getSymbolSpread(assignedGeo, amCond.IsScalar);
                            for(int i = 0; i < directions.Count; i++) {
                                CcVector3d direction = directions[i];
                                bool isReverse = isReverses[i];
                                drawGraphicsSymbols(assignedGeo, amCond, direction, symbolSpread, symbolColor, symbolLinesColor, isReverse);
                            }
                        }
                        directionCounter++;
                    }
                }
            }
        }
        /// <summary>
        /// Labels are gated by IsSelectionMode and ShowConditions, not by the entity-type checks
        /// used when drawing condition symbols.
        /// </summary>
        private void drawAmConditionLabels() {
            if(IsSelectionMode || !Settings.ShowConditions)
                return;
            drawAmObjectLabels(AmConditions);
        }
        /// <summary>
        /// Selections use a fixed direction of (0, -1, 0) and centered spread, use one color for
        /// both fill and lines, and are never reversed. Only the visible assigned geometry is
        /// drawn.
        /// </summary>
        private void drawAmSelections() {
            if(IsSelectionMode || !Settings.ShowSelections)
                return;
            CcVector3d vecDir = new CcVector3d(0, -1, 0);
            foreach(KeyValuePair<AmSelection, RenderingProperties> am in AmSelections) {
                if(am.Value.IsVisible) {
                    AmSelection amSel = am.Key;
                    foreach(GmObject assignedGeo in amSel.AssignedGeometry) {
                        if(isVisible(assignedGeo)) {
                            Color4 symbolColor;
                            if(assignedGeo.Layer.IsFrozen)
                                symbolColor = Settings.FrozenColor;
                            else
                                symbolColor = createColorForEntity<AmSelection>(amSel, am.Value.PointOrLineColor);
                            if(assignedGeo.Layer.IsTransparent)
                                symbolColor.A = getAlphaChannel(assignedGeo);
                            // Passes symbolColor twice, so the symbol lines keep the full fill
                            // color instead of the scaled one used for conditions.
                            drawGraphicsSymbols(assignedGeo, amSel, vecDir, GraphicsSymbolSpread.Center, symbolColor, symbolColor, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same guard as drawAmSelections, so labels and symbols are shown or hidden
        /// together.
        /// </summary>
        private void drawAmSelectionLabels() {
            if(IsSelectionMode || !Settings.ShowSelections)
                return;
            drawAmObjectLabels(AmSelections);
        }
        /// <summary>
        /// Uses the same path as drawAmSelections: a fixed downward direction, centered spread, the
        /// color from RenderingProperties, and frozen and transparent layer handling.
        /// </summary>
        private void drawAmMonitors() {
            if(IsSelectionMode || !Settings.ShowMonitors)
                return;
            CcVector3d vecDir = new CcVector3d(0, -1, 0);
            foreach(KeyValuePair<AmMonitor, RenderingProperties> am in AmMonitors) {
                if(am.Value.IsVisible) {
                    AmMonitor amMon = am.Key;
                    foreach(GmObject assignedGeo in amMon.AssignedGeometry) {
                        if(isVisible(assignedGeo)) {
                            Color4 symbolColor;
                            if(assignedGeo.Layer.IsFrozen)
                                symbolColor = Settings.FrozenColor;
                            else
                                symbolColor = createColorForEntity<AmMonitor>(amMon, am.Value.PointOrLineColor);
                            if(assignedGeo.Layer.IsTransparent)
                                symbolColor.A = getAlphaChannel(assignedGeo);
                            drawGraphicsSymbols(assignedGeo, amMon, vecDir, GraphicsSymbolSpread.Center, symbolColor, symbolColor, false);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same guard as drawAmMonitors, so monitor labels disappear in selection mode
        /// together with the symbols.
        /// </summary>
        private void drawAmMonitorLabels() {
            if(IsSelectionMode || !Settings.ShowMonitors)
                return;
            drawAmObjectLabels(AmMonitors);
        }
    }
}
