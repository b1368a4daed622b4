/*
 * Moves an interval one place earlier in its task's interval list through one shared command
 * instance, and turns that move into a script line and back. TryParseScript turns a task name and
 * an interval name into the interval that DoExecute expects. DoExecute refuses an interval that is
 * already first, showing an error. Otherwise it records the script and then moves the interval.
 * The move is not registered as undoable.
 */
using System;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class IntervalUpMoveCommand : BaseCommand, IScriptable
    {
        #region Singleton

        private static readonly IntervalUpMoveCommand _instance;
        public static IntervalUpMoveCommand Instance => _instance;

        static IntervalUpMoveCommand()
        {
            _instance = new IntervalUpMoveCommand();
        }
        private IntervalUpMoveCommand()
        {
        }
        #endregion

        #region Moving intervals
        
        protected override void DoExecute(object parameter)
        {
            // Only an AmInterval is accepted; any other value, including null, throws
            // NotImplementedException.
            if (parameter is AmInterval)
            {
                AmInterval interval = parameter as AmInterval;
                int index = interval.Task.Intervals.IndexOf(interval);
                // Index 0 is already the top, so an error is shown and nothing is recorded or
                // moved.
                if (index == 0)
                {
                    RegularMessages.ErrorCannotMoveIntervalDownUp(interval.Task.Name, interval.Name, true);
                    return;
                }
                // The script is recorded before the move; ToScript uses only names, so the order
                // does not change its text.
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                // Swaps with the previous neighbour. For example, with intervals [A, B, C], moving
                // C gives index 2, and Move(2, 1) yields [A, C, B].
                interval.Task.Intervals.Move(index, (index - 1));
            }
            else throw new NotImplementedException();
        }

        #endregion
        #region IScriptable members

        public string ToScript(object parameter)
        {
            if (parameter is AmInterval)
            {
                AmInterval interval = parameter as AmInterval;
                string argStr = (new object[]
                {
                    interval.Task.Name, interval.Name
                }).ToStringSeparatedByComma(new string[] { "task", "interval"});
                return ScriptManager.CreateScript(GetType().Name, argStr);
            }
            else throw (new NotImplementedException());
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly two arguments are expected, task name then interval name; any other count
            // returns false with result null and shows no message.
            if (args.Length == 2)
            {
                //AmTask task:
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmTasks,
                    out AmTask task, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }
                //AmInterval interval:
                if (!FindHelper.TryFindEntity(args[1].ToString(), task.Intervals,
                    out AmInterval interval, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }
                result = interval;
                return true;
            }
            return false;
        }

        #endregion
    }
}
