/*
 * Sets which sub-generator a plugin's generator-type template parameter uses. It forwards the
 * unchanged tuple to TemplateSubGeneratorSetCommand<Plugin>, then records a script line. ToScript
 * and TryParseScript convert between the (generator parameter, sub-generator name) tuple and the
 * script arguments plugin, parameter, subGenerator and an optional group name.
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
    public sealed class PluginSubGeneratorSetCommand : BaseCommand, IScriptable
    {
        #region Singleton definition
        private static readonly PluginSubGeneratorSetCommand _instance;

        static PluginSubGeneratorSetCommand()
        {
            _instance = new PluginSubGeneratorSetCommand();
        }

        /// <summary>
        /// Gets an instance of the command.
        /// </summary>
        public static PluginSubGeneratorSetCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Constructors
        private PluginSubGeneratorSetCommand() { }
        #endregion

        #region Events
        #endregion

        #region Overrides of CommandBase
        protected override void DoExecute(object parameter)
        {
            // The as-cast gives null for any other parameter type, and that case throws
            // NotImplementedException.
            var tupleGenTempParSub = parameter as Tuple<GeneratorTemplateParameter<Plugin>, string>;
            if (tupleGenTempParSub != null)
            {
                TemplateSubGeneratorSetCommand<Plugin>.Instance.Execute(parameter);

                // The script line is added without checking whether the set succeeded.
                var script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else
                throw new NotImplementedException();
        }
        #endregion

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<GeneratorTemplateParameter<Plugin>, string> tupleGenTempParSub)
            {
                // Here the parameter comes before the sub-generator name, the reverse of the other
                // sub-generator commands; TryParseScript reads args[1] as the parameter and
                // args[2] as the sub-generator to match.
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { tupleGenTempParSub.Item1.ParentObject.Name, tupleGenTempParSub.Item1.Name, tupleGenTempParSub.Item2 },
                    new string[] { "plugin", "parameter", "subGenerator" });

                // A group name is appended as the fourth argument only for parameters inside a
                // group parameter.
                if (tupleGenTempParSub.Item1.ParentGroupParameter != null)
                {
                    var ParamName = tupleGenTempParSub.Item1.ParentGroupParameter.Name;
                    var groupparameterarg = ConvertHelper.ToStringSeparatedByComma(new object[] { ParamName }, new string[] { "groupParameter" });
                    args += ", " + groupparameterarg;
                }

                return ScriptManager.CreateScript(this.GetType().Name, args);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly four arguments are required, and a null fourth argument means no group.
            if (args.Length == 4)
            {
                string pluginName = args[0].ToString();
                string parameterName = args[1].ToString();
                string subGeneratorName = args[2].ToString();
                var groupParameterName = args[3] != null ? args[3].ToString() : null;

                if (!FindHelper.TryFindEntity<Plugin>(pluginName, DataCenter.Instance.Plugins, out var plugin, MessageDisplayType.Box)) return false;
                // Parameters come from the overload that takes the plugin itself rather than a
                // sub-generator's Parameters.
                if (!ScriptHelper.TryGetPluginParameters(plugin, groupParameterName, out var parameters)) return false;
                if (!FindHelper.TryFindEntity<TemplateParameter<Plugin>>(parameterName, parameters, out var templateParameter, MessageDisplayType.Box)) return false;

                // A parameter that is found but is not a generator parameter is reported as the
                // wrong type, and the parse fails.
                var gpt = templateParameter as GeneratorTemplateParameter<Plugin>;
                if (gpt == null)
                {
                    RegularMessages.ErrorNotTypeOf(templateParameter.Name, "Generator template parameter", MessageDisplayType.Box);
                    return false;
                }

                // The sub-generator name stays plain text here; it is not checked against the
                // plugin's sub-generators during parsing.
                result = new Tuple<GeneratorTemplateParameter<Plugin>, string>(gpt, subGeneratorName);
                return true;
            }
            return false;
        }
    }
}
