/*
 * Lists the bond models for reinforcement. Five members have localized Display labels, None,
 * Isolated and Tendon carry no attributes, and no member has an Inp keyword.
 */
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    // @apidoc S-02-02-07 - Enumeration of Bond Types.
    /// <summary>
    /// Enumeration of Bond Types.
    /// </summary>
    public enum REBondType
    {
        None,

        [Display(Name = nameof(Localization.ElementTypes.BondE), ResourceType = typeof(Localization.ElementTypes))]
        Bond,

        [Display(Name = nameof(Localization.ElementTypes.CyclicBondE), ResourceType = typeof(Localization.ElementTypes))]
        CyclicBond,

        [Display(Name = nameof(Localization.ElementTypes.PerfectBondE), ResourceType = typeof(Localization.ElementTypes))]
        PerfectBond,

        [Display(Name = nameof(Localization.ElementTypes.UnbondedTendonE), ResourceType = typeof(Localization.ElementTypes))]
        UnbondedTendon,

        [Display(Name = nameof(Localization.ElementTypes.ExternalCableE), ResourceType = typeof(Localization.ElementTypes))]
        ExternalCable,
        /// <summary>
        /// Isolated and Tendon take the implicit values 6 and 7 after ExternalCable, so inserting a
        /// member above them would shift both.
        /// </summary>
        Isolated,
        Tendon
    }
}
