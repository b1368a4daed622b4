/*
 * Holds the vertex array for point geometry and applies duplicate, translate, rotate and scale to
 * it through BOHelper.
 */
using System.Linq;
using CALMENO.GeometryLibrary;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    public class PointBOData : BOData
    {
        #region PUBLIC FIELDS
        public Vector3[] PointsVertices = null;
        #endregion

        #region CONSTRUCTORS
        public PointBOData() : base(BODataTypes.Point) { }

        public PointBOData(CcPoint3d point) : base(BODataTypes.Point)
        {
            // A single point yields a one-element vertex array.
            PointsVertices = new Vector3[] { point.ToVector3() };
        }

        public PointBOData(PointBOData boData) : base(boData)
        {
            // ToArray gives the copy its own array, so transforming the duplicate leaves the
            // source's vertices alone; a null array stays null.
            PointsVertices = (boData.PointsVertices != null) ? boData.PointsVertices.ToArray() : null;
        }
        #endregion

        #region BOData Implementation
        public override BOData Duplicate()
        {
            return new PointBOData(this);
        }

        /// <summary>
        /// Each transform skips a null PointsVertices and hands only that array to BOHelper; the
        /// base class is not called.
        /// </summary>
        public override void Translate(ref Vector3 transVector)
        {
            if (PointsVertices != null)
            {
                BOHelper.Translate(PointsVertices, ref transVector);
            }
        }

        /// <summary>
        /// Only verticesRotMatrix is applied to the point vertices.
        /// </summary>
        public override void Rotate(ref Matrix3 normalsRotMatrix, ref Matrix4 verticesRotMatrix)
        {
            if (PointsVertices != null)
            {
                BOHelper.RotateVertices(PointsVertices, ref verticesRotMatrix);
            }
        }

        public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (PointsVertices != null)
            {
                BOHelper.ScaleVertices(PointsVertices, scaleCenter, scaleFactor);
            }
        }
        #endregion
    }
}
