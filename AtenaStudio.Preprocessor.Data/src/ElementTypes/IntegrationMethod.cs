/*
 * Names the two numerical integration schemes an element group can use, each with a localized
 * label and tooltip. Unlike several neighbouring enums, neither member carries an Inp keyword.
 */
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    // @apidoc S-02-08-01
    /// <summary>
    /// Specifies the numerical integration method for the element group.
    /// </summary>
    public enum IntegrationMethod
    {
        /// <summary>
        /// Gaussian is value 0, so it is the default for an unassigned field of this type.
        /// </summary>
        [Display(Name = nameof(Localization.ElementTypes.GaussianE), Description = nameof(Localization.ElementTypes.GaussianToolTip), ResourceType = typeof(Localization.ElementTypes))]
        Gaussian,
        [Display(Name = nameof(Localization.ElementTypes.NewtonCotesE), Description = nameof(Localization.ElementTypes.NewtonCotesToolTip), ResourceType = typeof(Localization.ElementTypes))]
        NewtonCotes
    }
}
