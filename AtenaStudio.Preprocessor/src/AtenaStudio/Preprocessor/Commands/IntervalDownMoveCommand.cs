/*
 * Moves an interval one place later in its task's interval list and records the move as a script
 * line. DoExecute finds the interval's position and refuses to move the last one. It then saves
 * the task under the script stamp when one is set, records the script, and calls Move to shift the
 * interval. ToScript and TryParseScript carry the task and interval names, so replaying a line
 * moves the named interval down one more time.
 */
using System;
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
    /// Перемещение интервала вниз в списке использовании
    /// </summary>
    public sealed class IntervalDownMoveCommand : BaseCommand, IScriptable
    {
        #region Singleton

        private static readonly IntervalDownMoveCommand _instance;

        static IntervalDownMoveCommand()
        {
            _instance = new IntervalDownMoveCommand();
        }

        /// <summary>
        /// Экземпляр объекта используемая для доступа к функциям.
        /// </summary>
        public static IntervalDownMoveCommand Instance => _instance;

        private IntervalDownMoveCommand()
        {
        }

        #endregion //Singleton

        protected override void DoExecute(object parameter)
        {
            if (parameter is AmInterval)
            {
                var interval = parameter as AmInterval;

                // With three intervals the last one is at index 2, which equals Count - 1, so an
                // error is reported and the list is left unchanged. An interval at index 0 moves
                // to index 1.
                var currentIndex = interval.Task.Intervals.IndexOf(interval);
                if (currentIndex == (interval.Task.Intervals.Count - 1))
                {
                    RegularMessages.ErrorCannotMoveIntervalDownUp(interval.Task.Name, interval.Name, false);
                    return;
                }
                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    DataCenter.Instance.AmTasks.Save(interval.Task, ActiveState.StampOfScriptExecuteCommand);
                }

                // The script is recorded before the move. It holds names only, so the position is
                // found again on replay.
                var script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);

                // Moving from currentIndex to currentIndex + 1 places the interval after its
                // former next neighbour, which moves up one place.
                interval.Task.Intervals.Move(currentIndex, currentIndex + 1);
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
            // Exactly two values are expected, and the interval is resolved within the named task.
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
