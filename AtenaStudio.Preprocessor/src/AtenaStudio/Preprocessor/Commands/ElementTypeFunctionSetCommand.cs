/*
 * Sets which analysis function an element type's geometry uses for one named parameter, and turns
 * that change to and from a script line. A script line is read by TryParseScript into a tuple of
 * element type, parameter name and function. DoExecute applies that tuple through
 * processScriptParams and then appends the script built by ToScript to the script history. The
 * command is a single shared instance reached through Instance.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ElementTypeFunctionSetCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// The one shared instance, created in the static constructor; the private constructor
        /// stops any other instance being made.
        /// </summary>
        private static readonly ElementTypeFunctionSetCommand _instance;
        static ElementTypeFunctionSetCommand()
        {
            _instance = new ElementTypeFunctionSetCommand();
        }

        public static ElementTypeFunctionSetCommand Instance
        {
            get { return _instance; }
        }

        private ElementTypeFunctionSetCommand()
        {
        }

        /// <summary>
        /// Accepts only a Tuple of element type, parameter name and function, and throws
        /// NotImplementedException for any other parameter.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<ElementType, string, AmFunction>)
            {
                var typedParam = parameter as Tuple<ElementType, string, AmFunction>;

                processScriptParams(typedParam.Item1, typedParam.Item2, typedParam.Item3);

                // The script is built from the same parameter object after the function has been
                // set, so the history records the change that was applied.
                var script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Writes the three values in the same order TryParseScript reads them: element type name,
        /// parameter name, function name.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<ElementType, string, AmFunction>)
            {
                var typedParam = parameter as Tuple<ElementType, string, AmFunction>;

                var thrdParamStr = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        typedParam.Item1.Name,
                        typedParam.Item2,
                        typedParam.Item3.Name
                    },
                    new[]
                    {
                        "name",
                        "parameter",
                        "function"
                    });

                return ScriptManager.CreateScript(GetType().Name, thrdParamStr);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Expects exactly three arguments; any other count returns false and shows no message.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 3)
            {
                var elementTypeName = args[0].ToString();

                if (!FindHelper.TryFindEntity<ElementType>(elementTypeName, DataCenter.Instance.ElementTypes, out var elementType, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }

                var parameterName = args[1].ToString();
                // This lookup only checks that the geometry knows the parameter name; the function
                // it returns is not used further.
                var function = elementType.Geometry.GetFunctionAccordingToParamName(parameterName);

                if (function == null)
                {
                    // For an unknown parameter name, the error message lists the keys of
                    // AvailableFunctions as the accepted names.
                    var availableFunctions = elementType.Geometry.AvailableFunctions;
                    RegularMessages.ErrorNotValues(elementType.Name, parameterName, availableFunctions.Select((KeyValuePair<string, AmFunction> p) => p.Key).ToArray());
                    return false;
                }

                var functionName = args[2].ToString();
                // The function named in the third argument is looked up in DataCenter's
                // AmFunctions, and that function goes into the result.
                if (!FindHelper.TryFindEntity<AmFunction>(functionName, DataCenter.Instance.AmFunctions, out var function2, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    return false;
                }

                result = new Tuple<ElementType, string, AmFunction>(elementType, parameterName, function2);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Save is called before SetFunctionAccordingToParamName, so anything it stores under the
        /// stamp sees the element type as it was before the new function is set.
        /// </summary>
        private void processScriptParams(ElementType elType, string parameterName, AmFunction function)
        {
            // With no stamp from a script execution, nothing is saved and only the geometry is
            // changed.
            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.ElementTypes.Save(elType, ActiveState.StampOfScriptExecuteCommand);
            }

            elType.Geometry.SetFunctionAccordingToParamName(parameterName, function);
        }
    }
}
