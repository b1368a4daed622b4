/*
 * These tests cover the solution-parameters and monitor view models and how global parameters
 * behave when deleted, several of them taking the model through
 * DeserializeHelper.SerializeDeserialize(true). Model state lives in DataCenter.Instance and is
 * filled by script commands run through ScriptExecuteCommand. After each round trip the tests
 * fetch objects from DataCenter again rather than reusing earlier references. The shared
 * CommonUnitTestsClass helper sets up the class once and sets up and cleans up around each test.
 */
using System.Linq;
using System.Windows;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// The solution-parameters dialog, the monitor dialog and the global-parameters table in the
    /// static 3D project the tests start in, through Save and Open.
    /// </summary>
    [TestClass]
    public class SolutionParametersAndMonitors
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
            // Unlike the deserialize test class, these tests leave the deserializing flag
            // untouched before the shared initialization.
            CommonUnitTestsClass.TestInitialize(true);
        }

        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        [TestMethod]
        public void SolutionParametersDialog_InStaticProject_OffersLineSearchAndRepeatStep_AndResetsToTheStaticCriteria()
        {
            // As Solution parameters > Create opens its dialog.
            var vm = new AmParametersViewModel();
            // Built without an existing AmParameters, the view model reflects the static project:
            // line search shown and repeating a non-converged step enabled.
            Assert.AreEqual(Visibility.Visible, vm.LineSearchVisibility);
            Assert.IsTrue(vm.RepeatNoConvergedStepIsEnabled);

            // Ticking then unticking "Use custom break criteria" loads the static defaults.
            vm.UseCustomBreakCriteria = true;
            vm.UseCustomBreakCriteria = false;
            // Two entries of the static default table, looked up by the property names, stand for
            // the whole set of criteria.
            Assert.AreEqual(AmParametersConstants.DefaultBreakCriteriaCDS["ConvergenceStepCriteria_1"], vm.Parameters.ConvergenceStepCriteria_1);
            Assert.AreEqual(AmParametersConstants.DefaultBreakCriteriaCDS["ConvergenceIterCriteria_4"], vm.Parameters.ConvergenceIterCriteria_4);
        }

        [TestMethod]
        public void SolutionParameters_StiffnessUpdateAndPredictor_AreKeptThroughSaveAndOpen()
        {
            // Modified NR (the default) with the stiffness updated each iteration and the tangent
            // predictor, chosen in the edit dialog.
            ScriptExecuteCommand.Instance.Execute("solutionParameters(name = \"Parameters\")");
            // The view model wraps the single AmParameters the script created, and nothing else
            // stores the edits before the round trip, so the test relies on its setters reaching
            // that object.
            var vm = new AmParametersViewModel(DataCenter.Instance.AmParameters.Single());
            vm.UpdateStrategy = UpdateStrategy.EachIteration;
            vm.PredictorType = PredictorType.Tangential;

            // Saves and reopens the model, after which the parameters are looked up again from
            // DataCenter.
            DeserializeHelper.SerializeDeserialize(true);

            AmParameters opened = DataCenter.Instance.AmParameters.Single();
            // The subtype was never set, so this checks that the default survives alongside the
            // edited values.
            Assert.AreEqual(SolutionMethodSubtype.ModifiedNR, opened.SolutionMethodSubtype);
            Assert.AreEqual(UpdateStrategy.EachIteration, opened.UpdateStrategy);
            Assert.AreEqual(PredictorType.Tangential, opened.PredictorType);
        }

        [TestMethod]
        public void MonitorDialog_PointAtNode_OffersReactionsStrainAndSummation()
        {
            // As Monitor > Point opens its dialog; the reaction is taken at the nearest node.
            var vm = new AmMonitorViewModel(MonitorSubject.Point);
            vm.NearestElement = NearestElement.Node;

            // Each list item carries its enum value in EnumItem, cast back so it can be compared
            // with enum members.
            var quantities = vm.OutputDataTypes.Select(i => (OutputDataType)i.EnumItem).ToList();
            CollectionAssert.Contains(quantities, OutputDataType.Reactions);
            CollectionAssert.Contains(quantities, OutputDataType.Strain);
            var operations = vm.MathOperations.Select(i => (MathOperation)i.EnumItem).ToList();
            CollectionAssert.Contains(operations, MathOperation.Summation);
            CollectionAssert.Contains(operations, MathOperation.Average);
        }

        [TestMethod]
        public void GlobalParameterUsedByAPoint_Deleted_ThePointKeepsItsCoordinatesThroughSaveAndOpen()
        {
            // The table's Delete records the delete line for the selected parameter.
            ScriptExecuteCommand.Instance.Execute(
                "globalParameter(equation = \"x = 5\")\n" +
                "point(location = [\"x\", 0, 0])\n" +
                "delete(globalParameters = [1])");
            // The parameter list is empty now, while the point created with "x" as its X
            // coordinate remains.
            Assert.AreEqual(0, DataCenter.Instance.GlobalParameters.Count);

            // Open skips a point whose coordinate names a missing parameter, which the point
            // count check of the round trip reports.
            DeserializeHelper.SerializeDeserialize(true);
            // 5.0 is the value x had, so the point has kept the coordinate as a plain number.
            Assert.AreEqual(5.0, DataCenter.Instance.GmPoints.Single().X);
        }

        [TestMethod]
        public void GlobalParameterUsedByAPointsX_Deleted_ItsZFollowsTheOtherParameterThroughUndoAndSaveAndOpen()
        {
            ScriptExecuteCommand.Instance.Execute(
                "globalParameter(equation = \"a = 5\")\n" +
                "globalParameter(equation = \"b = 2\")\n" +
                "point(location = [\"a\", 0, \"b\"])");
            // The delete runs as its own script, so the Undo that follows reverses only the delete
            // and restores parameter a.
            ScriptExecuteCommand.Instance.Execute("delete(globalParameters = [1])");
            UndoCommand.Instance.Execute(null);
            var point = DataCenter.Instance.GmPoints.Single();
            Assert.AreEqual("a", point.ValueOrExpressionX.ValueOrExpressionText);
            Assert.IsTrue(DataCenter.Instance.GlobalParameters.All(p => p.RegisteredEntities.ContainsKey(point)), "Undo must register the restored point with both parameters.");

            // Id 1 again names a, which the Undo brought back.
            ScriptExecuteCommand.Instance.Execute("delete(globalParameters = [1])");
            DeserializeHelper.SerializeDeserialize(true);

            point = DataCenter.Instance.GmPoints.Single();
            // After reopening, X is a number again (5, from a), Z still refers to b, and b, the
            // only parameter left, still lists the point.
            Assert.IsFalse(point.ValueOrExpressionX.IsDefinedExpression);
            Assert.AreEqual(5.0, point.X);
            Assert.AreEqual("b", point.ValueOrExpressionZ.ValueOrExpressionText);
            Assert.IsTrue(DataCenter.Instance.GlobalParameters.Single().RegisteredEntities.ContainsKey(point));
        }
    }
}
