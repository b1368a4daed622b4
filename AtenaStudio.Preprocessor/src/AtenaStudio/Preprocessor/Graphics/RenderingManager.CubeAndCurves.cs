/*
 * Draws parts of the viewport scene with immediate-mode OpenGL through OpenTK: a test cube, curves
 * with their per-material beam surfaces, curve labels, local coordinate systems, direction arrows
 * and control polygons. Every method reads the shared Settings, walks the Curves map of each curve
 * to its RenderingProperties, and returns early when the relevant display flags are off. In
 * selection mode, curves are drawn either under OpenGL names or in colours that encode their ids.
 * Coordinate-system axes and direction arrows both project a point to window coordinates, then
 * scale, translate and rotate a shared arrow symbol inside a pushed modelview matrix so it keeps
 * the same size on screen.
 */
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Tools;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class RenderingManager : IDisposable
    {
        #region Public methods

        #region Draw methods
        //Vykreslenie kocky
        private void drawCube()
        {
            // Outside test mode nothing is drawn, so _cube is only read when Settings.TestMode is
            // set.
            if (!Settings.TestMode) return;
            // Edges are drawn in all four listed styles, including the filled ones, so filled
            // faces get an outline; any other style skips the edges.
            if ((Settings.DisplayStyle == ViewportDisplayStyle.Wireframe)
                || (Settings.DisplayStyle == ViewportDisplayStyle.Solid)
                || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid)
                || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent))
            {
                GL.LineWidth(1.0f);
                GL.Color4(Settings.BlackOrWhiteColor4);

                // _cube[0..3] and _cube[4..7] are drawn as two closed loops, so each set of four
                // holds the corners of one face in order around it.
                GL.Begin(PrimitiveType.LineLoop);
                GL.Vertex3(_cube[0]);
                GL.Vertex3(_cube[1]);
                GL.Vertex3(_cube[2]);
                GL.Vertex3(_cube[3]);
                GL.End();

                GL.Begin(PrimitiveType.LineLoop);
                GL.Vertex3(_cube[4]);
                GL.Vertex3(_cube[5]);
                GL.Vertex3(_cube[6]);
                GL.Vertex3(_cube[7]);
                GL.End();

                // Each pair joins corner i to corner i+4, which needs both loops to list their
                // corners in the same order so the four side edges do not cross.
                GL.Begin(PrimitiveType.Lines);
                GL.Vertex3(_cube[0]);
                GL.Vertex3(_cube[4]);
                GL.Vertex3(_cube[1]);
                GL.Vertex3(_cube[5]);
                GL.Vertex3(_cube[2]);
                GL.Vertex3(_cube[6]);
                GL.Vertex3(_cube[3]);
                GL.Vertex3(_cube[7]);
                GL.End();

                // Resets the width to 1 after the edges so later lines are not affected.
                GL.LineWidth(1.0f);
            }

            // Faces are filled in every style except Wireframe. In Solid only the background
            // colour is set here, and no later face changes it, so all six faces share that
            // colour.
            if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe)
            {
                GL.LineWidth(1.0f);
                GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Fill);
                //bacak
                if (Settings.DisplayStyle == ViewportDisplayStyle.Solid)
                {
                    GL.Color4(Settings.BackgroundColor4);
                }
                // Each face sets its own colour only in the two outlined styles, with full alpha
                // for OutlinedSolid and 0.5 alpha for OutlinedTransparent.
                if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid))
                {
                    GL.Color4(Color4.Gold);
                }
                else if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent))
                {
                    GL.Color4(Color4.Gold.R, Color4.Gold.G, Color4.Gold.B, 0.5f);
                }
                // Corners are listed 0,3,2,1, the reverse of the edge loop, so this face winds the
                // other way from the face built from 4,5,6,7.
                GL.Begin(PrimitiveType.Polygon);
                GL.Vertex3(_cube[0]);
                GL.Vertex3(_cube[3]);
                GL.Vertex3(_cube[2]);
                GL.Vertex3(_cube[1]);
                GL.End();

                //pravy bok
                if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid))
                {
                    GL.Color4(Color4.Blue);
                }
                else if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent))
                {
                    GL.Color4(Color4.Blue.R, Color4.Blue.G, Color4.Blue.B, 0.5f);
                }
                GL.Begin(PrimitiveType.Polygon);
                GL.Vertex3(_cube[4]);
                GL.Vertex3(_cube[5]);
                GL.Vertex3(_cube[6]);
                GL.Vertex3(_cube[7]);
                GL.End();

                //predok
                if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid))
                {
                    GL.Color4(Color4.Magenta);
                }
                else if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent))
                {
                    GL.Color4(Color4.Magenta.R, Color4.Magenta.G, Color4.Magenta.B, 0.5f);
                }
                GL.Begin(PrimitiveType.Polygon);
                GL.Vertex3(_cube[0]);
                GL.Vertex3(_cube[4]);
                GL.Vertex3(_cube[5]);
                GL.Vertex3(_cube[1]);
                GL.End();

                //spodok se heve proti smeru hodinovych rucicek (jsi pod kvadrom), zadat se musi smerem hodinovych rucicek (ak sa rozhoduje o tom ci je vertex na FRONT alebo BACK strane)
                if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid))
                {
                    GL.Color4(Color4.Red);
                }
                else if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent))
                {
                    GL.Color4(Color4.Red.R, Color4.Red.G, Color4.Red.B, 0.5f);
                }
                // The Slovak note above is about winding order, which decides whether OpenGL
                // treats this face as front or back.
                GL.Begin(PrimitiveType.Polygon);
                GL.Vertex3(_cube[1]);
                GL.Vertex3(_cube[5]);
                GL.Vertex3(_cube[6]);
                GL.Vertex3(_cube[2]);
                GL.End();

                //strop
                if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid))
                {
                    GL.Color4(Color4.Green);
                }
                else if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent))
                {
                    GL.Color4(Color4.Green.R, Color4.Green.G, Color4.Green.B, 0.5f);
                }
                GL.Begin(PrimitiveType.Polygon);
                GL.Vertex3(_cube[2]);
                GL.Vertex3(_cube[6]);
                GL.Vertex3(_cube[7]);
                GL.Vertex3(_cube[3]);
                GL.End();

                //lavy bok
                if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedSolid))
                {
                    GL.Color4(Color4.DarkCyan);
                }
                else if ((Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent) || (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent))
                {
                    GL.Color4(Color4.DarkCyan.R, Color4.DarkCyan.G, Color4.DarkCyan.B, 0.5f);
                }
                GL.Begin(PrimitiveType.Polygon);
                GL.Vertex3(_cube[3]);
                GL.Vertex3(_cube[0]);
                GL.Vertex3(_cube[4]);
                GL.Vertex3(_cube[7]);
                GL.End();
            }
        }

        //Vykreslenie krivek
        private void drawCurves()
        {
            // Nothing is drawn when curves are hidden or cannotDrawEntityType rejects curves.
            // Curves without an RBO or marked not visible are skipped below.
            if (!Settings.ShowCurves || cannotDrawEntityType(SelectionEntityType.Curves)) return;

            foreach (KeyValuePair<GmCurve, RenderingProperties> keyValuePair in Curves)
            {
                GmCurve curve = keyValuePair.Key;
                if (keyValuePair.Value.IsVisible && curve.RBO != null)
                {
                    if (IsSelectionMode)
                    {
                        // Frozen curves are left out only while picking, so they can still be seen
                        // but cannot be selected.
                        if (isFrozen(curve)) continue;

                        if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                        {
                            // Pushes two names, the constant 4 and the curve id, so each hit
                            // record for this curve holds both. The two PopName calls restore the
                            // name stack for the next curve.
                            GL.PushName(4);
                            GL.PushName(curve.Id);
                            GL.LineWidth(keyValuePair.Value.LineWidth);

                            curve.RBO.DrawLines();

                            GL.PopName();
                            GL.PopName();
                        }
                        else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
                        {
                            // The colour encodes the curve id and entity type, so it must be the
                            // only colour used for the lines. Beam surfaces are not drawn in
                            // either selection path, so only the curve line can be picked.
                            SelectionManager.GetColorFromId(curve.Id, SelectionEntityType.Curves, out float r, out float g, out float b, out float a);
                            GL.Color4(r, g, b, a);
                            GL.LineWidth(keyValuePair.Value.LineWidth);

                            curve.RBO.DrawLines();
                        }
                    }
                    else
                    {
                        GL.Color4(keyValuePair.Value.PointOrLineColor);
                        GL.LineWidth(keyValuePair.Value.LineWidth);

                        curve.RBO.DrawLines();

                        // Beam surfaces are added only for simple curves that have an element type
                        // and beam RBOs, and only when materials are shown. Each material's
                        // surface is drawn in that material's colour.
                        if (curve is GmSimpleCurve simpleCurve && Settings.ShowMaterials)
                        {
                            if (simpleCurve.ElementType != null && simpleCurve.BeamRBOs != null)
                            {
                                foreach (KeyValuePair<Material, SurfaceRBO> item in simpleCurve.BeamRBOs)
                                {
                                    Material material = item.Key;
                                    SurfaceRBO rbo = item.Value;

                                    Color4 color = ColorsHelper.Color4FromMediaColor(material.Color);

                                    // Wireframe draws only the contour lines in the full material
                                    // colour. Every other style fills the triangles first.
                                    if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe)
                                    {
                                        //tu meni farbu
                                        if (Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent ||
                                            Settings.DisplayStyle == ViewportDisplayStyle.OutlinedTransparent ||
                                            curve.Layer.IsTransparent)
                                        {
                                            // Only alpha is replaced, with SolidColorAlpha, when
                                            // the style is OutlinedTransparent or the curve's
                                            // layer is transparent. RGB stays the material colour.
                                            color.A = Settings.SolidColorAlpha;
                                        }

                                        GL.Color4(color);

                                        rbo.DrawTrias(true);

                                        // Contour lines over the filled surface are drawn only in
                                        // styles other than Solid, OutlinedSolid and
                                        // OutlinedTransparent.
                                        if (Settings.DisplayStyle != ViewportDisplayStyle.OutlinedSolid &&
                                            Settings.DisplayStyle != ViewportDisplayStyle.OutlinedTransparent &&
                                            Settings.DisplayStyle != ViewportDisplayStyle.Solid)
                                        {
                                            // Halves each RGB channel and keeps alpha, so the
                                            // outline is darker than the fill. For example, (0.8,
                                            // 0.4, 0.2) becomes (0.4, 0.2, 0.1).
                                            Color4 c2 = color;
                                            c2.R = color.R * 0.5f;
                                            c2.G = color.G * 0.5f;
                                            c2.B = color.B * 0.5f;

                                            GL.Color4(c2);

                                            rbo.DrawContourLines();
                                        }
                                    }
                                    else
                                    {
                                        GL.Color4(color);

                                        rbo.DrawContourLines();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        private void drawCurveLabels()
        {
            // Labels are not drawn in selection mode, so they never take part in picking.
            if (IsSelectionMode || !Settings.ShowCurves) return;

            // Saves the shared font colour because each label overwrites it. It is put back at the
            // end so other text keeps its colour.
            Color4 oldFontColor = Settings.Font.Options.Colour;

            Settings.Font.Begin();
            // Depth testing is off between Font.Begin and Font.End so labels show through
            // geometry. It is turned back on before the font is closed.
            GL.Disable(EnableCap.DepthTest);

            foreach (KeyValuePair<GmCurve, RenderingProperties> keyValuePair in Curves)
            {
                GmCurve curve = keyValuePair.Key;

                if (keyValuePair.Value.IsVisible && curve.IsShownLabel)
                {
                    Settings.Font.Options.Colour = keyValuePair.Value.PointOrLineColor;

                    // A curve with id 12 and name "Beam" is labelled "12 - Beam". A null or empty
                    // name gives just "12".
                    string text = !string.IsNullOrEmpty(curve.Name) ? $"{curve.Id} - {curve.Name}" : curve.Id.ToString();

                    // The label is placed at the curve's midpoint in its line colour.
                    drawText(text, Settings.Font, curve.MidPoint, 0, 0);
                }
            }

            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();

            Settings.Font.Options.Colour = oldFontColor;
        }

        private void drawCurveLCSs()
        {
            // Needs curves shown, shell/beam LCSs shown and no selection mode. Frozen simple
            // curves are skipped below.
            if (IsSelectionMode || !Settings.ShowCurves || !Settings.ShowShellBeamLCSs) return;

            foreach (KeyValuePair<GmCurve, RenderingProperties> keyValuePair in Curves)
            {
                if (keyValuePair.Value.IsVisible && keyValuePair.Key is GmSimpleCurve simpleCurve && !isFrozen(simpleCurve))
                {
                    if (simpleCurve.LCSs != null && simpleCurve.IsShownLCSs)
                    {
                        // Focused or selected curves get line width and point size one step above
                        // the selected-entity settings. Other curves use the plain BE-type
                        // settings.
                        if (simpleCurve.IsFocused || simpleCurve.IsSelected)
                        {
                            GL.LineWidth(Settings.SelectedBETypeLineWidth + 1);
                            GL.PointSize(Settings.SelectedBETypePointSize + 1);
                        }
                        else
                        {
                            GL.LineWidth(Settings.BETypeLineWidth);
                            GL.PointSize(Settings.BETypePointSize);
                        }

                        foreach (CcCoordinateSystem system in simpleCurve.LCSs)
                            drawLCS(system, simpleCurve, Color4.Red, Color4.Green, Color4.Blue); // barvy RGB kvuli orientaci LCS
                    }

                    // The two branches below are exclusive. A focused or selected curve draws its
                    // invalid-beam marker wider, in a colour from createColorForEntity. Any other
                    // curve uses the plain highlighted colour. The point size is whatever was set
                    // last.
                    if (simpleCurve.HasInvalidBeamVector)
                    {
                        if (simpleCurve.IsFocused || simpleCurve.IsSelected)
                        {
                            GL.LineWidth(Settings.SelectedBETypeLineWidth + 1);
                            GL.Color4(createColorForEntity(simpleCurve, Settings.HighlightedEntityColor));

                            simpleCurve.InvalidBeamRBO.DrawLines();
                            simpleCurve.InvalidBeamRBO.DrawPoints();
                        }

                        if (!(simpleCurve.IsFocused || simpleCurve.IsSelected))
                        {
                            GL.LineWidth(Settings.SelectedBETypeLineWidth);
                            GL.Color4(Settings.HighlightedEntityColor);

                            simpleCurve.InvalidBeamRBO.DrawLines();
                            simpleCurve.InvalidBeamRBO.DrawPoints();
                        }
                    }
                }
            }
        }

        private void drawLCS(CcCoordinateSystem system, IProjectEntity parentEntity, Color4 red, Color4 green, Color4 blue)
        {
            // A null system draws nothing.
            if (system == null) return;

            GraphicsSymbol symbol = GraphicsSymbolsManager.Instance.GetSymbol(GraphicsSymbolType.Arrow_OriginAtStart);

            //transforms origin ot system to window coords 
            Vector4d originWin = default;
            // The origin is projected with the camera's MVP matrix and viewport. If the projection
            // reports failure, nothing is drawn and the modelview stack is left untouched.
            if (!CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(system.Origin.X,
                system.Origin.Y, system.Origin.Z, 1), PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport, out originWin))
                return;

            // Copies the three colours so the alpha changes below do not touch the caller's
            // values. The untouched originals are still passed to drawGraphicsSymbol.
            Color4 colorRed = new Color4(red.R, red.G, red.B, red.A);
            Color4 colorGreen = new Color4(green.R, green.G, green.B, green.A);
            Color4 colorBlue = new Color4(blue.R, blue.G, blue.B, blue.A);

            if (Settings.IsEnabledLCSTransparency)
            {
                // Alpha is multiplied by one minus the transparency setting. For example, an alpha
                // of 1 with LCSTransparency 0.25 becomes 0.75.
                colorRed.A *= (float)(1 - Settings.LCSTransparency);
                colorGreen.A *= (float)(1 - Settings.LCSTransparency);
                colorBlue.A *= (float)(1 - Settings.LCSTransparency);
            }

            GL.MatrixMode(MatrixMode.Modelview);
            // This outer push is balanced by the final PopMatrix, so the translation and scale
            // apply only to the three arrows.
            GL.PushMatrix();

            //scale with pixel precision 
            double scale = Settings.LCSSymbolsScale;
            // GetWorldScaleForPixel turns the pixel-based LCSSymbolsScale at the projected origin
            // into a world-space scale and returns the matching worldPoint. This keeps the arrows
            // the same size on screen as the camera zooms.
            double worldScale = GetWorldScaleForPixel(originWin, scale, PreScene.Camera.InverseMVPMatrix, PreScene.Camera.Viewport, out Vector4d worldPoint);

            // Translation comes before scale in the matrix, so each arrow is rotated first, then
            // scaled, then moved to worldPoint.
            GL.Translate(worldPoint.X, worldPoint.Y, worldPoint.Z);
            GL.Scale(worldScale, worldScale, worldScale);

            //X
            GL.PushMatrix();
            // Each axis rotation sits in its own push/pop pair so the rotations do not add up from
            // X to Y to Z.
            GL.MultMatrix(getRotationMatrixFromDirection(system.XAxis));

            drawGraphicsSymbol(symbol, parentEntity, red, colorRed);

            GL.PopMatrix();

            //Y
            GL.PushMatrix();
            GL.MultMatrix(getRotationMatrixFromDirection(system.YAxis));

            drawGraphicsSymbol(symbol, parentEntity, green, colorGreen);

            GL.PopMatrix();

            //Z
            GL.PushMatrix();
            GL.MultMatrix(getRotationMatrixFromDirection(system.ZAxis));

            drawGraphicsSymbol(symbol, parentEntity, blue, colorBlue);

            GL.PopMatrix();

            GL.PopMatrix();
        }

        /// <summary>
        /// One shared arrow is drawn at each visible curve's midpoint, pointing along the tangent
        /// there, in the curve colour and with no parent entity.
        /// </summary>
        private void drawCurveDirections()
        {
            if (!Settings.ShowCurves || !Settings.ShowCurveDirections) return;

            foreach (KeyValuePair<GmCurve, RenderingProperties> keyValuePair in Curves)
            {
                if (keyValuePair.Value.IsVisible)
                {
                    GmCurve curve = keyValuePair.Key;

                    GraphicsSymbol symbol = GraphicsSymbolsManager.Instance.GetSymbol(GraphicsSymbolType.Arrow_OriginAtStart);

                    //transforms origin ot curve to window coords 
                    Vector4d originWin = default;

                    CcPoint3d curveMidPoint = curve.MidPoint;
                    CcVector3d tangEntAtMid = curve.TangetAtMid;

                    // If the midpoint projection fails, the method returns rather than skipping,
                    // so the remaining curves get no arrow in this pass. No matrix has been pushed
                    // at that point.
                    if (!CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(curveMidPoint.X, curveMidPoint.Y, curveMidPoint.Z, 1), PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport, out originWin)) return;

                    GL.MatrixMode(MatrixMode.Modelview);
                    GL.PushMatrix();

                    //scale with pixel precision 
                    double scale = Settings.CurveSymbolsScale;
                    // Uses the same pixel-to-world scaling as drawLCS, with CurveSymbolsScale, so
                    // arrows keep a fixed screen size.
                    double worldScale = GetWorldScaleForPixel(originWin, scale, PreScene.Camera.InverseMVPMatrix, PreScene.Camera.Viewport, out Vector4d worldPoint);

                    GL.Translate(worldPoint.X, worldPoint.Y, worldPoint.Z);
                    GL.Scale(worldScale, worldScale, worldScale);

                    GL.PushMatrix();
                    GL.MultMatrix(getRotationMatrixFromDirection(tangEntAtMid));

                    drawGraphicsSymbol(symbol, null, Settings.CurveColor, Settings.CurveColor);

                    GL.PopMatrix();

                    GL.PopMatrix();
                }
            }
        }

        //Vykreslenie krivek - cary, kde se jednotlive body krivky spojuji primkami
        private void drawCurvesControlPolygons()
        {
            // While a NURBS curve is being edited, only its own control polygon is drawn, handled
            // by drawEditedNurbsCurveControlPolygons. ShowCurves and ShowControlPolygons are not
            // checked in that case.
            if (ActiveState.EditedEntity is GmNurbsCurve gmNurbsCurve)
            {
                if (cannotDrawEntityType(SelectionEntityType.NurbsCurveControlPoints)) return;

                drawEditedNurbsCurveControlPolygons(gmNurbsCurve);
            }
            else
            {
                // This check runs before the stipple is enabled, so an early return leaves no line
                // stipple state behind.
                if (cannotDrawEntityType(SelectionEntityType.Curves) || !Settings.ShowCurves || !Settings.ShowControlPolygons) return;

                GL.PointSize(Settings.PointSize);
                GL.Color4(Settings.ControlPolygonColor);
                // The dotted stipple applies to every control line in the loop and is turned off
                // after the loop so later lines are drawn solid.
                GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
                GL.Enable(EnableCap.LineStipple);

                foreach (KeyValuePair<GmCurve, RenderingProperties> keyValuePair in Curves)
                {
                    if (keyValuePair.Value.IsVisible)
                    {
                        GmCurve curve = keyValuePair.Key;
                        // Frozen curves and curves without an RBO are skipped. Every other visible
                        // curve draws its control lines and then its control points, all in
                        // ControlPolygonColor.
                        if (isFrozen(curve) || curve.RBO == null) continue;

                        curve.RBO.DrawControlLines();
                        curve.RBO.DrawControlPoints();
                    }
                }
                GL.Disable(EnableCap.LineStipple);
            }
        }
    }
}
#endregion

#endregion
