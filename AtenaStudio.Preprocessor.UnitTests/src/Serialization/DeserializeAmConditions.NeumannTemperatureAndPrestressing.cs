/*
 * Two MSTest cases each write an analytic-model XML document into a StringBuilder and set
 * ProjectSettings.Instance.AnalysisType. They then pass the document to
 * DeserializeHelper.DeserializeSerializeDeserialize, run CheckGeometryValidity, and read the
 * result back from DataCenter.Instance. The first case checks a surface heat-flux condition linked
 * to a load function. The second checks a prestressing condition on reinforcement curves. Both
 * cases share singleton state, so the analysis type must be set before the helper call, and each
 * case's assertions see only what its own helper call left in DataCenter.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Models two stacked rectangular boxes: solid 1 spans z 0 to 0.1 and solid 2 spans z 0.1
        /// to 0.15, both over x 2.55..5.05 and y 0..2.5. Two heat-flux conditions sit on the top
        /// face and on the shared interface face. The case checks that the flux, its unit and its
        /// link to function 1 hold after the round trip.
        /// </summary>
        [TestMethod]
        public void DeserializeAmNeumannTemperature()
        {
            // The XML stores links in both directions, so keep both ends in step when editing. For
            // example, curve 1 runs S=2 to E=3, and points 2 and 3 each list curve 1 in their
            // Curves attribute.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("<Data>");
            stringBuilder.AppendLine("    <Geometry>");
            stringBuilder.AppendLine("      <Points>");
            // The twelve points are the corners of four-point rectangles at three heights: z = 0,
            // 0.1 and 0.15, with x in {2.55, 5.05} and y in {0, 2.5}.
            stringBuilder.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"5.05, 0, 0\" Curves=\"15, 16, 19\" />");
            stringBuilder.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"5.05, 0, 0.15\" Curves=\"1, 4, 18\" />");
            stringBuilder.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"2.55, 0, 0.15\" Curves=\"1, 2, 9\" />");
            stringBuilder.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"2.55, 0, 0.1\" Curves=\"2, 8, 10, 17\" />");
            stringBuilder.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"5.05, 2.5, 0.1\" Curves=\"3, 7, 11, 20\" />");
            stringBuilder.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"5.05, 2.5, 0.15\" Curves=\"3, 4, 5\" />");
            stringBuilder.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"2.55, 2.5, 0.1\" Curves=\"6, 7, 8, 12\" />");
            stringBuilder.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"2.55, 2.5, 0.15\" Curves=\"5, 6, 9\" />");
            stringBuilder.AppendLine("        <Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"2.55, 0, 0\" Curves=\"10, 13, 16\" />");
            stringBuilder.AppendLine("        <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"2.55, 2.5, 0\" Curves=\"12, 13, 14\" />");
            stringBuilder.AppendLine("        <Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"5.05, 2.5, 0\" Curves=\"11, 14, 15\" />");
            stringBuilder.AppendLine("        <Point Id=\"12\" Flag=\"1\" Layer=\"1\" XYZ=\"5.05, 0, 0.1\" Curves=\"17, 18, 19, 20\" />");
            stringBuilder.AppendLine("      </Points>");
            stringBuilder.AppendLine("      <Curves>");
            // S and E are the start and end point ids, and Surfaces lists the faces the segment
            // bounds. Curve 17 runs from point 4 (2.55, 0, 0.1) to point 12 (5.05, 0, 0.1) on the
            // mid plane. It therefore borders three faces: side faces 4 and 5 and the interface 6.
            stringBuilder.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"4, 7\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"4, 9\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"3, 8\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"2\" Surfaces=\"3, 7\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"8\" Surfaces=\"7, 8\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"7\" Surfaces=\"8, 9\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"5\" Surfaces=\"6, 8, 11\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"4\" Surfaces=\"6, 9, 10\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"8\" Surfaces=\"7, 9\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"9\" Surfaces=\"5, 10\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"11\" Surfaces=\"2, 11\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"10\" Surfaces=\"10, 11\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"13\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"10\" Surfaces=\"1, 10\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"14\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"11\" Surfaces=\"1, 11\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"15\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"11\" Surfaces=\"1, 2\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"16\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"1\" Surfaces=\"1, 5\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"17\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"12\" Surfaces=\"4, 5, 6\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"18\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"2\" Surfaces=\"3, 4\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"19\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"12\" Surfaces=\"2, 5\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"20\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"5\" Surfaces=\"2, 3, 6\" />");
            stringBuilder.AppendLine("      </Curves>");
            stringBuilder.AppendLine("      <Surfaces>");
            // Surface 1 is the bottom face. Its edges 15, 14, 13 and 16 join points 1, 11, 10 and
            // 9, all at z = 0.
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"15, 14, 13, 16\" Solids=\"1\" />");
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"15, 11, 20, 19\" Solids=\"1\" />");
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 18, 20, 3\" Solids=\"2\" />");
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 17, 18\" Solids=\"2\" />");
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"17, 19, 16, 10\" Solids=\"1\" />");
            // Surface 6 lies in the z = 0.1 plane, so it belongs to both solids. Conditions="2" is
            // the back-reference to the AmNeumannTemperature with Id 2 further down.
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" OuterBoundaryEdges=\"20, 7, 8, 17\" Solids=\"1, 2\" />");
            // Surface 7 is the top face at z = 0.15; every point on edges 4, 1, 9 and 5 has that
            // height. Conditions="1" ties it to heat-flux condition 1.
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"7\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 1, 9, 5\" Solids=\"2\" />");
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"8\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 3\" Solids=\"2\" />");
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"9\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"8, 2, 9, 6\" Solids=\"2\" />");
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"10\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"10, 13, 12, 8\" Solids=\"1\" />");
            stringBuilder.AppendLine("        <PolygonalSurface Id=\"11\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"14, 11, 7, 12\" Solids=\"1\" />");
            stringBuilder.AppendLine("      </Surfaces>");
            stringBuilder.AppendLine("      <Solids>");
            // Each brep lists six faces, and face 6 appears in both lists, matching its Solids="1,
            // 2" attribute.
            stringBuilder.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"2, 11, 1, 6, 5, 10\" />");
            stringBuilder.AppendLine("        <FacetedBrep Id=\"2\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"7, 8, 3, 6, 9, 4\" />");
            stringBuilder.AppendLine("      </Solids>");
            stringBuilder.AppendLine("    </Geometry>");
            stringBuilder.AppendLine("    <BoundaryConditions>");
            // Condition 1 puts a flux of 1.21 J/sec/m^2 on surface 7. LoadCase="2" and
            // Function="1" must match ids defined below.
            stringBuilder.AppendLine("      <AmNeumannTemperature Id=\"1\" Name=\"Heat flux\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Surface\" GeometryIds=\"7\" HeatFlux=\"1.21\" Unit=\"J/sec/m^2\" ActivateFunction=\"True\" Function=\"1\" />");
            // Condition 2 matches condition 1 except for its name and target surface 6. This is
            // the one the assertions read.
            stringBuilder.AppendLine("      <AmNeumannTemperature Id=\"2\" Name=\"Heat flux (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Surface\" GeometryIds=\"6\" HeatFlux=\"1.21\" Unit=\"J/sec/m^2\" ActivateFunction=\"True\" Function=\"1\" />");
            stringBuilder.AppendLine("    </BoundaryConditions>");
            stringBuilder.AppendLine("    <LoadCases>");
            // The load case lists both condition ids, which mirrors the LoadCase="2" attribute on
            // each condition.
            stringBuilder.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Temperature\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Temperature\" LoadCategory=\"Temperature\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2\" />");
            stringBuilder.AppendLine("    </LoadCases>");
            stringBuilder.AppendLine("    <Functions>");
            // Function 1 has two points, (0, 0) and (1, 1), on the time and multiplier series: a
            // linear ramp. Both conditions reference it, so after loading it should list them as
            // parents.
            stringBuilder.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Function_for_Heat_Flux\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            stringBuilder.AppendLine("        <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            stringBuilder.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            stringBuilder.AppendLine("      </AmFunction>");
            stringBuilder.AppendLine("    </Functions>");
            stringBuilder.AppendLine("    <Layers>");
            // The layer enumerates every point, curve, surface and solid id. Each entity in turn
            // names Layer="1".
            stringBuilder.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20\" Surfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11\" Solids=\"1, 2\" Color=\"#FF808080\" />");
            stringBuilder.AppendLine("    </Layers>");
            stringBuilder.AppendLine("  </Data>");

            // Set Serialization settings
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport; // => AmNeumanTemperature

            // The analysis type was set to Transport just above and must be in place before this
            // call. This document's AmNeumannTemperature entries are read under that setting.
            DeserializeHelper.DeserializeSerializeDeserialize(stringBuilder);
            // Checked before the condition assertions, so a broken geometry reference fails here
            // first.
            DeserializeHelper.CheckGeometryValidity();

            // There are only two conditions, so the indexer value 2 addresses the one with XML Id
            // 2, not a zero-based third slot. The "as" cast yields null if the stored object has
            // another type, and the next line then throws instead of asserting.
            var neumannTemp = DataCenter.Instance.AmConditions[2] as AmNeumannTemperature;
            // The unit text must come through the round trip unchanged, because the next assertion
            // converts with it.
            Assert.AreEqual(neumannTemp.TemperatureFluxUnit, "J/sec/m^2");
            // The expected value is built with the same UnitsConverter call on the raw 1.21. The
            // check therefore holds whatever the default unit is, and exact double equality is
            // enough because both sides come from one computation.
            Assert.AreEqual(neumannTemp.TemperatureFlux,
                            UnitsConverter.ConvertToDefaultUnits(neumannTemp.TemperatureFluxUnit, 1.21, null));
            // ActivateFunction="True" in the XML is exposed as ActivateFunction1.
            Assert.AreEqual(neumannTemp.ActivateFunction1, true);
            // Assert.AreEqual uses Equals here. Unless the function type overrides it, this
            // requires the very instance stored in AmFunctions under Id 1.
            Assert.AreEqual(neumannTemp.Function1, DataCenter.Instance.AmFunctions[1]);
            // This checks the reverse link. Resolving Function="1" must also register the
            // condition in the function's ParentAmConditions, so the link is wired in both
            // directions.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentAmConditions.Contains(neumannTemp));
        }

        /// <summary>
        /// Builds a two-segment polyline in the z = 0 plane, with both segments meshed as
        /// reinforcing bar type 1 and each carrying its own prestressing condition. The case checks
        /// the direction, unit and converted value after the round trip.
        /// </summary>
        [TestMethod]
        public void DeserializeAmPrestressing()
        {
            // No surfaces or solids are needed. The conditions target curves through
            // SubjectType="Reinforcement".
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("<Data>");
            stringBuilder.AppendLine("    <Geometry>");
            stringBuilder.AppendLine("      <Points>");
            // The points need no Surfaces data. Point 2 is the shared vertex and lists both
            // curves.
            stringBuilder.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"2.9, -1.8, 0\" Curves=\"1\" />");
            stringBuilder.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.4, -0.7, 0\" Curves=\"1, 2\" />");
            stringBuilder.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"0.5, 0.3, 0\" Curves=\"2\" />");
            stringBuilder.AppendLine("      </Points>");
            stringBuilder.AppendLine("      <Curves>");
            // The condition ids are crossed over. Curve 1 carries condition 2 and curve 2 carries
            // condition 1, so the condition read at index 2 is the one on curve 1
            // (GeometryIds="1").
            stringBuilder.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Conditions=\"2\" ElementType=\"1\" Layer=\"1\" S=\"1\" E=\"2\" />");
            stringBuilder.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Conditions=\"1\" ElementType=\"1\" Layer=\"1\" S=\"2\" E=\"3\" />");
            stringBuilder.AppendLine("      </Curves>");
            stringBuilder.AppendLine("    </Geometry>");
            stringBuilder.AppendLine("    <ElementTypes>");
            // Curves="2, 1" must cover both segments that name ElementType="1". Material="1" must
            // match the ReinforcementMaterial below, which lists this type in ElementTypes.
            stringBuilder.AppendLine("      <ReinforcingBarType Id=\"1\" Name=\"Bar\" Flag=\"1\" AutomaticName=\"True\" Description=\"\" Color=\"#FFA52A2A\" TargetGmType=\"Curve\" Curves=\"2, 1\" Material=\"1\" Linearity=\"Linear\" GammaRef=\"0\" GammaCoef=\"0\" PrepareCalculation=\"False\" InitialStrain=\"Default\" InitialStress=\"Default\" IgnoreNegativeJacobian=\"False\" IgnoreElementTypeException=\"False\" FEMeshQuadratic=\"False\" FEMeshStructured=\"True\" SubtypeInt=\"0\" UserDefinedSubtype=\"\" ReBondType=\"Bond\" IsCalculator=\"True\">");
            stringBuilder.AppendLine("        <MinimumLength Value=\"1\" Unit=\"mm\" />");
            stringBuilder.AppendLine("        <GeometryCable>");
            // Area and perimeter follow from the 12 mm ProfileDiameter further down: π·6² ≈
            // 113.0973 mm² and π·12 ≈ 37.6991 mm. Keep the three values consistent if the diameter
            // changes.
            stringBuilder.AppendLine("          <CrossSectionArea Value=\"113.097335529233\" Unit=\"mm^2\" />");
            stringBuilder.AppendLine("          <SlipUnloadCoefficient Value=\"2.1\" Unit=\"MPa\" />");
            stringBuilder.AppendLine("          <WobbleCoefficient Value=\"0.0001\" />");
            stringBuilder.AppendLine("          <FrictionCoefficient Value=\"0.1\" />");
            stringBuilder.AppendLine("          <FrictionConstant Value=\"0.01\" Unit=\"MN/m\" />");
            stringBuilder.AppendLine("          <DeviatorRadius Value=\"0.1\" Unit=\"m\" />");
            stringBuilder.AppendLine("          <AnchorType Value=\"Both\" />");
            stringBuilder.AppendLine("          <BarEnd Value=\"FixedStart\" />");
            stringBuilder.AppendLine("          <MaxBondStrength Value=\"10.458\" Unit=\"MPa\" />");
            // This value is a function id and resolves to AmFunction Id 2, the bond-strength
            // curve.
            stringBuilder.AppendLine("          <FunctionForBondStrength Value=\"2\" />");
            stringBuilder.AppendLine("          <ReinforcementPerimeter Value=\"37.6991118430775\" Unit=\"mm\" />");
            stringBuilder.AppendLine("        </GeometryCable>");
            stringBuilder.AppendLine("        <NumProfiles Value=\"1\" />");
            stringBuilder.AppendLine("        <ProfileDiameter Value=\"12\" Unit=\"mm\" />");
            stringBuilder.AppendLine("        <IsEmbeddedReinforcement Value=\"True\" />");
            stringBuilder.AppendLine("        <IsEmbedShortBars Value=\"True\" />");
            stringBuilder.AppendLine("      </ReinforcingBarType>");
            stringBuilder.AppendLine("    </ElementTypes>");
            stringBuilder.AppendLine("    <Materials>");
            // ElementTypes="1" is the back-reference to the bar type above.
            stringBuilder.AppendLine("      <ReinforcementMaterial Id=\"1\" Name=\"Reinforcement\" Flag=\"1\" Prototype=\"CCReinforcement\" IsModified=\"False\" Color=\"#FF808080\" ElementTypes=\"1\">");
            // The generator block and its parameters come before the material's own parameter
            // list. Several names, such as "Young's modulus", appear in both.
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
            // Function="1" resolves to AmFunction Id 1, the reinforcement stress-strain curve.
            stringBuilder.AppendLine("        <FunctionParameter Name=\"Reinf_function\" Function=\"1\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Bauschinger exp R\" Value=\"0.7\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Menegotto Pinto C1\" Value=\"500\" Unit=\"MN/m^2\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Menegotto Pinto C2\" Value=\"50\" />");
            // The subgenerator is referenced by name ("ReinfTempDep"), not by id, so it must match
            // the SubGenerator element above.
            stringBuilder.AppendLine("        <GeneratorParameter Name=\"Generate_Parameters\" SubGenerator=\"ReinfTempDep\" GeneratorSubName=\"ReinfTempDep\" />");
            // This parameter and the next have no Function attribute, so they deserialize with no
            // function attached.
            stringBuilder.AppendLine("        <FunctionParameter Name=\"Function_for_F_Multiplier\" />");
            stringBuilder.AppendLine("        <FunctionParameter Name=\"Function_for_Reinf_EPS_T\" />");
            stringBuilder.AppendLine("        <RealParameter Name=\"Rho density\" Value=\"7850\" Unit=\"kg/m^3\" />");
            // The unit string contains a degree sign, so the builder's text must keep that
            // character intact for the unit to match.
            stringBuilder.AppendLine("        <RealParameter Name=\"Thermal expansion\" Value=\"1.2E-05\" Unit=\"°C^-1\" />");
            stringBuilder.AppendLine("        <BoolParameter Name=\"Active_in_Compresion\" Value=\"True\" />");
            stringBuilder.AppendLine("        <EnumParameter Name=\"Geometrical_Non-Linearity\" Value=\"Linear\" />");
            stringBuilder.AppendLine("      </ReinforcementMaterial>");
            stringBuilder.AppendLine("    </Materials>");
            stringBuilder.AppendLine("    <BoundaryConditions>");
            // Condition 1 applies 0.00012 kPa to curve 2 toward the end node, in load case 4.
            stringBuilder.AppendLine("      <AmPrestressing Id=\"1\" Name=\"Prestressing\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Reinforcement\" GeometryIds=\"2\" PrestressingDirection=\"EndNode\" Prestressing=\"0.00012\" Unit=\"kPa\" />");
            // Condition 2 carries the same values on curve 1. This is the instance the assertions
            // read.
            stringBuilder.AppendLine("      <AmPrestressing Id=\"2\" Name=\"Prestressing (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Reinforcement\" GeometryIds=\"1\" PrestressingDirection=\"EndNode\" Prestressing=\"0.00012\" Unit=\"kPa\" />");
            stringBuilder.AppendLine("    </BoundaryConditions>");
            stringBuilder.AppendLine("    <LoadCases>");
            // Only load case 4 lists conditions. Cases 1 to 3 are present but left empty.
            stringBuilder.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            stringBuilder.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            stringBuilder.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            stringBuilder.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2\" />");
            stringBuilder.AppendLine("    </LoadCases>");
            stringBuilder.AppendLine("    <SolutionParameters>");
            // The two solver parameter sets are part of the document but are not asserted on.
            stringBuilder.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            stringBuilder.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            stringBuilder.AppendLine("      </AmParameters>");
            stringBuilder.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            stringBuilder.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            stringBuilder.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            stringBuilder.AppendLine("      </AmParameters>");
            stringBuilder.AppendLine("    </SolutionParameters>");
            stringBuilder.AppendLine("    <Functions>");
            // The first segment's slope is 434.782608695652 / 0.00217391304347826 = 200000 MPa.
            // This equals the 200 GPa Young's modulus in the material.
            stringBuilder.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Reinf_function\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            stringBuilder.AppendLine("        <HorizontalSeries Name=\"Eps\" MustBeMonotone=\"True\">0; 0.00217391304347826; 0.0225</HorizontalSeries>");
            stringBuilder.AppendLine("        <VerticalSeries Name=\"Sigma\" IsShown=\"True\" Color=\"#FFFF0000\" Unit=\"MPa\" MustBeMonotone=\"False\">0; 434.782608695652; 454.140786749482</VerticalSeries>");
            stringBuilder.AppendLine("      </AmFunction>");
            stringBuilder.AppendLine("      <AmFunction Id=\"2\" Name=\"1_Function_for_Bond_Strength\" FunctionType=\"Total\" CanChangeFunctionType=\"False\" IsDefinedByListOfCoords=\"True\">");
            // Function 2 pairs slip values in metres with relative stress multipliers. These rise
            // from 0.4 to 1, hold at 1, and drop back to 0.4 at 0.015 m.
            stringBuilder.AppendLine("        <HorizontalSeries Name=\"Strength\" Unit=\"m\" MustBeMonotone=\"True\">0; 0.00025; 0.0005; 0.001; 0.003; 0.015</HorizontalSeries>");
            stringBuilder.AppendLine("        <VerticalSeries Name=\"Stress\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0.4; 0.5252; 0.758; 1; 1; 0.4</VerticalSeries>");
            stringBuilder.AppendLine("      </AmFunction>");
            stringBuilder.AppendLine("    </Functions>");
            stringBuilder.AppendLine("    <Layers>");
            // The layer lists only points and curves, since this model has no surfaces or solids.
            stringBuilder.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3\" Curves=\"1, 2\" Color=\"#FF008000\" />");
            stringBuilder.AppendLine("    </Layers>");
            stringBuilder.AppendLine("  </Data>");

            // Set Serialization settings
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static; 

            // The analysis type was set to Static just above, so it replaces the Transport setting
            // from the other case. It must be set before this call, because the settings are
            // shared.
            DeserializeHelper.DeserializeSerializeDeserialize(stringBuilder);
            DeserializeHelper.CheckGeometryValidity();

            // Index 2 is the condition with Id 2, on curve 1. If the cast fails, the next line
            // throws rather than asserting.
            var prestressing = DataCenter.Instance.AmConditions[2] as AmPrestressing;
            // PrestressingDirection="EndNode" in the XML must parse back to the matching enum
            // member.
            Assert.AreEqual(prestressing.PrestressingDirection, PrestressingDirection.EndNode);
            // The unit text "kPa" must survive unchanged, because the value check below converts
            // with it.
            Assert.AreEqual(prestressing.PrestressingUnit, "kPa");
            // As in the heat-flux case, the expected value comes from the same converter call
            // applied to the raw 0.00012. The check therefore holds whatever the default unit is.
            Assert.AreEqual(prestressing.Prestressing,
                            UnitsConverter.ConvertToDefaultUnits(prestressing.PrestressingUnit, 0.00012, null));
        }
    }
}
