/*
 * Tests that an AmFireBoundary condition survives a pass through
 * DeserializeHelper.DeserializeSerializeDeserialize. The test builds an XML data document in
 * memory describing a small closed solid, two fire boundaries on two of its faces, one load case,
 * solution parameters, three functions and a layer. It switches the project analysis type, runs
 * the helper and the geometry check, and then reads the singleton DataCenter.Instance. It asserts
 * the collection counts and every property of the second fire boundary, including its links to the
 * load case, the surface and the function.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Common;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Builds the XML, deserializes it, and asserts that condition 4 comes back with the same
        /// name, flags, references and unit-converted values.
        /// </summary>
        [TestMethod]
        public void DeserializeAmFireBoundary()
        {
            // Every entity in the XML lists the ids of the entities it touches in both directions,
            // so the cross-references must stay consistent when an id is changed.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("   <Data>");
            sb.AppendLine("   <Geometry>");
            sb.AppendLine("     <Points>");
            // Points 1 to 5 lie in the z=0 plane and point 6 is at z=2, so the geometry is a
            // pyramid with a five-sided base and its apex at point 6; each Curves list names the
            // segments that meet at that point.
            sb.AppendLine("       <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.3, -1.3, 0\" Curves=\"1, 5, 9\" />");
            sb.AppendLine("       <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0, -1.4, 0\" Curves=\"1, 2, 6\" />");
            sb.AppendLine("       <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"0, -0.4, 0\" Curves=\"2, 3, 8\" />");
            sb.AppendLine("       <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"1.4, -0.3, 0\" Curves=\"3, 4, 7\" />");
            sb.AppendLine("       <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"2.4, -0.6, 0\" Curves=\"4, 5, 10\" />");
            sb.AppendLine("       <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"0.9, -0.8, 2\" Curves=\"6, 7, 8, 9, 10\" />");
            sb.AppendLine("     </Points>");
            sb.AppendLine("     <Curves>");
            // Segments 1 to 5 run around the base loop 1-2-3-4-5, and segments 6 to 10 join a base
            // point to the apex; each Surfaces list names the two faces that share the segment.
            sb.AppendLine("       <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"4, 6\" />");
            sb.AppendLine("       <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"3, 6\" />");
            sb.AppendLine("       <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"2, 6\" />");
            sb.AppendLine("       <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"1, 6\" />");
            sb.AppendLine("       <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"1\" Surfaces=\"5, 6\" />");
            sb.AppendLine("       <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"2\" Surfaces=\"3, 4\" />");
            sb.AppendLine("       <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"4\" Surfaces=\"1, 2\" />");
            sb.AppendLine("       <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"6\" Surfaces=\"2, 3\" />");
            sb.AppendLine("       <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"6\" Surfaces=\"4, 5\" />");
            sb.AppendLine("       <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"1, 5\" />");
            sb.AppendLine("     </Curves>");
            sb.AppendLine("     <Surfaces>");
            // Surface 1 carries Conditions="3", which matches the first AmFireBoundary below,
            // whose GeometryIds="1" points back to this face.
            sb.AppendLine("       <PolygonalSurface Id=\"1\" Flag=\"1\" Conditions=\"3\" Layer=\"1\" OuterBoundaryEdges=\"10, 7, 4\" Solids=\"1\" />");
            sb.AppendLine("       <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"7, 3, 8\" Solids=\"1\" />");
            sb.AppendLine("       <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"8, 6, 2\" Solids=\"1\" />");
            sb.AppendLine("       <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 6, 9\" Solids=\"1\" />");
            sb.AppendLine("       <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 9, 10\" Solids=\"1\" />");
            // Surface 6 is the five-edged base and the only surface whose OuterBoundaryEdges has
            // five entries; its Conditions="4" matches the boundary that the assertions inspect.
            sb.AppendLine("       <PolygonalSurface Id=\"6\" Flag=\"1\" Conditions=\"4\" Layer=\"1\" OuterBoundaryEdges=\"4, 5, 1, 2, 3\" Solids=\"1\" />");
            sb.AppendLine("     </Surfaces>");
            sb.AppendLine("     <Solids>");
            // The single solid closes all six surfaces, which gives the geometry check after
            // loading a complete brep to validate.
            sb.AppendLine("       <FacetedBrep Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"6, 1, 5, 4, 3, 2\" />");
            sb.AppendLine("     </Solids>");
            sb.AppendLine("   </Geometry>");
            sb.AppendLine("   <BoundaryConditions>");
            // Condition 3 matches condition 4 in every value except Name and GeometryIds, so the
            // test can identify the inspected object by its Name of "Fire boundary (2)". Both
            // conditions use load case 4 and function 3.
            sb.AppendLine("     <AmFireBoundary Id=\"3\" Name=\"Fire boundary\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"1\" FireType=\"UserCurve\" Convection=\"45.4\" ConvectionUnit=\"J/sec/K/m^2\" Emissivity=\"0.9\" TemperatureMax=\"393.55\" TemperatureMin=\"300.4\" TemperatureUnit=\"K\" Function1=\"3\" />");
            sb.AppendLine("     <AmFireBoundary Id=\"4\" Name=\"Fire boundary (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"6\" FireType=\"UserCurve\" Convection=\"45.4\" ConvectionUnit=\"J/sec/K/m^2\" Emissivity=\"0.9\" TemperatureMax=\"393.55\" TemperatureMin=\"300.4\" TemperatureUnit=\"K\" Function1=\"3\" />");
            sb.AppendLine("   </BoundaryConditions>");
            sb.AppendLine("   <LoadCases>");
            // The Conditions list "3, 4" mirrors the LoadCase="4" attribute on both fire
            // boundaries.
            sb.AppendLine("     <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"3, 4\" />");
            sb.AppendLine("   </LoadCases>");
            sb.AppendLine("   <SolutionParameters>");
            // These two parameter sets have no link to the fire boundaries, but they are part of
            // the data block that the helper processes.
            sb.AppendLine("     <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\">");
            sb.AppendLine("       <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("     </AmParameters>");
            sb.AppendLine("     <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\">");
            sb.AppendLine("       <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("       <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("     </AmParameters>");
            sb.AppendLine("   </SolutionParameters>");
            sb.AppendLine("   <Functions>");
            // Functions 1 and 2 have no link to either condition, yet they count toward the
            // expected total of three functions.
            sb.AppendLine("     <AmFunction Id=\"1\" Name=\"1_Function_for_Displacement_X\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("       <HorizontalSeries Name=\"Steps / Time\" MustBeMonotone=\"True\">0; 10; 20</HorizontalSeries>");
            sb.AppendLine("       <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.002; 0.003</VerticalSeries>");
            sb.AppendLine("     </AmFunction>");
            sb.AppendLine("     <AmFunction Id=\"2\" Name=\"1_Function_for_Displacement_Z\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("       <HorizontalSeries Name=\"Steps / Time\" MustBeMonotone=\"True\">0; 10; 20</HorizontalSeries>");
            sb.AppendLine("       <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.002; 0.003</VerticalSeries>");
            sb.AppendLine("     </AmFunction>");
            // Function 3 is referenced by Function1="3" on both fire boundaries. Its horizontal
            // and vertical series each hold ten values, pairing times 0 to 3600 with multipliers 0
            // to 1.
            sb.AppendLine("     <AmFunction Id=\"3\" Name=\"3_Function_for_Fire_Boundary\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            sb.AppendLine("       <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 60; 120; 240; 360; 480; 600; 900; 1800; 3600</HorizontalSeries>");
            sb.AppendLine("       <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.1; 0.2; 0.3; 0.4; 0.5; 0.6; 0.7; 0.9; 1</VerticalSeries>");
            sb.AppendLine("     </AmFunction>");
            sb.AppendLine("   </Functions>");
            sb.AppendLine("   <Layers>");
            // The single layer lists all six points, ten curves, six surfaces and the one solid.
            sb.AppendLine("     <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10\" Surfaces=\"1, 2, 3, 4, 5, 6\" Solids=\"1\" Color=\"#FF008000\" />");
            sb.AppendLine("   </Layers>");
            sb.AppendLine(" </Data>");

            // THERMAL analyses were disabled in defaults of this project,
            // but Main View Models are serializing Thermal pages.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;

            // The helper takes the builder and fills DataCenter.Instance, which every assertion
            // below reads, so the analysis type must be set before this call.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            // Runs on the loaded geometry before any condition is checked, so a broken pyramid is
            // reported here rather than as a wrong condition value.
            DeserializeHelper.CheckGeometryValidity();

            // Checking if load case count is OK
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 2);

            // Checking if Am conditions are OK
            Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 2);

            // Checking if Am fire boundaries are OK
            Assert.AreEqual(
                DataCenter.Instance.AmConditions.Values.OfType<AmFireBoundary>().Count(),
                2);

            // Checking if Am functions are OK
            Assert.AreEqual(
                DataCenter.Instance.AmFunctions.Count,
                3);

            // The dictionary key 4 is the Id attribute from the XML. The as cast yields null for
            // any other condition type, and the next line would then throw instead of failing an
            // assertion.
            AmFireBoundary testing = DataCenter.Instance.AmConditions[4] as AmFireBoundary;
            // The AutomaticName flag is compared on the next line as a bool parsed from "True".
            Assert.AreEqual(testing.Name, "Fire boundary (2)");
            Assert.AreEqual(testing.AutomaticName, true);
            // The expected load case is looked up by the XML id 4, so this checks that the
            // LoadCase attribute was resolved to the deserialized load case object.
            Assert.AreEqual(testing.LoadCase, DataCenter.Instance.AmLoadCases[4]);
            Assert.AreEqual(testing.SubjectType, ConditionSubject.Surface);
            // AssignedGeometry is checked only for its first element, which must equal surface 6,
            // matching GeometryIds="6".
            Assert.AreEqual(testing.AssignedGeometry.First(), DataCenter.Instance.GmSurfaces[6]);
            Assert.AreEqual(testing.FireType, FireType.UserCurve);
            // Convection is stored after unit conversion, so the expected value comes from passing
            // 45.4 and the stored unit string through the same converter rather than from a fixed
            // number.
            Assert.AreEqual(
                testing.Convection,
                Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(testing.ConvectionUnit, 45.4));
            Assert.AreEqual(testing.ConvectionUnit, "J/sec/K/m^2");
            // Emissivity has no unit attribute in the XML, so it is compared directly with 0.9.
            Assert.AreEqual(testing.Emissivity, 0.9);
            // Both temperature limits share the single TemperatureUnit "K", and each expected
            // value is converted from its XML number in the same way as convection.
            Assert.AreEqual(
                testing.TemperatureMax,
                Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(testing.TemperatureUnit, 393.55));
            Assert.AreEqual(
                testing.TemperatureMin,
                Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(testing.TemperatureUnit, 300.4));
            Assert.AreEqual(testing.TemperatureUnit, "K");
            // Function1 must equal the deserialized function 3, which shows that the Function1="3"
            // attribute was resolved to an object.
            Assert.AreEqual(testing.Function1, DataCenter.Instance.AmFunctions[3]);
            // The function also keeps a back-reference list of the conditions that use it; this
            // checks that deserialization filled that list for condition 4.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[3].ParentAmConditions.Contains(testing));
        }
    }
}
