using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using CALMENO.GeometryLibrary.Exceptions;
using CALMENO.GeometryLibrary.Interfaces;
using GShark.Geometry;
using OpenTK;
using Point3 = GShark.Geometry.Point3;
using Vector3 = OpenTK.Vector3;
using Vector3d = OpenTK.Vector3d;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    ///     Represents a Three-Dimensional point structure with double-precision.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public struct CcPoint3d : IComparable, IComparable<CcPoint3d>, IEquatable<CcPoint3d>, IEpsilonEquatable<CcPoint3d>, IValidated, ITransformableGeometry
    {
        #region statics

        /// <summary>
        ///     "Casts" a CcPoint type to a Point3 type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static implicit operator Point3(CcPoint3d point)
        {
            return new Point3(point._x, point._y, point._z);
        }

        /// <summary>
        ///     "Casts" a Point3 type to a CcPoint type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static implicit operator CcPoint3d(Point3 point)
        {
            return new CcPoint3d(point.X, point.Y, point.Z);
        }

        /// <summary>
        ///     "Casts" a Point3d type to a CcPoint type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static implicit operator CcPoint3d(Rhino.Geometry.Point3d point)
        {
            return new CcPoint3d(point.X, point.Y, point.Z);
        }

        /// <summary>
        ///     "Casts" a CcPoint type to a Point3d type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static implicit operator Rhino.Geometry.Point3d(CcPoint3d point)
        {
            return new Rhino.Geometry.Point3d(point._x, point._y, point._z);
        }

        /// <summary>
        ///     "Casts" a CcPoint type to a Vector3 type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static implicit operator Vector3(CcPoint3d point)
        {
            // Narrowing to float loses precision beyond about 7 significant digits; the graphics
            // callers take that loss.
            return new Vector3((float)point._x, (float)point._y, (float)point._z);
        }

        /// <summary>
        ///     "Casts" a CcPoint type to a Vector3d type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static explicit operator Vector3d(CcPoint3d point)
        {
            return new Vector3d(point._x, point._y, point._z);
        }
        /// <summary>
        ///     Creates a Vector3
        /// </summary>
        /// <returns></returns>
        public Vector3 ToVector3()
        {
            return new Vector3((float)_x, (float)_y, (float)_z);
        }
        public Vector3d ToVector3d()
        {
            return new Vector3d(_x, _y, _z);
        }
         
        /// <summary>
        ///     "Casts" a Vector3 type to a CcPoint type.
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static implicit operator CcPoint3d(Vector3 vec)
        {
            return new CcPoint3d(vec.X, vec.Y, vec.Z);
        }

        /// <summary>
        ///     "Casts" a Vector3d type to a CcPoint type.
        /// </summary>
        /// <param name="vec"></param>
        /// <returns></returns>
        public static implicit operator CcPoint3d(Vector3d vec)
        {
            return new CcPoint3d(vec.X, vec.Y, vec.Z);
        }

        #endregion

        #region publicProperty

        /// <summary>
        ///     Gets or Sets the X coordinate of the CcPoint3d.
        /// </summary>
        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        ///     Gets or Sets the Y coordinate of the CcPoint3d.
        /// </summary>
        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        ///     Gets or Sets the Z coordinate of the CcPoint3d.
        /// </summary>
        public double Z
        {
            get { return _z; }
            set
            {
                _z = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        ///     Returns true is the point is unset, false otherwise.
        /// </summary>
        public bool IsUnset { get { return this == Unset; } }

        /// <summary>
        ///     Returns true if the point is valid, false otherwise.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // With the global no-validity fast mode, every point reports valid without
                // computing anything. The cached flag is also left stale in that mode.
                if (CcGlobals.FastMode == CcFastMode.NoValidity) return true;
                // A valid result is cached and only recomputed after a setter, constructor or
                // mutating method has raised NeedToValidate.
                if (NeedToValidate || !_isValid)
                {
                    _isValid = GetIsValid();
                    NeedToValidate = false;
                }

                return _isValid;
            }
        }

        /// <summary>
        ///     Returns true if the IsValid property should recalculate its value.
        /// </summary>
        public bool NeedToValidate { get; private set; }

        /// <summary>
        ///     Returns true if the Z-coordinate equals zero false otherwise.
        /// </summary>
        public bool Is2d { get { return _z == 0; } }

        /// <summary>
        ///     Returns true if this point is the Origin, false otherwise.
        /// </summary>
        public bool IsZero { get { return this == Zero; } }

        /// <summary>
        ///     Gets the smallest value of all stored coordinates.
        /// </summary>
        public double MinimumCoordinate
        {
            get
            {
                double smallest;
                // Coordinates that fail IsValidDouble are skipped. The cascade seeds the result
                // from the first valid coordinate, and the comparison is on absolute values, so
                // (-5, 2, NaN) gives 2.
                if (CcMath.IsValidDouble(_x))
                {
                    smallest = Math.Abs(_x);
                    if (CcMath.IsValidDouble(_y) && Math.Abs(_y) < smallest)
                        smallest = Math.Abs(_y);
                    if (CcMath.IsValidDouble(_z) && Math.Abs(_z) < smallest)
                        smallest = Math.Abs(_z);
                }
                else if (CcMath.IsValidDouble(_y))
                {
                    smallest = Math.Abs(_y);
                    if (CcMath.IsValidDouble(_z) && Math.Abs(_z) < smallest)
                        smallest = Math.Abs(_z);
                }
                else if (CcMath.IsValidDouble(_z))
                    smallest = Math.Abs(_z);
                else
                    smallest = CcMath.UnsetDouble;

                return smallest;
            }
        }

        /// <summary>
        ///     Gets the largest value of all stored coordinates.
        /// </summary>
        public double MaximumCoordinate
        {
            get
            {
                double largest;
                // This mirrors MinimumCoordinate and compares absolute values. Example: (-5, 2, 3)
                // gives 5, not 3.
                if (CcMath.IsValidDouble(_x))
                {
                    largest = Math.Abs(_x);
                    if (CcMath.IsValidDouble(_y) && Math.Abs(_y) > largest)
                        largest = Math.Abs(_y);
                    if (CcMath.IsValidDouble(_z) && Math.Abs(_z) > largest)
                        largest = Math.Abs(_z);
                }
                else if (CcMath.IsValidDouble(_y))
                {
                    largest = Math.Abs(_y);
                    if (CcMath.IsValidDouble(_z) && Math.Abs(_z) > largest)
                        largest = Math.Abs(_z);
                }
                else if (CcMath.IsValidDouble(_z))
                    largest = Math.Abs(_z);
                else
                    largest = CcMath.UnsetDouble;

                return largest;
            }
        }
        #endregion

        #region staticProperty

        /// <summary>
        ///     Returns the Origin in 3D space.
        /// </summary>
        public static CcPoint3d Origin { get { return new CcPoint3d(0, 0, 0); } }

        /// <summary>
        ///     Returns an unset point.
        /// </summary>
        public static CcPoint3d Unset { get { return new CcPoint3d(CcMath.UnsetDouble, CcMath.UnsetDouble, CcMath.UnsetDouble); } }
        /// <summary>
        ///     Returns the Zero point.
        /// </summary>
        public static CcPoint3d Zero { get { return new CcPoint3d(0.0, 0.0, 0.0); } }

        #endregion

        public double this[int index]
        {
            get
            {
                if (index == 0) return _x;
                if (index == 1) return _y;
                if (index == 2) return _z;
                // Only indices 0, 1 and 2 are accepted.
                throw new CcIndexOutOfRangeException();
            }
            set
            {
                if (index == 0) _x = value;
                else if (index == 1) _y = value;
                else if (index == 2) _z = value;
                else throw new CcIndexOutOfRangeException();

                // Reached only after a successful write, because invalid indices throw first.
                NeedToValidate = true;
            }
        }

        internal double _x;
        internal double _y;
        internal double _z;

        private bool _isValid;

        #region constructor

        /// <summary>
        ///     Constructs a new CcPoint3d.
        /// </summary>
        public CcPoint3d(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
            // A struct constructor must assign every field. The validity is left to be computed on
            // first use of IsValid.
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        ///     Constructs a new CcPoint3d.
        /// </summary>
        /// <param name="x">The x-coordinate to assign to the new point.</param>
        /// <param name="y">The y-coordinate to assign to the new point.</param>
        public CcPoint3d(double x, double y)
        {
            _x = x;
            _y = y;
            _z = 0;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        ///     Constructs a new CcPoint3d.
        /// </summary>
        /// <param name="point">The CcPoint4d that is to be converted into a CcPoint3d.</param>
        public CcPoint3d(CcPoint4d point)
        {
            _x = point._x;
            _y = point._y;
            _z = point._z;
            // A weight of 0 or 1 is copied as is. Only other weights divide through, so a point at
            // infinity keeps its raw x, y and z. Example: (2, 4, 6, 2) becomes (1, 2, 3).
            if (point._w != 0 && point._w != 1)
            {
                _x /= point._w;
                _y /= point._w;
                _z /= point._w;

            }

            _isValid = false;
            NeedToValidate = true;
        }
        /// <summary>
        ///     Constructs a new CcPoint3d.
        /// </summary>
        /// <param name="point">The CcPoint3f that is to be converted into a CcPoint3d.</param>
        public CcPoint3d(CcPoint3f point)
        {
            _x = point._x;
            _y = point._y;
            _z = point._z;
            _isValid = false;
            NeedToValidate = true;
        }
        /// <summary>
        ///     Constructs a new CcPoint3d
        /// </summary>
        /// <param name="vector">The a CcVector3d to be translated to CcPoint3d</param>
        public CcPoint3d(CcVector3d vector)
        {
            _x = vector._x;
            _y = vector._y;
            _z = vector._z;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        ///     Constructs a new CcPoint3d.
        /// </summary>
        public CcPoint3d(CcPoint3d point)
        {
            _x = point.X;
            _y = point.Y;
            _z = point.Z;
            _isValid = false;
            NeedToValidate = true;
        }
        
        /// <summary>
        ///     Constructs a new CcPoint3d.
        /// </summary>
        public CcPoint3d(Vector3 vector)
        {
            _x = vector.X;
            _y = vector.Y;
            _z = vector.Z;
            _isValid = false;
            NeedToValidate = true;
        }

        #endregion

        #region publicVoidMethod

        /// <summary>
        ///     Adds another point to this Point.
        /// </summary>
        /// <param name="point">The point to add to this point.</param>
        public void Add(CcPoint3d point)
        {
            _x += point._x;
            _y += point._y;
            _z += point._z;
        }

        /// <summary>
        ///     Adds another vector to this Point.
        /// </summary>
        /// <param name="vector">The vector to add to this point.</param>
        public void Add(CcVector3d vector)
        {
            _x += vector._x;
            _y += vector._y;
            _z += vector._z;
        }

        /// <summary>
        ///     Divides the components of this point with a non-zero quantity.
        /// </summary>
        /// <param name="d">The value to divide this point with.</param>
        public void Divide(double d)
        {
            _x /= d;
            _y /= d;
            _z /= d;

            NeedToValidate = true;
        }

        /// <summary>
        ///     Multiplies the components of this point with a non-zero quantity.
        /// </summary>
        /// <param name="m">The value to multiply this point with.</param>
        public void Multiply(double m)
        {
            _x *= m;
            _y *= m;
            _z *= m;
        }

        /// <summary>
        ///     Negates this point.
        /// </summary>
        public void Negate()
        {
            _x *= -1;
            _y *= -1;
            _z *= -1;
        }

        /// <summary>
        ///     Subtracts another point from this point.
        /// </summary>
        /// <param name="point">The point to subtract from this point.</param>
        public void Subtract(CcPoint3d point)
        {
            _x -= point._x;
            _y -= point._y;
            _z -= point._z;
        }

        /// <summary>
        ///     Subtracts another vector from this point.
        /// </summary>
        /// <param name="vector">The point to subtract from this point.</param>
        public void Subtract(CcVector3d vector)
        {
            _x -= vector._x;
            _y -= vector._y;
            _z -= vector._z;
        }

        #endregion

        #region operator

        /// <summary>
        ///     Negates a point.
        /// </summary>
        /// <returns>A negated CcPoint3d.</returns>
        public static CcPoint3d operator -(CcPoint3d point)
        {
            return new CcPoint3d(-point._x, -point._y, -point._z);
        }

        /// <summary>
        ///     Divides the given point by a non-zero quantity.
        /// </summary>
        /// <param name="point">The point to divide by t.</param>
        /// <param name="t">The value to divide point with.</param>
        /// <returns></returns>
        public static CcPoint3d operator /(CcPoint3d point, double t)
        {
            return new CcPoint3d(point._x / t, point._y / t, point._z / t);
        }

        /// <summary>
        ///     Multiplies the given point a non-zero quantity.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="t"></param>
        /// <returns></returns>
        public static CcPoint3d operator *(CcPoint3d point, double t)
        {
            return new CcPoint3d(point._x * t, point._y * t, point._z * t);
        }

        /// <summary>
        ///     Multiplies the given point a non-zero quantity.
        /// </summary>
        /// <param name="point">The point to multiply with t.</param>
        /// <param name="t">The value to multiply point with.</param>
        /// <returns></returns>
        public static CcPoint3d operator *(double t, CcPoint3d point)
        {
            return new CcPoint3d(point._x * t, point._y * t, point._z * t);
        }

        /// <summary>
        ///     Add one point to another.
        /// </summary>
        /// <param name="point1">A CcPoint3d of which coordinates will be added.</param>
        /// <param name="point2">A CcPoint3d of which coordinates will be added.</param>
        /// <returns>The sum of the two given points.</returns>
        public static CcPoint3d operator +(CcPoint3d point1, CcPoint3d point2)
        {
            return new CcPoint3d(point1._x + point2._x, point1._y + point2._y, point1._z + point2._z);
        }

        /// <summary>
        ///     Add a vector to a point.
        /// </summary>
        /// <param name="point">The point to translate.</param>
        /// <param name="vector">The vector to translate with.</param>
        /// <returns>The point translated with the vector.</returns>
        public static CcPoint3d operator +(CcPoint3d point, CcVector3d vector)
        {
            return new CcPoint3d(point._x + vector._x, point._y + vector._y, point._z + vector._z);
        }
        /// <summary>
        ///     Multiplies a point component-wise with a vector.
        /// </summary>
        /// <param name="point">The point to multiply.</param>
        /// <param name="vector">The vector to multiply with.</param>
        /// <returns>The component-wise product of the point and the vector.</returns>
        public static CcPoint3d operator *(CcPoint3d point, CcVector3d vector)
        {
            return new CcPoint3d(point._x * vector._x, point._y * vector._y, point._z * vector._z);
        }

        /// <summary>
        ///     Add a vector to a point.
        /// </summary>
        /// <param name="vector">The vector to translate.</param>
        /// <param name="point">The point to translate with.</param>
        /// <returns>The point translated with the vector.</returns>
        public static CcPoint3d operator +(CcVector3d vector, CcPoint3d point)
        {
            return new CcPoint3d(point._x + vector._x, point._y + vector._y, point._z + vector._z);
        }

        /// <summary>
        ///     Subtracts a vector from a point.
        /// </summary>
        /// <param name="point">The point to subtract from.</param>
        /// <param name="vector">The vector to use to subtraction.</param>
        /// <returns>The difference of two given points.</returns>
        public static CcPoint3d operator -(CcPoint3d point, CcVector3d vector)
        {
            return new CcPoint3d(point._x - vector._x, point._y - vector._y, point._z - vector._z);
        }

        /// <summary>
        ///     Gets the vector that points from point2 to point1.
        /// </summary>
        /// <param name="point1">The point from which to subtract.</param>
        /// <param name="point2">The point to subtract with.</param>
        /// <returns>The Vector vector, effectively, p1 - p2.</returns>
        public static CcVector3d operator -(CcPoint3d point1, CcPoint3d point2)
        {
            return new CcVector3d(point1._x - point2._x, point1._y - point2._y, point1._z - point2._z);
        }

        /// <summary>
        ///     Compare two points together.
        /// </summary>
        /// <param name="point1">A CcPoint3d.</param>
        /// <param name="point2">Another CcPoint3d.</param>
        /// <returns>True if they are considered to be equal, false otherwise.</returns>
        public static bool operator ==(CcPoint3d point1, CcPoint3d point2)
        {
            // Exact comparison with no tolerance. NaN never equals itself, so a point holding NaN
            // is not equal to itself. Use EpsilonEquals for a tolerant test.
            return point1._x == point2._x && point1._y == point2._y && point1._z == point2._z;
        }

        /// <summary>
        ///     Compare two points together.
        /// </summary>
        /// <param name="point1">A CcPoint3d.</param>
        /// <param name="point2">Another CcPoint3d.</param>
        /// <returns>True if they are considered to be different, false otherwise.</returns>
        public static bool operator !=(CcPoint3d point1, CcPoint3d point2)
        {
            return point1._x != point2._x || point1._y != point2._y || point1._z != point2._z;
        }

        /// <summary>
        ///     Checks if CcPoint3d A is greater than CcPoint3d B.
        /// </summary>
        /// <param name="point1">A CcPoint3d.</param>
        /// <param name="point2">A CcPoint3d.</param>
        /// <returns></returns>
        public static bool operator >(CcPoint3d point1, CcPoint3d point2)
        {
            // This is lexicographic like CompareTo, but built from comparisons directly, while >=
            // and <= call CompareTo. With NaN coordinates the two forms can disagree.
            if (point1._x > point2._x) return true;
            if (point1._x == point2._x)
            {
                if (point1._y > point2._y) return true;
                if (point1._y == point2._y)
                {
                    if (point1._z > point2._z) return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Checks if CcPoint3d A is greater than or equal to CcPoint3d B.
        /// </summary>
        /// <param name="point1">A CcPoint3d.</param>
        /// <param name="point2">A CcPoint3d.</param>
        /// <returns></returns>
        public static bool operator >=(CcPoint3d point1, CcPoint3d point2)
        {
            return point1.CompareTo(point2) >= 0;
        }

        /// <summary>
        ///     Checks if CcPoint3d A is less than CcPoint3d B.
        /// </summary>
        /// <param name="point1">A CcPoint3d.</param>
        /// <param name="point2">A CcPoint3d.</param>
        /// <returns></returns>
        public static bool operator <(CcPoint3d point1, CcPoint3d point2)
        {
            if (point1._x < point2._x) return true;
            if (point1._x == point2._x)
            {
                if (point1._y < point2._y) return true;
                if (point1._y == point2._y)
                {
                    if (point1._z < point2._z) return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Checks if CcPoint3d A is less than or equal to CcPoint3d B.
        /// </summary>
        /// <param name="point1">A CcPoint3d.</param>
        /// <param name="point2">A CcPoint3d.</param>
        /// <returns></returns>
        public static bool operator <=(CcPoint3d point1, CcPoint3d point2)
        {
            return point1.CompareTo(point2) <= 0;
        }

        /// <summary>
        ///     Explicitly "Casts" a CcPoint3d type to a CcVector3d type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static explicit operator CcVector3d(CcPoint3d point)
        {
            return new CcVector3d(point);
        }

        /// <summary>
        ///     Explicitly "Casts" a CcVector3d type to a CcPoint3d type.
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static explicit operator CcPoint3d(CcVector3d vector)
        {
            return new CcPoint3d(vector);
        }

        /// <summary>
        ///     Implicitly "Casts" a CcPoint3f type to a CcPoint3d type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static implicit operator CcPoint3d(CcPoint3f point)
        {
            return new CcPoint3d(point);
        }

        /// <summary>
        ///     Explicitly "Casts" a CcPoint3d type to a CcPoint3f type.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public static explicit operator CcPoint3f(CcPoint3d point)
        {
            // This is a float narrowing cast, so it is explicit. Doubles beyond the float range
            // become infinity.
            return new CcPoint3f((float)point._x, (float)point._y, (float)point._z);
        }

        /// <summary>
        ///     Implicitly "Casts" a CcPoint3d type to a CcControlPoint type.
        /// </summary>
        /// <remarks>This is an implicit "cast"</remarks>
        /// <param name="point"></param>
        /// <returns></returns>
        public static implicit operator CcControlPoint(CcPoint3d point)
        {
            return new CcControlPoint(point);
        }

        public PointBOData CreatePointBOData()
        {
            // An invalid point yields null, so callers must check for it before use.
            if (!IsValid) return null;
            // The result of the cast is null if CreateBOData does not return a PointBOData.
            return new CcPointMesh(this).CreateBOData() as PointBOData;
        }

        public HighlightBOData CreateHighlightBOData()
        {
            if (!IsValid) return null;
            // Highlight vertices are single precision, taken from ToVector3.
            return new HighlightBOData {PointsVertices = new[] { ToVector3() }};
        }

        #endregion

        #region publicMethod
        
        /// <summary>
        ///     Gets the index of the member in the points enumeration that is closest to this point. 
        /// </summary>
        /// <param name="points">An enumeration of cc points to find the closest point in.</param>
        /// <returns>The index of the closest point, or,
        /// <para>if the enumeration parameter is either null or Count==0, -1.</para></returns>
        public int ClosestIndex(IEnumerable<CcPoint3d> points)
        {
            // Count() may enumerate a lazy sequence, so the points are walked once here and again
            // in the loop.
            if (points == null || points.Count() == 0) return -1;

            double shortest = double.MaxValue;
            // On ties the earliest index wins because the comparison is strict. NaN distances
            // never compare less, so a point with NaN coordinates is never chosen.
            var shortestIndex = 0;
            var index = 0;

            foreach (var p in points)
            {
                // Squared distance gives the same ordering as true distance and avoids a square
                // root for every point.
                double dis = DistanceToSquared(p);

                if (dis < shortest)
                {
                    shortest = dis;
                    shortestIndex = index;
                }

                index++;
            }

            return shortestIndex;
        }
        /// <summary>
        ///     Finds the closest point in (points) to this point. 
        /// </summary>
        /// <param name="points">An enumeration of points to find the closest point in.</param>
        /// <returns>The closest point, or,
        /// <para>if parameter is null or has zero count, an unset point.</para></returns>
        public CcPoint3d ClosestPoint(IEnumerable<CcPoint3d> points)
        {
            if (points == null || points.Count() == 0) return Unset;

            var index = ClosestIndex(points);
            if (index < 0) return Unset;

            // ElementAt walks the sequence again, so a sequence that yields different items on
            // each enumeration could return a point other than the one measured.
            return points.ElementAt(index);
        }
        /// <summary>
        ///     Gets the index of the member in the points enumeration that is furthest away from this point. 
        /// </summary>
        /// <param name="points">An enumeration of cc points to find the furthestmost point in.</param>
        /// <returns>The index of the furthest point, or,
        /// <para>if the enumeration parameter is either null or Count==0, -1.</para></returns>
        public int FurthestIndex(IEnumerable<CcPoint3d> points)
        {
            if (points == null || points.Count() == 0) return -1;

            // This starts below any squared distance, so the first point is always taken. Later
            // ties keep the earliest index.
            double lngt = double.MinValue;
            var index = 0;
            var longest = 0;

            foreach (var p in points)
            {
                double dis = DistanceToSquared(p);

                if (dis > lngt)
                {
                    lngt = dis;
                    longest = index;
                }

                index++;
            }

            return longest;
        }
        /// <summary>
        ///     Finds the point in (points) that is furthest away from this point. 
        /// </summary>
        /// <param name="points">An enumeration of points to find the furthestmost point in.</param>
        /// <returns>The furthestmost point, or,
        /// <para>if parameter is null or has zero count, an unset point.</para></returns>
        public CcPoint3d FurthestPoint(IEnumerable<CcPoint3d> points)
        {
            if (points == null || points.Count() == 0) return Unset;

            var index = FurthestIndex(points);
            if (index < 0) return Unset;

            return points.ElementAt(index);
        }

        /// <summary>
        ///     Returns the Euclidean distance to another point.
        /// </summary>
        /// <param name="other">The point to compare to this point.</param>
        /// <returns></returns>
        public double DistanceTo(CcPoint3d other)
        {
            return CcVector3d.GetLengthHelper(other._x - _x, other._y - _y, other._z - _z);
        }

        /// <summary>
        ///     Returns the square Euclidean distance to another point.
        /// </summary>
        /// <param name="other">The point to compare to this point.</param>
        /// <returns></returns>
        public double DistanceToSquared(CcPoint3d other)
        {
            double dx = other._x - _x, dy = other._y - _y, dz = other._z - _z;
            return dx * dx + dy * dy + dz * dz;
        }

        /// <summary>
        ///     Sets the coordinates of this point to the interpolated coordinates of two specified points.
        /// </summary>
        /// <param name="point1">The first point to use in the interpolation.</param>
        /// <param name="point2">The second point to use in the interpolation.</param>
        /// <param name="t">Value between 0 and 1 inclusive. If t is zero this will equal point1 and if t is one this will equal point2.</param>
        public void Interpolate(CcPoint3d point1, CcPoint3d point2, double t)
        {
            _x = point1._x + t * (point2._x - point1._x);
            _y = point1._y + t * (point2._y - point1._y);
            _z = point1._z + t * (point2._z - point1._z);

            NeedToValidate = true;
        }

        /// <summary>
        ///     Gets a number of linearly interpolated points between two given points.
        /// </summary>
        /// <param name="startPoint">The start point, (not included in result).</param>
        /// <param name="endPoint">The end point, (not included in result)..</param>
        /// <param name="interpolatedPointsCount">Number of points to be interpolated.</param>
        /// <returns>The interpolated points, (not including the start and end points). Also returns null if given count is less than 1.</returns>
        public static CcPointList InterpolateLinear(CcPoint3d startPoint, CcPoint3d endPoint, int interpolatedPointsCount)
        {
            // A count below 1 returns null, not an empty list.
            if (interpolatedPointsCount < 1) return null;

            // The span is split into count + 1 equal steps so that both ends are left out.
            // Example: with a count of 3 from 0 to 4, the step is 1 and the points are 1, 2 and 3.
            CcVector3d diffPerPoint = (endPoint - startPoint) / (interpolatedPointsCount + 1);

            var points = new CcPointList(interpolatedPointsCount);
            for (var t = 0; t < interpolatedPointsCount; t++)
                points.Add(startPoint + (diffPerPoint * (t + 1)));

            return points;
        }

        /// <summary>
        ///     Sets the coordinates of this point to the mid coordinates of two specified points.
        /// </summary>
        /// <param name="point1">The first point to use in the mid point determination.</param>
        /// <param name="point2">The second point to use in the mid point determination.</param>
        public void MidPoint(CcPoint3d point1, CcPoint3d point2)
        {
            _x = point1._x + 0.5 * (point2._x - point1._x);
            _y = point1._y + 0.5 * (point2._y - point1._y);
            _z = point1._z + 0.5 * (point2._z - point1._z);

            NeedToValidate = true;
        }

        /// <summary>
        ///     Sets the X value of this point to a specified value.
        /// </summary>
        /// <param name="xValue">The value to be set as the X value of the point.</param>
        public void SetX(double xValue)
        {
            _x = xValue;

            NeedToValidate = true;
        }

        /// <summary>
        ///     Sets the Y value of this point to a specified value.
        /// </summary>
        /// <param name="yValue">The value to be set as the Y value of the point.</param>
        public void SetY(double yValue)
        {
            _y = yValue;

            NeedToValidate = true;
        }

        /// <summary>
        ///     Sets the Z value of this point to a specified value.
        /// </summary>
        /// <param name="zValue">The value to be set as the Z value of the point.</param>
        public void SetZ(double zValue)
        {
            _z = zValue;

            NeedToValidate = true;
        }


        /// <summary>
        ///     Determines whether or not this point is contained by a plane.
        /// <para>Returns true if the absolute distance to the plane is zero or less than the planarity tolerance.</para>
        ///     <para>
        ///         Use CcSettings.PlanarityTolerance to change the tolerance value.
        ///     </para>
        /// <para>The distance from this point to plane is determined as a "true" distance.</para>
        /// </summary>
        /// <param name="testPlane">The plane to test whether or not is in.</param>
        /// <returns></returns>
        public bool IsInPlane(CcPlane testPlane)
        {
            return IsInPlane(testPlane, CcSettings.PlanarityTolerance);
        }
        /// <summary>
        ///     Determines whether or not this point is contained by a plane.
        /// <para>Returns true if the absolute distance to the plane is zero or less than the planarity tolerance.</para>
        /// <para>The distance from this point to plane is determined as a "true" distance.</para>
        /// </summary>
        /// <param name="testPlane">The plane to test whether or not is in.</param>
        /// <returns></returns>
        public bool IsInPlane(CcPlane testPlane, double tolerance)
        {
            // The distance is signed, so its absolute value is taken. A NaN distance fails the
            // test.
            return Math.Abs(testPlane.DistanceTo(this)) <= tolerance;
        }


        /// <summary>
        ///     Returns the relation of this point to the given plane.
        ///     <para>
        ///         Returns Contained if the distance to the plane is less than CcSettings.ZeroTolerance.
        ///     </para>
        /// </summary>
        /// <param name="plane">The plane to test the relation with.</param>
        /// <returns></returns>
        public CcGeometryToPlaneRelation PlaneRelation(CcPlane plane)
        {
            return PlaneRelation(plane, CcSettings.ZeroTolerance);
        }
        /// <summary>
        ///     Returns the relation of this point to the given plane.
        /// <para>Returns Contained if the distance to the plane is less than the given tolerance.</para>
        /// </summary>
        /// <param name="plane">The plane to test the relation with.</param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public CcGeometryToPlaneRelation PlaneRelation(CcPlane plane, double tolerance)
        {
            double d = plane.DistanceTo(this);

            // The tolerance test runs before the sign checks, so a point slightly above or below
            // the plane within tolerance counts as Contained. Unknown is only reached when the
            // distance is NaN.
            if (Math.Abs(d) <= tolerance) return CcGeometryToPlaneRelation.Contained;
            if (d > 0) return CcGeometryToPlaneRelation.Above;
            if (d < 0) return CcGeometryToPlaneRelation.Below;

            return CcGeometryToPlaneRelation.Unknown;
        }


        /// <summary>
        ///     Moves this point from one location to another.
        /// </summary>
        /// <param name="x">The new x-coordinate.</param>
        /// <param name="y">The new y-coordinate.</param>
        /// <param name="z">The new z-coordinate.</param>
        public void MoveTo(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;

            NeedToValidate = true;
        }

        /// <summary>
        ///     Scales this point given a center and some scaling factor.
        /// </summary>
        /// <reference>
        ///     http://math.hws.edu/eck/cs424/notes2013/19_Graphics2_html#Section2
        /// </reference>
        /// <param name="center">The point to use as center of scaling.</param>
        /// <param name="scaleFactor">How much to scale along a vector.</param>
        public bool Scale(CcPoint3d center, CcVector3d scaleFactor)
        {
            // An invalid point is left untouched and the call reports false. The same guard is
            // applied in Translate and Rotate.
            if (IsValid == false) return false;
            // This is written as (s - 1)*(p - c) + p, which equals c + s*(p - c). Example: p = 3,
            // c = 1, s = 2 gives 1*2 + 3 = 5 = 1 + 2*2.
            _x = (scaleFactor.X - 1) * (_x - center.X) + _x;
            _y = (scaleFactor.Y - 1) * (_y - center.Y) + _y;
            _z = (scaleFactor.Z - 1) * (_z - center.Z) + _z;

            NeedToValidate = true;
            return true;
        }

        /// <summary>
        ///     Transforms this point using a transformation matrix.
        /// </summary>
        /// <reference>
        ///     http://part.feec.vutbr.cz/cg/public/demos/noname/GLrec/MatMath.htm
        /// </reference>
        /// <param name="tMatrix">The transformation matrix to use for this transform.</param>
        public bool Transform(ref CcTMatrix tMatrix)
        {
            if (IsValid == false) return false;
            //Additionally, for general perspective transformation matrices, positions (column vectors) have to be converted to homogenous coordinates by adding "1"

            var scale = (tMatrix.M03 * _x + tMatrix.M13 * _y + tMatrix.M23 * _z + tMatrix.M33);
            // The homogeneous weight comes from the fourth column, so affine matrices (M03, M13
            // and M23 all zero, M33 one) give a scale of 1 and leave the divide as a no-op.
            // Example: with M33 equal to 2 and the rest of that column zero, every coordinate is
            // halved.
            if (!scale.Equals(0.0)) scale = 1.0 / scale;
            // The point is treated as a row vector: x' = x*M00 + y*M10 + z*M20 + M30, so the
            // translation sits in the last row of the matrix.
            double x = scale * (tMatrix.M00 * _x + tMatrix.M10 * _y + tMatrix.M20 * _z + tMatrix.M30);
            double y = scale * (tMatrix.M01 * _x + tMatrix.M11 * _y + tMatrix.M21 * _z + tMatrix.M31);
            double z = scale * (tMatrix.M02 * _x + tMatrix.M12 * _y + tMatrix.M22 * _z + tMatrix.M32);

            // The new coordinates are first held in locals because each of x, y and z reads all
            // three old coordinates. Writing _x before y is computed would feed the new x into y
            // and z.
            _x = x;
            _y = y;
            _z = z;

            NeedToValidate = true;
            return true;
        }

        /// <summary>
        ///     Translates this point from one location to another a distance defined by some x, y, and z values.
        /// </summary>
        /// <param name="x">The distance along the x-axis to translate this point.</param>
        /// <param name="y">The distance along the y-axis to translate this point.</param>
        /// <param name="z">The distance along the z-axis to translate this point.</param>
        public bool Translate(double x, double y, double z)
        {
            if (IsValid == false) return false;
            _x += x;
            _y += y;
            _z += z;

            NeedToValidate = true;
            return true;
        }
        /// <summary>
        ///     Translates this point from one location to another a distance defined by some vector.
        /// </summary>
        /// <param name="vector">The vector along which to move this point.</param>
        public bool Translate(ref CcVector3d vector)
        {
            if (IsValid == false) return false;
            _x += vector._x;
            _y += vector._y;
            _z += vector._z;

            NeedToValidate = true;
            return true;
        }

        /// <summary>
        ///     Rotates this point by some angle about an axis defined by three points.
        /// </summary>
        /// <param name="firstPoint">The start of the vector to use as the rotation axis.</param>
        /// <param name="secondPoint">The end of the vector to use as the rotation axis.</param>
        /// <param name="centerOfRotation">The point about which to rotate.</param>
        public bool Rotate(
            CcPoint3d firstPoint,
            CcPoint3d secondPoint,
            CcPoint3d centerOfRotation)
        {
            if (IsValid == false) return false;
            // The angle and axis both come from the two arms measured from the centre. Collinear
            // arms give a zero cross product, so the axis cannot be unitized, and the rotation
            // matrix built from it is then checked for validity below.
            var firstVector = firstPoint - centerOfRotation;
            var secondVector = secondPoint - centerOfRotation;

            double angle = CcVector3d.Angle(firstVector, secondVector);
            // The order of the cross product sets the rotation direction: it turns firstPoint
            // toward secondPoint under the right-hand rule.
            var axis = CcVector3d.CrossProduct(firstVector, secondVector);
            axis.Unitize();

            return Rotate(angle, axis, centerOfRotation);
        }

        /// <summary>
        ///     Rotates this point angle radians around axis,
        ///     centered at centerOfRotation. Right handed system.
        /// </summary>
        /// <param name="angle">The rotation angle.</param>
        /// <param name="axis">The axis about which to rotate.</param>
        /// <param name="centerOfRotation">The center of rotation.</param>
        /// <returns>True if the rotation was performed, false otherwise.</returns>
        public bool Rotate(double angle, CcVector3d axis, CcPoint3d centerOfRotation)
        {
            if (IsValid == false) return false;

            var tmatrix = CcTMatrix.CreateRotation(Math.Sin(angle), Math.Cos(angle), axis, centerOfRotation);
            // An invalid matrix, for example one built from a degenerate axis, makes the call
            // return false and leaves the point unchanged.
            if (tmatrix.IsValid == false) return false;
            return Transform(ref tmatrix);
        }

        /// <summary>
        /// Rotates this point in an infinite plane in a counter-clockwise manner and updates it position accordingly. 
        /// </summary>
        /// <param name="plane">The plane of rotation.</param>
        /// <param name="angle">The angle, in degrees, to rotate this point.</param>
        /// <returns>True if this point is valid and the rotation was performed, false otherwise.</returns>
        public bool RotateInPlane(CcPlane plane, double angle, Matrix4d toWorldMatrix)
        {
            if (IsValid == false) return false;
            // ROTATE ABOUT ORIGIN
            var vector = new OpenTK.Vector4d(X, Y, 0, 1);
            // The matrix below rotates clockwise under OpenTK's row-vector transform, so
            // subtracting from 360 makes the rotation counter-clockwise. Example: 90 becomes 270
            // degrees, which equals -90.
            double radianAngle = CcAngle.ToRadians(360 - angle);
            double cosine = Math.Cos(radianAngle), sine = Math.Sin(radianAngle);
            // This is a rotation about the local Z axis. The sine signs are placed for OpenTK's
            // row-vector Vector4d.Transform, so swapping them reverses the direction of rotation.
            var rotateMatrix = new Matrix4d(cosine, -sine, 0, 0,
                sine, cosine, 0, 0,
                0, 0, 1, 0,
                0, 0, 0, 1);
            
            Vector4d toWorldVector, rotatedVec;
            // The names are crossed: toWorldVector holds the rotated local vector, and rotatedVec
            // below holds the result after the world transform.
            Vector4d.Transform(ref vector, ref rotateMatrix, out toWorldVector);
            // ROTATE TO WORLD
            Vector4d.Transform(ref toWorldVector, ref toWorldMatrix, out rotatedVec);
            
            // A weight this close to zero would blow up the divide below. The point is then left
            // unchanged and false is returned.
            if (CcMath.IsZero(rotatedVec.W, CcMath.ZeroTolerance) == true) return false;
            // The setters are used here instead of the fields so that NeedToValidate is raised for
            // the new position.
            X = rotatedVec.X / rotatedVec.W;
            Y = rotatedVec.Y / rotatedVec.W;
            Z = rotatedVec.Z / rotatedVec.W;

            return true;
        }

        /// <summary>
        ///     Returns a new point with the X, Y, and Z of this point rounded to a specified number of digits.
        /// </summary>
        /// <param name="fractionalDigits">
        ///     The number of fractional digits in the return value. 
        ///     Must be between 0 and 15, inclusive.
        /// </param>
        /// <returns></returns>
        public CcPoint3d Round(int fractionalDigits)
        {
            // Math.Round throws for digit counts outside 0 to 15. Midpoints use banker's rounding
            // by default, so 0.125 rounded to 2 digits gives 0.12.
            double x = Math.Round(_x, fractionalDigits);
            double y = Math.Round(_y, fractionalDigits);
            double z = Math.Round(_z, fractionalDigits);

            return new CcPoint3d(x, y, z);
        }
        /// <summary>
        ///     Gets whether this point is valid or not.
        /// </summary>
        /// <returns></returns>
        public bool GetIsValid()
        {
            // A point is valid only when all three coordinates pass the double validity check.
            return CcMath.IsValidDouble(_x) && CcMath.IsValidDouble(_y) && CcMath.IsValidDouble(_z);
        }

        #endregion

        #region publicStaticMethod

        /// <summary>
        ///     Removes duplicate vertices of an enumeration of points.
        ///     <para>
        ///         Uses CcSettings.CoordinateTolerance
        ///     </para>
        /// </summary>
        /// <param name="points">An enumeration of points to remove duplicate points from.</param>
        public static IEnumerable<CcPoint3d> CullDuplicates(IEnumerable<CcPoint3d> points)
        {
            return CullDuplicates(points, CcSettings.CoordinateTolerance);
        }
        /// <summary>
        ///     Removes duplicate vertices of an enumeration of points.
        /// </summary>
        /// <param name="points">An enumeration of points to remove duplicate points from.</param>
        /// <param name="tolerance">The tolerance with which to check the equality of points.</param>
        public static IEnumerable<CcPoint3d> CullDuplicates(IEnumerable<CcPoint3d> points, double tolerance)
        {
            // An empty or null input returns null rather than an empty sequence.
            if (points == null || points.Count() == 0) return null;

            // The capacity is the input count, which is the largest the output can get.
            var noDupePoints = new List<CcPoint3d>(points.Count());

            foreach (var p in points)
            {
                bool found = false;
                // Each point is checked against every point already kept, so the cost is quadratic
                // in the input size. The first point of a cluster within tolerance is the one
                // kept.
                foreach (var op in noDupePoints)
                {
                    // The tolerance is applied per coordinate, not as a distance. Two points can
                    // therefore be culled even when their Euclidean separation is up to tolerance
                    // times the square root of 3.
                    if (p.EpsilonEquals(op, tolerance))
                    {
                        found = true;
                        break;
                    }
                }

                if (found == false) noDupePoints.Add(p);
            }

            return noDupePoints;
        }

        /// <summary>
        ///     Gets the Euclidean distance between two Points.
        /// </summary>
        /// <param name="point1">The first point.</param>
        /// <param name="point2">The second point.</param>
        /// <returns>The Euclidean distance between the points.</returns>
        public static double Distance(CcPoint3d point1, CcPoint3d point2)
        {
            return CcVector3d.GetLengthHelper(point2._x - point1._x, point2._y - point1._y, point2._z - point1._z);
        }

        /// <summary>
        ///     Gets the squared Euclidean distance between two Points.
        /// </summary>
        /// <param name="point1">The first point.</param>
        /// <param name="point2">The second point.</param>
        /// <returns>The squared Euclidean distance between the points.</returns>
        public static double DistanceSquared(CcPoint3d point1, CcPoint3d point2)
        {
            double dx = point2._x - point1._x, dy = point2._y - point1._y, dz = point2._z - point1._z;
            return dx * dx + dy * dy + dz * dz;
        }
        /// <summary>
        ///     Gets the average point from an enumeration of points.
        /// </summary>
        /// <param name="points">The points to use for average value computation.</param>
        /// <returns>An average point if possible; otherwise, an unset point if the given parameter is null.</returns>
        public static CcPoint3d GetCenterPoint(IEnumerable<CcPoint3d> points)
        {
            if (points == null) return Unset;
            // First() is called before the loop, so the sequence is enumerated at least three
            // times: by First, by foreach and by Count.
            CcPoint3d point = points.First();
            CcPoint3d sum = Zero;

            foreach (var p in points)
            {
                // Offsets are summed relative to the first point instead of summing raw
                // coordinates. This keeps the partial sums small when all points sit far from the
                // origin, which limits loss of precision. Example: (1000, 0, 0) and (1002, 0, 0)
                // sum offsets 0 and 2, giving 1000 + 2/2 = 1001.
                sum.Add(p - point);
            }

            // The average divides the summed offsets by the point count.
            return point + sum / points.Count();
        }
        /// <summary>
        ///     Finds the interpolated point between two given points.
        /// </summary>
        /// <param name="point1">The first point.</param>
        /// <param name="point2">The second point.</param>
        /// <param name="t">The normalized value to use for the interpolation.</param>
        /// <returns>An interpolated point between two given points.</returns>
        public static CcPoint3d GetInterpolated(CcPoint3d point1, CcPoint3d point2, double t)
        {
            double x = point1._x + t * (point2._x - point1._x);
            double y = point1._y + t * (point2._y - point1._y);
            double z = point1._z + t * (point2._z - point1._z);

            return new CcPoint3d(x, y, z);
        }

        /// <summary>
        ///     Finds the exact median of two given points.
        /// </summary>
        /// <param name="point1">The first point.</param>
        /// <param name="point2">The second point.</param>
        /// <returns>The exact mid point between the given points.</returns>
        public static CcPoint3d GetMidPoint(CcPoint3d point1, CcPoint3d point2)
        {
            double x = point1._x + 0.5 * (point2._x - point1._x);
            double y = point1._y + 0.5 * (point2._y - point1._y);
            double z = point1._z + 0.5 * (point2._z - point1._z);

            return new CcPoint3d(x, y, z);
        }

        #endregion

        #region CompareTo

        /// <summary>
        ///     Compares this object instance to another and returns an indication
        ///     of their relative values.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns>
        ///     Negative if this object is less than the argument, zero if they are equal, positive otherwise.
        /// </returns>
        public int CompareTo(object obj)
        {
            // Boxed CcPoint3d values use the typed comparison. Any other type, including null,
            // throws.
            if (obj is CcPoint3d) return CompareTo((CcPoint3d)obj);

            throw new ArgumentException("Input must be of type CcPoint3d", nameof(obj));
        }

        /// <summary>
        ///     Compares this object instance to another, and indicates whether this instance
        ///     precedes, follows, or occurs in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="other"></param>
        /// <returns>
        ///     Negative if this prcedes the other object, zero if they are equal, positive otherwise.
        /// </returns>
        public int CompareTo(CcPoint3d other)
        {
            //x
            if (_x < other._x) return -1;
            // Lexicographic order on X, then Y, then Z. NaN compares neither less nor greater, so
            // it falls through to the next coordinate and can give 0 against any value.
            if (_x > other._x) return 1;
            //y
            if (_y < other._y) return -1;
            if (_y > other._y) return 1;
            //z
            if (_z < other._z) return -1;
            if (_z > other._z) return 1;

            return 0;
        }
        #endregion

        /// <summary>
        ///     Returns true if the point components are identical to another.
        /// </summary>
        public bool Equals(CcPoint3d other)
        {
            return this == other;
        }

        /// <summary>
        ///     Returns true if the distance between the point components
        ///     are closer than CcSettings.ZeroTolerance.
        /// </summary>
        public bool EpsilonEquals(CcPoint3d other)
        {
            return EpsilonEquals(other, CcSettings.ZeroTolerance);
        }

        /// <summary>
        ///     Returns true if the distance between the two point components
        ///     are closer than the specified tolerance.
        /// </summary>
        public bool EpsilonEquals(CcPoint3d other, double tolerance)
        {
            // Each coordinate is compared separately against the same tolerance.
            return CcMath.EpsilonEquals(_x, other._x, tolerance) 
                && CcMath.EpsilonEquals(_y, other._y, tolerance)
                && CcMath.EpsilonEquals(_z, other._z, tolerance);
        }

        /// <summary>
        ///     Compares two point instances for equality.
        /// </summary>
        /// <param name="obj"> The object to compare with the current instance. </param>
        /// <returns> True if instances are equal; otherwise, false. </returns>

        public override bool Equals(object obj)
        {
            // Only a boxed CcPoint3d can compare equal. Conversions such as a Rhino point are not
            // applied here.
            return obj is CcPoint3d && this == (CcPoint3d)obj;
        }

        /// <summary>
        ///     Gets the hash code for this point. 
        ///     <para>Returns the XOR of the three coordinate values.</para>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // XOR of the coordinate hashes means points that only swap coordinates, such as (1, 2,
            // 3) and (2, 1, 3), share a hash. Two equal coordinates also cancel each other out.
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }

        /// <summary>
        ///     Converts this CcPoint3d to a human readable string.
        /// </summary>
        /// <returns> A that represents this instance. </returns>
        public override string ToString()
        {
            // Unset is tested by exact equality with the sentinel coordinates.
            if (IsUnset) return "CcPoint3d.Unset";

            CultureInfo culture = CultureInfo.InvariantCulture;

            // The invariant culture keeps the decimal separator a dot whatever the machine locale,
            // so the comma between values stays unambiguous.
            return $"{_x.ToString(culture)}, {_y.ToString(culture)}, {_z.ToString(culture)}";
        }
    }
}
