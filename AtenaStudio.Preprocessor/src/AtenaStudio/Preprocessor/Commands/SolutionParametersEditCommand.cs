/*
 * Changes a solution parameter set, either through the parameters dialog or one property at a time
 * from a script. An int is taken as the id of an existing set and opens the dialog. A tuple of
 * set, PropertyInfo and value comes from TryParseScript and is applied by reflection. ToScript
 * turns one property change into a script line holding the set name, property name and value. Undo
 * and Redo act on both the parameters and the tasks collections.
 */
using System;
using AtenaStudio.Preprocessor.Data.Storage;
using System.Reflection;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Scripting;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class SolutionParametersEditCommand : UndoableCommand, AtenaStudio.Preprocessor.Interfaces.IScriptable
    {
        private static readonly SolutionParametersEditCommand _instance;
        static SolutionParametersEditCommand()
        {
            _instance = new SolutionParametersEditCommand();
        }

        public static SolutionParametersEditCommand Instance
        {
            get { return _instance; }
        }

        private SolutionParametersEditCommand()
            : base("Edit solution parameters")
        { }

        /// <summary>
        /// An int opens the dialog and a PropertyInfo tuple applies a scripted change; any other
        /// type throws NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is int)
            {
                int id = (int)parameter;
                editExistingParameters(id);
            }
            else if (parameter is Tuple<AmParameters, PropertyInfo, object>)
            {
                Tuple<AmParameters, PropertyInfo, object> paramSet = parameter as Tuple<AmParameters, PropertyInfo, object>;
                processScriptParams(paramSet);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp,
                DataCenter.Instance.AmParameters,
                DataCenter.Instance.AmTasks);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp,
                DataCenter.Instance.AmParameters,
                DataCenter.Instance.AmTasks);
        }

        /// <summary>
        /// Takes the property either by name (string) or as a PropertyInfo. The string form is
        /// resolved with GetProperty and rewritten into the PropertyInfo form, so one branch builds
        /// the script. For example, (set "P1", "Description", "text") becomes (set, Description's
        /// PropertyInfo, "text") and is written with name=P1, parameter=Description and the
        /// converted value.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmParameters, string, object>) 
            {
                Tuple<AmParameters, string, object> converted = parameter as Tuple<AmParameters, string, object>;
                AmParameters parames = converted.Item1;
                string propName = converted.Item2;
                object value = converted.Item3;
                var prop = parames.GetType().GetProperty(propName);

                parameter = new Tuple<AmParameters, PropertyInfo, object>(parames, prop, value);
            }

            if (parameter is Tuple<AmParameters, PropertyInfo, object>)
            {
                Tuple<AmParameters, PropertyInfo, object> paramSet = parameter as Tuple<AmParameters, PropertyInfo, object>;
                string paramName = paramSet.Item2.Name;
                object value = paramSet.Item3;

                // Description is free text, so it passes through
                // ScriptHelper.StringToSafeStringConvert before it goes into the script; all other
                // values are written as they are.
                if (paramName == "Description")
                {
                    value = ScriptHelper.StringToSafeStringConvert(value.ToString());
                }

                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { paramSet.Item1.Name, paramSet.Item2.Name, value },
                    new string[] { "name", "parameter", "value" });

                return ScriptManager.CreateScript(
                    GetType().Name,
                    args);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Needs exactly three arguments, in order: set name, property name, value. It returns
        /// false at the first failure: a set name TryFindEntity cannot match, a property the set's
        /// type does not have (reported with both names), or a value ParserHelper cannot parse as
        /// the property's type. On success the tuple is ready for DoExecute.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 3)
            {
                int i = 0;
                AmParameters parames;
                if (!FindHelper.TryFindEntity(
                    args[i].ToString(),
                    DataCenter.Instance.AmParameters,
                    out parames))
                {
                    return false;
                }
                i++;

                string propName = args[i].ToString();
                var prop = parames.GetType().GetProperty(propName);
                if (prop == null)
                {
                    RegularMessages.ErrorNotFoundProperty(parames.Name, propName);
                    return false;
                }
                i++;

                object value;
                if (!ParserHelper.TryParse(args[i].ToInvariantString(), prop.PropertyType, out value))
                {
                    return false;
                }
                i++;

                result = new Tuple<AmParameters, PropertyInfo, object>(parames, prop, value);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Save records the current state under Stamp before the dialog opens, which is what lets
        /// UndoAfterCancel roll back a cancelled edit. An unknown id does nothing and shows
        /// nothing, since errorDisplay is None.
        /// </summary>
        private void editExistingParameters(int id)
        {
            AmParameters parameters;
            if (FindHelper.TryFindEntity(id, DataCenter.Instance.AmParameters, out parameters, errorDisplay: MessageDisplayType.None))
            {
                DataCenter.Instance.AmParameters.Save(parameters, Stamp);

                ScriptManager.Instance.ScriptHistory.BeginBatchScript();

                // EditedEntity stays set for as long as the dialog is open and is cleared after
                // either outcome.
                ActiveState.EditedEntity = parameters;

                AmParametersViewModel vm = new AmParametersViewModel(parameters);
                PreWindowManager.Instance.ShowDialog(DialogTypes.SolutionParameters, true, vm);

                if (vm.DialogResult.GetValueOrDefault())
                {
                    // On confirm, validation flags are recomputed, the save is registered as an
                    // undo step, the project is marked as needing a save, and the batch is
                    // committed.
                    parameters.ValidateAllAndUpdateHasProperties();

                    UndoableCommand editCommand = this;

                    SendUndoSaved(editCommand);

                    Settings.PreProject.Instance.NeedToSave = true;
                    // Once a new edit is made, steps that were undone earlier can no longer be
                    // redone in order, so the redo list is cleared.
                    UndoRedo.Instance.ClearRedo();

                    ScriptManager.Instance.ScriptHistory.EndBatchScript();
                }
                else
                {
                    // The saved state is restored first; the set is then read from the collection
                    // again by id, and validation is recomputed on that instance rather than on
                    // the old reference.
                    UndoAfterCancel(Stamp);
                    parameters = DataCenter.Instance.AmParameters[id];

                    parameters.ValidateAllAndUpdateHasProperties();

                    ScriptManager.Instance.ScriptHistory.CancelBatchScript();
                }
                ActiveState.EditedEntity = null;
            }
        }

        /// <summary>
        /// Applies one scripted property change by reflection. While a script-execute command runs,
        /// the set is saved under that command's stamp first, so the change is undone together with
        /// that command. The script is built before SetValue and added to the history only when the
        /// value read back differs from the earlier one.
        /// </summary>
        private void processScriptParams(Tuple<AmParameters, PropertyInfo, object> paramSet)
        {
            AmParameters parameters = paramSet.Item1;
            PropertyInfo property = paramSet.Item2;
            object value = paramSet.Item3;

            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.AmParameters.Save(parameters, ActiveState.StampOfScriptExecuteCommand);
            }

            string script = ToScript(paramSet);
            object prevValue = property.GetValue(parameters);
            property.SetValue(parameters, value);

            object curValue = property.GetValue(parameters);
            if (curValue != prevValue)
            {
                ScriptManager.Instance.ScriptHistory.AddScript(
                script);
            }
            
        }
    }
}
