using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// The task's INP (as TaskInpAndRun writes it) of models holding several of each kind: copies,
    /// two types of a kind, named contacts.
    /// </summary>
    [TestClass]
    public class InpSeveralOfEachKind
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
        public void TwoBarTypes_EachCurveIsWrittenOnceUnderItsOwnType()
        {
            string inp = TaskInpAndRun.writeInp(barsInBox("elementType(name = \"Bar 2\", type = \"BarType\", material = \"Steel\")"));

            Assert.AreEqual(1, Regex.Matches(inp, @"ELEMENT GROUP ID \d+ NAME ""Bar 1"" ").Count);
            Assert.AreEqual(1, Regex.Matches(inp, @"ELEMENT GROUP ID \d+ NAME ""Bar 2"" ").Count);
        }

        [TestMethod]
        public void CopiedSpringAndBarTypes_WriteTheirOwnIdsNamesAndFlags()
        {
            // A point spring on point 1 with springs 1 and 2 given a material, copied (as the
            // Copy button of its table) onto point 2 with its spring 2 switched on; a bar copied
            // onto the second line.
            StringBuilder script = barsInBox("elementTypeCopy(name = \"Bar 1\", newName = \"Bar 2\")");
            script.AppendLine(@"material(name = ""Spring"", prototype = ""Spring"", generator = ""Main"")");
            script.AppendLine(@"elementType(name = ""Spring"", type = ""SpringPointType"", material = ""Spring"")");
            script.AppendLine(@"elementGeometryMaterialSet(name = ""Spring"", parameter = ""Material1"", material = ""Spring"")");
            script.AppendLine(@"elementGeometryMaterialSet(name = ""Spring"", parameter = ""Material2"", material = ""Spring"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Spring"", points = [1])");
            script.AppendLine(@"elementTypeCopy(name = ""Spring"", newName = ""Spring copy"")");
            script.AppendLine(@"elementGeometryEdit(name = ""Spring copy"", parameter = ""ActivateSpring2"", value = ""True"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Spring copy"", points = [2])");
            string inp = TaskInpAndRun.writeInp(script);

            var spring = DataCenter.Instance.ElementTypes.Single(t => t.Name == "Spring copy");
            StringAssert.Contains(inp, $"GEOMETRY ID {spring.Id * 10000 + 1} NAME \"SE #{spring.Id} Spring copy 1\"");
            StringAssert.Contains(inp, $"GEOMETRY ID {spring.Id * 10000 + 2} NAME \"SE #{spring.Id} Spring copy 2\"");
            var bar = DataCenter.Instance.ElementTypes.Single(t => t.Name == "Bar 2");
            StringAssert.Contains(inp, $"GEOMETRY ID {bar.GeometryInpId} NAME \"RE #{bar.Id} Bar 2\"");
        }

        [TestMethod]
        public void NamedBeamShellContact_WritesItsRowsDistance()
        {
            // A row of Project settings > Fixed beam-shell contacts, and a beam-to-solid contact
            // of that name on the box's base (the static surface list offers it).
            StringBuilder script = TaskInpAndRun.modelScript();
            script.AppendLine(@"projectFixed1dBeam2dShellAdd(contactName = ""Near"", distance = 0.02, radius = 0.5, outsideElement = 0.01, unit = ""m"")");
            script.AppendLine(@"loadCase(name = ""Contacts"", loadType = ""Supports"", loadCategory = ""Undefined"")");
            script.AppendLine(@"condition(name = ""Beam contact"", subjectType = ""Surface"", conditionType = ""Fixed1dBeamToSolid"", loadCase = ""Contacts"")");
            script.AppendLine(@"conditionEdit(name = ""Beam contact"", parameter = ""ContactName"", value = ""Near"")");
            script.AppendLine(@"conditionToGeometryAssign(name = ""Beam contact"", surfaces = [1])");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Contacts"")");
            string inp = TaskInpAndRun.writeInp(script);

            StringAssert.Contains(inp, "MAX_DISTANCE 0.02 ");
        }

        /// <summary>
        /// The box of TaskInpAndRun with two lines inside it along X, the first under bar type
        /// "Bar 1" of elastic steel; the given line makes "Bar 2", which takes the second line.
        /// </summary>
        private static StringBuilder barsInBox(string secondBar)
        {
            ScriptExecuteCommand.Instance.Execute(TaskInpAndRun.modelScript().ToString());
            int line = DataCenter.Instance.GmCurves.Count + 1;
            var script = new StringBuilder();
            script.AppendLine(@"line(startPoint = [0.1, 0.1, 0.1], endPoint = [1.9, 0.1, 0.1])");
            script.AppendLine(@"line(startPoint = [0.1, 0.3, 0.1], endPoint = [1.9, 0.3, 0.1])");
            script.AppendLine(@"material(name = ""Steel"", prototype = ""Elastic"", generator = ""Main"")");
            script.AppendLine(@"elementType(name = ""Bar 1"", type = ""BarType"", material = ""Steel"")");
            script.AppendLine($"elementTypeToGeometryAssign(name = \"Bar 1\", curves = [{line}])");
            script.AppendLine(secondBar);
            script.AppendLine($"elementTypeToGeometryAssign(name = \"Bar 2\", curves = [{line + 1}])");
            return script;
        }
    }
}
