using CALMENO.GeometryLibrary;
using CALMENO.GeometryLibrary.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// Represents a two dimensional plane.
	/// </summary>
	public struct CcPlane : IEquatable<CcPlane>, IEpsilonEquatable<CcPlane>, IValidated
	{
		internal CcPoint3d _origin;
		internal CcVector3d _xAxis;
		internal CcVector3d _yAxis;
		internal CcVector3d _zAxis;
		private bool _isValid;


		#region Operators
		/// <summary>
		/// Implicitly converts a <see cref="CcPlane"/> instance to a <code>Rhino.Geometry.Plane</code> structure.
		/// </summary>
		/// <param name="other">The <see cref="CcPlane"/> instance to be converted to a <code>Rhino.Geometry.Plane</code>.</param>
		public static implicit operator Rhino.Geometry.Plane(CcPlane other)
		{

			// The plane is rebuilt from the origin and the X and Y axes only; ZAxis is not passed
			// on.
			return new Rhino.Geometry.Plane(other._origin, other._xAxis, other._yAxis);
		}


		/// <summary>
		/// Implicitly converts a <see cref="Rhino.Geometry.Plane"/> instance to a <see cref="CcPlane"/> instance.
		/// </summary>
		/// <param name="other">The <see cref="Rhino.Geometry.Plane"/> instance to be converted to another <see cref="CcPlane"/> instance.</param>
		public static implicit operator CcPlane(Rhino.Geometry.Plane other)
		{

			// The internal four-axis constructor only unitizes the axes. Whether they form a valid
			// frame is decided later, by IsValid.
			return new CcPlane(other.Origin, other.XAxis, other.YAxis, other.ZAxis);
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes <see cref="CcPlane"/> object by set the origin in world space's origin, x-axis finished on world space's x-axis,
		/// y-axis finished on world space's y-axis and z-axis finished on world space's z-axis.
		/// </summary>
		/// <param name="origin">The origin point of the <see cref="CcPlane"/> object representation.</param>
		public CcPlane(CcPoint3d origin)
		{
			_origin = origin;
			_xAxis = CcVector3d.XAxis;
			_yAxis = CcVector3d.YAxis;
			_zAxis = CcVector3d.ZAxis;
			// Validation is deferred until IsValid is first read.
			_isValid = false;
			NeedToValidate = true;
		}


		/// <summary>
		/// Internal use only constructor for batch creation
		/// </summary>
		/// <param name="origin">The origin point of the created plane.</param>
		/// <param name="xyzAxes">The orthonormal axes of the created plane.</param>
		internal CcPlane(CcPoint3d origin, CcOrthonormalXYZ xyzAxes)
		{
			_origin = origin;
			_xAxis = xyzAxes._xAxis;
			_yAxis = xyzAxes._yAxis;
			_zAxis = xyzAxes._zAxis;
			_isValid = false;
			NeedToValidate = true;
		}


		/// <summary>
		/// Initializes <see cref="CcPlane"/> object from an origin point and a normal vector.
		/// </summary>
		/// <param name="origin">The origin point of the <see cref="CcPlane"/> object representation.</param>
		/// <param name="normal">The normal vector of the <see cref="CcPlane"/> object representation.</param>
		public CcPlane(CcPoint3d origin, CcVector3d normal)
		{
			_origin = origin;
			CcOrthonormalXYZ orthonormalXyz = new CcOrthonormalXYZ(normal);
			_xAxis = orthonormalXyz._xAxis;
			_yAxis = orthonormalXyz._yAxis;
			_zAxis = orthonormalXyz._zAxis;
			_isValid = false;
			NeedToValidate = true;
		}


		/// <summary>
		/// Initializes <see cref="CcPlane"/> object from an origin point and two direction vectors.
		/// </summary>
		/// <param name="origin">The origin point of the <see cref="CcPlane"/> object representation.</param>
		/// <param name="xDirection">The x direction of the  <see cref="CcPlane"/> object representation.</param>
		/// <param name="yDirection">The y direction of the  <see cref="CcPlane"/> object representation.</param>
		public CcPlane(CcPoint3d origin, CcVector3d xDirection, CcVector3d yDirection)
		{
			_origin = origin;
			CcOrthonormalXYZ orthonormalXyz = new CcOrthonormalXYZ(xDirection, yDirection);
			_xAxis = orthonormalXyz._xAxis;
			_yAxis = orthonormalXyz._yAxis;
			_zAxis = orthonormalXyz._zAxis;
			_isValid = false;
			NeedToValidate = true;
		}

		/// <summary>
		/// Initializes <see cref="CcPlane"/> object from three points in space.
		/// </summary>
		/// <param name="origin">The origin point of the <see cref="CcPlane"/> object representation.</param>
		/// <param name="xPoint">The point in x-direction of the  <see cref="CcPlane"/> object representation.</param>
		/// <param name="yPoint">The point in y-direction of the  <see cref="CcPlane"/> object representation.</param>
		public CcPlane(CcPoint3d origin, CcPoint3d xPoint, CcPoint3d yPoint)
			: this(origin, xPoint - origin, yPoint - origin)
		{
		}


		/// <summary>
		/// Constructs a <see cref="CcPlane"/> object from coefficients of equation: Ax + By + Cz + D = 0.
		/// <remarks>D is the distance in the direction of the <see cref="CcPlane.ZAxis"/> direction -
		/// from the plane to the origin (it is not distance from the origin to the plane-
		/// the distance from the origin is negated D).</remarks>
		/// </summary>
		/// <param name="a">Is the coefficient of x.</param>
		/// <param name="b">Is the coefficient of y.</param>
		/// <param name="c">Is the coefficient of z.</param>
		/// <param name="d">Is the constant coefficient.</param>
		public CcPlane(double a, double b, double c, double d)
		{
			CcOrthonormalXYZ orthonormalXyz = new CcOrthonormalXYZ(new CcVector3d(a, b, c));
			// The origin is the world origin moved back by d divided by the normal length along the
			// unit normal. For a=0, b=0, c=1, d=4 the origin is (0,0,-4), which satisfies z + 4 = 0.
			// The example assumes the orthonormal Z axis keeps the direction of (a,b,c).
			_origin = CcPoint3d.Origin - orthonormalXyz._zAxis * (d / Math.Sqrt(a * a + b * b + c * c));
			_xAxis = orthonormalXyz._xAxis;
			_yAxis = orthonormalXyz._yAxis;
			_zAxis = orthonormalXyz._zAxis;
			_isValid = false;
			NeedToValidate = true;
		}


		/// <summary>
		/// An internal use constructor.
		/// Provides option for defining all characteristics of a plane from 4 planar axes.
		/// This constructor returns an invalid plane if the axes combination conflicts with what we consider a right-handed coordinate system.
		/// </summary>
		/// <param name="origin">The origin point of the created plane.</param>
		/// <param name="xAxis">The x axis direction of the created plane.</param>
		/// <param name="yAxis">The y axis direction of the created plane.</param>
		/// <param name="zAxis">The z axis direction of the created plane.</param>
		internal CcPlane(CcPoint3d origin, CcVector3d xAxis, CcVector3d yAxis, CcVector3d zAxis)
		{
			_origin = origin;
			// Orthogonality is not enforced here. A non-orthogonal set makes GetIsValid return
			// false.
			_xAxis = xAxis.ToUnitVector();
			_yAxis = yAxis.ToUnitVector();
			_zAxis = zAxis.ToUnitVector();
			_isValid = false;
			NeedToValidate = true;
		}
		#endregion

		#region Properties

		public CcPoint3d Origin
		{
			get => _origin;
			set
			{
				_origin = value;
				NeedToValidate = true;
			}
		}
		public double OriginX
		{
			get => _origin._x;
			set
			{
				// The coordinate is written into the field itself, not into a returned copy, so
				// the change persists.
				_origin._x = value;
				NeedToValidate = true;
			}
		}
		public double OriginY
		{
			get => _origin._y;
			set
			{
				_origin._y = value;
				NeedToValidate = true;
			}
		}


		public double OriginZ
		{
			get => _origin._z;
			set
			{
				_origin._z = value;
				NeedToValidate = true;
			}
		}


		public CcVector3d XAxis
		{
			get => _xAxis;
			internal set
			{
				_xAxis = value;
				NeedToValidate = true;
			}
		}

		public CcVector3d YAxis
		{
			get => _yAxis;
			internal set
			{
				_yAxis = value;
				NeedToValidate = true;
			}
		}

		public CcVector3d ZAxis
		{
			get => _zAxis;
			internal set
			{
				_zAxis = value;
				NeedToValidate = true;
			}
		}

		public CcVector3d Normal => _zAxis;
		public double A => _zAxis._x;
		public double B => _zAxis._y;
		public double C => _zAxis._z;
		/// <summary>
		/// This is the signed distance of the world origin from the plane, measured along ZAxis.
		/// For the plane z + 4 = 0 with Z pointing up, the world origin is 4 above it, so D is 4
		/// and matches the d of the equation.
		/// </summary>
		public double D => DistanceTo(CcPoint3d.Origin);

		/// <summary>
		/// A plane counts as unset only when all four parts are unset.
		/// </summary>
		public bool IsUnset => _origin.IsUnset && _xAxis.IsUnset && _yAxis.IsUnset && _zAxis.IsUnset;

		/// <summary>
		/// Get an indication whether this plane is valid.
		/// </summary>
		public bool IsValid
		{
			get
			{
				if (NeedToValidate)
				{
					_isValid = GetIsValid();
					// The result is cached in the struct itself. When the getter runs on a copy,
					// only that copy is updated.
					NeedToValidate = false; // if we just validated, then this is no longer needed.
				}

				return _isValid;
			}
		}


		public bool NeedToValidate { get; private set; }

		/// <summary>
		/// Gets whether this instance describes a 3D flat plane or a multi-dimensional flat plane.
		/// </summary>
		public bool Is2d => _zAxis == CcVector3d.ZAxis;

		#endregion

		#region Common

		#region static

		#region Operators

		/// <summary>
		/// Returns a true if two <see cref="CcPlane"/> instances are the same.
		/// </summary>
		/// <param name="a">The first <see cref="CcPlane"/> instance to equate.</param>
		/// <param name="b">The second <see cref="CcPlane"/> instance to equate.</param>
		public static bool operator ==(CcPlane a, CcPlane b)
		{
			return a.Equals(b);
		}

		/// <summary>
		/// Returns a true if two <see cref="CcPlane"/> instances are different.
		/// </summary>
		/// <param name="a">The first <see cref="CcPlane"/> instance to equate.</param>
		/// <param name="b">The second <see cref="CcPlane"/> instance to equate.</param>
		public static bool operator !=(CcPlane a, CcPlane b)
		{
			// This operator compares the fields directly rather than negating Equals, so both must
			// be kept in step.
			return a._origin != b._origin || a._xAxis != b._xAxis || a._yAxis != b._yAxis || a._zAxis != b._zAxis;
		}
		#endregion

		#region Get Unset property

		/// <summary>
		/// Returns an invalid instance <see cref="CcPlane"/>.
		/// </summary>
		public static CcPlane Unset => new CcPlane()
		{ Origin = CcPoint3d.Unset, _xAxis = CcVector3d.Unset, _yAxis = CcVector3d.Unset, _zAxis = CcVector3d.Unset, NeedToValidate = true };

		/// <summary>
		/// Gets the world XY plane.
		/// This is an x-y plane located at the origin, with x-axis pointing in the world X direction,
		/// the y-axis pointing in the world Y direction, and the z-axis pointing in the world Z direction.
		/// </summary>
		public static CcPlane WorldXY => new CcPlane()
		{
			Origin = CcPoint3d.Zero,
			_xAxis = new CcVector3d(1, 0, 0),
			_yAxis = new CcVector3d(0, 1, 0),
			_zAxis = new CcVector3d(0, 0, 1),
			NeedToValidate = true
		};

		/// <summary>
		/// Gets the world YZ plane.
		/// This is an y-z plane located at the origin, with x-axis pointing in the world Y direction,
		/// the y-axis pointing in the world Z direction, and the z-axis pointing in the world X direction.
		/// </summary>
		public static CcPlane WorldYZ => new CcPlane()
		{
			Origin = CcPoint3d.Zero,
			_xAxis = new CcVector3d(0, 1, 0),
			_yAxis = new CcVector3d(0, 0, 1),
			_zAxis = new CcVector3d(1, 0, 0),
			NeedToValidate = true
		};


		/// <summary>
		/// Gets the world ZX plane.
		/// This is an z-x plane located at the origin, with x-axis pointing in the world Z direction,
		/// the y-axis pointing in the world X direction, and the z-axis pointing in the world Y direction.
		/// </summary>
		public static CcPlane WorldZX => new CcPlane()
		{
			Origin = CcPoint3d.Zero,
			_xAxis = new CcVector3d(0, 0, 1),
			_yAxis = new CcVector3d(1, 0, 0),
			_zAxis = new CcVector3d(0, 1, 0),
			NeedToValidate = true
		};
		#endregion
		#endregion

		#region methods

		#region Math functions
		/// <summary>
		/// Finds the closest Parameters to a given world location.
		/// </summary>
		/// <param name="ptWorld">The location in world space to test.</param>
		/// <param name="u">X parameter of closest world location.</param>
		/// <param name="v">Y parameter of closest world location.</param>
		/// <returns>True if the parameters were calculated successfully, false otherwise.</returns>
		public bool ClosestParameters(CcPoint3d ptWorld, out double u, out double v)
		{
			u = v = 0;
			if (!IsValid || !ptWorld.IsValid)
			{
				return false;
			}

			// The dot products equal plane coordinates only because the axes are unit length and
			// mutually perpendicular.
			var v0 = ptWorld - _origin;
			u = v0 * _xAxis;
			v = v0 * _yAxis;
			return true;
		}


		/// <summary>
		/// Calculates the closest point to this plane.
		/// </summary>
		/// <param name="ptWorld">The 3D test point.</param>
		/// <returns>The 3D point on the plane that is closest to the test point.</returns>
		public CcPoint3d ClosestPoint(CcPoint3d ptWorld)
		{
			var v = ptWorld - _origin;
			var u = v * _xAxis;
			var v1 = v * _yAxis;
			return PointAt(u, v1);
		}

        /// <summary>
        /// Calculates the distance between this plane and a given point in world space
        /// <para>This distance is signed.</para>
        /// <para>Negative distance means the point is below the plane (the <paramref name="ptWorld"/> is on the other side relative to the <see cref="Normal"/> of this plane). </para>
        /// <para>When both the plane and point are on the same side the result is a positive distance.</para> 
        /// </summary>
        /// <param name="ptWorld">The 3d world location to test with respect to this plane.</param>
        /// <returns>The signed (if negative the point below the plane) vertical distance from the plane to the test point.</returns>
        public double DistanceTo(CcPoint3d ptWorld)
		{
			// The distance is signed along ZAxis. With the origin at (0,0,1) and Z up, the point
			// (5,5,4) gives 3 and the point (0,0,0) gives -1.
			return (ptWorld - _origin) * _zAxis;
		}

		/// <summary>
		/// Rotate the plane around its own origin.
		/// X and Y axes swap and the old Z axis is negated.
		/// </summary>
		public void Flip()
		{
			// Swapping X and Y while negating Z keeps the frame right-handed.
			var swap = _xAxis;
			_xAxis = _yAxis;
			_yAxis = swap;
			_zAxis = -_zAxis;
		}


		/// <summary>
		/// Reverse the Y and Z directions of a plane in place.
		/// The origin and the x-axis not change.
		/// </summary>
		public void Reverse()
		{
			// Negating two of the axes keeps the frame right-handed.
			_yAxis = -_yAxis;
			_zAxis = -_zAxis;
		}


		public double[] GetPlaneEquation()
		{
			return new[] { A, B, C, D };
		}

		/// <summary>
		/// Moves the origin of this plane to a new location.
		/// X-axis, Y-axis and Z-axis will not be changed.
		/// </summary>
		/// <param name="newOrigin">The new origin for the plane.</param>
		/// <returns>True if the origin was changed successfully, false otherwise.</returns>
		public bool MoveTo(CcPoint3d newOrigin)
		{
			if (!newOrigin.IsValid)
			{
				return false;
			}

			_origin = newOrigin;
			return true;
		}

			/// <summary>
		/// Computes world coordinates from plane parameters.
		/// </summary>
		/// <param name="u">U parameter.</param>
		/// <param name="v">V parameter.</param>
		/// <returns>The point in world space at (u,v,0) in the plane.</returns>
		public CcPoint3d PointAt(double u, double v)
		{
			return _origin + u * _xAxis + v * _yAxis;
		}


		/// <summary>
		/// Computes world coordinates from plane parameters.
		/// </summary>
		/// <param name="u">U parameter.</param>
		/// <param name="v">V parameter.</param>
		/// <param name="w">W parameter.</param>
		/// <returns>The point in world space at (u,v,w) in the plane.</returns>
		public CcPoint3d PointAt(double u, double v, double w)
		{
			return _origin + u * _xAxis + v * _yAxis + w * _zAxis;
		}


		/// <summary>
		/// Converts a point from Plane coordinates to world coordinates.
		/// </summary>
		/// <param name="ptPlane">A point to evaluate.</param>
		/// <returns></returns>
		public CcPoint3d PointToWorld(CcPoint3d ptPlane)
		{
			return PointAt(ptPlane._x, ptPlane._y, ptPlane._z);
		}


		/// <summary>
		/// Converts a collection of points from Plane coordinates to World coordinates.
		/// </summary>
		/// <param name="ptsPlane"></param>
		/// <returns></returns>
		public IEnumerable<CcPoint3d> PointsToWorld(IEnumerable<CcPoint3d> ptsPlane)
		{
			// Iterators in a struct work on a copy of this plane taken at the call, so later
			// changes to the plane do not affect the points produced.
			foreach (CcPoint3d p in ptsPlane)
			{
				yield return PointToWorld(p);
			}
		}


		/// <summary>
		/// Computes the plane coordinates of a world point.
		/// </summary>
		/// <param name="ptWorld">The point in world coordinates.</param>
		/// <param name="ptPlane">
		/// The given point in the plane's parameter space.
		/// </param>
		/// <returns>True if the operation was successful, false otherwise.</returns>
		public bool RemapToPlaneSpace(CcPoint3d ptWorld, out CcPoint3d ptPlane)
		{
			ptPlane = PointToPlane(ptWorld);
			// The result reports only whether the computed point is valid.
			return ptPlane.IsValid;
		}
		public CcPoint3d PointToPlane (CcPoint3d ptWorld)
		{
			var vec = ptWorld - _origin;
			return new CcPoint3d(vec * _xAxis, vec * _yAxis, vec * _zAxis);
		}

		/// <summary>
		/// Coordinate evaluation of the plane.
		/// </summary>
		/// <param name="ptsWorld">World space point.</param>
		/// <returns></returns>
		public IEnumerable<CcPoint3d> PointsToPlane(IEnumerable<CcPoint3d> ptsWorld)
		{
			foreach (CcPoint3d p in ptsWorld)
			{
				yield return PointToPlane(p);
			}
		}



		#endregion

		#region Rotate

		/// <summary>
		/// Rotates the plane around its origin.
		/// Transformation is applied in place.
		/// </summary>
		/// <param name="sinAngle">The sine of the rotation angle.</param>
		/// <param name="cosAngle">The cosine of the rotation angle.</param>
		/// <param name="axis">The rotation axis.</param>
		/// <returns>True on success, false on failure.</returns>
		internal bool Rotate(double sinAngle, double cosAngle, CcVector3d axis)
		{
			if (!IsValid)
			{
				return false;
			}

			var rc = true;
			// The fast path is taken only on exact equality with the normal. It rotates the axes
			// within the plane: for 90 degrees, X becomes the old Y and Y becomes the old -X,
			// while Z is unchanged.
			if (axis == _zAxis)
			{
				//Min PERF path for rotating about the normal.
				CcVector3d xAxis = cosAngle * _xAxis + sinAngle * _yAxis;
				CcVector3d yAxis = cosAngle * _yAxis - sinAngle * _xAxis;
				_xAxis = xAxis;
				_yAxis = yAxis;
			}
			else
			{
				// The four-argument overload can move the origin. It is saved here and restored
				// afterwards, so that this overload rotates about the origin only.
				var origin = _origin; //Rotate Plane fixes the origin - don't want plane origin to change with this call
				rc = Rotate(sinAngle, cosAngle, axis, _origin);  
				_origin = origin;
			}

			return rc;
		}

		/// <summary>
		/// Rotates the plane around its origin.
		/// Transformation is applied in place.
		/// </summary>
		/// <param name="angle">The rotation angle in radians.</param>
		/// <param name="axis">The rotation axis.</param>
		/// <returns>True on success, false on failure.</returns>
		public bool Rotate(double angle, CcVector3d axis)
		{
			//Rotate Plane fixes the origin - plane origin does not change with this call.
			return Rotate(Math.Sin(angle), Math.Cos(angle), axis);
		}


		/// <summary>
		/// Rotates the plane around a centerpoint.
		/// Transformation is applied in place.
		/// </summary>
		/// <param name="angle">Angle of rotation, in radians.</param>
		/// <param name="axis">Vector to rotate around.</param>
		/// <param name="centerOfRotation">Point to rotate around.</param>
		/// <returns>True on success, false on failure.</returns>
		public bool Rotate(double angle, CcVector3d axis, CcPoint3d centerOfRotation)
		{
			return Rotate(Math.Sin(angle), Math.Cos(angle), axis, centerOfRotation);
		}


		/// <summary>
		/// Rotates the plane around a centerpoint.
		/// Transformation is applied in place.
		/// </summary>
		/// <param name="sinAngle">The sine of the rotation angle.</param>
		/// <param name="cosAngle">The cosine of the rotation angle.</param>
		/// <param name="axis">The rotation axis.</param>
		/// <param name="centerOfRotation">The effected destination point of rotation.</param>
		/// <returns>True if successful, false otherwise.</returns>
		internal bool Rotate(double sinAngle, double cosAngle, CcVector3d axis, CcPoint3d centerOfRotation)
		{
			if (!IsValid)
			{
				return false;
			}

			CcTMatrix rotation;
			// When the center is the origin itself, only the axes are rotated, using a rotation
			// about the world origin. The plane origin is the fixed point and stays as it is.
			if (centerOfRotation == _origin)
			{
				rotation = CcTMatrix.CreateRotation(sinAngle, cosAngle, axis, CcPoint3d.Origin);
				if (!rotation.IsValid)
				{
					return false;
				}

				_xAxis = rotation * _xAxis;
				_yAxis = rotation * _yAxis;
				_zAxis = rotation * _zAxis;
				return true;
			}

			rotation = CcTMatrix.CreateRotation(sinAngle, cosAngle, axis, centerOfRotation);
			return Transform(ref rotation);
		}

		/// <summary>
		/// Rotates the plane so that a first point is carried onto a second point around a center of rotation.
		/// </summary>
		/// <param name="firstPoint">The starting point. This point will be moved exactly on secondPoint</param>
		/// <param name="secondPoint">End point of rotation.</param>
		/// <param name="centerOfRotation">The invariant point.</param>
		/// <returns>True on success, false on failure.</returns>
		public bool Rotate(CcPoint3d firstPoint, CcPoint3d secondPoint, CcPoint3d centerOfRotation)
		{
			CcVector3d vecA = firstPoint - centerOfRotation;
			CcVector3d vecB = secondPoint - centerOfRotation;
			var angle = CcVector3d.Angle(vecA, vecB);
			// If either point coincides with the center, or the two are collinear with it, the
			// cross product is zero and no axis is defined.
			var axis = CcVector3d.CrossProduct(vecA, vecB);
			// The return value of Unitize is discarded; the axis is unitized in place.
			_ = axis.Unitize();

			return Rotate(angle, axis, centerOfRotation);
		}


		#endregion

		#region Transform
		/// <summary>
		/// Transforms the plane using the given transformation.
		/// </summary>
		/// <param name="tMatrix">The transformation to apply. Must be a linear or affine transformation.</param>
		/// <returns>True on success, false on failure.</returns>
		public bool Transform(ref CcTMatrix tMatrix)
		{
			// The axes are not re-unitized after the transform.
			_xAxis = tMatrix * _xAxis;
			_yAxis = tMatrix * _yAxis;
			_zAxis = tMatrix * _zAxis;
			_origin = tMatrix * _origin;
			NeedToValidate = true;
			return true;
		}


		/// <summary>
		/// Translates the origin of the plane along a vector.
		/// The X-, Y-, and Z-axes will not be changed.
		/// </summary>
		/// <param name="delta"></param>
		/// <returns>True on success, false on failure.</returns>
		public bool Translate(ref CcVector3d delta)
		{
			if (!IsValid || !delta.IsValid)
			{
				return false;
			}

			var origin = _origin;
			// The translation is done on a copy, so a failure leaves the origin unchanged.
			origin.Translate(ref delta);
			if (!origin.IsValid)
			{
				return false;
			}

			_origin = origin;

			return IsValid;
		}

		#region Scale
		/// <summary>
		/// Scale the Plane. In OpenNurbs this only move the origion not any of the 3 axis and did not change plane characteristic.
		/// Negative scale factors flip the Plane's axes about its axis of symmetry.
		/// </summary>
		/// <param name="scaleCenter">The Point on the Plane at which the scale operation is centered at.</param>
		/// <param name="scaleFactor">Three-dimensional array of scale factors for the plane. The scale factor along the Plane's x-, y-, and z-axes.</param>
		/// <returns>True if the Plane coordiinates where changes successfully, false otherwise.</returns>
		public bool Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
		{
			if (!IsValid)
			{
				return false;
			}

			var origin = _origin;
			origin.Scale(scaleCenter, scaleFactor);
			// Only the origin takes the magnitude of the factors; the axes below use just the
			// signs.
			Origin = origin; //Because of 2D this is done before axis scale

			//Scale normalized axes.
			double x = Math.Sign(scaleFactor.X);
			double y = Math.Sign(scaleFactor.Y);
			double z = Math.Sign(scaleFactor.Z);


			// Positive factors leave the axes untouched. Negative ones mirror the axis components
			// per world direction, and Z is rebuilt from X cross Y so the frame stays
			// right-handed. For a factor of (-2,1,1) on WorldXY, X becomes (-1,0,0), Y stays
			// (0,1,0) and Z becomes (0,0,-1).
			if (x < 0 || y < 0 || z < 0)
			{ 
				_xAxis = new CcVector3d(x * _xAxis.X, y * _xAxis.Y, z * _xAxis.Z);
				_yAxis = new CcVector3d(x * _yAxis.X, y * _yAxis.Y, z * _yAxis.Z);
				_zAxis = CcVector3d.CrossProduct(_xAxis, _yAxis).ToUnitVector();
			}
			return true;
		}
		#endregion
		#endregion
		#region CopyParallel

		/// <summary>
		/// Copy a plane parallel to this one, moved by a given vector.
		/// </summary>
		/// <param name="vec">Vector by which the parallel plane is moved.</param>
		/// <returns>A new plane on success, Plane.Unset on failure.</returns>
		public CcPlane CopyParallel(CcVector3d vec)
		{
			if (!IsValid || !vec.IsValid)
			{
				return Unset;
			}

			// The copy is a struct copy, so this plane is unchanged.
			CcPlane p = this;
			p.Origin += vec;
			return p;
		}

		#endregion

		#region CreateFrom
		/// <summary>
		/// Constructs a plane from a point and a normal vector.
		/// </summary>
		/// <param name="origin">Origin point of the plane.</param>
		/// <param name="normal">Normal vector of the plane.</param>
		/// <returns>A new plane on success, Plane.Unset on failure.</returns>
		public static CcPlane CreateFromNormal(CcPoint3d origin, CcVector3d normal)
		{
			// A tiny normal is rejected before the orthonormal frame is built from it.
			if (!origin.IsValid || !normal.IsValid || normal.IsTiny())
			{ 
				return Unset;
			}

			return new CcPlane(origin, normal);
		}

		/// <summary>
		/// Constructs a plane from a point and two vectors defining the XY planar directions.
		/// </summary>
		/// <param name="origin">Origin point of the plane.</param>
		/// <param name="xDirection">Tangent vector in X direction.</param>
		/// <param name="yDirection">Tangent vector in Y direction.</param>
		/// <returns>A new plane on success, Plane.Unset on failure.</returns>
		public static CcPlane CreateFromXY(CcPoint3d origin, CcVector3d xDirection, CcVector3d yDirection)
		{  
			if (!origin.IsValid || !xDirection.IsValid || xDirection.IsTiny() || !yDirection.IsValid || yDirection.IsTiny())
			{
				return Unset;
			}

			var xyzAxes = CcOrthonormalXYZ.CreateFromXY(xDirection, yDirection);
			return !xyzAxes.IsValid ? Unset : new CcPlane(origin, xyzAxes);
		}


		/// <summary>
		/// Constructs a plane from a point and two vectors defining the XZ planar directions.
		/// </summary>
		/// <param name="origin">Origin point of the plane.</param>
		/// <param name="xDirection">Tangent vector in X direction.</param>
		/// <param name="zDirection">Tangent vector in Z direction.</param>
		/// <returns>A new plane on success, Plane.Unset on failure.</returns>
		public static CcPlane CreateFromXZ(CcPoint3d origin, CcVector3d xDirection, CcVector3d zDirection)
		{
			if (!origin.IsValid || !xDirection.IsValid || xDirection.IsTiny() || !zDirection.IsValid || zDirection.IsTiny())
			{
				return Unset;
			}

			var xyzAxes = CcOrthonormalXYZ.CreateFromXZ(xDirection, zDirection);
			return !xyzAxes.IsValid ? Unset : new CcPlane(origin, xyzAxes);
		}


		/// <summary>
		/// Constructs a plane from a point and two vectors defining the ZX planar directions.
		/// </summary>
		/// <param name="origin">Origin point of the plane.</param>
		/// <param name="zDirection">Tangent vector in Z direction.</param>
		/// <param name="xDirection">Tangent vector in X direction.</param>
		/// <returns>A new plane on success, Plane.Unset on failure.</returns>
		public static CcPlane CreateFromZX(CcPoint3d origin, CcVector3d zDirection, CcVector3d xDirection)
		{
			if (!origin.IsValid || !xDirection.IsValid || xDirection.IsTiny() || !zDirection.IsValid || zDirection.IsTiny())
			{
				return Unset;
			}

			var xyzAxes = CcOrthonormalXYZ.CreateFromZX(zDirection, xDirection);
			return !xyzAxes.IsValid ? Unset : new CcPlane(origin, xyzAxes);
		}
		#endregion

		#region FitPlaneToPoint

		/// <summary>
		/// Finds the best-fitting plane through a collection of points.
		/// </summary>
		/// <param name="points">Points to fit a plane through.</param>
		/// <param name="plane">The fitted plane.</param>
		/// <param name="maxDeviation">Largest deviation (the largest distance of one of the given points from the plane.
		/// If 0, the plane is a perfect fit, If >0, the plane is not a perfect fit.</param>
		/// <returns>True if a plane was fit, False otherwise.</returns>
		public static bool FitPlaneToPoints(IEnumerable<CcPoint3d> points, out CcPlane plane, out double maxDeviation)
		{
			plane = Unset;
			// On every failure path the deviation stays at this negative value. Callers must check
			// the return value before reading it.
			maxDeviation = CcMath.UnsetDouble;
			if (points == null)
			{
				return false;
			}

			// The sequence is enumerated several times here: by Count, by ElementAt, by the center
			// point and by the distance pass. It must therefore be re-enumerable and yield the
			// same points each time.
			var pointCount = points.Count();
			if (pointCount < 3)
			{
				// at least 3 points are needed to define a plane
				return false;
			}
			// Exactly three points are used directly. If they give an invalid plane, for instance
			// because they are collinear, the code falls through to the general fit rather than
			// returning.
			if (pointCount == 3)
			{
				plane = new CcPlane(points.ElementAt(0), points.ElementAt(1), points.ElementAt(2));
				if (plane.IsValid)
				{
					maxDeviation = 0.0;
					return true;
				}
			}

			CcPoint3d centerPoint = CcPoint3d.GetCenterPoint(points);
			if (!centerPoint.IsValid)
			{
				return false;
			}

			double xx = 0, xy = 0, xz = 0, yy = 0, yz = 0;
			for (int i = 0; i < pointCount; i++)
			{
				var relativeToCenter = points.ElementAt(i) - centerPoint;
				xx += relativeToCenter[0] * relativeToCenter[0];
				xy += relativeToCenter[0] * relativeToCenter[1];
				xz += relativeToCenter[0] * relativeToCenter[2];
				yy += relativeToCenter[1] * relativeToCenter[1];
				yz += relativeToCenter[1] * relativeToCenter[2];
			}

			// This is a least-squares fit of z = a*x + b*y about the centroid, so the normal is
			// (a, b, -1). The determinant is zero when the XY projections of the points are
			// collinear, for example when all points lie in a vertical plane. In that case no
			// plane is returned.
			var det = xx * yy - xy * xy;
			if (det == 0) // parallel vectors
			{
				return false;
			}

			var invDet = 1.0 / det;
			// Cramer's rule solves the 2x2 normal equations [xx xy; xy yy] * (a,b) = (xz, yz).
			var vectorAxisX = (yy * xz - xy * yz) * invDet;
			var vectorAxisY = (xx * yz - xy * xz) * invDet;
			var vectorAxisZ = -1.0;

			var direction = new CcVector3d(vectorAxisX, vectorAxisY, vectorAxisZ);
			plane = new CcPlane(centerPoint, direction);
			if (!plane.IsValid)
			{
				return false;
			}

			var distanceList = new List<double>(pointCount);
			foreach (var point in points)
			{
				distanceList.Add(Math.Abs(plane.DistanceTo(point)));
			}

			maxDeviation = distanceList.Max();

			return true;
		}




		/// <summary>
		/// Finds the best-fitting plane through a collection of points.
		/// Simple attemp using eigenvalue based method and numeric resistance propagation. 
		/// https://scicomp.stackexchange.com/questions/30997/can-i-calculate-a-plane-from-a-set-of-points-using-eigenvalues
		/// </summary>
		/// <param name="points">Points to fit a plane through.</param>
		/// <param name="plane">The fitted plane..</param>
		/// <param name="maxDeviation">Largest deviation (the largest distance of one of the given points from the plane.
		/// If 0, the plane is a perfect fit, If >0, the plane is not a perfect fit.</param>
		/// <returns>True if a plane was fit, False otherwise.</returns>
		public static bool FitPlaneToPointsEb(IEnumerable<CcPoint3d> points, out CcPlane plane, out double maxDeviation)
		{
			plane = Unset;
			maxDeviation = CcMath.UnsetDouble;
			if (points == null)
			{
				return false;
			}

			var pointCount = points.Count();
			if (pointCount < 3)
			{
				// at least 3 points are needed to define a plane
				return false;
			}
			if (pointCount == 3)
			{
				plane = new CcPlane(points.ElementAt(0), points.ElementAt(1), points.ElementAt(2));
				if (plane.IsValid)
				{
					maxDeviation = 0.0;
					return true;
				}
			}

			CcPoint3d centerPoint = CcPoint3d.GetCenterPoint(points);
			if (!centerPoint.IsValid)
			{
				return false;
			}
			double xx = 0, xy = 0, xz = 0, yy = 0, yz = 0, zz = 0;
			foreach (var point in points)
			{
				var relativeToCenter = point - centerPoint;
				xx += relativeToCenter.X * relativeToCenter.X;
				xy += relativeToCenter.X * relativeToCenter.Y;
				xz += relativeToCenter.X * relativeToCenter.Z;
				yy += relativeToCenter.Y * relativeToCenter.Y;
				yz += relativeToCenter.Y * relativeToCenter.Z;
				zz += relativeToCenter.Z * relativeToCenter.Z;
			}

			// These are the diagonal cofactors of the covariance matrix. The largest one marks the
			// best-conditioned row of the adjugate, and that row is taken as the normal.
			var wx = yy * zz - yz * yz; //classic[0]
			var wy = xx * zz - xz * xz; //classic[4]
			var wz = xx * yy - xy * xy; //classic[8]

			var max = Math.Max(wx, wy);
			max = Math.Max(max, wz);
			// A largest cofactor of zero or less means the points are coincident or collinear, so
			// no normal can be derived from them.
			if (max <= 0)
			{
				return false;
			}

			CcVector3d direction;
			if (max == wx)
			{
				direction = new CcVector3d(
					wx,
					xz * yz - xy * zz,
					xy * yz - xz * yy
				);
			} else if (max == wy)
			{
				direction = new CcVector3d(
					xz * yz - xy * zz,
					wy,
					xy * xz - yz * xx
				);
			}
			else
			{
				direction = new CcVector3d(
					xy * yz - xz * yy,
					xy * xz - yz * xx,
					wz
				);
			}

			if (!direction.IsValid)
			{
				return false;
			}

			plane = new CcPlane(centerPoint, direction);
			if (!plane.IsValid)
			{
				return false;
			}

			var distanceList = new List<double>(pointCount);
			foreach (var point in points)
			{
				distanceList.Add(Math.Abs(plane.DistanceTo(point)));
			}

			maxDeviation = distanceList.Max();

			return true;
		}


		/// <summary>
		/// Finds the best-fitting plane through a collection of points.
		/// Attemp using Orthogonal Regression.
		/// </summary>
		/// <param name="points">Points to fit a plane through.</param>
		/// <param name="plane">The fitted plane..</param>
		/// <param name="maxDeviation">Largest deviation (the largest distance of one of the given points from the plane.
		/// If 0, the plane is a perfect fit, If >0, the plane is not a perfect fit.</param>
		/// <returns>True if a plane was fit, False otherwise.</returns>
		public static bool FitPlaneToPointsOrthoReg(IEnumerable<CcPoint3d> points, out CcPlane plane, out double maxDeviation)
		{
			plane = Unset;
			maxDeviation = CcMath.UnsetDouble;
			if (points == null)
			{
				return false;
			}

			var pointCount = points.Count();
			if (pointCount < 3)
			{
				// at least 3 points are needed to define a plane
				return false;
			}
			if (pointCount == 3)
			{
				plane = new CcPlane(points.ElementAt(0), points.ElementAt(1), points.ElementAt(2));
				if (plane.IsValid)
				{
					maxDeviation = 0.0;
					return true;
				}
			}

			CcPoint3d centerPoint = CcPoint3d.GetCenterPoint(points);
			if (!centerPoint.IsValid)
			{
				return false;
			}
			double xx = 0, xy = 0, xz = 0, yy = 0, yz = 0, zz = 0;
			foreach (var p in points)
			{
				var relativeToCenter = p - centerPoint;
				xx += relativeToCenter.X * relativeToCenter.X;
				xy += relativeToCenter.X * relativeToCenter.Y;
				xz += relativeToCenter.X * relativeToCenter.Z;
				yy += relativeToCenter.Y * relativeToCenter.Y;
				yz += relativeToCenter.Y * relativeToCenter.Z;
				zz += relativeToCenter.Z * relativeToCenter.Z;
			}
			// Dividing by the count scales every cofactor alike. It changes only the magnitudes,
			// not the directions of the candidate normals.
			xx /= pointCount;
			xy /= pointCount;
			xz /= pointCount;
			yy /= pointCount;
			yz /= pointCount;
			zz /= pointCount;
			
			var wx = yy * zz - yz * yz; //classic[0]
			var wy = xx * zz - xz * xz; //classic[4]
			var wz = xx * yy - xy * xy; //classic[8]

			CcVector3d dirWx = new CcVector3d(
				wx,
				xz * yz - xy * zz,
				xy * yz - xz * yy
			);

			CcVector3d dirWy = new CcVector3d(
				xz * yz - xy * zz,
				wy,
				xy * xz - yz * xx
			);

			CcVector3d dirWz = new CcVector3d(
				xy * yz - xz * yy,
				xy * xz - yz * xx,
				wz
			);

			// Each candidate normal is weighted by its squared cofactor, so better-conditioned
			// candidates dominate the sum.
			double weightX = wx * wx;
			double weightY = wy * wy;
			double weightZ = wz * wz;

			var resultDir = CcVector3d.Zero;

			// Before each candidate is added, it is flipped if it opposes the running sum, so that
			// opposite candidates do not cancel. For the first candidate the dot product with the
			// zero vector is 0, so dirWx is always added unflipped.
			double dot = CcVector3d.DotProduct(resultDir, dirWx);
			if (dot < 0) weightX = -weightX;
			resultDir += dirWx * weightX;

			dot = CcVector3d.DotProduct(resultDir, dirWy);
			if (dot < 0) weightY = -weightY;
			resultDir += dirWy * weightY;

			dot = CcVector3d.DotProduct(resultDir, dirWz);
			if (dot < 0) weightZ = -weightZ;
			resultDir += dirWz * weightZ;

			if (!resultDir.IsValid)
			{
				return false;
			}
			resultDir.Unitize();

			// As in the other fits, the origin here is the centroid, and the X direction comes
			// from the first two points. If those two points coincide, the X direction is tiny
			// and CreateFromZX returns Unset.
			plane = CreateFromZX(centerPoint, resultDir, points.ElementAt(1) - points.ElementAt(0));

			if (!plane.IsValid)
			{
				return false;
			}

			var distanceList = new List<double>(pointCount);
			foreach (var point in points)
			{
				distanceList.Add(Math.Abs(plane.DistanceTo(point)));
			}

			maxDeviation = distanceList.Max();

			return true;
		}

		#endregion

		#region Plane Comparison

		/// <summary>
		/// Compares this plane against another plane.
		/// </summary>
		/// <param name="other"><see cref="CcPlane"/> to compare with.</param>
		/// <returns>
		/// True if Origin, XAxis, YAxis, ZAxis are the same, false otherwise.
		/// </returns>
		public bool Equals(CcPlane other)
		{
			return _origin == other._origin && _xAxis == other._xAxis && _yAxis == other._yAxis && _zAxis == other._zAxis;
		}


		/// <summary>
		/// Compares this plane against another plane within the default tolerance.
		/// </summary>
		/// <param name="other"></param>
		/// <returns>True if both <see cref="Origin"/> points and all axes are approximately equal, false otherwise.</returns>
		public bool EpsilonEquals(CcPlane other)
		{
			return EpsilonEquals(other, CcSettings.ZeroTolerance);
		}


		/// <summary>
		/// Compares this plane against another plane, given a tolerance for the origin.
		/// </summary>
		/// <param name="other"></param>
		/// <param name="tolerance"></param>
		/// <returns>
		/// True if both <see cref="Origin"/> points are approximately equal and if all axes are approximately equal, false otherwise.
		/// </returns>
		public bool EpsilonEquals(CcPlane other, double tolerance)
		{
			// The given tolerance applies to the origin only; the axes are always compared with
			// ZeroTolerance.
			return _origin.EpsilonEquals(other._origin, tolerance) && _xAxis.EpsilonEquals(other._xAxis, CcSettings.ZeroTolerance) && _yAxis.EpsilonEquals(other._yAxis, CcSettings.ZeroTolerance) && _zAxis.EpsilonEquals(other._zAxis, CcSettings.ZeroTolerance);
		}
		#endregion


		/// <summary>
		/// Validates this plane's parameters.
		/// </summary>
		/// <returns>A validation indication. A plane can be any set of three orthonormal vectors.</returns>
		public bool GetIsValid()
		{
			if (!_origin.IsValid)
			{
				return false;
			}

			// The final flag is passed to IsOrthonormal together with the three axes.
			return CcOrthonormalXYZ.IsOrthonormal(_xAxis, _yAxis, _zAxis, true);
		}

		#endregion

		#region overrides
		/// <summary>
		/// Verifies if this <see cref="CcPlane"/> instance equals another object.
		/// </summary>
		/// <param name="obj"><see cref="CcPlane"/> instance to compare with</param>
		/// <returns> <c>true</c> if <paramref name="obj"/> is a <see cref="CcPlane"/> instance with the same
		/// <see cref="Origin"/>, <see cref="XAxis"/>, <see cref="YAxis"/> and <see cref="ZAxis"/>.</returns>
		public override bool Equals(object obj)
		{
			// The object is unboxed and compared with ==, so the result matches Equals(CcPlane).
			return obj is CcPlane && this == (CcPlane) obj;
		}

		public override int GetHashCode()
		{
			// The hash uses the same four fields as Equals, so equal planes always have equal
			// hashes.
			return _origin.GetHashCode() ^ _xAxis.GetHashCode() ^ _yAxis.GetHashCode() ^ _zAxis.GetHashCode();
		}

		public override string ToString()
		{
			return (IsUnset)
				? "CcPlane.Unset"
				: string.Format(System.Globalization.CultureInfo.InvariantCulture, "Origin={0}, XAxis={1}, YAxis={2}, ZAxis={3}", _origin, _xAxis, _yAxis, _zAxis);
		}

		#endregion
		#endregion
	}
}
