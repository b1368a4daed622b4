/*
 * Wraps a CcEllipse as a closed edge curve with its own start and end vertices and an edge id, and
 * passes evaluation, length, bounds, reversal and NURBS conversion on to the wrapped ellipse. The
 * static Create overloads check their input in one of two modes. When CcMessageLog is active they
 * initialise the log, record each failed check and return null if any error was logged; otherwise
 * they run the same checks silently and return null on the first failure. Every successful Create
 * ends in the private Create(CcEllipse, bool), which makes fresh vertices at the ellipse's start
 * and end points and draws a new edge id. Queries on an invalid ellipse return an Unset value, an
 * empty box, NaN or 0.0 instead of throwing.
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
    /// Edge curve whose geometry lives in the Ellipse property; UnderlyingGeometry reads and writes
    /// that same value, so changes made through the base class land on the ellipse.
    /// </summary>
    public sealed class CcEllipseCurve : CcSimpleCurve
    {
        #region public override methods
        /// <summary>
        /// Delegates to the ellipse, so the segment count depends only on its geometry and the
        /// quality level, not on the vertices or the id.
        /// </summary>
        public override int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            return Ellipse.ApproximationSegmentsCount(smoothingQuality);
        }

        /// <summary>
        /// The sample points come from the ellipse for the given segment count; reversed is passed
        /// through to it unchanged.
        /// </summary>
        public override CcPoint3d[] Approximate(int numSegments, bool reversed = false)
        {
            return Ellipse.Approximate(numSegments, reversed);
        }
        #endregion public override methods
        #region internal override methods

        /// <summary>
        /// Normals are produced by the ellipse for the given segment count, in the same way as the
        /// points from Approximate.
        /// </summary>
        internal override Vector3h[] Normals3h(int numSegments)
        {
            return Ellipse.Normals3h(numSegments);
        }
        #endregion internal override methods
        #region constructor
        /// <summary>
        /// Builds new vertices from the ellipse's own start and end points and draws a new edge id,
        /// so the curve shares no vertex objects with anything else. It does no validation, unlike
        /// the Create overloads.
        /// </summary>
        internal CcEllipseCurve(CcEllipse ellipse)
            : this(ellipse, new CcPoint(ellipse.StartPoint), new CcPoint(ellipse.EndPoint), CcGlobals.NewEdgeId())
        {
        }
        /// <summary>
        /// Turns the parent array into a list, keeping null as null, and hands everything on to the
        /// main constructor.
        /// </summary>
        public CcEllipseCurve(CcEllipse ellipse, CcPoint startVertex, CcPoint endVertex,
            int id, params CcGeometryBase[] parentSurfacesIds)
            : this(ellipse, startVertex, endVertex, id, parentSurfacesIds != null ? parentSurfacesIds.ToList() : null)
        {
        }
        /// <summary>
        /// Defaults to 2; only code inside the library can change it, through the internal setter.
        /// </summary>
        public override int T3dDegree { get; internal set; } = 2;
        /// <summary>
        /// If either vertex is null the ellipse is replaced by CcEllipse.Unset, so the curve
        /// reports itself invalid and its queries fall back to Unset or NaN. CreateGeometry runs
        /// last, after Ellipse has been assigned, so it sees the final value.
        /// </summary>
        public CcEllipseCurve(CcEllipse ellipse, CcPoint startVertex, CcPoint endVertex,
            int id, IEnumerable<CcGeometryBase> parentSurfacesIds = null)
            : base(startVertex, endVertex, id, parentSurfacesIds)
        {
            if (startVertex == null || endVertex == null)
            {
                Ellipse = CcEllipse.Unset;
            }
            else
            {
                Ellipse = ellipse;
            }
            CreateGeometry();
        }
        /// <summary>
        /// Copy constructor used by DuplicateCurve: the base constructor receives the source curve
        /// and only the ellipse is carried over here. Unlike the public constructors, it does not
        /// call CreateGeometry.
        /// </summary>
        private CcEllipseCurve(CcEllipseCurve curve) : base(curve)
        {
            Ellipse = curve.Ellipse;
        }
        /// <summary>
        /// Final step of every Create overload. initLog is true only when this is called from
        /// Create(CcEllipse), the one public entry that has not already called Init; the other
        /// overloads pass false, so Init is not called a second time for the same request.
        /// </summary>
        private static CcEllipseCurve Create(CcEllipse ellipse, bool initLog)
        {
            if (CcMessageLog.Active)
            {
                if (initLog)
                {
                    CcMessageLog.Init(0, CcCurveType.Ellipse, nameof(Create), null);
                }
                CcMessageLog.ValidateCcEllipse(nameof(ellipse), ellipse);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (!ellipse.IsValid)
                {
                    return null;
                }
            }
            return new CcEllipseCurve(ellipse, new CcPoint(ellipse.StartPoint),
                new CcPoint(ellipse.EndPoint), CcGlobals.NewEdgeId());
        }
        /// <summary>
        /// Validates every argument before the ellipse is built, so a semi-axis that fails the
        /// positive-double check makes this return null instead of reaching the CcEllipse
        /// constructor.
        /// </summary>
        public static CcEllipseCurve Create(CcPlane plane, CcPoint3d origin,
            double semiaxisX, double semiaxisY)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Ellipse, nameof(Create), null);
                CcMessageLog.ValidateCcPlane(nameof(plane), plane);
                CcMessageLog.ValidateCcPoint3d(nameof(origin), origin);
                CcMessageLog.ValidatePositiveDouble(nameof(semiaxisX), semiaxisX);
                CcMessageLog.ValidatePositiveDouble(nameof(semiaxisY), semiaxisY);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (!plane.IsValid || !origin.IsValid || !CcSettings.IsValidPositiveDouble(semiaxisX)
                    || !CcSettings.IsValidPositiveDouble(semiaxisY))
                {
                    return null;
                }
            }
            return Create(new CcEllipse(plane, origin, semiaxisX, semiaxisY), false);
        }
        /// <summary>
        /// Same checks as the overload above, but without an explicit origin; the centre is
        /// whatever that CcEllipse constructor chooses.
        /// </summary>
        public static CcEllipseCurve Create(CcPlane plane,
            double semiaxisX, double semiaxisY)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Ellipse, nameof(Create), null);
                CcMessageLog.ValidateCcPlane(nameof(plane), plane);
                CcMessageLog.ValidatePositiveDouble(nameof(semiaxisX), semiaxisX);
                CcMessageLog.ValidatePositiveDouble(nameof(semiaxisY), semiaxisY);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (!plane.IsValid || !CcSettings.IsValidPositiveDouble(semiaxisX)
                    || !CcSettings.IsValidPositiveDouble(semiaxisY))
                {
                    return null;
                }
            }
            return Create(new CcEllipse(plane, semiaxisX, semiaxisY), false);
        }
        /// <summary>
        /// Public entry for an existing ellipse; it passes initLog true because no log entry has
        /// been opened yet for this call.
        /// </summary>
        public static CcEllipseCurve Create(CcEllipse ellipse)
        {
            return Create(ellipse, true);
        }
        /// <summary>
        /// Builds a new curve from another curve's ellipse, with fresh vertices and a new id, so
        /// the result shares no vertex objects with the source. DuplicateCurve goes through the
        /// copy constructor instead.
        /// </summary>
        public static CcEllipseCurve Create(CcEllipseCurve ellipseCurve)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Ellipse, nameof(Create), null);
                CcMessageLog.ValidateOtherObject(nameof(ellipseCurve), ellipseCurve);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (ellipseCurve == null || !ellipseCurve.IsValid)
                {
                    return null;
                }
            }
            return Create(ellipseCurve.Ellipse, false);
        }
        #endregion constructor
        #region properties
        public CcEllipse Ellipse { get; internal set; }

        /// <summary>
        /// The semi-axes are read from the ellipse without a validity check, unlike the properties
        /// below.
        /// </summary>
        public double SemiaxisX => Ellipse.SemiaxisX;
        public double SemiaxisY => Ellipse.SemiaxisY;
        #endregion properties
        #region public override properties
        /// <summary>
        /// The setter casts, so assigning a value of any type other than CcEllipse throws
        /// InvalidCastException.
        /// </summary>
        public override ITransformableGeometry UnderlyingGeometry
        {
            get => Ellipse;
            protected set => Ellipse = (CcEllipse)value;
        }

        public override CcCurveType CurveType { get => CcCurveType.Ellipse; }
        public override int Degree => 2;
        /// <summary>
        /// Domain and the point and tangent properties below return Unset values for an invalid
        /// curve, so callers must check IsValid before using their numbers.
        /// </summary>
        public override CcInterval Domain => IsValid ? Ellipse.Domain : CcInterval.Unset;
        /// <summary>
        /// Always reported as closed; accordingly, CreateLCSs places no frame at the end parameter.
        /// </summary>
        public override bool IsClosed { get => true; }
        public override CcPlane Plane => IsValid ? Ellipse.Plane : CcPlane.Unset;
        public override CcPoint3d PointAtEnd => IsValid ? Ellipse.EndPoint : CcPoint3d.Unset;
        public override CcPoint3d PointAtMid => IsValid ? Ellipse.MidPoint : CcPoint3d.Unset;
        public override CcPoint3d PointAtStart => IsValid ? Ellipse.StartPoint : CcPoint3d.Unset;
        public override CcVector3d TangentAtEnd => IsValid ? Ellipse.TangentAt(Domain.T1) : CcVector3d.Unset;
        public override CcVector3d TangentAtStart => IsValid ? Ellipse.TangentAt(Domain.T0) : CcVector3d.Unset;
        #endregion public override properties
        #region public override methods
        /// <summary>
        /// Returns an elliptic arc, not an ellipse, over [t1, t2] on the same plane and semi-axes.
        /// With Domain [0, 6.28], t1 = 1 and t2 = 2 give an arc from 1 to 2, t1 = 3 and t2 = 2
        /// return null, and t1 = t2 passes the check as a zero-length interval. The result gets new
        /// vertices and a new id through the internal arc constructor.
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
        /// Returns null for an invalid ellipse before any brep is built; otherwise it fills a new
        /// CcCurveBrep through UpdateBrep, which for this type always returns true.
        /// </summary>
        internal override CcBrep CreateBrep()
        {
            if (!Ellipse.IsValid)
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
        /// Expects a CcCurveBrep. The bounding box and length are skipped when the matching
        /// CcGlobals.FastMode flag is set, which leaves those brep fields as they were; the
        /// centroid, the tangent at the domain midpoint and the plane are always written.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            CcCurveBrep curveBrep = brep as CcCurveBrep;
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
            {
                curveBrep.BoundingBox = Ellipse.GetBoundingBox(true);
            }
            curveBrep.Centroid = Ellipse.MidPoint;
            curveBrep.TangentAtCentroid = Ellipse.TangentAt(Domain.Mid);
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                curveBrep.Length = Ellipse.Length;
            }
            curveBrep.Plane = Ellipse.Plane;
            return true;
        }
        /// <summary>
        /// Returns null for an invalid curve; otherwise it copies through the private constructor.
        /// </summary>
        public override CcCurve DuplicateCurve()
        {
            if (!IsValid)
            {
                return null;
            }
            return new CcEllipseCurve(this);
        }

        /// <summary>
        /// Returns NaN both when the ellipse is invalid and when FastMode has NoLength, so a NaN
        /// result does not tell which case applied. This overload returns Circumference, while the
        /// tolerance overload below returns Length.
        /// </summary>
        public override double GetLength()
        {
            if (!Ellipse.IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                return double.NaN;
            }
            return Ellipse.Circumference;
        }

        /// <summary>
        /// Same guards as GetLength(); the value comes from Ellipse.Length, the same property
        /// UpdateBrep stores.
        /// </summary>
        public override double GetLength(double fractionalTolerance)
        {
            if (!Ellipse.IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                return double.NaN;
            }
            return Ellipse.Length;
        }
        /// <summary>
        /// An ellipse is never reported as an arc, and below never as linear, whatever the
        /// tolerance.
        /// </summary>
        public override bool IsArc(double tolerance)
        {
            return false;
        }
        /// <summary>
        /// Rejects an invalid curve, an invalid plane or a negative tolerance before asking the
        /// ellipse; a tolerance of 0 is allowed.
        /// </summary>
        public override bool IsInPlane(CcPlane testPlane, double tolerance)
        {
            if (!IsValid || !testPlane.IsValid || tolerance < 0.0)
            {
                return false;
            }
            return Ellipse.IsInPlane(testPlane, tolerance);
        }
        public override bool IsLinear(double tolerance)
        {
            return false;
        }
        /// <summary>
        /// Any valid ellipse counts as planar, whatever the tolerance.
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
            return Ellipse.NormalAt(t);
        }
        public override CcPoint3d PointAt(double t)
        {
            if (!IsValid)
            {
                return CcPoint3d.Unset;
            }
            return Ellipse.PointAt(t);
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
            return Ellipse.ParameterAtLength(length);
        }
        public override CcVector3d TangentAt(double t)
        {
            if (!IsValid)
            {
                return CcVector3d.Unset;
            }
            return Ellipse.TangentAt(t);
        }
        /// <summary>
        /// Reverses the ellipse held in a local and then assigns it back, so the Ellipse property
        /// ends up holding the reversed geometry.
        /// </summary>
        protected override void DoReverse()
        {
            CcEllipse ellipse = Ellipse;
            ellipse.Reverse();
            Ellipse = ellipse;
        }
        /// <summary>
        /// plane is set to Unset first, so it has a defined value on the false path.
        /// </summary>
        public override bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            plane = CcPlane.Unset;
            if (!IsValid)
            {
                return false;
            }
            plane = Ellipse.Plane;
            return true;
        }
        /// <summary>
        /// With createNewEndPoints true, the NURBS curve gets duplicated vertices; with false, this
        /// curve's own vertex objects are passed, so both curves refer to the same vertices.
        /// </summary>
        public override CcNurbsCurve ToCcNurbsCurve(bool createNewEndPoints)
        {
            if (createNewEndPoints)
            {
                return CcNurbsCurve.Create(Ellipse.ToNurbsCurve(),
                    VertexAtStart.DuplicatePoint(), VertexAtEnd.DuplicatePoint());
            }
            return CcNurbsCurve.Create(Ellipse.ToNurbsCurve(), VertexAtStart, VertexAtEnd);
        }
        /// <summary>
        /// Both methods go through the public Create(CcEllipse), so the result is validated, gets
        /// new vertices and a new id, and is null when the moved or offset ellipse is invalid.
        /// </summary>
        public override CcCurve CopyParallel(CcVector3d vec)
        {
            return Create(Ellipse.CopyParallel(vec));
        }
        public override CcCurve Offset(double offset)
        {
            return Create(Ellipse.Offset(offset));
        }
        #endregion public override methods
        #region protected override methods
        /// <summary>
        /// Returns an empty box for an invalid curve; accurate is passed through to the ellipse.
        /// </summary>
        public override CcBoundingBox GetBoundingBox(bool accurate)
        {
            if (!IsValid)
            {
                return CcBoundingBox.Empty;
            }
            return Ellipse.GetBoundingBox(accurate);
        }
        protected override bool GetIsValid()
        {
            var _ = Ellipse;
            return Ellipse.IsValid;
        }
        /// <summary>
        /// Logs the plane and semi-axis checks. The values come from the properties, so an invalid
        /// curve is checked with Plane as Unset.
        /// </summary>
        protected override void ValidateObject()
        {
            CcMessageLog.ValidateCcPlane(nameof(Plane), Plane);
            CcMessageLog.ValidatePositiveDouble(nameof(SemiaxisX), SemiaxisX);
            CcMessageLog.ValidatePositiveDouble(nameof(SemiaxisY), SemiaxisY);
        }
        /// <summary>
        /// Builds frames at the start vertex and at 1/4, 1/2 and 3/4 of the domain, each with the
        /// tangent as its X input (negated when OrientationReversed) and VectorV3 as its Z input;
        /// for Domain [0, 4] they sit at 0, 1, 2 and 3. A frame that comes back null or invalid is
        /// left out, so the list can hold fewer than four. An invalid VectorV3 sets LCSs to null.
        /// </summary>
        protected override void CreateLCSs(CcBeam1dProperties beamProperties)
        {
            if (beamProperties.VectorV3.IsValid)
            {
                CcCoordinateSystem c0 = CcCoordinateSystem.CreateFromXZ(VertexAtStart.Location,
                    beamProperties.OrientationReversed ? -TangentAtStart : TangentAtStart,
                    beamProperties.VectorV3);
                double mid = Domain.T0 + Domain.Length * 0.25;
                CcCoordinateSystem c1 = CcCoordinateSystem.CreateFromXZ(PointAt(mid),
                    beamProperties.OrientationReversed ? -TangentAt(mid) : TangentAt(mid),
                    beamProperties.VectorV3);
                mid = Domain.T0 + Domain.Length * 0.5;
                CcCoordinateSystem c2 = CcCoordinateSystem.CreateFromXZ(PointAt(mid),
                    beamProperties.OrientationReversed ? -TangentAt(mid) : TangentAt(mid),
                                        beamProperties.VectorV3);
                mid = Domain.T0 + Domain.Length * 0.75;
                CcCoordinateSystem c3 = CcCoordinateSystem.CreateFromXZ(PointAt(mid),
                    beamProperties.OrientationReversed ? -TangentAt(mid) : TangentAt(mid),
                                        beamProperties.VectorV3);
                beamProperties.LCSs = new List<CcCoordinateSystem>(4);
                if (c0 != null && c0.IsValid)
                {
                    beamProperties.LCSs.Add(c0);
                }
                if (c1 != null && c1.IsValid)
                {
                    beamProperties.LCSs.Add(c1);
                }
                if (c2 != null && c2.IsValid)
                {
                    beamProperties.LCSs.Add(c2);
                }
                if (c3 != null && c3.IsValid)
                {
                    beamProperties.LCSs.Add(c3);
                }
            }
            else
            {
                beamProperties.LCSs = null;
            }
        }
        #endregion protected override methods
        #region public override object methods
        /// <summary>
        /// Uses the invariant culture so the semi-axes always print with a dot as the decimal
        /// separator, for example "Ellipse curve 7  (3, 4, (SemiaxisX=2.5, SemiaxisY=1))" for id 7
        /// and vertex ids 3 and 4.
        /// </summary>
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Ellipse curve {0}  ({1}, {2}, (SemiaxisX={3}, SemiaxisY={4}))",
                                                               Id, VertexAtStart.Id, VertexAtEnd.Id, SemiaxisX, SemiaxisY);
        }
        #endregion public override object methods
    }
}
