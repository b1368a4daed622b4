/*
 * Builds and draws static OpenGL buffers for curves: the curve's line segments, its control
 * polygon and its interpolation points, on top of the bounding-box buffers kept by RBO. The
 * buffers come from CurveBOData, either one item or a sequence merged through BOHelper, and are
 * uploaded with StaticDraw. Each Draw method binds its buffers, sets a three-float vertex pointer
 * and issues one draw call, and it skips any set whose metadata is not valid. Clear is inherited
 * from RBO: it gathers the ids through GetBufferIds, deletes them, then calls ResetValues to put
 * fresh metadata into each field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace CALMENO.GeometryLibrary
{
    public class CurveRBO: RBO
    {
        #region PRIVATE FIELDS
        /// <summary>
        /// Vertices and line-pair indices of the curve itself, drawn by DrawLines.
        /// </summary>
        private BufferMetadata _linesVerticesBuffer;
        private BufferMetadata _linesIndicesBuffer;

        /// <summary>
        /// The control-polygon vertex buffer is shared by DrawControlLines and DrawControlPoints,
        /// while the index buffer is used only by DrawControlLines.
        /// </summary>
        private BufferMetadata _linesControlVerticesBuffer;
        private BufferMetadata _linesControlIndicesBuffer;

        /// <summary>
        /// Point-only sets drawn with DrawArrays; the Greville buffer is assigned only by
        /// createBuffers_GrevillePoints.
        /// </summary>
        private BufferMetadata _pointsInterpolationVerticesBuffer;
        private BufferMetadata _pointsGrevilleVerticesBuffer;
        #endregion

        #region CONSTRUCTORS
        public CurveRBO() : base(BOTypes.Curve)
        {
        }

        /// <summary>
        /// Builds every buffer group present in data, bounding boxes included, because the flag
        /// defaults to true.
        /// </summary>
        public CurveRBO(CurveBOData data) : this()
        {
            CreateBuffersFromBOData(data);
        }

        /// <summary>
        /// Merges all items and builds one buffer per group for the whole sequence.
        /// </summary>
        public CurveRBO(IEnumerable<CurveBOData> data) : this()
        {
            CreateBuffersFromBOData(data);
        }

        /// <summary>
        /// Copies the source's metadata, so both objects hold the same GL buffer ids; clearing
        /// either one deletes buffers the other still draws from.
        /// </summary>
        public CurveRBO(CurveRBO rbo) : base(rbo)
        {
            _linesVerticesBuffer = rbo._linesVerticesBuffer;
            _linesIndicesBuffer = rbo._linesIndicesBuffer;

            _linesControlVerticesBuffer = rbo._linesControlVerticesBuffer;
            _linesControlIndicesBuffer = rbo._linesControlIndicesBuffer;

            _pointsInterpolationVerticesBuffer = rbo._pointsInterpolationVerticesBuffer;
            _pointsGrevilleVerticesBuffer = rbo._pointsGrevilleVerticesBuffer;
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Draws the curve as GL_LINES, where each consecutive pair of indices is one segment, so 6
        /// indices give 3 segments. Both the vertex and index buffers must be valid, otherwise
        /// nothing is drawn.
        /// </summary>
        public void DrawLines()
        {
            if(_linesVerticesBuffer.IsValid && _linesIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesVerticesBuffer.Id);
                // Three floats per vertex, tightly packed (stride 0), read from offset 0 of the
                // bound array buffer.
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesIndicesBuffer.Id);
                // The index buffer's Length is passed as the index count, and indices are read as
                // 32-bit unsigned ints from the start of the bound element buffer.
                GL.DrawElements(PrimitiveType.Lines, _linesIndicesBuffer.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);
                
                // Disables the array and unbinds both targets, so later legacy pointer calls are
                // not read as offsets into these buffers.
                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Same draw sequence as DrawLines, run over the control-polygon buffers.
        /// </summary>
        public void DrawControlLines()
        {
            if (_linesControlVerticesBuffer.IsValid && _linesControlIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesControlVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesControlIndicesBuffer.Id);
                GL.DrawElements(PrimitiveType.Lines, _linesControlIndicesBuffer.Length, DrawElementsType.UnsignedInt, IntPtr.Zero);

                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Reuses the control-lines vertex buffer and draws every vertex in it as a point, so no
        /// index buffer is needed; Length is passed as the vertex count.
        /// </summary>
        public void DrawControlPoints()
        {
            if(_linesControlVerticesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesControlVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.DrawArrays(PrimitiveType.Points, 0, _linesControlVerticesBuffer.Length);

                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Draws all interpolation vertices as points and needs only a valid vertex buffer.
        /// </summary>
        public void DrawInterpolationPoints()
        {
            if(_pointsInterpolationVerticesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _pointsInterpolationVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.DrawArrays(PrimitiveType.Points, 0, _pointsInterpolationVerticesBuffer.Length);

                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Same steps as DrawInterpolationPoints, run over the Greville buffer.
        /// </summary>
        public void DrawGrevillePoints()
        {
            if(_pointsGrevilleVerticesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _pointsGrevilleVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.DrawArrays(PrimitiveType.Points, 0, _pointsGrevilleVerticesBuffer.Length);

                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// Each group is rebuilt only when both of its arrays are non-null (only the vertex array
        /// for interpolation points), and a group left out keeps the metadata it already had. Pass
        /// false for createBoundingBoxBuffer to leave RBO's bounding-box buffers untouched.
        /// </summary>
        public void CreateBuffersFromBOData(CurveBOData curveBOData, bool createBoundingBoxBuffer = true)
        {
            if (createBoundingBoxBuffer)
            {
                base.CreateBuffersFromBOData(curveBOData);
            }
            
            if(curveBOData.LinesVertices != null && curveBOData.LinesIndices != null)
            {
                createBuffers_Lines(curveBOData.LinesVertices, curveBOData.LinesIndices);
            }

            if(curveBOData.LinesControlVertices != null && curveBOData.LinesControlIndices != null)
            {
                createBuffers_ControlLines(curveBOData.LinesControlVertices, curveBOData.LinesControlIndices);
            }

            if(curveBOData.PointsInterpolationVertices != null)
            {
                createBuffers_InterpolationPoints(curveBOData.PointsInterpolationVertices);
            }
        }

        /// <summary>
        /// Unlike the single-item overload, this one always builds bounding boxes. BOHelper joins
        /// each group across all items into one vertex list and one index list, and a buffer is
        /// created only when the joined lists are non-empty. An empty sequence therefore leaves
        /// every curve buffer as it was.
        /// </summary>
        public void CreateBuffersFromBOData(IEnumerable<CurveBOData> curveBOData)
        {
            base.CreateBuffersFromBOData(curveBOData.Cast<BOData>());

            BOHelper.JoinVerticesAndIndicesArrays(curveBOData.Select(c => c.LinesVertices), curveBOData.Select(c => c.LinesIndices), out List<Vector3> linesVertices, out List<int> linesIndices);
            BOHelper.JoinVerticesAndIndicesArrays(curveBOData.Select(c => c.LinesControlVertices), curveBOData.Select(c => c.LinesControlIndices), out List<Vector3> linesControlVertices, out List<int> linesControlIndices);
            BOHelper.JoinVerticesArray(curveBOData.Select(c => c.PointsInterpolationVertices), out List<Vector3> pointsInterpolationVertices);

            if(linesVertices.Count > 0 && linesIndices.Count > 0)
            {
                createBuffers_Lines(linesVertices.ToArray(), linesIndices.ToArray());
            }

            if(linesControlVertices.Count > 0 && linesControlIndices.Count > 0)
            {
                createBuffers_ControlLines(linesControlVertices.ToArray(), linesControlIndices.ToArray());
            }

            if(pointsInterpolationVertices.Count > 0)
            {
                createBuffers_InterpolationPoints(pointsInterpolationVertices.ToArray());
            }
        }

        /// <summary>
        /// Appends the six curve buffer ids after the two bounding-box ids added by the base,
        /// including ids of groups never built. RBO.DeleteBuffers passes this whole list to
        /// GL.DeleteBuffers.
        /// </summary>
        public override void GetBufferIds(ref List<int> bufferIds)
        {
            base.GetBufferIds(ref bufferIds);

            bufferIds.AddRange(new int[]
            {
                _linesVerticesBuffer.Id,
                _linesIndicesBuffer.Id,
                _linesControlVerticesBuffer.Id,
                _linesControlIndicesBuffer.Id,
                _pointsInterpolationVerticesBuffer.Id,
                _pointsGrevilleVerticesBuffer.Id
            });
        }
        #endregion

        #region PROTECTED METHODS
        /// <summary>
        /// Replaces each metadata with a new instance that carries over only Target and Usage.
        /// RBO.Clear calls this after the ids have been deleted, so the old ids are no longer kept.
        /// </summary>
        protected override void ResetValues()
        {
            base.ResetValues();

            _linesVerticesBuffer = new BufferMetadata(_linesVerticesBuffer.Target, _linesVerticesBuffer.Usage);
            _linesIndicesBuffer = new BufferMetadata(_linesIndicesBuffer.Target, _linesIndicesBuffer.Usage);

            _linesControlVerticesBuffer = new BufferMetadata(_linesControlVerticesBuffer.Target, _linesControlVerticesBuffer.Usage);
            _linesControlIndicesBuffer = new BufferMetadata(_linesControlIndicesBuffer.Target, _linesControlIndicesBuffer.Usage);

            _pointsInterpolationVerticesBuffer = new BufferMetadata(_pointsInterpolationVerticesBuffer.Target, _pointsInterpolationVerticesBuffer.Usage);
            _pointsGrevilleVerticesBuffer = new BufferMetadata(_pointsGrevilleVerticesBuffer.Target, _pointsGrevilleVerticesBuffer.Usage);
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Both buffers are uploaded as StaticDraw and overwrite the field metadata; the builders
        /// below follow the same pattern.
        /// </summary>
        private void createBuffers_Lines(Vector3[] linesVertices, int[] linesIndices)
        {
            _linesVerticesBuffer = BOHelper.CreateBuffer(linesVertices, BufferUsageHint.StaticDraw);
            _linesIndicesBuffer = BOHelper.CreateBuffer(linesIndices, BufferUsageHint.StaticDraw);
        }

        private void createBuffers_ControlLines(Vector3[] linesControlVertices, int[] linesControlIndices)
        {
            _linesControlVerticesBuffer = BOHelper.CreateBuffer(linesControlVertices, BufferUsageHint.StaticDraw);
            _linesControlIndicesBuffer = BOHelper.CreateBuffer(linesControlIndices, BufferUsageHint.StaticDraw);
        }

        private void createBuffers_InterpolationPoints(Vector3[] pointsInterpolationVertices)
        {
            _pointsInterpolationVerticesBuffer = BOHelper.CreateBuffer(pointsInterpolationVertices, BufferUsageHint.StaticDraw);
        }

        private void createBuffers_GrevillePoints(Vector3[] pointsGrevilleVertices)
        {
            _pointsGrevilleVerticesBuffer = BOHelper.CreateBuffer(pointsGrevilleVertices, BufferUsageHint.StaticDraw);
        }
        #endregion
    }
}
