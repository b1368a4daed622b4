using CALMENO.GeometryLibrary.Interfaces;
using CALMENO.GeometryLibrary.Rendering;
using System;
using System.Linq;
#if NETFRAMEWORK
#endif

namespace CALMENO.GeometryLibrary
{
    public struct CcCylinder : IEpsilonEquatable<CcCylinder>, IValidated
    {
        internal CcLocalPlacement _placement;
        internal double _radius;
        internal double _height;
        bool _isValid;

        public static implicit operator Rhino.Geometry.Cylinder(CcCylinder other)
            => new Rhino.Geometry.Cylinder(other.BaseCircle, other._height);

        public static implicit operator CcCylinder(Rhino.Geometry.Cylinder other)
            => new CcCylinder(other.CircleAt(other.Height1), other.TotalHeight);

        #region Public Factory methods ------------------------           
        /// <summary>
        /// Cobuilds a cylinder with world plane set.
        /// </summary>        
        public CcCylinder(double radius, double height)
        {
            _placement = CcLocalPlacement.World;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;

        }

        public CcCylinder(CcPlane plane, double radius, double height)
        {
            _placement = plane;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Cobuilds a cylinder on world plane base.
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="radius"></param>
        /// <param name="height"></param>
        public CcCylinder(CcPoint3d origin, double radius, double height)
        {
            _placement = CcLocalPlacement.World;
            _placement._origin = origin;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }


        /// <summary>
        /// Cobuilds a cylinder: Euclidean reference plane, Euclidean distance to its reference plane.
        /// </summary>
        /// <param name="referencePlane"></param>
        /// <param name="origin"></param>
        /// <param name="radius"></param>
        /// <param name="height"></param>
        public CcCylinder(CcPlane referencePlane, CcPoint3d origin, double radius, double height)
        {
            _placement = referencePlane;
            _placement._origin = origin;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Cobuilds a cylinder of zero height from an existing circle.
        /// </summary>
        /// <param name="circle"></param>
        public CcCylinder(CcCircle circle)
        {
            _placement = circle._plane;
            _radius = circle._radius;
            _height = 0;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Cobuilds a cylinder from an existing circle, cylindrically set up along its circles normal.
        /// </summary>
        /// <param name="circle"></param>
        /// <param name="height"></param>
        public CcCylinder(CcCircle circle, double height)
        {
            _placement = circle._plane;
            _radius = circle._radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCylinder(CcLocalPlacement placement, double radius, double height)
        {
            _placement = placement;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }
        #endregion Factory methods 


        #region Public Properties ------------------------           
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
        /// Gets or sets the Radius of this circle
        /// </summary>
        public double Radius
        {
            get => _radius;
            set
            {
                _radius = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the euclidean distance between this cylinders center circles position.
        /// </summary>
        public double Height
        {
            get => _height;
            set
            {
                _height = value;
                NeedToValidate = true;
            }
        }

        public CcPoint3d Origin
        {
            get => _placement._origin;
            set
            {
                _placement._origin = value;
                NeedToValidate = true;
            }
        }

        public CcVector3d Axis
        {
            get => _placement._zAxis;
        }

        /// <summary>
        /// Gets whether this cylinder has a positive height.
        /// </summary>
        public bool IsFinite => _height > 0;

        public CcPoint3d BaseCenter => _placement._origin;
        public CcPoint3d TopCenter => _placement._origin + _placement._zAxis * _height;
        public CcCircle BaseCircle => new CcCircle(_placement, _radius);
        public CcCircle TopCircle
        {
            get
            {
                var circle = new CcCircle(_placement, _radius);
                var delta = _placement._zAxis * _height;
                circle.Translate(ref delta);
                return circle;
            }
        }


        /// <summary>
        /// Returns the center point of this cylinders axis, halfway between its base and top center.
        /// </summary>
        public CcPoint3d Centroid => _placement._origin + _placement._zAxis * _height / 2;

        /// <summary>
        /// Gets the axis-aligned bounding box of the region.
        /// </summary>
        public CcBoundingBox BoundingBox
        {
            get
            {
                var bbox = BaseCircle.BoundingBox;
                bbox.Update(TopCircle.BoundingBox);
                return bbox;
            }
        }

        // STRUCT PROPS 
        public bool IsUnset => _placement.IsUnset && _radius == CcMath.UnsetDouble
                               && _height == CcMath.UnsetDouble;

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

        public static CcCylinder Unset => new CcCylinder(CcPlane.Unset, CcMath.UnsetDouble, CcMath.UnsetDouble);

        #endregion Public Properties 

        #region Public Methods ------------------------           


        /// <summary>
        /// Returns a new circle placed on cylinders circle plane,
        /// translated by a parameter along the planes normal. If normalized is false, the new circles
        /// translation factor equals the parameter itself. Otherwise, if true, the parameter
        /// will be multiplied by this cylinders height.
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="normalized"></param>
        /// <returns></returns>
        public CcCircle CircleAt(double parameter, bool normalized)
        {
            if (!IsValid) return CcCircle.Unset;
            var circle = BaseCircle;

            if (parameter != 0)
            {
                double para = normalized ? _height * parameter : parameter;
                var delta = circle._plane._zAxis * para;
                circle.Translate(ref delta);
            }
            return circle;
        }

        /// <summary>
        /// Returns a line placed on the same plane as this cylinder's base plane is placed,
        /// rotated by the parameter angle and extruded along the normal vector.
        /// </summary>
        /// <param name="angleRadians"></param>
        /// <returns></returns>
        public CcLineSegment LineAt(double angleRadians)
        {
            if (!IsValid) return CcLineSegment.Unset;
            var p0 = _placement.ToWorld(_radius * Math.Cos(angleRadians), _radius * Math.Sin(angleRadians), 0);
            var p1 = p0 + _placement._zAxis * _height;
            return new CcLineSegment(p0, p1);
        }

        public CcVector3d NormalAt(double angleRadians)
        {
            if (!IsValid) return CcVector3d.Unset;
            return (Math.Cos(angleRadians) * _placement._xAxis + Math.Sin(angleRadians) * _placement._yAxis).ToUnitVector();
        }


        /// <summary>
        /// Returns a world point on the cylinders surface from a given angle and height parameter.
        /// If normalized is true, the height parameter is multiplied by this cylinders height.
        /// </summary>
        /// <param name="angleRadians"></param>
        /// <param name="heightParameter"></param>
        /// <param name="normalized"></param>
        /// <returns></returns>
        public CcPoint3d PointAt(double angleRadians, double heightParameter, bool normalized)
        {
            if (!IsValid) return CcPoint3d.Unset;
            double z = normalized ? _height * heightParameter : heightParameter;
            var planeCs = new CcPoint3d(Math.Cos(angleRadians) * _radius, Math.Sin(angleRadians) * _radius, z);
            return _placement.ToWorld(planeCs);
        }

        public bool MoveTo(CcPoint3d newOrigin) => _placement.MoveTo(newOrigin);
        public bool Rotate(double angle, CcVector3d axis) => _placement.Rotate(angle, axis);
        public bool Rotate(double angle, CcVector3d axis, CcPoint3d point) => _placement.Rotate(angle, axis, point);
        public bool Scale(double scale)
        {
            if (scale < CcSettings.ZeroTolerance) return false;
            _radius *= scale;
            _height *= scale;
            NeedToValidate = true;
            return IsValid;
        }

        public bool Translate(CcVector3d delta) => _placement.Translate(delta);

        public bool EpsilonEquals(CcCylinder other) => EpsilonEquals(other, CcSettings.ZeroTolerance);
        public bool EpsilonEquals(CcCylinder other, double tolerance)
        {
            if (!IsValid || !other.IsValid) return false;

            return _placement.EpsilonEquals(other._placement, tolerance) && CcMath.EpsilonEquals(_radius, other._radius, tolerance) && 
                   CcMath.EpsilonEquals(_height, other._height, tolerance);
        }

        public bool GetIsValid() => _placement.IsValid && CcSettings.IsValidPositiveDouble(_radius) && _height >= 0;

        #endregion Public Methods
    }
}
