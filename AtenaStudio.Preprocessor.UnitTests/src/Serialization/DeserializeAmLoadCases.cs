/*
 * Builds an XML document with four analytic model load cases, two solution parameter sets and one
 * layer, and passes it to DeserializeHelper.DeserializeSerializeDeserialize. It then checks that
 * the DataCenter singleton holds four load cases, and that the first and fourth keep their name,
 * description, multiplier, type, category, substep flag and colour. Class setup calls the shared
 * CommonUnitTestsClass initializer once. Each test sets the global deserializing flag,
 * reinitializes through the same helper class and cleans up afterwards, because results are read
 * from global singletons rather than returned values.
 */
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;

using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System.Windows.Media;

using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization {
    /// <summary>
    ///This is a test class for deserialization of analytic model load cases
    ///</summary>
    [TestClass()]
    public class DeserializeAmLoadCases {

        /// <summary>
        /// Backing store for TestContext; the test framework assigns it through the property setter
        /// before tests run.
        /// </summary>
        private TestContext testContextInstance;
        public DeserializeAmLoadCases() { }



        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext {
            get { return testContextInstance; }
            set { testContextInstance = value; }
        }


        #region Additional test attributes

        //You can use the following additional attributes as you write your tests:
        //
        //Use ClassInitialize to run code before running the first test in the class
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext) {
            // Runs once before the first test in the class and delegates to the shared
            // initializer; the framework-supplied testContext is not used.
            CommonUnitTestsClass.TestClassInitialize();
        }


        //Use TestCleanup to run code after each test has run
        [TestCleanup()]
        public void TestCleanup() {
            // Runs after every test and delegates to CommonUnitTestsClass, pairing with
            // TestInitialize below.
            CommonUnitTestsClass.TestCleanup();
        }

        //Use TestInitialize to run code before running each test 
        [TestInitialize()]
        public void TestInitialize() {
            // The global deserializing flag is switched on before the shared initializer is
            // called, so it is already set while that initializer runs and while the test reads
            // the XML.
            ActiveState.Deserializing = true;
            CommonUnitTestsClass.TestInitialize(false);
        }
        #endregion


        /// <summary>
        /// Cases 1 to 3 have ApplyInAllSubsteps False and case 4 has True, so the assertions below
        /// cover both values of that flag.
        /// </summary>
        [TestMethod()]
        public void DeserializeAmLoadCases_ApplyInAllSubsteps() {
            StringBuilder dataString = new StringBuilder();

            dataString.AppendLine("<Data>");
            dataString.AppendLine("    <Geometry />");
            dataString.AppendLine("    <LoadCases>");
            // Case 1 is the most fully specified: it has a description, a non-automatic name, a
            // multiplier of 2.2 and the Earthquake category. Cases 2 and 3 carry no Description
            // attribute and only count toward the total of four.
            dataString.AppendLine("      <AmLoadCase Id=\"1\" Name=\"My body force\" Flag=\"1\" Description=\"ddopti...\" AutomaticName=\"False\" Multiplier=\"2.2\" LoadType=\"BodyForce\" LoadCategory=\"Earthquake\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            dataString.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            dataString.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            dataString.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" Description=\"fddd\" AutomaticName=\"False\" Multiplier=\"1.5\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"True\" Color=\"#FFFFFF00\" />");
            dataString.AppendLine("    </LoadCases>");
            dataString.AppendLine("    <SolutionParameters>");
            // The solution parameter and layer sections are part of the input but have no
            // assertions in this test.
            dataString.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            dataString.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            dataString.AppendLine("      </AmParameters>");
            dataString.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            dataString.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            dataString.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            dataString.AppendLine("      </AmParameters>");
            dataString.AppendLine("    </SolutionParameters>");
            dataString.AppendLine("    <Layers>");
            dataString.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" />");
            dataString.AppendLine("    </Layers>");
            dataString.AppendLine("  </Data>");

            // The analysis type is set on the ProjectSettings singleton before the helper call, so
            // it is already in place when the data is processed.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // The helper returns nothing the test uses; every assertion after this reads the load
            // cases from DataCenter.Instance.
            DeserializeHelper.DeserializeSerializeDeserialize(dataString);

            // Four AmLoadCase elements in the input must produce exactly four entries.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 4);

            // The indexer is called with 1 and 4, which match the Id attributes of the first and
            // last elements. The following Id assertions confirm that each lookup returns the case
            // with that Id.
            AmLoadCase  amLoadCase1 = DataCenter.Instance.AmLoadCases[1];
            Assert.AreEqual(amLoadCase1.Id, 1);
            Assert.AreEqual(amLoadCase1.Name, "My body force");
            Assert.AreEqual(amLoadCase1.IsVisible, true);
            Assert.AreEqual(amLoadCase1.Description, "ddopti...");
            Assert.AreEqual(amLoadCase1.AutomaticName, false);
            Assert.AreEqual(amLoadCase1.Multiplier, 2.2);
            Assert.AreEqual(amLoadCase1.LoadType, LoadType.BodyForce);
            Assert.AreEqual(amLoadCase1.LoadCategory, LoadCategory.Earthquake);
            Assert.AreEqual(amLoadCase1.ApplyInAllSubsteps, false);
            // The expected colour is parsed from the same hex text as the XML attribute. The check
            // is therefore that the stored Color equals what ParserHelper produces for that text.
            Color loadCase1Color = default(Color);
            ParserHelper.TryParse("#FF008000", out loadCase1Color);
            Assert.IsTrue(amLoadCase1.Color == loadCase1Color);


            // Case 4 is the only one with ApplyInAllSubsteps True and uses a different multiplier,
            // 1.5, from case 1.
            AmLoadCase amLoadCase4 = DataCenter.Instance.AmLoadCases[4];
            Assert.AreEqual(amLoadCase4.Id, 4);
            Assert.AreEqual(amLoadCase4.Name, "General");
            Assert.AreEqual(amLoadCase4.AutomaticName, false);
            Assert.AreEqual(amLoadCase4.Description, "fddd");
            Assert.AreEqual(amLoadCase4.Multiplier, 1.5);
            Assert.AreEqual(amLoadCase4.LoadType, LoadType.General);
            Assert.AreEqual(amLoadCase4.LoadCategory, LoadCategory.Undefined);
            Assert.AreEqual(amLoadCase4.ApplyInAllSubsteps, true);
            // Despite its name, loadCase2Color holds the expected colour of case 4, parsed from
            // that element's Color attribute.
            Color loadCase2Color = default(Color);
            ParserHelper.TryParse("#FFFFFF00", out loadCase2Color);
            Assert.IsTrue(amLoadCase4.Color == loadCase2Color);

        }
    }
}
