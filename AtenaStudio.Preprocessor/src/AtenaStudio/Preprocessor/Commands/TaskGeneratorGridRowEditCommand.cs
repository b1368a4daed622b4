using System;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command for edit rows in AmTask grid parameters.
    /// </summary>
    public sealed class TaskGeneratorGridRowEditCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Entity for current class object.
        /// </summary>
        private static readonly TaskGeneratorGridRowEditCommand _instance;
        
        /// <summary>
        /// Initializes the <see cref="TaskGeneratorGridRowEditCommand"/> class.
        /// </summary>
        static TaskGeneratorGridRowEditCommand()
        {
            // The single instance is built once when the class is first touched, so every caller
            // shares one command object and its stamp.
            _instance = new TaskGeneratorGridRowEditCommand();
        }
        
        /// <summary>
        /// Gets an instance of the singleton.
        /// </summary>
        public static TaskGeneratorGridRowEditCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskGeneratorGridRowEditCommand"/> class.
        /// </summary>
        private TaskGeneratorGridRowEditCommand() : base(string.Empty)
        {
        }

        /// <summary>
        /// Action to do when a command is executed.
        /// </summary>
        /// <param name="parameter">Parameter of the command object.</param>
        protected override void DoExecute(object parameter)
        {
            // Only this four-item tuple is accepted: the column parameter, the row index, the new
            // value and the unit. Any other shape throws rather than being ignored.
            if (parameter is Tuple<TemplateParameter<AmTask>, int, string, string>)
            {
                TemplateGridRowEditCommand<AmTask>.Instance.Execute(parameter);

                // The check is "not false" rather than "true", so a null result from the inner
                // command still records a script line. Only an explicit failure suppresses it.
                if (TemplateGridRowEditCommand<AmTask>.Instance.ExecuteSuccess != false)
                {
                    string script = ToScript(parameter);
                    
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Undoes the change made to the command object.
        /// </summary>
        /// <param name="stamp">Command stamp.</param>
        public override void Undo(CommandStamp stamp)
        {
            // Undo and redo work through both the task store and the function store, since a row
            // edit can touch entries linked from either.
            UndoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        /// <summary>
        /// Redoes the change made to the command object.
        /// </summary>
        /// <param name="stamp">Command stamp.</param>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        /// <summary>
        /// Generates script command.
        /// </summary>
        /// <param name="parameter">Executed parameter.</param>
        /// <returns>Script command.</returns>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateParameter<AmTask>, int, string, string>)
            {
                Tuple<TemplateParameter<AmTask>, int, string, string> newParameter =
                    parameter as Tuple<TemplateParameter<AmTask>, int, string, string>;

                // The script names the task, the grid and the column instead of holding object
                // references, so it can be replayed against a freshly loaded model.
                string amTaskName = newParameter.Item1.ParentObject.Name;
                string gridTemplateParameterName = newParameter.Item1.ParentGridParameter.Name;
                string templateParameterName = newParameter.Item1.Name;
                int index = newParameter.Item2;
                string value = newParameter.Item3;
                string unit = newParameter.Item4;

                // A value wrapped in square brackets is treated as an expression. For example,
                // "[a+b]" becomes a+b and is flagged for raw output below, instead of being
                // written as a quoted string.
                bool isExpression = value != null && value.StartsWith("[") && value.EndsWith("]");

                if (isExpression)
                {
                    // A bare "[]" has length 2, and Substring(1, 0) would also give an empty
                    // string. This branch just makes the empty result explicit.
                    if (value.Length > 2)
                    {
                        value = value.Substring(1, value.Length - 2);
                    }
                    else
                    {
                        value = string.Empty;
                    }
                }

                // The three arrays are parallel and must stay in the same order: values, their
                // keyword names, and per-value raw flags. Only the value can be emitted unquoted.
                string myparameter = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        amTaskName,
                        gridTemplateParameterName,
                        templateParameterName,
                        index,
                        value,
                        unit
                    },
                    new[]
                    {
                        "name",
                        "parameter",
                        "column",
                        "index",
                        "value",
                        "unit"
                    },
                    new[]
                    {
                        false,
                        false,
                        false,
                        false,
                        isExpression,
                        false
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
            
            // The six arguments must match the six keywords written by ToScript, in the same
            // order. Any other count fails quietly with a null result.
            if (args.Length == 6)
            {
                string amTaskName = args[0].ToString();
                string templateGridParameterName = args[1].ToString();
                string templateParameterName = args[2].ToString();
                string index = args[3].ToString();
                string value = null;
                object[] listValue = null;
                
                // A value that converts from a list has its items joined with commas. Any other
                // non-null value is used as its string form.
                if (args[4] != null &&
                    ConvertHelper.TryIronPythonListToStandardArray(args[4], out listValue))
                {
                    value = ConvertHelper.ToStringSeparatedByComma(listValue, null, null, false);
                }
                else
                {
                    value = args[4]?.ToInvariantString();
                }
                
                // The unit may be absent, so a null argument gives a null unit rather than
                // throwing.
                string unit = args[5]?.ToString();

                /* Find AmTask from DataCenter that has name equal to amTaskName. */
                if (!FindHelper.TryFindEntity(amTaskName, DataCenter.Instance.AmTasks, out AmTask amTask))
                {
                    return false;
                }

                /* Find GridTemplateParameter from AmTask that has name equal to templateGridParameterName. */
                if (!FindHelper.TryFindEntity(templateGridParameterName, amTask.Generator.Parameters, out TemplateParameter<AmTask> templateGridParameter))
                {
                    return false;
                }

                // The named parameter must be a grid. A plain parameter with that name is reported
                // as a type error, not as a missing entity.
                if (!(templateGridParameter is GridTemplateParameter<AmTask> gridTemplateParameter))
                {
                    RegularMessages.ErrorNotTypeOf(templateGridParameter.Name, typeof(GridTemplateParameter<AmTask>).ToString());

                    return false;
                }

                /* Find TemplateParameter from GridTemplateParameter that has name equal to templateParameterName. */
                TemplateParameter<AmTask> templateParameter = null;

                // Columns are matched by exact, case-sensitive name, and the first match wins if
                // names repeat.
                foreach (TemplateParameter<AmTask> column in gridTemplateParameter.Columns)
                {
                    if (column.Name == templateParameterName)
                    {
                        templateParameter = column;
                        
                        break;
                    }
                }

                /* If templateParameter is null. */
                if (templateParameter == null)
                {
                    RegularMessages.ErrorNotFoundEntity("AmTask generator column", templateParameterName);

                    return false;
                }

                // The index goes through ParserHelper rather than a cast, because script arguments
                // arrive as loosely typed objects.
                if (!ParserHelper.TryParse(index, out int indexToParse))
                {
                    return false;
                }

                // The resulting tuple has the same shape DoExecute accepts, so a parsed line can
                // be executed directly.
                result = new Tuple<TemplateParameter<AmTask>, int, string, string>(
                    templateParameter,
                    indexToParse,
                    value,
                    unit);

                return true;
            }

            return false;
        }
    }
}
