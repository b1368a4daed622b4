/*
 * Builds an XML project that describes a unit cube with one moisture-temperature boundary on a
 * face, and checks that the four enum parameters of the generator embedded in that boundary
 * survive loading. The builder text goes to DeserializeHelper, which is given it for a
 * deserialize-serialize-deserialize cycle. The condition is then read back from the shared
 * DataCenter.Instance store, and its sub-generator is found through a key from TemplatesManager.
 * ProjectSettings.Instance is also shared, and its analysis type is set before the cycle so that
 * any loading code reading it sees Transport.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Each value asserted at the end is a literal that appears in the generator element below,
        /// so a change to either side must be mirrored in the other.
        /// </summary>
        [TestMethod]
        public void DeserializeAmMoistureTemperatureBoundary_Generators()
        {
            // Several elements are split across AppendLine calls in mid-tag; this is valid because
            // XML treats the resulting line breaks between attributes as ordinary whitespace.
            StringBuilder xmlData = new StringBuilder();
            xmlData.AppendLine("<Data>");
            xmlData.AppendLine("    <Geometry>");
            xmlData.AppendLine("      <Points>");
            // The eight points are the corners of a cube from 0 to 1 on each axis, and each one
            // lists the three edges that meet at it; for example, point 1 at the origin lists
            // edges 1 (1 to 2), 4 (4 to 1) and 9 (1 to 5).
            xmlData.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 0\" Curves=\"1, 4, 9\" />");
            xmlData.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 0\" Curves=\"1, 2, 10\" />");
            xmlData.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 0, 1\" Curves=\"2, 3, 11\" />");
            xmlData.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 1\" Curves=\"3, 4, 12\" />");
            xmlData.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 0\" Curves=\"5, 8, 9\" />");
            xmlData.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 0\" Curves=\"5, 6, 10\" />");
            xmlData.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 1\" Curves=\"6, 7, 11\" />");
            xmlData.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1, 1\" Curves=\"7, 8, 12\" />");
            xmlData.AppendLine("      </Points>");
            xmlData.AppendLine("      <Curves>");
            // S and E are the start and end point ids, and each edge names the two faces that
            // share it, so the references here must agree with the Curves lists on the points
            // above and the edge lists on the surfaces below.
            xmlData.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" />");
            xmlData.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 4\" />");
            xmlData.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" />");
            xmlData.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1, 6\" />");
            xmlData.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2, 3\" />");
            xmlData.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"2, 4\" />");
            xmlData.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
            xmlData.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"5\" Surfaces=\"2, 6\" />");
            xmlData.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"3, 6\" />");
            xmlData.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"6\" Surfaces=\"3, 4\" />");
            xmlData.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"7\" Surfaces=\"4, 5\" />");
            xmlData.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"8\" Surfaces=\"5, 6\" />");
            xmlData.AppendLine("      </Curves>");
            xmlData.AppendLine("      <Surfaces>");
            // Each face is closed by four edges and belongs to solid 1; face 4 uses edges 2, 11, 6
            // and 10, which join points 2, 3, 7 and 6, all at x = 1.
            xmlData.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" Solids=\"1\" />");
            xmlData.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 8\" Solids=\"1\" />");
            xmlData.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 10, 5, 9\" Solids=\"1\" />");
            // Only this face carries Conditions="2", which ties it to the boundary with Id 2; the
            // boundary's GeometryIds="4" points back, so both ends of the link are present.
            xmlData.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" OuterBoundaryEdges=\"2, 11, 6, 10\" Solids=\"1\" />");
            xmlData.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 12, 7, 11\" Solids=\"1\" />");
            xmlData.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 9, 8, 12\" Solids=\"1\" />");
            xmlData.AppendLine("      </Surfaces>");
            xmlData.AppendLine("      <Solids>");
            // The single solid is bounded by all six faces, making the geometry closed for the
            // validity check run after loading.
            xmlData.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6\" />");
            xmlData.AppendLine("      </Solids>");
            xmlData.AppendLine("    </Geometry>");
            xmlData.AppendLine("    <BoundaryConditions>");
            // Id 2 is the key used to fetch the condition after loading, and LoadCase 4 matches
            // the load case below, which lists this condition in its own Conditions attribute.
            xmlData.AppendLine("      <AmMoistureTemperatureBoundary Id=\"2\" Name=\"Moisture temperature boundary\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"4\"");
            xmlData.AppendLine("      ActivateHeat=\"True\" AmbienceTemperature=\"20\" AmbienceTemperatureUnit=\"°C\" ActivateFunctionForAmbienceTemperature=\"False\" FunctionForAmbienceTemperature=\"0\" ActivateHeatConvectionRadiation=\"False\"");
            xmlData.AppendLine("      HeatTransferCoefficient=\"20\" HeatTransferCoefficientUnit=\"W/K/m^2\" Emissivity=\"0.85\" ActivateHeatAdvancedParameters=\"False\" HeatEvaporation=\"2270000\" HeatEvaporationUnit=\"J/kg\"");
            xmlData.AppendLine("      ActivateMoisture=\"False\" Humidity=\"60\" HumidityUnit=\"%\" ActivateFunctionForHumidity=\"False\" FunctionForHumidity=\"0\" ActivateMoistureConvection=\"True\"");
            xmlData.AppendLine("      ConvectionMoistureTransferCoefficient=\"0\" ConvectionMoistureTransferCoefficientUnit=\"kg/sec/m^2\" ActivateMoistureEvaporation=\"False\" MoistureEvaporation=\"90000\"");
            xmlData.AppendLine("      EvaporationMoistureTransferCoefficientUnit=\"kg/sec/m^2\" AirPressure=\"101325\" AirPressureUnit=\"Pa\" AirVelocity=\"0\" AirVelocityUnit=\"m/sec\" ActivateFunctionForAirVelocity=\"False\"");
            xmlData.AppendLine("      FunctionForAirVelocity=\"0\" ActivateMoistureCemstoneCalc=\"False\">");
            // The Prototype attribute and the generator name are the two inputs the test later
            // uses to build the sub-generator key; the children are the four enum parameters whose
            // values are asserted at the end.
            xmlData.AppendLine("        <MoistureTemperatureGenerator Name=\"Help_Calculator\" Prototype=\"MoistureTemperatureCond\" IsModified=\"False\" SubName=\"MoistureTemperature\">");
            xmlData.AppendLine("          <EnumParameter Name=\"Help_Calc_FIXED_DOFS\" Value=\"TEMPERATURE\" />");
            xmlData.AppendLine("          <EnumParameter Name=\"Help_Calc_TYPE_OF_CALCULATION\" Value=\"MOISTURE\" />");
            xmlData.AppendLine("          <EnumParameter Name=\"Help_Calc_TYPE_OF_MATERIAL\" Value=\"OTHER\" />");
            xmlData.AppendLine("          <EnumParameter Name=\"Help_Calc_TYPE_OF_PROCESS\" Value=\"EVAPORATION\" />");
            xmlData.AppendLine("        </MoistureTemperatureGenerator>");
            xmlData.AppendLine("      </AmMoistureTemperatureBoundary>");
            xmlData.AppendLine("    </BoundaryConditions>");
            xmlData.AppendLine("    <LoadCases>");
            // This is the only load case, and it closes the reference loop with the boundary
            // through Id 4 and Conditions="2".
            xmlData.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"True\" Color=\"#FFFFA500\" Conditions=\"2\" />");
            xmlData.AppendLine("    </LoadCases>");
            xmlData.AppendLine("    <SolutionParameters>");
            // None of the solution parameter values are checked by the assertions below.
            xmlData.AppendLine("      <AmParameters Id=\"1\" Name=\"Solution parameters\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            xmlData.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\"");
            xmlData.AppendLine("        SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\"");
            xmlData.AppendLine("        ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            xmlData.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\"");
            xmlData.AppendLine("        LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\"");
            xmlData.AppendLine("        StepLength=\"0.0001\" StepLengthAtNode=\"False\"");
            xmlData.AppendLine("        StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            xmlData.AppendLine("        <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            xmlData.AppendLine("        <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\"");
            xmlData.AppendLine("        ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            xmlData.AppendLine("        <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationMinId=\"10\"");
            xmlData.AppendLine("        StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            xmlData.AppendLine("      </AmParameters>");
            xmlData.AppendLine("    </SolutionParameters>");
            // The boundary does not reference these functions, because each of its function flags
            // is False and each of its function ids is 0.
            xmlData.AppendLine("    <Functions>");
            // Saved functions:
            xmlData.AppendLine("      <AmFunction Id=\"1\" Name=\"4_F_of_Eps_diagram\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xmlData.AppendLine("        <HorizontalSeries Name=\"f\" MustBeMonotone=\"True\">-37; 0; 2.17</HorizontalSeries>");
            xmlData.AppendLine("        <VerticalSeries Name=\"eps\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">-0.001; 0; 5.8E-05</VerticalSeries>");
            xmlData.AppendLine("      </AmFunction>");
            xmlData.AppendLine("      <AmFunction Id=\"2\" Name=\"5_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xmlData.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xmlData.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xmlData.AppendLine("      </AmFunction>");
            xmlData.AppendLine("      <AmFunction Id=\"3\" Name=\"6_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            xmlData.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            xmlData.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            xmlData.AppendLine("      </AmFunction>");
            xmlData.AppendLine("    </Functions>");
            xmlData.AppendLine("    <Layers>");
            // The single layer lists every point, curve, surface and solid id, matching the
            // Layer="1" attribute on each of those entities.
            xmlData.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" Color=\"#FF808080\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8\"");
            xmlData.AppendLine("      Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Surfaces=\"1, 2, 3, 4, 5, 6\" Solids=\"1\" />");
            xmlData.AppendLine("    </Layers>");
            xmlData.AppendLine("  </Data>");

            // Setting the analysis type before the helper runs lets any code that reads this
            // setting while loading see Transport; after the test it stays set on the shared
            // instance.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;
            // The helper receives the builder itself and returns nothing that is used, so the test
            // only sees the result through the state it leaves in DataCenter.Instance.
            DeserializeHelper.DeserializeSerializeDeserialize(xmlData);
            // The geometry check is run before any assertion on the condition, so a broken cube
            // surfaces here rather than as a missing condition.
            DeserializeHelper.CheckGeometryValidity();



            // The 2 matches the Id given to the boundary in the XML. Because of the as cast, a
            // condition of another type would yield null, and the next line would then fail with a
            // NullReferenceException rather than an assertion message.
            AmMoistureTemperatureBoundary amMtb = DataCenter.Instance.AmConditions[2] as AmMoistureTemperatureBoundary;
            // The key is built from the loaded prototype and generator name instead of a literal,
            // so the lookup follows whatever key format TemplatesManager produces.
            string key = TemplatesManager.GetGenOrSubGenKey(amMtb.Prototype, amMtb.GenerateMoistureTemperatureParameter.GeneratorName);
            TemplateGenerator<AmCondition> generator = amMtb.SubGenerators[key];


            // With the object type argument, the comparison goes through Equals, so GetValue must
            // return a value equal to the string from the XML; an enum or other non-string value
            // would fail even if it printed the same text.
            Assert.AreEqual<object>(generator.Parameters["Help_Calc_FIXED_DOFS"].GetValue(), "TEMPERATURE");
            Assert.AreEqual<object>(generator.Parameters["Help_Calc_TYPE_OF_CALCULATION"].GetValue(), "MOISTURE");
            Assert.AreEqual<object>(generator.Parameters["Help_Calc_TYPE_OF_MATERIAL"].GetValue(), "OTHER");
            Assert.AreEqual<object>(generator.Parameters["Help_Calc_TYPE_OF_PROCESS"].GetValue(), "EVAPORATION");


        }



    }
}
