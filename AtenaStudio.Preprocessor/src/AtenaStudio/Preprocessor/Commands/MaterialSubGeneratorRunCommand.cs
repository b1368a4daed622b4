/*
 * Runs one sub-generator of a material and records the action as a script line. DoExecute takes a
 * (material, sub-generator) tuple, hands it to the generic template run command, and then appends
 * the script text built by ToScript to the script history. TryParseScript reverses that script: it
 * resolves the material by name in the data center, then the sub-generator among that material's
 * sub-generators, and rebuilds the same tuple DoExecute expects.
 */
#region Using Directives

using System;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;

#endregion // Using Directives

namespace AtenaStudio.Preprocessor.Commands {
    public sealed class MaterialSubGeneratorRunCommand : BaseCommand, IScriptable {

        #region Static Fields

        private static readonly MaterialSubGeneratorRunCommand _instance;

        public static MaterialSubGeneratorRunCommand Instance => _instance;

        #endregion // Static Fields

        #region Class Specific Constructors

        static MaterialSubGeneratorRunCommand() {
            _instance = new MaterialSubGeneratorRunCommand();
        }

        private MaterialSubGeneratorRunCommand() {
        }

        #endregion // Class Specific Constructors

        #region Public Methods

        protected override void DoExecute(object parameter) {
            // Any other parameter type throws NotSupportedException instead of being ignored.
            if ( parameter is Tuple<Material, TemplateGenerator<Material>> ) {
                // 1. Execute generic command
                TemplateSubGeneratorRunCommand<Material>.Instance.Execute(parameter);

                // 2. Register script
                string paramsScriptCode = ToScript(parameter);
                // The script is recorded only after the generic command returns, so a run that
                // throws leaves no history entry.
                ScriptManager.Instance.ScriptHistory.AddScript(paramsScriptCode);
            }
            else {
                throw new NotSupportedException();
            }
        }

        public string ToScript(object parameter) {
            if ( parameter is Tuple<Material, TemplateGenerator<Material>> ) {
                Tuple<Material, TemplateGenerator<Material>> materialAndSubGenerator = parameter as Tuple<Material, TemplateGenerator<Material>>;

                string paramsString;
                // Writes the material name and then the sub-generator name. TryParseScript reads
                // them back by position as args[0] and args[1], so this order must stay fixed.
                paramsString = ConvertHelper.ToStringSeparatedByComma(
                        new object[] {
                            materialAndSubGenerator.Item1.Name,
                            materialAndSubGenerator.Item2.Name },
                        new string[] { "material", "subGenerator" });

                return ScriptManager.CreateScript(GetType().Name, paramsString);
            }
            else {
                throw new NotSupportedException();
            }
        }

        public bool TryParseScript(object[] args, out object result) {
            result = null;

            // Any argument count other than two makes parsing fail with false.
            if ( args.Length == 2 ) {
                string materialName = args[0].ToString();
                string subGeneratorName = args[1].ToString();

                Material material;
                if ( FindHelper.TryFindEntity(
                        materialName,
                        DataCenter.Instance.Materials,
                        out material)
                    == false ) {
                    return false;
                }

                TemplateGenerator<Material> subGenerator;
                // The sub-generator is not matched by its bare name. The key is built from the
                // material's prototype and the scripted name, so the Name written by ToScript must
                // map through GetGenOrSubGenKey to the key stored in SubGenerators.
                if ( FindHelper.TryFindEntity(
                        TemplatesManager.GetGenOrSubGenKey(material.Prototype, subGeneratorName),
                        material.SubGenerators,
                        out subGenerator)
                == false ) {
                    return false;
                }

                result = new Tuple<Material, TemplateGenerator<Material>>(material, subGenerator);
                // result has just been given a new tuple, so this always returns true.
                return result != null;
            }

            return false;
        }

        #endregion // Public Methods

    }
}
