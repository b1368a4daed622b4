using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{

    /// <summary>
    /// Singleton command that edits one load case, either through the dialog (int id) or from a
    /// parsed script tuple, and keeps its linked heating load case in step with the load type.
    /// </summary>
    public sealed class LoadCaseEditCommand : UndoableCommand, IScriptable
    {
        #region Singleton
        /// <summary>
        /// Instance.
        /// </summary>
        private static readonly LoadCaseEditCommand _instance;
        /// <summary>
        /// Static constructor.
        /// </summary>
        static LoadCaseEditCommand()
        {
            _instance = new LoadCaseEditCommand();
        }
        /// <summary>
        /// Instance.
        /// </summary>
        public static LoadCaseEditCommand Instance
        {
            get { return _instance; }
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        private LoadCaseEditCommand() : base("Edit load case") { }
        #endregion
        /// <summary>
        /// Performs the action on the command.
        /// </summary>
        /// <param name="parameter">Parameter informing the command of the action to perform. Null or empty strings will generally create a command of the new type.</param>
        protected override void DoExecute(object parameter)
        {
            // An int is a load case id from the user interface; the PropertyInfo tuple is what
            // TryParseScript produces. Any other parameter type throws.
            if (parameter is int)
                editExistingLoadCase((int)parameter);
            else if (parameter is Tuple<AmLoadCase, PropertyInfo, object>)
                processScriptParams(parameter as Tuple<AmLoadCase, PropertyInfo, object>);
            else
                throw new NotImplementedException();
        }
        /// <summary>
        /// Asynchronously performs the undo command using the specified stamp.
        /// </summary>
        /// <param name="stamp">The existing stamp to be re-used or a brand new stamp.</param>
        public override void Undo(CommandStamp stamp)
        {
            // The edit can add or remove a connected load case, so conditions and tasks are linked
            // on undo along with the load cases.
            UndoAndLink(stamp, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmConditions, DataCenter.Instance.AmTasks);
        }
        /// <summary>
        /// Asynchronously performs the redo command using the specified stamp.
        /// </summary>
        /// <param name="stamp">The existing stamp to be re-used or a brand new stamp.</param>
        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmLoadCases, DataCenter.Instance.AmConditions, DataCenter.Instance.AmTasks);
        }
        /// <summary>
        /// Converts the specified parameters to script data.
        /// </summary>
        /// <param name="parameter">Parameter informing the command of the action to perform. Null or empty strings will generally create a command of the new type.</param>
        /// <returns>The specific script.</returns>
        public string ToScript(object parameter)
        {
            // A tuple that names the property by string is resolved to a PropertyInfo first, so
            // both forms are written out as the same script.
            if (parameter is Tuple<AmLoadCase, string, object>)
            {
                Tuple<AmLoadCase, string, object> paramSet = parameter as Tuple<AmLoadCase, string, object>;
                AmLoadCase amLc = paramSet.Item1;
                string paramName = paramSet.Item2;
                object paramValue = paramSet.Item3;

                PropertyInfo paramProperty = amLc.GetType().GetProperty(paramName);
                parameter = new Tuple<AmLoadCase, PropertyInfo, object>(amLc, paramProperty, paramValue);
            }

            if (parameter is Tuple<AmLoadCase, PropertyInfo, object>)
            {
                Tuple<AmLoadCase, PropertyInfo, object> paramSet = parameter as Tuple<AmLoadCase, PropertyInfo, object>;
                AmLoadCase amLc = paramSet.Item1;
                string paramName = paramSet.Item2.Name;
                object paramValue = paramSet.Item3;

                // Description is free text, so it is converted before being written into the
                // script; other values are written as invariant strings.
                if (paramName == nameof(AmLoadCase.Description))
                    paramValue = ScriptHelper.StringToSafeStringConvert(paramValue.ToString());

                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { amLc.Name, paramSet.Item2.Name, paramValue.ToInvariantString() }, new string[] { "name", "parameter", "value" });
                return ScriptManager.CreateScript(GetType().Name, args);
            }

            throw new NotImplementedException();
        }
        /// <summary>
        /// Parses the specified script arguments.
        /// </summary>
        /// <param name="args">Array of script arguments.</param>
        /// <param name="result">The result value that can be supplied to execute a command.</param>
        /// <returns>True if arguments are successfully parsed.</returns>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // The script form is exactly name, parameter, value. Any other count fails without a
            // message.
            if (args.Length == 3)
            {
                int i = 0;
                if (!FindHelper.TryFindEntity(args[i].ToString(), DataCenter.Instance.AmLoadCases, out AmLoadCase amLc))
                    return false;

                i++;
                string paramName = args[i].ToString();
                PropertyInfo paramProp = amLc.GetType().GetProperty(paramName);
                if (paramProp == null)
                {
                    RegularMessages.ErrorNotFoundProperty(amLc.Name, paramName);
                    return false;
                }

                i++;
                // The value is parsed against the property's own type, so one script command can
                // set any property of a load case.
                if (!ParserHelper.TryParse(args[i].ToInvariantString(), paramProp.PropertyType, out object paramValue))
                    return false;

                // The index is advanced here but never read again.
                i++;
                result = new Tuple<AmLoadCase, PropertyInfo, object>(amLc, paramProp, paramValue);
                return true;
            }
            return false;
        }

        private void editExistingLoadCase(int id)
        {
            if (FindHelper.TryFindEntity(id, DataCenter.Instance.AmLoadCases, out AmLoadCase LoadCase, errorDisplay: MessageDisplayType.None))
            {
                // The load case is saved under the stamp before the dialog opens, so a cancel can
                // restore it with UndoAfterCancel.
                DataCenter.Instance.AmLoadCases.Save(LoadCase, Stamp);
                // Scripts recorded during the dialog are collected in one batch. The batch is
                // ended on OK and discarded on cancel.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();

                //LoadCase type must be tracked before editng to correctly update ConnectedLoadCase
                LoadType oldType = LoadCase.LoadType;

                var viewModel = new AmLoadCaseViewModel(LoadCase);
                ActiveState.EditedEntity = LoadCase;
                PreWindowManager.Instance.ShowDialog(DialogTypes.LoadCase, true, viewModel);

                if (viewModel.DialogResult == true)
                {
                    // The three branches compare the type from before the dialog with the type
                    // after it. Leaving heating removes the connected case, entering heating
                    // creates one, and staying in heating only renames it.
                    if (oldType == LoadType.ManualTemperatureWithHeating && LoadCase.LoadType != LoadType.ManualTemperatureWithHeating)//stopped being a heating superposition load
                    {
                        DataCenter.Instance.AmLoadCases.Remove(LoadCase.ConnectedLoadCase.Id, true, Stamp);
                        LoadCase.SetConnectedLoadCase(null, Stamp);
                    }
                    else if (oldType != LoadType.ManualTemperatureWithHeating && LoadCase.LoadType == LoadType.ManualTemperatureWithHeating)//got new heating superpositions laod
                    {
                        // Judging by the branch, this constructor builds the heating case tied to
                        // the edited one. It is then added under the same stamp, so undo reverts
                        // both together.
                        AmLoadCase connectedLoadCase = new AmLoadCase(LoadType.HeatingTemperature, LoadCase);
                        DataCenter.Instance.AmLoadCases.Add(connectedLoadCase, true, Stamp);
                    }
                    else if (LoadCase.LoadType == LoadType.ManualTemperatureWithHeating)//still a heating superposition laod
                    {
                        string baseName = LoadType.HeatingTemperature.GetName();
                        Func<AmLoadCase, string> selector = lc => lc.Name;

                        // The connected case is left out of the name list, so its own current name
                        // does not count as a clash.
                        LoadCase.ConnectedLoadCase.Name = NamesHelper.GetSuitableName(baseName, DataCenter.Instance.AmLoadCases.Where(c => c != LoadCase.ConnectedLoadCase).Select(selector));
                    }

                    PreProject.Instance.NeedToSave = true;
                    SendUndoSaved(this);
                    viewModel.LoadCase.ValidateAllAndUpdateHasProperties();
                    // A finished edit starts a new history branch, so any redo entries are
                    // dropped.
                    UndoRedo.Instance.ClearRedo();
                    ScriptManager.Instance.ScriptHistory.EndBatchScript();
                }
                else
                {
                    UndoAfterCancel(Stamp);
                    // The case is looked up again by id after the undo, rather than by the local
                    // reference, before it is revalidated.
                    DataCenter.Instance.AmLoadCases[id].ValidateAllAndUpdateHasProperties();
                    ScriptManager.Instance.ScriptHistory.CancelBatchScript();
                }

                ActiveState.EditedEntity = null;
            }
        }
        private void processScriptParams(Tuple<AmLoadCase, PropertyInfo, object> paramSet)
        {
            AmLoadCase amLc = paramSet.Item1;
            PropertyInfo paramProperty = paramSet.Item2;
            object paramValue = paramSet.Item3;

            // The script is built before the value is applied, so it records the requested value.
            string script = ToScript(paramSet);
            object originalValue = paramProperty.GetValue(amLc);
            DataCenter.Instance.AmLoadCases.Save(amLc, ActiveState.StampOfScriptExecuteCommand, false);
            paramProperty.SetValue(amLc, paramValue);
            // Only a real change is recorded. Setting a property to its current value adds no
            // script and touches no connected case.
            if (!Equals(paramProperty.GetValue(amLc), originalValue))
            {
                ScriptManager.Instance.ScriptHistory.AddScript(script);

                //LoadCase type must be tracked before editng to correctly update ConnectedLoadCase
                if (originalValue is LoadType oldType)
                {
                    if (oldType == LoadType.ManualTemperatureWithHeating && amLc.LoadType != LoadType.ManualTemperatureWithHeating)//stopped being a heating superposition load
                    {
                        DataCenter.Instance.AmLoadCases.Remove(amLc.ConnectedLoadCase.Id, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
                        amLc.SetConnectedLoadCase(null, ActiveState.StampOfScriptExecuteCommand);
                    }
                    else if (oldType != LoadType.ManualTemperatureWithHeating && amLc.LoadType == LoadType.ManualTemperatureWithHeating)//got new heating superpositions laod
                    {
                        AmLoadCase connectedLoadCase = new AmLoadCase(LoadType.HeatingTemperature, amLc);
                        // Undo data is recorded only when the script runs under a script-execute
                        // stamp.
                        DataCenter.Instance.AmLoadCases.Add(connectedLoadCase, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
                    }
                    else if (amLc.LoadType == LoadType.ManualTemperatureWithHeating)//still a heating superposition laod
                    {
                        // Unlike the dialog path, the script path renames the connected case as
                        // the parent name plus the heating type name, without a uniqueness check.
                        amLc.ConnectedLoadCase.Name = $"{amLc.Name} {LoadType.HeatingTemperature.GetName()}";
                    }
                }
            }
        }
    }
}
