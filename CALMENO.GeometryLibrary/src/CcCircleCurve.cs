/*
 * Wraps a CcCircle as a closed, degree-2 edge curve with start and end vertices and forwards
 * point, tangent, normal, length and approximation queries to that circle. Validity comes only
 * from Circle.IsValid, and most queries return Unset, NaN or null when it fails. The public Create
 * overloads check their inputs, through CcMessageLog when it is active or through plain IsValid
 * tests otherwise, then build a circle and hand it to the private Create. Trimming, offsetting,
 * copying, NURBS conversion and beam frames all produce new objects derived from the circle.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using CALMENO.GeometryLibrary.Interfaces;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
  /// <summary>
  /// IsClosed is always true, and IsArc and IsLinear are always false; a partial circle is returned
  /// from GetTrimmed as a CcCircularArcCurve instead.
  /// </summary>
  public sealed class CcCircleCurve : CcSimpleCurve
  {
    /// <summary>
    /// Starts at 2 to match Degree, but unlike Degree it can be reassigned by internal code.
    /// </summary>
    public override int T3dDegree { get; internal set; } = 2;

    public override int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
    {
      return Circle.ApproximationSegmentsCount(smoothingQuality);
    }

    public override CcPoint3d[] Approximate(int numSegments, bool reversed)
    {
      return Circle.Approximate(numSegments, reversed);
    }

    internal override OpenTK.Vector3h[] Normals3h(int numSegments)
    {
      return Circle.Normals3h(numSegments);
    }

    #region constructors

    /// <summary>
    /// Makes two separate vertex objects from the circle's start and end points and gives the curve
    /// a fresh edge id with no parent surfaces.
    /// </summary>
    internal CcCircleCurve(CcCircle circle)
        : this(circle, new CcPoint(circle.StartPoint), new CcPoint(circle.EndPoint), CcGlobals.NewEdgeId(), null)
    {
    }

    /// <summary>
    /// Constructor for Report data deserialization.
    /// </summary>
    /// <param name="circle">An instance of circle geometry.</param>
    /// <param name="startVertex"></param>
    /// <param name="endVertex"></param>
    /// <param name="id"></param>
    /// <param name="parentSurfacesIds"></param>
    public CcCircleCurve(CcCircle circle, CcPoint startVertex, CcPoint endVertex, int id, params CcGeometryBase[] parentSurfacesIds)
      : this(circle, startVertex, endVertex, id, parentSurfacesIds == null ? null : parentSurfacesIds.ToList())
    {
    }

    /// <summary>
    /// Constructor for creating a circle curve based on some other circle geometry.
    /// </summary>
    /// <param name="circle"></param>
    /// <param name="startVertex"></param>
    /// <param name="endVertex"></param>
    /// <param name="id"></param>
    /// <param name="parentSurfacesIds"></param>
    public CcCircleCurve(CcCircle circle, CcPoint startVertex, CcPoint endVertex, int id, IEnumerable<CcGeometryBase> parentSurfacesIds = null)
      : base(startVertex, endVertex, id, parentSurfacesIds)
    {
      // A null vertex discards the supplied circle, so GetIsValid is false and every query returns
      // its Unset value.
      if (startVertex == null || endVertex == null)
        Circle = CcCircle.Unset;
      else
        Circle = circle;
      // Runs only after Circle is assigned, because the base constructor executes before this
      // body, while Circle is still unassigned.
      CreateGeometry();
    }

    /// <summary>
    /// Used by DuplicateCurve: the base copies the shared curve state and the circle is taken from
    /// the source.
    /// </summary>
    private CcCircleCurve(CcCircleCurve curve)
      : base(curve)
    {
      Circle = curve.Circle;
    }

    #endregion constructors

    #region properties

    /// <summary>Gets the circle of this circle curve. If vertex at start is <see langword="null"/>, this is <see cref="CcCircle.Unset"/>.</summary>
    public CcCircle Circle { get; internal set; }

    /// <summary>
    /// The setter casts, so assigning geometry that is not a CcCircle throws InvalidCastException.
    /// </summary>
    public override ITransformableGeometry UnderlyingGeometry
    {
      get
      {
        return Circle;
      }
      protected set
      {
        Circle = (CcCircle)value;
      }
    }

    public double Radius { get { return Circle.Radius; } }

    public override CcCurveType CurveType { get { return CcCurveType.Circle; } }

    public override int Degree { get { return 2; } }

    /// <summary>
    /// Unset when invalid; TangentAtStart and TangentAtEnd read T0 and T1 from this property.
    /// </summary>
    public override CcInterval Domain { get { return IsValid ? Circle.Domain : CcInterval.Unset; } }

    public override bool IsClosed { get { return true; } }

    public override CcPlane Plane { get { return IsValid ? Circle.Plane : CcPlane.Unset; } }

    public override CcPoint3d PointAtEnd { get { return IsValid ? Circle.EndPoint : CcPoint3d.Unset; } }

    public override CcPoint3d PointAtMid { get { return IsValid ? Circle.MidPoint : CcPoint3d.Unset; } }

    public override CcPoint3d PointAtStart { get { return IsValid ? Circle.StartPoint : CcPoint3d.Unset; } }

    public override CcVector3d TangentAtEnd { get { return IsValid ? Circle.TangentAt(Domain.T1) : CcVector3d.Unset; } }

    public override CcVector3d TangentAtStart { get { return IsValid ? Circle.TangentAt(Domain.T0) : CcVector3d.Unset; } }

    #endregion properties

    #region methods

    #region create

    /// <summary>
    /// initLog is true only when this is the first entry point, so public overloads that already
    /// called Init keep their logged errors under one context. When the log is active, errors
    /// logged by ValidateCcCircle make it return null; otherwise only IsValid is checked.
    /// </summary>
    private static CcCircleCurve Create(CcCircle circle, bool initLog)
    {
      if (CcMessageLog.Active)
      {
        if (initLog)
          CcMessageLog.Init(0, CcCurveType.Circle, "Create", null);
        CcMessageLog.ValidateCcCircle("circle", circle);
        if (CcMessageLog.HasErrors)
          return null;
      }
      else
      {
        if (!circle.IsValid)
          return null;
      }
      // One CcPoint instance serves as both start and end vertex, which closes the loop
      // topologically, unlike the internal constructor, which makes two vertex objects.
      CcPoint startVertex = new CcPoint(circle.StartPoint);
      return new CcCircleCurve(circle, startVertex, startVertex, CcGlobals.NewEdgeId(), null);
    }

    /// <summary>
    /// The points are checked individually first, and the circle built from them is validated again
    /// in Create without reinitialising the log.
    /// </summary>
    public static CcCircleCurve Create(CcPoint3d point1, CcPoint3d point2, CcPoint3d point3)
    {
      if (CcMessageLog.Active)
      {
        CcMessageLog.Init(0, CcCurveType.Circle, "Create", null);
        CcMessageLog.ValidateCcPoint3d("point1", point1);
        CcMessageLog.ValidateCcPoint3d("point2", point2);
        CcMessageLog.ValidateCcPoint3d("point3", point3);
        if (CcMessageLog.HasErrors)
          return null;
      }
      else
      {
        if (!point1.IsValid || !point2.IsValid || !point3.IsValid)
          return null;
      }
      return Create(new CcCircle(point1, point2, point3), false);
    }

    public static CcCircleCurve Create(CcPlane plane, CcPoint3d origin, double radius)
    {
      if (CcMessageLog.Active)
      {
        CcMessageLog.Init(0, CcCurveType.Circle, "Create", null);
        CcMessageLog.ValidateCcPlane("plane", plane);
        CcMessageLog.ValidateCcPoint3d("origin", origin);
        CcMessageLog.ValidatePositiveDouble("radius", radius);
        if (CcMessageLog.HasErrors)
          return null;
      }
      else
      {
        if (!plane.IsValid || !origin.IsValid || !CcSettings.IsValidPositiveDouble(radius))
          return null;
      }
      return Create(new CcCircle(plane, origin, radius), false);
    }

    public static CcCircleCurve Create(CcPlane plane, double radius)
    {
      if (CcMessageLog.Active)
      {
        CcMessageLog.Init(0, CcCurveType.Circle, "Create", null);
        CcMessageLog.ValidateCcPlane("plane", plane);
        CcMessageLog.ValidatePositiveDouble("radius", radius);
        if (CcMessageLog.HasErrors)
          return null;
      }
      else
      {
        if (!plane.IsValid || !CcSettings.IsValidPositiveDouble(radius))
          return null;
      }
      return Create(new CcCircle(plane, radius), false);
    }

    /// <summary>
    /// The only public overload that passes initLog true, because nothing has initialised the log
    /// before it.
    /// </summary>
    public static CcCircleCurve Create(CcCircle circle)
    {
      return Create(circle, true);
    }

    /// <summary>
    /// Copies only the circle: the result gets a new id and a new shared vertex, not the source's
    /// vertices or parent surfaces.
    /// </summary>
    public static CcCircleCurve Create(CcCircleCurve circleCurve)
    {
      if (CcMessageLog.Active)
      {
        CcMessageLog.Init(0, CcCurveType.Circle, "Create", null);
        CcMessageLog.ValidateOtherObject("circleCurve", circleCurve);
        if (CcMessageLog.HasErrors)
          return null;
      }
      else
      {
        if (circleCurve == null || !circleCurve.IsValid)
          return null;
      }
      return Create(circleCurve.Circle, false);
    }

    #endregion create

    /// <summary>
    /// Rejects reversed or out-of-domain parameters with null, but t1 equal to t2 passes. If Domain
    /// were [0, 6.28], then GetTrimmed(1, 2) gives an arc over [1, 2], while GetTrimmed(2, 1)
    /// returns null.
    /// </summary>
    public override CcCurve GetTrimmed(double t1, double t2)
    {
      if (t1 < Domain.T0 || t2 > Domain.T1 || t1 > t2)
        return null;
      CcInterval tr = new CcInterval(t1, t2);
      return new CcCircularArcCurve(new CcCircularArc(Plane, Radius, tr));
    }

    /// <summary>
    /// Returns null for an invalid circle; otherwise UpdateBrep fills the new brep, and the brep is
    /// returned only if that call reports success.
    /// </summary>
    internal override CcBrep CreateBrep()
    {
      if (!Circle.IsValid)
        return null;
      CcCurveBrep brep = new CcCurveBrep(this);
      return UpdateBrep(brep) ? brep : null;
    }

    /// <summary>
    /// Expects a CcCurveBrep. Any other type leaves c null, and the first member assignment throws
    /// NullReferenceException. The FastMode flags skip the bounding-box and length work, and the
    /// tangent is taken at the domain midpoint.
    /// </summary>
    public override bool UpdateBrep(CcBrep brep)
    {
      CcCurveBrep c = brep as CcCurveBrep;
      if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
        c.BoundingBox = Circle.BoundingBox;
      c.Centroid = Circle.MidPoint;
      c.Plane = Circle.Plane;
      c.TangentAtCentroid = Circle.TangentAt(Domain.Mid);
      if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
        c.Length = Circle.Length;
      return true;
    }

    public override CcCurve DuplicateCurve()
    {
      return IsValid ? new CcCircleCurve(this) : null;
    }

    /// <summary>
    /// Both length overloads return the circumference; the tolerance overload ignores its argument.
    /// </summary>
    public override double GetLength()
    {
      return IsValid ? Circle.Circumference : double.NaN;
    }

    public override double GetLength(double fractionalTolerance)
    {
      return IsValid ? Circle.Circumference : double.NaN;
    }

    public override bool IsArc(double tolerance)
    {
      return false;
    }

    public override bool IsInPlane(CcPlane testPlane, double tolerance)
    {
      if (!IsValid || !testPlane.IsValid || tolerance < 0)
        return false;
      return Circle.IsInPlane(testPlane, tolerance);
    }

    public override bool IsLinear(double tolerance)
    {
      return false;
    }

    /// <summary>
    /// Any valid circle counts as planar, and the tolerance is not used.
    /// </summary>
    public override bool IsPlanar(double tolerance)
    {
      return IsValid ? true : false;
    }

    public override CcVector3d NormalAt(double t)
    {
      return IsValid ? Circle.NormalAt(t) : CcVector3d.Unset;
    }

    public override CcPoint3d PointAt(double t)
    {
      return IsValid ? Circle.PointAt(t) : CcPoint3d.Unset;
    }

    /// <summary>
    /// Returns 0 for an invalid curve rather than an unset marker.
    /// </summary>
    public override double ParameterAtLength(double length)
    {
      return IsValid ? Circle.ParameterAtLength(length) : 0;
    }

    public override CcVector3d TangentAt(double t)
    {
      return IsValid ? Circle.TangentAt(t) : CcVector3d.Unset;
    }


    /// <summary>
    /// The circle is read into a local, reversed and written back through the setter, so the change
    /// reaches the property even if CcCircle is a value type.
    /// </summary>
    protected override void DoReverse()
    {
      CcCircle c = Circle;
      c.Reverse();
      Circle = c;
    }

    /// <summary>
    /// Ignores the tolerance; the circle's own plane is returned whenever the curve is valid.
    /// </summary>
    public override bool TryGetPlane(out CcPlane plane, double tolerance)
    {
      plane = CcPlane.Unset;
      if (!IsValid)
        return false;
      plane = Circle.Plane;
      return true;
    }

    #region to nurbs curve

    /// <summary>
    /// With createNewEndPoints the NURBS curve gets duplicated vertices; otherwise it shares this
    /// curve's vertex objects.
    /// </summary>
    public override CcNurbsCurve ToCcNurbsCurve(bool createNewEndPoints)
    {
      if (createNewEndPoints)
        return CcNurbsCurve.Create(Circle.ToNurbsCurve(), VertexAtStart.DuplicatePoint(), VertexAtEnd.DuplicatePoint());
      return CcNurbsCurve.Create(Circle.ToNurbsCurve(), VertexAtStart, VertexAtEnd);
    }

    #endregion to nurbs curve

    /// <summary>
    /// Both CopyParallel and Offset go through Create(CcCircle), which reinitialises the log and
    /// returns null if the derived circle is invalid.
    /// </summary>
    public override CcCurve CopyParallel(CcVector3d vec)
    {
      return Create(Circle.CopyParallel(vec));
    }

    public override CcCurve Offset(double offset)
    {
      return Create(Circle.Offset(offset));
    }

    public override CcBoundingBox GetBoundingBox(bool accurate)
    {
      return IsValid ? Circle.BoundingBox : CcBoundingBox.Empty;
    }

    protected override bool GetIsValid()
    {
      return Circle.IsValid;
    }

    /// <summary>
    /// Radius only has to be non-negative here, while the Create overloads require a positive
    /// radius.
    /// </summary>
    protected override void ValidateObject()
    {
      CcMessageLog.ValidateCcPlane("Plane", Plane);
      CcMessageLog.ValidateNonNegativeDouble("Radius", Radius);
    }

    /// <summary>
    /// Builds four frames at 0, 0.25, 0.5 and 0.75 of the domain. Each frame's X axis is the
    /// tangent, negated when OrientationReversed is set, and its Z axis comes from VectorV3. For a
    /// domain of [0, 8], the frames sit at t = 0, 2, 4 and 6. The first frame uses the start
    /// vertex's location, not PointAt(T0).
    /// </summary>
    protected override void CreateLCSs(CcBeam1dProperties beamProperties)
    {
      if (beamProperties.VectorV3.IsValid)
      {
        CcCoordinateSystem lcs0 = CcCoordinateSystem.CreateFromXZ(VertexAtStart.Location, beamProperties.OrientationReversed ? -TangentAtStart : TangentAtStart, beamProperties.VectorV3);
        double t = Domain.T0 + Domain.Length * 0.25;
        CcCoordinateSystem lcs1 = CcCoordinateSystem.CreateFromXZ(PointAt(t), beamProperties.OrientationReversed ? -TangentAt(t) : TangentAt(t), beamProperties.VectorV3);
        t = Domain.T0 + Domain.Length * 0.5;
        CcCoordinateSystem lcs2 = CcCoordinateSystem.CreateFromXZ(PointAt(t), beamProperties.OrientationReversed ? -TangentAt(t) : TangentAt(t), beamProperties.VectorV3);
        t = Domain.T0 + Domain.Length * 0.75;
        CcCoordinateSystem lcs3 = CcCoordinateSystem.CreateFromXZ(PointAt(t), beamProperties.OrientationReversed ? -TangentAt(t) : TangentAt(t), beamProperties.VectorV3);

        // Null or invalid frames are skipped, so the list can hold anywhere from zero to four
        // entries.
        beamProperties.LCSs = new List<CcCoordinateSystem>(4);

        if (lcs0 != null && lcs0.IsValid)
        {
          beamProperties.LCSs.Add(lcs0);
        }
        if (lcs1 != null && lcs1.IsValid)
        {
          beamProperties.LCSs.Add(lcs1);
        }
        if (lcs2 != null && lcs2.IsValid)
        {
          beamProperties.LCSs.Add(lcs2);
        }
        if (lcs3 != null && lcs3.IsValid)
        {
          beamProperties.LCSs.Add(lcs3);
        }
      }
      else
      {
        beamProperties.LCSs = null;
      }
    }
    #endregion methods

    /// <summary>
    /// Uses invariant culture, so the radius is always formatted with a period as the decimal
    /// separator; curves from Create show the same vertex id twice.
    /// </summary>
    public override string ToString()
    {
      return string.Format(CultureInfo.InvariantCulture, "Circle curve {0}  ({1}, {2}, Radius={3})", Id, VertexAtStart.Id, VertexAtEnd.Id, Radius);
    }
  }
}
