/*
 * Column subtypes with explicit values from NotDefined at 0 through StandColumn at 6, plus Unknown
 * at 99. PierStem and PierStem_Segment are separate members, at 3 and 4.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    public enum BEColumnSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Column")]
        Column = 2,
        [Display(Name = "Pier stem")]
        PierStem = 3,
        [Display(Name = "Pier stem segment")]
        PierStem_Segment = 4,
        [Display(Name = "Pilaster")]
        Pilaster = 5,
        [Display(Name = "Stand column")]
        StandColumn = 6,
        [Display(Name = "Unknown")]
        Unknown = 99
    }
}
