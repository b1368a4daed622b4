using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of conduit sub types
    /// @apidoc S-02-02-17 - Enumeration of conduit sub types.
    /// </summary>
    public enum RETendonConduitSubtype
    {
        /// <summary>
        /// Coupler appears here and in the anchor subtypes; the values are separate in each enum.
        /// </summary>
        [Display(Name = "Not defined")] NotDefined,
        [Display(Name = "User defined")] UserDefined,
        [Display(Name = "Coupler")] Coupler,
        [Display(Name = "Diabolo")] Diabolo,
        [Display(Name = "Duct")] Duct,
        [Display(Name = "Grouting duct")] Grouting_Duct,
        [Display(Name = "Trumpet")] Trumpet,
        [Display(Name = "Umknown")] Unknown = 99
    }
}
