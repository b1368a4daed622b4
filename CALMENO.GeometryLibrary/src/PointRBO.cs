/*
 * Builds a single static vertex buffer of points from PointBOData, either one item or a merged
 * sequence, and draws it with GL_POINTS; bounding-box drawing and buffer deletion come from RBO.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using OpenTK.Graphics.OpenGL;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    public class PointRBO: RBO
    {
        #region PRIVATE FIELDS
        private BufferMetadata _pointsVerticesBuffer;
        #endregion

        #region CONSTRUCTORS
        public PointRBO() : base(BOTypes.Point)
        {
        }

        public PointRBO(PointBOData data) : this()
        {
            CreateBuffersFromBOData(data);
        }

        /// <summary>
        /// Shares the source's buffer ids, so clearing either copy deletes the buffer both use.
        /// </summary>
        public PointRBO(PointRBO rbo) : base(rbo)
        {
            _pointsVerticesBuffer = rbo._pointsVerticesBuffer;
        }
        #endregion

        #region PUBLIC METHODS
        /// <summary>
        /// Draws every stored vertex as one point, passing Length as the vertex count, then unbinds
        /// the array buffer.
        /// </summary>
        public void DrawPoints()
        {
            if (_pointsVerticesBuffer.IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _pointsVerticesBuffer.Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.DrawArrays(PrimitiveType.Points, 0, _pointsVerticesBuffer.Length);

                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }

        /// <summary>
        /// The buffer is built only from a non-null vertex array; otherwise the previous metadata
        /// stays. Neither this overload nor the one below calls the base bounding-box builders.
        /// </summary>
        public void CreateBuffersFromBOData(PointBOData pointBOData)
        {
            if(pointBOData.PointsVertices != null)
            {
                createBuffers_Points(pointBOData.PointsVertices);
            }
        }

        public void CreateBuffersFromBOData(IEnumerable<PointBOData> pointBOData)
        {
            // The vertices of every item are joined into one list, and an empty result leaves the
            // buffer unchanged.
            BOHelper.JoinVerticesArray(pointBOData.Select(p => p.PointsVertices), out List<Vector3> pointsVertices);

            if(pointsVertices.Count > 0)
            {
                createBuffers_Points(pointsVertices.ToArray());
            }
        }

        /// <summary>
        /// Adds the point buffer id after the two bounding-box ids, so RBO.DeleteBuffers frees all
        /// three.
        /// </summary>
        public override void GetBufferIds(ref List<int> bufferIds)
        {
            base.GetBufferIds(ref bufferIds);

            bufferIds.AddRange(new int[]
            {
                _pointsVerticesBuffer.Id
            });
        }
        #endregion

        #region PROTECTED METHODS
        protected override void ResetValues()
        {
            base.ResetValues();

            // Keeps only Target and Usage; Clear runs this after the ids have been deleted.
            _pointsVerticesBuffer = new BufferMetadata(_pointsVerticesBuffer.Target, _pointsVerticesBuffer.Usage);
        }
        #endregion

        #region PRIVATE METHODS
        private void createBuffers_Points(Vector3[] pointsVertices)
        {
            _pointsVerticesBuffer = BOHelper.CreateBuffer(pointsVertices, BufferUsageHint.StaticDraw);
        }
        #endregion
    }
}
