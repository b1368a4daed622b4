using System;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command for setting new generator to an AmTask.
    /// </summary>
    public sealed class TaskGeneratorSetCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Entity for current class object.
        /// </summary>
        private static readonly TaskGeneratorSetCommand _instance;
        
        /// <summary>
        /// Initializes the <see cref="TaskGeneratorSetCommand"/> class.
        /// </summary>
        static TaskGeneratorSetCommand()
        {
            _instance = new TaskGeneratorSetCommand();
        }
        
        /// <summary>
        /// Gets an instance of the singleton.
        /// </summary>
        public static TaskGeneratorSetCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskGeneratorSetCommand"/> class.
        /// </summary>
        private TaskGeneratorSetCommand() : base(string.Empty)
        {
        }

        /// <summary>
        /// Action to do when a command is executed.
        /// </summary>
        /// <param name="parameter">Parameter of the command object.</param>
        protected override void DoExecute(object parameter)
        {
            // This flag tells a replayed script apart from an interactive call. Script parsing
            // produces a four-item tuple whose extra bool marks that origin.
            bool isInScriptExecution = false;

            if (parameter is Tuple<string, string, string, bool>)
            {
                isInScriptExecution = true;

                Tuple<string, string, string, bool> newParameter = parameter as Tuple<string, string, string, bool>;

                // The bool is dropped once it has been read, so the template command and ToScript
                // only ever see the three-string form.
                parameter = new Tuple<string, string, string>(
                    newParameter.Item1,
                    newParameter.Item2,
                    newParameter.Item3);
            }

            if (parameter is Tuple<string, string, string>)
            {
                var task = ActiveState.TemplatedObject as AmTask;

                // The task is snapshotted before its generator is replaced so that undo can
                // restore it. A task whose Id is not positive is not snapshotted.
                if (task != null && task.Id > 0)
                {
                    // During script replay the snapshot is stored under the running script
                    // command's stamp, so undoing the script restores the task. Otherwise it goes
                    // under this command's own stamp.
                    if (isInScriptExecution && ActiveState.StampOfScriptExecuteCommand != null)
                    {
                        DataCenter.Instance.AmTasks.Save(task, ActiveState.StampOfScriptExecuteCommand, true);
                    }
                    else
                    {
                        DataCenter.Instance.AmTasks.Save(task, Stamp, true);
                    }
                }

                TemplateGeneratorSetCommand<AmTask>.Instance.Execute(parameter);

                // Unlike the other commands, the script is recorded only when success is exactly
                // true.
                if (TemplateGeneratorSetCommand<AmTask>.Instance.ExecuteSuccess == true)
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
        /// Generates script command.
        /// </summary>
        /// <param name="parameter">Executed parameter.</param>
        /// <returns>Script command.</returns>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string, string>)
            {
                Tuple<string, string, string> newParameter = parameter as Tuple<string, string, string>;

                // The three values are name, prototype and generator, in that order.
                // TryParseScript reads them back by the same positions.
                string myparameter = ConvertHelper.ToStringSeparatedByComma(
                    new[]
                    {
                        newParameter.Item1,
                        newParameter.Item2,
                        newParameter.Item3
                    },
                    new[]
                    {
                        "name",
                        "prototype",
                        "generator"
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
            if (args.Length == 3)
            {
                string name = args[0].ToString();
                string prototype = args[1].ToString();
                string generator = args[2].ToString();

                // The trailing true marks the result as coming from a script, which DoExecute uses
                // to pick the stamp for the snapshot.
                result = new Tuple<string, string, string, bool>(name, prototype, generator, true);

                return true;
            }

            result = null;

            return false;
        }

        /// <summary>
        /// Undoes the change made to the command object.
        /// </summary>
        /// <param name="stamp">Command stamp.</param>
        public override void Undo(CommandStamp stamp)
        {
            // This undo pairs the task store with element types rather than functions, since
            // changing a generator affects what is linked to element types.
            UndoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.ElementTypes);
        }

        /// <summary>
        /// Redoes the change made to the command object.
        /// </summary>
        /// <param name="stamp">Command stamp.</param>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmTasks, DataCenter.Instance.ElementTypes);
        }
    }
}
