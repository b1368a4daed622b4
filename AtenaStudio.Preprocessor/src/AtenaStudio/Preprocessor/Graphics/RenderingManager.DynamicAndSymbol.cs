/*
 * Draws the transient and symbol layers of the scene: the control points of a NURBS curve under
 * edit, the preview geometry of the active CAD command, and graphics symbols attached to
 * conditions, monitors, selections and spring types. Each drawing path branches on
 * IsSelectionMode. In normal rendering it sets colours, point sizes, stipple and lighting. In
 * selection mode it either pushes OpenGL name-stack entries or draws flat colours produced by
 * SelectionManager from an entity type and id, so that a pick can be traced back to an entity.
 * drawDynamic calls Update on the active command first and then draws its coordinate systems,
 * highlighted objects, preview objects, temporary objects and text, in that order. Symbols are
 * resolved by getSymbolFromObject and drawn from their vertex and index buffers, or from a
 * bounding-box mesh when selecting.
 */
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Graphics
{
    public partial class RenderingManager : IDisposable
    {
        /// <summary>
        /// In selection mode each inner control point is drawn in its own Begin/End block so that
        /// it carries its own name or colour. In normal mode the points are drawn in four batches,
        /// one per combination of IsSelected and IsFocused, followed by the dotted control lines.
        /// </summary>
        private void drawEditedNurbsCurveControlPolygons(GmNurbsCurve nurbsCurve)
        {
            if (IsSelectionMode)
            {
                if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                {
                    foreach (var control in nurbsCurve.InnerControlPoints)
                    {
                        // The entity type and the point id are pushed in that order, and both are
                        // popped after each point, so the name stack returns to its previous depth
                        // before the next point.
                        GL.PushName((int)SelectionEntityType.NurbsCurveControlPoints);
                        GL.PushName(control.Id);
                        GL.Begin(PrimitiveType.Points);
                        GL.Vertex3(control.ControlPoint.Location.ToVector3());
                        GL.End();
                        GL.PopName();
                        GL.PopName();
                    }
                }
                else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
                {
                    foreach (var control in nurbsCurve.InnerControlPoints)
                    {
                        // The point is drawn in a colour computed from its id and the
                        // NurbsCurveControlPoints type, so the colour of a picked pixel identifies
                        // both the point and its kind.
                        SelectionManager.GetColorFromId(control.Id, SelectionEntityType.NurbsCurveControlPoints, out float r, out float g, out float b, out float a);
                        GL.Color4(r, g, b, a);
                        GL.Begin(PrimitiveType.Points);
                        GL.Vertex3(control.ControlPoint.Location.ToVector3());
                        GL.End();
                    }
                }
            }
            else
            {
                // The four filters split the points by IsSelected and IsFocused, so each point is
                // drawn exactly once. Only the unselected, unfocused batch uses PointSize. The
                // other three batches keep SelectedPointSize, which is set before the second
                // batch.
                GL.PointSize(Settings.PointSize);
                // The first two createColorForEntity flags follow the selected and focused state
                // of the batch they colour. Here both are false, for points that are neither
                // selected nor focused.
                GL.Color4(createColorForEntity(false, false, false, Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);
                foreach (var p in nurbsCurve.InnerControlPoints.Where(p => !p.IsSelected && !p.IsFocused))
                {
                    GL.Vertex3(p.ControlPoint.Location.ToVector3());
                }
                GL.End();

                GL.PointSize(Settings.SelectedPointSize);
                GL.Color4(createColorForEntity(false, true, false, Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);
                foreach (var p in nurbsCurve.InnerControlPoints.Where(p => !p.IsSelected && p.IsFocused))
                {
                    GL.Vertex3(p.ControlPoint.Location.ToVector3());
                }
                GL.End();

                GL.Color4(createColorForEntity(true, false, false, Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);
                foreach (var p in nurbsCurve.InnerControlPoints.Where(p => p.IsSelected && !p.IsFocused))
                {
                    GL.Vertex3(p.ControlPoint.Location.ToVector3());
                }
                GL.End();

                GL.Color4(createColorForEntity(true, true, false, Settings.ControlPolygonColor));
                GL.Begin(PrimitiveType.Points);
                foreach (var p in nurbsCurve.InnerControlPoints.Where(p => p.IsSelected && p.IsFocused))
                {
                    GL.Vertex3(p.ControlPoint.Location.ToVector3());
                }
                GL.End();

                // Sets the point size back to PointSize so the SelectedPointSize used by the last
                // three batches does not carry into later drawing.
                GL.PointSize(Settings.PointSize);

                // Stipple is enabled only around DrawControlLines, so the control polygon is
                // dotted while the lines drawn afterwards stay solid.
                GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
                GL.Enable(EnableCap.LineStipple);
                nurbsCurve.RBO.DrawControlLines();
                GL.Disable(EnableCap.LineStipple);
            }
        }

        /// <summary>
        /// Nothing is drawn in selection mode, so command previews can never be picked. The whole
        /// method does nothing when there is no active CAD command.
        /// </summary>
        private void drawDynamic()
        {
            if (IsSelectionMode)
            {
                return;
            }

            if (ActiveState.ActiveCADCommand != null)
            {
                // Update runs before any of the command's lists are read, so every list drawn
                // below reflects this frame's update.
                ActiveState.ActiveCADCommand.Update();

                if (ActiveState.ActiveCADCommand.TempCoordinateSystems.Count > 0)
                {
                    // The matrix push and pop keep the 2x scale local to the temporary coordinate
                    // systems, which are therefore drawn at twice their size.
                    GL.PushMatrix();
                    GL.Scale(2f, 2f, 2f);
                    GL.LineWidth(Settings.SelectedLineWidth);

                    // An alpha of 120 out of 255 makes the three axis colours, passed in red,
                    // green and blue order, partly transparent.
                    byte lcsAlpha = 120;
                    // Lighting is switched off only if it was on, and switched back on only in
                    // that case, so this block leaves the lighting state as it found it.
                    bool wasEnabled = GL.IsEnabled(EnableCap.Lighting);
                    if (wasEnabled)
                    {
                        GL.Disable(EnableCap.Lighting);
                    }

                    foreach (var cs in ActiveState.ActiveCADCommand.TempCoordinateSystems)
                    {
                        drawLCS(cs, null, new Color4((byte)255, (byte)0, (byte)0, lcsAlpha), new Color4((byte)0, (byte)255, (byte)0, lcsAlpha), new Color4((byte)0, (byte)0, (byte)255, lcsAlpha));
                    }

                    if (wasEnabled)
                    {
                        GL.Enable(EnableCap.Lighting);
                    }

                    // The line width is reset to 1, not to the width in use before the block.
                    GL.LineWidth(1f);
                    GL.PopMatrix();
                }

                if (ActiveState.ActiveCADCommand.HighlightedDBOs.Count > 0)
                {
                    // Highlighted objects are drawn unlit in HighlightedEntityColor, one unit
                    // thicker than SelectedLineWidth and SelectedPointSize. Lighting is enabled
                    // afterwards whatever its state was before this block.
                    GL.Disable(EnableCap.Lighting);
                    GL.LineWidth(Settings.SelectedLineWidth + 1);
                    GL.PointSize(Settings.SelectedPointSize + 1);
                    GL.Color4(Settings.HighlightedEntityColor);

                    foreach (var dbo in ActiveState.ActiveCADCommand.HighlightedDBOs)
                    {
                        dbo.DrawPoints();
                        dbo.DrawLines();
                        dbo.DrawTriangles();
                    }

                    GL.Enable(EnableCap.Lighting);
                }

                if (ActiveState.ActiveCADCommand.DBOs.Count > 0)
                {
                    GL.PointSize(Settings.DynamicPointSize);
                    // Previews use an opaque dark grey. Surface triangles use a lighter grey with
                    // alpha 0.4, and the colour is set back to the opaque grey right after them so
                    // the next object is not drawn translucent.
                    double[] normalColorRgba ={ 0.25, 0.25, 0.25, 1 };
                    double[] transparentRgba ={ 0.4, 0.4, 0.4, 0.4 };

                    GL.Color4(normalColorRgba);
                    GL.LineWidth(1);
                    foreach (var dbo in ActiveState.ActiveCADCommand.DBOs)
                    {
                        // Objects whose Type matches none of the four cases are skipped. Each cast
                        // uses as, so the cast object is assumed to match its Type.
                        switch (dbo.Type)
                        {
                            case BOTypes.Point:
                                (dbo as PointDBO).DrawPoints();
                                break;

                            case BOTypes.Curve:
                                var curveDbo = dbo as CurveDBO;
                                curveDbo.DrawLines();
                                // Control polygons are shown when the ShowControlPolygons setting
                                // is on or an entity is being edited. Control points are drawn
                                // here only when nothing is being edited; in edit mode only the
                                // control lines are drawn.
                                if (Settings.ShowControlPolygons || ActiveState.EditedEntity != null)
                                {
                                    GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
                                    GL.Enable(EnableCap.LineStipple);
                                    if (ActiveState.EditedEntity == null) //no edit mode
                                        curveDbo.DrawControlPoints();
                                    curveDbo.DrawControlLines();
                                    GL.Disable(EnableCap.LineStipple);
                                }
                                // Interpolation points are drawn after the stippled section,
                                // whether or not control polygons are shown.
                                curveDbo.DrawInterpolationPoints();
                                break;

                            case BOTypes.Surface:
                                var surfaceDbo = dbo as SurfaceDBO;
                                // A surface preview draws its selection and contour lines solid,
                                // then its optional dotted control polygon, and its translucent
                                // triangles last.
                                surfaceDbo.DrawSelectionLines();
                                surfaceDbo.DrawContourLines();
                                if (Settings.ShowControlPolygons || ActiveState.EditedEntity != null)
                                {
                                    GL.LineStipple(CurveStyle.Dotted.Factor, CurveStyle.Dotted.Pattern);
                                    GL.Enable(EnableCap.LineStipple);
                                    if (ActiveState.EditedEntity == null) //no edit mode
                                        surfaceDbo.DrawControlPoints();
                                    surfaceDbo.DrawControlLines();
                                    GL.Disable(EnableCap.LineStipple);
                                }
                                GL.Color4(transparentRgba);
                                surfaceDbo.DrawTriangles();
                                GL.Color4(normalColorRgba);
                                break;

                            case BOTypes.Solid:
                                var solidDbo = dbo as SolidDBO;
                                solidDbo.DrawContourLines();
                                solidDbo.DrawSelectionLines();
                                break;
                        }
                    }
                }

                // Every temporary object is drawn in a fixed grey with stipple enabled, so curve
                // and surface lines appear dotted. Point size comes from TempPointSize.
                if (ActiveState.ActiveCADCommand.TempDBOs.Count > 0)
                {
                    var dottedStyle = CurveStyle.Dotted;
                    GL.PointSize(Settings.TempPointSize);
                    GL.Color4(0.3, 0.3, 0.3, 1);

                    GL.Enable(EnableCap.LineStipple);
                    GL.LineStipple(dottedStyle.Factor, dottedStyle.Pattern);

                    foreach (var dbo in ActiveState.ActiveCADCommand.TempDBOs)
                    {
                        switch (dbo.Type)
                        {
                            case BOTypes.Point:
                                (dbo as PointDBO).DrawPoints();
                                break;

                            // Temporary curves draw only their lines, without control points,
                            // control lines or interpolation points.
                            case BOTypes.Curve:
                                (dbo as CurveDBO).DrawLines();
                                break;

                            // Temporary surfaces draw selection lines and control lines but no
                            // triangles or contour lines.
                            case BOTypes.Surface:
                                var surfaceDbo = dbo as SurfaceDBO;
                                surfaceDbo.DrawSelectionLines();
                                surfaceDbo.DrawControlLines();
                                break;

                            case BOTypes.Solid:
                                var solidDbo = dbo as SolidDBO;
                                solidDbo.DrawSelectionLines();
                                solidDbo.DrawContourLines();
                                break;
                        }
                    }
                    GL.Disable(EnableCap.LineStipple);
                }

                // Temporary text is drawn in grey with depth testing off, so labels are not hidden
                // behind geometry. Depth testing is switched back on before Font.End.
                if (ActiveState.ActiveCADCommand.TempText.Count > 0)
                {
                    GL.Color4(Color4.Gray);
                    Settings.Font.Begin();
                    GL.Disable(EnableCap.DepthTest);
                    foreach (var s in ActiveState.ActiveCADCommand.TempText)
                    {
                        // Each tuple's second item and first item are passed to drawText in that
                        // order, with zero offsets.
                        drawText(s.Item2, Settings.Font, s.Item1, 0f, 0f);
                    }
                    GL.Enable(EnableCap.DepthTest);
                    Settings.Font.End();
                }
            }
        }

        /// <summary>
        /// Returns the symbol for conditions, monitors, selections and spring types, and null for
        /// any other entity. For a condition, the negative symbol is returned only when it is
        /// requested and NegativeSymbolType is not None. For example, a request with
        /// isNegativeSymbol true on a condition whose NegativeSymbolType is None returns the normal
        /// GraphicsSymbol.
        /// </summary>
        private GraphicsSymbol getSymbolFromObject(IProjectEntity objectWithSymbol, bool isNegativeSymbol = false)
        {
            if (objectWithSymbol is AmCondition)
            {
                var condition = objectWithSymbol as AmCondition;
                if (isNegativeSymbol && condition.NegativeSymbolType != GraphicsSymbolType.None)
                {
                    return condition.NegativeGraphicsSymbol;
                }
                else
                {
                    return condition.GraphicsSymbol;
                }
            }
            else if (objectWithSymbol is AmMonitor)
            {
                return (objectWithSymbol as AmMonitor).GraphicsSymbol;
            }
            else if (objectWithSymbol is AmSelection)
            {
                return (objectWithSymbol as AmSelection).GraphicsSymbol;
            }
            else if (objectWithSymbol is SpringType)
            {
                return (objectWithSymbol as SpringType).GraphicsSymbol;
            }

            return null;
        }

        /// <summary>
        /// Chooses how a symbol is laid out on its geometry. Points use Center. Curves use
        /// AlongLine for non-scalar values and Center for scalar ones. Surfaces use
        /// CenterWithGuidingLines. Any other geometry falls back to Center.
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
        /// A null symbol draws nothing. In normal mode the symbol's lines and triangles are drawn
        /// from its buffers. In selection mode only its bounding-box triangles are drawn, tagged
        /// with names or an id colour.
        /// </summary>
        private void drawGraphicsSymbol(GraphicsSymbol symbol, IProjectEntity projectObject, Color4 triangleColor, Color4 lineColor)
        {
            if (symbol == null) return;

            if (!IsSelectionMode)
            {
                // The vertex buffer is bound before VertexPointer, so offset 0 refers to it. Each
                // vertex is three tightly packed floats.
                GL.BindBuffer(BufferTarget.ArrayBuffer, symbol.VertexBufferId);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                //lines
                if (symbol.LineIndexBufferId > 0)
                {
                    // A buffer id of 0 means no buffer, so a symbol without line indices skips
                    // this draw. Lines are drawn before lighting is enabled, so they show the flat
                    // lineColor.
                    GL.Color4(lineColor);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, symbol.LineIndexBufferId);
                    GL.DrawElements(PrimitiveType.Lines, symbol.LineIBOCount, DrawElementsType.UnsignedInt, IntPtr.Zero);
                }

                // When _wasLighting is set, lighting is on only while the triangles are drawn and
                // is switched off again afterwards.
                if (_wasLighting && !IsSelectionMode)
                {
                    enableLighting();
                }

                //normals
                if (symbol.NormalBufferId > 0)
                {
                    // Rebinding ArrayBuffer to the normal buffer does not disturb the vertex
                    // pointer, because that pointer kept the vertex buffer that was bound when it
                    // was set.
                    GL.BindBuffer(BufferTarget.ArrayBuffer, symbol.NormalBufferId);
                    GL.NormalPointer(NormalPointerType.Float, 0, 0);
                    GL.EnableClientState(ArrayCap.NormalArray);
                }

                //triangles
                if (symbol.TriangleIndexBufferId > 0)
                {
                    GL.Color4(triangleColor);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, symbol.TriangleIndexBufferId);
                    GL.DrawElements(PrimitiveType.Triangles, symbol.TriangleIBOCount, DrawElementsType.UnsignedInt, IntPtr.Zero);
                }

                if (_wasLighting && !IsSelectionMode)
                {
                    disableLighting();
                }

                // Both client states are disabled, even if normals were never enabled, and both
                // buffer targets are unbound so that later immediate-mode drawing does not read
                // from these buffers.
                GL.DisableClientState(ArrayCap.VertexArray);
                GL.DisableClientState(ArrayCap.NormalArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
            else //if selection mode
            {
                // Without an entity, a symbol has nothing to report in a pick, so nothing is drawn
                // in selection mode.
                if (projectObject == null) return;

                if (SelectionManager.Instance.SelectionMethod == SelectionMethod.OpenGL)
                {
                    if (projectObject is AmCondition)
                    {
                        var condition = projectObject as AmCondition;
                        // The load-case test comes first. When load cases can be selected, a
                        // condition is tagged with its load case id instead of its own id. When
                        // neither test passes, no names are pushed and the box is drawn without a
                        // name.
                        if (canSelectLoadCase())
                        {
                            GL.PushName((int)SelectionEntityType.LoadCases);
                            GL.PushName(condition.LoadCase.Id);
                        }
                        else if (canSelectBoundaryCondition())
                        {
                            GL.PushName((int)SelectionEntityType.BoundaryConditions);
                            GL.PushName(condition.Id);
                        }
                    }
                    else if (projectObject is AmMonitor)
                    {
                        var monitor = projectObject as AmMonitor;
                        GL.PushName((int)SelectionEntityType.Monitors);
                        GL.PushName(monitor.Id);
                    }
                    else if (projectObject is ElementType)
                    {
                        var elementType = projectObject as ElementType;
                        GL.PushName((int)SelectionEntityType.ElementTypes);
                        GL.PushName(elementType.Id);
                    }
                    else if (projectObject is GmCurve)
                    {
                        var curve = projectObject as GmCurve;
                        // Curves and surfaces are tagged with the Curves or Surfaces type combined
                        // with LCS.
                        GL.PushName((int)(SelectionEntityType.Curves | SelectionEntityType.LCS));
                        GL.PushName(curve.Id);
                    }
                    else if (projectObject is GmSurface)
                    {
                        var surface = projectObject as GmSurface;
                        GL.PushName((int)(SelectionEntityType.Surfaces | SelectionEntityType.LCS));
                        GL.PushName(surface.Id);
                    }

                    // During selection the symbol's bounding-box triangles are drawn instead of
                    // its shape, so a hit anywhere inside the box picks the entity.
                    GL.BindBuffer(BufferTarget.ArrayBuffer, symbol.BoundingBoxBufferId);
                    GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                    GL.EnableClientState(ArrayCap.VertexArray);

                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, symbol.BoundingBoxIndexBufferId);
                    GL.DrawElements(PrimitiveType.Triangles, symbol.BoundingBoxIBoCount, DrawElementsType.UnsignedInt, IntPtr.Zero);

                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                    GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

                    GL.DisableClientState(ArrayCap.VertexArray);

                    // The pops must match the pushes above exactly. A condition pushes two names
                    // only when a load case or a boundary condition can be selected, and only then
                    // are two popped here for it, so these branches and this test have to
                    // change together.
                    if ((projectObject is AmCondition && (canSelectLoadCase() || canSelectBoundaryCondition())) || projectObject is AmMonitor || projectObject is ElementType || projectObject is GmCurve || projectObject is GmSurface)
                    {
                        GL.PopName();
                        GL.PopName();
                    }
                }
                else if (SelectionManager.Instance.SelectionMethod == SelectionMethod.ColorPicking)
                {
                    // Colour picking tests the SelectionManager's current type flags rather than
                    // the canSelect helpers, and the first matching branch wins. HasFlag with
                    // Curves combined with LCS needs both bits set. For example, flags that hold
                    // Curves but not LCS leave a GmCurve undrawn, because the method returns
                    // before drawing.
                    SelectionEntityType selectionEntityType;
                    int id;
                    if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.LoadCases) && (projectObject is AmCondition))
                    {
                        selectionEntityType = SelectionEntityType.LoadCases;
                        id = (projectObject as AmCondition).LoadCase.Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.BoundaryConditions) && (projectObject is AmCondition))
                    {
                        selectionEntityType = SelectionEntityType.BoundaryConditions;
                        id = (projectObject as AmCondition).Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Monitors) && (projectObject is AmMonitor))
                    {
                        selectionEntityType = SelectionEntityType.Monitors;
                        id = (projectObject as AmMonitor).Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.ElementTypes) && (projectObject is ElementType))
                    {
                        selectionEntityType = SelectionEntityType.ElementTypes;
                        id = projectObject.Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Curves | SelectionEntityType.LCS) && (projectObject is GmCurve))
                    {
                        selectionEntityType = SelectionEntityType.Curves | SelectionEntityType.LCS;
                        id = projectObject.Id;
                    }
                    else if (SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Surfaces | SelectionEntityType.LCS) && (projectObject is GmSurface))
                    {
                        selectionEntityType = SelectionEntityType.Surfaces | SelectionEntityType.LCS;
                        id = projectObject.Id;
                    }
                    else
                    {
                        return;
                    }

                    // The chosen type and id become a flat colour, and the bounding box is drawn
                    // in that colour so the pixel under the cursor can be mapped back to the
                    // entity.
                    SelectionManager.GetColorFromId(id, selectionEntityType, out float r, out float g, out float b, out float a);

                    GL.Color4(r, g, b, a);
                    GL.BindBuffer(BufferTarget.ArrayBuffer, symbol.BoundingBoxBufferId);
                    GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                    GL.EnableClientState(ArrayCap.VertexArray);

                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, symbol.BoundingBoxIndexBufferId);
                    GL.DrawElements(PrimitiveType.Triangles, symbol.BoundingBoxIBoCount, DrawElementsType.UnsignedInt, IntPtr.Zero);

                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                    GL.BindBuffer(BufferTarget.ArrayBuffer, 0);

                    GL.DisableClientState(ArrayCap.VertexArray);
                }
            }
        }

        /// <summary>
        /// Looks up the entity's symbol and draws it. Entities with no symbol get null and draw
        /// nothing in either mode.
        /// </summary>
        private void drawGraphicsSymbol(IProjectEntity projectOjbect, Color4 triangleColor, Color4 lineColor, bool isNegativeSymbol = false)
        {
            var symbol = getSymbolFromObject(projectOjbect, isNegativeSymbol);
            drawGraphicsSymbol(symbol, projectOjbect, triangleColor, lineColor);
        }
    }
}
