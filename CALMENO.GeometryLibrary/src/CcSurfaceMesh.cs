/*
 * Holds a triangulated surface, four indexed line sets (contour, surface, selection, control) and
 * an optional grid of NURBS parameter cells. It supports copying, merging, rigid and general
 * transforms, export to buffer-data objects, and intersection queries. Triangles are built lazily
 * from TriasIndices into a cached list. A BVH is built over that list on demand once the mesh is
 * large enough. Both caches are shared state that every transform, and the join path merging into
 * existing triangles, resets through _triangles = null and _needToUpdateBvh = true. Ray, segment
 * and mesh queries call ConstructBvhIfNeeded first, use the BVH when one exists, and otherwise
 * test every cached triangle.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALMENO.GeometryLibrary;
using static CALMENO.GeometryLibrary.CcSettings;
using static CALMENO.GeometryLibrary.SmoothingFactor;

namespace CALMENO.GeometryLibrary;

public sealed class CcSurfaceMesh : CcMesh
{
    // ReSharper disable once IdentifierTypo
    public const int MaxNurbsCellCountInOneDirection = 30;

    /// <summary>
    /// Triangle vertex buffer. TriasIndices holds three entries per triangle pointing into it, and
    /// Triangles reads them in groups of three.
    /// </summary>
    public CcPointList TriasVertices;
    public List<CcVector3d> TriasNormals;
    public List<int> TriasIndices;
    /// <summary>
    /// Has no vertex list of its own and indexes TriasVertices. That is why Join merges it together
    /// with TriasIndices through the same point lists.
    /// </summary>
    public List<int> LinesMeshIndices;

    /// <summary>
    /// Each line set pairs a vertex list with an index list read as pairs of endpoints, as
    /// LinesSelection shows. BoundingBox falls back to the contour vertices when no triangle
    /// vertices exist.
    /// </summary>
    public CcPointList LinesContourVertices;
    public List<int> LinesContourIndices;

    public CcPointList LinesSurfaceVertices;
    public List<int> LinesSurfaceIndices;

    public CcPointList LinesSelectionVertices;
    public List<int> LinesSelectionIndices;

    public CcPointList LinesControlVertices;
    public List<int> LinesControlIndices;

    /// <summary>
    /// Cache filled on the first read of Triangles. Null means it must be rebuilt from the current
    /// buffers.
    /// </summary>
    private List<CcTriangle> _triangles;
    /// <summary>
    /// Starts true so the first ConstructBvhIfNeeded builds a tree. Transforms and merges set it
    /// back to true because they replace or move vertices.
    /// </summary>
    private bool _needToUpdateBvh = true;

    public CcSurfaceMesh()
    : base()
    {
    }

    /// <summary>
    /// Deep-copies each non-null buffer into new lists, and a null buffer stays null. The triangle
    /// and BVH caches are not copied, so the copy rebuilds them lazily. CompleteNurbsCell is copied
    /// only when the source has a NurbsCells grid.
    /// </summary>
    public CcSurfaceMesh(CcSurfaceMesh mesh)
    {
        if (mesh.TriasVertices is not null)
        {
            TriasVertices = new CcPointList(mesh.TriasVertices);
        }

        if (mesh.TriasIndices is not null)
        {
            TriasIndices = [.. mesh.TriasIndices];
        }

        if (mesh.TriasNormals is not null)
        {
            TriasNormals = [.. mesh.TriasNormals];
        }

        if (mesh.LinesMeshIndices is not null)
        {
            LinesMeshIndices = [.. mesh.LinesMeshIndices];
        }

        if (mesh.LinesContourIndices is not null)
        {
            LinesContourIndices = [.. mesh.LinesContourIndices];
        }

        if (mesh.LinesContourVertices is not null)
        {
            LinesContourVertices = new CcPointList(mesh.LinesContourVertices);
        }

        if (mesh.LinesSurfaceVertices is not null)
        {
            LinesSurfaceVertices = new CcPointList(mesh.LinesSurfaceVertices);
        }

        if (mesh.LinesSurfaceIndices is not null)
        {
            LinesSurfaceIndices = [.. mesh.LinesSurfaceIndices];
        }

        if (mesh.LinesSelectionVertices is not null)
        {
            LinesSelectionVertices = new CcPointList(mesh.LinesSelectionVertices);
        }

        if (mesh.LinesSelectionIndices is not null)
        {
            LinesSelectionIndices = [.. mesh.LinesSelectionIndices];
        }

        if (mesh.LinesControlIndices is not null)
        {
            LinesControlIndices = [.. mesh.LinesControlIndices];
        }

        if (mesh.LinesControlVertices is not null)
        {
            LinesControlVertices = new CcPointList(mesh.LinesControlVertices);
        }

        if (mesh.NurbsCells is not null)
        {
            NumNurbsCellsU = mesh.NumNurbsCellsU;
            NumNurbsCellsV = mesh.NumNurbsCellsV;

            CompleteNurbsCell = mesh.CompleteNurbsCell?.Duplicate();
            // The new array takes the source dimensions. Every cell in that range is expected to
            // be non-null, since Duplicate is called on each one.
            NurbsCells = new CcNurbsMeshCell[mesh.NumNurbsCellsU, mesh.NumNurbsCellsV];
            for (int i = 0; i < NumNurbsCellsU; i++)
            {
                for (int j = 0; j < NumNurbsCellsV; j++)
                {
                    NurbsCells[i, j] = mesh.NurbsCells[i, j].Duplicate();
                }
            }
        }

        if (mesh.CompletePolygonalCell is not null)
        {
            CompletePolygonalCell = mesh.CompletePolygonalCell.Duplicate();
        }
    }

    public CcSurfaceMesh(IEnumerable<CcSurfaceMesh> meshes)
    {
        // Starts from an empty instance, so the first mesh with triangle vertices is copied
        // directly and later meshes are merged into it.
        Join(meshes);
    }

    /// <summary>
    /// Builds one segment per index pair. A trailing unpaired index is ignored because the loop
    /// stops at Count - 1. For example, 5 indices give i = 0 and 2, so two segments. Returns null,
    /// not an empty list, when there are no selection vertices.
    /// </summary>
    public List<CcLineSegment> LinesSelection
    {
        get
        {
            if (LinesSelectionVertices is not null && LinesSelectionVertices.Count > 0)
            {
                List<CcLineSegment> lines = [];
                for (int i = 0; i < LinesSelectionIndices.Count - 1; i += 2)
                {
                    lines.Add(new CcLineSegment(LinesSelectionVertices[LinesSelectionIndices[i]], LinesSelectionVertices[LinesSelectionIndices[i + 1]]));
                }

                return lines;
            }

            return null;
        }
    }

    public override CcBoundingBox BoundingBox
    {
        get
        {
            if (TriasVertices is null)
            {
                return new CcBoundingBox(LinesContourVertices);
            }

            return new CcBoundingBox(TriasVertices);
        }
    }

    public bool HasTriangles
    {
        // Checks only the buffer sizes, at least three indices and three vertices. It does not
        // check whether any triangle is valid.
        get { return TriasIndices != null && TriasIndices.Count >= 3 && TriasVertices != null && TriasVertices.Count >= 3; }
    }

    public List<CcTriangle> Triangles
    {
        // Returns a fresh empty list without caching it when either buffer is missing. Otherwise
        // it returns the same cached list on every call until a transform or merge clears it.
        get
        {
            if (TriasIndices is null || TriasVertices is null)
            {
                return [];
            }

            if (_triangles is null)
            {
                _triangles = [];
                // An incomplete trailing group is skipped. With 7 indices, i takes the values 0
                // and 3, giving two triangles, and i = 6 fails 6 < 5. Invalid triangles are
                // dropped, so the count can be below TriasIndices.Count / 3. Each triangle keeps
                // its three indices for TouchesInMeshUsingIndices.
                for (int i = 0; i < TriasIndices.Count - 2; i += 3)
                {
                    int ind0 = TriasIndices[i];
                    int ind1 = TriasIndices[i + 1];
                    int ind2 = TriasIndices[i + 2];

                    CcTriangle triangle = new(TriasVertices[ind0], TriasVertices[ind1], TriasVertices[ind2], ind0, ind1, ind2);
                    if (triangle.IsValid)
                    {
                        _triangles.Add(triangle);
                    }
                }
            }

            return _triangles;
        }
    }

    /// <summary>
    /// Scans the grid and measures each cell's UV result polygon against that polygon's own normal.
    /// Cells without a polygon are skipped. Strict comparison keeps the first cell, in i-then-j
    /// order, on ties. Returns null when no cell has positive area.
    /// </summary>
    public CcNurbsMeshCell LargestNurbsCell
    {
        get
        {
            if (NurbsCells is null)
            {
                return null;
            }

            CcNurbsMeshCell largestCell = null;
            double largestArea = 0;

            for (int i = 0; i < NumNurbsCellsU; i++)
            {
                for (int j = 0; j < NumNurbsCellsV; j++)
                {
                    CcNurbsMeshCell cell = NurbsCells[i, j];
                    if (cell.ResultPolygon_UV is not null)
                    {
                        double area = cell.ResultPolygon_UV.GetArea(cell.ResultPolygon_UV.Normal);
                        if (area > largestArea)
                        {
                            largestArea = area;
                            largestCell = cell;
                        }
                    }
                }
            }

            return largestCell;
        }
    }

    /// <summary>
    /// Assigned only in ConstructBvhIfNeeded, so it stays null for meshes too small to get a tree.
    /// </summary>
    public CcBvh Bvh { get; private set; } = null;

    public double Area
    {
        // Sums only valid triangles, because Triangles drops invalid ones.
        get { return Triangles.Sum(t => t.Area); }
    }

    public CcNurbsMeshCell[,] NurbsCells { get; set; }

    public int NumNurbsCellsU { get; set; }
    public int NumNurbsCellsV { get; set; }

    public CcCompleteNurbsMeshCell CompleteNurbsCell { get; set; }

    public CcCompletePolygonalMeshCell CompletePolygonalCell { get; set; }

    /// <summary>
    /// The parent argument is not used. The result is a full deep copy made by the copy
    /// constructor.
    /// </summary>
    public override CcMesh Duplicate(CcGeometryBase parent = null)
    {
        return new CcSurfaceMesh(this);
    }

    public override BOData CreateBOData()
    {
        // Each buffer group is exported only when both its vertex and index lists exist. Normals
        // and mesh line indices go out only together with triangle data.
        SurfaceBOData result = new();

        if (TriasVertices is not null && TriasIndices is not null)
        {
            result.TriasVertices = TriasVertices.ToVector3Array();
            result.TriasIndices = TriasIndices.ToArray();

            if (TriasNormals is not null)
            {
                result.TriasNormals = TriasNormals.ToVector3hArray();
            }

            if (LinesMeshIndices is not null)
            {
                result.LinesMeshIndices = LinesMeshIndices.ToArray();
            }
        }

        if (LinesContourVertices is not null && LinesContourIndices is not null)
        {
            result.LinesContourVertices = LinesContourVertices.ToVector3Array();
            result.LinesContourIndices = LinesContourIndices.ToArray();
        }

        if (LinesSurfaceVertices is not null && LinesSurfaceIndices is not null)
        {
            result.LinesSurfaceVertices = LinesSurfaceVertices.ToVector3Array();
            result.LinesSurfaceIndices = LinesSurfaceIndices.ToArray();
        }

        if (LinesSelectionVertices is not null && LinesSelectionIndices is not null)
        {
            result.LinesSelectionVertices = LinesSelectionVertices.ToVector3Array();
            result.LinesSelectionIndices = LinesSelectionIndices.ToArray();
        }

        if (LinesControlVertices is not null && LinesControlIndices is not null)
        {
            result.LinesControlVertices = LinesControlVertices.ToVector3Array();
            result.LinesControlIndices = LinesControlIndices.ToArray();
        }

        // Always added. The box comes from triangle vertices, or from contour vertices when there
        // are none.
        BOHelper.CreateBoundingBoxData(BoundingBox, result);

        return result;
    }

    /// <summary>
    /// Resets only the NURBS grid and both complete cells. Triangle and line buffers and their
    /// caches are left as they are.
    /// </summary>
    public void ClearCells()
    {
        NurbsCells = null;
        NumNurbsCellsU = 0;
        NumNurbsCellsV = 0;
        CompleteNurbsCell = null;
        CompletePolygonalCell = null;
    }

    /// <summary>
    /// Carries only triangle vertices, indices and normals. No line sets and no bounding box are
    /// included.
    /// </summary>
    public HighlightBOData CreateHighlightBOData()
    {
        HighlightBOData result = new();

        if (TriasVertices is not null && TriasIndices is not null)
        {
            result.TriasVertices = TriasVertices.ToVector3Array();
            result.TriasIndices = TriasIndices.ToArray();

            if (TriasNormals is not null)
            {
                result.TriasNormals = TriasNormals.ToVector3hArray();
            }
        }

        return result;
    }

    public void Join(IEnumerable<CcSurfaceMesh> meshes)
    {
        foreach (CcSurfaceMesh mesh in meshes)
        {
            Join(mesh);
        }
    }

    /// <summary>
    /// For each buffer group of the incoming mesh, this mesh copies the group when it has none yet,
    /// or otherwise merges both into new vertex and index lists through CcMeshHelper. Groups the
    /// incoming mesh lacks leave this mesh unchanged.
    /// </summary>
    public void Join(CcSurfaceMesh mesh)
    {
        if (mesh.TriasVertices is not null)
        {
            if (TriasVertices is null)
            {
                TriasVertices = new CcPointList(mesh.TriasVertices);
                if (mesh.TriasIndices is not null)
                {
                    TriasIndices = [.. mesh.TriasIndices];
                }

                if (mesh.LinesMeshIndices is not null)
                {
                    LinesMeshIndices = [.. mesh.LinesMeshIndices];
                }
            }
            else
            {
                CcPointList vertices;
                List<int> indices;
                // When the incoming mesh has mesh line indices, the dual variant remaps them
                // together with the triangle indices into the merged vertex list. Otherwise only
                // triangle indices are remapped.
                if (mesh.LinesMeshIndices is not null)
                {
                    CcPointList[] pointLists = [TriasVertices, mesh.TriasVertices];
                    List<int>[] pointIndices = [TriasIndices, mesh.TriasIndices];
                    List<int>[] dualIndices = [LinesMeshIndices, mesh.LinesMeshIndices];
                    CcMeshHelper.JoinVerticesAndDualIndicesArrays(pointLists, pointIndices, dualIndices, out vertices, out indices, out List<int> newLinesMeshIndices);
                    LinesMeshIndices = newLinesMeshIndices;
                }
                else
                {
                    CcPointList[] pointLists = [TriasVertices, mesh.TriasVertices];
                    List<int>[] pointIndices = [TriasIndices, mesh.TriasIndices];
                    CcMeshHelper.JoinVerticesAndIndicesArrays(pointLists, pointIndices, out vertices, out indices);
                }

                TriasVertices = vertices;
                TriasIndices = indices;
                // The vertex and index lists were replaced, so the cached triangles and the BVH no
                // longer match and must be rebuilt.
                _triangles = null;
                _needToUpdateBvh = true;
            }

            // Normals are joined only inside the triangle-vertex block, so normals from a mesh
            // without TriasVertices are not taken over.
            if (mesh.TriasNormals is not null)
            {
                if (TriasNormals is null)
                {
                    TriasNormals = [.. mesh.TriasNormals];
                }
                else
                {
                    List<CcVector3d>[] normalsLists = [TriasNormals, mesh.TriasNormals];
                    CcMeshHelper.JoinNormalsArray(normalsLists, out List<CcVector3d> normals);
                    TriasNormals = normals;
                }
            }
        }

        if (mesh.LinesContourVertices is not null)
        {
            if (LinesContourVertices is null)
            {
                LinesContourVertices = new CcPointList(mesh.LinesContourVertices);
                // The incoming index list is expected to be present whenever its vertex list is,
                // because the two are copied together.
                LinesContourIndices = [.. mesh.LinesContourIndices];
            }
            else
            {
                CcPointList[] pointLists = [LinesContourVertices, mesh.LinesContourVertices];
                List<int>[] pointIndices = [LinesContourIndices, mesh.LinesContourIndices];
                CcMeshHelper.JoinVerticesAndIndicesArrays(pointLists, pointIndices, out CcPointList vertices, out List<int> indices);

                LinesContourVertices = vertices;
                LinesContourIndices = indices;
            }
        }

        if (mesh.LinesSurfaceVertices is not null)
        {
            if (LinesSurfaceVertices is null)
            {
                LinesSurfaceVertices = new CcPointList(mesh.LinesSurfaceVertices);
                LinesSurfaceIndices = [.. mesh.LinesSurfaceIndices];
            }
            else
            {
                CcPointList[] pointLists = [LinesSurfaceVertices, mesh.LinesSurfaceVertices];
                List<int>[] pointIndices = [LinesSurfaceIndices, mesh.LinesSurfaceIndices];
                CcMeshHelper.JoinVerticesAndIndicesArrays(pointLists, pointIndices, out CcPointList vertices, out List<int> indices);

                LinesSurfaceVertices = vertices;
                LinesSurfaceIndices = indices;
            }
        }

        if (mesh.LinesSelectionVertices is not null)
        {
            if (LinesSelectionVertices is null)
            {
                LinesSelectionVertices = new CcPointList(mesh.LinesSelectionVertices);
                LinesSelectionIndices = [.. mesh.LinesSelectionIndices];
            }
            else
            {
                CcPointList[] pointLists = [LinesSelectionVertices, mesh.LinesSelectionVertices];
                List<int>[] pointIndices = [LinesSelectionIndices, mesh.LinesSelectionIndices];
                CcMeshHelper.JoinVerticesAndIndicesArrays(pointLists, pointIndices, out CcPointList vertices, out List<int> indices);

                LinesSelectionVertices = vertices;
                LinesSelectionIndices = indices;
            }
        }

        if (mesh.LinesControlVertices is not null)
        {
            if (LinesControlVertices is null)
            {
                LinesControlVertices = new CcPointList(mesh.LinesControlVertices);
                LinesControlIndices = [.. mesh.LinesControlIndices];
            }
            else
            {
                CcPointList[] pointLists = [LinesControlVertices, mesh.LinesControlVertices];
                List<int>[] pointIndices = [LinesControlIndices, mesh.LinesControlIndices];
                CcMeshHelper.JoinVerticesAndIndicesArrays(pointLists, pointIndices, out CcPointList vertices, out List<int> indices);

                LinesControlVertices = vertices;
                LinesControlIndices = indices;
            }
        }
    }

    /// <summary>
    /// Declared with new, so it hides the base member. Calls made through a CcMesh reference reach
    /// the base version, not this one.
    /// </summary>
    public new CurveRelation GetCurveRelation(CcCurve curve, double tolerance)
    {
        return CcGeometryRelationDetector.GetCurveRelation(this, curve, tolerance);
    }

    public new PointRelation GetPointRelation(ref CcPoint3d point, double tolerance)
    {
        return CcGeometryRelationDetector.GetPointRelation(this, ref point, tolerance);
    }

    /// <summary>
    /// The out lists start empty so they are non-null on every path. Without a BVH, every cached
    /// triangle is tested and adds one entry, in triangle order, to each list. The result ranks
    /// Inside over Boundary over Outside, so a run with only Unknown relations returns Outside.
    /// </summary>
    public RayIntersectionRelation IntersectsLineSegment(CcLineSegment line, double tolerance, out List<RayIntersectionRelation> relations, out List<double> rayParameters, out List<double> us, out List<double> vs)
    {
        rayParameters = [];
        us = [];
        vs = [];
        relations = [];

        ConstructBvhIfNeeded();

        if (Bvh is not null)
        {
            return Bvh.IntersectsLineSegment(line, tolerance, out relations, out rayParameters, out us, out vs);
        }

        foreach (CcTriangle triangle in Triangles)
        {
            RayIntersectionRelation relation = CcIntersection.TriangleLine(triangle, line, tolerance, true, out double t, out double u, out double v);
            relations.Add(relation);
            us.Add(u);
            vs.Add(v);
            rayParameters.Add(t);
        }

        if (relations.Any(r => r == RayIntersectionRelation.Inside))
        {
            return RayIntersectionRelation.Inside;
        }
        if (relations.Any(r => r == RayIntersectionRelation.Boundary))
        {
            return RayIntersectionRelation.Boundary;
        }

        return RayIntersectionRelation.Outside;
    }

    /// <summary>
    /// Triangles listed in skipTriangles are matched with List.Contains, which uses CcTriangle
    /// equality. The ranking of results matches IntersectsLineSegment.
    /// </summary>
    public RayIntersectionRelation IntersectsRay(CcRay ray, double tolerance, bool exitOnBoundaryOrUnknowRelation, out List<RayIntersectionRelation> relations, out List<double> rayParameters, out List<double> us, out List<double> vs, List<CcTriangle> skipTriangles)
    {
        rayParameters = [];
        us = [];
        vs = [];
        relations = [];

        ConstructBvhIfNeeded();

        if (Bvh is not null)
        {
            return Bvh.IntersectsRay(ray, tolerance, exitOnBoundaryOrUnknowRelation, out relations, out rayParameters, out us, out vs, skipTriangles);
        }

        foreach (CcTriangle triangle in Triangles)
        {
            if (skipTriangles is null || !skipTriangles.Contains(triangle))
            {
                RayIntersectionRelation relation = CcIntersection.TriangleRay(triangle, ray, false, tolerance, out double t, out double u, out double v);
                // Early exit returns at once, leaving the out lists holding only the triangles
                // tested so far.
                if (exitOnBoundaryOrUnknowRelation && (relation == RayIntersectionRelation.Boundary || relation == RayIntersectionRelation.Unknown))
                {
                    return relation;
                }

                relations.Add(relation);
                us.Add(u);
                vs.Add(v);
                rayParameters.Add(t);
            }
        }

        if (relations.Any(r => r == RayIntersectionRelation.Inside))
        {
            return RayIntersectionRelation.Inside;
        }
        if (relations.Any(r => r == RayIntersectionRelation.Boundary))
        {
            return RayIntersectionRelation.Boundary;
        }

        return RayIntersectionRelation.Outside;
    }

    public bool SelfIntersects(double tolerance, out CcHighlightMesh intersectionMesh)
    {
        // Passing null is allowed because selfIntersecting makes the second triangle list this
        // mesh's own, so the mesh argument is never read.
        return IntersectsMesh(null, true, tolerance, out intersectionMesh);
    }

    public bool IntersectsMesh(CcSurfaceMesh mesh, double tolerance, out CcHighlightMesh intersectionMesh)
    {
        return IntersectsMesh(mesh, false, tolerance, out intersectionMesh);
    }

    /// <summary>
    /// Builds a SAH-split tree only when the mesh has more than twice MaxTrianglesInBvhLeaf valid
    /// triangles. For example, a leaf size of 8 needs at least 17. The flag is cleared only after a
    /// build.
    /// </summary>
    internal void ConstructBvhIfNeeded()
    {
        if (Bvh is null || _needToUpdateBvh)
        {
            if (Triangles is not null && Triangles.Count > 2 * MaxTrianglesInBvhLeaf)
            {
                Bvh = new CcBvh(this, CcBvhSplitType.SAH, MaxTrianglesInBvhLeaf, MaxBvhDepth);
                _needToUpdateBvh = false;
            }
        }
    }

    /// <summary>
    /// Tests each triangle of the second list in parallel and collects intersection segments and
    /// polygons into concurrent bags, since the loop body runs on several threads. The bags then
    /// become a highlight mesh. Returns true when any result was found.
    /// </summary>
    private bool IntersectsMesh(CcSurfaceMesh mesh, bool selfIntersecting, double tolerance, out CcHighlightMesh intersectionMesh)
    {
        ConcurrentBag<CcPoint3d> concurrentPointsBag = new();
        ConcurrentBag<CcLineSegment> concurrentLinesBag = new();
        ConcurrentBag<CcPolygon> concurrentPolygonsBag = new();

        List<CcPoint3d> points = [];
        List<CcLineSegment> lines = [];
        List<CcPolygon> polygons = [];

        List<CcTriangle> triangles1 = Triangles;
        // In self-intersection mode both lists are the same cached list, so indices i and j refer
        // to this mesh's triangles.
        List<CcTriangle> triangles2 = selfIntersecting ? triangles1 : mesh.Triangles;

        intersectionMesh = null;

        int triangles1Count = triangles1.Count;
        int triangles2Count = triangles2.Count;

        ConstructBvhIfNeeded();

        _ = Parallel.For(0, triangles2Count, (int i) =>
        {
            CcTriangle triangle2 = triangles2[i];

            if (Bvh is not null)
            {
                // Uses this mesh's tree, querying it with each triangle from the second list.
                if (Bvh.Intersects(triangle2, selfIntersecting, tolerance, out CcPoint3d? pointResult, out CcLineSegment? lineResult, out CcPolygon polygonResult))
                {
                    if (lineResult.HasValue)
                    {
                        concurrentLinesBag.Add(lineResult.Value);
                    }

                    // Polygons with area at or below ZeroTolerance are dropped. Here a segment and
                    // a polygon can both be kept for one triangle. The return ends only this
                    // iteration.
                    if (polygonResult is not null && polygonResult.Area > ZeroTolerance)
                    {
                        concurrentPolygonsBag.Add(polygonResult);
                        return;
                    }

                }
            }
            else
            {
                // In self mode j starts at i + 1, so each unordered pair is tested once and no
                // triangle is tested against itself. With 4 triangles that gives 3 + 2 + 1 = 6
                // tests.
                for (int j = selfIntersecting ? i + 1 : 0; j < triangles1Count; j++)
                {
                    CcTriangle triangle1 = triangles1[j];
                    if (triangle1.IsValid)
                    {
                        // Skips pairs that share vertex indices. Neighbouring triangles meet along
                        // shared edges or corners, and those contacts would otherwise be reported.
                        if (selfIntersecting && triangle1.TouchesInMeshUsingIndices(triangle2))
                        {
                            continue;
                        }

                        bool res = CcIntersection.TriangleTriangle(triangle2, triangle1, tolerance, out CcPoint3d? pointResult, out CcLineSegment? lineResult, out CcPolygon polygonResult);
                        if (res)
                        {
                            // In this path a segment result takes precedence, and the polygon is
                            // considered only when no segment was returned.
                            if (lineResult.HasValue)
                            {
                                concurrentLinesBag.Add(lineResult.Value);
                            }
                            else if (polygonResult is not null)
                            {
                                if (polygonResult.Area > ZeroTolerance)
                                {
                                    concurrentPolygonsBag.Add(polygonResult);
                                }
                            }
                        }
                    }
                }
            }
        });

        // Bag order depends on thread timing, so the order of results can differ between runs.
        points = [.. concurrentPointsBag];
        lines = [.. concurrentLinesBag];
        polygons = [.. concurrentPolygonsBag];

        intersectionMesh = new CcHighlightMesh();
        if (points.Count > 0)
        {
            intersectionMesh.PointsVertices = new CcPointList(points);
        }

        if (lines.Count > 0)
        {
            // Each segment becomes a line-level curve mesh, and all are merged into one through
            // the CcCurveMesh constructor.
            CcCurveMesh mesh1 = new(lines.Select(l => l.CreateCurveMesh(CcCurveMeshLevel.Lines)));
            intersectionMesh.LinesVertices = mesh1.LinesVertices;
            intersectionMesh.LinesIndices = mesh1.LinesIndices;
        }

        if (polygons.Count > 0)
        {
            // Polygons are triangulated, null meshes are filtered out, and the rest are merged
            // through the IEnumerable constructor, which joins them one by one.
            CcSurfaceMesh mesh2 = new(polygons.Select(p => p.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles)).Where(m => m is not null));
            intersectionMesh.TriasVertices = mesh2.TriasVertices;
            intersectionMesh.TriasIndices = mesh2.TriasIndices;
            intersectionMesh.TriasNormals = mesh2.TriasNormals;
        }

        return points.Count > 0 || lines.Count > 0 || polygons.Count > 0;
    }

    /// <summary>
    /// Unlike Rotate, Scale and Transform, this also moves the NURBS cells and the complete
    /// polygonal cell. Normals are left unchanged, since a translation does not alter directions.
    /// </summary>
    public override void Translate(ref CcVector3d transVector)
    {
        if (TriasVertices is not null)
        {
            TriasVertices.Translate(ref transVector);
        }

        if (LinesContourVertices  is not null)
        {
            LinesContourVertices.Translate(ref transVector);
        }

        if (LinesSurfaceVertices  is not null)
        {
            LinesSurfaceVertices.Translate(ref transVector);
        }

        if (LinesSelectionVertices  is not null)
        {
            LinesSelectionVertices.Translate(ref transVector);
        }

        if (LinesControlVertices  is not null)
        {
            LinesControlVertices.Translate(ref transVector);
        }

        if (NurbsCells is not null)
        {
            for (int i = 0; i < NumNurbsCellsU; i++)
            {
                for (int j = 0; j < NumNurbsCellsV; j++)
                {
                    NurbsCells[i, j].Translate(ref transVector);
                }
            }
        }

        if (CompletePolygonalCell is not null)
        {
            CompletePolygonalCell.Translate(ref transVector);
        }

        // Vertices moved, so cached triangles and the BVH are stale.
        _triangles = null;
        _needToUpdateBvh = true;
    }

    /// <summary>
    /// Normals use a separate 3x3 matrix, while vertices use the 4x4 matrix.
    /// </summary>
    public override void Rotate(ref OpenTK.Matrix3 normalsRotMatrix, ref OpenTK.Matrix4 verticesRotMatrix)
    {
        if (TriasNormals is not null)
        {
            CcMeshHelper.RotateNormals(TriasNormals, ref normalsRotMatrix);
        }

        if (TriasVertices is not null)
        {
            CcMeshHelper.RotateVertices(TriasVertices, ref verticesRotMatrix);
        }

        if (LinesContourVertices is not null)
        {
            CcMeshHelper.RotateVertices(LinesContourVertices, ref verticesRotMatrix);
        }

        if (LinesSurfaceVertices is not null)
        {
            CcMeshHelper.RotateVertices(LinesSurfaceVertices, ref verticesRotMatrix);
        }

        if (LinesSelectionVertices is not null)
        {
            CcMeshHelper.RotateVertices(LinesSelectionVertices, ref verticesRotMatrix);
        }

        if (LinesControlVertices is not null)
        {
            CcMeshHelper.RotateVertices(LinesControlVertices, ref verticesRotMatrix);
        }

        _triangles = null;
        _needToUpdateBvh = true;
    }

    /// <summary>
    /// Normals are passed the same scale factor as the vertices, with no centre.
    /// </summary>
    public override void Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
    {
        if (TriasNormals is not null)
        {
            CcMeshHelper.ScaleNormals(TriasNormals, scaleFactor);
        }

        if (TriasVertices is not null)
        {
            CcMeshHelper.ScaleVertices(TriasVertices, scaleCenter, scaleFactor);
        }

        if (LinesContourVertices is not null)
        {
            CcMeshHelper.ScaleVertices(LinesContourVertices, scaleCenter, scaleFactor);
        }

        if (LinesSurfaceVertices is not null)
        {
            CcMeshHelper.ScaleVertices(LinesSurfaceVertices, scaleCenter, scaleFactor);
        }

        if (LinesSelectionVertices is not null)
        {
            CcMeshHelper.ScaleVertices(LinesSelectionVertices, scaleCenter, scaleFactor);
        }

        if (LinesControlVertices is not null)
        {
            CcMeshHelper.ScaleVertices(LinesControlVertices, scaleCenter, scaleFactor);
        }

        _triangles = null;
        _needToUpdateBvh = true;
    }

    /// <summary>
    /// Normals and vertices go through separate helper calls using the same matrix.
    /// </summary>
    public override void Transform(ref CcTMatrix tMatrix)
    {
        if (TriasNormals is not null)
        {
            CcMeshHelper.TransformNormals(TriasNormals, ref tMatrix);
        }

        if (TriasVertices is not null)
        {
            CcMeshHelper.TransformVertices(TriasVertices, ref tMatrix);
        }

        if (LinesContourVertices is not null)
        {
            CcMeshHelper.TransformVertices(LinesContourVertices, ref tMatrix);
        }

        if (LinesSurfaceVertices is not null)
        {
            CcMeshHelper.TransformVertices(LinesSurfaceVertices, ref tMatrix);
        }

        if (LinesSelectionVertices is not null)
        {
            CcMeshHelper.TransformVertices(LinesSelectionVertices, ref tMatrix);
        }

        if (LinesControlVertices is not null)
        {
            CcMeshHelper.TransformVertices(LinesControlVertices, ref tMatrix);
        }

        _triangles = null;
        _needToUpdateBvh = true;
    }

    public void SetupNurbsCells(CcNurbsSurface ns)
    {
        SmoothingQuality smoothingQuality = CcSettings.SmoothingQuality;
        // Cell count per direction is ControlPoints(quality) times the control point count, capped
        // at 30. For example, a factor of 3 with 12 control points gives 36, capped to 30, and
        // with 4 control points gives 12.
        int numU = Math.Min(ControlPoints(smoothingQuality) * ns.ControlPointsCountU, MaxNurbsCellCountInOneDirection);
        int numV = Math.Min(ControlPoints(smoothingQuality) * ns.ControlPointsCountV, MaxNurbsCellCountInOneDirection);

        int meshVerticesColCount = numU + 1;
        int meshVerticesRowCount = numV + 1;

        CcPoint3d[] meshVertices = new CcPoint3d[meshVerticesColCount * meshVerticesRowCount];

        // Parameter steps are equal-width divisions of each domain.
        double stepU = ns.DomainU.Length / numU;
        double stepV = ns.DomainV.Length / numV;

        CcNurbsMeshCell[,] cells = new CcNurbsMeshCell[numU, numV];

        for (int i = 0; i <= numU; i++)
        {
            double u;
            // The last sample uses T1 exactly, so rounding from repeated step additions cannot
            // leave the far edge slightly inside the domain.
            if (i == numU)
            {
                u = ns.DomainU.T1;
            }
            else
            {
                u = ns.DomainU.T0 + i * stepU;
            }

            for (int j = 0; j <= numV; j++)
            {
                double v;
                if (j == numV)
                {
                    v = ns.DomainV.T1;
                }
                else
                {
                    v = ns.DomainV.T0 + j * stepV;
                }

                // Points are stored with j as the inner index. With numV = 12, i = 2 and j = 5
                // give 2 * 13 + 5 = 31.
                int baseIndex = i * meshVerticesRowCount + j;

                meshVertices[baseIndex] = ns.PointAt(u, v);

                // A cell is created once its far corner (i, j) has been sampled. The other
                // corners, (i-1, j-1), (i-1, j) and (i, j-1), were filled earlier in this row or
                // in the previous one. Its parameter range runs from u - stepU to u and from v -
                // stepV to v.
                if (j > 0 && i > 0)
                {
                    int i0 = (i - 1) * meshVerticesRowCount + (j - 1);
                    int i1 = (i - 1) * meshVerticesRowCount + j;
                    int i2 = baseIndex;
                    int i3 = i * meshVerticesRowCount + j - 1;

                    cells[i - 1, j - 1] = new CcNurbsMeshCell(u - stepU, v - stepV, u, v, meshVertices[i0], meshVertices[i1], meshVertices[i2], meshVertices[i3]);
                }
            }
        }

        NurbsCells = cells;
        NumNurbsCellsU = numU;
        NumNurbsCellsV = numV;

        // The complete cell is the unit square in normalized parameter space, listed
        // counterclockwise.
        List<CcPoint3d> pointsCounterClockwise = [];
        pointsCounterClockwise.Add(new(0, 0, 0));
        pointsCounterClockwise.Add(new(1, 0, 0));
        pointsCounterClockwise.Add(new(1, 1, 0));
        pointsCounterClockwise.Add(new(0, 1, 0));

        CompleteNurbsCell = new(new CcPolygon(pointsCounterClockwise, false));
    }

    /// <summary>
    /// Shares references instead of copying. Later changes to cells through either mesh, such as
    /// Translate, affect both. CompletePolygonalCell is not taken over.
    /// </summary>
    public void SetCompleteNurbsCellFrom(CcSurfaceMesh mesh)
    {
        CompleteNurbsCell = mesh.CompleteNurbsCell;
        NumNurbsCellsU = mesh.NumNurbsCellsU;
        NumNurbsCellsV = mesh.NumNurbsCellsV;
        NurbsCells = mesh.NurbsCells;
    }
}
