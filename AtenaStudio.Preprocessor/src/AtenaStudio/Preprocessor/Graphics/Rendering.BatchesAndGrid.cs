/*
 * Draws parts of the viewport with immediate-mode OpenGL: batches of geometric-model objects, a
 * colored reference cube, and the working-plane grid with its axes. drawGeometryBatch picks a
 * color from layer state and display settings, then hands the batch to a type-specific draw
 * routine chosen by the exact generic type. The predicate helpers split entities by their
 * selected, focused and highlighted flags, so a caller can draw each marking state on its own.
 * drawGrid sets up the plane transform and then calls the line and axis routines, which emit
 * vertices in plane-local coordinates. Several routines change shared GL state such as color, line
 * width, point size or stipple, and put some of it back when done.
 */
using GShark.Core;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.WorkingPlane;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.ObjectModel;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Helpers;
using System.Collections;

namespace AtenaStudio.Preprocessor.Graphics;

public partial class Rendering
{
    /// <summary>
    /// Draws one batch of a single geometry type. The first element's layer decides the color of
    /// the whole batch, so entities on other layers in the same batch get that layer's color too.
    /// In selection mode no color is set, and frozen-layer entities are skipped instead. Because T
    /// is compared by exact type, a T that matches none of the six known types draws nothing.
    /// </summary>
    private void drawGeometryBatch<T>(IEnumerable<T> geometry, int parentEntityId, SelectionEntityType selectionType, Color4 color) where T : GmObject
    {
        // An empty batch returns here, before First() is called, because First() throws on an
        // empty sequence.
        if (!geometry.Any())
        {
            return;
        }

        var currentLayer = geometry.First().Layer;

        // Exact type comparison means at most one of these flags is true, so at most one alpha and
        // one draw branch below runs.
        var isPoint = typeof(T) == typeof(GmPoint);
        var isCurve = typeof(T) == typeof(GmCurve);
        var isSurface = typeof(T) == typeof(GmSurface);
        var isSolid = typeof(T) == typeof(GmSolid);
        var isInterface2d = typeof(T) == typeof(GmInterface2d);
        var isInterface3d = typeof(T) == typeof(GmInterface3d);

        // Outside selection mode the color argument is only a default: a frozen layer replaces it
        // with the frozen color, and with layer display on it is derived from the first entity and
        // its layer color.
        if (!IsSelectionMode)
        {
            if (currentLayer.IsFrozen)
            {
                color = Settings.FrozenColor;
            }
            else if (Settings.ShowLayers)
            {
                color = createColorForEntity(geometry.First(), ColorsHelper.Color4FromMediaColor(currentLayer.Color));
            }

            // Only the alpha channel changes here, and the RGB chosen above is kept; Color4 is a
            // struct, so these edits touch only the local copy.
            if (isTransparentMode(currentLayer))
            {
                if (isPoint)
                {
                    color.A = Settings.PointColorAlpha;
                }
                if (isCurve)
                {
                    color.A = Settings.CurveColorAlpha;
                }
                if (isSurface)
                {
                    color.A = Settings.SurfaceColorAlpha;
                }
                if (isSolid)
                {
                    color.A = Settings.SolidColorAlpha;
                }
                if (isInterface2d)
                {
                    color.A = Settings.Interface2dColorAlpha;
                }
                if (isInterface3d)
                {
                    color.A = Settings.Interface3dColorAlpha;
                }
            }
            GL.Color4(color);
        }

        // In selection mode frozen entities are filtered one by one rather than by the first
        // layer. Example: of three entities where only the second is on a frozen layer, the first
        // and third are still drawn.
        IEnumerable<T> entities = IsSelectionMode ? geometry.Where(g => !g.Layer.IsFrozen) : geometry;

        // OfType narrows the sequence to the concrete type the routine takes; since T is exactly
        // that type, it drops nothing.
        if (isPoint)
        {
            drawPoints(entities.OfType<GmPoint>(), parentEntityId, selectionType);
        }

        if (isCurve)
        {
            drawCurves(entities.OfType<GmCurve>(), parentEntityId, selectionType);
        }

        if (isSurface)
        {
            // Selection lines are used only in the plain Wireframe style; every other style,
            // ShadedWireframe included, takes the interior routine.
            if (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe)
            {
                drawSurfacesSelectionLines(entities.OfType<GmSurface>(), parentEntityId, selectionType);
            }
            else
            {
                drawSurfacesInterior(entities.OfType<GmSurface>(), parentEntityId, selectionType);
            }
        }

        if (isSolid)
        {
            if (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe)
            {
                drawSolidsSelectionLines(entities.OfType<GmSolid>(), parentEntityId, selectionType);
            }
            else
            {
                drawSolidsInterior(entities.OfType<GmSolid>(), parentEntityId, selectionType);
            }
        }

        if (isInterface2d)
        {
            if (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe)
            {
                drawInterfaces2dSelectionLines(entities.OfType<GmInterface2d>(), parentEntityId, selectionType);
            }
            else
            {
                drawInterfaces2dInterior(entities.OfType<GmInterface2d>(), parentEntityId, selectionType);
            }
        }

        if (isInterface3d)
        {
            if (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe)
            {
                drawInterfaces3dSelectionLines(entities.OfType<GmInterface3d>(), parentEntityId, selectionType);
            }
            else
            {
                drawInterfaces3dInterior(entities.OfType<GmInterface3d>(), parentEntityId, selectionType);
            }
        }
    }

    /// <summary>
    /// Returns the seven flag combinations with at least one of selected, focused or highlighted
    /// set. Together with getUnmarkedAllPredicate they cover all eight combinations of the three
    /// flags, and no two of them match the same object. So each entity falls into exactly one
    /// group.
    /// </summary>
    private Predicate<T>[] getAllMarkedPredicates<T>() where T : IProjectEntity, IDrawable
    {
        return [
            getMarkedAllPredicate<T>(),
            getOnlySelectedPredicate<T>(),
            getOnlyFocusedPredicate<T>(),
            getOnlyHighlightedPredicate<T>(),
            getSNotFHPredicate<T>(),
            getNotSFHPredicate<T>(),
            getSFNotHPredicate<T>()
        ];
    }

    private Predicate<T> getUnmarkedAllPredicate<T>() where T : IProjectEntity, IDrawable
    {
        // Matches the one combination left out of the marked array, and is the negation of
        // getIsMarkedPredicate.
        return static o => !o.IsSelected && !o.IsFocused && !o.IsHighlighted;
    }

    private Predicate<T> getMarkedAllPredicate<T>() where T : IProjectEntity, IDrawable
    {
        return static o => o.IsSelected && o.IsFocused && o.IsHighlighted;
    }

    private Predicate<T> getOnlySelectedPredicate<T>() where T : IProjectEntity, IDrawable
    {
        return static o => o.IsSelected && !o.IsFocused && !o.IsHighlighted;
    }

    private Predicate<T> getOnlyFocusedPredicate<T>() where T : IProjectEntity, IDrawable
    {
        return static o => !o.IsSelected && o.IsFocused && !o.IsHighlighted;
    }

    private Predicate<T> getOnlyHighlightedPredicate<T>() where T : IProjectEntity, IDrawable
    {
        return static o => !o.IsSelected && !o.IsFocused && o.IsHighlighted;
    }

    private Predicate<T> getSFNotHPredicate<T>() where T : IProjectEntity, IDrawable
    {
        return static o => o.IsSelected && o.IsFocused && !o.IsHighlighted;
    }

    private Predicate<T> getSNotFHPredicate<T>() where T : IProjectEntity, IDrawable
    {
        return static o => o.IsSelected && !o.IsFocused && o.IsHighlighted;
    }

    private Predicate<T> getNotSFHPredicate<T>() where T : IProjectEntity, IDrawable
    {
        return static o => !o.IsSelected && o.IsFocused && o.IsHighlighted;
    }

    private Predicate<T> getIsMarkedPredicate<T>() where T : IProjectEntity, IDrawable
    {
        // True when any flag is set, which is exactly when one of the seven predicates from
        // getAllMarkedPredicates matches.
        return static o => o.IsSelected || o.IsFocused || o.IsHighlighted;
    }

    /// <summary>
    /// Draws the cube whose eight corners are in _cube: indices 0 to 3 form one face, 4 to 7 the
    /// opposite face, and corner i is joined to corner i + 4. The edge pass runs for the four
    /// wireframe-type styles and the face pass for every style except plain Wireframe, so
    /// ShadedWireframe and TransparentWireframe get both.
    /// </summary>
    private void drawCube()
    {
        if (Settings.DisplayStyle == ViewportDisplayStyle.Wireframe || Settings.DisplayStyle == ViewportDisplayStyle.ShadedWireframe ||
            Settings.DisplayStyle == ViewportDisplayStyle.WhiteWireframe || Settings.DisplayStyle == ViewportDisplayStyle.TransparentWireframe)
        {
            GL.LineWidth(1);

            // Vrchní stěna
            GL.Color4(Settings.BlackOrWhiteColor4);
            // A line loop closes itself, so four vertices give all four edges of the face.
            GL.Begin(PrimitiveType.LineLoop);
            GL.Vertex3(_cube[0]);
            GL.Vertex3(_cube[1]);
            GL.Vertex3(_cube[2]);
            GL.Vertex3(_cube[3]);
            GL.End();

            // Spodní stěna
            GL.Begin(PrimitiveType.LineLoop);
            GL.Vertex3(_cube[4]);
            GL.Vertex3(_cube[5]);
            GL.Vertex3(_cube[6]);
            GL.Vertex3(_cube[7]);
            GL.End();

            // Spojovací hrany
            GL.Begin(PrimitiveType.Lines);
            // Each vertex pair is a separate segment joining matching corners of the two faces.
            GL.Vertex3(_cube[0]);
            GL.Vertex3(_cube[4]);

            GL.Vertex3(_cube[1]);
            GL.Vertex3(_cube[5]);

            GL.Vertex3(_cube[2]);
            GL.Vertex3(_cube[6]);

            GL.Vertex3(_cube[3]);
            GL.Vertex3(_cube[7]);
            GL.End();
            GL.LineWidth(1);
        }

        if (Settings.DisplayStyle != ViewportDisplayStyle.Wireframe)
        {
            GL.LineWidth(1);
            // wireframe needed to prevent z-fighting between sides
            GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Line);

            // In WhiteWireframe no branch below sets another color, so all six faces use the
            // background color.
            if (Settings.DisplayStyle == ViewportDisplayStyle.WhiteWireframe)
            {
                GL.Color4(Settings.BackgroundColor4);
            }

            // Shaded styles give each face its own opaque color; the transparent styles use the
            // same hue at alpha 0.5.
            if (Settings.DisplayStyle is ViewportDisplayStyle.Shaded or ViewportDisplayStyle.ShadedWireframe)
            {
                GL.Color4(Color4.Gold);
            }
            else if (Settings.DisplayStyle is ViewportDisplayStyle.ShadedTransparent or ViewportDisplayStyle.TransparentWireframe)
            {
                GL.Color4(Color4.Gold.R, Color4.Gold.G, Color4.Gold.B, 0.5f);
            }

            // The vertices go 0, 3, 2, 1, the reverse of the line loop order, while the opposite
            // face below goes 4, 5, 6, 7.
            GL.Begin(PrimitiveType.Quads);
            GL.Vertex3(_cube[0]);
            GL.Vertex3(_cube[3]);
            GL.Vertex3(_cube[2]);
            GL.Vertex3(_cube[1]);
            GL.End();

            if (Settings.DisplayStyle is ViewportDisplayStyle.Shaded or ViewportDisplayStyle.ShadedWireframe)
            {
                GL.Color4(Color4.Blue);
            }
            else if (Settings.DisplayStyle is ViewportDisplayStyle.ShadedTransparent or ViewportDisplayStyle.TransparentWireframe)
            {
                GL.Color4(Color4.Blue.R, Color4.Blue.G, Color4.Blue.B, 0.5f);
            }

            GL.Begin(PrimitiveType.Quads);
            GL.Vertex3(_cube[4]);
            GL.Vertex3(_cube[5]);
            GL.Vertex3(_cube[6]);
            GL.Vertex3(_cube[7]);
            GL.End();

            if (Settings.DisplayStyle is ViewportDisplayStyle.Shaded or ViewportDisplayStyle.ShadedWireframe)
            {
                GL.Color4(Color4.Magenta);
            }
            else if (Settings.DisplayStyle is ViewportDisplayStyle.ShadedTransparent or ViewportDisplayStyle.TransparentWireframe)
            {
                GL.Color4(Color4.Magenta.R, Color4.Magenta.G, Color4.Magenta.B, 0.5f);
            }

            // Each of the four side faces takes two adjacent corners from one face and the
            // matching two from the other, e.g. 0, 4, 5, 1.
            GL.Begin(PrimitiveType.Quads);
            GL.Vertex3(_cube[0]);
            GL.Vertex3(_cube[4]);
            GL.Vertex3(_cube[5]);
            GL.Vertex3(_cube[1]);
            GL.End();


            if (Settings.DisplayStyle is ViewportDisplayStyle.Shaded or ViewportDisplayStyle.ShadedWireframe)
            {
                GL.Color4(Color4.Red);
            }
            else if (Settings.DisplayStyle is ViewportDisplayStyle.ShadedTransparent or ViewportDisplayStyle.TransparentWireframe)
            {
                GL.Color4(Color4.Red.R, Color4.Red.G, Color4.Red.B, 0.5f);
            }

            GL.Begin(PrimitiveType.Quads);
            GL.Vertex3(_cube[1]);
            GL.Vertex3(_cube[5]);
            GL.Vertex3(_cube[6]);
            GL.Vertex3(_cube[2]);
            GL.End();


            if (Settings.DisplayStyle is ViewportDisplayStyle.Shaded or ViewportDisplayStyle.ShadedWireframe)
            {
                GL.Color4(Color4.Green);
            }
            else if (Settings.DisplayStyle is ViewportDisplayStyle.ShadedTransparent or ViewportDisplayStyle.TransparentWireframe)
            {
                GL.Color4(Color4.Green.R, Color4.Green.G, Color4.Green.B, 0.5f);
            }

            GL.Begin(PrimitiveType.Quads);
            GL.Vertex3(_cube[2]);
            GL.Vertex3(_cube[6]);
            GL.Vertex3(_cube[7]);
            GL.Vertex3(_cube[3]);
            GL.End();


            if (Settings.DisplayStyle is ViewportDisplayStyle.Shaded or ViewportDisplayStyle.ShadedWireframe)
            {
                GL.Color4(Color4.DarkCyan);
            }
            else if (Settings.DisplayStyle is ViewportDisplayStyle.ShadedTransparent or ViewportDisplayStyle.TransparentWireframe)
            {
                GL.Color4(Color4.DarkCyan.R, Color4.DarkCyan.G, Color4.DarkCyan.B, 0.5f);
            }

            GL.Begin(PrimitiveType.Quads);
            GL.Vertex3(_cube[3]);
            GL.Vertex3(_cube[0]);
            GL.Vertex3(_cube[4]);
            GL.Vertex3(_cube[7]);
            GL.End();
        }
    }

    /// <summary>
    /// Draws the working-plane grid and its optional axes. The plane's transform is multiplied onto
    /// the current matrix, so the routines below can send plane-local 2D coordinates. PushMatrix
    /// and PopMatrix keep the matrix changes made between them out of later drawing.
    /// </summary>
    private void drawGrid()
    {
        var gridPlane = scene.Settings.WorkingPlane;

        GL.PushMatrix();

        // Asks for a translation of 0, 0, ZFightingOffset in window coordinates, given the
        // camera's MVP matrix, its inverse and the viewport. This is done before the plane
        // transform is multiplied on.
        CcProjectionMatrix.TranslateInWindowCoordinates(0, 0, ZFightingOffset, scene.Camera.MVPMatrix, scene.Camera.InverseMVPMatrix, scene.Camera.Viewport);

        // GL.MultMatrix takes the matrix by reference, so it is first held in a local.
        var transform = gridPlane.GetTransformMatrixToPlaneTransposed();
        GL.MultMatrix(ref transform);

        drawGridLinesNew(gridPlane);

        if (Settings.ShowGridAxes) drawWorkingPlaneAxes(gridPlane);

        GL.PopMatrix();
    }

    /// <summary>
    /// Draws the plane's X and Y axes from the origin as 3-pixel smoothed lines, then resets the
    /// width to 1 and turns smoothing off. Each length is 100 times the DataCenter bounding box
    /// extent along that axis, with a floor of 100. Example: an X extent of 5 gives 500, while 0.5
    /// gives 50, which is raised to 100.
    /// </summary>
    private void drawWorkingPlaneAxes(GridPlane workingPlane)
    {
        GL.LineWidth(3);
        GL.Enable(EnableCap.LineSmooth);

        var x = Math.Max(100, ((DataCenter.Instance.BoundingBox.Max.X - DataCenter.Instance.BoundingBox.Min.X) * 100));
        var y = Math.Max(100, ((DataCenter.Instance.BoundingBox.Max.Y - DataCenter.Instance.BoundingBox.Min.Y) * 100));

        GL.Begin(PrimitiveType.Lines);

        // The current color is read at each vertex, so setting it between the pairs colors each
        // axis on its own.
        GL.Color4(XAxisColor);
        GL.Vertex3(0, 0, 0);
        GL.Vertex3(x, 0, 0);

        GL.Color4(YAxisColor);
        GL.Vertex3(0, 0, 0);
        GL.Vertex3(0, y, 0);

        GL.End();
        GL.LineWidth(1);
        GL.Disable(EnableCap.LineSmooth);
    }

    /// <summary>
    /// Marks the ends of each grid line with points in the black-or-white color: main-line ends at
    /// size 3, inner-line ends at size 1. The point size then goes back to Settings.PointSize.
    /// </summary>
    private void drawGridPointsNew(GridPlane workingPlane)
    {
        GL.Color4(Settings.BlackOrWhiteColor4);
        GL.PointSize(3);
        GL.Begin(PrimitiveType.Points);
        // Each tuple holds the two endpoints of one grid line; only X and Y are sent, and the
        // plane transform places them.
        foreach (var p in workingPlane.BoundaryMainPoints)
        {

            GL.Vertex2(p.Item1.X, p.Item1.Y);
            GL.Vertex2(p.Item2.X, p.Item2.Y);
        }

        GL.End();

        GL.PointSize(1);
        GL.Begin(PrimitiveType.Points);
        foreach (var p in workingPlane.BoundaryInnerPoints)
        {
            GL.Vertex2(p.Item1.X, p.Item1.Y);
            GL.Vertex2(p.Item2.X, p.Item2.Y);
        }

        GL.End();
        GL.PointSize(Settings.PointSize);
    }

    /// <summary>
    /// Draws the main grid lines as solid gray segments and the inner lines stippled in the same
    /// gray. Stippling is then disabled, so later lines are drawn solid.
    /// </summary>
    private void drawGridLinesNew(GridPlane workingPlane)
    {
        GL.LineWidth(1);
        GL.Color4(Settings.GridGrayColor4);
        // With PrimitiveType.Lines, each tuple's two vertices form one independent segment.
        GL.Begin(PrimitiveType.Lines);
        foreach (var p in workingPlane.BoundaryMainPoints)
        {

            GL.Vertex2(p.Item1.X, p.Item1.Y);
            GL.Vertex2(p.Item2.X, p.Item2.Y);
        }

        GL.End();

        GL.Enable(EnableCap.LineStipple);
        // A repeat factor of 2 makes each bit of the pattern span two pixels along the line.
        GL.LineStipple(2, 0xAAAA);
        GL.LineWidth(1);
        GL.Begin(PrimitiveType.Lines);
        foreach (var p in workingPlane.BoundaryInnerPoints)
        {
            GL.Vertex2(p.Item1.X, p.Item1.Y);
            GL.Vertex2(p.Item2.X, p.Item2.Y);
        }

        GL.End();
        GL.Disable(EnableCap.LineStipple);
    }

}
