/*
 * Keeps the OpenGL buffer objects for a surface's selection lines, control lines, contour lines
 * and shaded triangles, and draws them with fixed-function client-state arrays. Each kind of data
 * has two BufferMetadata slots keyed by the inherited _drawCycle flag. Each UpdateBuffers call
 * flips the flag, passes the slot that was current before to BOHelper.ClearBuffer and uploads the
 * new arrays into the other slot. The Draw methods read only the slot the flag now selects. A null
 * or empty input goes to the inherited Clear instead and leaves the flag as it was, while
 * ResetValues and DeleteBuffers act on all eighteen slots.
 */
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Vector3 = OpenTK.Vector3;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// A surface-specific buffer object that passes BOTypes.Surface to the base and adds nine
    /// double-slotted buffers on top of the inherited draw-cycle flag.
    /// </summary>
    public class SurfaceDBO : DBO
    {
        /// <summary>
        /// Each dictionary gets its true and false entries in the constructor; later code only
        /// replaces them. The draw methods index them directly, so both keys must stay present.
        /// </summary>
        Dictionary<bool, BufferMetadata> _linesSelectionVerticesBuffer;
        Dictionary<bool, BufferMetadata> _linesSelectionIndicesBuffer;

        Dictionary<bool, BufferMetadata> _linesControlVerticesBuffer;
        Dictionary<bool, BufferMetadata> _linesControlIndicesBuffer;

        Dictionary<bool, BufferMetadata> _linesContourVerticesBuffer;
        Dictionary<bool, BufferMetadata> _linesContourIndicesBuffer;

        /// <summary>
        /// Triangles carry a third slot pair for per-vertex normals. They are uploaded from
        /// half-precision Vector3h values and read back with the HalfFloat normal type in
        /// DrawTriangles.
        /// </summary>
        Dictionary<bool, BufferMetadata> _trianglesVerticesBuffer;
        Dictionary<bool, BufferMetadata> _trianglesIndicesBuffer;
        Dictionary<bool, BufferMetadata> _trianglesNormalsBuffer;

        /// <summary>
        /// Vertex and normal slots target ArrayBuffer and index slots target ElementArrayBuffer,
        /// all with StreamDraw usage. ResetValues rebuilds each slot from this same target and
        /// usage, so these choices persist across clears.
        /// </summary>
        public SurfaceDBO() : base(BOTypes.Surface)
        {
            _linesSelectionVerticesBuffer = new Dictionary<bool, BufferMetadata>();
            _linesSelectionVerticesBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _linesSelectionVerticesBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);

            _linesSelectionIndicesBuffer = new Dictionary<bool, BufferMetadata>();
            _linesSelectionIndicesBuffer[true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);
            _linesSelectionIndicesBuffer[false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);

            _linesControlVerticesBuffer = new Dictionary<bool, BufferMetadata>();
            _linesControlVerticesBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _linesControlVerticesBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);

            _linesControlIndicesBuffer = new Dictionary<bool, BufferMetadata>();
            _linesControlIndicesBuffer[true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);
            _linesControlIndicesBuffer[false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);

            _linesContourVerticesBuffer = new Dictionary<bool, BufferMetadata>();
            _linesContourVerticesBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _linesContourVerticesBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);

            _linesContourIndicesBuffer = new Dictionary<bool, BufferMetadata>();
            _linesContourIndicesBuffer[true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);
            _linesContourIndicesBuffer[false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);

            _trianglesVerticesBuffer = new Dictionary<bool, BufferMetadata>();
            _trianglesVerticesBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _trianglesVerticesBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);

            _trianglesIndicesBuffer = new Dictionary<bool, BufferMetadata>();
            _trianglesIndicesBuffer[true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);
            _trianglesIndicesBuffer[false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);

            _trianglesNormalsBuffer = new Dictionary<bool, BufferMetadata>();
            _trianglesNormalsBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _trianglesNormalsBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
        }

        /// <summary>
        /// Uploads one surface's arrays into the slots chosen by the newly flipped draw cycle.
        /// </summary>
        public void UpdateBuffers(SurfaceBOData surfaceData)
        {
            // A null surface clears everything and returns before the flip, so the draw cycle is
            // left unchanged.
            if (surfaceData == null)
            {
                Clear();
                return;
            }

            // Example: with _drawCycle false, the flip makes it true, the helpers clear the false
            // slots and fill the true slots, and draws read true. The next update flips to false,
            // clears true and fills false.
            _drawCycle = !_drawCycle;

            // All four helpers run after the single flip, so every kind of data lands in the same
            // slot that the draw methods will read.
            updateBuffers_LinesSelection(surfaceData.LinesSelectionVertices, surfaceData.LinesSelectionIndices);
            updateBuffers_LinesControl(surfaceData.LinesControlVertices, surfaceData.LinesControlIndices);
            updateBuffers_LinesContour(surfaceData.LinesContourVertices, surfaceData.LinesContourIndices);
            updateBuffers_Triangles(surfaceData.TriasVertices, surfaceData.TriasIndices, surfaceData.TriasNormals);
        }

        /// <summary>
        /// Uploads many surfaces as one merged set, so a single draw call per kind covers all of
        /// them.
        /// </summary>
        public void UpdateBuffers(IEnumerable<SurfaceBOData> surfaceData)
        {
            // Count() enumerates the sequence, and an empty sequence is treated like null: Clear
            // is called and the flag does not flip.
            if (surfaceData == null || surfaceData.Count() == 0)
            {
                Clear();
                return;
            }

            _drawCycle = !_drawCycle;

            // BOHelper merges the per-surface vertex arrays and index arrays of one kind into a
            // single vertex sequence and a single index sequence. The same is done for control,
            // contour and triangle data on the following lines.
            BOHelper.JoinVerticesAndIndicesArrays(surfaceData.Select(s => s.LinesSelectionVertices), surfaceData.Select(s => s.LinesSelectionIndices), out var linesSelectionVertices, out var linesDefinitionIndices);
            BOHelper.JoinVerticesAndIndicesArrays(surfaceData.Select(s => s.LinesControlVertices), surfaceData.Select(s => s.LinesControlIndices), out var linesControlVertices, out var linesDefinitionControlIndices);
            BOHelper.JoinVerticesAndIndicesArrays(surfaceData.Select(s => s.LinesContourVertices), surfaceData.Select(s => s.LinesContourIndices), out var linesContourVertices, out var linesContourIndices);
            BOHelper.JoinVerticesAndIndicesArrays(surfaceData.Select(s => s.TriasVertices), surfaceData.Select(s => s.TriasIndices), out var trianglesVertices, out var trianglesIndices);
            // GL reads the normals alongside the triangle vertices, one per vertex, so they are
            // joined as a plain sequence without an index array.
            BOHelper.JoinNormalsArray(surfaceData.Select(s => s.TriasNormals), out var trianglesNormals);

            // The merged sequences are turned into arrays because the update helpers take arrays,
            // just as the single-surface overload passes its arrays straight through.
            updateBuffers_LinesSelection(linesSelectionVertices.ToArray(), linesDefinitionIndices.ToArray());
            updateBuffers_LinesControl(linesControlVertices.ToArray(), linesDefinitionControlIndices.ToArray());
            updateBuffers_LinesContour(linesContourVertices.ToArray(), linesContourIndices.ToArray());
            updateBuffers_Triangles(trianglesVertices.ToArray(), trianglesIndices.ToArray(), trianglesNormals.ToArray());
        }
        
        /// <summary>
        /// Draws the selection line segments from the current slot. Nothing is drawn unless both
        /// its vertex and index buffers are valid.
        /// </summary>
        public void DrawSelectionLines()
        {
            if (_linesSelectionVerticesBuffer[_drawCycle].IsValid)
            {
                if (_linesSelectionIndicesBuffer[_drawCycle].IsValid)
                {
                    // VertexPointer records the array buffer bound at the time of the call. Offset
                    // 0 and stride 0 mean tightly packed three-float positions from the buffer
                    // start.
                    GL.BindBuffer(BufferTarget.ArrayBuffer, _linesSelectionVerticesBuffer[_drawCycle].Id);
                    GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                    GL.EnableClientState(ArrayCap.VertexArray);

                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesSelectionIndicesBuffer[_drawCycle].Id);
                    // The index slot's Length is the element count. Indices are read as unsigned
                    // ints from the start of the bound element buffer, and each consecutive pair
                    // forms one segment.
                    GL.DrawElements(PrimitiveType.Lines, _linesSelectionIndicesBuffer[_drawCycle].Length, DrawElementsType.UnsignedInt, System.IntPtr.Zero);

                    // Disabling the array and unbinding both targets returns GL to a neutral
                    // state, so later drawing does not pick up these buffers.
                    GL.DisableClientState(ArrayCap.VertexArray);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                    GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                }
            }
        }

        /// <summary>
        /// Draws the control polygon segments from the current slot, using the same binding
        /// sequence as the selection lines.
        /// </summary>
        public void DrawControlLines()
        {
            if (_linesControlVerticesBuffer[_drawCycle].IsValid)
            {
                if (_linesControlIndicesBuffer[_drawCycle].IsValid)
                {
                    GL.BindBuffer(BufferTarget.ArrayBuffer, _linesControlVerticesBuffer[_drawCycle].Id);
                    GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                    GL.EnableClientState(ArrayCap.VertexArray);

                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesControlIndicesBuffer[_drawCycle].Id);
                    GL.DrawElements(PrimitiveType.Lines, _linesControlIndicesBuffer[_drawCycle].Length, DrawElementsType.UnsignedInt, System.IntPtr.Zero);

                    GL.DisableClientState(ArrayCap.VertexArray);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                    GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                }
            }
        }

        /// <summary>
        /// Draws each control vertex as a point. Only the vertex buffer is needed, so this can draw
        /// even when the control index buffer is not valid.
        /// </summary>
        public void DrawControlPoints()
        {
            if (_linesControlVerticesBuffer[_drawCycle].IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesControlVerticesBuffer[_drawCycle].Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                // The vertex slot's Length is passed as the number of points, starting at the
                // first vertex.
                GL.DrawArrays(PrimitiveType.Points, 0, _linesControlVerticesBuffer[_drawCycle].Length);

                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Draws the contour segments from the current slot, using the same binding sequence as the
        /// other line kinds.
        /// </summary>
        public void DrawContourLines()
        {
            if (_linesContourVerticesBuffer[_drawCycle].IsValid)
            {
                if (_linesContourIndicesBuffer[_drawCycle].IsValid)
                {
                    GL.BindBuffer(BufferTarget.ArrayBuffer, _linesContourVerticesBuffer[_drawCycle].Id);
                    GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                    GL.EnableClientState(ArrayCap.VertexArray);

                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesContourIndicesBuffer[_drawCycle].Id);
                    GL.DrawElements(PrimitiveType.Lines, _linesContourIndicesBuffer[_drawCycle].Length, DrawElementsType.UnsignedInt, System.IntPtr.Zero);

                    GL.DisableClientState(ArrayCap.VertexArray);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                    GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                }
            }
        }

        /// <summary>
        /// Draws the shaded triangles, requiring valid vertex and index buffers. Normals are
        /// optional.
        /// </summary>
        public void DrawTriangles()
        {
            if (_trianglesVerticesBuffer[_drawCycle].IsValid)
            {
                if (_trianglesIndicesBuffer[_drawCycle].IsValid)
                {
                    GL.BindBuffer(BufferTarget.ArrayBuffer, _trianglesVerticesBuffer[_drawCycle].Id);
                    GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                    GL.EnableClientState(ArrayCap.VertexArray);

                    // Without a valid normals buffer the triangles are still drawn, just with no
                    // normal array enabled.
                    if (_trianglesNormalsBuffer[_drawCycle].IsValid)
                    {
                        // Rebinding ArrayBuffer here does not disturb the vertex pointer, which
                        // kept its own buffer when VertexPointer was called.
                        GL.BindBuffer(BufferTarget.ArrayBuffer, _trianglesNormalsBuffer[_drawCycle].Id);
                        GL.NormalPointer(NormalPointerType.HalfFloat, 0, 0);
                        GL.EnableClientState(ArrayCap.NormalArray);
                    }

                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, _trianglesIndicesBuffer[_drawCycle].Id);
                    // Every three indices form one triangle, and the count again comes from the
                    // index slot's Length.
                    GL.DrawElements(PrimitiveType.Triangles, _trianglesIndicesBuffer[_drawCycle].Length, DrawElementsType.UnsignedInt, System.IntPtr.Zero);

                    GL.DisableClientState(ArrayCap.VertexArray);
                    // The normal array is disabled even when it was not enabled, so the state is
                    // reset on both paths.
                    GL.DisableClientState(ArrayCap.NormalArray);
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                    GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                }
            }
        }

        /// <summary>
        /// Replaces all eighteen slots with fresh metadata that keeps each slot's Target and Usage.
        /// No GL call is made here; releasing the GL buffers is done in DeleteBuffers.
        /// </summary>
        protected override void ResetValues()
        {
            _linesControlVerticesBuffer[true] = new BufferMetadata(_linesControlVerticesBuffer[true].Target, _linesControlVerticesBuffer[true].Usage);
            _linesControlVerticesBuffer[false] = new BufferMetadata(_linesControlVerticesBuffer[false].Target, _linesControlVerticesBuffer[false].Usage);
            _linesControlIndicesBuffer[true] = new BufferMetadata(_linesControlIndicesBuffer[true].Target, _linesControlIndicesBuffer[true].Usage);
            _linesControlIndicesBuffer[false] = new BufferMetadata(_linesControlIndicesBuffer[false].Target, _linesControlIndicesBuffer[false].Usage);
            _linesContourVerticesBuffer[true] = new BufferMetadata(_linesContourVerticesBuffer[true].Target, _linesContourVerticesBuffer[true].Usage);
            _linesContourVerticesBuffer[false] = new BufferMetadata(_linesContourVerticesBuffer[false].Target, _linesContourVerticesBuffer[false].Usage);
            _linesContourIndicesBuffer[true] = new BufferMetadata(_linesContourIndicesBuffer[true].Target, _linesContourIndicesBuffer[true].Usage);
            _linesContourIndicesBuffer[false] = new BufferMetadata(_linesContourIndicesBuffer[false].Target, _linesContourIndicesBuffer[false].Usage);
            _linesSelectionVerticesBuffer[true] = new BufferMetadata(_linesSelectionVerticesBuffer[true].Target, _linesSelectionVerticesBuffer[true].Usage);
            _linesSelectionVerticesBuffer[false] = new BufferMetadata(_linesSelectionVerticesBuffer[false].Target, _linesSelectionVerticesBuffer[false].Usage);
            _linesSelectionIndicesBuffer[true] = new BufferMetadata(_linesSelectionIndicesBuffer[true].Target, _linesSelectionIndicesBuffer[true].Usage);
            _linesSelectionIndicesBuffer[false] = new BufferMetadata(_linesSelectionIndicesBuffer[false].Target, _linesSelectionIndicesBuffer[false].Usage);
            _trianglesVerticesBuffer[true] = new BufferMetadata(_trianglesVerticesBuffer[true].Target, _trianglesVerticesBuffer[true].Usage);
            _trianglesVerticesBuffer[false] = new BufferMetadata(_trianglesVerticesBuffer[false].Target, _trianglesVerticesBuffer[false].Usage);
            _trianglesIndicesBuffer[true] = new BufferMetadata(_trianglesIndicesBuffer[true].Target, _trianglesIndicesBuffer[true].Usage);
            _trianglesIndicesBuffer[false] = new BufferMetadata(_trianglesIndicesBuffer[false].Target, _trianglesIndicesBuffer[false].Usage);
            _trianglesNormalsBuffer[true] = new BufferMetadata(_trianglesNormalsBuffer[true].Target, _trianglesNormalsBuffer[true].Usage);
            _trianglesNormalsBuffer[false] = new BufferMetadata(_trianglesNormalsBuffer[false].Target, _trianglesNormalsBuffer[false].Usage);
        }

        protected override void DeleteBuffers()
        {
            // Gathers the Id of both slots of all nine dictionaries, eighteen in all, so one GL
            // call releases them. Their order does not matter.
            var bufferIds = new[] { _linesControlVerticesBuffer[true].Id, _linesControlVerticesBuffer[false].Id, _linesControlIndicesBuffer[true].Id, _linesControlIndicesBuffer[false].Id, _linesContourVerticesBuffer[true].Id, _linesContourVerticesBuffer[false].Id, _linesContourIndicesBuffer[true].Id, _linesContourIndicesBuffer[false].Id, _linesSelectionVerticesBuffer[true].Id, _linesSelectionVerticesBuffer[false].Id, _linesSelectionIndicesBuffer[true].Id, _linesSelectionIndicesBuffer[false].Id, _trianglesVerticesBuffer[true].Id, _trianglesVerticesBuffer[false].Id, _trianglesNormalsBuffer[true].Id, _trianglesNormalsBuffer[false].Id, _trianglesIndicesBuffer[true].Id, _trianglesIndicesBuffer[false].Id };
            GL.DeleteBuffers(bufferIds.Length, bufferIds);
        }

        /// <summary>
        /// Clears the slot that was drawn before the flip and fills the current slot. The vertex
        /// and index pair therefore moves together into the slot that DrawSelectionLines reads.
        /// </summary>
        void updateBuffers_LinesSelection(Vector3[] linesSelectionVertices, int[] linesSelectionIndices)
        {
            // The cleared metadata is stored back because ClearBuffer returns a new value rather
            // than changing the slot in place.
            _linesSelectionVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesSelectionVerticesBuffer[!_drawCycle]);
            // SetOrCreateBufferData receives the slot's existing metadata and returns what is
            // stored back into that slot.
            _linesSelectionVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesSelectionVerticesBuffer[_drawCycle], linesSelectionVertices);

            _linesSelectionIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesSelectionIndicesBuffer[!_drawCycle]);
            _linesSelectionIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesSelectionIndicesBuffer[_drawCycle], linesSelectionIndices);
        }

        /// <summary>
        /// Uses the same clear-then-fill pattern for the control polygon. DrawControlLines reads
        /// both buffers filled here, and DrawControlPoints reads only the vertex buffer.
        /// </summary>
        void updateBuffers_LinesControl(Vector3[] linesControlVertices, int[] linesControlIndices)
        {
            _linesControlVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesControlVerticesBuffer[!_drawCycle]);
            _linesControlVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesControlVerticesBuffer[_drawCycle], linesControlVertices);

            _linesControlIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesControlIndicesBuffer[!_drawCycle]);
            _linesControlIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesControlIndicesBuffer[_drawCycle], linesControlIndices);
        }

        /// <summary>
        /// Uses the same clear-then-fill pattern for the contour lines read by DrawContourLines.
        /// </summary>
        void updateBuffers_LinesContour(Vector3[] linesContourVertices, int[] linesContourIndices)
        {
            _linesContourVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesContourVerticesBuffer[!_drawCycle]);
            _linesContourVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesContourVerticesBuffer[_drawCycle], linesContourVertices);

            _linesContourIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesContourIndicesBuffer[!_drawCycle]);
            _linesContourIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesContourIndicesBuffer[_drawCycle], linesContourIndices);
        }

        /// <summary>
        /// Handles three buffers instead of two, so the normals slot follows the same slot as the
        /// triangle vertices and indices. DrawTriangles then finds a matching set under one flag
        /// value.
        /// </summary>
        void updateBuffers_Triangles(Vector3[] trianglesVertices, int[] trianglesIndices, Vector3h[] trianglesNormals)
        {
            _trianglesVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_trianglesVerticesBuffer[!_drawCycle]);
            _trianglesVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_trianglesVerticesBuffer[_drawCycle], trianglesVertices);

            _trianglesIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_trianglesIndicesBuffer[!_drawCycle]);
            _trianglesIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_trianglesIndicesBuffer[_drawCycle], trianglesIndices);

            // The normals are half-precision vectors, which matches the HalfFloat type given to
            // NormalPointer when the triangles are drawn.
            _trianglesNormalsBuffer[!_drawCycle] = BOHelper.ClearBuffer(_trianglesNormalsBuffer[!_drawCycle]);
            _trianglesNormalsBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_trianglesNormalsBuffer[_drawCycle], trianglesNormals);
        }
    }
}
