/*
 * Defines the enumerations that classify model elements: a main category, a detailed subtype for
 * each kind of building element, and the geometric representation. Each member has a
 * DataAnnotations Display attribute that supplies a human-readable label, and for pile subtypes a
 * description as well. The main category takes its labels from a localization resource class,
 * while the subtype and geometry enums use literal English text. Each subtype enum follows the
 * same numbering pattern: NotDefined = 0, UserDefined = 1, specific kinds numbered upward from 2,
 * and Unknown fixed at 99. ElementGeometryType instead relies on implicit sequential numbering
 * starting at zero.
 */
using System.ComponentModel.DataAnnotations;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
    /// <summary>
    /// Top-level category of an element, with explicit numbers 0 to 3. Its labels are localized,
    /// unlike every other enum in this namespace. Explicit values keep each member's integer the
    /// same if the members are reordered.
    /// </summary>
    public enum ElementMainType
    {
        /// <summary>
        /// Name holds the resource property name, produced by nameof so that a renamed or missing
        /// resource entry fails at compile time. Because ResourceType is set,
        /// DisplayAttribute.GetName() returns the localized string from that resource class, while
        /// reading the Name property directly returns only the key text.
        /// </summary>
        [Display(Name = nameof(AtenaStudio.Localization.ElementTypes.BETypeE), ResourceType = typeof(AtenaStudio.Localization.ElementTypes))]
        BEType = 0,
        [Display(Name = nameof(AtenaStudio.Localization.ElementTypes.RETypeE), ResourceType = typeof(AtenaStudio.Localization.ElementTypes))]
        REType = 1,
        [Display(Name = nameof(AtenaStudio.Localization.ElementTypes.SpringTypeE), ResourceType = typeof(AtenaStudio.Localization.ElementTypes))]
        SpringType = 2,
        [Display(Name = nameof(AtenaStudio.Localization.ElementTypes.InterfaceTypeE), ResourceType = typeof(AtenaStudio.Localization.ElementTypes))]
        InterfaceType = 3
    }

    /// <summary>
    /// Subtypes for linear structural members. The members with an underscore in their name, such
    /// as Arch_Segment, have labels written with spaces, so any code that matches on a label must
    /// use the Display Name and not the member name.
    /// </summary>
    public enum BEMemberSubtype
    {
        /// <summary>
        /// NotDefined (0), UserDefined (1) and Unknown (99) are three separate states here and in
        /// the other subtype enums. A default-initialized field of this type reads as NotDefined,
        /// because the value 0 is NotDefined.
        /// </summary>
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Arch segment")]
        Arch_Segment = 2,
        [Display(Name = "Brace")]
        Brace = 3,
        [Display(Name = "Chord")]
        Chord = 4,
        [Display(Name = "Collar")]
        Collar = 5,
        [Display(Name = "Member")]
        Member = 6,
        [Display(Name = "Mullion")]
        Mullion = 7,
        [Display(Name = "Plate")]
        Plate = 8,
        [Display(Name = "Post")]
        Post = 9,
        [Display(Name = "Purlin")]
        Purlin = 10,
        [Display(Name = "Rafter")]
        Rafter = 11,
        [Display(Name = "Stay cable")]
        Stay_Cable = 12,
        [Display(Name = "Stiffening rib")]
        Stiffening_Rib = 13,
        [Display(Name = "Stringer")]
        Stringer = 14,
        [Display(Name = "Structural cable")]
        StructuralCable = 15,
        [Display(Name = "Strut")]
        Strut = 16,
        [Display(Name = "Stud")]
        Stud = 17,
        [Display(Name = "Suspender")]
        Suspender = 18,
        [Display(Name = "Suspension cable")]
        Suspension_Cable = 19,
        [Display(Name = "Tie bar")]
        TieBar = 20,

        /// <summary>
        /// Unknown sits at 99 and leaves 21 to 98 unused. A new kind can take the next free number
        /// below 99 without moving Unknown or changing any existing value.
        /// </summary>
        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for mooring devices, numbered 0 to 6 plus Unknown at 99.
    /// </summary>
    public enum BEMooringDeviceSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Bollard")]
        Bollard = 2,
        [Display(Name = "Line tensioner")]
        LineTensioner = 3,
        [Display(Name = "Magnetic device")]
        MagneticDevice = 4,
        [Display(Name = "Mooring hooks")]
        MooringHooks = 5,
        [Display(Name = "Vacuum device")]
        VacuumDevice = 6,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for navigation elements. There are only two specific kinds, numbered 2 and 3.
    /// </summary>
    public enum BENavigationElementSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Beacon")]
        Beacon = 2,
        /// <summary>
        /// The member name and its label are identical here, so a lookup by member name gives the
        /// same text as a lookup by label.
        /// </summary>
        [Display(Name = "Budy")]
        Budy = 3,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for pavement. Only Flexible (2) and Rigid (3) are specific kinds.
    /// </summary>
    public enum BEPavementSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Flexible")]
        Flexible = 2,
        [Display(Name = "Rigid")]
        Rigid = 3,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Pile subtypes are the only subtypes in this file that also carry a Description. For these
    /// members DisplayAttribute.GetDescription() returns text; on the other subtype enums no
    /// Description is set, so it yields null.
    /// </summary>
    public enum BEPileSubtype
    {
        /// <summary>
        /// The descriptions for NotDefined, UserDefined and Unknown say what is unknown or
        /// undefined: the pile's function, not its geometry.
        /// </summary>
        [Display(Name = "Not defined", Description = "The type of pile function is not defined")]
        NotDefined = 0,
        [Display(Name = "User defined", Description = "The type of pile function is user defined")]
        UserDefined = 1,
        [Display(Name = "Bored", Description = "A bore pile")]
        Bored = 2,
        [Display(Name = "Cohesion", Description = "A cohesion pile")]
        Cohesion = 3,
        [Display(Name = "Driven", Description = "A rammed, vibrated, or otherwise driven pile")]
        Driven = 4,
        [Display(Name = "Friction", Description = "A friction pile")]
        Friction = 5,
        [Display(Name = "Jet grouting", Description = "An injected pile-like construction")]
        JetGrouting = 6,
        [Display(Name = "Support", Description = "A support pile")]
        Support = 7,

        /// <summary>
        /// Unknown keeps the same value, 99, as in the other subtype enums, so the shared numbering
        /// pattern holds here too.
        /// </summary>
        [Display(Name = "Unknown", Description = "The type of pile function is unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for plates, numbered 2 to 10 for specific kinds.
    /// </summary>
    public enum BEPlateSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Base plate")]
        Base_Plate = 2,
        [Display(Name = "Cover plate")]
        Cover_Plate = 3,
        [Display(Name = "Curtain panel")]
        Curtain_Panel = 4,
        [Display(Name = "Flange plate")]
        Flange_Plate = 5,
        [Display(Name = "Gusset plate")]
        Gusset_Plate = 6,
        [Display(Name = "Sheet")]
        Sheet = 7,
        [Display(Name = "Splice plate")]
        Splice_Plate = 8,
        [Display(Name = "Stiffener plate")]
        Stiffener_Plate = 9,
        [Display(Name = "Web plate")]
        Web_Plate = 10,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for proxy elements. ProvisionForSpace (5) and ProvisionForVoid (6) are separate
    /// values, each with its own label.
    /// </summary>
    public enum BEProxySubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Complex")]
        Complex = 2,
        [Display(Name = "Element")]
        Element = 3,
        [Display(Name = "Partial")]
        Partial = 4,
        [Display(Name = "Provision for space")]
        ProvisionForSpace = 5,
        [Display(Name = "Provision for void")]
        ProvisionForVoid = 6,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for rails, numbered 2 to 7.
    /// </summary>
    public enum BERailSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Blade")]
        Blade = 2,
        /// <summary>
        /// CheckRail, GuardRail and StockRail are members of this enum only. Railing also has a
        /// GuardRail with the value 4, but the two are distinct enum types, so the shared integer
        /// carries no shared meaning.
        /// </summary>
        [Display(Name = "Check rail")]
        CheckRail = 3,
        [Display(Name = "Guard rail")]
        GuardRail = 4,
        [Display(Name = "Rack rail")]
        RackRail = 5,
        [Display(Name = "Rail")]
        Rail = 6,
        [Display(Name = "Stock rail")]
        StockRail = 7,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for railings, numbered 2 to 5 for specific kinds.
    /// </summary>
    public enum BERailingSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Balustrade")]
        Balustrade = 2,
        [Display(Name = "Fence")]
        Fence = 3,
        [Display(Name = "Guard rail")]
        GuardRail = 4,
        [Display(Name = "Hand rail")]
        HandRail = 5,

        [Display(Name = "Unknown")]
        Unknown = 99
    }


    /// <summary>
    /// Subtypes for a single ramp flight. They are kept separate from the whole-ramp subtypes
    /// below, so a flight and its ramp are classified independently.
    /// </summary>
    public enum BERampFlightSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Spiral")]
        Spiral = 2,
        [Display(Name = "Straight")]
        Straight = 3,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for a whole ramp, describing its layout in plan.
    /// </summary>
    public enum BERampSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Half turn ramp")]
        Half_Turn_Ramp = 2,
        [Display(Name = "Quarter turn ramp")]
        Quarter_Turn_Ramp = 3,
        [Display(Name = "Spiral ramp")]
        Spiral_Ramp = 4,
        /// <summary>
        /// The member name is Straight_Run_Ramp but the label drops "run" and reads "Straight
        /// ramp", so the name and the label do not correspond word for word.
        /// </summary>
        [Display(Name = "Straight ramp")]
        Straight_Run_Ramp = 5,
        [Display(Name = "Two quarter turn ramp")]
        Two_Quarter_Turn_Ramp = 6,
        [Display(Name = "Two straight run ramp")]
        Two_Straight_Run_Ramp = 7,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for roofs, numbered 2 to 14. Freeform (6) is the only label here without the word
    /// "roof".
    /// </summary>
    public enum BERoofSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Barrel roof")]
        Barrel_Roof = 2,
        [Display(Name = "Butterfly roof")]
        Butterfly_Roof = 3,
        [Display(Name = "Dome roof")]
        Dome_Roof = 4,
        [Display(Name = "Flat roof")]
        Flat_Roof = 5,
        [Display(Name = "Freeform")]
        Freeform = 6,
        [Display(Name = "Gable roof")]
        Gable_Roof = 7,
        [Display(Name = "Gambrel roof")]
        Gambrel_Roof = 8,
        [Display(Name = "Hipped gable roof")]
        Hipped_Gable_Roof = 9,
        [Display(Name = "Hip roof")]
        Hip_Roof = 10,
        [Display(Name = "Mansard roof")]
        Mansard_Roof = 11,
        [Display(Name = "Pavilion roof")]
        Pavilion_Roof = 12,
        [Display(Name = "Rainbow roof")]
        Rainbow_Roof = 13,
        [Display(Name = "Shed roof")]
        Shed_Roof = 14,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for shading devices, numbered 2 to 4.
    /// </summary>
    public enum BEShadingDeviceSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Awning")]
        Awning = 2,
        [Display(Name = "Jalousie")]
        Jalousie = 3,
        [Display(Name = "Shutter")]
        Shutter = 4,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for slabs. Roof (7) here is a slab kind and is unrelated to the roof subtypes
    /// defined above.
    /// </summary>
    public enum BESlabSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Approach slab")]
        Approach_Slab = 2,
        [Display(Name = "Base slab")]
        BaseSlab = 3,
        [Display(Name = "Floor")]
        Floor = 4,
        [Display(Name = "Landing")]
        Landing = 5,
        [Display(Name = "Paving")]
        Paving = 6,
        [Display(Name = "Roof")]
        Roof = 7,
        [Display(Name = "Sidewalk")]
        Sidewalk = 8,
        [Display(Name = "Track slab")]
        TrackSlab = 9,
        [Display(Name = "Wearing")]
        Wearing = 10,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for a single stair flight, numbered 2 to 6. They are paired with the whole-stair
    /// subtypes in the same way as ramp flights and ramps.
    /// </summary>
    public enum BEStairFlightSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Curved")]
        Curved = 2,
        [Display(Name = "Freeform")]
        Freeform = 3,
        [Display(Name = "Spiral")]
        Spiral = 4,
        [Display(Name = "Straight")]
        Straight = 5,
        [Display(Name = "Winder")]
        Winder = 6,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for a whole stair, numbered 2 to 16. This is the longest run of specific kinds
    /// among the subtype enums after the member subtypes.
    /// </summary>
    public enum BEStairSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Curved run stair")]
        Curved_Run_Stair = 2,
        [Display(Name = "Double return stair")]
        Double_Return_Stair = 3,
        [Display(Name = "Half turn stair")]
        Half_Turn_Stair = 4,
        [Display(Name = "Half winding stair")]
        Half_Winding_Stair = 5,
        [Display(Name = "Ladder")]
        Ladder = 6,
        [Display(Name = "Quarter turn stair")]
        Quarter_Turn_Stair = 7,
        [Display(Name = "Quarter winding stair")]
        Quarter_Winding_Stair = 8,
        [Display(Name = "Spiral stair")]
        Spiral_Stair = 9,
        [Display(Name = "Straight run stair")]
        Straight_Run_Stair = 10,
        [Display(Name = "Three quarter turn stair")]
        Three_Quarter_Turn_Stair = 11,
        [Display(Name = "Three quarter winding stair")]
        Three_Quarter_Winding_Stair = 12,
        [Display(Name = "Two curved run stair")]
        Two_Curved_Run_Stair = 13,
        [Display(Name = "Two quarter turn stair")]
        Two_Quarter_Turn_Stair = 14,
        [Display(Name = "Two quarter winding stair")]
        Two_Quarter_Winding_Stair = 15,
        [Display(Name = "Two straight run stair")]
        Two_Straight_Run_Stair = 16,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for track elements, numbered 2 to 9.
    /// </summary>
    public enum BETrackElementSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Blocking device")]
        BlockingDevice = 2,
        [Display(Name = "Derailer")]
        Derailer = 3,
        [Display(Name = "Frog")]
        Frog = 4,
        [Display(Name = "Half set of blades")]
        Half_Set_Of_Blades = 5,
        [Display(Name = "Sleeper")]
        Sleeper = 6,
        [Display(Name = "Speed regulator")]
        SpeedRegulator = 7,
        [Display(Name = "Track end of alignment")]
        Track_End_Of_Alignment = 8,
        [Display(Name = "Vehicle stop")]
        VehicleStop = 9,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for walls, numbered 2 to 11. Standard (11) is a specific kind here, not a default;
    /// the default value 0 is NotDefined.
    /// </summary>
    public enum BEWallSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Elemented wall")]
        ElementedWall = 2,
        [Display(Name = "Moveable")]
        Moveable = 3,
        [Display(Name = "Parapet")]
        Parapet = 4,
        [Display(Name = "Partitioning")]
        Partitioning = 5,
        [Display(Name = "Plumbing wall")]
        PlumbingWall = 6,
        [Display(Name = "Polygonal")]
        Polygonal = 7,
        [Display(Name = "Retaining wall")]
        RetainingWall = 8,
        [Display(Name = "Shear")]
        Shear = 9,
        [Display(Name = "Solid wall")]
        SolidWall = 10,
        [Display(Name = "Standard")]
        Standard = 11,

        [Display(Name = "Unknown")]
        Unknown = 99
    }

    /// <summary>
    /// Subtypes for windows. LightDome, Skylight and Window are numbered 2 to 4.
    /// </summary>
    public enum BEWindowSubtype
    {
        [Display(Name = "Not defined")]
        NotDefined = 0,
        [Display(Name = "User defined")]
        UserDefined = 1,
        [Display(Name = "Light dome")]
        LightDome = 2,
        [Display(Name = "Skylight")]
        Skylight = 3,
        [Display(Name = "Window")]
        Window = 4,

        [Display(Name = "Unknown")]
        Unknown = 99
    }
    /// <summary>
    /// The geometric representation of an element. None of its members have explicit numbers, so
    /// each value is its position in the list: None is 0, Geometry2D is 1, GeometryCable is 5 and
    /// GeometryTruss is 11. Inserting a member in the middle shifts every later value by one, so
    /// anything that depends on these integers would then read different members.
    /// </summary>
    public enum ElementGeometryType
    {
        /// <summary>
        /// None is the default value 0 and has no Display attribute, so a lookup of its label finds
        /// no attribute and must handle that case.
        /// </summary>
        None,
        /// <summary>
        /// Plate with front, rear side and whole thickness
        /// </summary>
        [Display(Name = "2D (surface with thickness)")]
        Geometry2D,

        /// <summary>
        /// Arbitrary 3 dimensional mesh
        /// </summary>
        [Display(Name = "3D (solid)")]
        Geometry3D,

        /// <summary>
        /// 1D beam
        /// </summary>
        [Display(Name = "Beam 1D")]
        GeometryBeam1D,

        /// <summary>
        /// 3D beam composed of polygon segments
        /// </summary>
        [Display(Name = "Beam 3D")]
        GeometryBeam3D,

        /// <summary>
        /// Straight cable with polygon sag
        /// </summary>
        [Display(Name = "Cable")]
        GeometryCable,

        /// <summary>
        /// 2D shell plate defined by layers
        /// </summary>
        [Display(Name = "Layered shell 2D")]
        GeometryShell2D,

        /// <summary>
        /// Arbitrary 3D layered shell
        /// </summary>
        [Display(Name = "Layered shell 3D")]
        GeometryShell3D,

        /// <summary>
        /// Point spring
        /// </summary>
        [Display(Name = "Point spring")]
        GeometryPointSpring,

        /// <summary>
        /// Curve spring
        /// </summary>
        [Display(Name = "Curve spring")]
        GeometryCurveSpring,

        /// <summary>
        /// Surface spring
        /// </summary>
        [Display(Name = "Surface spring")]
        GeometrySurfaceSpring,

        /// <summary>
        /// GeometryTruss is last, so its implicit value is 11. Unlike the members above it, it has
        /// a Display label but no summary comment.
        /// </summary>
        [Display(Name = "Truss")]
        GeometryTruss
    }

}
