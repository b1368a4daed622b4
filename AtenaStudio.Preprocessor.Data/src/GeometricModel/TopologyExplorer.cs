/*
 * Static searches and filters over the geometric model's topology of points, curves, surfaces and
 * solids. The chain walks step from a point along ParentCurves while exactly one curve continues.
 * The loop searches run a best-first expansion over a fixed-capacity FastPriorityQueue, ranked by
 * path Length or CalculatePriority. They accept the first closed path that passes
 * PathContainsInnerSurface or PathContainsInnerSolid, the inner-loop test against loops found so
 * far, and an optional planarity test. The hierarchy helpers work on levels instead:
 * GetCompleteGeometryHiarchy and GetLowerGeometry gather everything beneath given entities, and
 * GetOnlyTheHighestGeometry drops entities covered by a given higher one.
 */
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.Collections.HelpClasses;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using CALMENO.GeometryLibrary.PriorityQueue;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    public static class TopologyExplorer
    {
        /// <summary>
        /// Returns the endpoints of nonzero-length curves that no other nonzero-length curve in the
        /// set starts or ends at, which are the open ends of the curve chains. For curves A-B and
        /// B-C the result is A and C, because B is used by both curves. Zero-length curves are
        /// neither tested nor counted as users of a point. The result can hold a point twice, for
        /// example when a curve starts and ends at the same point that no other curve uses.
        /// </summary>
        public static IEnumerable<GmPoint> FindBoundaryPointsOfCurves<T>(IEnumerable<T> curves) where T : GmCurve
        {
            List<GmPoint> boundaryPoints = new List<GmPoint>();

            // The curves sequence is enumerated again for each curve tested, so it must yield the
            // same items every time.
            foreach (GmCurve curve in curves.Where(c => c.Length > 0))
            {
                // Except drops the current curve by equality, so every other curve in the set,
                // including one that shares both endpoints, still counts as a user of those
                // points.
                IEnumerable<GmCurve> curvesWithoutCurrent = curves.Except(new GmCurve[] { curve });
                if (!isPointUsedByCurves(curve.StartPoint, curvesWithoutCurrent))
                    boundaryPoints.Add(curve.StartPoint);

                if (!isPointUsedByCurves(curve.EndPoint, curvesWithoutCurrent))
                    boundaryPoints.Add(curve.EndPoint);
            }

            // An empty or all-zero-length input gives an empty list.
            return boundaryPoints;
        }

        /// <summary>
        /// Walks away from point one curve at a time, building a CurveSimplePath, while the current
        /// point has exactly one candidate curve. The walk stops at a branch or dead end (a count
        /// other than one), or at a curve whose IsSelected differs from mustBeSelected. It also
        /// stops at a curve that would make the path non-planar when onlyPlanarPath is set, or
        /// after 1000 steps. The curve that stopped the walk is not added.
        /// </summary>
        private static CurveSimplePath findLongestDefinitePath<T>(IEnumerable<T> curvesFromPoint, GmPoint point, bool mustBeSelected, bool onlyPlanarPath) where T : GmCurve
        {
            int iterations = 0;
            CurveSimplePath path = new CurveSimplePath(point);

            IEnumerable<GmCurve> curvesInCurrentPoint = curvesFromPoint;
            while (curvesInCurrentPoint.Count() == 1)
            {
                GmCurve currentCurve = curvesInCurrentPoint.First();
                if (currentCurve.IsSelected != mustBeSelected)
                    break;

                // Takes the end of the curve opposite the path's last point; for a curve from P to
                // Q reached at Q, nextPoint is P.
                GmPoint nextPoint = path.LastPoint != currentCurve.StartPoint ? currentCurve.StartPoint : currentCurve.EndPoint;

                if (onlyPlanarPath)
                {
                    // Tests the path as it would be with the candidate curve added; the fitted
                    // plane is not used afterwards.
                    List<GmCurve> curvesInPath = path.Curves.ToList();
                    // Adding also this currentCurve.
                    curvesInPath.Add(currentCurve);

                    CcPlane plane = new CcPlane();
                    if (!CcCurvesHelper.AreCurvesPlanar(curvesInPath.Select(c => c.CcSimpleCurve), out plane))
                    {
                        break;
                    }
                }

                path.AddCurve(currentCurve, nextPoint);
                // Only the curve just walked is excluded, so at an inner point of a chain the one
                // remaining curve becomes the next candidate. In a ring of curves every point
                // keeps offering one next curve, which is why the step limit below ends the walk.
                curvesInCurrentPoint = path.LastPoint.ParentCurves.Where(c => c.Length > 0).Except(curvesInCurrentPoint);

                iterations++;

                if (iterations > 1000)
                    break;
            }

            return path;
        }

        /// <summary>
        /// Extends the given curves outward from both boundary points along unbranched chains and
        /// returns the curves found, without curvesBetweenBoundaryPoints themselves. A side is
        /// walked only when exactly one nonzero-length curve outside the given set leaves its
        /// boundary point. Start-side curves come first, then end-side curves in the order walked
        /// from the end point.
        /// </summary>
        public static IEnumerable<GmCurve> FindLongestDefinitePath<T>(GmPoint startBoundaryPoint, GmPoint endBoundaryPoint, IEnumerable<T> curvesBetweenBoundaryPoints,
            bool mustBeSelected, bool onlyPlanarPath = false) where T : GmCurve
        {
            List<GmCurve> longestPath = new List<GmCurve>();

            // The given curves are excluded, so each walk starts on a curve outside them.
            IEnumerable<GmCurve> curvesConnectedToStart = startBoundaryPoint.ParentCurves.Where(c => c.Length > 0).Except(curvesBetweenBoundaryPoints);
            IEnumerable<GmCurve> curvesConnectedToEnd = endBoundaryPoint.ParentCurves.Where(c => c.Length > 0).Except(curvesBetweenBoundaryPoints);

            if (curvesConnectedToStart.Count() == 1)
            {
                CurveSimplePath curvePath = findLongestDefinitePath(curvesConnectedToStart, startBoundaryPoint, mustBeSelected, onlyPlanarPath);
                longestPath.AddRange(curvePath.Curves.Where(c => c.Length > 0));

                // If the walk from the start ended on an endpoint of the single curve leaving the
                // end point, the chain already reaches around to the end side, and walking from
                // the end would list the same curves again; the start-side result is returned
                // alone.
                if (curvesConnectedToEnd.Count() == 1)
                {
                    GmCurve lastCurveInEnd = curvesConnectedToEnd.First();
                    if (curvePath.LastPoint == lastCurveInEnd.StartPoint || curvePath.LastPoint == lastCurveInEnd.EndPoint)
                        return longestPath;
                }
            }

            //Opposite
            if (curvesConnectedToEnd.Count() == 1)
                longestPath.AddRange(findLongestDefinitePath(curvesConnectedToEnd, endBoundaryPoint, mustBeSelected, onlyPlanarPath).Curves);

            // An empty list means either that neither boundary point had exactly one outgoing
            // curve, or that each walk stopped at its first curve.
            return longestPath;
        }

        /// <summary>
        /// Returns true if some surface attached to one of the given simple curves has every
        /// outer-boundary edge among the curves. Only the outer boundary is compared, so hole edges
        /// play no part, and extra curves in the input do not prevent a match. For example, four
        /// curves bounding rectangle S return true, while three of them return false. An empty
        /// input returns false.
        /// </summary>
        public static bool ExistsSurfaceWithSameBoundary(IEnumerable<GmCurve> curves)
        {
            HashSet<GmSurface> surfacesFromCurves = new HashSet<GmSurface>();
            foreach (GmSimpleCurve curve in curves.OfType<GmSimpleCurve>())
            {
                foreach (GmSurface s in curve.ParentSurfaces)
                    surfacesFromCurves.Add(s);
            }

            foreach (GmSurface surface in surfacesFromCurves)
            {
                // foundSolid here records whether every outer edge of this surface was found among
                // the curves.
                bool foundSolid = true;
                foreach (GmSimpleCurve boundaryCurve in surface.OuterBoundary.Edges)
                {
                    if (!curves.Contains(boundaryCurve))
                    {
                        foundSolid = false;
                        break;
                    }
                }

                if (foundSolid)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Uses one curve as the given set, with its endpoints as the boundary points, so the
        /// result is the unbranched chains that continue from both ends of that curve.
        /// </summary>
        public static IEnumerable<GmCurve> FindLongestDefinitePath<T>(GmCurve curve, bool mustBeSelected, bool onlyPlanarPath) where T : GmCurve
        {
            return FindLongestDefinitePath(curve.StartPoint, curve.EndPoint, new GmCurve[] { curve }, mustBeSelected, onlyPlanarPath);
        }

        // WARNING: This algorithm is not optimal.
        //          In the given example you can see mistakes.
        //
        // ---------|-|--------|-|--------|---|--|---|-------|-|---------
        //                                       |   |
        // ---------|-|--------|-|--------|------|-|---------------------
        //
        // ---------|-|--------|-|--------|------|-|---------------------
        //                                          |
        // ---------|-|--------|-|--------|---|--|-|-------------|-|----X
        //                                       |               |
        // ---------|-|--------|-|--------|---|--------|----|----|-|-----
        public static List<IEnumerable<GmSimpleCurve>> FindShortestLoopsFromGivenCurves(IEnumerable<GmSimpleCurve> inputCurves, int? maxPathSize = null, bool onlyPlanarPath = false)
        {
            // Best-first search for the shortest closed loop of curves through each input curve.
            // Each accepted loop is appended to result, so later searches reject paths that
            // contain a loop already found. Paths are ranked by Length, so the first acceptable
            // closed path dequeued is the shortest one reachable within the limits: 200 queued
            // paths, 200 dequeued paths per round, and maxPathSize curves when given. Fast mode
            // stays on for the whole search and is switched off once at the end.
            CcGlobals.EnableFastMode(CcFastMode.All);
            List<IEnumerable<GmSimpleCurve>> result = new List<IEnumerable<GmSimpleCurve>>();

            // Each start curve gets up to four rounds. Because result grows, a loop accepted in
            // one round is rejected as an inner loop in the next, so later rounds can return other
            // loops through the same curve.
            const int MAX_ITERATIONS_FOR_START_CURVE = 4;

            foreach (GmSimpleCurve startCurve in inputCurves)
            {
                // MAX_ITERATIONS_FOR_START_CURVE is used to ensure finding of different shortest loop from the same start curve.
                for (int i = 0; i < MAX_ITERATIONS_FOR_START_CURVE; i++)
                {
                    int iterations = 0;
                    // The queue has a fixed capacity of 200; the expansion below stops adding
                    // paths once it is full instead of enqueuing beyond that capacity.
                    FastPriorityQueue<CurveLoopPath> bestCurvesLoopQueue = new FastPriorityQueue<CurveLoopPath>(200);
                    // Two seeds hold the start curve with the roles of its endpoints swapped:
                    // which end the path grows from and which end it must return to. This way both
                    // directions around the curve are searched.
                    CurveLoopPath forwardInitialPath = new CurveLoopPath(new GmSimpleCurve[] { startCurve }, startCurve.StartPoint, startCurve.EndPoint);
                    CurveLoopPath backwardInitialPath = new CurveLoopPath(new GmSimpleCurve[] { startCurve }, startCurve.EndPoint, startCurve.StartPoint);

                    bestCurvesLoopQueue.Enqueue(backwardInitialPath, backwardInitialPath.Length);
                    bestCurvesLoopQueue.Enqueue(forwardInitialPath, forwardInitialPath.Length);

                    while (bestCurvesLoopQueue.Count > 0)
                    {
                        // Dequeue returns the path with the smallest Length priority, so shorter
                        // candidate loops are examined before longer ones.
                        CurveLoopPath currentPath = bestCurvesLoopQueue.Dequeue();
                        if (currentPath.IsClosed())
                        {
                            // A closed path is dropped if it encloses a surface boundary, contains
                            // a loop already in result, or is non-planar when onlyPlanarPath is
                            // set. Dropped closed paths are not expanded further.
                            if (PathContainsInnerSurface(currentPath) || PathContainsInnerCurveLoop(currentPath, result) || (onlyPlanarPath && !PathIsPlanar(currentPath)))
                                continue;
                            else
                            {
                                result.Add(currentPath.Curves.OfType<GmSimpleCurve>());
                                // The break leaves only the while loop; the next round for this
                                // start curve then runs with the updated result.
                                break;
                            }
                        }

                        // maxPathSize limits which paths are expanded. With maxPathSize 3, a path
                        // of three curves is still tested for closure but gets no further curves.
                        if (!maxPathSize.HasValue || currentPath.Curves.Count() < maxPathSize.Value)
                        {
                            // Candidates are nonzero-length, non-frozen curves at the path's last
                            // point that the path does not already use.
                            IEnumerable<GmCurve> connectedCurves = currentPath.LastPoint.ParentCurves.Where(c => c.Length > 0 && !c.IsFrozen).Except(currentPath.Curves);
                            foreach (GmCurve connectedCurve in connectedCurves)
                            {
                                // The capacity can be dynamically increased if required (to avoid iterations != 200),
                                // but let's keep it this way.
                                if (bestCurvesLoopQueue.Count == 200) // successful loop is visited not always
                                    break;

                                // ContainsCurve is checked on top of the Except filter above; a
                                // candidate the path already holds is skipped.
                                if (currentPath.ContainsCurve(connectedCurve))
                                    continue;

                                GmPoint nextPoint = currentPath.LastPoint != connectedCurve.StartPoint ? connectedCurve.StartPoint : connectedCurve.EndPoint;

                                // A new path object is built for each candidate, so each branch is
                                // queued as its own entry with the candidate appended and
                                // nextPoint as its new end.
                                CurveLoopPath copyCurvesLoopPath = new CurveLoopPath(currentPath.Curves, nextPoint, currentPath.TargetPoint);
                                copyCurvesLoopPath.AddCurve(connectedCurve, nextPoint);

                                // If path contains simple 4 curves then in most cases it is planar.
                                if (copyCurvesLoopPath.Curves.Count() > 4)
                                {
                                    // Paths of five or more curves are queued only if their points
                                    // fit one plane. Straight lines contribute both end locations
                                    // and other curves contribute a raw approximation. After
                                    // duplicate points are removed, the fitted plane's largest
                                    // point distance must be under half of PlanarityTolerance.
                                    // Paths of four or fewer curves are queued without this test.
                                    CcPointList vertices = new CcPointList();
                                    IEnumerable<CcSimpleCurve> simpleCurvesInLoop = copyCurvesLoopPath.Curves.Select(c => c.CcCurve as CcSimpleCurve);

                                    foreach (CcSimpleCurve ccCurve in simpleCurvesInLoop)
                                    {
                                        if (ccCurve is CcLineCurve)
                                        {
                                            vertices.Add(ccCurve.VertexAtStart.Location);
                                            vertices.Add(ccCurve.VertexAtEnd.Location);
                                        }
                                        else
                                        {
                                            // Evaluating all points is too time consuming for B-Spline curves.
                                            CcPoint3d[] points = ccCurve.Approximate(SmoothingQuality.Raw, false);

                                            if (points != null)
                                                vertices.AddRange(points);
                                        }
                                    }

                                    // Some curves are not explicitly planar. Thus we have to check it.
                                    CcPlane plane = new CcPlane();
                                    // A failed fit also discards the path, since it is enqueued
                                    // only inside the success branch.
                                    double maxDistance = 0;
                                    if (CcPlane.FitPlaneToPointsOrthoReg(CcPoint3d.CullDuplicates(vertices), out plane, out maxDistance))
                                    {
                                        // Check if curve is planar only if parts are already planar.
                                        if (maxDistance < CcSettings.PlanarityTolerance / 2)
                                            bestCurvesLoopQueue.Enqueue(copyCurvesLoopPath, copyCurvesLoopPath.Length);
                                    }
                                }
                                else
                                {
                                    bestCurvesLoopQueue.Enqueue(copyCurvesLoopPath, copyCurvesLoopPath.Length);
                                }
                            }
                        }

                        // Every dequeued path counts here, closed or open. After 200 of them the
                        // round ends even if no loop was accepted.
                        iterations++;
                        if (200 == iterations) // successful loop is visited not always
                            break;
                    }
                }
            }

            CcGlobals.DisableFastMode();

            return result;
        }

        /// <summary>
        /// Best-first search for the shortest closed path that contains the given curves and joins
        /// startPoint and endPoint. It returns the path's curves, or null when no path is found
        /// within 10000 queued or 10000 expanded paths. A closed path is accepted if it encloses no
        /// surface boundary and, when onlyPlanarPath is set, is planar. Unlike the list search,
        /// frozen curves may be used and no earlier loops are compared.
        /// </summary>
        public static IEnumerable<GmCurve> FindShortestLoop<T>(GmPoint startPoint, GmPoint endPoint, IEnumerable<T> curves, int? maxPathSize, bool onlyPlanarPath) where T : GmCurve
        {
            CcGlobals.EnableFastMode(CcFastMode.All);

            const int MAX_ITERATIONS = 10000;

            int iterations = 0;

            var surfaceBoundaries = DataCenter.Instance.GmSurfaces.Select(s => s.OuterBoundary.Edges);
            // Fixed capacity of 10000; the expansion below stops adding paths at that count.
            FastPriorityQueue<CurveLoopPath> bestCurvesLoopQueue = new FastPriorityQueue<CurveLoopPath>(MAX_ITERATIONS);
            // Both seeds hold all the given curves. They differ only in which of startPoint and
            // endPoint the search grows from and which one it must reach.
            CurveLoopPath forwardInitialPath = new CurveLoopPath(curves, startPoint, endPoint);
            CurveLoopPath backwardInitialPath = new CurveLoopPath(curves, endPoint, startPoint);

            bestCurvesLoopQueue.Enqueue(backwardInitialPath, backwardInitialPath.Length);
            bestCurvesLoopQueue.Enqueue(forwardInitialPath, forwardInitialPath.Length);

            while (bestCurvesLoopQueue.Count > 0)
            {
                CurveLoopPath currentPath = bestCurvesLoopQueue.Dequeue();
                if (currentPath.IsClosed())
                {
                    // A closed path that fails these checks is neither returned nor expanded.
                    if (!PathContainsInnerSurface(currentPath) && (!onlyPlanarPath || PathIsPlanar(currentPath)))
                    {
                        // Fast mode is switched off before each of the two return statements.
                        CcGlobals.DisableFastMode();
                        return currentPath.Curves;
                    }
                }
                else
                {
                    // Unlike the list search, a path with exactly maxPathSize curves is skipped
                    // here without counting as an iteration.
                    if (maxPathSize.HasValue && currentPath.Curves.Count() == maxPathSize)
                        continue;

                    // Frozen curves are not filtered out here, unlike in
                    // FindShortestLoopsFromGivenCurves.
                    IEnumerable<GmCurve> connectedCurves = currentPath.LastPoint.ParentCurves.Where(c => c.Length > 0).Except(currentPath.Curves);
                    foreach (GmCurve connectedCurve in connectedCurves)
                    {
                        if (bestCurvesLoopQueue.Count == 10000) // successful loop is visited not always
                            break;

                        if (currentPath.ContainsCurve(connectedCurve))
                            continue;

                        GmPoint nextPoint = currentPath.LastPoint != connectedCurve.StartPoint ? connectedCurve.StartPoint : connectedCurve.EndPoint;

                        // A new path object is created for each candidate so that every branch is
                        // queued separately.
                        var copyCurvesLoopPath = new CurveLoopPath(currentPath.Curves, nextPoint, currentPath.TargetPoint);
                        copyCurvesLoopPath.AddCurve(connectedCurve, nextPoint);

                        // If path contains simple 4 curves then in most cases it is planar.
                        if (copyCurvesLoopPath.Curves.Count() > 4)
                        {
                            CcPointList vertices = new CcPointList();
                            IEnumerable<CcSimpleCurve> simpleCurvesInLoop = copyCurvesLoopPath.Curves.Select(c => c.CcCurve as CcSimpleCurve);

                            foreach (var ccCurve in simpleCurvesInLoop)
                            {
                                if (ccCurve is CcLineCurve)
                                {
                                    vertices.Add(ccCurve.VertexAtStart.Location);
                                    vertices.Add(ccCurve.VertexAtEnd.Location);
                                }
                                else
                                {
                                    // Evaluating all points is too time consuming for B-Spline curves.
                                    CcPoint3d[] points = ccCurve.Approximate(SmoothingQuality.Raw, false);

                                    if (points != null)
                                        vertices.AddRange(points);
                                }
                            }

                            // Some curves are not explicitly planar. Thus we have to check it.
                            CcPlane plane = new CcPlane();
                            double maxDistance = 0;
                            if (CcPlane.FitPlaneToPointsOrthoReg(CcPoint3d.CullDuplicates(vertices), out plane, out maxDistance))
                            {
                                // Check if curve is planar only if parts are already planar.
                                if (maxDistance < CcSettings.PlanarityTolerance / 2)
                                    bestCurvesLoopQueue.Enqueue(copyCurvesLoopPath, copyCurvesLoopPath.Length);
                            }
                        }
                        else
                        {
                            bestCurvesLoopQueue.Enqueue(copyCurvesLoopPath, copyCurvesLoopPath.Length);
                        }

                    }

                    // Only expanded open paths are counted; closed paths never reach this counter.
                    iterations++;
                    if (MAX_ITERATIONS == iterations) // successful loop is visited not always
                        break;
                }
            }

            CcGlobals.DisableFastMode();
            // null, not an empty sequence, signals that no acceptable loop was found.
            return null;
        }

        /// <summary>
        /// Returns true if any existing loop lies inside closedPath. That holds when all of its
        /// curves are in closedPath. It also holds when its curves missing from closedPath form
        /// chains whose ends all lie on closedPath's vertices and no curve outside the missing set
        /// joins those ends. Loops that share no curve with closedPath are skipped, and so is any
        /// partial match when closedPath has three curves or fewer.
        /// </summary>
        public static bool PathContainsInnerCurveLoop(CurveLoopPath closedPath, IEnumerable<IEnumerable<GmSimpleCurve>> existingLoops)
        {
            // Vertices of closedPath are read once and used below to test whether chain ends lie
            // on the path.
            IEnumerable<GmPoint> verticesInClosedPath = closedPath.Vertices;

            foreach (IEnumerable<GmSimpleCurve> existingLoop in existingLoops)
            {
                List<GmSimpleCurve> notFoundCurves = new List<GmSimpleCurve>();
                foreach (GmSimpleCurve crvExistingLoop in existingLoop)
                {
                    bool isContained = false;
                    foreach (GmCurve crvClosedPath in closedPath.Curves)
                    {
                        if (crvClosedPath == crvExistingLoop)
                        {
                            isContained = true;
                            break;
                        }
                    }

                    if (!isContained)
                        notFoundCurves.Add(crvExistingLoop);
                }

                // If something was not found then ste small chance (or even not allowed) that existingLoop is equl to closedPath or existingLoop is contained in closedPath.
                if (notFoundCurves.Count > 0)
                {
                    // A loop that shares no curve with closedPath is not inner by this test, and a
                    // path of three or fewer curves is never treated as enclosing a partly shared
                    // loop.
                    if (notFoundCurves.Count == existingLoop.Count() || closedPath.Curves.Count() <= 3)
                        continue;

                    // 2 Points must belong to some connected not found curve -> need to find start and end points (with degree 1) connected to nonfound curves.
                    var notFoundPointsDegree = new Dictionary<GmPoint, int>();
                    // Counts how many missing curves touch each point; a point with count 1 ends a
                    // chain of missing curves. Example: missing curves B-E and E-A give B 1, E 2
                    // and A 1, so B and A are the chain ends.
                    foreach (var crv in notFoundCurves)
                    {
                        if (!notFoundPointsDegree.ContainsKey(crv.StartPoint))
                            notFoundPointsDegree[crv.StartPoint] = 1;
                        else
                            notFoundPointsDegree[crv.StartPoint]++;

                        if (!notFoundPointsDegree.ContainsKey(crv.EndPoint))
                            notFoundPointsDegree[crv.EndPoint] = 1;
                        else
                            notFoundPointsDegree[crv.EndPoint]++;
                    }

                    // Keep this syntax.
                    var startAndEndPointsOfIndependentConnectedCurves = notFoundPointsDegree.Where(p => p.Value == 1).Select(p => p.Key);
                    // Points are not part of closedPath.
                    bool isPointPartOfClosedPath = startAndEndPointsOfIndependentConnectedCurves.All(point => verticesInClosedPath.Contains(point));
                    // If any chain end lies off closedPath, the missing curves lead away from the
                    // path and the loop is not treated as inner. With no count-1 points, All
                    // returns true and this check passes.
                    if (!isPointPartOfClosedPath)
                        continue;

                    // If detected curve are not connected then its curveLoop is contained in closedPath.
                    IEnumerable<GmCurve> curvesConnectedToBothPoints = null;
                    bool areCurvesConnectedToBothPoints = false;

                    // Iterate over points, belonging to independet connectedCurves.
                    // Connected curves must contains at least 1 curve from notFoundCurves
                    foreach (var point in startAndEndPointsOfIndependentConnectedCurves)
                    {
                        // Starts from the first end's curves and intersects them with each
                        // following end's curves. Once the running intersection holds a curve that
                        // is not missing, the ends seen so far share such a curve and the loop is
                        // not treated as inner. For ends B and A with closedPath using curve A-B,
                        // that curve lies in both sets and is not missing, so the loop is skipped.
                        if (curvesConnectedToBothPoints == null)
                        {
                            curvesConnectedToBothPoints = point.ParentCurves.ToList();
                            continue;
                        }

                        curvesConnectedToBothPoints = curvesConnectedToBothPoints.Intersect(point.ParentCurves);
                        if (curvesConnectedToBothPoints.Any(c => !notFoundCurves.Contains(c)))
                        {
                            areCurvesConnectedToBothPoints = true;
                            break;
                        }
                    }

                    if (areCurvesConnectedToBothPoints)
                        continue;

                    // No such joining curve was found, so the existing loop counts as enclosed by
                    // closedPath.
                    return true;
                }
                else
                {
                    // Every curve of the existing loop is in closedPath, so the loop is contained
                    // outright.
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Delegates to the library planarity test over each path curve's CcSimpleCurve; the fitted
        /// plane is discarded.
        /// </summary>
        public static bool PathIsPlanar(CurveLoopPath inputLoop)
        {
            CcPlane plane = new CcPlane();
            return CcCurvesHelper.AreCurvesPlanar(inputLoop.Curves.Select(c => c.CcSimpleCurve), out plane);
        }

        /// <summary>
        /// Uses the outer boundaries of all surfaces attached to the path's simple curves as the
        /// existing loops. A closed path that contains or encloses such a boundary therefore counts
        /// as containing a surface. Only surfaces that touch the path are examined.
        /// </summary>
        public static bool PathContainsInnerSurface(CurveLoopPath inputLoop)
        {
            HashSet<GmSurface> surfacesFromCurves = new HashSet<GmSurface>();
            foreach (GmSimpleCurve curve in inputLoop.Curves.OfType<GmSimpleCurve>())
            {
                foreach (GmSurface s in curve.ParentSurfaces)
                    surfacesFromCurves.Add(s);
            }

            return PathContainsInnerCurveLoop(inputLoop, surfacesFromCurves.Select(s => s.OuterBoundary.Edges));
        }

        /// <summary>
        /// The same test one level up: the outer-boundary faces of solids attached to the path's
        /// surfaces serve as the existing loops.
        /// </summary>
        public static bool PathContainsInnerSolid(SurfaceLoopPath inputLoop)
        {
            HashSet<GmSolid> solidsFromLoopSurfaces = new HashSet<GmSolid>();
            foreach (GmSurface s in inputLoop.Surfaces)
            {
                foreach (GmSolid solid in s.ParentSolids)
                    solidsFromLoopSurfaces.Add(solid);
            }

            return PathContainsInnerSurfaceLoop(inputLoop, solidsFromLoopSurfaces.Select(s => s.OuterBoundary.Faces));
        }

        /// <summary>
        /// Surface counterpart of PathContainsInnerCurveLoop. An existing face set counts as inner
        /// if all its surfaces are in closedPath. It also counts if the border edges of its missing
        /// surfaces all lie in closedPath.Edges and, when there are exactly four such edges, no two
        /// of them share a surface outside the missing set. Face sets with no surface in common are
        /// skipped, and unlike the curve version there is no minimum path size.
        /// </summary>
        public static bool PathContainsInnerSurfaceLoop(SurfaceLoopPath closedPath, IEnumerable<IEnumerable<GmSurface>> existingLoops)
        {
            var edgesInClosedPath = closedPath.Edges;

            foreach (var existingLoop in existingLoops)
            {
                List<GmSurface> notFoundSurfaces = new List<GmSurface>();
                foreach (GmSurface srfExistingLoop in existingLoop)
                {
                    bool isContained = false;
                    foreach (GmSurface srfClosedPath in closedPath.Surfaces)
                    {
                        if (srfClosedPath == srfExistingLoop)
                        {
                            isContained = true;
                            break;
                        }
                    }

                    if (!isContained)
                        notFoundSurfaces.Add(srfExistingLoop);
                }

                // If something was not found then ste small chance (or even not allowed) that existingLoop is equal to closedPath or existingLoop is contained in closedPath.
                if (notFoundSurfaces.Count > 0)
                {
                    if (notFoundSurfaces.Count == existingLoop.Count())
                        continue;

                    // Counts how many missing surfaces have each edge on their outer boundary; an
                    // edge with count 1 borders the missing patch instead of lying between two of
                    // its surfaces. Example: two adjacent missing quads share one edge with count
                    // 2 and expose six edges with count 1.
                    Dictionary<GmSimpleCurve, int> edgesDegree = new Dictionary<GmSimpleCurve, int>();
                    foreach (var not in notFoundSurfaces)
                    {
                        foreach (var edge in not.OuterBoundary.Edges)
                        {
                            if (!edgesDegree.ContainsKey(edge))
                                edgesDegree[edge] = 1;
                            else
                                edgesDegree[edge]++;
                        }
                    }

                    var independetEdges = edgesDegree.Where(c => c.Value == 1).Select(c => c.Key);
                    // Edges are not part of closedPath.
                    bool isPointPartOfClosedPath = independetEdges.All(edge => edgesInClosedPath.Contains(edge));
                    // If any border edge is absent from closedPath, the missing surfaces reach
                    // outside the path and the face set is not treated as inner.
                    if (!isPointPartOfClosedPath)
                        continue;


                    // If tehere are 4 not found independet edges, then find (1-2, 2-3, 3-4, 4-1) pairs and write test that pairs have same one surface.
                    // Only then we are sure that 4 edges build same boundary closed path.
                    if (independetEdges.Count() == 4)
                    {
                        // The four parent-surface lists feed all six pair checks. If any pair
                        // shares a surface outside the missing set, that surface closes the border
                        // off and the face set is not treated as inner. Border sets of any other
                        // size skip this check.
                        var parentSurfacesOfEdge1 = independetEdges.ElementAt(0).ParentSurfaces.ToList();
                        var parentSurfacesOfEdge2 = independetEdges.ElementAt(1).ParentSurfaces.ToList();
                        var parentSurfacesOfEdge3 = independetEdges.ElementAt(2).ParentSurfaces.ToList();
                        var parentSurfacesOfEdge4 = independetEdges.ElementAt(3).ParentSurfaces.ToList();

                        bool anyParentSurfaceInNotFoundEdge = parentSurfacesOfEdge1.Intersect(parentSurfacesOfEdge2).Any(s => !notFoundSurfaces.Contains(s)) ||
                            parentSurfacesOfEdge1.Intersect(parentSurfacesOfEdge3).Any(s => !notFoundSurfaces.Contains(s)) ||
                            parentSurfacesOfEdge1.Intersect(parentSurfacesOfEdge4).Any(s => !notFoundSurfaces.Contains(s)) ||
                            parentSurfacesOfEdge2.Intersect(parentSurfacesOfEdge3).Any(s => !notFoundSurfaces.Contains(s)) ||
                            parentSurfacesOfEdge2.Intersect(parentSurfacesOfEdge4).Any(s => !notFoundSurfaces.Contains(s)) ||
                            parentSurfacesOfEdge3.Intersect(parentSurfacesOfEdge4).Any(s => !notFoundSurfaces.Contains(s));

                        if (anyParentSurfaceInNotFoundEdge)
                            continue;
                    }
                    // Reached when every border edge lies on closedPath and no pair check
                    // objected.
                    return true;
                }
                else
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true if a nonzero-length curve at either point has both points among its
        /// AllVertices and its runtime type equals curveType exactly, so subclasses of curveType do
        /// not match. If startPoint equals endPoint, any curve of that type through the point
        /// qualifies.
        /// </summary>
        public static bool ExistsCurveWithSameEndPoints(Type curveType, GmPoint startPoint, GmPoint endPoint)
        {
            // The HashSet keeps a curve attached to both points from being examined twice.
            HashSet<GmCurve> curvesInPoint = new HashSet<GmCurve>();
            foreach (GmCurve curve in startPoint.ParentCurves.Where(c => c.Length > 0))
            {
                curvesInPoint.Add(curve);
            }

            foreach (GmCurve curve in endPoint.ParentCurves.Where(c => c.Length > 0))
            {
                curvesInPoint.Add(curve);
            }

            foreach (GmCurve curve in curvesInPoint)
            {
                bool containsStart = false;
                bool containsEnd = false;
                foreach (GmPoint vertex in curve.AllVertices)
                {
                    if (startPoint == vertex)
                        containsStart = true;

                    if (endPoint == vertex)
                        containsEnd = true;

                    // The test runs after each vertex, so it succeeds as soon as both points have
                    // been seen, in either order.
                    if (containsStart && containsEnd && curve.GetType() == curveType)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True if a nonzero-length curve in the set has point as its StartPoint or EndPoint; only
        /// those two ends are compared.
        /// </summary>
        private static bool isPointUsedByCurves(GmPoint point, IEnumerable<GmCurve> curves)
        {
            foreach (GmCurve curve in curves.Where(c => c.Length > 0))
            {
                if (curve.StartPoint == point || curve.EndPoint == point)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Surface counterpart of the curve loop search. For each input surface, up to two
        /// best-first rounds grow surface paths by neighbouring surfaces. Each round accepts the
        /// first closed path that neither encloses a solid's outer faces nor contains a loop
        /// already in result. Paths are ranked by CalculatePriority, and at most 200 paths are
        /// queued.
        /// </summary>
        public static List<IEnumerable<GmSurface>> FindShortestLoopsFromGivenSurfaces(IEnumerable<GmSurface> inputSurfaces, int? maxPathSize = null)
        {
            List<IEnumerable<GmSurface>> result = new List<IEnumerable<GmSurface>>();

            var solidBoundaries = DataCenter.Instance.GmSolids.Select(s => s.OuterBoundary.Faces);

            // Two rounds per start surface. A loop accepted in the first round is in result for
            // the second, which rejects it, so that round can find another loop.
            const int MAX_ITERATIONS_FOR_START_SURFACE = 2;

            foreach (GmSurface startSurface in inputSurfaces)
            {
                // MAX_ITERATIONS_FOR_START_SURFACE is used to ensure finding of different shortest loop from the same start surface.
                for (int i = 0; i < MAX_ITERATIONS_FOR_START_SURFACE; i++)
                {
                    int iterations = 0;
                    FastPriorityQueue<SurfaceLoopPath> bestSurfaceLoopQueue = new FastPriorityQueue<SurfaceLoopPath>(200);
                    // A single seed: the path holds only the start surface, which is also its last
                    // surface.
                    SurfaceLoopPath surfaceLoopPath = new SurfaceLoopPath(new GmSurface[] { startSurface }, startSurface);

                    bestSurfaceLoopQueue.Enqueue(surfaceLoopPath, surfaceLoopPath.CalculatePriority());

                    while (bestSurfaceLoopQueue.Count > 0)
                    {
                        SurfaceLoopPath currentPath = bestSurfaceLoopQueue.Dequeue();
                        if (currentPath.IsClosed())
                        {
                            // Rejected closed paths are neither accepted nor expanded; an accepted
                            // one ends the round.
                            if (PathContainsInnerSolid(currentPath) || PathContainsInnerSurfaceLoop(currentPath, result))
                                continue;
                            else
                            {
                                result.Add(currentPath.Surfaces);
                                break;
                            }
                        }

                        // With maxPathSize 3, a path of three surfaces is tested for closure but
                        // not expanded.
                        if (!maxPathSize.HasValue || maxPathSize.Value > currentPath.Surfaces.Count())
                        {
                            // Neighbours are surfaces that share any edge of any boundary of the
                            // last surface, outer or hole, and that the path does not already
                            // hold. The HashSet lists each neighbour once even when it shares
                            // several edges.
                            HashSet<GmSurface> connectedSurfaces = new HashSet<GmSurface>();
                            foreach (GmSurfaceBoundary boundary in currentPath.LastSurface.GetAllBoundaries())
                            {
                                foreach (GmSimpleCurve e in boundary.Edges)
                                {
                                    foreach (GmSurface s in e.ParentSurfaces)
                                    {
                                        if (!currentPath.Surfaces.Contains(s))
                                            connectedSurfaces.Add(s);
                                    }
                                }
                            }

                            foreach (GmSurface connectedSurface in connectedSurfaces)
                            {
                                if (bestSurfaceLoopQueue.Count == 200) // successful loop is visited not always
                                    break;

                                // Each neighbour gets its own path object, which then records the
                                // neighbour as its last surface before it is queued.
                                SurfaceLoopPath copySurfaceLoopPath = new SurfaceLoopPath(currentPath.Surfaces, connectedSurface);
                                copySurfaceLoopPath.AddSurface(connectedSurface, connectedSurface);
                                bestSurfaceLoopQueue.Enqueue(copySurfaceLoopPath, copySurfaceLoopPath.CalculatePriority());
                            }

                            // Here iterations grows only when a path is expanded, so rejected
                            // closed paths and paths at maxPathSize do not count toward the 200.
                            iterations++;
                            if (200 == iterations) // successful loop is visited not always
                                break;
                        }
                    }
                }
            }

            return result;
        }

        private static bool samePathExists(SurfaceLoopPath referencePath, List<SurfaceLoopPath> pathes)
        {
            foreach (SurfaceLoopPath slp in pathes)
            {
                if (referencePath.SameSurfacesInPath(slp))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the surfaces of the first closed path that encloses no solid, or null. The
        /// search seeds one path per given surface, and each seed starts from all the given
        /// surfaces with that surface as the one to grow from. The queue capacity is the larger of
        /// 1000 and the surface count, adding stops at 1000 queued paths, and the search ends after
        /// 1000 open paths are dequeued.
        /// </summary>
        public static IEnumerable<GmSurface> FindShortestLoop<T>(IEnumerable<T> surfaces, int? maxPathSize = null) where T : GmSurface
        {
            int iterations = 0;
            List<SurfaceLoopPath> gloabalCollectedPaths = new List<SurfaceLoopPath>();
            FastPriorityQueue<SurfaceLoopPath> bestSurfaceLoopQueue = new FastPriorityQueue<SurfaceLoopPath>(Math.Max(1000, surfaces.Count()));

            foreach (T surface in surfaces)
            {
                // Because every seed starts from the whole input set, any closed path returned
                // includes all the given surfaces.
                SurfaceLoopPath surfaceLoopPath = new SurfaceLoopPath(surfaces, surface);
                bestSurfaceLoopQueue.Enqueue(surfaceLoopPath, surfaceLoopPath.CalculatePriority());
                gloabalCollectedPaths.Add(surfaceLoopPath);
            }

            while (bestSurfaceLoopQueue.Count > 0)
            {
                SurfaceLoopPath currentPath = bestSurfaceLoopQueue.Dequeue();
                if (currentPath.IsClosed())
                {
                    // A closed path that encloses a solid is dropped without being expanded.
                    if (!PathContainsInnerSolid(currentPath))
                        return currentPath.Surfaces;
                }
                else
                {
                    if (!maxPathSize.HasValue || maxPathSize.Value > currentPath.Surfaces.Count())
                    {
                        // Neighbours are found as in the list search, through shared edges of all
                        // boundaries of the last surface.
                        HashSet<GmSurface> connectedSurfaces = new HashSet<GmSurface>();
                        foreach (GmSurfaceBoundary boundary in currentPath.LastSurface.GetAllBoundaries())
                        {
                            foreach (GmSimpleCurve e in boundary.Edges)
                            {
                                foreach (GmSurface s in e.ParentSurfaces)
                                {
                                    if (!currentPath.Surfaces.Contains(s))
                                        connectedSurfaces.Add(s);
                                }
                            }
                        }


                        foreach (GmSurface connectedSurface in connectedSurfaces)
                        {
                            if (bestSurfaceLoopQueue.Count == 1000) // successful loop is visited not always
                                break;

                            SurfaceLoopPath copySurfaceLoopPath = new SurfaceLoopPath(currentPath.Surfaces, connectedSurface);
                            copySurfaceLoopPath.AddSurface(connectedSurface, connectedSurface);
                            bestSurfaceLoopQueue.Enqueue(copySurfaceLoopPath, copySurfaceLoopPath.CalculatePriority());
                            gloabalCollectedPaths.Add(copySurfaceLoopPath);
                        }
                    }

                    // Every dequeued open path counts, including one at maxPathSize that was not
                    // expanded.
                    iterations++;
                    if (1000 == iterations) // successful loop is visited not always
                        break;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true if some solid that owns one of the surfaces has every face of all its
        /// boundaries, hole boundaries included, among the given surfaces. Extra surfaces do not
        /// prevent a match, and an empty input returns false.
        /// </summary>
        public static bool ExistsSolidWithSameSurfaces(IEnumerable<GmSurface> surfaces)
        {
            HashSet<GmSolid> solidsFromSurfaces = new HashSet<GmSolid>();
            foreach (GmSurface surface in surfaces)
            {
                foreach (GmSolid s in surface.ParentSolids)
                    solidsFromSurfaces.Add(s);
            }

            foreach (GmSolid solid in solidsFromSurfaces)
            {
                bool foundSolid = true;
                foreach (GmSolidBoundary boundary in solid.GetAllBoundaries())
                {
                    foreach (GmSurface boundarySurface in boundary.Faces)
                    {
                        if (!surfaces.Contains(boundarySurface))
                        {
                            foundSolid = false;
                            // The break leaves only the face loop, but foundSolid stays false, so
                            // the remaining boundaries cannot set it back to true.
                            break;
                        }
                    }
                }

                if (foundSolid)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Collects the given entities together with everything beneath them. Points are added as
        /// given and curves with all their vertices. Surfaces come with all their boundary curves
        /// and corner vertices. Solids come with the faces of their outer boundary and of their
        /// hole solids' outer boundaries, and interfaces with their two curves or surfaces.
        /// HashSets drop duplicates shared by several entities, and any argument may be null, in
        /// which case it is skipped.
        /// </summary>
        public static EntitiesGroup GetCompleteGeometryHiarchy(IEnumerable<GmPoint> points, IEnumerable<GmCurve> curves, IEnumerable<GmSurface> surfaces, IEnumerable<GmSolid> solids, IEnumerable<GmInterface2d> interfaces2d, IEnumerable<GmInterface3d> interfaces3d)
        {
            EntitiesGroup preselectedGroup = new EntitiesGroup();

            HashSet<GmPoint> allVertices = new HashSet<GmPoint>();
            HashSet<GmCurve> allCurves = new HashSet<GmCurve>();
            HashSet<GmSurface> allSurfaces = new HashSet<GmSurface>();
            HashSet<GmSolid> allSolids = new HashSet<GmSolid>();
            HashSet<GmInterface2d> allInterfaces2d = new HashSet<GmInterface2d>();
            HashSet<GmInterface3d> allInterfaces3d = new HashSet<GmInterface3d>();

            // Adds a curve and every vertex in AllVertices, not only its two ends.
            Action<GmCurve> processCurve = (c) =>
            {
                allCurves.Add(c);
                foreach (GmPoint vertex in c.AllVertices)
                    allVertices.Add(vertex);
            };

            Action<GmSurface> processSurface = (s) =>
            {
                allSurfaces.Add(s);

                List<GmPoint> cornerVertices;
                List<GmCurve> curvesBelongingToSurface;
                // CcBoundaryType.All includes the curves and corner vertices of hole boundaries as
                // well as the outer one.
                s.GetAllVerticesAndEdges(CcBoundaryType.All, out cornerVertices, out curvesBelongingToSurface);
                foreach (GmCurve c in curvesBelongingToSurface)
                    allCurves.Add(c);

                foreach (GmPoint v in cornerVertices)
                    allVertices.Add(v);
            };

            // Process all points.
            if (null != points)
            {
                foreach (GmPoint p in points)
                {
                    allVertices.Add(p);
                }
            }

            // Process all curves.
            if (null != curves)
            {
                foreach (GmCurve c in curves)
                {
                    processCurve(c);
                }
            }

            // Process all surfaces.
            if (null != surfaces)
            {
                foreach (GmSurface s in surfaces)
                {
                    processSurface(s);
                }
            }

            // Process all solids.
            if (null != solids)
            {
                foreach (GmSolid s in solids)
                {
                    // Hole solids themselves are not added to the solid list, only their outer
                    // faces and what lies under those faces.
                    allSolids.Add(s);

                    foreach (GmSurface outerSurface in s.OuterBoundary.Faces)
                    {
                        processSurface(outerSurface);
                    }

                    if (s.HasHoleSolids)
                    {
                        foreach (GmSolid hs in s.HoleSolids)
                        {
                            foreach (GmSurface holeSurface in hs.OuterBoundary.Faces)
                            {
                                processSurface(holeSurface);
                            }
                        }
                    }
                }
            }

            // Process all interfaces 2D.
            if (null != interfaces2d)
            {
                foreach (GmInterface2d i2d in interfaces2d)
                {
                    allInterfaces2d.Add(i2d);

                    // Both curves of a 2D interface are added along with their vertices; the
                    // interface itself goes into its own set.
                    processCurve(i2d.FirstCurve);
                    processCurve(i2d.SecondCurve);
                }
            }

            // Process all interfaces 3D.
            if (null != interfaces3d)
            {
                foreach (GmInterface3d i3d in interfaces3d)
                {
                    allInterfaces3d.Add(i3d);

                    processSurface(i3d.FirstSurface);
                    processSurface(i3d.SecondSurface);
                }
            }

            // Each list is assigned only when it is non-empty, so an empty category keeps whatever
            // a new EntitiesGroup holds by default.
            if (allInterfaces2d.Count > 0)
                preselectedGroup.Interfaces2d = new List<GmInterface2d>(allInterfaces2d);

            if (allInterfaces3d.Count > 0)
                preselectedGroup.Interfaces3d = new List<GmInterface3d>(allInterfaces3d);

            if (allVertices.Count > 0)
                preselectedGroup.Points = new List<GmPoint>(allVertices);

            if (allCurves.Count > 0)
                preselectedGroup.Curves = new List<GmCurve>(allCurves);

            if (allSurfaces.Count > 0)
                preselectedGroup.Surfaces = new List<GmSurface>(allSurfaces);

            if (allSolids.Count > 0)
                preselectedGroup.Solids = new List<GmSolid>(allSolids);

            return preselectedGroup;
        }

        // WARNING: This method collects also surface inner holes, but not its hole surfaces!
        public static EntitiesGroup GetOnlyTheHighestGeometry(IEnumerable<GmObject> geometry)
        {
            // Splits the mixed sequence by type with OfType and passes each part on. geometry is
            // enumerated separately for each type, so it must yield the same items every time.
            return GetOnlyTheHighestGeometry(geometry.OfType<GmPoint>(), geometry.OfType<GmCurve>(), geometry.OfType<GmSurface>(), geometry.OfType<GmSolid>(),
                geometry.OfType<GmInterface2d>(), geometry.OfType<GmInterface3d>());
        }

        /// <summary>
        /// Reduces the input to the entities not covered by a given higher one. All solids and
        /// interfaces are kept, and a surface, curve or point is dropped when something above it in
        /// the input is kept. Example: a solid, one of its faces, an edge of that face and a point
        /// on that edge reduce to the solid alone. Unlike GetCompleteGeometryHiarchy, no argument
        /// may be null, because each is enumerated directly. Interfaces never remove anything below
        /// them.
        /// </summary>
        public static EntitiesGroup GetOnlyTheHighestGeometry(IEnumerable<GmPoint> points, IEnumerable<GmCurve> curves, IEnumerable<GmSurface> surfaces, IEnumerable<GmSolid> solids,
            IEnumerable<GmInterface2d> interfaces2d, IEnumerable<GmInterface3d> interfaces3d)
        {
            HashSet<GmPoint> relevantPoints = new HashSet<GmPoint>();
            HashSet<GmCurve> relevantCurves = new HashSet<GmCurve>();
            HashSet<GmSurface> relevantSurfaces = new HashSet<GmSurface>();
            HashSet<GmSolid> relevantSolids = new HashSet<GmSolid>();
            HashSet<GmInterface2d> relevantInterfaces2d = new HashSet<GmInterface2d>();
            HashSet<GmInterface3d> relevantInterfaces3d = new HashSet<GmInterface3d>();

            // Solids and interfaces are top-level here and are kept as given; the HashSets only
            // remove repeated inputs.
            foreach (GmSolid solid in solids)
                relevantSolids.Add(solid);

            foreach (GmInterface3d i3d in interfaces3d)
                relevantInterfaces3d.Add(i3d);

            foreach (GmInterface2d i2d in interfaces2d)
                relevantInterfaces2d.Add(i2d);

            // Remove surfaces with higher level geometry!
            foreach (GmSurface surface in surfaces)
            {
                // A surface is covered if a parent solid was given, if that parent is a hole solid
                // whose ParentHoleSolid was given, or if a given solid lists that parent among its
                // HoleSolids.
                bool containsSolid = false;
                foreach (GmSolid parentSolid in surface.ParentSolids)
                {
                    if (relevantSolids.Contains(parentSolid))
                    {
                        containsSolid = true;
                        break;
                    }
                    else if (parentSolid.IsHoleSolid && relevantSolids.Contains(parentSolid.ParentHoleSolid))
                    {
                        containsSolid = true;
                        break;
                    }
                    else
                    {
                        // If parentSolid is not part of base solids and parentSolid its from inner solid
                        // then find inner solids in base solids.

                        foreach (GmSolid containerOfInnerSolids in relevantSolids.Where(s => s.HasHoleSolids))
                        {
                            if (containerOfInnerSolids.HoleSolids.Contains(parentSolid))
                            {
                                containsSolid = true;
                                break;
                            }
                        }
                    }
                }

                if (!containsSolid)
                    relevantSurfaces.Add(surface);
            }

            // Remove curves with higher level geometry!
            foreach (GmSimpleCurve curve in curves.OfType<GmSimpleCurve>())
            {
                // A simple curve is covered if a parent surface was kept, if that parent is a hole
                // surface whose ParentHoleSurface was kept, or if a parent solid of the parent
                // surface was given directly or holds it as a hole solid. The solid test is needed
                // because surfaces under given solids were already left out of relevantSurfaces
                // above.
                bool containsSurface = false;
                foreach (GmSurface parentSurface in curve.ParentSurfaces)
                {
                    if (relevantSurfaces.Contains(parentSurface))
                    {
                        containsSurface = true;
                        break;
                    }
                    else if (parentSurface.IsHoleSurface && relevantSurfaces.Contains(parentSurface.ParentHoleSurface))
                    {
                        containsSurface = true;
                        break;
                    }
                    else
                    {
                        // If solid above the given surface exists (was removed before) then surface does not belong to final result.
                        // The same applies when surface in relevant surfaces from upper interface.
                        foreach (GmSolid parentSolid in parentSurface.ParentSolids)
                        {
                            if (relevantSolids.Contains(parentSolid))
                            {
                                containsSurface = true;
                                break;
                            }
                            else
                            {
                                // If parentSolid is not part of base solids and parentSolid its from inner solid
                                // then find inner solids in base solids.

                                foreach (GmSolid containerOfInnerSolids in relevantSolids.Where(s => s.HasHoleSolids))
                                {
                                    if (containerOfInnerSolids.HoleSolids.Contains(parentSolid))
                                    {
                                        containsSurface = true;
                                        break;
                                    }
                                }
                            }
                        }

                        if (containsSurface)
                            break;
                    }
                }

                if (!containsSurface)
                    relevantCurves.Add(curve);
            }

            // If any curve belongs to curve composite then all curve composites are relevant!!!
            foreach (GmCompoundCurve compositeCurve in curves.OfType<GmCompoundCurve>())
            {
                // Compound curves are kept without any check, whatever lies above them.
                relevantCurves.Add(compositeCurve);
            }

            // Remove points with higher level geometry!
            foreach (GmPoint point in points)
            {
                // A point is covered if a parent curve was kept, or, for simple parent curves, if
                // a parent surface was kept or that surface's parent solid was given or is a hole
                // solid of a given one. Hole-surface links are not followed for points.
                bool containsGeometry = false;
                foreach (GmCurve curveInPoint in point.ParentCurves)
                {
                    // Meaning point has higher level geometry - curve above.
                    if (relevantCurves.Contains(curveInPoint))
                    {
                        containsGeometry = true;
                        break;
                    }
                    else if (curveInPoint is GmSimpleCurve)
                    {
                        foreach (GmSurface surfaceParentOfCurve in (curveInPoint as GmSimpleCurve).ParentSurfaces)
                        {
                            // Meaning point has higher level geometry - surface above.
                            if (relevantSurfaces.Contains(surfaceParentOfCurve))
                            {
                                containsGeometry = true;
                                break;
                            }
                            else
                            {
                                foreach (GmSolid solidParentOfCurve in surfaceParentOfCurve.ParentSolids)
                                {
                                    // Meaning point has higher level geometry - solid above.
                                    if (relevantSolids.Contains(solidParentOfCurve))
                                    {
                                        containsGeometry = true;
                                        break;
                                    }
                                    else
                                    {
                                        // If parentSolid is not part of base solids and parentSolid its from inner solid
                                        // then find inner solids in base solids.

                                        foreach (GmSolid containerOfInnerSolids in relevantSolids.Where(s => s.HasHoleSolids))
                                        {
                                            if (containerOfInnerSolids.HoleSolids.Contains(solidParentOfCurve))
                                            {
                                                containsGeometry = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (containsGeometry)
                                    break;
                            }
                        }
                    }

                    // Vertices from 2D interfaces are added before with its 
                    // enclosing curves - no control is needed.

                    if (containsGeometry)
                        break;
                }

                if (!containsGeometry)
                    relevantPoints.Add(point);
            }

            // Unlike GetCompleteGeometryHiarchy, every category is assigned here, empty or not.
            return new EntitiesGroup()
            {
                Points = relevantPoints.ToList(),
                Curves = relevantCurves.ToList(),
                Surfaces = relevantSurfaces.ToList(),
                Solids = relevantSolids.ToList(),
                Interfaces2d = relevantInterfaces2d.ToList(),
                Interfaces3d = relevantInterfaces3d.ToList()
            };
        }

        /// <summary>
        /// Appends the boundary edges that pass condition, plus those edges' end points that pass
        /// it and are not yet listed; a null condition keeps everything. Edges are appended without
        /// a duplicate check, so GetLowerGeometry's final Distinct removes edges that several
        /// boundaries share.
        /// </summary>
        private static void GetLowerGeometryOfSurfaceBoundary(GmSurfaceBoundary boundary, ref List<GmObject> lowerGeometry, Predicate<GmObject> condition = null)
        {
            foreach (var boundarycurve in boundary.Edges.Where(e => condition == null || condition.Invoke(e)))
            {
                lowerGeometry.Add(boundarycurve);

                if (condition == null || condition.Invoke(boundarycurve.StartPoint))
                    if (!lowerGeometry.Contains(boundarycurve.StartPoint))
                        lowerGeometry.Add(boundarycurve.StartPoint);

                if (condition == null || condition.Invoke(boundarycurve.EndPoint))
                    if (!lowerGeometry.Contains(boundarycurve.EndPoint))
                        lowerGeometry.Add(boundarycurve.EndPoint);
            }
        }

        /// <summary>
        /// Covers the outer boundary and then, recursively, every hole surface with its own
        /// boundaries and holes, passing condition down at each level.
        /// </summary>
        private static void GetLowerGeometryOfSurface(GmSurface surface, ref List<GmObject> lowerGeometry, Predicate<GmObject> condition = null)
        {
            GetLowerGeometryOfSurfaceBoundary(surface.OuterBoundary, ref lowerGeometry, condition);

            if (surface.HasHoleSurfaces)
            {
                foreach (GmSurface surf in surface.HoleSurfaces)
                {
                    GetLowerGeometryOfSurface(surf, ref lowerGeometry, condition);
                }
            }
        }

        /// <summary>
        /// Returns the distinct entities below geometry: end points of a curve, the boundary curves
        /// and points of a surface and its hole surfaces, and the faces of a solid and its hole
        /// solids together with their curves and points. For interfaces it returns the two curves
        /// or surfaces and their parts. Object types not listed in the switch, such as points, give
        /// an empty result.
        /// </summary>
        public static IEnumerable<GmObject> GetLowerGeometry(GmObject geometry, Predicate<GmObject> condition = null)
        {
            List<GmObject> lowerGeometry = new List<GmObject>();

            switch (geometry.GmObjectType)
            {
                case GmObjectType.Curve:
                    {
                        GmCurve cur = geometry as GmCurve;

                        // The two end points are filtered by condition separately; the break below
                        // skips only EndPoint.
                        if (condition == null || condition.Invoke(cur.StartPoint))
                            lowerGeometry.Add(cur.StartPoint);

                        if (condition != null && !condition.Invoke(cur.EndPoint))
                            break;

                        lowerGeometry.Add(cur.EndPoint);

                        break;
                    }

                case GmObjectType.Surface:
                    {
                        // The whole surface hierarchy is gathered here; condition is not passed on
                        // in this case.
                        GetLowerGeometryOfSurface(geometry as GmSurface, ref lowerGeometry);

                        break;
                    }

                case GmObjectType.Solid:
                    {
                        GmSolid sol = geometry as GmSolid;

                        // Solid faces are filtered by condition, and each kept face adds its
                        // curves and points without further filtering.
                        foreach (GmSurface surf in sol.OuterBoundary.Faces.Where(s => condition == null || condition.Invoke(s)))
                        {
                            lowerGeometry.Add(surf);
                            GetLowerGeometryOfSurface(surf, ref lowerGeometry);
                        }

                        if (sol.HasHoleSolids)
                        {
                            foreach (GmSolid solHole in sol.HoleSolids)
                            {
                                foreach (GmSurface surf in solHole.OuterBoundary.Faces.Where(s => condition == null || condition.Invoke(s)))
                                {
                                    lowerGeometry.Add(surf);
                                    GetLowerGeometryOfSurface(surf, ref lowerGeometry);
                                }
                            }
                        }

                        break;
                    }

                case GmObjectType.Interface2d:
                    {
                        GmInterface2d iface2d = geometry as GmInterface2d;

                        // Each interface curve that passes condition is added with whichever of
                        // its end points also pass.
                        foreach (GmCurve iface2dCurve in new GmCurve[] { iface2d.FirstCurve, iface2d.SecondCurve }.Where(c => condition == null || condition.Invoke(c)))
                        {
                            lowerGeometry.Add(iface2dCurve);

                            if (condition == null || condition.Invoke(iface2dCurve.StartPoint))
                                lowerGeometry.Add(iface2dCurve.StartPoint);

                            if (condition == null || condition.Invoke(iface2dCurve.EndPoint))
                                lowerGeometry.Add(iface2dCurve.EndPoint);
                        }

                        break;
                    }

                case GmObjectType.Interface3d:
                    {
                        GmInterface3d iface3d = geometry as GmInterface3d;

                        // Surfaces that pass condition are added with their boundary parts, which
                        // are filtered by the same condition.
                        foreach (GmSurface iface3dSurface in new GmSurface[] { iface3d.FirstSurface, iface3d.SecondSurface }.Where(s => condition == null || condition.Invoke(s)))
                        {
                            lowerGeometry.Add(iface3dSurface);
                            GetLowerGeometryOfSurface(iface3dSurface, ref lowerGeometry, condition);
                        }

                        break;
                    }
            }

            // Distinct removes entities reached more than once, such as an edge shared by two
            // faces or a point shared by two curves.
            return lowerGeometry.Distinct();
        }

    }
}
