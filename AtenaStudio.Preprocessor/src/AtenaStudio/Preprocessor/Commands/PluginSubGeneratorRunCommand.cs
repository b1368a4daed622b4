/*
 * Runs a plugin sub-generator through TemplateSubGeneratorRunCommand<Plugin> and records the run
 * as a script line. TryParseScript turns that line back into the (plugin, sub-generator) tuple
 * that DoExecute takes.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class PluginSubGeneratorRunCommand : BaseCommand, IScriptable
    {
        #region Singleton definition
        private static readonly PluginSubGeneratorRunCommand _instance;

        static PluginSubGeneratorRunCommand()
        {
            _instance = new PluginSubGeneratorRunCommand();
        }

        /// <summary>
        /// Gets an instance of the command.
        /// </summary>
        public static PluginSubGeneratorRunCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Constructors
        private PluginSubGeneratorRunCommand() { }
        #endregion

        #region Events
        #endregion

        #region Overrides of CommandBase
        protected override void DoExecute(object parameter)
        {
            // Any other parameter type throws NotImplementedException.
            if (parameter is Tuple<Plugin, TemplateGenerator<Plugin>> tuplePluginSubGen)
            {
                // The tuple is forwarded unchanged, and the script line is recorded without
                // checking the run's outcome.
                TemplateSubGeneratorRunCommand<Plugin>.Instance.Execute(parameter);

                var script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script); 
            }
            else
                throw new NotImplementedException();
        }
        #endregion

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<Plugin, TemplateGenerator<Plugin>> tuplePluginSubGen)
            {
                // Here the plugin name is read from the tuple's Plugin directly, not from the
                // sub-generator's ParentObject, giving two arguments: plugin, then subGenerator.
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { tuplePluginSubGen.Item1.Name, tuplePluginSubGen.Item2.Name },
                    new string[] { "plugin", "subGenerator" });
                return ScriptManager.CreateScript(this.GetType().Name, args);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly two arguments are accepted; any other count fails with no message.
            if (args.Length == 2)
            {
                string pluginName = args[0].ToString();
                if (!FindHelper.TryFindEntity<Plugin>(pluginName, DataCenter.Instance.Plugins, out var plugin, MessageDisplayType.Box)) return false;

                string subGenName = args[1].ToString();
                // The sub-generator is looked up by the key GetGenOrSubGenKey builds from the
                // plugin's Prototype and the given name; a miss shows a message box and fails.
                if (!FindHelper.TryFindEntity<TemplateGenerator<Plugin>>(TemplatesManager.GetGenOrSubGenKey(plugin.Prototype, subGenName), plugin.SubGenerators, out var subGenerator, MessageDisplayType.Box)) return false;

                result = new Tuple<Plugin, TemplateGenerator<Plugin>>(plugin, subGenerator);
                // A freshly built tuple is never null, so this returns true.
                return result != null;
            }
            return false;
        }
    }
}
