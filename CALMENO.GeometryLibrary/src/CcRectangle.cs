using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary.Interfaces;
using CALMENO.GeometryLibrary.Rendering;
using OpenTK;
#if NETFRAMEWORK
#endif

namespace CALMENO.GeometryLibrary
{
    public struct CcRectangle : IEpsilonEquatable<CcRectangle>, IValidated
    {
        internal CcPlane _plane;
        internal double _width;
        internal double _height;
        bool _isValid;

        public static implicit operator Rhino.Geometry.Rectangle3d(CcRectangle other)
           => new Rhino.Geometry.Rectangle3d(other._plane, other._width, other._height);

        /// <summary>
        /// Implicitly converts a rhino-rectangle to a ccRectangle with its origin on a (0,0) based plane.
        /// Might result in loosing the original rectangles bounds and its local coordinates.
        /// </summary>
        /// <param name="other"></param>
        public static implicit operator CcRectangle(Rhino.Geometry.Rectangle3d other)
        {
            var plane = other.Plane;
            double ox = Math.Min(other.X.T0, other.X.T1);
            double oy = Math.Min(other.Y.T0, other.Y.T1);
            plane.OriginX -= ox;
            plane.OriginY -= oy;
            return new CcRectangle(plane,
                                 Math.Abs(other.X.T1 - other.X.T0),
                                 Math.Abs(other.Y.T1 - other.Y.T0));
        }

        public IEnumerable<BOData> CreateRBOData()
           => new BOData[] { CreateCurveRBOData(), CreateSurfaceRBOData(false) };
        public IEnumerable<BOData> CreateDBOData()
            => new BOData[] { CreateCurveRBOData(), CreateSurfaceDBOData() };

        public CurveBOData CreateCurveRBOData() => BODataCreator.CreateCurveBOData(Vertices, true);
        public SurfaceBOData CreateSurfaceRBOData(bool reverseNormals)
        {
            var vertices = Vertices;
            var edges = Edges;
            if (vertices == null || edges == null || !Normal.IsValid) return null;
            var nml = reverseNormals ? (-Normal).ToVector3h() : Normal.ToVector3h(); // convert to float

            var sd = new SurfaceBOData();

            // trias
            sd.TriasVertices = new Vector3[] { vertices[0], vertices[1], vertices[2], vertices[3] };
            sd.TriasNormals = new Vector3h[] { nml, nml, nml, nml };
            sd.TriasIndices = new int[] { 0, 1, 2, 0, 2, 3 };

            // lines
            sd.LinesMeshIndices = new int[] { 0, 1, 1, 2, 0, 2, 2, 3, 3, 0 };

            // line selection
            sd.LinesSelectionVertices = new Vector3[] { edges[0].MidPoint, edges[1].MidPoint, edges[2].MidPoint, edges[3].MidPoint };
            sd.LinesSelectionIndices = new int[] { 0, 2, 1, 3 };

            return sd;
        }
        public SurfaceBOData CreateSurfaceDBOData()
        {
            var vertices = Vertices;
            var edges = Edges;
            if (vertices == null || edges == null || !Normal.IsValid) return null;
            var sd = new SurfaceBOData();

            // trias
            sd.TriasVertices = new Vector3[] { vertices[0], vertices[1], vertices[2], vertices[3] };

            // lines
            sd.LinesMeshIndices = new int[] { 0, 1, 1, 2, 0, 2, 2, 3, 3, 0 };

            // line selection
            sd.LinesSelectionVertices = new Vector3[] { edges[0].MidPoint, edges[1].MidPoint, edges[2].MidPoint, edges[3].MidPoint };
            sd.LinesSelectionIndices = new int[] { 0, 2, 1, 3 };

            return sd;
        }

        #region Static factory methods - - - - - - - - - - - - - - - - - - - -
        public CcRectangle(double width, double height)
        {
            _plane = CcPlane.WorldXY;
            _width = width;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }
        public CcRectangle(CcPlane plane, double width, double height)
        {
            _plane = plane;
            _width = width;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }
        public CcRectangle(CcPoint3d origin, double width, double height)
        {
            _plane = CcPlane.WorldXY;
            _plane._origin = origin;
            _width = width;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }
        public CcRectangle(CcPlane referencePlane, CcPoint3d origin, double width, double height)
        {
            _plane = referencePlane;
            _plane._origin = origin;
            _width = width;
            _height = height;
            _isValid = false;
            NeedToValidate = true;
        }
        public CcRectangle(CcPlane plane, CcPoint3d corner)
        {
            _plane = plane;
            CcPoint3d p = plane.PointToPlane(corner);
            _width = p._x;
            _height = p._y;
            _isValid = false;
            NeedToValidate = true;
        }
        public CcRectangle(CcPlane plane, CcPoint3d cornerA, CcPoint3d cornerB)
        {
            CcPoint3d cornerAPlaneAligned = plane.PointToPlane(cornerA);
            CcPoint3d cornerBPlaneAligned = plane.PointToPlane(cornerB);
            _width = Math.Abs(cornerAPlaneAligned._x - cornerBPlaneAligned._x);
            _height = Math.Abs(cornerAPlaneAligned._y - cornerBPlaneAligned._y);
            double ox = Math.Min(cornerAPlaneAligned._x, cornerBPlaneAligned._x);
            double oy = Math.Min(cornerAPlaneAligned._y, cornerBPlaneAligned._y);
            var origin = plane.PointToWorld(new CcPoint3d(ox, oy, 0));
            plane.Origin = origin;
            _plane = plane;
            _isValid = false;
            NeedToValidate = true;
        }
        #endregion Static factory methods

        #region Public properties - - - - - - - - - - - - - - - - - - - -

        /// <summary>
        /// Gets or sets the base plane of this rectangle.
        /// </summary>
        public CcPlane Plane
        {
            get => _plane;
            set { _plane = value; NeedToValidate = true; }
        }

        /// <summary>
        /// Gets or sets the width of this rectangle.
        /// </summary>
        public double Width
        {
            get => _width;
            set { _width = value; NeedToValidate = true; }
        }

        /// <summary>
        /// Gets or sets the height of this rectangle.
        /// </summary>
        public double Height
        {
            get => _height;
            set { _height = value; NeedToValidate = true; }
        }

        /// <summary>
        /// Returns the rectangles origin point(keyvertex).
        /// </summary>
        public CcPoint3d Origin
        {
            get => _plane._origin;
            set { _plane._origin = value; NeedToValidate = true; }
        }

        /// <summary>
        /// Returns the bounding area of this rectangle.
        /// </summary>
        public double Area
        {
            get
            {
                if (!IsValid) return CcMath.UnsetDouble;
                return _width * _height;
            }
        }

        /// <summary>
        /// Returns the geometric center point coordinate of this rectangle.
        /// </summary>         
        public CcPoint3d Center
        {
            get
            {
                if (!IsValid) return CcPoint3d.Unset;
                return _plane.PointAt(_width / 2, _height / 2);

            }
        }

        /// <summary>
        /// Returns the radius length of the rectangles bounding circle.
        /// </summary>         
        public double Circumradius
        {
            get
            {
                double a = _width / 2;
                double b = _height / 2;
                return Math.Sqrt(a * a + b * b);
            }
        }

        /// <summary>
        /// Returns the 4 Corners of this rectangle.
        /// </summary>
        public CcPoint3d[] Vertices
        {
            get
            {
                if (!IsValid) return null;
                return new CcPoint3d[] { Vertex(0), Vertex(1), Vertex(2), Vertex(3) };
            }
        }

        /// <summary>
        /// Returns the four line edges of this rectangle.
        /// </summary>
        public CcLineSegment[] Edges
        {
            get
            {
                if (!IsValid) return null;
                return new CcLineSegment[]
                 {new CcLineSegment(Vertex(0), Vertex(1)),
                  new CcLineSegment(Vertex(1), Vertex(2)),
                  new CcLineSegment(Vertex(2), Vertex(3)),
                  new CcLineSegment(Vertex(3), Vertex(0))};
            }
        }

        internal CcPoint3d[] EdgeMidPoints
        {
            get
            {
                if (!IsValid) return null;
                return new CcPoint3d[] {_plane.PointAt(_width / 2, 0),
                                        _plane.PointAt(_width, _height / 2),
                                        _plane.PointAt(_width / 2, _height),
                                        _plane.PointAt(0, _height / 2)};
            }
        }


        public bool IsSquare => Math.Abs(_width - _height) <= CcSettings.ZeroTolerance;

        public CcVector3d Normal => _plane.Normal;

        public double Perimeter
        {
            get
            {
                if (!IsValid) return CcMath.UnsetDouble;
                return 2 * _width + 2 * _height;
            }
        }
        /// <summary>
        /// Gets the axis-aligned bounding box of the rectangle.
        /// </summary>
        public CcBoundingBox BoundingBox
        {
            get
            {
                if (!IsValid)
                    return CcBoundingBox.Empty;
                else
                    return new CcBoundingBox(Vertices);
            }
        }


        public bool IsUnset
            => _plane.IsUnset && _width == CcMath.UnsetDouble && _height == CcMath.UnsetDouble;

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
        /// Ggets whether this plane is parallel to the world xy-plane.
        /// </summary>
        public bool Is2d => _plane.Is2d;

        public static CcRectangle Unset
            => new CcRectangle(CcPlane.Unset, CcMath.UnsetDouble, CcMath.UnsetDouble);

        /// <summary>
        /// Projects a point to this rectangle, all out of rect points will be projected to its rectangles frame.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public CcPoint3d ClosestPoint(CcPoint3d point)
        {
            return ClosestPoint(point, true);
        }

        /// <summary>
        /// Projects a point to this rectangle. Points inside of the rectangles frame might be relocated to its frame, if allowInterior=false.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="allowInterior"></param>
        /// <returns></returns>

        public CcPoint3d ClosestPoint(CcPoint3d point, bool allowInterior)
        {
            if (!IsValid || !point.IsValid) return CcPoint3d.Unset;

            bool hasSol = _plane.ClosestParameters(point, out double xPara, out double yPara);
            if (!hasSol) return CcPoint3d.Unset;

            bool inside = (xPara >= 0 && xPara <= _width) && (yPara >= 0 && yPara <= _height);

            if (allowInterior && inside) return _plane.PointAt(xPara, yPara);

            if (!inside)
            {
                // point is located beyond the bottom left corner
                if (xPara < 0 && yPara < 0) return _plane.PointAt(0, 0);
                // point is located beyond the bottom right corner
                if (xPara > _width && yPara < 0) return _plane.PointAt(_width, 0);
                // point is located beyond the top right corner
                if (xPara > _width && yPara > _height) return _plane.PointAt(_width, _height);
                // point is located beyond the top left corner
                if (xPara < 0 && yPara > _height) return _plane.PointAt(0, _height);
                // point is located left from the rectangle
                if (xPara < 0) return _plane.PointAt(0, yPara);
                // point is located right from the rectangle
                if (xPara > _width) return _plane.PointAt(_width, yPara);
                // point is located below the rectangle
                if (yPara < 0) return _plane.PointAt(xPara, 0);
                // point is located above the rectangle
                if (yPara > _height) return _plane.PointAt(xPara, _height);
            }

            double rightDist = _width - xPara;
            double topDist = _height - yPara;

            // left or right edges
            if (xPara <= rightDist)
            {
                if (xPara < yPara && xPara < topDist) return _plane.PointAt(0, yPara); //left
                if (yPara <= topDist) return _plane.PointAt(xPara, 0); //bottom
                return _plane.PointAt(xPara, _height); //top
            }
            if (rightDist < yPara && rightDist < topDist) return _plane.PointAt(_width, yPara); //right
            if (yPara <= topDist) return _plane.PointAt(xPara, 0); //down
            return _plane.PointAt(xPara, _height); //top
        }


        /// <summary>
        /// Returns a relation vector for a given point, seeking wether it is contained by this rectangle.
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        public PointRelation Contains(CcPoint3d point)
        {
            // first check if this point is on the same plane
            if (Math.Abs(_plane.DistanceTo(point)) > CcSettings.ZeroTolerance) return PointRelation.OutOfPlane;
            return ContainsProjected(point, CcSettings.ZeroTolerance);
        }

        public PointRelation Contains(CcPoint3d point, double tolerance)
        {
            // first check if this point is on the same plane
            if (Math.Abs(_plane.DistanceTo(point)) > tolerance) return PointRelation.OutOfPlane;
            return ContainsProjected(point, tolerance);
        }

        public PointRelation ContainsProjected(CcPoint3d point)
            => ContainsProjected(point, CcSettings.ZeroTolerance);

        /// <summary>
        /// Returns a relation vector for a given point, seeking wether it is contained by this rectangle.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="tolerance"></param>
        /// <returns></returns>
        public PointRelation ContainsProjected(CcPoint3d point, double tolerance)
        {
            CcPoint3d plnPoint = _plane.PointToPlane(point);
            if (plnPoint._x < -tolerance || plnPoint._x > _width + tolerance
                || plnPoint._y < -tolerance || plnPoint._y > _height + tolerance)
                return PointRelation.Outside;

            if (plnPoint._x > tolerance && plnPoint._x < _width - tolerance
                && plnPoint._y > tolerance && plnPoint._y < _height - tolerance)
                return PointRelation.Inside;

            bool bLeft = plnPoint._x < tolerance;
            bool bRight = plnPoint._x > _width - tolerance;
            bool bDown = plnPoint._y < tolerance;
            bool bTop = plnPoint._y > _height - tolerance;
            if (bLeft && bDown || bLeft && bTop || bRight && bDown || bRight && bTop)
                return PointRelation.OnVertex;

            return PointRelation.OnEdge;
        }

        public CcPoint3d Vertex(int index)
        {
            if (!IsValid)
                return CcPoint3d.Unset;
            switch (index)
            {
                case 0:
                    return _plane.PointAt(0, 0);
                case 1:
                    return _plane.PointAt(_width, 0);
                case 2:
                    return _plane.PointAt(_width, _height);
                case 3:
                    return _plane.PointAt(0, _height);
                default:
                    return CcPoint3d.Unset;
            }
        }

        public CcPoint3d PointAt(double u, double v)
        {
            if (u < 0 || u > _width || v < 0 || v > _height)
                return CcPoint3d.Unset;
            else
                return _plane.PointAt(u, v);
        }

        /// <summary>
        /// Returns coordinates defined by a rectangle boundary parameter.
        /// </summary>
        /// <param name="t"> a normalized planeBoundary parameter between 0 and 4 only.</param>
        /// <returns></returns>
        public CcPoint3d PointAt(double t)
        {
            if (t > 4 || t < 0) return CcPoint3d.Unset;
            if (t == 0 || t == 4) return _plane._origin;
            int flr = (int)Math.Floor(t);
            double fraction = t - flr;

            switch (flr)
            {
                case 0:
                    return _plane.PointAt(_width * fraction, 0);
                case 1:
                    return _plane.PointAt(_width, _height * fraction);
                case 2:
                    return _plane.PointAt(_width - _width * fraction, _height);
                case 3:
                    return _plane.PointAt(0, _height - _height * fraction);
                default:
                    return CcPoint3d.Unset;
            }
        }

        /// <summary>
        /// Manipulates a rectangle by relocating its base plane's origin coordinates to a new given hostPoint.
        /// </summary>
        /// <param name="newOrigin">A new global 3d coordinate Point3d</param>
        /// <returns></returns>
        public bool MoveTo(CcPoint3d newOrigin) => _plane.MoveTo(newOrigin);
        public bool Rotate(double angleRadians, CcVector3d axisOfRotation) 
            => _plane.Rotate(angleRadians, axisOfRotation);
        public bool Rotate(double angleRadians, CcVector3d axisOfRotation, CcPoint3d centerOfRotation) 
            => _plane.Rotate(angleRadians, axisOfRotation, centerOfRotation);
        public bool Scale(double scale)
        {
            if (scale < CcSettings.ZeroTolerance) return false;
            _width *= scale;
            _height *= scale;
            NeedToValidate = true;
            return true;
        }

        public bool Translate(CcVector3d delta) => _plane.Translate(ref delta);

        /// <summary>
        /// Returns a new equidistant rectangle to this world plane, which is orthogonally set apart from this 
        /// instancerectangle by a given vector vec.
        /// </summary>
        public CcRectangle CopyParallel(CcVector3d vec)
        {
            if (!IsValid || !vec.IsValid) return Unset;
            return new CcRectangle(_plane.CopyParallel(vec), _width, _height);
        }

        /// <summary>
        /// Returns a new equidistant rectangle, being offset inwards on each side by a given offset.
        /// A positive offset will reduce the rectangles size, while a negative offset will cobuild
        /// a larger copy. Positive offsets exceeding half of the width or height will result to Unset.
        /// </summary>
        /// <param name="offset">Euclidean distance</param>
        /// <returns></returns>
        public CcRectangle Offset(double offset)
        {
            if (offset > _width / 2 || offset > _height / 2) return Unset;
            var delta = new CcPoint3d(offset, offset, 0);
            var tp = _plane.PointToWorld(delta);
            CcPlane plane = _plane;
            plane.Origin = tp;
            return new CcRectangle(plane, _width - 2 * offset, _height - 2 * offset);
        }

        public bool EpsilonEquals(CcRectangle other) => EpsilonEquals(other, CcSettings.ZeroTolerance);

        public bool EpsilonEquals(CcRectangle other, double tolerance)
        {
            if (!IsValid || !other.IsValid) return false;
            if (_plane.EpsilonEquals(other._plane, tolerance) && Math.Abs(_width - other._width) < tolerance &&
                Math.Abs(_height - other._height) < tolerance) return true;
            return false;
        }


        /// <summary>
        /// Returns if this rectangle is valid.
        /// </summary>
        /// <returns></returns>
        public bool GetIsValid() => _plane.IsValid && CcSettings.IsValidPositiveDouble(_width) && CcSettings.IsValidPositiveDouble(_height);

        #endregion


    }
}
