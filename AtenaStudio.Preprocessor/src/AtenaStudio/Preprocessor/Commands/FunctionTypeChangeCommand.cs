/*
 * Changes a function's type, optionally rewrites its first vertical series between absolute
 * coordinates and increments, and records the change as a script line. DoExecute accepts only the
 * three-part tuple and passes it to processScript. TryParseScript builds the same tuple from three
 * script arguments, and ToScript writes them back in the same order. When a script-execution stamp
 * is active and the function has a positive Id, the function is saved under that stamp before any
 * change, and Undo and Redo hand that stamp to the function store.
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

    /// <summary>
    /// Singleton command that changes a function's type and can optionally convert the first
    /// vertical series between absolute coordinates and increments.
    /// </summary>
    public sealed class FunctionTypeChangeCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// The only instance, built once by the static constructor; the private constructor stops
        /// other code from creating more.
        /// </summary>
        private static readonly FunctionTypeChangeCommand _instance;

        static FunctionTypeChangeCommand()
        {
            _instance = new FunctionTypeChangeCommand();
        }

        private FunctionTypeChangeCommand()
            : base("Function type change")
        {
        }

        public static FunctionTypeChangeCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Any parameter other than Tuple&lt;AmFunction, AmFunctionType, bool&gt; throws, so
        /// callers must pass exactly that shape.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmFunction, AmFunctionType, bool>)
            {
                processScript(parameter);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        protected override void processScript<T>(T parameter)
        {
            Tuple<AmFunction, AmFunctionType, bool> param = parameter as Tuple<AmFunction, AmFunctionType, bool>;
            AmFunction target = param.Item1;
            AmFunctionType type = param.Item2;
            bool recalculateCoords = param.Item3;

            // Setting the same type does nothing and adds no script to the history.
            if (type == target.FunctionType)
            {
                return;
            }

            // The snapshot must be taken before the values or the type change, or Undo for this
            // stamp would restore the already changed function. With no active stamp, or an Id of
            // 0 or below, the change is made with no snapshot.
            if (target.Id > 0 && ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.AmFunctions.Save(target, ActiveState.StampOfScriptExecuteCommand);
            }

            // When the flag is false, the stored numbers stay as they are and only the type
            // changes.
            if (recalculateCoords)
            {
                // Converting to Incremental turns absolute coordinates into increments; the first value
                // stays as the base. For example, 0, 2, 5 becomes 0, 2, 3.
                if (type == AmFunctionType.Incremental)
                {
                    // Requires the first vertical series to hold at least one value when
                    // recalculation is requested.
                    double oldCoordinate = target.VerticalSeries[0].Values[0];
                    for (int i = 1; i < target.VerticalSeries[0].Values.Count; i++)
                    {
                        double newValue = target.VerticalSeries[0].Values[i] - oldCoordinate;
                        // The original absolute value is kept before its slot is overwritten, so
                        // the next increment is measured from the coordinate and not from the
                        // increment just stored.
                        oldCoordinate = target.VerticalSeries[0].Values[i];
                        target.VerticalSeries[0].Values[i] = newValue;
                    }
                }
                else
                {
                    // Any other type turns increments back into running sums, in order, because
                    // each step reads the value just rewritten. For example, 0, 2, 3 becomes 0, 2,
                    // 5.
                    for (int i = 1; i < target.VerticalSeries[0].Values.Count; i++)
                    {
                        double oldCoordinate = target.VerticalSeries[0].Values[i - 1];
                        double deltaX = target.VerticalSeries[0].Values[i];

                        target.VerticalSeries[0].Values[i] = oldCoordinate + deltaX;
                    }
                }
            }

            // The type is set after the values, so the series matches the new type once the script
            // is recorded.
            target.FunctionType = type;

            // The script records the function name, the new type and the flag, in the order
            // TryParseScript reads them back.
            var script = ToScript(param);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }

        /// <summary>
        /// Restores the snapshot that processScript saved under this stamp.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            DataCenter.Instance.AmFunctions.UndoCommand(stamp);
        }

        public override void Redo(CommandStamp stamp)
        {
            DataCenter.Instance.AmFunctions.RedoCommand(stamp);
        }

        /// <summary>
        /// Any other parameter type throws. The three arguments are written in the order name,
        /// functionType, recalculateCoords, matching positions 0, 1 and 2 in TryParseScript.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFunction, AmFunctionType, bool>)
            {
                Tuple<AmFunction, AmFunctionType, bool> param = parameter as Tuple<AmFunction, AmFunctionType, bool>;

                string name = param.Item1.Name;
                AmFunctionType amFunctionType = param.Item2;
                bool recalculateCoords = param.Item3;

                string argList = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { name, amFunctionType, recalculateCoords },
                    new string[] { "name", "functionType", "recalculateCoords" });

                return ScriptManager.CreateScript(GetType().Name, argList, "");
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns false with a null result unless exactly three arguments are given, the first
        /// names a function found in the store, and the second and third parse as a function type
        /// and a boolean.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 3)
            {
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmFunctions, out AmFunction target))
                {
                    return false;
                }

                if (!ParserHelper.TryParse(args[1].ToString(), out AmFunctionType type, MessageDisplayType.MLCenter, true))
                {
                    return false;
                }

                if (!ParserHelper.TryParse(args[2].ToString(), out bool recalculateCoords, MessageDisplayType.MLCenter, true))
                {
                    return false;
                }

                // The tuple has the shape DoExecute accepts, so a parsed script can be executed
                // directly.
                result = new Tuple<AmFunction, AmFunctionType, bool>(target, type, recalculateCoords);
                return true;
            }

            return false;
        }
    }
}
