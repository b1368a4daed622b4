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
        Incremental,

        /// <summary>
        /// A repeating load trend: the INP writer writes a total selfweight load case again in
        /// every interval step when one of its conditions has a cyclic function. It has no INP or
        /// import keyword of its own.
        /// </summary>
        [Display(Name = "Cyclic")]
        Cyclic
    }
}
