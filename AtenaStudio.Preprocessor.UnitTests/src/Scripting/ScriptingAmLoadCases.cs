/*
 * Checks, through the command-line script interface, how analytic-model load cases are created,
 * edited, renamed and deleted, and what that does to conditions, geometry links and task
 * intervals. Each test builds a multi-line script in a StringBuilder and runs it with one call to
 * ScriptExecuteCommand.Instance.Execute. It then reads the result from the DataCenter.Instance
 * collections, and in one case also from MessageCenter and ScriptManager. These are shared
 * singletons, so the MSTest hooks pass setup and teardown to CommonUnitTestsClass around every
 * test. Each test ends by calling ScriptingCommon.UndoLastAndAsserts(true) on the state its script
 * left.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    /// <summary>
    /// Class verify tests of AM works in CLI mode
    /// This class is using for scripting functionality and verification of creating AM in commands
    /// </summary>
    [TestClass]
    public class ScriptingAmLoadCases
    {
        #region testContext
        /// <summary>
        /// Backing store for the TestContext property, which MSTest assigns; nothing in this class
        /// reads it.
        /// </summary>
        private TestContext testContextInstance;

        /// <summary>
        /// Empty constructor; setup for each test happens in TestInitialize, because MSTest creates
        /// a new instance of the class for every test method.
        /// </summary>
        public ScriptingAmLoadCases()
        {
        }

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get
            {
                return testContextInstance;
            }
            set
            {
                testContextInstance = value;
            }
        }
        #endregion

        #region TestInitialize/TestCleanup/TestClassInitialize
        /// <summary>
        /// Runs once before any test in this class and hands class-wide setup to
        /// CommonUnitTestsClass; the testContext argument is not used.
        /// </summary>
        [ClassInitialize]
        static public void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs after every test, so the state a test changed in the shared singletons goes to
        /// CommonUnitTestsClass.TestCleanup before the next test starts.
        /// </summary>
        [TestCleanup()]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Runs before every test; the asserts below depend on the state
        /// CommonUnitTestsClass.TestInitialize(true) prepares, for example that a load case created
        /// first is read back at key 1.
        /// </summary>
        [TestInitialize()]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }
        #endregion

        #region tests

        /// <summary>
        /// Creates one load case and drives every editable parameter through loadCaseEdit, then
        /// checks only the final values, so the intermediate edits must not leave anything behind.
        /// </summary>
        [TestMethod]
        public void CreateAndEditAmLoadCase()
        {
            StringBuilder commandText = new();
            commandText.AppendLine("loadCase(name = \"Body force - LC 1\", loadType = \"BodyForce\", loadCategory = \"DeadLoad\") # id = 1");
            // AutomaticName is switched off before the Name edit; the solution-parameter scripts
            // in later tests follow the same order before renaming.
            commandText.AppendLine("loadCaseEdit(name = \"Body force - LC 1\", parameter = \"AutomaticName\", value = \"False\")");
            commandText.AppendLine("loadCaseEdit(name = \"Body force - LC 1\", parameter = \"Name\", value = \"testName\")");
            // From here on the case is addressed by its new name, so these lines only find it if
            // the rename on the previous line took effect.
            commandText.AppendLine("loadCaseEdit(name = \"testName\", parameter = \"Description\", value = \"desc desc\")");
            // LoadType and LoadCategory go back and forth: first Supports with Undefined, then a
            // switch to Wind and back to Undefined, then Forces with LiveLoad. Only the last pair
            // is asserted.
            commandText.AppendLine("loadCaseEdit(name = \"testName\", parameter = \"LoadType\", value = \"Supports\")");
            commandText.AppendLine("loadCaseEdit(name = \"testName\", parameter = \"LoadCategory\", value = \"Undefined\")");
            commandText.AppendLine("loadCaseEdit(name = \"testName\", parameter = \"LoadCategory\", value = \"Wind\")");
            commandText.AppendLine("loadCaseEdit(name = \"testName\", parameter = \"LoadCategory\", value = \"Undefined\")");
            commandText.AppendLine("loadCaseEdit(name = \"testName\", parameter = \"LoadType\", value = \"Forces\")");
            commandText.AppendLine("loadCaseEdit(name = \"testName\", parameter = \"LoadCategory\", value = \"LiveLoad\")");
            // The multiplier is passed as a bare number, while the flag and enum values are passed
            // as quoted strings.
            commandText.AppendLine("loadCaseEdit(name = \"testName\", parameter = \"Multiplier\", value = 2.3)");

            // One Execute call runs all eleven lines in order, so each edit sees the state left by
            // the one before it.
            ScriptExecuteCommand.Instance.Execute(commandText.ToString());

            Assert.IsTrue(DataCenter.Instance.AmLoadCases.Count == 1);
            // The single load case, created by the first line, is read back at key 1.
            AmLoadCase amLoadCase = DataCenter.Instance.AmLoadCases[1];

            Assert.IsFalse(amLoadCase.AutomaticName);
            Assert.IsTrue(amLoadCase.Name == "testName");
            Assert.IsTrue(amLoadCase.Description == "desc desc");
            Assert.IsTrue(amLoadCase.LoadType == LoadType.Forces);
            Assert.IsTrue(amLoadCase.LoadCategory == LoadCategory.LiveLoad);
            // An exact == on a double holds only if the scripted 2.3 is converted to the same
            // double as the C# literal.
            Assert.IsTrue(amLoadCase.Multiplier == 2.3);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Builds a unit box by extruding a square and attaches one condition to each of two load
        /// cases. It then deletes the first load case and checks that its condition and geometry
        /// links go with it, while the other case keeps its condition.
        /// </summary>
        [TestMethod]
        public void DeleteLoadCaseWithConditions()
        {
            StringBuilder commandText = new();
            commandText.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [0.5, -1, 0]) # id = 1");
            commandText.AppendLine("line(startPoint = 2, endPoint = [0.5, 0, 0]) # id = 2");
            commandText.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
            commandText.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            commandText.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            // Extruding the square one unit along +z with createSurfaces and createSolids set
            // produces surface 3 and curves 6, 7 and 11, which the conditions are assigned to
            // below.
            commandText.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, " +
                "collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", " +
                "createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            // The trailing id remarks say 4 and 5, but delete(loadCases = [1]) and the asserts use
            // keys 1 and 2 for these two cases.
            commandText.AppendLine("loadCase(name = \"Forces - LC 4\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 4");
            commandText.AppendLine("loadCase(name = \"Forces - LC 5\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 5");
            // The second case is renamed and retyped to Supports with Undefined before the
            // constraint condition refers to it by the new name "Supports - LC 5".
            commandText.AppendLine("loadCaseEdit(name = \"Forces - LC 5\", parameter = \"Name\", value = \"Supports - LC 5\")");
            commandText.AppendLine("loadCaseEdit(name = \"Supports - LC 5\", parameter = \"LoadType\", value = \"Supports\")");
            commandText.AppendLine("loadCaseEdit(name = \"Supports - LC 5\", parameter = \"LoadCategory\", value = \"Undefined\")");
            // The force condition belongs to the first load case and sits on surfaces 1 and 3. The
            // constraint condition below belongs to the second case and sits on curves 6, 7 and
            // 11, so deleting the first case should touch only the surfaces.
            commandText.AppendLine("condition(name = \"Load force - BC 1\", subjectType = \"Surface\", conditionType = \"LoadForce\", loadCase = \"Forces - LC 4\")");
            commandText.AppendLine("conditionEdit(name = \"Load force - BC 1\", parameter = \"ForceX\", value = 1)");
            commandText.AppendLine("conditionToGeometryAssign(name = \"Load force - BC 1\", surfaces = [1, 3])");
            commandText.AppendLine("condition(name = \"Constraint - BC 3\", subjectType = \"Curve\", conditionType = \"Constraint\", loadCase = " +
                "\"Supports - LC 5\")");
            commandText.AppendLine("conditionEdit(name = \"Constraint - BC 3\", parameter = \"ActivateConstraintZ\", value = \"False\")");
            commandText.AppendLine("conditionToGeometryAssign(name = \"Constraint - BC 3\", curves = [6, 7, 11])");
            // Deletes only the first load case, "Forces - LC 4".
            commandText.AppendLine("delete(loadCases = [1])");

            ScriptExecuteCommand.Instance.Execute(commandText.ToString());

            // One load case and one condition remain, both at key 2, and the remaining condition
            // still points at the remaining case.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 1);
            Assert.IsNotNull(DataCenter.Instance.AmLoadCases[2]);
            Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 1);
            Assert.IsNotNull(DataCenter.Instance.AmConditions[2]);
            Assert.IsTrue(DataCenter.Instance.AmLoadCases[2].AllConditions.Count() == 1);
            Assert.IsTrue(DataCenter.Instance.AmConditions[2].LoadCase == DataCenter.Instance.AmLoadCases[2]);

            // Surfaces 1 and 3 lose the force condition along with its load case.
            Assert.IsTrue(DataCenter.Instance.GmSurfaces[1].AmConditions.Count() == 0);
            Assert.IsTrue(DataCenter.Instance.GmSurfaces[3].AmConditions.Count() == 0);

            // Each of the three curves still lists the constraint condition as its first entry.
            Assert.IsTrue(DataCenter.Instance.GmCurves[6].AmConditions.ElementAt(0) == DataCenter.Instance.AmConditions[2]);
            Assert.IsTrue(DataCenter.Instance.GmCurves[7].AmConditions.ElementAt(0) == DataCenter.Instance.AmConditions[2]);
            Assert.IsTrue(DataCenter.Instance.GmCurves[11].AmConditions.ElementAt(0) == DataCenter.Instance.AmConditions[2]);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Sets up three load cases, two solution-parameter sets and a task with two intervals. The
        /// first load case goes into both intervals and is then deleted.
        /// </summary>
        [TestMethod]
        public void DeleteLoadCaseDependentOnInterval()
        {
            StringBuilder commandText = new();
            commandText.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [0.5, -1, 0]) # id = 1");
            commandText.AppendLine("line(startPoint = 2, endPoint = [0.5, 0, 0]) # id = 2");
            commandText.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
            commandText.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            commandText.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            commandText.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, " +
                "collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", " +
                "createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            commandText.AppendLine("loadCase(name = \"Body force - LC 1\", loadType = \"BodyForce\", loadCategory = \"DeadLoad\") # id = 1");
            commandText.AppendLine("loadCase(name = \"Supports - LC 2\", loadType = \"Supports\", loadCategory = \"Undefined\") # id = 2");
            // Each parameter set gets AutomaticName off and a short name, because the
            // intervalParametersSet lines refer to the sets by the names NR and AL.
            commandText.AppendLine("solutionParameters(name = \"Solution parameters 1\") # id = 1");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 1\", parameter = \"AutomaticName\", value = \"False\")");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 1\", parameter = \"Name\", value = \"NR\")");
            commandText.AppendLine("solutionParameters(name = \"Solution parameters 2\") # id = 2");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 2\", parameter = \"AutomaticName\", value = \"False\")");
            // Only the second set changes its SolutionMethod, to ArcLength.
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 2\", parameter = \"SolutionMethod\", " +
                "value = \"ArcLength\")");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 2\", parameter = \"Name\", value = \"AL\")");
            // The third load case is created after the parameter sets and is never put into an
            // interval.
            commandText.AppendLine("loadCase(name = \"Forces - LC 3\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 3");
            commandText.AppendLine("task(name = \"Task 1\")");
            commandText.AppendLine("interval(task = \"Task 1\", interval = \"Interval 1\")");
            commandText.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 1\", parameters = \"NR\")");
            // Interval 2 first gets NR, then a StartTime of 1, and is then switched to AL.
            commandText.AppendLine("interval(task = \"Task 1\", interval = \"Interval 2\")");
            commandText.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 2\", parameters = \"NR\")");
            commandText.AppendLine("intervalEdit(task = \"Task 1\", interval = \"Interval 2\", parameter = \"StartTime\", value = 1)");
            commandText.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 2\", parameters = \"AL\")");
            // Interval 2 gets the first load case before Interval 1 does, yet the asserts still
            // expect Intervals[0] to be the interval with Id 1. Only Interval 2 also gets the
            // Supports case.
            commandText.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 2\", loadCases = \"Body force - LC 1\")");
            commandText.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 1\", loadCases = \"Body force - LC 1\")");
            commandText.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 2\", loadCases = \"Supports - LC 2\")");
            // Deletes the first load case, which both intervals use.
            commandText.AppendLine("delete(loadCases = [1])");

            ScriptExecuteCommand.Instance.Execute(commandText.ToString());

            // The asserts expect all three load cases, the task and both parameter sets to remain
            // after the delete line.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);
            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
            Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 2);
            Assert.IsNotNull(DataCenter.Instance.AmLoadCases[2]);
            Assert.IsNotNull(DataCenter.Instance.AmLoadCases[3]);
            AmTask AmTask = DataCenter.Instance.AmTasks[1];
            Assert.IsTrue(AmTask.Intervals.Count == 2);
            AmInterval interval = AmTask.Intervals[0];
            Assert.IsTrue(interval.Id == 1);
            // Interval 1 is expected to hold exactly one entry, and that entry points at the load
            // case at key 1.
            Assert.IsTrue(interval.IntervalLoadCases.Count == 1);
            Assert.IsTrue(interval.IntervalLoadCases[0].LoadCase == DataCenter.Instance.AmLoadCases[1]);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Same setup as the previous test, but it deletes the second load case, which only
        /// Interval 2 uses.
        /// </summary>
        [TestMethod]
        public void DeleteLoadCaseFromInterval()
        {
            StringBuilder commandText = new();
            commandText.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [0.5, -1, 0]) # id = 1");
            commandText.AppendLine("line(startPoint = 2, endPoint = [0.5, 0, 0]) # id = 2");
            commandText.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
            commandText.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            commandText.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            commandText.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, " +
                "collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", " +
                "createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            commandText.AppendLine("loadCase(name = \"Body force - LC 1\", loadType = \"BodyForce\", loadCategory = \"DeadLoad\") # id = 1");
            commandText.AppendLine("loadCase(name = \"Supports - LC 2\", loadType = \"Supports\", loadCategory = \"Undefined\") # id = 2");
            commandText.AppendLine("solutionParameters(name = \"Solution parameters 1\") # id = 1");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 1\", parameter = \"AutomaticName\", value = \"False\")");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 1\", parameter = \"Name\", value = \"NR\")");
            commandText.AppendLine("solutionParameters(name = \"Solution parameters 2\") # id = 2");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 2\", parameter = \"AutomaticName\", value = \"False\")");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 2\", parameter = \"SolutionMethod\", " +
                "value = \"ArcLength\")");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 2\", parameter = \"Name\", value = \"AL\")");
            commandText.AppendLine("loadCase(name = \"Forces - LC 3\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 3");
            commandText.AppendLine("task(name = \"Task 1\")");
            commandText.AppendLine("interval(task = \"Task 1\", interval = \"Interval 1\")");
            commandText.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 1\", parameters = \"NR\")");
            commandText.AppendLine("interval(task = \"Task 1\", interval = \"Interval 2\")");
            commandText.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 2\", parameters = \"NR\")");
            commandText.AppendLine("intervalEdit(task = \"Task 1\", interval = \"Interval 2\", parameter = \"StartTime\", value = 1)");
            commandText.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 2\", parameters = \"AL\")");
            commandText.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 2\", loadCases = \"Body force - LC 1\")");
            commandText.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 1\", loadCases = \"Body force - LC 1\")");
            commandText.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 2\", loadCases = \"Supports - LC 2\")");
            // Deletes the Supports case, which is listed in Interval 2 after the first load case.
            commandText.AppendLine("delete(loadCases = [2])");

            ScriptExecuteCommand.Instance.Execute(commandText.ToString());

            // The asserts expect three load cases, one task and two parameter sets to remain after
            // the delete line.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);
            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
            Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 2);
            Assert.IsNotNull(DataCenter.Instance.AmLoadCases[1]);
            Assert.IsNotNull(DataCenter.Instance.AmLoadCases[3]);
            AmTask AmTask = DataCenter.Instance.AmTasks[1];
            Assert.IsTrue(AmTask.Intervals.Count == 2);
            AmInterval interval = AmTask.Intervals[0];
            Assert.IsTrue(interval.Id == 1);
            Assert.IsTrue(interval.IntervalLoadCases.Count == 1);
            Assert.IsTrue(interval.IntervalLoadCases[0].LoadCase == DataCenter.Instance.AmLoadCases[1]);
            // Interval 2 is expected to keep two entries, and the first of them still points at
            // the load case at key 1.
            AmInterval interval2 = AmTask.Intervals[1];
            Assert.IsTrue(interval2.Id == 2);
            Assert.IsTrue(interval2.IntervalLoadCases.Count == 2);
            Assert.IsTrue(interval2.IntervalLoadCases[0].LoadCase == DataCenter.Instance.AmLoadCases[1]);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Same setup, except the Supports case goes into Interval 1 instead of Interval 2, and
        /// both cases used by the intervals are deleted in one command.
        /// </summary>
        [TestMethod]
        public void DeleteLoadCasesCausingDeleteTask()
        {
            StringBuilder commandText = new();
            commandText.AppendLine("line(startPoint = [1.5, -1, 0], endPoint = [0.5, -1, 0]) # id = 1");
            commandText.AppendLine("line(startPoint = 2, endPoint = [0.5, 0, 0]) # id = 2");
            commandText.AppendLine("line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
            commandText.AppendLine("line(startPoint = 4, endPoint = 1) # id = 4");
            commandText.AppendLine("surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
            commandText.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, " +
                "collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", " +
                "createSolids = \"True\", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
            commandText.AppendLine("loadCase(name = \"Body force - LC 1\", loadType = \"BodyForce\", loadCategory = \"DeadLoad\") # id = 1");
            commandText.AppendLine("loadCase(name = \"Supports - LC 2\", loadType = \"Supports\", loadCategory = \"Undefined\") # id = 2");
            commandText.AppendLine("solutionParameters(name = \"Solution parameters 1\") # id = 1");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 1\", parameter = \"AutomaticName\", value = \"False\")");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 1\", parameter = \"Name\", value = \"NR\")");
            commandText.AppendLine("solutionParameters(name = \"Solution parameters 2\") # id = 2");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 2\", parameter = \"AutomaticName\", value = \"False\")");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 2\", parameter = \"SolutionMethod\", " +
                "value = \"ArcLength\")");
            commandText.AppendLine("solutionParametersEdit(name = \"Solution parameters 2\", parameter = \"Name\", value = \"AL\")");
            commandText.AppendLine("loadCase(name = \"Forces - LC 3\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 3");
            commandText.AppendLine("task(name = \"Task 1\")");
            commandText.AppendLine("interval(task = \"Task 1\", interval = \"Interval 1\")");
            commandText.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 1\", parameters = \"NR\")");
            commandText.AppendLine("interval(task = \"Task 1\", interval = \"Interval 2\")");
            commandText.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 2\", parameters = \"NR\")");
            commandText.AppendLine("intervalEdit(task = \"Task 1\", interval = \"Interval 2\", parameter = \"StartTime\", value = 1)");
            commandText.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 2\", parameters = \"AL\")");
            commandText.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 2\", loadCases = \"Body force - LC 1\")");
            commandText.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 1\", loadCases = \"Body force - LC 1\")");
            // Interval 1 now holds both the first and second load cases, while Interval 2 holds
            // only the first.
            commandText.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Interval 1\", loadCases = \"Supports - LC 2\")");
            // Deletes load cases 1 and 2 together.
            commandText.AppendLine("delete(loadCases = [1, 2])");

            ScriptExecuteCommand.Instance.Execute(commandText.ToString());

            // The asserts expect three load cases, one task and two parameter sets afterwards.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);
            Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
            Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 2);
            Assert.IsNotNull(DataCenter.Instance.AmLoadCases[3]);
            // The third case was never added to an interval, so it is expected to have no interval
            // entries.
            Assert.IsTrue(DataCenter.Instance.AmLoadCases[3].IntervalLoadCases.Count() == 0);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Renames a second load case to the first one's name. The rename is expected to be
        /// accepted, leaving both cases with the same name and IsValid false on both.
        /// </summary>
        [TestMethod]
        public void TryRenameLoadCaseByExistingName()
        {
            StringBuilder commandText = new();
            commandText.AppendLine("loadCase(name = \"Forces - LC 4\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 4");
            commandText.AppendLine("loadCase(name = \"Forces - LC 5\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 5");
            commandText.AppendLine("loadCaseEdit(name = \"Forces - LC 5\", parameter = \"AutomaticName\", value = \"False\")");
            // AutomaticName is turned off on the previous line before this name clash is created.
            commandText.AppendLine("loadCaseEdit(name = \"Forces - LC 5\", parameter = \"Name\", value = \"Forces - LC 4\")");

            ScriptExecuteCommand.Instance.Execute(commandText.ToString());

            // Both cases are read back at keys 1 and 2, although the remarks say 4 and 5.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 2);
            Assert.AreEqual(DataCenter.Instance.AmLoadCases[1].Name, "Forces - LC 4");
            Assert.AreEqual(DataCenter.Instance.AmLoadCases[2].Name, "Forces - LC 4");
            Assert.IsFalse(DataCenter.Instance.AmLoadCases[1].IsValid);
            Assert.IsFalse(DataCenter.Instance.AmLoadCases[2].IsValid);

            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// Creating a second load case with a name already in use is expected to be rejected, so no
        /// duplicate is produced.
        /// </summary>
        [TestMethod]
        public void TryCreateLoadCaseWithSameName()
        {
            StringBuilder commandText = new();
            commandText.AppendLine("loadCase(name = \"Forces - LC 4\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 4");
            commandText.AppendLine("loadCase(name = \"Forces - LC 4\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 5");

            ScriptExecuteCommand.Instance.Execute(commandText.ToString());

            // Only the first case exists, and it keeps its name.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 1);
            Assert.AreEqual(DataCenter.Instance.AmLoadCases[1].Name, "Forces - LC 4");
            // This counts every error message in MessageCenter, so the expected value of one holds
            // only if no error is left over from before this script.
            Assert.IsTrue(MessageCenter.Instance.Messages.Count(m => m.MessageType == MessageType.Error) == 1);
            // The script history holds a single entry after two lines ran, so the rejected line is
            // not recorded.
            Assert.AreEqual(ScriptManager.Instance.ScriptHistory.History.Count, 1);

            // Runs on a history that holds only the accepted loadCase line.
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        #endregion

    }
}
