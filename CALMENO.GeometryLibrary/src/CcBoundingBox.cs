using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary.Interfaces;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Axis-aligned box kept as a min and a max corner with a cached validity flag. As a value
    /// type, every assignment copies it, so mutating methods only change the variable they are
    /// called on.
    /// </summary>
    public struct CcBoundingBox : IValidated
    {
        /// <summary>
        ///  Implicit conversion from <see cref="Rhino.Geometry.BoundingBox"/> to <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="other">
        ///  <see cref="Rhino.Geometry.BoundingBox"/> to be converted into a <see cref="CcBoundingBox"/>.
        /// </param>
        public static implicit operator CcBoundingBox(Rhino.Geometry.BoundingBox other)
        {
            // The kernel box's limits go through the two-point constructor, so they are sorted per
            // axis. An inverted kernel box comes back ordered instead of inverted.
            return new CcBoundingBox(other.Min, other.Max);
        }

        /// <summary>
        ///  Implicit conversion from <see cref="CcBoundingBox"/> to <see cref="Rhino.Geometry.BoundingBox"/>.
        /// </summary>
        /// <param name="other">
        ///  <see cref="CcBoundingBox"/> to be converted into a <see cref="Rhino.Geometry.BoundingBox"/>.
        /// </param>
        public static implicit operator Rhino.Geometry.BoundingBox(CcBoundingBox other)
        {
            // The limits are passed to the kernel box as they are, with no reordering.
            return new Rhino.Geometry.BoundingBox(other._min, other._max);
        }

        /// <summary>
        ///  Initializes a new instance of <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="point">
        ///  <see cref="CcBoundingBox"/> limits will be set equal to <paramref name="point"/>.
        /// </param>
        public CcBoundingBox(CcPoint3d point)
        {
            _min = point;
            _max = point;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        ///  Initializes a new instance of <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="point1">
        ///  First limit point of the <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="point2">
        ///  Second limit point of the <see cref="CcBoundingBox"/>.
        /// </param>
        public CcBoundingBox(CcPoint3d point1, CcPoint3d point2)
        {
            // Each axis is sorted separately, so any two opposite corners give the same box. For
            // example, (3,0,5) and (1,2,4) give min (1,0,4) and max (3,2,5).
            _min = new CcPoint3d(Math.Min(point1._x, point2._x), Math.Min(point1._y, point2._y), Math.Min(point1._z, point2._z));
            _max = new CcPoint3d(Math.Max(point1._x, point2._x), Math.Max(point1._y, point2._y), Math.Max(point1._z, point2._z));
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        ///  Initializes a new instance of <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="minX">
        ///  Minimum X value of the <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="minY">
        ///  Minimum Y value of the <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="minZ">
        ///  Minimum Z value of the <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="maxX">
        ///  Maximum X value of the <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="maxY">
        ///  Maximum Y value of the <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="maxZ">
        ///  Maximum Z value of the <see cref="CcBoundingBox"/>.
        /// </param>
        public CcBoundingBox(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
        {
            // Swapped arguments are reordered per axis, so minX = 5 and maxX = 2 gives the range 2
            // to 5.
            _min = new CcPoint3d(Math.Min(minX, maxX), Math.Min(minY, maxY), Math.Min(minZ, maxZ));
            _max = new CcPoint3d(Math.Max(minX, maxX), Math.Max(minY, maxY), Math.Max(minZ, maxZ));
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        ///  Initializes a new instance of <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="points">
        ///  Points used to calculate the limits of the <see cref="CcBoundingBox"/>.
        /// </param>
        public CcBoundingBox(IEnumerable<CcPoint3d> points)
        {
            _min = CcPoint3d.Unset;
            _max = CcPoint3d.Unset;
            _isValid = false;
            // A null sequence leaves both limits Unset with NeedToValidate false. IsValid then
            // returns the stored false without ever calling GetIsValid.
            NeedToValidate = false;

            if (points == null)
                return;

            // An empty sequence gets past the null check and leaves both limits Unset, and IsValid
            // will then recompute that as invalid.
            NeedToValidate = true;
            bool isFirst = true;
            foreach (CcPoint3d point in points)
            {
                if (isFirst)
                {
                    // The first point seeds both limits, so no sentinel value can leak into the
                    // result.
                    _min = _max = point;
                    isFirst = false;
                    continue;
                }

                if (_min.X > point.X)
                    _min.X = point.X;

                if (_min.Y > point.Y)
                    _min.Y = point.Y;

                if (_min.Z > point.Z)
                    _min.Z = point.Z;

                if (_max.X < point.X)
                    _max.X = point.X;

                if (_max.Y < point.Y)
                    _max.Y = point.Y;

                if (_max.Z < point.Z)
                    _max.Z = point.Z;
            }
        }

        /// <summary>
        ///  Initializes a new instance of <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="boxes">
        ///  <see cref="CcBoundingBox"/>es used to calculate the limits of the reresulting one.
        /// </param>
        public CcBoundingBox(IEnumerable<CcBoundingBox> boxes)
        {
            _min = CcPoint3d.Unset;
            _max = CcPoint3d.Unset;
            _isValid = false;
            NeedToValidate = false;

            if (boxes == null)
                return;

            // Each of the six queries enumerates the sequence again, so it is read six times. An
            // empty sequence makes Min() throw InvalidOperationException.
            _min._x = boxes.Select(p => p.Min.X).Min();
            _min._y = boxes.Select(p => p.Min.Y).Min();
            _min._z = boxes.Select(p => p.Min.Z).Min();

            _max._x = boxes.Select(p => p.Max.X).Max();
            _max._y = boxes.Select(p => p.Max.Y).Max();
            _max._z = boxes.Select(p => p.Max.Z).Max();
            NeedToValidate = true;
        }

        /// <summary>
        /// Gets or sets the minimum point that defines the boundaries of the <see cref="CcBoundingBox"/>.
        /// </summary>
        public CcPoint3d Min
        {
            get { return _min; }
            set
            {
                _min = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the maximum point that defines the boundaries of the <see cref="CcBoundingBox"/>.
        /// </summary>
        public CcPoint3d Max
        {
            get { return _max; }
            set
            {
                _max = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets the center <see cref="CcPoint3d"/> of the <see cref="CcBoundingBox"/>.
        /// </summary>
        public CcPoint3d Center => CcPoint3d.GetMidPoint(_max, _min);

        /// <summary>
        /// Gets the <see cref="CcVector3d"/> from <see cref="Min"/> to <see cref="Max"/> of the
        /// <see cref="CcBoundingBox"/>.
        /// </summary>
        public CcVector3d Diagonal => _max - _min;

        /// <summary>
        /// Gets value indicating whether the <see cref="CcBoundingBox"/> is empty (not defined).
        /// </summary>
        public bool IsEmpty => _min._x == 1 && _min._y == 0 && _min._z == 0
                          && _max._x == -1 && _max._y == 0 && _max._z == 0;

        /// <summary>
        ///   Gets value indicating whether both limits of the <see cref="CcBoundingBox"/> are unset.
        /// </summary>
        public bool IsUnset => _min.IsUnset && _max.IsUnset;

        /// <summary>
        ///  Gets the validation state of the <see cref="CcBoundingBox"/>.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Validity is cached. Every path that changes the limits sets NeedToValidate, so
                // the next read recomputes it. Writes made directly to _min or _max from inside
                // the assembly skip that flag.
                if (NeedToValidate)
                {
                    // When IsValid is read on a struct copy, the cached result is stored only in
                    // that copy, and the original recomputes on its own next read.
                    _isValid = GetIsValid();
                    NeedToValidate = false;
                }
                return _isValid;
            }
        }

        /// <summary>
        /// Gets value indicating whether <see cref="IsValid"/> needs to be updated.
        /// </summary>
        public bool NeedToValidate { get; private set; }

        /// <summary>
        /// Gets value indicating whether the <see cref="CcBoundingBox"/> is 2D.
        /// </summary>
        public bool Is2d => !IsEmpty && _min._z == 0 && _max._z == 0;

        /// <summary>
        /// Gets the <see cref="CcVector3d"/> that represents the size in each axis.
        /// </summary>
        public CcVector3d Size
        {
            get
            {
                // Abs keeps each component non-negative even when min is past max. Diagonal, by
                // contrast, keeps the sign.
                CcVector3d diagonal = Max - Min;
                return new CcVector3d(Math.Abs(diagonal.X), Math.Abs(diagonal.Y), Math.Abs(diagonal.Z));
            }
        }

        /// <summary>
        /// Gets the super-ficial area.
        /// </summary>
        public double SurfaceArea
        {
            get
            {
                // No Abs is applied here, so an inverted box can give a negative or misleading
                // area. For a 2x3x4 box the result is 2*(6+8+12) = 52.
                CcVector3d diagonal = Max - Min;
                return 2.0 * (diagonal.X * diagonal.Y + diagonal.X * diagonal.Z + diagonal.Y * diagonal.Z);
            }
        }

        #region static Properties
        /// <summary>
        /// Gets an empty (not defined) <see cref="CcBoundingBox"/>.
        /// </summary>
        public static CcBoundingBox Empty => new CcBoundingBox() { _min = { _x = 1 }, _max = { _x = -1 }, NeedToValidate = true };

        /// <summary>
        /// Gets <see cref="CcBoundingBox"/> that will return true in <see cref="IsUnset"/>.
        /// </summary>
        public static CcBoundingBox Unset => new CcBoundingBox
        {
            _min = CcPoint3d.Unset,
            _max = CcPoint3d.Unset,
            NeedToValidate = true
        };
        #endregion

        /// <summary>
        /// Gets the <see cref="CcPoint3d"/> corresponding to the parameters provided.
        /// </summary>
        /// <param name="tx">
        ///  Parameter for the x value.
        /// </param>
        /// <param name="ty">
        ///  Parameter for the y value.
        /// </param>
        /// <param name="tz">
        ///  Parameter for the z value.
        /// </param>
        public CcPoint3d PointAt(double tx, double ty, double tz)
        {
            // Each t is linear along its axis: 0 gives min and 1 gives max, and values outside 0
            // to 1 extrapolate beyond the box.
            double sx = 1.0 - tx;
            double sy = 1.0 - ty;
            double sz = 1.0 - tz;
            // On a zero-thickness axis the min value is returned directly, whatever t is.
            double x = _min.X == _max.X ? _min.X : sx * _min.X + tx * _max.X;
            double y = _min.Y == _max.Y ? _min.Y : sy * _min.Y + ty * _max.Y;
            double z = _min.Z == _max.Z ? _min.Z : sz * _min.Z + tz * _max.Z;
            return new CcPoint3d(x, y, z);
        }

        /// <summary>
        /// Gets the <see cref="CcPoint3d"/> corresponding to the closest point of the <see cref="CcBoundingBox"/> to
        /// the one provided.
        /// </summary>
        /// <param name="point">
        ///  <see cref="CcPoint3d"/> where to calculate the closest point of the <see cref="CcBoundingBox"/>.
        /// </param>
        public CcPoint3d ClosestPoint(CcPoint3d point)
        {
            return ClosestPoint(point, true);
        }

        /// <summary>
        /// Gets the <see cref="CcPoint3d"/> corresponding to the closest point of the <see cref="CcBoundingBox"/> to
        /// the one provided.
        /// </summary>
        /// <param name="point">
        ///  The reference <see cref="CcPoint3d"/> where to measure the closest point.
        /// </param>
        /// <param name="includeInterior">
        ///  Indicates if when calculating this result, the interior of the <see cref="CcBoundingBox"/> needs to be
        ///  included or not.
        /// </param>
        public CcPoint3d ClosestPoint(CcPoint3d point, bool includeInterior)
        {
            double x0 = _min._x;
            double x1 = _max._x;
            double y0 = _min._y;
            double y1 = _max._y;
            double z0 = _min._z;
            double z1 = _max._z;
            // The limits are sorted locally so that clamping still works on an inverted box.
            if (x0 > x1)
            {
                x0 = _max._x;
                x1 = _min._x;
            }
            if (y0 > y1)
            {
                y0 = _max._y;
                y1 = _min._y;
            }
            if (z0 > z1)
            {
                z0 = _max._z;
                z1 = _min._z;
            }
            double x = point._x;
            double y = point._y;
            double z = point._z;
            // Clamping to the range, first up to the low end and then down to the high end, gives
            // the nearest point of the solid box.
            x = Math.Max(x, x0);
            y = Math.Max(y, y0);
            z = Math.Max(z, z0);
            x = Math.Min(x, x1);
            y = Math.Min(y, y1);
            z = Math.Min(z, z1);
            if (includeInterior)
                return new CcPoint3d(x, y, z);

            // A point on or outside the boundary along any axis is already on the surface once
            // clamped, so the face search runs only for strictly interior points.
            if (point._x <= x0 || point._x >= x1)
                return new CcPoint3d(x, y, z);

            if (point._y <= y0 || point._y >= y1)
                return new CcPoint3d(x, y, z);

            if (point._z <= z0 || point._z >= z1)
                return new CcPoint3d(x, y, z);

            // GetCorners returns null for an invalid box. A box that is only inverted has already
            // been rejected by the interior checks above, because no point can be strictly inside
            // it.
            CcPoint3d[] corners = GetCorners();
            List<CcPlane> planes = new List<CcPlane>(6);
            // Only faces with non-zero extent in both of their axes become planes, which keeps the
            // three corners of each plane from being collinear.
            if (_min._x != _max._x && _min._y != _max._y)
            {
                // With corners 0 to 3 on the low-z face and 4 to 7 on the high-z face, these two
                // planes are the bottom and top faces.
                planes.Add(new CcPlane(corners[0], corners[1], corners[3]));
                planes.Add(new CcPlane(corners[4], corners[5], corners[7]));
            }
            if (_min._x != _max._x && _min._z != _max._z)
            {
                // Faces at min Y and max Y.
                planes.Add(new CcPlane(corners[0], corners[1], corners[4]));
                planes.Add(new CcPlane(corners[3], corners[2], corners[7]));
            }

            if (_min._y != _max._y && _min._z != _max._z)
            {
                // Faces at min X and max X.
                planes.Add(new CcPlane(corners[0], corners[3], corners[4]));
                planes.Add(new CcPlane(corners[1], corners[2], corners[5]));
            }


            double distance = double.MaxValue;
            CcPoint3d closestPoint = new CcPoint3d(x, y, z);
            // For an interior point, the nearest boundary point is its projection onto the nearest
            // face plane. The strict < keeps the first plane found when two are at equal distance.
            foreach (CcPlane plane in planes)
            {
                double localDistance = Math.Abs(plane.DistanceTo(new CcPoint3d(x, y, z)));
                if (localDistance < distance)
                {
                    distance = localDistance;
                    closestPoint = plane.ClosestPoint(new CcPoint3d(x, y, z));
                }
            }

            return closestPoint;
        }

        /// <summary>
        /// Gets the <see cref="CcPoint3d"/> corresponding to the furthest point of the <see cref="CcBoundingBox"/> to
        /// the one provided.
        /// </summary>
        /// <param name="point">
        ///  The reference <see cref="CcPoint3d"/> where to measure the furthest point.
        /// </param>
        public CcPoint3d FurthestPoint(CcPoint3d point)
        {
            double x0 = _min._x;
            double x1 = _max._x;
            double y0 = _min._y;
            double y1 = _max._y;
            double z0 = _min._z;
            double z1 = _max._z;
            if (x0 > x1)
            {
                x0 = _max._x;
                x1 = _min._x;
            }
            if (y0 > y1)
            {
                y0 = _max._y;
                y1 = _min._y;
            }
            if (z0 > z1)
            {
                z0 = _max._z;
                z1 = _min._z;
            }
            // The furthest point on each axis is the limit on the other side of the midpoint. A
            // point exactly on the midpoint gets the low limit.
            double midX = 0.5 * (x0 + x1);
            double midY = 0.5 * (y0 + y1);
            double midZ = 0.5 * (z0 + z1);
            double x = x0;
            double y = y0;
            double z = z0;
            if (point._x < midX)
                x = x1;
            if (point._y < midY)
                y = y1;
            if (point._z < midZ)
                z = z1;
            return new CcPoint3d(x, y, z);
        }

        /// <summary>
        ///  Gets a value indicating if a point is defined within the boundaries of the <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="point">
        ///  <see cref="CcPoint3d"/> of reference to be contained or not into the <see cref="CcBoundingBox"/>.
        /// </param>
        public bool Contains(CcPoint3d point)
        {
            return Contains(point, false, CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Gets value indicating if a point is defined within the boundaries of the <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="point">
        ///  <see cref="CcPoint3d"/> of reference to be contained or not into the <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="strict">
        ///  Indicates if the limits can be touched or they need to be strictly crossed.
        /// </param>
        /// <param name="tolerance">
        ///  Tolerance distance for the containment.
        /// </param>
        public bool Contains(CcPoint3d point, bool strict, double tolerance)
        {
            // An invalid point or an invalid box is never contained, whatever the tolerance.
            if (!point.IsValid || !IsValid)
                return false;

            if (strict)
            {
                // In strict mode, touching the boundary counts as outside. A positive tolerance
                // widens the box, so with min 0, max 10 and tolerance 0.1, a point at -0.05
                // passes.
                if (point._x + tolerance <= _min._x || point._x - tolerance >= _max._x)
                    return false;

                if (point._y + tolerance <= _min._y || point._y - tolerance >= _max._y)
                    return false;

                if (point._z + tolerance <= _min._z || point._z - tolerance >= _max._z)
                    return false;
            }
            else
            {
                if (point._x + tolerance < _min._x || point._x - tolerance > _max._x)
                    return false;

                if (point._y + tolerance < _min._y || point._y - tolerance > _max._y)
                    return false;

                if (point._z + tolerance < _min._z || point._z - tolerance > _max._z)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether any of the <see cref="CcPoint3d"/>s provided is defined within the boundaries
        /// of the <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="points">
        ///  Collection of <see cref="CcPoint3d"/>s of reference to be contained or not into the <see cref="CcBoundingBox"/>.
        /// </param>
        public bool ContainsAny(IEnumerable<CcPoint3d> points)
        {
            return ContainsAny(points, false, CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Gets a value indicating whether any of the <see cref="CcPoint3d"/>s provided is defined within the boundaries
        /// of the <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="points">
        ///  Collection <see cref="CcPoint3d"/>s of reference to be contained or not into the <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="strict">
        ///  Indicates if the limits can be touched or they need to be strictly crossed.
        /// </param>
        /// <param name="tolerance">
        ///  Tolerance distance for the containment.
        /// </param>
        public bool ContainsAny(IEnumerable<CcPoint3d> points, bool strict, double tolerance)
        {
            // A null sequence throws here. An empty one returns false.
            foreach (CcPoint3d point in points)
            {
                if (Contains(point, strict, tolerance))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Gets a value indicating whether the other <see cref="CcBoundingBox"/> is defined within the boundaries of this one.
        /// </summary>
        /// <param name="box">
        ///  Reference <see cref="CcBoundingBox"/> to be contained or not into this one.
        /// </param>
        public bool Contains(CcBoundingBox box)
        {
            return Contains(box, false, CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Gets a value indicating whether the other <see cref="CcBoundingBox"/> is defined within the boundaries of this one.
        /// </summary>
        /// <param name="box">
        ///  Reference <see cref="CcBoundingBox"/> to be contained or not into this one.
        /// </param>
        /// <param name="strict">
        ///  Indicates if the limits can be touched or they need to be strictly crossed.
        /// </param>
        /// <param name="tolerance">
        ///  Tolerance distance for the containment.
        /// </param>
        public bool Contains(CcBoundingBox box, bool strict, double tolerance)
        {
            if (!IsValid || !box.IsValid)
                return false;

            if (strict)
            {
                // Each axis of the other box must fit inside this one after both sides are
                // loosened by the tolerance.
                if (box._min._x + tolerance <= _min._x || box._max._x - tolerance >= _max._x)
                    return false;

                if (box._min._y + tolerance <= _min._y || box._max._y - tolerance >= _max._y)
                    return false;

                if (box._min._z + tolerance <= _min._z || box._max._z - tolerance >= _max._z)
                    return false;
            }
            else
            {
                if (box._min._x + tolerance < _min._x || box._max._x - tolerance > _max._x)
                    return false;

                if (box._min._y + tolerance < _min._y || box._max._y - tolerance > _max._y)
                    return false;

                if (box._min._z + tolerance < _min._z || box._max._z - tolerance > _max._z)
                    return false;
            }
            return true;
        }

        /// <summary>
        ///  Gets the <see cref="CcPoint3d"/>es set for the corners of the <see cref="CcBoundingBox"/>.
        /// </summary>
        public CcPoint3d[] GetCorners()
        {
            // Returns null, not an empty array, when the box is invalid.
            if (!IsValid)
                return null;

            // Order: the bottom face (min z) counter-clockwise from min, then the same four
            // corners at max z. ClosestPoint builds its planes by these indices.
            return new CcPoint3d[]
            {
                new CcPoint3d(_min._x, _min._y, _min._z),
                new CcPoint3d(_max._x, _min._y, _min._z),
                new CcPoint3d(_max._x, _max._y, _min._z),
                new CcPoint3d(_min._x, _max._y, _min._z),
                new CcPoint3d(_min._x, _min._y, _max._z),
                new CcPoint3d(_max._x, _min._y, _max._z),
                new CcPoint3d(_max._x, _max._y, _max._z),
                new CcPoint3d(_min._x, _max._y, _max._z)
            };
        }

        /// <summary>
        /// Modifies the <see cref="CcBoundingBox"/> by growing it the specified amount in the three directions.
        /// </summary>
        /// <param name="amount">
        ///  Float value to use as the <see cref="CcBoundingBox"/> inflating amount.
        /// </param>
        public void Inflate(double amount)
        {
            Inflate(amount, amount, amount);
        }

        /// <summary>
        /// Modifies the <see cref="CcBoundingBox"/> by growing it the specified amount in the three directions.
        /// </summary>
        /// <param name="xAmount">
        ///  Float value to use as the <see cref="CcBoundingBox"/> inflating amount in the X axis.
        /// </param>
        /// <param name="yAmount">
        ///  Float value to use as the <see cref="CcBoundingBox"/> inflating amount in the Y axis.
        /// </param>
        /// <param name="zAmount">
        ///  Float value to use as the <see cref="CcBoundingBox"/> inflating amount in the Z axis.
        /// </param>
        public void Inflate(double xAmount, double yAmount, double zAmount)
        {
            // Inflate changes the limits but leaves NeedToValidate as it is. A negative amount
            // larger than half the size makes min pass max, and IsValid can keep reporting the
            // cached result from before the change.
            if (!IsValid)
                return;

            _min._x -= xAmount;
            _min._y -= yAmount;
            _min._z -= zAmount;
            _max._x += xAmount;
            _max._y += yAmount;
            _max._z += zAmount;
        }

        /// <summary>
        /// Gets a value between 0 and 3 (each axis where a dimension is lower than the tolerance value) indicating if
        /// the <see cref="CcBoundingBox"/> is degenerate (Length or Width or Height equal to zero).
        /// </summary>
        /// <param name="tolerance">
        ///  Maximum dimension (for X or Y or Z axis) in which the <see cref="CcBoundingBox"/> could be considered as
        ///  degenerate.
        /// </param>
        public int IsDegenerate(double tolerance)
        {
            CcVector3d d = Diagonal;
            // A negative tolerance is replaced by one relative to the box size: the largest
            // diagonal component multiplied by roughly the square root of double epsilon.
            if (tolerance < 0)
                tolerance = d.MaximumCoordinate * CcMath.SqrtEpsilon;
            int rc = 0;
            // 4 means inverted on that axis; 0 to 3 counts the axes whose size is within
            // tolerance. Later axes are checked only if earlier ones are not inverted.
            if (d._x < 0)
                return 4;
            if (d._x <= tolerance)
                rc++;
            if (d._y < 0)
                return 4;
            if (d._y <= tolerance)
                rc++;
            if (d._z < 0)
                return 4;
            if (d._z <= tolerance)
                rc++;
            return rc;
        }

        /// <summary>
        ///  Modifies the <see cref="CcBoundingBox"/> to make it valid (Min/Max swap if needed).
        /// </summary>
        public bool MakeValid()
        {
            // Unset or invalid limits cannot be repaired, so the box is left unchanged and false
            // is returned.
            if (!_min.IsValid || !_max.IsValid)
                return false;

            double minX = Math.Min(_min._x, _max._x);
            double minY = Math.Min(_min._y, _max._y);
            double minZ = Math.Min(_min._z, _max._z);
            double maxX = Math.Max(_min._x, _max._x);
            double maxY = Math.Max(_min._y, _max._y);
            double maxZ = Math.Max(_min._z, _max._z);

            _min = new CcPoint3d(minX, minY, minZ);
            _max = new CcPoint3d(maxX, maxY, maxZ);
            NeedToValidate = true;

            return true;
        }

        /// <summary>
        ///  Modifies the <see cref="CcBoundingBox"/> by recreating it with a new <see cref="IEnumerable{T}"/> of the
        ///  points to estimate its size and position.
        /// </summary>
        /// <param name="points">
        ///  <see cref="CcPoint3d"/>s to be used to provide the <see cref="CcBoundingBox"/> its limits.
        /// </param>
        [Obsolete("BUGGY, don't use it until fixed!", true)]
        public void Recreate(IEnumerable<CcPoint3d> points)
        {
            if (points == null)
                return;

            // Assigning the whole struct also resets the validity cache through the constructor.
            this = new CcBoundingBox(points);
        }

        /// <summary>
        /// Modifies the <see cref="CcBoundingBox"/> by providing two limit points.
        /// </summary>
        /// <param name="point1">
        ///  First <see cref="CcPoint3d"/> to be considered as limit of the <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="point2">
        ///  Second <see cref="CcPoint3d"/> to be considered as limit of the <see cref="CcBoundingBox"/>.
        /// </param>
        public void SetLimits(CcPoint3d point1, CcPoint3d point2)
        {
            // Same per-axis sorting as the two-point constructor.
            _min._x = Math.Min(point1._x, point2._x);
            _min._y = Math.Min(point1._y, point2._y);
            _min._z = Math.Min(point1._z, point2._z);
            _max._x = Math.Max(point1._x, point2._x);
            _max._y = Math.Max(point1._y, point2._y);
            _max._z = Math.Max(point1._z, point2._z);
            NeedToValidate = true;
        }

        /// <summary>
        ///  Gets a value indicating whether the provided point is in or equal around a tolerance of the
        ///  <see cref="CcBoundingBox"/> limit.
        /// </summary>
        /// <param name="point">
        ///  <see cref="CcPoint3d"/> to be queried if it touches the <see cref="CcBoundingBox"/>.
        /// </param>
        public bool TouchesLimit(CcPoint3d point)
        {
            // True when any single coordinate lies on the matching limit plane, even if the point
            // is far outside the box. The box's own validity is not checked.
            if (Math.Abs(point._x - _min._x) <= CcSettings.ZeroTolerance)
                return true;

            if (Math.Abs(point._y - _min._y) <= CcSettings.ZeroTolerance)
                return true;

            if (Math.Abs(point._z - _min._z) <= CcSettings.ZeroTolerance)
                return true;

            if (Math.Abs(point._x - _max._x) <= CcSettings.ZeroTolerance)
                return true;

            if (Math.Abs(point._y - _max._y) <= CcSettings.ZeroTolerance)
                return true;

            if (Math.Abs(point._z - _max._z) <= CcSettings.ZeroTolerance)
                return true;

            return false;
        }

        /// <summary>
        /// Modifies the <see cref="CcBoundingBox"/> to include in its limits the provided <see cref="CcBoundingBox"/>.
        /// </summary>
        /// <param name="other">
        ///  <see cref="CcBoundingBox"/> to be used to update the limits of this one.
        /// </param>
        [Obsolete("BUGGY, don't use it until fixed!", true)]
        public void Union(CcBoundingBox other)
        {
            // The static Union returns Empty when both boxes are invalid, so calling this on an
            // invalid box leaves it in the Empty state.
            this = Union(this, other);
        }

        /// <summary>
        /// Modifies the <see cref="CcBoundingBox"/> to include in its limits the provided <see cref="CcPoint3d"/>.
        /// </summary>
        /// <param name="point">
        ///  <see cref="CcPoint3d"/> to be used to update the limits of this one.
        /// </param>
        [Obsolete("BUGGY, don't use it until fixed!", true)]
        public void Union(CcPoint3d point)
        {
            this = Union(this, point);
        }

        /// <summary>
        /// Modifies the <see cref="CcBoundingBox"/> boundaries to have as limits the furthest ones.
        /// </summary>
        /// <param name="other">
        ///  Other <see cref="CcBoundingBox"/> to use the extreme points of and reshape this one accordingly.
        /// </param>
        public void Update(CcBoundingBox other)
        {
            // No validity check is made. If this box is Unset, the Unset coordinates take part in
            // the Min and Max just like any other numbers.
            _min = new CcPoint3d(Math.Min(_min._x, other._min._x), Math.Min(_min._y, other._min._y),
                Math.Min(_min._z, other._min._z));
            _max = new CcPoint3d(Math.Max(_max._x, other._max._x), Math.Max(_max._y, other._max._y),
                Math.Max(_max._z, other._max._z));
            NeedToValidate = true;
        }

        /// <summary>
        /// Modifies the <see cref="CcBoundingBox"/> boundaries to have as limits the furthest ones.
        /// </summary>
        /// <param name="point">
        ///  <see cref="CcPoint3d"/> to use the extreme point of and reshape this <see cref="CcBoundingBox"/> accordingly.
        /// </param>
        public void Update(CcPoint3d point)
        {
            _min = new CcPoint3d(Math.Min(_min._x, point._x), Math.Min(_min._y, point._y), Math.Min(_min._z, point._z));
            _max = new CcPoint3d(Math.Max(_max._x, point._x), Math.Max(_max._y, point._y), Math.Max(_max._z, point._z));
            NeedToValidate = true;
        }

        /// <summary>
        /// Modifies the <see cref="CcBoundingBox"/>, having as limits and delimitation of the collection of 
        /// <see cref="CcPoint3d"/>s provided.
        /// </summary>
        /// <param name="points">
        ///  <see cref="IEnumerable{T}"/> of <see cref="CcPoint3d"/>s to define the reference extreme points of this
        ///  <see cref="CcBoundingBox"/>.
        /// </param>
        public void Update(IEnumerable<CcPoint3d> points)
        {
            if (points == null)
                return;

            // The sequence is enumerated six times, and an empty one throws
            // InvalidOperationException from Min().
            double minX = points.Select(p => p._x).Min();
            double minY = points.Select(p => p._y).Min();
            double minZ = points.Select(p => p._z).Min();

            double maxX = points.Select(p => p._x).Max();
            double maxY = points.Select(p => p._y).Max();
            double maxZ = points.Select(p => p._z).Max();
            _min = new CcPoint3d(Math.Min(_min._x, minX), Math.Min(_min._y, minY), Math.Min(_min._z, minZ));
            _max = new CcPoint3d(Math.Max(_max._x, maxX), Math.Max(_max._y, maxY), Math.Max(_max._z, maxZ));
            NeedToValidate = true;
        }

        /// <summary>
        /// Gets a <see cref="CcBoundingBox"/> interseting the two provided.
        /// </summary>
        /// <param name="a">
        ///  First <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="b">
        ///  Second <see cref="CcBoundingBox"/>.
        /// </param>
        public static CcBoundingBox Intersection(CcBoundingBox a, CcBoundingBox b)
        {
            // Intersection returns Unset, not Empty, when either input is invalid.
            if (!a.IsValid || !b.IsValid)
                return Unset;

            // The intersection takes the larger min and the smaller max on each axis. For disjoint
            // boxes these cross, and Empty is returned instead.
            CcPoint3d minPoint = new CcPoint3d(a._min._x >= b._min._x ? a._min._x : b._min._x,
                                               a._min._y >= b._min._y ? a._min._y : b._min._y,
                                               a._min._z >= b._min._z ? a._min._z : b._min._z);
            CcPoint3d maxPoint = new CcPoint3d(a._max._x <= b._max._x ? a._max._x : b._max._x,
                                               a._max._y <= b._max._y ? a._max._y : b._max._y,
                                               a._max._z <= b._max._z ? a._max._z : b._max._z);

            if (minPoint._x > maxPoint._x || minPoint._y > maxPoint._y || minPoint._z > maxPoint._z)
                return Empty;

            return new CcBoundingBox(minPoint, maxPoint);
        }

        /// <summary>
        ///  Gets a <see cref="CcBoundingBox"/> including the two provided.
        /// </summary>
        /// <param name="a">
        ///  First <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="b">
        ///  Second <see cref="CcBoundingBox"/>.
        /// </param>
        public static CcBoundingBox Union(CcBoundingBox a, CcBoundingBox b)
        {
            // Invalid inputs are ignored so that a union can be built up starting from Empty or
            // Unset.
            if (!a.IsValid && !b.IsValid)
                return CcBoundingBox.Empty;

            if (!a.IsValid)
                return b;

            if (!b.IsValid)
                return a;

            CcPoint3d minPoint = new CcPoint3d(a._min._x < b._min._x ? a._min._x : b._min._x,
                                               a._min._y < b._min._y ? a._min._y : b._min._y,
                                               a._min._z < b._min._z ? a._min._z : b._min._z);
            CcPoint3d maxPoint = new CcPoint3d(a._max._x > b._max._x ? a._max._x : b._max._x,
                                               a._max._y > b._max._y ? a._max._y : b._max._y,
                                               a._max._z > b._max._z ? a._max._z : b._max._z);

            return new CcBoundingBox(minPoint, maxPoint);
        }

        /// <summary>
        /// Gets a <see cref="CcBoundingBox"/> including its limits and the provided point.
        /// </summary>
        /// <param name="box">
        ///  <see cref="CcBoundingBox"/> to be joined with the <see cref="CcPoint3d"/>.
        /// </param>
        /// <param name="point">
        ///  <see cref="CcPoint3d"/> to be joined with the <see cref="CcBoundingBox"/>.
        /// </param>
        public static CcBoundingBox Union(CcBoundingBox box, CcPoint3d point)
        {
            // An invalid box is replaced by a zero-size box at the point, even when the point
            // itself is invalid.
            if (!box.IsValid)
                return new CcBoundingBox(point, point);

            if (!point.IsValid)
                return box;

            CcPoint3d min = new CcPoint3d(box._min._x < point._x ? box._min._x : point._x,
                                          box._min._y < point._y ? box._min._y : point._y,
                                          box._min._z < point._z ? box._min._z : point._z);
            CcPoint3d max = new CcPoint3d(box._max._x > point._x ? box._max._x : point._x,
                                          box._max._y > point._y ? box._max._y : point._y,
                                          box._max._z > point._z ? box._max._z : point._z);

            return new CcBoundingBox(min, max);
        }

        /// <summary>
        /// Gets a value indicating if the two <see cref="CcBoundingBox"/>es does overlap.
        /// </summary>
        /// <param name="firstBox">
        ///  First <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="secondBox">
        ///  Second <see cref="CcBoundingBox"/>.
        /// </param>
        public static bool Overlap(CcBoundingBox firstBox, CcBoundingBox secondBox)
        {
            return Overlap(firstBox, secondBox, CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Gets a value indicating if the two <see cref="CcBoundingBox"/>es does overlap.
        /// </summary>
        /// <param name="firstBox">
        ///  First <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="secondBox">
        ///  Second <see cref="CcBoundingBox"/>.
        /// </param>
        /// <param name="tolerance">
        ///  The minimum distance that needs to exist between one <see cref="CcBoundingBox"/> and the other to be
        ///  considered that do overlap.
        /// </param>
        public static bool Overlap(CcBoundingBox firstBox, CcBoundingBox secondBox, double tolerance)
        {
            // Validity is not checked, and an inverted box can still report an overlap.
            CcPoint3d firstMin = firstBox.Min;
            CcPoint3d firstMax = firstBox.Max;
            CcPoint3d secondMin = secondBox.Min;
            CcPoint3d secondMax = secondBox.Max;
            // Boxes whose gap on an axis is no more than the tolerance count as overlapping on
            // that axis. With first max 1, second min 1.05 and tolerance 0.1, the x test is true.
            bool xRange = firstMax._x + tolerance >= secondMin._x && secondMax._x + tolerance >= firstMin._x;
            bool yRange = firstMax._y + tolerance >= secondMin._y && secondMax._y + tolerance >= firstMin._y;
            bool zRange = firstMax._z + tolerance >= secondMin._z && secondMax._z + tolerance >= firstMin._z;
            return xRange && yRange && zRange;
        }

        /// <summary>
        /// Gets a <see cref="CcBoundingBox"/> that has been translated by the provided <see cref="CcVector3d"/>.
        /// </summary>
        /// <param name="box">
        ///  <see cref="CcBoundingBox"/> to be translated.
        /// </param>
        /// <param name="translationVector">
        ///  <see cref="CcVector3d"/> of the distance at which the <see cref="CcBoundingBox"/> needs to be translated.
        /// </param>
        public static CcBoundingBox Translate(CcBoundingBox box, CcVector3d translationVector)
        {
            if (!box.IsValid || !translationVector.IsValid)
                return box;

            CcPoint3d min = box.Min;
            min.Translate(ref translationVector);
            CcPoint3d max = box.Max;
            max.Translate(ref translationVector);
            return new CcBoundingBox(min, max);
        }

        /// <summary>
        ///  Gets a <see cref="CcBoundingBox"/> that has been rotated by the parameters provided.
        /// </summary>
        /// <param name="box">
        ///  <see cref="CcBoundingBox"/> to be rotated.
        /// </param>
        /// <param name="angleRadians">
        ///  Angle that needs to be rotated, expressed in radians.
        /// </param>
        /// <param name="rotationAxis">
        ///  <see cref="CcVector3d"/> to be used as rotation axis.
        /// </param>
        /// <param name="rotationCenter">
        ///  <see cref="CcPoint3d"/> to be used as rotation center.
        /// </param>
        public static CcBoundingBox Rotate(CcBoundingBox box, double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            if (!box.IsValid || !rotationAxis.IsValid || !rotationCenter.IsValid)
                return box;

            // All eight corners are rotated, and the result is their bounds, so it encloses the
            // rotated box.
            CcPoint3d[] corners = box.GetCorners();
            for (int i = 0; i < corners.Length; i++)
                corners[i].Rotate(angleRadians, rotationAxis, rotationCenter);
            return new CcBoundingBox(corners);
        }

        /// <summary>
        /// Gets a <see cref="CcBoundingBox"/> that has been scaled by the parameters provided.
        /// </summary>
        /// <param name="box">
        ///  <see cref="CcBoundingBox"/> to be scaled.
        /// </param>
        /// <param name="scaleCenter">
        ///  <see cref="CcPoint3d"/> to be used as scaling center.
        /// </param>
        /// <param name="scaleVector">
        ///  <see cref="CcVector3d"/> representing the X,Y and Z factors by which the
        ///  <see cref="CcBoundingBox"/> needs to be scaled.
        /// </param>
        public static CcBoundingBox Scale(CcBoundingBox box, CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            if (!box.IsValid || !scaleCenter.IsValid || !scaleVector.IsValid)
                return box;

            // Re-sorting through the two-point constructor keeps min and max ordered even when a
            // scale factor is negative.
            CcPoint3d min = box.Min;
            min.Scale(scaleCenter, scaleVector);
            CcPoint3d max = box.Max;
            max.Scale(scaleCenter, scaleVector);
            return new CcBoundingBox(min, max);
        }

        /// <summary>
        ///  Gets a <see cref="CcBoundingBox"/> that has been transformed by the <see cref="CcTMatrix"/> provided.
        /// </summary>
        /// <param name="box">
        ///  <see cref="CcBoundingBox"/> to be transformed.
        /// </param>
        /// <param name="tMatrix">
        ///  <see cref="CcTMatrix"/> to be used to transform the <see cref="CcBoundingBox"/>.
        /// </param>
        public static CcBoundingBox Transform(CcBoundingBox box, ref CcTMatrix tMatrix)
        {
            if (!box.IsValid || !tMatrix.IsValid)
                return box;

            // As with Rotate, all eight corners are mapped, and the result is their bounds, so it
            // encloses the transformed box.
            CcPoint3d[] corners = box.GetCorners();
            for (int i = 0; i < corners.Length; i++)
                corners[i].Transform(ref tMatrix);
            return new CcBoundingBox(corners);
        }

        /// <summary>
        /// Gets a <see cref="string"/> that represents the <see cref="CcBoundingBox"/>.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} : {1}", _min.ToString(), _max.ToString());
        }

        internal CcPoint3d _min;
        internal CcPoint3d _max;
        private bool _isValid;
        
        /// <summary>
        /// Gets a value indicating whether both limits are valid and the minimum does not exceed the maximum in any
        /// axis.
        /// </summary>
        public bool GetIsValid()
        {
            if (!_min.IsValid)
                return false;

            if (!_max.IsValid)
                return false;

            // Valid means both limits are valid and min does not exceed max on any axis; a flat
            // box with min equal to max on an axis still counts as valid.
            return _min._x <= _max._x && _min._y <= _max._y && _min._z <= _max._z;
        }
    }
}
