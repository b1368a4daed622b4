using System;
using System.Diagnostics;
using CALMENO.GeometryLibrary.Exceptions;
using CALMENO.GeometryLibrary.Interfaces;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    ///     Basic structure representing a 3D vector.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public struct CcVector3d : IComparable, IComparable<CcVector3d>, IEquatable<CcVector3d>, IEpsilonEquatable<CcVector3d>
    {
        /// <summary>
        /// Components are internal so that conversions and CcPointList can read them directly;
        /// writing them this way skips the NeedToValidate flag, so IsValid may return a stale
        /// cached result.
        /// </summary>
        internal double _x;
        internal double _y;
        internal double _z;
        bool _isValid;

        /// <summary>
        /// Conversions to and from GShark and Rhino copy the three doubles with no loss.
        /// </summary>
        public static implicit operator GShark.Geometry.Vector3(CcVector3d point)
        {
            return new GShark.Geometry.Vector3(point._x, point._y, point._z);
        }

        public static implicit operator CcVector3d(
            GShark.Geometry.Vector3 point)
        {
            return new CcVector3d(point.X, point.Y, point.Z);
        }
        
        public static implicit operator CcVector3d(
            Rhino.Geometry.Vector3d vector)
        {
            return new CcVector3d(vector.X, vector.Y, vector.Z);
        }

        public static implicit operator Rhino.Geometry.Vector3d(
            CcVector3d vector)
        {
            return new Rhino.Geometry.Vector3d(vector._x, vector._y, vector._z);
        }

        /// <summary>
        /// Explicit because each component is narrowed from double to float, which loses precision
        /// and can overflow to infinity for large values.
        /// </summary>
        public static explicit operator Vector3(
            CcVector3d vector)
        {
            return new Vector3(
                (float)vector._x,
                (float)vector._y,
                (float)vector._z);
        }

        public Vector3 ToVector3()
        {
            return (Vector3)this;
        }

        /// <summary>
        /// Unitizes a local copy before narrowing, so the caller's vector is unchanged; a zero or
        /// invalid vector fails to unitize and is converted as it stands.
        /// </summary>
        public static explicit operator Vector3h(
            CcVector3d vector)
        {
            if (!vector.IsUnitVector)
            {
                vector.Unitize();
            }

            return new Vector3h(
                (float)vector._x,
                (float)vector._y,
                (float)vector._z);
        }

        public Vector3h ToVector3h()
        {
            return (Vector3h)this;
        }

        /// <summary>
        /// The validity cache starts dirty, so the first IsValid call computes the result from the
        /// components.
        /// </summary>
        public CcVector3d(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcVector3d(CcPoint3d point)
        {
            _x = point._x;
            _y = point._y;
            _z = point._z;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Index 0, 1, 2 maps to X, Y, Z; any other index throws CcIndexOutOfRangeException.
        /// </summary>
        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0:
                        return _x;
                    case 1:
                        return _y;
                    case 2:
                        return _z;

                    default:
                        throw new CcIndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0:
                        _x = value;
                        break;
                    case 1:
                        _y = value;
                        break;
                    case 2:
                        _z = value;
                        break;

                    default:
                        throw new CcIndexOutOfRangeException();
                }
                NeedToValidate = true;
            }
        }

        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                NeedToValidate = true;
            }
        }

        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                NeedToValidate = true;
            }
        }

        public double Z
        {
            get { return _z; }
            set
            {
                _z = value;
                NeedToValidate = true;
            }
        }


        public bool IsUnitVector
        {
            // Compares the length with 1 within an absolute tolerance of about 1.49e-8, so a
            // slightly inexact normalized vector still counts as unit.
            get { return Math.Abs(GetLengthHelper(_x, _y, _z) - 1.0) <= CcMath.SqrtEpsilon; }
        }

        public bool IsUnset
        {
            // Exact comparison with the Unset sentinel, so a vector that is only near Unset is not
            // reported as unset.
            get { return this == Unset; }
        }

        /// <summary>
        /// A valid result is cached until a setter marks the vector dirty again; the arithmetic
        /// methods such as Add, Multiply and Unitize write the fields directly and do not mark it.
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (NeedToValidate || !_isValid)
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
            // Exact zero test with no tolerance, so a Z of 1e-300 makes the vector 3D.
            get { return Z == 0; }
        }

        /// <summary>
        /// Gets a value indicating whether or not a Vector is equal to the zero vector
        /// </summary>
        public bool IsZero
        {
            get { return (_x == 0 && _y == 0 && _z == 0); }
        }

        public double Length
        {
            get { return GetLengthHelper(_x, _y, _z); }
        }

        public double MinimumCoordinate
        {
            get { return ((CcPoint3d)this).MinimumCoordinate; }
        }

        public double MaximumCoordinate
        {
            get { return ((CcPoint3d)this).MaximumCoordinate; }
        }

        public double SquareLength
        {
            get { return _x * _x + _y * _y + _z * _z; }
        }

        /// <summary>
        /// Gets the axis that drives this vector.
        /// The driving axis is the axis [X,Y,Z] of this vector that is largest in absolute value.
        /// </summary>
        public int DrivingAxis
        {
            get
            {
                var ret = 0;
                var tmp = Math.Abs(_x);
                if (Math.Abs(_y) > tmp)
                {
                    tmp = Math.Abs(_y);
                    ret = 1;
                }
                if (Math.Abs(_z) > tmp)
                {
                    ret = 2;
                }
                return ret;
            }
        }

        /// <summary>
        /// Sentinel value returned by methods that fail; IsUnset and ToString recognise it by exact
        /// equality.
        /// </summary>
        public static CcVector3d Unset
        {
            get { return new CcVector3d(CcMath.UnsetDouble, CcMath.UnsetDouble, CcMath.UnsetDouble); } 
        }

        public static CcVector3d XAxis
        {
            get { return new CcVector3d(1, 0, 0); }
        }

        public static CcVector3d YAxis
        {
            get { return new CcVector3d(0, 1, 0); }
        }

        public static CcVector3d ZAxis
        {
            get { return new CcVector3d(0, 0, 1); }
        }

        public static CcVector3d Zero
        {
            get { return new CcVector3d(0, 0, 0); }
        }

        public void Add(CcVector3d vector)
        {
            _x += vector._x;
            _y += vector._y;
            _z += vector._z;
        }

        /// <summary>
        /// Dividing by zero gives infinities or NaN and does not throw.
        /// </summary>
        public void Divide(double d)
        {
            _x /= d;
            _y /= d;
            _z /= d;
        }

        public void Multiply(double m)
        {
            _x *= m;
            _y *= m;
            _z *= m;
        }

        public void Negate()
        {
            _x *= -1.0;
            _y *= -1.0;
            _z *= -1.0;
        }

        public void Subtract(CcVector3d vector)
        {
            _x -= vector._x;
            _y -= vector._y;
            _z -= vector._z;
        }

        public static CcVector3d operator -(CcVector3d vector)
        {
            return new CcVector3d(-vector._x, -vector._y, -vector._z);
        }

        public static CcVector3d operator /(CcVector3d vector, double t)
        {
            return new CcVector3d(vector._x / t, vector._y / t, vector._z / t);
        }

        public static CcVector3d operator *(CcVector3d vector, double t)
        {
            return new CcVector3d(vector._x * t, vector._y * t, vector._z * t);
        }

        public static CcVector3d operator *(double t, CcVector3d vector)
        {
            return new CcVector3d(vector._x * t, vector._y * t, vector._z * t);
        }

        public static double operator *(CcVector3d vector1, CcVector3d vector2)
        {
            return vector1._x * vector2._x + vector1._y * vector2._y + vector1._z * vector2._z;
        }

        public static CcVector3d operator +(CcVector3d vector1, CcVector3d vector2)
        {
            return new CcVector3d(vector1._x + vector2._x, vector1._y + vector2._y, vector1._z + vector2._z);
        }

        public static CcVector3d operator -(CcVector3d vector1, CcVector3d vector2)
        {
            return new CcVector3d(vector1._x - vector2._x, vector1._y - vector2._y, vector1._z - vector2._z);
        }

        public static bool operator ==(CcVector3d a, CcVector3d b)
        {
            return a._x == b._x && a._y == b._y && a._z == b._z;
        }

        public static bool operator !=(CcVector3d a, CcVector3d b)
        {
            return a._x != b._x || a._y != b._y || a._z != b._z;
        }

        /// <summary>
        /// Lexicographic order on X, then Y, then Z, the same order CompareTo uses.
        /// </summary>
        public static bool operator <(CcVector3d a, CcVector3d b)
        {
            if (a.X < b.X)
                return true;
            if (a.X == b.X)
            {
                if (a.Y < b.Y)
                    return true;
                if (a.Y == b.Y)
                {
                    if (a.Z < b.Z)
                        return true;
                }
            }
            return false;
        }

        public static bool operator <=(CcVector3d a, CcVector3d b)
        {
            return a.CompareTo(b) <= 0;
        }

        public static bool operator >(CcVector3d a, CcVector3d b)
        {
            if (a.X > b.X)
                return true;
            if (a.X == b.X)
            {
                if (a.Y > b.Y)
                    return true;
                if (a.Y == b.Y)
                {
                    if (a.Z > b.Z)
                        return true;
                }
            }

            return false;
        }

        public static bool operator >=(CcVector3d a, CcVector3d b)
        {
            return a.CompareTo(b) >= 0;
        }

        public int IsParallelTo(CcVector3d other)
        {
            return IsParallelTo(other, CcSettings.AngleTolerance);
        }

        /// <summary>
        /// Returns 1 when the vectors point the same way, -1 when they point opposite ways, and 0
        /// otherwise; because Angle is computed with Atan2 it stays within [0, π].
        /// </summary>
        public int IsParallelTo(CcVector3d other, double angleTolerance)
        {
            double angle = Angle(this, other);
            if (angle <= angleTolerance)
                return 1;
            return Math.PI - angle <= angleTolerance ? -1 : 0;
        }

        /// <summary>
        /// This module returns true if the input vectors 
        /// are perpendicular.
        /// </summary>
        /// <param name="other">A Vector.</param>
        /// <returns>True if vectors are perpendicular.</returns>
        public bool IsPerpendicularTo(CcVector3d other)
        {
            return IsPerpendicularTo(other, CcSettings.AngleTolerance);
        }

        /// <summary>
        /// This module returns true if the input vectors 
        /// are at right angles to each other.
        /// </summary>
        /// <param name="other">A Vector.</param>
        /// <param name="angleTolerance">The angle tolerance (in radians) used to determine whether or not the vectors are perpendicular.</param>
        /// <returns>True if vectors are perpendicular.</returns>
        public bool IsPerpendicularTo(CcVector3d other, double angleTolerance)
        {
            // If either vector has zero length the result is false and no division is done.
            var rc = false;
            double len = Length * other.Length;
            if (len > 0.0)
            {
                double d = (_x * other._x + _y * other._y + _z * other._z) / len;
                // The cosine is compared with the sine of the tolerance because cos(90° - t) =
                // sin(t); with a tolerance of 0.01 rad any |cos| up to about 0.01 passes.
                if (Math.Abs(d) <= Math.Sin(angleTolerance))
                    rc = true;
            }

            return rc;
        }

        /// <summary>
        /// This method will return True if the vector length is smaller than the ZeroTolerance.
        /// This method has no effect on the vector itself.
        /// </summary>
        /// <returns>True if the vector length is smaller than the ZeroTolerance, otherwise False.</returns>
        public bool IsTiny()
        {
            return IsTiny(CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Determines whether every component of this vector lies within the tolerance of zero.
        /// </summary>
        /// <param name="tolerance">The tolerance.</param>
        /// <returns>True if all components are within the tolerance, otherwise False.</returns>
        public bool IsTiny(double tolerance)
        {
            // Each component is tested on its own, not the length, so (t, t, t) passes even though
            // its length is t·√3.
            return Math.Abs(_x) <= tolerance && Math.Abs(_y) <= tolerance && Math.Abs(_z) <= tolerance;
        }

        /// <summary>
        /// Sets this vector to be perpendicular to another one.
        /// </summary>
        /// <param name="other">A vector.</param>
        /// <returns>For valid input parameters, False is returned when the input vector is numerically zero or a normalized vector cannot be computed using the tolerance provided,
        /// True is returned on success.</returns>
        public bool PerpendiculateTo(CcVector3d other)
        {
            // Sets this vector to a perpendicular built by swapping the two largest-magnitude
            // components of other, negating one of them, and zeroing the third; the dot product is
            // then zero. For (0, 3, 4) the result is (0, -4, 3).
            int largestIndex, secondIndex;
            var zeroIndex = 2;
            double largest;
            double negatedSecond;
            if (Math.Abs(other._y) > Math.Abs(other._x))
            {
                if (Math.Abs(other._z) > Math.Abs(other._y))
                {
                    largestIndex = 2;
                    secondIndex = 1;
                    zeroIndex = 0;
                    largest = other._z;
                    negatedSecond = -other._y;
                }
                else
                {
                    if (Math.Abs(other._z) >= Math.Abs(other._x))
                    {
                        largestIndex = 1;
                        secondIndex = 2;
                        zeroIndex = 0;
                        largest = other._y;
                        negatedSecond = -other._z;
                    }
                    else
                    {
                        largestIndex = 1;
                        secondIndex = 0;
                        zeroIndex = 2;
                        largest = other._y;
                        negatedSecond = -other._x;
                    }
                }
            }
            else
            {
                if (Math.Abs(other._z) > Math.Abs(other._x))
                {
                    largestIndex = 2;
                    secondIndex = 0;
                    zeroIndex = 1;
                    largest = other._z;
                    negatedSecond = -other._x;
                }
                else
                {
                    if (Math.Abs(other._z) > Math.Abs(other._y))
                    {
                        largestIndex = 0;
                        secondIndex = 2;
                        zeroIndex = 1;
                        largest = other._x;
                        negatedSecond = -other._z;
                    }
                    else
                    {
                        largestIndex = 0;
                        secondIndex = 1;
                        zeroIndex = 2;
                        largest = other._x;
                        negatedSecond = -other._y;
                    }
                }
            }

            this[largestIndex] = negatedSecond;
            this[secondIndex] = largest;
            this[zeroIndex] = 0.0;
            // Fails only when the largest component is zero, meaning other is the zero vector;
            // this vector is still overwritten with zeros.
            return largest != 0.0;
        }

        /// <summary>
        /// Reverses the direction of this vector.
        /// </summary>
        /// <returns>True on success, false if the vector is not valid.</returns>
        public bool Reverse()
        {
            if (!IsValid)
                return false;
            _x = -_x;
            _y = -_y;
            _z = -_z;
            return true;
        }

        /// <summary>
        /// Rotates a vector about an axis.
        /// </summary>
        /// <param name="angleRadians">Angle of rotation in radians.</param>
        /// <param name="rotationAxis">Axis of rotation. </param>
        public bool Rotate(double angleRadians, CcVector3d rotationAxis)
        {
            // The angle and the axis are validated before the matrix is built, so NaN input
            // returns false without changing the vector.
            if (!CcMath.IsValidDouble(angleRadians) || !rotationAxis.IsValid)
                return false;
            CcTMatrix xform = CcTMatrix.CreateRotation(rotationAxis, angleRadians);
            if (!xform.IsValid)
                return false;
            Transform(ref xform);
            return IsValid;
        }

        public CcVector3d Round(int fractionalDigits)
        {
            var x = Math.Round(_x, fractionalDigits);
            var y = Math.Round(_y, fractionalDigits);
            var z = Math.Round(_z, fractionalDigits);
            return new CcVector3d(x, y, z);
        }

        /// <summary>
        /// Reduces this vector to unit length.
        /// </summary>
        /// <returns>true on success, false on failure.</returns>
        /// <remarks>This function will fail if the vector has zero length 
        /// and will return false and leave the vector unchanged.</remarks>
        public bool Unitize()
        {
            // An invalid vector is left unchanged and false is returned.
            if (!IsValid)
                return false;

            double d = GetLengthHelper(_x, _y, _z);
            if (d == 0.0)
                return false;

            _x /= d;
            _y /= d;
            _z /= d;
            return true;
        }

        /// <summary>
        /// Returns a unit length copy of this vector.
        /// </summary>
        /// <returns>Unit vector on success, Unset on failure.</returns>
        /// <remarks>This function will fail if the vector has zero length.</remarks>
        public CcVector3d ToUnitVector()
        {
            // Unitizes a copy of the struct, so this vector is not modified.
            CcVector3d copy = this;
            return copy.Unitize() ? copy : Unset;
        }

        /// <summary>
        /// Uses only the upper-left 3x3 block, so translation has no effect on a direction vector.
        /// Entries are read with the row index as the input component, so M10 multiplies y when
        /// computing x.
        /// </summary>
        public void Transform(ref CcTMatrix tMatrix)
        {
            var valid = IsValid;
            if (!valid)
            {
                return;
            }

            double newX = tMatrix.M00 * this._x + tMatrix.M10 * this._y + tMatrix.M20 * this._z;
            double newY = tMatrix.M01 * this._x + tMatrix.M11 * this._y + tMatrix.M21 * this._z;
            double newZ = tMatrix.M02 * this._x + tMatrix.M12 * this._y + tMatrix.M22 * this._z;

            this._x = newX;
            this._y = newY;
            this._z = newZ;
        }

        /// <summary>
        /// Projects a vector onto a plane
        /// </summary>
        /// <param name="plane">Projection plane</param>
        /// <param name="unitize">if True, then the projected vector is unitized</param>
        /// <returns>the projected vector on success and Unset on failure</returns>
        public CcVector3d ProjectToPlane(CcPlane plane, bool unitize)
        {
            if (!IsValid)
                return Unset;

            // Treats the vector as an offset from the plane origin, maps that point into plane
            // coordinates, drops the normal component, and maps back.
            CcPoint3d p = plane.Origin + this;

            CcPoint3d a = plane.PointToPlane(p);

            a.Z = 0.0;
            p = plane.PointToWorld(a);

            CcVector3d result = p - plane.Origin;

            // If the projection has zero length, Unitize fails and the zero vector is returned
            // rather than Unset.
            if (unitize)
                result.Unitize();

            return result;
        }

        /// <summary>
        /// Returns the unsigned angle between two vectors.
        /// </summary>
        /// <param name="a">The first vector.</param>
        /// <param name="b">The second vector.</param>
        /// <returns>The angle in radians.</returns>
        public static double VectorAngle(CcVector3d a, CcVector3d b)
        {
            return Angle(a, b);
        }

        /// <summary>
        /// Gets the unsigned angle between two vectors measured in the given plane.
        /// </summary>
        /// <param name="a">First vector.</param>
        /// <param name="b">Second vector.</param>
        /// <param name="plane">The plane in which the angle is measured.</param>
        /// <returns>The angle in radians between the two vectors.</returns>
        public static double VectorAngle(CcVector3d a, CcVector3d b, CcPlane plane)
        {
            return Angle(a, b, plane, false);
        }

        public static double Angle(CcVector3d a, CcVector3d b)
        {
            // Atan2 of the cross-product length and the dot product stays accurate for nearly
            // parallel vectors, where acos of the dot product loses precision; the result is 0
            // when either vector is zero.
            double n = DotProduct(a, b);
            return Math.Atan2(CrossProduct(a, b).Length, n);
        }

        public static double AngleDegrees(CcVector3d a, CcVector3d b)
        {
            var radians = Angle(a, b);
            // 57.29577951308232 is 180/π. The Unset check never triggers because Atan2 never
            // returns that value.
            return radians != CcMath.UnsetDouble ? radians * CcAngle.RadiansToDegreesFactor : radians;
        }

        public static double Angle(CcVector3d a, CcVector3d b, CcPlane plane, bool counterclockwise)
        {
            var p1 = plane.PointToPlane(plane.Origin + a);
            var p2 = plane.PointToPlane(plane.Origin + b);
            // Measures the difference between the polar angles in plane coordinates, so any
            // component along the plane normal is ignored.
            var angle = Math.Atan2(p2._y, p2._x) - Math.Atan2(p1._y, p1._x);
            if (counterclockwise)
            {
                // In counterclockwise mode the result is moved into [0, 2π). Otherwise its
                // absolute value is taken and folded to at most π.
                if (angle < 0.0)
                    angle += 2.0 * Math.PI;
            }
            else
            {
                angle = Math.Abs(angle);
                if (angle > Math.PI)
                    angle = 2.0 * Math.PI - angle;
            }

            return angle;
        }

        /// <summary>
        /// Calculates the cross product of two vectors.
        /// </summary>
        /// <param name="a">Left side of the cross product operation.</param>
        /// <param name="b">Right side of the cross product operation.</param>
        /// <returns>Vector representing the cross product.</returns>
        public static CcVector3d CrossProduct(CcVector3d a, CcVector3d b)
        {
            return new CcVector3d(
                a._y * b._z - b._y * a._z,
                a._z * b._x - b._z * a._x,
                a._x * b._y - b._x * a._y
                );
        }

        /// <summary>
        /// Calculates the dot product of two vectors.
        /// </summary>
        /// <param name="a">Left side of the dot product operation.</param>
        /// <param name="b">Right side of the dot product operation.</param>
        /// <returns>Scalar value of the dot product.</returns>
        public static double DotProduct(CcVector3d a, CcVector3d b)
        {
            return a._x * b._x + a._y * b._y + a._z * b._z;
        }

        public static CcVector3d PerpendicularTo(CcVector3d other)
        {
            // Starts from Unset so that a failed attempt is reported as Unset instead of a zero
            // vector.
            var result = Unset;
            return result.PerpendiculateTo(other) ? result : Unset;
        }

        /// <summary>
        /// Calculates the length of a vector 3D.
        /// </summary>
        /// <param name="x">X factor of Vector 3D</param>
        /// <param name="y">Y factor of Vector 3D</param>
        /// <param name="z">Z factor of Vector 3D</param>
        /// <returns>double value representing the length of the input vector</returns>
        internal static double GetLengthHelper(double x, double y, double z)
        {
            // Scaled hypotenuse: the largest component is divided out before squaring to avoid
            // overflow or underflow. For (3, 4, 0) it computes 4·√(1 + 0.5625) = 5.
            double largest = Math.Abs(x);
            double other1 = Math.Abs(y);
            double other2 = Math.Abs(z);
            double temp;
            if (other1 >= largest && other1 >= other2)
            {
                temp = largest;
                largest = other1;
                other1 = temp;
            }
            else if (other2 >= largest && other2 >= other1)
            {
                temp = largest;
                largest = other2;
                other2 = temp;
            }
            // The threshold is the smallest normal double; at or below it, scaling would lose
            // precision, so the largest component is returned directly, or 0 if it is zero or
            // invalid.
            if (largest > CcMath.PositiveDoubleMinValue)
            {
                temp = 1.0 / largest;
                other1 *= temp;
                other2 *= temp;
                return largest * Math.Sqrt(1.0 + other1 * other1 + other2 * other2);
            }
            return (largest > 0.0 && CcMath.IsValidDouble(largest)) ? largest : 0.0;
        }

        #region IComparable Implementation

        public int CompareTo(object obj)
        {
            if (obj is CcVector3d)
                return this.CompareTo((CcVector3d)obj);
            throw new ArgumentException("Input must be of type CcVector3d", "obj");
        }

        public int CompareTo(CcVector3d other)
        {
            if (this._x < other._x)
                return -1;
            if (this._x > other._x)
                return 1;
            if (this._y < other._y)
                return -1;
            if (this._y > other._y)
                return 1;
            if (this._z < other._z)
                return -1;
            return this._z > other._z ? 1 : 0;
        }
        #endregion

        #region IEquatable implementation
        public bool Equals(CcVector3d other)
        {
            return this == other;
        }

        #endregion

        #region IEpsilonEquatable Implementation

        public bool EpsilonEquals(CcVector3d other)
        {
            return EpsilonEquals(other, CcSettings.ZeroTolerance);
        }

        public bool EpsilonEquals(CcVector3d other, double tolerance)
        {
            return CcMath.EpsilonEquals(_x, other._x, tolerance) && CcMath.EpsilonEquals(_y, other._y, tolerance) && CcMath.EpsilonEquals(_z, other._z, tolerance);
        }
        #endregion

        #region IValid Implementation

        public bool GetIsValid()
        {
            return CcMath.IsValidDouble(this._x) && CcMath.IsValidDouble(this._y) && CcMath.IsValidDouble(this._z);
        }
        #endregion

        #region Overrides

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is CcVector3d))
                return false;
            return Equals((CcVector3d)obj);
        }

        /// <summary>
        /// XOR of the components makes permutations such as (1, 2, 3) and (3, 2, 1) collide; this
        /// is harmless for correctness but weakens hashing.
        /// </summary>
        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }

        public override string ToString()
        {
            if (IsUnset)
                return "CcVector3d.Unset";

            // In 2D space mode Z is omitted from the text even if it is non-zero. Invariant
            // culture keeps the decimal point fixed.
            return CcGlobals.SpaceMode == CcSpaceMode.Space3D
                ? $"{_x.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {_y.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {_z.ToString(System.Globalization.CultureInfo.InvariantCulture)}"
                : $"{_x.ToString(System.Globalization.CultureInfo.InvariantCulture)}, {_y.ToString(System.Globalization.CultureInfo.InvariantCulture)}";
        }

        #endregion
    }
}
