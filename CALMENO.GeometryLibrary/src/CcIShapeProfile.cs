using System.Collections.Generic;
using GShark.ExtensionMethods;
using GShark.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// IShape profile.
    /// </summary>
    public sealed class CcIShapeProfile : CcParameterizedProfile
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CcIShapeProfile"/> class, placing in plane.Origin the middle point of the IShape profile.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="overallWidth">Whole dimension along X.</param>
        /// <param name="overallDepth">Whole dimension along Y.</param>
        /// <param name="webThickness">Web thickness.</param>
        /// <param name="flangeThickness">Flange thickness.</param>
        /// <param name="name">The name.</param>
        public CcIShapeProfile(CcProfileResultingType resultingType, double overallWidth, double overallDepth, double webThickness, double flangeThickness, string name = null)
            : base(resultingType, name)
        {
            OverallWidth = overallWidth;
            OverallDepth = overallDepth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            // Only positivity is checked; a web wider than the overall width or flanges thicker
            // than half the depth are not rejected.
            IsValid = overallWidth > 0 && overallDepth > 0 && webThickness > 0 && flangeThickness > 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcIShapeProfile"/> class, placing in plane.Origin the middle point of the IShape profile.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="overallWidth">Whole dimension along X.</param>
        /// <param name="overallDepth">Whole dimension along Y.</param>
        /// <param name="webThickness">Web thickness.</param>
        /// <param name="flangeThickness">Flange thickness.</param>
        /// <param name="filletRadius">The fillet radius.</param>
        /// <param name="name">The name.</param>
        public CcIShapeProfile(CcProfileResultingType resultingType, double overallWidth, double overallDepth, double webThickness, double flangeThickness, double filletRadius, string name = null)
            : base(resultingType, name)
        {
            OverallWidth = overallWidth;
            OverallDepth = overallDepth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            FilletRadius = filletRadius;
            // A zero radius is accepted and makes the section polygonal, but a negative radius
            // makes it invalid.
            IsValid = overallWidth > 0 && overallDepth > 0 && webThickness > 0 && flangeThickness > 0 && filletRadius >= 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcIShapeProfile"/> class.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="position"> Position of the profile.</param>
        /// <param name="overallWidth"> Whole dimension along X. </param>
        /// <param name="overallDepth"> Whole dimension along Y. </param>
        /// <param name="webThickness">Web thickness.</param>
        /// <param name="flangeThickness">Flange thickness.</param>
        /// <param name="name">The name.</param>
        public CcIShapeProfile(CcProfileResultingType resultingType, CcPlane position, double overallWidth, double overallDepth, double webThickness, double flangeThickness, string name = null)
            : base(resultingType, position, name)
        {
            OverallWidth = overallWidth;
            OverallDepth = overallDepth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            // IsValid from the position-based base constructor is ANDed with the size rules.
            IsValid = IsValid && overallWidth > 0 && overallDepth > 0 && webThickness > 0 && flangeThickness > 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcIShapeProfile"/> class.
        /// </summary>
        /// <param name="resultingType">Type of the resulting profile.</param>
        /// <param name="position"> Position of the profile.</param>
        /// <param name="overallWidth"> Whole dimension along X. </param>
        /// <param name="overallDepth"> Whole dimension along Y. </param>
        /// <param name="webThickness">Web thickness.</param>
        /// <param name="flangeThickness">Flange thickness.</param>
        /// <param name="filletRadius">The fillet radius.</param>
        /// <param name="name">The name.</param>
        public CcIShapeProfile(CcProfileResultingType resultingType, CcPlane position, double overallWidth, double overallDepth, double webThickness, double flangeThickness, double filletRadius, string name = null)
            : base(resultingType, position, name)
        {
            OverallWidth = overallWidth;
            OverallDepth = overallDepth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            FilletRadius = filletRadius;
            // This is the only overload that carries both a position and a radius, which lets
            // CreateDerived keep the fillet.
            IsValid = IsValid && overallWidth > 0 && overallDepth > 0 && webThickness > 0 && flangeThickness > 0 && filletRadius >= 0;
        }

        #endregion constructors

        #region properties

        /// <summary>
        /// Gets the type.
        /// </summary>
        public override CcProfileType ProfileType => CcProfileType.IShape;

        /// <summary>
        /// Gets the whole width.
        /// </summary>
        public double OverallWidth { get; private set; }

        /// <summary>
        /// Gets the whole depth.
        /// </summary>
        public double OverallDepth { get; private set; }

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
            var derivedPlane = GetDerivedPlane(plane);
            var overallWidth = OverallWidth * scale;
            var overallDepth = OverallDepth * scale;
            var webThickness = WebThickness * scale;
            var flangeThickness = FlangeThickness * scale;
            var filletRadius = FilletRadius * scale;
            return new CcIShapeProfile(this.ResultingType, derivedPlane, overallWidth, overallDepth, webThickness, flangeThickness, filletRadius, this.Name);
        }

        /// <summary>
        /// Creates a polygon without applying radii.
        /// </summary>
        /// <returns></returns>
        protected override CcPolygon CreatePolygon()
        {
            // This is the flange overhang on each side of the web: (OverallWidth - WebThickness) /
            // 2.
            var halfFlangeWidth = (OverallWidth - WebThickness) / 2;
            // The twelve points run counter-clockwise from the lower-left corner: bottom flange,
            // right face of the web, top flange, then back down the left face of the web.
            var polygon = new CcPolygon(new[]
            {
                new CcPoint3d(0, 0),
                new CcPoint3d(OverallWidth , 0),
                new CcPoint3d(OverallWidth, FlangeThickness),
                new CcPoint3d(OverallWidth - halfFlangeWidth, FlangeThickness),
                new CcPoint3d(OverallWidth - halfFlangeWidth, OverallDepth - FlangeThickness),
                new CcPoint3d(OverallWidth, OverallDepth - FlangeThickness),
                new CcPoint3d(OverallWidth, OverallDepth),
                new CcPoint3d(0, OverallDepth),
                new CcPoint3d(0, OverallDepth - FlangeThickness),
                new CcPoint3d(halfFlangeWidth, OverallDepth - FlangeThickness),
                new CcPoint3d(halfFlangeWidth, FlangeThickness),
                new CcPoint3d(0, FlangeThickness)
            });
            // Shifting by half of each overall size centres the bounding box on the origin.
            var transVector = new CcVector3d(-OverallWidth / 2, -OverallDepth / 2, 0);
            polygon.Translate(ref transVector);
            return polygon;
        }

        /// <summary>
        /// Creates the vertices.
        /// </summary>
        /// <returns></returns>
        protected override CcPoint3d[] CreateVertices()
        {
            // Each of the four web-to-flange corners is split into two tangent points offset by
            // FilletRadius, giving sixteen vertices in counter-clockwise order.
            var halfFlangeWidth = (OverallWidth - WebThickness) / 2;
            var halfWidth = OverallWidth / 2;
            var halfDepth = OverallDepth / 2;
            return new CcPoint3d[]
            {
                new CcPoint3d(-halfWidth, -halfDepth),
                new CcPoint3d(halfWidth, -halfDepth),
                new CcPoint3d(halfWidth, -halfDepth + FlangeThickness),
                new CcPoint3d(halfWidth - halfFlangeWidth + FilletRadius, -halfDepth + FlangeThickness),
                new CcPoint3d(halfWidth - halfFlangeWidth, -halfDepth + FlangeThickness + FilletRadius),
                new CcPoint3d(halfWidth - halfFlangeWidth, halfDepth - FlangeThickness - FilletRadius),
                new CcPoint3d(halfWidth - halfFlangeWidth + FilletRadius, halfDepth - FlangeThickness),
                new CcPoint3d(halfWidth, halfDepth - FlangeThickness),
                new CcPoint3d(halfWidth, halfDepth),
                new CcPoint3d(-halfWidth, halfDepth),
                new CcPoint3d(-halfWidth, halfDepth - FlangeThickness),
                new CcPoint3d(-halfWidth + halfFlangeWidth - FilletRadius, halfDepth - FlangeThickness),
                new CcPoint3d(-halfWidth + halfFlangeWidth, halfDepth - FlangeThickness - FilletRadius),
                new CcPoint3d(-halfWidth + halfFlangeWidth, -halfDepth + FlangeThickness + FilletRadius),
                new CcPoint3d(-halfWidth + halfFlangeWidth - FilletRadius, -halfDepth + FlangeThickness),
                new CcPoint3d(-halfWidth, -halfDepth + FlangeThickness)
            };
        }

        /// <summary>
        /// Creates the arcs midpoints.
        /// </summary>
        /// <returns></returns>
        protected override CcPoint3d[] CreateArcsMidpoints()
        {
            var halfFlangeWidth = (OverallWidth - WebThickness) / 2;
            var halfWidth = OverallWidth / 2;
            var halfDepth = OverallDepth / 2;
            // These are the four fillet centres, in the same order as the arcs in CreateCurves:
            // bottom-right, top-right, top-left and bottom-left of the web.
            var mPoints = new CcPoint3d[] { new CcPoint3d(halfWidth - halfFlangeWidth + FilletRadius, -halfDepth + FlangeThickness + FilletRadius),
                new CcPoint3d(halfWidth - halfFlangeWidth + FilletRadius, halfDepth - FlangeThickness - FilletRadius),
                new CcPoint3d(-halfWidth + halfFlangeWidth - FilletRadius , halfDepth - FlangeThickness - FilletRadius),
                new CcPoint3d(-halfWidth + halfFlangeWidth - FilletRadius , -halfDepth + FlangeThickness + FilletRadius)
            };
            var roundingVector = new CcPoint3d(FilletRadius, 0);
            // The angle is 45 degrees in radians, so each component of the offset is r/√2.
            roundingVector.Rotate(CcAngle.Deg45, CcVector3d.ZAxis, CcPoint3d.Zero);
            // Each offset points from its fillet centre back toward the corner it rounds, so the
            // sign pair changes by quadrant.
            return new[]{
                mPoints[0] + new CcPoint3d(-roundingVector.X, -roundingVector.Y),
                mPoints[1] + new CcPoint3d(-roundingVector.X, roundingVector.Y),
                mPoints[2] + new CcPoint3d(roundingVector.X, roundingVector.Y),
                mPoints[3] + new CcPoint3d(roundingVector.X, -roundingVector.Y),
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
            // Arcs sit at vertex pairs 3-4, 5-6, 11-12 and 13-14; any change to CreateVertices
            // must keep these indices in step.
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
                new CcLineCurve(vertices[9], vertices[10]),
                new CcLineCurve(vertices[10], vertices[11]),
                CcCircularArcCurve.Create(vertices[11], mPoints[2], vertices[12]),
                new CcLineCurve(vertices[12], vertices[13]),
                CcCircularArcCurve.Create(vertices[13], mPoints[3], vertices[14]),
                new CcLineCurve(vertices[14], vertices[15]),
                new CcLineCurve(vertices[15], vertices[0])
            };
        }

        #endregion methods
    }
}
