/*
 * Subtypes for beam elements, each with a fixed integer value and a display name. NotDefined is 0
 * and UserDefined is 1, the named subtypes run from 2 to 13, and Unknown sits apart at 99, so each
 * member's value comes from its explicit number and not from declaration order.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum BEBeamSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Beam")]
        Beam = 2,
        [Display(Name = "Cornice")]
        Cornice = 3,
        [Display(Name = "Diaphragm")]
        Diaphragm = 4,
        [Display(Name = "Edge beam")]
        EdgeBeam = 5,
        [Display(Name = "Girder segment")]
        Girder_Segment = 6,
        [Display(Name = "Hat stone")]
        HatStone = 7,
        [Display(Name = "Hollow-core")]
        HollowCore = 8,
        [Display(Name = "Joist")]
        Joist = 9,
        [Display(Name = "Lintel")]
        Lintel = 10,
        [Display(Name = "Pier cap")]
        PierCap = 11,
        [Display(Name = "Spandrel")]
        Spandrel = 12,
        [Display(Name = "T-beam")]
        T_Beam = 13,
        [Display(Name = "Unknown")]
        Unknown = 99
    }

}
