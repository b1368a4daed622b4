/*
 * Script-recordable commands that create analytic-model functions and insert, edit, delete and
 * move the records inside them. Each command is a single shared instance whose DoExecute changes a
 * function held in DataCenter.Instance.AmFunctions and then appends a script line, built by its
 * own ToScript, to ScriptManager's script history. TryParseScript turns the arguments of such a
 * line back into the parameter DoExecute accepts, finding the function by name. The record
 * commands call Save on the function collection before changing a function, but only while a
 * script execution stamp is active and the function is in that collection. Scripts number rows
 * from 1, and only the create command derives from UndoableCommand and overrides Undo and Redo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Creates a function either interactively through a dialog, when the parameter is null, or
    /// directly from a name, when the parameter is a string such as the one TryParseScript returns.
    /// </summary>
    public sealed class FunctionCreateDialogCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// The single shared instance, built in the static constructor below; the private
        /// constructor stops other code from making more.
        /// </summary>
        private static readonly FunctionCreateDialogCommand _instance;

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static FunctionCreateDialogCommand()
        {
            _instance = new FunctionCreateDialogCommand();
        }

        public static FunctionCreateDialogCommand Instance
        {
            get
            { return _instance; }
        }

        private FunctionCreateDialogCommand() : base(string.Empty)
        { }

        protected override void DoExecute(object parameter)
        {
            if (parameter == null)
            {
                // The suggested name is derived by NamesHelper from the base "Function" and the
                // names of every function already in the collection.
                AmFunction entity = new AmFunction(NamesHelper.GetSuitableName("Function", DataCenter.Instance.AmFunctions.Select(d => d.Name)))
                {
                    CanChangeFunctionType = true
                };
                FunctionDialog functionDialog = new FunctionDialog();
                AmFunctionViewModel vm = new AmFunctionViewModel(entity, functionDialog.graphView, "Create new function", false, true, false);

                functionDialog.DataContext = vm;

                // The create script goes into a batch opened before the dialog is shown, so the
                // name it records is the one generated above. The batch is ended on confirmation
                // and cancelled otherwise.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                string creatingScript = ToScript(entity);
                ScriptManager.Instance.ScriptHistory.AddScript(creatingScript);

                // ShowDialog returns bool?, and only an explicit true counts as confirmation, so
                // false and null both take the cancel branch.
                bool? dialogResult = functionDialog.ShowDialog();

                if (dialogResult == true)
                {
                    ScriptManager.Instance.ScriptHistory.EndBatchScript();
                    // The function joins the collection only after confirmation, tagged with this
                    // command's Stamp, which Undo and Redo later hand back to the collection.
                    // Validation runs once the entity is added, and SendUndoAdded is sent last.
                    DataCenter.Instance.AmFunctions.Add(entity, commandStamp: Stamp);
                    entity.ValidateAllAndUpdateHasProperties();
                    SendUndoAdded(this);
                }
                else
                {
                    // On cancel the entity is simply dropped, because it was never added, and
                    // CancelBatchScript is called in place of EndBatchScript.
                    ScriptManager.Instance.ScriptHistory.CancelBatchScript();
                }
            }
            else if (parameter is string entityName)
            {
                // The string is the name parsed from a script and is used exactly as given.
                string entityNameUpper = parameter.ToString();

                // A duplicate name reports an error naming the other entity's id and returns
                // before anything is added or recorded.
                if (DataCenter.Instance.AmFunctions.ExistsSameNameAs(entityNameUpper, out IProjectEntity otherEntity))
                {
                    RegularMessages.ErrorNameAlreadyExists(entityNameUpper, otherEntity.Id);
                    return;
                }

                AmFunction newEntity = new AmFunction(entityNameUpper)
                {
                    CanChangeFunctionType = true
                };
                // The flag is true only while a script execution stamp is active, and that stamp,
                // possibly null, is passed with it; this path does not use the command's own
                // Stamp.
                DataCenter.Instance.AmFunctions.Add(newEntity, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);

                // Unlike the dialog path, the script is added directly, outside any batch, after
                // the function is already in the collection.
                string creatingScript = ToScript(newEntity);
                ScriptManager.Instance.ScriptHistory.AddScript(creatingScript);
            }
            else
            {
                // Any parameter that is neither null nor a string is rejected.
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Undo and Redo do no work themselves; they forward the stamp to the function collection's
        /// UndoCommand and RedoCommand.
        /// </summary>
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
            if (parameter is AmFunction entity)
            {
                // Only the name is written, as a single argument called "name", which matches the
                // one-argument form TryParseScript accepts.
                string parameterString = ConvertHelper.ToStringSeparatedByComma(new object[] { entity.Name }, new string[] { "name" });
                return ScriptManager.CreateScript(GetType().Name, parameterString);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            // Exactly one argument is accepted, and its string form becomes the result handled by
            // DoExecute's string branch. Any other count gives a null result and false.
            if (args.Length == 1)
            {
                result = args[0].ToString();
                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Inserts one record into a function at a 1-based row, taking either explicit values with
    /// units or an existing AmFunctionRecord.
    /// </summary>
    public sealed class FunctionRecordCreateCommand : BaseCommand, IScriptable
    {
        private static readonly FunctionRecordCreateCommand _instance;

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static FunctionRecordCreateCommand()
        {
            _instance = new FunctionRecordCreateCommand();
        }

        public static FunctionRecordCreateCommand Instance
        {
            get
            { return _instance; }
        }

        private FunctionRecordCreateCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            // Six-item form: function, 1-based row, horizontal value, vertical values, horizontal
            // unit and vertical units. This is also the form TryParseScript produces.
            if (parameter is Tuple<AmFunction, int, double, double[], string, string[]> t1)
            {
                AmFunction function = t1.Item1;
                int rowNumber = t1.Item2;
                double horizontalValue = t1.Item3;
                double[] verticalValues = t1.Item4;
                string horizontalUnit = t1.Item5;
                string[] verticalUnits = t1.Item6;

                // Save is called before InsertRecord, so whatever it stores reflects the function
                // as it was before this insert.
                if (ActiveState.StampOfScriptExecuteCommand != null && DataCenter.Instance.AmFunctions.Contains(function))
                {
                    DataCenter.Instance.AmFunctions.Save(function, ActiveState.StampOfScriptExecuteCommand);
                }

                // Rows are 1-based in scripts, but InsertRecord takes a 0-based position. Row 1
                // inserts at index 0, and with three existing records row 4 inserts at index 3,
                // after the last one.
                function.InsertRecord(rowNumber - 1, horizontalValue, verticalValues, horizontalUnit, verticalUnits);

                // ToScript receives the original tuple, so the recorded line carries the row
                // number and units exactly as they were given.
                string creatingScript = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(creatingScript);
            }
            else if (parameter is Tuple<AmFunction, AmFunctionRecord> t2)
            {
                // In the record form, the record's own number and values are used, while the units
                // come from the function's horizontal series and from each vertical series in
                // order.
                AmFunction function = t2.Item1;
                AmFunctionRecord record = t2.Item2;
                function.InsertRecord(record.RecordNumber - 1, record.HorizontalValue, record.VerticalValues,
                    function.HorizontalSeries.Unit, function.VerticalSeries.Select(fs => fs.Unit).ToArray());

                // The record is written in the same six-item form that ToScript accepts.
                string creatingScript = ToScript(new Tuple<AmFunction, int, double, double[], string, string[]>(function,
                    record.RecordNumber, record.HorizontalValue, record.VerticalValues,
                    function.HorizontalSeries.Unit, function.VerticalSeries.Select(fs => fs.Unit).ToArray()));
                ScriptManager.Instance.ScriptHistory.AddScript(creatingScript);
            }
            else
            {
                // Parameters of any other shape are rejected.
                throw new System.NotImplementedException();
            }
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFunction, int, double, double[], string, string[]> t)
            {
                // The arrays are flattened to comma-separated strings; a null Item6 stays null
                // through the ?. operator.
                object[] args = new object[]
                {
                    t.Item1.Name,
                    t.Item2,
                    t.Item3,
                    t.Item4.ToStringSeparatedByComma(null, null, false),
                    t.Item5,
                    t.Item6?.ToStringSeparatedByComma(null, null, false),
                };
                string[] argNames = new string[]
                {
                    "name",
                    "row",
                    "horizValue",
                    "vertValues",
                    "horizUnit",
                    "vertUnits",
                };
                // Per-argument flags for ToStringSeparatedByComma. Only positions 3 (vertValues)
                // and 5 (vertUnits) can be set, and only when the array holds more than one
                // element. For example, vertical values {1.5, 2.0} set flag 3, a single value
                // {1.5} leaves it false, and null units leave flag 5 false.
                bool[] cutDefaultArgs = new bool[6];
                cutDefaultArgs[3] = (t.Item4?.Length ?? 0) > 1;
                cutDefaultArgs[5] = (t.Item6?.Length ?? 0) > 1;
                string parameterString = ConvertHelper.ToStringSeparatedByComma(args, argNames, cutDefaultArgs);
                return ScriptManager.CreateScript(GetType().Name, parameterString);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Six arguments are required, in ToScript's order; any other count returns false with
            // a null result.
            if (args.Length == 6)
            {
                // An unknown function name fails the parse.
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmFunctions, out AmFunction function))
                { return false; }

                if (!ParserHelper.TryParse(args[1].ToString(), out int rowNumber)) { return false; }

                // Valid rows run from 1 to Count + 1, where the extra slot means append. With 3
                // records, row 4 passes, while row 5 reports an out-of-range error and returns
                // false.
                if (rowNumber < 1 || rowNumber > function.HorizontalSeries.Values.Count + 1)
                {
                    RegularMessages.ErrorIndexIsOutOfRange(function.Name, rowNumber, 1, function.HorizontalSeries.Values.Count + 1);
                    return false;
                }

                if (!ParserHelper.TryParse(args[2].ToInvariantString(), out double horizontalValue)) { return false; }

                // vertValues must convert from an IronPython list into a double array, or the
                // parse fails.
                if (!ConvertHelper.TryIronPythonListToStandardArray<double>(args[3], out double[] verticalValues)) { return false; }

                // Units may be null. A null fifth argument gives a null horizontal unit, and a
                // null sixth argument skips conversion and leaves verticalUnits null, which
                // matches the null that ToScript writes when vertical units are missing.
                string horizontalUnit = args[4]?.ToString();

                string[] verticalUnits = null;
                if (args[5] != null && !ConvertHelper.TryIronPythonListToStandardArray(args[5], out verticalUnits)) { return false; }

                result = new Tuple<AmFunction, int, double, double[], string, string[]>(
                    function, rowNumber, horizontalValue, verticalValues, horizontalUnit, verticalUnits);
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Sets one cell of a function, addressed by 1-based row and column, to a value given in a
    /// unit.
    /// </summary>
    public sealed class FunctionRecordEditCommand : BaseCommand, IScriptable
    {
        private static readonly FunctionRecordEditCommand _instance;

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static FunctionRecordEditCommand()
        {
            _instance = new FunctionRecordEditCommand();
        }

        public static FunctionRecordEditCommand Instance
        {
            get
            { return _instance; }
        }

        private FunctionRecordEditCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            // Tuple form: function, row, column, value and unit, as built by TryParseScript. A
            // parameter of any other shape falls through without a change or a script.
            if (parameter is Tuple<AmFunction, int, int, double, string> t1)
            {
                AmFunction function = t1.Item1;
                int row = t1.Item2;
                int col = t1.Item3;
                double value = t1.Item4;
                string unit = t1.Item5;

                // As in the insert command, Save is called before the value changes, and only for
                // a function in the collection while a script stamp is active.
                if (ActiveState.StampOfScriptExecuteCommand != null && DataCenter.Instance.AmFunctions.Contains(function))
                {
                    DataCenter.Instance.AmFunctions.Save(function, ActiveState.StampOfScriptExecuteCommand);
                }

                // Row and column are passed on unchanged as the script's 1-based numbers, whereas
                // the insert command subtracts one before calling into the function.
                function.SetValueInUnit(row, col, value, unit);

                string creatingScript = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(creatingScript);
            }
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFunction, int, int, double, string> t)
            {
                object[] args = new object[]
                {
                    t.Item1.Name,
                    t.Item2,
                    t.Item3,
                    t.Item4,
                    t.Item5,
                };
                string[] argNames = new string[]
                {
                    "name",
                    "row",
                    "col",
                    "value",
                    "unit",
                };
                // Called without the cut-flag array, because all five arguments are scalars.
                string parameterString = ConvertHelper.ToStringSeparatedByComma(args, argNames);
                return ScriptManager.CreateScript(GetType().Name, parameterString);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly five arguments are required. The value is converted with ToInvariantString
            // before parsing, the other arguments with ToString, and a null unit stays null.
            if (args.Length == 5)
            {
                string functionName = args[0].ToString();
                string rowString = args[1].ToString();
                string colString = args[2].ToString();
                string valueString = args[3].ToInvariantString();
                string unit = args[4]?.ToString();

                if (!FindHelper.TryFindEntity(functionName, DataCenter.Instance.AmFunctions, out AmFunction function)) { return false; }

                if (!ParserHelper.TryParse(rowString, out int row)) { return false; }
                // Rows must lie in 1..Count, with no append slot, unlike the insert command: with
                // 3 records, row 3 passes and row 4 fails.
                if (row < 1 || row > function.HorizontalSeries.Values.Count)
                {
                    RegularMessages.ErrorIndexIsOutOfRange(function.Name, row, 1, function.HorizontalSeries.Values.Count);
                    return false;
                }

                if (!ParserHelper.TryParse(colString, out int col)) { return false; }
                if (col < 1 || col > function.VerticalSeries.Count + 1)
                {
                    RegularMessages.ErrorIndexIsOutOfRange(function.Name, col, 1, function.VerticalSeries.Count);
                    return false;
                }

                if (!ParserHelper.TryParse(valueString, out double value)) { return false; }

                result = new Tuple<AmFunction, int, int, double, string>(function, row, col, value, unit);
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Removes a set of rows from a function.
    /// </summary>
    public sealed class FunctionRecordsDeleteCommand : BaseCommand, IScriptable
    {
        private static readonly FunctionRecordsDeleteCommand _instance;

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static FunctionRecordsDeleteCommand()
        {
            _instance = new FunctionRecordsDeleteCommand();
        }

        public static FunctionRecordsDeleteCommand Instance
        {
            get
            { return _instance; }
        }

        private FunctionRecordsDeleteCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmFunction, IEnumerable<int>> t)
            {
                AmFunction function = t.Item1;
                IEnumerable<int> rows = t.Item2;

                // The function is saved under the active script stamp before RemoveRows changes
                // it.
                if (ActiveState.StampOfScriptExecuteCommand != null && DataCenter.Instance.AmFunctions.Contains(function))
                {
                    DataCenter.Instance.AmFunctions.Save(function, ActiveState.StampOfScriptExecuteCommand);
                }

                function.RemoveRows(rows);

                string creatingScript = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(creatingScript);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFunction, IEnumerable<int>> t)
            {
                // Rows are written in ascending order whatever order they were selected in, so {5,
                // 2, 3} is recorded as 2, 3, 5.
                object[] args = new object[]
                {
                    t.Item1.Name,
                    t.Item2.OrderBy(id => id).ToArray().ToStringSeparatedByComma(),
                };
                string[] argNames = new string[]
                {
                    "name",
                    "rows",
                };
                string parameterString = ConvertHelper.ToStringSeparatedByComma(args, argNames);
                return ScriptManager.CreateScript(GetType().Name, parameterString);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {
                string functionName = args[0].ToString();
                string rowsString = args[1].ToString();

                if (!FindHelper.TryFindEntity(functionName, DataCenter.Instance.AmFunctions, out AmFunction function))
                { return false; }

                // The rows argument must parse as a comma-separated list of integers, and the
                // parsed array becomes the row sequence.
                if (!ParserHelper.TryParseArraySeparatedByComma<int>(rowsString, out int[] rows)) { return false; }

                result = new Tuple<AmFunction, IEnumerable<int>>(function, rows);
                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }
    }

    /// <summary>
    /// Moves a set of rows of a function up or down, chosen by a flag.
    /// </summary>
    public sealed class FunctionRecordsMoveCommand : BaseCommand, IScriptable
    {
        private static readonly FunctionRecordsMoveCommand _instance;

        // Explicit static constructor to tell C# compiler
        // not to mark type as beforefieldinit
        static FunctionRecordsMoveCommand()
        {
            _instance = new FunctionRecordsMoveCommand();
        }

        public static FunctionRecordsMoveCommand Instance
        {
            get
            { return _instance; }
        }

        private FunctionRecordsMoveCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmFunction, IEnumerable<int>, bool> t)
            {
                AmFunction function = t.Item1;
                IEnumerable<int> rows = t.Item2;
                // True moves the rows up and false moves them down; the flag is passed straight to
                // MoveRecords.
                bool moveUp = t.Item3;

                // The save step happens before MoveRecords, under the same conditions as in the
                // other record commands.
                if (ActiveState.StampOfScriptExecuteCommand != null && DataCenter.Instance.AmFunctions.Contains(function))
                {
                    DataCenter.Instance.AmFunctions.Save(function, ActiveState.StampOfScriptExecuteCommand);
                }

                function.MoveRecords(rows, moveUp);

                string creatingScript = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(creatingScript);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFunction, IEnumerable<int>, bool> t)
            {
                // Rows are sorted ascending, as in the delete command, and the direction flag is
                // written as the third argument, called moveUp.
                object[] args = new object[]
                {
                    t.Item1.Name,
                    t.Item2.OrderBy(id => id).ToArray().ToStringSeparatedByComma(),
                    t.Item3,
                };
                string[] argNames = new string[]
                {
                    "name",
                    "rows",
                    "moveUp",
                };
                string parameterString = ConvertHelper.ToStringSeparatedByComma(args, argNames);
                return ScriptManager.CreateScript(GetType().Name, parameterString);
            }
            else
            {
                throw new System.NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Exactly three arguments are required: name, rows and moveUp.
            if (args.Length == 3)
            {
                string functionName = args[0].ToString();
                string rowsString = args[1].ToString();
                string moveUpString = args[2].ToString();

                if (!FindHelper.TryFindEntity(functionName, DataCenter.Instance.AmFunctions, out AmFunction function))
                { return false; }

                if (!ParserHelper.TryParseArraySeparatedByComma<int>(rowsString, out int[] rows)) { return false; }

                // moveUp must parse as a bool; together with the function and the rows it rebuilds
                // the three-item tuple that DoExecute expects.
                if (!ParserHelper.TryParse(moveUpString, out bool moveUp)) { return false; }

                result = new Tuple<AmFunction, IEnumerable<int>, bool>(function, rows, moveUp);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
