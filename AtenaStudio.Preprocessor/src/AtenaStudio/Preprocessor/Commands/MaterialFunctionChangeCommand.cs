/*
 * Swaps the function bound to a material's function parameter through the generic template
 * function change command, then logs the swap as a script line. The executed tuple holds the
 * function parameter, the function being replaced and its replacement. ToScript writes these as
 * four names, and TryParseScript resolves the names against the data center's materials and
 * function library to rebuild the tuple. This derives from BaseCommand rather than UndoableCommand
 * and defines no undo or redo of its own.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Swaps the function bound to a material parameter and records the previous and new function
    /// names.
    /// </summary>
    public sealed class MaterialFunctionChangeCommand : BaseCommand, IScriptable
    {
        #region Static Fields and Constants - - - - - - - - - - - - - - -    

        /// <summary>
        /// The only instance; the private constructor prevents any others.
        /// </summary>
        private static readonly MaterialFunctionChangeCommand _instance;

        #endregion Static Fields and Constants - - - - - - - - - - - - - -

        #region Constructors and Destructors - - - - - - - - - - - - - - -

        private MaterialFunctionChangeCommand() { }

        static MaterialFunctionChangeCommand()
        {
            _instance = new MaterialFunctionChangeCommand();
        }

        #endregion Constructors and Destructors - - - - - - - - - - - - - - -

        #region Properties and Indexers - - - - - - - - - - - - - - - -

        public static MaterialFunctionChangeCommand Instance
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
            // Any other argument, null included, throws NotImplementedException.
            if (parameter is Tuple<FunctionTemplateParameter<Material>, AmFunction, AmFunction>)
            {
                // The line is recorded without checking whether the swap succeeded.
                TemplateFunctionChangeCommand<Material>.Instance.Execute(parameter);
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<FunctionTemplateParameter<Material>, AmFunction, AmFunction>)
            {
                Tuple<FunctionTemplateParameter<Material>, AmFunction, AmFunction> pr = parameter as Tuple<FunctionTemplateParameter<Material>, AmFunction, AmFunction>;
                // Both functions are written by name, so Item2 and Item3 must be non-null. For
                // example, replacing function f1 with f2 on parameter Ft of material Concrete
                // gives Concrete, Ft, f1 and f2 under name, parameter, previousFunction and
                // newFunction.
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { pr.Item1.ParentObject.Name, pr.Item1.Name, pr.Item2.Name, pr.Item3.Name },
                    new string[] { "name", "parameter", "previousFunction", "newFunction" });
                // The class name labels the script line.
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
                string matName = args[0].ToString();
                string parameterName = args[1].ToString();
                string previousFunctionName = args[2].ToString();
                string newFunctionName = args[3].ToString();

                Material mat;
                // An unknown material name is reported with the MLCenter display type and ends the
                // parse before the parameter is looked at.
                if (!FindHelper.TryFindEntity(matName, DataCenter.Instance.Materials, out mat, Messaging.MessageDisplayType.MLCenter))
                    return false;

                TemplateParameter<Material> param;
                // Only top level parameters are searched here, not grid columns.
                if (!FindHelper.TryFindEntity(parameterName, mat.Parameters, out param, Messaging.MessageDisplayType.MLCenter))
                    return false;

                // The as cast yields null for a parameter of any other kind, and the next check
                // catches that.
                FunctionTemplateParameter<Material> funcParam = param as FunctionTemplateParameter<Material>;
                // A parameter that exists but holds no function is reported and the parse fails.
                if (funcParam == null)
                {
                    Messaging.RegularMessages.ErrorNotTypeOf(param.Name, "FunctionTemplateParameter", Messaging.MessageDisplayType.MLCenter);
                    return false;
                }

                AmFunction previousFunction;
                // Each function name must resolve in the function library, or the parse stops at
                // the first one missing.
                if (!FindHelper.TryFindEntity(previousFunctionName, DataCenter.Instance.AmFunctions, out previousFunction, Messaging.MessageDisplayType.MLCenter))
                    return false;

                AmFunction newFunction;
                // The new function is resolved only after the previous one was found.
                if (!FindHelper.TryFindEntity(newFunctionName, DataCenter.Instance.AmFunctions, out newFunction, Messaging.MessageDisplayType.MLCenter))
                    return false;

                // The tuple is built only after all four names resolve, in the same order ToScript
                // writes them.
                result = new Tuple<FunctionTemplateParameter<Material>, AmFunction, AmFunction>(funcParam, previousFunction, newFunction);
                return true;
            }
            return false;
        }

        #endregion Methods - - - - - - - - - - - - - - - - - - - - - - - -
    }
}
