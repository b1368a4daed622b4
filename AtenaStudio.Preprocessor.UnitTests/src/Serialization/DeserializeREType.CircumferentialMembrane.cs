/*
 * Checks that a reinforcing circumferential membrane element type, given as an XML project
 * fragment, survives DeserializeHelper's round trip with every attribute and cross-reference
 * intact. The test builds the XML in a StringBuilder and sets the shared ProjectSettings singleton
 * to a static 3D analysis. It then runs the helper and its geometry check and reads the result
 * back from the DataCenter.Instance store. The order matters: settings first, then
 * deserialization, then assertions, then the SpaceType reset.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization;

[TestClass]
public partial class DeserializeREType
{
    /// <summary>
    /// The fragment holds one arc curve, one element type, two materials, load cases, solution
    /// parameters, functions and a layer, so the element type's references all have targets to
    /// resolve against.
    /// </summary>
    [TestMethod]
    public void DeserializeReinforcingCircumferentialMembraneType()
    {
        // AppendLine ends each piece with Environment.NewLine, so the payload is well-formed XML
        // with line breaks between elements.
        StringBuilder data = new();
        data.AppendLine("<Data>");
        data.AppendLine("    <Geometry>");
        data.AppendLine("      <Points>");
        // Both points name curve 1 in Curves and the arc names them as S and E, so point-to-curve
        // links are declared from both sides.
        data.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XY=\"1, -0.6\" Curves=\"1\" />");
        data.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XY=\"1.2, 0.4\" Curves=\"1\" />");
        data.AppendLine("      </Points>");
        data.AppendLine("      <Curves>");
        // ElementType="1" ties this arc to the membrane type declared further down, which lists
        // Curves="1" in return; the later assertions check that link from both ends.
        data.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Radius=\"0.553257790569175\" Domain=\"0, 3.93863754492263\">");
        // The arc's end points lie on the circle of the given radius about this plane origin. For
        // point 1, (1 - 0.8895)² + (-0.6 + 0.0579)² ≈ 0.0122 + 0.2939 = 0.3061, and √0.3061 ≈
        // 0.5533. For point 2, 0.3105² + 0.4579² ≈ 0.3061 as well, so the fragment is
        // geometrically consistent.
        data.AppendLine("          <Plane Origin=\"0.889473684210526, -0.0578947368421052, 0\" XAxis=\"0.199773627544888, -0.979842077958258, 0\" YAxis=\"-0.979842077958258, -0.199773627544888, 0\" />");
        data.AppendLine("        </CircularArc>");
        data.AppendLine("      </Curves>");
        data.AppendLine("    </Geometry>");
        data.AppendLine("    <ElementTypes>");
        // Every attribute on this element has a matching assertion below: Linearity, ReBondType,
        // SubtypeInt and the boolean flags are parsed into enums, ints and bools. Material="2"
        // picks the second ReinforcementMaterial rather than the first.
        data.AppendLine("      <ReinforcingCircumferentialMembraneType Id=\"1\" Name=\"Circumferential membrane\" Flag=\"1\" AutomaticName=\"True\" Description=\"ss\" Color=\"#FFA52A2A\" Curves=\"1\" Material=\"2\" Linearity=\"Nonlinear\" IgnoreNegativeJacobian=\"True\" IgnoreElementTypeException=\"True\" SubtypeInt=\"1\" UserDefinedSubtype=\"dd\" ReBondType=\"PerfectBond\" IsCalculator=\"True\">");
        // Values with a Unit attribute are checked against UnitsConverter output rather than the
        // raw number, so the stored value is in default units while the unit string is kept
        // separately.
        data.AppendLine("        <MinimumFESegmentLength Value=\"0.2\" Unit=\"cm\" />");
        data.AppendLine("        <IsEmbeddedReinforcement Value=\"False\" />");
        data.AppendLine("        <IsEmbedShortBars Value=\"False\" />");
        // A nested Geometry2D block supplies the thickness, which is why the test later casts
        // Geometry to Geometry2D.
        data.AppendLine("        <Geometry2D>");
        data.AppendLine("          <Thickness Value=\"10.5\" Unit=\"dm\" />");
        data.AppendLine("        </Geometry2D>");
        data.AppendLine("      </ReinforcingCircumferentialMembraneType>");
        data.AppendLine("    </ElementTypes>");
        data.AppendLine("    <Materials>");
        // Material 1 has no ElementTypes attribute, so nothing refers to it; it sits beside
        // material 2 so the test can show the type is bound to the material it names, not simply
        // the first one.
        data.AppendLine("      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF808080\">");
        data.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
        data.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
        data.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
        data.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
        data.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
        data.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
        data.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
        data.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
        data.AppendLine("        </Generator>");
        data.AppendLine("        <SubGenerators>");
        data.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
        data.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
        data.AppendLine("          </SubGenerator>");
        data.AppendLine("        </SubGenerators>");
        data.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
        data.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
        data.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
        // Function="1" points at AmFunction Id 1 in the Functions section, so functions must also
        // resolve for the fragment to load fully.
        data.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
        data.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
        data.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
        data.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
        data.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
        data.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
        data.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
        data.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
        data.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
        data.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
        data.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
        data.AppendLine("      </ReinforcementMaterial>");
        // ElementTypes="1" is the material's side of the element type's Material="2" link; the
        // test asserts membership in Materials[2].ElementTypes.
        data.AppendLine("      <ReinforcementMaterial Id=\"2\" Name=\"Reinforcement (2)\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF008000\" ElementTypes=\"1\">");
        data.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
        data.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
        data.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
        data.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
        data.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
        data.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
        data.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
        data.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
        data.AppendLine("        </Generator>");
        data.AppendLine("        <SubGenerators>");
        data.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
        data.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
        data.AppendLine("          </SubGenerator>");
        data.AppendLine("        </SubGenerators>");
        data.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Tendon\" />");
        data.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
        data.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
        // Material 2 uses function 2, so each material keeps its own stress-strain curve even
        // though both curves carry the same numbers.
        data.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"2\" />");
        data.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
        data.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
        data.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
        data.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
        data.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
        data.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
        data.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
        data.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
        data.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
        data.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
        data.AppendLine("      </ReinforcementMaterial>");
        data.AppendLine("    </Materials>");
        data.AppendLine("    <LoadCases>");
        // The load cases and solution parameters below are not asserted; they fill out a complete
        // project fragment around the element type.
        data.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
        data.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
        data.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
        data.AppendLine("    </LoadCases>");
        data.AppendLine("    <SolutionParameters>");
        // The two AmParameters blocks differ mainly in SolutionMethod, NewtonRaphson here and
        // ArcLength in the next block.
        data.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
        data.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
        data.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
        data.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
        data.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
        data.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
        data.AppendLine("      </AmParameters>");
        data.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
        data.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
        data.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
        data.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
        data.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
        data.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
        data.AppendLine("      </AmParameters>");
        data.AppendLine("    </SolutionParameters>");
        data.AppendLine("    <Functions>");
        // The middle sample lies on the elastic line of the 200 GPa modulus: 434.782608695652 MPa
        // / 200000 MPa ≈ 0.00217391, matching the middle Eps value.
        data.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
        data.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
        data.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
        data.AppendLine("      </AmFunction>");
        data.AppendLine("      <AmFunction Id=\"2\" Name=\"2_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
        data.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
        data.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
        data.AppendLine("      </AmFunction>");
        data.AppendLine("    </Functions>");
        data.AppendLine("    <Layers>");
        // The layer lists both points and the curve, and each of those declares Layer="1", so
        // layer membership is given from both sides too.
        data.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2\" Curves=\"1\" />");
        data.AppendLine("    </Layers>");
        data.AppendLine("  </Data>");

        // These values go into a singleton, so they persist into any test that runs later in the
        // same process; SpaceType is put back to Atena2D at the end.
        ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
        ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;

        // All assertions below read from DataCenter.Instance, so the helper must leave its
        // deserialized result in that shared store.
        DeserializeHelper.DeserializeSerializeDeserialize(data);
        // Runs straight after loading and before any assertion, so inconsistent geometry is
        // reported by the helper first.
        DeserializeHelper.CheckGeometryValidity();

        // The argument order is (actual, expected), the reverse of MSTest's (expected, actual)
        // convention. Equality still holds either way, but failure messages show the two values
        // swapped.
        Assert.AreEqual(DataCenter.Instance.ElementTypes.RECircumferentialMembraneTypes.Count, 1);
        // Index 0 is safe only because the count assertion above has already passed; otherwise
        // this line would throw instead of giving a clear failure.
        RECircumferentialMembraneType elementType = DataCenter.Instance.ElementTypes.RECircumferentialMembraneTypes[0];
        Assert.AreEqual(elementType.Id, 1);
        Assert.AreEqual(elementType.Name, "Circumferential membrane");
        Assert.AreEqual(elementType.IsVisible, true);
        Assert.AreEqual(elementType.AutomaticName, true);
        Assert.AreEqual(elementType.Description, "ss");
        // The expected colour comes from the same parser the project uses, so the check compares
        // parsed values rather than relying on a hand-built Color.
        System.Windows.Media.Color color = default;
        ParserHelper.TryParse("#FFA52A2A", out color);
        Assert.AreEqual(elementType.Color, color);
        // Curves is enumerated through LINQ Count(). It must hold exactly the one arc, and the
        // next line requires it to be the same object found in DataCenter.Instance.GmCurves under
        // the arc's Id.
        Assert.AreEqual(elementType.Curves.Count(), 1);
        Assert.IsTrue(elementType.Curves.Contains(DataCenter.Instance.GmCurves[1]));
        // The generic AreEqual<ElementType> makes both sides compare as ElementType; the curve's
        // ElementType property is read through that base type.
        Assert.AreEqual<ElementType>(DataCenter.Instance.GmCurves[1].ElementType, elementType);
        // Materials[2] is looked up with the number from Material="2", so this checks the
        // reference was resolved to the shared material object.
        Assert.AreEqual(elementType.Material, DataCenter.Instance.Materials[2]);
        // The reverse link must exist too. The material's ElementTypes collection has to contain
        // this type, which the XML declares through ElementTypes="1" on material 2.
        Assert.IsTrue(DataCenter.Instance.Materials[2].ElementTypes.Contains<ElementType>(elementType));
        Assert.AreEqual(elementType.Linearity, GeometricalLinearity.Nonlinear);
        Assert.AreEqual(elementType.IgnoreNegativeJacobian, true);
        Assert.AreEqual(elementType.IgnoreElementTypeException, true);
        Assert.AreEqual(elementType.SubtypeInt, 1);
        Assert.AreEqual(elementType.UserDefinedSubtype, "dd");
        Assert.AreEqual(elementType.ReBondType, REBondType.PerfectBond);
        Assert.AreEqual(elementType.IsCalculator, true);
        // The unit string is checked before it is used as the conversion input on the next line; a
        // wrong unit would fail here instead of producing a misleading numeric mismatch.
        Assert.AreEqual(elementType.MinimumFESegmentLengthUnit, "cm");
        // The expected length is 0.2 converted from cm with the same UnitsConverter call, so the
        // test pins down the unit handling, not a particular default unit.
        Assert.AreEqual(elementType.MinimumFESegmentLength, UnitsConverter.ConvertToDefaultUnits(elementType.MinimumFESegmentLengthUnit, 0.2));
        Assert.AreEqual(elementType.IsEmbeddedReinforcement, false);
        Assert.AreEqual(elementType.IsEmbedShortBars, false);
        // The as cast yields null if Geometry is not a Geometry2D; the next line would then throw
        // a NullReferenceException, which still fails the test.
        Geometry2D geometry = elementType.Geometry as Geometry2D;
        Assert.AreEqual(geometry.ThicknessUnit, "dm");
        // 10.5 in dm is converted the same way as the segment length, so Thickness must equal the
        // converter's result for the stored unit.
        Assert.AreEqual(geometry.Thickness, UnitsConverter.ConvertToDefaultUnits(geometry.ThicknessUnit, 10.5));

        // This line is reached only if every assertion passes, since a failed Assert throws and
        // skips it. Later tests then see Atena2D, and AnalysisType stays at Static.
        ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
    }
}
