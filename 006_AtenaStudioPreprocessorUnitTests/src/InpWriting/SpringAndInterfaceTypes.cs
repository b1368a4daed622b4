using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// Spring and interface element types need a material of their kind; the shipped templates
    /// give one, and the material's input script writes it under the id the element groups name.
    /// </summary>
    [TestClass]
    public class SpringAndInterfaceTypes
    {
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
        public void SpringType_FromShippedSpringMaterial_ItsGroupNamesTheWrittenSpringMaterial()
        {
            // A 1 x 1 x 1 box of elastic concrete (solid 1) with a point spring at its corner,
            // point 1; the spring's material is set as the spring type dialog records it.
            var script = new StringBuilder();
            script.AppendLine(@"line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])");
            script.AppendLine(@"line(startPoint = 2, endPoint = [1, 1, 0])");
            script.AppendLine(@"line(startPoint = 3, endPoint = [0, 1, 0])");
            script.AppendLine(@"line(startPoint = 4, endPoint = 1)");
            script.AppendLine(@"surfaceByEdges(edges = [1, 2, 3, 4])");
            script.AppendLine(@"translate(startPoint = [0, 0, 0], endPoint = [0, 0, 1], copies = 1, collapse = ""False"", extrude = ""True"", keepParametric = ""False"", createSurfaces = ""True"", createSolids = ""True"", points = [1, 2, 3, 4], curves = [1, 2, 3, 4], surfaces = [1])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"elementType(name = ""Body"", type = ""ProxyType"", material = ""Concrete"")");
            script.AppendLine(@"elementGeometryChange(name = ""Body"", geometryType = ""Geometry3D"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Body"", solids = [1])");
            script.AppendLine(@"material(name = ""Spring"", prototype = ""Spring"", generator = ""Main"")");
            script.AppendLine(@"elementType(name = ""Point spring"", type = ""SpringPointType"", material = ""Spring"")");
            script.AppendLine(@"elementGeometryMaterialSet(name = ""Point spring"", parameter = ""Material1"", material = ""Spring"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Point spring"", points = [1])");
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());

            // The spring type menu refuses without a spring material.
            Assert.AreEqual(1, DataCenter.Instance.Materials.OfType<SpringMaterial>().Count());
            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            string inp = InpGenerator.Instance.Output;

            Match group = Regex.Match(inp, @"ELEMENT GROUP ID \d+ NAME ""Point spring"" TYPE \d+ MATERIAL (\d+) ");
            Assert.IsTrue(group.Success, "The point spring's element group must be written.");
            StringAssert.Contains(inp, $"MATERIAL ID {group.Groups[1].Value} NAME \"Spring\"\n TYPE \"CCSpringMaterial\"",
                "The spring group names a material id that no material definition writes.");
        }

        [TestMethod]
        public void InterfaceType_FromShippedInterfaceMaterial_IsCreatedAndTheMaterialWritesItsInp()
        {
            ScriptExecuteCommand.Instance.Execute(
                "material(name = \"Interface\", prototype = \"Interface\", generator = \"Main\")\n" +
                "elementType(name = \"Joint\", type = \"Interface3D\", material = \"Interface\")");

            ElementType joint = DataCenter.Instance.ElementTypes.InterfaceTypes.Single();
            InterfaceMaterial material = DataCenter.Instance.Materials.OfType<InterfaceMaterial>().Single();
            // As the INP writer writes an interface material in 3D; the joint's element groups
            // name the id for its geometry's idealisation.
            ActiveState.TemplatedObject = material;
            ActiveState.Idealisation = IdealisationType.THREE_D;
            string inp = material.InpString();
            StringAssert.Contains(inp, $"MATERIAL ID {material.GetInpId(joint.Geometry.Idealisation)} NAME \"Interface\"\n TYPE \"CC3DInterface\"");
            StringAssert.Contains(inp, " KNN ");
        }
    }
}
