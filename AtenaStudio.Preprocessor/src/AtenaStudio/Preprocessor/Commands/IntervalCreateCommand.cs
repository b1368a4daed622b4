/*
 * Adds an empty interval with a given name to a task and records it as a replayable script line.
 * DoExecute takes a (task, name) tuple and refuses a name already used in that task. It then saves
 * the task under the current script stamp when one is set, creates the interval with the next id
 * and appends it. ToScript writes the task and interval names, and TryParseScript turns those two
 * values back into the tuple that DoExecute expects.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Создание интервала
    /// </summary>
    public sealed class IntervalCreateCommand : BaseCommand, IScriptable
    {
        #region Singleton

        private static readonly IntervalCreateCommand _instance;

        static IntervalCreateCommand()
        {
            _instance = new IntervalCreateCommand();
        }

        /// <summary>
        /// Экземпляр объекта используемая для доступа к функциям.
        /// </summary>
        public static IntervalCreateCommand Instance => _instance;

        private IntervalCreateCommand()
        {
        }

        #endregion //Singleton

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmTask, string>)
            {
                var args = parameter as Tuple<AmTask, string>;
                var task = args.Item1;
                var intervalName = args.Item2;

                // Names are compared exactly with ==, so a difference in case or spacing counts as
                // a new name. On a match an error is reported and nothing changes.
                var intervalExisting = task.Intervals.FirstOrDefault(i => i.Name == intervalName);
                if (intervalExisting != null)
                {
                    RegularMessages.ErrorNameAlreadyExists(intervalName, intervalExisting.Id);
                    return;
                }

                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    DataCenter.Instance.AmTasks.Save(task, ActiveState.StampOfScriptExecuteCommand);
                }

                // An empty list starts ids at 1. Otherwise the id is one above the current
                // maximum, so ids 3 and 7 give 8.
                var newId = (task.Intervals.Count == 0) ? 1 : task.Intervals.Max(i => i.Id) + 1;

                var interval = new AmInterval(task, newId);
                interval.Name = intervalName;

                task.Intervals.Add(interval);

                // The script is built after the interval is in the list, from the new interval's
                // own task and name.
                var script = ToScript(interval);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter)
        {
            if (parameter is AmInterval)
            {
                var interval = parameter as AmInterval;

                var strParams = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { interval.Task.Name, interval.Name },
                    new[] { "task", "interval" });

                return ScriptManager.CreateScript(GetType().Name, strParams);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Only the task is looked up here. The interval name is passed on as raw text, and
            // DoExecute checks later whether it is already used.
            if (args.Length == 2)
            {
                var argNum = 0;

                var taskName = args[argNum].ToString();
                if (!FindHelper.TryFindEntity(taskName, DataCenter.Instance.AmTasks, out AmTask task))
                {
                    //Error message in TryFindEntity
                    return false;
                }

                argNum++;

                var intervalName = args[argNum].ToString();
                result = new Tuple<AmTask, string>(task, intervalName);
                return true;
            }
            return false;
        }
    }
}
