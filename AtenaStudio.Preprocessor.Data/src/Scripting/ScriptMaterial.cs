/*
 * Wraps a Material for scripting and lets scripts read its template parameters by name.
 * TryGetParameter is shared by both getters: it checks the name in the material's Parameters
 * dictionary and logs an error when the name is missing. GetParameterValue converts the result by
 * parameter kind: function parameters become ScriptAmFunction and linked materials become
 * ScriptMaterial. Grid parameters are refused with a logged error, and any other kind returns its
 * raw GetValue result. GetParameterFunction accepts only function parameters.
 */
using System.Text;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptMaterial : ScriptObject
    {
        public ScriptMaterial(Material material) : base(material) { }

        private Material Material => Entity as Material;

        private bool TryGetParameter(string parameterName, out TemplateParameter<Material> parameter)
        {
            // Checking ContainsKey first keeps the indexer below from being reached with an
            // unknown name. A missing name only logs an error and returns false.
            if (!Material.Parameters.ContainsKey(parameterName))
            {
                MessageLoggingCenter.Instance.ErrorMessage($"Parameter \"{parameterName}\" doesn't exist in a material \"{Material.Name}\".");
                parameter = null;
                return false;
            }

            parameter = Material.Parameters[parameterName];
            return true;
        }

        /// <summary>
        /// The type checks run in order: function, grid, link, then the generic GetValue for all
        /// other kinds.
        /// </summary>
        public object GetParameterValue(string parameterName)
        {
            // A missing parameter makes this method return 0, while the grid branch returns null.
            if (!TryGetParameter(parameterName, out var param))
                return 0;

            if (param is FunctionTemplateParameter<Material> fp)
                return new ScriptAmFunction(fp.Function);
            else if (param is GridTemplateParameter<Material> gp)
            {
                MessageLoggingCenter.Instance.ErrorMessage($"Cannot get a value of a grid parameter: \"{parameterName}\". Use instead the method GetParameterValue(int row, int column).");
                return null;
            }
            else if (param is LinkTemplateParameter<Material> lp)
            {
                // Only a link to another Material is converted. Any other kind of linked item
                // throws NotImplementedException.
                if (lp.LinkedItem is Material material)
                    return new ScriptMaterial(material);
                else
                    throw new System.NotImplementedException();
            }
            else
                return param.GetValue();
        }

        /// <summary>
        /// A missing name and a parameter of another kind both log an error and return null.
        /// </summary>
        public ScriptAmFunction GetParameterFunction(string parameterName)
        {
            if (!TryGetParameter(parameterName, out var param))
                return null;

            if (param is FunctionTemplateParameter<Material> fp)
                return new ScriptAmFunction(fp.Function);
            else
            {
                MessageLoggingCenter.Instance.ErrorMessage($"Parameter: \"{parameterName}\" is not type of a function parameter.");
                return null;
            }
        }

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Material:");
            ret.Append(base.ToString());
            // The prototype is passed to the formatter as an object and appended as text.
            ret.FormatAppendLine("Prototype: {0}", Material.Prototype);
            return ret.ToString();
        }
    }
}
