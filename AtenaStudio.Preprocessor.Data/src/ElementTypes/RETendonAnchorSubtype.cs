using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of 1D element group sub types
    /// @apidoc S-02-02-16 - Enumeration of 1D element group sub types
    /// </summary>
    public enum RETendonAnchorSubtype
    {
        /// <summary>
        /// Unknown is 99, so new subtypes can be inserted before it without renumbering it.
        /// </summary>
        [Display(Name = "Not defined")] NotDefined,
        [Display(Name = "User defined")] UserDefined,
        [Display(Name = "Coupler")] Coupler,
        [Display(Name = "Fixed end")] Fixed_End,
        [Display(Name = "Tensioning end")] Tensioning_End,
        [Display(Name = "Umknown")] Unknown = 99
    }
}
