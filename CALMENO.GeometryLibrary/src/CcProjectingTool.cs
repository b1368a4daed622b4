/*
 * Projects a chain of curves onto a surface and can rebuild smooth curves through the projected
 * points. ProjectCurvesOnSurface orders the curves and their orientations. It then uses the planar
 * path when the surface plane is valid, or the NURBS path otherwise. Both paths walk each curve's
 * mesh segment by segment and give two projected points per segment.
 * MapCurveSegmentsToNurbsSurface separately turns loops of curves into polygons in the surface's
 * UV parameter space, and fails when a loop point lies farther from the surface than a given
 * distance.
 */
using GShark.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static class CcProjectingTool
    {
        /// <summary>
        /// Returns false when sorting fails, when nothing was projected or when a curve cannot be
        /// built; the out values then hold whatever had been set before that point. newNurbsSurface
        /// is non-null only when a non-planar surface was converted for the projection.
        /// </summary>
        public static bool ProjectCurvesOnSurface(CcSurface surface, IEnumerable<CcSimpleCurve> curves, CcProjectingMethods method, CcVector3d? direction, bool createNurbsCurveThroughProjectedPoints,
                                                  out List<List<CcPoint3d>> projectedPoints, out List<CcNurbsCurve> projectedNurbsCurves, out CcNurbsSurface newNurbsSurface)
        {
            // The outputs are cleared first so that every early return leaves them null.
            newNurbsSurface = null;
            projectedPoints = null;
            projectedNurbsCurves = null;
            List<bool> curvesOrientations;
            List<CcSimpleCurve> orderedCurves;
            // A single curve needs no sorting and is walked in its stored direction.
            if (curves.Count() == 1)
            {
                curvesOrientations = new List<bool> { true };
                orderedCurves = new List<CcSimpleCurve> { curves.First() };
            }
            else
            {
                // SortCurves returns the chain order and, per curve, whether it is walked from
                // start to end; a null from any of its outputs aborts the projection.
                orderedCurves = CcCurvesHelper.SortCurves(curves, out curvesOrientations, out List<CcPoint> sortedPoints);
                if (orderedCurves == null || curvesOrientations == null || sortedPoints == null)
                    return false;
            }

            // A direction passed in always wins; the centroid normal is only a fallback for the
            // surface-normal method.
            if (!direction.HasValue && method == CcProjectingMethods.ByVector_SurfaceNormal)
                direction = surface.NormalAtCentroid;

            // Fast mode is switched on only around the projection calls and switched off right
            // after them.
            CcGlobals.EnableFastMode(CcFastMode.All);


            CcSurface s = surface;
            // An invalid plane marks a non-planar surface. If that surface cannot be converted,
            // the cast below gives null, the NURBS projection leaves projectedPoints null, and the
            // method returns false.
            if (!s.Plane.IsValid)
            {
                if (s is IToCcNurbsSurface<CcSurface>)
                    s = newNurbsSurface = (s as IToCcNurbsSurface<CcSurface>).ToNurbsSurface(true);

                ProjectCurvesOnNurbsSurface(s as CcNurbsSurface, orderedCurves, curvesOrientations, out projectedPoints, direction);
            }
            else
                ProjectCurvesOnPlanarSurface(s, orderedCurves, curvesOrientations, out projectedPoints, direction);

            CcGlobals.DisableFastMode();

            if (projectedPoints == null || projectedPoints.Count == 0)
                return false;

            if (!createNurbsCurveThroughProjectedPoints)
                return true;

            projectedNurbsCurves = new List<CcNurbsCurve>();
            CcPoint end0 = null;
            CcPoint end1 = null;
            for (var i = 0; i < projectedPoints.Count; i++)
            {
                List<CcPoint3d> curvePoints = projectedPoints[i];
                List<CcPoint3d> newCurvePoints = new List<CcPoint3d>();

                // Each segment added a start at an even index and an end at the next odd index, so
                // the odd indices before the last point are the joints between segments. With 4
                // segments (8 points), p takes 1, 3 and 5. The final end is left out because the
                // curve's end point is set separately.
                for (int p = 1; p < (curvePoints.Count - 1); p += 2)
                    newCurvePoints.Add(curvePoints[p]);

                CcPoint fp, lp;
                // The branches chain the curves. The first curve keeps its own ends and stores its
                // start in end0. Each later curve starts at the previous curve's end, and the last
                // one ends at end0, which closes the loop. With three curves: A runs a0→a1, B runs
                // a1→b1, and C runs b1→a0. A single curve only takes the first branch, so it stays
                // open.
                if (i == 0)
                {
                    fp = end0 = new CcPoint(curvePoints.First());
                    lp = new CcPoint(curvePoints.Last());
                }
                else if (i == (projectedPoints.Count - 1))
                {
                    fp = end1;
                    lp = end0;
                }
                else
                {
                    fp = end1;
                    lp = new CcPoint(curvePoints.Last());
                }

                var curve = CcNurbsCurve.CreateThroughPoints(3, newCurvePoints, fp, lp, 0, null, true);
                if (curve == null)
                    return false;

                projectedNurbsCurves.Add(curve);

                // end1 carries this curve's end point into the next iteration as its start.
                end1 = lp;
            }

            return true;
        }

        /// <summary>
        /// A curve walked forwards (orientation true) begins at VertexAtStart and ends at
        /// VertexAtEnd; a reversed one does the opposite. The walking start of the first curve is
        /// compared with == to the walking end of the last curve. For example, a reversed first
        /// curve and a forward last curve compare firstCurve.VertexAtEnd with
        /// lastCurve.VertexAtEnd.
        /// </summary>
        public static bool IsClosedLoop(CcSimpleCurve firstCurve, bool firstOrientation, CcSimpleCurve lastCurve, bool lastOrientation)
        {
            if (firstOrientation && lastOrientation)
                return firstCurve.VertexAtStart == lastCurve.VertexAtEnd;
            else if (firstOrientation && !lastOrientation)
                return firstCurve.VertexAtStart == lastCurve.VertexAtStart;
            else if (!firstOrientation && lastOrientation)
                return firstCurve.VertexAtEnd == lastCurve.VertexAtEnd;
            else
                return firstCurve.VertexAtEnd == lastCurve.VertexAtStart;
        }

        #region MapCurvesToPlanarSurface

        /// <summary>
        /// Fills projectedPoints with one list per curve, in curve order, and each list holds two
        /// points per mesh segment. projectedPoints stays null on null input, on list lengths that
        /// differ, or when the surface mesh has no polygonal cell result.
        /// </summary>
        public static void ProjectCurvesOnPlanarSurface(CcSurface s, List<CcSimpleCurve> curves, List<bool> curvesOrientations, out List<List<CcPoint3d>> projectedPoints, CcVector3d? direction = null)
        {
            projectedPoints = null;

            if (s == null || curves == null || curvesOrientations == null || curves.Count != curvesOrientations.Count)
                return;

            if (s.SurfaceMesh.CompletePolygonalCell == null || s.SurfaceMesh.CompletePolygonalCell.ResultPolygon == null)
            {
                // Pauses an attached debugger, then returns with projectedPoints still null.
                System.Diagnostics.Debugger.Break();
                return;
            }

            projectedPoints = new List<List<CcPoint3d>>();

            // Points are snapped to the cell's outer polygon; ResultPolygon is only checked for
            // null above.
            CcPolygon pg = s.SurfaceMesh.CompletePolygonalCell.OuterPolygon;


            for (int i = 0; i < curves.Count; ++i)
            {
                List<CcPoint3d> curvePoints = new List<CcPoint3d>();
                // The list is added before it is filled, so the indices of projectedPoints match
                // those of curves even when a curve yields no points.
                projectedPoints.Add(curvePoints);

                CcSimpleCurve curve = curves[i];
                bool curveOrientation = curvesOrientations[i];
                CcCurveMesh cm = curve.CurveMesh;

                //Check for LineCurves
                if (curve is CcLineCurve)
                {
                    //create a new MyCurveMesh with more points for Lines to avoid errors
                    cm = CcCurveMeshCreator.CreateLineCurveMesh((curve as CcLineCurve).LineSegment, SmoothingFactor.ConstantCurvature(SmoothingQuality.Rawest), CcCurveMeshLevel.InterpolationPoints);
                }

                // LinesIndices stores segments as consecutive index pairs. Walking forwards, j
                // runs 0, 2, 4 and takes the pair (j, j+1). Walking backwards from the last index,
                // it takes (j, j-1). With 6 indices this gives (0,1),(2,3),(4,5) or
                // (5,4),(3,2),(1,0), so a reversed curve also emits each segment's endpoints in
                // reverse.
                int start = curveOrientation ? 0 : cm.LinesIndices.Count - 1;
                int direc = curveOrientation ? 2 : -2;
                Predicate<int> cond = curveOrientation ? (idx => { return idx < cm.LinesIndices.Count - 1; }) : (idx => { return idx > 0; });

                for (var j = start; cond(j); j += direc)
                {
                    int id = cm.LinesIndices[j];
                    int nextId = cm.LinesIndices[curveOrientation ? j + 1 : j - 1];

                    CcPoint3d p0 = cm.LinesVertices[id];
                    CcPoint3d p1 = cm.LinesVertices[nextId];

                    // Each segment endpoint is replaced by its closest point on the outer polygon.
                    CcPoint3d p;
                    if (direction != null)
                        p = pg.ClosestPoint(p0);
                    else
                        p = pg.ClosestPoint(p0);

                    curvePoints.Add(p);

                    if (direction != null)
                        p = pg.ClosestPoint(p1);
                    else
                        p = pg.ClosestPoint(p1);

                    curvePoints.Add(p);

                }
            }
        }

        #endregion

        #region MapCurvesToNurbsSurface

        /// <summary>
        /// Uses the same pair walk and output layout as the planar version, but places the points
        /// on the NURBS surface. projectedPoints stays null under the same input conditions.
        /// </summary>
        public static void ProjectCurvesOnNurbsSurface(CcNurbsSurface ns, List<CcSimpleCurve> curves, List<bool> curvesOrientations, out List<List<CcPoint3d>> projectedPoints, CcVector3d? direction = null)
        {
            projectedPoints = null;

            if (ns == null || curves == null || curvesOrientations == null || curves.Count != curvesOrientations.Count)
                return;

            if (ns.SurfaceMesh.NurbsCells == null)
            {
                // The cells are built on the surface mesh on first use and remain there, so later
                // calls skip this step.
                ns.SurfaceMesh.SetupNurbsCells(ns);
            }

            projectedPoints = new List<List<CcPoint3d>>();

            // The GShark surface obtained by this conversion is passed, together with ns, to every
            // closest-parameter query.
            NurbsSurface gs = (NurbsSurface)ns;
            for (int i = 0; i < curves.Count; ++i)
            {
                List<CcPoint3d> curvePoints = new List<CcPoint3d>();
                projectedPoints.Add(curvePoints);

                CcSimpleCurve curve = curves[i];
                bool curveOrientation = curvesOrientations[i];
                CcCurveMesh cm = curve.CurveMesh;

                //Check for LineCurves
                if (curve is CcLineCurve)
                {
                    //create a new MyCurveMesh with more points for Lines to avoid errors
                    cm = CcCurveMeshCreator.CreateLineCurveMesh((curve as CcLineCurve).LineSegment, SmoothingFactor.ConstantCurvature(SmoothingQuality.Rawest), CcCurveMeshLevel.InterpolationPoints);
                }

                int start = curveOrientation ? 0 : cm.LinesIndices.Count - 1;
                int direc = curveOrientation ? 2 : -2;
                Predicate<int> cond = curveOrientation ? (idx => { return idx < cm.LinesIndices.Count - 1; }) : (idx => { return idx > 0; });

                for (var j = start; cond(j); j += direc)
                {
                    int id = cm.LinesIndices[j];
                    int nextId = cm.LinesIndices[curveOrientation ? j + 1 : j - 1];

                    CcPoint3d p0 = cm.LinesVertices[id];
                    CcPoint3d p1 = cm.LinesVertices[nextId];

                    bool ok0, ok1;
                    CcPoint3d q0, q1;
                    if (direction != null)
                    {
                        // A segment with a point whose closest-parameter search fails is skipped,
                        // so the list keeps exactly two points per added segment.
                        ok0 = ns.GetClosestParameter(gs, p0, direction.Value, out (double, double) uv, out double _, out q0);
                    }
                    else
                    {
                        // Without a direction, the closest (u, v) parameters are found and the
                        // surface is evaluated there; q0 is only used when ok0 is true.
                        ok0 = ns.GetClosestParameter(gs, p0, out (double, double) uv, out double _);
                        q0 = ok0 ? ns.PointAt(uv.Item1, uv.Item2) : default;
                    }

                    if (direction != null)
                    {
                        ok1 = ns.GetClosestParameter(gs, p1, direction.Value, out (double, double) uv, out double _, out q1);
                    }
                    else
                    {
                        ok1 = ns.GetClosestParameter(gs, p1, out (double, double) uv, out double _);
                        q1 = ok1 ? ns.PointAt(uv.Item1, uv.Item2) : default;
                    }

                    if (ok0 && ok1)
                    {
                        curvePoints.Add(q0);
                        curvePoints.Add(q1);
                    }
                }
            }
        }

        /// <summary>
        /// Converts each loop of curves into a polygon of (u, v, 0) points. curvesOrientationsLoops
        /// must match curvesLoops loop by loop and curve by curve. The first point farther than
        /// maxDistanceToNurbsSurface logs an error and returns false, and polygonsInUV then holds
        /// only the loops already finished.
        /// </summary>
        public static bool MapCurveSegmentsToNurbsSurface(CcNurbsSurface ns, NurbsSurface gs,
                                                          List<List<CcSimpleCurve>> curvesLoops, List<List<bool>> curvesOrientationsLoops, double maxDistanceToNurbsSurface,
                                                          out List<CcPolygon> polygonsInUV, ref List<Tuple<double, double, CcLineSegment>> pointsToCorrect)
        {
            if (CcMessageLog.Active)
                CcMessageLog.InitMethod("MapCurveSegmentsToNurbsSurface");

            polygonsInUV = new List<CcPolygon>();

            for (int i = 0; i < curvesLoops.Count; ++i)
            {
                List<CcPoint3d> poly = new List<CcPoint3d>();
                var curvesLoop = curvesLoops[i];
                var curvesOrientationsLoop = curvesOrientationsLoops[i];

                for (int j = 0; j < curvesLoop.Count; ++j)
                {
                    CcSimpleCurve curve = curvesLoop[j];
                    bool curveOrientation = curvesOrientationsLoop[j];
                    CcCurveMesh cm = curve.CurveMesh;

                    int start = curveOrientation ? 0 : cm.LinesIndices.Count - 1;
                    int direc = curveOrientation ? 2 : -2;
                    Predicate<int> cond = curveOrientation ? (idx => { return idx < cm.LinesIndices.Count - 1; }) : (idx => { return idx > 0; });

                    // first is reset for each curve, so every curve adds its own walking start
                    // before its segment ends.
                    bool first = true;
                    for (var h = start; cond(h); h += direc)
                    {
                        if (first)
                        {
                            int fisrtId = cm.LinesIndices[h];
                            CcPoint3d firstPoint = cm.LinesVertices[fisrtId];
                            // Only the distance output decides whether the point is accepted; the
                            // UV pair becomes the polygon vertex.
                            ns.GetClosestParameter(gs, firstPoint, out (double, double) firstUV, out double firstDist);
                            if (firstDist > maxDistanceToNurbsSurface)
                            {
                                if (CcMessageLog.Active)
                                    CcMessageLog.AddError("Curve doesn't lie on a background surface");

                                return false;
                            }
                            poly.Add(new CcPoint3d(firstUV.Item1, firstUV.Item2, 0));
                            first = false;
                        }

                        // Each segment adds only its far end; the near end of the first segment
                        // was added above.
                        int id = cm.LinesIndices[curveOrientation ? h + 1 : h - 1];
                        CcPoint3d point = cm.LinesVertices[id];
                        ns.GetClosestParameter(gs, point, out (double, double) uv, out double dist);

                        if (dist > maxDistanceToNurbsSurface)
                        {
                            if (CcMessageLog.Active)
                                CcMessageLog.AddError("Curve doesn't lie on a background surface");

                            return false;
                        }

                        poly.Add(new CcPoint3d(uv.Item1, uv.Item2, 0));
                    }
                }

                // Loops that give fewer than three UV points are dropped without an error, so
                // polygonsInUV can have fewer entries than curvesLoops.
                if (poly.Count >= 3)
                {
                    CcPolygon polygon = new CcPolygon(poly, false);
                    polygonsInUV.Add(polygon);
                }
            }

            return true;
        }

        #endregion
    }
}
