/*
 * Draws the overlays that sit on top of the model view. These are legends, an axis cross, world
 * axes, bounding boxes, the point under the cursor, a flat preview of axisymmetric elements and
 * the highlighted entity. drawAuxiliaryElements orders the passes: it draws the 3D helpers with
 * depth testing on, then turns depth testing off for the screen-space overlays and the legends.
 * Each legend measures its text with the settings font and sizes itself from that. It then calls
 * beginDrawingLegend, which pushes both matrix stacks and switches to pixel coordinates. It draws
 * a column of color rectangles and then a column of names, and calls finishDrawingLegend to pop
 * the stacks. The shared rectangle is _legendColorRectangleRBO, and it must be built by
 * SetupLegendRectangle before any legend is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using QuickFont;
using OpenTK;
using OpenTK.Graphics.OpenGL;
using CALMENO.GeometryLibrary;
using OpenTK.Graphics;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Interfaces;
using System.Drawing;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using PreSettings = AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Graphics
{
    partial class RenderingManager
    {
        #region Legend

        /// <summary>
        /// Creates RBO for drawing a legend's row's color rectangle. (_legendColorRectangleRBO)
        /// </summary>
        public void SetupLegendRectangle()
        {
            // The rectangle is built once with its lower-left corner at the local origin. Its size
            // is read from the font settings at this moment, so it keeps its old size until this
            // method is called again.
            SurfaceBOData data = new SurfaceBOData();
            data.TriasVertices = new Vector3[]
                {
                    new Vector3(0, 0, 0), // 0
                    new Vector3(LegendColorRectangleWidth, 0, 0), // 1
                    new Vector3(LegendColorRectangleWidth, LegendColorRectangleHeight, 0), // 2
                    new Vector3(0, LegendColorRectangleHeight, 0), // 3
                };
            // Two counter-clockwise triangles, 0-1-2 and 0-2-3, cover the quad.
            data.TriasIndices = new int[] { 0, 1, 2, 0, 2, 3 };
            _legendColorRectangleRBO = new SurfaceRBO(data);
        }

        /// <summary>
        /// The width scales with the font size, e.g. a RenderFontSize of 12 gives a 36-unit-wide
        /// swatch.
        /// </summary>
        private float LegendColorRectangleWidth => this.Settings.RenderFontSize * 3;
        /// <summary>
        /// The height equals one measured line of testMeasureString, so the swatch is as tall as a
        /// line of legend text.
        /// </summary>
        private float LegendColorRectangleHeight => this.Settings.Font.Measure(testMeasureString).Height;

        /// <summary>
        /// Gets the maximum height required for displaying a row of the legend.
        /// </summary>
        /// <returns></returns>
        private float getLegendRowHeight()
        {
            // Approximates the real required height for this row with an empirical coeficient...
            return this.Settings.Font.Measure(testMeasureString, this.maxRowWidth, this.rowAlignment).Height + 0.25f*this.Settings.RenderFontSize;
        }

        /// <summary>
        /// Gets the right margin of a row of the legend.
        /// </summary>
        /// <returns></returns>
        private float getLegendRightMargin()
        {
            // The margin is two font sizes, e.g. 24 units at a RenderFontSize of 12.
            return 2 * Settings.RenderFontSize;
        }

        /// <summary>
        /// Gets the maximum width required for displaying a row of the legend.
        /// </summary>
        /// <param name="paramNames">Parameter names to be shown</param>
        /// <param name="headerNames">Headers to be shown</param>
        /// <returns></returns>
        private float getLegendWidth(IEnumerable<string> paramNames, params string[] headerNames)
        {
            // The margin is added to every row so the text never touches the right edge of the
            // viewport, because beginDrawingLegend right-aligns the legend using this width.
            var rightMargin = this.getLegendRightMargin();
            
            // A parameter row needs its text width plus the swatch plus the margin. Max throws on
            // an empty sequence, so both callers return early when they have no rows. Example at
            // font size 12: a name 80 wide needs 80 + 36 + 24 = 140.
            float maxLen = paramNames.Max(m => (this.Settings.Font.Measure(m, maxRowWidth, this.rowAlignment)).Width + LegendColorRectangleWidth + rightMargin);

            foreach (var header in headerNames)
            {
                // Header rows have no swatch, so only the margin is added. A header 130 wide needs
                // 154, which beats the 140 above and becomes the legend width.
                maxLen = Math.Max(maxLen, this.Settings.Font.Measure(header, maxRowWidth, this.rowAlignment).Width + rightMargin);
            }

            return maxLen;
        }

        /// <summary>
        /// Adds a box preintroducing a view legend with parameters
        /// </summary>
        private void drawFEMeshParamsLegend()
        {
            // Both the mesh-params overlay and legends in general must be enabled.
            if (!this.Settings.ShowFEMeshParams || !this.Settings.ShowLegend)
                return;

            IEnumerable<FEMeshParams> parList = null;
            string header = null;

            // Only the first of the four flags that is set is used, in the order type, size,
            // advanced, extrusion. The header and the list always come from the same branch.
            if (this.Settings.ShowFEMeshTypeParams)
            {
                header = feMeshTypeParamsHeader;
                parList = DataCenter.Instance.FEMeshTypeParams;
            }
            else if (this.Settings.ShowFEMeshSizeParams)
            {
                header = feMeshSizeParamsHeader;
                parList = DataCenter.Instance.FEMeshSizeParams;
            }
            else if (this.Settings.ShowFEMeshAdvancedParams)
            {
                header = feMeshAdvancedParamsHeader;
                parList = DataCenter.Instance.FEMeshAdvancedParams;
            }
            else if (this.Settings.ShowFEMeshExtrusionParams)
            {
                header = feMeshExtrusionParamsHeader;
                parList = DataCenter.Instance.FEMeshExtrusionParams;
            }

            // parList stays null when none of the four flags is set.
            if (parList == null) // Should never occur
                return;

            // Where is lazy, so isDrawableFEMeshParams runs again each time parList is enumerated
            // below (Any, Count and every foreach).
            parList = parList.Where<FEMeshParams>(pars => this.isDrawableFEMeshParams(pars));

            if (!parList.Any())
                return;

            #region fields
            // Each params object is paired with its name so the text loops can filter by
            // TargetGmType and visit names in the same order as the swatches.
            var paramNames = new List<Tuple<FEMeshParams, string>>();

            foreach (var pars in parList)
            {
                paramNames.Add(new Tuple<FEMeshParams, string>(pars, pars.Name));
            }
            var legendWidth = this.getLegendWidth(paramNames.Select(p => p.Item2), header);

            var legendRowHeight = this.getLegendRowHeight();

            // There is one row per parameter set plus one header row, e.g. 3 sets with a row
            // height of 20 give 80.
            var legendHeight = (parList.Count() * legendRowHeight) + legendRowHeight;
            #endregion

            this.beginDrawingLegend(legendWidth, legendHeight, legendRowHeight);

            // This steps below the header row, so the first swatch lands on the first data row.
            GL.Translate(0f, -legendRowHeight, 0);

            // Draws color rectangles for each row in the legend
            foreach (var pars in parList.Where(p => p.TargetGmType == GmObjectType.Point))
            {
                // Swatches are drawn in four passes grouped by target type, Point, Curve, Surface
                // and Solid. Each pass moves one row down, and the text loops below use the same
                // grouping so each name lines up with its color.
                GL.Color4(ColorsHelper.Color4FromMediaColor(pars.Color));
                _legendColorRectangleRBO.DrawTrias(false);
                GL.Translate(0f, -legendRowHeight, 0);
            }

            foreach (var pars in parList.Where(p => p.TargetGmType == GmObjectType.Curve))
            {
                GL.Color4(ColorsHelper.Color4FromMediaColor(pars.Color));
                _legendColorRectangleRBO.DrawTrias(false);
                GL.Translate(0f, -legendRowHeight, 0);
            }

            foreach (var pars in parList.Where(p => p.TargetGmType == GmObjectType.Surface))
            {
                GL.Color4(ColorsHelper.Color4FromMediaColor(pars.Color));
                _legendColorRectangleRBO.DrawTrias(false);
                GL.Translate(0f, -legendRowHeight, 0);
            }

            foreach (var pars in parList.Where(p => p.TargetGmType == GmObjectType.Solid))
            {
                GL.Color4(ColorsHelper.Color4FromMediaColor(pars.Color));
                _legendColorRectangleRBO.DrawTrias(false);
                GL.Translate(0f, -legendRowHeight, 0);
            }

            // Draws the texts in regards to an individual legend name
            GL.LoadIdentity();
            // The modelview was just reset to identity. The projection still carries the legend
            // origin, so the text column starts again from the legend's top-left corner.
            GL.Color4(this.Settings.BlackOrWhiteColor4);

            // This shifts past the swatch plus a one-font-size gap and raises the pen by a row
            // minus a quarter font size. At font 12 and row height 20 that is x = 48 and y = 17.
            GL.Translate(LegendColorRectangleWidth + Settings.RenderFontSize, legendRowHeight - 0.25 * Settings.RenderFontSize, 0);

            // The negative x offset cancels the column shift, so the header starts at the legend's
            // left edge, above the swatches.
            this.drawText(header, -LegendColorRectangleWidth - Settings.RenderFontSize, 0f);
            GL.Translate(0f, -legendRowHeight, 0);

            // The grouping and order match the swatch loops above, so text row n sits beside
            // swatch n.
            foreach (var pars in paramNames.Where(p => p.Item1.TargetGmType == GmObjectType.Point))
            {
                this.drawText(pars.Item2, 0f, 0f);
                GL.Translate(0f, -legendRowHeight, 0f);
            }

            foreach (var pars in paramNames.Where(p => p.Item1.TargetGmType == GmObjectType.Curve))
            {
                this.drawText(pars.Item2, 0f, 0f);
                GL.Translate(0f, -legendRowHeight, 0f);
            }

            foreach (var pars in paramNames.Where(p => p.Item1.TargetGmType == GmObjectType.Surface))
            {
                this.drawText(pars.Item2, 0f, 0f);
                GL.Translate(0f, -legendRowHeight, 0f);
            }

            foreach (var pars in paramNames.Where(p => p.Item1.TargetGmType == GmObjectType.Solid))
            {
                this.drawText(pars.Item2, 0f, 0f);
                GL.Translate(0f, -legendRowHeight, 0f);
            }

            // This pops the matrices pushed by beginDrawingLegend and turns depth testing back on.
            this.finishDrawingLegend();
        }

        /// <summary>
        /// Adds a box preintroducing a view legend with layers
        /// </summary>
        private void drawLayersLegend()
        {
            // Both the layers overlay and legends in general must be enabled.
            if (!this.Settings.ShowLayers || !this.Settings.ShowLegend)
                return;

            // Only visible, unfrozen layers holding at least one visible entity are listed. The
            // query is lazy and runs again on each Count and foreach below.
            var layers = DataCenter.Instance.Layers.Where<Layer>(
                l => l.IsVisible && !l.IsFrozen &&
                     l.AllGeometry.Any(g => this.isVisibleEntity(g)));

            // Returning here also keeps getLegendWidth from calling Max on an empty sequence.
            if (layers.Count() == 0)
                return;

            var legendRowHeight = this.getLegendRowHeight();

            var legendWidth = this.getLegendWidth(layers.Select(l => l.Name), this.layersHeader);

            // There is one row per layer plus the header row.
            var legendHeight = (layers.Count() * legendRowHeight) + legendRowHeight;

            this.beginDrawingLegend(legendWidth, legendHeight, legendRowHeight);

            GL.Translate(0f, -legendRowHeight, 0);

            // Draws color rectangles for each row in the legend
            foreach (var l in layers)
            {
                // Each layer gets a swatch in its own color, one row below the previous one, in
                // the query's order.
                GL.Color4(ColorsHelper.Color4FromMediaColor(l.Color));
                _legendColorRectangleRBO.DrawTrias(false);
                GL.Translate(0f, -legendRowHeight, 0);
            }

            // Draws the texts in regards to an individual legend name
            GL.LoadIdentity();
            GL.Color4(this.Settings.BlackOrWhiteColor4);

            // The text column uses the same offsets as the mesh-params legend so both legends look
            // alike.
            GL.Translate(LegendColorRectangleWidth + this.Settings.RenderFontSize, legendRowHeight - 0.25 * Settings.RenderFontSize, 0);

            this.drawText(layersHeader, -LegendColorRectangleWidth - Settings.RenderFontSize, 0f);
            GL.Translate(0f, -legendRowHeight, 0f);

            // The same query order is used as for the swatches, so each name sits beside its
            // layer's color.
            foreach (var name in layers.Select(l => l.Name))
            {
                this.drawText(name, 0f, 0f);
                GL.Translate(0f, -legendRowHeight, 0f);
            }

            this.finishDrawingLegend();
        }

        # endregion

        /// <summary>
        /// Draws every helper overlay for one frame, except in selection mode. The 3D helpers
        /// (grid, world axes, normals, orientations, directions, bounding boxes, cube) are drawn
        /// with depth testing on. The cursor point, axis cross and legends follow with depth
        /// testing off so they are never hidden by the model. Each legend method checks its own
        /// settings, and several may stack in the same top-right spot. Depth testing is re-enabled
        /// at the end.
        /// </summary>
        private void drawAuxiliaryElements()
        {
            // Non visual elements are not drawn or computed in selection mode
            if (this.IsSelectionMode) return;

            this.drawGrid();

            this.drawCoordinatesAxes();

            this.drawNormals();

            // Draws the solid orientations
            this.drawSolidOrientations();

            // Draws the curve directions
            this.drawCurveDirections();

            // Draws the bounding boxes
            this.drawBoundingBoxes();

            this.drawCube();

            #region Alignment with the XY plane
            // With depth testing off, the screen-space items below are drawn over any geometry.
            GL.Disable(EnableCap.DepthTest);

            // Draws the first point the mouse ray gets stuck on
            this.drawPointUnderCursor();

            this.drawAxisCross();
            #endregion


            #region Legend
            this.drawElementTypesLegend();
            this.drawMaterialsLegend();
            this.drawFEMeshParamsLegend();
            this.drawLayersLegend();
            this.drawBeam3dsLegend();
            #endregion

            // This restores depth testing for whatever is drawn after the overlays.
            GL.Enable(EnableCap.DepthTest);
        }

        /// <summary>
        /// Draws an axis cross at the left corner of the viewport.
        /// </summary>
        private void drawAxisCross()
        {
            if (!Settings.ShowAxisCross)
                return;

            // Viewport components 2 and 3 are the width and height in pixels.
            Vector4 viewport = PreScene.Camera.Viewport;
            float width = viewport[2];
            float height = viewport[3];
            // scale and translate are used as the x and y pixel offsets of the cross center, 60
            // pixels from the left and bottom edges. depth places it at -40 inside the ±100 depth
            // range set below.
            var scale = 60f;
            var translate = 60f;
            var depth = -40f;

            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            // One unit is one pixel, with a z range of ±100 so the scaled arrows are not clipped.
            GL.Ortho(0, width, 0, height, 100, -100);
            GL.Translate(scale, translate, depth);
            // This mirrors the y axis of the projection before the cross is drawn.
            GL.Scale(1, -1, 1);
            this.drawCross();
            // The projection is restored and the mode is left at Modelview. The modelview is not
            // reset here, so drawCross builds on the current modelview.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Modelview);
        }

        /// <summary>
        /// Draws a cross at the origin.
        /// </summary>
        private void drawCross()
        {
            // This push is matched by the final pop, which undoes all the translations, scales and
            // rotations made for the three arrows.
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.Translate(PreScene.Camera.ViewCenterX, PreScene.Camera.ViewCenterY, PreScene.Camera.ViewCenterZ);
            // The arrow symbol is scaled by 12, so one symbol unit is 12 units here.
            GL.Scale(12, 12, 12);
            var symbol = GraphicsSymbolsManager.Instance.GetSymbol(GraphicsSymbolType.Arrow_OriginAtStart);
            // The rotations accumulate. The X arrow is drawn after 90° about z, the Y arrow after
            // 180° about z, and the Z arrow after a further 270° about x. Each arrow gets its own
            // red, green or blue tint.
            GL.Rotate(90, 0, 0, 1);
            this.drawGraphicsSymbol(symbol, null, new Color4((byte)255, 65, 65, 255), new Color4((byte)200, 65, 65, 255));

            GL.PushMatrix();
            // The label is moved 4.5 symbol units (54 after scaling) along the rotated local y
            // axis. Depth testing is off while it is drawn so the arrow cannot hide it.
            GL.Translate(0, -4.5, 0);
            GL.Disable(EnableCap.DepthTest);
            this.drawText("X", -5, -5);
            GL.Enable(EnableCap.DepthTest);
            GL.PopMatrix();

            GL.Rotate(90, 0, 0, 1);
            this.drawGraphicsSymbol(symbol, null, new Color4((byte)65, 255, 65, 255), new Color4((byte)65, 200, 65, 255));

            GL.PushMatrix();
            GL.Translate(0, -4.5, 0);
            GL.Disable(EnableCap.DepthTest);
            this.drawText("Y", -5, -5);
            GL.Enable(EnableCap.DepthTest);
            GL.PopMatrix();

            GL.Rotate(270, 1, 0, 0);
            this.drawGraphicsSymbol(symbol, null, new Color4((byte)80, 80, 255, 255), new Color4((byte)80, 80, 200, 255));

            GL.PushMatrix();
            GL.Translate(0, -4.5, 0);
            GL.Disable(EnableCap.DepthTest);
            this.drawText("Z", -5, -5);
            GL.Enable(EnableCap.DepthTest);
            GL.PopMatrix();

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PopMatrix();
        }

        /// <summary>
        /// Draws the point under the cursor.
        /// </summary>
        private void drawPointUnderCursor()
        {
            // ActiveState decides whether there is a cursor point to show.
            if (!ActiveState.DrawPointUnderCursor) return;

            GL.Color4(Color4.Black);
            // The point size comes from the project settings, not from the viewport Settings.
            GL.PointSize(PreSettings.ProjectSettings.Instance.PointSizeUnderCursor);

            GL.Begin(PrimitiveType.Points);
            GL.Vertex3(ActiveState.PointUnderCursor.ToVector3());
            GL.End();
        }

        /// <summary>
        /// Draws the bounding boxes.
        /// </summary>
        private void drawBoundingBoxes()
        {
            // Boxes are drawn only for entity kinds whose own display flag is also on.
            if (!Settings.ShowBoundingBoxes)
                return;

            // Draws the bounding boxes of the geometric mode lines
            if (Settings.ShowCurves)
            {
                // Hidden or frozen entities are skipped. Each box uses its entity's line width.
                foreach (var pair in this.Curves)
                {
                    if (!pair.Value.IsVisible) continue;
                    var curve = pair.Key;
                    if (isFrozen(curve)) continue;
                    GL.LineWidth(pair.Value.LineWidth);

                    // The box color is the line color at half brightness with alpha unchanged,
                    // e.g. (0.8, 0.4, 0.2, 1) becomes (0.4, 0.2, 0.1, 1).
                    GL.Color4(pair.Value.PointOrLineColor.R * 0.5, pair.Value.PointOrLineColor.G * 0.5, pair.Value.PointOrLineColor.B * 0.5, pair.Value.PointOrLineColor.A);

                    curve.RBO.DrawBoundingBoxes();
                }
            }

            // Draws the bounding boxes of the geometric mode faces
            if (Settings.ShowSurfaces)
            {
                foreach (var pair in this.Surfaces)
                {
                    if (!pair.Value.IsVisible) continue;
                    var surface = pair.Key;
                    if (isFrozen(surface)) continue;
                    GL.LineWidth(pair.Value.LineWidth);

                    GL.Color4(pair.Value.PointOrLineColor.R * 0.5, pair.Value.PointOrLineColor.G * 0.5, pair.Value.PointOrLineColor.B * 0.5, pair.Value.PointOrLineColor.A);

                    surface.RBO.DrawBoundingBoxes();
                }
            }

            // Draws the bounding boxes of the geometric mode solids
            if (Settings.ShowSolids)
            {
                foreach (var pair in this.Solids)
                {
                    if (!pair.Value.IsVisible) continue;
                    var solid = pair.Key;
                    if (isFrozen(solid)) continue;
                    GL.LineWidth(pair.Value.LineWidth);

                    GL.Color4(pair.Value.PointOrLineColor.R * 0.5, pair.Value.PointOrLineColor.G * 0.5, pair.Value.PointOrLineColor.B * 0.5, pair.Value.PointOrLineColor.A);

                    solid.RBO.DrawBoundingBoxes();
                }
            }
        }

        /// <summary>
        /// Draws the coordinates axes.
        /// </summary>
        private void drawCoordinatesAxes()
        {
            // Axes are drawn from the world origin, not from the view center.
            if (!Settings.ShowAxes)
                return;

            GL.Enable(EnableCap.LineSmooth);
            GL.LineWidth(1f);

            // Each axis is 100 times the model's bounding-box diagonal, with a minimum of 100. A
            // diagonal of 0.5 gives 100, and a diagonal of 3 gives 300.
            var bboxDiag = DataCenter.Instance.BoundingBox.Diagonal.Length;
            var xSize = Math.Max(100, 100 * bboxDiag);
            var ySize = Math.Max(100, 100 * bboxDiag);
            var zSize = Math.Max(100, 100 * bboxDiag);

            GL.Begin(PrimitiveType.Lines);

            GL.Color4(XAxisColor);
            GL.Vertex3(0, 0, 0);
            GL.Vertex3(xSize, 0, 0);

            GL.Color4(YAxisColor);
            GL.Vertex3(0, 0, 0);
            GL.Vertex3(0, ySize, 0);

            GL.Color4(ZAxisColor);
            GL.Vertex3(0, 0, 0);
            GL.Vertex3(0, 0, zSize);

            GL.End();

            // Width and smoothing are reset so later line drawing is not affected.
            GL.LineWidth(1f);
            GL.Disable(EnableCap.LineSmooth);
        }

        /// <summary>
        /// Draws a preview of the flat version of axisymmetric analysis elements
        /// </summary>
        private void drawAxisymmetricPreview()
        {
            // The preview applies only to 2D projects with the preview setting on.
            if (PreSettings.PreProject.Instance.SpaceType != SpaceType.Atena2D || !Settings.ShowAxisymmetricPreview)
                return;

            // The whole preview is drawn in one color, the frozen color.
            GL.Color4(this.Settings.FrozenColor);

            if (this.Settings.ShowPoints)
            {
                foreach (var pair in this.Points)
                {
                    if (!pair.Value.IsVisible) continue;
                    var point = pair.Key;

                    // Only entities that have an axisymmetric RBO are drawn. Points contribute
                    // lines only.
                    if (point.AxiRBO != null)
                    {
                        point.AxiRBO.DrawLines();
                    }
                }
            }

            if (this.Settings.ShowCurves)
            {
                foreach (var pair in this.Curves)
                {
                    if (!pair.Value.IsVisible) continue;
                    var curve = pair.Key;

                    if (curve.AxiRBO != null)
                    {
                        curve.AxiRBO.DrawSurfaceLines();

                        // In wireframe style curves show selection lines. Otherwise their
                        // triangles are drawn as well.
                        if (this.Settings.DisplayStyle == PreSettings.ViewportDisplayStyle.Wireframe)
                            curve.AxiRBO.DrawSelectionLines();
                        else
                            curve.AxiRBO.DrawTrias(true);
                    }
                }
            }

            if (this.Settings.ShowSurfaces)
            {
                foreach (var pair in this.Surfaces)
                {
                    if (!pair.Value.IsVisible) continue;
                    var surface = pair.Key;

                    if (surface.AxiRBO != null)
                    {
                        surface.AxiRBO.DrawSurfaceLines();

                        // Surfaces show contour lines rather than triangles when not in wireframe.
                        if (this.Settings.DisplayStyle == PreSettings.ViewportDisplayStyle.Wireframe)
                            surface.AxiRBO.DrawSelectionLines();
                        else
                            surface.AxiRBO.DrawContourLines();
                    }
                }
            }
        }

        /// <summary>
        /// Draws the highlighted entity's boundary data.
        /// </summary>
        private void drawHighlightedBOData()
        {
            // Nothing is drawn while picking, and nothing unless a highlighted RBO exists and
            // drawing it is enabled.
            if (IsSelectionMode || !ActiveState.DrawHighlightedRBO || ActiveState.HighlightedRBO == null)
                return;

            GL.PointSize(Settings.SelectedPointSize);
            GL.LineWidth(Settings.SelectedLineWidth);
            GL.Color4(Settings.HighlightedEntityColor);

            // Triangles, lines and points are all drawn in the highlight color. The point size and
            // line width set above stay in effect afterward.
            ActiveState.HighlightedRBO.DrawTriangles(true);
            ActiveState.HighlightedRBO.DrawLines();
            ActiveState.HighlightedRBO.DrawPoints();
        }

        /// <summary>
        /// Does the necessary checkpointing operations for managing the drawing of the legend
        /// and assigns the legend's origin and alignment
        /// </summary>
        /// <param name="legendWidth"></param>
        /// <param name="legendHeight"></param>
        /// <param name="rowHeight"></param>
        private void beginDrawingLegend(float legendWidth, float legendHeight, float rowHeight)
        {
            // Viewport components 2 and 3 are the width and height in pixels.
            float width = PreScene.Camera.Viewport[2];
            float height = PreScene.Camera.Viewport[3];

            float legOriginX, legOriginY;
            // The legend is right-aligned to the viewport edge and starts 1.5 rows below the top.
            // For an 800×600 viewport, width 154 and row height 20, the origin is (646, 570).
            legOriginX = width - legendWidth;
            legOriginY = height - 1.5f * rowHeight;

            // Changes everything to be detemined by the window's coordinates
            GL.Disable(EnableCap.DepthTest);

            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            // One unit is one window pixel, with the y axis pointing up.
            GL.Ortho(0, width, 0, height, 1, -1);

            // The origin is placed on the projection matrix, so resetting the modelview inside the
            // legend methods returns to the legend origin, not the window corner.
            GL.Translate(legOriginX, legOriginY, 0);

            // The modelview is pushed too and the mode is left at Modelview, which
            // finishDrawingLegend relies on when it pops the modelview first.
            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.LoadIdentity();
        }

        /// <summary>
        /// Must follow beginDrawingLegend. It pops the modelview and then the projection, leaves
        /// the matrix mode set to Projection, and turns depth testing back on.
        /// </summary>
        private void finishDrawingLegend()
        {
            // Reverts everything back to be determined by the camera's coordinates
            GL.PopMatrix();
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();

            GL.Enable(EnableCap.DepthTest);
        }
    }
}
