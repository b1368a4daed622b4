/*
 * Builds an in-memory XML project describing one extruded six-faced solid, an initial-strain
 * condition on that solid, load cases, solver parameters and a layer. It then hands the document
 * to the round-trip helper and checks that every initial-strain attribute comes back from the
 * shared DataCenter singleton. The analysis type on the ProjectSettings singleton is set before
 * the round trip. Strain magnitudes are compared after unit conversion. Linear array constants,
 * coefficients and the coordinate unit are compared as read.
 */
using System.Linq.Expressions;
using System.Text;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Takes no inputs. It writes ProjectSettings.Instance and reads DataCenter.Instance, so it
        /// depends on shared singleton state rather than on test-local objects.
        /// </summary>
        [TestMethod]
        public void DeserializeAmInitialStrain()
        {
            // The builder itself, not a string, is passed to the helper. Each element is appended
            // on its own line.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry>");
            // The four points with z = 0 form the base loop and the four with z = 1 form the top.
            // Each Curves list names the three segments meeting at that point. For example, point
            // 1 is the start of segments 1 and 12 and the end of segment 4.
            sb.AppendLine("      <Points>");
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.2, -0.5, 0\" Curves=\"1, 4, 12\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.8, -2.3, 0\" Curves=\"1, 2, 10\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-1.3, -0.9, 0\" Curves=\"2, 3, 9\" />");
            sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0.1, 0, 0\" Curves=\"3, 4, 11\" />");
            sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"0.8, -2.1, 1\" Curves=\"5, 8, 10\" />");
            sb.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"-1.3, -0.7, 1\" Curves=\"5, 6, 9\" />");
            sb.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"0.1, 0.2, 1\" Curves=\"6, 7, 11\" />");
            sb.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"1.2, -0.3, 1\" Curves=\"7, 8, 12\" />");
            sb.AppendLine("      </Points>");
            // Segments 1-4 close the base loop 1-2-3-4 and segments 5-8 close the top loop
            // 5-6-7-8. Segments 9-12 join each base point to its top point; for example, segment
            // 10 runs from point 2 to point 5. Each Surfaces list names the two faces that share
            // the edge.
            sb.AppendLine("      <Curves>");
            sb.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 3\" />");
            sb.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2, 3\" />");
            sb.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"2, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"5\" Surfaces=\"2, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"6\" Surfaces=\"3, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"5\" Surfaces=\"3, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"7\" Surfaces=\"4, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"8\" Surfaces=\"5, 6\" />");
            sb.AppendLine("      </Curves>");
            // Surface 1 is the base and surface 2 the top. Surfaces 3-6 are side faces, each made
            // from one base edge, one vertical edge, one top edge and another vertical edge. For
            // example, surface 3 is 2 (2-3), 9 (3-6), 5 (5-6) and 10 (2-5).
            sb.AppendLine("      <Surfaces>");
            sb.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 3, 4, 1\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 8\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 9, 5, 10\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 11, 6, 9\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 12, 7, 11\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 10, 8, 12\" Solids=\"1\" />");
            sb.AppendLine("      </Surfaces>");
            sb.AppendLine("      <Solids>");
            // The extrusion vector (0, 0.2, 1) equals the offset from each base point to its top
            // point, e.g. point 2 (0.8, -2.3, 0) to point 5 (0.8, -2.1, 1). Conditions="1" ties
            // the solid to the initial strain below.
            sb.AppendLine("        <ExtrudedSolid Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6\" BaseSurface=\"1\" ExtrusionVector=\"0, 0.2, 1\" />");
            sb.AppendLine("      </Solids>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <BoundaryConditions>");
            // SubjectType Solid with GeometryIds 1 attaches the condition to the extruded solid,
            // and LoadCase 4 attaches it to the General load case. Every axis uses different
            // numbers, so a value read into the wrong axis fails an assert. Y uses the unit "-"
            // while X and Z use "%", and AZCoefficient is negative.
            sb.AppendLine(
                "      <AmInitialStrain Id=\"1\" Name=\"Initial strain\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Solid\" GeometryIds=\"1\" ActivateX=\"True\" X=\"10.1\" UnitX=\"%\" ActivateLinearArrayX=\"True\" KXConstant=\"0.1\" AXCoefficient=\"0.2\" BXCoefficient=\"0.3\" CXCoefficient=\"0.4\" ActivateY=\"True\" Y=\"20.2\" UnitY=\"-\" ActivateLinearArrayY=\"True\" KYConstant=\"1.1\" AYCoefficient=\"1.2\" BYCoefficient=\"1.3\" CYCoefficient=\"1.4\" ActivateZ=\"True\" Z=\"30.3\" UnitZ=\"%\" ActivateLinearArrayZ=\"True\" KZConstant=\"2.1\" AZCoefficient=\"-2.2\" BZCoefficient=\"2.3\" CZCoefficient=\"2.4\" CoordinateUnits=\"cm\" />");
            sb.AppendLine("    </BoundaryConditions>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            // The only load case with a Conditions list, naming condition Id 1, which matches
            // LoadCase="4" on the initial strain.
            sb.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 1\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            // No assert below reads either parameter set; both only travel through the round trip
            // with the rest of the document. Only the arc-length set carries an ArcLength child
            // element.
            sb.AppendLine(
                "      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");           
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine(
                "      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");           
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Layers>");
            // The single layer lists every point, curve, surface and solid Id defined above, which
            // matches the Layer="1" attribute on each of them.
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Surfaces=\"1, 2, 3, 4, 5, 6\" Solids=\"1\" Color=\"#FF008000\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");

            // Written to the shared settings singleton before the round trip, so the test does not
            // run with whatever analysis type earlier code left there.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // The helper receives the whole document. Everything asserted afterwards is read from
            // DataCenter.Instance, not from the builder.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            DeserializeHelper.CheckGeometryValidity();
            // If entry 1 is not an AmInitialStrain, the as cast yields null and the first assert
            // throws a NullReferenceException instead of reporting an assert failure.
            AmInitialStrain amInitialStrain = DataCenter.Instance.AmConditions[1] as AmInitialStrain;
            Assert.AreEqual(amInitialStrain.ActivateInitialStrainX, true); 
            Assert.AreEqual(amInitialStrain.InitialStrainXUnit, "%"); 
            // The stored X strain is compared with 10.1 passed through UnitsConverter using the
            // stored unit string, not with 10.1 itself. The exact factor for "%" therefore doesn't
            // matter here, but a wrong unit string would already fail the assert above.
            Assert.AreEqual(amInitialStrain.InitialStrainX, UnitsConverter.ConvertToDefaultUnits(amInitialStrain.InitialStrainXUnit, 10.1)); 
            Assert.AreEqual(amInitialStrain.ActivateLinearArrayX, true); 
            // Linear array values are compared as plain doubles with no unit conversion and no
            // tolerance. They match only if parsing the file text gives exactly the same double as
            // the literal written here.
            Assert.AreEqual(amInitialStrain.KXConstant, 0.1);             
            Assert.AreEqual(amInitialStrain.AXCoefficient, 0.2);             
            Assert.AreEqual(amInitialStrain.BXCoefficient, 0.3);             
            Assert.AreEqual(amInitialStrain.CXCoefficient, 0.4); 
            Assert.AreEqual(amInitialStrain.ActivateInitialStrainY, true); 
            Assert.AreEqual(amInitialStrain.InitialStrainYUnit, "-"); 
            // Same check as for X, but with the "-" unit. The expected value is whatever the
            // converter returns for "-" and 20.2.
            Assert.AreEqual(amInitialStrain.InitialStrainY, UnitsConverter.ConvertToDefaultUnits(amInitialStrain.InitialStrainYUnit, 20.2)); 
            Assert.AreEqual(amInitialStrain.ActivateLinearArrayY, true); 
            Assert.AreEqual(amInitialStrain.KYConstant, 1.1);             
            Assert.AreEqual(amInitialStrain.AYCoefficient, 1.2);             
            Assert.AreEqual(amInitialStrain.BYCoefficient, 1.3);             
            Assert.AreEqual(amInitialStrain.CYCoefficient, 1.4); 
            Assert.AreEqual(amInitialStrain.ActivateInitialStrainZ, true); 
            Assert.AreEqual(amInitialStrain.InitialStrainZUnit, "%"); 
            // Z uses "%" like X, so the expected value is 30.3 converted the same way X was.
            Assert.AreEqual(amInitialStrain.InitialStrainZ, UnitsConverter.ConvertToDefaultUnits(amInitialStrain.InitialStrainZUnit, 30.3)); 
            Assert.AreEqual(amInitialStrain.ActivateLinearArrayZ, true); 
            Assert.AreEqual(amInitialStrain.KZConstant, 2.1);             
            // The only negative input in the condition, so it checks that the sign of a
            // coefficient is kept.
            Assert.AreEqual(amInitialStrain.AZCoefficient, -2.2);             
            Assert.AreEqual(amInitialStrain.BZCoefficient, 2.3);             
            Assert.AreEqual(amInitialStrain.CZCoefficient, 2.4);             
            // The coordinate unit is kept as the text from the file and compared as a string, with
            // no conversion applied.
            Assert.AreEqual(amInitialStrain.CoordinateUnits, "cm");
        }
    }
}
