/*
 * Fills the shared DataCenter geometry store with small scenes of extruded and revolved surfaces,
 * one scene per WPF click handler. Each handler follows the same order: call Clear on the
 * DataCenter singleton, build profile geometry from the Cc geometry types, wrap each piece in its
 * Gm counterpart and add it to DataCenter's point, curve or surface collection, then run
 * ViewFitAllCommand. Each revolved-surface handler turns two profiles about the world Z axis. The
 * first profile uses the two-argument Create overload and the second is turned through 7π/6
 * radians, so both forms appear side by side.
 */
using System;
using System.Collections.Generic;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {
        /// <summary>
        /// Sweeps two surfaces from one open curve in the z = 0 plane. The curve is built from 2
        /// and five control points. Their x steps from 0 to 4 while y alternates 1, 3, 1, 3, 1,
        /// which gives a wave along x.
        /// </summary>
        private static void ExtrudedNurbsCurveSurfaceTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clear runs before any Add in this handler, so nothing added below is removed by it.
            DataCenter.Instance.Clear(true, true);
            // 创建一个NURBS曲线上下拉伸成曲面
            List<CcPoint3d> ls1KP = new List<CcPoint3d>() { new CcPoint3d(0d, 1d, 0d), new CcPoint3d(1d, 3d, 0d),
                new CcPoint3d(2d, 1d, 0d), new CcPoint3d(3d, 3d, 0d), new CcPoint3d(4d, 1d, 0d) };
            GmNurbsCurve nurbsCurve1 = new GmNurbsCurve(CcNurbsCurve.Create(2, ls1KP), "Parametric", null, true);
            // The profile curve is registered before the surfaces built from its CcNurbsCurve, so
            // the curve is also stored on its own.
            DataCenter.Instance.GmCurves.Add(nurbsCurve1, true, null);
            // 上方曲面
            GmExtrudedSurface extruded_su = new GmExtrudedSurface(
                CcExtrudedSurface.Create(nurbsCurve1.CcNurbsCurve, new CcVector3d(0, -5, 3)), null, null, true);
            DataCenter.Instance.GmSurfaces.Add(extruded_su, false, null);
            // 下方曲面
            extruded_su = new GmExtrudedSurface(
                CcExtrudedSurface.Create(nurbsCurve1.CcNurbsCurve, new CcVector3d(0, 5, 3)), null, null, true);
            DataCenter.Instance.GmSurfaces.Add(extruded_su, false, null);

            // This runs last so that the fit takes in every curve and surface added above.
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Revolves two straight lines parallel to the Z axis. Both lie in y = 0 and run from z = 0
        /// to z = 1, one at x = 0.5 and one at x = 1.0. The swept surfaces are therefore
        /// cylindrical bands of radius 0.5 and 1.0.
        /// </summary>
        private static void RevolvedParallelLineSurfaceTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // 创建两条平行直线旋转成曲面
            GmPoint[] lines = new GmPoint[] {new GmPoint(0.5, 0d, 0d, null), new GmPoint(0.5, 0d, 1d, null),
                new GmPoint(1.0, 0d, 0d, null), new GmPoint(1.0, 0d, 1d, null)};
            foreach (GmPoint mmPoint in lines)
            {
                // The points are stored before the line curves that are built from them.
                DataCenter.Instance.GmPoints.Add(mmPoint, true, null);
            }
            // Each line joins a consecutive pair of points: entries 0–1 and entries 2–3.
            GmLineCurve[] gmLines = new GmLineCurve[] {new GmLineCurve(lines[0], lines[1], null, null, false), new GmLineCurve(lines[2], lines[3], null, null, false)};
            foreach (GmLineCurve gmLine in gmLines)
            {
                DataCenter.Instance.GmCurves.Add(gmLine, false, null);
            }
            // This is the axis through the origin along Z, and every revolve in this file uses it.
            CcLine baseLine = new CcLine(CcPoint3d.Origin, CcVector3d.ZAxis);
            // The second call passes Math.PI * 7 / 6 ≈ 3.665 rad (210°), so the outer band covers
            // only part of a turn. The first call relies on whatever angle the two-argument
            // overload uses.
            CcRevolvedSurface[] revlolvedSurfaces = new CcRevolvedSurface[] {
                CcRevolvedSurface.Create(gmLines[0].CcLineCurve, baseLine),
                CcRevolvedSurface.Create(gmLines[1].CcLineCurve, baseLine, Math.PI * 7 / 6)};
            foreach (var mmSurface in revlolvedSurfaces)
            {
                GmRevolvedSurface gmSurface = new GmRevolvedSurface(mmSurface, null, null, true);
                DataCenter.Instance.GmSurfaces.Add(gmSurface, false, null);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Uses the same pipeline as the parallel-line case, but here the lines are skew to the Z
        /// axis. The first line runs from (0.75,0,0) to (0.25,−0.25,1). Its x would reach 0 at
        /// parameter 1.5, where y = −0.375, so it never meets the axis. Along the segment its
        /// distance from the axis shrinks from 0.75 at z = 0 to about 0.354 at z = 1.
        /// </summary>
        private static void RevolvedExtraordinaryLineSurfaceTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // 创建两条非平行直线旋转成曲面
            GmPoint[] lines = new GmPoint[] {new GmPoint(0.75, 0d, 0d, null), new GmPoint(0.25, -0.25, 1d, null),
                new GmPoint(1.0, 0d, 0d, null), new GmPoint(1.25, 0.75, 1d, null)};
            foreach (GmPoint mmPoint in lines)
            {
                DataCenter.Instance.GmPoints.Add(mmPoint, true, null);
            }
            // The points pair up as entries 0–1 and 2–3, as in the parallel case. The second
            // line's distance from the axis grows from 1.0 to about 1.458.
            GmLineCurve[] gmLines = new GmLineCurve[] {new GmLineCurve(lines[0], lines[1], null, null, false), new GmLineCurve(lines[2], lines[3], null, null, false)};
            foreach (GmLineCurve gmLine in gmLines)
            {
                DataCenter.Instance.GmCurves.Add(gmLine, false, null);
            }
            CcLine baseLine = new CcLine(CcPoint3d.Origin, CcVector3d.ZAxis);
            CcRevolvedSurface[] revlolvedSurfaces = new CcRevolvedSurface[] {
                CcRevolvedSurface.Create(gmLines[0].CcLineCurve, baseLine),
                CcRevolvedSurface.Create(gmLines[1].CcLineCurve, baseLine, Math.PI * 7 / 6)};
            foreach (var mmSurface in revlolvedSurfaces)
            {
                GmRevolvedSurface gmSurface = new GmRevolvedSurface(mmSurface, null, null, true);
                DataCenter.Instance.GmSurfaces.Add(gmSurface, false, null);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Revolves two three-point arcs that lie in y = 0. The circle through (0.5,0,0),
        /// (0.25,0,0.5) and (0.5,0,1) has centre (0.875,0,0.5) and radius 0.625, so the first arc
        /// bows toward the axis. The second arc, through (1,0,0), (1.5,0,0.5) and (1,0,1), is a
        /// semicircle of radius 0.5 centred at (1,0,0.5) that bows away from the axis.
        /// </summary>
        private static void RevolvedCircularArcSurfaceTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // 创建两条直径穿过旋转轴的圆弧旋转成曲面
            GmPoint[] genPoints = new GmPoint[] {new GmPoint(0.5, 0d, 0d, null), new GmPoint(0.5, 0d, 1d, null),
                new GmPoint(1.0, 0d, 0d, null), new GmPoint(1.0, 0d, 1d, null)};
            foreach (GmPoint mmPoint in genPoints)
            {
                // The arc endpoints reuse the CcPoint values of these stored points. The middle
                // points are plain CcPoint3d values and are not stored.
                DataCenter.Instance.GmPoints.Add(mmPoint, true, null);
            }
            CcCircularArcCurve[] ccArcs = new CcCircularArcCurve[] {
                CcCircularArcCurve.Create(genPoints[0].CcPoint, new CcPoint3d(0.25, 0d, 0.5), genPoints[1].CcPoint),
                CcCircularArcCurve.Create(genPoints[2].CcPoint, new CcPoint3d(1.5, 0d, 0.5), genPoints[3].CcPoint)};
            GmCircularArcCurve[] gmArcs = new GmCircularArcCurve[] {
                new GmCircularArcCurve(ccArcs[0], null, null, false), new GmCircularArcCurve(ccArcs[1], null, null, false)};
            foreach (GmCircularArcCurve gmArc in gmArcs)
            {
                DataCenter.Instance.GmCurves.Add(gmArc, false, null);
            }
            CcLine baseLine = new CcLine(CcPoint3d.Origin, CcVector3d.ZAxis);
            CcRevolvedSurface[] revlolvedSurfaces = new CcRevolvedSurface[] {
                CcRevolvedSurface.Create(gmArcs[0].CcCircularArcCurve, baseLine),
                CcRevolvedSurface.Create(gmArcs[1].CcCircularArcCurve, baseLine, Math.PI * 7 / 6)};
            foreach (var mmSurface in revlolvedSurfaces)
            {
                GmRevolvedSurface gmSurface = new GmRevolvedSurface(mmSurface, null, null, true);
                DataCenter.Instance.GmSurfaces.Add(gmSurface, false, null);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Revolves two circles of radius 0.5 that lie in the world ZX plane, which contains the
        /// axis. With centres at x = 1.0 and x = 2.5, the circles span 0.5–1.5 and 2.0–3.0 from the
        /// axis. Neither touches the axis, so each sweep is a ring-shaped, toroidal surface.
        /// </summary>
        private static void RevolvedCircleSurfaceTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // 创建两条和旋转轴平行的平面圆旋转成曲面
            CcCircleCurve[] ccCircles = new CcCircleCurve[] {CcCircleCurve.Create(CcPlane.WorldZX, new CcPoint3d(1.0, 0d, 0.5), 0.5),
                CcCircleCurve.Create(CcPlane.WorldZX, new CcPoint3d(2.5, 0d, 0.5), 0.5)};
            GmCircleCurve[] gmCircles = new GmCircleCurve[] {new GmCircleCurve(ccCircles[0], null, null, true), new GmCircleCurve(ccCircles[1], null, null, true)};
            foreach (GmCircleCurve gmCircle in gmCircles)
            {
                // Unlike the line and arc cases, no GmPoints are stored here, because the circles
                // are defined directly by plane, centre and radius.
                DataCenter.Instance.GmCurves.Add(gmCircle, false, null);
            }
            CcLine baseLine = new CcLine(CcPoint3d.Origin, CcVector3d.ZAxis);
            CcRevolvedSurface[] revlolvedSurfaces = new CcRevolvedSurface[] {
                CcRevolvedSurface.Create(gmCircles[0].CcCircleCurve, baseLine),
                CcRevolvedSurface.Create(gmCircles[1].CcCircleCurve, baseLine, Math.PI * 7 / 6)};
            foreach (var mmSurface in revlolvedSurfaces)
            {
                GmRevolvedSurface gmSurface = new GmRevolvedSurface(mmSurface, null, null, true);
                DataCenter.Instance.GmSurfaces.Add(gmSurface, false, null);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// The interval 0 to π, passed together with radii 1 and 0.5, selects half of each ellipse.
        /// CcEllipticArcCurve.Create then wraps that half as a curve.
        /// </summary>
        private static void RevolvedEllipticArcSurfaceTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // 创建两条和旋转轴平行的平面椭圆弧旋转成曲面
            CcEllipticArc[] ccArcs = new CcEllipticArc[] {
                new CcEllipticArc(CcPlane.WorldZX, new CcPoint3d(1.0, 0.5, 0.5), 1, 0.5, new CcInterval(0, Math.PI)),
                new CcEllipticArc(CcPlane.WorldZX, new CcPoint3d(2.5, 0.5, 0.5), 1, 0.5, new CcInterval(0, Math.PI))};
            CcEllipticArcCurve[] ccArcCurves = new CcEllipticArcCurve[] { CcEllipticArcCurve.Create(ccArcs[0]), CcEllipticArcCurve.Create(ccArcs[1]) };
            GmEllipticArcCurve[] gmArcs = new GmEllipticArcCurve[] {
                new GmEllipticArcCurve(ccArcCurves[0], null, null, true), new GmEllipticArcCurve(ccArcCurves[1], null, null, true)};
            foreach (GmEllipticArcCurve gmArc in gmArcs)
            {
                DataCenter.Instance.GmCurves.Add(gmArc, false, null);
            }
            CcLine baseLine = new CcLine(CcPoint3d.Origin, CcVector3d.ZAxis);
            CcRevolvedSurface[] revlolvedSurfaces = new CcRevolvedSurface[] {
                CcRevolvedSurface.Create(gmArcs[0].CcEllipticArcCurve, baseLine),
                CcRevolvedSurface.Create(gmArcs[1].CcEllipticArcCurve, baseLine, Math.PI * 7 / 6)};
            foreach (var mmSurface in revlolvedSurfaces)
            {
                GmRevolvedSurface gmSurface = new GmRevolvedSurface(mmSurface, null, null, true);
                DataCenter.Instance.GmSurfaces.Add(gmSurface, false, null);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// These are full ellipses with the same radii, 1 and 0.5. Their centres sit at x = 1.0 and
        /// x = 2.5, 1.5 apart along x, as in the circle test.
        /// </summary>
        private static void RevolvedEllipseSurfaceTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // 创建两条和旋转轴平行的平面椭圆旋转成曲面
            CcEllipseCurve[] ccCircles = new CcEllipseCurve[] {
                CcEllipseCurve.Create(CcPlane.WorldZX, new CcPoint3d(1.0, 0.5, 1), 1, 0.5),
                CcEllipseCurve.Create(CcPlane.WorldZX, new CcPoint3d(2.5, 0.5, 1), 1, 0.5)};
            // Despite its name, gmCircles holds ellipse curves.
            GmEllipseCurve[] gmCircles = new GmEllipseCurve[] {new GmEllipseCurve(ccCircles[0], null, null, true), new GmEllipseCurve(ccCircles[1], null, null, true)};
            foreach (GmEllipseCurve gmCircle in gmCircles)
            {
                DataCenter.Instance.GmCurves.Add(gmCircle, false, null);
            }
            CcLine baseLine = new CcLine(CcPoint3d.Origin, CcVector3d.ZAxis);
            CcRevolvedSurface[] revlolvedSurfaces = new CcRevolvedSurface[] {
                CcRevolvedSurface.Create(gmCircles[0].CcEllipseCurve, baseLine),
                CcRevolvedSurface.Create(gmCircles[1].CcEllipseCurve, baseLine, Math.PI * 7 / 6)};
            foreach (var mmSurface in revlolvedSurfaces)
            {
                GmRevolvedSurface gmSurface = new GmRevolvedSurface(mmSurface, null, null, true);
                DataCenter.Instance.GmSurfaces.Add(gmSurface, false, null);
            }

            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Revolves two wavy NURBS profiles in y = 0, each built from 2 and five control points
        /// spanning z from 0 to 1. The second set mirrors the first across x = 1: each x becomes 2
        /// − x (0.5→1.5, 0.15→1.85, 0.85→1.15). As a result, the two profiles bulge in opposite
        /// directions.
        /// </summary>
        private static void RevolvedNurbsCurveSurfaceTest_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DataCenter.Instance.Clear(true, true);
            // 创建两条直径穿过旋转轴的S型曲线旋转成曲面
            List<CcPoint3d> ls1KP = new List<CcPoint3d>() { new CcPoint3d(0.5, 0d, 0d), new CcPoint3d(0.15, 0d, 0.25), new CcPoint3d(0.85, 0d, 0.5),
                new CcPoint3d(0.15, 0d, 0.75), new CcPoint3d(0.5, 0d, 1) };
            List<CcPoint3d> ls2KP = new List<CcPoint3d>() { new CcPoint3d(1.5, 0d, 0d), new CcPoint3d(1.85, 0d, 0.25), new CcPoint3d(1.15, 0d, 0.5),
                new CcPoint3d(1.85, 0d, 0.75), new CcPoint3d(1.5, 0d, 1) };
            CcNurbsCurve[] ccCurves = new CcNurbsCurve[] {
                CcNurbsCurve.Create(2, ls1KP), CcNurbsCurve.Create(2, ls2KP)};
            GmNurbsCurve[] gmCurves = new GmNurbsCurve[] {new GmNurbsCurve(ccCurves[0], null, null, true), new GmNurbsCurve(ccCurves[1], null, null, true)};
            // The loop variable is named gmCircle, but it iterates over the NURBS curves.
            foreach (GmNurbsCurve gmCircle in gmCurves)
            {
                DataCenter.Instance.GmCurves.Add(gmCircle, false, null);
            }
            CcLine baseLine = new CcLine(CcPoint3d.Origin, CcVector3d.ZAxis);
            CcRevolvedSurface[] revlolvedSurfaces = new CcRevolvedSurface[] {
                CcRevolvedSurface.Create(gmCurves[0].CcNurbsCurve, baseLine),
                CcRevolvedSurface.Create(gmCurves[1].CcNurbsCurve, baseLine, Math.PI * 7 / 6)};
            foreach (var mmSurface in revlolvedSurfaces)
            {
                GmRevolvedSurface gmSurface = new GmRevolvedSurface(mmSurface, null, null, true);
                DataCenter.Instance.GmSurfaces.Add(gmSurface, false, null);
            }

            // As in every handler, fitting last frames both profiles and both surfaces.
            ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
