/*
 * Inserts a named interval into a task's interval list at a given position and records the step as
 * a replayable script line. DoExecute first rejects a name the task already uses. It then saves
 * the task under the active script stamp when one is set, builds the interval and its script line,
 * inserts it, and renumbers every interval from one. ToScript writes the task name, interval name
 * and index, and TryParseScript turns such a line back into the Tuple<AmTask, string, int> that
 * DoExecute takes.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using Tuple = System.Tuple;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class IntervalInsertCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// The only instance, created once by the static constructor; the private constructor keeps
        /// every caller on Instance.
        /// </summary>
        private static readonly IntervalInsertCommand _instance;

        static IntervalInsertCommand()
        {
            _instance = new IntervalInsertCommand();
        }

        public static IntervalInsertCommand Instance => _instance;

        private IntervalInsertCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmTask, string, int>)
            {
                var param = parameter as Tuple<AmTask, string, int>;
                var task = param.Item1;
                var intervalName = param.Item2;
                var index = param.Item3;

                // Names are compared with string equality, so case matters. On a match the error
                // reports the existing interval's id, and nothing is saved, inserted or recorded.
                var regression = task.Intervals.FirstOrDefault(n => n.Name == intervalName);

                if (regression != null)
                {
                    RegularMessages.ErrorNameAlreadyExists(intervalName, regression.Id);
                    return;
                }

                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    DataCenter.Instance.AmTasks.Save(task, ActiveState.StampOfScriptExecuteCommand);
                }

                AmInterval interval = new AmInterval(task, index);
                interval.Name = intervalName;
                // Recorded before the renumbering, while the id still holds the zero-based index,
                // as the task dialog records it.
                string cmd = ToScript(interval);
                task.Intervals.Insert(index, interval);

                // Ids are rewritten as 1..n in list order. Inserting at index 1 into intervals 1
                // and 2 gives the new interval id 2 and moves the old second one to 3. Each Id
                // change is raised so listeners see it.
                int renum_id = 0;
                foreach (var renumberInt in task.Intervals)
                {
                    renumberInt.IdLock = AccessLocks.EntityIdLock;
                    renumberInt.SetId(renum_id + 1);
                    renumberInt.IdLock = 0;
                    renumberInt.RaisePropertyChanged(() => renumberInt.Id);
                    renum_id++;
                }

                ScriptManager.Instance.ScriptHistory.AddScript(cmd);
            }
            else
                throw new NotImplementedException();

        }

        public string ToScript(object parameter)
        {
            if (parameter is AmInterval)
            {
                var interval = parameter as AmInterval;
                string atr = ConvertHelper.ToStringSeparatedByComma(new object[] { interval.Task.Name,
                                                                                   interval.Name,
                                                                                   interval.Id },
                                                                    new[] { "task", "interval", "index" });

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

                // The task is found from its recorded name and args[1] is taken as the interval
                // name as it stands. args[2] must parse as an integer index, or the line is
                // rejected.
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmTasks,
                                              out amTask))
                {
                    return false;
                }

                int index;
                if (!ParserHelper.TryParse(args[2].ToString(), out index))
                {
                    return false;
                }

                result = new Tuple<AmTask, string, int>(amTask, args[1].ToString(), index);
                return true;
            }
            return false;
        }
    }
}
