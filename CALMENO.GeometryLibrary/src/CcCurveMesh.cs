/*
 * Holds a curve as buffers ready for drawing: a line list whose index pairs each name one segment,
 * an optional control polygon in the same pair layout, and loose interpolation points with no
 * indices. Meshes are merged buffer by buffer through Join, which the copy constructors and
 * Duplicate reuse. LineSegments, Polyline and Length are read from the line buffers. The segment
 * list is cached until one of the transform methods clears it. The query methods test the segments
 * against a point, a ray or another curve mesh, and CreateBOData and CreateHighlightBOData copy
 * the buffers into arrays for drawing.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    public sealed class CcCurveMesh : CcMesh
    {
        /// <summary>
        /// Vertex positions of the drawn curve; every entry of LinesIndices points into this list.
        /// </summary>
        public CcPointList LinesVertices;
        /// <summary>
        /// Read two at a time: entries 2k and 2k+1 are the end vertices of segment k. Chains built
        /// by CcCurveMeshCreator repeat each inner vertex, for example [0,1,1,2,2,3] for four
        /// points.
        /// </summary>
        public List<int> LinesIndices;
        /// <summary>
        /// Control polygon vertices, indexed by LinesControlIndices in the same pair layout as
        /// LinesIndices.
        /// </summary>
        public CcPointList LinesControlVertices;
        public List<int> LinesControlIndices;
        /// <summary>
        /// Stand-alone points with no index list; they are joined, transformed and exported as
        /// points only.
        /// </summary>
        public CcPointList PointsInterpolationVertices;

        /// <summary>
        /// Backing cache for LineSegments; null means it is not built yet. Each transform method
        /// resets it, so the next read rebuilds the segments from the moved vertices.
        /// </summary>
        private List<CcLineSegment> _lineSegments;

        public override CcBoundingBox BoundingBox
        {
            get
            {
                // Computed afresh from the curve vertices on every read, so control and
                // interpolation points do not widen the box.
                return new CcBoundingBox(LinesVertices);
            }
        }

        public IEnumerable<CcLineSegment> LineSegments
        {
            get
            {
                if (_lineSegments == null)
                {
                    _lineSegments = new List<CcLineSegment>();
                    // Steps over index pairs. A trailing odd index has no partner, and the Count -
                    // 1 bound skips it.
                    for (var i = 0; i < LinesIndices.Count - 1; i += 2)
                    {
                        var segment = new CcLineSegment(LinesVertices[LinesIndices[i]], LinesVertices[LinesIndices[i + 1]]);
                        // Segments that fail IsValid are left out, so the cache can hold fewer
                        // segments than there are index pairs, and Length ignores the dropped
                        // ones.
                        if (segment.IsValid)
                        {
                            _lineSegments.Add(segment);
                        }
                    }
                }
                return _lineSegments;
            }
        }

        public CcPolyline Polyline
        {
            get
            {
                if (LinesIndices == null || LinesVertices == null)
                {
                    return null;
                }

                var result = new List<CcPoint3d>();
                // Takes the start of the first pair and then the end of every pair (odd
                // positions). With [0,1,1,2,2,3] it collects vertices 0,1,2,3. This gives the true
                // vertex sequence only when each pair starts where the previous one ended, as in
                // the creator's chain layout.
                result.Add(new CcPoint3d(LinesVertices[LinesIndices[0]]));
                for (var i = 1; i < LinesIndices.Count; i += 2)
                {
                    result.Add(new CcPoint3d(LinesVertices[LinesIndices[i]]));
                }

                return new CcPolyline(result);
            }
        }

        public double Length
        {
            get
            {
                // Sums the cached segment lengths, so reading it builds the cache if needed.
                return LineSegments.Sum(l => l.Length);
            }
        }

        public CcCurveMesh()
        {
        }

        /// <summary>
        /// Starts with all buffers null, and Join then copies in every buffer that mesh has.
        /// </summary>
        public CcCurveMesh(CcCurveMesh mesh)
        {
            Join(mesh);
        }
        
        public CcCurveMesh(IEnumerable<CcCurveMesh> meshes)
        {
            Join(meshes);
        }

        public override CcMesh Duplicate(CcGeometryBase parent = null)
        {
            // Returns a new mesh built by the copy constructor; the parent argument is not used.
            return new CcCurveMesh(this);
        }

        public void Join(IEnumerable<CcCurveMesh> meshes)
        {
            foreach (var m in meshes)
            {
                Join(m);
            }
        }

        /// <summary>
        /// Merges each of the three buffers separately. When this mesh has no buffer yet, it takes
        /// new lists built from mesh's buffers. Otherwise CcMeshHelper combines both, with this
        /// mesh's arrays passed before mesh's, and the result replaces the field. A buffer that is
        /// null on mesh leaves the matching buffer here unchanged.
        /// </summary>
        public void Join(CcCurveMesh mesh)
        {
            if (mesh.LinesVertices != null)
            {
                if (LinesVertices == null)
                {
                    LinesVertices = new CcPointList(mesh.LinesVertices);
                    LinesIndices = mesh.LinesIndices.ToList();
                }
                else
                {
                    CcPointList joinedVertices;
                    List<int> joinedIndices;
                    CcMeshHelper.JoinVerticesAndIndicesArrays(new CcPointList[] { LinesVertices, mesh.LinesVertices },
                        new List<int>[] { LinesIndices, mesh.LinesIndices }, out joinedVertices, out joinedIndices);

                    LinesVertices = joinedVertices;
                    LinesIndices = joinedIndices;
                }
            }
            
            if (mesh.LinesControlVertices != null)
            {
                if (LinesControlVertices == null)
                {
                    LinesControlVertices = new CcPointList(mesh.LinesControlVertices);
                    LinesControlIndices = mesh.LinesControlIndices.ToList();
                }
                else
                {
                    CcPointList joinedVertices;
                    List<int> joinedIndices;
                    CcMeshHelper.JoinVerticesAndIndicesArrays(new CcPointList[] { LinesControlVertices, mesh.LinesControlVertices },
                        new List<int>[] { LinesControlIndices, mesh.LinesControlIndices }, out joinedVertices, out joinedIndices);

                    LinesControlVertices = joinedVertices;
                    LinesControlIndices = joinedIndices;
                }
            }

            // Interpolation points have no indices, so only the vertex lists are combined.
            if (mesh.PointsInterpolationVertices != null)
            {
                if (PointsInterpolationVertices == null)
                {
                    PointsInterpolationVertices = new CcPointList(mesh.PointsInterpolationVertices);
                }
                else
                {
                    CcPointList joinedVertices;
                    CcMeshHelper.JoinVerticesArray(new CcPointList[] { PointsInterpolationVertices, mesh.PointsInterpolationVertices }, out joinedVertices);
                    PointsInterpolationVertices = joinedVertices;
                }
            }
        }

        /// <summary>
        /// Fills CurveBOData only for buffers that are present; a vertex list is exported only
        /// together with its index list. The bounding box data come from the BoundingBox property,
        /// so only LinesVertices shapes it.
        /// </summary>
        public override BOData CreateBOData()
        {
            var data = new CurveBOData();

            if (LinesVertices != null && LinesIndices != null)
            {
                data.LinesVertices = LinesVertices.ToVector3Array();
                data.LinesIndices = LinesIndices.ToArray();
            }

            if (LinesControlVertices != null && LinesControlIndices != null)
            {
                data.LinesControlVertices = LinesControlVertices.ToVector3Array();
                data.LinesControlIndices = LinesControlIndices.ToArray();
            }

            if (PointsInterpolationVertices != null)
            {
                data.PointsInterpolationVertices = PointsInterpolationVertices.ToVector3Array();
            }

            BOHelper.CreateBoundingBoxData(BoundingBox, data);

            return data;
        }

        /// <summary>
        /// Exports only the curve's line buffers, with no control polygon or interpolation points.
        /// </summary>
        public HighlightBOData CreateHighlightBOData()
        {
            var data = new HighlightBOData();

            if (LinesVertices != null && LinesIndices != null)
            {
                data.LinesVertices = LinesVertices.ToVector3Array();
                data.LinesIndices = LinesIndices.ToArray();
            }

            return data;
        }

        /// <summary>
        /// Moves all three vertex lists alike. The indices stay valid because the vertex order does
        /// not change. Clearing _lineSegments makes LineSegments and Length reflect the new
        /// positions.
        /// </summary>
        public override void Translate(ref CcVector3d transVector)
        {
            if (LinesVertices != null)
            {
                LinesVertices.Translate(ref transVector);
            }
            if (LinesControlVertices != null)
            {
                LinesControlVertices.Translate(ref transVector);
            }
            if (PointsInterpolationVertices != null)
            {
                PointsInterpolationVertices.Translate(ref transVector);
            }
            _lineSegments = null;
        }

        /// <summary>
        /// Only verticesRotMatrix is used; a curve mesh stores no normals for normalsRotMatrix to
        /// act on.
        /// </summary>
        public override void Rotate(ref Matrix3 normalsRotMatrix, ref Matrix4 verticesRotMatrix)
        {
            if (LinesVertices != null)
            {
                CcMeshHelper.RotateVertices(LinesVertices, ref verticesRotMatrix);
            }
            if (LinesControlVertices != null)
            {
                CcMeshHelper.RotateVertices(LinesControlVertices, ref verticesRotMatrix);
            }
            if (PointsInterpolationVertices != null)
            {
                CcMeshHelper.RotateVertices(PointsInterpolationVertices, ref verticesRotMatrix);
            }
            _lineSegments = null;
        }

        public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (LinesVertices != null)
            {
                CcMeshHelper.ScaleVertices(LinesVertices, scaleCenter, scaleFactor);
            }
            if (LinesControlVertices != null)
            {
                CcMeshHelper.ScaleVertices(LinesControlVertices, scaleCenter, scaleFactor);
            }
            if (PointsInterpolationVertices != null)
            {
                CcMeshHelper.ScaleVertices(PointsInterpolationVertices, scaleCenter, scaleFactor);
            }
            _lineSegments = null;
        }

        public override void Transform(ref CcTMatrix tMatrix)
        {
            if (LinesVertices != null)
            {
                LinesVertices.Transform(ref tMatrix);
            }
            if (LinesControlVertices != null)
            {
                LinesControlVertices.Transform(ref tMatrix);
            }
            if (PointsInterpolationVertices != null)
            {
                PointsInterpolationVertices.Transform(ref tMatrix);
            }
            _lineSegments = null;
        }

        public PointRelation GetPointRelation(ref CcPoint3d point, double tolerance)
        {
            return CcGeometryRelationDetector.GetPointRelation(this, ref point, tolerance);
        }

        /// <summary>
        /// Stands in for the ray with a segment from ray.Position to Position + 1e9 * Direction and
        /// tests it against every index pair, including pairs that LineSegments would drop as
        /// invalid. relations gets one entry per pair, in pair order. rayParameters gets entries
        /// only for hits and stays null when nothing lies within tolerance, so the two lists are
        /// not index-aligned.
        /// </summary>
        public void IntersectsRay(CcRay ray, double tolerance, out List<RayIntersectionRelation> relations,
            out List<double> rayParameters)
        {
            rayParameters = null;
            relations = new List<RayIntersectionRelation>();

            for (var i = 0; i < LinesIndices.Count - 1; i += 2)
            {
                var index0 = LinesIndices[i];
                var index1 = LinesIndices[i + 1];

                CcPoint3d p0 = LinesVertices[index0];
                CcPoint3d p1 = LinesVertices[index1];
                var segment = new CcLineSegment(p0, p1);

                double param1, param2;
                double distance = segment.MinimumDistanceTo(
                    new CcLineSegment(ray.Position, ray.Position + 1e9 * ray.Direction), out param1,
                    out param2);

                if (distance <= tolerance)
                {
                    if (rayParameters == null)
                    {
                        rayParameters = new List<double>();
                    }
                    // param2 runs over the 1e9-long segment, so it is scaled back to the ray's own
                    // parameter.
                    rayParameters.Add(param2 * 1e9);

                    // A hit is Boundary when either closest-point parameter, on the curve segment
                    // or on the ray segment, is below tolerance; the parameters themselves are
                    // compared with tolerance.
                    if (param1 < tolerance ||  param2 < tolerance)
                    {
                        relations.Add(RayIntersectionRelation.Boundary);
                    }
                    else
                    {
                        relations.Add(RayIntersectionRelation.Inside);
                    }
                }
                else
                {
                    relations.Add(RayIntersectionRelation.Outside);
                }
            }
        }

        /// <summary>
        /// Tests every valid segment of this mesh against every valid segment of mesh with nested
        /// Parallel.ForEach, so points arrive in no fixed order and are gathered in a
        /// ConcurrentBag. Only the parameter on this mesh's segment (enrich1) is checked. With
        /// includeIntersectionsOnBoundary it must lie in [0,1]; otherwise it must lie strictly
        /// inside (0,1), which drops contacts exactly at segment ends. intersectionMesh is never
        /// null, and its PointsVertices stays null when no point is found.
        /// </summary>
        public bool IntersectsMesh(CcCurveMesh mesh, double tolerance, bool includeIntersectionsOnBoundary,
            out CcHighlightMesh intersectionMesh)
        {
            var pointsBag = new ConcurrentBag<CcPoint3d>();
            var otherSegments = mesh.LineSegments;
            Parallel.ForEach(LineSegments, line1 =>
            {
                if (line1.IsValid)
                {
                    Parallel.ForEach(otherSegments, line2 =>
                    {
                        double enrich1;
                        double enrich2;
                        // line1 != line2 keeps a segment from being tested against itself when
                        // both collections are the same cached list, as in SelfIntersects.
                        if (line2.IsValid && line1 != line2 &&
                            CcIntersection.LineLine(line1, line2, out enrich1, out enrich2, tolerance, true))
                        {
                            if (includeIntersectionsOnBoundary)
                            {
                                if (enrich1 >= 0.0 && enrich1 <= 1.0)
                                {
                                    pointsBag.Add(line1.PointAt(enrich1));
                                }
                            }
                            else if (enrich1 > 0.0 && enrich1 < 1.0)
                            {
                                pointsBag.Add(line1.PointAt(enrich1));
                            }
                        }
                    });
                }
            });

            intersectionMesh = new CcHighlightMesh();
            if (pointsBag.Count > 0)
            {
                intersectionMesh.PointsVertices = new CcPointList(pointsBag);
            }
            return pointsBag.Count > 0;
        }

        /// <summary>
        /// Runs IntersectsMesh against itself with boundary hits excluded, so neighbouring chain
        /// segments that meet at a shared vertex with enrich1 exactly 0 or 1 are not reported. A
        /// crossing of two segments is visited as both (a,b) and (b,a), so the same point can
        /// appear twice.
        /// </summary>
        public bool SelfIntersects(double tolerance, out CcHighlightMesh intersectionMesh)
        {
            return IntersectsMesh(this, tolerance, false, out intersectionMesh);
        }
    }
}
