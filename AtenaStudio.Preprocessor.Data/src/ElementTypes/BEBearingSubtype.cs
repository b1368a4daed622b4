/*
 * Subtypes for bearings with explicit integer values: NotDefined is 0, UserDefined is 1, the named
 * kinds run from Cylindrical at 2 to Spherical at 9, and Unknown is 99, each with a display name.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum BEBearingSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Cylindrical")]
        Cylindrical = 2,
        [Display(Name = "Disk")]
        Disk = 3,
        [Display(Name = "Elastomeric")]
        Elastomeric = 4,
        [Display(Name = "Guide")]
        Guide = 5,
        [Display(Name = "Pot")]
        Pot = 6,
        [Display(Name = "Rocker")]
        Rocker = 7,
        [Display(Name = "Roller")]
        Roller = 8,
        [Display(Name = "Spherical")]
        Spherical = 9,
        [Display(Name = "Unknown")]
        Unknown = 99
    }
}
