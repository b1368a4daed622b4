/*
 * Footing subtypes with explicit values: NotDefined is 0, UserDefined is 1, five named kinds run
 * from CaissonFoundation at 2 to Strip_Footing at 6, and Unknown is 99, each with a display name.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum BEFootingSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Caisson foundation")]
        CaissonFoundation = 2,
        [Display(Name = "Footing beam")]
        Footing_Beam = 3,
        [Display(Name = "Pad footing")]
        Pad_Footing = 4,
        [Display(Name = "Pile cap")]
        Pile_Cap = 5,
        [Display(Name = "Strip footing")]
        Strip_Footing = 6,
        [Display(Name = "Unknown")]
        Unknown = 99
    }
}
