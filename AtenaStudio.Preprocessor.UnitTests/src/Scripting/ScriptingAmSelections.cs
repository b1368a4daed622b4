/*
 * Checks that script text run through ScriptExecuteCommand creates, edits, assigns and deletes
 * selections in the shared DataCenter.Instance. Each test builds a multi-line script with a
 * StringBuilder, executes it as one block, then reads the resulting selections, curves, surfaces
 * and conditions back out of DataCenter. MSTest calls TestInitialize and TestCleanup around every
 * test, and both hand off to CommonUnitTestsClass, so each test starts from the state that helper
 * sets up. The line test also undoes the whole script through ScriptingCommon.UndoLastAndAsserts.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using System;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
  [TestClass]
  public class ScriptingAmSelections
  {
    [ClassInitialize]
    public static void TestClassInitialize(TestContext testContext)
    {
      // Runs once, before the first test of this class.
      CommonUnitTestsClass.TestClassInitialize();
    }


    [TestCleanup()]
    public void TestCleanup()
    {
      // MSTest calls this after each test, whether the test passed or failed.
      CommonUnitTestsClass.TestCleanup();
    }

    [TestInitialize]
    public void TestInitialize()
    {
      // Runs before each test, after the class initializer.
      CommonUnitTestsClass.TestInitialize(true);
    }

    [TestMethod]
    public void CreateSelection_Line()
    {
      StringBuilder sb = new StringBuilder();
      // Each script line ends with a "# id = n" comment, and later commands refer to the entities
      // by those ids. Here curves 1 to 3 are referenced by the assignment at the end of the
      // script.
      sb.AppendLine("line(startPoint = [1.7, -1.1, 0], endPoint = [0.5, -1.8, 0]) # id = 1");
      // From this line on, startPoint is given as a number instead of a coordinate list.
      sb.AppendLine("line(startPoint = 2, endPoint = [-1.3, 0.1, 0]) # id = 2");
      sb.AppendLine("line(startPoint = 3, endPoint = [-0.2, 1.3, 0]) # id = 3");
      sb.AppendLine("selection(selectionType=\"DistanceFromLine\", name = \"Distance from line\") # id = 1");
      sb.AppendLine("selectionEdit(name = \"Distance from line\", parameter = \"SelectionType\", value = \"InsideQuad\")");
      sb.AppendLine("selectionEdit(name = \"Distance from line\", parameter = \"Name\", value = \"Within quad surface\")");
      sb.AppendLine("selectionEdit(name = \"Within quad surface\", parameter = \"SelectionType\", value = \"DistanceFromLine\")");
      sb.AppendLine("selectionEdit(name = \"Within quad surface\", parameter = \"Name\", value = \"Distance from line\")");
      // AutomaticName is turned off before the custom name "Line selection" is set. The asserts
      // expect it to stay false afterwards.
      sb.AppendLine("selectionEdit(name = \"Distance from line\", parameter = \"AutomaticName\", value = \"False\")");
      sb.AppendLine("selectionEdit(name = \"Distance from line\", parameter = \"Name\", value = \"Line selection\")");
      sb.AppendLine("selectionEdit(name = \"Line selection\", parameter = \"Description\", value = \"my description....\")");
      sb.AppendLine("selectionEdit(name = \"Line selection\", parameter = \"Distance\", value = 0.02)");
      sb.AppendLine("selectionEdit(name = \"Line selection\", parameter = \"DistanceUnit\", value = \"dm\")");
      sb.AppendLine("selectionEdit(name = \"Line selection\", parameter = \"OnlyInsideLineSegment\", value = \"False\")");
      sb.AppendLine("selectionToGeometryAssign(name = \"Line selection\", curves = [1, 2, 3])");

      // --------------------
      ScriptExecuteCommand.Instance.Execute(sb.ToString());

      // --------------------
      Assert.AreEqual(DataCenter.Instance.AmSelections.Count, 1);
      // The selection is looked up by the id 1 from the script. With Count equal to 1, this
      // indexer cannot be a zero-based list position.
      var selection = DataCenter.Instance.AmSelections[1];
      Assert.AreEqual(selection.Name, "Line selection");
      Assert.AreEqual(selection.AutomaticName, false);
      Assert.AreEqual(selection.Description, "my description....");
      Assert.AreEqual(selection.Distance, 0.02);
      Assert.AreEqual(selection.DistanceUnit, "dm");
      Assert.AreEqual(selection.OnlyInsideLineSegment, false);
      Assert.IsTrue(selection.AssignedGeometry.Contains(DataCenter.Instance.GmCurves[1]));
      Assert.IsTrue(selection.AssignedGeometry.Contains(DataCenter.Instance.GmCurves[2]));
      Assert.IsTrue(selection.AssignedGeometry.Contains(DataCenter.Instance.GmCurves[3]));
      Assert.AreEqual(DataCenter.Instance.GmCurves[1].AmSelection, selection);
      Assert.AreEqual(DataCenter.Instance.GmCurves[2].AmSelection, selection);
      Assert.AreEqual(DataCenter.Instance.GmCurves[3].AmSelection, selection);

      // --------------------
      ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void CreateSelection_Quad()
    {
      // Unlike CreateSelection_Line, this test adds default items to the DataCenter before the
      // script runs.
      DataHelper.AddDefaultItemsToDataCenter(true);
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("line(startPoint = [1.2, -0.6, 0], endPoint = [0.3, -2.4, 0]) # id = 1");
      sb.AppendLine("line(startPoint = 2, endPoint = [-1.8, 0.4, 0]) # id = 2");
      sb.AppendLine("line(startPoint = 3, endPoint = [0.3, 1, 0]) # id = 3");
      sb.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
      sb.AppendLine("surfaceByEdges(edges = [2, 1, 4, 3]) # id = 1");
      sb.AppendLine("selection(selectionType = \"NearestNode\", name = \"Nearest node\") # id = 1");

      sb.AppendLine("selectionEdit(name = \"Nearest node\", parameter = \"SelectionType\", value = \"InsideQuad\")");
      sb.AppendLine("selectionEdit(name = \"Nearest node\", parameter = \"Name\", value = \"Within quad surface\")");
      sb.AppendLine("selectionToGeometryAssign(name = \"Within quad surface\", surfaces = [1])");
      // The load case name comes from LoadType.BodyForce.GetName() instead of a literal, so the
      // script uses exactly the name that call returns.
      sb.AppendLine($"condition(name = \"Weight\", subjectType = \"Surface\", conditionType = \"Weight\", loadCase = \"{LoadType.BodyForce.GetName()}\")");
      sb.AppendLine("conditionEdit(name = \"Weight\", parameter = \"CanAssignOnlyToSelection\", value = \"True\")");
      sb.AppendLine("conditionEdit(name = \"Weight\", parameter = \"ActivateWeightX\", value = \"True\")");
      sb.AppendLine("conditionEdit(name = \"Weight\", parameter = \"WeightX\", value = 1000000)");
      sb.AppendLine("conditionToGeometryAssign(name = \"Weight\", surfaces = [1])");

      // --------------------
      ScriptExecuteCommand.Instance.Execute(sb.ToString());

      // --------------------
      Assert.AreEqual(DataCenter.Instance.AmSelections.Count, 1);
      var selection = DataCenter.Instance.AmSelections[1];
      Assert.AreEqual(selection.Name, "Within quad surface");
      // AutomaticName stays true here because no edit sets it. Only the type and the name were
      // changed.
      Assert.AreEqual(selection.AutomaticName, true);
      Assert.IsTrue(selection.AssignedGeometry.Contains(DataCenter.Instance.GmSurfaces[1]));
      Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].AmSelection, selection);
      var condition = DataCenter.Instance.AmConditions[1];
      Assert.AreEqual(condition.CanAssignOnlyToSelection, true);
      Assert.IsTrue(condition.AssignedGeometry.Contains(DataCenter.Instance.GmSurfaces[1]));
      // The condition link is two-way: the surface lists the condition, and the condition lists
      // the surface.
      Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].AmConditions.Contains(condition));
    }


    [TestMethod]
    public void DeleteSelection_DistanceFromPlane()
    {
      DataHelper.AddDefaultItemsToDataCenter(true);
      StringBuilder sb = new StringBuilder();
      sb.AppendLine("line(startPoint = [0.7, -1.9, 0], endPoint = [2.4, -1.7, 0]) # id = 1");
      sb.AppendLine("line(startPoint = 2, endPoint = [1, -0.2, 0]) # id = 2");
      sb.AppendLine("line(startPoint = 3, endPoint = [1.3, 0.9, 0]) # id = 3");
      sb.AppendLine("line(startPoint = 4, endPoint = [-0.1, 0.7, 0]) # id = 4");
      sb.AppendLine("line(startPoint = 5, endPoint = [-0.5, 0.4, 0]) # id = 5");
      sb.AppendLine("line(startPoint = 6, endPoint = 1) # id = 6");
      sb.AppendLine("surfaceByEdges(edges = [1, 6, 5, 4, 3, 2]) # id = 1");
      sb.AppendLine("selection(selectionType = \"NearestNode\", name = \"Nearest node\") # id = 1");
      sb.AppendLine("selectionEdit(name = \"Nearest node\", parameter = \"SelectionType\", value = \"DistanceFromPlane\")");
      sb.AppendLine("selectionEdit(name = \"Nearest node\", parameter = \"Name\", value = \"Distance from plane\")");
      sb.AppendLine("selectionEdit(name = \"Distance from plane\", parameter = \"Distance\", value = 0.012)");
      sb.AppendLine("selectionEdit(name = \"Distance from plane\", parameter = \"DistanceUnit\", value = \"dm\")");
      sb.AppendLine("selectionToGeometryAssign(name = \"Distance from plane\", surfaces = [1])");
      sb.AppendLine($"condition(name = \"Weight\", subjectType = \"Surface\", conditionType = \"Weight\", loadCase = \"{LoadType.BodyForce.GetName()}\")");
      sb.AppendLine("conditionEdit(name = \"Weight\", parameter = \"CanAssignOnlyToSelection\", value = \"True\")");
      sb.AppendLine("conditionEdit(name = \"Weight\", parameter = \"ActivateWeightZ\", value = \"True\")");
      sb.AppendLine("conditionEdit(name = \"Weight\", parameter = \"WeightZ\", value = -100000)");
      sb.AppendLine("conditionToGeometryAssign(name = \"Weight\", surfaces = [1])");
      // Only selection 1 is deleted. Both flags are "False", so neither lower nor higher entities
      // are included in the delete.
      sb.AppendLine("delete(deleteLowerEntities = \"False\", deleteHigherEntities = \"False\", selections = [1])");

      // --------------------
      ScriptExecuteCommand.Instance.Execute(sb.ToString());

      // --------------------
      Assert.AreEqual(DataCenter.Instance.AmSelections.Count, 0);
      // The condition still exists at id 1, but once the selection is gone it has no assigned
      // geometry left.
      Assert.IsTrue(DataCenter.Instance.AmConditions[1].AssignedGeometry.Count == 0);
    }
  }
}
