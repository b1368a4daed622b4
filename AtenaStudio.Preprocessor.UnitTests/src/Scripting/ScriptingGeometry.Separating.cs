/*
 * Tests the separate script command, which detaches geometry that is shared between solids,
 * surfaces, curves and 2D interfaces, and also tests undoing interfaces created by
 * Interfaces2dAutoCreateCommand. Each test writes script lines into a StringBuilder and runs them
 * through the ScriptExecuteCommand singleton. It then checks counts and parent links in the
 * collections of the DataCenter singleton. Those collections are indexed by id, not position: a
 * test can read surface 13 while the count is 12. Later script lines refer to points, curves and
 * surfaces by the ids that earlier lines produce, so reordering or removing a line shifts every
 * later reference.
 */
using System.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Text;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    public partial class ScriptingGeometry
    {
        /// <summary>
        /// Two quadrilaterals that share edge 1 are extruded into two solids with a common face,
        /// and then solid 1 is split off from the other.
        /// </summary>
        [TestMethod]
        public void SeparateTwoSolidsWithSharedSurface()
        {
            StringBuilder sb = new StringBuilder();
            // Coordinate lists create new points and plain integers reuse existing point ids. This
            // line makes points 1 and 2, and each following line adds at most one new point.
            sb.AppendLine("line(startPoint = [0.4, -2.2, 0], endPoint = [2.1, -1.8, 0]) # id = 1");
            sb.AppendLine("line(startPoint = 2, endPoint = [1.4, -0.4, 0]) # id = 2");
            sb.AppendLine("line(startPoint = 3, endPoint = [-0.1, -1.1, 0]) # id = 3");
            sb.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            sb.AppendLine("line(startPoint = 1, endPoint = [0.8, -3.7, 0]) # id = 5");
            sb.AppendLine("line(startPoint = 5, endPoint = [2.5, -2.9, 0]) # id = 6");
            sb.AppendLine("line(startPoint = 6, endPoint = 2) # id = 7");
            // Surface 1 (edges 5, 6, 7, 1) and surface 2 (edges 2, 3, 4, 1) both contain edge 1,
            // which is what makes the extruded solids touch.
            sb.AppendLine("surfaceByEdges(edges = [5, 6, 7, 1]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [2, 3, 4, 1]) # id = 2");
            sb.AppendLine("translate(startPoint = [0, -3.6, -0.8], endPoint = [0, -3.6, 1.3], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", respectLayers = \"True\", surfaces = [1, 2])");
            sb.AppendLine("separate(respectLayers = \"True\", solids = [1])");

            ScriptExecuteCommand.Instance.Execute(sb.ToString());

            // The totals equal two hexahedra sharing nothing: 8+8 points, 12+12 edges and 6+6
            // faces.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 16);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 24);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 12);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 2);
            // Surface 13 exists while there are only 12 surfaces, so ids are not reused or
            // compacted after separation.
            GmSurface testSurface = DataCenter.Instance.GmSurfaces[13];
            Assert.AreEqual(testSurface.ParentSolids.Count(), 1);
            Assert.AreEqual(testSurface.ParentSolids.First(), DataCenter.Instance.GmSolids[1]);
            testSurface = DataCenter.Instance.GmSurfaces[11];
            Assert.AreEqual(testSurface.ParentSolids.Count(), 1);
            Assert.AreEqual(testSurface.ParentSolids.First(), DataCenter.Instance.GmSolids[2]);
            // No face may still be shared between the two solids.
            foreach (var surface in DataCenter.Instance.GmSurfaces)
            {
                Assert.AreEqual(surface.ParentSolids.Count(), 1);
            }

            // Every edge of a closed hexahedron borders exactly two of its faces. The cast assumes
            // only simple curves exist here; any other curve type would make it null and throw.
            foreach (var curve in DataCenter.Instance.GmCurves)
            {
                Assert.AreEqual((curve as GmSimpleCurve).ParentSurfaces.Count(), 2);
            }
        }

        /// <summary>
        /// Two quadrilaterals that share no points are tied by a 2D interface between curves 3 and
        /// 5, and the interface is then separated.
        /// </summary>
        [TestMethod]
        public void SeparateInterface2dFromCurves()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("line(startPoint = [1.1, -0.9, 0], endPoint = [0.6, -1.9, 0]) # id = 1");
            sb.AppendLine("line(startPoint = 2, endPoint = [-0.7, -1, 0]) # id = 2");
            sb.AppendLine("line(startPoint = 3, endPoint = [0.4, 0.1, 0]) # id = 3");
            // Closes the first loop from point 1 back to point 4, so curve 3 runs between points 3
            // and 4.
            sb.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            sb.AppendLine("line(startPoint = [-0.9, -0.7, 0], endPoint = [0.3, 0.6, 0]) # id = 5");
            sb.AppendLine("line(startPoint = 6, endPoint = [-1.7, 2, 0]) # id = 6");
            sb.AppendLine("line(startPoint = 7, endPoint = [-2.6, 0.9, 0]) # id = 7");
            // Closes the second loop; curve 5 runs between the new points 5 and 6.
            sb.AppendLine("line(startPoint = 5, endPoint = 8) # id = 8");
            sb.AppendLine("surfaceByEdges(edges = [5, 6, 7, 8]) # id = 2");
            sb.AppendLine("interface2d(curves = [3, 5])");
            sb.AppendLine("separate(interfaces2d = [1])");

            ScriptExecuteCommand.Instance.Execute(sb.ToString());

            // Compared with the 8 points and 8 curves the script builds, separation adds 4 points
            // and 2 curves (ids 9 and 10), while the surfaces stay at 2.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 12);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 10);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 2);
            Assert.AreEqual(DataCenter.Instance.GmInterfaces2d.Count, 1);

            GmInterface2d testInterface = DataCenter.Instance.GmInterfaces2d[1];
            // The two new curves belong only to the interface, not to any surface.
            GmSimpleCurve curve1 = DataCenter.Instance.GmCurves[9] as GmSimpleCurve;
            Assert.AreEqual(curve1.ParentSurfaces.Count(), 0);
            Assert.AreEqual(curve1.ParentInterface, testInterface);
            GmSimpleCurve curve2 = DataCenter.Instance.GmCurves[10] as GmSimpleCurve;
            Assert.AreEqual(curve2.ParentSurfaces.Count(), 0);
            Assert.AreEqual(curve2.ParentInterface, testInterface);
            // The interface's first curve is curve 10 and its second is curve 9, the reverse of
            // their id order.
            Assert.AreEqual(testInterface.FirstCurve, curve2);
            Assert.AreEqual(testInterface.SecondCurve, curve1);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        [TestMethod]
        public void Interfaces2dAutoCreate_UndoRemovesTheInterface()
        {
            // The two surfaces of SeparateInterface2dFromCurves; the interface joins curves 3 and 5.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("line(startPoint = [1.1, -0.9, 0], endPoint = [0.6, -1.9, 0]) # id = 1");
            sb.AppendLine("line(startPoint = 2, endPoint = [-0.7, -1, 0]) # id = 2");
            sb.AppendLine("line(startPoint = 3, endPoint = [0.4, 0.1, 0]) # id = 3");
            sb.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            sb.AppendLine("line(startPoint = [-0.9, -0.7, 0], endPoint = [0.3, 0.6, 0]) # id = 5");
            sb.AppendLine("line(startPoint = 6, endPoint = [-1.7, 2, 0]) # id = 6");
            sb.AppendLine("line(startPoint = 7, endPoint = [-2.6, 0.9, 0]) # id = 7");
            sb.AppendLine("line(startPoint = 5, endPoint = 8) # id = 8");
            sb.AppendLine("surfaceByEdges(edges = [5, 6, 7, 8]) # id = 2");
            ScriptExecuteCommand.Instance.Execute(sb.ToString());

            // Same curve pair as the script test, but queued directly on the command's Pairs list
            // instead of going through interface2d.
            Interfaces2dAutoCreateCommand.Instance.Pairs.Add(new System.Tuple<GmCurve, GmCurve>(DataCenter.Instance.GmCurves[3], DataCenter.Instance.GmCurves[5]));
            Interfaces2dAutoCreateCommand.Instance.Apply();
            // One queued pair yields exactly one interface.
            Assert.AreEqual(1, DataCenter.Instance.GmInterfaces2d.Count);

            // Undo is executed with a null parameter. Returning to zero interfaces shows that
            // Apply recorded an undoable step.
            UndoCommand.Instance.Execute(null);
            Assert.AreEqual(0, DataCenter.Instance.GmInterfaces2d.Count);
        }

        /// <summary>
        /// A solid is extruded from one quadrilateral, a pentagon touching it only at point 3 is
        /// added, and then both the pentagon and a face of the solid are separated.
        /// </summary>
        [TestMethod]
        public void SeparateSurfacesFromSolid()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("line(startPoint = [1.5, -2.6, 0], endPoint = [2.5, -2.4, 0]) # id = 1");
            sb.AppendLine("line(startPoint = 2, endPoint = [1.5, -1, 0]) # id = 2");
            sb.AppendLine("line(startPoint = 3, endPoint = [0.8, -1.5, 0]) # id = 3");
            sb.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            sb.AppendLine("translate(startPoint = [0, 0, -0.4], endPoint = [0, -0.1, 0.7], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");
            // The "# id = 13" label relies on the extrusion having taken curve ids 5 to 12, point
            // ids up to 8 and surface ids 2 to 6. As a result, this line creates point 9 and the
            // pentagon later gets surface id 7.
            sb.AppendLine("line(startPoint = 3, endPoint = [0.9, -0.9, 0]) # id = 13");
            sb.AppendLine("line(startPoint = 9, endPoint = [1, -0.4, 0]) # id = 14");
            sb.AppendLine("line(startPoint = 10, endPoint = [0.5, -0.5, 0]) # id = 15");
            sb.AppendLine("line(startPoint = 11, endPoint = [1.2, 0.4, 0]) # id = 16");
            // Curve 17 returns to point 3, so the pentagon shares only that point with the solid.
            sb.AppendLine("line(startPoint = 3, endPoint = 12) # id = 17");
            sb.AppendLine("surfaceByEdges(edges = [13, 14, 15, 16, 17]) # id = 7");
            // Surface 7 is separated first and surface 4 second. The asserted ids of the new
            // points and curves depend on this order.
            sb.AppendLine("separate(surfaces = [7])");
            sb.AppendLine("separate(surfaces = [4])");

            ScriptExecuteCommand.Instance.Execute(sb.ToString());

            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 17);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 21);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 8);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);

            // After separation, curve 13 starts at the new point 13 instead of the shared point 3,
            // and the back link from the point is checked too.
            GmCurve newCurve = DataCenter.Instance.GmCurves[13];
            Assert.AreEqual(newCurve.StartPoint, DataCenter.Instance.GmPoints[13]);
            Assert.IsTrue(DataCenter.Instance.GmPoints[13].ParentCurves.Contains(newCurve));

            // Surface 8, the only id beyond the scripted ones, is the detached copy and has no
            // parent solid.
            GmSurface newSurface = DataCenter.Instance.GmSurfaces[8];
            Assert.IsTrue(newSurface.ParentSolids.Count() == 0);
            foreach (GmSimpleCurve curve in newSurface.OuterBoundary.Edges)
            {
                Assert.IsTrue(curve.ParentSurfaces.Count() == 1);
                Assert.IsTrue(curve.ParentSurfaces.Contains(newSurface));
            }
            // Each vertex touching exactly two curves means it connects only this surface's own
            // boundary edges and no longer links to the solid.
            foreach (GmPoint point in newSurface.OuterBoundary.Vertices)
            {
                Assert.IsTrue(point.ParentCurves.Count() == 2);
            }

            // Curve 18 runs between two newly created points, and both hold it as a parent.
            GmSimpleCurve newCurve2 = DataCenter.Instance.GmCurves[18] as GmSimpleCurve;
            Assert.AreEqual(newCurve2.StartPoint, DataCenter.Instance.GmPoints[14]);
            Assert.AreEqual(newCurve2.EndPoint, DataCenter.Instance.GmPoints[15]);
            Assert.IsTrue(DataCenter.Instance.GmPoints[14].ParentCurves.Contains(newCurve2));
            Assert.IsTrue(DataCenter.Instance.GmPoints[15].ParentCurves.Contains(newCurve2));

            // Ends, like SeparateInterface2dFromCurves, with the shared undo helper called with
            // true.
            ScriptingCommon.UndoLastAndAsserts(true);

        }
    }
}
