/*
 * Holds highlight geometry as plain arrays (triangles with optional normals, lines and points) and
 * lets several such sets be merged or moved together. The copy constructor and Duplicate give a
 * new object with its own arrays. Join appends another set's geometry. Rotate, Scale and Translate
 * change the arrays in place and skip any array that is null.
 */
using System.Linq;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    public class HighlightBOData : BOData
    {
        #region Mandatory parameters

        /// <summary>
        /// Triangle vertices and indices are handled as a pair: Join copies or merges both
        /// together.
        /// </summary>
        public Vector3[] TriasVertices;
        public int[] TriasIndices;

        #endregion

        #region Optional parameters

        /// <summary>
        /// Normals have no indices of their own; Join merges them only alongside triangle vertices.
        /// </summary>
        public Vector3h[] TriasNormals;
        public Vector3[] LinesVertices;
        public int[] LinesIndices;
        public Vector3[] PointsVertices;

        #endregion

        #region Constructors

        public HighlightBOData() : base(BODataTypes.Highlight) { }
        /// <summary>
        /// Copies each array with ToArray so the new object does not share arrays with the source;
        /// null arrays stay null.
        /// </summary>
        public HighlightBOData(HighlightBOData boData) : base(boData)
        {
            TriasVertices = boData.TriasVertices != null ? boData.TriasVertices.ToArray() : null;
            TriasIndices = boData.TriasIndices != null ? boData.TriasIndices.ToArray() : null;
            TriasNormals = boData.TriasNormals != null ? boData.TriasNormals.ToArray() : null;
            LinesVertices = boData.LinesVertices != null ? boData.LinesVertices.ToArray() : null;
            LinesIndices = boData.LinesIndices != null ? boData.LinesIndices.ToArray() : null;
            PointsVertices = boData.PointsVertices != null ? boData.PointsVertices.ToArray() : null;
        }

        /// <summary>
        /// Appends boData's parts to this object. Where this object has no array yet, boData's
        /// array is copied; otherwise BOHelper merges both, and the result replaces the field.
        /// boData itself is not modified. Normals are merged only when boData has triangle
        /// vertices.
        /// </summary>
        public void Join(HighlightBOData boData)
        {
            if (boData.TriasVertices != null)
            {
                if (TriasVertices == null)
                {
                    TriasVertices = boData.TriasVertices.ToArray();
                    TriasIndices = boData.TriasIndices.ToArray();
                }
                else
                {
                    BOHelper.JoinVerticesAndIndicesArrays(
                       new[] { TriasVertices, boData.TriasVertices },
                       new[] { TriasIndices, boData.TriasIndices },
                       out var joinedVertices,
                       out var joinedIndices);

                    TriasVertices = joinedVertices.ToArray();
                    TriasIndices = joinedIndices.ToArray();
                }

                if (boData.TriasNormals != null)
                {
                    if (TriasNormals == null)
                        TriasNormals = boData.TriasNormals.ToArray();
                    else
                    {
                        BOHelper.JoinNormalsArray(
                            new[] { TriasNormals, boData.TriasNormals },
                            out var joinedNormals);

                        TriasNormals = joinedNormals.ToArray();
                    }
                }
            }

            if (boData.LinesVertices != null)
            {
                if (LinesVertices == null)
                {
                    LinesVertices = boData.LinesVertices.ToArray();
                    LinesIndices = boData.LinesIndices.ToArray();
                }
                else
                {
                    BOHelper.JoinVerticesAndIndicesArrays(
                        new[] { LinesVertices, boData.LinesVertices },
                        new[] { LinesIndices, boData.LinesIndices },
                        out var joinedVertices,
                        out var joinedIndices);

                    LinesVertices = joinedVertices.ToArray();
                    LinesIndices = joinedIndices.ToArray();
                }
            }

            // Points are a plain vertex list with no indices, so only the vertices are joined.
            if (boData.PointsVertices != null)
            {
                if (PointsVertices == null)
                    PointsVertices = boData.PointsVertices.ToArray();
                else
                {
                    BOHelper.JoinVerticesArray(new[] { PointsVertices, boData.PointsVertices },
                        out var joinedVertices);

                    PointsVertices = joinedVertices.ToArray();
                }
            }
        }

        #endregion

        public override BOData Duplicate()
        {
            return new HighlightBOData(this);
        }

        #region Transformations

        /// <summary>
        /// Vertices use the 4×4 matrix and normals use the 3×3 one; lines and points carry no
        /// normals.
        /// </summary>
        public override void Rotate(ref Matrix3 normalsRotMatrix, ref Matrix4 verticesRotMatrix)
        {
            if (TriasVertices != null)
            {
                BOHelper.RotateVertices(TriasVertices, ref verticesRotMatrix);
            }

            if (TriasNormals != null)
            {
                BOHelper.RotateNormals(TriasNormals, ref normalsRotMatrix);
            }

            if (LinesVertices != null)
            {
                BOHelper.RotateVertices(LinesVertices, ref verticesRotMatrix);
            }

            if (PointsVertices != null)
            {
                BOHelper.RotateVertices(PointsVertices, ref verticesRotMatrix);
            }
        }

        /// <summary>
        /// Vertices scale about scaleCenter; normals get only the factor, with no centre.
        /// </summary>
        public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (TriasVertices != null)
            {
                BOHelper.ScaleVertices(TriasVertices,scaleCenter, scaleFactor);
            }

            if (TriasNormals != null)
            {
                BOHelper.ScaleNormals(TriasNormals, scaleFactor);
            }

            if (LinesVertices != null)
            {
                BOHelper.ScaleVertices(LinesVertices, scaleCenter, scaleFactor);
            }

            if (PointsVertices != null)
            {
                BOHelper.ScaleVertices(PointsVertices, scaleCenter, scaleFactor);
            }
        }

        /// <summary>
        /// Normals are left alone, since moving geometry does not change its directions.
        /// </summary>
        public override void Translate(ref Vector3 transVector)
        {
            if (TriasVertices != null)
            {
                BOHelper.Translate(TriasVertices, ref transVector);
            }

            if (LinesVertices != null)
            {
                BOHelper.Translate(LinesVertices, ref transVector);
            }

            if (PointsVertices != null)
            {
                BOHelper.Translate(PointsVertices, ref transVector);
            }
        }

        #endregion

    }
}
