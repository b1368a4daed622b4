using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum denoting type of elements with nearest position
    /// </summary>
    public enum NearestElementType
    {
        /// <summary>
        /// Solid is the default value because it comes first. Neither member has an import or Inp
        /// keyword.
        /// </summary>
        [Display(Name = "SolidE", ResourceType = typeof(Analysis))]
        Solid,
        [Display(Name = "ReinforcementE", ResourceType = typeof(Analysis))]
        Reinforcement
    }
}
