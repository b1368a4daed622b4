/*
 * Models a rectangular box as a local placement plus three edge lengths, with the solid spanning
 * 0..length along each local axis from the placement origin. Every constructor and every setter of
 * placement, origin or a length marks the struct dirty through NeedToValidate, and IsValid
 * recomputes and caches the result on the next read. Vertex, edge and bounding-box queries go
 * through IsValid first and return null or an empty box for an invalid block. Implicit conversions
 * carry the data both ways between this struct and Rhino's Box, and the move, rotate and translate
 * calls act only on the placement.
 */
using CALMENO.GeometryLibrary.Interfaces;
using Rhino.Geometry;
using Rhino.Geometry.Collections;
using Plane = Rhino.Geometry.Plane;

namespace CALMENO.GeometryLibrary
{
    public struct CcBlock : IValidated
    {
        /// <summary>
        /// Local frame of the block; its origin is the base corner at local (0,0,0), not the
        /// centre.
        /// </summary>
        internal CcLocalPlacement _placement;
        internal double _lengthX;
        internal double _lengthY;
        internal double _lengthZ;
        /// <summary>
        /// Cached validity, meaningful only while NeedToValidate is false; a default-constructed
        /// struct has both false, so it reports invalid without ever running GetIsValid.
        /// </summary>
        bool _isValid;

        /// <summary>
        /// Invalid blocks become Box.Unset. A valid block maps each length to an interval starting
        /// at 0 on the placement plane, so a 2×3×4 block gives the domains [0,2], [0,3] and [0,4],
        /// and the box's first corner sits on the placement origin.
        /// </summary>
        public static implicit operator Box(CcBlock other)
        {
            if (!other.IsValid) { return Box.Unset; }
            
            var rhinoPlane = (Plane) other.Placement;

            var domainX = new Interval(0, other._lengthX);
            var domainY = new Interval(0, other._lengthY);
            var domainZ = new Interval(0, other._lengthZ);
            
            
            return new Box(rhinoPlane, domainX, domainY, domainZ);
        }

        public static implicit operator CcBlock(Box other)
        {
            if (!other.IsValid) { return Unset; }
            var corners = other.GetCorners();
            if (corners == null) { return Unset; }

            // The plane supplies the axes, but a Rhino box's intervals need not start at 0, so the
            // origin is moved to corners[0], the corner at each interval's minimum, letting the
            // block again span 0..length from its origin.
            var placement = (CcLocalPlacement)other.Plane;
            placement._origin = (CcPoint3d)corners[0];

            return new CcBlock(placement, other.X.Length, other.Y.Length, other.Z.Length);
        }

        /// <summary>
        /// Cube on the world placement; as with every constructor, nothing is checked here, and
        /// zero or negative lengths only show up when IsValid is read.
        /// </summary>
        public CcBlock(double edgeLength)
        {
            _placement = CcLocalPlacement.World;
            _lengthX = edgeLength;
            _lengthY = edgeLength;
            _lengthZ = edgeLength;
            _isValid = false;
            NeedToValidate = true;
        }
        
        /// <summary>
        /// The plane becomes the placement and keeps its own origin as the base corner.
        /// </summary>
        public CcBlock(CcPlane plane, double edgeLength)
        {
            _placement = plane;
            _lengthX = edgeLength;
            _lengthY = edgeLength;
            _lengthZ = edgeLength;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcBlock(CcPoint3d origin, double edgeLength)
        {
            _placement = CcLocalPlacement.World;
            _placement._origin = origin;
            _lengthX = edgeLength;
            _lengthY = edgeLength;
            _lengthZ = edgeLength;
            _isValid = false;
            NeedToValidate = true;
        }
        
        /// <summary>
        /// Keeps the reference plane's axes but replaces its origin, so the base corner sits at the
        /// given point.
        /// </summary>
        public CcBlock(CcPlane referencePlane, CcPoint3d origin, double edgeLength)
        {
            _placement = referencePlane;
            _placement._origin = origin;
            _lengthX = edgeLength;
            _lengthY = edgeLength;
            _lengthZ = edgeLength;
            _isValid = false;
            NeedToValidate = true;
        }
        
        public CcBlock(CcLocalPlacement placement, double edgeLength)
        {
            _placement = placement;
            _lengthX = edgeLength;
            _lengthY = edgeLength;
            _lengthZ = edgeLength;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcBlock(double lengthX, double lengthY, double lengthZ)
        {
            _placement = CcLocalPlacement.World;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _lengthZ = lengthZ;
            _isValid = false;
            NeedToValidate = true;
        }
        
        public CcBlock(CcPlane plane, double lengthX, double lengthY, double lengthZ)
        {
            _placement = plane;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _lengthZ = lengthZ;
            _isValid = false;
            NeedToValidate = true;
        }

        public CcBlock(CcPoint3d origin, double lengthX, double lengthY, double lengthZ)
        {
            _placement = CcLocalPlacement.World;
            _placement._origin = origin;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _lengthZ = lengthZ;
            _isValid = false;
            NeedToValidate = true;
        }
        
        public CcBlock(CcPlane referencePlane, CcPoint3d origin, double lengthX, double lengthY, double lengthZ)
        {
            _placement = referencePlane;
            _placement._origin = origin;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _lengthZ = lengthZ;
            _isValid = false;
            NeedToValidate = true;
        }
        
        public CcBlock(CcLocalPlacement placement, double lengthX, double lengthY, double lengthZ)
        {
            _placement = placement;
            _lengthX = lengthX;
            _lengthY = lengthY;
            _lengthZ = lengthZ;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// The rectangle's plane becomes the placement, its width and height become the X and Y
        /// lengths, and the height argument becomes the extent along the local Z axis.
        /// </summary>
        public CcBlock(CcRectangle rectangle, double height)
        {
            _placement = rectangle._plane;
            _lengthX = rectangle._width;
            _lengthY = rectangle._height;
            _lengthZ = height;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Axis-aligned to world, with the origin at the box minimum and each length equal to max
        /// minus min; min (1,2,3) and max (4,6,9) give lengths 3, 4 and 6. An empty or inverted box
        /// yields lengths that GetIsValid then has to screen.
        /// </summary>
        public CcBlock(CcBoundingBox boundingBox)
        {
            _placement = CcLocalPlacement.World;
            _placement._origin = boundingBox._min;
            _lengthX = boundingBox._max._x - boundingBox._min._x;
            _lengthY = boundingBox._max._y - boundingBox._min._y;
            _lengthZ = boundingBox._max._z - boundingBox._min._z;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Each geometric setter only marks the cached validity stale; validation waits for the
        /// next IsValid read.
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

        public double LengthZ
        {
            get => _lengthZ;
            set
            {
                _lengthZ = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Writes only the placement origin, leaving the axes and the lengths as they are.
        /// </summary>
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
        /// Centre of the base face at local (X/2, Y/2, 0); a 2×4×6 block gives local (1, 2, 0).
        /// These derived points are not gated by IsValid.
        /// </summary>
        public CcPoint3d BaseCenter => _placement.ToWorld(_lengthX / 2, _lengthY / 2, 0);

        public CcRectangle BaseRectangle => new CcRectangle(_placement, _lengthX, _lengthY);

        /// <summary>
        /// Centre of the solid at half of each length, e.g. local (1, 2, 3) for a 2×4×6 block.
        /// </summary>
        public CcPoint3d Centroid => _placement.ToWorld(_lengthX / 2, _lengthY / 2, _lengthZ / 2);

        /// <summary>
        /// All three pairs are compared because tolerance is not transitive: with tolerance t,
        /// lengths 1, 1+0.6t and 1+1.2t pass the X-Y and Y-Z checks but fail Z-X.
        /// </summary>
        public bool IsCube => System.Math.Abs(_lengthX - _lengthY) <=
                              CcSettings.ZeroTolerance &&
                              System.Math.Abs(_lengthY - _lengthZ) <=
                              CcSettings.ZeroTolerance &&
                              System.Math.Abs(_lengthZ - _lengthX) <=
                              CcSettings.ZeroTolerance;

        /// <summary>
        /// Built from the eight world-space vertices, so a rotated placement yields a box enclosing
        /// the turned block; an invalid block yields CcBoundingBox.Empty.
        /// </summary>
        public CcBoundingBox BoundingBox
        {
            get
            {
                CcPoint3d[] vertices = GetVertices();
                if (vertices == null) { return CcBoundingBox.Empty;}
                return new CcBoundingBox(vertices);
            }
        }

        /// <summary>
        /// True only when the placement and all three lengths carry the unset marker together, as
        /// Unset produces; a single unset length does not count.
        /// </summary>
        public bool IsUnset => _placement.IsUnset
                               && _lengthX == CcMath.UnsetDouble
                               && _lengthY == CcMath.UnsetDouble
                               && _lengthZ == CcMath.UnsetDouble;

        /// <summary>
        /// Re-runs GetIsValid only after a change flagged through NeedToValidate, then caches the
        /// result so repeated reads cost a single check.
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
        
        /// <summary>
        /// The single-edge constructor copies the unset marker into all three lengths, which is
        /// what IsUnset tests for.
        /// </summary>
        public static CcBlock Unset => new CcBlock(CcLocalPlacement.Unset, CcMath.UnsetDouble);

        /// <summary>
        /// Returns null for an invalid block. Indices 0-3 walk the base face from the origin along
        /// local X and then Y, and 4-7 repeat that order on the top face, so vertex i+4 lies
        /// directly above vertex i; GetEdges relies on this numbering.
        /// </summary>
        public CcPoint3d[] GetVertices()
        {
            if (!IsValid) { return null; }
            return new[]
            {
                // Base
                _placement._origin,
                _placement.ToWorld(_lengthX, 0, 0),
                _placement.ToWorld(_lengthX, _lengthY, 0),
                _placement.ToWorld(0, _lengthY, 0),
                // Top
                _placement.ToWorld(0, 0, _lengthZ),
                _placement.ToWorld(_lengthX, 0, _lengthZ),
                _placement.ToWorld(_lengthX, _lengthY, _lengthZ),
                _placement.ToWorld(0, _lengthY, _lengthZ)
            };
        }

        /// <summary>
        /// Twelve segments from GetVertices: four around the base, four around the top and four
        /// verticals joining vertex i to i+4; null for an invalid block.
        /// </summary>
        public CcLineSegment[] GetEdges()
        {
            if (!IsValid) { return null; }
            CcPoint3d[] vertices = GetVertices();
            if (vertices == null) { return null; }
            
            return new[]
            {
                // Base
                new CcLineSegment(vertices[0], vertices[1]),
                new CcLineSegment(vertices[1], vertices[2]),
                new CcLineSegment(vertices[2], vertices[3]),
                new CcLineSegment(vertices[3], vertices[0]),
                // Top
                new CcLineSegment(vertices[4], vertices[5]),
                new CcLineSegment(vertices[5], vertices[6]),
                new CcLineSegment(vertices[6], vertices[7]),
                new CcLineSegment(vertices[7], vertices[4]),
                // Edges
                new CcLineSegment(vertices[0], vertices[4]),
                new CcLineSegment(vertices[1], vertices[5]),
                new CcLineSegment(vertices[2], vertices[6]),
                new CcLineSegment(vertices[3], vertices[7])
            };
        }

        /// <summary>
        /// Delegates to the placement and returns its result; the lengths are untouched.
        /// </summary>
        public bool MoveTo(CcPoint3d newOrigin) => _placement.MoveTo(newOrigin);

        public bool Rotate(double angle, CcVector3d axis) => _placement.Rotate(angle, axis);

        public bool Rotate(double angle, CcVector3d axis, CcPoint3d point)
            => _placement.Rotate(angle, axis, point);

        /// <summary>
        /// Factors below ZeroTolerance, zero and negatives included, are refused with false and
        /// leave the block unchanged. Otherwise every length is multiplied about the fixed origin
        /// corner, e.g. 2×3×4 by 0.5 gives 1×1.5×2, and the fresh validity is returned.
        /// </summary>
        public bool Scale(double scale)
        {
            if (scale < CcSettings.ZeroTolerance) { return false; }
            _lengthX *= scale;
            _lengthY *= scale;
            _lengthZ *= scale;
            NeedToValidate = true;
            return IsValid;
        }

        public bool Translate(CcVector3d delta) => _placement.Translate(delta);
        
        public bool EpsilonEquals(CcBlock other) => EpsilonEquals(other, CcSettings.ZeroTolerance);

        /// <summary>
        /// Invalid blocks never compare equal, not even to themselves; otherwise the placement and
        /// each length must agree within the tolerance.
        /// </summary>
        public bool EpsilonEquals(CcBlock other, double tolerance)
        {
            if (!IsValid || !other.IsValid) {return false;}
            return _placement.EpsilonEquals(other._placement, tolerance)
                   && _lengthX.EpsilonEquals(other._lengthX, tolerance)
                   && _lengthY.EpsilonEquals(other._lengthY, tolerance)
                   && _lengthZ.EpsilonEquals(other._lengthZ, tolerance);
        }
        
        /// <summary>
        /// Uncached check behind IsValid: the placement must be valid and each length must pass
        /// IsValidPositiveDouble.
        /// </summary>
        public bool GetIsValid()
        {
            return _placement.IsValid
                       && _lengthX.IsValidPositiveDouble()
                       && _lengthY.IsValidPositiveDouble()
                       && _lengthZ.IsValidPositiveDouble();
        }
    }
}
