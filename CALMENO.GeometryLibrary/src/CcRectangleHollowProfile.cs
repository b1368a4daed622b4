/*
 * Describes a rectangular hollow section: an outer rectangle of DimX by DimY with a concentric
 * hole inset by WallThickness, each with optional rounded corners. Surfaces are built as an outer
 * surface plus a hole surface joined by AddHoleSurfaceAndUpdateMesh. CreateSurface picks sharp
 * polygons, eight-point chamfered polygons or true arcs from IsPolygonal and the global radius
 * setting, and the arc path further picks which of outer and hole get arcs from which radius is
 * non-zero. Point arrays are made centred on the origin, then placed by the base class's
 * TransformPolygon or TransformVertices; the outer shape alone supplies the profile plane.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Hollow rectangle with separate inner and outer corner radiuses; its dimensions and radiuses
    /// are set only inside this class.
    /// </summary>
    public sealed class CcRectangleHollowProfile : CcRectangleProfile
    {
        /// <summary>
        /// Sharp-cornered form: both radiuses stay 0, so IsPolygonal is true.
        /// </summary>
        public CcRectangleHollowProfile(CcProfileResultingType resultingType, double dimX, double dimY, double wallThickness,
                                        string name = null)
            : base(resultingType, dimX, dimY, name)
        {
            WallThickness = wallThickness;
            // The wall must be thinner than half of each side so the hole keeps a positive size;
            // for example 100 by 60 with wall 5 leaves a hole of 90 by 50, while wall 30 fails on
            // the 60 side because 30 is not below 30.
            IsValid = dimX > 0 && dimY > 0 && wallThickness > 0 && wallThickness < dimX / 2 && wallThickness < dimY / 2;
        }

        /// <summary>
        /// Placed form; the validity computed here replaces the one the base constructor took from
        /// the plane.
        /// </summary>
        public CcRectangleHollowProfile(CcProfileResultingType resultingType, CcPlane position,
                                        double dimX, double dimY, double wallThickness, string name = null)
            : base(resultingType, position, dimX, dimY, name)
        {
            WallThickness = wallThickness;
            IsValid = dimX > 0 && dimY > 0 && wallThickness > 0 && wallThickness < dimX / 2 && wallThickness < dimY / 2;
        }

        /// <summary>
        /// Rounded form; a zero radius gives a sharp corner on that boundary.
        /// </summary>
        public CcRectangleHollowProfile(CcProfileResultingType resultingType, double dimX, double dimY, double wallThickness,
                                        double innerRadius, double outerRadius, string name = null)
            : base(resultingType, dimX, dimY, name)
        {
            WallThickness = wallThickness;
            InnerRadius = innerRadius;
            OuterRadius = outerRadius;
            // Each radius passes when it is 0 or no more than half of each outer dimension.
            bool riv = innerRadius == 0 || (innerRadius <= dimX / 2 && innerRadius <= dimY / 2);
            bool riv2 = outerRadius == 0 || (outerRadius <= dimX / 2 && outerRadius <= dimY / 2);
            IsValid = dimX > 0 && dimY > 0 && wallThickness > 0 && wallThickness < dimX / 2 && wallThickness < dimY / 2 &&
                      riv && riv2;
        }

        /// <summary>
        /// Placed, rounded form with the same checks as the unplaced one.
        /// </summary>
        public CcRectangleHollowProfile(CcProfileResultingType resultingType, CcPlane position,
                                        double dimX, double dimY, double wallThickness, double innerRadius, double outerRadius, string name = null)
            : base(resultingType, position, dimX, dimY, name)
        {
            WallThickness = wallThickness;
            InnerRadius = innerRadius;
            OuterRadius = outerRadius;
            bool riv = innerRadius == 0 || (innerRadius <= dimX / 2 && innerRadius <= dimY / 2);
            bool riv2 = outerRadius == 0 || (outerRadius <= dimX / 2 && outerRadius <= dimY / 2);
            IsValid = dimX > 0 && dimY > 0 && wallThickness > 0 && wallThickness < dimX / 2 && wallThickness < dimY / 2 &&
                      riv && riv2;
        }

        public override CcProfileType ProfileType { get { return CcProfileType.RectangleHollow; } }

        /// <summary>
        /// Only when both radiuses are 0 can the section be drawn with straight edges alone.
        /// </summary>
        public override bool IsPolygonal { get { return InnerRadius == 0 && OuterRadius == 0; } }

        public double WallThickness { get; private set; }

        public double InnerRadius { get; private set; }

        public double OuterRadius { get; private set; }

        /// <summary>
        /// Copy placed on a plane derived from this profile's Position and the given plane, with
        /// every length scaled; scale 2 turns 100 by 60, wall 5, radiuses 8 and 3 into 200 by 120,
        /// wall 10, radiuses 16 and 6. The new constructor checks validity again.
        /// </summary>
        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            CcPlane p = base.GetDerivedPlane(plane);
            double dimX = this.DimX * scale;
            double dimY = this.DimY * scale;
            double wallThickness = this.WallThickness * scale;
            double innerRadius = this.InnerRadius * scale;
            double outerRadius = this.OuterRadius * scale;
            return new CcRectangleHollowProfile(base.ResultingType, p, dimX, dimY, wallThickness, innerRadius,
                                                outerRadius, base.Name);
        }

        /// <summary>
        /// Same choice as the base class, written with early returns; all three builders are
        /// overridden below so that each one also handles the hole.
        /// </summary>
        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            if (!IsValid)
                return null;

            if (IsPolygonal || CcSettings.ProfilesRadiuses == CcProfilesRadiuses.Ignore)
                return CreatePolygonalSurface(ref tMatrix, out errors);

            if (CcSettings.ProfilesRadiuses == CcProfilesRadiuses.Simplify)
                return CreateSimplifiedSurface(ref tMatrix, out errors);

            return CreatePlanarSurface(ref tMatrix, out errors);
        }

        /// <summary>
        /// Outer corners counter-clockwise from bottom left, centred on the origin.
        /// </summary>
        private CcPoint3d[] CreateOuterPointsSharp()
        {
            double halfX = DimX / 2;
            double halfY = DimY / 2;
            return new[]
            {
                new CcPoint3d(-halfX, -halfY),
                new CcPoint3d(halfX, -halfY),
                new CcPoint3d(halfX, halfY),
                new CcPoint3d(-halfX, halfY)
            };
        }

        /// <summary>
        /// Eight points where the straight sides meet the corner arcs, counter-clockwise from the
        /// bottom side; each pair lies on one side, moved in by OuterRadius from the corners. With
        /// 100 by 60 and radius 10 they start (-40,-30), (40,-30), (50,-20), (50,20). Pairs 1-2,
        /// 3-4, 5-6 and 7-0 span the corners.
        /// </summary>
        private CcPoint3d[] CreateOuterPointsRounded()
        {
            double halfX = DimX / 2;
            double halfY = DimY / 2;
            return new[]
            {
                new CcPoint3d(-halfX + OuterRadius, -halfY),
                new CcPoint3d(halfX - OuterRadius, -halfY),
                new CcPoint3d(halfX, -halfY + OuterRadius),
                new CcPoint3d(halfX, halfY - OuterRadius),
                new CcPoint3d(halfX - OuterRadius, halfY),
                new CcPoint3d(-halfX + OuterRadius, halfY),
                new CcPoint3d(-halfX, halfY - OuterRadius),
                new CcPoint3d(-halfX, -halfY + OuterRadius)
            };
        }

        /// <summary>
        /// Hole corners, inset by WallThickness from the outer ones and listed in the same order.
        /// </summary>
        private CcPoint3d[] CreateHolePointsSharp()
        {
            double halfX = DimX / 2 - WallThickness;
            double halfY = DimY / 2 - WallThickness;
            return new[]
            {
                new CcPoint3d(-halfX, -halfY),
                new CcPoint3d(halfX, -halfY),
                new CcPoint3d(halfX, halfY),
                new CcPoint3d(-halfX, halfY)
            };
        }

        /// <summary>
        /// Hole tangent points, built like the outer ones but from the inset half sizes and
        /// InnerRadius.
        /// </summary>
        private CcPoint3d[] CreateHolePointsRounded()
        {
            double halfX = DimX / 2 - WallThickness;
            double halfY = DimY / 2 - WallThickness;
            return new[]
            {
                new CcPoint3d(-halfX + InnerRadius, -halfY),
                new CcPoint3d(halfX - InnerRadius, -halfY),
                new CcPoint3d(halfX, -halfY + InnerRadius),
                new CcPoint3d(halfX, halfY - InnerRadius),
                new CcPoint3d(halfX - InnerRadius, halfY),
                new CcPoint3d(-halfX + InnerRadius, halfY),
                new CcPoint3d(-halfX, halfY - InnerRadius),
                new CcPoint3d(-halfX, -halfY + InnerRadius)
            };
        }

        /// <summary>
        /// One point halfway round each corner arc, ordered bottom-right, top-right, top-left,
        /// bottom-left to match the arcs in CreateOuterCurvesRounded. Each arc centre is inset by
        /// the radius; (R,0) turned by 45 degrees gives (0.7071R, 0.7071R), whose signs are then
        /// set to point outward at each corner. With 100 by 60 and radius 10 the bottom-right
        /// centre is (40,-20) and its midpoint is (47.07,-27.07).
        /// </summary>
        private CcPoint3d[] CreateOuterMidpointsRounded()
        {
            double halfX = DimX / 2;
            double halfY = DimY / 2;
            CcPoint3d[] tempMPoints = new[]
            {
                new CcPoint3d(halfX - OuterRadius, -halfY + OuterRadius),
                new CcPoint3d(halfX - OuterRadius, halfY - OuterRadius),
                new CcPoint3d(-halfX + OuterRadius, halfY - OuterRadius),
                new CcPoint3d(-halfX + OuterRadius, -halfY + OuterRadius)
            };
            var pl2 = new CcPoint3d(OuterRadius, 0);
            pl2.Rotate(Math.PI / 4, CcVector3d.ZAxis, CcPoint3d.Zero);
            return new[]
            {
                tempMPoints[0] + new CcPoint3d(pl2.X, -pl2.Y),
                tempMPoints[1] + new CcPoint3d(pl2.X, pl2.Y),
                tempMPoints[2] + new CcPoint3d(-pl2.X, pl2.Y),
                tempMPoints[3] + new CcPoint3d(-pl2.X, -pl2.Y)
            };
        }

        /// <summary>
        /// Same construction for the hole, from the inset half sizes and InnerRadius.
        /// </summary>
        private CcPoint3d[] CreateHoleMidpointsRounded()
        {
            double halfX = DimX / 2 - WallThickness;
            double halfY = DimY / 2 - WallThickness;
            CcPoint3d[] tempMPoints = new[]
            {
                new CcPoint3d(halfX - InnerRadius, -halfY + InnerRadius),
                new CcPoint3d(halfX - InnerRadius, halfY - InnerRadius),
                new CcPoint3d(-halfX + InnerRadius, halfY - InnerRadius),
                new CcPoint3d(-halfX + InnerRadius, -halfY + InnerRadius)
            };
            var pl2 = new CcPoint3d(InnerRadius, 0);
            pl2.Rotate(Math.PI / 4, CcVector3d.ZAxis, CcPoint3d.Zero);
            return new[]
            {
                tempMPoints[0] + new CcPoint3d(pl2.X, -pl2.Y),
                tempMPoints[1] + new CcPoint3d(pl2.X, pl2.Y),
                tempMPoints[2] + new CcPoint3d(-pl2.X, pl2.Y),
                tempMPoints[3] + new CcPoint3d(-pl2.X, -pl2.Y)
            };
        }

        /// <summary>
        /// Alternates straight sides and corner arcs; each arc runs through three points, from a
        /// tangent point through its midpoint to the next tangent point, and the last arc closes
        /// back to vertex 0. It needs eight vertices and four midpoints in the order the creators
        /// above give them.
        /// </summary>
        private List<CcSimpleCurve> CreateOuterCurvesRounded(CcPoint[] vertices, CcPoint3d[] mPoints)
        {
            return new List<CcSimpleCurve>
            {
                new CcLineCurve(vertices[0], vertices[1]),
                CcCircularArcCurve.Create(vertices[1], mPoints[0], vertices[2]),
                new CcLineCurve(vertices[2], vertices[3]),
                CcCircularArcCurve.Create(vertices[3], mPoints[1], vertices[4]),
                new CcLineCurve(vertices[4], vertices[5]),
                CcCircularArcCurve.Create(vertices[5], mPoints[2], vertices[6]),
                new CcLineCurve(vertices[6], vertices[7]),
                CcCircularArcCurve.Create(vertices[7], mPoints[3], vertices[0]),
            };
        }

        /// <summary>
        /// Same layout as the outer curves, for the hole outline.
        /// </summary>
        private List<CcSimpleCurve> CreateHoleCurvesRounded(CcPoint[] vertices, CcPoint3d[] mPoints)
        {
            return new List<CcSimpleCurve>
            {
                new CcLineCurve(vertices[0], vertices[1]),
                CcCircularArcCurve.Create(vertices[1], mPoints[0], vertices[2]),
                new CcLineCurve(vertices[2], vertices[3]),
                CcCircularArcCurve.Create(vertices[3], mPoints[1], vertices[4]),
                new CcLineCurve(vertices[4], vertices[5]),
                CcCircularArcCurve.Create(vertices[5], mPoints[2], vertices[6]),
                new CcLineCurve(vertices[6], vertices[7]),
                CcCircularArcCurve.Create(vertices[7], mPoints[3], vertices[0])
            };
        }

        /// <summary>
        /// Rounded outer boundary, placed through TransformVertices so tangent points and midpoints
        /// move together; profilePlane comes back as the placed plane.
        /// </summary>
        public List<CcSimpleCurve> CreateOuterEdges(ref CcTMatrix tMatrix, out CcPlane profilePlane)
        {
            profilePlane = CcPlane.WorldXY;
            var vertices = CreateOuterPointsRounded();
            var mPoints = CreateOuterMidpointsRounded();
            var nVertices = TransformVertices(vertices, mPoints, ref tMatrix,
                                              out mPoints,
                                              out profilePlane).ToCcPoints();

            return CreateOuterCurvesRounded(nVertices.ToArray(), mPoints);
        }

        /// <summary>
        /// Rounded hole boundary, placed the same way; its plane is discarded because the outer
        /// boundary supplies the profile plane.
        /// </summary>
        public List<CcSimpleCurve> CreateHoleEdges(ref CcTMatrix tMatrix)
        {
            var vertices = CreateHolePointsRounded();
            var mPoints = CreateHoleMidpointsRounded();
            CcPlane dummy;
            var nVertices = TransformVertices(vertices, mPoints, ref tMatrix, out mPoints, out dummy).ToCcPoints();
            return CreateHoleCurvesRounded(nVertices.ToArray(), mPoints);
        }

        /// <summary>
        /// Builds the outer and hole polygonal surfaces, each in its own errors-only log batch
        /// whose error details are appended to errors when that step fails, then cuts the hole into
        /// the outer surface. Because the hole is still built after a failed outer, errors from
        /// both can appear. The outer surface is returned only once the hole has been added;
        /// otherwise the result is null, and an attached debugger stops.
        /// </summary>
        private CcSurface CreateHollowSurfaceSS(CcPolygon oPolygon, CcPolygon hPolygon, CcPlane profilePlane,
                                                out string errors)
        {
            errors = string.Empty;
            // If either polygon is invalid, nothing is built and null comes back with empty
            // errors.
            if (oPolygon.IsValid && hPolygon.IsValid)
            {
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                CcPolygonalSurface surface = CcPolygonalSurface.Create(oPolygon);
                CcMessageLog.EndBatch();
                if (surface != null)
                    surface.ProfilePlane = profilePlane;
                else
                {
                    string err = CcMessageLog.BatchErrorDetails();
                    errors += Environment.NewLine + err;
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                }

                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                var holeSurface = CcPolygonalSurface.Create(hPolygon);
                CcMessageLog.EndBatch();
                if (holeSurface == null)
                {
                    string err = CcMessageLog.BatchErrorDetails();
                    errors += Environment.NewLine + err;
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                }

                // The hole is added only when both surfaces exist; the returned flag decides
                // between returning the surface and collecting the batch errors.
                if (surface != null && holeSurface != null)
                {
                    CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                    var s = surface.AddHoleSurfaceAndUpdateMesh(holeSurface, CcSurfaceMeshLevel.All); // È IMPORTANTE CHE SIA ALL
                    CcMessageLog.EndBatch();
                    if (s)
                        return surface;
                    string err = CcMessageLog.BatchErrorDetails();
                    errors += Environment.NewLine + err;
                    if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
                }
            }
            if (System.Diagnostics.Debugger.IsAttached) System.Diagnostics.Debugger.Break();
            return null;
        }

        /// <summary>
        /// Sharp outline: both rectangles as four-point polygons. Under the Ignore setting this
        /// also serves rounded sections, so their radiuses are dropped. The outer polygon's
        /// placement gives the profile plane; the hole's is discarded.
        /// </summary>
        protected override CcSurface CreatePolygonalSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            CcPlane profilePlane = CcPlane.WorldXY;
            CcPolygon oPolygon = new CcPolygon(CreateOuterPointsSharp());
            CcPolygon hPolygon = new CcPolygon(CreateHolePointsSharp());
            TransformPolygon(oPolygon, ref tMatrix, out profilePlane);
            CcPlane dummy;
            TransformPolygon(hPolygon, ref tMatrix, out dummy);
            return CreateHollowSurfaceSS(oPolygon, hPolygon, profilePlane, out errors);
        }

        /// <summary>
        /// Simplify mode: both outlines as their eight tangent points, so each rounded corner
        /// becomes one straight chamfer between its two tangent points.
        /// </summary>
        protected override CcSurface CreateSimplifiedSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            CcPlane profilePlane = CcPlane.WorldXY;
            CcPolygon oPolygon = new CcPolygon(CreateOuterPointsRounded());
            CcPolygon hPolygon = new CcPolygon(CreateHolePointsRounded());
            TransformPolygon(oPolygon, ref tMatrix, out profilePlane);
            CcPlane dummy;
            TransformPolygon(hPolygon, ref tMatrix, out dummy);
            return CreateHollowSurfaceSS(oPolygon, hPolygon, profilePlane, out errors);
        }

        /// <summary>
        /// Chooses by which radiuses are non-zero: both rounded, outer only, or hole only. Through
        /// CreateSurface the both-zero case never gets here, because IsPolygonal sends it to the
        /// polygonal builder.
        /// </summary>
        protected override CcSurface CreatePlanarSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            if (this.OuterRadius > 0 && this.InnerRadius > 0)
                return CreatePlanarSurfaceRR(ref tMatrix, out errors);

            if (this.OuterRadius > 0 && this.InnerRadius == 0)
                return CreatePlanarSurfaceRS(ref tMatrix, out errors);

            if (this.OuterRadius == 0 && this.InnerRadius > 0)
                return CreatePlanarSurfaceSR(ref tMatrix, out errors);

            System.Diagnostics.Debugger.Break();
            return null;
        }

        /// <summary>
        /// Both boundaries carry arcs: each is turned into a surface by CcSurfaceCreator from its
        /// edges, and the hole is then cut into the outer surface. Errors from each failed step are
        /// appended, and each failure also calls Debugger.Break.
        /// </summary>
        private CcSurface CreatePlanarSurfaceRR(ref CcTMatrix tMatrix, out string errors)
        {
            errors = string.Empty;
            var oEdges = CreateOuterEdges(ref tMatrix, out CcPlane profilePlane);
            var hEdges = CreateHoleEdges(ref tMatrix);

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            // As in the other builders, this batch is closed before the next StartBatch
            // below.
            var surface = CcSurfaceCreator.Create(oEdges);
            CcMessageLog.EndBatch();
            if (surface != null)
                surface.ProfilePlane = profilePlane;
            else
            {
                string err = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + err;
                System.Diagnostics.Debugger.Break(); ;
            }

            // The hole is still built after a failed outer, so its errors are collected too.
            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            var holeSurface = CcSurfaceCreator.Create(hEdges);
            CcMessageLog.EndBatch();
            if (holeSurface == null)
            {
                string err = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + err;
                System.Diagnostics.Debugger.Break();
            }

            if (surface != null && holeSurface != null)
            {
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                var s = surface.AddHoleSurfaceAndUpdateMesh(holeSurface, CcSurfaceMeshLevel.All); // È IMPORTANTE CHE SIA ALL
                CcMessageLog.EndBatch();
                if (s)
                    return surface;

                string err = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + err;
                System.Diagnostics.Debugger.Break();
            }

            return null;
        }

        // ReSharper disable once InconsistentNaming
        private CcSurface CreatePlanarSurfaceRS(ref CcTMatrix tMatrix, out string errors)
        {
            // Rounded outside, sharp hole: the outer surface comes from arc edges and the hole
            // from a four-point polygon placed by TransformPolygon, whose plane is discarded.
            errors = string.Empty;
            var oEdges = CreateOuterEdges(ref tMatrix, out CcPlane profilePlane);
            CcPolygon hPolygon = new CcPolygon(CreateHolePointsSharp());
            TransformPolygon(hPolygon, ref tMatrix, out CcPlane dummy);

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            var surface = CcSurfaceCreator.Create(oEdges);
            CcMessageLog.EndBatch();
            if (surface != null)
                surface.ProfilePlane = profilePlane;
            else
            {
                string err = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + err;
                System.Diagnostics.Debugger.Break(); ;
            }

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            // The hole has sharp corners here, so it is built as a polygonal surface rather than
            // from edges.
            var holeSurface = CcPolygonalSurface.Create(hPolygon);
            CcMessageLog.EndBatch();
            if (holeSurface == null)
            {
                string err = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + err;
                System.Diagnostics.Debugger.Break();
            }

            if (surface != null && holeSurface != null)
            {
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                var s = surface.AddHoleSurfaceAndUpdateMesh(holeSurface, CcSurfaceMeshLevel.All); // È IMPORTANTE CHE SIA ALL
                CcMessageLog.EndBatch();

                if (s)
                    return surface;
                string err = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + err;
                System.Diagnostics.Debugger.Break();
            }

            return null;
        }

        // ReSharper disable once InconsistentNaming
        private CcSurface CreatePlanarSurfaceSR(ref CcTMatrix tMatrix, out string errors)
        {
            // Sharp outside, rounded hole: the outer is a placed four-point polygon, which gives
            // the profile plane, and the hole comes from arc edges.
            errors = string.Empty;
            CcPolygon oPolygon = new CcPolygon(CreateOuterPointsSharp());
            TransformPolygon(oPolygon, ref tMatrix, out CcPlane profilePlane);
            var hEdges = CreateHoleEdges(ref tMatrix);

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            var surface = CcPolygonalSurface.Create(oPolygon);
            CcMessageLog.EndBatch();
            if (surface != null)
                surface.ProfilePlane = profilePlane;
            else
            {
                string err = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + err;
                System.Diagnostics.Debugger.Break(); ;
            }

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            // Hole from arc edges through CcSurfaceCreator, in its own errors-only batch.
            var holeSurface = CcSurfaceCreator.Create(hEdges);
            CcMessageLog.EndBatch();
            if (holeSurface == null)
            {
                string err = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + err;
                System.Diagnostics.Debugger.Break();
            }

            // Same joining step as the other builders; a false result leaves null, with the
            // batch's error details appended.
            if (surface != null && holeSurface != null)
            {
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                var s = surface.AddHoleSurfaceAndUpdateMesh(holeSurface, CcSurfaceMeshLevel.All); // È IMPORTANTE CHE SIA ALL
                CcMessageLog.EndBatch();
                if (s)
                    return surface;
                string err = CcMessageLog.BatchErrorDetails();
                errors += Environment.NewLine + err;
                System.Diagnostics.Debugger.Break();
            }

            return null;
        }

    }
}
