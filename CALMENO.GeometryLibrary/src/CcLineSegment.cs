using CALMENO.GeometryLibrary.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using CALMENO.GeometryLibrary;
namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// CALMENO implementation of rhino geometry line
    /// </summary>
    public struct CcLineSegment : IEquatable<CcLineSegment>, IEpsilonEquatable<CcLineSegment>, ITransformableGeometry
    {
        #region Ctors
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="start">start point</param>
        /// <param name="end">end point</param>
        public CcLineSegment(CcPoint3d start, CcPoint3d end)
        {
            _start = start;
            _end = end;
            _isValid = false;
            // Validity is computed lazily on first read of IsValid; every change to an endpoint
            // must set this flag again.
            NeedToValidate = true;
        }

        /// <summary>
        /// Constructor by start point and span vector
        /// </summary>
        /// <param name="start">start point</param>
        /// <param name="span">vector from start to end</param>
        public CcLineSegment(CcPoint3d start, CcVector3d span)
        {
            _start = start;
            _end = start + span;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Constructor by start point , direction and length
        /// </summary>
        /// <param name="start">start point</param>
        /// <param name="direction">direction of the segment</param>
        /// <param name="length">length of the segment</param>
        public CcLineSegment(CcPoint3d start, CcVector3d direction, double length)
        {
            var localDirection = direction;

            // A zero or invalid direction resets the segment to Unset, but the assignments below
            // still run, so the end becomes start plus the non-unit direction times length.
            if (!localDirection.Unitize())
                this = Unset;

            _start = start;
            // The direction is unitized first so the end lies exactly length away from start, e.g.
            // direction (3,4,0) with length 10 gives an end 10 units away at offset (6,8,0).
            _end = start + localDirection * length;

            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Constructor by coordinates
        /// </summary>
        public CcLineSegment(double x0, double y0, double z0, double x1, double y1, double z1)
        {
            _start = new CcPoint3d(x0, y0, z0);
            _end = new CcPoint3d(x1, y1, z1);
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="segment">segment to copy</param>
        public CcLineSegment(CcLineSegment segment)
        {
            _start = segment.StartPoint;
            _end = segment.EndPoint;
            _isValid = false;
            NeedToValidate = true;
        }
        #endregion


        #region Fields
        internal CcPoint3d _start;
        internal CcPoint3d _end;
        private bool _isValid;
        #endregion

        #region Properties

        /// <summary>
        /// Same as StartPoint but read-only; kept alongside it so callers can read without the
        /// setter path.
        /// </summary>
        public CcPoint3d PointAtStart => _start;

        public CcPoint3d StartPoint
        {
            get => _start;
            set
            {
                _start = value;
                NeedToValidate = true;
            }
        }

        public double StartX
        {
            get => _start.X;
            set
            {
                // Writes straight into the stored point, which works because _start is a field and
                // not a property copy.
                _start.X = value;
                NeedToValidate = true;
            }
        }

        public double StartY
        {
            get => _start.Y;
            set
            {
                _start.Y = value;
                NeedToValidate = true;
            }
        }

        public double StartZ
        {
            get => _start.Z;
            set
            {
                _start.Z = value;
                NeedToValidate = true;
            }
        }

        public CcPoint3d PointAtEnd => _end;

        public CcPoint3d EndPoint
        {
            get => _end;
            set
            {
                _end = value;
                NeedToValidate = true;
            }
        }

        public double EndX
        {
            get => _end.X;
            set
            {
                _end.X = value;
                NeedToValidate = true;
            }
        }

        public double EndY
        {
            get => _end.Y;
            set
            {
                _end.Y = value;
                NeedToValidate = true;
            }
        }

        public double EndZ
        {
            get => _end.Z;
            set
            {
                _end.Z = value;
                NeedToValidate = true;
            }
        }

        public CcPoint3d MidPoint => PointAt(0.5);

        /// <summary>
        /// Closed and degenerate are the same test here: exact equality of the two endpoints, with
        /// no tolerance.
        /// </summary>
        public bool IsClosed => _start == _end;

        public bool IsDegenerate => _start == _end;

        /// <summary>
        /// Unset only when both endpoints are unset; a segment with one unset endpoint is neither
        /// unset nor valid.
        /// </summary>
        public bool IsUnset => _start.IsUnset && _end.IsUnset;

        public bool IsValid
        {
            get
            {
                // In NoValidity fast mode every segment reports valid and the cached flag is not
                // touched.
                if (CcGlobals.FastMode == CcFastMode.NoValidity)
                    return true;

                if (NeedToValidate)
                {
                    _isValid = GetIsValid();
                    NeedToValidate = false;
                }

                return _isValid;
            }
        }

        public bool NeedToValidate { get; private set; }

        /// <summary>
        /// Exact zero test on Z; a point at 1e-12 height is not treated as 2D.
        /// </summary>
        public bool Is2d => _start._z == 0 && _end._z == 0;

        public double Length
        {
            get => _start.DistanceTo(_end);
            set
            {
                // Zero, NaN or infinite lengths and the current length are ignored, so the setter
                // never collapses the segment to a point.
                if (value == 0 || !CcMath.IsValidDouble(value) ||
                    value == _start.DistanceTo(_end))
                    return;

                var dir = _end - _start;

                // A degenerate segment has no direction to stretch along, so the length stays
                // unchanged.
                if (!dir.Unitize())
                    return;

                // The start stays fixed and only the end moves. NeedToValidate is not set here.
                _end = _start + dir * value;
            }
        }

        public CcVector3d Direction => _end - _start;

        public CcVector3d Tangent => (_end - _start).ToUnitVector();

        /// <summary>
        /// Parameters run from 0 at start to 1 at end, matching PointAt.
        /// </summary>
        public CcInterval Domain => new CcInterval(0, 1);

        public CcBoundingBox BoundingBox => new CcBoundingBox(_start, _end);

        public static CcLineSegment Unset => new CcLineSegment(CcPoint3d.Unset, CcPoint3d.Unset);
        #endregion

        #region Operators
        /// <summary>
        /// Equal operator
        /// </summary>
        /// <param name="a">CcLine object</param>
        /// <param name="b">CcLine object</param>
        /// <returns>true if all points are equal</returns>
        public static bool operator ==(CcLineSegment a, CcLineSegment b) => a._start == b._start &&
                                                                            a._end == b._end;

        /// <summary>
        /// Not equal operator
        /// </summary>
        /// <param name="a">CcLineSegment object</param>
        /// <param name="b">CcLineSegment object</param>
        /// <returns>True if points are not equal</returns>
        public static bool operator !=(CcLineSegment a, CcLineSegment b) => a._start != b._start ||
                                                                            a._end != b._end;

        /// <summary>
        /// Converts the segment to a Rhino Line.
        /// </summary>
        /// <param name="other">segment to convert</param>
        public static implicit operator Rhino.Geometry.Line(CcLineSegment other) =>
            new Rhino.Geometry.Line(other._start, other._end);

        /// <summary>
        /// Converts a Rhino Line to a segment.
        /// </summary>
        /// <param name="other">line to convert</param>
        public static implicit operator CcLineSegment(Rhino.Geometry.Line other) =>
            new CcLineSegment(other.From, other.To);


        /// <summary>
        /// Converts the segment to a linear NURBS curve.
        /// </summary>
        /// <returns>NURBS curve of degree 1</returns>
        public Rhino.Geometry.NurbsCurve ToNurbsCurve()
        {
            // Degree 1 with two control points is an exact straight line.
            var nurb = new Rhino.Geometry.NurbsCurve(1, 2);

            nurb.Points.SetPoint(0, StartPoint);
            nurb.Points.SetPoint(1, EndPoint);
            nurb.Knots[0] = 0;
            nurb.Knots[1] = 1;

            return nurb;
        }
        #endregion



        #region Methods

        public int ApproximationSegmentsCount()
        {
            if (!IsValid)
                return 0;
            else
                return 1;
        }
        /// <summary>
        /// Get points approximating the segment
        /// </summary>
        /// <param name="numSegments">number of pieces</param>
        /// <param name="reversed">start from the end point</param>
        /// <returns>points, or null on failure</returns>
        public CcPoint3d[] Approximate(int numSegments, bool reversed = false)
        {
            return
              ApproximateSequential(
                numSegments,
                reversed
                );
        }

        public CcPoint3d[] ApproximateSequential(int numSegments, bool reversed = false)
        {
            // Returns null for an invalid segment, a non-positive count or a length below zero
            // tolerance. For numSegments = 4 the result holds 5 points at t = 0, 0.25, 0.5, 0.75,
            // 1.
            if (!IsValid || numSegments <= 0 || Length < CcSettings.ZeroTolerance)
                return null;

            var polyline = new List<CcPoint3d>(numSegments + 1);
            var parameterCoefficient = 1.0 / numSegments;

            polyline.Add(reversed ? PointAtEnd : PointAtStart);

            var startIndex = reversed ? numSegments - 1 : 1;
            var incrFactor = reversed ? -1 : 1;
            // Reversed runs from numSegments-1 down to 1 and forward from 1 up to numSegments-1;
            // both exclude the endpoints, which are added exactly outside the loop.
            Predicate<int> loopCondition = index => reversed ? (index > 0) : (index < numSegments);

            for (var i = startIndex; loopCondition(i); i += incrFactor)
            {
                var pt = PointAt(i * parameterCoefficient);

                if (pt.IsValid)
                    polyline.Add(pt);
                else
                    return null;
            }

            polyline.Add(reversed ? PointAtStart : PointAtEnd);
            return polyline.ToArray();
        }

        public CcPoint3d[] ApproximateParallel(int numSegments, bool reversed = false)
        {
            // Sequential, since a parallel implementation gives no gain for a line
            return
              ApproximateSequential(
                numSegments,
                reversed
                );
        }

        public CcCurveMesh CreateCurveMesh(CcCurveMeshLevel level)
        {
            return
              CcCurveMeshCreator.CreateLineCurveMesh(this, level);
        }
        /// <summary>
        /// Find the parameter at a point
        /// </summary>
        /// <param name="testPoint">Test point</param>
        /// <returns>Parameter</returns>
        public double ClosestParameter(CcPoint3d testPoint)
            => ClosestParameter(testPoint, false);

        /// <summary>
        /// Find the parameter at a point
        /// </summary>
        /// <param name="testPoint">Test point</param>
        /// <param name="limitToSegment">clamp the parameter to [0, 1]</param>
        /// <returns>Parameter</returns>
        public double ClosestParameter(CcPoint3d testPoint, bool limitToSegment)
        {
            var t = 0.0;
            var direction = Direction;
            var length = direction.SquareLength;

            // For a degenerate segment t stays 0, so the start is reported as closest.
            if (length > 0.0)
            {
                // Projects from the nearer endpoint to reduce rounding error; both branches give
                // the same t in exact arithmetic. E.g. start (0,0,0), end (10,0,0), test (8,3,0)
                // takes the end branch: 1 + (-2*10)/100 = 0.8.
                if ((testPoint - _start).SquareLength <= (testPoint - _end).SquareLength)
                {
                    t = (testPoint - _start) * direction / length;
                }
                else
                {
                    t = 1.0 + (testPoint - _end) * direction / length;
                }
            }

            if (limitToSegment)
            {
                t = Math.Max(t, 0.0);
                t = Math.Min(t, 1.0);
            }

            return t;
        }

        /// <summary>
        /// Finds the point on the line closest to a test point
        /// </summary>
        /// <param name="testPoint">Test point</param>
        /// <param name="limitToSegment">keep the result between start and end</param>
        /// <returns>Closest point</returns>
        public CcPoint3d ClosestPoint(CcPoint3d testPoint, bool limitToSegment)
        {
            var dir = testPoint - _start;

            // A test point on the start returns the start directly without projecting.
            if (dir.IsTiny())
                return _start;

            // Unclamped parameter; clamping is applied below only when asked, so the unbounded
            // line is used otherwise.
            var t = ClosestParameter(testPoint);

            if (limitToSegment)
            {
                t = Math.Max(t, 0.0);
                t = Math.Min(t, 1.0);
            }

            return PointAt(t);
        }

        /// <summary>
        /// Calculation the Euclidean distance between segment and point
        /// </summary>
        /// <param name="testPoint">Test point</param>
        /// <param name="limitToSegment">measure to the segment only</param>
        /// <returns>Distance</returns>
        public double DistanceTo(CcPoint3d testPoint, bool limitToSegment)
            => ClosestPoint(testPoint, limitToSegment).DistanceTo(testPoint);


        public double MinimumDistanceTo(CcPoint3d testPoint) => DistanceTo(testPoint, true);

        /// <summary>
        /// Minimum distance between two segments
        /// </summary>
        /// <param name="seg2">other segment</param>
        /// <param name="t1">parameter of the closest point on this segment</param>
        /// <param name="t2">parameter of the closest point on the other segment</param>
        /// <returns>Distance</returns>
        public double MinimumDistanceTo(CcLineSegment seg2, out double t1, out double t2)
        {
            // Both parameters are normalized to [0,1] on this and the other segment. Clamping
            // follows the standard closest-points-of-two-segments scheme: s and t are kept as
            // numerator over denominator (s1, tN) until the final division.
            t1 = t2 = 0.0;

            var d1 = EndPoint - StartPoint;
            var d2 = seg2.EndPoint - seg2.StartPoint;
            var r = StartPoint - seg2.StartPoint;

            var a = CcVector3d.DotProduct(d1, d1);
            var b = CcVector3d.DotProduct(d1, d2);
            var c = CcVector3d.DotProduct(d2, d2);

            var d = CcVector3d.DotProduct(d1, r);
            var e = CcVector3d.DotProduct(d2, r);

            var norm = (a * c) - (b * b);

            double s, s1 = norm,
                t, tN = norm;

            // Near-parallel segments: fix s at the start of this segment and solve t alone,
            // avoiding division by a tiny determinant.
            if (norm < CcSettings.ZeroTolerance)
            {
                s = 0.0;
                s1 = 1.0;
                t = e;
                tN = c;
            }
            else
            {
                s = (b * e) - (c * d);
                t = ((a * e) - (b * d));

                // If the unconstrained s falls outside this segment, clamp it to the nearer end
                // and recompute t for that end.
                if (s < 0.0)
                {
                    s = 0.0;
                    t = e;
                    tN = c;
                }
                else if (s > s1)
                {
                    s = s1;
                    t = e + b;
                    tN = c;
                }
            }

            // If t is clamped to an end of the other segment, s is recomputed against that end and
            // clamped to [0, a].
            if (t < 0.0)
            {
                t = 0.0;
                if (-d < 0.0)
                    s = 0.0;
                else if (-d > a)
                    s = s1;
                else
                {
                    s = -d;
                    s1 = a;
                }
            }
            else if (t > tN)
            {
                t = tN;
                if ((-d + b) < 0.0)
                    s = 0.0;
                else if (-d + b > a)
                    s = s1;
                else
                {
                    s = -d + b;
                    s1 = a;
                }
            }

            // Near-zero numerators are snapped to 0, which also avoids 0/0 when a denominator is
            // zero.
            s = Math.Abs(s) < CcSettings.ZeroTolerance ? 0.0 : s / s1;
            t = Math.Abs(t) < CcSettings.ZeroTolerance ? 0.0 : t / tN;

            // Vector between the two closest points; its length is the returned distance.
            var dP = r + (s * d1) - (t * d2);

            t1 = s;
            t2 = t;

            return dP.Length;
        }

        /// <summary>
        /// Flip start and end points
        /// </summary>
        public void Flip()
        {
            // Unlike Reverse, Flip swaps even when the segment is invalid.
            var temp = _start;

            _start = _end;
            _end = temp;
        }

        /// <summary>
        /// Check is the line horizontal (With Tolerance = AngleTolerance)
        /// </summary>
        public bool IsHorizontal() => IsHorizontal(CcSettings.AngleTolerance);

        /// <summary>
        /// Check is the line horizontal within the given angle tolerance in radians
        /// </summary>
        public bool IsHorizontal(double tolerance)
        {
            var angle = CcVector3d.Angle(CcVector3d.ZAxis, Tangent);
            // Horizontal when the tangent is within tolerance of 90 degrees from Z.
            return Math.Abs(Math.PI / 2 - angle) <= tolerance;
        }

        /// <summary>
        /// Check is the line vertical (With Tolerance = AngleTolerance)
        /// </summary>
        public bool IsVertical() => IsVertical(CcSettings.AngleTolerance);

        /// <summary>
        /// Check is the line vertical within the given angle tolerance in radians
        /// </summary>
        public bool IsVertical(double tolerance)
        {
            var angle =
                CcVector3d.Angle(
                  CcVector3d.ZAxis,
                  Tangent);

            // Vertical in either direction: angle near 0 or near pi from Z.
            return
              angle <= tolerance ||
              (Math.PI - angle) <= tolerance;
        }

        /// <summary>
        /// Changes start point to new point with saving direction
        /// </summary>
        /// <param name="newStart">new start point</param>
        public void MoveTo(CcPoint3d newStart)
        {
            // Direction is read before the start moves so the segment keeps its span.
            var dir = Direction;
            _start = newStart;
            _end = newStart + dir;
            NeedToValidate = true;
        }

        /// <summary>
        /// Get point at parameter
        /// </summary>
        /// <param name="t">parameter</param>
        /// <returns>Point</returns>
        public CcPoint3d PointAt(double t)
            => _start + (_end - _start) * t;

        /// <summary>
        /// Parameter is relative to the full length, e.g. length 2.5 on a 10-long segment gives
        /// 0.25. A zero-length segment divides by zero.
        /// </summary>
        public double ParameterAtLength(double length) => length / Length;

        /// <summary>
        /// Translate line
        /// </summary>
        /// <param name="delta">translation vector</param>
        public bool Translate(ref CcVector3d delta)
        {
            if (!IsValid || !delta.IsValid)
                return false;

            _start.Translate(ref delta);
            _end.Translate(ref delta);
            NeedToValidate = true;
            return true;
        }

        /// <summary>
        /// Scale line
        /// </summary>
        /// <param name="center">scale center</param>
        /// <param name="factor">scale factors per axis</param>
        public bool Scale(CcPoint3d center, CcVector3d factor)
        {
            if (!IsValid)
                return false;

            // Any near-zero axis factor is rejected, so the segment never collapses onto a plane.
            if (Math.Abs(factor.X) < CcSettings.ZeroTolerance ||
                Math.Abs(factor.Y) < CcSettings.ZeroTolerance ||
                Math.Abs(factor.Z) < CcSettings.ZeroTolerance)
                return false;

            // Same as center + factor * (p - center), written as an offset from the current
            // coordinate.
            _start.X = ((factor.X - 1) * (_start.X - center.X) + _start.X);
            _start.Y = ((factor.Y - 1) * (_start.Y - center.Y) + _start.Y);
            _start.Z = ((factor.Z - 1) * (_start.Z - center.Z) + _start.Z);

            _end.X = ((factor.X - 1) * (_end.X - center.X) + _end.X);
            _end.Y = ((factor.Y - 1) * (_end.Y - center.Y) + _end.Y);
            _end.Z = ((factor.Z - 1) * (_end.Z - center.Z) + _end.Z);

            NeedToValidate = true;
            return true;
        }

        /// <summary>
        /// Swaps the line endpoint locations
        /// </summary>
        public void Reverse()
        {
            if (!IsValid)
                return;
            var temp = _start;
            _start = _end;
            _end = temp;
        }

        /// <summary>
        /// Rotate line
        /// </summary>
        /// <param name="firstPoint">Initial rotation point of line</param>
        /// <param name="secondPoint">Fininal rotation point of line</param>
        /// <param name="centerOfRotation">Center point of rotation</param>
        public void Rotate(CcPoint3d firstPoint, CcPoint3d secondPoint, CcPoint3d centerOfRotation)
        {
            var fVector = firstPoint - centerOfRotation;
            var sVector = secondPoint - centerOfRotation;

            // The angle is unsigned in [0, pi]; the cross product axis sets the turning sense.
            // Collinear vectors give a zero axis that cannot be unitized.
            var angle = CcVector3d.Angle(fVector, sVector);

            var rotationAxis = CcVector3d.CrossProduct(fVector, sVector);
            if (!rotationAxis.Unitize())
            {
                // Any axis perpendicular to the first vector turns it onto the opposite direction.
                rotationAxis.PerpendiculateTo(fVector);
                rotationAxis.Unitize();
            }

            Rotate(angle, rotationAxis, centerOfRotation);
        }

        /// <summary>
        /// Rotate line
        /// </summary>
        /// <param name="angle">angle in radians</param>
        /// <param name="axis">rotation axis</param>
        /// <param name="centerOfRotation">Center point of rotation</param>
        public bool Rotate(double angle, CcVector3d axis, CcPoint3d centerOfRotation)
        {
            var matrix = CcTMatrix.CreateRotation(Math.Sin(angle), Math.Cos(angle), axis, centerOfRotation);

            if (!matrix.IsValid)
                return false;

            return Transform(ref matrix);
        }

        /// <summary>
        /// Transform
        /// </summary>
        /// <param name="tMatrix">transformation matrix</param>
        public bool Transform(ref CcTMatrix tMatrix)
        {
            if (!IsValid || !tMatrix.IsValid)
                return false;

            _start.Transform(ref tMatrix);
            _end.Transform(ref tMatrix);
            NeedToValidate = true;
            // Reports whether the transformed endpoints are still valid, not just that the
            // transform ran.
            return IsValid;
        }

        public bool TryGetPlane(out CcPlane plane)
        {
            if (!IsValid)
            {
                plane = CcPlane.Unset;
                return false;
            }

            var dir = Direction;

            // Each flag marks a direction component within about 1.49e-8 of zero.
            var axisX =
                Math.Abs(dir._x) < CcMath.SqrtEpsilon;

            var axisY =
                Math.Abs(dir._y) < CcMath.SqrtEpsilon;

            var axisZ =
                Math.Abs(dir._z) < CcMath.SqrtEpsilon;

            // A zero-length direction cannot define a plane: a plane at the start is returned with
            // false.
            if (axisX && axisY && axisZ)
            {
                plane = new CcPlane(_start);
                return false;
            }

            var xAxis = CcVector3d.Zero;
            var yAxis = CcVector3d.Zero;

            // A direction in a coordinate plane selects that plane's axes: no Z gives XY, no X
            // gives YZ, no Y gives ZX.
            if (axisZ && (!axisX || !axisY))
            {
                xAxis = CcVector3d.XAxis;
                yAxis = CcVector3d.YAxis;
            }
            else if (axisX && (!axisY || !axisZ))
            {
                xAxis = CcVector3d.YAxis;
                yAxis = CcVector3d.ZAxis;
            }
            else if (axisY && (!axisZ || !axisX))
            {
                xAxis = CcVector3d.ZAxis;
                yAxis = CcVector3d.XAxis;
            }
            else
            {
                xAxis = dir.ToUnitVector();
                yAxis.PerpendiculateTo(xAxis);
            }

            plane =
                new CcPlane(
                _start,
                xAxis,
                yAxis
                );

            return plane.IsValid;
        }

        /// <summary>
        /// Returns a copy of the line transformed along a direction
        /// </summary>
        /// <param name="vec">The vector</param>
        public CcLineSegment CopyParallel(CcVector3d vec)
        {
            if (!IsValid || !vec.IsValid)
                return Unset;

            return new CcLineSegment(_start + vec, _end + vec);
        }

        /// <param name="offset">The distance to offset line</param>
        public CcLineSegment Offset(double offset)
        {
            if (!IsValid || !Is2d)
                return Unset;

            // Tangent rotated +90 degrees about Z points left of the direction, so a positive
            // offset moves left. Only 2D segments are accepted.
            var normal = Tangent;
            normal.Rotate(Math.PI / 2, CcVector3d.ZAxis);

            normal *= offset;

            return new CcLineSegment(
                _start + normal,
                _end + normal
                );
        }
        #endregion

        #region IEquatable Interface
        public bool Equals(CcLineSegment other) => this == other;

        public bool EpsilonEquals(CcLineSegment other) => EpsilonEquals(other, CcSettings.ZeroTolerance);

        public bool EpsilonEquals(CcLineSegment other, double tolerance)
            => _start.EpsilonEquals(other._start, tolerance) &&
               _end.EpsilonEquals(other._end, tolerance);


        public bool GetIsValid()
            => _start.IsValid &&
               _end.IsValid;
        #endregion

        #region Overrides
        /// <summary>
        /// Equal method
        /// </summary>
        /// <param name="obj">CcLine object</param>
        /// <returns>true if all points are equal</returns>
        public override bool Equals(object obj) => obj is CcLineSegment && this == (CcLineSegment)obj;

        /// <summary>
        /// Hash code method (Override)
        /// </summary>
        /// <returns>Hask code</returns>
        public override int GetHashCode() => _start.GetHashCode() ^ _end.GetHashCode();

        /// <summary>
        /// Convert to string
        /// </summary>
        public override string ToString() => $"{_start.ToString()}, {_end.ToString()}";

        #endregion
    }
}
