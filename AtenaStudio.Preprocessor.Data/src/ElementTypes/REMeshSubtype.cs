using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of 2D structured mesh sub type.
    /// @apidoc S-02-02-13 - Enumeration of 2D structured mesh sub type.
    /// </summary>
    public enum REMeshSubtype
    {
        /// <summary>
        /// Unknown stays at 99 whatever is inserted before it.
        /// </summary>
        [Display(Name = "Not defined")] NotDefined,
        [Display(Name = "User defined")] UserDefined,
        [Display(Name = "Umknown")] Unknown = 99
    }
}
