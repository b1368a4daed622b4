using System.Collections.Generic;
using GShark.ExtensionMethods;
using GShark.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// LShape profile.
    /// </summary>
    public sealed class CcLShapeProfile : CcParameterizedProfile
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CcLShapeProfile"/> class, placing in plane.Origin the middle point of the LShape profile.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="width">Dimension along X.</param>
        /// <param name="depth">Dimension along Y.</param>
        /// <param name="thickness">Thickness of the legs.</param>
        /// <param name="name">The name.</param>
        public CcLShapeProfile(CcProfileResultingType resultingType, double width, double depth, double thickness, string name = null)
            : base(resultingType, name)
        {
            // A section built without a position is valid only when all sizes are positive and the
            // leg thickness is below both the width and the depth, so the inner corner stays
            // inside the outline.
            Width = width;
            Depth = depth;
            Thickness = thickness;
            IsValid = depth > 0 && width > 0 && thickness > 0 && thickness < depth && thickness < width;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcLShapeProfile"/> class.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="position"> Position of the profile.</param>
        /// <param name="width"> Dimension along X. </param>
        /// <param name="depth"> Dimension along Y. </param>
        /// <param name="thickness">Thickness of the legs.</param>
        /// <param name="name">The name.</param>
        public CcLShapeProfile(CcProfileResultingType resultingType, CcPlane position, double width, double depth, double thickness, string name = null)
            :base(resultingType,position, name)
        {
            Width = width;
            Depth = depth;
            Thickness = thickness;
            // IsValid is already set by the base constructor from the position, so the size rules
            // are ANDed onto it instead of replacing it.
            IsValid = IsValid && depth > 0 && width > 0 && thickness > 0 && thickness < depth && thickness < width;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        public override CcProfileType ProfileType => CcProfileType.LShape;

        /// <summary>
        /// Gets the depth.
        /// </summary>
        public double Depth { get; private set; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Gets the thickness.
        /// </summary>
        public double Thickness { get; private set; }


        /// <summary>
        /// Gets or sets the fillet radius.
        /// </summary>
        public double FilletRadius { get; set; }

        /// <summary>
        /// Gets or sets the edge radius (for future uses).
        /// </summary>
        /// <value>
        /// The edge radius.
        /// </value>
        public double EdgeRadius { get; set; }


        /// <summary>
        /// Gets or sets the leg slope (for future uses).
        /// </summary>
        /// <value>
        /// The leg slope.
        /// </value>
        public double LegSlope { get; set; }

        #endregion properties

        #region methods

        /// <summary>
        /// Returns true if the profile has to be represented with a polygon.
        /// </summary>
        /// <returns></returns>
        public override bool IsPolygonal
        {
            get
            {
                // A zero fillet radius is the only case drawn as a plain polygon; any other value,
                // negative included, takes the arc path.
                return FilletRadius == 0;
            }
        }

        /// <summary>
        /// Returns an instance of parametric profile. The position of the derived profile is Plane.WorldXY translated in plane.Origin.
        /// </summary>
        /// <param name="plane">The plane where to place derived profile.</param>
        /// <param name="scale">A scale factor to apply to construct profile.</param>
        /// <returns></returns>
        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            // FilletRadius is scaled like the other sizes, so the derived L section keeps its fillet.
            var derivedPlane = GetDerivedPlane(plane);
            var width = Width * scale;
            var depth = Depth * scale;
            var thickness = Thickness * scale;
            return new CcLShapeProfile(this.ResultingType, derivedPlane, width, depth, thickness, this.Name) { FilletRadius = FilletRadius * scale };
        }

        /// <summary>
        /// Creates a polygon without applying radii.
        /// </summary>
        /// <returns></returns>
        protected override CcPolygon CreatePolygon()
        {
            // The outline is built with its lower-left corner at the origin, running
            // counter-clockwise with the inner corner at (Thickness, Thickness).
            var polygon = new CcPolygon(new[]
            {
                new CcPoint3d(0 , 0.0),
                new CcPoint3d(Width, 0.0),
                new CcPoint3d(Width, Thickness),
                new CcPoint3d(Thickness, Thickness),
                new CcPoint3d(Thickness, Depth),
                new CcPoint3d(0, Depth)
            });
            // Shifting by half the width and half the depth puts the middle of the bounding box on
            // the origin, as the placement constructors expect; for example 100 x 60 spans -50..50
            // in X and -30..30 in Y.
            var transVector = new CcVector3d(-Width / 2, -Depth / 2, 0);
            polygon.Translate(ref transVector);
            return polygon;
        }


        /// <summary>
        /// Creates the vertices.
        /// </summary>
        /// <returns></returns>
        protected override CcPoint3d[] CreateVertices()
        {
            // The fillet replaces the inner corner with two tangent points, each moved
            // FilletRadius along its leg, so index 3 lies on the horizontal leg and index 4 on the
            // vertical leg.
            var halfWidth = Width / 2;
            var halfDepth = Depth / 2;
            return new CcPoint3d[]
            {
                new CcPoint3d(-halfWidth, -halfDepth),
                new CcPoint3d(halfWidth, -halfDepth),
                new CcPoint3d(halfWidth, -halfDepth + Thickness),
                new CcPoint3d(-halfWidth + Thickness + FilletRadius , -halfDepth + Thickness),
                new CcPoint3d(-halfWidth + Thickness, -halfDepth + Thickness + FilletRadius),
                new CcPoint3d(-halfWidth + Thickness, halfDepth),
                new CcPoint3d(-halfWidth, halfDepth)
            };
        }

        /// <summary>
        /// Creates the arcs midpoints.
        /// </summary>
        /// <returns></returns>
        protected override CcPoint3d[] CreateArcsMidpoints()
        {
            var halfWidth = Width / 2;
            var halfDepth = Depth / 2;
            // This point is the fillet centre, offset by the radius from both inner faces.
            var mPoints = new CcPoint3d[] { new CcPoint3d(-halfWidth + Thickness + FilletRadius, -halfDepth + Thickness + FilletRadius) };
            var roundingVector = new CcPoint3d(FilletRadius, 0);
            // The angle is 45 degrees in radians, so the vector becomes (r/√2, r/√2); with r = 10
            // that is about (7.07, 7.07).
            roundingVector.Rotate(CcAngle.Deg45, CcVector3d.ZAxis, CcPoint3d.Zero);
            // Stepping back toward the inner corner from the centre gives the middle of the arc,
            // the third point CcCircularArcCurve.Create needs.
            return new[]{
                mPoints[0] + new CcPoint3d(-roundingVector.X, -roundingVector.Y),
            };
        }

        /// <summary>
        /// Creates the curves.
        /// </summary>
        /// <param name="vertices">The vertices.</param>
        /// <param name="mPoints">The arcs midpoints.</param>
        /// <returns></returns>
        protected override List<CcSimpleCurve> CreateCurves(CcPoint[] vertices, CcPoint3d[] mPoints)
        {
            // The curves must follow the vertex order end to end and close back to vertices[0];
            // the single arc joins vertices 3 and 4 through mPoints[0].
            return new List<CcSimpleCurve>
            {
                new CcLineCurve(vertices[0], vertices[1]),
                new CcLineCurve(vertices[1], vertices[2]),
                new CcLineCurve(vertices[2], vertices[3]),
                CcCircularArcCurve.Create(vertices[3], mPoints[0], vertices[4]),
                new CcLineCurve(vertices[4], vertices[5]),
                new CcLineCurve(vertices[5], vertices[6]),
                new CcLineCurve(vertices[6], vertices[0])
            };
        }
        #endregion methods
    }
}
