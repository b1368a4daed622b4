/*
 * Supplies fixed tables for load cases: default property values, a per-type substep flag, and the
 * load types and load categories allowed for each analysis type. The suggested category for each
 * load type and the multiplier validation rule also live here. GetAvailableLoadTypes and
 * GetAvailableLoadCategories pick a list by AnalysisType. Static and creep share one type list,
 * and static, dynamic and creep share one category list. The lists are returned by reference, so a
 * caller that edits one changes it for every later caller.
 */
using System.Collections.Generic;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    public static class AmLoadCaseConstants
    {
        /// <summary>
        /// Defaults for a body-force dead load with multiplier 1.0.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesCDS = new Dictionary<string, object>()
        {
            { nameof(AmLoadCase.LoadType), LoadType.BodyForce},
            { nameof(AmLoadCase.LoadCategory), LoadCategory.DeadLoad},
            { nameof(AmLoadCase.Multiplier), 1.0 }
        };

        /// <summary>
        /// Defaults for a transport live load, matching the only non-Undefined category offered for
        /// transport.
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesT = new Dictionary<string, object>()
        {
            { nameof(AmLoadCase.LoadType), LoadType.Transport},
            { nameof(AmLoadCase.LoadCategory), LoadCategory.LiveLoad},
            { nameof(AmLoadCase.Multiplier), 1.0 }
        };

        /// <summary>
        /// A boolean per load type. Indexing it with a type that has no entry throws
        /// KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<LoadType, bool> DefaultValuesSubsteps = new Dictionary<LoadType, bool>()
        {
            {LoadType.BodyForce, false },
            {LoadType.LumpedMass, true },
             {LoadType.Supports, true },
            {LoadType.Wind, false },
            {LoadType.Forces, false },
            {LoadType.Transport, false },
            {LoadType.Snow, false},
            {LoadType.Shrinkage, true },
            {LoadType.Temperature, false },
            {LoadType.InitialCondition, true },
            {LoadType.Spring, true },
            {LoadType.Humidity, true },
            {LoadType.TemperatureBoundary, true },
            {LoadType.NATMSupport, false },
            {LoadType.NATMSupportForces, false },
            {LoadType.PrescribedDeformation, false },
            {LoadType.General, false },
            {LoadType.Fire, false },
            {LoadType.Prestressing, true },
            {LoadType.ASR, false },
            {LoadType.Corrosion, true }
        };

        /// <summary>
        /// Static and creep analyses share this list, so editing it changes both. The program's own
        /// Spring and Transport load cases are not offered: Save skips the one and Open removes
        /// the other outside transport.
        /// </summary>
        private readonly static List<int> LoadTypesFilterCS = new List<int>()
        {
            (int)LoadType.BodyForce,
            (int)LoadType.Supports,
            (int)LoadType.Wind,
            (int)LoadType.Forces,
            (int)LoadType.Snow,
            (int)LoadType.Shrinkage,
            (int)LoadType.InitialCondition,
            (int)LoadType.PrescribedDeformation,
            (int)LoadType.General,
            (int)LoadType.Fire,
            (int)LoadType.Prestressing,
            (int)LoadType.Corrosion
        };

        /// <summary>
        /// Compared with the static and creep list, this adds LumpedMass and leaves out
        /// InitialCondition and Prestressing.
        /// </summary>
        private readonly static List<int> LoadTypesFilterD = new List<int>()
        {
            (int)LoadType.BodyForce,
            (int)LoadType.LumpedMass,
            (int)LoadType.Supports,
            (int)LoadType.Wind,
            (int)LoadType.Forces,
            (int)LoadType.Snow,
            (int)LoadType.Shrinkage,
            (int)LoadType.PrescribedDeformation,
            (int)LoadType.General,
            (int)LoadType.Fire,
            (int)LoadType.Corrosion,
        };

        /// <summary>
        /// Shares only Supports, Fire and Corrosion with the other lists and adds the
        /// transport-specific types.
        /// </summary>
        private readonly static List<int> LoadTypesFilterT = new List<int>()
        {
            (int)LoadType.Supports,
            (int)LoadType.Transport,
            (int)LoadType.Temperature,
            (int)LoadType.Humidity,
            (int)LoadType.TemperatureBoundary,
            (int)LoadType.Fire,
            (int)LoadType.Corrosion
        };

        /// <summary>
        /// These properties return the same list instances each time, not copies.
        /// </summary>
        public static List<int> LoadTypesFilterCreep =>
            LoadTypesFilterCS;

        public static List<int> LoadTypesFilterDynamic =>
            LoadTypesFilterD;

        public static List<int> LoadTypesFilterStatic =>
            LoadTypesFilterCS;

        public static List<int> LoadTypesFilterTransport =>
            LoadTypesFilterT;

        /// <summary>
        /// Any AnalysisType other than the four handled ends in NotImplementedException.
        /// </summary>
        public static List<int> GetAvailableLoadTypes(AnalysisType analysisType)
        {
            switch (analysisType)
            {
                case AnalysisType.Static:
                    return LoadTypesFilterStatic;
                case AnalysisType.Dynamic:
                    return LoadTypesFilterDynamic;
                case AnalysisType.Transport:
                    return LoadTypesFilterTransport;
                case AnalysisType.Creep:
                    return LoadTypesFilterCreep;
            }
            throw new System.NotImplementedException();
        }

        private readonly static List<int> LoadCategoriesFilterCDS = new List<int>()
        {
            (int)LoadCategory.DeadLoad,
            (int)LoadCategory.Wind,
            (int)LoadCategory.Snow,
            (int)LoadCategory.Temperature,
            (int)LoadCategory.Undefined,
            (int)LoadCategory.Settlement,
            (int)LoadCategory.Earthquake,
            (int)LoadCategory.LiveLoad,
            (int)LoadCategory.Prestressing,
            (int)LoadCategory.Undefined,
        };

        /// <summary>
        /// Transport analyses offer only LiveLoad and Undefined.
        /// </summary>
        private readonly static List<int> LoadCategoriesFilterT = new List<int>()
        {
            (int)LoadCategory.LiveLoad,
            (int)LoadCategory.Undefined
        };

        public static List<int> LoadCategoriesFilterCreep =>
            LoadCategoriesFilterCDS;

        public static List<int> LoadCategoriesFilterDynamic =>
            LoadCategoriesFilterCDS;

        public static List<int> LoadCategoriesFilterStatic =>
            LoadCategoriesFilterCDS;

        public static List<int> LoadCategoriesFilterTransport =>
            LoadCategoriesFilterT;

        public static List<int> GetAvailableLoadCategories(AnalysisType analysisType)
        {
            switch (analysisType)
            {
                case AnalysisType.Static:
                    return LoadCategoriesFilterStatic;
                case AnalysisType.Dynamic:
                    return LoadCategoriesFilterDynamic;
                case AnalysisType.Transport:
                    return LoadCategoriesFilterTransport;
                case AnalysisType.Creep:
                    return LoadCategoriesFilterCreep;
            }
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Types without an entry here, such as Fire, Prestressing or InitialCondition, fall back
        /// to Undefined in SuggestedCategory.
        /// </summary>
        public static readonly Dictionary<LoadType, LoadCategory> TypeToCategory = new Dictionary<LoadType, LoadCategory>()
        {
            {LoadType.BodyForce, LoadCategory.DeadLoad },
            {LoadType.LumpedMass, LoadCategory.DeadLoad },
            {LoadType.Supports, LoadCategory.Undefined },
            {LoadType.Wind, LoadCategory.Wind },
            {LoadType.Forces, LoadCategory.Undefined },
            {LoadType.Transport, LoadCategory.LiveLoad },
            {LoadType.Snow, LoadCategory.Undefined },
            {LoadType.Shrinkage, LoadCategory.Temperature },
            {LoadType.Temperature, LoadCategory.Undefined },
            {LoadType.Humidity, LoadCategory.Undefined },
            {LoadType.TemperatureBoundary, LoadCategory.LiveLoad },
            {LoadType.PrescribedDeformation, LoadCategory.Settlement },
            {LoadType.General, LoadCategory.Earthquake },
            {LoadType.Corrosion, LoadCategory.Undefined }
        };

        /// <summary>
        /// For example, Wind gives Wind, PrescribedDeformation gives Settlement, and Fire gives
        /// Undefined.
        /// </summary>
        public static LoadCategory SuggestedCategory(LoadType type)
        {
            if (TypeToCategory.ContainsKey(type))
                return TypeToCategory[type];
            return LoadCategory.Undefined;
        }

        /// <summary>
        /// Multiplier must lie in [-1e6, -1e-5] or [1e-5, 1e6], so 0 and 2e6 both fail. The rule is
        /// given isVisibleMultiplier, which is false for Supports load cases.
        /// </summary>
        public static RulesCollection Rules = new RulesCollection
        {
            { nameof(AmLoadCase.Multiplier), new HashSet<RuleRecord>{
                Rule.Record(ErrorType.Error, Rule<double>.DistinctIntervals(
                    Interval<double>.Closed(-1e6, -1E-5),
                    Interval<double>.Closed(1e-5, 1e6),
                    isVisibleMultiplier)),
            }}
        };

        /// <summary>
        /// Casts ValidatedObject to AmLoadCase, so it relies on the load case's validation having
        /// set it.
        /// </summary>
        private static bool isVisibleMultiplier(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            return !((ActiveState.ValidatedObject as AmLoadCase).LoadType == LoadType.Supports);
        }
    }
}
