/*
 * Removes a regression from its task, records the removal as a script line, and renumbers the
 * remaining regressions from one. DoExecute saves the task under the active script stamp when one
 * is set, writes the script before removing, then removes and renumbers. TryParseScript resolves a
 * task name and a regression within that task back to the AmRegression that DoExecute takes.
 */
using System;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RegressionDeleteCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance; the private constructor allows no other.
        /// </summary>
        private static readonly RegressionDeleteCommand _instance;

        static RegressionDeleteCommand()
        {
            _instance = new RegressionDeleteCommand();
        }

        public static RegressionDeleteCommand Instance => _instance;

        private RegressionDeleteCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            if (parameter is AmRegression)
            {
                var regression = parameter as AmRegression;

                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    DataCenter.Instance.AmTasks.Save(regression.Task, ActiveState.StampOfScriptExecuteCommand);
                }

                // The script is built before the list changes, so it carries the id the regression
                // had when it was deleted.
                string cmd = ToScript(regression);
                ScriptManager.Instance.ScriptHistory.AddScript(cmd);

                regression.Task.Regressions.Remove(regression);

                // Remaining regressions get ids 1..n in list order. Deleting id 2 from 1, 2, 3
                // leaves 1 and 2, with the old 3 becoming 2. IdLock is set only around SetId and
                // cleared to 0 afterwards, and each Id change is raised.
                int index = 0;
                foreach (var renumberInt in regression.Task.Regressions)
                {
                    renumberInt.IdLock = AccessLocks.EntityIdLock;
                    renumberInt.SetId(index + 1);
                    renumberInt.IdLock = 0;
                    renumberInt.RaisePropertyChanged(() => renumberInt.Id);
                    index++;
                }
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is AmRegression)
            {
                var regression = parameter as AmRegression;
                string atr = ConvertHelper.ToStringSeparatedByComma(new object[] { regression.Task.Name,
                                                                                   regression.Id },
                                                                    new[] { "task", "id" });

                return ScriptManager.CreateScript(GetType().Name, atr, "");
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {
                AmTask amTask;
                AmRegression amRegression;

                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmTasks,
                                              out amTask))
                {
                    return false;
                }

                // The regression is looked up only among the found task's regressions, using the
                // second argument as ToScript wrote it.
                if (!FindHelper.TryFindEntity(args[1].ToString(), amTask.Regressions,
                                              out amRegression))
                {
                    return false;
                }

                result = amRegression;
                return true;
            }
            return false;
        }
    }
}
