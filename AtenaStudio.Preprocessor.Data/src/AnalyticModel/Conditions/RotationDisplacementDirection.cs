/*
 * Tags ux, uy and uz with the GiD import names 4, 5 and 6 in that order, and gives them display
 * names that match the member names.
 */
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions
{
    /// <summary>
    /// Rotation around axes X, Y, Z respectively
    /// </summary>
    public enum RotationDisplacementDirection
    {
        [Display(Name = "ux"),
        GidImportAttribute(Name = "4")]
        ux,

        [Display(Name = "uy"),
        GidImportAttribute(Name = "5")]
        uy,

        [Display(Name = "uz"),
        GidImportAttribute(Name = "6")]
        uz,
    }
}
