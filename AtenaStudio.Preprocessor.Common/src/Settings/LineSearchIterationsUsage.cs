using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing types of computation using nonlinear iterations in line search
    /// </summary>
    public enum LineSearchIterationsUsage
    {
        /// <summary>
        /// WithIterations is the first member and so the default. The names are looked up in the
        /// Analysis resources.
        /// </summary>
        [Display(Name = "WithIterationsE", ResourceType = typeof(Analysis))]
        WithIterations,
        [Display(Name = "WithoutIterationsE", ResourceType = typeof(Analysis))]
        WithoutIterations
    }
}
