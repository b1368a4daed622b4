using System;
using System.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UserInterface;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.UndoRedo
{
    /// <summary>
    /// Undo and Redo of steps on model entities restore every collection the step saved, so the
    /// steps before them undo in full, and leave the next id free.
    /// </summary>
    [TestClass]
    public class UndoRedoEntities
    {
        // A point held by a support of a load case: geometry saved by a later step saves them too.
        private const string PointWithSupport =
            "point(location = [0, 0, 0])\n" +
            "loadCase(name = \"Supports\", loadType = \"Supports\", loadCategory = \"Undefined\")\n" +
            "condition(name = \"Pin\", subjectType = \"Point\", conditionType = \"Constraint\", loadCase = \"Supports\")\n" +
            "conditionToGeometryAssign(name = \"Pin\", points = [1])\n";

        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext) => CommonUnitTestsClass.TestClassInitialize();

        [TestInitialize()]
        public void TestInitialize() => CommonUnitTestsClass.TestInitialize(true);

        [TestCleanup()]
        public void TestCleanup() => CommonUnitTestsClass.TestCleanup();

        /// <summary>
        /// Layers pane Add selected, then Undo of it and of the step that made the support: the
        /// support and its load case are gone with their history lines.
        /// </summary>
        [TestMethod]
        public void LayerAddSelected_Undo_LeavesNoSupportBehind()
        {
            ScriptExecuteCommand.Instance.Execute(PointWithSupport + "layer(name = \"Layer 2\")");
            // The command refreshes the window manager's layers pane and viewports (none here).
            new PreWindowManager(null, null);
            DataCenter.Instance.GmPoints[1].Select();
            GeometryToLayerAddCommand.Instance.Execute(new Tuple<Layer, bool, bool>(DataCenter.Instance.Layers[2], false, false));

            UndoCommand.Instance.Execute(null);
            UndoCommand.Instance.Execute(null);

            Assert.AreEqual(0, DataCenter.Instance.AmConditions.Count);
            Assert.AreEqual(0, DataCenter.Instance.AmLoadCases.Count);
            Assert.AreEqual(0, ScriptManager.Instance.ScriptHistory.History.Count);
        }

        /// <summary>
        /// A monitor assigned to the supported point saves the support's load case; Undo of the
        /// assignment and of the step before it leave no load case behind.
        /// </summary>
        [TestMethod]
        public void MonitorAssign_Undo_RestoresTheLoadCase()
        {
            ScriptExecuteCommand.Instance.Execute(PointWithSupport + "monitor(name = \"Deflection\", subjectType = \"Point\")");
            new PreWindowManager(null, null);
            // Picked as in the viewport: the command starts, the point is picked, Enter confirms.
            MonitorToGeometryAssignCommand.Instance.Execute(DataCenter.Instance.AmMonitors[1]);
            DataCenter.Instance.GmPoints[1].Select();
            MonitorToGeometryAssignCommand.Instance.Execute(true);
            Assert.AreEqual(1, DataCenter.Instance.AmMonitors[1].AssignedGeometry.Count);

            UndoCommand.Instance.Execute(null);
            UndoCommand.Instance.Execute(null);

            Assert.AreEqual(0, DataCenter.Instance.AmLoadCases.Count);
            Assert.AreEqual(0, DataCenter.Instance.AmConditions.Count);
        }

        /// <summary>
        /// A main-type change replaces the element type under its id; after its Undo and Redo the
        /// next element type is made under a free id.
        /// </summary>
        [TestMethod]
        public void MainTypeChange_UndoRedo_NextCreateWorks()
        {
            ScriptExecuteCommand.Instance.Execute(
                "material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")\n" +
                "materialGeneratorRun(material = \"Reinforcement 1\")\n" +
                "elementType(name = \"Bar 1\", type = \"BarType\", material = \"Reinforcement 1\")\n" +
                "elementType(name = \"Bar 2\", type = \"BarType\", material = \"Reinforcement 1\")");
            ScriptExecuteCommand.Instance.Execute("elementTypeMainTypeChange(name = \"Bar 1\", mainType = \"TendonType\")");

            UndoCommand.Instance.Execute(null);
            Assert.IsFalse(DataCenter.Instance.ElementTypes.ContainsKey(DataCenter.Instance.ElementTypes.NextId));
            RedoCommand.Instance.Execute(null);
            ScriptExecuteCommand.Instance.Execute("elementType(name = \"Bar 3\", type = \"BarType\", material = \"Reinforcement 1\")");

            Assert.AreEqual(3, DataCenter.Instance.ElementTypes.Count);
            Assert.AreEqual("Bar 3", DataCenter.Instance.ElementTypes[3].Name);
        }

        /// <summary>
        /// A spring type puts the spring load case into every interval; its Undo takes it out
        /// again.
        /// </summary>
        [TestMethod]
        public void SpringTypeCreate_Undo_LeavesIntervalsAsBefore()
        {
            ScriptExecuteCommand.Instance.Execute("task(name = \"Task\")\ninterval(task = \"Task\", interval = \"Interval 1\")");
            int loadCasesBefore = DataCenter.Instance.AmTasks[1].Intervals[0].IntervalLoadCases.Count;
            ScriptExecuteCommand.Instance.Execute(
                "material(name = \"Spring1\", prototype = \"Spring\", generator = \"Main\")\n" +
                "elementType(name = \"Spring 1\", type = \"SpringSurfaceType\", material = \"Spring1\")");
            Assert.AreEqual(loadCasesBefore + 1, DataCenter.Instance.AmTasks[1].Intervals[0].IntervalLoadCases.Count);

            UndoCommand.Instance.Execute(null);

            Assert.AreEqual(loadCasesBefore, DataCenter.Instance.AmTasks[1].Intervals[0].IntervalLoadCases.Count);
        }

        /// <summary>
        /// A construction process edited from a script; Undo of that step gives back the value
        /// from before the edit.
        /// </summary>
        [TestMethod]
        public void ConstructionProcessEditByScript_Undo_RestoresTheValue()
        {
            ScriptExecuteCommand.Instance.Execute("constructionProcess(name = \"Printing\")");
            double before = DataCenter.Instance.AmConstructionProcesses[1].Velocity;
            ScriptExecuteCommand.Instance.Execute(FormattableString.Invariant(
                $"constructionProcessEdit(name = \"Printing\", parameter = \"Velocity\", value = {before + 1})"));
            Assert.AreEqual(before + 1, DataCenter.Instance.AmConstructionProcesses[1].Velocity);

            UndoCommand.Instance.Execute(null);

            Assert.AreEqual(before, DataCenter.Instance.AmConstructionProcesses[1].Velocity);
        }
    }
}
