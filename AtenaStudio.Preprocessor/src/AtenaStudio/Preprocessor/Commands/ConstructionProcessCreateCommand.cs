/*
 * Creates a construction process, either through a dialog or from a script that supplies only its
 * name. A null parameter opens the dialog inside a batch script; on acceptance, the process is
 * added under the command's stamp, and otherwise the batch is cancelled. A string parameter goes
 * to processScript, which rejects duplicate names, adds the process and records its own script
 * line. EndCommand then uses the view model left in _viewModel to optionally run the
 * geometry-assignment command. Undo and Redo pass the process, solid and task collections
 * together.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ConstructionProcessCreateCommand : UndoableCommand, IScriptable
    {
        private static readonly ConstructionProcessCreateCommand _instance = new ConstructionProcessCreateCommand();
        /// <summary>
        /// Set by the dialog path and reset to null by the script path, so EndCommand only acts
        /// after a dialog run.
        /// </summary>
        private AmConstructionProcessViewModel _viewModel;

        public static ConstructionProcessCreateCommand Instance
        {
            get { return _instance; }
        }

        private ConstructionProcessCreateCommand() : base("Construction process created") { }

        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                createNewConstructionProcess();
            }
            else if (parameter is string)
            {
                processScript(parameter as string);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        protected override void EndCommand()
        {
            if (_viewModel != null)
            {
                // Geometry assignment runs as a separate command after creation, and only when the
                // dialog was accepted and the view model reports it can assign.
                if (_viewModel.DialogResult == true && _viewModel.CanAssignToGeometry)
                {
                    ConstructionProcessToGeometryAssignCommand.Instance.Execute(_viewModel.ConstructionProcess);
                }
            }
            base.EndCommand();
        }

        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp, DataCenter.Instance.AmConstructionProcesses, DataCenter.Instance.GmSolids, DataCenter.Instance.AmTasks);
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.AmConstructionProcesses, DataCenter.Instance.GmSolids, DataCenter.Instance.AmTasks);
        }

        public String ToScript(Object parameter)
        {
            if (parameter is AmConstructionProcess p)
            {
                String mmmScriptParams = ConvertHelper.ToStringSeparatedByComma(new Object[] { p.Name }, new[] { "name" });
                return ScriptManager.CreateScript(GetType().Name, mmmScriptParams);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(Object[] args, out Object result)
        {
            result = null;
            // Exactly one argument, the process name, is expected; any other count fails.
            if (args.Length == 1)
            {
                int startIndex = 0;

                String paramSet;
                if (!ParserHelper.TryParse(args[startIndex].ToString(), out paramSet))
                    return false;
                startIndex++;

                result = paramSet;
                return true;
            }
            return false;
        }

        private void createNewConstructionProcess()
        {
            // The batch spans the whole dialog; it is ended with EndBatchScript on acceptance and
            // cancelled with CancelBatchScript on any other result.
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();
            _viewModel = new AmConstructionProcessViewModel();
            PreWindowManager.Instance.ShowDialog(DialogTypes.ConstructionProcess, true, _viewModel);
            if (_viewModel.DialogResult == true)
            {
                DataCenter.Instance.AmConstructionProcesses.Add(_viewModel.ConstructionProcess, true, this.Stamp);
                // Validation runs only after the process is in the collection.
                _viewModel.ConstructionProcess.ValidateAllAndUpdateHasProperties();
                SendUndoAdded(this);
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }

        private void processScript(string paramSet)
        {
            // Cleared so EndCommand does not reuse a view model from an earlier dialog run.
            _viewModel = null;

            String name = paramSet;
            IProjectEntity entity;
            // A duplicate name is reported with the existing entity's id, and nothing is added or
            // recorded.
            if (DataCenter.Instance.AmConstructionProcesses.ExistsSameNameAs(name, out entity))
            {
                RegularMessages.ErrorNameAlreadyExists(name, entity.Id);
                return;
            }

            AmConstructionProcess constructionProcess = new AmConstructionProcess(name);
            CommandStamp cmdStamp = Settings.ActiveState.StampOfScriptExecuteCommand;
            // Whether a script stamp exists is passed as the second argument, together with the
            // stamp itself, which may be null.
            DataCenter.Instance.AmConstructionProcesses.Add(constructionProcess, cmdStamp != null, cmdStamp);

            // The script line is rebuilt from the created object, so only its name is recorded.
            String mmmScript = ToScript(constructionProcess);
            ScriptManager.Instance.ScriptHistory.AddScript(mmmScript, true, true);
        }
    }
}
