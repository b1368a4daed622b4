/*
 * Edits finite-element mesh parameter sets in two ways: through a modal dialog, or by setting one
 * property from a script. DoExecute routes by parameter shape. An entity or an (id, kind) pair
 * goes to the dialog path. A (set, property, value) triple, which TryParseScript builds from
 * script arguments and ToScript turns back into script text, goes to processScriptParams. Both
 * paths save the entity's state under a command stamp before changing it, and Undo and Redo
 * restore from such stamps across the linked data collections. The dialog path keeps its kind and
 * view model in fields of the single shared instance, and it wraps the dialog in a script batch
 * that is ended on OK and cancelled on Cancel.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class FEMeshParamsEditCommand : UndoableCommand, IScriptable
    {
        #region Static Fields

        /// <summary>
        /// The single instance is created by the static constructor; the constructor is private, so
        /// Instance is the only way to reach the command.
        /// </summary>
        private static readonly FEMeshParamsEditCommand _instance;

        #endregion

        static FEMeshParamsEditCommand()
        {
            _instance = new FEMeshParamsEditCommand();
        }

        #region Fields

        /// <summary>
        /// Kind of parameter set handled by the dialog edit in progress; it is overwritten by each
        /// dialog edit.
        /// </summary>
        private FEMeshParamsType _feMeshParamsType;

        /// <summary>
        /// View model of the open dialog; its DialogResult decides between keeping and undoing the
        /// edit.
        /// </summary>
        private PreDialogViewModel _viewModel;
            
        #endregion

        #region Properties

        public static FEMeshParamsEditCommand Instance
        {
            get { return _instance; }
        }

        #endregion

        #region Constructors

        private FEMeshParamsEditCommand()
            : base("Edit fe mesh params")
        {
        }

        #endregion

        /// <summary>
        /// Any other parameter shape, including null, matches no branch and does nothing.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<int, FEMeshParamsType>)
            {
                editExistingFEMeshTypeParams(parameter as Tuple<int, FEMeshParamsType>);
            }
            else if(parameter is Tuple<FEMeshParams, PropertyInfo, object>)
            {
                processScriptParams(parameter as Tuple<FEMeshParams, PropertyInfo, object>);
            }
            else if(parameter is FEMeshParams)
            {
                // A bare entity is reduced to its Id and kind so that it goes through the same
                // lookup as the pair form.
                editExistingFEMeshTypeParams(parameter as FEMeshParams);
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Restores the state saved under the stamp across all the collections passed here,
            // then forces a redraw so the viewports show the restored values.
            UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, 
            DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d,
            DataCenter.Instance.AmMonitors, DataCenter.Instance.AmConditions, DataCenter.Instance.AmSelections, DataCenter.Instance.AmLoadCases,
            DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.ElementTypes, DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }

        public override void Redo(CommandStamp stamp)
        {
            // Mirrors Undo over the same collections, so each stamp is reapplied to exactly the
            // collections it was restored from.
            RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves,
            DataCenter.Instance.GmSurfaces, DataCenter.Instance.GmSolids, DataCenter.Instance.GmInterfaces2d, DataCenter.Instance.GmInterfaces3d,
            DataCenter.Instance.AmMonitors, DataCenter.Instance.AmConditions, DataCenter.Instance.AmSelections, DataCenter.Instance.AmLoadCases,
            DataCenter.Instance.FEMeshAdvancedParams, DataCenter.Instance.FEMeshExtrusionParams, DataCenter.Instance.FEMeshTypeParams, DataCenter.Instance.FEMeshSizeParams, DataCenter.Instance.ElementTypes, DataCenter.Instance.Layers);
            RaiseForceToRedraw(null);
        }

        public string ToScript(object parameter)
        {
            // A property given by name is first resolved through reflection on the entity's
            // runtime type, so both tuple shapes produce the same script text.
            if (parameter is Tuple<FEMeshParams, string, object>)
            { 
                var param = parameter as Tuple<FEMeshParams, string, object>;
                FEMeshParams feMeshParams = param.Item1;
                string propInfoName = param.Item2;
                object value = param.Item3;
                var propInfo = feMeshParams.GetType().GetProperty(propInfoName);
                parameter = new Tuple<FEMeshParams, PropertyInfo, object>(feMeshParams, propInfo ,value);
            }
            if (parameter is Tuple<FEMeshParams, PropertyInfo, object>)
            {
                var paramSet = parameter as Tuple<FEMeshParams, PropertyInfo, object>;

                // The value is written invariantly, and TryParseScript parses it back against
                // the property type, so the two must stay symmetric.
                string structure = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        paramSet.Item1.Name,
                        paramSet.Item2.Name,
                        paramSet.Item3.ToInvariantString()
                    },
                    new[]
                    {
                        "name",
                        "parameter",
                        "value"
                    });

                // The script is named after this class, and its fields come in the order name,
                // parameter, value, which is the order TryParseScript reads its arguments in.
                return ScriptManager.CreateScript(this.GetType().Name, structure);
            }
            // Any other parameter shape produces no script.
            return null;
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly three arguments are accepted; any other count fails without a message.
            if (args.Length == 3)
            {
                int i = 0;
                // The first argument is matched by its string form against all mesh parameter
                // sets; an unknown name is reported to the message center and fails the parse.
                if (!FindHelper.TryFindEntity(args[i].ToString(), DataCenter.Instance.FEMeshParams, out var param, MessageDisplayType.MLCenter)) return false;
                i++;

                string propInfoName = args[i].ToString();
                // The lookup uses the entity's runtime type, so properties declared only on the
                // specific subclass are accepted.
                var propInfo = param.GetType().GetProperty(propInfoName);
                if (propInfo == null)
                {
                    RegularMessages.ErrorNotFoundProperty(param.Name, propInfoName, MessageDisplayType.MLCenter);
                    return false;
                }
                i++;

                // The value text is parsed invariantly into the property's own type; text that
                // does not parse fails the parse and leaves result null.
                if (!(ParserHelper.TryParse(args[i].ToInvariantString(), propInfo.PropertyType, out object value, MessageDisplayType.MLCenter, true))) return false;
                // This tuple shape is the one DoExecute sends to processScriptParams.
                result = new Tuple<FEMeshParams, PropertyInfo, object>(param, propInfo, value);

                return true;
            }
            return false;
        }

        private void editExistingFEMeshTypeParams(FEMeshParams parameter)
        {
            var tuple = new Tuple<int, FEMeshParamsType>(parameter.Id, parameter.FEMeshParamsType);
            editExistingFEMeshTypeParams(tuple);
        }

        /// <summary>
        /// Finds the entity by id in the collection for its kind, saves its state under Stamp, and
        /// opens the matching modal dialog. OK keeps the edit and Cancel rolls it back.
        /// </summary>
        private void editExistingFEMeshTypeParams(Tuple<int, FEMeshParamsType> tuple)
        {
            var id = tuple.Item1;
            _feMeshParamsType = tuple.Item2;

            FEMeshParams feMeshParams = null;
            // Each branch searches only the collection of the matching kind. The found entity is
            // saved under this command's Stamp before the dialog can change it, and that saved
            // state is what Cancel and Undo restore.
            if (_feMeshParamsType == FEMeshParamsType.Size && FindHelper.TryFindEntity(id, DataCenter.Instance.FEMeshSizeParams, out feMeshParams, MessageDisplayType.MLCenter, false))
            {
                DataCenter.Instance.FEMeshSizeParams.Save(feMeshParams as FEMeshSizeParams, Stamp);
            }
            else if (_feMeshParamsType == FEMeshParamsType.Type && FindHelper.TryFindEntity(id, DataCenter.Instance.FEMeshTypeParams, out feMeshParams, MessageDisplayType.MLCenter, false))
            {
                DataCenter.Instance.FEMeshTypeParams.Save(feMeshParams as FEMeshTypeParams, Stamp);
            }
            else if (_feMeshParamsType == FEMeshParamsType.Advanced && FindHelper.TryFindEntity(id, DataCenter.Instance.FEMeshAdvancedParams, out feMeshParams, MessageDisplayType.MLCenter, false))
            {
                DataCenter.Instance.FEMeshAdvancedParams.Save(feMeshParams as FEMeshAdvancedParams, Stamp);
            }
            else if (_feMeshParamsType == FEMeshParamsType.Extrusion && FindHelper.TryFindEntity(id, DataCenter.Instance.FEMeshExtrusionParams, out feMeshParams, MessageDisplayType.MLCenter, false))
            {
                DataCenter.Instance.FEMeshExtrusionParams.Save(feMeshParams as FEMeshExtrusionParams, Stamp);
            }
            // The dialog opens only if one of the lookups produced an entity.
            if (feMeshParams != null)
            {
                // The batch opened here is always closed below, by EndBatchScript on OK or by
                // CancelBatchScript on Cancel.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                // The entity is marked as edited only while the dialog is open; it is cleared
                // after either outcome.
                ActiveState.EditedEntity = feMeshParams;
                _viewModel = FEMeshParamsViewModel.GetViewModel(_feMeshParamsType, feMeshParams);
                if (_feMeshParamsType == FEMeshParamsType.Size)
                {
                    PreWindowManager.Instance.ShowDialog(DialogTypes.FEMeshSizeParams, isModal: true, viewModel: _viewModel);
                }
                else if (_feMeshParamsType == FEMeshParamsType.Type)
                {
                    PreWindowManager.Instance.ShowDialog(DialogTypes.FEMeshTypeParams, isModal: true, viewModel: _viewModel);
                }
                else if (_feMeshParamsType == FEMeshParamsType.Advanced)
                {
                    PreWindowManager.Instance.ShowDialog(DialogTypes.FEMeshAdvancedParams, isModal: true, viewModel: _viewModel);
                }
                else
                {
                    PreWindowManager.Instance.ShowDialog(DialogTypes.FEMeshExtrusionParams, isModal: true, viewModel: _viewModel);
                }
                // A null DialogResult counts as a cancel.
                if (_viewModel.DialogResult.GetValueOrDefault())
                {
                    (_viewModel as FEMeshParamsViewModel).Model.ValidateAllAndUpdateHasProperties();
                    // Only a confirmed edit is revalidated and passed to SendUndoSaved. The redo
                    // history is then cleared, because redo steps recorded before this new edit no
                    // longer follow from it.
                    SendUndoSaved(this);
                    
                    PreProject.Instance.NeedToSave = true;
                    UndoRedo.Instance.ClearRedo();
                    ScriptManager.Instance.ScriptHistory.EndBatchScript();
                }
                else
                {
                    // Restores the state saved under Stamp, then revalidates the entity re-read by
                    // id from its collection.
                    UndoAfterCancel(Stamp);
                    switch (_feMeshParamsType)
                    {
                        case FEMeshParamsType.Size:
                            DataCenter.Instance.FEMeshSizeParams[id].ValidateAllAndUpdateHasProperties();
                            break;
                        case FEMeshParamsType.Type:
                            DataCenter.Instance.FEMeshTypeParams[id].ValidateAllAndUpdateHasProperties();
                            break;
                        case FEMeshParamsType.Advanced:
                            DataCenter.Instance.FEMeshAdvancedParams[id].ValidateAllAndUpdateHasProperties();
                            break;
                        case FEMeshParamsType.Extrusion:
                            DataCenter.Instance.FEMeshExtrusionParams[id].ValidateAllAndUpdateHasProperties();
                            break;
                        default:
                            break;
                    }
                    ScriptManager.Instance.ScriptHistory.CancelBatchScript();
                }
                ActiveState.EditedEntity = null;
                RaiseForceToRedraw(null);                
            }            
        }

        /// <summary>
        /// Applies one property change from a script, and records a script entry only if the value
        /// actually changed.
        /// </summary>
        private void processScriptParams(Tuple<FEMeshParams, PropertyInfo, object> paramSet)
        {
            var feMeshParams = paramSet.Item1;
            var info = paramSet.Item2;
            object value = paramSet.Item3;

            // During a script run, the entity's prior state is saved under that run's stamp so
            // that undoing the run restores it. Outside a run, no state is saved here.
            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Size)
                {
                    DataCenter.Instance.FEMeshSizeParams.Save(feMeshParams as FEMeshSizeParams, ActiveState.StampOfScriptExecuteCommand);
                }
                else if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Type)
                {
                    DataCenter.Instance.FEMeshTypeParams.Save(feMeshParams as FEMeshTypeParams, ActiveState.StampOfScriptExecuteCommand);
                }
                else if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Advanced)
                {
                    DataCenter.Instance.FEMeshAdvancedParams.Save(feMeshParams as FEMeshAdvancedParams, ActiveState.StampOfScriptExecuteCommand);
                }
                else if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Extrusion)
                {
                    DataCenter.Instance.FEMeshExtrusionParams.Save(feMeshParams as FEMeshExtrusionParams, ActiveState.StampOfScriptExecuteCommand);
                }
            }
            
            // The script text is built before the property is set, from the requested value.
            var scriptForSave = ToScript(paramSet);

            object oldValue = info.GetValue(feMeshParams);

            info.SetValue(feMeshParams, value);
            // Equals also handles null values. For example, setting a property to 0.5 when it
            // already holds 0.5 adds no history entry.
            if(!Equals(info.GetValue(feMeshParams), oldValue))
            {
                ScriptManager.Instance.ScriptHistory.AddScript(scriptForSave, true, true);
            }
        }
    }
}
