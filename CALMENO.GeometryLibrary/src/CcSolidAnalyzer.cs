/*
 * Checks whether a set of surfaces bounds one closed solid, and works out which way each face's
 * normal must point. AnalyzeSurfaces rejects empty, null-containing or invalid input and logs an
 * error for a single surface. Otherwise it runs a fixed pipeline: duplicate check, copy into
 * SortedSurfaces, vertex/edge topology check, bounding box, then faceted or general face analysis.
 * That analysis validates shared edges and mutual intersections and derives orientations.
 * Orientations come from ray-cast parity for one reference face and are spread to its neighbours
 * across shared edges. Results stay in instance fields that CreateBrep and CreateBoundary read,
 * while the static helpers can also be called on their own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Holds the state of one analysis run. SortedSurfaces is appended to, and Vertices and Edges
    /// are filled with Dictionary.Add, so a second AnalyzeSurfaces call on the same instance would
    /// add the same Ids again, which Dictionary.Add rejects with an exception. Use a fresh instance
    /// per solid.
    /// </summary>
    public sealed class CcSolidAnalyzer
    {
        #region public static methods

        /// <summary>
        /// Splits surfaces into groups connected through shared edges, walking from surface to
        /// surface over edge parents with a stack. A hole surface is never a group member itself;
        /// its ParentHoleSurface is pushed in its place. For example, two separate boxes of six
        /// faces each give two lists of six.
        /// </summary>
        public static List<List<CcSurface>> DivideSurfacesToStandaloneGroups(IEnumerable<CcSurface> surfaces)
        {
            var result = new List<List<CcSurface>>();
            // Shared across all passes, so each edge's parents are examined at most once for the
            // whole call, not once per group.
            var visitedEdges = new HashSet<CcSimpleCurve>();
            // Caps the number of groups produced; more than 100 disjoint groups would leave the
            // rest unreported.
            var maxIterations = 100;
            var allVisitedSurfaces = new HashSet<CcSurface>();
            for (int j = 0; j < maxIterations; j++)
            {
                // Deferred query, so it is re-evaluated against the growing allVisitedSurfaces on
                // each pass.
                var surfToProcess = surfaces.Where(s => !allVisitedSurfaces.Contains(s) && !s.IsHoleSurface);

                // No unvisited outer surface remains, so every group has been found.
                if (surfToProcess.Count() == 0) { break; }
                // Seeds the pass from the first outer edge of the first unvisited surface; all
                // surfaces sharing that edge start the flood fill.
                var startEdge = surfToProcess.First().SurfaceBrep.OuterBoundary.Edges[0];

                var startingSurfs = new Stack<CcSurface>();
                foreach (var surf in startEdge.Parents.OfType<CcSurface>())
                {
                    if (surf.IsHoleSurface)
                        startingSurfs.Push(surf.ParentHoleSurface);
                    else
                        startingSurfs.Push(surf);
                }
                // Collects only this pass's surfaces, so each group is reported separately while
                // allVisitedSurfaces spans all passes.
                var visitedSurfaces = new HashSet<CcSurface>();
                while (startingSurfs.Count > 0)
                {
                    var current = startingSurfs.Pop();
                    allVisitedSurfaces.Add(current);
                    visitedSurfaces.Add(current);
                    foreach (var ed in current.SurfaceBrep.GetAllCurves(CcBoundaryType.All))
                    {
                        // An edge already seen in an earlier step or pass adds nothing new,
                        // because all of its parents were pushed then.
                        if (!visitedEdges.Contains(ed))
                        {
                            visitedEdges.Add(ed);
                            foreach (var surf in ed.Parents.OfType<CcSurface>())
                            {
                                // Outer neighbours not yet visited are queued for the flood fill.
                                if (!allVisitedSurfaces.Contains(surf))
                                {
                                    if (!surf.IsHoleSurface)
                                        startingSurfs.Push(surf);
                                }
                                // A hole neighbour joins the group through its owning surface,
                                // because holes belong to their parent face.
                                if (surf.IsHoleSurface)
                                {
                                    if (!allVisitedSurfaces.Contains(surf.ParentHoleSurface))
                                    {
                                        startingSurfs.Push(surf.ParentHoleSurface);
                                    }
                                }
                            }
                        }

                    }
                }
                result.Add(visitedSurfaces.ToList());
                // Stops early once the visited count matches the input count. Parents reached
                // through hole surfaces also count toward allVisitedSurfaces.
                if (allVisitedSurfaces.Count == surfaces.Count()) { break; }
            }


            return result;
        }
        #endregion

        #region private data

        /// <summary>
        /// Copy of the input taken in AnalyzeSurfaces; IsRing and DetectSurfacesDuplicates read it.
        /// </summary>
        private List<CcSurface> GivenSurfaces;

        private List<int> InvalidSurfacesIdx = new List<int>();
        private List<int> NullSurfacesIdx = new List<int>();
        /// <summary>
        /// Maps the first index of a surface that occurs more than once to its last index; filled
        /// by DetectSurfacesDuplicates.
        /// </summary>
        private Dictionary<int, int> DuplicateSurfacesIdx = new Dictionary<int, int>();
        /// <summary>
        /// Maps an index to a later index whose surface is geometrically the same and of the same
        /// SurfaceType.
        /// </summary>
        private Dictionary<int, int> SameSurfacesIdx = new Dictionary<int, int>();
        /// <summary>
        /// Filled only when every sorted surface is a CcPolygonalSurface, then used by
        /// AnalyzeFaceted.
        /// </summary>
        private List<CcPolygonalSurface> PolygonalSurfaces = new List<CcPolygonalSurface>();
        /// <summary>
        /// Edges of all outer and hole boundaries keyed by curve Id; filled in ValidateTopology.
        /// </summary>
        private Dictionary<int, CcCurve> Edges = new Dictionary<int, CcCurve>();
        /// <summary>
        /// Boundary vertices keyed by point Id; filled in ValidateTopology and read by
        /// CreateCornerVectors.
        /// </summary>
        private Dictionary<int, CcPoint> Vertices = new Dictionary<int, CcPoint>();

        /// <summary>
        /// Stays Empty until CreateBoundingBox succeeds; also supplies the ray offset length for
        /// orientation tests.
        /// </summary>
        public CcBoundingBox BoundingBox = CcBoundingBox.Empty;
        #endregion

        #region public properties
        /// <summary>
        /// Same order as the input, because SortSurfaces copies GivenSurfaces unchanged.
        /// </summary>
        public List<CcSurface> SortedSurfaces { get; private set; } = new List<CcSurface>();
        /// <summary>
        /// Parallel to SortedSurfaces, one flag per face; set by AnalyzeFaceted or AnalyzeGeneral.
        /// </summary>
        public List<bool> SortedSurfacesOrientations { get; private set; } = new List<bool>();

        /// <summary>
        /// True only when AnalyzeMulti runs to its end; every early return leaves it false.
        /// </summary>
        public bool Succeeded;
        public CcSolidBrepType BrepType;
        public CcSolidType SolidType;
        #endregion

        #region constructors

        public CcSolidAnalyzer()
        {
            CcMessageLog.StartTool(nameof(CcSolidAnalyzer));
        }
        #endregion

        #region public methods

        /// <summary>
        /// Entry point. Each guard returns silently here, leaving Succeeded false and BrepType at
        /// its default. Any messages are up to the CcValidator calls.
        /// </summary>
        public void AnalyzeSurfaces(IEnumerable<CcSurface> surfaces)
        {
            if (CcValidator.ListNullOrEmpty(surfaces))
            {
                return;
            }

            GivenSurfaces = surfaces.ToList();
            if (CcValidator.IncludesNulls(GivenSurfaces))
            {
                return;
            }

            if (CcValidator.IncludesInvalids(GivenSurfaces))
            {
                return;
            }

            // A single surface cannot enclose a solid, so it is reported rather than analysed.
            if (GivenSurfaces.Count == 1)
            {
                AnalyzeSingle(GivenSurfaces[0]);
                return;
            }

            AnalyzeMulti();
        }

        /// <summary>
        /// Only logs an error naming the surface Id; no state changes, so Succeeded stays false.
        /// </summary>
        private void AnalyzeSingle(CcSurface surface)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Solid, nameof(AnalyzeSingle));
                CcMessageLog.AddError(String.Format(Localization.CcErrors.OneSurfaceSolid, surface.Id));
            }
        }

        /// <summary>
        /// Runs the pipeline steps in order. Each step depends on the previous one: topology needs
        /// SortedSurfaces, and face analysis needs the bounding box for its ray length.
        /// </summary>
        private void AnalyzeMulti()
        {
            // A ring (two circular caps and one full revolved surface) skips the duplicate test,
            // presumably because its two caps could match geometrically; the code bears out only
            // the skip.
            if (!IsRing())
            {
                if (CcValidator.IncludesDuplicates(GivenSurfaces)) { return; }
            }
            if (!SortSurfaces())
            {
                return;
            }

            if (!ValidateTopology())
            {
                return;
            }

            if (!CreateBoundingBox())
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Solid, nameof(AnalyzeMulti));
                    CcMessageLog.AddError("Bounding box wasn't created.");
                }
                return;
            }

            // Sets BrepType to Faceted, General or Invalid; Succeeded is set only when the result
            // is a resolved type.
            AnalyzeFaces();
            if (BrepType == CcSolidBrepType.Unresolved) return;

            if (BrepType == CcSolidBrepType.Invalid) return;

            if (BrepType == CcSolidBrepType.Unknown) return;

            Succeeded = true;
        }

        /// <summary>
        /// Chooses the faceted path only when the count of polygonal surfaces equals the total
        /// count, i.e. every face is polygonal; one curved face sends all faces to AnalyzeGeneral.
        /// </summary>
        private void AnalyzeFaces()
        {
            if (SortedSurfaces.Count == SortedSurfaces.OfType<CcPolygonalSurface>().Count())
            {
                PolygonalSurfaces = SortedSurfaces.OfType<CcPolygonalSurface>().ToList();
                AnalyzeFaceted();
            }
            else
            {
                AnalyzeGeneral();
            }
        }

        /// <summary>
        /// Faceted check: at least four planar faces, each edge shared by exactly two faces, no
        /// mutual intersections, and a full set of orientations; any failure marks the brep
        /// Invalid.
        /// </summary>
        private void AnalyzeFaceted()
        {
            // Four is the face count of a tetrahedron, the smallest closed polyhedron; three or
            // fewer polygons cannot enclose volume.
            if (PolygonalSurfaces.Count < 4)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Solid, nameof(AnalyzeFaceted));
                    CcMessageLog.AddError(String.Format(Localization.CcErrors.InsufficientlyCountOfPolygonalSurfaces, PolygonalSurfaces.Count));
                }
                BrepType = CcSolidBrepType.Invalid;
                return;
            }

            if (!ValidateEdges())
            {
                BrepType = CcSolidBrepType.Invalid;
                return;
            }

            if (!ValidateIntersections(SortedSurfaces))
            {
                BrepType = CcSolidBrepType.Invalid;
                return;
            }

            // Orientations are computed over PolygonalSurfaces, which holds the same surfaces in
            // the same order as SortedSurfaces, so the list stays parallel to it.
            SortedSurfacesOrientations = GetOrientationsAccordingToT3d(BoundingBox, PolygonalSurfaces);
            // Null means the faces are not one connected solid or some face orientation could not
            // be found; the reason is already logged.
            if (SortedSurfacesOrientations == null) { BrepType = CcSolidBrepType.Invalid; return; }

            BrepType = CcSolidBrepType.Faceted;
        }

        /// <summary>
        /// General check for solids with curved faces. It needs at least two faces (for example two
        /// patches closing on a shared boundary) and otherwise mirrors AnalyzeFaceted.
        /// </summary>
        private void AnalyzeGeneral()
        {
            if (SortedSurfaces.Count < 2)
            {
                BrepType = CcSolidBrepType.Invalid;
                return;
            }

            if (!ValidateEdges())
            {
                BrepType = CcSolidBrepType.Invalid;
                return;
            }

            // For a ring the intersection test is skipped; every other general solid must pass it.
            if (!IsRing() && !ValidateIntersections(SortedSurfaces))
            {
                BrepType = CcSolidBrepType.Invalid;
                return;
            }

            SortedSurfacesOrientations = GetOrientationsAccordingToT3d(BoundingBox, SortedSurfaces);
            if (SortedSurfacesOrientations == null)
            {
                BrepType = CcSolidBrepType.Invalid;
                return;
            }

            BrepType = CcSolidBrepType.General;
        }

        

        /// <summary>
        /// Gathers all vertices and edges of the outer and hole boundaries and checks that they
        /// reference each other both ways. Each edge's start and end vertex must be present, and
        /// that vertex must list the edge among its Parents. All problems are gathered first and
        /// then logged as one error.
        /// </summary>
        private bool ValidateTopology()
        {
            var vertices = new HashSet<CcPoint>();
            var edges = new HashSet<CcCurve>();
            foreach (var surface in SortedSurfaces)
            {
                foreach (var v in surface.SurfaceBrep.OuterBoundary.Vertices)
                {
                    vertices.Add(v);
                }
                foreach (var ed in surface.SurfaceBrep.OuterBoundary.Edges)
                {
                    edges.Add(ed);
                }
                if (surface.HasHoleSurfaces)
                {
                    foreach (var hs in surface.HoleSurfaces)
                    {
                        foreach (var v in hs.SurfaceBrep.OuterBoundary.Vertices)
                        {
                            vertices.Add(v);
                        }
                        foreach (var ed in hs.SurfaceBrep.OuterBoundary.Edges)
                        {
                            edges.Add(ed);
                        }
                    }
                }
            }

            // Dictionary.Add throws if two distinct vertex objects share an Id; the HashSet only
            // removes repeats of the same object.
            foreach (var v in vertices)
            {
               Vertices.Add(v.Id, v); 
            }

            foreach (var ed in edges)
            {
                Edges.Add(ed.Id, ed);
            }

            int missingVerticesCount = 0;
            int missingEdgesCount = 0;
            List<string> errorsToShow = new List<string>();
            foreach (var edge in Edges)
            {
                int startVertexId = edge.Value.VertexAtStart.Id;
                int endVertexId = edge.Value.VertexAtEnd.Id;

                // A missing vertex is counted instead of the parent check, because the lookup on
                // the next branch would fail without it.
                if (!Vertices.ContainsKey(startVertexId))
                {
                    if (CcMessageLog.Active)
                    {
                        errorsToShow.Add(String.Format(Localization.CcErrors.MissingVertex, startVertexId, edge.Value.Id));
                    }
                    missingVerticesCount++;
                }
                else if (!(Vertices[startVertexId].Parents.Contains(edge.Value)))
                {
                    if (CcMessageLog.Active)
                    {
                        errorsToShow.Add(String.Format(Localization.CcErrors.MissingEdge, startVertexId, edge.Key));
                    }
                    missingEdgesCount++;
                }

                if (!Vertices.ContainsKey(endVertexId))
                {
                    if (CcMessageLog.Active)
                    {
                        errorsToShow.Add(String.Format(Localization.CcErrors.MissingVertex, endVertexId, edge.Value.Id));
                    }
                    missingVerticesCount++;
                }
                else
                if (!(Vertices[endVertexId].Parents.Contains(edge.Value)))
                {
                    if (CcMessageLog.Active)
                    {
                        errorsToShow.Add(String.Format(Localization.CcErrors.MissingEdge, endVertexId, edge.Key));
                    }
                    missingEdgesCount++;
                }
            }

            // Both counters must be zero; any mismatch rejects the topology before corner vectors
            // are built.
            if (missingVerticesCount > 0 || missingEdgesCount > 0)
            { 
                if (CcMessageLog.Active)
                {
                    CcMessageLog.Init(0, CcObjectType.Solid, nameof(ValidateTopology));
                    var sb = new StringBuilder();
                    sb.AppendLine("Invalid solid topology: ");
                    foreach (var s in errorsToShow)
                    {
                        sb.AppendLine(s);
                    }
                    CcMessageLog.AddError(sb.ToString());
                }

                return false;
            }
            CreateCornerVectors();

            return missingVerticesCount == 0 && missingEdgesCount == 0;
        }

        /// <summary>
        /// For each vertex, sums unit directions of its incident edges pointing away from the
        /// vertex and normalizes the sum. Parents that are not in Edges (for example surfaces) are
        /// ignored.
        /// </summary>
        private void CreateCornerVectors()
        {
            var vertices = new Dictionary<int, CcVector3d>();
            foreach (var vertex in Vertices)
            {
                var vectors = new List<CcVector3d>();
                foreach (var parent in vertex.Value.Parents)
                {
                    if(Edges.ContainsKey(parent.Id))
                    {
                        // Where the vertex is the edge's start, the start tangent already points
                        // away from it; at the end, the end tangent is negated so that it too
                        // points away.
                        vectors.Add(Edges[parent.Id].VertexAtStart.Id == vertex.Key ? Edges[parent.Id].TangentAtStart : -Edges[parent.Id].TangentAtEnd);
                    }
                }
                var sum = CcVector3d.Zero;
                foreach (var a in vectors)
                {
                    sum.Add(a);
                }
                vertices.Add(vertex.Key, sum.ToUnitVector());
            }

        }

        /// <summary>
        /// Segment from startPoint along normal, scaled by length; with a unit normal the segment
        /// has that length.
        /// </summary>
        private static CcLineSegment CreateTestLine(CcPoint3d startPoint, CcVector3d normal, double length)
        {
            return new CcLineSegment(startPoint, startPoint + normal * length);
        }

        /// <summary>
        /// Decides a face's orientation by ray-casting from the centroid of its largest mesh
        /// triangle. Returns true when the ray along the normal crosses an even number of other
        /// faces, meaning the normal points out of the solid. If a ray grazes a boundary (count
        /// -1), it tries the opposite direction with inverted parity, then eight slightly tilted
        /// directions.
        /// </summary>
        public static bool SurfaceOrientation(CcSurface testSurface, double length, IEnumerable<CcSurface> surfaces)
        {
            //1 choose mesh triangle with max area
            double maxArea = 0;
            CcTriangle maxAreaTriangle = null;
            foreach (var triangle in testSurface.SurfaceMesh.Triangles)
            {
                if (triangle.Area > maxArea)
                {
                    maxAreaTriangle = triangle;
                    maxArea = triangle.Area;
                }
            }

            // The largest triangle gives the most interior start point, which makes the ray less
            // likely to start on or near an edge.
            var centroid = maxAreaTriangle.Centroid;
            double x = centroid.X;
            double y = centroid.Y;
            double z = centroid.Z;

            // One tenth of the coordinate tolerance decides which triangles count as equally close
            // to the start point.
            var epsilonZ = CcSettings.CoordinateTolerance/10; 

            double minDist = Double.MaxValue;
            List<CcTriangle> skipTriangles = null;
            // For a curved face, its own triangles nearest the start point (within epsilonZ of the
            // minimum distance) are skipped, so the ray does not count the face it starts on. A
            // planar face is skipped whole in CountRayIntersections instead.
            if (!testSurface.SurfaceBrep.Plane.IsValid)
            {

                skipTriangles = new List<CcTriangle>();
                foreach (var triangle in testSurface.SurfaceMesh.Triangles)
                {
                    double dist = triangle.DistanceTo(x, y, z, out _, out _);
                    if (dist < minDist - epsilonZ)
                    {
                        minDist = dist;
                        skipTriangles.Clear();
                        skipTriangles.Add(triangle);
                    }
                    else
                    {
                        if (CcMath.EpsilonEquals(dist, minDist, epsilonZ))
                        {
                            skipTriangles.Add(triangle);
                        }
                    }
                }
            }
            int intersections = CountRayIntersections(surfaces, new CcRay(centroid, testSurface.NormalAtCentroid), testSurface.Id, skipTriangles);
            if (intersections >= 0)
            {
                // Even count: the ray along the normal leaves the solid, so the normal points
                // outward. For example, 0 or 2 crossings give true and 1 gives false.
                return intersections % 2 == 0;
            }

            intersections = CountRayIntersections(surfaces, new CcRay(centroid, -testSurface.NormalAtCentroid), testSurface.Id, skipTriangles);
            if (intersections >= 0)
            {
                // The ray runs against the normal here, so an odd count means the normal side is
                // outside.
                return intersections % 2 != 0;
            }
            // Builds a plane perpendicular to the normal, shifted by length (the bounding box
            // diagonal) along it, to hold the targets of the tilted rays.
            var orthoPlane = CcOrthonormalXYZ.CreateFromZ(testSurface.NormalAtCentroid); 
            var origin = new CcPoint3d(centroid.X + testSurface.NormalAtCentroid.X * length, centroid.Y + testSurface.NormalAtCentroid.Y * length, centroid.Z + testSurface.NormalAtCentroid.Z * length);
            
            var plane = new CcPlane(origin, orthoPlane);
            
            var testVectors = CreateTestVectors(plane, testSurface.Centroid);
            foreach (var testVector in testVectors)
            {
                intersections = CountRayIntersections(surfaces, new CcRay(centroid, testVector), testSurface.Id, skipTriangles);
                if (intersections >= 0)
                {
                    return intersections % 2 == 0;
                }

                intersections = CountRayIntersections(surfaces, new CcRay(centroid, -testVector), testSurface.Id, skipTriangles);
                if (intersections >= 0)
                {
                    return intersections % 2 != 0;
                }
            }

            System.Diagnostics.Debugger.Break();
            return false;

        }

        /// <summary>
        /// Maps eight small local offsets on the shifted plane to world points and returns unit
        /// vectors from the surface centroid to them. The plane lies a full bounding box diagonal
        /// away, so each vector is nearly the normal, tilted by a different tiny amount. A ray that
        /// hit an edge or vertex then gets several near copies to try.
        /// </summary>
        private static List<CcVector3d> CreateTestVectors(CcPlane plane, CcPoint3d surfaceCentroid)
        {
            var relativeCoords = new CcPoint3d[]
            {
                new CcPoint3d(0.001, 0, 0),         // vzdialenost v KU od centroidu posunutého v lok. sur. 
                new CcPoint3d(0.002, 0.002, 0),
                new CcPoint3d(0, 0.003, 0),
                new CcPoint3d(-0.004, 0.004, 0),
                new CcPoint3d(-0.005, 0, 0),
                new CcPoint3d(-0.006, -0.006, 0),
                new CcPoint3d(0, -0.007, 0),
                new CcPoint3d(-0.008, -0.008, 0),
            };
            var testPoints = plane.PointsToWorld(relativeCoords);

            var vectors = new List<CcVector3d>(relativeCoords.Length);
            foreach (var testPoint in testPoints)
            {
                vectors.Add((testPoint - surfaceCentroid).ToUnitVector());
            }

            return vectors;
        }

        /// <summary>
        /// Counts crossings of testRay with all surfaces' meshes and returns -1 as soon as any
        /// surface reports a Boundary or Outside relation. The caller reads -1 as an unusable ray
        /// and picks another direction.
        /// </summary>
        public static int CountRayIntersections(IEnumerable<CcSurface> surfaces, CcRay testRay, int skipId, List<CcTriangle> skipTriangles)
        {
            int intersections = 0;
            foreach (var surface in surfaces)
            {
                // if the test surface is planar, skip the surface lying under our test ray
                if (surface.Id == skipId && surface.Plane.IsValid)
                {
                    continue;
                }

                // Passes skipTriangles so that the test face's own triangles nearest the ray start
                // do not count as crossings.
                var res = surface.SurfaceMesh.IntersectsRay(testRay, CcSettings.CoordinateTolerance, true, out var relations, out var trimParam, out var trimSurfParam, out var holesParam, skipTriangles);

                // neutralize critical case when ray intersects edge or vertex
                if (res == RayIntersectionRelation.Boundary || res == RayIntersectionRelation.Outside)
                {
                    return -1;
                }
                // A surface may add several crossings; only Inside relations count toward the
                // parity.
                intersections += relations.Count(r => r == RayIntersectionRelation.Inside);
            }

            return intersections;
        }

        /// <summary>
        /// Handles four-sided boundaries with edges 0 to 3 in cyclic order; neighbour indices wrap,
        /// so edge 0's counterclockwise neighbour is 3 and edge 3's clockwise neighbour is 0. An
        /// edge is not reversed when it meets its neighbour at the expected end. For example, edge
        /// 0 must start at the vertex it shares with edge 1, and edge 2 must end at the vertex it
        /// shares with edge 1.
        /// </summary>
        private static bool IsEdgeInT3dSurfaceReversed(CcSurface surface, int edgeIndex)
        {
            bool typeReversed = false;
            CcSimpleCurve bcurve = surface.SurfaceBrep.OuterBoundary.Edges[edgeIndex];
            int clockwiseIndex = edgeIndex == 3 ? 0 : edgeIndex + 1;
            CcSimpleCurve clockwiseNeighbor = surface.SurfaceBrep.OuterBoundary.Edges[clockwiseIndex];
            int counterClockwiseIndex = edgeIndex == 0 ? 3 : edgeIndex - 1;

            CcSimpleCurve counterClockwiseNeighbor = surface.SurfaceBrep.OuterBoundary.Edges[counterClockwiseIndex];
            CcPoint intersectionWithClockwise = CcCurvesHelper.GetCommonVertex(bcurve, clockwiseNeighbor);
            CcPoint intersectionWithCounterClockwise = CcCurvesHelper.GetCommonVertex(bcurve, counterClockwiseNeighbor);

            switch (edgeIndex)
            {
                case 0:
                    if (bcurve.VertexAtStart == intersectionWithClockwise) { typeReversed = false; } else { typeReversed = true; }
                    break;
                case 1:
                    if (bcurve.VertexAtStart == intersectionWithCounterClockwise) { typeReversed = false; } else { typeReversed = true; }
                    break;
                case 2:
                    if (bcurve.VertexAtEnd == intersectionWithClockwise) { typeReversed = false; } else { typeReversed = true; }
                    break;
                case 3:
                    if (bcurve.VertexAtEnd == intersectionWithCounterClockwise) { typeReversed = false; } else { typeReversed = true; }
                    break;
            }
            return typeReversed;
        }

        private static bool GetEdgeOrientationForT3dSurface(CcSurface surface, int edgeIndex)
        {
            bool isInverted = IsEdgeInT3dSurfaceReversed(surface, edgeIndex);
            // Edges 0 and 3 default to true and edges 1 and 2 to false; a reversed edge flips that
            // default.
            bool Orientation = ((edgeIndex == 0 || edgeIndex == 3));
            if (isInverted)
            {
                Orientation = !Orientation;
            }
            return Orientation;
        }

        /// <summary>
        /// Spreads orientations outward from refSurface across shared edges until no queued edge is
        /// left. For each edge with exactly two adjacent surfaces from the given set, the edge's
        /// direction in each surface is found (with corrections per T3dFaceType). If the two
        /// surfaces run the edge in opposite directions, the neighbour gets the reference's
        /// orientation; otherwise it gets the opposite. Results are written into surfOrientations.
        /// </summary>
        private static void CalculateOtherOrientationsAccordingToT3d(CcSurface refSurface, IEnumerable<CcSurface> surfaces, ref Dictionary<CcSurface, bool> surfOrientations)
        {
            var visitedSurfaces = new List<CcSurface>() { refSurface };
            var visitedEdges = new List<CcSimpleCurve>();
            var edgesToCheck = new List<(CcSimpleCurve, CcSurface)>();
            foreach (var edge in refSurface.SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary))
            {
                edgesToCheck.Add((edge, refSurface));
            }
            if (refSurface.HasHoleSurfaces)
            {
                foreach (var holeSurface in refSurface.HoleSurfaces)
                {
                    foreach (var edge in holeSurface.SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary))
                    {
                        edgesToCheck.Add((edge, holeSurface));
                    }
                }
            }

            while (edgesToCheck.Count > 0)
            {
                var edgeSurPair = edgesToCheck.First();
                edgesToCheck.Remove(edgeSurPair);
                var edgeToCheck = edgeSurPair.Item1;
                visitedEdges.Add(edgeToCheck);
                // A zero-length edge (for example a degenerate pole) gives no usable direction and
                // is skipped.
                if (CcMath.IsZero(edgeToCheck.Length))
                {
                    continue;
                }
                var refEdCrvParentOwnerSurface = edgeSurPair.Item2;
                // Only parents in the given set count, so edges of surfaces outside the solid do
                // not create links.
                var adjOuterSurfaces = edgeToCheck.Parents.OfType<CcSurface>().Where(s => surfaces.Contains(s));
                if (adjOuterSurfaces.Count() == 2)
                {

                    var ss0 = adjOuterSurfaces.ElementAt(0);
                    var ss1 = adjOuterSurfaces.ElementAt(1);
                    // The neighbour is whichever parent is not the reference surface, with a hole
                    // surface of the reference also treated as the reference side.
                    var neighbourSurface = ss0 == refEdCrvParentOwnerSurface || (refEdCrvParentOwnerSurface.HasHoleSurfaces && refEdCrvParentOwnerSurface.HoleSurfaces.Contains(ss0)) ? ss1 : ss0;
                    // A surface is oriented once; later edges to it do not overwrite it.
                    if (visitedSurfaces.Contains(neighbourSurface)) { continue; }
                    int refEdgeIdx = refEdCrvParentOwnerSurface.SurfaceBrep.OuterBoundary.Edges.IndexOf(edgeToCheck);
                    int neighbourEdgeIdx = neighbourSurface.SurfaceBrep.OuterBoundary.Edges.IndexOf(edgeToCheck);

                    bool EdgeOrientationInRefS = refEdCrvParentOwnerSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[refEdgeIdx];
                    bool EdgeOrientationInNeighS = neighbourSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[neighbourEdgeIdx];
                    // For outer Patch faces the stored edge orientation is inverted before
                    // comparing.
                    if (!refEdCrvParentOwnerSurface.IsHoleSurface && refEdCrvParentOwnerSurface.T3dFaceType == T3dFaceType.Patch) { EdgeOrientationInRefS = !EdgeOrientationInRefS; }
                    if (!neighbourSurface.IsHoleSurface && neighbourSurface.T3dFaceType == T3dFaceType.Patch) { EdgeOrientationInNeighS = !EdgeOrientationInNeighS; }
                    // For hole Patch faces the inversion depends on the direction of the hole's
                    // first edge.
                    if (refEdCrvParentOwnerSurface.IsHoleSurface && refEdCrvParentOwnerSurface.T3dFaceType == T3dFaceType.Patch)
                    {
                        if (!refEdCrvParentOwnerSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[0]) { EdgeOrientationInRefS = !EdgeOrientationInRefS; }
                    }
                    if (neighbourSurface.IsHoleSurface && neighbourSurface.T3dFaceType == T3dFaceType.Patch)
                    {
                        if (!neighbourSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[0]) { EdgeOrientationInNeighS = !EdgeOrientationInNeighS; }
                    }
                    // T3dFaceType.Surface faces ignore the stored flags and derive the direction
                    // from the edge's position in the four-edge boundary.
                    if (refEdCrvParentOwnerSurface.T3dFaceType == T3dFaceType.Surface || neighbourSurface.T3dFaceType == T3dFaceType.Surface)
                    {
                        if (refEdCrvParentOwnerSurface.T3dFaceType == T3dFaceType.Surface)
                        {
                            EdgeOrientationInRefS = GetEdgeOrientationForT3dSurface(refEdCrvParentOwnerSurface, refEdgeIdx);
                        }
                        if (neighbourSurface.T3dFaceType == T3dFaceType.Surface)
                        {
                            EdgeOrientationInNeighS = GetEdgeOrientationForT3dSurface(neighbourSurface, neighbourEdgeIdx);
                        }
                    }

                    bool refSurfOrientation;
                    // A hole surface with no entry of its own takes the opposite of its parent's
                    // orientation, because a hole boundary runs opposite to the outer boundary.
                    if (!surfOrientations.ContainsKey(refEdCrvParentOwnerSurface) && refEdCrvParentOwnerSurface.IsHoleSurface)
                    {
                        refSurfOrientation = !surfOrientations[refEdCrvParentOwnerSurface.ParentHoleSurface];
                    }
                    else
                    {
                        refSurfOrientation = surfOrientations[refEdCrvParentOwnerSurface];
                    }
                    // Example: the reference is true and runs the edge forward while the neighbour
                    // runs it backward; the flags differ, so the neighbour also gets true.
                    bool neighSurfOrientation = EdgeOrientationInRefS != EdgeOrientationInNeighS ? refSurfOrientation : !refSurfOrientation; // two surfaces have two normals directed to the same halfspace (resp. halfspace intersection
                    //                                                                                                                            while using two opposite normals of the same plane => half space intersection is empty)
                    surfOrientations[neighbourSurface] = neighSurfOrientation;

                    // Queues the neighbour's outer edges and its holes' edges that are not yet
                    // checked, so propagation continues across the whole connected shell.
                    foreach (var edge in neighbourSurface.SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary))
                    {
                        if (!visitedEdges.Contains(edge))
                        {
                            edgesToCheck.Add((edge, neighbourSurface));
                        }
                    }

                    if (neighbourSurface.HasHoleSurfaces)
                    {
                        foreach (var holeSurface in neighbourSurface.HoleSurfaces)
                        {
                            foreach (var edge in holeSurface.SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary))
                            {
                                if (!visitedEdges.Contains(edge))
                                {
                                    edgesToCheck.Add((edge, holeSurface));
                                }
                            }
                        }
                    }
                    visitedSurfaces.Add(neighbourSurface);
                }
                else
                if (!(adjOuterSurfaces.Count() == 1 && adjOuterSurfaces.First().SurfaceBrep.OuterBoundary.Edges.Any(e => e.IsClosed))
                    && !(adjOuterSurfaces.Count() == 1 && adjOuterSurfaces.First().SurfaceBrep.OuterBoundary.Edges.Distinct().Count() == adjOuterSurfaces.First().SurfaceBrep.OuterBoundary.Edges.Count - 1))
                {
                    System.Diagnostics.Debugger.Break();
                }
            }
        }

        /// <summary>
        /// Overload that builds the bounding box from the surfaces itself, for callers without one.
        /// </summary>
        public static List<bool> GetOrientationsAccordingToT3d(IEnumerable<CcSurface> surfaces)
        {
            return GetOrientationsAccordingToT3d(CcSolidCreator.CreateBoundingBox(surfaces), surfaces);
        }

        /// <summary>
        /// Returns one orientation per surface in the given order, or null with a logged error. It
        /// first checks by flood fill over shared edges that the surfaces and their hole surfaces
        /// form one connected body. It then repeatedly ray-casts a reference face and propagates
        /// from it. At most 15 reference faces are used before it gives up.
        /// </summary>
        public static List<bool> GetOrientationsAccordingToT3d(CcBoundingBox boundingBox, IEnumerable<CcSurface> surfaces)
        {
            // Hole surfaces are added, so connectivity and propagation can pass through holes,
            // while the returned list still covers only the given surfaces.
            var usableSurfaces = surfaces.ToList();
            foreach (var surface in surfaces)
            {
                if (surface.HasHoleSurfaces)
                {
                    usableSurfaces.AddRange(surface.HoleSurfaces);
                }
            }
            var firstEdge = usableSurfaces[0].SurfaceBrep.OuterBoundary.Edges[0];
            var surfacesToCheck = new Stack<CcSurface>();
            foreach (var surface in firstEdge.Parents.OfType<CcSurface>())
            {
                surfacesToCheck.Push(surface);
                if (surface.IsHoleSurface)
                {
                    surfacesToCheck.Push(surface.ParentHoleSurface);
                }
            }

            var checkedSurfaces = new HashSet<CcSurface>();
            while (surfacesToCheck.Count > 0)
            {
                var current = surfacesToCheck.Pop();
                checkedSurfaces.Add(current);
                foreach (var edge in current.SurfaceBrep.GetAllCurves(CcBoundaryType.All))
                {
                    foreach (var surface in edge.Parents.OfType<CcSurface>())
                    {
                        if (!checkedSurfaces.Contains(surface))
                        {
                            surfacesToCheck.Push(surface);
                        }
                        if (surface.IsHoleSurface && !checkedSurfaces.Contains(surface.ParentHoleSurface))
                        {
                            surfacesToCheck.Push(surface.ParentHoleSurface);
                        }
                    }
                }
            }
            // Fewer reached surfaces than usable ones means at least one part is not connected to
            // the first edge's component.
            if (checkedSurfaces.Count < usableSurfaces.Count)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.AddError("Faces don't create only one solid.");
                }

                return null;
            }

            var surfOrientations = new Dictionary<CcSurface, bool>();
            var iterLimit = 15;
            int iter = 1;
            // The bounding box diagonal sets how far the tilted-ray plane is shifted in
            // SurfaceOrientation.
            var delta = boundingBox.Diagonal.Length;
            // Each round orients one more reference surface; a propagation that stopped at an edge
            // without exactly two parents leaves the rest for later rounds.
            while (surfaces.Count(s => surfOrientations.ContainsKey(s)) != surfaces.Count())
            {
                if (iter > iterLimit)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.AddError("Unable to calculate all face orientations.");
                    }

                    return null;
                }
                var surfacesWithoutOrientation = surfaces.Where(s => !surfOrientations.ContainsKey(s) && s.SurfaceMesh.HasTriangles);
                // The reference is chosen in this order: Patch faces, then Surface faces, then any
                // other non-hole face. It must have mesh triangles, since SurfaceOrientation
                // ray-casts from one.
                var refSurface = surfacesWithoutOrientation.FirstOrDefault(s => s.T3dFaceType == T3dFaceType.Patch && !s.IsHoleSurface);
                if (refSurface == null)
                    refSurface = surfacesWithoutOrientation.FirstOrDefault(s => s.T3dFaceType == T3dFaceType.Surface && !s.IsHoleSurface) ?? surfacesWithoutOrientation.FirstOrDefault(s => !s.IsHoleSurface);
                // No eligible reference is left; the check below reports any face still without an
                // orientation.
                if (refSurface == null)
                {
                    break;
                }

                surfOrientations[refSurface] = SurfaceOrientation(refSurface, delta, surfaces);
                CalculateOtherOrientationsAccordingToT3d(refSurface, usableSurfaces, ref surfOrientations);
                iter++;
            }

            var surfacesOrientations = new List<bool>();

            foreach (var surface in surfaces)
            {
                if (!surfOrientations.ContainsKey(surface))
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.AddError("Unable to get a face orientation of the solid.");
                    }

                    return null;
                }
                var surfaceOrientation = surfOrientations[surface];
                surfacesOrientations.Add(surfaceOrientation);
            }
            return surfacesOrientations;
        }

        /// <summary>
        /// Counts how many times each curve appears in the outer and hole boundaries of all faces.
        /// In a closed shell each edge must border exactly two faces. Exceptions: zero-length
        /// curves, and single-use curves whose first parent in SortedSurfaces is a ruled surface
        /// with both directrices closed. All offending curves are logged together and highlighted.
        /// </summary>
        private bool ValidateEdges()
        {
            var edges = new Dictionary<CcCurve, int>();
            foreach (var surface in SortedSurfaces)
            {
                foreach (var ed in surface.SurfaceBrep.OuterBoundary.Edges)
                {
                    if (edges.ContainsKey(ed))
                    {
                        edges[ed]++;
                    }
                    else
                    {
                        edges.Add(ed, 1);
                    }
                }
                if (surface.SurfaceBrep.HasHoleBoundaries)
                {
                    foreach (var hs in surface.HoleSurfaces)
                    {
                        foreach (var ed in hs.SurfaceBrep.OuterBoundary.Edges)
                        {
                            if (edges.ContainsKey(ed))
                            {
                                edges[ed]++;
                            }
                            else
                            {
                                edges.Add(ed, 1);
                            }
                        }
                    }
                }
            }

            var curveIdsToHighlight = edges.Where(e => e.Value != 2 && e.Key.Length != 0).Where(e =>
                                    {
                                        if (e.Value == 1)
                                        {
                                            if (e.Key.Length == 0) { return false; } // Circle may not have a direction -> pole curves
                                            CcSurface a = null;
                                            foreach (var surf in SortedSurfaces)
                                            {
                                                if (e.Key.Parents.Contains(surf))
                                                {
                                                    a = surf;
                                                    break;
                                                }
                                            }
                                            // A ruled surface between two closed directrices (a
                                            // tube-like band) uses its closed boundary curves once
                                            // each, so a count of 1 is accepted there.
                                            if (a is CcRuledSurface rs && rs.FirstDirectrix.IsClosed && rs.SecondDirectrix.IsClosed) { return false; }
                                        }

                                        return true;
                                    }).Select(e => e.Key);

            if (curveIdsToHighlight.Any())
            {
                if (CcMessageLog.Active)
                {
                    string postfix = CcSettings.ImportInProgress ? "" : " (see highlighted curve{0})";
                    CcMessageLog.Init(0, CcObjectType.Solid, nameof(ValidateEdges));
                    // The plural suffix fills both {0} slots; two curves give "Curves Ids = 4, 9
                    // must be shared by exactly two surfaces".
                    CcMessageLog.AddError(String.Format("Curve{0} Id{0}= {1} must be shared by exactly two surfaces" + postfix + ".", curveIdsToHighlight.Count() > 1 ? "s" : "", String.Join(", ", curveIdsToHighlight.Select(c => c.Id))));
                    CcMessageLog.ErrorBOData.Clear();
                    foreach (var curve in curveIdsToHighlight)
                    {
                        // Uses the curve's existing mesh, or builds a line mesh, so the curve can
                        // be highlighted.
                        var mesh = curve.CurveMesh ?? curve.CreateCurveMesh(CcCurveMeshLevel.Lines);
                        if (mesh != null)
                        {
                            var hbo = mesh.CreateHighlightBOData();
                            if (hbo != null)
                            {
                                CcMessageLog.ErrorBOData.Add(hbo);
                            }
                        }
                    }

                }

                return false;
            }

            return true;
        }

        /// <summary>
        /// Tests every pair of simple surfaces (no trim surfaces, no hole surfaces, not NURBS) for
        /// mesh intersection. A cheap bounding box overlap test within the coordinate tolerance
        /// runs first. Each intersecting pair is recorded for the message and its intersection is
        /// highlighted. Returns false if any pair intersects, or at once if any surface lacks a
        /// mesh.
        /// </summary>
        public static bool ValidateIntersections(List<CcSurface> surfaces)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.ErrorBOData.Clear();
            }
            bool result = true;
            if (surfaces.Any(s => s.Mesh == null)) { return false; }

            double epsilon = CcSettings.CoordinateTolerance;

            HashSet<CcSurface> surfDupes = new HashSet<CcSurface>();

            for (int a = 0; a < surfaces.Count; a++)
            {
                var at = surfaces[a];
                if (!at.HasTrimSurfaces && !at.HasHoleSurfaces && !(at is CcNurbsSurface))
                {
                    // Starting at a + 1 tests each unordered pair once; n surfaces give n(n-1)/2
                    // pairs.
                    for (int b = a + 1; b < surfaces.Count; b++)
                    {
                        var bt = surfaces[b];
                        if (!bt.HasTrimSurfaces && !bt.HasHoleSurfaces && !(bt is CcNurbsSurface))
                        {
                            if (!bt.HasHoleSurfaces || !bt.HoleSurfaces.Contains(at))
                            {
                                if (!at.HasHoleSurfaces || !at.HoleSurfaces.Contains(bt))
                                {
                                    if (CcBoundingBox.Overlap(at.BoundingBox, bt.BoundingBox, epsilon) && at.SurfaceMesh.IntersectsMesh(bt.SurfaceMesh, epsilon, out var dupeMesh))
                                    {
                                        var bodata = dupeMesh?.CreateBOData();
                                        if (bodata != null)
                                        {
                                            CcMessageLog.ErrorBOData.Add(bodata as HighlightBOData);
                                        }
                                        surfDupes.Add(at);
                                        surfDupes.Add(bt);

                                        result = false;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // The message lists each offending surface Id once, because surfDupes is a set; for
            // example "(IDs = 3, 7)".
            if (CcMessageLog.Active && CcMessageLog.ErrorBOData.Count > 0)
            {
                var msg = Localization.CcErrors.BoundarySurfacesIntersect;
                var sb = new StringBuilder();
                var last = surfDupes.Last();
                foreach (var surf in surfDupes)
                {
                    sb.Append(surf.Id);
                    if (surf != last)
                    {
                        sb.Append(", ");
                    }
                }
                msg = $"{msg} (IDs = {sb.ToString()})";
                // The hint to look at highlighted intersections is added only outside an import.
                if (!CcSettings.ImportInProgress)
                {
                    msg = msg + " " + Localization.CcErrors.SeeHighlightedIntersections;
                }
                CcMessageLog.AddError(msg);
            }

            return result;
        }

        /// <summary>
        /// Finds repeated surfaces in GivenSurfaces. If the same object occurs more than once, the
        /// first index of each is mapped to its last; for example [A, B, A] gives {0: 2}. Only when
        /// there are no such repeats does it compare every pair for the same type and geometry.
        /// Returns true if either map is filled.
        /// </summary>
        private bool DetectSurfacesDuplicates()
        {
            List<CcSurface> uniqueSurfaces = GivenSurfaces.Distinct().ToList();
            if (uniqueSurfaces.Count < GivenSurfaces.Count)
            {
                foreach (var uniqueSurface in uniqueSurfaces)
                {
                    int firstIdx = GivenSurfaces.IndexOf(uniqueSurface);
                    int lastIdx = GivenSurfaces.LastIndexOf(uniqueSurface);
                    if (firstIdx != lastIdx)
                    {
                        DuplicateSurfacesIdx.Add(firstIdx, lastIdx);
                    }
                }

                return true;
            }
            else
            {
                for (int a = 0; a < GivenSurfaces.Count - 1; a++)
                {
                    for (int b = a + 1; b < GivenSurfaces.Count; b++)
                    {
                        if (GivenSurfaces[a].SurfaceType == GivenSurfaces[b].SurfaceType && GivenSurfaces[a].IsGeometricallySameAs(GivenSurfaces[b], true))
                        {
                            SameSurfacesIdx.Add(a, b);
                        }
                    }
                }

                if (SameSurfacesIdx.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when the bounding box of SortedSurfaces is invalid; AnalyzeMulti then logs
        /// an error and stops.
        /// </summary>
        private bool CreateBoundingBox()
        {
            BoundingBox = CcSolidCreator.CreateBoundingBox(SortedSurfaces);

            return BoundingBox.IsValid;
        }

        /// <summary>
        /// Copies GivenSurfaces in their given order and always reports success; later steps and
        /// the orientation list rely on this order.
        /// </summary>
        private bool SortSurfaces()
        {
            SortedSurfaces.AddRange(GivenSurfaces);
            return true;
        }

        /// <summary>
        /// The boundary holds the same SortedSurfaces and SortedSurfacesOrientations list objects,
        /// so later changes to them show through.
        /// </summary>
        public CcSolidBoundary CreateBoundary()
        {
            return new CcSolidBoundary()
            {
                Faces = SortedSurfaces,
                FacesOrientations = SortedSurfacesOrientations
            };
        }

        /// <summary>
        /// Can be called after any outcome; BrepType and BoundingBox carry whatever state the
        /// analysis reached. The centroid is set only for a valid box.
        /// </summary>
        public CcSolidBrep CreateBrep()
        {
            var brep = new CcSolidBrep();
            brep.SolidBrepType = BrepType;
            brep.BoundingBox = BoundingBox;
            if (brep.BoundingBox.IsValid)
            {
                brep.Centroid = BoundingBox.Center;
            }
            brep.OuterBoundary = CreateBoundary();

            return brep;
        }

        /// <summary>
        /// True for exactly three surfaces: two circular surfaces and one revolved surface whose
        /// angle is a full 2π within the coordinate tolerance, i.e. a closed band of revolution
        /// capped by two discs.
        /// </summary>
        private bool IsRing()
        {
            if (GivenSurfaces == null || GivenSurfaces.Count != 3)
            {
                return false;
            }

            if (GivenSurfaces.OfType<CcCircularSurface>().Count() != 2)
            {
                return false;
            }

            if (GivenSurfaces.OfType<CcRevolvedSurface>().Count() != 1)
            {
                return false;
            }

            return CcMath.EpsilonEquals((GivenSurfaces.First(s => s is CcRevolvedSurface) as CcRevolvedSurface).Angle, 2 * Math.PI, CcSettings.CoordinateTolerance);
        }

        #endregion
    }

}
