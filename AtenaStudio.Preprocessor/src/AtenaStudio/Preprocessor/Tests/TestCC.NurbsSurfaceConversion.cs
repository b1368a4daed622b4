/*
 * These click handlers each build a small geometry scene in the shared DataCenter.Instance store
 * and then call ViewFitAllCommand so the view frames the result. Each starts from an empty store:
 * it either calls Clear or starts a new project. It then creates geometry, either directly through
 * the Cc geometry types or by running a text script through ScriptExecuteCommand. The
 * ruled-surface tests draw an original surface next to a translated copy and a rotated copy. The
 * conversion tests look up script-created surfaces in GmSurfaces by id and add their
 * ToNurbsSurface(true) results, so the script must run before any lookup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestCC
    {

        /// <summary>
        /// Builds a ruled surface from four straight edges and draws it with a translated and a
        /// rotated duplicate. The corner z values alternate between 0.75 and 0, so the four corners
        /// do not lie in one plane and the surface is twisted.
        /// </summary>
        private static void RuledSurface4EdgesManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first keeps surfaces from earlier tests out of the store, so the final
            // fit-all frames only these three.
            DataCenter.Instance.Clear();

            // Create Ruled Surface
            var points = new CcPoint[]
            {
                CcPoint.Create(-1, -1, 0.75),
                CcPoint.Create(1, -1, 0),
                CcPoint.Create(1, 1, 0.75),
                CcPoint.Create(-1, 1, 0),
            };
            // Each line starts where the previous one ends, and the last returns to points[0],
            // giving a closed four-edge loop.
            var lines = new CcLineCurve[]
            {
                CcLineCurve.Create(points[0], points[1]),
                CcLineCurve.Create(points[1], points[2]),
                CcLineCurve.Create(points[2], points[3]),
                CcLineCurve.Create(points[3], points[0]),
            };
            // The creator takes the edge loop and returns a general CcSurface, which is cast to
            // CcRuledSurface before drawing.
            CcSurface surface = CcSurfaceCreator.Create(new CcSimpleCurve[]
                {
                    lines[0],
                    lines[1],
                    lines[2],
                    lines[3],
                });

            // Draw the created Ruled Surface
            var gmSurface1 = new GmRuledSurface(surface as CcRuledSurface, "Original");
            DataCenter.Instance.GmSurfaces.Add(gmSurface1, false);

            // Duplicate, translate and draw the Ruled Surface
            CcSurface surface2 = surface.DuplicateSurface(false);
            // The move is applied to the duplicate returned by DuplicateSurface, not to surface.
            // The vector (0, 1.5, 1.5) shifts it 1.5 along y and 1.5 along z.
            surface2.Translate(new CcVector3d(0, 1.5, 1.5));
            var gmSurface2 = new GmRuledSurface(surface2 as CcRuledSurface, "Translated");
            DataCenter.Instance.GmSurfaces.Add(gmSurface2, false);

            // Duplicate, rotate and draw the Ruled Surface
            CcSurface surface3 = surface.DuplicateSurface(false);
            // Rotates by π/2 (90°) about an axis parallel to Y through (1.5, 0, 0). Points with x
            // = 1.5 and z = 0 lie on that axis and stay fixed.
            surface3.Rotate(Math.PI / 2, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            var gmSurface3 = new GmRuledSurface(surface3 as CcRuledSurface, "Rotated");
            DataCenter.Instance.GmSurfaces.Add(gmSurface3, false);

            // Execute receives null as its parameter; the view is fitted after all three surfaces
            // are added.
            ViewFitAllCommand.Instance.Execute(null);
        }
        /// <summary>
        /// Same three-surface comparison, but the ruled surface spans two different curves instead
        /// of four edges. The curves are a circular arc in the plane y = -1 and a degree-2 NURBS
        /// curve from five points in the plane y = 1.
        /// </summary>
        private static void RuledSurface2CurvesManipulationTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            // Create Ruled Surface
            var curve1 = CcCircularArcCurve.Create(new CcPoint3d(-1, -1, 0), new CcPoint3d(0, -1, 0.5), new CcPoint3d(1, -1, 0));
            var points2 = new CcPoint3d[]
            {
                new CcPoint3d(-1, 1, 0),
                new CcPoint3d(-0.5, 1, 0.5),
                new CcPoint3d(0, 1, -0.5),
                new CcPoint3d(0.5, 1, 0.5),
                new CcPoint3d(1, 1, 0),
            };
            var curve2 = CcNurbsCurve.Create(2, points2);
            // Both curves run from x = -1 to x = 1, so the ruling lines join the y = -1 side to
            // the y = 1 side.
            var surface = CcRuledSurface.Create(curve1, curve2);

            // Draw the created Ruled Surface
            var gmSurface1 = new GmRuledSurface(surface, "Original");
            DataCenter.Instance.GmSurfaces.Add(gmSurface1, false);

            // Duplicate, translate and draw the Ruled Surface
            var surface2 = surface.DuplicateSurface(false);
            // Uses the same translation vector and rotation axis as the four-edge test, so the two
            // tests give directly comparable layouts.
            surface2.Translate(new CcVector3d(0, 1.5, 1.5));
            var gmSurface2 = new GmRuledSurface(surface2 as CcRuledSurface, "Translated");
            DataCenter.Instance.GmSurfaces.Add(gmSurface2, false);

            // Duplicate, rotate and draw the Ruled Surface
            var surface3 = surface.DuplicateSurface(false);
            surface3.Rotate(Math.PI / 2, CcVector3d.YAxis, new CcPoint3d(1.5, 0, 0));
            var gmSurface3 = new GmRuledSurface(surface3 as CcRuledSurface, "Rotated");
            DataCenter.Instance.GmSurfaces.Add(gmSurface3, false);

            ViewFitAllCommand.Instance.Execute(null);
        }
        /// <summary>
        /// Creates a revolved surface by script, then adds its NURBS conversion to the store next
        /// to the revolved original.
        /// </summary>
        public static void NurbsSurfaceFromRevolvedSurfaceTest1_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            StringBuilder sb = new StringBuilder();
            // Arc id 1 lies in the z = 0 plane; the trailing "# id = 1" marks the id the rotate
            // line refers to.
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [1.9, -0.3, 0], interiorPoint = [1.7, -1.3, 0], endPoint = [0.6, -1.9, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 1");
            // revolve = "True" sweeps curve 1 around the axis given by startPoint and endPoint,
            // with angleRange Between180And360Deg. createSurfaces asks the command to produce the
            // surface that is fetched next.
            sb.AppendLine("rotate(center = [0, -3.7, -0.2], startPoint = [0, -2.6, 0.4], endPoint = [0, -5.3, 1], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [1])");
            // AppendLine ends each command with a newline, so the whole script runs in one Execute
            // call.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());

            // GmSurfaces is indexed by id 1, the id of the surface the revolve produced. That
            // surface is cast to CcRevolvedSurface so ToNurbsSurface(true) can be called.
            var nurbsSurface = new GmNurbsSurface((DataCenter.Instance.GmSurfaces[1].CcSurface as CcRevolvedSurface).ToNurbsSurface(true), null);

            // The converted surface is added next to the revolved original, so both are drawn on
            // top of each other.
            DataCenter.Instance.GmSurfaces.Add(nurbsSurface, false);

            ViewFitAllCommand.Instance.Execute(null);
        }
        /// <summary>
        /// Same conversion check, now revolving a degree-3 NURBS curve through five points in the x
        /// = 0 plane with angleRange LessThan180Deg.
        /// </summary>
        public static void NurbsSurfaceFromRevolvedSurfaceTest2_Click(object sender, RoutedEventArgs e)
        {
            DataCenter.Instance.Clear();

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[0, -1.2, -5],[0, 0.9, -3],[0, -0.4, -1.4],[0, -0.1, 0.6],[0, 1.5, 1.9]])");
            // The axis points both have y = 0, and curve 1 is the NURBS curve created on the
            // previous line.
            sb.AppendLine("rotate(center = [-2.2, 0, -7.3], startPoint = [-3.3, 0, -7.8], endPoint = [-1, 0, -2.8], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [1])");
            ScriptExecuteCommand.Instance.Execute(sb.ToString());

            var nurbsSurface = new GmNurbsSurface((DataCenter.Instance.GmSurfaces[1].CcSurface as CcRevolvedSurface).ToNurbsSurface(true), null);

            DataCenter.Instance.GmSurfaces.Add(nurbsSurface, false);

            ViewFitAllCommand.Instance.Execute(null);
        }
        /// <summary>
        /// Starts with ProjectNewCommand rather than Clear, because the script also defines
        /// materials and element types besides geometry.
        /// </summary>
        public static void NurbsSurfaceFromManySurfacesTest_Click(object sender, RoutedEventArgs e)
        {
            ProjectNewCommand.Instance.Execute(null);

            StringBuilder sb = new StringBuilder();
            sb.AppendLine("line(startPoint = [9, -9.5, 0], endPoint = [9, -8, 0]) # id = 1");
            sb.AppendLine("line(startPoint = 2, endPoint = [7.5, -8, 1]) # id = 2");
            sb.AppendLine("line(startPoint = 3, endPoint = [7.5, -9.5, 0]) # id = 3");
            sb.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            sb.AppendLine("line(startPoint = [7, -9.5, 0], endPoint = [7, -8, 0]) # id = 5");
            sb.AppendLine("line(startPoint = [5.5, -9.5, 0], endPoint = 5) # id = 6");
            sb.AppendLine("line(startPoint = [5.5, -8, 1], endPoint = 7) # id = 7");
            sb.AppendLine("line(startPoint = 6, endPoint = 8) # id = 8");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [4.5, -9.5, 0], interiorPoint = [4.6, -8.6, 0], endPoint = [4.2, -8, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 9");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 10, interiorPoint = [3.4, -8, 0], endPoint = [2.9, -8.5, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 10");
            sb.AppendLine("line(startPoint = 11, endPoint = [3, -9.5, 1]) # id = 11");
            sb.AppendLine("line(startPoint = 12, endPoint = 9) # id = 12");
            sb.AppendLine("line(startPoint = [1.5, -9.5, 1], endPoint = [1.5, -8, 0]) # id = 13");
            sb.AppendLine("line(startPoint = [2.5, -9, 0], endPoint = 13) # id = 14");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 14, interiorPoint = [2, -7.7, 0], endPoint = [2.2, -8.3, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 15");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 16, interiorPoint = [2.1, -8.6, 0], endPoint = 15, createCircle = \"False\", createCircularSurface = \"False\") # id = 16");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [0.3, -9, 0], interiorPoint = [0, -8.8, 0], endPoint = [0, -8, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 17");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [-0.9, -7.8, 0], interiorPoint = [-0.6, -7.5, 0], endPoint = 18, createCircle = \"False\", createCircularSurface = \"False\") # id = 18");
            sb.AppendLine("line(startPoint = [-1, -9, 1], endPoint = 19) # id = 19");
            sb.AppendLine("line(startPoint = 17, endPoint = 20) # id = 20");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[-1.6, -8.9, 0],[-2, -8.4, 0],[-2.1, -7.6, 0],[-2.7, -7.9, 0]])");
            sb.AppendLine("line(startPoint = 22, endPoint = [-2.8, -8.6, 0]) # id = 22");
            sb.AppendLine("line(startPoint = [-2.3, -9.1, 0], endPoint = 23) # id = 23");
            sb.AppendLine("line(startPoint = 21, endPoint = 24) # id = 24");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[-3.7, -8.6, 0],[-4.2, -8, 0],[-4.2, -7.2, 0],[-5, -7.7, 0]])");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[-5.1, -9.4, 0],[-5.3, -8.9, 0],[-5.1, -8.3, 0],[26]])");
            sb.AppendLine("line(startPoint = [-3.7, -9.5, 1], endPoint = 27) # id = 27");
            sb.AppendLine("line(startPoint = 25, endPoint = 28) # id = 28");
            // Removes points and curves 9–28, leaving only the two line loops. The next commands
            // still number from 29, so the deleted ids are not reused in this script.
            sb.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"False\", points = [9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28], curves = [9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28])");
            // Builds three more closed loops from arcs, lines and NURBS curves. Each loop closes
            // through shared point ids, as the first loops did.
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [9, -3, 0], interiorPoint = [8.8, -3.5, 0], endPoint = [7.3, -3, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 29");
            sb.AppendLine("line(startPoint = 29, endPoint = [9, -5, 0]) # id = 30");
            sb.AppendLine("line(startPoint = 30, endPoint = [7.3, -5, 0]) # id = 31");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 32, interiorPoint = [8.3, -3, 1.5], endPoint = 31, createCircle = \"False\", createCircularSurface = \"False\") # id = 32");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[6, -2.6, 0],[5.6, -3.5, 0],[5.3, -2.7, 0],[4.1, -2.9, 0]])");
            sb.AppendLine("line(startPoint = 33, endPoint = [5.9, -4.4, 0]) # id = 34");
            sb.AppendLine("line(startPoint = 34, endPoint = [4.1, -4.4, 0]) # id = 35");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 36, interiorPoint = [5, 0, 1.8], endPoint = 35, createCircle = \"False\", createCircularSurface = \"False\") # id = 36");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[1.7, -2.7, 0],[1.4, -3, 0],[0.6, -2.1, 0],[-0.1, -3.6, 0]])");
            sb.AppendLine("line(startPoint = 37, endPoint = [1.7, -4.1, 0]) # id = 38");
            sb.AppendLine("line(startPoint = 38, endPoint = [0.3, -4.6, 1]) # id = 39");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[39],[1.7, -5.4, 0],[1.2, -4.8, 0],[40]])");
            // surfaceByEdges takes curve ids, and the listed order need not follow the loop. Here
            // 29, 30, 32, 31 is not the order the edges were created.
            sb.AppendLine("surfaceByEdges(edges = [29, 30, 32, 31]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [36, 35, 33, 34]) # id = 2");
            sb.AppendLine("surfaceByEdges(edges = [40, 38, 37, 39]) # id = 3");
            // Surfaces 4 and 5 come from the two line loops that the delete left in place.
            sb.AppendLine("surfaceByEdges(edges = [2, 1, 4, 3]) # id = 4");
            sb.AppendLine("surfaceByEdges(edges = [8, 5, 6, 7]) # id = 5");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [-3.1, -2.5, 0], interiorPoint = [-5, -0.7, 0], endPoint = [-5.9, -2.8, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 41");
            sb.AppendLine("line(startPoint = [-4.8, -4.4, 0], endPoint = 42) # id = 42");
            sb.AppendLine("line(startPoint = [-2.9, -4.2, 1], endPoint = 43) # id = 43");
            sb.AppendLine("line(startPoint = 44, endPoint = 41) # id = 44");
            sb.AppendLine("surfaceByEdges(edges = [44, 43, 42, 41]) # id = 6");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [8.6, 3, 0], interiorPoint = [7.8, 2.1, 0], endPoint = [6.3, 2.9, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 45");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[5.1, 3, 0],[4.7, 2.1, 0],[3.8, 3.2, 0],[3, 2.1, 0]])");
            sb.AppendLine("line(startPoint = [1.6, 2.4, 0], endPoint = [-0.8, 2.4, 0]) # id = 47");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [-1.7, 2.9, 0], interiorPoint = [-2.4, 2, 0], endPoint = [-4.1, 3, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 48");
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[-5.3, 2.9, 0],[-6.1, 2.1, 0],[-6.9, 2.7, 0],[-8, 1.7, 0]])");
            // Extrudes curve 45 along endPoint minus startPoint = (0, 0, 1.3). The next line
            // extrudes curve 46 along (0, 0, 1.5).
            sb.AppendLine("translate(startPoint = [0, 0.8, -0.9], endPoint = [0, 0.8, 0.4], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [45])");
            sb.AppendLine("translate(startPoint = [0, 0.5, -0.5], endPoint = [0, 0.5, 1], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [46])");
            // Revolves curves 47, 48 and 49, each around its own axis with angleRange
            // LessThan180Deg.
            sb.AppendLine("rotate(center = [0, 2.1, 0], startPoint = [0, 0.5, 0.1], endPoint = [0, 3.2, -2.4], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [47])");
            sb.AppendLine("rotate(center = [0, 0.9, -0.1], startPoint = [0, -3.2, -1], endPoint = [0, 0.4, -2.4], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [48])");
            sb.AppendLine("rotate(center = [0, 1.5, -0.4], startPoint = [0, -2.7, -1.6], endPoint = [0, 1.1, 1.6], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [49])");
            // Defines a concrete material, runs its generator, and creates an element type named
            // "Unspecified" that targets surfaces with 2D geometry.
            sb.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            sb.AppendLine("materialGeneratorRun(material = \"Concrete\")");
            sb.AppendLine("elementType(name = \"Unspecified\", type = \"ProxyType\", material = \"Concrete\")");
            sb.AppendLine("elementTypeEdit(name = \"Unspecified\", parameter = \"TargetGmType\", value = \"Surface\")");
            sb.AppendLine("elementGeometryChange(name = \"Unspecified\", geometryType = \"Geometry2D\")");
            // With copies = 0 and extrude = "False", surface 8 is moved by (1.1, 3.7, 0) rather
            // than copied or swept.
            sb.AppendLine("translate(startPoint = [4.9, 4.1, 0], endPoint = [6, 7.8, 0], copies = 0, collapse = \"True\", extrude = \"False\", surfaces = [8])");
            ScriptExecuteCommand.Instance.Execute(sb.ToString());

            // update the geometry to make nurbs surface
            foreach (var gmSurface in DataCenter.Instance.GmSurfaces.Values)
            {
                // Each surface is cast to IToCcNurbsSurface<CcSurface>, so every surface type the
                // script produced must implement that interface.
                var nurbsSurface = (gmSurface.CcSurface as IToCcNurbsSurface<CcSurface>).ToNurbsSurface(true);

                // The converted surface is wrapped with GmSurface.Create, passing null as the
                // second argument, and added with true as the flag.
                DataCenter.Instance.GmSurfaces.Add(GmSurface.Create(nurbsSurface, null), true);
            }


            // Calls another handler of this class directly, passing null for both the sender and
            // the event arguments.
            NurbsSurface5Test_Click(null, null);

            ViewFitAllCommand.Instance.Execute(null);

            // Opens the T3d preview with mesh mode T3dGeometry and filter All, after the view has
            // been fitted.
            T3dPreviewCommand.Instance.Execute(new Tuple<Data.T3d.T3dMeshModes, Data.T3d.T3dGeometryFilter>(Data.T3d.T3dMeshModes.T3dGeometry, Data.T3d.T3dGeometryFilter.All));

        }
        /// <summary>
        /// Builds one triangular surface from registered points and lines rather than from Cc
        /// geometry alone.
        /// </summary>
        private static void TriangleTriangulatorTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter dataCenter = DataCenter.Instance;

            dataCenter.Clear();

            // Create Points
            var gmPoint1 = new GmPoint(new CcPoint3d(0, 0, 0));
            // The three points form a right triangle in z = 0, with legs of length 2 along x and
            // y.
            var gmPoint2 = new GmPoint(new CcPoint3d(2, 0, 0));
            var gmPoint3 = new GmPoint(new CcPoint3d(0, 2, 0));
            // Points go into the store before the lines that reference them, and the lines before
            // the surface.
            dataCenter.GmPoints.Add(gmPoint1, true);
            dataCenter.GmPoints.Add(gmPoint2, true);
            dataCenter.GmPoints.Add(gmPoint3, true);


            // Create lines
            var gmLine1 = new GmLineCurve(gmPoint1, gmPoint2);
            // The three lines run 1→2, 2→3, 3→1, so the edges form a closed loop.
            var gmLine2 = new GmLineCurve(gmPoint2, gmPoint3);
            var gmLine3 = new GmLineCurve(gmPoint3, gmPoint1);
            dataCenter.GmCurves.Add(gmLine1, true);
            dataCenter.GmCurves.Add(gmLine2, true);
            dataCenter.GmCurves.Add(gmLine3, true);


            // Create surface
            GmSurface gmSurface = GmSurface.Create(new List<GmLineCurve> { gmLine1, gmLine2, gmLine3 });
            dataCenter.GmSurfaces.Add(gmSurface, true);

            // Unlike the other handlers, this one passes false rather than null to
            // ViewFitAllCommand.Execute.
            ViewFitAllCommand.Instance.Execute(false);
        }

    }
}
