/*
 * Test handlers that clear the model, build a small set of points, curves and surfaces in
 * DataCenter, and fit the view to them. The four ruled-surface cases build boundary curves from
 * shared GmPoint entries, pass four curves to GmSurface.Create, add everything to the DataCenter
 * collections, then call UpdateAllLinkIds and ViewFitAllCommand. The two manipulation cases create
 * one circular or elliptic surface, duplicate it twice, translate one copy and rotate the other,
 * and add all three under the names Original, Translated and Rotated. Each handler starts with
 * Clear, so running one replaces whatever the previous one left.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;
using OpenTK;
using QuickFont;
using System;
using System.Windows;

namespace AtenaStudio.Preprocessor.Tests
{
    /// <summary>
    /// テスト用クラス
    /// </summary>
    public static partial class TestCC
    {
        #region 直線と曲線のスイープサーフェスの形状比較テスト

        /// <summary>
        /// Builds a 3x3 grid of points one unit apart with only the centre raised to z = 1, so each
        /// of the four quad patches has three corners at z = 0 and one at z = 1 and cannot be
        /// planar.
        /// </summary>
        private static void RuledSurface1Test_Click(object sender, RoutedEventArgs e)
        {
            // 全データ削除する
            DataCenter.Instance.Clear(true, true);

            // 点を入力する
            GmPoint[] points = new GmPoint[] {
                new GmPoint(-1, -1, 0),
                new GmPoint(0, -1, 0),
                new GmPoint(1, -1, 0),
                new GmPoint(-1, 0, 0),
                new GmPoint(0, 0, 1),
                new GmPoint(1, 0, 0),
                new GmPoint(-1, 1, 0),
                new GmPoint(0, 1, 0),
                new GmPoint(1, 1, 0)
            };
            // Every segment below is built from these same array entries, so segments meeting at a
            // grid node are given the same GmPoint instance.
            foreach (GmPoint point in points) DataCenter.Instance.GmPoints.Add(point, true);

            // 曲線と線分を入力する
            GmLineCurve[] lines = new GmLineCurve[] {
                new GmLineCurve(points[0], points[1]),
                new GmLineCurve(points[1], points[2]),
                new GmLineCurve(points[3], points[4]),
                new GmLineCurve(points[4], points[5]),
                new GmLineCurve(points[6], points[7]),
                new GmLineCurve(points[7], points[8]),
                new GmLineCurve(points[0], points[3]),
                new GmLineCurve(points[3], points[6]),
                new GmLineCurve(points[1], points[4]),
                new GmLineCurve(points[4], points[7]),
                new GmLineCurve(points[2], points[5]),
                new GmLineCurve(points[5], points[8])
            };
            // Indices 0 to 5 run along x, two per row at y = -1, 0, 1; indices 6 to 11 run along
            // y, two per column at x = -1, 0, 1.
            foreach (GmLineCurve line in lines) DataCenter.Instance.GmCurves.Add(line, false);

            // サーフェスを入力する
            GmSurface[] surfaces = new GmSurface[] {
                GmSurface.Create(new GmLineCurve[] {lines[0], lines[8], lines[2], lines[6] }),
                GmSurface.Create(new GmLineCurve[] {lines[1], lines[10], lines[3], lines[8] }),
                GmSurface.Create(new GmLineCurve[] {lines[2], lines[9], lines[4], lines[7] }),
                GmSurface.Create(new GmLineCurve[] {lines[3], lines[11], lines[5], lines[9] })
            };
            // Each surface takes the four segments around one grid cell, for example cell 0 is
            // p0-p1, p1-p4, p3-p4, p0-p3, where lines[2] runs p3 to p4 against the walking
            // direction; segments 2, 3, 8 and 9 each border two cells.
            foreach (GmSurface surface in surfaces) DataCenter.Instance.GmSurfaces.Add(surface, false);

            // Runs after all three collections are filled, so every entity the surfaces refer to
            // is already in DataCenter when link ids are updated.
            DataCenter.Instance.UpdateAllLinkIds();
            // 全表示
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// One arc and three segments bound a 2 by 2 region: the arc joins (0,-1,0) and (0,1,0),
        /// and the segment p3-p2 at x = 2 lies opposite it.
        /// </summary>
        private static void RuledSurface2Test_Click(object sender, RoutedEventArgs e)
        {
            // 全データ削除する
            DataCenter.Instance.Clear(true, true);

            // 点を入力する
            GmPoint[] points = new GmPoint[] {
                new GmPoint(0, -1, 0),
                new GmPoint(0, 1, 0),
                new GmPoint(2, -1, 0),
                new GmPoint(2, 1, 0)
            };
            foreach (GmPoint point in points) DataCenter.Instance.GmPoints.Add(point, true);

            // 曲線を入力する
            CcPoint3d v = new CcPoint3d(0, 0, 1);
            // Both end points and v = (0,0,1) have x = 0, so all three inputs of the arc lie in
            // the plane x = 0.
            GmCircularArcCurve arc = new GmCircularArcCurve(CcCircularArcCurve.Create(points[0].CcPoint, v, points[1].CcPoint));
            DataCenter.Instance.GmCurves.Add(arc, true);

            // 線分を入力する
            GmLineCurve[] lines = new GmLineCurve[] {
                new GmLineCurve(points[0], points[2]),
                new GmLineCurve(points[1], points[3]),
                new GmLineCurve(points[3], points[2])
            };
            foreach (GmLineCurve line in lines) DataCenter.Instance.GmCurves.Add(line, false);

            // サーフェスを入力する
            GmSurface surface = GmSurface.Create(new GmCurve[] { lines[0], lines[1], lines[2], arc });
            // The curves are listed as p0-p2, p1-p3, p3-p2, then the arc, which is not the order
            // in which they meet around the boundary (p0-p2, p2-p3, p3-p1, p1-p0).
            DataCenter.Instance.GmSurfaces.Add(surface, false);

            DataCenter.Instance.UpdateAllLinkIds();
            // 全表示
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Two arcs face each other across a square from x = -1 to 1, with the straight edges p0-p2
        /// and p1-p3 along y = -1 and y = 1 joining their ends.
        /// </summary>
        private static void RuledSurface3Test_Click(object sender, RoutedEventArgs e)
        {
            // 全データ削除する
            DataCenter.Instance.Clear(true, true);

            // 点を入力する
            GmPoint[] points = new GmPoint[] {
                new GmPoint(-1, -1, 0),
                new GmPoint(-1, 1, 0),
                new GmPoint(1, -1, 0),
                new GmPoint(1, 1, 0)
            };
            foreach (GmPoint point in points) DataCenter.Instance.GmPoints.Add(point, true);

            // 曲線を入力する
            CcPoint3d v = new CcPoint3d(-1, 0, 2);
            // Both end points and v = (-1,0,2) have x = -1, so arc1's inputs lie in the plane x =
            // -1.
            GmCircularArcCurve arc1 = new GmCircularArcCurve(CcCircularArcCurve.Create(points[0].CcPoint, v, points[1].CcPoint));
            DataCenter.Instance.GmCurves.Add(arc1, true);
            v = new CcPoint3d(1.5, 0, 0);
            // For arc2 the end points and v = (1.5,0,0) all have z = 0, with v half a unit outside
            // the square's edge at x = 1.
            GmCircularArcCurve arc2 = new GmCircularArcCurve(CcCircularArcCurve.Create(points[2].CcPoint, v, points[3].CcPoint));
            DataCenter.Instance.GmCurves.Add(arc2, true);

            // 線分を入力する
            GmLineCurve[] lines = new GmLineCurve[] {
                new GmLineCurve(points[0], points[2]),
                new GmLineCurve(points[1], points[3])
            };
            foreach (GmLineCurve line in lines) DataCenter.Instance.GmCurves.Add(line, false);

            // サーフェスを入力する
            GmSurface surface = GmSurface.Create(new GmCurve[] { lines[0], lines[1], arc1, arc2 });
            // The surface spans between arc1 in the plane x = -1 and arc2 in the plane z = 0, with
            // the two segments as its other sides.
            DataCenter.Instance.GmSurfaces.Add(surface, false);

            DataCenter.Instance.UpdateAllLinkIds();
            // 全表示
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Same layout as RuledSurface3Test; only arc2's v changes, from (1.5,0,0) to (0.5,0,0), so
        /// v sits half a unit inside the edge at x = 1 instead of outside.
        /// </summary>
        private static void RuledSurface4Test_Click(object sender, RoutedEventArgs e)
        {
            // 全データ削除する
            DataCenter.Instance.Clear(true, true);

            // 点を入力する
            GmPoint[] points = new GmPoint[] {
                new GmPoint(-1, -1, 0),
                new GmPoint(-1, 1, 0),
                new GmPoint(1, -1, 0),
                new GmPoint(1, 1, 0)
            };
            foreach (GmPoint point in points) DataCenter.Instance.GmPoints.Add(point, true);

            // 曲線を入力する
            CcPoint3d v = new CcPoint3d(-1, 0, 2);
            GmCircularArcCurve arc1 = new GmCircularArcCurve(CcCircularArcCurve.Create(points[0].CcPoint, v, points[1].CcPoint));
            DataCenter.Instance.GmCurves.Add(arc1, true);
            v = new CcPoint3d(0.5, 0, 0);
            GmCircularArcCurve arc2 = new GmCircularArcCurve(CcCircularArcCurve.Create(points[2].CcPoint, v, points[3].CcPoint));
            DataCenter.Instance.GmCurves.Add(arc2, true);

            // 線分を入力する
            GmLineCurve[] lines = new GmLineCurve[] {
                new GmLineCurve(points[0], points[2]),
                new GmLineCurve(points[1], points[3])
            };
            foreach (GmLineCurve line in lines) DataCenter.Instance.GmCurves.Add(line, false);

            // サーフェスを入力する
            GmSurface surface = GmSurface.Create(new GmCurve[] { lines[0], lines[1], arc1, arc2 });
            DataCenter.Instance.GmSurfaces.Add(surface, false);

            DataCenter.Instance.UpdateAllLinkIds();
            // 全表示
            ViewFitAllCommand.Instance.Execute(null);
        }

        #endregion

        #region CcCircularSurfaceやCcEllipticSurfaceの移動や複写のテスト

        /// <summary>
        /// Each transformed copy is duplicated from ccs1 itself, not from the previous copy, so the
        /// rotated surface does not carry the translation.
        /// </summary>
        private static void CircularSurfaceManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            // 全データ削除する
            DataCenter.Instance.Clear(true, true);

            CcCircularSurface ccs1 = CcCircularSurface.Create(new CcCircle(CcPlane.WorldXY, 1));
            GmCircularSurface original = new GmCircularSurface(ccs1, "Original");
            DataCenter.Instance.GmSurfaces.Add(original, false);

            CcSurface dup = ccs1.DuplicateSurface(false);
            // Moves the copy 1.5 along Y and 1.5 along Z, so it lies in a plane parallel to the
            // original, 1.5 above it.
            dup.Translate(new CcVector3d(0, 1.5, 1.5));
            GmCircularSurface translated = new GmCircularSurface(dup as CcCircularSurface, "Translated");
            DataCenter.Instance.GmSurfaces.Add(translated, false);

            dup = ccs1.DuplicateSurface(false);
            // Turns the copy 2π/3 (120°) about a Y-direction axis through (1.5,0,0); a point 1.5
            // from that axis, such as the world origin, stays 1.5 from it, and the copy's plane
            // ends up 120° from XY.
            dup.Rotate(Math.PI * 2 / 3, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            GmCircularSurface rotated = new GmCircularSurface(dup as CcCircularSurface, "Rotated");
            DataCenter.Instance.GmSurfaces.Add(rotated, false);

            // 全表示
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Repeats the circular case with an ellipse built from 1.25 and 0.75 and no explicit
        /// plane, using the same translation and rotation values so the two results can be
        /// compared.
        /// </summary>
        private static void EllipticSurfaceManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            // 全データ削除する
            DataCenter.Instance.Clear(true, true);

            CcEllipticSurface ccs1 = CcEllipticSurface.Create(new CcEllipse(1.25, 0.75));
            GmEllipticSurface original = new GmEllipticSurface(ccs1, "Original");
            DataCenter.Instance.GmSurfaces.Add(original, false);

            CcSurface dup = ccs1.DuplicateSurface(false);
            dup.Translate(new CcVector3d(0, 1.5, 1.5));
            GmEllipticSurface translated = new GmEllipticSurface(dup as CcEllipticSurface, "Translated");
            DataCenter.Instance.GmSurfaces.Add(translated, false);

            // Again duplicated from ccs1, so the rotation starts from the untransformed ellipse.
            dup = ccs1.DuplicateSurface(false);
            dup.Rotate(Math.PI * 2 / 3, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            GmEllipticSurface rotated = new GmEllipticSurface(dup as CcEllipticSurface, "Rotated");
            DataCenter.Instance.GmSurfaces.Add(rotated, false);

            // 全表示
            ViewFitAllCommand.Instance.Execute(null);
        }

        #endregion
    }
}
