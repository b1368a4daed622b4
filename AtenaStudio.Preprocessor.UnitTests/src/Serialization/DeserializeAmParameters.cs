/*
 * Builds a small project in XML with three load cases, four solver parameter sets and one layer.
 * It sets the analysis type to static, passes the XML to
 * DeserializeHelper.DeserializeSerializeDeserialize, and runs the shared geometry validity check.
 * It then asserts attribute by attribute that the parameter sets in
 * DataCenter.Instance.AmParameters hold the values written in the XML. Before each test, the
 * deserializing flag is switched on and then the shared per-test initialization runs. The shared
 * common test class also does the class-level setup and the cleanup after each test.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Text;
using System.Windows.Media;
using Settings = AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
	/// <summary>
	/// Deserialization tests for AmParameters
	/// </summary>
	[TestClass]
	public class DeserializeAmParameters
	{
		public DeserializeAmParameters()
		{
		}

		/// <summary>
		/// Backing field for TestContext, which the test framework assigns before the tests run; no
		/// test here reads it.
		/// </summary>
		private TestContext testContextInstance;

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

		/// <summary>
		/// Use ClassInitialize to run code before running the first test in the class
		/// </summary>
		/// <param name="testContext">Test context</param>
		[ClassInitialize()]
		public static void TestClassInitialize(TestContext testContext)
		{
			// Runs once before the first test in this class, delegating all class-level setup to
			// the common test class.
			Common.CommonUnitTestsClass.TestClassInitialize();
		}

		/// <summary>
		/// Use TestCleanup to run code after each test has run
		/// </summary>
		[TestCleanup()]
		public void TestCleanup()
		{
			// Runs after every test so that state left by one test's deserialization goes through
			// the shared cleanup before the next test starts.
			Common.CommonUnitTestsClass.TestCleanup();
		}

		/// <summary>
		/// Use TestInitialize to run code before running each test
		/// </summary>
		[TestInitialize()]
		public void TestInitialize()
		{
			// Switched on before the shared initialization call, so the flag is already set while
			// that initialization runs and while the test deserializes.
			Settings.ActiveState.Deserializing = true;

			Common.CommonUnitTestsClass.TestInitialize(false);
		}

		#region Test methods

		/// <summary>
		/// Deserialize AmParameter test
		/// </summary>
		[TestMethod]
		public void DeserializeAmParameter()
		{
			//	create test data and set it to output
			StringBuilder testOutputData = new StringBuilder();

			// The XML is built line by line and mirrors the saved project layout: an empty
			// Geometry element, then load cases, solution parameter sets and layers. The closing
			// Data tag is indented differently, which has no effect on the XML.
			testOutputData.AppendLine(@"<Data>");
			testOutputData.AppendLine(@"    <Geometry />");
			testOutputData.AppendLine(@"    <LoadCases>");
			// Three load cases with distinct load types and categories. No assertion checks them,
			// but they are part of the data passed through the round trip and the geometry check.
			testOutputData.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInSubincrement=""False"" Color=""#FF008000"" />");
			testOutputData.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInSubincrement=""False"" Color=""#FF0000FF"" />");
			testOutputData.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInSubincrement=""False"" Color=""#FFFF0000"" />");
			testOutputData.AppendLine(@"    </LoadCases>");
			testOutputData.AppendLine(@"    <SolutionParameters>");
			// The first set turns on all four option flags. It carries LineSearch,
			// ConditionalBreakCriteria and Others child elements, and the asserts for set 1 check
			// the values in each of them.
			testOutputData.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton_LU"" Description=""Description..."" AutomaticName=""False"" UseLineSearch=""True"" UseCustomBreakCriteria=""True"" UseIterationWithLowestError=""True"" RepeatNoConvergedStep=""True"">");
			// Numbers are written in the forms a serializer might emit, such as "1.2E-05". The
			// asserts below compare them with plain decimal literals of the same value.
			testOutputData.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""FullNR"" LinearSolver=""LU"" IterationLimit=""30"" NegligibleSizeType=""Absolute"" NegligibleSizeAbsolute=""0.001"" ConvergenceMainCriteria_1=""0.0024"" ConvergenceMainCriteria_2=""0.003"" ConvergenceMainCriteria_3=""0.004"" ConvergenceMainCriteria_4=""1.2E-05"" />");
			testOutputData.AppendLine(@"        <LineSearch LineSearchIteration=""WithoutIterations"" LineSearchIterationLimit=""4"" UnbalancedEnergyLimit=""0.6"" MinimumEta=""0.2"" MaximumEta=""1.1"" />");
			testOutputData.AppendLine(@"        <ConditionalBreakCriteria ConvergenceIterCriteria_1=""20000"" ConvergenceStepCriteria_1=""12"" ConvergenceIterCriteria_2=""30000"" ConvergenceStepCriteria_2=""13"" ConvergenceIterCriteria_3=""40000"" ConvergenceStepCriteria_3=""14"" ConvergenceIterCriteria_4=""90000"" ConvergenceStepCriteria_4=""150"" />");
			testOutputData.AppendLine(@"        <Others BestIterationForCriteria_1=""True"" BestIterationForCriteria_2=""False"" BestIterationForCriteria_3=""False"" BestIterationForCriteria_4=""True"" BestIterationMinId=""20"" StepLoadReductionAllowance=""10"" ReduceStepLoadCoeff=""0.6"" />");
			testOutputData.AppendLine(@"      </AmParameters>");
			// The second set uses ArcLength and has no Description attribute. Its General element
			// names PARDISO with ExtendAccuracyFactor 2, but only the solution method and the
			// ArcLength child are asserted for it.
			testOutputData.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
			testOutputData.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""FullNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
			testOutputData.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""VariableProgressive"" LoadDisplacementRatio=""0.3"" LoadingDisplacement=""BerganConstant"" ReferenceNumberOfIterations=""4"" BaseStepLength=""Previous"" StepLengthAtNode=""True"" StepLengthOnceNode=""12"" StepLengthOnceDirection=""y"" StepLengthOnceMultiplier=""0.04"" />");
			testOutputData.AppendLine(@"      </AmParameters>");
			// The third set combines ModifiedNR, PARDISO and an absolute negligible size. This
			// differs from set 1, which uses FullNR with LU.
			testOutputData.AppendLine(@"      <AmParameters Id=""3"" Name=""Newton_PARDISO"" AutomaticName=""False"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
			testOutputData.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""3"" PardisoRequiredAccuracy=""1E-07"" IterationLimit=""60"" NegligibleSizeType=""Absolute"" NegligibleSizeAbsolute=""1E-06"" ConvergenceMainCriteria_1=""0.005"" ConvergenceMainCriteria_2=""0.006"" ConvergenceMainCriteria_3=""0.007"" ConvergenceMainCriteria_4=""8E-05"" />");
			testOutputData.AppendLine(@"      </AmParameters>");
			// The fourth set is the only one with SolverIterationLimit and uses a relative
			// negligible size. Its assertions focus on the DCG-specific attributes.
			testOutputData.AppendLine(@"      <AmParameters Id=""4"" Name=""Newton_DCG"" AutomaticName=""False"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
			testOutputData.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""DCG"" ExtendAccuracyFactor=""3"" SolverIterationLimit=""5000"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""5E-07"" ConvergenceMainCriteria_1=""0.004"" ConvergenceMainCriteria_2=""0.005"" ConvergenceMainCriteria_3=""0.006"" ConvergenceMainCriteria_4=""8E-05"" />");
			testOutputData.AppendLine(@"      </AmParameters>");
			testOutputData.AppendLine(@"    </SolutionParameters>");
			testOutputData.AppendLine(@"    <Layers>");
			testOutputData.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" IsActive=""True"" Color=""#FF008000"" />");
			testOutputData.AppendLine(@"    </Layers>");
			testOutputData.AppendLine(@"  </Data>");

			//	set analysis type
			Settings.ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

			//	process helper
			DeserializeHelper.DeserializeSerializeDeserialize(testOutputData);

			//	check geometry validity
			DeserializeHelper.CheckGeometryValidity();

			//	check am parameters data
			AmParameters amParameters = DataCenter.Instance.AmParameters[1];
			// The test expects AmParameters[1] to return the set whose XML Id is 1, named
			// Newton_LU. If the collection were indexed from zero by position, [1] would be
			// Arc-Length instead.
			Assert.AreEqual(amParameters.Name, "Newton_LU");
			Assert.AreEqual(amParameters.Description, "Description...");
			Assert.AreEqual(amParameters.AutomaticName, false);

			Assert.AreEqual(amParameters.UseLineSearch, true);
			Assert.AreEqual(amParameters.UseCustomBreakCriteria, true);
			Assert.AreEqual(amParameters.UseIterationWithLowestError, true);
			Assert.AreEqual(amParameters.RepeatNoConvergedStep, true);

			Assert.AreEqual(amParameters.SolutionMethod, Settings.SolutionMethod.NewtonRaphson);
			Assert.AreEqual(amParameters.OptimizationAlgorithm, Settings.OptimizationAlgorithm.Sloan);
			Assert.AreEqual(amParameters.SolutionMethodSubtype, Settings.SolutionMethodSubtype.FullNR);
			Assert.AreEqual(amParameters.LinearSolver, Settings.LinearSolverType.LU);
			Assert.AreEqual(amParameters.IterationLimit, 30);
			Assert.AreEqual(amParameters.NegligibleSizeType, Settings.NegligibleSizeType.Absolute);
			Assert.AreEqual(amParameters.NegligibleSizeAbsolute, 0.001);
			// Exact double equality works here because the string "0.0024" and the literal 0.0024
			// both convert to the nearest representable double, so no tolerance is needed.
			Assert.AreEqual(amParameters.ConvergenceMainCriteria_1, 0.0024);
			Assert.AreEqual(amParameters.ConvergenceMainCriteria_2, 0.003);
			Assert.AreEqual(amParameters.ConvergenceMainCriteria_3, 0.004);
			// "1.2E-05" in the XML and the literal 0.000012 denote the same decimal value, so they
			// produce the same double.
			Assert.AreEqual(amParameters.ConvergenceMainCriteria_4, 0.000012);

			// The line-search values come from the LineSearch child of set 1, which is present
			// because UseLineSearch is True.
			Assert.AreEqual(amParameters.LineSearchIteration, Settings.LineSearchIterationsUsage.WithoutIterations);
			Assert.AreEqual(amParameters.LineSearchIterationLimit, 4);
			Assert.AreEqual(amParameters.UnbalancedEnergyLimit, 0.6);
			Assert.AreEqual(amParameters.MinimumEta, 0.2);
			Assert.AreEqual(amParameters.MaximumEta, 1.1);

			// The break criteria appear as whole numbers in the XML, such as "20000", and are
			// compared with double literals such as 20000.0.
			Assert.AreEqual(amParameters.ConvergenceIterCriteria_1, 20000.0);
			Assert.AreEqual(amParameters.ConvergenceStepCriteria_1, 12.0);
			Assert.AreEqual(amParameters.ConvergenceIterCriteria_2, 30000.0);
			Assert.AreEqual(amParameters.ConvergenceStepCriteria_2, 13.0);
			Assert.AreEqual(amParameters.ConvergenceIterCriteria_3, 40000.0);
			Assert.AreEqual(amParameters.ConvergenceStepCriteria_3, 14.0);
			Assert.AreEqual(amParameters.ConvergenceIterCriteria_4, 90000.0);
			Assert.AreEqual(amParameters.ConvergenceStepCriteria_4, 150.0);

			// In the XML only criteria 1 and 4 are True, so these four checks cover both boolean
			// values.
			Assert.AreEqual(amParameters.BestIterationForCriteria_1, true);
			Assert.AreEqual(amParameters.BestIterationForCriteria_2, false);
			Assert.AreEqual(amParameters.BestIterationForCriteria_3, false);
			Assert.AreEqual(amParameters.BestIterationForCriteria_4, true);
			// These three values come from the Others element: 20, 10 and 0.6.
			Assert.AreEqual(amParameters.BestIterationMinId, 20);
			Assert.AreEqual(amParameters.StepLoadReductionAllowance, 10);
			Assert.AreEqual(amParameters.ReduceStepLoadCoeff, 0.6);

			//	check am parameters data
			amParameters = DataCenter.Instance.AmParameters[2];
			// Only the solution method and the ArcLength child are verified for set 2. Its General
			// and flag attributes are not asserted.
			Assert.AreEqual(amParameters.SolutionMethod, Settings.SolutionMethod.ArcLength);

			Assert.AreEqual(amParameters.ArcLengthType, Settings.ArcLengthType.ConsistentlyLinearised);
			Assert.AreEqual(amParameters.ArcLengthOptimization, Settings.ArcLengthOptimization.VariableProgressive);
			Assert.AreEqual(amParameters.LoadDisplacementRatio, 0.3);
			Assert.AreEqual(amParameters.LoadingDisplacement, Settings.ArcLengthLoadingDisplacement.BerganConstant);
			Assert.AreEqual(amParameters.ReferenceNumberOfIterations, 4);
			// "Previous" maps by name to Settings.ArcLengthBaseStepLength.Previous.
			Assert.AreEqual(amParameters.BaseStepLength, Settings.ArcLengthBaseStepLength.Previous);
			Assert.AreEqual(amParameters.StepLengthAtNode, true);
			Assert.AreEqual(amParameters.StepLengthOnceNode, 12);
			// The XML value "y" matches the lowercase enum member Settings.StepLengthDirection.y
			// by name.
			Assert.AreEqual(amParameters.StepLengthOnceDirection, Settings.StepLengthDirection.y);
			Assert.AreEqual(amParameters.StepLengthOnceMultiplier, 0.04);

			//	check am parameters data
			amParameters = DataCenter.Instance.AmParameters[3];
			// Set 3 checks every General attribute except ExtendAccuracyFactor's sibling fields
			// from other sets, including the PARDISO-specific accuracy.
			Assert.AreEqual(amParameters.SolutionMethod, Settings.SolutionMethod.NewtonRaphson);
			Assert.AreEqual(amParameters.OptimizationAlgorithm, Settings.OptimizationAlgorithm.Sloan);
			Assert.AreEqual(amParameters.SolutionMethodSubtype, Settings.SolutionMethodSubtype.ModifiedNR);
			Assert.AreEqual(amParameters.LinearSolver, Settings.LinearSolverType.PARDISO);
			Assert.AreEqual(amParameters.ExtendAccuracyFactor, 3.0);
			// "1E-07" in the XML equals the literal 0.0000001.
			Assert.AreEqual(amParameters.PardisoRequiredAccuracy, 0.0000001);
			Assert.AreEqual(amParameters.IterationLimit, 60);
			Assert.AreEqual(amParameters.NegligibleSizeType, Settings.NegligibleSizeType.Absolute);
			// "1E-06" in the XML equals the literal 0.000001, stored under the absolute size
			// because NegligibleSizeType is Absolute.
			Assert.AreEqual(amParameters.NegligibleSizeAbsolute, 0.000001);
			Assert.AreEqual(amParameters.ConvergenceMainCriteria_1, 0.005);
			Assert.AreEqual(amParameters.ConvergenceMainCriteria_2, 0.006);
			Assert.AreEqual(amParameters.ConvergenceMainCriteria_3, 0.007);
			Assert.AreEqual(amParameters.ConvergenceMainCriteria_4, 0.00008);

			//	check am parameters data
			amParameters = DataCenter.Instance.AmParameters[4];
			// Set 4 checks only the linear solver, ExtendAccuracyFactor and SolverIterationLimit.
			Assert.AreEqual(amParameters.LinearSolver, Settings.LinearSolverType.DCG);
			Assert.AreEqual(amParameters.ExtendAccuracyFactor, 3.0);
			// SolverIterationLimit appears only in set 4's XML, written as "5000".
			Assert.AreEqual(amParameters.SolverIterationLimit, 5000);
		}

		#endregion
	}
}
