/*
 * Draws local coordinate systems and invalid-shell highlights for solids, and draws surfaces as
 * filled triangles, mesh lines, dotted surface lines, contour lines and selection lines. Each pass
 * is gated by the selection entity type, the display style and the visibility settings. Surfaces
 * come from DataCenter.Instance, are filtered through isDrawableGeometry, and are drawn through
 * their RBO. The overloads that take a surface list and a parent id choose between normal drawing,
 * OpenGL name-stack picking (Transition) and colour-coded picking (Color), based on
 * IsSelectionMode and SelectionManager. Several passes change GL line width, point size, stipple
 * or culling, and some of them set these back afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;

namespace AtenaStudio.Preprocessor.Graphics;

public partial class Rendering
{
	/// <summary>
	/// Draws the axes of each local coordinate system on shown solids, then overdraws the invalid
	/// shell vectors of those same solids; only solids with IsShownLCSs take part in either pass.
	/// </summary>
	private void drawSolidLCSs()
	{
		if (cannotDrawEntityType(SelectionEntityType.Solids | SelectionEntityType.LCS) || !Settings.ShowSolids)
		{
			return;
		}
		// The query is lazy, so each later Any or Where enumerates the current DataCenter solids
		// again.
		var solidsWithLCSs = DataCenter.Instance.GmSolids.Where((GmSolid s) => isDrawableGeometry(s, false) && s.IsShownLCSs);
		if (!solidsWithLCSs.Any())
		{
			return;
		}
		// A solid with LCS display on but a null LCSs list is skipped here, yet it still takes
		// part in the invalid-shell pass below.
		foreach (GmSolid solid in solidsWithLCSs.Where((GmSolid c) => c.LCSs != null))
		{
			var selectedEntityColor = Settings.SelectedEntityColor;
			Settings.SelectedEntityColor = Color4.Orange;
			// The axes use fixed colours: X red, Y green, Z blue.
			Color4 xAxisColor = Color4.Red;
			Color4 yAxisColor = Color4.Green;
			Color4 zAxisColor = Color4.Blue;
			Settings.SelectedEntityColor = selectedEntityColor;
			var coordinateSystems = solid.LCSs;
			foreach (CcCoordinateSystem coordinateSystem in coordinateSystems)
			{
				drawLCS(coordinateSystem, solid, xAxisColor, yAxisColor, zAxisColor);
			}
		}
		var invalidSolids = solidsWithLCSs.Where((GmSolid s) => s.HasInvalidShellVectors);
		if (!invalidSolids.Any())
		{
			return;
		}
		// Focused or selected invalid solids are drawn one size above the selected defaults, so a
		// selected line width of 2 becomes 3. Each gets its own colour from createColorForEntity.
		GL.LineWidth(Settings.SelectedBETypeLineWidth + 1f);
		GL.PointSize(Settings.SelectedBETypePointSize + 1f);
		foreach (GmSolid highlightedSolid in invalidSolids.Where((GmSolid s) => (s.IsFocused || s.IsSelected) && s.InvalidRBO != null))
		{
			GL.Color4(createColorForEntity(highlightedSolid, Settings.HighlightedEntityColor));
			highlightedSolid.InvalidRBO.DrawTriangles(true);
			highlightedSolid.InvalidRBO.DrawLines();
			highlightedSolid.InvalidRBO.DrawPoints();
		}
		// The remaining invalid solids share one highlight colour at the base line width, while
		// the point size stays one above the default.
		GL.LineWidth(Settings.SelectedBETypeLineWidth);
		GL.PointSize(Settings.SelectedBETypePointSize + 1f);
		GL.Color4(Settings.HighlightedEntityColor);
		foreach (GmSolid otherSolid in invalidSolids.Where((GmSolid s) => !s.IsFocused && !s.IsSelected && s.InvalidRBO != null))
		{
			otherSolid.InvalidRBO.DrawTriangles(true);
			otherSolid.InvalidRBO.DrawLines();
			otherSolid.InvalidRBO.DrawPoints();
		}
		// Resets both sizes to 1 so later draws don't inherit the enlarged values.
		GL.PointSize(1f);
		GL.LineWidth(1f);
	}

	/// <summary>
	/// Outside selection mode, surfaces with their own Color are filled in that colour before the
	/// general fill.
	/// </summary>
	private void drawSurfacesInterior()
	{
		if (cannotDrawEntityType(SelectionEntityType.Surfaces) || !Settings.ShowSurfaces)
		{
			return;
		}
		if (!IsSelectionMode)
		{
			foreach (GmSurface coloredSurface in DataCenter.Instance.GmSurfaces.Where((GmSurface p) => p.Color.HasValue && p.RBO != null))
			{
				GL.Color4(coloredSurface.Color.Value);
				coloredSurface.RBO.DrawTrias(true);
			}
		}
		var visibleSurfaces = DataCenter.Instance.GmSurfaces.Where((GmSurface s) => isDrawableGeometry(s, isSurface: true));
		if (!visibleSurfaces.Any())
		{
			return;
		}
		// In the three property styles, a front-culled pass draws back faces first, then a
		// back-culled pass draws front faces; culling is disabled again afterwards.
		bool isPropertiesStyle = Settings.DisplayStyle == ViewportDisplayStyle.Properties || Settings.DisplayStyle == ViewportDisplayStyle.MaterialProperties || Settings.DisplayStyle == ViewportDisplayStyle.ComponentProperties;
		if (!IsSelectionMode && isPropertiesStyle)
		{
			GL.Enable(EnableCap.CullFace);
			GL.CullFace(CullFaceMode.Front);
			drawSurfacesInteriorCore(visibleSurfaces);
			GL.CullFace(CullFaceMode.Back);
			drawSurfacesInteriorCore(visibleSurfaces);
			GL.Disable(EnableCap.CullFace);
		}
		else
		{
			// Selection passes and the other styles draw in a single pass, with no culling change
			// here.
			drawSurfacesInteriorCore(visibleSurfaces);
		}
	}

	/// <summary>
	/// Mesh lines are drawn only outside selection mode, and only in the ComponentProperties or
	/// Solid display styles.
	/// </summary>
	private void drawSurfacesMesh()
	{
		if (cannotDrawEntityType(SelectionEntityType.Surfaces) || IsSelectionMode)
		{
			return;
		}
		if (Settings.DisplayStyle != ViewportDisplayStyle.ComponentProperties && Settings.DisplayStyle != ViewportDisplayStyle.Solid)
		{
			return;
		}
		var meshedSurfaces = DataCenter.Instance.GmSurfaces.Where((GmSurface s) => isDrawableGeometry(s, isSurface: true) && s.RBO != null);
		if (meshedSurfaces.Any())
		{
			GL.Color4(Settings.SurfaceMeshColor);
			foreach (GmSurface surface in meshedSurfaces)
			{
				surface.RBO.DrawMeshLines();
			}
		}
	}

	/// <summary>
	/// Draws a dotted grey outline in Wireframe style only; unlike the contour and selection
	/// passes, it calls isDrawableGeometry with false.
	/// </summary>
	private void drawSurfacesSurfaceLines()
	{
		if (cannotDrawEntityType(SelectionEntityType.Surfaces) || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowSurfaces)
		{
			return;
		}
		var drawableSurfaces = DataCenter.Instance.GmSurfaces.Where((GmSurface s) => isDrawableGeometry(s, false) && s.RBO != null);
		if (!drawableSurfaces.Any())
		{
			return;
		}
		GL.Color4(0.5, 0.5, 0.5, 1.0);
		GL.Enable(EnableCap.LineStipple);
		GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
		foreach (GmSurface surface in drawableSurfaces)
		{
			surface.RBO.DrawSurfaceLines();
		}
		// Restores the solid pattern before stippling is disabled, so a later stippled draw starts
		// from a solid pattern.
		GL.LineStipple(CurveStyle.Solid.Factor, CurveStyle.Solid.Pattern);
		GL.Disable(EnableCap.LineStipple);
	}

	private void drawSurfacesContourLines()
	{
		if (cannotDrawEntityType(SelectionEntityType.Surfaces) || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowSurfaces)
		{
			return;
		}
		var drawableSurfaces = DataCenter.Instance.GmSurfaces.Where((GmSurface s) => isDrawableGeometry(s, isSurface: true) && s.RBO != null);
		if (!drawableSurfaces.Any())
		{
			return;
		}
		// Contour lines use a fixed width of 1 and the same mid-grey as the dotted lines.
		GL.LineWidth(1f);
		GL.Color4(0.5, 0.5, 0.5, 1.0);
		foreach (GmSurface surface in drawableSurfaces)
		{
			surface.RBO.DrawContourLines();
		}
	}

	/// <summary>
	/// Draws selection outlines in Wireframe style only, in this order: coloured surfaces, then the
	/// batch of visible surfaces, then beam front and top surfaces overdrawn in their own colours.
	/// </summary>
	private void drawSurfacesSelectionLines()
	{
		if (cannotDrawEntityType(SelectionEntityType.Surfaces) || Settings.DisplayStyle != ViewportDisplayStyle.Wireframe || !Settings.ShowSurfaces)
		{
			return;
		}
		if (!IsSelectionMode)
		{
			GL.LineWidth(Settings.SelectedLineWidth);
			// Like the other surface loops in this class, this loop skips surfaces without an RBO.
			foreach (GmSurface coloredSurface in DataCenter.Instance.GmSurfaces.Where((GmSurface p) => p.Color.HasValue && p.RBO != null))
			{
				GL.Color4(coloredSurface.Color.Value);
				coloredSurface.RBO.DrawSelectionLines();
			}
		}
		var visibleSurfaces = DataCenter.Instance.GmSurfaces.Where((GmSurface s) => isDrawableGeometry(s, isSurface: true));
		if (!visibleSurfaces.Any())
		{
			return;
		}
		drawGeometryBatch<GmSurface, GmSurface>(visibleSurfaces, null, SelectionEntityType.Surfaces, Settings.SurfaceSelectionLineColor, Settings.PointSize, Settings.SurfaceSelectionLineWidth, Settings.SelectedPointSize, Settings.SelectedSurfaceSelectionLineWidth);
		// Beam surfaces are drawn after the batch, so their wider coloured lines lie over the
		// default outline.
		var beamFrontSurfaces = visibleSurfaces.Where((GmSurface c) => c.IsSelectedBeamFrontSurface);
		if (beamFrontSurfaces.Any())
		{
			GL.LineWidth(Settings.BeamTopFrontSurfacesLineWidth);
			GL.Color4(Settings.BeamFrontSurfaceColor);
			drawSurfacesSelectionLines(beamFrontSurfaces, 0, SelectionEntityType.Surfaces);
		}
		var beamTopSurfaces = visibleSurfaces.Where((GmSurface c) => c.IsSelectedBeamTopSurface);
		if (beamTopSurfaces.Any())
		{
			GL.LineWidth(Settings.BeamTopFrontSurfacesLineWidth);
			GL.Color4(Settings.BeamTopSurfaceColor);
			drawSurfacesSelectionLines(beamTopSurfaces, 0, SelectionEntityType.Surfaces);
		}
	}

	/// <summary>
	/// Used by both culling passes and by the single-pass path. Fills every visible surface in
	/// SurfaceColor with zero point and line sizes, then refills beam front and top surfaces in
	/// their own colours.
	/// </summary>
	private void drawSurfacesInteriorCore(IEnumerable<GmSurface> visibleSurfaces)
	{
		drawGeometryBatch<GmSurface, GmSurface>(visibleSurfaces, null, SelectionEntityType.Surfaces, Settings.SurfaceColor, 0f, 0f, 0f, 0f);
		var beamFrontSurfaces = visibleSurfaces.Where((GmSurface c) => c.IsSelectedBeamFrontSurface);
		if (beamFrontSurfaces.Any())
		{
			GL.Color4(Settings.BeamFrontSurfaceColor);
			// A parent id of 0 makes each surface use its own Id when picked.
			drawSurfacesInterior(beamFrontSurfaces, 0, SelectionEntityType.Surfaces);
		}
		var beamTopSurfaces = visibleSurfaces.Where((GmSurface c) => c.IsSelectedBeamTopSurface);
		if (beamTopSurfaces.Any())
		{
			GL.Color4(Settings.BeamTopSurfaceColor);
			drawSurfacesInterior(beamTopSurfaces, 0, SelectionEntityType.Surfaces);
		}
	}

	/// <summary>
	/// Outside selection mode, surfaces are drawn with normals. Transition picking wraps each
	/// surface in two GL names, entity type then id, and Color picking encodes the id in the fill
	/// colour.
	/// </summary>
	private void drawSurfacesInterior(IEnumerable<GmSurface> surfaces, int parentEntityId, SelectionEntityType entityType)
	{
		if (!IsSelectionMode)
		{
			foreach (GmSurface surface in surfaces)
			{
				drawSurfaceInterior(surface);
			}
			return;
		}
		if (SelectionManager.Instance.SelectionMethod == SelectionMethod.Transition)
		{
			foreach (GmSurface surface in surfaces)
			{
				// A positive parentEntityId replaces the surface id: parent 12 with surface 7
				// gives 12, while parent 0 gives 7.
				int id = ((parentEntityId <= 0) ? surface.Id : parentEntityId);
				// Names are pushed type first and popped twice, so the name stack is balanced for
				// each surface.
				GL.PushName((int)entityType);
				GL.PushName(id);
				drawSurfaceInterior(surface, bindNormals: false);
				GL.PopName();
				GL.PopName();
			}
			return;
		}
		// Colour picking is skipped when the method is not Color. It is also skipped when this
		// entity type is not in the selection flags and the style is Wireframe, Properties or
		// MaterialProperties.
		if (SelectionManager.Instance.SelectionMethod != SelectionMethod.Color || (!SelectionManager.Instance.SelectionEntityType.HasFlag(entityType) && (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe || Settings.DisplayStyle == ViewportDisplayStyle.Properties || Settings.DisplayStyle == ViewportDisplayStyle.MaterialProperties)))
		{
			return;
		}
		foreach (GmSurface surface in surfaces)
		{
			int id = ((parentEntityId <= 0) ? surface.Id : parentEntityId);
			// GetColorFromId turns the id and entity type into an RGBA value, so the drawn colour
			// carries both.
			SelectionManager.GetColorFromId(id, entityType, out var r, out var g, out var b, out var alpha);
			GL.Color4(r, g, b, alpha);
			// Normals are not bound in either picking pass.
			drawSurfaceInterior(surface, bindNormals: false);
		}
	}

	/// <summary>
	/// Uses the same three-mode scheme as the interior overload but draws selection lines, and
	/// skips surfaces without an RBO in every mode.
	/// </summary>
	private void drawSurfacesSelectionLines(IEnumerable<GmSurface> surfaces, int parentEntityId, SelectionEntityType entityType)
	{
		if (!IsSelectionMode)
		{
			foreach (GmSurface surface in surfaces.Where((GmSurface s) => s.RBO != null))
			{
				surface.RBO.DrawSelectionLines();
			}
			return;
		}
		if (SelectionManager.Instance.SelectionMethod == SelectionMethod.Transition)
		{
			foreach (GmSurface surface in surfaces.Where((GmSurface s) => s.RBO != null))
			{
				int id = ((parentEntityId <= 0) ? surface.Id : parentEntityId);
				GL.PushName((int)entityType);
				GL.PushName(id);
				surface.RBO.DrawSelectionLines();
				GL.PopName();
				GL.PopName();
			}
			return;
		}
		if (SelectionManager.Instance.SelectionMethod != SelectionMethod.Color || (!SelectionManager.Instance.SelectionEntityType.HasFlag(entityType) && (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe || Settings.DisplayStyle == ViewportDisplayStyle.Properties || Settings.DisplayStyle == ViewportDisplayStyle.MaterialProperties)))
		{
			return;
		}
		foreach (GmSurface surface in surfaces.Where((GmSurface s) => s.RBO != null))
		{
			int id = ((parentEntityId <= 0) ? surface.Id : parentEntityId);
			SelectionManager.GetColorFromId(id, entityType, out var r, out var g, out var b, out var alpha);
			GL.Color4(r, g, b, alpha);
			surface.RBO.DrawSelectionLines();
		}
	}

	/// <summary>
	/// Draws nothing for a surface whose RBO is null.
	/// </summary>
	private void drawSurfaceInterior(GmSurface surface, bool bindNormals = true)
	{
		if (surface.RBO != null)
		{
			surface.RBO.DrawTrias(bindNormals);
		}
	}
}
