/*
 * Builds surfaces bounded by straight line edges and derives their plane, area and centroid. The
 * public Create overloads check their vertices, segments or polygon, turn them into line curves
 * and end in Create(IEnumerable<CcLineCurve>), which stores OuterCurves and calls CreateGeometry.
 * CreateBrep sorts those curves into a closed outer boundary, and UpdateBrep derives Polygon and
 * the brep's area, centroid, normal and plane from that boundary. Polygon then backs the quad
 * checks, PlaneRelation and Cut. Cut splits the outline at a plane into a lower and an upper point
 * loop and builds a new surface from each.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CALMENO.GeometryLibrary
{
  [DebuggerDisplay(@"Polygonal surface Id = {Id}, Edges = {SurfaceBrep.OuterBoundary.Edges.Count}, Vertices = {SurfaceBrep.OuterBoundary.Vertices.Count}")]
  public class CcPolygonalSurface : CcSurface
  {
    #region private constructor

    /// <summary>
    /// Takes a fresh face id from CcGlobals.NewFaceId; the factory methods that use it set
    /// OuterCurves themselves afterwards.
    /// </summary>
    protected CcPolygonalSurface()
      : base(CcGlobals.NewFaceId())
    {
    }

    public CcPolygonalSurface(IEnumerable<CcLineCurve> outerCurves, int id, params CcGeometryBase[] parentSolidIds)
      : this(outerCurves, id, parentSolidIds?.ToList())
    {
    }

    /// <summary>
    /// A null outerCurves leaves OuterCurves unset, so GetIsValid reports false, yet CreateGeometry
    /// still runs.
    /// </summary>
    public CcPolygonalSurface(IEnumerable<CcLineCurve> outerCurves, int id, IEnumerable<CcGeometryBase> parentSolidIds = null)
      : base(id, parentSolidIds)
    {
      if (outerCurves != null)
      {
        OuterCurves = outerCurves.ToList();
      }

      CreateGeometry();
    }

    /// <summary>
    /// Runs after the base copy constructor, so OuterCurves is read from the SurfaceBrep that the
    /// base has set up, keeping only edges that are line curves; the polygon is copied from other.
    /// </summary>
    protected CcPolygonalSurface(CcPolygonalSurface other, bool copyHoles)
      : base(other, copyHoles)
    {
      OuterCurves = SurfaceBrep.OuterBoundary.Edges.OfType<CcLineCurve>().ToList();
      Polygon = new CcPolygon(other.Polygon);
    }

    #endregion private constructor

    /// <summary>
    /// Each step depends on the one before: brep check, linking, UpdateBrep for the derived polygon
    /// data, then mesh and BO data. The first step that fails returns null, and
    /// FinishCreatingGeometryFromBrep runs only after all of them succeed.
    /// </summary>
    internal static CcPolygonalSurface Create(CcSurfaceBrep brep)
    {
      if (!ValidateBrep(brep, CcSurfaceType.Polygonal, nameof(Create)))
      {
        return null;
      }

      CcPolygonalSurface polygonalSurface = new CcPolygonalSurface();

      polygonalSurface.OuterCurves = brep.OuterBoundary.Edges.OfType<CcLineCurve>().ToList();
      CcGeometryBase.LinkGeometryWithBrep(polygonalSurface, brep);

      if (!polygonalSurface.UpdateBrep(brep))
      {
        return null;
      }

      if (!CreateMeshAndBOData(polygonalSurface, CcSurfaceType.Polygonal, nameof(Create)))
      {
        return null;
      }

      CcGeometryBase.FinishCreatingGeometryFromBrep(polygonalSurface, brep);

      return polygonalSurface;
    }

    public static CcPolygonalSurface Create(CcPolygon polygon)
    {
      if (polygon == null || !polygon.IsValid)
      {
        return null;
      }

      return Create(polygon.GetSegmentCurves(true));
    }

    public static CcPolygonalSurface Create(params CcPoint3d[] vertices)
    {
      return Create(vertices?.ToList());
    }

    /// <summary>
    /// Needs at least three points, each valid, that form a valid polygon; otherwise the result is
    /// null.
    /// </summary>
    public static CcPolygonalSurface Create(IEnumerable<CcPoint3d> vertices)
    {
      if (vertices == null || vertices.Count() < 3)
      {
        return null;
      }
      foreach (CcPoint3d point3d in vertices)
      {
        if (!point3d.IsValid)
        {
          return null;
        }
      }

      CcPolygon polygon = new CcPolygon(vertices, false);
      if (!polygon.IsValid)
      {
        return null;
      }

      return Create(polygon.GetSegmentCurves(true));
    }

    public static CcPolygonalSurface Create(params CcPoint[] vertices)
    {
      return Create(vertices?.ToList());
    }

    /// <summary>
    /// Needs at least three non-null, valid points whose locations form a valid polygon. The same
    /// CcPoint objects become the curve ends, so neighbouring edges share one vertex instance.
    /// </summary>
    public static CcPolygonalSurface Create(IEnumerable<CcPoint> vertices)
    {
      if (vertices == null || vertices.Count() < 3)
      {
        return null;
      }
      foreach (CcPoint point in vertices)
      {
        if (point == null || !point.IsValid)
        {
          return null;
        }
      }

      // Make sure the vertices are a polygon !

      if (!new CcPolygon(vertices.Select(v => v.Location), false).IsValid)
      {
        return null;
      }

      List<CcPoint> pts = vertices.ToList();
      // Closes an open list so the last edge returns to the first point, e.g. A, B, C, D becomes
      // A, B, C, D, A and yields the edges AB, BC, CD and DA.
      if (pts[0] != pts.Last())
      {
        // this closes the polycurve
        pts.Add(pts[0]);
      }

      List<CcLineCurve> outerCurves = new List<CcLineCurve>();
      for (int i = 0; i < pts.Count - 1; i++)
      {
        outerCurves.Add(new CcLineCurve(pts[i], pts[i + 1]));
      }

      return Create(outerCurves);
    }

    /// <summary>
    /// Every segment is checked before any is converted, so one invalid segment returns null
    /// without creating any curves.
    /// </summary>
    internal static CcPolygonalSurface Create(IEnumerable<CcLineSegment> outerCurves)
    {
      if (outerCurves == null || outerCurves.Count() < 3)
      {
        return null;
      }
      foreach (CcLineSegment seg in outerCurves)
      {
        if (!seg.IsValid)
        {
          return null;
        }
      }

      List<CcLineCurve> curves = new List<CcLineCurve>(outerCurves.Count());
      foreach (CcLineSegment seg in outerCurves)
      {
        curves.Add(CcLineCurve.Create(seg));
      }

      return Create(curves);
    }

    /// <summary>
    /// Unlike the other overloads, this one returns the surface even when it is invalid after
    /// CreateGeometry; Polygon is rebuilt from the sorted boundary vertices only when it is valid.
    /// </summary>
    public static CcPolygonalSurface Create(IEnumerable<CcLineCurve> outerCurves)
    {
      if (outerCurves == null || outerCurves.Count() < 3)
      {
        return null;
      }
      foreach (CcLineCurve curve in outerCurves)
      {
        if (curve == null || !curve.IsValid)
        {
          return null;
        }
      }

      CcPolygonalSurface outputPolygonalSurface = new CcPolygonalSurface();

      outputPolygonalSurface.OuterCurves = outerCurves.ToList();
      outputPolygonalSurface.CreateGeometry();

      if (outputPolygonalSurface.IsValid)
      {
        outputPolygonalSurface.Polygon = new CcPolygon(outputPolygonalSurface.SurfaceBrep.OuterBoundary.Vertices, true);
      }

      return outputPolygonalSurface;
    }

    #region CALMENO data

    /// <summary>
    /// Boundary line curves in the order the caller gave them; CreateBrep sorts them into the brep,
    /// and GetIsValid needs at least three of them.
    /// </summary>
    public List<CcLineCurve> OuterCurves { get; internal set; }

    /// <summary>
    /// Set by UpdateBrep and by the valid branch of Create; IsQuad, IsPlanarQuad, PlaneRelation and
    /// ValidateVectorV1 rely on it.
    /// </summary>
    public CcPolygon Polygon { get; protected set; }

    #endregion CALMENO data

    #region CALMENO overrides

    public override CcSurfaceType SurfaceType => CcSurfaceType.Polygonal;

    public override T3dFaceType T3dFaceType => T3dFaceType.Patch;

    /// <summary>
    /// Both quad checks use the same test, so only a convex four-sided polygon counts as a quad.
    /// </summary>
    public override bool IsQuad => Polygon.IsConvexQuadrangle;

    public override bool IsPlanarQuad => Polygon.IsConvexQuadrangle;

    #endregion CALMENO overrides

    #region CALMENO virtual methods

    /// <summary>
    /// Any null output from SortCurves returns null before the boundary is filled. Edges,
    /// orientations and vertices are added together so their indices stay aligned, and UpdateBrep
    /// then computes the derived values.
    /// </summary>
    internal override CcBrep CreateBrep()
    {
      CcSurfaceBrep brep = new CcSurfaceBrep(this);

      // Sort edges:
      List<CcSimpleCurve> sortedEdges = CcCurvesHelper.SortCurves(OuterCurves, out List<bool> edgesOrientations, out List<CcPoint> sortedVertices);
      if (sortedEdges == null || edgesOrientations == null || sortedVertices == null)
      {
        return null;
      }
      brep.OuterBoundary.Edges.AddRange(sortedEdges);
      brep.OuterBoundary.EdgesOrientations = edgesOrientations;
      brep.OuterBoundary.Vertices.AddRange(sortedVertices);

      if (!UpdateBrep(brep))
      {
        return null;
      }

      return brep;
    }

    /// <summary>
    /// Traces the outline from the edges in their orientation, culls repeated points and builds a
    /// polygon. An invalid polygon returns false before anything is assigned, so the previous
    /// Polygon and brep values stay in place.
    /// </summary>
    public override bool UpdateBrep(CcBrep brep)
    {
      CcSurfaceBrep sBrep = brep as CcSurfaceBrep;

      List<CcPoint3d> boundaryVertices = CcPoint3d.CullDuplicates(CcSurfaceAnalyzer.CreateOutlinePolyline(sBrep.OuterBoundary.Edges, sBrep.OuterBoundary.EdgesOrientations)).ToList();
      CcPolygon polygon = new CcPolygon(boundaryVertices, true);
      if (!polygon.IsValid)
      {
        return false;
      }
      Polygon = polygon;

      sBrep.BoundingBox = polygon.BoundingBox;
      CcPlane polyPlane = polygon.Plane;
      CcPolygonProperties polyProperties = new CcPolygonProperties(polygon);
      sBrep.Area = polygon.Area;
      // Uses the internal centroid when one is set and falls back to the plain centroid when it is
      // Unset.
      sBrep.Centroid = polyProperties.InternalCentroid != CcPoint3d.Unset ? polyProperties.InternalCentroid : polyProperties.Centroid;
      sBrep.NormalAtCentroid = polyPlane.Normal;
      sBrep.Plane = polyPlane;
      sBrep.SurfaceBrepType = CcSurfaceBrepType.Polygon;

      return true;
    }

    public override CcSurface DuplicateSurface(bool copyHoles)
    {
      if (!IsValid)
      {
        return null;
      }

      return new CcPolygonalSurface(this, copyHoles);
    }

    /// <summary>
    /// Classifies every vertex by the sign of its exact distance to the plane. For example,
    /// distances 0, 2 and 3 set contained and above, which matches no case and gives Unknown, while
    /// -1 and 2 give Intersected.
    /// </summary>
    public override CcGeometryToPlaneRelation PlaneRelation(CcPlane plane)
    {
      bool contained = false;
      bool above = false;
      bool below = false;
      foreach (CcPoint3d vertex in Polygon)
      {
        double d = plane.DistanceTo(vertex);
        if (d == 0)
        {
          contained = true;
        }
        else if (d > 0)
        {
          above = true;
        }
        else
        {
          below = true;
        }
      }

      if (contained && !above && !below)
      {
        return CcGeometryToPlaneRelation.Contained;
      }
      if (!contained && above && !below)
      {
        return CcGeometryToPlaneRelation.Above;
      }
      if (!contained && !above && below)
      {
        return CcGeometryToPlaneRelation.Below;
      }
      if (above && below)
      {
        return CcGeometryToPlaneRelation.Intersected;
      }

      return CcGeometryToPlaneRelation.Unknown;
    }

    /// <summary>
    /// Splits each outer edge the plane crosses into a lower and an upper piece and records the
    /// crossing point. Uncut edges are sorted by the side of their start point, and one whose start
    /// lies exactly on the plane joins neither list. Each side is then rebuilt as a point loop and
    /// turned into a new surface, and true means both sides produced one.
    /// </summary>
    public override bool Cut(CcPlane cuttingPlane, out IEnumerable<CcSurface> lowerSurfaces, out IEnumerable<CcSurface> upperSurfaces)
    {
      lowerSurfaces = null;
      upperSurfaces = null;

      if (!cuttingPlane.IsValid)
      {
        return false;
      }

      // Holes are not handled here, so a surface with holes cannot be cut.
      if (HasHoleSurfaces)
      {
        // no-can-do will need tessellation !
        return false;
      }

      HashSet<CcSimpleCurve> simpleCurves = SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary);
      HashSet<CcPoint3d> intersectionPoints = new HashSet<CcPoint3d>();
      HashSet<CcPoint3d> lowerPoints = new HashSet<CcPoint3d>();
      HashSet<CcPoint3d> upperPoints = new HashSet<CcPoint3d>();
      List<CcLineCurve> lowerCurves = new List<CcLineCurve>();
      List<CcLineCurve> upperCurves = new List<CcLineCurve>();
      List<CcLineCurve> lowerIntactCurves = new List<CcLineCurve>();
      List<CcLineCurve> upperIntactCurves = new List<CcLineCurve>();

      foreach (CcSimpleCurve simpleCurve in simpleCurves)
      {
        CcLineCurve outerCurve = simpleCurve as CcLineCurve;
        if (outerCurve == null)
        {
          // A single edge that is not a straight line makes the whole cut fail.
          return false;
        }

        if (outerCurve.Cut(cuttingPlane, out CcLineCurve lowerCurve, out CcLineCurve upperCurve, out CcPoint3d intersectionPoint))
        {
          lowerCurves.Add(lowerCurve);
          upperCurves.Add(upperCurve);
          intersectionPoints.Add(intersectionPoint);
        }
        else
        {
          double d = cuttingPlane.DistanceTo(outerCurve.VertexAtStart.Location);
          if (d < 0)
          {
            lowerIntactCurves.Add(outerCurve);
          }
          else if (d > 0)
          {
            upperIntactCurves.Add(outerCurve);
          }
        }
      }

      // The first and last entries of the crossing-point set are the two ends of the cut line on
      // both sides.
      CcPoint3d startPoint = intersectionPoints.First();
      CcPoint3d endPoint = intersectionPoints.Last();

      // Create lower part of surface (if any)

      lowerPoints.Add(startPoint);
      // Adds the far end of the split piece that touches startPoint, so the loop continues away
      // from the cut line.
      for (int i = 0; i < lowerCurves.Count; i++)
      {
        if (lowerCurves[i].PointAtStart == startPoint)
        {
          lowerPoints.Add(lowerCurves[i].PointAtEnd);
          break;
        }
        else if (lowerCurves[i].PointAtEnd == startPoint)
        {
          lowerPoints.Add(lowerCurves[i].PointAtStart);
          break;
        }
      }

      CcPoint3d p = lowerPoints.Last();
      // Chains intact edges by shared endpoints. After each match the edge is removed and j is set
      // to -1, so the scan restarts at 0. For example, with [CD, BC] and p = B, BC matches first,
      // then CD matches on the restart.
      for (int j = 0; j < lowerIntactCurves.Count; j++)
      {
        if (lowerIntactCurves[j].PointAtStart == p)
        {
          p = lowerIntactCurves[j].PointAtEnd;
          lowerPoints.Add(p);
          lowerIntactCurves.RemoveAt(j);
          j = -1;
        }
        else if (lowerIntactCurves[j].PointAtEnd == p)
        {
          p = lowerIntactCurves[j].PointAtStart;
          lowerPoints.Add(p);
          lowerIntactCurves.RemoveAt(j);
          j = -1;
        }
      }

      // Closes the chain with the split piece that touches endPoint before endPoint itself is
      // added.
      for (int i = 0; i < lowerCurves.Count; i++)
      {
        if (lowerCurves[i].PointAtStart == endPoint)
        {
          lowerPoints.Add(lowerCurves[i].PointAtEnd);
          break;
        }
        else if (lowerCurves[i].PointAtEnd == endPoint)
        {
          lowerPoints.Add(lowerCurves[i].PointAtStart);
          break;
        }
      }

      lowerPoints.Add(endPoint);

      // The points are held in a HashSet, so a point reached twice is kept only once in the
      // polygon.
      CcPolygonalSurface polySurface = Create(new CcPolygon(lowerPoints, false));
      lowerSurfaces = polySurface != null ? new List<CcSurface> { polySurface } : null;

      // Create upper part of surface (if any)

      upperPoints.Add(startPoint);
      for (int i = 0; i < upperCurves.Count; i++)
      {
        if (upperCurves[i].PointAtStart == startPoint)
        {
          upperPoints.Add(upperCurves[i].PointAtEnd);
          break;
        }
        else if (upperCurves[i].PointAtEnd == startPoint)
        {
          upperPoints.Add(upperCurves[i].PointAtStart);
          break;
        }
      }

      p = upperPoints.Last();
      for (int j = 0; j < upperIntactCurves.Count; j++)
      {
        if (upperIntactCurves[j].PointAtStart == p)
        {
          p = upperIntactCurves[j].PointAtEnd;
          upperPoints.Add(p);
          upperIntactCurves.RemoveAt(j);
          j = -1;
        }
        else if (upperIntactCurves[j].PointAtEnd == p)
        {
          p = upperIntactCurves[j].PointAtStart;
          upperPoints.Add(p);
          upperIntactCurves.RemoveAt(j);
          j = -1;
        }
      }

      for (int i = 0; i < upperCurves.Count; i++)
      {
        if (upperCurves[i].PointAtStart == endPoint)
        {
          upperPoints.Add(upperCurves[i].PointAtEnd);
          break;
        }
        else if (upperCurves[i].PointAtEnd == endPoint)
        {
          upperPoints.Add(upperCurves[i].PointAtStart);
          break;
        }
      }

      upperPoints.Add(endPoint);

      polySurface = Create(new CcPolygon(upperPoints, false));
      upperSurfaces = polySurface != null ? new List<CcSurface> { polySurface } : null;

      return lowerSurfaces != null && upperSurfaces != null;
    }

    protected override bool GetIsValid()
    {
      return OuterCurves != null && OuterCurves.Count > 2;
    }

    protected override void ValidateObject()
    {
    }

    #endregion CALMENO virtual methods

    #region standard overrides

    /// <summary>
    /// Lists edge ids from the brep when it exists and falls back to OuterCurves, e.g. "Polygonal
    /// surface ID=7 (edges=1, 2, 3)".
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();

      if (SurfaceBrep != null && SurfaceBrep.OuterBoundary != null)
      {
        for (int i = 0; i < SurfaceBrep.OuterBoundary.Edges.Count; i++)
        {
          sb.Append(SurfaceBrep.OuterBoundary.Edges[i].Id);
          // Compares against the last edge object, so only that edge is printed without a
          // following separator.
          if (SurfaceBrep.OuterBoundary.Edges[i] != SurfaceBrep.OuterBoundary.Edges[SurfaceBrep.OuterBoundary.Edges.Count - 1])
          {
            sb.Append(", ");
          }
        }
      }
      else if (OuterCurves != null)
      {
        for (int i = 0; i < OuterCurves.Count; i++)
        {
          sb.Append(OuterCurves[i].Id);
          if (OuterCurves[i] != OuterCurves[OuterCurves.Count - 1])
          {
            sb.Append(", ");
          }
        }
      }

      return string.Format(CultureInfo.InvariantCulture, @"Polygonal surface ID={0} (edges={1})", Id, sb.ToString());
    }

    #endregion standard overrides

    internal override void CreateLCSs(CcShell2dProperties shellProperties)
    {
      base.CreateLCSs(shellProperties);
    }

    /// <summary>
    /// Only a surface with a valid plane takes the planar check; any other surface marks the shell
    /// properties invalid.
    /// </summary>
    internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
    {
      if (Plane.IsValid)
      {
        ValidateVectorV1Planar(shellProperties);
        return;
      }
      shellProperties.IsValid = false;
    }
  }
}
