/*
 * Removes one interval load case from its interval and records the removal as a script line.
 * DoExecute takes the AmIntervalLoadCase itself. It saves the owning task when a script stamp is
 * active, removes the item, then builds the script through ToScript and adds it to the script
 * history. TryParseScript turns the three script arguments back into the same AmIntervalLoadCase
 * by resolving the task, interval and load case names in turn, so a recorded line can be passed to
 * DoExecute again.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Команда удаляет загружения из стадии.
    /// </summary>
    /// <remarks>
    /// Arg[0] Task Name  
    /// Arg[1] Interval Name     
    /// Arg[2] : Interval Load Case Name
    /// </remarks>
    public sealed class IntervalLoadCaseDeleteCommand : BaseCommand, Interfaces.IScriptable
    {
        /// <summary>
        /// Shared instance built once by the static constructor; the private constructor keeps
        /// other code from creating more.
        /// </summary>
        private static readonly IntervalLoadCaseDeleteCommand _instance;
        
        static IntervalLoadCaseDeleteCommand()
        {
            _instance = new IntervalLoadCaseDeleteCommand();
        }

        public static IntervalLoadCaseDeleteCommand Instance
        {
            get { return _instance; }
        }

        private IntervalLoadCaseDeleteCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is AmIntervalLoadCase)
            {
                var intervalLoadCase = parameter as AmIntervalLoadCase;

                // The save runs only while a script stamp is active, and it runs before Remove, so
                // it sees the task while the load case is still in its interval.
                if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
                    DataCenter.Instance.AmTasks.Save(intervalLoadCase.Interval.Task, Settings.ActiveState.StampOfScriptExecuteCommand, true);//загружаем если есть и сохраняем узнать дельту

                intervalLoadCase.Interval.IntervalLoadCases.Remove(intervalLoadCase);
                
                // The script is built after removal, from names read off the removed object and
                // its Interval reference.
                var script = ToScript(intervalLoadCase);                
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is AmIntervalLoadCase)
            {
                var intervalLoadCase = parameter as AmIntervalLoadCase;
                
                var args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { intervalLoadCase.Interval.Task.Name, intervalLoadCase.Interval.Name, intervalLoadCase.Name },
                    new string[] { "task", "interval", "loadCase"  });

                return ScriptManager.CreateScript(this.GetType().Name, args);
            }
            else throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any argument count other than three fails before any lookup. Each name is searched
            // only inside its parent: the task among all tasks, the interval in that task, and the
            // load case in that interval. The first miss returns false and leaves result null.
            if (args.Length == 3)
            {
                int argIndex = 0;
                AmTask task;
                if (!FindHelper.TryFindEntity<AmTask>(args[argIndex].ToString(), DataCenter.Instance.AmTasks, out task))
                    return false;
                argIndex++;

                AmInterval interval;
                if (!FindHelper.TryFindEntity<AmInterval>(args[argIndex].ToString(), task.Intervals, out interval))
                    return false;
                argIndex++;
                
                AmIntervalLoadCase intervalLoadCase;
                if (!FindHelper.TryFindEntity(args[argIndex].ToString(), interval.IntervalLoadCases, out intervalLoadCase))
                    return false;
                argIndex++;
                result = intervalLoadCase;
                return true;
            }
            return false;
        }
        
    }
}
