using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of radial membrane sub types.
    /// @apidoc S-02-02-14 - Enumeration of radial membrane sub types.
    /// </summary>
    public enum RERadialMembraneSubtype
    {
        /// <summary>
        /// Unknown stays at 99 whatever is inserted before it.
        /// </summary>
        [Display(Name = "Not defined")] NotDefined,
        [Display(Name = "User defined")] UserDefined,
        [Display(Name = "Umknown")] Unknown = 99
    }
}
