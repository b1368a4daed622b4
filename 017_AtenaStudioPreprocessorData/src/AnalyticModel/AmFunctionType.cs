using AtenaStudio.Preprocessor.Attributes;
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Tells whether function values are totals or increments; the Inp and GidImport names are the
    /// keywords used in external files.
    /// </summary>
    public enum AmFunctionType
    {
        [Display(Name = "Total"),
        InpAttribute(Name = "TOTAL"),
        GidImportAttribute(Name = "TOTAL")]
        Total,

        [Display(Name = "Incremental"),
        InpAttribute(Name = "INCREMENT"),
        GidImportAttribute(Name = "INCREMENT")]
        Incremental
    }
}
