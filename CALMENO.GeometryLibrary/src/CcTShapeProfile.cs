using System.Collections.Generic;
using GShark.ExtensionMethods;
using GShark.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// TShape profile.
    /// </summary>
    public sealed class CcTShapeProfile : CcParameterizedProfile
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CcTShapeProfile"/> class, placing in plane.Origin the middle point of the TShape profile.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="flangelWidth">Width of the flanges.</param>
        /// <param name="depth">Total depth.</param>
        /// <param name="webThickness">Thickness of the web.</param>
        /// <param name="flangeThickness">Thickness of the flanges.</param>
        /// <param name="name">The name.</param>
        public CcTShapeProfile(CcProfileResultingType resultingType, double flangelWidth, double depth, double webThickness, double flangeThickness, string name = null)
            : base(resultingType, name)
        {
            FlangeWidth = flangelWidth;
            Depth = depth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            // Unlike the L and U sections, only positivity is checked, so a web wider than the
            // flange or a flange thicker than the depth still counts as valid.
            IsValid = flangelWidth > 0 && depth > 0 && webThickness > 0 && flangeThickness > 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcTShapeProfile"/> class.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="position"> Position of the profile.</param>
        /// <param name="flangeWidth">Width of the flange (dimension along X).</param>
        /// <param name="depth">Overall profile depth (dimension along Y).</param>
        /// <param name="webThickness">Web thickness.</param>
        /// <param name="flangeThickness">Flange thickness.</param>
        /// <param name="name">The name.</param>
        public CcTShapeProfile(CcProfileResultingType resultingType, CcPlane position, double flangeWidth, double depth, double webThickness, double flangeThickness, string name = null)
            : base(resultingType, position, name)
        {
            FlangeWidth = flangeWidth;
            Depth = depth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            // This overwrites the IsValid value the base constructor derived from the position
            // instead of ANDing with it, so the position plays no part in validity here.
            IsValid = flangeWidth > 0 && depth > 0 && webThickness > 0 && flangeThickness > 0;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        public override CcProfileType ProfileType => CcProfileType.TShape;

        /// <summary>
        /// Gets the whole depth.
        /// </summary>
        public double Depth { get; private set; }

        /// <summary>
        /// Gets the width of the flange.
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
        /// Gets or sets the flange edge radius (for future uses).
        /// </summary>
        /// <value>
        /// The flange edge radius.
        /// </value>
        public double FlangeEdgeRadius { get; set; }

        /// <summary>
        /// Gets or sets the web edge radius (for future uses).
        /// </summary>
        /// <value>
        /// The web edge radius.
        /// </value>
        public double WebEdgeRadius { get; set; }

        /// <summary>
        /// Gets or sets the web slope (for future uses).
        /// </summary>
        /// <value>
        /// The web slope.
        /// </value>
        public double WebSlope { get; set; }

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
            // FilletRadius is scaled along with the other dimensions.
            var derivedPlane = GetDerivedPlane(plane);
            var width = FlangeWidth * scale;
            var depth = Depth * scale;
            var webThickness = WebThickness * scale;
            var flangeThickness = FlangeThickness * scale;
            return new CcTShapeProfile(this.ResultingType, derivedPlane, width, depth, webThickness, flangeThickness, this.Name) { FilletRadius = FilletRadius * scale };
        }

        /// <summary>
        /// Creates a polygon without applying radii.
        /// </summary>
        /// <returns></returns>
        protected override CcPolygon CreatePolygon()
        {
            // This is the flange overhang on one side of the web, not half the flange width; for a
            // flange of 100 and a web of 10 it is 45.
            var halfFlangeWidth = (FlangeWidth - WebThickness) / 2;
            // The polygon starts at the top-right flange corner at the origin and extends into
            // negative X and Y, with the web hanging down between the two overhangs.
            var polygon = new CcPolygon(new[]
            {
                new CcPoint3d(0, 0),
                new CcPoint3d(-FlangeWidth , 0),
                new CcPoint3d(-FlangeWidth, -FlangeThickness),
                new CcPoint3d(-FlangeWidth + halfFlangeWidth, -FlangeThickness),
                new CcPoint3d(-FlangeWidth + halfFlangeWidth, -Depth),
                new CcPoint3d(-halfFlangeWidth, -Depth),
                new CcPoint3d(-halfFlangeWidth, -FlangeThickness),
                new CcPoint3d(0, -FlangeThickness)
            });
            // Shifting by plus half the width and half the depth moves the box, which lies in
            // negative coordinates, onto the origin centre.
            var transVector = new CcVector3d(FlangeWidth / 2, Depth / 2, 0);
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
            var halfWebThickness = WebThickness / 2;
            // The web is centred on X with its base at -halfDepth; the two fillets sit where the
            // web meets the underside of the flange, each replaced by a pair of tangent points.
            return new CcPoint3d[]
            {
                new CcPoint3d(-halfWebThickness, -halfDepth),
                new CcPoint3d(halfWebThickness, -halfDepth),
                new CcPoint3d(halfWebThickness, halfDepth - FlangeThickness - FilletRadius),
                new CcPoint3d(halfWebThickness + FilletRadius, halfDepth - FlangeThickness),
                new CcPoint3d(halfFlangeWidth, halfDepth - FlangeThickness),
                new CcPoint3d(halfFlangeWidth, halfDepth),
                new CcPoint3d(-halfFlangeWidth, halfDepth),
                new CcPoint3d(-halfFlangeWidth, halfDepth - FlangeThickness),
                new CcPoint3d(-halfWebThickness - FilletRadius, halfDepth - FlangeThickness),
                new CcPoint3d(-halfWebThickness, halfDepth - FlangeThickness - FilletRadius)
            };
        }

        /// <summary>
        /// Creates the arcs midpoints.
        /// </summary>
        /// <returns></returns>
        protected override CcPoint3d[] CreateArcsMidpoints()
        {
            var halfDepth = Depth / 2;
            var halfWebThickness = WebThickness / 2;
            // These are the fillet centres on either side of the web, just below the flange
            // underside.
            var mPoints = new CcPoint3d[] { new CcPoint3d(halfWebThickness + FilletRadius, halfDepth - FlangeThickness - FilletRadius),
                new CcPoint3d(-halfWebThickness - FilletRadius , halfDepth - FlangeThickness - FilletRadius)
            };
            var roundingVector = new CcPoint3d(FilletRadius, 0);
            roundingVector.Rotate(CcAngle.Deg45, CcVector3d.ZAxis, CcPoint3d.Zero);
            // Only the sign of X differs between the two arcs, since the centres mirror each other
            // across the web axis and both midpoints point up toward the flange.
            return new[]{
                mPoints[0] + new CcPoint3d(-roundingVector.X, roundingVector.Y),
                mPoints[1] + new CcPoint3d(roundingVector.X, roundingVector.Y),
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
            // The arcs replace the corners at vertices 2-3 and 8-9; the list order must match the
            // vertex order for the outline to stay closed.
            return new List<CcSimpleCurve>
            {
                new CcLineCurve(vertices[0], vertices[1]),
                new CcLineCurve(vertices[1], vertices[2]),
                CcCircularArcCurve.Create(vertices[2], mPoints[0], vertices[3]),
                new CcLineCurve(vertices[3], vertices[4]),
                new CcLineCurve(vertices[4], vertices[5]),
                new CcLineCurve(vertices[5], vertices[6]),
                new CcLineCurve(vertices[6], vertices[7]),
                new CcLineCurve(vertices[7], vertices[8]),
                CcCircularArcCurve.Create(vertices[8], mPoints[1], vertices[9]),
                new CcLineCurve(vertices[9], vertices[0])
            };
        }

        #endregion methods
    }
}
