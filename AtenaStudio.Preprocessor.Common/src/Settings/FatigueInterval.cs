/*
 * Fatigue interval choices with Display names taken from the Analysis resources; No is value 0 and
 * so the default.
 */
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting fatigue interval
    /// </summary>
    public enum FatigueInterval
    {
        [Display(Name = "NoE", ResourceType = typeof(Analysis))]
        No,
        [Display(Name = "ResetAndCalculateE", ResourceType = typeof(Analysis))]
        ResetAndCalculate,
        [Display(Name = "CalculateE", ResourceType = typeof(Analysis))]
        Calculate,
        [Display(Name = "ApplyE", ResourceType = typeof(Analysis))]
        Apply,
        [Display(Name = "AutomaticE", ResourceType = typeof(Analysis))]
        Automatic,
        /// <summary>
        /// UserDefined alone has no Display attribute, so a lookup of its Display name finds none.
        /// </summary>
        UserDefined
    }
}
