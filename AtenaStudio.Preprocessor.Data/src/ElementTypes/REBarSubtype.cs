using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of 1D reinforcement bar sub types.
    /// @apidoc S-02-02-10 - Enumeration of 1D reinforcement bar sub types.
    /// </summary>
    public enum REBarSubtype
    {
        /// <summary>
        /// Each subtype enum uses 99 for Unknown, so a value added later has free numbers before 99
        /// and Unknown keeps its stored number.
        /// </summary>
        [Display(Name = "Not defined")] NotDefined,
        [Display(Name = "User defined")] UserDefined,
        [Display(Name = "Anchoring")] Anchoring,
        [Display(Name = "Edge")] Edge,
        [Display(Name = "Ligature")] Ligature,
        [Display(Name = "Main")] Main,
        [Display(Name = "Punching")] Punching,
        [Display(Name = "Ring")] Ring,
        [Display(Name = "Shear")] Shear,
        [Display(Name = "Spacebar")] Spacebar,
        [Display(Name = "Stud")] Stud,
        /// <summary>
        /// The label is spelled Umknown, and that spelling is the text shown.
        /// </summary>
        [Display(Name = "Umknown")] Unknown = 99
    }
}
