/*
 * Adds a construction process to an interval and records the action as a replayable script line.
 * DoExecute takes an interval and a base element type. When a script-execution stamp is active, it
 * first saves the interval's task under that stamp. It then appends a new process to the interval,
 * converts that process to a script with ToScript and adds the script to the history.
 * TryParseScript works in the opposite direction: it turns the three script arguments back into
 * the tuple DoExecute expects. The only instance is created in the static constructor and shared
 * through Instance.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands {
    public sealed class IntervalConstructionProcessAddCommand : BaseCommand, IScriptable {
        #region Singleton
        private static readonly IntervalConstructionProcessAddCommand _instance;

        static IntervalConstructionProcessAddCommand() {
            _instance = new IntervalConstructionProcessAddCommand();
        }

        public static IntervalConstructionProcessAddCommand Instance {
            get { return _instance; }
        }
        #endregion

        #region Initial
        private IntervalConstructionProcessAddCommand() {
        }
        #endregion

        protected override void DoExecute(object parameter) {
            // Any other parameter, including null, fails this type test and reaches the
            // NotImplementedException branch.
            if (parameter is Tuple<AmInterval, ElementType>) {
                var tuple = parameter as Tuple<AmInterval, ElementType>;
                AmInterval interval = tuple.Item1;
                ElementType baseElementType = tuple.Item2;

                // Comando lanzado desde otro comando, identificador de acción refleja todos los cambios lanzados desde el comando de origen
                if (ActiveState.StampOfScriptExecuteCommand != null) {
                    DataCenter.Instance.AmTasks.Save(interval.Task, ActiveState.StampOfScriptExecuteCommand, true);
                }

                var constructionProcess = new AmIntervalConstructionProcess(
                    interval,
                     baseElementType
                    );

                interval.ConstructionProcesses.Add(constructionProcess);

                // The script is built from the process just created and added, not from the input
                // tuple.
                string script = ToScript(constructionProcess);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            } else {
                throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter) {
            if (parameter is  AmIntervalConstructionProcess ) {
                var constructionProcess = parameter as AmIntervalConstructionProcess;
                // The argument order (task, interval, baseElementType) must match the index order
                // that TryParseScript reads them in.
                string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] {
                    constructionProcess.Interval.Task.Name,constructionProcess.Interval.Name,constructionProcess.BaseElementType.Name
                }, new string[] {
                "task","interval","baseElementType"
                });

                return ScriptManager.CreateScript(this.GetType().Name, arguments);
            } else {
                throw new NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result) {
            result = null;
            // Any other argument count returns false and leaves result null.
            if (args.Length == 3) {
                int i = 0;
                // Task
                AmTask task;
                // Each lookup returns false at the first name that cannot be found, so no later
                // argument is read.
                if(!FindHelper.TryFindEntity(args[i].ToString(),DataCenter.Instance.AmTasks, out task)) { return false; }
                i++;
                // Interval
                AmInterval interval;
                // The interval is searched only inside the task found above, so an interval with
                // the same name in another task is not matched.
                if(!FindHelper.TryFindEntity(args[i].ToString(), task.Intervals, out interval)) { return false; }
                i++;
                // BaseElementType
                ElementType baseElementType;
                if (!FindHelper.TryFindEntity(args[i].ToString(), DataCenter.Instance.ElementTypes, out baseElementType)) { return false; }

                // Only the tuple for DoExecute is built here; the process itself is created when
                // that tuple is executed.
                result = new Tuple<AmInterval, ElementType>(interval,baseElementType);
                return true;
            }
            return false;
        }

    }
}
