using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing types of element size compared to maximum one so that the element is considered negligible.
    /// </summary>
    public enum NegligibleSizeType
    {
        /// <summary>
        /// Default comes first and is the default value. Absolute and Relative select how the
        /// negligible-size threshold compares with the maximum element size.
        /// </summary>
        [Display(Name = "DefaultE", ResourceType = typeof(Analysis))] Default,
        [Display(Name = "AbsoluteE", ResourceType = typeof(Analysis))] Absolute,
        [Display(Name = "RelativeE", ResourceType = typeof(Analysis))] Relative
    }
}
