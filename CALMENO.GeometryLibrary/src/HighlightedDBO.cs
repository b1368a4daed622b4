/*
 * Keeps highlight geometry (points, line segments and indexed triangles with half-float normals)
 * in OpenGL stream buffers and draws it through fixed-function client-state vertex arrays. Each
 * kind of buffer has two slots keyed by the inherited _drawCycle flag. An update flips the flag,
 * fills the slot it now points at and clears the other, so the draw methods always read the set
 * written by the latest update. UpdateBuffers must run before a draw shows anything. ResetValues
 * and DeleteBuffers override base members to forget or release all twelve buffer ids.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public class HighlightedDBO : DBO
    {
        /// <summary>
        /// Each dictionary holds exactly two entries, true and false, created in the constructor;
        /// the entry selected by _drawCycle is the one the draw methods read.
        /// </summary>
        Dictionary<bool, BufferMetadata> _pointsVerticesBuffer;
        Dictionary<bool, BufferMetadata> _linesVerticesBuffer, _linesIndicesBuffer;
        Dictionary<bool, BufferMetadata> _trianglesVerticesBuffer, _trianglesIndicesBuffer;
        Dictionary<bool, BufferMetadata> _trianglesNormalsBuffer;

        /// <summary>
        /// Every slot starts as a BufferMetadata with only a target and StreamDraw usage. Later
        /// code only reassigns the existing true and false keys, so indexing by either bool never
        /// throws.
        /// </summary>
        public HighlightedDBO() : base(BOTypes.Highlight)
        {
            _trianglesVerticesBuffer = new Dictionary<bool, BufferMetadata>();
            _trianglesVerticesBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _trianglesVerticesBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _trianglesIndicesBuffer = new Dictionary<bool, BufferMetadata>();
            _trianglesIndicesBuffer[true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);
            _trianglesIndicesBuffer[false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);
            _trianglesNormalsBuffer = new Dictionary<bool, BufferMetadata>();
            _trianglesNormalsBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _trianglesNormalsBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);

            _linesVerticesBuffer = new Dictionary<bool, BufferMetadata>();
            _linesVerticesBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _linesVerticesBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _linesIndicesBuffer = new Dictionary<bool, BufferMetadata>();
            _linesIndicesBuffer[true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);
            _linesIndicesBuffer[false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw);

            _pointsVerticesBuffer = new Dictionary<bool, BufferMetadata>();
            _pointsVerticesBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
            _pointsVerticesBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw);
        }
        /// <summary>
        /// Fills the buffers at once, so the first draw already has data.
        /// </summary>
        public HighlightedDBO(HighlightBOData boData) : this()
        {
            UpdateBuffers(boData);
        }

        #region Public methods
        public void UpdateBuffers(HighlightBOData highlighted)
        {
            // The flag is flipped before the helpers run, so new data lands in the slot the draws
            // will read and the slot shown until now is cleared. Example: _drawCycle false becomes
            // true, so data goes to the [true] entries and the [false] entries are cleared.
            _drawCycle = !_drawCycle;

            this.updateBuffers_Points(highlighted.PointsVertices);
            this.updateBuffers_Lines(highlighted.LinesVertices, highlighted.LinesIndices);
            this.updateBuffers_Triangles(highlighted.TriasVertices, highlighted.TriasIndices, highlighted.TriasNormals);
        }

        /// <summary>
        /// Vertices and indices off all given highlightedData are joined.
        /// Can only be used for highlighting, not for other usages of HighlightedDBO.
        /// </summary>
        public void UpdateBuffers(IEnumerable<HighlightBOData> highlightedData)
        {
            // Same flip as the single-item overload; only the source of the arrays differs.
            _drawCycle = !_drawCycle;

            // Each Select re-enumerates highlightedData, so the sequence is walked several times
            // and must yield the same items in the same order each time for the joined arrays to
            // line up.
            BOHelper.JoinVerticesAndIndicesArrays(highlightedData.Select(s => s.TriasVertices),
                highlightedData.Select(s => s.TriasIndices), out var trianglesVertices, out var trianglesIndices);
            BOHelper.JoinVerticesAndIndicesArrays(highlightedData.Select(s => s.LinesVertices),
                highlightedData.Select(s => s.LinesIndices), out var linesVertices, out var linesIndices);
            BOHelper.JoinVerticesArray(highlightedData.Select(s => s.PointsVertices), out var pointsVertices);
            BOHelper.JoinNormalsArray(highlightedData.Select(s => s.TriasNormals), out var trianglesNormals);

            // The joined results are converted to arrays because the update helpers take arrays.
            this.updateBuffers_Points(pointsVertices.ToArray());
            this.updateBuffers_Lines(linesVertices.ToArray(), linesIndices.ToArray());
            this.updateBuffers_Triangles(trianglesVertices.ToArray(), trianglesIndices.ToArray(), trianglesNormals.ToArray());
        }

        public void DrawTriangles()
        {
            // Both the vertex and the index buffer of the current slot must be valid; otherwise
            // nothing is drawn and no GL state is touched.
            if (_trianglesVerticesBuffer[_drawCycle].IsValid)
            {
                if (_trianglesIndicesBuffer[_drawCycle].IsValid)
                {
                    // Bind our vertices
                    GL.BindBuffer(BufferTarget.ArrayBuffer, _trianglesVerticesBuffer[_drawCycle].Id);
                    // Each vertex is 3 tightly packed floats (stride 0) starting at offset 0 of
                    // the bound ArrayBuffer. GL records the bound buffer at this call, so binding
                    // the normals buffer to ArrayBuffer next does not change where the vertices
                    // come from.
                    GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                    GL.EnableClientState(ArrayCap.VertexArray);
                    
                    // Bind our normals, if they exist.
                    if (_trianglesNormalsBuffer[_drawCycle].IsValid)
                    {
                        GL.BindBuffer(BufferTarget.ArrayBuffer, _trianglesNormalsBuffer[_drawCycle].Id);
                        // HalfFloat matches the Vector3h arrays written by
                        // updateBuffers_Triangles; NormalPointer always reads three components.
                        GL.NormalPointer(NormalPointerType.HalfFloat, 0, 0);
                        GL.EnableClientState(ArrayCap.NormalArray);
                    }

                    // Bind our indices
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, _trianglesIndicesBuffer[_drawCycle].Id);
                    // The index buffer's Length is the index count. Indices are read as 32-bit
                    // unsigned values from offset 0, so the int indices stored must be
                    // non-negative.
                    GL.DrawElements(PrimitiveType.Triangles, _trianglesIndicesBuffer[_drawCycle].Length,
                        DrawElementsType.UnsignedInt, IntPtr.Zero);
                    GL.DisableClientState(ArrayCap.VertexArray);
                    // The normal array is disabled even when it was never enabled; this is
                    // harmless in GL and stops normals from applying to later draws.
                    GL.DisableClientState(ArrayCap.NormalArray);

                    // Unbinding both targets lets later calls that pass client-memory pointers
                    // work as usual.
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                    GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                }
            }
        }
        public void DrawLines()
        {
            // Same binding steps as DrawTriangles, but without normals.
            if (_linesVerticesBuffer[_drawCycle].IsValid)
            {
                if (_linesIndicesBuffer[_drawCycle].IsValid)
                {
                    // Bind our vertices
                    GL.BindBuffer(BufferTarget.ArrayBuffer, _linesVerticesBuffer[_drawCycle].Id);
                    GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                    GL.EnableClientState(ArrayCap.VertexArray);

                    // Bind our indices
                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesIndicesBuffer[_drawCycle].Id);
                    // Each pair of indices forms one segment; for example, a Length of 6 draws 3
                    // segments.
                    GL.DrawElements(PrimitiveType.Lines, _linesIndicesBuffer[_drawCycle].Length,
                        DrawElementsType.UnsignedInt, IntPtr.Zero);
                    GL.DisableClientState(ArrayCap.VertexArray);

                    GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                    GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                }
            }
        }
        public void DrawPoints()
        {
            if (_pointsVerticesBuffer[_drawCycle].IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _pointsVerticesBuffer[_drawCycle].Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);
                // Points are drawn without indices: Length is passed as the vertex count starting
                // at vertex 0, so a Length of 4 draws 4 points.
                GL.DrawArrays(PrimitiveType.Points, 0, _pointsVerticesBuffer[_drawCycle].Length);
                GL.DisableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Every slot of every kind is replaced by a fresh BufferMetadata that keeps only its
        /// target and usage. No GL call is made here; freeing GL storage is done in DeleteBuffers.
        /// </summary>
        protected override void ResetValues()
        {
            foreach (bool bucket in new[] { true, false })
            {
                _pointsVerticesBuffer[bucket] = new BufferMetadata(_pointsVerticesBuffer[bucket].Target,
                _pointsVerticesBuffer[bucket].Usage);
                _linesVerticesBuffer[bucket] = new BufferMetadata(_linesVerticesBuffer[bucket].Target,
                _linesVerticesBuffer[bucket].Usage);
                _linesIndicesBuffer[bucket] = new BufferMetadata(_linesIndicesBuffer[bucket].Target,
                _linesIndicesBuffer[bucket].Usage);
                _trianglesVerticesBuffer[bucket] = new BufferMetadata(_trianglesVerticesBuffer[bucket].Target,
                _trianglesVerticesBuffer[bucket].Usage);
                _trianglesIndicesBuffer[bucket] = new BufferMetadata(_trianglesIndicesBuffer[bucket].Target,
                _trianglesIndicesBuffer[bucket].Usage);
                _trianglesNormalsBuffer[true] = new BufferMetadata(_trianglesNormalsBuffer[true].Target,
                _trianglesNormalsBuffer[true].Usage);
                _trianglesNormalsBuffer[false] = new BufferMetadata(_trianglesNormalsBuffer[false].Target,
                _trianglesNormalsBuffer[false].Usage);
            }
        }
        protected override void DeleteBuffers()
        {
            // All twelve ids, both slots of each kind, are gathered so a single GL.DeleteBuffers
            // call releases them.
            var bufferIds = new[] {
                _pointsVerticesBuffer[true].Id,
                _pointsVerticesBuffer[false].Id,
                _linesIndicesBuffer[true].Id, _linesIndicesBuffer[false].Id,
                _linesVerticesBuffer[true].Id, _linesVerticesBuffer[false].Id,
                _trianglesVerticesBuffer[true].Id, _trianglesVerticesBuffer[false].Id,
                _trianglesIndicesBuffer[true].Id, _trianglesIndicesBuffer[false].Id,
                _trianglesNormalsBuffer[true].Id, _trianglesNormalsBuffer[false].Id,
            };
            GL.DeleteBuffers(bufferIds.Length, bufferIds);
        }

        /// <summary>
        /// The retired slot is cleared first, then the current slot is filled. The returned
        /// metadata replaces the stored entry, so the Id, Length and IsValid seen by the draw
        /// methods come from that return value.
        /// </summary>
        void updateBuffers_Points(Vector3[] pointsVertices)
        {
            _pointsVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_pointsVerticesBuffer[!_drawCycle]);
            _pointsVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_pointsVerticesBuffer[_drawCycle],
                pointsVertices);
        }
        /// <summary>
        /// Vertices and indices are both cleared and filled in the same slot, so DrawLines never
        /// pairs a vertex buffer with an index buffer from another update.
        /// </summary>
        void updateBuffers_Lines(Vector3[] linesVertices, int[] linesIndices)
        {
            _linesVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesVerticesBuffer[!_drawCycle]);
            _linesVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesVerticesBuffer[_drawCycle], 
                linesVertices);

            _linesIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesIndicesBuffer[!_drawCycle]);
            _linesIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesIndicesBuffer[_drawCycle], 
                linesIndices);
        }
        /// <summary>
        /// Same clear-then-fill pattern for the three triangle buffers, all in the slot chosen by
        /// _drawCycle.
        /// </summary>
        void updateBuffers_Triangles(Vector3[] trianglesVertices, int[] trianglesIndices,
            Vector3h[] trianglesNormals)
        {
            _trianglesVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_trianglesVerticesBuffer[!_drawCycle]);
            _trianglesVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_trianglesVerticesBuffer[_drawCycle], 
                trianglesVertices);

            _trianglesIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_trianglesIndicesBuffer[!_drawCycle]);
            _trianglesIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_trianglesIndicesBuffer[_drawCycle], 
                trianglesIndices);

            // Normals go through the same steps as the other buffers; DrawTriangles binds them
            // only when IsValid is set.
            _trianglesNormalsBuffer[!_drawCycle] = BOHelper.ClearBuffer(_trianglesNormalsBuffer[!_drawCycle]);
            _trianglesNormalsBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_trianglesNormalsBuffer[_drawCycle], 
                trianglesNormals);
        }
        #endregion
    }
}
