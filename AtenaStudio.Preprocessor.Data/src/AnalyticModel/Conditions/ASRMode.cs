/*
 * Three modes, each carrying a display name and the keyword that GidImportAttribute associates
 * with it for import.
 */
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions
{
    public enum ASRMode
    {
        [Display(Name = "Apply nothing"),
        GidImportAttribute(Name = "APPLY_NOTHING")]
        ApplyNothing,

        [Display(Name = "Apply all"),
        GidImportAttribute(Name = "APPLY_ALL")]
        ApplyAll,

        [Display(Name = "Define"),
        GidImportAttribute(Name = "DEFINE")]
        Define,
    }
}
