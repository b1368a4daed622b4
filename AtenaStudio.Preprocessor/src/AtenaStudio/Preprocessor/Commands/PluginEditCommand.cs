/*
 * Edits one plugin template parameter through the shared template-edit dialog and records the edit
 * as a replayable script line. DoExecute receives a tuple of the parameter with its new value and
 * unit strings. It passes the tuple to TemplateEditCommand<Plugin>, and only when that run was not
 * cancelled does it turn the same tuple into a script with ToScript. TryParseScript is the reverse
 * path: it resolves plugin and parameter names against DataCenter.Instance.Plugins and returns a
 * tuple of the same shape that DoExecute accepts. Undo and redo are handed to the undo-and-link
 * helpers over all data-center collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class PluginEditCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Single instance built by the static constructor; the private constructor leaves Instance
        /// as the only way to reach the command.
        /// </summary>
        private static readonly PluginEditCommand _instance;

        static PluginEditCommand()
        {
            _instance = new PluginEditCommand();
        }

        public static PluginEditCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private PluginEditCommand()
            : base(String.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Any parameter other than this exact tuple type makes the command throw.
            var tuple = parameter as Tuple<TemplateParameter<Plugin>, String, String>;
            if (tuple != null)
            {
                // Launch dialog
                TemplateEditCommand<Plugin>.Instance.Execute(tuple);

                // If not cancelled, generate a script command
                if (TemplateEditCommand<Plugin>.Instance.ExecuteSuccess != false)
                {
                    // ExecuteSuccess is compared with false instead of being tested for true, so a
                    // null result also counts as success; only an explicit false skips the script.
                    String script = this.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                }
            }
            else
                throw new NotImplementedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo is delegated with the whole DataCenter collection set, so whatever was changed
            // under the stamp is restored and relinked.
            this.UndoAndLink(stamp, DataCenter.Instance.Collections);
        }

        public override void Redo(CommandStamp stamp)
        {
            this.RedoAndLink(stamp, DataCenter.Instance.Collections);
        }

        public String ToScript(Object parameter)
        {
            var tuple = parameter as Tuple<TemplateParameter<Plugin>, String, String>;
            if (tuple != null)
            {
                // The short form carries only the plugin name and the parameter name; it is kept
                // for apply-button parameters, which have no value or unit to record.
                String parameters = ConvertHelper.ToStringSeparatedByComma([tuple.Item1.ParentObject.Name, tuple.Item1.Name],
                     ["name", "parameter"]);
                // Every other parameter type is written again with the value and unit added as
                // third and fourth arguments.
                if(!(tuple.Item1 is ApplyButtonTemplateParameter<Plugin>))
                    parameters = ConvertHelper.ToStringSeparatedByComma([tuple.Item1.ParentObject.Name,
                        tuple.Item1.Name, tuple.Item2, tuple.Item3],
                     ["name", "parameter", "value", "unit"], default, true, -1, default);

                // A parameter inside a group parameter gets a trailing groupParameter argument,
                // which TryParseScript reads back as its fifth argument to choose the right
                // parameter dictionary.
                var groupParameter = tuple.Item1.ParentGroupParameter;
                if(groupParameter != null)
                    parameters += ", " + ConvertHelper.ToStringSeparatedByComma([groupParameter.Name], ["groupParameter"]);

                return ScriptManager.CreateScript(GetType().Name, parameters);
            }
            else
                throw new NotImplementedException();
        }

        public Boolean TryParseScript(Object[] args, out Object result)
        {
            result = null;

            // Exactly five arguments are required: plugin name, parameter name, value, unit and
            // group name; the last three may be null.
            if (args.Length == 5)
            {
                // 1. Plugin name
                String pluginName = args[0].ToString();

                // 2. Parameter name
                String parameterName = args[1].ToString();

                // 3. Value
                String value = args[2]?.ToInvariantString();

                // 4. Unit
                String unit = args[3]?.ToString();

                // 5. Group parameter name
                String groupName = args[4]?.ToString();

                // Get plugin
                if (!FindHelper.TryFindEntity(pluginName, DataCenter.Instance.Plugins, out Plugin plugin))
                    return false;



                // Get template parameter dictionary
                if(!ScriptHelper.TryGetPluginParameters(plugin, groupName, out Dictionary<String, TemplateParameter<Plugin>> dict))
                    return false;



                // Grid parameters are searched first, column by column. The first column whose
                // name matches wins and both loops stop, so a column name that also exists as a
                // top-level key resolves to the column.
                TemplateParameter<Plugin> parameter = null;

                // Parameters in grid can not be found as expected here, so we have to try a workaround
                foreach (GridTemplateParameter<Plugin> gridTemplateParameter in dict.Values.OfType<GridTemplateParameter<Plugin>>())
                {
                    foreach (TemplateParameter<Plugin> item in gridTemplateParameter.Columns)
                    {
                        if (item.Name == parameterName)
                            parameter = item;

                        if (parameter != null)
                            break;
                    }

                    if (parameter != null)
                        break;
                }

                // Without a grid column match, the name is looked up directly in the dictionary;
                // if that lookup also fails, the whole parse fails and result stays null.
                if (parameter == null && !FindHelper.TryFindEntity(parameterName, dict, out parameter))
                    return false;

                // Return
                result = new Tuple<TemplateParameter<Plugin>, String, String>(parameter, value, unit);
                return true;
            }

            return false;
        }
    }
}
