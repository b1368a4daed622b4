/*
 * Lists IGES entity type numbers as members, each tagged with a DisplayString attribute holding a
 * readable label. Each member's value is the type number itself, so casting a parsed integer to
 * EntityTypes yields the matching member. A number not listed here still casts without error,
 * because C# enums accept any value of their underlying type; it just matches no named member. The
 * values skip numbers, so the enum must not be treated as a contiguous index range.
 */
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Iges
{
    public enum EntityTypes
    {
        /// <summary>
        /// Zero is the enum's default value, so it is what any EntityTypes field or property holds
        /// until set.
        /// </summary>
        [DisplayString("Unknown entity type")] UnknownEntityType = 0,
        /// <summary>
        /// The 100-series members from here through 144 cover curves, surfaces, points, transforms
        /// and finite-element items.
        /// </summary>
        [DisplayString("Circular Arc")] CircularArc = 100,
        [DisplayString("Composite Curve")] CompositeCurve = 102,
        [DisplayString("Conic Arc")] ConicArc = 104,
        [DisplayString("Copious Data")] CopiousData = 106,
        [DisplayString("Plane")] Plane = 108,
        [DisplayString("Line")] Line = 110,
        [DisplayString("Parametric Spline Curve")] ParametricSplineCurve = 112,
        [DisplayString("Parametric Spline Surface")] ParametricSplineSurface = 114,
        [DisplayString("Point")] Point = 116,
        [DisplayString("Ruled Surface")] RulerSurface = 118,
        [DisplayString("Surface of Revolution")] SurfaceOfRevolution = 120,
        [DisplayString("Tabulated Cylinder")] TabulatedCylinder = 122,
        /// <summary>
        /// Direction is 123, an odd value between the even 122 and 124, so no rule such as "type
        /// numbers are even" holds for this enum.
        /// </summary>
        [DisplayString("Direction")] Direction = 123,
        /// <summary>
        /// This 3x4 transformation matrix is a separate member from TransformationMatrix4x4 at 700;
        /// the two must not be confused when matching on type.
        /// </summary>
        [DisplayString("Transformation Matrix (3X4)")] TransformationMatrix3x4 = 124,
        [DisplayString("Flash")] Flash = 125,
        [DisplayString("Rational B-Spline Curve")] RationalBSplineCurve = 126,
        [DisplayString("Rational B-Spline Surface")] RationalBSplineSurface = 128,
        [DisplayString("Offset Curve")] OffsetCurve = 130,
        [DisplayString("Connect Point")] ConnectPoint = 132,
        [DisplayString("Node")] Node = 134,
        [DisplayString("Finite Element")] FiniteElement = 136,
        [DisplayString("Nodal Displacement and Rotation")] NodalDisplacementAndRotation = 138,
        [DisplayString("Offset Surface")] OffsetSurface = 140,
        [DisplayString("Curve on a Parametric Surface")] CurveOnParametricSurface = 142,
        [DisplayString("Trimmed Parametric Surface")] TrimmedParametricSurface = 144,
        /// <summary>
        /// The 150 to 190 range covers solid primitives, Boolean and assembly constructs, and plane
        /// surfaces.
        /// </summary>
        [DisplayString("Block")] Block = 150,
        [DisplayString("Right Angular Wedge")] RightAngularWedge = 152,
        [DisplayString("Right Circular Cylinder")] RightCircularCylinder = 154,
        [DisplayString("Right Circular Cone Frustum")] RightCircularConeFrustum = 156,
        [DisplayString("Sphere")] Sphere = 158,
        [DisplayString("Torus")] Torus = 160,
        [DisplayString("Revolution Primitive")] RevolutionPrimitive = 162,
        [DisplayString("Linear Sketch Extrusion")] LinearSketchExtrusion = 164,
        [DisplayString("Ellipsoid")] Ellipsoid = 168,
        [DisplayString("Boolean Tree")] BooleanTree = 180,
        [DisplayString("Assembly Primitive")] AssemblyPrimitive = 184,
        [DisplayString("Manifold Boundary Representation")] ManifoldBoundaryRepresentation = 186,
        [DisplayString("Plane Surface")] PlaneSurface = 190,
        /// <summary>
        /// The 200-series members name annotation entities such as dimensions, notes, labels and
        /// symbols.
        /// </summary>
        [DisplayString("Angular Dimension")] AngularDimension = 202,
        [DisplayString("Diameter Dimension")] DiameterDimension = 206,
        [DisplayString("Flag Note")] FlagNote = 208,
        [DisplayString("General Label")] GeneralLabel = 210,
        [DisplayString("General Note")] GeneralNote = 212,
        [DisplayString("Leader (Arrow)")] LeaderArrow = 214,
        [DisplayString("Linear Dimension")] LinearDimension = 216,
        [DisplayString("Ordinate Dimension")] OrdinateDimension = 218,
        [DisplayString("Point Dimension")] PointDimension = 220,
        [DisplayString("Radius Dimension")] RadiusDimension = 222,
        [DisplayString("General Symbol")] GeneralSymbol = 228,
        [DisplayString("Sectioned Area")] SectionedArea = 230,
        /// <summary>
        /// The 300-series members are definition entities, such as line fonts, macros, subfigures,
        /// text fonts and colors.
        /// </summary>
        [DisplayString("Associative Definition")] AssociativeDefinition = 302,
        [DisplayString("Line Font Definition")] LineFontDefinition = 304,
        [DisplayString("MACRO Definition")] MacroDefinition = 306,
        [DisplayString("Subfigure Definition")] SubfigureDefinition = 308,
        [DisplayString("Text Font Definition")] TextFontDefinition = 310,
        [DisplayString("Text Display Template")] TextDisplayTemplate = 312,
        [DisplayString("Color Definition")] ColorDefinition = 314,
        [DisplayString("Network Subfigure Definition")] NetworkSubfigureDefinition = 320,
        [DisplayString("Attribute Definition")] AttributeDefinition = 322,
        /// <summary>
        /// The 400-series members are structure and instance entities, such as associativities,
        /// drawings, views, properties and subfigure instances.
        /// </summary>
        [DisplayString("Associativity Instance")] AssociativityInstance = 402,
        [DisplayString("Drawing")] Drawing = 404,
        [DisplayString("Property")] Property = 406,
        [DisplayString("Singular Subfigure Instance")] SingularSubfigureInstance = 408,
        [DisplayString("View")] View = 410,
        [DisplayString("Rectangular Array Subfigure")] RectangularArraySubfigure = 412,
        [DisplayString("Circular Array Subfigure")] CircularArraySubfigure = 414,
        [DisplayString("External Reference")] ExternalReference = 416,
        [DisplayString("Nodal Load/Constraint")] NodalLoadConstraint = 418,
        [DisplayString("Network Subfigure Instance")] NetworkSubfigureInstance = 420,
        [DisplayString("Attribute Instance")] AttributeInstance = 422,
        [DisplayString("Primitive Instance")] PrimitiveInstance = 430,
        /// <summary>
        /// These 500-series members match the topology classes VertexList, EdgeList, Loop, Face and
        /// Shell, which Model stores and links back to entities.
        /// </summary>
        [DisplayString("Vertex List")] VertexList = 502,
        [DisplayString("Edge List")] EdgeList = 504,
        [DisplayString("Loop")] Loop = 508,
        [DisplayString("Face")] Face = 510,
        [DisplayString("Shell")] Shell = 514,
        [DisplayString("MACRO Instance")] MacroInstance = 600,
        [DisplayString("Transformation Matrix (4X4)")] TransformationMatrix4x4 = 700
    }
}
