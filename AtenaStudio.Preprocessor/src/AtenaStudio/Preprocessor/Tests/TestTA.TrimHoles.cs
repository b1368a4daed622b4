/*
 * Test handlers that build geometry with script commands or direct calls, then cut trims and holes
 * into surfaces of the shared model held by DataCenter.Instance. Each handler first calls
 * initClear, and most then run a TestCC handler to lay down a base model, so the fixed curve and
 * surface ids read afterwards (such as GmCurves[45] or GmSurfaces[2]) depend on what that base
 * model and the script created. Some handlers cut holes purely through script commands such as
 * surfaceTrimOrHole. Others collect CcSimpleCurve lists, turn them into surfaces with
 * CcSurfaceCreator.Create, and pass them to GmSurface.Trim or GmSurface.Hole. Two private helpers
 * register GShark NURBS curves as database curves, used to extract isocurves and split them at
 * their intersections.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.UserInterface;

using System.Text;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using System.Linq;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor;
using System.IO;
using System.IO.Compression;

namespace AtenaStudio.Preprocessor.Tests {
    public static partial class TestTA
    {
        /// <summary>
        /// Cuts holes into surfaces 2 and 6 of the polygonal-surface base model: surface 2 is
        /// trimmed by curve 49 and then holed by a surface built from a four-line loop, and surface
        /// 6 is holed by three surfaces each made from a single curve.
        /// </summary>
        public static void HoleInPolygonalSurface_Click(object sender, RoutedEventArgs e) {
            initClear();
            // Builds the base model whose surfaces 2 and 6 receive the trim and holes below.
            TestCC.PolygonalSurfacesTest_Click(sender, e);
            StringBuilder commandBuilder = new StringBuilder();

            // The four lines form a closed rectangle 0.5 wide (x 4.8 to 5.3) and 0.6 high (y -0.3
            // to 0.3) in z = 0, the last line closing back to the start of the first.
            commandBuilder.AppendLine("line(startPoint = [4.8,-0.3,0], endPoint = [4.8,0.3,0]) # id = 45");
            commandBuilder.AppendLine("line(startPoint = 46, endPoint = [5.3,0.3,0]) # id = 46");
            commandBuilder.AppendLine("line(startPoint = 47, endPoint = [5.3,-0.3,0]) # id = 47");
            commandBuilder.AppendLine("line(startPoint = 45, endPoint = 48) # id = 48");
            // Each arc is given by start, interior and end points; the surfaces for curves 50 to
            // 52 are built below in code with CcSurfaceCreator.Create rather than by the script.
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [3.3, -1.7, 0], interiorPoint = [5.6, 1.7, 0], endPoint = [6.2, 1.3, 0], createCircle = \"True\", createCircularSurface = \"False\") # id = 51");
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [5, -5.8, 0], interiorPoint = [4.5, -6.3, 0], endPoint = [4.4, -5.6, 0], createCircle = \"True\", createCircularSurface = \"False\") # id = 50");
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [6.1, -4.8, 0], interiorPoint = [5.7, -5.1, 0], endPoint = [4.8, -4.6, 0], createCircle = \"True\", createCircularSurface = \"False\") # id = 51");
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [4.1,-4.8,0], interiorPoint = [3.7,-5.4,0], endPoint = [4.3,-5.4,0], createCircle = \"True\", createCircularSurface = \"False\") # id = 52");

            // The whole script runs as one batch, so every curve id read below exists only after
            // this call.
            ScriptExecuteCommand.Instance.Execute(commandBuilder.ToString());

            // Otvor obmedzeny polygonalnou plochou
            List<CcSimpleCurve> teleso_1 = new List<CcSimpleCurve>();
            // GmCurves is indexed by id, as TrimHoleNurbsSurface4 reads it with refCurve.Id; the
            // as cast yields null for a curve that is not a GmSimpleCurve, and reading
            // CcSimpleCurve would then throw a NullReferenceException.
            teleso_1.Add((DataCenter.Instance.GmCurves[45] as GmSimpleCurve).CcSimpleCurve);
            teleso_1.Add((DataCenter.Instance.GmCurves[46] as GmSimpleCurve).CcSimpleCurve);
            teleso_1.Add((DataCenter.Instance.GmCurves[47] as GmSimpleCurve).CcSimpleCurve);
            teleso_1.Add((DataCenter.Instance.GmCurves[48] as GmSimpleCurve).CcSimpleCurve);
            // Curve 49 alone is the trim boundary for surface 2 and is passed as a curve list,
            // whereas the hole below needs a surface.
            List<CcSimpleCurve> listCcSimpleCurvesHoles1 = new List<CcSimpleCurve>() {
                (DataCenter.Instance.GmCurves[49] as GmSimpleCurve).CcSimpleCurve
            };
            List<CcSurface> listHoleSurfaces1 = new List<CcSurface>();
            // Builds one surface bounded by the four line curves; this surface, not the curves
            // themselves, is what Hole cuts away.
            var ccSurfaceTeleso_1 = 
                CcSurfaceCreator.Create(teleso_1);
            listHoleSurfaces1.Add(ccSurfaceTeleso_1);

            GmSurface sur1 = DataCenter.Instance.GmSurfaces[2];
            // Trim runs before Hole on the same surface, so the hole is cut into the already
            // trimmed surface.
            sur1.Trim(listCcSimpleCurvesHoles1,
                true, CcSurfaceMeshLevel.All,
                out var tmp1);

            // Hole takes a list of surfaces and reports a trim surface and a map from each input
            // CcSurface to its CcHoleSurface (the out types declared in TrimHoleNurbsSurface1).
            sur1.Hole(listHoleSurfaces1,
                true, CcSurfaceMeshLevel.All,
                out var tmp,
                out var output);

            // Otvor prelucovany lavoulnickou plochou
            CcSurface loftSur1 = CcSurfaceCreator.Create((DataCenter.Instance.GmCurves[50] as GmSimpleCurve).CcSimpleCurve);
            CcSurface loftSur2 = CcSurfaceCreator.Create((DataCenter.Instance.GmCurves[51] as GmSimpleCurve).CcSimpleCurve);
            CcSurface loftSur3 = CcSurfaceCreator.Create((DataCenter.Instance.GmCurves[52] as GmSimpleCurve).CcSimpleCurve);
            // All three surfaces go into one list, so a single Hole call cuts the three openings
            // in surface 6 together.
            List<CcSurface> listHoleSurfaces2 = new List<CcSurface>();
            listHoleSurfaces2.Add(loftSur1);
            listHoleSurfaces2.Add(loftSur2);
            listHoleSurfaces2.Add(loftSur3);

            GmSurface sur2 = DataCenter.Instance.GmSurfaces[6];
            sur2.Hole(listHoleSurfaces2,
                true, CcSurfaceMeshLevel.All,
                out var tmp2,
                out var output2);

            // Fits the view to the whole model so the new holes are in sight.
            ViewFitAllCommand.Instance.Execute(null);
        }

        /// <summary>
        /// Builds a closed two-arc loop, moves it, projects it onto NURBS surface 1, shrinks and
        /// reprojects it, and cuts it as a hole by script; it then gives the surface a concrete
        /// material and an element type.
        /// </summary>
        public static void TrimHoleNurbsSurface2_Click(object sender, RoutedEventArgs e) {
            initClear();
            TestCC.NurbsSurface5Test_Click(sender, e);
            GmSurface gmSurf = DataCenter.Instance.GmSurfaces[1];
            StringBuilder commandBuilder = new StringBuilder();

            // id 5
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [3.3, 4.2, 0], interiorPoint = [3.7, 2.8, 0], endPoint = [2.8, 2.5, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 5");
            // id 6
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 6, interiorPoint = [2, 3.3, 0], endPoint = 5, createCircle = \"False\", createCircularSurface = \"False\") # id = 6");
            // Both translates use copies = 0 on curves 5 and 6; the first moves by end minus
            // start, (4.9-5, 2.2-3, 0) = (-0.1, -0.8, 0), and the second by (6.1-6.5, 0, 3.2-0.7)
            // = (-0.4, 0, 2.5).
            commandBuilder.AppendLine("translate(startPoint = [5, 3, 0], endPoint = [4.9, 2.2, 0], copies = 0, collapse = \"True\", extrude = \"False\", curves = [6, 5])");
            commandBuilder.AppendLine("translate(startPoint = [6.5, 0, 0.7], endPoint = [6.1, 0, 3.2], copies = 0, collapse = \"True\", extrude = \"False\", curves = [6, 5])");
            // The first projection onto surface 1 uses the closest points.
            commandBuilder.AppendLine("curvesOnSurfaceProject(surface = 1, curves = [5, 6], projectMethod = \"ClosestPoints\")");
            // Scaling by 0.2 about (2.4, 2.6, 0.5) leaves a point at distance d from that centre
            // at 0.2d, so a point 1.0 away ends 0.2 away; the curves are then projected again,
            // this time along surface normals.
            commandBuilder.AppendLine("scale(center = [2.4, 2.6, 0.5], factor = [0.2, 0.2, 0.2], copies = 0, collapse = \"True\", curves = [6, 5])");
            commandBuilder.AppendLine("curvesOnSurfaceProject(surface = 1, curves = [5, 6], projectMethod = \"ByVector_SurfaceNormal\")");
            // isTrim False makes this a hole rather than a trim, and it names curves 9 and 10
            // rather than 5 and 6, so it relies on the ids the projection steps give their
            // resulting curves.
            commandBuilder.AppendLine("surfaceTrimOrHole(surface = 1, isTrim = \"False\", curves = [9, 10])");
            // The material, element type and assignment commands refer by name to what earlier
            // ones created ("Concrete", then "Unspecified"), so they must keep this order; the
            // last assigns the type to surface 1.
            commandBuilder.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            commandBuilder.AppendLine("materialGeneratorRun(material = \"Concrete\")");
            commandBuilder.AppendLine("elementType(name = \"Unspecified\", type = \"ProxyType\", material = \"Concrete\")");
            commandBuilder.AppendLine("elementTypeEdit(name = \"Unspecified\", parameter = \"TargetGmType\", value = \"Surface\")");
            commandBuilder.AppendLine("elementGeometryChange(name = \"Unspecified\", geometryType = \"Geometry2D\")");
            commandBuilder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified\", surfaces = [1])");
            ScriptExecuteCommand.Instance.Execute(commandBuilder.ToString());
            // Redraws all viewports to show the holed surface.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        /// <summary>
        /// Follows the flow of TrimHoleNurbsSurface2, but with a four-line quadrilateral projected
        /// straight along z, and it ends with an FE mesh preview.
        /// </summary>
        public static void TrimHoleNurbsSurface3_Click(object sender, RoutedEventArgs e) {
            initClear();
            TestCC.NurbsSurface5Test_Click(sender, e);
            StringBuilder commandBuilder = new StringBuilder();


            // The lines trace a quadrilateral with corners (2.5, 3.8), (1.2, 2.5), (2.5, 1.5) and
            // (4.3, 2.5) in z = 0.
            commandBuilder.AppendLine("line(startPoint = [2.5, 3.8, 0], endPoint = [1.2, 2.5, 0]) # id = 5");
            commandBuilder.AppendLine("line(startPoint = 6, endPoint = [2.5, 1.5, 0]) # id = 6");
            commandBuilder.AppendLine("line(startPoint = 7, endPoint = [4.3, 2.5, 0]) # id = 7");
            commandBuilder.AppendLine("line(startPoint = 8, endPoint = 5) # id = 8");
            // ByVector_Direction with projectDirection [0, 0, 1] projects along the z axis; the
            // hole command then uses curves 9 to 12, listed as 9, 12, 11, 10.
            commandBuilder.AppendLine("curvesOnSurfaceProject(surface = 1, curves = [7, 8, 5, 6], projectMethod = \"ByVector_Direction\", projectDirection = [0, 0, 1])");
            commandBuilder.AppendLine("surfaceTrimOrHole(surface = 1, isTrim = \"False\", curves = [9, 12, 11, 10])");
            commandBuilder.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            commandBuilder.AppendLine("materialGeneratorRun(material = \"Concrete\")");
            commandBuilder.AppendLine("elementType(name = \"Unspecified\", type = \"ProxyType\", material = \"Concrete\")");
            commandBuilder.AppendLine("elementTypeEdit(name = \"Unspecified\", parameter = \"TargetGmType\", value = \"Surface\")");
            commandBuilder.AppendLine("elementGeometryChange(name = \"Unspecified\", geometryType = \"Geometry2D\")");
            commandBuilder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified\", surfaces = [1])");
            ScriptExecuteCommand.Instance.Execute(commandBuilder.ToString());

            // Runs after the material and element type are assigned, requesting a T3d preview in
            // FEMesh mode over all geometry.
            T3dPreviewCommand.Instance.Execute(new Tuple<
                    Data.T3d.T3dMeshModes,
                    Data.T3d.T3dGeometryFilter>(
                        Data.T3d.T3dMeshModes.FEMesh,
                        Data.T3d.T3dGeometryFilter.All));

            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }
        // isocurves visualisation/creation and curve-curve intersection verification
        public static void TrimHoleNurbsSurface4_Click(object sender, RoutedEventArgs e) {
            // Four isocurves are added to the database, but only the two at parameter 0.5 are
            // intersected and split; the two at 0.1 stay as drawn reference lines.
            initClear();
            TestCC.NurbsSurface5Test_Click(sender, e);
            // The as cast gives null if surface 1 is not a GmNurbsSurface, and the helper would
            // then fail on ns.CcNurbsSurface.
            var ns = DataCenter.Instance.GmSurfaces[1] as GmNurbsSurface;
            // Each call returns the CcNurbsCurve and also adds a GmSimpleCurve wrapping it to
            // GmCurves, so every isocurve shows up on redraw.
            var isoDir0parameter01 = createIsoCurveOnNurbsSurface(ns, 0.1,
                GShark.Enumerations.SurfaceDirection.UDirection
            );
            var isoDir1parameter01 = createIsoCurveOnNurbsSurface(ns, 0.1,
                GShark.Enumerations.SurfaceDirection.VDirection
            );
            var isoDir0parameter05 = createIsoCurveOnNurbsSurface(ns, 0.5,
                GShark.Enumerations.SurfaceDirection.UDirection
            );
            var isoDir1parameter05 = createIsoCurveOnNurbsSurface(ns, 0.5,
                GShark.Enumerations.SurfaceDirection.VDirection
            );
            var refCurve = isoDir0parameter05;
            var tangentCurve = isoDir1parameter05
                ;
            // The explicit casts turn the Cc curves into GShark curves so that GShark's
            // intersection routine can run on them.
            var refCurveGShark = (GShark.Geometry.NurbsCurve)refCurve;
            var tangentCurveGShark = (GShark.Geometry.NurbsCurve)tangentCurve;
            // Uses a tolerance of 1e-6; if no intersection is found the loop body never runs and
            // nothing is subdivided or added.
            var curvesIntersectResults = GShark.Intersection.Intersect.CurveCurve(refCurveGShark, tangentCurveGShark, 1e-6);
            // The same two parameter objects serve every intersection, their fields overwritten on
            // each pass.
            var curveDivide1 = new CcSubdivisionParameters_Curves();
            var curveDivide2 = new CcSubdivisionParameters_Curves();
            List<GmCurve> newCurves1 = null, newCurves2 = null;
            foreach (var curvesIntesectResult in curvesIntersectResults) {
                // ParameterA belongs to the reference curve and ParameterB to the tangent curve,
                // matching the argument order of CurveCurve.
                curveDivide1.NormalizedParameter = curvesIntesectResult.ParameterA;
                curveDivide1.Method = CcSubdivisionMethod_Curves.NormalizedParameter;
                curveDivide2.NormalizedParameter = curvesIntesectResult.ParameterB;
                curveDivide2.Method = CcSubdivisionMethod_Curves.NormalizedParameter;
                (DataCenter.Instance.GmCurves[refCurve.Id] as GmSimpleCurve).Subdivide(
                    curveDivide1, false, null, out newCurves1);
                (DataCenter.Instance.GmCurves[tangentCurve.Id] as GmSimpleCurve).Subdivide(
                    curveDivide2, false, null, out newCurves2);
                // Subdivide hands back the pieces through its out list and they enter the database
                // only here; each pass subdivides the original curves looked up by id, not pieces
                // from an earlier pass.
                foreach (var curve in newCurves1) {
                    DataCenter.Instance.GmCurves.Add(curve);
                }
                foreach (var curve in newCurves2) {
                    DataCenter.Instance.GmCurves.Add(curve);
                }
            }
            // Redraws so the isocurves and their split pieces become visible.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
        }
        /// <summary>
        /// Wraps a GShark curve as a CcNurbsCurve whose start and end points come from evaluating
        /// it at parameters 0 and 1, registers a GmSimpleCurve around it in GmCurves, and returns
        /// the Cc curve rather than the Gm wrapper.
        /// </summary>
        static CcNurbsCurve addGsharkNurbsToDatabase(GShark.Geometry.NurbsCurve gCurve) {
            var ccPnt1 = new CcPoint((CcPoint3d)gCurve.PointAt(0));
            var ccPnt2 = new CcPoint((CcPoint3d)gCurve.PointAt(1));
            var ccCurve = CcNurbsCurve.Create(gCurve, ccPnt1, ccPnt2);
            var gmCurve = GmSimpleCurve.Create(ccCurve);
            DataCenter.Instance.GmCurves.Add(gmCurve);
            return ccCurve;
        }
        /// <summary>
        /// Converts the surface's CcNurbsSurface to a GShark surface, takes its isocurve at the
        /// given parameter and direction, and registers that curve through
        /// addGsharkNurbsToDatabase.
        /// </summary>
        static CcNurbsCurve createIsoCurveOnNurbsSurface(
            GmNurbsSurface ns, double parameter, GShark.Enumerations.SurfaceDirection direction
        ) {
            var gsharkIsoCurve = ((GShark.Geometry.NurbsSurface)ns.CcNurbsSurface).IsoCurve(parameter, direction);
            return addGsharkNurbsToDatabase(gsharkIsoCurve);
        }
        /// <summary>
        /// On the NURBS surface from NurbsSurface1Test, trims surface 1 with one loop of curves and
        /// then cuts a hole shaped by a second loop turned into a surface.
        /// </summary>
        public static void TrimHoleNurbsSurface1_Click(object sender, RoutedEventArgs e) {
            initClear();
            TestCC.NurbsSurface1Test_Click(sender, e);
            StringBuilder commandBuilder = new StringBuilder();

            // Two arcs and a line give curves 5, 6 and 7, which the code below uses as the trim
            // loop.
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [1.2, 0.2, 0], interiorPoint = [1.7, 0.6, 0], endPoint = [1.7, 1.6, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 5");
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 6, interiorPoint = [1.1, 2.1, 0], endPoint = [0.5, 0.9, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 6");
            commandBuilder.AppendLine("line(startPoint = 5, endPoint = 7) # id = 7");
            // The two moves are (1.9-2.2, 1-1.1, 0) = (-0.3, -0.1, 0) and then (0, -1.6+1.5,
            // -0.2+0.8) = (0, -0.1, 0.6).
            commandBuilder.AppendLine("translate(startPoint = [2.2, 1.1, 0], endPoint = [1.9, 1, 0], copies = 0, collapse = \"True\", extrude = \"False\", curves = [6, 5, 7])");
            commandBuilder.AppendLine("translate(startPoint = [0, -1.5, -0.8], endPoint = [0, -1.6, -0.2], copies = 0, collapse = \"True\", extrude = \"False\", curves = [5, 7, 6])");
            // Unlike the translates, this scale by 0.2 about (1, 1, 1.45) uses copies = 1; the
            // code below reads curves 8 to 10 as a second loop besides 5 to 7.
            commandBuilder.AppendLine("scale(center = [1, 1, 1.45], factor = [0.2, 0.2, 0.2], copies = 1, collapse = \"True\", curves = [5, 6, 7])");
            ScriptExecuteCommand.Instance.Execute(commandBuilder.ToString());

            // Curves 5 to 7 go to Trim directly as curves.
            List<CcSimpleCurve> listCcSimpleCurvesHoles1 = new List<CcSimpleCurve>() {
                (DataCenter.Instance.GmCurves[5] as GmSimpleCurve).CcSimpleCurve,
                (DataCenter.Instance.GmCurves[6] as GmSimpleCurve).CcSimpleCurve,
                (DataCenter.Instance.GmCurves[7] as GmSimpleCurve).CcSimpleCurve
            };

            List<CcSimpleCurve> curvesHole2 = new List<CcSimpleCurve>();
            curvesHole2.Add((DataCenter.Instance.GmCurves[8] as GmSimpleCurve).CcSimpleCurve);
            curvesHole2.Add((DataCenter.Instance.GmCurves[9] as GmSimpleCurve).CcSimpleCurve);
            curvesHole2.Add((DataCenter.Instance.GmCurves[10] as GmSimpleCurve).CcSimpleCurve);

            GmSurface sur1 = DataCenter.Instance.GmSurfaces[1];
            List<CcSurface> listHoleSurfaces2 = new List<CcSurface>();
            // Curves 8 to 10 are first made into one surface, because Hole takes surfaces rather
            // than curves.
            var ccSurfaceHole_2 = CcSurfaceCreator.Create(curvesHole2);
            listHoleSurfaces2.Add(ccSurfaceHole_2);

            CcTrimSurface trimSurfTmp1;
            // Trim and Hole both write to trimSurfTmp1, so after Hole it holds Hole's result.
            sur1.Trim(listCcSimpleCurvesHoles1,
                true, CcSurfaceMeshLevel.All,
                out trimSurfTmp1);
            Dictionary<CcSurface, CcHoleSurface> hSurfCcSurf;
            sur1.Hole(listHoleSurfaces2,
                true, CcSurfaceMeshLevel.All,
                out trimSurfTmp1,
                out hSurfCcSurf);
            // Fits the view to the whole model.
            ViewFitAllCommand.Instance.Execute(null);
        }
        /// <summary>
        /// Builds its own model without a TestCC base: extrudes an arc into a curved surface, moves
        /// a closed two-arc loop beside it and cuts that loop as a hole into surface 1.
        /// </summary>
        public static void HoleInExtudedSurface_Click(object sender, RoutedEventArgs e) {
            initClear();
            StringBuilder commandBuilder = new StringBuilder();
            // otvor v extrudovanej (priamka) plochej plochej
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [1.5, -0.5, 0], interiorPoint = [0.6, -1.4, 0], endPoint = [-0.5, -0.5, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 1");
            // The extrusion runs from (0, -1.9, 0.4) to (0, -1.9, 1.9), that is 1.5 along z, with
            // createSurfaces and createSolids True; the code below holes GmSurfaces[1].
            commandBuilder.AppendLine("translate(startPoint = [0, -1.9, 0.4], endPoint = [0, -1.9, 1.9], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [1])");
            // Both arcs of the loop lie in the plane y = 0, since every given point has y = 0; the
            // following translate moves them by (0, -1.4, 0) with copies = 0.
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [0.3, 0, 0.6], interiorPoint = [0.3, 0, 1.1], endPoint = [0.8, 0, 1], createCircle = \"False\", createCircularSurface = \"False\") # id = 5");
            commandBuilder.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 6, interiorPoint = [0.7, 0, 0.6], endPoint = 5, createCircle = \"False\", createCircularSurface = \"False\") # id = 6");
            commandBuilder.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, -1.4, 0], copies = 0, collapse = \"True\", extrude = \"False\", keepParametric = \"False\", createSurfaces = \"False\", createSolids = \"False\", curves = [5, 6])");

            ScriptExecuteCommand.Instance.Execute(commandBuilder.ToString());

            List<CcSimpleCurve> listCcSimpleCurvesHoles1 = new List<CcSimpleCurve>() {
                (DataCenter.Instance.GmCurves[5] as GmSimpleCurve).CcSimpleCurve,
                (DataCenter.Instance.GmCurves[6] as GmSimpleCurve).CcSimpleCurve
            };
            GmSurface gmSur = DataCenter.Instance.GmSurfaces[1];
            List<CcSurface> listHoleSurfaces = new List<CcSurface>();
            // The loop becomes a surface only to serve as the cutting shape that Hole takes.
            var ccSurfDummy = CcSurfaceCreator.Create(listCcSimpleCurvesHoles1);
            listHoleSurfaces.Add(ccSurfDummy);
            CcTrimSurface trimSurfTmp;
            Dictionary<CcSurface, CcHoleSurface> hSurfCcSurf;
            gmSur.Hole(listHoleSurfaces,
                true, CcSurfaceMeshLevel.All,
                out trimSurfTmp,
                out hSurfCcSurf);
            // Fits the view to the whole model.
            ViewFitAllCommand.Instance.Execute(null);
        }
    }
}
