/*
 * Appends a new regression to a task and records the step as a script line that names only the
 * task. DoExecute saves the task under the active script stamp when one is set, picks the next
 * number, adds the regression and records the script. TryParseScript resolves the task name back
 * to the AmTask that DoExecute takes, so on replay the number is picked afresh.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RegressionCreateCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance, built by the static constructor.
        /// </summary>
        private static readonly RegressionCreateCommand _instance;

        static RegressionCreateCommand()
        {
            _instance = new RegressionCreateCommand();
        }

        public static RegressionCreateCommand Instance => _instance;

        private RegressionCreateCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            if (parameter is AmTask)
            {
                var task = parameter as AmTask;

                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    DataCenter.Instance.AmTasks.Save(task, ActiveState.StampOfScriptExecuteCommand);
                }

                // The number is one past the highest existing id, or 1 for an empty list. Ids 1, 2
                // and 5 give 6, so a gap is never filled.
                int name_index = task.Regressions.Count == 0 ? 1 : task.Regressions.Max(i => i.Id) + 1;

                AmRegression regression = new AmRegression(task, name_index);
                task.Regressions.Add(regression);

                // The script is recorded after Add and holds only the task name, so the number
                // chosen here is not part of it.
                string cmd = ToScript(regression);
                ScriptManager.Instance.ScriptHistory.AddScript(cmd);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is AmRegression)
            {
                var regression = parameter as AmRegression;
                string atr = ConvertHelper.ToStringSeparatedByComma(new object[] { regression.Task.Name },
                                                                    new[] { "task" });

                return ScriptManager.CreateScript(GetType().Name, atr, "");
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly one argument, the task name, is accepted; any other count fails.
            if (args.Length == 1)
            {
                AmTask amTask;

                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmTasks,
                                              out amTask))
                {
                    return false;
                }

                result = amTask;
                return true;
            }
            return false;
        }
    }
}
