using CALMENO.GeometryLibrary.Interfaces;
using CALMENO.GeometryLibrary.Rendering;
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a two-dimensional regular polygon in three-dimensional space.
    /// A regular polygon has all its sides of equal length and all its interior angles equal.
    /// The polygon is defined by its plane, circumradius, and number of sides.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    [TypeConverter(typeof(StructJsonTypeConverter<CcRegularPolygon>))]
#if NET5_0_OR_GREATER
    [JsonConverter(typeof(StructJsonConverter<CcRegularPolygon>))]
#endif
    public struct CcRegularPolygon : IEpsilonEquatable<CcRegularPolygon>, IValidated
    {
        internal CcPlane _plane;
        internal double _circumradius;
        internal int _numSides;
        private bool _isValid;

        /// <summary>
        /// Gets the Curve Rendering BO Data for this regular polygon.
        /// This method creates the data needed to render the polygon edges in a 3D environment.
        /// </summary>
        /// <remarks>
        /// The creation of the data does not contemplate the change from ComplexUVs to SimpleUVs in OT4.
        /// For using SimpleUVs it is necessary to specify another constructor.
        /// </remarks>
        /// <returns>A CurveBOData object containing rendering information for the polygon edges.</returns>
        public CurveBOData CreateCurveRBOData()
        {
            return BODataCreator.CreateCurveBOData(this.Vertices, true);
        }

        /// <summary>
        /// Gets the Surface Rendering BO Data for this regular polygon.
        /// This method creates the data needed to render the filled polygon surface in a 3D environment.
        /// </summary>
        /// <remarks>
        /// The creation of the data does not contemplate the change from <see cref="MappedUVs"/> to <see cref="XYUVs"/> in OT4.
        /// For using XYUVs it is necessary to specify another constructor.
        /// </remarks>
        /// <param name="reverseNormals">If <see langword="true"/>, reverses the <see cref="Normal"/> of the <see cref="GetVertices()"/>.</param>
        /// <returns>A SurfaceBOData object containing rendering information for the filled polygon, including vertex positions, normals, UVs, and indices.</returns>
        public SurfaceBOData CreateSurfaceRBOData(bool reverseNormals)
        {
            var vertices = Vertices;
            var edges = Edges;
            var surfaceRBOData = BODataCreator.CreateSurfaceBOData(Center, vertices, reverseNormals ? -Normal : Normal);

            if (_numSides == 3)
            {
                surfaceRBOData.LinesSelectionVertices = new OpenTK.Vector3[]
                {
                    vertices[0],
                    edges[1].MidPoint,
                    edges[0].PointAt(0.6),
                    edges[2].PointAt(0.4)
                };
            }
            else if (_numSides == 4)
            {
                surfaceRBOData.LinesSelectionVertices = new OpenTK.Vector3[]
                {
                    edges[0].MidPoint,
                    edges[2].MidPoint,
                    edges[1].MidPoint,
                    edges[3].MidPoint
                };
            }
            else if (CcMath.IsEven(_numSides))
            {
                if (_numSides % 4 == 0)
                {
                    surfaceRBOData.LinesSelectionVertices = new OpenTK.Vector3[]
                    {
                        vertices[0],
                        vertices[_numSides / 2],
                        vertices[_numSides / 4],
                        vertices[_numSides / 4 * 3]
                    };
                }
                else
                {
                    int quarterNum = _numSides / 4;
                    surfaceRBOData.LinesSelectionVertices = new OpenTK.Vector3[]
                    {
                        vertices[0],
                        vertices[_numSides / 2],
                        edges[quarterNum].MidPoint,
                        edges[_numSides - quarterNum - 1].MidPoint
                    };
                }
            }
            else // odd num
            {
                int quarterNum = _numSides / 4;
                if (_numSides % 4 == 1)
                {
                    surfaceRBOData.LinesSelectionVertices = new OpenTK.Vector3[]
                    {
                        vertices[0],
                        edges[_numSides / 2].MidPoint,
                        edges[quarterNum].PointAt(0.25),
                        edges[_numSides - quarterNum - 1].PointAt(0.75)
                    };
                }
                else
                {
                    surfaceRBOData.LinesSelectionVertices = new OpenTK.Vector3[]
                    {
                        vertices[0],
                        edges[_numSides / 2].MidPoint,
                        edges[quarterNum].PointAt(0.75),
                        edges[_numSides - quarterNum - 1].PointAt(0.25)
                    };
                }

            }

            surfaceRBOData.LinesSelectionIndices = new int[] { 0, 1, 2, 3 };

            return surfaceRBOData;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcRegularPolygon"/> struct.
        /// </summary>
        /// <param name="circumradius">Circumradius of the Regular Polygon.</param>
        /// <param name="numSides">Number of sides of the Regular Polygon.</param>
        public CcRegularPolygon(double circumradius, int numSides)
        {
            _plane = CcPlane.WorldXY;
            _circumradius = circumradius;
            _numSides = numSides;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcRegularPolygon"/> struct.
        /// </summary>
        /// <param name="plane">Plane of the Regular Polygon.</param>
        /// <param name="circumradius">Circumradius of the Regular Polygon.</param>
        /// <param name="numSides">Number of sides of the Regular Polygon.</param>
        public CcRegularPolygon(CcPlane plane, double circumradius, int numSides)
        {
            _plane = plane;
            _circumradius = circumradius;
            _numSides = numSides;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary> Initializes a new instance of the <see cref="CcRegularPolygon"/> struct.
        /// </summary>
        /// <param name="center">Center of the Regular Polygon.</param>
        /// <param name="circumradius">Circumradius of the Regular Polygon.</param>
        /// <param name="numSides">Number of sides of the Regular Polygon.</param>
        public CcRegularPolygon(CcPoint3d center, double circumradius, int numSides)
        {
            _plane = CcPlane.WorldXY;
            _plane._origin = center;
            _circumradius = circumradius;
            _numSides = numSides;
            _isValid = false;
            NeedToValidate = true;
        }

        /// <summary> Initializes a new instance of the <see cref="CcRegularPolygon"/> struct.
        /// </summary>
        /// <param name="plane">Plane of the Regular Polygon.</param>
        /// <param name="center">Center of the Regular Polygon.</param>
        /// <param name="circumradius">Circumradius of the Regular Polygon.</param>
        /// <param name="numSides">Number of sides of the Regular Polygon.</param>
        public CcRegularPolygon(CcPlane plane, CcPoint3d center, double circumradius, int numSides)
        {
            _plane = plane;
            _circumradius = circumradius;
            _plane._origin = center;
            _numSides = numSides;
            _isValid = false;
            NeedToValidate = true;
        }

        #region Public Properties

        /// <summary>
        /// Gets or sets the <see cref="CcPlane"/> of the Regular Polygon. Cannot be null.
        /// </summary>
        public CcPlane Plane
        {
            get => _plane;
            set
            {
                _plane = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Circumradius of the Regular Polygon.
        /// </summary>
        public double Circumradius
        {
            get => _circumradius;
            set
            {
                _circumradius = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Number of sides of the Regular Polygon.
        /// </summary>
        public int NumSides
        {
            get => _numSides;
            set
            {
                _numSides = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Center point of the Regular Polygon (alias of the <see cref="Origin"/> property).
        /// </summary>
        public CcPoint3d Center
        {
            get => _plane._origin;
            set
            {
                _plane._origin = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Origin point of the Regular Polygon (alias of the <see cref="Center"/> property).
        /// </summary>
        public CcPoint3d Origin
        {
            get => _plane._origin;
            set
            {
                _plane._origin = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Circumdiameter of the Regular Polygon.
        /// </summary>
        public double Circumdiameter
        {
            get => 2 * _circumradius;
            set
            {
                _circumradius = value / 2;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Indiameter of the Regular Polygon.
        /// </summary>
        public double Indiameter
        {
            get => 2 * _circumradius * Math.Cos(Math.PI / _numSides);
            set
            {
                _circumradius = 0.5 * value / Math.Cos(Math.PI / _numSides);
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Inradius of the Regular Polygon.
        /// </summary>
        public double Inradius
        {
            get => _circumradius * Math.Cos(Math.PI / _numSides);
            set
            {
                _circumradius = value / Math.Cos(Math.PI / _numSides);
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets or sets the Length of the sides of the Regular Polygon.
        /// </summary>
        public double SideLength
        {
            get => 2 * _circumradius * Math.Sin(Math.PI / _numSides);
            set
            {
                _circumradius = 0.5 * value / Math.Sin(Math.PI / _numSides);
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Gets the Central Angle of the Regular Polygon in radians.
        /// </summary>
        public double CentralAngle => 2 * Math.PI / _numSides;

        /// <summary>
        /// Gets the Central Angle of the Regular Polygon in degrees.
        /// </summary>
        public double CentralAngleDegrees => 360.0 / _numSides;

        /// <summary>
        /// Gets the Interior Angle of the Regular Polygon in radians.
        /// </summary>
        public double InteriorAngle => (_numSides - 2) * Math.PI / _numSides;

        /// <summary>
        /// Gets the Interior Angle of the Regular Polygon in degrees.
        /// </summary>
        public double InteriorAngleDegrees => (_numSides - 2) * 180.0 / _numSides;

        /// <summary>
        /// Gets the Edges of the Regular Polygon.
        /// </summary>
        public CcLineSegment[] Edges => GetEdges();

        /// <summary>
        /// Gets the Perimeter of the Regular Polygon.
        /// </summary>
        public double Perimeter => _numSides * SideLength;

        /// <summary>
        /// Gets the Vertices/Corners of the Regular Polygon.
        /// </summary>
        public CcPoint3d[] Vertices => GetVertices();

        /// <summary>
        /// Gets the Normal vector of the Regular Polygon.
        /// </summary>
        public CcVector3d Normal => _plane._zAxis;

        /// <summary>
        /// Gets the Axis-Aligned Bounding Box Object of the Regular Polygon.
        /// </summary>
        public CcBoundingBox BoundingBox => new CcBoundingBox(Vertices);

        /// <summary>
        /// Gets a value indicating whether the object is Unset.
        /// </summary>
        public bool IsUnset => _plane.IsUnset && _circumradius == CcMath.UnsetDouble && _numSides == CcMath.UnsetInt;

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

        /// <summary>
        /// Gets a value indicating whether the object is 2d.
        /// </summary>
        public bool Is2d => _plane.Is2d;

        #endregion

        #region Public Static Properties

        /// <summary>
        /// Return the unset instance of the <see cref="CcRegularPolygon"/> class.
        /// </summary>
        public static CcRegularPolygon Unset => new CcRegularPolygon(CcPlane.Unset, CcMath.UnsetDouble, CcMath.UnsetInt);

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the edges of the Regular Polygon.
        /// </summary>
        public CcLineSegment[] GetEdges()
        {
            if (IsValid == false)
                return null;

            var vertices = GetVertices();

            CcLineSegment[] edges = new CcLineSegment[_numSides];
            for (int i = 0; i < _numSides - 1; i++)
            {
                edges[i] = new CcLineSegment(vertices[i], vertices[i + 1]);
            }
            edges[_numSides - 1] = new CcLineSegment(vertices[_numSides - 1], vertices[0]);

            return edges;

        }

        /// <summary>
        /// Gets the vertices of the Regular Polygon.
        /// </summary>
        public CcPoint3d[] GetVertices()
        {
            if (IsValid == false)
                return null;

            double delta = 2 * Math.PI / _numSides;

            CcPoint3d[] vertices = new CcPoint3d[_numSides];
            vertices[0] = _plane.PointAt(_circumradius, 0, 0);
            for (int i = 1; i < _numSides; i++)
            {
                vertices[i] = _plane.PointAt(_circumradius * Math.Cos(i * delta), _circumradius * Math.Sin(i * delta), 0);
            }

            return vertices;
        }

        /// <summary>
        /// Gets the normal vector of a specific side of the Regular Polygon.
        /// </summary>
        /// <param name="sideIndex">Index of the side to get the normal from (starting from zero).</param>
        /// <returns>Normal vector <see cref="CcVector3d"/>. If error the <see cref="CcVector3d.Unset"/> will be returned.</returns>
        public CcVector3d NormalAt(int sideIndex)
        {
            if (IsValid == false || sideIndex >= _numSides)
                return CcVector3d.Unset;

            double delta = 2 * Math.PI / _numSides;
            double halfDelta = delta / 2;
            return (_plane.PointAt(Math.Cos(sideIndex * delta + halfDelta), Math.Sin(sideIndex * delta + halfDelta), 0) - _plane._origin).ToUnitVector();
        }

        /// <summary>
        /// Move the current <see cref="CcRegularPolygon"/> to a new location.
        /// </summary>
        /// <param name="newCenter"> The new origin of the regular polygon.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool MoveTo(CcPoint3d newCenter)
        {
            return _plane.MoveTo(newCenter);
        }

        /// <summary>
        /// Reverses the plane <see cref="_plane"/>.
        /// </summary>
        public void Reverse()
        {
            _plane.Reverse();
        }

        /// <summary>
        /// Rotates the regular polygon by a given angle.
        /// </summary>
        /// <param name="angle">Angle to rotate by in radians.</param>
        /// <param name="axis">Axis: <see cref="CcVector3d"/> to rotate around.</param>
        /// <returns>True on success, false otherwise.</returns>
        public bool Rotate(double angle, CcVector3d axis)
        {
            return _plane.Rotate(angle, axis);
        }

        /// <summary>
        /// Rotates the regular polygon by a given angle around a given center of rotation.
        /// </summary>
        /// <param name="angle">Angle to rotate by in radians.</param>
        /// <param name="axis">Axis <see cref="CcVector3d"/> to rotate around.</param>
        /// <param name="point">Center of rotation <see cref="CcPoint3d"/> to rotate around.</param>
        /// <returns>True on success, false otherwise.</returns>
        public bool Rotate(double angle, CcVector3d axis, CcPoint3d point)
        {
            return _plane.Rotate(angle, axis, point);
        }

        /// <summary>
        /// Translates the Regular Polygon by a given <see cref="CcVector3d"/> vector.
        /// </summary>
        /// <param name="delta"><see cref="CcVector3d"/> to translate by.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool Translate(CcVector3d delta)
        {
            return _plane.Translate(ref delta);
        }

        /// <summary>
        /// Scales the regular polygon by a factor (center of scale is <see cref="Center"/> point).
        /// </summary>
        /// <param name="scale">Scale factor.</param>
        public bool Scale(double scale)
        {
            if (scale <= CcSettings.ZeroTolerance)
                return false;

            _circumradius *= scale;
            return true;
        }

        /// <summary>
        /// Transform the RegularPolygon using a TMatrix.
        /// </summary>
        /// <param name="tMatrix"> The tMatrix to transform with.</param>
        /// <returns>True if success, false otherwise.</returns>
        public bool Transform(ref CcTMatrix tMatrix)
        {
            bool result = _plane.Transform(ref tMatrix);
            NeedToValidate = true;

            return result && IsValid;
        }

        /// <summary>
        /// Copy the current <see cref="CcRegularPolygon"/> as a parallel RegularPolygon.
        /// </summary>
        /// <param name="vec">The vector for the parallel copy.</param>
        /// <returns>A new instance of a parallel <see cref="CcRegularPolygon"/>.</returns>
        public CcRegularPolygon CopyParallel(CcVector3d vec)
        {
            if (IsValid == false || vec.IsValid == false)
                return Unset;

            return new CcRegularPolygon(_plane.CopyParallel(vec), _circumradius, _numSides);
        }

        /// <summary>
        /// Offsets the Regular Polygon by a specified distance in its plane.
        /// </summary>
        /// <param name="offset">The distance to offset the polygon by (positive values will create a larger polygon, negative values will create a smaller polygon).</param>
        /// <returns>A new <see cref="CcRegularPolygon"/> with its circumradius increased or decreased by the offset value, or <see cref="Unset"/> if the resulting polygon would be invalid.</returns>
        public CcRegularPolygon Offset(double offset)
        {
            if (offset <= -_circumradius)
                return Unset;

            return new CcRegularPolygon(_plane, _circumradius + offset, _numSides);
        }
        #endregion

        #region IEquality Methods
        /// <summary>
        /// Returns a value indicating whether this instance is equal to a specified
        /// <see cref="CcRegularPolygon"/> using the given epsilon as tolerance value.
        /// </summary>
        /// <param name="other">The <see cref="CcRegularPolygon"/> to compare with this instance.</param>
        public bool EpsilonEquals(CcRegularPolygon other)
        {
            return EpsilonEquals(other, CcSettings.ZeroTolerance);
        }

        /// <summary>
        /// Returns an indication whether this instance is equal to a specified
        /// <see cref="CcRegularPolygon"/> using the given epsilon as tolerance value.
        /// </summary>
        /// <param name="other">The <see cref="CcRegularPolygon"/> to compare with this instance.</param>
        /// <param name="tolerance">The tolerance to test.</param>
        public bool EpsilonEquals(CcRegularPolygon other, double tolerance)
        {
            // Check if valid
            if (IsValid == false || other.IsValid == false)
                return false;

            return CcMath.EpsilonEquals(_circumradius, other._circumradius, tolerance)
                && _plane.EpsilonEquals(other._plane, tolerance)
                && _numSides == other._numSides;
        }
        #endregion


        /// <summary>
        /// Validates the object.
        /// </summary>
        /// <returns>Returns <see langword="true"/> if valid, <see langword="false"/> otherwise.</returns>
        public bool GetIsValid()
        {
            return _plane.IsValid
                && CcSettings.IsValidPositiveDouble(_circumradius) && _numSides > 0;
        }

    }
}
