/*
 * Classifies points and curves against points, curves, surfaces, surface meshes and solid meshes
 * within a distance tolerance, returning PointRelation or CurveRelation values.
 * GetGeneralPointRelation dispatches on ObjectType to typed overloads. These step down from
 * geometry to its mesh: curves to their CcCurveMesh segments, surfaces to boundary edges and then
 * triangles, solids to their CcSolidMesh. The solid-mesh point test first checks whether the point
 * lies on any face mesh. It then casts rays from the point and reads inside or outside from the
 * parity of crossings counted by CountIntersections. Curve tests sample the curve into points or
 * segments and combine the per-point results.
 */
using GShark.Enumerations;
using GShark.Geometry;
using GShark.Operation;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Used for detecting general relations between
    /// geometries (such as inside, outside or intersection)
    /// </summary>
    public static class CcGeometryRelationDetector
    {
        #region GENERAL METHODS
        public static PointRelation GetGeneralPointRelation(CcGeometryBase geometry, ref CcPoint3d point, double tolerance)
        {
            // A Point matches only by coincidence with its location within tolerance. An object
            // typed Point that is not a CcPoint throws ArgumentException, and object types without
            // a case throw NotImplementedException.
            switch (geometry.ObjectType)
            {
                case CcObjectType.Point:
                    var pt = geometry as CcPoint;
                    if (pt != null)
                    {
                        if (point.EpsilonEquals(pt.Location, tolerance))
                            return PointRelation.OnVertex;
                        else
                            return PointRelation.Outside;
                    }
                    throw new ArgumentException();

                case CcObjectType.Curve:
                    return GetPointRelation(geometry as CcCurve, ref point, tolerance);

                case CcObjectType.Surface:
                    return GetPointRelation(geometry as CcSurface, ref point, tolerance);

                case CcObjectType.Solid:
                    return GetPointRelation(geometry as CcSolid, ref point, tolerance);

                default:
                    throw new NotImplementedException();
            }
        }
        #endregion

        #region CURVES

        /// <summary>
        /// Determines whether the specified point lies on the curve, inside it, on its vertices or outside it
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static PointRelation GetPointRelation(CcCurve curve, ref CcPoint3d point, double tolerance)
        {
            return GetPointRelation(curve.CurveMesh, ref point, tolerance);
        }

        public static PointRelation GetPointRelation(CcCurveMesh curveMesh, ref CcPoint3d point, double tolerance)
        {
            // The end points come from the first and last line indices, so the mesh needs at least
            // one index. A point within tolerance of either end is OnVertex even if it also lies
            // on a segment.
            var startVertex = curveMesh.LinesVertices[curveMesh.LinesIndices[0]];
            var endVertex = curveMesh.LinesVertices[curveMesh.LinesIndices[curveMesh.LinesIndices.Count - 1]];
            if (point.EpsilonEquals(startVertex, tolerance) || point.EpsilonEquals(endVertex, tolerance))
                return PointRelation.OnVertex;

            // Inside here means on the curve away from its ends: any segment closer than tolerance
            // qualifies, by strict comparison, while the ends use EpsilonEquals.
            foreach (var line in curveMesh.LineSegments)
            {
                if (line.MinimumDistanceTo(point) < tolerance)
                    return PointRelation.Inside;
            }
            return PointRelation.Outside;
        }
        #endregion

        #region SURFACES

        /// <summary>
        /// Determines whether the specified point lies on the surface, inside it, or outside it
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static PointRelation GetPointRelation(CcSurface surface, ref CcPoint3d point, double tolerance)
        {
            // The outer boundary of the main brep and of every hole brep are checked, so a point
            // on a hole's rim reports OnEdge instead of reaching the mesh test.
            var surfaceBreps = new List<CcSurfaceBrep>();
            surfaceBreps.Add(surface.SurfaceBrep);
            if(surface.HasHoleSurfaces)
                surfaceBreps.AddRange(surface.HoleSurfaces.Select(h => h.SurfaceBrep));

            foreach (var brep in surfaceBreps)
            {
                foreach (var edge in brep.OuterBoundary.Edges)
                {
                    // An edge reporting Inside, meaning on the edge curve between its ends,
                    // becomes OnEdge for the surface.
                    var rel = edge.GetPointRelation(ref point, tolerance);
                    if (rel == PointRelation.OnVertex)
                        return PointRelation.OnVertex;
                    if (rel == PointRelation.Inside)
                        return PointRelation.OnEdge;
                }
            }

            // A point off every boundary is decided by the triangle mesh, which returns its own
            // relation.
            return GetPointRelation(surface.SurfaceMesh, ref point, tolerance);
            
        }

        /// <summary>
        /// Detects whether the given curve is inside the surface, intersects it or is outside it
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="curve"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static CurveRelation GetCurveRelation(CcSurface surface, CcSimpleCurve curve, double tolerance)
        {
            // Each sample point of the Normal-quality approximation counts when it lies on or
            // inside the surface.
            var approximation = curve.Approximate(SmoothingQuality.Normal, false);
            var pointsInside = 0;
            foreach (var approximationPoint in approximation)
            {
                // Copied to a local because a foreach iteration variable cannot be passed by ref.
                var checkedPoint = approximationPoint;
                var pointRelation = GetPointRelation(surface, ref checkedPoint, tolerance);
                if (pointRelation == PointRelation.OnVertex ||
                    pointRelation == PointRelation.OnEdge ||
                    pointRelation == PointRelation.Inside)
                    pointsInside++;
            }

            // Example with 12 samples: 12 hits give Inside, 2 to 11 give Intersects, and 0 or 1
            // give Outside.
            if (pointsInside == approximation.Length)
                return CurveRelation.Inside;

            if (pointsInside > 1)
                return CurveRelation.Intersects;

            return CurveRelation.Outside;
        }
        #endregion

        #region SURFACE MESHES

        /// <summary>
        /// Determines whether the specified point lies on the surface mesh, inside it, or outside it
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static PointRelation GetPointRelation(CcSurfaceMesh mesh, ref CcPoint3d point, double tolerance)
        {
            // The BVH is built on first use. Without one, triangles are scanned in order and the
            // first on-vertex, on-edge or inside result is returned.
            mesh.ConstructBvhIfNeeded();
            if (mesh.Bvh != null)
            {
                return mesh.Bvh.GetPointRelation(ref point, tolerance);
            }
            else
            {
                foreach (var tri in mesh.Triangles)
                {
                    var pointRelation = tri.GetPointRelation(ref point, tolerance);

                    if (pointRelation == PointRelation.OnVertex ||
                        pointRelation == PointRelation.OnEdge ||
                        pointRelation == PointRelation.Inside)
                        return pointRelation;
                }

                return PointRelation.Outside;
            }
        }
        #endregion

        #region SOLIDS

        /// <summary>
        /// Determines whether at least one 3d point lies inside the solid
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="points"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static bool IsAnyPointInside(CcSolid solid, IEnumerable<CcPoint3d> points, double tolerance)
        {
            // Only a strict Inside result counts; boundary or Unknown relations do not, and an
            // empty sequence yields false.
            foreach (var point in points)
            {
                var checkedPoint = point;
                var pointRelation = solid.GetPointRelation(ref checkedPoint, tolerance);
                if (pointRelation == PointRelation.Inside)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Detects whether the given point lies on the boundary, inside or is outside solid
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static PointRelation GetPointRelation(CcSolid solid, ref CcPoint3d point, double tolerance)
        {
            // Surface detection is on, so boundary points report OnVertex, OnEdge or OnSurface
            // instead of going through ray casting.
            return solid.SolidMesh.GetPointRelation(ref point, tolerance, true);
        }
        #endregion

        #region SOLID MESHES
        /// <summary>
        /// Detects whether the given curve intersects, is inside or is outside solid
        /// </summary>
        /// <param name="mesh"></param>
        /// <param name="curve"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static CurveRelation GetCurveRelation(CcSolidMesh mesh, CcCurve curve, double tolerance)
        {
            // Disjoint bounding boxes settle the result without any point or segment tests.
            if (!CcBoundingBox.Overlap(mesh.BoundingBox, curve.BoundingBox))
                return CurveRelation.Outside;

            var polyline = new CcPolyline(curve.CurveMesh.Polyline);
            var checkedPolylines = new List<CcPolyline>();

            if (!polyline.IsClosed)
            {
                checkedPolylines.Add(polyline);
            }
            else
            {
                // A closed polyline is tested as two halves. Count / 2 is integer division before
                // the cast, so for 7 points Floor and Ceiling both give 3, the halves span indices
                // 0–3 and 3–6, and they share point 3.
                var half1 = polyline.GetTrimmed(0, Math.Floor((double)(polyline.Count / 2)));
                var half2 = polyline.GetTrimmed(Math.Ceiling((double)(polyline.Count / 2)), polyline.Count - 1);
                // If either trim yields null, the relation is Unknown.
                if (half1 == null || half2 == null)
                {
                    System.Diagnostics.Debugger.Break();
                    return CurveRelation.Unknown;
                }
                checkedPolylines.Add(half1);
                checkedPolylines.Add(half2);
            }

            foreach(var checkedPolyline in checkedPolylines)
            {
                // Any vertex strictly inside the solid decides Inside; vertices on its surface get
                // on-surface relations and do not.
                for (int i = 0; i < checkedPolyline.Count; i++)
                {
                    var pt = checkedPolyline[i];
                    if (mesh.GetPointRelation(ref pt, tolerance, true) == PointRelation.Inside)
                        return CurveRelation.Inside;
                }

                // Segments are tested against the outer face meshes only. A segment entering a
                // face or touching its boundary also returns Inside, so this method returns
                // Inside, Outside or Unknown but never Intersects.
                foreach (var outerMesh in mesh.OuterSurfaceMeshes)
                {
                    for (int i = 0; i < checkedPolyline.Count - 1; i++)
                    {
                        var seg = new CcLineSegment(checkedPolyline[i], checkedPolyline[i + 1]);

                        var rel = outerMesh.IntersectsLineSegment(seg, tolerance, out List<RayIntersectionRelation> _, out List<double> _, out List<double> _, out List<double> _);
                        if (rel == RayIntersectionRelation.Inside || rel == RayIntersectionRelation.Boundary)
                            return CurveRelation.Inside;
                    }
                }
            }         
            return CurveRelation.Outside;
        }
        #endregion

        #region MESH RELATIONS

        public static PointRelation GetPointRelation(CcSolidMesh mesh, ref CcPoint3d testPoint, double tolerance, bool detectWhetherLiesOnSurface = true)
        {
            // Without outer face meshes, nothing can be classified.
            if (mesh.OuterSurfaceMeshes == null || mesh.OuterSurfaceMeshes.Count() == 0)
                return PointRelation.Unknown;

            var allSurfaceMeshes = mesh.OuterSurfaceMeshes.ToList();

            // Hole face meshes join the outer ones, so both the on-surface test and the ray
            // crossings include them.
            if (mesh.HoleSurfaceMeshes != null)
                foreach (var holeSet in mesh.HoleSurfaceMeshes)
                    allSurfaceMeshes.AddRange(holeSet);

            if (detectWhetherLiesOnSurface)
            {
                // The first face mesh reporting contact decides; OnVertex, OnEdge and OnSurface
                // pass through unchanged.
                foreach (var surfaceMesh in allSurfaceMeshes)
                {
                    var pointRelation = GetPointRelation(surfaceMesh, ref testPoint, tolerance);

                    if (pointRelation == PointRelation.OnVertex ||
                        pointRelation == PointRelation.OnEdge ||
                        pointRelation == PointRelation.OnSurface)
                        return pointRelation;
                    // A point inside a face's mesh lies on the solid's surface.
                    if (pointRelation == PointRelation.Inside)
                        return PointRelation.OnSurface;
                }
            }

            List<CcTriangle> allTriangles = new List<CcTriangle>();

            foreach (var surface in allSurfaceMeshes)
                allTriangles.AddRange(surface.Triangles);

            // Ray targets come from triangle centroids; with fewer than two triangles the loop
            // below does not run and the result is Unknown.
            var centroids = allTriangles.Select(t => t.Centroid).ToList();

            /// check along random segments between centroids + random percentage
            for (int t = 1; t < centroids.Count; t++)
            {
                // Random is seeded with the loop index, so repeated calls cast the same rays.
                // Next(10, 90) returns 10 to 89, which puts the target 10% to 89% of the way from
                // one centroid to the next.
                var percentage = new Random(t).Next(10, 90) / (double)100;
                var centroidsSegment = new CcLineSegment(centroids[t - 1], centroids[t]);
                var centroidsSegmentPoint = centroidsSegment.PointAt(percentage);
                var checkedRay = new CcRay(testPoint, (centroidsSegmentPoint - testPoint).ToUnitVector());

                /// this second part is the heart of this approach
                /// it would have probably been embeded in the CountIntersections method
                /// but it could not be debugged for intersections through edges

                var skipTriangles = new List<CcTriangle>();

                /// do not intersect boundary triangles
                if (detectWhetherLiesOnSurface)
                {
                    // Triangles reporting the test point inside, on a vertex or on an edge are
                    // left out of the crossing count.
                    foreach (var triangle in allTriangles)
                    {
                        var pointRelation = triangle.GetPointRelation(ref testPoint, tolerance);
                        if (pointRelation != PointRelation.Inside &&
                            pointRelation != PointRelation.OnVertex &&
                            pointRelation != PointRelation.OnEdge)
                        {
                            continue;
                        }

                        skipTriangles.Add(triangle);
                    }
                }

                // A count of -1 discards this ray and the next centroid pair is tried. Otherwise
                // parity decides: 3 crossings give Inside, 2 give Outside.
                var of = CountIntersections(allSurfaceMeshes, checkedRay, tolerance, skipTriangles);

                if (of >= 0)
                {
                    if (of % 2 == 0)
                        return PointRelation.Outside;
                    else
                        return PointRelation.Inside;
                }
            }

            // Every ray was discarded.
            return PointRelation.Unknown;
        }

        public static CurveRelation GetCurveRelation(CcSurfaceMesh mesh, CcCurve curve, double tolerance)
        {
            List<CcPoint3d> wholePolyline = new List<CcPoint3d>();

            // A compound curve is checked at every vertex of its mesh polyline; any other curve
            // only at its two end points.
            if (curve is CcCompoundCurve)
            {
                var cCurve = curve as CcCompoundCurve;
                wholePolyline.AddRange(cCurve.CurveMesh.Polyline);
            }
            else
            {
                wholePolyline.Add(curve.PointAtStart);
                wholePolyline.Add(curve.PointAtEnd);
            }

            // If all checked points lie on or inside the mesh, the result is Inside; if some but
            // not all do, it is Intersects.
            var checksCurveIsInside = 0;
            foreach (var vertex in wholePolyline)
            {
                var checkedVertex = vertex;
                var vertexRelation = mesh.GetPointRelation(ref checkedVertex, tolerance);
                if (vertexRelation == PointRelation.OnVertex ||
                    vertexRelation == PointRelation.OnEdge ||
                    vertexRelation == PointRelation.Inside)
                    checksCurveIsInside++;
            }

            /// curve is completely inside
            if (checksCurveIsInside == wholePolyline.Count)
                return CurveRelation.Inside;

            /// curve intersects
            if (checksCurveIsInside > 0)
            {
                return CurveRelation.Intersects;
            }

            // With no checked point inside, the curve is densified to look for segments crossing
            // the mesh. Simple curves use the Finest approximation count, and compound curves
            // reuse their mesh polyline. ToList never returns null, so Unknown arises only when a
            // compound curve's mesh has no polyline.
            List<CcPoint3d> checkerPolyline = null;
            if (curve is CcSimpleCurve)
                checkerPolyline = (curve as CcSimpleCurve).Approximate((curve as CcSimpleCurve).ApproximationSegmentsCount(SmoothingQuality.Finest), false).ToList();
            else // CcCompoundCurve
                checkerPolyline = (curve as CcCompoundCurve).CurveMesh.Polyline;

            if (checkerPolyline == null)
            {
                System.Diagnostics.Debugger.Break();
                return CurveRelation.Unknown;
            }

            // A segment crossing or touching the mesh returns Inside even though none of the
            // checked points lay on it.
            for (int i = 0; i < checkerPolyline.Count - 1; i++)
            {
                var seg = new CcLineSegment(checkerPolyline[i], checkerPolyline[i + 1]);

                List<RayIntersectionRelation> relations;
                List<double> _;
                var rel = mesh.IntersectsLineSegment(seg, tolerance, out relations, out _, out _, out _);
                if (rel == RayIntersectionRelation.Inside || rel == RayIntersectionRelation.Boundary)
                    return CurveRelation.Inside;
            }

            return CurveRelation.Outside;
        }

        #region PRIVATE
        /// <summary>
        /// Returns -1 when any surface is hit on a boundary, so the caller discards the ray rather
        /// than trusting a parity taken from a partial count. A surface the ray misses adds 0.
        /// </summary>
        private static int CountIntersections(IEnumerable<CcSurfaceMesh> surfaceMeshes, CcRay testRay, double tolerance, List<CcTriangle> skipTriangles)
        {
            // Crossings are summed over all face meshes, counting only Inside relations; an
            // Unknown relation from any surface also returns -1.
            var intersectionsCount = 0;
            foreach (var surface in surfaceMeshes)
            {
                var intersectionRelation = surface.IntersectsRay(testRay, tolerance, true, out List<RayIntersectionRelation> relations, out List<double> ts, out List<double> us, out List<double> vs, skipTriangles);

                /// on boundary => cannot check
                if (intersectionRelation == RayIntersectionRelation.Boundary)
                    return -1;

                if (intersectionRelation == RayIntersectionRelation.Unknown)
                    return -1;

                intersectionsCount += relations.Where(r => r == RayIntersectionRelation.Inside).Count();
            }

            return intersectionsCount;
        }
        #endregion
        #endregion
    }
}
