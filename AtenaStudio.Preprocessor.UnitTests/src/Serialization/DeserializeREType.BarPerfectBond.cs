/*
 * Checks that a reinforcing bar type with the PerfectBond bond type comes out right after loading
 * project XML in a 2D static setting. The test builds the XML text line by line, sets the shared
 * project settings, passes the text to DeserializeHelper.DeserializeSerializeDeserialize, and then
 * reads the result from DataCenter.Instance. The assertions cover the bar's plain attributes, its
 * links to curve 1 and material 2 in both directions, and unit-bearing values compared after
 * conversion through UnitsConverter. Geometry, materials, load cases, solution parameters,
 * functions and layers are all part of the input, but only the bar and its links are asserted.
 */
using System;
using System.Linq;
using System.Text;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Storage;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Windows.Media;


namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeREType
    {
        /// <summary>
        /// Method tests whether a reinforcing bar type is correctly deserialized. PerfectBond is whether the reinforcing bar is perfectly
        /// connected to the background mesh. RE bar is defined in 2D space.
        /// </summary>
        [TestMethod]
        public void DeserializeREBarType_PerfectBond()
        {
            // The XML is assembled as text so the test controls every attribute the loader sees;
            // elements refer to each other by Id, so an Id changed in one place must be changed
            // everywhere it is referenced.
            StringBuilder xml = new StringBuilder();
            xml.AppendLine("<Data>");
            xml.AppendLine("    <Geometry>");
            xml.AppendLine("      <Points>");
            // Both points name curve 1 in their Curves attribute, and the curve names them back
            // through S="1" and E="2", so the point and curve references agree in both directions.
            xml.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.6, -0.8, 0\" Curves=\"1\" />");
            xml.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.9, 0.3, 0\" Curves=\"1\" />");
            xml.AppendLine("      </Points>");
            xml.AppendLine("      <Curves>");
            // ElementType="1" ties this curve to the reinforcing bar type declared below with
            // Id="1", which is the link checked on the curve after loading.
            xml.AppendLine("        <NurbsCurve Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Degree=\"3\" TangentRelativeLength=\"0.15\">");
            xml.AppendLine("          <SamplePoints>");
            // The four sample points lie between and around the two end points; z is 0 for all of
            // them because the project is set to 2D space before loading.
            xml.AppendLine("            <SamplePoint XYZ=\"0.9, -2.2, 0\" />");
            xml.AppendLine("            <SamplePoint XYZ=\"0.6, -0.5, 0\" />");
            xml.AppendLine("            <SamplePoint XYZ=\"-0.3, -1, 0\" />");
            xml.AppendLine("            <SamplePoint XYZ=\"-0.1, 0.5, 0\" />");
            xml.AppendLine("          </SamplePoints>");
            xml.AppendLine("        </NurbsCurve>");
            xml.AppendLine("      </Curves>");
            xml.AppendLine("    </Geometry>");
            xml.AppendLine("    <ElementTypes>");
            // This is the element under test: ReBondType="PerfectBond" is the value the test is
            // named for, Material="2" deliberately points at the second material rather than the
            // first, and UserDefinedSubtype is written as an empty string.
            xml.AppendLine("      <ReinforcingBarType Id=\"1\" Name=\"MyPerfect bar\" Flag=\"1\" AutomaticName=\"False\" Description=\"asddd\" Color=\"#FFA52A2A\" Curves=\"1\" Material=\"2\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" SubtypeInt=\"7\" UserDefinedSubtype=\"\" ReBondType=\"PerfectBond\" IsCalculator=\"True\">");
            // Unit-bearing values are stored as a Value plus a Unit; the assertions later compare
            // them against the converted value, not the raw number.
            xml.AppendLine("        <MinimumFESegmentLength Value=\"0.2\" Unit=\"cm\" />");
            xml.AppendLine("        <GeometryTruss>");
            // CrossSectionArea is nested under GeometryTruss, which is why the test later casts
            // the bar's Geometry to GeometryTruss to read it.
            xml.AppendLine("          <CrossSectionArea Value=\"2.65464579228338\" Unit=\"cm^2\" />");
            xml.AppendLine("        </GeometryTruss>");
            // NumProfiles has no Unit attribute and is compared as a plain integer, unlike
            // ProfileDiameter on the next line.
            xml.AppendLine("        <NumProfiles Value=\"2\" />");
            xml.AppendLine("        <ProfileDiameter Value=\"1.3\" Unit=\"cm\" />");
            xml.AppendLine("        <IsEmbeddedReinforcement Value=\"False\" />");
            xml.AppendLine("        <IsEmbedShortBars Value=\"False\" />");
            xml.AppendLine("      </ReinforcingBarType>");
            xml.AppendLine("    </ElementTypes>");
            xml.AppendLine("    <Materials>");
            // Material 1 is not referenced by the bar; it exists so that the Material="2" link has
            // to pick the right one out of two similar entries.
            xml.AppendLine("      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF808080\">");
            xml.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            xml.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            xml.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            xml.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            xml.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            xml.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            xml.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            xml.AppendLine("        </Generator>");
            xml.AppendLine("        <SubGenerators>");
            xml.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            xml.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("        </SubGenerators>");
            xml.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            // Function="1" refers to the AmFunction with Id 1 in the Functions section; material 2
            // below refers to function 2 in the same way.
            xml.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
            xml.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xml.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            xml.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            xml.AppendLine("      </ReinforcementMaterial>");
            // ElementTypes="1" is the reverse link from this material to the bar type, matching
            // the Materials[2].ElementTypes check after loading.
            xml.AppendLine("      <ReinforcementMaterial Id=\"2\" Name=\"Reinforcement (2)\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF008000\" ElementTypes=\"1\">");
            xml.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            xml.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            xml.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            xml.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            xml.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            xml.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            xml.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            xml.AppendLine("        </Generator>");
            xml.AppendLine("        <SubGenerators>");
            xml.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            xml.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("        </SubGenerators>");
            xml.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"2\" />");
            xml.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xml.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            xml.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            xml.AppendLine("      </ReinforcementMaterial>");
            xml.AppendLine("    </Materials>");
            xml.AppendLine("    <LoadCases>");
            // The load cases and the two solution parameter sets below are not checked by any
            // assertion; they are part of the input the load call receives.
            xml.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            xml.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            xml.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            xml.AppendLine("    </LoadCases>");
            xml.AppendLine("    <SolutionParameters>");
            xml.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            xml.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            xml.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            xml.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            xml.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            xml.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            xml.AppendLine("      </AmParameters>");
            xml.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            xml.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            xml.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            xml.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            xml.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            xml.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            xml.AppendLine("      </AmParameters>");
            xml.AppendLine("    </SolutionParameters>");
            xml.AppendLine("    <Functions>");
            // Each function is given by a list of coordinates: the horizontal and vertical series
            // are semicolon-separated and hold three values each, one pair per point.
            xml.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xml.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xml.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xml.AppendLine("      </AmFunction>");
            xml.AppendLine("      <AmFunction Id=\"2\" Name=\"2_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xml.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xml.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xml.AppendLine("      </AmFunction>");
            xml.AppendLine("    </Functions>");
            xml.AppendLine("    <Layers>");
            // The layer lists both points and the curve, matching the Layer="1" attribute on each
            // of them.
            xml.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2\" Curves=\"1\" />");
            xml.AppendLine("    </Layers>");
            xml.AppendLine("  </Data>");

            // The settings are set on the shared Instance rather than passed to the load call, so
            // they must be assigned before loading for the load to run in a 2D static project.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // Every assertion after this call reads from DataCenter.Instance, so the test relies
            // on this call leaving the loaded model there.
            DeserializeHelper.DeserializeSerializeDeserialize(xml);

            // The geometry check runs before any element-type assertion, so a broken point or
            // curve reference fails the test here first.
            DeserializeHelper.CheckGeometryValidity();
            // Checking the count first means an empty list fails with an assertion message instead
            // of an index exception on the next line.
            Assert.AreEqual(DataCenter.Instance.ElementTypes.REBarTypes.Count, 1);

            REBarType re1 = DataCenter.Instance.ElementTypes.REBarTypes[0];
            Assert.AreEqual(re1.Id, 1);
            Assert.AreEqual(re1.Name, "MyPerfect bar");
            // The XML has no attribute named IsVisible, so this assertion pins whatever value the
            // load leaves for it as true.
            Assert.AreEqual(re1.IsVisible, true);
            Assert.AreEqual(re1.AutomaticName, false);
            Assert.AreEqual(re1.Description, "asddd");
            Color expectedColor = default(Color);
            // The expected colour is parsed from the same text as the bar's Color attribute, so
            // the comparison does not depend on building a Color by hand.
            ParserHelper.TryParse<Color>("#FFA52A2A", out expectedColor, MessageDisplayType.Box, true);
            Assert.AreEqual(re1.Color, expectedColor);
            // Count() here is the LINQ extension, which is why System.Linq is imported.
            Assert.AreEqual(re1.Curves.Count(), 1);
            // The index 1 matches the curve's Id attribute, and the material index 2 below matches
            // Material="2", so these collections are read by the XML Ids.
            Assert.IsTrue(re1.Curves.Contains(DataCenter.Instance.GmCurves[1]));
            // The link is checked from the curve side as well, so a load that set only the bar's
            // Curves list would fail here.
            Assert.AreEqual(DataCenter.Instance.GmCurves[1].ElementType, re1);
            Assert.AreEqual(re1.Material, DataCenter.Instance.Materials[2]);
            // Like the curve check above, this confirms the reverse link from the material to the
            // bar, written in the XML as ElementTypes="1".
            Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Contains(re1));
            Assert.AreEqual(re1.Linearity, GeometricalLinearity.Nonlinear);
            Assert.AreEqual(re1.IgnoreNegativeJacobian, true);
            Assert.AreEqual(re1.IgnoreElementTypeException, true);
            Assert.AreEqual(re1.SubtypeInt, 7);
            // IsNullOrEmpty accepts either null or an empty string, so the test does not fix which
            // of the two the load produces for the empty attribute.
            Assert.IsTrue(string.IsNullOrEmpty(re1.UserDefinedSubtype));
            // This is the property the test is named for; every other assertion guards the
            // attributes loaded alongside it.
            Assert.AreEqual(re1.ReBondType, REBondType.PerfectBond);
            Assert.AreEqual(re1.IsCalculator, true);

            // The unit string is checked first because the next assertion uses it to compute the
            // expected value.
            Assert.AreEqual(re1.MinimumFESegmentLengthUnit, "cm");
            // The expected length is 0.2 converted from the stored unit into the default unit, so
            // the test stays valid whatever the default unit is; this comparison is exact, with no
            // tolerance.
            Assert.AreEqual(re1.MinimumFESegmentLength, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(re1.MinimumFESegmentLengthUnit, 0.2));

            // With the as cast, a Geometry of any other type gives null, and the next line then
            // fails with a NullReferenceException rather than an assertion message.
            var truss = re1.Geometry as GeometryTruss;
            Assert.AreEqual(truss.CrossSectionAreaUnit, "cm^2");
            // Unlike the length and diameter checks, this comparison passes
            // CcSettings.ZeroTolerance as a delta, so small floating-point differences after
            // converting the long area value are accepted.
            Assert.AreEqual(truss.CrossSectionArea, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(truss.CrossSectionAreaUnit, 2.65464579228338), CALMENO.GeometryLibrary.CcSettings.ZeroTolerance);

            // NumProfiles is compared as the integer 2 with no unit conversion.
            Assert.AreEqual(re1.NumProfiles, 2);
            Assert.AreEqual(re1.ProfileDiameterUnit, "cm");
            // The diameter follows the same pattern as the segment length: 1.3 converted from "cm"
            // into the default unit, compared exactly.
            Assert.AreEqual(re1.ProfileDiameter, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(re1.ProfileDiameterUnit, 1.3));
            // Both embedding flags are written as nested elements with Value="False" rather than
            // as attributes of ReinforcingBarType, so this also checks that nested boolean values
            // are read.
            Assert.AreEqual(re1.IsEmbeddedReinforcement, false);
            Assert.AreEqual(re1.IsEmbedShortBars, false);
        }
    }
}
