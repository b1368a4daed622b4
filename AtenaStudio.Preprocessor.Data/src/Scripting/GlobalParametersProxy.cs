/*
 * Lets a script hand a number back to the preprocessor: any member name resolves to this proxy,
 * and calling it with one double or int stores that number in ActiveState.ExpressionResult.
 */
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using System.Dynamic;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class GlobalParametersProxy : DynamicObject
    {
        public GlobalParametersProxy()
        {
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this;
            return true;

        }
        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            result = null;

            if (args.Length == 1)
            {
                if (args[0] is double d)
                {
                    ActiveState.ExpressionResult = d;

                    return true;
                }
                else if (args[0] is int i)
                {
                    ActiveState.ExpressionResult = i;

                    return true;
                }    
            }

            // Any other argument count or type makes the call fail.
            return false;
        }
    }
}
