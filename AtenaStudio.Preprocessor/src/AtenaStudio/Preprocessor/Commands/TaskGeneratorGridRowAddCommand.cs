/*
 * A single shared, undoable command adds a row to a grid parameter of a task generator and records
 * the action as a script. DoExecute passes the grid parameter on to
 * TemplateGridRowAddCommand<AmTask> and records the script unless that command reports failure.
 * Undo and Redo restore state through the base helpers, passing both the task and function
 * collections. ToScript writes the task name and the grid parameter name, and TryParseScript
 * resolves them again and rejects parameters that are not grids.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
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
    public sealed class TaskGeneratorGridRowAddCommand : UndoableCommand, IScriptable
    {
        static readonly TaskGeneratorGridRowAddCommand _instance = new TaskGeneratorGridRowAddCommand();

        public static TaskGeneratorGridRowAddCommand Instance
        {
            get { return _instance; }
        }

        private TaskGeneratorGridRowAddCommand() : base(string.Empty) { }

        protected override void DoExecute(object parameter)
        {
            const string _methodName = nameof(DoExecute);

            if (parameter is GridTemplateParameter<AmTask> gridParameter)
            {
                TemplateGridRowAddCommand<AmTask>.Instance.Execute(parameter);
                // Only an ExecuteSuccess of false suppresses the script; any other result records
                // it.
                if (TemplateGridRowAddCommand<AmTask>.Instance.ExecuteSuccess != false)
                {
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

            // Both AmTasks and AmFunctions are passed, so the undo can update links in either
            // collection.
            UndoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        public override void Redo(CommandStamp stamp)
        {
            const string _methodName = nameof(Redo);

            RedoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        public string ToScript(object parameter)
        {
            if (parameter is GridTemplateParameter<AmTask> gridParameter)
            {
                // The labels are "name" and "parameter", but TryParseScript reads the two values
                // by position.
                var paramAsString = new[] { gridParameter.ParentObject.Name, gridParameter.Name }
                                     .ToStringSeparatedByComma(new[] { "name", "parameter" });

                return ScriptManager.CreateScript(GetType().Name, paramAsString);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            const string _methodName = nameof(TryParseScript);

            result = null;
            if (args.Length == 2)
            {
                var amTaskName = args[0].ToString();
                var gridParameterName = args[1].ToString();

                if (!FindHelper.TryFindEntity(amTaskName, DataCenter.Instance.AmTasks, out AmTask amTask, MessageDisplayType.MLCenter))
                    return false;
                // Only top-level generator parameters are searched here, not grid columns.
                if (!FindHelper.TryFindEntity(gridParameterName, amTask.Generator.Parameters, out TemplateParameter<AmTask> gridParameter, MessageDisplayType.MLCenter))
                    return false;
                // A parameter that exists but is not a grid reports ErrorNotTypeOf and fails the
                // parse.
                if (!(gridParameter is GridTemplateParameter<AmTask>))
                {
                    RegularMessages.ErrorNotTypeOf(gridParameter.Name, nameof(GridTemplateParameter<AmTask>));
                    return false;
                }
                // The grid parameter itself is the result, which is the shape DoExecute accepts.
                result = gridParameter;
                return true;
            }
            else
                return false;
        }
    }
}
