/*
 * Exposes an AmFunction to scripts as horizontal and vertical value lists, with units,
 * monotonicity flags and an optional multiplying constant. The constructor copies the horizontal
 * series and the first vertical series into IronPython lists. The other properties read the model
 * each time they are accessed. Further vertical series are reached by index through
 * GetVerticalValues and GetVerticalUnit, which share one range check that logs an error and
 * returns null instead of throwing.
 */
using System.Text;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using IronPython.Runtime;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptAmFunction : ScriptObject
    {
        public ScriptAmFunction(AmFunction function) : base(function)
        {
            HorizontalValues = new PythonList();
            // Values are copied element by element, so editing HorizontalValues from a script does
            // not change the function.
            foreach (var value in function.HorizontalSeries.Values)
            {
                HorizontalValues.Add(value);
            }

            VerticalValues = new PythonList();
            // Only series 0 is copied here, so the constructor needs at least one vertical series.
            foreach (var value in function.VerticalSeries[0].Values)
            {
                VerticalValues.Add(value);
            }
        }

        private AmFunction Function => Entity as AmFunction;

        /// <summary>
        /// These members read the wrapped function on every access, unlike the two value lists that
        /// were copied at construction.
        /// </summary>
        public bool IsMultipliedByConstant => Function.IsMultipliedByConstant;

        public double Constant => Function.FunctionConstant;

        public string ConstantUnit => Function.FunctionConstantUnit;

        public PythonList HorizontalValues { get; private set; }

        public PythonList VerticalValues { get; private set; }

        public string HorizontalUnit => Function.HorizontalSeries.Unit;

        public string VerticalUnit => Function.VerticalSeries[0].Unit;

        public bool IsHorizontalMonotone => Function.HorizontalSeries.IsMonotone;

        public bool IsVerticalMonotone => Function.VerticalSeries[0].IsMonotone;

        /// <summary>
        /// Accepts 0 to Count-1. With three series, index 3 logs "out of range &lt;0; 2&gt;", sets
        /// series to null and returns false.
        /// </summary>
        private bool TryGetVerticalSeries(int index, out AmFunctionVerticalSeries series)
        {
            if (index < 0 || index >= Function.VerticalSeries.Count)
            {
                MessageLoggingCenter.Instance.ErrorMessage($"Index of vertical series: {index} is out of range <0; {Function.VerticalSeries.Count - 1}>");
                series = null;
                return false;
            }
            series = Function.VerticalSeries[index];
            return true;
        }

        /// <summary>
        /// Builds a new list on each call, so every result is an independent copy of the series'
        /// values at that moment.
        /// </summary>
        public PythonList GetVerticalValues(int index)
        {
            if (!TryGetVerticalSeries(index, out var series))
                return null;

            var values = new PythonList();
            foreach (var value in series.Values)
            {
                values.Add(value);
            }
            return values;
        }

        /// <summary>
        /// Returns null both for an invalid index and for a series whose Unit is null, so the
        /// caller cannot tell those cases apart by the result.
        /// </summary>
        public string GetVerticalUnit(int index)
        {
            if (!TryGetVerticalSeries(index, out var series))
                return null;

            return series.Unit;
        }

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Function:");
            ret.Append(base.ToString());
            // The constant lines appear only when the function is multiplied by a constant. The
            // unit line is also left out when the unit is null.
            if (IsMultipliedByConstant)
            {
                ret.FormatAppendLine("Contanst: {0}", Constant);
                if (ConstantUnit != null)
                    ret.FormatAppendLine("Contanst unit: {0}", ConstantUnit);
            }
            // Counts and values here are read from the model, not from the cached lists, so they
            // show the function's current data.
            ret.FormatAppendLine("Horizontal values ({0}): {1}", Function.HorizontalSeries.Values.Count, Function.HorizontalSeries.Values.ToArray().ToStringSeparatedByComma());
            ret.FormatAppendLine("Vertical values ({0}): {1}", Function.VerticalSeries[0].Values.Count, Function.VerticalSeries[0].Values.ToArray().ToStringSeparatedByComma());
            if (HorizontalUnit != null)
                ret.FormatAppendLine("Horizontal unit: {0}", HorizontalUnit);
            if (VerticalUnit != null)
                ret.FormatAppendLine("Vertical unit: {0}", VerticalUnit);

            return ret.ToString();
        }
    }
}
