/*
 * Builds hand-written XML project documents and checks that an AmInitialStress condition and an
 * AmInitialTemperature condition survive DeserializeHelper.DeserializeSerializeDeserialize with
 * their flags, units, magnitudes and linear-array coefficients intact. Each test follows the same
 * order: build the XML, set ProjectSettings.Instance.AnalysisType, run the helper, call
 * CheckGeometryValidity, then read the resulting condition from DataCenter.Instance.AmConditions
 * and assert on it. Both singletons are shared process-wide state, so each test sets the analysis
 * type itself before loading instead of relying on what an earlier test left behind. Magnitudes
 * that carry a unit are compared against UnitsConverter.ConvertToDefaultUnits applied to the raw
 * XML number.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Text;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{

    public partial class DeserializeAmConditions
    {
        /// <summary>
        /// Loads a single extruded solid carrying one AmInitialStress, with all three stress
        /// components and all three linear arrays active, and checks every stress field of that
        /// condition.
        /// </summary>
        [TestMethod]
        public void DeserializeAmInitialStress()
        {
            // The document is assembled line by line in a StringBuilder and handed to the helper
            // as is, so attribute names and quoting must match what the deserializer reads.
            StringBuilder xmlCode = new StringBuilder();
            xmlCode.AppendLine("<Data>");
            xmlCode.AppendLine("    <Geometry>");
            xmlCode.AppendLine("      <Points>");
            // Points 1 to 8 form the bottom ring at z = 0, and points 9 to 16 form the top ring,
            // each offset by the extrusion vector; for example point 2 (0.9, -2.3, 0) plus (0,
            // 0.4, 1.1) gives point 9 (0.9, -1.9, 1.1). Each point's Curves attribute lists the
            // segments that start or end at it, so point 1 names segments 1, 8 and 24.
            xmlCode.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.6, -1.8, 0\" Curves=\"1, 8, 24\" />");
            xmlCode.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"0.9, -2.3, 0\" Curves=\"1, 2, 18\" />");
            xmlCode.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"1.2, -1.6, 0\" Curves=\"2, 3, 17\" />");
            xmlCode.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0.4, -1.9, 0\" Curves=\"3, 4, 19\" />");
            xmlCode.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"1.1, -1.2, 0\" Curves=\"4, 5, 20\" />");
            xmlCode.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, -1, 0\" Curves=\"5, 6, 21\" />");
            xmlCode.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"1.4, -1.4, 0\" Curves=\"6, 7, 22\" />");
            xmlCode.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"2.2, -1.6, 0\" Curves=\"7, 8, 23\" />");
            xmlCode.AppendLine("        <Point Id=\"9\" Flag=\"1\" Layer=\"1\" XYZ=\"0.9, -1.9, 1.1\" Curves=\"9, 16, 18\" />");
            xmlCode.AppendLine("        <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"1.2, -1.2, 1.1\" Curves=\"9, 10, 17\" />");
            xmlCode.AppendLine("        <Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"0.4, -1.5, 1.1\" Curves=\"10, 11, 19\" />");
            xmlCode.AppendLine("        <Point Id=\"12\" Flag=\"1\" Layer=\"1\" XYZ=\"1.1, -0.8, 1.1\" Curves=\"11, 12, 20\" />");
            xmlCode.AppendLine("        <Point Id=\"13\" Flag=\"1\" Layer=\"1\" XYZ=\"2.1, -0.6, 1.1\" Curves=\"12, 13, 21\" />");
            xmlCode.AppendLine("        <Point Id=\"14\" Flag=\"1\" Layer=\"1\" XYZ=\"1.4, -1, 1.1\" Curves=\"13, 14, 22\" />");
            xmlCode.AppendLine("        <Point Id=\"15\" Flag=\"1\" Layer=\"1\" XYZ=\"2.2, -1.2, 1.1\" Curves=\"14, 15, 23\" />");
            xmlCode.AppendLine("        <Point Id=\"16\" Flag=\"1\" Layer=\"1\" XYZ=\"1.6, -1.4, 1.1\" Curves=\"15, 16, 24\" />");
            xmlCode.AppendLine("      </Points>");
            xmlCode.AppendLine("      <Curves>");
            // Segments 1 to 8 close the bottom ring (8 runs back to point 1), segments 9 to 16
            // close the top ring, and segments 17 to 24 are the vertical edges joining each bottom
            // point to its offset copy. Each segment's Surfaces attribute names the two faces that
            // share it.
            xmlCode.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 10\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 3\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 4\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"1, 5\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"1, 6\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"1, 7\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"1, 8\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"1\" Surfaces=\"1, 9\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"9\" E=\"10\" Surfaces=\"2, 3\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"11\" Surfaces=\"2, 4\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"12\" Surfaces=\"2, 5\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"12\" E=\"13\" Surfaces=\"2, 6\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"13\" Flag=\"1\" Layer=\"1\" S=\"13\" E=\"14\" Surfaces=\"2, 7\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"14\" Flag=\"1\" Layer=\"1\" S=\"14\" E=\"15\" Surfaces=\"2, 8\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"15\" Flag=\"1\" Layer=\"1\" S=\"15\" E=\"16\" Surfaces=\"2, 9\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"16\" Flag=\"1\" Layer=\"1\" S=\"16\" E=\"9\" Surfaces=\"2, 10\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"17\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"10\" Surfaces=\"3, 4\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"18\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"9\" Surfaces=\"3, 10\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"19\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"11\" Surfaces=\"4, 5\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"20\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"12\" Surfaces=\"5, 6\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"21\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"13\" Surfaces=\"6, 7\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"22\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"14\" Surfaces=\"7, 8\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"23\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"15\" Surfaces=\"8, 9\" />");
            xmlCode.AppendLine("        <LineSegment Id=\"24\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"16\" Surfaces=\"9, 10\" />");
            xmlCode.AppendLine("      </Curves>");
            xmlCode.AppendLine("      <Surfaces>");
            // Surface 1 is the bottom polygon and surface 2 the top polygon, both with eight
            // edges; surfaces 3 to 10 are the eight quadrilateral side faces, each bounded by one
            // bottom edge, two vertical edges and one top edge.
            xmlCode.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 3, 4, 5, 6, 7, 8, 1\" Solids=\"1\" />");
            xmlCode.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"9, 10, 11, 12, 13, 14, 15, 16\" Solids=\"1\" />");
            xmlCode.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 17, 9, 18\" Solids=\"1\" />");
            xmlCode.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 19, 10, 17\" Solids=\"1\" />");
            xmlCode.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 20, 11, 19\" Solids=\"1\" />");
            xmlCode.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 21, 12, 20\" Solids=\"1\" />");
            xmlCode.AppendLine("        <PolygonalSurface Id=\"7\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"6, 22, 13, 21\" Solids=\"1\" />");
            xmlCode.AppendLine("        <PolygonalSurface Id=\"8\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"7, 23, 14, 22\" Solids=\"1\" />");
            xmlCode.AppendLine("        <PolygonalSurface Id=\"9\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"8, 24, 15, 23\" Solids=\"1\" />");
            xmlCode.AppendLine("        <PolygonalSurface Id=\"10\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 18, 16, 24\" Solids=\"1\" />");
            xmlCode.AppendLine("      </Surfaces>");
            xmlCode.AppendLine("      <Solids>");
            // The solid's Conditions="1" points at the AmInitialStress below, whose
            // SubjectType="Solid" and GeometryIds="1" point back at this solid, so the link
            // between geometry and condition is written from both sides.
            xmlCode.AppendLine("        <ExtrudedSolid Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10\" BaseSurface=\"1\" ExtrusionVector=\"0, 0.4, 1.1\" />");
            xmlCode.AppendLine("      </Solids>");
            xmlCode.AppendLine("    </Geometry>");
            xmlCode.AppendLine("    <BoundaryConditions>");
            // Each axis uses a different unit (Pa, kPa, GPa), so the conversion to default units
            // is exercised with three different source units in one element. The linear-array
            // constants are distinct per axis (0.x, 1.x, 2.x), so a value read into the wrong axis
            // would fail an assertion.
            xmlCode.AppendLine("      <AmInitialStress Id=\"1\" Name=\"Initial stress\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Solid\" GeometryIds=\"1\" ActivateX=\"True\" X=\"100.1\" UnitX=\"Pa\" ActivateLinearArrayX=\"True\" KXConstant=\"0.1\" AXCoefficient=\"0.2\" BXCoefficient=\"0.3\" CXCoefficient=\"0.4\" ActivateY=\"True\" Y=\"200.1\" UnitY=\"kPa\" ActivateLinearArrayY=\"True\" KYConstant=\"1.1\" AYCoefficient=\"1.2\" BYCoefficient=\"1.3\" CYCoefficient=\"1.4\" ActivateZ=\"True\" Z=\"0.3001\" UnitZ=\"GPa\" ActivateLinearArrayZ=\"True\" KZConstant=\"2.2\" AZCoefficient=\"2.3\" BZCoefficient=\"2.4\" CZCoefficient=\"2.5\" CoordinateUnits=\"dm\" />");
            xmlCode.AppendLine("    </BoundaryConditions>");
            xmlCode.AppendLine("    <LoadCases>");
            xmlCode.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            xmlCode.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            xmlCode.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            // Load case 4 is the one the condition names in LoadCase="4", and its Conditions list
            // refers back to condition 1.
            xmlCode.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 1\" />");
            xmlCode.AppendLine("    </LoadCases>");
            xmlCode.AppendLine("    <SolutionParameters>");
            // Solution parameters are not asserted on; they pass through the helper together with
            // the rest of the document.
            xmlCode.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            xmlCode.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            xmlCode.AppendLine("      </AmParameters>");
            xmlCode.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            xmlCode.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            xmlCode.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            xmlCode.AppendLine("      </AmParameters>");
            xmlCode.AppendLine("    </SolutionParameters>");
            xmlCode.AppendLine("    <Layers>");
            // The single layer lists every point, curve, surface and solid, matching the Layer="1"
            // attribute each entity carries.
            xmlCode.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24\" Surfaces=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10\" Solids=\"1\" Color=\"#FF008000\" />");
            xmlCode.AppendLine("    </Layers>");
            xmlCode.AppendLine("  </Data>");
            // Set before loading, so the deserialization runs with a static analysis type in
            // effect whatever a previous test left in the shared settings.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            // Nothing is returned; the assertions below read the loaded model from
            // DataCenter.Instance, so the test depends on the helper leaving its final result in
            // that singleton.
            DeserializeHelper.DeserializeSerializeDeserialize(xmlCode);
            // Called before any condition assertion, so a problem with the extruded solid's
            // topology shows up before the stress values are checked.
            DeserializeHelper.CheckGeometryValidity();

            // Looked up with 1, the Id of the only condition in the document. The as cast yields
            // null if the entry is some other condition type, and then the first assertion throws
            // a NullReferenceException instead of reporting a failed comparison.
            AmInitialStress amInitialStress = DataCenter.Instance.AmConditions[1] as AmInitialStress;
            Assert.AreEqual(amInitialStress.ActivateInitialStressX, true);
            // The unit is checked on its own because the next assertion computes its expected
            // value from this same property and would stay self-consistent even if the unit had
            // been read wrong.
            Assert.AreEqual(amInitialStress.InitialStressXUnit, "Pa");
            // The stored stress is expected in default units: it must equal one
            // ConvertToDefaultUnits call on the raw 100.1 with "Pa". The comparison is exact with
            // no tolerance, so any rounding that creeps in between loading, saving and reloading
            // makes it fail.
            Assert.AreEqual(amInitialStress.InitialStressX, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(amInitialStress.InitialStressXUnit, 100.1));
            Assert.AreEqual(amInitialStress.ActivateLinearArrayX, true);
            // The linear-array constant and coefficients are compared with the literal XML
            // numbers, so these fields are expected to be stored as written, without the unit
            // conversion applied to the stress magnitude.
            Assert.AreEqual(amInitialStress.KXConstant, 0.1);
            Assert.AreEqual(amInitialStress.AXCoefficient, 0.2);
            Assert.AreEqual(amInitialStress.BXCoefficient, 0.3);
            Assert.AreEqual(amInitialStress.CXCoefficient, 0.4);
            Assert.AreEqual(amInitialStress.ActivateInitialStressY, true);
            Assert.AreEqual(amInitialStress.InitialStressYUnit, "kPa");
            // Same check as for X, here converting 200.1 from kPa.
            Assert.AreEqual(amInitialStress.InitialStressY, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(amInitialStress.InitialStressYUnit, 200.1));
            Assert.AreEqual(amInitialStress.ActivateLinearArrayY, true);
            Assert.AreEqual(amInitialStress.KYConstant, 1.1);
            Assert.AreEqual(amInitialStress.AYCoefficient, 1.2);
            Assert.AreEqual(amInitialStress.BYCoefficient, 1.3);
            Assert.AreEqual(amInitialStress.CYCoefficient, 1.4);
            Assert.AreEqual(amInitialStress.ActivateInitialStressZ, true);
            Assert.AreEqual(amInitialStress.InitialStressZUnit, "GPa");
            // Same check, converting 0.3001 from GPa.
            Assert.AreEqual(amInitialStress.InitialStressZ, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(amInitialStress.InitialStressZUnit, 0.3001));
            Assert.AreEqual(amInitialStress.ActivateLinearArrayZ, true);
            Assert.AreEqual(amInitialStress.KZConstant, 2.2);
            Assert.AreEqual(amInitialStress.AZCoefficient, 2.3);
            Assert.AreEqual(amInitialStress.BZCoefficient, 2.4);
            Assert.AreEqual(amInitialStress.CZCoefficient, 2.5);
            // The coordinate unit is only checked as the stored string; no conversion is applied
            // to it.
            Assert.AreEqual(amInitialStress.CoordinateUnits, "dm");
        }

        /// <summary>
        /// Loads five points, each carrying its own AmInitialTemperature, and checks the
        /// linear-array coefficients and units of one of them.
        /// </summary>
        [TestMethod]
        public void DeserializeAmInitialTemperature()
        {
            StringBuilder xmlCode = new StringBuilder();
            xmlCode.AppendLine("<Data>");
            xmlCode.AppendLine("    <Geometry>");
            xmlCode.AppendLine("      <Points>");
            // Points and conditions are paired out of order (point 1 with condition 3, point 2
            // with 5, point 3 with 1, point 4 with 4, point 5 with 2), so each link must be
            // resolved by Id, not by position in the file. Each point's Conditions value matches
            // the GeometryIds of the condition it names.
            xmlCode.AppendLine("        <Point Id=\"1\" Flag=\"1\" Conditions=\"3\" Layer=\"1\" XYZ=\"1.4, -1.7, 0\" />");
            xmlCode.AppendLine("        <Point Id=\"2\" Flag=\"1\" Conditions=\"5\" Layer=\"1\" XYZ=\"1, -1.7, 0\" />");
            xmlCode.AppendLine("        <Point Id=\"3\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" XYZ=\"1.5, -0.8, 0\" />");
            xmlCode.AppendLine("        <Point Id=\"4\" Flag=\"1\" Conditions=\"4\" Layer=\"1\" XYZ=\"0.3, -0.8, 0\" />");
            xmlCode.AppendLine("        <Point Id=\"5\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" XYZ=\"0.4, -0.2, 0\" />");
            xmlCode.AppendLine("      </Points>");
            xmlCode.AppendLine("    </Geometry>");
            xmlCode.AppendLine("    <BoundaryConditions>");
            // All five temperature conditions carry identical coefficients, constant and units and
            // differ only in Id, Name and the point they target.
            xmlCode.AppendLine("      <AmInitialTemperature Id=\"1\" Name=\"Initial temperature\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"3\" ActivateLinearArray=\"True\" CoefficientX=\"274.35\" CoefficientY=\"274.45\" CoefficientZ=\"274.55\" Constant=\"274.6\" InitialTemperatureUnit=\"K\" CoordinateUnits=\"dm\" />");
            xmlCode.AppendLine("      <AmInitialTemperature Id=\"2\" Name=\"Initial temperature (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"5\" ActivateLinearArray=\"True\" CoefficientX=\"274.35\" CoefficientY=\"274.45\" CoefficientZ=\"274.55\" Constant=\"274.6\" InitialTemperatureUnit=\"K\" CoordinateUnits=\"dm\" />");
            xmlCode.AppendLine("      <AmInitialTemperature Id=\"3\" Name=\"Initial temperature (3)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"1\" ActivateLinearArray=\"True\" CoefficientX=\"274.35\" CoefficientY=\"274.45\" CoefficientZ=\"274.55\" Constant=\"274.6\" InitialTemperatureUnit=\"K\" CoordinateUnits=\"dm\" />");
            xmlCode.AppendLine("      <AmInitialTemperature Id=\"4\" Name=\"Initial temperature (4)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"4\" ActivateLinearArray=\"True\" CoefficientX=\"274.35\" CoefficientY=\"274.45\" CoefficientZ=\"274.55\" Constant=\"274.6\" InitialTemperatureUnit=\"K\" CoordinateUnits=\"dm\" />");
            xmlCode.AppendLine("      <AmInitialTemperature Id=\"5\" Name=\"Initial temperature (5)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Point\" GeometryIds=\"2\" ActivateLinearArray=\"True\" CoefficientX=\"274.35\" CoefficientY=\"274.45\" CoefficientZ=\"274.55\" Constant=\"274.6\" InitialTemperatureUnit=\"K\" CoordinateUnits=\"dm\" />");
            xmlCode.AppendLine("    </BoundaryConditions>");
            xmlCode.AppendLine("    <LoadCases>");
            xmlCode.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            xmlCode.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            xmlCode.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            // Load case 4 lists all five conditions, matching the LoadCase="4" on each of them.
            xmlCode.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2, 3, 4, 5\" />");
            xmlCode.AppendLine("    </LoadCases>");
            xmlCode.AppendLine("    <SolutionParameters>");
            xmlCode.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            xmlCode.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            xmlCode.AppendLine("      </AmParameters>");
            xmlCode.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            xmlCode.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            xmlCode.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            xmlCode.AppendLine("      </AmParameters>");
            xmlCode.AppendLine("    </SolutionParameters>");
            xmlCode.AppendLine("    <Layers>");
            // The layer here lists only points, since this document has no curves, surfaces or
            // solids.
            xmlCode.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5\" Color=\"#FF008000\" />");
            xmlCode.AppendLine("    </Layers>");
            xmlCode.AppendLine("  </Data>");
            // Set again in this test so it does not depend on the order in which tests run.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            DeserializeHelper.DeserializeSerializeDeserialize(xmlCode);
            DeserializeHelper.CheckGeometryValidity();

            // Looked up with 3, the Id of the condition attached to point 1. Because all five
            // conditions hold the same values, the assertions below cannot tell which of them the
            // lookup actually returned.
            AmInitialTemperature amInitialTemperature = DataCenter.Instance.AmConditions[3] as AmInitialTemperature;
            Assert.AreEqual(amInitialTemperature.ActivateLinearArray, true);
            // Unlike the stress test's linear-array coefficients, these temperature coefficients
            // and the constant are expected in default units, converted from
            // InitialTemperatureUnit with exact equality.
            Assert.AreEqual(amInitialTemperature.CoefficientX, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(amInitialTemperature.InitialTemperatureUnit, 274.35));
            Assert.AreEqual(amInitialTemperature.CoefficientY, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(amInitialTemperature.InitialTemperatureUnit, 274.45));
            Assert.AreEqual(amInitialTemperature.CoefficientZ, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(amInitialTemperature.InitialTemperatureUnit, 274.55));
            Assert.AreEqual(amInitialTemperature.Constant, Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(amInitialTemperature.InitialTemperatureUnit, 274.6));
            // The unit string is asserted after the values that depend on it, so a wrong unit
            // would surface in one of the conversion checks above before this line runs.
            Assert.AreEqual(amInitialTemperature.InitialTemperatureUnit, "K");
            Assert.AreEqual(amInitialTemperature.CoordinateUnits, "dm");
        }
    }
}
