/*
 * Changes one property of an interval load case, chosen by name, and records the change as a
 * script line. DoExecute takes a tuple of the load case, the PropertyInfo and the new value.
 * processScriptParams saves the task when a script stamp is active, logs the script, then sets the
 * property by reflection. ToScript also accepts the property as a string, so both tuple shapes
 * produce the same five-argument line. TryParseScript reverses this: it resolves the names from
 * the task down to the load case, finds the property on the object's runtime type, and parses the
 * value text to that property's type.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using System;
using System.Globalization;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Команда "Редактирования параметра загружения"
    /// </summary>
    /// <remarks>
    /// Параметры:
    /// Аргумент[0] Имя проекта
    /// Аргумент[1] Имя стадии
    /// Аргумент[2] Имя загружения
    /// Аргумент[3] Имя параметра
    /// Аргумент[4] Значение параметра
    /// </remarks>
    public sealed class IntervalLoadCaseEditCommand : BaseCommand, Interfaces.IScriptable
    {
        /// <summary>
        /// Shared instance built once by the static constructor; because the constructor is
        /// private, no other instance can be created.
        /// </summary>
        private static readonly IntervalLoadCaseEditCommand _instance;
        
        static IntervalLoadCaseEditCommand()
        {
            _instance = new IntervalLoadCaseEditCommand();
        }

        public static IntervalLoadCaseEditCommand Instance
        {
            get { return _instance; }
        }

        private IntervalLoadCaseEditCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmIntervalLoadCase, PropertyInfo, object>)
            {
                processScriptParams(parameter as Tuple<AmIntervalLoadCase, PropertyInfo, object>);
            }
            else throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // String-named shape: the name is looked up on the runtime type of the load case, and
            // the parameter is rebuilt as the PropertyInfo tuple so that the next branch handles
            // both shapes.
            if (parameter is Tuple<AmIntervalLoadCase, string, object>)
            {
                var paramSet = parameter as Tuple<AmIntervalLoadCase, string, object>;
                var intervalLoadCase = paramSet.Item1;
                var propertyName = paramSet.Item2;
                var value = paramSet.Item3;
                var propertyInfo = intervalLoadCase.GetType().GetProperty(propertyName);
                parameter = new Tuple<AmIntervalLoadCase, PropertyInfo, object>(intervalLoadCase, propertyInfo, value);
            }

            if (parameter is Tuple<AmIntervalLoadCase, PropertyInfo, object>)
            {
                var paramSet = parameter as Tuple<AmIntervalLoadCase, PropertyInfo, object>;
                var intervalLoadCase = paramSet.Item1;

                // The value is written with the invariant culture so the text is the same on any
                // machine, e.g. 2.5 becomes "2.5" and not "2,5".
                var args = ConvertHelper.ToStringSeparatedByComma(
                    new object[]{
                        intervalLoadCase.Interval.Task.Name,
                        intervalLoadCase.Interval.Name,
                        intervalLoadCase.Name,
                        paramSet.Item2.Name,
                        Convert.ToString(paramSet.Item3, CultureInfo.InvariantCulture) },
                    new string[] { "task", "interval", "loadCase", "parameter", "value" });

                return ScriptManager.CreateScript(this.GetType().Name, args);
            }
            else throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 5)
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

                string propertyName = args[argIndex].ToString();
                PropertyInfo propertyInfo = intervalLoadCase.GetType().GetProperty(propertyName);
                // An unknown property name reports an error naming the task, the interval and the
                // load case Id, then fails the parse with result null.
                if (propertyInfo == null)
                {
                    Messaging.RegularMessages.ErrorNotFoundProperty(
                        interval.Task.Name,
                        interval.Name,
                        string.Format("intervalLoadCase {0}",intervalLoadCase.Id),
                        propertyName);
                    return false;
                }
                argIndex++;

                object value;
                // The value argument is turned into text with ToInvariantString and parsed into
                // the property's declared type; if parsing fails, false is returned and result
                // stays null.
                if (!ParserHelper.TryParse(args[argIndex].ToInvariantString(), propertyInfo.PropertyType, out value, Messaging.MessageDisplayType.MLCenter, true))
                    return false;
                argIndex++;

                result = new Tuple<AmIntervalLoadCase, PropertyInfo, object>(intervalLoadCase, propertyInfo, value);
                return true;
            }
            return false;
        }
        

        private void processScriptParams(Tuple<AmIntervalLoadCase, PropertyInfo, object> paramSet)
        {
            var intervalLoadCase = paramSet.Item1;
            var propertyInfo = paramSet.Item2;
            var value = paramSet.Item3;

            // The save runs before the script line is added and before the property changes, so it
            // sees the old value.
            if (Settings.ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.AmTasks.Save(intervalLoadCase.Interval.Task, Settings.ActiveState.StampOfScriptExecuteCommand, true);//загружаем если есть и сохраняем узнать дельту

            var script = ToScript(paramSet);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            
            // The property is assigned last. The script line already holds the new value taken
            // from the tuple, so its text does not depend on this order.
            propertyInfo.SetValue(intervalLoadCase, value);
        }
    }
}
