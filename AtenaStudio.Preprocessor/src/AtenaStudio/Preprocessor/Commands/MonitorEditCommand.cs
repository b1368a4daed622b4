/*
 * Edits a monitor, either through a dialog or by applying one property change from a script, and
 * records undo state and script history. An int parameter opens the dialog for the monitor with
 * that id. A tuple of monitor, property and value applies the change directly. ToScript and
 * TryParseScript convert between that tuple and a script call, so a parsed script replays through
 * DoExecute.
 */
using System;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Data.Scripting;
using System.Reflection;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MonitorEditCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance, built once by the static constructor; the private constructor
        /// stops any other instance being created.
        /// </summary>
        private static readonly MonitorEditCommand _instance;

        /// <summary>
        /// View model of the open dialog, replaced on every execute.
        /// </summary>
        private AmMonitorViewModel viewModel;

        static MonitorEditCommand()
        {
            _instance = new MonitorEditCommand();
        }

        public static MonitorEditCommand Instance
        {
            get { return _instance; }
        }

        private MonitorEditCommand()
            : base("Edit monitor")
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Cleared first so a view model from an earlier run is never reused; a parameter of
            // any other type does nothing.
            viewModel = null;

            if(parameter is int)
            {
                editExistingMonitor((int)parameter);
                return;
            }

            if (parameter is Tuple<AmMonitor, PropertyInfo, object>)
            {
                processScriptParams(parameter as Tuple<AmMonitor, PropertyInfo, object>);
                return;
            }
        }

        public override bool CanExecute(object parameter)
        {
            // Editing is blocked while the monitor-to-geometry assign command is the active
            // interactive command.
            return ActiveState.ActiveInteractiveCommand != MonitorToGeometryAssignCommand.Instance && base.CanExecute(parameter);
        }

        #region Undo/Redo

        public override void Undo(CommandStamp stamp)
        {
            // Geometry collections are passed along with monitors so the links between monitors
            // and points, curves, surfaces and solids are restored together.
            UndoAndLink(stamp, DataCenter.Instance.AmMonitors, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmMonitors, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids);
        }

        #endregion

        #region IScriptable Members

        public string ToScript(object parameter)
        {
            // A property given by name is turned into a PropertyInfo by reflection, so both tuple
            // forms produce the same script.
            if (parameter is Tuple<AmMonitor, string, object>)
            {
                var tParameters = parameter as Tuple<AmMonitor, string, object>;
                var monitor = tParameters.Item1;
                var parameterName = tParameters.Item2;
                var value = tParameters.Item3;

                var property = monitor.GetType().GetProperty(parameterName);
                parameter = new Tuple<AmMonitor, PropertyInfo, object>(monitor, property, value);
            }

            if (parameter is Tuple<AmMonitor, PropertyInfo, object>)
            {
                var tParameters = parameter as Tuple<AmMonitor, PropertyInfo, object>;
                var parameterName = tParameters.Item2.Name;
                var value = tParameters.Item3;

                // Description is free text, so it is passed through StringToSafeStringConvert
                // before being embedded in the script.
                if (parameterName == "Description")
                {
                    value = ScriptHelper.StringToSafeStringConvert(value.ToString());
                }

                // Arguments are written in the order name, parameter, value, which is the
                // positional order TryParseScript reads back.
                var args = ConvertHelper.ToStringSeparatedByComma(new object[] { tParameters.Item1.Name, tParameters.Item2.Name, value.ToInvariantString() }, new[] { "name", "parameter", "value" });
                return ScriptManager.CreateScript(GetType().Name, args);
            }

            // Any other parameter type yields no script.
            return null;
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Only exactly three arguments are accepted; any other count returns false with a null
            // result.
            if(args.Length == 3)
            {
                int i = 0;
                AmMonitor monitor;
                const MessageDisplayType displayType = MessageDisplayType.MLCenter;
                // The monitor is looked up by its name; a failed lookup reports through the
                // MLCenter display and stops parsing.
                if(!FindHelper.TryFindEntity(args[i].ToString(), DataCenter.Instance.AmMonitors, out monitor, displayType))
                {
                    return false;
                }
                i++;

                var parameterName = args[i].ToString();
                // The property name must match a public property of the monitor's runtime type;
                // otherwise an error message is shown.
                var parameter = monitor.GetType().GetProperty(parameterName);
                if(parameter == null)
                {
                    RegularMessages.ErrorNotFoundProperty(monitor.Name, parameterName, displayType);
                    return false;
                }
                i++;

                object parameterValue;
                // The value text is parsed into the property's own type, so an int property
                // rejects non-numeric text.
                if (!ParserHelper.TryParse(args[i].ToInvariantString(), parameter.PropertyType, out parameterValue, displayType, true))
                {
                    return false;
                }
                i++;

                result = new Tuple<AmMonitor, PropertyInfo, object>(monitor, parameter, parameterValue);
                return true;
            }

            return false;
        }

        #endregion

        #region Private

        private void editExistingMonitor(int id)
        {
            AmMonitor monitor;

            if (FindHelper.TryFindEntity(id, DataCenter.Instance.AmMonitors, out monitor, MessageDisplayType.MLCenter))
            {
                // A snapshot is saved under Stamp before the dialog opens so that a cancel can
                // restore it.
                DataCenter.Instance.AmMonitors.Save(monitor, Stamp);
                viewModel = new AmMonitorViewModel(monitor);

                // need to begin batch before dialog because some of commands can be run by user
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                ActiveState.EditedEntity = monitor;

                PreWindowManager.Instance.ShowDialog(DialogTypes.Monitor, true, viewModel);
                // DialogResult is nullable; only true counts as accept, while false or null takes
                // the cancel path.
                if (viewModel.DialogResult == true)
                {
                    SendUndoSaved(this);

                    PreProject.Instance.NeedToSave = true;
                    viewModel.Monitor.ValidateAllAndUpdateHasProperties();
                    // Accepting a new edit invalidates the redo history, and the batched scripts
                    // become one entry.
                    UndoRedo.Instance.ClearRedo();
                    ScriptManager.Instance.ScriptHistory.EndBatchScript();
                }
                else
                {
                    // Cancel restores the snapshot, revalidates the monitor re-read by id, and
                    // drops scripts recorded during the dialog.
                    UndoAfterCancel(Stamp);
                    DataCenter.Instance.AmMonitors[id].ValidateAllAndUpdateHasProperties();
                    ScriptManager.Instance.ScriptHistory.CancelBatchScript();
                }

                ActiveState.EditedEntity = null;
            }
        }

        private void processScriptParams(Tuple<AmMonitor, PropertyInfo, object> paramSet)
        {
            AmMonitor monitor = paramSet.Item1;
            PropertyInfo propertyInfo = paramSet.Item2;
            object paramValue = paramSet.Item3;

            // The monitor is saved under the running script's stamp, if one exists, so undoing the
            // script restores it.
            if(ActiveState.StampOfScriptExecuteCommand != null)
                DataCenter.Instance.AmMonitors.Save(monitor, ActiveState.StampOfScriptExecuteCommand, true);

            // ToScript can be run once to save value
            string newScriptCalc = ToScript(paramSet);
            object oldValue = propertyInfo.GetValue(monitor);
            propertyInfo.SetValue(monitor, paramValue);

            // A script line is recorded only if the value actually changed, so setting the same
            // value twice adds one entry.
            if (!Equals(propertyInfo.GetValue(monitor), oldValue))
                ScriptManager.Instance.ScriptHistory.AddScript(newScriptCalc, true);
        }

        #endregion
    }
}
