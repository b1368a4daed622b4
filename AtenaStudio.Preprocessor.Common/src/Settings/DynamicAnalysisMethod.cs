using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Enum describing types of time integration that may be used with a Dynamic Analysis.
    /// </summary>
    public enum DynamicAnalysisMethod
    {
        /// <summary>
        /// Member order sets the implicit integer values, with Newmark as 0 and the default.
        /// Reordering would change the meaning of stored numeric values.
        /// </summary>
        [Display(Name = "NewmarkE", ResourceType = typeof(Analysis))]
        Newmark,

        [Display(Name = "HilberHughesTaylorE", ResourceType = typeof(Analysis))]
        HilberHughesTaylor,

        [Display(Name = "WilsonE", ResourceType = typeof(Analysis))]
        Wilson,

        [Display(Name = "ModifiedWilsonE", ResourceType = typeof(Analysis))]
        ModifiedWilson,
    }
}
