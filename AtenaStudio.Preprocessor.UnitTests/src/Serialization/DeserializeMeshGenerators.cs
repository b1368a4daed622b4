/*
 * Checks that the mesh generator's global options survive a round trip through XML: read from a
 * saved project, written back out, then read again. The test builds a full project document as
 * text, but the helper reads only its MeshGenerator element into the shared T3dGlobalOptions
 * singleton. It then serializes that singleton into a new XML string, parses it, and deserializes
 * the singleton from it a second time. So the asserts see only values that passed through both
 * reading and writing. Shared static state (ActiveState.Deserializing, ActiveState.Log,
 * ProjectSettings.Instance and T3dGlobalOptions.Instance) is set around each step, and MSTest runs
 * the class, test and cleanup hooks around the test method.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Common;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    [TestClass]
    public class DeserializeMeshGenerators
    {
        public DeserializeMeshGenerators() { }

        private TestContext testContextInstance;

        /// <summary>
        /// MSTest assigns this property on each test class instance before a test runs, so tests
        /// can reach run information through it.
        /// </summary>
        public TestContext TestContext
        {
            get { return testContextInstance; }
            set { testContextInstance = value; }
        }

        /// <summary>
        /// MSTest requires this method to be static and to take a TestContext. It runs once, before
        /// any test in the class.
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            Common.CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Runs after every test method, including one that failed an assert, so shared test state
        /// is handed back to the common cleanup.
        /// </summary>
        [TestCleanup]
        public void TestCleanup()
        {
            Common.CommonUnitTestsClass.TestCleanup();
        }

        [TestInitialize]
        public void TestInitialize()
        {
            // The deserializing flag is raised before the common per-test setup is called. The
            // helper raises it again just before it reads XML.
            ActiveState.Deserializing = true;
            Common.CommonUnitTestsClass.TestInitialize(false);
        }

        [TestMethod]
        public void DeserializeMeshGenerator()
        {
            // Builds a complete saved project as text. The verbatim strings use doubled quotes to
            // produce each single quote in the XML. Only the MeshGenerator element further down is
            // read by the helper. The other sections give it the surroundings of a real project
            // file.
            StringBuilder xmlText = new StringBuilder();
            xmlText.AppendLine(@"<Project Version=""0.1"">");
            xmlText.AppendLine(@"  <UserSettings>");
            xmlText.AppendLine(@"    <Project SpaceType=""Atena3D"" UnitsBaseSystem=""SI_MN_m_sec"" AnalysisType=""Static"" SaveScriptHistory=""True"" />");
            xmlText.AppendLine(@"    <AutoSave IsEnabled=""True"" IntervalMinutes=""0"" IntervalSeconds=""10"" SnapshotsCount=""10"" SendReport=""True"" />");
            xmlText.AppendLine(@"    <Modelling CollapsingPointDiameter=""0.05"" IsZoomInByForwardMouseWheeling=""False"" SmoothingQuality=""Normal"" PointSizeUnderCursor=""4"" SelectionSizeUnderCursor=""15"" OutlineMode=""Ratio"" OutlineOffset=""0.1"" OutlineRatio=""0.1"" />");
            xmlText.AppendLine(@"    <Tolerances AngleTolerance=""1E-05"" CoordinateTolerance=""0.0005"" PlanarityTolerance=""0.001"" ZeroTolerance=""1E-12"" />");
            xmlText.AppendLine(@"    <UndoRedo MaxItemsCount=""30"" />");
            xmlText.AppendLine(@"    <BoundaryConditions FixedContactsDistance=""0.01"" FixedContactsDistanceUnit=""m"" Fixed1d2dContactsDistance=""0.02"" Fixed1d2dContactsDistanceUnit=""m"" />");
            xmlText.AppendLine(@"  </UserSettings>");
            xmlText.AppendLine(@"  <Data>");
            xmlText.AppendLine(@"    <Geometry />");
            xmlText.AppendLine(@"    <LoadCases>");
            xmlText.AppendLine(@"      <AmLoadCase Id=""1"" Name=""Body force"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""BodyForce"" LoadCategory=""DeadLoad"" ApplyInAllSubsteps=""False"" Color=""#FF008000"" />");
            xmlText.AppendLine(@"      <AmLoadCase Id=""2"" Name=""Supports"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Supports"" LoadCategory=""Undefined"" ApplyInAllSubsteps=""False"" Color=""#FF0000FF"" />");
            xmlText.AppendLine(@"      <AmLoadCase Id=""3"" Name=""Forces"" Flag=""1"" AutomaticName=""True"" Multiplier=""1"" LoadType=""Forces"" LoadCategory=""LiveLoad"" ApplyInAllSubsteps=""False"" Color=""#FFFF0000"" />");
            xmlText.AppendLine(@"    </LoadCases>");
            xmlText.AppendLine(@"    <SolutionParameters>");
            xmlText.AppendLine(@"      <AmParameters Id=""1"" Name=""Newton-Raphson"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            xmlText.AppendLine(@"        <General SolutionMethod=""NewtonRaphson"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            xmlText.AppendLine(@"      </AmParameters>");
            xmlText.AppendLine(@"      <AmParameters Id=""2"" Name=""Arc-Length"" AutomaticName=""True"" UseLineSearch=""False"" UseCustomBreakCriteria=""False"" UseIterationWithLowestError=""False"" RepeatNoConvergedStep=""False"">");
            xmlText.AppendLine(@"        <General SolutionMethod=""ArcLength"" OptimizationAlgorithm=""Sloan"" SolutionMethodSubtype=""ModifiedNR"" LinearSolver=""PARDISO"" ExtendAccuracyFactor=""2"" PardisoRequiredAccuracy=""1E-08"" IterationLimit=""60"" NegligibleSizeType=""Relative"" NegligibleSizeRelative=""1E-06"" ConvergenceMainCriteria_1=""0.01"" ConvergenceMainCriteria_2=""0.01"" ConvergenceMainCriteria_3=""0.01"" ConvergenceMainCriteria_4=""0.0001"" />");
            xmlText.AppendLine(@"        <ArcLength ArcLengthType=""ConsistentlyLinearised"" ArcLengthOptimization=""Constant"" LoadDisplacementRatio=""0.2"" LoadingDisplacement=""RatioConstant"" ReferenceNumberOfIterations=""10"" BaseStepLength=""First"" StepLengthAtNode=""False"" />");
            xmlText.AppendLine(@"      </AmParameters>");
            xmlText.AppendLine(@"    </SolutionParameters>");
            xmlText.AppendLine(@"    <Layers>");
            xmlText.AppendLine(@"      <Layer Id=""1"" Name=""Layer 1"" Flag=""1"" OrderIndex=""1"" IsTransparent=""False"" Color=""#FF008000"" IsActive=""True"" />");
            xmlText.AppendLine(@"    </Layers>");
            xmlText.AppendLine(@"  </Data>");
            xmlText.AppendLine(@"  <Scenes>");
            xmlText.AppendLine(@"    <Scene Id=""1"">");
            xmlText.AppendLine(@"      <Camera RotationMatrix=""-0.7071068;0.7071068;0;0;0.5;0.5;-0.7071068;0;-0.5;-0.5;-0.7071068;0;0;0;0;1"" ZoomInFrameMatrix=""1; 0; 0; 0; 0; 1; 0; 0; 0; 0; 1; 0; 0; 0; 0; 1"" ZoomInFrameScale=""1"" HorizontalScrollPosition=""50"" VerticalScrollPosition=""50"" />");
            xmlText.AppendLine(@"      <ViewportSettings ShowAxisCross=""True"" ShowModel=""True"" BackgroundColor=""#FFFFFFFF"" ShowAxes=""False"" ShowPoints=""True"" ShowCurves=""True"" ShowSurfaces=""True"" ShowSolids=""True"" ShowInterfaces2d=""True"" ShowInterfaces3d=""True"" ShowElementTypes=""True"" ShowMaterials=""False"" ShowFEMeshParams=""False"" ShowLayers=""False"" ShowMonitors=""True"" ShowConditions=""True"" ShowNormals=""False"" ShowCurveDirections=""False"" ShowControlPolygons=""False"" ShowBoundingBoxes=""False"" ShowShellBeamLCSs=""True"" ShowAxisymmetricPreview=""True"" ShowGrid=""True"" LightsOn=""True"" LightPosition=""5, 5, 7.071068, 0"" DisplayStyle=""Wireframe"" PredefinedProjection=""DimNE"" PointSize=""6"" LineWidth=""1"" FontSize=""10"" IsTransparencyEnabled=""True"" PointColor=""#FF008B8B"" CurveColor=""#FF0094FF"" BeamTopSurfaceColor=""#FFA5FF7F"" BeamFrontSurfaceColor=""#FFD67FFF"" SurfaceColor=""#FFADD8E6"" ControlPolygonColor=""#FF808080"" SolidColor=""#FF7FFFD4"" Interface2dColor=""#FF008000"" Interface2dSelectionLineColor=""#FF008000"" Interface2dSelectionLineWidth=""1"" Interface3dColor=""#FF008000"" Interface3dSelectionLineColor=""#FF008000"" Interface3dSelectionLineWidth=""1"" SelectedEntityColor=""#FFFF0000"" HighlightedEntityColor=""#FFFFCC00"" FrozenColor=""#FFC8C8C8"">");
            xmlText.AppendLine(@"        <WorkingPlane OriginX=""0"" OriginY=""0"" OriginZ=""0"" NormalX=""0"" NormalY=""0"" NormalZ=""1"" LinesDistance=""0.1"" MajorLinesEveryMinorCount=""5"" LinesCount=""200"" />");
            xmlText.AppendLine(@"      </ViewportSettings>");
            xmlText.AppendLine(@"    </Scene>");
            xmlText.AppendLine(@"  </Scenes>");
            // Every attribute asserted at the end of the test comes from this element. For
            // example, UserDefinedEpsilon is written as 2E-05 and must come back as the double
            // 0.00002. MeshQualityReport is 254 and must come back through IntValue unchanged.
            xmlText.AppendLine(@"  <MeshGenerator SilentMode=""True"" SuppressWarnings=""True"" IncludeVirtualEntities=""True"" EnableCurvatureViolation=""True"" BoundaryConforming=""True"" DisableDefaultDesignation=""True"" DisableNodalSmoothing=""True"" DisableQuadAndHexa=""True"" EnableConvexityCheck=""True"" ElementDegree=""2"" DefaultMeshSize=""0.08"" UniformMeshSize=""0.1"" DefaultCurvatureRate=""0.4"" CurvatureRateMultFactor=""0.5"" DefaultCurveDensity=""0.3"" MeshSizeMultFactor=""0.2"" UserDefinedEpsilon=""2E-05"" Weighting=""3"" MeshQualityReport=""254"" AdditionalOutput=""0"" SurfacesAsPatches=""True"" RectilinearsAsQuads=""True"" AllFacesAsQuads=""True"" AllFacesMeshStructured=""True"" AllRegionsAsHexas=""False"" AllRegionsMeshStructured=""False"" />");
            xmlText.AppendLine(@"  <Layout>");
            xmlText.AppendLine(@"    <LayoutRoot>");
            xmlText.AppendLine(@"      <RootPanel Orientation=""Horizontal"">");
            xmlText.AppendLine(@"        <LayoutAnchorablePaneGroup Orientation=""Vertical"" DockWidth=""230"">");
            xmlText.AppendLine(@"          <LayoutAnchorablePane Name=""LeftPane"" DockWidth=""230"">");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Input data"" ContentId=""Elements"" CanClose=""False"" />");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Mesh options"" IsSelected=""True"" ContentId=""T3dGlobalOptions"" CanClose=""False"" LastActivationTimeStamp=""12/13/2021 14:54:20"" />");
            xmlText.AppendLine(@"          </LayoutAnchorablePane>");
            xmlText.AppendLine(@"        </LayoutAnchorablePaneGroup>");
            xmlText.AppendLine(@"        <LayoutPanel Orientation=""Vertical"">");
            xmlText.AppendLine(@"          <LayoutDocumentPane>");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""View 1"" IsSelected=""True"" IsLastFocusedDocument=""True"" ContentId=""ModelView_1"" CanClose=""False"" LastActivationTimeStamp=""12/13/2021 14:54:11"" />");
            xmlText.AppendLine(@"          </LayoutDocumentPane>");
            xmlText.AppendLine(@"          <LayoutAnchorablePane Name=""BottomPane"" DockHeight=""250"">");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Data table"" ContentId=""Collection"" CanClose=""False"" />");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Mesh out"" ContentId=""T3dOut"" CanClose=""False"" />");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Mesh msg"" ContentId=""T3dMsg"" CanClose=""False"" />");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Mesh err"" ContentId=""T3dErr"" CanClose=""False"" />");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Script history"" IsSelected=""True"" ContentId=""ScriptHistory"" CanClose=""False"" LastActivationTimeStamp=""12/13/2021 14:54:11"" />");
            xmlText.AppendLine(@"          </LayoutAnchorablePane>");
            xmlText.AppendLine(@"        </LayoutPanel>");
            xmlText.AppendLine(@"        <LayoutAnchorablePaneGroup Orientation=""Vertical"" DockWidth=""275"">");
            xmlText.AppendLine(@"          <LayoutAnchorablePane Name=""RightTopPane"" DockWidth=""275"" DockHeight=""3*"">");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Layers"" IsSelected=""True"" ContentId=""Layers"" FloatingLeft=""1753"" FloatingTop=""511"" FloatingWidth=""310"" FloatingHeight=""883"" CanClose=""False"" />");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""Command Settings"" ContentId=""ActiveCommandSettings"" FloatingLeft=""1753"" FloatingTop=""511"" FloatingWidth=""310"" FloatingHeight=""883"" CanClose=""False"" />");
            xmlText.AppendLine(@"            <LayoutAnchorable AutoHideMinWidth=""100"" AutoHideMinHeight=""100"" Title=""FE model settings"" ContentId=""FEMeshSettings"" FloatingLeft=""1755"" FloatingTop=""521"" FloatingWidth=""310"" FloatingHeight=""883"" CanClose=""False"" />");
            xmlText.AppendLine(@"          </LayoutAnchorablePane>");
            xmlText.AppendLine(@"        </LayoutAnchorablePaneGroup>");
            xmlText.AppendLine(@"      </RootPanel>");
            xmlText.AppendLine(@"      <TopSide />");
            xmlText.AppendLine(@"      <RightSide />");
            xmlText.AppendLine(@"      <LeftSide />");
            xmlText.AppendLine(@"      <BottomSide />");
            xmlText.AppendLine(@"      <FloatingWindows />");
            xmlText.AppendLine(@"      <Hidden />");
            xmlText.AppendLine(@"    </LayoutRoot>");
            xmlText.AppendLine(@"  </Layout>");
            xmlText.AppendLine(@"</Project>");

            // The analysis type is set directly on the settings singleton before reading. The
            // UserSettings section of the XML declares Static, but the helper never passes that
            // section to any reader, so the XML does not override this value.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Dynamic;
            deserializeSerializeDeserialize(xmlText);

            // Read after the helper returns, so the singleton holds the values from the second
            // deserialization, the one that read the re-serialized XML. Any value lost or changed
            // while writing shows up here.
            var globalOptions = T3dGlobalOptions.Instance;
            Assert.AreEqual(globalOptions.SilentMode.Value, true);
            Assert.AreEqual(globalOptions.SuppressWarnings.Value, true);
            Assert.AreEqual(globalOptions.IncludeVirtualEntities.Value, true);
            Assert.AreEqual(globalOptions.EnableCurvatureViolation.Value, true);
            Assert.AreEqual(globalOptions.BoundaryConforming.Value, true);
            Assert.AreEqual(globalOptions.DisableDefaultDesignation.Value, true);
            Assert.AreEqual(globalOptions.DisableNodalSmoothing.Value, true);
            Assert.AreEqual(globalOptions.DisableQuadAndHexa.Value, true);
            Assert.AreEqual(globalOptions.EnableConvexityCheck.Value, true);
            Assert.AreEqual(globalOptions.ElementDegree.Value, 2);
            // The doubles are compared exactly, with no tolerance. The test therefore passes only
            // if both parsing and writing reproduce the same double: 0.08 must be written out in a
            // form that parses back to the very same value.
            Assert.AreEqual(globalOptions.DefaultMeshSize.Value, 0.08);
            Assert.AreEqual(globalOptions.UniformMeshSize.Value, 0.1);
            Assert.AreEqual(globalOptions.DefaultCurvatureRate.Value, 0.4);
            Assert.AreEqual(globalOptions.CurvatureRateMultFactor.Value, 0.5);
            Assert.AreEqual(globalOptions.DefaultCurveDensity.Value, 0.3);
            Assert.AreEqual(globalOptions.MeshSizeMultFactor.Value, 0.2);
            Assert.AreEqual(globalOptions.UserDefinedEpsilon.Value, 0.00002);
            // Weighting and MeshQualityReport are checked through IntValue rather than Value. The
            // expected integers, 3 and 254, are the numbers written in the XML attributes.
            Assert.AreEqual(globalOptions.Weighting.IntValue, 3);
            Assert.AreEqual(globalOptions.MeshQualityReport.IntValue, 254);
        }

        /// <summary>
        /// Performs the round trip: parse the text, read the MeshGenerator element into
        /// T3dGlobalOptions, write the options to a fresh string, parse that string, and read the
        /// options again from its root. A log is created for the duration of the run and cleared at
        /// the end.
        /// </summary>
        private void deserializeSerializeDeserialize(StringBuilder xmlText)
        {
            // XDocument.Parse throws XmlException on malformed text, so a typo in the test XML
            // fails the test here, before any option is read.
            XDocument document = XDocument.Parse(xmlText.ToString());

            // A project-deserializing log is attached to the shared state for the reads below. The
            // flag is raised again so both DeserializeFrom calls run in deserializing mode.
            ActiveState.Log = LoggingCenter.Instance.CreateLog(LogType.ProjectDeserializing, null);
            ActiveState.Deserializing = true;

            // XElement.Element returns null when no child has the given name. The text must
            // therefore have a Project root with a MeshGenerator child for a real element to reach
            // DeserializeFrom.
            T3dGlobalOptions.Instance.DeserializeFrom(document.Element("Project").Element("MeshGenerator"));

            StringBuilder sb = new StringBuilder();
            // XmlWriter.Create over a StringBuilder writes into that builder in memory. No file or
            // stream is involved.
            XmlWriter xmlWriter = XmlWriter.Create(sb);

            // WriteStartDocument emits the XML declaration. WriteEndDocument closes any elements
            // Serialize left open, so the text is a complete document.
            xmlWriter.WriteStartDocument();
            T3dGlobalOptions.Instance.Serialize(xmlWriter);
            xmlWriter.WriteEndDocument();
            // The writer buffers its output. Flush pushes it into sb before ToString is called;
            // without it, the string could be cut short and the parse below would fail.
            xmlWriter.Flush();

            // The new document holds only what Serialize wrote, with no Project wrapper around it.
            document = XDocument.Parse(sb.ToString());

            // The second read uses the document root instead of looking up Project/MeshGenerator,
            // because the root of the written document is whatever element Serialize produced.
            T3dGlobalOptions.Instance.DeserializeFrom(document.Root);

            // Detaches the log once both reads are done, so later code does not write into this
            // deserialization log.
            ActiveState.Log = null;
        }




    }
}
