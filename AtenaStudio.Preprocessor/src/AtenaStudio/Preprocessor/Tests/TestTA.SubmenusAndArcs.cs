/*
 * Builds test geometry and the test menu for the preprocessor. Each hole handler resets the
 * project, runs a geometry script through ScriptExecuteCommand and reads the resulting curves and
 * base surface from DataCenter by key. It then builds a hole surface from two boundary curves,
 * cuts it into the base surface and fits the view. CreateSubmenus assembles the menu tree in a
 * fixed order and wires the click handlers. The arc builders add circular arc curves straight to
 * DataCenter.GmCurves, passing existing vertices into new curves so that the arcs meet and form
 * connected loops.
 */
namespace AtenaStudio.Preprocessor.Tests
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Media3D;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor.Data.Storage;
    using CALMENO.GeometryLibrary;

    public static partial class TestTA
    {
        /// <summary>
        /// 在Ruled曲面开孔
        /// </summary>
        public static void HoleInRuledSurface_Click(object sender, RoutedEventArgs e)
        {
            // Start from a new project, because the lookups below use fixed keys 5, 6 and 1 and
            // assume the model holds only what this script creates.
            initClear();
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [0.5, -1.5, 0], interiorPoint = [0.9, -1, 0], endPoint = [0.5, 0.2, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 1");
            // The rotated copy of arc 1 is what the next line refers to as curve 2, so the copy
            // count of 1 and the non-revolve mode feed the ruled surface.
            sb.AppendLine("rotate(center = [0.5, 0, -1.3], startPoint = [2.4, 0, 0.1], endPoint = [-0.2, 0, -2.4], copies = 1, collapse = \"True\", revolve = \"False\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [1])");
            // The surface ruled between arc 1 and its rotated copy is the base surface that is
            // read back below as GmSurfaces[1].
            sb.AppendLine("ruledSurface(curve1 = 1, curve2 = 2) # id = 1");

            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [0.75, -0.5, -1.5], interiorPoint = [0.75, -0.3, -1.2], endPoint = [0.75, -0.8, -1.2], createCircle = \"False\", createCircularSurface = \"False\") # id = 5");
            // The endpoints are point numbers, not coordinates, so this line reuses points already
            // created by the script rather than making new ones.
            sb.AppendLine("line(startPoint = 5, endPoint = 6) # id = 6");
            // The whole script runs as one batch; every statement must succeed or the keyed
            // lookups below fail.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());

            List<CcSimpleCurve> curves = new List<CcSimpleCurve>();
            // The `as` cast yields null when the curve is not a GmSimpleCurve, and reading
            // CcSimpleCurve then throws a NullReferenceException.
            curves.Add((DataCenter.Instance.GmCurves[5] as GmSimpleCurve).CcSimpleCurve);
            curves.Add((DataCenter.Instance.GmCurves[6] as GmSimpleCurve).CcSimpleCurve);
            GmSurface surface = DataCenter.Instance.GmSurfaces[1];
            List<CcSurface> holeSurfaces = new List<CcSurface>();
            // One surface is spanned by the two boundary curves; it is the only entry in the list
            // of holes passed to Hole.
            CcSurface holesurface = CcSurfaceCreator.Create(curves);
            holeSurfaces.Add(holesurface);
            bool computeCutTrimSurface = true;
            CcTrimSurface cutTrimSurface;
            Dictionary<CcSurface, CcHoleSurface> HoleSurfaceDic;


            // Cuts the hole into the base surface and remeshes at every level; the cut trim
            // surface and the hole map it returns are not used afterwards.
            surface.Hole(holeSurfaces, computeCutTrimSurface, CcSurfaceMeshLevel.All, out cutTrimSurface, out HoleSurfaceDic);

            ViewFitAllCommand.Instance.Execute(null);
        }



        /// <summary>
        /// 在Revolved曲面开孔
        /// </summary>
        public static void HoleInRevolvedSurface_Click(object sender, RoutedEventArgs e)
        {
            initClear();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [1.5, -0.5, 0], interiorPoint = [1.2, -1.3, 0], endPoint = [0.3, -1.4, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 1");
            // Unlike the ruled case, revolve is True here, so the base surface read back as
            // GmSurfaces[1] is a surface of revolution.
            sb.AppendLine("rotate(center = [0, -1.8, 0.1], startPoint = [0, -1.7, 0.3], endPoint = [0, -0.1, 0.5], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [1])");

            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [1.5, -1.1, -0.6], interiorPoint = [1.5, -1.3, -0.4], endPoint = [1.5, -0.9, -0.4], createCircle = \"False\", createCircularSurface = \"False\") # id = 5");
            // Start and end are the point numbers 6 and 5, in reverse order, so this second arc
            // runs back to the start of arc 5 and the two arcs close a loop in the plane x = 1.5.
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 6, interiorPoint = [1.5, -0.9, -0.7], endPoint = 5, createCircle = \"False\", createCircularSurface = \"False\") # id = 6");
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
            // From here on the steps match the ruled-surface handler: fetch curves 5 and 6, build
            // the hole surface, cut it into surface 1 and fit the view.
            List<CcSimpleCurve> curves = new List<CcSimpleCurve>();
            curves.Add((DataCenter.Instance.GmCurves[5] as GmSimpleCurve).CcSimpleCurve);
            curves.Add((DataCenter.Instance.GmCurves[6] as GmSimpleCurve).CcSimpleCurve);
            GmSurface surface = DataCenter.Instance.GmSurfaces[1];
            List<CcSurface> holeSurfaces = new List<CcSurface>();
            CcSurface holesurface = CcSurfaceCreator.Create(curves);
            holeSurfaces.Add(holesurface);
            bool computeCutTrimSurface = true;
            CcTrimSurface cutTrimSurface;
            Dictionary<CcSurface, CcHoleSurface> HoleSurfaceDic;


            surface.Hole(holeSurfaces, computeCutTrimSurface, CcSurfaceMeshLevel.All, out cutTrimSurface, out HoleSurfaceDic);

            ViewFitAllCommand.Instance.Execute(null);
        }

        private static void initClear()
        {
            ProjectNewCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Items appear in the order they are added, so the order of these calls sets the menu
        /// layout, including where the separators fall.
        /// </summary>
        public static void CreateSubmenus(MenuItem menuItem)
        {
            createSubmenusToTemperatureGeolocator(menuItem);

            // The three project builders attach their items under this "Projects" entry, not
            // directly under the root menu item.
            MenuItem menuOfProject = new MenuItem();
            menuOfProject.Header = "Projects";
            menuItem.Items.Add(menuOfProject);
            createSubmenusToShearbeam(menuOfProject);
            createSubmenusToCurvedShearbeam(menuOfProject);
            createSubmenusToIndustrialFloor(menuOfProject);

            // IGES
            createSubMenusToIGES(menuItem);

            // 几何体
            createSubmenusToGeometry(menuItem);

            Separator separator = new Separator();
            menuItem.Items.Add(separator);

            // 关系
            createSubmenusToRelations(menuItem);

            // 交点
            createSubmenusToIntersections(menuItem);

            // 裁剪开孔
            createSubmenusToTrimsHoles(menuItem);

            createSubmenusToT3D(menuItem);

            // 从Sweep生成的NURBS面
            MenuItem sweepItem = new MenuItem();
            // The sweep and cube entries are leaf items that are wired directly to handlers; the
            // other groups are filled in by their builder methods.
            sweepItem.Header = "NURBS surface from sweep";
            menuItem.Items.Add(sweepItem);
            sweepItem.Click += SweepItem_Click;

            Separator separator1 = new Separator();
            menuItem.Items.Add(separator1);


            // 一个完整的立方体
            MenuItem oneCubeItem = new MenuItem();
            oneCubeItem.Header = "One complete cube";
            menuItem.Items.Add(oneCubeItem);
            oneCubeItem.Click += OneCubeItem_Click;
        }

        /// <summary>
        /// Adds four arcs: two matching semicircles at z = 0 and z = 1, and two arcs in the planes
        /// x = 0 and x = 1 that join their ends. Because the joining arcs reuse the semicircles'
        /// vertices, the four curves share corners and form a closed four-sided loop.
        /// </summary>
        private static void CreateSameArcs()
        {
            CcCircularArc circularArc1 = new CcCircularArc(CcPoint3d.Zero, new CcPoint3d(0.5, 0.5, 0), new CcPoint3d(1, 0, 0));
            // 建立CcCircularArcCurve
            CcCircularArcCurve curve1 = new CcCircularArcCurve(circularArc1, new CcPoint(circularArc1.StartPoint), new CcPoint(circularArc1.EndPoint), -1);
            GmCircularArcCurve gmCurve1 = new GmCircularArcCurve(curve1);
            // 在DataCenter中添加
            DataCenter.Instance.GmCurves.Add(gmCurve1);
            #region
            CcCircularArc circularArc2 = new CcCircularArc(new CcPoint3d(0, 0, 1), new CcPoint3d(0.5, 0.5, 1), new CcPoint3d(1, 0, 1));
            // 建立CcCircularArcCurve
            CcCircularArcCurve curve2 = new CcCircularArcCurve(circularArc2, new CcPoint(circularArc2.StartPoint), new CcPoint(circularArc2.EndPoint), -1);
            GmCircularArcCurve gmCurve2 = new GmCircularArcCurve(curve2);
            // 在DataCenter中添加
            DataCenter.Instance.GmCurves.Add(gmCurve2);

            // Passing curve1.VertexAtStart and curve2.VertexAtStart, rather than new CcPoint
            // objects, makes this arc share its corner vertices at (0,0,0) and (0,0,1).
            GmCircularArcCurve gmCurve3 = new GmCircularArcCurve(new CcCircularArcCurve(
                new CcCircularArc(CcPoint3d.Zero, new CcPoint3d(0, 0.5, 0.5), new CcPoint3d(0, 0, 1)),
                curve1.VertexAtStart,
                curve2.VertexAtStart, -1));
            DataCenter.Instance.GmCurves.Add(gmCurve3);

            GmCircularArcCurve gmCurve4 = new GmCircularArcCurve(new CcCircularArcCurve(
                new CcCircularArc(new CcPoint3d(1, 0, 0), new CcPoint3d(1, 0.5, 0.5), new CcPoint3d(1, 0, 1)),
                curve1.VertexAtEnd,
                curve2.VertexAtEnd, -1));
            DataCenter.Instance.GmCurves.Add(gmCurve4);
            #endregion
        }

        /// <summary>
        /// Follows the same four-arc loop pattern, shifted to x from 2 to 3. The bottom and top
        /// arcs bulge towards -y through the interior point y = -1.5, and the joining arcs bulge
        /// towards +y.
        /// </summary>
        private static void CreateDifferentArcs1()
        {
            CcCircularArc circularArc1 = new CcCircularArc(new CcPoint3d(2, 0, 0), new CcPoint3d(2.5, -1.5, 0), new CcPoint3d(3, 0, 0));
            // 建立CcCircularArcCurve
            CcCircularArcCurve curve1 = new CcCircularArcCurve(circularArc1, new CcPoint(circularArc1.StartPoint), new CcPoint(circularArc1.EndPoint), -1);
            GmCircularArcCurve gmCurve1 = new GmCircularArcCurve(curve1);
            // 在DataCenter中添加
            DataCenter.Instance.GmCurves.Add(gmCurve1);
            #region
            CcCircularArc circularArc2 = new CcCircularArc(new CcPoint3d(2, 0, 1), new CcPoint3d(2.5, -1.5, 1), new CcPoint3d(3, 0, 1));
            // 建立CcCircularArcCurve
            CcCircularArcCurve curve2 = new CcCircularArcCurve(circularArc2, new CcPoint(circularArc2.StartPoint), new CcPoint(circularArc2.EndPoint), -1);
            GmCircularArcCurve gmCurve2 = new GmCircularArcCurve(curve2);
            // 在DataCenter中添加
            DataCenter.Instance.GmCurves.Add(gmCurve2);

            GmCircularArcCurve gmCurve3 = new GmCircularArcCurve(new CcCircularArcCurve(
                new CcCircularArc(new CcPoint3d(2, 0, 0), new CcPoint3d(2, 0.5, 0.5), new CcPoint3d(2, 0, 1)),
                curve1.VertexAtStart,
                curve2.VertexAtStart, -1));
            DataCenter.Instance.GmCurves.Add(gmCurve3);

            GmCircularArcCurve gmCurve4 = new GmCircularArcCurve(new CcCircularArcCurve(
                new CcCircularArc(new CcPoint3d(3, 0, 0), new CcPoint3d(3, 0.5, 0.5), new CcPoint3d(3, 0, 1)),
                curve1.VertexAtEnd,
                curve2.VertexAtEnd, -1));
            DataCenter.Instance.GmCurves.Add(gmCurve4);
            #endregion
        }
        /// <summary>
        /// In this four-arc loop the opposite edges differ: the bottom arc spans x from -2.5 to
        /// -0.5 and bulges to -y, while the top arc spans only -2 to -1 and bulges to +y.
        /// </summary>
        private static void CreateDifferentArcs2()
        {
            CcCircularArc circularArc1 = new CcCircularArc(new CcPoint3d(-2.5, 0, 0), new CcPoint3d(-1.5, -1.5, 0), new CcPoint3d(-0.5, 0, 0));
            // 建立CcCircularArcCurve
            CcCircularArcCurve curve1 = new CcCircularArcCurve(circularArc1, new CcPoint(circularArc1.StartPoint), new CcPoint(circularArc1.EndPoint), -1);
            GmCircularArcCurve gmCurve1 = new GmCircularArcCurve(curve1);
            // 在DataCenter中添加
            DataCenter.Instance.GmCurves.Add(gmCurve1);
            #region
            CcCircularArc circularArc2 = new CcCircularArc(new CcPoint3d(-2.0, 0, 1), new CcPoint3d(-1.5, 0.5, 1), new CcPoint3d(-1.0, 0, 1));
            // 建立CcCircularArcCurve
            CcCircularArcCurve curve2 = new CcCircularArcCurve(circularArc2, new CcPoint(circularArc2.StartPoint), new CcPoint(circularArc2.EndPoint), -1);
            GmCircularArcCurve gmCurve2 = new GmCircularArcCurve(curve2);
            // 在DataCenter中添加
            DataCenter.Instance.GmCurves.Add(gmCurve2);

            // The joining arcs take their ends from PointAtStart and PointAtEnd of the two edge
            // arcs, so their geometry meets the shared vertices exactly, even though the edge arcs
            // have different widths.
            GmCircularArcCurve gmCurve3 = new GmCircularArcCurve(new CcCircularArcCurve(
                new CcCircularArc(circularArc1.PointAtStart, new CcPoint3d(-2, 0.5, 0.5), circularArc2.PointAtStart),
                curve1.VertexAtStart,
                curve2.VertexAtStart, -1));
            DataCenter.Instance.GmCurves.Add(gmCurve3);

            GmCircularArcCurve gmCurve4 = new GmCircularArcCurve(new CcCircularArcCurve(
                new CcCircularArc(circularArc1.PointAtEnd, new CcPoint3d(-1, 0.5, 0.5), circularArc2.PointAtEnd),
                curve1.VertexAtEnd,
                curve2.VertexAtEnd, -1));
            DataCenter.Instance.GmCurves.Add(gmCurve4);
            #endregion
        }

        /// <summary>
        /// Adds three arcs that close a triangular loop through the origin, (0,0,1) and (1,0,0).
        /// Each arc shares a vertex with the next: the first two meet at the origin, and the third
        /// runs from the end of the second back to the end of the first.
        /// </summary>
        private static void Create3Arcs()
        {
            // 建立一个半圆
            CcCircularArc circularArc1 = new CcCircularArc(CcPoint3d.Zero, new CcPoint3d(0.5, 0.5, 0), new CcPoint3d(1, 0, 0));
            // 建立CcCircularArcCurve
            CcCircularArcCurve curve1 = new CcCircularArcCurve(circularArc1, new CcPoint(circularArc1.StartPoint), new CcPoint(circularArc1.EndPoint), -1);
            GmCircularArcCurve gmCurve1 = new GmCircularArcCurve(curve1);
            // 在DataCenter中添加
            DataCenter.Instance.GmCurves.Add(gmCurve1);

            // 建立另外一个半圆
            CcCircularArc circularArc2 = new CcCircularArc(circularArc1.StartPoint, new CcPoint3d(0, 0.5, 0.5), new CcPoint3d(0, 0, 1));
            // 建立CcCircularArcCurve
            CcCircularArcCurve curve2 = new CcCircularArcCurve(circularArc2, curve1.VertexAtStart, new CcPoint(circularArc2.EndPoint), -1);
            GmCircularArcCurve gmCurve2 = new GmCircularArcCurve(curve2);
            // 在DataCenter中添加
            DataCenter.Instance.GmCurves.Add(gmCurve2);

            // 建立一条圆弧curve
            GmCircularArcCurve gmCurve3 = new GmCircularArcCurve(new CcCircularArcCurve(
                new CcCircularArc(circularArc2.EndPoint, new CcPoint3d(0.5, 0.5, 0.5), circularArc1.EndPoint),
                curve2.VertexAtEnd,
                curve1.VertexAtEnd, -1));
            DataCenter.Instance.GmCurves.Add(gmCurve3);
        }
    }

}
