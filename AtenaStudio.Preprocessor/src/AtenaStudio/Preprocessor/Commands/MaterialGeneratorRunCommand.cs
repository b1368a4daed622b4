/*
 * Runs the material template generator for a material passed either as an object or by name, then
 * appends a replayable script line to the script history. A single shared instance is created by
 * the static constructor and exposed through Instance. A script line carries only the material's
 * name. TryParseScript therefore turns it back into a string, and replay goes through the string
 * branch of DoExecute. That branch looks the material up in DataCenter before it rebuilds the
 * script.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MaterialGeneratorRunCommand : BaseCommand, IScriptable
    {
        #region Static Fields and Constants - - - - - - - - - - - - - - -    

        private static readonly MaterialGeneratorRunCommand _instance;

        #endregion Static Fields and Constants - - - - - - - - - - - - - -

        #region Constructors and Destructors - - - - - - - - - - - - - - -

        private MaterialGeneratorRunCommand() { }

        static MaterialGeneratorRunCommand()
        {
            _instance = new MaterialGeneratorRunCommand();
        }

        #endregion Constructors and Destructors - - - - - - - - - - - - - - -    

        #region Properties and Indexers - - - - - - - - - - - - - - - -

        public static MaterialGeneratorRunCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Properties and Indexers - - - - - - - - - - - - - - -

        #region Methods - - - - - - - - - - - - - - - - - - - - - - - - -

        protected override void DoExecute(object parameter)
        {
            if (parameter is Material)
            {
                // A Material object is handed to the generator as it is, and its own name becomes
                // the script argument.
                TemplateGeneratorRunCommand<Material>.Instance.Execute(parameter);
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else if (parameter is string)
            {
                TemplateGeneratorRunCommand<Material>.Instance.Execute(parameter);
                // A failed generator run ends here, so no lookup is made and no script is
                // recorded.
                if (TemplateGeneratorRunCommand<Material>.Instance.ExecuteSuccess == false)
                    return;

                Material material;
                // The name is matched against the stored materials; if there is no match, the
                // helper reports through the MLCenter display type and nothing is recorded.
                if (!FindHelper.TryFindEntity(parameter.ToString(), DataCenter.Instance.Materials, out material, Messaging.MessageDisplayType.MLCenter))
                    return;
                string script = ToScript(material);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Material)
            {
                Material mat = parameter as Material;
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { mat.Name },
                    new string[] { "material" });
                // For a material named Steel, the arguments hold that name under the label
                // material, and the script is tagged with the class name
                // MaterialGeneratorRunCommand.
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            // Exactly one argument is accepted and returned as its string form; any other count
            // yields null and false.
            if (args.Length == 1)
            {
                result = args[0].ToString();
                return true;
            }
            result = null;
            return false;
        }

        #endregion Methods - - - - - - - - - - - - - - - - - - - - - - - -
    }
}
