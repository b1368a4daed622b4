using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing one of the three algorithms for matrix optimization.
    /// </summary>
    public enum OptimizationAlgorithm
    {
        /// <summary>
        /// None is the default and means no matrix optimization. Sloan and GibbsPoole are the two
        /// named algorithms.
        /// </summary>
        [Display(Name = "NoneE", ResourceType = typeof(Analysis))] None,
        [Display(Name = "SloanE", ResourceType = typeof(Analysis))] Sloan,
        [Display(Name = "GibbsPooleE", ResourceType = typeof(Analysis))] GibbsPoole
    }
}
