/*
 * Uploads curve geometry to OpenGL buffers and draws it as lines and points through the
 * fixed-function vertex array. Each of the five buffer kinds is kept twice, under the keys true
 * and false. UpdateBuffers flips the inherited _drawCycle flag, clears the entry under the old key
 * and fills the entry under the new key. Every Draw method reads only the entry under the current
 * key. Fresh metadata has id 0 and counts as invalid, so nothing is drawn until UpdateBuffers has
 * run, either directly or through the data constructor.
 */
using System.Collections.Generic;
using System.Linq;

using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.OpenGL;


namespace CALMENO.GeometryLibrary
{
    public class CurveDBO: DBO
    {
        /// <summary>
        /// In each dictionary, the entry keyed by _drawCycle is the one drawn, and the other entry
        /// is cleared at the next update. The values are structs, so every change must store a new
        /// value back into the dictionary.
        /// </summary>
        private Dictionary<bool, BufferMetadata> _linesVerticesBuffer;
        private Dictionary<bool, BufferMetadata> _linesIndicesBuffer;
        private Dictionary<bool, BufferMetadata> _linesControlVerticesBuffer;
        private Dictionary<bool, BufferMetadata> _linesControlIndicesBuffer;
        private Dictionary<bool, BufferMetadata> _pointsInterpolationVerticesBuffer;


        public CurveDBO() : base(BOTypes.Curve)
        {
            // Vertex buffers use ArrayBuffer and index buffers use ElementArrayBuffer, all with
            // StreamDraw. Every id starts at 0, so each Draw method returns early until data is
            // uploaded.
            _linesVerticesBuffer = new Dictionary<bool, BufferMetadata>()
            {
                [true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
                [false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
            };
            _linesIndicesBuffer = new Dictionary<bool, BufferMetadata>()
            {
                [true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw),
                [false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw),
            };

            _linesControlVerticesBuffer = new Dictionary<bool, BufferMetadata>()
            {
                [true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
                [false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
            };
            _linesControlIndicesBuffer = new Dictionary<bool, BufferMetadata>()
            {
                [true] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw),
                [false] = new BufferMetadata(BufferTarget.ElementArrayBuffer, BufferUsageHint.StreamDraw),
            };

            _pointsInterpolationVerticesBuffer = new Dictionary<bool, BufferMetadata>()
            {
                [true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
                [false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.StreamDraw),
            };
        }
        /// <summary>
        /// Builds the empty buffer pairs and then uploads the data at once; passing null clears
        /// everything instead.
        /// </summary>
        public CurveDBO(CurveBOData data): this()
        {
            UpdateBuffers(data);
        }


        public void UpdateBuffers (CurveBOData curveData)
        {
            // Null input clears the buffers without flipping the flag. Otherwise the flip below
            // must come before the helpers, because they fill the entry under the new _drawCycle
            // and clear the one under the other key.
            if (curveData == null) { Clear(); return; }

            // Switch drawing buffers
            _drawCycle = !_drawCycle;

            // Updating data
            updateBuffers_Lines(curveData.LinesVertices, curveData.LinesIndices);
            updateBuffers_ControlLines(curveData.LinesControlVertices, curveData.LinesControlIndices);
            updateBuffers_InterpolationPoints(curveData.PointsInterpolationVertices);
        }
        /// <summary>
        /// Merges every curve into one shared set of buffers, so each Draw method covers the whole
        /// collection with a single GL draw call.
        /// </summary>
        public void UpdateBuffers (IEnumerable<CurveBOData> curveData)
        {
            // curveData is enumerated several times here and below (Count and each Select), so a
            // lazy sequence is re-evaluated on each pass.
            if (curveData == null || curveData.Count() == 0) { Clear(); return; }

            // Switch drawing buffers
            _drawCycle = !_drawCycle;

            // Updating data
            BOHelper.JoinVerticesAndIndicesArrays(
                curveData.Select((c) => c.LinesVertices),
                curveData.Select((s) => s.LinesIndices), out List<Vector3> linesVertices, out List<int> linesIndices);
            // The control polygons are merged the same way as the curve lines, keeping their
            // vertex and index lists paired.
            BOHelper.JoinVerticesAndIndicesArrays(
                curveData.Select((c) => c.LinesControlVertices),
                curveData.Select((s) => s.LinesControlIndices), out List<Vector3> controlVertices, out List<int> controlIndices);
            BOHelper.JoinVerticesArray(
                 curveData.Select((c) => c.PointsInterpolationVertices), out List<Vector3> interpPointVertices);

            // The private helpers take arrays, so the merged lists are converted before upload.
            updateBuffers_Lines(linesVertices.ToArray(), linesIndices.ToArray());
            updateBuffers_ControlLines(controlVertices.ToArray(), controlIndices.ToArray());
            updateBuffers_InterpolationPoints(interpPointVertices.ToArray());
        }


        /// <summary>
        /// Lines need both the vertex buffer and the index buffer, so an invalid entry for either
        /// skips the draw.
        /// </summary>
        public void DrawLines()
        {
            if (!_linesVerticesBuffer[_drawCycle].IsValid) return;
            if (!_linesIndicesBuffer[_drawCycle].IsValid) return;

            // Binding vertices bufferscontaining vertices of the lines where points are stored consecutively
            // Binding indices buffers cotaining to the lines defined by endpoints
            GL.BindBuffer(_linesVerticesBuffer[_drawCycle].Target, _linesVerticesBuffer[_drawCycle].Id);
            // VertexPointer records whichever ArrayBuffer is bound at the time of the call, so it
            // must follow the BindBuffer call above. It reads tightly packed triples of floats,
            // starting at offset 0.
            GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
            GL.EnableClientState(ArrayCap.VertexArray);
            GL.BindBuffer(_linesIndicesBuffer[_drawCycle].Target, _linesIndicesBuffer[_drawCycle].Id);
            // Length is the index count, so 6 indices draw 3 segments. The indices are read as
            // unsigned ints from the start of the bound element buffer.
            GL.DrawElements(PrimitiveType.Lines, _linesIndicesBuffer[_drawCycle].Length, DrawElementsType.UnsignedInt, System.IntPtr.Zero);


            // Clearning GL stuff: disabiling and unbinding in inverse order that the one when it was set up
            GL.DisableClientState(ArrayCap.VertexArray);
            // Unbinding both targets leaves no buffer bound for GL code that runs afterwards.
            GL.BindBuffer(_linesIndicesBuffer[_drawCycle].Target, 0);
            GL.BindBuffer(_linesVerticesBuffer[_drawCycle].Target, 0);
        }
        /// <summary>
        /// Follows the DrawLines sequence, using the control-polygon buffers instead.
        /// </summary>
        public void DrawControlLines()
        {
            if (!_linesControlVerticesBuffer[_drawCycle].IsValid) return;
            if (!_linesControlIndicesBuffer[_drawCycle].IsValid) return;

            // Binding vertices buffers containing vertices of the lines where points are stored consecutively
            // Binding indices buffers containing to the lines defined by endpoints
            GL.BindBuffer(_linesControlVerticesBuffer[_drawCycle].Target, _linesControlVerticesBuffer[_drawCycle].Id);
            GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
            GL.EnableClientState(ArrayCap.VertexArray);
            GL.BindBuffer(_linesControlIndicesBuffer[_drawCycle].Target, _linesControlIndicesBuffer[_drawCycle].Id);
            GL.DrawElements(PrimitiveType.Lines, _linesControlIndicesBuffer[_drawCycle].Length, DrawElementsType.UnsignedInt, System.IntPtr.Zero);


            // Clearning GL stuff: disabiling and unbinding in inverse order that the one when it was set up
            GL.DisableClientState(ArrayCap.VertexArray);
            GL.BindBuffer(_linesControlIndicesBuffer[_drawCycle].Target, 0);
            GL.BindBuffer(_linesControlVerticesBuffer[_drawCycle].Target, 0);
        }
        /// <summary>
        /// Uses only the control vertex buffer, so every control vertex is drawn as a point even
        /// when the control index buffer is empty.
        /// </summary>
        public void DrawControlPoints()
        {
            if (!_linesControlVerticesBuffer[_drawCycle].IsValid) return;

            // Binding vertices buffer containing the vertices
            GL.BindBuffer(_linesControlVerticesBuffer[_drawCycle].Target, _linesControlVerticesBuffer[_drawCycle].Id);
            GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
            GL.EnableClientState(ArrayCap.VertexArray);
            // The count is the stored vertex count, starting at vertex 0.
            GL.DrawArrays(PrimitiveType.Points, 0, _linesControlVerticesBuffer[_drawCycle].Length);


            // Clearning GL stuff: disabiling and unbinding in inverse order that the one when it was set up
            GL.DisableClientState(ArrayCap.VertexArray);
            GL.BindBuffer(_linesControlVerticesBuffer[_drawCycle].Target, 0);
        }
        /// <summary>
        /// The interpolation points have no index buffer, so the points are drawn directly in the
        /// order they were stored.
        /// </summary>
        public void DrawInterpolationPoints()
        {
            if (!_pointsInterpolationVerticesBuffer[_drawCycle].IsValid) return;

            // Binding vertices buffer cotaining the vertices
            GL.BindBuffer(_pointsInterpolationVerticesBuffer[_drawCycle].Target, _pointsInterpolationVerticesBuffer[_drawCycle].Id);
            GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
            GL.EnableClientState(ArrayCap.VertexArray);
            GL.DrawArrays(PrimitiveType.Points, 0, _pointsInterpolationVerticesBuffer[_drawCycle].Length);


            // Clearning GL stuff: disabiling and unbinding in inverse order that the one when it was set up
            GL.DisableClientState(ArrayCap.VertexArray);
            GL.BindBuffer(_pointsInterpolationVerticesBuffer[_drawCycle].Target, 0);
        }


        /// <summary>
        /// Replaces all ten entries with metadata whose id and length are 0, keeping each entry's
        /// target and usage. No GL call is made, so this method only forgets the ids; DeleteBuffers
        /// is the method that hands ids to GL.
        /// </summary>
        protected override void ResetValues()
        {
            _linesVerticesBuffer[true] = new BufferMetadata(_linesVerticesBuffer[true].Target, _linesVerticesBuffer[true].Usage);
            _linesVerticesBuffer[false] = new BufferMetadata(_linesVerticesBuffer[false].Target, _linesVerticesBuffer[false].Usage);
            _linesIndicesBuffer[true] = new BufferMetadata(_linesIndicesBuffer[true].Target, _linesIndicesBuffer[true].Usage);
            _linesIndicesBuffer[false] = new BufferMetadata(_linesIndicesBuffer[false].Target, _linesIndicesBuffer[false].Usage);
            _linesControlVerticesBuffer[true] = new BufferMetadata(_linesControlVerticesBuffer[true].Target, _linesControlVerticesBuffer[true].Usage);
            _linesControlVerticesBuffer[false] = new BufferMetadata(_linesControlVerticesBuffer[false].Target, _linesControlVerticesBuffer[false].Usage);
            _linesControlIndicesBuffer[true] = new BufferMetadata(_linesControlIndicesBuffer[true].Target, _linesControlIndicesBuffer[true].Usage);
            _linesControlIndicesBuffer[false] = new BufferMetadata(_linesControlIndicesBuffer[false].Target, _linesControlIndicesBuffer[false].Usage);
            _pointsInterpolationVerticesBuffer[true] = new BufferMetadata(_pointsInterpolationVerticesBuffer[true].Target, _pointsInterpolationVerticesBuffer[true].Usage);
            _pointsInterpolationVerticesBuffer[false] = new BufferMetadata(_pointsInterpolationVerticesBuffer[false].Target, _pointsInterpolationVerticesBuffer[false].Usage);
        }
        /// <summary>
        /// Collects the ids of both entries for every kind, including entries that never received
        /// data and so still hold id 0. glDeleteBuffers silently ignores the name 0.
        /// </summary>
        protected override void DeleteBuffers()
        {
            var ids = new[]
            {
                _linesVerticesBuffer[true].Id, _linesVerticesBuffer[false].Id,
                _linesIndicesBuffer[true].Id, _linesIndicesBuffer[false].Id,
                _linesControlVerticesBuffer[true].Id, _linesControlVerticesBuffer[false].Id,
                _linesControlIndicesBuffer[true].Id, _linesControlIndicesBuffer[false].Id,
                _pointsInterpolationVerticesBuffer[true].Id, _pointsInterpolationVerticesBuffer[false].Id
            };
            // The stored metadata is left unchanged, so the old ids remain in the entries after
            // this call.
            GL.DeleteBuffers(ids.Length, ids);
        }


        /// <summary>
        /// The entry under the old key is cleared, and the entry under the current key is passed to
        /// BOHelper. The value it returns replaces that entry, because BufferMetadata cannot be
        /// changed in place.
        /// </summary>
        private void updateBuffers_Lines(Vector3[] linesVertices, int[] linesIndices)
        {
            // Draw lines vertices
            _linesVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesVerticesBuffer[!_drawCycle]);
            _linesVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesVerticesBuffer[_drawCycle], linesVertices);


            // Draw lines indices
            _linesIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesIndicesBuffer[!_drawCycle]);
            _linesIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesIndicesBuffer[_drawCycle], linesIndices);
        }
        /// <summary>
        /// Applies the same clear-then-fill step to the control-polygon vertices and indices.
        /// </summary>
        private void updateBuffers_ControlLines(Vector3[] linesControlVertices, int[] linesControlIndices)
        {
            // Control Lines vertices
            _linesControlVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesControlVerticesBuffer[!_drawCycle]);
            _linesControlVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesControlVerticesBuffer[_drawCycle], linesControlVertices);


            // Control Lines indices
            _linesControlIndicesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_linesControlIndicesBuffer[!_drawCycle]);
            _linesControlIndicesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_linesControlIndicesBuffer[_drawCycle], linesControlIndices);
        }
        /// <summary>
        /// Only one buffer pair is involved, because the interpolation points have no indices.
        /// </summary>
        private void updateBuffers_InterpolationPoints(Vector3[] pointsInterpolationVertices)
        {
            // Interpolation points vertices
            _pointsInterpolationVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_pointsInterpolationVerticesBuffer[!_drawCycle]);
            _pointsInterpolationVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_pointsInterpolationVerticesBuffer[_drawCycle], pointsInterpolationVertices);
        }
    }
}
