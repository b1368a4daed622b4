/*
 * Draws curve overlays and the graphics symbols attached to model entities with the fixed-function
 * OpenGL pipeline. Local coordinate systems and invalid beam vectors are drawn for curves flagged
 * to show their LCSs, and a direction arrow is placed in window space at each drawable curve's
 * midpoint. Entities are mapped to a symbol and a spread mode, and drawGraphicsSymbols places that
 * symbol at a point, along edges, or at a center with guiding lines, depending on the geometry.
 * drawGraphicsSymbol either renders the symbol's buffers for display or, in selection mode,
 * renders its bounding box tagged with GL names or an id-encoded color for picking.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using GShark.Core;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class Rendering
    {
        /// <summary>
        /// Draws the axes of every local coordinate system on curves that show them, then the
        /// invalid beam vectors of those same curves. The second pass reuses curvesToDraw, so a
        /// curve whose LCSs are hidden also has its invalid beam vectors hidden.
        /// </summary>
        private void drawCurveLCSs()
        {
            if (cannotDrawEntityType(SelectionEntityType.Curves | SelectionEntityType.LCS))
                return;
            if (!Settings.ShowCurves)
                return;
            // Deferred LINQ query: it is re-run against DataCenter.Instance.GmCurves each time it
            // is enumerated below, so Any, the loops and the second query each read the current
            // collection.
            var curvesToDraw = from c in DataCenter.Instance.GmCurves.OfType<GmSimpleCurve>()
                               where isDrawableGeometry(c, false) && c.IsShownLCSs
                               select c;
            if (!curvesToDraw.Any())
                return;
            // Curves with a null LCSs list are skipped here but still take part in the invalid
            // beam pass below.
            foreach (var curve in from c in curvesToDraw where c.LCSs != null select c)
            {
                // The selected-entity color is saved, changed and put back before any drawing, so
                // Settings.SelectedEntityColor is the same on leaving as on entry.
                OpenTK.Graphics.Color4 selectedEntityColor = Settings.SelectedEntityColor;
                Settings.SelectedEntityColor = Color4.Orange;
                // The X, Y and Z axes are drawn red, green and blue respectively.
                Color4 colorX = Color4.Red;
                Color4 colorY = Color4.Green;
                Color4 colorZ = Color4.Blue;
                Settings.SelectedEntityColor = selectedEntityColor;
                foreach (var lcs in curve.LCSs)
                {
                    drawLCS(lcs, curve, colorX, colorY, colorZ);
                }
            }
            var curvesToDrawInvalidBE = from c in curvesToDraw.OfType<GmSimpleCurve>()
                                        where c.HasInvalidBeamVector
                                        select c;
            if (curvesToDrawInvalidBE.Any())
            {
                // Invalid beam vectors are drawn one unit wider and larger than the
                // selected-element line width and point size settings.
                OpenTK.Graphics.OpenGL.GL.LineWidth((float)Settings.SelectedBETypeLineWidth + 1); // for InvalidBeamVectors
                OpenTK.Graphics.OpenGL.GL.PointSize((float)Settings.SelectedBETypePointSize + 1); // for InvalidBeamVectors

                // Focused or selected curves go first, each with its own color from
                // createColorForEntity based on the highlight color. The rest share one highlight
                // color, set once before their loop.
                foreach (var curve in from c in curvesToDrawInvalidBE where c.IsFocused || c.IsSelected select c)
                {
                    OpenTK.Graphics.OpenGL.GL.Color4(createColorForEntity(curve, Settings.HighlightedEntityColor));
                    curve.InvalidBeamRBO.DrawLines();
                    curve.InvalidBeamRBO.DrawPoints();
                }
                // For the remaining curves the line width returns to the base value, while the
                // point size stays one above it.
                OpenTK.Graphics.OpenGL.GL.LineWidth((float)Settings.SelectedBETypeLineWidth);
                OpenTK.Graphics.OpenGL.GL.PointSize((float)Settings.SelectedBETypePointSize + 1);
                OpenTK.Graphics.OpenGL.GL.Color4(Settings.HighlightedEntityColor);
                foreach (var curve in from c in curvesToDrawInvalidBE where !(c.IsFocused || c.IsSelected) select c)
                {
                    curve.InvalidBeamRBO.DrawLines();
                    curve.InvalidBeamRBO.DrawPoints();
                }
                // Width and size are reset to 1, not to their earlier values, so later drawing
                // starts from 1.
                OpenTK.Graphics.OpenGL.GL.PointSize(1);
                OpenTK.Graphics.OpenGL.GL.LineWidth(1);
            }
        }

        /// <summary>
        /// Draws a direction arrow for every drawable curve. Unlike drawCurveLCSs, it takes curves
        /// of any GmCurve subtype and does not need IsShownLCSs.
        /// </summary>
        private void drawCurveDirections()
        {
            if (cannotDrawEntityType(SelectionEntityType.Curves))
                return;
            if (!Settings.ShowCurves)
                return;
            var curvesToDraw = from c in DataCenter.Instance.GmCurves
                               where isDrawableGeometry(c, false)
                               select c;
            foreach (var curve in curvesToDraw)
            {
                drawCurveDirection(curve);
            }
        }

        /// <summary>
        /// Draws the ArrowUnitZ symbol at the curve's midpoint, turned to the tangent there. The
        /// projection is temporarily replaced by a pixel-space orthographic one anchored at the
        /// midpoint's window coordinates.
        /// </summary>
        private void drawCurveDirection(GmCurve curve)
        {
            // Get symbol and its data from curve property:
            GraphicsSymbol symbol = GraphicsSymbolsManager.Instance.GetSymbol(GraphicsSymbolType.ArrowUnitZ);
            CcVector3d direction = curve.TangetAtMid;
            CcPoint3d midPoint = curve.MidPoint;

            // Get window coords
            Vector4d windowCoords = new Vector4d();
            // If the midpoint cannot be mapped to window coordinates, nothing has been pushed yet,
            // so returning here leaves the matrix stacks untouched.
            if (!CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(midPoint.X, midPoint.Y, midPoint.Z, 1),
                PreScene.Camera.MVPMatrix, PreScene.Camera.Viewport, ref windowCoords))
            {
                return;
            }

            // Setup an orthogonal projection on the platform where we want our symbol:
            OpenTK.Graphics.OpenGL.GL.MatrixMode(OpenTK.Graphics.OpenGL.MatrixMode.Projection);
            OpenTK.Graphics.OpenGL.GL.PushMatrix(); //push the real projection matrix 
            OpenTK.Graphics.OpenGL.GL.LoadIdentity();
            // The orthographic volume spans the viewport width (Viewport[2]) and height
            // (Viewport[3]) in pixels, with near 100 and far -100.
            OpenTK.Graphics.OpenGL.GL.Ortho(0, PreScene.Camera.Viewport[2], 0, PreScene.Camera.Viewport[3], 100, -100);
            // Y is mirrored against the viewport height: with a height of 600 and a windowCoords.Y
            // of 100, the origin lands at y = 500. The following Scale(1, -1, 1) flips the
            // symbol's local Y axis.
            OpenTK.Graphics.OpenGL.GL.Translate(windowCoords.X, PreScene.Camera.Viewport[3] - windowCoords.Y, windowCoords.Z);
            OpenTK.Graphics.OpenGL.GL.Scale(1d, -1d, 1d);

            // Switch the mode back to model view:
            OpenTK.Graphics.OpenGL.GL.MatrixMode(OpenTK.Graphics.OpenGL.MatrixMode.Modelview);
            // This is the first modelview push. It is undone by the second PopMatrix below, after
            // the rotation push has been popped.
            OpenTK.Graphics.OpenGL.GL.PushMatrix();
            // The translation to the camera view center and then the uniform scale are applied to
            // the current modelview before the rotation.
            OpenTK.Graphics.OpenGL.GL.Translate(scene.Camera.ViewCenterX, scene.Camera.ViewCenterY, scene.Camera.ViewCenterZ);  // Translate to center of the scene

            // Scale the symbol:
            OpenTK.Graphics.OpenGL.GL.Scale(CurveDirectionScale, CurveDirectionScale, CurveDirectionScale);

            // The inner push isolates the rotation, so it is dropped before the outer pop.
            OpenTK.Graphics.OpenGL.GL.PushMatrix();

            // Built from the tangent at the midpoint. The result is a float array passed straight
            // to MultMatrix.
            var rotationMatrix = getRotationMatrixFromDirection(direction);
            OpenTK.Graphics.OpenGL.GL.MultMatrix(rotationMatrix);

            // No project entity is passed, so in selection mode drawGraphicsSymbol returns at once
            // and direction arrows are never pickable.
            drawGraphicsSymbol(symbol, null, Settings.CurveColor, Settings.CurveColor);

            OpenTK.Graphics.OpenGL.GL.PopMatrix();

            // Pops must mirror the pushes: two modelview pops here, then the projection pop below
            // restores the camera projection. A missing pop would leave every later draw in this
            // pixel-space projection.
            OpenTK.Graphics.OpenGL.GL.PopMatrix();

            // Switch back to orthogonal projection
            OpenTK.Graphics.OpenGL.GL.MatrixMode(OpenTK.Graphics.OpenGL.MatrixMode.Projection);
            // pop the projection saved above
            OpenTK.Graphics.OpenGL.GL.PopMatrix();

            // switch back to model view
            OpenTK.Graphics.OpenGL.GL.MatrixMode(OpenTK.Graphics.OpenGL.MatrixMode.Modelview);
        }

        /// <summary>
        /// Returns the symbol stored on a condition, monitor, spring type or selection. Any other
        /// entity, including null, yields null, which drawGraphicsSymbol treats as nothing to draw.
        /// </summary>
        private GraphicsSymbol getSymbolFromObject(IProjectEntity objectWithSymbol)
        {
            if (objectWithSymbol is AmCondition)
            {
                return (objectWithSymbol as AmCondition).GraphicsSymbol;
            }
            else if (objectWithSymbol is AmMonitor)
            {
                return (objectWithSymbol as AmMonitor).GraphicsSymbol;
            }
            else if (objectWithSymbol is SpringType)
            {
                return (objectWithSymbol as SpringType).GraphicsSymbol;
            }
            else if (objectWithSymbol is AmSelection)
            {
                return (objectWithSymbol as AmSelection).GraphicsSymbol;
            }
            return null;
        }

        /// <summary>
        /// Chooses how a symbol is spread over a geometry. Points get Center, curves get AlongLine
        /// unless the value is scalar, and surfaces get CenterWithGuidingLines. Every other type,
        /// including GmSolid, falls back to Center.
        /// </summary>
        private GraphicsSymbolSpread getSymbolSpread(GmObject geometry, bool isScalar)
        {
            if (geometry is GmPoint)
            {
                return GraphicsSymbolSpread.Center;
            }
            else if (geometry is GmCurve)
            {
                if (!isScalar)
                {
                    return GraphicsSymbolSpread.AlongLine;
                }
                else
                {
                    return GraphicsSymbolSpread.Center;
                }
            }
            else if (geometry is GmSurface)
            {
                return GraphicsSymbolSpread.CenterWithGuidingLines;
            }
            return GraphicsSymbolSpread.Center;
        }

        /// <summary>
        /// Renders a symbol in one of three ways. For display, it draws the symbol's line and
        /// triangle index buffers in the given colors. In mouse-drag selection, it draws the
        /// bounding box inside a two-entry GL name (type, id). In entity-list selection, it draws
        /// the bounding box in a color that encodes the entity id.
        /// </summary>
        private void drawGraphicsSymbol(GraphicsSymbol symbol, IProjectEntity projectObject, Color4 triangleColor, Color4 lineColor)
        {
            if (symbol == null)
                return;

            if (!IsSelectionMode)
            {
                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, symbol.VertexBufferId);
                // Three floats per vertex, tightly packed from the start of the bound buffer. The
                // pointer keeps referring to this buffer even after ArrayBuffer is rebound for
                // normals below.
                OpenTK.Graphics.OpenGL.GL.VertexPointer(3, OpenTK.Graphics.OpenGL.VertexPointerType.Float, 0, 0);
                OpenTK.Graphics.OpenGL.GL.EnableClientState(OpenTK.Graphics.OpenGL.ArrayCap.VertexArray);
                // An id of 0 means the symbol has no line buffer, since OpenGL reserves buffer
                // name 0.
                if (symbol.LineIndexBufferId > 0)
                {
                    //Lines
                    OpenTK.Graphics.OpenGL.GL.Color4(lineColor);
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, symbol.LineIndexBufferId);
                    // Lines are drawn before the normal array is set up, so they render with the
                    // vertex array only.
                    OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.PrimitiveType.Lines, symbol.LineIBOCount, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, IntPtr.Zero);
                }

                if (symbol.NormalBufferId > 0)
                {
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, symbol.NormalBufferId);
                    OpenTK.Graphics.OpenGL.GL.NormalPointer(OpenTK.Graphics.OpenGL.NormalPointerType.Float, 0, 0);
                    OpenTK.Graphics.OpenGL.GL.EnableClientState(OpenTK.Graphics.OpenGL.ArrayCap.NormalArray);
                }

                // Triangles are drawn in triangleColor, with the normal array if the symbol has
                // one.
                if (symbol.TriangleIndexBufferId > 0)
                {
                    //Triangles
                    OpenTK.Graphics.OpenGL.GL.Color4(triangleColor);
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, symbol.TriangleIndexBufferId);
                    OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.PrimitiveType.Triangles, symbol.TriangleIBOCount, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, IntPtr.Zero);
                }
                // Both arrays are disabled and both buffer targets unbound unconditionally, so no
                // client state from the symbol carries into later drawing.
                OpenTK.Graphics.OpenGL.GL.DisableClientState(OpenTK.Graphics.OpenGL.ArrayCap.VertexArray);
                OpenTK.Graphics.OpenGL.GL.DisableClientState(OpenTK.Graphics.OpenGL.ArrayCap.NormalArray);
                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, 0);
                OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, 0);
            }
            else
            {
                // Without an entity there is nothing to identify, so nothing is drawn for picking.
                if (projectObject == null) return;

                // Name-stack picking: each branch pushes a type name and then an id, so a hit
                // record reads as (type, id).
                if (SelectionManager.Instance.SelectionMethod == SelectionMethod.SelectByMouseDrag)
                {
                    if (projectObject is AmCondition)
                    {
                        var condition = (projectObject as AmCondition);
                        // A condition is named by its load case when load cases can be selected.
                        // Only otherwise is it named by its own id as a boundary condition. If
                        // neither is allowed, it gets no names.
                        if (canSelectLoadCase())
                        {
                            GL.PushName((Int32)AmSelectionType.LoadCase);
                            OpenTK.Graphics.OpenGL.GL.PushName(condition.LoadCase.Id);
                        }
                        else if (canSelectBoundaryCondition())
                        {
                            GL.PushName((Int32)AmSelectionType.BoundaryCondition); OpenTK.Graphics.OpenGL.GL.PushName(condition.Id);
                        }
                    }
                    else if (projectObject is AmMonitor)
                    {
                        AmMonitor monitor = (projectObject as AmMonitor);
                        GL.PushName((Int32)AmSelectionType.Monitor);
                        OpenTK.Graphics.OpenGL.GL.PushName(monitor.Id);
                    }
                    else if (projectObject is ElementType)
                    {
                        var elementType = (projectObject as ElementType);
                        GL.PushName((Int32)SelectionType.ElementType);
                        OpenTK.Graphics.OpenGL.GL.PushName(elementType.Id);
                    }
                    else if (projectObject is GmCurve)
                    {
                        GmCurve curve = (projectObject as GmCurve);
                        // Curves and surfaces use a combined flag, so a hit counts both as the
                        // geometry and as its local coordinate system.
                        GL.PushName((Int32)(SelectionType.GmCurve | SelectionType.LCSOfGmCurve));
                        OpenTK.Graphics.OpenGL.GL.PushName(curve.Id);
                    }
                    else if (projectObject is GmSurface)
                    {
                        GmSurface surface = (projectObject as GmSurface);
                        GL.PushName((Int32)(SelectionType.GmSurface | SelectionType.LCSOfGmSurface));
                        OpenTK.Graphics.OpenGL.GL.PushName(surface.Id);
                    }

                    // Only the bounding box is drawn for picking, so a hit anywhere in the box,
                    // not just on the visible symbol, selects the entity.
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, symbol.BoundingBoxBufferId);
                    OpenTK.Graphics.OpenGL.GL.VertexPointer(3, OpenTK.Graphics.OpenGL.VertexPointerType.Float, 0, 0);
                    OpenTK.Graphics.OpenGL.GL.EnableClientState(OpenTK.Graphics.OpenGL.ArrayCap.VertexArray);
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, symbol.BoundingBoxIndexBufferId);
                    OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.PrimitiveType.Triangles, symbol.BoundingBoxIBoCount, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, IntPtr.Zero);
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, 0);
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, 0);
                    OpenTK.Graphics.OpenGL.GL.DisableClientState(OpenTK.Graphics.OpenGL.ArrayCap.VertexArray);

                    // This type test must match the branches above that push names. Otherwise a
                    // pop without a push, or a push without a pop, would corrupt the name stack. A
                    // condition that matches neither the load case check nor the boundary
                    // condition check pushed nothing, so it is not popped.
                    if ((projectObject is AmCondition && (canSelectLoadCase() || canSelectBoundaryCondition()))
                        || projectObject is AmMonitor || projectObject is ElementType
                        || projectObject is GmCurve || projectObject is GmSurface)
                    {
                        OpenTK.Graphics.OpenGL.GL.PopName();
                        OpenTK.Graphics.OpenGL.GL.PopName();
                    }
                }
                else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.SelectByEntityList)
                {
                    // Color picking: the first matching branch decides the selection type and id.
                    // Checks run in order, so with both LoadCases and BoundaryConditions active, a
                    // condition is encoded by its load case id.
                    SelectionEntityType selectionType;
                    int id;
                    if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.LoadCases)
                        && projectObject is AmCondition)
                    {
                        selectionType = SelectionEntityType.LoadCases;
                        id = (projectObject as AmCondition).LoadCase.Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.BoundaryConditions)
                        && projectObject is AmCondition)
                    {
                        selectionType = SelectionEntityType.BoundaryConditions;
                        id = (projectObject as AmCondition).Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Monitors)
                        && projectObject is AmMonitor)
                    {
                        selectionType = SelectionEntityType.Monitors;
                        id = (projectObject as AmMonitor).Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.ElementTypes)
                        && projectObject is ElementType)
                    {
                        selectionType = SelectionEntityType.ElementTypes;
                        id = projectObject.Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Curves | SelectionEntityType.LCS)
                        && projectObject is GmCurve)
                    {
                        selectionType = SelectionEntityType.Curves | SelectionEntityType.LCS;
                        id = projectObject.Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Surfaces | SelectionEntityType.LCS)
                        && projectObject is GmSurface)
                    {
                        selectionType = SelectionEntityType.Surfaces | SelectionEntityType.LCS;
                        id = projectObject.Id;
                    }
                    else
                    {
                        // No active selection type fits this entity, so it is left out of the pick
                        // render.
                        return;
                    }
                    float red; float green; float blue; float alpha;
                    // The id and selection type are turned into an RGBA color. The bounding box is
                    // drawn in that color so the pixel under the cursor can be mapped back to the
                    // entity.
                    SelectionManager.GetColorFromId(id, selectionType, out red, out green, out blue, out alpha);
                    GL.Color4(red, green, blue, alpha);
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, symbol.BoundingBoxBufferId);
                    OpenTK.Graphics.OpenGL.GL.VertexPointer(3, OpenTK.Graphics.OpenGL.VertexPointerType.Float, 0, 0);
                    OpenTK.Graphics.OpenGL.GL.EnableClientState(OpenTK.Graphics.OpenGL.ArrayCap.VertexArray);
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, symbol.BoundingBoxIndexBufferId);
                    OpenTK.Graphics.OpenGL.GL.DrawElements(OpenTK.Graphics.OpenGL.PrimitiveType.Triangles, symbol.BoundingBoxIBoCount, OpenTK.Graphics.OpenGL.DrawElementsType.UnsignedInt, IntPtr.Zero);
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ElementArrayBuffer, 0);
                    OpenTK.Graphics.OpenGL.GL.BindBuffer(OpenTK.Graphics.OpenGL.BufferTarget.ArrayBuffer, 0);
                    OpenTK.Graphics.OpenGL.GL.DisableClientState(OpenTK.Graphics.OpenGL.ArrayCap.VertexArray);
                }
            }
        }

        /// <summary>
        /// Looks up the entity's own symbol; entities without one draw nothing.
        /// </summary>
        private void drawGraphicsSymbol(IProjectEntity projectOjbect, Color4 triangleColor, Color4 lineColor)
        {
            GraphicsSymbol symbol = getSymbolFromObject(projectOjbect);
            drawGraphicsSymbol(symbol, projectOjbect, triangleColor, lineColor);
        }

        /// <summary>
        /// Single-direction form: wraps one rotation matrix, built from direction, in a list for
        /// the overload below.
        /// </summary>
        private void drawGraphicsSymbols(GmObject geometry, IProjectEntity projectObject, CcVector3d direction, GraphicsSymbolSpread spread, Color4 triangleColor, Color4 lineColor)
        {
            List<float[]> rotMatrices = new List<float[]>();
            rotMatrices.Add(getRotationMatrixFromDirection(direction));
            drawGraphicsSymbols(geometry, projectObject, rotMatrices, spread, triangleColor, lineColor);
        }

        /// <summary>
        /// Places the symbol on a geometry according to the spread. Points ignore the spread.
        /// Curves draw at the midpoint for both center modes, with no guiding lines, or along the
        /// curve. Surfaces and solids use their center, their outer boundary edges, or the center
        /// plus guiding lines, each with its own scale setting. Any other geometry type, or an
        /// unhandled spread, draws nothing.
        /// </summary>
        private void drawGraphicsSymbols(GmObject geometry, IProjectEntity projectObject, List<float[]> rotationMatrices, GraphicsSymbolSpread spread, Color4 triangleColor, Color4 lineColor)
        {
            if (geometry is GmPoint)
            {
                GmPoint point = geometry as GmPoint;
                drawGraphicsSymbolOnPosition(projectObject, point.Location, rotationMatrices, triangleColor, lineColor, Settings.PointSymbolsScale);
            }
            else if (geometry is GmCurve)
            {
                GmCurve curve = geometry as GmCurve;
                switch (spread)
                {
                    case GraphicsSymbolSpread.Center:
                    case GraphicsSymbolSpread.CenterWithGuidingLines:
                        drawGraphicsSymbolOnPosition(projectObject, curve.MidPoint, rotationMatrices, triangleColor, lineColor, Settings.CurveSymbolsScale);
                        break;
                    case GraphicsSymbolSpread.AlongLine:
                        drawGraphicsSymbolsAlongCurve(projectObject, curve, rotationMatrices, triangleColor, lineColor, Settings.CurveSymbolsScale);
                        break;
                }
            }
            else if (geometry is GmSurface)
            {
                GmSurface face = geometry as GmSurface;
                switch (spread)
                {
                    case GraphicsSymbolSpread.Center:
                        drawGraphicsSymbolOnPosition(projectObject, face.CenterPoint, rotationMatrices, triangleColor, lineColor, Settings.SurfaceSymbolsScale);
                        break;
                    case GraphicsSymbolSpread.AlongLine:
                        // Each edge is treated as a straight segment from its start point to its
                        // end point. foreach casts every edge to GmSimpleCurve, so an edge of
                        // another type throws InvalidCastException.
                        foreach (GmSimpleCurve edge in face.OuterBoundary.Edges)
                        {
                            drawGraphicsSymbolsAlongLine(projectObject, edge.StartPoint.Location, edge.EndPoint.Location, rotationMatrices,
                                triangleColor, lineColor, Settings.SurfaceSymbolsScale);
                        }
                        break;
                    case GraphicsSymbolSpread.CenterWithGuidingLines:
                        drawGraphicsSymbolOnPosition(projectObject, face.CenterPoint, rotationMatrices, triangleColor, lineColor, Settings.SurfaceSymbolsScale);
                        // One guiding line runs from each outer boundary vertex to the face
                        // center.
                        foreach (GmPoint point in face.OuterBoundary.Vertices)
                        {
                            drawGuidingLine(point.Location, face.CenterPoint, lineColor);
                        }
                        break;
                }
            }
            else if (geometry is GmSolid)
            {
                GmSolid solid = geometry as GmSolid;
                switch (spread)
                {
                    case GraphicsSymbolSpread.Center:
                        drawGraphicsSymbolOnPosition(projectObject, solid.CenterPoint, rotationMatrices, triangleColor, lineColor, Settings.SolidSymbolsScale);
                        break;
                    case GraphicsSymbolSpread.AlongLine:
                        // Walks every face of the solid's outer boundary and every outer edge of
                        // each face, using the solid's scale.
                        foreach (GmSurface face in solid.OuterBoundary.Faces)
                        {
                            foreach (GmSimpleCurve edge in face.OuterBoundary.Edges)
                            {
                                drawGraphicsSymbolsAlongLine(projectObject, edge.StartPoint.Location, edge.EndPoint.Location, rotationMatrices,
                                    triangleColor, lineColor, Settings.SolidSymbolsScale);
                            }
                        }
                        break;
                    case GraphicsSymbolSpread.CenterWithGuidingLines:
                        drawGraphicsSymbolOnPosition(projectObject, solid.CenterPoint, rotationMatrices, triangleColor, lineColor, Settings.SolidSymbolsScale);
                        foreach (GmSurface face in solid.OuterBoundary.Faces)
                        {
                            foreach (GmSimpleCurve edge in face.OuterBoundary.Edges)
                            {
                                // For solids, the guiding lines start at each edge's start point
                                // and end at the solid center.
                                drawGuidingLine(edge.StartPoint.Location, solid.CenterPoint, lineColor);
                            }
                        }
                        break;
                }
            }
        }
    }
}
