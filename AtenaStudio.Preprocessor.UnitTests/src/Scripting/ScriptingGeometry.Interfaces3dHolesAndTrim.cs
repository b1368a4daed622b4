/*
 * Tests script commands for 3D interfaces, surface and solid holes, and surface trimming. Each
 * test builds a script line by line in a StringBuilder and runs it in one call to
 * ScriptExecuteCommand.Instance.Execute. It then checks the DataCenter.Instance singleton: entity
 * counts, boundary faces, and the links between parent and child entities. Later script lines
 * refer to entities by the numeric ids that earlier lines produced, so the line order decides
 * which entity each id means. Each test ends with ScriptingCommon.UndoLastAndAsserts(true), called
 * only after all other checks.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    [TestClass]
    public partial class ScriptingGeometry
    {
        [TestMethod]
        public void DeleteInterface3dBetweenTwoSurfaces()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("line(startPoint = [5.1, -4.7, 0], endPoint = [5.6, -2.5, 0]) # id = 1");
            builder.AppendLine("line(startPoint = 2, endPoint = [3.5, -3.1, 0]) # id = 2");
            builder.AppendLine("line(startPoint = 3, endPoint = 1) # id = 3");
            builder.AppendLine("line(startPoint = [3.9, -1.9, 0], endPoint = [2.3, -2.4, 0]) # id = 4");
            builder.AppendLine("line(startPoint = 5, endPoint = [2.9, -0.2, 0]) # id = 5");
            builder.AppendLine("line(startPoint = 6, endPoint = 4) # id = 6");
            builder.AppendLine("line(startPoint = [5.1, -1.5, 0], endPoint = [3.7, -0.6, 0]) # id = 7");
            builder.AppendLine("line(startPoint = 8, endPoint = [4, 0.3, 0]) # id = 8");
            builder.AppendLine("line(startPoint = 9, endPoint = 7) # id = 9");
            builder.AppendLine("line(startPoint = [4.5, -5.5, 0], endPoint = [2.3, -5.1, 0]) # id = 10");
            builder.AppendLine("line(startPoint = 11, endPoint = [3.2, -3.9, 0]) # id = 11");
            builder.AppendLine("line(startPoint = 12, endPoint = 10) # id = 12");
            builder.AppendLine("surfaceByEdges(edges = [11, 12, 10]) # id = 1");
            builder.AppendLine("surfaceByEdges(edges = [4, 5, 6]) # id = 2");
            builder.AppendLine("surfaceByEdges(edges = [2, 3, 1]) # id = 3");
            builder.AppendLine("surfaceByEdges(edges = [7, 8, 9]) # id = 4");
            // Extruding all four triangles by 1 along z, with createSolids set, yields the solids
            // and the side and cap surfaces. Surfaces 19 and 17, used by interface3d below, come
            // from this step.
            builder.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [7, 8, 9, 6, 4, 5, 2, 1, 3, 12, 11, 10], curves = [8, 9, 7, 6, 4, 5, 1, 2, 3, 11, 12, 10], surfaces = [4, 2, 3, 1])");
            builder.AppendLine("interface3d(surfaces = [19, 17])");
            // deleteLowerEntities = "False" keeps surfaces 19 and 17 after interface 1 is gone, so
            // the lookups below must still find them.
            builder.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", interfaces3d = [1])");
            ScriptExecuteCommand.Instance.Execute(builder.ToString());
            Assert.AreEqual(DataCenter.Instance.GmInterfaces3d.Count, 0);
            GmSurface s19 = DataCenter.Instance.GmSurfaces[19];
            GmSurface s17 = DataCenter.Instance.GmSurfaces[17];
            // Deleting the interface must also clear the back reference on each of its surfaces,
            // not just remove it from GmInterfaces3d.
            Assert.IsNull(s19.ParentInterface);
            Assert.IsNull(s17.ParentInterface);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void DeleteInterface3dWithDuplicatedSurface()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("line(startPoint = [1.5, -1.5, 0], endPoint = [0.5, -1.5, 0]) # id = 1");
            builder.AppendLine("line(startPoint = 2, endPoint = [0.5, -0.5, 0]) # id = 2");
            builder.AppendLine("line(startPoint = 3, endPoint = [1.5, -0.5, 0]) # id = 3");
            builder.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            builder.AppendLine("line(startPoint = 1, endPoint = [1.5, -2, 0]) # id = 5");
            builder.AppendLine("line(startPoint = 5, endPoint = [0.5, -2, 0]) # id = 6");
            builder.AppendLine("line(startPoint = 6, endPoint = 2) # id = 7");
            builder.AppendLine("surfaceByEdges(edges = [6, 7, 1, 5]) # id = 1");
            builder.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 2");
            builder.AppendLine("translate(startPoint = [0, -0.3, 0.3], endPoint = [0, -0.3, 1], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [2, 1])");
            // The interface is built from a single surface id here, not from a list as in the test
            // above.
            builder.AppendLine("interface3d(surfaces = 4)");
            // One delete call removes the interface together with two surfaces and both solids, so
            // the command must handle a mix of entity kinds in one step.
            builder.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", surfaces = [4, 12], solids = [1, 2], interfaces3d = [1])");
            ScriptExecuteCommand.Instance.Execute(builder.ToString());
            Assert.AreEqual(DataCenter.Instance.GmInterfaces3d.Count, 0);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 0);
            Assert.IsFalse(DataCenter.Instance.GmSurfaces.ContainsKey(4));
            // NextId - 1 is taken as the id of the last surface created. The test requires that
            // surface to survive the delete, even though surface 4 is removed.
            int idOfAdditionalSurface = DataCenter.Instance.GmSurfaces.NextId - 1;
            Assert.IsTrue(DataCenter.Instance.GmSurfaces.ContainsKey(idOfAdditionalSurface));
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void CreateHoleInPlanarSurfaceAndExtrude()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("line(startPoint = [2, -0.4, 0], endPoint = [1.2, -3, 0]) # id = 1");
            builder.AppendLine("line(startPoint = 2, endPoint = [-1.6, -0.6, 0]) # id = 2");
            builder.AppendLine("line(startPoint = 3, endPoint = [-0.4, 1.4, 0]) # id = 3");
            builder.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [0.2, -0.6, 0], startPoint = 1, angleInDegrees = 61.858, anglePoint = [0.8, 0.9, 0], createCircle = \"False\", createCircularSurface = \"True\") # id = 3");
            builder.AppendLine("line(startPoint = 5, endPoint = 4) # id = 5");
            builder.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[0.8, -0.4, 0],[1.3, -1, 0],[0.5, -1.8, 0],[-0.3, -1, 0]])");
            builder.AppendLine("line(startPoint = 7, endPoint = 6) # id = 7");
            builder.AppendLine("surfaceByEdges(edges = [2, 1, 4, 5, 3]) # id = 1");
            builder.AppendLine("surfaceByEdges(edges = [6, 7]) # id = 2");
            // The hole must be set before the translate call, so that the extrusion carries the
            // inner loop into the solid.
            builder.AppendLine("surfaceHole(surface = 1, holeSurfaces = [2])");
            builder.AppendLine("translate(startPoint = [0, -3.2, -1.5], endPoint = [0, -3.1, 1.2], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", respectLayers = \"True\", surfaces = [1])");
            builder.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            builder.AppendLine("materialGeneratorRun(material = \"Concrete\")");
            builder.AppendLine("elementType(name = \"Unspecified types\", type = \"ProxyType\", material = \"Concrete\")");
            builder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified types\", solids = [1])");
            ScriptExecuteCommand.Instance.Execute(builder.ToString());
            // The expected counts follow from the 2D sketch. The sketch has 7 points, so extrusion
            // gives 7 × 2 = 14 points. It has 7 curves, which become 7 originals, 7 copies and 7
            // vertical edges, so 21 curves. Surfaces are 2 originals, 2 copies and 7 side faces,
            // so 11.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 11);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 21);
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 14);
            GmSolid extrudedSolid = DataCenter.Instance.GmSolids[1];
            // The nine faces are 5 side faces from the outer loop, 2 from the hole loop, plus the
            // bottom and top caps.
            Assert.AreEqual(extrudedSolid.OuterBoundary.Faces.Count, 9);
            Assert.AreEqual(extrudedSolid.OuterBoundary.FacesOrientations.Count, 9);
            GmSurface backgroundSurface = DataCenter.Instance.GmSurfaces[1];
            Assert.IsTrue(backgroundSurface.HasHoleSurfaces);
            Assert.AreEqual(backgroundSurface.HoleSurfaces.Count(), 1);
            Assert.AreEqual(backgroundSurface.HoleSurfaces.ElementAt(0).ParentHoleSurface, backgroundSurface);
            // Surface 4 is the translated copy of the background surface. The hole link must be
            // rebuilt on the copy, with the copy as its own ParentHoleSurface.
            GmSurface specularSurface = DataCenter.Instance.GmSurfaces[4];
            Assert.IsTrue(specularSurface.HasHoleSurfaces);
            Assert.AreEqual(specularSurface.HoleSurfaces.Count(), 1);
            Assert.AreEqual(specularSurface.HoleSurfaces.ElementAt(0).ParentHoleSurface, specularSurface);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void CreateHoleInSolid()
        {
            // One quad is extruded into a box (solid 1). The scale call with copies = 1 adds a
            // half-size copy as solid 2, which solidHole then makes a hole of solid 1.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("line(startPoint = [1.6, -0.7, 0], endPoint = [1.1, -2.5, 0]) # id = 1");
            builder.AppendLine("line(startPoint = 2, endPoint = [-1.7, -0.1, 0]) # id = 2");
            builder.AppendLine("line(startPoint = 3, endPoint = [-0.2, 1.4, 0]) # id = 3");
            builder.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
            builder.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            builder.AppendLine("translate(startPoint = [0, -2.6, -0.7], endPoint = [0, -2.5, 0.8], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", respectLayers = \"True\", surfaces = [1])");
            builder.AppendLine("scale(center = [0.2, -0.425, 0.75], factor = [0.5, 0.5, 0.5], copies = 1, collapse = \"True\", respectLayers = \"True\", solids = [1])");
            builder.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            builder.AppendLine("materialGeneratorRun(material = \"Concrete\")");
            // solidHole runs after the material exists and before elementTypeToGeometryAssign, so
            // the type is assigned to a solid that already has its hole.
            builder.AppendLine("solidHole(solid = 1, holeSolids = [2])");
            builder.AppendLine("elementType(name = \"Unspecified types\", type = \"ProxyType\", material = \"Concrete\")");
            builder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified types\", solids = [1])");
            ScriptExecuteCommand.Instance.Execute(builder.ToString());
            // Each box has 8 points, 12 edges and 6 faces. Two boxes give 16 points, 24 curves and
            // 12 surfaces, with 2 solids.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 2);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 12);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 24);
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 16);
            GmSolid outerSolid = DataCenter.Instance.GmSolids[1];
            // Making solid 2 a hole leaves the outer solid with its own 6 faces. The hole is
            // tracked through HoleSolids, not added to OuterBoundary.
            Assert.AreEqual(outerSolid.OuterBoundary.Faces.Count, 6);
            Assert.AreEqual(outerSolid.OuterBoundary.FacesOrientations.Count, 6);
            Assert.IsTrue(outerSolid.HasHoleSolids);
            Assert.AreEqual(outerSolid.HoleSolids.ElementAt(0).ParentHoleSolid, outerSolid);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void MultipleCopyOfSolidWithHole()
        {
            // A full circle with a circular surface is revolved into solid 1. A half-size copy
            // (solid 2) becomes its hole, and the pair is then copied three times by translation.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [0.6, -0.3, 0], startPoint = [1.1, -1.8, 0], angleInDegrees = 43.21, anglePoint = [0, -1.6, 0], createCircle = \"True\", createCircularSurface = \"True\") # id = 0");
            builder.AppendLine("rotate(center = [0, -3.8, -0.1], startPoint = [0, -3, -0.2], endPoint = [0, -3.4, 0.4], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", respectLayers = \"True\", surfaces = [1])");
            builder.AppendLine("scale(center = [0.6, -0.79458, 1.6965], factor = [0.5, 0.5, 0.5], copies = 1, collapse = \"True\", respectLayers = \"True\", solids = [1])");
            builder.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            builder.AppendLine("materialGeneratorRun(material = \"Concrete\")");
            builder.AppendLine("elementType(name = \"Unspecified types\", type = \"ProxyType\", material = \"Concrete\")");
            builder.AppendLine("solidHole(solid = 1, holeSolids = [2])");
            builder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified types\", solids = [1])");
            // With extrude = "False" and copies = 3, only copies are made, and each copy carries
            // its hole solid. The next line assigns the type to solids 1, 3, 5 and 7, and the
            // checks below inspect 1, 3 and 7 as the outer solids.
            builder.AppendLine("translate(startPoint = [0.6, -0.79458, 1.6965], endPoint = [0, 2.3, 4.1], copies = 3, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", solids = [1])");
            builder.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified types\", solids = [1, 3, 5, 7])");
            ScriptExecuteCommand.Instance.Execute(builder.ToString());

            // Four outer solids, each with its hole, make 8 solids. That gives 32 / 4 = 8
            // surfaces, 48 / 4 = 12 curves and 32 / 4 = 8 points per pair.
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 8);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 32);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 48);
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 32);

            GmSolid solid1 = DataCenter.Instance.GmSolids[1];
            // Each outer solid has 4 boundary faces, and that count must stay the same on every
            // translated copy.
            Assert.AreEqual(solid1.OuterBoundary.Faces.Count, 4);
            Assert.AreEqual(solid1.OuterBoundary.FacesOrientations.Count, 4);
            Assert.IsTrue(solid1.HasHoleSolids);
            Assert.AreEqual(solid1.HoleSolids.ElementAt(0).ParentHoleSolid, solid1);

            // The hole link on each copy must point to that copy, not to solid 1.
            GmSolid solid3 = DataCenter.Instance.GmSolids[3];
            Assert.AreEqual(solid3.OuterBoundary.Faces.Count, 4);
            Assert.AreEqual(solid3.OuterBoundary.FacesOrientations.Count, 4);
            Assert.IsTrue(solid3.HasHoleSolids);
            Assert.AreEqual(solid3.HoleSolids.ElementAt(0).ParentHoleSolid, solid3);

            GmSolid solid7 = DataCenter.Instance.GmSolids[7];
            Assert.AreEqual(solid7.OuterBoundary.Faces.Count, 4);
            Assert.AreEqual(solid7.OuterBoundary.FacesOrientations.Count, 4);
            Assert.IsTrue(solid7.HasHoleSolids);
            Assert.AreEqual(solid7.HoleSolids.ElementAt(0).ParentHoleSolid, solid7);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void TrimSurface()
        {
            // The translate, subdivide and delete steps shape pieces of curve whose ids the line
            // calls below refer to. Each id depends on how many entities the earlier lines created
            // or removed, so inserting or reordering a line shifts them.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("circularArc(method = \"CenterStartAngle\", centerPoint = [0, 0, 0], startPoint = [1.5, 0, 0], angleInDegrees = 77.005, anglePoint = [0.3, 1.3, 0], createCircle = \"False\", createCircularSurface = \"True\") # id = 0");
            builder.AppendLine("translate(startPoint = [0, -1.5, -0.5], endPoint = [0, -1.5, 1.5], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", respectLayers = \"True\", curves = [1])");
            builder.AppendLine("translate(startPoint = [0, -0.9, 1.8], endPoint = [0, -0.9, 1.3], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [3])");
            builder.AppendLine("translate(startPoint = [0, -0.8, 0.4], endPoint = [0, -0.8, 0.9], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [1])");
            // Each curvesSubdivide call splits the given curves. The delete that follows removes
            // selected points and pieces, leaving gaps that the lines with ids 27–34 bridge.
            builder.AppendLine("curvesSubdivide(curves = [5, 6], divisions = 6)");
            // deleteHigherEntities = "True" also removes entities built on the deleted curves.
            // This is consistent with only two surfaces remaining at the end.
            builder.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", points = [5, 6, 7, 8], curves = [7, 12, 13, 18])");
            builder.AppendLine("translate(startPoint = [0, -0.6, 0], endPoint = [0, -0.6, 0.3], copies = 0, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [15, 16])");
            builder.AppendLine("translate(startPoint = [0, -0.8, 1.3], endPoint = [0, -0.8, 1.1], copies = 0, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [10, 9])");
            builder.AppendLine("translate(startPoint = [2, 0, 0], endPoint = [2, 0, 0.1], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [15])");
            builder.AppendLine("translate(startPoint = [2, 0, 1], endPoint = [2, 0, 0.9], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [9])");
            builder.AppendLine("curvesSubdivide(curves = [20, 19], divisions = 3)");
            builder.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", points = [23, 24, 25, 26], curves = [21, 23, 24, 26])");
            builder.AppendLine("line(startPoint = 13, endPoint = 18) # id = 27");
            builder.AppendLine("line(startPoint = 17, endPoint = 20) # id = 28");
            builder.AppendLine("line(startPoint = 19, endPoint = 15) # id = 29");
            builder.AppendLine("line(startPoint = 14, endPoint = 9) # id = 30");
            builder.AppendLine("line(startPoint = 10, endPoint = 21) # id = 31");
            builder.AppendLine("line(startPoint = 22, endPoint = 12) # id = 32");
            builder.AppendLine("line(startPoint = 28, endPoint = 30) # id = 33");
            builder.AppendLine("line(startPoint = 27, endPoint = 29) # id = 34");
            // The 14 trim curves are listed in chain order to form the trim boundary on surface 1.
            // surfaceTrim adds the trimmed result as a new surface instead of changing surface 1
            // in place.
            builder.AppendLine("surfaceTrim(surface = 1, trimCurves = [10, 9, 31, 8, 30, 14, 29, 15, 16, 28, 17, 27, 11, 32])");
            ScriptExecuteCommand.Instance.Execute(builder.ToString());
            // Exactly two surfaces are expected: the original circular surface and the new trim
            // surface created from it.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 2);
            GmSurface originSurface = DataCenter.Instance.GmSurfaces[1];
            Assert.AreEqual(originSurface.TrimSurfaces.First(), DataCenter.Instance.GmSurfaces[2]);
            // These checks are to ensure that surfaces are properly trimmed in 'surfaceTrim' command
            GmSurface trimSurface = DataCenter.Instance.GmSurfaces[2];
            // The trim result must be a GmTrimSurface whose BackgroundSurface points back to
            // surface 1. This matches the TrimSurfaces link on surface 1 checked above.
            Assert.IsTrue(trimSurface is GmTrimSurface);
            Assert.AreEqual((trimSurface as GmTrimSurface).BackgroundSurface, originSurface);
            ScriptingCommon.UndoLastAndAsserts(true);
        }
    }
}
