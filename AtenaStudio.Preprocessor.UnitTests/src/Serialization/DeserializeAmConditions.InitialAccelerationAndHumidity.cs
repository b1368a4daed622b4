/*
 * Checks that initial-acceleration and initial-humidity boundary conditions survive being loaded
 * from an XML project document, along with the geometry and load cases they point to. Both tests
 * follow the same steps: build the document text line by line, set the analysis type on the shared
 * ProjectSettings instance, hand the text to DeserializeHelper, run its geometry check, then read
 * the results from the shared DataCenter instance. Numeric expectations are not literals; they are
 * computed with UnitsConverter from the unit string stored on the object. The order matters: the
 * analysis type is set first, then deserialization runs, and only after that is DataCenter
 * queried.
 */
using AtenaStudio.Common;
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
        /// Loads four identical acceleration conditions, each bound to a different curve. It then
        /// checks the counts, and checks the first condition's links and its three unit-tagged
        /// components.
        /// </summary>
        [TestMethod]
        public void DeserializeAmInitialAcceleration()
        {
            #region Input XML file

            // The document is built as a StringBuilder because that is the type
            // DeserializeHelper.DeserializeSerializeDeserialize takes here.
            StringBuilder inputXml = new StringBuilder();

            inputXml.AppendLine("<Data>");
            inputXml.AppendLine("    <Geometry>");
            inputXml.AppendLine("      <Points>");
            // Each Point lists the curves that touch it, and these must mirror the curves' S and E
            // endpoints. Example: curve 1 runs S=1 to E=2, so both point 1 and point 2 list curve
            // 1.
            inputXml.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"1.7, -0.9, 0\" Curves=\"1, 4, 5\" />");
            inputXml.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"1.2, -2, 0\" Curves=\"1, 2, 10\" />");
            inputXml.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, -1.4, 0\" Curves=\"2, 3, 11\" />");
            inputXml.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0.7, -0.1, 0\" Curves=\"3, 4, 12\" />");
            inputXml.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -1.2, 0\" Curves=\"5, 6, 9\" />");
            inputXml.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"1, -1.6, 0\" Curves=\"6, 7, 10\" />");
            inputXml.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"0.2, -1.2, 0\" Curves=\"7, 8, 11\" />");
            inputXml.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"0.4, -0.6, 0\" Curves=\"8, 9, 12\" />");
            inputXml.AppendLine("      </Points>");
            inputXml.AppendLine("      <Curves>");
            // Each LineSegment names its surfaces, and each surface lists the segment back in
            // OuterBoundaryEdges. Example: curve 1 lists surface 4, and surface 4's edges "5, 6,
            // 10, 1" include 1.
            inputXml.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"4\" />");
            inputXml.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1\" />");
            inputXml.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"2\" />");
            // Only curves 4, 5, 6 and 9 carry a Conditions attribute. These match, one to one, the
            // GeometryIds of acceleration conditions 1 to 4 below.
            inputXml.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"5\" />");
            inputXml.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Conditions=\"2\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"4, 5\" />");
            inputXml.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Conditions=\"3\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"3, 4\" />");
            inputXml.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"1, 3\" />");
            inputXml.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 3\" />");
            inputXml.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Conditions=\"4\" Layer=\"1\" S=\"8\" E=\"5\" Surfaces=\"3, 5\" />");
            inputXml.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"2\" Surfaces=\"1, 4\" />");
            inputXml.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"3\" Surfaces=\"1, 2\" />");
            inputXml.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"8\" E=\"4\" Surfaces=\"2, 5\" />");
            inputXml.AppendLine("      </Curves>");
            inputXml.AppendLine("      <Surfaces>");
            // Each surface's edges close a loop of four points. Example for surface 1: curve 2
            // goes 2→3, curve 11 goes 7→3, curve 7 goes 6→7 and curve 10 goes 6→2, giving the loop
            // 2-3-7-6.
            inputXml.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 11, 7, 10\" />");
            inputXml.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"11, 3, 12, 8\" />");
            inputXml.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"9, 6, 7, 8\" />");
            inputXml.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 10, 1\" />");
            inputXml.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 5, 9, 12\" />");
            inputXml.AppendLine("      </Surfaces>");
            inputXml.AppendLine("    </Geometry>");
            inputXml.AppendLine("    <BoundaryConditions>");
            // The X, Y and Z values are each given in a different unit string. The assertions
            // convert each one with its own unit, so a mix-up between the axes' units would show
            // up as a mismatch.
            inputXml.AppendLine("      <AmInitialAcceleration Id=\"1\" Name=\"Initial acceleration\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"4\" ActivateX=\"True\" X=\"3960\" UnitX=\"m/min^2\" ActivateY=\"True\" Y=\"0.0022\" UnitY=\"km/sec^2\" ActivateZ=\"True\" Z=\"129.92125984252\" UnitZ=\"in/sec^2\" />");
            inputXml.AppendLine("      <AmInitialAcceleration Id=\"2\" Name=\"Initial acceleration (2)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"5\" ActivateX=\"True\" X=\"3960\" UnitX=\"m/min^2\" ActivateY=\"True\" Y=\"0.0022\" UnitY=\"km/sec^2\" ActivateZ=\"True\" Z=\"129.92125984252\" UnitZ=\"in/sec^2\" />");
            inputXml.AppendLine("      <AmInitialAcceleration Id=\"3\" Name=\"Initial acceleration (3)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"6\" ActivateX=\"True\" X=\"3960\" UnitX=\"m/min^2\" ActivateY=\"True\" Y=\"0.0022\" UnitY=\"km/sec^2\" ActivateZ=\"True\" Z=\"129.92125984252\" UnitZ=\"in/sec^2\" />");
            inputXml.AppendLine("      <AmInitialAcceleration Id=\"4\" Name=\"Initial acceleration (4)\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"9\" ActivateX=\"True\" X=\"3960\" UnitX=\"m/min^2\" ActivateY=\"True\" Y=\"0.0022\" UnitY=\"km/sec^2\" ActivateZ=\"True\" Z=\"129.92125984252\" UnitZ=\"in/sec^2\" />");
            inputXml.AppendLine("    </BoundaryConditions>");
            inputXml.AppendLine("    <LoadCases>");
            // Load cases 1 to 3 are background entries. Only case 4 is referenced by the
            // conditions, through LoadCase="4".
            inputXml.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            inputXml.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            inputXml.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            // Load case 4 lists conditions 1 to 4 as its back-reference, matching the LoadCase
            // attribute on every acceleration condition.
            inputXml.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1, 2, 3, 4\" />");
            inputXml.AppendLine("    </LoadCases>");
            inputXml.AppendLine("    <SolutionParameters>");
            // No assertion in this test reads the solution parameters. They are included so the
            // document carries this section alongside the others.
            inputXml.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            inputXml.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            inputXml.AppendLine("      </AmParameters>");
            inputXml.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            inputXml.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            inputXml.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            inputXml.AppendLine("      </AmParameters>");
            inputXml.AppendLine("    </SolutionParameters>");
            inputXml.AppendLine("    <Layers>");
            // The single layer lists all 8 points, 12 curves and 5 surfaces, and every geometry
            // entity above refers back to it through Layer="1".
            inputXml.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Surfaces=\"1, 2, 3, 4, 5\" Color=\"#FF008000\" />");
            inputXml.AppendLine("    </Layers>");
            inputXml.AppendLine("  </Data>");
            #endregion

            // This is set before deserialization so that the load runs under the dynamic analysis
            // type. ProjectSettings.Instance is shared, so the value persists for anything that
            // runs later in the same process.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Dynamic;

            // The helper consumes the text. Every object checked below is read from
            // DataCenter.Instance afterwards, not from a value returned here.
            DeserializeHelper.DeserializeSerializeDeserialize(inputXml);
            DeserializeHelper.CheckGeometryValidity();

            // There are four load cases and four conditions in the XML, so these counts confirm
            // that no entry was dropped or duplicated by the load.
            Assert.AreEqual(DataCenter.Instance.AmLoadCases.Count, 4);
            Assert.AreEqual(DataCenter.Instance.AmConditions.Count, 4);
            // All four conditions must come back as AmInitialAcceleration. That also guarantees
            // the as cast below yields a non-null object for key 1.
            Assert.AreEqual(DataCenter.Instance.AmConditions.Values.OfType<AmInitialAcceleration>().Count(), 4);

            // AmConditions is keyed by the XML Id, so key 1 is the condition named "Initial
            // acceleration" bound to curve 4.
            var amInitialAccel = DataCenter.Instance.AmConditions[1] as AmInitialAcceleration;

            Assert.AreEqual(amInitialAccel.Name, "Initial acceleration");
            Assert.AreEqual(amInitialAccel.AutomaticName, true);
            // The condition's LoadCase is compared with the entry under key 4 in AmLoadCases. This
            // checks that the LoadCase="4" attribute resolved to that load case object, not just
            // to its number.
            Assert.AreEqual(amInitialAccel.LoadCase, DataCenter.Instance.AmLoadCases[4]);
            Assert.AreEqual(amInitialAccel.SubjectType, ConditionSubject.Curve);
            // This asserts that, after loading, the condition has no assigned geometry, even
            // though the XML gives GeometryIds="4".
            Assert.AreEqual(amInitialAccel.AssignedGeometry.FirstOrDefault(), null);
            // The curve side is checked as well: curve 4 is expected to list no conditions, so the
            // link is absent in both directions.
            Assert.AreEqual(DataCenter.Instance.GmCurves[4].AmConditions.FirstOrDefault(), null);

            Assert.AreEqual(amInitialAccel.ActivateInitialAccelerationX, true);
            Assert.AreEqual(amInitialAccel.InitialAccelerationXUnit, "m/min^2");
            // The expected value passes the raw 3960 through ConvertToDefaultUnits with the stored
            // unit "m/min^2". The property therefore holds the converted figure, and the unit
            // string is kept alongside it.
            Assert.AreEqual(amInitialAccel.InitialAccelerationX, UnitsConverter.ConvertToDefaultUnits(amInitialAccel.InitialAccelerationXUnit, 3960));
            Assert.AreEqual(amInitialAccel.ActivateInitialAccelerationY, true);
            Assert.AreEqual(amInitialAccel.InitialAccelerationYUnit, "km/sec^2");
            Assert.AreEqual(amInitialAccel.InitialAccelerationY, UnitsConverter.ConvertToDefaultUnits(amInitialAccel.InitialAccelerationYUnit, 0.0022));
            Assert.AreEqual(amInitialAccel.ActivateInitialAccelerationZ, true);
            Assert.AreEqual(amInitialAccel.InitialAccelerationZUnit, "in/sec^2");
            // Z uses the same pattern as X and Y. Its expectation depends on the stored "in/sec^2"
            // string, so if the unit is lost the conversion and the assertion both change.
            Assert.AreEqual(amInitialAccel.InitialAccelerationZ, UnitsConverter.ConvertToDefaultUnits(amInitialAccel.InitialAccelerationZUnit, 129.92125984252));
        }
        /// <summary>
        /// Loads one humidity condition on a single arc under the transport analysis type. It
        /// checks the linear-array switch, the coefficients, the constant and the two unit strings.
        /// </summary>
        [TestMethod]
        public void DeserializeAmInitialHumidity()
        {
            #region Input XML file

            StringBuilder inputXml = new StringBuilder();

            inputXml.AppendLine("<Data>");
            inputXml.AppendLine("    <Geometry>");
            inputXml.AppendLine("      <Points>");
            // The two points are the endpoints of the arc, and each lists curve 1 as the only
            // curve touching it.
            inputXml.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"2, -0.4, 0\" Curves=\"1\" />");
            inputXml.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.2, -0.5, 0\" Curves=\"1\" />");
            inputXml.AppendLine("      </Points>");
            inputXml.AppendLine("      <Curves>");
            // This arc is the only curve. Its Conditions="1" matches GeometryIds="1" on the
            // humidity condition, and its Domain and Plane child describe the arc's span and
            // placement.
            inputXml.AppendLine("        <CircularArc Id=\"1\" Flag=\"1\" Conditions=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Radius=\"1.35783465470849\" Domain=\"0, 4.39163809243279\">");
            inputXml.AppendLine("          <Plane Origin=\"0.936075949367088, -1.24367088607595, 0\" XAxis=\"0.783544628901318, 0.621335508819427, 0\" YAxis=\"0.621335508819427, -0.783544628901318, 0\" />");
            inputXml.AppendLine("        </CircularArc>");
            inputXml.AppendLine("      </Curves>");
            inputXml.AppendLine("    </Geometry>");
            inputXml.AppendLine("    <BoundaryConditions>");
            // The humidity condition is tied to load case 4, whose Conditions="1" below lists it
            // back. CoordinateUnits and InitialHumidityUnit are read as separate attributes.
            inputXml.AppendLine("      <AmInitialHumidity Id=\"1\" Name=\"Initial humidity\" Flag=\"1\" AutomaticName=\"True\" LoadCase=\"4\" SubjectType=\"Curve\" GeometryIds=\"1\" ActivateLinearArray=\"True\" CoefficientX=\"1.2\" CoefficientY=\"1.3\" CoefficientZ=\"1.4\" Constant=\"30\" InitialHumidityUnit=\"%\" CoordinateUnits=\"dm\" />");
            inputXml.AppendLine("    </BoundaryConditions>");
            inputXml.AppendLine("    <LoadCases>");
            inputXml.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInSubincrement=\"False\" Color=\"#FF008000\" />");
            inputXml.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FF0000FF\" />");
            inputXml.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInSubincrement=\"False\" Color=\"#FFFF0000\" />");
            // Load case 4 has to list condition 1 here to mirror LoadCase="4" on the humidity
            // condition.
            inputXml.AppendLine("      <AmLoadCase Id=\"4\" Name=\"General\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"General\" LoadCategory=\"Undefined\" ApplyInSubincrement=\"False\" Color=\"#FFFFA500\" Conditions=\"1\" />");
            inputXml.AppendLine("    </LoadCases>");
            inputXml.AppendLine("    <SolutionParameters>");
            inputXml.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            inputXml.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            inputXml.AppendLine("      </AmParameters>");
            inputXml.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            inputXml.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            inputXml.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            inputXml.AppendLine("      </AmParameters>");
            inputXml.AppendLine("    </SolutionParameters>");
            inputXml.AppendLine("    <Layers>");
            // The layer holds just the two points and the one arc, so it has no Surfaces
            // attribute.
            inputXml.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2\" Curves=\"1\" Color=\"#FF008000\" />");
            inputXml.AppendLine("    </Layers>");
            inputXml.AppendLine("  </Data>");
            #endregion

            // The analysis type is switched to Transport before deserializing. Because the setting
            // lives on a shared instance, this test sets its own value rather than relying on the
            // one left by the acceleration test.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Transport;

            DeserializeHelper.DeserializeSerializeDeserialize(inputXml);
            DeserializeHelper.CheckGeometryValidity();

            // The XML defines only one condition, with Id 1, so that is the key used here.
            var amInitialHum = DataCenter.Instance.AmConditions[1] as AmInitialHumidity;

            Assert.AreEqual(amInitialHum.ActivateLinearArray, true);
            // Each coefficient's expectation is converted with InitialHumidityUnit "%", not with
            // CoordinateUnits "dm". Only the humidity unit string affects these values.
            Assert.AreEqual(amInitialHum.CoefficientX, UnitsConverter.ConvertToDefaultUnits(amInitialHum.InitialHumidityUnit, 1.2));
            Assert.AreEqual(amInitialHum.CoefficientY, UnitsConverter.ConvertToDefaultUnits(amInitialHum.InitialHumidityUnit, 1.3));
            Assert.AreEqual(amInitialHum.CoefficientZ, UnitsConverter.ConvertToDefaultUnits(amInitialHum.InitialHumidityUnit, 1.4));
            // The coordinate unit is checked only as the stored string "dm". None of the numeric
            // assertions in this test depend on it.
            Assert.AreEqual(amInitialHum.CoordinateUnits, "dm");
            Assert.AreEqual(amInitialHum.InitialHumidityUnit, "%");
            // The constant follows the same rule as the coefficients: the raw 30 is converted with
            // the stored "%" unit before comparison.
            Assert.AreEqual(amInitialHum.Constant, UnitsConverter.ConvertToDefaultUnits(amInitialHum.InitialHumidityUnit, 30));
        }
    }
}
