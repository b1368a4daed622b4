/*
 * Edits one cell of a grid row for a plugin sub-generator parameter, and turns the edit to and
 * from a script line. DoExecute drops the sub-generator from its five-part tuple, hands the rest
 * to TemplateGridRowEditCommand<Plugin>, then records the ToScript line in the script history.
 * TryParseScript rebuilds the tuple from seven arguments. When the named plugin is missing, it
 * falls back to the active templated plugin. It matches the parameter name against grid columns
 * before other parameters. The class derives from BaseCommand and defines no Undo or Redo.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class PluginSubGeneratorGridRowEditCommand : BaseCommand, IScriptable
    {
        #region Singleton definition
        private static readonly PluginSubGeneratorGridRowEditCommand _instance;

        static PluginSubGeneratorGridRowEditCommand()
        {
            _instance = new PluginSubGeneratorGridRowEditCommand();
        }

        /// <summary>
        /// Gets an instance of the command.
        /// </summary>
        public static PluginSubGeneratorGridRowEditCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Constructors
        private PluginSubGeneratorGridRowEditCommand() { }
        #endregion

        #region Events
        #endregion

        #region Overrides of CommandBase
        protected override void DoExecute(object parameter)
        {
            // Expected tuple: sub-generator, parameter (a grid column or other parameter), row
            // index, value text and unit.
            if (parameter is Tuple<TemplateGenerator<Plugin>, TemplateParameter<Plugin>, int, string, string> tuplePluginSubGenParGridRow)
            {
                var tupleGridRowEdit = new Tuple<TemplateParameter<Plugin>, int, string, string>(
                    tuplePluginSubGenParGridRow.Item2, tuplePluginSubGenParGridRow.Item3, tuplePluginSubGenParGridRow.Item4, tuplePluginSubGenParGridRow.Item5);

                TemplateGridRowEditCommand<Plugin>.Instance.Execute(tupleGridRowEdit);

                // Unlike the delete command, the script line is added without checking whether the
                // edit succeeded.
                var script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateGenerator<Plugin>, TemplateParameter<Plugin>, int, string, string> tuplePluginSubGenGridRow)
            {
                // Six arguments in the order plugin, subGenerator, parameter, index, value, unit;
                // an optional group name becomes the seventh, which TryParseScript reads as
                // args[6].
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { tuplePluginSubGenGridRow.Item1.ParentObject.Name, tuplePluginSubGenGridRow.Item1.Name, tuplePluginSubGenGridRow.Item2.Name, tuplePluginSubGenGridRow.Item3, tuplePluginSubGenGridRow.Item4, tuplePluginSubGenGridRow.Item5 },
                    new string[] { "plugin", "subGenerator", "parameter", "index", "value", "unit" });


                if (tuplePluginSubGenGridRow.Item2.ParentGroupParameter != null)
                {
                    var ParamName = tuplePluginSubGenGridRow.Item2.ParentGroupParameter.Name;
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
            // Exactly seven arguments are required; otherwise parsing fails with no message.
            if (args.Length == 7)
            {
                string pluginName = args[0].ToString();
                var groupParameterName = args[6] != null ? args[6].ToString() : null;
                // The plugin is first matched by exact name without any message; if none matches,
                // the plugin held by ActiveState.TemplatedObject is used instead, so the script
                // can still apply when the named plugin is missing.
                Plugin plugin = DataCenter.Instance.Plugins.FirstOrDefault(m => m.Name == pluginName);
                if (plugin == null)
                {
                    plugin = ActiveState.TemplatedObject as Plugin;
                }
                if (plugin == null)
                {
                    // With no plugin found either way, this call is made only for its not-found
                    // message; its result is ignored and the parse fails.
                    FindHelper.TryFindEntity<Plugin>(pluginName, DataCenter.Instance.Plugins, out plugin, MessageDisplayType.Box);
                    return false;
                }

                string subGenName = args[1].ToString();
                if (!FindHelper.TryFindEntity<TemplateGenerator<Plugin>>(TemplatesManager.GetGenOrSubGenKey(plugin.Prototype, subGenName), plugin.SubGenerators, out var subGenerator, MessageDisplayType.Box)) return false;

                if (!ScriptHelper.TryGetPluginParameters(subGenerator.Parameters, groupParameterName, out var pluginSubgenParametersDictionary)) return false;

                var parameterName = args[2].ToString();

                TemplateParameter<Plugin> pluginSubgenGridParam = null;
                // Grid columns are searched first, across every grid parameter, and the first
                // matching column ends both loops; a name matching a column of the second grid
                // stops there without looking at later grids.
                foreach (var param in pluginSubgenParametersDictionary.Values.OfType<GridTemplateParameter<Plugin>>())
                {
                    foreach (var column in param.Columns)
                    {
                        if (column.Name == parameterName)
                        {
                            pluginSubgenGridParam = column;
                            break;
                        }
                    }
                    if (pluginSubgenGridParam != null)
                        break;
                }
                // Only when no column matched is the name looked up among the parameters
                // themselves, with a message box on failure.
                if (pluginSubgenGridParam == null && !FindHelper.TryFindEntity<TemplateParameter<Plugin>>(parameterName, pluginSubgenParametersDictionary, out pluginSubgenGridParam, MessageDisplayType.Box))
                {
                    return false;
                }

                if (!ParserHelper.TryParse(args[3].ToString(), out int rowIndex, MessageDisplayType.Box)) return false;

                // The value goes through ToInvariantString, while a null unit argument stays null.
                string value = args[4].ToInvariantString();

                string unit = args[5] != null ? args[5].ToString() : null;

                result = new Tuple<TemplateGenerator<Plugin>, TemplateParameter<Plugin>, int, string, string>(subGenerator, pluginSubgenGridParam, rowIndex, value, unit);
                return true;
            }
            return false;
        }
        #endregion
    }
}
