/*
 * Changes the value and unit of one parameter of an interval's sub-generator and records the
 * change as a script line. DoExecute passes a tuple of generator, parameter, value and unit to the
 * generic TemplateSubGeneratorEditCommand for AmInterval, then logs a six-argument script.
 * TryParseScript rebuilds that tuple from the task name, interval name, sub-generator id,
 * parameter name, value and unit. It resolves the task, then the interval, then the sub-generator
 * key. For the parameter, it looks through grid-parameter columns first and only then through the
 * sub-generator's own parameters.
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
    public sealed class IntervalSubGeneratorEditCommand : BaseCommand, IScriptable {
        #region Singleton
        private static readonly IntervalSubGeneratorEditCommand _instance;

        static IntervalSubGeneratorEditCommand() {
            _instance = new IntervalSubGeneratorEditCommand();
        }

        public static IntervalSubGeneratorEditCommand Instance {
            get { return _instance; }
        }
        #endregion

        #region Initial
        private IntervalSubGeneratorEditCommand() {
        }
        #endregion

        protected override void DoExecute(object parameter) {
            if(parameter is Tuple<TemplateGenerator<AmInterval>, TemplateParameter<AmInterval>, string, string>) {
                // The edit itself is delegated; the script is added only if Execute returns
                // without throwing.
                TemplateSubGeneratorEditCommand<AmInterval>.Instance.Execute(parameter);
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            } else {
                throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter) {
            if(parameter is Tuple<TemplateGenerator<AmInterval>, TemplateParameter<AmInterval>, string, string>) {
                var tuple = parameter as Tuple<TemplateGenerator<AmInterval>, TemplateParameter<AmInterval>, string, string>;
                // The task and interval names come from the generator's ParentObject, so the
                // generator must belong to an interval that has a task. The six arguments are read
                // back by index in TryParseScript.
                string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] {
                tuple.Item1.ParentObject.Task.Name,tuple.Item1.ParentObject.Name, tuple.Item1.Name, tuple.Item2.Name, tuple.Item3,tuple.Item4
            }, new string[] {
                "task","interval","subGenerator","parameter","value","unit"
            });
                return ScriptManager.CreateScript(this.GetType().Name, arguments);
            } else {
                throw new NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result) {
            result = null;
            if(args.Length == 6) {

                // Task
                string taskName = (args[0]).ToString();
                // The name must match exactly, using ordinal string equality.
                AmTask task = DataCenter.Instance.AmTasks.FirstOrDefault(t => t.Name == taskName);
                // If no task has that name, the code falls back to ActiveState.TemplatedObject
                // when it is an AmTask, and that task's name is not compared with the argument.
                if(task == null) { task = ActiveState.TemplatedObject as AmTask; }
                if(task==null) {
                    // The result of this lookup is ignored; the method returns false either way.
                    FindHelper.TryFindEntity(taskName, DataCenter.Instance.AmTasks, out task);
                    return false;
                }
                
                // Interval
                AmInterval interval;
                if(!FindHelper.TryFindEntity(args[1].ToString(), task.Intervals, out interval)) { return false; }

                // Generator     
                string generatorId = (args[2]).ToString();
                TemplateGenerator<AmInterval> generator;
                // The raw id is first turned into a key with GetGenOrSubGenKey and the interval's
                // prototype; that key, not the raw id, is searched in SubGenerators.
                if(!FindHelper.TryFindEntity(TemplatesManager.GetGenOrSubGenKey(interval.Prototype,generatorId), interval.SubGenerators, out generator)) { return false; }

                // Parameter                                
                string parameterName = (args[3]).ToString();
                TemplateParameter<AmInterval> parameter = null;
                
                // - Find TemplateParameter in SubGenerator a dentro de las columans de filas tabla, si no existe por defecto esta debe ser una TemplateParameter<AmInterval>
                foreach (GridTemplateParameter<AmInterval> gridParameter in generator.Parameters.Values.OfType<GridTemplateParameter<AmInterval>>()) {
                    foreach (var column in gridParameter.Columns) {
                        if (column.Name == parameterName) {
                            parameter = column;
                            break;
                        }
                    }
                    // This stops the outer loop at the first matching column, so later grids are
                    // not searched.
                    if(parameter!=null) { break; }
                }
                // - Buscamos en la colección de parámetros del subgenerador
                if (parameter == null && !FindHelper.TryFindEntity(parameterName, generator.Parameters, out parameter)) {
                    return false;
                }

                // Value
                string subGeneratorParameterValue = (args[4]).ToInvariantString();                
                // A null unit argument stays null instead of throwing on ToString.
                string subGeneratorParameterValueUnit = args[5] != null ? args[5].ToString() : null;                                                 

                result = new Tuple<TemplateGenerator<AmInterval>, TemplateParameter<AmInterval>, string, string>(generator, parameter, subGeneratorParameterValue, subGeneratorParameterValueUnit);
                return true;
            }
            return false;
        }


    }
}
