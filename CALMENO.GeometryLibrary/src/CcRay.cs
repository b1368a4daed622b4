/*
 * Models a half-line from a position along a direction that, unlike CcLine, is stored as given, so
 * parameters count multiples of the direction's length. Both components are readonly and set only
 * by the constructor, which requests one validity check that IsValid then caches. ClosestPoint and
 * DistanceTo build on ClosestParameter, which clamps at zero so that points behind the origin map
 * to the origin.
 */
using System;
using System.Linq;
using CALMENO.GeometryLibrary;
using CALMENO.GeometryLibrary.Interfaces;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// CALMENO implementation of rhino ray
    /// </summary>
    public struct CcRay : IEquatable<CcRay>, IEpsilonEquatable<CcRay>, IValidated
    {
        #region Ctors
        public CcRay(CcPoint3d position, CcVector3d direction)
        {
            _position = position;
            // Not normalized, so PointAt(1) is the position plus the full direction vector.
            _direction = direction;
            _isValid = false;
            NeedToValidate = true;
        }
        #endregion

        #region Operators
        public static implicit operator Rhino.Geometry.Ray3d(CcRay other) =>
            new Rhino.Geometry.Ray3d(other._position, other._direction);
        public static implicit operator CcRay(Rhino.Geometry.Ray3d other) =>
            new CcRay(other.Position, other.Direction);

        /// <summary>
        /// Produces a finite segment of length 1e20 starting at the position; the segment
        /// constructor unitizes the direction before scaling it.
        /// </summary>
        public static explicit operator CcLineSegment(CcRay other) =>
            new CcLineSegment(other.Position, other.Direction, 1e20);


        public static bool operator ==(CcRay a, CcRay b) => a._position == b._position &&
                                                            a._direction == b._direction;

        public static bool operator !=(CcRay a, CcRay b) => a._position != b._position ||
                                                            a._direction != b._direction;
        #endregion


        #region Fields
        internal readonly CcPoint3d _position;
        internal readonly CcVector3d _direction;
        private bool _isValid;
        #endregion


        #region Properties
        public CcPoint3d Position => _position;

        public CcVector3d Direction => _direction;


        /// <summary>
        /// A default-initialized ray has NeedToValidate and _isValid both false, so it reports
        /// invalid without any check.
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
        /// <summary>
        /// Requires the z components to be exactly zero, with no tolerance.
        /// </summary>
        public bool Is2d => _position._z == 0 && _direction._z == 0;
        #endregion

        #region Methods
        public CcPoint3d PointAt(double t)
        {
            if (!IsValid || !CcMath.IsValidDouble(t))
                return CcPoint3d.Unset;

            return
              _position + _direction * t;
        }

        public double DistanceTo(CcPoint3d testPoint)
          => ClosestPoint(testPoint).DistanceTo(testPoint);

        public CcPoint3d ClosestPoint(CcPoint3d testPoint)
        {
            if (!IsValid || !testPoint.IsValid)
                return CcPoint3d.Unset;

            var v = testPoint - Position;

            if (v.IsTiny())
                return Position;

            var t = ClosestParameter(testPoint);

            t = Math.Max(t, 0.0);

            return PointAt(t);
        }

        /// <summary>
        /// Computes t = d·(p − o)/(d·d). For example, position (0,0,0), direction (2,0,0) and test
        /// point (4,3,0) give t = 8/4 = 2, PointAt(2) = (4,0,0) and distance 3, while (−1,5,0)
        /// gives −0.5, which is clamped to 0.
        /// </summary>
        public double ClosestParameter(CcPoint3d testPoint)
        {
            var t = 0.0;

            if (!IsValid || !testPoint.IsValid)
                return CcMath.UnsetDouble;

            var v = testPoint - Position;

            if (v.IsTiny())
                return 0.0;

            // A zero-length direction skips the division and leaves t at 0.
            if (Direction.SquareLength > 0.0)
                t = CcVector3d.DotProduct(
                  Direction,
                  (testPoint - Position)
                  ) / CcVector3d.DotProduct(
                      Direction,
                      Direction
                  );

            t = Math.Max(t, 0.0);

            return t;
        }
        #endregion

        #region IEquatable Interface

        public bool Equals(CcRay other) => this == other;

        public bool EpsilonEquals(CcRay other) => EpsilonEquals(other, CcSettings.ZeroTolerance);

        /// <summary>
        /// Unlike CcLine, the given tolerance applies to both position and direction.
        /// </summary>
        public bool EpsilonEquals(CcRay other, double tolerance) =>
          _position.EpsilonEquals(other._position, tolerance) &&
          _direction.EpsilonEquals(other._direction, tolerance);


        public bool GetIsValid() => _position.IsValid &&
                                    _direction.IsValid;

        #endregion


        #region Overrides

        /// <summary>
        /// Compares only position and direction; the validity fields affect neither equality nor
        /// the XOR hash.
        /// </summary>
        public override bool Equals(object obj) => obj is CcRay && this == (CcRay)obj;

        public override int GetHashCode() => _position.GetHashCode() ^ _direction.GetHashCode();
        #endregion
    }
}
