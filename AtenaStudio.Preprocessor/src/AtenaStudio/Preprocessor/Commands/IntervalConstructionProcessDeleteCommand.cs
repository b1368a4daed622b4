/*
 * Removes a construction process from its interval and records the removal as a replayable script
 * line. DoExecute receives the process itself and reaches its interval and task through its
 * Interval property. When a script-execution stamp is active, it saves that task before the
 * removal. After removing the process, it logs a script that names the task and the interval and
 * gives the process by its Id. TryParseScript resolves those three arguments back to the existing
 * process object. A single shared instance is exposed through Instance.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands {
    public sealed class IntervalConstructionProcessDeleteCommand : BaseCommand, IScriptable {
        #region Singleton
        private static readonly IntervalConstructionProcessDeleteCommand _instance;

        static IntervalConstructionProcessDeleteCommand() {
            _instance = new IntervalConstructionProcessDeleteCommand();
        }

        public static IntervalConstructionProcessDeleteCommand Instance {
            get { return _instance; }
        }
        #endregion

        #region Initial
        private IntervalConstructionProcessDeleteCommand() {
        }
        #endregion

        protected override void DoExecute(object parameter) {
            if (parameter is AmIntervalConstructionProcess) {
                var constructionProcess = parameter as AmIntervalConstructionProcess;

                // Comando lanzado desde otro comando, identificador de acción refleja todos los cambios lanzados desde el comando de origen
                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    // The save only happens when another command has set a stamp; a standalone
                    // deletion skips it.
                    DataCenter.Instance.AmTasks.Save(constructionProcess.Interval.Task, ActiveState.StampOfScriptExecuteCommand, true);
                }

                // The interval is read from the process, so the caller supplies only the process
                // and not its owner.
                constructionProcess.Interval.ConstructionProcesses.Remove(constructionProcess);

                // The script is built after the removal, from the process's Interval and Id
                // properties.
                string script = ToScript(constructionProcess);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            } else {
                throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter) {
            if (parameter is AmIntervalConstructionProcess) {
                var constructionProcess = parameter as AmIntervalConstructionProcess;
                // Unlike the add command, the third argument is the numeric Id and not a name;
                // TryParseScript parses it as an int and matches it among the interval's
                // processes.
                string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] {
                    constructionProcess.Interval.Task.Name,constructionProcess.Interval.Name,constructionProcess.Id
                }, new string[] {
                "task","interval","constructionProcess"
                });

                return ScriptManager.CreateScript(this.GetType().Name, arguments);
            } else {
                throw new NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result) {
            result = null;
            if (args.Length == 3) {
                int i = 0;
                // Task
                AmTask task;
                if (!FindHelper.TryFindEntity(args[i].ToString(), DataCenter.Instance.AmTasks, out task)) { return false; }
                i++;
                // Interval
                AmInterval interval;
                // The interval is searched only within the task found above.
                if (!FindHelper.TryFindEntity(args[i].ToString(), task.Intervals, out interval)) { return false; }
                i++;                
                // Id
                int id;
                // A third argument that does not parse as an integer makes the whole parse return
                // false.
                if (!ParserHelper.TryParse(args[i].ToString(),out id)){ return false; };
                AmIntervalConstructionProcess constructionProcess;
                // The id search is limited to this interval's construction processes.
                if (!FindHelper.TryFindEntity(id, interval.ConstructionProcesses, out constructionProcess, MessageDisplayType.MLCenter, false)) { return false; }
                
                // The result is the existing process object, which is exactly the parameter
                // DoExecute checks for.
                result = constructionProcess;
                return true;
            }
            return false;
        }

    }
}
