/*
 * Five singleton commands act on AmTask template generators and sub-generators, and each follows
 * the same path. DoExecute checks the shape of its tuple or value parameter, hands the work to the
 * matching generic template command for AmTask, then adds a script line to ScriptManager's
 * history. ToScript turns the parameter into a comma-separated list of named arguments.
 * TryParseScript reverses that, resolving names against DataCenter collections and reporting each
 * failure as a message, so a replayed script yields the parameter DoExecute expects. The value
 * order written by ToScript must match the args index order read by TryParseScript, and only the
 * row-delete command supports undo and redo.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{

    /// <summary>
    /// Deletes one row from a grid parameter of a task sub-generator; it is the only command in
    /// this set derived from UndoableCommand.
    /// </summary>
    public sealed class TaskSubGeneratorGridRowDeleteCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance, built once by the static constructor; the private constructor
        /// stops other code from creating more.
        /// </summary>
        static readonly TaskSubGeneratorGridRowDeleteCommand _instance;

        static TaskSubGeneratorGridRowDeleteCommand()
        {
            _instance = new TaskSubGeneratorGridRowDeleteCommand();
        }

        public static TaskSubGeneratorGridRowDeleteCommand Instance
        {
            get { return _instance; }
        }

        TaskSubGeneratorGridRowDeleteCommand() : base(string.Empty)
        {

        }

        protected override void DoExecute(object parameter)
        {
            // The tuple holds the sub-generator, the grid parameter and the row index.
            if (parameter is Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>, int> param)
            {
                // Only the grid and the index reach the generic delete command; the sub-generator
                // is carried solely so ToScript can name the task and sub-generator.
                TemplateGridRowDeleteCommand<AmTask>.Instance.Execute(new Tuple<GridTemplateParameter<AmTask>, int>(param.Item2, param.Item3));
                // The script is recorded unless the inner command reports ExecuteSuccess as false,
                // so a refused delete leaves no script line.
                if (TemplateGridRowDeleteCommand<AmTask>.Instance.ExecuteSuccess != false)
                {
                    var script = this.ToScript(parameter);
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                }
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Restores the state captured in the stamp and relinks it against both the task and
        /// function collections; Redo below passes the same two collections.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        public string ToScript(object parameter)
        {
            // Writes four values under the names task, subGenerator, parameter and index, in the
            // order TryParseScript reads args[0] to args[3]; the task name comes from the
            // sub-generator's ParentObject.
            if (parameter is Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>, int> param)
            {
                var subGenParams = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { param.Item1.ParentObject.Name, param.Item1.Name, param.Item2.Name, param.Item3 },
                    new string[] { "task", "subGenerator", "parameter", "index" });
                return ScriptManager.CreateScript(this.GetType().Name, subGenParams);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Any argument count other than four is rejected without a message.
            if (args.Length == 4)
            {
                string taskName = args[0].ToString();
                string subGeneratorName = args[1].ToString();
                string parameterName = args[2].ToString();

                // Each lookup below stops at the first failure, which shows its own message in
                // MLCenter and returns false with result still null.
                if (!FindHelper.TryFindEntity(taskName, DataCenter.Instance.AmTasks, out AmTask ta, MessageDisplayType.MLCenter))
                    return false;
                // Sub-generators are looked up by a key that GetGenOrSubGenKey builds from the
                // task's prototype and the sub-generator name, not by the plain name.
                if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(ta.Prototype, subGeneratorName), ta.SubGenerators, out TemplateGenerator<AmTask> templateSubGenerator, MessageDisplayType.MLCenter))
                    return false;
                TemplateParameter<AmTask> g;
                if (!FindHelper.TryFindEntity<TemplateParameter<AmTask>>(parameterName, templateSubGenerator.Parameters, out g, MessageDisplayType.MLCenter))
                    return false;
                // A parameter that exists but is not a grid is rejected with a type error naming
                // GridTemplateParameter.
                if (!(g is GridTemplateParameter<AmTask>))
                {
                    RegularMessages.ErrorNotTypeOf(g.Name, "GridTemplateParameter", MessageDisplayType.MLCenter);
                    return false;
                }

                // The index only has to parse as an int here; it is not checked against the grid's
                // rows.
                if (!ParserHelper.TryParse(args[3].ToString(), out int index, MessageDisplayType.MLCenter))
                    return false;
                result = new Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>, int>(templateSubGenerator, g as GridTemplateParameter<AmTask>, index);
                return true;
            }
            else
                return false;
        }

    }

    /// <summary>
    /// Edits one cell of a grid row in a task sub-generator; it derives from BaseCommand, so it has
    /// no undo.
    /// </summary>
    public sealed class TaskSubGeneratorGridRowEditCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance, created by the static constructor behind a private constructor.
        /// </summary>
        static readonly TaskSubGeneratorGridRowEditCommand _instance;

        static TaskSubGeneratorGridRowEditCommand()
        {
            _instance = new TaskSubGeneratorGridRowEditCommand();
        }

        public static TaskSubGeneratorGridRowEditCommand Instance
        {
            get { return _instance; }
        }

        TaskSubGeneratorGridRowEditCommand()
        {

        }


        protected override void DoExecute(object parameter)
        {
            // Item2 is the column parameter, not the grid; Item3 is the row index, Item4 the value
            // text and Item5 the unit.
            if (parameter is Tuple<TemplateGenerator<AmTask>, TemplateParameter<AmTask>, int, string, string> param)
            {
                var param2 = new Tuple<TemplateParameter<AmTask>, int, string, string>(param.Item2, param.Item3, param.Item4, param.Item5);
                // Unlike the delete command, the script below is recorded without checking whether
                // the inner edit succeeded.
                TemplateGridRowEditCommand<AmTask>.Instance.Execute(param2);
                var script = this.ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateGenerator<AmTask>, TemplateParameter<AmTask>, int, string, string> param)
            {
                var taskeName = param.Item1.ParentObject.Name;
                var subGeneratorName = param.Item1.Name;
                // The grid name is taken from the column's ParentGridParameter, so the column
                // passed in must belong to a grid.
                var parameterName = param.Item2.ParentGridParameter.Name;
                var columnName = param.Item2.Name;
                var index = param.Item3;
                var value = param.Item4;
                var unit = param.Item5;
                var subGenParams = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { taskeName, subGeneratorName, parameterName, columnName, index, value, unit },
                    new string[] { "task", "subGenerator", "parameter", "column", "index", "value", "unit" });
                return ScriptManager.CreateScript(this.GetType().Name, subGenParams);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Seven arguments in the order ToScript writes them: task, subGenerator, parameter,
            // column, index, value, unit.
            if (args.Length == 7)
            {
                string amtaskName = args[0].ToString();
                // If no task has the given name, the currently templated object is used when it is
                // an AmTask, so a script can replay against the active task under another name.
                var amtask = DataCenter.Instance.AmTasks.FirstOrDefault(m => m.Name == amtaskName);
                if (amtask == null)
                    amtask = ActiveState.TemplatedObject as AmTask;
                if (amtask == null)
                {
                    // Reached only when both lookups found nothing; the call is made just to show
                    // the not-found message, and parsing then fails.
                    FindHelper.TryFindEntity(amtaskName, DataCenter.Instance.AmTasks, out amtask, MessageDisplayType.MLCenter);
                    return false;
                }
                TemplateGenerator<AmTask> subGenerator;
                string subGeneratorName = args[1].ToString();
                if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(amtask.Prototype, subGeneratorName), amtask.SubGenerators, out subGenerator, MessageDisplayType.MLCenter))
                    return false;
                TemplateParameter<AmTask> templateParam;
                if (!FindHelper.TryFindEntity(args[2].ToString(), subGenerator.Parameters, out templateParam, MessageDisplayType.MLCenter))
                    return false;
                if (!(templateParam is GridTemplateParameter<AmTask>))
                {
                    // The type error names the full generic type here, where the delete command
                    // uses the short name.
                    RegularMessages.ErrorNotTypeOf(templateParam.Name, typeof(GridTemplateParameter<AmTask>).ToString(), MessageDisplayType.MLCenter);
                    return false;
                }

                var param = args[3].ToString();
                var gParam = templateParam as GridTemplateParameter<AmTask>;
                TemplateParameter<AmTask> templateParam2 = null;
                // Columns are matched by exact name and the first match is taken.
                foreach (var item in gParam.Columns)
                    if (item.Name == param)
                    {
                        templateParam2 = item;
                        break;
                    }
                if (templateParam2 == null)
                {
                    RegularMessages.ErrorNotFoundEntity("AmTask subgenerator column", param, MessageDisplayType.MLCenter);
                    return false;
                }

                if (!ParserHelper.TryParse(args[4].ToString(), out int index, MessageDisplayType.MLCenter))
                    return false;
                // The value is kept as invariant-culture text; the unit becomes null when args[6]
                // is null.
                var value = args[5].ToInvariantString();
                var unit = args[6] != null ? args[6].ToString() : null;
                result = new Tuple<TemplateGenerator<AmTask>, TemplateParameter<AmTask>, int, string, string>(subGenerator, templateParam2, index, value, unit);
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Runs one sub-generator of a task; it has no undo.
    /// </summary>
    public sealed class TaskSubGeneratorRunCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance, created by the static constructor behind a private constructor.
        /// </summary>
        static readonly TaskSubGeneratorRunCommand _instance;

        static TaskSubGeneratorRunCommand()
        {
            _instance = new TaskSubGeneratorRunCommand();
        }

        public static TaskSubGeneratorRunCommand Instance
        {
            get { return _instance; }
        }

        TaskSubGeneratorRunCommand()
        {

        }


        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmTask, TemplateGenerator<AmTask>> p)
            {
                // The whole tuple is passed unchanged to the generic run command, and the script
                // is recorded without checking the run's outcome.
                TemplateSubGeneratorRunCommand<AmTask>.Instance.Execute(parameter);
                var script = this.ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // Writes the task and sub-generator names, matching args[0] and args[1] in
            // TryParseScript.
            if (parameter is Tuple<AmTask, TemplateGenerator<AmTask>> param)
            {
                var taskName = param.Item1.Name;
                var subGeneratorName = param.Item2.Name;
                var subGenParams = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { taskName, subGeneratorName },
                    new string[] { "task", "subGenerator" });
                return ScriptManager.CreateScript(this.GetType().Name, subGenParams);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {
                string taskName = args[0].ToString();

                if (!FindHelper.TryFindEntity(taskName, DataCenter.Instance.AmTasks, out AmTask ta, MessageDisplayType.MLCenter))
                    return false;

                string subGeneratorName = args[1].ToString();
                // Uses the same prototype-based key as the other sub-generator lookups, scoped to
                // the task found above.
                if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(ta.Prototype, subGeneratorName), ta.SubGenerators, out TemplateGenerator<AmTask> templateSubGenerator, MessageDisplayType.MLCenter))
                    return false;

                result = new Tuple<AmTask, TemplateGenerator<AmTask>>(ta, templateSubGenerator);
                return result != null;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Assigns a sub-generator, given by name, to one generator parameter of a task.
    /// </summary>
    public sealed class TaskSubGeneratorSetCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance, created by the static constructor behind a private constructor.
        /// </summary>
        static readonly TaskSubGeneratorSetCommand _instance;

        static TaskSubGeneratorSetCommand()
        {
            _instance = new TaskSubGeneratorSetCommand();
        }

        public static TaskSubGeneratorSetCommand Instance
        {
            get { return _instance; }
        }

        TaskSubGeneratorSetCommand()
        {

        }


        protected override void DoExecute(object parameter)
        {
            // Item1 is the generator parameter to change and Item2 is the sub-generator name to
            // assign.
            if (parameter is Tuple<GeneratorTemplateParameter<AmTask>, string> p)
            {
                TemplateSubGeneratorSetCommand<AmTask>.Instance.Execute(parameter);
                var script = this.ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GeneratorTemplateParameter<AmTask>, string> param)
            {
                // The task is taken from the parameter's ParentObject; the written order task,
                // parameter, subGenerator matches args[0] to args[2].
                var taskName = param.Item1.ParentObject.Name;
                var generatorParameterName = param.Item1.Name;
                var subGenerator = param.Item2;
                var subGenParams = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { taskName, generatorParameterName, subGenerator },
                    new string[] { "task", "parameter", "subGenerator" });
                return ScriptManager.CreateScript(this.GetType().Name, subGenParams);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 3)
            {
                string taskName = args[0].ToString();

                if (!FindHelper.TryFindEntity(taskName, DataCenter.Instance.AmTasks, out AmTask ta, MessageDisplayType.MLCenter))
                    return false;
                var parameterName = args[1].ToString();
                // A task with no GeneratorParameters collection is treated the same as a missing
                // parameter name.
                if (ta.GeneratorParameters == null || ta.GeneratorParameters.FirstOrDefault(g => g.Name == parameterName) == null)
                {
                    RegularMessages.ErrorNotFoundEntity("GeneratorTemplateParameter<AmTask>", parameterName, MessageDisplayType.MLCenter);
                    return false;
                }

                // Repeats the search from the check above, which guarantees a match here.
                var param = ta.GeneratorParameters.FirstOrDefault(g => g.Name == parameterName);

                // The sub-generator name is passed through without checking it against the task;
                // any check is left to the generic set command.
                var subGeneratorName = args[2].ToString();
                result = new Tuple<GeneratorTemplateParameter<AmTask>, string>(param, subGeneratorName);
                return true;
            }
            else
                return false;
        }
    }


    /// <summary>
    /// Runs the main generator of a task, given either as an AmTask or as a task name.
    /// </summary>
    public sealed class TaskGeneratorRunCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance, created by the static constructor behind a private constructor.
        /// </summary>
        static readonly TaskGeneratorRunCommand _instance;

        static TaskGeneratorRunCommand()
        {
            _instance = new TaskGeneratorRunCommand();
        }

        public static TaskGeneratorRunCommand Instance
        {
            get { return _instance; }
        }

        TaskGeneratorRunCommand()
        {

        }


        protected override void DoExecute(object parameter)
        {
            // With an AmTask, the script is recorded without checking the run's outcome.
            if (parameter is AmTask)
            {
                TemplateGeneratorRunCommand<AmTask>.Instance.Execute(parameter);
                var script = this.ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else if (parameter is string)
            {
                // The string form comes from TryParseScript; the generic command receives the raw
                // name, and the script is recorded only if the run did not report false and the
                // name still resolves to a task.
                TemplateGeneratorRunCommand<AmTask>.Instance.Execute(parameter);
                AmTask ta;
                if (TemplateGeneratorRunCommand<AmTask>.Instance.ExecuteSuccess == false)
                    return;
                if (!FindHelper.TryFindEntity(parameter.ToString(), DataCenter.Instance.AmTasks, out ta, MessageDisplayType.MLCenter))
                    return;
                // ToScript accepts only an AmTask, which is why the name is resolved to the task
                // object first.
                var script = this.ToScript(ta);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            // Writes a single argument named task, holding the task's name.
            if (parameter is AmTask)
            {
                var param = parameter as AmTask;
                var paramName = param.Name;
                var subGenParams = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { paramName },
                    new string[] { "task" });
                return ScriptManager.CreateScript(this.GetType().Name, subGenParams);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// No lookup is done at parse time; the task name is returned as a string, so replay goes
        /// through the string branch of DoExecute.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            if (args.Length == 1)
            {
                result = args[0].ToString();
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
