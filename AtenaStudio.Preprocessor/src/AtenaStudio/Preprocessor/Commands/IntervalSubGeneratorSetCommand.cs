/*
 * Records and replays the assignment of a sub-generator id to a generator parameter of an
 * interval. DoExecute hands the (parameter, id) tuple to the generic
 * TemplateSubGeneratorSetCommand<AmInterval>, then formats it with ToScript and adds the line to
 * the script history. TryParseScript turns the four script arguments back into the same tuple
 * type, so a parsed line can be passed straight to DoExecute. The constructor is private and one
 * instance is built in the static constructor, so every caller shares it through Instance.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands {
    /// <summary>
    /// Scriptable wrapper that assigns a sub-generator id to a generator parameter of an interval.
    /// </summary>
    public sealed class IntervalSubGeneratorSetCommand : BaseCommand, IScriptable {
        #region Singleton
        /// <summary>
        /// The only instance; it is created by the static constructor before the class is first
        /// used.
        /// </summary>
        private static readonly IntervalSubGeneratorSetCommand _instance;

        static IntervalSubGeneratorSetCommand() {
            _instance = new IntervalSubGeneratorSetCommand();
        }

        public static IntervalSubGeneratorSetCommand Instance {
            get { return _instance; }
        }
        #endregion

        #region Initial
        private IntervalSubGeneratorSetCommand() {
        }
        #endregion

        /// <summary>
        /// Expects (generator parameter, sub-generator id); the assignment runs before the script
        /// line is recorded.
        /// </summary>
        protected override void DoExecute(object parameter) {
            if(parameter is Tuple<GeneratorTemplateParameter<AmInterval>, string>) {
                // If the delegated command throws, control never reaches the script step, so no
                // history entry is written.
                TemplateSubGeneratorSetCommand<AmInterval>.Instance.Execute(parameter);
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            } else {
                throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter) {
            if(parameter is Tuple<GeneratorTemplateParameter<AmInterval>, string>) {
                // The parameter's parent object supplies both the task name and the interval name,
                // so no separate interval is needed in the tuple.
                var tuple = parameter as Tuple<GeneratorTemplateParameter<AmInterval>, string>;                
                
                // The argument order is task, interval, parameter, subGenerator.
                string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] {
                    tuple.Item1.ParentObject.Task.Name,tuple.Item1.ParentObject.Name,tuple.Item1.Name,tuple.Item2
                }, new string[] {
                "task","interval","parameter","subGenerator"
                });
                // The command name written into the script is the runtime type name of this class.
                return ScriptManager.CreateScript(this.GetType().Name, arguments);
            } else {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns false unless there are exactly four arguments and the task, interval and
        /// parameter all resolve by name.
        /// </summary>
        public bool TryParseScript(object[] args, out object result) {
            result = null;
            // Any other argument count, such as a three-argument line, returns false before any
            // lookup runs.
            if(args.Length == 4) {                                
                string taskName = (args[0]).ToString();
                string intervalName = (args[1]).ToString();
                string parameterName = (args[2]).ToString();
                string subGeneratorId = (args[3]).ToString();

                // Task
                AmTask task;
                if (!FindHelper.TryFindEntity(taskName, DataCenter.Instance.AmTasks, out task)) { return false; }

                // Interval
                AmInterval interval;
                // The interval is searched only inside the task just found, so equal interval
                // names in other tasks do not match.
                if (!FindHelper.TryFindEntity(intervalName, task.Intervals, out interval)) { return false; }

                // Parameter
                if (interval.GeneratorParameters == null || interval.GeneratorParameters.FirstOrDefault(g => g.Name == parameterName) == null) { RegularMessages.ErrorNotFoundEntity("GeneratorTemplateParameter<AmInterval>", parameterName); return false; }                
                // The check above guarantees a match here; when several parameters share the name,
                // the first one is used.
                GeneratorTemplateParameter<AmInterval> parameter = interval.GeneratorParameters.FirstOrDefault(g => g.Name == parameterName);
                                                                           
                // The sub-generator id is passed through as text and is not checked against the
                // interval here.
                result = new Tuple<GeneratorTemplateParameter<AmInterval>, string>(parameter, subGeneratorId);
                return true;
            }
            return false;
        }


    }
}
