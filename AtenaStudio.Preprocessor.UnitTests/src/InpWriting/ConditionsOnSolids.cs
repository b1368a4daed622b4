/*
 * Tests boundary conditions on the box solid from start to finish. Each condition is edited in
 * AmConditionsViewModel, confirmed with OK, stored in the DataCenter, assigned by a script line
 * and then found in the INP text from TaskInpAndRun's writers. createAndAssign builds the model,
 * and a load case for each load type, only on first use. Several conditions in one test therefore
 * share one model. Some tests save and reopen the project with DeserializeHelper before writing,
 * so the output also covers what survives the round trip. The last two tests check how the shipped
 * elastic material follows the INP values format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UnitTests.Serialization;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using static AtenaStudio.Preprocessor.UnitTests.InpWriting.TaskInpAndRun;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// Conditions on the box solid of concrete (TaskInpAndRun's model: solid 1, its base face
    /// surface 1, its corner point 1), made in the condition dialog's view model, stored as the
    /// create command stores a confirmed dialog, assigned by the assign command's script line and
    /// written by the INP writer.
    /// </summary>
    [TestClass]
    public class ConditionsOnSolids
    {
        public TestContext TestContext { get; set; }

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

        [TestMethod]
        public void Displacement_OnAFaceAndAVertexOfTheSolid_IsAssignedAndWritten()
        {
            // Both subjects use id 1, which is surface 1 and point 1 of the solid, and both
            // conditions go into the same PrescribedDeformation load case.
            foreach (var subject in new[] { ConditionSubject.Surface, ConditionSubject.Point })
            {
                createAndAssign(subject, "PrescribedDeformation", ConditionType.Displacement, subject == ConditionSubject.Point ? "points" : "surfaces", 1,
                    vm => { vm.Displacement.ActivateDisplacementX = true; vm.Displacement.DisplacementX = 0.001; });
            }
            string inp = writeLoadCases();

            // Counts conditions that have exactly one assigned entity; both created above must
            // qualify.
            Assert.AreEqual(2, DataCenter.Instance.AmConditions.Count(c => c.AssignedGeometry.Count == 1));
            // The X displacement of 0.001 must appear as DOF 1 in each condition's own section of
            // the output.
            foreach (var condition in DataCenter.Instance.AmConditions)
                StringAssert.Contains(conditionOutput(inp, condition.Name), " dof 1 VALUE 0.001");
        }

        [TestMethod]
        public void Support_OnTheSolid_WritesItsSupportLines()
        {
            AmCondition support = createAndAssign(ConditionSubject.Solid, "Supports", ConditionType.Constraint, "solids", 1,
                vm => vm.Constraint.ActivateConstraintZ = true);
            string output = conditionOutput(writeLoadCases(), support.Name);

            StringAssert.Contains(output, "SUPPORT SIMPLE SELECTION");
            // The whole section is passed as the message, so a failure shows what was written.
            Assert.IsFalse(output.Contains("Missing element type"), output);
        }

        /// <summary>
        /// Runs on an STA thread because WPF controls such as BcWeightControl require one.
        /// </summary>
        [STATestMethod]
        public void SelfWeight_TypedInTheShownUnits_IsWrittenAsTyped()
        {
            // The weight panel's Z box binds the value through the unit shown beside it.
            MultiBinding zBox = textBoxes(new BcWeightControl()).Select(t => BindingOperations.GetMultiBinding(t, TextBox.TextProperty))
                .SingleOrDefault(m => m != null && ((Binding)m.Bindings[0]).Path.Path == "Weight.WeightZ");
            Assert.IsNotNull(zBox, "The weight value is not bound through its unit.");
            // The second binding of the pair is the unit, so the typed text is read through the
            // unit shown beside the box.
            Assert.AreEqual("Weight.WeightZUnit", ((Binding)zBox.Bindings[1]).Path.Path);

            // -0.023 typed beside the dialog's MN/m^3.
            AmCondition weight = createAndAssign(ConditionSubject.Solid, "BodyForce", ConditionType.Weight, "solids", 1, vm =>
            {
                vm.Weight.ActivateWeightZ = true;
                typeWithUnits(vm.Weight, nameof(AmWeightViewModel.WeightZ), "-0.023");
            });

            // The written value must equal the typed -0.023.
            StringAssert.Contains(conditionOutput(writeLoadCases(), weight.Name), "VALUE Z -0.023");
        }

        [TestMethod]
        public void RotationAndInitialStrain_AreSavedAndOpened_AndWritten()
        {
            // The rotation on point 1 and the initial strain on solid 1 go into two different load
            // cases.
            createAndAssign(ConditionSubject.Point, "PrescribedDeformation", ConditionType.Rotation, "points", 1,
                vm => { vm.Rotation.ActivateRotationX = true; vm.Rotation.RotationX = 0.01; });
            createAndAssign(ConditionSubject.Solid, "InitialCondition", ConditionType.InitialStrain, "solids", 1,
                vm => { vm.InitialStrain.ActivateInitialStrainX = true; vm.InitialStrain.InitialStrainX = 0.0002; });

            // After this call the conditions checked below are the reopened ones, not the ones
            // made above.
            DeserializeHelper.SerializeDeserialize(true);

            string inp = writeLoadCases();
            // The 1e-12 tolerance allows for rounding in the save and reopen.
            Assert.AreEqual(0.01, DataCenter.Instance.AmConditions.OfType<AmRotation>().Single().RotationX, 1e-12);
            foreach (var condition in DataCenter.Instance.AmConditions)
                StringAssert.Contains(conditionOutput(inp, condition.Name), "VALUE");
        }

        [TestMethod]
        public void CarbonationImmediateCorrosionUpdate_IsSavedAndOpened_AndWritten()
        {
            AmCondition carbonation = createAndAssign(ConditionSubject.Surface, "Corrosion", ConditionType.Carbonation, "surfaces", 1,
                vm => vm.Carbonation.ActivateImmediateUpdateCorrosion = true);

            DeserializeHelper.SerializeDeserialize(true);

            // The flag must survive the save and reopen to be written.
            StringAssert.Contains(conditionOutput(writeLoadCases(), carbonation.Name), "IMMEDIATE_UPDATE_CORROSION_ON");
        }

        [TestMethod]
        public void SupportDialog_EverySystemItOffers_WritesASupport()
        {
            AmCondition support = createAndAssign(ConditionSubject.Surface, "Supports", ConditionType.Constraint, "surfaces", 1,
                vm => vm.Constraint.ActivateConstraintZ = true);
            // A second view model is opened on the existing condition, and OK is never run on it.
            // Each check therefore reads support.InpString() right after the setter changes the
            // system.
            var vm2 = new AmConditionsViewModel(support, true);

            // Goes through every system the dialog lists, so a system that writes no SUPPORT line
            // fails with its name in the message.
            foreach (BcCoordinateSystem system in vm2.Constraint.CoordinateSystems.Select(i => i.EnumItem))
            {
                vm2.Constraint.SelectedCoordinateSystem = system;
                StringAssert.Contains(support.InpString(), "SUPPORT ", $"A support in the {system} system writes no support.");
            }
        }

        [TestMethod]
        public void InclinedPlaneSupport_WithSlaveY_WritesThePlaneOfSlaveX()
        {
            // Vector (1, 2, 0): slave ux writes ux = 2 uy, so slave uy writes uy = 0.5 ux.
            AmCondition support = createAndAssign(ConditionSubject.Point, "Supports", ConditionType.Constraint, "points", 1, vm =>
            {
                vm.Constraint.SelectedCoordinateSystem = BcCoordinateSystem.InclinedPlane;
                vm.Constraint.Vector_Y = 2;
                // With uy as the slave, the plane relation is solved for uy: 1 / 2 = 0.5 times ux.
                vm.Constraint.SelectedDisplacement = DisplacementDirection.uy;
            });

            StringAssert.Contains(support.InpString(), "dof 1 * 0.5 VALUE 0.0");
        }

        [TestMethod]
        public void UniversalForce_OnAPoint_DefinesTheSelectionsItNames()
        {
            createAndAssign(ConditionSubject.Point, "Forces", ConditionType.LoadForceUniversally, "points", 1,
                vm => { vm.LoadForceUniversally.ActivateForceZ = true; vm.LoadForceUniversally.Force = -1000; });
            string inp = writeLoadCases();

            // The load must name its selection, and the file must also define it and a real-valued
            // selection of the same name ending in _Load.
            StringAssert.Contains(inp, "MNODE_IDS \"LOAD_UNIVERSALLY_Point_1_Interval2\"");
            StringAssert.Contains(inp, "SELECTION \"LOAD_UNIVERSALLY_Point_1_Interval2\" LIST 1");
            StringAssert.Contains(inp, "SELECTION_REAL \"LOAD_UNIVERSALLY_Point_1_Interval2_Load\" LIST ");
        }

        [TestMethod]
        public void ShippedElasticMaterial_FollowsTheInpValuesFormat()
        {
            // E3 gives one digit, the point, three decimals and an exponent of at least three
            // digits, as in 1.235E-001; the regex expects this form for E and MU.
            ProjectSettings.Instance.InpValuesFormat = "E3";
            string inp = writeInp(modelScript());

            Assert.IsTrue(Regex.IsMatch(inp, @"\n E \d\.\d{3}E\+\d{3}\n MU \d\.\d{3}E[+-]\d{3}\n"), "The elastic material ignores the INP values format.");
        }

        /// <summary>
        /// INP values format Automatic, chosen on the Text formats page: the elastic material
        /// writes its values as the other INP writers do with no format (every digit).
        /// </summary>
        [TestMethod]
        public void ShippedElasticMaterial_UnderAutomaticInpValuesFormat_WritesEveryDigit()
        {
            // The format is set through the Text formats page's view model and applied, the same
            // path a user takes.
            var textFormats = new ProjectTextFormatsUSViewModel(false);
            textFormats.InpValuesFormatType = RennoVex.ValueFormatTypes.Automatic;
            textFormats.ApplyChanges();
            StringBuilder script = modelScript();
            // Under E3 this value would be written as 1.235E-001; under Automatic all seven
            // decimals must stay.
            script.AppendLine(@"materialEdit(name = ""Concrete"", parameter = ""Poisson's ratio"", value = 0.1234567)");

            StringAssert.Contains(writeInp(script), "\n MU 0.1234567\n");
        }

        /// <summary>
        /// The box model with a load case of the given type in the task's interval, and one
        /// condition of the given kind made in its dialog, confirmed and assigned to one entity.
        /// </summary>
        private static AmCondition createAndAssign(ConditionSubject subject, string loadType, ConditionType type, string entities, int id, Action<AmConditionsViewModel> edit)
        {
            // The model script runs only while no solid exists, so later calls in the same test
            // reuse the model and its ids.
            if (DataCenter.Instance.GmSolids.Count == 0)
                ScriptExecuteCommand.Instance.Execute(modelScript().ToString());
            // The load case takes its load type as its name, is created once and is added to
            // Interval 1 of Task.
            if (!DataCenter.Instance.AmLoadCases.Any(l => l.Name == loadType))
                ScriptExecuteCommand.Instance.Execute(
                    $"loadCase(name = \"{loadType}\", loadType = \"{loadType}\", loadCategory = \"Undefined\")\n" +
                    $"intervalLoadCasesAdd(task = \"Task\", interval = \"Interval 1\", loadCases = \"{loadType}\")");

            var vm = new AmConditionsViewModel(subject, DataCenter.Instance.AmLoadCases.Single(l => l.Name == loadType));
            // The type is set before edit runs, so edit works on the kind of condition being
            // created.
            vm.ConditionType = type;
            edit(vm);
            // OK redraws the window manager's viewports (none here).
            if (PreWindowManager.Instance == null)
                new PreWindowManager(null, null);
            // OK must close the dialog with DialogResult true; otherwise nothing below should be
            // stored.
            vm.OKCommand.Execute(null);
            Assert.AreEqual(true, vm.DialogResult);
            // The same stamp is passed to the load case link, the add and the function records
            // below.
            var stamp = BoundaryConditionCreateCommand.Instance.Stamp;
            vm.Condition.SetLoadCase(vm.LoadCase, true, true, stamp);
            DataCenter.Instance.AmConditions.Add(vm.Condition, true, stamp);
            vm.LoadCase.UpdateLinkIds();
            BoundaryConditionCreateCommand.AddActivatedFunctionsToDatabase(vm.Condition, stamp);

            // Assigned through the script command; the assert that follows fails with the type and
            // entity if the assignment was refused.
            ScriptExecuteCommand.Instance.Execute($"conditionToGeometryAssign(name = \"{vm.Condition.Name}\", {entities} = [{id}])");
            Assert.AreEqual(1, vm.Condition.AssignedGeometry.Count, $"The {type} was refused on {entities} {id}.");
            return vm.Condition;
        }

        /// <summary>
        /// Walks the logical tree depth first and collects every TextBox; the search does not go
        /// into a TextBox's own children.
        /// </summary>
        private static IEnumerable<TextBox> textBoxes(DependencyObject parent)
        {
            return LogicalTreeHelper.GetChildren(parent).OfType<DependencyObject>()
                .SelectMany(c => c is TextBox t ? new[] { t } : textBoxes(c));
        }

        /// <summary>
        /// An empty script, so only the project built so far is written.
        /// </summary>
        private static string writeLoadCases()
        {
            return writeInp(new StringBuilder());
        }
    }
}
