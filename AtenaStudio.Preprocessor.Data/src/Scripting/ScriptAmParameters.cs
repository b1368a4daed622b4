/*
 * Wraps AmParameters for scripting, adding only a "Solution parameters:" heading in front of the
 * base description.
 */
using System.Text;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptAmParameters : ScriptObject
    {
        public ScriptAmParameters(AmParameters parameters) : base(parameters) { }

        private AmParameters Parameters => Entity as AmParameters;

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Solution parameters:");
            ret.Append(base.ToString());
            return ret.ToString();
        }
    }
}
