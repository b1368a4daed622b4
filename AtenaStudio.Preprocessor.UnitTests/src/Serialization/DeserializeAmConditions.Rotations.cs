/*
 * Checks that rotation boundary conditions keep their settings after being loaded from XML,
 * written back out and loaded again. Each test writes a small project document into a
 * StringBuilder and sets the analysis type on the shared ProjectSettings singleton. It then hands
 * the text to DeserializeHelper.DeserializeSerializeDeserialize and reads the resulting objects
 * out of the DataCenter singleton by the ids used in its own XML. The first test covers an imposed
 * rotation tied to three time functions. The second covers the rotation constraint in its global,
 * inclined-plane and inclined-line forms, and the third a non-default displacement direction on a
 * constraint. Each test must finish loading before it reads DataCenter, because all results come
 * from shared singletons.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// Deserialization tests of conditions
    /// </summary>
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Test AmRotation
        /// </summary>
        [TestMethod]
        public void DeserializeAmRotation()
        {
            // The XML is assembled line by line, so element ids and the cross-reference lists
            // between sections must be kept consistent by hand when a line is added or removed.
            var p_xml = new StringBuilder();

            // The Data root holds the Geometry, BoundaryConditions, LoadCases, Functions and
            // Layers sections, and every reference between them is by numeric Id.
            p_xml.AppendLine("<Data>");
            p_xml.AppendLine("    <Geometry>");
            p_xml.AppendLine("      <Points>");
            // Points 1 to 4 form a 4 by 3 rectangle at z = 0. Each Curves list names the three
            // edges meeting at the point: point 1 lies on bottom edges 1 and 4 and on side edge 9.
            p_xml.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 0\" Curves=\"1, 4, 9\" />");
            p_xml.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 0, 0\" Curves=\"1, 2, 10\" />");
            p_xml.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"4, 3, 0\" Curves=\"2, 3, 11\" />");
            p_xml.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 3, 0\" Curves=\"3, 4, 12\" />");
            // Points 5 to 8 repeat the rectangle at z = 3 shifted by 2 in x, so the solid is a
            // slanted box. Point 5 at (2, 0, 3) is joined to point 1 at (0, 0, 0) by edge 9.
            p_xml.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 0, 3\" Curves=\"5, 8, 9\" />");
            p_xml.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"6, 0, 3\" Curves=\"5, 6, 10\" />");
            p_xml.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"6, 3, 3\" Curves=\"6, 7, 11\" />");
            p_xml.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"2, 3, 3\" Curves=\"7, 8, 12\" />");
            p_xml.AppendLine("      </Points>");
            p_xml.AppendLine("      <Curves>");
            // Edges 1 to 4 run around the bottom face and 5 to 8 around the top. Each Surfaces
            // list names the two faces sharing the edge: edge 1, from point 1 to 2, borders bottom
            // face 1 and side face 3.
            p_xml.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" />");
            p_xml.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 4\" />");
            p_xml.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" />");
            p_xml.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1, 6\" />");
            p_xml.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2, 3\" />");
            p_xml.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"2, 4\" />");
            p_xml.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
            p_xml.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"5\" Surfaces=\"2, 6\" />");
            // Edges 9 to 12 join each bottom point n to the top point n + 4.
            p_xml.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"3, 6\" />");
            p_xml.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"6\" Surfaces=\"3, 4\" />");
            p_xml.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"7\" Surfaces=\"4, 5\" />");
            p_xml.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"8\" Surfaces=\"5, 6\" />");
            p_xml.AppendLine("      </Curves>");
            p_xml.AppendLine("      <Surfaces>");
            // Face 1 is the bottom and carries condition 2, while face 4 carries condition 1.
            // These Conditions attributes mirror the GeometryIds of the two AmRotation elements,
            // so the link is written in both directions in the input.
            p_xml.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" Solids=\"1\" />");
            p_xml.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 8\" Solids=\"1\" />");
            p_xml.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 10, 5, 9\" Solids=\"1\" />");
            // Face 4 is bounded by edges 2, 11, 6 and 10, the side between points 2, 3, 7 and 6.
            p_xml.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 11, 6, 10\" Solids=\"1\" />");
            p_xml.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 12, 7, 11\" Solids=\"1\" />");
            p_xml.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 9, 8, 12\" Solids=\"1\" />");
            p_xml.AppendLine("      </Surfaces>");
            p_xml.AppendLine("      <Solids>");
            // One faceted solid is closed by all six faces, each of which lists Solids="1" back.
            p_xml.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6\" />");
            p_xml.AppendLine("      </Solids>");
            p_xml.AppendLine("    </Geometry>");
            p_xml.AppendLine("    <BoundaryConditions>");
            // Rotation 1 acts on surface 4 in load case 1. Each axis is switched on with a value
            // in degrees and a function id. FunctionX, FunctionY and FunctionZ refer to AmFunction
            // ids 1, 2 and 3 defined further down.
            p_xml.AppendLine("      <AmRotation Id=\"1\" Name=\"Rotation\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"1\" SubjectType=\"Surface\" GeometryIds=\"4\" ActivateX=\"True\" X=\"1.2\" UnitX=\"deg\" ActivateFunctionX=\"True\" FunctionX=\"1\" ActivateY=\"True\" Y=\"80.2140913183153\" UnitY=\"deg\" ActivateFunctionY=\"True\" FunctionY=\"2\" ActivateZ=\"True\" Z=\"85.9436692696235\" UnitZ=\"deg\" ActivateFunctionZ=\"True\" FunctionZ=\"3\" />");
            // Rotation 2 repeats rotation 1 on bottom face 1. Only condition 1 is asserted, so
            // this element only adds a second user of the same functions and load case.
            p_xml.AppendLine("      <AmRotation Id=\"2\" Name=\"Rotation (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"1\" SubjectType=\"Surface\" GeometryIds=\"1\" ActivateX=\"True\" X=\"1.2\" UnitX=\"deg\" ActivateFunctionX=\"True\" FunctionX=\"1\" ActivateY=\"True\" Y=\"80.2140913183153\" UnitY=\"deg\" ActivateFunctionY=\"True\" FunctionY=\"2\" ActivateZ=\"True\" Z=\"85.9436692696235\" UnitZ=\"deg\" ActivateFunctionZ=\"True\" FunctionZ=\"3\" />");
            p_xml.AppendLine("    </BoundaryConditions>");
            p_xml.AppendLine("    <LoadCases>");
            // The load case lists both conditions, matching the LoadCase attribute that each
            // rotation carries.
            p_xml.AppendLine("      <AmLoadCase Id=\"1\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2\" />");
            p_xml.AppendLine("    </LoadCases>");
            p_xml.AppendLine("    <Functions>");
            // All three functions share the same three points of steps against multiplier and
            // differ only in id and name. The asserts check the functions by id, not by their
            // series values.
            p_xml.AppendLine("      <AmFunction Id=\"1\" Name=\"1_Function_for_Rotation_X\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            p_xml.AppendLine("        <HorizontalSeries Name=\"Steps / Time\" MustBeMonotone=\"True\">0; 10; 20</HorizontalSeries>");
            p_xml.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.002; 0.003</VerticalSeries>");
            p_xml.AppendLine("      </AmFunction>");
            p_xml.AppendLine("      <AmFunction Id=\"2\" Name=\"1_Function_for_Rotation_Y\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            p_xml.AppendLine("        <HorizontalSeries Name=\"Steps / Time\" MustBeMonotone=\"True\">0; 10; 20</HorizontalSeries>");
            p_xml.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.002; 0.003</VerticalSeries>");
            p_xml.AppendLine("      </AmFunction>");
            p_xml.AppendLine("      <AmFunction Id=\"3\" Name=\"1_Function_for_Rotation_Z\" FunctionType=\"Total\" CanChangeFunctionType=\"True\" IsDefinedByListOfCoords=\"True\">");
            p_xml.AppendLine("        <HorizontalSeries Name=\"Steps / Time\" MustBeMonotone=\"True\">0; 10; 20</HorizontalSeries>");
            p_xml.AppendLine("        <VerticalSeries Name=\"Multiplier\" IsShown=\"True\" Color=\"#FFFF0000\" MustBeMonotone=\"False\">0; 0.002; 0.003</VerticalSeries>");
            p_xml.AppendLine("      </AmFunction>");
            p_xml.AppendLine("    </Functions>");
            p_xml.AppendLine("    <Layers>");
            // The single layer lists every point, curve, surface and solid, matching the Layer
            // attribute on each geometry element.
            p_xml.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Surfaces=\"1, 2, 3, 4, 5, 6\" Solids=\"1\" Color=\"#FF808080\" />");
            p_xml.AppendLine("    </Layers>");
            p_xml.AppendLine("  </Data>");

            // The analysis type lives on a shared singleton, so it is set here before loading
            // rather than left at whatever an earlier test chose.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // Everything asserted below is read from DataCenter.Instance, so it is the model state
            // this helper leaves behind.
            DeserializeHelper.DeserializeSerializeDeserialize(p_xml);

            // Runs the helper's geometry check on the loaded model before any condition is
            // inspected.
            DeserializeHelper.CheckGeometryValidity();

            // Conditions are looked up by the Id from the XML. The as cast yields null if id 1
            // holds another condition type, and the first assert would then stop with a
            // NullReferenceException instead of an assertion message.
            var p_rotation1 = DataCenter.Instance.AmConditions[1] as AmRotation;

            // The XML flags ActivateFunctionX, ActivateFunctionY and ActivateFunctionZ are
            // expected on ActivateFunction1, ActivateFunction2 and ActivateFunction3, so the
            // suffixes 1 to 3 stand for the X, Y and Z axes in that order.
            Assert.AreEqual(p_rotation1.ActivateFunction1, true);
            Assert.AreEqual(p_rotation1.ActivateFunction2, true);
            Assert.AreEqual(p_rotation1.ActivateFunction3, true);
            Assert.AreEqual(p_rotation1.ActivateRotationX, true);
            Assert.AreEqual(p_rotation1.ActivateRotationY, true);
            Assert.AreEqual(p_rotation1.ActivateRotationZ, true);
            // Function1 to Function3 must equal what AmFunctions holds under ids 1, 2 and 3, which
            // are the FunctionX, FunctionY and FunctionZ values in the XML.
            Assert.AreEqual(p_rotation1.Function1, DataCenter.Instance.AmFunctions[1]);
            Assert.AreEqual(p_rotation1.Function2, DataCenter.Instance.AmFunctions[2]);
            Assert.AreEqual(p_rotation1.Function3, DataCenter.Instance.AmFunctions[3]);
            // The link must also run backwards. Each function's ParentAmConditions has to contain
            // the rotation, yet no AmFunction element in the XML names its conditions, so loading
            // has to build this from the forward references.
            Assert.IsTrue(DataCenter.Instance.AmFunctions[1].ParentAmConditions.Contains(p_rotation1));
            Assert.IsTrue(DataCenter.Instance.AmFunctions[2].ParentAmConditions.Contains(p_rotation1));
            Assert.IsTrue(DataCenter.Instance.AmFunctions[3].ParentAmConditions.Contains(p_rotation1));
            // Units are expected back as the same strings that were written in the XML.
            Assert.AreEqual(p_rotation1.RotationXUnit, "deg");
            Assert.AreEqual(p_rotation1.RotationYUnit, "deg");
            Assert.AreEqual(p_rotation1.RotationZUnit, "deg");
            // Stored angles are compared with the XML numbers passed through
            // UnitsConverter.ConvertToDefaultUnits with the stored unit, so the test does not fix
            // what the default unit is. AreEqual on doubles is exact, so the converted value must
            // come out identical after the round trip.
            Assert.AreEqual(p_rotation1.RotationX, UnitsConverter.ConvertToDefaultUnits(p_rotation1.RotationXUnit, 1.2));
            Assert.AreEqual(p_rotation1.RotationY, UnitsConverter.ConvertToDefaultUnits(p_rotation1.RotationYUnit, 80.2140913183153));
            Assert.AreEqual(p_rotation1.RotationZ, UnitsConverter.ConvertToDefaultUnits(p_rotation1.RotationZUnit, 85.9436692696235));
        }

        /// <summary>
        /// Test AmRotationConstraint
        /// </summary>
        [TestMethod]
        public void DeserializeAmRotationConstraint()
        {
            // A planar surface bounded by three arcs carries rotation constraints in several
            // coordinate systems, mixed with two plain supports on its edges.
            var p_xml = new StringBuilder();

            p_xml.AppendLine("<Data>");
            p_xml.AppendLine("    <Geometry>");
            p_xml.AppendLine("      <Points>");
            // The three points lie in the plane z = 0, and each Curves list names the two arcs
            // meeting at that point.
            p_xml.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.1, -0.6, 0\" Curves=\"1, 3\" />");
            p_xml.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.6, 0.1, 0\" Curves=\"1, 2\" />");
            p_xml.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, -0.6, 0\" Curves=\"2, 3\" />");
            p_xml.AppendLine("      </Points>");
            p_xml.AppendLine("      <Curves>");
            // Each arc is given by a radius, a parameter domain starting at 0 and a local Plane.
            // The arcs run from point 1 to 2, 2 to 3 and 3 back to 1, closing the boundary of
            // surface 1. Arc 1 carries conditions 4 and 5, and arc 3 carries condition 6.
            p_xml.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Conditions=\"4, 5\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1\" Radius=\"1.09676107591707\" Domain=\"0, 4.29545854362471\">");
            // The Plane gives the arc's local frame. XAxis and YAxis here are perpendicular unit
            // vectors lying in the z = 0 plane.
            p_xml.AppendLine("          <Plane Origin=\"0.0222222222222224, -0.803174603174603, 0\" XAxis=\"0.98269149174225, 0.185249647927847, 0\" YAxis=\"0.185249647927847, -0.98269149174225, 0\" />");
            p_xml.AppendLine("        </CircularArc>");
            p_xml.AppendLine("        <CircularArc Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1\" Radius=\"0.607242118026627\" Domain=\"0, 4.831296299002\">");
            p_xml.AppendLine("          <Plane Origin=\"-0.00569620253164552, -0.0246835443037974, 0\" XAxis=\"-0.978693308362209, 0.205327563096225, 0\" YAxis=\"0.205327563096225, 0.978693308362209, 0\" />");
            p_xml.AppendLine("        </CircularArc>");
            p_xml.AppendLine("        <CircularArc Id=\"3\" Flag=\"1\" Conditions=\"6\" Layer=\"1\" S=\"3\" E=\"1\" Surfaces=\"1\" Radius=\"0.673145600891813\" Domain=\"0, 2.61560319022795\">");
            p_xml.AppendLine("          <Plane Origin=\"0.45, -0.425, 0\" XAxis=\"-0.96561575852067, -0.259973473447872, 0\" YAxis=\"0.259973473447872, -0.96561575852067, 0\" />");
            p_xml.AppendLine("        </CircularArc>");
            p_xml.AppendLine("      </Curves>");
            p_xml.AppendLine("      <Surfaces>");
            // The surface lists conditions 1, 2, 3 and 7, the surface-subject constraints below,
            // while conditions 4 to 6 sit on curves instead.
            p_xml.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" Conditions=\"1, 2, 3, 7\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3\" />");
            p_xml.AppendLine("      </Surfaces>");
            p_xml.AppendLine("    </Geometry>");
            p_xml.AppendLine("    <BoundaryConditions>");
            // Condition 1 uses the global system and switches on all three rotation axes.
            p_xml.AppendLine("      <AmRotationConstraint Id=\"1\" Name=\"Rotation support\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Surface\" GeometryIds=\"1\" CoordinateSystem=\"Global\" ActivateX=\"True\" ActivateY=\"True\" ActivateZ=\"True\" />");
            // Condition 2 defines its inclined plane by a vector, so no F coefficients are
            // written.
            p_xml.AppendLine("      <AmRotationConstraint Id=\"2\" Name=\"Rotation support (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Surface\" GeometryIds=\"1\" CoordinateSystem=\"InclinedPlane\" DefinitionByVector=\"True\" Vector=\"0.1, 0.2, 0.3\" />");
            // Condition 3 uses the same plane type with DefinitionByVector set to False, giving F1
            // to F3 coefficients and no Vector attribute. The asserts check that both forms come
            // back intact.
            p_xml.AppendLine("      <AmRotationConstraint Id=\"3\" Name=\"Rotation support (3)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Surface\" GeometryIds=\"1\" CoordinateSystem=\"InclinedPlane\" DefinitionByVector=\"False\" F1Coefficient=\"1.1\" F2Coefficient=\"2.2\" F3Coefficient=\"1\" />");
            // Condition 4 has a curve subject, arc 1, and uses an inclined line defined by a
            // vector.
            p_xml.AppendLine("      <AmRotationConstraint Id=\"4\" Name=\"Rotation support (4)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Curve\" GeometryIds=\"1\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"True\" Vector=\"0.12, 0.2, 0.23\" />");
            // Conditions 5 and 6 are plain AmConstraint elements placed among the rotation
            // constraints. They are not asserted, but they share the id sequence and arc 1's
            // condition list with the rotation constraints.
            p_xml.AppendLine("      <AmConstraint Id=\"5\" Name=\"Support\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Curve\" GeometryIds=\"1\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"False\" F1Coefficient=\"1.1\" F2Coefficient=\"2.2\" F3Coefficient=\"1\" />");
            p_xml.AppendLine("      <AmConstraint Id=\"6\" Name=\"Support (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Curve\" GeometryIds=\"3\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"False\" F1Coefficient=\"1.1\" F2Coefficient=\"2.2\" F3Coefficient=\"1\" />");
            // Condition 7 pairs a surface subject with an inclined line given by coefficients. Its
            // values differ from condition 3's, so coefficients read from the wrong condition
            // would fail the check.
            p_xml.AppendLine("      <AmRotationConstraint Id=\"7\" Name=\"Rotation support (5)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"2\" SubjectType=\"Surface\" GeometryIds=\"1\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"False\" F1Coefficient=\"2.2\" F2Coefficient=\"1\" F3Coefficient=\"3.3\" />");
            p_xml.AppendLine("    </BoundaryConditions>");
            p_xml.AppendLine("    <LoadCases>");
            p_xml.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            // Only load case 2 lists conditions, all seven of them, matching their LoadCase
            // attribute. Load cases 1 and 3 have none.
            p_xml.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" Conditions=\"1, 2, 3, 4, 5, 6, 7\" />");
            p_xml.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            p_xml.AppendLine("    </LoadCases>");
            p_xml.AppendLine("    <SolutionParameters>");
            // Two solver parameter sets are included, and nothing below checks them. The second
            // adds an ArcLength block next to its General block.
            p_xml.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            p_xml.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            p_xml.AppendLine("      </AmParameters>");
            p_xml.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            p_xml.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            p_xml.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            p_xml.AppendLine("      </AmParameters>");
            p_xml.AppendLine("    </SolutionParameters>");
            p_xml.AppendLine("    <Layers>");
            // The layer lists the three points, three arcs and the surface, matching their Layer
            // attribute.
            p_xml.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3\" Curves=\"1, 2, 3\" Surfaces=\"1\" Color=\"#FF008000\" />");
            p_xml.AppendLine("    </Layers>");
            p_xml.AppendLine("  </Data>");

            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            DeserializeHelper.DeserializeSerializeDeserialize(p_xml);

            DeserializeHelper.CheckGeometryValidity();

            // Each condition is fetched by id and cast with as. Ids 5 and 6 are skipped because
            // they hold AmConstraint objects, for which this cast would yield null.
            var p_rotation1 = DataCenter.Instance.AmConditions[1] as AmRotationConstraint;

            Assert.AreEqual(p_rotation1.CoordinateSystem, BcCoordinateSystem.Global);
            Assert.AreEqual(p_rotation1.ActivateRotationConstraintX, true);
            Assert.AreEqual(p_rotation1.ActivateRotationConstraintY, true);
            Assert.AreEqual(p_rotation1.ActivateRotationConstraintZ, true);

            var p_rotation2 = DataCenter.Instance.AmConditions[2] as AmRotationConstraint;

            Assert.AreEqual(p_rotation2.CoordinateSystem, BcCoordinateSystem.InclinedPlane);
            Assert.AreEqual(p_rotation2.DefinitionByVector, true);
            // Because DefinitionByVector is true, Vector is checked with == against a new
            // CcVector3d built from the XML components.
            Assert.IsTrue(p_rotation2.Vector == new CcVector3d(0.1, 0.2, 0.3));

            var p_rotation3 = DataCenter.Instance.AmConditions[3] as AmRotationConstraint;

            Assert.AreEqual(p_rotation3.CoordinateSystem, BcCoordinateSystem.InclinedPlane);
            Assert.AreEqual(p_rotation3.DefinitionByVector, false);
            // The coefficients are compared as exact doubles with the XML literals, so writing and
            // re-reading must reproduce 1.1 and 2.2 exactly.
            Assert.AreEqual(p_rotation3.F1Coefficient, 1.1);
            Assert.AreEqual(p_rotation3.F2Coefficient, 2.2);
            Assert.AreEqual(p_rotation3.F3Coefficient, 1);

            // Condition 4 checks the vector form of the inclined-line system on a curve subject.
            var p_rotation4 = DataCenter.Instance.AmConditions[4] as AmRotationConstraint;

            Assert.AreEqual(p_rotation4.CoordinateSystem, BcCoordinateSystem.InclinedLine);
            Assert.AreEqual(p_rotation4.DefinitionByVector, true);
            Assert.IsTrue(p_rotation4.Vector == new CcVector3d(0.12, 0.2, 0.23));

            // Condition 7 checks the coefficient form of the inclined-line system. Its values 2.2,
            // 1 and 3.3 differ from condition 3's 1.1, 2.2 and 1, so a mix-up between the two
            // would fail here.
            var p_rotation7 = DataCenter.Instance.AmConditions[7] as AmRotationConstraint;

            Assert.AreEqual(p_rotation7.CoordinateSystem, BcCoordinateSystem.InclinedLine);
            Assert.AreEqual(p_rotation7.DefinitionByVector, false);
            Assert.AreEqual(p_rotation7.F1Coefficient, 2.2);
            Assert.AreEqual(p_rotation7.F2Coefficient, 1);
            Assert.AreEqual(p_rotation7.F3Coefficient, 3.3);
        }

        /// <summary>
        /// An inclined rotation constraint keeps a displacement direction other than the default
        /// ux through save and reload.
        /// </summary>
        [TestMethod]
        public void AmRotationConstraintKeepsDisplacementDirection()
        {
            // A minimal document holds one point with one rotation constraint, just enough to
            // carry a DisplacementDirection through the round trip.
            var xml = new StringBuilder();
            xml.AppendLine("<Data>");
            xml.AppendLine("  <Geometry><Points><Point Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" XYZ=\"0, 0, 0\" /></Points></Geometry>");
            // DisplacementDirection is set to uz. The constraint sits on point 1 in load case 1,
            // matching the Conditions attribute on the point and the list in the load case.
            xml.AppendLine("  <BoundaryConditions><AmRotationConstraint Id=\"1\" Name=\"Rotation support\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"1\" SubjectType=\"Point\" GeometryIds=\"1\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"False\" F1Coefficient=\"1\" F2Coefficient=\"2\" F3Coefficient=\"3\" DisplacementDirection=\"uz\" /></BoundaryConditions>");
            xml.AppendLine("  <LoadCases><AmLoadCase Id=\"1\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" Conditions=\"1\" /></LoadCases>");
            xml.AppendLine("  <Layers><Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1\" Color=\"#FF008000\" /></Layers>");
            xml.AppendLine("</Data>");

            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // Unlike the other two tests, no geometry check follows, and only the constraint's
            // direction is inspected.
            DeserializeHelper.DeserializeSerializeDeserialize(xml);

            var rotationConstraint = DataCenter.Instance.AmConditions[1] as AmRotationConstraint;
            // The expected value is the RotationDisplacementDirection member with the same name as
            // the XML text uz, so the attribute string must map to that member after reloading.
            Assert.AreEqual(AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions.RotationDisplacementDirection.uz, rotationConstraint.DisplacementDirection);
        }
    }
}
