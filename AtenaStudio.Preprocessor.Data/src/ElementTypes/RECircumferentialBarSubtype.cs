using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of circumferential reinforcement bar sub types.
    /// @apidoc S-02-02-08 - Enumeration of circumferential reinforcement bar sub types.
    /// </summary>
    public enum RECircumferentialBarSubtype
    {
        /// <summary>
        /// Unknown is fixed at 99, apart from the sequential values, so stored numbers for it
        /// survive inserts.
        /// </summary>
        [Display(Name = "Not defined")] NotDefined,
        [Display(Name = "User defined")] UserDefined,
        [Display(Name = "Umknown")] Unknown = 99
    }
}
