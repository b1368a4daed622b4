using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// Spring and interface element types need a material of their kind; the shipped templates
    /// give one, and the material's input script writes its lines for the INP writer.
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
        public void SpringType_FromShippedSpringMaterial_IsCreatedAndTheMaterialWritesItsInp()
        {
            ScriptExecuteCommand.Instance.Execute(
                "material(name = \"Spring\", prototype = \"Spring\", generator = \"Main\")\n" +
                "elementType(name = \"Point spring\", type = \"SpringPointType\", material = \"Spring\")");

            Assert.AreEqual(1, DataCenter.Instance.ElementTypes.SpringTypes.Count);
            SpringMaterial material = DataCenter.Instance.Materials.OfType<SpringMaterial>().Single();
            ActiveState.TemplatedObject = material;
            StringAssert.Contains(material.InpString(), "TYPE \"CCSpringMaterial\"");
        }

        [TestMethod]
        public void InterfaceType_FromShippedInterfaceMaterial_IsCreatedAndTheMaterialWritesItsInp()
        {
            ScriptExecuteCommand.Instance.Execute(
                "material(name = \"Interface\", prototype = \"Interface\", generator = \"Main\")\n" +
                "elementType(name = \"Joint\", type = \"Interface3D\", material = \"Interface\")");

            Assert.AreEqual(1, DataCenter.Instance.ElementTypes.InterfaceTypes.Count);
            InterfaceMaterial material = DataCenter.Instance.Materials.OfType<InterfaceMaterial>().Single();
            ActiveState.TemplatedObject = material;
            ActiveState.Idealisation = IdealisationType.THREE_D;
            string inp = material.InpString();
            StringAssert.Contains(inp, "TYPE \"CC3DInterface\"");
            StringAssert.Contains(inp, " KNN ");
            // The ATENA importers set these two by name on every interface material they read.
            Assert.AreEqual("CC3DInterface", material.Parameters["Material_Prototype"].GetValue());
            Assert.AreEqual(false, material.Parameters["User defined softening hardening"].GetValue());
        }
    }
}
