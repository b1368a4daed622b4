/*
 * Models a pyramid whose rectangular base lies in the placement's local XY plane, starting at the
 * origin corner, with the apex above the base centre at the given height. Constructors and setters
 * flag NeedToValidate, and IsValid lazily caches GetIsValid; the corner, edge, normal and section
 * queries check it first and return null or Unset when the pyramid is invalid. GetCorners fixes
 * the vertex numbering that the edge list and the bounding box build on. Move, rotate and
 * translate act only on the placement.
 */
using System;
using CALMENO.GeometryLibrary.Interfaces;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    public struct CcPyramid : IEpsilonEquatable<CcPyramid>, IValidated
    {
        /// <summary>
        /// Local frame whose origin is a base corner; the apex stands over local (X/2, Y/2).
        /// </summary>
        internal CcLocalPlacement _placement;
        internal double _lengthX;
        internal double _lengthY;
        internal double _height;
        bool _isValid;

        /// <summary>
        /// Square base with equal X and Y edges; like every constructor, nothing is checked until
        /// IsValid is read.
        /// </summary>
        public CcPyramid(double baseEdgeLength, double height)
        {
            _placement = CcLocalPlacement.World;
            _lengthX = baseEdgeLength;
            _lengthY = baseEdgeLength;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcPyramid(CcPlane plane, double baseEdgeLength, double height)
        {
            _placement = plane;
            _lengthX = baseEdgeLength;
            _lengthY = baseEdgeLength;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcPyramid(CcPoint3d origin, double baseEdgeLength, double height)
        {
            _placement = CcLocalPlacement.World;
            _placement._origin = origin;
            _lengthX = baseEdgeLength;
            _lengthY = baseEdgeLength;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// The reference plane gives the axes, and its origin is replaced by the given base corner.
        /// </summary>
        public CcPyramid(CcPlane referencePlane, CcPoint3d origin, double baseEdgeLength, double height)
        {
            _placement = referencePlane;
            _placement._origin = origin;
            _lengthX = baseEdgeLength;
            _lengthY = baseEdgeLength;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcPyramid(CcLocalPlacement placement, double baseEdgeLength, double height)
        {
            _placement = placement;
            _lengthX = baseEdgeLength;
            _lengthY = baseEdgeLength;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcPyramid(double lengthX, double lengthY, double height)
        {
            _placement = CcLocalPlacement.World;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcPyramid(CcPlane plane, double lengthX, double lengthY, double height)
        {
            _placement = plane;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcPyramid(CcPoint3d origin, double lengthX, double lengthY, double height)
        {
            _placement = CcLocalPlacement.World;
            _placement._origin = origin;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcPyramid(CcPlane referencePlane, CcPoint3d origin, double lengthX, double lengthY, double height)
        {
            _placement = referencePlane;
            _placement._origin = origin;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcPyramid(CcLocalPlacement placement, double lengthX, double lengthY, double height)
        {
            _placement = placement;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }
        
        /// <summary>
        /// The rectangle's plane, width and height become the placement and the base's X and Y
        /// lengths, and the pyramid rises along that placement's Z axis.
        /// </summary>
        public CcPyramid(CcRectangle rectangle, double height)
        {
            _placement = rectangle._plane;
            _lengthX = rectangle._width;
            _lengthY = rectangle._height;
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

        public double LengthX
        {
            get => _lengthX;
            set
            {
                _lengthX = value;
                NeedToValidate = true;
            }
        }

        public double LengthY
        {
            get => _lengthY;
            set
            {
                _lengthY = value;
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
        /// Apex straight above the base centre at local (X/2, Y/2, height); these derived points
        /// are not gated by IsValid.
        /// </summary>
        public CcPoint3d Apex => _placement.ToWorld(_lengthX / 2, _lengthY / 2, _height);

        public CcVector3d Axis => _placement._zAxis;

        public CcPoint3d BaseCenter => _placement.ToWorld(_lengthX / 2, _lengthY / 2, 0);

        public CcRectangle BaseRectangle => new CcRectangle(_placement, _lengthX, _lengthY);

        /// <summary>
        /// The solid's centroid is a quarter of the height above the base centre, e.g. local (1, 2,
        /// 2) for a 2×4 base and height 8.
        /// </summary>
        public CcPoint3d Centroid => _placement.ToWorld(_lengthX / 2, _lengthY / 2, _height / 4);

        /// <summary>
        /// Distance from the base centre to a base corner, half the base diagonal: a 6×8 base gives
        /// √(9+16) = 5.
        /// </summary>
        public double Circumradius
        {
            get
            {
                var a = _lengthY / 2;
                var b = _lengthX / 2;

                return Math.Sqrt(b * b + a * a);
            }
        }

        /// <summary>
        /// The base counts as square when its two lengths differ by at most ZeroTolerance.
        /// </summary>
        public bool IsSquare => Math.Abs(_lengthX - _lengthY) <=
        
                                CcSettings.ZeroTolerance;
        

        /// <summary>
        /// The five corners from GetCorners enclose the whole pyramid; an invalid pyramid yields
        /// CcBoundingBox.Empty.
        /// </summary>
        public CcBoundingBox BoundingBox
        {
            get
            {
                CcPoint3d[] corners = GetCorners();
                if (corners == null) { return CcBoundingBox.Empty;}
                return new CcBoundingBox(corners);
            }
        }

        /// <summary>
        /// True only when the placement and all three dimensions carry the unset marker, as Unset
        /// sets them through the single-edge constructor.
        /// </summary>
        public bool IsUnset => _placement.IsUnset
                               && _lengthX == CcMath.UnsetDouble
                               && _lengthY == CcMath.UnsetDouble
                               && _height == CcMath.UnsetDouble; 

        /// <summary>
        /// Re-runs GetIsValid only after a change flagged NeedToValidate, then caches the answer.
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
        
        public static CcPyramid Unset => new CcPyramid(CcLocalPlacement.Unset, CcMath.UnsetDouble, CcMath.UnsetDouble);

        /// <summary>
        /// Indices 0-3 walk the base from the origin along local X and then Y, and index 4 is the
        /// apex; GetEdges and BoundingBox depend on this order. Returns null for an invalid
        /// pyramid.
        /// </summary>
        public CcPoint3d[] GetCorners()
        {
            if (!IsValid) { return null; }
            return new[]
            {
                _placement._origin,
                _placement.ToWorld(_lengthX, 0, 0),
                _placement.ToWorld(_lengthX, _lengthY, 0),
                _placement.ToWorld(0, _lengthY, 0),
                _placement.ToWorld(_lengthX / 2, _lengthY / 2, _height)
            };
        }

        /// <summary>
        /// Eight segments: the base loop 0-1-2-3, then one lateral edge from each base corner to
        /// the apex at index 4.
        /// </summary>
        public CcLineSegment[] GetEdges()
        {
            if (!IsValid) { return null; }
            var corners = GetCorners();
            if (corners == null) { return null; }

            return new[]
            {
                new CcLineSegment(corners[0], corners[1]),
                new CcLineSegment(corners[1], corners[2]),
                new CcLineSegment(corners[2], corners[3]),
                new CcLineSegment(corners[3], corners[0]),
                // Edges
                new CcLineSegment(corners[0], corners[4]),
                new CcLineSegment(corners[1], corners[4]),
                new CcLineSegment(corners[2], corners[4]),
                new CcLineSegment(corners[3], corners[4])
            };
        }

        /// <summary>
        /// Outward normals of the four sloped faces, in the order of the faces on the −Y, +X, +Y
        /// and −X sides of the base. Each normal starts as that side's horizontal outward axis and
        /// is rotated about the direction of the matching base edge by atan2(half base length,
        /// height), the angle between a face normal and the base plane; a 2×2 base with height 1
        /// gives 45°.
        /// </summary>
        public CcVector3d[] GetFaceNormals()
        {
            if (!IsValid) { return null; }
            double angleX = Math.Atan2(_lengthX / 2, _height);
            double angleY = Math.Atan2(_lengthY / 2, _height);

            var n1 = -_placement._yAxis;
            n1.Rotate(angleY, -_placement._xAxis);

            var n2 = _placement._xAxis;
            n2.Rotate(angleX, -_placement._yAxis);

            var n3 = _placement._yAxis;
            n3.Rotate(angleY, _placement._xAxis);

            var n4 = -_placement._xAxis;
            n4.Rotate(angleX, _placement._yAxis);
            

            return new CcVector3d[] {n1,n2,n3,n4};
        }

        /// <summary>
        /// Horizontal section at a height, taken as a fraction of the height when normalized and as
        /// an absolute height otherwise. For a 4×2 base, height 2 and absolute 1, the insets are 1
        /// and 0.5, giving a 2×1 section. Heights beyond the apex give negative lengths, and
        /// anything CcRectangle rejects comes back as Unset.
        /// </summary>
        public CcRectangle RectangleAt(double parameter, bool normalized)
        {
            if (!IsValid) { return CcRectangle.Unset;}
            double heightParameter = normalized ? _height * parameter : parameter;

            // Similar triangles give the inset on each side at height
            double halfLengthX = 0.5 * heightParameter * _lengthX / _height;
            double halfLengthY = 0.5 * heightParameter * _lengthY / _height;

            // Rectangle dimensions
            double rectangleLengthX = _lengthX - 2 * halfLengthX;
            double rectangleLengthY = _lengthY - 2 * halfLengthY;

            // This point lies at the section's inset corner, local (insetX, insetY, height), not
            // at the centre of the section; the example above gives local (1, 0.5, 1).
            CcPoint3d rectangleCenter = _placement.ToWorld(halfLengthX, halfLengthY, heightParameter);

            var rectangle = new CcRectangle(_placement, rectangleCenter, rectangleLengthX, rectangleLengthY);
            if (!rectangle.IsValid) { return  CcRectangle.Unset;}
            return rectangle;
        }
        
        public bool MoveTo(CcPoint3d newOrigin) => _placement.MoveTo(newOrigin);

        public bool Rotate(double angle, CcVector3d axis) => _placement.Rotate(angle, axis);

        public bool Rotate(double angle, CcVector3d axis, CcPoint3d point)
            => _placement.Rotate(angle, axis, point);

        /// <summary>
        /// Factors below ZeroTolerance, zero and negatives included, are refused; otherwise all
        /// three dimensions scale about the fixed origin corner and true is returned.
        /// </summary>
        public bool Scale(double scale)
        {
            if (scale < CcSettings.ZeroTolerance) { return false; }
            _lengthX *= scale;
            _lengthY *= scale;
            _height *= scale;
            return true;
        }

        public bool Translate(CcVector3d delta) => _placement.Translate(delta);

        public bool EpsilonEquals(CcPyramid other) => EpsilonEquals(other, CcSettings.ZeroTolerance);

        /// <summary>
        /// Invalid pyramids never compare equal; otherwise the placement and each dimension must
        /// match within the tolerance.
        /// </summary>
        public bool EpsilonEquals(CcPyramid other, double tolerance)
        {
            if (!IsValid || !other.IsValid) {return false;}
            return _placement.EpsilonEquals(other._placement, tolerance)
                   && _lengthX.EpsilonEquals(other._lengthX, tolerance)
                   && _lengthY.EpsilonEquals(other._lengthY, tolerance)
                   && _height.EpsilonEquals(other._height, tolerance);
        }
        
        /// <summary>
        /// Uncached check behind IsValid: a valid placement, with each of the three dimensions
        /// passing IsValidPositiveDouble.
        /// </summary>
        public bool GetIsValid()
        {
            return _placement.IsValid
                   && _lengthX.IsValidPositiveDouble()
                   && _lengthY.IsValidPositiveDouble()
                   && _height.IsValidPositiveDouble();
        }
    }
}
