using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CALMENO.GeometryLibrary.Interfaces;
using CALMENO.GeometryLibrary.Localization;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Evenly stepping spiral around the plane's normal. Most members treat it as one circle of
    /// _radius with domain 0..2π; only the Approximate methods use pitch and turn count to rise
    /// along the normal.
    /// </summary>
    public struct CcSpiral : IEquatable<CcSpiral>, IEpsilonEquatable<CcSpiral>, IValidated, ITransformableGeometry
    {
        #region Variables
        internal CcPlane _plane;
        internal double _radius;
        internal double _pitch;
        internal double _turnCount;
        private bool _isValid;
        #endregion

        #region Methods

        /// <summary>
        /// Gets normals at the start and end parameter of this curve with Vector3h data type.
        /// If use this method in Grasshopper, normals become easy to manage and same as OpenTK.Vector3h.
        /// </summary>
        /// <returns>Normals at the parameter of an array.</returns>
        internal Vector3h[] Normals3h(SmoothingQuality smoothingQuality)
        {
            if (!IsValid)
            {
                return null;
            }

            // A single segments-per-turn count from the quality setting; the spiral's own size and
            // turn count do not enter it.
            var segmentCount = ApproximationSegmentsCount(smoothingQuality);

            return Normals3h(segmentCount);
        }

        internal Vector3h[] Normals3h(int numSegments)
        {
            if (!IsValid)
            {
                return null;
            }

            if (numSegments <= 0)
            {
                return null;
            }

            var normals = new List<Vector3h>();

            // Angle step for one full turn, e.g. 8 segments give π/4.
            var delta = 2.0 * System.Math.PI / numSegments;

            var n = NormalAt(0.0);
            if (!n.IsValid) return null;
            normals.Add(n.ToVector3h());

            for (int i = 1; i < numSegments; i++)
            {
                n = NormalAt(i * delta);
                if (!n.IsValid) return null;
                normals.Add(n.ToVector3h());
            }

            // The first normal is repeated at the end, so the array holds numSegments + 1 entries
            // and closes the loop.
            n = NormalAt(0.0);
            if (!n.IsValid) return null;
            normals.Add(n.ToVector3h());

            return normals.ToArray();
        }

        public int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            if (!IsValid)
            {
                return 0;
            }

            return SmoothingFactor.ConstantCurvature(smoothingQuality);
        }


        /// <summary>
        /// Approximates this spiral using line segments.
        /// </summary>
        /// <param name="smoothingQuality">How many points on this spiral are used for approximation.</param>
        /// <returns>Approximation points.</returns>
        public CcPoint3d[] Approximate(SmoothingQuality smoothingQuality, bool reversed = false)
        {
            if (!IsValid)
            {
                return null;
            }

            var segmentCount = ApproximationSegmentsCount(smoothingQuality);

            return Approximate(segmentCount, reversed);
        }

        /// <summary>
        /// Approximates this spiral using line segments.
        /// </summary>
        /// <param name="numSegments">How many points on this spiral are used for approximation.</param>
        /// <returns>Approximation points.</returns>
        public CcPoint3d[] Approximate(int numSegments, bool reversed = false)
        {
            // Estimate the cost of this computation
            if (numSegments < 248)
            {
                // Sequential is faster for small computations
                return ApproximateSequential(numSegments, reversed);
            }

            // Parallel is faster for large computations
            return ApproximateParallel(numSegments, reversed);
        }

        /// <summary>
        /// Returns ceil(|turnCount| * numSegments) + 1 points, e.g. 2.5 turns at 8 segments gives
        /// 20 segments and 21 points. A turn count of zero gives zero segments, so t is 0/0 (NaN),
        /// and the result then depends on whether PointAt(NaN) reports as invalid.
        /// </summary>
        public CcPoint3d[] ApproximateSequential(int numSegments, bool reversed = false)
        {
            if (!IsValid)
            {
                return null;
            }

            if (numSegments <= 0)
            {
                return null;
            }

            // Signed, so a negative turn count winds the angle the other way while the rise along
            // the normal stays positive.
            var totalAngle = _turnCount * 2.0 * Math.PI;

            var totalSegments = (int)Math.Ceiling(Math.Abs(_turnCount) * numSegments);

            var points = new List<CcPoint3d>(totalSegments + 1);

            for (int i = 0; i <= totalSegments; i++)
            {
                // With reversed, parameters run from 1 down to 0, so the same points come out in
                // reverse order.
                var t = (double)(reversed ? totalSegments - i : i) / totalSegments;
                var angle = totalAngle * t;

                // Calculate point on the circle at this angle
                var point = PointAt(angle);

                if (!point.IsValid)
                {
                    return null;
                }

                // Add vertical offset based on pitch
                var vertOffset = Math.Abs(_turnCount) * _pitch * t;
                point = point + (_plane.Normal * vertOffset);
                points.Add(point);
            }

            return points.ToArray();
        }

        /// <summary>
        /// Gives the same points as ApproximateSequential, with each index computed independently
        /// across threads.
        /// </summary>
        public CcPoint3d[] ApproximateParallel(int numSegments, bool reversed = false)
        {
            if (!IsValid)
            {
                return null;
            }

            if (numSegments <= 0)
            {
                return null;
            }

            // Get local copies of variables that are referred to inside of a delegate
            var _localTurnCount = _turnCount;
            var _localPitch = _pitch;
            var _localPlane = _plane;

            // Copy of the whole struct so that PointAt can be called inside the delegate.
            var _localCurve = this;

            var totalAngle = _localTurnCount * 2.0 * Math.PI;
            var totalSegments = (int)Math.Ceiling(Math.Abs(_localTurnCount) * numSegments);
            var points = new CcPoint3d[totalSegments + 1];

            // Shared flag; any worker that gets an invalid point resets it through Interlocked,
            // and the whole result becomes null.
            var valid = 1;

            Parallel.For(0,
                totalSegments + 1,
                i =>
                {
                    var t = (double)(reversed ? totalSegments - i : i) / totalSegments;
                    var angle = totalAngle * t;

                    // Calculate point on the circle at this angle
                    var point = _localCurve.PointAt(angle);

                    if (!point.IsValid)
                    {
                        System.Threading.Interlocked.Exchange(ref valid, 0);
                        return;
                    }

                    // Add vertical offset based on pitch
                    var vertOffset = Math.Abs(_localTurnCount) * _localPitch * t;
                    point = point + (_localPlane.Normal * vertOffset);
                    points[i] = point;
                });

            if (valid != 1)
            {
                return null;
            }

            return points;
        }

        /// <summary>
        /// Gets the isoparametric representation as a mesh.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public CcCurveMesh CreateCurveMesh(CcCurveMeshLevel level)
        {
            return CreateCurveMesh(CcSettings.SmoothingQuality, level);
        }

        /// <summary>
        /// Gets the isoparametric representation as a mesh.
        /// </summary>
        public CcCurveMesh CreateCurveMesh(SmoothingQuality smoothingQuality, CcCurveMeshLevel level)
        {
            return CcCurveMeshCreator.CreateSpiralCurveMesh(this, smoothingQuality, level);
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of evenly stepping spiral.
        /// </summary>
        public CcSpiral(double radius, double pitch, double turnCount)
        {
            _plane = CcPlane.WorldXY;
            _radius = radius;
            _pitch = pitch;
            _turnCount = turnCount;
            _isValid = false;

            NeedToValidate = true;
        }

        /// <summary>
        /// Creates a new instance of evenly stepping spiral.
        /// </summary>
        public CcSpiral(CcPlane plane, double radius, double pitch, double turnCount)
        {
            _plane = plane;
            _radius = radius;
            _pitch = pitch;
            _turnCount = turnCount;
            _isValid = false;

            NeedToValidate = true;
        }

        /// <summary>
        /// Creates a new instance of evenly stepping spiral.
        /// </summary>
        public CcSpiral(CcPoint3d center, double radius, double pitch, double turnCount)
        {
            _plane = CcPlane.WorldXY;
            // Only the origin moves; the axes stay those of WorldXY.
            _plane._origin = center;
            _radius = radius;
            _pitch = pitch;
            _turnCount = turnCount;
            _isValid = false;

            NeedToValidate = true;
        }

        /// <summary>
        /// Creates a new instance of evenly stepping spiral.
        /// </summary>
        public CcSpiral(CcCircularArc arc, double pitch, double turnCount)
        {
            _plane = arc._plane;
            _radius = arc._radius;
            _pitch = pitch;
            _turnCount = turnCount;
            _isValid = false;

            NeedToValidate = true;
        }

        /// <summary>
        /// Creates a new instance of evenly stepping spiral.
        /// </summary>
        public CcSpiral(CcPlane plane, CcPoint3d center, double radius, double pitch, double turnCount)
        {
            _plane = plane;
            _radius = radius;
            _pitch = pitch;
            _turnCount = turnCount;

            // The origin is set after the plane, so center overrides the plane's own origin.
            _plane._origin = center;
            _isValid = false;

            NeedToValidate = true;
        }

        /// <summary>
        /// Creates a new instance of evenly stepping spiral.
        /// </summary>
        public CcSpiral(CcPoint3d center, double radius, CcVector3d normal, double pitch, double turnCount)
        {
            _plane = new CcPlane(center, normal);
            _radius = radius;
            _pitch = pitch;
            _turnCount = turnCount;
            _isValid = false;

            NeedToValidate = true;
        }

        #endregion

        #region Properties

        public CcPlane Plane
        {
            get { return _plane; }
            set
            {
                _plane = value;

                NeedToValidate = true;
            }
        }
        public double Radius
        {
            get { return _radius; }
            set
            {
                _radius = value;

                NeedToValidate = true;
            }
        }
        public double Pitch
        {
            get { return _pitch; }
            set
            {
                _pitch = value;

                NeedToValidate = true;
            }
        }
        public double TurnCount
        {
            get { return _turnCount; }
            set
            {
                _turnCount = value;

                NeedToValidate = true;
            }
        }
        public double Diameter
        {
            get { return 2.0 * _radius; }
            set
            {
                _radius = 0.5 * value;

                NeedToValidate = true;
            }
        }
        public CcPoint3d Center
        {
            get { return _plane._origin; }
            set
            {
                _plane._origin = value;

                NeedToValidate = true;
            }
        }
        public CcPoint3d Origin
        {
            get { return _plane._origin; }
            set
            {
                _plane._origin = value;

                NeedToValidate = true;
            }
        }
        public double Circumference
        {
            get { return 2.0 * Math.PI * _radius; }
        }
        public CcVector3d Normal
        {
            get { return _plane.ZAxis; }
        }
        public CcPoint3d[] QuarterPoints // 3d points on x, y, -x, -y
        {
            get
            {
                if (!IsValid)
                {
                    return null;
                }

                return new[]
                {
                       _plane.PointAt(_radius, 0.0),
                       _plane.PointAt(0.0, _radius),
                       _plane.PointAt(-_radius, 0.0),
                       _plane.PointAt(0.0, -_radius)
                    };
            }
        }
        /// <summary>
        /// A helix has no exact NURBS form: the cubic curve interpolates its points at the finest
        /// smoothing quality.
        /// </summary>
        public GShark.Geometry.NurbsCurve ToNurbsCurve()
        {
            var points = new List<GShark.Geometry.Point3>();
            foreach (var p in Approximate(SmoothingQuality.Finest))
                points.Add(new GShark.Geometry.Point3(p.X, p.Y, p.Z));
            return GShark.Fitting.Curve.Interpolated(points, 3);
        }

        public CcBoundingBox BoundingBox
        {
            get
            {
                if (!IsValid)
                {
                    return CcBoundingBox.Empty;
                }
                // Half extent of a circle of this radius on each world axis, radius * sqrt(1 -
                // n_x²) for X and likewise for the others. Pitch and turn count are not included,
                // so this box covers a single circle in the plane.
                double deltaX = _radius * CcMath.SafeHypotenuse(_plane._zAxis._y, _plane._zAxis._z);
                double deltaY = _radius * CcMath.SafeHypotenuse(_plane._zAxis._z, _plane._zAxis._x);
                double deltaZ = _radius * CcMath.SafeHypotenuse(_plane._zAxis._x, _plane._zAxis._y);

                var xMin = _plane._origin._x - deltaX;
                var xMax = _plane._origin._x + deltaX;
                var yMin = _plane._origin._y - deltaY;
                var yMax = _plane._origin._y + deltaY;
                var zMin = _plane._origin._z - deltaZ;
                var zMax = _plane._origin._z + deltaZ;

                return new CcBoundingBox(xMin, yMin, zMin, xMax, yMax, zMax);
            }
        }

        /// <summary>
        /// The sentinel radius marks the value built by Unset.
        /// </summary>
        public bool IsUnset => _plane.IsUnset && _radius == CcMath.UnsetDouble;
        /// <summary>
        /// Validation is cached: every setter and transform sets NeedToValidate, and the first read
        /// recomputes the cache. On a struct copy, the recomputed cache is stored only in that
        /// copy.
        /// </summary>
        public bool IsValid //================================== Validation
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
            get { return _plane.Is2d; }
        }
        public static CcSpiral Unset
        {
            get
            {
                var p = CcPlane.Unset; return new CcSpiral(p, CcMath.UnsetDouble, CcMath.UnsetDouble, CcMath.UnsetDouble);
            }
        }

        /// <summary>
        /// If point is not positioned on the plane of the arc, the method projects the point on the plane first,
        /// then it finds the closest parameter.
        /// 
        /// It means that this method may return inaccurate result. 
        /// It may return the closest parameter for different point on the plane!
        /// 
        /// It is always a good idea to make sure that the test point is on the right plane.
        /// </summary>
        public bool ClosestParameter(CcPoint3d testPoint, out double t)
        {
            t = 0;

            if (!testPoint.IsValid)
            {
                return false;
            }

            var testPointProjected = _plane.PointToPlane(testPoint);

            if (!testPointProjected.IsValid)
            {
                return false;
            }

            // When testPoint is on z axis of the plane then any value of the angle is good hence t = 0
            t = Math.Atan2(testPointProjected._y, testPointProjected._x);

            // Maps Atan2's range (-π, π] onto [0, 2π).
            if (t < 0)
            {
                t = t + CcAngle.DoublePI;
            }

            return true;
        }

        public CcPoint3d ClosestPoint(CcPoint3d testPoint)
        {
            if (!ClosestParameter(testPoint, out var t))
            {
                return CcPoint3d.Unset;
            }

            return PointAt(t);
        }

        public CcVector3d DerivativeAt(int derivative, double t)
        {
            var vecX = Radius; // x component scale
            var vecY = Radius; // y component scale

            // Derivatives of a circle repeat every 4. Math.Abs treats a negative order like a
            // positive one.
            switch (Math.Abs(derivative) % 4)
            {
                case 0:
                    vecX *= Math.Cos(t);
                    vecY *= Math.Sin(t);
                    break;
                case 1:
                    vecX *= -Math.Sin(t);
                    vecY *= Math.Cos(t);
                    break;
                case 2:
                    vecX *= -Math.Cos(t);
                    vecY *= -Math.Sin(t);
                    break;
                case 3:
                    vecX *= Math.Sin(t);
                    vecY *= -Math.Cos(t);
                    break;
            }

            // The result has no component along the normal, so it is in-plane only.
            return vecX * _plane._xAxis + vecY * _plane._yAxis;
        }

        public double GetArea()
        {
            if (!IsValid)
            {
                return CcMath.UnsetDouble;
            }

            return Math.PI * _radius * _radius;
        }

        public CcCircularArc[] GetHalfArcs()
        {
            // half of the arc - from zero to pi
            var arc1 = new CcCircularArc(_plane, _radius, Math.PI);

            // the same arc, but rotated by pi around the z axis
            var arPlane = _plane;
            // The plane is a struct copy, so rotating arPlane leaves _plane unchanged.
            arPlane.Rotate(Math.PI, _plane._zAxis);
            var arc2 = new CcCircularArc(arPlane, _radius, Math.PI);

            return new[] { arc1, arc2 };
        }

        public bool IsInPlane(CcPlane plane)
        {
            return IsInPlane(plane, CcSettings.CoordinateTolerance);
        }

        public bool IsInPlane(CcPlane plane, double tolerance)
        {
            if (Math.Abs(plane.DistanceTo(_plane._origin)) > tolerance)
            {
                return false;
            }

            var qPoints = QuarterPoints;

            if (qPoints == null)
            {
                return false;
            }

            foreach (var pt in qPoints)
            {
                if (Math.Abs(plane.DistanceTo(pt)) > tolerance)
                {
                    return false;
                }
            }

            // Points from Approximate rise along the normal, so a spiral with nonzero pitch and
            // turns fails this test. A turn count of zero can give a null array, and then only the
            // quarter points are tested.
            var apPoints = Approximate(SmoothingQuality.Rawest, false);

            if (apPoints == null)
            {
                return true;
            }

            foreach (var pt in apPoints)
            {
                if (Math.Abs(plane.DistanceTo(pt)) > tolerance)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a point on the spiral evaluated at parameter t.
        /// </summary>
        /// <param name="t">Evaluation parameter.</param>
        /// <returns>Point on the spiral.</returns>
        public CcPoint3d PointAt(double t)
        {
            if (!IsValid)
            {
                return CcPoint3d.Unset;
            }

            var wX = _radius * Math.Cos(t); // position of the point on the plane X
            var wY = _radius * Math.Sin(t); // position of the point on the plane Y

            return _plane.PointAt(wX, wY);
        }

        /// <summary>
        /// For the given length find the corresponding value of the curve parameter.
        /// </summary>
        /// <param name="length">Length coordinate on a curve.</param>
        /// <returns>t curve parameter.</returns>
        public double ParameterAtLength(double length)
        {
            // Length is one circle's circumference, so the parameter scales linearly, e.g. half
            // the length gives π. A zero radius divides by zero.
            var relLength = length / this.Length;

            return relLength * (2.0 * Math.PI);
        }

        public CcVector3d NormalAt(double t)
        {
            if (!IsValid)
            {
                return CcVector3d.Unset;
            }

            return DerivativeAt(0, t).ToUnitVector();
        }

        internal CcVector3d NormalAt(CcPoint3d point)
        {
            if (!IsValid)
            {
                return CcVector3d.Unset;
            }

            // The vector from the origin is not projected onto the plane first, so off-plane
            // points tilt the normal.
            return (point - _plane._origin).ToUnitVector();
        }

        public CcVector3d TangentAt(double t)
        {
            if (!IsValid)
            {
                return CcVector3d.Unset;
            }

            return DerivativeAt(1, t).ToUnitVector();
        }

        /// <summary>
        /// NeedToValidate is not set here, so the cached validity stays as it was.
        /// </summary>
        public bool MoveTo(CcPoint3d newCenter)
        {
            return _plane.MoveTo(newCenter);
        }

        /// <summary>
        /// Reverses spiral plane axes.
        /// </summary>
        public void Reverse()
        {
            _plane.Reverse();
        }

        /// <summary>
        /// Rotates circle plane around base axes - x, y, z.
        /// </summary>
        public bool Rotate(double angle, CcVector3d axis)
        {
            var res = _plane.Rotate(angle, axis);

            // No need to re-validate but nevertheless
            NeedToValidate = true;

            return res && IsValid;
        }

        /// <summary>
        /// Rotates circle plane around base axes - x, y, z.
        /// </summary>
        public bool Rotate(double angle, CcVector3d axis, CcPoint3d point)
        {
            var isValid = _plane.Rotate(angle, axis, point);

            // No need to re-validate but
            NeedToValidate = true;

            return isValid && IsValid;
        }

        public bool Translate(ref CcVector3d delta)
        {
            var isValid = _plane.Translate(ref delta);

            // No need to re-validate but
            NeedToValidate = true;

            return isValid && IsValid;
        }

        public bool Scale(double scale)
        {
            // Zero and negative factors are rejected, so the radius stays positive.
            if (scale <= CcSettings.ZeroTolerance)
            {
                return false;
            }

            _radius *= scale;

            // No need to re-validate but
            NeedToValidate = true;

            return IsValid;
        }

        public bool Scale(CcPoint3d scaleCenter, double scaleFactor)
        {
            if (scaleFactor <= CcSettings.ZeroTolerance)
            {
                return false;
            }

            // Moves the origin from its offset to scaleCenter to scaleFactor times that offset,
            // e.g. offset 2 with factor 3 moves it by 4.
            var vec = (scaleFactor - 1.0) * (_plane.Origin - scaleCenter);

            var isValid = _plane.Translate(ref vec);

            _radius *= scaleFactor;

            // No need to re-validate but
            NeedToValidate = true;

            return IsValid & isValid;
        }

        public bool Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            // Scale transformation
            if (scaleFactor.X == scaleFactor.Y && scaleFactor.Y == scaleFactor.Z)
            {
                return Scale(scaleCenter, scaleFactor.X);
            }

            return false;
        }

        public bool Transform(ref CcTMatrix tMatrix)
        {
            var isValid = _plane.Transform(ref tMatrix);

            NeedToValidate = true;

            return isValid && IsValid;
        }

        public CcSpiral CopyParallel(CcVector3d vec)
        {
            if (!IsValid || !vec.IsValid)
            {
                return Unset;
            }

            var plane = _plane.CopyParallel(vec);

            return new CcSpiral(plane, _radius, _pitch, _turnCount);
        }

        public CcSpiral Offset(double offset)
        {
            // Make sure that new radius is positive number
            if (!IsValid || offset <= -_radius)
            {
                return Unset;
            }

            return new CcSpiral(_plane, _radius + offset, _pitch, _turnCount);
        }

        public CcCircularArc Trim(double tStart, double tEnd, bool sameSense)
        {
            if (!IsValid)
            {
                return CcCircularArc.Unset;
            }

            // Compute tangent and rotate it by 180 degrees when sameSense is true
            var tangent = sameSense ? TangentAt(tStart) : -TangentAt(tStart);

            return new CcCircularArc(PointAt(tStart), tangent, PointAt(tEnd));
        }

        #endregion

        #region CcCurve Implementation

        public bool IsClosed
        {
            get { return true; }
        }

        public CcPoint3d StartPoint => _plane.PointAt(Radius, 0);

        public CcPoint3d EndPoint => _plane.PointAt(Radius, 0);

        public CcPoint3d MidPoint => _plane.PointAt(-Radius, 0);

        public double Length
        {
            get { return _radius * CcAngle.DoublePI; }
        }

        public CcInterval Domain
        {
            get { return new CcInterval(0, CcAngle.DoublePI); }
        }

        #endregion

        #region Operators
        public bool Equals(CcSpiral other)
        {
            return this == other;
        }

        public static bool operator ==(CcSpiral a, CcSpiral b)
        {
            // Exact comparison of radius, origin and normal only; pitch, turn count and in-plane
            // axis rotation are ignored.
            if (a.Radius == b.Radius && a.Origin == b.Origin && a.Plane.Normal == b.Plane.Normal)
            {
                return true;
            }

            return false;
        }

        public static bool operator !=(CcSpiral a, CcSpiral b)
        {
            if (a.Radius == b.Radius && a.Origin == b.Origin && a.Plane.Normal == b.Plane.Normal)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region Methods

        public bool EpsilonEquals(CcSpiral other)
        {
            return EpsilonEquals(other, CcSettings.ZeroTolerance);
        }

        public bool EpsilonEquals(CcSpiral other, double tolerance)
        {
            // Check for validity
            if (!IsValid || !other.IsValid)
            {
                return false;
            }

            // Check for differences
            if (!CcMath.EpsilonEquals(_radius, other._radius, tolerance))
            {
                return false;
            }

            if (!_plane.EpsilonEquals(other._plane, tolerance))
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Validation

        /// <summary>
        /// At the moment there code is really the same as IsValid
        /// </summary>
        public bool GetIsValid()
        {
            return _plane.IsValid && CcSettings.IsValidPositiveDouble(_radius);
        }

        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            return obj is CcSpiral && this == (CcSpiral)obj;
        }

        public override int GetHashCode()
        {
            // Uses origin, normal and radius, the same values that == compares.
            return Origin.GetHashCode() ^ Plane.Normal.GetHashCode() ^ Radius.GetHashCode();
        }

        public override string ToString()
        {
            return $"O = {Origin.ToString()}, r = {Radius.ToString()}, N = {Plane.Normal.ToString()}";
        }

        #endregion
    }
}
