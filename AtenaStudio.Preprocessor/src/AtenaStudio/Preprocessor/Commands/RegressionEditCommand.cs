/*
 * Sets one property of a regression by reflection and records the edit as a script line holding
 * the task name, regression id, property name and value. DoExecute takes a Tuple<AmRegression,
 * PropertyInfo, object> and hands it to processScriptParams. That method builds the script, saves
 * the task under the active script stamp when one is set, writes the value and records the script.
 * TryParseScript rebuilds the tuple from a script line, resolving the regression by its one-based
 * id and parsing the value to the property's type.
 */
using System;
using System.Reflection;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using Tuple = System.Tuple;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RegressionEditCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance created by the static constructor.
        /// </summary>
        private static readonly RegressionEditCommand _instance;

        static RegressionEditCommand()
        {
            _instance = new RegressionEditCommand();
        }

        public static RegressionEditCommand Instance => _instance;

        private RegressionEditCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmRegression, PropertyInfo, object>)
            {
                processScriptParams(parameter as Tuple<AmRegression, PropertyInfo, object>);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // A Tuple<AmRegression, string, object> is first turned into the PropertyInfo form by
            // looking the property up by name. Both tuple shapes therefore produce the same script
            // format.
            if (parameter is Tuple<AmRegression, string, object>)
            {
                var args = parameter as Tuple<AmRegression, string, object>;
                var regression = args.Item1;
                var propertyName = args.Item2;
                var val = args.Item3;

                var propertyInfo = regression.GetType().GetProperty(propertyName);

                parameter = new Tuple<AmRegression, PropertyInfo, object>(regression, propertyInfo, val);
            }


            if (parameter is Tuple<AmRegression, PropertyInfo, object>)
            {
                var param = parameter as Tuple<AmRegression, PropertyInfo, object>;
                // Item3 is written with invariant culture, as replay parses it; a null value is
                // written as an empty string.
                string atr = ConvertHelper.ToStringSeparatedByComma(new object[] { param.Item1.Task.Name,
                                                                                   param.Item1.Id,
                                                                                   param.Item2.Name,
                                                                                   param.Item3?.ToInvariantString() ?? string.Empty },
                                                                    new[] { "task", "id", "parameter", "value" });

                return ScriptManager.CreateScript(GetType().Name, atr, "");
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly four arguments are needed, in the order ToScript writes them.
            if (args.Length == 4)
            {
                AmTask amTask;
                AmRegression amRegression;

                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmTasks,
                                              out amTask))
                    return false;

                if (!ParserHelper.TryParse(args[1].ToString(), out int id))
                    return false;

                // The id is one-based as ToScript writes it, so id 3 reads the element at position
                // 2 of the task's regressions.
                amRegression = amTask.Regressions[id - 1];

                if (amRegression == null)
                {
                    RegularMessages.ErrorNotFoundEntity("Regression", id);
                    return false;
                }

                string propertyName = args[2].ToString();

                var propertyInfo = amRegression.GetType().GetProperty(propertyName);

                if (propertyInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty(amTask.Name, propertyName);
                    return false;
                }

                var val = args[3].ToInvariantString();

                // The value text is parsed to the property's own type, so the tuple carries a
                // typed value ready for SetValue.
                if (!ParserHelper.TryParse(val, propertyInfo.PropertyType, out object parsedValue))
                {
                    return false;
                }

                result = new Tuple<AmRegression, PropertyInfo, object>(amRegression, propertyInfo, parsedValue);
                return true;
            }
            return false;
        }

        private void processScriptParams(Tuple<AmRegression, PropertyInfo, object> paramSet)
        {
            var regression = paramSet.Item1;
            var propertyInfo = paramSet.Item2;
            var val = paramSet.Item3;

            // The script is built from the new value before the property changes. It is added to
            // the history only if the check below passes.
            string cmd = ToScript(paramSet);

            // The old value is read before the save and the write, so the comparison below sees
            // the state from before this edit.
            var oldValue = propertyInfo.GetValue(regression);

            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.AmTasks.Save(regression.Task, ActiveState.StampOfScriptExecuteCommand);
            }

            propertyInfo.SetValue(regression, val);

            // This uses the object != operator, so the two values are compared by reference, not
            // by Equals.
            if (propertyInfo.GetValue(regression) != oldValue)
            {
                //добавление команды скриптов после редактирования
                ScriptManager.Instance.ScriptHistory.AddScript(cmd);
            }
        }
    }
}
