/*
 * Checks that a reinforcing tendon type with an external-cable bond, described in XML inside a
 * small project, ends up in the data center with all its values and links as written. The test
 * builds the XML in a StringBuilder and sets a static analysis type on the ProjectSettings
 * singleton. It then passes the builder to DeserializeHelper.DeserializeSerializeDeserialize, runs
 * CheckGeometryValidity, and reads the results from the DataCenter.Instance singleton. No data is
 * returned from these calls, so the settings must be in place before the helper runs and every
 * assertion must come after both helper calls. Ids in the XML tie curves, material and functions
 * together, and the assertions check several of these links from both sides.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeREType
    {
        /// <summary>
        /// Checks deserialization and serialization of external cable.
        /// </summary>
        [TestMethod]
        public void DeserializeRETendonType_ExternalCable()
        {
            // The whole document is gathered here line by line and handed to the helper as one
            // builder, so every element below is part of a single project.
            var sb = new StringBuilder();

            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry>");
            sb.AppendLine("      <Points>");
            // All six points lie in the plane Z = 0. Each point's Curves attribute lists the
            // segments that touch it: end points 1 and 6 list one segment and the inner points
            // list two, which matches the S/E ends of the segments below.
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, -2.4, 0\" Curves=\"1\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, -1.4, 0\" Curves=\"1, 2\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, -0.7, 0\" Curves=\"2, 3\" />");
            sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -0.8, 0\" Curves=\"3, 4\" />");
            sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"0.8, 0.4, 0\" Curves=\"4, 5\" />");
            sb.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"0.3, 0.6, 0\" Curves=\"5\" />");
            sb.AppendLine("      </Points>");
            sb.AppendLine("      <Curves>");
            // The five segments link points 1-2-3-4-5-6 end to start, forming one open polyline.
            // Each has ElementType="1", which points at the tendon type defined below.
            sb.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"1\" E=\"2\" />");
            sb.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"2\" E=\"3\" />");
            sb.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"3\" E=\"4\" />");
            sb.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"4\" E=\"5\" />");
            sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"5\" E=\"6\" />");
            sb.AppendLine("      </Curves>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <ElementTypes>");
            // The tendon type lists all five segments in Curves and refers to the
            // ReinforcementMaterial with Id 1 through Material="1". ReBondType is ExternalCable,
            // and its bond data sits in the GeometryCable child, which the test later casts to.
            // UserDefinedSubtype is an empty attribute, so the assertion on it accepts either null
            // or empty.
            sb.AppendLine("      <ReinforcingTendonType Id=\"1\" Name=\"MyTendon\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FFA52A2A\" Curves=\"1, 2, 3, 4, 5\" Material=\"1\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" SubtypeInt=\"0\" UserDefinedSubtype=\"\" ReBondType=\"ExternalCable\" IsCalculator=\"True\">");
            // Each dimensional value carries its own Unit attribute. The assertions compare it
            // after converting with the same unit string, so they do not depend on which default
            // unit UnitsConverter uses.
            sb.AppendLine("        <MinimumFESegmentLength Value=\"1\" Unit=\"mm\" />");
            sb.AppendLine("        <GeometryCable>");
            sb.AppendLine("          <CrossSectionArea Value=\"4.5\" Unit=\"cm^2\" />");
            sb.AppendLine("          <SlipUnloadCoefficient Value=\"2.1\" Unit=\"MPa\" />");
            // Wobble and friction coefficients have no unit, and the test compares them to the raw
            // numbers without conversion.
            sb.AppendLine("          <WobbleCoefficient Value=\"0.0001\" />");
            sb.AppendLine("          <FrictionCoefficient Value=\"0.13\" />");
            sb.AppendLine("          <FrictionConstant Value=\"0.02\" Unit=\"MN/m\" />");
            sb.AppendLine("          <DeviatorRadius Value=\"1.2\" Unit=\"dm\" />");
            sb.AppendLine("          <AnchorType Value=\"End\" />");
            sb.AppendLine("          <BarEnd Value=\"FixedStart\" />");
            sb.AppendLine("          <MaxBondStrength Value=\"10.458\" Unit=\"MPa\" />");
            // This value is an Id reference rather than a quantity: it points at the AmFunction
            // with Id 2 in the Functions section.
            sb.AppendLine("          <FunctionForBondStrength Value=\"2\" />");
            sb.AppendLine("          <ReinforcementPerimeter Value=\"147.96\" Unit=\"mm\" />");
            sb.AppendLine("        </GeometryCable>");
            sb.AppendLine("        <NumProfiles Value=\"3\" />");
            // This diameter has many digits, so its assertion uses a tolerance instead of exact
            // equality.
            sb.AppendLine("        <ProfileDiameter Value=\"15.6990435865846\" Unit=\"mm\" />");
            sb.AppendLine("        <IsEmbeddedReinforcement Value=\"True\" />");
            sb.AppendLine("        <IsEmbedShortBars Value=\"True\" />");
            // Read back through SelectedProfileDiameterIndex, which is expected to equal 3.
            sb.AppendLine("        <ProfileDiameterIndex Value=\"3\" />");
            sb.AppendLine("      </ReinforcingTendonType>");
            sb.AppendLine("    </ElementTypes>");
            sb.AppendLine("    <Materials>");
            // The material's ElementTypes="1" points back to the tendon type, giving a two-way
            // link that the test checks from the material side.
            sb.AppendLine("      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">");
            sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            sb.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
            sb.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            sb.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            sb.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            sb.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            sb.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            sb.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            sb.AppendLine("        </Generator>");
            sb.AppendLine("        <SubGenerators>");
            sb.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            sb.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            sb.AppendLine("          </SubGenerator>");
            sb.AppendLine("        </SubGenerators>");
            sb.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
            sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            // Function="1" refers to the AmFunction with Id 1. The two FunctionParameter entries
            // further down have no Function attribute and so reference no function.
            sb.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
            sb.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            sb.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            sb.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            sb.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            sb.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            sb.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            sb.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            sb.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            sb.AppendLine("      </ReinforcementMaterial>");
            sb.AppendLine("    </Materials>");
            // Load cases and solution parameters are not asserted in this test. They are here so
            // the data the helper processes forms a complete project.
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            // Both parameter sets are identical except for Id, Name and SolutionMethod.
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            sb.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            sb.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            sb.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            sb.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            sb.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            sb.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Functions>");
            // Function 1 is the material's stress-strain curve, which the material's
            // Reinf_function parameter references. Each series holds three semicolon-separated
            // values, so the horizontal and vertical lists pair up one to one.
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            // Function 2 is the one the cable geometry points to, and its ParentRETypes is
            // expected to contain the tendon type afterwards. Both series have six entries, and
            // only the horizontal series is marked MustBeMonotone, which its values are.
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"1_Function_for_Bond_Strength\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Strength\" Unit=\"m\" MustBeMonotone=\"True\">0; 0.00025; 0.0005; 0.001; 0.003; 0.015</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Stress\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0.4; 0.5252; 0.758; 1; 1; 0.4</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            // The single layer lists every point and segment, so each geometry object has a layer.
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6\" Curves=\"1, 2, 3, 4, 5\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");

            // Set before the helper runs, so anything the helper reads from the project settings
            // sees a static analysis. Because ProjectSettings.Instance is a singleton, the value
            // stays set for later code in the same process.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // Takes the whole builder. The test's results are read afterward from
            // DataCenter.Instance, not from a return value.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            // Called with no arguments, so it works on the shared state left by the previous call
            // and must follow it.
            DeserializeHelper.CheckGeometryValidity();

            // Exactly one tendon type is expected. This makes the [0] lookup below read the
            // MyTendon entry, and a duplicated type would fail here first.
            Assert.AreEqual(DataCenter.Instance.ElementTypes.RETendonTypes.Count, 1);

            var retendon = DataCenter.Instance.ElementTypes.RETendonTypes[0];

            Assert.AreEqual(retendon.Id, 1);
            Assert.AreEqual(retendon.Name, "MyTendon");
            // The XML has no separate visibility attribute; the element carries only Flag="1", and
            // the test expects the type to come out visible.
            Assert.AreEqual(retendon.IsVisible, true);
            Assert.AreEqual(retendon.AutomaticName, false);
            // No Description attribute appears in the XML, so either null or an empty string is
            // accepted.
            Assert.IsTrue(string.IsNullOrEmpty(retendon.Description));
            // The expected colour is produced by the same parser from the same text as the
            // attribute. The comparison therefore checks that the stored colour matches what
            // parsing that string gives, not specific channel numbers.
            ParserHelper.TryParse("#FFA52A2A", out Color expectedColor);
            Assert.AreEqual(retendon.Color, expectedColor);
            Assert.AreEqual(retendon.Curves.Count(), 5);
            // Keys 1 and 5 match the first and last Ids in the tendon's Curves list, so the two
            // ends of the chain are checked rather than every segment.
            Assert.IsTrue(retendon.Curves.Contains(DataCenter.Instance.GmCurves[1])); 
            Assert.IsTrue(retendon.Curves.Contains(DataCenter.Instance.GmCurves[5]));
            // The segment-to-type link is checked from the curve side, complementing the
            // Curves.Contains checks from the type side.
            Assert.AreEqual(DataCenter.Instance.GmCurves[1].ElementType, retendon);
            Assert.AreEqual(DataCenter.Instance.GmCurves[5].ElementType, retendon);
            // Material="1" must resolve to the stored material object, and the next line checks
            // that the material also lists the tendon type back.
            Assert.AreEqual(retendon.Material, DataCenter.Instance.Materials[1]);
            Assert.IsTrue(DataCenter.Instance.Materials[1].ElementTypes.Contains(retendon));
            Assert.AreEqual(retendon.Linearity, GeometricalLinearity.Nonlinear);
            Assert.AreEqual(retendon.IgnoreNegativeJacobian, true);
            Assert.AreEqual(retendon.IgnoreElementTypeException, true);
            Assert.AreEqual(retendon.SubtypeInt, 0);
            Assert.IsTrue(string.IsNullOrEmpty(retendon.UserDefinedSubtype));
            Assert.AreEqual(retendon.ReBondType, REBondType.ExternalCable);
            Assert.AreEqual(retendon.IsCalculator, true);
            // Unit strings are stored next to values, and the value check converts the XML number
            // with this stored unit. For example, 1 with "mm" is compared with
            // ConvertToDefaultUnits("mm", 1).
            Assert.AreEqual(retendon.MinimumFESegmentLengthUnit, "mm"); 
            // Exact equality is used here because the expected value comes from the same
            // conversion of the same small number.
            Assert.AreEqual(retendon.MinimumFESegmentLength, UnitsConverter.ConvertToDefaultUnits(retendon.MinimumFESegmentLengthUnit, 1));
            Assert.AreEqual(retendon.NumProfiles, 3);
            Assert.AreEqual(retendon.ProfileDiameterUnit, "mm");
            // The long value 15.6990435865846 is compared within CcSettings.ZeroTolerance, so
            // small floating-point differences after conversion do not fail the test.
            Assert.AreEqual(retendon.ProfileDiameter, UnitsConverter.ConvertToDefaultUnits(retendon.ProfileDiameterUnit, 15.6990435865846), CcSettings.ZeroTolerance);
            Assert.AreEqual(retendon.IsEmbeddedReinforcement, true);
            Assert.AreEqual(retendon.IsEmbedShortBars, true);
            // The XML attribute is named ProfileDiameterIndex, but the property read here is
            // SelectedProfileDiameterIndex.
            Assert.AreEqual(retendon.SelectedProfileDiameterIndex, 3);

            // The as cast gives null if Geometry is not a GeometryCable. In that case the next
            // line's property access throws NullReferenceException instead of producing an
            // assertion message.
            var geometry = retendon.Geometry as GeometryCable;

            Assert.AreEqual(geometry.CrossSectionAreaUnit, "cm^2");
            // The area is compared after converting 4.5 from "cm^2" with the stored unit string,
            // in the same way as the other dimensional values.
            Assert.AreEqual(geometry.CrossSectionArea, UnitsConverter.ConvertToDefaultUnits(geometry.CrossSectionAreaUnit, 4.5));
            Assert.AreEqual(geometry.SlipUnloadCoefficientUnit, "MPa");
            Assert.AreEqual(geometry.SlipUnloadCoefficient, UnitsConverter.ConvertToDefaultUnits(geometry.SlipUnloadCoefficientUnit, 2.1));
            Assert.AreEqual(geometry.WobbleCoefficient, 0.0001);
            Assert.AreEqual(geometry.FrictionCoefficient, 0.13);
            Assert.AreEqual(geometry.FrictionConstantUnit, "MN/m");
            Assert.AreEqual(geometry.FrictionConstant, UnitsConverter.ConvertToDefaultUnits(geometry.FrictionConstantUnit, 0.02));
            Assert.AreEqual(geometry.DeviatorRadiusUnit, "dm");
            Assert.AreEqual(geometry.DeviatorRadius, UnitsConverter.ConvertToDefaultUnits(geometry.DeviatorRadiusUnit, 1.2));
            // Enum values are matched by their text in the XML: AnchorType "End" and BarEnd
            // "FixedStart".
            Assert.AreEqual(geometry.AnchorType, REAnchorType.End);
            Assert.AreEqual(geometry.BarEnd, REBarEnd.FixedStart);
            Assert.AreEqual(geometry.MaxBondStrengthUnit, "MPa");
            Assert.AreEqual(geometry.MaxBondStrength, UnitsConverter.ConvertToDefaultUnits(geometry.MaxBondStrengthUnit, 10.458));
            // FunctionForBondStrength Value="2" must resolve to the function object stored under
            // key 2, and the next line checks the reverse link from that function to the tendon
            // type.
            Assert.AreEqual(geometry.FunctionForBondStrength, DataCenter.Instance.AmFunctions[2]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[2].ParentRETypes.Contains(retendon));
            // Only the stored unit of the reinforcement perimeter is asserted; its value of 147.96
            // is not compared here.
            Assert.AreEqual(geometry.ReinforcementPerimeterUnit, "mm");
        }
    }
}
