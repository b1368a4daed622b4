/*
 * Lists the main building-element categories with explicit values from 0 to 34. The leading zeros
 * in the literals are only formatting, because C# reads 010 as ten and not as octal. The
 * ElementTypes alias points at the localization resource class rather than this namespace, so
 * nameof(ElementTypes.BEBeam) yields the key BEBeam. None carries no display attribute, while
 * every other member has a Display name built from such a key.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    using ElementTypes = AtenaStudio.Localization.ElementTypes;

    public enum BEMainType
    {
        /// <summary>
        /// None is the zero value, so it is what an unassigned BEMainType field holds.
        /// </summary>
        None = 000,
        /// <summary>
        /// This member and the fourteen after it, through WallType, resolve their display text from
        /// the resource class named in ResourceType.
        /// </summary>
        [Display(Name = nameof(ElementTypes.BEProxy), ResourceType = typeof(ElementTypes))]
        ProxyType = 001,
        [Display(Name = nameof(ElementTypes.BEBeam), ResourceType = typeof(ElementTypes))]
        BeamType = 002,
        [Display(Name = nameof(ElementTypes.BEChimney), ResourceType = typeof(ElementTypes))]
        ChimneyType = 003,
        [Display(Name = nameof(ElementTypes.BEColumn), ResourceType = typeof(ElementTypes))]
        ColumnType = 004,
        [Display(Name = nameof(ElementTypes.BECovering), ResourceType = typeof(ElementTypes))]
        CoveringType = 005,
        [Display(Name = nameof(ElementTypes.BECurtainWall), ResourceType = typeof(ElementTypes))]
        CurtainWallType = 006,
        [Display(Name = nameof(ElementTypes.BEFooting), ResourceType = typeof(ElementTypes))]
        FootingType = 007,
        [Display(Name = nameof(ElementTypes.BEMember), ResourceType = typeof(ElementTypes))]
        MemberType = 008,
        [Display(Name = nameof(ElementTypes.BEPile), ResourceType = typeof(ElementTypes))]
        PileType = 009,
        [Display(Name = nameof(ElementTypes.BEPlate), ResourceType = typeof(ElementTypes))]
        PlateType = 010,
        [Display(Name = nameof(ElementTypes.BERailing), ResourceType = typeof(ElementTypes))]
        RailingType = 011,
        [Display(Name = nameof(ElementTypes.BERampFlight), ResourceType = typeof(ElementTypes))]
        RampFlightType = 012,
        [Display(Name = nameof(ElementTypes.BESlab), ResourceType = typeof(ElementTypes))]
        SlabType = 013,
        [Display(Name = nameof(ElementTypes.BEStairFlight), ResourceType = typeof(ElementTypes))]
        StairFlightType = 014,
        [Display(Name = nameof(ElementTypes.BEWall), ResourceType = typeof(ElementTypes))]
        WallType = 015,
        /// <summary>
        /// From here to WindowType no ResourceType is given, so the display name is the nameof
        /// result itself, for example Bearing.
        /// </summary>
        [Display(Name = nameof(ElementTypes.Bearing))]
        BearingType = 016,
        [Display(Name = nameof(ElementTypes.CaissonFoundation))]
        CaissonFoundationType = 017,
        [Display(Name = nameof(ElementTypes.Course))]
        CourseType = 018,
        [Display(Name = nameof(ElementTypes.DeepFoundation))]
        DeepFoundationType = 019,
        [Display(Name = nameof(ElementTypes.Door))]
        DoorType = 020,
        [Display(Name = nameof(ElementTypes.EarthworksElement))]
        EarthworksElementType = 021,
        [Display(Name = nameof(ElementTypes.EarthworksFill))]
        EarthworksFillType = 022,
        [Display(Name = nameof(ElementTypes.Kerb))]
        KerbType = 023,
        [Display(Name = nameof(ElementTypes.MooringDevice))]
        MooringDeviceType = 024,
        [Display(Name = nameof(ElementTypes.NavigationElement))]
        NavigationElementType = 025,
        [Display(Name = nameof(ElementTypes.Pavement))]
        PavementType = 026,
        [Display(Name = nameof(ElementTypes.Rail))]
        RailType = 027,
        [Display(Name = nameof(ElementTypes.Ramp))]
        RampType = 028,
        [Display(Name = nameof(ElementTypes.ReinforcedSoil))]
        ReinforcedSoilType = 029,
        [Display(Name = nameof(ElementTypes.Roof))]
        RoofType = 030,
        [Display(Name = nameof(ElementTypes.ShadingDevice))]
        ShadingDeviceType = 031,
        [Display(Name = nameof(ElementTypes.Stair))]
        StairType = 032,
        [Display(Name = nameof(ElementTypes.TrackElement))]
        TrackElementType = 033,
        [Display(Name = nameof(ElementTypes.Window))]
        WindowType = 034
    }
}
