/*
 * Wraps a CcEllipticArc, an angular piece of an ellipse, as an edge curve with start and end
 * vertices and an edge id, and passes evaluation, length, bounds, reversal and NURBS conversion on
 * to the arc. The static Create overloads check their input through CcMessageLog when it is
 * active, recording each failed check and returning null if any was logged, or silently otherwise.
 * All of them end in the private Create(CcEllipticArc, bool), which creates fresh vertices at the
 * arc's end points and a new edge id. The arc's angle interval serves as the curve's Domain, and
 * AngleRadians, trimming and the beam frames in CreateLCSs are all derived from it. Queries on an
 * invalid arc return Unset values, an empty box, NaN or 0.0.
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
    /// UnderlyingGeometry reads and writes the EllipticArc property, so changes made through the
    /// base class land on the arc.
    /// </summary>
    public sealed class CcEllipticArcCurve : CcSimpleCurve
    {
        #region public override methods
        /// <summary>
        /// Delegates to the arc, so the count depends only on its geometry and the quality level.
        /// </summary>
        public override int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            return EllipticArc.ApproximationSegmentsCount(smoothingQuality);
        }

        /// <summary>
        /// The sample points come from the arc for the given segment count, with reversed passed
        /// through to it.
        /// </summary>
        public override CcPoint3d[] Approximate(int numSegments, bool reversed = false)
        {
            return EllipticArc.Approximate(numSegments, reversed);
        }
        #endregion public override methods
        #region internal override methods

        /// <summary>
        /// Normals are produced by the arc for the given segment count, in the same way as the
        /// points from Approximate.
        /// </summary>
        internal override Vector3h[] Normals3h(int numSegments)
        {
            return EllipticArc.Normals3h(numSegments);
        }
        #endregion internal override methods
        #region constructor
        /// <summary>
        /// Creates new vertices at the arc's end points and a new edge id without validating;
        /// GetTrimmed here and in the ellipse curve builds its result through this constructor.
        /// </summary>
        internal CcEllipticArcCurve(CcEllipticArc ellipticArc)
            : this(ellipticArc, new CcPoint(ellipticArc.StartPoint), new CcPoint(ellipticArc.EndPoint), CcGlobals.NewEdgeId())
        {
        }
        /// <summary>
        /// Turns the parent array into a list, keeping null as null, and forwards to the main
        /// constructor.
        /// </summary>
        public CcEllipticArcCurve(CcEllipticArc ellipticArc, CcPoint startVertex, CcPoint endVertex,
            int id, params CcGeometryBase[] parentSurfacesIds)
            : this(ellipticArc, startVertex, endVertex, id, parentSurfacesIds != null ? parentSurfacesIds.ToList() : null)
        {
        }
        /// <summary>
        /// Defaults to 2; only library code can change it, through the internal setter.
        /// </summary>
        public override int T3dDegree { get; internal set; } = 2;
        /// <summary>
        /// A null vertex replaces the arc with CcEllipticArc.Unset, making the curve invalid.
        /// CreateGeometry runs last, once EllipticArc holds its final value.
        /// </summary>
        public CcEllipticArcCurve(CcEllipticArc ellipticArc, CcPoint startVertex, CcPoint endVertex,
            int id, IEnumerable<CcGeometryBase> parentSurfacesIds = null)
            : base(startVertex, endVertex, id, parentSurfacesIds)
        {
            if (startVertex == null || endVertex == null)
            {
                EllipticArc = CcEllipticArc.Unset;
            }
            else
            {
                EllipticArc = ellipticArc;
            }
            CreateGeometry();
        }
        /// <summary>
        /// Copy constructor shared by DuplicateCurve and Duplicate; only the arc is carried over
        /// here, and CreateGeometry is not called.
        /// </summary>
        private CcEllipticArcCurve(CcEllipticArcCurve curve) : base(curve)
        {
            EllipticArc = curve.EllipticArc;
        }
        /// <summary>
        /// Final step of every Create overload. Only Create(CcEllipticArc) passes initLog true; the
        /// other overloads have already called Init themselves.
        /// </summary>
        private static CcEllipticArcCurve Create(CcEllipticArc ellipticArc, bool initLog)
        {
            if (CcMessageLog.Active)
            {
                if (initLog)
                {
                    CcMessageLog.Init(0, CcCurveType.EllipticArc, nameof(Create), null);
                }
                CcMessageLog.ValidateCcEllipticArc(nameof(ellipticArc), ellipticArc);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (!ellipticArc.IsValid)
                {
                    return null;
                }
            }
            return new CcEllipticArcCurve(ellipticArc, new CcPoint(ellipticArc.StartPoint),
                new CcPoint(ellipticArc.EndPoint), CcGlobals.NewEdgeId());
        }
        /// <summary>
        /// The interval is built before validation so both modes can check it. Each angle must pass
        /// the arc-angle check, and in the silent path the angles must also increase: start 0.5 and
        /// end 2.0 pass, while start 2.0 and end 0.5, or two equal angles, are rejected by the T0
        /// &gt;= T1 test. In log mode the interval is judged by ValidateArcDomain instead.
        /// </summary>
        public static CcEllipticArcCurve Create(CcPlane plane, double semiaxisX, double semiaxisY,
            double startAngleRadians, double endAngleRadians)
        {
            CcInterval domain = new CcInterval(startAngleRadians, endAngleRadians);
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.EllipticArc, nameof(Create), null);
                CcMessageLog.ValidateCcPlane(nameof(plane), plane);
                CcMessageLog.ValidatePositiveDouble(nameof(semiaxisX), semiaxisX);
                CcMessageLog.ValidatePositiveDouble(nameof(semiaxisY), semiaxisY);
                CcMessageLog.ValidateArcAngle(nameof(startAngleRadians), startAngleRadians);
                CcMessageLog.ValidateArcAngle(nameof(endAngleRadians), endAngleRadians);
                CcMessageLog.ValidateArcDomain(nameof(domain), domain);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (!plane.IsValid || !CcSettings.IsValidPositiveDouble(semiaxisX)
                    || !CcSettings.IsValidPositiveDouble(semiaxisY)
                    || !CcAngle.IsValidArcAngle(startAngleRadians)
                    || !CcAngle.IsValidArcAngle(endAngleRadians)
                    || domain.T0 >= domain.T1)
                {
                    return null;
                }
            }
            return Create(new CcEllipticArc(plane, semiaxisX, semiaxisY, domain), false);
        }
        /// <summary>
        /// Cuts an arc out of an existing ellipse over [startAngleRadians, endAngleRadians], with
        /// the same angle and ordering checks as above but with the ellipse validated as a whole.
        /// </summary>
        public static CcEllipticArcCurve Create(CcEllipse ellipse, double startAngleRadians, double endAngleRadians)
        {
            CcInterval domain = new CcInterval(startAngleRadians, endAngleRadians);
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.EllipticArc, nameof(Create), null);
                CcMessageLog.ValidateCcEllipse(nameof(ellipse), ellipse);
                CcMessageLog.ValidateArcAngle(nameof(startAngleRadians), startAngleRadians);
                CcMessageLog.ValidateArcAngle(nameof(endAngleRadians), endAngleRadians);
                CcMessageLog.ValidateArcDomain(nameof(domain), domain);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (!ellipse.IsValid
                    || !CcAngle.IsValidArcAngle(startAngleRadians)
                    || !CcAngle.IsValidArcAngle(endAngleRadians)
                    || domain.T0 >= domain.T1)
                {
                    return null;
                }
            }
            return Create(new CcEllipticArc(ellipse, domain), false);
        }
        /// <summary>
        /// Public entry for an existing arc; it passes initLog true because no log entry has been
        /// opened yet for this call.
        /// </summary>
        public static CcEllipticArcCurve Create(CcEllipticArc ellipticArc)
        {
            return Create(ellipticArc, true);
        }
        /// <summary>
        /// Makes a new curve from another curve's arc, with fresh vertices and a new id; Duplicate
        /// and DuplicateCurve use the copy constructor instead.
        /// </summary>
        public static CcEllipticArcCurve Create(CcEllipticArcCurve ellipticArcCurve)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.EllipticArc, nameof(Create), null);
                CcMessageLog.ValidateOtherObject(nameof(ellipticArcCurve), ellipticArcCurve);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (ellipticArcCurve == null || !ellipticArcCurve.IsValid)
                {
                    return null;
                }
            }
            return Create(ellipticArcCurve.EllipticArc, false);
        }
        #endregion constructor
        #region properties
        public CcEllipticArc EllipticArc { get; internal set; }
        /// <summary>
        /// The sweep is T1 - T0 of Domain, for example Domain [0.5, 2.0] gives 1.5 rad, which
        /// AngleDegrees reports as about 85.94.
        /// </summary>
        public double AngleRadians => Domain.T1 - Domain.T0;
        public double AngleDegrees => CcAngle.ToDegrees(Domain.T1 - Domain.T0);
        public double SemiaxisX => EllipticArc.SemiaxisX;
        public double SemiaxisY => EllipticArc.SemiaxisY;
        public bool IsEllipse => EllipticArc.IsEllipse;
        /// <summary>
        /// Returns the arc's BaseCurve as it stands, with no validity check.
        /// </summary>
        public CcEllipse Ellipse => EllipticArc.BaseCurve;
        #endregion properties
        #region public override properties
        public override ITransformableGeometry UnderlyingGeometry
        {
            get => EllipticArc;
            // The setter casts, so a value of any other type than CcEllipticArc throws
            // InvalidCastException.
            protected set => EllipticArc = (CcEllipticArc)value;
        }

        public override CcCurveType CurveType { get => CcCurveType.EllipticArc; }
        public override int Degree => 2;
        public override CcPlane Plane => IsValid ? EllipticArc.Plane : CcPlane.Unset;
        public override CcPoint3d PointAtEnd => IsValid ? EllipticArc.EndPoint : CcPoint3d.Unset;
        public override CcPoint3d PointAtMid => IsValid ? EllipticArc.MidPoint : CcPoint3d.Unset;
        public override CcPoint3d PointAtStart => IsValid ? EllipticArc.StartPoint : CcPoint3d.Unset;
        public override CcVector3d TangentAtEnd => IsValid ? EllipticArc.TangentAt(Domain.T1) : CcVector3d.Unset;
        public override CcVector3d TangentAtStart => IsValid ? EllipticArc.TangentAt(Domain.T0) : CcVector3d.Unset;
        /// <summary>
        /// Tests EllipticArc.IsValid directly rather than IsValid, and otherwise yields the arc's
        /// angle interval; the end tangents above evaluate the arc at its two ends.
        /// </summary>
        public override CcInterval Domain => EllipticArc.IsValid ? EllipticArc.AngleDomain : CcInterval.Unset;
        #endregion public override properties
        #region public override methods
        /// <summary>
        /// Accepts only sub-intervals of the current Domain: with Domain [0.5, 2.0], t1 = 1 and t2
        /// = 1.5 give a new arc, while t1 = 0.4 returns null. The new arc is built from the plane
        /// and semi-axes, not from this arc's ellipse, and gets new vertices and a new id.
        /// </summary>
        public override CcCurve GetTrimmed(double t1, double t2)
        {
            if (t1 < Domain.T0 || t2 > Domain.T1 || t1 > t2)
            {
                return null;
            }
            CcInterval domain = new CcInterval(t1, t2);
            return new CcEllipticArcCurve(new CcEllipticArc(Plane, SemiaxisX, SemiaxisY, domain));
        }
        /// <summary>
        /// Returns null for an invalid arc; otherwise fills a new CcCurveBrep through UpdateBrep,
        /// which always returns true.
        /// </summary>
        internal override CcBrep CreateBrep()
        {
            if (!EllipticArc.IsValid)
            {
                return null;
            }
            CcCurveBrep brep = new CcCurveBrep(this);
            if (!UpdateBrep(brep))
            {
                return null;
            }
            return brep;
        }
        /// <summary>
        /// Expects a CcCurveBrep. The bounding box and length are written only when their FastMode
        /// flags are clear; the length goes through GetLength, which is reached only when NoLength
        /// is off.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            CcCurveBrep curveBrep = brep as CcCurveBrep;
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
            {
                curveBrep.BoundingBox = EllipticArc.GetBoundingBox(true);
            }
            curveBrep.Centroid = EllipticArc.MidPoint;
            curveBrep.TangentAtCentroid = EllipticArc.TangentAt(Domain.Mid);
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                curveBrep.Length = GetLength();
            }
            curveBrep.Plane = EllipticArc.Plane;
            return true;
        }
        public override CcCurve DuplicateCurve()
        {
            if (!IsValid)
            {
                return null;
            }
            return new CcEllipticArcCurve(this);
        }

        /// <summary>
        /// Returns NaN for an invalid arc and when FastMode has NoLength; otherwise the arc's own
        /// Length.
        /// </summary>
        public override double GetLength()
        {
            if (!EllipticArc.IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                return double.NaN;
            }
            return EllipticArc.Length;
        }

        /// <summary>
        /// Same guards and the same value as GetLength().
        /// </summary>
        public override double GetLength(double fractionalTolerance)
        {
            if (!EllipticArc.IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                return double.NaN;
            }
            return EllipticArc.Length;
        }
        /// <summary>
        /// Returns true exactly when the curve is not reported closed, so an arc that counts as
        /// closed is not an arc here.
        /// </summary>
        public override bool IsArc(double tolerance)
        {
            return !IsClosed;
        }
        /// <summary>
        /// Measures the unsigned distance of the start, mid and end points to testPlane and fails
        /// as soon as one exceeds tolerance; invalid input or a negative tolerance returns false
        /// first.
        /// </summary>
        public override bool IsInPlane(CcPlane testPlane, double tolerance)
        {
            if (!IsValid || !testPlane.IsValid || tolerance < 0.0)
            {
                return false;
            }
            if (Math.Abs(testPlane.DistanceTo(EllipticArc.StartPoint)) > tolerance)
            {
                return false;
            }
            if (Math.Abs(testPlane.DistanceTo(EllipticArc.MidPoint)) > tolerance)
            {
                return false;
            }
            if (Math.Abs(testPlane.DistanceTo(EllipticArc.EndPoint)) > tolerance)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// A chord no longer than the tolerance returns false, which covers arcs whose ends meet.
        /// Otherwise the arc counts as linear when its mid point lies within tolerance of the
        /// chord: with a chord from (0,0,0) to (10,0,0), a mid point 0.002 off it and tolerance
        /// 0.01, the result is true.
        /// </summary>
        public override bool IsLinear(double tolerance)
        {
            if (!IsValid || tolerance < 0.0)
            {
                return false;
            }
            CcLineSegment ls = new CcLineSegment(PointAtStart, PointAtEnd);
            if (ls.Length <= tolerance)
            {
                return false;
            }
            CcPoint3d mid = PointAtMid;
            return ls.MinimumDistanceTo(mid) <= tolerance;
        }
        /// <summary>
        /// Any valid arc counts as planar, whatever the tolerance.
        /// </summary>
        public override bool IsPlanar(double tolerance)
        {
            return IsValid;
        }
        public override CcVector3d NormalAt(double t)
        {
            if (!IsValid)
            {
                return CcVector3d.Unset;
            }
            return EllipticArc.NormalAt(t);
        }
        public override CcPoint3d PointAt(double t)
        {
            if (!IsValid)
            {
                return CcPoint3d.Unset;
            }
            return EllipticArc.PointAt(t);
        }
        /// <summary>
        /// Returns 0.0 rather than NaN for an invalid curve, so the result alone does not reveal
        /// the failure.
        /// </summary>
        public override double ParameterAtLength(double length)
        {
            if (!IsValid)
            {
                return 0.0;
            }
            return EllipticArc.ParameterAtLength(length);
        }
        public override CcVector3d TangentAt(double t)
        {
            if (!IsValid)
            {
                return CcVector3d.Unset;
            }
            return EllipticArc.TangentAt(t);
        }
        /// <summary>
        /// Reverses the arc held in a local and assigns it back, so the property ends up holding
        /// the reversed arc.
        /// </summary>
        protected override void DoReverse()
        {
            CcEllipticArc a = EllipticArc;
            a.Reverse();
            EllipticArc = a;
        }
        /// <summary>
        /// plane is set to Unset first, so it is defined on the false path.
        /// </summary>
        public override bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            plane = CcPlane.Unset;
            if (!IsValid)
            {
                return false;
            }
            plane = EllipticArc.Plane;
            return true;
        }
        /// <summary>
        /// With createNewEndPoints true, the NURBS curve gets duplicated vertices; with false, it
        /// receives this curve's own vertex objects.
        /// </summary>
        public override CcNurbsCurve ToCcNurbsCurve(bool createNewEndPoints)
        {
            if (createNewEndPoints)
            {
                return CcNurbsCurve.Create(EllipticArc.ToNurbsCurve(),
                    VertexAtStart.DuplicatePoint(), VertexAtEnd.DuplicatePoint());
            }
            return CcNurbsCurve.Create(EllipticArc.ToNurbsCurve(), VertexAtStart, VertexAtEnd);
        }
        /// <summary>
        /// Both methods go through the public Create(CcEllipticArc), so the result is validated,
        /// gets new vertices and a new id, or is null when the moved or offset arc is invalid.
        /// </summary>
        public override CcCurve CopyParallel(CcVector3d vec)
        {
            return Create(EllipticArc.CopyParallel(vec));
        }
        public override CcCurve Offset(double offset)
        {
            return Create(EllipticArc.Offset(offset));
        }
        /// <summary>
        /// Typed counterpart of DuplicateCurve: it uses the same copy constructor but returns
        /// CcEllipticArcCurve, so callers need no cast.
        /// </summary>
        public CcEllipticArcCurve Duplicate()
        {
            if (!IsValid)
            {
                return null;
            }
            return new CcEllipticArcCurve(this);
        }
        #endregion public override methods
        #region protected override methods
        /// <summary>
        /// Returns an empty box for an invalid curve; accurate is passed through to the arc.
        /// </summary>
        public override CcBoundingBox GetBoundingBox(bool accurate)
        {
            if (!IsValid)
            {
                return CcBoundingBox.Empty;
            }
            return EllipticArc.GetBoundingBox(accurate);
        }
        protected override bool GetIsValid()
        {
            var _ = EllipticArc;
            return EllipticArc.IsValid;
        }
        /// <summary>
        /// Logs the plane, the semi-axes and also the angle domain, each read through its property.
        /// </summary>
        protected override void ValidateObject()
        {
            CcMessageLog.ValidateCcPlane(nameof(Plane), Plane);
            CcMessageLog.ValidatePositiveDouble(nameof(SemiaxisX), SemiaxisX);
            CcMessageLog.ValidatePositiveDouble(nameof(SemiaxisY), SemiaxisY);
            CcMessageLog.ValidateArcDomain(nameof(Domain), Domain);
        }
        /// <summary>
        /// Places local frames along the arc, each with the tangent as its X input (negated when
        /// OrientationReversed) and VectorV3 as its Z input. The layout depends on the sweep: up to
        /// π it uses the start, the mid point and the end; above π it uses the start, the two third
        /// points and the end; from 2π on, the end frame is left out.
        /// </summary>
        protected override void CreateLCSs(CcBeam1dProperties beamProperties)
        {
            if (beamProperties.VectorV3.IsValid)
            {
                // addEndPoint is true for sweeps up to π and selects the single mid frame; the
                // capacity of 3 or 4 follows the same split.
                bool addEndPoint = Domain.Length <= Math.PI;
                List<CcCoordinateSystem> LCSs = new List<CcCoordinateSystem>(addEndPoint ? 3 : 4);

                // start point
                CcCoordinateSystem c0 = CcCoordinateSystem.CreateFromXZ(VertexAtStart.Location,
                    beamProperties.OrientationReversed ? -TangentAtStart : TangentAtStart,
                    beamProperties.VectorV3);
                // Null or invalid frames are skipped here and in every step below, so the list may
                // end up shorter than its capacity.
                if (c0 != null && c0.IsValid)
                {
                    LCSs.Add(c0);
                }

                // mid point
                if (addEndPoint)
                {
                    // Uses the base class's mid point and mid tangent rather than evaluating at a
                    // parameter.
                    CcCoordinateSystem c1 = CcCoordinateSystem.CreateFromXZ(PointAtMid,
                        beamProperties.OrientationReversed ? -TangentAtMid : TangentAtMid,
                        beamProperties.VectorV3);
                    if (c1 != null && c1.IsValid)
                    {
                        LCSs.Add(c1);
                    }
                }
                else
                {
                    // For Domain [0, 3] this gives t = 1, and the second frame below gets t = 2.
                    double t = Domain.T0 + Domain.Length / 3d;
                    CcCoordinateSystem c1 = CcCoordinateSystem.CreateFromXZ(PointAt(t),
                        beamProperties.OrientationReversed ? -TangentAt(t) : TangentAt(t),
                        beamProperties.VectorV3);
                    if (c1 != null && c1.IsValid)
                    {
                        LCSs.Add(c1);
                    }

                    t = Domain.T0 + Domain.Length / 3d * 2d;
                    CcCoordinateSystem c2 = CcCoordinateSystem.CreateFromXZ(PointAt(t),
                        beamProperties.OrientationReversed ? -TangentAt(t) : TangentAt(t),
                        beamProperties.VectorV3);
                    if (c2 != null && c2.IsValid)
                    {
                        LCSs.Add(c2);
                    }
                }

                // end point
                if (Domain.Length < Math.PI * 2d)
                {
                    // The end frame is left out once the sweep reaches 2π, where the end point
                    // meets the start. A sweep of 4 rad gets frames at the start, 4/3, 8/3 and the
                    // end, while a sweep of 2π gets at most three.
                    CcCoordinateSystem c3 = CcCoordinateSystem.CreateFromXZ(VertexAtEnd.Location,
                        beamProperties.OrientationReversed ? -TangentAtEnd : TangentAtEnd,
                        beamProperties.VectorV3);
                    if (c3 != null && c3.IsValid)
                    {
                        LCSs.Add(c3);
                    }
                }
                // The list replaces any earlier LCSs, even when every frame was skipped and it is
                // empty.
                beamProperties.LCSs = LCSs;
            }
            else
            {
                // Without a valid VectorV3, LCSs is set to null rather than left from an earlier
                // call.
                beamProperties.LCSs = null;
            }
        }
        #endregion protected override methods
        #region object override methode
        /// <summary>
        /// Uses the invariant culture with the sweep in degrees, for example "Elliptic arc 7  (3,
        /// 4, (Angle=90, SemiaxisX=2, SemiaxisY=1))".
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Elliptic arc {0}  ({1}, {2}, (Angle={3}, SemiaxisX={4}, SemiaxisY={5}))",
                                 Id, VertexAtStart.Id, VertexAtEnd.Id, AngleDegrees, SemiaxisX, SemiaxisY);
        }
        #endregion object override methode
    }
}
