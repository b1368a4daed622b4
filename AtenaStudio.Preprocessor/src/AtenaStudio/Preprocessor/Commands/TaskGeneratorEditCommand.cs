/*
 * A single shared command edits the value and unit of a task generator's template parameter and
 * records the edit as a script. DoExecute passes the tuple on to
 * TemplateGeneratorEditCommand<AmTask> and then appends the ToScript line to script history.
 * ToScript writes four arguments: task, parameter, value and unit. TryParseScript rebuilds the
 * tuple by finding the task, then the parameter, looking in grid columns before top-level
 * parameters.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;
using static AtenaStudio.Preprocessor.Commands.TaskGeneratorEditCommand;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class TaskGeneratorEditCommand : BaseCommand, IScriptable
    {
        static readonly TaskGeneratorEditCommand _instance = new TaskGeneratorEditCommand();
        
        public static TaskGeneratorEditCommand Instance
        {
            get { return _instance; }
        }

        private TaskGeneratorEditCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            const string _methodName = nameof(DoExecute);

            // The tuple carries the parameter, the new value and the unit as strings.
            if (parameter is Tuple<TemplateParameter<AmTask>, string, string>)
            {
                TemplateGeneratorEditCommand<AmTask>.Instance.Execute(parameter);

                // The script is added after every delegated edit, whether or not the value
                // changed.
                var scriptAsString = ToScript(parameter);

                ScriptManager.Instance.ScriptHistory.AddScript(scriptAsString);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateParameter<AmTask>, string, string>)
            {
                var paramSet = parameter as Tuple<TemplateParameter<AmTask>, string, string>;

                // ParentObject is the task that owns the parameter; the four values are read back
                // by position as args[0] to args[3].
                var paramAsString = new object[] { paramSet.Item1.ParentObject.Name, paramSet.Item1.Name, paramSet.Item2, paramSet.Item3 }
                                     .ToStringSeparatedByComma(new[] { "task", "parameter", "value", "unit" });

                return ScriptManager.CreateScript(GetType().Name, paramAsString);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            const string _methodName = nameof(TryParseScript);

            result = null;
            if (args.Length == 4)
            {
                // amTask
                var amtaskName = args[0].ToString();
                // If no task has the given name, the task currently being templated is used when
                // it is an AmTask, so a script can still apply to it.
                var amTask = DataCenter.Instance.AmTasks.FirstOrDefault(m => m.Name == amtaskName);
                if (amTask == null)
                    amTask = ActiveState.TemplatedObject as AmTask;
                if (amTask == null)
                {
                    // This call only shows the not-found message; its result is ignored because
                    // failure is already certain.
                    FindHelper.TryFindEntity(amtaskName, DataCenter.Instance.AmTasks, out AmTask task, MessageDisplayType.MLCenter);
                    return false;
                }

                // parameter
                var parameterName = args[1].ToString();

                TemplateParameter<AmTask> parameter = null;
                // Grid columns are searched before top-level parameters, so a column whose name
                // matches a top-level parameter takes precedence; the first match in enumeration
                // order is taken.
                foreach (var gridParameter in amTask.Generator.Parameters.Values.OfType<GridTemplateParameter<AmTask>>())
                {
                    foreach (TemplateParameter<AmTask> column in gridParameter.Columns)
                    {
                        if (column.Name == parameterName)
                        {
                            parameter = column;
                            // The break leaves only the column loop; the null check below stops
                            // the outer loop.
                            break;
                        }
                    }
                    if (parameter != null)
                        break;
                }
                if (parameter == null)
                    if (!FindHelper.TryFindEntity(parameterName, amTask.Generator.Parameters, out parameter, MessageDisplayType.MLCenter))
                        return false;

                // The value is kept as an invariant-culture string, and the unit becomes null when
                // args[3] is null.
                result = new Tuple<TemplateParameter<AmTask>, string, string>(parameter, args[2].ToInvariantString(), args[3]?.ToString());
                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }
    }
}
