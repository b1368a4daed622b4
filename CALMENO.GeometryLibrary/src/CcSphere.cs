using System;
using CALMENO.GeometryLibrary.Interfaces;
using CALMENO.GeometryLibrary.Rendering;
using OpenTK;
#if NETFRAMEWORK
#endif

namespace CALMENO.GeometryLibrary
{
    public struct CcSphere : IEpsilonEquatable<CcSphere>, IValidated
    {
        internal CcLocalPlacement _placement;
        internal double _radius;
        bool _isValid;

        public static implicit operator Rhino.Geometry.Sphere(CcSphere other)
            => new Rhino.Geometry.Sphere(other._placement, other._radius);

        public static implicit operator CcSphere(Rhino.Geometry.Sphere other)
            => new CcSphere((CcPlane)other.EquatorialPlane, other.Radius);

        #region Factory methods ------------------------           
        /// <summary>
        /// Cobuilds a sphere with center at the world origin. 
        /// </summary>
        /// <param name="radius"></param>
        public CcSphere(double radius)
        {
            _placement = CcLocalPlacement.World;
            _radius = radius;
            _isValid = false;
            NeedToValidate = true;

        }

        /// <summary>
        /// Cobuilds a sphere with parallel to the world xy Plane.
        /// </summary>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        public CcSphere(CcPoint3d center, double radius)
        {
            _placement = CcLocalPlacement.World;
            _placement.Origin = center;
            _radius = radius;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcSphere(CcPlane equatorialPlane, double radius)
        {
            _placement = equatorialPlane;
            _radius = radius;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Cobuilds a sphere with a  given CcPlane for its cross-sections (section circles) and a given euclidean distance for vertical distances.
        /// </summary>
        /// <param name="referencePlane"></param>
        /// <param name="center"></param>
        /// <param name="radius"></param>
        public CcSphere(CcPlane referencePlane, CcPoint3d center, double radius)
        {
            _placement = referencePlane;
            _placement._origin = center;
            _radius = radius;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Cobuilds a sphere with a  given CcPlane for its cross-sections (section circles) and a given euclidean distance for vertical distances.
        /// </summary>
        /// <param name="placement">The placement of the sphere.</param>
        /// <param name="radius"></param>
        public CcSphere(CcLocalPlacement placement, double radius)
        {
            _placement = placement;
            _radius = radius;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Cobuilds a sphere given its equatorial circle. 
        /// </summary>
        /// <param name="equatorialCircle"></param>
        public CcSphere(CcCircle equatorialCircle)
        {
            _placement = equatorialCircle._plane;
            _radius = equatorialCircle._radius;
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
        public CcPlane EquatorialPlane
        {
            get => _placement;
            set
            {
                _placement = value;
                NeedToValidate = true;
            }
        }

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

        public double Diameter
        {
            get => 2 * _radius;
            set
            {
                _radius = value * 0.5;
                NeedToValidate = true;
            }

        }

        public CcPoint3d NorthPole => PointAt(0, CcAngle.Deg90);

        public CcPoint3d SouthPole => PointAt(0, -CcAngle.Deg90);

        public bool IsUnset => _placement.IsUnset && Radius == CcMath.UnsetDouble;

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

        /// <summary>
        /// Gets the axis-aligned bounding box of the region.
        /// </summary>
        public CcBoundingBox BoundingBox
        {
            get
            {
                if (!IsValid)
                    return CcBoundingBox.Empty;
                else
                    return new CcBoundingBox(_placement._origin - new CcVector3d(_radius, _radius, _radius),
                                             _placement._origin + new CcVector3d(_radius, _radius, _radius));
            }
        }

        // STRUCT PROPERTIES 
        public static CcSphere Unset => new CcSphere(CcLocalPlacement.Unset, CcMath.UnsetDouble);

        #endregion Public Properties


        #region Public Methods ------------------------   


        /// <summary>
        /// Cobuilds a circular cross-section section of the sphere on a given latitude, given in radians.
        /// </summary>
        /// <param name="radians">Latitude of the circle in radians.</param>
        /// <returns></returns>
        public CcCircle CircleAtLatitudeRadians(double radians)
        {
            var p0 = PointAt(0, radians);
            var p1 = PointAt(CcAngle.Deg90, radians);
            var p2 = PointAt(CcAngle.PI, radians);
            return new CcCircle(p0, p1, p2);
        }

        /// <summary>
        /// Cobuilds a circular cross-section section of the sphere on a given latitude, given in degrees.
        /// </summary>
        /// <param name="degrees">Latitude of the circle in degrees.</param>
        /// <returns></returns>
        public CcCircle CircleAtLatitudeDegrees(double degrees)
            => CircleAtLatitudeRadians(CcAngle.ToRadians(degrees));


        /// <summary>
        /// Cobuilds a great circle through the poles at a given longitude on the sphere.
        /// </summary>
        /// <param name="radians">Longitude angle of the circle in radians.</param>
        /// <returns></returns>
        public CcCircle CircleAtLongitudeRadians(double radians)
        {
            var p0 = PointAt(radians, 0);
            var p1 = PointAt(radians + CcAngle.PI, 0);
            return new CcCircle(p0, NorthPole, p1);
        }

        /// <summary>
        /// Cobuilds a great circle through the poles at a given longitude on the sphere.
        /// </summary>
        /// <param name="degrees">Longitude angle of the circle in degrees.</param>
        /// <returns></returns>        
        public CcCircle CircleAtLongitudeDegrees(double degrees)
            => CircleAtLongitudeRadians(CcAngle.ToRadians(degrees));

        /// <summary>
        /// Returns a 3d euclidean point along the surface of the sphere, with respect to some given longitude and latitude located angles, both in radians.
        /// </summary>
        /// <param name="longitudeRadians">Spherical angle in radians defined by rotation around the spheres z-axis, 
        /// inflecting normal deviation in respect to this spheres equator, rotating in its placements xy-plane</param>
        /// <param name="latitudeRadians">Spherical angle in radians defined by rotation around the spheres x-axis, 
        /// inflecting normal deviation in respect to itself, rotating in its placements yz-plane</param>
        /// <returns></returns>
        public CcPoint3d PointAt(double longitudeRadians, double latitudeRadians)
            => (_radius * NormalAt(longitudeRadians, latitudeRadians)) + _placement._origin;

        /// <summary>
        /// Returns a normalized spherical pointing vector with respect to some given longitude and latitude located angles, both in radians.
        /// </summary>
        /// <param name="longitudeRadians">Spherical angle in radians defined by rotation around the spheres z-axis, 
        /// inflecting normal deviation in respect to this spheres equator, rotating in its placements xy-plane</param>
        /// <param name="latitudeRadians">Spherical angle in radians defined by rotation around the spheres x-axis, 
        /// inflecting normal deviation in respect to itself, rotating in its placements yz-plane</param>
        /// <returns></returns>
        public CcVector3d NormalAt(double longitudeRadians, double latitudeRadians)
        {
            // (Q.z) ^= (sinT * OA_vec + cosT * OP_vec)
            return (Math.Cos(latitudeRadians) * (Math.Cos(longitudeRadians) * _placement._xAxis + Math.Sin(longitudeRadians) * _placement._yAxis)
                      + Math.Sin(latitudeRadians) * _placement._zAxis).ToUnitVector();
        }

        /// <summary>
        /// Projects a given 3d point to the surface of this sphere.
        /// </summary>
        /// <param name="testPoint"></param>
        /// <returns></returns>
        public CcPoint3d ClosestPoint(CcPoint3d testPoint)
        {
            // PQ_vec := normalized(P - O) ; where P := The given point, O := The spheres center point, Q := projected point
            var PQ_vec = (testPoint - _placement._origin).ToUnitVector();
            // OQ_vec := r + (PQ_vec) ; where r := The spheres radius
            return _placement._origin + _radius * PQ_vec;
        }

        /// <summary>
        /// Solves the spheres point parameters for the given the test points shortest projection to its surface.
        /// </summary>
        /// <param name="testPoint">The test point to query</param>
        /// <param name="longitudeRadians"> Out angle in radians related to the spheres xy-plane</param>
        /// <param name="latitudeRadians">Out angle in radians related to the spheres yz-plane</param>
        /// <returns>True if solved; false otherwise</returns>
        public bool ClosestParameters(CcPoint3d testPoint, out double longitudeRadians, out double latitudeRadians)
        {
            longitudeRadians = 0;
            latitudeRadians = 0;

            if (!IsValid || !testPoint.IsValid) return false;

            if (testPoint == _placement.Origin) return false;

            // q := point projected to circles plane
            bool hasSol = EquatorialPlane.ClosestParameters(testPoint, out double x_para, out double y_para);
            if (!hasSol) return false;

            // q := point projected to circles z-axis ||z|| = euclidean dist between projected point q and plane
            double z_para = EquatorialPlane.DistanceTo(testPoint);

            // Project p on centered circle           
            // p == lcs-origin -> check extreme case p0 == polar-axis[z] --> p0 := pole-point
            if (Math.Abs(x_para) < 1e-64 && Math.Abs(y_para) < 1e-64)
            {
                if (z_para >= 0)
                    latitudeRadians = CcAngle.Deg90;

                else // p0 == south-pole 
                    latitudeRadians = -CcAngle.Deg90;
                return true;
            }

            // Angle along x-axis := atan2(y_coord, x_coord); Range -> [-PI...PI]
            longitudeRadians = Math.Atan2(y_para, x_para);
            // Normalize angle range
            if (longitudeRadians < 0)
                longitudeRadians = CcAngle.DoublePI + longitudeRadians;


            // Get angle deviation from polar axis. 
            // x_para and y1_para are equal to, no deviation in latitude
            if (z_para > 1e-64)
                latitudeRadians = CcAngle.Deg90 - CcVector3d.Angle(_placement._zAxis, (testPoint - _placement._origin));
            else if (z_para < -1e-64)
                latitudeRadians = -CcAngle.Deg90 + CcVector3d.Angle(-_placement._zAxis, (testPoint - _placement._origin));

            return true;
        }

        public bool MoveTo(CcPoint3d newCenter) => _placement.MoveTo(newCenter);
        public bool Rotate(double angleRadians, CcVector3d axisOfRotation) => _placement.Rotate(angleRadians, axisOfRotation);
        public bool Rotate(double angleRadians, CcVector3d axisOfRotation, CcPoint3d centerOfRotation)
            => _placement.Rotate(angleRadians, axisOfRotation, centerOfRotation);
        public bool Translate(CcVector3d delta) => _placement.Translate(delta);

        public bool Scale(double scale)
        {
            if (scale < CcSettings.ZeroTolerance) return false;

            _radius *= scale;
            return true;
        }

        public bool EpsilonEquals(CcSphere other) => EpsilonEquals(other, CcSettings.ZeroTolerance);
        public bool EpsilonEquals(CcSphere other, double tolerance)
              => _placement.EpsilonEquals(other._placement, tolerance) && CcMath.EpsilonEquals(_radius, other._radius, tolerance);

        public bool GetIsValid() => _placement.IsValid && CcSettings.IsValidPositiveDouble(_radius);


        #endregion Public Methods
    }
}
