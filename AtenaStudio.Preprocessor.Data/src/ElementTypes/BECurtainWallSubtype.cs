/*
 * Curtain wall subtypes carry only the shared values NotDefined 0, UserDefined 1 and Unknown 99.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum BECurtainWallSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Unknown")]
        Unknown = 99
    }
}
