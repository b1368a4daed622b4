/*
 * Imports a table of numbers from a text file into an analytic-model function, replacing all of
 * the function's records. DoExecute unpacks a (function, path) tuple and calls importFunction
 * under the current script-execute stamp. Undo and Redo pass that stamp to the AmFunctions store
 * in DataCenter. After a successful import, ToScript records the call in the script history.
 * TryParseScript turns script arguments back into the same tuple.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using System;
    using System.IO;

    public sealed class FunctionFromFileImportCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance; the constructor is private, so callers reach the command only
        /// through Instance.
        /// </summary>
        private static readonly FunctionFromFileImportCommand _instance;

        static FunctionFromFileImportCommand()
        {
            _instance = new FunctionFromFileImportCommand();
        }

        private FunctionFromFileImportCommand()
            : base(string.Empty)
        {
        }

        public static FunctionFromFileImportCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmFunction, string>)
            {
                Tuple<AmFunction, string> param = parameter as Tuple<AmFunction, string>;
                AmFunction target = param.Item1;
                string importFunctionPath = param.Item2;

                importFunction(target, importFunctionPath, ActiveState.StampOfScriptExecuteCommand);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        private void importFunction(AmFunction target, string importFunctionPath, CommandStamp stamp)
        {
            // Saves the function under the stamp before its records change, so that Undo and Redo,
            // which hand a stamp to the same AmFunctions store, have this state to work from. The
            // save is skipped when there is no stamp or the Id is not positive.
            if (stamp != null && target.Id > 0)
            {
                DataCenter.Instance.AmFunctions.Save(target, stamp);
            }

            string text = null;
            try
            {
                // A missing file leaves text null, so the import stops silently with no message.
                if (File.Exists(importFunctionPath))
                {
                    text = File.ReadAllText(importFunctionPath);
                }
            }
            catch (Exception ex)
            {
                // A read failure is only logged, and text stays null, so the function keeps its
                // old records.
                MessageLoggingCenter.Instance.ErrorMessage("Error occured while importing function from file", ex.Message, !ActiveState.Scripting);
            }

            if (text == null)
            {
                return;
            }

            // Spaces, semicolons, tabs and line breaks all act as separators, so the layout of
            // rows in the file does not matter, only the order of the numbers.
            string[] array = text.Split(new char[] { ' ', ';', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries);

            // If any token fails to parse, nothing has been changed yet, because the old records
            // are removed only after this check.
            if (!ParserHelper.TryParseArray(array, out double[] values, - 1, MessageDisplayType.MLCenter))
            {
                return;
            }

            target.RemoveAllRecords();

            // Each record takes one argument plus one value per vertical series. With 2 series and
            // 7 numbers the stride is 3, so recordsCount = 7 / 3 = 2, and the last number is
            // ignored.
            int recordsCount = array.Length / (target.VerticalSeries.Count + 1);
            for (int i = 0; i < recordsCount; i++)
            {
                // Start of record i in the flat array. The argument sits here and the series
                // values follow it in order.
                int indexInValues = i * (target.VerticalSeries.Count + 1);

                double argument = values[indexInValues];
                double[] verticalValues = new double[target.VerticalSeries.Count];
                for (int j = 0; j < target.VerticalSeries.Count; j++)
                {
                    int index = indexInValues + j + 1;

                    verticalValues[j] = values[index];
                }

                target.AddRecord(argument, verticalValues);
            }

            string script = ToScript(new Tuple<AmFunction, string>(target, importFunctionPath));
            // Only a completed import is added to the history; every early return above skips this
            // step.
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        public override void Undo(CommandStamp stamp)
        {
            DataCenter.Instance.AmFunctions.UndoCommand(stamp);
        }

        public override void Redo(CommandStamp stamp)
        {
            DataCenter.Instance.AmFunctions.RedoCommand(stamp);
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFunction, string>)
            {
                Tuple<AmFunction, string> param = parameter as Tuple<AmFunction, string>;
                string argList = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { param.Item1.Name, param.Item2.Replace("\\", "\\\\") },
                    new string[] { "function", "importPath" });

                return ScriptManager.CreateScript(GetType().Name, argList, "");
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            if (args.Length == 2)
            {
                // The first argument is matched by name against the stored functions, and the call
                // fails if no function has that name.
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmFunctions, out AmFunction target))
                {
                    return false;
                }

                string importFunctionPath = args[1].ToString();
                // The file is checked here as well, so a script whose file no longer exists fails
                // to parse rather than running an import that does nothing.
                if (!File.Exists(importFunctionPath))
                {
                    return false;
                }

                result = new Tuple<AmFunction, string>(target, importFunctionPath);
                return true;
            }

            return false;
        }
    }
}
