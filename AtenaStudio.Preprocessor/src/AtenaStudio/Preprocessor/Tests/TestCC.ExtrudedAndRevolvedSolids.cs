/*
 * Builds demonstration solids for a test menu, with one WPF click handler per solid. Each handler
 * first clears the shared DataCenter singleton and then builds geometry, mostly with the CALMENO
 * geometry library but in the skewed cube directly from Gm model objects. It stores the result in
 * DataCenter.Instance.GmSolids as a Gm solid and last runs ViewFitAllCommand, so the fit covers
 * only the new geometry. The cases are extruded solids (regular polygons, a four-edge surface, a
 * two-curve ruled surface), a faceted cube, a skewed cube, and solids revolved from circular,
 * elliptic, planar and polygonal profiles.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using CALMENO.GeometryLibrary;

using Point = CALMENO.GeometryLibrary.CcPoint;
using Curve = CALMENO.GeometryLibrary.CcCurve;
using SimpleCurve = CALMENO.GeometryLibrary.CcSimpleCurve;
using LineCurve = CALMENO.GeometryLibrary.CcLineCurve;
using Surface = CALMENO.GeometryLibrary.CcSurface;

using AtenaStudio;
using System.IO;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {
        #region Test

        /// <summary>
        /// Four polygonal bases sit 1.5 from the origin along +x, +y, -x and -y, so the solids do
        /// not overlap; only the third argument changes (5 to 8) between them.
        /// </summary>
        private static void ExtrudedRegularPolygonalSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            
            var surfs = new CcRegularPolygonalSurface[]
            {
                CcRegularPolygonalSurface.Create(new CcPoint3d(1.5, 0, 0), 1, 5),
                CcRegularPolygonalSurface.Create(new CcPoint3d(0, 1.5, 0), 1, 6),
                CcRegularPolygonalSurface.Create(new CcPoint3d(-1.5, 0, 0), 1, 7),
                CcRegularPolygonalSurface.Create(new CcPoint3d(0, -1.5, 0), 1, 8)
            };
            // Each base is extruded through a different CcExtrudedSolid.Create overload: a scalar
            // depth (0.5, and the negative -1), a pair of points, and an explicit slanted vector
            // (-0.75, 0, 1.5).
            var solids = new CcExtrudedSolid[]
            {
                CcExtrudedSolid.Create(surfs[0], 0.5),
                CcExtrudedSolid.Create(surfs[1], new CcPoint3d(0, 1, 0), new CcPoint3d(0, 1.5, 1)),
                CcExtrudedSolid.Create(surfs[2], new CcVector3d(-0.75, 0, 1.5)),
                CcExtrudedSolid.Create(surfs[3], -1),
            };

            foreach (var item in solids)
            {
                // Library solids cannot go into GmSolids directly; GmExtrudedSolid wraps each one
                // for DataCenter.
                var temp = new GmExtrudedSolid(item);
                DataCenter.Instance.GmSolids.Add(temp);
            }
            // Runs after the loop, so the fitted extent includes all four solids.
            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void ExtrudedRuled4EdgesSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // The corners alternate between z 0.75 and z 0, so the four corners do not lie in one
            // plane.
            var ps = new CcPoint[]
            {
                Point.Create(-1, -1, 0.75),
                Point.Create(1, -1, 0),
                Point.Create(1, 1, 0.75),
                Point.Create(-1, 1, 0)
            };

            // The edges chain end to start, and the last one returns from ps[3] to ps[0] to close
            // the loop.
            var cs = new LineCurve[]
            {
                LineCurve.Create(ps[0], ps[1]),
                LineCurve.Create(ps[1], ps[2]),
                LineCurve.Create(ps[2], ps[3]),
                LineCurve.Create(ps[3], ps[0])
            };


            // The surface built from the four edges is extruded by twice CcVector3d.ZAxis.
            var solid = new GmExtrudedSolid(
                CcExtrudedSolid.Create(CcSurfaceCreator.Create(cs[0], cs[1], cs[2], cs[3]), CcVector3d.ZAxis * 2));
            DataCenter.Instance.GmSolids.Add(solid);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void ExtrudedRuled2CurvesSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // The arc passes through three points from (-1,-1,0) to (1,-1,0). The NURBS curve uses
            // 2 as its first argument and five control points from (-1,1,0) to (1,1,0), so both
            // curves span x from -1 to 1 on opposite sides of y.
            var c1 = CcCircularArcCurve.Create(new CcPoint3d(-1, -1, 0), new CcPoint3d(0, -1.25, 0.5), new CcPoint3d(1, -1, 0));
            var cps = new CcPoint3d[]
            {
                new CcPoint3d(-1, 1, 0),
                new CcPoint3d(-0.5, 1.25, 0.5),
                new CcPoint3d(0, 0.75, -0.5),
                new CcPoint3d(0.5, 1.25, 0.5),
                new CcPoint3d(1, 1, 0),
            };
            var c2 = CcNurbsCurve.Create(2, cps);

            // The ruled surface between the arc and the NURBS curve becomes the base of an
            // extrusion along z.
            var solid = new GmExtrudedSolid(CcExtrudedSolid.Create(
                CcRuledSurface.Create(c1, c2), CcVector3d.ZAxis * 2));
            DataCenter.Instance.GmSolids.Add(solid);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void FacetedCubeTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Library messages are batched in Full mode while the solid is built, and the batch is
            // closed before the view is fitted.
            CcMessageLog.StartBatch(CcLogMode.Full);

            // Each digit in a vertex name gives one coordinate in x, y, z order: 1 means +1 and 0
            // means -1, so v101 is (1, -1, 1).
            var v000 = Point.Create(-1.0, -1.0, -1.0);
            var v100 = Point.Create(1.0, -1.0, -1.0);
            var v010 = Point.Create(-1.0, 1.0, -1.0);
            var v110 = Point.Create(1.0, 1.0, -1.0);
            var v001 = Point.Create(-1.0, -1.0, 1.0);
            var v101 = Point.Create(1.0, -1.0, 1.0);
            var v011 = Point.Create(-1.0, 1.0, 1.0);
            var v111 = Point.Create(1.0, 1.0, 1.0);

            // Each of the twelve cube edges is created once and shared by the two faces that meet
            // there. Several are built in the opposite direction to the order in their names, for
            // example l100_110 runs from v110 to v100.
            var l000_100 = LineCurve.Create(v000, v100);
            var l110_010 = LineCurve.Create(v010, v110);
            var l100_110 = LineCurve.Create(v110, v100);
            var l000_010 = LineCurve.Create(v000, v010);
            var l001_101 = LineCurve.Create(v001, v101);
            var l001_011 = LineCurve.Create(v001, v011);
            var l101_111 = LineCurve.Create(v111, v101);
            var l011_111 = LineCurve.Create(v011, v111);
            var l000_001 = LineCurve.Create(v000, v001);
            var l100_101 = LineCurve.Create(v101, v100);
            var l110_111 = LineCurve.Create(v110, v111);
            var l010_011 = LineCurve.Create(v011, v010);


            // Faces in order: surf1 is z=-1, surf2 is z=+1, surf3 is y=-1, surf4 is y=+1, surf5 is
            // x=-1 and surf6 is x=+1.
            var surf1 = CcSurfaceCreator.Create(l000_100, l000_010, l100_110, l110_010);
            var surf2 = CcSurfaceCreator.Create(l001_101, l001_011, l101_111, l011_111);
            var surf3 = CcSurfaceCreator.Create(l000_100, l000_001, l100_101, l001_101);
            var surf4 = CcSurfaceCreator.Create(l110_111, l010_011, l011_111, l110_010);
            var surf5 = CcSurfaceCreator.Create(l000_001, l000_010, l001_011, l010_011);
            var surf6 = CcSurfaceCreator.Create(l100_101, l100_110, l101_111, l110_111);
            // The faces are passed in a different order from their numbering. The result is
            // converted with as, so a solid of any other type would reach GmFacetedBrepSolid as
            // null.
            var solid1 = CcSolidCreator.CreateSolid(surf1, surf3, surf5, surf6, surf2, surf4);

            var gmSolid1 = new GmFacetedBrepSolid(solid1 as CcFacetedBrepSolid, "Cube");
            DataCenter.Instance.GmSolids.Add(gmSolid1);

            CcMessageLog.EndBatch();
            CcMessageLog.BatchDetails(false);

            ViewFitAllCommand.Instance.Execute(null);
        }

        public static void SkewedCubeTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // Bottom corners (±1,±1) lie sqrt(2) from the z axis. The top corners sit on the axes
            // at that same distance, so the top is the same square turned 45° about z.
            double sqrt2 = Math.Sqrt(2);

            var ps = new GmPoint[]
            {
                new GmPoint(-1, -1, -1),  new GmPoint(1, -1, -1),
                new GmPoint(1, 1, -1), new GmPoint(-1, 1, -1),
                new GmPoint(0, -sqrt2, 1),   new GmPoint(sqrt2, 0, 1),
                new GmPoint(0, sqrt2, 1), new GmPoint(-sqrt2, 0, 1),
            };

            // Unlike the library-based tests, every point, curve and surface is stored in
            // DataCenter on its own before the solid that uses them.
            foreach (var item in ps)
                DataCenter.Instance.GmPoints.Add(item, true);

            // cs[0..3] form the bottom loop and cs[4..7] the top loop. cs[8..11] are the vertical
            // edges linking ps[i] to ps[i+4].
            var cs = new GmLineCurve[]
            {
                new GmLineCurve(ps[0], ps[1]),
                new GmLineCurve(ps[1], ps[2]),
                new GmLineCurve(ps[2], ps[3]),
                new GmLineCurve(ps[3], ps[0]),
                new GmLineCurve(ps[4], ps[5]),
                new GmLineCurve(ps[5], ps[6]),
                new GmLineCurve(ps[6], ps[7]),
                new GmLineCurve(ps[7], ps[4]),
                new GmLineCurve(ps[0], ps[4]),
                new GmLineCurve(ps[1], ps[5]),
                new GmLineCurve(ps[2], ps[6]),
                new GmLineCurve(ps[3], ps[7])
            };

            foreach (var item in cs)
                DataCenter.Instance.GmCurves.Add(item, false);

            // After the bottom and top faces, side face k uses bottom edge cs[k], vertical
            // cs[8+(k+1)%4], top edge cs[k+4] and vertical cs[8+k]. For k=3 that gives cs[3],
            // cs[8], cs[7], cs[11].
            var surfs = new GmSurface[]
            {
                GmSurface.Create(new GmLineCurve[] { cs[0], cs[1], cs[2], cs[3] }),
                GmSurface.Create(new GmLineCurve[] { cs[4], cs[5], cs[6], cs[7] }),
                GmSurface.Create(new GmLineCurve[] { cs[0], cs[9], cs[4], cs[8] }),
                GmSurface.Create(new GmLineCurve[] { cs[1], cs[10], cs[5], cs[9] }),
                GmSurface.Create(new GmLineCurve[] { cs[2], cs[11], cs[6], cs[10] }),
                GmSurface.Create(new GmLineCurve[] { cs[3], cs[8], cs[7], cs[11] }),
            };

            foreach (var item in surfs)
                DataCenter.Instance.GmSurfaces.Add(item, false);

            var solid = GmSolid.Create(surfs);
            DataCenter.Instance.GmSolids.Add(solid);

            // Called once every point, curve, surface and the solid are stored, so all the linked
            // entities already exist.
            DataCenter.Instance.UpdateAllLinkIds();

            ViewFitAllCommand.Instance.Execute(null);
        }

        public static void RevolvedCircularSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // The axis runs along Y through (2,0,0), to the side of a profile centred at (1,0,0).
            var circle = new CcCircle(new CcPoint3d(1, 0, 0), 0.75);
            var line = new CcLine(new CcPoint3d(2, 0, 0), CcVector3d.YAxis);

            var surf = CcCircularSurface.Create(circle);
            // 2π/3, about 2.094 radians, sweeps the profile through 120° instead of a full turn.
            double angle = 2.0 * Math.PI / 3;

            var solid1 = new GmRevolvedSolid(CcRevolvedSolid.Create(surf, line, angle));

            DataCenter.Instance.GmSolids.Add(solid1);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void RevolvedEllipticSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);

            // An ellipse centred at the origin with values 0.5 and 1 is revolved about the same
            // x=2 axis used in the circular test.
            var ellipse = new CcEllipse(new CcPoint3d(0, 0, 0), 0.5, 1);
            var line = new CcLine(new CcPoint3d(2, 0, 0), CcVector3d.YAxis);

            var surf = CcEllipticSurface.Create(ellipse);
            double angle = 2.0 * Math.PI / 3;

            var solid1 = new GmRevolvedSolid(CcRevolvedSolid.Create(surf, line, angle));

            DataCenter.Instance.GmSolids.Add(solid1);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void RevolvedPlanarSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // Twelve corners in the z=0 plane. The bottom edge has a notch between x -0.3 and 0.3
            // reaching up to y=-0.3, and the top edge has the mirrored notch down to y=0.3. No
            // corner passes x=1, which keeps the profile clear of the axis at x=2.
            var ps = new CcPoint[]
            {
                Point.Create(-1, -1, 0),
                Point.Create(-0.3, -1, 0),
                Point.Create(-0.3, -0.3, 0),
                Point.Create(0.3, -0.3, 0),
                Point.Create(0.3, -1, 0),
                Point.Create(1, -1, 0),

                Point.Create(1, 1, 0),
                Point.Create(0.3, 1, 0),
                Point.Create(0.3, 0.3, 0),
                Point.Create(-0.3, 0.3, 0),
                Point.Create(-0.3, 1, 0),
                Point.Create(-1, 1, 0),
            };

            // The array is typed as CcSimpleCurve so lines and arcs can be mixed. The right side
            // is an arc from (1,-1) through (0.65,0) to (1,1), bending inward, with the same on
            // the left. The last arc closes the loop back to ps[0].
            var cs = new CcSimpleCurve[]
            {
                LineCurve.Create(ps[0], ps[1]),
                LineCurve.Create(ps[1], ps[2]),
                LineCurve.Create(ps[2], ps[3]),
                LineCurve.Create(ps[3], ps[4]),
                LineCurve.Create(ps[4], ps[5]),
                CcCircularArcCurve.Create(ps[5], new CcPoint3d(0.65, 0, 0), ps[6]),
                LineCurve.Create(ps[6], ps[7]),
                LineCurve.Create(ps[7], ps[8]),
                LineCurve.Create(ps[8], ps[9]),
                LineCurve.Create(ps[9], ps[10]),
                LineCurve.Create(ps[10], ps[11]),
                CcCircularArcCurve.Create(ps[11], new CcPoint3d(-0.65, 0, 0), ps[0]),
            };

            var surfLine = new CcLine(new CcPoint3d(2, 0, 0), CcVector3d.YAxis);

            var surf = CcPlanarSurface.Create(cs);
            double angle = 2.0 * Math.PI / 3;

            var solid1 = new GmRevolvedSolid(CcRevolvedSolid.Create(surf, surfLine, angle));

            DataCenter.Instance.GmSolids.Add(solid1);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void RevolvedPolygonalSolidTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // These are the same twelve corners as the planar test, given as plain coordinates.
            // The polygon joins them with straight sides, so the left and right ends lie on x=±1
            // instead of arcs.
            var ps = new CcPoint3d[]
            {
                new CcPoint3d(-1, -1, 0),
                new CcPoint3d(-0.3, -1, 0),
                new CcPoint3d(-0.3, -0.3, 0),
                new CcPoint3d(0.3, -0.3, 0),
                new CcPoint3d(0.3, -1, 0),
                new CcPoint3d(1, -1, 0),

                new CcPoint3d(1, 1, 0),
                new CcPoint3d(0.3, 1, 0),
                new CcPoint3d(0.3, 0.3, 0),
                new CcPoint3d(-0.3, 0.3, 0),
                new CcPoint3d(-0.3, 1, 0),
                new CcPoint3d(-1, 1, 0),
            };

            var surfLine = new CcLine(new CcPoint3d(2, 0, 0), CcVector3d.YAxis);
            // The polygonal surface is made straight from the point list, with no separate curves.
            var surf = CcPolygonalSurface.Create(ps);

            double angle = 2.0 * Math.PI / 3;

            // Same axis and 120° sweep as the other revolved tests, so the results can be compared
            // side by side.
            var solid1 = new GmRevolvedSolid(
                CcRevolvedSolid.Create(surf, surfLine, angle));

            DataCenter.Instance.GmSolids.Add(solid1);

            ViewFitAllCommand.Instance.Execute(null);
        }
        #endregion
    }
}
