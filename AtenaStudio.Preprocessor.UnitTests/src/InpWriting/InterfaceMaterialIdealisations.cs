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
    /// The shipped interface material as the INP writer writes it under the idealisation of its
    /// assigned interface types' geometry.
    /// </summary>
    [TestClass]
    public class InterfaceMaterialIdealisations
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
        public void InterfaceMaterialUnderAnAxisymmetric2dInterfaceType_IsA2dInterface()
        {
            ScriptExecuteCommand.Instance.Execute("material(name = \"Interface\", prototype = \"Interface\", generator = \"Main\")");
            InterfaceMaterial material = DataCenter.Instance.Materials.OfType<InterfaceMaterial>().Single();

            // A 2D interface type of an axisymmetric project has an axisymmetric geometry, under
            // whose idealisation the writer sets the material (InpGenerator.MaterialsAndElementTypes.cs).
            object before = ActiveState.Idealisation;
            try
            {
                ActiveState.TemplatedObject = material;
                ActiveState.Idealisation = IdealisationType.AXISYMMETRIC;
                StringAssert.Contains(material.InpString(), $"MATERIAL ID {material.GetInpId(IdealisationType.AXISYMMETRIC)} NAME \"Interface\"\n TYPE \"CC2DInterface\"");
            }
            finally
            {
                ActiveState.Idealisation = before;
            }
        }
    }
}
