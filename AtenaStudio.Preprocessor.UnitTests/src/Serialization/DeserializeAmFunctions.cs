/*
 * Tests that analytic functions survive a round trip through the data document format. Each test
 * builds an XML data document in a StringBuilder and hands it to DeserializeHelper. It then reads
 * the resulting function back from the shared DataCenter.Instance and asserts its properties,
 * series, range rules and values. The per-test setup sets ActiveState.Deserializing before the
 * common initialization, and a common cleanup runs after each test. One test covers a
 * coordinate-list function and the other an equation-defined one.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.UnitTests.Common;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;


namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// Unit tests for deserialization of analytic functions.
    /// </summary>
    [TestClass]
    public class DeserializeAmFunctions
    {
        #region TEST CONTEXT

        /// <summary>
        /// Backing field for TestContext, which MSTest assigns on each test class instance before
        /// tests run.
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

        #endregion

        #region TEST INITIALIZE AND CLEANUP
        /// <summary>
        /// Test class initializer.
        /// </summary>
        /// <param name="testContext">Test context.</param>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Runs once, before any test in this class, so shared setup happens a single time
            // rather than per test.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Clean up after unit test.
        /// For more information on writing tests, see
        /// >http://go.microsoft.com/fwlink/?LinkID=521046
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            // Runs after every test so state left in shared singletons such as DataCenter.Instance
            // is reset before the next test starts.
            CommonUnitTestsClass.TestCleanup();
        }

        //Use TestInitialize to run code before running each test 
        [TestInitialize]
        public void TestInitialize()
        {
            // The flag is set before the common initializer runs, so it is already in effect
            // during that setup and for the whole test that follows.
            ActiveState.Deserializing = true;
            CommonUnitTestsClass.TestInitialize(false);
        }
        #endregion

        #region VALIDATIONS
        /// <summary>
        /// A test for deserialization and validation for total analytic functions.
        /// </summary>
        [TestMethod]
        public void DeserializeAmFunction_Total()
        {
            // The document carries load cases, solution parameters and a layer as well as the
            // function. Only the Functions section is asserted below, apart from the general
            // geometry validity check.
            var s = new StringBuilder();
            s.AppendLine("<Data>");
            s.AppendLine("    <Geometry />");
            s.AppendLine("    <LoadCases>");
            s.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            s.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            s.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            s.AppendLine("    </LoadCases>");
            s.AppendLine("    <SolutionParameters>");
            s.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            s.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            s.AppendLine("      </AmParameters>");
            s.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            s.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            s.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            s.AppendLine("      </AmParameters>");
            s.AppendLine("    </SolutionParameters>");
            s.AppendLine("    <Functions>");
            s.AppendLine("      <AmFunction Id=\"1\" Name=\"My function\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            // Ranges use '|' to separate intervals; '(' or ')' marks an open end and '[' or ']' a
            // closed one. The series values are a "; "-separated list, so this line yields five
            // doubles starting at 0 and 1.1.
            s.AppendLine("        <HorizontalSeries Name=\"xAxis\" Unit=\"dm\" MustBeMonotone=\"False\" StandardRange=\"[-10 ; 0) | (0 ; 10]\" LimitRange=\"(-100 ; 100)\">0; 1.1; 2.1; 3.1; 4.1</HorizontalSeries>");
            // Its LimitRange holds two intervals, unlike the single-interval LimitRange of the
            // horizontal series, which determines which rule type is expected for each below.
            s.AppendLine("        <VerticalSeries Name=\"yAxis\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"rad\" MustBeMonotone=\"True\" StandardRange=\"(-5 ; 5] | [8 ; 10)\" LimitRange=\"(-20 ; 20) | (40; 80]\">0.1; 3.1; 4.1; 5.1; 7.1</VerticalSeries>");
            s.AppendLine("      </AmFunction>");
            s.AppendLine("    </Functions>");
            s.AppendLine("    <Layers>");
            s.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Color=\"#FF008000\" />");
            s.AppendLine("    </Layers>");
            s.AppendLine("  </Data>");

            // The assertions that follow read only from DataCenter.Instance, so whatever state
            // this helper leaves in that singleton is what gets checked.
            DeserializeHelper.DeserializeSerializeDeserialize(s);

            // check if everything was correctly serialized

            DeserializeHelper.CheckGeometryValidity();

            // The cast exposes PreprocessorCollection's indexer. The argument 1 equals the Id
            // attribute of the only AmFunction element in the document.
            var amFunction = ((PreprocessorCollection<AmFunction>)DataCenter.Instance.AmFunctions)[1];
            Assert.AreEqual(amFunction.Name, "My function");
            Assert.AreEqual(amFunction.FunctionType, AmFunctionType.Total);
            Assert.AreEqual(amFunction.CanChangeFunctionType, true);
            Assert.AreEqual(amFunction.IsDefinedByListOfCoords, true);

            var horizSeries = amFunction.HorizontalSeries;
            Assert.AreEqual(horizSeries.Name, "xAxis");
            Assert.AreEqual(horizSeries.Unit, "dm");
            Assert.AreEqual(horizSeries.MustBeMonotone, false);

            // A failed 'as' cast gives null, and the next line then throws a
            // NullReferenceException, so a wrong rule type still fails the test.
            var rule = horizSeries.StandardRangesRule as RuleDistinctIntervals<double>;
            // Intervals is enumerated with LINQ, and the ElementAt calls assume the intervals keep
            // the order in which they appear in the attribute text.
            Assert.AreEqual(rule.Intervals.Count(), 2);
            // "[-10 ; 0)" gives Min -10 and Max 0, closed on the left because of '[' and open on
            // the right because of ')'.
            var interval = rule.Intervals.ElementAt(0);
            Assert.AreEqual(interval.Min, -10);
            Assert.AreEqual(interval.Max, 0);
            Assert.AreEqual(interval.IsLeftOpen, false);
            Assert.AreEqual(interval.IsRightOpen, true);
            // "(0 ; 10]" is the mirror case: open at 0, closed at 10.
            interval = rule.Intervals.ElementAt(1);
            Assert.AreEqual(interval.Min, 0);
            Assert.AreEqual(interval.Max, 10);
            Assert.AreEqual(interval.IsLeftOpen, true);
            Assert.AreEqual(interval.IsRightOpen, false);

            // A LimitRange with one interval, "(-100 ; 100)", is expected as a RuleInterval
            // exposing a single Interval, not as a distinct-intervals rule. Both ends are open.
            interval = (horizSeries.LimitRangesRule as RuleInterval<double>).Interval;
            Assert.AreEqual(interval.Min, -100);
            Assert.AreEqual(interval.Max, 100);
            Assert.AreEqual(interval.IsLeftOpen, true);
            Assert.AreEqual(interval.IsRightOpen, true);

            // AreEqual without a delta compares the doubles exactly, so each parsed value must
            // equal the C# literal, for example the text 1.1 against the literal 1.1.
            Assert.AreEqual(horizSeries.Values[0], 0);
            Assert.AreEqual(horizSeries.Values[1], 1.1);
            Assert.AreEqual(horizSeries.Values[2], 2.1);
            Assert.AreEqual(horizSeries.Values[3], 3.1);
            Assert.AreEqual(horizSeries.Values[4], 4.1);

            // The XML holds one VerticalSeries element, so the first entry of the collection is
            // the one under test.
            var vertSeries = amFunction.VerticalSeries[0];
            Assert.AreEqual(vertSeries.Name, "yAxis");
            Assert.AreEqual(vertSeries.Unit, "rad");
            Assert.AreEqual(vertSeries.MustBeMonotone, true);

            // The rule variable is reused. "(-5 ; 5]" is open at -5 and closed at 5, and "[8 ;
            // 10)" is closed at 8 and open at 10.
            rule = vertSeries.StandardRangesRule as RuleDistinctIntervals<double>;
            Assert.AreEqual(rule.Intervals.Count(), 2);
            interval = rule.Intervals.ElementAt(0);
            Assert.AreEqual(interval.Min, -5);
            Assert.AreEqual(interval.Max, 5);
            Assert.AreEqual(interval.IsLeftOpen, true);
            Assert.AreEqual(interval.IsRightOpen, false);
            interval = rule.Intervals.ElementAt(1);
            Assert.AreEqual(interval.Min, 8);
            Assert.AreEqual(interval.Max, 10);
            Assert.AreEqual(interval.IsLeftOpen, false);
            Assert.AreEqual(interval.IsRightOpen, true);

            // "(-20 ; 20) | (40; 80]" has two intervals, so a RuleDistinctIntervals is expected
            // here. The missing space before 80 in the second interval is still expected to parse
            // to Min 40 and Max 80.
            rule = vertSeries.LimitRangesRule as RuleDistinctIntervals<double>;
            interval = rule.Intervals.ElementAt(0);
            Assert.AreEqual(interval.Min, -20);
            Assert.AreEqual(interval.Max, 20);
            Assert.AreEqual(interval.IsLeftOpen, true);
            Assert.AreEqual(interval.IsRightOpen, true);
            interval = rule.Intervals.ElementAt(1);
            Assert.AreEqual(interval.Min, 40);
            Assert.AreEqual(interval.Max, 80);
            Assert.AreEqual(interval.IsLeftOpen, true);
            Assert.AreEqual(interval.IsRightOpen, false);

            Assert.AreEqual(vertSeries.Values[0], 0.1);
            Assert.AreEqual(vertSeries.Values[1], 3.1);
            Assert.AreEqual(vertSeries.Values[2], 4.1);
            Assert.AreEqual(vertSeries.Values[3], 5.1);
            Assert.AreEqual(vertSeries.Values[4], 7.1);
        }

        /// <summary>
        /// A test for deserialization and validation for incremental analytic functions.
        /// </summary>
        [TestMethod]
        public void DeserializeAmFunction_Incremental()
        {
            // The document matches the first test except for the Functions section, which here
            // describes an equation-defined function.
            var s = new StringBuilder();
            s.AppendLine("<Data>");
            s.AppendLine("    <Geometry />");
            s.AppendLine("    <LoadCases>");
            s.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            s.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            s.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            s.AppendLine("    </LoadCases>");
            s.AppendLine("    <SolutionParameters>");
            s.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            s.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            s.AppendLine("      </AmParameters>");
            s.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            s.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            s.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            s.AppendLine("      </AmParameters>");
            s.AppendLine("    </SolutionParameters>");
            s.AppendLine("    <Functions>");
            // With IsDefinedByListOfCoords set to False, the function carries an Equation, a
            // sample count of 10 and bounds given as text. The series below hold the already
            // sampled points.
            s.AppendLine("      <AmFunction Id=\"1\" Name=\"IncFunction\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"False\" Equation=\"cos(x)\" EquationSamplesCount=\"10\" EquationFrom=\"-pi\" EquationTo=\"pi\">");
            // Ten evenly spaced samples from -pi to pi, with a step of 2*pi/9 ≈ 0.6981. For
            // example, -3.14159 + 0.69813 ≈ -2.44346 is the second value. No Unit or range
            // attributes are given, unlike in the first test.
            s.AppendLine("        <HorizontalSeries Name=\"xx\" MustBeMonotone=\"False\">-3.14159265358979; -2.44346095279206; -1.74532925199433; -1.0471975511966; -0.349065850398866; 0.349065850398866; 1.0471975511966; 1.74532925199433; 2.44346095279206; 3.14159265358979</HorizontalSeries>");
            // Each value is cos of the matching horizontal sample: cos(-pi) = -1 at both ends, and
            // the two samples nearest zero both give about 0.9397, so the list is symmetric.
            s.AppendLine("        <VerticalSeries Name=\"y\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">-1; -0.766044443118978; -0.17364817766693; 0.5; 0.939692620785908; 0.939692620785908; 0.5; -0.17364817766693; -0.766044443118978; -1</VerticalSeries>");
            s.AppendLine("      </AmFunction>");
            s.AppendLine("    </Functions>");
            s.AppendLine("    <Layers>");
            s.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Color=\"#FF008000\" />");
            s.AppendLine("    </Layers>");
            s.AppendLine("  </Data>");

            DeserializeHelper.DeserializeSerializeDeserialize(s);

            // check if everything was correctly serialized

            DeserializeHelper.CheckGeometryValidity();

            var amFunction = ((PreprocessorCollection<AmFunction>)DataCenter.Instance.AmFunctions)[1];
            Assert.AreEqual(amFunction.Name, "IncFunction");
            Assert.AreEqual(amFunction.FunctionType, AmFunctionType.Incremental);
            Assert.AreEqual(amFunction.CanChangeFunctionType, true);
            Assert.AreEqual(amFunction.IsDefinedByListOfCoords, false);
            // Equation, EquationFrom and EquationTo are compared as strings, so "-pi" and "pi"
            // must come back as the original text rather than as evaluated numbers.
            Assert.AreEqual(amFunction.Equation, "cos(x)");
            Assert.AreEqual(amFunction.EquationSamplesCount, 10);
            Assert.AreEqual(amFunction.EquationFrom, "-pi");
            Assert.AreEqual(amFunction.EquationTo, "pi");

            var horizSeries = amFunction.HorizontalSeries;
            Assert.AreEqual(horizSeries.Name, "xx");
            // Only the counts of the series are checked, and both must equal the
            // EquationSamplesCount of 10. The sampled values themselves are not compared.
            Assert.AreEqual(horizSeries.Values.Count, 10);

            var vertSeries = amFunction.VerticalSeries[0];
            Assert.AreEqual(vertSeries.Name, "y");
            Assert.AreEqual(vertSeries.Values.Count, 10);
        }
        #endregion
    }
}
