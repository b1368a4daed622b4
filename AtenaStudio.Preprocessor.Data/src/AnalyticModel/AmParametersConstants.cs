/*
 * Supplies default values and validation rules for the analytic model's solution parameters, each
 * keyed by parameter name. Defaults are dictionaries that map a name to a boxed value. Rules are
 * RulesCollection instances that map a name to a set of RuleRecord entries built from numeric
 * intervals. Many rules carry a predicate that reads the AmParameters object held in
 * Settings.ActiveState.ValidatedObject, so those rules are only meaningful once that object has
 * been set. Beside the base Rules and DefaultValues there are sets suffixed CDS, S and T, which
 * hold extra or different entries, such as two different ConvergenceMainCriteria_4 rules.
 */
using System;
using System.Collections.Generic;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public static class AmParametersConstants
    {
        #region Allowed value range constants

        /// <summary>
        /// Single.MaxValue widened to double, about 3.4e38, so these open-ended upper bounds stay
        /// within single-precision range.
        /// </summary>
        private const double RealMax = (double)Single.MaxValue;
        /// <summary>
        /// Used only as the upper bound for StepLengthOnceNode in RulesS.
        /// </summary>
        private const int IntMax = Int32.MaxValue;

        #endregion

        /// <summary>
        /// Condition predicates have the (ErrorType, object) shape that the Rule interval factories
        /// take as their last argument. Each one ignores both arguments, clears the Validator
        /// messages and then reads one flag of the AmParameters being validated. The validated
        /// object must be an AmParameters: otherwise the as cast yields null and the member access
        /// throws NullReferenceException.
        /// </summary>
        private static bool isArcLengthMethod(ErrorType errorType, object param)
        {
            Validator.ClearMessages();

            return (Settings.ActiveState.ValidatedObject as AmParameters).SolutionMethod == SolutionMethod.ArcLength;
        }

        /// <summary>
        /// True only for NegligibleSizeType.Relative, which makes the NegligibleSizeRelative rules
        /// apply. With the default NegligibleSizeType.Default, neither this predicate nor
        /// isNegligibleSizeAbsolute holds.
        /// </summary>
        private static bool isNegligibleSizeRelative(ErrorType errorType, object param)
        {
            Validator.ClearMessages();

            return (Settings.ActiveState.ValidatedObject as AmParameters).NegligibleSizeType == NegligibleSizeType.Relative;
        }

        /// <summary>
        /// Pairs with isNegligibleSizeRelative to select which of the two negligible-size rule sets
        /// is active. The two predicates can never both be true.
        /// </summary>
        private static bool isNegligibleSizeAbsolute(ErrorType errorType, object param)
        {
            Validator.ClearMessages();

            return (Settings.ActiveState.ValidatedObject as AmParameters).NegligibleSizeType == NegligibleSizeType.Absolute;
        }

        /// <summary>
        /// Conditions the LineSearchIterationLimit, UnbalancedEnergyLimit, MinimumEta and
        /// MaximumEta rules. DefaultValues turns line search on, while DefaultMainCriteriaT turns
        /// it off.
        /// </summary>
        private static bool isUseLineSearch(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            return (Settings.ActiveState.ValidatedObject as AmParameters).UseLineSearch;
        }

        /// <summary>
        /// Conditions all ConvergenceStepCriteria and ConvergenceIterCriteria rules through
        /// StepCriteriaCommon and IterCriteriaCommon. It defaults to false.
        /// </summary>
        private static bool isUseCustomBreakCriteria(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            return (Settings.ActiveState.ValidatedObject as AmParameters).UseCustomBreakCriteria;
        }

        /// <summary>
        /// Conditions only BestIterationSearchRange.
        /// </summary>
        private static bool isUseIterationWithLowestError(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            return (Settings.ActiveState.ValidatedObject as AmParameters).UseIterationWithLowestError;
        }

        /// <summary>
        /// Conditions StepLoadReductionAllowance and ReduceStepLoadCoeff in RulesCDS.
        /// </summary>
        private static bool isRepeatNoConvergedStep(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            return (Settings.ActiveState.ValidatedObject as AmParameters).RepeatNoConvergedStep;
        }

        #region Default Values

        /// <summary>
        /// Values are boxed, so their literal type matters. IterationLimit is stored as int and
        /// ExtendAccuracyFactor as double 2.0. Writing 2 instead of 2.0 would box an int, and
        /// unboxing it as double would throw InvalidCastException. Each default sits inside its
        /// rule's narrower interval, for example IterationLimit 40 within [10, 300] and
        /// UnbalancedEnergyLimit 0.8 within [0.5, 0.9].
        /// </summary>
        public readonly static Dictionary<string, object> DefaultValues = new Dictionary<string, object>
        {
            {"SolutionMethod", SolutionMethod.NewtonRaphson},
            {"OptimizationAlgorithm", OptimizationAlgorithm.Sloan},
            {"SolutionMethodSubtype", SolutionMethodSubtype.ModifiedNR},
            {"UpdateStrategy", UpdateStrategy.EachStep },
            {"PredictorType", PredictorType.Elastic },
            {"IterationLimit", 40},
            {"LinearSolver", LinearSolverType.PARDISO},
            {"SolverIterationLimit", 10000},
            {"ExtendAccuracyFactor", 2.0},
            {"PardisoRequiredAccuracy", 1e-8},
            {"NegligibleSizeType", NegligibleSizeType.Default},
            #region arc-length method
            {"ArcLengthType", AtenaStudio.Preprocessor.Settings.ArcLengthType.ConsistentlyLinearised},
            {"ArcLengthOptimization", ArcLengthOptimization.Constant},
            {"LoadDisplacementRatio", 0.2},
            {"LoadingDisplacement", ArcLengthLoadingDisplacement.RatioConstant},
            {"ReferenceNumberOfIterations", 10},
            {"BaseStepLength", ArcLengthBaseStepLength.First},
            {"StepLength", 0.0001},
            {"StepLengthAtNode", false},
            {"StepLengthOnceNode", 10},
            {"StepLengthOnceDirection", StepLengthDirection.x},
            {"StepLengthOnceMultiplier", 1.0},
            #endregion
            #region line search
            {"UseLineSearch", true},
            {"LineSearchIteration", LineSearchIterationsUsage.WithIterations},
            {"LineSearchIterationLimit", 3},
            {"UnbalancedEnergyLimit", 0.8},
            {"MinimumEta", 0.1},
            {"MaximumEta", 1.0},
            #endregion
            #region custom break criteria break
            {"UseCustomBreakCriteria", false},
            {"UseIterationWithLowestError", true},
            {"BestIterationForCriteria_1", false},
            {"BestIterationForCriteria_2", true},
            {"BestIterationForCriteria_3", true},
            {"BestIterationForCriteria_4", false},
            {"BestIterationSearchRange", 10},
            #endregion
            #region step repeat
            { "RepeatNoConvergedStep", false },
            { "StepLoadReductionAllowance", 5 },
            { "ReduceStepLoadCoeff", 0.5 }
            #endregion
        };

        /// <summary>
        /// The fourth main criterion here, 1e-4, equals the upper end of the recommended [1e-6,
        /// 1e-4] interval in RulesCDS, so it passes because that interval is closed.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultMainCriteriaCDS = new Dictionary<string, object>
        {
            {"ConvergenceMainCriteria_1", 0.01},
            {"ConvergenceMainCriteria_2", 0.01},
            {"ConvergenceMainCriteria_3", 0.01},
            {"ConvergenceMainCriteria_4", 0.0001},
        };

        /// <summary>
        /// Step values of 10 and 100 fall inside StepCriteriaCommon's [1, 10000]. Iteration values
        /// up to 100000 fall inside IterCriteriaCommon's [1, 100000].
        /// </summary>
        public readonly static Dictionary<string, object> DefaultBreakCriteriaCDS = new Dictionary<string, object>
        {
            {"ConvergenceStepCriteria_1", 10.0},
            {"ConvergenceStepCriteria_2", 10.0},
            {"ConvergenceStepCriteria_3", 10.0},
            {"ConvergenceStepCriteria_4", 100.0},
            {"ConvergenceIterCriteria_1", 10000.0},
            {"ConvergenceIterCriteria_2", 10000.0},
            {"ConvergenceIterCriteria_3", 10000.0},
            {"ConvergenceIterCriteria_4", 100000.0},
        };

        /// <summary>
        /// Besides the four main criteria, this set also holds UseLineSearch = false, the opposite
        /// of the true stored in DefaultValues. Its fourth criterion, 0.01, is checked by
        /// MainCriteriaCommon through RulesT.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultMainCriteriaT = new Dictionary<string, object>
        {
            {"ConvergenceMainCriteria_1", 0.01},
            {"ConvergenceMainCriteria_2", 0.01},
            {"ConvergenceMainCriteria_3", 0.01},
            {"ConvergenceMainCriteria_4", 0.01},
            {"UseLineSearch", false}
        };

        /// <summary>
        /// Step criteria 1 and 2 are 10000.0, exactly the closed upper bound of StepCriteriaCommon,
        /// and iteration criteria 1 and 2 are 100000.0, the upper bound of IterCriteriaCommon.
        /// Raising either would break the narrower warning interval.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultBreakCriteriaT = new Dictionary<string, object>
        {
            {"ConvergenceStepCriteria_1", 10000.0},
            {"ConvergenceStepCriteria_2", 10000.0},
            {"ConvergenceStepCriteria_3", 1000.0},
            {"ConvergenceStepCriteria_4", 1000.0},
            {"ConvergenceIterCriteria_1", 100000.0},
            {"ConvergenceIterCriteria_2", 100000.0},
            {"ConvergenceIterCriteria_3", 10000.0},
            {"ConvergenceIterCriteria_4", 10000.0},
        };

        #endregion

        #region Validation rules

        /// <summary>
        /// Every rule set below follows the same pattern: a wide interval, then a narrower
        /// recommended one, both reported as warnings. Trace: 0 fails the first rule, because
        /// LeftOpen excludes the left end. 0.05 passes (0, RealMax] but falls outside [0.001,
        /// 0.01]. One shared instance serves ConvergenceMainCriteria_1 to _3 here and _4 in RulesT,
        /// so changing it changes all four.
        /// </summary>
        private static readonly HashSet<RuleRecord> MainCriteriaCommon = new HashSet<RuleRecord>
        {
            Rule.Record(ErrorType.Warning, Rule<double>.LeftOpenInterval(0, RealMax)),
            Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(0.001, 0.01))
        };

        /// <summary>
        /// Both intervals carry isUseCustomBreakCriteria as their condition. The same HashSet
        /// instance is registered for all four ConvergenceStepCriteria keys.
        /// </summary>
        private static readonly HashSet<RuleRecord> StepCriteriaCommon = new HashSet<RuleRecord>
        {
            Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(0.001, RealMax, isUseCustomBreakCriteria)),
            Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(1, 10000, isUseCustomBreakCriteria))
        };

        /// <summary>
        /// Same structure as StepCriteriaCommon, but the recommended range reaches 100000. It is
        /// shared by all four ConvergenceIterCriteria keys.
        /// </summary>
        private static readonly HashSet<RuleRecord> IterCriteriaCommon = new HashSet<RuleRecord>
        {
            Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(0.001, RealMax, isUseCustomBreakCriteria)),
            Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(1, 100000, isUseCustomBreakCriteria))
        };


        /// <summary>
        /// Base rule collection. ConvergenceMainCriteria_4 is absent here; it appears only in
        /// RulesCDS and RulesT, with different ranges. The rules for NegligibleSizeRelative and
        /// NegligibleSizeAbsolute use keys that are not in DefaultValues, which stores only
        /// NegligibleSizeType. For MinimumEta, the wide interval [0, 1000] admits 0, but the
        /// narrower (0, 5] does not, so 0 draws a warning only from the second rule.
        /// </summary>
        public static RulesCollection Rules = new RulesCollection
        {
            { 
                "ExtendAccuracyFactor",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(1, 10000)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(1, 10))
                }
            },
            { 
                "PardisoRequiredAccuracy", 
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(0, 1)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(0, 1e-3))
                }
            },
            { 
                "IterationLimit",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(1, 100000)),
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(10, 300))
                }
            },
            { 
                "SolverIterationLimit",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(1, 100000000)),
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(10, 1000000))
                }
            },
            { 
                "NegligibleSizeRelative", 
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.OpenInterval(0, 1, isNegligibleSizeRelative)),
                    Rule.Record(ErrorType.Warning, Rule<double>.OpenInterval(0, 0.01, isNegligibleSizeRelative))
                }
            },
            { 
                "NegligibleSizeAbsolute", 
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.OpenInterval(0, 1000, isNegligibleSizeAbsolute)),
                    Rule.Record(ErrorType.Warning, Rule<double>.OpenInterval(0, 1, isNegligibleSizeAbsolute))
                }
            },
            { "ConvergenceMainCriteria_1", MainCriteriaCommon },
            { "ConvergenceMainCriteria_2", MainCriteriaCommon },
            { "ConvergenceMainCriteria_3", MainCriteriaCommon },
            { 
                "LineSearchIterationLimit",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(1, 10000, isUseLineSearch)),
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(2, 10, isUseLineSearch))
                }
            },
            { 
                "UnbalancedEnergyLimit",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.OpenInterval(0, 1, isUseLineSearch)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(0.5, 0.9, isUseLineSearch))
                }
            },
            { 
                "MinimumEta", 
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(0, 1000, isUseLineSearch)),
                    Rule.Record(ErrorType.Warning, Rule<double>.LeftOpenInterval(0, 5, isUseLineSearch))
                } 
            },
            { 
                "MaximumEta",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.LeftOpenInterval(0, 100000, isUseLineSearch)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(0.5, 20, isUseLineSearch))
                }
            },
            {
                "BestIterationSearchRange",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(0, 10000, isUseIterationWithLowestError)),
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(5, 20, isUseIterationWithLowestError))
                }
            },
            { "ConvergenceStepCriteria_1", StepCriteriaCommon },
            { "ConvergenceStepCriteria_2", StepCriteriaCommon },
            { "ConvergenceStepCriteria_3", StepCriteriaCommon },
            { "ConvergenceStepCriteria_4", StepCriteriaCommon },
            { "ConvergenceIterCriteria_1", IterCriteriaCommon },
            { "ConvergenceIterCriteria_2", IterCriteriaCommon },
            { "ConvergenceIterCriteria_3", IterCriteriaCommon },
            { "ConvergenceIterCriteria_4", IterCriteriaCommon },
        };

        /// <summary>
        /// Holds the CDS-specific rules. ConvergenceMainCriteria_4 is recommended in [1e-6, 1e-4],
        /// much tighter than the [0.001, 0.01] that RulesT applies to the same key.
        /// ReduceStepLoadCoeff has one open interval (0, 1), so the default 0.5 passes and both 0
        /// and 1 draw a warning. StepLoadReductionAllowance admits 0 in both of its intervals.
        /// </summary>
        public static RulesCollection RulesCDS = new RulesCollection
        {
            {
                "ConvergenceMainCriteria_4",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.LeftOpenInterval(0, RealMax)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(1e-6, 1e-4))
                }
            },
            { 
                "StepLoadReductionAllowance",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(0, 100, isRepeatNoConvergedStep)),
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(0, 10, isRepeatNoConvergedStep))
                }
            },
            { 
                "ReduceStepLoadCoeff",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.OpenInterval(0, 1, isRepeatNoConvergedStep))
                }
            }
        };

        /// <summary>
        /// Holds the arc-length rules, most of them conditioned on SolutionMethod being ArcLength.
        /// StepLengthOnceNode has no condition and is checked whatever the solution method is.
        /// StepLengthOnceMultiplier joins [Double.MinValue, 0) and (0, Double.MaxValue]: any finite
        /// nonzero value, negative included, passes, and only 0 is flagged. The default 1.0 passes.
        /// </summary>
        public static RulesCollection RulesS = new RulesCollection
        {
            {
                "LoadDisplacementRatio",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.OpenInterval(0, 1, isArcLengthMethod))
                }
            },
            {
                "ReferenceNumberOfIterations",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(1, 10000, isArcLengthMethod)),
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(2, 100, isArcLengthMethod))
                }
            },
            {
                "StepLength",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<double>.OpenInterval(0, RealMax, isArcLengthMethod))
                }
            },
            {
                "StepLengthOnceNode",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, Rule<int>.LeftOpenInterval(0, IntMax))
                }
            },
            {
                "StepLengthOnceMultiplier",
                new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Warning, 
                    Rule<double>.DistinctIntervals(Interval<double>.RightOpen(Double.MinValue, 0), Interval<double>.LeftOpen(0, Double.MaxValue)))
                }
            }
        };

        /// <summary>
        /// RulesT reuses MainCriteriaCommon for ConvergenceMainCriteria_4, so its recommended range
        /// is [0.001, 0.01]. DefaultMainCriteriaT's 0.01 sits exactly on the closed upper end.
        /// </summary>
        public static RulesCollection RulesT = new RulesCollection
        {
            {
                "ConvergenceMainCriteria_4",
                MainCriteriaCommon
            }
        };
        #endregion
    }
}
