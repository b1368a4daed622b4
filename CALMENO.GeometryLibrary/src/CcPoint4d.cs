/*
 * Stores a homogeneous point (x, y, z, w) for weighted geometry and converts it to and from
 * Rhino's Point4d. Equality and hashing work on copies scaled to unit length by Normalize, so
 * positive multiples of one vertex compare equal. Addition and subtraction combine two weighted
 * points so the Cartesian results add or subtract when the weights are positive. Validity is
 * computed lazily: setters raise NeedToValidate and IsValid recomputes it. Transform applies a
 * full 4x4 matrix, including the weight row.
 */
using CALMENO.GeometryLibrary.Interfaces;
using System;
using System.Diagnostics;
using System.Xml.Linq;

namespace CALMENO.GeometryLibrary
{
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public struct CcPoint4d : IEquatable<CcPoint4d>, IEpsilonEquatable<CcPoint4d>, IValidated
    {
        internal double _x, _y, _z, _w;
        private bool _isValid;

        #region Conversions
        public static implicit operator CcPoint4d(Rhino.Geometry.Point4d point) => new CcPoint4d(point.X, point.Y, point.Z, point.W);
        public static implicit operator Rhino.Geometry.Point4d(CcPoint4d point) => new Rhino.Geometry.Point4d(point._x, point._y, point._z, point._w);
        #endregion Conversions

        #region Constructors
        public CcPoint4d(double x, double y, double z, double w)
        {
            _x = x; _y = y; _z = z; _w = w;
            _isValid = false; NeedToValidate = true;
        }

        public CcPoint4d(CcPoint3d point)
        {
            _x = point._x; _y = point._y; _z = point._z; _w = 1;
            _isValid = false; NeedToValidate = true;
        }

        public CcPoint4d(CcPoint4d point)
        {
            _x = point._x; _y = point._y; _z = point._z; _w = point._w;
            _isValid = false; NeedToValidate = true;
        }
        #endregion Constructors

        /// <summary>
        /// Indices 0 to 3 map to x, y, z and w; any other index throws IndexOutOfRangeException,
        /// and the setter flags revalidation.
        /// </summary>
        internal double this[int index] 
        {
            get
            {
                if (index == 0) return _x;
                if (index == 1) return _y;
                if (index == 2) return _z;
                if (index == 3) return _w;
                throw new IndexOutOfRangeException();
            }
            set
            {
                if (index == 0) _x = value;
                else if (index == 1) _y = value;
                else if (index == 2) _z = value;
                else if (index == 3) _w = value;
                else throw new IndexOutOfRangeException();
                NeedToValidate = true;
            }
        }

        public double X { get => _x; set { _x = value;  NeedToValidate = true; } }
        public double Y { get => _y; set { _y = value; NeedToValidate = true; } }
        public double Z { get => _z; set { _z = value; NeedToValidate = true; } }
        public double W { get => _w; set { _w = value; NeedToValidate = true; } }

        /// <summary>
        /// Uses the normalized, tolerance-based ==, not an exact field check.
        /// </summary>
        public bool IsUnset => this == Unset;
        /// <summary>
        /// Also recomputes whenever the cached result is false, so only a valid result stays cached
        /// between setter calls.
        /// </summary>
        public bool IsValid { get { if (NeedToValidate || !_isValid) { _isValid = GetIsValid(); NeedToValidate = false; } return _isValid; } }
        public bool NeedToValidate { get; private set; }
        public bool Is2d => _z == 0.0;

        #region Operators
        public static CcPoint4d Unset => new CcPoint4d(CcMath.UnsetDouble, CcMath.UnsetDouble, CcMath.UnsetDouble, CcMath.UnsetDouble);

        /// <summary>
        /// Compares normalized copies within SqrtEpsilon per component. Example: (1,2,3,1) and
        /// (2,4,6,2) both normalize to (1,2,3,1)/√15 and are equal. All-zero points stay zero and
        /// compare equal.
        /// </summary>
        public static bool operator ==(CcPoint4d a, CcPoint4d b)
        {
            var first = a;
            var second = b;
            first.Normalize();
            second.Normalize();
            const double tolerance = CcMath.SqrtEpsilon;
            return Math.Abs(first._x - second._x) <= tolerance &&
                   Math.Abs(first._y - second._y) <= tolerance &&
                   Math.Abs(first._z - second._z) <= tolerance &&
                   Math.Abs(first._w - second._w) <= tolerance;
        }

        public static bool operator !=(CcPoint4d a, CcPoint4d b) => !(a == b);

        /// <summary>
        /// Zero weights mark pure vectors, so components add directly. If only the first weight is
        /// zero, the result takes the second weight; if only the second is zero, it keeps the
        /// first.
        /// </summary>
        public static CcPoint4d operator +(CcPoint4d point1, CcPoint4d point2)
        {
            var sum = point1;
            if (point1._w == point2._w || point1._w == 0.0 || point2._w == 0.0)
            {
                sum._x += point2._x;
                sum._y += point2._y;
                sum._z += point2._z;
                if (point1._w == 0.0)
                    sum._w = point2._w;
            }
            else
            {
                // Signed square roots of the weights. Example: (2,0,0,4) + (1,0,0,1) gives r0 = 2
                // and r1 = 1, so x = 2·0.5 + 1·2 = 3 and w = 2. That is Cartesian 1.5, which
                // equals 0.5 + 1.
                var root_w0 = point1._w > 0.0 ? Math.Sqrt(point1._w) : -Math.Sqrt(-point1._w);
                var root_w1 = point2._w > 0.0 ? Math.Sqrt(point2._w) : -Math.Sqrt(-point2._w);

                var w = root_w1 / root_w0;
                var invW = root_w0 / root_w1;

                sum._x = point1._x * w + point2._x * invW;
                sum._y = point1._y * w + point2._y * invW;
                sum._z = point1._z * w + point2._z * invW;
                sum._w = root_w0 * root_w1;
            }
            return sum;
        }

        public static CcPoint4d operator -(CcPoint4d point1, CcPoint4d point2)
        {
            var sum = point1;
            if (point1._w == point2._w || point1._w == 0.0 || point2._w == 0.0)
            {
                sum._x -= point2._x;
                sum._y -= point2._y;
                sum._z -= point2._z;
                if (point1._w == 0.0)
                    sum._w = point2._w;
            }
            else
            {
                // Same scheme as +, with the second point subtracted. Example: (2,0,0,4) −
                // (1,0,0,1) gives x = 1 − 2 = −1 and w = 2, which is Cartesian −0.5.
                var root_w0 = point1._w > 0.0 ? Math.Sqrt(point1._w) : -Math.Sqrt(-point1._w);
                var root_w1 = (point2._w > 0.0 ? Math.Sqrt(point2._w) : -Math.Sqrt(-point2._w));

                var w = root_w1 / root_w0;
                var invW = root_w0 / root_w1;

                sum._x = point1._x * w - point2._x * invW;
                sum._y = point1._y * w - point2._y * invW;
                sum._z = point1._z * w - point2._z * invW;
                sum._w = root_w0 * root_w1;
            }
            return sum;
        }

        /// <summary>
        /// Scales all four components, so the Cartesian location stays the same for any nonzero d.
        /// </summary>
        public static CcPoint4d operator *(CcPoint4d point, double d) => new CcPoint4d(point._x * d, point._y * d, point._z * d, point._w * d);

        /// <summary>
        /// The plain four-component dot product, with the weight included like any other component.
        /// </summary>
        public static double operator *(CcPoint4d point1, CcPoint4d point2) => point1._x * point2._x + point1._y * point2._y + point1._z * point2._z + point1._w * point2._w;

        // Normalize the homogeneous number such that it has unit length.
        private bool Normalize()
        {
            // Finds the largest absolute component and divides by it before squaring, which keeps
            // the sum of squares away from overflow and underflow. Example: (3,0,4,0) gives max 4,
            // scaled values (0.75,0,1,0), root 1.25 and norm 0.2, so the result is (0.6,0,0.8,0).
            // An all-zero point returns false and is left unchanged.
            var abs = new double[] { Math.Abs(_x), Math.Abs(_y), Math.Abs(_z), Math.Abs(_w) };
            int bigIndex = (abs[1] > abs[0] ? 1 : 0);
            if (abs[2] > Math.Abs(this[bigIndex]))
                bigIndex = 2;
            if (abs[3] > Math.Abs(this[bigIndex]))
                bigIndex = 3;
            var max = abs[bigIndex];

            if(max > 0.0)
            {
                var maxinv = 1.0 / max;
                abs[0] *= maxinv;
                abs[1] *= maxinv;
                abs[2] *= maxinv;
                abs[3] *= maxinv;
                abs[bigIndex] = 1.0;
                var norm = 1.0 / (max * Math.Sqrt(abs[0] * abs[0] + abs[1] * abs[1] + abs[2] * abs[2] + abs[3] * abs[3]));
                // Goes through operator *, which builds a new struct, so the validity flags reset
                // as well.
                this *= norm;
                return true;
            }
            return false;
        }
        #endregion Operators
        /// <summary>
        /// Multiplies the column vector (x,y,z,w) by the matrix, so the translation column is
        /// scaled by w and the bottom row can change the weight.
        /// </summary>
        public void Transform(CcTMatrix tMatrix)
        {
            var p0 = tMatrix._m00 * this._x + tMatrix._m01 * this._y + tMatrix._m02 * this._z + tMatrix._m03 * this._w;
            var p1 = tMatrix._m10 * this._x + tMatrix._m11 * this._y + tMatrix._m12 * this._z + tMatrix._m13 * this._w;
            var p2 = tMatrix._m20 * this._x + tMatrix._m21 * this._y + tMatrix._m22 * this._z + tMatrix._m23 * this._w;
            var p3 = tMatrix._m30 * this._x + tMatrix._m31 * this._y + tMatrix._m32 * this._z + tMatrix._m33 * this._w;
            this._x = p0;
            this._y = p1;
            this._z = p2;
            this._w = p3;
        }

        public bool Equals(CcPoint4d point) => this == point;
        #region CcIEquatable
        public bool EpsilonEquals(CcPoint4d other) => EpsilonEquals(other, CcSettings.ZeroTolerance);

        /// <summary>
        /// Compares raw components with no normalization, so (1,2,3,1) and (2,4,6,2) are == but not
        /// EpsilonEquals.
        /// </summary>
        public bool EpsilonEquals(CcPoint4d other, double tolerance)
        {
            return CcMath.EpsilonEquals(_x, other._x, tolerance) &&
                   CcMath.EpsilonEquals(_y, other._y, tolerance) &&
                   CcMath.EpsilonEquals(_z, other._z, tolerance) &&
                   CcMath.EpsilonEquals(_w, other._w, tolerance);
        }
        #endregion CcIEquatable
        #region CcIValidable
        /// <summary>
        /// Any finite weight passes, including zero and negative values, unlike CcControlPoint,
        /// which requires a positive weight.
        /// </summary>
        public bool GetIsValid() => _x.IsValidDouble() && _y.IsValidDouble() && _z.IsValidDouble() && _w.IsValidDouble();
        #endregion CcIValidable

        #region Equals & HashCode
        public override bool Equals(object obj) => obj is CcPoint4d && this == (CcPoint4d)obj;
        /// <summary>
        /// Hashes a normalized copy, so like == the hash follows the normalized components rather
        /// than the raw scale.
        /// </summary>
        public override int GetHashCode()
        {
            var a = this;
            a.Normalize();
            return a._x.GetHashCode() ^ a._y.GetHashCode() ^ a._z.GetHashCode() ^ a._w.GetHashCode();
        }
        #endregion Equals & HashCode
    }
}
