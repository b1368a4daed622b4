/*
 * Edits an existing construction process, either through its dialog, given an integer id, or by
 * setting one property from a script. Property names are looked up first on the process, then on
 * its InternalConnections, then on its CommonProperties. ToScript, TryParseScript and
 * processScriptParams all use this order, so a name found on the process shadows the same name on
 * the nested objects. The dialog path saves the process under the command stamp before the dialog
 * opens, and on cancel it rolls back with UndoAfterCancel. The script path saves under the script
 * stamp, writes the value by reflection and records a script line.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Reflection;
using System.Windows.Forms;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ConstructionProcessEditCommand : UndoableCommand, IScriptable
    {
        private static readonly ConstructionProcessEditCommand _instance = new ConstructionProcessEditCommand();

        public static ConstructionProcessEditCommand Instance
        {
            get { return _instance; }
        }

        private ConstructionProcessEditCommand() : base("Edit construction process") { }

        protected override void DoExecute(object parameter)
        {
            // An int selects the dialog path and a property tuple selects the script path;
            // anything else throws.
            if (parameter is int p)
            {
                editExistingCP(p);
            }
            else if (parameter is Tuple<AmConstructionProcess, PropertyInfo, object> pi)
            {
                processScriptParams(parameter as Tuple<AmConstructionProcess, PropertyInfo, object>);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp, DataCenter.Instance.AmConstructionProcesses, DataCenter.Instance.AmTasks);
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.AmConstructionProcesses, DataCenter.Instance.AmTasks);
        }

        public String ToScript(Object parameter)
        {
            // The name-based form is converted to the PropertyInfo form by the same three-level
            // search; an unknown name returns an empty string instead of throwing.
            if (parameter is Tuple<AmConstructionProcess, string, object> p)
            {
                AmConstructionProcess constructionProcess = p.Item1;
                String parameterName = p.Item2;
                object value = p.Item3;

                PropertyInfo propertyInfo = constructionProcess.GetType().GetProperty(parameterName);
                if (propertyInfo == null)
                {
                    propertyInfo = constructionProcess.InternalConnections.GetType().GetProperty(parameterName);
                }
                if (propertyInfo == null)
                {
                    propertyInfo = constructionProcess.CommonProperties.GetType().GetProperty(parameterName);
                }
                if (propertyInfo == null)
                {
                    return String.Empty;
                }
                parameter = new Tuple<AmConstructionProcess, PropertyInfo, object>(constructionProcess, propertyInfo, value);
            }
            if (parameter is Tuple<AmConstructionProcess, PropertyInfo, object> pi)
            {
                PropertyInfo propertyInfo = pi.Item2;
                String parameterName = propertyInfo.Name;
                object value = pi.Item3;

                // Description goes through StringToSafeStringConvert, and TrajectoryPath has each
                // backslash doubled, e.g. C:\data\p.txt becomes C:\\data\\p.txt.
                if (parameterName == nameof(AmConstructionProcess.Description))
                {
                    value = ScriptHelper.StringToSafeStringConvert(value.ToString());
                }
                else if (parameterName == nameof(MacroElementCommonProperties.TrajectoryPath))
                {
                    value = value.ToString().Replace("\\", "\\\\");
                }

                // The recorded values are the process name, the resolved property name and the
                // value as invariant text.
                String mmmScriptParams = ConvertHelper.ToStringSeparatedByComma(new Object[] { pi.Item1.Name, pi.Item2.Name, value.ToInvariantString() }, new[] { "name", "parameter", "value" });
                return ScriptManager.CreateScript(GetType().Name, mmmScriptParams);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(Object[] args, out Object result)
        {
            result = null;
            // Exactly three arguments are expected: process name, property name and value.
            if (args.Length == 3)
            {
                int startIndex = 0;

                AmConstructionProcess cp;
                if (!FindHelper.TryFindEntity<AmConstructionProcess>(args[startIndex].ToString(), DataCenter.Instance.AmConstructionProcesses, out cp))
                    return false;
                startIndex++;

                String parameter = args[startIndex].ToString();
                // These lookups are case-sensitive, and the type of the first property found
                // decides how the value is parsed.
                PropertyInfo propertyInfo = cp.GetType().GetProperty(parameter);
                if (propertyInfo == null)
                {
                    propertyInfo = cp.InternalConnections.GetType().GetProperty(parameter);
                }
                if (propertyInfo == null)
                {
                    propertyInfo = cp.CommonProperties.GetType().GetProperty(parameter);
                }
                if (propertyInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty(cp.Name, parameter);
                    return false;
                }
                startIndex++;

                object value;
                // A value that cannot be parsed to the property's type fails the whole parse.
                if (!ParserHelper.TryParse(args[startIndex].ToInvariantString(), propertyInfo.PropertyType, out value))
                    return false;
                startIndex++;

                result = new Tuple<AmConstructionProcess, PropertyInfo, object>(cp, propertyInfo, value);
                return true;
            }
            return false;
        }

        private void editExistingCP(int id)
        {
            AmConstructionProcess constructionProcess;
            // If no process has this id, the command does nothing further.
            if (FindHelper.TryFindEntity<AmConstructionProcess>(id, DataCenter.Instance.AmConstructionProcesses, out constructionProcess, MessageDisplayType.MLCenter, false))
            {
                // The state is saved under this command's stamp before the dialog opens, so
                // UndoAfterCancel can restore it with the same stamp.
                DataCenter.Instance.AmConstructionProcesses.Save(constructionProcess, Stamp, false);

                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                AmConstructionProcessViewModel viewModel = new AmConstructionProcessViewModel(constructionProcess);
                // EditedEntity points at the process only while the dialog is open and is cleared
                // after either outcome.
                ActiveState.EditedEntity = constructionProcess;
                PreWindowManager.Instance.ShowDialog(DialogTypes.ConstructionProcess, true, viewModel);
                if (viewModel.DialogResult == true)
                {
                    PreProject.Instance.NeedToSave = true;
                    SendUndoSaved(this);


                    viewModel.ConstructionProcess.ValidateAllAndUpdateHasProperties();
                    // An accepted edit clears the redo stack.
                    UndoRedo.Instance.ClearRedo();
                    ScriptManager.Instance.ScriptHistory.EndBatchScript();
                }
                else
                {
                    UndoAfterCancel(Stamp);
                    // After the rollback, validation runs on the entry now stored under the id.
                    DataCenter.Instance.AmConstructionProcesses[id].ValidateAllAndUpdateHasProperties();
                    ScriptManager.Instance.ScriptHistory.CancelBatchScript();
                }
                ActiveState.EditedEntity = null;
            }
        }

        private void processScriptParams(Tuple<AmConstructionProcess, PropertyInfo, object> paramSet)
        {
            AmConstructionProcess targetObject = paramSet.Item1;
            PropertyInfo propertyInfo = paramSet.Item2;
            object value = paramSet.Item3;
            // The script text is built from the incoming tuple before the value is written.
            String mmmScript = ToScript(paramSet);

            object targetInstance = null;
            // The owner object is chosen in the same order as the lookups in ToScript and
            // TryParseScript, so the property is read and written on the object it was found on.
            if (typeof(AmConstructionProcess).GetProperty(propertyInfo.Name) != null)
            {
                targetInstance = targetObject;
            }
            else if (typeof(AmInternalConnections).GetProperty(propertyInfo.Name) != null)
            {
                targetInstance = targetObject.InternalConnections;
            }
            else if (typeof(MacroElementCommonProperties).GetProperty(propertyInfo.Name) != null)
            {
                targetInstance = targetObject.CommonProperties;
            }
            else
            {
                // A property found on none of the three types is logged as an error, and nothing
                // is saved or changed.
                MessageLoggingCenter.Instance.ErrorMessage($"Property {propertyInfo.Name} was not found during script execution");
                return;
            }

            // The old value is read before the save and the write so it can be compared with the
            // new one.
            object pTemp = propertyInfo.GetValue(targetInstance);

            // The process is saved under the script stamp before any change is made to it.
            DataCenter.Instance.AmConstructionProcesses.Save(targetObject, ActiveState.StampOfScriptExecuteCommand, false);

            propertyInfo.SetValue(targetInstance, value);
            if (propertyInfo.GetValue(targetInstance) != pTemp)
            {
                ScriptManager.Instance.ScriptHistory.AddScript(mmmScript, true, true);
            }
        }
    }
}
