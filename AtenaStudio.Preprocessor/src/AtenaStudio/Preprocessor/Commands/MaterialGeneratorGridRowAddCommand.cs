/*
 * Adds a row to a grid-type parameter of a material's generator, as a singleton undoable command
 * that can also be recorded and replayed as a script. DoExecute hands the grid parameter to the
 * generic TemplateGridRowAddCommand<Material>. When that succeeds, it writes a script line naming
 * the material and the grid. TryParseScript turns such a line back into the grid parameter that
 * DoExecute expects, and undo and redo go through the base class with the materials and
 * AmFunctions collections.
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
using AtenaStudio.Preprocessor.Data.Materials;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MaterialGeneratorGridRowAddCommand : UndoableCommand, IScriptable
    {
        private static readonly MaterialGeneratorGridRowAddCommand _instance;
        static MaterialGeneratorGridRowAddCommand()
        {
            _instance = new MaterialGeneratorGridRowAddCommand();
        }
        public static MaterialGeneratorGridRowAddCommand Instance => _instance;

        private MaterialGeneratorGridRowAddCommand() : base(String.Empty) { }

        /// <summary>
        /// Only a GridTemplateParameter&lt;Material&gt; is accepted. The row itself is added by the
        /// generic command, and this wrapper only adds the script record.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if(parameter is GridTemplateParameter<Material>)
            {
                TemplateGridRowAddCommand<Material>.Instance.Execute(parameter);

                // The script is recorded unless the generic command reports ExecuteSuccess as
                // false, so a failed add leaves no line in the script history.
                if(TemplateGridRowAddCommand<Material>.Instance.ExecuteSuccess != false)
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
            // Passes both the materials and the AmFunctions collections to the base undo together
            // with the stamp.
            base.UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }
        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }

        public string ToScript(object parameter)
        {
            if(parameter is GridTemplateParameter<Material>)
            {
                GridTemplateParameter<Material> gritParam = parameter as GridTemplateParameter<Material>;
                // Produces the named arguments name (the owning material, taken from ParentObject)
                // and parameter (the grid), in the order TryParseScript reads them back as args[0]
                // and args[1].
                string parama = new object[]
                {
                    gritParam.ParentObject.Name,
                    gritParam.Name
                }
                .ToStringSeparatedByComma(new string[] { "name", "parameter" });

                return ScriptManager.CreateScript(GetType().Name, parama);
            }
            throw new NotImplementedException();
        }
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any argument count other than two fails without a message.
            if(args.Length == 2)
            {
                var nameMaterial = args[0].ToString();
                var nameParam = args[1].ToString();

                if(!FindHelper.TryFindEntity(nameMaterial, DataCenter.Instance.Materials, out Material material)) { return false; }
                // The parameter is searched only among the found material's generator parameters,
                // so a parameter with the same name under another material is not matched.
                if(!FindHelper.TryFindEntity(nameParam, material.Generator.Parameters, out TemplateParameter<Material> tempPar)) { return false; }

                if(tempPar is GridTemplateParameter<Material>)
                {
                    result = tempPar as GridTemplateParameter<Material>;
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
