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
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Data.Templating;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Změna funkce plug-inu.
    /// </summary>
    public sealed class PluginFunctionChangeCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Instance <see cref="PluginFunctionChangeCommand"/>.
        /// </summary>
        private static readonly PluginFunctionChangeCommand _instance;

        /// <summary>
        /// <see cref="PluginFunctionChangeCommand"/>.
        /// </summary>
        static PluginFunctionChangeCommand()
        {
            // The static constructor creates the single instance, and the private constructor
            // prevents any other, so every caller shares Instance.
            _instance = new PluginFunctionChangeCommand();
        }

        /// <summary>
        /// Získá instanci <see cref="PluginFunctionChangeCommand"/>.
        /// </summary>
        public static PluginFunctionChangeCommand Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Konstruktor.
        /// </summary>
        private PluginFunctionChangeCommand()
        {
        }

        /// <summary>
        /// Akce <see cref="PluginFunctionChangeCommand"/>.
        /// </summary>
        /// <param name="parameter">Parametr.</param>
        //Parameter:
        //- Item1 - Group template Parameter.
        //- Item2 - Původní funkce.
        //- Item3 - Nová funkce.
        protected override void DoExecute(object parameter)
        {
            // Only this exact tuple type of parameter, previous function and new function is
            // accepted; any other argument, null included, reaches the exception below.
            if (parameter is Tuple<FunctionTemplateParameter<Plugin>, AmFunction, AmFunction>)
            {
                // The unchanged tuple goes to the template command, and the script line is built
                // from the same tuple afterwards, without reading ExecuteSuccess.
                TemplateFunctionChangeCommand<Plugin>.Instance.Execute(parameter);
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Z parametru vytvoří text příkazu ve scriptu.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<FunctionTemplateParameter<Plugin>, AmFunction, AmFunction>)
            {
                Tuple<FunctionTemplateParameter<Plugin>, AmFunction, AmFunction> param = parameter as Tuple<FunctionTemplateParameter<Plugin>, AmFunction, AmFunction>;
                // Values and names are paired by position, so plug-in P, parameter f and functions
                // A and B pair as name, parameter, previousFunction and newFunction, which
                // TryParseScript reads back as args[0] to args[3].
                string plugin = ConvertHelper.ToStringSeparatedByComma(new object[] { param.Item1.ParentObject.Name, param.Item1.Name, param.Item2.Name, param.Item3.Name }, new string[] { "name", "parameter", "previousFunction", "newFunction" });
                // The group name is appended only for a parameter inside a group; TryParseScript
                // treats a null fifth argument as no group.
                if (param.Item1.ParentGroupParameter != null)
                {
                    string groupParameterName = param.Item1.ParentGroupParameter.Name;
                    plugin += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] { groupParameterName }, new string[] { "groupParameter" });
                }

                // The command name in the script is the runtime class name, so renaming the class
                // changes the text of recorded scripts.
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

            // Exactly five arguments are required; any other count returns false with result still
            // null.
            if (args.Length == 5)
            {
                string pluginName = args[0].ToString();
                string parameterName = args[1].ToString();
                string prevFuncName = args[2].ToString();
                string newFuncName = args[3].ToString();
                string groupParameterName = args[4] != null ? args[4].ToString() : null;

                Plugin plugin;
                // The plug-in is looked up by name only in DataCenter's plug-in collection, with
                // no ActiveState shortcut.
                if (!FindHelper.TryFindEntity(pluginName, DataCenter.Instance.Plugins, out plugin))
                {
                    return false;
                }

                Dictionary<string, TemplateParameter<Plugin>> pluginParameters;
                // The group name selects which parameter dictionary is searched, so a parameter
                // inside a group is found only when its group name was scripted.
                if (!ScriptHelper.TryGetPluginParameters(plugin, groupParameterName, out pluginParameters))
                    return false;

                TemplateParameter<Plugin> parameterToSend;
                if (!FindHelper.TryFindEntity(parameterName, pluginParameters, out parameterToSend))
                {
                    return false;
                }

                // A parameter with the right name but another template type is reported through
                // RegularMessages and rejected.
                FunctionTemplateParameter<Plugin> parameter = parameterToSend as FunctionTemplateParameter<Plugin>;
                if (parameter == null)
                {
                    RegularMessages.ErrorNotTypeOf(parameterToSend.Name, "FunctionTemplateParameter");
                    return false;
                }

                AmFunction prevFunction;
                // Both function names are resolved in the same AmFunctions collection, and a miss
                // on either one fails the whole parse.
                if (!FindHelper.TryFindEntity(prevFuncName, DataCenter.Instance.AmFunctions, out prevFunction))
                {
                    return false;
                }

                AmFunction newFunction;
                if (!FindHelper.TryFindEntity(newFuncName, DataCenter.Instance.AmFunctions, out newFunction))
                {
                    return false;
                }

                // The tuple has the type and item order that DoExecute checks for, so the parsed
                // result can go straight to Execute.
                result = new Tuple<FunctionTemplateParameter<Plugin>, AmFunction, AmFunction>(parameter, prevFunction, newFunction);

                return true;
            }

            return false;
        }
    }
}
