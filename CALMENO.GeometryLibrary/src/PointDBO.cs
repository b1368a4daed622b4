/*
 * Holds point vertices in two GL buffers used as a double buffer. Each update flips the inherited
 * _drawCycle flag, clears the slot that is now idle and writes the new data into the slot that is
 * now current, and DrawPoints draws from that current slot. Both slots use DynamicDraw and are
 * keyed in a dictionary by the flag's value. Null or empty input clears both buffers instead of
 * updating them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace CALMENO.GeometryLibrary
{
    public class PointDBO: DBO
    {
        #region PRIVATE FIELDS
        /// <summary>
        /// Two entries keyed true and false; _drawCycle names the slot that gets drawn.
        /// </summary>
        private Dictionary<bool, BufferMetadata> _pointsVerticesBuffer;
        #endregion

        #region CONSTRUCTORS
        public PointDBO() : base(BOTypes.Point)
        {
            _pointsVerticesBuffer = new Dictionary<bool, BufferMetadata>();
            _pointsVerticesBuffer[true] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.DynamicDraw);
            _pointsVerticesBuffer[false] = new BufferMetadata(BufferTarget.ArrayBuffer, BufferUsageHint.DynamicDraw);
        }

        public PointDBO(PointBOData data) : this()
        {
            UpdateBuffers(data);
        }
        #endregion

        #region PUBLIC METHODS
        public void UpdateBuffers(PointBOData pointData)
        {
            if (pointData == null)
            {
                Clear();
                return;
            }

            // The flag is flipped before writing so that updateBuffers_Points targets the other
            // slot. Starting from false, the first update fills [true] and clears [false], and the
            // second fills [false] and clears [true].
            _drawCycle = !_drawCycle;

            updateBuffers_Points(pointData.PointsVertices);
        }

        public void UpdateBuffers(IEnumerable<PointBOData> pointData)
        {
            // A null or empty sequence clears both slots and leaves _drawCycle unchanged.
            if (pointData == null || pointData.Count() == 0)
            {
                Clear();
                return;
            }

            _drawCycle = !_drawCycle;

            // The vertex arrays of all items are joined into one list and uploaded as a single
            // buffer.
            BOHelper.JoinVerticesArray(pointData.Select(p => p.PointsVertices), out List<Vector3> pointsVertices);
            updateBuffers_Points(pointsVertices.ToArray());
        }

        public void DrawPoints()
        {
            if (_pointsVerticesBuffer[_drawCycle].IsValid)
            {
                GL.BindBuffer(BufferTarget.ArrayBuffer, _pointsVerticesBuffer[_drawCycle].Id);
                GL.VertexPointer(3, VertexPointerType.Float, 0, 0);
                GL.EnableClientState(ArrayCap.VertexArray);

                GL.DrawArrays(PrimitiveType.Points, 0, _pointsVerticesBuffer[_drawCycle].Length);

                GL.DisableClientState(ArrayCap.VertexArray);
                GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            }
        }
        #endregion

        #region PROTECTED METHODS
        protected override void ResetValues()
        {
            _pointsVerticesBuffer[true] = new BufferMetadata(_pointsVerticesBuffer[true].Target, _pointsVerticesBuffer[true].Usage);
            _pointsVerticesBuffer[false] = new BufferMetadata(_pointsVerticesBuffer[false].Target, _pointsVerticesBuffer[false].Usage);
        }

        /// <summary>
        /// Deletes the ids of both slots in one call, whether or not a slot holds data.
        /// </summary>
        protected override void DeleteBuffers()
        {
            int[] bufferIds = new int[]
            {
                _pointsVerticesBuffer[true].Id,
                _pointsVerticesBuffer[false].Id
            };

            GL.DeleteBuffers(bufferIds.Length, bufferIds);
        }
        #endregion

        #region PRIVATE METHODS
        /// <summary>
        /// Clears the idle slot first, then sets or creates data in the current slot. BOHelper
        /// returns the updated metadata, which is stored back in the dictionary.
        /// </summary>
        private void updateBuffers_Points(Vector3[] pointsVertices)
        {
            _pointsVerticesBuffer[!_drawCycle] = BOHelper.ClearBuffer(_pointsVerticesBuffer[!_drawCycle]);
            _pointsVerticesBuffer[_drawCycle] = BOHelper.SetOrCreateBufferData(_pointsVerticesBuffer[_drawCycle], pointsVertices);
        }
        #endregion
    }
}
