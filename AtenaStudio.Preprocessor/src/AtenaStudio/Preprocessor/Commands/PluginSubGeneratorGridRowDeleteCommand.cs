/*
 * Deletes a row from a grid parameter that belongs to a plugin's sub-generator, and turns that
 * action to and from a script line. DoExecute hands the grid parameter and row index to the
 * generic TemplateGridRowDeleteCommand<Plugin>. When that delete does not report failure,
 * DoExecute stores the line built by ToScript in the script history. TryParseScript reverses
 * ToScript: it resolves the plugin, sub-generator, optional group and grid parameter by name to
 * rebuild the tuple DoExecute takes. Undo and redo go to the base class along with the DataCenter
 * plugin and AmFunctions collections.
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
    public sealed class PluginSubGeneratorGridRowDeleteCommand : UndoableCommand, IScriptable
    {
        #region Singleton definition
        private static readonly PluginSubGeneratorGridRowDeleteCommand _instance;

        static PluginSubGeneratorGridRowDeleteCommand()
        {
            _instance = new PluginSubGeneratorGridRowDeleteCommand();
        }

        /// <summary>
        /// Gets an instance of the command.
        /// </summary>
        public static PluginSubGeneratorGridRowDeleteCommand Instance
        {
            get { return _instance; }
        }
        #endregion

        #region Constructors
        private PluginSubGeneratorGridRowDeleteCommand() : base(string.Empty) { }
        #endregion

        #region Events
        #endregion

        #region Overrides of CommandBase
        protected override void DoExecute(object parameter)
        {
            // The parameter must be a (sub-generator, grid parameter, row index) tuple; anything
            // else throws NotImplementedException.
            if (parameter is Tuple<TemplateGenerator<Plugin>, GridTemplateParameter<Plugin>, int> tuplePluginSubGenParGridRow)
            {
                // Only the grid parameter and index reach the delete; the sub-generator in Item1
                // is kept only for naming the script line.
                TemplateGridRowDeleteCommand<Plugin>.Instance.Execute(new Tuple<GridTemplateParameter<Plugin>, int>(
                    tuplePluginSubGenParGridRow.Item2, tuplePluginSubGenParGridRow.Item3));

                // The script line is recorded only when the inner delete did not report failure,
                // so a rejected delete leaves nothing to replay.
                if (TemplateGridRowDeleteCommand<Plugin>.Instance.ExecuteSuccess != false)
                {
                    var script = ToScript(parameter);
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                }
            }
            else
                throw new NotImplementedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo and Redo both hand the base class the stamp together with the same pair of
            // collections, plugins and AmFunctions.
            base.UndoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }
        #endregion


        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateGenerator<Plugin>, GridTemplateParameter<Plugin>, int> tuplePluginSubGenGridRow)
            {
                // Arguments go out in the order plugin, subGenerator, parameter, index, which
                // TryParseScript reads back as args[0] to args[3]; the plugin name comes from the
                // sub-generator's ParentObject.
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { tuplePluginSubGenGridRow.Item1.ParentObject.Name, tuplePluginSubGenGridRow.Item1.Name, tuplePluginSubGenGridRow.Item2.Name, tuplePluginSubGenGridRow.Item3 },
                    new string[] { "plugin", "subGenerator", "parameter", "index" });

                // A group name is added as a fifth argument only when the grid sits inside a group
                // parameter; TryParseScript treats a null fifth argument as no group.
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
            // Any argument count other than five fails quietly, with no message.
            if (args.Length == 5)
            {
                string pluginName = args[0].ToString();
                if (!FindHelper.TryFindEntity<Plugin>(pluginName, DataCenter.Instance.Plugins, out var plugin, MessageDisplayType.Box)) return false;

                string subGenName = args[1].ToString();
                // The sub-generator is found by a key built from the plugin's Prototype and the
                // script's name, not by the bare name.
                if (!FindHelper.TryFindEntity<TemplateGenerator<Plugin>>(TemplatesManager.GetGenOrSubGenKey(plugin.Prototype, subGenName), plugin.SubGenerators, out var subGenerator, MessageDisplayType.Box)) return false;

                var groupParameterName = args[4] != null ? args[4].ToString() : null;
                // A null fifth argument becomes a null group name, and TryGetPluginParameters
                // supplies the dictionary the parameter name is then looked up in.
                if (!ScriptHelper.TryGetPluginParameters(subGenerator.Parameters, groupParameterName, out var pluginSubgenParametersDictionary)) return false;

                var parameterName = args[2].ToString();
                if (!FindHelper.TryFindEntity<TemplateParameter<Plugin>>(parameterName, pluginSubgenParametersDictionary, out var pluginSubgenGridParam, MessageDisplayType.Box)) return false;

                // A parameter that exists but is not a grid is reported as the wrong type and the
                // parse fails.
                if (!(pluginSubgenGridParam is GridTemplateParameter<Plugin>))
                {
                    RegularMessages.ErrorNotTypeOf(pluginSubgenGridParam.Name, nameof(GridTemplateParameter<Plugin>), MessageDisplayType.Box);
                    return false;
                }

                // The index is parsed from the argument's text, so a script value of 2 gives row
                // 2.
                if (!ParserHelper.TryParse(args[3].ToString(), out int rowIndex, MessageDisplayType.Box)) return false;

                result = new Tuple<TemplateGenerator<Plugin>, GridTemplateParameter<Plugin>, int>
                    (subGenerator, pluginSubgenGridParam as GridTemplateParameter<Plugin>, rowIndex);
                return true;
            }
            return false;
        }
    }
}
