/*
 * Holds the shared default property values and validation rules for analytic-model functions, both
 * built once in the static constructor. DefaultValues maps property names to their initial values,
 * and Rules holds the checks for those properties.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Extensions;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public static class AmFunctionConstants
    {

        public static readonly Dictionary<string, object> DefaultValues;
        public static RulesCollection Rules;
        static AmFunctionConstants()
        {
            DefaultValues = new Dictionary<string, object>
            {
                {"IsDefinedByListOfCoords",true},
                {"ShowPrefixForFocusedPoint",true},
                {"AutoUpdateLabels",true},
                {"EquationSamplesCount", 10},
                {"FunctionType", AmFunctionType.Total },
                {"FunctionConstant", 1 },
                {"IsMultipliedByConstant", false },
                {"IsDrawnMultipliedByConstant", false },
                {"CanChangeFunctionType", false },
                {"HorizontalAxisEnabled", true },
                {"CanBeEmpty",true }
            };

            RulesCollection rules = new RulesCollection();

            // EquationSamplesCount has two rules at different severities: an error for values
            // outside 0 to 10000 and a warning for values outside 1 to 1000. So 0 gives only a
            // warning, 5000 gives a warning and 20000 gives an error, while the default of 10
            // passes both.
            rules.Add("EquationSamplesCount", new HashSet<RuleRecord>()
                {
                     Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(0, 10000)),
                     Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(1, 1000)),
                });
            Rules = rules;
        }
    }
}
