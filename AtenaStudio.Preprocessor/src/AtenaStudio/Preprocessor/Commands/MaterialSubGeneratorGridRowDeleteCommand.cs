/*
 * Deletes one row, chosen by index, from a grid parameter of a material's sub-generator, as an
 * undoable, scriptable command with one shared instance. DoExecute passes the grid parameter and
 * the index to the generic template grid row delete command. Unless that command reports failure,
 * DoExecute writes a script naming the material, the sub-generator, the parameter and the index.
 * TryParseScript turns those four values back into the tuple that DoExecute accepts. Undo and Redo
 * roll the stamp across the materials and AM functions collections and relink them.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using AtenaStudio.Preprocessor.Data.Materials;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Data.Templating;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using System;

    public sealed class MaterialSubGeneratorGridRowDeleteCommand : UndoableCommand, IScriptable
    {
        private static readonly MaterialSubGeneratorGridRowDeleteCommand _instance;

        static MaterialSubGeneratorGridRowDeleteCommand()
        {
            _instance = new MaterialSubGeneratorGridRowDeleteCommand();
        }

        private MaterialSubGeneratorGridRowDeleteCommand() : base(string.Empty)
        { }

        public static MaterialSubGeneratorGridRowDeleteCommand Instance => _instance;

        protected override void DoExecute(object parameter)
        {
            if(parameter is Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>, int>)
            {
                var tuple = parameter as Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>, int>;

                // The generator is dropped here; only the grid parameter and the row index reach
                // the inner command, which performs the delete.
                TemplateGridRowDeleteCommand<Material>.Instance.Execute(
                    new Tuple<GridTemplateParameter<Material>, int>(tuple.Item2, tuple.Item3));

                // Only an explicit false skips the script, so a failed delete leaves no history
                // entry.
                if(TemplateGridRowDeleteCommand<Material>.Instance.ExecuteSuccess != false)
                {
                    string script = this.ToScript(parameter);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Materials and AM functions are both rolled back and relinked, in the same way as the
            // row add command.
            UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }

        public string ToScript(object parameter)
        {
            if(parameter is Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>, int>)
            {
                var tuple = parameter as Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>, int>;
                // The index goes last as a plain number. Deleting row 3 writes the material,
                // sub-generator and parameter names followed by 3, under the four names listed
                // below.
                string script = ConvertHelper.ToStringSeparatedByComma(new object[]
                    {
                        tuple.Item1.ParentObject.Name,
                        tuple.Item1.Name,
                        tuple.Item2.Name,
                        tuple.Item3
                    },
                    new string[]
                    {
                        "material", "subGenerator", "parameter", "index"
                    });

                return ScriptManager.CreateScript(this.GetType().Name, script);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Four arguments are required, and the first three are resolved the same way as in the
            // row add command's parser. Any other count fails without a message.
            if(args.Length == 4)
            {
                string materialName = args[0].ToString();
                string subGenKey = args[1].ToString();
                string gridParamName = args[2].ToString();

                Material material;
                if(!FindHelper.TryFindEntity(materialName, DataCenter.Instance.Materials, out material))
                {
                    return false;
                }

                TemplateGenerator<Material> subGen;
                // The scripted key is mapped through the material's prototype before the
                // sub-generator lookup.
                if(!FindHelper.TryFindEntity(
                    TemplatesManager.GetGenOrSubGenKey(material.Prototype, subGenKey),
                    material.SubGenerators, out subGen))
                {
                    return false;
                }

                TemplateParameter<Material> gridParam;
                if(!FindHelper.TryFindEntity(gridParamName, subGen.Parameters, out gridParam))
                {
                    return false;
                }

                // Rows exist only on grid parameters, so a parameter of another kind is reported
                // and rejected.
                if(!(gridParam is GridTemplateParameter<Material>))
                {
                    RegularMessages.ErrorNotTypeOf(gridParam.Name, "GridTemplateParameter");
                    return false;
                }

                int index;
                // The index is parsed last, after every name has been resolved; a value that does
                // not parse as an integer fails the whole script.
                if(!ParserHelper.TryParse(args[3].ToString(), out index, MessageDisplayType.MLCenter, true))
                {
                    return false;
                }

                result = new Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>, int>(
                    subGen, gridParam as GridTemplateParameter<Material>, index);

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
