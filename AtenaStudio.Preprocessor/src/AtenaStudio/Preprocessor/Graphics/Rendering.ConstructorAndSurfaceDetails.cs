/*
 * Builds the renderer from a scene and draws surface-related overlays with immediate-mode OpenGL
 * through OpenTK: control polygons, local coordinate systems, labels, edge direction arrows,
 * surface normals and solid face orientations. Each draw method first checks cannotDrawEntityType
 * and the viewport setting flags, then filters DataCenter.Instance.GmSurfaces or GmSolids through
 * isDrawableGeometry. In selection modes, control points of an edited NURBS surface are emitted
 * either inside GL name-stack entries or in per-Id colors from SelectionManager, depending on the
 * selection method. Edge direction and normal glyphs share one pattern: project a world point to
 * window coordinates, switch to an orthographic projection, draw the symbol and pop both matrix
 * stacks. The second partial block holds the shared fields and constants these methods read.
 */
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Graphics;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Graphics
{
    /// <summary>
    /// Scene rendering
    /// </summary>
    public partial class Rendering
    {
        #region Constructors

        /// <summary>
        /// Scene constructor
        /// </summary>
        public Rendering(PreProcessScene scene)
        {
            // The scene is stored once here and served by PreScene; Settings is taken from the
            // scene at construction and cannot be replaced from outside, since its setter is
            // private.
            this.scene = scene;
            Settings = scene.Settings;
            Mode = RenderingMode.Render;
            // The selection buffer has a fixed size of 5000 entries for the lifetime of this
            // renderer.
            selectBuffer = new uint[5000];
            fillArrayWithZero(selectBuffer);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Viewport settings
        /// </summary>
        public ViewportSettings Settings { get; private set; }

        /// <summary>
        /// The rendered scene
        /// </summary>
        public PreProcessScene PreScene
        {
            get { return scene; }
        }

        /// <summary>
        /// Rendering mode
        /// </summary>
        public RenderingMode Mode { get; set; }

        /// <summary>
        /// True when rendering for selection or focus
        /// </summary>
        public bool IsSelectionMode
        {
            // Both Select and Focus count as selection, so both take the picking branches of the
            // draw methods; Render, and any other mode, draws normally.
            get { return Mode == RenderingMode.Select || Mode == RenderingMode.Focus; }
        }

        #endregion Properties

        #region Draw Surface Control Polygons

        /// <summary>
        /// Draws the edited Nurbs Surface Control Polygons
        /// </summary>
        private void drawEditedNurbsSurfaceControlPolygons(GmNurbsSurface nurbsSurface)
        {
            // In normal rendering, the control points are split into four passes by their selected
            // and focused flags, and each point matches exactly one filter. The first two
            // arguments of each createColorForEntity call follow the selected and focused state of
            // that pass.
            if (!IsSelectionMode)
            {
                // Unselected Control Points
                GL.PointSize(Settings.PointSize);
                GL.Color4(createColorForEntity(false, false, false,
                    Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);

                foreach (var controlPoint in nurbsSurface.InnerControlPoints
                    .Where(p => !p.IsSelected && !p.IsFocused))
                {
                    var ccPoint = controlPoint.ControlPoint.Location;
                    GL.Vertex3(ccPoint.ToVector3());
                }

                GL.End();

                // Focused Unselected Control Points
                GL.PointSize(Settings.SelectedPointSize);
                GL.Color4(createColorForEntity(false, true, false,
                    Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);

                foreach (var controlPoint in nurbsSurface.InnerControlPoints
                    .Where(p => !p.IsSelected && p.IsFocused))
                {
                    var ccPoint = controlPoint.ControlPoint.Location;
                    GL.Vertex3(ccPoint.ToVector3());
                }

                GL.End();

                // Selected Unfocused Control Points
                GL.Color4(createColorForEntity(true, false, false,
                    Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);

                foreach (var controlPoint in nurbsSurface.InnerControlPoints
                    .Where(p => p.IsSelected && !p.IsFocused))
                {
                    var ccPoint = controlPoint.ControlPoint.Location;
                    GL.Vertex3(ccPoint.ToVector3());
                }

                GL.End();

                // Selected Focused Control Points
                GL.Color4(createColorForEntity(true, true, false,
                    Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);

                foreach (var controlPoint in nurbsSurface.InnerControlPoints
                    .Where(p => p.IsSelected && p.IsFocused))
                {
                    var ccPoint = controlPoint.ControlPoint.Location;
                    GL.Vertex3(ccPoint.ToVector3());
                }

                GL.End();

                // Point size returns to the normal size before the control lines are drawn, so
                // later drawing does not inherit the larger size.
                GL.PointSize(Settings.PointSize);

                // The dotted stipple is enabled only around DrawControlLines and disabled straight
                // after, so no other lines are stippled.
                GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);

                GL.Enable(EnableCap.LineStipple);

                nurbsSurface.RBO.DrawControlLines();

                GL.Disable(EnableCap.LineStipple);
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.FromScene)
            {
                // For scene picking, each point is wrapped in two names, 256 and then the control
                // point Id, so its hit carries both. Begin/End runs per point because OpenGL does
                // not allow name-stack changes inside Begin/End. The two pops keep the name stack
                // balanced for the next point.
                foreach (var controlPoint in nurbsSurface.InnerControlPoints)
                {
                    GL.PushName(256);
                    GL.PushName(controlPoint.Id);

                    GL.Begin(PrimitiveType.Points);
                    var ccPoint = controlPoint.ControlPoint.Location;
                    GL.Vertex3(ccPoint.ToVector3());
                    GL.End();

                    GL.PopName();
                    GL.PopName();
                }
            }
            else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.FromList)
            {
                // For list picking, each point is drawn in a color that
                // SelectionManager.GetColorFromId builds from its Id and the control-point entity
                // type. No name stack is used in this branch.
                foreach (var controlPoint in nurbsSurface.InnerControlPoints)
                {
                    float red, green, blue, alpha;
                    SelectionManager.GetColorFromId(controlPoint.Id,
                        SelectionEntityType.NurbsSurfaceControlPoints,
                        out red, out green, out blue, out alpha);

                    GL.Color4(red, green, blue, alpha);
                    GL.Begin(PrimitiveType.Points);
                    var ccPoint = controlPoint.ControlPoint.Location;
                    GL.Vertex3(ccPoint.ToVector3());
                    GL.End();
                }
            }
        }

        /// <summary>
        /// Draws the Surfaces Control Polygons
        /// </summary>
        private void drawSurfacesControlPolygons()
        {
            // Draw Control Polygons for the edited Nurbs Surface Instead of the editable ones
            if (ActiveState.EditedEntity != null
                && ActiveState.EditedEntity is GmNurbsSurface)
            {
                // While a NURBS surface is being edited, only its control polygon is drawn, and
                // the general surface polygons below are skipped in every mode. The edited entity
                // is checked against the control-point filter, not the surface filter.
                if (cannotDrawEntityType(SelectionEntityType.NurbsSurfaceControlPoints))
                    return;

                // The selection branches inside this call are the only way control points reach
                // picking, because the general path below returns in selection modes.
                drawEditedNurbsSurfaceControlPolygons(ActiveState.EditedEntity as GmNurbsSurface);
                return;
            }

            // Cannot draw this entity Type
            if (cannotDrawEntityType(SelectionEntityType.Surfaces))
                return;

            // Control polygons of non-edited surfaces are display only. They are skipped in
            // selection modes, or when either ShowControlPolygons or ShowSurfaces is off.
            if (IsSelectionMode || !Settings.ShowControlPolygons || !Settings.ShowSurfaces)
                return;

            // Surfaces without a render object are excluded, because all polygon drawing below
            // goes through RBO.
            var surfaces = DataCenter.Instance.GmSurfaces.Where(s => isDrawableGeometry(s, true) && s.RBO != null);

            // No surfaces to be drawn
            if (!surfaces.Any())
                return;

            // One point size, one color and one stipple pattern are set once and shared by every
            // surface in the loop. The points are also drawn while the stipple is enabled.
            GL.PointSize(Settings.PointSize);
            GL.Color4(Settings.ControlPolygonColor);
            GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
            GL.Enable(EnableCap.LineStipple);

            // Draw Control Lines and Control Points of the Surface Render Objects
            foreach (var surface in surfaces)
            {
                surface.RBO.DrawControlLines();
                surface.RBO.DrawControlPoints();
            }

            GL.Disable(EnableCap.LineStipple);
        }
        #endregion Draw Surface Control Polygons
        #region Draw Surface LCSs

        /// <summary>
        /// Renders The Surfaces LCSs
        /// </summary>
        private void drawSurfaceLCSs()
        {
            // The Surfaces and LCS flags are OR-combined into a single filter check.
            if (cannotDrawEntityType(SelectionEntityType.Surfaces | SelectionEntityType.LCS)
                || !Settings.ShowSurfaces)
                return;

            var surfaces = DataCenter.Instance.GmSurfaces
                .Where(s => isDrawableGeometry(s, false) && s.IsShownLCSs);

            // No surfaces to be drawn
            if (!surfaces.Any())
                return;

            // Surfaces whose LCSs list is null are skipped, even when IsShownLCSs is true.
            foreach (var surface in surfaces.Where(c => c.LCSs != null))
            {
                var tempSelectColor = Settings.SelectedEntityColor;
                Settings.SelectedEntityColor = Color4.Orange;

                Color4 xAxisColor = Color4.Red;
                Color4 yAxisColor = Color4.Green;
                Color4 zAxisColor = Color4.Blue;

                Settings.SelectedEntityColor = tempSelectColor;

                // Every LCS is drawn with fixed red, green and blue axes, the same colors as the
                // XAxisColor, YAxisColor and ZAxisColor fields.
                foreach (var lcs in surface.LCSs)
                    drawLCS(lcs, surface, xAxisColor, yAxisColor, zAxisColor);
            }

            // Draw Invalid LCSs
            var invalidSurfaces = surfaces
                .Where(s => s.HasInvalidShellVector && s.InvalidBOData != null);

            // Invalid shell LCSs are drawn over the surface with lines and points one unit wider
            // than the selected building-element widths. Focused or selected surfaces are drawn
            // first.
            if (invalidSurfaces.Any())
            {
                GL.LineWidth(Settings.SelectedBETypeLineWidth + 1);
                GL.PointSize(Settings.SelectedBETypePointSize + 1);

                foreach (var surface in invalidSurfaces.Where(s => s.IsFocused || s.IsSelected))
                {
                    // Focused or selected surfaces get an entity-dependent color from
                    // createColorForEntity. The remaining invalid surfaces share the plain
                    // HighlightedEntityColor set below.
                    GL.Color4(createColorForEntity(surface, Settings.HighlightedEntityColor));
                    surface.InvalidRBO.DrawTriangles(true);
                    surface.InvalidRBO.DrawLines();
                    surface.InvalidRBO.DrawPoints();
                }

                GL.LineWidth(Settings.SelectedBETypeLineWidth);
                // The second pass goes back to the base line width, but the point size stays one
                // larger, as in the first pass.
                GL.PointSize(Settings.SelectedBETypePointSize + 1);
                GL.Color4(Settings.HighlightedEntityColor);

                foreach (var surface in invalidSurfaces.Where(s => !s.IsFocused && !s.IsSelected))
                {
                    surface.InvalidRBO.DrawTriangles(true);
                    surface.InvalidRBO.DrawLines();
                    surface.InvalidRBO.DrawPoints();
                }

                // Point size and line width are reset to 1 rather than to the sizes that were in
                // effect before.
                GL.PointSize(1);
                GL.LineWidth(1);
            }
        }
        #endregion Draw Surface LCSs

        #region Draw Surface Labels
        /// <summary>
        /// Renders Surface labels
        /// </summary>
        private void drawSurfaceLabels()
        {
            if (cannotDrawEntityType(SelectionEntityType.Surfaces)
                || !Settings.ShowSurfaces)
                return;

            var surfaces = DataCenter.Instance.GmSurfaces
                .Where(s => isDrawableGeometry(s, false) && s.IsShownLabel);

            // No surfaces to be drawn
            if (!surfaces.Any())
                return;

            // Text drawing is bracketed by the font's Begin and End. Depth testing is turned off
            // so labels are not hidden behind geometry, and it is turned back on before End.
            Settings.Font.Begin();
            GL.Disable(EnableCap.DepthTest);
            foreach (var surface in surfaces)
            {
                // The label is the Id, followed by the name when one exists. For example, Id 12
                // with name "Roof" gives "12 - Roof", and a null or empty name gives just "12".
                string text = !string.IsNullOrEmpty(surface.Name) ?
                    string.Format("{0} - {1}", surface.Id, surface.Name) :
                    surface.Id.ToString();

                drawText(text, Settings.Font, surface.CenterPoint);
            }
            GL.Enable(EnableCap.DepthTest);
            Settings.Font.End();
        }
        #endregion Draw Surface Labels
        #region Draw Edge Directions

        /// <summary>
        /// Draws the edges' directions
        /// </summary>
        private void drawEdgesDirections()
        {
            // Edge directions are gated by the Curves filter and ShowCurves, even though the edges
            // are reached through surfaces.
            if (cannotDrawEntityType(SelectionEntityType.Curves) || !Settings.ShowCurves)
                return;

            foreach (var surface in DataCenter.Instance.GmSurfaces.Where(s => isDrawableGeometry(s, false)))
            {

                // An edge that bounds several drawable surfaces gets one arrow per surface, each
                // with that boundary's orientation.
                foreach (var boundary in surface.AllBoundaries)
                {
                    // Edges and EdgesOrientations are read by the same index, so the orientation
                    // at position i belongs to edge i.
                    for (int i = 0; i < boundary.Edges.Count; i++)
                    {
                        drawEdgeDirection(boundary.Edges[i], boundary.EdgesOrientations[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the edge's direction
        /// </summary>
        private void drawEdgeDirection(GmCurve curve, bool orientation)
        {
            // Edge directions use the same GmNormalIcon symbol as surface normals. Only the
            // direction and the colors differ.
            var symbol = GraphicsSymbolsManager.Instance.GetSymbol(GraphicsSymbolType.GmNormalIcon);

            var point = curve.MidPoint;
            // A false orientation negates the mid-point tangent, so the arrow points against the
            // curve's own parameter direction.
            var direction = orientation ? curve.TangetAtMid : -curve.TangetAtMid;

            var windowPoint = new Vector4d();
            // The mid point is projected with the camera's MVP matrix and viewport. If the
            // projection fails, the method returns before pushing any matrix, so both stacks stay
            // unchanged.
            if (!CcProjectionMatrix.TransformObjectCoordsToWindow(
                    new Vector4d(point.X, point.Y, point.Z, 1),
                    PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport,
                    ref windowPoint))
                return;

            // The projection is replaced by an orthographic frame in viewport pixels, with near
            // 100 and far -100. It is pushed first so it can be restored at the end.
            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, PreScene.Camera.Viewport[2], 0,
                PreScene.Camera.Viewport[3], 100, -100);

            // The symbol origin is placed at x, viewport height minus y, and window depth. The y
            // scale of -1 that follows mirrors the symbol's local y axis.
            GL.Translate(windowPoint.X,
                     PreScene.Camera.Viewport[3] - windowPoint.Y,
                     windowPoint.Z);

            GL.Scale(1, -1, 1);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            // The current modelview is pushed, then moved to the camera view center and scaled by
            // CurveDirectionScale, which is 11, before the rotation is applied.
            GL.Translate(scene.Camera.ViewCenterX, scene.Camera.ViewCenterY, scene.Camera.ViewCenterZ);
            GL.Scale(CurveDirectionScale, CurveDirectionScale, CurveDirectionScale);
            GL.PushMatrix();
            // The matrix built by getRotationMatrixFromDirection from the direction turns the
            // symbol. The inner push limits this rotation to the symbol alone.
            GL.MultMatrix(getRotationMatrixFromDirection(direction));
            drawGraphicsSymbol(symbol, null, Settings.SurfaceSelectionLineColor,
                Settings.SurfaceSelectionLineColor);
            // Pops mirror the pushes: two on the modelview stack, then one on the projection
            // stack. The method ends in Modelview mode.
            GL.PopMatrix();
            GL.PopMatrix();

            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();

            GL.MatrixMode(MatrixMode.Modelview);
        }
        #endregion Draw Edge Directions
        #region Draw Normals

        /// <summary>
        /// Renders the normals of various entities
        /// </summary>
        private void drawNormals()
        {
            // Normals are gated by ShowSurfaces and the Surfaces filter, and every drawable
            // surface gets one normal at its center.
            if (cannotDrawEntityType(SelectionEntityType.Surfaces) || !Settings.ShowSurfaces)
                return;

            foreach (var surface in DataCenter.Instance.GmSurfaces.Where(s => isDrawableGeometry(s, false)))
                drawNormal(surface);
        }

        /// <summary>
        /// Draws the surface's normal
        /// </summary>
        private void drawNormal(GmSurface surface, bool orientation = true)
        {
            var symbol = GraphicsSymbolsManager.Instance.GetSymbol(GraphicsSymbolType.GmNormalIcon);

            var point = surface.CenterPoint;
            // The normal at the centroid is used as is, unless a caller passes a false
            // orientation. Solids do this for faces that are reversed in their boundary.
            var direction = orientation ? surface.CcSurface.NormalAtCentroid : -surface.CcSurface.NormalAtCentroid;

            var windowPoint = new Vector4d();
            // If projecting the center point fails, nothing is pushed or drawn, as in
            // drawEdgeDirection.
            if (!CcProjectionMatrix.TransformObjectCoordsToWindow(
                    new Vector4d(point.X, point.Y, point.Z, 1),
                    PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport,
                    ref windowPoint))
                return;

            GL.MatrixMode(MatrixMode.Projection);
            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(0, PreScene.Camera.Viewport[2], 0,
                PreScene.Camera.Viewport[3], 100, -100);

            GL.Translate(windowPoint.X,
                     PreScene.Camera.Viewport[3] - windowPoint.Y,
                     windowPoint.Z);

            GL.Scale(1, -1, 1);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            GL.Translate(scene.Camera.ViewCenterX, scene.Camera.ViewCenterY, scene.Camera.ViewCenterZ);
            GL.Scale(CurveDirectionScale, CurveDirectionScale, CurveDirectionScale);
            GL.PushMatrix();
            GL.MultMatrix(getRotationMatrixFromDirection(direction));
            // The matrix setup is the same as in drawEdgeDirection, but normals are drawn in fixed
            // red and dark red instead of the surface selection line color.
            drawGraphicsSymbol(symbol, null, Color4.Red, Color4.DarkRed);
            GL.PopMatrix();
            GL.PopMatrix();

            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();

            GL.MatrixMode(MatrixMode.Modelview);
        }
        #endregion Draw Normals
        #region Draw Solid Orientation

        /// <summary>
        /// Draws the volumes' orientations
        /// </summary>
        private void drawSolidOrientations()
        {
            // Solid orientations need the Surfaces filter and ShowSolids, and they reuse
            // drawNormal on each boundary face.
            if (cannotDrawEntityType(SelectionEntityType.Surfaces) || !Settings.ShowSolids)
                return;

            foreach (var solid in DataCenter.Instance.GmSolids.Where(s => isDrawableGeometry(s, false)))
                drawSolidOrientation(solid);
        }

        /// <summary>
        /// Draws the solid's orientation
        /// </summary>
        private void drawSolidOrientation(GmSolid solid)
        {
            foreach (var boundary in solid.GetAllBoundaries())
            {
                for (int i = 0; i < boundary.Faces.Count; i++)
                {
                    // Faces and FacesOrientations are read by the same index. A face shared by
                    // several solids is drawn once per solid, with each solid's own orientation.
                    drawNormal(boundary.Faces[i], boundary.FacesOrientations[i]);
                }
            }
        }
        #endregion Draw Solid Orientation

    }
}

namespace AtenaStudio.Preprocessor.Graphics
{
    /// <summary>
    /// Scene drawings
    /// </summary>
    public partial class Rendering
    {
        #region Private Attributes
        /// <summary>
        /// Set only by the constructor, and read both directly and through PreScene.
        /// </summary>
        private PreProcessScene scene;
        private uint[] selectBuffer;
        #endregion Private Attributes
        #region Drawing Text Constants
        private readonly string feMeshSizeParamsHeader = "FE mesh size parameters:";
        private readonly string feMeshTypeParamsHeader = "FE mesh type parameters:";
        private readonly string feMeshAdvancedParamsHeader = "FE mesh advanced parameters:";
        private readonly string feMeshExtrusionParamsHeader = "FE mesh extrusion parameters:";

        private readonly string beTypesHeader = "Building element types:";
        private readonly string reTypesHeader = "Reinforcing types:";
        private readonly string springTypesHeader = "Spring types:";
        private readonly string interfaceTypesHeader = "Interface types:";

        private readonly string invalidShellsAndBeamsHeader = "Invalid LCSs of shells and beams:";
        private readonly string materialsOf1DBeamsHeader = "Materials of 1D beams:";

        private readonly string testMeasureString = "Test";

        private readonly string beamsHeader = "Beam top & front surfaces:";
        private readonly string[] frontTopSurfacesNames = new string[] { "Front surfaces", "Top surfaces" };

        private readonly string materialHeader = "Materials:";
        private readonly string layersHeader = "Layers:";

        private readonly float maxRowWidth = 1000;
        #endregion Drawing Text Constants
        #region Colors

        /// <summary>
        /// These fields carry the same red, green and blue axis colors that drawSurfaceLCSs builds
        /// locally for each surface.
        /// </summary>
        private readonly Color4 XAxisColor = Color4.Red;
        private readonly Color4 YAxisColor = Color4.Green;
        private readonly Color4 ZAxisColor = Color4.Blue;
        #endregion Colors
        #region Private Drawing Constants

        // Vertice indices are in counter clock wise order
        private Vector3[] _cube = new Vector3[]
        {
            new Vector3(0.0f, 0.0f, 0.0f), // 0 left bottom back
			new Vector3(1.0f, 0.0f, 0.0f), // 1 right bottom back
			new Vector3(1.0f, 1.0f, 0.0f), // 2 right top back
			new Vector3(0.0f, 1.0f, 0.0f), // 3 left top back
			new Vector3(0.0f, 0.0f, 1.0f), // 4 left bottom front
			new Vector3(1.0f, 0.0f, 1.0f), // 5 right bottom front
			new Vector3(1.0f, 1.0f, 1.0f), // 6 right top front
			new Vector3(0.0f, 1.0f, 1.0f), // 7 left top front
        };

        private readonly float ZFightingOffset = 0.00005f;
        private readonly float colorCoeffOfGraphicSymbolLines = 0.7f;

        private readonly double LCSScale = 15;
        /// <summary>
        /// Used as the uniform scale of both edge-direction and normal glyphs, unlike LCSScale,
        /// which is not used in this file.
        /// </summary>
        private readonly double CurveDirectionScale = 11;

        #endregion Private Drawing Constants
    }
}
