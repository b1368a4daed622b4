/*
 * Sets whether an existing function is defined by a list of coordinates and records that change as
 * a script line. DoExecute takes a tuple of the function and the new flag. ToScript writes the
 * function name and flag as named arguments, and TryParseScript rebuilds the same tuple from
 * exactly two script arguments for replay. The single shared instance is reached through Instance.
 */
using System;
using System.Linq;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class FunctionDefinitionChangeCommand : BaseCommand, IScriptable
    {
        private static readonly FunctionDefinitionChangeCommand _instance;

        static FunctionDefinitionChangeCommand()
        { _instance = new FunctionDefinitionChangeCommand(); }

        public static FunctionDefinitionChangeCommand Instance => _instance;

        private FunctionDefinitionChangeCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            // A parameter of any other type is silently ignored here, whereas the equation command
            // throws in that case.
            if (parameter is Tuple<AmFunction, bool> tuple)
            {
                AmFunction amFunc = tuple.Item1;
                bool isCoordsDefinition = tuple.Item2;

                // The function is saved under the running script command's stamp before the flag
                // changes, and only if it is one of the stored functions.
                if (ActiveState.StampOfScriptExecuteCommand != null && DataCenter.Instance.AmFunctions.Contains(amFunc))
                    DataCenter.Instance.AmFunctions.Save(amFunc, ActiveState.StampOfScriptExecuteCommand, true);

                // Only the flag is changed; the function's series and equation fields are left as
                // they are.
                amFunc.IsDefinedByListOfCoords = isCoordsDefinition;

                string script = this.ToScript(tuple);
                ScriptManager.Instance.ScriptHistory.AddScript(script);

                return;
            }
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFunction, bool> tuple)
            {
                AmFunction amFunc = tuple.Item1;
                bool isCoordsDefinition = tuple.Item2;

                string argums = ConvertHelper.ToStringSeparatedByComma(new object[] { amFunc.Name, isCoordsDefinition }, new string[] { "name", "isCoordsDefinition" });
                return ScriptManager.CreateScript(GetType().Name, argums, string.Empty);
            }
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly two arguments are required. The first must name an existing function and the
            // second must parse as a bool, or false is returned with result null.
            if (args.Length == 2)
            {
                string name = args[0].ToString();
                string isCoordsDefinition = args[1].ToString();

                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.AmFunctions, out AmFunction amFunc, MessageDisplayType.MLCenter) ||
                    !ParserHelper.TryParse(isCoordsDefinition, out bool isCoords, MessageDisplayType.MLCenter))
                    return false;

                result = new Tuple<AmFunction, bool>(amFunc, isCoords);
                return true;
            }
            return false;
        }
    }
}
