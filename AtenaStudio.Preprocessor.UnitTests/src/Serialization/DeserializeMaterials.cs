/*
 * Checks that material data survives being read from a project XML string, written back and read
 * again. Each round-trip test builds the XML line by line in a StringBuilder and sets the project
 * analysis type. It then passes the text to DeserializeHelper.DeserializeSerializeDeserialize and
 * inspects the materials, generators, sub-generators, parameters and functions that end up in the
 * global DataCenter.Instance. The grid test also extends the shared steel template in
 * TemplatesManager before the read. The last test instead drives the ATENA 3D import classes
 * directly and reads the errors they log. All tests share global state through DataCenter,
 * TemplatesManager, ProjectSettings and ActiveState, so the per-test initialize and cleanup hooks
 * bracket every test.
 */
using System;
using System.Linq;
using System.Text;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types;
using AtenaStudio.Preprocessor.Logging;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// Tests that read stored material data, write it back and read it again, then check that
    /// values, units and links are unchanged.
    /// </summary>
    [TestClass]
    public class DeserializeMaterials
    {
        /// <summary>
        /// Backing field for the context that MSTest sets.
        /// </summary>
        private TestContext testContextInstance;
        /// <summary>
        /// Empty constructor. Per-test preparation happens in TestInitialize and per-class
        /// preparation in TestClassInitialize, not here.
        /// </summary>
        public DeserializeMaterials() { }

        /// <summary>
        /// MSTest assigns the run's context through this public property before it runs a test. The
        /// getter and setter only pass the value to and from testContextInstance.
        /// </summary>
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

        #region Additional test attributes

        /// <summary>
        /// Runs the shared setup once before any test in this class.
        /// </summary>
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Delegates all class-level setup to CommonUnitTestsClass. The testContext argument
            // that MSTest supplies is not passed on to it.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Resets the shared state after each test. Tests read and change global singletons such as
        /// the data centre and the templates, so leftovers would leak into the next test.
        /// </summary>
        [TestCleanup()]
        public void TestCleanup()
        {
            // MSTest runs this after every test, including one whose assertion has thrown, so the
            // shared state is reset even when a test fails.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Prepares the shared state before each test.
        /// </summary>
        [TestInitialize()]
        public void TestInitialize()
        {
            // The deserializing flag is raised before the shared initialization runs, so
            // everything that initialization sets up already sees it set.
            ActiveState.Deserializing = true;
            // Runs with the flag already raised. ImportAtena3dMaterialWithoutTemplate clears the
            // flag again at its start, because it calls the import classes instead of the reader.
            CommonUnitTestsClass.TestInitialize(false);
        }
        #endregion

        /// <summary>
        /// Round-trips two concrete materials with different prototypes. Checks generator values,
        /// legacy sub-generator names, units, generator links, unset functions and a function
        /// linked by Id.
        /// </summary>
        [TestMethod]
        public void DeserializeConcreteMaterials()
        {
            // The project document is built in memory, one XML line per AppendLine call. Its root
            // is Data, with the sections Geometry, Materials, LoadCases, SolutionParameters,
            // Functions and Layers. The leading spaces are indentation only.
            StringBuilder sbData = new StringBuilder();
            sbData.AppendLine("   <Data>");
            // An empty Geometry element. This test needs only the materials and the functions they
            // refer to.
            sbData.AppendLine("    <Geometry />");
            sbData.AppendLine("    <Materials>");
            // Material with Id 1, the one read back through Materials[1]. Its Name, Prototype,
            // IsModified and ARGB Color attributes are each asserted after the round trip.
            sbData.AppendLine("      <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"True\" Color=\"#FF008000\">");
            // The main generator carries two enum values, 16/20 and Mean. They are later read back
            // through m.Generator.Parameters under these same names.
            sbData.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
            sbData.AppendLine("          <EnumParameter Name=\"StrengthClass_EC2\" Value=\"16/20\" />");
            sbData.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Mean\" />");
            sbData.AppendLine("        </Generator>");
            // Two sub-generators follow. Each carries the material prototype, a Name and a
            // SubName, and the test finds each one by a key built from the prototype and the Name.
            sbData.AppendLine("        <SubGenerators>");
            // Name and SubName are both GFf here, so the key built later from the prototype and
            // GFf matches this entry.
            sbData.AppendLine("          <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
            // The parameter names in this block and the value BC48 are the older forms. Their
            // mapping to the current template keys and values is asserted after the read.
            sbData.AppendLine("            <EnumParameter Name=\"Type\" Value=\"BC48\" />");
            sbData.AppendLine("            <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
            sbData.AppendLine("            <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
            sbData.AppendLine("            <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
            sbData.AppendLine("            <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
            sbData.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
            sbData.AppendLine("            <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
            sbData.AppendLine("            <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
            sbData.AppendLine("            <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
            sbData.AppendLine("          </SubGenerator>");
            // Here Name and SubName differ. The lookup key uses the Name,
            // Generate_Parameters_for_aggregate_type, while ConcreteTempDep is the value that the
            // GeneratorParameter entries repeat as GeneratorSubName.
            sbData.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
            sbData.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
            sbData.AppendLine("          </SubGenerator>");
            sbData.AppendLine("        </SubGenerators>");
            // The Material_Prototype value, CC3DNonLinCementitious2Fatigue, differs from the
            // element's Prototype attribute. The test checks that this stored enum value comes
            // back unchanged after the round trip.
            sbData.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2Fatigue\" />");
            // Young's modulus is stored as 30 with unit GPa. The assertion reads it through
            // ConvertedValue, so it must come back as 30 in GPa.
            sbData.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"30\" Unit=\"GPa\" />");
            // No Unit attribute. The ratio is dimensionless, and GetValue returns the stored 0.3
            // as it is.
            sbData.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.3\" />");
            // Stored as 1.9 MPa. GetValue must return 1.9 × 1,000,000 = 1,900,000 in base units,
            // while the Unit property must still read MPa.
            sbData.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"1.9\" Unit=\"MPa\" />");
            sbData.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-24\" Unit=\"MPa\" />");
            sbData.AppendLine("        <RealParameter Name=\"Fracture energy Gf\" Value=\"4.75E-05\" Unit=\"MN/m\" />");
            sbData.AppendLine("        <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
            sbData.AppendLine("        <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
            // A GeneratorParameter names a sub-generator by its Name in SubGenerator and by its
            // SubName in GeneratorSubName. Here both are GFf.
            sbData.AppendLine("        <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
            sbData.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
            sbData.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
            sbData.AppendLine("        <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00104725083277315\" />");
            sbData.AppendLine("        <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-3.99\" Unit=\"MPa\" />");
            sbData.AppendLine("        <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            sbData.AppendLine("        <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
            sbData.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
            sbData.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            sbData.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
            sbData.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
            sbData.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            sbData.AppendLine("        <RealParameter Name=\"Beta fatigue\" Value=\"0.1\" />");
            sbData.AppendLine("        <RealParameter Name=\"Ksi fatigue\" Value=\"0.001\" />");
            // Stored as Generate_Parameters. After the round trip the test reaches it as "Generate
            // parameters" and reads back both GeneratorName and GeneratorSubName.
            sbData.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
            // A FunctionParameter without a Function attribute, so it refers to no stored
            // function. The test reads it under the spaced name "Function for E" and expects an Id
            // of zero or less.
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_FC0\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_WD\" />");
            // Unlike its neighbours, this name is already stored with spaces. It is looked up
            // under that same name, so the name mapping must also accept a name that needs no
            // change.
            sbData.AppendLine("        <FunctionParameter Name=\"Function for EPS CP\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_GF\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
            sbData.AppendLine("      </ConcreteMaterial>");
            // Material with Id 2 and a different prototype, Cementitious2_SHCC, so the reader has
            // to apply a second template within the same document. Concretes.Count must reach 2.
            sbData.AppendLine("      <ConcreteMaterial Id=\"2\" Name=\"Concrete (2)\" Flag=\"1\" Prototype=\"Cementitious2_SHCC\" IsModified=\"True\" Color=\"#FFFFFF00\">");
            // A self-closing Generator with no parameters. Only the material-level parameters of
            // this material are checked.
            sbData.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"Cementitious2_SHCC\" IsModified=\"False\" />");
            sbData.AppendLine("        <SubGenerators>");
            sbData.AppendLine("          <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"Cementitious2_SHCC\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
            sbData.AppendLine("            <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
            sbData.AppendLine("          </SubGenerator>");
            sbData.AppendLine("        </SubGenerators>");
            // Read back and compared as the string CC3DNonLinCementitious2SHCC.
            sbData.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2SHCC\" />");
            sbData.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
            sbData.AppendLine("        <RealParameter Name=\"Poisson's ratio\" Value=\"0.3\" />");
            sbData.AppendLine("        <RealParameter Name=\"Tension strength Ft\" Value=\"3\" Unit=\"MPa\" />");
            sbData.AppendLine("        <RealParameter Name=\"Compression strength Fc\" Value=\"-25\" Unit=\"MPa\" />");
            // Function="1" refers to the AmFunction with Id 1. That function is declared in the
            // Functions section further down, so the reference points forward in the document.
            sbData.AppendLine("        <FunctionParameter Name=\"Tension_Function\" Function=\"1\" />");
            sbData.AppendLine("        <RealParameter Name=\"Tension_Characteristic_Size\" Value=\"0.03\" Unit=\"m\" />");
            sbData.AppendLine("        <RealParameter Name=\"Tension_Localization_Onset\" Value=\"0\" />");
            sbData.AppendLine("        <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
            sbData.AppendLine("        <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Shear factor\" Value=\"20\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
            // Id 2 here must resolve to the function named 2_Compressive_Function in the Functions
            // section.
            sbData.AppendLine("        <FunctionParameter Name=\"Compressive_Function\" Function=\"2\" />");
            sbData.AppendLine("        <RealParameter Name=\"Compressive_Characteristic_Size\" Value=\"0.1\" Unit=\"m\" />");
            sbData.AppendLine("        <RealParameter Name=\"Compression_Localization_Onset\" Value=\"-0.0008411\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
            sbData.AppendLine("        <RealParameter Name=\"Fiber_Volume_Fraction\" Value=\"0.03\" />");
            sbData.AppendLine("        <RealParameter Name=\"Fiber_E_Modulus\" Value=\"30000\" Unit=\"MPa\" />");
            sbData.AppendLine("        <RealParameter Name=\"Fiber_Shear_Modulus\" Value=\"150\" />");
            sbData.AppendLine("        <RealParameter Name=\"Fiber_Cross_Section_Factor\" Value=\"0.9\" />");
            sbData.AppendLine("        <RealParameter Name=\"Fiber_Diameter\" Value=\"4E-05\" />");
            // A CommentParameter with no value or text. The parameters stored after it are still
            // read, including the Compressive_Function link asserted above it in the file order.
            sbData.AppendLine("        <CommentParameter Name=\"Info\" />");
            // Function="3" points at 2_Ft_Reduction-COMPRED, the third stored function.
            sbData.AppendLine("        <FunctionParameter Name=\"Ft_Reduction-COMPRED\" Function=\"3\" />");
            sbData.AppendLine("        <RealParameter Name=\"FT multiplier\" Value=\"1.1\" />");
            sbData.AppendLine("        <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
            sbData.AppendLine("        <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            sbData.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"0.0025\" Unit=\"kton/m^3\" />");
            sbData.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
            sbData.AppendLine("        <RealParameter Name=\"Max substeps\" Value=\"20\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
            sbData.AppendLine("        <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            sbData.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_E\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_FT\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_FC\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_EPS_T\" />");
            sbData.AppendLine("      </ConcreteMaterial>");
            sbData.AppendLine("    </Materials>");

            // Load cases, solution parameters and layers complete the project document. None of
            // the assertions in this test reads them.
            sbData.AppendLine("    <LoadCases>");
            sbData.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sbData.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sbData.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sbData.AppendLine("    </LoadCases>");

            sbData.AppendLine("    <SolutionParameters>");
            sbData.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sbData.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sbData.AppendLine("      </AmParameters>");
            sbData.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sbData.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sbData.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sbData.AppendLine("      </AmParameters>");
            sbData.AppendLine("    </SolutionParameters>");

            // Each AmFunction has an Id that material parameters refer to, plus a horizontal and a
            // vertical series whose values are separated by semicolons. In this document both
            // series of each function have the same number of points.
            sbData.AppendLine("    <Functions>");
            // Id 1, the target of Function="1" in the second material. It has three points in each
            // series.
            sbData.AppendLine("      <AmFunction Id=\"1\" Name=\"2_Tension_Function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sbData.AppendLine("        <HorizontalSeries Name=\"Eps_f\" MustBeMonotone=\"True\">0; 0.001448; 0.009655</HorizontalSeries>");
            sbData.AppendLine("        <VerticalSeries Name=\"Sigma_t/ft\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">1; 0.25; 0</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            // Id 2, the function whose instance is compared with the data centre's AmFunctions[2]
            // at the end of the test. Its horizontal series rises from -0.005841 to 0.
            sbData.AppendLine("      <AmFunction Id=\"2\" Name=\"2_Compressive_Function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sbData.AppendLine("        <HorizontalSeries Name=\"Eps_pl\" MustBeMonotone=\"True\">-0.005841; -0.0008411; -0.0004206; 0</HorizontalSeries>");
            sbData.AppendLine("        <VerticalSeries Name=\"Sigma_c/fc\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1; 0.8; 0.25</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            // Id 3, the target of Function="3".
            sbData.AppendLine("      <AmFunction Id=\"3\" Name=\"2_Ft_Reduction-COMPRED\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sbData.AppendLine("        <HorizontalSeries Name=\"Sigma_c/fc\" MustBeMonotone=\"True\">0; 1; 2; 3; 4</HorizontalSeries>");
            sbData.AppendLine("        <VerticalSeries Name=\"Sigma_t/ft\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">1; 0.2; 1; 2; 2</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            sbData.AppendLine("    </Functions>");

            sbData.AppendLine("    <Layers>");
            sbData.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Color=\"#FF008000\" />");
            sbData.AppendLine("    </Layers>");

            sbData.AppendLine("  </Data>");

            
            // The analysis type is set before the read, so the data is loaded under
            // three-dimensional settings.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // The data is read, written back and read again. Every assertion below checks the
            // state after the second read, so a value that the writer drops or renames makes the
            // test fail even when the first read got it right.
            DeserializeHelper.DeserializeSerializeDeserialize(sbData);

            // Both ConcreteMaterial entries must load, including the one with a different
            // prototype.
            Assert.AreEqual(DataCenter.Instance.Materials.Concretes.Count, 2);

            // The Materials indexer is keyed by material Id. Further down, Materials[3] resolves
            // among only three materials, which rules out a zero-based position.
            Material m = DataCenter.Instance.Materials[1];
            // Name and Prototype are compared as exact strings with the ConcreteMaterial
            // attributes.
            Assert.AreEqual(m.Name, "Concrete");
            Assert.AreEqual(m.Prototype, "CC3DNonLinCementitious2");
            // IsModified="True" must come back as the boolean true.
            Assert.AreEqual(m.IsModified, true);
            // The stored colour #FF008000 is in ARGB order: A = 0xFF = 255, R = 0x00 = 0, G = 0x80
            // = 128, B = 0x00 = 0.
            Assert.AreEqual((int)m.Color.R, 0);
            Assert.AreEqual((int)m.Color.G, 128);
            Assert.AreEqual((int)m.Color.B, 0);
            Assert.AreEqual((int)m.Color.A, 255);

            // After loading, the generator must point back to its owning material.
            Assert.AreEqual(m.Generator.ParentObject, m);
            // The generator keeps its stored name, EuroCode 2.
            Assert.AreEqual(m.Generator.Name, "EuroCode 2");
            // Enum values come back from GetValue as strings, so 16/20 is compared as text.
            Assert.AreEqual(m.Generator.Parameters["StrengthClass_EC2"].GetValue(), "16/20");
            Assert.AreEqual(m.Generator.Parameters["GenerateFor"].GetValue(), "Mean");

            // A sub-generator is keyed by its prototype and its name together, not by the name
            // alone, so the key has to be built the same way the loader builds it.
            string subGenName = TemplatesManager.GetGenOrSubGenKey("CC3DNonLinCementitious2", "GFf");
            // Retrieves the GFf sub-generator through the combined key. The parameters asserted
            // next belong to it and not to the main generator.
            TemplateGenerator<Material> g = m.SubGenerators[subGenName];
            // The stored data uses older names: "Type" with the value "BC48", and "BC48_Concrete".
            // The lookups here use "FibresType", "BarChip48" and "BarChip48StrengthClass". This
            // checks that old names and values are mapped onto the current template keys and
            // survive the round trip.
            Assert.AreEqual(g.Parameters["FibresType"].GetValue(), "BarChip48");
            Assert.AreEqual(g.Parameters["BarChip48StrengthClass"].GetValue(), "C25/30");
            // Fibre weights are enum values, so 2.5 and 20 come back as the strings "2.5" and
            // "20", not as numbers.
            Assert.AreEqual(g.Parameters["BarChip48FibresWeight"].GetValue(), "2.5");
            // The Dramix5d and HookedEndSteel keys map from stored names such as Dramix5d_Concrete
            // and Hooked_end_steel_Weight_of_fibres, in the same way as the BarChip48 keys.
            Assert.AreEqual(g.Parameters["Dramix5dStrengthClass"].GetValue(), "C40/50");
            Assert.AreEqual(g.Parameters["Dramix5dFibresWeight"].GetValue(), "20");
            Assert.AreEqual(g.Parameters["HookedEndSteelStrengthClass"].GetValue(), "C25/30");
            Assert.AreEqual(g.Parameters["HookedEndSteelFibresWeight"].GetValue(), "20");

            // The second key is built from the sub-generator's Name, not from its SubName
            // ConcreteTempDep.
            string subGenName2 = TemplatesManager.GetGenOrSubGenKey("CC3DNonLinCementitious2", "Generate_Parameters_for_aggregate_type");
            TemplateGenerator<Material> g2 = m.SubGenerators[subGenName2];
            // The single enum value of that sub-generator, Siliceous, must be kept.
            Assert.AreEqual(g2.Parameters["Aggregate_type"].GetValue(), "Siliceous");

            // Material_Prototype is an enum parameter on the material itself, separate from
            // m.Prototype checked above. Here the two hold different strings.
            Assert.AreEqual(m.Parameters["Material_Prototype"].GetValue(), "CC3DNonLinCementitious2Fatigue");
            // ConvertedValue stays in the unit stored with the parameter. The stored 30 GPa reads
            // as 30.0 here, not as 3 × 10^10.
            Assert.AreEqual(((RealTemplateParameter<Material>)m.Parameters["Young's modulus"]).ConvertedValue, 30.0);
            // Poisson's ratio has no unit, so the stored 0.3 comes back from GetValue unchanged.
            Assert.AreEqual(m.Parameters["Poisson's ratio"].GetValue(), 0.3);
            // GetValue returns the value in base units. The stored 1.9 MPa comes back as 1.9 ×
            // 10^6 = 1900000.0.
            Assert.AreEqual(m.Parameters["Tension strength Ft"].GetValue(), 1900000.0);
            // The unit from the stored data must be kept after the round trip, not replaced by a
            // template default.
            Assert.AreEqual(((RealTemplateParameter<Material>)m.Parameters["Tension strength Ft"]).Unit, "MPa");
            // Also unitless, so 0.4 is returned as stored.
            Assert.AreEqual(m.Parameters["Tension stiffening"].GetValue(), 0.4);
            // The stored name is "Generate_Parameters", but the lookup uses the spaced form
            // "Generate parameters". The "Function for ..." lookups below rely on the same
            // mapping.
            Assert.AreEqual(((GeneratorTemplateParameter<Material>)m.Parameters["Generate parameters"]).GeneratorName, "Generate_Parameters_for_aggregate_type");
            // GeneratorSubName keeps the SubName ConcreteTempDep, while GeneratorName keeps the
            // sub-generator Name.
            Assert.AreEqual(((GeneratorTemplateParameter<Material>)m.Parameters["Generate parameters"]).GeneratorSubName, "ConcreteTempDep");
            // A FunctionParameter stored without a Function attribute still yields an AmFunction
            // object, because the cast and the .Id access would fail on null. Its Id is zero or
            // negative, which marks it as not linked to any stored function.
            Assert.IsTrue(((AmFunction)m.Parameters["Function for E"].GetValue()).Id <= 0);
            // Each lookup uses spaces where the stored name has underscores. For example,
            // Function_for_EPS_T is found as "Function for EPS T".
            Assert.IsTrue(((AmFunction)m.Parameters["Function for FT"].GetValue()).Id <= 0);
            Assert.IsTrue(((AmFunction)m.Parameters["Function for FC"].GetValue()).Id <= 0);
            Assert.IsTrue(((AmFunction)m.Parameters["Function for FC0"].GetValue()).Id <= 0);
            Assert.IsTrue(((AmFunction)m.Parameters["Function for WD"].GetValue()).Id <= 0);
            Assert.IsTrue(((AmFunction)m.Parameters["Function for EPS CP"].GetValue()).Id <= 0);
            Assert.IsTrue(((AmFunction)m.Parameters["Function for GF"].GetValue()).Id <= 0);
            Assert.IsTrue(((AmFunction)m.Parameters["Function for EPS T"].GetValue()).Id <= 0);

            // Materials[2] is the SHCC material. Its functions are the only ones in this test that
            // are linked by Id.
            Material m2 = DataCenter.Instance.Materials[2];
            // The name with its suffix " (2)" must be kept as stored.
            Assert.AreEqual(m2.Name, "Concrete (2)");
            Assert.AreEqual(m2.Parameters["Material_Prototype"].GetValue(), "CC3DNonLinCementitious2SHCC");
            // Function="2" in the material must resolve to the AmFunction whose Id is 2.
            Assert.IsTrue(((AmFunction)m2.Parameters["Compressive_Function"].GetValue()).Id == 2);
            // The parameter must hold the same instance that the data centre holds, not an equal
            // copy, so that edits to the function reach the material.
            Assert.AreEqual(m2.Parameters["Compressive_Function"].GetValue() as AmFunction, DataCenter.Instance.AmFunctions[2]);
        }

        /// <summary>
        /// Round-trips two reinforcement materials. Checks generator values, stored units, the
        /// single sub-generator and the link from a function back to its parameter.
        /// </summary>
        [TestMethod]
        public void DeserializeReinforcementMaterials()
        {
            // Same document layout as the concrete test, with two reinforcement materials and
            // seven stored functions. This root has no leading indentation, which the reader
            // accepts just as well.
            StringBuilder sbData = new StringBuilder();
            sbData.AppendLine("<Data>");
            sbData.AppendLine("    <Geometry />");
            sbData.AppendLine("    <Materials>");
            // Id 1 is read back as Materials[1]. Its prototype, CCReinforcement, is shared with
            // material 2.
            sbData.AppendLine("      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"True\" Color=\"#FF808080\">");
            // Generator values asserted later are Type of reinforcement = Tendon and Young's
            // modulus E_s = 300.1 with unit GPa.
            sbData.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            sbData.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
            sbData.AppendLine("          <RealParameter Name=\"Young's modulus E_s\" Value=\"300.1\" Unit=\"GPa\" />");
            sbData.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            sbData.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            sbData.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.04\" />");
            sbData.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            sbData.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Mean\" />");
            sbData.AppendLine("        </Generator>");
            sbData.AppendLine("        <SubGenerators>");
            // Each material stores exactly one SubGenerator. Its Name, Prototype, IsModified and
            // SubName are asserted, and here the Name and SubName are both ReinfTempDep.
            sbData.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            // tempered_wire belongs to material 1 only. Material 2 stores hot_rolled_steel in its
            // own sub-generator.
            sbData.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"tempered_wire\" />");
            sbData.AppendLine("          </SubGenerator>");
            sbData.AppendLine("        </SubGenerators>");
            // Type of reinforcement appears both inside the generator and on the material. The
            // assertion reads the generator's copy.
            sbData.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
            sbData.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcementWithTempDepProperties\" />");
            sbData.AppendLine("        <RealParameter Name=\"Young's modulus E_s\" Value=\"300.1\" Unit=\"GPa\" />");
            // Function="1" links this parameter to 1_Reinf_function. The test then checks the
            // reverse link, from that function back to this parameter.
            sbData.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
            sbData.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            sbData.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            sbData.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            // A GeneratorParameter that points at the ReinfTempDep sub-generator both by Name and
            // by SubName.
            sbData.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            // Functions 2 and 3 are linked in the same way as function 1.
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" Function=\"2\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" Function=\"3\" />");
            // Density stored as 7.86 in ton/m^3. Both the number and the unit are asserted.
            sbData.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7.86\" Unit=\"ton/m^3\" />");
            sbData.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"False\" />");
            sbData.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"NONLINEAR\" />");
            sbData.AppendLine("      </ReinforcementMaterial>");
            // Id 2 uses the same prototype as Id 1 but other values and units. A value leaking
            // from one material into the other after the read would show up in the assertions.
            sbData.AppendLine("      <ReinforcementMaterial Id=\"2\" Name=\"Reinforcement (2)\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"True\" Color=\"#FF008000\">");
            sbData.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            sbData.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            // E_s as 30000 MPa and f_yk as 0.5 GPa, units that differ from those in the first
            // material's generator. They are read, but not asserted.
            sbData.AppendLine("          <RealParameter Name=\"Young's modulus E_s\" Value=\"30000\" Unit=\"MPa\" />");
            sbData.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"0.5\" Unit=\"GPa\" />");
            sbData.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            sbData.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            sbData.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            // GenerateFor is Design here, Mean for material 1.
            sbData.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            sbData.AppendLine("        </Generator>");
            sbData.AppendLine("        <SubGenerators>");
            sbData.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            // The value that must not be overwritten by material 1's tempered_wire.
            sbData.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            sbData.AppendLine("          </SubGenerator>");
            sbData.AppendLine("        </SubGenerators>");
            sbData.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            sbData.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCCyclingReinforcement\" />");
            sbData.AppendLine("        <RealParameter Name=\"Young's modulus E_s\" Value=\"30\" Unit=\"GPa\" />");
            // Function="4" links to 2_Reinf_function.
            sbData.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"4\" />");
            sbData.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.9\" />");
            sbData.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            sbData.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            sbData.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            // No Function attribute, so these two parameters of material 2 stay unlinked.
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            sbData.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            // Density as 7850 in kg/m^3, a different unit from material 1's ton/m^3.
            sbData.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            sbData.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sbData.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            sbData.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            sbData.AppendLine("      </ReinforcementMaterial>");
            sbData.AppendLine("    </Materials>");

            sbData.AppendLine("    <LoadCases>");
            sbData.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sbData.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sbData.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sbData.AppendLine("    </LoadCases>");

            sbData.AppendLine("    <SolutionParameters>");
            sbData.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sbData.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sbData.AppendLine("      </AmParameters>");
            sbData.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sbData.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sbData.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sbData.AppendLine("      </AmParameters>");
            sbData.AppendLine("    </SolutionParameters>");

            // Seven functions. Ids 1 to 4 are referenced by the materials above, and no material
            // here refers to Ids 5 to 7.
            sbData.AppendLine("    <Functions>");
            sbData.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sbData.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00183272242585805; 0.04</HorizontalSeries>");
            // The vertical series carries its own Unit, MPa. The stress goes from 0 through 550 to
            // 577.5 over three strain points.
            sbData.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 550; 577.5</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            sbData.AppendLine("      <AmFunction Id=\"2\" Name=\"1_Function_for_F_Multiplier\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            // Temperature in °C over eleven points, matched by eleven vertical values.
            sbData.AppendLine("        <HorizontalSeries Name=\"T\" Unit=\"°C\" MustBeMonotone=\"True\">20; 100; 200; 300; 400; 500; 600; 700; 800; 900; 1000</HorizontalSeries>");
            sbData.AppendLine("        <VerticalSeries Name=\"F_Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">1; 0.98; 0.92; 0.86; 0.69; 0.26; 0.21; 0.15; 0.09; 0.04; 0</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            sbData.AppendLine("      <AmFunction Id=\"3\" Name=\"1_Function_for_Reinf_EPS_T\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sbData.AppendLine("        <HorizontalSeries Name=\"T\" Unit=\"°C\" MustBeMonotone=\"True\">20; 100; 200; 300; 400; 500; 600; 700; 750; 860; 1200</HorizontalSeries>");
            sbData.AppendLine("        <VerticalSeries Name=\"EPS_T_F\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.000998; 0.002318; 0.003718; 0.005198; 0.006758; 0.008398; 0.010118; 0.011; 0.011; 0.0178</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            sbData.AppendLine("      <AmFunction Id=\"4\" Name=\"2_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sbData.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.0144927536231884; 0.0225</HorizontalSeries>");
            sbData.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 451.349325337331</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            sbData.AppendLine("      <AmFunction Id=\"5\" Name=\"3_Tension_Soft_Hard_Function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sbData.AppendLine("        <HorizontalSeries Name=\"du_f\" MustBeMonotone=\"True\">0; 0.0001</HorizontalSeries>");
            sbData.AppendLine("        <VerticalSeries Name=\"ft/ft0\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">1; 0</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            sbData.AppendLine("      <AmFunction Id=\"6\" Name=\"3_Cohesion_Soft_Hard_Function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sbData.AppendLine("        <HorizontalSeries Name=\"dv_f\" MustBeMonotone=\"True\">0; 0.0001</HorizontalSeries>");
            sbData.AppendLine("        <VerticalSeries Name=\"c/c0\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">1; 0</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            sbData.AppendLine("      <AmFunction Id=\"7\" Name=\"4_F_of_Eps_diagram\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sbData.AppendLine("        <HorizontalSeries Name=\"f\" MustBeMonotone=\"True\">-37; 0; 2.17</HorizontalSeries>");
            sbData.AppendLine("        <VerticalSeries Name=\"eps\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">-0.001; 0; 5.8E-05</VerticalSeries>");
            sbData.AppendLine("      </AmFunction>");
            sbData.AppendLine("    </Functions>");

            sbData.AppendLine("    <Layers>");
            sbData.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Color=\"#FF008000\" />");
            sbData.AppendLine("    </Layers>");

            sbData.AppendLine("  </Data>");
            
            // The analysis type is set before the read, as in the concrete test.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // Read, write and read again, as in the concrete test. The assertions below see only
            // the result of the second read.
            DeserializeHelper.DeserializeSerializeDeserialize(sbData);
            // Beyond the material assertions, the loaded model has to pass the shared geometry
            // check as well.
            DeserializeHelper.CheckGeometryValidity();

            // Material with Id 1, the tendon material.
            Material m = DataCenter.Instance.Materials[1];
            // The link must work in both directions: the function's list of parent parameters has
            // to contain this material's parameter after the round trip.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentMaterialParameters.Contains(m.Parameters["Reinf_function"]));
            // The generator's enum value Tendon must survive.
            Assert.AreEqual(m.Generator.Parameters["Type of reinforcement"].GetValue(), "Tendon");
            // The generator's own parameters keep their stored unit too: 300.1 GPa stays 300.1
            // with the unit "GPa".
            Assert.AreEqual(((RealTemplateParameter<Material>)m.Generator.Parameters["Young's modulus E_s"]).ConvertedValue, 300.1);
            // The unit is checked separately from ConvertedValue, so 300.1 paired with any other
            // unit would fail here.
            Assert.AreEqual(((RealTemplateParameter<Material>)m.Generator.Parameters["Young's modulus E_s"]).Unit, "GPa");
            // 7.86 is kept in "ton/m^3". The second material stores its density as 7850 in
            // "kg/m^3", so no single unit is forced on density.
            Assert.AreEqual(((RealTemplateParameter<Material>)m.Parameters["Rho density"]).ConvertedValue, 7.86);
            // The unit assertion is what shows that ton/m^3 was not converted to another density
            // unit.
            Assert.AreEqual(((RealTemplateParameter<Material>)m.Parameters["Rho density"]).Unit, "ton/m^3");

            // Each reinforcement material stores exactly one sub-generator, so First() is that
            // one.
            TemplateGenerator<Material> g = m.SubGenerators.First().Value;
            // Name, Prototype, IsModified and SubName of the single sub-generator are compared
            // with the stored attributes one by one.
            Assert.AreEqual(g.Name, "ReinfTempDep");
            Assert.AreEqual(g.Prototype, "CCReinforcement");
            // IsModified="False" must come back as false.
            Assert.AreEqual(g.IsModified, false);
            // SubName is compared separately from Name. Here the two happen to be equal, but the
            // concrete data shows that they can differ.
            Assert.AreEqual(g.SubName, "ReinfTempDep");
            // Enum value of the sub-generator, compared as the string tempered_wire.
            Assert.AreEqual(g.Parameters["Reinf_type"].GetValue(), "tempered_wire");

            // Material 2 shares its prototype and sub-generator name with material 1, which is why
            // its own values are checked.
            Material m2 = DataCenter.Instance.Materials[2];
            // Bar and not Tendon, so the generator values of the two materials stay apart.
            Assert.AreEqual(m2.Generator.Parameters["Type of reinforcement"].GetValue(), "Bar");
            // The second material's sub-generator must keep its own value and not take over the
            // first material's "tempered_wire".
            Assert.AreEqual(m2.SubGenerators.First().Value.Parameters["Reinf_type"].GetValue(), "hot_rolled_steel");
        }

        /// <summary>
        /// Adds a grid parameter and a vector parameter to the steel template, then checks that the
        /// stored grid rows and vectors round-trip with their values and links.
        /// </summary>
        [TestMethod]
        public void DeserializeGridAndVectorParameters()
        {
            // Three materials, one of each type: concrete Id 1, steel Id 2 and elastic Id 3. The
            // steel holds the grid and vector parameters under test, and the other two are the
            // targets of the grid's link column.
            StringBuilder sbData = new StringBuilder();
            sbData.AppendLine(" <Data>");
            sbData.AppendLine("   <Geometry />");
            
            sbData.AppendLine("   <Materials>");
            sbData.AppendLine("     <ConcreteMaterial Id=\"1\" Name=\"Concrete\" Flag=\"1\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" Color=\"#FF808080\">");
            sbData.AppendLine("       <Generator Name=\"EuroCode 2\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\">");
            // This generator uses the name StrengthClass instead of StrengthClass_EC2. No
            // assertion in this test reads the concrete's values.
            sbData.AppendLine("         <EnumParameter Name=\"StrengthClass\" Value=\"12/15\" />");
            sbData.AppendLine("         <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            sbData.AppendLine("       </Generator>");
            sbData.AppendLine("       <SubGenerators>");
            sbData.AppendLine("         <SubGenerator Name=\"GFf\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"GFf\">");
            sbData.AppendLine("           <EnumParameter Name=\"Type\" Value=\"BC48\" />");
            sbData.AppendLine("           <EnumParameter Name=\"BC48_Concrete\" Value=\"C25/30\" />");
            sbData.AppendLine("           <EnumParameter Name=\"BC48_Weight_of_fibres\" Value=\"2.5\" />");
            sbData.AppendLine("           <EnumParameter Name=\"Dramix5d_Concrete\" Value=\"C40/50\" />");
            sbData.AppendLine("           <EnumParameter Name=\"Dramix5d_Weight_of_fibres\" Value=\"20\" />");
            sbData.AppendLine("           <EnumParameter Name=\"Hooked_end_steel_Concrete\" Value=\"C25/30\" />");
            sbData.AppendLine("           <EnumParameter Name=\"Hooked_end_steel_Weight_of_fibres\" Value=\"20\" />");
            sbData.AppendLine("           <RealParameter Name=\"Calculated_GFF\" Value=\"0\" Unit=\"N/mm\" />");
            sbData.AppendLine("           <RealParameter Name=\"Calculated_WFF\" Value=\"0\" Unit=\"mm\" />");
            sbData.AppendLine("         </SubGenerator>");
            sbData.AppendLine("         <SubGenerator Name=\"Generate_Parameters_for_aggregate_type\" Prototype=\"CC3DNonLinCementitious2\" IsModified=\"False\" SubName=\"ConcreteTempDep\">");
            sbData.AppendLine("           <EnumParameter Name=\"Aggregate_type\" Value=\"Siliceous\" />");
            sbData.AppendLine("         </SubGenerator>");
            sbData.AppendLine("       </SubGenerators>");
            sbData.AppendLine("       <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DNonLinCementitious2\" />");
            sbData.AppendLine("       <RealParameter Name=\"Young's modulus\" Value=\"27\" Unit=\"GPa\" />");
            sbData.AppendLine("       <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            sbData.AppendLine("       <RealParameter Name=\"Tension strength Ft\" Value=\"0.733333333333333\" Unit=\"MPa\" />");
            sbData.AppendLine("       <RealParameter Name=\"Compression strength Fc\" Value=\"-8\" Unit=\"MPa\" />");
            sbData.AppendLine("       <RealParameter Name=\"Fracture energy Gf\" Value=\"1.83333333333333E-05\" Unit=\"MN/m\" />");
            sbData.AppendLine("       <RealParameter Name=\"GFF\" Value=\"1.7\" Unit=\"N/mm\" />");
            sbData.AppendLine("       <RealParameter Name=\"WFF\" Value=\"3.5\" Unit=\"mm\" />");
            sbData.AppendLine("       <GeneratorParameter Name=\"Generate_GFf\" SubGenerator=\"GFf\" GeneratorSubName=\"GFf\" />");
            sbData.AppendLine("       <RealParameter Name=\"Fixed crack\" Value=\"1\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Activate crack spacing\" Value=\"False\" />");
            sbData.AppendLine("       <RealParameter Name=\"Crack_Spacing\" Value=\"0.05\" Unit=\"m\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Activate crack spacing min\" Value=\"False\" />");
            sbData.AppendLine("       <RealParameter Name=\"Crack spacing min\" Value=\"0.01\" Unit=\"m\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Activate tension stiffening\" Value=\"False\" />");
            sbData.AppendLine("       <RealParameter Name=\"Tension stiffening\" Value=\"0.4\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Activate aggregate interlock\" Value=\"True\" />");
            sbData.AppendLine("       <RealParameter Name=\"Agg size\" Value=\"0.02\" Unit=\"m\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Activate shear factor\" Value=\"False\" />");
            sbData.AppendLine("       <RealParameter Name=\"Shear factor\" Value=\"20\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Activate unloading factor\" Value=\"False\" />");
            sbData.AppendLine("       <RealParameter Name=\"Unloading factor\" Value=\"0\" />");
            sbData.AppendLine("       <RealParameter Name=\"Plastic strain EPS CP\" Value=\"-0.00147551447958879\" />");
            sbData.AppendLine("       <RealParameter Name=\"Onset of crushing Fc0\" Value=\"-1.54\" Unit=\"MPa\" />");
            sbData.AppendLine("       <RealParameter Name=\"Critical comp disp Wd\" Value=\"-0.0005\" Unit=\"m\" />");
            sbData.AppendLine("       <RealParameter Name=\"Fc reduction\" Value=\"0.5\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Activate crush band min\" Value=\"False\" />");
            sbData.AppendLine("       <RealParameter Name=\"Crush band min\" Value=\"0.3\" Unit=\"m\" />");
            sbData.AppendLine("       <RealParameter Name=\"Excentricity EXC\" Value=\"0.52\" />");
            sbData.AppendLine("       <RealParameter Name=\"Dir of pl flow BETA\" Value=\"0\" />");
            sbData.AppendLine("       <RealParameter Name=\"Rho density\" Value=\"0.0023\" Unit=\"kton/m^3\" />");
            sbData.AppendLine("       <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Activate substepping\" Value=\"False\" />");
            sbData.AppendLine("       <RealParameter Name=\"Substeps per Ft\" Value=\"3\" />");
            sbData.AppendLine("       <RealParameter Name=\"Max substeps\" Value=\"20\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Limit tau crack\" Value=\"False\" />");
            sbData.AppendLine("       <RealParameter Name=\"Radial cracks\" Value=\"10\" />");
            sbData.AppendLine("       <RealParameter Name=\"Beta fatigue\" Value=\"0.06\" />");
            sbData.AppendLine("       <RealParameter Name=\"Ksi fatigue\" Value=\"0.0001\" />");
            sbData.AppendLine("       <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for_aggregate_type\" GeneratorSubName=\"ConcreteTempDep\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_E\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_FT\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_FC\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_FC0\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_WD\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function for EPS CP\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_GF\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_EPS_T\" />");
            sbData.AppendLine("     </ConcreteMaterial>");

            // The steel's Prototype, BiLinearSteelVonMises, is the one whose template is extended
            // in code before the read.
            sbData.AppendLine("     <SteelMaterial Id=\"2\" Name=\"Steel\" Flag=\"1\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"True\" Color=\"#FF008000\">");
            sbData.AppendLine("       <Generator Name=\"EuroCode 2\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" />");
            sbData.AppendLine("       <SubGenerators>");
            // Sub-generator named Generate_Parameters_for with SubName SteelTempDep. The
            // GeneratorParameter further down refers to it.
            sbData.AppendLine("         <SubGenerator Name=\"Generate_Parameters_for\" Prototype=\"BiLinearSteelVonMises\" IsModified=\"False\" SubName=\"SteelTempDep\">");
            sbData.AppendLine("           <EnumParameter Name=\"Type\" Value=\"Carbon_steel\" />");
            sbData.AppendLine("         </SubGenerator>");
            sbData.AppendLine("       </SubGenerators>");
            // The grid is stored as one child element per column, in the same order as the columns
            // built in code. Each Values list holds one entry per row.
            sbData.AppendLine("       <GridParameter Name=\"Grid 2\">");
            // Four comma-separated reals, so four rows. The default row added to the template
            // column must be gone after the read.
            sbData.AppendLine("         <RealParameter Name=\"My value\" Values=\"0.1, 0.2, 0.3, 0.4\" />");
            sbData.AppendLine("         <BoolParameter Name=\"Active\" Values=\"False, True, False, False\" />");
            // Second, Third, First, First. Each is one of the values allowed by the template enum
            // column.
            sbData.AppendLine("         <EnumParameter Name=\"Enum\" Values=\"Second, Third, First, First\" />");
            // LinkedItems holds material Ids rather than values. 3 is the elastic material and 1
            // the concrete.
            sbData.AppendLine("         <LinkParameter Name=\"Use_Base_Material\" LinkedItems=\"3, 1, 3, 1\" />");
            // Four vectors written as (x, y, z) triples separated by commas, one per row.
            sbData.AppendLine("         <VectorParameter Name=\"Vector\" Values=\"(0, 2, 0), (2, 0, 0), (0, 0, 2), (0, 1, 0)\" />");
            sbData.AppendLine("       </GridParameter>");
            // A single vector outside the grid, written without parentheses.
            sbData.AppendLine("       <VectorParameter Name=\"MyVector\" Value=\"3, 2, 1\" />");
            sbData.AppendLine("       <EnumParameter Name=\"Material_Prototype\" Value=\"CC3DBiLinearSteelVonMises\" />");
            sbData.AppendLine("       <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            sbData.AppendLine("       <RealParameter Name=\"Poisson's ratio\" Value=\"0.3\" />");
            sbData.AppendLine("       <RealParameter Name=\"Yield strength Ys\" Value=\"200\" Unit=\"MPa\" />");
            sbData.AppendLine("       <RealParameter Name=\"Hardening modulus Hm\" Value=\"1000\" Unit=\"MPa\" />");
            // A BoolParameter stored without a Value attribute must not stop the material from
            // loading.
            sbData.AppendLine("       <BoolParameter Name=\"Activate cyclic params\" />");
            // R, K1 and K2 are ordinary real parameters. No assertion reads them.
            sbData.AppendLine("       <RealParameter Name=\"R\" Value=\"0.7\" />");
            sbData.AppendLine("       <RealParameter Name=\"K1\" Value=\"74000\" Unit=\"MPa\" />");
            sbData.AppendLine("       <RealParameter Name=\"K2\" Value=\"1000\" />");
            sbData.AppendLine("       <RealParameter Name=\"Rho density\" Value=\"0.0025\" Unit=\"kton/m^3\" />");
            sbData.AppendLine("       <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            // The SubGenerator attribute names the sub-generator by Name, and GeneratorSubName
            // names it by SubName.
            sbData.AppendLine("       <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"Generate_Parameters_for\" GeneratorSubName=\"SteelTempDep\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_E\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_Yield_Strength_Ys\" />");
            sbData.AppendLine("       <FunctionParameter Name=\"Function_for_EPS_T\" />");
            sbData.AppendLine("     </SteelMaterial>");

            // The elastic material with Id 3 is the first link target in the grid. It must also
            // land in the Elastics collection.
            sbData.AppendLine("     <ElasticMaterial Id=\"3\" Name=\"Elastic\" Flag=\"1\" Prototype=\"Elastic\" IsModified=\"False\" Color=\"#FFFFFF00\">");
            // The elastic generator is named Main, not EuroCode 2.
            sbData.AppendLine("       <Generator Name=\"Main\" Prototype=\"Elastic\" IsModified=\"False\">");
            sbData.AppendLine("         <EnumParameter Name=\"Material\" Value=\"Concrete\" />");
            sbData.AppendLine("       </Generator>");
            sbData.AppendLine("       <RealParameter Name=\"Young's modulus\" Value=\"30\" Unit=\"GPa\" />");
            sbData.AppendLine("       <RealParameter Name=\"Poisson's ratio\" Value=\"0.2\" />");
            sbData.AppendLine("       <RealParameter Name=\"Compresion_Strength-FC\" Value=\"-30\" Unit=\"MPa\" />");
            sbData.AppendLine("       <RealParameter Name=\"Rho density\" Value=\"0.0025\" Unit=\"kton/m^3\" />");
            sbData.AppendLine("       <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sbData.AppendLine("       <BoolParameter Name=\"Activate_Particular_Damping\" Value=\"False\" />");
            sbData.AppendLine("       <RealParameter Name=\"Damping_Mass_Coefficient\" Value=\"0.8\" />");
            sbData.AppendLine("       <RealParameter Name=\"Damping_Stiffness_Coefficient\" Value=\"0.8\" />");
            sbData.AppendLine("     </ElasticMaterial>");
            sbData.AppendLine("   </Materials>");

            // This document has no Functions section, and no FunctionParameter here has a Function
            // attribute, so nothing has to resolve to a function.
            sbData.AppendLine("   <LoadCases>");
            sbData.AppendLine("     <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sbData.AppendLine("     <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sbData.AppendLine("     <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sbData.AppendLine("   </LoadCases>");

            sbData.AppendLine("   <SolutionParameters>");
            sbData.AppendLine("     <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sbData.AppendLine("       <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sbData.AppendLine("     </AmParameters>");
            sbData.AppendLine("     <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sbData.AppendLine("       <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sbData.AppendLine("       <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sbData.AppendLine("     </AmParameters>");
            sbData.AppendLine("   </SolutionParameters>");

            sbData.AppendLine("   <Layers>");
            sbData.AppendLine("     <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Color=\"#FF008000\" />");
            sbData.AppendLine("   </Layers>");

            sbData.AppendLine(" </Data>");

            // The analysis type is set before the template is changed and before the data is read.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // The steel template does not define "Grid 2" or "MyVector", but the stored data
            // contains both. They are added to the template before the data is read, so the loader
            // finds matching template parameters to fill.
            Material m = TemplatesManager.Materials.FirstOrDefault(x => x.Prototype == "BiLinearSteelVonMises");

            // Each grid column starts with one default row. The four rows in the stored data must
            // replace these defaults rather than be appended to them.
            RealTemplateParameter<Material> myValue = new RealTemplateParameter<Material>("My value", null, 0, null, null, null, null, m, null);
            // The single default row of the real column. After the read, the column must start
            // with 0.1, not 0.0.
            myValue.AddValue(0.0);

            // Bool column whose default is false, with one default row added next.
            BoolTemplateParameter<Material> active = new BoolTemplateParameter<Material>("Active", null, false, m, null);
            active.AddValue(false);

            // The first string is the default value, and the rest are the allowed values. "Second"
            // and "Third" in the stored grid must be among them, or the read would not match.
            EnumTemplateParameter<Material> enumus = new EnumTemplateParameter<Material>("Enum", null, m, null, "First", new[] { "First", "Second", "Third" });
            // One default row holding the default value, First.
            enumus.AddValue("First");

            // The link column. Its allowed prototypes and its default row are set on the next
            // lines.
            LinkTemplateParameter<Material> useBase = new LinkTemplateParameter<Material>("Use_Base_Material", null, m, null);
            // The link column can refer only to materials of these prototypes. The stored links
            // "3, 1, 3, 1" point at the elastic material (Id 3) and the concrete material (Id 1),
            // and both prototypes are on this list.
            useBase.Prototypes = new string[] { "CC3DNonLinCementitious2", "Cementitious2_User", "Elastic" };
            // The link column starts with one empty row.
            useBase.AddValue(null);

            // Vector column whose default is the zero vector.
            VectorTemplateParameter<Material> vector = new VectorTemplateParameter<Material>("Vector", null, CcVector3d.Zero, m, null);
            // One default row holding the zero vector, replaced after the read by the four stored
            // vectors.
            vector.AddValue(CcVector3d.Zero);

            // The column order here sets the column indices checked below: 0 real, 1 bool, 2 enum,
            // 3 link, 4 vector.
            TemplateParameter<Material>[] gridParams = new TemplateParameter<Material>[] { myValue, active, enumus, useBase, vector };
            // Both name arguments are Grid 2, matching the stored GridParameter Name and the key
            // used in m.Parameters.
            GridTemplateParameter<Material> grid = new GridTemplateParameter<Material>("Grid 2", "Grid 2", m, null, gridParams);
            // This changes the shared template, so it must happen before the read below that uses
            // it.
            m.Parameters.Add("Grid 2", grid);

            // A plain vector parameter, not a grid column, so it gets no AddValue call. Its stored
            // value is read into Value directly.
            VectorTemplateParameter<Material> myVector = new VectorTemplateParameter<Material>("MyVector", null, CcVector3d.Zero, m, null);
            // Added under the key MyVector, the same name that the stored VectorParameter uses.
            m.Parameters.Add("MyVector", myVector);


            // The template has to be extended before this call. If the order were reversed, the
            // grid and vector in the stored data would have no template parameter to load into.
            DeserializeHelper.DeserializeSerializeDeserialize(sbData);
            // Each material type has its own collection. Each of the three stored materials must
            // land in the collection for its type.
            Assert.AreEqual(DataCenter.Instance.Materials.Elastics.Count, 1);
            // The concrete lands only in Concretes, once.
            Assert.AreEqual(DataCenter.Instance.Materials.Concretes.Count, 1);
            // The steel lands only in Steels, once, so Steels[0] below is that steel material.
            Assert.AreEqual(DataCenter.Instance.Materials.Steels.Count, 1);

            // Steels is a per-type list indexed from zero, unlike the Materials indexer, which is
            // keyed by Id.
            var m1 = DataCenter.Instance.Materials.Steels[0];
            // The as cast yields null if the parameter is not a GridTemplateParameter, which the
            // next assertion catches.
            var grid1 = m1.Parameters["Grid 2"] as GridTemplateParameter<Material>;
            // Fails if the grid was lost in the round trip or came back as another parameter type.
            Assert.IsNotNull(grid1);
            
            // All five columns must survive, in the order in which they were built.
            Assert.AreEqual(grid1.Columns.Count, 5);

            // Four stored values per column. They confirm that the single default row was replaced
            // by the stored rows.
            Assert.AreEqual(grid1.Columns[0].GridValues[0].Value, 0.1);
            // Second, third and fourth rows of the real column, in stored order.
            Assert.AreEqual(grid1.Columns[0].GridValues[1].Value, 0.2);
            Assert.AreEqual(grid1.Columns[0].GridValues[2].Value, 0.3);
            Assert.AreEqual(grid1.Columns[0].GridValues[3].Value, 0.4);

            // The bool column, read from "False, True, False, False".
            Assert.AreEqual(grid1.Columns[1].GridValues[0].Value, false);
            Assert.AreEqual(grid1.Columns[1].GridValues[1].Value, true);
            Assert.AreEqual(grid1.Columns[1].GridValues[2].Value, false);
            Assert.AreEqual(grid1.Columns[1].GridValues[3].Value, false);

            // The enum column. Its values come back as strings.
            Assert.AreEqual(grid1.Columns[2].GridValues[0].Value, "Second");
            Assert.AreEqual(grid1.Columns[2].GridValues[1].Value, "Third");
            Assert.AreEqual(grid1.Columns[2].GridValues[2].Value, "First");
            Assert.AreEqual(grid1.Columns[2].GridValues[3].Value, "First");

            // Link values resolve to the material objects themselves, looked up by Id, so the
            // comparison is by reference to the loaded materials.
            Assert.AreEqual(grid1.Columns[3].GridValues[0].Value, DataCenter.Instance.Materials[3]);
            // Rows two and four refer to the concrete, Id 1.
            Assert.AreEqual(grid1.Columns[3].GridValues[1].Value, DataCenter.Instance.Materials[1]);
            Assert.AreEqual(grid1.Columns[3].GridValues[2].Value, DataCenter.Instance.Materials[3]);
            Assert.AreEqual(grid1.Columns[3].GridValues[3].Value, DataCenter.Instance.Materials[1]);

            // Grid vectors are stored as parenthesised triples separated by commas. Each one must
            // parse back into its own vector.
            Assert.IsTrue((CcVector3d)grid1.Columns[4].GridValues[0].Value == new CcVector3d(0, 2, 0));
            // The remaining vector rows, each compared with == against a newly built vector.
            Assert.IsTrue((CcVector3d)grid1.Columns[4].GridValues[1].Value == new CcVector3d(2, 0, 0));
            Assert.IsTrue((CcVector3d)grid1.Columns[4].GridValues[2].Value == new CcVector3d(0, 0, 2));
            Assert.IsTrue((CcVector3d)grid1.Columns[4].GridValues[3].Value == new CcVector3d(0, 1, 0));

            // An as cast, so the result is null if the parameter came back as another type.
            var vect1 = m1.Parameters["MyVector"] as VectorTemplateParameter<Material>;
            // Fails if MyVector did not survive as a VectorTemplateParameter.
            Assert.IsNotNull(vect1);
            // A single vector is stored as a bare "3, 2, 1" without parentheses.
            Assert.IsTrue(vect1.Value == new CcVector3d(3, 2, 1));
        }

        /// <summary>
        /// ATENA 3D import of a concrete material, whose template is not shipped, and then of an
        /// elastic one, as TATBaseMaterial.Read adds them: the concrete is reported with the
        /// missing template and skipped, and the elastic one is still imported.
        /// </summary>
        [TestMethod]
        public void ImportAtena3dMaterialWithoutTemplate()
        {
            // Clears the flag that TestInitialize raised, because this test calls the ATENA 3D
            // import classes directly and not the reader.
            ActiveState.Deserializing = false;
            // A new Atena3dImport log becomes the current one. The assertion below searches its
            // Errors for the message raised during the import.
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.Atena3dImport);
            // The count before the import. The assertions compare against it, so materials already
            // present after the shared setup do not affect the result.
            int materialsCount = DataCenter.Instance.Materials.Count;
            // The try block makes sure the log is detached even when an assertion fails.
            try
            {
                // Imports the concrete with Id 1 and prototype CC3DNonLinCementitious2. The
                // assertions expect it to log an error and add no material.
                new TATMaterial3DCementitiousBasic { FName = "Concrete" }.AddMaterial(1, "CC3DNonLinCementitious2");
                // Second entity, an elastic material named Elastic.
                var elastic = new TATMaterialBasicParam { FName = "Elastic" };
                // CreateMaterial builds the material for Id 2 of type Elastic, and AddMaterial
                // adds it under the same Id 2 and prototype Elastic.
                elastic.AddMaterial(2, "Elastic", elastic.CreateMaterial(2, MaterialType.Elastic, ""));

                // Contains is a substring match, so extra text around the message in ShortMessage
                // still matches. Any passes when at least one of several errors matches.
                Assert.IsTrue(ActiveState.Log.Errors.Any(m => m.ShortMessage.Contains("Unknown template prototype \"Concrete\" in entity \"Concrete\"")));
                // Exactly one new material: the elastic was added and the concrete was not. Had
                // both been added, the count would be materialsCount + 2.
                Assert.AreEqual(materialsCount + 1, DataCenter.Instance.Materials.Count);
                // Last() is taken as the material added most recently. Its ImportedId must be 2,
                // the Id passed for the elastic, and not 1.
                Assert.AreEqual(2, DataCenter.Instance.Materials.Last().ImportedId);
            }
            finally
            {
                // Detaches the import log so that later tests do not write into it.
                ActiveState.Log = null;
            }
        }
    }
}
