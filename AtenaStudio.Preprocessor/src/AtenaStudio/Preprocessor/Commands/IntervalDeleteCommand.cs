/*
 * Removes an interval from its task and records the removal as a script line. DoExecute saves the
 * task under the script stamp when one is set, records the script, and only then removes the
 * interval from the task's list. TryParseScript finds the task and then the interval by name, and
 * returns the interval itself, which is the same parameter DoExecute takes.
 */
using System;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Удаление интервала
    /// </summary>
    public sealed class IntervalDeleteCommand : BaseCommand, IScriptable
    {
        #region Singleton

        /// <summary>
        /// Created once by the static constructor and held in this static readonly field.
        /// </summary>
        private static readonly IntervalDeleteCommand _instance;

        static IntervalDeleteCommand()
        {
            _instance = new IntervalDeleteCommand();
        }

        /// <summary>
        /// Экземпляр объекта используемая для доступа к функциям.
        /// </summary>
        public static IntervalDeleteCommand Instance => _instance;

        private IntervalDeleteCommand()
        {
        }

        #endregion //Singleton

        protected override void DoExecute(object parameter)
        {
            if (parameter is AmInterval)
            {
                var interval = parameter as AmInterval;

                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    DataCenter.Instance.AmTasks.Save(interval.Task, ActiveState.StampOfScriptExecuteCommand);
                }

                // The script is built while the interval is still in its task's list. It stores
                // the task and interval names, the same two values TryParseScript reads.
                var script = ToScript(interval);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);

                interval.Task.Intervals.Remove(interval);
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
            // Exactly two values are expected, the task name and then the interval name. Any other
            // count, or a name that is not found, gives false and a null result.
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
                // The interval is searched only among this task's intervals, so the same interval
                // name can resolve differently under another task.
                if (!FindHelper.TryFindEntity(intervalName, task.Intervals, out AmInterval interval))
                {
                    //Error message in TryFindEntity
                    return false;
                }

                argNum++;

                result = interval;
                return true;
            }

            return false;
        }
    }
}
