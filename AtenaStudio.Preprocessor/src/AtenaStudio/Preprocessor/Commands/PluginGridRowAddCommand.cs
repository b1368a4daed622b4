/*
 * Adds a row to a grid-type template parameter of a plug-in through the singleton
 * TemplateGridRowAddCommand<Plugin>, with undo, redo and script recording. DoExecute delegates the
 * work, then writes a script line unless the template command reported failure. Undo and Redo pass
 * the stamp to the base class with DataCenter's plug-in and function collections. The script line
 * names only the plug-in, the grid parameter and an optional group. No row values or position are
 * written, and TryParseScript turns those names back into the grid parameter that DoExecute takes.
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
    /// Přidání radku parametru typu <see cref="GridTemplateParameter{T}"/> plug-inu.
    /// </summary>
    public sealed class PluginGridRowAddCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Instance <see cref="PluginGridRowAddCommand"/>.
        /// </summary>
        private static readonly PluginGridRowAddCommand _instance;

        /// <summary>
        /// <see cref="PluginGridRowAddCommand"/>.
        /// </summary>
        static PluginGridRowAddCommand()
        {
            // The single shared instance is created once here; the private constructor prevents
            // any other.
            _instance = new PluginGridRowAddCommand();
        }

        /// <summary>
        /// Získá instanci <see cref="PluginGridRowAddCommand"/>.
        /// </summary>
        public static PluginGridRowAddCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        private PluginGridRowAddCommand()
            : base(string.Empty)
        {
        }

        /// <summary>
        /// Akce příkazu.
        /// </summary>
        /// <param name="parameter">Parametr.</param>
        // Parameter: GridTemplateParameter<Plugin>.
        protected override void DoExecute(object parameter)
        {
            // The argument is the grid parameter alone; anything else, null included, reaches the
            // exception below.
            if (parameter is GridTemplateParameter<Plugin>)
            {
                TemplateGridRowAddCommand<Plugin>.Instance.Execute(parameter);
                // A false ExecuteSuccess on the shared template singleton skips the script, so a
                // rejected add is not replayed; any other value records it.
                if (TemplateGridRowAddCommand<Plugin>.Instance.ExecuteSuccess != false)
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
            // collections; Redo mirrors this with RedoAndLink.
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
                GridTemplateParameter<Plugin> param = parameter as GridTemplateParameter<Plugin>;
                // Plug-in and parameter names pair positionally with name and parameter, and
                // TryParseScript reads them back as args[0] and args[1].
                string plugin = ConvertHelper.ToStringSeparatedByComma(new object[] { param.ParentObject.Name, param.Name }, new string[] { "name", "parameter" });
                // A group name is appended only when the grid sits inside a group; otherwise
                // TryParseScript expects null in args[2].
                if (param.ParentGroupParameter != null)
                {
                    string groupParameterName = param.ParentGroupParameter.Name;
                    plugin += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] { groupParameterName }, new string[] { "groupParameter" });
                }

                // The runtime class name becomes the script command name, so renaming the class
                // changes recorded scripts.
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

            // Exactly three arguments are required; any other count returns false with result
            // still null.
            if (args.Length == 3)
            {
                string plugininName = args[0].ToString();
                string parameterName = args[1].ToString();
                string groupParameterName = args[2] != null ? args[2].ToString() : null;

                Plugin plugin;
                // A plug-in in ActiveState with a matching name is used directly. Otherwise the
                // name is looked up in DataCenter's plug-ins, and a failed lookup ends the parse.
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
                // The group name selects the parameter dictionary searched next, so a grouped
                // parameter is found only when its group was scripted.
                if (!ScriptHelper.TryGetPluginParameters(plugin, groupParameterName, out pluginParameters))
                    return false;

                TemplateParameter<Plugin> parameterToSend;
                if (!FindHelper.TryFindEntity(parameterName, pluginParameters, out parameterToSend))
                {
                    return false;
                }

                // A same-named parameter of a non-grid template type is reported through
                // RegularMessages and rejected.
                if (!(parameterToSend is GridTemplateParameter<Plugin>))
                {
                    RegularMessages.ErrorNotTypeOf(parameterToSend.Name, "GridTemplateParameter");
                    return false;
                }

                // The grid parameter is returned as is, matching what DoExecute checks for.
                result = parameterToSend;
                return true;
            }

            return false;
        }
    }
}
