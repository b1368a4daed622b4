/*
 * Holds a curve's geometry in CPU memory: line vertices with index pairs, control-polygon vertices
 * with index pairs, and interpolation points. The copy constructor gives every non-null array its
 * own copy, so transforming the result of Duplicate leaves the source untouched. Translate, Rotate
 * and Scale pass each non-null vertex array to BOHelper. Index arrays are not touched, because
 * they only refer to positions in the vertex arrays.
 */
using System.Collections.Generic;
using System.Linq;
using OpenTK;


namespace CALMENO.GeometryLibrary
{
    public class CurveBOData: BOData
    {
        public Vector3[] LinesVertices;
        public int[] LinesIndices;
        public Vector3[] LinesControlVertices;
        public int[] LinesControlIndices;
        public Vector3[] PointsInterpolationVertices;


        public CurveBOData(): base (BODataTypes.Curve) { }
        /// <summary>
        /// ToArray makes a new array, so the copy shares no array with boData; a null array stays
        /// null rather than becoming empty.
        /// </summary>
        public CurveBOData(CurveBOData boData): base (boData)
        {
            LinesVertices = boData.LinesVertices != null ? boData.LinesVertices.ToArray() : null;
            LinesIndices = boData.LinesIndices != null ? boData.LinesIndices.ToArray() : null;
            LinesControlVertices = boData.LinesControlVertices != null ? boData.LinesControlVertices.ToArray() : null;
            LinesControlIndices = boData.LinesControlIndices != null ? boData.LinesControlIndices.ToArray() : null;
            PointsInterpolationVertices = boData.PointsInterpolationVertices != null ? boData.PointsInterpolationVertices.ToArray() : null;
        }


        /// <summary>
        /// Reads LinesIndices two at a time, and each pair names a segment's endpoints in
        /// LinesVertices. With 5 indices the loop runs for i=0 and i=2 (pairs 0,1 and 2,3), so a
        /// trailing odd index is ignored. Enumeration throws when LinesIndices is null, whereas the
        /// transform methods check for null.
        /// </summary>
        public IEnumerable<CcLineSegment> Segments
        {
            get
            {
                for (int i = 0 ; i < LinesIndices.Length - 1 ; i += 2)
                {
                    var i0 = LinesIndices[i];
                    var i1 = LinesIndices[i + 1];
                    var a = new CcPoint3d(LinesVertices[i0]);
                    var b = new CcPoint3d(LinesVertices[i1]);

                    yield return new CcLineSegment(a, b);
                }
            }
        }
        public override BOData Duplicate() => new CurveBOData(this);
        /// <summary>
        /// The translation is applied to every vertex array that is present, so the curve, its
        /// control polygon and its interpolation points stay aligned.
        /// </summary>
        public override void Translate(ref OpenTK.Vector3 transVector)
        {
            if (LinesVertices != null)
            { BOHelper.Translate(this.LinesVertices, ref transVector); }
            if (LinesControlVertices != null)
            { BOHelper.Translate(this.LinesControlVertices, ref transVector); }
            if (PointsInterpolationVertices != null)
            { BOHelper.Translate(this.PointsInterpolationVertices, ref transVector); }
        }
        public override void Rotate(ref OpenTK.Matrix3 normalsRotMatrix, ref OpenTK.Matrix4 verticesRotMatrix)
        {
            if (LinesVertices != null)
            { BOHelper.RotateVertices(this.LinesVertices, ref verticesRotMatrix); }
            if (LinesControlVertices != null)
            { BOHelper.RotateVertices(LinesControlVertices, ref verticesRotMatrix); }
            if (PointsInterpolationVertices != null)
            { BOHelper.RotateVertices(PointsInterpolationVertices, ref verticesRotMatrix); }
        }
        /// <summary>
        /// Each array is scaled about the same center with the same per-axis factor, which keeps
        /// the control polygon matched to the curve.
        /// </summary>
        public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (LinesVertices != null)
            { BOHelper.ScaleVertices(LinesVertices, scaleCenter, scaleFactor); }
            if (LinesControlVertices != null)
            { BOHelper.ScaleVertices(LinesControlVertices, scaleCenter, scaleFactor); }
            if (PointsInterpolationVertices != null)
            { BOHelper.ScaleVertices(PointsInterpolationVertices, scaleCenter, scaleFactor); }
        }
    }
}
