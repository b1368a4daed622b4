/*
 * Runs one of an interval's sub-generators and records the run as a replayable script line.
 * DoExecute passes an interval and generator tuple to the generic TemplateSubGeneratorRunCommand
 * for AmInterval. It then logs the task name, the interval name and the sub-generator name.
 * TryParseScript resolves those three arguments back into the same tuple. The task is found by
 * name, the interval within that task, and the generator by the key GetGenOrSubGenKey builds from
 * the interval's prototype and the id. A single shared instance is exposed through Instance.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;

namespace AtenaStudio.Preprocessor.Commands {
    public sealed class IntervalSubGeneratorRunCommand : BaseCommand, IScriptable {
        #region Singleton
        private static readonly IntervalSubGeneratorRunCommand _instance;

        static IntervalSubGeneratorRunCommand() {
            _instance = new IntervalSubGeneratorRunCommand();
        }

        public static IntervalSubGeneratorRunCommand Instance {
            get { return _instance; }
        }
        #endregion

        #region Initial
        private IntervalSubGeneratorRunCommand() {
        }
        #endregion

        protected override void DoExecute(object parameter) {
            if (parameter is Tuple<AmInterval, TemplateGenerator<AmInterval>>) {
                // The run is delegated; the script is recorded only after Execute returns without
                // throwing.
                TemplateSubGeneratorRunCommand<AmInterval>.Instance.Execute(parameter);
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            } else {
                throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter) {
            if (parameter is Tuple<AmInterval, TemplateGenerator<AmInterval>>) {
                Tuple<AmInterval, TemplateGenerator<AmInterval>> tuple = parameter as Tuple<AmInterval, TemplateGenerator<AmInterval>>;

                string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] {
                    tuple.Item1.Task.Name,tuple.Item1.Name,tuple.Item2.Name
                }, new string[] {
                "task","interval","subGenerator"
                });
                return ScriptManager.CreateScript(this.GetType().Name, arguments);
            } else {
                throw new NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result) {
            result = null;
            if (args.Length == 3) {
                string taskName = (args[0]).ToString();
                string intervalName = (args[1]).ToString();
                string generatorId = (args[2]).ToString();

                // Task
                AmTask task;
                // Each lookup returns false at the first name that cannot be found.
                if (!FindHelper.TryFindEntity(taskName, DataCenter.Instance.AmTasks, out task)) { return false; }
                
                // Interval
                AmInterval interval;
                if (!FindHelper.TryFindEntity(intervalName, task.Intervals, out interval)) { return false; }

                // Generator
                TemplateGenerator<AmInterval> generator;
                // The raw id is turned into a key with the interval's prototype before
                // SubGenerators is searched.
                if (!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(interval.Prototype, generatorId), interval.SubGenerators, out generator)) { return false; }
                
                result = new Tuple<AmInterval, TemplateGenerator<AmInterval>>(interval, generator);
                // result has just been given a new tuple, so this returns true on this path.
                return result != null;
            }
            return false;
        }

    }
}
