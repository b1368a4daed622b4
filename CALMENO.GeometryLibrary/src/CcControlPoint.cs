/*
 * Holds a weighted NURBS-style control point as one homogeneous CcPoint4d and converts it to and
 * from the Rhino control point. X, Y, Z and Weight read and write the stored components directly.
 * Location and Translate scale Cartesian input by the weight, and weights of 0 or 1 are both
 * treated as 1. Each setter and constructor raises NeedToValidate, and IsValid recomputes and
 * caches the result on its next read. Equals uses the point's normalized == comparison, while
 * EpsilonEquals compares raw components.
 */
using CALMENO.GeometryLibrary.Interfaces;
using System;

namespace CALMENO.GeometryLibrary
{
    public struct CcControlPoint : IEquatable<CcControlPoint>, IEpsilonEquatable<CcControlPoint>, IValidated
    {
        internal CcPoint4d _vertex;
        private bool _isValid;
        #region Conversions
        /// <summary>
        /// The four components are copied as stored, with no division or multiplication by the
        /// weight in either direction.
        /// </summary>
        public static implicit operator CcControlPoint(Rhino.Geometry.ControlPoint point) => new CcControlPoint() { X = point.X, Y = point.Y, Z = point.Z, Weight = point.Weight };
        public static implicit operator Rhino.Geometry.ControlPoint(CcControlPoint point) => new Rhino.Geometry.ControlPoint() { X = point.X, Y = point.Y, Z = point.Z, Weight = point.Weight };
        public static explicit operator CcPoint3d(CcControlPoint point) => point.Location;
        #endregion
        #region Constructors
        public CcControlPoint(double x, double y, double z)
        {
            _vertex = new CcPoint4d(x, y, z, 1.0);
            _isValid = false; NeedToValidate = true;
        }

        /// <summary>
        /// Unlike the CcPoint3d overloads, these coordinates are stored exactly as given, without
        /// being multiplied by the weight.
        /// </summary>
        public CcControlPoint(double x, double y, double z, double weight)
        {
            _vertex = new CcPoint4d(x, y, z, weight);
            _isValid = false; NeedToValidate = true;
        }

        public CcControlPoint(CcPoint3d point)
        {
            _vertex = new CcPoint4d(point._x, point._y, point._z, 1.0);
            _isValid = false; NeedToValidate = true;
        }

        public CcControlPoint(CcPoint3d point, double weight)
        {
            // Example: point (1,2,3) with weight 2 is stored as (2,4,6,2); with weight 0 it is
            // stored as (1,2,3,1), because 0 is replaced by 1.
            var w = weight == 1 || weight == 0 ? 1 : weight; // If invalid weight, considered w = 1;
            _vertex = new CcPoint4d(point._x * w, point._y * w, point._z * w, w);
            _isValid = false; NeedToValidate = true;
        }
        public CcControlPoint(CcPoint4d point)
        {
            _vertex = point;
            _isValid = false; NeedToValidate = true;
        }
        #endregion Constructors
        public CcPoint3d Location
        {
            get => new CcPoint3d(_vertex);
            set
            {
                // Keeps the current weight and stores the new location premultiplied by it, e.g.
                // weight 2 and value (1,1,1) store (2,2,2,2).
                double w = _vertex._w == 1 || _vertex._w == 0 ? 1 : _vertex._w; // If invalid weight, considered w = 1;
                _vertex._x = value._x * w;
                _vertex._y = value._y * w;
                _vertex._z = value._z * w;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// These return the stored, weight-multiplied components, not the Cartesian location.
        /// </summary>
        public double X { get => _vertex._x; set { _vertex._x = value; NeedToValidate = true; } }
        public double Y { get => _vertex._y; set { _vertex._y = value; NeedToValidate = true; } }
        public double Z { get => _vertex._z; set { _vertex._z = value; NeedToValidate = true; } }
        public double Weight { get => _vertex._w; set { _vertex._w = value; NeedToValidate = true; } }

        /// <summary>
        /// Requires a weight of exactly 1.0, which matches how Unset builds its value.
        /// </summary>
        public bool IsUnset => _vertex._x == CcMath.UnsetDouble && _vertex._y == CcMath.UnsetDouble && _vertex._z == CcMath.UnsetDouble && _vertex._w == 1.0;
        public bool IsValid { get { if (NeedToValidate) { _isValid = GetIsValid(); NeedToValidate = false; } return _isValid; } }
        public bool NeedToValidate { get; private set; }
        public bool Is2d => _vertex._z == 0.0;

        #region Operators
        /// <summary>
        /// Starts from the default struct, whose weight is 0, and sets the three coordinates to
        /// UnsetDouble and the weight to 1.0.
        /// </summary>
        public static CcControlPoint Unset { get { var a = new CcControlPoint(); a._vertex._x = a._vertex._y = a._vertex._z = CcMath.UnsetDouble; a._vertex._w = 1.0; a.NeedToValidate = true; return a; } }
        #endregion Operators
        /// <summary>
        /// Adds the offset times the weight to the stored coordinates, matching the premultiplied
        /// storage. Example: weight 2 with stored (2,4,6) and x = 1 gives stored (4,4,6).
        /// </summary>
        public void Translate(double x, double y, double z)
        {
            double w = _vertex._w == 1 || _vertex._w == 0 ? 1 : _vertex._w; // If invalid weight, considered w = 1;
            _vertex.X += x * w;
            _vertex.Y += y * w;
            _vertex.Z += z * w;
        }

        public void Translate(CcVector3d vector)
        {
            double w = _vertex._w == 1 || _vertex._w == 0 ? 1 : _vertex._w; // If invalid weight, considered w = 1;
            _vertex.X += vector._x * w;
            _vertex.Y += vector._y * w;
            _vertex.Z += vector._z * w;
        }
        #region CcIValidable
        /// <summary>
        /// Coordinates only need to be valid doubles, but the weight must also be positive, so a
        /// zero or negative weight fails here even though CcPoint4d accepts it.
        /// </summary>
        public bool GetIsValid() => _vertex._x.IsValidDouble() && _vertex._y.IsValidDouble() && _vertex._z.IsValidDouble() && _vertex._w.IsValidPositiveDouble();
        #endregion CcIValidable
        #region CcIEquatable
        /// <summary>
        /// Goes through CcPoint4d's ==, which normalizes both vertices, so (1,2,3,1) and (2,4,6,2)
        /// count as equal.
        /// </summary>
        public bool Equals(CcControlPoint other) => _vertex == other._vertex;
        public bool EpsilonEquals(CcControlPoint other) => EpsilonEquals(other, CcSettings.ZeroTolerance);
        public bool EpsilonEquals(CcControlPoint other, double tolerance) => _vertex.EpsilonEquals(other._vertex, tolerance);
        #endregion CcIEquatable
        public override string ToString()
        {
            return string.Format("Control point ({0}, {1}, {2}, {3})", X, Y, Z, Weight);
        }
    }
}
