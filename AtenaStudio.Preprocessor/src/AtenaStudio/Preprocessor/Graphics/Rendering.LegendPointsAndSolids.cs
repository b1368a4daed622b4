/*
 * Draws the layer legend and the points and solids of the geometric model into the OpenGL viewport
 * as part of the Rendering class. Each top-level draw method first checks whether its entity type
 * may be drawn and whether the matching Show setting is on. In normal mode it then draws entities
 * that carry their own Color, and afterwards passes the drawable set to drawGeometryBatch with the
 * default colors and sizes. The overloads taking a parentEntityId serve picking in two ways:
 * SelectNames pushes the entity type and id on the GL name stack, while SelectionBuffer encodes
 * them into a flat RGBA color. Label methods draw text between Font.Begin and Font.End with depth
 * testing turned off.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

using OpenTK.Graphics.OpenGL;
using QuickFont;

using WPF = System.Windows.Media;
using SD = System.Drawing;
using OpenTK.Graphics;
using AtenaStudio.Preprocessor.Graphics;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class Rendering
    {
        /// <summary>
        /// Row height is the measured height of testMeasureString plus a quarter of the font size
        /// as spacing; for example, a measured height of 14 at font size 12 gives 14 + 3 = 17.
        /// </summary>
        private float getLegendRowHeight() => Settings.Font.Measure(testMeasureString, maxRowWidth, rowAlignment).Height + 0.25f * Settings.RenderFontSize;

        /// <summary>
        /// With font size 12 the margin is 24.
        /// </summary>
        private float getLegendRightMargin() => 2 * Settings.RenderFontSize;

        /// <summary>
        /// Each name row needs its text width plus the color rectangle and the right margin.
        /// Headers have no rectangle, so they only widen the legend when their text plus margin is
        /// wider than every row.
        /// </summary>
        private float getLegendWidth(IEnumerable<string> paramNames, params string[] headerNames)
        {
            // An empty sequence returns 0 here, before Max is called, because Max with a selector
            // throws on an empty sequence.
            if (paramNames.Count() == 0)
                return 0;

            var rightMargin = getLegendRightMargin();

            var width = paramNames.Max(m => Settings.Font.Measure(m, maxRowWidth, rowAlignment).Width + LegendColorRectangleWidth + rightMargin);

            foreach (var header in headerNames)
                width = Math.Max(width, Settings.Font.Measure(header, maxRowWidth, rowAlignment).Width + rightMargin);

            return width;
        }

        private void drawLayersLegend()
        {
            if (!Settings.ShowLayers)
                return;

            // This query is deferred and runs again on every Count() and foreach below, so the
            // rectangle pass and the name pass only line up if the layer flags do not change in
            // between.
            var layers = DataCenter.Instance.Layers.Where(l => l.IsVisible && !l.IsFrozen && l.TotalCount > 0);

            if (layers.Count() == 0)
                return;

            float rowHeight = getLegendRowHeight();
            float width = getLegendWidth(layers.Select(l => l.Name), layersHeader);
            // There is one row per layer plus one header row; for example, 3 layers with a row
            // height of 17 give 3 * 17 + 17 = 68.
            float height = layers.Count() * rowHeight + rowHeight; // Layers + header
            // Paired with finishDrawingLegend at the end of this method, so an early return after
            // this point would leave that pairing open.
            beginDrawingLegend(width, height, rowHeight);

            GL.Translate(0, -rowHeight, 0); // Preimii prvi red za layere
            foreach (Layer layer in layers)
            {
                // The swatch is drawn at the current translation; each step down by rowHeight
                // moves the next layer onto its own row.
                GL.Color4(ColorsHelper.Color4FromMediaColor(layer.Color));
                _legendColorRectangleRBO.DrawTrias(false);
                GL.Translate(0, -rowHeight, 0);
            }

            // Discards the translations made during the swatch pass, so the text pass starts again
            // from the identity matrix.
            GL.LoadIdentity();
            GL.Color4(Settings.BlackOrWhiteColor4);
            // Moves right past the swatch plus one font-size gap and up by a row less a quarter
            // font size, so that after the next step down the names sit beside their swatches.
            GL.Translate(LegendColorRectangleWidth + Settings.RenderFontSize, rowHeight - 0.25 * Settings.RenderFontSize, 0);
            // The negative x offset cancels the rightward shift, so the header starts at the left
            // edge above the swatches rather than aligned with the names.
            drawText(layersHeader, (-LegendColorRectangleWidth - Settings.RenderFontSize), 0);

            GL.Translate(0, -rowHeight, 0);
            // Uses the same query as the swatch loop, so names come out in the same order and on
            // the same rows as their colors.
            foreach (string name in layers.Select(l => l.Name))
            {
                drawText(name, 0, 0);
                GL.Translate(0, -rowHeight, 0);
            }
            finishDrawingLegend();
        }

        private void drawPoints()
        {
            if (cannotDrawEntityType(SelectionEntityType.Points))
                return;

            if (!Settings.ShowPoints)
                return;

            // Only outside selection mode: points that have a Color are drawn first at
            // SelectedPointSize in that color. The variable name is reused from the solids code.
            if (!IsSelectionMode)
            {
                var selectedSolids = DataCenter.Instance.GmPoints.Where(p => p.Color != null);
                if (selectedSolids.Any())
                {
                    GL.PointSize(Settings.SelectedPointSize);
                    foreach (var point in selectedSolids)
                    {
                        GL.Color4(point.Color.Value);
                        drawPoint(point, 0, SelectionEntityType.Points);
                    }
                }
            }
            // Drawable points then go to drawGeometryBatch with the default point color and the
            // normal and selected sizes.
            var points = DataCenter.Instance.GmPoints.Where(p => isDrawableGeometry(p));
            if (!points.Any())
                return;
            drawGeometryBatch(points, null, SelectionEntityType.Points, Settings.PointColor,
                              Settings.PointSize, Settings.LineWidth,
                              Settings.SelectedPointSize, Settings.SelectedLineWidth);
        }

        private void drawPoint(GmPoint point, int parentEntityId, SelectionEntityType entityType)
        {
            // A point without a render object is skipped without drawing anything.
            if (point.RBO == null)
                return;
            if (!IsSelectionMode)
            {
                point.RBO.DrawPoints();
            }
            else
            {
                if (SelectionManager.Instance.SelectionMethod == SelectionMethod.SelectNames)
                {
                    // A parentEntityId above 0 makes the point report its parent when picked; 0
                    // makes it report its own Id.
                    int id = parentEntityId > 0 ? parentEntityId : point.Id;
                    // Two names are pushed, type first and id second. They are popped in reverse
                    // order so the name stack stays balanced for the next entity.
                    GL.PushName((int)entityType);
                    GL.PushName(id);

                    point.RBO.DrawPoints();

                    GL.PopName();
                    GL.PopName();
                }
                else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.SelectionBuffer)
                {
                    int id = parentEntityId > 0 ? parentEntityId : point.Id;
                    // In buffer picking the entity type and id are encoded into one RGBA color, so
                    // the pixel read back identifies the entity.
                    SelectionManager.GetColorFromId(id, entityType, out float R, out float G, out float B, out float A);
                    GL.Color4(R, G, B, A);
                    point.RBO.DrawPoints();
                }
            }
        }
        /// <summary>
        /// Calls drawPoint for each point with the same parent id and entity type.
        /// </summary>
        private void drawPoints(IEnumerable<GmPoint> points, int parentEntityId, SelectionEntityType entityType)
        {
            foreach (var point in points)
            {
                drawPoint(point, parentEntityId, entityType);
            }
        }

        private void drawPointLabels()
        {
            if (cannotDrawEntityType(SelectionEntityType.Points))
                return;

            if (!Settings.ShowPoints)
                return;

            // Keeps only drawable points (with draw2DContextEnabled false) whose label is switched
            // on.
            var pointsToDraw = DataCenter.Instance.GmPoints
                                                  .Where(p => isDrawableGeometry(p, draw2DContextEnabled: false) &&
                                                              p.IsShownLabel);
            if (!pointsToDraw.Any())
                return;

            Settings.Font.Begin();
            // With depth testing off, labels are drawn over the geometry; it is turned back on and
            // the font ended in reverse order afterwards.
            GL.Disable(EnableCap.DepthTest);

            foreach (var point in pointsToDraw)
            {
                // For example, Id 5 with Name "A" gives "5 - A", and Id 5 with a null or empty
                // name gives "5".
                string name = !String.IsNullOrEmpty(point.Name) ? $"{point.Id} - {point.Name}" : point.Id.ToString();
                drawText(name, Settings.Font, point.Location, 4, 4f);
            }
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();
        }

        private void drawSolidsInterior()
        {
            if (cannotDrawEntityType(SelectionEntityType.Solids))
                return;

            if (!Settings.ShowSolids)
                return;

            if (!IsSelectionMode)
            {
                // Outside selection mode, every solid with a Color has all faces of its outer
                // boundary and of its hole solids filled in that one color. Faces whose RBO is
                // null are skipped by the ?. operator.
                var selectedSolids = DataCenter.Instance.GmSolids.Where(p => p.Color != null);
                foreach (var solid in selectedSolids)
                {
                    var color = solid.Color;
                    GL.Color4(color.Value);
                    foreach (var trias in solid.OuterBoundary.Faces)
                        trias.RBO?.DrawTrias(true);
                    if (solid.HasHoleSolids)
                    {
                        foreach (var subSolid in solid.HoleSolids)
                            foreach (var trias in subSolid.OuterBoundary.Faces)
                                trias.RBO?.DrawTrias(true);
                    }
                }
            }
            // Drawable solids then go to drawGeometryBatch with the default solid color.
            var solids = DataCenter.Instance.GmSolids.Where(s => isDrawableGeometry(s));
            if (!solids.Any())
                return;

            drawGeometryBatch(solids, null, SelectionEntityType.Solids, Settings.SolidColor,
                              Settings.PointSize, Settings.LineWidth,
                              Settings.SelectedPointSize, Settings.SelectedLineWidth);

        }
        /// <summary>
        /// parentEntityId should be DataCenter id
        /// </summary>
        private void drawSolidsInterior(IEnumerable<GmSolid> solids, int parentEntityId, SelectionEntityType entityType)
        {
            foreach (var solid in solids)
            {
                // The id is worked out once per solid, so hole solids below report the same id as
                // the solid that holds them.
                int id = parentEntityId > 0 ? parentEntityId : solid.Id;
                // Only plain faces are drawn here: faces with their own Color, or faces that are
                // focused, selected, highlighted or a selected beam front or top surface, are left
                // out of this pass.
                drawSolidInterior(solid.OuterBoundary.Faces.Where(s => s.Color == null && 
                                                                       s.IsFocused == false && 
                                                                       s.IsSelected == false && 
                                                                       s.IsHighlighted == false &&
                                                                       s.IsSelectedBeamFrontSurface == false &&
                                                                       s.IsSelectedBeamTopSurface == false), id, entityType);
                if (solid.HasHoleSolids)
                {
                    foreach (var subSolid in solid.HoleSolids)
                        drawSolidInterior(subSolid.OuterBoundary.Faces.Where(s => s.Color == null &&
                                                                                  s.IsFocused == false &&
                                                                                  s.IsSelected == false &&
                                                                                  s.IsHighlighted == false &&
                                                                                  s.IsSelectedBeamFrontSurface == false &&
                                                                                  s.IsSelectedBeamTopSurface == false), id, entityType);
                }
            }
        }

        /// <summary>
        /// parentEntityId should be DataCenter id
        /// </summary>
        private void drawSolidInterior(IEnumerable<GmSurface> surfacesToDraw, int parentEntityId, SelectionEntityType entityType)
        {
            // Normal mode passes true to drawSurfaceInterior, while both picking paths pass false.
            if (!IsSelectionMode)
            {
                foreach (var trias in surfacesToDraw)
                    drawSurfaceInterior(trias, true);
            }
            else
            {
                if (SelectionManager.Instance.SelectionMethod == SelectionMethod.SelectNames)
                {
                    // The names are pushed once for the whole group, so a hit on any surface in it
                    // resolves to the same parentEntityId.
                    GL.PushName((int)entityType);
                    GL.PushName(parentEntityId);

                    foreach (var trias in surfacesToDraw)
                        drawSurfaceInterior(trias, false);
                    
                    GL.PopName();
                    GL.PopName();
                }
                else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.SelectionBuffer)
                {
                    // One color is set for the whole group, so every surface in it reads back as
                    // the same entity.
                    SelectionManager.GetColorFromId(parentEntityId, entityType, out float R, out float G, out float B, out float A);
                    GL.Color4(R, G, B, A);
                    foreach (var trias in surfacesToDraw)
                        drawSurfaceInterior(trias, false);
                }
            }
        }

        private void drawSolidsContourLines()
        {
            // Contour lines are drawn only in the Wireframe display style.
            if (cannotDrawEntityType(SelectionEntityType.Solids) || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe)
                return;

            if (!Settings.ShowSolids)
                return;

            var solidsToDraw = DataCenter.Instance.GmSolids
                                                  .Where(s => isDrawableGeometry(s) &&
                                                              s.RBO != null);
            if (!solidsToDraw.Any())
                return;

            // Every contour line uses the same fixed mid-grey color, regardless of any solid's
            // Color.
            GL.Color4(0.5, 0.5, 0.5, 1.0);
            foreach (var solid in solidsToDraw)
                solid.RBO.DrawContourLines();
        }

        private void drawSolidsSurfaceLines()
        {
            if (cannotDrawEntityType(SelectionEntityType.Solids) || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe)
                return;

            if (!Settings.ShowSolids)
                return;

            var solidsToDraw = DataCenter.Instance.GmSolids
                                                  .Where(s => isDrawableGeometry(s) &&
                                                              s.RBO != null);
            if (!solidsToDraw.Any())
                return;

            GL.Color4(0.5, 0.5, 0.5, 1.0);

            // The stipple is set to the dotted pattern for the surface lines. Afterwards it is
            // reset to the solid pattern and disabled so that later line drawing is not dotted.
            GL.Enable(EnableCap.LineStipple);
            GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);

            foreach (var solid in solidsToDraw)
                solid.RBO.DrawSurfaceLines();

            GL.LineStipple(CurveStyle.Solid.Factor, CurveStyle.Solid.Pattern);
            GL.Disable(EnableCap.LineStipple);
        }

        private void drawSolidsSelectionLines()
        {
            if (cannotDrawEntityType(SelectionEntityType.Solids) || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe)
                return;

            if (!Settings.ShowSolids)
                return;

            if (!IsSelectionMode)
            {
                // The wider selected line width applies to the colored solids drawn next. The
                // color is set once per solid, so its hole solids share it.
                GL.LineWidth(Settings.SelectedLineWidth);
                var selectedSolids = DataCenter.Instance.GmSolids.Where(p => p.Color != null);
                foreach (var solid in selectedSolids)
                {
                    GL.Color4(solid.Color.Value);
                    solid.RBO?.DrawSelectionLines();
                    if (solid.HasHoleSolids)
                    {
                        foreach (var subSolid in solid.HoleSolids)
                            subSolid.RBO?.DrawSelectionLines();
                    }
                }
            }
            var solids = DataCenter.Instance.GmSolids.Where(s => isDrawableGeometry(s));
            if (!solids.Any())
                return;
            // The batch uses the solid selection line color and widths in place of the general
            // line widths.
            drawGeometryBatch(solids, null, SelectionEntityType.Solids, Settings.SolidSelectionLineColor,
                              Settings.PointSize, Settings.SolidSelectionLineWidth,
                              Settings.SelectedPointSize, Settings.SelectedSolidSelectionLineWidth);

        }

        /// <summary>
        /// parentEntityId should be DataCenter id
        /// </summary>
        private void drawSolidsSelectionLines(IEnumerable<GmSolid> solids, int parentEntityId, SelectionEntityType entityType)
        {
            if (!IsSelectionMode)
            {
                // Normal mode and SelectNames skip solids that have a Color, since the caller
                // above already drew those. SelectionBuffer includes them as well, so colored
                // solids can still be picked in that mode.
                foreach (var model in solids.Where(ss => ss.RBO != null && 
                                                         ss.Color == null))
                {
                    model.RBO.DrawSelectionLines();
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.SelectNames)
            {
                foreach (var model in solids.Where(ss => ss.RBO != null &&
                                                         ss.Color == null))
                {
                    // A positive parentEntityId replaces each solid's own Id as the reported id.
                    int id = parentEntityId > 0 ? parentEntityId : model.Id; 
                    GL.PushName((int)entityType);
                    GL.PushName(id);

                    model.RBO.DrawSelectionLines();

                    GL.PopName();
                    GL.PopName();
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.SelectionBuffer)
            {
                foreach (var model in solids.Where(s => s.RBO != null))
                {
                    int id = parentEntityId > 0 ? parentEntityId : model.Id;
                    // Each solid gets its own pick color unless a parent id makes them all share
                    // one.
                    SelectionManager.GetColorFromId(id, entityType, out float R, out float G, out float B, out float A);
                    GL.Color4(R, G, B, A);
                    model.RBO.DrawSelectionLines();
                }
            }
        }

        private void drawSolidLabels()
        {
            if (cannotDrawEntityType(SelectionEntityType.Solids))
                return;

            if (!Settings.ShowSolids)
                return;

            // Keeps only drawable solids (with draw2DContextEnabled false) whose label is switched
            // on.
            var solidsToDraw = DataCenter.Instance.GmSolids
                                                  .Where(s => isDrawableGeometry(s, draw2DContextEnabled: false) &&
                                                              s.IsShownLabel);
            if (!solidsToDraw.Any())
                return;

            Settings.Font.Begin();
            GL.Disable(EnableCap.DepthTest);

            foreach (var solid in solidsToDraw)
            {
                string name = !String.IsNullOrEmpty(solid.Name) ? $"{solid.Id} - {solid.Name}" : solid.Id.ToString();
                // The label is anchored at the solid's CenterPoint with zero offsets, using the
                // same "Id - Name" format as point labels.
                drawText(name, Settings.Font, solid.CenterPoint, 0, 0);
            }
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();
        }
    }
}
