/*
 * Draws points, solids, surfaces, spring symbols and their overlays with legacy OpenGL calls, each
 * pass walking one of the Points, Solids, Surfaces or SpringTypes maps that pair a model entity
 * with its RenderingProperties. A pass returns early when its Settings flag or display style is
 * off or cannotDrawEntityType rejects the type, and skips entries that are invisible or lack an
 * RBO. In selection mode geometry is drawn either under an OpenGL name stack of entity type and
 * id, or in a colour that encodes the id for colour picking, and frozen entities are left out. In
 * normal drawing, drawSurfacesCore skips filling an unmarked surface whose parent solid is visible
 * and not frozen, and drawSolidsInterior fills such faces in the solid's fill colour instead.
 * Label passes save and restore the shared font colour and turn depth testing off while text is
 * drawn.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;


namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class RenderingManager : IDisposable
    {
        /// <summary>
        /// Draws each visible point that has an RBO, in one of three ways: under the OpenGL name
        /// stack, in an id colour for colour picking, or in its own colour and size. In selection
        /// mode with any other selection method, nothing is drawn for a point.
        /// </summary>
        private void drawPoints()
        {
            if (!Settings.ShowPoints || cannotDrawEntityType(SelectionEntityType.Points))
                return;

            foreach (KeyValuePair<GmPoint, RenderingProperties> pp in Points)
            {
                GmPoint p = pp.Key;

                if (!pp.Value.IsVisible || p.RBO == null)
                    continue;

                if (IsSelectionMode)
                {
                    // Frozen points are skipped only while picking, so they are still drawn
                    // normally but cannot be hit.
                    if (isFrozen(p))
                        continue;

                    if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                    {
                        // Two names are pushed, entity type first and id second, so a hit record
                        // carries both; each push is matched by a pop after drawing, so the name
                        // stack depth is unchanged for the next point.
                        GL.PushName((int)SelectionEntityType.Points);
                        GL.PushName(pp.Key.Id);
                        GL.PointSize(pp.Value.PointSize);
                        p.RBO.DrawPoints();
                        GL.PopName();
                        GL.PopName();
                    }
                    else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
                    {
                        // The id and entity type are turned into an RGBA colour, so reading a
                        // pixel back identifies the point; the point size still comes from its
                        // properties, so the pickable area matches what is shown.
                        SelectionManager.GetColorFromId(pp.Key.Id, SelectionEntityType.Points, out float r, out float g, out float b, out float a);
                        GL.Color4(r, g, b, a);
                        GL.PointSize(pp.Value.PointSize);
                        p.RBO.DrawPoints();
                    }
                }
                else
                {
                    GL.Color4(pp.Value.PointOrLineColor);
                    GL.PointSize(pp.Value.PointSize);
                    p.RBO.DrawPoints();
                }
            }
        }

        /// <summary>
        /// Draws labels for visible points with IsShownLabel set, each in that point's line colour.
        /// The font colour is a shared setting, so it is saved first and restored at the end.
        /// </summary>
        private void drawPointLabels()
        {
            if (IsSelectionMode || !Settings.ShowPoints)
                return;

            Color4 clr = Settings.Font.Options.Colour;

            Settings.Font.Begin();
            // Depth testing is off between Begin and End so labels are not hidden by geometry in
            // front of the point; it is turned back on afterwards for later passes.
            GL.Disable(EnableCap.DepthTest);
            foreach (KeyValuePair<GmPoint, RenderingProperties> pp in Points)
            {
                GmPoint p = pp.Key;

                if (!pp.Value.IsVisible || !p.IsShownLabel)
                    continue;

                Settings.Font.Options.Colour = pp.Value.PointOrLineColor;

                // For id 12 named "Top" the label is "12 - Top"; with a null or empty name it is
                // just "12".
                string pointName = !string.IsNullOrEmpty(p.Name) ? $"{p.Id} - {p.Name}" : p.Id.ToString();

                // The label is placed from the point location with offsets 4, 4, while solid
                // labels use 0, 0 at the centre point.
                drawText(pointName, Settings.Font, p.Location, 4, 4);
            }
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();

            Settings.Font.Options.Colour = clr;
        }

        /// <summary>
        /// Fills the faces of each visible solid: first its outer boundary, then the outer boundary
        /// of every hole solid. Frozen solids are skipped only in selection mode.
        /// </summary>
        private void drawSolidsInterior()
        {
            if (cannotDrawEntityType(SelectionEntityType.Solids) || !Settings.ShowSolids)
                return;

            foreach (KeyValuePair<GmSolid, RenderingProperties> ps in Solids)
            {
                GmSolid s = ps.Key;

                if (!ps.Value.IsVisible)
                    continue;

                if (IsSelectionMode && isFrozen(s))
                    continue;

                // invalidSurface returns true for the faces this pass fills: visible surfaces that
                // are not selected, focused, highlighted or marked as a selected beam top or front
                // surface. Faces with any of these marks are not filled here.
                bool invalidSurface(GmSurface surface)
                {
                    return !surface.IsSelectedBeamTopSurface && !surface.IsSelectedBeamFrontSurface && !surface.IsHighlighted && !surface.IsFocused && !surface.IsSelected && Surfaces[surface].IsVisible;
                }

                // outer boundary
                IEnumerable<GmSurface> parentSurfaces = s.OuterBoundary.Faces.Where(f => invalidSurface(f) && f.RBO != null);
                // The Where filter is lazy, so it runs while drawSurfacesInteriorOfSolid
                // enumerates it; in normal mode it is enumerated twice, once per culling pass.
                drawSurfacesInteriorOfSolid(ps, parentSurfaces);

                // inner boundary
                if (s.HasHoleSolids)
                {
                    foreach (var hole in s.HoleSolids)
                    {
                        var surfaces = hole.OuterBoundary.Faces.Where(f => invalidSurface(f) && f.RBO != null);
                        drawSurfacesInteriorOfSolid(ps, surfaces);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the given faces for one solid. In selection mode they are drawn only when solids
        /// are a requested selection type, and they carry the solid's id rather than each
        /// surface's, so a hit on any face picks the whole solid.
        /// </summary>
        private void drawSurfacesInteriorOfSolid(KeyValuePair<GmSolid, RenderingProperties> solidProperties, IEnumerable<GmSurface> surfaces)
        {
            if (IsSelectionMode)
            {
                if ((SelectionManager.Instance.SelectionEntityType).HasFlag(SelectionEntityType.Solids))
                {
                    if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                    {
                        GL.PushName((int)SelectionEntityType.Solids);
                        GL.PushName(solidProperties.Key.Id);

                        foreach (GmSurface s in surfaces)
                            s.RBO.DrawTrias(false);

                        GL.PopName();
                        GL.PopName();
                    }
                    else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
                    {
                        SelectionManager.GetColorFromId(solidProperties.Key.Id, SelectionEntityType.Solids, out float r, out float g, out float b, out float a);
                        GL.Color4(r, g, b, a);
                        foreach (GmSurface s in surfaces)
                            s.RBO.DrawTrias(false);
                    }
                }
            }
            else
            {
                // The same draw runs twice with culling. Culling front faces first draws only
                // back-facing triangles, then culling back faces draws the front-facing ones, so
                // with blending the near side is laid over the far side. Face culling is switched
                // off again afterwards.
                Action action = () => {
                    foreach (GmSurface s in surfaces)
                    {
                        GL.Color4(solidProperties.Value.FillColor);
                        s.RBO.DrawTrias(true);
                    }
                };

                GL.Enable(EnableCap.CullFace);

                GL.CullFace(CullFaceMode.Front);
                action();

                GL.CullFace(CullFaceMode.Back);
                action();

                GL.Disable(EnableCap.CullFace);
            }
        }

        /// <summary>
        /// In wireframe style only, draws the contour lines of each visible solid that has an RBO,
        /// in a fixed mid-grey at the solid selection line width.
        /// </summary>
        private void drawSolidsContourLines()
        {
            if (cannotDrawEntityType(SelectionEntityType.Solids) || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowSolids)
                return;

            GL.LineWidth(Settings.SolidSelectionLineWidth);
            GL.Color4(0.5, 0.5, 0.5, 1);
            foreach (KeyValuePair<GmSolid, RenderingProperties> ps in Solids)
            {
                if (!ps.Value.IsVisible || ps.Key.RBO == null)
                    continue;

                ps.Key.RBO.DrawContourLines();
            }
        }

        /// <summary>
        /// Draws the surface lines of visible wireframe solids dotted, in the same mid-grey. At the
        /// end the stipple is reset to the solid pattern and disabled, so later line passes are not
        /// dotted.
        /// </summary>
        private void drawSolidsSurfaceLines()
        {
            if (cannotDrawEntityType(SelectionEntityType.Solids) || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowSolids)
                return;

            GL.LineWidth(Settings.SolidSelectionLineWidth);
            GL.Color4(0.5, 0.5, 0.5, 1);

            GL.Enable(EnableCap.LineStipple);
            GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);

            foreach (KeyValuePair<GmSolid, RenderingProperties> ps in Solids)
            {
                if (!ps.Value.IsVisible || ps.Key.RBO == null)
                    continue;

                ps.Key.RBO.DrawSurfaceLines();
            }

            GL.LineStipple(CurveStyle.Solid.Factor, CurveStyle.Solid.Pattern);
            GL.Disable(EnableCap.LineStipple);
        }

        /// <summary>
        /// In wireframe style, draws each visible solid's selection lines at its own line width. In
        /// selection mode frozen solids are skipped and the lines carry the solid's id by name
        /// stack or colour; the continue that follows keeps the normal-colour draw from also
        /// running.
        /// </summary>
        private void drawSolidsSelectionLines()
        {
            if (cannotDrawEntityType(SelectionEntityType.Solids) || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowSolids)
                return;

            foreach (KeyValuePair<GmSolid, RenderingProperties> ps in Solids)
            {
                if (!ps.Value.IsVisible)
                    continue;

                GmSolid s = ps.Key;

                if (s.RBO == null)
                    continue;

                if (IsSelectionMode)
                {
                    if (isFrozen(s))
                        continue;

                    if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                    {
                        GL.PushName((int)SelectionEntityType.Solids);
                        GL.PushName(ps.Key.Id);
                        GL.LineWidth(ps.Value.LineWidth);
                        s.RBO.DrawSelectionLines();
                        GL.PopName();
                        GL.PopName();
                    }
                    else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
                    {
                        SelectionManager.GetColorFromId(ps.Key.Id, SelectionEntityType.Solids, out float r, out float g, out float b, out float a);
                        GL.Color4(r, g, b, a);
                        GL.LineWidth(ps.Value.LineWidth);
                        s.RBO.DrawSelectionLines();
                    }

                    continue;
                }

                GL.LineWidth(ps.Value.LineWidth);
                GL.Color4(ps.Value.PointOrLineColor);
                s.RBO.DrawSelectionLines();
            }
        }

        /// <summary>
        /// Draws a normal for every visible, non-frozen face of every boundary from
        /// GetAllBoundaries, for each visible, non-frozen solid.
        /// </summary>
        private void drawSolidOrientations()
        {
            if (!Settings.ShowSolids || !Settings.ShowSolidOrientations)
                return;

            foreach (KeyValuePair<GmSolid, RenderingProperties> ps in Solids)
            {
                if (!ps.Value.IsVisible || isFrozen(ps.Key))
                    continue;

                foreach (GmSolidBoundary boundary in ps.Key.GetAllBoundaries())
                {
                    // Faces and FacesOrientations are read with the same index, so
                    // FacesOrientations needs an entry for every face; drawNormal receives the
                    // negated flag for face i.
                    for (int i = 0; i < boundary.Faces.Count; i++)
                    {
                        GmSurface surface = boundary.Faces[i];
                        if (!isVisible(surface) || isFrozen(surface))
                            continue;

                        drawNormal(surface, !boundary.FacesOrientations[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Labels sit at each solid's CenterPoint with no offset. The font colour is saved and
        /// restored and depth testing is toggled, as for the point labels.
        /// </summary>
        private void drawSolidLabels()
        {
            if (IsSelectionMode || cannotDrawEntityType(SelectionEntityType.Solids) || !Settings.ShowSolids)
                return;

            Color4 clr = Settings.Font.Options.Colour;

            Settings.Font.Begin();
            GL.Disable(EnableCap.DepthTest);
            foreach (KeyValuePair<GmSolid, RenderingProperties> ps in Solids)
            {
                GmSolid s = ps.Key;

                if (!ps.Value.IsVisible || s.RBO == null || !s.IsShownLabel)
                    continue;

                Settings.Font.Options.Colour = ps.Value.PointOrLineColor;

                string pointName = !string.IsNullOrEmpty(s.Name) ? $"{s.Id} - {s.Name}" : s.Id.ToString();

                 drawText(pointName, Settings.Font, s.CenterPoint, 0, 0);
            }
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();

            Settings.Font.Options.Colour = clr;
        }

        /// <summary>
        /// Draws local coordinate systems for visible, non-frozen solids with IsShownLCSs set, with
        /// axes in red, green and blue. When the solid has invalid shell or beam vectors, it also
        /// draws the InvalidRBO triangles, lines and points in a highlight colour.
        /// </summary>
        private void drawSolidLCSs()
        {
            if (cannotDrawEntityType(SelectionEntityType.Solids | SelectionEntityType.LCS) || !Settings.ShowSolids)
                return;

            foreach (KeyValuePair<GmSolid, RenderingProperties> p in Solids)
            {
                if (!p.Value.IsVisible)
                    continue;

                GmSolid s = p.Key;
                if (isFrozen(s) || !s.IsShownLCSs)
                    continue;

                if (s.IsFocused || s.IsSelected)
                {
                    // Focused or selected solids get one more than the selected element-type width
                    // and size, so their axes stand out; for example, a selected width of 2 draws
                    // at 3.
                    GL.LineWidth(Settings.SelectedBETypeLineWidth + 1);
                    GL.PointSize(Settings.SelectedBETypePointSize + 1);
                }
                else
                {
                    GL.LineWidth(Settings.BETypeLineWidth);
                    GL.PointSize(Settings.BETypePointSize);
                }
                if (s.LCSs != null)
                {
                    Color4 x = Color4.Red, y = Color4.Green, z = Color4.Blue;
                    foreach (CcCoordinateSystem lcs in s.LCSs) drawLCS(lcs, s, x, y, z);
                }

                if (s.HasInvalidShellOrBeamVectors)
                {
                    // The highlight colour goes through createColorForEntity for this solid first.
                    // When InvalidRBO is null, the three calls draw nothing.
                    GL.Color4(createColorForEntity(s, Settings.HighlightedEntityColor));
                    s.InvalidRBO?.DrawTriangles(true);
                    s.InvalidRBO?.DrawLines();
                    s.InvalidRBO?.DrawPoints();
                }
            }
            // Point size and line width are put back to 1, so the last solid's settings do not
            // carry into later passes.
            GL.PointSize(1);
            GL.LineWidth(1);
        }

        // This method used to display the direction of each spring according to the rendering settings..
        private void drawSpringTypes()
        {
            if (IsSelectionMode || !Settings.ShowSpringTypes || !Settings.ShowElementTypes)
                return;

            foreach (KeyValuePair<SpringType, RenderingProperties> ps in SpringTypes)
            {
                if (!ps.Value.IsVisible)
                    continue;

                SpringType s = ps.Key;

                // Each geometry entity the spring type is assigned to gets up to three symbols,
                // one per active spring whose direction vector is not zero. All of them use the
                // same spread and the spring type's colour.
                foreach (GmObject geometryEntity in s.GeometryEntities)
                {
                    if (!isVisible(geometryEntity) || isFrozen(geometryEntity))
                        continue;

                    RenderingManager.GraphicsSymbolSpread graphicsSymbolSpread;

                    // The spread follows the entity kind: centred on a point, along a curve, and
                    // centred with guiding lines on a surface. Any other kind throws
                    // NotImplementedException, which leaves the whole pass.
                    if (geometryEntity is GmPoint)
                        graphicsSymbolSpread = GraphicsSymbolSpread.Center;
                    else if (geometryEntity is GmCurve)
                        graphicsSymbolSpread = GraphicsSymbolSpread.AlongLine;
                    else if (geometryEntity is GmSurface)
                        graphicsSymbolSpread = GraphicsSymbolSpread.CenterWithGuidingLines;
                    else
                        throw new NotImplementedException();

                    // The spring type's media colour is converted to Color4 and passed through
                    // createColorForEntity with the spring type; the result is passed as both
                    // colour arguments.
                    Color4 color = createColorForEntity(s, ColorsHelper.Color4FromMediaColor(s.Color));

                    GeometrySpring geometrySpring = s.Geometry as GeometrySpring;

                    if (geometrySpring.ActivateSpring1)
                    {
                        if (geometrySpring.DirectionVector1.IsZero == false)
                        {
                            drawGraphicsSymbols(geometryEntity,
                                                s, 
                                                geometrySpring.DirectionVector1,
                                                graphicsSymbolSpread,
                                                color,
                                                color,
                                                false);
                        }
                    }
                    if (geometrySpring.ActivateSpring2)
                    {
                        if (geometrySpring.DirectionVector2.IsZero == false)
                        {
                            drawGraphicsSymbols(geometryEntity,
                                                s, 
                                                geometrySpring.DirectionVector2,
                                                graphicsSymbolSpread,
                                                color,
                                                color,
                                                false);
                        }
                    }
                    if (geometrySpring.ActivateSpring3)
                    {
                        if (geometrySpring.DirectionVector3.IsZero == false)
                        {
                            drawGraphicsSymbols(geometryEntity,
                                                s, 
                                                geometrySpring.DirectionVector3,
                                                graphicsSymbolSpread,
                                                color,
                                                color,
                                                false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills surfaces. Outside selection mode with a transparent style, surfaces are drawn
        /// twice, back faces and then front faces, as in the solid interior pass; otherwise a
        /// single pass is made.
        /// </summary>
        private void drawSurfacesInterior()
        {
            if (!Settings.ShowSurfaces || cannotDrawEntityType(SelectionEntityType.Surfaces))
                return;

            if (!IsSelectionMode && IsTransparentStyle)
            {
                GL.Enable(EnableCap.CullFace);
                GL.CullFace(CullFaceMode.Front);
                drawSurfacesCore(true);
                GL.CullFace(CullFaceMode.Back);
                drawSurfacesCore(true);
                GL.Disable(EnableCap.CullFace);
                return;
            }

            drawSurfacesCore(true);
        }

        /// <summary>
        /// Shared by the fill pass (drawTrias true: triangles in fill colour) and the wireframe
        /// selection-line pass (false: selection lines in line colour and width). Each visible
        /// surface with an RBO is drawn at most once per call, either tagged for picking or in its
        /// colours.
        /// </summary>
        private void drawSurfacesCore(bool drawTrias)
        {
            foreach (KeyValuePair<GmSurface, RenderingProperties> ps in Surfaces)
            {
                GmSurface s = ps.Key;
                if (!ps.Value.IsVisible || s.RBO == null)
                    continue;

                // When filling in normal mode with solids shown, an unmarked surface is skipped if
                // any parent solid is visible and not frozen, since drawSolidsInterior fills it in
                // that solid's colour. Focused, selected or highlighted surfaces are still drawn
                // here, so their own colours show.
                if (drawTrias && !IsSelectionMode && !s.IsFocused && !s.IsSelected && !s.IsHighlighted && Settings.ShowSolids)
                {
                    bool invalidate = s.ParentSolids.Any(solid => isVisible(solid) && !isFrozen(solid)); // U zaslonjenim Solidovima se Tr-e NE iscrtavaju
                    if (invalidate)
                        continue;
                }

                if (IsSelectionMode)
                {
                    if (isFrozen(s))
                        continue;

                    if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                    {
                        // For OpenGL selection, the hit record carries the Surfaces type name and
                        // then the surface id; triangles are picked in the fill pass and selection
                        // lines in the wireframe pass.
                        int surfaceId = s.Id;

                        GL.PushName((int)SelectionEntityType.Surfaces);
                        GL.PushName(surfaceId);

                        if (drawTrias)
                        {
                            s.RBO.DrawTrias(false);
                        }
                        else
                        {
                            GL.LineWidth(ps.Value.LineWidth);
                            s.RBO.DrawSelectionLines();
                        }

                        GL.PopName(); // surfaceId
                        GL.PopName(); // SelectionEntityType.Surfaces
                    }
                    else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
                    {
                        // In pixel picking, surfaces are left out of the id buffer when surfaces
                        // are not a requested entity type and the display style is Wireframe or
                        // WireframeSurfaceMesh. In other styles they are still drawn, so they can
                        // hide the entities behind them.
                        if (!SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Surfaces) && (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe || Settings.DisplayStyle == ViewportDisplayStyle.WireframeSurfaceMesh || Settings.DisplayStyle == ViewportDisplayStyle.Wireframe))
                        {
                            continue;
                        }

                        SelectionManager.GetColorFromId(s.Id, SelectionEntityType.Surfaces, out float r, out float g, out float b, out float a);
                        GL.Color4(r, g, b, a);

                        if (drawTrias)
                        {
                            s.RBO.DrawTrias(false);
                        }
                        else
                        {
                            GL.LineWidth(ps.Value.LineWidth);
                            s.RBO.DrawSelectionLines();
                        }
                    }

                    // Selection mode ends here for each surface, so the normal-colour draw below
                    // never reaches the pick buffer.
                    continue;
                }

                if (drawTrias)
                {
                    GL.Color4(ps.Value.FillColor);
                    s.RBO.DrawTrias(true);
                }
                else
                {
                    GL.Color4(ps.Value.PointOrLineColor);
                    GL.LineWidth(ps.Value.LineWidth);
                    s.RBO.DrawSelectionLines();
                }
            }
        }

        /// <summary>
        /// Runs only in wireframe style with surfaces shown. Outlines go through drawSurfacesCore
        /// with drawTrias false, so they follow the same frozen and picking rules as the fill pass.
        /// </summary>
        private void drawSurfacesSelectionLines()
        {
            if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe
                || !Settings.ShowSurfaces
                || cannotDrawEntityType(SelectionEntityType.Surfaces))
            {
                return;
            }

            drawSurfacesCore(false);
        }

        private void drawSurfacesMesh()
        {
            // Mesh lines appear only in the surface mesh styles, and never in the pick buffer.
            if (IsSelectionMode || (Settings.DisplayStyle != ViewportDisplayStyle.SurfaceMesh && Settings.DisplayStyle != ViewportDisplayStyle.WireframeSurfaceMesh))
                return;

            foreach (KeyValuePair<GmSurface, RenderingProperties> ps in Surfaces)
            {
                if (!ps.Value.IsVisible || ps.Key.RBO == null)
                    continue;

                // Every surface uses the one mesh line width from Settings, while the colour comes
                // from each surface's own properties.
                GL.LineWidth(Settings.SurfaceMeshLineWidth);
                GL.Color4(ps.Value.PointOrLineColor);
                // Surfaces without a built RBO are skipped above, as in the other surface loops.
                ps.Key.RBO.DrawMeshLines();
            }
        }

        /// <summary>
        /// While a NURBS surface is being edited, only its control polygon is drawn and the method
        /// returns, even in selection mode, unless cannotDrawEntityType rejects
        /// NurbsSurfaceControlPoints. Otherwise, outside selection mode only, it draws the control
        /// lines and points of every visible, non-frozen surface.
        /// </summary>
        private void drawSurfacesControlPolygons()
        {
            if (ActiveState.EditedEntity != null && ActiveState.EditedEntity is GmNurbsSurface)
            {
                if (cannotDrawEntityType(SelectionEntityType.NurbsSurfaceControlPoints))
                    return;

                drawEditedNurbsSurfaceControlPolygon(ActiveState.EditedEntity as GmNurbsSurface);
                return;
            }

            if (IsSelectionMode || !Settings.ShowControlPolygons || !Settings.ShowSurfaces)
                return;

            GL.PointSize(Settings.PointSize);
            GL.Color4(Settings.ControlPolygonColor);

            // The dotted stipple applies only to the control lines; the control points drawn after
            // them are not affected. Stipple is disabled again after the loop.
            GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
            GL.Enable(EnableCap.LineStipple);

            foreach (KeyValuePair<GmSurface, RenderingProperties> ps in Surfaces)
            {
                if (!ps.Value.IsVisible || ps.Key.RBO == null)
                    continue;

                GmSurface s = ps.Key;
                if (isFrozen(s))
                    continue;

                GL.Color4(ps.Value.PointOrLineColor);
                s.RBO.DrawControlLines();
                s.RBO.DrawControlPoints();
            }

            GL.Disable(EnableCap.LineStipple);
        }
    }
}
