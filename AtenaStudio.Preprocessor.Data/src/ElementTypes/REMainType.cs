/*
 * Classifies reinforcement element groups by main kind. Values are implicit and follow declaration
 * order, so None is 0, BarType is 1 and inserting a member shifts every later value.
 */
using System.ComponentModel.DataAnnotations;
using AtenaStudio.Preprocessor.Ifc;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Reinforcement main elements type
    /// </summary>
    public enum REMainType
    {
        None,
        [Display(Name = nameof(Localization.ElementTypes.BarE), ResourceType = typeof(Localization.ElementTypes))]
        [Ifc]
        BarType,
        [Display(Name = nameof(Localization.ElementTypes.TendonE), ResourceType = typeof(Localization.ElementTypes))]
        [Ifc]
        TendonType,
        /// <summary>
        /// MeshType is labelled through the RegionE resource key.
        /// </summary>
        [Display(Name = nameof(Localization.ElementTypes.RegionE), ResourceType = typeof(Localization.ElementTypes))]
        [Ifc]
        MeshType,
        [Display(Name = nameof(Localization.ElementTypes.CircumBarE), ResourceType = typeof(Localization.ElementTypes))]
        [Ifc]
        CircumferentialBar,
        [Display(Name = nameof(Localization.ElementTypes.CircumMembraneE), ResourceType = typeof(Localization.ElementTypes))]
        [Ifc]
        CircumferentialMembrane,
        [Display(Name = nameof(Localization.ElementTypes.RadialMembraneE), ResourceType = typeof(Localization.ElementTypes))]
        [Ifc]
        RadialMembrane,
        /// <summary>
        /// The last three members, values 7 to 9, have neither a Display label nor an Ifc marker,
        /// unlike the six kinds above them.
        /// </summary>
        UnboundedTendon,
        EmbeddedBeam,
        PreCrackedFRCM,
    }
}
