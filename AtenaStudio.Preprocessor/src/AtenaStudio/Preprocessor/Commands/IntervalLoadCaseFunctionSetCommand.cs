/*
 * Assigns a function to an interval load case, or clears it, and records the change as a script
 * line. DoExecute takes a tuple of the load case and a function that may be null.
 * processScriptParams saves the owning task when a script stamp is active, logs the script built
 * by ToScript, then calls SetFunction. ToScript writes a null function as the text none and
 * TryParseScript maps that text back to null, so clearing a function survives a round trip. Other
 * names are resolved from the task down to the load case, and the function is looked up among all
 * functions in the data center.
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
    /// Command that sets function to interval load case.
    /// </summary>
    /// <remarks>
    /// Arg[0] Task name
    /// Arg[1] Interval name
    /// Arg[2] Load case name
    /// Arg[3] Function name
    /// </remarks>
    public sealed class IntervalLoadCaseFunctionSetCommand : BaseCommand, Interfaces.IScriptable
    {
        /// <summary>
        /// Shared instance built once in the static constructor; the private constructor keeps it
        /// the only instance.
        /// </summary>
        private static readonly IntervalLoadCaseFunctionSetCommand _instance;
        
        static IntervalLoadCaseFunctionSetCommand()
        {
            _instance = new IntervalLoadCaseFunctionSetCommand();
        }

        public static IntervalLoadCaseFunctionSetCommand Instance
        {
            get { return _instance; }
        }

        private IntervalLoadCaseFunctionSetCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmIntervalLoadCase, AmFunction>)
            {
                processScriptParams(parameter as Tuple<AmIntervalLoadCase, AmFunction>);
            }
            else throw new NotImplementedException();
        }
        
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmIntervalLoadCase, AmFunction>)
            {
                var paramSet = parameter as Tuple<AmIntervalLoadCase, AmFunction>;
                var intervalLoadCase = paramSet.Item1;
                var function = paramSet.Item2;

                var args = ConvertHelper.ToStringSeparatedByComma(
                   new object[] {
                        intervalLoadCase.Interval.Task.Name,
                        intervalLoadCase.Interval.Name,
                        intervalLoadCase.Name,
                        function != null ? function.Name : "none"
                    },
                   new string[] { "task", "interval", "loadCase", "function" });
                
                return ScriptManager.CreateScript(this.GetType().Name, args);
            }
            else throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly four arguments are required; any other count fails at once and leaves result
            // null.
            if (args.Length == 4)
            {
                int argIndex = 0;
                AmTask task;
                if (!FindHelper.TryFindEntity(args[argIndex].ToString(), DataCenter.Instance.AmTasks, out task))
                    return false;
                argIndex++;
                
                AmInterval interval;
                if (!FindHelper.TryFindEntity(args[argIndex].ToString(), task.Intervals, out interval))
                    return false;
                argIndex++;
                
                AmIntervalLoadCase intervalLoadCase;
                if (!FindHelper.TryFindEntity(args[argIndex].ToString(), interval.IntervalLoadCases, out intervalLoadCase))
                    return false;
                argIndex++;
                
                string functionName = args[argIndex].ToString();
                AmFunction function = null;
                // The text none is never looked up, so it always means no function. Any other name
                // that is not found in AmFunctions fails the parse.
                if (functionName != "none")
                {
                    if (!FindHelper.TryFindEntity(functionName, DataCenter.Instance.AmFunctions, out function))
                        return false;
                }
                argIndex++;
                // The tuple has the same shape DoExecute accepts, so a parsed line can be passed
                // straight to execution.
                result = new Tuple<AmIntervalLoadCase, AmFunction>(intervalLoadCase, function);
                return true;
            }
            return false;
        }

        private void processScriptParams(Tuple<AmIntervalLoadCase, AmFunction> paramSet)
        {
            var intervalLoadCase = paramSet.Item1;
            var function = paramSet.Item2;

            // The save runs before the script is logged and before SetFunction, so it sees the
            // previous function.
            if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.AmTasks.Save(intervalLoadCase.Interval.Task, Settings.ActiveState.StampOfScriptExecuteCommand, true);//загружаем если есть и сохраняем узнать дельту

            var script = ToScript(paramSet);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            // SetFunction receives null when the script said none.
            intervalLoadCase.SetFunction(function);
        }
    }
}
