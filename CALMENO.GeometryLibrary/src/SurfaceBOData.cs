/*
 * Holds a surface as flat render buffers: a triangle mesh (vertices, indices, half-precision
 * normals) plus four separate line sets, each a vertex array with its own index array, and mesh
 * edge lines in LinesMeshIndices that have no vertex array of their own. Triangles reads the
 * triangle buffers as index triples, and Centroid averages the centers of those triangles.
 * Translate, Rotate and Scale change each non-null vertex array in place through BOHelper, and
 * they also change the normals where rotating or scaling needs it. The copy constructor and
 * Duplicate give an instance with fresh arrays, and Join merges another surface into this one, one
 * buffer set at a time.
 */
using System.Collections.Generic;
using System.Linq;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    public class SurfaceBOData : BOData
    {
        #region Properties
        /// <summary>
        /// Shared by TriasIndices and LinesMeshIndices; Join merges all three together so both
        /// index arrays keep pointing at the right vertices.
        /// </summary>
        public Vector3[] TriasVertices;
        public int[] TriasIndices;
        /// <summary>
        /// Half-precision normals; Join merges them by array alone, with no index array.
        /// </summary>
        public Vector3h[] TriasNormals;

        /// <summary>
        /// Has no vertex array of its own; Join offsets it together with TriasIndices against the
        /// merged TriasVertices.
        /// </summary>
        public int[] LinesMeshIndices;
        /// <summary>
        /// Each Lines*Vertices array goes with the Lines*Indices array below it. When this side has
        /// no vertices of a set, Join calls ToArray on the other side's indices too, so that index
        /// array must be non-null whenever its vertices are.
        /// </summary>
        public Vector3[] LinesContourVertices;
        public int[] LinesContourIndices;
        public Vector3[] LinesSurfaceVertices;
        public int[] LinesSurfaceIndices;
        public Vector3[] LinesSelectionVertices;
        public int[] LinesSelectionIndices;
        public Vector3[] LinesControlVertices;
        public int[] LinesControlIndices;

        public IEnumerable<CcTriangle> Triangles
        {
            get
            {
                // The bound Length - 2 keeps i + 2 in range and drops a trailing partial triple:
                // with 7 indices, i takes 0 and 3, and i = 6 fails 6 < 5. The iterator is lazy, so
                // a null TriasIndices throws only once enumeration starts.
                for (int i = 0; i < (TriasIndices.Length - 2); i += 3)
                {
                    var i1 = TriasIndices[i];
                    var i2 = TriasIndices[i + 1];
                    var i3 = TriasIndices[i + 2];
                    var pt1 = new CcPoint3d(TriasVertices[i1]);
                    var pt2 = new CcPoint3d(TriasVertices[i2]);
                    var pt3 = new CcPoint3d(TriasVertices[i3]);
                    // The source indices go along with the points so callers can map a triangle
                    // back to its entries in the buffers.
                    yield return new CcTriangle(pt1, pt2, pt3, i1, i2, i3);
                }
            }
        }

        public CcPoint3d Centroid
        {
            get
            {
                // Each triangle counts equally, whatever its area: centers (0,0,0) from a tiny
                // triangle and (2,0,0) from a huge one give (1,0,0). With no triangles, cnt stays
                // 0 and the result is whatever CcPoint3d division by zero yields.
                var center = CcPoint3d.Zero;
                var cnt = 0;
                foreach (var triangle in Triangles)
                {
                    center += triangle.Center;
                    cnt++;
                }
                center /= (double)cnt;                
                return center;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Passes the Surface type to the base class and leaves every array null until the caller
        /// fills it.
        /// </summary>
        public SurfaceBOData() : base(BODataTypes.Surface) { }

        /// <summary>
        /// Each array is copied with ToArray, and a null array stays null. Vector3 and Vector3h are
        /// structs, so changing the copy leaves the source unchanged.
        /// </summary>
        public SurfaceBOData(SurfaceBOData boData) : base(boData)
        {
            TriasVertices = boData.TriasVertices != null ? boData.TriasVertices.ToArray() : null;
            TriasIndices = boData.TriasIndices != null ? boData.TriasIndices.ToArray() : null;
            TriasNormals = boData.TriasNormals != null ? boData.TriasNormals.ToArray() : null;
            LinesMeshIndices = boData.LinesMeshIndices != null ? boData.LinesMeshIndices.ToArray() : null;
            LinesContourVertices = boData.LinesContourVertices != null ? boData.LinesContourVertices.ToArray() : null;
            LinesContourIndices = boData.LinesContourIndices != null ? boData.LinesContourIndices.ToArray() : null;
            LinesSurfaceVertices = boData.LinesSurfaceVertices != null ? boData.LinesSurfaceVertices.ToArray() : null;
            LinesSurfaceIndices = boData.LinesSurfaceIndices != null ? boData.LinesSurfaceIndices.ToArray() : null;
            LinesSelectionVertices = boData.LinesSelectionVertices != null ? boData.LinesSelectionVertices.ToArray() : null;
            LinesSelectionIndices = boData.LinesSelectionIndices != null ? boData.LinesSelectionIndices.ToArray() : null;
            LinesControlVertices = boData.LinesControlVertices != null ? boData.LinesControlVertices.ToArray() : null;
            LinesControlIndices = boData.LinesControlIndices != null ? boData.LinesControlIndices.ToArray() : null;
        }
        #endregion

        #region MainHelpers
        /// <summary>
        /// Moves only vertex arrays; normals are left alone because translation does not change
        /// direction, and any null array is skipped.
        /// </summary>
        public override void Translate(ref Vector3 transVector)
        {
            if (TriasVertices != null) BOHelper.Translate(TriasVertices, ref transVector);
            if (LinesContourVertices != null) BOHelper.Translate(LinesContourVertices, ref transVector);
            if (LinesSurfaceVertices != null) BOHelper.Translate(LinesSurfaceVertices, ref transVector);
            if (LinesSelectionVertices != null) BOHelper.Translate(LinesSelectionVertices, ref transVector);
            if (LinesControlVertices != null) BOHelper.Translate(LinesControlVertices, ref transVector);
        }

        /// <summary>
        /// Normals take the 3x3 matrix and vertices the 4x4 one; the caller must pass two matrices
        /// that describe the same rotation.
        /// </summary>
        public override void Rotate(ref Matrix3 normalsRotMatrix, ref Matrix4 verticesRotMatrix)
        {
            if (TriasNormals != null) BOHelper.RotateNormals(TriasNormals, ref normalsRotMatrix);
            if (TriasVertices != null) BOHelper.RotateVertices(TriasVertices, ref verticesRotMatrix);
            if (LinesContourVertices != null) BOHelper.RotateVertices(LinesContourVertices, ref verticesRotMatrix);
            if (LinesSurfaceVertices != null) BOHelper.RotateVertices(LinesSurfaceVertices, ref verticesRotMatrix);
            if (LinesSelectionVertices != null) BOHelper.RotateVertices(LinesSelectionVertices, ref verticesRotMatrix);
            if (LinesControlVertices != null) BOHelper.RotateVertices(LinesControlVertices, ref verticesRotMatrix);
        }

        /// <summary>
        /// Normals receive only the factor and not the center, since a direction does not depend on
        /// a point; vertices are scaled about scaleCenter.
        /// </summary>
        public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (TriasNormals != null) BOHelper.ScaleNormals(TriasNormals, scaleFactor);
            if (TriasVertices != null) BOHelper.ScaleVertices(TriasVertices, scaleCenter, scaleFactor);
            if (LinesContourVertices != null) BOHelper.ScaleVertices(LinesContourVertices, scaleCenter, scaleFactor);
            if (LinesSurfaceVertices != null) BOHelper.ScaleVertices(LinesSurfaceVertices, scaleCenter, scaleFactor);
            if (LinesSelectionVertices != null) BOHelper.ScaleVertices(LinesSelectionVertices, scaleCenter, scaleFactor);
            if (LinesControlVertices != null) BOHelper.ScaleVertices(LinesControlVertices, scaleCenter, scaleFactor);
        }

        /// <summary>
        /// Appends boData's buffers to this one, one set at a time. If this side has no data for a
        /// set, it takes a copy of boData's arrays. Otherwise BOHelper merges the two vertex arrays
        /// and index arrays into lists, and those lists replace the current arrays. A set that
        /// boData lacks is left as it is.
        /// </summary>
        public void Join(SurfaceBOData boData)
        {
            if (boData.TriasVertices != null)
            {
                if (TriasVertices == null)
                {
                    TriasVertices = boData.TriasVertices.ToArray();
                    TriasIndices = boData.TriasIndices.ToArray();
                    // Mesh lines are taken only together with the triangles they index.
                    if (boData.LinesMeshIndices != null) LinesMeshIndices = boData.LinesMeshIndices.ToArray();
                }
                else
                {
                    List<Vector3> outputVertices;
                    List<int> outputIndices;
                    // The dual-index join offsets triangle indices and mesh-line indices against
                    // the same merged vertex list, so mesh lines still hit the right triangle
                    // vertices after the merge.
                    if (boData.LinesMeshIndices != null)
                    {
                        List<int> outputLineIndices;
                        BOHelper.JoinVerticesAndDualIndicesArrays(
                            new Vector3[][] { TriasVertices, boData.TriasVertices }, new int[][] { TriasIndices, boData.TriasIndices }, new int[][] { LinesMeshIndices, boData.LinesMeshIndices }
                            , out outputVertices, out outputIndices, out outputLineIndices);
                        LinesMeshIndices = outputLineIndices.ToArray();
                    }
                    else BOHelper.JoinVerticesAndIndicesArrays(new Vector3[][] { TriasVertices, boData.TriasVertices }, new int[][] { TriasIndices, boData.TriasIndices }, out outputVertices, out outputIndices);
                    TriasVertices = outputVertices.ToArray();
                    TriasIndices = outputIndices.ToArray();
                }

                // Normals are merged only inside the triangle branch, that is, only when boData
                // has triangle vertices.
                if (boData.TriasNormals != null)
                {
                    if (TriasNormals == null)
                        TriasNormals = boData.TriasNormals.ToArray();
                    else
                    {
                        List<Vector3h> outputNormals;
                        BOHelper.JoinNormalsArray(new Vector3h[][] { TriasNormals, boData.TriasNormals }, out outputNormals);
                        TriasNormals = outputNormals.ToArray();
                    }
                }
            }

            // Contour, surface, selection and control lines each repeat the same pattern
            // independently, using the plain vertex-and-index join.
            if (boData.LinesContourVertices != null)
            {
                if (LinesContourVertices == null)
                {
                    LinesContourVertices = boData.LinesContourVertices.ToArray();
                    LinesContourIndices = boData.LinesContourIndices.ToArray();
                }
                else
                {
                    List<Vector3> outputVertices;
                    List<int> outputIndices;
                    BOHelper.JoinVerticesAndIndicesArrays(
                            new Vector3[][] { LinesContourVertices, boData.LinesContourVertices }, new int[][] { LinesContourIndices, boData.LinesContourIndices }, out outputVertices, out outputIndices);
                    LinesContourVertices = outputVertices.ToArray();
                    LinesContourIndices = outputIndices.ToArray();
                }
            }

            if (boData.LinesSurfaceVertices != null)
            {
                if (LinesSurfaceVertices == null)
                {
                    LinesSurfaceVertices = boData.LinesSurfaceVertices.ToArray();
                    LinesSurfaceIndices = boData.LinesSurfaceIndices.ToArray();
                }
                else
                {
                    List<Vector3> outputVertices;
                    List<int> outputIndices;
                    BOHelper.JoinVerticesAndIndicesArrays(
                            new Vector3[][] { LinesSurfaceVertices, boData.LinesSurfaceVertices }, new int[][] { LinesSurfaceIndices, boData.LinesSurfaceIndices }, out outputVertices, out outputIndices);
                    LinesSurfaceVertices = outputVertices.ToArray();
                    LinesSurfaceIndices = outputIndices.ToArray();
                }
            }

            if (boData.LinesSelectionVertices != null)
            {
                if (LinesSelectionVertices == null)
                {
                    LinesSelectionVertices = boData.LinesSelectionVertices.ToArray();
                    LinesSelectionIndices = boData.LinesSelectionIndices.ToArray();
                }
                else
                {
                    List<Vector3> outputVertices;
                    List<int> outputIndices;
                    BOHelper.JoinVerticesAndIndicesArrays(
                            new Vector3[][] { LinesSelectionVertices, boData.LinesSelectionVertices }, new int[][] { LinesSelectionIndices, boData.LinesSelectionIndices }, out outputVertices, out outputIndices);
                    LinesSelectionVertices = outputVertices.ToArray();
                    LinesSelectionIndices = outputIndices.ToArray();
                }
            }

            if (boData.LinesControlVertices != null)
            {
                if (LinesControlVertices == null)
                {
                    LinesControlVertices = boData.LinesControlVertices.ToArray();
                    LinesControlIndices = boData.LinesControlIndices.ToArray();
                }
                else
                {
                    List<Vector3> outputVertices;
                    List<int> outputIndices;
                    BOHelper.JoinVerticesAndIndicesArrays(
                            new Vector3[][] { LinesControlVertices, boData.LinesControlVertices }, new int[][] { LinesControlIndices, boData.LinesControlIndices }, out outputVertices, out outputIndices);
                    LinesControlVertices = outputVertices.ToArray();
                    LinesControlIndices = outputIndices.ToArray();
                }
            }
        }

        /// <summary>
        /// Returns a copy built by the copy constructor, so it shares no arrays with this instance,
        /// typed as the base BOData.
        /// </summary>
        public override BOData Duplicate()
        {
            return new SurfaceBOData(this);
        }
        #endregion
    }
}
