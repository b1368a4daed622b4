using System;
using System.ComponentModel.DataAnnotations;
using CommonLocalization = CALMENO.GeometryLibrary.Localization.CcCommon;

namespace CALMENO.GeometryLibrary
{
    #region Ray casting and Bounding Boxes

    public enum BoundingBoxesRelation
    {
        Unknown,
        Invalid,
        Degenerate,
        Contain,
        Intersect,
        Separate,
        Touch
    }



    public enum CcBvhSplitType
    {
        None = 0,
        SpatialMedian,
        ObjectMedian,
        SAH
    }

    #endregion Ray casting and Bounding Boxes



    public enum CcAngleRange
    {
        LessThan180Deg,
        Between180And360Deg,
        EqualsTo360Deg,
        ZeroPlus360,
        Minus180Plus180,
        Minus360Zero
    }

    // For conformity with CC_Phy
    public enum CcAtenaType
    {
        [Display(Name = "None")]
        None,
        [Display(Name = "Beam")]
        Beam,
        [Display(Name = "Shell")]
        Shell
    }
    public enum CcBooleanOperator
    {
        None,
        Difference,
        Intersection,
        Union,
    }
    public enum CcCollapseParams
    {
        [Display(Name = "Collapse first")]
        CollapseFirst,
        [Display(Name = "Collapse second")]
        CollapseSecond
    }

    /// <summary>
    /// Bit flags, so All must stay the OR of the single bits.
    /// </summary>
    [Flags]
    public enum CcBoundaryType
    {
        None = 0,
        OuterBoundary = 1,
        Holes = 2,
        All = OuterBoundary | Holes
    }

    public enum CcLogMode
    {
        Full,
        ErrorsOnly
    }

    #region Visualize CcObject
    /// <summary>
    /// InterpolationPoints equals Lines | ControlLines, so testing for InterpolationPoints with
    /// HasFlag is also true when both of those bits are set.
    /// </summary>
    [Flags]
    public enum CcCurveMeshLevel
    {
        VerticesOnly = 0,
        Lines = 1,
        ControlLines = 2,
        InterpolationPoints = 3,
        /// <summary>
        /// All leaves out no bits, because InterpolationPoints already covers ControlLines.
        /// </summary>
        All = Lines | InterpolationPoints
    }

    [Flags]
    public enum CcHighlightMeshLevel
    {
        Points = 1,
        Triangles = 2,
        Lines = 4,
        All = Points | Triangles | Lines
    }

    /// <summary>
    /// Display names are resource keys in CcCommon, so renaming a member or a key breaks the
    /// localized name.
    /// </summary>
    public enum CcObjectType
    {
        [Display(Name = "Unknown", ResourceType = typeof(CommonLocalization))]
        Unknown = 0,
        [Display(Name = "Point", ResourceType = typeof(CommonLocalization))]
        Point,
        [Display(Name = "Curve", ResourceType = typeof(CommonLocalization))]
        Curve,
        [Display(Name = "Surface", ResourceType = typeof(CommonLocalization))]
        Surface,
        [Display(Name = "Solid", ResourceType = typeof(CommonLocalization))]
        Solid,
        [Display(Name = "Interface", ResourceType = typeof(CommonLocalization))]
        Interface,
        [Display(Name = "Profile", ResourceType = typeof(CommonLocalization))]
        Profile
    }
    #endregion Visualize CcObject

    public enum CcCurveType
    {
        [Display(Name = "Unknown", ResourceType = typeof(CommonLocalization))]
        Unknown = 0,
        [Display(Name = "Line", ResourceType = typeof(CommonLocalization))]
        Line,
        [Display(Name = "Circle", ResourceType = typeof(CommonLocalization))]
        Circle,
        [Display(Name = "CircularArc", ResourceType = typeof(CommonLocalization))]
        CircularArc,
        /// <summary>
        /// CcCommon has no Spiral property, so this lookup has no matching resource.
        /// </summary>
        [Display(Name = "Spiral", ResourceType = typeof(CommonLocalization))]
        Spiral,
        [Display(Name = "Ellipse", ResourceType = typeof(CommonLocalization))]
        Ellipse,
        [Display(Name = "EllipticArc", ResourceType = typeof(CommonLocalization))]
        EllipticArc,
        [Display(Name = "HyperbolicArc", ResourceType = typeof(CommonLocalization))]
        HyperbolicArc,
        [Display(Name = "ParabolicArc", ResourceType = typeof(CommonLocalization))]
        ParabolicArc,
        [Display(Name = "BezierCurve", ResourceType = typeof(CommonLocalization))]
        BezierCurve,
        [Display(Name = "NurbsCurve", ResourceType = typeof(CommonLocalization))]
        NurbsCurve,
        [Display(Name = "Polycurve", ResourceType = typeof(CommonLocalization))]
        Polycurve,
        [Display(Name = "Polyline", ResourceType = typeof(CommonLocalization))]
        Polyline,
        [Display(Name = "RoundedPolyline", ResourceType = typeof(CommonLocalization))]
        RoundedPolyline,
        [Display(Name = "Polygon", ResourceType = typeof(CommonLocalization))]
        Polygon,
        [Display(Name = "Rectangle", ResourceType = typeof(CommonLocalization))]
        Rectangle,
        [Display(Name = "RegularPolygon", ResourceType = typeof(CommonLocalization))]
        RegularPolygon,

        /// <summary>
        /// Has no Display attribute, so no localized name exists for it.
        /// </summary>
        MacroElement
    }

    public enum CcDirection
    {
        [Display(Name = "None")]
        None = 0,
        [Display(Name = "Identical")]
        Identical = 1,
        [Display(Name = "Opposite")]
        Opposite = 2,
        /// <summary>
        /// The Display name differs from the member name, so UI text and code names do not match
        /// here.
        /// </summary>
        [Display(Name = "Reverse current")]
        Reversed = 3
    }

    public enum CcExtrudability
    {
        None,
        Direct,
        ReorderNeeded,
        Unknown
    }

    /// <summary>
    /// Each member is a distinct bit, so modes can be combined; All must include every bit that is
    /// added.
    /// </summary>
    [Flags]
    public enum CcFastMode
    {
        None = 0x0,
        NoCheckPlaneDeviation = 0x1,
        NoCheckSelfIntersection = 0x2,
        NoBoundingBox = 0x4,
        NoLength = 0x8,
        NoArea = 0x10,
        NoPlane = 0x20,
        NoValidity = 0x40,
        All = NoCheckPlaneDeviation | NoCheckSelfIntersection | NoBoundingBox | NoLength | NoArea | NoPlane | NoValidity
    }

    /// <summary>
    /// The name contains a non-ASCII letter, so it has to be typed exactly as it stands.
    /// </summary>
    public enum CcGeometryToPlaneRelation
    {
        Unknown,
        Contained,
        Intersected,
        Above,
        Below
    }

    /// <summary>
    /// Порядок ребер шестигранника:
    ///   0 - верхняя передняя грань
    ///   1 - верхняя задняя грань
    ///   2 - верхняя левая грань
    ///   3 - верхняя правая грань
    ///   4 - нижняя передняя грань
    ///   5 - нижняя задняя грань
    ///   6 - нижняя левая грань
    ///   7 - нижняя правая грань
    ///   8 - левая передняя грань
    ///   9 - правая передняя грань
    ///   10 - левая задняя грань
    ///   11 - правая задняя грань
    /// </summary>
    public enum CcHexaEdgePosition
    {
        TopFront,
        TopBack,
        TopLeft,
        TopRight,
        BottomFront,
        BottomBack,
        BottomLeft,
        BottomRight,
        FrontLeft,
        FrontRight,
        BackLeft,
        BackRight
    }

    /// <summary>
    /// Порядок вершин шестигранника:
    ///   0 - верхняя левая передняя вершина
    ///   1 - верхняя правая передняя вершина
    ///   2 - верхняя левая задняя вершина
    ///   3 - верхняя правая задняя вершина
    ///   4 - нижняя левая передняя вершина
    ///   5 - нижняя правая передняя вершина
    ///   6 - нижняя левая задняя вершина
    ///   7 - нижняя правая задняя вершина
    /// </summary>
    public enum CcHexaVertexPosition
    {
        TopFrontLeft,
        TopFrontRight,
        TopBackLeft,
        TopBackRight,
        BottomFrontLeft,
        BottomFrontRight,
        BottomBackLeft,
        BottomBackRight
    }

    public enum CcHexaFacePosition
    {
        Top,
        Bottom,
        Front,
        Back,
        Left,
        Right
    }

    /// <summary>
    /// Тип профиля CcInterface.
    /// На данный момент происходит смешение этого и "более" верхнеуровнего определения
    /// для разных профилей 2D/3D: CALMENO.Phy.Strength.Modelling.CcAtenaType.
    /// </summary>
    public enum CcInterfaceType
    {
        Unknown,
        /// <summary>
        /// Исходный профиль представлен только одной кривой; полученная поверхность является плоской.
        /// </summary>
        Interface2d,
        /// <summary>
        /// Исходный профиль представлен несколькими кривыми; полученная поверхность м.б. неплоской.
        /// </summary>
        Interface3d
    }

    /// <summary>
    /// Тип интерфейсной БРП созаваемой по профилу.
    /// </summary>
    public enum CcInterfaceBrepType
    {
        Unknown,
        Ruled02
    }

    public enum CcPlaneSphereIntersection
    {
        None,
        Point,
        Circle
    }

    public enum CcPlaneCircleIntersection
    {
        None,
        Tangent,
        Secant,
        Parallel,
        Coincident
    }

    public enum CcLineSphereIntersection
    {
        None,
        Single,
        Multiple
    }

    public enum CcLineCylinderIntersection
    {
        None,
        Single,
        Multiple,
        Overlap
    }

    public enum CcLineCircleIntersection
    {
        None,
        Single,
        Multiple
    }

    /// <summary>
    /// Полигон может создаваться на основе набора вершин (PolygonOffset)
    /// или на основе кривой (PolygonRatio).
    /// При создании полигона на основе набора вершин каждая следующая
    /// вершина строится по направлению оффсета, начиная от предыдущей вершины
    /// и на указанное расстояние вдоль оффсета.
    /// При создании полигона на основе кривой точки строятся путем интерполяции
    /// с шагом, равным 1/vertices_count. В итоге все вершины полигона лежат на кривой.
    /// </summary>
    public enum CcOutlineMode
    {
        Offset,
        Ratio
    }
}
