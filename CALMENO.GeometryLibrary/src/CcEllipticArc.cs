/*
 * Represents an elliptic arc as a plane whose origin is the centre, two semiaxes along the plane's
 * axes, and an interval of angles in radians. Point, normal and tangent queries check that the
 * angle lies in the interval, then hand it to a full ellipse that BaseCurve builds on each call.
 * Validity is computed lazily: constructors, the angle setters and Transform set NeedToValidate,
 * and the next IsValid read reruns GetIsValid and caches the result. Approximate samples the
 * interval evenly, one by one below 248 segments and with Parallel.For from 248 up. GetLength and
 * GetBoundingBox are built on these sampled points.
 */
using CALMENO.GeometryLibrary.Interfaces;
using OpenTK;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CALMENO.GeometryLibrary
{
    public struct CcEllipticArc : IEquatable<CcEllipticArc>, IEpsilonEquatable<CcEllipticArc>, IValidated, ITransformableGeometry
    {
        /// <summary>
        /// The origin of this plane is the centre (see Center), and Transform treats
        /// PointAt(_semiaxisX, 0) and PointAt(0, _semiaxisY) as the ends of the two semiaxes.
        /// </summary>
        internal CcPlane _plane;
        internal double _semiaxisX;
        internal double _semiaxisY;
        /// <summary>
        /// Angles in radians in the plane. GetIsValid requires 0 &lt;= T0 &lt;= T1 &lt;= 2π, so a
        /// domain such as [π, 3π/2] is valid and [-0.1, 1] is not.
        /// </summary>
        internal CcInterval _angleDomain;

        /// <summary>
        /// Cached result of GetIsValid. It means something only while NeedToValidate is false, and
        /// it is read only through IsValid.
        /// </summary>
        private bool _isValid;

        #region Normal Vectors

        /// <summary>
        /// Turns the quality setting into a segment count with the same rule Approximate uses, so
        /// normals and approximation points can be paired index by index.
        /// </summary>
        internal Vector3h[] Normals3h(SmoothingQuality smoothingQuality)
        {
            if (!IsValid)
                return null;

            int numSegments = ApproximationSegmentsCount(smoothingQuality);
            return Normals3h(numSegments);
        }
        /// <summary>
        /// Returns numSegments + 1 normals at evenly spaced angles. For example, 4 segments over
        /// [0, π] give normals at 0, π/4, π/2, 3π/4 and π. If any single normal is invalid, the
        /// whole result is null, so a partial array is never returned.
        /// </summary>
        internal Vector3h[] Normals3h(int numSegments)
        {
            if (!IsValid || numSegments <= 0)
                return null;

            List<Vector3h> normals = new List<Vector3h>();

            double angleStep = Angle / (double)numSegments;

            CcVector3d firstVec = NormalAt(_angleDomain.T0);
            if (!firstVec.IsValid)
                return null;

            normals.Add(firstVec.ToVector3h());

            for (int i = 1; i < numSegments; i++)
            {
                CcVector3d divVec = NormalAt(_angleDomain.T0 + (i * angleStep));
                if (divVec.IsValid)
                    normals.Add(divVec.ToVector3h());
                else
                    return null;
            }

            // The last normal is taken at T1 itself and not at T0 + n·step, because rounding could
            // put that sum just past T1, where NormalAt returns Unset.
            CcVector3d lastVec = NormalAt(_angleDomain.T1);
            if (!lastVec.IsValid)
                return null;

            normals.Add(lastVec.ToVector3h());

            return normals.ToArray();
        }

        #endregion

        #region Approximation

        /// <summary>
        /// Scales the per-full-turn segment factor by the fraction of a turn the arc covers and
        /// rounds up. For example, a factor of 64 and an Angle of π give ceil(64·π/2π) = 32. A
        /// zero-angle arc gives 0, and then Approximate returns null.
        /// </summary>
        public int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            if (!IsValid)
                return 0;

            double fac = SmoothingFactor.ConstantCurvature(smoothingQuality);
            return (int)Math.Ceiling(fac * this.Angle / CcAngle.DoublePI);
        }

        public CcPoint3d[] Approximate(SmoothingQuality smoothingQuality, bool reversed = false)
        {
            if (!IsValid)
                return null;

            int numSegments = ApproximationSegmentsCount(smoothingQuality);
            return Approximate(numSegments, reversed);
        }

        /// <summary>
        /// Both branches return numSegments + 1 points from start to end, or from end to start when
        /// reversed. Only the scheduling differs between them.
        /// </summary>
        public CcPoint3d[] Approximate(int numSegments, bool reversed = false)
        {
            return numSegments < 248 ? ApproximateSequential(numSegments, reversed) : ApproximateParallel(numSegments, reversed);
        }

        /// <summary>
        /// The two end points come from StartPoint and EndPoint, and only the interior angles go
        /// through PointAt. For example, with 3 segments and reversed set, the order is EndPoint,
        /// angle index 2, angle index 1, StartPoint. Any invalid interior point makes the result
        /// null.
        /// </summary>
        public CcPoint3d[] ApproximateSequential(int numSegments, bool reversed = false)
        {
            if (!IsValid || numSegments <= 0)
                return null;

            List<CcPoint3d> points = new List<CcPoint3d>();

            double angleStep = Angle / (double)numSegments;

            if (reversed)
                points.Add(EndPoint);
            else
                points.Add(StartPoint);

            // These three values run the interior loop from 1 up to numSegments - 1, or from
            // numSegments - 1 down to 1 when reversed, so the ends are never sampled twice.
            int startIndex = reversed ? numSegments - 1 : 1;
            Predicate<int> condition = (index) => reversed ? index > 0 : index < numSegments;
            int step = reversed ? -1 : 1;

            for (int i = startIndex; condition(i); i += step)
            {
                double angle = _angleDomain.T0 + (i * angleStep);
                CcPoint3d pt = PointAt(angle);
                if (pt.IsValid)
                    points.Add(pt);
                else
                    return null;
            }

            if (reversed)
                points.Add(StartPoint);
            else
                points.Add(EndPoint);

            return points.ToArray();
        }
        /// <summary>
        /// Each index is sampled on its own and stored under its angle as the key. Sorting by that
        /// key afterwards restores the order along the arc, descending when reversed. Any failed
        /// sample makes the result null.
        /// </summary>
        public CcPoint3d[] ApproximateParallel(int numSegments, bool reversed = false)
        {
            if (!IsValid || numSegments <= 0)
                return null;

            // Workers only ever set this flag to false, so concurrent writes cannot leave it true
            // once any sample has failed.
            bool res = true;

            double angleDiff = Angle / (double)numSegments;

            // The dictionary is sized for numSegments + 1 entries, one per sampled angle.
            ConcurrentDictionary<double, CcPoint3d> cDict =
                new ConcurrentDictionary<double, CcPoint3d>(8, numSegments + 1);

            // A lambda inside a struct cannot capture this, so the workers read a local copy of
            // the arc instead.
            CcEllipticArc curve = this;

            Parallel.For(0, numSegments + 1,
                (int i) =>
                {
                    double angle = curve._angleDomain.T0 + i * angleDiff;
                    // Rounding can put the last sample just past T1, where PointAt gives Unset.
                    if (angle > curve._angleDomain.T1)
                        angle = curve._angleDomain.T1;
                    CcPoint3d pt = curve.PointAt(angle);
                    if (pt.IsValid)
                        cDict.TryAdd(angle, pt);
                    else
                        res = false;
                });

            if (!res)
                return null;

            return (reversed ? cDict.OrderByDescending(p => p.Key) : cDict.OrderBy(p => p.Key)).Select(p => p.Value).ToArray();
        }

        #endregion

        #region Get Mesh

        /// <summary>
        /// Uses the global smoothing setting from CcSettings.
        /// </summary>
        public CcCurveMesh CreateCurveMesh(CcCurveMeshLevel level)
        {
            return CreateCurveMesh(CcSettings.SmoothingQuality, level);
        }

        public CcCurveMesh CreateCurveMesh(SmoothingQuality smoothingQuality, CcCurveMeshLevel level)
        {
            return CcCurveMeshCreator.CreateEllipticArcCurveMesh(this, smoothingQuality, level);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Every constructor sets NeedToValidate, so the first IsValid read runs GetIsValid. The
        /// constructors that take a single angle build the domain [0, angle]. A negative angle then
        /// gives T0 &gt; T1, which GetIsValid rejects.
        /// </summary>
        public CcEllipticArc(CcEllipse ellipse, double angleRadians) // 0 / +angle
        {
            _plane = ellipse._plane;
            _semiaxisX = ellipse._semiaxisX;
            _semiaxisY = ellipse._semiaxisY;
            _angleDomain = new CcInterval(0, angleRadians);
            _isValid = false;
            NeedToValidate = true;
        }
        public CcEllipticArc(CcEllipse ellipse, CcInterval angleDomain)
        {
            _plane = ellipse._plane;
            _semiaxisX = ellipse._semiaxisX;
            _semiaxisY = ellipse._semiaxisY;
            _angleDomain = angleDomain;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcEllipticArc(CcPlane plane, double semiaxisX, double semiaxisY, CcInterval angleDomain)
        {
            _plane = plane;
            _semiaxisX = semiaxisX;
            _semiaxisY = semiaxisY;
            _angleDomain = angleDomain;
            _isValid = false;
            NeedToValidate = true;
        }
        public CcEllipticArc(CcPlane plane, double semiaxisX, double semiaxisY, double angleRadians) // 0 / +angle
        {
            _plane = plane;
            _semiaxisX = semiaxisX;
            _semiaxisY = semiaxisY;
            _angleDomain = new CcInterval(0, angleRadians);
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Starts from the world XY plane and moves only its origin to the centre.
        /// </summary>
        public CcEllipticArc(CcPoint3d center, double semiaxisX, double semiaxisY, double angleRadians) // 0 / +angle
        {
            _plane = CcPlane.WorldXY;
            _plane._origin = center;
            _semiaxisX = semiaxisX;
            _semiaxisY = semiaxisY;
            _angleDomain = new CcInterval(0, angleRadians);
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Keeps the orientation of the given plane but replaces its origin with the given centre.
        /// </summary>
        public CcEllipticArc(CcPlane plane, CcPoint3d center, double semiaxisX, double semiaxisY, CcInterval angleDomain)
        {
            _plane = plane;
            _plane._origin = center;
            _semiaxisX = semiaxisX;
            _semiaxisY = semiaxisY;
            _angleDomain = angleDomain;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcEllipticArc(CcPlane plane, CcPoint3d center, double semiaxisX, double semiaxisY, double angleRadians) // 0 / +angle
        {
            _plane = plane;
            _plane._origin = center;
            _semiaxisX = semiaxisX;
            _semiaxisY = semiaxisY;
            _angleDomain = new CcInterval(0, angleRadians);
            _isValid = false;
            NeedToValidate = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Builds a new full ellipse on every call. StartPoint, MidPoint, EndPoint and
        /// Circumference each pay that cost again.
        /// </summary>
        public CcEllipse BaseCurve
        {
            get
            {
                return new CcEllipse(_plane, _semiaxisX, _semiaxisY);
            }
        }

        public CcPlane Plane
        {
            get
            {
                return _plane;
            }
            set
            {
                _plane = value;
            }
        }

        public double SemiaxisX
        {
            get
            {
                return _semiaxisX;
            }
            set
            {
                _semiaxisX = value;
            }
        }
        public double SemiaxisY
        {
            get
            {
                return _semiaxisY;
            }
            set
            {
                _semiaxisY = value;
            }
        }

        public CcPoint3d Center
        {
            get
            {
                return _plane._origin;
            }
            set
            {
                _plane._origin = value;
            }
        }

        /// <summary>
        /// Returns the perimeter of the whole ellipse, whatever the arc's angle domain.
        /// </summary>
        public double Circumference
        {
            get
            {
                return BaseCurve.Length;
            }
        }

        /// <summary>
        /// When the NoLength fast-mode flag is set, this returns NaN, whereas GetLength(false)
        /// returns UnsetDouble under the same flag.
        /// </summary>
        public double Length
        {
            get
            {
                if (CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
                    return double.NaN;

                return this.GetLength(false);
            }
        }

        /// <summary>
        /// Evaluated through BaseCurve, so unlike PointAt there is no domain check here.
        /// </summary>
        public CcPoint3d StartPoint
        {
            get
            {
                return BaseCurve.PointAt(_angleDomain.T0);
            }
        }
        /// <summary>
        /// This is the midpoint in angle. On an ellipse with unequal semiaxes, it generally does
        /// not split the arc length in half.
        /// </summary>
        public CcPoint3d MidPoint
        {
            get
            {
                return BaseCurve.PointAt(_angleDomain.Mid);
            }
        }

        public CcPoint3d EndPoint
        {
            get
            {
                return BaseCurve.PointAt(_angleDomain.T1);
            }
        }

        public CcInterval AngleDomain
        {
            get
            {
                return _angleDomain;
            }
            // Setting the domain, its ends or its length marks the arc for revalidation.
            set
            {
                _angleDomain = value;
                NeedToValidate = true;
            }
        }
        public double StartAngle
        {
            get
            {
                return _angleDomain.T0;
            }
            set
            {
                _angleDomain.T0 = value;
                NeedToValidate = true;
            }
        }
        public double EndAngle
        {
            get
            {
                return _angleDomain.T1;
            }
            set
            {
                _angleDomain.T1 = value;
                NeedToValidate = true;
            }
        }
        public double Angle
        {
            get
            {
                return _angleDomain.Length;
            }
            // Keeps the start angle fixed and moves the end. For example, a domain of [1, 2] with
            // Angle set to 3 becomes [1, 4], which then fails validation because 4 > 2π.
            set
            {
                _angleDomain.T1 = _angleDomain.T0 + value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// The degree properties go through the radian setters, so they also trigger revalidation.
        /// </summary>
        public double StartAngleDegrees
        {
            get
            {
                return CcAngle.ToDegrees(StartAngle);
            }
            set
            {
                StartAngle = CcAngle.ToRadians(value);
            }
        }

        public double EndAngleDegrees
        {
            get
            {
                return CcAngle.ToDegrees(EndAngle);
            }
            set
            {
                EndAngle = CcAngle.ToRadians(value);
            }
        }

        public double AngleDegrees
        {
            get
            {
                return CcAngle.ToDegrees(Angle);
            }
            set
            {
                Angle = CcAngle.ToRadians(value);
            }
        }

        /// <summary>
        /// Reading this property can write _isValid and NeedToValidate.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (NeedToValidate)
                {
                    _isValid = GetIsValid();
                    NeedToValidate = false;
                }

                return _isValid;
            }
        }

        public bool NeedToValidate { get; private set; }

        public bool Is2d
        {
            get
            {
                return _plane.Is2d;
            }
        }

        /// <summary>
        /// True when the angle span is a full turn within ZeroTolerance. The absolute value makes a
        /// span of -2π count as well.
        /// </summary>
        public bool IsEllipse
        {
            get
            {
                return ((Math.Abs(Math.Abs(Angle) - CcAngle.DoublePI) <= CcSettings.ZeroTolerance));
            }
        }

        public static CcEllipticArc Unset
        {
            get
            {
                return new CcEllipticArc(CcPlane.Unset, CcMath.UnsetDouble, CcMath.UnsetDouble, 0.0);
            }
        }
        #endregion

        #region Interface Implementations

        public static bool operator ==(CcEllipticArc a, CcEllipticArc b)
        {
            return a.Equals(b);
        }
        public static bool operator !=(CcEllipticArc a, CcEllipticArc b)
        {
            return !a.Equals(b);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Exact NURBS form: the arc of the same angles on the unit circle of the plane, stretched
        /// by the two semiaxes.
        /// </summary>
        public Rhino.Geometry.NurbsCurve ToNurbsCurve()
        {
            Rhino.Geometry.Plane plane = Plane;
            var arc = new Rhino.Geometry.Arc(new Rhino.Geometry.Circle(plane, 1.0), new Rhino.Geometry.Interval(StartAngle, EndAngle));
            var nurbsCurve = arc.ToNurbsCurve();
            nurbsCurve.Transform(Rhino.Geometry.Transform.Scale(plane, SemiaxisX, SemiaxisY, 1.0));
            return nurbsCurve;
        }

        /// <summary>
        /// Returns an empty box when the arc is invalid or when bounding boxes are switched off,
        /// and a box around the start point for a zero-width domain. Otherwise it boxes a sampled
        /// polyline. For example, 360 segments per turn and an Angle of π/2 give 90 segments, which
        /// is 91 points.
        /// </summary>
        public CcBoundingBox GetBoundingBox(bool accurate)
        {
            if (!IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoBoundingBox))
                return CcBoundingBox.Empty;

            if (AngleDomain.IsSingleton)
                return new CcBoundingBox(StartPoint);

            int numSegments = accurate ? CcSettings.AccurateNumSegments : CcSettings.InaccurateNumSegments;
            return new CcBoundingBox(Approximate((int)Math.Ceiling(numSegments * Angle / CcAngle.DoublePI)).ToList());
        }

        /// <summary>
        /// Gives 0 for a zero-width domain and the ellipse's own circumference for a full turn.
        /// Otherwise it measures the sampled polyline, whose chords make it no longer than the true
        /// arc.
        /// </summary>
        public double GetLength(bool accurate)
        {
            if (!IsValid || CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
                return CcMath.UnsetDouble;

            if (AngleDomain.IsSingleton)
                return 0;

            if (IsEllipse)
                return BaseCurve.GetCircumference();

            int numSegments = accurate ? CcSettings.AccurateNumSegments : CcSettings.InaccurateNumSegments;
            return new CcPolyline(Approximate((int)Math.Ceiling(numSegments * Angle / CcAngle.DoublePI)).ToList()).Length;
        }

        /// <summary>
        /// The parameter is the angle in radians. Angles outside the domain give Unset rather than
        /// points on the rest of the ellipse.
        /// </summary>
        public CcPoint3d PointAt(double t)
        {
            if (!_angleDomain.IncludesParameter(t))
                return CcPoint3d.Unset;

            return BaseCurve.PointAt(t);
        }

        /// <summary>
        /// Maps the fraction length / Length linearly onto the angle domain. For example, half the
        /// Length on [0, π] gives π/2. A NaN Length in fast mode makes the result NaN.
        /// </summary>
        public double ParameterAtLength(double length)
        {

            double t = length / this.Length;
            return _angleDomain.T0 + (t * (_angleDomain.T1 - _angleDomain.T0));
        }

        public CcVector3d NormalAt(double t)
        {
            if (!_angleDomain.IncludesParameter(t))
                return CcVector3d.Unset;

            return BaseCurve.NormalAt(t);
        }
        public CcVector3d TangentAt(double t)
        {
            if (!_angleDomain.IncludesParameter(t))
                return CcVector3d.Unset;

            return BaseCurve.TangentAt(t);
        }

        /// <summary>
        /// Rotation and translation move only the plane; the semiaxes and the angle domain stay as
        /// they are.
        /// </summary>
        public bool Rotate(double angle, CcVector3d axis)
        {
            return _plane.Rotate(angle, axis);
        }

        public bool Rotate(double angle, CcVector3d axis, CcPoint3d point)
        {
            return _plane.Rotate(angle, axis, point);
        }

        public bool Translate(ref CcVector3d delta)
        {
            return _plane.Translate(ref delta);
        }

        /// <summary>
        /// Accepts only uniform scaling. Unequal factors return false and leave the arc unchanged.
        /// </summary>
        public bool Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (scaleFactor.X != scaleFactor.Y || scaleFactor.Y != scaleFactor.Z)
                return false;

            return Scale(scaleCenter, scaleFactor.X);
        }

        /// <summary>
        /// Moves the centre to scaleCenter + f·(origin − scaleCenter) and multiplies both semiaxes
        /// by f. For example, a centre at (2,0,0) scaled by 3 about the origin gets delta (4,0,0)
        /// and ends at (6,0,0). The semiaxes are scaled whatever the translation returns.
        /// </summary>
        public bool Scale(CcPoint3d scaleCenter, double scaleFactor)
        {
            if (scaleFactor <= CcSettings.ZeroTolerance)
                return false;

            CcVector3d delta = (scaleFactor - 1.0) * (_plane.Origin - scaleCenter);
            bool res = _plane.Translate(ref delta);

            _semiaxisX *= scaleFactor;
            _semiaxisY *= scaleFactor;

            return res;
        }

        public bool Transform(ref CcTMatrix tMatrix)
        {
            // The plane and the ends of both semiaxes are transformed; the plane axes are made unit
            // again and the semiaxes become the new distances of those points from the centre.
            CcPoint3d xPoint = _plane.PointAt(_semiaxisX, 0d), yPoint = _plane.PointAt(0d, _semiaxisY);
            if (!_plane.Transform(ref tMatrix) || !xPoint.Transform(ref tMatrix) || !yPoint.Transform(ref tMatrix))
                return false;
            _plane = new CcPlane(_plane._origin, _plane._xAxis, _plane._yAxis);
            // Under a uniform scale by 2, for example, both distances double. The angle domain is
            // kept as it was.
            _semiaxisX = _plane._origin.DistanceTo(xPoint);
            _semiaxisY = _plane._origin.DistanceTo(yPoint);
            NeedToValidate = true;
            return true;
        }

        /// <summary>
        /// Reverses this arc in place. CreateReversed applies the same steps to copies and leaves
        /// this arc untouched.
        /// </summary>
        public void Reverse()
        {
            _plane.Reverse();
            _angleDomain.Reverse();
            // The reversed plane negates the angles, so a full turn keeps the domain within 0..Tau.
            _angleDomain = new CcInterval(_angleDomain.T0 + CcAngle.DoublePI, _angleDomain.T1 + CcAngle.DoublePI);
        }

        public CcEllipticArc CreateReversed()
        {
            CcInterval angleDom = _angleDomain;
            angleDom.Reverse();
            CcPlane plane = _plane;
            plane.Reverse();

            return new CcEllipticArc(plane, _semiaxisX, _semiaxisY, new CcInterval(angleDom.T0 + CcAngle.DoublePI, angleDom.T1 + CcAngle.DoublePI));
        }

        /// <summary>
        /// Returns Unset if either the arc or the vector is invalid. Only the plane is shifted; the
        /// semiaxes and angles are copied as they are.
        /// </summary>
        public CcEllipticArc CopyParallel(CcVector3d vec)
        {
            if (!IsValid || !vec.IsValid)
                return CcEllipticArc.Unset;
            CcPlane plane = _plane.CopyParallel(vec);
            return new CcEllipticArc(plane, _semiaxisX, _semiaxisY, _angleDomain);
        }

        /// <summary>
        /// Adds the same amount to both semiaxes and rejects any offset that would make either one
        /// zero or negative. For example, semiaxes 5 and 3 with offset -2 give 3 and 1, while
        /// offset -3 gives Unset.
        /// </summary>
        public CcEllipticArc Offset(double offset)
        {
            if (offset <= -_semiaxisX || offset <= -_semiaxisY)
                return CcEllipticArc.Unset;

            return new CcEllipticArc(_plane, _semiaxisX + offset, _semiaxisY + offset, _angleDomain);
        }

        // IEquatable
        public bool Equals(CcEllipticArc other)
        {
            return _semiaxisX == other._semiaxisX &&
                _semiaxisY == other._semiaxisY &&
                _plane == other._plane &&
                _angleDomain._t0 == other._angleDomain._t0 &&
                _angleDomain._t1 == other._angleDomain._t1;
        }

        // IEpsilonEquatable<CcEllipticArc>
        public bool EpsilonEquals(CcEllipticArc other)
        {
            return EpsilonEquals(other, CcSettings.ZeroTolerance);
        }
        public bool EpsilonEquals(CcEllipticArc other, double epsilon)
        {
            return CcMath.EpsilonEquals(_semiaxisX, other._semiaxisX, epsilon) &&
                CcMath.EpsilonEquals(_semiaxisY, other._semiaxisY, epsilon) &&
                _plane.EpsilonEquals(other._plane, epsilon) &&
                _angleDomain.EpsilonEquals(other._angleDomain, epsilon);
        }

        /// <summary>
        /// Requires a valid plane, positive semiaxes and a domain within 0..Tau with T0 &lt;= T1.
        /// </summary>
        public bool GetIsValid()
        {
            if (!_plane.IsValid ||
                !CcSettings.IsValidPositiveDouble(_semiaxisX) ||
                !CcSettings.IsValidPositiveDouble(_semiaxisY) ||
                _angleDomain.T0 < 0 ||
                _angleDomain.T0 > _angleDomain.T1 ||
                _angleDomain.T1 > CcAngle.DoublePI)
                return false;

            return true;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// XOR of the hashes of all four components that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return _semiaxisX.GetHashCode() ^
                _semiaxisY.GetHashCode() ^
                _angleDomain.GetHashCode() ^
                _plane.GetHashCode();
        }

        /// <summary>
        /// Any non-CcEllipticArc object, null included, compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is CcEllipticArc && Equals((CcEllipticArc)obj);
        }

        #endregion
    }
}
