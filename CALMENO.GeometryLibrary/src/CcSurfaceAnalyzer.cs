/*
 * Works out what kind of surface a set of boundary curves can bound, and collects the plane,
 * normal, centroid, area and bounding box that the chosen surface needs. AnalyzeCurves must run
 * first: it handles a lone circle, ellipse or closed planar NURBS curve directly, and otherwise
 * checks that the curves form a closed chain, sorts them into loop order with their orientations
 * and vertices, then sends the loop through edge-count stages. Each stage sets BrepType, and each
 * later stage runs only while BrepType is still Unknown. CreateBrep and CreateBoundary then read
 * the shared fields. DivideCurvesToStandaloneGroups is a separate static helper that splits curves
 * into connected groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Holds the input and every result of one analysis as instance state. The sorted lists are
    /// only ever appended to, so one instance holds the results of one analysis.
    /// </summary>
    public sealed class CcSurfaceAnalyzer
    {
        /// <summary>
        /// Opens a message-log tool session, which AnalyzeCurves closes with EndTool, so each
        /// instance is expected to get exactly one AnalyzeCurves call.
        /// </summary>
        public CcSurfaceAnalyzer()
        {
            CcMessageLog.StartTool("CcSurfaceAnalyzer");
        }

        /// <summary>
        /// Set only when the input is non-empty; AnalyzeMulti, ValidateVertices and SortCurves all
        /// read it.
        /// </summary>
        private List<CcSimpleCurve> GivenCurves;

        /// <summary>
        /// Edges in loop order. A single-curve analysis leaves one entry; a multi-curve analysis
        /// leaves whatever the sort helper returned.
        /// </summary>
        public List<CcSimpleCurve> SortedCurves { get; private set; } = new List<CcSimpleCurve>();
        /// <summary>
        /// Parallel to SortedCurves by index. CreateOutlinePolyline passes each negated flag to
        /// Approximate, and CreateNormal compares pairs of them. Single-curve paths always add
        /// true.
        /// </summary>
        public List<bool> SortedCurvesOrientations { get; private set; } = new List<bool>();

        private List<int> ClosedCurvesIdx = new List<int>();
        private List<int> InvalidCurvesIdx = new List<int>();
        private List<int> NullCurvesIdx = new List<int>();
        private Dictionary<int, int> DuplicateCurvesIdx = new Dictionary<int, int>();
        private Dictionary<int, int> SameCurvesIdx = new Dictionary<int, int>();

        /// <summary>
        /// Loop vertices in sort order. Analyze3Edges, AnalyzePolygonal and the one-index
        /// CreateNormal index into this list directly, so its order must match SortedCurves.
        /// </summary>
        private List<CcPoint> SortedVertices = new List<CcPoint>();

        /// <summary>
        /// NaN, Unset and Empty mark values that have not been computed. CreateBrep tests NaN area
        /// and BoundingBox.IsUnset to decide what to derive from a mesh instead.
        /// </summary>
        private double Area = double.NaN;
        private CcPoint3d InternalCentroid = CcPoint3d.Unset;
        private CcVector3d NormalAtCentroid = CcVector3d.Unset;
        private CcPlane Plane = CcPlane.Unset;
        private CcBoundingBox BoundingBox = CcBoundingBox.Empty;

        /// <summary>
        /// Set to true only at the end of a successful single-curve analysis, or when the
        /// multi-curve path ends with a type other than Unresolved, Invalid or Unknown.
        /// </summary>
        public bool Succeeded = false;
        /// <summary>
        /// AnalyzeEdges treats Unknown as "not decided yet, try the next stage"; every other value
        /// stops the cascade.
        /// </summary>
        public CcSurfaceBrepType BrepType;
        /// <summary>
        /// Set to Planar only by the single-curve paths and by the crescent-shaped two-arc case;
        /// every other path leaves it at its default.
        /// </summary>
        public CcSurfaceType SurfaceType;

        /// <summary>
        /// Divides curves to standalone chains. Mainly designed for dividing perimeters for surface boundaries.
        /// </summary>
        public static List<List<CcSimpleCurve>> DivideCurvesToStandaloneGroups(IEnumerable<CcSimpleCurve> curves)
        {
            // Builds one group per pass with a depth-first flood. A curve joins the group when it
            // shares any brep point with a curve already in the group and is itself in the given
            // collection.
            List<List<CcSimpleCurve>> output = new List<List<CcSimpleCurve>>();

            // Shared across all passes, so each point expands its parent curves at most once over
            // the whole run.
            HashSet<CcPoint> visitedVertices = new HashSet<CcPoint>();

            // Caps the number of passes, so at most 100 groups are returned even if the input has
            // more disconnected pieces.
            int safetyCounter = 100;

            HashSet<CcSimpleCurve> allVisitedCurves = new HashSet<CcSimpleCurve>();

            for (int i = 0; i < safetyCounter; i++)
            {
                // This query is lazy, so Count() and First() below each re-run it against the
                // current contents of allVisitedCurves.
                IEnumerable<CcSimpleCurve> remainingCurves = curves.Where(s => !allVisitedCurves.Contains(s));

                // Empty input returns an empty list.
                if (remainingCurves.Count() == 0) break;

                // The start vertex of the first unvisited curve seeds a new group.
                CcPoint currentVertexStart = remainingCurves.First().VertexAtStart;

                // A stack makes the walk depth-first; the order of the walk does not change which
                // curves end up in the group.
                Stack<CcSimpleCurve> next = new Stack<CcSimpleCurve>();

                // Seeds the walk with every given curve that uses the start vertex.
                foreach (CcSimpleCurve crv in currentVertexStart.Parents.OfType<CcSimpleCurve>().Where(c => curves.Contains(c)))
                {
                    next.Push(crv);
                }

                HashSet<CcSimpleCurve> visitedCurves = new HashSet<CcSimpleCurve>();

                while (next.Count > 0)
                {
                    // The same curve can be pushed twice, once as a seed and once from a point
                    // reached earlier. The hash sets absorb the repeat, and its points are already
                    // visited, so a second pop adds nothing.
                    CcSimpleCurve currentPoly = next.Pop();

                    allVisitedCurves.Add(currentPoly);
                    visitedCurves.Add(currentPoly);

                    // Uses every point of the curve's brep, not only its end vertices, when
                    // looking for neighbours through Parents.
                    foreach (CcPoint point in currentPoly.CurveBrep.GetAllPoints())
                    {
                        if (!visitedVertices.Contains(point))
                        {
                            visitedVertices.Add(point);
                            foreach (CcSimpleCurve crv in point.Parents.OfType<CcSimpleCurve>())
                            {
                                // Curves outside the given collection are ignored even when they
                                // share the point.
                                if (!allVisitedCurves.Contains(crv) && curves.Contains(crv))
                                {
                                    next.Push(crv);
                                }
                            }
                        }
                    }
                }

                // The group comes from a hash set, so its curves are not in chain order.
                output.Add(visitedCurves.ToList());

                // Ends early once every curve is in some group.
                if (allVisitedCurves.Count == curves.Count())
                {
                    break;
                }
            }

            return output;
        }

        public void AnalyzeCurves(IEnumerable<CcSimpleCurve> curves)
        {
            // Null or empty input, or a null or invalid curve, skips all analysis. Succeeded stays
            // false and nothing further is logged here.
            if (!CcValidator.ListNullOrEmpty(curves))
            {
                GivenCurves = curves.ToList();

                if (!CcValidator.IncludesNulls(GivenCurves) && !CcValidator.IncludesInvalids(GivenCurves))
                {
                    // One curve must bound the surface alone. Two or more curves go through the
                    // chain sorting and edge-count stages.
                    if (GivenCurves.Count == 1)
                    {
                        AnalyzeSingle(GivenCurves.First());
                    }
                    else
                    {
                        AnalyzeMulti();
                    }
                }
            }

            // Always reached, so the tool session opened in the constructor is closed on every
            // path.
            CcMessageLog.EndTool();
        }

        private void AnalyzeSingle(CcSimpleCurve curve)
        {
            // Only a circle, an ellipse or a NURBS curve can bound a surface by itself; any other
            // type logs an error and leaves Succeeded false.
            switch (curve.CurveType)
            {
                case CcCurveType.Circle:
                    AnalyzeCircular(curve as CcCircleCurve);
                    break;
                case CcCurveType.Ellipse:
                    AnalyzeElliptic(curve as CcEllipseCurve);
                    break;
                case CcCurveType.NurbsCurve:
                    AnalyzeNurbs(curve as CcNurbsCurve);
                    break;
                default:
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeSingle));
                        CcMessageLog.AddError($"Only one curve Id = {curve.Id} cannot be used to create a surface.");
                    }
                    break;
            }
        }

        /// <summary>
        /// A circle supplies every result directly: exact area, bounding box, and its plane, whose
        /// origin is taken as the centroid and whose Z axis as the normal.
        /// </summary>
        private void AnalyzeCircular(CcCircleCurve curve)
        {
            if (!curve.IsValid)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeCircular));
                    CcMessageLog.AddError($"Circle curve Id = {curve.Id} is invalid.");
                }

                return;
            }

            CcCircle circle = curve.Circle;

            SortedCurves.Add(curve);
            SortedCurvesOrientations.Add(true);

            // Both end vertices are stored, so SortedVertices has two entries just as in the other
            // single-curve paths.
            SortedVertices.Add(curve.VertexAtStart);
            SortedVertices.Add(curve.VertexAtEnd);

            Area = circle.GetArea();
            BoundingBox = circle.BoundingBox;
            InternalCentroid = circle.Plane.Origin;
            NormalAtCentroid = circle.Plane.ZAxis;
            Plane = circle.Plane;

            BrepType = CcSurfaceBrepType.Planar;
            SurfaceType = CcSurfaceType.Planar;
            Succeeded = true;
        }
        /// <summary>
        /// Follows the circle path, but takes the bounding box from GetBoundingBox(true).
        /// </summary>
        private void AnalyzeElliptic(CcEllipseCurve curve)
        {
            if (!curve.IsValid)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeCircular));
                    CcMessageLog.AddError($"Elliptic curve Id = {curve.Id} is invalid.");
                }

                return;
            }

            CcEllipse ellipse = curve.Ellipse;
            SortedCurves.Add(curve);
            SortedCurvesOrientations.Add(true);

            SortedVertices.Add(curve.VertexAtStart);
            SortedVertices.Add(curve.VertexAtEnd);

            Area = ellipse.GetArea();
            BoundingBox = ellipse.GetBoundingBox(true);
            InternalCentroid = ellipse.Plane.Origin;
            NormalAtCentroid = ellipse.Plane.ZAxis;
            Plane = ellipse.Plane;

            BrepType = CcSurfaceBrepType.Planar;
            SurfaceType = CcSurfaceType.Planar;
            Succeeded = true;
        }
        /// <summary>
        /// Rejects the curve in this order: invalid, open, non-planar, self-intersecting. Each
        /// rejection logs and returns with Succeeded false. Area is never set here, so CreateBrep
        /// later computes it from a mesh.
        /// </summary>
        private void AnalyzeNurbs(CcNurbsCurve nurbs)
        {
            if (!nurbs.IsValid)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeNurbs));
                    CcMessageLog.AddError($"Nurbs curve Id = {nurbs.Id} is invalid.");
                }

                return;
            }

            if (!nurbs.IsClosed)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeNurbs));
                    CcMessageLog.AddError($"Nurbs curve Id = {nurbs.Id} isn't closed.");
                }

                return;
            }

            if (!nurbs.IsPlanar())
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeNurbs));
                    CcMessageLog.AddError($"Nurbs curve Id = {nurbs.Id} isn't planar.");
                }

                return;
            }

            // Reuses the curve's existing mesh if it has one, otherwise builds a line-level mesh.
            // If neither is available, the self-intersection test is skipped.
            CcCurveMesh nurbsMesh = nurbs.CurveMesh ?? nurbs.CreateCurveMesh(CcCurveMeshLevel.Lines);

            // A self-intersection is logged with a highlight, and the analysis stops.
            if (nurbsMesh != null && nurbsMesh.SelfIntersects(CcSettings.ZeroTolerance,
                out CcHighlightMesh curveHighlights))
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeNurbs));
                    CcMessageLog.AddError($"Nurbs curve Id = {nurbs.Id} is self intersecting. See highlighted intersection.");
                    // Clears the error data first, so the only highlight attached to this error is
                    // the intersection found here.
                    CcMessageLog.ErrorBOData.Clear();
                    CcMessageLog.ErrorBOData.Add(curveHighlights.CreateBOData() as HighlightBOData);
                }

                return;
            }

            SortedCurves.Add(nurbs);
            SortedCurvesOrientations.Add(true);

            SortedVertices.Add(nurbs.VertexAtStart);
            SortedVertices.Add(nurbs.VertexAtEnd);

            // The centroid and normal come from the curve's plane: its origin and Z axis, not a
            // computed centroid.
            BoundingBox = nurbs.GetBoundingBox(true);
            Plane = nurbs.Plane;
            InternalCentroid = Plane.Origin;
            NormalAtCentroid = Plane.ZAxis;

            BrepType = CcSurfaceBrepType.Planar;
            SurfaceType = CcSurfaceType.Planar;
            Succeeded = true;
        }
        private void AnalyzeMulti()
        {
            // Continuity of the chain is validated only for sets that are not two closed curves with two connectors.

            if (GivenCurves.Count(c => c.IsClosed) != 2 || GivenCurves.Count != 4)
            {
                // Each validator returns early on a bad set, leaving Succeeded false and BrepType
                // unchanged.
                if (CcValidator.IncludesDuplicates(GivenCurves)) return;
                if (CcValidator.IncludesClosedCurves(GivenCurves)) return;
                if (CcValidator.IncludesOnlyTwoLines(GivenCurves)) return;

                // Checks that the curves join into one closed loop with exactly two curves at each
                // vertex.
                if (!ValidateVertices()) return;
            }

            // Fills SortedCurves, SortedCurvesOrientations and SortedVertices. Every edge stage
            // below depends on these lists.
            if (!SortCurves()) return;
            AnalyzeEdges();

            // Only these three types block success; for example Planar, Polygon, Nurbs, a Ruled
            // type or a Conic type all count as success.
            if (BrepType == CcSurfaceBrepType.Unresolved) return;
            if (BrepType == CcSurfaceBrepType.Invalid) return;
            if (BrepType == CcSurfaceBrepType.Unknown) return;

            Succeeded = true;
        }

        private void AnalyzeEdges()
        {
            // A two-edge loop goes only to Analyze2Edges, because none of the count checks below
            // match two curves.
            if (SortedCurves.Count == 2)
            {
                Analyze2Edges();
            }
            else if (SortedCurves.Count == SortedCurves.OfType<CcLineCurve>().Count())
            {
                // An all-line loop tries a polygon first; the count-based stages below run only if
                // BrepType is still Unknown afterwards.
                AnalyzePolygonal();

                if (BrepType != CcSurfaceBrepType.Unknown) return;
            }

            if (SortedCurves.Count == 3)
            {
                // Analyze3Edges can leave BrepType unchanged, for example with three lines, and
                // then AnalyzeMultiEdges gets the loop.
                Analyze3Edges();

                if (BrepType != CcSurfaceBrepType.Unknown) return;
            }

            if (SortedCurves.Count == 4)
            {
                // Ruled first, because it needs two opposite linear edges and returns early
                // without touching BrepType when they are missing. NURBS is the fallback.
                AnalyzeRuled4Edges();

                if (BrepType != CcSurfaceBrepType.Unknown) return;

                AnalyzeNurbs4Edges();

                if (BrepType != CcSurfaceBrepType.Unknown) return;
            }

            if (SortedCurves.Count >= 3)
            {
                // The general fallback for three or more edges, also reached by three- or
                // four-edge loops that earlier stages left Unknown.
                AnalyzeMultiEdges();
            }
        }

        private void AnalyzeNurbs4Edges()
        {
            // A self-intersecting outline makes the loop Invalid. With logging on, the log
            // validator does the test and records the error; otherwise SelfIntersects is called
            // directly.
            CcPolyline outline = CreateOutlinePolyline(SortedCurves, SortedCurvesOrientations);

            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeRuled4Edges));
                CcMessageLog.ValidatePolylineSelfIntersecting(outline, true);

                if (CcMessageLog.HasErrors)
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }
            else
            {
                if (outline.SelfIntersects())
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }

            // If the outline forms a valid polygon, a planar fill is tried. SolveCoplanarCurves
            // sets Planar whenever it returns true, so reaching the next check ends the method,
            // and a false return has already set Invalid.
            if (new CcPolygon(outline, false).IsValid)
            {
                if (!SolveCoplanarCurves(outline)) return;

                if (BrepType == CcSurfaceBrepType.Planar) return;
            }

            // Any other outline is treated as a free-form four-sided NURBS surface.
            BrepType = CcSurfaceBrepType.Nurbs;
        }
        private void Analyze2Edges()
        {
            int linesCount = SortedCurves.Where(c => c.CurveType == CcCurveType.Line).Count();
            int arcsCount = SortedCurves.Where(c => c.IsArc()).Count();
            CcSimpleCurve line = SortedCurves.Where(c => c.CurveType == CcCurveType.Line).FirstOrDefault();
            // Gives the index of the curve that is not the first line: a line at 0 gives 1, a line
            // at 1 gives 0, and no line (IndexOf returns -1) gives 1.
            int lineIdx = SortedCurves.IndexOf(line) == 1 ? 0 : 1;
            int nurbsCount = SortedCurves.Where(c => c.CurveType == CcCurveType.NurbsCurve).Count();

            // One line and one arc: the arc's plane, found at lineIdx, must be valid before a
            // planar fill is tried.
            if (linesCount == 1 && arcsCount == 1)
            {
                CcPlane arcPlane = SortedCurves[lineIdx].Plane;

                if (!arcPlane.IsValid)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, nameof(Analyze2Edges));

                        string errStr = $"Invalid plane of curve Id = {SortedCurves[lineIdx]}. ";

                        // A highlight of the curve is attached only when a mesh and its highlight
                        // data can both be built.
                        CcCurveMesh curveMesh = SortedCurves[lineIdx].CreateCurveMesh(CcCurveMeshLevel.Lines);

                        if (curveMesh != null)
                        {
                            HighlightBOData curveHB = curveMesh.CreateHighlightBOData();

                            if (curveHB != null)
                            {
                                CcMessageLog.ErrorBOData.Add(curveHB);
                                errStr += "See highlighted curve.";
                            }
                        }

                        CcMessageLog.AddError(errStr);
                    }

                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }

                if (!SolveCoplanarCurves()) return;
                if (BrepType == CcSurfaceBrepType.Planar) return;

                BrepType = CcSurfaceBrepType.Ruled01;
            }
            else if (linesCount == 1 && arcsCount == 0)
            {
                // One line and no arc: the other curve must be a NURBS curve; any other type is
                // Unresolved.
                CcNurbsCurve nurbsCrv = SortedCurves.OfType<CcNurbsCurve>().FirstOrDefault();

                if (nurbsCrv != null)
                {
                    // A valid polygon through the NURBS control points is taken as the sign of a
                    // flat curve, so a planar fill is tried; otherwise the loop is handled as a
                    // ruled surface.
                    if (new CcPolygon(nurbsCrv.ControlPoints.Select(p => p.Location), false).IsValid)
                    {
                        if (!SolveCoplanarCurves()) return;

                        if (BrepType == CcSurfaceBrepType.Planar) return;

                        BrepType = CcSurfaceBrepType.Ruled01;
                    }
                    else
                    {
                        CcPolyline outline = CreateOutlinePolyline(SortedCurves, SortedCurvesOrientations);

                        if (CcMessageLog.Active)
                        {
                            CcMessageLog.Init(0, CcObjectType.Surface, nameof(Analyze2Edges));
                            CcMessageLog.ValidatePolylineSelfIntersecting(outline, true);

                            if (CcMessageLog.HasErrors)
                            {
                                BrepType = CcSurfaceBrepType.Invalid;
                                return;
                            }
                        }
                        else
                        {
                            if (outline.SelfIntersects())
                            {
                                BrepType = CcSurfaceBrepType.Invalid;
                                return;
                            }
                        }

                        // The normal comes from both edges (indices 0 and 1), with its anchor
                        // point midway between their midpoints.
                        NormalAtCentroid = CreateNormal(0, 1, out InternalCentroid);

                        BrepType = CcSurfaceBrepType.Ruled01;
                    }
                }
                else
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, nameof(Analyze2Edges));
                        // The message names the first curve that is not a line.
                        CcMessageLog.AddError($"Surface cannot be created from line segment and {SortedCurves.Where(c => c.CurveType != CcCurveType.Line).First()}");
                    }

                    BrepType = CcSurfaceBrepType.Unresolved;
                }
            }
            else if (arcsCount == 2)
            {
                // The first arc's plane is the reference plane for both arcs.
                CcPlane arcPlane = SortedCurves[0].Plane;

                if (!arcPlane.IsValid)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, nameof(Analyze2Edges));

                        string errStr = $"Invalid plane of curve Id = {SortedCurves[lineIdx]}. ";

                        CcCurveMesh curveMesh = SortedCurves[lineIdx].CreateCurveMesh(CcCurveMeshLevel.Lines);

                        if (curveMesh != null)
                        {
                            HighlightBOData curveHB = curveMesh.CreateHighlightBOData();

                            if (curveHB != null)
                            {
                                CcMessageLog.ErrorBOData.Add(curveHB);
                                errStr += "See highlighted curve.";
                            }
                        }

                        CcMessageLog.AddError(errStr);
                    }

                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }

                // The second arc counts as coplanar when its midpoint lies in the first arc's
                // plane.
                if (SortedCurves[1].PointAtMid.IsInPlane(arcPlane))
                {
                    // When the Z axes compare equal, the first arc's normal is used as is;
                    // otherwise a normal is derived from both curves' mid tangents, which also
                    // sets the centroid.
                    if (SortedCurves[1].Plane.ZAxis == arcPlane.ZAxis)
                    {
                        NormalAtCentroid = arcPlane.ZAxis;
                    }
                    else
                    {
                        NormalAtCentroid = CreateNormal(0, 1, out InternalCentroid);
                    }

                    Plane = arcPlane;

                    // Two circular arcs sharing their ends either bulge to opposite sides (a lens)
                    // or to the same side (a crescent); the distances below tell these cases
                    // apart.
                    if (SortedCurves[0].CurveType == CcCurveType.CircularArc
                        && SortedCurves[1].CurveType == CcCurveType.CircularArc)
                    {
                        CcPoint3d arc1 = SortedCurves[0].PointAtMid;
                        CcPoint3d arc2 = SortedCurves[1].PointAtMid;

                        double distance = arc1.DistanceTo(arc2);

                        // Arc midpoints within CoordinateTolerance mean the two arcs nearly
                        // coincide and enclose no usable area.
                        if (distance <= CcSettings.CoordinateTolerance)
                        {
                            if (CcMessageLog.Active)
                            {
                                CcMessageLog.Init(0, CcObjectType.Surface, nameof(Analyze2Edges));
                                CcMessageLog.AddError($"Arcs Ids = {SortedCurves[0].Id}, {SortedCurves[1].Id} are almost identic to can create surface.");
                            }

                            BrepType = CcSurfaceBrepType.Invalid;
                            return;
                        }

                        // Compares each arc midpoint's distance from the first arc's chord
                        // midpoint with the distance between the two arc midpoints. For a crescent
                        // with chord midpoint (0,0,0) and arc midpoints (0,3,0) and (0,1,0), the
                        // gap is 2 and dist1 is 3, so this branch runs. For a lens with (0,3,0)
                        // and (0,-1,0), the gap is 4 and neither distance exceeds it.
                        CcPoint3d mid = CcPoint3d.GetMidPoint(SortedCurves[0].PointAtStart, SortedCurves[0].PointAtEnd);
                        double dist1 = arc1.DistanceTo(mid);
                        double dist2 = arc2.DistanceTo(mid);

                        if (dist1 > distance || dist2 > distance)
                        {
                            // Crescent case: the centroid is the point midway between the arc
                            // midpoints. Area and bounding box stay unset here, so CreateBrep
                            // derives them from a mesh.
                            InternalCentroid = CcPoint3d.GetMidPoint(arc1, arc2);
                            BrepType = CcSurfaceBrepType.Planar;
                            SurfaceType = CcSurfaceType.Planar;
                            return;
                        }
                    }

                    if (!SolveCoplanarCurves()) return;
                    if (BrepType == CcSurfaceBrepType.Planar) return;

                    BrepType = CcSurfaceBrepType.Ruled01;
                }
                else
                {
                    // Arcs in different planes give a ruled surface between them.
                    BrepType = CcSurfaceBrepType.Ruled01;
                    NormalAtCentroid = CreateNormal(0, 1, out InternalCentroid);
                }
            }
            else
            {
                // Any other pair, for example two NURBS curves or an arc and a NURBS curve. With
                // valid planes, a coplanar pair is filled flat and a non-coplanar pair is ruled.
                if (SortedCurves[0].Plane.IsValid && SortedCurves[1].Plane.IsValid)
                {
                    if (SortedCurves[1].IsInPlane(SortedCurves[0].Plane))
                    {
                        if (!SolveCoplanarCurves()) return;

                        if (BrepType == CcSurfaceBrepType.Planar) return;

                        BrepType = CcSurfaceBrepType.Ruled01;
                    }
                    else
                    {
                        BrepType = CcSurfaceBrepType.Ruled01;
                        NormalAtCentroid = CreateNormal(0, 1, out InternalCentroid);
                    }
                }
                else
                {
                    // Without usable curve planes, the only check is a self-intersection test on
                    // the approximated outline before the loop is accepted as ruled.
                    CcPolyline outline2d = CreateOutlinePolyline(SortedCurves, SortedCurvesOrientations);

                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, nameof(Analyze2Edges));
                        CcMessageLog.ValidatePolylineSelfIntersecting(outline2d, true);

                        if (CcMessageLog.HasErrors)
                        {
                            BrepType = CcSurfaceBrepType.Invalid;
                            return;
                        }
                    }
                    else
                    {
                        if (outline2d.SelfIntersects())
                        {
                            BrepType = CcSurfaceBrepType.Invalid;
                            return;
                        }
                    }

                    NormalAtCentroid = CreateNormal(0, 1, out InternalCentroid);
                    BrepType = CcSurfaceBrepType.Ruled01;
                }
            }
        }

        private void Analyze3Edges()
        {
            int linesCount = SortedCurves.Where(c => c.CurveType == CcCurveType.Line).Count();
            // Counts every curve that is not a line, arcs included.
            int nurbsCount = SortedCurves.Where(c => c.CurveType != CcCurveType.Line).Count();

            // The corner triangle built from the three sorted vertices must be a valid polygon;
            // its plane is then the reference for coplanarity.
            CcPolygon polygon = new CcPolygon(SortedVertices.Select(v => v.Location), false);

            if (!polygon.IsValid)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(Analyze3Edges));
                    CcMessageLog.AddError("Polygon is invalid.");
                }

                BrepType = CcSurfaceBrepType.Invalid;

                return;
            }

            CcPolyline outline = CreateOutlinePolyline(SortedCurves, SortedCurvesOrientations);

            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, nameof(Analyze3Edges));
                CcMessageLog.ValidatePolylineSelfIntersecting(outline, true);

                if (CcMessageLog.HasErrors)
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }
            else
            {
                if (outline.SelfIntersects())
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }

            if (linesCount == 2 && nurbsCount == 1)
            {
                // One curved edge: if it lies in the corner plane, the loop is filled flat;
                // otherwise a conic type is chosen from the curve's index in the loop.
                CcSimpleCurve conic = SortedCurves.Where(c => c.CurveType != CcCurveType.Line).First();

                if (conic.IsInPlane(polygon.Plane))
                {
                    if (!SolveCoplanarCurves(outline)) return;

                    if (BrepType == CcSurfaceBrepType.Planar) return;

                    BrepType = GetConicBrepType(conic);
                }
                else
                {
                    int conicIdx = SortedCurves.IndexOf(conic);
                    // Uses the one-index CreateNormal, which pairs the curved edge with one
                    // vertex.
                    NormalAtCentroid = CreateNormal(conicIdx, out InternalCentroid);
                    BrepType = GetConicBrepType(conic);
                }
            }
            else if (linesCount == 1 && nurbsCount == 2)
            {
                CcSimpleCurve line = SortedCurves.Where(c => c.CurveType == CcCurveType.Line).First();
                List<CcSimpleCurve> conic = SortedCurves.Where(c => c.CurveType != CcCurveType.Line).ToList();

                // Two curved edges: both must lie in the corner plane for a planar fill; otherwise
                // the normal is built from the two curved edges and the ruled type from the line's
                // position.
                if (conic[0].IsInPlane(polygon.Plane) && conic[1].IsInPlane(polygon.Plane))
                {
                    if (!SolveCoplanarCurves(outline)) return;

                    if (BrepType == CcSurfaceBrepType.Planar) return;

                    BrepType = GetRuledBrepType(line);
                }
                else
                {
                    int conicIdx1 = SortedCurves.IndexOf(conic[0]);
                    int conicIdx2 = SortedCurves.IndexOf(conic[1]);

                    NormalAtCentroid = CreateNormal(conicIdx1, conicIdx2, out InternalCentroid);
                    BrepType = GetRuledBrepType(line);
                }
            }
            else if (nurbsCount == 3)
            {
                // On failure SolveCoplanarCurves has already set Invalid and may have logged an
                // error; this branch then replaces that with Nurbs.
                if (SolveCoplanarCurves(outline))
                {
                    BrepType = CcSurfaceBrepType.Planar;
                }
                else
                {
                    BrepType = CcSurfaceBrepType.Nurbs;
                }
            }
        }
        private void AnalyzeRuled4Edges()
        {
            // Uses IsLinear rather than the Line curve type, so any curve reported as linear
            // counts as a straight edge.
            int linesCount = SortedCurves.Where(c => c.IsLinear()).Count();
            int conicCount = SortedCurves.Count();

            if (linesCount < 2)
            {
                return;
            }

            int baseIdx = -1;
            int topIdx = -1;

            // A ruled surface needs a pair of opposite linear edges; the other two edges become
            // the base and top. Edges 0 and 2 linear give base 1 and top 3; edges 1 and 3 give
            // base 0 and top 2.
            if (SortedCurves[0].IsLinear() && SortedCurves[2].IsLinear())
            {
                baseIdx = 1;
                topIdx = 3;
            }
            else if (SortedCurves[1].IsLinear() && SortedCurves[3].IsLinear())
            {
                baseIdx = 0;
                topIdx = 2;
            }
            else
            {
                // No opposite linear pair: BrepType stays unchanged so AnalyzeNurbs4Edges can try
                // next.
                return;
            }

            CcPolyline outline = CreateOutlinePolyline(SortedCurves, SortedCurvesOrientations);

            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeRuled4Edges));
                CcMessageLog.ValidatePolylineSelfIntersecting(outline, true);

                if (CcMessageLog.HasErrors)
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }
            else
            {
                if (outline.SelfIntersects())
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }

            // A valid polygon outline is tried as a planar fill first; only a non-planar outline
            // reaches the ruled result.
            if (new CcPolygon(outline, false).IsValid)
            {
                if (!SolveCoplanarCurves(outline)) return;

                if (BrepType == CcSurfaceBrepType.Planar) return;
            }

            NormalAtCentroid = CreateNormal(baseIdx, topIdx, out InternalCentroid);

            // With the index pairs chosen above, this yields Ruled13 or Ruled02.
            BrepType = GetRuledBrepType(baseIdx, topIdx);
        }

        private void AnalyzeMultiEdges()
        {
            CcPolyline outline = CreateOutlinePolyline(SortedCurves, SortedCurvesOrientations);

            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeMultiEdges));
                CcMessageLog.ValidatePolylineSelfIntersecting(outline, true);

                if (CcMessageLog.HasErrors)
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }
            else
            {
                if (outline.SelfIntersects())
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }

            // A plane fitted to the outline is required; if none can be fitted, the loop is
            // Invalid.
            if (!outline.TryGetPlane(out CcPlane outlinePlane))
            {
                BrepType = CcSurfaceBrepType.Invalid;
                return;
            }

            bool isInPlane = true;

            foreach (CcSimpleCurve curve in SortedCurves)
            {
                // The loop counts as planar only if every edge lies in the fitted plane.
                if (!curve.IsInPlane(outlinePlane)) isInPlane = false;
            }

            if (isInPlane)
            {
                if (!SolveCoplanarCurves(outline)) return;

                if (BrepType == CcSurfaceBrepType.Planar) return;
            }

            // Reached only when some edge leaves the fitted plane; this stage has no non-planar
            // surface type to offer.
            BrepType = CcSurfaceBrepType.Unresolved;

            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzeMultiEdges));
                CcMessageLog.AddError("Unresolved surface B-Rep type");
            }
        }

        private void AnalyzePolygonal()
        {
            // A three-line loop is a triangle: the polygon is built from the sorted vertices and
            // its properties are copied without a separate validity check.
            if(SortedCurves.Count == 3)
            {
                CcPolygon polygon = new CcPolygon(SortedVertices, false);

                CopyProperties(polygon);

                CcPolygonProperties polygonProperties = new CcPolygonProperties(polygon);

                CopyProperties(polygonProperties);

                BrepType = CcSurfaceBrepType.Polygon;
                return;
            }

            // If a surface boundary is not planar, it cannot be simply constructed as polygon.

            CcPolyline boundary = new CcPolyline(SortedVertices);
            // Closes the ring so the self-intersection test and the polygon below cover the edge
            // from the last vertex back to the first.
            boundary.Close();

            if (!boundary.IsValid)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzePolygonal));
                    CcMessageLog.AddError("Polyline is invalid");
                }

                BrepType = CcSurfaceBrepType.Invalid;
                return;
            }

            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzePolygonal));
                CcMessageLog.ValidatePolylineSelfIntersecting(boundary, true);

                if (CcMessageLog.HasErrors)
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }
            else
            {
                if (boundary.SelfIntersects())
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return;
                }
            }

            // A valid polygon here means the boundary is flat, so it becomes a Polygon surface;
            // otherwise the boundary is treated as non-planar.
            CcPolygon polygon2 = new CcPolygon(boundary, false);

            if (polygon2.IsValid)
            {
                CopyProperties(polygon2);

                CcPolygonProperties polygonProperties = new CcPolygonProperties(polygon2);

                CopyProperties(polygonProperties);

                BrepType = CcSurfaceBrepType.Polygon;
            }
            else
            {
                if (SortedCurves.Count == 4)
                {
                    // A non-planar four-sided boundary is ruled between opposite edges 0 and 2,
                    // which also set the normal and centroid.
                    NormalAtCentroid = CreateNormal(0, 2, out InternalCentroid);
                    BrepType = CcSurfaceBrepType.Ruled02;
                }
                else if (SortedCurves.Count > 4)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, nameof(AnalyzePolygonal));
                        CcMessageLog.AddError($"Unresolved surface B-Rep type from {SortedCurves.Count} nonplanar curves.");
                    }

                    BrepType = CcSurfaceBrepType.Unresolved;
                }
                else
                {
                    System.Diagnostics.Debugger.Break();
                }
            }

            return;
        }

        private bool ValidateVertices()
        {
            // Compares coordinates with vertex identities: allPnts counts the ends by position
            // within tolerance, allVertices by vertex object.
            CcPointList allPnts = new CcPointList();
            HashSet<CcPoint> allVertices = new HashSet<CcPoint>();

            int tinyCount = 0;

            foreach (CcSimpleCurve curve in GivenCurves)
            {
                // A tiny curve's ends are not added, but its vertices are still added through its
                // neighbours, so tinyCount corrects the comparison below.
                if (curve.IsTiny())
                {
                    tinyCount++;
                    continue;
                }

                allPnts.Add(curve.PointAtStart);
                allPnts.Add(curve.PointAtEnd);
                allVertices.Add(curve.VertexAtStart);
                allVertices.Add(curve.VertexAtEnd);
            }

            HashSet<CcPoint3d> cullPnts = new HashSet<CcPoint3d>(CcPoint3d.CullDuplicates(allPnts, CcSettings.CoordinateTolerance));

            // Two distinct vertex objects at the same coordinates break the match. For example, a
            // loop of four curves with one tiny edge has four vertex objects, and the tiny edge's
            // ends collapse to one position, so 3 positions equal 4 - 1 and the check passes.
            if (cullPnts.Count != allVertices.Count - tinyCount)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(ValidateVertices));
                    CcMessageLog.AddError("Vertex coordinate duplicates in given curves.");
                }

                return false;
            }

            // In a closed chain the number of vertices equals the number of curves. For example,
            // three curves in an open chain have four vertices (too many), while four curves
            // sharing only three vertices put more than two curves on one vertex (too few).
            if (allVertices.Count != GivenCurves.Count)
            {
                if (allVertices.Count > GivenCurves.Count)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, nameof(ValidateVertices));
                        CcMessageLog.AddError("Unclosed chain of given curves.");
                    }

                    return false;
                }
                else if (allVertices.Count < GivenCurves.Count)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.Init(0, CcObjectType.Surface, nameof(ValidateVertices));
                        CcMessageLog.AddError("More than two curves connected in one vertex.");
                    }

                    return false;
                }
            }

            return true;
        }

        private CcSurfaceBrepType GetConicBrepType(CcSimpleCurve curve)
        {
            // The curved edge's index in a three-edge loop picks the conic type; an index outside
            // 0 to 2, including -1 for a curve not in the list, gives Unresolved.
            switch (SortedCurves.IndexOf(curve))
            {
                case 0:
                    return CcSurfaceBrepType.Conic0v2;
                case 1:
                    return CcSurfaceBrepType.Conic1v0;
                case 2:
                    return CcSurfaceBrepType.Conic2v1;

                default:
                    return CcSurfaceBrepType.Unresolved;
            }
        }

        private CcSurfaceBrepType GetRuledBrepType(CcSimpleCurve line)
        {
            // The type names the two edges other than the line. For example, a line at index 0
            // gives Ruled12 and a line at index 2 gives Ruled01.
            switch (SortedCurves.IndexOf(line))
            {
                case 0:
                    return CcSurfaceBrepType.Ruled12;
                case 1:
                    return CcSurfaceBrepType.Ruled02;
                case 2:
                    return CcSurfaceBrepType.Ruled01;

                default:
                    return CcSurfaceBrepType.Unresolved;
            }
        }

        private CcSurfaceBrepType GetRuledBrepType(int baseIdx, int topIdx)
        {
            // Only these ordered pairs map to a type; a reversed pair such as (2, 0) gives
            // Unresolved.
            if (baseIdx == 0 && topIdx == 2) return CcSurfaceBrepType.Ruled02;
            if (baseIdx == 1 && topIdx == 3) return CcSurfaceBrepType.Ruled13;
            if (baseIdx == 0 && topIdx == 1) return CcSurfaceBrepType.Ruled01;
            if (baseIdx == 1 && topIdx == 2) return CcSurfaceBrepType.Ruled12;

            return CcSurfaceBrepType.Unresolved;
        }

        public CcSurfaceBoundary CreateBoundary()
        {
            CcSurfaceBoundary boundary = new CcSurfaceBoundary();

            // Assigns the analyzer's own lists, not copies, so the boundary and the analyzer share
            // them.
            boundary.Edges = SortedCurves;
            boundary.EdgesOrientations = SortedCurvesOrientations;
            boundary.Vertices = SortedVertices;

            return boundary;
        }

        public CcSurfaceBrep CreateBrep()
        {
            // Does not check Succeeded, so it builds a brep from whatever state the analysis left
            // behind.
            CcSurfaceBrep brep = new CcSurfaceBrep();

            brep.BoundingBox = BoundingBox;
            brep.SurfaceBrepType = BrepType;
            brep.Centroid = InternalCentroid;
            brep.NormalAtCentroid = NormalAtCentroid;
            brep.Plane = Plane;
            brep.OuterBoundary = CreateBoundary();

            // Fills whichever of area and bounding box the analysis left unset from a mesh. For
            // example, a lone NURBS curve has a bounding box but NaN area, so only the area is
            // computed from the mesh.
            if (double.IsNaN(Area) && BoundingBox.IsUnset)
            {
                brep.CalculateAreaAndBBFromMesh();
            }
            else if (double.IsNaN(Area))
            {
                brep.CalculateAreaFromMesh();
                // The analyzer's own box is applied again after the mesh step.
                brep.BoundingBox = BoundingBox;
            }
            else if (BoundingBox.IsUnset)
            {
                brep.CalculateBBFromMesh();
                brep.Area = Area;
            }
            else
            {
                brep.BoundingBox = BoundingBox;
                brep.Area = Area;
            }

            return brep;
        }

        private bool SortCurves()
        {
            List<CcSimpleCurve> sortedCurves;
            List<bool> curvesDirections;
            List<CcPoint> sortedVertices;

            // Uses the same four-curves, two-closed test as AnalyzeMulti, so the sets that skipped
            // vertex validation get the helper for that shape.
            if (GivenCurves.Count == 4 && GivenCurves.Count(c => c.IsClosed) == 2)
            {
                sortedCurves = CcCurvesHelper.SortCurvesIncludingTwoClosed(GivenCurves, out curvesDirections, out sortedVertices);
            }
            else
            {
                sortedCurves = CcCurvesHelper.SortCurves(GivenCurves, out curvesDirections, out sortedVertices);
            }

            // A null result means the curves could not be ordered; the lists are then left
            // untouched and analysis stops.
            if (sortedCurves == null) return false;

            SortedCurves.AddRange(sortedCurves);
            SortedCurvesOrientations.AddRange(curvesDirections);
            SortedVertices.AddRange(sortedVertices);

            return true;
        }

        /// <summary>
        /// Copies everything a polygon provides except the centroid, which comes from the
        /// CcPolygonProperties overload; callers always run the two overloads in sequence.
        /// </summary>
        private void CopyProperties(CcPolygon polygon)
        {
            Area = polygon.Area;
            NormalAtCentroid = polygon.Normal;
            Plane = polygon.Plane;
            BoundingBox = polygon.BoundingBox;
        }

        private void CopyProperties(CcPolygonProperties props)
        {
            InternalCentroid = props.InternalCentroid;
        }

        private bool SolveCoplanarCurves()
        {
            // Builds the outline from the current sorted curves; see the polyline overload for the
            // rules.
            return SolveCoplanarCurves(CreateOutlinePolyline(SortedCurves, SortedCurvesOrientations));
        }

        private bool SolveCoplanarCurves(CcPolyline polyline)
        {
            // Returns true only after setting BrepType to Planar and copying area, normal, plane,
            // bounding box and centroid from the polygon. A false return always comes with
            // BrepType set to Invalid.
            CcPolygon polygon = new CcPolygon(polyline, false);

            if (!polygon.IsValid)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Surface, nameof(SolveCoplanarCurves));
                    CcMessageLog.AddError("Outline polyline is invalid");
                }

                BrepType = CcSurfaceBrepType.Invalid;
                return false;
            }

            // With logging on, the log validator does the self-intersection test and records the
            // error; otherwise the polygon's own SelfIntersects is used.
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, nameof(SolveCoplanarCurves));
                CcMessageLog.ValidatePolylineSelfIntersecting(polygon, true);

                if (CcMessageLog.HasErrors)
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return false;
                }
            }
            else
            {
                if (polygon.SelfIntersects())
                {
                    BrepType = CcSurfaceBrepType.Invalid;
                    return false;
                }
            }

            CopyProperties(polygon);

            CcPolygonProperties polygonProperties = new CcPolygonProperties(polygon);

            CopyProperties(polygonProperties);

            BrepType = CcSurfaceBrepType.Planar;
            return true;
        }

        private CcVector3d CreateNormal(int baseIndex, out CcPoint3d pointOfNormal)
        {
            // Pairs the curved edge with a vertex by index: edge 0 uses vertex 2, edge 1 uses
            // vertex 0, edge 2 uses vertex 1; any other index falls back to vertex 0.
            int secondIndex = 0;

            switch (baseIndex)
            {
                case 0:
                    secondIndex = 2;
                    break;
                case 1:
                    secondIndex = 0;
                    break;
                case 2:
                    secondIndex = 1;
                    break;
            }

            CcVector3d allignVector = SortedCurves[baseIndex].TangentAtMid;

            CcPoint3d startPoint = SortedCurves[baseIndex].PointAtMid;
            CcPoint3d endPoint = SortedVertices[secondIndex].Location;

            // The normal is the edge's mid tangent crossed with the vector from the edge midpoint
            // to the chosen vertex, made unit length. The anchor point is midway between those two
            // points.
            CcVector3d surfaceVector = endPoint - startPoint;
            pointOfNormal = CcPoint3d.GetMidPoint(startPoint, endPoint);

            return CcVector3d.CrossProduct(allignVector, surfaceVector).ToUnitVector();
        }

        private CcVector3d CreateNormal(int baseIndex, int secondIndex, out CcPoint3d pointOfNormal)
        {
            CcVector3d alignVector1 = SortedCurves[baseIndex].TangentAtMid;
            CcVector3d alignVector2 = SortedCurves[secondIndex].TangentAtMid;

            // Opposite edges run against each other around the loop, so with equal orientation
            // flags their own tangents point roughly opposite ways. Reversing one makes the sum
            // add up rather than cancel. For example, rectangle edges 0 and 2 with both flags true
            // have tangents +x and -x, and the reversal gives +x and +x.
            if (SortedCurvesOrientations[baseIndex] == SortedCurvesOrientations[secondIndex])
            {
                alignVector2.Reverse();
            }

            CcVector3d allignVector = alignVector1 + alignVector2;

            CcPoint3d startPoint = SortedCurves[baseIndex].PointAtMid;
            CcPoint3d endPoint = SortedCurves[secondIndex].PointAtMid;

            // The summed tangent is crossed with the vector between the two edge midpoints, and
            // the anchor point is midway between those midpoints.
            CcVector3d surfaceVector = endPoint - startPoint;
            pointOfNormal = CcPoint3d.GetMidPoint(startPoint, endPoint);

            return CcVector3d.CrossProduct(allignVector, surfaceVector).
                ToUnitVector();
        }

        public static CcPolyline CreateOutlinePolyline(List<CcSimpleCurve> sortedCurves, List<bool> sortedCurveOrientations)
        {
            // The first curve is always included, so sortedCurves must be non-empty and the
            // orientation list must be parallel to it. Each negated flag is passed to Approximate.
            CcPolyline outline = new CcPolyline(sortedCurves[0].Approximate(SmoothingQuality.Finest, !sortedCurveOrientations[0]));

            for (int i = 1; i < sortedCurves.Count; i++)
            {
                // Edges shorter than ZeroTolerance, and edges with an empty approximation, are
                // skipped so they add no degenerate points.
                if (sortedCurves[i].Length < CcSettings.ZeroTolerance) continue;

                CcPoint3d[] approxPnts = sortedCurves[i].Approximate(SmoothingQuality.Finest, !sortedCurveOrientations[i]);

                if (approxPnts == null || approxPnts.Length == 0) continue;

                CcPolyline crvApprox = new CcPolyline(approxPnts);

                // Drops the first point because it repeats the previous curve's last point where
                // the chain joins.
                crvApprox.RemoveAt(0);

                outline.AddRange(crvApprox);
            }

            return outline;
        }
    }
}
