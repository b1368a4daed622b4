/*
 * Holds a solid's drawing data as three indexed line sets (selection, contour, surface), each a
 * vertex list plus pairs of indices, together with the surface meshes of the solid's outer and
 * hole boundaries taken from a parent geometry. Surface meshes are wired up only by the parent
 * constructor or by Duplicate with a parent; the join constructor and Join merge line sets alone.
 * Translate, Rotate, Scale and Transform move just the line vertices through the CcMeshHelper
 * extensions and CcPointList, while triangles and the bounding box are read from the outer surface
 * meshes. CreateBOData and CreateSurfaceBOData turn this data into buffer objects.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// CcSolidMesh
    /// </summary>
    public sealed class CcSolidMesh : CcMesh
    {
        /// <summary>
        /// struct CcPointList
        /// </summary>
        public CcPointList LinesSelectionVertices;

        /// <summary>
        /// List<int>
        /// </summary>
        public List<int> LinesSelectionIndices;

        /// <summary>
        /// CcPointList
        /// </summary>
        public CcPointList LinesContourVertices;

        /// <summary>
        /// List<int>
        /// </summary>
        public List<int> LinesContourIndices;

        /// <summary>
        /// CcPointList
        /// </summary>
        public CcPointList LinesSurfaceVertices;

        /// <summary>
        /// List<int>
        /// </summary>
        public List<int> LinesSurfaceIndices;

        #region constructors

        /// <summary>
        /// constructor
        /// </summary>
        public CcSolidMesh()
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="parent"></param>
        public CcSolidMesh(CcGeometryBase parent)
        {
            // The surface meshes are looked up from the parent's boundary faces; with a null
            // parent they stay null and the mesh carries line data only.
            setOuterAndHoleMeshes(parent);
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="meshes"></param>
        public CcSolidMesh(IEnumerable<CcSolidMesh> meshes)
        {
            // Only the line sets are merged here, so OuterSurfaceMeshes remains null and
            // BoundingBox reports Unset for a mesh built this way.
            Join(meshes);
        }

        #endregion

        #region properties

        /// <summary>
        /// List<CcLineSegment>
        /// </summary>
        public List<CcLineSegment> LinesSelection
        {
            get
            {
                // A null or empty vertex list yields null rather than an empty list; when vertices
                // exist, LinesSelectionIndices is expected to be set as well.
                if (LinesSelectionVertices != null
                    && LinesSelectionVertices.Count > 0)
                {
                    var retVal = new List<CcLineSegment>();
                    // Each consecutive pair of indices forms one segment, and the bound Count - 1
                    // drops a trailing unpaired index; e.g. indices [0, 1, 1, 2] give segments
                    // v0-v1 and v1-v2, while [0, 1, 2] gives only v0-v1.
                    for (int i = 0; i < LinesSelectionIndices.Count - 1; i += 2)
                    {
                        retVal.Add(new CcLineSegment(LinesSelectionVertices[LinesSelectionIndices[i]], LinesSelectionVertices[LinesSelectionIndices[i + 1]]));
                    }
                    return retVal;
                }
                return null;
            }
        }


        /// <summary>
        /// IEnumerable<CcSurfaceMesh>
        /// </summary>
        public IEnumerable<CcSurfaceMesh> OuterSurfaceMeshes { get; private set; }

        /// <summary>
        /// IEnumerable<IEnumerable<CcSurfaceMesh>>
        /// </summary>
        public IEnumerable<IEnumerable<CcSurfaceMesh>> HoleSurfaceMeshes { get; private set; }

        /// <summary>
        /// IEnumerable<CcSurfaceMesh>
        /// </summary>
        public IEnumerable<CcSurfaceMesh> AllSurfaceMeshes
        {
            get
            {
                // Without outer meshes the result is null even if hole meshes exist; otherwise
                // outer meshes come first, then each hole group in boundary order, flattened into
                // one new list.
                if (OuterSurfaceMeshes == null)
                {
                    return null;
                }
                var retVal = new List<CcSurfaceMesh>();
                retVal.AddRange(OuterSurfaceMeshes);
                if (HoleSurfaceMeshes != null)
                {
                    foreach (var hsms in HoleSurfaceMeshes)
                    {
                        retVal.AddRange(hsms);
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// IEnumerable<CcTriangle>
        /// </summary>
        public IEnumerable<CcTriangle> Triangles
        {
            get
            {
                // Only outer surface meshes contribute triangles; hole surfaces are not included,
                // and surfaces whose triangle set is null are skipped.
                if (OuterSurfaceMeshes == null)
                {
                    return null;
                }
                var retVal = new List<CcTriangle>();
                foreach (var sm in OuterSurfaceMeshes)
                {
                    var trias = sm.Triangles;
                    if (trias != null)
                    {
                        retVal.AddRange(trias);
                    }
                }
                return retVal;
            }
        }

        /// <summary>
        /// List<CcPoint3d> vertices for the triangles
        /// </summary>
        public List<CcPoint3d> TriasVertices
        {
            get
            {
                if (OuterSurfaceMeshes == null)
                {
                    return null;
                }
                // Same rule as Triangles: vertices are concatenated from the outer surfaces in
                // order, skipping null lists, so hole surfaces never appear here.
                var retVal = new List<CcPoint3d>();
                foreach (var sm in OuterSurfaceMeshes)
                {
                    if (sm.TriasVertices != null)
                    {
                        retVal.AddRange(sm.TriasVertices);
                    }
                }
                return retVal;
            }
        }


        #region boundingBox properties

        /// <summary>
        /// get the bounding box
        /// </summary>
        public override CcBoundingBox BoundingBox
        {
            get
            {
                if (OuterSurfaceMeshes == null)
                {
                    return CcBoundingBox.Unset;
                }
                else
                {
                    // The box is built from the outer surface boxes only; line vertices and hole
                    // surfaces do not widen it.
                    return new CcBoundingBox(OuterSurfaceMeshes.Select(s => s.BoundingBox));
                }
            }
        }

        #endregion boundingBox properties



        #endregion properties

        #region methods


        private void setOuterAndHoleMeshes(CcGeometryBase parent)
        {
            if (parent == null)
            {
                return;
            }
            // The parent's Brep is read as a CcSolidBrep; its outer boundary supplies the outer
            // meshes and each hole boundary supplies one group of hole meshes.
            var solidBrep = parent.Brep as CcSolidBrep;
            // Select is deferred, so each face's SurfaceMesh is read every time the sequence is
            // enumerated rather than captured here; later changes to the faces show through in
            // every property that walks these meshes.
            this.OuterSurfaceMeshes = solidBrep.OuterBoundary.Faces.Select(f => f.SurfaceMesh);


            //check and fill holeSurfaces
            if (solidBrep.HasHoleBoundaries)
            {
                var holesSurfaceList = new List<IEnumerable<CcSurfaceMesh>>();
                foreach (var hb in solidBrep.HoleBoundaries)
                {
                    holesSurfaceList.Add(hb.Faces.Select(f => f.SurfaceMesh));
                }
                // When the brep has no hole boundaries HoleSurfaceMeshes stays null, and every
                // reader in this class checks for that.
                this.HoleSurfaceMeshes = holesSurfaceList;
            }
        }

        /// <summary>
        /// duplicates this instance
        /// </summary>
        /// <returns></returns>
        public override CcMesh Duplicate(CcGeometryBase parent = null)
        {
            // Surface meshes come from the given parent, not from this instance, so duplicating
            // without a parent gives a copy with line data only.
            var retVal = new CcSolidMesh(parent);

            if (this.LinesSelectionVertices != null)
            {
                retVal.LinesSelectionVertices = this.LinesSelectionVertices.Duplicate();
            }
            if (this.LinesSelectionIndices != null)
            {
                // Index lists are copied with ToList into new lists, so index edits on the copy do
                // not reach this mesh.
                retVal.LinesSelectionIndices = this.LinesSelectionIndices.ToList();
            }

            if (this.LinesContourVertices != null)
            {
                retVal.LinesContourVertices = this.LinesContourVertices.Duplicate();
            }
            if (this.LinesContourIndices != null)
            {
                retVal.LinesContourIndices = this.LinesContourIndices.ToList();
            }

            if (this.LinesSurfaceVertices != null)
            {
                retVal.LinesSurfaceVertices = this.LinesSurfaceVertices.Duplicate();
            }
            if (this.LinesSurfaceIndices != null)
            {
                retVal.LinesSurfaceIndices = this.LinesSurfaceIndices.ToList();
            }

            return retVal;
        }


        /// <summary>
        /// creates boData
        /// </summary>
        /// <returns></returns>
        public override BOData CreateBOData()
        {
            SolidBOData retVal;

            // Without outer meshes an empty SolidBOData is created, but the line sets and bounding
            // box data below are still filled in.
            if (this.OuterSurfaceMeshes == null)
            {
                retVal = new SolidBOData();
            }
            else
            {
                var surfaceDataList = new List<SurfaceBOData>();
                foreach (var os in this.OuterSurfaceMeshes)
                {
                    // Surface data follows the same order as AllSurfaceMeshes: outer surfaces
                    // first, then hole surfaces group by group.
                    surfaceDataList.Add(os.CreateBOData() as SurfaceBOData);
                }
                if (this.HoleSurfaceMeshes != null)
                {
                    foreach (var holeSurfaceList in this.HoleSurfaceMeshes)
                    {
                        foreach (var holeSurface in holeSurfaceList)
                        {
                            surfaceDataList.Add(holeSurface.CreateBOData() as SurfaceBOData);
                        }
                    }
                }
                retVal = new SolidBOData(surfaceDataList);

            }

            if (this.LinesSelectionVertices != null)
            {
                // Index arrays are only exported when their vertex list exists; a set holding
                // indices but no vertices is left out entirely.
                retVal.LinesSelectionVertices = this.LinesSelectionVertices.ToVector3Array();
                if (this.LinesSelectionIndices != null)
                {
                    retVal.LinesSelectionIndices = this.LinesSelectionIndices.ToArray();
                }
            }

            if (this.LinesContourVertices != null)
            {
                retVal.LinesContourVertices = this.LinesContourVertices.ToVector3Array();
                if (this.LinesContourIndices != null)
                {
                    retVal.LinesContourIndices = this.LinesContourIndices.ToArray();
                }
            }

            if (this.LinesSurfaceVertices != null)
            {
                retVal.LinesSurfaceVertices = this.LinesSurfaceVertices.ToVector3Array();
                if (this.LinesSurfaceIndices != null)
                {
                    retVal.LinesSurfaceIndices = this.LinesSurfaceIndices.ToArray();
                }
            }

            // Bounding box data comes from BoundingBox, so it is Unset whenever there are no outer
            // meshes, regardless of line data.
            BOHelper.CreateBoundingBoxData(this.BoundingBox, retVal);

            return retVal;
        }

        /// <summary>
        /// creates boData
        /// </summary>
        /// <returns></returns>
        public SurfaceBOData CreateSurfaceBOData()
        {
            SurfaceBOData retVal = new SurfaceBOData();

            // Without surfaces, empty surface data is returned, as CreateBOData also checks for
            // that.
            if (this.OuterSurfaceMeshes == null)
            {
                return retVal;
            }
            foreach (var os in this.OuterSurfaceMeshes)
            {
                // Unlike CreateBOData, every outer and hole surface is merged into a single
                // SurfaceBOData, in the same outer-then-holes order, and no line data is included.
                retVal.Join(os.CreateBOData() as SurfaceBOData);
            }
            if (this.HoleSurfaceMeshes != null)
            {
                foreach (var holeSurfaceList in this.HoleSurfaceMeshes)
                {
                    foreach (var holeSurface in holeSurfaceList)
                    {
                        retVal.Join(holeSurface.CreateBOData() as SurfaceBOData);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// inits translating the mesh
        /// </summary>
        public override void Translate(ref CcVector3d transVector)
        {
            // Only the line vertex lists move; the surface meshes are reached through the parent's
            // faces and are not translated here.
            if (this.LinesSelectionVertices != null)
            {
                this.LinesSelectionVertices.Translate(ref transVector);
            }
            if (this.LinesContourVertices != null)
            {
                this.LinesContourVertices.Translate(ref transVector);
            }
            if (this.LinesSurfaceVertices != null)
            {
                this.LinesSurfaceVertices.Translate(ref transVector);
            }
        }

        /// <summary>
        /// inits rotating
        /// </summary>
        /// <param name="normalsRotMatrix"></param>
        /// <param name="verticesRotMatrix"></param>
        public override void Rotate(ref OpenTK.Matrix3 normalsRotMatrix, ref OpenTK.Matrix4 verticesRotMatrix)
        {
            if (this.LinesSelectionVertices != null)
            {
                // RotateVertices applies the 4x4 matrix to each vertex and divides by the
                // homogeneous w, skipping that divide when w is 0.
                this.LinesSelectionVertices.RotateVertices(ref verticesRotMatrix);
            }
            if (this.LinesContourVertices != null)
            {
                this.LinesContourVertices.RotateVertices(ref verticesRotMatrix);
            }
            if (this.LinesSurfaceVertices != null)
            {
                this.LinesSurfaceVertices.RotateVertices(ref verticesRotMatrix);
            }
        }


        /// <summary>
        /// inits scaling
        /// </summary>
        /// <param name="scaleCenter"></param>
        /// <param name="scaleFactor"></param>
        public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (this.LinesSelectionVertices != null)
            {
                // ScaleVertices moves each coordinate by (factor - 1) times its offset from the
                // center; e.g. center (0,0,0) and factor (2,1,1) take (3,4,5) to (6,4,5).
                this.LinesSelectionVertices.ScaleVertices(scaleCenter, scaleFactor);
            }
            if (this.LinesContourVertices != null)
            {
                this.LinesContourVertices.ScaleVertices(scaleCenter, scaleFactor);
            }
            if (this.LinesSurfaceVertices != null)
            {
                this.LinesSurfaceVertices.ScaleVertices(scaleCenter, scaleFactor);
            }
        }

        /// <summary>
        /// inits transformation
        /// </summary>
        /// <param name="tMatrix"></param>
        public override void Transform(ref CcTMatrix tMatrix)
        {
            if (this.LinesSelectionVertices != null)
            {
                // As with the other transforms, each of the three line sets is handled
                // independently and null sets are skipped.
                this.LinesSelectionVertices.Transform(ref tMatrix);
            }
            if (this.LinesContourVertices != null)
            {
                this.LinesContourVertices.Transform(ref tMatrix);
            }
            if (this.LinesSurfaceVertices != null)
            {
                this.LinesSurfaceVertices.Transform(ref tMatrix);
            }
        }


        /// <summary>
        /// gets the CurveRelation for a curve (testCurve) using the mesh with the CcGeometryRelationDetector
        /// only the selection lines of the mesh will be tested
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public CurveRelation GetCurveRelation(CcCurve curve, double tolerance)
        {
            return CcGeometryRelationDetector.GetCurveRelation(this, curve, tolerance);
        }

        /// <summary>
        /// gets the PointRelation for a point (testPoint) using the mesh with the CcGeometryRelationDetector
        /// </summary>
        /// <param name="testPoint"></param>
        /// <param name="tolerance"></param>
        /// <param name="detectWhetherLiesOnSurface"></param>
        /// <returns></returns>
        public PointRelation GetPointRelation(ref CcPoint3d testPoint, double tolerance, bool detectWhetherLiesOnSurface = true)
        {
            return CcGeometryRelationDetector.GetPointRelation(this, ref testPoint, tolerance, detectWhetherLiesOnSurface);
        }

        /// <summary>
        /// joins the mehses
        /// </summary>
        /// <param name="meshes"></param>
        public void Join(IEnumerable<CcSolidMesh> meshes)
        {
            // Meshes are merged one at a time in order, so each later mesh's indices are offset by
            // all vertices gathered before it.
            foreach (var mesh in meshes)
            {
                this.Join(mesh);
            }
        }

        /// <summary>
        /// joins with given mesh
        /// </summary>
        /// <param name="mesh"></param>
        public void Join(CcSolidMesh mesh)
        {
            // Each line set is merged on its own; a null set on the incoming mesh leaves this
            // mesh's set unchanged.
            if (mesh.LinesContourVertices != null)
            {
                if (this.LinesContourVertices == null)
                {
                    this.LinesContourVertices = new CcPointList(mesh.LinesContourVertices);
                    // Indices are copied with ToList into a new list; the incoming index list must
                    // be set whenever its vertices are.
                    this.LinesContourIndices = mesh.LinesContourIndices.ToList();
                }
                else
                {
                    // The helper appends the incoming vertices after ours and shifts the incoming
                    // indices by our vertex count; e.g. 4 vertices with [0,1,2,3] joined with 2
                    // vertices and [0,1] gives 6 vertices and [0,1,2,3,4,5]. A pair whose vertices
                    // or indices are null is skipped by the helper.
                    CcMeshHelper.JoinVerticesAndIndicesArrays(new CcPointList[] { this.LinesContourVertices, mesh.LinesContourVertices }, new List<int>[] { this.LinesContourIndices, mesh.LinesContourIndices }, out CcPointList LinesContourVerticesOut, out List<int> LinesContourIndicesOut);
                    this.LinesContourVertices = LinesContourVerticesOut;
                    this.LinesContourIndices = LinesContourIndicesOut;
                }
            }
            if (mesh.LinesSurfaceVertices != null)
            {
                if (this.LinesSurfaceVertices == null)
                {
                    this.LinesSurfaceVertices = new CcPointList(mesh.LinesSurfaceVertices);
                    this.LinesSurfaceIndices = mesh.LinesSurfaceIndices.ToList();
                }
                else
                {
                    // Same merge as for the contour set, applied to the surface lines.
                    CcMeshHelper.JoinVerticesAndIndicesArrays(new CcPointList[] { this.LinesSurfaceVertices, mesh.LinesSurfaceVertices }, new List<int>[] { this.LinesSurfaceIndices, mesh.LinesSurfaceIndices }, out CcPointList linesSurfaceVerticesOut, out List<int> linesSurfaceIndicesOut);
                    this.LinesSurfaceVertices = linesSurfaceVerticesOut;
                    this.LinesSurfaceIndices = linesSurfaceIndicesOut;
                }
            }
            if (mesh.LinesSelectionVertices != null)
            {
                if (this.LinesSelectionVertices == null)
                {
                    this.LinesSelectionVertices = new CcPointList(mesh.LinesSelectionVertices);
                    this.LinesSelectionIndices = mesh.LinesSelectionIndices.ToList();
                }
                else
                {
                    // Same merge for the selection lines, which LinesSelection later turns into
                    // segments using the shifted indices.
                    CcMeshHelper.JoinVerticesAndIndicesArrays(new CcPointList[] { this.LinesSelectionVertices, mesh.LinesSelectionVertices }, new List<int>[] { this.LinesSelectionIndices, mesh.LinesSelectionIndices }, out CcPointList linesSelectionVerticesOut, out List<int> linesSelectionIndicesOut);
                    this.LinesSelectionVertices = linesSelectionVerticesOut;
                    this.LinesSelectionIndices = linesSelectionIndicesOut;
                }
            }
        }


        #endregion methods
    }//end class
}
