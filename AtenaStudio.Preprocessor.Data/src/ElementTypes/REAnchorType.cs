/*
 * Tells which tendon end an anchor is prestressed from. Each member has a localized label, an Inp
 * keyword and an Ifc marker.
 */
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Ifc;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Enumeration of anchor element type.
    /// @apidoc S-02-02-11 - Enumeration of anchor element type.
    /// </summary>
    public enum REAnchorType
    {
        /// <summary>
        /// Start is value 0, so an anchor field left unassigned reads as Start; its Inp keyword is
        /// "PRESTRESSED START".
        /// </summary>
        [Display(Name = nameof(Localization.ElementTypes.StartE), ResourceType = typeof(Localization.ElementTypes))]
        [Inp(Name = "PRESTRESSED START")]
        [Ifc]
        Start,
        [Display(Name = nameof(Localization.ElementTypes.EndE), ResourceType = typeof(Localization.ElementTypes))]
        [Inp(Name = "PRESTRESSED END")]
        [Ifc]
        End,
        [Display(Name = nameof(Localization.ElementTypes.BothE), ResourceType = typeof(Localization.ElementTypes))]
        [Inp(Name = "PRESTRESSED END")]
        [Ifc]
        Both
    }
}
