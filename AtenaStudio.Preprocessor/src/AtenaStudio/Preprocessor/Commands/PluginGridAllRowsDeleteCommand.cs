/*
 * Deletes every row of a grid-type template parameter of a plug-in, supports undo and redo, and
 * records the deletion as a replayable script line. The deletion itself runs in the singleton
 * TemplateGridAllRowsDeleteCommand<Plugin>. The script line is added only when that command has
 * not reported failure. Undo and Redo hand the stamp to the base class together with DataCenter's
 * plug-in and function collections. ToScript writes the plug-in name, the parameter name and an
 * optional group name, and TryParseScript resolves those names back to the
 * GridTemplateParameter<Plugin> that DoExecute takes.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using AtenaStudio.Preprocessor.Data;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Data.Templating;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using System;

    /// <summary>
    /// Akce smazání všech řádků parametru typu <see cref="GridTemplateParameter{T}"/> plug-inu.
    /// </summary>
    public sealed class PluginGridAllRowsDeleteCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Instance <see cref="PluginGridAllRowsDeleteCommand"/>.
        /// </summary>
        private static readonly PluginGridAllRowsDeleteCommand _instance;

        /// <summary>
        /// <see cref="PluginGridAllRowsDeleteCommand"/>.
        /// </summary>
        static PluginGridAllRowsDeleteCommand()
        {
            // The static constructor creates the single shared instance, and the private
            // constructor prevents any other.
            _instance = new PluginGridAllRowsDeleteCommand();
        }

        /// <summary>
        /// Získá instanci <see cref="PluginGridAllRowsDeleteCommand"/>.
        /// </summary>
        public static PluginGridAllRowsDeleteCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        private PluginGridAllRowsDeleteCommand()
            : base(string.Empty)
        {
        }

        /// <summary>
        /// Akce příkazu.
        /// </summary>
        /// <param name="parameter">Parametr.</param>
        protected override void DoExecute(object parameter)
        {
            // The grid parameter itself is the whole argument; no row data travels with it.
            if (parameter is GridTemplateParameter<Plugin>)
            {
                TemplateGridAllRowsDeleteCommand<Plugin>.Instance.Execute(parameter);
                // ExecuteSuccess is read from the shared template singleton right after the call,
                // and a false value skips the script line, so the history never replays a deletion
                // reported as failed.
                if (TemplateGridAllRowsDeleteCommand<Plugin>.Instance.ExecuteSuccess != false)
                {
                    string script = ToScript(parameter);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }


        /// <summary>
        /// Zrušní příkazu.
        /// </summary>
        /// <param name="stamp"></param>
        public override void Undo(CommandStamp stamp)
        {
            // The stamp is processed by the base UndoAndLink with the plug-in and function
            // collections; Redo passes the same pair to RedoAndLink.
            base.UndoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }


        /// <summary>
        /// Znovu provede příkaz.
        /// </summary>
        /// <param name="stamp"></param>
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.Plugins, DataCenter.Instance.AmFunctions);
        }

        /// <summary>
        /// Z parametru vytvoří text příkazu ve scriptu.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public string ToScript(object parameter)
        {
            if (parameter is GridTemplateParameter<Plugin>)
            {
                TemplateParameter<Plugin> param = parameter as GridTemplateParameter<Plugin>;
                // Values and names pair by position, so plug-in P with grid parameter rows pairs P
                // with name and rows with parameter, read back as args[0] and args[1].
                string plugin = ConvertHelper.ToStringSeparatedByComma(new object[] { param.ParentObject.Name, param.Name }, new string[] { "name", "parameter" });

                // The group name is added only for a parameter inside a group; TryParseScript
                // reads it as args[2] and treats null as no group.
                if (param.ParentGroupParameter != null)
                {
                    string groupParameterName = param.ParentGroupParameter.Name;
                    plugin += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] { groupParameterName }, new string[] { "groupParameter" });
                }

                return ScriptManager.CreateScript(this.GetType().Name, plugin, string.Empty);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Převede text skriptu na argumenty příkazu.
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly three arguments are required: plug-in, parameter and the group slot.
            if (args.Length == 3)
            {
                string plugininName = args[0].ToString();
                string parameterName = args[1].ToString();
                string groupParameterName = args[2] != null ? args[2].ToString() : null;

                Plugin plugin;
                // When ActiveState holds a plug-in with the scripted name, that object is used
                // directly. Otherwise the name is searched in DataCenter's plug-ins, and a miss
                // returns false.
                if (ActiveState.PluginObject != null &&
                    (ActiveState.PluginObject as Plugin).Name == plugininName)
                {
                    plugin = ActiveState.PluginObject as Plugin;
                }
                else if (!FindHelper.TryFindEntity(plugininName, DataCenter.Instance.Plugins, out plugin))
                {
                    return false;
                }


                System.Collections.Generic.Dictionary<string, TemplateParameter<Plugin>> pluginParameters;
                // The group name picks the parameter dictionary, so a grid inside a group is found
                // only through its scripted group name.
                if (!ScriptHelper.TryGetPluginParameters(plugin, groupParameterName, out pluginParameters))
                    return false;

                TemplateParameter<Plugin> parameterToSend;
                if (!FindHelper.TryFindEntity(parameterName, pluginParameters, out parameterToSend))
                {
                    return false;
                }

                // A parameter with the right name but another template type is reported and
                // rejected, leaving result null.
                if (!(parameterToSend is GridTemplateParameter<Plugin>))
                {
                    RegularMessages.ErrorNotTypeOf(parameterToSend.Name, "GridTemplateParameter");
                    return false;
                }

                // The result is the grid parameter alone, the same shape DoExecute checks for.
                result = parameterToSend as GridTemplateParameter<Plugin>;
                return true;
            }

            return false;
        }
    }
}
