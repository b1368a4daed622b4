/*
 * Round-trips an XML project document through the deserializer and checks that analytic-model
 * monitors come back with their settings and their links to geometry. The single test builds a
 * square pyramid: five points, eight line segments, five polygonal surfaces and one faceted brep.
 * It adds six AmMonitor records attached to the solid, to surfaces and to points, plus one layer.
 * It passes the text to DeserializeHelper and reads the result from the DataCenter.Instance
 * singleton. MSTest calls TestClassInitialize once, then TestInitialize before and TestCleanup
 * after each test, all delegating to CommonUnitTestsClass.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Serialization {
    /// <summary>
    /// Summary description for DeserializeAmMonitors
    /// </summary>
    [TestClass]
    public class DeserializeAmMonitors {
        /// <summary>
        /// Backing field for TestContext, which MSTest assigns through the property before tests
        /// run.
        /// </summary>
        private TestContext testContextInstance;

        public DeserializeAmMonitors() { }

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext {
            get {
                return testContextInstance;
            }
            set {
                testContextInstance = value;
            }
        }

        /// <summary>
        /// Initialize class
        /// </summary>
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext) {
            // The supplied testContext is not used; shared setup for the test project happens in
            // the common helper.
            CommonUnitTestsClass.TestClassInitialize();
        }

        /// <summary>
        /// Executes after each test
        /// </summary>
        [TestCleanup]
        public void TestCleanup() {
            // Shared per-test teardown runs after each test, so state left in the DataCenter
            // singleton by one test is handled in one place.
            CommonUnitTestsClass.TestCleanup();
        }

        /// <summary>
        /// Executes before each test method
        /// </summary>
        [TestInitialize]
        public void TestInitialize() {
            // The Deserializing flag is raised before the shared per-test initialization, so that
            // initialization already sees it set.
            ActiveState.Deserializing = true;
            CommonUnitTestsClass.TestInitialize(false);
        }

        #region ElementMonitorTests

        /// <summary>
        /// Tests deserializing of monitors
        /// </summary>
        [TestMethod]
        public void DeserializeAmMonitor() {
            // The document is assembled line by line. Ids in it cross-reference each other, so the
            // numbering below must stay consistent when entries are added or removed.
            StringBuilder s = new StringBuilder();
            s.AppendLine("<Data>");
            s.AppendLine("    <Geometry>");
            s.AppendLine("      <Points>");
            // Each point lists the curves that meet at it. Point 1 at the origin touches base
            // edges 1 and 4 and slanted edge 5 to the apex, point 5 at (1, 1, 2).
            s.AppendLine("        <Point Id=\"1\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 0, 0\" Curves=\"1, 4, 5\" />");
            // Point 2 names monitor 6 in its Monitors attribute, and monitor 6 names point 2 in
            // GeometryIds, so the link is stated from both sides.
            s.AppendLine("        <Point Id=\"2\" Flag=\"1\" Monitors=\"6\" Layer=\"1\" XYZ=\"2, 0, 0\" Curves=\"1, 2, 6\" />");
            s.AppendLine("        <Point Id=\"3\" Flag=\"1\" Monitors=\"5\" Layer=\"1\" XYZ=\"2, 2, 0\" Curves=\"2, 3, 7\" />");
            s.AppendLine("        <Point Id=\"4\" Flag=\"1\" Layer=\"1\" XYZ=\"0, 2, 0\" Curves=\"3, 4, 8\" />");
            s.AppendLine("        <Point Id=\"5\" Flag=\"1\" Layer=\"1\" XYZ=\"1, 1, 2\" Curves=\"5, 6, 7, 8\" />");
            s.AppendLine("      </Points>");
            s.AppendLine("      <Curves>");
            // S and E give the start and end point ids. Surfaces lists the two faces sharing the
            // edge, matching each surface's OuterBoundaryEdges.
            s.AppendLine("        <LineSegment Id=\"1\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"2\" Surfaces=\"1, 2\" />");
            s.AppendLine("        <LineSegment Id=\"2\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"3\" Surfaces=\"1, 3\" />");
            s.AppendLine("        <LineSegment Id=\"3\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"4\" Surfaces=\"1, 4\" />");
            s.AppendLine("        <LineSegment Id=\"4\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"1\" Surfaces=\"1, 5\" />");
            // Segments 5 to 8 run from each base corner to the apex point 5.
            s.AppendLine("        <LineSegment Id=\"5\" Flag=\"1\" Layer=\"1\" S=\"1\" E=\"5\" Surfaces=\"2, 5\" />");
            s.AppendLine("        <LineSegment Id=\"6\" Flag=\"1\" Layer=\"1\" S=\"2\" E=\"5\" Surfaces=\"2, 3\" />");
            s.AppendLine("        <LineSegment Id=\"7\" Flag=\"1\" Layer=\"1\" S=\"3\" E=\"5\" Surfaces=\"3, 4\" />");
            s.AppendLine("        <LineSegment Id=\"8\" Flag=\"1\" Layer=\"1\" S=\"4\" E=\"5\" Surfaces=\"4, 5\" />");
            s.AppendLine("      </Curves>");
            s.AppendLine("      <Surfaces>");
            // Surface 1 is the square base bounded by edges 1 to 4, and it carries monitor 4.
            // Surfaces 2 to 5 are the triangular sides, each closed by one base edge and two
            // slanted edges.
            s.AppendLine("        <PolygonalSurface Id=\"1\" Flag=\"1\" Monitors=\"4\" Layer=\"1\" OuterBoundaryEdges=\"1, 2, 3, 4\" Solids=\"1\" />");
            s.AppendLine("        <PolygonalSurface Id=\"2\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"1, 6, 5\" Solids=\"1\" />");
            s.AppendLine("        <PolygonalSurface Id=\"3\" Flag=\"1\" Monitors=\"3\" Layer=\"1\" OuterBoundaryEdges=\"2, 7, 6\" Solids=\"1\" />");
            s.AppendLine("        <PolygonalSurface Id=\"4\" Flag=\"1\" Monitors=\"2\" Layer=\"1\" OuterBoundaryEdges=\"3, 8, 7\" Solids=\"1\" />");
            s.AppendLine("        <PolygonalSurface Id=\"5\" Flag=\"1\" Layer=\"1\" OuterBoundaryEdges=\"4, 5, 8\" Solids=\"1\" />");
            s.AppendLine("      </Surfaces>");
            s.AppendLine("      <Solids>");
            // The single solid is bounded by all five surfaces and is linked to monitor 1.
            s.AppendLine("        <FacetedBrep Id=\"1\" Flag=\"1\" Monitors=\"1\" Layer=\"1\" OuterSurfaces=\"1, 2, 3, 4, 5\" />");
            s.AppendLine("      </Solids>");
            s.AppendLine("    </Geometry>");
            s.AppendLine("    <Monitors>");
            // Monitor 1 targets the solid with all six components enabled and Summation as its
            // math operation.
            s.AppendLine("      <AmMonitor Id=\"1\" Name=\"My monitor\" Flag=\"1\" Description=\"This is description\" AutomaticName=\"False\" SubjectType=\"Solid\" GeometryIds=\"1\" OutputDataType=\"StressR3\" DrawEachIteration=\"True\" Component1=\"True\" Component2=\"True\" Component3=\"True\" Component4=\"True\" Component5=\"True\" Component6=\"True\" MathOperation=\"Summation\" />");
            // Monitors 2 to 4 target surfaces 4, 3 and 1, matching the Monitors attributes on
            // those surfaces.
            s.AppendLine("      <AmMonitor Id=\"2\" Name=\"CurveMonitor\" Flag=\"1\" Description=\"Optional description\" AutomaticName=\"False\" SubjectType=\"Surface\" GeometryIds=\"4\" OutputDataType=\"Reactions\" DrawEachIteration=\"True\" Component1=\"True\" Component2=\"True\" Component3=\"True\" Component4=\"True\" Component5=\"True\" Component6=\"True\" MathOperation=\"Minimum\" />");
            s.AppendLine("      <AmMonitor Id=\"3\" Name=\"CurveMonitor (2)\" Flag=\"1\" Description=\"Optional description\" AutomaticName=\"False\" SubjectType=\"Surface\" GeometryIds=\"3\" OutputDataType=\"Reactions\" DrawEachIteration=\"True\" Component1=\"True\" Component2=\"True\" Component3=\"True\" Component4=\"True\" Component5=\"True\" Component6=\"True\" MathOperation=\"Minimum\" />");
            s.AppendLine("      <AmMonitor Id=\"4\" Name=\"CurveMonitor (3)\" Flag=\"1\" Description=\"Optional description\" AutomaticName=\"False\" SubjectType=\"Surface\" GeometryIds=\"1\" OutputDataType=\"Reactions\" DrawEachIteration=\"True\" Component1=\"True\" Component2=\"True\" Component3=\"True\" Component4=\"True\" Component5=\"True\" Component6=\"True\" MathOperation=\"Minimum\" />");
            // The point monitors carry no Description or MathOperation attributes. Instead they
            // add NearestElement and NearestElementType and enable only Component5.
            s.AppendLine("      <AmMonitor Id=\"5\" Name=\"Monitor\" Flag=\"1\" AutomaticName=\"True\" SubjectType=\"Point\" GeometryIds=\"3\" NearestElement=\"IP\" NearestElementType=\"Reinforcement\" OutputDataType=\"Stress\" DrawEachIteration=\"True\" Component1=\"False\" Component2=\"False\" Component3=\"False\" Component4=\"False\" Component5=\"True\" Component6=\"False\" />");
            s.AppendLine("      <AmMonitor Id=\"6\" Name=\"Monitor (2)\" Flag=\"1\" AutomaticName=\"True\" SubjectType=\"Point\" GeometryIds=\"2\" NearestElement=\"IP\" NearestElementType=\"Reinforcement\" OutputDataType=\"Stress\" DrawEachIteration=\"True\" Component1=\"False\" Component2=\"False\" Component3=\"False\" Component4=\"False\" Component5=\"True\" Component6=\"False\" />");
            s.AppendLine("    </Monitors>");
            s.AppendLine("    <Layers>");
            // The one layer lists every point, curve, surface and solid id defined above.
            s.AppendLine("      <Layer Id=\"1\" Name=\"Layer 1\" Flag=\"1\" OrderIndex=\"0\" IsTransparent=\"False\" IsActive=\"True\" Points=\"1, 2, 3, 4, 5\" Curves=\"1, 2, 3, 4, 5, 6, 7, 8\" Surfaces=\"1, 2, 3, 4, 5\" Solids=\"1\" Color=\"#FF808080\" />");
            s.AppendLine("    </Layers>");
            s.AppendLine("  </Data>");
            // The analysis type is set on the shared settings singleton before the round trip, so
            // deserialization runs with a static analysis selected.
            ProjectSettings.Instance.AnalysisType = AnalysisType.Static;
            // After this call the test inspects only the DataCenter singleton, so each assertion
            // below checks the state left by the helper.
            DeserializeHelper.DeserializeSerializeDeserialize(s);
            // The geometry built from the document is checked for validity before any monitor is
            // inspected.
            DeserializeHelper.CheckGeometryValidity();
            // The indexer matches the XML Id attribute: [1] yields the monitor named "My monitor",
            // and [3] and [6] below yield Ids 3 and 6.
            AmMonitor m1 = DataCenter.Instance.AmMonitors[1];
            Assert.AreEqual(m1.Name, "My monitor");
            Assert.AreEqual(m1.Description, "This is description");
            Assert.AreEqual(m1.AutomaticName, false);
            Assert.AreEqual(m1.SubjectType, MonitorSubject.Solid);
            // The link is checked in both directions: the monitor's assigned geometry is solid 1,
            // and solid 1's monitor list starts with this same monitor.
            Assert.AreEqual(m1.AssignedGeometry.First(), DataCenter.Instance.GmSolids[1]);
            Assert.AreEqual(DataCenter.Instance.GmSolids[1].AmMonitors.First(), m1);
            Assert.AreEqual(m1.OutputDataType, OutputDataType.StressR3);
            Assert.AreEqual(m1.DrawEachIteration, true);
            Assert.AreEqual(m1.Component1, true);
            Assert.AreEqual(m1.Component2, true);
            Assert.AreEqual(m1.Component3, true);
            Assert.AreEqual(m1.Component4, true);
            Assert.AreEqual(m1.Component5, true);
            Assert.AreEqual(m1.Component6, true);
            // Only monitor 1 uses Summation, so this distinguishes it from the surface monitors,
            // which all use Minimum.
            Assert.AreEqual(m1.MathOperation, MathOperation.Summation);

            // Monitor 3 stands for the surface case and is tied to surface 3. Monitors 2 and 4
            // share its settings and are not asserted individually.
            AmMonitor surfaceMonitor = DataCenter.Instance.AmMonitors[3];
            Assert.AreEqual(surfaceMonitor.Name, "CurveMonitor (2)");
            Assert.AreEqual(surfaceMonitor.AutomaticName, false);
            Assert.AreEqual(surfaceMonitor.Description, "Optional description");
            Assert.AreEqual(surfaceMonitor.SubjectType, MonitorSubject.Surface);
            Assert.AreEqual(surfaceMonitor.AssignedGeometry.First(), DataCenter.Instance.GmSurfaces[3]);
            // Surface 3 carries only monitor 3, so First() on its monitor list must be that
            // instance.
            Assert.AreEqual(DataCenter.Instance.GmSurfaces[3].AmMonitors.First(), surfaceMonitor);
            Assert.AreEqual(surfaceMonitor.OutputDataType, OutputDataType.Reactions);
            Assert.AreEqual(surfaceMonitor.DrawEachIteration, true);
            Assert.AreEqual(surfaceMonitor.Component1, true);
            Assert.AreEqual(surfaceMonitor.Component2, true);
            Assert.AreEqual(surfaceMonitor.Component3, true);
            Assert.AreEqual(surfaceMonitor.Component4, true);
            Assert.AreEqual(surfaceMonitor.Component5, true);
            Assert.AreEqual(surfaceMonitor.Component6, true);
            Assert.AreEqual(surfaceMonitor.MathOperation, MathOperation.Minimum);

            // Monitor 6 covers the point case. It has an automatic name and extra nearest-element
            // settings that the solid and surface monitors lack.
            AmMonitor m2 = DataCenter.Instance.AmMonitors[6];
            Assert.AreEqual(m2.Name, "Monitor (2)");
            Assert.AreEqual(m2.AutomaticName, true);
            Assert.AreEqual(m2.SubjectType, MonitorSubject.Point);
            Assert.AreEqual(m2.AssignedGeometry.First(), DataCenter.Instance.GmPoints[2]);
            Assert.AreEqual(DataCenter.Instance.GmPoints[2].AmMonitors.First(), m2);
            // These two enums are read only from point monitors here, so this is the one place the
            // test covers them.
            Assert.AreEqual(m2.NearestElement, NearestElement.IP);
            Assert.AreEqual(m2.NearestElementType, NearestElementType.Reinforcement);
            Assert.AreEqual(m2.OutputDataType, OutputDataType.Stress);
            Assert.AreEqual(m2.DrawEachIteration, true);
            // Only Component5 was written as True for this monitor, so the remaining five
            // components must come back False.
            Assert.AreEqual(m2.Component1, false);
            Assert.AreEqual(m2.Component2, false);
            Assert.AreEqual(m2.Component3, false);
            Assert.AreEqual(m2.Component4, false);
            Assert.AreEqual(m2.Component5, true);
            Assert.AreEqual(m2.Component6, false);
        }

        #endregion
    }
}
