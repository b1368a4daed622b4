using System.Collections.Generic;
using GShark.ExtensionMethods;
using GShark.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// UShape profile.
    /// </summary>
    public sealed class CcUShapeProfile : CcParameterizedProfile
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CcUShapeProfile"/> class, placing in plane.Origin the middle point of the UShape profile.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="flangeWidth">Width of the flanges.</param>
        /// <param name="depth">Total depth.</param>
        /// <param name="webThickness">Thickness of the web.</param>
        /// <param name="flangeThickness">Thickness of the flanges.</param>
        /// <param name="name">The name.</param>
        public CcUShapeProfile(CcProfileResultingType resultingType, double flangeWidth, double depth, double webThickness, double flangeThickness, string name = null)
            : base(resultingType, name)
        {
            FlangeWidth = flangeWidth;
            Depth = depth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            // Flange thickness must be under half the depth so the two flanges never overlap; the
            // web thickness is not checked against the flange width.
            IsValid = depth > 0 && flangeWidth > 0 && webThickness > 0 && flangeThickness > 0 && flangeThickness < depth / 2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcUShapeProfile"/> class.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="position">Position of the profile.</param>
        /// <param name="flangeWidth">Width of the flange.</param>
        /// <param name="depth">Total profile depth.</param>
        /// <param name="webThickness">Web thickness.</param>
        /// <param name="flangeThickness">Flange thickness.</param>
        /// <param name="name">The name.</param>
        public CcUShapeProfile(CcProfileResultingType resultingType, CcPlane position, double flangeWidth, double depth, double webThickness, double flangeThickness, string name = null)
            : base(resultingType, position, name)
        {
            FlangeWidth = flangeWidth;
            Depth = depth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            // IsValid from the position-based base constructor is ANDed with the size rules.
            IsValid = IsValid && depth > 0 && flangeWidth > 0 && webThickness > 0 && flangeThickness > 0 && flangeThickness < depth / 2;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        public override CcProfileType ProfileType => CcProfileType.UShape;

        /// <summary>
        /// Gets the whole depth.
        /// </summary>
        public double Depth { get; private set; }

        /// <summary>
        /// Gets the  width of the flanges.
        /// </summary>
        public double FlangeWidth { get; private set; }

        /// <summary>
        /// Gets the web thickness.
        /// </summary>
        public double WebThickness { get; private set; }

        /// <summary>
        /// Gets the flange thickness.
        /// </summary>
        public double FlangeThickness { get; private set; }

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
        /// Gets or sets the flange slope (for future uses).
        /// </summary>
        /// <value>
        /// The flange slope.
        /// </value>
        public double FlangeSlope { get; set; }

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
                // A zero fillet radius is the only case drawn as a plain polygon.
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
            // FilletRadius is scaled and passed on, so the derived U section keeps its fillets.
            var derivedPlane = GetDerivedPlane(plane);
            var flangeWidth = FlangeWidth * scale;
            var depth = Depth * scale;
            var webThickness = WebThickness * scale;
            var flangeThickness = FlangeThickness * scale;
            return new CcUShapeProfile(this.ResultingType, derivedPlane, flangeWidth, depth, webThickness, flangeThickness, this.Name) { FilletRadius = FilletRadius * scale };
        }

        /// <summary>
        /// Creates a polygon without applying radii.
        /// </summary>
        /// <returns></returns>
        protected override CcPolygon CreatePolygon()
        {
            // The web runs along the left side (x from 0 to WebThickness) and the flanges open
            // toward +X.
            var polygon = new CcPolygon(new[]
            {
                new CcPoint3d(0 , 0),
                new CcPoint3d(FlangeWidth, 0),
                new CcPoint3d(FlangeWidth, FlangeThickness),
                new CcPoint3d(WebThickness, FlangeThickness),
                new CcPoint3d(WebThickness, Depth - FlangeThickness),
                new CcPoint3d(FlangeWidth, Depth - FlangeThickness),
                new CcPoint3d(FlangeWidth, Depth),
                new CcPoint3d(0, Depth)
            });
            // Shifting by half of each size centres the bounding box on the origin.
            var transVector = new CcVector3d(-FlangeWidth / 2, -Depth / 2, 0);
            polygon.Translate(ref transVector);
            return polygon;
        }

        /// <summary>
        /// Creates the vertices.
        /// </summary>
        /// <returns></returns>
        protected override CcPoint3d[] CreateVertices()
        {
            var halfFlangeWidth = FlangeWidth / 2;
            var halfDepth = Depth / 2;
            // The two inner corners where the web meets each flange are filleted, giving ten
            // vertices counter-clockwise from the bottom-left.
            return new CcPoint3d[]
            {
                new CcPoint3d(-halfFlangeWidth, -halfDepth),
                new CcPoint3d(halfFlangeWidth, -halfDepth),
                new CcPoint3d(halfFlangeWidth, -halfDepth + FlangeThickness),
                new CcPoint3d(-halfFlangeWidth +  WebThickness  + FilletRadius, -halfDepth + FlangeThickness),
                new CcPoint3d(-halfFlangeWidth +  WebThickness, -halfDepth + FlangeThickness + FilletRadius),
                new CcPoint3d(-halfFlangeWidth +  WebThickness, halfDepth - FlangeThickness - FilletRadius),
                new CcPoint3d(-halfFlangeWidth +  WebThickness + FilletRadius , halfDepth - FlangeThickness),
                new CcPoint3d(halfFlangeWidth, halfDepth - FlangeThickness),
                new CcPoint3d(halfFlangeWidth, halfDepth),
                new CcPoint3d(-halfFlangeWidth, halfDepth)
            };
        }

        /// <summary>
        /// Creates the arcs midpoints.
        /// </summary>
        /// <returns></returns>
        protected override CcPoint3d[] CreateArcsMidpoints()
        {
            var halfFlangeWidth = FlangeWidth / 2;
            var halfDepth = Depth / 2;
            // These are the fillet centres, inward from the web and just inside each flange.
            var mPoints = new CcPoint3d[] { new CcPoint3d(-halfFlangeWidth +  WebThickness + FilletRadius, -halfDepth + FlangeThickness + FilletRadius),
                new CcPoint3d(-halfFlangeWidth +  WebThickness + FilletRadius, halfDepth - FlangeThickness - FilletRadius)
            };
            var roundingVector = new CcPoint3d(FilletRadius, 0);
            roundingVector.Rotate(CcAngle.Deg45, CcVector3d.ZAxis, CcPoint3d.Zero);
            // Both midpoints step back toward the web (-X), one down and one up toward its flange.
            return new[]{
                mPoints[0] + new CcPoint3d(-roundingVector.X, -roundingVector.Y),
                mPoints[1] + new CcPoint3d(-roundingVector.X, roundingVector.Y)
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
            // Arcs join vertices 3-4 and 5-6, matching the order of the midpoints.
            return new List<CcSimpleCurve>
            {
                new CcLineCurve(vertices[0], vertices[1]),
                new CcLineCurve(vertices[1], vertices[2]),
                new CcLineCurve(vertices[2], vertices[3]),
                CcCircularArcCurve.Create(vertices[3], mPoints[0], vertices[4]),
                new CcLineCurve(vertices[4], vertices[5]),
                CcCircularArcCurve.Create(vertices[5], mPoints[1], vertices[6]),
                new CcLineCurve(vertices[6], vertices[7]),
                new CcLineCurve(vertices[7], vertices[8]),
                new CcLineCurve(vertices[8], vertices[9]),
                new CcLineCurve(vertices[9], vertices[0])
            };
        }

        #endregion methods
    }
}
