/*
 * Draws the surface overlays for the rendering manager: the control points and dotted control
 * lines of a NURBS surface being edited, local coordinate system triads, highlights for invalid
 * shell vectors, text labels, normal arrows at surface centroids, and wireframe contour and
 * surface lines. Every routine that loops over Surfaces skips entries whose rendering properties
 * are not visible. Depending on the routine, it also skips frozen surfaces or surfaces without an
 * RBO. The routines work directly on shared OpenGL state such as line width, point size, colour,
 * line stipple and depth test. Some routines put that state back when they finish; others leave it
 * for the next call.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class RenderingManager : IDisposable
    {
        /// <summary>
        /// In selection mode each inner control point is emitted under a two-level name, entity
        /// type first and then point id, so a pick hit can identify the point. Otherwise the points
        /// are drawn in four groups by their selected and focused flags, followed by the dotted
        /// control lines.
        /// </summary>
        private void drawEditedNurbsSurfaceControlPolygon(GmNurbsSurface nurbsSurface)
        {
            if (IsSelectionMode)
            {
                if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                {
                    foreach (var cp in nurbsSurface.InnerControlPoints)
                    {
                        // Names cannot be changed between GL.Begin and GL.End. For that reason
                        // each point gets its own Begin/End pair inside its push/pop of the type
                        // and id.
                        GL.PushName((int) SelectionEntityType.NurbsSurfaceControlPoints);
                        GL.PushName(cp.Id);

                        GL.Begin(PrimitiveType.Points);
                        GL.Vertex3(cp.ControlPoint.Location.ToVector3());
                        GL.End();

                        GL.PopName();
                        GL.PopName();
                    }
                }
                else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                {
                    foreach (var cp in nurbsSurface.InnerControlPoints)
                    {
                        SelectionManager.GetColorFromId(cp.Id
                                                      , SelectionEntityType.NurbsSurfaceControlPoints
                                                      , out var r, out var g, out var b, out var a);

                        GL.Color4(r, g, b, a);

                        GL.Begin(PrimitiveType.Points);
                        GL.Vertex3(cp.ControlPoint.Location.ToVector3());
                        GL.End();
                    }
                }
            }
            else
            {
                // The four Where filters cover (not selected, not focused), (not selected,
                // focused), (selected, not focused) and (selected, focused). Each control point is
                // therefore drawn exactly once. Points in this first group use the normal point
                // size.
                GL.PointSize(Settings.PointSize);
                GL.Color4(createColorForEntity(false, false, false, Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);
                foreach (var p in nurbsSurface.InnerControlPoints.Where(p =>
                                                                               !p.IsSelected
                                                                            && !p.IsFocused))
                {
                    GL.Vertex3(p.ControlPoint.Location.ToVector3());
                }
                GL.End();

                // The three remaining groups share the larger selected point size. The first two
                // flags passed to createColorForEntity match each group's IsSelected and IsFocused
                // values.
                GL.PointSize(Settings.SelectedPointSize);
                {
                    GL.Color4(createColorForEntity(false, true, false,
                                                   Settings.ControlPolygonColor));
                    GL.Begin(PrimitiveType.Points);
                    foreach (var p
                        in nurbsSurface.InnerControlPoints.Where(p => !p.IsSelected && p.IsFocused))
                    {
                        GL.Vertex3(p.ControlPoint.Location.ToVector3());
                    }

                    GL.End();
                }
                {
                    GL.Color4(createColorForEntity(true, false, false,
                                                   Settings.ControlPolygonColor));
                    GL.Begin(PrimitiveType.Points);
                    foreach (var p
                        in nurbsSurface.InnerControlPoints.Where(p => p.IsSelected && !p.IsFocused))
                    {
                        GL.Vertex3(p.ControlPoint.Location.ToVector3());
                    }

                    GL.End();
                }
                {
                    GL.Color4(createColorForEntity(true, true, false,
                                                   Settings.ControlPolygonColor));
                    GL.Begin(PrimitiveType.Points);
                    foreach (var p
                        in nurbsSurface.InnerControlPoints.Where(p => p.IsSelected && p.IsFocused))
                    {
                        GL.Vertex3(p.ControlPoint.Location.ToVector3());
                    }

                    GL.End();
                }

                // The normal point size is restored before the control lines are drawn dotted.
                // Stippling is turned off afterwards so that later lines are not drawn dotted.
                GL.PointSize(Settings.PointSize);
                GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
                GL.Enable(EnableCap.LineStipple);
                nurbsSurface.RBO.DrawControlLines();
                GL.Disable(EnableCap.LineStipple);
            }
        }

        /// <summary>
        /// Drawing happens only when both the surface display setting and the shell/beam LCS
        /// setting are on. Each LCS is drawn with a red X axis, a green Y axis and a blue Z axis.
        /// </summary>
        private void drawSurfaceLCSs()
        {
            if (!Settings.ShowSurfaces || !Settings.ShowShellBeamLCSs)
            {

                return;
            }

            foreach (var kv in Surfaces)
            {
                var renderingProperties = kv.Value;
                if (!renderingProperties.IsVisible)
                {
                    continue;
                }

                var surface = kv.Key;
                if (isFrozen(surface))
                {
                    continue;
                }

                if (surface.RBO == null)
                {
                    continue;
                }

                if (surface.IsShownLCSs && surface.LCSs != null)
                {
                    // A focused or selected surface is drawn one unit thicker than the selected
                    // sizes. For example, a selected line width of 2 is drawn as 3.
                    if (surface.IsFocused || surface.IsSelected)
                    {
                        GL.LineWidth(Settings.SelectedBETypeLineWidth + 1f);
                        GL.PointSize(Settings.SelectedBETypePointSize + 1f);
                    }
                    else
                    {
                        GL.LineWidth(Settings.BETypeLineWidth);
                        GL.PointSize(Settings.BETypePointSize);
                    }

                    var colX = Color4.Red;
                    var colY = Color4.Green;
                    var colZ = Color4.Blue;

                    foreach (var lcs in surface.LCSs)
                    {
                        drawLCS(lcs, surface, colX, colY, colZ);
                    }
                }

                // This check is independent of IsShownLCSs. Invalid shell vector geometry has its
                // own buffer object and is drawn in the highlight colour as triangles, lines and
                // points.
                if (surface.HasInvalidShellVector && surface.InvalidRBO != null)
                {
                    if (surface.IsFocused || surface.IsSelected)
                    {
                        GL.LineWidth(Settings.SelectedBETypeLineWidth + 1f);
                        GL.PointSize(Settings.SelectedBETypePointSize + 1f);
                    }
                    else
                    {
                        GL.LineWidth(Settings.SelectedBETypeLineWidth);
                        GL.PointSize(Settings.SelectedBETypePointSize);
                    }

                    GL.Color4(Settings.HighlightedEntityColor);
                    surface.InvalidRBO.DrawTriangles(true);
                    surface.InvalidRBO.DrawLines();
                    surface.InvalidRBO.DrawPoints();
                }
            }
        }

        /// <summary>
        /// Each label is drawn at its surface's center point with depth testing disabled, so it
        /// stays readable over geometry. Nothing is drawn in selection mode.
        /// </summary>
        private void drawSurfaceLabels()
        {
            if (IsSelectionMode) return;

            if (!Settings.ShowSurfaces) return;

            // The colour is saved because the loop changes it for each surface. It is restored
            // after Font.End.
            var oldColor = Settings.Font.Options.Colour;
            Settings.Font.Begin();
            GL.Disable(EnableCap.DepthTest);

            foreach (var kv in Surfaces)
            {
                var surface = kv.Key;

                if (!kv.Value.IsVisible ||
                    surface.RBO == null ||
                    !surface.IsShownLabel)
                {
                    continue;
                }

                Settings.Font.Options.Colour = kv.Value.PointOrLineColor;
                // Surface Id 12 named "Roof" gives "12 - Roof". A null or empty name gives just
                // "12".
                string label = !string.IsNullOrEmpty(surface.Name) ?
                    $"{surface.Id} - {surface.Name}" :
                    surface.Id.ToString();
                drawText(label, Settings.Font, surface.CenterPoint, 0f, 0f);
            }

            // Depth testing and the font are restored in the reverse order of their setup.
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();
            Settings.Font.Options.Colour = oldColor;
        }

        private void drawNormals()
        {
            if (!Settings.ShowSurfaces || !Settings.ShowNormals)
            {
                return;
            }

            foreach (var kv in Surfaces)
            {
                var renderingProperties = kv.Value;
                if (!renderingProperties.IsVisible)
                {
                    continue;
                }

                var surface = kv.Key;
                if (isFrozen(surface))
                {
                    continue;
                }

                // The normal is flipped for every face type other than Shell.
                var reverseNormal = surface.CcSurface.T3dFaceType != T3dFaceType.Shell;

                drawNormal(surface, reverseNormal);
            }
        }

        /// <summary>
        /// The arrow is drawn at a fixed on-screen size. The center is projected to window
        /// coordinates, then GetWorldScaleForPixel returns a scale factor and the world-space
        /// center. The modelview matrix is translated there, scaled uniformly, and rotated to point
        /// along the normal.
        /// </summary>
        private void drawNormal(GmSurface surface, bool reverseNormal)
        {
            var symbol = GraphicsSymbolsManager.Instance.GetSymbol(GraphicsSymbolType.Arrow_OriginAtStart);

            var center = surface.CenterPoint;

            var normal = reverseNormal ?
                -surface.CcSurface.NormalAtCentroid :
                surface.CcSurface.NormalAtCentroid;

            Vector4d centerInWindowCoords = default;
            var okTransform = CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(center.X, center.Y, center.Z, 1d),
                                                                               PreScene.Camera.MVPMatrix,
                                                                               PreScene.Camera.Viewport,
                                                                               out centerInWindowCoords);

            // When the projection fails, the method returns before any matrix push, so the
            // modelview stack stays balanced.
            if (!okTransform)
            {
                return;
            }

            GL.MatrixMode(MatrixMode.Modelview);

            GL.PushMatrix();

            var symbolScale = Settings.SurfaceSymbolsScale;

            Vector4d centerInWorldCoords;
            var worldScaleForPixel =
                GetWorldScaleForPixel(centerInWindowCoords,
                                      symbolScale,
                                      PreScene.Camera.InverseMVPMatrix,
                                      PreScene.Camera.Viewport,
                                      out centerInWorldCoords);

            GL.Translate(
                centerInWorldCoords.X,
                centerInWorldCoords.Y,
                centerInWorldCoords.Z);

            GL.Scale(worldScaleForPixel, worldScaleForPixel, worldScaleForPixel);

            // The inner push confines the rotation to the symbol. The two pops match the two
            // pushes.
            GL.PushMatrix();
            GL.MultMatrix(getRotationMatrixFromDirection(normal));
            drawGraphicsSymbol(symbol, null, Color4.Red, Color4.DarkRed);
            GL.PopMatrix();

            GL.PopMatrix();
        }

        /// <summary>
        /// Contour lines are drawn only in the wireframe display style and only when surfaces are
        /// shown. All surfaces use one gray colour and the surface selection line width.
        /// </summary>
        private void drawSurfacesContourLines()
        {
            if (cannotDrawEntityType(SelectionEntityType.Surfaces))
            {
                return;
            }

            if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowSurfaces)
            {
                return;
            }

            var originalLineWidth = Settings.SurfaceSelectionLineWidth;

            GL.LineWidth(originalLineWidth);

            var colC = new Color4(0.5f, 0.5f, 0.5f, 1f);

            GL.Color4(colC);

            foreach (var kv in Surfaces)
            {
                var renderingProperties = kv.Value;
                if (!renderingProperties.IsVisible)
                {
                    continue;
                }

                var surface = kv.Key;
                if (surface.RBO == null)
                {
                    continue;
                }

                surface.RBO.DrawContourLines();
            }
        }

        /// <summary>
        /// Surface lines are drawn dotted and gray, but only in wireframe style. The width set here
        /// is replaced for each surface by that surface's own LineWidth from its rendering
        /// properties.
        /// </summary>
        private void drawSurfacesSurfaceLines()
        {
            if (cannotDrawEntityType(SelectionEntityType.Surfaces))
            {
                return;
            }

            if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowSurfaces)
            {
                return;
            }

            var originalLineWidth = Settings.SurfaceSelectionLineWidth;

            GL.LineWidth(originalLineWidth);

            var colC = new Color4(0.5f, 0.5f, 0.5f, 1f);

            GL.Color4(colC);

            GL.Enable(EnableCap.LineStipple);
            GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);

            foreach (var kv in Surfaces)
            {
                var renderingProperties = kv.Value;
                if (!renderingProperties.IsVisible)
                {
                    continue;
                }

                var surface = kv.Key;
                if (surface.RBO == null)
                {
                    continue;
                }

                GL.LineWidth(renderingProperties.LineWidth);

                surface.RBO.DrawSurfaceLines();
            }

            // The stipple pattern is reset to solid and stippling is disabled, so later line
            // drawing is not affected.
            GL.LineStipple(CurveStyle.Solid.Factor, CurveStyle.Solid.Pattern);
            GL.Disable(EnableCap.LineStipple);
        }

        public enum GraphicsSymbolSpread
        {
            Center,
            AlongLine,
            CenterWithGuidingLines,
        }
    }
}
