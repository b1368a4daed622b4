/*
 * Caisson foundation subtypes: NotDefined is 0, UserDefined is 1, Caisson and Well are 2 and 3,
 * and Unknown is 99.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum BECaissonFoundationSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Caisson")]
        Caisson = 2,
        [Display(Name = "Well")]
        Well = 3,
        [Display(Name = "Unknown")]
        Unknown = 99
    }
}
