/*
 * Models a circle in 3D as a local plane plus a radius: the plane's origin is the centre, its x
 * and y axes fix where the angle parameter t starts and which way it runs, and points are r·cos t
 * and r·sin t in that plane. Constructors and setters only store values and raise NeedToValidate.
 * IsValid then runs GetIsValid on its next read and caches the result, so most queries begin with
 * that check and return null, Unset or zero for an invalid circle. PointAt and DerivativeAt feed
 * the approximation, normal, tangent, closest-point and trimming methods. Transformations change
 * the plane and radius and then report success together with the refreshed validity, while mesh
 * building is passed to separate creator classes.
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
    /// <summary>
    /// A value type: each copy carries its own cached validity, and the IsValid getter writes that
    /// cache into whichever copy it is read from.
    /// </summary>
    public struct CcCircle : IEquatable<CcCircle>, IEpsilonEquatable<CcCircle>, IValidated, ITransformableGeometry
    {
        /// <summary>
        /// The origin is the centre, the x-axis marks t = 0, turning from x-axis to y-axis is the
        /// direction of increasing t, and the z-axis is the circle normal.
        /// </summary>
        internal CcPlane _plane;
        internal double _radius;
        /// <summary>
        /// Cached result of GetIsValid; it is only meaningful while NeedToValidate is false.
        /// </summary>
        bool _isValid;

        public CcCircle(double radius)
        {
            // Centred on the world XY origin; as in every constructor here, no validation runs
            // until IsValid is first read.
            _plane = CcPlane.WorldXY;
            _radius = radius;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCircle(CcPlane plane, double radius)
        {
            _plane = plane;
            _radius = radius;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCircle(CcPoint3d center, double radius)
        {
            _plane = CcPlane.WorldXY;
            // WorldXY is moved so its origin sits on the centre, keeping the world XY orientation.
            _plane._origin = center;
            _radius = radius;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCircle(CcCircularArc arc)
        {
            // Only the arc's plane and radius carry over, so the circle keeps the arc's axes and
            // the arc's angle is dropped.
            _plane = arc._plane;
            _radius = arc._radius;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCircle(CcPoint3d point1, CcPoint3d point2, CcPoint3d point3)
        {
            var plane = new CcPlane(point1, point2, point3);

            if (!plane.IsValid)
            {
                // A struct constructor must assign every field before returning, and assigning the
                // whole value satisfies that.
                this = Unset;

                return;
            }

            // Plane coordinates turn the problem into 2D; only the X and Y of these local points
            // are used below.
            var locPoint0 = plane.PointToPlane(point1);
            var locPoint1 = plane.PointToPlane(point2);
            var locPoint2 = plane.PointToPlane(point3);

            var locMidPoint1 = 0.5d * (locPoint0 + locPoint1);
            var locMidPoint2 = 0.5d * (locPoint1 + locPoint2);
            // The centre lies on the perpendicular bisectors of both chords. When local point1 is
            // (0,0) and point2 lies on the local x-axis, the first bisector is the line x =
            // locMidPoint1.X, and this offset moves along the second bisector to meet it. Example:
            // local points (0,0), (2,0) and (0,2) give midpoints (1,0) and (1,1) and xOffset =
            // (2−1)(1−1)/1 = 0, so the centre is (1,1) and the radius is √2.
            var xOffset = (locPoint1.X - locMidPoint2.X) * (locMidPoint2.X - locMidPoint1.X) / locMidPoint2.Y;

            var center = plane.PointAt(locMidPoint1.X, locMidPoint2.Y - xOffset);
            var radius = center.DistanceTo(point1);

            // Pointing the x-axis at point1 puts t = 0 on point1, and turning that vector a
            // quarter turn about the normal gives the y-axis.
            var xAxis = point1 - center;
            var yAxis = xAxis; yAxis.Rotate(0.5d * Math.PI, plane.ZAxis);
            plane._origin = center;
            plane._xAxis = xAxis.ToUnitVector();
            plane._yAxis = yAxis.ToUnitVector();

            // Chaining to the plane constructor sets the radius and the validation flag in one
            // place.
            this = new CcCircle(plane, radius);
        }

        public CcCircle(CcPlane plane, CcPoint3d center, double radius)
        {
            _plane = plane;
            _radius = radius;
            // The given plane's axes are kept; only its origin is replaced by center.
            _plane._origin = center;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCircle(CcPoint3d center, double radius, CcVector3d normal)
        {
            // The directions of the x and y axes, and so where t = 0 falls, are left to the plane
            // constructor.
            _plane = new CcPlane(center, normal);
            _radius = radius;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// creates a circle segment that starts at the startPoint.
        /// </summary>
        /// <param name="startPoint">start point of the arc</param>
        /// <param name="tangentAtStart">tangent (direction) of the arc at startPoint</param>
        /// <param name="pointOnCircle">any point on the arc</param>
        public CcCircle(CcPoint3d startPoint, CcVector3d tangentAtStart, CcPoint3d pointOnCircle)
        {
            // v1 is the chord from the start point to the other point, and v2 is perpendicular to
            // both the chord and the tangent, so it serves as the circle normal.
            var v1 = pointOnCircle - startPoint;

            var v2 = CcVector3d.CrossProduct(v1, tangentAtStart);

            // Local frame with its x-axis along the chord and its z-axis along the normal; if this
            // frame is invalid, the result is Unset.
            var startPlane = CcPlane.CreateFromXZ(startPoint, v1, v2);

            if (!startPlane.IsValid)
            {
                this = Unset;

                return;
            }
            

            // Half the chord length.
            var r = v1.Length / 2;

            double angle = CcVector3d.Angle(tangentAtStart, startPlane.XAxis, startPlane, true);
            // By the tangent–chord rule, the centre lies at distance r / tan(angle) from the chord
            // midpoint, along the chord's perpendicular bisector. Example: start (0,0,0), tangent
            // (0,1,0) and other point (2,0,0) give r = 1 and angle π/2, so d is about 0, the
            // centre is (1,0,0) and the radius is 1.
            var d = r / Math.Tan(angle);

            // Local (r, d) is the chord midpoint shifted by d along the frame's y-axis.
            var center = startPlane.PointAt(r, d);
            // The x-axis runs from the centre to the start point and the y-axis follows the
            // tangent, so t = 0 is the start point and t grows in the tangent's direction.
            _plane = new CcPlane(center, startPoint - center, tangentAtStart);
            // Pythagoras on half the chord and the centre's offset gives the distance from the
            // centre to the start point.
            _radius = Math.Sqrt(r * r + d * d);
            _isValid = false;
            NeedToValidate = true;
        }

        public CcPlane Plane
        {
            get => _plane;
            // Each setter only marks the circle for revalidation; the check itself runs on the
            // next IsValid read.
            set
            {
                _plane = value;
                NeedToValidate = true;
            }
        }

        public double Radius
        {
            get => _radius;
            set
            {
                _radius = value;
                NeedToValidate = true;
            }
        }

        public double Diameter
        {
            // Diameter is derived from the radius and has no storage of its own.
            get => _radius * 2;
            set
            {
                _radius = 0.5 * value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Center and Origin both read and write the same plane origin.
        /// </summary>
        public CcPoint3d Center
        {
            get => _plane._origin;
            set
            {
                _plane._origin = value;
                NeedToValidate = true;
            }
        }

        public CcPoint3d Origin
        {
            get => _plane._origin;
            set
            {
                _plane._origin = value;
                NeedToValidate = true;
            }
        }

        public double Circumference => 2 * Math.PI * _radius;

        /// <summary>
        /// The plane's z-axis, which also fixes the direction in which t runs.
        /// </summary>
        public CcVector3d Normal => _plane.ZAxis;

        public CcPoint3d[] QuarterPoints
        {
            get
            {
                if (!IsValid)
                {
                    return null;
                }

                // Points at t = 0, π/2, π and 3π/2, in that order.
                return new CcPoint3d[]
                {
                _plane.PointAt(_radius, 0),
                _plane.PointAt(0, _radius),
                _plane.PointAt(-_radius, 0),
                _plane.PointAt(0, -_radius)
                };
            }
        }

        public CcBoundingBox BoundingBox
        {
            get
            {
                if (!IsValid)
                {
                    return CcBoundingBox.Empty;
                }

                // For a unit normal n, the circle's half-width along world x is r·√(ny²+nz²), and
                // likewise for y and z. Example: normal (0,0,1) with r = 2 gives half-widths 2, 2
                // and 0, a flat square box.
                var xDelta = _radius * CcMath.SafeHypotenuse(_plane._zAxis._y, _plane._zAxis._z);
                var yDelta = _radius * CcMath.SafeHypotenuse(_plane._zAxis._z, _plane._zAxis._x);
                var zDelta = _radius * CcMath.SafeHypotenuse(_plane._zAxis._x, _plane._zAxis._y);

                var xMin = _plane._origin._x - xDelta;
                var xMax = _plane._origin._x + xDelta;
                var yMin = _plane._origin._y - yDelta;
                var yMax = _plane._origin._y + yDelta;
                var zMin = _plane._origin._z - zDelta;
                var zMax = _plane._origin._z + zDelta;

                return new CcBoundingBox(xMin, yMin, zMin, xMax, yMax, zMax);
            }
        }

        /// <summary>
        /// True only when both the plane and the radius hold their unset values.
        /// </summary>
        public bool IsUnset => _plane.IsUnset && _radius == CcMath.UnsetDouble;

        public bool IsValid
        {
            get
            {
                // Validity is recomputed only after a change has raised the flag; otherwise the
                // cached value is returned.
                if (NeedToValidate)
                {
                    _isValid = GetIsValid();
                    NeedToValidate = false;
                }

                return _isValid;
            }
        }

        public bool NeedToValidate { get; private set; }

        public bool Is2d => _plane.Is2d;

        /// <summary>
        /// Pairs an unset plane with the unset radius, which is exactly the case IsUnset looks for.
        /// </summary>
        public static CcCircle Unset => new CcCircle(CcPlane.Unset, CcMath.UnsetDouble);

        /// <summary>
        /// Converts through the plane, so the Rhino circle keeps the same centre, axes and radius.
        /// </summary>
        public static implicit operator Rhino.Geometry.Circle(CcCircle other) =>
            new Rhino.Geometry.Circle(other._plane, other._radius);

        public static implicit operator CcCircle(Rhino.Geometry.Circle other) =>
            new CcCircle(other.Plane, other.Radius);

        /// <summary>
        /// Converts a native Circle to a Nurbs Curve.
        /// </summary>
        public Rhino.Geometry.NurbsCurve ToNurbsCurve() => ((Rhino.Geometry.Circle)this).ToNurbsCurve();

        internal Vector3h[] Normals3h(SmoothingQuality smoothingQuality)
        {
            if (!IsValid)
            {
                return null;
            }

            // The segment count comes from the smoothing quality alone.
            return Normals3h(ApproximationSegmentsCount(smoothingQuality));
        }

        internal Vector3h[] Normals3h(int numSegments)
        {
            if (!IsValid || numSegments <= 0)
            {
                return null;
            }

            var result = new List<Vector3h>();
            // Normals are taken at numSegments equally spaced angles.
            double angleDiff = 2 * Math.PI / numSegments;
            var firstNormal = this.NormalAt(0);
            if (!firstNormal.IsValid)
            {
                return null;
            }
            result.Add(firstNormal.ToVector3h());

            for (var i = 1; i < numSegments; i++)
            {
                double angle = i * angleDiff;
                var normalAtPoint = this.NormalAt(angle);
                if (!normalAtPoint.IsValid)
                {
                    return null;
                }

                result.Add(normalAtPoint.ToVector3h());
            }

            // Repeating the first normal closes the loop, giving numSegments + 1 entries. Example:
            // 4 segments give normals at 0, π/2, π, 3π/2 and 0 again.
            result.Add(firstNormal.ToVector3h());
            return result.ToArray();
        }

        public int ApproximationSegmentsCount(SmoothingQuality smoothingQuality)
        {
            if (!IsValid)
            {
                return 0;
            }

            // The count depends only on the quality, not on the radius, because a circle's
            // curvature is the same everywhere.
            return SmoothingFactor.ConstantCurvature(smoothingQuality);
        }

        public CcPoint3d[] Approximate(SmoothingQuality smoothingQuality, bool reversed = false)
        {
            if (!IsValid)
            {
                return null;
            }

            return Approximate(ApproximationSegmentsCount(smoothingQuality), reversed);
        }

        public CcPoint3d[] Approximate(int numSegments, bool reversed = false)
        {
            // Below 248 segments the points are computed on one thread; from 248 upward the
            // parallel version is used.
            if (numSegments < 248)
            {
                return ApproximateSequential(numSegments, reversed);
            }
            else
            {
                return ApproximateParallel(numSegments, reversed);
            }
        }

        public CcPoint3d[] ApproximateSequential(int numSegments, bool reversed = false)
        {
            if (!IsValid || numSegments <= 0)
            {
                return null;
            }

            // Room for numSegments points plus the repeated first point that closes the polyline.
            var result = new List<CcPoint3d>(numSegments + 1);

            double angleDiff = 2 * Math.PI / numSegments;
            // The first point is taken straight from the plane and reused as the last point, so
            // the polyline closes exactly.
            var firstPoint = _plane.PointAt(_radius, 0);
            if (!firstPoint.IsValid)
            {
                return null;
            }

            result.Add(firstPoint);

            // Forward runs i = 1 … numSegments−1; reversed runs i = numSegments−1 … 1. Example
            // with 4 segments: forward gives t = 0, π/2, π, 3π/2, 0, and reversed gives 0, 3π/2,
            // π, π/2, 0.
            var start = reversed ? numSegments - 1 : 1;
            Predicate<int> continueCheck = index => reversed ? index > 0 : index < numSegments;
            int step = reversed ? -1 : 1;

            for (var i = start; continueCheck(i); i += step)
            {
                double angle = i * angleDiff;
                var pointOnCircle = PointAt(angle);
                if (pointOnCircle.IsValid)
                {
                    result.Add(pointOnCircle);
                }
                else
                {
                    // A single invalid point makes the whole result null.
                    return null;
                }
            }

            result.Add(firstPoint);

            return result.ToArray();
        }

        public CcPoint3d[] ApproximateParallel(int numSegments, bool reversed = false)
        {
            if (!IsValid || numSegments <= 0)
            {
                return null;
            }

            var res = true;
            // A lambda inside a struct member cannot capture this, so it captures a copy of the
            // circle.
            var curve = this;
            double angleDiff = 2 * Math.PI / numSegments;
            // Points are keyed by angle; each i gives a different angle, so TryAdd never meets a
            // duplicate key.
            var cDict = new ConcurrentDictionary<double, CcPoint3d>(8, numSegments + 1);

            // The range 0 … numSegments is inclusive, giving numSegments + 1 points. Unlike the
            // sequential version, the last point is evaluated at about 2π rather than copied from
            // the first.
            Parallel.For(0, numSegments + 1, delegate (int i)
            {
                double angle = i * angleDiff ;
                var pointOnCircle = curve.PointAt(angle);
                if (pointOnCircle.IsValid)
                {
                    cDict.TryAdd(angle, pointOnCircle);
                }
                else
                {
                    // Threads only ever set the flag to false, so concurrent writes agree, and any
                    // failure makes the result null.
                    res = false;
                }
            });

            if (!res)
            {
                return null;
            }

            if (reversed)
            {
                // Sorting by angle restores the order the parallel loop loses; descending order
                // runs from the 2π point back to t = 0, going round the other way.
                return (from p in cDict orderby p.Key descending select p.Value).ToArray();
            }

            return (from p in cDict orderby p.Key select p.Value).ToArray();
        }

        /// <summary>
        /// The method creates a mesh that represents the edge of the circle using the global smoothing quality.
        /// </summary>
        /// <param name="level">The level of division.</param>
        /// <returns>The mesh representing the edge of the circle.</returns>
        public CcCurveMesh CreateCurveMesh(CcCurveMeshLevel level)
        {
            // Uses the global smoothing quality from CcSettings.
            return CreateCurveMesh(CcSettings.SmoothingQuality, level);
        }

        /// <summary>
        /// The method creates a mesh that represents the edge of the circle using the given smoothing quality.
        /// </summary>
        /// <param name="smoothingQuality">Smoothing quality of the circle mesh.</param>
        /// <param name="level">The level of division.</param>
        /// <returns>The mesh representing the edge of the circle.</returns>
        public CcCurveMesh CreateCurveMesh(SmoothingQuality smoothingQuality, CcCurveMeshLevel level)
        {
            return CcCurveMeshCreator.CreateCircleCurveMesh(this, smoothingQuality, level);
        }

        /// <summary>
        /// Creates a surface mesh of the circle using the global smoothing quality.
        /// </summary>
        /// <param name="level">The level of division.</param>
        /// <returns>Surface mesh of the circle.</returns>
        public CcSurfaceMesh CreateSurfaceMesh(CcSurfaceMeshLevel level)
        {
            return CreateSurfaceMesh(CcSettings.SmoothingQuality, level);
        }

        /// <summary>
        /// Creates a surface mesh of the circle using the given smoothing quality.
        /// </summary>
        /// <param name="smoothingQuality">Smoothing quality of the circle surface mesh.</param>
        /// <param name="level">The level of division.</param>
        /// <returns>Surface mesh of the circle.</returns>
        public CcSurfaceMesh CreateSurfaceMesh(SmoothingQuality smoothingQuality, CcSurfaceMeshLevel level)
        {
            return CcSurfaceMeshCreator.CreateCircularSurfaceMesh(this, smoothingQuality, level);
        }

        public bool ClosestParameter(CcPoint3d testPoint, out double t)
        {
            // t stays 0 whenever false is returned.
            t = 0;
            if (!testPoint.IsValid)
            {
                return false;
            }

            // Local coordinates in the circle's plane; the height above the plane is ignored, so
            // the point is in effect projected onto the plane.
            var locPoint = _plane.PointToPlane(testPoint);

            if (!locPoint.IsValid)
            {
                return false;
            }

            // Atan2 gives an angle in (−π, π], which is shifted into [0, 2π) below. Example: local
            // point (0, −1) gives −π/2, returned as 3π/2. A point on the normal through the centre
            // gives atan2(0, 0) = 0.
            t = Math.Atan2(locPoint._y, locPoint._x);

            if (t < 0)
            {
                t += 2 * Math.PI;
            }

            return true;
        }

        public CcPoint3d ClosestPoint(CcPoint3d testPoint)
        {
            if (!ClosestParameter(testPoint, out double t))
            {
                return CcPoint3d.Unset;
            }

            // PointAt returns Unset if the circle itself is invalid.
            return PointAt(t);
        }

        public CcVector3d DerivativeAt(int derivative, double t)
        {
            // Angle 't' in radians
            double X = _radius;
            double Y = _radius;

            // The derivatives of (cos t, sin t) repeat every four orders: (−sin, cos), (−cos,
            // −sin), (sin, −cos), then back to the start. Example: order 5 gives 5 % 4 = 1, the
            // first derivative. Negative orders act like their absolute value, and Math.Abs throws
            // OverflowException for int.MinValue.
            if (Math.Abs(derivative) % 4 == 0)
            {
                X *= Math.Cos(t);
                Y *= Math.Sin(t);
            }
            else if (Math.Abs(derivative) % 4 == 1)
            {
                X *= -Math.Sin(t);
                Y *= Math.Cos(t);
            }
            else if (Math.Abs(derivative) % 4 == 2)
            {
                X *= -Math.Cos(t);
                Y *= -Math.Sin(t);
            }
            else if (Math.Abs(derivative) % 4 == 3)
            {
                X *= Math.Sin(t);
                Y *= -Math.Cos(t);
            }

            // The local X and Y components are mapped onto the plane's x and y axes.
            return X * _plane._xAxis + Y * _plane._yAxis;
        }

        /// <summary>
        /// Gets the area of the circle.
        /// </summary>
        /// <returns></returns>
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
            // The first half runs on the circle's own plane from t = 0 through an angle of π.
            CcCircularArc firstHalfArc = new CcCircularArc(_plane, _radius, Math.PI);
            var plane2 = _plane;
            // The copy is turned half a turn about the circle normal, so the second half starts
            // where the first half ends.
            plane2.Rotate(Math.PI, _plane._zAxis);
            CcCircularArc secondHalfArc = new CcCircularArc(plane2, _radius, Math.PI);
            return new[]
            {
                firstHalfArc, secondHalfArc
            };
        }

        public bool IsInPlane(CcPlane plane)
        {
            return IsInPlane(plane, CcSettings.CoordinateTolerance);
        }

        public bool IsInPlane(CcPlane plane, double tolerance)
        {
            // The centre and the quarter points are quick early rejections; after them, every
            // point of the coarsest approximation must also lie within tolerance.
            if (Math.Abs(plane.DistanceTo(_plane._origin)) > tolerance)
            {
                return false;
            }

            var quarterPt = QuarterPoints;
            foreach (var p in quarterPt)
            {
                if (Math.Abs(plane.DistanceTo(p)) > tolerance)
                {
                    return false;
                }
            }

            var points = Approximate(SmoothingQuality.Rawest);
            foreach (var p in points)
            {
                if (Math.Abs(plane.DistanceTo(p)) > tolerance)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Give back PointAt based on t in Radians
        /// </summary>
        /// <param name="t">t in radians</param>
        /// <returns></returns>
        public CcPoint3d PointAt(double t)
        {
            if (!IsValid)
            {
                return CcPoint3d.Unset;
            }

            // Example: t = π/2 gives local (0, r), which is the centre plus r times the y-axis.
            double X = _radius * Math.Cos(t);
            double Y = _radius * Math.Sin(t);

            return _plane.PointAt(X, Y);
        }

        public double ParameterAtLength(double length)
        {
            // This equals length / r and is not clamped. Example: r = 2 and length π give π/2, and
            // a length beyond the circumference gives t above 2π.
            return (length / Length) * (2 * Math.PI);
        }

        /// <summary>
        /// Get the normal to the circumferential curve at point t (in Radians)
        /// </summary>
        /// <param name="t">t in radians</param>
        /// <returns></returns>
        public CcVector3d NormalAt(double t)
        {
            if (!IsValid)
            {
                return CcVector3d.Unset;
            }

            // The zeroth derivative is the radius vector, so its unit vector is the outward normal
            // within the circle's plane.
            var derivative = this.DerivativeAt(0, t);
            return derivative.ToUnitVector();
        }

        internal CcVector3d NormalAt(CcPoint3d point)
        {
            if (!IsValid)
            {
                return CcVector3d.Unset;
            }

            // The direction from the centre to the given point; the point is not projected onto
            // the circle's plane first.
            var dir = point - _plane._origin;
            return dir.ToUnitVector();
        }

        public CcVector3d TangentAt(double t)
        {
            if (!IsValid)
            {
                return CcVector3d.Unset;
            }

            // The first derivative points in the direction of increasing t, from the x-axis toward
            // the y-axis.
            var derivative = this.DerivativeAt(1, t);
            return derivative.ToUnitVector();
        }

        public bool MoveTo(CcPoint3d newCenter)
        {
            return _plane.MoveTo(newCenter);
        }

        public void Reverse()
        {
            _plane.Reverse();
        }

        public bool Rotate(double angle, CcVector3d axis)
        {
            // The plane does the rotation, and the result combines its success with the refreshed
            // validity.
            bool res = _plane.Rotate(angle, axis);
            NeedToValidate = true;

            return res && IsValid;
        }

        public bool Rotate(double angle, CcVector3d axis, CcPoint3d point)
        {
            bool res = _plane.Rotate(angle, axis, point);
            NeedToValidate = true;

            return res && IsValid;
        }

        public bool Translate(ref CcVector3d delta)
        {
            bool res = _plane.Translate(ref delta);
            NeedToValidate = true;

            return res && IsValid;
        }

        public bool Scale(double scale)
        {
            // Zero, negative and near-zero factors are rejected before anything changes; the
            // centre stays put and only the radius scales.
            if (scale <= CcSettings.ZeroTolerance)
            {
                return false;
            }

            _radius *= scale;
            NeedToValidate = true;

            return IsValid;
        }

        public bool Scale(CcPoint3d scaleCenter, double scaleFactor)
        {
            if (scaleFactor <= CcSettings.ZeroTolerance)
            {
                return false;
            }

            // The centre moves to scaleCenter + factor·(origin − scaleCenter). Example: origin
            // (2,0,0), scaleCenter (0,0,0) and factor 3 give moveVec (4,0,0), so the new origin is
            // (6,0,0).
            var moveVec = (scaleFactor - 1) * (_plane.Origin - scaleCenter);
            bool resSmt = _plane.Translate(ref moveVec);
            _radius *= scaleFactor;
            NeedToValidate = true;

            return IsValid && resSmt;
        }

        public bool Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            // Only a uniform factor keeps the shape a circle, and the exact comparisons return
            // false without changing anything otherwise.
            return scaleFactor.X == scaleFactor.Y && scaleFactor.Y == scaleFactor.Z && Scale(scaleCenter, scaleFactor.X);
        }

        public bool Transform(ref CcTMatrix tMatrix)
        {
            // The plane and a point on the circle are transformed; the plane axes are made unit
            // again and the radius becomes the new distance of that point from the centre.
            CcPoint3d rim = _plane.PointAt(_radius, 0d);
            // Because && short-circuits, the rim point is transformed only if the plane transform
            // succeeds.
            bool res = _plane.Transform(ref tMatrix) && rim.Transform(ref tMatrix);
            _plane = new CcPlane(_plane._origin, _plane._xAxis, _plane._yAxis);
            // Under a non-uniform transform, the radius is measured only at the t = 0 point.
            // Example: a unit circle in XY scaled by 2 along x only moves (1,0,0) to (2,0,0), so
            // the radius becomes 2.
            _radius = _plane._origin.DistanceTo(rim);
            NeedToValidate = true;

            return res && IsValid;
        }

        /// <inheritdoc/>
        public CcCircle CopyParallel(CcVector3d vec)
        {
            // An invalid circle or offset vector gives Unset.
            if (!IsValid || !vec.IsValid)
            {
                return Unset;
            }

            // The radius is kept; only the plane is copied and shifted by vec.
            return new CcCircle(_plane.CopyParallel(vec), _radius);
        }

        /// <summary>
        /// Creates a shifted circle that follows the exact curve shape in certain offset distance inside or outside of the original surface.
        /// Valid for circles only!
        /// </summary>
        /// <param name="offset">Offset distance for the segment. Negative values create shifts inside and positive values outside.</param>
        /// <returns>Offset Segment or unset result.</returns>
        public CcCircle Offset(double offset)
        {
            // An offset at or below −radius would leave no positive radius, so it gives Unset.
            // Example: r = 5 gives Unset for an offset of −5 and radius 3 for an offset of −2.
            if (!IsValid || offset <= -_radius)
            {
                return Unset;
            }

            return new CcCircle(_plane, _radius + offset);
        }

        /// <summary>
        /// Returns an arc whose points all lie within the specified interval of the circle. 
        /// </summary>
        /// <param name="tStart">The start value of the parameter interval.</param>
        /// <param name="tEnd">The end value of the parameter interval.</param>
        /// <param name="sameSense">True if arc has same direction as the circle. False if the the arc and the circle have opposed direction.</param>
        public CcCircularArc Trim(double tStart, double tEnd, bool sameSense)
        {
            if (!IsValid)
            {
                return CcCircularArc.Unset;
            }

            // The arc is built from its start point, start tangent and end point. Flipping the
            // tangent makes it leave the start the other way round, so tStart = 0 and tEnd = π/2
            // give the three-quarter part instead of the quarter. Both parameters pass only
            // through PointAt, so values differing by 2π give the same arc.
            CcVector3d startTangent = sameSense ? this.TangentAt(tStart) : -this.TangentAt(tStart);
            return new CcCircularArc(this.PointAt(tStart), startTangent, PointAt(tEnd));
        }

        public bool IsClosed => true;

        /// <summary>
        /// On a closed circle, the start and end are both the point at t = 0.
        /// </summary>
        public CcPoint3d StartPoint => _plane.PointAt(_radius, 0);
        public CcPoint3d EndPoint => _plane.PointAt(_radius, 0);
        /// <summary>
        /// The point at t = π, opposite the start.
        /// </summary>
        public CcPoint3d MidPoint => _plane.PointAt(-_radius, 0);

        public double Length => 2 * _radius * Math.PI;
        public CcInterval Domain => new CcInterval(0, 2 * Math.PI);

        /// <inheritdoc/>
        public bool Equals(CcCircle other)
        {
            return this == other;
        }

        /// <summary>Compares two circles for equality using ==</summary>
        /// <returns>true if the circles are equal</returns>
        public static bool operator ==(CcCircle a, CcCircle b)
        {
            // Radius, centre and normal are compared exactly; the x-axis, which sets where t = 0
            // lies, is not, so circles with different start points can compare equal. Validity is
            // not consulted.
            if (a.Radius != b.Radius)
            {
                return false;
            }

            if (a.Origin != b.Origin)
            {
                return false;
            }

            if (a.Plane.Normal != b.Plane.Normal)
            {
                return false;
            }

            return true;
        }

        /// <summary>Compares two circles for inequality using !=</summary>
        /// <returns>False if the circles are equal</returns>
        public static bool operator !=(CcCircle a, CcCircle b)
        {
            // Mirrors the checks in == with the results negated.
            if (a.Radius != b.Radius)
            {
                return true;
            }

            if (a.Origin != b.Origin)
            {
                return true;
            }

            if (a.Plane.Normal != b.Plane.Normal)
            {
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public bool EpsilonEquals(CcCircle other)
        {
            return EpsilonEquals(other, CcSettings.ZeroTolerance);
        }

        /// <inheritdoc />
        public bool EpsilonEquals(CcCircle other, double tolerance)
        {
            // Unlike ==, this compares the whole plane within tolerance, axes included, and any
            // invalid circle makes it false.
            if (!IsValid || !other.IsValid)
            {
                return false;
            }

            return CcMath.EpsilonEquals(_radius, other._radius, tolerance) && _plane.EpsilonEquals(other._plane, tolerance);

        }

        /// <summary>
        /// Checks if the plane is valid and the radius is a valid positive value.
        /// </summary>
        /// <returns>true if the Circle is Valid else false.</returns>
        public bool GetIsValid()
        {
            // Both the plane and a positive radius, as judged by CcSettings, are required.
            return _plane.IsValid && CcSettings.IsValidPositiveDouble(_radius);
        }

        public override bool Equals(object obj)
        {
            return obj is CcCircle c && this == c;
        }

        /// <summary>
        /// Combines the same three members that == compares.
        /// </summary>
        public override int GetHashCode() => Origin.GetHashCode() ^ Plane.Normal.GetHashCode() ^ Radius.GetHashCode();

        public override string ToString()
            => $"O = {Origin.ToString()}, r = {Radius.ToString()}, N = {Plane.Normal.ToString()}";
    }
}
