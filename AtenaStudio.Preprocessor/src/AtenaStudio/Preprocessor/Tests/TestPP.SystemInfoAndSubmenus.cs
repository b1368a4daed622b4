/*
 * Builds a tree of developer test commands under a given menu item and implements several of them:
 * three read the video controllers, monitors and OpenGL strings of the running machine, and three
 * rebuild the shared DataCenter model with a test geometry. CreateSubmenus only attaches Click
 * handlers, so nothing runs until a user picks an item. The hardware probes gather their results
 * into local variables and then stop at Debugger.Break so a developer can inspect them. The
 * geometry tests clear DataCenter.Instance, add points, then curves, then surfaces (and, for
 * prisms, a solid), call UpdateAllLinkIds once everything is stored, and finally run
 * ViewFitAllCommand.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Management;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.Tests {
    public static partial class TestPP {

        /// <summary>
        /// gmSurfaceAnalyzerRuledTest.
        /// 
        /// This test should pass !!!
        /// </summary>
        private static void GmSurfaceAnalyzerRuledTest_Click(object sender, RoutedEventArgs e) {
            // Clearing first means the store holds only this test's four points, four curves and
            // at most one surface, instead of adding them to whatever an earlier test left behind.
            DataCenter.Instance.Clear();

            // The corners of the unit square in XY have heights that alternate between +0.5 and
            // -0.5, so they are not coplanar. The plane through P1, P2 and P4 has normal (1,1,1),
            // and P3 - P1 = (1,1,0) gives a dot product of 2, not 0. That is why the check below
            // expects a Ruled surface rather than a planar one.
            GmPoint gmP1 = new GmPoint(0, 0, 0.5);
            GmPoint gmP2 = new GmPoint(1, 0, -0.5);
            GmPoint gmP3 = new GmPoint(1, 1, 0.5);
            GmPoint gmP4 = new GmPoint(0, 1, -0.5);

            DataCenter.Instance.GmPoints.Add(gmP1);
            DataCenter.Instance.GmPoints.Add(gmP2);
            DataCenter.Instance.GmPoints.Add(gmP3);
            DataCenter.Instance.GmPoints.Add(gmP4);

            // C1 and C4 run along X at y = 0 and y = 1, and C2 and C3 run along Y at x = 0 and x =
            // 1. Each line joins two points that are already stored.
            GmLineCurve gmC1 = new GmLineCurve(gmP1, gmP2);
            GmLineCurve gmC2 = new GmLineCurve(gmP1, gmP4);
            GmLineCurve gmC3 = new GmLineCurve(gmP2, gmP3);
            GmLineCurve gmC4 = new GmLineCurve(gmP4, gmP3);

            DataCenter.Instance.GmCurves.Add(gmC1);
            DataCenter.Instance.GmCurves.Add(gmC2);
            DataCenter.Instance.GmCurves.Add(gmC3);
            DataCenter.Instance.GmCurves.Add(gmC4);

            // The list order C1, C2, C3, C4 is not the order of a walk round the boundary, which
            // would be P1-P2, P2-P3, P3-P4, P4-P1. C2 and C4 also start at P1 and P4 rather than
            // at the end point of the previous edge.
            GmSurface gmSurface1 = GmSurface.Create(new List<GmLineCurve>() { gmC1, gmC2, gmC3, gmC4 });
            // A null result and any surface type other than Ruled both count as failure. Execution
            // stops in an attached debugger and the surface is kept out of the store, but the
            // points, curves, link update and view fit below still run.
            if (gmSurface1 == null || gmSurface1.CcSurfaceType != CALMENO.GeometryLibrary.CcSurfaceType.Ruled) {
                Debugger.Break();
            } else {
                DataCenter.Instance.GmSurfaces.Add(gmSurface1);
            }

            // This runs only after every point, curve and surface of the test is in the store.
            DataCenter.Instance.UpdateAllLinkIds();

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void VideoControllersTest_Click(object sender, RoutedEventArgs e) {
            // Both library probes run before the direct WMI query below, so at the break their
            // objects can be compared with the raw query results.
            var wmiAnalyzer = new CALMENO.GeometryLibrary.SystemInfo.WmiAnalyzer();
            wmiAnalyzer.GetWmiObjects();

            var detector = new CALMENO.GeometryLibrary.SystemInfo.DisplayAdaptersDetector();
            detector.LoadRegistryData();

            // Holds one dictionary per Win32_VideoController instance, keyed by WMI property name,
            // so a machine with two adapters yields two entries. A property value can be null when
            // WMI reports it unset, and Dictionary accepts null values.
            List<Dictionary<string, object>> properties = new List<Dictionary<string, object>>();

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_VideoController");
            foreach (ManagementBaseObject queryObj in searcher.Get()) {
                var p = new Dictionary<string, object>();
                foreach (PropertyData pd in queryObj.Properties) {
                    // Dictionary.Add throws ArgumentException on a repeated key, so this relies on
                    // property names being unique within one WMI object.
                    p.Add(pd.Name, pd.Value);
                }
                properties.Add(p);
            }

            // Pauses in an attached debugger so properties, wmiAnalyzer and detector can be
            // examined. The method produces no other output.
            Debugger.Break();
        }

        private static void DesktopMonitorsTest_Click(object sender, RoutedEventArgs e) {
            // Uses the same per-instance dictionary layout as the video controller test, here for
            // Win32_DesktopMonitor.
            List<Dictionary<string, object>> properties = new List<Dictionary<string, object>>();

            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DesktopMonitor");
            foreach (ManagementBaseObject queryObj in searcher.Get()) {
                var p = new Dictionary<string, object>();
                foreach (PropertyData pd in queryObj.Properties) {
                    p.Add(pd.Name, pd.Value);
                }
                properties.Add(p);
            }

            // These WinForms values sit beside the WMI list for comparison. Screen.AllScreens has
            // one entry per display and MonitorCount counts the displays. PrimaryMonitorSize and
            // WorkingArea describe only the primary display, and WorkingArea excludes taskbars and
            // docked windows.
            var screens = System.Windows.Forms.Screen.AllScreens;
            var count = System.Windows.Forms.SystemInformation.MonitorCount;
            var size = System.Windows.Forms.SystemInformation.PrimaryMonitorSize;
            var area = System.Windows.Forms.SystemInformation.WorkingArea;

            Debugger.Break();
        }

        private static void OpenGLInfoTest_Click(object sender, RoutedEventArgs e) {
            // GL.GetString reads from the OpenGL context that is current on the calling thread, so
            // these strings are only meaningful while such a context is current.
            var extensions = OpenTK.Graphics.OpenGL.GL.GetString(OpenTK.Graphics.OpenGL.StringName.Extensions);
            var renderer = OpenTK.Graphics.OpenGL.GL.GetString(OpenTK.Graphics.OpenGL.StringName.Renderer);
            var glslVersions = OpenTK.Graphics.OpenGL.GL.GetString(OpenTK.Graphics.OpenGL.StringName.ShadingLanguageVersion);
            var vendor = OpenTK.Graphics.OpenGL.GL.GetString(OpenTK.Graphics.OpenGL.StringName.Vendor);
            var glVersion = OpenTK.Graphics.OpenGL.GL.GetString(OpenTK.Graphics.OpenGL.StringName.Version);

            List<OpenTK.DisplayDevice> devices = new List<OpenTK.DisplayDevice>();
            // Probes the five indices DisplayIndex.First through First + 4. GetDisplay can return
            // null for an index with no display, and those are skipped, so count ends between 0
            // and 5.
            for (int i = 0; i < 5; i++) {
                var device = OpenTK.DisplayDevice.GetDisplay(OpenTK.DisplayIndex.First + i);
                if (device != null) {
                    devices.Add(device);
                }
            }

            var count = devices.Count;
            // FirstOrDefault gives null when no probed device reports IsPrimary.
            var primaryDevice = devices.Where(d => d.IsPrimary).FirstOrDefault();

            Debugger.Break();
        }

        /// <summary>
        /// Appends eight top-level groups to menuItem, from System through Parallelism, each filled
        /// with test items whose Click runs one handler. Every call creates new items, so calling
        /// it twice on the same parent duplicates every group.
        /// </summary>
        public static void CreateSubmenus(MenuItem menuItem) {
            // subMenu and subMenuItem are reused throughout. Each reassignment creates a fresh
            // MenuItem after the previous one has already been added to its parent, so the earlier
            // item stays in the tree.
            MenuItem subMenu;
            
            subMenu = new MenuItem();
            subMenu.Header = "System";
            menuItem.Items.Add(subMenu);
            MenuItem subMenuItem;

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Video Controllers";
            subMenuItem.Click += VideoControllersTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Monitors";
            subMenuItem.Click += DesktopMonitorsTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "OpenGL Info";
            subMenuItem.Click += OpenGLInfoTest_Click;
            subMenu.Items.Add(subMenuItem);


            subMenu = new MenuItem();
            subMenu.Header = "GmCurves";
            menuItem.Items.Add(subMenu);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "GmLineCurves";
            subMenuItem.Click += GmLineCurvesTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "GmCircleCurves";
            subMenuItem.Click += GmCircleCurvesTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "GmEllipseCurves";
            subMenuItem.Click += GmEllipseCurvesTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenu = new MenuItem();
            subMenu.Header = "GmSolids";
            menuItem.Items.Add(subMenu);

            // GmSolids has an extra level: its twelve faceted Brep cases hang from this
            // intermediate item, not directly from subMenu.
            var faceteBrepSolidMenu = new MenuItem();
            faceteBrepSolidMenu.Header = "GmFacetedBrepSolids";
            subMenu.Items.Add(faceteBrepSolidMenu);
            subMenuItem = new MenuItem();
            subMenuItem.Header = "Slabs 1";
            subMenuItem.Click += GmFacetedBrepSolidSlabs1Test_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Slabs 2";
            subMenuItem.Click += GmFacetedBrepSolidSlabs2Test_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Rhomboid 1";
            subMenuItem.Click += GmFacetedBrepSolidRhomboid1Test_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Rhomboid 2";
            subMenuItem.Click += GmFacetedBrepSolidRhomboid2Test_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Iron";
            subMenuItem.Click += GmFacetedBrepSolidIronTest_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "L-Solid";
            subMenuItem.Click += GmFacetedBrepSolidLSolidTest_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Pyramid";
            subMenuItem.Click += GmFacetedBrepSolidPyramidTest_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Tetrahedron";
            subMenuItem.Click += GmFacetedBrepSolidTetrahedronTest_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Prism 3";
            subMenuItem.Click += GmFacetedBrepSolidPrism3Test_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "PrismDart";
            subMenuItem.Click += GmFacetedBrepSolidPrismDartTest_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Eberly";
            subMenuItem.Click += GmFacetedBrepSolidEberlyTest_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Solid 1";
            subMenuItem.Click += GmFacetedBrepSolidSolid1Test_Click;
            faceteBrepSolidMenu.Items.Add(subMenuItem);


            subMenu = new MenuItem();
            subMenu.Header = "Element types";
            menuItem.Items.Add(subMenu);

            // Element types splits into two nested menus: two interface cases here and three
            // spring cases below.
            var interfaceTypesMenu = new MenuItem();
            interfaceTypesMenu.Header = "Interface types";
            subMenu.Items.Add(interfaceTypesMenu);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Interface2DType";
            subMenuItem.Click += Interface2dTypeTest_Click;
            interfaceTypesMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Interface3DType";
            subMenuItem.Click += Interface3dTypeTest_Click;
            interfaceTypesMenu.Items.Add(subMenuItem);

            var springTypesMenu = new MenuItem();
            springTypesMenu.Header = "Spring types";
            subMenu.Items.Add(springTypesMenu);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "SpringPointType";
            subMenuItem.Click += SpringPointTypeTest_Click;
            springTypesMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "SpringCurveType";
            subMenuItem.Click += SpringCurveTypeTest_Click;
            springTypesMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "SpringSurfaceType";
            subMenuItem.Click += SpringSurfaceTypeTest_Click;
            springTypesMenu.Items.Add(subMenuItem);

            subMenu = new MenuItem();
            subMenu.Header = "Beams and shells";
            menuItem.Items.Add(subMenu);

            // Beams and shells is flat again, with four items added directly to subMenu.
            subMenuItem = new MenuItem();
            subMenuItem.Header = "Beams 1D";
            subMenuItem.Click += Beams1dTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Shells 2D";
            subMenuItem.Click += Shells2dTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Beams 3D";
            subMenuItem.Click += Beams3dTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Shells 3D";
            subMenuItem.Click += Shells2dTest_Click;
            subMenu.Items.Add(subMenuItem);


            subMenu = new MenuItem();
            subMenu.Header = "Projects";
            menuItem.Items.Add(subMenu);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "digiCon 1";
            subMenuItem.Click += DigiCon1Test_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "digiCon 2";
            subMenuItem.Click += DigiCon2Test_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "digiCon 3";
            subMenuItem.Click += DigiCon3Test_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "digiCon 4";
            subMenuItem.Click += DigiCon4Test_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "CeSTaR 1";
            subMenuItem.Click += Cestar1Test_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "GeoTech";
            subMenuItem.Click += GeoTechTest_Click;
            subMenu.Items.Add(subMenuItem);


            subMenu = new MenuItem();
            subMenu.Header = "Surface Analyzer";
            menuItem.Items.Add(subMenu);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Polygonal Surfaces";
            subMenuItem.Click += GmSurfaceAnalyzerPolygonalTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Ruled Surfaces";
            // This is the item that runs GmSurfaceAnalyzerRuledTest_Click, defined at the top of
            // this file.
            subMenuItem.Click += GmSurfaceAnalyzerRuledTest_Click;
            subMenu.Items.Add(subMenuItem);



            subMenu = new MenuItem();
            subMenu.Header = "Parallelism";
            menuItem.Items.Add(subMenu);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Parallel base test";
            subMenuItem.Click += ParallelBaseTest_Click;
            subMenu.Items.Add(subMenuItem);

            subMenuItem = new MenuItem();
            subMenuItem.Header = "Approximate curve test";
            subMenuItem.Click += ApproximateCurveTest_Click;
            subMenu.Items.Add(subMenuItem);

        }

        /// <summary>
        /// Builds one slab over the footprint of the two-slab test (x 1..2, y 0..1.5, z 0..0.015).
        /// </summary>
        private static void GmFacetedBrepSolidSlabs1Test_Click(object sender, RoutedEventArgs e) {
            // The base rectangle is 1 by 1.5 and the height is 0.015, so createPrismTest builds 8
            // points, 12 curves, 6 surfaces and one solid.
            createPrismTest(new[] { new CALMENO.GeometryLibrary.CcPoint3d(1, 0, 0), new CALMENO.GeometryLibrary.CcPoint3d(2, 0, 0),
                new CALMENO.GeometryLibrary.CcPoint3d(2, 1.5, 0), new CALMENO.GeometryLibrary.CcPoint3d(1, 1.5, 0) }, 0.015);
        }

        /// <summary>
        /// Builds an L-shaped solid: an L of legs 2 and width 1 in the XY plane, 1 high.
        /// </summary>
        private static void GmFacetedBrepSolidLSolidTest_Click(object sender, RoutedEventArgs e) {
            // Six base points give n = 6: 12 points, 18 curves, 8 surfaces (bottom, top and six
            // sides) and one solid.
            createPrismTest(new[] { new CALMENO.GeometryLibrary.CcPoint3d(0, 0, 0), new CALMENO.GeometryLibrary.CcPoint3d(2, 0, 0),
                new CALMENO.GeometryLibrary.CcPoint3d(2, 1, 0), new CALMENO.GeometryLibrary.CcPoint3d(1, 1, 0),
                new CALMENO.GeometryLibrary.CcPoint3d(1, 2, 0), new CALMENO.GeometryLibrary.CcPoint3d(0, 2, 0) }, 1.0);
        }

        /// <summary>
        /// Clears the model and builds a faceted solid from a base polygon lifted by height along Z:
        /// bottom and top faces plus one side face per base edge, each edge shared by two faces.
        /// </summary>
        private static void createPrismTest(CALMENO.GeometryLibrary.CcPoint3d[] basePoints, double height) {
            DataCenter dataCenter = DataCenter.Instance;
            dataCenter.Clear();
            // n counts both the base points and the side faces. The % n below wraps the last edge
            // to the first point: with n = 4, edge 3 joins point 3 back to point 0.
            int n = basePoints.Length;
            var bottom = basePoints.Select(p => new GmPoint(p)).ToList();
            // top[i] is bottom[i] moved by height along Z only, so equal indices pair each bottom
            // point with the point above it. With height 0.015, base point (2, 1.5, 0) gets top
            // point (2, 1.5, 0.015).
            var top = basePoints.Select(p => new GmPoint(new CALMENO.GeometryLibrary.CcPoint3d(p.X, p.Y, p.Z + height))).ToList();
            // Points are stored before the curves that use them, curves before surfaces, and
            // surfaces before the solid.
            foreach (var point in bottom.Concat(top)) dataCenter.GmPoints.Add(point);
            // bottomEdges[i] and topEdges[i] run from point i to point (i + 1) % n, and
            // verticalEdges[i] rises from bottom[i] to top[i].
            var bottomEdges = Enumerable.Range(0, n).Select(i => new GmLineCurve(bottom[i], bottom[(i + 1) % n])).ToList();
            var topEdges = Enumerable.Range(0, n).Select(i => new GmLineCurve(top[i], top[(i + 1) % n])).ToList();
            var verticalEdges = Enumerable.Range(0, n).Select(i => new GmLineCurve(bottom[i], top[i])).ToList();
            foreach (var curve in bottomEdges.Concat(topEdges).Concat(verticalEdges)) dataCenter.GmCurves.Add(curve);
            // In surfaces, index 0 is the bottom face, index 1 the top face, and side face i is at
            // index i + 2.
            var surfaces = new List<GmSurface> { GmSurface.Create(bottomEdges), GmSurface.Create(topEdges) };
            // Side face i goes round bottom[i], bottom[i+1], top[i+1], top[i]. For n = 4 and i = 3
            // it uses bottomEdges[3], verticalEdges[0], topEdges[3] and verticalEdges[3]. The
            // edges are listed in walk order, but topEdges[i] and verticalEdges[i] keep the
            // direction they were created with, which runs opposite to that walk.
            surfaces.AddRange(Enumerable.Range(0, n).Select(i => GmSurface.Create(new List<GmLineCurve> { bottomEdges[i], verticalEdges[(i + 1) % n], topEdges[i], verticalEdges[i] })));
            foreach (var surface in surfaces) dataCenter.GmSurfaces.Add(surface);
            // The solid receives the same surface instances that were just added to the store, not
            // new copies.
            dataCenter.GmSolids.Add(GmSolid.Create(surfaces));
            // This runs once, after every point, curve, surface and the solid are in the store.
            DataCenter.Instance.UpdateAllLinkIds();
            ViewFitAllCommand.Instance.Execute(false);
        }
    }
}
