using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// The element groups of a 3D beam element type name the material id that the material
    /// definitions of the same INP write.
    /// </summary>
    [TestClass]
    public class Beam3dMaterialIds
    {
        public TestContext TestContext { get; set; }

        [ClassInitialize]
        public static void TestClassInitialize(TestContext testContext)
        {
            CommonUnitTestsClass.TestClassInitialize();
        }

        [TestInitialize]
        public void TestInitialize()
        {
            CommonUnitTestsClass.TestInitialize(true);
        }

        [TestCleanup]
        public void TestCleanup()
        {
            CommonUnitTestsClass.TestCleanup();
        }

        [TestMethod]
        public void Beam3dGroups_NameAWrittenMaterial()
        {
            // A 2 x 0.4 x 0.3 box along X (tests start as 3D projects); assigning the 3D beam type
            // sets the solid's beam vectors from the type's local axes X and Z.
            var script = new StringBuilder();
            script.AppendLine(@"line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            script.AppendLine(@"line(startPoint = 2, endPoint = [2, 0.4, 0])");
            script.AppendLine(@"line(startPoint = 3, endPoint = [0, 0.4, 0])");
            script.AppendLine(@"line(startPoint = 4, endPoint = 1)");
            script.AppendLine(@"surfaceByEdges(edges = [1, 2, 3, 4])");
            script.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.3], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""False"", createSurfaces = ""True"", createSolids = ""True"", points = [1, 2, 3, 4], curves = [1, 2, 3, 4], surfaces = [1])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"elementType(name = ""Beam"", type = ""BeamType"", material = ""Concrete"")");
            script.AppendLine(@"elementGeometryChange(name = ""Beam"", geometryType = ""GeometryBeam3D"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Beam"", solids = [1])");
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            string inp = InpGenerator.Instance.Output;

            var groupMaterials = Regex.Matches(inp, @"ELEMENT GROUP ID \d+ NAME ""Beam"" TYPE \d+ MATERIAL (\d+) ")
                .Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            Assert.AreEqual(1, groupMaterials.Count, "The 3D beam's groups must be written, all with the one material of the type.");
            StringAssert.Contains(inp, $"MATERIAL ID {groupMaterials[0]} NAME \"Concrete\"",
                "The beam groups name a material id that no material definition writes.");
        }

        [TestMethod]
        public void BeamFibresAndBars_NameWrittenMaterials()
        {
            // A beam type on a curve in fibre-coordinates mode with a fibre row and two bars of
            // a second material: every MATERIAL its groups, fibres and bars name is written.
            var script = new StringBuilder();
            script.AppendLine(@"line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"material(name = ""Steel"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Steel"")");
            script.AppendLine(@"elementType(name = ""Beam"", type = ""BeamType"", material = ""Concrete"")");
            script.AppendLine(@"elementGeometryIsFiberRasterSet(name = ""Beam"", value = ""False"", solidMaterial = ""Concrete"", rebarMaterial = ""Steel"")");
            script.AppendLine(@"elementGeometrySolidCoordsAdd(name = ""Beam"", material = ""Concrete"", area = 0.12, s = 0, t = 0, enabled = ""True"")");
            script.AppendLine(@"elementGeometryRebarCoordsAdd(name = ""Beam"", material = ""Steel"", area = 0.0002, s = -0.1, t = -0.15, enabled = ""True"")");
            script.AppendLine(@"elementGeometryRebarCoordsAdd(name = ""Beam"", material = ""Steel"", area = 0.0002, s = 0.1, t = -0.15, enabled = ""True"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Beam"", curves = [1])");
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            string inp = InpGenerator.Instance.Output;

            Assert.IsTrue(Regex.Matches(inp, @"MATERIAL \d+ ST_AREA .*// Steel").Count >= 2, "The beam's bars must be written.");
            var named = Regex.Matches(inp, @"MATERIAL (\d+) ").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToList();
            Assert.IsTrue(named.Count >= 2);
            foreach (var id in named)
                StringAssert.Contains(inp, $"MATERIAL ID {id} NAME", $"Material {id} is named by the beam but not written.");
        }
    }
}
