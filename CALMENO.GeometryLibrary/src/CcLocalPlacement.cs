using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALMENO.GeometryLibrary
{
  /// <summary>
  /// A local coordinate system made of an origin and three axes. Validity is cached and recomputed
  /// only after a member marks NeedToValidate, so any code that writes the fields directly must set
  /// that flag for IsValid to notice the change.
  /// </summary>
  [DataContract]
  public struct CcLocalPlacement : IEquatable<CcLocalPlacement>, Interfaces.IEpsilonEquatable<CcLocalPlacement>, Interfaces.IValidated
  {
    #region CONSTRUCTORS

    internal CcLocalPlacement(CcPoint3d origin, CcOrthonormalXYZ xyzAxes)
    {
      _origin = origin;
      _xAxis = xyzAxes._xAxis;
      _yAxis = xyzAxes._yAxis;
      _zAxis = xyzAxes._zAxis;
      // Validity is not checked here. It is worked out lazily on the first read of IsValid.
      _isValid = false;
      NeedToValidate = true;
    }

    public CcLocalPlacement(CcPoint3d origin)
    {
      _origin = origin;
      _xAxis = CcVector3d.XAxis;
      _yAxis = CcVector3d.YAxis;
      _zAxis = CcVector3d.ZAxis;
      _isValid = false;
      NeedToValidate = true;
    }

    public CcLocalPlacement(CcPoint3d origin, CcVector3d zDirection)
    {
      _origin = origin;
      CcOrthonormalXYZ xyzLocal = new CcOrthonormalXYZ(zDirection);
      _xAxis = xyzLocal._xAxis;
      _yAxis = xyzLocal._yAxis;
      _zAxis = xyzLocal._zAxis;
      _isValid = false;
      NeedToValidate = true;
    }

    public CcLocalPlacement(CcPoint3d origin, CcVector3d xDirection, CcVector3d yDirection)
    {
      _origin = origin;
      CcOrthonormalXYZ xyzLocal = new CcOrthonormalXYZ(xDirection, yDirection);
      _xAxis = xyzLocal._xAxis;
      _yAxis = xyzLocal._yAxis;
      _zAxis = xyzLocal._zAxis;
      _isValid = false;
      NeedToValidate = true;
    }

    /// <summary>
    /// The two points are turned into directions relative to the origin. For example, origin
    /// (1,0,0) and xPoint (3,0,0) give the x direction (2,0,0).
    /// </summary>
    public CcLocalPlacement(CcPoint3d origin, CcPoint3d xPoint, CcPoint3d yPoint) : this(origin, xPoint - origin, yPoint - origin)
    {

    }

    // This is used internally by kernel functions to create localsystems with known safe axes (iteratively normalized)
    internal CcLocalPlacement(CcPoint3d origin, CcVector3d xAxis, CcVector3d yAxis, CcVector3d zAxis)
    {
      _origin = origin;
      // Each axis is scaled to unit length, but orthogonality between the axes is not enforced
      // here. IsValid reports it.
      _xAxis = xAxis.ToUnitVector();
      _yAxis = yAxis.ToUnitVector();
      _zAxis = zAxis.ToUnitVector();
      _isValid = false;
      NeedToValidate = true;
    }

    // This is used internally by kernel functions to create localsystems with known safe axes (iteratively normalized)
    internal CcLocalPlacement(ref CcTMatrix tMatrix)
    {
      _origin = tMatrix.Offset;
      _xAxis = tMatrix.DirectionX.ToUnitVector();
      _yAxis = tMatrix.DirectionY.ToUnitVector();
      _zAxis = tMatrix.DirectionZ.ToUnitVector();
      _isValid = false;
      NeedToValidate = true;
    }
    #endregion

    #region PROPERTIES
    [IgnoreDataMember]
    public bool IsValid { get { if (NeedToValidate) { _isValid = GetIsValid(); NeedToValidate = false; } return _isValid; } }
    [IgnoreDataMember]
    internal CcPoint3d _origin;
    [DataMember]
    public CcPoint3d Origin { get { return _origin; } set { _origin = value; NeedToValidate = true; } }
    [DataMember]
    public double OriginX { get { return _origin._x; } set { _origin._x = value; NeedToValidate = true; } }
    [DataMember]
    public double OriginY { get { return _origin._y; } set { _origin._y = value; NeedToValidate = true; } }
    [DataMember]
    public double OriginZ { get { return _origin._z; } set { _origin._z = value; NeedToValidate = true; } }
    [IgnoreDataMember]
    internal CcVector3d _xAxis;
    [DataMember]
    public CcVector3d XAxis { get { return _xAxis; } set { _xAxis = value; NeedToValidate = true; } }
    [IgnoreDataMember]
    internal CcVector3d _yAxis;
    [DataMember]
    public CcVector3d YAxis { get { return _yAxis; } set { _yAxis = value; NeedToValidate = true; } }
    [IgnoreDataMember]
    internal CcVector3d _zAxis;
    [DataMember]
    public CcVector3d ZAxis { get { return _zAxis; } set { _zAxis = value; NeedToValidate = true; } }
    [IgnoreDataMember]
    public bool IsUnset { get { return (_origin.IsUnset && _xAxis.IsUnset && _yAxis.IsUnset && _zAxis.IsUnset); } }
    /// <summary>
    /// This is false for the world placement itself, because a zero origin is excluded.
    /// </summary>
    [IgnoreDataMember]
    public bool IsPureTranslation { get { return (_origin != CcPoint3d.Zero && _xAxis == CcVector3d.XAxis && _yAxis == CcVector3d.YAxis && _zAxis == CcVector3d.ZAxis); } }
    [IgnoreDataMember]
    public bool IsWorldOriented { get { return (_xAxis == CcVector3d.XAxis && _yAxis == CcVector3d.YAxis && _zAxis == CcVector3d.ZAxis); } }
    [IgnoreDataMember]
    private bool _isValid;
    /// <summary>
    /// Determines if the validity of the localsystem has to be evaluated again.
    /// An invalid localsystem has elements containing Nan or Positive/NegativeInfinity.
    ///     - axes must also be Orthonormal
    /// </summary>
    [IgnoreDataMember]
    public bool NeedToValidate { get; private set; }
    /// <summary>
    /// Creates a local placement with all field series to <see cref="double.NaN"/>.
    /// A local placement for which <see cref="CcLocalPlacement.IsUnset"/> is <c>true</c> 
    /// is invalid (<see cref="CcLocalPlacement.IsValid"/> is <c>false</c>) until the items (- or some of them -) 
    /// are set to valid values.
    /// </summary>
    [IgnoreDataMember]
    public static CcLocalPlacement Unset { get { return new CcLocalPlacement() { Origin = CcPoint3d.Unset, _xAxis = CcVector3d.Unset, _yAxis = CcVector3d.Unset, _zAxis = CcVector3d.Unset, NeedToValidate = true }; } }
    /// <summary>
    /// The world localsystem is origin x-axis (1, 0, 0) y-axis (0, 1, 0) and z-axis (0, 0, 1)
    /// </summary>
    [IgnoreDataMember]
    public static CcLocalPlacement World { get { return new CcLocalPlacement() { Origin = CcPoint3d.Zero, _xAxis = new CcVector3d(1.0, 0.0, 0.0), _yAxis = new CcVector3d(0.0, 1.0, 0.0), _zAxis = new CcVector3d(0.0, 0.0, 1.0), NeedToValidate = true }; } }
    #endregion

    #region OPERATOR_OVERLOADS
    public static bool operator ==(CcLocalPlacement a, CcLocalPlacement b)
    {
      return a.Equals(b);
    }

    public static bool operator !=(CcLocalPlacement a, CcLocalPlacement b)
    {
      // This compares the same four fields as Equals, so != stays the exact negation of ==.
      return a._origin != b._origin || a._xAxis != b._xAxis || a._yAxis != b._yAxis || a._zAxis != b._zAxis;
    }

    public static implicit operator CcPlane(CcLocalPlacement localSystem)
    {
      return new CcPlane(localSystem._origin, localSystem._xAxis, localSystem._yAxis, localSystem._zAxis);
    }

    public static implicit operator CcLocalPlacement(CcPlane plane)
    {
      return new CcLocalPlacement(plane._origin, plane._xAxis, plane._yAxis, plane._zAxis);
    }

    public static implicit operator Rhino.Geometry.Plane(CcLocalPlacement localPlacement)
    {
      // Rhino builds the plane's normal from x and y, so the stored z axis is not passed on.
      return new Rhino.Geometry.Plane(localPlacement._origin, localPlacement._xAxis, localPlacement._yAxis);
    }

    public static implicit operator CcLocalPlacement(Rhino.Geometry.Plane plane)
    {
      return new CcLocalPlacement(plane.Origin, plane.XAxis, plane.YAxis, plane.ZAxis);
    }
    #endregion

    #region METHODS

    public CcPoint3d ToLocal(double x, double y, double z)
    {
      CcPoint3d ptWorld = new CcPoint3d(x, y, z);
      return ToLocal(ptWorld);
    }

    /// <summary>
    /// The sequence is lazy: each point is converted only when it is enumerated, using the
    /// placement's values at that moment.
    /// </summary>
    public IEnumerable<CcPoint3d> ToLocal(IEnumerable<CcPoint3d> ptsWorld)
    {
      foreach (CcPoint3d ptWorld in ptsWorld)
      {
        yield return ToLocal(ptWorld);
      }
    }
    public CcPoint3d ToLocal(CcPoint3d ptWorld)
    {
      CcVector3d vDelta = ptWorld - _origin;
      // The axes are orthonormal, so dotting the offset with each axis gives that coordinate. With
      // origin (1,0,0) and world axes, the world point (3,2,0) becomes local (2,2,0).
      return new CcPoint3d(vDelta * _xAxis, vDelta * _yAxis, vDelta * _zAxis);
    }

    public CcTMatrix ToTMatrix()
    {
      // The axes fill the first three rows and the origin fills the last row, with a 1 in the
      // corner.
      return new CcTMatrix(_xAxis.X, _xAxis.Y, _xAxis.Z, 0.0, _yAxis.X, _yAxis.Y, _yAxis.Z, 0.0, _zAxis.X, _zAxis.Y, _zAxis.Z, 0.0, _origin.X, _origin.Y, _origin.Z, 1.0);
    }

    public CcPoint3d ToWorld(double x, double y, double z)
    {
      // This is the inverse of ToLocal(CcPoint3d). Local (2,2,0) with origin (1,0,0) and world
      // axes maps back to (3,2,0).
      return _origin + (x * _xAxis) + (y * _yAxis) + (z * _zAxis);
    }

    public IEnumerable<CcPoint3d> ToWorld(IEnumerable<CcPoint3d> ptsLocal)
    {
      foreach (CcPoint3d ptLocal in ptsLocal)
        yield return ToWorld(ptLocal);
    }

    public CcPoint3d ToWorld(CcPoint3d ptLocal)
    {
      return ToWorld(ptLocal._x, ptLocal._y, ptLocal._z);
    }

    public void Flip()
    {
      // valid check makes sure axes are normalized unit vectors
      if (!IsValid) return;
      CcVector3d temp = _xAxis;
      _xAxis = _yAxis;
      _yAxis = temp;
      // Swapping x and y on its own would make the system left-handed. Negating z keeps it
      // right-handed.
      _zAxis = -_zAxis;
    }

    public void Reverse()
    {
      // valid check makes sure axes are normalized unit vectors
      if (!IsValid) return;
      // Negating y and z together is a 180° turn about the x axis, so the system stays
      // right-handed and x is unchanged.
      _yAxis = -_yAxis;
      _zAxis = -_zAxis;
    }

    /// <summary>
    /// Move the origin of the localsystem, while keeping local axis as is.
    /// Effectively this translates all of the geometry related to the localsystem
    /// </summary>
    /// <param name="newOrigin">New location for the origin of the localsystem. Valid coordinates required.</param>
    public bool MoveTo(CcPoint3d newOrigin)
    {
      // The placement is left untouched when either the new origin or the current system is
      // invalid.
      if (!newOrigin.IsValid || !IsValid) return false;
      _origin = newOrigin;
      return true;
    }

    /// <summary>
    /// Rotation about an axis through the origin of the localsystem, keeping the origin in place.
    /// </summary>
    internal bool Rotate(double sinAngle, double cosAngle, CcVector3d axis)
    {
      if (!IsValid)
        return false;

      bool valid = true;
      // if plane stays within the same plane and orthonormality no need to transform, just keep local system z-axis in tact
      if (axis == _zAxis)
      {
        // This is a rotation within the local xy plane. With an angle of 90° (sin 1, cos 0), x
        // becomes the old y and y becomes the old negated x, while z is unchanged.
        CcVector3d xAxis = (cosAngle * _xAxis) + (sinAngle * _yAxis);
        CcVector3d yAxis = (cosAngle * _yAxis) - (sinAngle * _xAxis);
        _xAxis = xAxis;
        _yAxis = yAxis;
      }
      else
      {
        // The origin is saved and restored around the call, so this branch only turns the axes and
        // the origin stays in place.
        CcPoint3d origin = _origin;
        valid = Rotate(sinAngle, cosAngle, axis, _origin);
        _origin = origin;
      }
      NeedToValidate = true;
      // The result is valid only if the rotation succeeded and the rotated axes still pass the
      // orthonormal check.
      return valid && IsValid;
    }

    /// <summary>
    /// Synonymous with Rotate about the centre of the location axis.
    /// </summary>
    /// <param name="angle">angle in radians</param>
    /// <param name="axis"></param>
    public bool Rotate(double angle, CcVector3d axis)
    {
      // The angle is in radians.
      return Rotate(Math.Sin(angle), Math.Cos(angle), axis);
    }

    /// <summary>
    /// Rotate through angle in radians, using provided axis, around the centre of rotation
    /// </summary>
    /// <param name="angle">angle in radians</param>
    /// <param name="axis">axis</param>
    /// <param name="centerOfRotation">location</param>
    public bool Rotate(double angle, CcVector3d axis, CcPoint3d centerOfRotation)
    {
      return Rotate(Math.Sin(angle), Math.Cos(angle), axis, centerOfRotation);
    }

    /// <summary>
    /// Rotate through angle in radians, using provided axis, around the centre of rotation
    /// </summary>
    internal bool Rotate(double sinAngle, double cosAngle, CcVector3d axis, CcPoint3d centerOfRotation)
    {
      if (centerOfRotation == _origin)
      {
        // When the centre is the placement's own origin, the axes are pure directions. They are
        // rotated about the world origin so that no translation part applies to them, and the
        // origin is not moved.
        CcTMatrix matrix = CcTMatrix.CreateRotation(sinAngle, cosAngle, axis, CcPoint3d.Origin);
        if (!matrix.IsValid) return false;
        _xAxis = matrix * _xAxis;
        _yAxis = matrix * _yAxis;
        _zAxis = matrix * _zAxis;
        return true;
      }
      CcTMatrix matrix2 = CcTMatrix.CreateRotation(sinAngle, cosAngle, axis, centerOfRotation);
      // For any other centre, the origin moves too, so the full transform is applied.
      return Transform(ref matrix2);
    }
    /// <summary>
    /// Transform the axes and offset of the localsystem.
    /// This does not add-to / modify the current tMatrix. It is a full replacement.
    /// </summary>
    /// <param name="tMatrix"></param>
    public bool Transform(ref CcTMatrix tMatrix)
    {
      // Nothing is changed if either the placement or the matrix is invalid.
      if (!IsValid || !tMatrix.IsValid) return false;
      // The axes are renormalized so that a scaling matrix does not leave them with non-unit
      // length. A shear can still break orthogonality, which the final IsValid reports.
      _xAxis = (tMatrix * _xAxis).ToUnitVector();
      _yAxis = (tMatrix * _yAxis).ToUnitVector();
      _zAxis = (tMatrix * _zAxis).ToUnitVector();
      _origin = tMatrix * _origin;
      NeedToValidate = true;
      return IsValid;
    }

    /// <summary>
    /// Translates the local systems origin.
    /// </summary>
    /// <param name="delta"></param>
    public bool Translate(CcVector3d delta)
    {
      if (!delta.IsValid || !IsValid) return false;
      // The sum is built on a copy and committed only if it is valid, so an overflow to infinity
      // leaves the origin unchanged.
      CcPoint3d pt = _origin;
      pt += delta;
      if (!pt.IsValid)
        return false;
      _origin = pt;
      NeedToValidate = true;
      return IsValid;
    }
    #endregion

    #region CREATE
    public static CcLocalPlacement CreateFromZ(CcPoint3d origin, CcVector3d zDirection)
    {
      // Invalid or near-zero inputs yield Unset instead of throwing. Callers should test IsUnset
      // or IsValid.
      if (!origin.IsValid || !zDirection.IsValid || zDirection.IsTiny())
        return Unset;
      return new CcLocalPlacement(origin, zDirection);
    }
    public static CcLocalPlacement CreateFromXY(CcPoint3d origin, CcVector3d xDirection, CcVector3d yDirection)
    {
      if (!origin.IsValid || !xDirection.IsValid || xDirection.IsTiny() || !yDirection.IsValid || yDirection.IsTiny())
        return Unset;
      CcOrthonormalXYZ xyzLocal = CcOrthonormalXYZ.CreateFromXY(xDirection, yDirection);
      // The inputs can each be valid yet still fail together, for example when the directions are
      // parallel, so the built axes are checked as well.
      if (!xyzLocal.IsValid)
        return Unset;
      return new CcLocalPlacement(origin, xyzLocal);
    }
    public static CcLocalPlacement CreateFromXZ(CcPoint3d origin, CcVector3d xDirection, CcVector3d zDirection)
    {
      if (!origin.IsValid || !xDirection.IsValid || xDirection.IsTiny() || !zDirection.IsValid || zDirection.IsTiny())
        return Unset;
      CcOrthonormalXYZ xyzLocal = CcOrthonormalXYZ.CreateFromXZ(xDirection, zDirection);
      if (!xyzLocal.IsValid)
        return Unset;
      return new CcLocalPlacement(origin, xyzLocal);
    }
    public static CcLocalPlacement CreateFromZX(CcPoint3d origin, CcVector3d zDirection, CcVector3d xDirection)
    {
      if (!origin.IsValid || !xDirection.IsValid || xDirection.IsTiny() || !zDirection.IsValid || zDirection.IsTiny())
        return Unset;
      CcOrthonormalXYZ xyzLocal = CcOrthonormalXYZ.CreateFromZX(zDirection, xDirection);
      if (!xyzLocal.IsValid)
        return Unset;
      return new CcLocalPlacement(origin, xyzLocal);
    }
    #endregion

    #region  TESTS

    /// <summary>
    /// This is exact floating-point comparison. Use EpsilonEquals for computed placements.
    /// </summary>
    public bool Equals(CcLocalPlacement other)
    {
      return _origin == other._origin && _xAxis == other._xAxis && _yAxis == other._yAxis && _zAxis == other._zAxis;
    }
    public bool EpsilonEquals(CcLocalPlacement other)
    {
      // This uses the library-wide CcSettings.ZeroTolerance.
      return EpsilonEquals(other, CcSettings.ZeroTolerance);
    }
    public bool EpsilonEquals(CcLocalPlacement other, double tolerance)
    {
      // The tolerance is applied to each component separately, to the origin and to every axis.
      return _origin.EpsilonEquals(other._origin, tolerance) && _xAxis.EpsilonEquals(other._xAxis, tolerance) && _yAxis.EpsilonEquals(other._yAxis, tolerance) && _zAxis.EpsilonEquals(other._zAxis, tolerance);
    }
    // the other IsValids check components that have their own IsValid states.
    // here, the attributes are simply vectors and points, so need to check each of their values.
    public bool GetIsValid()
    {
      // Finite coordinates are required for the origin, and the axes must pass the orthonormal
      // test.
      if (!_origin.IsValid) return false;
      return CcOrthonormalXYZ.IsOrthonormal(_xAxis, _yAxis, _zAxis, true);
    }
    #endregion

    #region OBJECT_OVERLOADS
    public override bool Equals(object obj)
    {
      // Boxed values of any other type are never equal.
      return obj is CcLocalPlacement && this == (CcLocalPlacement)obj;
    }

    public override int GetHashCode()
    {
      // The XOR combines the same fields used by Equals, so equal placements always get equal hash
      // codes.
      return _origin.GetHashCode() ^ _xAxis.GetHashCode() ^ _yAxis.GetHashCode() ^ _zAxis.GetHashCode();
    }
    public override string ToString()
    {
      // Invariant culture keeps the decimal separator independent of the machine's locale.
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Origin={0} XAxis={1}, YAxis={2}, ZAxis={3}", _origin, _xAxis, _yAxis, _zAxis);
    }
    #endregion
  }
}
