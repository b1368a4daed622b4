using System;
using System.Globalization;
using CALMENO.GeometryLibrary.Exceptions;
using CALMENO.GeometryLibrary.Interfaces;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a 2D (two-dimensional) point in a Cartesian (rectangular) coordinate system 
    /// with coordinates X and Y. A point has no equivalent geometrical concept layer: it represents 
    /// singular position in 2D space.
    /// </summary>
    public struct CcPoint2d : IComparable, IValidated
    {
        #region Member data
        double _x;
        double _y;

        bool _isValid;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <c>CcPoint2d</c> class.
        /// </summary>
        /// <param name="x">X coordinate of a point.</param>
        /// <param name="y">Y coordinate of a point.</param>
        public CcPoint2d(double x, double y)
        {
            _x = x;
            _y = y;
            // Validity is computed lazily, on the first read of IsValid after construction or
            // after a change.
            _isValid = false;
            NeedToValidate = true;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Obtain a x coordinate of a point
        /// </summary>
        public double X => _x;

        /// <summary>
        /// Obtain a y coordinate of a point
        /// </summary>
        public double Y => _y;

        // Static initializers
        /// <summary>
        /// Returns a point whose coordinates are the unset value, a value that means invalid or unset.
        /// </summary>
        public static CcPoint2d Unset => new CcPoint2d(CcMath.UnsetDouble, CcMath.UnsetDouble);

        /// <summary>
        /// Returns a point whose coordinates are all zero.
        /// </summary>
        public static CcPoint2d Zero => new CcPoint2d(0.0, 0.0);

        /// <summary>
        /// Returns true if point is <c>Unset</c>.
        /// </summary>
        public bool IsUnset => this == Unset;

        /// <summary>
        /// Returns true if point objects are valid.
        /// </summary>
        public bool IsValid
        {
            // A valid result is cached until the next write through the indexer. Because this is a
            // struct, reading IsValid through a copy does not update the cache on the original.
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

        /// <summary>
        /// Returns true if point coordinates are all zero.
        /// </summary>
        public bool IsZero => this == Zero;

        /// <summary>
        /// Gets or sets the value of the 2D point coordinate.
        /// </summary>
        /// <param name="index">0=x, 1=y</param>
        /// <returns>The component value.</returns>
        public double this[int index]
        {
            get
            {
                if (index == 0) return _x;
                if (index == 1) return _y;
                // Only index 0 (X) and 1 (Y) are accepted; any other index throws.
                throw new CcIndexOutOfRangeException();
            }
            set
            {
                if (index == 0) { _x = value; }
                else if (index == 1) { _y = value; }
                else { throw new CcIndexOutOfRangeException(); }
                NeedToValidate = true;
            }
        }
        #endregion

        #region Operators

        /// <summary>
        /// Defines the unary minus operator.
        /// </summary>
        public static CcPoint2d operator -(CcPoint2d point)
        {
            return new CcPoint2d(-point._x, -point._y);
        }

        /// <summary>
        /// Divides a 2D point with a scalar.
        /// </summary>
        public static CcPoint2d operator /(CcPoint2d point, double t)
        {
            return new CcPoint2d(point._x / t, point._y / t);
        }

        /// <summary>
        /// Multiplies a 2D point with a scalar.
        /// </summary>
        public static CcPoint2d operator *(CcPoint2d point, double t)
        {
            return new CcPoint2d(point._x * t, point._y * t);
        }

        /// <summary>
        /// Multiplies a 2D point with a scalar.
        /// </summary>
        public static CcPoint2d operator *(double t, CcPoint2d point)
        {
            return new CcPoint2d(point._x * t, point._y * t);
        }

        /// <summary>
        /// Adds two 2D points and returns the result as a new 2D point.
        /// </summary>
        public static CcPoint2d operator +(CcPoint2d point1, CcPoint2d point2)
        {
            return new CcPoint2d(point1._x + point2._x, point1._y + point2._y);
        }

        /// <summary>
        /// Adds a 2D point and a 2D vector and returns the result as a new 2D point.
        /// </summary>
        public static CcPoint2d operator +(CcPoint2d point, CcVector2d vector)
        {
            return new CcPoint2d(point._x + vector._x, point._y + vector._y);
        }

        /// <summary>
        /// Adds a 2D point and a 2D vector and returns the result as a new 2D point.
        /// </summary>
        public static CcPoint2d operator +(CcVector2d vector, CcPoint2d point)
        {
            return new CcPoint2d(point._x + vector._x, point._y + vector._y);
        }

        /// <summary>
        /// Subtracts a 2D vector from a 2D point and returns the result as a new 2D point.
        /// </summary>
        public static CcPoint2d operator -(CcPoint2d point, CcVector2d vector)
        {
            return new CcPoint2d(point._x - vector._x, point._y - vector._y);
        }

        /// <summary>
        /// Subtracts a 2D point from another and returns the result as a 2D vector.
        /// </summary>
        public static CcVector2d operator -(CcPoint2d point1, CcPoint2d point2)
        {
            return new CcVector2d(point1._x - point2._x, point1._y - point2._y);
        }

        /// <summary>
        /// Tests for exact equality between two 2D points.
        /// </summary>
        public static bool operator ==(CcPoint2d point1, CcPoint2d point2)
        {
            // Comparison is exact with no tolerance. If either coordinate is NaN the points are
            // never equal, and != is true.
            return point1._x == point2._x && point1._y == point2._y;
        }

        /// <summary>
        /// Tests for exact inequality between two 2D points.
        /// </summary>
        public static bool operator !=(CcPoint2d point1, CcPoint2d point2)
        {
            return !(point1._x == point2._x && point1._y == point2._y);
        }

        /// <summary>
        /// Defines the 'greater than' operator.
        /// </summary>
        public static bool operator >(CcPoint2d point1, CcPoint2d point2)
        {
            // Ordering compares X first and uses Y only when the X values are equal, so (1,5) <
            // (2,0).
            if (point1._x > point2._x) return true;
            if (point1._x == point2._x && point1._y > point2._y) return true;
            return false;
        }

        /// <summary>
        /// Defines the 'greater or equal' operator.
        /// </summary>
        public static bool operator >=(CcPoint2d point1, CcPoint2d point2)
        {
            return point1.CompareTo(point2) >= 0;
        }

        /// <summary>
        /// Defines the 'less than' operator.
        /// </summary>
        public static bool operator <(CcPoint2d point1, CcPoint2d point2)
        {
            if (point1._x < point2._x) return true;
            if (point1._x == point2._x && point1._y < point2._y) return true;
            return false;
        }

        /// <summary>
        /// Defines the 'less or equal' operator.
        /// </summary>
        public static bool operator <=(CcPoint2d point1, CcPoint2d point2)
        {
            return point1.CompareTo(point2) <= 0;
        }
        #endregion
        #region Methods
        /// <summary>
        /// Compare a CcPoint2d to an object. 
        /// Two points are equal to each other if and only if their X, Y coordinates are equal.
        /// </summary>
        /// <seealso cref="IComparable.CompareTo"/>
        public int CompareTo(object obj)
        {
            if (obj is CcPoint2d)
            {
                return CompareTo((CcPoint2d)obj);
            }
            // Any object that is not a CcPoint2d, including null, throws rather than being
            // ordered.
            throw new ArgumentException("Input must be of type CcPoint2d", nameof(obj));
        }

        /// <summary>
        /// Compare a CcPoint2d to another CcPoint2d.
        /// Two points are equal to each other if and only if their X, Y coordinates are equal.
        /// </summary>
        /// <seealso cref="IComparable{T}.CompareTo"/>
        public int CompareTo(CcPoint2d other)
        {
            if (_x < other._x) return -1;
            if (_x > other._x) return +1;
            if (_y < other._y) return -1;
            if (_y > other._y) return +1;
            return 0;
        }

        /// <summary>
        /// Compares two 2D point instances for exact equality.
        /// </summary>
        /// <seealso cref="IEquatable{T}.Equals"/>
        public bool Equals(CcPoint2d other)
        {
            return this == other;
        }

        /// <summary>
        /// Compares two 2D points for equality.
        /// </summary>
        /// <seealso cref="Object.Equals(Object)"/>
        public override bool Equals(object obj)
        {
            return (obj is CcPoint2d) && (this == (CcPoint2d)obj);
        }

        /// <summary>
        /// Returns a hash code representing this object.
        /// </summary>
        public override int GetHashCode()
        {
            // The XOR hash gives the same value for swapped coordinates, so (1,2) and (2,1)
            // collide. Points with x equal to y hash to 0.
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        /// <summary>
        /// Returns a human-readable representation of this object.
        /// </summary>
        public override string ToString()
        {
            // Unset and Zero print by name instead of as numbers.
            if (IsUnset)
            {
                return $"{nameof(CcPoint2d)}.{nameof(Unset)}";
            }
            if (IsZero)
            {
                return $"{nameof(CcPoint2d)}.{nameof(Zero)}";
            }
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;
            return string.Format("{0}, {1}", _x.ToString(cultureInfo), _y.ToString(cultureInfo));
        }

        #endregion

        #region Private methods
        public bool GetIsValid()
        {
            return CcMath.IsValidDouble(_x) && CcMath.IsValidDouble(_y);
        }
        #endregion
    }
}
