/*
 * Models an unbounded 3D line as a position point plus a direction. Every constructor and the
 * Direction setter normalize that direction to unit length, so parameter t maps to the point at
 * signed distance t from the position. Validity is cached lazily: constructors, setters and most
 * transforms set NeedToValidate, and the next IsValid read recomputes the flag from both
 * components. Most queries and transforms check IsValid first and return an unset value or false
 * instead of computing.
 */
using System;
using System.Runtime.CompilerServices;
using CALMENO.GeometryLibrary;
using CALMENO.GeometryLibrary.Interfaces;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// CALMENO implementation of rhino infinity line
    /// </summary>
    public struct CcLine : IEquatable<CcLine>, IEpsilonEquatable<CcLine>, IValidated
    {
        #region Ctors
        public CcLine(CcPoint3d position, CcVector3d direction)
        {
            _position = position;
            // Normalizing here lets PointAt and ClosestPoint treat parameters as distances; the
            // other constructors do the same.
            _direction = direction.ToUnitVector();
            // Starts with an empty cache, and IsValid computes the real value on its first read.
            _isValid = false;
            NeedToValidate = true;
        }

        public CcLine(CcPoint3d positionPoint, CcPoint3d directionPoint)
        {
            _position = positionPoint;
            _direction = (directionPoint - positionPoint).ToUnitVector();
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// The line passes through the segment's start toward its end, and normalization discards
        /// the segment's length.
        /// </summary>
        public CcLine(CcLineSegment segment)
        {
            _position = segment._start;
            _direction = (segment._end - segment._start).ToUnitVector();
            _isValid = false;
            NeedToValidate = true;
        }

        public CcLine(CcRay ray)
        {
            _position = ray._position;
            _direction = ray._direction.ToUnitVector();
            _isValid = false;
            NeedToValidate = true;
        }
        #endregion

        #region Fields
        internal CcPoint3d _position;
        internal CcVector3d _direction;
        private bool _isValid;
        #endregion

        #region Properties

        public CcPoint3d Position
        {
            get => _position;
            set
            {
                _position = value;
                NeedToValidate = true;
            }
        }

        public CcVector3d Direction
        {
            get => _direction;
            set
            {
                _direction = value.ToUnitVector();
                NeedToValidate = true;
            }
        }


        /// <summary>
        /// Recomputes only after a mutation has set NeedToValidate. A default-initialized struct
        /// has both flags false, so it reports invalid without any check.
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
        public bool Is2d => _position.Is2d && _direction.Is2d;


        public static CcSimpleInterval Domain =>
            new CcSimpleInterval(double.NegativeInfinity, double.PositiveInfinity);



        /// <summary>
        /// Built through an object initializer on the default value, so NeedToValidate must be set
        /// explicitly for IsValid to inspect the unset components.
        /// </summary>
        public static CcLine Unset => new CcLine { _position = CcPoint3d.Unset, _direction = CcVector3d.Unset, NeedToValidate = true };
        #endregion


        #region Operators

        /// <summary>
        /// Equal operator
        /// </summary>
        /// <param name="a">CcLine object</param>
        /// <param name="b">CcLine object</param>
        /// <returns>true if all points are equal</returns>
        public static bool operator ==(CcLine a, CcLine b) => a._position == b._position &&
                                                              a._direction == b._direction;
        /// <summary>
        /// Not equal operator
        /// </summary>
        /// <param name="a">CcLine object</param>
        /// <param name="b">CcLine object</param>
        /// <returns>true if not equal</returns>
        public static bool operator !=(CcLine a, CcLine b) => a._position != b._position ||
                                                              a._direction != b._direction;

        #endregion


        #region Methods

        /// <summary>
        /// Returns the distance along the line to the foot of the perpendicular from testPoint. The
        /// projection (v·d)d has length |v·d|, and multiplying by the numeric result of
        /// IsParallelTo decides the sign of the returned value.
        /// </summary>
        public double ClosestParameter(CcPoint3d testPoint)
        {
            if (!IsValid || !testPoint.IsValid)
                return CcMath.UnsetDouble;

            var v = testPoint - _position;

            // A test point at the position gives parameter 0 without projecting a near-zero
            // vector.
            if (v.IsTiny())
                return 0.0;

            var vProjection =
                v * _direction * _direction;

            return
                _direction.IsParallelTo(vProjection) * vProjection.Length;
        }

        public CcPoint3d ClosestPoint(CcPoint3d testPoint)
        {
            if (!IsValid || !testPoint.IsValid)
                return CcPoint3d.Unset;

            var v = testPoint - _position;

            if (v.IsTiny())
                return _position;

            // Because the direction is unit length, the dot product is already the parameter. For
            // example, a direction given as (2,0,0) is stored as (1,0,0); with position (0,0,0)
            // and test point (3,4,0), par is 3, the closest point is (3,0,0), and DistanceTo gives
            // 4.
            var par = v * _direction;

            return _position + _direction * par;
        }

        public double DistanceTo(CcPoint3d testPoint)
            => ClosestPoint(testPoint).DistanceTo(testPoint);

        /// <summary>
        /// Unlike Translate, this accepts any point without checking validity, and the reset flag
        /// makes IsValid reflect the new position.
        /// </summary>
        public void MoveTo(CcPoint3d newPosition)
        {
            _position = newPosition;
            NeedToValidate = true;
        }

        /// <summary>
        /// Get point at parameter
        /// </summary>
        /// <param name="t">parameter</param>
        /// <returns>Point</returns>
        public CcPoint3d PointAt(double t)
        {
            if (!IsValid || !CcMath.IsValidDouble(t))
                return CcPoint3d.Unset;

            return
              _position + _direction * t;
        }

        public void Reverse()
        {
            if (!IsValid)
                return;

            _direction.Negate();
        }

        public bool Translate(CcVector3d delta)
        {
            if (!IsValid || !delta.IsValid)
                return false;

            _position += delta;
            NeedToValidate = true;
            return true;
        }

        /// <summary>
        /// Rotate line
        /// </summary>
        /// <param name="angleRadians">angle in radians</param>
        /// <param name="rotationAxis">rotation axis</param>
        /// <param name="rotationCenter">center of rotation</param>
        public bool Rotate(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            if (!IsValid)
                return false;

            // Rotates copies and writes them back only if both rotations succeed, so a failed
            // rotation leaves the line unchanged; the Direction setter renormalizes the rotated
            // vector.
            var pos = Position;
            var dir = Direction;

            if (!pos.Rotate(angleRadians, rotationAxis, rotationCenter) || !dir.Rotate(angleRadians, rotationAxis))
                return false;

            Position = pos;
            Direction = dir;

            return true;
        }

        /// <summary>
        /// Scale line
        /// </summary>
        /// <param name="center">scale center</param>
        /// <param name="scaleFactor">scale factors per axis</param>
        public bool Scale(CcPoint3d center, CcVector3d scaleFactor)
        {
            if (!IsValid)
                return false;

            var pos = Position;
            // Direction is unit length, so end lies one unit along the line. For example,
            // direction (1,1,0)/√2 scaled by factors (2,1,1) gives end − pos proportional to
            // (2,1,0), which the setter normalizes to (2,1,0)/√5.
            var end = pos + Direction;

            // The position and a second point along the direction are scaled; the direction is
            // rebuilt from them.
            pos.Scale(
              center,
              scaleFactor
                );
            end.Scale(center, scaleFactor);

            // Returns before any assignment, so an invalid scaled point leaves the line untouched.
            if (!pos.IsValid || !end.IsValid)
                return false;

            NeedToValidate = true;
            Position = pos;
            Direction = end - pos;
            return true;
        }

        public bool Transform(ref CcTMatrix tMatrix)
        {
            if (!IsValid)
                return false;

            var pos = Position;
            var dir = Direction;

            // The transformed copies go through the setters, which renormalize the direction, so
            // any scaling in the matrix does not change its unit length.
            pos.Transform(ref tMatrix);
            dir.Transform(ref tMatrix);

            Position = pos;
            Direction = dir;

            return true;
        }

        /// <summary>
        /// Returns a copy of the line transformed along a direction
        /// </summary>
        /// <param name="vec">The vector</param>
        public CcLine CopyParallel(CcVector3d vec)
        {
            if (!IsValid || !vec.IsValid)
                return Unset;

            // The constructor normalizes the already unit direction again and starts a fresh
            // validity cache.
            return new CcLine(_position + vec, _direction);
        }
        #endregion


        #region IEquatable Interface
        public bool Equals(CcLine other) => (this == other);
        public bool EpsilonEquals(CcLine other) => EpsilonEquals(other, CcSettings.ZeroTolerance);

        /// <summary>
        /// The tolerance applies only to the position; the directions are always compared with
        /// ZeroTolerance.
        /// </summary>
        public bool EpsilonEquals(CcLine other, double tolerance)
            => _position.EpsilonEquals(other._position, tolerance) &&
               _direction.EpsilonEquals(other._direction, CcSettings.ZeroTolerance);

        public bool GetIsValid()
            => _position.IsValid &&
               _direction.IsValid;
        #endregion


        #region Overrides

        /// <summary>
        /// Like ==, compares only position and direction and ignores the cached validity fields;
        /// GetHashCode XORs the same two hashes, so equal lines hash alike.
        /// </summary>
        public override bool Equals(object obj) => obj is CcLine && (this == (CcLine)obj);

        public override int GetHashCode()
            => _position.GetHashCode() ^ _direction.GetHashCode();
        #endregion
    }
}
