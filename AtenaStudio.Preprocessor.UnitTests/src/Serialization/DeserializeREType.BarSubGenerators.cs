/*
 * Builds a complete project document as XML text, in which one reinforcing bar type carries a
 * bond-law generator with four parameters. The document is run through DeserializeHelper, which
 * then checks geometry, and the test reads the resulting bar type back from the
 * DataCenter.Instance singleton. The test then looks up the bond-law sub-generator by a key from
 * TemplatesManager and asserts that its generator name and each parameter value match the XML.
 * Because DataCenter.Instance and ProjectSettings.Instance are shared singletons, the order
 * matters: settings first, then deserialization, then the reads.
 */
using System.Text;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeREType
    {
        /// <summary>
        /// Sub-generator and GeneratorParameter data appear on the bar type and on both materials,
        /// but only the bar type's bond-law generator is asserted. The materials, load cases,
        /// solution parameters, functions and layers are not checked. They complete the data
        /// document around the bar type, and several of them are referenced by id from the bar type
        /// and the geometry.
        /// </summary>
        [TestMethod]
        public void DeserializeREBarType_SubGenerators()
        {
            // AppendLine adds a newline and the leading spaces only indent the text. Neither
            // matters to an XML parser, so the layout is only for reading. The ids written in this
            // text are cross-referenced across sections, so changing one id means updating every
            // attribute that points to it.
            StringBuilder xml = new StringBuilder();
            xml.AppendLine("<Data>");
            xml.AppendLine("    <Geometry>");
            xml.AppendLine("      <Points>");
            // Each point's Curves list must agree with the arcs' S and E ids below. Point 1 only
            // starts arc 1, point 2 ends arc 1 and starts arc 2 (hence "1, 2"), and point 3 only
            // ends arc 2.
            xml.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"2.6, -2.1, 0\" Curves=\"1\" />");
            xml.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1.1, -0.8, 0\" Curves=\"1, 2\" />");
            xml.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.8, -0.6, 0\" Curves=\"2\" />");
            xml.AppendLine("      </Points>");
            xml.AppendLine("      <Curves>");
            // S="1" and E="2" tie this arc to points 1 and 2. ElementType="1" points at the
            // ReinforcingBarType with Id 1, which in turn lists this curve in its Curves
            // attribute, so the link is recorded from both sides.
            xml.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Radius=\"0.99303533515762\" Domain=\"0, 3.07420243889776\">");
            xml.AppendLine("          <Plane Origin=\"1.87191011235955, -1.4247191011236, 0\" XAxis=\"0.733196354513289, -0.680016989293961, 0\" YAxis=\"-0.680016989293961, -0.733196354513289, 0\" />");
            xml.AppendLine("        </CircularArc>");
            xml.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" ElementType=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Radius=\"1.5604222296296\" Domain=\"0, 1.31761207223495\">");
            xml.AppendLine("          <Plane Origin=\"0.0208333333333331, -1.92708333333333, 0\" XAxis=\"0.691586319507142, 0.72229382018024, 0\" YAxis=\"-0.72229382018024, 0.691586319507142, 0\" />");
            xml.AppendLine("        </CircularArc>");
            xml.AppendLine("      </Curves>");
            xml.AppendLine("    </Geometry>");
            xml.AppendLine("    <ElementTypes>");
            // Curves="1, 2" assigns both arcs to this bar type and Material="1" links it to the
            // first ReinforcementMaterial, whose ElementTypes="1" points back. The nested
            // BondLawGenerator is the only part the assertions below read.
            xml.AppendLine("      <ReinforcingBarType Id=\"1\" Name=\"Bar\" Flag=\"1\" AutomaticName=\"True\" Color=\"#FFA52A2A\" Curves=\"1, 2\" Material=\"1\" Linearity=\"Linear\" IgnoreNegativeJacobian=\"False\" IgnoreElementTypeException=\"False\" SubtypeInt=\"0\" ReBondType=\"Bond\" IsCalculator=\"True\">");
            xml.AppendLine("        <MinimumFESegmentLength Value=\"1\" Unit=\"mm\" />");
            xml.AppendLine("        <IsEmbeddedReinforcement Value=\"True\" />");
            xml.AppendLine("        <IsEmbedShortBars Value=\"True\" />");
            xml.AppendLine("        <GeometryCable>");
            // The area and the perimeter agree with the 12 mm ProfileDiameter below. For a 12 mm
            // circle, pi × 6² ≈ 113.097 mm² and pi × 12 ≈ 37.699 mm.
            xml.AppendLine("          <CrossSectionArea Value=\"113.097335529233\" Unit=\"mm^2\" />");
            xml.AppendLine("          <SlipUnloadCoefficient Value=\"2.1\" Unit=\"MPa\" />");
            xml.AppendLine("          <WobbleCoefficient Value=\"0.0001\" />");
            xml.AppendLine("          <FrictionCoefficient Value=\"0.1\" />");
            xml.AppendLine("          <FrictionConstant Value=\"0.01\" Unit=\"MN/m\" />");
            xml.AppendLine("          <DeviatorRadius Value=\"0.1\" Unit=\"m\" />");
            xml.AppendLine("          <AnchorType Value=\"Both\" />");
            xml.AppendLine("          <BarEnd Value=\"FixedStart\" />");
            xml.AppendLine("          <MaxBondStrength Value=\"1.59687194E-07\" Unit=\"MPa\" />");
            // The value 3 equals the Id of the only AmFunction named for bond strength further
            // down. Changing the function's Id without changing this value breaks that
            // correspondence.
            xml.AppendLine("          <FunctionForBondStrength Value=\"3\" />");
            xml.AppendLine("          <ReinforcementPerimeter Value=\"37.6991118430775\" Unit=\"mm\" />");
            xml.AppendLine("        </GeometryCable>");
            xml.AppendLine("        <NumProfiles Value=\"1\" />");
            xml.AppendLine("        <ProfileDiameter Value=\"12\" Unit=\"mm\" />");
            // The Name attribute becomes GenerateBondLawParameter.GeneratorName, as the first
            // assertion checks. The four parameters inside it are the exact values asserted at the
            // end. Their Name attributes are the dictionary keys used there, so renaming one here
            // requires the same change in the assertions.
            xml.AppendLine("        <BondLawGenerator Name=\"CEB_FIB_model_code_1990\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"Bond\">");
            xml.AppendLine("          <RealParameter Name=\"Bond_Fcu\" Value=\"0.012\" Unit=\"GPa\" />");
            xml.AppendLine("          <EnumParameter Name=\"Bond_Reinforcement_type\" Value=\"cold_drawn_wire\" />");
            xml.AppendLine("          <EnumParameter Name=\"Bond_Concrete_confinement\" Value=\"confined\" />");
            xml.AppendLine("          <EnumParameter Name=\"Bond_qualityCEB\" Value=\"all_other_cases\" />");
            xml.AppendLine("        </BondLawGenerator>");
            xml.AppendLine("      </ReinforcingBarType>");
            xml.AppendLine("    </ElementTypes>");
            xml.AppendLine("    <Materials>");
            // ElementTypes="1" is the reverse link to the bar type. The material's own parameter
            // list repeats some Generator values (type of reinforcement, Young's modulus)
            // alongside further parameters.
            xml.AppendLine("      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">");
            xml.AppendLine("        <Generator Name=\"EuroCode 2\" Prototype=\"CCReinforcement\" IsModified=\"False\">");
            xml.AppendLine("          <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("          <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            xml.AppendLine("          <RealParameter Name=\"Characteristic yield strength f_yk\" Value=\"500\" Unit=\"MPa\" />");
            xml.AppendLine("          <EnumParameter Name=\"Class of reinforcement\" Value=\"A\" />");
            xml.AppendLine("          <RealParameter Name=\"Epsilon u_k\" Value=\"0.025\" />");
            xml.AppendLine("          <RealParameter Name=\"Parameter k\" Value=\"1.05\" />");
            xml.AppendLine("          <EnumParameter Name=\"GenerateFor\" Value=\"Design\" />");
            xml.AppendLine("        </Generator>");
            // Declares the sub-generator that the GeneratorParameter further down refers to by the
            // same "ReinfTempDep" name.
            xml.AppendLine("        <SubGenerators>");
            xml.AppendLine("          <SubGenerator Name=\"ReinfTempDep\" Prototype=\"CCReinforcement\" IsModified=\"False\" SubName=\"ReinfTempDep\">");
            xml.AppendLine("            <EnumParameter Name=\"Reinf_type\" Value=\"hot_rolled_steel\" />");
            xml.AppendLine("          </SubGenerator>");
            xml.AppendLine("        </SubGenerators>");
            xml.AppendLine("        <EnumParameter Name=\"Type of reinforcement\" Value=\"Bar\" />");
            xml.AppendLine("        <EnumParameter Name=\"Material_Prototype\" Value=\"CCReinforcement\" />");
            xml.AppendLine("        <RealParameter Name=\"Young's modulus\" Value=\"200\" Unit=\"GPa\" />");
            // Function="1" refers to the AmFunction with Id 1, and the second material uses Id 2.
            // Each material therefore points at its own stress–strain function even though both
            // functions hold identical series.
            xml.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
            xml.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            xml.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            // Both SubGenerator and GeneratorSubName carry "ReinfTempDep", matching the Name and
            // SubName of the SubGenerator element declared above in this material.
            xml.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            // These two function parameters have no Function attribute, so they are serialized
            // without a linked function.
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            xml.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            xml.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            xml.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            xml.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            xml.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            xml.AppendLine("      </ReinforcementMaterial>");
            // This second material has no ElementTypes attribute and no bar type refers to it, so
            // it is not linked to any element type. Apart from its Id, Name, Color and
            // Function="2", its content repeats the first material.
            xml.AppendLine("      <ReinforcementMaterial Id=\"2\" Name=\"Reinforcement (2)\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF008000\">");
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
            // Three load cases with ids 1 to 3, one per LoadType. Nothing in the bar type or
            // geometry refers to them.
            xml.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            xml.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            xml.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            xml.AppendLine("    </LoadCases>");
            xml.AppendLine("    <SolutionParameters>");
            // The two AmParameters entries differ only in Id, Name and the General SolutionMethod
            // attribute (NewtonRaphson here, ArcLength in the second). Their ArcLength,
            // LineSearch, ConditionalBreakCriteria and Others children are identical.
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
            // In each AmFunction the horizontal and vertical series are semicolon-separated lists
            // whose entries pair up by position. Here there are three pairs, and
            // MustBeMonotone="True" on the horizontal series requires it to be non-decreasing, as
            // 0, 0.00217…, 0.0225 is.
            xml.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xml.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xml.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xml.AppendLine("      </AmFunction>");
            xml.AppendLine("      <AmFunction Id=\"2\" Name=\"2_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xml.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xml.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xml.AppendLine("      </AmFunction>");
            // This is the function with Id 3 that FunctionForBondStrength refers to. Both of its
            // series hold nine values, so they pair up one to one.
            xml.AppendLine("      <AmFunction Id=\"3\" Name=\"1_Function_for_Bond_Strength\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xml.AppendLine("        <HorizontalSeries Name=\"Strength\" Unit=\"m\" MustBeMonotone=\"True\">0; 1E-07; 2.5E-07; 5E-07; 1.25E-06; 2.5E-06; 5E-06; 7.5E-06; 1E-05</HorizontalSeries>");
            xml.AppendLine("        <VerticalSeries Name=\"Stress\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0.02; 0.1; 0.158113883008419; 0.223606797749979; 0.353553390593274; 0.5; 0.707106781186548; 0.866025403784439; 1</VerticalSeries>");
            xml.AppendLine("      </AmFunction>");
            xml.AppendLine("    </Functions>");
            xml.AppendLine("    <Layers>");
            // The layer lists every point (1, 2, 3) and both curves (1, 2). Each of those elements
            // also carries Layer="1", so membership is recorded on both sides and any added
            // geometry needs entries in both places.
            xml.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" Points=\"1, 2, 3\" Curves=\"1, 2\" />");
            xml.AppendLine("    </Layers>");
            xml.AppendLine("  </Data>");

            // ProjectSettings.Instance is a process-wide singleton shared with other tests. The
            // analysis type is set explicitly before deserializing, so the load sees Static no
            // matter what an earlier test left behind.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // Everything asserted below is read from DataCenter.Instance after this helper has
            // processed the XML, so the assertions test the helper's final state rather than the
            // text directly.
            DeserializeHelper.DeserializeSerializeDeserialize(xml);
            DeserializeHelper.CheckGeometryValidity();

            // The XML declares exactly one ReinforcingBarType, so index 0 is expected to be that
            // Id 1 bar type. If no bar type were loaded, the list indexer would throw before any
            // assertion runs.
            REBarType reBarType = DataCenter.Instance.ElementTypes.REBarTypes[0];
            // The dictionary key is built by TemplatesManager from the bar type's prototype and
            // generator name instead of being typed in. The test therefore uses the same key
            // scheme as the code that filled SubGenerators, and a mismatch would surface as a
            // failed lookup on the next line.
            string genName = TemplatesManager.GetGenOrSubGenKey(reBarType.Prototype, reBarType.GenerateBondLawParameter.GeneratorName);
            TemplateGenerator<ElementType> bondLawGen = reBarType.SubGenerators[genName];

            Assert.AreEqual(reBarType.GenerateBondLawParameter.GeneratorName, "CEB_FIB_model_code_1990");
            // Because of the as cast, a parameter of another type gives null. That shows up as a
            // NullReferenceException rather than an assertion failure. The comparison is exact
            // double equality against the literal 0.012 written in the XML.
            Assert.AreEqual((bondLawGen.Parameters["Bond_Fcu"] as RealTemplateParameter<ElementType>).ConvertedValue, 0.012);
            // Checks that the unit string "GPa" from the XML attribute is kept on the parameter.
            Assert.AreEqual((bondLawGen.Parameters["Bond_Fcu"] as RealTemplateParameter<ElementType>).Unit, "GPa");
            // The three enum parameters are compared as strings through GetValue. Each expected
            // string is the Value attribute of the matching EnumParameter inside BondLawGenerator.
            Assert.AreEqual(bondLawGen.Parameters["Bond_Reinforcement_type"].GetValue(), "cold_drawn_wire");
            Assert.AreEqual(bondLawGen.Parameters["Bond_Concrete_confinement"].GetValue(), "confined");
            Assert.AreEqual(bondLawGen.Parameters["Bond_qualityCEB"].GetValue(), "all_other_cases");
        }
    }
}
