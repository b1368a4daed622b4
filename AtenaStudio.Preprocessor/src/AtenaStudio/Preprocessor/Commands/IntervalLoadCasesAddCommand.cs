/*
 * Creates interval load cases in one interval from a list of existing load cases and records them
 * all as one script line. DoExecute wraps each load case in a new AmIntervalLoadCase, adds it to
 * the interval, and logs a script built from the new items. ToScript writes a single name as it
 * is, or several names as one joined and flagged argument. TryParseScript reads the third argument
 * as an IronPython list of load case names and returns the interval and load cases that DoExecute
 * expects.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Команда добавления загружения для стадии.
    /// </summary>
    /// <remarks>
    /// Параметры:
    ///   Аргумент[0] Task Name  
    ///   Аргумент[1] Interval Name
    ///   Аргумент[2] LoadCase Name
    /// </remarks>
    public sealed class IntervalLoadCasesAddCommand : BaseCommand, Interfaces.IScriptable
    {
        /// <summary>
        /// Shared instance built once by the static constructor; the private constructor prevents
        /// any other instance.
        /// </summary>
        private static readonly IntervalLoadCasesAddCommand _instance;

        static IntervalLoadCasesAddCommand()
        {
            _instance = new IntervalLoadCasesAddCommand();
        }

        public static IntervalLoadCasesAddCommand Instance
        {
            get { return _instance; }
        }

        private IntervalLoadCasesAddCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmInterval, List<AmLoadCase>>)
            {
                var paramSet = parameter as Tuple<AmInterval, List<AmLoadCase>>;
                AmInterval interval = paramSet.Item1;
                List<AmLoadCase> loadCases = paramSet.Item2;

                if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
                    DataCenter.Instance.AmTasks.Save(interval.Task, Settings.ActiveState.StampOfScriptExecuteCommand, true);//загружаем если есть и сохраняем узнать дельту

                // Collects only the items made in this call, so the script lists these and not the
                // load cases the interval already held.
                var intervalLoadCases = new List<AmIntervalLoadCase>();
                foreach (var loadCase in loadCases)
                {
                    // Input order is kept: each new item is added to the interval and to the local
                    // list in the order of loadCases.
                    var intervalLoadCase = new AmIntervalLoadCase(interval, loadCase);
                    interval.IntervalLoadCases.Add(intervalLoadCase);
                    intervalLoadCases.Add(intervalLoadCase);
                }

                var script = ToScript(intervalLoadCases);                
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // Single-item form: the same three names, with no list flag on the third argument.
            if (parameter is AmIntervalLoadCase)
            {
                var intervalLoadCase = parameter as AmIntervalLoadCase;

                var args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { 
                        intervalLoadCase.Interval.Task.Name, 
                        intervalLoadCase.Interval.Name, 
                        intervalLoadCase.Name 
                    },
                    new string[] { "task", "interval", "loadCases" });

                return ScriptManager.CreateScript(this.GetType().Name, args);
            }
            else if( parameter is List<AmIntervalLoadCase>)
            {
                var intervalLoadCases = parameter as List<AmIntervalLoadCase>;

                // The list must hold at least one item. Its first item supplies the task and
                // interval names for the whole line, so every item is expected to share that
                // interval.
                var intervalLoadCase = intervalLoadCases.FirstOrDefault();
                string loadCaseName = string.Empty;
                // With two or more items, all names are joined into one value by
                // ToStringSeparatedByComma; with exactly one item, the bare name is used.
                if (intervalLoadCases.Count > 1)
                {
                    loadCaseName = ConvertHelper.ToStringSeparatedByComma(
                        intervalLoadCases.Select(i => i.Name).ToArray());
                }
                else
                {
                    loadCaseName = intervalLoadCase.Name;
                }
                
                var args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { 
                        intervalLoadCase.Interval.Task.Name, 
                        intervalLoadCase.Interval.Name, 
                        loadCaseName
                    },
                    new string[] { "task", "interval", "loadCases" },
                    new bool[] { false, false, (intervalLoadCases.Count > 1) });

                return ScriptManager.CreateScript(this.GetType().Name, args);
            }
            else throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            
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

                object[] loadCaseSet = null;
                // The third argument must convert from an IronPython list; the ToString of each
                // element gives one load case name.
                if (!ConvertHelper.TryIronPythonListToStandardArray(args[argIndex], out loadCaseSet))
                    return false;
                List<string> loadCaseNames = new List<string>();
                foreach (var o in loadCaseSet) loadCaseNames.Add(o.ToString());

                List<AmLoadCase> loadCases;
                // Load cases are searched in the data center's global collection, not in the
                // interval; a false result from the lookup fails the parse.
                if (!FindHelper.TryFindEntities(loadCaseNames.ToArray(), DataCenter.Instance.AmLoadCases, out loadCases))
                    return false;

                result = new Tuple<AmInterval, List<AmLoadCase>>(interval, loadCases);
                return true;
            }
            return false;
        }

    }
}
