/*
 * Enumerates the geometric linearity options for an analysis. Each option has a localized label
 * and tooltip, looked up by resource key, and an upper-case Inp keyword.
 */
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    // @apidoc S-02-07-01
    /// <summary>
    /// Specifies the geometrical linearity option considered in the FE analysis.
    /// </summary>
    public enum GeometricalLinearity
    {
        /// <summary>
        /// Linear is declared first, so it has value 0 and is what an unassigned field of this type
        /// holds. Its label and tooltip both come from the ElementTypes resources.
        /// </summary>
        [Display(Name = nameof(Localization.ElementTypes.LinearE), ResourceType = typeof(Localization.ElementTypes), Description =nameof(Localization.ElementTypes.LinearToolTip))]
        [Inp(Name = "LINEAR")]
        Linear,

        [Display(Name = nameof(Localization.ElementTypes.NonlinearE), ResourceType = typeof(Localization.ElementTypes), Description = nameof(Localization.ElementTypes.NonlinearToolTip))]
        [Inp(Name = "NONLINEAR")]
        Nonlinear,
        [Display(Name = nameof(Localization.ElementTypes.SeminonlinearE), ResourceType = typeof(Localization.ElementTypes), Description = nameof(Localization.ElementTypes.SeminonlinearToolTip))]
        [Inp(Name = "SEMINONLINEAR")]
        Seminonlinear
    };
}
