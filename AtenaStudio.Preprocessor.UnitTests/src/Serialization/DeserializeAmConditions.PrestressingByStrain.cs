/*
 * Checks that two reinforcement initial-strain boundary conditions in a project XML come out of
 * deserialization as AmPrestressingByStrain objects, keeping their strain value and unit, function
 * activation flag, direction and linked function. The test builds a small but complete project
 * inline: two arcs sharing a point, a reinforcing bar type over both arcs, its material, four load
 * cases, two solver setups, three functions and one layer. It sets the analysis type on the
 * ProjectSettings singleton, hands the XML to DeserializeHelper, runs its geometry check, and then
 * reads the results from the DataCenter singleton. That shared singleton state is why the setting
 * must come first and why the assertions need no return value from the helper.
 */
using System.Linq;
using System.Text;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Declared as a method of the partial DeserializeAmConditions class, so it shares that
        /// class's test setup with the other condition tests.
        /// </summary>
        [TestMethod]
        public void DeserializeAmPrestressingByStrain()
        {
            // The project is built line by line in a StringBuilder, and the builder itself, not a
            // string, is passed to the helper below.
            var sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry>");
            sb.AppendLine("      <Points>");
            // The Curves attribute of each point lists the arcs it bounds. Point 2 is listed by
            // both arcs because it is the end (E) of arc 1 and the start (S) of arc 2.
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"3.3, -1.9, 0\" Curves=\"1\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1.8, -0.6, 0\" Curves=\"1, 2\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-1.4, 0, 0\" Curves=\"2\" />");
            sb.AppendLine("      </Points>");
            sb.AppendLine("      <Curves>");
            // Arc 1 carries Conditions="2", which matches condition Id 2 with GeometryIds="1". The
            // reverse link on arc 2 (Conditions="1") matches condition Id 1 with GeometryIds="2",
            // so every condition and curve reference agrees in both directions.
            sb.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Conditions=\"2\" ElementType=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Radius=\"1.06334851256378\" Domain=\"0, 3.87594032122623\">");
            sb.AppendLine("          <Plane Origin=\"2.3, -1.53846153846154, 0\" XAxis=\"0.940425446769995, -0.339999969216844, 0\" YAxis=\"-0.339999969216844, -0.940425446769995, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Conditions=\"1\" ElementType=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Radius=\"2.40909090909091\" Domain=\"0, 1.48389453601184\">");
            sb.AppendLine("          <Plane Origin=\"-0.127272727272726, -2.04545454545454, 0\" XAxis=\"0.8, 0.6, 0\" YAxis=\"-0.599999999999999, 0.8, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("      </Curves>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <ElementTypes>");
            // The bar type targets Curves="2, 1" and points to Material 1, which in turn lists
            // ElementTypes="1". The initial-strain conditions are therefore attached to curves
            // that really carry reinforcement.
            sb.AppendLine("      <ReinforcingBarType Id=\"1\" Name=\"Bar\" Flag=\"1\" AutomaticName=\"True\" Description=\"\" Color=\"#FFA52A2A\" TargetGmType=\"Curve\" Curves=\"2, 1\" Material=\"1\" Linearity=\"Linear\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" IgnoreNegativeJacobian=\"False\" IgnoreElementTypeException=\"False\" FEMeshQuadratic=\"False\" FEMeshStructured=\"True\" SubtypeInt=\"0\" UserDefinedSubtype=\"\" ReBondType=\"Bond\" IsCalculator=\"True\">");
            sb.AppendLine("        <MinimumLength Value=\"1\" Unit=\"mm\" />");
            sb.AppendLine("        <GeometryCable>");
            // The area and perimeter match a 12 mm profile: pi·6² ≈ 113.097 mm² and pi·12 ≈ 37.699
            // mm, consistent with ProfileDiameter below.
            sb.AppendLine("          <CrossSectionArea Value=\"113.097335529233\" Unit=\"mm^2\" />");
            sb.AppendLine("          <SlipUnloadCoefficient Value=\"2.1\" Unit=\"MPa\" />");
            sb.AppendLine("          <WobbleCoefficient Value=\"0.0001\" />");
            sb.AppendLine("          <FrictionCoefficient Value=\"0.1\" />");
            sb.AppendLine("          <FrictionConstant Value=\"0.01\" Unit=\"MN/m\" />");
            sb.AppendLine("          <DeviatorRadius Value=\"0.1\" Unit=\"m\" />");
            sb.AppendLine("          <AnchorType Value=\"Both\" />");
            sb.AppendLine("          <BarEnd Value=\"FixedStart\" />");
            sb.AppendLine("          <MaxBondStrength Value=\"10.458\" Unit=\"MPa\" />");
            // The value 2 is the Id of the bond-strength AmFunction defined under Functions.
            sb.AppendLine("          <FunctionForBondStrength Value=\"2\" />");
            sb.AppendLine("          <ReinforcementPerimeter Value=\"37.6991118430775\" Unit=\"mm\" />");
            sb.AppendLine("        </GeometryCable>");
            sb.AppendLine("        <NumProfiles Value=\"1\" />");
            sb.AppendLine("        <ProfileDiameter Value=\"12\" Unit=\"mm\" />");
            sb.AppendLine("        <IsEmbeddedReinforcement Value=\"True\" />");
            sb.AppendLine("        <IsEmbedShortBars Value=\"True\" />");
            sb.AppendLine("      </ReinforcingBarType>");
            sb.AppendLine("    </ElementTypes>");
            sb.AppendLine("    <Materials>");
            // ElementTypes="1" links the material back to the bar type above. Its generator and
            // sub-generator blocks are carried along so the material element is complete.
            sb.AppendLine("      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">");
            sb.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            sb.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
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
            sb.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            sb.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            sb.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            // Function="1" points to the stress-strain AmFunction with Id 1.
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
            sb.AppendLine("    <BoundaryConditions>");
            // Condition 1 gives an explicit Strain of 0.0121 with Unit "-" and ActivateFunction
            // False. These are the three values asserted for AmConditions[1].
            sb.AppendLine("      <AmReinfInitialStrain Id=\"1\" Name=\"Initial strain\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Reinforcement\" GeometryIds=\"2\" Strain=\"0.0121\" Unit=\"-\" ActivateFunction=\"False\" />");
            // Condition 2 has no Strain attribute. It switches the function on, sets Direction to
            // EndToStart and links Function 3. Only those fields are asserted for it.
            sb.AppendLine("      <AmReinfInitialStrain Id=\"2\" Name=\"Initial strain (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Reinforcement\" GeometryIds=\"1\" ActivateFunction=\"True\" Direction=\"EndToStart\" Function=\"3\" />");
            sb.AppendLine("    </BoundaryConditions>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            // Load case 4 lists Conditions="1, 2", and both conditions name LoadCase="4", so the
            // load case and the conditions point at each other.
            sb.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            // The two solver parameter sets differ only in SolutionMethod and in the extra
            // ArcLength block of the second.
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Functions>");
            // Function 1 has a slope of 434.782608695652 / 0.00217391304347826 = 200000 MPa on its
            // first segment. That equals the 200 GPa Young's modulus given for the material.
            sb.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            // The bond-strength curve is referenced by FunctionForBondStrength in the bar type,
            // not by either condition.
            sb.AppendLine("      <AmFunction Id=\"2\" Name=\"1_Function_for_Bond_Strength\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Strength\" Unit=\"m\" MustBeMonotone=\"True\">0; 0.00025; 0.0005; 0.001; 0.003; 0.015</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Stress\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0.4; 0.5252; 0.758; 1; 1; 0.4</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            // Function 3 is the only Incremental one and has CanChangeFunctionType True. Its
            // linear 0→1 series is the function that condition 2 must resolve to.
            sb.AppendLine("      <AmFunction Id=\"3\" Name=\"2_Function_for_Initial_Strain\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            // The single layer lists all three points and both curves, matching the Layer="1"
            // attribute each of them carries.
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3\" Curves=\"1, 2\" Color=\"#FF008000\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");

            // The setting lives on a shared singleton, so it is set before the helper runs.
            // Deserialization then sees Static rather than whatever an earlier test left there.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // Nothing is returned. The assertions below read the loaded model from
            // DataCenter.Instance, so they depend on the helper having filled it from this XML.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            // The geometry check runs after loading and before any condition is inspected.
            DeserializeHelper.CheckGeometryValidity();

            // AmConditions is indexed by the XML Id attribute, and the AmReinfInitialStrain
            // element is expected to load as an AmPrestressingByStrain.
            var condition = DataCenter.Instance.AmConditions[1] as AmPrestressingByStrain;
            Assert.AreEqual(condition.InitialStrainUnit, "-");
            // The expected value is passed through ConvertToDefaultUnits with the stored unit
            // rather than compared to the raw 0.0121. The test therefore holds whatever the "-"
            // conversion yields, and exact double equality works because both sides use the same
            // conversion.
            Assert.AreEqual(condition.InitialStrain, UnitsConverter.ConvertToDefaultUnits(condition.InitialStrainUnit, 0.0121));
            // The XML attribute ActivateFunction maps to the ActivateFunction1 property.
            Assert.AreEqual(condition.ActivateFunction1, false);

            var condition2 = DataCenter.Instance.AmConditions[2] as AmPrestressingByStrain;
            // For condition 2, ActivateFunction True must survive even though no Strain attribute
            // was given.
            Assert.AreEqual(condition2.ActivateFunction1, true);
            // The Direction string "EndToStart" must be parsed into the matching
            // StressStrainDirection value.
            Assert.AreEqual(condition2.Direction, StressStrainDirection.EndToStart);

            // Function1 is compared with the entry stored under Id 3. This checks that the
            // Function="3" attribute was resolved to the loaded AmFunction and not left unset.
            Assert.AreEqual(condition2.Function1, DataCenter.Instance.AmFunctions[3]);
            // The link must also exist in reverse: the function's ParentAmConditions has to
            // contain condition 2 after loading.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[3].ParentAmConditions.Contains(condition2));
        }
    }
}
