/*
 * Door subtypes with explicit values: NotDefined is 0, UserDefined is 1, five named kinds run from
 * 2 to 6, and Unknown is 99, each with a display name.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum BEDoorSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Boom barier")]
        Boom_Barier = 2,
        [Display(Name = "Door")]
        Door = 3,
        [Display(Name = "Gate")]
        Gate = 4,
        [Display(Name = "Trapdoor")]
        Trapdoor = 5,
        [Display(Name = "Turn stile")]
        TurnStile = 6,
        [Display(Name = "Unknown")]
        Unknown = 99
    }
}
