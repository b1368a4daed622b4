/*
 * Holds highlight geometry in OpenGL buffers that are created once with StaticDraw and then drawn
 * repeatedly through fixed-function client-state arrays. Data arrives either as one item, whose
 * non-null parts each get buffers, or as a collection that is first passed to the base class and
 * then joined into one set of triangle, line and point arrays. Each kind of geometry has a single
 * BufferMetadata, and each draw method checks IsValid and skips a kind that was never created.
 * GetBufferIds and ResetValues extend the base versions so the six ids here are reported and
 * forgotten together with the base ones.
 */
using OpenTK;
using OpenTK.Graphics.OpenGL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public class HighlightedRBO : RBO
    {
        /// <summary>
        /// Each field is a single buffer with no second slot, unlike the stream-drawn variant; its
        /// contents change only when the create helpers run again.
        /// </summary>
        BufferMetadata _triasVerticesBuffer, _triasIndicesBuffer, _triasNormalsBuffer;
        BufferMetadata _linesVerticesBuffer, _linesIndicesBuffer;
        BufferMetadata _pointsVerticesBuffer;


        public HighlightedRBO() : base(BOTypes.Highlight) { }
        /// <summary>
        /// The single item is wrapped in an array, so overload resolution picks the collection
        /// overload, which also feeds the base class.
        /// </summary>
        public HighlightedRBO(HighlightBOData data) : this()
        {
            CreateBuffersFromBOData(new[] { data });
        }
        public HighlightedRBO(IEnumerable<HighlightBOData> data) : this()
        {
            CreateBuffersFromBOData(data);
        }

        /// <summary>
        /// Only kinds whose arrays are non-null get buffers. Normals may be null because
        /// createBuffers_Trias checks them itself. This overload does not call the base class.
        /// </summary>
        public void CreateBuffersFromBOData(HighlightBOData boData)
        {
            if (boData.TriasVertices != null && boData.TriasIndices != null)
            {
                this.createBuffers_Trias(boData.TriasVertices, boData.TriasIndices, boData.TriasNormals);
            }
            if (boData.LinesVertices != null && boData.LinesIndices != null)
            {
                this.createBuffers_Lines(boData.LinesVertices, boData.LinesIndices);
            }
            if (boData.PointsVertices != null)
            {
                this.createBuffers_Points(boData.PointsVertices);
            }
        }

        /// <summary>
        /// Vertices and indices of all given data are joined.
        /// Can only be used for highlighting, not for other usages of HighlightedRBO.
        /// </summary>
        public new void CreateBuffersFromBOData(IEnumerable<HighlightBOData> surfaceBOData)
        {
            // `new` hides the base overload. The base call runs first on the same items viewed as
            // BOData, and then this class builds its own joined buffers.
            base.CreateBuffersFromBOData(surfaceBOData.Cast<BOData>());

            BOHelper.JoinVerticesAndIndicesArrays(surfaceBOData.Select(s => s.TriasVertices),
                surfaceBOData.Select(s => s.TriasIndices), out var trianglesVertices, out var trianglesIndices);
            BOHelper.JoinVerticesAndIndicesArrays(surfaceBOData.Select(s => s.LinesVertices),
                surfaceBOData.Select(s => s.LinesIndices), out var linesVertices, out var linesIndices);
            BOHelper.JoinVerticesArray(surfaceBOData.Select(s => s.PointsVertices), out var pointsVertices);
            BOHelper.JoinNormalsArray(surfaceBOData.Select(c => c.TriasNormals), out var trianglesNormals);

            // A kind is created only when its joined arrays are non-empty. With empty input that
            // kind's metadata stays as it was, and its draw method skips it when it is not valid.
            if (trianglesVertices.Count > 0 && trianglesIndices.Count > 0)
            {
                this.createBuffers_Trias(trianglesVertices.ToArray(), trianglesIndices.ToArray(), trianglesNormals.ToArray());
            }
            if (linesVertices.Count > 0 && linesIndices.Count > 0)
            {
                this.createBuffers_Lines(linesVertices.ToArray(), linesIndices.ToArray());
            }
            if (pointsVertices.Count > 0)
            {
                this.createBuffers_Points(pointsVertices.ToArray());
            }
        }

        public override void GetBufferIds(ref List<int> bufferIds)
        {
            base.GetBufferIds(ref bufferIds);
            // Six ids are appended after the base ids, including ids of kinds that were never
            // created.
            bufferIds.AddRange(new[] { _triasVerticesBuffer.Id, _triasIndicesBuffer.Id, 
                _linesVerticesBuffer.Id, _linesIndicesBuffer.Id, _pointsVerticesBuffer.Id, 
                _triasNormalsBuffer.Id });
        }

        /// <summary>
        /// The base values are reset first; then each buffer keeps only its target and usage.
        /// </summary>
        protected override void ResetValues()
        {
            base.ResetValues();

            _triasVerticesBuffer = new BufferMetadata(_triasVerticesBuffer.Target, _triasVerticesBuffer.Usage);
            _triasIndicesBuffer = new BufferMetadata(_triasIndicesBuffer.Target, _triasIndicesBuffer.Usage);
            _triasNormalsBuffer = new BufferMetadata(_triasNormalsBuffer.Target, _triasNormalsBuffer.Usage);
            _linesVerticesBuffer = new BufferMetadata(_linesVerticesBuffer.Target, _linesVerticesBuffer.Usage);
            _linesIndicesBuffer = new BufferMetadata(_linesIndicesBuffer.Target, _linesIndicesBuffer.Usage);
            _pointsVerticesBuffer = new BufferMetadata(_pointsVerticesBuffer.Target, _pointsVerticesBuffer.Usage);
        }

        void createBuffers_Trias(Vector3[] triasVertices, int[] triasIndices, Vector3h[] triasNormals)
        {
            _triasVerticesBuffer = BOHelper.CreateBuffer(triasVertices, BufferUsageHint.StaticDraw);
            _triasIndicesBuffer = BOHelper.CreateBuffer(triasIndices, BufferUsageHint.StaticDraw);

            // Normals are optional. When they are null or empty, _triasNormalsBuffer keeps its
            // previous value.
            if (triasNormals != null && triasNormals.Length > 0)
            {
                _triasNormalsBuffer = BOHelper.CreateBuffer(triasNormals, BufferUsageHint.StaticDraw);
            }
        }
        void createBuffers_Lines(Vector3[] linesVertices, int[] linesIndices)
        {
            _linesVerticesBuffer = BOHelper.CreateBuffer(linesVertices, BufferUsageHint.StaticDraw);
            _linesIndicesBuffer = BOHelper.CreateBuffer(linesIndices, BufferUsageHint.StaticDraw);
        }
        void createBuffers_Points(Vector3[] pointsVertices)
        {
            _pointsVerticesBuffer = BOHelper.CreateBuffer(pointsVertices, BufferUsageHint.StaticDraw);
        }


        /// <summary>
        /// bindNormals lets a caller draw the triangles without a normal array even when normals
        /// exist.
        /// </summary>
        public void DrawTriangles(bool bindNormals)
        {
            if (_triasVerticesBuffer.IsValid && _triasIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _triasVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                if(bindNormals && _triasNormalsBuffer.IsValid)
                {
                    GL.BindBuffer(BufferTarget.ArrayBuffer, _triasNormalsBuffer.Id);
                    GL.NormalPointer(NormalPointerType.HalfFloat, 0, 0);
                    GL.EnableClientState(ArrayCap.NormalArray);
                }

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _triasIndicesBuffer.Id);
                // Length of the index buffer is the index count; indices are read as unsigned
                // 32-bit values starting at offset 0.
                GL.DrawElements(PrimitiveType.Triangles, _triasIndicesBuffer.Length,
                    DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);
                GL.DisableClientState(ArrayCap.NormalArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }
        public void DrawLines()
        {
            if (_linesVerticesBuffer.IsValid && _linesIndicesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _linesVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, _linesIndicesBuffer.Id);
                GL.DrawElements(PrimitiveType.Lines, _linesIndicesBuffer.Length,
                    DrawElementsType.UnsignedInt, IntPtr.Zero);
                GL.DisableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }
        public void DrawPoints()
        {
            if (_pointsVerticesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _pointsVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);
                // Length is passed as the vertex count, so each stored vertex becomes one point.
                GL.DrawArrays(PrimitiveType.Points, 0, _pointsVerticesBuffer.Length);
                GL.DisableClientState(ArrayCap.VertexArray);

                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }
    }
}
