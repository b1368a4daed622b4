/*
 * Builds an XML project document in a StringBuilder, runs it through
 * DeserializeHelper.DeserializeSerializeDeserialize, and then asserts that the model held in the
 * DataCenter.Instance singleton matches what the XML declared. The document describes a four-sided
 * prism: 8 points, 12 line segments, 6 surfaces and 1 extruded solid. It also holds mesh size,
 * type, advanced and extrusion parameter sets, load cases, two solution parameter sets and one
 * layer. Per-test setup sets ActiveState.Deserializing before the shared CommonUnitTestsClass
 * initialisation runs, and cleanup goes through the same shared class. Entities and parameter sets
 * are looked up by the Id written in the XML; for example, GmPoints[8] works even though there are
 * only 8 points.
 */
using System.Linq;
using System.Text;
using System.Windows.Media;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization {
    /// <summary>
    /// MSTest finds test classes by this attribute; the per-class and per-test hooks below run
    /// around each TestMethod.
    /// </summary>
    [TestClass]
    public class DeserializeFEMeshParams {
        /// <summary>
        /// Backing field for TestContext; MSTest assigns the property before each test runs.
        /// </summary>
        TestContext testContextInstance;
        public TestContext TestContext {
            get {
                return testContextInstance;
            }
            set {
                testContextInstance = value;
            }
        }

        /// <summary>
        /// MSTest requires a ClassInitialize method to be static and to take a TestContext; it runs
        /// once before the first test in the class, and here it only forwards to the shared setup.
        /// </summary>
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext) {
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs after every test, so each test's state is torn down by the shared helper before the
        /// next test starts.
        /// </summary>
        [TestCleanup()]
        public void TestCleanup() {
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Runs before every test. The deserializing flag is set first, so the shared
        /// initialisation that follows already sees it set.
        /// </summary>
        [TestInitialize()]
        public void TestInitialize() {
            ActiveState.Deserializing = true;
            // The false argument is passed through to the shared helper unchanged; its effect is
            // decided inside CommonUnitTestsClass.
            CommonUnitTestsClass.TestInitialize(false);
        }

        /// <summary>
        /// One round-trip test covering all four mesh-parameter categories and the links between
        /// each parameter set and the geometry entities it is attached to.
        /// </summary>
        [TestMethod]
        public void DeserializeFEMeshParameters() {
            // Arrange
            StringBuilder fc = new StringBuilder();
            // The root Data element holds the sections in this order: Geometry, the four FEMesh
            // parameter sections, LoadCases, SolutionParameters and Layers.
            fc.AppendLine("<Data>");
            fc.AppendLine(" <Geometry>");
                fc.AppendLine("   <Points>");
                // Each point lists the Ids of the curves that touch it; point 1 lists curves 1, 4
                // and 10, and each of those segments has 1 as its S or E point.
                fc.AppendLine("     <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0.3, -0.8, 0\" Curves=\"1, 4, 10\" />");
                // MeshAdvanced="1" on points 2 and 6 points to FEMeshAdvancedPointParams Id 1,
                // whose Points attribute lists "6, 2". The link is written on both sides, and the
                // asserts check both directions.
                fc.AppendLine("     <Point Id=\"2\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, -1.5, 0\" Curves=\"1, 2, 9\" MeshAdvanced=\"1\" />");
                fc.AppendLine("     <Point Id=\"3\" Flag=\"1\" Layer=\"1\" XYZ=\"-1.8, -0.1, 0\" Curves=\"2, 3, 11\" />");
                // MeshSize="1" on points 4 and 8 matches FEMeshSizePointParams Id 1, which lists
                // Points "8, 4".
                fc.AppendLine("     <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1.1, 0\" Curves=\"3, 4, 12\" MeshSize=\"1\" />");
                // Points 5 to 8 repeat the XY of points 1 to 4 with z raised by 0.9, the same
                // offset as every ExtrusionVector below.
                fc.AppendLine("     <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"0.3, -0.8, 0.9\" Curves=\"5, 8, 10\" />");
                fc.AppendLine("     <Point Id=\"6\" Flag=\"1\" Layer=\"1\" XYZ=\"-0.1, -1.5, 0.9\" Curves=\"5, 6, 9\" MeshAdvanced=\"1\" />");
                fc.AppendLine("     <Point Id=\"7\" Flag=\"1\" Layer=\"1\" XYZ=\"-1.8, -0.1, 0.9\" Curves=\"6, 7, 11\" />");
                fc.AppendLine("     <Point Id=\"8\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 1.1, 0.9\" Curves=\"7, 8, 12\" MeshSize=\"1\" />");
                fc.AppendLine("   </Points>");
                fc.AppendLine("   <Curves>");
                // S and E are the start and end point Ids; surfaces lists the two faces that share
                // the edge. Segments 1 to 4 form the bottom ring 1-2-3-4.
                fc.AppendLine("     <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 3\" />");
                fc.AppendLine("     <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 4\" />");
                // MeshSize="2" on curves 3, 4 and 12 matches FEMeshSizeCurveParams Id 2, whose
                // Curves attribute lists "12, 3, 4".
                fc.AppendLine("     <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" MeshSize=\"2\" />");
                fc.AppendLine("     <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"4\" Surfaces=\"1, 6\" MeshSize=\"2\" />");
                // Segments 5 to 8 form the top ring. MeshAdvanced="2" on curve 5 matches
                // FEMeshAdvancedCurveParams Id 2 with Curves="5".
                fc.AppendLine("     <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"6\" Surfaces=\"2, 3\" MeshAdvanced=\"2\" />");
                fc.AppendLine("     <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"6\" E=\"7\" Surfaces=\"2, 4\" />");
                fc.AppendLine("     <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"7\" E=\"8\" Surfaces=\"2, 5\" />");
                fc.AppendLine("     <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"5\" E=\"8\" Surfaces=\"2, 6\" />");
                // Segments 9 to 12 are vertical edges, each joining bottom point n to top point
                // n+4. For example, segment 9 joins point 2 to point 6.
                fc.AppendLine("     <LineSegment Id=\"9\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"6\" Surfaces=\"3, 4\" />");
                fc.AppendLine("     <LineSegment Id=\"10\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"3, 6\" />");
                fc.AppendLine("     <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"7\" Surfaces=\"4, 5\" />");
                fc.AppendLine("     <LineSegment Id=\"12\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"8\" Surfaces=\"5, 6\" MeshSize=\"2\" />");
                fc.AppendLine("   </Curves>");
                fc.AppendLine("   <Surfaces>");
                // Surface 1 is the bottom face bounded by curves 1 to 4, and surface 2 is the top
                // face bounded by curves 5 to 8. MeshType="1" here and on surface 4 matches
                // FEMeshTypeSurfaceParams Id 1 with Surfaces "4, 1".
                fc.AppendLine("     <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" Solids=\"1\" MeshType=\"1\" />");
                fc.AppendLine("     <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"5, 6, 7, 8\" Solids=\"1\" />");
                // Each side face is its BaseCurve extruded by (0, 0, 0.9). Surface 3's edges 1, 9,
                // 5 and 10 are base curve 1, top curve 5 and the two vertical edges at points 2
                // and 1.
                fc.AppendLine("     <ExtrudedSurface Id=\"3\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 9, 5, 10\" Solids=\"1\" BaseCurve=\"1\" ExtrusionVector=\"0, 0, 0.9\" />");
                fc.AppendLine("     <ExtrudedSurface Id=\"4\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"2, 11, 6, 9\" Solids=\"1\" MeshType=\"1\" BaseCurve=\"2\" ExtrusionVector=\"0, 0, 0.9\" />");
                // MeshSize="3" on surfaces 5 and 6 matches FEMeshSizeSurfaceParams Id 3. Surface 6
                // also carries MeshAdvanced="3", matching FEMeshAdvancedSurfaceParams Id 3.
                fc.AppendLine("     <ExtrudedSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"3, 12, 7, 11\" Solids=\"1\" MeshSize=\"3\" BaseCurve=\"3\" ExtrusionVector=\"0, 0, 0.9\" />");
                fc.AppendLine("     <ExtrudedSurface Id=\"6\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 12, 8, 10\" Solids=\"1\" MeshSize=\"3\" MeshAdvanced=\"3\" BaseCurve=\"4\" ExtrusionVector=\"0, 0, 0.9\" />");
                fc.AppendLine("   </Surfaces>");
                fc.AppendLine("   <Solids>");
                // The single solid is base surface 1 extruded by the same vector and bounded by
                // all six surfaces. MeshSize="4" matches FEMeshSizeSolidParams Id 4.
                fc.AppendLine("     <ExtrudedSolid Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5, 6\" MeshSize=\"4\" BaseSurface=\"1\" ExtrusionVector=\"0, 0, 0.9\" />");
                fc.AppendLine("   </Solids>");
            fc.AppendLine(" </Geometry>");
            // There is one size parameter set per geometry kind. Each set's element name picks its
            // subtype, and its Points/Curves/Surfaces/Solids attribute lists the entities it is
            // attached to.
            fc.AppendLine(" <FEMeshSizeParameters>");
            // Size="0.5" is given with SizeUnit="dm". The asserts expect Size to come back
            // converted to default units, not as the raw 0.5.
            fc.AppendLine("   <FEMeshSizePointParams Id=\"1\" Name=\"Point size params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FFFF00FF\" Points=\"8, 4\" FEMeshDefinition=\"Size\" SizeDefinition=\"UserDefined\" Size=\"0.5\" SizeUnit=\"dm\" Equidistant=\"False\" IsUsedFactor=\"True\" Factor=\"0.5\" />");
            // The Density definition carries Density and Count instead of Size/SizeUnit, and its
            // SizeDefinition is Default.
            fc.AppendLine("   <FEMeshSizeCurveParams Id=\"2\" Name=\"Curve size params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FFADFF2F\" Curves=\"12, 3, 4\" FEMeshDefinition=\"Density\" SizeDefinition=\"Default\" Equidistant=\"True\" IsUsedFactor=\"True\" Factor=\"0.3\" Density=\"0.5\" Count=\"1\" />");
            // The Uniform size definition is written with no Size or SizeUnit attribute at all.
            fc.AppendLine("   <FEMeshSizeSurfaceParams Id=\"3\" Name=\"Surface size params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FFD3D3D3\" Surfaces=\"5, 6\" FEMeshDefinition=\"Size\" SizeDefinition=\"Uniform\" Equidistant=\"True\" IsUsedFactor=\"True\" Factor=\"3\" />");
            // The second unit case is Size="390" with SizeUnit="mm", checked against the converted
            // value.
            fc.AppendLine("   <FEMeshSizeSolidParams Id=\"4\" Name=\"Solid size params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FF008000\" Solids=\"1\" FEMeshDefinition=\"Size\" SizeDefinition=\"UserDefined\" Size=\"390\" SizeUnit=\"mm\" Equidistant=\"True\" IsUsedFactor=\"True\" Factor=\"0.3\" />");
            fc.AppendLine(" </FEMeshSizeParameters>");
            // The solid type set has no Solids attribute, and the solid element has no MeshType
            // attribute, so that set is expected to stay unassigned.
            fc.AppendLine(" <FEMeshTypeParameters>");
            // The IsoDir components are negative decimals; they are compared as exact doubles
            // after the round trip.
            fc.AppendLine("   <FEMeshTypeSurfaceParams Id=\"1\" Name=\"Surface type params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FFBDB76B\" Surfaces=\"4, 1\" StructuredMesh=\"No\" IsoYesNo=\"No\" IsUsedIso=\"True\" IsUsedIsoDir=\"True\" Quad=\"False\" IsUsedDiagonal=\"True\" DiagonalDefinition=\"Positive\" IsoTriaQuad=\"Tria\" IsoDirX=\"-1.1\" IsoDirY=\"-2.2\" IsoDirZ=\"-3.3\" />");
            // The two iso direction vectors are given by component (IsoDir1X..Z and IsoDir2X..Z),
            // each checked separately.
            fc.AppendLine("   <FEMeshTypeSolidParams Id=\"2\" Name=\"Solid type params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FFFFFF00\" StructuredMesh=\"NotUsed\" IsoYesNo=\"No\" IsUsedIso=\"True\" IsUsedIsoDir=\"True\" SelectedGeometryType=\"Geometry3D\" Hexa=\"True\" IsoDir1X=\"1.1\" IsoDir1Y=\"2.2\" IsoDir1Z=\"0.3\" IsoDir2X=\"1.1\" IsoDir2Y=\"-2.2\" IsoDir2Z=\"-3.3\" />");
            fc.AppendLine(" </FEMeshTypeParameters>");
            // Advanced sets cover points, curves and surfaces; each uses a different slave/master
            // value, so a mix-up between sets would show in the asserts.
            fc.AppendLine(" <FEMeshAdvancedParameters>");
            fc.AppendLine("   <FEMeshAdvancedPointParams Id=\"1\" Name=\"Point advanced params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FFC71585\" Points=\"6, 2\" SlaveMasterDef=\"SlaveNoMaster\" />");
            // Mirror, duplicate and transition options each have an IsUsed flag followed by their
            // values; both transitions are UserDefined with separate factors.
            fc.AppendLine("   <FEMeshAdvancedCurveParams Id=\"2\" Name=\"Curve advanced params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FFF5F5DC\" Curves=\"5\" SlaveMasterDef=\"NoSlave\" IsUsedMirror=\"True\" MirrorId=\"1\" MirrorWeakSimple=\"Weak\" MirrorOctree=\"Yes\" IsUsedDuplicate=\"True\" DuplicateId=\"2\" IsUsedTransition=\"True\" TransitionDefinition1=\"UserDefined\" TransitionFactor1=\"3.4\" TransitionDefinition2=\"UserDefined\" TransitionFactor2=\"1.7\" />");
            // Only the surface variant has MirrorSmooth, Origin and Epsilon. Epsilon is written in
            // exponent form (2E-05) and compared as a double.
            fc.AppendLine("   <FEMeshAdvancedSurfaceParams Id=\"3\" Name=\"Surface advanced params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FF00CED1\" Surfaces=\"6\" SlaveMasterDef=\"MasterNoSlave\" IsUsedMirror=\"True\" MirrorId=\"1\" MirrorWeakSimple=\"Weak\" MirrorOctree=\"Yes\" MirrorSmooth=\"No\" IsUsedDuplicate=\"True\" DuplicateId=\"3\" IsUsedOrigin=\"True\" OriginX=\"1.5\" OriginY=\"2.3\" OriginZ=\"3.1\" IsUsedEpsilon=\"True\" Epsilon=\"2E-05\" />");
            fc.AppendLine(" </FEMeshAdvancedParameters>");
            fc.AppendLine(" <FEMeshExtrusionParameters>");
            // The extrusion set has no geometry attribute. Its attribute names differ from the
            // property names the asserts read: ExtrusionDef, SurfaceNumber, WeakSimple and Octree.
            fc.AppendLine("   <FEMeshExtrusionSolidParams Id=\"1\" Name=\"Solid extrusion params\" Flag=\"1\" AutomaticName=\"False\" Color=\"#FF808080\" ExtrusionDef=\"SurfaceNumber\" SurfaceNumber=\"3\" WeakSimple=\"Weak\" Octree=\"No\" />");
            fc.AppendLine(" </FEMeshExtrusionParameters>");
            // load cases (AmLoadCases)
            fc.AppendLine(" <LoadCases>");
            // None of the asserts below check the load cases; they are carried through the round
            // trip as part of the document.
            fc.AppendLine("   <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFD3D3D3\" />");
            fc.AppendLine("   <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            fc.AppendLine("   <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFBDB76B\" />");
            fc.AppendLine(" </LoadCases>");
            // Solution parameters
            fc.AppendLine(" <SolutionParameters>");
            // Each AmParameters element holds its settings in nested child elements (General,
            // ArcLength, LineSearch, ConditionalBreakCriteria, Others), not in attributes.
            fc.AppendLine("   <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"True\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            fc.AppendLine("     <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            fc.AppendLine("     <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            fc.AppendLine("     <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            fc.AppendLine("     <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            fc.AppendLine("     <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationSearchRange=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            fc.AppendLine("   </AmParameters>");
            // This second set matches the first one child for child, except for its Id, its Name
            // and SolutionMethod="ArcLength".
            fc.AppendLine("   <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"True\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            fc.AppendLine("     <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" SolverIterationLimit=\"10000\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" NegligibleSizeAbsolute=\"1E-05\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            fc.AppendLine("     <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLength=\"0.0001\" StepLengthAtNode=\"False\" StepLengthOnceNode=\"10\" StepLengthOnceDirection=\"x\" StepLengthOnceMultiplier=\"0.3\" />");
            fc.AppendLine("     <LineSearch LineSearchIteration=\"WithIterations\" LineSearchIterationLimit=\"3\" UnbalancedEnergyLimit=\"0.8\" MinimumEta=\"0.1\" MaximumEta=\"1\" />");
            fc.AppendLine("     <ConditionalBreakCriteria ConvergenceIterCriteria_1=\"10000\" ConvergenceStepCriteria_1=\"10\" ConvergenceIterCriteria_2=\"10000\" ConvergenceStepCriteria_2=\"10\" ConvergenceIterCriteria_3=\"10000\" ConvergenceStepCriteria_3=\"10\" ConvergenceIterCriteria_4=\"100000\" ConvergenceStepCriteria_4=\"100\" />");
            fc.AppendLine("     <Others BestIterationForCriteria_1=\"False\" BestIterationForCriteria_2=\"True\" BestIterationForCriteria_3=\"True\" BestIterationForCriteria_4=\"False\" BestIterationSearchRange=\"10\" StepLoadReductionAllowance=\"5\" ReduceStepLoadCoeff=\"0.5\" />");
            fc.AppendLine("   </AmParameters>");
            fc.AppendLine(" </SolutionParameters>");
            fc.AppendLine(" <Layers>");
            // The single layer lists every entity Id, and each geometry element above names
            // Layer="1", so the membership is recorded on both sides.
            fc.AppendLine("   <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FFBDB76B\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5, 6, 7, 8\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" Surfaces=\"1, 2, 3, 4, 5, 6\" Solids=\"1\" />");
            fc.AppendLine(" </Layers>");
            fc.AppendLine("</Data>");

            // Deserialize and reserialize input data
            DeserializeHelper.DeserializeSerializeDeserialize(fc);
            // Geometry consistency is checked after the round trip and before any value assert, so
            // a broken topology fails here first.
            DeserializeHelper.CheckGeometryValidity();

            // Check
            Assert.AreEqual(DataCenter.Instance.GmPoints.Count, 8);
            Assert.AreEqual(DataCenter.Instance.GmCurves.Count, 12);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces.Count, 6);
            Assert.AreEqual(DataCenter.Instance.GmSolids.Count, 1);
            // The parameter-set counts per category (4 size, 2 type, 3 advanced, 1 extrusion)
            // match the XML. The lookups that follow use the Id attributes.
            Assert.AreEqual(DataCenter.Instance.FEMeshSizeParams.Count, 4);
            Assert.AreEqual(DataCenter.Instance.FEMeshTypeParams.Count, 2);
            Assert.AreEqual(DataCenter.Instance.FEMeshAdvancedParams.Count, 3);
            Assert.AreEqual(DataCenter.Instance.FEMeshExtrusionParams.Count, 1);
            // The point size set is read through the base element type with no cast, because only
            // members shared by all size sets are asserted on it.
            var femsParams = DataCenter.Instance.FEMeshSizeParams[1];
            Assert.AreEqual(femsParams.Name, "Point size params");
            // Every element in the XML has Flag="1" and no separate visibility attribute; the
            // asserts expect each set to be visible.
            Assert.AreEqual(femsParams.IsVisible, true);
            Assert.AreEqual(femsParams.AutomaticName, false);
            // The expected Color comes from ParserHelper.TryParse on the same hex string that the
            // XML holds, so both sides go through the same parser.
            Color femsParamsColor = default(Color);
            ParserHelper.TryParse("#FFFF00FF", out femsParamsColor);
            Assert.AreEqual(femsParams.Color, femsParamsColor);
            // The set counts as assigned because its Points attribute is not empty. The next four
            // asserts check the link in both directions: set to entity and entity to set.
            Assert.AreEqual(femsParams.IsAssignedToGeometry, true);
            // Contains ignores order, so the unsorted "8, 4" list in the XML does not matter here.
            Assert.IsTrue(femsParams.GeometryEntities.Contains(DataCenter.Instance.GmPoints[8]));
            Assert.IsTrue(femsParams.GeometryEntities.Contains(DataCenter.Instance.GmPoints[4]));
            Assert.AreEqual(DataCenter.Instance.GmPoints[8].FEMeshSizeParams, femsParams);
            Assert.AreEqual(DataCenter.Instance.GmPoints[4].FEMeshSizeParams, femsParams);
            Assert.AreEqual(femsParams.FEMeshDefinition, FEMeshDefinition.Size);
            Assert.AreEqual(femsParams.SizeDefinition, FEMeshSizeDefinition.UserDefined);
            Assert.AreEqual(femsParams.SizeUnit, "dm");
            // Exact double equality holds only because the expected value goes through the same
            // UnitsConverter call and unit string as deserialization.
            Assert.AreEqual(femsParams.Size, UnitsConverter.ConvertToDefaultUnits(femsParams.SizeUnit, 0.5, null));
            Assert.AreEqual(femsParams.Equidistant, false);
            Assert.AreEqual(femsParams.IsUsedFactor, true);
            Assert.AreEqual(femsParams.Factor, 0.5);
            // The `as` cast gives null if the set with Id 2 is not a curve set, so a wrong subtype
            // shows up as a NullReferenceException on the next line.
            var fecsParams = DataCenter.Instance.FEMeshSizeParams[2] as FEMeshSizeCurveParams;
            Assert.AreEqual(fecsParams.Name, "Curve size params");
            Assert.AreEqual(fecsParams.IsVisible, true);
            Assert.AreEqual(fecsParams.AutomaticName, false);
            Color fecsParamsColor = default(Color);
            ParserHelper.TryParse("#FFADFF2F", out fecsParamsColor);
            Assert.AreEqual(fecsParams.Color, fecsParamsColor);
            Assert.AreEqual(fecsParams.IsAssignedToGeometry, true);
            Assert.IsTrue(fecsParams.GeometryEntities.Contains(DataCenter.Instance.GmCurves[12]));
            Assert.IsTrue(fecsParams.GeometryEntities.Contains(DataCenter.Instance.GmCurves[3]));
            Assert.IsTrue(fecsParams.GeometryEntities.Contains(DataCenter.Instance.GmCurves[4]));
            Assert.AreEqual(DataCenter.Instance.GmCurves[12].FEMeshSizeParams, fecsParams);
            Assert.AreEqual(DataCenter.Instance.GmCurves[3].FEMeshSizeParams, fecsParams);
            Assert.AreEqual(DataCenter.Instance.GmCurves[4].FEMeshSizeParams, fecsParams);
            // The Density definition is checked together with its Density and Count values, and
            // Count compares as an integer.
            Assert.AreEqual(fecsParams.FEMeshDefinition, FEMeshDefinition.Density);
            Assert.AreEqual(fecsParams.SizeDefinition, FEMeshSizeDefinition.Default);
            Assert.AreEqual(fecsParams.Equidistant, true);
            Assert.AreEqual(fecsParams.IsUsedFactor, true);
            Assert.AreEqual(fecsParams.Factor, 0.3);
            Assert.AreEqual(fecsParams.Density, 0.5);
            Assert.AreEqual(fecsParams.Count, 1);
            // The surface size set has no Size assert, because its Uniform definition carries none
            // in the XML.
            var fefSizeParams = DataCenter.Instance.FEMeshSizeParams[3] as FEMeshSizeSurfaceParams;
            Assert.AreEqual(fefSizeParams.Name, "Surface size params");
            Assert.AreEqual(fefSizeParams.IsVisible, true);
            Assert.AreEqual(fefSizeParams.AutomaticName, false);
            Color fefSizeParamsColor = default(Color);
            ParserHelper.TryParse("#FFD3D3D3", out fefSizeParamsColor);
            Assert.AreEqual(fefSizeParams.Color, fefSizeParamsColor);
            Assert.AreEqual(fefSizeParams.IsAssignedToGeometry, true);
            Assert.IsTrue(fefSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[5]));
            Assert.IsTrue(fefSizeParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[6]));
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[5].FEMeshSizeParams, fefSizeParams);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[6].FEMeshSizeParams, fefSizeParams);
            Assert.AreEqual(fefSizeParams.FEMeshDefinition, FEMeshDefinition.Size);
            // Uniform is the third SizeDefinition value in this test, after UserDefined and
            // Default.
            Assert.AreEqual(fefSizeParams.SizeDefinition, FEMeshSizeDefinition.Uniform);
            Assert.AreEqual(fefSizeParams.Equidistant, true);
            Assert.AreEqual(fefSizeParams.IsUsedFactor, true);
            // Factor="3" in the XML is compared as the double 3.0.
            Assert.AreEqual(fefSizeParams.Factor, 3.0);
            // The solid size set links to the one solid both ways, and its Size is checked after
            // conversion from mm.
            var fefsbParams = DataCenter.Instance.FEMeshSizeParams[4] as FEMeshSizeSolidParams;
            Assert.AreEqual(fefsbParams.Name, "Solid size params");
            Assert.AreEqual(fefsbParams.IsVisible, true);
            Assert.AreEqual(fefsbParams.AutomaticName, false);
            Color fefsbParamsColor = default(Color);
            ParserHelper.TryParse("#FF008000", out fefsbParamsColor);
            Assert.AreEqual(fefsbParams.Color, fefsbParamsColor);
            Assert.AreEqual(fefsbParams.IsAssignedToGeometry, true);
            Assert.IsTrue(fefsbParams.GeometryEntities.Contains(DataCenter.Instance.GmSolids[1]));
            Assert.AreEqual(DataCenter.Instance.GmSolids[1].FEMeshSizeParams, fefsbParams);
            Assert.AreEqual(fefsbParams.FEMeshDefinition, FEMeshDefinition.Size);
            Assert.AreEqual(fefsbParams.SizeDefinition, FEMeshSizeDefinition.UserDefined);
            Assert.AreEqual(fefsbParams.SizeUnit, "mm");
            Assert.AreEqual(fefsbParams.Size, UnitsConverter.ConvertToDefaultUnits(fefsbParams.SizeUnit, 390.0, null));
            Assert.AreEqual(fefsbParams.Equidistant, true);
            Assert.AreEqual(fefsbParams.IsUsedFactor, true);
            Assert.AreEqual(fefsbParams.Factor, 0.3);
            // Type sets use a three-state enum (Yes/No/NotUsed) for StructuredMesh but a two-state
            // one for IsoYesNo.
            var femtsParams = DataCenter.Instance.FEMeshTypeParams[1] as FEMeshTypeSurfaceParams;
            Assert.AreEqual(femtsParams.Name, "Surface type params");
            Assert.AreEqual(femtsParams.IsVisible, true);
            Assert.AreEqual(femtsParams.AutomaticName, false);
            Color femtsParamsColor = default(Color);
            ParserHelper.TryParse("#FFBDB76B", out femtsParamsColor);
            Assert.AreEqual(femtsParams.Color, femtsParamsColor);
            Assert.AreEqual(femtsParams.IsAssignedToGeometry, true);
            // Both surfaces listed in "4, 1" must point back to this set through their
            // FEMeshTypeParams property.
            Assert.IsTrue(femtsParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[4]));
            Assert.IsTrue(femtsParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[1]));
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[4].FEMeshTypeParams, femtsParams);
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[1].FEMeshTypeParams, femtsParams);
            Assert.AreEqual(femtsParams.StructuredMesh, FEMeshYesNoNotUsedDefinition.No);
            Assert.AreEqual(femtsParams.IsoYesNo, FEMeshYesNoDefinition.No);
            Assert.AreEqual(femtsParams.IsUsedIso, true);
            Assert.AreEqual(femtsParams.IsUsedIsoDir, true);
            Assert.AreEqual(femtsParams.Quad, false);
            Assert.AreEqual(femtsParams.IsUsedDiagonal, true);
            Assert.AreEqual(femtsParams.DiagonalDefinition, FEMeshDiagonalDefinition.Positive);
            Assert.AreEqual(femtsParams.IsoTriaQuad, FEMeshTriaQuadDefinition.Tria);
            Assert.AreEqual(femtsParams.IsoDirX, -1.1);
            Assert.AreEqual(femtsParams.IsoDirY, -2.2);
            Assert.AreEqual(femtsParams.IsoDirZ, -3.3);
            // The solid type set has no geometry entities, so only its own values are checked, not
            // any entity link.
            var fetsbParams = DataCenter.Instance.FEMeshTypeParams[2] as FEMeshTypeSolidParams;
            Assert.AreEqual(fetsbParams.Name, "Solid type params");
            Assert.AreEqual(fetsbParams.IsVisible, true);
            Assert.AreEqual(fetsbParams.AutomaticName, false);
            Color fetsbParamsColor = default(Color);
            ParserHelper.TryParse("#FFFFFF00", out fetsbParamsColor);
            Assert.AreEqual(fetsbParams.Color, fetsbParamsColor);
            // False here because nothing in the XML attaches this set to a solid.
            Assert.AreEqual(fetsbParams.IsAssignedToGeometry, false);
            Assert.AreEqual(fetsbParams.StructuredMesh, FEMeshYesNoNotUsedDefinition.NotUsed);
            Assert.AreEqual(fetsbParams.IsoYesNo, FEMeshYesNoDefinition.No);
            Assert.AreEqual(fetsbParams.IsUsedIso, true);
            Assert.AreEqual(fetsbParams.IsUsedIsoDir, true);
            // SelectedGeometryType is checked as an ElementGeometryType enum value, parsed from
            // the "Geometry3D" string.
            Assert.AreEqual(fetsbParams.SelectedGeometryType, ElementGeometryType.Geometry3D);
            Assert.AreEqual(fetsbParams.Hexa, true);
            // The six components of the two iso direction vectors are compared exactly, one by
            // one.
            Assert.AreEqual(fetsbParams.IsoDir1X, 1.1);
            Assert.AreEqual(fetsbParams.IsoDir1Y, 2.2);
            Assert.AreEqual(fetsbParams.IsoDir1Z, 0.3);
            Assert.AreEqual(fetsbParams.IsoDir2X, 1.1);
            Assert.AreEqual(fetsbParams.IsoDir2Y, -2.2);
            Assert.AreEqual(fetsbParams.IsoDir2Z, -3.3);
            // The advanced point set must be the FEMeshAdvancedParams of points 6 and 2, the same
            // points whose MeshAdvanced attribute is "1".
            var feapParams = DataCenter.Instance.FEMeshAdvancedParams[1] as FEMeshAdvancedPointParams;
            Assert.AreEqual(feapParams.Name, "Point advanced params");
            Assert.AreEqual(feapParams.IsVisible, true);
            Assert.AreEqual(feapParams.AutomaticName, false);
            Color feapParamsColor = default(Color);
            ParserHelper.TryParse("#FFC71585", out feapParamsColor);
            Assert.AreEqual(feapParams.Color, feapParamsColor);
            Assert.AreEqual(feapParams.IsAssignedToGeometry, true);
            Assert.IsTrue(feapParams.GeometryEntities.Contains(DataCenter.Instance.GmPoints[6]));
            Assert.IsTrue(feapParams.GeometryEntities.Contains(DataCenter.Instance.GmPoints[2]));
            Assert.AreEqual(DataCenter.Instance.GmPoints[6].FEMeshAdvancedParams, feapParams);
            Assert.AreEqual(DataCenter.Instance.GmPoints[2].FEMeshAdvancedParams, feapParams);
            Assert.AreEqual(feapParams.SlaveMasterDef, FEMeshSlaveMasterDefinition.SlaveNoMaster);
            // Advanced curve set: MirrorId and DuplicateId are compared as integers, and the
            // Mirror and Transition groups follow.
            var feacParams = DataCenter.Instance.FEMeshAdvancedParams[2] as FEMeshAdvancedCurveParams;
            Assert.AreEqual(feacParams.Name, "Curve advanced params");
            Assert.AreEqual(feacParams.IsVisible, true);
            Assert.AreEqual(feacParams.AutomaticName, false);
            Color feacParamsColor = default(Color);
            ParserHelper.TryParse("#FFF5F5DC", out feacParamsColor);
            Assert.AreEqual(feacParams.Color, feacParamsColor);
            Assert.AreEqual(feacParams.IsAssignedToGeometry, true);
            Assert.IsTrue(feacParams.GeometryEntities.Contains(DataCenter.Instance.GmCurves[5]));
            Assert.AreEqual(DataCenter.Instance.GmCurves[5].FEMeshAdvancedParams, feacParams);
            Assert.AreEqual(feacParams.SlaveMasterDef, FEMeshSlaveMasterDefinition.NoSlave);
            Assert.AreEqual(feacParams.IsUsedMirror, true);
            Assert.AreEqual(feacParams.MirrorId, 1);
            Assert.AreEqual(feacParams.MirrorWeakSimple, FEMeshWeakSimpleDefinition.Weak);
            Assert.AreEqual(feacParams.MirrorOctree, FEMeshYesNoNotUsedDefinition.Yes);
            Assert.AreEqual(feacParams.IsUsedDuplicate, true);
            Assert.AreEqual(feacParams.DuplicateId, 2);
            Assert.AreEqual(feacParams.IsUsedTransition, true);
            // The two transitions are kept apart, each definition with its own factor (3.4 and
            // 1.7).
            Assert.AreEqual(feacParams.TransitionDefinition1, FEMeshUserDefaultDefinition.UserDefined);
            Assert.AreEqual(feacParams.TransitionFactor1, 3.4);
            Assert.AreEqual(feacParams.TransitionDefinition2, FEMeshUserDefaultDefinition.UserDefined);
            Assert.AreEqual(feacParams.TransitionFactor2, 1.7);
            // Only surface 6 is linked, which matches its MeshAdvanced="3" attribute.
            var feafParams = DataCenter.Instance.FEMeshAdvancedParams[3] as FEMeshAdvancedSurfaceParams;
            Assert.AreEqual(feafParams.Name, "Surface advanced params");
            Assert.AreEqual(feafParams.IsVisible, true);
            Assert.AreEqual(feafParams.AutomaticName, false);
            Color feafParamsColor = default(Color);
            ParserHelper.TryParse("#FF00CED1", out feafParamsColor);
            Assert.AreEqual(feafParams.Color, feafParamsColor);
            Assert.AreEqual(feafParams.IsAssignedToGeometry, true);
            Assert.IsTrue(feafParams.GeometryEntities.Contains(DataCenter.Instance.GmSurfaces[6]));
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[6].FEMeshAdvancedParams, feafParams);
            Assert.AreEqual(feafParams.SlaveMasterDef, FEMeshSlaveMasterDefinition.MasterNoSlave);
            Assert.AreEqual(feafParams.IsUsedMirror, true);
            Assert.AreEqual(feafParams.MirrorId, 1);
            Assert.AreEqual(feafParams.MirrorWeakSimple, FEMeshWeakSimpleDefinition.Weak);
            Assert.AreEqual(feafParams.MirrorOctree, FEMeshYesNoNotUsedDefinition.Yes);
            // MirrorSmooth uses the three-state enum, and its No value is checked apart from
            // MirrorOctree's Yes.
            Assert.AreEqual(feafParams.MirrorSmooth, FEMeshYesNoNotUsedDefinition.No);
            Assert.AreEqual(feafParams.IsUsedDuplicate, true);
            Assert.AreEqual(feafParams.DuplicateId, 3);
            // The origin is enabled by IsUsedOrigin and stored as three separate coordinates;
            // Epsilon also has its own IsUsed flag.
            Assert.AreEqual(feafParams.IsUsedOrigin, true);
            Assert.AreEqual(feafParams.OriginX, 1.5);
            Assert.AreEqual(feafParams.OriginY, 2.3);
            Assert.AreEqual(feafParams.OriginZ, 3.1);
            Assert.AreEqual(feafParams.IsUsedEpsilon, true);
            Assert.AreEqual(feafParams.Epsilon, 2E-05);
            // The Extrude-prefixed properties hold the values of the SurfaceNumber, WeakSimple and
            // Octree attributes.
            var feesbParams = DataCenter.Instance.FEMeshExtrusionParams[1] as FEMeshExtrusionSolidParams;
            Assert.AreEqual(feesbParams.Name, "Solid extrusion params");
            Assert.AreEqual(feesbParams.IsVisible, true);
            Assert.AreEqual(feesbParams.AutomaticName, false);
            Color feesbParamsColor = default(Color);
            ParserHelper.TryParse("#FF808080", out feesbParamsColor);
            Assert.AreEqual(feesbParams.Color, feesbParamsColor);
            // False because the extrusion element names no geometry and no solid refers to it.
            Assert.AreEqual(feesbParams.IsAssignedToGeometry, false);
            Assert.AreEqual(feesbParams.ExtrusionDefinition, FEMeshExtrusionDefinition.SurfaceNumber);
            Assert.AreEqual(feesbParams.ExtrudeSurfaceNumber, 3);
            Assert.AreEqual(feesbParams.ExtrudeWeakSimple, FEMeshWeakSimpleDefinition.Weak);
            // Octree="No" comes back as the No member of the three-state enum.
            Assert.AreEqual(feesbParams.ExtrudeOctree, FEMeshYesNoNotUsedDefinition.No);
        }
    }
}
