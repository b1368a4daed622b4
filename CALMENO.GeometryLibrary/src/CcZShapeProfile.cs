/*
 * Describes a Z-section with two flanges of equal width pointing in opposite directions, its
 * outline centred on the middle of the web: the bottom flange extends toward +x and the top flange
 * toward −x. CreatePolygon gives the sharp-cornered outline. CreateVertices, CreateArcsMidpoints
 * and CreateCurves give the filleted outline as tangent points, arc midpoints and a closed chain
 * of lines and arcs, all as overrides of members the base class declares.
 */
using System;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    public sealed class CcZShapeProfile : CcParameterizedProfile
    {
        #region Constructors

        public CcZShapeProfile(CcProfileResultingType resultingType,
                               double depth,
                               double flangeWidth,
                               double webThickness,
                               double flangeThickness,
                               string name = null)
            : base(resultingType, name)
        {
            Depth = depth;
            FlangeWidth = flangeWidth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            // Validity needs a positive depth, web and flange width, a flange wider than the web,
            // and a flange thinner than half the depth; FilletRadius is not checked. With depth
            // 200, a flange thickness of 100 fails because 100 < 100 is false.
            IsValid = depth > 0 && flangeWidth > 0 && flangeWidth > webThickness && webThickness > 0 && (flangeThickness < depth / 2d);
        }

        public CcZShapeProfile(CcProfileResultingType resultingType,
                               CcPlane position,
                               double depth,
                               double flangeWidth,
                               double webThickness,
                               double flangeThickness,
                               string name = null)
            : base(resultingType, position, name)
        {
            Depth = depth;
            FlangeWidth = flangeWidth;
            WebThickness = webThickness;
            FlangeThickness = flangeThickness;
            // Here the result is combined with the IsValid value left by the base constructor, so
            // a false value set there stays false.
            IsValid = IsValid && depth > 0 && flangeWidth > 0 && flangeWidth > webThickness && webThickness > 0 && (flangeThickness < depth / 2d);
        }

        #endregion

        #region Properties

        public override CcProfileType ProfileType
        {
            get { return CcProfileType.ZShape; }
        }

        public double Depth { get; private set; }
        public double FlangeWidth { get; private set; }
        public double WebThickness { get; private set; }
        public double FlangeThickness { get; private set; }
        public double FilletRadius { get; set; }
        public double EdgeRadius { get; set; }

        public override bool IsPolygonal
        {
            get
            {
                // Only FilletRadius decides this; EdgeRadius is ignored.
                return FilletRadius == 0;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The fillet and edge radii are passed to the copy, scaled like the other dimensions.
        /// </summary>
        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            CcPlane derivedPlane = GetDerivedPlane(plane);
            double d = Depth * scale;
            double w = FlangeWidth * scale;
            double t = WebThickness * scale;
            double f = FlangeThickness * scale;
            // The position overload is used so that the derived plane is kept and the dimension
            // check reruns on the scaled values.
            CcZShapeProfile derived = new CcZShapeProfile(ResultingType, derivedPlane, d, w, t, f, Name);
            derived.FilletRadius = FilletRadius * scale;
            derived.EdgeRadius = EdgeRadius * scale;
            return derived;
        }

        protected override CcPolygon CreatePolygon()
        {
            // Vertices are first laid out with the bottom-left web corner at the origin. The
            // bottom flange runs from x = 0 to FlangeWidth and the top flange from WebThickness −
            // FlangeWidth to WebThickness, so each flange's width includes the web.
            CcPoint3d[] vertices = new CcPoint3d[]
            {
                new CcPoint3d(0, 0),
                new CcPoint3d(FlangeWidth, 0),
                new CcPoint3d(FlangeWidth, FlangeThickness),
                new CcPoint3d(WebThickness, FlangeThickness),
                new CcPoint3d(WebThickness, Depth),
                new CcPoint3d(-FlangeWidth + WebThickness, Depth),
                new CcPoint3d(-FlangeWidth + WebThickness, Depth - FlangeThickness),
                new CcPoint3d(0, Depth - FlangeThickness),
            };
            CcPolygon polygon = new CcPolygon(vertices, false);
            // Shifting by half the web thickness and half the depth centres the web on the origin.
            // With depth 200, flange width 80 and web 10, (80, 0) becomes (75, −100), which
            // matches CreateVertices.
            CcVector3d trVector = new CcVector3d(-WebThickness / 2d, -Depth / 2d, 0);
            polygon.Translate(ref trVector);
            return polygon;
        }

        protected override CcPoint3d[] CreateVertices()
        {
            // Uses the centred coordinates of the translated polygon directly. The bottom-right
            // and top-left inner corners are each replaced by two fillet tangent points, giving
            // ten vertices.
            double t2 = WebThickness / 2d;
            double d2 = Depth / 2d;
            CcPoint3d[] vertices = new CcPoint3d[]
            {
                new CcPoint3d(-t2, -d2),
                new CcPoint3d(FlangeWidth - t2, -d2),
                new CcPoint3d(FlangeWidth - t2, -d2 + FlangeThickness),
                new CcPoint3d(t2 + FilletRadius, -d2 + FlangeThickness),
                new CcPoint3d(t2, -d2 + FlangeThickness + FilletRadius),
                new CcPoint3d(t2, d2),
                new CcPoint3d(t2 - FlangeWidth, d2),
                new CcPoint3d(t2 - FlangeWidth, d2 - FlangeThickness),
                new CcPoint3d(-t2 - FilletRadius, d2 - FlangeThickness),
                new CcPoint3d(-t2, d2 - FlangeThickness - FilletRadius)
            };
            return vertices;
        }

        protected override CcPoint3d[] CreateArcsMidpoints()
        {
            double t2 = WebThickness / 2d;
            double d2 = Depth / 2d;
            CcPoint3d[] mPoints = new CcPoint3d[]
            {
                new CcPoint3d(t2 + FilletRadius, -d2 + FlangeThickness + FilletRadius),
                new CcPoint3d(-t2 - FilletRadius, d2 - FlangeThickness - FilletRadius),
            };
            // Each fillet centre is moved by r·cos(π/4) in x and in y toward its sharp corner:
            // down and left for the bottom fillet, up and right for the top one.
            CcPoint3d p1 = new CcPoint3d(FilletRadius, 0);
            p1.Rotate(Math.PI / 4, CcVector3d.ZAxis, CcPoint3d.Zero);
            mPoints = new CcPoint3d[]
            {
                mPoints[0] + new CcPoint3d(-p1.X, -p1.Y),
                mPoints[1] + new CcPoint3d(+p1.X, +p1.Y)
            };
            return mPoints;
        }

        protected override List<CcSimpleCurve> CreateCurves(CcPoint[] vertices, CcPoint3d[] mPoints)
        {
            // Eight lines and two arcs, with the arcs over vertex pairs 3–4 and 8–9 and a closing
            // line back to vertices[0]; the midpoints must be in the same bottom-then-top order.
            List<CcSimpleCurve> curves = new List<CcSimpleCurve>()
            {
                new CcLineCurve(vertices[0], vertices[1]),
                new CcLineCurve(vertices[1], vertices[2]),
                new CcLineCurve(vertices[2], vertices[3]),
                CcCircularArcCurve.Create(vertices[3], mPoints[0], vertices[4]),
                new CcLineCurve(vertices[4], vertices[5]),
                new CcLineCurve(vertices[5], vertices[6]),
                new CcLineCurve(vertices[6], vertices[7]),
                new CcLineCurve(vertices[7], vertices[8]),
                CcCircularArcCurve.Create(vertices[8], mPoints[1], vertices[9]),
                new CcLineCurve(vertices[9], vertices[0])
            };
            return curves;
        }

        #endregion
    }
}
