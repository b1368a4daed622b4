/*
 * Checks that temperature and velocity conditions come back out of an XML project document with
 * their flags, units, values and links intact. Each test builds the XML line by line in a
 * StringBuilder: geometry, boundary conditions, load cases, then other sections and a layer. It
 * sets the analysis type on the shared ProjectSettings.Instance and hands the text to
 * DeserializeHelper.DeserializeSerializeDeserialize, then to CheckGeometryValidity. Conditions are
 * then read from the shared DataCenter.Instance by Id. Numeric expectations are built by passing
 * the unit stored on the condition and the raw XML number through
 * UnitsConverter.ConvertToDefaultUnits, so the tests do not depend on any particular conversion
 * factor.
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
        /// Builds one flat six-sided surface at z = 0 and puts two temperature conditions on it,
        /// one constant and one linear. The XML ids must agree in both directions: a point's Curves
        /// list names the segments that start or end there. For example, point 1 lists curves 1 and
        /// 6 because segment 1 runs 1→2 and segment 6 runs 6→1.
        /// </summary>
        [TestMethod]
        public void DeserializeAmTemperature()
        {
            var data = new StringBuilder();
            data.AppendLine("<Data>");
            data.AppendLine("    <Geometry>");
            data.AppendLine("      <Points>");
            data.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, -2.3, 0\" Curves=\"1, 6\" />");
            data.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.7, -2.1, 0\" Curves=\"1, 2\" />");
            data.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"0.4, -0.3, 0\" Curves=\"2, 3\" />");
            data.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.3, 0, 0\" Curves=\"3, 4\" />");
            data.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"0.7, 0.8, 0\" Curves=\"4, 5\" />");
            data.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"2.8, -1.1, 0\" Curves=\"5, 6\" />");
            data.AppendLine("      </Points>");
            data.AppendLine("      <Curves>");
            // The six segments form one closed loop 1→2→3→4→5→6→1, and each names surface 1 as its
            // only neighbour. This matches OuterBoundaryEdges on the surface below.
            data.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" />");
            data.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1\" />");
            data.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1\" />");
            data.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"1\" />");
            data.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"1\" />");
            data.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"1\" Surfaces=\"1\" />");
            data.AppendLine("      </Curves>");
            data.AppendLine("      <Surfaces>");
            // The surface lists Conditions "1, 2", which mirrors GeometryIds="1" with SubjectType
            // Surface on both AmTemperature entries, so the link is declared from both sides.
            data.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Conditions=\"1, 2\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4, 5, 6\" />");
            data.AppendLine("      </Surfaces>");
            data.AppendLine("    </Geometry>");

            data.AppendLine("    <BoundaryConditions>");
            // Condition 1 has ActivateLinearArray False and gives only a Constant. No coefficients
            // or coordinate units are written for it.
            data.AppendLine(
                "      <AmTemperature Id=\"1\" Name=\"Temperature\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"1\" ActivateLinearArray=\"False\" Constant=\"200.2\" TemperatureUnit=\"ΔK\"  />"
            );
            // Condition 2 switches the linear array on and supplies X, Y and Z coefficients plus a
            // Constant. It also has a separate CoordinateUnits attribute beside TemperatureUnit.
            data.AppendLine(
                "      <AmTemperature Id=\"2\" Name=\"Temperature (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"1\" ActivateLinearArray=\"True\" CoefficientX=\"1.2\" CoefficientY=\"1.3\" CoefficientZ=\"1.4\" Constant=\"1.5\" TemperatureUnit=\"ΔK\" CoordinateUnits=\"cm\" />"
            );
            data.AppendLine("    </BoundaryConditions>");
            
            data.AppendLine("    <LoadCases>");
            // Only load case 4 carries a Conditions list. Its "1, 2" matches LoadCase="4" on both
            // temperature entries, and cases 1 to 3 reference no condition.
            data.AppendLine(
                "      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            data.AppendLine(
                "      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            data.AppendLine(
                "      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            data.AppendLine(
                "      <AmLoadCase Id=\"4\" Name=\"Temperature\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Temperature\" LoadCategory=\"Temperature\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2\" />");
            data.AppendLine("    </LoadCases>");

            // Two solver parameter sets are included in the document. Nothing below asserts on
            // them.
            data.AppendLine("    <SolutionParameters>");
            data.AppendLine(
                "      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            data.AppendLine(
                "        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            data.AppendLine("      </AmParameters>");
            data.AppendLine(
                "      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            data.AppendLine(
                "        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            data.AppendLine(
                "        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            data.AppendLine("      </AmParameters>");
            data.AppendLine("    </SolutionParameters>");

            data.AppendLine("    <Layers>");
            // The single layer lists every point, curve and surface id, matching Layer="1" on each
            // geometry element.
            data.AppendLine(
                "      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6\" Curves=\"1, 2, 3, 4, 5, 6\" Surfaces=\"1\" Color=\"#FF008000\" />");
            data.AppendLine("    </Layers>");

            data.AppendLine("  </Data>");
            // ProjectSettings.Instance is a shared singleton, so the analysis type is set before
            // deserialization starts. The value stays set after the test ends.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;
            
            DeserializeHelper.DeserializeSerializeDeserialize(data);
            // Runs after deserialization so that the geometry built from the XML is checked before
            // any condition is inspected.
            DeserializeHelper.CheckGeometryValidity();

            // AmConditions is indexed by the XML Id. The `as` cast gives null when the entry is
            // not an AmTemperature, and the next assertion would then throw NullReferenceException
            // instead of failing on a value.
            var cond1 = DataCenter.Instance.AmConditions[1] as AmTemperature;
            Assert.AreEqual(cond1.ActivateLinearArray, false);
            Assert.AreEqual(cond1.TemperatureUnit, "ΔK");
            // The expected value is the raw 200.2 converted from the unit the condition itself
            // reports, so this also relies on TemperatureUnit having been read back as "ΔK".
            Assert.AreEqual(cond1.Constant, UnitsConverter.ConvertToDefaultUnits(cond1.TemperatureUnit, 200.2));
           
            var cond2 = DataCenter.Instance.AmConditions[2] as AmTemperature;
            Assert.AreEqual(cond2.ActivateLinearArray, true);
            Assert.AreEqual(cond2.TemperatureUnit, "ΔK");
            // All three coefficients are converted with TemperatureUnit, not CoordinateUnits. The
            // coordinate unit is checked only as the stored string on the last assertion.
            Assert.AreEqual(cond2.CoefficientX, UnitsConverter.ConvertToDefaultUnits(cond2.TemperatureUnit, 1.2));
            Assert.AreEqual(cond2.CoefficientY, UnitsConverter.ConvertToDefaultUnits(cond2.TemperatureUnit, 1.3));
            Assert.AreEqual(cond2.CoefficientZ, UnitsConverter.ConvertToDefaultUnits(cond2.TemperatureUnit, 1.4));
            Assert.AreEqual(cond2.CoordinateUnits, "cm");
        }

        /// <summary>
        /// Builds a six-faced solid: a 4 × 3 rectangle at z = 0 (points 1–4) and the same rectangle
        /// at z = 3 shifted by (2, 2) (points 5–8). A velocity condition with a function on each
        /// axis is applied to the solid.
        /// </summary>
        [TestMethod]
        public void DeserializeAmVelocity()
        {
            var data = new StringBuilder();
            data.AppendLine("<Data>");
            data.AppendLine("    <Geometry>");
            data.AppendLine("      <Points>");
            // Each corner belongs to three curves, two in its own rectangle and one vertical edge.
            // For example, point 1 lists 1 (1→2), 4 (4→1) and 9 (1→5).
            data.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 0\" Curves=\"1, 4, 9\" />");
            data.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 0, 0\" Curves=\"1, 2, 10\" />");
            data.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 3, 0\" Curves=\"2, 3, 11\" />");
            data.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 3, 0\" Curves=\"3, 4, 12\" />");
            data.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 2, 3\" Curves=\"5, 8, 9\" />");
            data.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"6, 2, 3\" Curves=\"5, 6, 10\" />");
            data.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"6, 5, 3\" Curves=\"6, 7, 11\" />");
            data.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 5, 3\" Curves=\"7, 8, 12\" />");
            data.AppendLine("      </Points>");
            data.AppendLine("      <Curves>");
            // Segments 1–4 close the bottom loop, 5–8 the top loop, and 9–12 join point n to point
            // n+4. Each segment names the two faces it borders.
            data.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" />");
            data.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 4\" />");
            data.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" />");
            data.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1, 6\" />");
            data.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2, 3\" />");
            data.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"2, 4\" />");
            data.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
            data.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"5\" Surfaces=\"2, 6\" />");
            data.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"3, 6\" />");
            data.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"6\" Surfaces=\"3, 4\" />");
            data.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"7\" Surfaces=\"4, 5\" />");
            data.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"8\" Surfaces=\"5, 6\" />");
            data.AppendLine("      </Curves>");
            data.AppendLine("      <Surfaces>");
            // Surfaces 1 and 2 are the bottom and top faces and 3–6 are the side faces. Each one
            // is built from the segment ids in OuterBoundaryEdges and names solid 1 as its owner.
            data.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" Solids=\"1\" />");
            data.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 8\" Solids=\"1\" />");
            data.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 10, 5, 9\" Solids=\"1\" />");
            data.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 11, 6, 10\" Solids=\"1\" />");
            data.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 12, 7, 11\" Solids=\"1\" />");
            data.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 9, 8, 12\" Solids=\"1\" />");
            data.AppendLine("      </Surfaces>");
            data.AppendLine("      <Solids>");
            // Conditions="1" on the solid mirrors SubjectType="Solid" GeometryIds="1" on the
            // AmVelocity entry.
            data.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6\" />");
            data.AppendLine("      </Solids>");
            data.AppendLine("    </Geometry>");

            data.AppendLine("    <BoundaryConditions>");
            // Each axis has its own activation flag, value, unit string and function flag. Its
            // FunctionX/Y/Z id points at the AmFunction entries 1, 2 and 3 defined further down.
            data.AppendLine(
                "      <AmVelocity Id=\"1\" Name=\"Velocity\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"1\" SubjectType=\"Solid\" GeometryIds=\"1\" ActivateX=\"True\" X=\"2.50000000000002\" UnitX=\"m/min\" ActivateFunctionX=\"True\" FunctionX=\"1\" ActivateY=\"True\" Y=\"1.5000000000012\" UnitY=\"m/hour\" ActivateFunctionY=\"True\" FunctionY=\"2\" ActivateZ=\"True\" Z=\"3.3099999998136\" UnitZ=\"in/day\" ActivateFunctionZ=\"True\" FunctionZ=\"3\" />"
            );
            data.AppendLine("    </BoundaryConditions>");

            data.AppendLine("    <LoadCases>");
            // The single General load case lists condition 1, matching LoadCase="1" on the
            // velocity entry.
            data.AppendLine(
                "      <AmLoadCase Id=\"1\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1\" />");
            data.AppendLine("    </LoadCases>");
            
            data.AppendLine("    <Functions>");
            // The three functions differ only in Id and Name. Each is defined by the equation
            // sin(x) with 20 samples from 0 to 2*PI, with IsDefinedByListOfCoords False, and also
            // carries a two-point series 0; 1.
            data.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Function_for_Velocity_X\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"False\" Equation=\"sin(x)\" EquationSamplesCount=\"20\" EquationFrom=\"0\" EquationTo=\"2*PI\">");
            data.AppendLine("        <HorizontalSeries Name=\"x\" MustBeMonotone=\"False\">0; 1</HorizontalSeries>");
            data.AppendLine("        <VerticalSeries Name=\"y\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            data.AppendLine("      </AmFunction>");
            data.AppendLine("      <AmFunction Id=\"2\" Name=\"1_Function_for_Velocity_Y\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"False\" Equation=\"sin(x)\" EquationSamplesCount=\"20\" EquationFrom=\"0\" EquationTo=\"2*PI\">");
            data.AppendLine("        <HorizontalSeries Name=\"x\" MustBeMonotone=\"False\">0; 1</HorizontalSeries>");
            data.AppendLine("        <VerticalSeries Name=\"y\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            data.AppendLine("      </AmFunction>");
            data.AppendLine("      <AmFunction Id=\"3\" Name=\"1_Function_for_Velocity_Z\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"False\" Equation=\"sin(x)\" EquationSamplesCount=\"20\" EquationFrom=\"0\" EquationTo=\"2*PI\">");
            data.AppendLine("        <HorizontalSeries Name=\"x\" MustBeMonotone=\"False\">0; 1</HorizontalSeries>");
            data.AppendLine("        <VerticalSeries Name=\"y\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            data.AppendLine("      </AmFunction>");
            data.AppendLine("    </Functions>");

            data.AppendLine("    <Layers>");
            // This layer covers all 8 points, 12 curves, 6 surfaces and the solid. It uses
            // OrderIndex 0, whereas the temperature test uses 1.
            data.AppendLine(
                "      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Surfaces=\"1, 2, 3, 4, 5, 6\" Solids=\"1\" Color=\"#FF808080\" />");
            data.AppendLine("    </Layers>");

            data.AppendLine("  </Data>");
            // This test sets a different analysis type on the same shared settings object before
            // deserializing.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Dynamic;
            
            DeserializeHelper.DeserializeSerializeDeserialize(data);
            DeserializeHelper.CheckGeometryValidity();

            // The XML attributes map onto differently named properties. ActivateX becomes
            // ActivateVelocityX and ActivateFunctionX becomes ActivateFunction1, and likewise for
            // Y→2 and Z→3.
            var cond1 = DataCenter.Instance.AmConditions[1] as AmVelocity;
            Assert.AreEqual(cond1.ActivateVelocityX, true);
            Assert.AreEqual(cond1.ActivateVelocityY, true);
            Assert.AreEqual(cond1.ActivateVelocityZ, true);
            Assert.AreEqual(cond1.ActivateFunction1, true);
            Assert.AreEqual(cond1.ActivateFunction2, true);
            Assert.AreEqual(cond1.ActivateFunction3, true);
            // The function ids from the XML must have been resolved into the function objects held
            // in DataCenter.Instance.AmFunctions under the same ids.
            Assert.AreEqual(cond1.Function1, DataCenter.Instance.AmFunctions[1]);
            Assert.AreEqual(cond1.Function2, DataCenter.Instance.AmFunctions[2]);
            Assert.AreEqual(cond1.Function3, DataCenter.Instance.AmFunctions[3]);
            // Checks the reverse link: each referenced function must list this condition in
            // ParentAmConditions, so the association is recorded on both sides after loading.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentAmConditions.Contains(cond1));
            Assert.IsTrue(DataCenter.Instance.AmFunctions[2].ParentAmConditions.Contains(cond1));
            Assert.IsTrue(DataCenter.Instance.AmFunctions[3].ParentAmConditions.Contains(cond1));
            // Each axis keeps its own unit string, and the three units here are all different.
            Assert.AreEqual(cond1.VelocityXUnit, "m/min");
            Assert.AreEqual(cond1.VelocityYUnit, "m/hour");
            Assert.AreEqual(cond1.VelocityZUnit, "in/day");
            // The expected values are compared without a tolerance. Each stored velocity must
            // equal what the converter returns for that axis's own unit and the exact raw number
            // written in the XML.
            Assert.AreEqual(cond1.VelocityX, UnitsConverter.ConvertToDefaultUnits(cond1.VelocityXUnit, 2.50000000000002));
            Assert.AreEqual(cond1.VelocityY, UnitsConverter.ConvertToDefaultUnits(cond1.VelocityYUnit, 1.5000000000012));
            Assert.AreEqual(cond1.VelocityZ, UnitsConverter.ConvertToDefaultUnits(cond1.VelocityZUnit, 3.3099999998136));
        }
    }
}
