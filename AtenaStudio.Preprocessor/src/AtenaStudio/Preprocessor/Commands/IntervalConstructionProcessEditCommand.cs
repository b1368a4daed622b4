/*
 * A single shared command sets one property of an interval construction process by reflection and
 * records the change as a script line. DoExecute takes a tuple of process, PropertyInfo and value.
 * It renders that tuple through ToScript, optionally saves the owning task, sets the property, and
 * adds the script to history only if the value changed. TryParseScript turns five script arguments
 * back into the same tuple by looking up the task, its interval, the process and the property in
 * turn, so a parsed script can be executed again.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class IntervalConstructionProcessEditCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Created eagerly; the constructor is private, so Instance is the only way to reach the
        /// command.
        /// </summary>
        static readonly IntervalConstructionProcessEditCommand _instance = new IntervalConstructionProcessEditCommand();

        public static IntervalConstructionProcessEditCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private IntervalConstructionProcessEditCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            const string _methodName = nameof(DoExecute);
            
            // Only the PropertyInfo tuple is accepted here; any other parameter shape throws
            // NotImplementedException.
            if (parameter is Tuple<AmIntervalConstructionProcess, PropertyInfo, object> paramSet)
                processScriptParams(paramSet);
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // A second form names the property as a string; it is resolved with GetProperty and
            // rebuilt as the PropertyInfo tuple, so the branch below handles both forms.
            if (parameter is Tuple<AmIntervalConstructionProcess, string, object> paramSet1)
            {
                var amIntervalConstructionProcess = paramSet1.Item1;
                var propertyName = paramSet1.Item2;
                var paramValue = paramSet1.Item3;

                PropertyInfo propertyInfo = amIntervalConstructionProcess.GetType().GetProperty(propertyName);
                // Приводим paramSet1 (Tuple<AmIntervalConstructionProcess, string, object>) к paramSet (Tuple<AmIntervalConstructionProcess, PropertyInfo, object>)
                parameter = new Tuple<AmIntervalConstructionProcess, PropertyInfo, object>(amIntervalConstructionProcess, propertyInfo, paramValue);
            }

            if (parameter is Tuple<AmIntervalConstructionProcess, PropertyInfo, object> paramSet)
            {
                var amIntervalConstructionProcess = paramSet.Item1;
                var propertyInfo = paramSet.Item2;
                // Element types are written by their Name, because TryParseScript looks
                // BaseElementType and AnotherElementType back up by name in
                // DataCenter.ElementTypes; other values go through ToString.
                var paramValue = paramSet.Item3 is ElementType ? (paramSet.Item3 as ElementType).Name : paramSet.Item3;

                // The order task, interval, process id, property, value must match the positional
                // reads in TryParseScript.
                var scriptParams = new object[]
                { amIntervalConstructionProcess.Interval.Task.
                  Name, amIntervalConstructionProcess.Interval.Name, amIntervalConstructionProcess.Id, propertyInfo.Name, paramValue.ToString() }
                                     .ToStringSeparatedByComma(new[] { "task", "interval", "constructionProcess", "parameter", "value" });

                return ScriptManager.CreateScript(GetType().Name, scriptParams);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            const string _methodName = nameof(TryParseScript);

            result = null;
            // Exactly five arguments in ToScript order are expected; any other count returns false
            // with a null result and shows no message.
            if (args.Length == 5)
            {
                int cursor = 0; // Счёт аргументов, предназначенных для работы конкретного ScriptCommand: с первого до последнего.

                // Task
                var taskName = args[cursor].ToString();
                // Each lookup is scoped by the previous one: the interval is searched only in the
                // found task, and the process only in that interval.
                if (!FindHelper.TryFindEntity(taskName, DataCenter.Instance.AmTasks, out AmTask task, MessageDisplayType.MLCenter))
                    return false;
                cursor++;

                // Interval
                var intervalName = args[cursor].ToString();
                if (!FindHelper.TryFindEntity(intervalName, task.Intervals, out AmInterval interval, MessageDisplayType.MLCenter))
                    return false;
                cursor++;

                // IntervalConstructionProcess
                if (!args[cursor].ToString().TryParse(out int constructionProcessId, MessageDisplayType.MLCenter))
                    return false;
                // The process is matched by the numeric Id parsed from the third argument; for
                // example "3" selects the process whose Id is 3 in interval.ConstructionProcesses.
                if (!constructionProcessId.TryFindEntity(interval.ConstructionProcesses, out AmIntervalConstructionProcess constructionProcess, 
                                                         MessageDisplayType.MLCenter, false))
                    return false;
                cursor++;

                // propertyInfo
                string propertyName = args[cursor].ToString();
                // The name is resolved against the runtime type of the process, so any public
                // property of it can be targeted.
                PropertyInfo propertyInfo = constructionProcess.GetType().GetProperty(propertyName);
                if (propertyInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty(task.Name, interval.Name, constructionProcess.Id.ToString(), propertyName);
                    return false;
                }
                cursor++;


                // paramValue
                object paramValue;
                // These two properties hold ElementType objects, so their value is found by name
                // instead of being parsed from text.
                if (propertyName == nameof(AmIntervalConstructionProcess.BaseElementType) || 
                    propertyName == nameof(AmIntervalConstructionProcess.AnotherElementType))
                {
                    // Элементный тип обработки должен быть определён в коллекции типов элементов.
                    if (!FindHelper.TryFindEntity(args[cursor].ToString(), DataCenter.Instance.ElementTypes, out ElementType elementType, MessageDisplayType.MLCenter))
                        return false;
                    paramValue = elementType;
                }
                else
                    if (!ParserHelper.TryParse(args[cursor].ToInvariantString(), propertyInfo.PropertyType, out paramValue, MessageDisplayType.MLCenter))
                        return false;
                cursor++;

                // This is the same tuple shape that DoExecute accepts.
                result = new Tuple<AmIntervalConstructionProcess, PropertyInfo, object>(constructionProcess, propertyInfo, paramValue);
                return true;
            }
            else
                return false;
        }

        private void processScriptParams(Tuple<AmIntervalConstructionProcess, PropertyInfo, object> paramSet)
        {
            var amIntervalConstructionProcess = paramSet.Item1;
            var propertyInfo = paramSet.Item2;
            var paramValue = paramSet.Item3;

            // The script is built before the set so it carries the requested value.
            string script = ToScript(paramSet);

            // The old value is captured so that an edit which changes nothing can be detected
            // afterwards.
            var parameterValueBefore = propertyInfo.GetValue(amIntervalConstructionProcess);
            // When a script-execution stamp is active, the owning task and that stamp are passed
            // to AmTasks.Save before the property is changed.
            if (ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.AmTasks.Save(amIntervalConstructionProcess.Interval.Task, ActiveState.StampOfScriptExecuteCommand);
            propertyInfo.SetValue(amIntervalConstructionProcess, paramValue);
            // Equals compares the boxed values, so setting 5 over an existing 5 adds no history
            // entry.
            if (!Equals(propertyInfo.GetValue(amIntervalConstructionProcess), parameterValueBefore))
                ScriptManager.Instance.ScriptHistory.AddScript(script);
        }
    }
}
