/*
 * Deletes one row, chosen by index, from a grid-type parameter of a material's generator, as a
 * singleton undoable command that is also scriptable. The command parameter is a tuple of the grid
 * parameter and the row index. DoExecute passes it unchanged to the generic
 * TemplateGridRowDeleteCommand<Material> and records a script line only when that succeeds.
 * TryParseScript rebuilds the same tuple from the script's material name, grid name and index, and
 * undo and redo go through the base class with the materials and AmFunctions collections.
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

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MaterialGeneratorGridRowDeleteCommand : UndoableCommand, IScriptable
    {
        private static readonly MaterialGeneratorGridRowDeleteCommand _instance;
        static MaterialGeneratorGridRowDeleteCommand()
        {
            _instance = new MaterialGeneratorGridRowDeleteCommand();
        }
        public static MaterialGeneratorGridRowDeleteCommand Instance => _instance;

        private MaterialGeneratorGridRowDeleteCommand() : base(String.Empty) { }

        protected override void DoExecute(object parameter)
        {
            // The tuple is forwarded unchanged to the generic delete command, which does the
            // actual removal.
            if(parameter is Tuple<GridTemplateParameter<Material>, int>)
            {
                TemplateGridRowDeleteCommand<Material>.Instance.Execute(parameter);

                // An ExecuteSuccess of false skips the script record, so the history holds only
                // deletions that went through.
                if(TemplateGridRowDeleteCommand<Material>.Instance.ExecuteSuccess != false)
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
            if(parameter is Tuple<GridTemplateParameter<Material>, int>)
            {
                Tuple<GridTemplateParameter<Material>, int> tupleParameter = parameter as Tuple<GridTemplateParameter<Material>, int>;
                GridTemplateParameter<Material> gritParam = tupleParameter.Item1;
                int index = tupleParameter.Item2;
                // Writes three named arguments: name is the owning material, parameter is the grid
                // and index is the row. For example, material Steel, grid G and row 2 give the
                // values Steel, G, 2 in that order.
                string methodParameters = new object[] { gritParam.ParentObject.Name, gritParam.Name, index }.ToStringSeparatedByComma(new string[] { "name", "parameter", "index" });

                return ScriptManager.CreateScript(GetType().Name, methodParameters);
            }
            throw new NotImplementedException();
        }
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly three arguments are required; any other count fails without a message.
            if(args.Length == 3)
            {
                var nameMaterial = args[0].ToString();
                var nameParam = args[1].ToString();

                if(!FindHelper.TryFindEntity(nameMaterial, DataCenter.Instance.Materials, out Material material)) { return false; }
                if(!FindHelper.TryFindEntity(nameParam, material.Generator.Parameters, out TemplateParameter<Material> tempPar)) { return false; }

                if(tempPar is GridTemplateParameter<Material>)
                {
                    // The index is parsed only after the material and the grid are found, and a
                    // parse failure returns false. Its range against the grid's rows is not
                    // checked here.
                    if(!ParserHelper.TryParse(args[2].ToString(), out int index, MessageDisplayType.Box, true)) { return false; }

                    result = new Tuple<GridTemplateParameter<Material>, int>(tempPar as GridTemplateParameter<Material>, index);
                    return true;
                }
                else
                {
                    RegularMessages.ErrorNotTypeOf(tempPar.Name, "GridTemplateParameter");
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
    }
}
