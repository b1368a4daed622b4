using System;

using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Класс команды PluginNewCommand
    /// </summary>
    public sealed class PluginNewCommand : UndoableCommand, IScriptable
    {
        #region Singleton
        /// <summary>
        /// One shared instance per process, as with the other plugin commands.
        /// </summary>
        private static readonly PluginNewCommand _instance;

        static PluginNewCommand()
        {
            _instance = new PluginNewCommand();
        }

        /// <summary>
        /// Свойство для доступа к экземпляру класса
        /// </summary>
        public static PluginNewCommand Instance { get { return _instance; } }

        private PluginNewCommand()
            : base(string.Empty)
        {


        }
        #endregion



        /// <summary>
        /// Функция, определяющая действия при выполнении команды
        /// </summary>
        /// <param name="parameter">Параметры команды</param>
        protected override void DoExecute(Object parameter)
        {
            //команда вызвана не из скрипта, а из вкладки "Plugins"
            if (parameter is Plugin)
            {
                Plugin plugin = parameter as Plugin;

                //если плагин с таким именем уже есть
                if (DataCenter.Instance.Plugins.ExistsSameNameAs(plugin.Name, out IProjectEntity entity, plugin.Id))
                {
                    RegularMessages.ErrorNameAlreadyExists(plugin.Name, entity.Id);
                    return;
                }

                // The plugin is set as the templated object before it is added, so later template
                // commands in the same script act on it.
                ActiveState.TemplatedObject = plugin;

                //добавление комады в список скриптов (только добавление, без команд) - иначе будет зацикливание
                string script = ToScript(plugin);
                // Only the script is recorded here; calling PluginDialogCommand instead would
                // record and execute again in a loop.
                ScriptManager.Instance.ScriptHistory.AddScript(script);

                //добавление плагина в модель
                DataCenter.Instance.Plugins.Add(
                    instance: plugin,
                    enableUndo: ActiveState.StampOfScriptExecuteCommand != null,
                    commandStamp: ActiveState.StampOfScriptExecuteCommand);

                //добавление команды в undo
                SendUndoAdded(_instance);
            }
        }

        /// <summary>
        /// Функция для отмены команды
        /// </summary>
        /// <param name="stamp">Штамп отменённой команды</param>
        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }

        /// <summary>
        /// Функция для восстановления команды
        /// </summary>
        /// <param name="stamp">Штамп восстановляемой команды</param>
        public override void Redo(CommandStamp stamp)
        {
            // Redo relinks AmFunctions together with the plugin.
            base.RedoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }

        #region IScriptable
        /// <summary>
        /// Функция создания строки-представления команды
        /// </summary>
        public string ToScript(Object parameter)
        {
            if (parameter is Plugin)
            {
                Plugin plugin = parameter as Plugin;
                // The plugin name is written as the script argument, and TryParseScript reads it
                // back as a template name, so the two must match for replay.
                string script = ConvertHelper.ToStringSeparatedByComma(new object[] { plugin.Name }, new string[] { "name" });
                return ScriptManager.CreateScript(GetType().Name, script, "");
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Функция десериализации объектов для скриптов
        /// </summary>
        /// <param name="args">объекты, десериализованные из строки</param>
        /// <param name="result">десериализуемый объект</param>
        public bool TryParseScript(Object[] args, out Object result)
        {
            if (args.Length == 1)
            {
                string pluginTemplate = args[0].ToString();

                //загрузка всех шаблонов плагинов
                TemplatesManager.LoadPluginTemplates();
                Plugin plugin = TemplatesManager.CreateFromTemplate<Plugin>(pluginTemplate);

                result = plugin;
                // A template name that is not found yields null, and parsing then reports failure.
                return result != null;
            }

            result = null;
            return false;
        }
        #endregion
    }
}
