using System;
using System.Linq;
using System.Collections.Generic;

using OpenTK;
using Rh = Rhino.Geometry;

#pragma warning disable CS1591

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// CcMeshHelper
    /// </summary>
    public static class CcMeshHelper
    {
        /// <summary>
        /// joins normals arrays in one enumerable
        /// </summary>
        /// <param name="normalsArrays"></param>
        /// <param name="outNormals"></param>
        public static void JoinNormalsArray(IEnumerable<CcVector3d>[] normalsArrays, out List<CcVector3d> outNormals)
        {
            // Null entries are skipped both when sizing the list and when copying, so a null array
            // adds no normals and raises no error.
            int countOfNormals = normalsArrays.Where(a => a != null).Sum(a => a.Count());
            outNormals = new List<CcVector3d>(countOfNormals);
            int arrayCount = normalsArrays.Count();
            // ElementAt on an array indexes directly, so this loop keeps the input order; the
            // output holds the normals of the first array, then the second, and so on.
            for (int i = 0; i < arrayCount; i++)
            {
                if (normalsArrays.ElementAt(i) != null)
                {
                    outNormals.AddRange(normalsArrays.ElementAt(i));
                }
            }
        }

        /// <summary>
        /// rotates the vertices of the mesh with the rot matrix
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="rotMatrix"></param>
        /// <remarks>
        /// having perspective the w component of an affine matrix 3x4.
        /// For matrices you use w is set to 1 (A 3x3 matrix do not have a problem since w is ignored), 
        /// so for the matrix multiplication A * v
        /// (matrix times the vertice) you get w = rof4 * x + rof8 * y + rof12 = rof16,
        /// since rof4 = rof8 = 0, and rof16 = 1 with rof12 = ot (== translation) it depends of the underlying system, see extra method CalculateLocalTransformationOn3d
        /// http://www.diva-portal.se/smash/get/diva2:1255363/FULLTEXT01.pdf
        /// </remarks>
        public static void RotateVertices(this CcPointList vertices, ref Matrix4 rotMatrix)
        {
            var vertList = vertices.Count;

            for (int i = 0; i < vertList; i++)
            {
                var point = vertices[i];

                // Row-vector convention: the point is treated as (x, y, z, 1), and the fourth
                // column gives the homogeneous w. For an affine matrix M14 = M24 = M34 = 0 and M44
                // = 1, so w is 1 and the divide changes nothing.
                var w = (rotMatrix.M14 * point.X) + (rotMatrix.M24 * point.Y) + (rotMatrix.M34 * point.Z) + (rotMatrix.M44);

                // A zero w is kept as 0, so the point collapses to the origin instead of producing
                // infinities.
                if (w != 0)
                {
                    w = 1.0 / w;
                }

                // The fourth row (M41..M43) is the translation, added after the 3x3 part and then
                // scaled by 1/w. Example: with an identity 3x3, translation (5,0,0) and w = 1, the
                // point (1,2,3) becomes (6,2,3).
                var x = (w * ((rotMatrix.M11 * point.X) + (rotMatrix.M21 * point.Y) + (rotMatrix.M31 * point.Z) + (rotMatrix.M41)));
                var y = (w * ((rotMatrix.M12 * point.X) + (rotMatrix.M22 * point.Y) + (rotMatrix.M32 * point.Z) + (rotMatrix.M42)));
                var z = (w * ((rotMatrix.M13 * point.X) + (rotMatrix.M23 * point.Y) + (rotMatrix.M33 * point.Z) + (rotMatrix.M43)));

                vertices[i] = new CcPoint3d(x, y, z);
            }
        }

        /// <summary>
        /// scales the vertices with non uniform scaling
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="scaleCenter"></param>
        /// <param name="scaleFactor"></param>
        public static void ScaleVertices(this CcPointList vertices, CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            //newVec = org + scaleFac*(old - org) = org + scaleFac * old - scaleFac * org =(org - scaleFac * org) + scaleFac * old.
            //org.x - scaleFac.x * org.x = vec.x vec = (1-scaleFac.x)*org.x
            //newVec = (1-scaleFac.x)*org.x + old.
            var vertList = vertices.Count;

            for (int i = 0; i < vertList; i++)
            {
                var point = vertices[i];
                // Same as center + factor * (old - center). Example: center 0, factor 2, old X = 3
                // gives 3 + (2-1)*3 = 6. Reading vertices[i] again gives the value before any axis
                // was changed, because point is a copy.
                point.X += (scaleFactor.X - 1) * (vertices[i].X - scaleCenter.X);
                point.Y += (scaleFactor.Y - 1) * (vertices[i].Y - scaleCenter.Y);
                point.Z += (scaleFactor.Z - 1) * (vertices[i].Z - scaleCenter.Z);

                // The point is written back because the indexer returns a copy; changing point
                // alone would leave the list as it was.
                vertices[i] = point;
            }
        }

        /// <summary>
        /// transforms the vertices
        /// </summary>
        /// <param name="vertices"></param>
        /// <param name="tMatrix"></param>
        public static void TransformVertices(this CcPointList vertices, ref CcTMatrix tMatrix)
        {
            var vertList = vertices.Count;

            for (int i = 0; i < vertList; i++)
            {
                var point = vertices[i];
                // Column three of CcTMatrix gives w, and row three gives the translation, the same
                // layout RotateVertices reads from Matrix4. This works on the same row-vector
                // convention.
                var w = (tMatrix.M03 * point.X) + (tMatrix.M13 * point.Y) + (tMatrix.M23 * point.Z) + (tMatrix.M33);

                // As in RotateVertices, a zero w is not inverted and maps the point to the origin.
                if (w != 0)
                {
                    w = 1.0 / w;
                }

                var x = (w * ((tMatrix.M00 * point.X) + (tMatrix.M10 * point.Y) + (tMatrix.M20 * point.Z) + (tMatrix.M30)));
                var y = (w * ((tMatrix.M01 * point.X) + (tMatrix.M11 * point.Y) + (tMatrix.M21 * point.Z) + (tMatrix.M31)));
                var z = (w * ((tMatrix.M02 * point.X) + (tMatrix.M12 * point.Y) + (tMatrix.M22 * point.Z) + (tMatrix.M32)));

                vertices[i] = new CcPoint3d(x, y, z);
            }
        }

        /// <summary>
        /// rotates the vertices of the mesh with the rot matrix
        /// </summary>
        /// <param name="normals"></param>
        /// <param name="rotMatrix"></param>
        public static void RotateNormals(this List<CcVector3d> normals, ref Matrix3 rotMatrix)
        {
            var vertList = normals.Count;

            for (int i = 0; i < vertList; i++)
            {
                var n = normals[i];

                // Only the 3x3 part is used, so normals are rotated but never translated. The
                // result is not normalized again, so a matrix with scale changes their length.
                var x = (rotMatrix.M11 * n.X) + (rotMatrix.M21 * n.Y) + (rotMatrix.M31 * n.Z);
                var y = (rotMatrix.M12 * n.X) + (rotMatrix.M22 * n.Y) + (rotMatrix.M32 * n.Z);
                var z = (rotMatrix.M13 * n.X) + (rotMatrix.M23 * n.Y) + (rotMatrix.M33 * n.Z);

                normals[i] = new CcVector3d(x, y, z);
            }
        }

        /// <summary>
        /// scales the vertices with non uniform scaling
        /// </summary>
        /// <param name="normals"></param>
        /// <param name="scaleFactor"></param>
        /// <remarks>no uniforme scale</remarks>
        public static void ScaleNormals(this List<CcVector3d> normals, CcVector3d scaleFactor)
        {
            // Normals under a non-uniform scale use the inverse transpose. A diagonal matrix is
            // its own transpose, so the inverse alone is enough. Example: scale (2,1,1) turns
            // normal (1,0,0) into (0.5,0,0), which is not of unit length.
            Matrix3 mat = Matrix3.Identity;
            // The factors are cast to float for the OpenTK matrix, so the result loses double
            // precision. A zero factor makes the matrix singular, and the inversion then fails.
            mat[0, 0] = (float)scaleFactor.X;
            mat[1, 1] = (float)scaleFactor.Y;
            mat[2, 2] = (float)scaleFactor.Z;

            //following statement not exactly valid in general. But since we have only x,y,z axis we can use this statement:
            mat.Invert();

            var vertList = normals.Count;

            for (int i = 0; i < vertList; i++)
            {
                var n = normals[i];

                var x = (mat.M11 * n.X) + (mat.M21 * n.Y) + (mat.M31 * n.Z);
                var y = (mat.M12 * n.X) + (mat.M22 * n.Y) + (mat.M32 * n.Z);
                var z = (mat.M13 * n.X) + (mat.M23 * n.Y) + (mat.M33 * n.Z);

                normals[i] = new CcVector3d(x, y, z);
            }
        }

        /// <summary>
        /// transforms the vertices
        /// </summary>
        /// <param name="normals"></param>
        /// <param name="tMatrix"></param>
        public static void TransformNormals(this List<CcVector3d> normals, ref CcTMatrix tMatrix)
        {
            var vertList = normals.Count;

            for (int i = 0; i < vertList; i++)
            {
                var n = normals[i];

                // Only the upper-left 3x3 of tMatrix is applied, with no translation, no w and no
                // inverse transpose. A non-uniform scale in tMatrix therefore tilts the normals
                // differently from ScaleNormals.
                var x = (tMatrix.M00 * n.X) + (tMatrix.M10 * n.Y) + (tMatrix.M20 * n.Z);
                var y = (tMatrix.M01 * n.X) + (tMatrix.M11 * n.Y) + (tMatrix.M21 * n.Z);
                var z = (tMatrix.M02 * n.X) + (tMatrix.M12 * n.Y) + (tMatrix.M22 * n.Z);

                normals[i] = new CcVector3d(x, y, z);
            }
        }

        /// <summary>
        /// joins vertices and trias arrays
        /// </summary>
        /// <param name="verticesArrays"></param>
        /// <param name="triasIndicesArrays"></param>
        /// <param name="linesIndicesArrays"></param>
        /// <param name="outVertices"></param>
        /// <param name="outTriasIndices"></param>
        /// <param name="outLinesIndices"></param>
        public static void JoinVerticesAndDualIndicesArrays(IEnumerable<CcPointList> verticesArrays, IEnumerable<IEnumerable<int>> triasIndicesArrays, IEnumerable<int>[] linesIndicesArrays,
            out CcPointList outVertices, out List<int> outTriasIndices, out List<int> outLinesIndices)
        {
            // Vertices, triangle indices and line indices are matched by position. Entry i of each
            // index sequence belongs to vertex list i, and they must have at least as many entries
            // as verticesArrays.
            int countOfVertices = verticesArrays.Where(a => a != null).Sum(a => a.Count);
            int countOfIndices = triasIndicesArrays.Where(a => a != null).Sum(a => a.Count());
            int countOfLineIndices = linesIndicesArrays.Where(a => a != null).Sum(a => a.Count());

            outVertices = new CcPointList(countOfVertices);
            outTriasIndices = new List<int>(countOfIndices);
            outLinesIndices = new List<int>(countOfLineIndices);

            int offset = 0;

            int arrayCount = verticesArrays.Count();
            for (int i = 0; i < arrayCount; i++)
            {
                // When a vertex list is null, its index lists are skipped too and the offset stays
                // as it is, so later indices still point into the joined list.
                var verticesArray = verticesArrays.ElementAt(i);
                if (verticesArray != null)
                {
                    outVertices.AddRange(verticesArray);
                    var triasIndicesArray = triasIndicesArrays.ElementAt(i);
                    var linesIndicesArray = linesIndicesArrays.ElementAt(i);

                    // Offset 0 means no earlier list added any vertices, so the indices are copied
                    // as they are without making an array.
                    if (offset == 0)
                    {
                        if (triasIndicesArray != null)
                        {
                            outTriasIndices.AddRange(triasIndicesArray);
                        }
                        if (linesIndicesArray != null)
                        {
                            outLinesIndices.AddRange(linesIndicesArray);
                        }
                    }
                    else
                    {
                        if (triasIndicesArray != null)
                        {
                            // The indices are copied to an array before the offset is added, so
                            // the caller's index sequences stay unchanged.
                            var ta = triasIndicesArray.ToArray();
                            AddOffsetToIndices(ta, offset);
                            outTriasIndices.AddRange(ta);
                        }

                        if (linesIndicesArray != null)
                        {
                            var la = linesIndicesArray.ToArray();
                            AddOffsetToIndices(la, offset);
                            outLinesIndices.AddRange(la);
                        }

                    }
                    // Example: lists of 4 and 3 vertices give offsets 0 and 4, so index 0 of the
                    // second list becomes 4 in the joined list.
                    offset += verticesArray.Count();
                }
            }
        }

        /// <summary>
        /// joins vertices and indices arrays
        /// </summary>
        /// <param name="verticesArrays"></param>
        /// <param name="indicesArrays"></param>
        /// <param name="outVertices"></param>
        /// <param name="outIndices"></param>
        public static void JoinVerticesAndIndicesArrays(IEnumerable<CcPointList> verticesArrays, IEnumerable<IEnumerable<int>> indicesArrays, out CcPointList outVertices, out List<int> outIndices)
        {
            int countOfVertices = verticesArrays.Where(a => a != null).Sum(a => a.Count);
            int countOfIndices = indicesArrays.Where(a => a != null).Sum(a => a.Count());

            outVertices = new CcPointList(countOfVertices);
            outIndices = new List<int>(countOfIndices);

            int arrayCount = verticesArrays.Count();
            int offset = 0;
            for (int i = 0; i < arrayCount; i++)
            {
                var verticesArray = verticesArrays.ElementAt(i);
                var indicesArray = indicesArrays.ElementAt(i);

                // Unlike the dual-index join, a list is skipped when either its vertices or its
                // indices are null. Vertices without indices are dropped from the output.
                if (verticesArray != null && indicesArray != null)
                {
                    outVertices.AddRange(verticesArray);
                    if (offset == 0)
                    {
                        outIndices.AddRange(indicesArray);
                    }
                    else
                    {
                        var ta = indicesArray.ToArray();
                        AddOffsetToIndices(ta, offset);
                        outIndices.AddRange(ta);
                    }
                    // The offset grows only when a list has been added, so skipped pairs do not
                    // leave gaps in the index numbers.
                    offset += verticesArray.Count();
                }
            }
        }

        /// <summary>
        /// joins the vertices arrays of one enumerable
        /// </summary>
        /// <param name="verticesArrays"></param>
        /// <param name="outVertices"></param>
        public static void JoinVerticesArray(IEnumerable<CcPointList> verticesArrays, out CcPointList outVertices)
        {
            // Null lists are skipped; the order of the remaining lists is kept.
            int countOfVertices = verticesArrays.Where(a => a != null).Sum(a => a.Count);

            outVertices = new CcPointList(countOfVertices);

            int arrayCount = verticesArrays.Count();
            for (int i = 0; i < arrayCount; i++)
            {
                if (verticesArrays.ElementAt(i) != null)
                {
                    outVertices.AddRange(verticesArrays.ElementAt(i));
                }
            }
        }
        /// <summary>
        /// adds an offset to an array of indices
        /// </summary>
        /// <param name="indices"></param>
        /// <param name="offset"></param>
        public static void AddOffsetToIndices(int[] indices, int offset)
        {
            // The array is changed in place. The caller passes a copy wherever the source indices
            // must stay as they were.
            for (int i = 0; i < indices.Length; i++)
            {
                indices[i] = indices[i] + offset;
            }
        }
    }//end class
}
