using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.UndoRedo
{
    /// <summary>
    /// The viewport's conditions shown in intervals after their task or interval leaves the model.
    /// </summary>
    [TestClass]
    public class ShownConditionsInIntervals
    {
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Conditions > In intervals with the task ticked (all its intervals, as its check box sets
        /// them), then Undo of the second interval and of the task: the drop the renderer runs
        /// before each redraw leaves only what is still in the model, so its lookups find it.
        /// </summary>
        [TestMethod]
        public void TaskAndIntervalUndone_TheRedrawDropsThemFromTheShownSet()
        {
            ScriptExecuteCommand.Instance.Execute("task(name = \"Task\")\ninterval(task = \"Task\", interval = \"Interval 1\")");
            ScriptExecuteCommand.Instance.Execute("interval(task = \"Task\", interval = \"Interval 2\")");
            AmTask task = DataCenter.Instance.AmTasks.Single();
            int first = task.Intervals.First().Id;
            var settings = new ViewportSettings();
            settings.ShownConditionsInIntervals[task.Id] = task.Intervals.Select(i => i.Id).ToList();

            UndoCommand.Instance.Execute(null);
            settings.DropShownConditionsInIntervalsNotInModel();
            CollectionAssert.AreEqual(new[] { first }, settings.ShownConditionsInIntervals[task.Id]);

            UndoCommand.Instance.Execute(null);
            settings.DropShownConditionsInIntervalsNotInModel();
            Assert.AreEqual(0, settings.ShownConditionsInIntervals.Count);
        }
    }
}
