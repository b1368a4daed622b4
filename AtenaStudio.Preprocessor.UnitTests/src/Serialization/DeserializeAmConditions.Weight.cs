/*
 * Checks that a weight boundary condition survives loading: it builds a small XML project with two
 * quadrilateral surfaces and one AmWeight row per surface, hands it to DeserializeHelper, then
 * inspects the loaded condition. The state passes through the ProjectSettings and DataCenter
 * singletons, so the analysis type is set before loading and the conditions are read from
 * DataCenter afterwards. The assertions compare activation flags, per-axis unit strings, and
 * stored values against the raw XML numbers passed through UnitsConverter.
 */
using System.Text;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization;

public partial class DeserializeAmConditions
{
    /// <summary>
    /// Only the three weight axes are asserted here; geometry, load cases and solver parameters
    /// exist so the document loads as a complete, consistent project.
    /// </summary>
    [TestMethod]
    public void DeserializeAmWeight()
    {
        // Each AppendLine adds a line terminator, so the XML is built line by line; only the
        // markup matters, not the indentation.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("<Data>");
        sb.AppendLine("    <Geometry>");
        sb.AppendLine("      <Points>");
        // Each point's Curves list must match the LineSegment rows that start or end at it. For
        // example, point 1 is an endpoint of segments 1 (S), 4 (E) and 5 (S), hence "1, 4, 5".
        sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.1, -0.8, 0\" Curves=\"1, 4, 5\" />");
        sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.4, -2.5, 0\" Curves=\"1, 2, 7\" />");
        sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.6, -1.8, 0\" Curves=\"2, 3\" />");
        sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0.4, -0.3, 0\" Curves=\"3, 4\" />");
        sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"1.8, -1.5, 0\" Curves=\"5, 6\" />");
        sb.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"0.9, -2.6, 0\" Curves=\"6, 7\" />");
        sb.AppendLine("      </Points>");
        sb.AppendLine("      <Curves>");
        // Segment 1 (point 1 to point 2) lists both surfaces because it is the shared edge between
        // the two quadrilaterals; every other segment bounds a single surface.
        sb.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 2\" />");
        sb.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"2\" />");
        sb.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"2\" />");
        sb.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"2\" />");
        sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"1\" />");
        sb.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"1\" />");
        sb.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"2\" Surfaces=\"1\" />");
        sb.AppendLine("      </Curves>");
        sb.AppendLine("      <Surfaces>");
        // The edges close a loop: 6 runs 5→6, 7 runs 6→2, 1 runs 1→2 and is traversed backwards,
        // and 5 runs 1→5. Conditions="1" ties this surface to AmWeight Id 1.
        sb.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterBoundaryEdges=\"6, 7, 1, 5\" />");
        // Loop 4→1, 1→2, 2→3, 3→4, with AmWeight Id 2 attached through Conditions="2".
        sb.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" OuterBoundaryEdges=\"4, 1, 2, 3\" />");
        sb.AppendLine("      </Surfaces>");
        sb.AppendLine("    </Geometry>");
        sb.AppendLine("    <BoundaryConditions>");
        // Every axis uses a different unit, so one row exercises three unit strings at once. The
        // two rows differ only in Id, Name and GeometryIds.
        sb.AppendLine("      <AmWeight Id=\"1\" Name=\"Weight\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"1\" SubjectType=\"Surface\" GeometryIds=\"1\" ActivateX=\"True\" X=\"100.1\" UnitX=\"N/m^3\" ActivateY=\"True\" Y=\"191.1\" UnitY=\"kN/m^3\" ActivateZ=\"True\" Z=\"2.1\" UnitZ=\"lbf/in^3\" />");
        sb.AppendLine("      <AmWeight Id=\"2\" Name=\"Weight (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"1\" SubjectType=\"Surface\" GeometryIds=\"2\" ActivateX=\"True\" X=\"100.1\" UnitX=\"N/m^3\" ActivateY=\"True\" Y=\"191.1\" UnitY=\"kN/m^3\" ActivateZ=\"True\" Z=\"2.1\" UnitZ=\"lbf/in^3\" />");
        sb.AppendLine("    </BoundaryConditions>");
        sb.AppendLine("    <LoadCases>");
        // Load case 1 lists both weights in Conditions, matching LoadCase="1" on each AmWeight
        // row; load cases 2 and 3 carry no conditions.
        sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" Conditions=\"1, 2\" />");
        sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
        sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
        sb.AppendLine("    </LoadCases>");
        sb.AppendLine("    <SolutionParameters>");
        // Solution parameter sets are included only to complete the document; nothing below
        // asserts on them.
        sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
        sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
        sb.AppendLine("      </AmParameters>");
        sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
        sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
        sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
        sb.AppendLine("      </AmParameters>");
        sb.AppendLine("    </SolutionParameters>");
        sb.AppendLine("    <Layers>");
        // The layer lists every point, curve and surface, matching Layer="1" on each geometry row.
        sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6\" Curves=\"1, 2, 3, 4, 5, 6, 7\" Surfaces=\"1, 2\" Color=\"#FF008000\" />");
        sb.AppendLine("    </Layers>");
        sb.AppendLine("  </Data>");

        // Set before loading because ProjectSettings.Instance is shared state that the loading
        // code can read; an earlier test may have left it at another analysis type.
        ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

        // The loaded objects are not returned; the assertions below read them from
        // DataCenter.Instance.
        DeserializeHelper.DeserializeSerializeDeserialize(sb);
        // Geometry validity is checked first, so a broken point/curve/surface linkage fails here
        // rather than in the weight assertions.
        DeserializeHelper.CheckGeometryValidity();

        // Both XML rows carry identical values, so checking the condition looked up with 2 covers
        // the same data as the other one.
        AmWeight weight = DataCenter.Instance.AmConditions[2] as AmWeight;
        Assert.AreEqual(weight.ActivateWeightX, true);
        Assert.AreEqual(weight.ActivateWeightY, true);
        Assert.AreEqual(weight.ActivateWeightZ, true);
        // The unit strings are compared exactly as written in the XML attributes.
        Assert.AreEqual(weight.WeightXUnit, "N/m^3");
        Assert.AreEqual(weight.WeightYUnit, "kN/m^3");
        Assert.AreEqual(weight.WeightZUnit, "lbf/in^3");
        // The expected value is computed by the same converter from the raw attribute value, such
        // as 100.1 with "N/m^3". The test therefore checks that the stored weight is in default
        // units, not a literal number.
        Assert.AreEqual(weight.WeightX, UnitsConverter.ConvertToDefaultUnits(weight.WeightXUnit, 100.1, null));
        Assert.AreEqual(weight.WeightY, UnitsConverter.ConvertToDefaultUnits(weight.WeightYUnit, 191.1, null));
        Assert.AreEqual(weight.WeightZ, UnitsConverter.ConvertToDefaultUnits(weight.WeightZUnit, 2.1, null));
    }
}
