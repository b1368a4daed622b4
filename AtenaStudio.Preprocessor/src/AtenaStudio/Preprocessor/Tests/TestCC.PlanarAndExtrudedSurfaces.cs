/*
 * Builds sample surfaces of several kinds (a rational NURBS patch, a planar region bounded by
 * arcs, rectangles, regular polygons, and surfaces extruded from lines, circular arcs and elliptic
 * arcs) and puts them into the shared DataCenter singleton, with each method meant as a click
 * handler. Each handler builds CALMENO geometry objects, wraps them in the matching Gm model
 * types, adds them to the DataCenter collections and then runs ViewFitAllCommand so the view
 * frames the result. All handlers except the NURBS one start with DataCenter.Instance.Clear(true,
 * true). The three extrusion tests also register points and curves before the surfaces and finish
 * with UpdateAllLinkIds.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;

using CALMENO.GeometryLibrary;

using System;
using System.Collections.Generic;
using System.Windows;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {
        //==============================================================
        // 非線分媒介変数曲面テスト
        //==============================================================
        public static void NurbsSurface5Test_Click(object sender, RoutedEventArgs e)
        {
            // Degree used in both parametric directions; it needs at least DEG + 1 = 6 control
            // points per direction, which is exactly the 6 by 6 grid below.
            const int DEG = 5;

            // The 36 control points form six rows of six, with x varying within a row and y
            // stepping by row. Each row therefore starts at index 6 * y (row y = 2 starts at index
            // 12). The border ring has weight 1.0 at z = 1. The next ring has weight 0.5 at z = 0,
            // and the central four have weight 9.5 at z = 3, so the large weights pull the middle
            // of the patch up towards z = 3 while the edge points stay at z = 1.
            var cps = new CcControlPoint[]
            {
                // 0～5
                new CcControlPoint(new CcPoint3d(0.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(2.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(3.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(4.0, 0.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(5.0, 0.0, 1.0), 1.0),
                
                // 6～11
                new CcControlPoint(new CcPoint3d(0.0, 1.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 1.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(2.0, 1.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(3.0, 1.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(4.0, 1.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(5.0, 1.0, 1.0), 1.0),

                // 12～17
                new CcControlPoint(new CcPoint3d(0.0, 2.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 2.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(2.0, 2.0, 3.0), 9.5),
                new CcControlPoint(new CcPoint3d(3.0, 2.0, 3.0), 9.5),
                new CcControlPoint(new CcPoint3d(4.0, 2.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(5.0, 2.0, 1.0), 1.0),

                // 18～23
                new CcControlPoint(new CcPoint3d(0.0, 3.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 3.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(2.0, 3.0, 3.0), 9.5),
                new CcControlPoint(new CcPoint3d(3.0, 3.0, 3.0), 9.5),
                new CcControlPoint(new CcPoint3d(4.0, 3.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(5.0, 3.0, 1.0), 1.0),

                // 24～29
                new CcControlPoint(new CcPoint3d(0.0, 4.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 4.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(2.0, 4.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(3.0, 4.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(4.0, 4.0, 0.0), 0.5),
                new CcControlPoint(new CcPoint3d(5.0, 4.0, 1.0), 1.0),

                // 30～35
                new CcControlPoint(new CcPoint3d(0.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(1.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(2.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(3.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(4.0, 5.0, 1.0), 1.0),
                new CcControlPoint(new CcPoint3d(5.0, 5.0, 1.0), 1.0),

            };
            // The two 6 arguments are the control point counts in each direction and must match
            // the 6 x 6 layout of cps; a different grid would need both counts and the array
            // changed together.
            var surface = new GmNurbsSurface(CcNurbsSurface.Create(
                true, DEG, DEG, 6, 6, cps), null, null, true, true);

            // No Clear call precedes this, so the patch is added alongside whatever the DataCenter
            // already holds.
            DataCenter.Instance.GmSurfaces.Add(surface);
            // Runs after the surface is added so the fit includes it; the same add-then-fit order
            // is kept in every handler below.
            ViewFitAllCommand.Instance.Execute(null);

        }

        //==============================================================
        // 平面曲面1テスト
        //==============================================================
        public static void PlanarSurface1Test_Click(object sender, RoutedEventArgs e)
        {
            // Empties the model first so only the surface built here is shown and fitted.
            DataCenter.Instance.Clear(true, true);

            // The four corners form a square of side 1 centred on the origin, listed
            // counter-clockwise from the lower left.
            const double x1 = -0.5, y1 = -0.5;
            const double x2 = 0.5, y2 = -0.5;
            const double x3 = 0.5, y3 = 0.5;
            const double x4 = -0.5, y4 = 0.5;

            var p1 = CcPoint.Create(x1, y1);
            var p2 = CcPoint.Create(x2, y2);
            var p3 = CcPoint.Create(x3, y3);
            var p4 = CcPoint.Create(x4, y4);

            // Each arc runs from one corner to the next through a point one unit from the origin
            // on the side's perpendicular bisector. For p1 (-0.5,-0.5), (0,-1) and p2 (0.5,-0.5),
            // the centre is at (0,-0.5) with radius 0.5, so every side is a semicircle bulging
            // outwards. The last arc ends at p1, which closes the boundary loop.
            var cvs = new CcCircularArcCurve[]
            {
                CcCircularArcCurve.Create(p1, new CcPoint3d(0.0, -1.0, 0.0), p2),
                CcCircularArcCurve.Create(p2, new CcPoint3d(1.0, 0.0, 0.0), p3),
                CcCircularArcCurve.Create(p3, new CcPoint3d(0.0, 1.0, 0.0), p4),
                CcCircularArcCurve.Create(p4, new CcPoint3d(-1.0, 0.0, 0.0), p1),
            };

            // The planar surface is built from the closed loop of the four arcs, so their order
            // and shared endpoints matter.
            var surface = new GmPlanarSurface(
                CcPlanarSurface.Create(cvs));
            DataCenter.Instance.GmSurfaces.Add(surface);
            ViewFitAllCommand.Instance.Execute(null);
        }

        //==============================================================
        // 長方形系曲面テスト
        //==============================================================
        private static void RectangularSurfacesTest_Click(object sender, RoutedEventArgs e)
        {
            // Clears the model so earlier test objects do not stay in the view.
            DataCenter.Instance.Clear(true, true);

            // --- オブジェクト生成

            var rss = new CcRectangularSurface[]
            {
                CcRectangularSurface.Create(new CcPoint3d(0.75, -0.5, 0.0), 1.5, 1.0),
                CcRectangularSurface.Create(new CcPoint3d(-0.5, 0.75, 0.0), 1.0, 1.5),
                CcRectangularSurface.Create(new CcPoint3d(-2.25, -0.5, 0.0), 1.5, 1.0),
                CcRectangularSurface.Create(new CcPoint3d(-0.5, -2.25, 0.0), 1.0, 1.5),
            };

            // Each rectangle gets its own Gm wrapper and is added separately; the rss array itself
            // is not kept in the model.
            foreach (var rs in rss)
            {
                // The second and fourth rectangles swap the width and height of the first and
                // third, and their reference points are those of the first and third with x and y
                // swapped, giving a layout that is symmetric about the line y = x.
                var surface = new GmRectangularSurface(rs);
                DataCenter.Instance.GmSurfaces.Add(surface);
            }
            // Fit once after all four are added rather than once per rectangle.
            ViewFitAllCommand.Instance.Execute(null);
        }

        //==============================================================
        // 正多角形系曲面テスト
        //==============================================================
        private static void RegularPolygonalSurfacesTest_Click(object sender, RoutedEventArgs e)
        {
            // Clears the model before building the polygon set.
            DataCenter.Instance.Clear(true, true);

            // --- オブジェクト生成

            var rss = new CcRegularPolygonalSurface[]
            {
                CcRegularPolygonalSurface.Create(new CcPoint3d(0.0, 0.0, 0.0), 1.0, 3),
                CcRegularPolygonalSurface.Create(new CcPoint3d(2.5, 0.0, 0.0), 1.0, 4),
                CcRegularPolygonalSurface.Create(new CcPoint3d(5.0, 0.0, 0.0), 1.0, 5),
                CcRegularPolygonalSurface.Create(new CcPoint3d(7.5, 0.0, 0.0), 1.0, 6),
                CcRegularPolygonalSurface.Create(new CcPoint3d(0.0, 2.5, 0.0), 1.0, 7),
                CcRegularPolygonalSurface.Create(new CcPoint3d(2.5, 2.5, 0.0), 1.0, 8),
                CcRegularPolygonalSurface.Create(new CcPoint3d(5.0, 2.5, 0.0), 1.0, 9),
                CcRegularPolygonalSurface.Create(new CcPoint3d(7.5, 2.5, 0.0), 1.0,10),
            };

            // The eight polygons go from 3 to 10 sides, all with the same size argument 1.0. They
            // sit in two rows of four on a 2.5 spacing in x and y, so each shape can be compared
            // side by side.
            foreach (var rs in rss)
            {
                // Wraps each library polygon in its model counterpart before storing it.
                var surface = new GmRegularPolygonalSurface(rs);
                DataCenter.Instance.GmSurfaces.Add(surface);
            }
            // Fit after the loop so all eight polygons are framed.
            ViewFitAllCommand.Instance.Execute(null);
        }

        //==============================================================
        // 曲線押し出し曲面テスト1
        //==============================================================
        private static void ExtrudedLineSurfaceTest_Click(object sender , RoutedEventArgs e)
        {
            // Clears the model because this test adds points, curves and surfaces that are linked
            // afterwards.
            DataCenter.Instance.Clear(true, true);

            // --- 点定義

            var gmPoints = new GmPoint[]
            {
                new GmPoint(-1.0, -1.0, 0.0),
                new GmPoint(1.0, -1.0, 0.0),
                new GmPoint(1.0, 1.0, 0.0),
                new GmPoint(-1.0, 1.0, 0.0),
            };
            // The four corner points of a 2 by 2 square at z = 0 are registered first, since the
            // line curves below refer to these same GmPoint objects.
            foreach (var gmPoint in gmPoints)
            {
                // Each point is added with the extra true argument, unlike the elliptic arc test,
                // which uses the single-argument Add.
                DataCenter.Instance.GmPoints.Add(gmPoint, true);
            }

            // --- 押し出し元曲線定義

            var gmLineCurves = new GmLineCurve[]
            {
                new GmLineCurve(gmPoints[0], gmPoints[1]),
                new GmLineCurve(gmPoints[1], gmPoints[2]),
                new GmLineCurve(gmPoints[2], gmPoints[3]),
                new GmLineCurve(gmPoints[3], gmPoints[0]),
            };
            foreach (var gk in gmLineCurves)
            {
                // The curves must be in the model before the surfaces built on them, and before
                // UpdateAllLinkIds runs.
                DataCenter.Instance.GmCurves.Add(gk);
            }

            // --- 押し出し曲面定義

            var ces2 = new CcExtrudedSurface[]
            {
                CcExtrudedSurface.Create(gmLineCurves[0].CcLineCurve, CcVector3d.ZAxis * 0.50),
                CcExtrudedSurface.Create(gmLineCurves[1].CcLineCurve, CcVector3d.ZAxis * 1.00),
                CcExtrudedSurface.Create(gmLineCurves[2].CcLineCurve, CcVector3d.ZAxis * 1.50),
                CcExtrudedSurface.Create(gmLineCurves[3].CcLineCurve, CcVector3d.ZAxis * 2.00),
            };

            // --- 押し出し曲面追加
            foreach (var ce in ces2)
            {
                // Each side is extruded along +Z by a different length, 0.5, 1.0, 1.5 and 2.0, so
                // the four walls can be told apart by height.
                var surface = new GmExtrudedSurface(ce);
                // Surfaces are added after their source curves, and UpdateAllLinkIds comes only
                // once everything is registered.
                DataCenter.Instance.GmSurfaces.Add(surface);
            }

            // --- 関連付け
            DataCenter.Instance.UpdateAllLinkIds();
            // Fit after linking so the view covers points, curves and walls.
            ViewFitAllCommand.Instance.Execute(null);
        }

        //==============================================================
        // 円弧押し出し曲面テスト
        //==============================================================
        private static void ExtrudedCircularArcSurfaceTest_Click(object sender, RoutedEventArgs e)
        {
            // Clears the model before rebuilding the same square of corner points.
            DataCenter.Instance.Clear(true, true);

            // --- 点定義

            var gmPoints = new GmPoint[]
            {
                new GmPoint(-1.0, -1.0, 0.0),
                new GmPoint(1.0, -1.0, 0.0),
                new GmPoint(1.0, 1.0, 0.0),
                new GmPoint(-1.0, 1.0, 0.0),
            };
            // Same four corners as the line test, again registered before the curves that use
            // them.
            foreach (var gmPoint in gmPoints)
            {
                // Registers each corner with the same true flag as in the line test.
                DataCenter.Instance.GmPoints.Add(gmPoint, true);
            }

            // --- 押し出し元曲線定義

            var ccCircularArcCurves = new CcCircularArcCurve[]
            {
                CcCircularArcCurve.Create(gmPoints[0].CcPoint, new CcPoint3d( 0.0   , -0.75,  0.0), gmPoints[1].CcPoint),
                CcCircularArcCurve.Create(gmPoints[1].CcPoint, new CcPoint3d( 0.75  ,  0.0,   0.0), gmPoints[2].CcPoint),
                CcCircularArcCurve.Create(gmPoints[2].CcPoint, new CcPoint3d( 0.0   ,  0.75,  0.0), gmPoints[3].CcPoint),
                CcCircularArcCurve.Create(gmPoints[3].CcPoint, new CcPoint3d( -0.75 ,  0.0,   0.0), gmPoints[0].CcPoint),
            };

            // Unlike the line test, each arc is built from the corners' CcPoint values and then
            // wrapped, rather than being built from the GmPoint objects themselves.
            var gmCircularArcCurves = new GmCircularArcCurve[]
            {
                new GmCircularArcCurve(ccCircularArcCurves[0]),
                new GmCircularArcCurve(ccCircularArcCurves[1]),
                new GmCircularArcCurve(ccCircularArcCurves[2]),
                new GmCircularArcCurve(ccCircularArcCurves[3]),
            };
            // Each arc's middle point lies 0.75 from the origin, inside the square's sides at ±1,
            // so every arc bows inwards towards the centre.
            foreach (var gkzs in gmCircularArcCurves)
            {
                // The arcs are registered before their extruded surfaces and the final
                // UpdateAllLinkIds.
                DataCenter.Instance.GmCurves.Add(gkzs);
            }

            // --- 押し出し曲面定義

            var ces2 = new CcExtrudedSurface[]
            {
                CcExtrudedSurface.Create(gmCircularArcCurves[0].CcCircularArcCurve, CcVector3d.ZAxis * 0.50),
                CcExtrudedSurface.Create(gmCircularArcCurves[1].CcCircularArcCurve, CcVector3d.ZAxis * 1.00),
                CcExtrudedSurface.Create(gmCircularArcCurves[2].CcCircularArcCurve, CcVector3d.ZAxis * 1.50),
                CcExtrudedSurface.Create(gmCircularArcCurves[3].CcCircularArcCurve, CcVector3d.ZAxis * 2.00),
            };

            // --- 押し出し曲面追加
            foreach (var ce in ces2)
            {
                // The extrusion heights along +Z are 0.5, 1.0, 1.5 and 2.0, matching the line
                // test, so the two results can be compared directly.
                var surface = new GmExtrudedSurface(ce);
                // Added in arc order, so each wall matches the arc with the same index.
                DataCenter.Instance.GmSurfaces.Add(surface);
            }

            // --- 関連付け
            DataCenter.Instance.UpdateAllLinkIds();
            // Fit after linking, as in the line test.
            ViewFitAllCommand.Instance.Execute(null);
        }

        //==============================================================
        // 楕円弧押し出し曲面テスト
        //==============================================================
        private static void ExtrudedEllipticArcSurfaceTest_Click(object sender, RoutedEventArgs e)
        {
            // Clears the model; the points here come from the arcs' own end vertices instead of a
            // predefined square.
            DataCenter.Instance.Clear(true, true);

            // --- 押し出し元曲線定義

            var ccPlanes = new CcPlane[]
            {
                new CcPlane( new CcPoint3d(  0.0, -1.0, 0.0), -CcVector3d.XAxis, -CcVector3d.YAxis),
                new CcPlane( new CcPoint3d(  1.0,  0.0, 0.0), -CcVector3d.YAxis,  CcVector3d.XAxis),
                new CcPlane( new CcPoint3d(  0.0,  1.0, 0.0),  CcVector3d.XAxis,  CcVector3d.YAxis),
                new CcPlane( new CcPoint3d( -1.0,  0.0, 0.0),  CcVector3d.YAxis, -CcVector3d.XAxis),
            };

            // Every arc uses the same radii 1.0 and 1.5 and the parameter range 0 to π. Its
            // position and orientation come only from its plane, whose origin sits one unit from
            // the global origin on each side.
            var ccEllipticArcCurves = new CcEllipticArcCurve[]
            {
                CcEllipticArcCurve.Create(ccPlanes[0],1.0,1.5,0.0,Math.PI),
                CcEllipticArcCurve.Create(ccPlanes[1],1.0,1.5,0.0,Math.PI),
                CcEllipticArcCurve.Create(ccPlanes[2],1.0,1.5,0.0,Math.PI),
                CcEllipticArcCurve.Create(ccPlanes[3],1.0,1.5,0.0,Math.PI),
            };

            // A list is used because the wrappers are made inside the loop; its indices 0 to 3
            // follow ccEllipticArcCurves, which the extrusion array below relies on.
            var gmEllipticArcCurves = new List<GmEllipticArcCurve>();
            foreach (var cczh in ccEllipticArcCurves)
            {
                // Each arc's start and end vertices become new GmPoint objects, so every arc
                // brings its own pair even where two arcs end at the same position.
                var gmPoint1 = new GmPoint(cczh.VertexAtStart);
                var gmPoint2 = new GmPoint(cczh.VertexAtEnd);
                DataCenter.Instance.GmPoints.Add(gmPoint1);
                DataCenter.Instance.GmPoints.Add(gmPoint2);
                // The wrapper is stored in the DataCenter and also kept in the local list for the
                // extrusion step.
                var gk = new GmEllipticArcCurve(cczh);
                DataCenter.Instance.GmCurves.Add(gk);
                gmEllipticArcCurves.Add(gk);
            }

            // --- 押し出し曲面定義

            var ces2 = new CcExtrudedSurface[]
            {
                CcExtrudedSurface.Create(gmEllipticArcCurves[0].CcEllipticArcCurve, -0.5),
                CcExtrudedSurface.Create(gmEllipticArcCurves[1].CcEllipticArcCurve,  1.0),
                CcExtrudedSurface.Create(gmEllipticArcCurves[2].CcEllipticArcCurve, -1.5),
                CcExtrudedSurface.Create(gmEllipticArcCurves[3].CcEllipticArcCurve,  2.0),
            };

            // --- 押し出し曲面追加
            foreach (var ce in ces2)
            {
                // Here the extrusions use the scalar overload, with lengths -0.5, 1.0, -1.5 and
                // 2.0 alternating in sign, instead of the ZAxis vectors of the other two tests.
                var surface = new GmExtrudedSurface(ce);
                DataCenter.Instance.GmSurfaces.Add(surface);
            }

            // --- 関連付け
            DataCenter.Instance.UpdateAllLinkIds();
            // Fit after the final linking step, as in the other extrusion tests.
            ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
