/*
 * Copies an interval within its task under a new name and records the copy as a script line that
 * can be replayed. DoExecute takes an (interval, new name) tuple, clones the interval with its
 * links, gives the clone the next free id and appends it to the task's interval list. It then
 * passes the (source, clone) pair to ToScript. TryParseScript reads the three script values back
 * (task name, interval name, new name) and returns the same tuple type that DoExecute accepts, so
 * a recorded line can be executed again. The single instance is created in the static constructor
 * and reached through Instance.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Копирование интервала
    /// </summary>
    public sealed class IntervalCopyCommand : BaseCommand, IScriptable
    {
        #region Singleton

        /// <summary>
        /// The sole instance. The constructor is private, so Instance is the only way to reach the
        /// command.
        /// </summary>
        private static readonly IntervalCopyCommand _instance;

        static IntervalCopyCommand()
        {
            _instance = new IntervalCopyCommand();
        }

        /// <summary>
        /// Экземпляр объекта используемая для доступа к функциям.
        /// </summary>
        public static IntervalCopyCommand Instance => _instance;

        private IntervalCopyCommand()
        {
        }

        #endregion //Singleton

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmInterval, string>)
            {
                var args = parameter as Tuple<AmInterval, string>;
                var interval = args.Item1;
                var name = args.Item2;

                // When a stamp is set, the task is saved under that stamp before the clone is
                // added, so the stored state is the one before the change.
                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    DataCenter.Instance.AmTasks.Save(interval.Task, ActiveState.StampOfScriptExecuteCommand);
                }

                var newInterval = interval.CreateClone(CloneTypes.WithLinks);
                newInterval.Name = name;

                // The new id is one above the highest id in the clone's task, so ids 1, 2 and 5
                // give 6. Max throws if that list is empty.
                var newId = newInterval.Task.Intervals.Max(i => i.Id) + 1;
                // The id lock is raised only around SetId and set back to None right after it.
                newInterval.IdLock = Collections.AccessLocks.EntityIdLock;
                newInterval.SetId(newId);
                newInterval.IdLock = Collections.AccessLocks.None;

                interval.Task.Intervals.Add(newInterval);

                // The script holds names, not ids: the task, the source interval and the new name,
                // in the order TryParseScript reads them.
                var script = ToScript(new Tuple<AmInterval, AmInterval>(interval, newInterval));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmInterval, AmInterval>)
            {
                var args = parameter as Tuple<AmInterval, AmInterval>;
                var sourceInterval = args.Item1;
                var newInterval = args.Item2;

                var strParams = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { sourceInterval.Task.Name, sourceInterval.Name, newInterval.Name },
                    new[] { "task", "interval", "newInterval" });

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
            // Any count other than three returns false and leaves result null. A task or interval
            // name that is not found also returns false.
            if (args.Length == 3)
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
                if (!FindHelper.TryFindEntity(intervalName, task.Intervals, out AmInterval interval))
                {
                    //Error message in TryFindEntity
                    return false;
                }

                argNum++;

                var newName = args[argNum].ToString();
                result = new Tuple<AmInterval, string>(interval, newName);
                return true;
            }
            return false;
        }
    }
}
