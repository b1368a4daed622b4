using System;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UnitTests.Common;

namespace AtenaStudio.Preprocessor.UnitTests.InpWriting
{
    /// <summary>
    /// The task's INP file as the analysis run writes it (InpGenerator.CreateInp, synchronous in
    /// unit tests), and the batch file that starts the calculator on it.
    /// </summary>
    [TestClass]
    public class TaskInpAndRun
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
        public void ConstructionProcess_ChangesAndResetsWriteTheirLines()
        {
            StringBuilder script = modelScript();
            // The second element type of the same kind is what each process changes to: the base
            // type's setter picks it as AnotherElementType.
            script.AppendLine(@"elementType(name = ""Hardened concrete"", type = ""ProxyType"", material = ""Concrete"")");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""ConstructionProcess"", value = ""True"")");
            // Processes 1 to 3 are written in this order; ChangeElementType comes last, so its part
            // of the output runs to the end of the file.
            script.AppendLine(@"intervalConstructionProcessAdd(task = ""Task"", interval = ""Interval 1"", baseElementType = ""Young concrete"")");
            script.AppendLine(@"intervalConstructionProcessEdit(task = ""Task"", interval = ""Interval 1"", constructionProcess = 1, parameter = ""Action"", value = ""Reset"")");
            script.AppendLine(@"intervalConstructionProcessAdd(task = ""Task"", interval = ""Interval 1"", baseElementType = ""Young concrete"")");
            script.AppendLine(@"intervalConstructionProcessEdit(task = ""Task"", interval = ""Interval 1"", constructionProcess = 2, parameter = ""Action"", value = ""ChangeElementTypeAndReset"")");
            script.AppendLine(@"intervalConstructionProcessAdd(task = ""Task"", interval = ""Interval 1"", baseElementType = ""Young concrete"")");
            script.AppendLine(@"intervalConstructionProcessEdit(task = ""Task"", interval = ""Interval 1"", constructionProcess = 3, parameter = ""Action"", value = ""ChangeElementType"")");

            string inp = writeInp(script);

            // Both changes write the new type's material and geometry before the group commands.
            Assert.AreEqual(2, inp.Split(new[] { "// New geometry for " }, StringSplitOptions.None).Length - 1);

            string reset = processOutput(inp, "Reset");
            StringAssert.Contains(reset, "DELETE MATERIAL_POINTS GROUP");
            Assert.IsFalse(reset.Contains("INACTIVE"), "A reset keeps the group active and its element type.");

            string changeAndReset = processOutput(inp, "ChangeElementTypeAndReset");
            StringAssert.Contains(changeAndReset, "INACTIVE");
            StringAssert.Contains(changeAndReset, "DELETE MATERIAL_POINTS GROUP");

            string change = processOutput(inp, "ChangeElementType");
            StringAssert.Contains(change, "INACTIVE");
            Assert.IsFalse(change.Contains("DELETE MATERIAL_POINTS"), "A change without reset keeps the material points.");
        }

        [TestMethod]
        public void AutomaticFatigue_AppliedAtBottom_UnloadsBeforeApplying()
        {
            StringBuilder script = modelScript();
            // One step each for load, unload and apply, so the first three steps show the order.
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""FatigueInterval"", value = ""Automatic"")");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""NumStepLoad"", value = 1)");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""NumStepUnload"", value = 1)");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""NumStepApply"", value = 1)");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""FatigueApply"", value = ""Bottom"")");

            string inp = writeInp(script);

            int unload = inp.IndexOf("START OF UNLOAD SUBINTERVAL", StringComparison.Ordinal);
            int apply = inp.IndexOf("START OF APPLY SUBINTERVAL", StringComparison.Ordinal);
            Assert.IsTrue(unload > 0, "No unload subinterval written.");
            Assert.IsTrue(apply > unload, "Fatigue applied at the bottom must follow the unloading.");
        }

        [TestMethod]
        public void StudioBatchFile_CarriesTurboAndExistingProject_AndExecutesOnlyWhenAsked()
        {
            ScriptExecuteCommand.Instance.Execute(@"task(name = ""Task"")");
            AmTask task = DataCenter.Instance.AmTasks[1];
            string directory = Path.Combine(Path.GetTempPath(), "TaskInpAndRun_" + Guid.NewGuid().ToString("N"));
            string ccsPath = Path.Combine(directory, "Existing project.ccs");

            var settings = task.CalculationSettings;
            settings.Calculator = CalculatorEnum.AtenaStudio;
            settings.Execute = false;
            settings.CloseAfterExecutionFinished = false;
            settings.RunInTurboMode = true;
            settings.UseExistingCcsFile = true;
            settings.ExistingCcsFilePath = ccsPath;

            try
            {
                InpRunner.Instance.CreateBatFiles(task, directory);
                string bat = File.ReadAllText(Path.Combine(directory, task.InpFileNameWithoutExtension + ".bat"));

                StringAssert.Contains(bat, "\"%Atena2026%AtenaStudio.exe\"");
                StringAssert.Contains(bat, " /turbo");
                StringAssert.Contains(bat, $"\"{ccsPath}\"");
                Assert.IsFalse(bat.Contains("/inp "), "The studio opens the existing project, not the INP file.");
                Assert.IsFalse(bat.Contains("/execute"), "The studio must not start the analysis when the task does not ask for it.");
            }
            finally
            {
                if (Directory.Exists(directory))
                    Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// A 2D square surface with a concrete element type, and a task whose one interval uses a
        /// solution parameter set. Points and curves are numbered in creation order.
        /// </summary>
        private static StringBuilder modelScript()
        {
            ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;

            StringBuilder script = new StringBuilder();
            script.AppendLine(@"projectEdit(parameter = ""SpaceType"", value = ""Atena2D"")");
            script.AppendLine(@"line(startPoint = [0, 0], endPoint = [1, 0])");
            script.AppendLine(@"line(startPoint = 2, endPoint = [1, 1])");
            script.AppendLine(@"line(startPoint = 3, endPoint = [0, 1])");
            script.AppendLine(@"line(startPoint = 4, endPoint = 1)");
            script.AppendLine(@"surfaceByEdges(edges = [1, 2, 3, 4])");
            script.AppendLine(@"material(name = ""Concrete"", prototype = ""CC3DNonLinCementitious2"", generator = ""General"")");
            script.AppendLine(@"materialGeneratorRun(material = ""Concrete"")");
            script.AppendLine(@"elementType(name = ""Young concrete"", type = ""ProxyType"", material = ""Concrete"")");
            script.AppendLine(@"elementTypeToGeometryAssign(name = ""Young concrete"", surfaces = [1])");
            script.AppendLine(@"solutionParameters(name = ""Newton-Raphson"")");
            script.AppendLine(@"task(name = ""Task"")");
            script.AppendLine(@"interval(task = ""Task"", interval = ""Interval 1"")");
            script.AppendLine(@"intervalParametersSet(task = ""Task"", interval = ""Interval 1"", parameters = ""Newton-Raphson"")");
            return script;
        }

        private static string writeInp(StringBuilder script)
        {
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            return InpGenerator.Instance.Output;
        }

        /// <summary>
        /// The output of one construction process: from its comment line, which ends with the
        /// action, to the next process's comment line (or the end of the file).
        /// </summary>
        private static string processOutput(string inp, string action)
        {
            string part = inp.Split(new[] { "// Construction process - From " }, StringSplitOptions.None)
                .Skip(1)
                .FirstOrDefault(p => p.Split('\n')[0].TrimEnd('\r', ' ').EndsWith(" - " + action, StringComparison.Ordinal));
            Assert.IsNotNull(part, $"No construction process \"{action}\" written.");
            return part;
        }
    }
}
