/*
 * Inserts a new regression into a task at a zero-based position and records the step as a script
 * line. DoExecute saves the task under the active script stamp when one is set, builds the
 * regression and captures its script. It then inserts the regression and renumbers every
 * regression from one before adding the script to the history. TryParseScript turns a recorded
 * line back into the Tuple<AmTask, int> that DoExecute expects.
 */
using System;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using Tuple = System.Tuple;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class RegressionInsertCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance; the private constructor allows no other.
        /// </summary>
        private static readonly RegressionInsertCommand _instance;

        static RegressionInsertCommand()
        {
            _instance = new RegressionInsertCommand();
        }

        public static RegressionInsertCommand Instance => _instance;

        private RegressionInsertCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            // Only a Tuple<AmTask, int> is executed; TryParseScript below yields the same
            // Tuple<AmTask, int>, with the zero-based insert position.
            if (parameter is Tuple<AmTask, int>)
            {
                var param = parameter as Tuple<AmTask, int>;
                var task = param.Item1;
                var index = param.Item2;


                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    DataCenter.Instance.AmTasks.Save(task, ActiveState.StampOfScriptExecuteCommand);
                }

                AmRegression regression = new AmRegression(task, index);
                // Recorded before the renumbering, while the id still holds the zero-based index,
                // as the task dialog records it.
                string cmd = ToScript(regression);
                task.Regressions.Insert(index, regression);

                // Ids are rewritten as 1..n in list order. Inserting at index 0 into regressions 1
                // and 2 makes the new one 1 and shifts the others to 2 and 3. IdLock is set only
                // around SetId, and each Id change is raised.
                int renum_id = 0;
                foreach (var renumberInt in task.Regressions)
                {
                    renumberInt.IdLock = AccessLocks.EntityIdLock;
                    renumberInt.SetId(renum_id + 1);
                    renumberInt.IdLock = 0;
                    renumberInt.RaisePropertyChanged(() => renumberInt.Id);
                    renum_id++;
                }

                // The script is added after renumbering, but its text was fixed earlier, so the
                // recorded index is unaffected.
                ScriptManager.Instance.ScriptHistory.AddScript(cmd);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is AmRegression)
            {
                var regression = parameter as AmRegression;
                // Writes the task name, the regression name, and the id as the index field.
                // TryParseScript reads back only the first and third of these.
                string atr = ConvertHelper.ToStringSeparatedByComma(new object[] { regression.Task.Name,
                                                                                   regression.Name,
                                                                                   regression.Id },
                                                                    new[] { "task", "regression", "index" });

                return ScriptManager.CreateScript(GetType().Name, atr, "");
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 3)
            {
                AmTask amTask;

                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmTasks,
                                              out amTask))
                {
                    return false;
                }

                int index;
                // The second argument, the regression name, is not read on replay. Only the index
                // in the third argument is parsed, and a non-integer value fails the line.
                if (!ParserHelper.TryParse(args[2].ToString(), out index))
                {
                    return false;
                }

                result = new Tuple<AmTask, int>(amTask, index);
                return true;
            }
            return false;
        }
    }
}
