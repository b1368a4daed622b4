/*
 * Exposes a global parameter to scripts as a read-only view. It forwards Expression and Result to
 * the wrapped entity and prints both after the shared Id and Name lines in ToString.
 */
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.GlobalParameters;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptGlobalParameter : ScriptObject
    {
        public ScriptGlobalParameter(GlobalParameter globalParameter)
            : base(globalParameter)
        {
        }

        #region Properties

        private GlobalParameter Parameter
        {
            get
            {
                // Entity is stored by the base class as IProjectEntity, and this cast recovers the
                // concrete type for the forwarding properties below.
                return this.Entity as GlobalParameter;
            }
        }

        public string Expression
        {
            get
            {
                return this.Parameter.Expression;
            }
        }

        public double Result
        {
            get
            {
                return this.Parameter.ExpressionResult;
            }
        }

        #endregion

        #region ToString override

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("Global parameter:");
            builder.Append(base.ToString());
            // Expression is skipped when null, while Result is always printed, so a parameter
            // without an expression still shows its numeric value.
            if (this.Expression != null)
            {
                builder.FormatAppendLine("Expression: {0}", this.Expression);
            }
            builder.FormatAppendLine("Result: {0}", this.Result);
            return builder.ToString();
        }

        #endregion
    }
}
