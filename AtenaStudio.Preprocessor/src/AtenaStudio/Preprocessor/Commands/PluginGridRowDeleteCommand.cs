/*
 * Deletes one row, chosen by index, from a grid-type template parameter of a plug-in, with undo,
 * redo and script recording. DoExecute hands a tuple of grid parameter and row index to the
 * singleton TemplateGridRowDeleteCommand<Plugin>. It records a script line unless that command
 * reported failure. ToScript writes plug-in name, parameter name, index and an optional group
 * name, and TryParseScript resolves them back into the same tuple. Undo and Redo pass the stamp to
 * the base class with DataCenter's plug-in and function collections.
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
    using System.Collections.Generic;

    /// <summary>
    /// Mazání radku parametru typu <see cref="GridTemplateParameter{T}"/> plug-inu.
    /// </summary>
    public sealed class PluginGridRowDeleteCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Instance <see cref="PluginGridRowDeleteCommand"/>.
        /// </summary>
        private static readonly PluginGridRowDeleteCommand _instance;

        /// <summary>
        /// <see cref="PluginGridRowDeleteCommand"/>.
        /// </summary>
        static PluginGridRowDeleteCommand()
        {
            // The static constructor creates the single shared instance; the private constructor
            // prevents others.
            _instance = new PluginGridRowDeleteCommand();
        }

        /// <summary>
        /// Získá instanci <see cref="PluginGridRowDeleteCommand"/>.
        /// </summary>
        public static PluginGridRowDeleteCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        private PluginGridRowDeleteCommand()
            : base(string.Empty)
        {
        }

        /// <summary>
        /// Akce příkazu.
        /// </summary>
        /// <param name="parameter">Parametr.</param>
        //Parameter:
        //- Item1 - GridTemplateParameter<Plugin>
        //- Item2 - index
        protected override void DoExecute(object parameter)
        {
            // Only a tuple of grid parameter and int index is accepted. The index is passed on
            // unchecked, and any other argument reaches the exception below.
            if (parameter is Tuple<GridTemplateParameter<Plugin>, int>)
            {
                TemplateGridRowDeleteCommand<Plugin>.Instance.Execute(parameter);
                // A false ExecuteSuccess on the shared template singleton skips the script, so a
                // rejected deletion is not replayed.
                if (TemplateGridRowDeleteCommand<Plugin>.Instance.ExecuteSuccess != false)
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
            if (parameter is Tuple<GridTemplateParameter<Plugin>, int>)
            {
                Tuple<GridTemplateParameter<Plugin>, int> param = parameter as Tuple<GridTemplateParameter<Plugin>, int>;
                TemplateParameter<Plugin> parameterTemplate = param.Item1;
                int index = param.Item2;
                // Values pair with names by position, so the index lands third. For example,
                // plug-in P, grid rows and index 2 pair as name, parameter and index, read back as
                // args[0], args[1] and args[2].
                string plugin = ConvertHelper.ToStringSeparatedByComma(new object[] { parameterTemplate.ParentObject.Name, parameterTemplate.Name, index }, new string[] { "name", "parameter", "index" });

                // The group name comes after the index and only for a grouped parameter, which is
                // why TryParseScript reads it from args[3].
                if (parameterTemplate.ParentGroupParameter != null)
                {
                    string groupParameterName = parameterTemplate.ParentGroupParameter.Name;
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

            // Four arguments are required: plug-in, parameter, index and the group slot, with null
            // in the last meaning no group.
            if (args.Length == 4)
            {
                string pluginName = args[0].ToString();
                string parameterName = args[1].ToString();
                // The group name is read from the fourth slot, not the third, because the index
                // sits between parameter and group.
                string groupParameterName = args[3] != null ? args[3].ToString() : null;

                Plugin plugin;
                // A plug-in in ActiveState with the scripted name is reused. Otherwise
                // DataCenter's plug-ins are searched, and a miss returns false.
                if (ActiveState.PluginObject != null &&
                    (ActiveState.PluginObject as Plugin).Name == pluginName)
                {
                    plugin = ActiveState.PluginObject as Plugin;
                }
                else if (!FindHelper.TryFindEntity(pluginName, DataCenter.Instance.Plugins, out plugin))
                {
                    return false;
                }

                System.Collections.Generic.Dictionary<string, TemplateParameter<Plugin>> pluginParameters;
                // The group name decides which parameter dictionary is searched for the grid.
                if (!ScriptHelper.TryGetPluginParameters(plugin, groupParameterName, out pluginParameters))
                    return false;

                TemplateParameter<Plugin> parameterToSend;
                if (!FindHelper.TryFindEntity(parameterName, pluginParameters, out parameterToSend))
                {
                    return false;
                }

                // A same-named parameter of another template type is reported and rejected.
                if (!(parameterToSend is GridTemplateParameter<Plugin>))
                {
                    RegularMessages.ErrorNotTypeOf(parameterToSend.Name, "GridTemplateParameter");
                    return false;
                }

                int index;
                // The index is parsed only after every lookup succeeds. For ("P", "rows", "2",
                // null) it yields 2; an unparsable value returns false with result still null. Its
                // range is not checked here.
                if (!ParserHelper.TryParse(args[2].ToString(), out index))
                    return false;

                // The tuple matches the type DoExecute checks for, so the parsed result can go
                // straight to Execute.
                result = new Tuple<GridTemplateParameter<Plugin>, int>(parameterToSend as GridTemplateParameter<Plugin>, index);
                return true;
            }

            return false;
        }
    }
}
