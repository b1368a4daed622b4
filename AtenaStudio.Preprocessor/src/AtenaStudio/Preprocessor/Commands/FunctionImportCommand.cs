/*
 * Copies the definition of one stored function into another as an undoable command that can also
 * be written to and replayed from a script. DoExecute takes either the two functions themselves or
 * their names, which TryParseScript produces from a script line. Both forms overwrite the target's
 * equation and coordinate series and append a script line built by ToScript. Only the name form
 * saves the target under ActiveState.StampOfScriptExecuteCommand before overwriting it. Undo and
 * Redo pass the stamp straight to the function store.
 */
using System;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// One shared instance exists, created by the static constructor at the bottom of the class and
    /// exposed through Instance.
    /// </summary>
    public sealed class FunctionImportCommand : UndoableCommand, IScriptable
    {
        public static FunctionImportCommand Instance
        {
            get { return _instance; }
        }

        private FunctionImportCommand() : base(string.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Item1 is the target that is overwritten and Item2 is the source; in this form no
            // stamp is passed, so nothing is saved before the copy.
            if (parameter is Tuple<AmFunction, AmFunction>)
            {
                var tuple = parameter as Tuple<AmFunction, AmFunction>;
                AmFunction targetFunction = tuple.Item1;
                AmFunction importedFunction = tuple.Item2;
                this.importFunction(targetFunction, importedFunction, null);
                string command = ToScript(tuple);
                ScriptManager.Instance.ScriptHistory.AddScript(command, true, true);
                return;
            }

            // If either name is not found, nothing changes and no script line is recorded.
            if (parameter is Tuple<string, string>)
            {
                var tuple = parameter as Tuple<string, string>;
                AmFunction targetFunction;
                AmFunction importedFunction;
                if (FindHelper.TryFindEntity(tuple.Item1, DataCenter.Instance.AmFunctions, out targetFunction) &&
                    FindHelper.TryFindEntity(tuple.Item2, DataCenter.Instance.AmFunctions, out importedFunction))
                {
                    this.importFunction(targetFunction, importedFunction, ActiveState.StampOfScriptExecuteCommand);
                    string command = this.ToScript(new Tuple<AmFunction, AmFunction>(targetFunction, importedFunction));
                    ScriptManager.Instance.ScriptHistory.AddScript(command, true, true);
                }
                return;
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// The target keeps its own name and identity; only its definition fields are replaced.
        /// Both series are rebuilt as new objects from the imported ones, and the vertical list is
        /// cleared before it is refilled, so no earlier entries remain.
        /// </summary>
        private void importFunction(AmFunction target, AmFunction imported, CommandStamp stamp)
        {
            if (stamp != null)
            {
                // Saving before any field changes gives UndoCommand the target's earlier
                // definition to restore.
                DataCenter.Instance.AmFunctions.Save(target, stamp, true);                
            }
            target.IsDefinedByListOfCoords = imported.IsDefinedByListOfCoords;
            target.Equation = imported.Equation;
            target.EquationFrom = imported.EquationFrom;
            target.EquationTo = imported.EquationTo;
            target.EquationSamplesCount = imported.EquationSamplesCount;
            target.HorizontalSeries = new AmFunctionSeries(imported.HorizontalSeries);
            target.VerticalSeries.Clear();
            foreach (AmFunctionVerticalSeries item in imported.VerticalSeries)
            {
                target.VerticalSeries.Add(new AmFunctionVerticalSeries(item));
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            DataCenter.Instance.AmFunctions.UndoCommand(stamp);
        }

        public override void Redo(CommandStamp stamp)
        {
            DataCenter.Instance.AmFunctions.RedoCommand(stamp);
        }

        /// <summary>
        /// Only the two names go into the script, labelled targetFunction and importedFunction. On
        /// replay, DoExecute therefore finds both functions by name in the store.
        /// </summary>
        public string ToScript(object parameter)
        { 
            if (parameter is Tuple<AmFunction, AmFunction>)
            {
                var tuple = parameter as Tuple<AmFunction, AmFunction>;
                string args = ConvertHelper.ToStringSeparatedByComma<object>(
                    new object[] { tuple.Item1.Name, tuple.Item2.Name },
                    new[] { "targetFunction", "importedFunction" },
                    null,
                    true,
                    -1,
                    null);
                return ScriptManager.CreateScript(this.GetType().Name, args);
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Exactly two arguments are accepted and turned into strings, which yields the
        /// Tuple&lt;string, string&gt; handled by DoExecute's name branch. Any other count gives
        /// false and a null result.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            if (args.Length == 2)
            {
                var part1 = args[0].ToString();
                var part2 = args[1].ToString();
                result = new Tuple<string, string>(part1, part2);
                return true;
            }
            result = null;
            return false;
        }

        private static readonly FunctionImportCommand _instance;

        static FunctionImportCommand()
        {
            _instance = new FunctionImportCommand();
        }
    }
}
