/*
 * Load categories with Display names from the Analysis resources, numbered implicitly from
 * DeadLoad at 0 to Undefined at 8.
 */
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting load category
    /// </summary>
    public enum LoadCategory
    {
        [Display(Name = "DeadLoadE", ResourceType = typeof(Analysis))] DeadLoad,
        [Display(Name = "LiveLoadE", ResourceType = typeof(Analysis))] LiveLoad,
        [Display(Name = "EarthquakeE", ResourceType = typeof(Analysis))] Earthquake,
        [Display(Name = "PrestressingE", ResourceType = typeof(Analysis))] Prestressing,
        [Display(Name = "SettlementE", ResourceType = typeof(Analysis))] Settlement,
        [Display(Name = "SnowE", ResourceType = typeof(Analysis))] Snow,
        [Display(Name = "WindE", ResourceType = typeof(Analysis))] Wind,
        [Display(Name = "TemperatureE", ResourceType = typeof(Analysis))] Temperature,
        /// <summary>
        /// Undefined comes last, so the default value 0 is DeadLoad, not Undefined, and a member
        /// added before this line would change Undefined's number.
        /// </summary>
        [Display(Name = "UndefinedE", ResourceType = typeof(Analysis))] Undefined
    }
}
