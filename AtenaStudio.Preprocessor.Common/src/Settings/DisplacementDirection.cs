/*
 * Picks a displacement axis. Each GidImport name is one above the enum value, so ux is 0 in code
 * but "1".
 */
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Settings
{
    public enum DisplacementDirection
    {
        [Display(Name = "ux")]
        [GidImport(Name = "1")]
        ux,
        [Display(Name = "uy")]
        [GidImport(Name = "2")]
        uy,
        [Display(Name = "uz")]
        [GidImport(Name = "3")]
        uz
    }
}
