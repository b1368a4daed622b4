/*
 * Creates a plugin from a named template prototype (string parameter), or opens the template edit
 * window for an existing plugin found by id (int parameter). While working it puts the plugin in
 * ActiveState.PluginObject and this command's stamp in ActiveState.StampOfScriptExecuteCommand.
 * That lets commands run by the plugin's on-change functions or by the edit window find the plugin
 * before it is stored, and file their undo entries under this command. New plugins get their
 * visible function parameters renamed before they are added, and their functions are registered in
 * AmFunctions afterwards. Edits save the plugin first and wrap recorded scripts in a batch, which
 * is committed on OK or rolled back together with the saved state on cancel.
 */
using System;
using System.Linq;

using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Класс команды PluginDialog
    /// </summary>
    public sealed class PluginDialogCommand : UndoableCommand
    {
        #region Singleton
        private static readonly PluginDialogCommand _instance;

        static PluginDialogCommand()
        {
            _instance = new PluginDialogCommand();
        }

        /// <summary>
        /// Свойство для доступа к экземпляру класса
        /// </summary>
        public static PluginDialogCommand Instance { get { return _instance; } }

        private PluginDialogCommand()
            : base(string.Empty)
        {
                  
            
        }
        #endregion




        /// <summary>
        /// Функция, определяющая действия при выполнении команды
        /// </summary>
        /// <param name="parameter">Параметр команды</param>
        protected override void DoExecute(object parameter)
        {
            //генерация нового плагина
            if (parameter is string)
            {
                // Any other parameter type throws NotImplementedException below, so callers must
                // pass either a string prototype or an int id.
                string prototype = (string)parameter;
                generateNewPlugin(prototype);
            }
            //редактирование уже имеющегося плагина
            else if (parameter is Int32)
            {
                int pluginId = (int)parameter;
                editSavedPlugin(pluginId);
            }
            else
                throw new NotImplementedException();
        }

        /// <summary>
        /// Функция для отмены команды
        /// </summary>
        /// <param name="stamp">Штамп отменённой команды</param>
        public override void Undo(CommandStamp stamp)
        {
            // Undo and redo replay the entries filed under the stamp across
            // DataCenter.Collections, so this covers the plugin and the AmFunctions added with the
            // same stamp.
            base.UndoAndLink(stamp, DataCenter.Instance.Collections);
        }

        /// <summary>
        /// Функция для восстановления команды
        /// </summary>
        /// <param name="stamp">Штамп восстановляемой команды</param>
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.Collections);
        }

        //===== свои функции =====
        private void generateNewPlugin(string prototype)
        {
            //загрузка всех шаблонов плагинов
            TemplatesManager.LoadPluginTemplates();
            // The demo-mode check below returns before any ActiveState field is set, so an early
            // exit leaves no shared state behind.
            Plugin plugin = TemplatesManager.CreateFromTemplate<Plugin>(prototype);

            //проверка, может ли плагин быть добавлен согласно возможным ограничениям демонстрационной версии
            if (!TemplatesManager.CheckPluginInDemoMode(plugin.Name))
                return;

            ActiveState.PluginObject = plugin;

            // While this stamp is set, scripted commands such as PluginNewCommand and the tuple
            // branch of PluginDeleteCommand add or remove with undo enabled under this stamp.
            ActiveState.StampOfScriptExecuteCommand = Stamp;

            // On-change functions run only for plugins that are not Lantabex TSS plugins; they run
            // before renaming, so names they produce are then rewritten.
            if (!plugin.IsLantabexTSSPlugin)
                plugin.ExecuteAllOnChangeFunctions();

            //исключение ситуации, когда начальный plugin в DataCenter (которому назначались идентификаторы) ломается после
            //окончания создания плагина (из-за того, что другой амФункции с теми же именами назначаются те же идентификаторы..)
            renameFunctionsBeforeEditting(plugin);

            //Формирование скрипта с созданием объекта
            string script;
            // The creation script is recorded before the plugin enters the collection, so it
            // precedes any script lines recorded afterwards.
            script = PluginNewCommand.Instance.ToScript(plugin);
            ScriptManager.Instance.ScriptHistory.AddScript(script);
       
            DataCenter.Instance.Plugins.Add(
                instance: plugin,
                enableUndo: true,
                commandStamp: Stamp);

            // Functions are added only after the plugin itself, using the same stamp, so one undo
            // removes both.
            addFunctionsAfterEditting(plugin);
            
            SendUndoAdded(this);

            // Both fields are cleared last so that later commands neither file undo entries under
            // this stamp nor resolve scripts against this plugin.
            ActiveState.StampOfScriptExecuteCommand = null;
            ActiveState.PluginObject = null;
        }

        private void editCreatedPlugin(TemplateEditViewModel<Plugin> editVM)
        {
            bool? result = false;

            // An outer command's stamp is kept if one is already set, so nested runs share that
            // outer undo entry.
            if (ActiveState.StampOfScriptExecuteCommand == null)
                ActiveState.StampOfScriptExecuteCommand = Stamp;

            ActiveState.PluginObject = editVM.ParentObject;

            // The window is disposed when the dialog closes; only an explicit OK (true) commits,
            // while false or null counts as cancel.
            using (TemplateEditWindow<Plugin> window = new TemplateEditWindow<Plugin>(editVM))
                result = window.ShowDialog();

            if (result == true)
            {
                Plugin plugin = ActiveState.PluginObject as Plugin;

                DataCenter.Instance.Plugins.Add(
                    instance: plugin,
                    enableUndo: true,
                    commandStamp: Stamp);
                addFunctionsAfterEditting(plugin);

                SendUndoAdded(this);

                ScriptManager.Instance.ScriptHistory.EndBatchScript();

                //создание объекта по сериализованному скрипту
                if (!string.IsNullOrEmpty(plugin.SerializeScript))
                {
                    // The plugin's stored serialization script is replayed only after the batch is
                    // committed, so its lines are not part of that batch.
                    ScriptManager.Instance.ExecuteScript(plugin.SerializeScript, out _, false);
                }
            }
            else
            {
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }

            ActiveState.StampOfScriptExecuteCommand = null;
            ActiveState.PluginObject = null;
        }

        private void editSavedPlugin(int pluginId)
        {
            if (!FindHelper.TryFindEntity(pluginId, DataCenter.Instance.Plugins, out Plugin plugin))
                return;

            //проверка, может ли плагин быть редактирован согласно возможным ограничениям демонстрационной версии
            if (!TemplatesManager.CheckPluginInDemoMode(plugin.Name))
                return;

            ActiveState.PluginObject = plugin;
            // The current state is saved under this stamp before editing, so that UndoAfterCancel
            // can restore it if the dialog is cancelled.
            DataCenter.Instance.Plugins.Save(plugin, Stamp);
            // Script lines recorded while the window is open are grouped here and are later either
            // ended or cancelled as one unit.
            ScriptManager.Instance.ScriptHistory.BeginBatchScript();

            TemplateEditViewModel<Plugin> editVM = new TemplateEditViewModel<Plugin>(plugin);

            if (ActiveState.StampOfScriptExecuteCommand == null)
                ActiveState.StampOfScriptExecuteCommand = Stamp;

            ActiveState.PluginObject = plugin;
            bool? result = false;

            using (TemplateEditWindow<Plugin> window = new TemplateEditWindow<Plugin>(editVM))
                result = window.ShowDialog();

            if (result == true)
            {
                Plugin _plugin = ActiveState.PluginObject as Plugin;

                // Edits may have added new visible function parameters; only functions still
                // carrying Id 0 get registered.
                addFunctionsAfterEditting(_plugin);

                PreProject.Instance.NeedToSave = true;
                // A confirmed edit makes any pending redo entries stale, so they are dropped
                // before the save entry is sent.
                UndoRedo.Instance.ClearRedo();
                SendUndoSaved(_instance);

                ScriptManager.Instance.ScriptHistory.EndBatchScript();

                //создание объекта по сериализованному скрипту
                if (!string.IsNullOrEmpty(plugin.SerializeScript))
                {
                    ScriptManager.Instance.ExecuteScript(plugin.SerializeScript, out _, false);
                }
            }
            else
            {
                // Cancel rolls back everything filed under this stamp since the save above, then
                // discards the batch of script lines.
                UndoAfterCancel(Stamp);
                ScriptManager.Instance.ScriptHistory.CancelBatchScript();
            }

            ActiveState.StampOfScriptExecuteCommand = null;
            ActiveState.PluginObject = null;
        }

        private void renameFunctionsBeforeEditting(Plugin parentObject)
        {
            foreach (FunctionTemplateParameter<Plugin> subParameter in parentObject.Parameters.Select(p => p.Value).OfType<FunctionTemplateParameter<Plugin>>().Where(f => f.IsVisible()))
            {
                // The name is built from the plugin id that is about to be assigned: NextId 7 and
                // parameter "Load" give "7_Load".
                string functionName = DataCenter.Instance.Plugins.NextId + "_" + subParameter.Name;

                if (DataCenter.Instance.AmFunctions.Values.FirstOrDefault(f => f.Name == functionName) != null)
                {
                    // On a clash with an existing AmFunction name, GetSuitableName picks a
                    // different name from among the existing ones.
                    functionName = AtenaStudio.Utils.HelperFunctions.GetSuitableName(functionName, DataCenter.Instance.AmFunctions.Values.Select(f => f.Name));
                }

                subParameter.Function.Name = functionName;
            }
        }

        private void addFunctionsAfterEditting(Plugin parentObject)
        {
            foreach (FunctionTemplateParameter<Plugin> subParameter in parentObject.Parameters.Select(p => p.Value).OfType<FunctionTemplateParameter<Plugin>>().Where(f => f.IsVisible()))
            {
                // Id 0 marks a function not yet stored in AmFunctions, so functions already
                // registered are not added a second time.
                if (subParameter.Function.Id == 0)
                {
                    DataCenter.Instance.AmFunctions.Add(
                        instance: subParameter.Function,
                        enableUndo: true,
                        commandStamp: Stamp);
                    // Links are refreshed only after Add, so they read the function as it is
                    // stored in the collection.
                    subParameter.UpdateLinkIds();
                }
            }
        }
    }
}
