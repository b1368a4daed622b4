using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting preference of graphics symbols spacing on curves
    /// </summary>
    public enum GraphicsSymbolsSpacingOnCurve
    {
        /// <summary>
        /// These display names have no ResourceType, so they are shown as written and not
        /// localized. The order runs from sparsest to densest symbol spacing.
        /// </summary>
        [Display(Name = "Very rarely")] VeryRarely,
        [Display(Name = "Rarely")] Rarely,
        [Display(Name = "Normal")] Normal,
        [Display(Name = "Frequent")] Frequent,
        [Display(Name = "Very frequent")] VeryFrequent
    }
}
