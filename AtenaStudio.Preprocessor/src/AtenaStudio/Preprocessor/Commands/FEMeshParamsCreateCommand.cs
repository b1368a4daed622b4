/*
 * Adds one set of finite-element mesh parameters (size, type, advanced or extrusion) to the
 * matching collection in DataCenter, as a single shared undoable and scriptable command. DoExecute
 * routes on the parameter: a (GmObjectType, FEMeshParamsType) tuple builds a view model, shows a
 * modal dialog and adds the edited model only on confirmation, while a ready FEMeshParams object
 * is added directly with no dialog. Both paths record a script line from ToScript, whose name,
 * type and gmType fields sit in the same positions that TryParseScript reads back. Undo and Redo
 * pass all four collections to the base class and force a redraw. EndCommand clears the view model
 * and, after a confirmed dialog that allows it, chains into the geometry-assignment command.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Class FEMeshParamsCreateCommand.
    /// </summary>
    public sealed class FEMeshParamsCreateCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// The instance
        /// </summary>
        private static readonly FEMeshParamsCreateCommand _instance;

        /// <summary>
        /// The gm object type
        /// </summary>
        private GmObjectType _gmObjectType;

        /// <summary>
        /// The FE mesh type
        /// </summary>
        private FEMeshParamsType _feMeshParamsType;

        /// <summary>
        /// 視野模型
        /// </summary>
        private FEMeshParamsViewModel _viewModel;

        /// <summary>
        /// Initializes the <see cref="FEMeshParamsCreateCommand"/> class.
        /// </summary>
        static FEMeshParamsCreateCommand()
        {
            // The constructor is private, so this is the only instance; state in the fields below
            // is shared by every execution and is overwritten on each call.
            _instance = new FEMeshParamsCreateCommand();
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static FEMeshParamsCreateCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Prevents a default instance of the <see cref="FEMeshParamsCreateCommand"/> class from being created.
        /// </summary>
        private FEMeshParamsCreateCommand() : base(string.Empty)
        {
        }

        /// <summary>
        /// 執行指令
        /// </summary>
        /// <param name="parameter">parameter 可為 Tuple<GmObjectType, FEMeshParamsType> 或 FEMeshParams</param>
        protected override void DoExecute(object parameter)
        {
            // A null parameter fails both this cast and the is check below, so it ends in
            // NotImplementedException, as does any other parameter type.
            var tuple = parameter as Tuple<GmObjectType, FEMeshParamsType>;
            if (tuple != null)
            {
                CreateNewFEMeshParams(tuple);
            }
            else if (parameter is FEMeshParams)
            {
                AddFEMeshParams(parameter as FEMeshParams);
            }
            else throw new NotImplementedException();
        }

        protected override void EndCommand()
        {
            base.EndCommand();
            // Only the dialog path sets _viewModel, so a direct add from a FEMeshParams object
            // never chains into the assignment command.
            if (_viewModel != null)
            {
                // Chaining happens only when the dialog result is exactly true and the view model
                // says the model can be assigned to geometry; the new model is passed as the
                // assignment command's parameter.
                if ((_viewModel.DialogResult == true) && (_viewModel.CanAssignToGeometry == true))
                {
                    // 開啟 FEMeshParamsToGeometryAssignCommand
                    FEMeshParamsToGeometryAssignCommand.Instance.Execute(_viewModel.Model);
                }
            }

            _viewModel = null; // 結束了就歸零，UI才不會還抓著舊的view model
        }

        /// <summary>
        /// 指示此命令是否能夠由目前的所有狀態執行。
        /// </summary>
        /// <param name="parameter">指令可能會使用的參數</param>
        /// <returns><c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.</returns>
        public override bool CanExecute(object parameter)
        {
            // Blocked while the assignment command is the active interactive command, since
            // EndCommand of this command can launch that one.
            if (ActiveState.ActiveInteractiveCommand == FEMeshParamsToGeometryAssignCommand.Instance)
                return false;

            return base.CanExecute(parameter);
        }

        /// <summary>
        /// unde行動
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            // All four collections are passed because one stamp may have added to any of them,
            // depending on the parameter type.
            base.UndoAndLink(stamp,
                DataCenter.Instance.FEMeshSizeParams,
                DataCenter.Instance.FEMeshTypeParams,
                DataCenter.Instance.FEMeshAdvancedParams, 
                DataCenter.Instance.FEMeshExtrusionParams);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// redoe動作
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp,
                DataCenter.Instance.FEMeshSizeParams, 
                DataCenter.Instance.FEMeshTypeParams, 
                DataCenter.Instance.FEMeshAdvancedParams,
                DataCenter.Instance.FEMeshExtrusionParams);
            RaiseForceToRedraw(null);
        }

        /// <summary>
        /// 轉成script
        /// </summary>
        /// <returns>System.String.</returns>
        public string ToScript(object parameter)
        {
            // Only FEMeshParams objects can be turned into script; the tuple used for interactive
            // creation is not serializable here and throws.
            if (parameter is FEMeshParams)
            {
                var model = parameter as FEMeshParams;

                // Values and keys pair by position, so model.Name goes with "name",
                // FEMeshParamsType with "type" and TargetGmType with "gmType"; the order must
                // match the argument indexes in TryParseScript.
                string par = ConvertHelper.ToStringSeparatedByComma(
                               new object[] { 
                                   model.Name,
                                   model.FEMeshParamsType, 
                                   model.TargetGmType, 
                               },
                               new string[] { 
                                   "name", 
                                   "type", 
                                   "gmType", 
                               });
                // The class name is used as the script command name.
                return ScriptManager.CreateScript(GetType().Name, par);
            }
            throw new NotImplementedException();
        }

        /// <summary>
        /// 從script解析成本物件
        /// </summary>
        /// <param name="args">自字串分割出來的字串陣列</param>
        /// <param name="result">[出]解析出來要用此類別執行的內容</param>
        /// <returns>true為解析成功</returns>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Any argument count other than three fails silently, without a message.
            if (args.Length == 3)
            {
                string name = args[0].ToString();
                FEMeshParamsType milType;
                if (args[1] == null || !ParserHelper.TryParse(args[1].ToString(), out milType))
                {
                    return false;
                }

                GmObjectType gmObjectType;
                if (args[2] == null || !ParserHelper.TryParse(args[2].ToString(), out gmObjectType))
                {
                    return false;
                }

                // A valid gm type is still rejected if the current project's SpaceType does not
                // offer it; this is the only failure that reports an error message.
                if (!GmObjectConstants.GetAvailableGmObjectTypes(PreProject.Instance.SpaceType).Contains(gmObjectType))
                {
                    RegularMessages.ErrorNotSupportedTypeInSpace(gmObjectType);
                    return false;
                }

                // On success the result is the object DoExecute later receives, taking the
                // direct-add branch.
                result = FEMeshParamsHelper.Create(milType, gmObjectType, name);
                return true;
            }
            return false;
        }


        /// <summary>
        /// 這個是新增的部分
        /// </summary>
        /// <param name="tuple">The tuple.</param>
        private void CreateNewFEMeshParams(
            Tuple<GmObjectType, FEMeshParamsType> tuple)
        {
            // Item1 is the geometry type and Item2 the parameter kind; they are kept in fields for
            // the dialog and add steps below.
            _feMeshParamsType = tuple.Item2;
            _gmObjectType = tuple.Item1;

            _viewModel = FEMeshParamsViewModel.GetViewModel(_feMeshParamsType, _gmObjectType);


            // 底層先把此指令script開始包起來！！
            // 上層可能會破壞此一批次的script crated範圍
            // 所以要啟動lock
            // 底層完成之後再解開lock
            // 上層要繼續紀錄script時再準備可以被破壞...
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();

            // **** 記錄資料
            // 這個部分需要「script token」的機制
            // 因為undo/redo動作會來回執行多次...
            // 但是不會再取得資料或是確認資料...
            // 只會判斷目前要不要記錄
            string scriptStr = ToScript(_viewModel.Model);
            // The script is built from the model as it stands before the dialog is shown, and it
            // stays inside the batch opened above until it is either ended on confirm or
            // cancelled.
            ScriptManager.Instance.ScriptHistory.AddScript(scriptStr);



            // **** 開啟Dialog
            if (_feMeshParamsType == FEMeshParamsType.Size)
            {
                // Size, Type and Advanced get their own dialogs; every other parameter kind falls
                // through to the extrusion dialog.
                PreWindowManager.Instance.ShowDialog(
                    DialogTypes.FEMeshSizeParams, true, _viewModel);
            }
            else if (_feMeshParamsType == FEMeshParamsType.Type)
            {
                PreWindowManager.Instance.ShowDialog(
                    DialogTypes.FEMeshTypeParams, true, _viewModel);
            }
            else if (_feMeshParamsType == FEMeshParamsType.Advanced)
            {
                PreWindowManager.Instance.ShowDialog(
                    DialogTypes.FEMeshAdvancedParams, true, _viewModel);
            }
            else
            {
                PreWindowManager.Instance.ShowDialog(
                    DialogTypes.FEMeshExtrusionParams, true, _viewModel);
            }


            // Only an explicit true confirms; anything else cancels the batch and adds nothing.
            if (_viewModel.DialogResult == true)
            {
                if (_feMeshParamsType == FEMeshParamsType.Size)
                {
                    // The flag is true here because the interactive path always records with this
                    // command's own Stamp, which Undo and Redo later use.
                    DataCenter.Instance.FEMeshSizeParams.Add(
                         _viewModel.Model as FEMeshSizeParams, true, Stamp);
                }
                else if (_feMeshParamsType == FEMeshParamsType.Type)
                {
                    DataCenter.Instance.FEMeshTypeParams.Add(
                        _viewModel.Model as FEMeshTypeParams, true, Stamp);
                }
                else if (_feMeshParamsType == FEMeshParamsType.Advanced)
                {
                    DataCenter.Instance.FEMeshAdvancedParams.Add(
                         _viewModel.Model as FEMeshAdvancedParams, true, Stamp);
                }
                else
                {
                    DataCenter.Instance.FEMeshExtrusionParams.Add(
                         _viewModel.Model as FEMeshExtrusionParams, true, Stamp);
                }

                // Validation runs after the model is in its collection.
                _viewModel.Model.ValidateAllAndUpdateHasProperties();

                // 這個部分要放在上面的 BeginBatchScript 的底下與EndCommand的上面
                ScriptManager.Instance.ScriptHistory.EndBatchScript();

                // The success message, undo notification and redraw come after the batch is
                // closed, so they do not fall inside the recorded script batch.
                RegularMessages.SuccEntityWasAdded(_viewModel.Model.CmdString());
                SendUndoAdded(this);
                RaiseForceToRedraw(null);
            }
            else
            {
                // Cancelling discards the script recorded above, so a dismissed dialog leaves no
                // script and no data change.
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }
        }

        /// <summary>
        /// 新增FEMeshParams
        /// </summary>
        /// <param name="feMeshParams">The fe mesh parameters.</param>
        private void AddFEMeshParams(FEMeshParams feMeshParams)
        {
            // Unlike the dialog path there is no final else: a kind outside the four adds nothing
            // here, yet a script line is still recorded below.
            if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Size)
            {
                // The stamp comes from the running script command; when there is none the flag is
                // false and null is passed, so the addition is tied to no undo stamp.
                DataCenter.Instance.FEMeshSizeParams.Add(
                    feMeshParams as FEMeshSizeParams, ActiveState.StampOfScriptExecuteCommand != null, 
                    ActiveState.StampOfScriptExecuteCommand);
            }
            else if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Type)
            {
                DataCenter.Instance.FEMeshTypeParams.Add(
                    feMeshParams as FEMeshTypeParams, ActiveState.StampOfScriptExecuteCommand != null, 
                    ActiveState.StampOfScriptExecuteCommand);
            }
            else if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Advanced)
            {
                DataCenter.Instance.FEMeshAdvancedParams.Add(
                    feMeshParams as FEMeshAdvancedParams, ActiveState.StampOfScriptExecuteCommand != null, 
                    ActiveState.StampOfScriptExecuteCommand);
            }
            else if (feMeshParams.FEMeshParamsType == FEMeshParamsType.Extrusion)
            {
                DataCenter.Instance.FEMeshExtrusionParams.Add(
                    feMeshParams as FEMeshExtrusionParams, ActiveState.StampOfScriptExecuteCommand != null, 
                    ActiveState.StampOfScriptExecuteCommand);
            }

            // 這個部分要放在上面的 if/elsif 的底下與EndCommand的上面
            string scriptStr = ToScript(feMeshParams);
            // This path records the script directly, without opening a batch.
            ScriptManager.Instance.ScriptHistory.AddScript(scriptStr);
        }
    }
}
