/*
 * Deletes the row at a given index from a grid generator parameter of a task by handing the
 * request to the generic template grid row delete command, and records a script line unless that
 * command reports an explicit false. Undo and redo restore the task and function collections from
 * the command stamp and relink them. TryParseScript turns a three-argument script line back into
 * the same grid-and-index tuple that DoExecute accepts, so replaying a recorded line repeats the
 * deletion.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Undoable singleton command that deletes the row at a given index from a grid generator
    /// parameter of a task and records it as a script.
    /// </summary>
    public sealed class TaskGeneratorGridRowDeleteCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Created once when the type is initialized; the private constructor keeps this the only
        /// instance.
        /// </summary>
        static readonly TaskGeneratorGridRowDeleteCommand _instance = new TaskGeneratorGridRowDeleteCommand();

        public static TaskGeneratorGridRowDeleteCommand Instance
        {
            get { return _instance; }
        }

        private TaskGeneratorGridRowDeleteCommand() : base(string.Empty) { }

        protected override void DoExecute(object parameter)
        {
            const string _methodName = nameof(DoExecute);

            // Only the grid-and-index tuple is accepted; any other parameter shape throws
            // NotImplementedException.
            if (parameter is Tuple<GridTemplateParameter<AmTask>, int>)
            {
                // The index is passed on as it is; this class does no range checking of its own
                // before the generic command runs.
                TemplateGridRowDeleteCommand<AmTask>.Instance.Execute(parameter);
                // A null result from the delete command counts as success, just as in row add.
                if (TemplateGridRowDeleteCommand<AmTask>.Instance.ExecuteSuccess != false)
                {
                    // The script is built from the same tuple after the delete, so it records the
                    // index that was requested.
                    var paramAsString = ToScript(parameter);
                    ScriptManager.Instance.ScriptHistory.AddScript(paramAsString);
                }
            }
            else
                throw new NotImplementedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            const string _methodName = nameof(Undo);

            // Tasks and functions are restored and relinked together, in the same way as the row
            // add command.
            UndoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        public override void Redo(CommandStamp stamp)
        {
            const string _methodName = nameof(Redo);

            RedoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GridTemplateParameter<AmTask>, int>)
            {
                var paramSet = parameter as Tuple<GridTemplateParameter<AmTask>, int>;

                // The row index is written as the third argument and read back as an int.
                var paramAsString = new object[] { paramSet.Item1.ParentObject.Name, paramSet.Item1.Name, paramSet.Item2 }
                                     .ToStringSeparatedByComma(new[] { "name", "parameter", "index" });

                return ScriptManager.CreateScript(GetType().Name, paramAsString);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            const string _methodName = nameof(TryParseScript);

            result = null;
            // Any argument count other than three fails quietly, with no console message.
            if (args.Length == 3)
            {
                var amTaskName = args[0].ToString();
                var gridParameterName = args[1].ToString();

                // Each lookup reports its failure to the console and stops parsing at the first
                // task or parameter that cannot be found.
                if (!FindHelper.TryFindEntity(amTaskName, DataCenter.Instance.AmTasks, out AmTask amTask, MessageDisplayType.MLCenter))
                    return false;
                if (!FindHelper.TryFindEntity(gridParameterName, amTask.Generator.Parameters, out TemplateParameter<AmTask> gridParameter, MessageDisplayType.MLCenter))
                    return false;
                // A parameter that exists but is not a grid is rejected with a type error, not a
                // not-found error.
                if (!(gridParameter is GridTemplateParameter<AmTask>))
                {
                    RegularMessages.ErrorNotTypeOf(gridParameter.Name, nameof(GridTemplateParameter<AmTask>));
                    return false;
                }
                // paramValue
                if (!args[2].ToString().TryParse(out int index, MessageDisplayType.MLCenter))
                    return false;

                // For example, the arguments "T1", "Rows", "2" give a tuple of the grid parameter
                // Rows of task T1 and the index 2; the index is not compared with the row count
                // here.
                result = new Tuple<GridTemplateParameter<AmTask>, int>(gridParameter as GridTemplateParameter<AmTask>, index);
                return true;
            }
            else
                return false;
        }
    }
}
