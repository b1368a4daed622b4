/*
 * Models a right circular cone as a local placement whose origin is the base centre and whose Z
 * axis points to the apex, plus a base radius and a height. Constructors and setters flag
 * NeedToValidate, and IsValid lazily caches GetIsValid; the radius, circle, line, point and normal
 * queries check IsValid first and return unset values for an invalid cone. Sections shrink the
 * radius linearly from its base value at height 0 to zero at the apex. Implicit conversions move
 * to and from Rhino's Cone, flipping the plane so that the two orientations agree.
 */
using System;
using CALMENO.GeometryLibrary.Interfaces;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    public struct CcCone : IEpsilonEquatable<CcCone>, IValidated
    {
        internal CcLocalPlacement _placement;
        internal double _radius;
        internal double _height;
        bool _isValid;

        /// <summary>
        /// Rhino's cone plane is built at the apex with the Y axis negated, which reverses its
        /// normal (X × −Y = −Z), so the height runs from the apex back down to this cone's base
        /// centre.
        /// </summary>
        public static implicit operator Cone(CcCone other)
        {
            return new Cone(
                new Plane((Point3d)other.Apex, (Vector3d)other._placement._xAxis, -(Vector3d)other._placement._yAxis), other._height,
                other._radius);
        }

        /// <summary>
        /// A positive Rhino height gets its plane's Y axis negated so the normal points from base
        /// to apex as this cone's Z axis does; the base point becomes the origin and the height is
        /// made positive.
        /// </summary>
        public static implicit operator CcCone(Cone other)
        {
            Plane plane = other.Plane;
            if (other.Height > 0) { plane = new Plane(plane.Origin, plane.XAxis, -plane.YAxis); }
            return new CcCone((CcPlane) plane, (CcPoint3d) other.BasePoint, other.Radius, Math.Abs(other.Height));
        }

        /// <summary>
        /// Base lies on the WorldXY plane and is centred at that plane's origin.
        /// </summary>
        public CcCone(double radius, double height)
        {
            _placement = CcPlane.WorldXY;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCone(CcPlane plane, double radius, double height)
        {
            _placement = plane;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCone(CcPoint3d origin, double radius, double height)
        {
            _placement = CcLocalPlacement.World;
            _placement._origin = origin;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCone(CcPlane referencePlane, CcPoint3d origin, double radius, double height)
        {
            _placement = referencePlane;
            _placement._origin = origin;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// The circle's plane and radius become the base, and the cone rises along that placement's
        /// Z axis.
        /// </summary>
        public CcCone(CcCircle circle, double height)
        {
            _placement = circle._plane;
            _radius = circle._radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcCone(CcLocalPlacement placement, double radius, double height)
        {
            _placement = placement;
            _radius = radius;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcLocalPlacement Placement
        {
            get => _placement;
            set
            {
                _placement = value;
                NeedToValidate = true;
            }
        }

        public double Radius
        {
            get => _radius;
            set
            {
                _radius = value;
                NeedToValidate = true;
            }
        }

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

        /// <summary>
        /// Full opening angle at the apex, twice TopAngle; a radius equal to the height gives π/2.
        /// </summary>
        public double Aperture => 2.0 * TopAngle;

        public CcPoint3d Apex => _placement._origin + _placement._zAxis * _height;

        public CcVector3d Axis => _placement._zAxis;

        /// <summary>
        /// Angle between the base and a slant line, atan(h/r), the complement of TopAngle; radius 1
        /// and height √3 give π/3 here and π/6 for TopAngle.
        /// </summary>
        public double BaseAngle => Math.Atan2(_height, _radius);

        public CcPoint3d BaseCenter => _placement._origin;

        public CcCircle BaseCircle => new CcCircle(_placement, _radius);

        /// <summary>
        /// The solid cone's centroid lies a quarter of the height above the base, e.g. 2 units up
        /// for height 8.
        /// </summary>
        public CcPoint3d Centroid => _placement._origin + (_placement._zAxis * _height / 4);

        /// <summary>
        /// Length of a slant line from the base rim to the apex, e.g. 5 for radius 3 and height 4.
        /// </summary>
        public double SlantHeight => Math.Sqrt(_radius * _radius + _height * _height);

        public double TopAngle => Math.Atan2(_radius, _height);

        /// <summary>
        /// The base circle's box widened to take in the apex covers the whole cone, because every
        /// other point lies on a segment between the rim and the apex.
        /// </summary>
        public CcBoundingBox BoundingBox
        {
            get
            {
                CcBoundingBox baseBBox = BaseCircle.BoundingBox;
                CcPoint3d apex = _placement.ToWorld(0, 0, _height);
                baseBBox.Update(apex);
                return baseBBox;
            }
        }

        /// <summary>
        /// True only when the placement, radius and height all hold the unset marker, as Unset sets
        /// them.
        /// </summary>
        public bool IsUnset => _placement.IsUnset
                               && _radius == CcMath.UnsetDouble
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
        
        public static CcCone Unset => new CcCone(CcPlane.Unset, CcMath.UnsetDouble, CcMath.UnsetDouble);

        /// <summary>
        /// With normalized true the parameter is a fraction of the height, otherwise an absolute
        /// height. Radius 2, height 4 and normalized 0.5 give height 2 and radius 2·(4−2)/4 = 1.
        /// Out-of-range parameters are not clamped, unlike in PointAt.
        /// </summary>
        public double RadiusAt(double parameter, bool normalized)
        {
            if (!IsValid) { return CcMath.UnsetDouble;}
            double heightParameter = normalized ? _height * parameter : parameter;
            return _radius * (_height - heightParameter) / _height;
        }

        /// <summary>
        /// Same interpolation as RadiusAt; the placement is then shifted along its Z axis by the
        /// section height, so the circle keeps the base's axes at that level.
        /// </summary>
        public CcCircle CircleAt(double parameter, bool normalized)
        {
            if (!IsValid) { return CcCircle.Unset;}
            double heightParameter = normalized ? _height * parameter : parameter;
            double radiusAtHeight = _radius * (_height - heightParameter) / _height;

            CcLocalPlacement placement = _placement;
            placement.Translate(_placement._zAxis * heightParameter);

            return new CcCircle(placement, radiusAtHeight);
        }

        /// <summary>
        /// Segment from the base rim point at the given angle, measured in the local XY plane from
        /// X toward Y, up to the apex.
        /// </summary>
        public CcLineSegment LineAt(double angleRadians)
        {
            if (!IsValid) { return CcLineSegment.Unset;}
            return new CcLineSegment(_placement.ToWorld( _radius * Math.Cos(angleRadians), _radius * Math.Sin(angleRadians), 0), Apex);
        }

        /// <summary>
        /// A height exactly equal to the cone height returns the apex, and heights below 0 or above
        /// it give Unset. Otherwise the point sits at local (cos·r′, sin·r′, height), where r′ is
        /// the reduced radius; radius 2, height 4, angle 0 and absolute height 1 give local (1.5,
        /// 0, 1).
        /// </summary>
        public CcPoint3d PointAt(double angleRadians, double heightParameter, bool normalized)
        {
            if (!IsValid) { return CcPoint3d.Unset;}
            double height = normalized ? _height * heightParameter : heightParameter;

            if (height == _height) { return Apex; }
            if (height > _height || height < 0) { return CcPoint3d.Unset;}
            
            double radius = _radius * (_height - height) / _height;
            return _placement.ToWorld(new CcPoint3d(Math.Cos(angleRadians) * radius, Math.Sin(angleRadians) * radius, height));
        }

        /// <summary>
        /// Outward surface normal along the slant line at the given angle. The local direction
        /// (cos, sin, r/h) tilts the radial direction up by the side's slope and is the same at
        /// every height; a radius equal to the height leans it 45° above the base. Subtracting the
        /// origin turns the world point back into a direction before it is normalised.
        /// </summary>
        public CcVector3d NormalAt(double angleRadians)
        {
            if (!IsValid) { return CcVector3d.Unset; }
            var point = _placement.ToWorld(Math.Cos(angleRadians), Math.Sin(angleRadians), _radius / _height);
            CcVector3d normal = point - _placement._origin;
            return normal.ToUnitVector();
        }
        
        
        public bool MoveTo(CcPoint3d newOrigin) => _placement.MoveTo(newOrigin);

        public bool Rotate(double angle, CcVector3d axis) => _placement.Rotate(angle, axis);

        public bool Rotate(double angle, CcVector3d axis, CcPoint3d point)
            => _placement.Rotate(angle, axis, point);

        /// <summary>
        /// Factors below ZeroTolerance are refused; otherwise the radius and height scale together
        /// about the base centre and true is returned.
        /// </summary>
        public bool Scale(double scale)
        {
            if (scale < CcSettings.ZeroTolerance) { return false; }
            _radius *= scale;
            _height *= scale;
            return true;
        }

        public bool Translate(CcVector3d delta) => _placement.Translate(delta);

        public bool EpsilonEquals(CcCone other) => EpsilonEquals(other, CcSettings.ZeroTolerance);

        /// <summary>
        /// Invalid cones never compare equal; otherwise the placement, radius and height must match
        /// within the tolerance.
        /// </summary>
        public bool EpsilonEquals(CcCone other, double tolerance)
        {
            if (!IsValid || !other.IsValid) {return false;}
            return _placement.EpsilonEquals(other._placement, tolerance)
                   && _radius.EpsilonEquals(other._radius, tolerance)
                   && _height.EpsilonEquals(other._height, tolerance);
        }

        /// <summary>
        /// Uncached check behind IsValid: a valid placement, with the radius and height each
        /// passing IsValidPositiveDouble.
        /// </summary>
        public bool GetIsValid()
        {
            return _placement.IsValid
                   && _radius.IsValidPositiveDouble()
                   && _height.IsValidPositiveDouble();
        }
    }
}
