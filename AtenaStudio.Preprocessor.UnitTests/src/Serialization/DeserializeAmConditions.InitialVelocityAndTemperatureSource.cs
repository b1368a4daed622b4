/*
 * Tests that analytic-model conditions come out of project XML with their values and links intact.
 * Each test builds an XML project by hand in a StringBuilder and sets the analysis type on the
 * shared ProjectSettings singleton. It then passes the text to
 * DeserializeHelper.DeserializeSerializeDeserialize, runs the geometry check, and reads condition
 * Id 1 back from the DataCenter singleton. Expected numbers are not written as literals: they are
 * computed by UnitsConverter.ConvertToDefaultUnits from the unit string stored on the object. A
 * pass therefore means the unit text is kept as written and the number is held after conversion
 * with that unit.
 */
using System.Linq;
using System.Text;

using Microsoft.VisualStudio.TestTools.UnitTesting;

using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Gives each velocity component a different unit (m/min, m/sec, km/hour), so a conversion
        /// applied to the wrong axis, or skipped on one axis, shows up as a failure on that axis
        /// alone.
        /// </summary>
        [TestMethod]
        public void DeserializeAmInitialVelocity()
        {
            // Geometry is two points joined by two NURBS curves that together bound one planar
            // surface. Every id a record names must exist elsewhere in the document: point Curves,
            // curve S/E and Surfaces, surface OuterBoundaryEdges and Conditions, and each Layer
            // attribute.
            StringBuilder testXml = new();
            testXml.AppendLine("<Data>");
            testXml.AppendLine("    <Geometry>");
            testXml.AppendLine("      <Points>");
            // Both points list curves 1 and 2 because each curve ends at both of them: curve 1
            // runs S=1 to E=2 and curve 2 runs S=2 to E=1, which closes the loop that bounds
            // surface 1.
            testXml.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"2.9, -1.2, 0\" Curves=\"1, 2\" />");
            testXml.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.8, -1.4, 0\" Curves=\"1, 2\" />");
            testXml.AppendLine("      </Points>");
            testXml.AppendLine("      <Curves>");
            // The sample points lie between the curve's end points and shape the curve. Curve 1
            // has three and curve 2 has four, so the reader must accept a different count per
            // curve.
            testXml.AppendLine("        <NurbsCurve Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Degree=\"3\" TangentRelativeLength=\"0.15\">");
            testXml.AppendLine("          <SamplePoints>");
            testXml.AppendLine("            <SamplePoint XYZ=\"1.1, -1.8, 0\" />");
            testXml.AppendLine("            <SamplePoint XYZ=\"1.7, 0.1, 0\" />");
            testXml.AppendLine("            <SamplePoint XYZ=\"0.3, 0, 0\" />");
            testXml.AppendLine("          </SamplePoints>");
            testXml.AppendLine("        </NurbsCurve>");
            testXml.AppendLine("        <NurbsCurve Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1\" Degree=\"3\" TangentRelativeLength=\"0.15\">");
            testXml.AppendLine("          <SamplePoints>");
            testXml.AppendLine("            <SamplePoint XYZ=\"0.6, -3, 0\" />");
            testXml.AppendLine("            <SamplePoint XYZ=\"2.1, -3.3, 0\" />");
            testXml.AppendLine("            <SamplePoint XYZ=\"3.4, -2, 0\" />");
            testXml.AppendLine("            <SamplePoint XYZ=\"3.5, -1, 0\" />");
            testXml.AppendLine("          </SamplePoints>");
            testXml.AppendLine("        </NurbsCurve>");
            testXml.AppendLine("      </Curves>");
            testXml.AppendLine("      <Surfaces>");
            // The surface names its edges in the order 2 then 1 and lists condition 1, which is
            // the condition's own GeometryIds="1" seen from the other side of the link.
            testXml.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 1\" />");
            testXml.AppendLine("      </Surfaces>");
            testXml.AppendLine("    </Geometry>");
            testXml.AppendLine("    <BoundaryConditions>");
            // The condition points to LoadCase 4, and load case 4 lists Conditions="1" in return.
            // X uses the unrounded literal 1.09999999999998. The assertion later converts the same
            // literal, so AreEqual's exact double comparison holds only if loading yields exactly
            // that converted value.
            testXml.AppendLine("      <AmInitialVelocity Id=\"1\" Name=\"Initial velocity\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"1\" ActivateX=\"True\" X=\"1.09999999999998\" UnitX=\"m/min\" ActivateY=\"True\" Y=\"0.17\" UnitY=\"m/sec\" ActivateZ=\"True\" Z=\"1.2\" UnitZ=\"km/hour\" />");
            testXml.AppendLine("    </BoundaryConditions>");
            testXml.AppendLine("    <LoadCases>");
            // Only load case 4 carries a Conditions list. Cases 1 to 3 have none and are not
            // touched by any assertion.
            testXml.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            testXml.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            testXml.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            testXml.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1\" />");
            testXml.AppendLine("    </LoadCases>");
            testXml.AppendLine("    <SolutionParameters>");
            // Two solver parameter sets are included. Neither is asserted on, so the test checks
            // only that they load without error alongside the condition.
            testXml.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            testXml.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            testXml.AppendLine("      </AmParameters>");
            testXml.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            testXml.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            testXml.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            testXml.AppendLine("      </AmParameters>");
            testXml.AppendLine("    </SolutionParameters>");
            testXml.AppendLine("    <Layers>");
            // This layer lists the ids of its points, curves and surface, matching the Layer="1"
            // on each geometry record.
            testXml.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2\" Curves=\"1, 2\" Surfaces=\"1\" Color=\"#FF008000\" />");
            testXml.AppendLine("    </Layers>");
            testXml.AppendLine("  </Data>");

            // Assigned before the helper runs because ProjectSettings.Instance is shared across
            // tests, and a value left by an earlier test would otherwise be in effect while this
            // document loads.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Dynamic;

            // After this call the loaded model sits in DataCenter.Instance, which is where the
            // lookups below read it.
            DeserializeHelper.DeserializeSerializeDeserialize(testXml);
            DeserializeHelper.CheckGeometryValidity();

            // The `as` cast gives null if the condition with key 1 is another type. The next
            // assertion would then throw a NullReferenceException rather than report a failed
            // comparison.
            AmInitialVelocity amInitialVelocity = DataCenter.Instance.AmConditions[1] as AmInitialVelocity;

            Assert.AreEqual(amInitialVelocity.ActivateInitialVelocityX, true);
            Assert.AreEqual(amInitialVelocity.InitialVelocityXUnit, "m/min");
            // The expected value is the literal 1.09999999999998 converted from "m/min", the unit
            // read back in the assertion above. If the unit string is wrong, that assertion fails
            // first and makes the cause clear.
            Assert.AreEqual(amInitialVelocity.InitialVelocityX, UnitsConverter.ConvertToDefaultUnits(amInitialVelocity.InitialVelocityXUnit, 1.09999999999998));
            Assert.AreEqual(amInitialVelocity.ActivateInitialVelocityY, true);
            Assert.AreEqual(amInitialVelocity.InitialVelocityYUnit, "m/sec");
            Assert.AreEqual(amInitialVelocity.InitialVelocityY, UnitsConverter.ConvertToDefaultUnits(amInitialVelocity.InitialVelocityYUnit, 0.17));
            Assert.AreEqual(amInitialVelocity.ActivateInitialVelocityZ, true);
            Assert.AreEqual(amInitialVelocity.InitialVelocityZUnit, "km/hour");
            Assert.AreEqual(amInitialVelocity.InitialVelocityZ, UnitsConverter.ConvertToDefaultUnits(amInitialVelocity.InitialVelocityZUnit, 1.2));
        }

        /// <summary>
        /// Checks a scalar source value with its unit, plus the two-way link between the condition
        /// and the time function it activates.
        /// </summary>
        [TestMethod]
        public void DeserializeAmInternalTemperatureSource()
        {
            // Geometry here is two circular arcs with the same origin and radius, each spanning 0
            // to pi, which together make a full circle. Check of the numbers: from origin (0.5,
            // -0.1) to point 1 (0.1, -1.4) the offset is (-0.4, -1.3), and sqrt(0.16 + 1.69) =
            // sqrt(1.85) ≈ 1.36014705087354. Point 2 sits at the opposite offset (0.4, 1.3).
            StringBuilder testXml = new();
            testXml.AppendLine(" <Data>");
            testXml.AppendLine("  <Geometry>");
            testXml.AppendLine("    <Points>");
            testXml.AppendLine("      <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0.1, -1.4, 0\" Curves=\"1, 2\" />");
            testXml.AppendLine("      <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.9, 1.2, 0\" Curves=\"1, 2\" />");
            testXml.AppendLine("    </Points>");
            testXml.AppendLine("    <Curves>");
            testXml.AppendLine("      <CircularArc Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Radius=\"1.36014705087354\" Domain=\"0, 3.14159265358979\">");
            // The XAxis is the unit offset toward the arc's start point: (-0.4, -1.3) /
            // 1.36014705087354 ≈ (-0.294, -0.956), which points at point 1. Arc 2 below negates
            // both axes, so it starts at point 2.
            testXml.AppendLine("        <Plane Origin=\"0.5, -0.1, 0\" XAxis=\"-0.294085848837523, -0.95577900872195, 0\" YAxis=\"-0.95577900872195, 0.294085848837523, 0\" />");
            testXml.AppendLine("      </CircularArc>");
            testXml.AppendLine("      <CircularArc Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1\" Radius=\"1.36014705087354\" Domain=\"0, 3.14159265358979\">");
            testXml.AppendLine("        <Plane Origin=\"0.5, -0.1, 0\" XAxis=\"0.294085848837523, 0.95577900872195, 0\" YAxis=\"0.95577900872195, -0.294085848837523, 0\" />");
            testXml.AppendLine("      </CircularArc>");
            testXml.AppendLine("    </Curves>");
            testXml.AppendLine("    <Surfaces>");
            // The surface is bounded by arcs 1 and 2 and carries condition 1, matching the
            // condition's GeometryIds="1".
            testXml.AppendLine("      <PlanarSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2\" Conditions=\"1\" />");
            testXml.AppendLine("    </Surfaces>");
            testXml.AppendLine("  </Geometry>");
            testXml.AppendLine("  <BoundaryConditions>");
            // The source value 1E-07 is given in J/mm^3/sec. ActivateFunction="True" with
            // Function="1" ties the condition to AmFunction Id 1 in the Functions section, and the
            // last two assertions check that link in both directions.
            testXml.AppendLine("    <AmInternalTemperatureSource Id=\"1\" Name=\"Internal temperature source\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Surface\" GeometryIds=\"1\" CanAssignOnlyToSelection=\"False\" InternalTemperatureSource=\"1E-07\" Unit=\"J/mm^3/sec\" ActivateFunction=\"True\" Function=\"1\" />");
            testXml.AppendLine("  </BoundaryConditions>");
            testXml.AppendLine("  <LoadCases>");
            // Unlike the first test, load case 4 is the only load case. The condition's
            // LoadCase="4" resolves to it, and its Conditions="1" points back.
            testXml.AppendLine("    <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"True\" Color=\"#FF00FFFF\" Conditions=\"1\" />");
            testXml.AppendLine("  </LoadCases>");
            testXml.AppendLine("  <SolutionParameters>");
            // These parameter sets also carry LineSearch, ConditionalBreakCriteria and Others
            // blocks. None of these are asserted on, so they only need to load without error.
            testXml.AppendLine("    <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"True\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            testXml.AppendLine("      <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            testXml.AppendLine("      <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            testXml.AppendLine("      <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            testXml.AppendLine("      <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            testXml.AppendLine("      <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationSearchRange=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            testXml.AppendLine("    </AmParameters>");
            testXml.AppendLine("    <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"True\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            testXml.AppendLine("      <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            testXml.AppendLine("      <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            testXml.AppendLine("      <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            testXml.AppendLine("      <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            testXml.AppendLine("      <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationSearchRange=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            testXml.AppendLine("    </AmParameters>");
            testXml.AppendLine("  </SolutionParameters>");
            testXml.AppendLine("  <Functions>");
            // The function is given as a list of coordinates. The horizontal Time series and the
            // vertical Multiplier series are both "0; 1", with values separated by semicolons, so
            // the two series pair up as (0, 0) and (1, 1).
            testXml.AppendLine("    <AmFunction Id=\"1\" Name=\"1_Function_for_Internal_Temperature_Source\" FunctionType=\"Incremental\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\" EquationSamplesCount=\"10\">");
            testXml.AppendLine("      <HorizontalSeries Name=\"Time\" MustBeMonotone=\"True\">0; 1</HorizontalSeries>");
            testXml.AppendLine("      <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            testXml.AppendLine("    </AmFunction>");
            testXml.AppendLine("  </Functions>");
            testXml.AppendLine("  <Layers>");
            // This layer lists no entity ids, unlike the first test's layer. The geometry records
            // still name Layer="1", so the document gives the membership from the entity side
            // only.
            testXml.AppendLine("    <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsExpanded=\"True\" IsTransparent=\"False\" Color=\"#FFBDB76B\" IsActive=\"True\" />");
            testXml.AppendLine("  </Layers>");
            testXml.AppendLine("</Data>");

            // Set to Transport for the same reason as in the first test: the singleton keeps
            // whatever value was assigned last.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;

            DeserializeHelper.DeserializeSerializeDeserialize(testXml);
            DeserializeHelper.CheckGeometryValidity();

            // Looked up by key 1, the condition's Id. The cast gives null if that entry is not an
            // AmInternalTemperatureSource.
            AmInternalTemperatureSource amInternalTemperatureSource = DataCenter.Instance.AmConditions[1] as AmInternalTemperatureSource;

            Assert.AreEqual(amInternalTemperatureSource.InternalTemperatureSourceUnit, "J/mm^3/sec");
            // The expected value is 1E-7 converted from "J/mm^3/sec", the unit string read back in
            // the assertion above.
            Assert.AreEqual(amInternalTemperatureSource.InternalTemperatureSource, UnitsConverter.ConvertToDefaultUnits(amInternalTemperatureSource.InternalTemperatureSourceUnit, 1E-7));
            // Checks the forward link: Function1 on the condition is compared with the entry
            // stored under key 1 in DataCenter.Instance.AmFunctions.
            Assert.AreEqual(amInternalTemperatureSource.Function1, DataCenter.Instance.AmFunctions[1]);
            // Checks the back link: the function's first ParentAmConditions entry must be this
            // condition. First() throws InvalidOperationException on an empty sequence, so an
            // unset back link makes the test error out instead of failing the comparison.
            Assert.AreEqual(DataCenter.Instance.AmFunctions[1].ParentAmConditions.First(), amInternalTemperatureSource);
        }
    }
}
