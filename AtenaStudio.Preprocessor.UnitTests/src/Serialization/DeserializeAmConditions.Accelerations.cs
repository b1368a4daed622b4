/*
 * Builds a small project as XML text in memory, loads it through the helper's
 * deserialize-serialize-deserialize pass, and then checks the shared DataCenter singleton that the
 * pass fills. The geometry, load cases, solution parameters, function and layer make a complete
 * document. The acceleration conditions, their load case and their function refer to each other by
 * Id. The assertions check that these Id links become object references in both directions, and
 * that acceleration values come back converted into default units.
 */
using System;
using System.Linq;
using System.Text;

using Microsoft.VisualStudio.TestTools.UnitTesting;

using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Only the second acceleration (Id 4) is checked field by field; the first one counts
        /// toward the type count and the load case membership.
        /// </summary>
        [TestMethod]
        public void DeserializeAmAccelerations()
        {
            // Arrange
            StringBuilder sb = new StringBuilder();
            // The text has no XML declaration and starts directly at the Data root; elements refer
            // to each other by Id, so an Id changed in one place must be changed everywhere it is
            // referenced.
            sb.AppendLine(" <Data>");
            sb.AppendLine("    <Geometry>");
            sb.AppendLine("      <Points>");
            // Point 1 lists Conditions="4", and acceleration Id 4 names GeometryIds="1"; the link
            // is written from both sides, and point 4 with condition 3 works the same way.
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Conditions=\"4\" Layer=\"1\" XYZ=\"0.4, -1.9, 0\" Curves=\"1, 2, 5\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"2.2, -0.4, 0\" Curves=\"1, 2, 6\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"2.2, -0.4, 0.8\" Curves=\"3, 4, 6\" />");
            // The X coordinate is 0.399999999999999, not the 0.4 of point 1, so line segment 5
            // from point 1 to point 4 is not exactly vertical by value.
            sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Conditions=\"3\" Layer=\"1\" XYZ=\"0.399999999999999, -1.9, 0.8\" Curves=\"3, 4, 5\" />");
            sb.AppendLine("      </Points>");
            sb.AppendLine("      <Curves>");
            // Arcs 1 and 2 run between points 1 and 2 at z = 0 and close the base outline; arcs 3
            // and 4 repeat them at z = 0.8 with the same radii, domains and axes.
            sb.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 4\" Radius=\"1.17353486487331\" Domain=\"0, 3.25829849729208\">");
            sb.AppendLine("          <Plane Origin=\"1.34381443298969, -1.20257731958763, 0\" XAxis=\"-0.804249163139757, -0.594292254357232, 0\" YAxis=\"0.594292254357232, -0.804249163139757, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"1\" Surfaces=\"1, 3\" Radius=\"1.67013259104527\" Domain=\"0, 4.72828689672702\">");
            sb.AppendLine("          <Plane Origin=\"0.537980769230769, -0.235576923076923, 0\" XAxis=\"0.995142086131638, -0.0984491158394622, 0\" YAxis=\"0.0984491158394622, 0.995142086131638, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("        <CircularArc Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"2, 3\" Radius=\"1.67013259104527\" Domain=\"0, 4.72828689672702\">");
            sb.AppendLine("          <Plane Origin=\"0.537980769230769, -0.235576923076923, 0.8\" XAxis=\"0.995142086131638, -0.0984491158394622, 0\" YAxis=\"0.0984491158394622, 0.995142086131638, 0\" />");
            sb.AppendLine("        </CircularArc>");
            sb.AppendLine("        <CircularArc Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"3\" Surfaces=\"2, 4\" Radius=\"1.17353486487331\" Domain=\"0, 3.25829849729208\">");
            sb.AppendLine("          <Plane Origin=\"1.34381443298969, -1.20257731958763, 0.8\" XAxis=\"-0.804249163139757, -0.594292254357232, 0\" YAxis=\"0.594292254357232, -0.804249163139757, 0\" />");
            sb.AppendLine("        </CircularArc>");
            // The two segments join the bottom and top points and, with the arcs, bound the ruled
            // side surfaces 3 and 4.
            sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"4\" Surfaces=\"3, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"3, 4\" />");
            sb.AppendLine("      </Curves>");
            sb.AppendLine("      <Surfaces>");
            // Surface 1 is the base outline from arcs 2 and 1, and the solid below extrudes it by
            // the vector 0, 0, 0.8.
            sb.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 1\" Solids=\"1\" />");
            sb.AppendLine("        <PlanarSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 4\" Solids=\"1\" />");
            sb.AppendLine("        <RuledSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 5, 3, 6\" Solids=\"1\" />");
            sb.AppendLine("        <RuledSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 6, 4, 5\" Solids=\"1\" />");
            sb.AppendLine("      </Surfaces>");
            sb.AppendLine("      <Solids>");
            // Every surface lists Solids="1", and this solid lists all four surfaces back as
            // OuterSurfaces.
            sb.AppendLine("        <ExtrudedSolid Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4\" BaseSurface=\"1\" ExtrusionVector=\"0, 0, 0.8\" />");
            sb.AppendLine("      </Solids>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <BoundaryConditions>");
            // X is given in m/sec^2 and Z in km/sec^2, Y is switched off and has no value, and
            // only Z is driven by function 4.
            sb.AppendLine("      <AmAcceleration Id=\"3\" Name=\"MyAcceleration\" Flag=\"1\" Description=\"Opt. description\" AutomaticName=\"False\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"4\" ActivateX=\"True\" X=\"1.5\" UnitX=\"m/sec^2\" ActivateFunctionX=\"False\" ActivateY=\"False\" ActivateZ=\"True\" Z=\"0.0005\" UnitZ=\"km/sec^2\" ActivateFunctionZ=\"True\" FunctionZ=\"4\" />");
            // This element differs from the one above only in Id, Name and GeometryIds, so the
            // Name suffix " (2)" is data in the file and is checked as read.
            sb.AppendLine("      <AmAcceleration Id=\"4\" Name=\"MyAcceleration (2)\" Flag=\"1\" Description=\"Opt. description\" AutomaticName=\"False\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"1\" ActivateX=\"True\" X=\"1.5\" UnitX=\"m/sec^2\" ActivateFunctionX=\"False\" ActivateY=\"False\" ActivateZ=\"True\" Z=\"0.0005\" UnitZ=\"km/sec^2\" ActivateFunctionZ=\"True\" FunctionZ=\"4\" />");
            sb.AppendLine("    </BoundaryConditions>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            // Conditions="3, 4" lists both accelerations, each of which names LoadCase="4", so
            // membership is stated from both ends.
            sb.AppendLine("      <AmLoadCase Id=\"4\" Name=\"My General LC\" Flag=\"1\" Description=\"This is description&quot;&quot;!\" AutomaticName=\"False\" Multiplier=\"2\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"True\" Color=\"#FFFFA500\" Conditions=\"3, 4\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            // Load cases 1 to 3 and both solution parameter sets are not asserted individually;
            // only the load case count of 4 depends on them.
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Functions>");
            // Both accelerations point to this function through FunctionZ="4", and the assertions
            // near the end check the reference and its back-link.
            sb.AppendLine("      <AmFunction Id=\"4\" Name=\"3_Function_for_Acceleration_Z\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"False\" Equation=\"sin(x)\" EquationSamplesCount=\"20\" EquationFrom=\"0\" EquationTo=\"2*PI\">");
            sb.AppendLine("        <HorizontalSeries Name=\"x\" MustBeMonotone=\"False\">0; 1</HorizontalSeries>");
            sb.AppendLine("        <VerticalSeries Name=\"y\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 1</VerticalSeries>");
            sb.AppendLine("      </AmFunction>");
            sb.AppendLine("    </Functions>");
            sb.AppendLine("    <Layers>");
            // The single layer lists every point, curve, surface and solid Id defined above.
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4\" Curves=\"1, 2, 3, 4, 5, 6\" Surfaces=\"1, 2, 3, 4\" Solids=\"1\" Color=\"#FF008000\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");

            // This setting lives on a static singleton, so it applies to the deserialization below
            // and stays in place for any test that runs afterwards in the same process.
            Settings.ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Dynamic;

            // Act
            DeserializeHelper.DeserializeSerializeDeserialize(sb);

            // Assert
            DeserializeHelper.CheckGeometryValidity();
            // The count of 4 covers the three default-named load cases and the general one.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 4);
            // Only AmAcceleration instances are counted, so any other condition type in
            // AmConditions would not change this result.
            Assert.AreEqual(DataCenter.Instance.AmConditions.OfType<Data.AnalyticModel.AmAcceleration>().Count(), 2);
            Assert.AreEqual(DataCenter.Instance.AmFunctions.Count, 1);

            // AmLoadCases holds four entries, yet it is read with the key 4, so the indexer
            // selects by the Id attribute and not by position.
            var loadCase = DataCenter.Instance.AmLoadCases[4];
            Assert.AreEqual(loadCase.Name, "My General LC");
            Assert.IsFalse(loadCase.AutomaticName);
            // The XML holds the quotes as &quot; entities, and the parsed description must keep
            // them as two literal quote characters through the save and second load.
            Assert.AreEqual(loadCase.Description, "This is description\"\"!");
            // Multiplier="2" in the XML has to come back as 2 and not the default of 1 that the
            // other load cases use.
            Assert.AreEqual(loadCase.Multiplier, 2);
            Assert.AreEqual(loadCase.LoadType, LoadType.General);
            Assert.AreEqual(loadCase.LoadCategory, LoadCategory.Undefined);
            Assert.IsTrue(loadCase.ApplyInAllSubsteps);
            // Both accelerations have to appear in the load case's AllConditions, which shows that
            // the Conditions="3, 4" list was resolved to condition objects.
            Assert.IsTrue(loadCase.AllConditions.Contains(DataCenter.Instance.AmConditions[3]));
            Assert.IsTrue(loadCase.AllConditions.Contains(DataCenter.Instance.AmConditions[4]));
        
            // If the loader created some other condition type for Id 4, the as cast gives null,
            // and the member reads below throw and fail the test.
            var condition = DataCenter.Instance.AmConditions[4] as Data.AnalyticModel.AmAcceleration;
            Assert.AreEqual(condition.Name, "MyAcceleration (2)");
            Assert.IsFalse(condition.AutomaticName);
            Assert.AreEqual(condition.Description, "Opt. description");
            Assert.AreEqual(((Data.AnalyticModel.AmCondition)condition).LoadCase, loadCase);
            Assert.AreEqual(((Data.AnalyticModel.AmCondition)condition).SubjectType, ConditionSubject.Point);
            // The assigned geometry is compared by == to point Id 1 from GmPoints, the Id named by
            // GeometryIds="1".
            Assert.IsTrue(((Data.AnalyticModel.AmCondition)condition).AssignedGeometry.First() == DataCenter.Instance.GmPoints[1]);
            Assert.AreEqual(condition.ActivateAccelerationX, true);
            Assert.AreEqual(condition.ActivateAccelerationY, false);
            Assert.AreEqual(condition.ActivateAccelerationZ, true);
            // The XML has ActivateFunctionX="False" and no ActivateFunctionY attribute at all, so
            // both the explicit value and the missing attribute have to produce false.
            Assert.AreEqual(condition.ActivateFunction1, false);
            Assert.AreEqual(condition.ActivateFunction2, false);
            Assert.AreEqual(condition.ActivateFunction3, true);
            // FunctionZ="4" has to resolve to the function object with Id 4 and land in the third
            // function slot.
            Assert.AreEqual(condition.Function3, DataCenter.Instance.AmFunctions[4]);
            // The function also keeps a back-reference to each condition that uses it, and this
            // checks that the back-reference was rebuilt after the round trip.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[4].ParentAmConditions.Contains(condition));
            // X and Y name no function, yet Function1 and Function2 are read for Id without a null
            // check, so unused slots hold an object whose Id is zero or negative.
            Assert.IsTrue(condition.Function1.Id <= 0);
            Assert.IsTrue(condition.Function2.Id <= 0);
            Assert.AreEqual(condition.AccelerationXUnit, "m/sec^2");
            // The expected value is computed with the same converter and the stored unit string
            // rather than with a written-out factor, so exact equality holds for any default unit.
            Assert.AreEqual(condition.AccelerationX, AtenaStudio.Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(condition.AccelerationXUnit, 1.5));
            Assert.AreEqual(condition.AccelerationZUnit, "km/sec^2");
            // The Z value keeps its own unit, km/sec^2, separate from the unit on X, so each axis
            // is converted with its own factor.
            Assert.AreEqual(condition.AccelerationZ, AtenaStudio.Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(condition.AccelerationZUnit, 0.0005));
        }
    }
}
