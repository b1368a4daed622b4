/*
 * Starts an analysis task, given either its index or the task object. Tasks set to the Atena cloud
 * calculator open a modeless cloud dialog. Other tasks first get a script line written to the
 * script history, then go to the INP runner. ToScript and TryParseScript form a round trip:
 * ToScript writes the task by its name, and TryParseScript finds it again by that name. One shared
 * instance comes from Instance.
 */
using System;

using AtenaStudio.Common;
using RennoVex;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.INP;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class TaskRunCommand : BaseCommand, IScriptable
    {
        #region Private

        private static readonly TaskRunCommand _instance;

        static TaskRunCommand()
        {
            _instance = new TaskRunCommand();
        }

        #endregion //Private

        #region Public

        public static TaskRunCommand Instance
        {
            get { return _instance; }
        }

        private TaskRunCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // An int is treated as an index into DataCenter.Instance.AmTasks. An unsaved project
            // (default directory) triggers Save As first.
            if(parameter is int)
            {
                int taskId = (int)parameter;

                if(PreProject.Instance.IsDefaultDirectoryPath)
                {
                    ProjectSaveAsCommand.Instance.Execute(null);
                    // This is checked again because Save As may leave the path at its default, for
                    // example when the user cancels. In that case the run stops before any task is
                    // read.
                    if(PreProject.Instance.IsDefaultDirectoryPath)
                    {
                        return;
                    }
                }

                AmTask task = DataCenter.Instance.AmTasks[taskId];

                // Cloud tasks skip both the script history and the local INP run.
                if (task.CalculationSettings.Calculator == CalculatorEnum.AtenaCloud)
                {
                    runOnCloud(task);
                    return;
                }

                //add script
                string script = ToScript(task);
                // The script line is recorded before RunInp is called, so history holds the call
                // in the same order as execution.
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);

                InpRunner.Instance.RunInp(task);
            }
            else if(parameter is AmTask)
            {
                // This branch does not check for a default directory. It saves the project after a
                // local run only when a plugin object is active.
                AmTask task = parameter as AmTask;

                if (task.CalculationSettings.Calculator == CalculatorEnum.AtenaCloud)
                {
                    runOnCloud(task);
                    return;
                }

                //add script
                string script = ToScript(task);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                InpRunner.Instance.RunInp(task);

                // save project when running inside a plugin
                if(ActiveState.PluginObject != null)
                {
                    // A cloud task has already returned above, so only local runs reach this save.
                    ProjectSaveCommand.Instance.Execute(null);
                }
            }
        }

        public string ToScript(object parameter)
        {
            if (parameter is AmTask)
            {
                AmTask task = parameter as AmTask;
                // The task name goes in under the key "name". The command name comes from
                // GetType().Name, which here gives "TaskRunCommand".
                string parameters = ConvertHelper.ToStringSeparatedByComma(new object[] { task.Name }, new string[] { "name" });
                return ScriptManager.CreateScript(this.GetType().Name, parameters);
            }
            else
            {
                // Any other parameter, including an int index, throws. The int path therefore
                // passes the resolved task instead.
                throw new ArgumentException("Unsupported parameter type.", "parameter");
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly one argument is expected, the task name. Any other count, or a name that is
            // not found, returns false with result left null.
            if (args.Length == 1)
            {
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmTasks, out AmTask task))
                {
                    return false;
                }

                result = task;
                return true;
            }
            else
            {
                return false;
            }
        }

        private void runOnCloud(AmTask task)
        {
            AtenaCloudDialog dialog = new AtenaCloudDialog();
            AtenaCloudViewModel vm = new AtenaCloudViewModel(task);

            dialog.DataContext = vm;
            // Show does not wait for the dialog to close, so DoExecute returns at once.
            dialog.Show();
        }

        #endregion //Public
    }
}
