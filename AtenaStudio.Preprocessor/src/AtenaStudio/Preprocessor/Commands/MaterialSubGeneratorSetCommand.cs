/*
 * Chooses which sub-generator a material's generator parameter uses, and records the choice as a
 * script line. DoExecute takes a (generator parameter, sub-generator name) tuple, forwards it to
 * the generic template set command, and then adds ToScript's text to the script history.
 * TryParseScript reverses the script in stages: it finds the material by name, then the parameter
 * within that material, then checks that the parameter is a generator parameter. Only after all
 * three steps succeed does it rebuild the tuple.
 */
#region Using Directives

using System;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

#endregion // Using Directives

namespace AtenaStudio.Preprocessor.Commands {
    public sealed class MaterialSubGeneratorSetCommand : BaseCommand, IScriptable {

        #region Static Fields

        private static readonly MaterialSubGeneratorSetCommand _instance;

        public static MaterialSubGeneratorSetCommand Instance => _instance;

        #endregion // Static Fields

        #region Class Specific Constructors

        static MaterialSubGeneratorSetCommand() {
            _instance = new MaterialSubGeneratorSetCommand();
        }

        private MaterialSubGeneratorSetCommand() {
        }

        #endregion // Class Specific Constructors

        #region Public Methods

        protected override void DoExecute(object parameter) {
            // Any other parameter type throws NotSupportedException.
            if ( parameter is Tuple<GeneratorTemplateParameter<Material>, string> ) {
                // 1. Execute generic command
                TemplateSubGeneratorSetCommand<Material>.Instance.Execute(parameter);

                // 2. Register script
                string paramsScriptCode = ToScript(parameter);
                // Recording happens after the generic command returns, so a failed set adds
                // nothing to the history.
                ScriptManager.Instance.ScriptHistory.AddScript(paramsScriptCode);
            }
            else {
                throw new NotSupportedException();
            }
        }

        public string ToScript(object parameter) {
            if ( parameter is Tuple<GeneratorTemplateParameter<Material>, string> ) {
                Tuple<GeneratorTemplateParameter<Material>, string> parameterAndSubGenerator = parameter as Tuple<GeneratorTemplateParameter<Material>, string>;

                string paramsString;
                // The material name comes from the parameter's ParentObject, so the parameter must
                // have its parent set before this call. The three values are written in the order
                // TryParseScript reads them, args[0] to args[2].
                paramsString = ConvertHelper.ToStringSeparatedByComma(
                        new object[] {
                            parameterAndSubGenerator.Item1.ParentObject.Name,
                            parameterAndSubGenerator.Item1.Name,
                            parameterAndSubGenerator.Item2 },
                        new string[] { "material", "parameter", "subGenerator" });

                return ScriptManager.CreateScript(GetType().Name, paramsString);
            }
            else {
                throw new NotSupportedException();
            }
        }

        public bool TryParseScript(object[] args, out object result) {
            result = null;

            // Any argument count other than three makes parsing fail with false.
            if ( args.Length == 3 ) {
                string materialName = args[0].ToString();
                string paramName = args[1].ToString();
                string subGeneratorName = args[2].ToString();

                Material material;
                if ( FindHelper.TryFindEntity(
                        materialName,
                        DataCenter.Instance.Materials,
                        out material)
                    == false ) {
                    return false;
                }

                TemplateParameter<Material> param;
                // The parameter is searched by plain name, and only within this material's
                // Parameters.
                if ( FindHelper.TryFindEntity(
                        paramName,
                        material.Parameters,
                        out param)
                == false ) {
                    return false;
                }

                GeneratorTemplateParameter<Material> genParam
                    = param as GeneratorTemplateParameter<Material>;
                // A parameter that exists but is of another kind reports a type error naming it,
                // then fails parsing.
                if ( genParam == default(GeneratorTemplateParameter<Material>) ) {
                    string paramType = "Generator template parameter";
                    RegularMessages.ErrorNotTypeOf(param.Name, paramType);
                    return false;
                }

                // The sub-generator name is not checked against the material here; the scripted
                // text is passed on unchanged to DoExecute.
                result = new Tuple<GeneratorTemplateParameter<Material>, string>(
                        genParam,
                        subGeneratorName);
                return true;
            }

            return false;
        }

        #endregion // Public Methods

    }
}
