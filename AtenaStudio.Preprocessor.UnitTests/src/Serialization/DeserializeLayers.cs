/*
 * Builds project XML in memory, sends it through the deserialization helpers or the project-open
 * path, and checks what comes back for layers: their properties, their tree of parent and child
 * layers, and two-way links to the points, curves, surfaces and solids they hold. Three tests
 * write the document line by line into a StringBuilder, set the shared ProjectSettings, call
 * DeserializeHelper, and then read the result from the DataCenter.Instance singleton. The last
 * test parses an XDocument and drives ProjectOpenCommand, DataCenter and ActiveState directly.
 * Every test runs between the shared CommonUnitTestsClass initialize and cleanup calls, because
 * the model they inspect is global and lives across tests.
 */
using System.Linq;
using System.Text;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization
{
    /// <summary>
    /// MSTest discovers the class by this attribute. All four tests write into the same singleton
    /// model, and the three XML-string tests set AnalysisType themselves before reading their
    /// document.
    /// </summary>
    [TestClass]
    public class DeserializeLayers
    {
        /// <summary>
        /// Backing store for the TestContext property, which the MSTest runner assigns before each
        /// test runs.
        /// </summary>
        private TestContext testContextInstance;

        /// <summary>
        /// MSTest needs a public parameterless constructor and builds a fresh instance for each
        /// test method, so instance fields never carry state from one test to the next.
        /// </summary>
        public DeserializeLayers() { }

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get
            {
                return this.testContextInstance;
            }
            set
            {
                this.testContextInstance = value;
            }
        }

        #region Additional test attributes
        //
        // You can use the following additional attributes as you write your tests:
        //
        // Use ClassInitialize to run code before running the first test in the class
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext)
        {
            // MSTest requires a ClassInitialize method to be static and to take a TestContext. It
            // runs once, before the first test in this class, and hands the one-time setup to the
            // shared helper.
            CommonUnitTestsClass.TestClassInitialize();
        }

        // Use TestCleanup to run code after each test has run
        [TestCleanup()]
        public void TestCleanup()
        {
            // Runs after every test, including one whose asserts failed, and hands per-test
            // teardown to the shared helper.
            CommonUnitTestsClass.TestCleanup();
        }

        // Use TestInitialize to run code before running each test
        [TestInitialize()]
        public void TestInitialize()
        {
            // pribor, problem s INPUT_PSBWITHCORNERNODES nacitanym z ma a navysit deserializaciu
            // na CheckValidityPossibleSubinputCombinations by ho to nenacitalo ako false
            ActiveState.Deserializing = true;

            // ActiveState.Deserializing is set to true before this call. The flag is therefore
            // already on while the shared per-test setup runs, and it stays on into the test body.
            CommonUnitTestsClass.TestInitialize(false);
        }

        #endregion Additional test attributes

        /// <summary>
        /// Covers four layers with non-consecutive ids 1, 2, 3 and 6 over a three-solid model, with
        /// one layer per solid plus a Bars layer of free line segments. For layers 1, 2 and 6 it
        /// checks name, visibility, order and transparency. It checks active state and, for layers
        /// 1 and 2, color. It also checks that every listed entity is in the layer and points back
        /// to it.
        /// </summary>
        [TestMethod]
        public void DeserializeLayers_CurvedShearBeam()
        {
            // AppendLine ends each fragment with a newline, which XML parsing treats as whitespace
            // between elements, so the indentation inside the strings has no effect on the data.
            StringBuilder sb = new StringBuilder();

            // Entities in Geometry name their layer in a Layer attribute, and each Layer element
            // at the end lists entity ids back. For every one of the 35 points, 48 curves, 21
            // surfaces and 3 solids, the two sides agree.
            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry>");
            sb.AppendLine("      <Points>");
            // Each point has an id, a layer, coordinates and the ids of the curves that use it.
            // Points 1 to 4 and 12 outline the front face at y = 0. Points 17, 13, 14, 15 and 16
            // repeat that outline at y = 0.19.
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"6\" XYZ=\"0, 0, 0\" Curves=\"3, 9, 21\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"6\" XYZ=\"0, 0, 0.32\" Curves=\"1, 3, 18\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"6\" XYZ=\"1.275, 0, 0.32\" Curves=\"1, 2, 17\" />");
            // The z coordinate is the global parameter diff rather than a literal. The
            // GlobalParameters section defines diff as -0.15 and registers it for P4, which
            // matches the literal -0.15 of the mirrored point 15 at y = 0.19.
            sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"6\" XYZ=\"1.275, 0, diff\" Curves=\"2, 10, 19\" />");
            // Points 5 to 9 outline the small block on layer 3, with x from 0.25 to 0.35 and z
            // from 0 down to -0.03. Point 8 at x = 0.3 is the midpoint of 0.25 and 0.35, so the
            // lower edge is split into curves 6 and 7, and face 2 has five edges.
            sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"3\" XYZ=\"0.25, 0, 0\" Curves=\"4, 8, 30\" />");
            sb.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"3\" XYZ=\"0.35, 0, 0\" Curves=\"4, 5, 31\" />");
            sb.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"3\" XYZ=\"0.35, 0, -0.03\" Curves=\"5, 6, 28\" />");
            sb.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"3\" XYZ=\"0.3, 0, -0.03\" Curves=\"6, 7, 27\" />");
            sb.AppendLine("        <Point Id=\"9\" Flag=\"1\" Layer=\"3\" XYZ=\"0.25, 0, -0.03\" Curves=\"7, 8, 29\" />");
            // Points 10 and 11 sit at z = 0.32, the same height as the top of solid 1 (points 2
            // and 3). The layer 1 plate rises from there to z = 0.35.
            sb.AppendLine("        <Point Id=\"10\" Flag=\"1\" Layer=\"1\" XYZ=\"1.06, 0, 0.32\" Curves=\"11, 34, 37\" />");
            sb.AppendLine("        <Point Id=\"11\" Flag=\"1\" Layer=\"1\" XYZ=\"1.16, 0, 0.32\" Curves=\"11, 32, 38\" />");
            sb.AppendLine("        <Point Id=\"12\" Flag=\"1\" Layer=\"6\" XYZ=\"0.5, 0, 0\" Curves=\"9, 10, 20\" />");
            sb.AppendLine("        <Point Id=\"13\" Flag=\"1\" Layer=\"6\" XYZ=\"0, 0.19, 0.32\" Curves=\"12, 16, 18\" />");
            sb.AppendLine("        <Point Id=\"14\" Flag=\"1\" Layer=\"6\" XYZ=\"1.275, 0.19, 0.32\" Curves=\"12, 13, 17\" />");
            sb.AppendLine("        <Point Id=\"15\" Flag=\"1\" Layer=\"6\" XYZ=\"1.275, 0.19, -0.15\" Curves=\"13, 14, 19\" />");
            sb.AppendLine("        <Point Id=\"16\" Flag=\"1\" Layer=\"6\" XYZ=\"0.5, 0.19, 0\" Curves=\"14, 15, 20\" />");
            sb.AppendLine("        <Point Id=\"17\" Flag=\"1\" Layer=\"6\" XYZ=\"0, 0.19, 0\" Curves=\"15, 16, 21\" />");
            sb.AppendLine("        <Point Id=\"18\" Flag=\"1\" Layer=\"3\" XYZ=\"0.35, 0.19, -0.03\" Curves=\"22, 26, 28\" />");
            sb.AppendLine("        <Point Id=\"19\" Flag=\"1\" Layer=\"3\" XYZ=\"0.3, 0.19, -0.03\" Curves=\"22, 23, 27\" />");
            sb.AppendLine("        <Point Id=\"20\" Flag=\"1\" Layer=\"3\" XYZ=\"0.25, 0.19, -0.03\" Curves=\"23, 24, 29\" />");
            sb.AppendLine("        <Point Id=\"21\" Flag=\"1\" Layer=\"3\" XYZ=\"0.25, 0.19, 0\" Curves=\"24, 25, 30\" />");
            sb.AppendLine("        <Point Id=\"22\" Flag=\"1\" Layer=\"3\" XYZ=\"0.35, 0.19, 0\" Curves=\"25, 26, 31\" />");
            sb.AppendLine("        <Point Id=\"23\" Flag=\"1\" Layer=\"1\" XYZ=\"1.16, 0.19, 0.32\" Curves=\"32, 33, 36\" />");
            sb.AppendLine("        <Point Id=\"24\" Flag=\"1\" Layer=\"1\" XYZ=\"1.06, 0.19, 0.32\" Curves=\"33, 34, 35\" />");
            sb.AppendLine("        <Point Id=\"25\" Flag=\"1\" Layer=\"1\" XYZ=\"1.06, 0.19, 0.35\" Curves=\"35, 41, 46\" />");
            sb.AppendLine("        <Point Id=\"26\" Flag=\"1\" Layer=\"1\" XYZ=\"1.16, 0.19, 0.35\" Curves=\"36, 44, 45\" />");
            sb.AppendLine("        <Point Id=\"27\" Flag=\"1\" Layer=\"1\" XYZ=\"1.06, 0, 0.35\" Curves=\"37, 41, 42\" />");
            sb.AppendLine("        <Point Id=\"28\" Flag=\"1\" Layer=\"1\" XYZ=\"1.16, 0, 0.35\" Curves=\"38, 43, 44\" />");
            // Point 29 at x = 1.11 is the midpoint of 1.06 and 1.16, and point 30 at y = 0.095 is
            // half of 0.19. Point 30 lists only curves 39 and 40, which run across the top from y
            // = 0 to y = 0.19 and split faces 17 and 18.
            sb.AppendLine("        <Point Id=\"29\" Flag=\"1\" Layer=\"1\" XYZ=\"1.11, 0, 0.35\" Curves=\"39, 42, 43\" />");
            sb.AppendLine("        <Point Id=\"30\" Flag=\"1\" Layer=\"1\" XYZ=\"1.11, 0.095, 0.35\" Curves=\"39, 40\" />");
            sb.AppendLine("        <Point Id=\"31\" Flag=\"1\" Layer=\"1\" XYZ=\"1.11, 0.19, 0.35\" Curves=\"40, 45, 46\" />");
            // Points 32 to 35 are the ends of two free bars, from x = 0.05 to 1.275 at y = 0.14
            // and y = 0.05. Each point lists a single curve, and segments 47 and 48 name no
            // surfaces.
            sb.AppendLine("        <Point Id=\"32\" Flag=\"1\" Layer=\"2\" XYZ=\"0.05, 0.14, 0.05\" Curves=\"47\" />");
            sb.AppendLine("        <Point Id=\"33\" Flag=\"1\" Layer=\"2\" XYZ=\"0.05, 0.05, 0.05\" Curves=\"48\" />");
            sb.AppendLine("        <Point Id=\"34\" Flag=\"1\" Layer=\"2\" XYZ=\"1.275, 0.14, 0.05\" Curves=\"47\" />");
            sb.AppendLine("        <Point Id=\"35\" Flag=\"1\" Layer=\"2\" XYZ=\"1.275, 0.05, 0.05\" Curves=\"48\" />");
            sb.AppendLine("      </Points>");
            sb.AppendLine("      <Curves>");
            // S and E are the start and end point ids, and Surfaces lists the faces the edge
            // borders. For example, segment 1 runs from point 2 (0, 0, 0.32) to point 3 (1.275, 0,
            // 0.32) and borders faces 1 and 4.
            sb.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"6\" S=\"2\" E=\"3\" Surfaces=\"1, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"6\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"6\" S=\"2\" E=\"1\" Surfaces=\"1, 8\" />");
            sb.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"3\" S=\"5\" E=\"6\" Surfaces=\"2, 13\" />");
            sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"3\" S=\"6\" E=\"7\" Surfaces=\"2, 14\" />");
            sb.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"3\" S=\"7\" E=\"8\" Surfaces=\"2, 10\" />");
            sb.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"3\" S=\"8\" E=\"9\" Surfaces=\"2, 11\" />");
            sb.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"3\" S=\"9\" E=\"5\" Surfaces=\"2, 12\" />");
            sb.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"6\" S=\"1\" E=\"12\" Surfaces=\"1, 7\" />");
            // Curve 10 runs from point 12 (0.5, 0, 0) to point 4 (1.275, 0, diff) through two
            // sample points, with degree 3. Curve 14 repeats it at y = 0.19, and ruled surface 6
            // spans between the two.
            sb.AppendLine("        <NurbsCurve Id=\"10\" Flag=\"1\" Layer=\"6\" S=\"12\" E=\"4\" Surfaces=\"1, 6\" Degree=\"3\" TangentRelativeLength=\"0.15\">");
            sb.AppendLine("          <SamplePoints>");
            sb.AppendLine("            <SamplePoint XYZ=\"0.7, 0, -0.019\" />");
            sb.AppendLine("            <SamplePoint XYZ=\"0.86, 0, -0.1\" />");
            sb.AppendLine("          </SamplePoints>");
            sb.AppendLine("        </NurbsCurve>");
            sb.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"11\" Surfaces=\"15, 20\" />");
            sb.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"6\" S=\"13\" E=\"14\" Surfaces=\"3, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"13\" Flag=\"1\" Layer=\"6\" S=\"14\" E=\"15\" Surfaces=\"3, 5\" />");
            sb.AppendLine("        <NurbsCurve Id=\"14\" Flag=\"1\" Layer=\"6\" S=\"16\" E=\"15\" Surfaces=\"3, 6\" Degree=\"3\" TangentRelativeLength=\"0.15\">");
            sb.AppendLine("          <SamplePoints>");
            sb.AppendLine("            <SamplePoint XYZ=\"0.7, 0.19, -0.019\" />");
            sb.AppendLine("            <SamplePoint XYZ=\"0.86, 0.19, -0.1\" />");
            sb.AppendLine("          </SamplePoints>");
            sb.AppendLine("        </NurbsCurve>");
            sb.AppendLine("        <LineSegment Id=\"15\" Flag=\"1\" Layer=\"6\" S=\"17\" E=\"16\" Surfaces=\"3, 7\" />");
            sb.AppendLine("        <LineSegment Id=\"16\" Flag=\"1\" Layer=\"6\" S=\"13\" E=\"17\" Surfaces=\"3, 8\" />");
            sb.AppendLine("        <LineSegment Id=\"17\" Flag=\"1\" Layer=\"6\" S=\"3\" E=\"14\" Surfaces=\"4, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"18\" Flag=\"1\" Layer=\"6\" S=\"2\" E=\"13\" Surfaces=\"4, 8\" />");
            sb.AppendLine("        <LineSegment Id=\"19\" Flag=\"1\" Layer=\"6\" S=\"4\" E=\"15\" Surfaces=\"5, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"20\" Flag=\"1\" Layer=\"6\" S=\"12\" E=\"16\" Surfaces=\"6, 7\" />");
            sb.AppendLine("        <LineSegment Id=\"21\" Flag=\"1\" Layer=\"6\" S=\"1\" E=\"17\" Surfaces=\"7, 8\" />");
            sb.AppendLine("        <LineSegment Id=\"22\" Flag=\"1\" Layer=\"3\" S=\"18\" E=\"19\" Surfaces=\"9, 10\" />");
            sb.AppendLine("        <LineSegment Id=\"23\" Flag=\"1\" Layer=\"3\" S=\"19\" E=\"20\" Surfaces=\"9, 11\" />");
            sb.AppendLine("        <LineSegment Id=\"24\" Flag=\"1\" Layer=\"3\" S=\"20\" E=\"21\" Surfaces=\"9, 12\" />");
            sb.AppendLine("        <LineSegment Id=\"25\" Flag=\"1\" Layer=\"3\" S=\"21\" E=\"22\" Surfaces=\"9, 13\" />");
            sb.AppendLine("        <LineSegment Id=\"26\" Flag=\"1\" Layer=\"3\" S=\"22\" E=\"18\" Surfaces=\"9, 14\" />");
            sb.AppendLine("        <LineSegment Id=\"27\" Flag=\"1\" Layer=\"3\" S=\"8\" E=\"19\" Surfaces=\"10, 11\" />");
            sb.AppendLine("        <LineSegment Id=\"28\" Flag=\"1\" Layer=\"3\" S=\"7\" E=\"18\" Surfaces=\"10, 14\" />");
            sb.AppendLine("        <LineSegment Id=\"29\" Flag=\"1\" Layer=\"3\" S=\"9\" E=\"20\" Surfaces=\"11, 12\" />");
            sb.AppendLine("        <LineSegment Id=\"30\" Flag=\"1\" Layer=\"3\" S=\"5\" E=\"21\" Surfaces=\"12, 13\" />");
            sb.AppendLine("        <LineSegment Id=\"31\" Flag=\"1\" Layer=\"3\" S=\"6\" E=\"22\" Surfaces=\"13, 14\" />");
            sb.AppendLine("        <LineSegment Id=\"32\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"23\" Surfaces=\"15, 19\" />");
            sb.AppendLine("        <LineSegment Id=\"33\" Flag=\"1\" Layer=\"1\" S=\"24\" E=\"23\" Surfaces=\"15, 16\" />");
            sb.AppendLine("        <LineSegment Id=\"34\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"24\" Surfaces=\"15, 21\" />");
            sb.AppendLine("        <LineSegment Id=\"35\" Flag=\"1\" Layer=\"1\" S=\"24\" E=\"25\" Surfaces=\"16, 21\" />");
            sb.AppendLine("        <LineSegment Id=\"36\" Flag=\"1\" Layer=\"1\" S=\"23\" E=\"26\" Surfaces=\"16, 19\" />");
            sb.AppendLine("        <LineSegment Id=\"37\" Flag=\"1\" Layer=\"1\" S=\"10\" E=\"27\" Surfaces=\"20, 21\" />");
            sb.AppendLine("        <LineSegment Id=\"38\" Flag=\"1\" Layer=\"1\" S=\"11\" E=\"28\" Surfaces=\"19, 20\" />");
            sb.AppendLine("        <LineSegment Id=\"39\" Flag=\"1\" Layer=\"1\" S=\"29\" E=\"30\" Surfaces=\"17, 18\" />");
            sb.AppendLine("        <LineSegment Id=\"40\" Flag=\"1\" Layer=\"1\" S=\"30\" E=\"31\" Surfaces=\"17, 18\" />");
            sb.AppendLine("        <LineSegment Id=\"41\" Flag=\"1\" Layer=\"1\" S=\"25\" E=\"27\" Surfaces=\"17, 21\" />");
            sb.AppendLine("        <LineSegment Id=\"42\" Flag=\"1\" Layer=\"1\" S=\"27\" E=\"29\" Surfaces=\"17, 20\" />");
            sb.AppendLine("        <LineSegment Id=\"43\" Flag=\"1\" Layer=\"1\" S=\"29\" E=\"28\" Surfaces=\"18, 20\" />");
            sb.AppendLine("        <LineSegment Id=\"44\" Flag=\"1\" Layer=\"1\" S=\"28\" E=\"26\" Surfaces=\"18, 19\" />");
            sb.AppendLine("        <LineSegment Id=\"45\" Flag=\"1\" Layer=\"1\" S=\"26\" E=\"31\" Surfaces=\"16, 18\" />");
            sb.AppendLine("        <LineSegment Id=\"46\" Flag=\"1\" Layer=\"1\" S=\"31\" E=\"25\" Surfaces=\"16, 17\" />");
            sb.AppendLine("        <LineSegment Id=\"47\" Flag=\"1\" Layer=\"2\" S=\"32\" E=\"34\" />");
            sb.AppendLine("        <LineSegment Id=\"48\" Flag=\"1\" Layer=\"2\" S=\"33\" E=\"35\" />");
            sb.AppendLine("      </Curves>");
            sb.AppendLine("      <Surfaces>");
            // OuterBoundaryEdges lists curve ids around a face, in any direction. Face 1 uses
            // curves 1, 2, 10, 9 and 3, which visit points 2, 3, 4, 12 and 1 and close back at
            // point 2. Curves 10, 9 and 3 are traversed against their S to E direction.
            sb.AppendLine("        <PlanarSurface Id=\"1\" Flag=\"1\" Layer=\"6\" OuterBoundaryEdges=\"1, 2, 10, 9, 3\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"3\" OuterBoundaryEdges=\"6, 7, 8, 4, 5\" Solids=\"2\" />");
            sb.AppendLine("        <PlanarSurface Id=\"3\" Flag=\"1\" Layer=\"6\" OuterBoundaryEdges=\"12, 13, 14, 15, 16\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"6\" OuterBoundaryEdges=\"1, 17, 12, 18\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"6\" OuterBoundaryEdges=\"2, 19, 13, 17\" Solids=\"1\" />");
            sb.AppendLine("        <RuledSurface Id=\"6\" Flag=\"1\" Layer=\"6\" OuterBoundaryEdges=\"10, 19, 14, 20\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"7\" Flag=\"1\" Layer=\"6\" OuterBoundaryEdges=\"9, 20, 15, 21\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"8\" Flag=\"1\" Layer=\"6\" OuterBoundaryEdges=\"3, 21, 16, 18\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"9\" Flag=\"1\" Layer=\"3\" OuterBoundaryEdges=\"22, 23, 24, 25, 26\" Solids=\"2\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"10\" Flag=\"1\" Layer=\"3\" OuterBoundaryEdges=\"6, 27, 22, 28\" Solids=\"2\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"11\" Flag=\"1\" Layer=\"3\" OuterBoundaryEdges=\"7, 29, 23, 27\" Solids=\"2\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"12\" Flag=\"1\" Layer=\"3\" OuterBoundaryEdges=\"8, 30, 24, 29\" Solids=\"2\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"13\" Flag=\"1\" Layer=\"3\" OuterBoundaryEdges=\"4, 31, 25, 30\" Solids=\"2\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"14\" Flag=\"1\" Layer=\"3\" OuterBoundaryEdges=\"5, 28, 26, 31\" Solids=\"2\" />");
            // Face 15 is base curve 11 (point 10 to point 11 at y = 0) swept by 0, 0.19, 0. The
            // sweep lands on curve 33 between points 24 and 23 at y = 0.19.
            sb.AppendLine("        <ExtrudedSurface Id=\"15\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"11, 32, 33, 34\" Solids=\"3\" BaseCurve=\"11\" ExtrusionVector=\"0, 0.19, 0\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"16\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"46, 35, 33, 36, 45\" Solids=\"3\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"17\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"46, 41, 42, 39, 40\" Solids=\"3\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"18\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"45, 40, 39, 43, 44\" Solids=\"3\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"19\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"44, 36, 32, 38\" Solids=\"3\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"20\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"43, 38, 11, 37, 42\" Solids=\"3\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"21\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"41, 37, 34, 35\" Solids=\"3\" />");
            sb.AppendLine("      </Surfaces>");
            sb.AppendLine("      <Solids>");
            // Solids 1 and 2 are front faces 1 and 2 extruded by 0.19 along y, the same gap that
            // separates the front and back rows of points. Solid 3 is a GeneralBrep given only by
            // its seven outer surfaces, listed in no particular order.
            sb.AppendLine("        <ExtrudedSolid Id=\"1\" Flag=\"1\" Layer=\"6\" OuterSurfaces=\"1, 3, 4, 5, 6, 7, 8\" BaseSurface=\"1\" ExtrusionVector=\"0, 0.19, 0\" />");
            sb.AppendLine("        <ExtrudedSolid Id=\"2\" Flag=\"1\" Layer=\"3\" OuterSurfaces=\"2, 9, 10, 11, 12, 13, 14\" BaseSurface=\"2\" ExtrusionVector=\"0, 0.19, 0\" />");
            sb.AppendLine("        <GeneralBrep Id=\"3\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"18, 17, 20, 15, 21, 16, 19\" />");
            sb.AppendLine("      </Solids>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <GlobalParameters>");
            sb.AppendLine("      <GlobalParameter Id=\"1\" Name=\"diff\" Expression=\"-0.15\" RegistredEntities=\"P4\" />");
            sb.AppendLine("    </GlobalParameters>");
            sb.AppendLine("    <Layers>");
            // The assertions treat Flag as visibility, with 1 read as visible and 0 as hidden.
            // Only layer 6 sets IsActive, so the others are expected inactive. Member lists for
            // layers 3 and 6 are in shuffled order.
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Plate1\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" Points=\"10, 11, 23, 24, 25, 26, 27, 28, 29, 30, 31\" Curves=\"11, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46\" Surfaces=\"15, 16, 17, 18, 19, 20, 21\" Solids=\"3\" Color=\"#FF808080\" />");
            sb.AppendLine("      <Layer Id=\"2\" Name=\"Bars\" Flag=\"0\" OrderIndex=\"1\" IsTransparent=\"True\" Points=\"32, 33, 34, 35\" Curves=\"47, 48\" Color=\"#FF008000\" />");
            sb.AppendLine("      <Layer Id=\"3\" Name=\"Plate2\" Flag=\"0\" OrderIndex=\"2\" IsTransparent=\"True\" Points=\"21, 20, 22, 19, 18, 5, 9, 6, 8, 7\" Curves=\"24, 25, 30, 23, 29, 26, 31, 22, 27, 28, 4, 8, 7, 5, 6\" Surfaces=\"9, 12, 14, 11, 13, 10, 2\" Solids=\"2\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <Layer Id=\"6\" Name=\"Solid\" Flag=\"1\" OrderIndex=\"3\" IsTransparent=\"False\" IsActive=\"True\" Points=\"13, 17, 14, 16, 15, 2, 1, 3, 12, 4\" Curves=\"12, 16, 18, 15, 21, 13, 17, 14, 20, 19, 1, 3, 9, 2, 10\" Surfaces=\"3, 4, 8, 7, 5, 6, 1\" Solids=\"1\" Color=\"#FFFFA500\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");

            // Both global settings are assigned before the helper call, so they are already in
            // effect when the document is read.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;

            // The helper receives the built text and returns nothing the test uses. Everything
            // below is read from DataCenter.Instance, and the geometry validity check runs before
            // any layer is inspected.
            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            DeserializeHelper.CheckGeometryValidity();

            // The four entity collections are fetched once, after the helper call, and are indexed
            // by entity id below. For example, gm_points_collection[10] is point 10.
            GmPointsCollection gm_points_collection = DataCenter.Instance.GmPoints;
            GmCurvesCollection gm_curves_collection = DataCenter.Instance.GmCurves;
            GmSurfacesCollection gm_surfaces_collection = DataCenter.Instance.GmSurfaces;
            GmSolidsCollection gm_solids_collection = DataCenter.Instance.GmSolids;

            Layer layer;
            // Layers is indexed by layer id, not by position. This is why Layers[6] below returns
            // the layer named Solid even though only four layers exist.
            layer = DataCenter.Instance.Layers[1];

            Assert.AreEqual(layer.Name, "Plate1");
            // Flag="1" in the XML is expected to come back as IsVisible true. Layer 2, with
            // Flag="0", is checked for false further down.
            Assert.AreEqual(layer.IsVisible, true);
            Assert.AreEqual(layer.OrderIndex, 0);
            Assert.AreEqual(layer.IsTransparent, false);
            // Layer 1 has no IsActive attribute, so it is expected to be inactive.
            Assert.AreEqual(layer.IsActive, false);

            Color color = default(Color);
            // The expected Color is parsed from the same text as the layer's Color attribute and
            // compared with the Color equality operator, which compares channel values.
            ParserHelper.TryParse("#FF808080", out color);
            Assert.IsTrue(layer.Color == color);

            int[] ids;

            // Each block parses the same id list as the layer's XML attribute. If parsing returned
            // false, the block would be skipped and none of its asserts would run. For each id,
            // the test checks both directions of the link: the entity is among the layer's values,
            // and the entity's Layer is that same layer object.
            if (ParserHelper.TryParseArraySeparatedByComma("10, 11, 23, 24, 25, 26, 27, 28, 29, 30, 31", out ids))
            {
                foreach (int id in ids)
                {
                    GmPoint point = gm_points_collection[id];
                    // Contains is the LINQ extension over the layer's values and uses default
                    // equality. It does a linear scan, so the order of the ids in the list doesn't
                    // matter.
                    Assert.IsTrue(layer.Points.Values.Contains(point));
                    Assert.AreEqual(point.Layer, layer);
                }
            }

            // All 16 curve ids here belong to layer 1's plate, including base curve 11 of the
            // extruded face 15.
            if (ParserHelper.TryParseArraySeparatedByComma("11, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46", out ids))
            {
                foreach (int id in ids)
                {
                    GmCurve curve = gm_curves_collection[id];
                    Assert.IsTrue(layer.Curves.Values.Contains(curve));
                    Assert.AreEqual(curve.Layer, layer);
                }
            }

            // These are the seven faces of the GeneralBrep solid 3, taken in ascending order here,
            // while the solid itself lists them shuffled.
            if (ParserHelper.TryParseArraySeparatedByComma("15, 16, 17, 18, 19, 20, 21", out ids))
            {
                foreach (int id in ids)
                {
                    GmSurface surface = gm_surfaces_collection[id];
                    Assert.IsTrue(layer.Surfaces.Values.Contains(surface));
                    Assert.AreEqual(surface.Layer, layer);
                }
            }

            GmSolid solid;
            // Solid 3, the GeneralBrep, is the only solid on layer 1.
            solid = gm_solids_collection[3];
            Assert.IsTrue(layer.Solids.Values.Contains(solid));
            Assert.AreEqual(solid.Layer, layer);

            // The Bars layer holds four points and two curves, with no surfaces and no solids.
            layer = DataCenter.Instance.Layers[2];

            Assert.AreEqual(layer.Name, "Bars");
            // Flag="0" on Bars is expected to come back as a hidden layer.
            Assert.AreEqual(layer.IsVisible, false);
            Assert.AreEqual(layer.OrderIndex, 1);
            Assert.AreEqual(layer.IsTransparent, true);
            Assert.AreEqual(layer.IsActive, false);

            // The same color variable is reused. The parse overwrites the value left from layer 1
            // before the comparison.
            ParserHelper.TryParse("#FF008000", out color);
            Assert.IsTrue(layer.Color == color);

            if (ParserHelper.TryParseArraySeparatedByComma("32, 33, 34, 35", out ids))
            {
                foreach (int id in ids)
                {
                    GmPoint point = gm_points_collection[id];
                    Assert.IsTrue(layer.Points.Values.Contains(point));
                    Assert.AreEqual(point.Layer, layer);
                }
            }

            // Curves 47 and 48 are the two bars. They name no surfaces, so membership here is
            // their only link into a structure.
            if (ParserHelper.TryParseArraySeparatedByComma("47, 48", out ids))
            {
                foreach (int id in ids)
                {
                    GmCurve curve = gm_curves_collection[id];
                    Assert.IsTrue(layer.Curves.Values.Contains(curve));
                    Assert.AreEqual(curve.Layer, layer);
                }
            }

            // Layer 6 holds solid 1 with the curved edges 10 and 14 and ruled surface 6.
            layer = DataCenter.Instance.Layers[6];

            Assert.AreEqual(layer.Name, "Solid");
            Assert.AreEqual(layer.IsVisible, true);
            Assert.AreEqual(layer.OrderIndex, 3);
            Assert.AreEqual(layer.IsTransparent, false);
            // This is the only layer whose XML carries IsActive="True".
            Assert.AreEqual(layer.IsActive, true);

            // The ids are in the same shuffled order as in the XML. Membership is checked with
            // Contains, so the order is never compared.
            if (ParserHelper.TryParseArraySeparatedByComma("13, 17, 14, 16, 15, 2, 1, 3, 12, 4", out ids))
            {
                foreach (int id in ids)
                {
                    GmPoint point = gm_points_collection[id];
                    Assert.IsTrue(layer.Points.Values.Contains(point));
                    Assert.AreEqual(point.Layer, layer);
                }
            }

            // The list includes both NURBS curves, 10 and 14, alongside the straight segments of
            // the same layer.
            if (ParserHelper.TryParseArraySeparatedByComma("12, 16, 18, 15, 21, 13, 17, 14, 20, 19, 1, 3, 9, 2, 10", out ids))
            {
                foreach (int id in ids)
                {
                    GmCurve curve = gm_curves_collection[id];
                    Assert.IsTrue(layer.Curves.Values.Contains(curve));
                    Assert.AreEqual(curve.Layer, layer);
                }
            }

            // Surface 6 here is the ruled surface between the two NURBS curves.
            if (ParserHelper.TryParseArraySeparatedByComma("3, 4, 8, 7, 5, 6, 1", out ids))
            {
                foreach (int id in ids)
                {
                    GmSurface surface = gm_surfaces_collection[id];
                    Assert.IsTrue(layer.Surfaces.Values.Contains(surface));
                    Assert.AreEqual(surface.Layer, layer);
                }
            }

            // Solid 1 is read straight from DataCenter.Instance.GmSolids rather than through the
            // local taken earlier. Both come from the same property.
            solid = DataCenter.Instance.GmSolids[1];
            Assert.IsTrue(layer.Solids.Values.Contains(solid));
            Assert.AreEqual(solid.Layer, layer);
        }

        /// <summary>
        /// Covers a unit cube split into layers by entity kind: the solid on layer 1, faces on 2,
        /// edges on 3 and vertices on 4. The layers are nested in a chain 1, 2, 3, 4 through
        /// matching ChildLayers and ParentLayer attributes, and the test checks the links in both
        /// directions along with the entity counts.
        /// </summary>
        [TestMethod]
        public void DeserializeLayers_Cube()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry>");
            sb.AppendLine("      <Points>");
            // Vertices span x from 0 to 1, y from -1.5 to -0.5 and z from 0 to 1. For example,
            // -0.5 - (-1.5) = 1, so every side is length 1.
            sb.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"4\" XYZ=\"1, -1.5, 0\" Curves=\"2, 3, 12\" />");
            sb.AppendLine("        <Point Id=\"2\" Flag=\"1\" Layer=\"4\" XYZ=\"0, -1.5, 0\" Curves=\"3, 4, 11\" />");
            sb.AppendLine("        <Point Id=\"3\" Flag=\"1\" Layer=\"4\" XYZ=\"0, -0.5, 0\" Curves=\"4, 5, 10\" />");
            sb.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"4\" XYZ=\"1, -0.5, 0\" Curves=\"5, 6, 12\" />");
            sb.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"4\" XYZ=\"1, -0.5, 1\" Curves=\"1, 6, 7\" />");
            sb.AppendLine("        <Point Id=\"6\" Flag=\"1\" Layer=\"4\" XYZ=\"1, -1.5, 1\" Curves=\"1, 2, 9\" />");
            sb.AppendLine("        <Point Id=\"7\" Flag=\"1\" Layer=\"4\" XYZ=\"0, -0.5, 1\" Curves=\"7, 8, 10\" />");
            sb.AppendLine("        <Point Id=\"8\" Flag=\"1\" Layer=\"4\" XYZ=\"0, -1.5, 1\" Curves=\"8, 9, 11\" />");
            sb.AppendLine("      </Points>");
            sb.AppendLine("      <Curves>");
            sb.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"3\" S=\"5\" E=\"6\" Surfaces=\"3, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"3\" S=\"6\" E=\"1\" Surfaces=\"2, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"3\" S=\"1\" E=\"2\" Surfaces=\"1, 2\" />");
            sb.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"3\" S=\"2\" E=\"3\" Surfaces=\"1, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"3\" S=\"3\" E=\"4\" Surfaces=\"1, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"3\" S=\"4\" E=\"5\" Surfaces=\"5, 6\" />");
            sb.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"3\" S=\"5\" E=\"7\" Surfaces=\"3, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"3\" S=\"7\" E=\"8\" Surfaces=\"3, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"9\" Flag=\"1\" Layer=\"3\" S=\"8\" E=\"6\" Surfaces=\"2, 3\" />");
            sb.AppendLine("        <LineSegment Id=\"10\" Flag=\"1\" Layer=\"3\" S=\"3\" E=\"7\" Surfaces=\"4, 5\" />");
            sb.AppendLine("        <LineSegment Id=\"11\" Flag=\"1\" Layer=\"3\" S=\"2\" E=\"8\" Surfaces=\"2, 4\" />");
            sb.AppendLine("        <LineSegment Id=\"12\" Flag=\"1\" Layer=\"3\" S=\"4\" E=\"1\" Surfaces=\"1, 6\" />");
            sb.AppendLine("      </Curves>");
            sb.AppendLine("      <Surfaces>");
            // There are six four-sided faces over twelve edges. Each edge lists exactly the two
            // faces it bounds.
            sb.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Layer=\"2\" OuterBoundaryEdges=\"12, 3, 4, 5\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"2\" OuterBoundaryEdges=\"9, 2, 3, 11\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Layer=\"2\" OuterBoundaryEdges=\"1, 9, 8, 7\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Layer=\"2\" OuterBoundaryEdges=\"8, 11, 4, 10\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"2\" OuterBoundaryEdges=\"10, 7, 6, 5\" Solids=\"1\" />");
            sb.AppendLine("        <PolygonalSurface Id=\"6\" Flag=\"1\" Layer=\"2\" OuterBoundaryEdges=\"6, 1, 2, 12\" Solids=\"1\" />");
            sb.AppendLine("      </Surfaces>");
            sb.AppendLine("      <Solids>");
            // The single solid lists its six faces in arbitrary order.
            sb.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" Layer=\"1\" OuterSurfaces=\"3, 6, 5, 4, 1, 2\" />");
            sb.AppendLine("      </Solids>");
            sb.AppendLine("    </Geometry>");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Layers>");
            // Layer 1 holds only the solid and names layer 2 as its only child. Layers 2 and 3
            // each name a parent and one child. Layer 4 has no ChildLayers and ends the chain.
            // Layer 3 is frozen and layer 4 is active.
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Cube\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"True\" Color=\"#FF008000\" ChildLayers=\"2\" Solids=\"1\" />");
            sb.AppendLine("      <Layer Id=\"2\" Name=\"Surfaces\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" Color=\"#FFFF6347\" ParentLayer=\"1\" ChildLayers=\"3\" Surfaces=\"1, 2, 3, 4, 5, 6\" />");
            sb.AppendLine("      <Layer Id=\"3\" Name=\"Curves\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" Color=\"#FF808080\" IsFrozen=\"True\" ParentLayer=\"2\" ChildLayers=\"4\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12\" />");
            sb.AppendLine("      <Layer Id=\"4\" Name=\"Points\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" Color=\"#FFFFA500\" IsActive=\"True\" ParentLayer=\"3\" Points=\"1, 2, 3, 4, 5, 6, 7, 8\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");

            // Only AnalysisType is assigned here. SpaceType keeps whatever value ProjectSettings
            // holds at this point.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            DeserializeHelper.CheckGeometryValidity();

            // Layer (1)
            Layer layer_1 = DataCenter.Instance.Layers[1];

            // Layer (2)
            Layer layer_2 = DataCenter.Instance.Layers[2];

            // Layer (3)
            Layer layer_3 = DataCenter.Instance.Layers[3];

            // Layer (4)
            Layer layer_4 = DataCenter.Instance.Layers[4];

            // First() throws when ChildNodes or Solids.Values is empty. A missing link therefore
            // fails the test with an exception instead of an unequal comparison.
            Assert.AreEqual(layer_1.IsTransparent, true);
            Assert.AreEqual(layer_1.ChildNodes.First(), layer_2);
            Assert.AreEqual(layer_1.Solids.Values.First(), DataCenter.Instance.GmSolids[1]);
            Assert.AreEqual(DataCenter.Instance.GmSolids[1].Layer, layer_1);
            Assert.AreEqual(layer_2.IsTransparent, false);
            Assert.AreEqual(layer_2.ParentNode, layer_1);
            Assert.AreEqual(layer_2.ChildNodes.First(), layer_3);
            // The counts match the six surface ids listed for layer 2 and the twelve curve ids
            // listed for layer 3.
            Assert.AreEqual(layer_2.Surfaces.Count, 6);
            Assert.AreEqual(layer_3.IsFrozen, true);
            Assert.AreEqual(layer_3.ParentNode, layer_2);
            Assert.AreEqual(layer_3.ChildNodes.First(), layer_4);
            Assert.AreEqual(layer_3.Curves.Count, 12);
            Assert.AreEqual(layer_4.IsActive, true);
            Assert.AreEqual(layer_4.ParentNode, layer_3);
            // Layer 4 has no ChildLayers attribute, so its child collection is expected to exist
            // and be empty.
            Assert.AreEqual(layer_4.ChildNodes.Count, 0);
        }

        /// <summary>
        /// An empty Geometry element is paired with ten layers that form three trees: 1 with
        /// children 4 and 5, 2 with children 6 and 10, 6 with children 7 and 8, and 3 with child 9.
        /// With no entities involved, the test checks the tree links both ways plus some
        /// visibility, transparency, frozen and active flags.
        /// </summary>
        [TestMethod]
        public void DeserializeLayers_WithoutGeometry()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<Data>");
            sb.AppendLine("    <Geometry />");
            sb.AppendLine("    <LoadCases>");
            sb.AppendLine("      <AmLoadCase Id=\"1\" Name=\"Body force\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"BodyForce\" LoadCategory=\"DeadLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FF008000\" />");
            sb.AppendLine("      <AmLoadCase Id=\"2\" Name=\"Supports\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Supports\" LoadCategory=\"Undefined\" ApplyInAllSubsteps=\"False\" Color=\"#FF0000FF\" />");
            sb.AppendLine("      <AmLoadCase Id=\"3\" Name=\"Forces\" Flag=\"1\" AutomaticName=\"True\" Multiplier=\"1\" LoadType=\"Forces\" LoadCategory=\"LiveLoad\" ApplyInAllSubsteps=\"False\" Color=\"#FFFF0000\" />");
            sb.AppendLine("    </LoadCases>");
            sb.AppendLine("    <SolutionParameters>");
            sb.AppendLine("      <AmParameters Id=\"1\" Name=\"Newton-Raphson\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"NewtonRaphson\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("      <AmParameters Id=\"2\" Name=\"Arc-Length\" AutomaticName=\"True\" UseLineSearch=\"False\" UseCustomBreakCriteria=\"False\" UseIterationWithLowestError=\"False\" RepeatNoConvergedStep=\"False\">");
            sb.AppendLine("        <General SolutionMethod=\"ArcLength\" OptimizationAlgorithm=\"Sloan\" SolutionMethodSubtype=\"ModifiedNR\" LinearSolver=\"PARDISO\" ExtendAccuracyFactor=\"2\" PardisoRequiredAccuracy=\"1E-08\" IterationLimit=\"60\" NegligibleSizeType=\"Relative\" NegligibleSizeRelative=\"1E-06\" ConvergenceMainCriteria_1=\"0.01\" ConvergenceMainCriteria_2=\"0.01\" ConvergenceMainCriteria_3=\"0.01\" ConvergenceMainCriteria_4=\"0.0001\" />");
            sb.AppendLine("        <ArcLength ArcLengthType=\"ConsistentlyLinearised\" ArcLengthOptimization=\"Constant\" LoadDisplacementRatio=\"0.2\" LoadingDisplacement=\"RatioConstant\" ReferenceNumberOfIterations=\"10\" BaseStepLength=\"First\" StepLengthAtNode=\"False\" />");
            sb.AppendLine("      </AmParameters>");
            sb.AppendLine("    </SolutionParameters>");
            sb.AppendLine("    <Layers>");
            sb.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF008000\" ChildLayers=\"4, 5\" />");
            // Layer 2 is hidden and frozen. Its child layer 10 is the one marked IsActive, and the
            // test still expects layer 10 to come back active.
            sb.AppendLine("      <Layer Id=\"2\" Name=\"Layer (2)\" Flag=\"0\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FFFF6347\" IsFrozen=\"True\" ChildLayers=\"6, 10\" />");
            sb.AppendLine("      <Layer Id=\"3\" Name=\"Layer (3)\" Flag=\"1\" OrderIndex=\"2\" IsTransparent=\"True\" Color=\"#FF808080\" ChildLayers=\"9\" />");
            sb.AppendLine("      <Layer Id=\"4\" Name=\"Layer (4)\" Flag=\"0\" OrderIndex=\"0\" IsTransparent=\"False\" Color=\"#FFFFA500\" IsFrozen=\"True\" ParentLayer=\"1\" />");
            sb.AppendLine("      <Layer Id=\"5\" Name=\"Layer (5)\" Flag=\"0\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FFF0E68C\" IsFrozen=\"True\" ParentLayer=\"1\" />");
            sb.AppendLine("      <Layer Id=\"6\" Name=\"Layer (6)\" Flag=\"0\" OrderIndex=\"0\" IsTransparent=\"False\" Color=\"#FFFFC0CB\" ParentLayer=\"2\" ChildLayers=\"7, 8\" />");
            sb.AppendLine("      <Layer Id=\"7\" Name=\"Layer (7)\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"True\" Color=\"#FFFFD700\" ParentLayer=\"6\" />");
            sb.AppendLine("      <Layer Id=\"8\" Name=\"Layer (8)\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"True\" Color=\"#FFA52A2A\" ParentLayer=\"6\" />");
            sb.AppendLine("      <Layer Id=\"9\" Name=\"Layer (9)\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" Color=\"#FFFF00FF\" ParentLayer=\"3\" />");
            sb.AppendLine("      <Layer Id=\"10\" Name=\"Layer (10)\" Flag=\"1\" OrderIndex=\"1\" IsTransparent=\"False\" Color=\"#FF00008B\" IsActive=\"True\" ParentLayer=\"2\" />");
            sb.AppendLine("    </Layers>");
            sb.AppendLine("  </Data>");

            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;

            DeserializeHelper.DeserializeSerializeDeserialize(sb);
            DeserializeHelper.CheckGeometryValidity();

            // Layer 1
            Layer layer_1 = DataCenter.Instance.Layers[1];

            // Layer (2)
            Layer layer_2 = DataCenter.Instance.Layers[2];

            // Layer (3)
            Layer layer_3 = DataCenter.Instance.Layers[3];

            // Layer (4)
            Layer layer_4 = DataCenter.Instance.Layers[4];

            // Layer (5)
            Layer layer_5 = DataCenter.Instance.Layers[5];

            // Layer (6)
            Layer layer_6 = DataCenter.Instance.Layers[6];

            // Layer (7)
            Layer layer_7 = DataCenter.Instance.Layers[7];

            // Layer (8)
            Layer layer_8 = DataCenter.Instance.Layers[8];

            // Layer (9)
            Layer layer_9 = DataCenter.Instance.Layers[9];

            // Layer (10)
            Layer layer_10 = DataCenter.Instance.Layers[10];

            // Where a layer has two children, Contains is used so that no order of ChildNodes is
            // assumed. First() is used only where the XML gives a single child, as with layer 3.
            Assert.IsTrue(layer_1.ChildNodes.Contains(layer_4));
            Assert.IsTrue(layer_1.ChildNodes.Contains(layer_5));
            Assert.AreEqual(layer_4.ParentNode, layer_1);
            Assert.AreEqual(layer_5.ParentNode, layer_1);
            Assert.AreEqual(layer_1.IsTransparent, false);

            // The name must come back exactly as written, parentheses included.
            Assert.AreEqual(layer_2.Name, "Layer (2)");
            Assert.IsTrue(layer_2.ChildNodes.Contains(layer_6));
            Assert.IsTrue(layer_2.ChildNodes.Contains(layer_10));
            Assert.AreEqual(layer_6.ParentNode, layer_2);
            Assert.AreEqual(layer_10.ParentNode, layer_2);

            Assert.AreEqual(layer_3.IsTransparent, true);
            Assert.AreEqual(layer_3.ChildNodes.First(), layer_9);
            Assert.AreEqual(layer_9.ParentNode, layer_3);

            // Layers 4, 5 and 6 carry Flag="0" and are expected hidden. Layers 4 and 5 also carry
            // IsFrozen="True".
            Assert.AreEqual(layer_4.IsVisible, false);
            Assert.AreEqual(layer_4.IsTransparent, false);
            Assert.AreEqual(layer_4.IsFrozen, true);

            Assert.AreEqual(layer_5.IsVisible, false);
            Assert.AreEqual(layer_5.IsTransparent, false);
            Assert.AreEqual(layer_5.IsFrozen, true);

            Assert.AreEqual(layer_6.IsVisible, false);
            Assert.IsTrue(layer_6.ChildNodes.Contains(layer_7));
            Assert.IsTrue(layer_6.ChildNodes.Contains(layer_8));
            Assert.AreEqual(layer_7.ParentNode, layer_6);
            Assert.AreEqual(layer_8.ParentNode, layer_6);

            Assert.AreEqual(layer_10.IsActive, true);
        }

        /// <summary>
        /// A project saved after its Layer 1 was deleted, opened (Open clears the model, then its
        /// worker, run here in its place, reads the file and finishes): its own layer comes back
        /// alone and active, so no stray Layer 1 is active or saved next time.
        /// </summary>
        [TestMethod]
        public void DeserializeLayers_WithoutLayer1_OpenKeepsTheSavedActiveLayer()
        {
            // The document has a single layer, with id 2, marked active. No layer with id 1
            // appears anywhere in it.
            var project = XDocument.Parse("<Data><Geometry /><Layers><Layer Id=\"2\" Name=\"Layer 2\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" Color=\"#FF008000\" IsActive=\"True\" /></Layers></Data>");

            // Open also resets the window manager's views (none here).
            if (PreWindowManager.Instance == null)
                new PreWindowManager(null, null);
            // The project content doesn't come from this file name. It reaches the model on the
            // next line, where the Data root element is passed to Deserialize with a null second
            // argument.
            ProjectOpenCommand.OpenProject("Layer 2.pre", false);
            DataCenter.Instance.Deserialize(project.Root, null);
            // The assertions run only after this finalize call, so they check the layers and
            // active layer as this step leaves them.
            DataCenter.Instance.FinalizeImportingOrDeserializing();
            ActiveState.Log = null;

            // Single() throws unless exactly one layer exists. Any extra layer next to layer 2,
            // such as a recreated Layer 1, fails the test here, before the name is compared.
            Assert.AreEqual("Layer 2", DataCenter.Instance.Layers.Single().Name);
            // AreSame compares references. The active layer must be the very object stored under
            // id 2, not an equal copy.
            Assert.AreSame(DataCenter.Instance.Layers[2], ActiveState.Layer);
        }
    }
}
