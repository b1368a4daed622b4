/*
 * Lists three displacement directions, each displayed under its own identifier and matched on
 * import by the GidImport names "1", "2" and "3".
 */
using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions;
public enum DisplacementDirection
{
    [Display(Name = nameof(ux))]
    [GidImport(Name = "1")]
    ux,
    [Display(Name = nameof(uy))]
    [GidImport(Name = "2")]
    uy,
    [Display(Name = nameof(uz))]
    [GidImport(Name = "3")]
    uz,
}
