/*
 * Holds default property values and validation rules for analytic-model tasks of four analysis
 * types: static, dynamic, creep and transport. Each dictionary and rule collection is keyed by
 * property name, with one general set and one set per analysis type. Many rule entries pair a hard
 * Error range with a narrower or equal Warning range, and some call the validation methods below.
 * Those methods read the task being checked from ActiveState.ValidatedObject and report through
 * the static Validator. Each of them clears Validator's messages before checking, so only the
 * current check's messages remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public static class AmTaskConstants
    {
        /// <summary>
        /// Bounds are the single-precision float limits, widened to double, so any coefficient
        /// checked against them still fits in a float (about ±3.4e38).
        /// </summary>
        private const double RealMax = float.MaxValue;
        private const double RealMin = float.MinValue;

        /// <summary> Default position for static analysis </summary>
        public static readonly Dictionary<string, object> DefaultValues = new Dictionary<string, object>
        {
            {"DefaultTimeUnit",     "sec" },

            {"RestartAnalysis", false }, // "Activate restart analysis "
            {"StoredStepForRestart", 1 }, // StoredStepForRestart
            {"OldResultDeletion", OldResultsDeletion.Delete}, // OldResultsDeletion

            // Static and Dynamic
            {"ActivateCreepMaterials", false }, // "Activate Creep Materials", visible only for creep materials in tasks

            // Creep
            { "NumberOfIntervalsTemperature", 10 },
            { "NumberOfIntervalsHumidity", 10 },

            // Base Temperature - activate/deactivate specified in TemperatureConditions
            { "ActivateBaseTemperature", false },
            { "Temperature", 20 },
            { "TemperatureUnit", "°C" }, // Read only
            
            // Base Humidity - activate/deactivate specified in HumidityConditions
            { "ActivateBaseHumidity", false },
            { "Humidity", 0.5 }, // Humidity
            { "HumidityUnit", "%" }, // Humidity Unit

            { "TimeUnit", "sec"},
            { "ShowPointsInCourseFunction", false },

            // Misc.
            { "IsManualInpFileName", false},

            { "UseExistingCcsFile", false}
        };
        /// <summary>
        /// Time values here are stored in seconds even where the unit entry says day: 60*60*24*7.0
        /// = 604800 s, which is 7 days, and 2000*24*60*60.0 = 172,800,000 s, which is 2000 days.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesCreep = new Dictionary<string, object>
        {
            { "StartTime", 60*60*24*7.0 },
            { "StartTimeUnit", "day"},
            { "RetardationTimesPerDecade", 2},

            { "RetardationTimesFromAutomatic", true },
            { "RetardationTimesFrom", 60*60*24*7.0},
            { "RetardationTimesFromUnit", "day"},

            { "RetardationTimesToAutomatic", true },
            { "RetardationTimesTo", 2000*24*60*60.0},
            { "RetardationTimesToUnit", "day"},

            {"SampleTimesPerDecade", 2},

            { "HasHorizontalAxisStepUnit", false },
        };

        /// <summary>
        /// Beta 0.25 with gamma 0.5 is the constant-average-acceleration choice for Newmark's
        /// method. Alpha -0.05 lies inside the [-1/3, 0] range that RulesDynamic enforces.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesDynamic = new Dictionary<string, object>
        {
            { "StartTime", 0.0 },
            { "StartTimeUnit", "sec"},
            { "DynamicAnalysisMethod", DynamicAnalysisMethod.Newmark},
            { "ParameterAlpha", -0.05 },
            { "ParameterBeta",0.25 },
            { "ParameterGamma", 0.5 },
            { "ParameterTheta", 0.5 },
            { "DampingMassCoeff", 0.8 },
            { "DampingStiffnessCoeff", 0.8 },
            { "HasHorizontalAxisStepUnit", false },
        };

        /// <summary>
        /// Static tasks are the only type whose default sets HasHorizontalAxisStepUnit to true.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesStatic = new Dictionary<string, object>
        {
            { "StartTime", 0.0 },
            {  "StartTimeUnit", "sec" },
            {"HasHorizontalAxisStepUnit", true },
        };

        /// <summary>
        /// The export paths are relative and point one directory above the working location. The
        /// default theta of 0.7 sits inside the [0, 1] range that RulesTransport requires.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesTransport = new Dictionary<string, object>
        {
            { "StartTime", 0.0 },
            { "StartTimeUnit", "day" },
            { "TransientTimeIntegration", TransientTimeIntegration.CrankNicholson},
            { "CrankNicholsonTheta",0.7},
            { "ExportTransportResults", false },
            { "ExportResultsTo", @"..\Thermal_Results.thw" },
            { "ExportGeometryTo", @"..\Thermal_Results.bin" },
            { "HasHorizontalAxisStepUnit", false }
        };

        /// <summary>
        /// Each task-type array holds a single entry. GetAvailableTaskTypes returns these arrays by
        /// reference, so a change to one array's contents is seen by every caller.
        /// </summary>
        public static EntityDataTypes[] TaskTypes_Static = { EntityDataTypes.AmTaskStatic };
        public static EntityDataTypes[] TaskTypes_Dynamic = { EntityDataTypes.AmTaskDynamic };
        public static EntityDataTypes[] TaskTypes_Creep =
        {
            EntityDataTypes.AmTaskCreep
        };
        public static EntityDataTypes[] TaskTypes_Transport =
        {
            EntityDataTypes.AmTaskTransport
        };
        /// <summary>
        /// Maps an analysis type to the task entity types it allows, for example AnalysisType.Creep
        /// gives { AmTaskCreep }. Any enum value not listed in the switch throws
        /// NotImplementedException instead of returning an empty array.
        /// </summary>
        public static EntityDataTypes[] GetAvailableTaskTypes(AnalysisType analysisType)
        {
            switch (analysisType)
            {
                case AnalysisType.Static:
                    return TaskTypes_Static;
                case AnalysisType.Dynamic:
                    return TaskTypes_Dynamic;
                case AnalysisType.Transport:
                    return TaskTypes_Transport;
                case AnalysisType.Creep:
                    return TaskTypes_Creep;
                default:
                    throw new NotImplementedException();
            }
        }
        /// <summary> Some validation rules. </summary>

        public static RulesCollection Rules = new RulesCollection
        {
            {"StoredStepForRestart", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule.MethodCall(ValidateStoredStepForRestart, isRestartAnalysis)),
                    Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, 10000, isRestartAnalysis))
                }
            },
            {"Intervals", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule.MethodCall(ValidateIntervals))
                }
            },
            { "NumberOfIntervalsTemperature", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, 100000000)),
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(1, 100000)),
                }
            },
            { "NumberOfIntervalsHumidity", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, 100000000)),
                    Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(1, 100000))
                }
            },
            {"Temperature", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(-10000, 10000)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(-1300, 1300))
                }
            },
            {"Humidity", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(-1, 1)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(-1, 1))
                }
            },
        };
        /// <summary>
        /// The trailing .0 makes the last multiplication double: 365*24*60*60 = 31,536,000 as int,
        /// and multiplying that by 1000 in int would pass int.MaxValue. The StartTime warning range
        /// runs from 604800 s (7 days) to 315,360,000 s (10 years). The creep default sits exactly
        /// on the lower edge, so it does not warn. Only RetardationTimesFrom's interval rules take
        /// isNotRetardationTimesFromAutomatic. Its method-call ordering check has no predicate.
        /// </summary>
        public static RulesCollection RulesCreep = new RulesCollection
            {
                {"StartTime", new HashSet<RuleRecord>
                    {
                        Rule.Record(ErrorType.Error, Rule<double>.RightOpenInterval(0, 365*24*60*60*1000.0)),
                        Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(60*60*24*7, 365*24*60*60*10))
                    }
                },
                {"RetardationTimesPerDecade", new HashSet<RuleRecord>
                    {
                        Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, 10000)),
                        Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(1, 10))
                    }
                },

                {"RetardationTimesFrom", new HashSet<RuleRecord>
                    {
                        Rule.Record(ErrorType.Error, Rule.MethodCall(ValidateRetardationTimesFrom)),
                        Rule.Record(ErrorType.Error, Rule<double>.RightOpenInterval(0, 365*24*60*60*1000.0, isNotRetardationTimesFromAutomatic)),
                        Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(60*60*24*7, 365*24*60*60*10, isNotRetardationTimesFromAutomatic)),
                    }
                },
                {"RetardationTimesTo", new HashSet<RuleRecord>
                    {
                        Rule.Record(ErrorType.Error, Rule.MethodCall(ValidateRetardationTimesTo)),
                        Rule.Record(ErrorType.Error, Rule<double>.LeftOpenInterval(0, 365*24*60*60*1000.0)),
                        Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(60*60*24*7, 365*24*60*60*100.0)),
                    }
                },
                {"SampleTimesPerDecade", new HashSet<RuleRecord>
                    {
                        Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, 1000)),
                        Rule.Record(ErrorType.Warning, Rule<int>.ClosedInterval(1, 5)),
                    }
                }

            };
        /// <summary>
        /// ParameterAlpha, Beta, Gamma and Theta have Error rules only, with no Warning band. The
        /// damping coefficients may be any float-range value, but anything outside [-10, 10] gives
        /// a warning.
        /// </summary>
        public static RulesCollection RulesDynamic = new RulesCollection
        {
            {"StartTime", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.RightOpenInterval(0, 365*24*60*60*1000.0)),
                    Rule.Record(ErrorType.Warning, Rule<double>.RightOpenInterval(0, 365*24*60*60*10))
                }
            },
            {"ParameterAlpha", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(-1.0/3.0, 0))
                }
            },
            {"ParameterBeta", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(0, 1))
                }
            },
            {"ParameterGamma", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(0, 1))
                }
            },
            {"ParameterTheta", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(0, 1))
                }
            },
            {"DampingMassCoeff", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(RealMin, RealMax)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(-10, 10))
                }
            },
            {"DampingStiffnessCoeff", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(RealMin, RealMax)),
                    Rule.Record(ErrorType.Warning, Rule<double>.ClosedInterval(-10, 10))
                }
            }
        };
        /// <summary>
        /// StartTime uses the same right-open error range as creep, [0, 3.1536e10) seconds. Its
        /// warning range is [0, 315,360,000), so 0 is accepted without a warning.
        /// </summary>
        public static RulesCollection RulesTransport = new RulesCollection
        {
            {"StartTime", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.RightOpenInterval(0, 365*24*60*60*1000.0)),
                    Rule.Record(ErrorType.Warning, Rule<double>.RightOpenInterval(0, 365*24*60*60*10))
                }
            },
            {"CrankNicholsonTheta", new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(0, 1))
                }
            },
        };

        /// <summary>
        /// The param argument is expected to be the task's interval collection. The rule is
        /// registered under the "Intervals" key, which has no entry in DefaultValues.
        /// </summary>
        public static bool ValidateIntervals(ErrorType errorType, object param)
        {
            Validator.ClearMessages();

            var activeIntervals=(param as ObservableCollection<AmInterval>).Where(i => i.IsActive);

            // Materialising the active intervals once keeps the Where filter from running again
            // for each check below.
            var enumerable = activeIntervals.ToArray();
            if (enumerable.Count() == 0)
            {
                Validator.BuildMessages(ErrorType.Error, Validation.AtLeastOneActiveInterval);
                return false;
            }
            // All returns true on an empty sequence. So an active interval with no load cases
            // counts the same as one whose load cases are all inactive, and it gives the
            // AtLeastOneActiveLoadCase error when no active interval has an active load case.
            if (enumerable.All(i => i.IntervalLoadCases.All(ilc => !ilc.IsActive)))
            {
                Validator.BuildMessages(ErrorType.Error, Validation.AtLeastOneActiveLoadCase);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The upper bound is derived from the task rather than fixed. Two active intervals with 5
        /// and 3 steps give maxRestartSteps = 8, so StoredStepForRestart must then lie in [1, 8].
        /// Inactive intervals add nothing to the sum.
        /// </summary>
        public static bool ValidateStoredStepForRestart(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            var maxRestartSteps = ((ActiveState.ValidatedObject as AmTask).Intervals.Where(i => i.IsActive)).
                Sum(s => s.NumberOfSteps);
            return Validator.IsContained(Rule<int>.ClosedInterval(1, maxRestartSteps, isRestartAnalysis), (int) param, ErrorType.Error);
        }


        #region CreepTaskValidation

        /// <summary>
        /// Fails when RetardationTimesFrom is greater than StartTime, and equal values pass. If the
        /// validated object is not an AmTaskCreep, the check passes without a message. The error
        /// type comes from the caller.
        /// </summary>
        public static bool ValidateRetardationTimesFrom(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            var et = ActiveState.ValidatedObject as AmTaskCreep;
            if (et != null && et.RetardationTimesFrom > et.StartTime)
            {
                Validator.BuildMessages(errorType, string.Format(Validation.MustBeLessOrEqualFmt, et.GetLabel("RetardationTimesFrom"), et.GetLabel("StartTime")));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Mirrors the From check in the other direction: it fails only when RetardationTimesTo is
        /// below the task's EndTime, and equality passes. With the defaults of 2000 days for To, an
        /// EndTime beyond 172,800,000 s would trigger it.
        /// </summary>
        public static bool ValidateRetardationTimesTo(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            var et = ActiveState.ValidatedObject as AmTaskCreep;
            if (et != null && et.RetardationTimesTo < et.EndTime)
            {
                Validator.BuildMessages(errorType, string.Format(Validation.MustBeGreaterOrEqualFmt, et.GetLabel("RetardationTimesTo"), et.GetLabel("EndTime")));
                return false;
            }
            return true;
        }
        #endregion
        #region Defered rules
        /// <summary>
        /// These return a flag from the task under validation, not a verdict on param. They are
        /// handed to rule builders as an extra predicate alongside the range or method being
        /// checked.
        /// </summary>
        private static bool isRestartAnalysis(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            return (ActiveState.ValidatedObject as AmTask).ActivateRestartAnalysis;
        }
        /// <summary>
        /// Reads the creep task's RetardationTimesFromAutomatic flag and inverts it, so it returns
        /// true only when the From value is entered manually.
        /// </summary>
        private static bool isNotRetardationTimesFromAutomatic(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            return !(ActiveState.ValidatedObject as AmTaskCreep).RetardationTimesFromAutomatic;
        }
        #endregion
    }
}
