/*
 * Defines default property values and validation rules for AmRegression objects, keyed by property
 * name. Each numeric property carries an Error rule and a narrower Warning rule. Every rule is
 * built with isActiveRegression, which reads the regression under validation from
 * ActiveState.ValidatedObject.
 */
using System.Collections.Generic;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public static class AmRegressionConstants
    {
        public static List<string> NamesCollection = new List<string>();
        public static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>
                                                                            {
                                                                                { "IsActive", true },
                                                                                { "AngularVelocity", 2.0 },
                                                                                { "Damping", 0.002 },
                                                                                { "Weight", 1.0 }
                                                                            };

        /// <summary>
        /// float.MaxValue widened to double, so the upper bounds below are about 3.4e38 rather than
        /// the double maximum.
        /// </summary>
        private const double RealMax = float.MaxValue;

        /// <summary>
        /// For each property the Warning interval lies inside the Error interval; for example,
        /// Damping 0.5 is inside [0, 1] but outside [0, 0.3].
        /// </summary>
        public static RulesCollection Rules = new RulesCollection {
                    
                    { "AngularVelocity", new HashSet<RuleRecord>
                        {
                            Rule.Record(ErrorType.Error, Rule<double>.OpenInterval(0, RealMax, isActiveRegression)),
                            Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(1, 100, isActiveRegression))
                        }
                    },
                    
                    { "Damping", new HashSet<RuleRecord>
                        {
                            Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(0, 1, isActiveRegression)),
                            Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(0, 0.3, isActiveRegression))
                        }
                    },
                    
                    { "Weight", new HashSet<RuleRecord>
                        {
                            Rule.Record(ErrorType.Error, Rule<double>.LeftOpenInterval(0, RealMax, isActiveRegression)),
                            Rule.Record(ErrorType.Warning, Rule<double>.LeftOpenInterval(0, 100, isActiveRegression))
                        }
                    }
                };

        /// <summary>
        /// Ignores both arguments and returns the IsActive flag of the validated object. It must
        /// run only while an AmRegression is being validated, because any other type casts to null
        /// and reading IsActive then throws.
        /// </summary>
        private static bool isActiveRegression(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            var regression = ActiveState.ValidatedObject as AmRegression;

            return regression.IsActive;
        }
    }
}
