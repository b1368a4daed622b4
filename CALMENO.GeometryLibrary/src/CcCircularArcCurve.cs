/*
 * Wraps a CcCircularArc as an edge between two CcPoint vertices. Points, tangents, length,
 * approximation and bounds are delegated to the arc, and most return Unset, NaN, an empty box or
 * false when the curve is not valid. The static Create overloads check their input through
 * CcMessageLog when it is active, or through IsValid checks otherwise. They return null on
 * failure, and most end in Create(CcCircularArc, bool, ...), which gives the curve a new edge id.
 * CreateLCSs places beam coordinate frames along the arc for CcBeam1dProperties.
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
    /// Represents a circular arc curve. The underlying geometry of this curve is the <see cref="CcCircularArc"/>.
    /// </summary>
    public sealed class CcCircularArcCurve : CcSimpleCurve
    {
        #region public override methods
        public override int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            return CircularArc.ApproximationSegmentsCount(smoothingQuality);
        }

        public override CcPoint3d[] Approximate(int numSegments, bool reversed = false)
        {
            return CircularArc.Approximate(numSegments, reversed);
        }
        #endregion public override methods

        #region internal override methods
        /// <summary>
        /// Delegates to the arc with the same segment count the caller chose.
        /// </summary>
        internal override Vector3h[] Normals3h(int numSegments)
        {
            return CircularArc.Normals3h(numSegments);
        }
        #endregion internal override methods

        #region constructor
        /// <summary>
        /// Makes new vertices at the arc's ends, so this curve shares no vertex with any other
        /// curve.
        /// </summary>
        public CcCircularArcCurve(CcCircularArc circularArc)
            : this(circularArc, new CcPoint(circularArc.StartPoint), new CcPoint(circularArc.EndPoint), CcGlobals.NewEdgeId())
        {
        }

        public CcCircularArcCurve(CcCircularArc circularArc, CcPoint startVertex, CcPoint endVertex)
            : this(circularArc, startVertex, endVertex, CcGlobals.NewEdgeId())
        {
        }

        /// <summary>
        /// A null params array is passed on as null rather than as an empty list.
        /// </summary>
        public CcCircularArcCurve(CcCircularArc circularArc, CcPoint startVertex, CcPoint endVertex,
            int id, params CcGeometryBase[] parentSurfacesIds)
            : this(circularArc, startVertex, endVertex, id, parentSurfacesIds != null ? parentSurfacesIds.ToList() : null)
        {
        }

        public override int T3dDegree { get; internal set; } = 2;

        public CcCircularArcCurve(CcCircularArc circularArc, CcPoint startVertex, CcPoint endVertex,
            int id, IEnumerable<CcGeometryBase> parentSurfacesIds = null)
            : base(startVertex, endVertex, id, parentSurfacesIds)
        {
            // If either vertex is null, CcCircularArc.Unset is used instead of the given arc.
            if (startVertex == null || endVertex == null)
            {
                CircularArc = CcCircularArc.Unset;
            }
            else
            {
                CircularArc = circularArc;
            }
            // Runs after CircularArc is assigned, so it sees the arc chosen above.
            CreateGeometry();
        }

        /// <summary>
        /// Used only by DuplicateCurve and Duplicate, both of which first check IsValid.
        /// </summary>
        private CcCircularArcCurve(CcCircularArcCurve curve) : base(curve)
        {
            CircularArc = curve.CircularArc;
        }

        /// <summary>
        /// Validates the arc (through the log when it is active) and creates the curve with the
        /// given end vertices, or new ones at the arc ends when they are null.
        /// </summary>
        public static CcCircularArcCurve Create(CcCircularArc circularArc, bool initLog, CcPoint startVertex = null, CcPoint endVertex = null)
        {
            // There are two validation paths. With the log active, problems are recorded in the
            // log, and initLog decides whether this call starts a new log entry; overloads that
            // have already started one pass false so their messages stay together. Without the
            // log, only IsValid is checked.
            if (CcMessageLog.Active)
            {
                if (initLog)
                {
                    CcMessageLog.Init(0, CcCurveType.CircularArc, nameof(Create), null);
                }
                CcMessageLog.ValidateCcCircularArc(nameof(circularArc), circularArc);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (!circularArc.IsValid)
                {
                    return null;
                }
            }
            // Null vertices are replaced by new ones at the arc's ends. Given vertices are used as
            // they are and are not checked against the arc's end points.
            return new CcCircularArcCurve(circularArc, startVertex ?? new CcPoint(circularArc.StartPoint),
                endVertex ?? new CcPoint(circularArc.EndPoint), CcGlobals.NewEdgeId());
        }

        /// <summary>
        /// Creates the arc through three points.
        /// </summary>
        public static CcCircularArcCurve Create(CcPoint3d startPoint, CcPoint3d pointOnInterior, CcPoint3d endPoint)
        {
            // The three points are checked one by one here. The arc built from them is checked
            // again in the inner Create, which passes false so the log started here is kept.
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.CircularArc, nameof(Create), null);
                CcMessageLog.ValidateCcPoint3d(nameof(startPoint), startPoint);
                CcMessageLog.ValidateCcPoint3d(nameof(pointOnInterior), pointOnInterior);
                CcMessageLog.ValidateCcPoint3d(nameof(endPoint), endPoint);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            return Create(new CcCircularArc(startPoint, pointOnInterior, endPoint), false);
        }

        /// <summary>
        /// Creates the arc through three points, ending at the given vertices so that it shares
        /// them with its neighbours.
        /// </summary>
        public static CcCircularArcCurve Create(CcPoint startVertex, CcPoint3d pointOnInterior, CcPoint endVertex)
        {
            // Both vertices must be non-null, since their Locations are read before any check.
            // This overload passes true, so it starts a new log entry itself.
            return Create(new CcCircularArc(startVertex.Location, pointOnInterior, endVertex.Location), true, startVertex, endVertex);
        }

        /// <summary>
        /// Creates the arc in a plane, centred at the plane origin, from angle 0 to the given angle.
        /// </summary>
        public static CcCircularArcCurve Create(CcPlane plane, double radius, double angleRadians)
        {
            // The radius must be a valid positive number and the angle must pass the arc-angle
            // check, whichever validation path runs.
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.CircularArc, nameof(Create), null);
                CcMessageLog.ValidateCcPlane(nameof(plane), plane);
                CcMessageLog.ValidatePositiveDouble(nameof(radius), radius);
                CcMessageLog.ValidateArcAngle(nameof(angleRadians), angleRadians);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (!plane.IsValid || !CcSettings.IsValidPositiveDouble(radius) || !CcAngle.IsValidArcAngle(angleRadians))
                {
                    return null;
                }
            }
            return Create(new CcCircularArc(plane, radius, angleRadians), false);
        }

        /// <summary>
        /// Creates a zero-radius arc at a point (the degenerate edge of a revolution whose
        /// profile touches the axis).
        /// </summary>
        public static CcCircularArcCurve Create(CcPoint3d point, double angleRadians)
        {
            // Only the point is checked; the angle goes to the arc unchecked, and no log is used.
            if (!point.IsValid)
            {
                return null;
            }
            var arc = new CcCircularArc(point, angleRadians);
            // The two ends are separate CcPoint objects at the same location.
            return new CcCircularArcCurve(arc, new CcPoint(point), new CcPoint(point), CcGlobals.NewEdgeId());
        }

        /// <summary>
        /// Creates a zero-radius arc at a vertex; both ends of the curve are that vertex.
        /// </summary>
        public static CcCircularArcCurve Create(CcPoint vertex, double angleRadians)
        {
            if (vertex == null || !vertex.Location.IsValid)
            {
                return null;
            }
            var arc = new CcCircularArc(vertex.Location, angleRadians);
            // The same vertex object is used at both ends, so this edge shares one vertex with
            // itself.
            return new CcCircularArcCurve(arc, vertex, vertex, CcGlobals.NewEdgeId());
        }

        public static CcCircularArcCurve Create(CcCircularArc circularArc)
        {
            return Create(circularArc, true);
        }

        /// <summary>
        /// Copies another curve's arc into a new curve with new end vertices and a new id, so the
        /// result shares no vertices with its source.
        /// </summary>
        public static CcCircularArcCurve Create(CcCircularArcCurve circularArcCurve)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.CircularArc, nameof(Create), null);
                CcMessageLog.ValidateOtherObject(nameof(circularArcCurve), circularArcCurve);
                if (CcMessageLog.HasErrors)
                {
                    return null;
                }
            }
            else
            {
                if (circularArcCurve == null || !circularArcCurve.IsValid)
                {
                    return null;
                }
            }
            return Create(circularArcCurve.CircularArc, false);
        }
        #endregion constructor

        #region properties
        public CcCircularArc CircularArc { get; internal set; }
        public double Radius => CircularArc.Radius;
        /// <summary>
        /// Measured from the domain. For example, a domain of [0, π/2] gives π/2 here and 90
        /// degrees from AngleDegrees.
        /// </summary>
        public double AngleRadians => Domain.T1 - Domain.T0;
        public double AngleDegrees => CcAngle.ToDegrees(Domain.T1 - Domain.T0);
        public CcCircle Circle => CircularArc.BaseCurve;
        public CcPoint3d Center => CircularArc.Center;
        #endregion properties

        #region public override properties
        public override ITransformableGeometry UnderlyingGeometry
        {
            get => CircularArc;
            protected set => CircularArc = (CcCircularArc)value;
        }

        public override CcCurveType CurveType => CcCurveType.CircularArc;
        public override int Degree => 2;
        public override CcPlane Plane => IsValid ? CircularArc.Plane : CcPlane.Unset;
        public override CcPoint3d PointAtEnd => IsValid ? CircularArc.EndPoint : CcPoint3d.Unset;
        public override CcPoint3d PointAtMid => IsValid ? CircularArc.MidPoint : CcPoint3d.Unset;
        public override CcPoint3d PointAtStart => IsValid ? CircularArc.StartPoint : CcPoint3d.Unset;
        public override CcVector3d TangentAtEnd => IsValid ? CircularArc.TangentAt(Domain.T1) : CcVector3d.Unset;
        public override CcVector3d TangentAtStart => IsValid ? CircularArc.TangentAt(Domain.T0) : CcVector3d.Unset;
        /// <summary>
        /// Unset whenever the arc is not valid, so the properties above that read Domain depend on
        /// the arc being valid.
        /// </summary>
        public override CcInterval Domain => CircularArc.IsValid ? CircularArc.AngleDomain : CcInterval.Unset;
        #endregion public override properties

        #region public override methods
        public override CcCurve GetTrimmed(double t1, double t2)
        {
            // Both parameters must lie in the domain, with t1 ≤ t2; otherwise the result is null.
            // Equal parameters are not rejected. With a domain of [0, π], calling GetTrimmed(0.5,
            // 1) gives an arc on the same plane and radius over [0.5, 1], with new vertices and a
            // new id.
            if (t1 < Domain.T0 || t2 > Domain.T1 || t1 > t2)
            {
                return null;
            }
            return new CcCircularArcCurve(new CcCircularArc(Plane, Radius, new CcInterval(t1, t2)));
        }

        /// <summary>
        /// Returns null when the arc is not valid. UpdateBrep, as written here, always succeeds.
        /// </summary>
        internal override CcBrep CreateBrep()
        {
            if (!CircularArc.IsValid)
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

        public override bool UpdateBrep(CcBrep brep)
        {
            // The brep must be a CcCurveBrep; any other type makes the cast give null, and the
            // first assignment throws.
            CcCurveBrep curveBrep = brep as CcCurveBrep;
            // The box and the length are skipped under their FastMode flags, so the brep keeps
            // whatever values it already had.
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
            {
                curveBrep.BoundingBox = CircularArc.GetBoundingBox(true);
            }
            // The arc's midpoint and the tangent at the middle parameter stand for the centroid
            // and its tangent.
            curveBrep.Centroid = CircularArc.MidPoint;
            curveBrep.TangentAtCentroid = CircularArc.TangentAt(Domain.Mid);
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                curveBrep.Length = GetLength();
            }
            curveBrep.Plane = CircularArc.Plane;
            return true;
        }

        public override CcCurve DuplicateCurve()
        {
            if (!IsValid)
            {
                return null;
            }
            return new CcCircularArcCurve(this);
        }

        public override double GetLength()
        {
            // Gives NaN, not zero, when the arc is not valid or when the NoLength fast mode is on.
            if (!CircularArc.IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                return double.NaN;
            }
            return CircularArc.Length;
        }

        /// <summary>
        /// The tolerance is ignored because the arc's length is taken directly from the arc.
        /// </summary>
        public override double GetLength(double fractionalTolerance)
        {
            return GetLength();
        }

        /// <summary>
        /// The tolerance is not used; any valid arc counts as an arc, and IsPlanar below follows
        /// the same rule.
        /// </summary>
        public override bool IsArc(double tolerance)
        {
            return IsValid;
        }

        public override bool IsInPlane(CcPlane testPlane, double tolerance)
        {
            if (!IsValid || !testPlane.IsValid || tolerance < 0.0)
            {
                return false;
            }
            // Only the start, middle and end points are tested against the plane.
            if (Math.Abs(testPlane.DistanceTo(CircularArc.StartPoint)) > tolerance)
            {
                return false;
            }
            if (Math.Abs(testPlane.DistanceTo(CircularArc.MidPoint)) > tolerance)
            {
                return false;
            }
            if (Math.Abs(testPlane.DistanceTo(CircularArc.EndPoint)) > tolerance)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only for a very flat arc. A chord no longer than the tolerance gives false. For
        /// example, take radius 1000 and angle 0.01: the chord is about 10 and the midpoint lies
        /// about 0.0125 from it, so a tolerance of 0.1 gives true.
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
            return ls.MinimumDistanceTo(PointAtMid) <= tolerance;
        }

        public override bool IsPlanar(double tolerance)
        {
            return IsValid;
        }

        public override CcVector3d NormalAt(double t)
        {
            return IsValid ? CircularArc.NormalAt(t) : CcVector3d.Unset;
        }

        public override CcPoint3d PointAt(double t)
        {
            return IsValid ? CircularArc.PointAt(t) : CcPoint3d.Unset;
        }

        public override double ParameterAtLength(double length)
        {
            // Returns 0.0 for a curve that is not valid.
            return IsValid ? CircularArc.ParameterAtLength(length) : 0.0;
        }

        public override CcVector3d TangentAt(double t)
        {
            return IsValid ? CircularArc.TangentAt(t) : CcVector3d.Unset;
        }

        protected override void DoReverse()
        {
            // The reversed arc is stored back through the CircularArc setter.
            CcCircularArc a = CircularArc;
            a.Reverse();
            CircularArc = a;
        }

        /// <summary>
        /// The tolerance is not used; the plane comes straight from the arc.
        /// </summary>
        public override bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            plane = CcPlane.Unset;
            if (!IsValid)
            {
                return false;
            }
            plane = CircularArc.Plane;
            return true;
        }

        public override CcNurbsCurve ToCcNurbsCurve(bool createNewEndPoints)
        {
            // True gives the NURBS curve copies of the vertices; false makes it share this curve's
            // vertices.
            if (createNewEndPoints)
            {
                return CcNurbsCurve.Create(CircularArc.ToNurbsCurve(),
                    VertexAtStart.DuplicatePoint(), VertexAtEnd.DuplicatePoint());
            }
            return CcNurbsCurve.Create(CircularArc.ToNurbsCurve(), VertexAtStart, VertexAtEnd);
        }

        public override CcCurve CopyParallel(CcVector3d vec)
        {
            // Goes through Create, so the result is checked, has new vertices and a new id, and is
            // null if the moved arc is not valid.
            return Create(CircularArc.CopyParallel(vec));
        }

        public override CcCurve Offset(double offset)
        {
            return Create(CircularArc.Offset(offset));
        }

        /// <summary>
        /// Does the same as DuplicateCurve, but keeps the arc type so callers need no cast.
        /// </summary>
        public CcCircularArcCurve Duplicate()
        {
            if (!IsValid)
            {
                return null;
            }
            return new CcCircularArcCurve(this);
        }

        public override CcBoundingBox GetBoundingBox(bool accurate)
        {
            // Gives an empty box, not Unset, for a curve that is not valid.
            if (!IsValid)
            {
                return CcBoundingBox.Empty;
            }
            return CircularArc.GetBoundingBox(accurate);
        }
        #endregion public override methods

        #region protected override methods
        protected override bool GetIsValid()
        {
            return CircularArc.IsValid;
        }

        protected override void ValidateObject()
        {
            CcMessageLog.ValidateCcCircularArc(nameof(CircularArc), CircularArc);
        }

        protected override void CreateLCSs(CcBeam1dProperties beamProperties)
        {
            // Leaves LCSs null rather than an empty list.
            if (!beamProperties.VectorV3.IsValid)
            {
                // Without a valid VectorV3 the frames cannot be oriented.
                beamProperties.LCSs = null;
                return;
            }
            // Frames at the start, at each third of a long arc (or the middle of a short one) and
            // at the end.
            var parameters = new List<double> { Domain.T0 };
            // A sweep of π or less gets three frames. A longer one gets four; for example, a
            // domain of [0, 3π/2] gives parameters 0, π/2, π and 3π/2.
            if (Domain.Length <= Math.PI)
            {
                parameters.Add(Domain.Mid);
            }
            else
            {
                parameters.Add(Domain.T0 + Domain.Length / 3d);
                parameters.Add(Domain.T0 + Domain.Length / 3d * 2d);
            }
            parameters.Add(Domain.T1);
            var LCSs = new List<CcCoordinateSystem>(parameters.Count);
            foreach (double t in parameters)
            {
                // Reversed orientation flips the tangent, so each frame's x-axis runs against the
                // direction in which the parameter grows.
                CcVector3d tangent = beamProperties.OrientationReversed ? -TangentAt(t) : TangentAt(t);
                CcCoordinateSystem c = CcCoordinateSystem.CreateFromXZ(PointAt(t), tangent, beamProperties.VectorV3);
                // Frames that cannot be built are skipped, so the list may hold fewer frames than
                // there are parameters.
                if (c != null && c.IsValid)
                {
                    LCSs.Add(c);
                }
            }
            beamProperties.LCSs = LCSs;
        }
        #endregion protected override methods

        public override string ToString()
        {
            // The invariant culture keeps the decimal point the same everywhere. For example:
            // "Circular arc 5  (1, 2, (Angle=90, Radius=2.5))".
            return string.Format(CultureInfo.InvariantCulture, "Circular arc {0}  ({1}, {2}, (Angle={3}, Radius={4}))",
                                 Id, VertexAtStart.Id, VertexAtEnd.Id, AngleDegrees, Radius);
        }
    }
}
