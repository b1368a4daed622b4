/*
 * Turns geometry into plain vertex, normal and index arrays for drawing. Curves become segment
 * pairs, and polygons and disks become flat-shaded triangles plus outline loops. The integer-only
 * methods produce index patterns for a row-major grid of numVertsU by numVertsV vertices. The
 * class holds no state, so every call builds fresh arrays and lists. The geometry methods return
 * null rather than partial data when the input is empty or invalid, or when nothing is requested.
 * The grid methods share one layout: the vertex at row i and column j sits at i * numVertsU + j.
 */
using CALMENO.GeometryLibrary;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary.Rendering
{
    public static class BODataCreator
    {
        #region Public Methods
        
        /// <summary>
        /// Produces line-list indices, two per segment, so each interior vertex is listed twice:
        /// four vertices give 0,1 1,2 2,3.
        /// </summary>
        public static CurveBOData CreateCurveBOData (CcPoint3d[] vertices, bool closed)
        {
            if (vertices == null || vertices.Length == 0)
                return null;

            CurveBOData data = new CurveBOData();

            // One point still yields indices 0 and 0, and an empty array has already returned null
            // above.
            int numVertices = vertices.Count();
            data.LinesVertices = new Vector3[numVertices];
            for (int i = 0; i < numVertices; i++)
            {
                data.LinesVertices[i] = vertices[i];
            }

            var indices = new List<int>(numVertices * 2 - 2);
            indices.Add(0);
            for (int i = 1; i < numVertices - 1; i++)
            {
                indices.Add(i);
                indices.Add(i);
            }
            indices.Add(numVertices - 1);

            // For a closed curve whose last vertex differs from the first, one more pair n-1,0
            // closes the loop; a curve that already ends on its start point needs no extra pair,
            // since its last segment already reaches the start.
            if (closed && vertices.First() != vertices.Last())
            {
                indices.Add(numVertices - 1);
                indices.Add(0);
            }
            data.LinesIndices = indices.ToArray();

            return data;
        }

        /// <summary>
        /// Creates BOData for Polygon.
        /// </summary>
        /// <param name="polygon">Polygon is planar polygonal plane figure</param>
        /// <param name="createTriasBOData">Indices for triangles, vertices and normals</param>
        /// <param name="createSelectionBOData">Indices and vertices for lines of <see cref="BODataTypes.Surface"/></param>
        /// <returns></returns>
        public static SurfaceBOData CreateSurfaceBOData (CcPolygon polygon, bool createTriasBOData, bool createSelectionBOData)
        {
            if (!polygon.IsValid)
                return null;
            
            // The two flags choose independent parts of the result; with neither set there is
            // nothing to build, so null is returned.
            if (!createTriasBOData && !createSelectionBOData)
                return null;

            SurfaceBOData data = new SurfaceBOData();
            if (createTriasBOData)
            {
                CcTriangulator ct = new CcTriangulator(polygon);
                // The triangulator returns one int[] per triangle, and these are flattened into a
                // single list. The same indices are then used against the vertices of the unclosed
                // polyline, and the unflattened triangles feed BOHelper for the wireframe.
                List<int[]> mesh_indices = ct.GetTriangles();
                List<int> triasIndices = new List<int>();
                foreach (int[] item in mesh_indices)
                {
                    triasIndices.AddRange(item);
                }
                data.TriasIndices = triasIndices.ToArray();
                data.TriasVertices = polygon.UnclosedPolyline.ToVector3Array();
                data.TriasNormals = new Vector3h[data.TriasVertices.Count()];
                // The triangulator's single normal is copied to every vertex, giving flat shading.
                Vector3h normal = ct.Normal.ToVector3h();
                for (int i = 0; i < data.TriasNormals.Count(); i++)
                    data.TriasNormals[i] = normal;
                data.LinesMeshIndices = BOHelper.CreateLinesIndices(mesh_indices);
            }
            if (createSelectionBOData)
            {
                List<Vector3> vertices = new List<Vector3>();
                List<int> indices = new List<int>();
                // index counts the vertices already collected from earlier outline lists and is
                // passed with each list, so that list's indices point into the combined vertex
                // array; an outline of four vertices leaves index at 4 for the next one.
                var index = 0;
                foreach (CcPointList item in polygon.Outline(polygon.MinSegmentLength))
                {
                    CcPolyline uPolyline = new CcPolygon(item, false).UnclosedPolyline;
                    indices.AddRange(BOHelper.CreateContinuosLinesIndices(uPolyline.Count, index, true));
                    vertices.AddRange(uPolyline.ToVector3Array());
                    index = vertices.Count;
                }

                data.LinesSelectionVertices = vertices.ToArray();
                data.LinesSelectionIndices = indices.ToArray();
            }
            
            return data;
        }

        /// <summary>
        /// Creates BOData for disk.
        /// </summary>
        /// <param name="center">Center of disk</param>
        /// <param name="vertices">Vertices components of disk</param>
        /// <param name="normal">Normal of plane components for disk</param>
        /// <returns></returns>
        public static SurfaceBOData CreateSurfaceBOData (CcPoint3d center, CcPoint3d[] vertices, CcVector3d normal)
        {
            if (!center.IsValid || vertices == null || !normal.IsValid)
                return null;

            SurfaceBOData data = new SurfaceBOData();
            int numVertices = vertices.Count();
            // A closing vertex equal to the first is dropped so the ring is not counted twice;
            // fewer than three remaining ring vertices cannot form a disk and give null.
            if (vertices.First() == vertices.Last())
                numVertices -= 1;

            if (numVertices < 3)
                return null;

            // Slot 0 holds the center and the ring vertices follow at 1..n, so the triangle and
            // line indices below refer to ring vertex k as k + 1.
            data.TriasVertices = new Vector3[numVertices + 1];
            data.TriasVertices[0] = center;
            for (int i = 0; i < numVertices; i++)
            {
                data.TriasVertices[i + 1] = vertices[i];                
            }
            Vector3h TriasNormal = normal.ToVector3h();
            data.TriasNormals = new Vector3h[numVertices + 1];
            for (int i = 0; i <= numVertices; i++)
                data.TriasNormals[i] = TriasNormal;

            var indices = new List<int>();
            // Builds a triangle fan around the center, and the triangle 0,n,1 added after the loop
            // closes it. For n = 4 this gives 0,1,2 0,2,3 0,3,4 0,4,1.
            for (int i = 2; i <= numVertices; i++)
            {
                indices.Add(0);
                indices.Add(i - 1);
                indices.Add(i);
            }
            indices.Add(0);
            indices.Add(numVertices);
            indices.Add(1);
            data.TriasIndices = indices.ToArray();

            indices = new List<int>();
            // Each fan triangle contributes a spoke from the center and one rim segment. For n = 4
            // this gives 0-1, 1-2, 0-2, 2-3, 0-3, 3-4, and then 0-4 and 4-1 close the ring.
            for (int i = 2; i <= numVertices; i++)
            {
                indices.Add(0);
                indices.Add(i - 1);
                indices.Add(i - 1);
                indices.Add(i);
            }
            indices.Add(0);
            indices.Add(numVertices);
            indices.Add(numVertices);
            indices.Add(1);

            data.LinesMeshIndices = indices.ToArray();

            // The selection outline is built from the vertices as passed, including any closing
            // duplicate, and Outline receives null instead of a minimum segment length.
            CcPolygon polygon = new CcPolygon(vertices, false);
            List<Vector3> su_vertices = new List<Vector3>();
            List<int> su_indices = new List<int>();
            var index = 0;
            foreach (CcPointList item in polygon.Outline(null))
            {
                CcPolyline uPolyline = new CcPolygon(item, false).UnclosedPolyline;
                su_indices.AddRange(BOHelper.CreateContinuosLinesIndices(uPolyline.Count, index, true));
                su_vertices.AddRange(uPolyline.ToVector3Array());
                index = su_vertices.Count;
            }
            data.LinesSelectionVertices = su_vertices.ToArray();
            data.LinesSelectionIndices = su_indices.ToArray();

            return data;
        }

        /// <summary>
        /// Creates triangle indices for a rectangular mesh
        /// </summary>
        /// <param name="numVertsU">Count of vertices along U</param>
        /// <param name="numVertsV">Count of vertices along V</param>
        /// <returns>Array of indices for OpenGL primitives</returns>
        public static int[] CreateTriasIndices (int numVertsU, int numVertsV)
        {
            // Each cell, with its corner at index, yields two triangles: index,index+1,index+U and
            // index+1,index+U+1,index+U. With U = 3 and V = 2 this gives 0,1,3 1,4,3 1,2,4 2,5,4.
            // A count below 2 gives an empty array.
            var indices = new List<int>();
            for (int i = 0; i < numVertsV - 1; i++)
            {
                for (int j = 0; j < numVertsU - 1; j++)
                {
                    int index = i * numVertsU + j;
                    indices.Add(index);
                    indices.Add(index + 1);
                    indices.Add(index + numVertsU);
                    indices.Add(index + 1);
                    indices.Add(index + numVertsU + 1);
                    indices.Add(index + numVertsU);
                }
            }
            return indices.ToArray();
        }

        public static int[] CreateLinesMeshIndices (int numVertsU, int numVertsV)
        {
            var indices = new List<int>();
            for (int i = 0; i < numVertsV - 1; i++)
            {
                for (int j = 0; j < numVertsU - 1; j++)
                {
                    // Each cell emits five segments: the two edges along U, the two along V, and
                    // the diagonal index+1 to index+U shared by the two triangles of
                    // CreateTriasIndices. An edge shared with a neighbouring cell appears once for
                    // each of the two cells.
                    int index = i * numVertsU + j;
                    indices.Add(index); indices.Add(index + 1);
                    indices.Add(index + 1); indices.Add(index + numVertsU);
                    indices.Add(index + numVertsU); indices.Add(index);

                    indices.Add(index + 1); indices.Add(index + numVertsU + 1);
                    indices.Add(index + numVertsU + 1); indices.Add(index + numVertsU);
                }
            }
            return indices.ToArray();
        }

        public static List<int> CreateLinesIndicesToTriasVertices (int numVertsU, int numVertsV, int offsetU, int offsetV)
        {
            var indices = new List<int>();

            // Walks a ring of vertex indices around a rectangle inset offsetU columns and offsetV
            // rows from the grid border. countU and countV are the steps along each side, and fi,
            // la, declast and decfi are its four corners.
            var countU = numVertsU - 1 - 2 * offsetU;
            var countV = numVertsV - 1 - 2 * offsetV;

            var fi = offsetU + offsetV * numVertsU;
            var la = fi + countU;
            var declast = la + countV * numVertsU;
            var decfi = fi + countV * numVertsU;

            // Each of the four loops stops before its end corner, which starts the next side, so
            // every corner appears once and the start is not repeated. With U = 4, V = 3 and no
            // offsets, the corners are 0, 3, 11 and 8, giving 0,1,2,3,7,11,10,9,8,4.
            for (int i = fi; i < la; i++)
            {
                indices.Add(i);
            }
            for (int i = la; i < declast; i += numVertsU)
            {
                indices.Add(i);
            }
            for (int i = declast; i > decfi; i--)
            {
                indices.Add(i);
            }
            for (int i = decfi; i > fi; i -= numVertsU)
            {
                indices.Add(i);
            }

            return indices;
        }

        public static List<int> CreateLinesSurfaceIndicesToTriasVertices (int numVertsU, int numVertsV)
        {
            var indices = new List<int>();

            // Lists the middle row first: row (V - 1) / 2 by integer division, so an even count
            // picks the lower of the two middle rows. The middle column (U - 1) / 2 follows. With
            // U = 5 and V = 3 this gives 5,6,7,8,9 then 2,7,12, so the center vertex appears in
            // both.
            var first = ((numVertsV - 1) / 2) * numVertsU;
            var last = first + numVertsU;
            for (int i = first; i < last; i++)
            {
                indices.Add(i);
            }
            first = ((numVertsU - 1) / 2);
            last = first + numVertsV * numVertsU;
            for (int i = first; i < last; i += numVertsU)
            {
                indices.Add(i);
            }

            return indices;
        }

        public static int[] CreateLinesSurfaceIndices (int numVertsU, int numVertsV)
        {
            // Expects U vertices of one line followed by V vertices of another, and returns
            // segment pairs along each without joining index U-1 to U. With U = 3 and V = 2 this
            // gives 0,1 1,2 3,4.
            var indices = new List<int>();
            for (int i = 1; i < numVertsU; i++)
            {
                indices.Add(i - 1); indices.Add(i);
            }
            for (int i = numVertsU + 1; i < numVertsU + numVertsV; i++)
            {
                indices.Add(i - 1); indices.Add(i);
            }

            return indices.ToArray();
        }
        #endregion
    }
}
