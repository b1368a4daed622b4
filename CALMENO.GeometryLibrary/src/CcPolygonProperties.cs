using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CALMENO.GeometryLibrary
{
  /// <summary>
  /// Computes centroid, internal centroid and convex decomposition once at construction; an invalid
  /// polygon leaves every property at its default (Unset centroids, null ConvexParts).
  /// </summary>
  public sealed class CcPolygonProperties : CcPolylineProperties
  {
    #region constructors

    /// <summary>
    /// Construct polygon properties. Can be used also on polyline instances.
    /// <para>Used when <see cref="CcSettings.AutoCreatePolylineProperties"/> is <see langword="true"/>.</para>
    /// </summary>
    /// <param name="polygon"></param>
    public CcPolygonProperties(CcPolygon polygon)
      : base(polygon)
    {
      // Both _polygon and the cached segments are set only here, so every method that reads them
      // assumes the polygon was valid.
      if (polygon.IsValid)
      {
        _polygon = polygon;
        CalculateProperties();
      }
    }

    #endregion constructors

    #region properties

    /// <summary>
    /// A polygon may be split to a set of convex parts that don't overlap. In that case the largest of these parts is used to calculate the internal centroid.
    /// <para>Whether the internal centroid is present in ToString calls is controlled by the flag <see cref="PropertyToString.InternalCentroid"/>.</para>
    /// </summary>
    public CcPoint3d InternalCentroid { get; private set; } = CcPoint3d.Unset;

    /// <summary>Polygon centroid. This may lie outside the polygon.
    /// <para>Whether the centroid is present in ToString calls is controlled by the flag <see cref="PropertyToString.Centroid"/>.</para></summary>
    public CcPoint3d Centroid { get; private set; } = CcPoint3d.Unset;

    /// <summary>Provides access to list of index lists that is generated if the polygon may be split to convex parts that don't overlap.</summary>
    public List<List<int>> ConvexParts { get; private set; }

    /// <summary>
    /// Where does the index of the largest convex part lie in the list of <see cref="ConvexParts"/>. If <see cref="ConvexParts"/> is <see langword="null"/>,
    /// this is 0.
    /// </summary>
    public int LargestConvexPartIndex { get { return _largestConvexPartIndex; } }

    /// <summary>True if all the internal angles of the polygon are the same. False otherwise.
    /// <para>Whether the setting is present in ToString calls is controlled by the flag <see cref="PropertyToString.Angles"/>.</para></summary>
    public bool IsEquiangular { get; private set; }

    /// <summary>True if all the sides are the same length. False otherwise.
    /// <para>Whether the setting is present in ToString calls is controlled by the flag <see cref="PropertyToString.LengthsAndPerimeter"/>.</para></summary>
    public bool IsEquilateral { get; private set; }

    /// <summary>True if the polygon has only right angles. False otherwise.</summary>
    public bool IsRectilinear { get; private set; }

    /// <summary>True if this is a regular polygon: it is both equiangular and equilateral.</summary>
    public bool IsRegular { get { return IsEquiangular && IsEquilateral; } }

    #endregion properties

    #region methods

    private int _segmentCount;
    private CcLineSegment[] _segments;
    private int _largestConvexPartIndex;
    private CcPolygon _polygon;

    private void CalculateProperties()
    {
      // Segments are cached because GetRelation may call CountIntersections several times per
      // query.
      _segmentCount = _polyline.SegmentCount;
      _segments = _polyline.GetSegments();
      Centroid = _polyline.Center;

      // A convex polygon's centroid is already inside it, so the internal centroid can reuse it
      // and no split is needed.
      if (_polygon.IsConvex)
      {
        InternalCentroid = _polyline.Center;
      }

      // ConvexParts stays null for convex polygons and when no valid split of at least two parts
      // is found; InternalCentroid then stays Unset for non-convex input.
      ConvexParts = SplitToConvexParts();
      if (ConvexParts != null && InternalCentroid == CcPoint3d.Unset)
      {
        InternalCentroid = GetLargestPartCentroid(out _largestConvexPartIndex);
      }
    }

    /// <summary>
    /// Vector (shoelace) area: summing cross products of consecutive vertices halved gives the area
    /// vector, projected on the normal. The polyline is closed, so Count - 1 distinct vertices are
    /// used and index 0 pairs with Count - 2. Example: unit square gives area vector (0,0,1), so
    /// area 1 for normal +Z; the sign follows vertex orientation.
    /// </summary>
    private double GetArea(CcVector3d normal)
    {
      CcVector3d areaVec = CcVector3d.Zero;
      for (int i = 0; i < _polyline.Count - 1; i++)
      {
        int iPrev = i == 0 ? _polyline.Count - 2 : i - 1;
        areaVec += CcVector3d.CrossProduct((CcVector3d)_polyline[iPrev], (CcVector3d)_polyline[i]) / 2;
      }
      return CcVector3d.DotProduct(normal, areaVec);
    }

    /// <summary>
    /// Same shoelace sum over another closed polyline, returned as an absolute value so that part
    /// orientation does not affect the largest-part comparison.
    /// </summary>
    private double GetArea(CcPolyline polygon, CcVector3d normal)
    {
      CcVector3d areaVec = CcVector3d.Zero;
      for (int i = 0; i < polygon.Count - 1; i++)
      {
        int iPrev = i == 0 ? polygon.Count - 2 : i - 1;
        areaVec += CcVector3d.CrossProduct((CcVector3d)polygon[iPrev], (CcVector3d)polygon[i]) / 2;
      }
      return Math.Abs(CcVector3d.DotProduct(normal, areaVec));
    }

    /// <summary>
    /// Classifies a point against the polygon: out of plane, outside by bounding box, on an edge or
    /// vertex by closest point, otherwise by an odd/even ray crossing count.
    /// </summary>
    public PointRelation GetRelation(CcPoint3d testPoint, double tolerance)
    {
      if (!IsPolygon)
        return PointRelation.Unknown;
      // A zero or negative tolerance falls back to the global zero tolerance.
      if (tolerance <= 0)
        tolerance = CcSettings.ZeroTolerance;
      double dd1 = _polygon.Plane.DistanceTo(testPoint);
      if (Math.Abs(dd1) > tolerance)
        return PointRelation.OutOfPlane;

      CcBoundingBox b = _polyline.BoundingBox;
      if (!b.Contains(testPoint, false, tolerance))
      {
        // When the box test fails, a degenerate box (flat in one direction) is checked again by
        // true distance with a tenth of the tolerance; otherwise ttt exceeds tttPlane and the
        // point is reported outside.
        double tttPlane = tolerance / 10;
        double ttt = 2 * tttPlane;
        if (b.IsDegenerate(tttPlane) == 1)
        {
          ttt = b.ClosestPoint(testPoint).DistanceTo(testPoint);
        }
        if (ttt > tttPlane)
          return PointRelation.Outside;
      }
      CcPoint3d cp0 = ((CcPolygon)_polyline).ClosestPointToBoundary(testPoint);
      double distToCP0_2 = cp0.DistanceToSquared(testPoint);
      double v = _polyline.ClosestParameter(testPoint);
      // The closest parameter's fractional part tells whether the nearest boundary point lies
      // inside a segment or close to a vertex (fraction near 0 or 1).
      int vi = (int)v;
      double vd = v - vi;
      if (vd > tolerance && vd < 1 - tolerance)
      {
        // The squared distance is compared with the tolerance itself, not its square, so with
        // tolerance 0.01 points up to 0.1 away count as on the boundary.
        if (distToCP0_2 <= tolerance)
        {
          return PointRelation.OnEdge;
        }
      }
      else
      {
        if (distToCP0_2 <= tolerance)
        {
          return PointRelation.OnVertex;
        }
      }
      // A ray as long as the bounding-box diagonal, starting inside the box, always reaches past
      // the polygon.
      double radiusOfBBox = _polyline.BoundingBox.Diagonal.Length;
      CcPoint3d p2 = testPoint + _polygon.Plane.XAxis * radiusOfBBox;
      CcLineSegment testLine = new CcLineSegment(testPoint, p2);

      Random rnd = null;
      int cnt = -1;
      do
      {
        // A result of -1 means the ray passed through a vertex, which would make the parity count
        // unreliable, so the ray end is rotated by a random angle of 15 to 44 degrees about the
        // normal and the count repeated until no vertex is hit.
        cnt = CountIntersections(testLine);
        if (cnt == -1)
        {
          if (rnd == null)
          {
            rnd = new Random();
          }

          double angle = rnd.Next(15, 45) * (Math.PI / 180);
          // The rotation is applied to the ray direction, so the end point turns about the line
          // through the test point along the normal.
          CcVector3d newTest = _polygon.Plane.XAxis * radiusOfBBox;
          newTest.Rotate(angle, _polygon.Normal);
          testLine.EndPoint = testPoint + newTest;
        }
      }
      while (cnt < 0);
      // An odd number of boundary crossings means the start of the ray is inside.
      if (cnt % 2 == 1)
        return PointRelation.Inside;
      return PointRelation.Outside;
    }

    /// <summary>
    /// Counts the polygon segments the test ray crosses strictly between its ends; returns -1 at
    /// once if the ray meets a segment within ZeroTolerance of that segment's end, that is, at a
    /// vertex.
    /// </summary>
    private int CountIntersections(CcLineSegment testLine)
    {
      int cnt = 0;
      for (int j = 0; j < _segmentCount; j++)
      {
        if (CcIntersection.LineLine(testLine, _segments[j], out double a, out double b, CcSettings.CoordinateTolerance, false))
        {
          if (a > 0 && a < 1)
          {
            if (Math.Abs(b) <= CcSettings.ZeroTolerance || Math.Abs(b - 1) <= CcSettings.ZeroTolerance)
            {
              return -1;
            }
            if (b > CcSettings.ZeroTolerance && b < 1 - CcSettings.ZeroTolerance)
            {
              cnt++;
            }
          }
        }
      }
      return cnt;
    }

    #region convex

    /// <summary>
    /// Returns null for convex polygons and whenever fewer than two valid parts are produced.
    /// </summary>
    private List<List<int>> SplitToConvexParts()
    {
      if (_polygon.IsConvex)
        return null;

      List<List<int>> convParts = null;
      List<int> reflex = new List<int>();
      for (int i = 0; i < _polygon.Angles.Count(); i++)
      {
        if (_polygon.Angles[i] > Math.PI)
        {
          reflex.Add(i);
        }
      }
      // A quadrilateral (five points, closed) with one reflex vertex is split by a diagonal
      // through that vertex: even indices use diagonal 0-2, odd indices use 1-3. Each part is a
      // closed index list whose first index is repeated at the end.
      if (reflex.Count == 1 && _polyline.Count == 5)
      {
        convParts = new List<List<int>>(2);
        if (reflex[0] % 2 == 0)
        {
          convParts.Add(new List<int>() { 0, 1, 2, 0 });
          convParts.Add(new List<int>() { 0, 2, 3, 0 });
        }
        else
        {
          convParts.Add(new List<int>() { 0, 1, 3, 0 });
          convParts.Add(new List<int>() { 1, 2, 3, 1 });
        }
      }
      if (convParts == null)
      {
        convParts = SplitToConvexParts(false);
      }
      if (convParts == null || convParts.Count < 2)
        return null;
      return convParts;
    }

    /// <summary>
    /// The bool parameter only separates this overload from the parameterless one; its value is not
    /// used.
    /// </summary>
    private List<List<int>> SplitToConvexParts(bool dummy)
    {
      CcTriangulator triangulator = new CcTriangulator(_polygon);
      List<List<int>> convParts = triangulator.GetConvexParts();
      if (PartsAreValid(convParts))
      {
        return convParts;
      }
      return null;
    }

    /// <summary>
    /// Accepts the parts only if their combined indices run from 0 to Count - 2. Only the lowest
    /// and highest indices are checked, not that every index between them appears.
    /// </summary>
    private bool PartsAreValid(List<List<int>> parts)
    {
      if (parts.Count == 0)
        return false;
      List<int> cntInd = new List<int>();
      // add all indexes and find out first and last vertices order
      foreach (List<int> part in parts)
      {
        cntInd.AddRange(part);
      }
      // get sorted list of all vertex indexes without duplicates
      int[] cntIn = cntInd.Distinct().ToArray(); // should contain 0, 1, ..., CCPolyline.Count - 2 (since first and last vertices are the same)
      Array.Sort(cntIn);
      return cntIn[0] == 0 && cntIn.Last() == _polyline.Count - 2;
    }

    /// <summary>
    /// Picks the part with the largest absolute area; ties keep the earlier part. The returned
    /// index is -1 when ConvexParts is null.
    /// </summary>
    private CcPoint3d GetLargestPartCentroid(out int largestPartIndex)
    {
      largestPartIndex = -1;
      if (ConvexParts == null)
        return CcPoint3d.Unset;

      double areaMax = 0;
      List<CcPolyline> convs = new List<CcPolyline>(ConvexParts.Count);
      for (int i = 0; i < ConvexParts.Count; i++)
      {
        CcPolyline cp = new CcPolyline();
        foreach (int ind in ConvexParts[i])
        {
          cp.Add(_polyline[ind]);
        }
        convs.Add(cp);
        double areaCp = GetArea(cp, _polygon.Normal);
        // Because areaMax starts at 0, if every part had zero area the index would stay -1 and the
        // lookup below would throw.
        if (areaCp > areaMax)
        {
          areaMax = areaCp;
          largestPartIndex = i;
        }
      }
      return convs[largestPartIndex].Center;
    }

    #endregion convex

    #endregion methods
  }
}
