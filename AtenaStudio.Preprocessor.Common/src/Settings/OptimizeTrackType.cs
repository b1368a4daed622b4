using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting tracks of level one phase one in optimization.
    /// </summary>
    public enum OptimizeTrackType
    {
        /// <summary>
        /// The display names are literal, not localized. The integer values are 0 to 4, one less
        /// than the shown level numbers.
        /// </summary>
        [Display(Name = "Level 1")] Level1,
        [Display(Name = "Level 2")] Level2,
        [Display(Name = "Level 3")] Level3,
        [Display(Name = "Level 4")] Level4,
        [Display(Name = "Level 5")] Level5
    }
}
