/*
 * Tests that drive the preprocessor through its text scripting: each test builds command lines in
 * a StringBuilder, runs them together through ScriptExecuteCommand.Instance.Execute, and then
 * checks the collections of the shared DataCenter.Instance singleton. The "# id = n" trailers give
 * the id each command is expected to produce, and later lines refer to points, curves and surfaces
 * by those ids, so the counts only hold when the model starts empty. Many tests finish with
 * ScriptingCommon.UndoLastAndAsserts(true) to check that undo leaves the model empty. The tests
 * cover deleting geometry that carries conditions or monitors, creating, swapping and deleting 2D
 * interfaces, creating 3D interfaces, and what GetGeometryToDelete reports when the space type
 * does not change.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    public partial class ScriptingGeometry
    {
        #region Delete geometry with assigned conditions or monitors

        /// <summary>
        /// Deleting surfaces 2 and 6, solid 1 and boundary condition 1 together must remove the
        /// condition from the model and also from surfaces 1 and 3, which keep existing but held
        /// the condition.
        /// </summary>
        [TestMethod]
        public void DeleteSurfacesWithAssignedConditions()
        {
            var script = new StringBuilder();
            // Only this test clears the DataCenter and adds default items itself. The script names
            // the load cases "Body force" and "Forces" without creating them, and the new load
            // case expects id 4, so the script depends on the state this setup leaves.
            DataCenter.Instance.Clear(true, true);
            DataHelper.AddDefaultItemsToDataCenter(true);

            script.AppendLine("line(startPoint = [1, -1, 0], endPoint = [0, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0, 0, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            // The translation vector is end minus start, (0, 0, 0.7). With extrude and
            // createSolids, surface 1 becomes a box, so the model holds 8 points, 12 curves, 6
            // surfaces and 1 solid.
            script.AppendLine("translate(startPoint = [0, 1.3, -0.1], endPoint = [0, 1.3, 0.6], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");
            script.AppendLine("loadCase(name = \"Forces (2)\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 4");
            // The condition is created as a body-force Weight, moved to the "Forces" load case,
            // and then retyped and renamed. Every later line must therefore use the new name "Load
            // force".
            script.AppendLine("condition(name = \"Weight\", subjectType = \"Surface\", conditionType = \"Weight\", loadCase = \"Body force\")");
            script.AppendLine("conditionLoadCaseSet(name = \"Weight\", loadCase = \"Forces\")");
            script.AppendLine("conditionTypeChange(name = \"Weight\", newType = \"LoadForce\", newName = \"Load force\")");
            script.AppendLine("conditionEdit(name = \"Load force\", parameter = \"ActivateForceX\", value = \"True\")");
            script.AppendLine("conditionEdit(name = \"Load force\", parameter = \"ForceX\", value = 1000)");
            // Of the three surfaces, surface 6 is deleted below, while surfaces 1 and 3 survive
            // and are checked for stale links.
            script.AppendLine("conditionToGeometryAssign(name = \"Load force\", surfaces = [1, 3, 6])");
            // The condition is deleted in the same command as the geometry. With
            // deleteLowerEntities False, the points of the deleted curve and surfaces stay.
            script.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", curves = [8], surfaces = [2, 6], solids = [1], boundaryConditions = [1])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            #region Asserts
            // The expected counts are the box minus the listed items: 8 points kept, 12 − 1 = 11
            // curves, 6 − 2 = 4 surfaces and 1 − 1 = 0 solids.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 11);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 4);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 0);

            Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 0);
            // An empty global collection is not enough, because the surviving surfaces must also
            // have dropped their references to the deleted condition.
            Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].AmConditions.Count() == 0);
            Assert.IsTrue(DataCenter.Instance.GmSurfaces[3].AmConditions.Count() == 0);
            #endregion
        }

        /// <summary>
        /// The monitor is assigned to points 1 and 6, and only point 1 is deleted. This checks that
        /// deleting the monitor in the same command also clears it from the surviving point 6.
        /// Unlike the test above, this one does not clear the DataCenter first.
        /// </summary>
        [TestMethod]
        public void DeletePointsWithAssignedMonitors()
        {
            var script = new StringBuilder();

            script.AppendLine("line(startPoint = [1.5, -1.5, 0], endPoint = [0.5, -1.5, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.5, -0.7, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.5, -0.7, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            // The vector is (0, 0, 1), so the extruded box again has 8 points, 12 curves, 6
            // surfaces and 1 solid.
            script.AppendLine("translate(startPoint = [0, -1.9, -0.1], endPoint = [0, -1.9, 0.9], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");
            script.AppendLine("monitor(name = \"Monitor\", subjectType = \"Point\") # id = 1");
            script.AppendLine("monitorEdit(name = \"Monitor\", parameter = \"Component1\", value = \"True\")");
            script.AppendLine("monitorEdit(name = \"Monitor\", parameter = \"Component2\", value = \"True\")");
            script.AppendLine("monitorToGeometryAssign(name = \"Monitor\", points = [1, 6])");
            // Point 1 is deleted together with curves 1 and 4, which end at it by construction,
            // and with further curves and surfaces. With deleteLowerEntities False, the other
            // points of the deleted entities remain.
            script.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"True\", points = [1], curves = [1, 4, 10], surfaces = [1, 3, 6], solids = [1], monitors = [1])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            #region Asserts
            // The counts trace as 8 − 1 = 7 points, 12 − 3 = 9 curves, 6 − 3 = 3 surfaces and no
            // solid.
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 7);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 9);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 3);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 0);

            Assert.AreEqual(DataCenter.Instance.AmMonitors.Count, 0);
            Assert.IsTrue(DataCenter.Instance.GmPoints[6].AmMonitors.Count() == 0);

            // Undo must bring back the monitor too, which is not geometry: the model must be
            // empty afterwards.
            ScriptingCommon.UndoLastAndAsserts(true);
            #endregion
        }
        #endregion
        #region Interfaces (2d)
        /// <summary>
        /// A quadrilateral (surface 1) and a triangle (surface 2) share only curve 4. Placing a 2D
        /// interface on that curve creates a duplicate curve on two new points.
        /// </summary>
        [TestMethod]
        public void CreateInterface2dFromCurveToDuplicate()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1.7, -1.9, 0], endPoint = [0.6, -2.1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.4, 0.1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.7, 0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("line(startPoint = 1, endPoint = [3.4, -0.8, 0]) # id = 5");
            script.AppendLine("line(startPoint = 5, endPoint = 4) # id = 6");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("surfaceByEdges(edges = [5, 6, 4]) # id = 2");

            // The curves argument is given here as a single id rather than a list.
            script.AppendLine("interface2d(curves = 4)");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            #region Asserts
            // Before the interface there were 5 points and 6 curves. The interface adds 2 points
            // and 1 curve, which gives 7 of each.
            Assert.IsTrue(DataCenter.Instance.GmPoints.Count == 7);
            Assert.IsTrue(DataCenter.Instance.GmCurves.Count == 7);
            Assert.IsTrue(DataCenter.Instance.GmSurfaces.Count == 2);

            Assert.IsTrue(DataCenter.Instance.GmInterfaces2d.Count == 1);
            // The curve looked up with 7 is the duplicate: both of its ends are the new points 6
            // and 7, not points 4 and 1 of curve 4.
            GmCurve lastCurve = DataCenter.Instance.GmCurves[7];
            Assert.IsTrue(lastCurve.StartPoint.Id == 6);
            Assert.IsTrue(lastCurve.EndPoint.Id == 7);

            ScriptingCommon.UndoLastAndAsserts(true);
            #endregion
        }

        /// <summary>
        /// The same shared-curve geometry gets an interface, which is then deleted on its own. With
        /// both delete flags False, the request touches neither the curves nor the surfaces.
        /// </summary>
        [TestMethod]
        public void DeleteInterface2dBetweenCurveAndDuplicatedCurve()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1.7, -1.9, 0], endPoint = [0.6, -2.1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.4, 0.1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.7, 0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("line(startPoint = 1, endPoint = [3.4, -0.8, 0]) # id = 5");
            script.AppendLine("line(startPoint = 5, endPoint = 4) # id = 6");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("surfaceByEdges(edges = [5, 6, 4]) # id = 2");

            script.AppendLine("interface2d(curves = 4)");

            script.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"False\", interfaces2d = [1])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            #region Asserts
            Assert.IsTrue(DataCenter.Instance.GmInterfaces2d.Count == 0);

            ScriptingCommon.UndoLastAndAsserts(true);
            #endregion
        }

        /// <summary>
        /// Curve 4 belongs to interface 1. The asserts expect the delete request to leave both the
        /// interface and all 7 curves in place, so the curve is not removed while the interface
        /// holds it.
        /// </summary>
        [TestMethod]
        public void TryToDeleteCurveOfInterface2d()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1.7, -1.9, 0], endPoint = [0.6, -2.1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.4, 0.1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.7, 0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("line(startPoint = 1, endPoint = [3.4, -0.8, 0]) # id = 5");
            script.AppendLine("line(startPoint = 5, endPoint = 4) # id = 6");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("surfaceByEdges(edges = [5, 6, 4]) # id = 2");

            script.AppendLine("interface2d(curves = 4)");

            script.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"False\", curves = [4])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            #region Asserts
            Assert.AreEqual(DataCenter.Instance.GmInterfaces2d.Count, 1);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 7);

            ScriptingCommon.UndoLastAndAsserts(true);
            #endregion
        }

        /// <summary>
        /// An interfaces2dAuto history line replays in a 3D project, whose geometry kinds list the
        /// 2d interface: curve 3 of one surface and curve 5 of the other get one interface.
        /// </summary>
        [TestMethod]
        public void ReplayInterfaces2dAuto()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1.1, -0.9, 0], endPoint = [0.6, -1.9, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [-0.7, -1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [0.4, 0.1, 0]) # id = 3");
            script.AppendLine("line(startPoint = 1, endPoint = 4) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("line(startPoint = [-0.9, -0.7, 0], endPoint = [0.3, 0.6, 0]) # id = 5");
            script.AppendLine("line(startPoint = 6, endPoint = [-1.7, 2, 0]) # id = 6");
            script.AppendLine("line(startPoint = 7, endPoint = [-2.6, 0.9, 0]) # id = 7");
            script.AppendLine("line(startPoint = 5, endPoint = 8) # id = 8");
            script.AppendLine("surfaceByEdges(edges = [5, 6, 7, 8]) # id = 2");
            // Each inner pair in curvePairs names one curve from each surface. One pair gives
            // exactly one interface, as the assert expects.
            script.AppendLine("interfaces2dAuto(curvePairs = [[3, 5]])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(1, DataCenter.Instance.GmInterfaces2d.Count);
        }

        /// <summary>
        /// Separating surface 2 gives it curve 7, a copy of the shared curve 4 on two new points.
        /// After a swap both curves of the interface still belong to it, so collapsing them
        /// leaves the two sides apart: the 7 points and 7 curves stay.
        /// </summary>
        [TestMethod]
        public void SwapInterface2dThenCollapse()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1.7, -1.9, 0], endPoint = [0.6, -2.1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.4, 0.1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.7, 0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("line(startPoint = 1, endPoint = [3.4, -0.8, 0]) # id = 5");
            script.AppendLine("line(startPoint = 5, endPoint = 4) # id = 6");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("surfaceByEdges(edges = [5, 6, 4]) # id = 2");
            // After separate, the model holds the 5 original points and 6 curves plus the 2 points
            // and curve 7 that separate adds, which gives the 7 and 7 checked at the end.
            script.AppendLine("separate(surfaces = [2])");
            script.AppendLine("interface2d(curves = [4, 7])");
            script.AppendLine("interfaces2dSwap(interfaces2d = [1])");
            script.AppendLine("collapse(curves = [4, 7])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(7, DataCenter.Instance.GmPoints.Count);
            Assert.AreEqual(7, DataCenter.Instance.GmCurves.Count);
            Assert.AreEqual(1, DataCenter.Instance.GmInterfaces2d.Count);
        }

        /// <summary>
        /// A curve set as the first curve of an interface with crossLink gets that interface as
        /// its parent.
        /// </summary>
        [TestMethod]
        public void SetFirstCurveOfInterface2dLinksNewCurve()
        {
            // The interface is built by script, but the first curve is then set by a direct call,
            // so no script command or undo step covers that change.
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1.7, -1.9, 0], endPoint = [0.6, -2.1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.4, 0.1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.7, 0.5, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("line(startPoint = 1, endPoint = [3.4, -0.8, 0]) # id = 5");
            script.AppendLine("line(startPoint = 5, endPoint = 4) # id = 6");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("surfaceByEdges(edges = [5, 6, 4]) # id = 2");
            script.AppendLine("interface2d(curves = 4)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            GmInterface2d interface2d = DataCenter.Instance.GmInterfaces2d[1];
            // The cast throws InvalidCastException if curve 1 is not a GmSimpleCurve, and a thrown
            // exception fails the test.
            var curve = (GmSimpleCurve)DataCenter.Instance.GmCurves[1];
            interface2d.SetFirstCurve(curve, true);

            // Both directions of the link are checked: the interface points to the curve, and the
            // curve points back to the interface.
            Assert.AreSame(curve, interface2d.FirstCurve);
            Assert.AreSame(interface2d, curve.ParentInterface);
        }

        #endregion
        #region Interfaces (3d)

        /// <summary>
        /// Two quadrilaterals that share curve 1 are extruded by (0, 0, 1) into two solids, and a
        /// 3D interface is then placed on surface 8. The interface adds a copy of that surface that
        /// belongs to no solid.
        /// </summary>
        [TestMethod]
        public void CreateInterface3dWithDuplicatingEdges()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1.5, -1.7, 0], endPoint = [0.4, -1.9, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0.8, -1, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1.8, -0.8, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("line(startPoint = 1, endPoint = [1.2, -2.3, 0]) # id = 5");
            script.AppendLine("line(startPoint = 5, endPoint = [0.3, -2.5, 0]) # id = 6");
            script.AppendLine("line(startPoint = 6, endPoint = 2) # id = 7");
            script.AppendLine("surfaceByEdges(edges = [6, 7, 1, 5]) # id = 1");
            script.AppendLine("surfaceByEdges(edges = [2, 3, 4, 1]) # id = 2");

            // All 6 points, 7 curves and 2 surfaces are listed explicitly. Extrusion yields 12
            // points, 7 + 7 + 6 = 20 curves and 2 + 2 + 7 = 11 surfaces.
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"False\", createSurfaces = \"True\", createSolids = \"True\", points = [3, 4, 2, 1, 5, 6], curves = [3, 2, 4, 1, 5, 6, 7], surfaces = [2, 1])");
            script.AppendLine("interface3d(surfaces = 8)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            #region Asserts
            Assert.AreEqual(DataCenter.Instance.GmInterfaces3d.Count, 1);
            // The 20 curves and 11 surfaces grow by four curves and one surface, the copy added by
            // the interface.
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 24);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 12);
            var intSurf = DataCenter.Instance.GmSurfaces[8];
            var duplWithInt = DataCenter.Instance.GmSurfaces.Last();
            Assert.AreEqual(duplWithInt.ParentSolids.Count(), 0);
            Assert.AreEqual(intSurf.ParentSolids.Count(), 1);

            // NextId − 1 is taken as the id most recently handed out. The copy's outer boundary
            // must contain the newest curve and the newest point, which shows that the copy was
            // built on new edges and vertices.
            int lastCurveId = DataCenter.Instance.GmCurves.NextId - 1;
            int lastPointId = DataCenter.Instance.GmPoints.NextId - 1;
            var lastCurve = duplWithInt.OuterBoundary.Edges.FirstOrDefault(e => e.Id == lastCurveId);
            var lastPoint = duplWithInt.OuterBoundary.Vertices.FirstOrDefault(v => v.Id == lastPointId);
            Assert.IsTrue(lastCurve != null);
            Assert.IsTrue(lastPoint != null);
            ScriptingCommon.UndoLastAndAsserts(true);
            #endregion
        }

        /// <summary>
        /// Six surfaces bound a hexahedral hull with no solid. A translated copy of all six is
        /// made, and interfaces are declared between surface pairs.
        /// </summary>
        [TestMethod]
        public void CreateInterfaces3dBetweenTwoSurfaces()
        {
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1, -1.5, 0], endPoint = [2, -1.5, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [2, 0, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = [2.2, -1.4, 0.3], endPoint = [2.3, 0.1, 0.3]) # id = 4");
            script.AppendLine("line(startPoint = 6, endPoint = [1.3, 0, 0.3]) # id = 5");
            script.AppendLine("line(startPoint = 7, endPoint = [1.2, -1.5, 0.3]) # id = 6");
            script.AppendLine("line(startPoint = 5, endPoint = 8) # id = 7");
            // Surface 1 is the face at z = 0.3, surfaces 2 to 5 are the side faces and surface 6
            // is the face at z = 0. Their copies receive ids 7 to 12.
            script.AppendLine("surfaceByEdges(edges = [4, 5, 6, 7]) # id = 1");

            script.AppendLine("line(startPoint = 4, endPoint = 7) # id = 8");
            script.AppendLine("line(startPoint = 1, endPoint = 4) # id = 9");
            script.AppendLine("line(startPoint = 8, endPoint = 1) # id = 10");
            script.AppendLine("line(startPoint = 2, endPoint = 5) # id = 11");
            script.AppendLine("line(startPoint = 6, endPoint = 3) # id = 12");

            script.AppendLine("surfaceByEdges(edges = [7, 1, 10, 11]) # id = 2");
            script.AppendLine("surfaceByEdges(edges = [2, 4, 11, 12]) # id = 3");
            script.AppendLine("surfaceByEdges(edges = [3, 5, 8, 12]) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [8, 6, 9, 10]) # id = 5");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 9]) # id = 6");

            // The offset is end minus start, (−2.8, 3.5, 0). With extrude False, only surface
            // copies are made, and no side surfaces or solids.
            script.AppendLine("translate(startPoint = [-0.1, -2.1, 0.3], endPoint = [-2.9, 1.4, 0.3], copies = 1, collapse = \"True\", extrude = \"False\", respectLayers = \"True\", surfaces = [1, 2, 3, 4, 5, 6])");

            // The order of the ids in the list decides FirstSurface and SecondSurface, as the
            // asserts below check for both interfaces.
            script.AppendLine("interface3d(surfaces = [5, 12])");
            script.AppendLine("interface3d(surfaces = [1, 9])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            #region Asserts
            Assert.AreEqual(DataCenter.Instance.GmInterfaces3d.Count, 2);
            var int1 = DataCenter.Instance.GmInterfaces3d[1];
            var int2 = DataCenter.Instance.GmInterfaces3d[2];
            Assert.AreEqual(int1.FirstSurface, DataCenter.Instance.GmSurfaces[5]);
            Assert.AreEqual(int1.SecondSurface, DataCenter.Instance.GmSurfaces[12]);
            Assert.AreEqual(int2.FirstSurface, DataCenter.Instance.GmSurfaces[1]);
            Assert.AreEqual(int2.SecondSurface, DataCenter.Instance.GmSurfaces[9]);
            ScriptingCommon.UndoLastAndAsserts(true);
            #endregion
        }

        /// <summary>
        /// A change that stays in 3D (only the analysis type changes) marks no solid for deletion.
        /// </summary>
        [TestMethod]
        public void SpaceTypeStaying3d_MarksNoSolidToDelete()
        {
            // The unit-square extrusion gives exactly one solid. GetGeometryToDelete called with
            // Atena3D for both arguments must report zero solids, although one exists.
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1, -1, 0], endPoint = [0, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0, 0, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"True\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", surfaces = [1])");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(1, DataCenter.Instance.GmSolids.Count);
            Assert.AreEqual(0, EntitiesDeleteHelper_New.GetGeometryToDelete(SpaceType.Atena3D, SpaceType.Atena3D).SolidsCount);
        }

        /// <summary>
        /// A change that stays in 2D (only the analysis type changes) marks no 2D interface for
        /// deletion.
        /// </summary>
        [TestMethod]
        public void SpaceTypeStaying2d_MarksNoInterface2dToDelete()
        {
            // A quadrilateral and a triangle share curve 4, which receives the single 2D
            // interface. GetGeometryToDelete called with Atena2D for both arguments must then
            // report zero 2D interfaces.
            var script = new StringBuilder();
            script.AppendLine("line(startPoint = [1, -1, 0], endPoint = [0, -1, 0]) # id = 1");
            script.AppendLine("line(startPoint = 2, endPoint = [0, 0, 0]) # id = 2");
            script.AppendLine("line(startPoint = 3, endPoint = [1, 0, 0]) # id = 3");
            script.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            script.AppendLine("line(startPoint = 1, endPoint = [2, 0, 0]) # id = 5");
            script.AppendLine("line(startPoint = 5, endPoint = 4) # id = 6");
            script.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            script.AppendLine("surfaceByEdges(edges = [5, 6, 4]) # id = 2");
            script.AppendLine("interface2d(curves = 4)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(1, DataCenter.Instance.GmInterfaces2d.Count);
            Assert.AreEqual(0, EntitiesDeleteHelper_New.GetGeometryToDelete(SpaceType.Atena2D, SpaceType.Atena2D).Interfaces2dCount);
        }

        #endregion
    }
}
