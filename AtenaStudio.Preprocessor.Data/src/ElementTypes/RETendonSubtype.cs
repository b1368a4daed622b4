using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of 1D tendon sub types.
    /// @apidoc S-02-02-18 - Enumeration of 1D tendon sub types.
    /// </summary>
    public enum RETendonSubtype
    {
        /// <summary>
        /// Members are numbered in order from zero, and Unknown is pinned to 99.
        /// </summary>
        [Display(Name = "Not defined")] NotDefined,
        [Display(Name = "User defined")] UserDefined,
        [Display(Name = "Bar")] Bar,
        [Display(Name = "Coated")] Coated,
        [Display(Name = "Strand")] Strand,
        [Display(Name = "Wire")] Wire,
        [Display(Name = "Umknown")] Unknown = 99
    }
}
