/*
 * Each test starts from TaskInpAndRun.modelScript and appends script lines that edit the task
 * "Task", its "Interval 1" or a new load case. It runs the script and then checks the edited value
 * at one later point: after saveAndOpen, after an interval copy or in the written INP. Every test
 * reads the task back as AmTasks[1]. Because the model is reset before each test, the tests do not
 * depend on one another.
 */
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UnitTests.Serialization;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// Task dialog and load case dialog fields as Save, Open, interval Copy and the INP keep them.
    /// </summary>
    [TestClass]
    public class TaskDialogFields
    {
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        [TestInitialize]
        public void TestInitialize()
        {
            // Resets the model before each test, so AmTasks[1] and the load case ids come only
            // from this test's script.
            CommonUnitTestsClass.TestInitialize(true);
        }

        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        [TestMethod]
        public void ExistingCcsFileAndManualPathTickedWithoutBrowsing_SaveAndOpenKeepTheTask()
        {
            StringBuilder script = TaskInpAndRun.modelScript();
            script.AppendLine(@"taskEdit(name = ""Task"", parameter = ""UseExistingCcsFile"", value = ""True"")");
            // No path is given for either flag, so the test covers flags ticked without a path
            // chosen.
            script.AppendLine(@"taskEdit(name = ""Task"", parameter = ""UseManualCalculateInPath"", value = ""True"")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Settings are read only after saveAndOpen, so the assertion checks what came back
            // rather than what was set.
            SettingsAndMeshParams.saveAndOpen();

            CalculationSettings settings = DataCenter.Instance.AmTasks[1].CalculationSettings;
            Assert.IsTrue(settings.UseExistingCcsFile && settings.UseManualCalculateInPath);
        }

        [TestMethod]
        public void LoadCaseRowSteps_IntervalCopyKeepsThem()
        {
            StringBuilder script = TaskInpAndRun.modelScript();
            script.AppendLine(@"loadCase(name = ""Forces"", loadType = ""Forces"", loadCategory = ""LiveLoad"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Forces"")");
            // The step numbers are a text range, "1-2", stored on the Forces row of Interval 1.
            script.AppendLine(@"intervalLoadCaseEdit(task = ""Task"", interval = ""Interval 1"", loadCase = ""Forces"", parameter = ""StepNumbersText"", value = ""1-2"")");
            // The assertion reads the row from Intervals[1] and expects the same "1-2" text after
            // the copy.
            script.AppendLine(@"intervalCopy(task = ""Task"", interval = ""Interval 1"", newInterval = ""Interval 2"")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual("1-2", DataCenter.Instance.AmTasks[1].Intervals[1].IntervalLoadCases.Single().StepNumbersText);
        }

        [TestMethod]
        public void ManualInpFileName_SaveAndOpenKeepIt()
        {
            StringBuilder script = TaskInpAndRun.modelScript();
            script.AppendLine(@"taskEdit(name = ""Task"", parameter = ""IsManualInpFileName"", value = ""True"")");
            // The name is given without an extension; InpFileName is expected to give "Beam.inp"
            // after save and open.
            script.AppendLine(@"taskEdit(name = ""Task"", parameter = ""InpManualFileNameWithoutExtension"", value = ""Beam"")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            SettingsAndMeshParams.saveAndOpen();

            Assert.AreEqual("Beam.inp", DataCenter.Instance.AmTasks[1].InpFileName);
        }

        [TestMethod]
        public void PrestressingTotal_IsDeletedAfterItsInterval()
        {
            StringBuilder script = TaskInpAndRun.modelScript();
            script.AppendLine(@"loadCase(name = ""Prestress"", loadType = ""Prestressing"", loadCategory = ""Prestressing"")");
            // Total is the application method under test; the INP must then delete this load case
            // after its interval.
            script.AppendLine(@"loadCaseEdit(name = ""Prestress"", parameter = ""ApplicationMethod"", value = ""Total"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Prestress"")");

            // writeInp runs the script and returns the INP text that the assertion searches.
            string inp = TaskInpAndRun.writeInp(script);

            // The id is looked up by name, so the expected line does not depend on how many load
            // cases the model script creates.
            StringAssert.Contains(inp, $"DELETE LOAD CASE {DataCenter.Instance.AmLoadCases.Single(lc => lc.Name == "Prestress").Id};");
        }
    }
}
