#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using CALMENO.GeometryLibrary.Interfaces;
using OpenTK;

#endregion

namespace CALMENO.GeometryLibrary
{

	/// <summary>
	/// 4×4 transform using the row-vector convention: a point is multiplied as [x y z 1] · M.
	/// Translation sits in row 3 (_m30, _m31, _m32) and the projective terms in column 3 (_m03,
	/// _m13, _m23, _m33). Rows 0–2 are the images of the X, Y and Z axes.
	/// </summary>
	public struct CcTMatrix : IEquatable<CcTMatrix>, IEpsilonEquatable<CcTMatrix>, IValidated
	{
		#region Private constants

		/// <summary>
		/// Threshold below which a determinant counts as zero, for both HasInverse and the
		/// inversion routines.
		/// </summary>
		private const double DblEpsilon10 = 2.2204460492503131E-15;
		private const int IdentityHashCode = 0;
		/// <summary>
		/// Sentinel written into every element of Unset. Validity of the elements is judged by
		/// CcMath.IsValidDouble.
		/// </summary>
		private const double UnsetDouble = CcMath.UnsetDouble;
		#endregion

		#region Static fields
		
		private static readonly CcTMatrix _identity;
		#endregion

		#region Private fields
		
		/// <summary>
		/// Shortcut flag for a matrix known to be exactly the identity. While it is set,
		/// multiplication, Transform and Determinant skip the arithmetic, and the diagonal getters
		/// return 1.0 whatever the fields hold.
		/// </summary>
		private bool _isKnownToBeIdentity;
		internal double _m00;
		internal double _m01;
		internal double _m02;
		internal double _m03;
		internal double _m10;
		internal double _m11;
		internal double _m12;
		internal double _m13;
		internal double _m20;
		internal double _m21;
		internal double _m22;
		internal double _m23;
		internal double _m30;
		internal double _m31;
		internal double _m32;
		internal double _m33;

		private bool _isValid;
		#endregion

        #region Conversion
        /// <summary>
        /// Rhino keeps translation in the last column (column-vector convention), so every element
        /// is transposed. For example, our offset _m30 becomes Rhino's M03.
        /// </summary>
        public static implicit operator Rhino.Geometry.Transform(CcTMatrix tMatrix)
		{
			return new Rhino.Geometry.Transform
			{
				M00 = tMatrix.M00,
				M01 = tMatrix.M10,
				M02 = tMatrix.M20,
				M03 = tMatrix.M30,
				M10 = tMatrix.M01,
				M11 = tMatrix.M11,
				M12 = tMatrix.M21,
				M13 = tMatrix.M31,
				M20 = tMatrix.M02,
				M21 = tMatrix.M12,
				M22 = tMatrix.M22,
				M23 = tMatrix.M32,
				M30 = tMatrix.M03,
				M31 = tMatrix.M13,
				M32 = tMatrix.M23,
				M33 = tMatrix.M33
			};

		}

		/// <summary>
		/// Inverse of the conversion above. It transposes Rhino's column-vector layout back into
		/// this row-vector layout, so Rhino's M03 lands in M30.
		/// </summary>
		public static implicit operator CcTMatrix(Rhino.Geometry.Transform rhinoMatrix)
		{
			return new CcTMatrix
			{
				//Column 0
				M00 = rhinoMatrix.M00,
				M10 = rhinoMatrix.M01,
				M20 = rhinoMatrix.M02,
				M30 = rhinoMatrix.M03,
				//Column 1
				M01 = rhinoMatrix.M10,
				M11 = rhinoMatrix.M11,
				M21 = rhinoMatrix.M12,
				M31 = rhinoMatrix.M13,
				//Column 2
				M02 = rhinoMatrix.M20,
				M12 = rhinoMatrix.M21,
				M22 = rhinoMatrix.M22,
				M32 = rhinoMatrix.M23,
				//Column 3
				M03 = rhinoMatrix.M30,
				M13 = rhinoMatrix.M31,
				M23 = rhinoMatrix.M32,
				M33 = rhinoMatrix.M33
			};
		}

		/// <summary>
		/// OpenTK's Matrix4d also multiplies row vectors and puts translation in row 4, so the
		/// elements map one to one without transposing.
		/// </summary>
		public static explicit operator CcTMatrix(Matrix4d opentkMatrix)
		{
			return new CcTMatrix(
				opentkMatrix.M11, opentkMatrix.M12, opentkMatrix.M13, opentkMatrix.M14,
				opentkMatrix.M21, opentkMatrix.M22, opentkMatrix.M23, opentkMatrix.M24,
				opentkMatrix.M31, opentkMatrix.M32, opentkMatrix.M33, opentkMatrix.M34,
				opentkMatrix.M41, opentkMatrix.M42, opentkMatrix.M43, opentkMatrix.M44);
		}

		public static explicit operator Matrix4d(CcTMatrix ccTMatrix)
		{
			return new Matrix4d(
				ccTMatrix.M00, ccTMatrix.M01, ccTMatrix.M02, ccTMatrix.M03,
				ccTMatrix.M10, ccTMatrix.M11, ccTMatrix.M12, ccTMatrix.M13,
				ccTMatrix.M20, ccTMatrix.M21, ccTMatrix.M22, ccTMatrix.M23,
				ccTMatrix.M30, ccTMatrix.M31, ccTMatrix.M32, ccTMatrix.M33);
		}

		/// <summary>
		/// Each element is narrowed to float, so precision beyond single precision is lost.
		/// Round-tripping through Matrix4 does not give back the same doubles.
		/// </summary>
		public static explicit operator Matrix4(CcTMatrix ccTMatrix)
		{
			return new Matrix4(
				(float)ccTMatrix.M00, (float)ccTMatrix.M01, (float)ccTMatrix.M02, (float)ccTMatrix.M03,
				(float)ccTMatrix.M10, (float)ccTMatrix.M11, (float)ccTMatrix.M12, (float)ccTMatrix.M13,
				(float)ccTMatrix.M20, (float)ccTMatrix.M21, (float)ccTMatrix.M22, (float)ccTMatrix.M23,
				(float)ccTMatrix.M30, (float)ccTMatrix.M31, (float)ccTMatrix.M32, (float)ccTMatrix.M33);
		}
		
		#endregion

		#region Statics
		
		/// <summary>
		/// Initializes static members of the <see cref="CcTMatrix"/> structure.
		/// </summary>
		static CcTMatrix()
		{
			// Every translation, scale and rotation factory copies this value, so it must be built
			// before any other static member runs.
			_identity = CreateIdentity();
		}
		
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CcTMatrix"/> structure as a translation matrix.
		/// </summary>
		public CcTMatrix(CcPoint3d offset) : this()
		{
			// Starting from the identity sets the diagonal and column 3, and only the translation
			// row is overwritten after that. The identity flag copied in with it is cleared just
			// below.
			this = _identity;
			_m30 = offset.X;
			_m31 = offset.Y;
			_m32 = offset.Z;
			_isKnownToBeIdentity = false;
			_isValid = false;
			NeedToValidate = true;
		}

		/// <summary>
		/// Initializes a new instance of the CcTMatrix structure as a translation matrix.
		/// </summary>
		public CcTMatrix(CcVector3d offset) : this()
		{
			this = _identity;
			_m30 = offset.X;
			_m31 = offset.Y;
			_m32 = offset.Z;
			_isKnownToBeIdentity = false;
			_isValid = false;
			NeedToValidate = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CcTMatrix"/> structure as a uniform scale matrix.
		/// </summary>
		public CcTMatrix(double scale) : this()
		{
			// Only the three axis diagonals get the scale. _m33 stays 1, so the matrix stays
			// affine and translation is untouched.
			this = _identity;
			_m00 = scale;
			_m11 = scale;
			_m22 = scale;
			_isKnownToBeIdentity = false;
			_isValid = false;
			NeedToValidate = true;
		}

		/// <summary>
		/// The last row holds the translation, which is why its first three parameters are named as
		/// offsets.
		/// </summary>
		public CcTMatrix(
			double m00, double m01, double m02, double m03, 
			double m10, double m11, double m12, double m13, 
			double m20, double m21, double m22, double m23, 
			double offsetX, double offsetY, double offsetZ, double m33)
		{
			_m00 = m00; _m01 = m01; _m02 = m02; _m03 = m03;
			_m10 = m10; _m11 = m11; _m12 = m12; _m13 = m13;
			_m20 = m20; _m21 = m21; _m22 = m22; _m23 = m23;
			_m30 = offsetX; _m31 = offsetY; _m32 = offsetZ; _m33 = m33;
			_isKnownToBeIdentity = false;
			_isValid = false;
			NeedToValidate = true;
		}

		public CcTMatrix(CcTMatrix matrix)
		{
			this._m00 = matrix.M00;	this._m01 = matrix.M01;	this._m02 = matrix.M02;	this._m03 = matrix.M03;
			this._m10 = matrix.M10;	this._m11 = matrix.M11;	this._m12 = matrix.M12;	this._m13 = matrix.M13;
			this._m20 = matrix.M20;	this._m21 = matrix.M21;	this._m22 = matrix.M22;	this._m23 = matrix.M23;
			this._m30 = matrix.M30;	this._m31 = matrix.M31;	this._m32 = matrix.M32;	this._m33 = matrix.M33;
			this._isKnownToBeIdentity = false;
			_isValid = false;
			NeedToValidate = true;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the value of the first row and first column of this instance.
		/// </summary>
		public double M00
		{
			get
			{
				// Returns 1.0 while the identity flag is set, so the diagonal reads as identity
				// even if the field was written without clearing the flag.
				return IsDistinguishedIdentity ? 1.0 : this._m00;
			}
			set
			{
				// Writing to an element of a flagged identity first reloads the real identity
				// values and drops the flag. Without this, the diagonal getters would keep
				// reporting 1.0 after the change.
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m00 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the first row and second column of this instance.
		/// </summary>
		public double M01
		{
			get
			{
				return _m01;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m01 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the first row and third column of this instance.
		/// </summary>
		public double M02
		{
			get { return _m02; }
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m02 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the first row and fourth column of this instance.
		/// </summary>
		public double M03
		{
			get { return _m03; }
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m03 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the second row and first column of this instance.
		/// </summary>
		public double M10
		{
			get
			{
				return _m10;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m10 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the second row and second column of this instance.
		/// </summary>
		public double M11
		{
			get
			{
				return IsDistinguishedIdentity ? 1.0 : this._m11;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m11 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the second row and third column of this instance.
		/// </summary>
		public double M12
		{
			get
			{
				return _m12;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m12 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the second row and fourth column of this instance.
		/// </summary>
		public double M13
		{
			get
			{
				return _m13;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m13 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the third row and first column of this instance.
		/// </summary>
		public double M20
		{
			get
			{
				return _m20;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m20 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the third row and second column of this instance.
		/// </summary>
		public double M21
		{
			get
			{
				return _m21;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m21 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the third row and third column of this instance.
		/// </summary>
		public double M22
		{
			get
			{
				return IsDistinguishedIdentity ? 1.0 : this._m22;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m22 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the third row and fourth column of this instance.
		/// </summary>
		public double M23
		{
			get { return _m23; }
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m23 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the fourth row and first column of this instance.
		/// </summary>
		public double M30
		{
			get { return _m30; }
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m30 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the fourth row and second column of this instance.
		/// </summary>
		public double M31
		{
			get { return _m31; }
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m31 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the fourth row and third column of this instance.
		/// </summary>
		public double M32
		{
			get
			{
				return _m32;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m32 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets or sets the value of the fourth row and fourth column of this instance.
		/// </summary>
		public double M33
		{
			get
			{
				return IsDistinguishedIdentity ? 1.0 : this._m33;
			}
			set
			{
				if (IsDistinguishedIdentity)
				{
					this = _identity;
					IsDistinguishedIdentity = false;
				}
				this._m33 = value;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Gets a double array of 16 values containing the values of this matrix ordered per rows.
		/// </summary>
		public double[] ValuesInRowOrder =>
			new[] { _m00, _m01, _m02, _m03, _m10, _m11, _m12, _m13, _m20, _m21, _m22, _m23, _m30, _m31, _m32, _m33 };

		/// <summary>
		/// Gets a double array of 16 values containing the values of this matrix ordered per columns.
		/// </summary>
		public double[] ValuesInColumnOrder =>
			new[] { _m00, _m10, _m20, _m30, _m01, _m11, _m21, _m31, _m02, _m12, _m22, _m32, _m03, _m13, _m23, _m33 };

		/// <summary>
		/// Gets or sets value of the matrix based on row and column indices.
		/// </summary>
		public double this[int row, int column]
		{
			get
			{
				if (row < 0)
					throw new IndexOutOfRangeException("Negative row indices are not allowed when accessing a Transform matrix");

				if (row > 3)
					throw new IndexOutOfRangeException("Row indices higher than 3 are not allowed when accessing a Transform matrix");

				if (column < 0)
					throw new IndexOutOfRangeException("Negative column indices are not allowed when accessing a Transform matrix");

				if (column > 3)
					throw new IndexOutOfRangeException("Column indices higher than 3 are not allowed when accessing a Transform matrix");

				if (row == 0)
				{
					switch (column)
					{
						case 0: return this._m00;
						case 1: return this._m01;
						case 2: return this._m02;
						case 3: return this._m03;
					}
				}
				else if (row == 1)
				{
					switch (column)
					{
						case 0: return this._m10;
						case 1: return this._m11;
						case 2: return this._m12;
						case 3: return this._m13;
					}
				}
				else if (row == 2)
				{
					switch (column)
					{
						case 0: return this._m20;
						case 1: return this._m21;
						case 2: return this._m22;
						case 3: return this._m23;
					}
				}
				else if (row == 3)
				{
					switch (column)
					{
						case 0: return this._m30;
						case 1: return this._m31;
						case 2: return this._m32;
						case 3: return this._m33;
					}
				}

				throw new IndexOutOfRangeException("One of the cross beams has gone out askew on the treadle.");
			}
			set
			{
				if (row < 0)
					throw new IndexOutOfRangeException("Negative row indices are not allowed when accessing a Transform matrix");

				if (row > 3)
					throw new IndexOutOfRangeException("Row indices higher than 3 are not allowed when accessing a Transform matrix");

				if (column < 0)
					throw new IndexOutOfRangeException("Negative column indices are not allowed when accessing a Transform matrix");

				if (column > 3)
					throw new IndexOutOfRangeException("Column indices higher than 3 are not allowed when accessing a Transform matrix");

				if (row == 0)
				{
					switch (column)
					{
						case 0:
							this._m00 = value;
							break;
						case 1:
							this._m01 = value;
							break;
						case 2:
							this._m02 = value;
							break;
						case 3:
							this._m03 = value;
							break;
					}
				}
				else if (row == 1)
				{
					switch (column)
					{
						case 0:
							this._m10 = value;
							break;
						case 1:
							this._m11 = value;
							break;
						case 2:
							this._m12 = value;
							break;
						case 3:
							this._m13 = value;
							break;
					}
				}
				else if (row == 2)
				{
					switch (column)
					{
						case 0:
							this._m20 = value;
							break;
						case 1:
							this._m21 = value;
							break;
						case 2:
							this._m22 = value;
							break;
						case 3:
							this._m23 = value;
							break;
					}
				}
				else if (row == 3)
				{
					switch (column)
					{
						case 0:
							this._m30 = value;
							break;
						case 1:
							this._m31 = value;
							break;
						case 2:
							this._m32 = value;
							break;
						case 3:
							this._m33 = value;
							break;
					}
				}
				_isKnownToBeIdentity = false;
				NeedToValidate = true;
			}
		}

		/// <summary>
		/// Returns True if the transform does not alter the w-coordinate of a homogenized point.
		/// </summary>
		public bool IsAffine => IsDistinguishedIdentity || _m03 == 0.0 && _m13 == 0.0 && _m23 == 0.0 && _m33 == 1.0;

		/// <summary>
		/// Gets a value indicating whether this instance is a pure translation.
		/// </summary>
		public bool IsPureTranslation
		{
			get
			{
				if (_m00 != 1.0 || _m01 != 0.0 || _m02 != 0.0)
					return false;

				if (_m10 != 0.0 || _m11 != 1.0 || _m12 != 0.0)
					return false;

				if (_m20 != 0.0 || _m21 != 0.0 || _m22 != 1.0)
					return false;

				// A matrix whose 3×3 part is the identity but whose translation is zero does not
				// count as a pure translation.
				return !(_m30 == 0.0 && _m31 == 0.0 && _m32 == 0.0);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is pure scale.
		/// </summary>
		public bool IsPureScale
		{
			get
			{
				// Checks only that the axis diagonals are non-zero, the off-diagonal 3×3 terms are
				// zero and the translation is zero. Column 3 is not examined.
				if (_m00 == 0.0 || _m11 == 0.0 || _m22 == 0.0)
					return false;

				if (_m01 != 0.0 || _m02 != 0.0 || _m10 != 0.0 || _m12 != 0.0 || _m20 != 0.0 || _m21 != 0.0)
					return false;

				return !(_m30 != 0.0 || _m31 != 0.0 || _m32 != 0.0);
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance has no translation component.
		/// </summary>
		public bool IsRotation
		{
			get
			{
				// Despite the name, this checks only that the translation row is zero. The 3×3
				// part is not tested for orthonormality.
				if (_m30 != 0.0 || _m31 != 0.0 || _m32 != 0.0)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Returns True if all elements of the transformation matrix are valid doubles.
		/// </summary>
		public bool IsValid
		{
			get
			{
				// The validity result is cached. Every mutator must set NeedToValidate, or IsValid
				// returns the stale result.
				if (NeedToValidate)
				{
					_isValid = GetIsValid();
					NeedToValidate = false;
				}
				return _isValid;
			}
		}

		public bool NeedToValidate { get; private set; }

		public CcVector3d TranslationVector => new CcVector3d(_m30, _m31, _m32);

		/// <summary>
		/// Returns a point equal to Transform[3,0], Transform[3,1], Transform[3,2].
		/// This is usually the position of the base plane.
		/// </summary>
		public CcPoint3d Offset => new CcPoint3d(_m30, _m31, _m32);


		/// <summary>
		/// Returns an vector equal to Transform[0,0], Transform[0,1], Transform[0,2].
		/// If this is a change of basis transform, this is typically the X axis of the base plane.
		/// </summary>
		public CcVector3d DirectionX => new CcVector3d(_m00, _m01, _m02);

		/// <summary>
		/// Returns an vector equal to Transform[1,0], Transform[1,1], Transform[1,2].
		/// If this is a change of basis transform, this is typically the Y axis of the base plane.
		/// </summary>
		public CcVector3d DirectionY => new CcVector3d(_m10, _m11, _m12);

		/// <summary>
		/// Returns an vector equal to Transform[2,0], Transform[2,1], Transform[2,2].
		/// If this is a change of basis transform, this is typically the Z axis of the base plane.
		/// </summary>
		public CcVector3d DirectionZ => new CcVector3d(_m20, _m21, _m22);
		#endregion

		#region Private methods  for the matrix determinant and inverse

		/// <summary>
		/// Calculates determinant of an affine transformation.
		/// </summary>
		internal double GetNormalizedAffineDeterminant()
		{
			// Expands the 3×3 determinant along row 2 using 2×2 minors of rows 0 and 1. It ignores
			// column 3 and row 3, so it equals the full determinant only for affine matrices.
			double a = _m01 * _m12 - _m11 * _m02;
			double b = _m21 * _m02 - _m01 * _m22;
			double c = _m11 * _m22 - _m21 * _m12;
			return _m20 * a + _m10 * b + _m00 * c;
		}

		/// <summary>
		/// Fast inversion of a normalized affine transformation.
		/// </summary>
		internal bool NormalizedAffineInvert()
		{
			// a01, a02 and a12 are 2×2 minors reused both for the determinant and for the
			// inverse's 3×3 block.
			double a01 = _m01 * _m12 - _m11 * _m02;
			double a02 = _m21 * _m02 - _m01 * _m22;
			double a12 = _m11 * _m22 - _m21 * _m12;

			double a20 = _m20 * a01 + _m10 * a02 + _m00 * a12;
			// Near-singular input returns false and leaves the matrix unchanged, because no field
			// is written before this test.
			if (Math.Abs(a20) < DblEpsilon10)
				return false;

			double b10 = _m10 * _m02 - _m00 * _m12;
			double b11 = _m00 * _m22 - _m20 * _m02;
			double b12 = _m20 * _m12 - _m10 * _m22;

			double b00 = _m00 * _m11 - _m10 * _m01;
			double b01 = _m00 * _m21 - _m20 * _m01;

			// The b3x and c-terms combine the translation row with the 3×3 minors, giving the
			// inverted translation row without a full 4×4 expansion. Column 3 is left as (0, 0, 0,
			// 1).
			double b30 = _m00 * _m31 - _m30 * _m01;
			double b31 = _m10 * _m21 - _m20 * _m11;
			double b32 = _m10 * _m31 - _m30 * _m11;
			double b33 = _m20 * _m31 - _m30 * _m21;
			double c03 = _m12 * b30 - _m32 * b00 - _m02 * b32;
			double c13 = _m02 * b33 - _m22 * b30 + _m32 * b01;
			double c23 = _m22 * b32 - _m32 * b31 - _m12 * b33;

			double c00 = b00;
			double c01 = -b01;
			double c02 = b31;

			double InvDeterminant = 1.0 / a20;

			_m00 = a12 * InvDeterminant;
			_m01 = a02 * InvDeterminant;
			_m02 = a01 * InvDeterminant;

			_m10 = b12 * InvDeterminant;
			_m11 = b11 * InvDeterminant;
			_m12 = b10 * InvDeterminant;

			_m20 = c02 * InvDeterminant;
			_m21 = c01 * InvDeterminant;
			_m22 = c00 * InvDeterminant;

			_m30 = c23 * InvDeterminant;
			_m31 = c13 * InvDeterminant;
			_m32 = c03 * InvDeterminant;

			return true;
		}
		#endregion

		#region Static members for creating special matrices

		/// <summary>
		/// Prepends a transformation matrix using matrix multiplication.
		/// </summary>
		public void Prepend(CcTMatrix matrix)
		{
			// In the row-vector convention, matrix * this applies the argument first and then this
			// transform.
			this = matrix * this;
			NeedToValidate = true;
		}

		/// <summary>
		/// Appends a transformation matrix using matrix multiplication.
		/// </summary>
		public void Append(CcTMatrix matrix)
		{
			// this * matrix applies this transform first and then the argument.
			this = this * matrix;
			NeedToValidate = true;
		}

		/// <summary>
		/// Gets an unset transformation matrix.
		/// </summary>
		public static CcTMatrix Unset =>
			new CcTMatrix
			{
				_m00 = UnsetDouble,
				_m01 = UnsetDouble,
				_m02 = UnsetDouble,
				_m03 = UnsetDouble,
				_m10 = UnsetDouble,
				_m11 = UnsetDouble,
				_m12 = UnsetDouble,
				_m13 = UnsetDouble,
				_m20 = UnsetDouble,
				_m21 = UnsetDouble,
				_m22 = UnsetDouble,
				_m23 = UnsetDouble,
				_m30 = UnsetDouble,
				_m31 = UnsetDouble,
				_m32 = UnsetDouble,
				_m33 = UnsetDouble,
				NeedToValidate = true
			};

		/// <summary>
		/// Gets the identity matrix.
		/// </summary>
		public static CcTMatrix Identity => _identity;

		/// <summary>
		/// Sets the matrix to CcTMatrix.Identity.
		/// </summary>
		public void SetIdentity()
		{
			this = _identity;
			IsDistinguishedIdentity = true;
		}

		/// <summary>
		/// Returns True if the matrix is indistinguishable from Identity.
		/// </summary>
		public bool IsIdentity
		{
			get
			{
				if (IsDistinguishedIdentity)
					return true;

				// Exact comparison with no tolerance. On success the flag is set, so later calls
				// on this same instance take the fast path.
				if (_m00 == 1.0 && _m01 == 0.0 && _m02 == 0.0 && _m03 == 0.0 &&
					_m10 == 0.0 && _m11 == 1.0 && _m12 == 0.0 && _m13 == 0.0 &&
					_m20 == 0.0 && _m21 == 0.0 && _m22 == 1.0 && _m23 == 0.0 &&
					_m30 == 0.0 && _m31 == 0.0 && _m32 == 0.0 && _m33 == 1.0)
				{
					IsDistinguishedIdentity = true;
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets the identity matrix.
		/// </summary>
		public static CcTMatrix CreateIdentity()
		{
			// Built through the 16-value constructor, then flagged as the distinguished identity.
			return new CcTMatrix(1.0, 0.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 0.0, 1.0, 0.0, 0.0, 0.0, 0.0, 1.0)
			{
				IsDistinguishedIdentity = true
			};
		}

		private bool IsDistinguishedIdentity
		{
			get
			{
				return _isKnownToBeIdentity;
			}
			set
			{
				_isKnownToBeIdentity = value;
			}
		}
		#endregion

		#region Methods

		#region Matrix determinant and inverse
		
		/// <summary>
		/// Gets the determinant of the matrix.
		/// </summary>
		public double Determinant
		{
			get
			{
				if (IsDistinguishedIdentity)
					return 1.0;

				// Affine matrices take the cheaper 3×3 expansion. Column 3 being (0, 0, 0, 1)
				// makes it equal to the full determinant.
				if (IsAffine)
					return GetNormalizedAffineDeterminant();

				// a through f are 2×2 minors of columns 2 and 3. g through j are the cofactors
				// along column 0, so the sum below is the full Laplace expansion.
				double a = _m02 * _m13 - _m12 * _m03;
				double b = _m02 * _m23 - _m22 * _m03;
				double c = _m02 * _m33 - _m32 * _m03;
				double d = _m12 * _m23 - _m22 * _m13;
				double e = _m12 * _m33 - _m32 * _m13;
				double f = _m22 * _m33 - _m32 * _m23;
				double g = _m11 * b - _m21 * a - _m01 * d;
				double h = _m01 * e - _m11 * c + _m31 * a;
				double i = _m21 * c - _m31 * b - _m01 * f;
				double j = _m11 * f - _m21 * e + _m31 * d;

				return _m30 * g + _m20 * h + _m10 * i + _m00 * j;
			}
		}

		/// <summary>
		/// Gets whether or not the matrix is invertible.
		/// </summary>
		public bool HasInverse => Math.Abs(Determinant) > DblEpsilon10;


		/// <summary>
		/// Inverts the matrix.
		/// </summary>
		public void Invert()
		{
			if (!InvertCore())
				throw new InvalidOperationException("TMatrix is not invertible.");
		}

		/// <summary>
		/// Inverts the matrix.
		/// </summary>
		internal bool InvertCore()
		{
			// Invalid elements (for example an Unset matrix) report failure before any arithmetic
			// is done.
			if (!IsValid)
				return false;

			// The identity is its own inverse, so nothing is written.
			if (IsDistinguishedIdentity)
				return true;

			if (IsAffine)
				return NormalizedAffineInvert();

			double a = _m02 * _m13 - _m12 * _m03;
			double b = _m02 * _m23 - _m22 * _m03;
			double c = _m02 * _m33 - _m32 * _m03;
			double d = _m12 * _m23 - _m22 * _m13;
			double e = _m12 * _m33 - _m32 * _m13;
			double f = _m22 * _m33 - _m32 * _m23;
			double g = _m11 * b - _m21 * a - _m01 * d;
			double h = _m01 * e - _m11 * c + _m31 * a;
			double i = _m21 * c - _m31 * b - _m01 * f;
			double j = _m11 * f - _m21 * e + _m31 * d;
			double determinant = _m30 * g + _m20 * h + _m10 * i + _m00 * j;
			// A singular matrix returns false with every field still unchanged.
			if (Math.Abs(determinant) < DblEpsilon10)
				return false;
			double k = _m00 * d - _m10 * b + _m20 * a;
			double l = _m10 * c - _m30 * a - _m00 * e;
			double m = _m00 * f - _m20 * c + _m30 * b;
			double n = _m20 * e - _m30 * d - _m10 * f;
			// After this point a–f are reused as 2×2 minors of columns 0 and 1. The earlier values
			// are needed only by k–n, which are already computed.
			a = _m00 * _m11 - _m10 * _m01;
			b = _m00 * _m21 - _m20 * _m01;
			c = _m00 * _m31 - _m30 * _m01;
			d = _m10 * _m21 - _m20 * _m11;
			e = _m10 * _m31 - _m30 * _m11;
			f = _m20 * _m31 - _m30 * _m21;
			double o = _m02 * d - _m12 * b + _m22 * a;
			double p = _m12 * c - _m32 * a - _m02 * e;
			double q = _m02 * f - _m22 * c + _m32 * b;
			double r = _m22 * e - _m32 * d - _m12 * f;
			double s = _m13 * b - _m23 * a - _m03 * d;
			double t = _m03 * e - _m13 * c + _m33 * a;
			double u = _m23 * c - _m33 * b - _m03 * f;
			double v = _m13 * f - _m23 * e + _m33 * d;
			double det = 1.0 / determinant;
			// Each element of the inverse is its cofactor from the transposed position, divided by
			// the determinant (adjugate over determinant).
			_m00 = j * det; _m01 = i * det; _m02 = h * det; _m03 = g * det;
			_m10 = n * det; _m11 = m * det; _m12 = l * det; _m13 = k * det;
			_m20 = v * det; _m21 = u * det; _m22 = t * det; _m23 = s * det;
			_m30 = r * det; _m31 = q * det; _m32 = p * det; _m33 = o * det;
			_isKnownToBeIdentity = false;
			NeedToValidate = true;
			// Inversion counts as successful only if every resulting element is a valid double.
			if (IsValid)
				return true;
			return false;
		}

		/// <summary>
		/// Returns the transpose of a matrix.
		/// </summary>
		public CcTMatrix Transpose()
		{
			// The default struct is all zeros with no identity flag, and every element is
			// overwritten. Reading this[col, row] uses the raw fields, so a flagged identity
			// transposes to its stored values.
			CcTMatrix result = new CcTMatrix();
			for (int row = 0; row < 4; row++)
			{
				for (int col = 0; col < 4; col++)
				{
					result[row, col] = this[col, row];
				}
			}
			result.NeedToValidate = true;
			return result;
		}
		#endregion


		#region Scale methods
		/// <summary>
		/// Returns a scale transform.
		/// </summary>
		public static CcTMatrix CreateScale(double scaleFactor)
		{
			CcTMatrix matrix = CcTMatrix._identity;
			matrix.SetScale(scaleFactor, scaleFactor, scaleFactor);
			return matrix;
		}


		/// <summary>
		/// Returns a scale transform.
		/// </summary>
		public static CcTMatrix CreateScale(CcVector3d scaleVec)
		{
			CcTMatrix matrix = Identity;
			matrix.SetScale(scaleVec.X, scaleVec.Y, scaleVec.Z);
			return matrix;
		}


		/// <summary>
		/// Returns a scale transform.
		/// </summary>
		/// <param name="anchor">Anchor of scale transformation.</param>
		/// <param name="scale">Scaling factor.</param>
		public static CcTMatrix CreateScale(CcPoint3d anchor, double scale)
		{
			CcTMatrix scaleMatrix = CreateScale(scale);
			// The translation is anchor − scale·anchor, which keeps the anchor fixed. For example,
			// anchor x = 2 and scale 3 gives an offset of 2 − 6 = −4, and x = 2 maps to 3·2 − 4 =
			// 2.
			anchor._x -= scale * anchor._x;
			anchor._y -= scale * anchor._y;
			anchor._z -= scale * anchor._z;
			scaleMatrix.SetTranslation(anchor);
			return scaleMatrix;
		}


		/// <summary>
		/// Constructs a scaling matrix along the X, Y and Z axes.
		/// </summary>
		/// <param name="scaleX"># units to scale along the X axis</param>
		/// <param name="scaleY"># units to scale along the Y axis</param>
		/// <param name="scaleZ"># units to scale along the Z axis</param>
		public static CcTMatrix CreateScale(double scaleX, double scaleY, double scaleZ)
		{
			CcTMatrix matrix = Identity;
			matrix.SetScale(scaleX, scaleY, scaleZ);
			return matrix;
		}


		/// <summary>
		/// Constructs a scaling matrix by equal scales along the 3 coordinate axis.
		/// </summary>
		public void SetScale(double scale)
		{
			SetScale(scale, scale, scale);
		}


		/// <summary>
		/// Constructs a scaling matrix by scales along the 3 coordinate axis.
		/// </summary>
		public void SetScale(CcVector3d scaleVec)
		{
			SetScale(scaleVec.X, scaleVec.Y, scaleVec.Z);
		}


		/// <summary>
		/// Constructs a scaling matrix by scales along the 3 coordinate axis.
		/// </summary>
		public void SetScale(double scaleX, double scaleY, double scaleZ)
		{
			// Only the diagonal and _m33 are written. Off-diagonal terms and translation keep
			// whatever the matrix already held.
			_m00 = scaleX;
			_m11 = scaleY;
			_m22 = scaleZ;
			_m33 = 1.0;
			_isKnownToBeIdentity = false;
			NeedToValidate = true;
		}


		/// <summary>
		/// Prepend another transform to perform a scale operation first.
		/// </summary>
		public void ScalePrepend(double scale)
		{
			if (IsDistinguishedIdentity)
			{
				SetScale(scale, scale, scale);
				return;
			}
			ScalePrepend(scale, scale, scale);
		}


		/// <summary>
		/// Prepend another transform to perform a scale operation first.
		/// </summary>
		public void ScalePrepend(CcVector3d scaleVec)
		{
			if (IsDistinguishedIdentity)
			{
				SetScale(scaleVec.X, scaleVec.Y, scaleVec.Z);
				return;
			}
			ScalePrepend(scaleVec.X, scaleVec.Y, scaleVec.Z);
		}


		/// <summary>
		/// Prepend another transform to perform a scale operation first.
		/// </summary>
		public void ScalePrepend(double scaleX, double scaleY, double scaleZ)
		{
			if (IsDistinguishedIdentity)
			{
				SetScale(scaleX, scaleY, scaleZ);
				return;
			}
			// Prepending a scale multiplies rows 0–2 by their own axis factor. The translation row
			// is untouched because the scale acts before it.
			_m00 *= scaleX; _m01 *= scaleX; _m02 *= scaleX; _m03 *= scaleX;
			_m10 *= scaleY; _m11 *= scaleY; _m12 *= scaleY; _m13 *= scaleY;
			_m20 *= scaleZ; _m21 *= scaleZ; _m22 *= scaleZ; _m23 *= scaleZ;
			_isKnownToBeIdentity = false;
		}


		/// <summary>
		/// Append this transform using a scale operation.
		/// </summary>
		public void ScaleAppend(double scale)
		{
			if (IsDistinguishedIdentity)
			{
				SetScale(scale, scale, scale);
				return;
			}
			ScaleAppend(scale, scale, scale);
		}


		/// <summary>
		/// Append this transform using a scale operation.
		/// </summary>
		public void ScaleAppend(CcVector3d scaleVec)
		{
			if (IsDistinguishedIdentity)
			{
				SetScale(scaleVec.X, scaleVec.Y, scaleVec.Z);
				return;
			}
			ScaleAppend(scaleVec.X, scaleVec.Y, scaleVec.Z);
		}


		/// <summary>
		/// Append this transform using a scale operation.
		/// </summary>
		public void ScaleAppend(double scaleX, double scaleY, double scaleZ)
		{
			if (!IsValid)
				return;

			if (IsDistinguishedIdentity)
			{
				SetScale(scaleX, scaleY, scaleZ);
				return;
			}
			// Appending a scale multiplies columns 0–2, including the translation row, so an
			// existing offset is scaled too. Column 3 is untouched.
			_m00 *= scaleX; _m01 *= scaleY; _m02 *= scaleZ;
			_m10 *= scaleX; _m11 *= scaleY; _m12 *= scaleZ;
			_m20 *= scaleX; _m21 *= scaleY; _m22 *= scaleZ;
			_m30 *= scaleX; _m31 *= scaleY; _m32 *= scaleZ;
			_isKnownToBeIdentity = false;
			NeedToValidate = true;
		}
		#endregion

		#region Translations methods

		/// <summary>
		/// Constructs a translation (offset) matrix.
		/// </summary>
		public static CcTMatrix CreateTranslation(CcPoint3d offset)
		{
			return CreateTranslation(offset.X, offset.Y, offset.Z);
		}


		/// <summary>
		/// Constructs a translation (offset) matrix.
		/// </summary>
		public static CcTMatrix CreateTranslation(CcVector3d offset)
		{
			return CreateTranslation(offset.X, offset.Y, offset.Z);
		}


		/// <summary>
		/// Constructs a translation (offset) matrix.
		/// </summary>
		public static CcTMatrix CreateTranslation(double offsetX, double offsetY, double offsetZ)
		{
			CcTMatrix matrix = CcTMatrix._identity;	
			matrix.SetTranslation(offsetX, offsetY, offsetZ);
			return matrix;
		}


		/// <summary>
		/// Set the translation component of a matrix.
		/// </summary>
		public void SetTranslation(CcPoint3d offset)
		{
			SetTranslation(offset.X, offset.Y, offset.Z);
		}


		/// <summary>
		/// Set the translation component of a matrix.
		/// </summary>
		public void SetTranslation(CcVector3d offset)
		{
			SetTranslation(offset.X, offset.Y, offset.Z);
		}


		/// <summary>
		/// Set the translation component of a matrix.
		/// </summary>
		public void SetTranslation(double offsetX, double offsetY, double offsetZ)
		{
			if (!IsValid)
				return;

			// Overwrites the offset rather than adding to it. Returns early without change if the
			// matrix is invalid.
			_m30 = offsetX;
			_m31 = offsetY;
			_m32 = offsetZ;
			_isKnownToBeIdentity = false;
			NeedToValidate = true;
		}


		/// <summary>
		/// Append this transform using a translation operation.
		/// </summary>
		public void TranslateAppend(CcPoint3d offset)
		{
			TranslateAppend(offset.X, offset.Y, offset.Z);
		}


		/// <summary>
		/// Append this transform using a translation operation.
		/// </summary>
		public void TranslateAppend(CcVector3d offset)
		{
			TranslateAppend(offset.X, offset.Y, offset.Z);
		}


		/// <summary>
		/// Append this transform using a translation operation.
		/// </summary>
		public void TranslateAppend(double offsetX, double offsetY, double offsetZ)
		{
			if (!IsValid)
				return;

			if (IsDistinguishedIdentity)
			{
				SetTranslation(offsetX, offsetY, offsetZ);
				return;
			}

			// Right-multiplying by a translation adds column 3 times the offset into each row. For
			// affine matrices _m03, _m13 and _m23 are 0 and _m33 is 1, so only row 3 moves, by
			// exactly the offset.
			_m00 += _m03 * offsetX; _m01 += _m03 * offsetY; _m02 += _m03 * offsetZ;
			_m10 += _m13 * offsetX; _m11 += _m13 * offsetY; _m12 += _m13 * offsetZ;
			_m20 += _m23 * offsetX; _m21 += _m23 * offsetY; _m22 += _m23 * offsetZ;
			_m30 += _m33 * offsetX; _m31 += _m33 * offsetY; _m32 += _m33 * offsetZ;
			_isKnownToBeIdentity = false;
			NeedToValidate = true;
		}


		/// <summary>
		/// Prepend another transform to this transform using a translation operation.
		/// </summary>
		public void TranslatePrepend(CcPoint3d offset)
		{
			TranslatePrepend(offset.X, offset.Y, offset.Z);
		}


		/// <summary>
		/// Prepend another transform to this transform using a translation operation.
		/// </summary>
		public void TranslatePrepend(CcVector3d offset)
		{
			TranslatePrepend(offset.X, offset.Y, offset.Z);
		}


		/// <summary>
		/// Prepend another transform to this transform using a translation operation.
		/// </summary>
		public void TranslatePrepend(double offsetX, double offsetY, double offsetZ)
		{
			if (!IsValid)
				return;

			if (IsDistinguishedIdentity)
			{
				SetTranslation(offsetX, offsetY, offsetZ);
				return;
			}
			// Left-multiplying by a translation adds offset · rows 0–2 to row 3. The offset is
			// carried through the existing 3×3 part, so it is expressed in the input space.
			_m30 += _m00 * offsetX + _m10 * offsetY + _m20 * offsetZ;
			_m31 += _m01 * offsetX + _m11 * offsetY + _m21 * offsetZ;
			_m32 += _m02 * offsetX + _m12 * offsetY + _m22 * offsetZ;
			_m33 += _m03 * offsetX + _m13 * offsetY + _m23 * offsetZ;
			_isKnownToBeIdentity = false;
			NeedToValidate = true;
		}
		#endregion

		#region Rotation methods

		/// <summary>
		/// Rotates around the X axis by radAngle
		/// </summary>
		/// <param name="radAngle">Rotation angle in radians.</param>
		public void RotateAroundXAxis(double radAngle)
		{
			double sinAngle = Math.Sin(radAngle);
			double cosAngle = Math.Cos(radAngle);
			// Old rows 1 and 2 are copied first because both new rows are built from both old
			// ones.
			double n10 = _m10; double n11 = _m11; double n12 = _m12; double n13 = _m13;
			double n20 = _m20; double n21 = _m21; double n22 = _m22; double n23 = _m23;
			if (IsIdentity)
			{
				// Identity shortcut. A point (0, 1, 0) maps to (0, cos, sin), so at 90° it lands
				// on (0, 0, 1).
				_m11 = cosAngle; _m12 = sinAngle;
				_m21 = -sinAngle; _m22 = cosAngle;
			}
			else
			{
				// Prepends the X rotation: new rows 1 and 2 are cos/sin mixes of the old rows 1
				// and 2. Row 0 and the translation row are unchanged.
				_m10 = n10 * cosAngle + n20 * sinAngle;
				_m11 = n11 * cosAngle + n21 * sinAngle;
				_m12 = n12 * cosAngle + n22 * sinAngle;
				_m13 = n13 * cosAngle + n23 * sinAngle;
				_m20 = n10 * -sinAngle + n20 * cosAngle;
				_m21 = n11 * -sinAngle + n21 * cosAngle;
				_m22 = n12 * -sinAngle + n22 * cosAngle;
				_m23 = n13 * -sinAngle + n23 * cosAngle;
			}
			_isKnownToBeIdentity = false;
			NeedToValidate = true;
		}

		/// <summary>
		/// Rotates around the Y axis by radAngle
		/// </summary>
		/// <param name="radAngle">Rotation angle in radians.</param>
		public void RotateAroundYAxis(double radAngle)
		{
			double sinAngle = Math.Sin(radAngle);
			double cosAngle = Math.Cos(radAngle);
			double n00 = _m00; double n01 = _m01; double n02 = _m02; double n03 = _m03;
			double n20 = _m20; double n21 = _m21; double n22 = _m22; double n23 = _m23;
			if (IsIdentity)
			{
				// At 90°, (1, 0, 0) maps to (0, 0, −1). The sin sign is placed opposite to the X
				// and Z cases, which keeps the rotation counter-clockwise about +Y.
				_m00 = cosAngle; _m02 = -sinAngle;
				_m20 = sinAngle; _m22 = cosAngle;
			}
			else
			{
				_m00 = n00 * cosAngle + n20 * -sinAngle;
				_m01 = n01 * cosAngle + n21 * -sinAngle;
				_m02 = n02 * cosAngle + n22 * -sinAngle;
				_m03 = n03 * cosAngle + n23 * -sinAngle;
				_m20 = n00 * sinAngle + n20 * cosAngle;
				_m21 = n01 * sinAngle + n21 * cosAngle;
				_m22 = n02 * sinAngle + n22 * cosAngle;
				_m23 = n03 * sinAngle + n23 * cosAngle;
			}
			_isKnownToBeIdentity = false;
			NeedToValidate = true;
		}
		/// <summary>
		/// Rotates around the Z axis by radAngle
		/// </summary>
		/// <param name="radAngle">Rotation angle in radians.</param>
		public void RotateAroundZAxis(double radAngle)
		{
			double sinAngle = Math.Sin(radAngle);
			double cosAngle = Math.Cos(radAngle);
			double n00 = _m00; double n01 = _m01; double n02 = _m02; double n03 = _m03;
			double n10 = _m10; double n11 = _m11; double n12 = _m12; double n13 = _m13;
			if (IsIdentity)
			{
				// At 90°, (1, 0, 0) maps to (0, 1, 0), a counter-clockwise rotation about +Z.
				_m00 = cosAngle; _m01 = sinAngle;
				_m10 = -sinAngle; _m11 = cosAngle;
			}
			else
			{
				_m00 = n00 * cosAngle + n10 * sinAngle;
				_m01 = n01 * cosAngle + n11 * sinAngle;
				_m02 = n02 * cosAngle + n12 * sinAngle;
				_m03 = n03 * cosAngle + n13 * sinAngle;
				_m10 = n00 * -(sinAngle) + n10 * cosAngle;
				_m11 = n01 * -(sinAngle) + n11 * cosAngle;
				_m12 = n02 * -(sinAngle) + n12 * cosAngle;
				_m13 = n03 * -(sinAngle) + n13 * cosAngle;
			}
			_isKnownToBeIdentity = false;
			NeedToValidate = true;
		}

		/// <summary>
		/// Returns a transform around a given axis.
		/// </summary>
		/// <param name="rotationAxis">Axis of rotation.</param>
		/// <param name="radAngle">Rotation angle in radians.</param>
		public static CcTMatrix CreateRotation(CcVector3d rotationAxis, double radAngle)
		{
			if (!CcMath.IsValidDouble(radAngle) || !rotationAxis.IsValid)
				return Unset;

			double angleCos = Math.Cos(radAngle);
			double angleSin = Math.Sin(radAngle);
			return CreateRotation(angleSin, angleCos, rotationAxis);
		}


		/// <summary>
		/// Returns a transform that rotates radians around the provided center
		/// </summary>
		/// <param name="radAngle">Rotation angle in radians.</param>
		/// <param name="rotationCenter">Center of rotation.</param>
		public static CcTMatrix CreateRotation(double radAngle, CcPoint3d rotationCenter)
		{
			if (!CcMath.IsValidDouble(radAngle) || !rotationCenter.IsValid)
				return Unset;

			// Rotates about the world Z axis only. The centre is then fixed by setting the
			// translation to centre − R·centre.
			CcTMatrix xf = Identity;
			xf.RotateAroundZAxis(radAngle);
			CcPoint3d tempP = xf * rotationCenter;

			xf.SetTranslation(rotationCenter - tempP);
			xf.IsDistinguishedIdentity = false;

			return xf;
		}

		/// <summary>
		/// Returns a transform around a given axis.
		/// </summary>
		internal static CcTMatrix CreateRotation(double angleSin, double angleCos, CcVector3d rotationAxis)
		{
			if (!CcMath.IsValidDouble(angleSin) || !CcMath.IsValidDouble(angleCos) || !rotationAxis.IsValid)
				return Unset;

			// The formula below needs a unit axis. An axis that cannot be unitized yields Unset
			// instead of a scaled matrix.
			if (!rotationAxis.Unitize())
				return Unset;

			double x = rotationAxis._x;
			double y = rotationAxis._y;
			double z = rotationAxis._z;

			CcTMatrix matrix = Identity;
			// Rodrigues rotation matrix, stored transposed for row vectors. Because the axis is
			// unit length, the 3×3 block is orthonormal.
			matrix._m00 = angleCos + x * x * (1 - angleCos);
			matrix._m10 = x * y * (1 - angleCos) - z * angleSin;
			matrix._m20 = x * z * (1 - angleCos) + y * angleSin;
			matrix._m01 = y * x * (1 - angleCos) + z * angleSin;
			matrix._m11 = angleCos + y * y * (1 - angleCos);
			matrix._m21 = y * z * (1 - angleCos) - x * angleSin;
			matrix._m02 = z * x * (1 - angleCos) - y * angleSin;
			matrix._m12 = z * y * (1 - angleCos) + x * angleSin;
			matrix._m22 = angleCos + z * z * (1 - angleCos);

			//the rotationAxis is unitized, so this will be an Orthonormal transformation
			matrix.IsDistinguishedIdentity = false;
			matrix.NeedToValidate = true;
			return matrix;
		}


		/// <summary>
		/// Returns a transform around a given axis.
		/// </summary>
		/// <param name="radAngle">Is the rotation angle in radians.</param>
		public static CcTMatrix CreateRotation(double radAngle, CcVector3d rotationAxis, CcPoint3d rotationCenter)
		{
			if (!CcMath.IsValidDouble(radAngle) || !rotationAxis.IsValid || !rotationCenter.IsValid)
				return Unset;

			CcTMatrix matrix = CreateRotation(rotationAxis, radAngle);
			if (!matrix.IsValid)
				return Unset;

			// With translation t = c − R·c, the centre c maps to R·c + t = c, so it stays fixed.
			CcPoint3d tempP = matrix * rotationCenter;
			matrix.SetTranslation(rotationCenter - tempP);
			matrix.IsDistinguishedIdentity = false;

			return matrix;
		}


		/// <summary>
		/// Returns a transform around a given axis.
		/// </summary>
		internal static CcTMatrix CreateRotation(double angleSin, double angleCos, CcVector3d rotationAxis, CcPoint3d rotationCenter)
		{
			if (!CcMath.IsValidDouble(angleSin) || !CcMath.IsValidDouble(angleCos) || !rotationAxis.IsValid || !rotationCenter.IsValid)
				return Unset;

			CcTMatrix matrix = CreateRotation(angleSin, angleCos, rotationAxis);
			if (!matrix.IsValid)
				return Unset;

			CcPoint3d tempP = matrix * rotationCenter;
			matrix.SetTranslation(rotationCenter - tempP);
			matrix.IsDistinguishedIdentity = false;

			return matrix;
		}


		/// <summary>
		/// Returns a transform to rotate from startDirection to endDirection
		/// </summary>
		public static CcTMatrix CreateRotation(CcVector3d startDirection, CcVector3d endDirection)
		{
			if (!startDirection.IsValid || !endDirection.IsValid)
				return Unset;

			// The cross product gives an axis perpendicular to both directions. Its sign makes the
			// rotation turn start toward end.
			CcVector3d rotationAxis = CcVector3d.CrossProduct(startDirection, endDirection);
			if (!startDirection.Unitize() || !endDirection.Unitize())
				return Unset;
			// The dot product of the unitized directions is cos θ. sin θ is taken from acos, so
			// the angle is in [0, π] and sin is never negative.
			double dotProduct = Math.Max(-1.0, Math.Min(1.0, CcVector3d.DotProduct(startDirection, endDirection)));
			if (!rotationAxis.Unitize())
			{
				if (dotProduct > 0.0)
					return Identity;
				rotationAxis = CcVector3d.CrossProduct(startDirection, new CcVector3d(1.0, 0.0, 0.0));
				if (!rotationAxis.Unitize())
				{
					rotationAxis = CcVector3d.CrossProduct(startDirection, new CcVector3d(0.0, 1.0, 0.0));
					rotationAxis.Unitize();
				}
				return CreateRotation(0.0, -1.0, rotationAxis);
			}
			return CreateRotation(Math.Sin(Math.Acos(dotProduct)), dotProduct, rotationAxis);
		}


		/// <summary>
		/// Returns a transform that rotates pieces of geometry from startDirection to endDirection with respect to the rotationCenter point.
		/// </summary>
		public static CcTMatrix CreateRotation(CcVector3d startDirection, CcVector3d endDirection, CcPoint3d rotationCenter)
		{
			if (!startDirection.IsValid || !endDirection.IsValid || !rotationCenter.IsValid)
				return Unset;

			CcTMatrix matrix = CreateRotation(startDirection, endDirection);
			if (!matrix.IsValid)
				return Unset;

			CcPoint3d tempPt = matrix * rotationCenter;
			matrix.SetTranslation(rotationCenter - tempPt);
			matrix.IsDistinguishedIdentity = false;
			return matrix;
		}

		#endregion

		#region Change of basis methods
		/// <summary>
		/// Returns a change of basis transform.  Input vectors do not have to be unitized.
		/// </summary>
		public static CcTMatrix Create(CcPoint3d origin, CcVector3d directionX, CcVector3d directionY, CcVector3d directionZ)
		{
			// The vectors are used unnormalized and need not be orthogonal, so the result may
			// scale or shear. The origin becomes the translation row.
			if (!directionX.IsValid || directionX.IsTiny() ||
				!directionY.IsValid || directionY.IsTiny() ||
				!directionZ.IsValid || directionZ.IsTiny())
				throw new ArgumentException("Direction vectors are either invalid or too tiny.", "directionX, directionY, directionZ");

			return new CcTMatrix(
				directionX.X, directionX.Y, directionX.Z, 0.0,
				directionY.X, directionY.Y, directionY.Z, 0.0,
				directionZ.X, directionZ.Y, directionZ.Z, 0.0,
				origin.X, origin.Y, origin.Z, 1.0);
		}


		/// <summary>
		/// Returns an orthonormal change of basis transform by unitizing the provided
		/// direction vectors.  directionZ is performed by taking the cross product of
		/// directionX with directionY.
		/// </summary>
		public static CcTMatrix CreateOrthonormalFromXY(CcPoint3d origin, CcVector3d directionX, CcVector3d directionY)
		{
			if (!directionX.IsValid || directionX.IsTiny() || !directionY.IsValid || directionY.IsTiny())
				throw new ArgumentException("Direction vectors are either invalid or too tiny.", "directionX, directionY");

			// Z = X × Y, then Y is rebuilt as Z × X, so X keeps its direction and Y is made
			// perpendicular to it. For example, X = (1,0,0) and Y = (1,1,0) give Z = (0,0,1) and Y
			// = (0,1,0).
			CcVector3d directionZ = CcVector3d.CrossProduct(directionX, directionY);
			directionY = CcVector3d.CrossProduct(directionZ, directionX);

			directionX.Unitize();
			directionY.Unitize();
			directionZ.Unitize();

			return new CcTMatrix(
				directionX.X, directionX.Y, directionX.Z, 0.0,
				directionY.X, directionY.Y, directionY.Z, 0.0,
				directionZ.X, directionZ.Y, directionZ.Z, 0.0,
				origin.X, origin.Y, origin.Z, 1.0);
		}


		/// <summary>
		/// Returns an orthonormal change of basis transform by unitizing the provided
		/// direction vectors.  directionY is performed by taking the cross product of
		/// directionZ with directionX.
		/// </summary>
		public static CcTMatrix CreateOrthonormalFromXZ(CcPoint3d origin, CcVector3d directionX, CcVector3d directionZ)
		{
			if (!directionX.IsValid || directionX.IsTiny() || !directionZ.IsValid || directionZ.IsTiny())
				throw new ArgumentException("Direction vectors are either invalid or too tiny.", "directionX, directionZ");

			// Y = Z × X, then Z is rebuilt as X × Y, so X keeps its direction and Z is adjusted.
			CcVector3d directionY = CcVector3d.CrossProduct(directionZ, directionX);
			directionZ = CcVector3d.CrossProduct(directionX, directionY);

			directionX.Unitize();
			directionY.Unitize();
			directionZ.Unitize();

			return new CcTMatrix(
				directionX.X, directionX.Y, directionX.Z, 0.0,
				directionY.X, directionY.Y, directionY.Z, 0.0,
				directionZ.X, directionZ.Y, directionZ.Z, 0.0,
				origin.X, origin.Y, origin.Z, 1.0);
		}


		/// <summary>
		/// Returns an orthonormal change of basis transform by unitizing the provided
		/// direction vectors.  directionY is performed by taking the cross product of
		/// directionZ with directionX.
		/// </summary>
		public static CcTMatrix CreateOrthonormalFromZX(CcPoint3d origin, CcVector3d directionZ, CcVector3d directionX)
		{
			if (!directionX.IsValid || directionX.IsTiny() || !directionZ.IsValid || directionZ.IsTiny())
				throw new ArgumentException("Direction vectors are either invalid or too tiny.", "directionX, directionZ");

			// Y = Z × X, then X is rebuilt as Y × Z, so here Z keeps its direction and X is
			// adjusted.
			CcVector3d directionY = CcVector3d.CrossProduct(directionZ, directionX);
			directionX = CcVector3d.CrossProduct(directionY, directionZ);

			directionX.Unitize();
			directionY.Unitize();
			directionZ.Unitize();

			return new CcTMatrix(
				directionX.X, directionX.Y, directionX.Z, 0.0,
				directionY.X, directionY.Y, directionY.Z, 0.0,
				directionZ.X, directionZ.Y, directionZ.Z, 0.0,
				origin.X, origin.Y, origin.Z, 1.0);
		}
		#endregion

		#region Transforming points
		/// <summary>
		/// Returns new 3d point equal to point * transform.
		///    [x y z 1] = [x y z 1] T
		/// If the transform is not affine, the xyz coordinates of the resulting point
		/// are divided by the value that results from the application of the 4th column of the matrix.
		/// </summary>
		public CcPoint3d Transform(CcPoint3d point)
		{
			if (IsDistinguishedIdentity)
				return point;

			double x = point.X; double y = point.Y; double z = point.Z;
			CcPoint3d result = new CcPoint3d(
				x * _m00 + y * _m10 + z * _m20 + _m30,
				x * _m01 + y * _m11 + z * _m21 + _m31,
				x * _m02 + y * _m12 + z * _m22 + _m32);
			// The divide by w happens only for non-affine matrices, with no guard for w equal to
			// 0.
			if (!IsAffine)
			{
				double w = x * _m03 + y * _m13 + z * _m23 + _m33;
				result.X /= w;
				result.Y /= w;
				result.Z /= w;
			}
			return result;
		}


		/// <summary>
		/// Transforms a list of points.
		/// </summary>
		public IEnumerable<CcPoint3d> Transform(IEnumerable<CcPoint3d> points)
		{
			if (points == null)
				return null;

			// The result is collected into a new list, so the input sequence is enumerated once
			// and not modified.
			List<CcPoint3d> pointList = new List<CcPoint3d>();

			foreach (CcPoint3d point in points)
				pointList.Add(Transform(point));

			return pointList;
		}
		#endregion

		#region Transforming vectors
		/// <summary>
		/// Returns a new 3d vector equal to vector * transform.
		///     [x y z 0] = [x y z 0] T
		/// This operation discards the translation portion of the matrix.
		/// </summary>
		public CcVector3d Transform(CcVector3d vec)
		{
			if (IsDistinguishedIdentity)
				return vec;

			double x = vec.X; double y = vec.Y; double z = vec.Z;
			// Row 3 is never read, so translation has no effect on vectors. Column 3 is ignored as
			// well.
			return new CcVector3d(
				x * _m00 + y * _m10 + z * _m20,
				x * _m01 + y * _m11 + z * _m21,
				x * _m02 + y * _m12 + z * _m22);
		}


		/// <summary>
		/// Transforms a list of vectors.
		/// </summary>
		public IEnumerable<CcVector3d> Transform(IEnumerable<CcVector3d> vectors)
		{
			if (vectors == null)
				return null;

			List<CcVector3d> vectorList = new List<CcVector3d>();
			foreach (CcVector3d vector in vectors)
				vectorList.Add(Transform(vector));

			return vectorList;
		}
		#endregion

		#region Operators/Equality

		/// <summary>
		/// Matrix arithmetic equality.  Tolerance is zero.
		/// </summary>
		public static bool operator ==(CcTMatrix matrix1, CcTMatrix matrix2)
		{
			// When either side carries the identity flag, equality reduces to both being identical
			// to the identity. IsIdentity runs on the by-value copies, so any flag it sets does
			// not reach the caller's matrices.
			if (matrix1.IsDistinguishedIdentity || matrix2.IsDistinguishedIdentity)
				return matrix1.IsIdentity == matrix2.IsIdentity;

			return (matrix1.M00 == matrix2.M00 && matrix1.M01 == matrix2.M01 && matrix1.M02 == matrix2.M02 && matrix1.M03 == matrix2.M03 &&
				matrix1.M10 == matrix2.M10 && matrix1.M11 == matrix2.M11 && matrix1.M12 == matrix2.M12 && matrix1.M13 == matrix2.M13 &&
				matrix1.M20 == matrix2.M20 && matrix1.M21 == matrix2.M21 && matrix1.M22 == matrix2.M22 && matrix1.M23 == matrix2.M23 &&
				matrix1.M30 == matrix2.M30 && matrix1.M31 == matrix2.M31 && matrix1.M32 == matrix2.M32 && matrix1.M33 == matrix2.M33);
		}


		/// <summary>
		/// Not equals uses tolerance zero
		/// </summary>
		public static bool operator !=(CcTMatrix matrix1, CcTMatrix matrix2)
		{
			return !(matrix1 == matrix2);
		}

		/// <summary>
		/// Test for arithmetic equality.
		/// </summary>
		public static bool Equals(CcTMatrix matrix1, CcTMatrix matrix2)
		{
			if (matrix1.IsDistinguishedIdentity || matrix2.IsDistinguishedIdentity)
				return matrix1.IsIdentity == matrix2.IsIdentity;

			// double.Equals treats NaN as equal to NaN, so this can be true where == is false.
			if (matrix1.M00.Equals(matrix2.M00) && matrix1.M01.Equals(matrix2.M01) && matrix1.M02.Equals(matrix2.M02) && matrix1.M03.Equals(matrix2.M03) &&
				matrix1.M10.Equals(matrix2.M10) && matrix1.M11.Equals(matrix2.M11) && matrix1.M12.Equals(matrix2.M12) && matrix1.M13.Equals(matrix2.M13) &&
				matrix1.M20.Equals(matrix2.M20) && matrix1.M21.Equals(matrix2.M21) && matrix1.M22.Equals(matrix2.M22) && matrix1.M23.Equals(matrix2.M23) &&
				matrix1.M30.Equals(matrix2.M30) && matrix1.M31.Equals(matrix2.M31) && matrix1.M32.Equals(matrix2.M32) && matrix1.M33.Equals(matrix2.M33))
				return true;

			return false;
		}


		/// <summary>
		/// Test for equality withing tolerance.
		/// </summary>
		public static bool EpsilonEquals(CcTMatrix matrix1, CcTMatrix matrix2, double tolerance)
		{
			// Exact equality short-circuits. Otherwise every element must differ by strictly less
			// than the tolerance, so a tolerance of 0 accepts only exact matches.
			return  matrix1 == matrix2 ||
					Math.Abs(matrix1.M00 - matrix2.M00) < tolerance && Math.Abs(matrix1.M01 - matrix2.M01) < tolerance && Math.Abs(matrix1.M02 - matrix2.M02) < tolerance && Math.Abs(matrix1.M03 - matrix2.M03) < tolerance &&
					Math.Abs(matrix1.M10 - matrix2.M10) < tolerance && Math.Abs(matrix1.M11 - matrix2.M11) < tolerance && Math.Abs(matrix1.M12 - matrix2.M12) < tolerance && Math.Abs(matrix1.M13 - matrix2.M13) < tolerance &&
					Math.Abs(matrix1.M20 - matrix2.M20) < tolerance && Math.Abs(matrix1.M21 - matrix2.M21) < tolerance && Math.Abs(matrix1.M22 - matrix2.M22) < tolerance && Math.Abs(matrix1.M23 - matrix2.M23) < tolerance &&
					Math.Abs(matrix1.M30 - matrix2.M30) < tolerance && Math.Abs(matrix1.M31 - matrix2.M31) < tolerance && Math.Abs(matrix1.M32 - matrix2.M32) < tolerance && Math.Abs(matrix1.M33 - matrix2.M33) < tolerance;
		}


		/// <summary>
		/// Multiplication of two transformation matrices.
		/// </summary>
		public static CcTMatrix operator *(CcTMatrix matrix1, CcTMatrix matrix2)//Multiply
		{
			// An identity operand returns the other operand unchanged, including its flags and
			// cached validity.
			if (matrix1.IsDistinguishedIdentity)
				return matrix2;
			if (matrix2.IsDistinguishedIdentity)
				return matrix1;

			// Standard row-by-column product. Because points are row vectors, matrix1 applies
			// first and matrix2 second.
			return new CcTMatrix(
				matrix1._m00 * matrix2._m00 + matrix1._m01 * matrix2._m10 + matrix1._m02 * matrix2._m20 + matrix1._m03 * matrix2._m30,
				matrix1._m00 * matrix2._m01 + matrix1._m01 * matrix2._m11 + matrix1._m02 * matrix2._m21 + matrix1._m03 * matrix2._m31,
				matrix1._m00 * matrix2._m02 + matrix1._m01 * matrix2._m12 + matrix1._m02 * matrix2._m22 + matrix1._m03 * matrix2._m32,
				matrix1._m00 * matrix2._m03 + matrix1._m01 * matrix2._m13 + matrix1._m02 * matrix2._m23 + matrix1._m03 * matrix2._m33,
				matrix1._m10 * matrix2._m00 + matrix1._m11 * matrix2._m10 + matrix1._m12 * matrix2._m20 + matrix1._m13 * matrix2._m30,
				matrix1._m10 * matrix2._m01 + matrix1._m11 * matrix2._m11 + matrix1._m12 * matrix2._m21 + matrix1._m13 * matrix2._m31,
				matrix1._m10 * matrix2._m02 + matrix1._m11 * matrix2._m12 + matrix1._m12 * matrix2._m22 + matrix1._m13 * matrix2._m32,
				matrix1._m10 * matrix2._m03 + matrix1._m11 * matrix2._m13 + matrix1._m12 * matrix2._m23 + matrix1._m13 * matrix2._m33,
				matrix1._m20 * matrix2._m00 + matrix1._m21 * matrix2._m10 + matrix1._m22 * matrix2._m20 + matrix1._m23 * matrix2._m30,
				matrix1._m20 * matrix2._m01 + matrix1._m21 * matrix2._m11 + matrix1._m22 * matrix2._m21 + matrix1._m23 * matrix2._m31,
				matrix1._m20 * matrix2._m02 + matrix1._m21 * matrix2._m12 + matrix1._m22 * matrix2._m22 + matrix1._m23 * matrix2._m32,
				matrix1._m20 * matrix2._m03 + matrix1._m21 * matrix2._m13 + matrix1._m22 * matrix2._m23 + matrix1._m23 * matrix2._m33,
				matrix1._m30 * matrix2._m00 + matrix1._m31 * matrix2._m10 + matrix1._m32 * matrix2._m20 + matrix1._m33 * matrix2._m30,
				matrix1._m30 * matrix2._m01 + matrix1._m31 * matrix2._m11 + matrix1._m32 * matrix2._m21 + matrix1._m33 * matrix2._m31,
				matrix1._m30 * matrix2._m02 + matrix1._m31 * matrix2._m12 + matrix1._m32 * matrix2._m22 + matrix1._m33 * matrix2._m32,
				matrix1._m30 * matrix2._m03 + matrix1._m31 * matrix2._m13 + matrix1._m32 * matrix2._m23 + matrix1._m33 * matrix2._m33);
		}


		/// <summary>
		/// Multiplication of two transformation matrices.
		/// </summary>
		public static CcTMatrix Multiply(CcTMatrix matrix1, CcTMatrix matrix2)
		{
			return matrix1 * matrix2;
		}


		/// <summary>
		/// Multiplies a transformation matrix with a CcPoint3d.
		/// </summary>
		public static CcPoint3d operator *(CcTMatrix m, CcPoint3d p)
		{
			// Unlike Transform(CcPoint3d), this always computes w and divides, except when w is
			// exactly 0, where it returns the undivided coordinates.
			double px = p._x, py = p._y, pz = p._z;

			CcPoint3d pt = new CcPoint3d(
				m._m00 * px + m._m10 * py + m._m20 * pz + m._m30,
				m._m01 * px + m._m11 * py + m._m21 * pz + m._m31,
				m._m02 * px + m._m12 * py + m._m22 * pz + m._m32);

			double w = m._m03 * px + m._m13 * py + m._m23 * pz + m._m33;
			if (w != 0.0)
			{
				w = 1 / w;
				pt._x *= w;
				pt._y *= w;
				pt._z *= w;
			}
			return pt;
		}


		/// <summary>
		/// Multiplies a transformation matrix with a CcVector3d.
		/// </summary>
		public static CcVector3d operator *(CcTMatrix m, CcVector3d v)//Transform
		{
			// Translation and column 3 are ignored. Unlike Transform(CcVector3d), no identity
			// shortcut is taken.
			double vx = v._x, vy = v._y, vz = v._z;
			return new CcVector3d(
				m._m00 * vx + m._m10 * vy + m._m20 * vz,
				m._m01 * vx + m._m11 * vy + m._m21 * vz,
				m._m02 * vx + m._m12 * vy + m._m22 * vz);
		}


		public bool Equals(CcTMatrix other)
		{
			return Equals(this, other);
		}


		public bool EpsilonEquals(CcTMatrix other)
		{
			// Uses the library-wide CcSettings.ZeroTolerance.
			return this.EpsilonEquals(other, CcSettings.ZeroTolerance);
		}


		public bool EpsilonEquals(CcTMatrix other, double tolerance)
		{
			return this == other ||
					Math.Abs(M00 - other.M00) < tolerance && Math.Abs(M01 - other.M01) < tolerance && Math.Abs(M02 - other.M02) < tolerance && Math.Abs(M03 - other.M03) < tolerance &&
					Math.Abs(M10 - other.M10) < tolerance && Math.Abs(M11 - other.M11) < tolerance && Math.Abs(M12 - other.M12) < tolerance && Math.Abs(M13 - other.M13) < tolerance &&
					Math.Abs(M20 - other.M20) < tolerance && Math.Abs(M21 - other.M21) < tolerance && Math.Abs(M22 - other.M22) < tolerance && Math.Abs(M23 - other.M23) < tolerance &&
					Math.Abs(M30 - other.M30) < tolerance && Math.Abs(M31 - other.M31) < tolerance && Math.Abs(M32 - other.M32) < tolerance && Math.Abs(M33 - other.M33) < tolerance;
		}


		public bool GetIsValid()
		{
			return CcMath.IsValidDouble(_m00) && CcMath.IsValidDouble(_m01) && CcMath.IsValidDouble(_m02) && CcMath.IsValidDouble(_m03) &&
					CcMath.IsValidDouble(_m10) && CcMath.IsValidDouble(_m11) && CcMath.IsValidDouble(_m12) && CcMath.IsValidDouble(_m13) &&
					CcMath.IsValidDouble(_m20) && CcMath.IsValidDouble(_m21) && CcMath.IsValidDouble(_m22) && CcMath.IsValidDouble(_m23) &&
					CcMath.IsValidDouble(_m30) && CcMath.IsValidDouble(_m31) && CcMath.IsValidDouble(_m32) && CcMath.IsValidDouble(_m33);
		}

	#region Special overrides

		/// <summary>
		/// Determines whether the specified object is a CcTMatrix equal to this matrix.
		/// </summary>
		public override bool Equals(Object obj)
		{
			if (obj == null || !(obj is CcTMatrix))
				return false;
			CcTMatrix other = (CcTMatrix)obj;
			return Equals(this, other);
		}


		/// <summary>
		/// GetHashCode returns an int that is appropriate for a checksum hash comparison.  In particular
		/// if a == b then a.GetHashCode() == b.GetHashCode().  
		/// </summary>
		public override int GetHashCode()
		{
			// Flagged identities hash to 0 so they agree with the identity branch of equality. The
			// XOR of element hashes ignores element order, so transposed matrices collide.
			if (IsDistinguishedIdentity)
				return IdentityHashCode;
			return (M00.GetHashCode() ^ M01.GetHashCode() ^ M02.GetHashCode() ^ M03.GetHashCode() ^
					M10.GetHashCode() ^ M11.GetHashCode() ^ M12.GetHashCode() ^ M13.GetHashCode() ^
					M20.GetHashCode() ^ M21.GetHashCode() ^ M22.GetHashCode() ^ M23.GetHashCode() ^
					M30.GetHashCode() ^ M31.GetHashCode() ^ M32.GetHashCode() ^ M33.GetHashCode());
		}


		public override string ToString()
		{
			string s = ", ";
			// Index 0 is the separator. Elements are printed row by row with invariant culture so
			// the decimal point does not depend on locale.
			return string.Format(CultureInfo.InvariantCulture, "R0=({1}{0}{2}{0}{3}{0}{4}), R1=({5}{0}{6}{0}{7}{0}{8}), R2=({9}{0}{10}{0}{11}{0}{12}), R3=({13}{0}{14}{0}{15}{0}{16})", s,
							 _m00, _m01, _m02, _m03, _m10, _m11, _m12, _m13, _m20, _m21, _m22, _m23, _m30, _m31, _m32, _m33);
		}
		#endregion
		#endregion
		#endregion
	}
}
