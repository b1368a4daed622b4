/*
 * Converts every value of one function series to a new unit and records the switch as a script
 * line. An index picks the series: 0 is the horizontal series, and n is vertical series n - 1.
 * TryParseScript checks the index range and that the unit belongs to the same quantity as the
 * series before it builds the tuple; DoExecute checks only the tuple type. processScript saves the
 * function under the script-execution stamp when a stamp is active and the Id is positive,
 * converts the values and then stores the unit, and Undo and Redo pass that stamp to the function
 * store.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Common;
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using System;

    /// <summary>
    /// Singleton command that converts every value of one series to a new unit of the same
    /// quantity, then stores that unit on the series.
    /// </summary>
    public sealed class FunctionUnitSwitchCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// The only instance, built once by the static constructor.
        /// </summary>
        private static readonly FunctionUnitSwitchCommand _instance;

        static FunctionUnitSwitchCommand()
        {
            _instance = new FunctionUnitSwitchCommand();
        }

        private FunctionUnitSwitchCommand()
            : base("Function unit switch")
        {
        }

        public static FunctionUnitSwitchCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Only Tuple&lt;AmFunction, int, string&gt; is accepted; any other parameter throws.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmFunction, int, string>)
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
            // The index is not range-checked here, so direct callers must pass 0 to
            // VerticalSeries.Count, as TryParseScript ensures for scripts.
            Tuple<AmFunction, int, string> param = parameter as Tuple<AmFunction, int, string>;
            AmFunction function = param.Item1;
            int seriesIndex = param.Item2;
            string newUnit = param.Item3;

            // The snapshot is taken before any value is converted, so Undo can bring back both the
            // old values and the old unit. With no active stamp, or an Id of 0 or below, there is
            // no snapshot.
            if (function.Id > 0 && ActiveState.StampOfScriptExecuteCommand != null)
            {
                DataCenter.Instance.AmFunctions.Save(function, ActiveState.StampOfScriptExecuteCommand);
            }

            // Index 0 selects the horizontal series and index n selects vertical series n - 1, so
            // valid indices run from 0 to VerticalSeries.Count.
            AmFunctionSeries series = seriesIndex == 0 ? function.HorizontalSeries : function.VerticalSeries[seriesIndex - 1];

            // An empty series skips the loop but still gets the new unit and a script entry.
            // Switching to the current unit also runs and is recorded, because nothing here
            // returns early.
            for (int i = 0; i < series.Values.Count; i++)
            {
                // Each value is converted from the series' current unit, so the unit must be
                // replaced only after the loop ends.
                series.Values[i] = UnitsConverter.Convert(series.Quantity, series.Unit, newUnit, series.Values[i]);
            }

            series.Unit = newUnit;

            // The script records name, index and unit, in the order TryParseScript reads them.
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
        /// Any other parameter type throws; the arguments are written as name, index and unit.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFunction, int, string>)
            {
                Tuple<AmFunction, int, string> param = parameter as Tuple<AmFunction, int, string>;

                string name = param.Item1.Name;
                int index = param.Item2;
                string newUnit = param.Item3;

                string argList = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { name, index, newUnit },
                    new string[] { "name", "index", "unit" });

                return ScriptManager.CreateScript(GetType().Name, argList, "");
            }

            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns false with a null result unless there are exactly three arguments and every
        /// check below passes.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 3)
            {
                if (!FindHelper.TryFindEntity(args[0].ToString(), DataCenter.Instance.AmFunctions, out AmFunction function))
                {
                    return false;
                }

                if (!ParserHelper.TryParse(args[1].ToString(), out int index, MessageDisplayType.MLCenter, true))
                {
                    return false;
                }

                // The upper bound is inclusive because index 0 refers to the horizontal series.
                if (index < 0 || index > function.VerticalSeries.Count)
                {
                    // For example, a function with 2 vertical series accepts 0, 1 and 2, and 3
                    // ends here.
                    RegularMessages.ErrorIndexIsOutOfRange("unit switch index", index, 0, function.VerticalSeries.Count, MessageDisplayType.MLCenter);
                    return false;
                }

                string unit = args[2].ToString();

                // A unit with no known quantity is rejected; the new unit must belong to the same
                // quantity as the target series, because a conversion between different quantities
                // has no meaning.
                string foundQuantity = UnitsConverter.GetQuantityFor(unit);
                // Unlike the range and quantity checks, an unknown unit returns false here without
                // an error message from this method.
                if (foundQuantity == null)
                {
                    return false;
                }

                // This uses the same index mapping as processScript: 0 is compared with the
                // horizontal series, and any other index with VerticalSeries[index - 1].
                if (index == 0)
                {
                    if (foundQuantity != function.HorizontalSeries.Quantity)
                    {
                        RegularMessages.ErrorNotFoundUnitInQuantity(unit, function.HorizontalSeries.Quantity, MessageDisplayType.MLCenter);
                        return false;
                    }
                }
                else
                {
                    if (foundQuantity != function.VerticalSeries[index - 1].Quantity)
                    {
                        RegularMessages.ErrorNotFoundUnitInQuantity(unit, function.VerticalSeries[index - 1].Quantity, MessageDisplayType.MLCenter);
                        return false;
                    }
                }

                // The tuple has the shape DoExecute accepts, so a parsed script can be executed
                // directly.
                var param = new Tuple<AmFunction, int, string>(function, index, unit);
                result = param;
                return true;
            }

            return false;
        }
    }
}
