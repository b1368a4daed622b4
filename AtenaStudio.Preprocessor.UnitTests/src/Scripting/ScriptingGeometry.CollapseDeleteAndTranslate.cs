/*
 * These tests drive geometry scripting end to end. Each builds script text line by line, runs it
 * through the shared script command and checks counts and links in the shared data store. The
 * first test moves surfaces so that their edges meet, then extrudes them into two solids that
 * share a face. The second extrudes a square into a cube, deletes one point and undoes that
 * delete. The third sets a global mode and makes a grid of copies. All state sits in singletons,
 * and only the first two tests end with the common undo helper.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    public partial class ScriptingGeometry
    {
        [TestMethod]
        public void CollapseLinesAndSurfaces()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [2,-1.9,0], endPoint = [2.2,0,0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.3,-0.8,0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [0.9,-2.3,0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("line(startPoint = [0.2,-0.8,0], endPoint = [0.8,-2.3,0]) # id = 5");
            script.AppendLine("line(startPoint = 6, endPoint = [-0.8,-2.3,0]) # id = 6");
            script.AppendLine("line(startPoint = 7, endPoint = [-1.1,-0.8,0]) # id = 7");
            script.AppendLine("line(startPoint = 8, endPoint = 5) # id = 8");

            script.AppendLine("surfaceByEdges(edges = [4, 1, 2, 3]) # id = 1");
            script.AppendLine("surfaceByEdges(edges = [6, 7, 8, 5]) # id = 2");

            script.AppendLine("translate(startPoint = [-0.5,-1.7,0], endPoint = [-0.4,-1.7,0], copies = 0, collapse = \"True\", extrude = \"False\", surfaces = [2])");
            script.AppendLine("translate(startPoint = [-2.2,-0.6,0], endPoint = [-3.3,-2.2,0], copies = 0, collapse = \"True\", extrude = \"False\", surfaces = [1, 2])");

            // The extrusion vector is (0, 0.5, 1.0). With createSolids set, each of the two
            // surfaces yields one solid, which gives the solid count of 2 checked below.
            script.AppendLine("translate(startPoint = [0,-2.8,0.6], endPoint = [0,-2.3,1.6], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [2, 1])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 12);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 20);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 11);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 2);

            // Curve 3 is expected to belong to both original surfaces and to side face 7, so
            // collapsing must have merged the coincident edges.
            Assert.AreEqual((DataCenter.Instance.GmCurves[3] as GmSimpleCurve).ParentSurfaces.Count(), 3);
            Assert.IsNotNull((DataCenter.Instance.GmCurves[3] as GmSimpleCurve).ParentSurfaces.FirstOrDefault(s=>s.Id==1));
            Assert.IsNotNull((DataCenter.Instance.GmCurves[3] as GmSimpleCurve).ParentSurfaces.FirstOrDefault(s => s.Id == 2));
            Assert.IsNotNull((DataCenter.Instance.GmCurves[3] as GmSimpleCurve).ParentSurfaces.FirstOrDefault(s => s.Id == 7));

            Assert.AreEqual(DataCenter.Instance.GmSurfaces[7].OuterBoundary.Edges.Count, 4);
            Assert.IsNotNull(DataCenter.Instance.GmSurfaces[7].OuterBoundary.Edges.FirstOrDefault(e =>e.Id == 3));
            Assert.IsNotNull(DataCenter.Instance.GmSurfaces[7].OuterBoundary.Edges.FirstOrDefault(e =>e.Id == 16));
            Assert.IsNotNull(DataCenter.Instance.GmSurfaces[7].OuterBoundary.Edges.FirstOrDefault(e =>e.Id == 12));
            Assert.IsNotNull(DataCenter.Instance.GmSurfaces[7].OuterBoundary.Edges.FirstOrDefault(e =>e.Id == 14));

            // Face 7 is expected to be shared by both solids, and each solid's outer boundary is
            // checked for it.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[7].ParentSolids.Count(), 2);
            Assert.IsNotNull(DataCenter.Instance.GmSurfaces[7].ParentSolids.FirstOrDefault(s =>s.Id == 1));
            Assert.IsNotNull(DataCenter.Instance.GmSurfaces[7].ParentSolids.FirstOrDefault(s =>s.Id == 2));

            Assert.IsNotNull(DataCenter.Instance.GmSolids[1].OuterBoundary.Faces.FirstOrDefault(s=>s.Id ==7));
            Assert.IsNotNull(DataCenter.Instance.GmSolids[2].OuterBoundary.Faces.FirstOrDefault(s=>s.Id == 7));

            // Undoes the script and verifies the result through the common helper.
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void DeletePointOfCube()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [0.5, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.5, 0, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");

            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");

            // Points, curves and surface are all extruded by 1 along z from a unit square spanning
            // x 0.5 to 1.5 and y -1 to 0. This gives a cube of 8 points, 12 curves, 6 surfaces and
            // 1 solid.
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 12);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 6);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);

            script.Clear();
            // Point 6 is a vertex of the extruded cube. Deleting it is expected to leave every
            // count as before.
            script.AppendLine("delete(points = [6])");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 12);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 6);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);

            // Undoing the delete must also leave the counts intact before the helper undoes the
            // rest of the script.
            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 12);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 6);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void TranslateGeometryWithMultipleCopies()
        {
            // This global mode is set before the script runs and is not reset in this test.
            ActiveState.AtenaMode = AtenaMode.Gid;

            var script = new StringBuilder();
            // Four vertical lines of height 3.2 stand at the corners of an 8 by 9 rectangle. Their
            // top points get ids 2, 4, 6 and 8.
            script.AppendLine("line(startPoint = [0,0,0], endPoint = [0,0,3.2])");
            script.AppendLine("line(startPoint = [8,0,0], endPoint = [8,0,3.2])");
            script.AppendLine("line(startPoint = [0,9,0], endPoint = [0,9,3.2])");
            script.AppendLine("line(startPoint = [8,9,0], endPoint = [8,9,3.2])");

            // These four lines join the tops in the order 2, 4, 8, 6 to form the loop for the
            // surface.
            script.AppendLine("line(startPoint = 2, endPoint = 4)");
            script.AppendLine("line(startPoint = 4, endPoint = 8)");
            script.AppendLine("line(startPoint = 8, endPoint = 6)");
            script.AppendLine("line(startPoint = 6, endPoint = 2)");

            script.AppendLine("surfaceByEdges(edges = [5, 6, 7, 8])");

            // The vector from point 2 to point 4 is (8, 0, 0), applied with three copies. The next
            // line uses point 2 to point 6, which is (0, 9, 0), with two copies. Its curve ids 10,
            // 12, 18, 20, 26 and 28 come from the first step.
            script.AppendLine("translate(startPoint = 2, endPoint = 4, copies = 3, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [1, 2, 3, 4], surfaces = [1])");
            script.AppendLine("translate(startPoint = 2, endPoint = 6, copies = 2, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", curves = [1, 2, 3, 4, 10, 12, 18, 20, 26, 28], surfaces = [1, 2, 3, 4])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // The combined copies are expected to yield 40 points, 51 curves, 12 surfaces and no
            // solids.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 40);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 51);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 12);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 0);
        }
    }
}
