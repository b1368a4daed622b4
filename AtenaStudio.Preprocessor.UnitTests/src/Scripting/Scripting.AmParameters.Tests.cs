/*
 * Tests that drive the preprocessor through its script language and then inspect the shared
 * DataCenter state. Each scripting test builds a multi-line script with a StringBuilder, runs it
 * in one call to ScriptExecuteCommand.Instance.Execute, asserts on the solution parameter, load
 * case and task collections, and then hands off to ScriptingCommon.UndoLastAndAsserts. Setup and
 * teardown around every test, and once for the class, go through CommonUnitTestsClass. The last
 * test skips scripting and checks the input text that an AmParameters object writes for transport
 * analysis.
 */
using System;
using System.Runtime;
using System.Text;

using Microsoft.VisualStudio.TestTools.UnitTesting;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;


namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    [TestClass]
    public class ScriptingAmParameters
    {
        /// <summary>
        /// Backing field for the TestContext property, which the MSTest runner assigns before each
        /// test; nothing in this class reads it.
        /// </summary>
        private TestContext testContextInstance;
        public ScriptingAmParameters() { }
        public TestContext TestContext
        {
            get { return testContextInstance; }
            set { testContextInstance = value; }
        }

        /// <summary>
        /// Runs once before any test in the class; the runner's context argument is not passed on
        /// to the shared setup.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Runs before each test; the shared helper is called with true here.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        #region Create and edit parameters

        /// <summary>
        /// Creates one parameter set by script, then edits it field by field by name, and checks
        /// that every edit landed on the single resulting object.
        /// </summary>
        [TestMethod]
        public void CreateAndEditAmParameters()
        {
            StringBuilder script = new StringBuilder();

            // Command
            script.AppendLine($"solutionParameters(name = \"Solution parameters 3\") # id = 3");

            // Order matters in the script: commands address the set by its current name, so once
            // the next line renames it, every later edit must use "Solution parameter" or it would
            // not find the set.
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameters 3\", parameter = \"AutomaticName\", value = \"False\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameters 3\", parameter = \"Name\", value = \"Solution parameter\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"Description\", value = \"asd\")");

            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"SolutionMethod\", value = \"ArcLength\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"OptimizationAlgorithm\", value = \"GibbsPoole\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"SolutionMethodSubtype\", value = \"FullNR\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"LinearSolver\", value = \"DCGN\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"NegligibleSizeType\", value = \"Absolute\")");
            // The same field is edited six times in a row; the assertion below expects 0.005, so
            // the edits apply in script order and the last one wins.
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"ConvergenceMainCriteria_2\", value = 0.2)");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"ConvergenceMainCriteria_2\", value = 0.1)");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"ConvergenceMainCriteria_2\", value = 0.05)");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"ConvergenceMainCriteria_2\", value = 0.02)");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"ConvergenceMainCriteria_2\", value = 0.01)");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"ConvergenceMainCriteria_2\", value = 0.005)");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"ArcLengthType\", value = \"NormalUpdate\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"UseLineSearch\", value = \"True\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"UseCustomBreakCriteria\", value = \"True\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"ConvergenceIterCriteria_1\", value = 100000)");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"RepeatNoConvergedStep\", value = \"True\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameter\", parameter = \"UseIterationWithLowestError\", value = \"True\")");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Test name
            Assert.IsTrue(DataCenter.Instance.AmParameters.Count == 1);
            // The trailing "# id = 3" text does not fix the key used here: the only set created is
            // read back at key 1.
            var amParameter = DataCenter.Instance.AmParameters[1];
            Assert.IsFalse(amParameter.AutomaticName);
            Assert.IsTrue(amParameter.Name == "Solution parameter");
            Assert.IsTrue(amParameter.Description == "asd");

            // Test editing 
            Assert.IsTrue(amParameter.SolutionMethod == SolutionMethod.ArcLength);
            Assert.IsTrue(amParameter.OptimizationAlgorithm == OptimizationAlgorithm.GibbsPoole);
            Assert.IsTrue(amParameter.SolutionMethodSubtype == SolutionMethodSubtype.FullNR);
            Assert.IsTrue(amParameter.LinearSolver == LinearSolverType.DCGN);
            Assert.IsTrue(amParameter.NegligibleSizeType == NegligibleSizeType.Absolute);
            Assert.IsTrue(amParameter.ConvergenceMainCriteria_2 == 0.005);
            Assert.IsTrue(amParameter.ArcLengthType == ArcLengthType.NormalUpdate);
            Assert.IsTrue(amParameter.UseLineSearch);
            Assert.IsTrue(amParameter.UseCustomBreakCriteria);
            Assert.IsTrue(amParameter.ConvergenceIterCriteria_1 == 100000);
            Assert.IsTrue(amParameter.RepeatNoConvergedStep);
            Assert.IsTrue(amParameter.UseIterationWithLowestError);

            // Hands the undo of the last script, and its checks, to the shared helper.
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        #endregion

        #region Delete solution parameters

        /// <summary>
        /// Deletes a parameter set that a task interval still uses, together with that task, in one
        /// delete command.
        /// </summary>
        [TestMethod]
        public void DeleteAmParametersUsedInTask()
        {
            StringBuilder script = new StringBuilder();

            // Command
            script.AppendLine($"loadCase(name = \"Body force - LC 1\", loadType = \"BodyForce\", loadCategory = \"DeadLoad\") # id = 1");
            script.AppendLine($"loadCase(name = \"Supports - LC 2\", loadType = \"Supports\", loadCategory = \"Undefined\") # id = 2");
            script.AppendLine($"loadCase(name = \"Forces - LC 3\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 3");

            script.AppendLine($"solutionParameters(name = \"Solution parameters 1\") # id = 1");
            script.AppendLine($"solutionParameters(name = \"Solution parameters 2\") # id = 2");

            script.AppendLine($"task(name = \"Task 1\")");
            script.AppendLine($"interval(task = \"Task 1\", interval = \"Interval 1\")");
            // Binds set 1 to the interval so that it is in use when the delete runs.
            script.AppendLine($"intervalParametersSet(task = \"Task 1\", interval = \"Interval 1\", parameters = \"Solution parameters 1\")");
            // Attaches all three load cases to the interval; the later count of 3 shows that
            // deleting the task leaves them in place.
            script.AppendLine($"intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 1\", loadCases = [\"Body force - LC 1\", \"Supports - LC 2\", \"Forces - LC 3\"])");

            // Both lists are given by key: parameter set 1 and task 1 are removed in the same
            // command.
            script.AppendLine($"delete(solutionParameters = [1], tasks = [1])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Test amLoadCases
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);

            // Test amParameters
            Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 1);
            // Set 2 is still found at key 2 after key 1 is removed, so the remaining entry keeps
            // its key rather than moving down to 1.
            Assert.IsNotNull(DataCenter.Instance.AmParameters[2]);

            // Test tasks
            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 0);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        #endregion

        #region Names

        /// <summary>
        /// Renaming a set to a name that is already taken is accepted rather than refused: both
        /// sets end up with the same name, and the clash shows only as both being marked not valid.
        /// </summary>
        [TestMethod]
        public void TryRenameAmParametersByExistingName()
        {
            StringBuilder script = new StringBuilder();

            script.AppendLine($"solutionParameters(name = \"Solution parameters 3\") # id = 3");
            script.AppendLine($"solutionParameters(name = \"Solution parameters 4\") # id = 4");
            // AutomaticName is turned off before the rename, following the same order as the edit
            // test.
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameters 4\", parameter = \"AutomaticName\", value = \"False\")");
            script.AppendLine($"solutionParametersEdit(name = \"Solution parameters 4\", parameter = \"Name\", value = \"Solution parameters 3\")");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 2);
            Assert.AreEqual(DataCenter.Instance.AmParameters[1].Name, "Solution parameters 3");
            Assert.AreEqual(DataCenter.Instance.AmParameters[2].Name, "Solution parameters 3");

            Assert.IsFalse(DataCenter.Instance.AmParameters[1].IsValid);
            Assert.IsFalse(DataCenter.Instance.AmParameters[2].IsValid);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Creating a second set with an existing name is also accepted; the count is 2, and the
        /// duplicate is reported through IsValid on both sets rather than by refusing the command.
        /// </summary>
        [TestMethod]
        public void TryCreateAmParametersWithSameName()
        {
            StringBuilder script = new StringBuilder();

            script.AppendLine($"solutionParameters(name = \"Solution parameters 3\") # id = 3");
            script.AppendLine($"solutionParameters(name = \"Solution parameters 3\") # id = 4");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 2);
            Assert.AreEqual(DataCenter.Instance.AmParameters[1].Name, "Solution parameters 3");
            Assert.AreEqual(DataCenter.Instance.AmParameters[2].Name, "Solution parameters 3");

            Assert.IsFalse(DataCenter.Instance.AmParameters[1].IsValid);
            Assert.IsFalse(DataCenter.Instance.AmParameters[2].IsValid);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        #endregion

        /// <summary>
        /// Checks that in transport analysis each of the two main convergence criteria is written
        /// under its own label.
        /// </summary>
        [TestMethod]
        public void TransportParameters_WriteEachMainCriterionUnderItsLabel()
        {
            // The analysis type is a global setting on ProjectSettings.Instance, and InpString is
            // called only after it is set to Transport.
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Transport;
            // Distinct values, 0.02 and 0.03, make a swap of the two labels detectable.
            var parameters = new AmParameters { ConvergenceMainCriteria_2 = 0.02, ConvergenceMainCriteria_3 = 0.03 };

            // The object is built directly, so neither the script engine nor DataCenter is
            // involved in this test.
            string inp = parameters.InpString();

            // Criterion 2 is labelled absolute temperature error, criterion 3 relative humidity error.
            StringAssert.Contains(inp, string.Format(System.Globalization.CultureInfo.InvariantCulture, "SET absolute TEMPERATURE Error {0:E}", 0.02));
            // The expected text is built with the same "E" format and invariant culture, so the
            // number must match exactly: for example 0.02 formats as "2.000000E-002" and 0.03 as
            // "3.000000E-002".
            StringAssert.Contains(inp, string.Format(System.Globalization.CultureInfo.InvariantCulture, "SET relative HUMIDITY Error {0:E}", 0.03));
        }
    }
}
