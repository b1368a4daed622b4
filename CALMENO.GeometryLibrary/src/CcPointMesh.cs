using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS1591

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// CcPointMesh
    /// </summary>
    public sealed class CcPointMesh : CcMesh
    {
        /// <summary>
        /// struct point3d
        /// </summary>
        public CcPointList PointsVertices;


        #region constructors

        /// <summary>
        /// CcPoint3dMesh
        /// </summary>
        /// <param name="point"></param>
        public CcPointMesh(CcPoint3d point)
        {
            // A single point gives a one-entry list, so PointsVertices is never null after this
            // constructor.
            PointsVertices = new CcPointList() { point };
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="points"></param>
        public CcPointMesh(IEnumerable<CcPoint3d> points)
        {
            PointsVertices = new CcPointList(points);
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="meshes"></param>
        public CcPointMesh(IEnumerable<CcPointMesh> meshes)
        {
            // PointsVertices starts out null, and Join creates it on the first mesh. For an empty
            // sequence it stays null, and the transform methods check for that.
            Join(meshes);
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="mesh"></param>
        public CcPointMesh(CcPointMesh mesh)
        {
            // The copy is made by joining into an empty list, so the points are added to a new
            // list and later changes to this mesh's list do not affect the source. The points
            // themselves are only as independent as AddRange makes them.
            Join(mesh);
        }


        #endregion constructors

        #region properties

        /// <summary>
        /// gets the Bounding Box
        /// </summary>
        public override CcBoundingBox BoundingBox
        {
            get
            {
                return new CcBoundingBox(PointsVertices);
            }
        }


        #endregion



        #region methods

        /// <summary>
        /// duplicates this instance
        /// </summary>
        /// <returns></returns>
        public override CcMesh Duplicate(CcGeometryBase parent = null)
        {
            // The parent argument is ignored; a point mesh has no brep-derived state.
            return new CcPointMesh(this);
        }

        /// <summary>
        /// creates boData
        /// </summary>
        /// <returns></returns>
        public override BOData CreateBOData()
        {
            return new PointBOData
            {
                PointsVertices = PointsVertices.ToVector3Array()
            };
        }

        /// <summary>
        /// joins the CcPoint3dMeshes
        /// </summary>
        /// <param name="meshes"></param>
        public void Join(IEnumerable<CcPointMesh> meshes)
        {
            foreach (var mesh in meshes)
            {
                this.Join(mesh);
            }
        }

        /// <summary>
        /// joins with given CcPoint3dMesh
        /// </summary>
        /// <param name="mesh"></param>
        public void Join(CcPointMesh mesh)
        {
            if (this.PointsVertices == null)
            {
                this.PointsVertices = new CcPointList();
            }
            // A null mesh, or one whose PointsVertices is null, is not checked for here.
            this.PointsVertices.AddRange(mesh.PointsVertices);
        }

        /// <summary>
        /// inits translating the mesh
        /// </summary>
        public override void Translate(ref CcVector3d transVector)
        {
            if (PointsVertices != null)
            {
                PointsVertices.Translate(ref transVector);
            }
        }

        /// <summary>
        /// inits rotating
        /// </summary>
        /// <param name="normalsRotMatrix"></param>
        /// <param name="verticesRotMatrix"></param>
        public override void Rotate(ref OpenTK.Matrix3 normalsRotMatrix, ref OpenTK.Matrix4 verticesRotMatrix)
        {
            if (PointsVertices != null)
            {
                PointsVertices.RotateVertices(ref verticesRotMatrix);
            }
        }

        /// <summary>
        /// inits scaling
        /// </summary>
        /// <param name="scaleCenter"></param>
        /// <param name="scaleFactor"></param>
        public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (PointsVertices != null)
            {
                PointsVertices.ScaleVertices(scaleCenter, scaleFactor);
            }
        }

        /// <summary>
        /// inits transformation
        /// </summary>
        /// <param name="tMatrix"></param>
        public override void Transform(ref CcTMatrix tMatrix)
        {
            if (PointsVertices != null)
            {
                PointsVertices.Transform(ref tMatrix);
            }
        }


        #endregion methods
    }//end class
}
