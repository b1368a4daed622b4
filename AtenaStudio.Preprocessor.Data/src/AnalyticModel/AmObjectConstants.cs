/*
 * Holds the description-length limits and a validation rule set for the Description property:
 * longer than 255 characters is an error, longer than 225 only a warning.
 */
using AtenaStudio.Preprocessor.Attributes;
using System.Collections.Generic;
using AtenaStudio.Common.Validation;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public static class AmObjectConstants
    {
        public static readonly int DescriptionLengthMax = 255;
        public static readonly int DescriptionLengthSuggested = 225;
        /// <summary>
        /// Example: a 240-character description passes the error rule but trips the warning rule.
        /// </summary>
        public static RulesCollection Rules = new RulesCollection()
        {
            { nameof(AmObject.Description), new HashSet<RuleRecord>
            {
                Rule.Record(ErrorType.Error, Rule.LengthMax(DescriptionLengthMax)),
                Rule.Record(ErrorType.Warning, Rule.LengthMax(DescriptionLengthSuggested))
            }}
        };

    }
}
