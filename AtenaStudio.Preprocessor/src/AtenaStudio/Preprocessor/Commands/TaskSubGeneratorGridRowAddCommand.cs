using System;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command for add rows in AmTask sub-generator grid parameters.
    /// </summary>
    public sealed class TaskSubGeneratorGridRowAddCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Entity for current class object.
        /// </summary>
        private static readonly TaskSubGeneratorGridRowAddCommand _instance;
        
        /// <summary>
        /// Initializes the <see cref="TaskSubGeneratorGridRowAddCommand"/> class.
        /// </summary>
        static TaskSubGeneratorGridRowAddCommand()
        {
            _instance = new TaskSubGeneratorGridRowAddCommand();
        }
        
        /// <summary>
        /// Gets an instance of the singleton.
        /// </summary>
        public static TaskSubGeneratorGridRowAddCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TaskSubGeneratorGridRowAddCommand"/> class.
        /// </summary>
        private TaskSubGeneratorGridRowAddCommand() : base(string.Empty)
        {
        }

        /// <summary>
        /// Action to do when a command is executed.
        /// </summary>
        /// <param name="parameter">Parameter of the command object.</param>
        protected override void DoExecute(object parameter)
        {
            // The sub-generator is carried in the tuple only so the script can name it. The inner
            // add command receives just the grid.
            if (parameter is Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>>)
            {
                Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>> newParameter =
                    parameter as Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>>;

                TemplateGridRowAddCommand<AmTask>.Instance.Execute(newParameter.Item2);
                
                // A null success result still records the script line. Only an explicit false
                // suppresses it.
                if (TemplateGridRowAddCommand<AmTask>.Instance.ExecuteSuccess != false)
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
            // Undo and redo touch the function store as well as the tasks, in the same way as the
            // row edit command.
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
            if (parameter is Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>>)
            {
                Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>> newParameter =
                    parameter as Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>>;

                // Names are written out in place of references so the line can be replayed.
                // TryParseScript must resolve them in this same task, sub-generator, parameter
                // order.
                string amTaskName = newParameter.Item1.ParentObject.Name;
                string subGeneratorName = newParameter.Item1.Name;
                string gridTemplateParameterName = newParameter.Item2.Name;
                string myparameter = ConvertHelper.ToStringSeparatedByComma(
                    new[]
                    {
                        amTaskName,
                        subGeneratorName,
                        gridTemplateParameterName
                    },
                    new[]
                    {
                        "task",
                        "subGenerator",
                        "parameter"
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

            if (args.Length == 3)
            {
                string amtaskName = args[0].ToString();

                /* Find AmTask from DataCenter that has name equal to amTaskName. */
                if (!FindHelper.TryFindEntity(amtaskName, DataCenter.Instance.AmTasks, out AmTask amTask))
                {
                    return false;
                }

                string subGeneratorName = args[1].ToString();
                
                /* Find TemplateGenerator of AmTask that has name equal to subGeneratorName. */
                if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(amTask.Prototype, subGeneratorName), amTask.SubGenerators, out TemplateGenerator<AmTask> subGenerator))
                {
                    return false;
                }

                string gridTemplateParameterName = args[2].ToString();

                if (!FindHelper.TryFindEntity(
                        gridTemplateParameterName,
                        subGenerator.Parameters,
                        out TemplateParameter<AmTask> templateParameter))
                {
                    return false;
                }

                // Rows can only be added to a grid parameter. A plain parameter with the given
                // name is reported as a type error.
                if(!(templateParameter is GridTemplateParameter<AmTask> newParameter))
                {
                    RegularMessages.ErrorNotTypeOf(templateParameter.Name, "GridTemplateParameter");

                    return false;
                }

                result = new Tuple<TemplateGenerator<AmTask>, GridTemplateParameter<AmTask>>(
                    subGenerator,
                    newParameter);

                return true;
            }

            return false;
        }
    }
}
