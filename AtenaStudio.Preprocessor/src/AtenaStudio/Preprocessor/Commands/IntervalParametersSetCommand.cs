/*
 * Assigns a parameter set to an interval through one shared command instance, and turns that
 * action into a script line and back. TryParseScript resolves three names in turn (task, then an
 * interval inside that task, then a parameter set) into the tuple that DoExecute expects.
 * DoExecute applies the parameters and records the script that ToScript builds from the same
 * tuple. When a script-execution stamp is active, the interval's task is saved against that stamp
 * before the change. The change itself is not registered as undoable.
 */
using System;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class IntervalParametersSetCommand : BaseCommand, IScriptable
    {
        #region Singleton

        /// <summary>
        /// The only instance, created once by the static constructor; the private constructor keeps
        /// other code from making more.
        /// </summary>
        private static readonly IntervalParametersSetCommand _instance;
        public static IntervalParametersSetCommand Instance => _instance;

        static IntervalParametersSetCommand()
        {
            _instance = new IntervalParametersSetCommand();
        }
        private IntervalParametersSetCommand()
        {
        }
        #endregion

        protected override void DoExecute(object parameter)
        {
            // Only a Tuple<AmInterval, AmParameters> is accepted; any other value, including null,
            // throws NotImplementedException.
            if (parameter is Tuple<AmInterval, AmParameters>)
            {
                Tuple<AmInterval, AmParameters> items = parameter as Tuple<AmInterval, AmParameters>;
                // Not undoable: Cannot be because of potential changes in Hash combed parameters:
                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    // Runs before SetParameters, so whatever Save records under the stamp reflects
                    // the task as it was before this change.
                    DataCenter.Instance.AmTasks.Save(items.Item1.Task, ActiveState.StampOfScriptExecuteCommand);
                }
                items.Item1.SetParameters(items.Item2);
                // The script is recorded only after the parameters have been set.
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }
            else throw new NotImplementedException();
        }
        #region IScriptable members

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmInterval, AmParameters>)
            {
                Tuple<AmInterval, AmParameters> items = parameter as Tuple<AmInterval, AmParameters>;
                // Names go out in the order task, interval, parameters, matched to labels in that
                // same order; TryParseScript reads them back by position in this order.
                string argStr = (new object[]
                {
                    items.Item1.Task.Name, items.Item1.Name, items.Item2.Name
                }).ToStringSeparatedByComma(new string[] { "task", "interval", "parameters"});
                return ScriptManager.CreateScript(GetType().Name, argStr);
            }
            else throw (new NotImplementedException());
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly three arguments are required; any other count returns false with result null
            // and shows no message, while each failed lookup below returns false at that argument.
            if (args.Length == 3)
            {
                int iArg = 0;
                //AmTask task:
                if (!FindHelper.TryFindEntity(args[iArg].ToString(), DataCenter.Instance.AmTasks,
                    out AmTask task, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }
                iArg++;
                //AmInterval interval:
                if (!FindHelper.TryFindEntity(args[iArg].ToString(), task.Intervals,
                    out AmInterval interval, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }
                iArg++;
                //AmParameters parameters:
                if (!FindHelper.TryFindEntity(args[iArg].ToString(), DataCenter.Instance.AmParameters,
                    out AmParameters parameters, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }
                iArg++;
                // return:
                result = new Tuple<AmInterval, AmParameters>(interval, parameters);
                return true;
            }
            return false;
        }

        #endregion
    }
}
