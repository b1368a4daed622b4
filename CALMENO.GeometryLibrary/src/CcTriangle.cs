using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// A triangle stored as nine coordinates plus three mesh indices. Area, bounding box and center
    /// are computed once at construction and refreshed only by Translate.
    /// </summary>
    public sealed class CcTriangle
    {
        #region [Fields]
        private CcSurfaceMesh _mesh;
        private SurfaceBOData _boData;
        private double _p0_x, _p0_y, _p0_z;
        private double _p1_x, _p1_y, _p1_z;
        private double _p2_x, _p2_y, _p2_z;
        private int _i0, _i1, _i2;
        #endregion

        #region [General]
        /// <summary>
        /// Not always created. Just for save storage of meshes.
        /// </summary>
        public CcSurfaceMesh Mesh
        {
            get
            {
                // The one-triangle mesh is created lazily and cached. Translate clears the cache,
                // so it is rebuilt from the current points on the next read.
                if (_mesh == null)
                {
                    _mesh = new CcSurfaceMesh();
                    _mesh.TriasIndices = new List<int>() { 0, 1, 2 };
                    _mesh.TriasVertices = new CcPointList(new CcPoint3d[]
                    {
                        this.P0, this.P1, this.P2 });
                }

                return _mesh;
            }
        }

        /// <summary>
        /// Gets the BO data object created from the mesh of this triangle.
        /// </summary>
        public SurfaceBOData BOData
        {
            get
            {
                if (_boData == null)
                {
                    // Cached like Mesh, and likewise cleared by Translate.
                    // The cast gives null if CreateBOData returns something other than a
                    // SurfaceBOData.
                    _boData = (Mesh.CreateBOData() as SurfaceBOData);
                }
                return _boData;
            }
        }


        /// <summary>
        /// Common constructor with three points.
        /// </summary>
        public CcTriangle(CcPoint3d p1, CcPoint3d p2, CcPoint3d p3,
            int i1, int i2, int i3)
        {
            _p0_x = p1.X;
            _p0_y = p1.Y;
            _p0_z = p1.Z;
            _p1_x = p2.X;
            _p1_y = p2.Y;
            _p1_z = p2.Z;
            _p2_x = p3.X;
            _p2_y = p3.Y;
            _p2_z = p3.Z;

            _i0 = i1;
            _i1 = i2;
            _i2 = i3;

            // A degenerate triangle keeps Area at 0, and its BoundingBox and Center are left at
            // their default values. GetPointRelation returns Unknown for it.
            this.IsValid = GetIsValid();

            if (this.IsValid)
            {
                // Add also the area
                CcVector3d v1 = new CcVector3d(_p1_x - _p0_x, _p1_y - _p0_y, _p1_z - _p0_z);
                CcVector3d v2 = new CcVector3d(_p2_x - _p0_x, _p2_y - _p0_y, _p2_z - _p0_z);
                // Half the length of the cross product. For example, P0(0,0,0), P1(2,0,0),
                // P2(0,3,0) give cross (0,0,6), so the area is 3.
                this.Area = (CcVector3d.CrossProduct(v1, v2).Length) / 2;

                updateBoundingBox();

                updateCenter();
            }
        }

        /// <summary>
        /// Duplicate constructor.
        /// </summary>
        public CcTriangle(CcTriangle triangle)
        {
            _p0_x = triangle._p0_x;
            _p0_y = triangle._p0_y;
            _p0_z = triangle._p0_z;
            _p1_x = triangle._p1_x;
            _p1_y = triangle._p1_y;
            _p1_z = triangle._p1_z;
            _p2_x = triangle._p2_x;
            _p2_y = triangle._p2_y;
            _p2_z = triangle._p2_z;
            _i0 = triangle._i0;
            _i1 = triangle._i1;
            _i2 = triangle._i2;
            this.IsValid = triangle.IsValid;
            this.Area = triangle.Area;
            this.BoundingBox = triangle.BoundingBox;
            this.Center = triangle.Center;
        }

        /// <summary>
        /// The first coordinates.
        /// </summary>
        public CcPoint3d P0 { get { return new CcPoint3d(_p0_x, _p0_y, _p0_z); } }

        /// <summary>
        /// The second coordinates.
        /// </summary>
        public CcPoint3d P1 { get { return new CcPoint3d(_p1_x, _p1_y, _p1_z); } }

        /// <summary>
        /// The third coordinates.
        /// </summary>
        public CcPoint3d P2 { get { return new CcPoint3d(_p2_x, _p2_y, _p2_z); } }

        /// <summary>
        /// True if all three points are not equal to each other.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Returns true if P0, P1 and P2 all have a Z-coordinate of zero.
        /// </summary>
        public bool Is2d
        {
            // This is an exact comparison with zero, with no tolerance. A z of 1e-12 makes the
            // triangle not 2d.
            get { return _p0_z == 0 && _p1_z == 0 && _p2_z == 0; }
        }

        /// <summary>
        /// Only coinciding vertices within ZeroTolerance make a triangle invalid. Three distinct
        /// collinear points pass and give an area of 0.
        /// </summary>
        public bool GetIsValid()
        {
            double zeroTol = CcSettings.ZeroTolerance;

            if (CcMath.EpsilonEquals(_p0_x, _p1_x, zeroTol) &&
                   CcMath.EpsilonEquals(_p0_y, _p1_y, zeroTol) &&
                   CcMath.EpsilonEquals(_p0_z, _p1_z, zeroTol))
            {
                return false;
            }

            if (CcMath.EpsilonEquals(_p1_x, _p2_x, zeroTol) &&
                   CcMath.EpsilonEquals(_p1_y, _p2_y, zeroTol) &&
                   CcMath.EpsilonEquals(_p1_z, _p2_z, zeroTol))
            {
                return false;
            }

            if (CcMath.EpsilonEquals(_p0_x, _p2_x, zeroTol) &&
                   CcMath.EpsilonEquals(_p0_y, _p2_y, zeroTol) &&
                   CcMath.EpsilonEquals(_p0_z, _p2_z, zeroTol))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The center of the triangle.
        /// Automatically updated when <see cref="Translate"/> is called.
        /// </summary>
        public CcPoint3d Center { get; private set; }

        /// <summary>
        /// The centroid of the triangle.
        /// </summary>
        public CcPoint3d Centroid
        {
            get
            {
                // Center is the vertex average, which is the true centroid of a triangle.
                // InternalCentroid returns the same point.
                return this.Center;
            }
        }

        /// <summary>
        /// The internal centroid of the triangle.
        /// </summary>
        public CcPoint3d InternalCentroid
        {
            get
            {
                return this.Center;
            }
        }


        /// <summary>
        /// An edge starting at P0.
        /// </summary>
        public CcLineSegment Edge1
        {
            get
            {
                return new CcLineSegment(this.P0, this.P1);
            }
        }

        /// <summary>
        /// An edge starting at P1.
        /// </summary>
        public CcLineSegment Edge2
        {
            get
            {
                return new CcLineSegment(this.P1, this.P2);
            }
        }

        /// <summary>
        /// An edge starting at P2.
        /// </summary>
        public CcLineSegment Edge3
        {
            get
            {
                return new CcLineSegment(this.P2, this.P0);
            }
        }

        /// <summary>
        /// Direction vector of edge 1
        /// </summary>
        public CcVector3d Direction1
        {
            get
            {
                return this.P1 - this.P0;
            }
        }

        /// <summary>
        /// Direction vector of edge 2
        /// </summary>
        public CcVector3d Direction2
        {
            get
            {
                return this.P2 - this.P1;
            }
        }

        /// <summary>
        /// Direction vector of edge 3
        /// </summary>
        public CcVector3d Direction3
        {
            get
            {
                return this.P0 - this.P2;
            }
        }

        /// <summary>
        /// The first index position.
        /// </summary>
        public int I0
        { get { return _i0; } }

        /// <summary>
        /// The second index position.
        /// </summary>
        public int I1
        { get { return _i1; } }

        /// <summary>
        /// The third index position.
        /// </summary>
        public int I2
        { get { return _i2; } }

        /// <summary>
        /// The indices of 0-2.
        /// </summary>
        public int[] Indices
        { get { return new int[] { this.I0, this.I1, this.I2 }; } }

        /// <summary>
        /// The area of this face.
        /// </summary>
        public double Area { get; private set; }

        /// <summary>
        /// The bounding box of this face.
        /// </summary>
        public CcBoundingBox BoundingBox { get; private set; }

        /// <summary>
        /// P0-P2 accessable via index.
        /// Returns <see cref="CcPoint3d.Unset"/> if index is out of range.
        /// </summary>
        public CcPoint3d this[int index]
        {
            get
            {
                if (index == 0) { return this.P0; }
                if (index == 1) { return this.P1; }
                if (index == 2) { return this.P2; }
                // Any index other than 0 to 2 gives Unset and does not throw.
                return CcPoint3d.Unset;
            }
        }
        #endregion

        #region [Methods]
        /// <summary>
        /// Duplicates this object.
        /// </summary>
        public CcTriangle Duplicate()
        {
            return new CcTriangle(this);
        }

        /// <summary>
        /// True if at least one of the three vertices is equal to the given point.
        /// False if not.
        /// </summary>
        public bool VertexEquals(CcPoint3d point, double tolerance)
        {
            if (this.P0.EpsilonEquals(point, tolerance)) { return true; }
            if (this.P1.EpsilonEquals(point, tolerance)) { return true; }
            if (this.P2.EpsilonEquals(point, tolerance)) { return true; }
            return false;
        }

        /// <summary>
        /// Returns true if one of the indices are equal in this mesh.
        /// </summary>
        public bool TouchesInMeshUsingIndices(CcTriangle triangle)
        {
            // Matches on shared mesh indices only, not on coordinates. Triangles from different
            // meshes can give false positives.
            var indThis = this.Indices;

            if (indThis.Contains(triangle.I0))
            {
                return true;
            }
            if (indThis.Contains(triangle.I1))
            {
                return true;
            }
            if (indThis.Contains(triangle.I2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true if the point is on at least a part of a boundary segment.
        /// Interior point are not included here.
        /// The tolerance is the maximum tolerance to the boundary segment.
        ///   Tolerance must be greater than the CcSettings.ZeroTolerance!
        /// </summary>
        public bool IsOnBoundary(CcPoint3d point, double tolerance)
        {
            // Distance is tested against each edge in turn. The strict less-than means a point
            // exactly at the tolerance distance is not on the boundary.
            if (this.Edge1.DistanceTo(point, true) < tolerance) { return true; }
            if (this.Edge2.DistanceTo(point, true) < tolerance) { return true; }
            if (this.Edge3.DistanceTo(point, true) < tolerance) { return true; }
            return false;
        }

        /// <summary>
        /// Returns true if the segment lies on at least a part of a boundary segment.
        /// Interior segments are not included here.
        /// The tolerance is the maximum tolerance to the boundary segment.
        /// </summary>
        public bool IsOnBoundary(CcLineSegment seg, double tolerance)
        {
            // Both endpoints must lie near the same edge. A segment whose ends are near two
            // different edges is not on the boundary.
            if (this.Edge1.DistanceTo(seg.StartPoint, true) < tolerance)
            {
                if (this.Edge1.DistanceTo(seg.EndPoint, true) < tolerance)
                {
                    return true;
                }
            }

            if (this.Edge2.DistanceTo(seg.StartPoint, true) < tolerance)
            {
                if (this.Edge2.DistanceTo(seg.EndPoint, true) < tolerance)
                {
                    return true;
                }
            }

            if (this.Edge3.DistanceTo(seg.StartPoint, true) < tolerance)
            {
                if (this.Edge3.DistanceTo(seg.EndPoint, true) < tolerance)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the relation from the parameter point to this triangle.
        ///  Tolerance must be greater than the CcSettings.ZeroTolerance!
        /// </summary>
        public PointRelation GetPointRelation(ref CcPoint3d point, double tolerance)
        {
            // Area 0 also covers collinear triangles, for which the plane normal below would be
            // undefined.
            if (!this.IsValid || this.Area == 0)
            {
                return PointRelation.Unknown;
            }

            // At first verify out of plane.
            double distanceTolerance = tolerance;
            double planarityTolerance = CcSettings.PlanarityTolerance;
            double zeroTolerance = CcSettings.ZeroTolerance;

            CcVector3d q = (point - this.P0);
            CcVector3d n = CcVector3d.CrossProduct(this.P1 - this.P0, this.P2 - this.P0);

            // This is the signed distance from the point to the plane, compared against
            // PlanarityTolerance rather than the tolerance argument.
            if (Math.Abs((n.ToUnitVector() * q)) > planarityTolerance)
            {
                return PointRelation.OutOfPlane;
            }

            // bounding box test
            if (((point.X < _p0_x - distanceTolerance) &&
                      (point.X < _p1_x - distanceTolerance) &&
                      (point.X < _p2_x - distanceTolerance)) ||
                     ((point.X > _p0_x + distanceTolerance) &&
                      (point.X > _p1_x + distanceTolerance) &&
                      (point.X > _p2_x + distanceTolerance)) ||
                     ((point.Y < _p0_y - distanceTolerance) &&
                      (point.Y < _p1_y - distanceTolerance) &&
                      (point.Y < _p2_y - distanceTolerance)) ||
                     ((point.Y > _p0_y + distanceTolerance) &&
                      (point.Y > _p1_y + distanceTolerance) &&
                      (point.Y > _p2_y + distanceTolerance)) ||
                     ((point.Z < _p0_z - distanceTolerance) &&
                      (point.Z < _p1_z - distanceTolerance) &&
                      (point.Z < _p2_z - distanceTolerance)) ||
                     ((point.Z > _p0_z + distanceTolerance) &&
                      (point.Z > _p1_z + distanceTolerance) &&
                      (point.Z > _p2_z + distanceTolerance)))
            {
                return PointRelation.Outside;
            }

            // Compute vectors
            CcVector3d v0 = this.P1 - this.P0,
                v1 = this.P2 - this.P0,
                v2 = point - this.P0;

            // Compute dot products
            double dot00 = CcVector3d.DotProduct(v0, v0),
                dot01 = CcVector3d.DotProduct(v0, v1),
                dot02 = CcVector3d.DotProduct(v0, v2),
                dot11 = CcVector3d.DotProduct(v1, v1),
                dot12 = CcVector3d.DotProduct(v1, v2);

            // Compute barycentric coordinates
            double invDenom = dot00 * dot11 - dot01 * dot01,
                u = (dot11 * dot02 - dot01 * dot12) / invDenom,
                v = (dot00 * dot12 - dot01 * dot02) / invDenom,
                w = 1.0 - u - v;

            // Check if point is in triangle
            if (u >= -zeroTolerance && v >= -zeroTolerance &&
                w >= -zeroTolerance && u <= 1 + zeroTolerance &&
                v <= 1 + zeroTolerance && w <= 1 + zeroTolerance)
            {
                // on vertex
                if ((CcMath.EpsilonEquals(u, 0, zeroTolerance) ||
                       CcMath.EpsilonEquals(u, 1, zeroTolerance)) &&
                       (CcMath.EpsilonEquals(v, 0, zeroTolerance) ||
                       CcMath.EpsilonEquals(v, 1, zeroTolerance)) &&
                       (CcMath.EpsilonEquals(w, 0, zeroTolerance) ||
                       CcMath.EpsilonEquals(w, 1, zeroTolerance)))
                {
                    return PointRelation.OnVertex;
                }

                // on edge
                if (CcMath.EpsilonEquals(u, 0, zeroTolerance) ||
                    CcMath.EpsilonEquals(u, 1, zeroTolerance) ||
                    CcMath.EpsilonEquals(v, 0, zeroTolerance) ||
                    CcMath.EpsilonEquals(v, 1, zeroTolerance) ||
                    CcMath.EpsilonEquals(w, 0, zeroTolerance) ||
                    CcMath.EpsilonEquals(w, 1, zeroTolerance))
                {
                    return PointRelation.OnEdge;
                }

                // inside
                return PointRelation.Inside;
            }

            return PointRelation.Outside;
        }

        /// <summary>
        /// Returns the distance from the parameter point to this face.
        /// Furthermore calculate the QParameter (u, v) of the calculated
        /// point of this distance calculation.
        /// </summary>
        public double DistanceTo(double pointX,
              double pointY, double pointZ,
              out double u, out double v)
        {
            double Bx_minus_Ax = _p1_x - _p0_x;
            double By_minus_Ay = _p1_y - _p0_y;
            double Bz_minus_Az = _p1_z - _p0_z;
            double Cx_minus_Ax = _p2_x - _p0_x;
            double Cy_minus_Ay = _p2_y - _p0_y;
            double Cz_minus_Az = _p2_z - _p0_z;
            double Ax_minus_Qx = _p0_x - pointX;
            double Ay_minus_Qy = _p0_y - pointY;
            double Az_minus_Qz = _p0_z - pointZ;
            double a = Bx_minus_Ax * Bx_minus_Ax +
                         By_minus_Ay * By_minus_Ay +
                         Bz_minus_Az * Bz_minus_Az;
            double b = Bx_minus_Ax * Cx_minus_Ax +
                         By_minus_Ay * Cy_minus_Ay +
                         Bz_minus_Az * Cz_minus_Az;
            double c = Cx_minus_Ax * Cx_minus_Ax +
                         Cy_minus_Ay * Cy_minus_Ay +
                         Cz_minus_Az * Cz_minus_Az;
            double d = Bx_minus_Ax * Ax_minus_Qx +
                         By_minus_Ay * Ay_minus_Qy +
                         Bz_minus_Az * Az_minus_Qz;
            double e = Cx_minus_Ax * Ax_minus_Qx +
                         Cy_minus_Ay * Ay_minus_Qy +
                         Cz_minus_Az * Az_minus_Qz;
            double f = Ax_minus_Qx * Ax_minus_Qx +
                         Ay_minus_Qy * Ay_minus_Qy +
                         Az_minus_Qz * Az_minus_Qz;
            // Closest point on the triangle to Q, found as P0 + s·(P1−P0) + t·(P2−P0). The signs
            // of s, t and s+t−det select one of seven regions: the interior, three edges or three
            // vertices. det is greater than zero only for a non-degenerate triangle; when det is
            // 0, the interior branch divides by zero.
            double det = a * c - b * b;
            double s = b * e - c * d;
            double t = b * d - a * e;
            double distance_squared;

            if (s + t <= det)
            {
                if (s < 0)
                {
                    if (t < 0)
                    {
                        if (d < 0)
                        {
                            t = 0;
                            if (-d >= a)
                            {
                                s = 1;
                                distance_squared = a + 2D * d + f;
                            }
                            else
                            {
                                s = -d / a;
                                distance_squared = d * s + f;
                            }
                        }
                        else
                        {
                            s = 0;
                            if (e >= 0)
                            {
                                t = 0;
                                distance_squared = f;
                            }
                            else if (-e >= c)
                            {
                                t = 1;
                                distance_squared = c + 2D * e + f;
                            }
                            else
                            {
                                t = -e / c;
                                distance_squared = e * t + f;
                            }
                        }
                    }
                    else
                    {
                        s = 0;
                        if (e >= 0)
                        {
                            t = 0;
                            distance_squared = f;
                        }
                        else if (-e >= c)
                        {
                            t = 1;
                            distance_squared = c + 2D * e + f;
                        }
                        else
                        {
                            t = -e / c;
                            distance_squared = e * t + f;
                        }
                    }
                }
                else if (t < 0)
                {
                    t = 0;
                    if (d >= 0)
                    {
                        s = 0;
                        distance_squared = f;
                    }
                    else if (-d >= a)
                    {
                        s = 1;
                        distance_squared = a + 2D * d + f;
                    }
                    else
                    {
                        s = -d / a;
                        distance_squared = d * s + f;
                    }
                }
                else
                {
                    // This is the interior region, where the unconstrained minimum already lies
                    // inside the triangle.
                    double invDet = 1D / det;
                    s *= invDet;
                    t *= invDet;
                    distance_squared = s * (a * s + b * t + 2D * d) +
                                       t * (b * s + c * t + 2D * e) + f;
                }
            }
            else if (s < 0)
            {
                // Region beyond the P1–P2 edge and the P0–P2 side. The minimum is clamped along
                // the s + t = 1 edge or to the s = 0 edge.
                double tmp0 = b + d;
                double tmp1 = c + e;
                if (tmp1 > tmp0)
                {
                    double numer = tmp1 - tmp0;
                    double denom = a - 2 * b + c;
                    if (numer >= denom)
                    {
                        s = 1;
                        t = 0;
                        distance_squared = a + 2 * d + f;
                    }
                    else
                    {
                        s = numer / denom;
                        t = 1 - s;
                        distance_squared = s * (a * s + b * t + 2 * d) +
                                           t * (b * s + c * t + 2 * e) + f;
                    }
                }
                else
                {
                    s = 0;
                    if (tmp1 <= 0)
                    {
                        t = 1;
                        distance_squared = c + 2 * e + f;
                    }
                    else if (e >= 0)
                    {
                        t = 0;
                        distance_squared = f;
                    }
                    else
                    {
                        t = -e / c;
                        distance_squared = e * t + f;
                    }
                }
            }
            else if (t < 0)
            {
                double tmp0 = b + e;
                double tmp1 = a + d;
                if (tmp1 > tmp0)
                {
                    double numer = tmp1 - tmp0;
                    double denom = a - 2 * b + c;
                    if (numer >= denom)
                    {
                        t = 1;
                        s = 0;
                        distance_squared = c + 2 * e + f;
                    }
                    else
                    {
                        t = numer / denom;
                        s = 1 - t;
                        distance_squared = s * (a * s + b * t + 2 * d) +
                                           t * (b * s + c * t + 2 * e) + f;
                    }
                }
                else
                {
                    t = 0;
                    if (tmp1 <= 0)
                    {
                        s = 1;
                        distance_squared = a + 2 * d + f;
                    }
                    else if (d >= 0)
                    {
                        s = 0;
                        distance_squared = f;
                    }
                    else
                    {
                        s = -d / a;
                        distance_squared = d * s + f;
                    }
                }
            }
            else
            {
                // Region beyond the hypotenuse alone, so the point is projected onto the s + t = 1
                // edge and clamped to [0,1].
                double numer = c + e - b - d;
                if (numer <= 0)
                {
                    s = 0;
                    t = 1;
                    distance_squared = c + 2 * e + f;
                }
                else
                {
                    double denom = a - 2 * b + c;
                    if (numer >= denom)
                    {
                        s = 1;
                        t = 0;
                        distance_squared = a + 2 * d + f;
                    }
                    else
                    {
                        s = numer / denom;
                        t = 1 - s;
                        distance_squared = s * (a * s + b * t + 2 * d) +
                                           t * (b * s + c * t + 2 * e) + f;
                    }
                }
            }

            //account for numerical round-off error
            if (distance_squared < 0)
            {
                distance_squared = 0;
            }

            double dist = Math.Sqrt(distance_squared);

            // u and v are the parameters along P1−P0 and P2−P0, not the barycentric u and v used
            // in GetPointRelation.
            u = s;
            v = t;

            return dist;
        }

        /// <summary>
        /// To array.
        /// </summary>
        public CcPoint3d[] ToArray()
        {
            return new CcPoint3d[] { this.P0, this.P1, this.P2 };
        }

        /// <summary>
        /// To list.
        /// </summary>
        public List<CcPoint3d> ToList()
        {
            return new List<CcPoint3d>(3) { this.P0, this.P1, this.P2 };
        }


        /// <summary>
        /// Re-calculate the bounding box.
        /// </summary>
        void updateBoundingBox()
        {
            double minX = Math.Min(Math.Min(_p0_x, _p1_x), _p2_x);
            double minY = Math.Min(Math.Min(_p0_y, _p1_y), _p2_y);
            double minZ = Math.Min(Math.Min(_p0_z, _p1_z), _p2_z);

            double maxX = Math.Max(Math.Max(_p0_x, _p1_x), _p2_x);
            double maxY = Math.Max(Math.Max(_p0_y, _p1_y), _p2_y);
            double maxZ = Math.Max(Math.Max(_p0_z, _p1_z), _p2_z);

            this.BoundingBox = new CcBoundingBox(minX, minY, minZ, maxX, maxY, maxZ);
        }

        /// <summary>
        /// Re-calculate the center.
        /// </summary>
        void updateCenter()
        {
            double x = (_p0_x + _p1_x + _p2_x) / 3;
            double y = (_p0_y + _p1_y + _p2_y) / 3;
            double z = (_p0_z + _p1_z + _p2_z) / 3;
            this.Center = new CcPoint3d(x, y, z);
        }

        /// <summary>
        /// Translate this object by the translation vector.
        /// </summary>
        public void Translate(ref CcVector3d transVector)
        {
            // The translation moves the points, then center and box are refreshed; Area does not
            // change. The cached Mesh and BOData are cleared and rebuilt on their next read.
            _mesh = null;
            _boData = null;
            _p0_x += transVector.X;
            _p0_y += transVector.Y;
            _p0_z += transVector.Z;

            _p1_x += transVector.X;
            _p1_y += transVector.Y;
            _p1_z += transVector.Z;

            _p2_x += transVector.X;
            _p2_y += transVector.Y;
            _p2_z += transVector.Z;

            updateCenter();
            updateBoundingBox();
        }

        /// <summary>
        /// Returns a string containing the three points.
        /// </summary>
        public override string ToString()
        {
            return String.Format(
                "Triangle ({0}, {1}, {2}), ({3}, {4}, {5}), ({6}, {7}, {8})",
                _p0_x, _p0_y, _p0_z, _p1_x, _p1_y, _p1_z, _p2_x, _p2_y, _p2_z);
        }
        #endregion
    }
}
