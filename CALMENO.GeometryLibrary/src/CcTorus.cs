using CALMENO.GeometryLibrary.Interfaces;
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a Torus (donut) in 3D space.
    /// A Torus is defined by a placement (center and orientation), a major radius (the distance from the center
    /// of the tube to the center of the Torus), and a minor radius (the radius of the tube itself).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [TypeConverter(typeof(StructJsonTypeConverter<CcTorus>))]
#if NET5_0_OR_GREATER
    [JsonConverter(typeof(StructJsonConverter<CcTorus>))]
#endif
    public struct CcTorus : IEpsilonEquatable<CcTorus>, IValidated
    {
        internal CcLocalPlacement _placement;
        internal double _majorRadius;
        internal double _minorRadius;
        private bool _isValid;

        /// <summary>
        /// Converts the CALMENO <see cref="CcTorus"/> to Rhino <see cref="Rhino.Geometry.Torus"/>.
        /// </summary>
        /// <param name="other">The <see cref="CcTorus"/> object.</param>
        /// <returns>A new instance of a <see cref="Rhino.Geometry.Torus"/>.</returns>
        public static implicit operator Rhino.Geometry.Torus(CcTorus other)
        {
            return new Rhino.Geometry.Torus(other._placement, other._majorRadius, other._minorRadius);
        }

        /// <summary>
        /// Converts the Rhino <see cref="Rhino.Geometry.Torus"/> to CALMENO <see cref="CcTorus"/>.
        /// </summary>
        /// <param name="other">The <see cref="Rhino.Geometry.Torus"/> object.</param>
        /// <returns>A new instance of a <see cref="CcTorus"/>.</returns>
        public static implicit operator CcTorus(Rhino.Geometry.Torus other)
        {
            return new CcTorus((CcPlane)other.Plane, other.MajorRadius, other.MinorRadius);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcTorus"/> struct.
        /// </summary>
        /// <param name="majorRadius">The major radius. This is the distance from the center of the torus to the center of the tube.</param>
        /// <param name="minorRadius">The minor radius. This is the radius of the tube itself.</param>
        public CcTorus(double majorRadius, double minorRadius)
        {
            _placement = CcLocalPlacement.World;
            _minorRadius = minorRadius;
            _majorRadius = majorRadius;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcTorus"/> struct.
        /// </summary>
        /// <param name="center">The center of the torus.</param>
        /// <param name="majorRadius">The major radius. This is the distance from the center of the torus to the center of the tube.</param>
        /// <param name="minorRadius">The minor radius. This is the radius of the tube itself.</param>
        public CcTorus(CcPoint3d center, double majorRadius, double minorRadius)
        {
            _placement = CcLocalPlacement.World;
            _placement.Origin = center;
            _minorRadius = minorRadius;
            _majorRadius = majorRadius;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcTorus"/> struct based on a <see cref="CcPlane"/>.
        /// </summary>
        /// <param name="basePlane">The base plane of the <see cref="CcTorus"/>.</param>
        /// <param name="majorRadius">The major radius. This is the distance from the center of the torus to the center of the tube.</param>
        /// <param name="minorRadius">The minor radius. This is the radius of the tube itself.</param>
        public CcTorus(CcPlane basePlane, double majorRadius, double minorRadius)
        {
            _placement = basePlane;
            _minorRadius = minorRadius;
            _majorRadius = majorRadius;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcTorus"/> struct based on a <see cref="CcPlane"/> and a <see cref="CcPoint3d"/>.
        /// </summary>
        /// <param name="referencePlane">The reference plane of the <see cref="CcTorus"/>.</param>
        /// <param name="center">The center of the <see cref="CcTorus"/>.</param>
        /// <param name="majorRadius">The major radius. This is the distance from the center of the torus to the center of the tube.</param>
        /// <param name="minorRadius">The minor radius. This is the radius of the tube itself.</param>
        public CcTorus(CcPlane referencePlane, CcPoint3d center, double majorRadius, double minorRadius)
        {
            _placement = referencePlane;
            _placement.Origin = center;
            _minorRadius = minorRadius;
            _majorRadius = majorRadius;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcTorus"/> struct based on a <see cref="CcLocalPlacement"/>.
        /// </summary>
        public CcTorus(CcLocalPlacement placement, double majorRadius, double minorRadius)
        {
            _placement = placement;
            _minorRadius = minorRadius;
            _majorRadius = majorRadius;
            _isValid = false;
            NeedToValidate = true;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the placement of the <see cref="CcTorus"/>.
        /// </summary>
        public CcLocalPlacement Placement
        {
            get => _placement;
            set
            {
                _placement = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the base plane of the <see cref="CcTorus"/>.
        /// <para> NOTE: the torus origin will not be changed if the new base plane is at another location.</para>
        /// </summary>
        public CcPlane BasePlane
        {
            get => (CcPlane)_placement;
            set
            {
                _placement = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Major radius of the Torus. This is the distance from the center of the torus to the middle of the tube.
        /// </summary>
        public double MajorRadius
        {
            get => _majorRadius;
            set
            {
                _majorRadius = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Minor radius of the Torus. This is the distance from the middle of the tube to the outside of the tube.
        /// </summary>
        public double MinorRadius
        {
            get => _minorRadius;
            set
            {
                _minorRadius = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the center point of the Torus (alias of the <see cref="CcLocalPlacement.Origin"/> property of the <see cref="Placement"/> object).
        /// </summary>
        public CcPoint3d Center
        {
            get => _placement._origin;
            set
            {
                _placement._origin = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets the Axis-Aligned Bounding Box Object of the Torus.
        /// </summary>
        public CcBoundingBox BoundingBox => GetBoundingBox();

        /// <summary>
        /// Gets a value indicating whether the object is Unset.
        /// </summary>
        public bool IsUnset => _placement.IsUnset && _majorRadius == CcMath.UnsetDouble && _minorRadius == CcMath.UnsetDouble;

        /// <summary>
        /// Gets a value indicating whether if the object is valid.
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

        /// <summary>
        /// Gets a value indicating whether the object needs to be validated before use.
        /// </summary>
        public bool NeedToValidate { get; private set; }

        #endregion

        #region Public Static Properties

        /// <summary>
        /// Return the unset instance of the <see cref="CcTorus"/> class.
        /// </summary>
        public static CcTorus Unset => new CcTorus(CcLocalPlacement.Unset, CcMath.UnsetDouble, CcMath.UnsetDouble);

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the Axis Aligned Bounding Box of the Torus. 
        /// </summary>
        public CcBoundingBox GetBoundingBox()
        {
            // If not valid return empty bbox
            if (IsValid == false)
                return CcBoundingBox.Empty;

            // Generate by using the bounding boxes of 3 cross circles.
            var bBox = BottomCircle().BoundingBox;
            bBox.Update(OuterCircle().BoundingBox);
            bBox.Update(TopCircle().BoundingBox);

            return bBox;
        }

        /// <summary>
        /// Returns the circle at the middle of the thickness of the torus. The circle will be at the bottom of the torus.
        /// </summary>
        public CcCircle BottomCircle()
        {
            if (IsValid == false)
                return CcCircle.Unset;

            var circle = new CcCircle(BasePlane, _majorRadius);
            CcVector3d translateVec = -_placement._zAxis * _minorRadius;
            circle.Translate(ref translateVec);

            return circle;
        }

        /// <summary>
        /// Returns the inner circle of the Torus.
        /// </summary>
        public CcCircle InnerCircle()
        {
            if (IsValid == false)
                return CcCircle.Unset;

            return new CcCircle(BasePlane, _majorRadius - _minorRadius);
        }

        /// <summary>
        /// Returns the Major circle of the Torus. This is the circle from the Plane and the <see cref="CcTorus.Center"/> and the Major Radius.
        /// </summary>
        public CcCircle MajorCircle()
        {
            if (IsValid == false)
                return CcCircle.Unset;

            return new CcCircle(BasePlane, _majorRadius);
        }

        /// <summary>
        /// Returns the outer circle of the Torus.
        /// </summary>
        public CcCircle OuterCircle()
        {
            if (IsValid == false)
                return CcCircle.Unset;

            return new CcCircle(BasePlane, _majorRadius + _minorRadius);
        }

        /// <summary>
        /// Returns the circle at the middle of the thickness of the torus. The circle will be at the top of the torus.
        /// </summary>
        public CcCircle TopCircle()
        {
            if (IsValid == false)
                return CcCircle.Unset;

            var circle = new CcCircle(BasePlane, _majorRadius);
            CcVector3d translateVec = _placement._zAxis * _minorRadius;
            circle.Translate(ref translateVec);

            return circle;
        }

        /// <summary>
        /// Returns the cross <see cref="CcCircle"/> from an angle in radians around the center of the <see cref="CcTorus"/>.
        /// </summary>
        /// <param name="angleRadians">The angle around the torus center between the <see cref="MajorCircle"/> and the requested <see cref="CcCircle"/>.</param>
        /// <returns>The cross <see cref="CcCircle"/>.</returns>
        public CcCircle CrossCircleAt(double angleRadians)
        {
            if (IsValid == false)
                return CcCircle.Unset;

            var point = PointAtMajorCircleAt(angleRadians);
            var vector = point - _placement.Origin;

            return new CcCircle(new CcPlane(point, vector, _placement._zAxis), _minorRadius);
        }

        /// <summary>
        /// Returns the normal vector located at a point at the cross circle of <see cref="CcTorus"/> at an angle in radians around the center of the <see cref="CcTorus"/> of the the <see cref="MajorCircle"/> and a second angle in radians around the center of the cross <see cref="CcCircle"/>.
        /// </summary>
        /// <param name="majorAngleRadians">The angle around the torus center between the <see cref="MajorCircle"/> and the requested cross <see cref="CcCircle"/>.</param>
        /// <param name="minorAngleRadians">The angle around the center of the cross <see cref="CcCircle"/>.</param>
        /// <returns>The normal vector located at a point at the cross circle of <see cref="CcTorus"/>.</returns>
        public CcVector3d NormalAt(double majorAngleRadians ,double minorAngleRadians)
        {
            if (IsValid == false)
                return CcVector3d.Unset;

            return CrossCircleAt(majorAngleRadians).NormalAt(minorAngleRadians);
        }

        /// <summary>
        /// Returns the point located at the cross circle of <see cref="CcTorus"/> at an angle in radians around the center of the <see cref="CcTorus"/> of the the <see cref="MajorCircle"/> and a second angle in radians around the center of the cross <see cref="CcCircle"/>.
        /// </summary>
        /// <param name="majorAngleRadians">The angle around the torus center between the <see cref="MajorCircle"/> and the requested cross <see cref="CcCircle"/>.</param>
        /// <param name="minorAngleRadians">The angle around the center of the cross <see cref="CcCircle"/>.</param>
        /// <returns>The <see cref="CcPoint3d"/> located at the cross circle of <see cref="CcTorus"/>.</returns>
        public CcPoint3d PointAt(double majorAngleRadians, double minorAngleRadians)
        {
            if (IsValid == false)
                return CcPoint3d.Unset;

            return CrossCircleAt(majorAngleRadians).PointAt(minorAngleRadians);
        }

        /// <summary>
        /// Returns a <see cref="CcPoint3d"/> at the <see cref="MajorCircle"/> from an angle in radians.
        /// </summary>
        /// <param name="angleRadians">The angle around the torus center between the <see cref="MajorCircle"/> and the requested <see cref="CcCircle"/>.</param>
        /// <returns>The point at an angle around the <see cref="MajorCircle"/>.</returns>
        public CcPoint3d PointAtMajorCircleAt(double angleRadians)
        {
            if (IsValid == false)
                return CcPoint3d.Unset;

            return _placement.ToWorld(_majorRadius * Math.Cos(angleRadians), _majorRadius * Math.Sin(angleRadians), 0);
        }
        #endregion

        #region Public Transformation Methods

        /// <summary>
        /// Move the current <see cref="CcTorus"/> to a new location.
        /// </summary>
        /// <param name="newCenter"> The new Center Point of the torus.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool MoveTo(CcPoint3d newCenter)
        {
            return _placement.MoveTo(newCenter);
        }

        /// <summary>
        /// Rotates the Torus by a given angle.
        /// </summary>
        /// <param name="angleRadians">Angle to rotate by in radians.</param>
        /// <param name="axisOfRotation"> Axis to rotate around.</param>
        /// <returns>True on success, false otherwise.</returns>
        public bool Rotate(double angleRadians, CcVector3d axisOfRotation)
        {
            return _placement.Rotate(angleRadians, axisOfRotation);
        }

        /// <summary>
        /// Rotates the Torus by a given angle around a given center of rotation.
        /// </summary>
        /// <param name="angleRadians">Angle to rotate by in radians.</param>
        /// <param name="axisOfRotation"> <see cref="CcVector3d"/> to rotate around.</param>
        /// <param name="centerOfRotation"> <see cref="CcPoint3d"/> to rotate around.</param>
        /// <returns>True on success, false otherwise.</returns>
        public bool Rotate(double angleRadians, CcVector3d axisOfRotation, CcPoint3d centerOfRotation)
        {
            return _placement.Rotate(angleRadians, axisOfRotation, centerOfRotation);
        }

        /// <summary>
        /// Translates the Torus by a given <see cref="CcVector3d"/> vector.
        /// </summary>
        /// <param name="delta"> <see cref="CcVector3d"/> to translate by.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool Translate(CcVector3d delta)
        {
            return _placement.Translate(delta);
        }

        /// <summary>
        /// Scales the Torus from the <see cref="Center"/> point by a scale factor.
        /// </summary>
        /// <param name="scale">The scale factor.</param>
        /// <returns>True of the scale value is valid, false otherwise.</returns>
        public bool Scale(double scale)
        {
            if (scale < CcSettings.ZeroTolerance) // if scale <= 0 return false
                return false;

            _majorRadius *= scale;
            _minorRadius *= scale;

            return true;
        }
        #endregion

        #region IEquality Methods
        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified
        /// <see cref="CcTorus"/> using the given epsilon as tolerance value.
        /// </summary>
        /// <param name="other">The <see cref="CcTorus"/> to compare with this instance.</param>
        public bool EpsilonEquals(CcTorus other)
        {
            return EpsilonEquals(other, CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Returns an indication whether this instance is equal to a specified
        /// <see cref="CcTorus"/> using the given epsilon as tolerance value.
        /// </summary>
        /// <param name="other">The <see cref="CcTorus"/> to compare with this instance.</param>
        /// <param name="tolerance">The tolerance to test.</param>
        public bool EpsilonEquals(CcTorus other, double tolerance)
        {
            return _placement.EpsilonEquals(other._placement, tolerance)
                && CcMath.EpsilonEquals(_majorRadius, other._majorRadius, tolerance)
                && CcMath.EpsilonEquals(_minorRadius, other._minorRadius, tolerance);
        }
        #endregion

        /// <summary>
        /// Validates the object.
        /// </summary>
        /// <returns>Returns <see langword="true"/> if valid, <see langword="false"/> otherwise.</returns>
        public bool GetIsValid()
        {
            if (CcSettings.IsValidPositiveDouble(_majorRadius) == false
                || CcSettings.IsValidPositiveDouble(_minorRadius) == false
                || _minorRadius >= _majorRadius)
                return false;

            return _placement.IsValid;
        }
    }
}
