/*
 * Tests that an embedded bar curve is matched to the concrete surfaces (2D) or solids (3D) it runs
 * through. Each test sets the project space type, builds a modelling script line by line and runs
 * it through the shared ScriptExecuteCommand singleton. It then calls
 * CreateReinforcementDictionaries on the InpGenerator singleton and reads ReinforcedSurfaces or
 * ReinforcedSolids. These are keyed by bar curve id, with the ids of the matched surfaces or
 * solids as values. The dictionaries must be built after the script runs, and every test runs
 * between the shared initialise and cleanup helpers.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;

#pragma warning disable IDE0090 // Use 'new(...)'

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// Summary for EmbeddedSurfacesOrSolids
    /// </summary>
    [TestClass]
    public class EmbeddedSurfacesOrSolids
    {
        /// <summary>
        /// Empty constructor; MSTest creates a fresh instance of the class for each test method.
        /// </summary>
        public EmbeddedSurfacesOrSolids()
        {
        }

        /// <summary>
        /// Backing field for TestContext, which MSTest assigns before each test runs.
        /// </summary>
        private TestContext _testContextInstance;

        /// <summary>
        ///Gets or sets the test context which provides
        ///information about and functionality for the current test run.
        ///</summary>
        public TestContext TestContext
        {
            get
            {
                return this._testContextInstance;
            }
            set
            {
                this._testContextInstance = value;
            }
        }

        #region Additional test attributes

        //// Use TestInitialize to run code before running each test 
        [TestInitialize]
        public void TestInitialize()
        {
            // Runs before every test method, so each script starts from the state the common
            // helper sets up rather than from the previous test's model.
            CommonUnitTestsClass.TestInitialize(true);
        }

        //// Use TestCleanup to run code after each test has run
        [TestCleanup]
        public void TestCleanup()
        {
            // Runs after every test so the geometry built here does not reach the next test
            // through the shared singletons.
            CommonUnitTestsClass.TestCleanup();
        }

        // Use ClassInitialize to run code before running the first test in the class
        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            // Runs once, before the first test in this class and before any TestInitialize call.
            CommonUnitTestsClass.TestClassInitialize();
        }

        #endregion
        #region Plans

        /// <summary>
        /// 2D case: seven surfaces form the concrete, and the bar curves 25, 26 and 27 must each
        /// map to the surfaces they cross.
        /// </summary>
        [TestMethod]
        public void EmbeddedSurfaces_Rectangles()
        {
            // Sets the singleton setting directly as well as through the projectEdit script
            // command below, so the 2D mode is already active when the script starts.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;

            StringBuilder script = new StringBuilder();
            script.AppendLine(@"projectEdit(parameter = ""SpaceType"", value = ""Atena2D"")");
            // A bracketed pair creates a new point, and a bare number reuses an existing point by
            // its id. This first line makes points 1 and 2, and the next line starts from point 2.
            script.AppendLine(@"line(startPoint = [-2.5, 1], endPoint = [-2.5, 0.5])");
            script.AppendLine(@"line(startPoint = 2, endPoint = [-1.5, 0.5])");
            script.AppendLine(@"line(startPoint = 3, endPoint = [-1.5, 1])");
            script.AppendLine(@"line(startPoint = 1, endPoint = 4)");
            script.AppendLine(@"line(startPoint = 4, endPoint = [-0.5, 1])");
            script.AppendLine(@"line(startPoint = 5, endPoint = [-0.5, 0.7])");
            script.AppendLine(@"line(startPoint = 6, endPoint = [-0.5, 0.5])");
            script.AppendLine(@"line(startPoint = 7, endPoint = 3)");
            script.AppendLine(@"line(startPoint = 3, endPoint = [-1.5, 0])");
            script.AppendLine(@"line(startPoint = 8, endPoint = [-1.5, -0.5])");
            script.AppendLine(@"line(startPoint = 9, endPoint = [-1.5, -0.7])");
            script.AppendLine(@"line(startPoint = 10, endPoint = [-2, -0.7])");
            script.AppendLine(@"line(startPoint = 11, endPoint = [-2, -0.5])");
            script.AppendLine(@"line(startPoint = 12, endPoint = 9)");
            script.AppendLine(@"line(startPoint = [-2.5, -0.7], endPoint = 11)");
            script.AppendLine(@"line(startPoint = 13, endPoint = 2)");
            script.AppendLine(@"line(startPoint = 12, endPoint = [-2, 0])");
            script.AppendLine(@"line(startPoint = 14, endPoint = 8)");
            script.AppendLine(@"line(startPoint = 6, endPoint = [1, 0.7])");
            script.AppendLine(@"line(startPoint = 15, endPoint = [1, 1])");
            script.AppendLine(@"line(startPoint = 16, endPoint = 5)");
            script.AppendLine(@"line(startPoint = [2, 0.7], endPoint = 15)");
            script.AppendLine(@"line(startPoint = 16, endPoint = [2, 1])");
            script.AppendLine(@"line(startPoint = 18, endPoint = 17)");
            // Counting the line commands in order, this is curve 25, the first of the three bar
            // curves. The next two lines are curves 26 and 27.
            script.AppendLine(@"line(startPoint = [-2.5, 0.7], endPoint = 17)");
            script.AppendLine(@"line(startPoint = 4, endPoint = 10)");
            script.AppendLine(@"line(startPoint = [-2.1, 0.6], endPoint = [-2.1, -0.7])");
            script.AppendLine(@"line(startPoint = [-2.5, -0.5], endPoint = 9)");
            // Edge lists name curve ids in the same creation order. The seven surfaceByEdges calls
            // make surfaces 1 to 7, which are later given the concrete element type.
            script.AppendLine(@"surfaceByEdges(edges = [1, 4, 2, 3])");
            script.AppendLine(@"surfaceByEdges(edges = [3, 5, 6, 7, 8])");
            script.AppendLine(@"surfaceByEdges(edges = [19, 6, 20, 21])");
            script.AppendLine(@"surfaceByEdges(edges = [20, 22, 23, 24])");
            script.AppendLine(@"surfaceByEdges(edges = [17, 18, 10, 14])");
            script.AppendLine(@"surfaceByEdges(edges = [2, 9, 13, 15, 16, 17, 18])");
            script.AppendLine(@"surfaceByEdges(edges = [12, 11, 13, 14])");
            // The reinforcement material must exist and be generated before the Bar element type
            // can reference it.
            script.AppendLine(@"material(name = ""Reinforcement"", prototype = ""CCReinforcement"", generator = ""General"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Reinforcement"")");
            script.AppendLine(@"elementType(name = ""Bar"", type = ""BarType"", material = ""Reinforcement"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Bar"", curves = [25, 26, 27])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""CC3DNonLinCementitious2"", generator = ""General"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"elementType(name = ""Unspecified"", type = ""ProxyType"", material = ""Concrete"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Unspecified"", surfaces = [1, 2, 3, 4, 5, 6, 7])");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson - Optimal"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Body force"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Supports"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Forces"")");
            // The three curves are then split across Bar, Bar (2) and Bar (3). The assertions
            // expect the dictionary to stay keyed by curve, so splitting the element types must
            // not change its keys.
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Bar"", curves = [27])");
            script.AppendLine(@"elementType(name = ""Bar (2)"", type = ""BarType"", material = ""Reinforcement"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Bar (2)"", curves = [26])");
            script.AppendLine(@"elementType(name = ""Bar (3)"", type = ""BarType"", material = ""Reinforcement"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Bar (3)"", curves = [25])");

            // Runs the whole script at once. Later steps read the model it builds through the
            // singletons.
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Must follow script execution; the dictionaries are read from the generator's
            // properties afterwards rather than returned.
            InpGenerator.Instance.CreateReinforcementDictionaries(null);
            var dict = InpGenerator.Instance.ReinforcedSurfaces;

            // One entry per bar curve: 25, 26 and 27 give a count of 3.
            Assert.AreEqual(dict.Count, 3);

            // ElementAt checks order as well as membership. Each expected list is in ascending
            // surface id, for example 1, 2, 3, 4 for curve 25.
            Assert.AreEqual(dict[25].Count, 4);
            Assert.AreEqual(dict[25].ElementAt(0), 1);
            Assert.AreEqual(dict[25].ElementAt(1), 2);
            Assert.AreEqual(dict[25].ElementAt(2), 3);
            Assert.AreEqual(dict[25].ElementAt(3), 4);

            Assert.AreEqual(dict[26].Count, 5);
            Assert.AreEqual(dict[26].ElementAt(0), 1);
            Assert.AreEqual(dict[26].ElementAt(1), 2);
            Assert.AreEqual(dict[26].ElementAt(2), 5);
            Assert.AreEqual(dict[26].ElementAt(3), 6);
            Assert.AreEqual(dict[26].ElementAt(4), 7);

            // Curve 27 runs from [-2.1, 0.6] to [-2.1, -0.7]. It is expected to match only
            // surfaces 1 and 6.
            Assert.AreEqual(dict[27].Count, 2);
            Assert.AreEqual(dict[27].ElementAt(0), 1);
            Assert.AreEqual(dict[27].ElementAt(1), 6);
        }

        #endregion
        #region Solids

        /// <summary>
        /// 3D case: seven concrete solids are made by extrusion and copying. Seven bar curves, 85
        /// to 91, must each map to the solids they pass through.
        /// </summary>
        [TestMethod]
        public void EmbeddedSolids_Blocks()
        {
            // Only the setting is used here; unlike the 2D script, this one has no projectEdit
            // command.
            ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;

            StringBuilder script = new StringBuilder();
            script.AppendLine(@"line(startPoint = [0.5, -1, 0], endPoint = [0, -1, 0])");
            script.AppendLine(@"line(startPoint = 2, endPoint = [0, 0.5, 0])");
            script.AppendLine(@"line(startPoint = 3, endPoint = [0.5, 0.5, 0])");
            script.AppendLine(@"line(startPoint = 1, endPoint = 4)");
            // Surface 1 is the rectangle bounded by curves 1 to 4 in the z = 0 plane.
            script.AppendLine(@"surfaceByEdges(edges = [1, 2, 3, 4])");
            // Extrudes surface 1 by 1 along z, from z = 0 to z = 1, creating solid 1 along with
            // its new curves and surfaces.
            script.AppendLine(@"translate(startPoint = [0, -2.9, 0], endPoint = [0, -2.9, 1], copies = 1, collapse = ""True"", extrude = ""True"", keepParametric = ""True"", createSurfaces = ""True"", createSolids = ""True"", respectLayers = ""True"", surfaces = [1], assignItems = [""ElementTypes"", ""FEMeshParams"", ""Analysis""])");
            script.AppendLine(@"translate(startPoint = 3, endPoint = 2, copies = 3, collapse = ""True"", extrude = ""False"", respectLayers = ""True"", solids = [1], assignItems = [""ElementTypes"", ""FEMeshParams"", ""Analysis""])");
            script.AppendLine(@"translate(startPoint = 4, endPoint = 3, copies = 3, collapse = ""True"", extrude = ""False"", respectLayers = ""True"", solids = [1], assignItems = [""ElementTypes"", ""FEMeshParams"", ""Analysis""])");
            script.AppendLine(@"line(startPoint = [0, -5.5, 0.6], endPoint = [0, 0.5, 0.6])");
            // Reuses point 50 from the previous line and point 1 from the first line, so this bar
            // ends at [0.5, -1, 0], a corner of the original rectangle.
            script.AppendLine(@"line(startPoint = 50, endPoint = 1)");
            script.AppendLine(@"line(startPoint = [0.2, -1.6, 0.4], endPoint = [0.2, -4.7, 0.4])");
            script.AppendLine(@"line(startPoint = [-1.5, 0.2, -0.1], endPoint = [0.5, 0.2, -0.1])");
            script.AppendLine(@"line(startPoint = [-1.1, 0.2, 0.3], endPoint = [-0.2, 0.2, 0.3])");
            script.AppendLine(@"line(startPoint = [-1.5, 0.2, 0.2], endPoint = [0.5, 0.2, 0.2])");
            script.AppendLine(@"material(name = ""Reinforcement"", prototype = ""CCReinforcement"", generator = ""General"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Reinforcement"")");
            script.AppendLine(@"elementType(name = ""Bar"", type = ""BarType"", material = ""Reinforcement"")");
            // Only these six curves are marked as reinforcement at this point. Curve 91 does not
            // exist yet.
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Bar"", curves = [85, 86, 87, 88, 89, 90])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""CC3DNonLinCementitious2"", generator = ""General"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"elementType(name = ""Unspecified"", type = ""ProxyType"", material = ""Concrete"")");
            // Solids 1 to 7 are the extruded block and its six copies.
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Unspecified"", solids = [1, 2, 3, 4, 5, 6, 7])");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson - Optimal"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Body force"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Supports"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Forces"")");
            // This bar is created after the task setup, becoming curve 91. It then needs the
            // reassignment on the next line to be treated as reinforcement.
            script.AppendLine(@"line(startPoint = [-1.6, 0.2, 0.5], endPoint = [1, 0.2, 0.5])");
            // Reassigns Bar with the full list, so curve 91 is included alongside 85 to 90.
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Bar"", curves = [85, 86, 87, 88, 89, 90, 91])");

            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // Builds the dictionaries for the 3D model. In this space type the solids dictionary
            // is the one checked.
            InpGenerator.Instance.CreateReinforcementDictionaries(null);
            var dict = InpGenerator.Instance.ReinforcedSolids;

            // Seven keys, one per bar curve 85 to 91, including a curve that matches no solid.
            Assert.AreEqual(dict.Count, 7);

            // 1st bar (container) - 5
            Assert.AreEqual(dict[85].Count, 5);
            // The expected solid ids are in ascending order in every case, so the ordering of the
            // returned collection is part of what is tested.
            Assert.AreEqual(dict[85].ElementAt(0), 1);
            Assert.AreEqual(dict[85].ElementAt(1), 2);
            Assert.AreEqual(dict[85].ElementAt(2), 3);
            Assert.AreEqual(dict[85].ElementAt(3), 4);
            Assert.AreEqual(dict[85].ElementAt(4), 5);

            // 2nd bar (end) - only 5 and the repped ones that are later perpendicular - 5
            Assert.AreEqual(dict[86].Count, 5);
            Assert.AreEqual(dict[86].ElementAt(0), 1);
            Assert.AreEqual(dict[86].ElementAt(1), 2);
            Assert.AreEqual(dict[86].ElementAt(2), 5);
            Assert.AreEqual(dict[86].ElementAt(3), 6);
            Assert.AreEqual(dict[86].ElementAt(4), 7);

            // 3rd bar (up - edge) - middle rep - 3
            Assert.AreEqual(dict[87].Count, 3);
            Assert.AreEqual(dict[87].ElementAt(0), 2);
            Assert.AreEqual(dict[87].ElementAt(1), 3);
            Assert.AreEqual(dict[87].ElementAt(2), 4);

            // 4th bar (middle up player)
            Assert.AreEqual(dict[88].Count, 0);

            // 5th bar (middle low player)
            Assert.AreEqual(dict[89].Count, 3);
            // Curve 88 stays in the dictionary with an empty collection rather than being left
            // out, which is why the key count above is 7, not 6.
            Assert.AreEqual(dict[89].ElementAt(0), 5);
            Assert.AreEqual(dict[89].ElementAt(1), 6);
            Assert.AreEqual(dict[89].ElementAt(2), 7);

            // 6th bar (middle low)
            Assert.AreEqual(dict[90].Count, 4);
            Assert.AreEqual(dict[90].ElementAt(0), 1);
            Assert.AreEqual(dict[90].ElementAt(1), 5);
            Assert.AreEqual(dict[90].ElementAt(2), 6);
            Assert.AreEqual(dict[90].ElementAt(3), 7);

            // 7th bar (end middle)
            Assert.AreEqual(dict[91].Count, 4);
            // Curve 91, the late bar at z = 0.5, is expected to match the same solids as curve 90.
            Assert.AreEqual(dict[91].ElementAt(0), 1);
            Assert.AreEqual(dict[91].ElementAt(1), 5);
            Assert.AreEqual(dict[91].ElementAt(2), 6);
            Assert.AreEqual(dict[91].ElementAt(3), 7);
        }

        #endregion
    }
}
#pragma warning restore IDE0090 // Use 'new(...)'
