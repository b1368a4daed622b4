using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting analysis cycle fatigue mode
    /// </summary>
    public enum FatigueMode
    {
        /// <summary>
        /// Bottom is the default value because it comes first. Each name is looked up in the
        /// Analysis resources.
        /// </summary>
        [Display(Name = "BottomE", ResourceType = typeof(Analysis))]
        Bottom,
        [Display(Name = "TopE", ResourceType = typeof(Analysis))]
        Top
    }
}
