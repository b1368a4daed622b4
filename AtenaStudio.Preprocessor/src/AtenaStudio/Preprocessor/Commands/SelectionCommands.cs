/*
 * Provides three singleton commands that copy, create and edit analytic-model selections stored in
 * DataCenter.Instance.AmSelections, each undoable and scriptable. Each DoExecute branches on the
 * parameter's type. One branch is an interactive path (a list of entities, null, or an int id),
 * and the other replays the tuple that the command's own TryParseScript builds from script
 * arguments. ToScript turns such a tuple or selection into a line for ScriptManager's history. The
 * interactive paths bracket their work with BeginBatchScript and then EndBatchScript on success or
 * CancelBatchScript on cancel. Undo and Redo hand the command stamp to UndoAndLink or RedoAndLink
 * over the collections each command touches, and an accepted create dialog is followed by
 * SelectionToGeometryAssignCommand on the new selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Commands
{
    #region SelectionsCopyCommand

    /// <summary>
    /// Duplicates existing selections under new names, either for a list of entities picked in the
    /// interface or for one name pair parsed from a script.
    /// </summary>
    public sealed class SelectionsCopyCommand : UndoableCommand, IScriptable
    {
        #region Init

        /// <summary>
        /// The single shared instance, built once by the static constructor; the private
        /// constructor keeps other code from creating more.
        /// </summary>
        private static readonly SelectionsCopyCommand _instance;

        static SelectionsCopyCommand()
        {
            _instance = new SelectionsCopyCommand();
        }

        public static SelectionsCopyCommand Instance => _instance;

        private SelectionsCopyCommand() : base("Selection(s) copied")
        { }
        #endregion Init

        #region Overrides

        /// <summary>
        /// Accepts a List of IProjectEntity from the interface or the Tuple of old and new name
        /// returned by TryParseScript; any other parameter throws NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is List<IProjectEntity> entities)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                foreach (IProjectEntity entity in entities.Cast<IProjectEntity>())
                {
                    // Each entity is looked up in AmSelections by its Id, so every entity in the
                    // list must be a selection already stored there.
                    AmSelection oldSelection = DataCenter.Instance.AmSelections[entity.Id];
                    // The new name starts from the display name of the selection type and is
                    // passed to NamesHelper with the names already in use, including copies added
                    // earlier in this loop.
                    string newName = NamesHelper.GetSuitableName(oldSelection.SelectionType.GetDisplayName(), DataCenter.Instance.AmSelections.Select(s => s.Name));

                    AmSelection newSelection = oldSelection.CreateClone(CloneTypes.WithoutLinks);
                    // The name is set before validation so ValidateAllAndUpdateHasProperties works
                    // on the final name.
                    newSelection.Name = newName;
                    newSelection.ValidateAllAndUpdateHasProperties();

                    // The script stores both old and new names, so a replay recreates the copy
                    // under the same name instead of generating one again.
                    string script = ToScript(new Tuple<string, string>(oldSelection.Name, newSelection.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The addition is recorded under this command's Stamp, which keeps every copy
                    // in the loop under one stamp.
                    _ = DataCenter.Instance.AmSelections.Add(newSelection, true, Stamp);
                }
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // One undo entry is announced after the loop, matching the single script batch
                // that was just closed.
                SendUndoAdded(_instance);
            }
            else if (parameter is Tuple<string, string> namesTuple)
            {
                string oldName = namesTuple.Item1;
                string newName = namesTuple.Item2;

                // Script path; TryParseScript has already confirmed through FindHelper that a
                // selection with this old name exists.
                AmSelection oldSelection = DataCenter.Instance.AmSelections.FirstOrDefault(m => (m.Name == oldName));
                AmSelection newSelection = oldSelection.CreateClone(CloneTypes.WithoutLinks);
                // The new name is used as given; TryParseScript has already rejected a name held
                // by another selection or filled in a generated one.
                newSelection.Name = newName;

                string script = ToScript(new Tuple<string, string>(oldSelection.Name, newSelection.Name));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                //add new Selection to datacenter without adding command to active history
                _ = DataCenter.Instance.AmSelections.Add(newSelection, (ActiveState.StampOfScriptExecuteCommand != null), ActiveState.StampOfScriptExecuteCommand);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo and Redo pass only AmSelections to the linking helpers, because a copy adds a
            // selection and touches no other collection.
            UndoAndLink(stamp, DataCenter.Instance.AmSelections);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmSelections);
        }
        #endregion Overrides

        #region Script

        /// <summary>
        /// Writes a call of this command with two labelled arguments, name and newName; for
        /// example, old name Sel1 and new name Sel2 yield the arguments Sel1 and Sel2 under those
        /// labels.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string> clonedSelection)
            {
                string selectionString = ConvertHelper.ToStringSeparatedByComma(new object[] { clonedSelection.Item1, clonedSelection.Item2 }, new[] { "name", "newName" });

                return ScriptManager.CreateScript(GetType().Name, selectionString);
            }

            //should never get here
            throw new NotImplementedException();
        }

        /// <summary>
        /// Requires exactly two arguments: the name of an existing selection and the new name or
        /// null; it returns false for any other count, an unknown source name or a new name already
        /// in use.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {
                string nameString = args[0].ToString();
                if (!FindHelper.TryFindEntity(nameString, DataCenter.Instance.AmSelections, out AmSelection selection))
                {
                    return false;
                }

                string newName;
                if (args[1] != null)
                {
                    newName = args[1].ToString();

                    var sm = DataCenter.Instance.AmSelections.FirstOrDefault(m => (m.Name == newName));
                    if (sm != null)
                    {
                        // A clash with another selection is reported with that selection's id
                        // before the parse fails.
                        RegularMessages.ErrorNameAlreadyExists(newName, sm.Id);
                        return false;
                    }
                }
                else
                {
                    // A null new name is replaced by a name based on Analysis.Selections, not on
                    // the selection type as in the interactive path.
                    newName = NamesHelper.GetSuitableName(Analysis.Selections, DataCenter.Instance.AmSelections.Select(m => m.Name));
                }
                result = new Tuple<string, string>(nameString, newName);
                return true;
            }
            return false;
        }
        #endregion Script
    }
    #endregion SelectionsCopyCommand

    #region SelectionsCreateCommand

    /// <summary>
    /// Creates a selection, either interactively through the selection dialog or directly from a
    /// type and name parsed from a script.
    /// </summary>
    public sealed class SelectionCreateCommand : UndoableCommand, IScriptable
    {
        #region Init

        private static readonly SelectionCreateCommand _instance;

        static SelectionCreateCommand()
        {
            _instance = new SelectionCreateCommand();
        }

        public static SelectionCreateCommand Instance => _instance;

        private SelectionCreateCommand() : base("Create selection")
        { }
        #endregion Init

        #region Fields
        /// <summary>
        /// The dialog view model of the current run, kept so EndCommand can check its result after
        /// DoExecute returns.
        /// </summary>
        private AmSelectionViewModel _viewModel;

        #endregion Fields
        #region Overrides

        protected override void DoExecute(object parameter)
        {
            // Cleared on every run so the script path, which never sets it, cannot make EndCommand
            // act on an earlier dialog.
            _viewModel = null;
            if (parameter == null)
            {
                createNewSelection();
            }
            else if (parameter is Tuple<AmSelectionType, string> tuple)
            {
                addSelection(tuple);
            }
            else
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Disabled while geometry assignment is the active interactive command, since an accepted
        /// create starts that command again.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return ActiveState.ActiveInteractiveCommand != SelectionToGeometryAssignCommand.Instance &&
                   base.CanExecute(parameter);
        }

        /// <summary>
        /// After the base cleanup, an accepted dialog hands the new selection to
        /// SelectionToGeometryAssignCommand; a cancelled dialog or a script run leaves _viewModel
        /// unset or unaccepted, so nothing follows.
        /// </summary>
        protected override void EndCommand()
        {
            base.EndCommand();
            if ((_viewModel != null) && _viewModel.DialogResult.GetValueOrDefault())
            {
                SelectionToGeometryAssignCommand.Instance.Execute(_viewModel.Selection);
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmSelections);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmSelections);
        }
        #endregion Overrides

        #region Script

        public string ToScript(object parameter)
        {
            if (parameter is AmSelection selection)
            {
                // Records the selection type and name, the same two values TryParseScript reads
                // back.
                string commandString = ConvertHelper.ToStringSeparatedByComma(new object[] { selection.SelectionType, selection.Name }, new[] { "selectionType", "name" });

                return ScriptManager.CreateScript(GetType().Name, commandString);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// Expects exactly two arguments: a text that ParserHelper can parse as an AmSelectionType,
        /// and the name, which is taken as it is.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {
                if (!ParserHelper.TryParse(args[0].ToString(), out AmSelectionType selectionType))
                {
                    return false;
                }

                string name = args[1].ToString();
                result = new Tuple<AmSelectionType, string>(selectionType, name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Script path: builds a bare selection of the given type and name and adds it straight to
        /// the collection.
        /// </summary>
        private void addSelection(Tuple<AmSelectionType, string> selectionTuple)
        {
            var selectionType = selectionTuple.Item1;
            var name = selectionTuple.Item2;

            var newSelection = new AmSelection(selectionType);
            newSelection.Name = name;
            // The addition is tied to the stamp of the running script command when there is one;
            // otherwise the stamp is null and the flag is false.
            bool isScript = ActiveState.StampOfScriptExecuteCommand != null;
            _ = DataCenter.Instance.AmSelections.Add(newSelection, isScript, ActiveState.StampOfScriptExecuteCommand);

            string script = ToScript(newSelection);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// Interactive path: the create line goes into the batch before the dialog opens, so it
        /// comes ahead of anything added to the same batch while the dialog is shown.
        /// </summary>
        private void createNewSelection()
        {
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();

            _viewModel = new AmSelectionViewModel();
            string script = ToScript(_viewModel.Model);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            // The modal dialog fills _viewModel; only an accepted result adds the selection,
            // raises the undo entry and commits the batch.
            PreWindowManager.Instance.ShowDialog(DialogTypes.Selection, true, _viewModel);

            if (_viewModel.DialogResult.GetValueOrDefault())
            {
                // The selection taken from the view model after the dialog, not the Model used for
                // the script line, is what gets stored.
                _ = DataCenter.Instance.AmSelections.Add(_viewModel.Selection, true, Stamp);
                _viewModel.Selection.ValidateAllAndUpdateHasProperties();

                SendUndoAdded(this);

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
            }
            else
            {
                // Cancelling throws away the whole batch, including the create line recorded
                // before the dialog.
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }

        #endregion Script
    }
    #endregion SelectionsCreateCommand

    #region SelectionsEditCommand

    /// <summary>
    /// Edits an existing selection either through the dialog, by id, or by setting one named
    /// property from a script.
    /// </summary>
    public sealed class SelectionEditCommand : UndoableCommand, IScriptable
    {
        #region Init

        private static readonly SelectionEditCommand _instance;

        static SelectionEditCommand()
        {
            _instance = new SelectionEditCommand();
        }

        public static SelectionEditCommand Instance => _instance;

        private SelectionEditCommand() : base("Edit selection")
        { }
        #endregion Init

        #region Overrides

        /// <summary>
        /// An int is the id of the selection to open in the dialog; a Tuple of selection,
        /// PropertyInfo and value comes from TryParseScript.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is int id)
            {
                editExistingSelection(id);
            }
            else if (parameter is Tuple<AmSelection, PropertyInfo, object> paramSet)
            {
                processScriptParams(paramSet);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // The geometry is relinked to the restored selection, whose name supports and the INP
            // selection blocks read from it.
            UndoAndLink(stamp, DataCenter.Instance.AmSelections, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmSelections, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids);
        }
        #endregion Overrides

        #region Script
        /// <summary>
        /// Accepts the property as a name or as a PropertyInfo; a name is first resolved by
        /// reflection on the selection's runtime type, so both forms yield the same script line.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmSelection, string, object> tuple)
            {
                var selection = tuple.Item1;
                var paramterName = tuple.Item2;
                var tupleValue = tuple.Item3;
                var parameterInfo = selection.GetType().GetProperty(paramterName);

                parameter = new Tuple<AmSelection, PropertyInfo, object>(selection, parameterInfo, tupleValue);
            }

            if (parameter is Tuple<AmSelection, PropertyInfo, object> paramSet)
            {
                string parameterName = paramSet.Item2.Name;

                object value = paramSet.Item3;
                bool encloseInQuotes = false;

                //convert value to the correct string format
                if (parameterName == nameof(AmSelection.Description))
                {
                    value = ScriptHelper.StringToSafeStringConvert(value.ToString());
                }
                else if (parameterName == nameof(AmSelection.SelectedElementTypes))
                {
                    // Element types are written as their names sorted by name and placed in
                    // quotes, so the same set always gives the same text whatever its order; an
                    // empty or non-matching value is written as null.
                    if (value is ObservableCollection<ElementType> selectedElementTypes && selectedElementTypes.Count > 0)
                    {
                        var names = selectedElementTypes.OrderBy(e => e.Name).Select(e => e.Name).ToArray();

                        value = ConvertHelper.ToStringSeparatedByComma(names);
                        encloseInQuotes = true;
                    }
                    else
                    {
                        value = null;
                    }
                }

                // Produces three labelled arguments, name, parameter and value, and only the value
                // may be quoted; a null value stays null instead of being converted.
                string commandString = ConvertHelper.ToStringSeparatedByComma(new object[]
                                                                              {
                                                                                  paramSet.Item1.Name,
                                                                                  paramSet.Item2.Name,
                                                                                  value != null ? value.ToInvariantString() : value
                                                                              },
                                                                              new[] { "name", "parameter", "value" },
                                                                              new[] { false, false, encloseInQuotes });

                return ScriptManager.CreateScript(GetType().Name, commandString);
            }

            //should never get here
            throw new NotImplementedException();
        }

        /// <summary>
        /// Expects exactly three arguments: a selection name, a property name found by reflection,
        /// and a value converted to that property's type; failing any step returns false, and an
        /// unknown property is reported first.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 3)
            {
                int index = 0;

                if (!FindHelper.TryFindEntity(args[index].ToString(), DataCenter.Instance.AmSelections,
                                              out AmSelection selection))
                {
                    return false;
                }

                index++;
                string parameterName = args[index].ToString();
                var propInfo = selection.GetType().GetProperty(parameterName);

                if (propInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty(selection.Name, parameterName);
                    return false;
                }

                index++;
                object value = args[index];
                object parameter = null;
                if (parameterName == nameof(AmSelection.SelectedElementTypes))
                {
                    // A null value means no element types, mirroring ToScript, which writes null
                    // for an empty set.
                    if (value == null)
                    {
                        parameter = new ObservableCollection<ElementType>();
                    }
                    else
                    {
                        //check if we are dealing with enumerable type
                        if (!ConvertHelper.TryIronPythonListToStandardArray(value, out object[] valueArr))
                        {
                            return false;
                        }

                        //convert them back to element type name values
                        if (!ParserHelper.TryParseArray(valueArr, out string[] selectedElementTypesNames))
                        {
                            return false;
                        }

                        //finally convert to element types objects
                        if (!FindHelper.TryFindEntities(selectedElementTypesNames, DataCenter.Instance.ElementTypes,
                                                        out List<ElementType> selectedElementTypeList))
                        {
                            return false;
                        }


                        parameter = new ObservableCollection<ElementType>(selectedElementTypeList);
                    }
                }
                else
                {
                    // Every other property is parsed from the invariant string of the value into
                    // the property's own type.
                    if (!ParserHelper.TryParse(value.ToInvariantString(), propInfo.PropertyType, out parameter))
                    {
                        return false;
                    }
                }

                result = new Tuple<AmSelection, PropertyInfo, object>(selection, propInfo, parameter);
                return true;
            }

            return false;
        }
        #endregion Script

        #region Private methods
        /// <summary>
        /// Edit Selection via dialog
        /// </summary>
        /// <param name="id"></param>
        private void editExistingSelection(int id)
        {
            // Nothing happens when no selection has this id; the helper takes care of any message.
            if (FindHelper.TryFindEntity(id, DataCenter.Instance.AmSelections, out AmSelection selection, MessageDisplayType.MLCenter, false))
            {
                // The memento is saved under this command's stamp before the dialog changes
                // anything, so a cancel can roll the selection back.
                DataCenter.Instance.AmSelections.Save(selection, Stamp, false);   //copy memento

                ScriptManager.Instance.ScriptHistory.BeginBatchScript();

                // EditedEntity points at the selection only while its dialog is open and is
                // cleared afterwards on both outcomes.
                ActiveState.EditedEntity = selection;
                var viewModel = new AmSelectionViewModel(selection);
                PreWindowManager.Instance.ShowDialog(DialogTypes.Selection, true, viewModel);

                if (viewModel.DialogResult.GetValueOrDefault())
                {
                    // On accept, the undo entry is raised and the redo stack is cleared, because
                    // this edit now heads the history.
                    SendUndoSaved(this);
                    PreProject.Instance.NeedToSave = true;

                    UndoRedo.Instance.ClearRedo();
                    viewModel.Selection.ValidateAllAndUpdateHasProperties();
                    ScriptManager.Instance.ScriptHistory.EndBatchScript();
                }
                else
                {
                    // On cancel, the saved memento is restored through the stamp, the entry stored
                    // under the id is revalidated, and the batch of scripted edits is dropped.
                    UndoAfterCancel(Stamp);

                    DataCenter.Instance.AmSelections[id].ValidateAllAndUpdateHasProperties();
                    ScriptManager.Instance.ScriptHistory.CancelBatchScript();
                }

                ActiveState.EditedEntity = null;
            }
        }

        /// <summary>
        /// Edit Selection via scripting
        /// </summary>
        /// <param name="paramSet"></param>
        private void processScriptParams(Tuple<AmSelection, PropertyInfo, object> paramSet)
        {
            var selection = paramSet.Item1;
            var info = paramSet.Item2;
            var value = paramSet.Item3;

            // A memento is saved only while a script command is running, so its stamp can undo
            // this edit.
            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.AmSelections.Save(selection, ActiveState.StampOfScriptExecuteCommand);
            }

            // The script line is built from the new value before it is applied.
            string script = ToScript(paramSet);

            object oldValue = info.GetValue(selection);
            info.SetValue(selection, value);
            // The line enters the history only when the value read back after setting it does not
            // compare equal by reference to the old one.
            if (info.GetValue(selection) != oldValue)
            {
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
        }
        #endregion Private methods
    }
    #endregion SelectionsEditCommand
}
