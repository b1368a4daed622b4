/*
 * Runs a user script as one undoable step. The parameter may be null, which reads the script and
 * the independence flag from the script window. It may be a plain string, which runs in place, or
 * a (script, executeIndependent) tuple; a blank script does nothing. During the run ActiveState
 * holds the log and this command's stamp, which other commands read to save entities and tag
 * additions under this run, and both are cleared afterwards. With executeIndependent set, a
 * helping data instance is activated before the run and pushed back into the main data after it.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ScriptExecuteCommand : UndoableCommand
    {
        #region Fields

        private static readonly ScriptExecuteCommand _instance;

        #endregion

        #region Constructors

        static ScriptExecuteCommand()
        {
            _instance = new ScriptExecuteCommand();
        }

        #endregion

        #region Properties

        public static ScriptExecuteCommand Instance { get { return _instance; } }

        #endregion

        #region Constructors

        private ScriptExecuteCommand() : base("Script execute") { }

        #endregion

        #region Methods

        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                // A missing script window or a null script ends the command with no log, no batch
                // and no undo entry.
                string script = PreWindowManager.Instance.ScriptWindowVM?.UserScript;
                if(script == null)
                {
                    return;
                }
                bool executeIndependent = PreWindowManager.Instance.ScriptWindowVM.ExecuteIndependent;
                parameter = new System.Tuple<string, bool>(script, executeIndependent);
            }
            else if (parameter is string)
            {
                // A bare string always runs against the main data, never as an independent run.
                parameter = new System.Tuple<string, bool>(parameter.ToString(), false);
            }

            if (parameter is System.Tuple<string, bool>)
            {
                System.Tuple<string, bool> exp = parameter as System.Tuple<string, bool>;
                string script = exp.Item1;
                bool executeIndependent = exp.Item2;

                if (string.IsNullOrWhiteSpace(script)) return;

                // Logging //
                Log log = LoggingCenter.Instance.CreateLog(LogType.ScriptExecuting);
                ActiveState.Log = log;
                // The stamp must be set before any script line runs, so that nested commands see
                // it as non-null and save their entities under it.
                ActiveState.StampOfScriptExecuteCommand = Stamp;

                // Push helping data //
                // The copy's geometry joins the active layer, so the layer as it was before the
                // run is kept for the Undo of this command.
                if (executeIndependent && ActiveState.Layer is Data.Layer layer) DataCenter.Instance.Layers.Save(layer, Stamp);
                if (executeIndependent) DataCenter.ActivateHelpingInstance();

                // Execute //
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                MessageLoggingCenter.Instance.StartEventMessage("Script execution started.");

                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                object result; ScriptManager.Instance.ExecuteScript(script, out result, false);
                CcMessageLog.EndBatch();

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Errors and warnings gathered by CcMessageLog during the batch are copied into
                // the script log, so the result message built next takes them into account.
                if (CcMessageLog.BatchHasErrors)
                {
                    foreach (string error in CcMessageLog.BatchErrors()) log.Error(error);
                }
                if (CcMessageLog.BatchHasWarnings)
                {
                    foreach (string warning in CcMessageLog.BatchWarnings()) log.Warning(warning);
                }

                // Ending logging //
                string resultMessage = log.GetResultMessage("Script execution");
                var resultMessageType = log.ResultMessageType;
                MessageCenter.Instance.EndEventMessage(resultMessage, seeLog: log, messageType: resultMessageType);
                log.EndEvent(resultMessage, messageType: resultMessageType);

                // Pop helping data //
                if (executeIndependent)
                {
                    // Reads the stamp from ActiveState, which is still set here; it is cleared
                    // only after this block.
                    DataCenter.PushHelpingDataToInstanceAndDeactivate(ActiveState.StampOfScriptExecuteCommand);
                    PreWindowManager.Instance.UpdateAllRenderingProperties();
                    PreWindowManager.Instance.RedrawAllViewports();
                }

                // Cleared after the helping data is pushed back, so commands run outside a script
                // no longer attach to this run's stamp or log.
                ActiveState.StampOfScriptExecuteCommand = null;
                ActiveState.Log = null;

                // The collection view may not exist, so its switches are refreshed only when it
                // does.
                if(PreWindowManager.Instance?.CollectionVM != null)
                {
                    PreWindowManager.Instance.CollectionVM.UpdateAllSwitches();
                }
                
                // Every completed run clears the selection, forces a redraw and registers the undo
                // through SendUndoSaved.
                RaiseUnselectAll();
                RaiseForceToRedraw(System.EventArgs.Empty);
                SendUndoSaved(this);
            }
            else throw new System.NotImplementedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo and Redo restore only the Collections store for the stamp and force a redraw
            // afterwards.
            UndoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw(System.EventArgs.Empty);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Collections);
            RaiseForceToRedraw(System.EventArgs.Empty);
        }

        #endregion
    }
}
