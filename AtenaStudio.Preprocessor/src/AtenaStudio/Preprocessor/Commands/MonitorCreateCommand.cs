using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
namespace AtenaStudio.Preprocessor.Commands
{

    /// <summary>
    /// Singleton command that creates monitors from a subject (dialog), a parsed script tuple, or a
    /// ready AmMonitor object.
    /// </summary>
    public sealed class MonitorCreateCommand : UndoableCommand, IScriptable
    {
        #region Singleton
        /// <summary>
        /// Instance.
        /// </summary>
        private static readonly MonitorCreateCommand _instance;

        /// <summary>
        /// Holds the dialog view model between DoExecute and EndCommand. It is reset on every
        /// execute, so only the dialog path leaves it set.
        /// </summary>
        private AmMonitorViewModel viewModel;
        /// <summary>
        /// Static constructor.
        /// </summary>
        static MonitorCreateCommand()
        {
            _instance = new MonitorCreateCommand();
        }
        /// <summary>
        /// Instance.
        /// </summary>
        public static MonitorCreateCommand Instance
        {
            get { return _instance; }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        private MonitorCreateCommand() : base("Create monitor") { }
        #endregion
        /// <summary>
        /// Performs the action on the command.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            // The reset stops a view model left from an earlier dialog from triggering geometry
            // assignment after a script or object run.
            viewModel = null;
            if (parameter is MonitorSubject)
                createNewMonitor((MonitorSubject)parameter);
            else if (parameter is Tuple<MonitorSubject, string> tuple)
                processScript(tuple);
            else if(parameter is AmMonitor)
                addMonitor((AmMonitor)parameter);
            else
                throw new NotImplementedException();
        }
        public override bool CanExecute(object parameter)
        {
            // The command is blocked while geometry assignment is the active interactive command.
            if (ActiveState.ActiveInteractiveCommand == MonitorToGeometryAssignCommand.Instance)
                return false;
            else
                return base.CanExecute(parameter);
        }
        /// <summary>
        /// Geometry assignment starts only after the base command has ended, and only when the
        /// dialog was confirmed with OK.
        /// </summary>
        protected override void EndCommand()
        {
            base.EndCommand();
            if (viewModel != null)
            {
                if (viewModel.DialogResult == true)
                {
                    MonitorToGeometryAssignCommand.Instance.Execute(viewModel.Monitor);
                }
            }
        }
        /// <summary>
        /// Asynchronously performs the undo command using the specified stamp.
        /// </summary>
        /// <param name="stamp">The existing stamp to be re-used or a brand new stamp.</param>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmMonitors);
        }
        /// <summary>
        /// Asynchronously performs the redo command using the specified stamp.
        /// </summary>
        /// <param name="stamp">The existing stamp to be re-used or a brand new stamp.</param>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmMonitors);
        }

        /// <summary>
        /// Converts the specified parameters to script data.
        /// </summary>
        /// <param name="parameter">Parameter informing the command of the action to perform. Null or empty strings will generally create a command of the new type.</param>
        /// <returns>The script.</returns>
        public string ToScript(object parameter)
        {
            // Only the name and subject type are written, so a replayed script rebuilds a monitor
            // with just these two values.
            if (parameter is AmMonitor)
            {
                var monitor = parameter as AmMonitor;
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { monitor.Name, monitor.SubjectType }, new string[] { "name", "subjectType" });
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            throw new NotImplementedException();
        }
        /// <summary>
        /// Parses the specified script arguments.
        /// </summary>
        /// <param name="args">Array of script arguments.</param>
        /// <param name="result">The result value that can be supplied to execute a command.</param>
        /// <returns>True if arguments are successfully parsed.</returns>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // The script form is exactly name, subjectType. The order matches what ToScript
            // writes.
            if (args.Length == 2)
            {
                int i = 0;
                if (!ParserHelper.TryParse(args[i].ToString(), out string name))
                    return false;

                i++;
                if (!Enum.TryParse(args[i].ToString(), out MonitorSubject subject))
                    return false;

                // The tuple is built as subject then name, which is the reverse of the script
                // argument order.
                result = new Tuple<MonitorSubject, string>(subject, name);
                return true;
            }
            return false;
        }

        private void processScript(Tuple<MonitorSubject, string> paramSet)
        {
            AmMonitor monitor = new AmMonitor(paramSet.Item1, paramSet.Item2);
            // A monitor with a duplicate name is reported and not added, and no script is recorded
            // for it.
            if (DataCenter.Instance.AmMonitors.ExistsSameNameAs(monitor.Name, out IProjectEntity prjEnt))
            {
                RegularMessages.ErrorNameAlreadyExists(monitor.Name, prjEnt.Id);
                return;
            }
            // Undo data is recorded only when the script runs under a script-execute stamp.
            DataCenter.Instance.AmMonitors.Add(monitor, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
            string script = ToScript(monitor);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }

        private void createNewMonitor(MonitorSubject subject)
        {
            viewModel = new AmMonitorViewModel(subject);
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();
            // The create script is recorded from the initial model before the dialog opens. Edits
            // made in the dialog are recorded into the same batch.
            string script = ToScript(viewModel.Model);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
            PreWindowManager.Instance.ShowDialog(DialogTypes.Monitor, true, viewModel);
            if (viewModel.DialogResult == true)
            {
                // The monitor is added only on OK. On cancel the whole batch is discarded,
                // including the create script.
                DataCenter.Instance.AmMonitors.Add(viewModel.Monitor, true, Stamp);
                viewModel.Monitor.ValidateAllAndUpdateHasProperties();
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }

        private void addMonitor(AmMonitor monitor)
        {
            // This Add call passes no stamp, unlike the dialog and script paths.
            DataCenter.Instance.AmMonitors.Add(monitor, true);
            string script = ToScript(monitor);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
        }
    }
}
