/*
 * Edits a parameter of a material's generator through the generic template generator edit command,
 * then logs the edit as a script line. DoExecute takes a tuple of parameter, value and unit,
 * forwards it, and records it with ToScript. TryParseScript rebuilds that tuple from a material
 * name, a parameter name, a value and a unit. It searches the generator's parameters, not the
 * material's own. When no stored material has the given name, the material held as the active
 * templated object is used instead. This derives from BaseCommand, so no undo or redo is defined
 * here.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Edits a generator parameter of a material and records it with material, parameter, value and
    /// unit.
    /// </summary>
    public sealed class MaterialGeneratorEditCommand : BaseCommand, IScriptable
    {
        #region Static Fields and Constants - - - - - - - - - - - - - - -    

        /// <summary>
        /// The only instance; the private constructor prevents any others.
        /// </summary>
        private static readonly MaterialGeneratorEditCommand _instance;

        #endregion Static Fields and Constants - - - - - - - - - - - - - -

        #region Constructors and Destructors - - - - - - - - - - - - - - -

        private MaterialGeneratorEditCommand() { }

        static MaterialGeneratorEditCommand()
        {
            _instance = new MaterialGeneratorEditCommand();
        }

        #endregion Constructors and Destructors - - - - - - - - - - - - - - -

        #region Properties and Indexers - - - - - - - - - - - - - - - -

        public static MaterialGeneratorEditCommand Instance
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
            // The line is recorded without checking whether the edit succeeded.
            if (parameter is Tuple<TemplateParameter<Material>, string, string>)
            {
                // The tuple is forwarded unchanged, and the generator edit singleton applies the
                // value.
                TemplateGeneratorEditCommand<Material>.Instance.Execute(parameter);
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateParameter<Material>, string, string>)
            {
                Tuple<TemplateParameter<Material>, string, string> pr = parameter as Tuple<TemplateParameter<Material>, string, string>;
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { pr.Item1.ParentObject.Name, pr.Item1.Name, pr.Item2, pr.Item3 },
                    new string[] { "material", "parameter", "value", "unit" });
                // For example, generator parameter fc of material Concrete set to 30 in MPa gives
                // Concrete, fc, 30 and MPa under material, parameter, value and unit.
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Any argument count other than four fails the parse with result null.
            if (args.Length == 4)
            {
                string materialName = args[0].ToString();
                // The name is tried first; if no material has it, the templated material is used,
                // so a replay can target whatever is being edited.
                Material material = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == materialName);
                if (material == null)
                    material = ActiveState.TemplatedObject as Material;
                if (material == null)
                {
                    // This lookup only reports the missing name; the parse fails whatever it
                    // returns.
                    FindHelper.TryFindEntity(materialName, DataCenter.Instance.Materials, out material, Messaging.MessageDisplayType.MLCenter);
                    return false;
                }

                // The parameter name is read only once a material has been settled on.
                string parameterName = args[1].ToString();
                TemplateParameter<Material> param = null;
                // Parameters inside grid columns are searched before the top level, and the first
                // column with a matching name wins.
                foreach (GridTemplateParameter<Material> gp in material.Generator.Parameters.Values.OfType<GridTemplateParameter<Material>>())
                {
                    foreach (TemplateParameter<Material> p in gp.Columns)
                    {
                        if (p.Name == parameterName)
                        {
                            param = p;
                            break;
                        }
                    }
                    if (param != null)
                        break;
                }
                // The generator's top level parameters are searched only when no grid column
                // matched; a miss there ends the parse.
                if (param == null)
                    if (!FindHelper.TryFindEntity(parameterName, material.Generator.Parameters, out param, Messaging.MessageDisplayType.MLCenter))
                        return false;

                // The value is converted invariantly and a null unit stays null, the same as in
                // the material edit parse.
                result = new Tuple<TemplateParameter<Material>, string, string>(param,
                    args[2].ToInvariantString(), args[3] == null ? null : args[3].ToString());
                return true;
            }
            result = null;
            return false;
        }

        #endregion Methods - - - - - - - - - - - - - - - - - - - - - - - -
    }
}
