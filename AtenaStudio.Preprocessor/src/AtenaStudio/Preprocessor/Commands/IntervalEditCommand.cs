/*
 * Sets one property of an interval by reflection and records the change as a replayable script
 * line. TryParseScript reads the task name, interval name, property name and value, resolves the
 * property on the interval's runtime type and parses the value to that property's type. DoExecute
 * passes the resulting tuple to processScriptParams. That method builds the script, saves the task
 * under the script stamp when one is set and writes the value. When the read-back value differs,
 * it adds the script to history, registers any new functions the interval now uses and refreshes
 * its link ids.
 */
using System;
using System.Reflection;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Редактирование параметров интервала
    /// </summary>
    public sealed class IntervalEditCommand : BaseCommand, IScriptable
    {
        #region Singleton

        /// <summary>
        /// Created once in the static constructor and returned by Instance.
        /// </summary>
        private static readonly IntervalEditCommand _instance;

        static IntervalEditCommand()
        {
            _instance = new IntervalEditCommand();
        }

        /// <summary>
        /// Экземпляр объекта используемая для доступа к функциям.
        /// </summary>
        public static IntervalEditCommand Instance => _instance;

        private IntervalEditCommand()
        {
        }

        #endregion //Singleton

        /// <summary>
        /// Редактирование свойства интервала
        /// </summary>
        /// <param name="parameter">Кортеж c параметрами</param>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmInterval, PropertyInfo, object>)
            {
                processScriptParams(parameter as Tuple<AmInterval, PropertyInfo, object>);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter)
        {
            // A property given by name is first resolved to its PropertyInfo and the tuple is
            // rebuilt, so the second branch serves both forms.
            if (parameter is Tuple<AmInterval, string, object>)
            {
                var args = parameter as Tuple<AmInterval, string, object>;
                var interval = args.Item1;
                var propertyName = args.Item2;
                var value = args.Item3;

                var propertyInfo = interval.GetType().GetProperty(propertyName);
                parameter = new Tuple<AmInterval, PropertyInfo, object>(interval, propertyInfo, value);
            }
            if (parameter is Tuple<AmInterval, PropertyInfo, object>)
            {
                var args = parameter as Tuple<AmInterval, PropertyInfo, object>;
                var interval = args.Item1;
                var propertyInfo = args.Item2;
                var value = args.Item3;

                // Value is written with invariant culture, and replay parses it back with invariant
                // culture. Both must agree for the value to round-trip.
                var strParams = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { interval.Task.Name, interval.Name, propertyInfo.Name, value.ToInvariantString() },
                    new[] { "task", "interval", "parameter", "value" });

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
            // Four values are expected in fixed order: task, interval, property name and value.
            // Any other count returns false with a null result.
            if (args.Length == 4)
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

                var propertyName = args[argNum].ToString();
                // The lookup is by exact public property name on the interval's runtime type. An
                // unknown name reports an error and returns false.
                var propertyInfo = interval.GetType().GetProperty(propertyName);
                if (propertyInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty(task.Name, interval.Name, propertyName);
                    return false;
                }

                argNum++;

                // The value text is parsed to the property's type. If parsing fails, false is
                // returned and no message is raised here.
                if (!ParserHelper.TryParse(args[argNum].ToInvariantString(), propertyInfo.PropertyType, out object value))
                {
                    return false;
                }

                argNum++;

                result = new Tuple<AmInterval, PropertyInfo, object>(interval, propertyInfo, value);
                return true;
            }

            return false;
        }

        private void processScriptParams(Tuple<AmInterval, PropertyInfo, object> paramSet)
        {
            var interval = paramSet.Item1;
            var propertyInfo = paramSet.Item2;
            var value = paramSet.Item3;

            // The script is built from the requested value before it is applied, so it holds that
            // value even if the property reads back differently.
            var script = ToScript(paramSet);

            // The old value is read first so that the change check below compares against the
            // state before SetValue.
            var oldValue = propertyInfo.GetValue(interval);

            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                // If an entity of task not saved before then it can be not deserialized correctly
                // So. this code save context for right restoring
                DataCenter.Instance.AmTasks.Save(interval.Task, ActiveState.StampOfScriptExecuteCommand);
            }

            propertyInfo.SetValue(interval, value);

            var newValue = propertyInfo.GetValue(interval);

            // The check uses the object != operator, which compares references. Only a change
            // sends the script into history and runs the function checks.
            if (newValue != oldValue)
            {
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);

                //Первый раз зависимую от времени или длительности цикла точку записываем в список функций
                if (interval.TimeDefinitionByFunction &&
                    (interval.FunctionForTime.Id == 0))
                {
                    // Id 0 marks a function that is not yet in AmFunctions. The same rule is
                    // applied to the multiplier and cycle functions below, and each check stands
                    // on its own.
                    DataCenter.Instance.AmFunctions.Add(interval.FunctionForTime, true, ActiveState.StampOfScriptExecuteCommand);
                }
                if (interval.MultiplierDefinitionByFunction &&
                    (interval.FunctionForMultiplier.Id == 0))
                {
                    DataCenter.Instance.AmFunctions.Add(interval.FunctionForMultiplier, true, ActiveState.StampOfScriptExecuteCommand);
                }
                // The cycle function is registered only when FatigueInterval is Automatic, not by
                // a separate flag.
                if ((interval.FatigueInterval == FatigueInterval.Automatic) && (interval.FunctionForCycles.Id == 0))
                {
                    DataCenter.Instance.AmFunctions.Add(interval.FunctionForCycles, true, ActiveState.StampOfScriptExecuteCommand);
                }
                // The interval links to the function set or just stored by its id, so a relink keeps it.
                interval.UpdateLinkIds();
            }
        }
    }
}
