/*
 * Builds an XML project document in memory and hands it to
 * DeserializeHelper.DeserializeSerializeDeserialize. The document describes three points joined by
 * two line segments that both carry one unbonded reinforcing tendon type, along with its
 * reinforcement material, load cases, solution parameters, functions and a layer. After a geometry
 * check, the test reads the process-wide DataCenter.Instance singleton and asserts that the tendon
 * type's attributes, its cable geometry and its links to curves, material and bond function were
 * all restored. Values that carry a unit are checked twice: once for the stored unit string, and
 * once against UnitsConverter.ConvertToDefaultUnits applied to the literal from the XML, so the
 * expected numbers follow whatever scaling the converter applies.
 */
using System;
using System.Linq;
using System.Text;

using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeREType
    {
        /// <summary>
        /// Most expected values are repeated literally from the XML string below. Changing an
        /// attribute in the document therefore means changing the matching assertion as well, or
        /// the test fails.
        /// </summary>
        [TestMethod]
        public void DeserializeRETendonType_Unbonded()
        {
            // The document is assembled with AppendLine, so each element sits on its own line. Ids
            // used in attributes such as Curves, S, E, Material and Function are cross-references
            // between elements, and they have to stay consistent with the Id attributes they name.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("<Data>");
            stringBuilder.AppendLine("    <Geometry>");
            stringBuilder.AppendLine("      <Points>");
            // Each point lists the curves that use it. Point 2 is the end of segment 1 and the
            // start of segment 2, so it names both curves. Points 1 and 3 each name only one.
            stringBuilder.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"2.2, -2, 0\" Curves=\"1\" />");
            stringBuilder.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.8, -0.3, 0\" Curves=\"1, 2\" />");
            stringBuilder.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.7, 0.9, 0\" Curves=\"2\" />");
            stringBuilder.AppendLine("      </Points>");
            stringBuilder.AppendLine("      <Curves>");
            // S and E are point Ids. ElementType="1" attaches both segments to the tendon type
            // with Id 1, and the assertions later check this link from the curve side.
            stringBuilder.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"1\" E=\"2\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"2\" E=\"3\" />");
            stringBuilder.AppendLine("      </Curves>");
            stringBuilder.AppendLine("    </Geometry>");
            stringBuilder.AppendLine("    <ElementTypes>");
            // Curves="1, 2" and Material="1" state the same links from the tendon's side.
            // ReBondType="UnbondedTendon" is the case this test exists for. The empty
            // UserDefinedSubtype is later accepted as either null or empty, and the Color string
            // is parsed again in the assertions to build the expected value.
            stringBuilder.AppendLine("      <ReinforcingTendonType Id=\"1\" Name=\"MyTendon\" Flag=\"1\" AutomaticName=\"False\" Description=\"ddd\" Color=\"#FFA52A2A\" Curves=\"1, 2\" Material=\"1\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" SubtypeInt=\"4\" UserDefinedSubtype=\"\" ReBondType=\"UnbondedTendon\" IsCalculator=\"True\">");
            // This is given in cm so that the loaded length goes through a unit conversion rather
            // than being read as a plain number. The assertion checks the unit string and the
            // converted value separately.
            stringBuilder.AppendLine("        <MinimumFESegmentLength Value=\"0.2\" Unit=\"cm\" />");
            // The children of GeometryCable end up on the object exposed as item.Geometry, which
            // the assertions cast to GeometryCable. WobbleCoefficient and FrictionCoefficient
            // carry no Unit attribute, and they are compared to their literals directly.
            stringBuilder.AppendLine("        <GeometryCable>");
            stringBuilder.AppendLine("          <CrossSectionArea Value=\"0.02\" Unit=\"dm^2\" />");
            stringBuilder.AppendLine("          <SlipUnloadCoefficient Value=\"2.1\" Unit=\"MPa\" />");
            stringBuilder.AppendLine("          <WobbleCoefficient Value=\"0.00023\" />");
            stringBuilder.AppendLine("          <FrictionCoefficient Value=\"0.1\" />");
            stringBuilder.AppendLine("          <FrictionConstant Value=\"0.01\" Unit=\"MN/m\" />");
            stringBuilder.AppendLine("          <DeviatorRadius Value=\"0.1\" Unit=\"m\" />");
            stringBuilder.AppendLine("          <AnchorType Value=\"Both\" />");
            stringBuilder.AppendLine("          <BarEnd Value=\"FixedEnd\" />");
            stringBuilder.AppendLine("          <MaxBondStrength Value=\"10.458\" Unit=\"MPa\" />");
            // The value 2 refers to the AmFunction with Id="2" defined further down, not to a
            // numeric parameter. The test checks that it resolves to that function object.
            stringBuilder.AppendLine("          <FunctionForBondStrength Value=\"2\" />");
            // Only the unit of the perimeter is asserted; the value 81.06 itself is not compared.
            stringBuilder.AppendLine("          <ReinforcementPerimeter Value=\"81.06\" Unit=\"mm\" />");
            stringBuilder.AppendLine("        </GeometryCable>");
            // NumProfiles, ProfileDiameter, IsEmbeddedReinforcement, IsEmbedShortBars and
            // ProfileDiameterIndex sit directly under the tendon type, outside GeometryCable. Each
            // is asserted on the type object itself.
            stringBuilder.AppendLine("        <NumProfiles Value=\"2\" />");
            // The diameter has many decimal places. Its assertion is the only one that uses a
            // tolerance.
            stringBuilder.AppendLine("        <ProfileDiameter Value=\"12.901099687029\" Unit=\"mm\" />");
            stringBuilder.AppendLine("        <IsEmbeddedReinforcement Value=\"False\" />");
            stringBuilder.AppendLine("        <IsEmbedShortBars Value=\"False\" />");
            // This attribute is read back through the property SelectedProfileDiameterIndex; the
            // XML name and the property name differ.
            stringBuilder.AppendLine("        <ProfileDiameterIndex Value=\"1\" />");
            stringBuilder.AppendLine("      </ReinforcingTendonType>");
            stringBuilder.AppendLine("    </ElementTypes>");
            stringBuilder.AppendLine("    <Materials>");
            // ElementTypes="1" is the material's back-reference to the tendon type. The test
            // confirms it through Materials[1].ElementTypes.
            stringBuilder.AppendLine("      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">");
            stringBuilder.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            stringBuilder.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            stringBuilder.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            stringBuilder.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            stringBuilder.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            stringBuilder.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            stringBuilder.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            stringBuilder.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            stringBuilder.AppendLine("        </Generator>");
            stringBuilder.AppendLine("        <SubGenerators>");
            stringBuilder.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            stringBuilder.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            stringBuilder.AppendLine("          </SubGenerator>");
            stringBuilder.AppendLine("        </SubGenerators>");
            stringBuilder.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            stringBuilder.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            // Function="1" refers to the AmFunction with Id="1" below. The material part of the
            // document is not asserted on, apart from its link to the tendon type.
            stringBuilder.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            stringBuilder.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            stringBuilder.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            stringBuilder.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            stringBuilder.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            stringBuilder.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            stringBuilder.AppendLine("      </ReinforcementMaterial>");
            stringBuilder.AppendLine("    </Materials>");
            stringBuilder.AppendLine("    <LoadCases>");
            // No load case, solution parameter set or layer is asserted on. They are only part of
            // the document that gets loaded.
            stringBuilder.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            stringBuilder.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            stringBuilder.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            stringBuilder.AppendLine("    </LoadCases>");
            stringBuilder.AppendLine("    <SolutionParameters>");
            stringBuilder.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            stringBuilder.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            stringBuilder.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            stringBuilder.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            stringBuilder.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            stringBuilder.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            stringBuilder.AppendLine("      </AmParameters>");
            stringBuilder.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            stringBuilder.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            stringBuilder.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            stringBuilder.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            stringBuilder.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            stringBuilder.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            stringBuilder.AppendLine("      </AmParameters>");
            stringBuilder.AppendLine("    </SolutionParameters>");
            stringBuilder.AppendLine("    <Functions>");
            // This is a three-sample function. Its second horizontal value equals the second
            // vertical value divided by the Young's modulus given above: 434.782608695652 MPa /
            // 200000 MPa ≈ 0.00217391.
            stringBuilder.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            stringBuilder.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            stringBuilder.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            stringBuilder.AppendLine("      </AmFunction>");
            // This function is the one the tendon's FunctionForBondStrength points at. Its
            // horizontal series is flagged MustBeMonotone, and the six values increase strictly
            // from 0 to 0.015. The vertical series is not flagged and rises and then falls back to
            // 0.4.
            stringBuilder.AppendLine("      <AmFunction Id=\"2\" Name=\"1_Function_for_Bond_Strength\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            stringBuilder.AppendLine("        <HorizontalSeries Name=\"Strength\" Unit=\"m\" MustBeMonotone=\"True\">0; 0.00025; 0.0005; 0.001; 0.003; 0.015</HorizontalSeries>");
            stringBuilder.AppendLine("        <VerticalSeries Name=\"Stress\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0.4; 0.5252; 0.758; 1; 1; 0.4</VerticalSeries>");
            stringBuilder.AppendLine("      </AmFunction>");
            stringBuilder.AppendLine("    </Functions>");
            stringBuilder.AppendLine("    <Layers>");
            // The layer lists all three points and both curves, which matches the Layer="1"
            // attribute on each of them.
            stringBuilder.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3\" Curves=\"1, 2\" />");
            stringBuilder.AppendLine("    </Layers>");
            stringBuilder.AppendLine("  </Data>");
            // ProjectSettings.Instance is shared by the whole process. The analysis type is fixed
            // to Static before loading, rather than inheriting whatever value an earlier test left
            // behind.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // Every assertion below reads from DataCenter.Instance. This call is the only step
            // that brings the document's contents into that singleton.
            DeserializeHelper.DeserializeSerializeDeserialize(stringBuilder);
            // The geometry check runs before any assertion, so the loaded points and curves are
            // checked first.
            DeserializeHelper.CheckGeometryValidity();
            // Exactly one tendon type is expected, so index 0 below is the "MyTendon" element.
            Assert.AreEqual(DataCenter.Instance.ElementTypes.RETendonTypes.Count, 1);
            RETendonType item = DataCenter.Instance.ElementTypes.RETendonTypes[0];
            Assert.AreEqual(item.Id, 1);
            Assert.AreEqual(item.Name, "MyTendon");
            Assert.AreEqual(item.IsVisible, true);
            Assert.AreEqual(item.AutomaticName, false);
            Assert.AreEqual(item.Description, "ddd");
            // The expected colour is obtained through the same ParserHelper.TryParse that handles
            // the "#FFA52A2A" text, instead of building a Color by hand.
            System.Windows.Media.Color colorValue = default(System.Windows.Media.Color);
            ParserHelper.TryParse<System.Windows.Media.Color>("#FFA52A2A", out colorValue, MessageDisplayType.MLCenter, true);
            Assert.AreEqual(item.Color, colorValue);
            Assert.AreEqual(item.Curves.Count(), 2);
            // The numbers 1 and 2 are the same values used as curve Ids in the document.
            Assert.IsTrue(item.Curves.Contains(DataCenter.Instance.GmCurves[1]));
            Assert.IsTrue(item.Curves.Contains(DataCenter.Instance.GmCurves[2]));
            // This checks the link in the other direction: each curve's ElementType must be the
            // loaded tendon type itself.
            Assert.AreEqual(DataCenter.Instance.GmCurves[1].ElementType, item);
            Assert.AreEqual(DataCenter.Instance.GmCurves[2].ElementType, item);
            // The material link is checked both ways: the tendon refers to material 1, and
            // material 1 lists the tendon among its element types.
            Assert.AreEqual(item.Material, DataCenter.Instance.Materials[1]);
            Assert.IsTrue(DataCenter.Instance.Materials[1].ElementTypes.Contains(item));
            Assert.AreEqual(item.Linearity, GeometricalLinearity.Nonlinear);
            Assert.AreEqual(item.IgnoreNegativeJacobian, true);
            Assert.AreEqual(item.IgnoreElementTypeException, true);
            Assert.AreEqual(item.SubtypeInt, 4);
            // IsNullOrEmpty lets the empty XML attribute come back as either null or an empty
            // string.
            Assert.IsTrue(string.IsNullOrEmpty(item.UserDefinedSubtype));
            Assert.AreEqual(item.ReBondType, REBondType.UnbondedTendon);
            Assert.AreEqual(item.IsCalculator, true);
            Assert.AreEqual(item.MinimumFESegmentLengthUnit, "cm");
            // The comparison uses exact double equality with no tolerance. The stored length must
            // match the converter's result for "cm" and 0.2 exactly.
            Assert.AreEqual(item.MinimumFESegmentLength, UnitsConverter.ConvertToDefaultUnits(item.MinimumFESegmentLengthUnit, 0.2));
            Assert.AreEqual(item.NumProfiles, 2);
            Assert.AreEqual(item.ProfileDiameterUnit, "mm");
            // CcSettings.ZeroTolerance serves as the allowed difference here. Any stored diameter
            // within that distance of the converted 12.901099687029 mm passes.
            Assert.AreEqual(item.ProfileDiameter, UnitsConverter.ConvertToDefaultUnits(item.ProfileDiameterUnit, 12.901099687029), CALMENO.GeometryLibrary.CcSettings.ZeroTolerance);
            Assert.AreEqual(item.IsEmbeddedReinforcement, false);
            Assert.AreEqual(item.IsEmbedShortBars, false);
            Assert.AreEqual(item.SelectedProfileDiameterIndex, 1);
            // The `as` cast gives null if Geometry is not a GeometryCable. The next line would
            // then throw a NullReferenceException instead of failing an assertion.
            GeometryCable geometryCable = item.Geometry as GeometryCable;
            Assert.AreEqual(geometryCable.CrossSectionAreaUnit, "dm^2");
            Assert.AreEqual(geometryCable.CrossSectionArea, UnitsConverter.ConvertToDefaultUnits(geometryCable.CrossSectionAreaUnit, 0.02));
            Assert.AreEqual(geometryCable.SlipUnloadCoefficientUnit, "MPa");
            Assert.AreEqual(geometryCable.SlipUnloadCoefficient, UnitsConverter.ConvertToDefaultUnits(geometryCable.SlipUnloadCoefficientUnit, 2.1));
            // These coefficients have no unit, so they are compared to the XML literals without
            // conversion.
            Assert.AreEqual(geometryCable.WobbleCoefficient, 0.00023);
            Assert.AreEqual(geometryCable.FrictionCoefficient, 0.1);
            Assert.AreEqual(geometryCable.FrictionConstantUnit, "MN/m");
            Assert.AreEqual(geometryCable.FrictionConstant, UnitsConverter.ConvertToDefaultUnits(geometryCable.FrictionConstantUnit, 0.01));
            Assert.AreEqual(geometryCable.DeviatorRadiusUnit, "m");
            Assert.AreEqual(geometryCable.DeviatorRadius, UnitsConverter.ConvertToDefaultUnits(geometryCable.DeviatorRadiusUnit, 0.1));
            // The enum values are parsed from the text "Both" and "FixedEnd" in the GeometryCable
            // element.
            Assert.AreEqual(geometryCable.AnchorType, REAnchorType.Both);
            Assert.AreEqual(geometryCable.BarEnd, REBarEnd.FixedEnd);
            Assert.AreEqual(geometryCable.MaxBondStrengthUnit, "MPa");
            Assert.AreEqual(geometryCable.MaxBondStrength, UnitsConverter.ConvertToDefaultUnits(geometryCable.MaxBondStrengthUnit, 10.458));
            // The Value="2" reference must resolve to the AmFunctions[2] object. That function
            // must also list the tendon type in its ParentRETypes, so the link is checked from
            // both ends.
            Assert.AreEqual(geometryCable.FunctionForBondStrength, DataCenter.Instance.AmFunctions[2]);
            Assert.IsTrue(DataCenter.Instance.AmFunctions[2].ParentRETypes.Contains(item));
            // For the perimeter only the unit string is checked. No assertion compares its
            // converted value.
            Assert.AreEqual(geometryCable.ReinforcementPerimeterUnit, "mm");
        }
    }
}
