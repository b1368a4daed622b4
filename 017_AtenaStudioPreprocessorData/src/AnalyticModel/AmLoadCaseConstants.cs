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
        /// Defaults for the static, dynamic and creep analyses (CDS), and for transport (T).
        /// </summary>
        public static readonly Dictionary<string, object> DefaultValuesCDS = new Dictionary<string, object>()
        {
            { nameof(AmLoadCase.LoadType), LoadType.Temporary},
            { nameof(AmLoadCase.LoadCategory), LoadCategory.DeadLoad},
            { nameof(AmLoadCase.Multiplier), 1.0 }
        };

        public static readonly Dictionary<string, object> DefaultValuesT = new Dictionary<string, object>()
        {
            { nameof(AmLoadCase.LoadType), LoadType.Driving},
            { nameof(AmLoadCase.LoadCategory), LoadCategory.LiveLoad},
            { nameof(AmLoadCase.Multiplier), 1.0 }
        };

        /// <summary>
        /// Gives for each load type whether substeps default to on. Load types missing from this
        /// table have no entry, so a direct index would throw.
        /// </summary>
        public static readonly Dictionary<LoadType, bool> DefaultValuesSubsteps = new Dictionary<LoadType, bool>()
        {
            {LoadType.Temporary, false },
            {LoadType.Permanent, true },
             {LoadType.Forced, true },
            {LoadType.Additional, false },
            {LoadType.Longitudinal, false },
            {LoadType.Driving, false },
            {LoadType.Braking, false},
            {LoadType.Dynamic, true },
            {LoadType.Temperature, false },
            {LoadType.Impacts, true },
            {LoadType.Wave, true },
            {LoadType.Gust, true },
            {LoadType.Flow, true },
            {LoadType.DriftFunction, false },
            {LoadType.AdditionalFunction, false },
            {LoadType.Differential, false },
            {LoadType.TimeDepFunction, false },
            {LoadType.Sediment, false },
            {LoadType.Earthquake, true },
            {LoadType.Traffic, false },
            {LoadType.Creep, true }
        };

        /// <summary>
        /// Static and creep analyses share this list, so editing it changes both.
        /// </summary>
        private readonly static List<int> LoadTypesFilterCS = new List<int>()
        {
            (int)LoadType.Temporary,
            (int)LoadType.Forced,
            (int)LoadType.Additional,
            (int)LoadType.Longitudinal,
            (int)LoadType.Driving,
            (int)LoadType.Braking,
            (int)LoadType.Dynamic,
            (int)LoadType.Impacts,
            (int)LoadType.Wave,
            (int)LoadType.Differential,
            (int)LoadType.TimeDepFunction,
            (int)LoadType.Sediment,
            (int)LoadType.Earthquake,
            (int)LoadType.Creep
        };

        private readonly static List<int> LoadTypesFilterD = new List<int>()
        {
            (int)LoadType.Temporary,
            (int)LoadType.Permanent,
            (int)LoadType.Forced,
            (int)LoadType.Additional,
            (int)LoadType.Longitudinal,
            (int)LoadType.Driving,
            (int)LoadType.Braking,
            (int)LoadType.Dynamic,
            (int)LoadType.Differential,
            (int)LoadType.TimeDepFunction,
            (int)LoadType.Sediment,
            (int)LoadType.Creep,
        };

        private readonly static List<int> LoadTypesFilterT = new List<int>()
        {
            (int)LoadType.Forced,
            (int)LoadType.Driving,
            (int)LoadType.Temperature,
            (int)LoadType.Gust,
            (int)LoadType.Flow,
            (int)LoadType.Sediment,
            (int)LoadType.Creep
        };

        /// <summary>
        /// Each accessor returns the shared list itself. A caller that changes the result changes
        /// it for every analysis that uses the list.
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
        /// Throws for any analysis type not listed in the switch.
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

        /// <summary>
        /// Static, dynamic and creep analyses share this category list.
        /// </summary>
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
        /// Types not listed here fall back to Other in SuggestedCategory.
        /// </summary>
        public static readonly Dictionary<LoadType, LoadCategory> TypeToCategory = new Dictionary<LoadType, LoadCategory>()
        {
            {LoadType.Temporary, LoadCategory.DeadLoad },
            {LoadType.Permanent, LoadCategory.DeadLoad },
            {LoadType.Forced, LoadCategory.Undefined },
            {LoadType.Additional, LoadCategory.Wind },
            {LoadType.Longitudinal, LoadCategory.Undefined },
            {LoadType.Driving, LoadCategory.LiveLoad },
            {LoadType.Braking, LoadCategory.Undefined },
            {LoadType.Dynamic, LoadCategory.Temperature },
            {LoadType.Temperature, LoadCategory.Undefined },
            {LoadType.Gust, LoadCategory.Undefined },
            {LoadType.Flow, LoadCategory.LiveLoad },
            {LoadType.Differential, LoadCategory.Settlement },
            {LoadType.TimeDepFunction, LoadCategory.Earthquake },
            {LoadType.Creep, LoadCategory.Undefined }
        };

        public static LoadCategory SuggestedCategory(LoadType type)
        {
            if (TypeToCategory.ContainsKey(type))
                return TypeToCategory[type];
            return LoadCategory.Undefined;
        }

        /// <summary>
        /// A load case multiplier must lie within ±1e-5 to ±1e6, so zero is an error. Forced load
        /// cases skip this check.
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
        /// Assumes ActiveState.ValidatedObject is the AmLoadCase under validation. Messages are
        /// cleared so the check leaves none of its own.
        /// </summary>
        private static bool isVisibleMultiplier(ErrorType errorType, object param)
        {
            Validator.ClearMessages();
            return !((ActiveState.ValidatedObject as AmLoadCase).LoadType == LoadType.Forced);
        }
    }
}
