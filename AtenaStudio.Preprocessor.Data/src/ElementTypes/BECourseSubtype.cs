/*
 * Course subtypes with explicit values: NotDefined is 0, UserDefined is 1, the named kinds run
 * from Armour at 2 to Protection at 7, and Unknown is 99, each shown by its display name.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum BECourseSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Armour")]
        Armour = 2,
        [Display(Name = "Ballast bed")]
        BallastBed = 3,
        [Display(Name = "Core")]
        Core = 4,
        [Display(Name = "Filter")]
        Filter = 5,
        [Display(Name = "Pavement")]
        Pavement = 6,
        [Display(Name = "Protection")]
        Protection = 7,
        [Display(Name = "Unknown")]
        Unknown = 99
    }
}
