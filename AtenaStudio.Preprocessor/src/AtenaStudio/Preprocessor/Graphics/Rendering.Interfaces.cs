/*
 * Draws 3D interfaces, analytic selections, spring element types and finite-element meshing
 * parameters for the preprocessor viewport, along with name labels for interfaces and selections.
 * Each entry point checks the shared gates (cannotDrawEntityType, the Settings Show flags and
 * sometimes IsSelectionMode). It then filters a DataCenter collection down to drawable items and
 * hands them to shared helpers such as drawGeometryBatch, drawGraphicsSymbols or
 * drawAmObjectLabels. In selection mode the per-item interface helpers tag each draw so a pick can
 * be traced back to an entity. The Stencil method pushes the entity type and id onto the OpenGL
 * name stack, while the BackBuffer method encodes them into the draw color.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Interfaces;
using CALMENO.GeometryLibrary;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using QuickFont;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Helpers;
using Color4 = OpenTK.Graphics.Color4;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class Rendering
    {
        private readonly QFontAlignment rowAlignment;
        /// <summary>
        /// Static, so one instance is shared by every Rendering object rather than held per
        /// viewport.
        /// </summary>
        private static SurfaceRBO _legendColorRectangleRBO;
        private PreProcessScene scene;
        private uint[] selectBuffer;
        private const float _cubeWidth = 1f;

        #region Interfaces3d

        #region Protected Methods
        private void drawInterfaces3dInterior()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces3d))
            {
                return;
            }

            if (!Settings.ShowInterfaces3d)
            {
                return;
            }

            // Where is lazy, so the Any check below and each later draw pass enumerate the
            // collection again and rerun isDrawableGeometry every time.
            IEnumerable<GmInterface3d> visibleInterfaces3d = DataCenter.Instance.GmInterfaces3d.Where(s => isDrawableGeometry(s));

            if (!visibleInterfaces3d.Any())
            {
                return;
            }

            bool hasSolidInteriorStyle = Settings.DisplayStyle == ViewportDisplayStyle.ShadedWithoutEdges ||
                                         Settings.DisplayStyle == ViewportDisplayStyle.ShadedWithEdges ||
                                         Settings.DisplayStyle == ViewportDisplayStyle.ShadedWithEdgesOnly;

            // In normal shaded rendering the interiors are drawn in two culled passes. Back-facing
            // triangles go first and front-facing ones second, so the far side of each interface
            // is always emitted before the near side whatever the triangle order. Selection mode
            // and wireframe take a single unculled pass instead.
            if (!IsSelectionMode && hasSolidInteriorStyle)
            {
                GL.Enable(EnableCap.CullFace);

                // Cull front faces, drawing the back faces first.
                GL.CullFace(CullFaceMode.Front);
                drawInterfaces3dInteriorCore(visibleInterfaces3d);

                // Cull back faces, drawing the front faces.
                GL.CullFace(CullFaceMode.Back);
                drawInterfaces3dInteriorCore(visibleInterfaces3d);

                // Culling is switched off again so that geometry drawn after this method is not
                // affected.
                GL.Disable(EnableCap.CullFace);
            }
            else
            {
                drawInterfaces3dInteriorCore(visibleInterfaces3d);
            }
        }

        private void drawInterfaces3dSelectionLines()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces3d))
            {
                return;
            }

            // Selection lines are drawn only in the Wireframe display style; the shaded styles
            // show interface interiors instead.
            if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe)
            {
                return;
            }

            if (!Settings.ShowInterfaces3d)
            {
                return;
            }

            IEnumerable<GmInterface3d> visibleInterfaces3d = 
                DataCenter.Instance.GmInterfaces3d.Where(s => isDrawableGeometry(s));

            if (!visibleInterfaces3d.Any())
            {
                return;
            }

            drawGeometryBatch<GmInterface3d, GmInterface3d>(visibleInterfaces3d,
                              null,
                              SelectionEntityType.Interfaces3d,
                              Settings.Interface3dSelectionLineColor,
                              Settings.PointSize,
                              Settings.Interface3dSelectionLineWidth,
                              Settings.SelectedPointSize,
                              Settings.SelectedInterface3dSelectionLineWidth);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Performs one batch pass with the interior color and the ordinary point and line sizes.
        /// It is called once or twice by drawInterfaces3dInterior depending on the culling setup.
        /// </summary>
        private void drawInterfaces3dInteriorCore(IEnumerable<GmInterface3d> visibleInterfaces3d)
        {
            drawGeometryBatch<GmInterface3d, GmInterface3d>(visibleInterfaces3d, null, SelectionEntityType.Interfaces3d,
                              Settings.Interface3dColor, Settings.PointSize, Settings.LineWidth,
                              Settings.SelectedPointSize, Settings.SelectedLineWidth);
        }

        /// <summary>
        /// Draw the interior of the Interface3d geometry using a graphic buffer manager.
        /// </summary>
        /// <param name="interfaces3d">Instances representing the list of interior geometry to be rendered on the screen.</param>
        /// <param name="parentEntityId">The identifier of the parent entity to which the geometry is assigned. A value less than one is expected if the geometry is not assigned to any parent entity.</param>
        /// <param name="entityType">It identifies the type of parent entity, the purpose being to distinguish in selection mode between entity identifiers that may be the same for different parent entities.</param>
        private void drawInterfaces3dInterior(IEnumerable<GmInterface3d> interfaces3d, int parentEntityId, SelectionEntityType entityType)
        {
            // The outcome depends on the mode. Outside selection mode normals are bound so
            // lighting applies. In either selection method normals are skipped because only the
            // identifying name or color matters. If the selection method is neither Stencil nor
            // BackBuffer, nothing is drawn.
            if (!IsSelectionMode)
            {
                foreach (var interfaces3d3d in interfaces3d)
                {
                    drawInterface3dInterior(interfaces3d3d, true);
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.Stencil)
            {
                foreach (var interfaces3d3d in interfaces3d)
                {
                    // A positive parentEntityId makes every item report the parent. For example,
                    // parentEntityId 7 tags all interfaces as 7, while 0 or a negative value tags
                    // each with its own Id.
                    int entityId = parentEntityId > 0 ? parentEntityId : interfaces3d3d.Id;
                    // The type is pushed before the id and both are popped in reverse order, so
                    // each hit record carries the pair (entityType, entityId).
                    GL.PushName((int)entityType);
                    GL.PushName(entityId);
                    drawInterface3dInterior(interfaces3d3d, false);
                    GL.PopName();
                    GL.PopName();
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.BackBuffer)
            {
                // The early return covers the whole method, not each item. When the picked entity
                // types exclude entityType and the style is Wireframe, ShadedWithoutEdges or
                // ShadedWithEdges, nothing is drawn. In any other style the geometry is still
                // drawn in its id color even if its type is not being picked.
                if (!SelectionManager.Instance.SelectionEntityType.HasFlag(entityType) &&
                    (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe ||
                     Settings.DisplayStyle == ViewportDisplayStyle.ShadedWithoutEdges ||
                     Settings.DisplayStyle == ViewportDisplayStyle.ShadedWithEdges))
                {
                    return;
                }

                foreach (var interfaces3d3d in interfaces3d)
                {
                    float r, g, b, a;
                    int entityId = parentEntityId > 0 ? parentEntityId : interfaces3d3d.Id;
                    // The id and type are packed into an RGBA value. Reading that pixel back from
                    // the back buffer recovers which entity was hit.
                    SelectionManager.GetColorFromId(entityId, entityType,
                                                           out r, out g, out b, out a);
                    GL.Color4(r, g, b, a);
                    drawInterface3dInterior(interfaces3d3d, false);
                }
            }
        }

        /// <summary>
        /// Draw the selection lines of the Interface3d geometry using a graphic buffer manager.
        /// </summary>
        /// <param name="interfaces3d">Instances representing the list of geometry whose selection lines are to be rendered on the screen.</param>
        /// <param name="parentEntityId">The identifier of the parent entity to which the geometry is assigned. A value less than one is expected if the geometry is not assigned to any parent entity.</param>
        /// <param name="entityType">It identifies the type of parent entity, the purpose being to distinguish in selection mode between entity identifiers that may be the same for different parent entities.</param>
        private void drawInterfaces3dSelectionLines(IEnumerable<GmInterface3d> interfaces3d, int parentEntityId, SelectionEntityType entityType)
        {
            // Items without an RBO are filtered out in all three branches, so they never take part
            // in drawing or picking.
            if (!IsSelectionMode)
            {
                foreach (var interfaces3d3d in interfaces3d.Where(s => s.RBO != null))
                {
                    interfaces3d3d.RBO.DrawSelectionLines();
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.Stencil)
            {
                foreach (var interfaces3d3d in interfaces3d.Where(s => s.RBO != null))
                {
                    int entityId = parentEntityId > 0 ? parentEntityId : interfaces3d3d.Id;
                    GL.PushName((int)entityType);
                    GL.PushName(entityId);
                    interfaces3d3d.RBO.DrawSelectionLines();
                    GL.PopName();
                    GL.PopName();
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.BackBuffer)
            {
                // This applies the same display-style exclusion rule as the interior overload
                // above.
                if (!SelectionManager.Instance.SelectionEntityType.HasFlag(entityType) &&
                    (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe ||
                     Settings.DisplayStyle == ViewportDisplayStyle.ShadedWithoutEdges ||
                     Settings.DisplayStyle == ViewportDisplayStyle.ShadedWithEdges))
                {
                    return;
                }

                foreach (var interfaces3d3d in interfaces3d.Where(s => s.RBO != null))
                {
                    float r, g, b, a;
                    int entityId = parentEntityId > 0 ? parentEntityId : interfaces3d3d.Id;
                    SelectionManager.GetColorFromId(entityId, entityType,
                                                           out r, out g, out b, out a);
                    GL.Color4(r, g, b, a);
                    interfaces3d3d.RBO.DrawSelectionLines();
                }
            }
        }

        /// <summary>
        /// Draw the interior of the Interface3d geometry.
        /// </summary>
        /// <param name="interface3d">The instance representing the geometry to be rendered on the screen.</param>
        /// <param name="bindNormals">If true, the normals are bound; necessary for lighting effects.</param>
        private void drawInterface3dInterior(GmInterface3d interface3d, bool bindNormals)
        {
            // An interface whose SurfaceRBO is null is silently skipped.
            if (interface3d.SurfaceRBO != null)
            {
                interface3d.SurfaceRBO.DrawTrias(bindNormals);
            }
        }
        #endregion
        #endregion

        #region Interfaces3d Labels

        #region Protected Methods
        private void drawInterfaces3dLabels()
        {
            if (cannotDrawEntityType(SelectionEntityType.Interfaces3d))
            {
                return;
            }

            if (!Settings.ShowInterfaces3d)
            {
                return;
            }

            // Only interfaces flagged to show a label are drawn here.
            IEnumerable<GmInterface3d> visibleInterfaces3d = DataCenter.Instance.GmInterfaces3d.Where(s => isDrawableGeometry(s, false) && s.IsShownLabel);

            if (!visibleInterfaces3d.Any())
            {
                return;
            }

            Settings.Font.Begin();
            // Depth testing is turned off while the text is drawn, so labels are never hidden
            // behind geometry. It is re-enabled before the font batch ends.
            GL.Disable(EnableCap.DepthTest);
            foreach (var interfaces3d in visibleInterfaces3d)
            {
                // The label is built from the Id and the name. For example, Id 5 with name "Top"
                // gives "5 - Top", and an empty or null name gives just "5".
                string name = !String.IsNullOrEmpty(interfaces3d.Name) ? String.Format("{0} - {1}", interfaces3d.Id, interfaces3d.Name) : interfaces3d.Id.ToString();
                drawText(name, Settings.Font, interfaces3d.CenterPoint, 0, 0);
            }
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();
        }
        #endregion
        #endregion

        #region Selection

        #region Protected Methods
        /// <summary>
        /// Draws the selections on the screen.
        /// </summary>
        private void drawSelections()
        {
            // Selections are only displayed and are never drawn into the pick pass, so they cannot
            // be picked themselves.
            if (IsSelectionMode)
            {
                return;
            }
            if (!Settings.ShowSelections)
            {
                return;
            }

            IEnumerable<AmSelection> visibleSelections = 
                DataCenter.Instance.AmSelections.Where(s => isDrawableSelection(s));

            if (!visibleSelections.Any())
            {
                return;
            }

            // The line width is raised for the symbols and reset to 1 at the end, rather than to
            // whatever width was set before.
            GL.LineWidth(2);

            // From top view.
            CcVector3d symbolsDirection = new CcVector3d(0, -1, 0);

            // Unmarked selections are drawn first and marked ones second, so the symbols of marked
            // selections are painted over overlapping unmarked ones.
            foreach (AmSelection selection in visibleSelections.Where(s => getUnmarkedAllPredicate<AmSelection>()(s)))
            {
                // The selection's own media color is passed through createColorForEntity, and the
                // same result is used for both color arguments of drawGraphicsSymbols.
                Color4 color = createColorForEntity<AmSelection>(selection, ColorsHelper.Color4FromMediaColor(selection.Color));
                foreach (GmObject geometry in selection.AssignedGeometry)
                {
                    drawGraphicsSymbols(geometry, selection, symbolsDirection, GraphicsSymbolSpread.Center, color, color);
                }
            }

            foreach (AmSelection selection in visibleSelections.Where(s => getIsMarkedPredicate<AmSelection>()(s)))
            {
                Color4 color = createColorForEntity<AmSelection>(selection, ColorsHelper.Color4FromMediaColor(selection.Color));
                foreach (GmObject geometry in selection.AssignedGeometry)
                {
                    drawGraphicsSymbols(geometry, selection, symbolsDirection, GraphicsSymbolSpread.Center, color, color);
                }
            }

            GL.LineWidth(1);
        }
        #endregion
        #endregion Selection

        #region Selections Labels

        /// <summary>
        /// Draws the selections labels on the screen.
        /// </summary>
        private void drawSelectionLabels()
        {
            if (IsSelectionMode)
            {
                return;
            }

            if (!Settings.ShowSelections)
            {
                return;
            }

            IEnumerable<AmSelection> visibleSelections = DataCenter.Instance.AmSelections.Where(m => isDrawableSelection(m) && m.IsShownLabel);

            if (!visibleSelections.Any())
            {
                return;
            }

            // Label text and placement are left entirely to the shared drawAmObjectLabels helper.
            drawAmObjectLabels(visibleSelections);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The selection subject must have its geometry kind switched on in Settings, with
        /// Interfaces following ShowSurfaces. Subjects other than the ones listed are not filtered
        /// by kind. The selection must also be visible and have at least one assigned geometry that
        /// is visible on a visible layer. An empty AssignedGeometry therefore yields false.
        /// </summary>
        private bool isDrawableSelection(AmSelection selection)
        {
            // Determine whether the selection is drawable based on the defined settings.
            if (selection.SelectionSubject == AmSelectionSubject.Points && !Settings.ShowPoints)
            {
                return false;
            }

            if (selection.SelectionSubject == AmSelectionSubject.Curves && !Settings.ShowCurves)
            {
                return false;
            }

            if ((selection.SelectionSubject == AmSelectionSubject.Surfaces || selection.SelectionSubject == 
                 AmSelectionSubject.Interfaces) && !Settings.ShowSurfaces)
            {
                return false;
            }

            if (selection.SelectionSubject == AmSelectionSubject.Solids && !Settings.ShowSolids)
            {
                return false;
            }

            if (!selection.IsVisible)
            {
                return false;
            }

            return selection.AssignedGeometry.Any(g => g.IsVisible && g.Layer != null && g.Layer.IsVisible);
        }
        #endregion

        #region Spring Types

        #region Private Methods
        private void drawSpringTypes()
        {
            if (cannotDrawEntityType(SelectionEntityType.ElementTypes))
            {
                return;
            }

            if (!Settings.ShowSpringTypes)
            {
                return;
            }

            // Unlike the other entry points there is no Any check, since an empty sequence simply
            // makes the loop do nothing.
            IEnumerable<SpringType> visibleSpringTypes = DataCenter.Instance.ElementTypes.SpringTypes.Where(et => isDrawableElementType(et));

            foreach (SpringType springType in visibleSpringTypes)
            {
                drawSpringType(springType);
            }
        }

        private void drawSpringType(SpringType springType)
        {
            // Only geometry that is visible and on a visible layer gets spring symbols.
            foreach (var geometry in springType.GeometryEntities.Where(g => g.IsVisible && g.IsLayerVisible))
            {
                if ((geometry as GmInterface2d) != null || (geometry as GmInterface3d) != null)
                {
                    // Interface2d and Interface3d geometries aren't supported by 
                    // any element types, at the moment they are neglected.
                    continue;
                }

                // How symbols are spread follows the geometry kind: a point gets one centered
                // symbol, a curve gets symbols along the line, and a surface gets a centered
                // symbol with guiding lines. Any other kind, for example a solid, throws
                // NotImplementedException.
                GraphicsSymbolSpread baundarySpread;
                if (geometry is GmPoint)
                {
                    baundarySpread = GraphicsSymbolSpread.Center;
                }
                else if (geometry is GmCurve)
                {
                    baundarySpread = GraphicsSymbolSpread.AlongLine;
                }
                else if (geometry is GmSurface)
                {
                    baundarySpread = GraphicsSymbolSpread.CenterWithGuidingLines;
                }
                else
                {
                    throw new NotImplementedException();
                }

                Color4 color = createColorForEntity<SpringType>(springType, ColorsHelper.Color4FromMediaColor(springType.Color));

                // Up to three springs are drawn, each along its own direction vector, and each
                // only when activated and with a non-zero direction. For example, spring 1 active
                // along (1,0,0) with spring 2 active but zero draws a single symbol set.
                GeometrySpring geomSpring = springType.Geometry as GeometrySpring;

                if (geomSpring.ActivateSpring1)
                {
                    if (!geomSpring.DirectionVector1.IsZero)
                    {
                        drawGraphicsSymbols(geometry, springType, geomSpring.DirectionVector1, baundarySpread, color, color);
                    }
                }
                if (geomSpring.ActivateSpring2)
                {
                    if (!geomSpring.DirectionVector2.IsZero)
                    {
                        drawGraphicsSymbols(geometry, springType, geomSpring.DirectionVector2, baundarySpread, color, color);
                    }
                }
                if (geomSpring.ActivateSpring3)
                {
                    if (!geomSpring.DirectionVector3.IsZero)
                    {
                        drawGraphicsSymbols(geometry, springType, geomSpring.DirectionVector3, baundarySpread, color, color);
                    }
                }
            }
        }

        #endregion
        #endregion

        #region Meshing Params

        #region Private Methods
        /// <summary>
        /// The master ShowFEMeshParams flag must be on and at least one of the four parameter
        /// categories enabled. This guarantees GetVisibleParams will not reach its throw.
        /// </summary>
        private bool canDrawFEMeshParams()
        {
            return Settings.ShowFEMeshParams && (Settings.ShowFEMeshAdvancedParams || Settings.ShowFEMeshExtrusionParams || Settings.ShowFEMeshSizeParams || Settings.ShowFEMeshTypeParams);
        }

        private void drawFEMeshParams_Points()
        {
            if (cannotDrawEntityType(SelectionEntityType.FEMeshParams))
            {
                return;
            }

            // Meshing parameter markers are shown only outside selection mode, and only when the
            // matching geometry kind (here points) is shown. The curve, surface and solid variants
            // below differ only in geometry type and Show flag.
            if (!canDrawFEMeshParams() || IsSelectionMode || !Settings.ShowPoints)
            {
                return;
            }

            IEnumerable<FEMeshParams> visibleParams = GetVisibleParams();

            foreach (FEMeshParams feMeshParams in visibleParams)
            {
                drawFEMeshParams_Geometry<GmPoint>(feMeshParams);
            }
        }

        private void drawFEMeshParams_Curves()
        {
            if (cannotDrawEntityType(SelectionEntityType.FEMeshParams))
            {
                return;
            }

            if (!canDrawFEMeshParams() || IsSelectionMode || !Settings.ShowCurves)
            {
                return;
            }

            IEnumerable<FEMeshParams> visibleParams = GetVisibleParams();

            foreach (FEMeshParams feMeshParams in visibleParams)
            {
                drawFEMeshParams_Geometry<GmCurve>(feMeshParams);
            }
        }

        private void drawFEMeshParams_Surfaces()
        {
            if (cannotDrawEntityType(SelectionEntityType.FEMeshParams))
            {
                return;
            }

            if (!canDrawFEMeshParams() || IsSelectionMode || !Settings.ShowSurfaces)
            {
                return;
            }

            IEnumerable<FEMeshParams> visibleParams = GetVisibleParams();

            foreach (FEMeshParams feMeshParams in visibleParams)
            {
                drawFEMeshParams_Geometry<GmSurface>(feMeshParams);
            }
        }

        private void drawFEMeshParams_Solids()
        {
            if (cannotDrawEntityType(SelectionEntityType.FEMeshParams))
            {
                return;
            }

            if (!canDrawFEMeshParams() || IsSelectionMode || !Settings.ShowSolids)
            {
                return;
            }

            IEnumerable<FEMeshParams> visibleParams = GetVisibleParams();

            foreach (FEMeshParams feMeshParams in visibleParams)
            {
                drawFEMeshParams_Geometry<GmSolid>(feMeshParams);
            }
        }

        /// <summary>
        /// Only the first enabled category is returned, checked in the order Size, Type, Advanced,
        /// Extrusion. For example, with Type and Extrusion both enabled only the type parameters
        /// are drawn. With none enabled it throws, so callers must check canDrawFEMeshParams first.
        /// </summary>
        private IEnumerable<FEMeshParams> GetVisibleParams()
        {
            if (Settings.ShowFEMeshSizeParams)
            {
                return DataCenter.Instance.FEMeshSizeParams.Where(fe => isDrawableFEMeshParams(fe));
            }

            if (Settings.ShowFEMeshTypeParams) {
                return DataCenter.Instance.FEMeshTypeParams.Where(fe =>  isDrawableFEMeshParams(fe));
            }

            if (Settings.ShowFEMeshAdvancedParams) {
                return DataCenter.Instance.FEMeshAdvancedParams.Where(fe =>  isDrawableFEMeshParams(fe));
            }

            if (Settings.ShowFEMeshExtrusionParams) {
                return DataCenter.Instance.FEMeshExtrusionParams.Where(fe =>  isDrawableFEMeshParams(fe));
            }

            throw new NotImplementedException();
        }

        private void drawFEMeshParams_Geometry<T>(FEMeshParams feMeshParams)
            where T: GmObject
        {
            // OfType keeps only geometry of kind T, and highlighted geometry is excluded from this
            // pass.
            IEnumerable<T> geometry = feMeshParams.GeometryEntities.OfType<T>().Where(p => isDrawableGeometry(p, false) && !p.IsHighlighted);

            if (!geometry.Any())
            {
                return;
            }

            // Unlike the interface batches, the parameter set is passed as the second argument,
            // and its own color is used with the dedicated FE mesh parameter sizes.
            drawGeometryBatch(geometry,
                              feMeshParams,
                              SelectionEntityType.FEMeshParams,
                              ColorsHelper.Color4FromMediaColor(feMeshParams.Color),
                              Settings.FEMeshParamsPointSize,
                              Settings.FEMeshParamsLineWidth,
                              Settings.SelectedFEMeshParamsPointSize,
                              Settings.SelectedFEMeshParamsLineWidth);
        }
        #endregion
        #endregion
    }
}
