/*
 * Edits one parameter value of an AmTask sub-generator by handing a four-item tuple
 * (sub-generator, parameter, value, unit) to the generic template edit command, then records a
 * script line describing the edit. ToScript turns that tuple into five named script arguments, and
 * TryParseScript reads the same five arguments back into the tuple, so the two must keep the same
 * order. DoExecute and ToScript accept only that tuple type and throw for anything else. One
 * shared instance is created by the static constructor and reached through Instance.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command for edit existing AmTask subgenerator.
    /// </summary>
    public sealed class TaskSubGeneratorEditCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Entity for current class object.
        /// </summary>
        private static readonly TaskSubGeneratorEditCommand _instance;
        
        /// <summary>
        /// Initializes the <see cref="TaskSubGeneratorEditCommand"/> class.
        /// </summary>
        static TaskSubGeneratorEditCommand()
        {
            _instance = new TaskSubGeneratorEditCommand();
        }
        
        /// <summary>
        /// Gets an instance of the singleton.
        /// </summary>
        public static TaskSubGeneratorEditCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskSubGeneratorEditCommand"/> class.
        /// </summary>
        private TaskSubGeneratorEditCommand()
        {
        }

        /// <summary>
        /// Action to do when a command is executed.
        /// </summary>
        /// <param name="parameter">Parameter of the command object.</param>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<TemplateGenerator<AmTask>, TemplateParameter<AmTask>, string, string>)
            {
                // The generic command does the actual edit. The script line below is recorded on
                // every call that reaches this branch, without reading an ExecuteSuccess flag.
                TemplateSubGeneratorEditCommand<AmTask>.Instance.Execute(parameter);

                string script = ToScript(parameter);

                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Generates script command.
        /// </summary>
        /// <param name="parameter">Executed parameter.</param>
        /// <returns>Script command.</returns>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateGenerator<AmTask>, TemplateParameter<AmTask>, string, string>)
            {
                Tuple<TemplateGenerator<AmTask>, TemplateParameter<AmTask>, string, string> newParameter =
                    parameter as Tuple<TemplateGenerator<AmTask>, TemplateParameter<AmTask>, string, string>;

                // The order here must match what TryParseScript reads: task name (the
                // sub-generator's parent object), sub-generator name, parameter name, value and
                // unit. The value is written as given, with no bracket stripping or expression
                // flag.
                string myparameter = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        newParameter.Item1.ParentObject.Name,
                        newParameter.Item1.Name,
                        newParameter.Item2.Name,
                        newParameter.Item3,
                        newParameter.Item4,
                    },
                    new[]
                    {
                        "task",
                        "subGenerator",
                        "parameter",
                        "value",
                        "unit"
                    });

                string script = ScriptManager.CreateScript(GetType().Name, myparameter, string.Empty);

                return script;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Generates object(s) from script command.
        /// </summary>
        /// <param name="args">Command parameters.</param>
        /// <param name="result">Object(s) result.</param>
        /// <returns>Indicating whether it is successful or not.</returns>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            
            // Exactly five arguments are accepted. Any other count returns false with a null
            // result.
            if (args.Length == 5)
            {
                string amtaskName = args[0].ToString();

                // The task is first matched by exact name. If no task has that name, the active
                // templated object is used when it is an AmTask. For example, a script naming a
                // task that no longer exists still edits the currently active task.
                AmTask amTask =
                    DataCenter.Instance.AmTasks.FirstOrDefault(m => m.Name == amtaskName) ??
                    ActiveState.TemplatedObject as AmTask;
                
                if (amTask == null)
                {
                    FindHelper.TryFindEntity(amtaskName, DataCenter.Instance.AmTasks, out amTask);
                    
                    return false;
                }

                string subGeneratorName = args[1].ToString();

                // Sub-generators are looked up by a key built from the task's prototype together
                // with the name, not by the plain sub-generator name.
                if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(amTask.Prototype, subGeneratorName), amTask.SubGenerators, out TemplateGenerator<AmTask> subGenerator))
                {
                    return false;
                }

                string templateParameterName = args[2].ToString();

                TemplateParameter<AmTask> templateParameter = null;
                
                // Columns of grid parameters are searched first. The inner break leaves only the
                // column loop, so the check below stops the grid loop once a match is found, and
                // the first matching column wins.
                foreach (GridTemplateParameter<AmTask> gridTemplateParameter in subGenerator.Parameters.Values.OfType<GridTemplateParameter<AmTask>>())
                {
                    foreach (TemplateParameter<AmTask> column in gridTemplateParameter.Columns)
                    {
                        if (column.Name == templateParameterName)
                        {
                            templateParameter = column;
                            
                            break;
                        }
                    }

                    if (templateParameter != null)
                    {
                        break;
                    }
                }

                // If no grid column matched, the name is looked up among the sub-generator's
                // top-level parameters. False is returned when that lookup fails as well.
                if (templateParameter == null &&
                    !FindHelper.TryFindEntity(templateParameterName, subGenerator.Parameters, out templateParameter))
                {
                    return false;
                }

                // The value argument is dereferenced without a null check, so it must be present.
                // The unit may be null and then stays null in the result.
                var value = args[3].ToInvariantString();
                var unit = args[4]?.ToString();

                result = new Tuple<TemplateGenerator<AmTask>, TemplateParameter<AmTask>, string, string>(
                    subGenerator,
                    templateParameter,
                    value,
                    unit);

                return true;
            }

            return false;
        }
    }
}
