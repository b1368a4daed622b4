using System;
using System.Globalization;

using CALMENO.GeometryLibrary.Interfaces;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// A coordinate frame of three axis vectors. IsValid checks that they are unit length, mutually
    /// perpendicular and right-handed (X × Y = Z). Unset is the failure value of the factory
    /// methods.
    /// </summary>
    public struct CcOrthonormalXYZ : IEquatable<CcOrthonormalXYZ>, IEpsilonEquatable<CcOrthonormalXYZ>, IValidated
    {
        #region Private Fields
        internal CcVector3d _xAxis;
        internal CcVector3d _yAxis;
        internal CcVector3d _zAxis;
        private bool _isValid;

        /// <summary>
        /// This constructor stores the axes without checking them. Validity is worked out on the
        /// first IsValid read.
        /// </summary>
        internal CcOrthonormalXYZ(CcVector3d xAxis, CcVector3d yAxis, CcVector3d zAxis)
        {
            _xAxis = xAxis;
            _yAxis = yAxis;
            _zAxis = zAxis;
            _isValid = false;
            NeedToValidate = true;
        }
        #endregion

        #region Constructors
        public CcOrthonormalXYZ(CcPlane plane)
        {
            _xAxis = plane._xAxis;
            _yAxis = plane._yAxis;
            _zAxis = plane._zAxis;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcOrthonormalXYZ(CcVector3d zDirection)
        {
            // A direction that cannot be made unit length gives Unset rather than a frame with a
            // zero axis.
            if (!zDirection.Unitize())
            {
                this = CcOrthonormalXYZ.Unset;
                return;
            }
            _isValid = false;
            NeedToValidate = true;

            // Each exact world-axis case uses a fixed right-handed frame. For example, Z = +X
            // gives X = +Y and Y = +Z, and Y × Z = X.
            if (zDirection.EpsilonEquals(CcVector3d.XAxis))
            {
                _xAxis = CcVector3d.YAxis;
                _yAxis = CcVector3d.ZAxis;
                _zAxis = CcVector3d.XAxis;
                return;
            }
            if (zDirection.EpsilonEquals(-CcVector3d.XAxis))
            {
                _xAxis = -CcVector3d.YAxis;
                _yAxis = CcVector3d.ZAxis;
                _zAxis = -CcVector3d.XAxis;
                return;
            }
            if (zDirection.EpsilonEquals(CcVector3d.YAxis))
            {
                _xAxis = -CcVector3d.XAxis;
                _yAxis = CcVector3d.ZAxis;
                _zAxis = CcVector3d.YAxis;
                return;
            }
            if (zDirection.EpsilonEquals(-CcVector3d.YAxis))
            {
                _xAxis = CcVector3d.XAxis;
                _yAxis = CcVector3d.ZAxis;
                _zAxis = -CcVector3d.YAxis;
                return;
            }
            if (zDirection.EpsilonEquals(CcVector3d.ZAxis))
            {
                _xAxis = CcVector3d.XAxis;
                _yAxis = CcVector3d.YAxis;
                _zAxis = CcVector3d.ZAxis;
                return;
            }
            if (zDirection.EpsilonEquals(-CcVector3d.ZAxis))
            {
                _xAxis = -CcVector3d.XAxis;
                _yAxis = CcVector3d.YAxis;
                _zAxis = -CcVector3d.ZAxis;
                return;
            }

            // A horizontal Z keeps world Z as Y and sets X = Y × Z. Example: Z = (0.707, 0.707, 0)
            // gives X = (-0.707, 0.707, 0), and X × Y gives back Z.
            if (CcMath.EpsilonEquals(zDirection.Z, 0.0, CcMath.ZeroTolerance))
            {
                _zAxis = zDirection;
                _yAxis = CcVector3d.ZAxis;
                _xAxis = CcVector3d.CrossProduct(_yAxis, _zAxis);
                _xAxis.Unitize();
                return;
            }
            // When Z lies in the world XZ plane, world Y is already perpendicular to it. So X = Y
            // × Z, and for Z = (a, 0, c) that is (c, 0, -a).
            if (CcMath.EpsilonEquals(zDirection.Y, 0.0, CcMath.ZeroTolerance))
            {
                _zAxis = zDirection;
                _yAxis = CcVector3d.YAxis;
                _xAxis = CcVector3d.CrossProduct(_yAxis, _zAxis);
                _xAxis.Unitize();
                NeedToValidate = true;
                return;
            }
            // When Z lies in the world YZ plane, world X is kept and Y = Z × X. For Z = (0, b, c)
            // that is (0, c, -b), which keeps X × Y = Z.
            if (CcMath.EpsilonEquals(zDirection.X, 0.0, CcMath.ZeroTolerance))
            {
                _zAxis = zDirection;
                _xAxis = CcVector3d.XAxis;
                _yAxis = CcVector3d.CrossProduct(_zAxis, _xAxis);
                _yAxis.Unitize();
                NeedToValidate = true;
                return;
            }

            // General case: Y = Z × X with X perpendicular to Z gives X × Y = Z, which makes the
            // frame right-handed.
            var perpVector = CcVector3d.PerpendicularTo(zDirection);
            var crossVector = CcVector3d.CrossProduct(zDirection, perpVector);

            _xAxis = perpVector.ToUnitVector();
            _yAxis = crossVector.ToUnitVector();
            _zAxis = zDirection;
            NeedToValidate = true;

        }

        /// <summary>
        /// Initialize an Orthornomal object with and pair of vectors.  The two
        /// directions will be made perpendicular in the orthonormalization
        /// process.
        /// </summary>
        /// <param name="xDirection">CcVector3: A vector defining the X axis</param>
        /// <param name="yDirection">CcVector3: A vector whose direction is rotated
        /// to become the Y axis.</param>
        public CcOrthonormalXYZ(CcVector3d xDirection, CcVector3d yDirection)
        {
            // Delegates to CreateFromXY, so bad input gives Unset here too rather than throwing.
            this = CcOrthonormalXYZ.CreateFromXY(xDirection, yDirection);
        }

        /// <summary>
        /// Initialize an Orthornomal object with and triad of three points.
        /// The three points will be made perpendicular in the orthonormalization
        /// process.
        /// </summary>
        /// <param name="aPoint">CcPoint3d: An origin point</param>
        /// <param name="xPoint">CcPoint3d: A point whose direction is rotated
        /// to become the X axis.</param>
        /// <param name="yPoint">CcPoint3d: A point whose direction is rotated
        /// to become the Y axis.</param>
        public CcOrthonormalXYZ(CcPoint3d aPoint, CcPoint3d xPoint, CcPoint3d yPoint) :
            this(xPoint - aPoint, yPoint - aPoint)
        {}
        #endregion

        #region CcOrthonormalXYZ Properties and Methods

        #region Public Properties
        public CcVector3d XAxis { get { return _xAxis; } }
        public CcVector3d YAxis { get { return _yAxis; } }
        public CcVector3d ZAxis { get { return _zAxis; } }

        /// <summary>
        /// Unset needs all three axes unset. A frame with only some axes unset is not Unset, but it
        /// still fails IsValid.
        /// </summary>
        public bool IsUnset { get { return _xAxis.IsUnset && _yAxis.IsUnset && _zAxis.IsUnset; } }

        /// <summary>
        /// Validity is computed on first read and cached until NeedToValidate is set again. Because
        /// this is a struct, the cache is updated only in the copy being read.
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
        #endregion

        #region Static Properties
        public static CcOrthonormalXYZ Unset
        {
            get
            {
                return new CcOrthonormalXYZ(CcVector3d.Unset,
                    CcVector3d.Unset, CcVector3d.Unset);
            }
        }
        public static CcOrthonormalXYZ World
        {
            get
            {
                return new CcOrthonormalXYZ(CcVector3d.XAxis,
                    CcVector3d.YAxis, CcVector3d.ZAxis);
            }
        }
        #endregion

        #region Operators
        public static bool operator ==(CcOrthonormalXYZ a, CcOrthonormalXYZ b)
        {
            // The comparison is exact, component by component. Frames that differ only by rounding
            // are unequal here, so use EpsilonEquals for those.
            return ((a._xAxis == b._xAxis) && (a._yAxis == b._yAxis) &&
                (a._zAxis == b._zAxis));
        }
        public static bool operator !=(CcOrthonormalXYZ a, CcOrthonormalXYZ b)
        {
            return ((a._xAxis != b._xAxis) || (a._yAxis != b._yAxis) ||
                (a._zAxis != b._zAxis));
        }
        #endregion
        #region Public Methods

        #region Orthonormalization Methods

        /// <summary>
        /// Attempts to make an orthonormal (XYZ) from two directions. 
        /// The vectors do not need to be perpendicular
        /// </summary>
        /// <param name="xDirection">CcVector3d: X vector (must be non-zero)</param>
        /// <param name="yDirection">CcVector3d: Y vector (must be non-zero)</param>
        /// <returns>CcOrthonormalXYZ: the orthonormalized result; Unset on failure</returns>
        public static CcOrthonormalXYZ CreateFromXY(CcVector3d xDirection, CcVector3d yDirection)
        {
            // The inputs are unitized in place, but they are value parameters, so the caller's
            // vectors are left unchanged.
            if (!xDirection.IsValid || !yDirection.IsValid)
                return CcOrthonormalXYZ.Unset;

            if (!xDirection.Unitize() || !yDirection.Unitize())
            {
                // Un-settable unit vector
                return CcOrthonormalXYZ.Unset;
            }

            // Z = X × Y, so a Y parallel to X gives no usable Z. Each cross product is checked so
            // the method returns Unset instead of a degenerate frame.
            var zVec = CcVector3d.CrossProduct(xDirection, yDirection);

            if (!zVec.IsValid)
                return CcOrthonormalXYZ.Unset;

            // Y is rebuilt as Z × X, so the result is perpendicular to both. The input Y only
            // chooses which side of X it lies on.
            var yVec = CcVector3d.CrossProduct(zVec, xDirection);

            if (!yVec.IsValid)
                return CcOrthonormalXYZ.Unset;

            // X is kept exactly as given, so it is unit length after the Unitize step, while the
            // derived axes are normalized here.
            return new CcOrthonormalXYZ(xDirection, yVec.ToUnitVector(),
                zVec.ToUnitVector());
        }

        /// <summary>
        /// Attempts to create an orthonormal (XYZ) from given x and z directions.
        /// Z does not need to be perpendicular to X.
        /// </summary>
        /// <param name="xDirection">CcVector3d: X vector (must be non-zero)</param>
        /// <param name="zDirection">CcVector3d: Z vector (must be non-zero)</param>
        /// <returns>CcOrthonormalXYZ: the orthonormalized result; Unset on failure</returns>
        public static CcOrthonormalXYZ CreateFromXZ(CcVector3d xDirection, CcVector3d zDirection)
        {
            if (!xDirection.IsValid || !zDirection.IsValid)
                return CcOrthonormalXYZ.Unset;

            if (!xDirection.Unitize() || !zDirection.Unitize())
            {
                // Un-settable unit vector
                return CcOrthonormalXYZ.Unset;
            }

            // Y = Z × X, then Z is rebuilt as X × Y, so the given X is kept and Z only sets the
            // plane's orientation.
            var yVec = CcVector3d.CrossProduct(zDirection, xDirection);
            if (!yVec.IsValid)
                return CcOrthonormalXYZ.Unset;

            var zVec = CcVector3d.CrossProduct(xDirection, yVec);
            if (!zVec.IsValid)
                return CcOrthonormalXYZ.Unset;


            return new CcOrthonormalXYZ(xDirection, yVec.ToUnitVector(),
                zVec.ToUnitVector());
        }

        /// <summary>
        /// Attempts to make an orthonormal (XYZ) from two directions. 
        /// The vectors do not need to be perpendicular
        /// </summary>
        /// <param name="yDirection">CcVector3d: Y vector (must be non-zero)</param>
        /// <param name="xDirection">CcVector3d: X vector (must be non-zero)</param>
        /// <returns>CcOrthonormalXYZ: the orthonormalized result; Unset on failure</returns>
        public static CcOrthonormalXYZ CreateFromYX(CcVector3d yDirection, CcVector3d xDirection)
        {
            if (!xDirection.IsValid || !yDirection.IsValid)
                return CcOrthonormalXYZ.Unset;

            if (!xDirection.Unitize() || !yDirection.Unitize())
            {
                // Un-settable unit vector
                return CcOrthonormalXYZ.Unset;
            }

            var zVec = CcVector3d.CrossProduct(xDirection, yDirection);

            if (!zVec.IsValid)
                return CcOrthonormalXYZ.Unset;

            var xVec = CcVector3d.CrossProduct(yDirection, zVec);

            if (!xVec.IsValid)
                return CcOrthonormalXYZ.Unset;

            return new CcOrthonormalXYZ(xVec.ToUnitVector(), yDirection,
                zVec.ToUnitVector());
        }

        /// <summary>
        /// Attempts to create an orthonormal (XYZ) from given y and z directions.
        /// Z does not need to be perpendicular to Y.
        /// </summary>
        /// <param name="yDirection">CcVector3d: Y vector (must be non-zero)</param>
        /// <param name="zDirection">CcVector3d: Z vector (must be non-zero)</param>
        /// <returns>CcOrthonormalXYZ: the orthonormalized result; Unset on failure</returns>
        public static CcOrthonormalXYZ CreateFromYZ(CcVector3d yDirection, CcVector3d zDirection)
        {
            if (!zDirection.IsValid || !yDirection.IsValid)
                return CcOrthonormalXYZ.Unset;

            if (!zDirection.Unitize() || !yDirection.Unitize())
            {
                // Un-settable unit vector
                return CcOrthonormalXYZ.Unset;
            }

            // X = Y × Z, then Z is rebuilt as X × Y, so the given Y is kept unchanged.
            var xVec = CcVector3d.CrossProduct(yDirection, zDirection);
            if (!xVec.IsValid)
                return CcOrthonormalXYZ.Unset;

            var zVec = CcVector3d.CrossProduct(xVec, yDirection);
            if (!zVec.IsValid)
                return CcOrthonormalXYZ.Unset;


            return new CcOrthonormalXYZ(xVec.ToUnitVector(), yDirection,
                zVec.ToUnitVector());
        }

        /// <summary>
        /// Attempts to create an orthonormal (XYZ) from given z and x directions.
        /// X does not need to be perpendicular to Z.
        /// </summary>
        /// <param name="zDirection">CcVector3d: Z vector (must be non-zero)</param>
        /// <param name="xDirection">CcVector3d: X vector (must be non-zero)</param>
        /// <returns>CcOrthonormalXYZ: the orthonormalized result; Unset on failure</returns>
        public static CcOrthonormalXYZ CreateFromZX(CcVector3d zDirection, CcVector3d xDirection)
        {
            if (!xDirection.IsValid || !zDirection.IsValid)
                return CcOrthonormalXYZ.Unset;

            if (!xDirection.Unitize() || !zDirection.Unitize())
            {
                // Un-settable unit vector
                return CcOrthonormalXYZ.Unset;
            }

            // Y = Z × X and X = Y × Z, so the given Z is kept and X is only made perpendicular to
            // it.
            var yVec = CcVector3d.CrossProduct(zDirection, xDirection);
            if (!yVec.IsValid)
                return CcOrthonormalXYZ.Unset;

            var xVec = CcVector3d.CrossProduct(yVec, zDirection);
            if (!xVec.IsValid)
                return CcOrthonormalXYZ.Unset;


            return new CcOrthonormalXYZ(xVec.ToUnitVector(), yVec.ToUnitVector(),
                zDirection);
        }

        /// <summary>
        /// Attempts to make an orthonormal (XYZ) from two directions. 
        /// The vectors do not need to be perpendicular
        /// </summary>
        /// <param name="zDirection">CcVector3d: Z vector (must be non-zero)</param>
        /// <param name="yDirection">CcVector3d: Y vector (must be non-zero)</param>
        /// <returns>CcOrthonormalXYZ: the orthonormalized result; Unset on failure</returns>
        public static CcOrthonormalXYZ CreateFromZY(CcVector3d zDirection, CcVector3d yDirection)
        {
            if (!yDirection.IsValid || !zDirection.IsValid)
                return CcOrthonormalXYZ.Unset;

            if (!yDirection.Unitize() || !zDirection.Unitize())
            {
                // Un-settable unit vector
                return CcOrthonormalXYZ.Unset;
            }

            // X = Y × Z and Y = Z × X, so the given Z is kept and Y is only made perpendicular to
            // it.
            var xVec = CcVector3d.CrossProduct(yDirection, zDirection);

            if (!xVec.IsValid)
                return CcOrthonormalXYZ.Unset;

            var yVec = CcVector3d.CrossProduct(zDirection, xVec);

            if (!yVec.IsValid)
                return CcOrthonormalXYZ.Unset;

            return new CcOrthonormalXYZ(xVec.ToUnitVector(), yVec.ToUnitVector(),
                zDirection);
        }

        /// <summary>
        /// Attempts to create an orthonormal (XYZ) from given z direction
        /// </summary>
        public static CcOrthonormalXYZ CreateFromZ(CcVector3d zDirection)
        {
            if (!zDirection.IsValid) 
                return CcOrthonormalXYZ.Unset;

            // The frame is built by the single-direction constructor, including its world-axis and
            // axis-plane special cases.
            return !zDirection.Unitize() ?
                CcOrthonormalXYZ.Unset :
                new CcOrthonormalXYZ(zDirection);
        }

        /// <summary>
        /// Attempts to create an orthonormal (XYZ) from given z direction, if
        /// the given z direction is within angleTolerance of any cartesian axis,
        /// it is snapped to that axis
        /// </summary>
        public static CcOrthonormalXYZ CreateFromZ(CcVector3d zDirection, double angleTolerance)
        {
            // Tiny vectors are rejected up front because their angle to an axis would be
            // unreliable.
            if (!zDirection.IsValid || zDirection.IsTiny()) 
                return CcOrthonormalXYZ.Unset;

            // The axes are tried in the order ±Z, ±X, ±Y, and the first one within tolerance wins.
            // This matters when the tolerance is large enough to reach two axes.
            if (CcVector3d.Angle(zDirection, CcVector3d.ZAxis) <= angleTolerance)
                return new CcOrthonormalXYZ(CcVector3d.XAxis, CcVector3d.YAxis, CcVector3d.ZAxis);
            if (CcVector3d.Angle(zDirection, -CcVector3d.ZAxis) <= angleTolerance)
                return new CcOrthonormalXYZ(-CcVector3d.XAxis, CcVector3d.YAxis, -CcVector3d.ZAxis);
            if (CcVector3d.Angle(zDirection, CcVector3d.XAxis) <= angleTolerance)
                return new CcOrthonormalXYZ(CcVector3d.YAxis, CcVector3d.ZAxis, CcVector3d.XAxis);
            if (CcVector3d.Angle(zDirection, -CcVector3d.XAxis) <= angleTolerance)
                return new CcOrthonormalXYZ(-CcVector3d.YAxis, CcVector3d.ZAxis, -CcVector3d.XAxis);
            // The ±Y snaps use X = ±Z and Y = X, which is not the frame the single-direction
            // constructor picks for ±Y. Both are right-handed, as in Z × X = Y.
            if (CcVector3d.Angle(zDirection, CcVector3d.YAxis) <= angleTolerance)
                return new CcOrthonormalXYZ(CcVector3d.ZAxis, CcVector3d.XAxis, CcVector3d.YAxis);
            if (CcVector3d.Angle(zDirection, -CcVector3d.YAxis) <= angleTolerance)
                return new CcOrthonormalXYZ(-CcVector3d.ZAxis, CcVector3d.XAxis, -CcVector3d.YAxis);

            var perpVector = CcVector3d.PerpendicularTo(zDirection);

            var crossVector = CcVector3d.CrossProduct(zDirection, perpVector);

            // Only the unitized Z is stored. The unit-length check above did not alter the
            // caller's vector.
            return new CcOrthonormalXYZ(perpVector.ToUnitVector(), crossVector.ToUnitVector(), zDirection.ToUnitVector());
        }

        /// <summary>
        /// Test whether the given three vectors are orthogonal.
        /// </summary>
        /// <returns>Returns true if the three vectors are orthogonal.</returns>
        public static bool IsOrthonormal(CcVector3d xAxis, CcVector3d yAxis, CcVector3d zAxis, bool rightHand)
        {
            if (!xAxis.IsValid || !yAxis.IsValid || !zAxis.IsValid)
                return false;

            // Unit length is tested after the validity check, so a vector of NaN or unset
            // components fails early.
            if (!xAxis.IsUnitVector || !yAxis.IsUnitVector ||
                !zAxis.IsUnitVector)
                return false;

            if (!xAxis.IsPerpendicularTo(yAxis) || !xAxis.IsPerpendicularTo(zAxis) ||
                !yAxis.IsPerpendicularTo(zAxis))
                return false;

            if (rightHand)
            {
                // Right-handedness needs each axis to test as parallel, with result 1, to the
                // cross product of the next two in cyclic order. An axis pointing the opposite way
                // fails.
                if (xAxis.IsParallelTo(CcVector3d.CrossProduct(yAxis, zAxis)) != 1)
                    return false;
                if (yAxis.IsParallelTo(CcVector3d.CrossProduct(zAxis, xAxis)) != 1)
                    return false;
                if (zAxis.IsParallelTo(CcVector3d.CrossProduct(xAxis, yAxis)) != 1)
                    return false;
            }
            return true;


        }
        #endregion

        #region Universal Method Overrides(2)
        public bool Equals(CcOrthonormalXYZ other)
        {
            return ((_xAxis == other._xAxis) && (_yAxis == other._yAxis) &&
                (_zAxis == other._zAxis));
        }
        public bool EpsilonEquals(CcOrthonormalXYZ other)
        {
            // Uses the library-wide zero tolerance for each axis comparison.
            return this.EpsilonEquals(other, CcSettings.ZeroTolerance);
        }
        public bool EpsilonEquals(CcOrthonormalXYZ other, double tolerance)
        {
            // Each axis is compared separately, and all three must fall within tolerance.
            return ((_xAxis.EpsilonEquals(other._xAxis, tolerance)) &&
                (_yAxis.EpsilonEquals(other._yAxis, tolerance)) &&
                (_zAxis.EpsilonEquals(other._zAxis, tolerance)));
        }


        /// <summary>
        /// Test whether the XYZ basis is valid
        /// </summary>
        public bool GetIsValid()
        {
            return IsOrthonormal(_xAxis, _yAxis, _zAxis, true);
        }


        public override bool Equals(object obj)
        {
            return (obj is CcOrthonormalXYZ) &&
                (this == ((CcOrthonormalXYZ)obj));
        }

        public override int GetHashCode()
        {
            // XOR of the axis hashes ignores which axis is which, so frames that only swap axes
            // hash alike. Equals still tells them apart.
            return _xAxis.GetHashCode() ^ _yAxis.GetHashCode() ^ _zAxis.GetHashCode();
        }
        public override string ToString()
        {
            // The invariant culture keeps the decimal separator the same whatever the thread
            // culture.
            return string.Format(CultureInfo.InvariantCulture,
                "XAxis={0}, YAxis={1}, ZAxis={2}", _xAxis, _yAxis, _zAxis);
        }
        #endregion
        #endregion

        #endregion

    }
}
