using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UnitTests.InpWriting;
using AtenaStudio.Preprocessor.UnitTests.Serialization;

namespace AtenaStudio.Preprocessor.UnitTests.UndoRedo
{
    /// <summary>
    /// The model and its history kept whole through a cancelled dialog, layer Undo and Redo, and a
    /// converted curve's history replayed.
    /// </summary>
    [TestClass]
    public class ModelLifecycle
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

        /// <summary>
        /// A new condition's dialog on a load case of the task's interval, cancelled, then the load
        /// case's multiplier edited: the INP writes the edited multiplier.
        /// </summary>
        [TestMethod]
        public void ConditionCreateCancel_ThenLoadCaseEdit_InpWritesTheEditedMultiplier()
        {
            var script = TaskInpAndRun.modelScript();
            script.AppendLine(@"loadCase(name = ""Loads"", loadType = ""Forces"", loadCategory = ""Undefined"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Loads"")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            AmLoadCase loads = DataCenter.Instance.AmLoadCases.Single(lc => lc.Name == "Loads");
            double before = loadCaseCoefficient(loads.Id);

            // The create command saves the load case under its stamp before the dialog opens, and
            // the dialog's Cancel undoes that stamp with the command's Undo.
            var stamp = new CommandStamp(0);
            DataCenter.Instance.AmLoadCases.Save(loads, stamp);
            BoundaryConditionCreateCommand.Instance.Undo(stamp);
            ScriptExecuteCommand.Instance.Execute(@"loadCaseEdit(name = ""Loads"", parameter = ""Multiplier"", value = 3)");

            Assert.AreEqual(3 * before, loadCaseCoefficient(loads.Id), 1e-9);
        }

        /// <summary>
        /// The interval's multiplier given by its function, the function's values edited, then a new
        /// condition's dialog cancelled: after Save and Open the INP writes the edited function.
        /// </summary>
        [TestMethod]
        public void TaskMultiplierFunctionEdited_ThenConditionCreateCancel_InpWritesTheEditedFunction()
        {
            var script = TaskInpAndRun.modelScript();
            script.AppendLine(@"loadCase(name = ""Loads"", loadType = ""Forces"", loadCategory = ""Undefined"")");
            script.AppendLine(@"intervalLoadCasesAdd(task = ""Task"", interval = ""Interval 1"", loadCases = ""Loads"")");
            script.AppendLine(@"intervalEdit(task = ""Task"", interval = ""Interval 1"", parameter = ""MultiplierDefinitionByFunction"", value = ""True"")");
            ScriptExecuteCommand.Instance.Execute(script.ToString());
            // Step 1 of the interval's 5 steps over 1 s ends at 0.2 s, the function's second row.
            string function = DataCenter.Instance.AmTasks[1].Intervals[0].FunctionForMultiplier.Name;
            ScriptExecuteCommand.Instance.Execute($"functionRecordEdit(name = \"{function}\", row = 2, col = 2, value = 0.5)");

            // The dialog's Cancel undoes the command's stamp with its Undo, which relinks the tasks.
            BoundaryConditionCreateCommand.Instance.Undo(new CommandStamp(0));
            DeserializeHelper.SerializeDeserialize(true);

            Assert.AreEqual(0.5, loadCaseCoefficient(DataCenter.Instance.AmLoadCases.Single(lc => lc.Name == "Loads").Id), 1e-9);
        }

        /// <summary>
        /// Layer Add (Ctrl+L), Undo, Redo, then a line and its Undo: one active layer, the new one,
        /// is in the list and current.
        /// </summary>
        [TestMethod]
        public void LayerAddUndoRedo_ThenLineAndUndo_LeavesOneActiveLayer()
        {
            // The layer commands refresh the window manager's layers pane (none here).
            new PreWindowManager(null, null);
            RootLayerAddCommand.Instance.Execute(null);
            Layer added = DataCenter.Instance.Layers.Single(l => l.IsActive);
            UndoCommand.Instance.Execute(null);
            RedoCommand.Instance.Execute(null);
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])");
            UndoCommand.Instance.Execute(null);

            Layer active = DataCenter.Instance.Layers.Single(l => l.IsActive);
            Assert.AreEqual(added.Id, active.Id);
            Assert.AreSame(active, ActiveState.Layer);
        }

        /// <summary>
        /// Script window > Options > Execute on an independent copy, with points 1 and 2 on the
        /// layer (after a layer Add and its Undo, which put back the layer's saved copy): the layer
        /// lists each point once under its id, after the run, its Undo and its Redo.
        /// </summary>
        [TestMethod]
        public void PointOnAnIndependentCopy_ThenUndo_LayerListsEachPointUnderItsId()
        {
            // The merge refreshes the window manager's viewports (none here).
            new PreWindowManager(null, null);
            ScriptExecuteCommand.Instance.Execute("point(location = [0, 0, 0])\npoint(location = [1, 0, 0])");
            RootLayerAddCommand.Instance.Execute(null);
            UndoCommand.Instance.Execute(null);
            ScriptExecuteCommand.Instance.Execute(Tuple.Create("point(location = [5, 0, 0])", true));

            Layer layer = DataCenter.Instance.Layers.Single();
            Assert.IsTrue(layer.Points.All(p => p.Key == p.Value.Id));
            CollectionAssert.AreEquivalent(new[] { 1, 2, 3 }, layer.Points.Keys.ToArray());
            UndoCommand.Instance.Execute(null);
            CollectionAssert.AreEquivalent(new[] { 1, 2 }, DataCenter.Instance.Layers.Single().Points.Keys.ToArray());
            RedoCommand.Instance.Execute(null);
            CollectionAssert.AreEquivalent(new[] { 1, 2, 3 }, DataCenter.Instance.Layers.Single().Points.Keys.ToArray());
        }

        /// <summary>
        /// Script window > Options > Execute on an independent copy: a construction process made
        /// by the script joins the model with the merge.
        /// </summary>
        [TestMethod]
        public void ConstructionProcessOnAnIndependentCopy_JoinsTheModel()
        {
            new PreWindowManager(null, null);
            ScriptExecuteCommand.Instance.Execute(Tuple.Create("constructionProcess(name = \"Printing\")", true));

            Assert.AreEqual("Printing", DataCenter.Instance.AmConstructionProcesses.Single().Name);
        }

        /// <summary>
        /// A straight line converted to a NURBS curve (degree 1, no inner control points): the
        /// history replays to a NURBS curve on the line's end points.
        /// </summary>
        [TestMethod]
        public void LineConvertedToNurbs_HistoryReplaysToTheNurbsCurve()
        {
            ScriptExecuteCommand.Instance.Execute("line(startPoint = [0, 0, 0], endPoint = [2, 0, 0])");
            DataCenter.Instance.GmCurves[1].Select();
            CurveToNurbsCurveConvertCommand.Instance.Apply();
            string history = string.Join(Environment.NewLine, ScriptManager.Instance.ScriptHistory.History);
            UndoCommand.Instance.Execute(null);
            UndoCommand.Instance.Execute(null);

            ScriptExecuteCommand.Instance.Execute(history);
            var nurbs = DataCenter.Instance.GmCurves[2] as GmNurbsCurve;
            Assert.IsNotNull(nurbs);
            Assert.AreSame(DataCenter.Instance.GmCurves[1].StartPoint, nurbs.StartPoint);
            Assert.AreSame(DataCenter.Instance.GmCurves[1].EndPoint, nurbs.EndPoint);
        }

        /// <summary>
        /// File > Open recent on a project file that no longer exists, answering "Don't save":
        /// the open project keeps its model.
        /// </summary>
        [STATestMethod]
        public void OpenRecentOfAMissingFile_DontSave_KeepsTheModel()
        {
            ScriptExecuteCommand.Instance.Execute("point(location = [0, 0, 0])");
            PreProject.Instance.NeedToSave = true;
            answerMessageBoxes();
            ProjectOpenRecentCommand.Instance.Execute(new RecentProjectFileRecord(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pre"), AnalysisType.Static, false));
            Assert.AreEqual(1, DataCenter.Instance.GmPoints.Count);
        }

        /// <summary>
        /// An opened project's history (one group per line), one point, then Undo all: the point's
        /// line alone is undone and the opened lines stay.
        /// </summary>
        [TestMethod]
        public void UndoAllAfterOpen_UndoesOnlyTheGroupsOfItsSteps()
        {
            ScriptManager.Instance.DeserializeFrom(new XElement("Project", new XElement("ScriptHistory",
                Environment.NewLine + "line(startPoint = [0, 0, 0], endPoint = [1, 0, 0])" + Environment.NewLine + "line(startPoint = [0, 1, 0], endPoint = [1, 1, 0])" + Environment.NewLine + "  ")));
            var opened = ScriptManager.Instance.ScriptHistory.History.ToList();
            ScriptExecuteCommand.Instance.Execute("point(location = [0, 0, 1])");

            UndoAllCommand.Instance.Execute(null);
            Assert.AreEqual(0, DataCenter.Instance.GmPoints.Count);
            CollectionAssert.AreEqual(opened, ScriptManager.Instance.ScriptHistory.History.ToList());
        }

        /// <summary>
        /// FE mesh > Show > Size Point, then Show > Type Surface, then Esc: every parameter set
        /// that was visible is visible again.
        /// </summary>
        [TestMethod]
        public void FEMeshShowOfTwoKinds_ThenEsc_ShowsWhatWasVisible()
        {
            ScriptExecuteCommand.Instance.Execute(
                "feMeshParams(name = \"Fine\", type = \"Size\", gmType = \"Point\")\n" +
                "feMeshParams(name = \"Bricks\", type = \"Type\", gmType = \"Surface\")");
            // The command shows in the window manager's viewports (none here).
            if (PreWindowManager.Instance == null)
                new PreWindowManager(null, null);

            FEMeshParamsTypeTempShowCommand.Instance.Execute(new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Size));
            FEMeshParamsTypeTempShowCommand.Instance.Execute(new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Type));
            Assert.IsFalse(DataCenter.Instance.FEMeshParams.Single(p => p.Name == "Fine").IsVisible);
            FEMeshParamsTypeTempShowCommand.Instance.Escape();

            Assert.IsTrue(DataCenter.Instance.FEMeshParams.All(p => p.IsVisible));
        }

        /// <summary>
        /// Each message box shown from now on is answered: "Don't save" (No) where it asks, else OK.
        /// </summary>
        private static void answerMessageBoxes()
        {
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                var box = PresentationSource.CurrentSources.OfType<HwndSource>().Select(s => s.RootVisual).OfType<MessageBoxStd>().FirstOrDefault();
                if (box == null) return;
                var no = (Button)box.FindName("NoButton");
                (no.Visibility == Visibility.Visible ? no : (Button)box.FindName("OkButton")).RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                answerMessageBoxes();
            }));
        }

        /// <summary>
        /// The task's INP written, and the coefficient of its first step line of the load case.
        /// </summary>
        private static double loadCaseCoefficient(int loadCaseId)
        {
            InpGenerator.Instance.CreateInp(DataCenter.Instance.AmTasks[1], null);
            Match line = Regex.Match(InpGenerator.Instance.Output, $@"^\s*{loadCaseId} \* (\S+)\s*$", RegexOptions.Multiline);
            Assert.IsTrue(line.Success, "The load case's step coefficient is not written.");
            return double.Parse(line.Groups[1].Value, CultureInfo.InvariantCulture);
        }
    }
}
