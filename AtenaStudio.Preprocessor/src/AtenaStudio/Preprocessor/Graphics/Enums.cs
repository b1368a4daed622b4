/*
 * Declares the shared enums for graphics selection and rendering, docked windows, command
 * settings, dialogs, script filters and the step-by-step phases of interactive commands. Flag
 * enums give each member its own bit, so several members can be combined with | into a single
 * value. Enums without explicit values number their members from zero in declaration order. Most
 * user-facing enums attach a Display name, either as literal text or as a key into a localization
 * resource.
 */
using System;
using System.ComponentModel.DataAnnotations;
using RennoVex;

// The Enums.cs file is intended for the definition of global enums

namespace AtenaStudio.Preprocessor.Graphics
{
    /// <summary>
    /// Each member is one bit, so a selection mask is an OR of kinds, tested with &amp; or HasFlag.
    /// No member uses bit 0x1, so Points starts at 0x2. None (0) means no kind is set.
    /// </summary>
    [Flags]
    public enum SelectionEntityType:
        Int32
    {
        None                            = 0x00000000,
        Points                          = 0x00000002,
        Curves                          = 0x00000004,
        Surfaces                        = 0x00000008,
        Solids                          = 0x00000010,
        Interfaces2d                    = 0x00000020,
        Interfaces3d                    = 0x00000040,
        NurbsCurveControlPoints         = 0x00000080,
        NurbsSurfaceControlPoints       = 0x00000100,
        ElementTypes                    = 0x00000200,
        Materials                       = 0x00000400,
        LoadCases                       = 0x00000800,
        BoundaryConditions              = 0x00001000,
        Monitors                        = 0x00002000,
        FEMeshSizeParams                = 0x00004000,
        FEMeshTypeParams                = 0x00008000,
        FEMeshAdvancedParams            = 0x00010000,
        FEMeshExtrusionParams           = 0x00020000,
        /// <summary>
        /// LCS (0x40000) is the highest single bit and is part of neither combined value below.
        /// GmObjects works out to 0x2|0x4|0x8|0x10|0x20|0x40 = 0x7E, so it covers only geometry
        /// kinds, not control points or properties.
        /// </summary>
        LCS                             = 0x00040000,

        // Combined values
        GmObjects                       = Points |
                                          Curves |
                                          Surfaces |
                                          Solids |
                                          Interfaces2d |
                                          Interfaces3d,
        /// <summary>
        /// Evaluates to 0x4000|0x8000|0x10000|0x20000 = 0x3C000. For example, (Points |
        /// FEMeshTypeParams) &amp; FEMeshParams leaves 0x8000, which isolates the mesh-parameter
        /// part of a mask.
        /// </summary>
        FEMeshParams                    = FEMeshSizeParams |
                                          FEMeshTypeParams |
                                          FEMeshAdvancedParams |
                                          FEMeshExtrusionParams,
    }

    /// <summary>
    /// Implicit values are Invert=0, Add=1 and Remove=2, so default(SelectionMode) is Invert. The
    /// Display names supply the text shown for each mode.
    /// </summary>
    public enum SelectionMode:
        Int32
    {
        [Display(Name = "Invert selection")]
        Invert,

        [Display(Name = "Add to selection")]
        Add,

        [Display(Name = "Remove from selection")]
        Remove
    }

    /// <summary>
    /// Uses one bit per direction of each axis. XPos|XNeg = 0x3 selects both X directions, and all
    /// six bits together give 0x3F. No combined members are declared.
    /// </summary>
    [Flags]
    public enum AxisType:
        Int32
    {
        None                            = 0x00000000,
        XPos                            = 0x00000001,
        XNeg                            = 0x00000002,
        YPos                            = 0x00000004,
        YNeg                            = 0x00000008,
        ZPos                            = 0x00000010,
        ZNeg                            = 0x00000020,
    }

    /// <summary>
    /// Values run Render=0 through SelectPost=3, so an unset field reads as Render.
    /// </summary>
    public enum RenderingMode
    {
        Render,
        Select,
        Focus,
        SelectPost,
    }
}

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Members are numbered implicitly, so inserting one in the middle shifts the numeric value of
    /// every later member.
    /// </summary>
    public enum AnchorableWindows
    {
        ProjectTree,
        Elements,
        T3dOut,
        T3dMsg,
        T3dErr,
        Collection,
        ActiveCommandSettings,
        Layers,
        T3dGlobalOptions,
        FEMeshSettings,
        ScriptHistory,
        ModelView,
        InpPreview,
        Source,
        DebugView
    }

    /// <summary>
    /// None is 0 and therefore the default, so a field that is never assigned reports no command
    /// settings.
    /// </summary>
    public enum CommandSettingsTypes
    {
        None,
        PointsCreate,
        LinesCreate,
        NurbsCurvesThroughSPsCreate,
        CircularArcsCreate,
        SurfacesByEdgesCreate,
        RuledSurfacesCreate,
        SolidsBySurfacesCreate,
        HoleInSolidCreate,
        RuledSolidsCreate,
        Interfaces2dCreate,
        Interfaces3dCreate,
        Interfaces2dAutoCreate,
        Interfaces3dAutoCreate,
        NurbsCurveEdit,
        NurbsSurfaceEdit,
        CurvesBeamVectorChange,
        CurvesReverse,
        SurfacesShellVectorChange,
        SolidsShellVectorsChange,
        SolidsBeamVectorsChange,
        CurvesCompose,
        CurvesDecompose,
        SurfacesTrim,
        SurfacesHole,
        CurvesOnSurfaceProject,
        EntitiesTranslate,
        EntitiesScale,
        EntitiesRotate,
        EntitiesDelete,
        EntitiesCollapse,
        EntitiesSeparate,
        EntitiesCopy,
        EntitiesToMeshForce,
        PointsFromMeshRelease,
        CurvesFromMeshRelease,
        RayCast,
        LengthMeasure,
        GeometryDuplicitiesSelect,
        CurvesSubdivide,
        SurfaceSubdivide,
        GeometryIntersect,
        SurfacesBoundaryRotate,
        SurfacesNormalChange,
        ExtrudableMake,
        Interfaces2dExtrudableMake,
        Interfaces2dSwap,
        Interfaces3dSwap,
    }

    /// <summary>
    /// There is no None member, so default(DialogTypes) is Profile. FEMeshSizeParams here has the
    /// value 5, not the 0x4000 of the same-named SelectionEntityType member, so a numeric cast
    /// between the two enums does not carry the meaning across.
    /// </summary>
    public enum DialogTypes
    {
        Profile,
        BEType,
        REType,
        SpringType,
        InterfaceType,
        FEMeshSizeParams,
        FEMeshTypeParams,
        FEMeshAdvancedParams,
        FEMeshExtrusionParams,
        Task,
        LoadCase,
        ConstructionProcess,
        SolutionParameters,
        Monitor,
        BoundaryConditions,
        Selection,
        MaterialGenerate,
        MaterialEdit,
        Function,
        AtenaCustomCommand,
        About,
        ProjectSettings,
        ViewportSettings,
        UserPreferences,
        Messages,
    }
}

namespace AtenaStudio.Preprocessor.Enums
{
    /// <summary>
    /// Each member is one bit of an int, and bit 0x1 is left unused. Filters combine with | and are
    /// tested with &amp;.
    /// </summary>
    [Flags]
    public enum ScriptCommandsFilter
    {
        None                          = 0x00000000,
        TaskRun                       = 0x00000002,
        LayerVisibilityEdit           = 0x00000004,
        Geometry                      = 0x00000008,
        ElementTypes                  = 0x00000010,
        Materials                     = 0x00000020,
        FEMeshParams                  = 0x00000040,
        Analysis                      = 0x00000080,
        GlobalParameters              = 0x00000100,
        ProjectSettings               = 0x00000200,
        FEMeshGenerator               = 0x00000400,
        Layer                         = 0x00000800,
        Plugins                       = 0x00001000,
        Camera                        = 0x00002000,
        Printer3d                     = 0x00004000,

        /// <summary>
        /// ORs all fourteen single-bit members, which gives 0x7FFE. A filter tested against All
        /// therefore matches any command category; None matches nothing.
        /// </summary>
        All                           = Geometry |
                                        ElementTypes |
                                        Materials |
                                        FEMeshParams |
                                        Analysis |
                                        GlobalParameters |
                                        ProjectSettings |
                                        FEMeshGenerator |
                                        Layer |
                                        Plugins |
                                        Camera |
                                        Printer3d |
                                        TaskRun |
                                        LayerVisibilityEdit,
    }

    /// <summary>
    /// AllExceptFrozen is 0 and the default. Because OnlySelectedVisible sits at 3,
    /// OnlyFrozenVisible is 4 here but 3 in InterfacesAutoCreateGeometryFilter, so converting
    /// between the two enums by number gives the wrong option.
    /// </summary>
    public enum ScriptGeometryFilter
    {
        [Display(Name = "All except frozen")]
        AllExceptFrozen,

        [Display(Name = "All")]
        All,

        [Display(Name = "Only visible")]
        OnlyVisible,

        [Display(Name = "Only selected visible")]
        OnlySelectedVisible,

        [Display(Name = "Only frozen visible")]
        OnlyFrozenVisible
    }

    public enum InterfacesAutoCreateGeometryFilter
    {
        [Display(Name = "All except frozen")]
        AllExceptFrozen,

        [Display(Name = "All")]
        All,

        [Display(Name = "Only visible")]
        OnlyVisible,

        [Display(Name = "Only frozen visible")]
        OnlyFrozenVisible
    }

    /// <summary>
    /// Lists each unordered pair of curve, surface and solid exactly once, including same-kind
    /// pairs, which makes six members.
    /// </summary>
    public enum GeometryByGeometrySubdividePairs
    {
        [Display(Name = "Curve x Curve")]
        CurveVsCurve,

        [Display(Name = "Curve x Surface")]
        CurveVsSurface,

        [Display(Name = "Curve x Solid")]
        CurveVsSolid,

        [Display(Name = "Surface x Surface")]
        SurfaceVsSurface,

        [Display(Name = "Surface x Solid")]
        SurfaceVsSolid,

        [Display(Name = "Solid x Solid")]
        SolidVsSolid
    }

    /// <summary>
    /// The Display attribute sits on the same line as its member and names the method in the UI
    /// text.
    /// </summary>
    public enum EntitiesTranslateMethods
    {
        [Display(Name = "Translation vector")] TranslationVector,
        [Display(Name = "Distance + direction")] DistanceDirection,
        [Display(Name = "Start, end point")] StartAndEndPoint,
    }

    /// <summary>
    /// None is 0, the state before the translate command starts collecting input.
    /// </summary>
    public enum EntitiesTranslatePhases
    {
        None,
        SelectingGeometry,
        LocatingStartPoint,
        LocatingEndPoint
    }

    /// <summary>
    /// With ResourceType set, DisplayAttribute.GetName reads the static property named by Name from
    /// the resource class, so the text is localized. nameof turns a renamed resource key into a
    /// compile error.
    /// </summary>
    public enum NurbsCurveEditActions
    {
        [Display(Name = nameof(AtenaStudio.Localization.Geometry.TranslateControlPointsCS),
                 ResourceType = typeof(AtenaStudio.Localization.Geometry))]
        TranslatingControlPoints,

        [Display(Name = nameof(AtenaStudio.Localization.Geometry.ChangeWeightOfControlPointsCS),
                 ResourceType = typeof(AtenaStudio.Localization.Geometry))]
        ChangingWeights,
    }

    /// <summary>
    /// Uses the same two resource keys as the curve version, so both editors show identical action
    /// text.
    /// </summary>
    public enum NurbsSurfaceEditActions
    {
        [Display(Name = nameof(AtenaStudio.Localization.Geometry.TranslateControlPointsCS),
                 ResourceType = typeof(AtenaStudio.Localization.Geometry))]
        TranslatingControlPoints,

        [Display(Name = nameof(AtenaStudio.Localization.Geometry.ChangeWeightOfControlPointsCS),
                 ResourceType = typeof(AtenaStudio.Localization.Geometry))]
        ChangingWeights,
    }

    /// <summary>
    /// StartAndEndPoint uses the same display text as the translate method of the same name.
    /// </summary>
    public enum LinesCreateMethods
    {
        [Display(Name = "Start, end point")] StartAndEndPoint,
        [Display(Name = "Start, distance + direction")] StartPointAndDistanceDirection,
        [Display(Name = "Start, vector")] StartAndVector,
    }

    /// <summary>
    /// None is the default; the remaining phases follow the order in which the start and end points
    /// are placed.
    /// </summary>
    public enum LinesCreatePhases
    {
        None,
        PlacingStartPoint,
        PlacingEndPoint
    }

    /// <summary>
    /// Values run from 0 to 3 in the order declared, so PointsToCurveMesh is the default.
    /// </summary>
    public enum ForceMeshMode
    {
        PointsToCurveMesh,
        PointsToSurfaceMesh,
        PointsToSolidMesh,
        CurvesToSurfaceMesh
    }

    /// <summary>
    /// Has only two states; PlacingSP is the single active phase.
    /// </summary>
    public enum NurbsCurveThroughSPsCreatePhases
    {
        None,
        PlacingSP
    }

    public enum NurbsCurveEditPhases
    {
        None,
        SelectingControlPoints,
        LocatingStartPoint,
        LocatingEndPoint
    }

    public enum NurbsSurfaceEditPhases
    {
        None,
        SelectingControlPoints,
        LocatingStartPoint,
        LocatingEndPoint
    }

    /// <summary>
    /// There is no None member, so default(HoleInSolidPhases) is already SelectingSubjectSolid.
    /// </summary>
    public enum HoleInSolidPhases
    {
        SelectingSubjectSolid,
        SelectingHoleSurfaces,
        SelectingHoleSolids
    }

    /// <summary>
    /// The subject surface is the first phase and the default value, followed by selecting the trim
    /// curves.
    /// </summary>
    public enum SurfacesTrimPhases
    {
        SelectingSubjectSurface,
        SelectingTrimCurves
    }

    /// <summary>
    /// The subject surface is selected first, then the holes, given either as curves or as
    /// surfaces.
    /// </summary>
    public enum SurfacesHolePhases
    {
        SelectingSubjectSurface,
        SelectingHoleCurves,
        SelectingHoleSurfaces
    }

    public enum SurfaceSubdividePhases
    {
        SelectingSurface,
        SelectingOppositeCurves
    }
}

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// The underscore in each member name separates the two axes named in its display string, in
    /// the same order as they appear in the text.
    /// </summary>
    public enum AxesDefinition
    {
        [DisplayString(" => Normal + X'-axis")] Normal_XAxis,
        [DisplayString(" => Normal + Y'-axis")] Normal_YAxis,
        [DisplayString(" => X'-axis + Y'-axis")] XAxis_YAxis
    }
}
