/*
 * Orders a set of boundary curves into one connected chain by walking from vertex to vertex. The
 * result is the curves in walk order, a per-curve orientation flag (true when a curve is traversed
 * start to end) and the list of visited vertices. The three sorting methods share one step: find
 * the pooled curves touching the last vertex, reject when none or too many do, pick one, record
 * its direction and far vertex, then remove it from the pool. They differ in the input they
 * accept: a chain with one curve listed twice, exactly four curves of which two are closed, or
 * distinct open curves. Rejections return null and, when the message log is active, record an
 * error and highlight the vertex where the walk stopped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary.Localization;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    public static class CcCurvesHelper
    {
        /// <summary>
        /// Walks a boundary in which one curve is listed twice, traversing it once in each
        /// direction. Every curve must be non-null, valid and open, and input with no curve
        /// appearing exactly twice returns null. The walk starts at the doubled curve's end vertex
        /// and follows the other curves until it dead-ends or runs out. It then appends the doubled
        /// curve reversed and continues from its start vertex.
        /// </summary>
        public static List<CcSimpleCurve> SortCurvesWithDuplicatedCurve(IEnumerable<CcSimpleCurve> curves,
            out List<bool> orientations, out List<CcPoint> vertices)
        {
            // The out lists stay null on these early rejections. Once they are allocated below, a
            // later rejection returns null while the out lists still hold the partial walk, so
            // callers must test the return value.
            vertices = null;
            orientations = null;

            foreach (var curve in curves)
            {
                if (curve == null || curve.IsValid == false || curve.IsClosed)
                {
                    return null;
                }
            }

            // A curve counts as doubled when exactly two entries compare equal with ==, so a curve
            // listed three times is not picked.
            var doubledJointCurve = curves.FirstOrDefault(c => curves.Count(c2 => c2 == c) == 2);
            if (doubledJointCurve == null)
            {
                return null;
            }

            // List.Remove deletes only the first matching entry, so after the removal below the
            // second copy of the doubled curve is still in this pool.
            var curvesCopy = curves.ToList();

            var sortedCurves = new List<CcSimpleCurve>();
            vertices = new List<CcPoint>();
            orientations = new List<bool>(curves.Count());

            var startVertex = doubledJointCurve.VertexAtEnd;
            vertices.Add(startVertex);
            orientations.Add(true);

            sortedCurves.Add(doubledJointCurve);
            curvesCopy.Remove(doubledJointCurve);

            // Holds only the curves chosen in the first pass, so the dead-end test below can
            // compare the first and last of them.
            var trianglePlaneCurves = new List<CcSimpleCurve>();
            while (curvesCopy.Count > 0)
            {
                var lastVertex = vertices.Last();
                // The doubled curve is filtered out here even though its second copy remains in
                // the pool, so the first pass never re-enters it.
                var vertexCurves = curvesCopy.Where(n => (lastVertex == n.VertexAtStart || lastVertex == n.VertexAtEnd) &&
                                                                    (n != doubledJointCurve));
                var vertexCount = vertexCurves.Count();
                // A dead end in the first pass is accepted only when the curves walked since the
                // doubled one close a loop, meaning the first and last share a vertex. If this
                // happens on the very first step, no curve was walked and the input is rejected.
                if (vertexCount == 0)
                {
                    var t1 = trianglePlaneCurves.FirstOrDefault();
                    var t2 = trianglePlaneCurves.LastOrDefault();

                    if (t1 != null && (t1.VertexAtStart == t2.VertexAtStart || t1.VertexAtEnd == t2.VertexAtStart ||
                        t1.VertexAtStart == t2.VertexAtEnd || t1.VertexAtEnd == t2.VertexAtEnd))
                        break;
                    else
                    {
                        if (CcMessageLog.Active)
                        {
                            CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                            CcMessageLog.AddError(string.Format("Boundary curves are separated at highlighted vertex Id = {0}.", lastVertex.Id));
                            var hbod = new HighlightBOData();
                            hbod.PointsVertices = new[] { lastVertex.Location.ToVector3() };
                            CcMessageLog.ErrorBOData.Add(hbod);
                        }
                        return null;
                    }
                }
                // Up to two candidates are allowed at a vertex here; three or more reject the
                // input.
                if (vertexCount > 2)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                        CcMessageLog.AddError(string.Format("Vertex Id = {0} is joined by more than three curves (see highlighted vertex)", lastVertex.Id));
                        var hbod = new HighlightBOData();
                        hbod.PointsVertices = new[] { lastVertex.Location.ToVector3() };
                        CcMessageLog.ErrorBOData.Add(hbod);
                    }
                    return null;
                }


                // Picks a closed candidate if there is one, otherwise the first in pool order, so
                // with two open candidates the input order decides the branch taken.
                var nextCurve = vertexCurves.FirstOrDefault(c => c.IsClosed) ?? vertexCurves.First();
                // Direction is decided by comparing locations. If the curve starts where the walk
                // stands, it is traversed forward and its end becomes the next vertex; otherwise
                // it is traversed reversed and its start is next. Either vertex is skipped when it
                // equals the current last one.
                if (lastVertex.Location == nextCurve.VertexAtStart.Location)
                {
                    if (vertices.Last() != nextCurve.VertexAtEnd)
                    {
                        vertices.Add(nextCurve.VertexAtEnd);
                    }

                    orientations.Add(true);
                }
                else
                {
                    if (vertices.Last() != nextCurve.VertexAtStart)
                    {
                        vertices.Add(nextCurve.VertexAtStart);
                    }

                    orientations.Add(false);
                }

                sortedCurves.Add(nextCurve);
                trianglePlaneCurves.Add(nextCurve);
                curvesCopy.Remove(nextCurve);
            }

            // Removes the second copy of the doubled curve so the second pass cannot pick it.
            curvesCopy.Remove(doubledJointCurve);

            // The chain now continues from the doubled curve's start. That curve is appended in
            // reverse, which is why its orientation here is false.
            var endVertex = doubledJointCurve.VertexAtStart;
            vertices.Add(endVertex);
            orientations.Add(false);

            sortedCurves.Add(doubledJointCurve);

            // Second pass: the same step as above, but with no exclusion and no loop-closure
            // escape, so any dead end before the pool is empty rejects the input.
            while (curvesCopy.Count > 0)
            {
                var lastVertex = vertices.Last();
                var vertexCurves = curvesCopy.Where(n => lastVertex == n.VertexAtStart || lastVertex == n.VertexAtEnd);
                var vertexCount = vertexCurves.Count();
                if (vertexCount == 0)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                        CcMessageLog.AddError(string.Format("Boundary curves are separated at highlighted vertex Id = {0}.", lastVertex.Id));
                        var hbod = new HighlightBOData();
                        hbod.PointsVertices = new[] { lastVertex.Location.ToVector3() };
                        CcMessageLog.ErrorBOData.Add(hbod);
                    }
                    return null;
                }
                if (vertexCount > 2)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                        CcMessageLog.AddError(string.Format("Vertex Id = {0} is joined by more than three curves (see highlighted vertex)", lastVertex.Id));
                        var hbod = new HighlightBOData();
                        hbod.PointsVertices = new[] { lastVertex.Location.ToVector3() };
                        CcMessageLog.ErrorBOData.Add(hbod);
                    }
                    return null;
                }


                var nextCurve = vertexCurves.FirstOrDefault(c => c.IsClosed) ?? vertexCurves.First();
                if (lastVertex.Location == nextCurve.VertexAtStart.Location)
                {
                    if (vertices.Last() != nextCurve.VertexAtEnd)
                    {
                        vertices.Add(nextCurve.VertexAtEnd);
                    }

                    orientations.Add(true);
                }
                else
                {
                    if (vertices.Last() != nextCurve.VertexAtStart)
                    {
                        vertices.Add(nextCurve.VertexAtStart);
                    }

                    orientations.Add(false);
                }

                sortedCurves.Add(nextCurve);
                curvesCopy.Remove(nextCurve);
            }

            return sortedCurves;
        }

        /// <summary>
        /// Sorts exactly four curves of which exactly two are closed; any other count returns null.
        /// The walk starts at the start vertex of the first closed curve. At each vertex a closed
        /// candidate is preferred, so each closed curve is taken as soon as the walk reaches its
        /// vertex.
        /// </summary>
        public static List<CcSimpleCurve> SortCurvesIncludingTwoClosed(IEnumerable<CcSimpleCurve> curves,
            out List<bool> orientations, out List<CcPoint> vertices)
        {
            vertices = null;
            orientations = null;

            if (curves == null || curves.Count() != 4 || curves.Count(c => c.IsClosed) != 2)
            {
                return null;
            }

            foreach (var curve in curves)
            {
                if (curve == null || curve.IsValid == false)
                {
                    return null;
                }
            }

            var curvesCopy = curves.ToList();
            vertices = new List<CcPoint>();
            orientations = new List<bool>(curves.Count());
            var sortedCurves = new List<CcSimpleCurve>();
            var startCurve = curvesCopy.First(c => c.IsClosed);
            sortedCurves.Add(startCurve);
            vertices.Add(startCurve.VertexAtStart);
            orientations.Add(true);
            curvesCopy.Remove(startCurve);

            while (curvesCopy.Count > 0)
            {
                var lastVertex = vertices.Last();
                var vertexCurves = curvesCopy.Where(n => lastVertex == n.VertexAtStart || lastVertex == n.VertexAtEnd);

                var vertexCount = vertexCurves.Count();
                if (vertexCount == 0)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                        CcMessageLog.AddError(string.Format("Boundary curves are separated at highlighted vertex Id = {0}.", lastVertex.Id));
                        var hbod = new HighlightBOData();
                        hbod.PointsVertices = new[] { lastVertex.Location.ToVector3() };
                        CcMessageLog.ErrorBOData.Add(hbod);
                    }
                    return null;
                }
                if (vertexCount > 2)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                        CcMessageLog.AddError(string.Format("Vertex Id = {0} is joined by more than three curves (see highlighted vertex)", lastVertex.Id));
                        var hbod = new HighlightBOData();
                        hbod.PointsVertices = new[] { lastVertex.Location.ToVector3() };
                        CcMessageLog.ErrorBOData.Add(hbod);
                    }
                    return null;
                }

                // Example with pool order A (closed at v1), B (v1 to v2), C (closed at v2), D (v2
                // to v1). Start at v1: of the candidates B and D neither is closed, so B is taken
                // forward and adds v2. At v2, closed C beats D and adds no vertex. D is then taken
                // forward and adds v1. The vertices v1, v2, v1 are trimmed below to v1, v2, and
                // all orientations are true.
                var nextCurve = vertexCurves.FirstOrDefault(c => c.IsClosed) ?? vertexCurves.First();

                if (lastVertex.Location == nextCurve.VertexAtStart.Location)
                {
                    // A closed curve starts and ends at the current vertex, so this check keeps it
                    // from appending that vertex a second time.
                    if (vertices.Last() != nextCurve.VertexAtEnd)
                    {
                        vertices.Add(nextCurve.VertexAtEnd);
                    }

                    orientations.Add(true);
                }
                else
                {
                    if (vertices.Last() != nextCurve.VertexAtStart)
                    {
                        vertices.Add(nextCurve.VertexAtStart);
                    }

                    orientations.Add(false);
                }

                sortedCurves.Add(nextCurve);
                curvesCopy.Remove(nextCurve);
            }

            // Drops the closing repeat of the start vertex so that a closed loop lists each vertex
            // once.
            if (vertices.First() == vertices.Last())
            {
                vertices.RemoveAt(vertices.Count - 1);
            }

            return sortedCurves;
        }

        /// <summary>
        /// Sorts two or more distinct, open, valid curves into a single chain; duplicates and
        /// closed, invalid or null curves return null. Each vertex may lead on to at most one
        /// further positive-length curve. Zero-length curves are taken first wherever they occur.
        /// </summary>
        public static List<CcSimpleCurve> SortCurves(IEnumerable<CcSimpleCurve> curves,
            out List<bool> orientations, out List<CcPoint> vertices)
        {
            vertices = null;
            orientations = null;

            if (curves == null || curves.Count() <= 1)
            {
                return null;
            }

            foreach (var curve in curves)
            {
                if (curve == null || curve.IsValid == false || curve.IsClosed)
                {
                    return null;
                }
            }

            // The set both detects duplicate entries and serves as the pool. The starting curve is
            // whichever one the set yields first, which need not be the first input curve.
            var curvesSet = new HashSet<CcSimpleCurve>(curves);
            if (curves.Count() != curvesSet.Count)
            {
                return null;
            }

            vertices = new List<CcPoint>();
            orientations = new List<bool>(curvesSet.Count);
            var sortedCurves = new List<CcSimpleCurve>();
            var startCurve = curvesSet.First();
            sortedCurves.Add(startCurve);
            // Both ends of the start curve are recorded, so an open chain of n curves ends with
            // n+1 vertices.
            vertices.Add(startCurve.VertexAtStart);
            vertices.Add(startCurve.VertexAtEnd);
            orientations.Add(true);
            curvesSet.Remove(startCurve);

            while (curvesSet.Count > 0)
            {
                var lastVertex = vertices.Last();
                var vertexCurves = curvesSet.Where(n => lastVertex == n.VertexAtStart || lastVertex == n.VertexAtEnd);
                // Only positive-length candidates are counted; a zero-length candidate counts only
                // when it is the sole one. Example: a vertex touched by zero-length Z and a curve
                // of length 5 counts 1, and the walk goes on. Two zero-length candidates alone
                // count 0 and are reported as separated. Two positive-length candidates count 2
                // and are rejected.
                var vertexCount = vertexCurves.Count(n => n.Length > 0);
                if (vertexCurves.Count() == 1)
                {
                    vertexCount += vertexCurves.Count(n => n.Length == 0);
                }
                if (vertexCount == 0)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                        CcMessageLog.AddError(string.Format("Boundary curves are separated at highlighted vertex Id = {0}.", lastVertex.Id));
                        var hbod = new HighlightBOData();
                        hbod.PointsVertices = new[] { lastVertex.Location.ToVector3() };
                        CcMessageLog.ErrorBOData.Add(hbod);
                    }
                    return null;
                }
                if (vertexCount > 1)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, "SortCurves");
                        CcMessageLog.AddError(string.Format("Vertex Id = {0} is joined by more than two curves (see highlighted vertex)", lastVertex.Id));
                        var hbod = new HighlightBOData();
                        hbod.PointsVertices = new[] { lastVertex.Location.ToVector3() };
                        CcMessageLog.ErrorBOData.Add(hbod);
                    }
                    return null;
                }

                // A zero-length candidate is taken first, so in the example above Z is walked now
                // and the length-5 curve on the next step.
                var nextCurve = vertexCurves.FirstOrDefault(n => n.Length == 0) ?? vertexCurves.First();

                // Here direction is decided by vertex equality rather than location, and the far
                // vertex is always appended.
                if (lastVertex == nextCurve.VertexAtStart)
                {
                    vertices.Add(nextCurve.VertexAtEnd);
                    orientations.Add(true);
                }
                else
                {
                    vertices.Add(nextCurve.VertexAtStart);
                    orientations.Add(false);
                }

                sortedCurves.Add(nextCurve);
                curvesSet.Remove(nextCurve);
            }

            // A closed loop loses its repeated start vertex, while an open chain keeps both ends.
            if (vertices.First() == vertices.Last())
            {
                vertices.RemoveAt(vertices.Count - 1);
            }

            return sortedCurves;
        }

        /// <summary>
        /// Returns curve1's start if it matches either end of curve2, otherwise curve1's end if
        /// that matches, otherwise null. When the curves share both ends, curve1's start is
        /// returned.
        /// </summary>
        public static CcPoint GetCommonVertex(CcSimpleCurve curve1, CcSimpleCurve curve2)
        {
            if (curve1.VertexAtStart == curve2.VertexAtStart ||
                curve1.VertexAtStart == curve2.VertexAtEnd)
            {
                return curve1.VertexAtStart;
            }

            if (curve1.VertexAtEnd == curve2.VertexAtStart ||
                curve1.VertexAtEnd == curve2.VertexAtEnd)
            {
                return curve1.VertexAtEnd;
            }

            return null;
        }

        /// <summary>
        /// Curves shorter than the zero tolerance are skipped. The rest are approximated at the
        /// finest quality and their points are concatenated in input order into one polyline, whose
        /// plane fit gives both the result and the plane.
        /// </summary>
        public static bool AreCurvesPlanar(IEnumerable<CcSimpleCurve> curves, out CcPlane plane)
        {
            var polyline = new CcPolyline();
            foreach (var c in curves)
            {
                if (!(c.Length < CcSettings.ZeroTolerance))
                {
                    var rcPoints = c.Approximate(SmoothingQuality.Finest, false);
                    if (rcPoints != null && rcPoints.Length > 0)
                    {
                        var subPolyline = new CcPolyline(rcPoints);
                        polyline.AddRange(subPolyline);
                    }
                }
            }
            return polyline.TryGetPlane(out plane);
        }
    }
}
