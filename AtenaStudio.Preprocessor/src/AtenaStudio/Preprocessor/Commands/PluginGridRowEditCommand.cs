/*
 * Records an edit of one cell of a plugin's grid parameter as a replayable script line. The actual
 * change is handed to the generic TemplateGridRowEditCommand<Plugin>, and this command adds the
 * script only when that command did not report failure. Undo and redo go through the Plugins and
 * AmFunctions collections. ToScript and TryParseScript convert in opposite directions between a
 * tuple (column parameter, row index, value, unit) and a script naming plugin, grid, column and
 * row. During parsing, the plugin held in ActiveState.PluginObject wins over the stored plugins,
 * so scripts replayed while a plugin is being created or edited reach that instance.
 */
using System;
using System.Collections.Generic;

using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Класс команды PluginGridRowEditCommand
    /// </summary>
    public sealed class PluginGridRowEditCommand : UndoableCommand, IScriptable
    {
        #region Singleton
        private static readonly PluginGridRowEditCommand _instance;

        static PluginGridRowEditCommand()
        {
            _instance = new PluginGridRowEditCommand();
        }

        /// <summary>
        /// Свойство для доступа к экземпляру класса
        /// </summary>
        public static PluginGridRowEditCommand Instance { get { return _instance; } }

        private PluginGridRowEditCommand()
            : base(string.Empty)
        {


        }
        #endregion



        /// <summary>
        /// Функция, определяющая действия при выполнении команды
        /// </summary>
        /// <param name="parameter">Параметр команды</param>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<TemplateParameter<Plugin>, int, string, string>)
            {
                // The nested command performs the cell change itself; this command only writes the
                // script line.
                TemplateGridRowEditCommand<Plugin>.Instance.Execute(parameter);
                // ExecuteSuccess is compared with false, so a null result also records the script;
                // only an explicit failure skips it.
                if (TemplateGridRowEditCommand<Plugin>.Instance.ExecuteSuccess != false)
                {
                    string script = ToScript(parameter);
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                }
            }
            else throw new NotImplementedException();
        }


        /// <summary>
        /// Функция для отмены команды
        /// </summary>
        /// <param name="stamp">Штамп отменённой команды</param>
        public override void Undo(CommandStamp stamp)
        {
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
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateParameter<Plugin>, int, string, string>)
            {
                Tuple<TemplateParameter<Plugin>, int, string, string> parameterPack = parameter as Tuple<TemplateParameter<Plugin>, int, string, string>;

                // Plugin, grid and column names are reached through the column parameter's
                // parents, so Item1 must be a column whose ParentObject and ParentGridParameter
                // are set.
                string pluginName = parameterPack.Item1.ParentObject.Name;
                string parameterName = parameterPack.Item1.ParentGridParameter.Name;
                string columnName = parameterPack.Item1.Name;
                int gridIndex = parameterPack.Item2;
                string value = parameterPack.Item3;
                string unitName = parameterPack.Item4;

                string script = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { pluginName, parameterName, columnName, gridIndex, value, unitName },
                    new string[] { "name", "parameter", "column", "index", "value", "unit" });


                // The group name is appended only for columns inside a group parameter, so scripts
                // for columns outside a group carry six named values.
                if (parameterPack.Item1.ParentGroupParameter != null)
                {
                    string group = parameterPack.Item1.ParentGroupParameter.Name;
                    script += ", " + ConvertHelper.ToStringSeparatedByComma(new object[] { group }, new string[] { "groupParameter" });
                }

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

            // Seven arguments are required; the unit and group slots may be null, which the
            // null-conditional reads below turn into null strings.
            if (args.Length == 7)
            {
                string pluginName = args[0].ToString();
                string gridParameterName = args[1].ToString();
                string columnName = args[2].ToString();
                string rowIndex = args[3].ToString();
                // The value goes through the ToInvariantString extension while the other arguments
                // use ToString.
                string value = args[4].ToInvariantString();
                string unit = args[5]?.ToString();
                string groupParameter = args[6]?.ToString();

                Plugin plugin;
                // The active plugin is used only when its name matches the script, so a plugin in
                // the middle of creation or editing is reached by name before it is looked up in
                // the collection.
                if (ActiveState.PluginObject != null && (ActiveState.PluginObject as Plugin).Name == pluginName)
                {
                    plugin = ActiveState.PluginObject as Plugin;
                }
                else
                {
                    if (!FindHelper.TryFindEntity(pluginName, DataCenter.Instance.Plugins, out plugin))
                        return false;
                }

                // Parameters are fetched with the optional group name, so a column inside a group
                // is found only if the script named that group.
                if (!ScriptHelper.TryGetPluginParameters(plugin, groupParameter, out Dictionary<string, TemplateParameter<Plugin>> allPluginParameters))
                    return false;

                if (!FindHelper.TryFindEntity(gridParameterName, allPluginParameters, out TemplateParameter<Plugin> templateParameter))
                    return false;
                // A name that matches a parameter of another kind is reported as an error rather
                // than treated as a grid.
                if (!(templateParameter is GridTemplateParameter<Plugin>))
                {
                    RegularMessages.ErrorNotTypeOf(templateParameter.Name, typeof(GridTemplateParameter<Plugin>).ToString());
                    return false;
                }

                GridTemplateParameter<Plugin> gridTemplateParameter = templateParameter as GridTemplateParameter<Plugin>;
                TemplateParameter<Plugin> columnParameter = null;
                // Columns are matched by exact string equality and the first match is used.
                foreach (TemplateParameter<Plugin> column in gridTemplateParameter.Columns)
                    if (column.Name == columnName)
                    {
                        columnParameter = column;
                        break;
                    }

                // A missing column is reported with its name before returning false.
                if (columnParameter == null)
                {
                    RegularMessages.ErrorNotFoundEntity("Plugin column", columnName);
                    return false;
                }

                // The row index is parsed only after all names resolve; a non-numeric index makes
                // parsing fail without a message here.
                if (!ParserHelper.TryParse(rowIndex, out int gridIndex))
                    return false;

                // Item1 is the column parameter object, the same shape ToScript reads, so a parsed
                // script can be executed and written back as the same script line.
                result = new Tuple<TemplateParameter<Plugin>, int, string, string>(
                    columnParameter, gridIndex, value, unit);
                return true;
            }
            return false;
        }
        #endregion
    }
}
