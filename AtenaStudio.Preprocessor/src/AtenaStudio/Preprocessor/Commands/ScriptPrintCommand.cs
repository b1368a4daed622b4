/*
 * Prints a value to the script history's Python output. For a (value, label) tuple it also records
 * a script line that can reproduce the print; a bare string is printed only, and nothing is
 * recorded. TryParseScript turns two arguments into that tuple and one argument into a string,
 * matching the two forms DoExecute accepts. The class derives from BaseCommand rather than
 * UndoableCommand, so it leaves no undo entry.
 */
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using CALMENO.GeometryLibrary;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ScriptPrintCommand : BaseCommand, IScriptable
    {
        #region Fields

        private static readonly ScriptPrintCommand _instance;

        #endregion

        #region Constructors

        static ScriptPrintCommand()
        {
            _instance = new ScriptPrintCommand();
        }

        #endregion

        #region Properties

        public static ScriptPrintCommand Instance { get { return _instance; } }

        #endregion

        #region Constructors

        private ScriptPrintCommand() { }

        #endregion

        #region Methods

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> exp = parameter as Tuple<string, string>;
                string value = exp.Item1;
                string variableName = exp.Item2;

                // A label gives "label = value": label "x" with value "5" prints "x = 5"; a null
                // label prints the value alone.
                if (variableName != null)
                {
                    ScriptManager.Instance.ScriptHistory.PythonOutput.FormatAppendLine("{0} = {1}", variableName, value);
                }
                else
                {
                    ScriptManager.Instance.ScriptHistory.PythonOutput.AppendLine(value);
                }

                // Only the tuple form reaches here, so only labelled or tuple-wrapped prints
                // appear in the script history.
                string script = ToScript(exp);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else if (parameter is string)
            {
                ScriptManager.Instance.ScriptHistory.PythonOutput.AppendLine(parameter.ToString());
            }
            else throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> exp = parameter as Tuple<string, string>;
                string value = exp.Item1;
                string variableName = exp.Item2;

                // The script argument names are "value" and "label", and TryParseScript reads them
                // back by position in that order.
                string paramString = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { value, variableName }, 
                    new string[] { nameof(value), "label" },
                    new bool[] { false, false });

                // The trailing comment repeats what was printed: value "5" with label "x" gives "
                // #x = 5", and with no label it gives " #5".
                string comment = variableName == null ? $" #{value}" : $" #{variableName} = {value}";

                return ScriptManager.CreateScript(GetType().Name, paramString, comment);
            }
            else throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {
                string value = args[0].ToInvariantString();
                // A null second argument becomes a null label, which DoExecute prints without the
                // "label = " prefix.
                string variableName = args[1] != null ? args[1].ToString() : null;
                result = new Tuple<string, string>(value, variableName);
                return true;
            }
            else if (args.Length == 1)
            {
                // A single argument becomes a string, which DoExecute prints without recording a
                // script.
                result = args[0].ToString();
                return true;
            }
            else return false;
        }

        #endregion
    }
}
