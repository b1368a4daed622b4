/*
 * Holds derived geometry for highlighting in three independent buffers: indexed triangles with
 * normals, indexed lines and loose points. Any buffer may be null, and BoundingBox and
 * CreateBOData read only the buffers that are present. The mesh can only be built and exported;
 * duplicating or transforming it throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OpenTK;

namespace CALMENO.GeometryLibrary
{

	public class CcHighlightMesh : CcMesh
	{
        public CcPointList TriasVertices;
        public List<int> TriasIndices;
        public List<CcVector3d> TriasNormals;

        public CcPointList LinesVertices;
        public List<int> LinesIndices;
        
        public CcPointList PointsVertices;

        /// <summary>
        /// Pools vertices from every non-empty buffer, so the box encloses triangles, lines and
        /// points together.
        /// </summary>
        public override CcBoundingBox BoundingBox
		{
			get
			{
                var vertices = new List<CcPoint3d>();
                if (TriasVertices != null && TriasVertices.Count > 0)
                {
                    vertices.AddRange(TriasVertices);
                }
                if(LinesVertices != null && LinesVertices.Count > 0)
                {
                    vertices.AddRange(LinesVertices);
                }
                if(PointsVertices != null && PointsVertices.Count > 0)
                {
                    vertices.AddRange(PointsVertices);
                }

				return new CcBoundingBox(vertices);
			}
		}

        /// <summary>
        /// Indices and normals are exported only together with their vertex list. An index or
        /// normal list whose vertex list is null is left out.
        /// </summary>
        public override BOData CreateBOData()
        {
            var data = new HighlightBOData();

            if (PointsVertices != null)
            {
                data.PointsVertices = PointsVertices.ToVector3Array();
            }

            if (TriasVertices != null)
            {
                data.TriasVertices = TriasVertices.ToVector3Array();
                if (TriasIndices != null)
                {
                    data.TriasIndices = TriasIndices.ToArray();
                }
                
                if (TriasNormals != null)
                {
                    data.TriasNormals = TriasNormals.ToVector3hArray();
                }
            }

            if(LinesVertices != null)
            {
                data.LinesVertices = LinesVertices.ToVector3Array();
                if (LinesIndices != null)
                {
                    data.LinesIndices = LinesIndices.ToArray();
                }
            }

            return data;
        }

        /// <summary>
        /// Throws NotSupportedException, as the four transform methods below do, so code that
        /// duplicates or moves meshes through the base type must not be given a highlight mesh.
        /// </summary>
        public override CcMesh Duplicate(CcGeometryBase parent = null)
        {
            throw new NotSupportedException();
        }

        public override void Rotate(ref Matrix3 normalsRotMatrix, ref Matrix4 verticesRotMatrix)
        {
            throw new NotSupportedException();
        }

        public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            throw new NotSupportedException();
        }

        public override void Translate(ref CcVector3d transVector)
        {
            throw new NotSupportedException();
        }

        public override void Transform(ref CcTMatrix tMatrix)
        {
            throw new NotSupportedException();
        }
    }
}
