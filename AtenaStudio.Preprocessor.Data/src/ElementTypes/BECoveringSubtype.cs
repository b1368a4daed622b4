/*
 * Covering subtypes with explicit integer values: NotDefined is 0, UserDefined is 1, twelve named
 * kinds run from Ceiling at 2 to Wrapping at 13, and Unknown is 99. Each member's display name is
 * the text shown for it, and the explicit number, not the declaration order, is what a cast to or
 * from int yields.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum BECoveringSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Ceiling")]
        Ceiling = 2,
        [Display(Name = "Cladding")]
        Cladding = 3,
        [Display(Name = "Coping")]
        Coping = 4,
        [Display(Name = "Flooring")]
        Flooring = 5,
        [Display(Name = "Insulation")]
        Insulation = 6,
        [Display(Name = "Memebrane")]
        Memebrane = 7,
        [Display(Name = "Molding")]
        Molding = 8,
        [Display(Name = "Roofing")]
        Roofing = 9,
        [Display(Name = "Skirting board")]
        SkirtingBoard = 10,
        [Display(Name = "Sleeving")]
        Sleeving = 11,
        [Display(Name = "Topping")]
        Topping = 12,
        [Display(Name = "Wrapping")]
        Wrapping = 13,
        [Display(Name = "Unknown")]
        Unknown = 99
    }
}
