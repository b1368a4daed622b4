using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UnitTests.Common;
using AtenaStudio.Preprocessor.UserInterface;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AtenaStudio.Preprocessor.UnitTests.Scripting
{
    /// <summary>
    /// The Input data tables' Delete and Copy and the script window's Move parameters to start
    /// act on what was chosen and keep the history in step with Undo.
    /// </summary>
    [TestClass]
    public class DataTablesAndHistory
    {
        [ClassInitialize()]
        public static void TestClassInitialize(TestContext testContext) => CommonUnitTestsClass.TestClassInitialize();

        [TestInitialize()]
        public void TestInitialize() => CommonUnitTestsClass.TestInitialize(true);

        [TestCleanup()]
        public void TestCleanup()
        {
            PreWindowManager manager = PreWindowManager.Instance;
            CommonUnitTestsClass.TestCleanup();
            // The delete's settings pane, made on this test's STA thread, is let go by the manager
            // (still subscribed to command exits) and by the command, so later exits and Applies
            // on other threads use none.
            if (manager == null) return;
            typeof(PreWindowManager).GetField("activeCommandSettingsVM", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(manager, null);
            typeof(EntitiesDeleteCommand).GetField("settingsViewModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(EntitiesDeleteCommand.Instance, null);
        }

        /// <summary>
        /// Delete of rows from a table, as its Delete button runs it, up to the question, which is
        /// closed (Cancel) once shown.
        /// </summary>
        private static void deleteRowsUpToTheQuestion(params IProjectEntity[] rows)
        {
            // The delete shows its table and settings in the window manager's panes.
            new PreWindowManager(null, null);
            PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.Collection);
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
                PresentationSource.CurrentSources.OfType<HwndSource>().Select(s => s.RootVisual).OfType<MessageBoxStd>().Single().Close()));
            EntitiesDeleteCommand.Instance.Execute(rows.ToList());
        }

        /// <summary>
        /// Task 2 chosen in the tasks table for Delete: only task 2 is to be deleted.
        /// </summary>
        [STATestMethod]
        public void TasksTable_DeleteOfTask2_DeletesOnlyTask2()
        {
            ScriptExecuteCommand.Instance.Execute("task(name = \"Task 1\")\ntask(name = \"Task 2\")");

            deleteRowsUpToTheQuestion(DataCenter.Instance.AmTasks[2]);

            CollectionAssert.AreEqual(new[] { DataCenter.Instance.AmTasks[2] }, EntitiesDeleteCommand.Instance.Group.Tasks);
        }

        /// <summary>
        /// Delete of a material row leaves the viewport's selection filter as it was.
        /// </summary>
        [STATestMethod]
        public void MaterialsTable_Delete_KeepsTheSelectionFilter()
        {
            ScriptExecuteCommand.Instance.Execute("material(name = \"Reinforcement 1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
            SelectionManager.Instance.SelectOnly(SelectionEntityType.Curves);

            deleteRowsUpToTheQuestion(DataCenter.Instance.Materials[1]);

            Assert.AreEqual(SelectionEntityType.Curves, SelectionManager.Instance.SelectionEntityType);
        }

        /// <summary>
        /// Copy of two tasks at once is one step: its Undo takes both copies and both their
        /// history lines.
        /// </summary>
        [TestMethod]
        public void TasksTable_CopyOfTwoRows_UndoTakesBothLines()
        {
            ScriptExecuteCommand.Instance.Execute("task(name = \"Task 1\")\ntask(name = \"Task 2\")");
            int lines = ScriptManager.Instance.ScriptHistory.History.Count;

            TasksCopyCommand.Instance.Execute(new List<IProjectEntity>(DataCenter.Instance.AmTasks));
            Assert.AreEqual(4, DataCenter.Instance.AmTasks.Count);
            UndoCommand.Instance.Execute(null);

            Assert.AreEqual(2, DataCenter.Instance.AmTasks.Count);
            Assert.AreEqual(lines, ScriptManager.Instance.ScriptHistory.History.Count);
        }

        /// <summary>
        /// Move parameters to start shows the parameter first where the script window reads it
        /// when told the lines changed (its view model needs the program's icons, which tests do
        /// not load); Undo of the parameter's step then takes the parameter's line.
        /// </summary>
        [TestMethod]
        public void MoveParametersToStart_ShowsTheParameterFirst_UndoTakesItsLine()
        {
            ScriptExecuteCommand.Instance.Execute("point(location = [0, 0, 0])\npoint(location = [1, 0, 0])");
            ScriptExecuteCommand.Instance.Execute("globalParameter(equation = \"a = 1\")");
            ScriptHistory history = ScriptManager.Instance.ScriptHistory;
            string shown = null;
            Action refresh = () => shown = string.Join(Environment.NewLine, history.History);
            history.ScriptLinesChanged += refresh;

            history.MoveGlobalParametersToStart();
            history.ScriptLinesChanged -= refresh;
            StringAssert.StartsWith(shown, "globalParameter");
            UndoCommand.Instance.Execute(null);

            Assert.AreEqual(2, history.History.Count);
            Assert.IsTrue(history.History.All(l => l.StartsWith("point")));
        }
    }
}
