/*
 * Sets the value and unit of one cell in a grid-type parameter of a material's generator, as a
 * singleton undoable, scriptable command. The command parameter is a tuple of the column
 * parameter, row index, value text and unit text. The grid and the material are reached from the
 * column through ParentGridParameter and ParentObject. DoExecute forwards the tuple to the generic
 * TemplateGridRowEditCommand<Material> and records a script line on success. TryParseScript
 * resolves the material, grid and column by name to rebuild the tuple.
 */
using System;

using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.Messaging;
using MessageDisplayType = AtenaStudio.Preprocessor.Messaging.MessageDisplayType;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MaterialGeneratorGridRowEditCommand : UndoableCommand, IScriptable
    {
        private static readonly MaterialGeneratorGridRowEditCommand _instance;
        static MaterialGeneratorGridRowEditCommand()
        {
            _instance = new MaterialGeneratorGridRowEditCommand();
        }
        public static MaterialGeneratorGridRowEditCommand Instance => _instance;

        private MaterialGeneratorGridRowEditCommand() : base(String.Empty) { }

        protected override void DoExecute(object parameter)
        {
            // Item1 is the column, not the grid; ToScript relies on this to reach the grid through
            // ParentGridParameter.
            if(parameter is Tuple<TemplateParameter<Material>, int, string, string>)
            {
                TemplateGridRowEditCommand<Material>.Instance.Execute(parameter);

                // No script line is recorded when the generic edit reports ExecuteSuccess as
                // false.
                if(TemplateGridRowEditCommand<Material>.Instance.ExecuteSuccess != false)
                {
                    string script = ToScript(parameter);

                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            base.UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }

        public string ToScript(object parameter)
        {
            if(parameter is Tuple<TemplateParameter<Material>, int, string, string>)
            {
                Tuple<TemplateParameter<Material>, int, string, string> tupleParameter = parameter as Tuple<TemplateParameter<Material>, int, string, string>;
                TemplateParameter<Material> templateParameter = tupleParameter.Item1;
                int index = tupleParameter.Item2;
                string val = tupleParameter.Item3;
                string unit = tupleParameter.Item4;
                // Writes six named arguments in the order TryParseScript reads them: material,
                // grid, column, row index, value, unit. For example, column E of grid G in
                // material Steel, row 0, value 200 and unit GPa gives Steel, G, E, 0, 200, GPa.
                string methodParameters = new object[]{ templateParameter.ParentObject.Name, (templateParameter.ParentGridParameter).Name,
                                                templateParameter.Name, index, val, unit}.ToStringSeparatedByComma(new string[] { "name", "parameter", "column", "index", "value", "unit" });

                return ScriptManager.CreateScript(GetType().Name, methodParameters);
            }
            throw new NotImplementedException();
        }
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any argument count other than six fails without a message.
            if(args.Length == 6)
            {
                var nameMaterial = args[0].ToString();
                var nameParam = args[1].ToString();
                var nameColumn = args[2].ToString();
                var indexString = args[3].ToString();
                // The value goes through the ToInvariantString extension. The unit uses a
                // null-conditional call, so a null unit argument stays null instead of throwing.
                var val = args[4].ToInvariantString();
                var unit = args[5]?.ToString();

                if(!FindHelper.TryFindEntity(nameMaterial, DataCenter.Instance.Materials, out Material material)) { return false; }
                if(!FindHelper.TryFindEntity(nameParam, material.Generator.Parameters, out TemplateParameter<Material> tempPar)) { return false; }

                if(!(tempPar is GridTemplateParameter<Material>))
                {
                    RegularMessages.ErrorNotTypeOf(tempPar.Name, typeof(GridTemplateParameter<Material>).ToString());
                    return false;
                }
                else
                {
                    GridTemplateParameter<Material> gridParam = tempPar as GridTemplateParameter<Material>;
                    TemplateParameter<Material> column = null;

                    // Columns are matched by exact, case-sensitive name, and the first match wins
                    // if two columns share a name.
                    foreach(TemplateParameter<Material> col in gridParam.Columns)
                    {
                        if(col.Name == nameColumn)
                        {
                            column = col;
                            break;
                        }
                    }
                    if(column == null)
                    {
                        RegularMessages.ErrorNotFoundEntity("Material generator column", nameColumn);
                        return false;
                    }

                    // The index is parsed last, so an unknown column is reported before a bad
                    // index.
                    if(!ParserHelper.TryParse(indexString, out int index, MessageDisplayType.Box, true)) { return false; }
                    // The result carries the column that was found, matching the tuple shape
                    // DoExecute accepts.
                    result = new Tuple<TemplateParameter<Material>, int, string, string>(column, index, val, unit);
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
