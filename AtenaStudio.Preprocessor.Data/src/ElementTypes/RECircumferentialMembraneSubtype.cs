using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of circumferential membrane sub types.
    /// @apidoc S-02-02-12 - Enumeration of circumferential membrane sub types.
    /// </summary>
    public enum RECircumferentialMembraneSubtype
    {
        /// <summary>
        /// Same numbering rule as the other subtype enums: Unknown stays at 99.
        /// </summary>
        [Display(Name = "Not defined")] NotDefined,
        [Display(Name = "User defined")] UserDefined,
        [Display(Name = "Umknown")] Unknown = 99
    }
}
