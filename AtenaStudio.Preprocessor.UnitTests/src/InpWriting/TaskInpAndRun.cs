/*
 * Tests that build a model by running script text through ScriptExecuteCommand, write the first
 * task's INP with InpGenerator, and check InpGenerator.Output with string and regex matches.
 * modelScript, beam1dScript and the YoungConcrete constant supply the model text. writeInp runs a
 * script and then the writer, so every script must run before its INP is read. conditionOutput and
 * processOutput cut one condition's or one construction process's section out of the INP, and
 * typeWithUnits drives a view model as a unit-bound text box would. Other tests drive the task,
 * reinforcement and spring dialogs' view models, save and reopen through DeserializeHelper, or
 * write the run's batch file into a temporary directory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Data;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UnitTests.Serialization;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// The task's INP file as the analysis run writes it (InpGenerator.CreateInp, synchronous in
    /// unit tests), the element groups naming materials it writes, and the batch file that starts
    /// the calculator on it.
    /// </summary>
    [TestClass]
    public class TaskInpAndRun
    {
        /// <summary>
        /// MSTest assigns this context before each test runs.
        /// </summary>
        public TestContext TestContext { get; set; }

        /// <summary>
        /// Runs once before any test of the class.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Class-wide setup is shared with the other unit test classes through
            // CommonUnitTestsClass.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs before every test. The fixed ids used below (task 1, solid 1, element types 1 to 4,
        /// curve 1) assume each test starts from the store this setup leaves.
        /// </summary>
        [TestInitialize]
        public void TestInitialize()
        {
            // The same per-test setup as the other INP writing tests, called with true.
            CommonUnitTestsClass.TestInitialize(true);
        }

        /// <summary>
        /// Runs after every test, including one whose assertion failed.
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            // Shared teardown, paired with the setup call above.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Adds three construction processes on one base type in one interval, one for each of the
        /// actions Reset, ChangeElementTypeAndReset and ChangeElementType. processOutput then cuts
        /// the INP into one section per process, so each action's group commands are checked on
        /// their own.
        /// </summary>
        [TestMethod]
        public void ConstructionProcess_ChangesAndResetsWriteTheirLines()
        {
            // The default element types put Young concrete, with Geometry3D, on solid 1, and the
            // script adds the one task with its interval.
            StringBuilder script = modelScript();
            // The second element type of the same kind is what each process changes to: the base
            // type's setter picks it as AnotherElementType.
            script.AppendLine(@"elementType(name = ""Hardened concrete"", type = ""ProxyType"", material = ""Concrete"")");
            // Young concrete also gets Geometry3D in YoungConcrete, so this makes Hardened
            // concrete the same kind of type and a candidate for the second type.
            script.AppendLine(@"elementGeometryChange(name = ""Hardened concrete"", geometryType = ""Geometry3D"")");
            // Construction processes are switched on for the interval before any process is added.
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""ConstructionProcess"", value = ""True"")");
            // Processes 1 to 3 are written in this order; ChangeElementType comes last, so its part
            // of the output runs to the end of the file.
            script.AppendLine(@"intervalConstructionProcessAdd(task = ""Task"", interval = ""Interval 1"", baseElementType = ""Young concrete"")");
            // Each Edit directly follows its Add, so process numbers 1, 2 and 3 match the order of
            // adding, and each action goes to the process just made.
            script.AppendLine(@"intervalConstructionProcessEdit(task = ""Task"", interval = ""Interval 1"", constructionProcess = 1, parameter = ""Action"", value = ""Reset"")");
            script.AppendLine(@"intervalConstructionProcessAdd(task = ""Task"", interval = ""Interval 1"", baseElementType = ""Young concrete"")");
            script.AppendLine(@"intervalConstructionProcessEdit(task = ""Task"", interval = ""Interval 1"", constructionProcess = 2, parameter = ""Action"", value = ""ChangeElementTypeAndReset"")");
            script.AppendLine(@"intervalConstructionProcessAdd(task = ""Task"", interval = ""Interval 1"", baseElementType = ""Young concrete"")");
            script.AppendLine(@"intervalConstructionProcessEdit(task = ""Task"", interval = ""Interval 1"", constructionProcess = 3, parameter = ""Action"", value = ""ChangeElementType"")");

            // Runs the script and writes the INP of task 1.
            string inp = writeInp(script);

            // Both changes write the new type's material and geometry before the group commands.
            Assert.AreEqual(2, inp.Split(new[] { "// New geometry for " }, StringSplitOptions.None).Length - 1);

            // The match needs " - Reset" at the end of the comment line. The
            // "ChangeElementTypeAndReset" line ends with "AndReset" and has no " - " before
            // "Reset", so this finds only the first process.
            string reset = processOutput(inp, "Reset");
            // A reset deletes the material points of the process's group.
            StringAssert.Contains(reset, "DELETE MATERIAL_POINTS GROUP");
            Assert.IsFalse(reset.Contains("INACTIVE"), "A reset keeps the group active and its element type.");

            // " - ChangeElementTypeAndReset" matches only the second process's comment line.
            string changeAndReset = processOutput(inp, "ChangeElementTypeAndReset");
            // Changing the type makes the old type's group inactive, and the reset part also
            // deletes its material points.
            StringAssert.Contains(changeAndReset, "INACTIVE");
            StringAssert.Contains(changeAndReset, "DELETE MATERIAL_POINTS GROUP");

            // The third process's section runs to the end of the file, as noted above, so later
            // output is searched with it.
            string change = processOutput(inp, "ChangeElementType");
            // The change without reset still makes the old group inactive.
            StringAssert.Contains(change, "INACTIVE");
            Assert.IsFalse(change.Contains("DELETE MATERIAL_POINTS"), "A change without reset keeps the material points.");
        }

        /// <summary>
        /// With only one 3D type in the model, an Inactivate process has no second type to switch
        /// to, and the writer must still make its groups inactive.
        /// </summary>
        [TestMethod]
        public void ConstructionProcess_InactivatingTheOnlyTypeOfItsKind_WritesItsGroupsInactive()
        {
            StringBuilder script = modelScript();
            // Construction processes are enabled for the interval before the process is added.
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""ConstructionProcess"", value = ""True"")");
            // No other 3D type exists, so the process has no second type.
            script.AppendLine(@"intervalConstructionProcessAdd(task = ""Task"", interval = ""Interval 1"", baseElementType = ""Young concrete"")");
            // Process 1 is the only process, so its action is what is written.
            script.AppendLine(@"intervalConstructionProcessEdit(task = ""Task"", interval = ""Interval 1"", constructionProcess = 1, parameter = ""Action"", value = ""Inactivate"")");

            // The script is executed and the INP written.
            string inp = writeInp(script);

            // Intervals[0] is "Interval 1", and Single also proves that exactly one process
            // exists. A null second type confirms nothing was chosen as the target.
            Assert.IsNull(DataCenter.Instance.AmTasks[1].Intervals[0].ConstructionProcesses.Single().AnotherElementType);
            // Any group id is accepted; only the INACTIVE keyword after it is required.
            StringAssert.Matches(processOutput(inp, "Inactivate"), new Regex(@"ELEMENT GROUP ID \d+ INACTIVE"));
        }

        /// <summary>
        /// Opening the task dialog on a saved task whose Activate process has no second type must
        /// leave the stored action as it was.
        /// </summary>
        [TestMethod]
        public void TaskDialog_OpenedOnActivatingTheOnlyTypeOfItsKind_KeepsTheAction()
        {
            StringBuilder script = modelScript();
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""ConstructionProcess"", value = ""True"")");
            script.AppendLine(@"intervalConstructionProcessAdd(task = ""Task"", interval = ""Interval 1"", baseElementType = ""Young concrete"")");
            script.AppendLine(@"intervalConstructionProcessEdit(task = ""Task"", interval = ""Interval 1"", constructionProcess = 1, parameter = ""Action"", value = ""Activate"")");
            // The script is only executed here; no INP is written.
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // As Task > Edit opens the dialog on the saved task.
            new AmTaskViewModel(DataCenter.Instance.AmTasks[1], true);

            // The view model is discarded, so any change to the action can only come from its
            // constructor.
            Assert.AreEqual(ConstructionProcessType.Activate, DataCenter.Instance.AmTasks[1].Intervals[0].ConstructionProcesses.Single().Action);
        }

        /// <summary>
        /// Simulates the task dialog's Add button: the load case chosen in the combo is added to
        /// the selected interval, and the task must then pass validation.
        /// </summary>
        [TestMethod]
        public void TaskDialog_AddLoadCaseWithTheSelectedLoadCase_IntervalGetsIt_AndTheTaskValidates()
        {
            // The solution parameter set and both load cases exist before the dialog is made, so
            // its load case list offers both.
            ScriptExecuteCommand.Instance.Execute(
                "solutionParameters(name = \"Newton-Raphson\")\n" +
                "loadCase(name = \"Supports\", loadType = \"Supports\", loadCategory = \"Undefined\")\n" +
                "loadCase(name = \"Forces\", loadType = \"Forces\", loadCategory = \"LiveLoad\")");
            // As Task > Create opens the dialog: a new task with its first interval selected.
            var taskVM = new AmTaskViewModel(AmTaskHelper.CreateTask(PreProject.Instance.AnalysisType), false);
            // The interval view model holds the load case list, the selection and the add
            // commands.
            AmIntervalViewModel intervalVM = taskVM.SelectedIntervalVM;
            // OK is checked both before and after the add, so the test shows that adding the load
            // case is what enables it.
            Assert.IsFalse(taskVM.OKCommand.CanExecute(null), "An interval without a load case must keep OK disabled.");

            // The Add button passes the load case selected in the combo beside it.
            intervalVM.SelectedLoadCase = intervalVM.LoadCaseList.Single(lc => lc.Name == "Forces");
            // The selected load case is passed as the command parameter, as the button passes it.
            intervalVM.AddLoadCaseCommand.Execute(intervalVM.SelectedLoadCase);

            // Single proves that only "Forces" was added and "Supports", also in the list, was
            // not.
            Assert.AreEqual("Forces", intervalVM.Interval.IntervalLoadCases.Single().LoadCase.Name);
            // The view model's error message is the failure text, so a failed validation names its
            // reason.
            Assert.IsTrue(taskVM.OKCommand.CanExecute(null), taskVM.ErrorMessage);
        }

        /// <summary>
        /// Add all with one load case in the project adds that case and leaves the task valid.
        /// </summary>
        [TestMethod]
        public void TaskDialog_AddAllLoadCasesWithTheOnlyLoadCase_TheTaskValidates()
        {
            ScriptExecuteCommand.Instance.Execute(
                "solutionParameters(name = \"Newton-Raphson\")\n" +
                "loadCase(name = \"Forces\", loadType = \"Forces\", loadCategory = \"LiveLoad\")");
            // A new task for the project's analysis type, as the create command makes it.
            var taskVM = new AmTaskViewModel(AmTaskHelper.CreateTask(PreProject.Instance.AnalysisType), false);
            AmIntervalViewModel intervalVM = taskVM.SelectedIntervalVM;

            // The Add all button passes a boxed true: the added rows are active.
            intervalVM.AddAllLoadCasesCommand.Execute(true);

            // The only load case becomes the interval's only load case.
            Assert.AreEqual("Forces", intervalVM.Interval.IntervalLoadCases.Single().LoadCase.Name);
            // A failed validation reports the view model's error message.
            Assert.IsTrue(taskVM.OKCommand.CanExecute(null), taskVM.ErrorMessage);
        }

        /// <summary>
        /// With no load case defined, Add all must be disabled rather than run with nothing to add.
        /// </summary>
        [TestMethod]
        public void TaskDialog_AddAllLoadCasesWithNoLoadCaseToAdd_IsDisabled()
        {
            // Only a solution parameter set is created, so the load case list is empty.
            ScriptExecuteCommand.Instance.Execute("solutionParameters(name = \"Newton-Raphson\")");
            // The dialog is opened on a new task, as Task > Create does.
            var taskVM = new AmTaskViewModel(AmTaskHelper.CreateTask(PreProject.Instance.AnalysisType), false);

            // With no load case to add, its script line would have no load case to name.
            Assert.IsFalse(taskVM.SelectedIntervalVM.AddAllLoadCasesCommand.CanExecute(true));
        }

        /// <summary>
        /// With no regression row selected, Insert must still add a row, place it last and select
        /// it.
        /// </summary>
        [TestMethod]
        public void TaskDialog_InsertRegressionWithNoneSelected_AddsIt()
        {
            // The analysis type is set before the task is made, since the task is created for a
            // dynamic project.
            ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Dynamic;
            // A new dynamic task has its two preset regressions; a Ctrl+click in the grid leaves
            // none selected.
            var taskVM = new AmTaskViewModel(AmTaskHelper.CreateTask(PreProject.Instance.AnalysisType), false);
            // The null selection is what the grid leaves after a Ctrl+click deselects a row.
            taskVM.SelectedRegressionVM = null;

            // Insert is run with no command parameter, as in the grid.
            taskVM.RegressionInsertCommand.Execute(null);

            // The two preset regressions plus the one inserted make 3.
            Assert.AreEqual(3, taskVM.Task.Regressions.Count);
            // With nothing selected, the new row goes last and becomes the selected one.
            Assert.AreSame(taskVM.RegressionVMs.Last(), taskVM.SelectedRegressionVM);
        }

        /// <summary>
        /// An automatic fatigue interval applied at the bottom must write its unload subinterval
        /// before its apply subinterval.
        /// </summary>
        [TestMethod]
        public void AutomaticFatigue_AppliedAtBottom_UnloadsBeforeApplying()
        {
            // The fatigue settings below are added to the standard box model and its task.
            StringBuilder script = modelScript();
            // One step each for load, unload and apply, so the first three steps show the order.
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""FatigueInterval"", value = ""Automatic"")");
            // Step counts of 1 for load, unload and apply keep each subinterval short, so the
            // markers appear close together in the file.
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""NumStepLoad"", value = 1)");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""NumStepUnload"", value = 1)");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""NumStepApply"", value = 1)");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""FatigueApply"", value = ""Bottom"")");

            // The script is executed and the INP written.
            string inp = writeInp(script);

            // Ordinal search finds the exact marker text whatever the current culture.
            int unload = inp.IndexOf("START OF UNLOAD SUBINTERVAL", StringComparison.Ordinal);
            int apply = inp.IndexOf("START OF APPLY SUBINTERVAL", StringComparison.Ordinal);
            // IndexOf gives -1 when the marker is missing, so a positive index proves the unload
            // part was written.
            Assert.IsTrue(unload > 0, "No unload subinterval written.");
            // A larger index means the apply part comes later in the file than the unload part.
            Assert.IsTrue(apply > unload, "Fatigue applied at the bottom must follow the unloading.");
        }

        /// <summary>
        /// The INP is written under a culture whose decimal separator is a comma, and the fatigue
        /// multiplier must still be written with a dot.
        /// </summary>
        [TestMethod]
        public void FatigueApply_UnderCommaDecimalCulture_WritesTheMultiplierWithADot()
        {
            StringBuilder script = modelScript();
            // Fatigue is set to Apply, with four steps in the interval.
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""FatigueInterval"", value = ""Apply"")");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""NumberOfSteps"", value = 4)");
            // The script runs under the test's own culture, so only the INP writing happens under
            // de-DE.
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // The current culture is kept so it can be restored afterwards.
            var culture = CultureInfo.CurrentCulture;
            try
            {
                // de-DE formats decimals with a comma, so 0.25 formatted by the culture would read
                // 0,25.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // CreateInp is called directly, with no callback, because writeInp would run the
                // script again.
                InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            }
            finally
            {
                // The culture is restored in finally, so a failing write does not leave later
                // tests in de-DE.
                CultureInfo.CurrentCulture = culture;
            }

            // The expected text ends in Environment.NewLine, so nothing may follow the number on
            // its line.
            StringAssert.Contains(InpGenerator.Instance.Output, "SET FATIGUE_MAX_FRACT_STRAIN_MULT 0.25" + Environment.NewLine);
        }

        /// <summary>
        /// All element groups of a 3D beam type must name one material, and that material's
        /// definition must be written.
        /// </summary>
        [TestMethod]
        public void Beam3dGroups_NameAWrittenMaterial()
        {
            // Assigning the 3D beam type sets the solid's beam vectors from the type's local axes X and Z.
            string inp = writeInp(modelScript(
                "elementType(name = \"Beam\", type = \"BeamType\", material = \"Concrete\")\n" +
                "elementGeometryChange(name = \"Beam\", geometryType = \"GeometryBeam3D\")\n" +
                "elementTypeToGeometryAssign(name = \"Beam\", solids = [1])\n"));

            // Captures the MATERIAL id of every "Beam" group line. Distinct collapses groups that
            // share an id, so a single value means every group names the same material.
            var groupMaterials = Regex.Matches(inp, @"ELEMENT GROUP ID \d+ NAME ""Beam"" TYPE \d+ MATERIAL (\d+) ")
                .Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            // A count of 0 means no beam group was written; 2 or more means the groups disagree.
            Assert.AreEqual(1, groupMaterials.Count, "The 3D beam's groups must be written, all with the one material of the type.");
            // The id the groups name must have a "Concrete" material definition in the same INP.
            StringAssert.Contains(inp, $"MATERIAL ID {groupMaterials[0]} NAME \"Concrete\"",
                "The beam groups name a material id that no material definition writes.");
        }

        /// <summary>
        /// A beam type in fibre-coordinates mode, with one concrete fibre and two steel bars, must
        /// write every material its groups, fibres and bars name.
        /// </summary>
        [TestMethod]
        public void BeamFibresAndBars_NameWrittenMaterials()
        {
            // A beam type on a curve in fibre-coordinates mode with a fibre row and two bars of
            // a second material: every MATERIAL its groups, fibres and bars name is written.
            var script = new StringBuilder();
            // Curve 1, 2 long along X, is the beam's curve.
            script.AppendLine(@"line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            // Each material's generator is run after the material is created.
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"material(name = ""Steel"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Steel"")");
            script.AppendLine(@"elementType(name = ""Beam"", type = ""BeamType"", material = ""Concrete"")");
            // The target is switched to curves before the 1D geometry is set.
            script.AppendLine(@"elementTypeEdit(name = ""Beam"", parameter = ""TargetGmType"", value = ""Curve"")");
            script.AppendLine(@"elementGeometryChange(name = ""Beam"", geometryType = ""GeometryBeam1D"")");
            // Setting the raster to False switches the geometry to fibre coordinates, with
            // Concrete for fibres and Steel for bars.
            script.AppendLine(@"elementGeometryIsFiberRasterSet(name = ""Beam"", value = ""False"", solidMaterial = ""Concrete"", rebarMaterial = ""Steel"")");
            // One enabled fibre of area 0.12 at s = 0, t = 0.
            script.AppendLine(@"elementGeometrySolidCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.12, s = 0, t = 0, enabled = ""True"")");
            // Two enabled bars of 0.0002 each at s = -0.1 and s = 0.1, both at t = -0.15.
            script.AppendLine(@"elementGeometryRebarCoordsAdd(name = ""Beam"", material = ""Steel"", area = 0.0002, s = -0.1, t = -0.15, enabled = ""True"")");
            script.AppendLine(@"elementGeometryRebarCoordsAdd(name = ""Beam"", material = ""Steel"", area = 0.0002, s = 0.1, t = -0.15, enabled = ""True"")");
            // The beam type is assigned to curve 1.
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Beam"", curves = [1])");
            // No modelScript is used here, so the solution parameters, task and interval are added
            // by hand.
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            // The script is executed and the INP written.
            string inp = writeInp(script);

            // Bar lines carry a "// Steel" comment after the area. Two matches are needed, one for
            // each bar.
            Assert.IsTrue(Regex.Matches(inp, @"MATERIAL \d+ ST_AREA .*// Steel").Count >= 2, "The beam's bars must be written.");
            // "MATERIAL ID n" does not match, because "ID" is not a digit. So this collects only
            // the ids that groups, fibres and bars name.
            var named = Regex.Matches(inp, @"MATERIAL (\d+) ").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            // At least the concrete and the steel ids must be named.
            Assert.IsTrue(named.Count >= 2);
            // Each named id needs a definition line in the same INP.
            foreach (var id in named)
                StringAssert.Contains(inp, $"MATERIAL ID {id} NAME", $"Material {id} is named by the beam but not written.");
        }

        /// <summary>
        /// Two solids under one 3D beam type with different beam vectors give the type two
        /// geometries. Each geometry must write its own groups and hold its own solid.
        /// </summary>
        [TestMethod]
        public void Beam3dTypeOnTwoSolidsWithOtherVectors_EachGeometryGroupsItsOwnSolid()
        {
            // A copy of the box beside it (solid 2), both under one 3D beam type; solid 2's beam
            // vectors are then turned, so the type has two beam geometries.
            string inp = writeInp(modelScript(
                "translate(startPoint = [0, 0, 0], endPoint = [0, 1, 0], copies = 1, collapse = \"False\", extrude = \"False\", solids = [1])\n" +
                "elementType(name = \"Beam\", type = \"BeamType\", material = \"Concrete\")\n" +
                "elementGeometryChange(name = \"Beam\", geometryType = \"GeometryBeam3D\")\n" +
                "elementTypeToGeometryAssign(name = \"Beam\", solids = [1, 2])\n" +
                "solidsBeamVectorsChange(solids = [2], modeV1 = \"UserDefined\", vectorV1 = [0, 1, 0], modeV3 = \"UserDefined\", vectorV3 = [0, 0, 1], frontSurfaces = None, topSurfaces = None)\n"));

            // Captures the GEOMETRY id of every "Beam" group line; Distinct leaves one value for
            // each beam geometry written.
            var geometries = Regex.Matches(inp, @"ELEMENT GROUP ID \d+ NAME ""Beam"" TYPE \d+ MATERIAL \d+ GEOMETRY (\d+) ")
                .Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            // Two ids mean both geometries wrote groups.
            Assert.AreEqual(2, geometries.Count, "Each beam geometry writes its own element groups.");
            // The static dictionary is read after the writer has run and must hold one entry for
            // each of the two groups.
            Assert.AreEqual(2, ElementType.ElementGroupSolidDictionary.Count);
            // Two distinct solids mean each group holds a different solid, not both the same one.
            Assert.AreEqual(2, ElementType.ElementGroupSolidDictionary.Values.Distinct().Count(), "Each solid is in the group of its own geometry.");
        }

        /// <summary>
        /// Deleting a fibre row and a bar row from the middle and adding again must keep the ids of
        /// the remaining rows and give the new row a fresh id.
        /// </summary>
        [TestMethod]
        public void BeamRows_DeletedFromTheMiddle_ThenAdded_KeepTheirOwnIds()
        {
            // The script starts with a beam in fibre-coordinates mode that has no rows.
            var script = beam1dScript();
            // Three passes add fibres with ids 1 to 3 and bars with ids 1 to 3.
            for (int i = 0; i < 3; i++)
            {
                script.AppendLine(@"elementGeometrySolidCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.01, s = 0, t = 0, enabled = ""True"")");
                script.AppendLine(@"elementGeometryRebarCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.0002, s = 0, t = 0, enabled = ""True"")");
            }
            // Deleting fibre 2 leaves fibres 1 and 3.
            script.AppendLine(@"elementGeometrySolidCoordsDelete(name = ""Beam"", id = 2)");
            // The next fibre gets id 4, not the freed 2, so the expected fibres are 1, 3 and 4.
            script.AppendLine(@"elementGeometrySolidCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.02, s = 0, t = 0, enabled = ""True"")");
            // The bars repeat the sequence: bar 2 is deleted and the new bar becomes 4.
            script.AppendLine(@"elementGeometryRebarCoordsDelete(name = ""Beam"", id = 2)");
            script.AppendLine(@"elementGeometryRebarCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.0003, s = 0, t = 0, enabled = ""True"")");
            // Only the script runs; the row ids are read from the stored geometry, not from an
            // INP.
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Single asserts there is exactly one beam type; its geometry is cast to GeometryBeam
            // to reach the rows.
            var beam = (GeometryBeam)DataCenter.Instance.ElementTypes.BEBeamTypes.Single().Geometry;
            // The ids are checked in stored order, so a reordering would fail as well.
            CollectionAssert.AreEqual(new[] { 1, 3, 4 }, beam.SolidCell.Select(c => c.Id).ToArray());
            CollectionAssert.AreEqual(new[] { 1, 3, 4 }, beam.ReinforcementBars.Select(c => c.Id).ToArray());
        }

        /// <summary>
        /// Disabled fibres and bars must be left out of the INP.
        /// </summary>
        [TestMethod]
        public void BeamRows_Disabled_AreNotWritten()
        {
            var script = beam1dScript();
            // Fibre 0.12 enabled and fibre 0.05 disabled.
            script.AppendLine(@"elementGeometrySolidCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.12, s = 0, t = 0, enabled = ""True"")");
            script.AppendLine(@"elementGeometrySolidCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.05, s = 0, t = 0.1, enabled = ""False"")");
            // Bar 0.0002 enabled and bar 0.0003 disabled.
            script.AppendLine(@"elementGeometryRebarCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.0002, s = -0.1, t = -0.15, enabled = ""True"")");
            script.AppendLine(@"elementGeometryRebarCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.0003, s = 0.1, t = -0.15, enabled = ""False"")");
            // The beam type is assigned to curve 1 from beam1dScript.
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Beam"", curves = [1])");
            // The task is added by hand, because beam1dScript has none.
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            string inp = writeInp(script);

            // The written counts and areas are checked as plain text.
            StringAssert.Contains(inp, "BARS NUMBER 2 ");
            // The space after the number keeps 0.0002 from matching a longer value such as
            // 0.00025.
            StringAssert.Contains(inp, "ST_AREA 0.0002 ");
            // The regex escapes the dot and accepts any whitespace after 0.05, so the disabled
            // fibre is found wherever its line breaks.
            Assert.IsFalse(inp.Contains("ST_AREA 0.0003 ") || Regex.IsMatch(inp, @"ST_AREA 0\.05\s"), "A disabled fibre or bar was written.");
        }

        /// <summary>
        /// A reinforcement bar of an elastic material must name a material id whose definition is
        /// written.
        /// </summary>
        [TestMethod]
        public void ReinforcementBar_OfElasticMaterial_NamesAWrittenMaterial()
        {
            // A bar along the box inside the concrete, of the shipped elastic material (the RE
            // type dialog offers elastic materials beside reinforcement and steel).
            ScriptExecuteCommand.Instance.Execute(modelScript().ToString());
            // The line drawn next gets id Count + 1. The id is taken before the line exists so the
            // assign line can name it.
            int bar = DataCenter.Instance.GmCurves.Count + 1;
            var script = new StringBuilder();
            // The bar runs along X inside the box, from 0.1 to 1.9.
            script.AppendLine(@"line(startPoint = [0.1, 0.2, 0.1], endPoint = [1.9, 0.2, 0.1])");
            // An elastic material named Steel is created for the bar.
            script.AppendLine(@"material(name = ""Steel"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"elementType(name = ""Bar"", type = ""BarType"", material = ""Steel"")");
            // The interpolated id points the assignment at the new line.
            script.AppendLine($"elementTypeToGeometryAssign(name = \"Bar\", curves = [{bar}])");
            // writeInp runs only this second script; the box model from the first Execute stays in
            // the store.
            string inp = writeInp(script);

            // Captures the material id the bar's group names.
            Match group = Regex.Match(inp, @"ELEMENT GROUP ID \d+ NAME ""Bar"" TYPE \d+ MATERIAL (\d+) ");
            Assert.IsTrue(group.Success, "The bar's element group must be written.");
            // The captured id must have a definition named Steel.
            StringAssert.Contains(inp, $"MATERIAL ID {group.Groups[1].Value} NAME \"Steel\"",
                "The bar group names a material id that no material definition writes.");
        }

        /// <summary>
        /// An area typed in mm^2 must be stored in project units, shown again in mm^2 by the edit
        /// dialog, survive a save and open, and be written to the INP in m^2.
        /// </summary>
        [TestMethod]
        public void ReinforcementBarDialog_AreaTypedInMm2_IsKeptThroughEditSaveAndOpen_AndWrittenInTheProjectUnits()
        {
            // Reinforcement > Bar opens the dialog on a new bar (its subtype list made with it);
            // 201 is typed beside the area's unit, mm^2, and OK adds the bar as the create command
            // does once its dialog is confirmed.
            ScriptExecuteCommand.Instance.Execute(modelScript().ToString());
            // The next curve's id is taken before the line is drawn, as in the elastic bar test.
            int curve = DataCenter.Instance.GmCurves.Count + 1;
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0.1, 0.2, 0.1], endPoint = [1.9, 0.2, 0.1])");
            // The create dialog's view model for a new bar, with the create command's stamp.
            var create = new RETypeViewModel(REMainType.BarType, ElementTypeCreateCommand.Instance.Stamp);
            // The dialog's area unit must be mm^2 for the typed 201 to mean 201 mm^2.
            Assert.AreEqual("mm^2", create.CrossSectionAreaUnit);
            // The displayed value returned here is not needed; only the typing matters.
            typeWithUnits(create, nameof(RETypeViewModel.CrossSectionArea), "201");
            // OK runs the dialog's validation.
            create.OKCommand.Execute(null);
            // A true result means the dialog accepted the typed bar.
            Assert.AreEqual(true, create.DialogResult);
            // Adding to the store, adding activated functions and setting the material are done in
            // this order, all with the create command's stamp, as the create command does after
            // its dialog.
            REType bar = create.REType;
            DataCenter.Instance.ElementTypes.Add(bar, true, ElementTypeCreateCommand.Instance.Stamp);
            ElementTypeCreateCommand.AddActivatedFunctionsToDatabase(bar, ElementTypeCreateCommand.Instance.Stamp);
            bar.SetMaterial(create.Material, ElementTypeCreateCommand.Instance.Stamp);
            // The bar's new name is read back so the assignment names the right type.
            ScriptExecuteCommand.Instance.Execute($"elementTypeToGeometryAssign(name = \"{bar.Name}\", curves = [{curve}])");

            // Its edit dialog shows the area in mm^2 again, and a subtype is chosen in it.
            var edit = new RETypeViewModel(bar, ElementTypeEditCommand.Instance.Stamp);
            // typeWithUnits returns the number shown before typing. 201 means the stored 0.000201
            // m^2 is converted back to 201 mm^2 for display, and typing 201 again leaves the value
            // as it was.
            Assert.AreEqual(201, typeWithUnits(edit, nameof(RETypeViewModel.CrossSectionArea), "201"), 1e-9);
            // Choosing the Main subtype lets the test check a dialog-made value after reopening.
            edit.ReSubtypeViewModel.SelectedSubtype = REBarSubtype.Main;
            // OK runs the edit dialog's validation.
            edit.OKCommand.Execute(null);
            // A true result means the edit dialog accepted the changes.
            Assert.AreEqual(true, edit.DialogResult);

            // The project is saved and opened again before the subtype and the INP are checked, so
            // both must survive the round trip.
            DeserializeHelper.SerializeDeserialize(true);
            // RETypes.Single also asserts that reopening left exactly one reinforcement type.
            Assert.AreEqual(REBarSubtype.Main, ((REBarType)DataCenter.Instance.ElementTypes.RETypes.Single()).Subtype);
            // Task 1 comes from modelScript.
            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            // 201 mm^2 is 201e-6 m^2, written as 0.000201. The whitespace that must follow rules
            // out a longer number.
            StringAssert.Matches(InpGenerator.Instance.Output, new Regex(@"TYPE ""Cable""\s+AREA 0\.000201\s"),
                "201 mm^2 is written in the project's m^2.");
        }

        /// <summary>
        /// Under de-DE the text "2.5" typed in an mm^2 box must still mean 2.5 mm^2.
        /// </summary>
        [TestMethod]
        public void ReinforcementBarDialog_AreaTypedWithDecimalPointUnderGermanCulture_IsKeptAsTyped()
        {
            // The point of "2.5" is a group separator under de-DE; typed beside mm^2 it is still
            // 2.5 mm^2, not 25.
            ScriptExecuteCommand.Instance.Execute(modelScript().ToString());
            // A new bar's view model, whose area unit is mm^2.
            var create = new RETypeViewModel(REMainType.BarType, ElementTypeCreateCommand.Instance.Stamp);
            // The culture is kept so it can be restored.
            CultureInfo culture = CultureInfo.CurrentCulture;
            try
            {
                // typeWithUnits passes CultureInfo.CurrentCulture to the converter, so the
                // converter must cope with the point under de-DE.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                // "2.5" is typed into the area box.
                typeWithUnits(create, nameof(RETypeViewModel.CrossSectionArea), "2.5");
            }
            finally
            {
                // The culture is restored even if the conversion throws.
                CultureInfo.CurrentCulture = culture;
            }
            // 2.5 mm^2 is 2.5e-6 m^2. Reading the point as a group separator would give 25 mm^2,
            // 2.5e-5, which the 1e-12 tolerance rejects.
            Assert.AreEqual(2.5e-6, create.CrossSectionArea, 1e-12);
        }

        /// <summary>
        /// A 1D beam's curve, its material and a point monitor must survive a save and open, and
        /// must then be written to the INP.
        /// </summary>
        [TestMethod]
        public void BeamTypeMaterialAndMonitor_SurviveSaveAndOpen_AndAreWritten()
        {
            // A beam type on a curve of the shipped elastic material and a monitor at the beam's
            // end, saved and opened again, then written.
            var script = new StringBuilder();
            script.AppendLine(@"line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"elementType(name = ""Beam"", type = ""BeamType"", material = ""Concrete"")");
            script.AppendLine(@"elementTypeEdit(name = ""Beam"", parameter = ""TargetGmType"", value = ""Curve"")");
            script.AppendLine(@"elementGeometryChange(name = ""Beam"", geometryType = ""GeometryBeam1D"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Beam"", curves = [1])");
            // A point monitor is created.
            script.AppendLine(@"monitor(name = ""Deflection"", subjectType = ""Point"")");
            // The line creates points 1 and 2; point 2 is its end at x = 2.
            script.AppendLine(@"monitorToGeometryAssign(name = ""Deflection"", points = [2])");
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            // Only the script runs before the save, so the INP is written from the reopened
            // project.
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Saves and opens again before any checks.
            DeserializeHelper.SerializeDeserialize(false);

            BEBeamType beam = DataCenter.Instance.ElementTypes.BEBeamTypes.Single();
            // Contains checks against the store's own curve 1, so the opened type must hold the
            // reopened curve, not a separate copy.
            Assert.IsTrue(beam.Curves.Contains(DataCenter.Instance.GmCurves[1]));
            // Single asserts that the material was not duplicated on opening.
            Assert.AreEqual("Concrete", DataCenter.Instance.Materials.OfType<ElasticMaterial>().Single().Name);
            // Single asserts that exactly one monitor was reopened.
            AmMonitor monitor = DataCenter.Instance.AmMonitors.Single();
            Assert.AreEqual("Deflection", monitor.Name);
            // The monitor must keep point 2 as its geometry.
            Assert.IsTrue(monitor.AssignedGeometry.Contains(DataCenter.Instance.GmPoints[2]));

            // Task 1 of the reopened project is written.
            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            string inp = InpGenerator.Instance.Output;
            // The beam's element group must appear in the INP.
            Assert.IsTrue(Regex.IsMatch(inp, @"ELEMENT GROUP ID \d+ NAME ""Beam"" TYPE "), "The beam's element group must be written.");
            // The monitor is written under its name.
            StringAssert.Contains(inp, "OUTPUT NAME \"Deflection\"");
            // Every "MATERIAL n" reference, collected as in the fibre test.
            var named = Regex.Matches(inp, @"MATERIAL (\d+) ").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            Assert.IsTrue(named.Count >= 1, "The beam must name its material.");
            // Each named id must be a Concrete definition, the only material in this model.
            foreach (var id in named)
                StringAssert.Contains(inp, $"MATERIAL ID {id} NAME \"Concrete\"", $"Material {id} is named by the beam but not written.");
        }

        /// <summary>
        /// A supported and loaded box must write the same INP before and after a save and open,
        /// apart from the header's clock line.
        /// </summary>
        [TestMethod]
        public void SupportedAndLoadedBox_SavedAndOpened_WritesTheSameInp()
        {
            // The box with a support on its bottom face and a surface load on its top face, each
            // in its own load case of the task's interval, written, saved and opened again (the
            // store cleared with its default layer, as Open does), then written again.
            ScriptExecuteCommand.Instance.Execute(modelScript().ToString());
            // The box base is at z = 0 and its height is 0.3, so only the top face has all its
            // vertices above 0.2.
            int top = DataCenter.Instance.GmSurfaces.Single(s => s.OuterBoundary.Vertices.All(p => p.Z > 0.2)).Id;
            var script = new StringBuilder();
            // The support and the load each get their own load case.
            script.AppendLine(@"loadCase(name = ""Supports"", loadType = ""Supports"", loadCategory = ""Undefined"")");
            script.AppendLine(@"condition(name = ""Base"", subjectType = ""Surface"", conditionType = ""Constraint"", loadCase = ""Supports"")");
            // Three conditionEdit lines fix the constraint in X, Y and Z.
            foreach (char axis in "XYZ")
                script.AppendLine($@"conditionEdit(name = ""Base"", parameter = ""ActivateConstraint{axis}"", value = ""True"")");
            // Surface 1, made by surfaceByEdges at z = 0, is the box's bottom face.
            script.AppendLine(@"conditionToGeometryAssign(name = ""Base"", surfaces = [1])");
            // A separate load case for the force.
            script.AppendLine(@"loadCase(name = ""Loads"", loadType = ""Forces"", loadCategory = ""Undefined"")");
            script.AppendLine(@"condition(name = ""Top load"", subjectType = ""Surface"", conditionType = ""LoadForce"", loadCase = ""Loads"")");
            script.AppendLine(@"conditionEdit(name = ""Top load"", parameter = ""ActivateForceZ"", value = ""True"")");
            // -10000 N/m^2 becomes -0.01 in the project's MN-based units, as checked below.
            script.AppendLine(@"conditionEdit(name = ""Top load"", parameter = ""ForceZ"", value = -10000)");
            // The load goes on the top face found above.
            script.AppendLine($@"conditionToGeometryAssign(name = ""Top load"", surfaces = [{top}])");
            // Both load cases are added to the interval, support first.
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Supports"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Loads"")");
            // This first INP is the reference the reopened project must match.
            string saved = writeInp(script);
            // conditionOutput limits the search to the "Base" section.
            StringAssert.Contains(conditionOutput(saved, "Base"), "SUPPORT SIMPLE SELECTION");
            // The load value in project units, followed by its node selection.
            StringAssert.Contains(conditionOutput(saved, "Top load"), "VALUE Z -0.01 NODES");
            // Young concrete's group confirms the solid's element type is written.
            Assert.IsTrue(Regex.IsMatch(saved, @"ELEMENT GROUP ID \d+ NAME ""Young concrete"" TYPE "));

            // Saves and opens again, clearing the store first.
            DeserializeHelper.SerializeDeserialize(true);

            // Output keeps the last INP when none is made (no element type on geometry), so the
            // callback tells that this one was written.
            bool written = false;
            // CreateInp is called directly so the callback can tell whether a new INP was made.
            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], () => written = true);
            Assert.IsTrue(written, "The opened project must write its INP.");
            // The header's generating time is the clock's, the only line that may differ.
            Func<string, string> withoutTime = inp => string.Join("\n", inp.Split('\n').Where(l => !l.Contains("Generating starting time:")));
            // Splitting on '\n' leaves any '\r' on both sides alike, so only the time line can
            // make them differ.
            Assert.AreEqual(withoutTime(saved), withoutTime(InpGenerator.Instance.Output));
        }

        /// <summary>
        /// A wall of 2D geometry on a free surface in a 3D project must name the plane-stress
        /// material block.
        /// </summary>
        [TestMethod]
        public void WallTypeOnSurface_In3D_ItsGroupNamesThePlaneStressMaterialBlock()
        {
            // A wall of 2D geometry on a free surface in a 3D project: a plane-stress member.
            var script = new StringBuilder();
            // Four lines draw a 2 by 1 rectangle in the y = 0 plane. The last one closes it back
            // to point 1.
            script.AppendLine(@"line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            script.AppendLine(@"line(startPoint = 2, endPoint = [2, 0, 1])");
            script.AppendLine(@"line(startPoint = 3, endPoint = [0, 0, 1])");
            script.AppendLine(@"line(startPoint = 4, endPoint = 1)");
            // Surface 1 is bounded by those four lines.
            script.AppendLine(@"surfaceByEdges(edges = [1, 2, 3, 4])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"elementType(name = ""Wall"", type = ""WallType"", material = ""Concrete"")");
            // The target is switched to surfaces before Geometry2D is set.
            script.AppendLine(@"elementTypeEdit(name = ""Wall"", parameter = ""TargetGmType"", value = ""Surface"")");
            script.AppendLine(@"elementGeometryChange(name = ""Wall"", geometryType = ""Geometry2D"")");
            // The wall type is assigned to surface 1.
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Wall"", surfaces = [1])");
            // The task is added by hand, because modelScript is not used.
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            // The script is executed and the INP written.
            string inp = writeInp(script);

            // Captures the material id the wall group names.
            Match group = Regex.Match(inp, @"ELEMENT GROUP ID \d+ NAME ""Wall"" TYPE \d+ MATERIAL (\d+) ");
            Assert.IsTrue(group.Success, "The wall's element group must be written.");
            // The definition's TYPE is on the line after its NAME, hence the "\n " in the expected
            // text.
            StringAssert.Contains(inp, $"MATERIAL ID {group.Groups[1].Value} NAME \"Concrete\"\n TYPE \"CCPlaneStressElastIsotropic\"",
                "The wall group names a material id that no plane-stress material definition writes.");
        }

        /// <summary>
        /// The spring types are passed to modelScript after YoungConcrete. The argument replaces
        /// the default types, so YoungConcrete must be joined in to keep concrete on solid 1. The
        /// spring is created and its material set before the type is assigned to point 1.
        /// </summary>
        [TestMethod]
        public void SpringType_FromShippedSpringMaterial_ItsGroupNamesTheWrittenSpringMaterial()
        {
            // A point spring at point 1; its material is set as the spring type dialog records it.
            string inp = writeInp(modelScript(YoungConcrete +
                "material(name = \"Spring\", prototype = \"Spring\", generator = \"Main\")\n" +
                "elementType(name = \"Point spring\", type = \"SpringPointType\", material = \"Spring\")\n" +
                "elementGeometryMaterialSet(name = \"Point spring\", parameter = \"Material1\", material = \"Spring\")\n" +
                "elementTypeToGeometryAssign(name = \"Point spring\", points = [1])\n"));

            // The spring type menu refuses without a spring material.
            Assert.AreEqual(1, DataCenter.Instance.Materials.OfType<SpringMaterial>().Count());
            // Captures the material id the spring group names.
            Match group = Regex.Match(inp, @"ELEMENT GROUP ID \d+ NAME ""Point spring"" TYPE \d+ MATERIAL (\d+) ");
            Assert.IsTrue(group.Success, "The point spring's element group must be written.");
            // The id must be a spring material definition with the CCSpringMaterial type on its
            // next line.
            StringAssert.Contains(inp, $"MATERIAL ID {group.Groups[1].Value} NAME \"Spring\"\n TYPE \"CCSpringMaterial\"",
                "The spring group names a material id that no material definition writes.");
        }

        /// <summary>
        /// The point spring dialog, opened in a static project, must pick the one spring material
        /// on its own, and OK must then accept.
        /// </summary>
        [TestMethod]
        public void SpringTypeDialog_InStaticProject_TakesTheSpringMaterial()
        {
            // The only spring material in the project.
            ScriptExecuteCommand.Instance.Execute("material(name = \"Spring\", prototype = \"Spring\", generator = \"Main\")");

            // As Spring > Point spring opens its dialog in the static project the tests start in.
            var spring = new SpringTypeViewModel(SpringMainType.SpringPointType, ElementTypeCreateCommand.Instance.Stamp);
            // AreSame checks that the dialog holds the stored object, not another instance.
            Assert.AreSame(DataCenter.Instance.Materials.OfType<SpringMaterial>().Single(), spring.Material1);
            // OK runs the dialog's validation.
            spring.OKCommand.Execute(null);
            // A true result means the dialog accepted the spring type with that material.
            Assert.AreEqual(true, spring.DialogResult);
        }

        /// <summary>
        /// An interface type can be created from the shipped interface material, and the material
        /// then writes a 3D interface definition.
        /// </summary>
        [TestMethod]
        public void InterfaceType_FromShippedInterfaceMaterial_IsCreatedAndTheMaterialWritesItsInp()
        {
            // The material and the Interface3D type are created in one script.
            ScriptExecuteCommand.Instance.Execute(
                "material(name = \"Interface\", prototype = \"Interface\", generator = \"Main\")\n" +
                "elementType(name = \"Joint\", type = \"Interface3D\", material = \"Interface\")");

            // Single asserts the script made exactly one interface type.
            ElementType joint = DataCenter.Instance.ElementTypes.InterfaceTypes.Single();
            // Single asserts exactly one interface material exists.
            InterfaceMaterial material = DataCenter.Instance.Materials.OfType<InterfaceMaterial>().Single();
            // As the INP writer writes an interface material in 3D; the joint's element groups
            // name the id for its geometry's idealisation.
            ActiveState.TemplatedObject = material;
            // The shared idealisation is set to 3D here and is not restored by this test.
            ActiveState.Idealisation = IdealisationType.THREE_D;
            // Only the material's own block is written here, not the whole INP.
            string inp = material.InpString();
            // The id is asked for the joint's own geometry idealisation, so the material block
            // must use the id the joint's groups would name.
            StringAssert.Contains(inp, $"MATERIAL ID {material.GetInpId(joint.Geometry.Idealisation)} NAME \"Interface\"\n TYPE \"CC3DInterface\"");
            // The block must carry a KNN value.
            StringAssert.Contains(inp, " KNN ");
            // The ATENA importers set these two by name on every interface material they read.
            Assert.AreEqual("CC3DInterface", material.Parameters["Material_Prototype"].GetValue());
            Assert.AreEqual(false, material.Parameters["User defined softening hardening"].GetValue());
        }

        /// <summary>
        /// Copies made by the copy command must share their source's material and bond function,
        /// must not be assigned to the source's geometry, and deleting them must leave the source
        /// on its solid.
        /// </summary>
        [TestMethod]
        public void CopiesOfAssignedTypes_KeepMaterialAndBondFunction_WithoutTheSourcesGeometry()
        {
            // The box's concrete on solid 1 and a bar (with its bond-strength function) copied as
            // the Copy button of their tables does; then the copies are deleted.
            ScriptExecuteCommand.Instance.Execute(modelScript(YoungConcrete +
                "elementType(name = \"Bar\", type = \"BarType\", material = \"Concrete\")\n").ToString());
            // Element types are indexed by id: 1 is Young concrete and 2 is the bar.
            ElementType concrete = DataCenter.Instance.ElementTypes[1];
            var bar = (REType)DataCenter.Instance.ElementTypes[2];
            // Both are copied in one call; the copies take ids 3 and 4 in list order.
            ElementTypesCopyCommand.Instance.Execute(new List<IProjectEntity> { concrete, bar });
            ElementType concreteCopy = DataCenter.Instance.ElementTypes[3];
            var barCopy = (REType)DataCenter.Instance.ElementTypes[4];

            // The copy is not assigned, while the source keeps solid 1.
            Assert.IsFalse(concreteCopy.IsAssignedToGeometry);
            // AreSame proves the material is shared by reference, not cloned.
            Assert.AreSame(concrete.Material, concreteCopy.Material);
            Assert.AreSame(bar.Material, barCopy.Material);
            // The bar copy's cable geometry refers to the same bond-strength function object.
            Assert.AreSame(bar.GeometryCable.FunctionForBondStrength, barCopy.GeometryCable.FunctionForBondStrength);

            // Both copies are deleted in one command.
            ScriptExecuteCommand.Instance.Execute("delete(elementTypes = [3, 4])");
            // Solid 1 must still point at the source type.
            Assert.AreSame(concrete, DataCenter.Instance.GmSolids[1].ElementType, "Deleting the copy keeps the source's solid.");
        }

        /// <summary>
        /// A 1D beam type whose curve's start point carries a support can still be deleted.
        /// </summary>
        [TestMethod]
        public void Beam1dTypeWithSupportOnItsEndPoint_IsDeleted()
        {
            // A curve 1 beam with no rows, assigned below.
            StringBuilder script = beam1dScript();
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Beam"", curves = [1])");
            script.AppendLine(@"loadCase(name = ""Supports"", loadType = ""Supports"", loadCategory = ""Undefined"")");
            // A point constraint in its own load case.
            script.AppendLine(@"condition(name = ""Pin"", subjectType = ""Point"", conditionType = ""Constraint"", loadCase = ""Supports"")");
            // Point 1 is the start of curve 1.
            script.AppendLine(@"conditionToGeometryAssign(name = ""Pin"", points = [1])");
            // The script is executed; no INP is written in this test.
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Type 1 is the beam.
            ScriptExecuteCommand.Instance.Execute("delete(elementTypes = [1])");
            // A count of 0 means the deletion went through despite the support.
            Assert.AreEqual(0, DataCenter.Instance.ElementTypes.Count);
        }

        /// <summary>
        /// The studio batch file must open the existing project file in place of the INP, and must
        /// add the execute and turbo switches only when the task asks to execute.
        /// </summary>
        [TestMethod]
        public void StudioBatchFile_CarriesTurboAndExistingProject_AndExecutesOnlyWhenAsked()
        {
            // Only a task is needed to write batch files.
            ScriptExecuteCommand.Instance.Execute(@"task(name = ""Task"")");
            // Task 1 is the one just created.
            AmTask task = DataCenter.Instance.AmTasks[1];
            // A fresh directory under the temp path; the GUID's "N" format gives 32 hex digits
            // with no hyphens.
            string directory = Path.Combine(Path.GetTempPath(), "TaskInpAndRun_" + Guid.NewGuid().ToString("N"));
            // The file name contains a space, so the batch file must quote the path.
            string ccsPath = Path.Combine(directory, "Existing project.ccs");

            // The settings object belongs to the task, so these edits are what CreateBatFiles
            // reads.
            var settings = task.CalculationSettings;
            settings.Calculator = CalculatorEnum.AtenaStudio;
            settings.Execute = false;
            settings.CloseAfterExecutionFinished = false;
            // Turbo mode is on while Execute is off, so the first file must still leave /turbo
            // out.
            settings.RunInTurboMode = true;
            settings.UseExistingCcsFile = true;
            settings.ExistingCcsFilePath = ccsPath;

            try
            {
                // The batch file is named after the task's INP file name.
                InpRunner.Instance.CreateBatFiles(task, directory);
                string bat = File.ReadAllText(Path.Combine(directory, task.InpFileNameWithoutExtension + ".bat"));

                // The studio executable's path is quoted.
                StringAssert.Contains(bat, "\"%Atena2026%AtenaStudio.exe\"");
                // The existing project's path is written quoted, as given.
                StringAssert.Contains(bat, $"\"{ccsPath}\"");
                Assert.IsFalse(bat.Contains("/inp "), "The studio opens the existing project, not the INP file.");
                Assert.IsFalse(bat.Contains("/execute"), "The studio must not start the analysis when the task does not ask for it.");
                Assert.IsFalse(bat.Contains("/turbo"), "Turbo mode comes only with the run it belongs to.");

                // The second call writes the batch file again, over the first one.
                settings.Execute = true;
                InpRunner.Instance.CreateBatFiles(task, directory);
                bat = File.ReadAllText(Path.Combine(directory, task.InpFileNameWithoutExtension + ".bat"));
                // The leading space keeps each switch separate from the previous argument.
                StringAssert.Contains(bat, " /execute");
                StringAssert.Contains(bat, " /turbo");
            }
            finally
            {
                // The temp directory is deleted recursively, even after a failed assertion.
                if (Directory.Exists(directory))
                    Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// Surface, line and moment loads given in internal N-based units must be written in the
        /// project's MN-based units.
        /// </summary>
        [TestMethod]
        public void SurfaceLineAndMomentLoads_WriteTheirValuesInTheProjectUnits()
        {
            // Values in the pre-processor's internal units (N/m^2, N/m, N*m); the project's units
            // system is the static default, MN and m.
            StringBuilder script = modelScript();
            // One load case holds both force conditions.
            script.AppendLine(@"loadCase(name = ""Loads"", loadType = ""Forces"", loadCategory = ""Undefined"")");
            script.AppendLine(@"condition(name = ""Surface load"", subjectType = ""Surface"", conditionType = ""LoadForce"", loadCase = ""Loads"")");
            script.AppendLine(@"conditionEdit(name = ""Surface load"", parameter = ""ActivateForceZ"", value = ""True"")");
            // A surface load of -10000 N/m^2.
            script.AppendLine(@"conditionEdit(name = ""Surface load"", parameter = ""ForceZ"", value = -10000)");
            script.AppendLine(@"conditionToGeometryAssign(name = ""Surface load"", surfaces = [1])");
            script.AppendLine(@"condition(name = ""Line load"", subjectType = ""Curve"", conditionType = ""LoadForce"", loadCase = ""Loads"")");
            script.AppendLine(@"conditionEdit(name = ""Line load"", parameter = ""ActivateForceZ"", value = ""True"")");
            // A line load of -5000 N/m.
            script.AppendLine(@"conditionEdit(name = ""Line load"", parameter = ""ForceZ"", value = -5000)");
            // The line load goes on curve 1, an edge of the box base.
            script.AppendLine(@"conditionToGeometryAssign(name = ""Line load"", curves = [1])");
            // Only "Loads" is added to the interval.
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Loads"")");
            // The script is executed and the INP written.
            string inp = writeInp(script);

            // A new load takes its units from the project's units system.
            Assert.AreEqual("MN/m^2", DataCenter.Instance.AmConditions.OfType<AmLoadForce>().First(c => c.Name == "Surface load").FZUnit);
            // -10000 N/m^2 is -0.01 MN/m^2.
            StringAssert.Contains(conditionOutput(inp, "Surface load"), "VALUE Z -0.01 NODES");
            // -5000 N/m is -0.005 MN/m.
            StringAssert.Contains(conditionOutput(inp, "Line load"), "VALUE Z -0.005 NODES");

            // A moment takes only a point that is selected when it is assigned (the assign
            // predicate), so it is given its point as the assign command does.
            var moment = new AmLoadMoment(ConditionSubject.Point) { ActivateMomentX = true, MomentX = 2000 };
            // Point 1 is the box's base corner at the origin.
            moment.AddGeometrySubject(DataCenter.Instance.GmPoints[1], false);
            // Only the moment's own INP text is written, not a whole file.
            StringAssert.Contains(moment.InpString(), "dof 4 VALUE 0.002");
        }

        /// <summary>
        /// A prescribed displacement active in X and Y must write one SUPPORT line for each
        /// direction, with the function only on the direction that has it.
        /// </summary>
        [TestMethod]
        public void PrescribedDisplacement_InTwoDirections_WritesASupportLineForEach()
        {
            // 1 mm in X and 2 mm in Y on point 1 of the box, Y with its function; given its point
            // as the assign command does (see the moment above).
            ScriptExecuteCommand.Instance.Execute(modelScript().ToString());
            // 0.001 m and 0.002 m are the 1 mm and 2 mm named above.
            var displacement = new AmDisplacement(ConditionSubject.Point)
            {
                ActivateDisplacementX = true,
                DisplacementX = 0.001,
                ActivateDisplacementY = true,
                DisplacementY = 0.002,
                ActivateFunction2 = true
            };
            // The same point 1 as the moment test.
            displacement.AddGeometrySubject(DataCenter.Instance.GmPoints[1], false);

            // The lines are trimmed, and only those with a node selection are kept.
            string[] lines = displacement.InpString().Split('\n').Select(l => l.Trim())
                .Where(l => l.Contains("SIMPLE SELECTION")).ToArray();
            // One line for each active direction.
            Assert.AreEqual(2, lines.Length);
            // The X line comes first, as dof 1, and has no function.
            StringAssert.StartsWith(lines[0], "SUPPORT SIMPLE SELECTION ");
            StringAssert.EndsWith(lines[0], " dof 1 VALUE 0.001");
            // The Y line is dof 2 and carries FUNCTION, since ActivateFunction2 is set.
            StringAssert.StartsWith(lines[1], "SUPPORT ");
            StringAssert.Contains(lines[1], " FUNCTION ");
            StringAssert.EndsWith(lines[1], " dof 2 VALUE 0.002");
        }

        /// <summary>
        /// The default element types for modelScript: Young concrete on solid 1. Tests that pass
        /// their own types join this in front to keep the concrete.
        /// </summary>
        internal const string YoungConcrete =
            "elementType(name = \"Young concrete\", type = \"ProxyType\", material = \"Concrete\")\n" +
            "elementGeometryChange(name = \"Young concrete\", geometryType = \"Geometry3D\")\n" +
            "elementTypeToGeometryAssign(name = \"Young concrete\", solids = [1])\n";

        /// <summary>
        /// A 2 x 0.4 x 0.3 box along X (solid 1, points 1 to 4 at its base; tests start as 3D
        /// static projects, as the demo licence allows) of elastic concrete with the given element
        /// types, and a task whose one interval uses a solution parameter set.
        /// </summary>
        internal static StringBuilder modelScript(string elementTypes = YoungConcrete)
        {
            // The box's base is drawn first, then extruded.
            StringBuilder script = new StringBuilder();
            // Points 1 to 4 at z = 0, in the order 1 = (0, 0), 2 = (2, 0), 3 = (2, 0.4), 4 = (0,
            // 0.4). The fourth line closes back to point 1.
            script.AppendLine(@"line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            script.AppendLine(@"line(startPoint = 2, endPoint = [2, 0.4, 0])");
            script.AppendLine(@"line(startPoint = 3, endPoint = [0, 0.4, 0])");
            script.AppendLine(@"line(startPoint = 4, endPoint = 1)");
            // Surface 1 is the base, used as the support face in other tests.
            script.AppendLine(@"surfaceByEdges(edges = [1, 2, 3, 4])");
            // Extruding by 0.3 in Z creates the side and top surfaces and solid 1.
            script.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.3], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""False"", createSurfaces = ""True"", createSolids = ""True"", points = [1, 2, 3, 4], curves = [1, 2, 3, 4], surfaces = [1])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            // The concrete's generator is run before any element type names it.
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            // Append, not AppendLine: the element types text must end with its own newline, as
            // YoungConcrete does, or its last command runs into the next line.
            script.Append(elementTypes);
            // The solution parameters, task and interval follow; tests then reach the task as
            // AmTasks[1].
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            // The interval uses the Newton-Raphson set.
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            return script;
        }

        /// <summary>
        /// A line (curve 1) of elastic concrete and a beam type of 1D geometry in fibre-coordinates
        /// mode, with no fibre or bar yet (the geometry change's first fibre is deleted).
        /// </summary>
        private static StringBuilder beam1dScript()
        {
            // A new builder, so callers add their own rows, assignment and task.
            var script = new StringBuilder();
            script.AppendLine(@"line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            // The beam type is made with Concrete.
            script.AppendLine(@"elementType(name = ""Beam"", type = ""BeamType"", material = ""Concrete"")");
            script.AppendLine(@"elementTypeEdit(name = ""Beam"", parameter = ""TargetGmType"", value = ""Curve"")");
            script.AppendLine(@"elementGeometryChange(name = ""Beam"", geometryType = ""GeometryBeam1D"")");
            // Concrete is given for both fibres and bars, so row tests need no second material.
            script.AppendLine(@"elementGeometryIsFiberRasterSet(name = ""Beam"", value = ""False"", solidMaterial = ""Concrete"", rebarMaterial = ""Concrete"")");
            // In the row test, the three fibres added after this delete take ids 1 to 3.
            script.AppendLine(@"elementGeometrySolidCoordsDelete(name = ""Beam"", id = 1)");
            return script;
        }

        /// <summary>
        /// The number a dialog's text box bound through BindingWithUnits to a value and its unit
        /// shows, after which the given text is typed in it (written back on losing focus).
        /// </summary>
        internal static double typeWithUnits(object viewModel, string property, string text)
        {
            // The converter is taken from the same MultiBinding the binding extension builds for a
            // dialog, so the test uses the dialog's own conversion.
            IMultiValueConverter converter = ((MultiBinding)new BindingWithUnits().ProvideValue(null)).Converter;
            // The value property is found by reflection from its name.
            PropertyInfo value = viewModel.GetType().GetProperty(property);
            // The unit is read from the companion property named property + "Unit", such as
            // CrossSectionAreaUnit.
            object unit = viewModel.GetType().GetProperty(property + "Unit").GetValue(viewModel);
            // The stored value and its unit are converted to what the box shows; the cast expects
            // Convert to return a boxed double.
            double shown = (double)converter.Convert(new[] { value.GetValue(viewModel), unit }, typeof(string), null, CultureInfo.CurrentCulture);
            // ConvertBack returns one value for each bound source; element 0 is the value, written
            // back as focus loss would. Both conversions use the current culture, which is why the
            // de-DE test sets it first.
            value.SetValue(viewModel, converter.ConvertBack(text, new[] { typeof(double), typeof(string) }, null, CultureInfo.CurrentCulture)[0]);
            // The number shown before typing, not the value after it.
            return shown;
        }

        internal static string writeInp(StringBuilder script)
        {
            // The script must run before CreateInp, because the task is looked up as AmTasks[1].
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            // No callback is passed, so callers cannot tell a fresh INP from an earlier one.
            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            // The text of the last INP written.
            return InpGenerator.Instance.Output;
        }

        /// <summary>
        /// The lines a condition writes: from its comment line to the next condition or the end
        /// of its load case.
        /// </summary>
        internal static string conditionOutput(string inp, string name)
        {
            // The name is placed in the pattern as given. [^;]*? runs lazily up to the next "//
            // Condition" or the first semicolon, which is left out. For "Top load" the match ends
            // just before the next condition's comment or the load case's closing semicolon.
            Match condition = Regex.Match(inp, "// Condition \"" + name + "\"[^;]*?(?=// Condition|;)");
            // A missing condition fails with its name in the message.
            Assert.IsTrue(condition.Success, $"Condition \"{name}\" not written.");
            // The condition's section only, for the callers' Contains checks.
            return condition.Value;
        }

        /// <summary>
        /// The output of one construction process: from its comment line, which ends with the
        /// action, to the next process's comment line (or the end of the file).
        /// </summary>
        private static string processOutput(string inp, string action)
        {
            // Splits on the process comment prefix; Skip(1) drops the text before the first
            // process. Each part's first line is the rest of its comment, trimmed of '\r' and
            // spaces before the " - action" end test. FirstOrDefault returns the first process
            // with that action, so a repeated action finds only its first process.
            string part = inp.Split(new[] { "// Construction process - From " }, StringSplitOptions.None)
                .Skip(1)
                .FirstOrDefault(p => p.Split('\n')[0].TrimEnd('\r', ' ').EndsWith(" - " + action, StringComparison.Ordinal));
            // A null part means no process with that action was written.
            Assert.IsNotNull(part, $"No construction process \"{action}\" written.");
            return part;
        }
    }
}
