/*
 * Describes an I-section whose two flanges can differ in width and thickness, and builds its
 * outline in a local frame centred on the web, with the bottom flange below the x axis and the top
 * flange above it. CreatePolygon gives the sharp-cornered outline. CreatePlanarSurface,
 * CreateSimplifiedSurface and CreateEdges pick one of three variant families according to which
 * fillet radii are positive. Each family builds fillet tangent-point vertices and arc midpoints in
 * the same counterclockwise order. The planar surface and edge paths transform both arrays
 * together with TransformVertices, join them into a closed chain of lines and three-point arcs,
 * and hand the planar case to CcSurfaceCreator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Both flanges are centred on the web axis. Width, depth, web and flange thicknesses and the
    /// bottom fillet radius come from the constructor, while the top fillet radius, edge radii and
    /// slopes stay 0 until they are assigned.
    /// </summary>
    public class CcAsymmetricIShapeProfile : CcParameterizedProfile
    {
        #region Constructors

        /// <summary>
        /// Stores the seven dimensions without checking them. Because the top fillet radius starts
        /// at 0, IsPolygonal depends only on the bottom radius passed here until the top radius is
        /// set.
        /// </summary>
        public CcAsymmetricIShapeProfile(CcProfileResultingType resultingType,
                                         double bottomFlangeWidth,
                                         double overallDepth,
                                         double webThickness,
                                         double bottomFlangeThickness,
                                         double bottomFlangeFilletRadius,
                                         double topFlangeWidth,
                                         double topFlangeThickness,
                                         string name = null)
            : base(resultingType, name)
        {
            BottomFlangeWidth = bottomFlangeWidth;
            OverallDepth = overallDepth;
            WebThickness = webThickness;
            BottomFlangeThickness = bottomFlangeThickness;
            BottomFlangeFilletRadius = bottomFlangeFilletRadius;
            TopFlangeWidth = topFlangeWidth;
            TopFlangeThickness = topFlangeThickness;
        }

        /// <summary>
        /// Matches the other constructor but also hands a placement plane to the base;
        /// CreateDerived uses this overload to carry the derived plane into the copy.
        /// </summary>
        public CcAsymmetricIShapeProfile(CcProfileResultingType resultingType,
                                         CcPlane position,
                                         double bottomFlangeWidth,
                                         double overallDepth,
                                         double webThickness,
                                         double bottomFlangeThickness,
                                         double bottomFlangeFilletRadius,
                                         double topFlangeWidth,
                                         double topFlangeThickness,
                                         string name = null)
            : base(resultingType, position, name)
        {
            BottomFlangeWidth = bottomFlangeWidth;
            OverallDepth = overallDepth;
            WebThickness = webThickness;
            BottomFlangeThickness = bottomFlangeThickness;
            BottomFlangeFilletRadius = bottomFlangeFilletRadius;
            TopFlangeWidth = topFlangeWidth;
            TopFlangeThickness = topFlangeThickness;
        }

        #endregion

        #region Properties

        public override CcProfileType ProfileType
        {
            get { return CcProfileType.IShapeAsymmetric; }
        }

        /// <summary>
        /// Dimensions fixed at construction have protected setters, so outside code can change them
        /// only by building a new profile.
        /// </summary>
        public double BottomFlangeWidth { get; protected set; }
        public double OverallDepth { get; protected set; }
        public double WebThickness { get; protected set; }
        public double BottomFlangeThickness { get; protected set; }
        /// <summary>
        /// Unlike the other constructor dimensions, this radius has a public setter, so changing it
        /// after construction changes which variant the surface and edge methods select.
        /// </summary>
        public double BottomFlangeFilletRadius { get; set; }
        public double TopFlangeWidth { get; protected set; }
        public double TopFlangeThickness { get; protected set; }
        /// <summary>
        /// Not a constructor parameter. It stays 0 unless assigned, which makes the
        /// bottom-fillet-only variants the choice whenever the bottom radius is positive.
        /// </summary>
        public double TopFlangeFilletRadius { get; set; }
        public double BottomFlangeEdgeRadius { get; set; }
        public double BottomFlangeSlope { get; set; }
        public double TopFlangeEdgeRadius { get; set; }
        public double TopFlangeSlope { get; set; }

        public override bool IsPolygonal
        {
            // Only the two fillet radii decide this. Edge radii and slopes are not checked, so a
            // profile with nonzero edge radii still counts as polygonal when both fillets are 0.
            get { return BottomFlangeFilletRadius == 0 && TopFlangeFilletRadius == 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The seven dimensions passed to the constructor, the top fillet radius and both edge radii
        /// are scaled and carried over. Both slopes are carried over unscaled.
        /// </summary>
        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            // The new plane comes from GetDerivedPlane. Every length is multiplied by scale, so
            // for example a scale of 0.5 turns a depth of 300 into 150.
            CcPlane derivedPlane = GetDerivedPlane(plane);
            double bfw = BottomFlangeWidth * scale;
            double hw = OverallDepth * scale;
            double tw = WebThickness * scale;
            double tbf = BottomFlangeThickness * scale;
            double rbf = BottomFlangeFilletRadius * scale;
            double tfw = TopFlangeWidth * scale;
            double tf = TopFlangeThickness * scale;
            return new CcAsymmetricIShapeProfile(ResultingType, derivedPlane, bfw, hw, tw, tbf, rbf, tfw, tf, Name)
            {
                TopFlangeFilletRadius = TopFlangeFilletRadius * scale,
                BottomFlangeEdgeRadius = BottomFlangeEdgeRadius * scale,
                BottomFlangeSlope = BottomFlangeSlope,
                TopFlangeEdgeRadius = TopFlangeEdgeRadius * scale,
                TopFlangeSlope = TopFlangeSlope
            };
        }

        protected override CcPolygon CreatePolygon()
        {
            // Half-widths are measured from the web axis, so both flanges are centred on x = 0 and
            // the section spans y from -h to +h.
            double b1 = BottomFlangeWidth / 2d;
            double b2 = TopFlangeWidth / 2d;
            double t = WebThickness / 2d;
            double h = OverallDepth / 2d;
            // The twelve corners run counterclockwise from the bottom-left corner: along the
            // bottom flange, up the right side of the web, round the top flange and down the left
            // side. With widths 200 and 150, depth 400, web 10 and flange thicknesses 20 and 15,
            // the first three corners are (-100,-200), (100,-200) and (100,-180), and the
            // top-right corner is (75,200).
            CcPoint3d[] vertices = new CcPoint3d[]
            {
                new CcPoint3d(-b1, -h),
                new CcPoint3d(+b1, -h),
                new CcPoint3d(+b1, -h + BottomFlangeThickness),
                new CcPoint3d(+t, -h + BottomFlangeThickness),
                new CcPoint3d(+t, +h - TopFlangeThickness),
                new CcPoint3d(+b2, +h - TopFlangeThickness),
                new CcPoint3d(+b2, +h),
                new CcPoint3d(-b2, +h),
                new CcPoint3d(-b2, +h - TopFlangeThickness),
                new CcPoint3d(-t, +h - TopFlangeThickness),
                new CcPoint3d(-t, -h + BottomFlangeThickness),
                new CcPoint3d(-b1, -h + BottomFlangeThickness)
            };
            return new CcPolygon(vertices, false);
        }

        protected override CcSurface CreateSimplifiedSurface(ref CcTMatrix tMatrix, out string errors)
        {
            // Only CreatePolygonalSurface can fill errors, so an early return for an invalid
            // polygon leaves it empty.
            errors = string.Empty;
            CcPlane plane = CcPlane.WorldXY;
            CcPolygon polygon = null;
            // Each vertex set chosen here joins the fillet tangent points with straight segments,
            // so every rounded corner becomes a straight chord in the simplified outline.
            if (BottomFlangeFilletRadius > 0 && TopFlangeFilletRadius > 0)
            {
                polygon = new CcPolygon(CreateVerticesRR(), false);
            }
            else if (BottomFlangeFilletRadius > 0 && TopFlangeFilletRadius == 0)
            {
                polygon = new CcPolygon(CreateVerticesRS(), false);
            }
            else if (BottomFlangeFilletRadius == 0 && TopFlangeFilletRadius > 0)
            {
                polygon = new CcPolygon(CreateVerticesSR(), false);
            }
            // An outline that the polygon reports as invalid yields null before any transform or
            // surface creation.
            if (polygon.IsValid == false) return null;
            // The polygon and tMatrix go to TransformPolygon. Its out plane replaces the WorldXY
            // default and is then passed to CreatePolygonalSurface.
            TransformPolygon(polygon, ref tMatrix, out plane);
            return CreatePolygonalSurface(polygon, plane, out errors);
        }

        protected override CcSurface CreatePlanarSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            // Both radii positive selects the four-arc RR chain, a positive bottom radius alone
            // selects the two-arc RS chain, and a positive top radius alone selects the two-arc SR
            // chain. Negative radii, or both radii at 0, match no branch and end in the null
            // return below.
            if (BottomFlangeFilletRadius > 0 && TopFlangeFilletRadius > 0)
            {
                return CreatePlanarSurfaceRR(ref tMatrix, out errors);
            }
            if (BottomFlangeFilletRadius > 0 && TopFlangeFilletRadius == 0)
            {
                return CreatePlanarSurfaceRS(ref tMatrix, out errors);
            }
            if (BottomFlangeFilletRadius == 0 && TopFlangeFilletRadius > 0)
            {
                return CreatePlanarSurfaceSR(ref tMatrix, out errors);
            }
            System.Diagnostics.Debugger.Break();
            return null;
        }

        public override List<CcSimpleCurve> CreateEdges(ref CcTMatrix tMatrix, out CcPlane profilePlane)
        {
            // Starting from WorldXY means the plane is set even when no branch runs. In that case,
            // with neither radius positive, the method returns null.
            profilePlane = CcPlane.WorldXY;
            List<CcSimpleCurve> edges = null;
            if (BottomFlangeFilletRadius > 0 && TopFlangeFilletRadius > 0)
            {
                // Each branch repeats the steps of the matching CreateEdgesRR, CreateEdgesRS or
                // CreateEdgesSR method.
                CcPoint3d[] vertices = CreateVerticesRR();
                CcPoint3d[] mPoints = CreateArcsMidpointsRR();
                CcPoint3d[] transformedVertices = TransformVertices(vertices, mPoints, ref tMatrix,
                                                                    out CcPoint3d[] transformedMPoints, out profilePlane);
                edges = CreateCurvesRR(transformedVertices.ToCcPoints().ToArray(), transformedMPoints);
            }
            else if (BottomFlangeFilletRadius > 0 && TopFlangeFilletRadius == 0)
            {
                CcPoint3d[] vertices = CreateVerticesRS();
                CcPoint3d[] mPoints = CreateArcsMidpointsRS();
                CcPoint3d[] transformedVertices = TransformVertices(vertices, mPoints, ref tMatrix,
                                                                    out CcPoint3d[] transformedMPoints, out profilePlane);
                edges = CreateCurvesRS(transformedVertices.ToCcPoints().ToArray(), transformedMPoints);
            }
            else if (BottomFlangeFilletRadius == 0 && TopFlangeFilletRadius > 0)
            {
                CcPoint3d[] vertices = CreateVerticesSR();
                CcPoint3d[] mPoints = CreateArcsMidpointsSR();
                CcPoint3d[] transformedVertices = TransformVertices(vertices, mPoints, ref tMatrix,
                                                                    out CcPoint3d[] transformedMPoints, out profilePlane);
                edges = CreateCurvesSR(transformedVertices.ToCcPoints().ToArray(), transformedMPoints);
            }
            return edges;
        }

        #region Fillet Fillet

        /// <summary>
        /// Sixteen vertices: the twelve corners of CreatePolygon, with each of the four
        /// web-to-flange corners replaced by its two fillet tangent points, one on the flange face
        /// and one on the web face. With web 10 and bottom radius 12, the bottom-right pair is (17,
        /// -h+tbf) and (5, -h+tbf+12).
        /// </summary>
        protected CcPoint3d[] CreateVerticesRR()
        {
            double b1 = BottomFlangeWidth / 2d;
            double b2 = TopFlangeWidth / 2d;
            double t = WebThickness / 2d;
            double h = OverallDepth / 2d;
            CcPoint3d[] vertices = new CcPoint3d[]
            {
                new CcPoint3d(-b1, -h),
                new CcPoint3d(+b1, -h),
                new CcPoint3d(+b1, -h + BottomFlangeThickness),
                new CcPoint3d(+t + BottomFlangeFilletRadius, -h + BottomFlangeThickness),
                new CcPoint3d(+t, -h + BottomFlangeThickness + BottomFlangeFilletRadius),
                new CcPoint3d(+t, +h - TopFlangeThickness - TopFlangeFilletRadius),
                new CcPoint3d(+t + TopFlangeFilletRadius, +h - TopFlangeThickness),
                new CcPoint3d(+b2, +h - TopFlangeThickness),
                new CcPoint3d(+b2, +h),
                new CcPoint3d(-b2, +h),
                new CcPoint3d(-b2, +h - TopFlangeThickness),
                new CcPoint3d(-t - TopFlangeFilletRadius, +h - TopFlangeThickness),
                new CcPoint3d(-t, +h - TopFlangeThickness - TopFlangeFilletRadius),
                new CcPoint3d(-t, -h + BottomFlangeThickness + BottomFlangeFilletRadius),
                new CcPoint3d(-t - BottomFlangeFilletRadius, -h + BottomFlangeThickness),
                new CcPoint3d(-b1, -h + BottomFlangeThickness)
            };
            return vertices;
        }

        protected CcPoint3d[] CreateArcsMidpointsRR()
        {
            double t = WebThickness / 2d;
            double h = OverallDepth / 2d;
            // The starting values are the fillet centres, each one radius away from the web face
            // and from the inner flange face. Their order is bottom right, top right, top left,
            // bottom left, which matches the order the arcs appear in CreateCurvesRR.
            CcPoint3d[] mPoints = new CcPoint3d[]
            {
                new CcPoint3d(t + BottomFlangeFilletRadius, -h + BottomFlangeThickness + BottomFlangeFilletRadius),
                new CcPoint3d(t + TopFlangeFilletRadius, +h - TopFlangeThickness - TopFlangeFilletRadius),
                new CcPoint3d(-t - TopFlangeFilletRadius, +h - TopFlangeThickness - TopFlangeFilletRadius),
                new CcPoint3d(-t - BottomFlangeFilletRadius, -h + BottomFlangeThickness + BottomFlangeFilletRadius)
            };
            // Rotating (r, 0) by π/4 about Z gives a vector whose components are both r·cos(π/4),
            // about 0.7071·r.
            CcPoint3d p1 = new CcPoint3d(BottomFlangeFilletRadius, 0);
            p1.Rotate(Math.PI / 4, CcVector3d.ZAxis, CcPoint3d.Zero);
            CcPoint3d p2 = new CcPoint3d(TopFlangeFilletRadius, 0);
            p2.Rotate(Math.PI / 4, CcVector3d.ZAxis, CcPoint3d.Zero);
            // Each centre is moved by that vector toward its sharp corner, so the point lies on
            // the fillet arc halfway between its tangent points. For r = 12, the bottom-right
            // midpoint is (t + 12 − 8.485, −h + tbf + 12 − 8.485) = (t + 3.515, −h + tbf + 3.515).
            mPoints = new CcPoint3d[]
            {
                mPoints[0] + new CcPoint3d(-p1.X, -p1.Y),
                mPoints[1] + new CcPoint3d(-p2.X, +p2.Y),
                mPoints[2] + new CcPoint3d(+p2.X, +p2.Y),
                mPoints[3] + new CcPoint3d(+p1.X, -p1.Y)
            };
            return mPoints;
        }

        /// <summary>
        /// Links the sixteen vertices into a closed loop of twelve lines and four three-point arcs,
        /// with the last line returning to vertices[0]. Arcs span vertex pairs 3–4, 5–6, 11–12 and
        /// 13–14, so both arrays must come from the RR builders in their original order.
        /// </summary>
        protected List<CcSimpleCurve> CreateCurvesRR(CcPoint[] vertices, CcPoint3d[] mPoints)
        {
            List<CcSimpleCurve> curves = new List<CcSimpleCurve>()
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
            return curves;
        }

        /// <summary>
        /// Builds the untransformed vertices and midpoints, then transforms them in one call so
        /// that arc midpoints stay on the arcs between the transformed tangent points;
        /// TransformVertices also sets profilePlane.
        /// </summary>
        public List<CcSimpleCurve> CreateEdgesRR(ref CcTMatrix tMatrix, out CcPlane profilePlane)
        {
            profilePlane = CcPlane.WorldXY;
            CcPoint3d[] vertices = CreateVerticesRR();
            CcPoint3d[] mPoints = CreateArcsMidpointsRR();
            CcPoint3d[] transformedVertices = TransformVertices(vertices, mPoints, ref tMatrix,
                                                                out CcPoint3d[] transformedMPoints, out profilePlane);
            // ToCcPoints converts the transformed vertices to the CcPoint type that CreateCurvesRR
            // takes.
            return CreateCurvesRR(transformedVertices.ToCcPoints().ToArray(), transformedMPoints);
        }

        protected CcSurface CreatePlanarSurfaceRR(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            List<CcSimpleCurve> curves = CreateEdgesRR(ref tMatrix, out CcPlane profilePlane);

            // The errors-only batch collects messages raised while CcSurfaceCreator runs, so that
            // BatchErrorDetails can report them after EndBatch.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcSurface surface = CcSurfaceCreator.Create(curves);
            CcMessageLog.EndBatch();

            if (surface == null)
            {
                string errDetails = CcMessageLog.BatchErrorDetails();
                // On failure, the error text starts with a line break before the batch details.
                errors += Environment.NewLine + errDetails;

                // Breaks into the debugger only when one is attached; otherwise the method just
                // returns null.
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return null;
            }
            // The plane from the edge transform is attached so that the surface records the plane
            // its outline lies in.
            surface.ProfilePlane = profilePlane;
            return surface;
        }

        #endregion

        #region Fillet None

        /// <summary>
        /// Fourteen vertices. The two bottom web corners are split into fillet tangent points as in
        /// CreateVerticesRR, while the top web corners stay sharp at (±t, h − tf).
        /// </summary>
        protected CcPoint3d[] CreateVerticesRS()
        {
            double b1 = BottomFlangeWidth / 2d;
            double b2 = TopFlangeWidth / 2d;
            double t = WebThickness / 2d;
            double h = OverallDepth / 2d;
            CcPoint3d[] vertices = new CcPoint3d[]
            {
                new CcPoint3d(-b1, -h),
                new CcPoint3d(+b1, -h),
                new CcPoint3d(+b1, -h + BottomFlangeThickness),
                new CcPoint3d(+t + BottomFlangeFilletRadius, -h + BottomFlangeThickness),
                new CcPoint3d(+t, -h + BottomFlangeThickness + BottomFlangeFilletRadius),
                new CcPoint3d(+t, +h - TopFlangeThickness),
                new CcPoint3d(+b2, +h - TopFlangeThickness),
                new CcPoint3d(+b2, +h),
                new CcPoint3d(-b2, +h),
                new CcPoint3d(-b2, +h - TopFlangeThickness),
                new CcPoint3d(-t, +h - TopFlangeThickness),
                new CcPoint3d(-t, -h + BottomFlangeThickness + BottomFlangeFilletRadius),
                new CcPoint3d(-t - BottomFlangeFilletRadius, -h + BottomFlangeThickness),
                new CcPoint3d(-b1, -h + BottomFlangeThickness)
            };
            return vertices;
        }

        protected CcPoint3d[] CreateArcsMidpointsRS()
        {
            double t = WebThickness / 2d;
            double h = OverallDepth / 2d;
            // Only the two bottom fillet centres, right then left, in the order their arcs appear
            // in CreateCurvesRS.
            CcPoint3d[] mPoints = new CcPoint3d[]
            {
                new CcPoint3d(t + BottomFlangeFilletRadius, -h + BottomFlangeThickness + BottomFlangeFilletRadius),
                new CcPoint3d(-t - BottomFlangeFilletRadius, -h + BottomFlangeThickness + BottomFlangeFilletRadius),
            };
            CcPoint3d p1 = new CcPoint3d(BottomFlangeFilletRadius, 0);
            p1.Rotate(Math.PI / 4, CcVector3d.ZAxis, CcPoint3d.Zero);
            // Both offsets point downward and toward the web, that is, toward the sharp bottom
            // corners.
            mPoints = new CcPoint3d[]
            {
                mPoints[0] + new CcPoint3d(-p1.X, -p1.Y),
                mPoints[1] + new CcPoint3d(+p1.X, -p1.Y)
            };
            return mPoints;
        }

        /// <summary>
        /// Twelve lines and two arcs, with the arcs over vertex pairs 3–4 and 11–12; the top web
        /// corners are plain line joins.
        /// </summary>
        protected List<CcSimpleCurve> CreateCurvesRS(CcPoint[] vertices, CcPoint3d[] mPoints)
        {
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
                new CcLineCurve(vertices[8], vertices[9]),
                new CcLineCurve(vertices[9], vertices[10]),
                new CcLineCurve(vertices[10], vertices[11]),
                CcCircularArcCurve.Create(vertices[11], mPoints[1], vertices[12]),
                new CcLineCurve(vertices[12], vertices[13]),
                new CcLineCurve(vertices[13], vertices[0])
            };
            return curves;
        }

        /// <summary>
        /// Follows the steps of CreateEdgesRR, using the bottom-fillet-only vertex and midpoint
        /// sets.
        /// </summary>
        public List<CcSimpleCurve> CreateEdgesRS(ref CcTMatrix tMatrix, out CcPlane profilePlane)
        {
            profilePlane = CcPlane.WorldXY;
            CcPoint3d[] vertices = CreateVerticesRS();
            CcPoint3d[] mPoints = CreateArcsMidpointsRS();
            CcPoint3d[] transformedVertices = TransformVertices(vertices, mPoints, ref tMatrix,
                                                                out CcPoint3d[] transformedMPoints, out profilePlane);
            return CreateCurvesRS(transformedVertices.ToCcPoints().ToArray(), transformedMPoints);
        }

        protected CcSurface CreatePlanarSurfaceRS(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            List<CcSimpleCurve> curves = CreateEdgesRS(ref tMatrix, out CcPlane profilePlane);

            // Uses the same batch handling as CreatePlanarSurfaceRR, so failures report the
            // creator's errors through errors.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcSurface surface = CcSurfaceCreator.Create(curves);
            CcMessageLog.EndBatch();

            if (surface == null)
            {
                string errDetails = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + errDetails;
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return null;
            }
            surface.ProfilePlane = profilePlane;
            return surface;
        }

        #endregion

        #region None Fillet

        /// <summary>
        /// Fourteen vertices, mirroring the RS set. The bottom web corners stay sharp at (±t, −h +
        /// tbf), and the top ones are split into tangent points offset by the top radius.
        /// </summary>
        protected CcPoint3d[] CreateVerticesSR()
        {
            double b1 = BottomFlangeWidth / 2d;
            double b2 = TopFlangeWidth / 2d;
            double t = WebThickness / 2d;
            double h = OverallDepth / 2d;
            CcPoint3d[] vertices = new CcPoint3d[]
            {
                new CcPoint3d(-b1, -h),
                new CcPoint3d(+b1, -h),
                new CcPoint3d(+b1, -h + BottomFlangeThickness),
                new CcPoint3d(+t, -h + BottomFlangeThickness),
                new CcPoint3d(+t, +h - TopFlangeThickness - TopFlangeFilletRadius),
                new CcPoint3d(+t + TopFlangeFilletRadius, +h - TopFlangeThickness),
                new CcPoint3d(+b2, +h - TopFlangeThickness),
                new CcPoint3d(+b2, +h),
                new CcPoint3d(-b2, +h),
                new CcPoint3d(-b2, +h - TopFlangeThickness),
                new CcPoint3d(-t - TopFlangeFilletRadius, +h - TopFlangeThickness),
                new CcPoint3d(-t, +h - TopFlangeThickness - TopFlangeFilletRadius),
                new CcPoint3d(-t, -h + BottomFlangeThickness),
                new CcPoint3d(-b1, -h + BottomFlangeThickness)
            };
            return vertices;
        }

        protected CcPoint3d[] CreateArcsMidpointsSR()
        {
            double t = WebThickness / 2d;
            double h = OverallDepth / 2d;
            CcPoint3d[] mPoints = new CcPoint3d[]
            {
                new CcPoint3d(t + TopFlangeFilletRadius, +h - TopFlangeThickness - TopFlangeFilletRadius),
                new CcPoint3d(-t - TopFlangeFilletRadius, +h - TopFlangeThickness - TopFlangeFilletRadius),
            };
            // The offsets below point upward and toward the web, reaching the top fillet arcs
            // between their tangent points. With r = 8, each component is about 5.657.
            CcPoint3d p1 = new CcPoint3d(TopFlangeFilletRadius, 0);
            p1.Rotate(Math.PI / 4, CcVector3d.ZAxis, CcPoint3d.Zero);
            mPoints = new CcPoint3d[]
            {
                mPoints[0] + new CcPoint3d(-p1.X, +p1.Y),
                mPoints[1] + new CcPoint3d(+p1.X, +p1.Y)
            };
            return mPoints;
        }

        protected List<CcSimpleCurve> CreateCurvesSR(CcPoint[] vertices, CcPoint3d[] mPoints)
        {
            // Arcs span vertex pairs 4–5 and 10–11, one index later than in CreateCurvesRS,
            // because each bottom web corner contributes a single vertex.
            List<CcSimpleCurve> curves = new List<CcSimpleCurve>()
            {
                new CcLineCurve(vertices[0], vertices[1]),
                new CcLineCurve(vertices[1], vertices[2]),
                new CcLineCurve(vertices[2], vertices[3]),
                new CcLineCurve(vertices[3], vertices[4]),
                CcCircularArcCurve.Create(vertices[4], mPoints[0], vertices[5]),
                new CcLineCurve(vertices[5], vertices[6]),
                new CcLineCurve(vertices[6], vertices[7]),
                new CcLineCurve(vertices[7], vertices[8]),
                new CcLineCurve(vertices[8], vertices[9]),
                new CcLineCurve(vertices[9], vertices[10]),
                CcCircularArcCurve.Create(vertices[10], mPoints[1], vertices[11]),
                new CcLineCurve(vertices[11], vertices[12]),
                new CcLineCurve(vertices[12], vertices[13]),
                new CcLineCurve(vertices[13], vertices[0])
            };

            return curves;
        }

        /// <summary>
        /// Follows the steps of CreateEdgesRR, using the top-fillet-only vertex and midpoint sets.
        /// </summary>
        public List<CcSimpleCurve> CreateEdgesSR(ref CcTMatrix tMatrix, out CcPlane profilePlane)
        {
            profilePlane = CcPlane.WorldXY;
            CcPoint3d[] vertices = CreateVerticesSR();
            CcPoint3d[] mPoints = CreateArcsMidpointsSR();
            CcPoint3d[] transformedVertices = TransformVertices(vertices, mPoints, ref tMatrix,
                                                                out CcPoint3d[] transformedMPoints, out profilePlane);
            return CreateCurvesSR(transformedVertices.ToCcPoints().ToArray(), transformedMPoints);
        }

        protected CcSurface CreatePlanarSurfaceSR(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;

            List<CcSimpleCurve> curves = CreateEdgesSR(ref tMatrix, out CcPlane profilePlane);

            // Uses the same batch handling as the other planar surface builders.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcSurface surface = CcSurfaceCreator.Create(curves);
            CcMessageLog.EndBatch();

            if (surface == null)
            {
                string errDetails = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + errDetails;
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                return null;
            }
            surface.ProfilePlane = profilePlane;
            return surface;
        }

        #endregion

        #endregion
    }
}
