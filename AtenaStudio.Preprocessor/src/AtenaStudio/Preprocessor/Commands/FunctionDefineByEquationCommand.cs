/*
 * Rebuilds an existing function's sample points by evaluating an equation at evenly spaced x
 * values, and records the action as a script line. DoExecute takes a five-item tuple: the
 * function, the equation, lower and upper bound expressions, and the sample count. TryParseScript
 * builds that tuple from five script arguments, and ToScript turns it back into script text with
 * named arguments, so replaying the script runs the same command again. The single shared instance
 * is reached through Instance.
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
using RennoVex;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class FunctionDefineByEquationCommand : BaseCommand, IScriptable
    {
        private static readonly FunctionDefineByEquationCommand _instance;

        static FunctionDefineByEquationCommand()
        { _instance = new FunctionDefineByEquationCommand(); }

        public static FunctionDefineByEquationCommand Instance => _instance;

        private FunctionDefineByEquationCommand()
        { }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<AmFunction, string, string, string, int> tuple)
            {
                AmFunction amFunc = tuple.Item1;
                string equation = tuple.Item2;
                string from = tuple.Item3;
                string to = tuple.Item4;
                int count = tuple.Item5;

                // The function is saved against the running script command's stamp only when it
                // already belongs to the stored functions, and this happens before any of its data
                // is touched.
                if (ActiveState.StampOfScriptExecuteCommand != null && DataCenter.Instance.AmFunctions.Contains(amFunc))
                    DataCenter.Instance.AmFunctions.Save(amFunc, ActiveState.StampOfScriptExecuteCommand, true);

                // Only the first vertical series is kept, so every stored x pairs with exactly one
                // y.
                amFunc.HorizontalSeries.Values.Clear();
                while (amFunc.VerticalSeries.Count != 1)
                    amFunc.VerticalSeries.RemoveAt(amFunc.VerticalSeries.Count - 1);

                (amFunc.VerticalSeries[0]).Values.Clear();

                // Bound expressions are lower-cased and evaluated with the variable set to 0, so
                // they act as constants. Returning here leaves the series already cleared and the
                // equation fields unchanged.
                if (!PostProcess.EvaluateExpression(from.ToLower(), 0, out double fromX, out string msg))
                {
                    RegularMessages.ErrorCannotEvaluateExpressionOfFunction(amFunc.Name, from, msg, MessageDisplayType.MLCenter);
                    return;
                }

                fromX = CcMathHelper.ApplyRoundingErrorTolerance(fromX);

                if (!PostProcess.EvaluateExpression(to.ToLower(), 0, out double toX, out msg))
                {
                    RegularMessages.ErrorCannotEvaluateExpressionOfFunction(amFunc.Name, to, msg, MessageDisplayType.MLCenter);
                    return;
                }

                toX = CcMathHelper.ApplyRoundingErrorTolerance(toX);

                // With count 1 the single sample is at the lower bound; with bounds 0 and 10 and
                // count 5 the step is 2.5, giving 0, 2.5, 5, 7.5, 10.
                double increment = count > 1 ? (toX - fromX) / (count - 1) : 0;

                // A count of zero or less adds no samples but still stores the equation fields and
                // records the script.
                for (int i = 0; i < count; i++)
                {
                    // x is computed from the rounded lower bound plus a multiple of the unrounded
                    // step, and the equation sees this raw value; only the stored copy is rounded.
                    double x = fromX + i * increment;

                    // Unlike the bounds, the equation text is passed without lower-casing. A
                    // failure at any sample stops the loop, leaving the earlier samples in place.
                    if (!PostProcess.EvaluateExpression(equation, x, out double y, out msg))
                    {
                        RegularMessages.ErrorCannotEvaluateExpressionOfFunction(amFunc.Name, equation, msg, MessageDisplayType.MLCenter);
                        return;
                    }

                    x = CcMathHelper.ApplyRoundingErrorTolerance(x);
                    y = CcMathHelper.ApplyRoundingErrorTolerance(y);

                    amFunc.HorizontalSeries.Values.Add(x);
                    amFunc.VerticalSeries[0].Values.Add(y);
                }

                // These fields are set only after every sample has evaluated successfully.
                amFunc.Equation = equation;
                amFunc.EquationSamplesCount = count;
                amFunc.EquationFrom = from;
                amFunc.EquationTo = to;

                // The script is recorded last, so a failed evaluation adds nothing to the history.
                string script = this.ToScript(tuple);
                ScriptManager.Instance.ScriptHistory.AddScript(script);
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFunction, string, string, string, int> tuple)
            {
                AmFunction amFunc = tuple.Item1;
                string equation = tuple.Item2;
                string from = tuple.Item3;
                string to = tuple.Item4;
                int count = tuple.Item5;

                // The argument names here correspond to the five values TryParseScript reads back
                // in the same order.
                string argums = ConvertHelper.ToStringSeparatedByComma(new object[] { amFunc.Name, equation, from, to, count }, new string[] { "name", "equation", "horizMin", "horizMax", "samplesCount" });
                return ScriptManager.CreateScript(GetType().Name, argums, string.Empty);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Exactly five arguments are required. The equation and bounds stay as text and are
            // evaluated only when the command executes.
            if (args.Length == 5)
            {
                string name = args[0].ToString();
                string equation = args[1].ToString();
                string from = args[2].ToString();
                string to = args[3].ToString();
                string samples = args[4].ToString();

                // The name must match an existing function and the count must parse as an int;
                // either failure returns false with result left null.
                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.AmFunctions, out AmFunction amFunc, MessageDisplayType.MLCenter) ||
                    !ParserHelper.TryParse(samples, out int smpCount, MessageDisplayType.MLCenter))
                    return false;

                result = new Tuple<AmFunction, string, string, string, int>(amFunc, equation, from, to, smpCount);
                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }
    }
}
