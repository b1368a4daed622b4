/*
 * Test handlers that fill the data center with sample geometry and exercise it, plus the menu
 * builder that exposes them. The arc example handlers start with initClear, add points and curves
 * to DataCenter.Instance, refresh link ids and fit the view. The point-relation tests reuse these
 * curve builders, scatter points along and beside every curve, and highlight points by the
 * relation GetPointRelation reports. The sweep handler works on curves already loaded, sweeping
 * the final curve along the last other simple curve and adding the resulting NURBS surface.
 */
using AtenaStudio.Common;
using RennoVex;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Tools;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Localization;
using CALMENO.GeometryLibrary;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Clears, runs TestCC.NurbsCurveTest2_Click to populate curves, seeds sample points around
        /// them, then highlights points by their relation to each curve. Every curve is tested
        /// against every point in the data center, so points added by the curve builder are tested
        /// too.
        /// </summary>
        private static void PointsToNurbsCurvesRelation(object sender, RoutedEventArgs e, bool strict)
        {
            initClear();
            TestCC.NurbsCurveTest2_Click(sender, e);
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                var segments = curve.RBOData.Segments.ToList();
                var rand = new Random();
                // Samples every tenth segment: a curve with 25 segments gets points from segments
                // 0, 10 and 20, two points each.
                for (int i = 0; i < segments.Count; i += 10)
                {
                    var segment = segments[i];
                    var t = rand.Next(0, 100) / 100.0;
                    // t lies in 0 to 0.99 in steps of 0.01. For a segment from (0,0,0) to (4,0,0)
                    // and t = 0.25 the first point is (1,0,0); after Translate(t, t, 0) the second
                    // is (1.25,0.25,0), shifted off the segment by t in x and y.
                    var middlePoint = segment.StartPoint + t * (segment.EndPoint - segment.StartPoint);
                    DataCenter.Instance.GmPoints.Add(new GmPoint(middlePoint), true, null);
                    middlePoint.Translate(t, t, 0);
                    DataCenter.Instance.GmPoints.Add(new GmPoint(middlePoint), true, null);
                }
            }
            // Redraws once the points are seeded; the relation pass below does no redraw of its
            // own.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                foreach (GmPoint point in DataCenter.Instance.GmPoints)
                {
                    // Strict mode highlights only Inside; non-strict also accepts OnEdge. A point
                    // matching several curves is highlighted once per matching curve.
                    var relation = curve.GetPointRelation(point, CcSettings.ZeroTolerance);
                    if (strict && PointRelation.Inside == relation)
                    {
                        point.Highlight();
                        continue;
                    }
                    if (!strict && (relation == PointRelation.Inside || relation == PointRelation.OnEdge))
                    {
                        point.Highlight();
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Menu entry running the arc relation test in strict mode, where only points reported
        /// Inside are highlighted.
        /// </summary>
        private static void PointsToArcCurvesStrict_Click(object sender, RoutedEventArgs e)
        {
            PointsToArcCurvesRelation(sender, e, true);
        }

        /// <summary>
        /// Non-strict variant of the same arc relation test.
        /// </summary>
        private static void PointsToArcCurvesUnstrict_Click(object sender, RoutedEventArgs e)
        {
            PointsToArcCurvesRelation(sender, e, false);
        }

        /// <summary>
        /// Same seeding and testing as the NURBS variant, but on the circular arcs from
        /// CircularArcsItem_Click, which calls initClear again itself.
        /// </summary>
        private static void PointsToArcCurvesRelation(object sender, RoutedEventArgs e, bool strict)
        {
            initClear();
            CircularArcsItem_Click(sender, e);
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                var segments = curve.RBOData.Segments.ToList();
                var rand = new Random();
                for (int i = 0; i < segments.Count; i += 10)
                {
                    var segment = segments[i];
                    var t = rand.Next(0, 100) / 100.0;
                    var middlePoint = segment.StartPoint + t * (segment.EndPoint - segment.StartPoint);
                    DataCenter.Instance.GmPoints.Add(new GmPoint(middlePoint), true, null);
                    middlePoint.Translate(t, t, 0);
                    DataCenter.Instance.GmPoints.Add(new GmPoint(middlePoint), true, null);
                }
            }
            PreWindowManager.Instance.RedrawAllViewports(false, true);
            foreach (GmCurve curve in DataCenter.Instance.GmCurves)
            {
                foreach (GmPoint point in DataCenter.Instance.GmPoints)
                {
                    var relation = curve.GetPointRelation(point, CcSettings.ZeroTolerance);
                    if (strict && PointRelation.Inside == relation)
                    {
                        point.Highlight();
                        continue;
                    }
                    // Non-strict mode here accepts Inside, OnEdge and Outside, so a point
                    // reporting any of these three relations is highlighted.
                    if (!strict && (relation == PointRelation.Inside ||  relation == PointRelation.OnEdge  ||  relation == PointRelation.Outside))
                    {
                        point.Highlight();
                        continue;
                    }
                }
            }
            // A second redraw follows the relation pass here, unlike the NURBS variant.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        private static void createSubmenusToGeometry(MenuItem menuItem)
        {
            MenuItem subMenu = new MenuItem();
            subMenu.Header = "Geometry examples";
            menuItem.Items.Add(subMenu);
            // item is reassigned to a fresh MenuItem before each entry, so each menu entry has its
            // own instance and Click handler.
            MenuItem item = new MenuItem();
            item.Header = "Circular arc curves";
            item.Click += CircularArcsItem_Click;
            subMenu.Items.Add(item);
            item = new MenuItem();
            item.Header = "Elliptic arc curves";
            item.Click += EllipticArcsItem_Click;
            subMenu.Items.Add(item);
            item = new MenuItem();
            item.Header = "Three cubes";
            item.Click += ThreeCubesItem_Click;
            subMenu.Items.Add(item);
            item = new MenuItem();
            item.Header = "Three squares";
            item.Click += ThreeSquaresItem_Click;
            subMenu.Items.Add(item);
            item = new MenuItem();
            item.Header = "Cube with lines only";
            item.Click += OneCubeOnlyLinesItem_Click;
            subMenu.Items.Add(item);
            // The separator divides the example builders above from the B-rep entries appended
            // next into this same submenu.
            Separator line = new Separator();
            subMenu.Items.Add(line);
            createSubmenusToBrepsCreating(subMenu);
        }

        /// <summary>
        /// Adds the items that build surfaces and solids (B-reps) from points, curves and scripts.
        /// </summary>
        private static void createSubmenusToBrepsCreating(MenuItem menuItem)
        {
            // Items go straight into the menu passed in, which from createSubmenusToGeometry is
            // the Geometry examples submenu, after its separator.
            MenuItem item = new MenuItem();
            item.Header = "Three curves";
            item.Click += ThreeCurvesItem_Click;
            menuItem.Items.Add(item);
            item = new MenuItem();
            item.Header = "Four curves";
            item.Click += FourCurvesItem_Click;
            menuItem.Items.Add(item);
            item = new MenuItem();
            item.Header = "Surfaces from 4 general curves";
            item.Click += SurfacesFrom4GeneralCurvesItem_Click;
            menuItem.Items.Add(item);
            item = new MenuItem();
            item.Header = "Planar surfaces";
            item.Click += PlanarSurfacesItem_Click;
            menuItem.Items.Add(item);
            item = new MenuItem();
            item.Header = "Faceted B-rep solids";
            item.Click += FacetedBrepSolidsItem_Click;
            menuItem.Items.Add(item);
            item = new MenuItem();
            item.Header = "NURBS solids 1";
            item.Click += NurbsSolids1Item_Click;
            menuItem.Items.Add(item);
        }

        /// <summary>
        /// Builds two three-quarter elliptic arcs on the XY plane at the origin, each from
        /// parameter 0 to 3π/2, and stores their end vertices as GmPoints alongside the curves.
        /// </summary>
        private static void EllipticArcsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            var plane = CcPlane.CreateFromXY(new CcPoint3d(0, 0, 0), new CcVector3d(1, 0, 0), new CcVector3d(0, 1, 0));
            // Size parameters 1.0 and 2.0; the second arc below uses 0.5 and 1.0, half of each, on
            // the same plane.
            var curve = CcEllipticArcCurve.Create(plane, 1.0, 2.0, 0, Math.PI * 3 / 2.0);
            GmPoint point1 = new GmPoint(curve.VertexAtStart);
            GmPoint point2 = new GmPoint(curve.VertexAtEnd);
            DataCenter.Instance.GmPoints.Add(point1, true, null);
            DataCenter.Instance.GmPoints.Add(point2, true, null);
            GmEllipticArcCurve gmCurve = new GmEllipticArcCurve(curve);
            DataCenter.Instance.GmCurves.Add(gmCurve, true, null);
            CcPlane.CreateFromXY(new CcPoint3d(0, 0, 0), new CcVector3d(-1, 0, 0), new CcVector3d(0, 1, 0));
            curve = CcEllipticArcCurve.Create(plane, 0.5, 1.0, 0, Math.PI * 3 / 2.0);
            point1 = new GmPoint(curve.VertexAtStart);
            point2 = new GmPoint(curve.VertexAtEnd);
            DataCenter.Instance.GmPoints.Add(point1, true, null);
            DataCenter.Instance.GmPoints.Add(point2, true, null);
            gmCurve = new GmEllipticArcCurve(curve);
            DataCenter.Instance.GmCurves.Add(gmCurve, true, null);
            // Link ids are refreshed only after all points and curves are added, then the view is
            // fitted to the new geometry.
            DataCenter.Instance.UpdateAllLinkIds();
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Builds three circular arcs from three points each; only the two end points become
        /// GmPoints, while the middle point is a bare CcPoint3d used just to define the arc.
        /// </summary>
        private static void CircularArcsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            var point1 = new GmPoint(1, 0, 0); var point2 = new CcPoint3d(0, 1, 0); var point3 = new GmPoint(-1, 0, 0);
            DataCenter.Instance.GmPoints.Add(point1, true, null);
            DataCenter.Instance.GmPoints.Add(point3, true, null);
            // From (1,0,0) through (0,1,0) to (-1,0,0): the upper half of the unit circle.
            var curve = CcCircularArcCurve.Create(point1.CcPoint, point2, point3.CcPoint);
            var gmcurve = new GmCircularArcCurve(curve);
            DataCenter.Instance.GmCurves.Add(gmcurve, true, null);
            // The second arc runs from (0.3,0,0) through (0,-1,0) to (-0.3,0,0); 0.09 + c² =
            // (c+1)² gives centre (0,-0.455,0) and radius 0.545, so the arc passes below its
            // centre, the long way round.
            point1 = new GmPoint(0.3, 0, 0); point2 = new CcPoint3d(0, -1, 0); point3 = new GmPoint(-0.3, 0, 0);
            DataCenter.Instance.GmPoints.Add(point1, true, null);
            DataCenter.Instance.GmPoints.Add(point3, true, null);
            curve = CcCircularArcCurve.Create(point1.CcPoint, point2, point3.CcPoint);
            gmcurve = new GmCircularArcCurve(curve);
            DataCenter.Instance.GmCurves.Add(gmcurve, true, null);
            // The third arc shares the second arc's end points but passes through (0,-0.5,0): 0.09
            // + c² = (c+0.5)² gives centre (0,-0.16,0) and radius 0.34.
            var point22 = new CcPoint3d(0, -0.5, 0);
            curve = CcCircularArcCurve.Create(point1.CcPoint, point22, point3.CcPoint);
            gmcurve = new GmCircularArcCurve(curve);
            DataCenter.Instance.GmCurves.Add(gmcurve, true, null);
            DataCenter.Instance.UpdateAllLinkIds();
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Sweeps one existing simple curve along another and adds the resulting NURBS surface; it
        /// does nothing with fewer than two curves or when either curve cannot be found.
        /// </summary>
        public static void SweepItem_Click(object sender, RoutedEventArgs e)
        {
            if (DataCenter.Instance.GmCurves.Count < 2)
            {
                return;
            }
            // The final curve must itself be a GmSimpleCurve, otherwise the cast yields null and
            // the method returns below.
            var lastSimpleCurve = DataCenter.Instance.GmCurves.Last() as GmSimpleCurve;
            GmSimpleCurve anotherSimpleCurve = null;
            // Keeps the last simple curve other than the final one. With curves [A, B, C] all
            // simple, lastSimpleCurve is C and anotherSimpleCurve ends as B; non-simple curves are
            // skipped.
            foreach (var curve in DataCenter.Instance.GmCurves.OfType<GmSimpleCurve>())
            {
                if (curve == lastSimpleCurve)
                {
                    continue;
                }
                anotherSimpleCurve = curve;
            }
            if (lastSimpleCurve == null || anotherSimpleCurve == null)
            {
                return;
            }
            var secondCurve = getNurbsCurve(lastSimpleCurve);
            var firstCurve = getNurbsCurve(anotherSimpleCurve);
            // The first curve is the rail, the second the profile swept along it.
            var srfNurbs = CcNurbsSurface.Create(GShark.Geometry.NurbsSurface.FromSweep((GShark.Geometry.NurbsCurve)firstCurve, (GShark.Geometry.NurbsCurve)secondCurve), reverseUV: false);
            if (srfNurbs != null)
            {
                // The as-cast lets the result be added only when GmSurface.Create returns a
                // GmNurbsSurface; any other result is not added.
                var gm = GmSurface.Create(srfNurbs) as GmNurbsSurface;
                if (gm != null)
                {
                    DataCenter.Instance.GmSurfaces.Add(gm, true, null);
                }
            }
            // Redraws even when no surface was added.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        /// <summary>
        /// Returns the curve's own NURBS data when it already is a GmNurbsCurve, avoiding a
        /// conversion; other simple curves are converted through ToCcNurbsCurve.
        /// </summary>
        private static CcNurbsCurve getNurbsCurve(GmSimpleCurve simpleCurve)
        {
            var gmnurbs = simpleCurve as GmNurbsCurve;
            if (gmnurbs != null)
            {
                return gmnurbs.CcNurbsCurve;
            }
            return simpleCurve.CcSimpleCurve.ToCcNurbsCurve(false);
        }
    }
}
