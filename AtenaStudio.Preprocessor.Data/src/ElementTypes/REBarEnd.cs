/*
 * Chooses which ends of a 1D reinforcement bar are fixed. Every member has a localized label, an
 * Inp keyword and an Ifc marker, and FixedNone, as value 0, is the default.
 */
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Ifc;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of 1D reinforcement bar element termination.
    /// @apidoc S-02-02-05 - Enumeration of 1D reinforcement bar element termination. 
    /// </summary>
    public enum REBarEnd
    {
        /// <summary>
        /// Unlike the three FIXED keywords below, this Inp name is a text starting with "//" that
        /// notes the default behaviour rather than naming a fixing.
        /// </summary>
        [Display(Name = nameof(Localization.ElementTypes.FixedNoneE), ResourceType = typeof(Localization.ElementTypes))]
        [Inp(Name = "// FIXED NONE - DEFAULT BEHAVIOUR")]
        [Ifc]
        FixedNone,
        [Display(Name = nameof(Localization.ElementTypes.FixedStartE), ResourceType = typeof(Localization.ElementTypes))]
        [Inp(Name = "FIXED START")]
        [Ifc]
        FixedStart,
        [Display(Name = nameof(Localization.ElementTypes.FixedEndE), ResourceType = typeof(Localization.ElementTypes))]
        [Inp(Name = "FIXED END")]
        [Ifc]
        FixedEnd,
        [Display(Name = nameof(Localization.ElementTypes.FixedBothE), ResourceType = typeof(Localization.ElementTypes))]
        [Inp(Name = "FIXED BOTH")]
        [Ifc]
        FixedBoth
    }
}
