/*
 * Supplies the default property values, validation rule sets and rule callbacks for analysis
 * intervals and their construction-process rows. DefaultValues is a base set, and the smaller
 * dictionaries add or override keys per analysis kind. Each RulesCollection maps a property name
 * to rule records. The validator callbacks ignore their param for the object and read it from
 * ActiveState.ValidatedObject instead, so they assume the validator has set that to an AmInterval
 * or AmIntervalConstructionProcess before calling. GetUniqueName proposes default names against
 * NamesCollection, while UniqueName checks names against the intervals of the owning task.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public static class AmIntervalConstants
    {
        #region Names

        /// <summary>
        /// GetUniqueName checks candidate names against this list. Nothing in this class adds to
        /// it, and it may be null.
        /// </summary>
        public static List<string> NamesCollection = new List<string>();

        #endregion Names

        #region Default values

        /// <summary>
        /// Values are boxed with specific types, so a consumer that casts must match them:
        /// "Multiplier" is the double 1.0 and "StartTime" is the int 0, not a double.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultValues = new Dictionary<string, object>
        {
            { "SortOrder", 0},
            { "IsActive", true },
            { "NumberOfSteps", 5 },
            { "Multiplier", 1.0 },
            { "IntegrationTime", 0.2 },
            { "IntegrationTimeUnit", "sec" },
            { "TimeDefinitionByFunction", false},
            { "MultiplierDefinitionByFunction", false },
            { "ActivateNumberOfSteps", true },
            { "StepMultiplier", 1.0 },
            { "ActivateIntervalMultiplier", true },
            { "IntervalMultiplier", 1.0 },
            { "SavingMode", SavingMode.SaveAll },
            { "NthStepToSave", 10 },
            { "FatigueInterval", FatigueInterval.No },
            { "NumberOfFatigueCycles", 1000 },
            { "FatigueCodLoadCoeff", 1.0 },
            { "NumStepLoad", 10 },
            { "NumStepUnload", 10 },
            { "NumStepApply", 5 },
            { "FatigueApply", FatigueMode.Bottom },
            { "Eigenvalue", false },
            { "NumberOfEigenvalues", 6 },
            { "MaxEigenvalError", 0.000001 },
            { "MaxNumberSubspaceIterations", 14 },
            { "SturmSequence", true },
            { "MaxNumberJacobiIterations", 10 },
            { "NumberProjectionVectors", 15 },
            { "ShiftEigenvalues", 0.0 },
            { "NormalizeEigenvectors", true },
            { "ConstructionProcess", false },
            { "ConstructionDefinition", false },
            { "ActivateRow", true },
            { "Action", ConstructionProcessType.Activate },
            { "DoBeforeStep", 1 },
            { "StartTime", 0 },
        };

        /// <summary>
        /// 24*60*60 is the int 86400, the number of seconds in one day, which matches the "day"
        /// units set alongside it.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultValuesCreep = new Dictionary<string, object>
        {
            { "TimeUnit", "day" },
            { "Duration", 24*60*60 },
            { "DurationUnit", "day"},
            { "TemperatureDifferentStartTimeUnit", "day"},
            { "TemperatureDifferentEndTimeUnit", "day"},
            { "ActivateTimeDefinition", true },
        };
        /// <summary>
        /// Only ActivateTimeDefinition differs here, and it is absent from DefaultValues, so each
        /// analysis-kind dictionary supplies its own value.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultValuesStatic = new Dictionary<string, object>
        {
            { "ActivateTimeDefinition", false },
        };
        public readonly static Dictionary<string, object> DefaultValuesDynamic = new Dictionary<string, object>
        {
            { "ActivateTimeDefinition", true },
        };
        public readonly static Dictionary<string, object> DefaultValuesTransport = new Dictionary<string, object>
        {
            { "ActivateTimeDefinition", true },
            { "TemperatureAndMoisture", true },
        };
        /// <summary>
        /// Uses the same keys as the creep set, but with second units and a Duration of 1.
        /// </summary>
        public readonly static Dictionary<string, object> DefaultValuesDST = new Dictionary<string, object>
        {
            { "TimeUnit", "sec" },
            { "Duration", 1 },
            { "DurationUnit", "sec"},
            { "TemperatureDifferentStartTimeUnit", "sec"},
            { "TemperatureDifferentEndTimeUnit", "sec"},
        };
        #endregion Default values

        #region Rules
        /// <summary>
        /// Most rules receive isActiveInterval as an extra argument, which reads IsActive on the
        /// interval being validated. The two Duration records pair an Error range with a Warning
        /// range one hundred times narrower, so a duration of 1e9 passes the error interval but
        /// falls outside the warning interval.
        /// </summary>
        public static RulesCollection Rules = new RulesCollection{
            { "Name", new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule.Required()),
                Rule.Record(ErrorType.Error, Rule.MethodCall(UniqueName)),
                }
            },
            { "Parameters", new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule.NotNull(isActiveInterval)),
                }
            },
            { "Duration", new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule<double>.OpenInterval(0, 3.1536e10, isActiveInterval)),
                Rule.Record(ErrorType.Warning, Rule<double>.LeftOpenInterval(0, 3.1536e8, isActiveInterval)),
                }
            },
            { "NumberOfSteps", new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, 100000, isActiveInterval))
                }
            },
            { "Multiplier", new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(-100000, 100000, isActiveInterval))
                }
            },
            { "IntervalMultiplier", new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule<double>.ClosedInterval(-100000, 100000, isActiveInterval))
                }
            },
            { "NthStepToSave", new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, 100000, isActiveInterval))
                }
            },
        };
        /// <summary>
        /// IntegrationTime is checked both against the step duration through
        /// validateIntegrationTime and against a plain open interval.
        /// </summary>
        public static RulesCollection RulesDynamic = new RulesCollection{
            { "IntegrationTime", new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule.MethodCall(validateIntegrationTime, isActiveInterval)),
                Rule.Record(ErrorType.Error, Rule<double>.OpenInterval(0, 3.1536e10,isActiveInterval)),
                }
            },
        };
        /// <summary>
        /// These rules validate AmIntervalConstructionProcess rows, not intervals. The range rule
        /// gets no isActive argument, unlike the two method-call rules beside it.
        /// </summary>
        public static RulesCollection RulesConstructionProcess = new RulesCollection
        {
            { "DoBeforeStep", new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule.MethodCall(validateDoBeforeStep, isActive)),
                Rule.Record(ErrorType.Error, Rule<int>.ClosedInterval(1, 1000000)),
                Rule.Record(ErrorType.Error, Rule.MethodCall(validateElementType, isActive)),
                }
            },
        };
        /// <summary>
        /// Empty, so construction definitions get no property rules from here.
        /// </summary>
        public static RulesCollection RulesConstructionDefinition = new RulesCollection
        {

        };
        #endregion Rules

        /// <summary>  Default unique name </summary>
        private static string UniqueNameBase(int id)
        {
            // For id 3 this gives the localized Analysis.Interval text followed by " 3".
            return Analysis.Interval + " " + id.ToString();
        }
        /// <summary>
        /// Unique name for detail undo
        /// </summary>
        public static string GetUniqueName(int id)
        {
            // id of new item
            string name = UniqueNameBase(id);
            // The for loop is the body of this if, and the else pairs with this if. A null list or
            // a free base name returns the name unchanged. A taken name tries " (1)" through "
            // (999)": if "X" and "X (1)" exist, the result is "X (2)".
            if (NamesCollection != null && NamesCollection.Where(a => a == name).Count() > 0)
                for (int i = 1; i < 1000; i++)
                {
                    string nameNew = name + " (" + i.ToString() + ")";
                    if (NamesCollection.Where(a => a == nameNew).Count() == 0)
                        return nameNew;
                }
                else
                    return name;
            // Reached only when the base name and all 999 suffixed forms are taken.
            throw new ApplicationException("Unique name cannot be resolved.");
        }

        #region validation methods
        /// <summary>
        /// validate Interval name - check if Interval with the same name already exist
        /// </summary>
        public static bool UniqueName(ErrorType errorType, object param)
        {
            // Clears messages first, so that any message left afterwards comes from this check.
            Validator.ClearMessages();
            var interval = ActiveState.ValidatedObject as AmInterval;
            // Despite its name, exist is true when no other interval in the same task has this
            // name. Skipping the same Id lets an interval keep its own name. A ValidatedObject
            // that is not an AmInterval makes interval null, and the access then throws.
            bool exist = interval.Task.Intervals.FirstOrDefault(c => c.Name == (string)param && c.Id != interval.Id) == null;

            if (!exist)
                Validator.BuildMessages(errorType, Validation.AlreadyUsed);
            return exist;
        }
        private static bool isActiveInterval(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            // Serves as the activity condition passed to the interval rules above.
            return (ActiveState.ValidatedObject as AmInterval).IsActive;
        }
        private static bool isActive(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            // Serves as the activity condition for the construction-process rules, using the row's
            // ActivateRow flag.
            return (ActiveState.ValidatedObject as AmIntervalConstructionProcess).ActivateRow;
        }
        private static bool validateIntegrationTime(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            // Outside a dynamic analysis this check always passes.
            if (PreProject.Instance.AnalysisType != AnalysisType.Dynamic)
                return true;
            var interval = ActiveState.ValidatedObject as AmInterval;
            // With the default IntegrationTime of 0.2 and a StepDuration of 0.1, this fails. The
            // message is always built as an Error, whatever errorType is passed.
            if (interval.IntegrationTime > interval.StepDuration)
            {
                Validator.BuildMessages(ErrorType.Error, string.Format(Validation.MustBeLessOrEqualFmt, Analysis.SubStepLength, Analysis.StepLength));
                return false;
            }
            return true;
        }
        private static bool validateDoBeforeStep(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            var cp = ActiveState.ValidatedObject as AmIntervalConstructionProcess;
            // Inactive rows skip the check.
            if (!cp.ActivateRow)
                return true;
            // With NumberOfSteps 5, a DoBeforeStep of 5 passes and 6 fails.
            if (cp.DoBeforeStep > cp.Interval.NumberOfSteps)
            {
                Validator.BuildMessages(ErrorType.Error, string.Format(Validation.MustBeLessOrEqualFmt, Analysis.DoBeforeStep, Analysis.NumberOfSteps));
                return false;
            }
            return true;
        }
        private static bool validateElementType(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            var cp = ActiveState.ValidatedObject as AmIntervalConstructionProcess;
            if (!cp.ActivateRow)
                return true;
            var et = cp.BaseElementType;
            var dbs = cp.DoBeforeStep;
            int count = 0;
            // Counts rows in the parent interval with the same element type and step. Rows are
            // counted whether or not they are active, and the row being validated counts itself if
            // it is in the list, which is why the failure threshold is more than one.
            foreach (var cpi in cp.Interval.ConstructionProcesses)
            {
                if (et == cpi.BaseElementType && dbs == cpi.DoBeforeStep)
                {
                    count++;
                }
            }
            if (count > 1)
            {
                Validator.BuildMessages(ErrorType.Error, Validation.SameElementTypeInSameStep);
                return false;
            }
            return true;
        }
        #endregion validation methods
    }
}
