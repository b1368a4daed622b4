/*
 * These tests drive monitor handling through the scripting interface. Each builds script text,
 * runs it with ScriptExecuteCommand.Instance.Execute, then checks the shared DataCenter
 * collections for the resulting geometry and monitors. They cover monitor creation, editing,
 * assignment to points, curves and solids, deletion and duplicate names. Because DataCenter,
 * MessageCenter and ScriptManager are singletons, the CommonUnitTestsClass hooks run around every
 * test to give it a fresh state. Most tests then hand off to
 * ScriptingCommon.UndoLastAndAsserts(true); the last two instead call a command and a view model
 * directly.
 */
using System;
using System.Text;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
	[TestClass]
	public class ScriptingAmMonitors
	{
		private TestContext testContextInstance;

		public ScriptingAmMonitors()
		{
		}

		public TestContext TestContext { get => testContextInstance; set => testContextInstance = value; }

		#region Additional test attributes

		/// <summary>
		/// Runs once before the first test of the class and delegates the shared setup to
		/// CommonUnitTestsClass.
		/// </summary>
		[ClassInitialize]
		public static void
		TestClassInitialize(TestContext testContext)
		{
			CommonUnitTestsClass.TestClassInitialize();
		}

		[TestCleanup]
		public void TestCleanup()
		{
			CommonUnitTestsClass.TestCleanup();
		}

		/// <summary>
		/// Runs before every test, so the ids expected in each script start from the state
		/// CommonUnitTestsClass prepares rather than from an earlier test's leftovers.
		/// </summary>
		[TestInitialize]
		public void TestInitialize()
		{
			CommonUnitTestsClass.TestInitialize(true);
		}
		#endregion

		[TestMethod]
		public void AssignMonitorsOnPoints()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1.5, 1, 0])" + " # id = 1");
			sb.AppendLine("line(startPoint = 2, endPoint = [-0.5, 1, 0])" + " # id = 2");
			sb.AppendLine("line(startPoint = 3, endPoint = 1)" + " # id = 3");

			// Point 4 sits one unit above point 2 and becomes the apex of a tetrahedron over the
			// triangle.
			sb.AppendLine("point(location = [1.5, 1, 1])" + " # id = 4");

			// The point just made and this line both carry id 4 because points and curves are
			// numbered separately.
			sb.AppendLine("line(startPoint = 1, endPoint = 4)" + " # id = 4");
			sb.AppendLine("line(startPoint = 4, endPoint = 2)" + " # id = 5");
			sb.AppendLine("line(startPoint = 4, endPoint = 3)" + " # id = 6");

			// The four triangular faces below enclose the tetrahedron, so solidBrep can join them
			// into the single solid that the first assertion expects.
			sb.AppendLine("surfaceByEdges(edges = [3, 1, 2])" + " # id = 1");
			sb.AppendLine("surfaceByEdges(edges = [4, 5, 1])" + " # id = 2");
			sb.AppendLine("surfaceByEdges(edges = [5, 2, 6])" + " # id = 3");
			sb.AppendLine("surfaceByEdges(edges = [3, 4, 6])" + " # id = 4");

			sb.AppendLine("solidBrep(surfaces = [2, 3, 1, 4])" + " # id = 1");

			// AutomaticName is switched off before Name is set. After the rename, the remaining
			// edits must address the monitor as "mon", so this order of edits cannot be changed.
			sb.AppendLine("monitor(name = \"Monitor 1\", subjectType = \"Point\")" + " # id = 1");
			sb.AppendLine("monitorEdit(name = \"Monitor 1\", parameter = \"AutomaticName\", value = \"False\")");
			sb.AppendLine("monitorEdit(name = \"Monitor 1\", parameter = \"Name\", value = \"mon\")");
			sb.AppendLine("monitorEdit(name = \"mon\", parameter = \"Description\", value = \"asd\")");
			sb.AppendLine("monitorEdit(name = \"mon\", parameter = \"NearestElement\", value = \"Node\")");
			sb.AppendLine("monitorEdit(name = \"mon\", parameter = \"OutputDataType\", value = \"ExternalForces\")");
			sb.AppendLine("monitorEdit(name = \"mon\", parameter = \"Component1\", value = \"True\")");
			sb.AppendLine("monitorEdit(name = \"mon\", parameter = \"Component4\", value = \"True\")");
			sb.AppendLine("monitorEdit(name = \"mon\", parameter = \"DrawEachIteration\", value = \"True\")");
			// Points 1 and 3 are two of the base vertices.
			sb.AppendLine("monitorToGeometryAssign(name = \"mon\", points = [1, 3])");

			ScriptExecuteCommand.Instance.Execute(sb.ToString());

			Assert.IsTrue(DataCenter.Instance.GmSolids.Count == 1);
			Assert.IsTrue(DataCenter.Instance.AmMonitors.Count == 1);
			// The collection is indexed by monitor id, not by position.
			AmMonitor monitor = DataCenter.Instance.AmMonitors[1];
			Assert.IsTrue(monitor.Name == "mon");
			Assert.IsTrue(monitor.Description == "asd");
			Assert.IsTrue(monitor.NearestElement == NearestElement.Node);
			Assert.IsTrue(monitor.OutputDataType == OutputDataType.ExternalForces);
			Assert.IsTrue(monitor.Component1);
			Assert.IsTrue(monitor.Component4);
			Assert.IsTrue(monitor.DrawEachIteration);
			// Assignment is checked both ways: the monitor lists each point, and each point
			// reports the monitor.
			Assert.IsTrue(monitor.AssignedGeometry.Contains(DataCenter.Instance.GmPoints[1]));
			Assert.IsTrue(DataCenter.Instance.GmPoints[1].HasMonitor(monitor));
			Assert.IsTrue(monitor.AssignedGeometry.Contains(DataCenter.Instance.GmPoints[3]));
			Assert.IsTrue(DataCenter.Instance.GmPoints[3].HasMonitor(monitor));

			ScriptingCommon.UndoLastAndAsserts(true);
		}

		[TestMethod]
		public void AssignMonitorOnSolid()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [1.5, 1, 0])" + " # id = 1");
			sb.AppendLine("line(startPoint = 2, endPoint = [-0.5, 1, 0])" + " # id = 2");
			sb.AppendLine("line(startPoint = 3, endPoint = 1)" + " # id = 3");

			sb.AppendLine("point(location = [1.5, 1, 1])" + " # id = 4");

			sb.AppendLine("line(startPoint = 1, endPoint = 4)" + " # id = 4");
			sb.AppendLine("line(startPoint = 4, endPoint = 2)" + " # id = 5");
			sb.AppendLine("line(startPoint = 4, endPoint = 3)" + " # id = 6");

			sb.AppendLine("surfaceByEdges(edges = [3, 1, 2])" + " # id = 1");
			sb.AppendLine("surfaceByEdges(edges = [4, 5, 1])" + " # id = 2");
			sb.AppendLine("surfaceByEdges(edges = [5, 2, 6])" + " # id = 3");
			sb.AppendLine("surfaceByEdges(edges = [3, 4, 6])" + " # id = 4");

			sb.AppendLine("solidBrep(surfaces = [2, 3, 1, 4])" + " # id = 1");

			sb.AppendLine("monitor(name = \"Monitor 1\", subjectType = \"Solid\")" + " # id = 1)");
			sb.AppendLine("monitorEdit(name = \"Monitor 1\", parameter = \"MathOperation\", value = \"Average\")");
			// A single id is given here without brackets, so a scalar is accepted where a list is
			// also allowed.
			sb.AppendLine("monitorToGeometryAssign(name = \"Monitor 1\", solids = 1)");

			ScriptExecuteCommand.Instance.Execute(sb.ToString());

			Assert.IsTrue(DataCenter.Instance.GmSolids.Count == 1);
			Assert.IsTrue(DataCenter.Instance.AmMonitors.Count == 1);
			AmMonitor monitor = DataCenter.Instance.AmMonitors[1];
			Assert.IsTrue(monitor.Name == "Monitor 1");
			Assert.IsTrue(monitor.MathOperation == MathOperation.Average);
			Assert.IsTrue(monitor.AssignedGeometry.Contains(DataCenter.Instance.GmSolids[1]));
			Assert.IsTrue(DataCenter.Instance.GmSolids[1].HasMonitor(monitor));

			ScriptingCommon.UndoLastAndAsserts(true);
		}

		[TestMethod]
		public void DeleteMonitorsAssignedOnCurves()
		{
			StringBuilder sb = new StringBuilder();

			// The four lines form a unit square in the z = 0 plane with corners (1.5,-1),
			// (0.5,-1), (0.5,0) and (1.5,0), closed by surface 1.
			sb.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [0.5, -1, 0])" + " # id = 1");
			sb.AppendLine("line(startPoint = 2, endPoint = [0.5, 0, 0])" + " # id = 2");
			sb.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0])" + " # id = 3");
			sb.AppendLine("line(startPoint = 4, endPoint = 1)" + " # id = 4");
			sb.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4])" + " # id = 1");

			// One extruded copy moved 1 along z turns the square into a box. That gives 4 + 4 = 8
			// points, 4 bottom + 4 top + 4 vertical = 12 curves, 1 + 1 + 4 = 6 surfaces and 1
			// solid, the counts asserted below.
			sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");

			sb.AppendLine("monitor(name = \"Monitor 1\", subjectType = \"Curve\")" + " # id = 1");

			sb.AppendLine("monitorEdit(name = \"Monitor 1\", parameter = \"Component1\", value = \"True\")");
			sb.AppendLine("monitorEdit(name = \"Monitor 1\", parameter = \"Component2\", value = \"True\")");
			// Curves 1 and 4 are bottom edges; curve 10 exists only because of the extrusion.
			sb.AppendLine("monitorToGeometryAssign(name = \"Monitor 1\", curves = [1, 4, 10])");

			// Deleting by id must also clear the back references held by each assigned curve,
			// which the checks on curves 1, 4 and 10 verify.
			sb.AppendLine("delete(monitors = [1])");

			ScriptExecuteCommand.Instance.Execute(sb.ToString());

			Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
			Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 12);
			Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 6);
			Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);
			Assert.AreEqual(DataCenter.Instance.AmMonitors.Count, 0);
			Assert.IsTrue(DataCenter.Instance.GmCurves[1].AmMonitors.Count() == 0);
			Assert.IsTrue(DataCenter.Instance.GmCurves[4].AmMonitors.Count() == 0);
			Assert.IsTrue(DataCenter.Instance.GmCurves[10].AmMonitors.Count() == 0);

			ScriptingCommon.UndoLastAndAsserts(true);
		}

		[TestMethod]
		public void TryRenameMonitorByExistingName()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("monitor(name = \"Monitor 1\", subjectType = \"Curve\")" + " # id = 1");
			sb.AppendLine("monitor(name = \"Monitor 2\", subjectType = \"Curve\")" + " # id = 2");

			// Renaming to a name already in use is not rejected. Both monitors end up named
			// "Monitor 1" and both are marked invalid instead.
			sb.AppendLine("monitorEdit(name = \"Monitor 2\", parameter = \"AutomaticName\", value = \"False\")");
			sb.AppendLine("monitorEdit(name = \"Monitor 2\", parameter = \"Name\", value = \"Monitor 1\")");

			ScriptExecuteCommand.Instance.Execute(sb.ToString());

			Assert.AreEqual(DataCenter.Instance.AmMonitors.Count, 2);
			Assert.AreEqual(DataCenter.Instance.AmMonitors[1].Name, "Monitor 1");
			Assert.AreEqual(DataCenter.Instance.AmMonitors[2].Name, "Monitor 1");
			Assert.IsFalse(DataCenter.Instance.AmMonitors[1].IsValid);
			Assert.IsFalse(DataCenter.Instance.AmMonitors[2].IsValid);

			ScriptingCommon.UndoLastAndAsserts(true);
		}

		[TestMethod]
		public void TryCreateMonitorWithSameName()
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendLine("monitor(name = \"Monitor 1\", subjectType = \"Curve\")" + " # id = 1");
			// A create with a duplicate name is refused. Only one monitor exists, one warning is
			// posted, and only one command lands in the script history.
			sb.AppendLine("monitor(name = \"Monitor 1\", subjectType = \"Curve\")" + " # id = 2");

			ScriptExecuteCommand.Instance.Execute(sb.ToString());

			Assert.AreEqual(DataCenter.Instance.AmMonitors.Count, 1);
			Assert.AreEqual(DataCenter.Instance.AmMonitors[1].Name, "Monitor 1");
			Assert.IsTrue(MessageCenter.Instance.Messages.Count(m => m.MessageType == MessageType.Warning) == 1);
			Assert.AreEqual(ScriptManager.Instance.ScriptHistory.History.Count, 1);

			ScriptingCommon.UndoLastAndAsserts(true);
		}

		/// <summary>
		/// The monitors table's Show all, then Restore (Esc): the monitor that was visible is
		/// visible again and the hidden one stays hidden.
		/// </summary>
		[TestMethod]
		public void TempShowAllMonitors_ThenRestore_ShowsWhatWasVisible()
		{
			ScriptExecuteCommand.Instance.Execute(
				"monitor(name = \"Top\", subjectType = \"Point\")\n" +
				"monitor(name = \"Edge\", subjectType = \"Curve\")");
			// The visibility flag is set directly on the model object, bypassing the script.
			DataCenter.Instance.AmMonitors.Single(m => m.Name == "Edge").IsVisible = false;
			// The command shows in the window manager's viewports (none here).
			if (PreWindowManager.Instance == null)
				new PreWindowManager(null, null);

			// Show all is requested for every monitor subject, and Escape then restores the
			// visibility saved before the temporary show.
			MonitorsTempShowCommand.Instance.Execute(new Tuple<MonitorSubject, bool>(MonitorSubject.All, true));
			MonitorsTempShowCommand.Instance.Escape();

			Assert.IsTrue(DataCenter.Instance.AmMonitors.Single(m => m.Name == "Top").IsVisible);
			Assert.IsFalse(DataCenter.Instance.AmMonitors.Single(m => m.Name == "Edge").IsVisible);
		}

		/// <summary>
		/// A point monitor at the nearest integration point opened for edit (as Edit opens its
		/// dialog) keeps its quantity, records no edit in the history and writes its data item.
		/// </summary>
		[TestMethod]
		public void EditPointMonitorAtNearestIP_KeepsItsQuantity()
		{
			ScriptExecuteCommand.Instance.Execute(
				"point(location = [0, 0, 0])\n" +
				"monitor(name = \"Gauge\", subjectType = \"Point\")\n" +
				"monitorEdit(name = \"Gauge\", parameter = \"NearestElement\", value = \"IP\")\n" +
				"monitorEdit(name = \"Gauge\", parameter = \"OutputDataType\", value = \"Stress\")\n" +
				"monitorEdit(name = \"Gauge\", parameter = \"Component1\", value = \"True\")\n" +
				"monitorToGeometryAssign(name = \"Gauge\", points = [1])");
			// Single also asserts that exactly one monitor exists.
			AmMonitor monitor = DataCenter.Instance.AmMonitors.Single();
			// The history length is captured before the view model is built, so any edit it
			// records would change the count compared at the end.
			int historyLines = ScriptManager.Instance.ScriptHistory.History.Count;

			// Only the side effects of constructing the view model matter here; the instance
			// itself is discarded.
			new AmMonitorViewModel(monitor);

			Assert.AreEqual(OutputDataType.Stress, monitor.OutputDataType);
			Assert.AreEqual(historyLines, ScriptManager.Instance.ScriptHistory.History.Count);
			// The exported text of the monitor must still contain the stress item line, confirming
			// the quantity survived the view model's construction.
			StringAssert.Contains(monitor.InpString(), "\"STRESS\" ITEM AT 1");
		}
	}
}
