/*
 * Checks that analytic-model constraints survive being loaded from project XML, written out again
 * and loaded back. The test builds a small model as text: a six-sided prism swept by revolution,
 * eleven constraints, three load cases, two solver settings and one layer. Geometry and conditions
 * point at each other by Id both ways. A point, curve or surface lists the condition Ids that
 * refer to it in Conditions, and each AmConstraint names its targets in GeometryIds and its load
 * case in LoadCase. After the round trip, the assertions read the shared DataCenter.Instance
 * singleton and compare one point, one curve and one surface constraint field by field, along with
 * those links.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;

using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Runs as one linear script: build the XML, set the global analysis type, hand the text to
        /// DeserializeHelper, then assert on whatever DataCenter.Instance holds. No teardown is
        /// shown, so the singletons keep their state after the test ends.
        /// </summary>
        [TestMethod]
        public void DeserializeAmConstraints()
        {
            // The whole document is built line by line. A malformed element or a broken Id
            // reference shows up as a failure inside DeserializeHelper, not in the assertions
            // below.
            var sb = new StringBuilder();

            // The root is Data, with sections Geometry, BoundaryConditions, LoadCases,
            // SolutionParameters and Layers. The conditions refer to geometry, load cases and
            // layers by Id only, so each of those sections must stay consistent with the others.
            sb.AppendLine("  <Data>");
            sb.AppendLine("   <Geometry>");
            sb.AppendLine("     <Points>");
            // Each point's Curves attribute must match the curves that actually start or end at
            // it. For point 1 that is "1, 6, 19": segment 1 has S=1, segment 6 has E=1 and arc 19
            // has S=1.
            sb.AppendLine("       <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, -0.4, 0\" Curves=\"1, 6, 19\" />");
            // Points 2 to 5 carry Conditions 6, 5, 4 and 3. These are the back-references for
            // point constraints 6, 5, 4 and 3, whose GeometryIds are 2, 3, 4 and 5 respectively.
            sb.AppendLine("       <Point Id=\"2\" Flag=\"1\" Conditions=\"6\" Layer=\"1\" XYZ=\"1.5, -1.5, 0\" Curves=\"1, 2, 22\" />");
            sb.AppendLine("       <Point Id=\"3\" Flag=\"1\" Conditions=\"5\" Layer=\"1\" XYZ=\"1, -2, 0\" Curves=\"2, 3, 25\" />");
            sb.AppendLine("       <Point Id=\"4\" Flag=\"1\" Conditions=\"4\" Layer=\"1\" XYZ=\"0.6, -2.2, 0\" Curves=\"3, 4, 15\" />");
            sb.AppendLine("       <Point Id=\"5\" Flag=\"1\" Conditions=\"3\" Layer=\"1\" XYZ=\"-0.1, -1.4, 0\" Curves=\"4, 5, 13\" />");
            sb.AppendLine("       <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"0.6, -0.4, 0\" Curves=\"5, 6, 16\" />");
            sb.AppendLine("       <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"0.6, -2.54205126311824, 0.701295854593059\" Curves=\"7, 12, 15\" />");
            sb.AppendLine("       <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, -1.88281772375874, 1.15451891290271\" Curves=\"7, 8, 13\" />");
            sb.AppendLine("       <Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"0.6, -1.05877579955937, 1.72104773578978\" Curves=\"8, 9, 16\" />");
            sb.AppendLine("       <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, -1.05877579955937, 1.72104773578978\" Curves=\"9, 10, 19\" />");
            sb.AppendLine("       <Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"1.5, -1.96522191617868, 1.097866030614\" Curves=\"10, 11, 22\" />");
            sb.AppendLine("       <Point Id=\"12\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -2.37724287827836, 0.814601619170472\" Curves=\"11, 12, 25\" />");
            sb.AppendLine("     </Points>");
            sb.AppendLine("     <Curves>");
            // Segments 1 to 6 close a loop through points 1 to 6, with 6 ending back at 1, and
            // bound surface 1. Segments 7 to 12 do the same through points 7 to 12 for surface 2.
            sb.AppendLine("       <LineSegment Id=\"1\" Flag=\"1\" Conditions=\"9\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 6\" />");
            sb.AppendLine("       <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 7\" />");
            sb.AppendLine("       <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 8\" />");
            sb.AppendLine("       <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"1, 3\" />");
            sb.AppendLine("       <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"1, 4\" />");
            // Segment 6 carries Conditions="10". This is the back-reference for constraint 10
            // (GeometryIds="6"), which the assertions later check resolves to GmCurves[6].
            sb.AppendLine("       <LineSegment Id=\"6\" Flag=\"1\" Conditions=\"10\" Layer=\"1\" S=\"6\" E=\"1\" Surfaces=\"1, 5\" />");
            sb.AppendLine("       <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 3\" />");
            sb.AppendLine("       <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"9\" Surfaces=\"2, 4\" />");
            sb.AppendLine("       <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"10\" Surfaces=\"2, 5\" />");
            sb.AppendLine("       <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"11\" Surfaces=\"2, 6\" />");
            sb.AppendLine("       <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"12\" Surfaces=\"2, 7\" />");
            sb.AppendLine("       <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"7\" Surfaces=\"2, 8\" />");
            // The arc Ids are 13, 15, 16, 19, 22 and 25, so curve Ids are not contiguous. The
            // Layer element further down lists exactly these Ids, and lookups must go by Id, not
            // by position.
            sb.AppendLine("       <CircularArc Id=\"13\" Flag=\"1\" Conditions=\"7\" Layer=\"1\" S=\"5\" E=\"8\" Surfaces=\"3, 4\" Radius=\"2.1095023109729\" Domain=\"0, 0.602287346134964\">");
            // Each arc's Plane gives its origin and in-plane axes. Every origin has the same Y and
            // Z, -3.5 and -0.2, as the revolution axis position used by the surfaces and the
            // solid.
            sb.AppendLine("         <Plane Origin=\"-0.1, -3.5, -0.2\" XAxis=\"0, 0.995495472593952, 0.0948090926279955\" YAxis=\"0, -0.0948090926279955, 0.995495472593952\" />");
            sb.AppendLine("       </CircularArc>");
            sb.AppendLine("       <CircularArc Id=\"15\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"7\" Surfaces=\"3, 8\" Radius=\"1.31529464379659\" Domain=\"0, 0.602287346134964\">");
            sb.AppendLine("         <Plane Origin=\"0.6, -3.5, -0.2\" XAxis=\"0, 0.988371697650617, 0.152057184253941\" YAxis=\"0, -0.152057184253941, 0.988371697650617\" />");
            sb.AppendLine("       </CircularArc>");
            sb.AppendLine("       <CircularArc Id=\"16\" Flag=\"1\" Conditions=\"8\" Layer=\"1\" S=\"6\" E=\"9\" Surfaces=\"4, 5\" Radius=\"3.10644491340181\" Domain=\"0, 0.602287346134964\">");
            sb.AppendLine("         <Plane Origin=\"0.6, -3.5, -0.2\" XAxis=\"0, 0.997925308968458, 0.064382277997965\" YAxis=\"0, -0.064382277997965, 0.997925308968458\" />");
            sb.AppendLine("       </CircularArc>");
            sb.AppendLine("       <CircularArc Id=\"19\" Flag=\"1\" Conditions=\"11\" Layer=\"1\" S=\"1\" E=\"10\" Surfaces=\"5, 6\" Radius=\"3.10644491340181\" Domain=\"0, 0.602287346134964\">");
            sb.AppendLine("         <Plane Origin=\"1.5, -3.5, -0.2\" XAxis=\"0, 0.997925308968458, 0.064382277997965\" YAxis=\"0, -0.064382277997965, 0.997925308968458\" />");
            sb.AppendLine("       </CircularArc>");
            sb.AppendLine("       <CircularArc Id=\"22\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"11\" Surfaces=\"6, 7\" Radius=\"2.00997512422418\" Domain=\"0, 0.602287346134964\">");
            sb.AppendLine("         <Plane Origin=\"1.5, -3.5, -0.2\" XAxis=\"0, 0.995037190209989, 0.0995037190209989\" YAxis=\"0, -0.0995037190209989, 0.995037190209989\" />");
            sb.AppendLine("       </CircularArc>");
            sb.AppendLine("       <CircularArc Id=\"25\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"12\" Surfaces=\"7, 8\" Radius=\"1.51327459504216\" Domain=\"0, 0.602287346134964\">");
            sb.AppendLine("         <Plane Origin=\"1, -3.5, -0.2\" XAxis=\"0, 0.991227900682635, 0.132163720091018\" YAxis=\"0, -0.132163720091018, 0.991227900682635\" />");
            sb.AppendLine("       </CircularArc>");
            sb.AppendLine("     </Curves>");
            sb.AppendLine("     <Surfaces>");
            // Surface 1, the bottom hexagon, carries Conditions="13". This matches constraint 13
            // (GeometryIds="1"), which the assertions check resolves to GmSurfaces[1].
            sb.AppendLine("       <PolygonalSurface Id=\"1\" Flag=\"1\" Conditions=\"13\" Layer=\"1\" OuterBoundaryEdges=\"4, 5, 6, 1, 2, 3\" Solids=\"1\" />");
            sb.AppendLine("       <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"7, 8, 9, 10, 11, 12\" Solids=\"1\" />");
            // Each revolved surface is bounded by a bottom segment, an arc, the matching top
            // segment and a second arc. For surface 3 these are 4, 13, 7 and 15, its BaseCurve is
            // segment 4, and it sweeps by the same Angle about the same axis as the solid.
            sb.AppendLine("       <RevolvedSurface Id=\"3\" Flag=\"1\" Conditions=\"12\" Layer=\"1\" OuterBoundaryEdges=\"4, 13, 7, 15\" Solids=\"1\" BaseCurve=\"4\" AxisOfRevolution_Position=\"0, -3.5, -0.2\" AxisOfRevolution_Direction=\"1, 0, 0\" Angle=\"0.602287346134964\" />");
            sb.AppendLine("       <RevolvedSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 16, 8, 13\" Solids=\"1\" BaseCurve=\"5\" AxisOfRevolution_Position=\"0, -3.5, -0.2\" AxisOfRevolution_Direction=\"1, 0, 0\" Angle=\"0.602287346134964\" />");
            sb.AppendLine("       <RevolvedSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"6, 19, 9, 16\" Solids=\"1\" BaseCurve=\"6\" AxisOfRevolution_Position=\"0, -3.5, -0.2\" AxisOfRevolution_Direction=\"1, 0, 0\" Angle=\"0.602287346134964\" />");
            sb.AppendLine("       <RevolvedSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 22, 10, 19\" Solids=\"1\" BaseCurve=\"1\" AxisOfRevolution_Position=\"0, -3.5, -0.2\" AxisOfRevolution_Direction=\"1, 0, 0\" Angle=\"0.602287346134964\" />");
            sb.AppendLine("       <RevolvedSurface Id=\"7\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 25, 11, 22\" Solids=\"1\" BaseCurve=\"2\" AxisOfRevolution_Position=\"0, -3.5, -0.2\" AxisOfRevolution_Direction=\"1, 0, 0\" Angle=\"0.602287346134964\" />");
            sb.AppendLine("       <RevolvedSurface Id=\"8\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 15, 12, 25\" Solids=\"1\" BaseCurve=\"3\" AxisOfRevolution_Position=\"0, -3.5, -0.2\" AxisOfRevolution_Direction=\"1, 0, 0\" Angle=\"0.602287346134964\" />");
            sb.AppendLine("     </Surfaces>");
            sb.AppendLine("     <Solids>");
            // The single solid is surface 1 revolved about the X direction through (0, -3.5,
            // -0.2). Its OuterSurfaces lists all eight surfaces, and each of them names Solids="1"
            // in return.
            sb.AppendLine("       <RevolvedSolid Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6, 7, 8\" BaseSurface=\"1\" AxisOfRevolution_Position=\"0, -3.5, -0.2\" AxisOfRevolution_Direction=\"1, 0, 0\" Angle=\"0.602287346134964\" />");
            sb.AppendLine("     </Solids>");
            sb.AppendLine("   </Geometry>");
            sb.AppendLine("   <BoundaryConditions>");
            // The first four constraints are point supports in an inclined plane defined by a
            // vector. They differ only in Id, name suffix and the point in GeometryIds, with Ids 3
            // to 6 mapping to points 5, 4, 3 and 2.
            sb.AppendLine("     <AmConstraint Id=\"3\" Name=\"MySupport\" Flag=\"1\" Description=\"Optional description\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Point\" ConditionType=\"Constraint\" GeometryIds=\"5\" CoordinateSystem=\"InclinedPlane\" DefinitionByVector=\"True\" Vector=\"2, 0, 0\" />");
            sb.AppendLine("     <AmConstraint Id=\"4\" Name=\"MySupport (2)\" Flag=\"1\" Description=\"Optional description\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Point\" ConditionType=\"Constraint\" GeometryIds=\"4\" CoordinateSystem=\"InclinedPlane\" DefinitionByVector=\"True\" Vector=\"2, 0, 0\" />");
            sb.AppendLine("     <AmConstraint Id=\"5\" Name=\"MySupport (3)\" Flag=\"1\" Description=\"Optional description\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Point\" ConditionType=\"Constraint\" GeometryIds=\"3\" CoordinateSystem=\"InclinedPlane\" DefinitionByVector=\"True\" Vector=\"2, 0, 0\" />");
            sb.AppendLine("     <AmConstraint Id=\"6\" Name=\"MySupport (4)\" Flag=\"1\" Description=\"Optional description\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Point\" ConditionType=\"Constraint\" GeometryIds=\"2\" CoordinateSystem=\"InclinedPlane\" DefinitionByVector=\"True\" Vector=\"2, 0, 0\" />");
            // Constraint 7 has DefinitionByVector="False" yet still carries a Vector attribute,
            // while Ids 8 to 11 omit Vector. This exercises loading with the attribute both
            // present and absent when the coefficients F1 to F3 are used.
            sb.AppendLine("     <AmConstraint Id=\"7\" Name=\"MyCurveSupport\" Flag=\"1\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Curve\" ConditionType=\"Constraint\" GeometryIds=\"13\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"False\" Vector=\"1, 1, 1\" F1Coefficient=\"2\" F2Coefficient=\"1\" F3Coefficient=\"0.5\" />");
            sb.AppendLine("     <AmConstraint Id=\"8\" Name=\"MyCurveSupport (2)\" Flag=\"1\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Curve\" ConditionType=\"Constraint\" GeometryIds=\"16\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"False\" F1Coefficient=\"2\" F2Coefficient=\"1\" F3Coefficient=\"0.5\" />");
            sb.AppendLine("     <AmConstraint Id=\"9\" Name=\"MyCurveSupport (3)\" Flag=\"1\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Curve\" ConditionType=\"Constraint\" GeometryIds=\"1\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"False\" F1Coefficient=\"2\" F2Coefficient=\"1\" F3Coefficient=\"0.5\" />");
            sb.AppendLine("     <AmConstraint Id=\"10\" Name=\"MyCurveSupport (4)\" Flag=\"1\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Curve\" ConditionType=\"Constraint\" GeometryIds=\"6\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"False\" F1Coefficient=\"2\" F2Coefficient=\"1\" F3Coefficient=\"0.5\" />");
            sb.AppendLine("     <AmConstraint Id=\"11\" Name=\"MyCurveSupport (5)\" Flag=\"1\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Curve\" ConditionType=\"Constraint\" GeometryIds=\"19\" CoordinateSystem=\"InclinedLine\" DefinitionByVector=\"False\" F1Coefficient=\"2\" F2Coefficient=\"1\" F3Coefficient=\"0.5\" />");
            // The two surface supports use the Global system and give ActivateX, ActivateY and
            // ActivateZ in place of a vector or coefficients.
            sb.AppendLine("     <AmConstraint Id=\"12\" Name=\"MySurfaceSupport\" Flag=\"1\" Description=\"Surface description\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Surface\" ConditionType=\"Constraint\" GeometryIds=\"3\" CoordinateSystem=\"Global\" ActivateX=\"True\" ActivateY=\"True\" ActivateZ=\"True\" />");
            sb.AppendLine("     <AmConstraint Id=\"13\" Name=\"MySurfaceSupport (2)\" Flag=\"1\" Description=\"Surface description\" AutomaticName=\"False\" LoadCase=\"2\" SubjectType=\"Surface\" ConditionType=\"Constraint\" GeometryIds=\"1\" CoordinateSystem=\"Global\" ActivateX=\"True\" ActivateY=\"True\" ActivateZ=\"True\" />");
            sb.AppendLine("   </BoundaryConditions>");
            sb.AppendLine("   <LoadCases>");
            sb.AppendLine("     <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            // Load case 2 lists all eleven condition Ids, 3 to 13, in its Conditions attribute.
            // Each constraint also names LoadCase="2", so the link exists in both directions, and
            // the test asserts both sides.
            sb.AppendLine("     <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" Conditions=\"3,4,5,6,7,8,9,10,11,12,13\" />");
            sb.AppendLine("     <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("   </LoadCases>");
            sb.AppendLine("   <SolutionParameters>");
            // The solver parameters and the load cases without conditions are not asserted on.
            // They are here so the document has every section the loader reads.
            sb.AppendLine("     <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("       <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("     </AmParameters>");
            sb.AppendLine("     <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("       <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            // Only the Arc-Length parameter set has an ArcLength child element. The Newton-Raphson
            // set has General alone.
            sb.AppendLine("       <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("     </AmParameters>");
            sb.AppendLine("   </SolutionParameters>");
            sb.AppendLine("   <Layers>");
            // The layer lists every point, curve, surface and solid Id from the Geometry section.
            // This matches the Layer="1" attribute that each geometry element carries.
            sb.AppendLine("     <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 15, 16, 19, 22, 25\" Surfaces=\"1, 2, 3, 4, 5, 6, 7, 8\" Solids=\"1\" Color=\"#FF008000\" />");
            sb.AppendLine("   </Layers>");
            sb.AppendLine(" </Data>");

            // The shared ProjectSettings singleton is set before deserialization starts, so
            // anything on the load path that reads the analysis type sees Static. Because it is a
            // process-wide instance, the value also stays set after this test.
            Settings.ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;

            // Everything after this call reads DataCenter.Instance, so the helper must leave the
            // loaded model in that singleton.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            // Geometry validity is checked before any condition assertions, so a broken point,
            // curve or surface link fails here rather than as a confusing mismatch below.
            DeserializeHelper.CheckGeometryValidity();

            // Eleven follows from the Ids 3 through 13 inclusive. A lost or duplicated constraint
            // changes this count.
            Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 11);
            // Checking the count after OfType confirms that all eleven entries came back as
            // AmConstraint, not as some other condition type.
            Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmConstraint>().Count(), 11);

            // AmConditions is looked up by condition Id, not by position. Key 5 is the element
            // named "MySupport (3)", which would be the third entry, not the sixth, if the lookup
            // went by index.
            var MySupport3 = DataCenter.Instance.AmConditions[5] as AmConstraint;
            Assert.AreEqual(MySupport3.ConditionType, ConditionType.Constraint);
            Assert.AreEqual(MySupport3.Name, "MySupport (3)");
            Assert.AreEqual(MySupport3.Description, "Optional description");
            Assert.IsFalse(MySupport3.AutomaticName);
            // This and the next assertion check both directions of the load case link. The
            // condition must appear in load case 2's AllConditions, and its LoadCase must be that
            // same load case object.
            Assert.IsTrue(DataCenter.Instance.AmLoadCases[2].AllConditions.Contains(MySupport3));
            Assert.AreEqual(MySupport3.LoadCase, DataCenter.Instance.AmLoadCases[2]);
            Assert.AreEqual(MySupport3.SubjectType, ConditionSubject.Point);
            // Constraint 5 has GeometryIds="3", so its first assigned geometry must be the object
            // stored under Id 3 in GmPoints. That point lists Conditions="5" in the XML.
            Assert.AreEqual(MySupport3.AssignedGeometry.First(), DataCenter.Instance.GmPoints[3]);
            Assert.AreEqual(MySupport3.CoordinateSystem, BcCoordinateSystem.InclinedPlane);
            Assert.AreEqual(MySupport3.DefinitionByVector, true);
            // The vector is compared with the == operator of CcVector3d against (2, 0, 0), the
            // value in the Vector attribute, rather than with Assert.AreEqual.
            Assert.IsTrue(MySupport3.Vector == new CALMENO.GeometryLibrary.CcVector3d(2, 0, 0));

            // Key 10 is "MyCurveSupport (4)". Its GeometryIds="6" points at line segment 6, which
            // is a curve, even though the test covers arcs elsewhere.
            var MyCurveSupport4 = DataCenter.Instance.AmConditions[10] as AmConstraint;
            Assert.AreEqual(MyCurveSupport4.Name, "MyCurveSupport (4)");
            Assert.IsFalse(MyCurveSupport4.AutomaticName);
            Assert.IsTrue(DataCenter.Instance.AmLoadCases[2].AllConditions.Contains(MyCurveSupport4));
            Assert.AreEqual(MyCurveSupport4.LoadCase, DataCenter.Instance.AmLoadCases[2]);
            Assert.AreEqual(MyCurveSupport4.SubjectType, ConditionSubject.Curve);
            // GmCurves holds both line segments and circular arcs under one Id space, so Id 6
            // resolves to the segment from point 6 to point 1.
            Assert.AreEqual(MyCurveSupport4.AssignedGeometry.First(), DataCenter.Instance.GmCurves[6]);
            Assert.AreEqual(MyCurveSupport4.CoordinateSystem, BcCoordinateSystem.InclinedLine);
            Assert.AreEqual(MyCurveSupport4.DefinitionByVector, false);
            // With DefinitionByVector false, the coefficients 2, 1 and 0.5 from the XML are the
            // values expected to survive the round trip unchanged.
            Assert.AreEqual(MyCurveSupport4.F1Coefficient, 2);
            Assert.AreEqual(MyCurveSupport4.F2Coefficient, 1);
            Assert.AreEqual(MyCurveSupport4.F3Coefficient, 0.5);

            // Key 13 is the second surface support, which targets surface 1, the flat hexagon, not
            // a revolved surface.
            var MySurfaceSupport2 = DataCenter.Instance.AmConditions[13] as AmConstraint;
            Assert.AreEqual(MySurfaceSupport2.Name, "MySurfaceSupport (2)");
            Assert.IsFalse(MySurfaceSupport2.AutomaticName);
            Assert.AreEqual(MySurfaceSupport2.Description, "Surface description");
            Assert.IsTrue(DataCenter.Instance.AmLoadCases[2].AllConditions.Contains(MySurfaceSupport2));
            Assert.AreEqual(MySurfaceSupport2.LoadCase, DataCenter.Instance.AmLoadCases[2]);
            Assert.AreEqual(MySurfaceSupport2.SubjectType, ConditionSubject.Surface);
            // GeometryIds="1" must resolve through GmSurfaces, not GmPoints or GmCurves, even
            // though Id 1 also exists in both of those. This is why SubjectType is asserted as
            // Surface just above.
            Assert.AreEqual(MySurfaceSupport2.AssignedGeometry.First(), DataCenter.Instance.GmSurfaces[1]);
            Assert.AreEqual(MySurfaceSupport2.CoordinateSystem, BcCoordinateSystem.Global);
            // All three activation flags come from ActivateX, ActivateY and ActivateZ set to
            // "True" in the XML. The surface supports carry no vector or coefficient attributes
            // for these flags to be confused with.
            Assert.AreEqual(MySurfaceSupport2.ActivateConstraintX, true);
            Assert.AreEqual(MySurfaceSupport2.ActivateConstraintY, true);
            Assert.AreEqual(MySurfaceSupport2.ActivateConstraintZ, true);
        }
    }
}
