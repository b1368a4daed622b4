/*
 * Covers material scripting: each test writes script lines, runs them through
 * ScriptExecuteCommand, and then checks the materials, generators and parameters held in
 * DataCenter. Setup, per-test initialization and cleanup go through CommonUnitTestsClass. Most
 * tests end with ScriptingCommon.UndoLastAndAsserts(true). Materials are read by number starting
 * at 1, so with Count equal to 1 the only material is Materials[1]. The tests cover generating and
 * editing a material, copying it, editing a subgenerator, deleting materials, rejecting duplicate
 * names, and setting a link parameter by name.
 */
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UnitTests.Common;
using System;
using System.Linq;
using System.Text;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    [TestClass]
    public class ScriptingMaterials
    {
        #region Additional test attributes

        // Use ClassInitialize to run code before running the first test in the class
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext) { CommonUnitTestsClass.TestClassInitialize(); }

        // Use TestCleanup to run code after each test has run
        [TestCleanup()]
        public void TestCleanup() { CommonUnitTestsClass.TestCleanup(); }

        // Use TestInitialize to run code before running each test
        [TestInitialize()]
        public void TestInitialize() { CommonUnitTestsClass.TestInitialize(true); }

        #endregion

        /// <summary>
        /// Creates the material with the EuroCode 2 generator, switches it to ModelCode 2010 (fib),
        /// and then sets two generator parameters before running the generator. Poisson's ratio is
        /// edited twice, first to 1 and then to 0.4. The assert on 0.4 checks that the later edit
        /// replaces the earlier one.
        /// </summary>
        [TestMethod]
        public void GenerateAndEditCementious2_ModelCode()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("material(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorSet(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"ModelCode 2010 (fib)\")");
            script.AppendLine("materialGeneratorEdit(material = \"Concrete1\", parameter = \"GenerateFor\", value = \"Mean\")");
            script.AppendLine("materialGeneratorEdit(material = \"Concrete1\", parameter = \"StrengthType\", value = \"Cylinder - Mean\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete1\")");
            script.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Poisson's ratio\", value = 1)");
            script.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Poisson's ratio\", value = 0.4)");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.AreEqual(DataCenter.Instance.Materials.Count, 1);
            Assert.IsTrue(DataCenter.Instance.Materials[1] is ConcreteMaterial);
            Material mat = DataCenter.Instance.Materials[1];
            TemplateGenerator<Material> gen = mat.Generator;
            // Besides the generator's name and prototype, the generator must point back to the
            // material that owns it.
            Assert.IsTrue(gen.ParentObject == mat);
            Assert.IsTrue(gen.Prototype == "CC3DNonLinCementitious2");
            Assert.IsTrue(gen.Name == "ModelCode 2010 (fib)");
            Assert.IsTrue(gen.Parameters["GenerateFor"].GetValue().ToString() == "Mean");
            Assert.IsTrue(gen.Parameters["StrengthType"].GetValue().ToString() == "Cylinder - Mean");
            Assert.IsTrue((mat.Parameters["Poisson's ratio"] as RealTemplateParameter<Material>).ConvertedValue == 0.4);
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        
        /// <summary>
        /// Both copies are made from Concrete1, so they become materials 2 and 3 and must carry its
        /// generator strength class C16/20 and its edited Poisson's ratio of 0.3.
        /// </summary>
        [TestMethod]
        public void CopyConcreteMaterial()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("material(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorEdit(material = \"Concrete1\", parameter = \"StrengthClass_EC2\", value = \"C16/20\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete1\")");
            script.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Poisson's ratio\", value = 0.3)");
            script.AppendLine("materialCopy(name = \"Concrete1\", newName = \"Concrete2\")");
            script.AppendLine("materialCopy(name = \"Concrete1\", newName = \"Concrete3\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.AreEqual(DataCenter.Instance.Materials.Count, 3);
            Assert.IsTrue(DataCenter.Instance.Materials[2].Name == "Concrete2");
            Assert.IsTrue(DataCenter.Instance.Materials[2].Type == MaterialType.Concrete);
            Assert.IsTrue(DataCenter.Instance.Materials[3].Name == "Concrete3");

            TemplateParameter<Material> c1ParamStr = DataCenter.Instance.Materials[1].Generator.Parameters["StrengthClass_EC2"];
            TemplateParameter<Material> c2ParamStr = DataCenter.Instance.Materials[2].Generator.Parameters["StrengthClass_EC2"];
            TemplateParameter<Material> c3ParamStr = DataCenter.Instance.Materials[3].Generator.Parameters["StrengthClass_EC2"];
            // The equalities are chained, 1 equal to 2 and 2 equal to 3, so all three values match
            // without comparing 1 with 3 directly.
            Assert.AreEqual(c1ParamStr.GetValue(), c2ParamStr.GetValue());
            Assert.AreEqual(c2ParamStr.GetValue(), c3ParamStr.GetValue());

            TemplateParameter<Material> c1ParamPoisson = DataCenter.Instance.Materials[1].Parameters["Poisson's ratio"];
            TemplateParameter<Material> c2ParamPoisson = DataCenter.Instance.Materials[2].Parameters["Poisson's ratio"];
            TemplateParameter<Material> c3ParamPoisson = DataCenter.Instance.Materials[3].Parameters["Poisson's ratio"];
            Assert.AreEqual(c1ParamPoisson.GetValue(), c2ParamPoisson.GetValue());
            Assert.AreEqual(c2ParamPoisson.GetValue(), c3ParamPoisson.GetValue());
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        
        /// <summary>
        /// Switches the prototype to CC3DNonLinCementitious2FRC and then edits the GFf
        /// subgenerator. G_Ff is set to 1.69, FibresType is changed, and G_Ff is set to 7.55 before
        /// the subgenerator runs. The material's own G_Ff is then also set to 7.55, so both the
        /// subgenerator parameter and the material parameter are checked.
        /// </summary>
        [TestMethod]
        public void EditSubgeneratorOfConcreteMaterial()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("material(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete1\")");
            script.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Material_Prototype\", value = \"CC3DNonLinCementitious2FRC\")");
            script.AppendLine("materialSubGeneratorEdit(material = \"Concrete1\", subGenerator = \"GFf\", parameter = \"G_Ff\", value = 1.69, unit = \"N/mm\")");
            script.AppendLine("materialSubGeneratorEdit(material = \"Concrete1\", subGenerator = \"GFf\", parameter = \"FibresType\", value = \"Dramix5d\")");
            script.AppendLine("materialSubGeneratorEdit(material = \"Concrete1\", subGenerator = \"GFf\", parameter = \"G_Ff\", value = 7.55, unit = \"N/mm\")");
            script.AppendLine("materialSubGeneratorRun(material = \"Concrete1\", subGenerator = \"GFf\")");
            script.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"G_Ff\", value = 7.55, unit = \"N/mm\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.AreEqual(DataCenter.Instance.Materials.Count, 1);
            Material mat = DataCenter.Instance.Materials[1];
            // The subgenerator is looked up by a key that joins the base prototype name,
            // TemplatesManager.NameSeparator and "GFf".
            TemplateGenerator<Material> subgen = mat.SubGenerators[$"CC3DNonLinCementitious2{TemplatesManager.NameSeparator}GFf"];
            Assert.IsNotNull(subgen);
            Assert.IsTrue(subgen.Parameters["FibresType"].GetValue().ToString() == "Dramix5d");
            RealTemplateParameter<Material> subParam = subgen.Parameters["G_Ff"] as RealTemplateParameter<Material>;
            Assert.IsNotNull(subParam);
            // 7.55, not 1.69, is expected because the second G_Ff edit came after the FibresType
            // change and replaced the first.
            Assert.IsTrue(subParam.ConvertedValue == 7.55);
            Assert.IsTrue(subParam.Unit == "N/mm");
            RealTemplateParameter<Material> param = mat.Parameters["G_Ff"] as RealTemplateParameter<Material>;
            Assert.IsNotNull(param);
            Assert.IsTrue(param.ConvertedValue == 7.55);
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        
        [TestMethod]
        public void DeleteTwoMaterials()
        {
            StringBuilder script = new StringBuilder();
            // Elastic is a prototype the program ships (Templates/Materials).
            script.AppendLine("material(name = \"Concrete1\", prototype = \"Elastic\", generator = \"Main\")");
            script.AppendLine("material(name = \"Concrete2\", prototype = \"Elastic\", generator = \"Main\")");
            script.AppendLine("material(name = \"Concrete3\", prototype = \"Elastic\", generator = \"Main\")");
            // Deletes material ids 3 and 2 in one command, listed from the highest id down, which
            // leaves Concrete1 as material 1.
            script.AppendLine("delete(materials = [3, 2])");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.AreEqual(1, DataCenter.Instance.Materials.Count);
            Assert.AreEqual("Concrete1", DataCenter.Instance.Materials[1].Name);
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        
        /// <summary>
        /// Renaming Concrete 2 to a name already in use must leave both names as they were and
        /// raise exactly one error message.
        /// </summary>
        [TestMethod]
        public void TryRenameMaterialByExistingName()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 2\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 2\")");
            script.AppendLine("materialSetName(name = \"Concrete 2\", newName = \"Concrete 1\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.AreEqual(DataCenter.Instance.Materials.Count,2 );
            Assert.AreEqual(DataCenter.Instance.Materials[1].Name, "Concrete 1");
            Assert.AreEqual(DataCenter.Instance.Materials[2].Name, "Concrete 2");
            Assert.IsTrue(MessageCenter.Instance.Messages.Count(m=>m.MessageType==MessageType.Error)==1);
            // Five script lines were run but four history entries are expected, so the rejected
            // rename must not be recorded in the script history.
            Assert.AreEqual(ScriptManager.Instance.ScriptHistory.History.Count, 4);
            ScriptingCommon.UndoLastAndAsserts(true);
        }
        
        /// <summary>
        /// The second material command repeats an existing name. The test expects one material, one
        /// error and three history entries for the four lines, so only the duplicate creation is
        /// left out of the history. The final generator run still counts against the existing
        /// Concrete 1.
        /// </summary>
        [TestMethod]
        public void TryCreateMaterialWithExistingName()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            script.AppendLine("material(name = \"Concrete 1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
            script.AppendLine("materialGeneratorRun(material = \"Concrete 1\")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            Assert.AreEqual(DataCenter.Instance.Materials.Count,1 );
            Assert.AreEqual(DataCenter.Instance.Materials[1].Name, "Concrete 1");
            Assert.IsTrue(MessageCenter.Instance.Messages.Count(m=>m.MessageType==MessageType.Error)==1);
            Assert.AreEqual(ScriptManager.Instance.ScriptHistory.History.Count, 3);
            ScriptingCommon.UndoLastAndAsserts(true);
        }

        /// <summary>
        /// A link parameter set by name to a load case replaces the load case it already links.
        /// </summary>
        [TestMethod]
        public void LinkParameterSetByNameReplacesLinkedLoadCase()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("loadCase(name = \"Forces - LC 1\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 1");
            script.AppendLine("loadCase(name = \"Forces - LC 2\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 2");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            // The link parameter is built on its own with null arguments and is not attached to
            // any material. Only SetValue by name is exercised, against the two load cases the
            // script just created.
            LinkTemplateParameter<Material> link = new LinkTemplateParameter<Material>("Link", null, null, null);
            link.SetValue("Forces - LC 1");
            link.SetValue("Forces - LC 2");
            // The second SetValue must replace the link to load case 1 with a link to load case 2.
            Assert.AreEqual(link.LinkedItem, DataCenter.Instance.AmLoadCases[2]);
        }
    }
}
