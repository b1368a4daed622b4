using System;
using System.Collections.Generic;
using System.Windows;

using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Класс команды PluginDelete
    /// </summary>
    public sealed class PluginDeleteCommand : UndoableCommand, IScriptable
    {
        #region Singleton
        /// <summary>
        /// One shared instance per process, as with the other plugin commands.
        /// </summary>
        private static readonly PluginDeleteCommand _instance;

        static PluginDeleteCommand()
        {
            _instance = new PluginDeleteCommand();
        }

        /// <summary>
        /// Свойство для доступа к экземпляру класса
        /// </summary>
        public static PluginDeleteCommand Instance { get { return _instance;} }

        private PluginDeleteCommand()
            :base(string.Empty)
        {


        }
        #endregion


        
        /// <summary>
        /// Функция, определяющая действия при выполнении команды
        /// </summary>
        /// <param name="parameter">Параметр команды</param>
        protected override void DoExecute(object parameter)
        {
            //команда вызвана не из скрипта, а из вкладки "Plugins" - с подтверждением на удаление
            if (parameter is Plugin)
            {
                // The user path asks first; pressing Cancel returns before anything is removed,
                // recorded or pushed to undo.
                Plugin plugin = parameter as Plugin;

                //сообщение с подверждением действия
                if (MessageBoxStd.Question($"Do you want to remove the plugin \"{plugin.Name}\"?",
                    MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    return;

                //удаление
                DataCenter.Instance.Plugins.Remove(plugin.Id, true, Stamp);

                //добавление команды в undo
                SendUndoRemoved(this);

                //добавление скрипта
                string script = ToScript(plugin);
                // The script is added after the removal, so a cancelled prompt leaves no script
                // behind.
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            //скрытая команда - из последовательности действий генерации плагина
            else if (parameter is Tuple<Plugin, bool>)
            {
                // This tuple comes only from TryParseScript; its bool is not read here.
                Tuple<Plugin, bool> pack = parameter as Tuple<Plugin, bool>;

                //удаление
                DataCenter.Instance.Plugins.Remove(pack.Item1.Id, enableUndo: ActiveState.StampOfScriptExecuteCommand != null,
                    commandStamp: ActiveState.StampOfScriptExecuteCommand);

                //добавление скрипта
                string script = ToScript(pack.Item1);
                // Unlike the user path there is no undo entry of its own; the removal joins the
                // running script stamp if there is one.
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
        }


        /// <summary>
        /// Функция для отмены команды
        /// </summary>
        /// <param name="stamp">Штамп отменённой команды</param>
        public override void Undo(CommandStamp stamp)
        {
            // Undo restores the plugin together with its functions in AmFunctions.
            base.UndoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }

        /// <summary>
        /// Функция для восстановления команды
        /// </summary>
        /// <param name="stamp">Штамп восстановляемой команды</param>
        public override void Redo(CommandStamp stamp)
        {
           base.RedoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }



        #region IScriptable
        /// <summary>
        /// Функция создания строки-представления команды
        /// </summary>
        public string ToScript(Object parameter)
        {
            // Only a Plugin is serialized, and only by name, so replay depends on plugin names
            // being unique.
            if (parameter is Plugin)
            {
                Plugin plugin = parameter as Plugin;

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
            result = null;

            // A name that matches no plugin makes parsing fail instead of producing a null
            // parameter.
            if (args.Length == 1)
            {
                string name = args[0].ToString();

                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.Plugins, out Plugin plugin))
                    return false;

                // The tuple form sends execution down the path without confirmation.
                result = new Tuple<Plugin, bool>(plugin, true);
                return true;
            }
            return false;
        }
        #endregion

    }
}
