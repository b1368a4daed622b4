/*
 * Adds a row to a grid parameter of a material's sub-generator as an undoable, scriptable command
 * with one shared instance. DoExecute passes only the grid parameter to the generic template grid
 * row add command. When that command has not reported failure, DoExecute writes a script naming
 * the material, the sub-generator and the parameter. TryParseScript resolves those three names
 * back into the generator/parameter tuple that DoExecute accepts. Undo and Redo roll the stamp
 * back or forward across both the materials and the AM functions collections and relink them.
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

    public sealed class MaterialSubGeneratorGridRowAddCommand : UndoableCommand, IScriptable
    {
        private static readonly MaterialSubGeneratorGridRowAddCommand _instance;

        static MaterialSubGeneratorGridRowAddCommand()
        {
            _instance = new MaterialSubGeneratorGridRowAddCommand();
        }

        private MaterialSubGeneratorGridRowAddCommand() : base(string.Empty)
        { }

        public static MaterialSubGeneratorGridRowAddCommand Instance => _instance;

        protected override void DoExecute(object parameter)
        {
            if(parameter is Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>>)
            {
                var tuple = parameter as Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>>;

                // The actual row change happens here; the generator in Item1 is used only to name
                // things in the script.
                TemplateGridRowAddCommand<Material>.Instance.Execute(tuple.Item2);

                // Any result other than an explicit false counts as success. On false no script is
                // recorded, so the history holds only rows that were added.
                if(TemplateGridRowAddCommand<Material>.Instance.ExecuteSuccess != false)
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
            // Both collections are passed, so the rollback covers changes in materials as well as
            // in AM functions, and both are relinked.
            UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }

        public string ToScript(object parameter)
        {
            if(parameter is Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>>)
            {
                var tuple = parameter as Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>>;
                // The sub-generator's parent supplies the material name; the three values are
                // written in the order TryParseScript reads them.
                string script = ConvertHelper.ToStringSeparatedByComma(new object[]
                    {
                        tuple.Item1.ParentObject.Name,
                        tuple.Item1.Name,
                        tuple.Item2.Name
                    },
                    new string[]
                    {
                        "material", "subGenerator", "parameter"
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

            // Exactly three arguments are needed; any other count fails without a message.
            if(args.Length == 3)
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
                // The scripted key is turned into a lookup key through the material's prototype
                // before the sub-generator is searched for.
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

                // A parameter found by name may be of another kind. Only grid parameters have
                // rows, so any other kind is reported and rejected.
                if(!(gridParam is GridTemplateParameter<Material>))
                {
                    RegularMessages.ErrorNotTypeOf(gridParam.Name, "GridTemplateParameter");
                    return false;
                }

                result = new Tuple<TemplateGenerator<Material>, GridTemplateParameter<Material>>(
                    subGen, gridParam as GridTemplateParameter<Material>);

                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
