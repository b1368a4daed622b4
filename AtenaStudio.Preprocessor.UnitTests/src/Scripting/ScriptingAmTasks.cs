/*
 * Unit tests that run text scripts through the preprocessor's script interpreter and then check
 * the analytic-model state that results: solution parameters, load cases, tasks, intervals and
 * regressions. Most tests build a script line by line in a StringBuilder, pass it to
 * ScriptExecuteCommand.Instance.Execute, and then read the outcome from the DataCenter,
 * MessageCenter and ScriptManager singletons. Because that state is shared through singletons, the
 * per-test initialize and cleanup hooks from CommonUnitTestsClass run around every test. The first
 * group of tests ends with ScriptingCommon.UndoLastAndAsserts(true). The later tests set interval
 * properties directly, or deserialize an interval load case from XML, to check increments,
 * validity and saving.
 */
#pragma warning disable 1587

namespace AtenaStudio.Preprocessor.UnitTests.Scripting;

using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Preprocessor.Commands;
using Preprocessor.Data.AnalyticModel;
using Preprocessor.Data.Scripting;
using Preprocessor.Data.Storage;
using Preprocessor.Messaging;
using Common;

/// <summary> Tests script interpreter execution.</summary>    
[TestClass]
public class ScriptingAmTasks
{
    /// <summary>
    /// Backing field for TestContext; the MSTest runner assigns it through the public property
    /// before each test runs.
    /// </summary>
    private TestContext testContextInstance;

    /// <summary>
    ///Gets or sets the test context which provides information about and functionality for the current test run.
    ///</summary>
    public TestContext TestContext
    {
        get => this.testContextInstance;
        set => this.testContextInstance = value;
    }
    
    /// <summary>
    /// Runs once before any test in the class; MSTest requires the method to be static and to take
    /// a TestContext, even though only the shared setup is called here.
    /// </summary>
    [ClassInitialize]
    public static void TestClassInitialize(TestContext testContext)
    {
        CommonUnitTestsClass.TestClassInitialize();
    }

    /// <summary>
    /// Runs after every test, so state a test leaves in the shared singletons is handed to the
    /// common cleanup before the next test starts.
    /// </summary>
    [TestCleanup]
    public void TestCleanup()
    {
        CommonUnitTestsClass.TestCleanup();
    }

    /// <summary>
    /// Runs before every test and calls the shared per-test setup with true, so each script starts
    /// from the state that setup leaves.
    /// </summary>
    [TestInitialize]
    public void TestInitialize()
    {
        CommonUnitTestsClass.TestInitialize(true);
    }
    
    [TestMethod]
    public void CreateAndEditMoreIntervals()
    {
        // Creates three intervals, reorders them with up and down moves, and re-edits their start
        // times, then gives each interval a different load case. The asserts look intervals up by
        // name rather than by position, so they hold whatever order the moves leave behind.
        StringBuilder script = new StringBuilder();

        // The trailing "# id = n" text gives the id each object is expected to get; the asserts
        // below use those ids as keys into the DataCenter collections.
        script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"") # id = 1");
        script.AppendLine(@"loadCase(name = ""Body force - LC 1"", loadType = ""BodyForce"", loadCategory = ""DeadLoad"") # id = 1");
        script.AppendLine(@"loadCase(name = ""Supports - LC 2"", loadType = ""Supports"", loadCategory = ""Undefined"") # id = 2");
        script.AppendLine(@"loadCase(name = ""Forces - LC 3"", loadType = ""Forces"", loadCategory = ""LiveLoad"") # id = 3");
        script.AppendLine(@"task(name = ""Task 1"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 2"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 2"", parameters = ""Newton-Raphson"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2"", parameter = ""StartTime"", value = 1)");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 3"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 3"", parameters = ""Newton-Raphson"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 3"", parameter = ""StartTime"", value = 2)");
        script.AppendLine(@"intervalUpMove(task = ""Task 1"", interval = ""Interval 3"")"); //3-2-1
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 3"", parameter = ""StartTime"", value = 1)");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2"", parameter = ""StartTime"", value = 2)");
        script.AppendLine(@"intervalDownMove(task = ""Task 1"", interval = ""Interval 1"")"); //2-1-3
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 3"", parameter = ""StartTime"", value = 0)");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 1"", parameter = ""StartTime"", value = 1)");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 3"", loadCases = ""Body force - LC 1"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 1"", loadCases = ""Supports - LC 2"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 2"", loadCases = ""Forces - LC 3"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 1"", parameter = ""IsActive"", value = ""False"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2"", parameter = ""StartTime"", value = 1)");

        // The whole multi-line script runs in one call; the asserts below only see the state after
        // its last line.
        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 1);
        Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);
        Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);

        // AmTasks is indexed by id rather than by position, and DeleteMoreTasks relies on this
        // when it reads AmTasks[3] from a collection whose Count is 1.
        var task1 = DataCenter.Instance.AmTasks[1];
        Assert.AreEqual(task1.Intervals.Count, 3);
        var int1 = task1.Intervals.FirstOrDefault(i => i.Name == "Interval 1");
        Assert.IsNotNull(int1);

        // Interval 1 was switched off by the IsActive edit near the end of the script, which
        // passes the flag as the string "False".
        Assert.IsFalse(int1.IsActive);

        Assert.IsTrue(int1.IntervalLoadCases.Count == 1);
        // All three intervals were given the single "Newton-Raphson" set, id 1, so each of them is
        // compared with AmParameters[1].
        Assert.AreEqual(int1.Parameters, DataCenter.Instance.AmParameters[1]);
        // Trace: the script added "Supports - LC 2" to Interval 1, so its only entry points at
        // load case id 2. Interval 2 got "Forces - LC 3" (id 3), and Interval 3 got "Body force -
        // LC 1" (id 1).
        Assert.AreEqual(int1.IntervalLoadCases[0].LoadCase, DataCenter.Instance.AmLoadCases[2]);

        var int2 = task1.Intervals.FirstOrDefault(i => i.Name == "Interval 2");
        Assert.IsNotNull(int2);
        // Interval 2's start time was set to 1, then 2, then back to 1 by the last script line, so
        // only that final edit should count.
        Assert.IsTrue(int2.StartTime == 1.0);
        Assert.AreEqual(int2.Parameters, DataCenter.Instance.AmParameters[1]);
        Assert.AreEqual(int2.IntervalLoadCases[0].LoadCase, DataCenter.Instance.AmLoadCases[3]);

        var int3 = task1.Intervals.FirstOrDefault(i => i.Name == "Interval 3");
        Assert.IsNotNull(int3);
        // Interval 3 went from 2 to 1 to 0, and 0 is its final value.
        Assert.IsTrue(int3.StartTime == 0.0);
        Assert.AreEqual(int3.Parameters, DataCenter.Instance.AmParameters[1]);
        Assert.AreEqual(int3.IntervalLoadCases[0].LoadCase, DataCenter.Instance.AmLoadCases[1]);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void CopyAndRenameIntervalsAndSetParameters()
    {
        // Checks that copying an interval carries its load cases and parameter set, and that later
        // edits to the source do not reach a copy that has already been made.
        StringBuilder script = new StringBuilder();

        script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"") # id = 1");
        script.AppendLine(@"loadCase(name = ""Body force - LC 1"", loadType = ""BodyForce"", loadCategory = ""DeadLoad"") # id = 1");
        script.AppendLine(@"loadCase(name = ""Supports - LC 2"", loadType = ""Supports"", loadCategory = ""Undefined"") # id = 2");
        script.AppendLine(@"loadCase(name = ""Forces - LC 3"", loadType = ""Forces"", loadCategory = ""LiveLoad"") # id = 3");
        script.AppendLine(@"solutionParameters(name = ""Solution parameters 2"") # id = 2");
        // AutomaticName is switched off before the Name edit, and every later line refers to this
        // set by its new name, "Arc-length".
        script.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""AutomaticName"", value = ""False"")");
        script.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""Name"", value = ""Arc-length"")");
        script.AppendLine(@"solutionParametersEdit(name = ""Arc-length"", parameter = ""SolutionMethod"", value = ""ArcLength"")");
        script.AppendLine(@"task(name = ""Task 1"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
        // The list form adds three load cases in one line, and the order given is the order
        // asserted below, at indexes 0, 1 and 2.
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 1"", loadCases = [""Body force - LC 1"", ""Supports - LC 2"", ""Forces - LC 3""])");
        // Interval 1 ends up on Arc-length (id 2), and both copies are taken after this line.
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""Arc-length"")");
        script.AppendLine(@"intervalCopy(task = ""Task 1"", interval = ""Interval 1"", newInterval = ""Interval 2 (copy of #1)"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2 (copy of #1)"", parameter = ""StartTime"", value = 1)");
        // This copy is taken before Interval 2 is switched back to Newton-Raphson, so Interval 3
        // keeps Arc-length.
        script.AppendLine(@"intervalCopy(task = ""Task 1"", interval = ""Interval 2 (copy of #1)"", newInterval = ""Interval 3 (copy of #2)"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 3 (copy of #2)"", parameter = ""StartTime"", value = 2)");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 2 (copy of #1)"", parameters = ""Newton-Raphson"")");
        // The rename lets the asserts find this interval as "Interval 2". Interval 3 keeps its
        // "(copy of #2)" name.
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2 (copy of #1)"", parameter = ""Name"", value = ""Interval 2"")");
        
        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 2);
        Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);
        Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);

        var task1 = DataCenter.Instance.AmTasks[1];
        Assert.AreEqual(task1.Intervals.Count, 3);
        var int1 = task1.Intervals.FirstOrDefault(i => i.Name == "Interval 1");
        Assert.IsNotNull(int1);
        // Interval 1 keeps load cases 1, 2 and 3 in the order they were added, and its start time
        // stays at the default 0.
        Assert.AreEqual(int1.IntervalLoadCases[0].LoadCase, DataCenter.Instance.AmLoadCases[1]);
        Assert.AreEqual(int1.IntervalLoadCases[1].LoadCase, DataCenter.Instance.AmLoadCases[2]);
        Assert.AreEqual(int1.IntervalLoadCases[2].LoadCase, DataCenter.Instance.AmLoadCases[3]);
        Assert.AreEqual(int1.Parameters, DataCenter.Instance.AmParameters[2]);
        Assert.IsTrue(int1.StartTime == 0.0);

        var int2 = task1.Intervals.FirstOrDefault(i => i.Name == "Interval 2");
        Assert.IsNotNull(int2);
        Assert.AreEqual(int2.IntervalLoadCases[0].LoadCase, DataCenter.Instance.AmLoadCases[1]);
        Assert.AreEqual(int2.IntervalLoadCases[1].LoadCase, DataCenter.Instance.AmLoadCases[2]);
        Assert.AreEqual(int2.IntervalLoadCases[2].LoadCase, DataCenter.Instance.AmLoadCases[3]);
        // Only Interval 2 was reset to Newton-Raphson (id 1), after it had been copied.
        Assert.AreEqual(int2.Parameters, DataCenter.Instance.AmParameters[1]);
        Assert.IsTrue(int2.StartTime == 1.0);

        // Interval 3 is looked up under the name it was created with, because nothing renamed it.
        var int3 = task1.Intervals.FirstOrDefault(i => i.Name == "Interval 3 (copy of #2)");
        Assert.IsNotNull(int3);
        Assert.IsTrue(int3.StartTime == 2.0);
        Assert.AreEqual(int3.IntervalLoadCases[0].LoadCase, DataCenter.Instance.AmLoadCases[1]);
        Assert.AreEqual(int3.IntervalLoadCases[1].LoadCase, DataCenter.Instance.AmLoadCases[2]);
        Assert.AreEqual(int3.IntervalLoadCases[2].LoadCase, DataCenter.Instance.AmLoadCases[3]);
        Assert.AreEqual(int3.Parameters, DataCenter.Instance.AmParameters[2]);
        Assert.IsTrue(int3.StartTime == 2);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void ChangeIntervalLoadCases()
    {
        // Adds, edits and deletes load case entries inside intervals, then checks their order,
        // IsActive flags and multipliers.
        StringBuilder script = new StringBuilder();

        script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"") # id = 1");
        script.AppendLine(@"loadCase(name = ""Body force - LC 1"", loadType = ""BodyForce"", loadCategory = ""DeadLoad"") # id = 1");
        script.AppendLine(@"loadCase(name = ""Supports - LC 2"", loadType = ""Supports"", loadCategory = ""Undefined"") # id = 2");
        script.AppendLine(@"loadCase(name = ""Forces - LC 3"", loadType = ""Forces"", loadCategory = ""LiveLoad"") # id = 3");
        script.AppendLine(@"task(name = ""Task 1"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 2"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 2"", parameters = ""Newton-Raphson"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2"", parameter = ""StartTime"", value = 1)");
        // Interval 2 receives LC 2 and then LC 3, and Interval 1 receives LC 1, so each interval
        // keeps its own list of entries.
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 2"", loadCases = ""Supports - LC 2"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 2"", loadCases = ""Forces - LC 3"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 1"", loadCases = ""Body force - LC 1"")");
        script.AppendLine(@"intervalLoadCaseEdit(task = ""Task 1"", interval = ""Interval 2"", loadCase = ""Supports - LC 2"", parameter = ""IsActive"", value = ""False"")");
        script.AppendLine(@"intervalLoadCaseEdit(task = ""Task 1"", interval = ""Interval 2"", loadCase = ""Forces - LC 3"", parameter = ""IsActive"", value = ""False"")");
        // LC 3 is switched off and then on again, so the later edit decides its final IsActive
        // value.
        script.AppendLine(@"intervalLoadCaseEdit(task = ""Task 1"", interval = ""Interval 2"", loadCase = ""Forces - LC 3"", parameter = ""IsActive"", value = ""True"")");
        script.AppendLine(@"intervalLoadCaseEdit(task = ""Task 1"", interval = ""Interval 2"", loadCase = ""Supports - LC 2"", parameter = ""Multiplier"", value = 2)");
        script.AppendLine(@"intervalLoadCaseEdit(task = ""Task 1"", interval = ""Interval 1"", loadCase = ""Body force - LC 1"", parameter = ""Multiplier"", value = 3)");
        // LC 1 is appended to Interval 2 after LC 2 and LC 3. The delete on the next line removes
        // LC 3, which leaves Interval 2 with [LC 2, LC 1].
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 2"", loadCases = ""Body force - LC 1"")");
        script.AppendLine(@"intervalLoadCaseDelete(task = ""Task 1"", interval = ""Interval 2"", loadCase = ""Forces - LC 3"")");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 1);
        Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);
        Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);

        var task1 = DataCenter.Instance.AmTasks[1];
        Assert.AreEqual(task1.Intervals.Count, 2);
        // Positional access here relies on Interval 1 (start 0) preceding Interval 2 (start 1) in
        // the Intervals list.
        var int1 = task1.Intervals[0];
        Assert.AreEqual(int1.IntervalLoadCases.Count, 1);
        Assert.AreEqual(int1.IntervalLoadCases[0].LoadCase, DataCenter.Instance.AmLoadCases[1]);
        // The Multiplier edit with value 3 applies only to Interval 1's entry; LC 1 in Interval 2
        // is a separate entry.
        Assert.AreEqual(int1.IntervalLoadCases[0].Multiplier, 3);
        var int2 = task1.Intervals[1];
        Assert.AreEqual(int2.IntervalLoadCases.Count, 2);
        var lc2 = int2.IntervalLoadCases[0];
        // LC 2 in Interval 2 keeps the IsActive False and Multiplier 2 edits.
        Assert.IsFalse(lc2.IsActive);
        Assert.AreEqual(lc2.Multiplier, 2);
        var lc1 = int2.IntervalLoadCases[1];
        Assert.IsTrue(lc1.IsActive);
        // LC 1 was added to Interval 2 with no edits, so it is expected to carry the defaults:
        // active, with multiplier 1.
        Assert.AreEqual(lc1.Multiplier, 1);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void CopyAndDeleteIntervals()
    {
        // Copies an interval twice, deletes the middle copy and moves the last one to start time
        // 1, then adds load cases after the copies.
        StringBuilder script = new StringBuilder();

        script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"") # id = 1");
        script.AppendLine(@"loadCase(name = ""Body force - LC 1"", loadType = ""BodyForce"", loadCategory = ""DeadLoad"") # id = 1");
        script.AppendLine(@"loadCase(name = ""Supports - LC 2"", loadType = ""Supports"", loadCategory = ""Undefined"") # id = 2");
        script.AppendLine(@"loadCase(name = ""Forces - LC 3"", loadType = ""Forces"", loadCategory = ""LiveLoad"") # id = 3");
        script.AppendLine(@"solutionParameters(name = ""Solution parameters 2"") # id = 2");
        script.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""AutomaticName"", value = ""False"")");
        script.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""Name"", value = ""Arc-length"")");
        script.AppendLine(@"solutionParametersEdit(name = ""Arc-length"", parameter = ""SolutionMethod"", value = ""ArcLength"")");
        script.AppendLine(@"task(name = ""Task 1"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
        // Interval 1 has no load cases yet when it is copied, so the copies start without entries
        // and get theirs from the adds at the end of the script.
        script.AppendLine(@"intervalCopy(task = ""Task 1"", interval = ""Interval 1"", newInterval = ""Interval 2 (copy of #1)"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2 (copy of #1)"", parameter = ""StartTime"", value = 1)");
        script.AppendLine(@"intervalCopy(task = ""Task 1"", interval = ""Interval 2 (copy of #1)"", newInterval = ""Interval 3 (copy of #2)"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 3 (copy of #2)"", parameter = ""StartTime"", value = 2)");
        // After this delete, the remaining intervals start at 0 and 2. The next edit moves the
        // second one to 1.
        script.AppendLine(@"intervalDelete(task = ""Task 1"", interval = ""Interval 2 (copy of #1)"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 3 (copy of #2)"", parameter = ""StartTime"", value = 1)");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 1"", loadCases = [""Body force - LC 1"", ""Supports - LC 2"", ""Forces - LC 3""])");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 3 (copy of #2)"", loadCases = [""Body force - LC 1"", ""Supports - LC 2"", ""Forces - LC 3""])");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 2);
        Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);
        Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);

        var task1 = DataCenter.Instance.AmTasks[1];
        Assert.AreEqual(task1.Intervals.Count, 2);
        // Interval 1 (start 0) is expected at index 0 and the surviving copy (start 1) at index 1.
        var int1 = task1.Intervals[0];
        Assert.IsNotNull(int1);
        Assert.IsTrue(int1.StartTime == 0);
        Assert.AreEqual(int1.IntervalLoadCases.Count, 3);
        Assert.AreEqual(int1.IntervalLoadCases[0].LoadCase, DataCenter.Instance.AmLoadCases[1]);
        Assert.AreEqual(int1.IntervalLoadCases[1].LoadCase, DataCenter.Instance.AmLoadCases[2]);
        Assert.AreEqual(int1.IntervalLoadCases[2].LoadCase, DataCenter.Instance.AmLoadCases[3]);

        var int2 = task1.Intervals[1];
        Assert.IsNotNull(int2);
        Assert.IsTrue(int2.StartTime == 1);
        // The surviving copy is found by position, not by its "(copy of #2)" name, and it holds
        // the three load cases from the last script line in the order given.
        Assert.AreEqual(int2.IntervalLoadCases.Count, 3);
        Assert.AreEqual(int2.IntervalLoadCases[0].LoadCase, DataCenter.Instance.AmLoadCases[1]);
        Assert.AreEqual(int2.IntervalLoadCases[1].LoadCase, DataCenter.Instance.AmLoadCases[2]);
        Assert.AreEqual(int2.IntervalLoadCases[2].LoadCase, DataCenter.Instance.AmLoadCases[3]);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void DeleteMoreTasks()
    {
        // Deletes two of three tasks in a single delete call, then checks that the remaining task
        // and the parameter sets still refer to each other as expected.
        StringBuilder script = new StringBuilder();

        // Geometry setup of lines, a surface and an extruding translate. None of the asserts read
        // geometry.
        script.AppendLine(@"line(startPoint = [1.5, -1, 0], endPoint = [0.5, -1, 0]) # id = 1");
        script.AppendLine(@"line(startPoint = 2, endPoint = [0.5, 0, 0]) # id = 2");
        script.AppendLine(@"line(startPoint = 3, endPoint = [1.5, 0, 0]) # id = 3");
        script.AppendLine(@"line(startPoint = 4, endPoint = 1) # id = 4");
        script.AppendLine(@"surfaceByEdges(edges = [1, 2, 3, 4]) # id = 1");
        script.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""True"", createSolids = ""True"", points = [4, 1, 2, 3], curves = [4, 1, 2, 3], surfaces = [1])");
        script.AppendLine(@"loadCase(name = ""Body force - LC 1"", loadType = ""BodyForce"", loadCategory = ""DeadLoad"") # id = 1");
        script.AppendLine(@"loadCase(name = ""Supports - LC 2"", loadType = ""Supports"", loadCategory = ""Undefined"") # id = 2");
        script.AppendLine(@"solutionParameters(name = ""Solution parameters 1"") # id = 1");
        script.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 1"", parameter = ""AutomaticName"", value = ""False"")");
        // Set 1 is renamed "NR" and set 2 is renamed "AL" (arc-length), with AutomaticName
        // switched off before each rename, and later lines use these names.
        script.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 1"", parameter = ""Name"", value = ""NR"")");
        script.AppendLine(@"solutionParameters(name = ""Solution parameters 2"") # id = 2");
        script.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""AutomaticName"", value = ""False"")");
        script.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""SolutionMethod"", value = ""ArcLength"")");
        script.AppendLine(@"solutionParametersEdit(name = ""Solution parameters 2"", parameter = ""Name"", value = ""AL"")");
        script.AppendLine(@"loadCase(name = ""Forces - LC 3"", loadType = ""Forces"", loadCategory = ""LiveLoad"") # id = 3");
        script.AppendLine(@"task(name = ""Task 1"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""NR"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 2"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 2"", parameters = ""NR"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2"", parameter = ""StartTime"", value = 1)");
        // Task 1's second interval is moved from NR to AL, so both Task 1 and Task 2 end up using
        // AL.
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 2"", parameters = ""AL"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 2"", loadCases = ""Body force - LC 1"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 1"", loadCases = ""Body force - LC 1"")");
        script.AppendLine(@"task(name = ""Task 2"")");
        script.AppendLine(@"interval(task = ""Task 2"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 2"", interval = ""Interval 1"", parameters = ""NR"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 2"", interval = ""Interval 1"", loadCases = ""Body force - LC 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 2"", interval = ""Interval 1"", parameters = ""AL"")");
        script.AppendLine(@"task(name = ""Task 3"")");
        script.AppendLine(@"interval(task = ""Task 3"", interval = ""Interval 1"")");
        // Task 3's only interval uses NR, and NR is the only set the surviving task refers to.
        script.AppendLine(@"intervalParametersSet(task = ""Task 3"", interval = ""Interval 1"", parameters = ""NR"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 3"", interval = ""Interval 1"", loadCases = ""Forces - LC 3"")");
        // Here the task numbers are ids, so the delete removes Task 1 and Task 2 and leaves Task
        // 3, whose id is 3.
        script.AppendLine(@"delete(tasks = [1, 2])");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(DataCenter.Instance.AmParameters.Count, 2);
        Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 3);
        Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);

        Assert.IsNotNull(DataCenter.Instance.AmTasks[3]);

        var task3 = DataCenter.Instance.AmTasks[3];
        // AmParameters[1] is NR and AmParameters[2] is AL; the variable names are kept as they
        // stand.
        var param2 = DataCenter.Instance.AmParameters[1];
        var param3 = DataCenter.Instance.AmParameters[2];

        // NR's Intervals list should hold Task 3's interval. AL's list should be empty, because
        // every interval that used AL belonged to a deleted task.
        Assert.IsTrue(param2.Intervals.Contains(task3.Intervals.First()));
        Assert.IsTrue(param3.Intervals.Count() == 0);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void TryRenameTaskByExistingName()
    {
        // Renaming a task to a name another task already holds is applied rather than refused, and
        // the duplicate is reported through IsValid on both tasks.
        StringBuilder script = new StringBuilder();

        script.AppendLine(@"loadCase(name = ""Body force - LC 1"", loadType = ""BodyForce"", loadCategory = ""DeadLoad"") # id = 1");
        script.AppendLine(@"solutionParameters(name = ""Solution parameters 1"") # id = 1");

        script.AppendLine(@"task(name = ""Task 1"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""Solution parameters 1"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 1"", loadCases = ""Body force - LC 1"")");

        script.AppendLine(@"task(name = ""Task 2"")");
        script.AppendLine(@"interval(task = ""Task 2"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 2"", interval = ""Interval 1"", parameters = ""Solution parameters 1"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 2"", interval = ""Interval 1"", loadCases = ""Body force - LC 1"")");

        // Task 2 is renamed to "Task 1" while the original Task 1 still exists.
        script.AppendLine(@"taskEdit(name = ""Task 2"", parameter = ""Name"", value = ""Task 1"")");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 2);
        Assert.AreEqual(DataCenter.Instance.AmTasks[1].Name, "Task 1");
        Assert.AreEqual(DataCenter.Instance.AmTasks[2].Name, "Task 1");
        // Both tasks keep the shared name and are marked invalid, not only the task that was
        // renamed.
        Assert.IsFalse(DataCenter.Instance.AmTasks[1].IsValid);
        Assert.IsFalse(DataCenter.Instance.AmTasks[2].IsValid);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void TryCreateIntervalWithExistingName()
    {
        // Creating an interval with a name already used in the same task is refused, which differs
        // from the rename case that follows.
        StringBuilder script = new StringBuilder();

        script.AppendLine(@"loadCase(name = ""Body force - LC 1"", loadType = ""BodyForce"", loadCategory = ""DeadLoad"") # id = 1");
        script.AppendLine(@"solutionParameters(name = ""Solution parameters 1"") # id = 1");

        script.AppendLine(@"task(name = ""Task 1"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""Solution parameters 1"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 1"", loadCases = ""Body force - LC 1"")");

        // This second "Interval 1" line is the one expected to fail.
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
        Assert.AreEqual(DataCenter.Instance.AmTasks[1].Intervals.Count, 1);
        // Only messages of type Error are counted, so warnings or information messages do not
        // change the result.
        Assert.IsTrue(MessageCenter.Instance.Messages.Count(m => m.MessageType == MessageType.Error) == 1);
        // The script has seven lines and the history is expected to hold six, which matches the
        // refused line being left out.
        Assert.AreEqual(ScriptManager.Instance.ScriptHistory.History.Count, 6);
        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void TryRenameIntervalByExistingName()
    {
        // Renaming an interval to an existing name in the same task is applied, and both intervals
        // are flagged invalid instead of the edit being refused.
        StringBuilder script = new StringBuilder();

        script.AppendLine(@"loadCase(name = ""Body force - LC 1"", loadType = ""BodyForce"", loadCategory = ""DeadLoad"") # id = 1");
        script.AppendLine(@"solutionParameters(name = ""Solution parameters 1"") # id = 1");

        script.AppendLine(@"task(name = ""Task 1"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""Solution parameters 1"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 1"", loadCases = ""Body force - LC 1"")");

        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 2"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 2"", parameters = ""Solution parameters 1"")");
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2"", parameter = ""StartTime"", value = 1)");
        // Interval 2 takes the name "Interval 1", so the task now holds two intervals with the
        // same name.
        script.AppendLine(@"intervalEdit(task = ""Task 1"", interval = ""Interval 2"", parameter = ""Name"", value = ""Interval 1"")");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
        Assert.AreEqual(DataCenter.Instance.AmTasks[1].Intervals.Count, 2);
        Assert.AreEqual(DataCenter.Instance.AmTasks[1].Intervals[0].Name, "Interval 1");
        Assert.AreEqual(DataCenter.Instance.AmTasks[1].Intervals[1].Name, "Interval 1");
        // Both intervals are checked by position because their names no longer tell them apart.
        Assert.IsFalse(DataCenter.Instance.AmTasks[1].Intervals[0].IsValid);
        Assert.IsFalse(DataCenter.Instance.AmTasks[1].Intervals[1].IsValid);
        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void TryCreateTaskWithSameName()
    {
        // Creating a second task under an existing name is refused with one error, while the first
        // task is left unchanged.
        StringBuilder script = new StringBuilder();

        script.AppendLine(@"loadCase(name = ""Body force - LC 1"", loadType = ""BodyForce"", loadCategory = ""DeadLoad"") # id = 1");
        script.AppendLine(@"solutionParameters(name = ""Solution parameters 1"") # id = 1");

        script.AppendLine(@"task(name = ""Task 1"")");
        script.AppendLine(@"interval(task = ""Task 1"", interval = ""Interval 1"")");
        script.AppendLine(@"intervalParametersSet(task = ""Task 1"", interval = ""Interval 1"", parameters = ""Solution parameters 1"")");
        script.AppendLine(@"intervalLoadCasesAdd(task = ""Task 1"", interval = ""Interval 1"", loadCases = ""Body force - LC 1"")");

        script.AppendLine(@"task(name = ""Task 1"")");

        ScriptExecuteCommand.Instance.Execute(script.ToString());

        Assert.AreEqual(DataCenter.Instance.AmTasks.Count, 1);
        Assert.AreEqual(DataCenter.Instance.AmTasks[1].Name, "Task 1");
        // The same one-error and six-entry history checks as TryCreateIntervalWithExistingName
        // apply to the refused "task" line.
        Assert.IsTrue(MessageCenter.Instance.Messages.Count(m => m.MessageType == MessageType.Error) == 1);
        Assert.AreEqual(ScriptManager.Instance.ScriptHistory.History.Count, 6);

        ScriptingCommon.UndoLastAndAsserts(true);
    }

    [TestMethod]
    public void InsertIntervalRecordsItsIndex()
    {
        // One string with \n-separated lines is passed to the interpreter, just as the
        // StringBuilder scripts are.
        ScriptExecuteCommand.Instance.Execute("task(name = \"Task 1\")\ninterval(task = \"Task 1\", interval = \"Interval 1\")\nintervalInsert(task = \"Task 1\", interval = \"Interval 0\", index = 0)");

        // The inserted interval goes first, and the history records the index it was inserted at,
        // so the line replays to the same place.
        var task1 = DataCenter.Instance.AmTasks[1];
        Assert.AreEqual("Interval 0", task1.Intervals[0].Name);
        Assert.AreEqual("Interval 1", task1.Intervals[1].Name);
        // History.Last() is the recorded text of the last executed line, the insert, and it must
        // carry the index argument.
        StringAssert.Contains(ScriptManager.Instance.ScriptHistory.History.Last(), "index = 0");
    }

    [TestMethod]
    public void InsertRegressionFromScript()
    {
        // Index 0, as the task dialog records an insert before the first regression.
        ScriptExecuteCommand.Instance.Execute("task(name = \"Task 1\")\nregression(task = \"Task 1\")\nregressionInsert(task = \"Task 1\", regression = \"Regression 1\", index = 0)");

        // The first regression line creates one regression and the insert adds another at index 0,
        // which gives a count of 2.
        Assert.AreEqual(2, DataCenter.Instance.AmTasks[1].Regressions.Count);
        StringAssert.Contains(ScriptManager.Instance.ScriptHistory.History.Last(), "index = 0");
    }

    [TestMethod]
    public void IncrementalMultiplierFunction_StartingAfterThePreviousStepTime_GivesTheIncrement()
    {
        // This script gives no "# id" note; the load case is read back later as AmLoadCases[1].
        ScriptExecuteCommand.Instance.Execute("loadCase(name = \"Forces - LC 1\", loadType = \"Forces\", loadCategory = \"LiveLoad\")\ntask(name = \"Task 1\")\ninterval(task = \"Task 1\", interval = \"Interval 1\")");
        var interval = DataCenter.Instance.AmTasks[1].Intervals.First(i => i.Name == "Interval 1");
        interval.Duration = 1;
        // With a duration of 1 and 2 steps, each step is 0.5 long, so step 2 runs from time 0.5 to
        // 1.
        interval.NumberOfSteps = 2;
        // Multipliers switch to function-based definition, and then the interval's multiplier
        // function is edited through FunctionForMultiplier.
        interval.MultiplierDefinitionByFunction = true;
        // Step 2 ends at time 1, inside the segment 0.6..2; the previous step time 0.5 lies before
        // the first abscissa.
        var function = interval.FunctionForMultiplier;
        function.FunctionType = AmFunctionType.Incremental;
        // Each series is cleared before the new points are added, so the function holds exactly
        // the points (0.6, 1.0) and (2.0, 2.0).
        function.HorizontalSeries.Values.Clear();
        function.HorizontalSeries.Values.AddRange(new[] { 0.6, 2.0 });
        function.VerticalSeries[0].Values.Clear();
        function.VerticalSeries[0].Values.AddRange(new[] { 1.0, 2.0 });
        // The entry is built directly with Multiplier 1 and passed to GetIncrement without being
        // added to the interval's list.
        var intervalLoadCase = new AmIntervalLoadCase(interval, DataCenter.Instance.AmLoadCases[1]) { Multiplier = 1 };

        // Worked number: the segment's slope is (2.0 - 1.0) / (2.0 - 0.6) = 1 / 1.4, and times the
        // 0.5 step length and Multiplier 1 that gives 0.5 / 1.4. The 1e-12 tolerance absorbs
        // floating-point rounding.
        Assert.AreEqual(0.5 / 1.4, interval.GetIncrement(intervalLoadCase, 2), 1e-12);
    }

    /// <summary>
    /// An interval entry whose load case the project does not hold when it is linked is not
    /// valid, and checking it throws nothing.
    /// </summary>
    [TestMethod]
    public void IntervalLoadCase_WhoseLoadCaseIsNotFound_IsNotValid()
    {
        // The script creates no load cases, so no load case can match the id 9 in the XML below.
        ScriptExecuteCommand.Instance.Execute("task(name = \"Task 1\")\ninterval(task = \"Task 1\", interval = \"Interval 1\")");
        var interval = DataCenter.Instance.AmTasks[1].Intervals.First(i => i.Name == "Interval 1");
        var intervalLoadCase = AmIntervalLoadCase.DeserializeFromProject(
            System.Xml.Linq.XElement.Parse("<IntervalLoadCase Id=\"9\" IsActive=\"True\" LoadCase=\"9\" Multiplier=\"1\" />"), interval);
        // Link runs before IsValid is read. The test expects it to complete without throwing even
        // though load case 9 cannot be found.
        intervalLoadCase.Link();

        Assert.IsFalse(intervalLoadCase.IsValid);
    }

    /// <summary>
    /// A project whose interval holds an entry with no load case found saves, and the entry is
    /// left out of the file.
    /// </summary>
    [TestMethod]
    public void IntervalLoadCase_WhoseLoadCaseIsNotFound_IsLeftOutOnSave()
    {
        // The setup matches the test above, and again no load case exists for the entry's LoadCase
        // attribute to refer to.
        ScriptExecuteCommand.Instance.Execute("task(name = \"Task 1\")\ninterval(task = \"Task 1\", interval = \"Interval 1\")");
        var interval = DataCenter.Instance.AmTasks[1].Intervals.First(i => i.Name == "Interval 1");
        var intervalLoadCase = AmIntervalLoadCase.DeserializeFromProject(
            System.Xml.Linq.XElement.Parse("<IntervalLoadCase Id=\"9\" IsActive=\"True\" LoadCase=\"9\" Multiplier=\"1\" />"), interval);
        intervalLoadCase.Link();
        // The unresolved entry is put straight into the interval's list, bypassing the script
        // commands, so the serializer sees it.
        interval.IntervalLoadCases.Add(intervalLoadCase);

        var text = new StringBuilder();
        // Disposing the XmlWriter at the end of the using statement flushes it, so the
        // StringBuilder holds the complete output before it is read.
        using (var writer = System.Xml.XmlWriter.Create(text))
            DataCenter.Instance.Serialize(writer);

        // The interval itself must still be written out even though one of its entries is dropped.
        StringAssert.Contains(text.ToString(), "Interval 1");
        // The trailing space in "<IntervalLoadCase " matches only a start tag of that exact
        // element, not longer names that begin with it.
        Assert.IsFalse(text.ToString().Contains("<IntervalLoadCase "));
    }
}
