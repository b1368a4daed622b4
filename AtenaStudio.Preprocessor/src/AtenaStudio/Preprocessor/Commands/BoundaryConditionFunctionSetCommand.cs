/*
 * Scriptable command that assigns an AmFunction to one of a condition's function properties,
 * chosen by property name. DoExecute takes a (condition, property name, function) tuple and sets
 * the property through reflection. When the property exists, it records the matching script line
 * from ToScript in the script history. TryParseScript builds that tuple from three script
 * arguments, looking up the condition and function by name and accepting only the names in
 * availableParameterNames.
 */
using System;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class BoundaryConditionFunctionSetCommand : BaseCommand, IScriptable
    {
        #region Singleton

        private static readonly BoundaryConditionFunctionSetCommand _instance;
        static BoundaryConditionFunctionSetCommand()
        {
            _instance = new BoundaryConditionFunctionSetCommand();
        }

        public static BoundaryConditionFunctionSetCommand Instance => _instance;

        #endregion Singleton
        /// <summary>
        /// The only property names that a script may target; TryParseScript checks against them,
        /// while DoExecute relies on GetProperty instead.
        /// </summary>
        readonly string[] availableParameterNames = new string[] { "Function1", "Function2", "Function3" };

        private BoundaryConditionFunctionSetCommand()
        {

        }

        protected override void DoExecute(object parameter)
        {
            // Any parameter other than this exact tuple type throws.
            if (parameter is Tuple<AmCondition, string, AmFunction> args)
            {
                // A script line is recorded only when the named property was found and set.
                if(processScriptParams(args.Item1,args.Item2, args.Item3))
                {
                    var s = ToScript(parameter);
                    ScriptManager.Instance.ScriptHistory.AddScript(s);
                }

            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmCondition, string, AmFunction> args)
            {
                // The condition name, the property name and the function name are paired in order
                // with the keys name, parameter and function.
                string cmdArgs = ConvertHelper.ToStringSeparatedByComma(new object[] { args.Item1.Name, args.Item2, args.Item3.Name }, new string[] { "name", "parameter", "function" });
                return ScriptManager.CreateScript(GetType().Name, cmdArgs);

            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Any argument count other than three returns false, with result left null.
            if (args.Length == 3)
            {
                // An unknown condition or function name returns false; an invalid parameter name
                // also reports the allowed names through ErrorNotValues first.
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmConditions, out AmCondition c))
                    return false;
                string p = args[1].ToString();
                if (!availableParameterNames.Contains(p))
                {
                    RegularMessages.ErrorNotValues(c.Name,p,availableParameterNames);
                    return false;
                }
                if (!FindHelper.TryFindEntity(args[2].ToString(), DataCenter.Instance.AmFunctions, out AmFunction f))
                    return false;

                result = new Tuple<AmCondition, string, AmFunction>(c, p, f);
                return true;
            }
            return false;
        }

        private bool processScriptParams(AmCondition cond, string parameterName, AmFunction function)
        {
            // GetProperty returns null for a name that the condition's runtime type lacks, so
            // nothing is saved or changed and false is returned.
            var propInfo = cond.GetType().GetProperty(parameterName);
            if (propInfo != null)
            {
                // During script execution the condition is saved under the active stamp before it
                // is modified, so the stamp holds its previous value.
                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    DataCenter.Instance.AmConditions.Save(cond,ActiveState.StampOfScriptExecuteCommand);
                }
                // The function object itself is assigned through reflection to the property.
                propInfo.SetValue(cond, function);
                return true;
            }
            return false;

        }
    }
}
