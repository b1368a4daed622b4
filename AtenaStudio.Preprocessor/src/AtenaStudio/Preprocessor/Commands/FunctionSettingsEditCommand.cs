/*
 * Applies an edit to one function: an optional rename plus changes to one series' name, unit,
 * monotone flag and two range rules. DoExecute unpacks a tuple of function, positional values and
 * message mode, and passes them to setFunctionSettings. It records a script line only when that
 * method reports at least one change. setFunctionSettings fills an output array whose slot order
 * matches the eight labels in ToScript, so TryParseScript can read a recorded line back into the
 * same tuple shape. A parse failure stops the edit at that step and keeps the changes already
 * made.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class FunctionSettingsEditCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Single shared instance, built by the static constructor; the private constructor means
        /// no other instance can be created.
        /// </summary>
        private static readonly FunctionSettingsEditCommand _instance;
        static FunctionSettingsEditCommand()
        {
            _instance = new FunctionSettingsEditCommand();
        }
        public static FunctionSettingsEditCommand Instance => _instance;

        private FunctionSettingsEditCommand() : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if(parameter is Tuple<AmFunction, object[], bool>)
            {
                Tuple<AmFunction, object[], bool> arguments = parameter as Tuple<AmFunction, object[], bool>;
                AmFunction function = arguments.Item1;
                var parameters = arguments.Item2;
                bool showBoxes = arguments.Item3;

                // During script execution the function is saved under that script's stamp before
                // any setting changes. Functions with an Id of 0 or less are skipped.
                if(ActiveState.StampOfScriptExecuteCommand != null && function.Id > 0)
                {
                    DataCenter.Instance.AmFunctions.Save(function, ActiveState.StampOfScriptExecuteCommand);
                }

                var output = setFunctionSettings(function, parameters, showBoxes);
                // Slot 0 always holds the current name, so more than one non-null entry means at
                // least one setting really changed. A rejected rename or unchanged values leave
                // nothing to record.
                if(output.Count(s => s != null) > 1)
                {
                    string script = ToScript(output);
                    ScriptManager.Instance.ScriptHistory.AddScript(script);
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Input index k maps to output slot k + 1: parameters[0] is the new name, [1] the column,
        /// [2] the series name, [3] the unit, [4] the monotone flag, [5] the standard ranges and
        /// [6] the limit ranges. parameters needs at least seven entries. paramIndex points at the
        /// output slot, so parameters[paramIndex - 1] is its input. A null input leaves that
        /// setting unchanged and its slot null.
        /// </summary>
        private string[] setFunctionSettings(AmFunction function, object[] parameters, bool showBoxes)
        {
            string[] output = new string[parameters.Length + 1]; //+1 because FunctionName is part of output too
            for(int i = 0; i < output.Length; i++) output[i] = null;
            
            int paramIndex = 0;

            output[paramIndex] = function.Name; //current function name
            paramIndex++;

            if(parameters[paramIndex - 1] != null)
            {
                if(function.Name != parameters[paramIndex - 1].ToString())
                {
                    string newFunctionName = parameters[paramIndex - 1].ToString();

                    IProjectEntity existingFunction;
                    // The duplicate check leaves out this function's own Id. On a clash the edit
                    // stops with only slot 0 filled, so DoExecute records nothing.
                    if(DataCenter.Instance.AmFunctions.ExistsSameNameAs(newFunctionName, out existingFunction, function.Id))
                    {
                        RegularMessages.ErrorNameAlreadyExists(newFunctionName, existingFunction.Id, showBoxes ? MessageDisplayType.Box : MessageDisplayType.MLCenter);
                        return output;
                    }
                    function.Name = newFunctionName;
                    output[paramIndex] = function.Name;
                }
            }
            paramIndex++;

            int series;
            // A missing or unparsable column ends the edit here. A rename made above stays applied
            // and is still recorded.
            if(parameters[paramIndex - 1] == null || !ParserHelper.TryParse(parameters[paramIndex - 1].ToString(), out series, MessageDisplayType.MLCenter)) //if column is not defined -> return
            {
                return output;
            }
            paramIndex++;

            //get series to set
            AmFunctionSeries seriesToSet;
            // Column 1, or any value below 2, selects the horizontal series. Column n from 2
            // upward selects VerticalSeries[n - 2]; for example, column 3 selects
            // VerticalSeries[1].
            if(series > 1)
            {
                seriesToSet = function.VerticalSeries[series - 2];
            }
            else
            {
                seriesToSet = function.HorizontalSeries;
            }

            string newSeriesName = null;
            if(parameters[paramIndex-1] != null)
            {
                newSeriesName = parameters[paramIndex - 1].ToString();

                if(seriesToSet.Name != newSeriesName)
                {
                    seriesToSet.Name = newSeriesName;
                    output[paramIndex] = newSeriesName;
                }
            }
            paramIndex++;

            // Captured before the unit step, which may replace both rules with converted copies.
            // The range comparisons below are therefore made against the rules as they were before
            // this edit.
            Rule oldStandardRangesRule = seriesToSet.StandardRangesRule;
            Rule oldLimitRangesRule = seriesToSet.LimitRangesRule;

            if(parameters[paramIndex-1] != null)
            {
                string newUnit = parameters[paramIndex - 1].ToString();

                if(seriesToSet.Unit != newUnit)
                {
                    string oldUnit = seriesToSet.Unit;
                    seriesToSet.Unit = newUnit;
                    // Quantity follows the unit and becomes null along with it. Stored values and
                    // both range rules are converted from the old unit only when the new unit is
                    // non-null.
                    seriesToSet.Quantity = seriesToSet.Unit != null ? UnitsConverter.GetQuantityFor(seriesToSet.Unit) : null;

                    if(seriesToSet.Unit != null)
                    {
                        for(int i = 0; i < seriesToSet.Values.Count; i++)
                        {
                            seriesToSet.Values[i] = UnitsConverter.Convert(seriesToSet.Quantity, oldUnit, seriesToSet.Unit, seriesToSet.Values[i]);
                        }
                        if(seriesToSet.LimitRangesRule != null) seriesToSet.LimitRangesRule = UnitsConverter.Convert(seriesToSet.Quantity, oldUnit, seriesToSet.Unit, seriesToSet.LimitRangesRule);
                        if(seriesToSet.StandardRangesRule != null) seriesToSet.StandardRangesRule = UnitsConverter.Convert(seriesToSet.Quantity, oldUnit, seriesToSet.Unit, seriesToSet.StandardRangesRule);
                    }
                    output[paramIndex] = newUnit;
                }
            }
            paramIndex++;

            // The parsed flag is written to MustBeMonotone. An unparsable value stops the edit and
            // keeps the earlier changes.
            if(parameters[paramIndex-1] != null)
            {
                bool isSimple;
                if(ParserHelper.TryParse(parameters[paramIndex - 1].ToString(), out isSimple, MessageDisplayType.MLCenter))
                {
                    if(seriesToSet.MustBeMonotone != isSimple)
                    {
                        seriesToSet.MustBeMonotone = isSimple;
                        output[paramIndex] = isSimple.ToString();
                    }
                }
                else
                {
                    return output;
                }
            }
            paramIndex++;

            if(parameters[paramIndex-1] != null)
            {
                // A null rule means the text threw while parsing or held no intervals, and either
                // way the edit stops here. Intervals equal to the old rule leave the slot null.
                Rule newStandardRangesRule = getRuleFromIntervals(parameters[paramIndex - 1].ToString(), function, showBoxes);
                if(newStandardRangesRule != null)
                {
                    if(!ruleIntervalsEqual(oldStandardRangesRule, newStandardRangesRule))
                    {
                        seriesToSet.StandardRangesRule = newStandardRangesRule;
                        output[paramIndex] = newStandardRangesRule.ToString();
                    }
                }
                else
                {
                    return output;
                }
            }
            paramIndex++;

            if(parameters[paramIndex-1] != null)
            {
                Rule newLimitRangesRule = getRuleFromIntervals(parameters[paramIndex - 1].ToString(), function, showBoxes);
                if(newLimitRangesRule != null)
                {
                    if(!ruleIntervalsEqual(oldLimitRangesRule, newLimitRangesRule))
                    {
                        seriesToSet.LimitRangesRule = newLimitRangesRule;
                        output[paramIndex] = newLimitRangesRule.ToString();
                    }
                }
                else
                {
                    return output;
                }
            }
            paramIndex++;

            // Slot 2 is filled only if something in slots 3 to 7 changed, so a rename-only edit
            // records no column. For example, changing only the unit of column 2 gives [name,
            // null, "2", null, unit, null, null, null].
            for(int i = 3; i < output.Length; i++)
            {
                if(output[i] != null)
                {
                    output[2] = series.ToString(); //column to be set
                    break;
                }
            }

            return output;
        }

        /// <summary>
        /// Only two rule shapes are compared: single intervals through Interval.Equals, and
        /// distinct-interval lists element by element in order. Mixed shapes, other rule types or a
        /// null rule return false, so the new rule counts as a change.
        /// </summary>
        private bool ruleIntervalsEqual(Rule r1, Rule r2)
        {
            if(r1 is RuleInterval<double> && r2 is RuleInterval<double>)
            {
                Interval<double> i1 = (r1 as RuleInterval<double>).Interval;
                Interval<double> i2 = (r2 as RuleInterval<double>).Interval;
                return i1.Equals(i2);
            }

            if(r1 is RuleDistinctIntervals<double> && r2 is RuleDistinctIntervals<double>)
            {
                IEnumerable<Interval<double>> i1 = (r1 as RuleDistinctIntervals<double>).Intervals;
                IEnumerable<Interval<double>> i2 = (r2 as RuleDistinctIntervals<double>).Intervals;

                if(i1.Count() != i2.Count()) return false;

                for(int i = 0; i < i1.Count(); i++)
                {
                    if(!i1.ElementAt(i).Equals(i2.ElementAt(i))) return false;
                }
                return true;
            }

            return false; //no type of rules that this function was build for
        }

        private Rule getRuleFromIntervals(string text, AmFunction function, bool showBoxes)
        {
            try
            {
                // One parsed interval becomes a RuleInterval, and two or more become a
                // RuleDistinctIntervals. A null or empty result returns null with no message. An
                // exception is reported against the function name, shown as a box or in MLCenter
                // mode.
                List<Interval<double>> newRules = Interval<double>.ParseIntervals(text);

                if(newRules != null && newRules.Count > 0)
                {
                    if(newRules.Count > 1)
                    {
                        return new RuleDistinctIntervals<double>(newRules);
                    }
                    else
                    {
                        return new RuleInterval<double>(newRules[0]);
                    }
                }
            }
            catch(Exception ex)
            {
                RegularMessages.ErrorExceptionWasThrownWhileParsingInterval(function.Name, ex.Message, showBoxes ? MessageDisplayType.Box : MessageDisplayType.MLCenter);
                return null;
            }

            return null;
        }

        public string ToScript(object parameter)
        {
            if(parameter is string[])
            {
                // The eight labels name the output slots in order, so each value, null or not,
                // lines up with its position.
                string text = ConvertHelper.ToStringSeparatedByComma(parameter as string[], new string[] { "name", "newName", "column", "newColumnName", "newUnit", "newSimple", "newStandardRanges", "newLimitRanges" });
                return ScriptManager.CreateScript(GetType().Name, text);
            }

            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Expects the current function name plus seven settings values. The parse fails if no
            // function is found for that name.
            if(args.Length == 8)
            {
                AmFunction function;
                if(!FindHelper.TryFindEntity<AmFunction>(args[0].ToString(), DataCenter.Instance.AmFunctions, out function))
                {
                    return false;
                }

                //set current function and parameters for settings
                result = new Tuple<AmFunction, object[], bool>(function, args.Where(a => a != args[0]).ToArray(), false);
                return true;
            }

            return false;
        }
    }
}
