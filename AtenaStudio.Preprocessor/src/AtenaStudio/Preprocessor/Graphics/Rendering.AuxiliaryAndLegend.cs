/*
 * Draws the viewport overlays that are not model geometry: name labels for analytic objects placed
 * on their assigned geometry, helpers such as grid, axes, normals, bounding boxes and the cursor
 * point, a corner axis cross, and the screen-space frame for legends. drawAuxiliaryElements
 * dispatches most of these from the current Settings flags, drawing scene-space helpers first and
 * screen overlays last with depth testing off. Several methods push OpenGL projection or modelview
 * matrices and pop them in the same mode. beginDrawingLegend and finishDrawingLegend must be
 * called as a pair around each legend. Label text is drawn between Settings.Font.Begin and End,
 * and the font colour is restored afterwards.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.Graphics
{
	/// <summary>
	/// Responsible for all the rendering of the Preprocessor.
	/// </summary>
	public partial class Rendering
	{
		/// <summary>
		/// Draws name labels only for monitors that pass isDrawableMonitor and have IsShownLabel
		/// set, and only when the monitor entity type and the monitor display are both enabled.
		/// </summary>
		private void drawMonitorLabels()
        {
			if (cannotDrawEntityType(SelectionEntityType.Monitors) || !Settings.ShowMonitors)
				return;
            
			var monitorsToDraw = DataCenter.Instance.AmMonitors.Where(m => isDrawableMonitor(m) && m.IsShownLabel);
            // Where is lazy, so Any only probes the sequence; this avoids opening a font batch
            // when no monitor qualifies.
            if(!monitorsToDraw.Any())
				return;

			drawAmObjectLabels(monitorsToDraw);
            
		}

		/// <summary>
		/// A monitor is hidden when the display category of its subject is off, when the monitor
		/// itself is hidden, or when none of its assigned geometry is visible on a visible layer. A
		/// curve monitor whose only curve sits on a hidden layer returns false, and so does a
		/// monitor with empty AssignedGeometry.
		/// </summary>
		private bool isDrawableMonitor(AmMonitor monitor)
		{
			if (monitor.SubjectType == MonitorSubject.Point && !Settings.ShowPoints)
				return false;

			if (monitor.SubjectType == MonitorSubject.Curve && !Settings.ShowCurves)
				return false;

			if (monitor.SubjectType == MonitorSubject.Surface && !Settings.ShowSurfaces)
				return false;

			if (monitor.SubjectType == MonitorSubject.Solid && !Settings.ShowSolids)
				return false;

			if (!monitor.IsVisible)
				return false;

			return monitor.AssignedGeometry.Any(g => g.IsVisible && g.Layer != null && g.Layer.IsVisible);
		}
		

		/// <summary>
		/// Handles conditions, monitors and selections in one pass, using type tests to pick each
		/// object's colour and geometry list. Conditions take their load case colour, and monitors
		/// and selections take their own. Objects of any other type, or ones failing their
		/// drawability check, are skipped.
		/// </summary>
		private void drawAmObjectLabels<T>(IEnumerable<T> amObjects)
			where T : AmObject, IDrawable
		{
			Settings.Font.Begin();
			var prevFontColor = Settings.Font.Options.Colour;
			

			foreach (var amObj in amObjects)
			{
				AmCondition condition = amObj as AmCondition;
				AmMonitor monitor = amObj as AmMonitor;
				AmSelection selection = amObj as AmSelection;

				Color loadCaseColor;
				List<GmObject> assignedGeometry;

                if (condition != null)
                {
					if (!isDrawableCondition(condition))
						continue;
					loadCaseColor = condition.LoadCase.Color;
					assignedGeometry = condition.AssignedGeometry;
                }
				else if (monitor != null)
				{
					if (!isDrawableMonitor(monitor))
						continue;
					loadCaseColor = monitor.Color;
					assignedGeometry = monitor.AssignedGeometry;
				}
				else
				{
					if(selection == null || !isDrawableSelection(selection))
						continue;
					loadCaseColor = selection.Color;
					assignedGeometry = selection.AssignedGeometry;
				}

				// One label is drawn per assigned geometry item, so an object assigned to three
				// curves shows its name three times.
				foreach (var geom in assignedGeometry)
				{
					OpenTK.Graphics.Color4 cond_color = createColorForEntity(amObj, loadCaseColor.Color4FromMediaColor());
					// Scales the RGB channels by colorCoeffOfGraphicSymbolLines and keeps alpha.
					// With a coefficient of 0.5, (1, 0.4, 0.2, 1) becomes (0.5, 0.2, 0.1, 1).
					OpenTK.Graphics.Color4 g_symbol_color = new OpenTK.Graphics.Color4(cond_color.R * colorCoeffOfGraphicSymbolLines, cond_color.G * colorCoeffOfGraphicSymbolLines, cond_color.B * colorCoeffOfGraphicSymbolLines, cond_color.A);
					Settings.Font.Options.Colour = g_symbol_color;

					CcPoint3d labelPosition = CcPoint3d.Unset;
					// Picks the label anchor: a point's location, a curve's midpoint, or the
					// centre point of a surface or solid.
					switch (geom.GmObjectType)
					{
						case GmObjectType.Point:
							labelPosition = (geom as GmPoint).Location;
							break;
						case GmObjectType.Curve:
							labelPosition = (geom as GmCurve).MidPoint;
							break;
						case GmObjectType.Surface:
							labelPosition = geom.CenterPoint;
							break;
						case GmObjectType.Solid:
							labelPosition = geom.CenterPoint;
							break;
						case GmObjectType.Point:
						case GmObjectType.Surface:
						default:
							throw new NotImplementedException();
					}

					float labelOffsetX = 4;
					float labelOffsetY = 4;

					drawText(amObj.Name, Settings.Font, labelPosition, labelOffsetX, labelOffsetY);
				}

			}
			// Restores the colour saved before the loop so later text is unaffected; End closes
			// the Begin opened at the top.
			Settings.Font.Options.Colour = prevFontColor;
			Settings.Font.End();
		}

		#region Auxiliary 

		private void drawAuxiliaryElements()
		{
			// Nothing in this method is drawn while IsSelectionMode is set.
			if (IsSelectionMode)
				return;

				if (Settings.ShowGrid)
					drawGrid();

				if (Settings.ShowAxes)
					drawCoordinatesAxes();

                if (Settings.ShowNormals)
					drawNormals();

				if (Settings.ShowSolidOrientations)
					drawSolidOrientations();

				if (Settings.ShowCurveDirections)
					drawCurveDirections();

				if (Settings.ShowBoundingBoxes)
					drawBoundingBoxes();

				if (Settings.TestMode)
					drawCube();

			// Depth testing is turned off so the cursor point, axis cross and legends always
			// appear over the geometry. It is turned back on at the end so later passes are depth
			// tested again.
			GL.Disable(EnableCap.DepthTest);
			if (ActiveState.DrawPointUnderCursor)
			{
				drawPointUnderCursor();
			}

			if (Settings.ShowAxisCross)
				drawAxisCross();

			if (Settings.ShowLegend)
			{
				drawElementTypesLegend();
				drawMaterialsLegend();
				drawFEMeshParamsLegend();
				drawLayersLegend();
				drawBeam3dsLegend();
			}
			GL.Enable(EnableCap.DepthTest);

		}


		/// <summary>
		/// Draws the AxiRBO buffers of visible points, curves and surfaces in the frozen colour.
		/// Wireframe style uses selection lines; otherwise curves add triangles and surfaces add
		/// contour lines.
		/// </summary>
		private void drawAxisymmetricPreview()
		{
			//only visible in axisymmetric space
			if (PreProject.Instance.SpaceType != SpaceType.Axisymmetric || !Settings.ShowAxisymmetricPreview)
				return;

			GL.Color4(Settings.FrozenColor);

			if (Settings.ShowPoints)
			{
				foreach (var point in DataCenter.Instance.GmPoints.Where(p => isDrawableGeometry(p) && p.AxiRBO != null))
				{
					point.AxiRBO.DrawLines();
				}
			}

			if (Settings.ShowCurves)
			{
				foreach (var curve in DataCenter.Instance.GmCurves.Where(c => isDrawableGeometry(c) && c.AxiRBO != null))
				{
					curve.AxiRBO.DrawSurfaceLines();
					if (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe)
						curve.AxiRBO.DrawSelectionLines();
					else
						curve.AxiRBO.DrawTrias();
				}
			}

			if (Settings.ShowSurfaces)
			{
				foreach (var surface in DataCenter.Instance.GmSurfaces.Where(s => isDrawableGeometry(s) && s.AxiRBO != null))
				{
					surface.AxiRBO.DrawSurfaceLines();
					if (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe)
						surface.AxiRBO.DrawSelectionLines();
					else
						surface.AxiRBO.DrawContourLines();
				}
			}
		}

		private void drawBoundingBoxes()
		{
			GL.Color4(OpenTK.Graphics.Color4.DarkGray);
			GL.LineWidth(1.0f);

            // The category flags are tested inside each filter, so a hidden category contributes
            // nothing. Boxes are then drawn only for the curves, surfaces and solids returned here
            // that have an RBO.
            var topLevelEntities = TopologyExplorer.GetOnlyTheHighestGeometry(DataCenter.Instance.GmPoints.Where(p => Settings.ShowPoints && this.isDrawableGeometry(p, false)),
				DataCenter.Instance.GmCurves.Where(p => Settings.ShowCurves && this.isDrawableGeometry(p, false)),
				DataCenter.Instance.GmSurfaces.Where(p => Settings.ShowSurfaces && this.isDrawableGeometry(p, false)),
				DataCenter.Instance.GmSolids.Where(p => Settings.ShowSolids && this.isDrawableGeometry(p, false)),
				DataCenter.Instance.GmInterfaces2d.Where(i => Settings.ShowInterfaces2d && this.isDrawableGeometry(i, false)),
				DataCenter.Instance.GmInterfaces3d.Where(i => Settings.ShowInterfaces3d && this.isDrawableGeometry(i, false)));


            if (topLevelEntities.Curves.Count > 0)
            {
				foreach (var curve in topLevelEntities.Curves.Where(c => c.RBO != null))
				{
					curve.RBO.DrawBoundingBoxes();
				}
            }

			if (topLevelEntities.Surfaces.Count > 0)
			{
				foreach (var surface in topLevelEntities.Surfaces.Where(s => s.RBO != null))
				{
					surface.RBO.DrawBoundingBoxes();
				}
			}

			if (topLevelEntities.Solids.Count > 0)
			{
				foreach (var solid in topLevelEntities.Solids.Where(s => s.RBO != null))
				{
					solid.RBO.DrawBoundingBoxes();
				}
			}
		}

		private void drawPointUnderCursor()
		{
			GL.Color4(OpenTK.Graphics.Color4.Black);
			// The point size comes from user preferences and is not reset here.
			GL.PointSize((float)UserPreferences.Instance.PointSizeUnderCursor);

			GL.Begin(PrimitiveType.Points);
			GL.Vertex3(ActiveState.PointUnderCursor.ToVector3());
			GL.End();
		}

		private void drawCoordinatesAxes()
		{
			GL.Enable(EnableCap.LineSmooth);
			GL.LineWidth(1.0f);

			//draw longer axes
			var xApproxSize = Math.Max(100, 100.0 * (DataCenter.Instance.BoundingBox.Max.X - DataCenter.Instance.BoundingBox.Min.X));
			var yApproxSize = Math.Max(100, 100.0 * (DataCenter.Instance.BoundingBox.Max.Y - DataCenter.Instance.BoundingBox.Min.Y));
			var zApproxSize = Math.Max(100, 100.0 * (DataCenter.Instance.BoundingBox.Max.Z - DataCenter.Instance.BoundingBox.Min.Z));

			GL.Begin(PrimitiveType.Lines);

			GL.Color4(XAxisColor);
			GL.Vertex3(0, 0, 0);
			GL.Vertex3(xApproxSize, 0, 0);

			GL.Color4(YAxisColor);
			GL.Vertex3(0, 0, 0);
			GL.Vertex3(0, yApproxSize, 0);

			GL.Color4(ZAxisColor);
			GL.Vertex3(0, 0, 0);
			GL.Vertex3(0, 0, zApproxSize);

			GL.End();

			GL.LineWidth(1.0f);
			GL.Disable(EnableCap.LineSmooth);

		}

		/// <summary>
		/// Marks each visible surface's centre with a 5-pixel red point and a line along
		/// NormalAtCentroid scaled to one fifth. A normal of (0, 0, 1) puts the line tip 0.2 above
		/// the centre.
		/// </summary>
		private void drawNormalsObsolete()
		{
			var surfaces = DataCenter.Instance.GmSurfaces.Where(s => Settings.ShowSurfaces && isDrawableGeometry(s, false));

			GL.Color4(OpenTK.Graphics.Color4.Red);
			GL.LineWidth(1.0f);
			GL.PointSize(5.0f);
			foreach (var surface in surfaces)
			{
				CcPoint3d center = ((GmObject)surface).CenterPoint;
				GL.Begin(PrimitiveType.Points);
				GL.Vertex3(center.X, center.Y, center.Z);
				GL.End();

				GL.Begin(PrimitiveType.Lines);
				GL.Vertex3(center.X, center.Y, center.Z);
				double normalLen = surface.CcSurface.NormalAtCentroid.X / 5;
				double normalWid = surface.CcSurface.NormalAtCentroid.Y / 5;
				double normalHig = surface.CcSurface.NormalAtCentroid.Z / 5;
				GL.Vertex3(center.X + normalLen, center.Y + normalWid, center.Z + normalHig);
				GL.End();
			}
		}

		/// <summary>
		/// Places the axis cross 60 pixels from the bottom-left corner using a pixel-sized
		/// orthographic projection, which is pushed here and popped before returning. The Y scale
		/// of -1 mirrors the cross vertically. The method finishes in modelview mode so callers
		/// continue there.
		/// </summary>
		private void drawAxisCross()
		{
			Vector4 viewport = PreScene.Camera.Viewport;
			float w = viewport[2];
			float h = viewport[3];

			float x = 60;
			float y = 60;

			float z = -40; // Use negative values to prevent it from being clipped for some reason

			GL.MatrixMode(MatrixMode.Projection);
			GL.PushMatrix();
			GL.LoadIdentity();

			// The near and far values are reversed (100, -100); the z of -40 lies inside that
			// range.
			GL.Ortho(0, w, 0, h, 100, -100);
			GL.Translate(x, y, z);
			GL.Scale(1, -1, 1);
			drawCross();
			
			GL.MatrixMode(MatrixMode.Projection);
			GL.PopMatrix();

			GL.MatrixMode(MatrixMode.Modelview);
		}

		/// <summary>
		/// Draws the text at the local origin of the current modelview-projection product. Callers
		/// position the text by translating the modelview first, as drawCross does.
		/// </summary>
		private void drawText(string text, float offsetX, float offsetY)
		{
			Matrix4d model, projection;
			GL.GetDouble(GetPName.ModelviewMatrix, out model);
			GL.GetDouble(GetPName.ProjectionMatrix, out projection);

			Matrix4d mvp = Matrix4d.Mult(model, projection);

			Settings.Font.Begin();
			drawText(text, Settings.Font, mvp, CcPoint3d.Zero, offsetX, offsetY);
			Settings.Font.End();
		}

        #endregion Auxiliary

        /// <summary>
        /// Draws the fixed-support symbol three times around the camera view centre, scaled by 12
        /// and coloured red, green and blue. The rotations accumulate: 90° about Z, another 90°
        /// about Z, then 270° about X. Each label is drawn inside its own push/pop, so its
        /// translation does not carry into the next rotation.
        /// </summary>
        private void drawCross()
		{
			GL.MatrixMode(MatrixMode.Modelview);
			GL.PushMatrix();

			GL.Translate(scene.Camera.ViewCenterX, scene.Camera.ViewCenterY, scene.Camera.ViewCenterZ);

			GL.Scale(1.0 * 12, 1.0 * 12, 1.0 * 12);

			AtenaStudio.Preprocessor.Data.GraphicsSymbols.GraphicsSymbol graphicsSymbol =
				AtenaStudio.Preprocessor.Data.GraphicsSymbols.GraphicsSymbolsManager.Instance.GetSymbol(Data.GraphicsSymbols.GraphicsSymbolType.BCFixedSupport);

			//rotate the rendered symbol so its edges are perpendicular to the corresponding axes
			GL.Rotate(90, 0, 0, 1);

			drawGraphicsSymbol(graphicsSymbol, null, new OpenTK.Graphics.Color4((byte)255, 65, 65, 255), new OpenTK.Graphics.Color4((byte)200, 65, 65, 255));

			GL.PushMatrix();
			// In the scaled frame, -1.5 * 3 = -4.5 units, which is 54 units before the scale of
			// 12.
			GL.Translate(0, -1.5 * 3, 0);
			GL.Disable(EnableCap.DepthTest);
			drawText("X", -5, -5);
			GL.Enable(EnableCap.DepthTest);
			GL.PopMatrix();

			GL.Rotate(90, 0, 0, 1);
			drawGraphicsSymbol(graphicsSymbol, null, new OpenTK.Graphics.Color4((byte)65, 255, 65, 255), new OpenTK.Graphics.Color4((byte)65, 200, 65, 255));

			GL.PushMatrix();
			GL.Translate(0, -1.5 * 3, 0);
			GL.Disable(EnableCap.DepthTest);
			drawText("Y", -5, -5);
			GL.Enable(EnableCap.DepthTest);
			GL.PopMatrix();

			GL.Rotate(270, 1, 0, 0);
			drawGraphicsSymbol(graphicsSymbol, null, new OpenTK.Graphics.Color4((byte)80, 80, 255, 255), new OpenTK.Graphics.Color4((byte)80, 80, 200, 255));

			GL.PushMatrix();
			GL.Translate(0, -1.5 * 3, 0);
			GL.Disable(EnableCap.DepthTest);
			drawText("Z", -5, -5);
			GL.Enable(EnableCap.DepthTest);
			GL.PopMatrix();

			GL.MatrixMode(MatrixMode.Modelview);
			GL.PopMatrix();
		}

        #region Legend Handling

        /// <summary>
        /// Width is three times the font size, so a size of 10 gives 30. Height is the measured
        /// height of testMeasureString, which matches one text row.
        /// </summary>
        private float LegendColorRectangleWidth => this.Settings.RenderFontSize * 3;
        private float LegendColorRectangleHeight => Settings.Font.Measure(testMeasureString).Height;



        /// <summary>
        /// Builds a quad from the origin to (width, height) out of the triangles 0-1-2 and 0-2-3.
        /// The sizes are read when this runs, so the buffer only reflects the font settings in
        /// effect at that time.
        /// </summary>
        public void SetupLegendRectangle()
        {
			SurfaceBOData sbo = new SurfaceBOData();
			sbo.TriasVertices = new OpenTK.Vector3[]
			{
				new OpenTK.Vector3(0, 0, 0),
				new OpenTK.Vector3(LegendColorRectangleWidth, 0, 0),
				new OpenTK.Vector3(LegendColorRectangleWidth, LegendColorRectangleHeight, 0),
				new OpenTK.Vector3(0, LegendColorRectangleHeight, 0)
			};
			sbo.TriasIndices = new int[]
			{
				0, 1, 2,
				0, 2, 3
			};
			_legendColorRectangleRBO = new SurfaceRBO(sbo);
		}

        #endregion Legend Handling

        private void drawHighlightedBOData()
        {
			// Returns early when IsSelectionMode is set, so the highlight is not drawn in
			// selection mode.
			if (IsSelectionMode) // Optimization purposes
				return;

			if (!ActiveState.DrawHighlightedRBO || ActiveState.HighlightedRBO == null)
				return;

			// Triangles, lines and points are drawn with the selected sizes, and both sizes are
			// reset to 1 afterwards.
			GL.PointSize(Settings.SelectedPointSize);
			GL.LineWidth(Settings.SelectedLineWidth);

			GL.Color4(Settings.HighlightedEntityColor);
			ActiveState.HighlightedRBO.DrawTriangles();
			ActiveState.HighlightedRBO.DrawLines();
			ActiveState.HighlightedRBO.DrawPoints();

			GL.PointSize(1);
			GL.LineWidth(1);
		}

        /// <summary>
        /// Anchors the legend at the top-right of the viewport. With a 1200×800 viewport, a legend
        /// width of 200 and a row height of 20, the origin is (1000, 770). The method leaves the
        /// projection pushed and the modelview pushed and reset to identity.
        /// </summary>
        private void beginDrawingLegend(float legendWidth, float legendHeight, float rowHeight)
        {
			var viewport = PreScene.Camera.Viewport;
			float xMax = viewport[2];
			float yMax = viewport[3];

			float posX = xMax - legendWidth;
			float posY = yMax - 1.5f * rowHeight;

			GL.Disable(EnableCap.DepthTest);

			GL.MatrixMode(MatrixMode.Projection);
			GL.PushMatrix();
			GL.LoadIdentity();
			GL.Ortho(0, xMax, 0, yMax, 1, -1);
			GL.Translate(posX, posY, 0);
			GL.MatrixMode(MatrixMode.Modelview);

			GL.PushMatrix();
			GL.LoadIdentity();
		}

		/// <summary>
		/// Pops the modelview first, while it is still the current mode, then the projection,
		/// undoing beginDrawingLegend in reverse order.
		/// </summary>
		private void finishDrawingLegend()
		{
			GL.PopMatrix();

			GL.MatrixMode(MatrixMode.Projection);
			GL.PopMatrix();

			GL.Enable(EnableCap.DepthTest);
		}
	}
}
