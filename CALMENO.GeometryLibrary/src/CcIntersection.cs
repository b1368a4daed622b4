using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Provides static methods for calculating the intersections between various primitive and higher-level objects.
    /// </summary>
    public static class CcIntersection
    {
        /// <summary>
        /// Calculates the intersection of two Surfaces.
        /// </summary>
        /// <param name="surfaceA"></param>
        /// <param name="surfaceB"></param>
        /// <param name="surfaceAIntersections"></param>
        /// <param name="surfaceBIntersections"></param>
        /// <returns></returns>
        public static Boolean SurfaceSurface(CcSurface surfaceA, CcSurface surfaceB,
            out IEnumerable<CcSurfaceIntersection>? surfaceAIntersections,
            out IEnumerable<CcSurfaceIntersection>? surfaceBIntersections)
        {
            // Only a pair of planar surfaces is handled; any other pair returns false with both
            // outputs null.
            surfaceAIntersections = null;
            surfaceBIntersections = null;

            // A null surfaceA is treated as not planar.
            if (surfaceA?.IsPlanar == true
                && surfaceB.IsPlanar)
            {
                return PlanarSurfacePlanarSurface(surfaceA, surfaceB, out surfaceAIntersections, out surfaceBIntersections);
            }

            return surfaceAIntersections != null
                || surfaceBIntersections != null;
        }

        /// <summary>
        /// Calculates the intersection of two planar Surfaces.
        /// </summary>
        /// <param name="surfaceA"></param>
        /// <param name="surfaceB"></param>
        /// <param name="surfaceAIntersections"></param>
        /// <param name="surfaceBIntersections"></param>
        /// <returns></returns>
        public static Boolean PlanarSurfacePlanarSurface(CcSurface surfaceA, CcSurface surfaceB,
            out IEnumerable<CcSurfaceIntersection>? surfaceAIntersections,
            out IEnumerable<CcSurfaceIntersection>? surfaceBIntersections)
        {
            surfaceAIntersections = null;
            surfaceBIntersections = null;
            // First see if the planes are equal or parallel.
            CcLineSegment intersectionSegment;
            // Non-parallel planes do give a segment here, but only the coincident case is worked
            // out, so crossing planar surfaces return false.
            if (PlanePlane(surfaceA.Plane, surfaceB.Plane,
                out intersectionSegment))
            {
                // An unset segment is how PlanePlane reports that the two planes coincide.
                if (intersectionSegment.IsUnset)
                { // Coincident so see if the curves intersect - The curves need to lie in the same plane as the surface to be intersected on.
                    // Otherwise, the boundary of the planar surface will always intersect with the other planar surface.
                    CcCompoundCurve? surfaceACompoundCurve = CcCompoundCurveCreator.Create(surfaceA.SurfaceBrep.OuterBoundary.Edges);
                    CcCompoundCurve? surfaceBCompoundCurve = CcCompoundCurveCreator.Create(surfaceB.SurfaceBrep.OuterBoundary.Edges);
                    if (surfaceACompoundCurve == null || surfaceBCompoundCurve == null)
                    {
                        // Links are resolved on both curves on every exit, including when only one
                        // of them was built.
                        surfaceACompoundCurve?.ResolveLinksAfterDecomposing();
                        surfaceBCompoundCurve?.ResolveLinksAfterDecomposing();
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                        return false;
                    }
                    bool aOnB = CurveSurface(surfaceACompoundCurve, surfaceB,
                        out IEnumerable<CcCurveIntersection>? aBCurveIntersections,
                        out IEnumerable<CcSurfaceIntersection>? aBSurfaceIntersections);
                    bool bOnA = CurveSurface(surfaceBCompoundCurve, surfaceA,
                        out IEnumerable<CcCurveIntersection>? bACurveIntersections,
                        out IEnumerable<CcSurfaceIntersection>? bASurfaceIntersections);
                    // Resolved right after the two CurveSurface calls, before the early return, so
                    // both exits leave the curves resolved.
                    surfaceACompoundCurve.ResolveLinksAfterDecomposing();
                    surfaceBCompoundCurve.ResolveLinksAfterDecomposing();
                    // Both directions must find overlap; if either boundary misses the other
                    // surface no result is produced.
                    if (!aOnB || !bOnA)
                    {
                        return false;
                    }

                    // Completed unidirectional intersections.

                    // Reconstruct both surfaces to be contained within the provided boundary curves.

                    // Output the possibly more than two surfaces.
                    List<CcCurveIntersection> allCurveIntersections = new(aBCurveIntersections);
                    allCurveIntersections.AddRange(bACurveIntersections);
                    List<CcCurve> allGeneratedCurves = new();
                    // Only pieces of curve that lie on the other surface are used to rebuild the
                    // overlap; touch points are not.
                    foreach (CcCurveIntersection_Curve item in allCurveIntersections.OfType<CcCurveIntersection_Curve>())
                    {
                        CcCurve? tin = item.TrimmedCurve;
                        if (tin != null)
                        {
                            allGeneratedCurves.Add(tin);
                        }
                    }

                    List<CcPoint> points = new();
                    List<CcSimpleCurve> simpleCurves = new();
                    foreach (CcCurve item in allGeneratedCurves)
                    {
                        if (item is CcCompoundCurve)
                        {
                            CcCompoundCurve compound = (CcCompoundCurve)item;
                            compound.ResolveLinksAfterDecomposing();
                            // Compound curves give their own vertices and segments, so the
                            // grouping below sees only simple curves.
                            points.AddRange(compound.SegmentVertices);
                            simpleCurves.AddRange(compound.SegmentCurves);
                        }
                        else
                        {
                            points.AddRange(item.CurveBrep.GetAllPoints());
                            simpleCurves.Add(item as CcSimpleCurve);
                        }
                    }
                    // Merges coincident vertices so pieces from both boundaries join up; the two
                    // outputs are not used.
                    CcGeometryOrganizer.Collapse(points, out Dictionary<CcGeometryBase, List<CcGeometryBase>> _, out HashSet<CcGeometryBase> __);

                    // Each group of connected curves bounds one overlap region, so the overlap can
                    // come out as several surfaces.
                    List<List<CcSimpleCurve>> allCurveGroups = CcSurfaceAnalyzer.DivideCurvesToStandaloneGroups(simpleCurves);
                    List<CcSurface> surfaces = new();
                    foreach (List<CcSimpleCurve> item in allCurveGroups)
                    {
                        // A group from which no surface can be built is skipped.
                        CcSurface? surface = CcSurfaceCreator.Create(item);
                        if (surface != null)
                        {
                            surfaces.Add(surface);
                        }
                    }
                    List<CcSurfaceIntersection>? surfaceAIntersectionsRes = new(), surfaceBIntersectionsRes = new();
                    foreach (CcSurface item in surfaces)
                    {
                        // Every rebuilt surface is reported for both A and B, each with the touch
                        // points found on that surface's side.
                        CcSurfaceIntersection_Surface s0 = new CcSurfaceIntersection_Surface(surfaceA, aBCurveIntersections.OfType<CcCurveIntersection_Point>(), item);
                        CcSurfaceIntersection_Surface s1 = new CcSurfaceIntersection_Surface(surfaceB, bACurveIntersections.OfType<CcCurveIntersection_Point>(), item);
                        surfaceAIntersectionsRes.Add(s0);
                        surfaceBIntersectionsRes.Add(s1);
                    }
                    surfaceAIntersections = surfaceAIntersectionsRes;
                    surfaceBIntersections = surfaceBIntersectionsRes;
                }
            }

            // True only when the coincident branch ran.
            return surfaceAIntersections != null || surfaceBIntersections != null;
        }

        /// <summary>
        /// Calculates the intersection of a Surface and a Plane.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="plane"></param>
        /// <param name="intersections"></param>
        /// <returns></returns>
        public static Boolean SurfacePlane(CcSurface surface, CcPlane plane, out IEnumerable<CcSurfaceIntersection>? intersections)
        {
            intersections = null;
            // A null surface returns false.
            if (surface is CcSurface)
            {
                if (surface.IsPlanar)
                {
                    return PlanarSurfacePlane(surface, plane, out intersections);
                }
                else if (!surface.IsPlanar)
                {
                    return NonPlanarSurfacePlane(surface, plane, out intersections);
                }
            }
            return false;
        }

        /// <summary>
        /// Calculates the intersection of a planar Surface and a Plane.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="plane"></param>
        /// <param name="intersections"></param>
        /// <returns></returns>
        public static Boolean PlanarSurfacePlane(CcSurface surface, CcPlane plane, out IEnumerable<CcSurfaceIntersection>? intersections)
        {
            intersections = null;

            // First see if the planes are equal or parallel.
            CcLineSegment intersectionSegment;
            if (PlanePlane(surface.Plane, plane,
                out intersectionSegment))
            {
                // The surface lies in the plane; this returns true with intersections still null.
                if (intersectionSegment.IsUnset)
                { // Coincident. No intersections.
                    return true;
                }

                // Secondly, see if the predicted intersection segment lays within the surface's curves.
                IEnumerable<CcCurveIntersection>? l1CurveIntersections;
                // The planes' meeting line is clipped to the surface by intersecting it with the
                // surface as a curve.
                if (CurveSurface(new CcLineCurve(intersectionSegment), surface,
                        out l1CurveIntersections,
                        out intersections))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calculates the intersection of a non-planar Surface and a Plane.
        /// </summary>
        /// <param name="surface"></param>
        /// <param name="plane"></param>
        /// <param name="intersections"></param>
        /// <returns></returns>
        public static Boolean NonPlanarSurfacePlane(CcSurface surface, CcPlane plane, out IEnumerable<CcSurfaceIntersection>? intersections)
        {
            intersections = null;

            return false;
        }

        /// <summary>
        /// Calculates the intersection of a curve and a surface.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="surfaceB"></param>
        /// <param name="curveAIntersections"></param>
        /// <param name="surfaceBIntersections"></param>
        /// <returns></returns>
        public static Boolean CurveSurface(CcCurve curveA, CcSurface surfaceB,
            out IEnumerable<CcCurveIntersection>? curveAIntersections,
            out IEnumerable<CcSurfaceIntersection>? surfaceBIntersections)
        {
            curveAIntersections = null;
            surfaceBIntersections = null;

            if (curveA is CcCurve)
            {
                if (surfaceB.IsPlanar)
                {
                    return CurvePlanarSurface(curveA, surfaceB,
                        out curveAIntersections,
                        out surfaceBIntersections);
                }
                else if (!surfaceB.IsPlanar)
                {
                    return CurveNonPlanarSurface(curveA, surfaceB,
                        out curveAIntersections,
                        out surfaceBIntersections);
                }
            }
            return false;
        }

        /// <summary>
        /// Splits curveA into the pieces that lie on surfaceB by collecting every crossing with the
        /// outer boundary edges of each sub-surface, sorting them along curveA and toggling
        /// inside/outside at each one. Example: start point inside, crossings at 0.3 and 0.7 on
        /// domain [0,1] give the pieces [0,0.3] and [0.7,1].
        /// </summary>
        static Boolean CurveSurfaceBoundary(CcCurve curveA, CcSurface surfaceB,
            out IEnumerable<CcCurveIntersection>? curveAIntersections,
            out IEnumerable<CcSurfaceIntersection>? surfaceBIntersections)
        {
            curveAIntersections = null;
            surfaceBIntersections = null;

            List<CcCurveIntersection_Point> curvePointIntersections = new List<CcCurveIntersection_Point>();
            // Keyed by the crossing instance created for curveA, so the lookups below only work
            // with the same instances taken from the ordered array, and each value is the matching
            // parameter on the boundary edge.
            Dictionary<CcCurveIntersection, CcCurveIntersection_Point> surfacePointIntersections = new Dictionary<CcCurveIntersection, CcCurveIntersection_Point>();
            foreach (var boundarySurface in surfaceB.GetAllSurfaces())
            {
                foreach (var edgeCurveB in boundarySurface.SurfaceBrep.OuterBoundary.Edges)
                {
                    IEnumerable<double> newIntersectionAs;
                    IEnumerable<double> newIntersectionBs;
                    if (CurveCurve(curveA, edgeCurveB,
                        out newIntersectionAs,
                        out newIntersectionBs,
                        -1))
                    {
                        // Both sequences come from the same CurveCurve call, so index a pairs a
                        // parameter on curveA with the one on the edge.
                        for (int a = 0; a < newIntersectionAs.Count(); a++)
                        {
                            double newIntersectionA = newIntersectionAs.ElementAt(a);
                            double newIntersectionB = newIntersectionBs.ElementAt(a);
                            var curveInta = new CcCurveIntersection_Point(curveA, newIntersectionA);
                            curvePointIntersections.Add(curveInta);
                            var curveIntb = new CcCurveIntersection_Point(edgeCurveB, newIntersectionB);
                            surfacePointIntersections[curveInta] = curveIntb;
                        }
                    }
                }
            }

            // Sort intersections and subdivide
            if (curvePointIntersections.Count == 1)
            {
                curveAIntersections = curvePointIntersections;
                surfaceBIntersections = new CcSurfaceIntersection_Point[] { new CcSurfaceIntersection_Point(surfaceB, curvePointIntersections.First().Intersection) };
                return true;
            }
            else if (curvePointIntersections.Count > 1)
            {
                CcCurveIntersection_Point[] curvePointIntersectionsOrdered =
                    curvePointIntersections.OrderBy(i => i.T).ToArray();

                // Make sure to get the starting point by retrieving the original curve intersection instead of 
                // the intersection in the B curve.
                var corPt = curveA.PointAtStart;
                // The start point decides whether the first stretch, from T0 to the first
                // crossing, is on the surface; a point on the boundary counts as inside.
                var pointRel = surfaceB.GetPointRelation(ref corPt, CcSettings.CoordinateTolerance);
                bool active = pointRel != PointRelation.Outside;

                List<CcCurveIntersection> curveAIntersectionsLocal = new();
                List<CcSurfaceIntersection> surfaceBIntersectionsLocal = new();

                // currT always holds the parameter where the current stretch began.
                double currT = curveA.Domain.T0;
                // Stays null for the first piece, because a stretch that starts at the curve's own
                // start has no boundary crossing at its start.
                CcCurveIntersection_Point? curveIntersection = null;
                foreach (var intersection in curvePointIntersectionsOrdered)
                {
                    if (active)
                    { // Trailing curve
                        CcCurveIntersection_Curve newCurveIntersection = new CcCurveIntersection_Curve(intersection.IntersectedCurve, currT, intersection.T);
                        curveAIntersectionsLocal.Add(newCurveIntersection);

                        CcCurveIntersection_Point pair = surfacePointIntersections[intersection];
                        var newSurfaceIntersection = new CcSurfaceIntersection_Curve(surfaceB, curveIntersection, pair, newCurveIntersection);
                        surfaceBIntersectionsLocal.Add(newSurfaceIntersection);
                    }
                    currT = intersection.T;
                    curveIntersection = surfacePointIntersections[intersection];
                    // Every crossing is taken to switch between inside and outside, so a tangent
                    // touch that does not cross flips every later stretch.
                    active = !active;
                }
                // Still inside after the last crossing, so the stretch from the last crossing to
                // T1 is on the surface; its boundary point is at its start only.
                if (active)
                {
                    var newCurveIntersection = new CcCurveIntersection_Curve(curvePointIntersectionsOrdered.Last().IntersectedCurve, currT, curveA.Domain.T1);
                    curveAIntersectionsLocal.Add(newCurveIntersection);
                    var pair = surfacePointIntersections[curvePointIntersectionsOrdered.Last()];
                    var newSurfaceIntersection = new CcSurfaceIntersection_Curve(surfaceB, pair, null, newCurveIntersection);
                    surfaceBIntersectionsLocal.Add(newSurfaceIntersection);
                }
                curveAIntersections = curveAIntersectionsLocal;
                surfaceBIntersections = surfaceBIntersectionsLocal;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculates the intersection of a curve and a planar surface.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="surfaceB"></param>
        /// <param name="curveAIntersections"></param>
        /// <param name="surfaceBIntersections"></param>
        /// <returns></returns>
        public static Boolean CurvePlanarSurface(CcCurve curveA, CcSurface surfaceB,
            out IEnumerable<CcCurveIntersection>? curveAIntersections,
            out IEnumerable<CcSurfaceIntersection>? surfaceBIntersections)
        {
            curveAIntersections = null;
            surfaceBIntersections = null;

            // Calculate the intersection of the curve and the surface plane.
            IEnumerable<CcCurveIntersection>? intersections;
            // The curve is first met with the surface's infinite plane, and the results are then
            // filtered against the surface itself.
            if (!CurvePlane(curveA, surfaceB.Plane, out intersections))
            {
                return false;
            }

            // This gets complicated if both shapes are in the same plane since there is no single method of computing where the curve and surface intersect.
            if (intersections.All(c => c is CcCurveIntersection_Point) == true)
            {
                List<CcCurveIntersection_Point> curveIntersectionsLocal = new List<CcCurveIntersection_Point>();
                List<CcSurfaceIntersection_Point> surfaceIntersectionsLocal = new List<CcSurfaceIntersection_Point>();
                foreach (var item in intersections.OfType<CcCurveIntersection_Point>())
                {
                    var pt = item.IntersectedCurve.PointAt(item.T);
                    PointRelation pointRelation = surfaceB.GetPointRelation(ref pt, CcSettings.CoordinateTolerance);
                    if (pointRelation != PointRelation.Outside && pointRelation != PointRelation.OutOfPlane)
                    {
                        curveIntersectionsLocal.Add(item);
                        surfaceIntersectionsLocal.Add(new CcSurfaceIntersection_Point(surfaceB, pt));
                    }
                }

                curveAIntersections = curveIntersectionsLocal;
                surfaceBIntersections = surfaceIntersectionsLocal;
                return true;
            }
            // Part of the curve lies in the plane, so its pieces are clipped against the surface
            // boundary.
            return CurveSurfaceBoundary(curveA, surfaceB, out curveAIntersections, out surfaceBIntersections);
        }

        /// <summary>
        /// Calculates the intersection of a curve and a non-planar surface.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="surfaceB"></param>
        /// <param name="curveAIntersections"></param>
        /// <param name="surfaceBIntersections"></param>
        /// <returns></returns>
        public static Boolean CurveNonPlanarSurface(CcCurve curveA, CcSurface surfaceB,
            out IEnumerable<CcCurveIntersection>? curveAIntersections,
            out IEnumerable<CcSurfaceIntersection>? surfaceBIntersections)
        {
            curveAIntersections = null;
            surfaceBIntersections = null;

            // Calculate whether any of the triangles of surfaceB (if surface is non planar) intersects the curve.
            List<CcCurveIntersection_Point> curveIntersectionsLocal = new List<CcCurveIntersection_Point>();
            List<CcSurfaceIntersection_Point> surfaceIntersectionsLocal = new List<CcSurfaceIntersection_Point>();
            // The surface is tested through its mesh triangles, so the results follow the mesh; a
            // crossing on an edge shared by two triangles can be reported twice.
            foreach (var triangle in surfaceB.SurfaceMesh.Triangles)
            {
                IEnumerable<double> curveParameters, us, vs;
                if (TriangleCurve(triangle, curveA, CcSettings.CoordinateTolerance, out curveParameters, out us, out vs))
                {
                    foreach (double curveParameter in curveParameters)
                    {
                        curveIntersectionsLocal.Add(new CcCurveIntersection_Point(curveA, curveParameter));
                        surfaceIntersectionsLocal.Add(new CcSurfaceIntersection_Point(surfaceB, curveA.PointAt(curveParameter)));
                    }
                }
            }
            if (curveIntersectionsLocal.Count > 0)
            {
                curveAIntersections = curveIntersectionsLocal;
                surfaceBIntersections = surfaceIntersectionsLocal;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculates whether there is an intersection between two Spheres and if so what shape is the intersection
        /// </summary>
        /// <param name="sphereA"></param>
        /// <param name="sphereB"></param>
        /// <param name="intersectionCircle"></param>
        /// <returns></returns>
        public static CcSphereSphereIntersection SphereSphere(CcSphere sphereA, CcSphere sphereB, out CcCircle intersectionCircle)
        {
            var res = new Rhino.Geometry.Circle();
            var sphereSphereRes = Rhino.Geometry.Intersect.Intersection.SphereSphere(sphereA, sphereB, out res);
            intersectionCircle = res;
            return (CcSphereSphereIntersection)sphereSphereRes;
        }

        /// <summary>
        /// Calculates the intersection of a Curve and a Solid.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="solidB"></param>
        /// <param name="curveAIntersections"></param>
        /// <param name="solidBIntersections"></param>
        /// <returns></returns>
        public static Boolean CurveSolid(CcCurve curveA, CcSolid solidB,
            out IEnumerable<CcCurveIntersection>? curveAIntersections,
            out IEnumerable<CcSolidIntersection>? solidBIntersections)
        {
            curveAIntersections = null;
            solidBIntersections = null;

            List<CcCurveIntersection> averageOuterCurveIntersections = new();

            Dictionary<CcCurveIntersection, CcSurfaceIntersection> curvedSurfaceResults = new();
            // Crossings with the outer faces and with every hole's faces are pooled, so toggling
            // at each of them alternates the curve between solid material and empty space.
            foreach (var item in solidB.SolidBrep.OuterBoundary.Faces)
            {
                IEnumerable<CcCurveIntersection>? curveIntersections;
                IEnumerable<CcSurfaceIntersection>? surfaceIntersections;
                if (CurveSurface(curveA, item, out curveIntersections, out surfaceIntersections))
                {
                    averageOuterCurveIntersections.AddRange(curveIntersections);
                    for (int i = 0; i < curveIntersections.Count(); i++)
                    {
                        curvedSurfaceResults[curveIntersections.ElementAt(i)] = surfaceIntersections.ElementAt(i);
                    }
                }
            }
            if (solidB.HasHoles)
            {
                foreach (var item in solidB.HoleSolids)
                {
                    foreach (var boundarySurface in item.SolidBrep.OuterBoundary.Faces)
                    {
                        IEnumerable<CcCurveIntersection>? curveIntersections;
                        IEnumerable<CcSurfaceIntersection>? surfaceIntersections;
                        if (CurveSurface(curveA, boundarySurface, out curveIntersections, out surfaceIntersections))
                        {
                            averageOuterCurveIntersections.AddRange(curveIntersections);
                            for (int i = 0; i < curveIntersections.Count(); i++)
                            {
                                curvedSurfaceResults[curveIntersections.ElementAt(i)] = surfaceIntersections.ElementAt(i);
                            }
                        }

                    }
                }
            }

            // Only point crossings toggle the state; pieces lying on a face are not used here.
            IEnumerable<CcCurveIntersection_Point> curveInts = averageOuterCurveIntersections.OfType<CcCurveIntersection_Point>();

            // Sort intersections and subdivide
            if (curveInts.Count() > 0)
            {
                CcCurveIntersection_Point[] curveInsOordered = curveInts.OrderBy(i => i.T).ToArray();
                var corPt = curveA.PointAtStart;
                // A start point on the solid's boundary counts as inside.
                bool active = !(solidB.GetPointRelation(ref corPt, CcSettings.CoordinateTolerance) == PointRelation.Outside);

                List<CcCurveIntersection> curveAIntersectionsLocal = new();
                List<CcSolidIntersection> curveBIntersectionsLocal = new();

                double currT = curveA.Domain.T0;

                foreach (var intersection in curveInsOordered)
                {
                    if (active)
                    { // Trailing curve
                        CcCurveIntersection_Curve newCurveIntersection = new CcCurveIntersection_Curve(intersection.IntersectedCurve, currT, intersection.T);
                        curveAIntersectionsLocal.Add(newCurveIntersection);

                        var newSurfaceIntersection = new CcSolidIntersection_Curve(solidB, newCurveIntersection);
                        curveBIntersectionsLocal.Add(newSurfaceIntersection);
                    }
                    // Each crossing closes the current stretch and starts the next, switching
                    // inside and outside.
                    currT = intersection.T;
                    active = !active;
                }
                // Still inside after the last crossing, so the stretch from there to T1 is kept.
                if (active)
                {
                    var newCurveIntersection = new CcCurveIntersection_Curve(curveInsOordered.Last().IntersectedCurve, currT, curveA.Domain.T1);
                    curveAIntersectionsLocal.Add(newCurveIntersection);
                    var newSurfaceIntersection = new CcSolidIntersection_Curve(solidB, newCurveIntersection);
                    curveBIntersectionsLocal.Add(newSurfaceIntersection);
                }

                curveAIntersections = curveAIntersectionsLocal;
                solidBIntersections = curveBIntersectionsLocal;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculates the intersection of a CcLineSegment and a 'CcBlock'.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="block"></param>
        /// <param name="tolerance"></param>
        /// <param name="lineParameters"></param>
        /// <returns></returns>
        public static Boolean LineBlock(CcLineSegment line, CcBlock block, Double tolerance, out CcInterval lineParameters)
        {
            // The box is axis-aligned in its own plane, so the box is rebuilt there and the line
            // is moved into that plane's coordinates before the library test.
            var box = (Rhino.Geometry.Box)block;
            var BBox = new Rhino.Geometry.BoundingBox(new Rhino.Geometry.Point3d(box.X.Min, box.Y.Min, box.Z.Min), new Rhino.Geometry.Point3d(box.X.Max, box.Y.Max, box.Z.Max));
            var changeBasis = (CcTMatrix)Rhino.Geometry.Transform.ChangeBasis(Rhino.Geometry.Plane.WorldXY, box.Plane);
            line.Transform(ref changeBasis);
            var result = new Rhino.Geometry.Interval();
            var linebox = Rhino.Geometry.Intersect.Intersection.LineBox(line, BBox, tolerance, out result);
            // The parameters are along the transformed line, which has the same parameterization
            // as the input line.
            lineParameters = result;
            return linebox;
        }

        /// <summary>
        /// Calculates if there is an intersection between a CcLine and an infinite CcCylinder.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="cylinder"></param>
        /// <param name="intersectionPoint1"></param>
        /// <param name="intersectionPoint2"></param>
        /// <returns></returns>
        public static CcLineCylinderIntersection LineCylinder(CcLineSegment line, CcCylinder cylinder, out CcPoint3d intersectionPoint1, out CcPoint3d intersectionPoint2)
        {
            var intPoint1 = new Rhino.Geometry.Point3d();
            var intPoint2 = new Rhino.Geometry.Point3d();
            var result = Rhino.Geometry.Intersect.Intersection.LineCylinder(line, cylinder, out intPoint1, out intPoint2);
            intersectionPoint1 = intPoint1;
            intersectionPoint2 = intPoint2;
            return (CcLineCylinderIntersection)result;
        }

        /// <summary>
        /// Calculates if there is an intersection between a CcLine and a CcSphere.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="sphere"></param>
        /// <param name="intersectionPoint1"></param>
        /// <param name="intersectionPoint2"></param>
        /// <returns></returns>
        public static CcLineSphereIntersection LineSphere(CcLineSegment line, CcSphere sphere, out CcPoint3d intersectionPoint1, out CcPoint3d intersectionPoint2)
        {
            var intPoint1 = new Rhino.Geometry.Point3d();
            var intPoint2 = new Rhino.Geometry.Point3d();
            var result = Rhino.Geometry.Intersect.Intersection.LineSphere(line, sphere, out intPoint1, out intPoint2);
            intersectionPoint1 = intPoint1;
            intersectionPoint2 = intPoint2;
            return (CcLineSphereIntersection)result;
        }

        /// <summary>
        /// Calculates the intersection segment of two CcPlanes.
        /// </summary>
        /// <param name="planeA"></param>
        /// <param name="planeB"></param>
        /// <param name="intersectionLine"></param>
        /// <returns></returns>
        public static Boolean PlanePlane(CcPlane planeA, CcPlane planeB, out CcLineSegment intersectionLine)
        {
            intersectionLine = CcLineSegment.Unset;
            // Parallel normals: coincident planes return true with the segment left unset,
            // distinct parallel planes return false.
            if (planeA.Normal.IsParallelTo(planeB.Normal) != CcParallelComparison.NonParallel)
            {
                if (planeA.DistanceTo(planeB.Origin) < CcSettings.CoordinateTolerance)
                {//Same plane - the intersection line stays unset.
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                var result = new Rhino.Geometry.Line();
                // For crossing planes the library supplies the meeting line.
                var intersects = Rhino.Geometry.Intersect.Intersection.PlanePlane(planeA, planeB, out result);
                intersectionLine = (CcLineSegment)result;
                return intersects;
            }
        }

        /// <summary>
        /// Calculates the intersection of three CcPlanes.
        /// </summary>
        /// <param name="planeA"></param>
        /// <param name="planeB"></param>
        /// <param name="planeC"></param>
        /// <param name="intersectionPoint"></param>
        /// <returns></returns>
        public static Boolean PlanePlanePlane(CcPlane planeA, CcPlane planeB, CcPlane planeC, out CcPoint3d intersectionPoint)
        {
            Rhino.Geometry.Point3d interPt;
            var result = Rhino.Geometry.Intersect.Intersection.PlanePlanePlane(planeA, planeB, planeC, out interPt);
            intersectionPoint = interPt;
            return result;
        }

        /// <summary>
        /// Calculates the intersection of a CcLineSegment and a CcBoundingBox.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="box"></param>
        /// <param name="tolerance"></param>
        /// <param name="lineParameters"></param>
        /// <returns></returns>
        public static Boolean LineBoundingBox(CcLineSegment line, CcBoundingBox box, Double tolerance, out CcInterval lineParameters)
        {
            var result = new Rhino.Geometry.Interval();
            var intersects = Rhino.Geometry.Intersect.Intersection.LineBox(line, box, tolerance, out result);
            lineParameters = (CcInterval)result;
            return intersects;
        }

        /// <summary>
        /// Calculates the point where a ray hits a CcBoundingBox.
        /// </summary>
        /// <param name="box"></param>
        /// <param name="rayOrigin"></param>
        /// <param name="rayDirection"></param>
        /// <param name="resultIntersection"></param>
        /// <returns></returns>
        public static bool RayBoundingBox(CcBoundingBox box, CcPoint3d rayOrigin, CcVector3d rayDirection, out CcPoint3d resultIntersection)
        {
            // Finds where a ray first hits an axis-aligned box. On each axis the origin is left
            // of, right of or between the slabs; only the faces facing the origin can be the entry
            // face.
            resultIntersection = CcPoint3d.Unset;
            QuadrantEnum[] quadrant = new QuadrantEnum[3];
            bool inside = true;
            int i;
            CcPoint3d maxT = CcPoint3d.Zero, candidatePlane = CcPoint3d.Zero;
            CcPoint3d minB = box.Min;
            CcPoint3d maxB = box.Max;

            //Find candidate planes
            for (i = 0; i < 3; ++i)
            {
                if (rayOrigin[i] < minB[i])
                {
                    quadrant[i] = QuadrantEnum.Left;
                    candidatePlane[i] = minB[i];
                    inside = false;
                }
                else if (rayOrigin[i] > maxB[i])
                {
                    quadrant[i] = QuadrantEnum.Right;
                    candidatePlane[i] = maxB[i];
                    inside = false;
                }
                else
                {
                    quadrant[i] = QuadrantEnum.Middle;
                }
            }
            // Every coordinate lies between Min and Max, so the origin itself is returned as the
            // hit.
            if (inside) //Ray origin inside volume so it must hit the volume.
            {
                resultIntersection = rayOrigin;
                return true;
            }

            //Find distance to candidate planes
            for (i = 0; i < 3; ++i)
            {
                // maxT is used only as three stored numbers. Axes where the origin is between the
                // slabs, or where the ray does not move, get -1 so they cannot win the next step.
                if ((quadrant[i] != QuadrantEnum.Middle) && !CcMath.IsZero(rayDirection[i]))
                    maxT[i] = (candidatePlane[i] - rayOrigin[i]) / rayDirection[i];
                else
                    maxT[i] = -1d;
            }

            //Get largest of maximums as the targets
            int whichPlane = 0;
            for (i = 1; i < 3; ++i)
                if (maxT[whichPlane] < maxT[i])
                    whichPlane = i;

            //Check that final values are > 0
            if (maxT[whichPlane] < 0.0)
                return false;

            //Check final candidate actually inside box
            for (i = 0; i < 3; ++i)
            {
                if (whichPlane != i)
                {
                    // The other two coordinates at that distance must fall within the box, else
                    // the ray passes beside it.
                    resultIntersection[i] = rayOrigin[i] + maxT[whichPlane] * rayDirection[i];
                    if (resultIntersection[i] < minB[i] || resultIntersection[i] > maxB[i])
                        return false;
                }
                else
                {
                    // The entry axis takes the face value directly, which avoids rounding off the
                    // face.
                    resultIntersection[i] = candidatePlane[i];
                }
            }

            return true;
        }
        private enum QuadrantEnum
        {
            Right, Left, Middle
        };

        /// <summary>
        /// Calculates the intersection of a curve and a CcPlane.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="plane"></param>
        /// <param name="intersections"></param>
        /// <returns></returns>
        public static Boolean CurvePlane(CcCurve curve, CcPlane plane, out IEnumerable<CcCurveIntersection>? intersections)
        {
            intersections = null;
            // Only line, arc, NURBS and compound curves are handled; any other curve type, or a
            // line parallel to the plane, gives false.
            if (curve is CcLineCurve)
            {
                CcCurveIntersection newIntersection;
                // The finite flag keeps only hits within the line segment.
                if (LinePlane((CcLineCurve)curve, plane, true, out newIntersection))
                {
                    intersections = new[] { newIntersection };
                    return true;
                }
            }
            else if (curve is CcCircularArcCurve)
            {
                return ArcPlane((CcCircularArcCurve)curve, plane, out intersections);
            }
            else if (curve is CcNurbsCurve)
            {
                return NurbsPlane((CcNurbsCurve)curve, plane, out intersections);
            }
            else if (curve is CcCompoundCurve)
            {
                return CompoundCurvePlane((CcCompoundCurve)curve, plane, out intersections);
            }
            return false;
        }
        /// <summary>
        /// Calculates the parameter of a line segment that intersects a CcPlane.
        /// </summary>
        /// <param name="lineOrigin"></param>
        /// <param name="lineDirection"></param>
        /// <param name="plane"></param>
        /// <param name="finiteSegment"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Boolean LinePlane(CcPoint3d lineOrigin, CcVector3d lineDirection, CcPlane plane, bool finiteSegment, out double t)
        {
            // The direction is not normalised, so t is measured in direction lengths: for a
            // segment passed as end minus start, t from 0 to 1 covers the segment.
            double denominator = CcVector3d.DotProduct(plane.Normal, lineDirection);
            if (CcMath.IsZero(denominator))
            {//The line is parallel to the plane.
                t = 0;
                return false;
            }

            double[] planeEquation = plane.GetPlaneEquation();
            double rayPlaneIntersectionParameterNumerator =
                -(CcVector3d.DotProduct(plane.Normal, new CcVector3d(lineOrigin)) + planeEquation[3]);

            // t = -(n·origin + d) / (n·direction), with d the fourth plane-equation term. Example:
            // for a plane z = 0, origin z = 2 and direction z = -4 give t = 0.5.
            t = rayPlaneIntersectionParameterNumerator / denominator;
            // With finiteSegment false, any t on the infinite line counts.
            return !finiteSegment || t >= 0 && t <= 1;
        }

        /// <summary>
        /// Calculates the parameter of a line segment that intersects a CcPlane.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="plane"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Boolean LinePlane(CcLineSegment line, CcPlane plane, bool finiteSegment, out double t)
        {
            return LinePlane(line.StartPoint, line.Direction, plane, finiteSegment, out t);
        }

        /// <summary>
        /// Calculates the parameter of a line segment that intersects a CcPlane.
        /// </summary>
        /// <param name="startPoint"></param>
        /// <param name="endPoint"></param>
        /// <param name="plane"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static Boolean LinePlane(CcPoint3d startPoint, CcPoint3d endPoint, CcPlane plane, bool finiteSegment, out double t)
        {
            return LinePlane(
                startPoint, endPoint - startPoint,
                plane, finiteSegment, out t);
        }

        /// <summary>
        /// Calculates the intersection of a CcLine and a CcPlane.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="plane"></param>
        /// <param name="intersection"></param>
        /// <returns></returns>
        public static Boolean LinePlane(CcLineCurve curve, CcPlane plane, bool finiteSegment, out CcCurveIntersection intersection)
        {
            double tolerance = CcSettings.CoordinateTolerance;
            double distanceStart = plane.DistanceTo(curve.PointAtStart);
            double distanceEnd = plane.DistanceTo(curve.PointAtEnd);
            // Both ends within the coordinate tolerance of the plane means the whole line lies in
            // it, so the full parameter range 0 to 1 is returned as a piece, not a point.
            if (Math.Abs(distanceStart) < tolerance
                && Math.Abs(distanceEnd) < tolerance)
            {
                intersection = new CcCurveIntersection_Curve(curve, 0, 1);
                return true;
            }

            double t;
            if (LinePlane(curve.LineSegment, plane, finiteSegment, out t))
            {
                intersection = new CcCurveIntersection_Point(curve, t);
                return true;
            }
            intersection = null;
            return false;
        }

        /// <summary>
        /// Calculates the intersection point of a CcRay and a CcPlane.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="plane"></param>
        /// <param name="intersection"></param>
        /// <returns></returns>
        public static Boolean RayPlane(CcRay ray, CcPlane plane, out CcPoint3d intersection)
        {
            double t;
            if (!RayPlane(ray, plane, out t))
            {
                intersection = CcPoint3d.Unset;
                return false;
            }

            intersection = new CcPoint3d(
                ray.Position.X + ray.Direction.X * t,
                ray.Position.Y + ray.Direction.Y * t,
                ray.Position.Z + ray.Direction.Z * t);
            return true;
        }

        /// <summary>
        /// Calculates the parameter of a CcRay that intersects a CcPlane.
        /// </summary>
        /// <param name="ray"></param>
        /// <param name="plane"></param>
        /// <param name="t">The parameter of the ray</param>
        /// <returns></returns>
        public static Boolean RayPlane(CcRay ray, CcPlane plane, out double t)
        {
            if (!LinePlane(ray.Position, ray.Direction, plane, false, out t))
            {//Plane and ray are parallel
                return false;
            }

            // A ray only runs forward, so a hit behind the origin (t below zero) is rejected while
            // t is still set.
            return t >= 0;
        }

        /// <summary>
        /// Calculates the intersection points of a CcCircularArcCurve and a CcPlane.
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="plane"></param>
        /// <param name="intersections"></param>
        /// <returns></returns>
        public static Boolean ArcPlane(CcCircularArcCurve curve, CcPlane plane, out IEnumerable<CcCurveIntersection>? intersections)
        {
            intersections = null;
            var arc = curve.CircularArc;
            var circle = curve.Circle;


            // Find arc intersection with plane
            double parameter1;
            double parameter2;
            CcPlaneCircleIntersection planeCircleResult = PlaneCircle(plane, circle, out parameter1, out parameter2);

            CcInterval arcDomain = arc.AngleDomain;
            // Wraps an angle into [0, 2π) before the domain test. Example: -π/2 becomes 3π/2.
            bool IsOnArc(double t)
            {
                while (t < 0.0)
                {
                    t += CcAngle.DoublePI;
                }
                while (t >= CcAngle.DoublePI)
                {
                    t -= CcAngle.DoublePI;
                }
                return arcDomain.IncludesParameter(t);
            }

            switch (planeCircleResult)
            {
                case CcPlaneCircleIntersection.Coincident:
                    // The circular arc is coincident to the plane.
                    intersections = new[] { new CcCurveIntersection_Curve(curve, curve.Domain.T0, curve.Domain.T1) };
                    return true;
                case CcPlaneCircleIntersection.Tangent:
                    // The circular arc is tangent to the plane - One intersection if on the arc.
                    if (!IsOnArc(parameter1))
                    {
                        return false;
                    }
                    intersections = new[] { new CcCurveIntersection_Point(curve, parameter1) };
                    return true;
                case CcPlaneCircleIntersection.Secant:
                    // The circle crosses this plane at two locations - Up to two intersections on the arc.
                    bool isOnArc1 = IsOnArc(parameter1);
                    bool isOnArc2 = IsOnArc(parameter2);
                    if (isOnArc1 && isOnArc2)
                    {
                        intersections = new[] {
                            new CcCurveIntersection_Point(curve, parameter1),
                            new CcCurveIntersection_Point(curve, parameter2)
                        };
                        return true;
                    }
                    else if (isOnArc1)
                    {
                        intersections = new[] {
                            new CcCurveIntersection_Point(curve, parameter1)
                        };
                        return true;
                    }
                    else if (isOnArc2)
                    {
                        intersections = new[] {
                            new CcCurveIntersection_Point(curve, parameter2)
                        };
                        return true;
                    }
                    return false;
                case CcPlaneCircleIntersection.None:
                default:
                    // The circular arc and plane do not intersect.
                    return false;
            }
        }


        /// <summary>
        /// Calculates the relationship between a CcPlane and a CcCircle.
        /// </summary>
        /// <param name="plane"></param>
        /// <param name="circle"></param>
        /// <param name="firstCircleParameter"></param>
        /// <param name="secondCircleParameter"></param>
        /// <returns></returns>
        public static CcPlaneCircleIntersection PlaneCircle(CcPlane plane, CcCircle circle, out double firstCircleParameter, out double secondCircleParameter)
        {
            firstCircleParameter = CcMath.UnsetDouble;
            secondCircleParameter = CcMath.UnsetDouble;

            // Parallel normals mean the circle's plane is parallel to or in the given plane; the
            // angle tolerance is scaled by π.
            if (plane.ZAxis.IsParallelTo(circle.Plane.ZAxis, CcSettings.ZeroTolerance * Math.PI) != CcParallelComparison.NonParallel)
            {
                // The center is within tolerance of the plane, so the whole circle lies in it.
                if (Math.Abs(plane.DistanceTo(circle.Center)) < CcSettings.ZeroTolerance)
                {
                    return CcPlaneCircleIntersection.Coincident;
                }
                return CcPlaneCircleIntersection.Parallel;
            }

            CcLineSegment circlePlaneIntersectionLine;
            if (!PlanePlane(plane, circle.Plane, out circlePlaneIntersectionLine))
            {
                return CcPlaneCircleIntersection.Parallel;
            }

            // The foot of the perpendicular from the center to the line where the two planes meet;
            // its distance to the center decides none, tangent or two crossings.
            var circlePlaneIntersectionLineParameter = circlePlaneIntersectionLine.ClosestParameter(circle.Center);
            var circlePlaneIntersectionCenter = circlePlaneIntersectionLine.PointAt(circlePlaneIntersectionLineParameter);
            var distToLinePt = circle.Center.DistanceTo(circlePlaneIntersectionCenter);
            // A distance equal to the radius within tolerance is a touch, so both parameters get
            // the same value.
            if (Math.Abs(distToLinePt - circle.Radius) < CcSettings.ZeroTolerance)
            {
                circle.ClosestParameter(circlePlaneIntersectionCenter, out firstCircleParameter);
                secondCircleParameter = firstCircleParameter;
                return CcPlaneCircleIntersection.Tangent;
            }
            if (distToLinePt > circle.Radius)
            {
                return CcPlaneCircleIntersection.None;
            }

            // Half the chord length is sqrt(r² - d²). Example: r = 5 and d = 3 put the crossings 4
            // either side of the foot point along the line.
            CcVector3d circlePlaneIntersectionVector
                = Math.Sqrt(circle.Radius * circle.Radius - distToLinePt * distToLinePt) * circlePlaneIntersectionLine.Tangent;

            if (!circle.ClosestParameter(circlePlaneIntersectionCenter + circlePlaneIntersectionVector, out firstCircleParameter))
            {
                return CcPlaneCircleIntersection.None;
            }
            if (!circle.ClosestParameter(circlePlaneIntersectionCenter - circlePlaneIntersectionVector, out secondCircleParameter))
            {
                return CcPlaneCircleIntersection.None;
            }
            return CcPlaneCircleIntersection.Secant;
        }

        /// <summary>
        /// Calculates the intersection of a nurbs curve and a plane.
        /// </summary>
        /// <param name="nurbsCurve"></param>
        /// <param name="plane"></param>
        /// <param name="intersections"></param>
        /// <returns></returns>
        public static Boolean NurbsPlane(CcNurbsCurve nurbsCurve, CcPlane plane, out IEnumerable<CcCurveIntersection>? intersections)
        {
            intersections = null;
            // A NURBS curve lying in the plane is returned as one piece covering its whole domain.
            if (nurbsCurve.IsInPlane(plane, CcSettings.CoordinateTolerance))
            {
                intersections = new[] { new CcCurveIntersection_Curve(nurbsCurve, nurbsCurve.Domain.T0, nurbsCurve.Domain.T1) };
                return true;
            }
            else
            {
                CcInterval interval = nurbsCurve.Domain;
                int FACTOR = SmoothingFactor.ConstantCurvature(SmoothingQuality.Finest);//The higher, the finer the sampling
                double ZERO_TOLERANCE = CcSettings.ZeroTolerance;//Precision for the method

                List<CcCurveIntersection> points = new();
                double t = interval.T0;
                CcPoint3d p1 = nurbsCurve.PointAt(t);
                double d1 = plane.DistanceTo(p1);

                // Samples the curve at FACTOR even steps and looks for a change of side between
                // neighbouring samples. A crossing pair that falls inside one step is missed, so a
                // finer factor finds more crossings at more cost.
                for (int i = 1; i <= FACTOR; i++)
                {
                    double u = nurbsCurve.Domain.T0 + ((nurbsCurve.Domain.T1 - nurbsCurve.Domain.T0) * i / FACTOR);
                    CcPoint3d p2 = nurbsCurve.PointAt(u);
                    double d2 = plane.DistanceTo(p2);

                    // Math.Sign returns 0 for an exact zero, so a sample lying exactly on the
                    // plane also counts as a change of sign. The size check skips steps whose
                    // distances barely differ.
                    if (Math.Sign(d1) != Math.Sign(d2) && Math.Abs(d1 - d2) > ZERO_TOLERANCE)
                    {
                        double tLeft = t;
                        double tRight = u;
                        double dLeft = d1;
                        double currT = 0, d0 = 0;
                        // Ten halvings shrink the bracket by 1024. Example: with domain [0,1] and
                        // a factor of 100 the bracket starts at 0.01 and ends near 0.0000098.
                        int MAX_ITERATIONS = 10;
                        for (int iterations = 0; iterations < MAX_ITERATIONS; iterations++)
                        {
                            currT = (tLeft + tRight) * .5;
                            CcPoint3d p0 = nurbsCurve.PointAt(currT);
                            d0 = plane.DistanceTo(p0);

                            if (Math.Abs(d0) < ZERO_TOLERANCE)
                            {
                                break;
                            }

                            // The left distance is kept current so the sign test always compares
                            // against the live left end of the bracket.
                            if (Math.Sign(dLeft) != Math.Sign(d0))
                            {
                                tRight = currT;
                            }
                            else
                            {
                                tLeft = currT;
                                dLeft = d0;
                            }
                        }

                        // If no midpoint came within ZERO_TOLERANCE, the last midpoint is used,
                        // which is within the final bracket width of the crossing.
                        points.Add(new CcCurveIntersection_Point(nurbsCurve, currT));
                    }
                    else if (Math.Abs(d2) < ZERO_TOLERANCE)
                    {
                        points.Add(new CcCurveIntersection_Point(nurbsCurve, u));
                    }

                    // The right sample becomes the left sample of the next step, so each point is
                    // evaluated only once.
                    t = u;
                    p1 = p2;
                    d1 = d2;
                }
                if (points.Count > 0)
                {
                    intersections = points;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calculates the intersection of a CompoundCurve and a CcPlane.
        /// </summary>
        /// <param name="compoundCurve"></param>
        /// <param name="plane"></param>
        /// <param name="intersections"></param>
        /// <returns></returns>
        public static Boolean CompoundCurvePlane(CcCompoundCurve compoundCurve, CcPlane plane, out IEnumerable<CcCurveIntersection>? intersections)
        {
            intersections = null;

            List<CcCurveIntersection> localIntersections = new List<CcCurveIntersection>();
            // Results of all segments are pooled as they are; their parameters stay in each
            // segment's own domain.
            foreach (var item in compoundCurve.SegmentCurves)
            {
                IEnumerable<CcCurveIntersection>? newIntersections;
                if (CurvePlane(item, plane, out newIntersections))
                {
                    if (newIntersections != null)
                    {
                        localIntersections.AddRange(newIntersections);
                    }
                }
            }
            intersections = localIntersections;
            // Returns false, but with an empty list, when no segment meets the plane.
            return localIntersections.Count > 0;
        }

        /// <summary>
        /// Calculates the CcPoint3d of intersection between a CcTriangle and a CcLineSegment.
        /// </summary>
        /// <param name="triangle"></param>
        /// <param name="curve"></param>
        /// <param name="tolerance"></param>
        /// <param name="curveParameters"></param>
        /// <param name="us"></param>
        /// <param name="vs"></param>
        /// <returns></returns>
        public static Boolean TriangleCurve(CcTriangle triangle, CcCurve curve, double tolerance,
            out IEnumerable<double> curveParameters, out IEnumerable<double> us, out IEnumerable<double> vs)
        {
            curveParameters = null;
            us = null;
            vs = null;
            // A line needs no subdivision.
            if (curve is CcLineCurve)
            {
                // A line needs no subdivision; the parameter is calculated directly where it crosses the triangle.
                double t, u, v;
                if (TriangleLine(triangle, ((CcLineCurve)curve).LineSegment, tolerance, true, out t, out u, out v) != RayIntersectionRelation.Outside)
                {
                    curveParameters = new[] { t };
                    us = new[] { u };
                    vs = new[] { v };
                    return true;
                }
                return false;
            }
            List<double> curParam = new();
            List<double> usL = new();
            List<double> vsL = new();
            if (curve is CcSimpleCurve)
            {
                // Take a piecewise approach using CreateCurveMesh
                CcLineSegment[] segments = curve.CreateCurveMesh(SmoothingQuality.Finest, CcCurveMeshLevel.Lines).Polyline.GetSegments();
                int segCount = segments.Length;
                double currSegment = 0;
                // currSegment advances by 1/segCount, so it already holds the start of the current
                // segment as a fraction of the whole polyline.
                double segmentInv = 1.0 / segCount;
                foreach (CcLineSegment segment in segments)
                {
                    double currT, currU, currV;
                    if (TriangleLine(triangle, segment, tolerance, true, out currT, out currU, out currV) != RayIntersectionRelation.Outside)
                    {
                        // Fraction along the polyline, then mapped into the curve domain. Example:
                        // 4 segments, a hit at 0.5 in the third segment gives 0.5 + 0.125 = 0.625,
                        // and with domain [0,2] the parameter is 1.25.
                        double boundedCurveParam = currSegment + currT / segCount;
                        double trimmedCurveParam = curve.Domain.T0 + (boundedCurveParam * curve.Domain.Length);
                        curParam.Add(trimmedCurveParam);
                        usL.Add(currU);
                        vsL.Add(currV);
                    }
                    currSegment += segmentInv;
                }
            }
            else
            {
                CcCompoundCurve ccc = (CcCompoundCurve)curve;
                int ccIndex = 0;
                foreach (CcSimpleCurve segment in ccc.SegmentCurves)
                {
                    IEnumerable<double> segCurveParameters, segUs, segVs;
                    if (TriangleCurve(triangle, segment, tolerance, out segCurveParameters, out segUs, out segVs))
                    {
                        foreach (double segCurParam in segCurveParameters)
                        {
                            double curveParam = ccIndex + ((ccc.SegmentOrientations[ccIndex] ? segCurParam - segment.Domain.T0 : segment.Domain.T1 - segCurParam) / segment.Domain.Length);
                            curParam.Add(curveParam);
                        }
                        usL.AddRange(segUs);
                        vsL.AddRange(segVs);
                    }
                    ccIndex++;
                }
            }
            if (curParam.Count > 0)
            {
                curveParameters = curParam;
                us = usL;
                vs = vsL;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculates the intersection point between a CcTriangle and a CcLineSegment.
        /// </summary>
        /// <param name="triangle"></param>
        /// <param name="line"></param>
        /// <param name="tolerance"></param>
        /// <param name="finiteSegments"></param>
        /// <param name="rayParameter"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static RayIntersectionRelation TriangleLine(CcTriangle triangle, CcLineSegment line, double tolerance, bool finiteSegments,
                                                out double rayParameter, out double u, out double v)
        {
            rayParameter = 0;
            u = 0;
            v = 0;
            double ZERO_TOLERANCE = CcSettings.ZeroTolerance;
            // Find vectors for two edges shape vertex.
            CcVector3d edge1 = triangle.P1 - triangle.P0;
            CcVector3d edge2 = triangle.P2 - triangle.P0;

            // Begin calculating determinant - also used to calculate U parameter.
            CcVector3d pvec = CcVector3d.CrossProduct(line.EndPoint - line.StartPoint, edge2);

            // If determinant is near zero, ray lies in plane of triangle.
            double det = CcVector3d.DotProduct(edge1, pvec);

            // A zero determinant means the line is parallel to the triangle's plane. Then only a
            // hit on an edge is looked for, and no parameter, u or v is set.
            if (CcMath.IsZero(det))
            {
                double curT1, curT2;
                if (LineLine(triangle.Edge1, line, out curT1, out curT2, tolerance, true))
                {//Line lies in plane of triangle and intersects an edge.
                    return RayIntersectionRelation.Boundary;
                }
                else if (LineLine(triangle.Edge2, line, out curT1, out curT2, tolerance, true))
                {//Line lies in plane of triangle and intersects an edge.
                    return RayIntersectionRelation.Boundary;
                }
                else if (LineLine(triangle.Edge3, line, out curT1, out curT2, tolerance, true))
                {//Line lies in plane of triangle and intersects an edge.
                    return RayIntersectionRelation.Boundary;
                }
                return RayIntersectionRelation.Outside;
            }

            // Calculate distance from vert0 to line origin.
            double invDet = 1d / det;
            CcVector3d tvec = line.StartPoint - triangle.P0;

            // Calculate U parameter and test bound for triangle.
            u = invDet * CcVector3d.DotProduct(tvec, pvec);

            if (u < -ZERO_TOLERANCE || u > 1d + ZERO_TOLERANCE)
            {
                return RayIntersectionRelation.Outside;
            }

            // Prepare to test v parameter.
            CcVector3d qvec = CcVector3d.CrossProduct(tvec, edge1);

            // Calculate V parameter and test bound for triangle.
            v = invDet * CcVector3d.DotProduct(line.EndPoint - line.StartPoint, qvec);

            double testVal = u + v;
            if (v < -ZERO_TOLERANCE || testVal > 1 + ZERO_TOLERANCE)
            {
                return RayIntersectionRelation.Outside;
            }

            // Calculate rayParameter parameter and test bound.
            double lineParameter = invDet * CcVector3d.DotProduct(edge2, qvec);

            // The direction is end minus start, so a parameter outside [0,1] lies on the extended
            // line but not on the segment.
            if (finiteSegments && (lineParameter < 0 || lineParameter > 1))//The intersection lies outside of the segment.
            {
                return RayIntersectionRelation.Outside;
            }

            rayParameter = lineParameter;
            CcPoint3d evaluatedPoint = line.PointAt(rayParameter);
            // A hit on an edge or vertex is reported as Boundary so that callers can tell a
            // crossing through the interior from a graze.
            if (triangle.IsOnBoundary(evaluatedPoint, tolerance))
            {
                return RayIntersectionRelation.Boundary;
            }
            return RayIntersectionRelation.Inside;
        }

        /// <summary>
        /// Calculates if there is an intersection between a CcTriangle and a CcRay.
        /// </summary>
        /// <param name="triangle"></param>
        /// <param name="ray"></param>
        /// <param name="checkOppositeDirection"></param>
        /// <param name="tolerance"></param>
        /// <param name="rayParameter"></param>
        /// <param name="u"></param>
        /// <param name="v"></param>
        /// <returns></returns>
        public static RayIntersectionRelation TriangleRay(CcTriangle triangle, CcRay ray, bool checkOppositeDirection, double tolerance,
                                                out double rayParameter, out double u, out double v)
        {
            rayParameter = 0;
            u = 0;
            v = 0;
            double ZERO_TOLERANCE = CcSettings.ZeroTolerance;
            // Find vectors for two edges shape vertex.
            CcVector3d edge1 = triangle.P1 - triangle.P0;
            CcVector3d edge2 = triangle.P2 - triangle.P0;

            // Begin calculating determinant - also used to calculate U parameter.
            CcVector3d pvec = CcVector3d.CrossProduct(ray.Direction, edge2);

            // If determinant is near zero, ray lies in plane of triangle.
            double det = CcVector3d.DotProduct(edge1, pvec);

            // A zero determinant means the ray is parallel to the triangle, so it can only meet an
            // edge, and only when its origin lies in the triangle's plane.
            if (CcMath.IsZero(det))
            {//The ray is parallel to the triangle; it can only hit an edge if its origin lies in the plane of the triangle.
                CcPlane trianglePlane = CcPlane.CreateFromXY(triangle.P0, triangle.P1 - triangle.P0, triangle.P2 - triangle.P0);
                if (trianglePlane.IsValid && CcMath.IsZero(trianglePlane.DistanceTo(ray.Position)))
                {
                    RayIntersectionRelation relation0;
                    if (LineRay(triangle.Edge1, ray, tolerance, out relation0))
                    {//Line lies in plane of triangle and intersects an edge.
                        return RayIntersectionRelation.Boundary;
                    }

                    RayIntersectionRelation relation1;
                    if (LineRay(triangle.Edge2, ray, tolerance, out relation1))
                    {//Line lies in plane of triangle and intersects an edge.
                        return RayIntersectionRelation.Boundary;
                    }

                    RayIntersectionRelation relation2;
                    if (LineRay(triangle.Edge3, ray, tolerance, out relation2))
                    {//Line lies in plane of triangle and intersects an edge.
                        return RayIntersectionRelation.Boundary;
                    }
                }
                return RayIntersectionRelation.Outside;
            }

            // Calculate distance from vert0 to ray origin.
            double invDet = 1d / det;
            CcVector3d tvec = ray.Position - triangle.P0;

            // Calculate U parameter and test bound for triangle.
            u = invDet * CcVector3d.DotProduct(tvec, pvec);
            if (u < -ZERO_TOLERANCE || u > 1d + ZERO_TOLERANCE)
            {
                return RayIntersectionRelation.Outside;
            }

            // Prepare to test v parameter.
            CcVector3d qvec = CcVector3d.CrossProduct(tvec, edge1);

            // Calculate V parameter and test bound for triangle.
            v = invDet * CcVector3d.DotProduct(ray.Direction, qvec);

            double testVal = u + v;
            if (v < -ZERO_TOLERANCE || testVal > 1 + ZERO_TOLERANCE)
            {
                return RayIntersectionRelation.Outside;
            }

            // Calculate rayParameter parameter and test bound
            double parameter = invDet * CcVector3d.DotProduct(edge2, qvec);
            // With checkOppositeDirection set, hits behind the ray origin are kept with a negative
            // parameter.
            if (!checkOppositeDirection && parameter < -ZERO_TOLERANCE)
            {
                return RayIntersectionRelation.Outside;
            }

            rayParameter = parameter;
            CcPoint3d evaluatedPoint = ray.PointAt(rayParameter);
            if (triangle.IsOnBoundary(evaluatedPoint, tolerance))
            {
                return RayIntersectionRelation.Boundary;
            }
            return RayIntersectionRelation.Inside;
        }

        /// <summary>
        /// Calculates the intersection of two curves.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean CurveCurve(CcCurve curveA, CcCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance = -1)
        {
            t1s = null;
            t2s = null;
            // Any negative tolerance, including the default -1, means CcSettings.ZeroTolerance.
            tolerance = tolerance < 0 ? CcSettings.ZeroTolerance : tolerance;
            // Dispatches on both concrete curve types. Any pair not listed, and any null curve,
            // falls through to false with both outputs null.
            switch (curveA)
            {
                case CcLineCurve:
                    {
                        CcLineCurve line = (CcLineCurve)curveA;
                        switch (curveB)
                        {
                            case CcLineCurve:
                                {
                                    double t1, t2;
                                    bool finiteSegments = true;
                                    bool hasIntersection = LineLine(line.LineSegment, ((CcLineCurve)curveB).LineSegment, out t1, out t2, tolerance, finiteSegments);
                                    if (hasIntersection)
                                    {
                                        t1s = new[] { t1 };
                                        t2s = new[] { t2 };
                                    }
                                    return hasIntersection;
                                }
                            case CcCircularArcCurve:
                                return LineArc(line, (CcCircularArcCurve)curveB, out t1s, out t2s, tolerance);
                            case CcNurbsCurve:
                                return LineNurbs(line, (CcNurbsCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolylineCurve:
                                return LinePolyline(line, (CcPolylineCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolyCurve:
                                return LinePolyCurve(line, (CcPolyCurve)curveB, out t1s, out t2s, tolerance);
                        }
                        break;
                    }
                case CcCircularArcCurve:
                    {
                        CcCircularArcCurve arc = (CcCircularArcCurve)curveA;
                        switch (curveB)
                        {
                            case CcLineCurve:
                                return ArcLine(arc, (CcLineCurve)curveB, out t1s, out t2s, tolerance);
                            case CcCircularArcCurve:
                                return ArcArc(arc, (CcCircularArcCurve)curveB, out t1s, out t2s, tolerance);
                            case CcNurbsCurve:
                                return ArcNurbs(arc, (CcNurbsCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolylineCurve:
                                return ArcPolyline(arc, (CcPolylineCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolyCurve:
                                return ArcPolyCurve(arc, (CcPolyCurve)curveB, out t1s, out t2s, tolerance);
                        }
                        break;
                    }
                case CcNurbsCurve:
                    {
                        CcNurbsCurve nurbs = (CcNurbsCurve)curveA;
                        switch (curveB)
                        {
                            case CcLineCurve:
                                return NurbsLine(nurbs, (CcLineCurve)curveB, out t1s, out t2s, tolerance);
                            case CcCircularArcCurve:
                                return NurbsArc(nurbs, (CcCircularArcCurve)curveB, out t1s, out t2s, tolerance);
                            case CcNurbsCurve:
                                return NurbsNurbs(nurbs, (CcNurbsCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolylineCurve:
                                return NurbsPolyline(nurbs, (CcPolylineCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolyCurve:
                                return NurbsPolyCurve(nurbs, (CcPolyCurve)curveB, out t1s, out t2s, tolerance);
                        }
                        break;
                    }
                case CcPolylineCurve:
                    {
                        CcPolylineCurve polyline = (CcPolylineCurve)curveA;
                        switch (curveB)
                        {
                            case CcLineCurve:
                                return PolylineLine(polyline, (CcLineCurve)curveB, out t1s, out t2s, tolerance);
                            case CcCircularArcCurve:
                                return PolylineArc(polyline, (CcCircularArcCurve)curveB, out t1s, out t2s, tolerance);
                            case CcNurbsCurve:
                                return PolylineNurbs(polyline, (CcNurbsCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolylineCurve:
                                return PolylinePolyline(polyline, (CcPolylineCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolyCurve:
                                return PolylinePolyCurve(polyline, (CcPolyCurve)curveB, out t1s, out t2s, tolerance);
                        }
                        break;
                    }
                case CcPolyCurve:
                    {
                        CcPolyCurve polyCurve = (CcPolyCurve)curveA;
                        switch (curveB)
                        {
                            case CcLineCurve:
                                return PolyCurveLine(polyCurve, (CcLineCurve)curveB, out t1s, out t2s, tolerance);
                            case CcCircularArcCurve:
                                return PolyCurveArc(polyCurve, (CcCircularArcCurve)curveB, out t1s, out t2s, tolerance);
                            case CcNurbsCurve:
                                return PolyCurveNurbs(polyCurve, (CcNurbsCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolylineCurve:
                                return PolyCurvePolyline(polyCurve, (CcPolylineCurve)curveB, out t1s, out t2s, tolerance);
                            case CcPolyCurve:
                                return PolyCurvePolyCurve(polyCurve, (CcPolyCurve)curveB, out t1s, out t2s, tolerance);
                        }
                        break;
                    }
            }
            return false;
        }

        /// <summary>
        /// Calculates the intersection of a CcSimpleCurve and a CcPolyCurve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean SimpleCurvePolyCurve(CcSimpleCurve curveA, CcPolyCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s,
            double tolerance)
        {
            List<double> ptsA = new List<double>();
            List<double> ptsB = new List<double>();
            for (int i = 0; i < curveB.SegmentCurves.Count; i++)
            {
                CcSimpleCurve segmentCurve = curveB.SegmentCurves[i];

                IEnumerable<double> curveAs, curveBs;
                if (CurveCurve(curveA, segmentCurve,
                    out curveAs, out curveBs,
                    tolerance))
                {
                    ptsA.AddRange(curveAs);

                    foreach (var item in curveBs)
                    {
                        // Segment index plus the position along that segment in curveB's direction,
                        // so the integer part tells which segment of curveB was hit.
                        ptsB.Add(i + ((curveB.SegmentOrientations[i] ? item - segmentCurve.Domain.T0 : segmentCurve.Domain.T1 - item) / segmentCurve.Domain.Length));
                    }
                }
            }
            if (ptsA.Count > 0)
            {
                t1s = ptsA;
                t2s = ptsB;
                return true;
            }
            t1s = null;
            t2s = null;
            return false;
        }

        /// <summary>
        /// Calculates the intersection of a CcSimpleCurve and a CcPolylineCurve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean SimpleCurvePolylineCurve(CcSimpleCurve curveA, CcPolylineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            // curveA is replaced by a fine polyline, so its parameters are approximate; curveB is
            // used as it is.
            CcPolyline polyline = curveA.CreateCurveMesh(SmoothingQuality.Fine, CcCurveMeshLevel.Lines).Polyline;
            CcPolyline curveBPolyline = curveB.Polyline;
            CcLineSegment[] segmentsA = polyline.GetSegments();
            CcLineSegment[] segmentsB = curveBPolyline.GetSegments();

            IEnumerable<double> curveAs, curveBs;
            if (PolylinePolyline(polyline, curveBPolyline,
                out curveAs, out curveBs,
                tolerance))
            {
                List<double> curveParamsA = new();
                foreach (var item in curveAs)
                {
                    // Polyline position (segment index plus fraction) divided by the segment count
                    // gives a fraction, then mapped into the domain. Example: 8 segments, position
                    // 2.4, domain [0,4] give 0 + 4 × 0.3 = 1.2.
                    curveParamsA.Add(curveA.Domain.T0 + (curveA.Domain.Length * (item / (double)polyline.SegmentCount)));
                }
                t1s = curveParamsA;
                t2s = curveBs;
                return true;
            }
            t1s = null;
            t2s = null;
            return false;
        }

        /// <summary>
        /// Calculates the intersection of two CcCompoundCurves.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean CompoundCurveCompoundCurve(CcCompoundCurve curveA, CcCompoundCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            List<CcSimpleCurve> curveAsegments = curveA.SegmentCurves;
            List<CcSimpleCurve> curveBsegments = curveB.SegmentCurves;

            List<double> curveAparams = new();
            List<double> curveBparams = new();
            for (int z = 0; z < curveAsegments.Count; z++)
            {
                CcSimpleCurve curveAsegment = curveAsegments[z];

                for (int v = 0; v < curveBsegments.Count; v++)
                {

                    CcSimpleCurve curveBsegment = curveBsegments[v];

                    IEnumerable<double> curveAitems, curveBitems;
                    if (CurveCurve(curveAsegment, curveBsegment,
                        out curveAitems, out curveBitems,
                        tolerance))
                    {
                        foreach (var item in curveAitems)
                        {
                            // Each hit becomes segment index plus its fraction within that
                            // segment, in the compound direction. Example: in forward segment 2
                            // with domain [1,3], t = 2.5 gives 2 + 0.75 = 2.75 (2.25 if reversed).
                            curveAparams.Add(z + ((curveA.SegmentOrientations[z] ? item - curveAsegment.Domain.T0 : curveAsegment.Domain.T1 - item) / curveAsegment.Domain.Length));
                        }
                        foreach (var item in curveBitems)
                        {
                            curveBparams.Add(v + ((curveB.SegmentOrientations[v] ? item - curveBsegment.Domain.T0 : curveBsegment.Domain.T1 - item) / curveBsegment.Domain.Length));
                        }
                    }
                }
            }

            if (curveAparams.Count > 0)
            {
                t1s = curveAparams;
                t2s = curveBparams;
                return true;
            }
            t1s = null;
            t2s = null;
            return false;
        }

        /// <summary>
        /// Calculates the intersection of two segmented curves.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean SegmentedCurveSegmentedCurve(CcSimpleCurve curveA, CcSimpleCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            // Both curves are replaced by fine polylines, so both sets of parameters are
            // approximate.
            CcPolyline polylineA = curveA.CreateCurveMesh(SmoothingQuality.Fine, CcCurveMeshLevel.Lines).Polyline;
            CcPolyline polylineB = curveB.CreateCurveMesh(SmoothingQuality.Fine, CcCurveMeshLevel.Lines).Polyline;
            polylineA.GetSegments();
            polylineB.GetSegments();
            IEnumerable<double> curveAs, curveBs;
            if (PolylinePolyline(polylineA, polylineB,
                out curveAs, out curveBs,
                tolerance))
            {
                List<double> curveParamsA = new List<double>();
                List<double> curveParamsB = new List<double>();
                foreach (double item in curveAs)
                {
                    // Same mapping as for curveA, polyline position over segment count, into each
                    // curve's own domain.
                    curveParamsA.Add(curveA.Domain.T0 + (curveA.Domain.Length * (item / (double)polylineA.SegmentCount)));
                }
                foreach (double item in curveBs)
                {
                    curveParamsB.Add(curveB.Domain.T0 + (curveB.Domain.Length * (item / (double)polylineB.SegmentCount)));
                }
                t1s = curveParamsA;
                t2s = curveParamsB;
                return true;
            }
            t1s = null;
            t2s = null;
            return false;
        }

        /// <summary>
        /// Calculates the intersection of two polylines.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean PolylinePolyline(CcPolyline curveA, CcPolyline curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            List<double> curveAsegments = new List<double>();
            List<double> curveBsegments = new List<double>();

            CcLineSegment[] curveALines = curveA.GetSegments();
            CcLineSegment[] curveBLines = curveB.GetSegments();
            // Tests every pair of segments, so the cost grows with the product of the segment
            // counts; a hit at a shared vertex can be reported from both neighbouring segments.
            for (int i = 0; i < curveALines.Length; i++)
            {
                for (int j = 0; j < curveBLines.Length; j++)
                {
                    double curveAT = 0;
                    double curveBT = 0;
                    bool finiteSegments = true;
                    bool hasIntersection = LineLine(curveALines[i], curveBLines[j], out curveAT, out curveBT, tolerance, finiteSegments);
                    if (hasIntersection)
                    {
                        // Segment index plus fraction, so 3.25 means a quarter of the way along
                        // the fourth segment.
                        curveAsegments.Add(i + curveAT);
                        curveBsegments.Add(j + curveBT);
                    }
                }
            }
            if (curveAsegments.Count > 0)
            {
                t1s = curveAsegments;
                t2s = curveBsegments;
                return true;
            }
            t1s = null;
            t2s = null;
            return false;
        }

        /// <summary>
        /// Calculates if the intersection between two lines in 2D.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="c"></param>
        /// <param name="d"></param>
        /// <param name="firstT"></param>
        /// <returns></returns>
        public static Boolean LineLine2d(CcPoint2d a, CcPoint2d b, CcPoint2d c, CcPoint2d d, out double firstT)
        {
            firstT = 0.0;
            // This is the 2D cross product of the two direction vectors written out; zero means
            // the segments are parallel.
            double denominator = a.X * (d.Y - c.Y) + b.X * (c.Y - d.Y) + d.X * (b.Y - a.Y) + c.X * (a.Y - b.Y);
            if (CcMath.IsZero(denominator))
            {
                // Parallel segments are only reported as touching when they are collinear and
                // overlap, and then firstT is -1, not a parameter.
                return LineLine2d_Parallel(ref a, ref b, ref c, ref d, out firstT);
            }


            double t1Numerator = a.X * (d.Y - c.Y) + c.X * (a.Y - d.Y) + d.X * (c.Y - a.Y);
            double t2Numerator = -(a.X * (c.Y - b.Y) + b.X * (a.Y - c.Y) + c.X * (b.Y - a.Y));

            double t1 = t1Numerator / denominator;
            double t2 = t2Numerator / denominator;

            // Starts true, so a crossing exactly at an end (t = 0 or 1) is accepted; only values
            // outside [0,1] reject it.
            bool success = true;
            if (0 < t1 && t1 < 1 &&
                0 < t2 && t2 < 1)
            {
                success = true;
            }
            if (0 > t1 || t1 > 1 ||
                0 > t2 || t2 > 1)
            {
                success = false;
            }
            if (success)
            {
                firstT = t1;
                return true;
            }
            return false;
        }
        static Boolean LineLine2d_Parallel(ref CcPoint2d a, ref CcPoint2d b, ref CcPoint2d c, ref CcPoint2d d, out double firstT1)
        {
            firstT1 = -1;
            if (!LineLine2d_Collinear(ref a, ref b, ref c))
            {
                return false;
            }
            /* Else the lines are collinear */

            /* Check if either point is within the segment or second line */
            if (LineLine2d_Between(ref a, ref b, ref c))
            {
                return true;
            }
            if (LineLine2d_Between(ref a, ref b, ref d))
            {
                return true;
            }
            if (LineLine2d_Between(ref c, ref d, ref a))
            {
                return true;
            }
            if (LineLine2d_Between(ref c, ref d, ref b))
            {
                return true;
            }

            return false;
        }

        static Boolean LineLine2d_Collinear(ref CcPoint2d a, ref CcPoint2d b, ref CcPoint2d c)
        {
            return LineLine2d_AreaSign(ref a, ref b, ref c) == 0;
        }
        static Boolean LineLine2d_Between(ref CcPoint2d a, ref CcPoint2d b, ref CcPoint2d c)
        {
            /* If ab not vertical check betweenness on x; else on y. */
            if (a.X != b.X)
            {
                return
                    ((a.X <= c.X) && (c.X <= b.X)) || ((a.X >= c.X) && (c.X >= b.X));
            }
            else
            {
                return
                    ((a.Y <= c.Y) && (c.Y <= b.Y)) || ((a.Y >= c.Y) && (c.Y >= b.Y));
            }
        }
        static Int32 LineLine2d_AreaSign(ref CcPoint2d a, ref CcPoint2d b, ref CcPoint2d c)
        {
            double area2;

            // Twice the signed area of triangle abc. Values within ZeroTolerance of zero count as
            // collinear. Example: a(0,0), b(1,0), c(0.4,0.4) gives 0.4, which is not collinear.
            area2 = (b[0] - a[0]) * (double)(c[1] - a[1]) - (c[0] - a[0]) * (double)(b[1] - a[1]);

            if (area2 > CcSettings.ZeroTolerance)
            {
                return 1;
            }
            else if (area2 < -CcSettings.ZeroTolerance)
            {
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Calculates the intersection parameters of two segments.
        /// </summary>
        /// <param name="segment1"></param>
        /// <param name="segment2"></param>
        /// <param name="t1"></param>
        /// <param name="t2"></param>
        /// <param name="tolerance"></param>
        /// <param name="finiteSegments"></param>
        /// <returns></returns>
        public static Boolean LineLine(CcLineSegment segment1, CcLineSegment segment2,
            out double t1, out double t2, double tolerance, bool finiteSegments)
        {
            t1 = CcMath.UnsetDouble;
            t2 = CcMath.UnsetDouble;

            // Calculate the two vectors
            CcVector3d vec0 = segment1.EndPoint - segment1.StartPoint;
            CcVector3d vec1 = segment2.EndPoint - segment2.StartPoint;

            CcPoint3d interSection1, interSection2;
            if (!LineLine(
                segment1.StartPoint, vec0,
                segment2.StartPoint, vec1,
                out interSection1, out interSection2,
                tolerance))
            {
                return false;
            }

            // A negative tolerance means CcSettings.ZeroTolerance.
            double matchTolerance = tolerance < 0 ? CcSettings.ZeroTolerance : tolerance;

            // The two closest points must nearly meet, otherwise the lines pass each other in 3D.
            if (interSection1.DistanceTo(interSection2) > matchTolerance)
            {
                return false;
            }

            t1 = segment1.ClosestParameter(interSection1);
            t2 = segment2.ClosestParameter(interSection2);

            // Endpoints count as hits: parameters exactly 0 or 1 are accepted.
            if (finiteSegments)
            {
                if (t1 >= 0 && t1 <= 1 && t2 >= 0 && t2 <= 1)
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calculates the intersection parameters of two segments.
        /// </summary>
        /// <param name="line1Point1"></param>
        /// <param name="line1Point2"></param>
        /// <param name="line2Point1"></param>
        /// <param name="line2Point2"></param>
        /// <param name="intersection1"></param>
        /// <param name="intersection2"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean LineLine(CcPoint3d line1Point1, CcPoint3d line1Point2,
                CcPoint3d line2Point1, CcPoint3d line2Point2,
                out CcPoint3d intersection1, out CcPoint3d intersection2,
                double tolerance)
        {
            return LineLine(
                line1Point1,
                line1Point2 - line1Point1,
                line2Point1,
                line2Point2 - line2Point1,
                out intersection1,
                out intersection2,
                tolerance);
        }

        /// <summary>
        /// Calculates if the intersection between the two lines.
        /// </summary>
        /// <param name="line1Position"></param>
        /// <param name="line1Direction"></param>
        /// <param name="line2Position"></param>
        /// <param name="line2Direction"></param>
        /// <param name="intersection1"></param>
        /// <param name="intersection2"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean LineLine(CcPoint3d line1Position, CcVector3d line1Direction,
            CcPoint3d line2Position, CcVector3d line2Direction,
            out CcPoint3d intersection1, out CcPoint3d intersection2,
            double tolerance)
        {
            // Finds the closest points between two infinite lines P + tEins·A and Q + tTwo·B. They
            // are a true crossing only when the caller finds them within tolerance of each other.
            double Px = line1Position.X;
            double Py = line1Position.Y;
            double Pz = line1Position.Z;
            double Qx = line2Position.X;
            double Qy = line2Position.Y;
            double Qz = line2Position.Z;
            double Ax = line1Direction.X;
            double Ay = line1Direction.Y;
            double Az = line1Direction.Z;
            double Bx = line2Direction.X;
            double By = line2Direction.Y;
            double Bz = line2Direction.Z;

            // Calculate P-Q
            double PminQx = Px - Qx;
            double PminQy = Py - Qy;
            double PminQz = Pz - Qz;

            double ZählerTTwoUndABMalAPlusDminusCMalA = PminQx * Bx + PminQy * By + PminQz * Bz;
            double B_mal_A = Bx * Ax + By * Ay + Bz * Az;
            double ZählerTEinsUndABMalBPlusDminusCMalA = PminQx * Ax + PminQy * Ay + PminQz * Az;
            double QuadratBLaenge = Bx * Bx + By * By + Bz * Bz;
            // This is |A|²|B|² - (A·B)², which is zero for parallel directions. The threshold is
            // absolute, so very short direction vectors can be treated as parallel.
            double NennerTEins = (Ax * Ax + Ay * Ay + Az * Az) * QuadratBLaenge - B_mal_A * B_mal_A;

            //Parallel lines have no single intersection.
            if (NennerTEins < CcSettings.ZeroTolerance / 100)
            {
                var ptEmpty = CcPoint3d.Unset;
                intersection2 = intersection1 = ptEmpty;
                return false;
            }

            double tEins = (ZählerTTwoUndABMalAPlusDminusCMalA * B_mal_A - ZählerTEinsUndABMalBPlusDminusCMalA * QuadratBLaenge) / NennerTEins;
            // tTwo follows from tEins by the condition that the join between the two closest
            // points is at right angles to B.
            double tTwo = (ZählerTTwoUndABMalAPlusDminusCMalA + B_mal_A * tEins) / QuadratBLaenge;

            intersection1 = new CcPoint3d(
                Px + tEins * Ax,
                Py + tEins * Ay,
                Pz + tEins * Az);
            intersection2 = new CcPoint3d(
                Qx + tTwo * Bx,
                Qy + tTwo * By,
                Qz + tTwo * Bz);
            return true;
        }

        /// <summary>
        /// Makes sure each line segment starts/ends with a point.
        /// </summary>
        /// <param name="line1Point1"></param>
        /// <param name="line1Point2"></param>
        /// <param name="line2Point1"></param>
        /// <param name="line2Point2"></param>
        /// <param name="intersection1"></param>
        /// <param name="intersection2"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean LineLine_Strict(CcPoint3d line1Point1, CcPoint3d line1Point2,
            CcPoint3d line2Point1, CcPoint3d line2Point2,
            double tolerance,
            out CcPoint3d intersection1, out CcPoint3d intersection2)
        {
            if (!LineLine(line1Point1, line1Point2,
                line2Point1, line2Point2,
                out intersection1, out intersection2,
                tolerance))
            {
                return false;
            }

            double matchTolerance = tolerance < 0 ? CcSettings.ZeroTolerance : tolerance;
            if (intersection1.DistanceTo(intersection2) > matchTolerance)
            {
                return false;
            }

            CcLineSegment testLine = new CcLineSegment(line1Point1, line1Point2);
            double testLineParameter = testLine.ClosestParameter(intersection1);
            // Unlike LineLine, a crossing within ZeroTolerance of either end of either segment is
            // rejected, so only crossings in the interiors count.
            if (testLineParameter <= CcSettings.ZeroTolerance
                || testLineParameter >= 1 - CcSettings.ZeroTolerance)
            {
                return false;
            }
            testLine = new CcLineSegment(line2Point1, line2Point2);
            testLineParameter = testLine.ClosestParameter(intersection2);
            if (testLineParameter <= CcSettings.ZeroTolerance
                || testLineParameter >= 1 - CcSettings.ZeroTolerance)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Calculates the intersection of a CcLineSegment and a CcRay.
        /// </summary>
        /// <param name="lineSegment"></param>
        /// <param name="ray"></param>
        /// <param name="tolerance"></param>
        /// <param name="relation"></param>
        /// <returns></returns>
        public static Boolean LineRay(CcLineSegment lineSegment, CcRay ray, double tolerance, out RayIntersectionRelation relation)
        {
            CcPoint3d interSection1, interSection2;

            if (!LineLine(
                lineSegment.StartPoint, lineSegment.EndPoint,
                ray.Position, ray.Position + ray.Direction,
                out interSection1,
                out interSection2,
                tolerance))
            {
                relation = RayIntersectionRelation.Outside;
                return false;
            }

            double matchTolerance = tolerance < 0 ? CcSettings.ZeroTolerance : tolerance;

            if (interSection1.DistanceTo(interSection2) > matchTolerance)
            {
                relation = RayIntersectionRelation.Outside;
                return false;
            }

            double segmentTestParameter = lineSegment.ClosestParameter(interSection1);
            if (segmentTestParameter < 0 || segmentTestParameter > 1)
            {
                relation = RayIntersectionRelation.Outside;
                return false;
            }

            //The result of LineLine means both line intersections are within the specified tolerance but that does not
            //guarantee the intersection lies on the ray.
            //So, we need to check if the exact intersection lies outside the domain along the ray.
            double interSectionTestParameter;

            // Each closest point is checked on the ray; a negative parameter lies behind the
            // origin.
            interSectionTestParameter = ray.ClosestParameter(interSection1);

            if (interSectionTestParameter < 0)
            {
                relation = RayIntersectionRelation.Outside;
                return false;
            }
            else if (interSectionTestParameter == 0)
            {
                relation = RayIntersectionRelation.Boundary;
                return true;
            }

            interSectionTestParameter = ray.ClosestParameter(interSection2);
            if (interSectionTestParameter < 0)
            {
                relation = RayIntersectionRelation.Outside;
                return false;
            }
            else if (interSectionTestParameter == 0)
            {
                relation = RayIntersectionRelation.Boundary;
                return true;
            }

            relation = RayIntersectionRelation.Inside;
            return true;
        }

        /// <summary>
        /// Calculates the intersection of a CcLineSegment and a CcCircle.
        /// </summary>
        /// <param name="line"></param>
        /// <param name="circle"></param>
        /// <param name="t1"></param>
        /// <param name="point1"></param>
        /// <param name="t2"></param>
        /// <param name="point2"></param>
        /// <returns></returns>
        public static CcLineCircleIntersection LineCircle(CcLineSegment line, CcCircle circle,
            out double t1, out CcPoint3d point1,
            out double t2, out CcPoint3d point2)
        {
            var res = new Rhino.Geometry.Point3d();
            var res1 = new Rhino.Geometry.Point3d();
            var resRes = Rhino.Geometry.Intersect.Intersection.LineCircle(line, circle, out t1, out res, out t2, out res1);
            point1 = res;
            point2 = res1;
            return (CcLineCircleIntersection)resRes;
        }

        /// <summary>
        /// Calculates the intersection of a curve and a circular arc.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean ArcLine(CcCircularArcCurve curveA, CcLineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            // Forwards to LineArc with the arguments and outputs in swapped order.
            return LineArc(curveB, curveA, out t2s, out t1s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a nurbs curve and a line curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean NurbsLine(CcNurbsCurve curveA, CcLineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            // Forwards to LineNurbs with the arguments and outputs in swapped order.
            return LineNurbs(curveB, curveA, out t2s, out t1s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a line curve and a nurbs curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean LineNurbs(CcLineCurve curveA, CcNurbsCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            // The NURBS curve is replaced by a fine polyline, so its parameters are approximate.
            CcCurveMesh res = curveB.CreateCurveMesh(SmoothingQuality.Fine, CcCurveMeshLevel.Lines);
            IEnumerable<double> intersections;
            if (LinePolyline(curveA, res.Polyline, out t1s, out intersections, tolerance))
            {
                List<double> trimmedCurveParameters = new();
                foreach (var i in intersections)
                {
                    int boundsCurvePtIndex = (int)i;
                    double fraction = i - boundsCurvePtIndex;
                    // The polyline has Count - 1 segments, so the position is scaled to a fraction
                    // of the whole. Example: 11 points, a hit at 3.4, domain [2,4] give 0.34 and 2
                    // + 0.34 × 2 = 2.68.
                    double boundsCurveParameter = (double)boundsCurvePtIndex / (res.Polyline.Count - 1) + fraction / (res.Polyline.Count - 1);// Allow for periodics.
                    double Minimum = curveB.Domain.Min;
                    double Maximum = curveB.Domain.Max;
                    double trimmedCurveParameter = Minimum + boundsCurveParameter * (Maximum - Minimum);
                    trimmedCurveParameters.Add(trimmedCurveParameter);
                }
                t2s = trimmedCurveParameters;
                return true;
            }

            t1s = null;
            t2s = null;
            return false;
        }

        /// <summary>
        /// Calculates the intersection of a line curve and polyline curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean PolylineLine(CcPolylineCurve curveA, CcLineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            // Forwards to LinePolyline with the arguments and outputs in swapped order.
            return LinePolyline(curveB, curveA, out t2s, out t1s, tolerance);
        }
        public static Boolean LinePolyline(CcLineCurve curveA, CcPolylineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return LinePolyline(curveA, curveB.Polyline, out t1s, out t2s, tolerance);
        }
        public static Boolean PolyCurveLine(CcPolyCurve curveA, CcLineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            // Forwards to LinePolyCurve with the arguments and outputs in swapped order.
            return LinePolyCurve(curveB, curveA, out t2s, out t1s, tolerance);
        }
        public static Boolean LinePolyCurve(CcLineCurve curveA, CcPolyCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return SimpleCurvePolyCurve(curveA, curveB, out t1s, out t2s, tolerance);
        }
        public static Boolean LinePolyline(CcLineCurve curveA, CcPolyline curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            List<double> curveAsegments = new();
            List<double> curveBsegments = new();

            CcLineSegment curveALine = curveA.LineSegment;
            CcLineSegment[] curveBLines = curveB.GetSegments();
            for (int i = 0; i < curveBLines.Length; i++)
            {
                double curveAsegment, curveBsegment;
                if (LineLine(curveALine, curveBLines[i], out curveAsegment, out curveBsegment, tolerance, true))
                {
                    curveAsegments.Add(curveAsegment);
                    // Segment index plus fraction along it.
                    curveBsegments.Add(i + curveBsegment);
                }
            }
            if (curveAsegments.Count > 0)
            {
                t1s = curveAsegments;
                t2s = curveBsegments;
                return true;
            }

            t1s = null;
            t2s = null;
            return false;
        }

        /// <summary>
        /// Calculates the intersection segment of a curve and circular arc.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean LineArc(CcLineCurve curveA, CcCircularArcCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            t1s = null;
            t2s = null;
            CcLineSegment line = curveA.LineSegment;
            CcCircularArc arc = curveB.CircularArc;
            CcCircle circle = curveB.Circle;

            double lineParameter1;
            CcPoint3d linePoint1;
            double lineParameter2;
            CcPoint3d linePoint2;
            // Find all intersections of line and circle
            CcLineCircleIntersection lineCircleResult = LineCircle(line, circle, out lineParameter1, out linePoint1, out lineParameter2, out linePoint2);
            if (lineCircleResult == CcLineCircleIntersection.None)
            {//No intersection of curves so return false
                return false;
            }
            // Both circle crossings fall outside [0,1], so neither lies on the segment.
            if ((lineParameter1 < 0 || lineParameter1 > 1) &&
                (lineParameter2 < 0 || lineParameter2 > 1))
            {//No intersections on the line so return false
                return false;
            }

            CcInterval arcDomain = arc.AngleDomain;
            bool IsOnArc(CcPoint3d pt)
            {
                var vectorTest = pt - circle.Plane.Origin;
                // The angle of the point in the circle's own plane, wrapped into [0, 2π) to match
                // the arc's angle domain.
                var projectedAngle = Math.Atan2((circle.Plane.YAxis * vectorTest), (circle.Plane.XAxis * vectorTest));
                if (projectedAngle < 0)
                {
                    projectedAngle += CcAngle.DoublePI;
                }
                return arcDomain.IncludesParameter(projectedAngle);
            }

            List<double> arcParams = new List<double>();
            List<double> lineParams = new List<double>();
            if (lineCircleResult == CcLineCircleIntersection.Single || lineCircleResult == CcLineCircleIntersection.Multiple)
            {
                if (lineParameter1 >= 0 && lineParameter1 <= 1)
                {
                    if (IsOnArc(linePoint1))
                    {
                        double arcParameter = Math.Atan2((circle.Plane.YAxis * (linePoint1 - circle.Plane.Origin)), (circle.Plane.XAxis * (linePoint1 - circle.Plane.Origin)));
                        if (arcParameter < 0)
                        {
                            arcParameter += CcAngle.DoublePI;
                        }
                        if (line.PointAt(lineParameter1).DistanceTo(arc.PointAt(arcParameter)) > tolerance)
                        {
                            return false;
                        }
                        arcParams.Add(lineParameter1);
                        lineParams.Add(arcParameter);
                    }
                }
            }
            if (lineCircleResult == CcLineCircleIntersection.Multiple)
            {
                if (lineParameter2 >= 0 && lineParameter2 <= 1)
                {
                    if (IsOnArc(linePoint2))
                    {

                        double arcParameter = Math.Atan2((circle.Plane.YAxis * (linePoint2 - circle.Plane.Origin)), (circle.Plane.XAxis * (linePoint2 - circle.Plane.Origin)));
                        if (arcParameter < 0)
                        {
                            arcParameter += CcAngle.DoublePI;
                        }
                        if (line.PointAt(lineParameter2).DistanceTo(arc.PointAt(arcParameter)) > tolerance)
                        {
                            return false;
                        }
                        lineParams.Add(arcParameter);
                        arcParams.Add(lineParameter2);
                    }
                }
            }
            if (arcParams.Count > 0)
            {
                t1s = arcParams;
                t2s = lineParams;
                return true;
            }

            return false;
        }
        public static Boolean PolyCurveArc(CcPolyCurve curveA, CcCircularArcCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return ArcPolyCurve(curveB, curveA, out t2s, out t1s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a circular arc curve and a polycurve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean ArcPolyCurve(CcCircularArcCurve curveA, CcPolyCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return SimpleCurvePolyCurve(curveA, curveB, out t1s, out t2s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a circular arc curve and a polyline curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean PolylineArc(CcPolylineCurve curveA, CcCircularArcCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return ArcPolyline(curveB, curveA, out t2s, out t1s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a circular arc curve and a polyline curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean ArcPolyline(CcCircularArcCurve curveA, CcPolylineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return SimpleCurvePolylineCurve(curveA, curveB, out t1s, out t2s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a nurbs curve and a circular arc curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean NurbsArc(CcNurbsCurve curveA, CcCircularArcCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return ArcNurbs(curveB, curveA, out t2s, out t1s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a circular arc curve and a nurbs curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean ArcNurbs(CcCircularArcCurve curveA, CcNurbsCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return SegmentedCurveSegmentedCurve(curveA, curveB, out t1s, out t2s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of two circular arc curves.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean ArcArc(CcCircularArcCurve curveA, CcCircularArcCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            t1s = null;
            t2s = null;
            CcCircularArc arcA = curveA.CircularArc;
            CcCircularArc arcB = curveB.CircularArc;
            CcCircle circleA = curveA.Circle;
            CcCircle circleB = curveB.Circle;
            // Planarity check
            if (!curveA.IsInPlane(curveB.Plane)) return false;

            CcPoint3d centerA = circleA.Plane.Origin;
            CcPoint3d centerB = circleB.Plane.Origin;
            double rA = circleA.Radius;
            double rB = circleB.Radius;

            // Calculate circle center distance - no intersection if no solutions.
            double d = centerA.DistanceTo(centerB);
            // Centres too far apart, or one circle inside the other, leave no common point.
            if (d > rA + rB + CcSettings.ZeroTolerance || d < Math.Abs(rA - rB) - CcSettings.ZeroTolerance) return false;
            // Identical circles would divide by zero below, and they have no finite set of
            // crossings, so they are rejected.
            if (d < CcSettings.ZeroTolerance && Math.Abs(rA - rB) < CcSettings.ZeroTolerance) return false; // concentric, same radius => no intersection

            // Compute the circle intersections
            double a = (rA * rA - rB * rB + d * d) / (2 * d);
            double h2 = rA * rA - a * a;

            // No real solutions => no intersection
            if (h2 < -CcSettings.ZeroTolerance)
                return false;

            double h = Math.Sqrt(Math.Max(0, h2));
            // Point P2 is on the line between centers at distance a from center A
            CcVector3d centerVector = (centerB - centerA).ToUnitVector();
            CcPoint3d p2 = centerA + (a * centerVector);

            // Vector perpendicular to centers, in the plane of intersection
            CcVector3d perpendicular = CcVector3d.CrossProduct(curveA.Plane.Normal, centerVector).ToUnitVector();

            // p3, p4: two intersection points
            CcPoint3d p3 = p2 + (perpendicular * h);
            CcPoint3d p4 = p2 - (perpendicular * h);

            List<double> circleAParameters = new List<double>();
            List<double> circleBParameters = new List<double>();

            // Helper function to add an intersection point if it lies on both arcs
            void TryAddIntersection(CcPoint3d pt)
            {
                // Project param onto Circle A
                CcVector3d vecAtoPt = pt - centerA;
                // The angle is measured in each arc's own plane axes, so each angle matches that
                // arc's own domain.
                double projectedAngleA = Math.Atan2(curveA.Plane.YAxis * vecAtoPt, curveA.Plane.XAxis * vecAtoPt);
                if (projectedAngleA < 0) projectedAngleA += CcAngle.DoublePI;
                if (!arcA.AngleDomain.IncludesParameter(projectedAngleA))
                {
                    // Ignore Point — Not in domain.
                    return;
                }

                // Project param onto Circle B
                CcVector3d vecBtoPt = pt - centerB;
                double projectedAngleB = Math.Atan2(curveB.Plane.YAxis * vecBtoPt, curveB.Plane.XAxis * vecBtoPt);
                if (projectedAngleB < 0) projectedAngleB += CcAngle.DoublePI;
                if (!arcB.AngleDomain.IncludesParameter(projectedAngleB))
                {
                    // Ignore Point — Not in domain.
                    return;
                }

                circleAParameters.Add(projectedAngleA);
                circleBParameters.Add(projectedAngleB);
            }

            TryAddIntersection(p3);

            // With h near zero the circles touch, and p4 would repeat p3.
            if (h > CcSettings.ZeroTolerance)
                TryAddIntersection(p4);

            if (circleAParameters.Count > 0)
            {
                t1s = circleAParameters;
                t2s = circleBParameters;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Calculates the intersection of two nurbs curves.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean NurbsNurbs(CcNurbsCurve curveA, CcNurbsCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return SegmentedCurveSegmentedCurve(curveA, curveB, out t1s, out t2s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a polyline curve and a nurbs curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean PolylineNurbs(CcPolylineCurve curveA, CcNurbsCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return NurbsPolyline(curveB, curveA, out t2s, out t1s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a nurbs curve and a polyline curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean NurbsPolyline(CcNurbsCurve curveA, CcPolylineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return SimpleCurvePolylineCurve(curveA, curveB, out t1s, out t2s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a polycurve curve and a nurbs curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean PolyCurveNurbs(CcPolyCurve curveA, CcNurbsCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return NurbsPolyCurve(curveB, curveA, out t2s, out t1s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a nurbs curve and a polycurve curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean NurbsPolyCurve(CcNurbsCurve curveA, CcPolyCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return SimpleCurvePolyCurve(curveA, curveB, out t1s, out t2s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of two polyline curves.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean PolylinePolyline(CcPolylineCurve curveA, CcPolylineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return PolylinePolyline(curveA.Polyline, curveB.Polyline, out t1s, out t2s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a polyline curve and a polycurve curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean PolyCurvePolyline(CcPolyCurve curveA, CcPolylineCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return PolylinePolyCurve(curveB, curveA, out t2s, out t1s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of a polyline curve and a polycurve curve.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean PolylinePolyCurve(CcPolylineCurve curveA, CcPolyCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return CompoundCurveCompoundCurve(curveA, curveB, out t1s, out t2s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of two polycurve curves.
        /// </summary>
        /// <param name="curveA"></param>
        /// <param name="curveB"></param>
        /// <param name="t1s"></param>
        /// <param name="t2s"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public static Boolean PolyCurvePolyCurve(CcPolyCurve curveA, CcPolyCurve curveB,
            out IEnumerable<double>? t1s, out IEnumerable<double>? t2s, double tolerance)
        {
            return CompoundCurveCompoundCurve(curveA, curveB, out t1s, out t2s, tolerance);
        }

        /// <summary>
        /// Calculates the intersection of two triangles.
        /// </summary>
        /// <param name="triangle1"></param>
        /// <param name="triangle2"></param>
        /// <param name="tolerance"></param>
        /// <param name="intersectionPoint"></param>
        /// <param name="intersectionLine"></param>
        /// <param name="intersectionPolygon"></param>
        /// <returns></returns>
        public static Boolean TriangleTriangle(CcTriangle triangle1, CcTriangle triangle2, double tolerance,
            out CcPoint3d? intersectionPoint, out CcLineSegment? intersectionLine, out CcPolygon? intersectionPolygon)
        {
            intersectionPoint = null;
            intersectionLine = null;
            intersectionPolygon = null;
            bool coplanarTriangles;
            double du0, du1, du2, dv0, dv1, dv2;

            CcPoint3d q = triangle1.P0, r = triangle1.P1, s = triangle1.P2, t = triangle2.P0, n = triangle2.P1, m = triangle2.P2;
            // Signed distances, each scaled by the normal's length, of the first triangle's
            // vertices from the second triangle's plane.
            CcVector3d u2 = t - m, v2 = n - m;
            CcVector3d n2 = CcVector3d.CrossProduct(u2, v2);

            du0 = CcVector3d.DotProduct(q - m, n2);
            du1 = CcVector3d.DotProduct(r - m, n2);
            du2 = CcVector3d.DotProduct(s - m, n2);
            double eps = CcSettings.ZeroTolerance;
            // Near-zero distances are snapped to zero, so a vertex touching the plane is handled
            // as lying in it, not as a crossing.
            if (Math.Abs(du0) < eps) du0 = 0.0;
            if (Math.Abs(du1) < eps) du1 = 0.0;
            if (Math.Abs(du2) < eps) du2 = 0.0;
            // coplanarity robustness check
            if (du0 * du1 > 0.0 && du0 * du2 > 0.0) return false;
            CcVector3d u1 = r - q, v1 = s - q;
            CcVector3d n1 = CcVector3d.CrossProduct(u1, v1);
            dv0 = CcVector3d.DotProduct(t - s, n1);
            dv1 = CcVector3d.DotProduct(n - s, n1);
            dv2 = CcVector3d.DotProduct(m - s, n1);
            if (Math.Abs(dv0) < eps) dv0 = 0.0;
            if (Math.Abs(dv1) < eps) dv1 = 0.0;
            if (Math.Abs(dv2) < eps) dv2 = 0.0;
            // coplanarity robustness check
            if (dv0 * dv1 > 0.0 && dv0 * dv2 > 0.0) return false;

            CcPoint3d a = CcPoint3d.Unset, c = CcPoint3d.Unset;
            bool intersects;
            // The branches reorder the vertices so that the lone vertex on its side of the plane
            // comes first, which is the order the segment routine expects. The swapped dv
            // arguments follow the swapped second-triangle vertices.
            if (du0 > 0.0)
            {
                if (du1 > 0.0)
                {
                    intersects = triangleTriangleIntersection3d(
                        s, q, r, t, m, n, n1, n2,
                        dv0, dv2, dv1,
                        out coplanarTriangles, out a, out c);
                }
                else if (du2 > 0.0)
                {
                    intersects = triangleTriangleIntersection3d(
                        r, s, q, t, m, n, n1, n2,
                        dv0, dv2, dv1,
                        out coplanarTriangles, out a, out c);
                }
                else
                {
                    intersects = triangleTriangleIntersection3d(
                        q, r, s, t, n, m, n1, n2,
                        dv0, dv1, dv2,
                        out coplanarTriangles, out a, out c);
                }
            }
            else if (du0 < 0.0)
            {
                if (du1 < 0.0)
                {
                    intersects = triangleTriangleIntersection3d(
                        s, q, r, t, n, m, n1, n2,
                        dv0, dv1, dv2,
                        out coplanarTriangles, out a, out c);
                }
                else if (du2 < 0.0)
                {
                    intersects = triangleTriangleIntersection3d(
                        r, s, q, t, n, m, n1, n2,
                        dv0, dv1, dv2,
                        out coplanarTriangles, out a, out c);
                }
                else
                {
                    intersects = triangleTriangleIntersection3d(
                        q, r, s, t, m, n, n1, n2,
                        dv0, dv2, dv1,
                        out coplanarTriangles, out a, out c);
                }
            }
            else
            {
                if (du1 < 0.0)
                {
                    if (du2 >= 0.0)
                    {
                        intersects = triangleTriangleIntersection3d(
                            r, s, q, t, m, n, n1, n2,
                            dv0, dv2, dv1,
                            out coplanarTriangles, out a, out c);
                    }
                    else
                    {
                        intersects = triangleTriangleIntersection3d(
                            q, r, s, t, n, m, n1, n2,
                            dv0, dv1, dv2,
                            out coplanarTriangles, out a, out c);
                    }
                }
                else if (du1 > 0.0)
                {
                    if (du2 > 0.0)
                    {
                        intersects = triangleTriangleIntersection3d(
                            q, r, s, t, m, n, n1, n2,
                            dv0, dv2, dv1,
                            out coplanarTriangles, out a, out c);
                    }
                    else
                    {
                        intersects = triangleTriangleIntersection3d(
                            r, s, q, t, n, m, n1, n2,
                            dv0, dv1, dv2,
                            out coplanarTriangles, out a, out c);
                    }
                }
                else
                {
                    if (du2 > 0.0)
                    {
                        intersects = triangleTriangleIntersection3d(
                            s, q, r, t, n, m, n1, n2,
                            dv0, dv1, dv2,
                            out coplanarTriangles, out a, out c);
                    }
                    else if (du2 < 0.0)
                    {
                        intersects = triangleTriangleIntersection3d(
                            s, q, r, t, m, n, n1, n2,
                            dv0, dv2, dv1,
                            out coplanarTriangles, out a, out c);
                    }
                    else
                    {
                        // triangles are co-planar
                        coplanarTriangles = true;
                        intersects = coplanarTriangleTriangle3d(q, r, s, t, n, m, n1);
                    }
                }
            }
            if (intersects)
            {
                if (!coplanarTriangles)
                {
                    // The two ends coincide within tolerance, so the meeting is a single point.
                    if (a.EpsilonEquals(c, tolerance))
                    {
                        // Hits on either triangle's boundary are dropped, so only crossings
                        // through both interiors are reported.
                        if (!triangle1.IsOnBoundary(a, tolerance)
                            && !triangle2.IsOnBoundary(a, tolerance))
                        {
                            intersectionPoint = a;
                            return true;
                        }
                    }
                    else
                    {
                        CcLineSegment line = new CcLineSegment(a, c);
                        if (!triangle1.IsOnBoundary(line, tolerance)
                            && !triangle2.IsOnBoundary(line, tolerance))
                        {
                            CcPoint3d pt0 = line.StartPoint;
                            CcPoint3d pt1 = line.EndPoint;
                            PointRelation relationPt0 = triangle1.GetPointRelation(ref pt0, tolerance);
                            PointRelation relationPt1 = triangle1.GetPointRelation(ref pt1, tolerance);
                            PointRelation relationPt2 = triangle2.GetPointRelation(ref pt0, tolerance);
                            PointRelation relationPt3 = triangle2.GetPointRelation(ref pt1, tolerance);
                            // The segment is dropped when both its ends fall outside the same
                            // triangle.
                            Func<PointRelation, Boolean> ptFail = (relation => relation == PointRelation.Outside || relation == PointRelation.OutOfPlane);
                            // Missed by a long shot.
                            if ((ptFail.Invoke(relationPt0) && ptFail.Invoke(relationPt1))
                                || (ptFail.Invoke(relationPt2) && ptFail.Invoke(relationPt3)))
                            {
                                return false;
                            }

                            intersectionLine = line;
                            return true;
                        }
                    }
                }
                else
                {
                    // Co-planar intersections are described slightly differently because 
                    // two triangles can intersect in many scenarios (polygons, lines, points, or the triangles do not intersect).
                    // In this case, grab one of the triangles and do the following:
                    // - Check if any point of one triangle lies inside the other
                    // - Check if any of the edges of one triangle cross an edge of the other
                    List<CcPoint3d> vertices = FindIntersectionsBetweenCoplanarTriangles(triangle1, triangle2, tolerance);
                    // Fewer than three points cannot form a polygon, so edge-only or point
                    // contacts of coplanar triangles give false.
                    if (vertices.Count > 2)
                    {
                        intersectionPolygon = new CcPolygon(vertices, false);
                        return true;
                    }
                }
            }
            return false;
        }

        static List<CcPoint3d> FindIntersectionsBetweenCoplanarTriangles(CcTriangle triangleV, CcTriangle triangleU, double tolerance)
        {
            List<CcPoint3d> points = new List<CcPoint3d>();
            List<CcPoint3d> interPoints;

            // Vertices
            CcPoint3d ptRef = triangleV[0];
            if (triangleU.GetPointRelation(ref ptRef, tolerance) == PointRelation.Inside)
            {
                points.Add(triangleV[0]);
            }

            // Edges
            LineTriangleBoundary(triangleV.Edge1, triangleU, tolerance, out interPoints);
            points.AddRange(interPoints);

            ptRef = triangleV[1];
            if (triangleU.GetPointRelation(ref ptRef, tolerance) == PointRelation.Inside)
            {
                points.Add(triangleV[1]);
            }

            LineTriangleBoundary(triangleV.Edge2, triangleU, tolerance, out interPoints);
            points.AddRange(interPoints);

            ptRef = triangleV[2];
            if (triangleU.GetPointRelation(ref ptRef, tolerance) == PointRelation.Inside)
            {
                points.Add(triangleV[2]);
            }

            LineTriangleBoundary(triangleV.Edge3, triangleU, tolerance, out interPoints);
            points.AddRange(interPoints);

            // Make sure all unique.
            ptRef = triangleU[0];
            // Vertices of U that coincide with a vertex of V are skipped so the polygon does not
            // repeat a point.
            if (!triangleV.VertexEquals(ptRef, tolerance)
                && triangleV.GetPointRelation(ref ptRef, tolerance) == PointRelation.Inside)
            {
                points.Add(ptRef);
            }

            ptRef = triangleU[1];
            if (!triangleV.VertexEquals(ptRef, tolerance)
                && triangleV.GetPointRelation(ref ptRef, tolerance) == PointRelation.Inside)
            {
                points.Add(ptRef);
            }

            ptRef = triangleU[2];
            if (!triangleV.VertexEquals(ptRef, tolerance)
                                       && triangleV.GetPointRelation(ref ptRef, tolerance) == PointRelation.Inside)
            {
                points.Add(ptRef);
            }

            return points;
        }

        static Boolean coplanarTriangleTriangle3d(
                CcPoint3d p1, CcPoint3d q1, CcPoint3d r1,
                CcPoint3d p2, CcPoint3d q2, CcPoint3d r2,
                CcVector3d normal_1
            )
        {
            double[] A = new double[2];
            double[] B = new double[2];
            double[] C = new double[2];
            double[] D = new double[2];
            double[] E = new double[2];
            double[] F = new double[2];
            double n_x, n_y, n_z;

            // The triangles are projected onto the coordinate plane that drops the largest normal
            // component, which keeps the projected triangles from flattening to lines.
            n_x = normal_1[0] < 0 ? -normal_1[0] : normal_1[0];
            n_y = normal_1[1] < 0 ? -normal_1[1] : normal_1[1];
            n_z = normal_1[2] < 0 ? -normal_1[2] : normal_1[2];

            // the projection does not have to preserve orientation
            // search for the maximum component of the normal
            if ((n_x > n_z) && (n_x >= n_y))
            {
                // On the x and y branches the first two points are swapped to keep the projected
                // winding consistent.
                A[0] = q1[2];
                A[1] = q1[1];
                B[0] = p1[2];
                B[1] = p1[1];
                C[0] = r1[2];
                C[1] = r1[1];
                D[0] = q2[2];
                D[1] = q2[1];
                E[0] = p2[2];
                E[1] = p2[1];
                F[0] = r2[2];
                F[1] = r2[1];
            }
            else if ((n_y > n_z) && (n_y >= n_x))
            {
                A[0] = q1[0];
                A[1] = q1[2];
                B[0] = p1[0];
                B[1] = p1[2];
                C[0] = r1[0];
                C[1] = r1[2];
                D[0] = q2[0];
                D[1] = q2[2];
                E[0] = p2[0];
                E[1] = p2[2];
                F[0] = r2[0];
                F[1] = r2[2];
            }
            else
            {
                A[0] = p1[0];
                A[1] = p1[1];
                B[0] = q1[0];
                B[1] = q1[1];
                C[0] = r1[0];
                C[1] = r1[1];
                D[0] = p2[0];
                D[1] = p2[1];
                E[0] = q2[0];
                E[1] = q2[1];
                F[0] = r2[0];
                F[1] = r2[1];
            }
            return triangleTriangleOverlapTest3d(A, B, C, D, E, F);
        }

        static double getOrientation2d(double[] a, double[] b, double[] c)
        {
            // Twice the signed area of triangle abc; positive when a, b, c turn counter-clockwise.
            // Values near zero are snapped to exactly zero so that the >= and <= tests treat
            // touching as overlap.
            double value = (((a[0] - c[0]) * (b[1] - c[1])) - ((a[1] - c[1]) * (b[0] - c[0])));
            if (CcMath.IsZero(value))
            {
                value = 0;
            }
            return value;
        }

        /// <summary>
        /// Decides overlap when p1 lies in the region beyond a vertex of the second triangle.
        /// </summary>
        static Boolean intersectionTestVertex(
            double[] P1, double[] Q1, double[] R1,
            double[] P2, double[] Q2, double[] R2)
        {
            if (getOrientation2d(R2, P2, Q1) >= 0.0)
            {
                if (getOrientation2d(R2, Q2, Q1) <= 0.0)
                {
                    if (getOrientation2d(P1, P2, Q1) > 0.0)
                    {
                        if (getOrientation2d(P1, Q2, Q1) <= 0.0)
                        {
                            return true;
                        }
                        return false;
                    }
                    if (getOrientation2d(P1, P2, R1) >= 0.0)
                    {
                        if (getOrientation2d(Q1, R1, P2) >= 0.0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                if (getOrientation2d(P1, Q2, Q1) <= 0.0)
                {
                    if (getOrientation2d(R2, Q2, R1) <= 0.0)
                    {
                        if (getOrientation2d(Q1, R1, Q2) >= 0.0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            else
            {
                if (getOrientation2d(R2, P2, R1) >= 0.0)
                {
                    if (getOrientation2d(Q1, R1, R2) >= 0.0)
                    {
                        if (getOrientation2d(P1, P2, R1) >= 0.0)
                        {
                            return true;
                        }
                        return false;
                    }
                    if (getOrientation2d(Q1, R1, Q2) >= 0.0)
                    {
                        if (getOrientation2d(R2, R1, Q2) >= 0.0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
        }

        /// <summary>
        /// Decides overlap when p1 lies in the region beyond an edge of the second triangle.
        /// </summary>
        static Boolean intersectionTestEdge(
            double[] P1, double[] Q1, double[] R1,
            double[] P2, double[] Q2, double[] R2)
        {
            if (getOrientation2d(R2, P2, Q1) >= 0.0)
            {
                if (getOrientation2d(P1, P2, Q1) >= 0.0)
                {
                    if (getOrientation2d(P1, Q1, R2) >= 0.0)
                    {
                        return true;
                    }
                    return false;
                }
                if (getOrientation2d(Q1, R1, P2) >= 0.0)
                {
                    if (getOrientation2d(R1, P1, P2) >= 0.0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            else
            {
                if (getOrientation2d(R2, P2, R1) >= 0.0)
                {
                    if (getOrientation2d(P1, P2, R1) >= 0.0)
                    {
                        if (getOrientation2d(P1, R1, R2) >= 0.0)
                        {
                            return true;
                        }
                        if (getOrientation2d(Q1, R1, R2) >= 0.0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
        }

        static Boolean ccwTriangleTriangleIntersection2d(
            double[] p1, double[] q1, double[] r1,
            double[] p2, double[] q2, double[] r2)
        {
            // Locates p1 against the three edges of the second triangle; when all three are
            // non-negative p1 lies inside it.
            if (getOrientation2d(p2, q2, p1) >= 0.0)
            {
                if (getOrientation2d(q2, r2, p1) >= 0.0)
                {
                    if (getOrientation2d(r2, p2, p1) >= 0.0)
                    {
                        return true;
                    }
                    return
                       intersectionTestEdge(
                       p1, q1, r1,
                       p2, q2, r2);
                }
                if (getOrientation2d(r2, p2, p1) >= 0.0)
                {
                    return intersectionTestEdge(
                           p1, q1, r1,
                           r2, p2, q2);
                }
                return intersectionTestVertex(
                       p1, q1, r1,
                       p2, q2, r2);
            }
            else
            {
                if (getOrientation2d(q2, r2, p1) >= 0.0)
                {
                    if (getOrientation2d(r2, p2, p1) >= 0.0)
                    {
                        return intersectionTestEdge(
                            p1, q1, r1,
                            q2, r2, p2);
                    }
                    return intersectionTestVertex(
                       p1, q1, r1,
                       q2, r2, p2);
                }
                return intersectionTestVertex(
                       p1, q1, r1,
                       r2, p2, q2);
            }
        }

        static Boolean triangleTriangleOverlapTest3d(
                double[] p1, double[] q1, double[] r1,
                double[] p2, double[] q2, double[] r2
            )
        {
            // The 2D tests need both triangles counter-clockwise, so a clockwise triangle has its
            // last two points swapped.
            if (getOrientation2d(p1, q1, r1) < 0.0)
            {
                if (getOrientation2d(p2, q2, r2) < 0.0)
                {
                    return ccwTriangleTriangleIntersection2d(
                            p1, r1, q1,
                            p2, r2, q2);
                }
                return ccwTriangleTriangleIntersection2d(
                    p1, r1, q1,
                    p2, q2, r2);
            }
            if (getOrientation2d(p2, q2, r2) < 0.0)
            {
                return ccwTriangleTriangleIntersection2d(
                        p1, q1, r1,
                        p2, r2, q2);
            }
            return ccwTriangleTriangleIntersection2d(
                    p1, q1, r1,
                    p2, q2, r2);
        }

        static Boolean triangleTriangleIntersection3d(CcPoint3d p1, CcPoint3d q1, CcPoint3d r1,
                                              CcPoint3d p2, CcPoint3d q2, CcPoint3d r2,
                                              CcVector3d N1, CcVector3d N2,
                                              double dp2, double dq2, double dr2,
                                              out Boolean isCoplanar, out CcPoint3d source, out CcPoint3d target)
        {
            isCoplanar = false;
            // Reorders the second triangle so its lone vertex on one side of the first plane comes
            // first, and flips the first triangle where needed so that both face consistently.
            if (dp2 > 0.0)
            {
                if (dq2 > 0.0)
                {
                    return constructIntersection(
                        p1, r1, q1,
                        r2, p2, q2,
                        N1, N2,
                        out source, out target);
                }
                if (dr2 > 0.0)
                {
                    return constructIntersection(
                        p1, r1, q1,
                        q2, r2, p2,
                        N1, N2,
                        out source, out target);
                }


                return constructIntersection(
                    p1, q1, r1,
                    p2, q2, r2,
                    N1, N2,
                    out source, out target);
            }
            if (dp2 < 0.0)
            {
                if (dq2 < 0.0)
                {
                    return constructIntersection(
                        p1, q1, r1,
                        r2, p2, q2,
                        N1, N2,
                        out source, out target);
                }
                if (dr2 < 0.0)
                {
                    return constructIntersection(
                        p1, q1, r1,
                        q2, r2, p2,
                        N1, N2,
                        out source, out target);
                }
                return constructIntersection(
                    p1, r1, q1,
                    p2, q2, r2,
                    N1, N2,
                    out source, out target);
            }
            if (dq2 < 0.0)
            {
                if (dr2 >= 0.0)
                {
                    return constructIntersection(
                        p1, r1, q1,
                        q2, r2, p2,
                        N1, N2,
                        out source, out target);
                }
                return constructIntersection(
                    p1, q1, r1,
                    p2, q2, r2,
                    N1, N2,
                    out source, out target);
            }
            if (dq2 > 0.0)
            {
                if (dr2 > 0.0)
                {
                    return constructIntersection(
                        p1, r1, q1,
                        p2, q2, r2,
                        N1, N2,
                        out source, out target);
                }
                return constructIntersection(
                    p1, q1, r1,
                    q2, r2, p2,
                    N1, N2,
                    out source, out target);
            }
            if (dr2 > 0.0)
            {
                return constructIntersection(
                    p1, q1, r1,
                    r2, p2, q2,
                    N1, N2,
                    out source, out target);
            }
            if (dr2 < 0.0)
            {
                return constructIntersection(
                    p1, r1, q1,
                    r2, p2, q2,
                    N1, N2,
                    out source, out target);
            }
            // All three distances are zero here, so the triangles are coplanar and no segment ends
            // are set.
            isCoplanar = true;
            source = CcPoint3d.Unset;
            target = CcPoint3d.Unset;
            return coplanarTriangleTriangle3d(p1, q1, r1, p2, q2, r2, N1);
        }

        /// <summary>
        /// Each end of the meeting segment is where an edge of one triangle crosses the other's
        /// plane: for the edge p to r, alpha = ((p - x)·N)/((p - r)·N) along it. The orientation
        /// tests pick which two of those crossings bound the overlap, or return false when the two
        /// intervals on the common line do not overlap.
        /// </summary>
        static Boolean constructIntersection(
                CcPoint3d p1, CcPoint3d q1, CcPoint3d r1,
                CcPoint3d p2, CcPoint3d q2, CcPoint3d r2,
                CcVector3d N1, CcVector3d N2,
                out CcPoint3d source, out CcPoint3d target
            )
        {
            source = CcPoint3d.Unset;
            target = CcPoint3d.Unset;

            CcVector3d v1;
            CcVector3d v;
            CcVector3d u;

            v1 = (q1 - p1);
            u = (r2 - p1);
            v = CcVector3d.CrossProduct(v1, u);
            CcVector3d o = (p2 - p1);
            if (CcVector3d.DotProduct(o, v) > 0.0)
            {
                v1 = (r1 - p1);
                v = CcVector3d.CrossProduct(v1, u);
                if (CcVector3d.DotProduct(o, v) <= 0.0)
                {
                    u = (q2 - p1);
                    v = CcVector3d.CrossProduct(v1, u);
                    if (v.SquareLength < 0.0)
                    {
                        return false;
                    }
                    if (CcVector3d.DotProduct(o, v) > 0.0)
                    {
                        v = p1 - p2;
                        u = p1 - r1;
                        double alpha = CcVector3d.DotProduct(v, N2) / CcVector3d.DotProduct(u, N2);
                        v = u * alpha;
                        source = p1 - v;
                        v = p2 - p1;
                        u = p2 - r2;
                        alpha = CcVector3d.DotProduct(v, N1) / CcVector3d.DotProduct(u, N1);
                        v = alpha * u;
                        target = p2 - v;
                        return true;
                    }
                    v = p2 - p1;
                    u = p2 - q2;
                    v = (CcVector3d.DotProduct(v, N1) / CcVector3d.DotProduct(u, N1)) * u;
                    source = p2 - v;
                    v = p2 - p1;
                    u = p2 - r2;
                    v = (CcVector3d.DotProduct(v, N1) / CcVector3d.DotProduct(u, N1)) * u;
                    target = p2 - v;
                    return true;
                }
                return false;
            }
            u = (q2 - p1);
            v = CcVector3d.CrossProduct(v1, u);
            if (CcVector3d.DotProduct(o, v) < 0.0)
            {
                return false;
            }
            v1 = (r1 - p1);
            v = CcVector3d.CrossProduct(v1, u);
            if (CcVector3d.DotProduct(o, v) >= 0.0)
            {
                v = p1 - p2;
                u = p1 - r1;
                v = (CcVector3d.DotProduct(v, N2) / CcVector3d.DotProduct(u, N2)) * u;
                source = p1 - v;
                v = p1 - p2;
                u = p1 - q1;
                v = (CcVector3d.DotProduct(v, N2) / CcVector3d.DotProduct(u, N2)) * u;
                target = p1 - v;
                return true;
            }
            v = p2 - p1;
            u = p2 - q2;
            v = (CcVector3d.DotProduct(v, N1) / CcVector3d.DotProduct(u, N1)) * u;
            source = p2 - v;
            v = p1 - p2;
            u = p1 - q1;
            v = (CcVector3d.DotProduct(v, N2) / CcVector3d.DotProduct(u, N2)) * u;
            target = p1 - v;
            return true;
        }

        /// <summary>
        /// Calculates the parameter segment that need to be trimmed by the triangle.
        /// </summary>
        /// <param name="seg"></param>
        /// <param name="triangle"></param>
        /// <param name="tolerance"></param>
        /// <param name="intersections"></param>
        /// <returns></returns>
        public static Boolean LineTriangleBoundary(CcLineSegment seg, CcTriangle triangle, double tolerance,
            out List<CcPoint3d> intersections)
        {
            intersections = new List<CcPoint3d>();
            double tSeg, tEdge;

            CcVector3d vec0 = seg.EndPoint - seg.StartPoint;

            List<Tuple<double, double>> intersectionParams = new List<Tuple<double, double>>();

            // Edges parallel to the segment are skipped, since they cannot cross it at a single
            // point.
            if (vec0.IsParallelTo(triangle.Direction1) != CcParallelComparison.Parallel
                && LineLine(seg, triangle.Edge1, out tSeg, out tEdge, tolerance, true))
            {
                intersectionParams.Add(new Tuple<double, double>(tSeg, tEdge));
            }
            if (vec0.IsParallelTo(triangle.Direction2) != CcParallelComparison.Parallel
                && LineLine(seg, triangle.Edge2, out tSeg, out tEdge, tolerance, true))
            {
                intersectionParams.Add(new Tuple<double, double>(tSeg, tEdge));
            }
            if (vec0.IsParallelTo(triangle.Direction3) != CcParallelComparison.Parallel
                && LineLine(seg, triangle.Edge3, out tSeg, out tEdge, tolerance, true))
            {
                intersectionParams.Add(new Tuple<double, double>(tSeg, tEdge));
            }

            // Sorted along the segment so the points come out in order from its start.
            foreach (Tuple<double, double> t in intersectionParams.OrderBy(t => t.Item1))
            {
                // Endpoints are excluded since other curves will be trimmed within this triangle.
                if (!CcMath.EpsilonEquals(t.Item1, 0, CcSettings.ZeroTolerance)
                    && !CcMath.EpsilonEquals(t.Item1, 1, CcSettings.ZeroTolerance)
                    && !CcMath.EpsilonEquals(t.Item2, 0, CcSettings.ZeroTolerance)
                    && !CcMath.EpsilonEquals(t.Item2, 1, CcSettings.ZeroTolerance))
                {
                    intersections.Add(seg.PointAt(t.Item1));
                }
            }
            return intersections.Count > 0;
        }

        /// <summary>
        /// Calculates the intersection of two geometries.
        /// </summary>
        /// <param name="geometryA"></param>
        /// <param name="geometryB"></param>
        /// <param name="intersection"></param>
        /// <returns></returns>
        public static Boolean GeometryGeometry(CcGeometryBase geometryA, CcGeometryBase geometryB, out Object? intersection)
        {
            // The results come back as a Tuple whose element types depend on the pair. For
            // surface-and-curve and solid-and-curve the curve's results still come first.
            switch (geometryA)
            {
                case CcCurve:
                    if (geometryB is CcCurve)
                    {
                        IEnumerable<double>? firstCurveIntersections;
                        IEnumerable<double>? secondCurveIntersections;
                        if (!CurveCurve((CcCurve)geometryA, (CcCurve)geometryB, out firstCurveIntersections, out secondCurveIntersections))
                        { break; }
                        intersection = new Tuple<IEnumerable<double>, IEnumerable<double>>(firstCurveIntersections, secondCurveIntersections);
                        return true;
                    }
                    else if (geometryB is CcSurface)
                    {
                        IEnumerable<CcCurveIntersection>? curveIntersections;
                        IEnumerable<CcSurfaceIntersection>? surfaceIntersections;
                        if (!CurveSurface((CcCurve)geometryA, (CcSurface)geometryB, out curveIntersections, out surfaceIntersections))
                        { break; }
                        intersection = new Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSurfaceIntersection>>(curveIntersections, surfaceIntersections);
                        return true;
                    }
                    else if (geometryB is CcSolid)
                    {
                        IEnumerable<CcCurveIntersection>? curveIntersections;
                        IEnumerable<CcSolidIntersection>? solidIntersections;
                        if (!CurveSolid((CcCurve)geometryA, (CcSolid)geometryB, out curveIntersections, out solidIntersections))
                        { break; }
                        intersection = new Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSolidIntersection>>(curveIntersections, solidIntersections);
                        return true;
                    }
                    break;
                case CcSurface:
                    if (geometryB is CcCurve)
                    {
                        IEnumerable<CcCurveIntersection>? curveIntersections;
                        IEnumerable<CcSurfaceIntersection>? surfaceIntersections;
                        if (!CurveSurface((CcCurve)geometryB, (CcSurface)geometryA, out curveIntersections, out surfaceIntersections))
                        { break; }
                        intersection = new Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSurfaceIntersection>>(curveIntersections, surfaceIntersections);
                        return true;
                    }
                    else if (geometryB is CcSurface)
                    {
                        IEnumerable<CcSurfaceIntersection>? surfaceAIntersections;
                        IEnumerable<CcSurfaceIntersection>? surfaceBIntersections;
                        if (!SurfaceSurface((CcSurface)geometryA, (CcSurface)geometryB, out surfaceAIntersections, out surfaceBIntersections))
                        { break; }
                        intersection = new Tuple<IEnumerable<CcSurfaceIntersection>, IEnumerable<CcSurfaceIntersection>>(surfaceAIntersections, surfaceBIntersections);
                        return true;
                    }
                    break;
                case CcSolid:
                    if (geometryB is CcCurve)
                    {
                        IEnumerable<CcCurveIntersection>? curveIntersections;
                        IEnumerable<CcSolidIntersection>? solidIntersections;
                        // Solid and curve are passed to CurveSolid in curve-first order.
                        if (CurveSolid((CcCurve)geometryB, (CcSolid)geometryA, out curveIntersections, out solidIntersections))
                        {
                            intersection = new Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSolidIntersection>>(curveIntersections, solidIntersections);
                            return true;
                        }
                    }
                    break;
            }
            // Any pair not handled, or one whose call finds nothing, ends here.
            intersection = null;
            return false;
        }
    }
}
