// Stands in for Xbim Essentials 6 (Xbim.Ifc4.Interfaces): the attributes of the IFC4 interfaces that the IFC
// importer reads, with the IFC4 schema types.
using System.Collections.Generic;
using Xbim.Common;
using Xbim.Ifc4.MeasureResource;

namespace Xbim.Ifc4.Interfaces
{
    public partial interface IIfcRoot
    {
        IfcLabel? Name { get; }
        IfcText? Description { get; }
    }

    public partial interface IIfcObjectDefinition
    {
        IIfcMaterialSelect Material { get; }
        string GetPredefinedTypeValue();
    }

    public partial interface IIfcObject
    {
        IfcLabel? ObjectType { get; }
        IEnumerable<IIfcRelDefinesByType> IsTypedBy { get; }
        IEnumerable<IIfcRelDefinesByProperties> IsDefinedBy { get; }
    }

    public partial interface IIfcProduct
    {
        IIfcObjectPlacement ObjectPlacement { get; }
        IIfcProductRepresentation Representation { get; }
    }

    public partial interface IIfcElement
    {
        IfcIdentifier? Tag { get; }
    }

    public partial interface IIfcTypeObject
    {
        IEnumerable<IIfcRelDefinesByType> Types { get; }
    }

    public partial interface IIfcTypeProduct
    {
        IfcLabel? Tag { get; }
    }

    public partial interface IIfcElementType
    {
        IfcLabel? ElementType { get; }
    }

    public partial interface IIfcReinforcingElement
    {
        IfcLabel? SteelGrade { get; }
    }

    public partial interface IIfcReinforcingBar
    {
        IfcPositiveLengthMeasure? NominalDiameter { get; }
        IfcAreaMeasure? CrossSectionArea { get; }
        IfcPositiveLengthMeasure? BarLength { get; }
        IfcReinforcingBarSurfaceEnum? BarSurface { get; }
        IfcReinforcingBarTypeEnum? PredefinedType { get; }
    }

    public partial interface IIfcReinforcingBarType
    {
        IfcPositiveLengthMeasure? NominalDiameter { get; }
        IfcAreaMeasure? CrossSectionArea { get; }
        IfcPositiveLengthMeasure? BarLength { get; }
        IfcReinforcingBarSurfaceEnum? BarSurface { get; }
        IfcLabel? BendingShapeCode { get; }
        IItemSet<IIfcBendingParameterSelect> BendingParameters { get; }
        IfcReinforcingBarTypeEnum PredefinedType { get; }
    }

    public partial interface IIfcBeam
    {
        IfcBeamTypeEnum? PredefinedType { get; }
    }

    public partial interface IIfcBeamType
    {
        IfcBeamTypeEnum PredefinedType { get; }
    }

    public partial interface IIfcColumn
    {
        IfcColumnTypeEnum? PredefinedType { get; }
    }

    public partial interface IIfcColumnType
    {
        IfcColumnTypeEnum PredefinedType { get; }
    }

    public partial interface IIfcWall
    {
        IfcWallTypeEnum? PredefinedType { get; }
    }

    public partial interface IIfcWallType
    {
        IfcWallTypeEnum PredefinedType { get; }
    }

    public partial interface IIfcSlab
    {
        IfcSlabTypeEnum? PredefinedType { get; }
    }

    public partial interface IIfcSlabType
    {
        IfcSlabTypeEnum PredefinedType { get; }
    }

    public partial interface IIfcBuildingElementProxy
    {
        IfcBuildingElementProxyTypeEnum? PredefinedType { get; }
    }

    public partial interface IIfcBuildingElementProxyType
    {
        IfcBuildingElementProxyTypeEnum PredefinedType { get; }
    }

    public partial interface IIfcOpeningElement
    {
        IfcOpeningElementTypeEnum? PredefinedType { get; }
    }

    public partial interface IIfcRelDefinesByType
    {
        IIfcTypeObject RelatingType { get; }
        IItemSet<IIfcObject> RelatedObjects { get; }
    }

    public partial interface IIfcMaterialDefinition
    {
        IEnumerable<IIfcRelAssociatesMaterial> AssociatedTo { get; }
    }

    public partial interface IIfcMaterial
    {
        IfcLabel Name { get; }
        IfcText? Description { get; }
        IfcLabel? Category { get; }
    }

    public partial interface IIfcMaterialLayer
    {
        IIfcMaterial Material { get; }
    }

    public partial interface IIfcMaterialProfile
    {
        IIfcMaterial Material { get; }
    }

    public partial interface IIfcMaterialLayerSet
    {
        IItemSet<IIfcMaterialLayer> MaterialLayers { get; }
    }

    public partial interface IIfcMaterialProfileSet
    {
        IItemSet<IIfcMaterialProfile> MaterialProfiles { get; }
    }

    public partial interface IIfcMaterialLayerSetUsage
    {
        IIfcMaterialLayerSet ForLayerSet { get; }
    }

    public partial interface IIfcObjectPlacement
    {
        IEnumerable<IIfcProduct> PlacesObject { get; }
        IEnumerable<IIfcLocalPlacement> ReferencedByPlacements { get; }
    }

    public partial interface IIfcLocalPlacement
    {
        IIfcObjectPlacement PlacementRelTo { get; }
        IIfcAxis2Placement RelativePlacement { get; }
    }

    public partial interface IIfcRepresentation
    {
        IfcLabel? RepresentationIdentifier { get; }
        IfcLabel? RepresentationType { get; }
        IItemSet<IIfcRepresentationItem> Items { get; }
        IEnumerable<IIfcPresentationLayerAssignment> LayerAssignments { get; }
    }

    public partial interface IIfcProductRepresentation
    {
        IItemSet<IIfcRepresentation> Representations { get; }
    }

    public partial interface IIfcPresentationLayerAssignment
    {
        IfcLabel Name { get; }
    }

    public partial interface IIfcMappedItem
    {
        IIfcRepresentationMap MappingSource { get; }
        IIfcCartesianTransformationOperator MappingTarget { get; }
    }

    public partial interface IIfcRepresentationMap
    {
        IIfcAxis2Placement MappingOrigin { get; }
        IIfcRepresentation MappedRepresentation { get; }
    }

    public partial interface IIfcCartesianPoint
    {
        IItemSet<IfcLengthMeasure> Coordinates { get; }
        double X { get; }
        double Y { get; }
        double Z { get; }
        int Dim { get; }
    }

    public partial interface IIfcDirection
    {
        IItemSet<IfcReal> DirectionRatios { get; }
        double X { get; }
        double Y { get; }
        double Z { get; }
        int Dim { get; }
    }

    public partial interface IIfcVector
    {
        IIfcDirection Orientation { get; }
        IfcLengthMeasure Magnitude { get; }
        int Dim { get; }
    }

    public partial interface IIfcPlacement
    {
        IIfcCartesianPoint Location { get; }
    }

    public partial interface IIfcAxis1Placement
    {
        IIfcDirection Axis { get; }
        IIfcDirection Z { get; }
    }

    public partial interface IIfcAxis2Placement2D
    {
        IIfcDirection RefDirection { get; }
        List<IIfcDirection> P { get; }
    }

    public partial interface IIfcAxis2Placement3D
    {
        IIfcDirection Axis { get; }
        IIfcDirection RefDirection { get; }
        List<IIfcDirection> P { get; }
    }

    public partial interface IIfcCartesianPointList2D
    {
        IItemSet<IItemSet<IfcLengthMeasure>> CoordList { get; }
    }

    public partial interface IIfcCartesianPointList3D
    {
        IItemSet<IItemSet<IfcLengthMeasure>> CoordList { get; }
    }

    public partial interface IIfcCartesianTransformationOperator
    {
        IIfcDirection Axis1 { get; }
        IIfcDirection Axis2 { get; }
        IIfcCartesianPoint LocalOrigin { get; }
        double Scl { get; }
    }

    public partial interface IIfcCartesianTransformationOperator3D
    {
        IIfcDirection Axis3 { get; }
    }

    public partial interface IIfcCartesianTransformationOperator2DnonUniform
    {
        double Scl2 { get; }
    }

    public partial interface IIfcCartesianTransformationOperator3DnonUniform
    {
        double Scl2 { get; }
        double Scl3 { get; }
    }

    public partial interface IIfcPolyline
    {
        IItemSet<IIfcCartesianPoint> Points { get; }
        int Dim { get; }
    }

    public partial interface IIfcCompositeCurve
    {
        IItemSet<IIfcCompositeCurveSegment> Segments { get; }
        long NSegments { get; }
        bool? ClosedCurve { get; }
    }

    public partial interface IIfcCompositeCurveSegment
    {
        IIfcCurve ParentCurve { get; }
        /// <summary>
        /// Plain bool here, where Xbim declares IfcBoolean, a struct that converts implicitly to
        /// bool.
        /// </summary>
        bool SameSense { get; }
    }

    public partial interface IIfcConic
    {
        IIfcAxis2Placement Position { get; }
    }

    public partial interface IIfcCircle
    {
        IfcPositiveLengthMeasure Radius { get; }
    }

    public partial interface IIfcEllipse
    {
        IfcPositiveLengthMeasure SemiAxis1 { get; }
        IfcPositiveLengthMeasure SemiAxis2 { get; }
    }

    public partial interface IIfcLine
    {
        IIfcCartesianPoint Pnt { get; }
        IIfcVector Dir { get; }
        IIfcDirection Orientation { get; }
    }

    public partial interface IIfcIndexedPolyCurve
    {
        IIfcCartesianPointList Points { get; }
        IItemSet<IIfcSegmentIndexSelect> Segments { get; }
    }

    public partial interface IIfcProfileDef
    {
        IfcProfileTypeEnum ProfileType { get; }
        IfcLabel? ProfileName { get; }
    }

    public partial interface IIfcParameterizedProfileDef
    {
        IIfcAxis2Placement2D Position { get; }
    }

    public partial interface IIfcRectangleProfileDef
    {
        IfcPositiveLengthMeasure XDim { get; }
        IfcPositiveLengthMeasure YDim { get; }
    }

    public partial interface IIfcRoundedRectangleProfileDef
    {
        IfcPositiveLengthMeasure RoundingRadius { get; }
    }

    public partial interface IIfcRectangleHollowProfileDef
    {
        IfcPositiveLengthMeasure WallThickness { get; }
        IfcPositiveLengthMeasure? InnerFilletRadius { get; }
        IfcPositiveLengthMeasure? OuterFilletRadius { get; }
    }

    public partial interface IIfcCircleProfileDef
    {
        IfcPositiveLengthMeasure Radius { get; }
    }

    public partial interface IIfcCircleHollowProfileDef
    {
        IfcPositiveLengthMeasure WallThickness { get; }
    }

    public partial interface IIfcEllipseProfileDef
    {
        IfcPositiveLengthMeasure SemiAxis1 { get; }
        IfcPositiveLengthMeasure SemiAxis2 { get; }
    }

    public partial interface IIfcIShapeProfileDef
    {
        IfcPositiveLengthMeasure OverallWidth { get; }
        IfcPositiveLengthMeasure OverallDepth { get; }
        IfcPositiveLengthMeasure WebThickness { get; }
        IfcPositiveLengthMeasure FlangeThickness { get; }
        IfcPositiveLengthMeasure? FilletRadius { get; }
        IfcPositiveLengthMeasure? FlangeEdgeRadius { get; }
        IfcPlaneAngleMeasure? FlangeSlope { get; }
    }

    public partial interface IIfcAsymmetricIShapeProfileDef
    {
        IfcPositiveLengthMeasure BottomFlangeWidth { get; }
        IfcPositiveLengthMeasure OverallDepth { get; }
        IfcPositiveLengthMeasure WebThickness { get; }
        IfcPositiveLengthMeasure BottomFlangeThickness { get; }
        IfcPositiveLengthMeasure? BottomFlangeFilletRadius { get; }
        IfcPositiveLengthMeasure TopFlangeWidth { get; }
        IfcPositiveLengthMeasure? TopFlangeThickness { get; }
        IfcPositiveLengthMeasure? TopFlangeFilletRadius { get; }
        IfcPositiveLengthMeasure? BottomFlangeEdgeRadius { get; }
        IfcPlaneAngleMeasure? BottomFlangeSlope { get; }
        IfcPositiveLengthMeasure? TopFlangeEdgeRadius { get; }
        IfcPlaneAngleMeasure? TopFlangeSlope { get; }
    }

    public partial interface IIfcLShapeProfileDef
    {
        IfcPositiveLengthMeasure Depth { get; }
        IfcPositiveLengthMeasure? Width { get; }
        IfcPositiveLengthMeasure Thickness { get; }
        IfcPositiveLengthMeasure? FilletRadius { get; }
        IfcPositiveLengthMeasure? EdgeRadius { get; }
        IfcPlaneAngleMeasure? LegSlope { get; }
    }

    public partial interface IIfcTShapeProfileDef
    {
        IfcPositiveLengthMeasure Depth { get; }
        IfcPositiveLengthMeasure FlangeWidth { get; }
        IfcPositiveLengthMeasure WebThickness { get; }
        IfcPositiveLengthMeasure FlangeThickness { get; }
        IfcPositiveLengthMeasure? FilletRadius { get; }
        IfcPositiveLengthMeasure? FlangeEdgeRadius { get; }
        IfcPositiveLengthMeasure? WebEdgeRadius { get; }
        IfcPlaneAngleMeasure? WebSlope { get; }
        IfcPlaneAngleMeasure? FlangeSlope { get; }
    }

    public partial interface IIfcUShapeProfileDef
    {
        IfcPositiveLengthMeasure Depth { get; }
        IfcPositiveLengthMeasure FlangeWidth { get; }
        IfcPositiveLengthMeasure WebThickness { get; }
        IfcPositiveLengthMeasure FlangeThickness { get; }
        IfcPositiveLengthMeasure? FilletRadius { get; }
        IfcPositiveLengthMeasure? EdgeRadius { get; }
        IfcPlaneAngleMeasure? FlangeSlope { get; }
    }

    public partial interface IIfcCShapeProfileDef
    {
        IfcPositiveLengthMeasure Depth { get; }
        IfcPositiveLengthMeasure Width { get; }
        IfcPositiveLengthMeasure WallThickness { get; }
        IfcPositiveLengthMeasure Girth { get; }
        IfcPositiveLengthMeasure? InternalFilletRadius { get; }
    }

    public partial interface IIfcZShapeProfileDef
    {
        IfcPositiveLengthMeasure Depth { get; }
        IfcPositiveLengthMeasure FlangeWidth { get; }
        IfcPositiveLengthMeasure WebThickness { get; }
        IfcPositiveLengthMeasure FlangeThickness { get; }
        IfcPositiveLengthMeasure? FilletRadius { get; }
        IfcPositiveLengthMeasure? EdgeRadius { get; }
    }

    public partial interface IIfcArbitraryClosedProfileDef
    {
        IIfcCurve OuterCurve { get; }
    }

    public partial interface IIfcArbitraryProfileDefWithVoids
    {
        IItemSet<IIfcCurve> InnerCurves { get; }
    }

    public partial interface IIfcArbitraryOpenProfileDef
    {
        IIfcBoundedCurve Curve { get; }
    }

    public partial interface IIfcCenterLineProfileDef
    {
        IfcPositiveLengthMeasure Thickness { get; }
    }

    public partial interface IIfcCompositeProfileDef
    {
        IItemSet<IIfcProfileDef> Profiles { get; }
    }

    public partial interface IIfcDerivedProfileDef
    {
        IIfcProfileDef ParentProfile { get; }
        IIfcCartesianTransformationOperator2D Operator { get; }
    }

    public partial interface IIfcSweptAreaSolid
    {
        IIfcProfileDef SweptArea { get; }
        IIfcAxis2Placement3D Position { get; }
    }

    public partial interface IIfcExtrudedAreaSolid
    {
        IIfcDirection ExtrudedDirection { get; }
        IfcPositiveLengthMeasure Depth { get; }
    }

    public partial interface IIfcRevolvedAreaSolid
    {
        IIfcAxis1Placement Axis { get; }
        IfcPlaneAngleMeasure Angle { get; }
        IIfcLine AxisLine { get; }
    }

    public partial interface IIfcSweptDiskSolid
    {
        IIfcCurve Directrix { get; }
        IfcPositiveLengthMeasure Radius { get; }
        IfcPositiveLengthMeasure? InnerRadius { get; }
    }

    public partial interface IIfcManifoldSolidBrep
    {
        IIfcClosedShell Outer { get; }
    }

    public partial interface IIfcConnectedFaceSet
    {
        IItemSet<IIfcFace> CfsFaces { get; }
    }

    public partial interface IIfcFaceBasedSurfaceModel
    {
        IItemSet<IIfcConnectedFaceSet> FbsmFaces { get; }
    }

    public partial interface IIfcShellBasedSurfaceModel
    {
        IItemSet<IIfcShell> SbsmBoundary { get; }
    }

    public partial interface IIfcFace
    {
        IItemSet<IIfcFaceBound> Bounds { get; }
    }

    public partial interface IIfcFaceSurface
    {
        IIfcSurface FaceSurface { get; }
        /// <summary>
        /// Plain bool here; Xbim declares IfcBoolean, which converts implicitly to bool.
        /// </summary>
        bool SameSense { get; }
    }

    public partial interface IIfcFaceBound
    {
        IIfcLoop Bound { get; }
        /// <summary>
        /// Plain bool here; Xbim declares IfcBoolean, which converts implicitly to bool.
        /// </summary>
        bool Orientation { get; }
    }

    public partial interface IIfcPolyLoop
    {
        IItemSet<IIfcCartesianPoint> Polygon { get; }
    }

    public partial interface IIfcVertexPoint
    {
        IIfcPoint VertexGeometry { get; }
    }

    public partial interface IIfcCsgPrimitive3D
    {
        IIfcAxis2Placement3D Position { get; }
    }

    public partial interface IIfcBlock
    {
        IfcPositiveLengthMeasure XLength { get; }
        IfcPositiveLengthMeasure YLength { get; }
        IfcPositiveLengthMeasure ZLength { get; }
    }

    public partial interface IIfcRectangularPyramid
    {
        IfcPositiveLengthMeasure XLength { get; }
        IfcPositiveLengthMeasure YLength { get; }
        IfcPositiveLengthMeasure Height { get; }
    }

    public partial interface IIfcRightCircularCone
    {
        IfcPositiveLengthMeasure Height { get; }
        IfcPositiveLengthMeasure BottomRadius { get; }
    }

    public partial interface IIfcRightCircularCylinder
    {
        IfcPositiveLengthMeasure Height { get; }
        IfcPositiveLengthMeasure Radius { get; }
    }

    public partial interface IIfcSphere
    {
        IfcPositiveLengthMeasure Radius { get; }
    }

    public partial interface IIfcHalfSpaceSolid
    {
        IIfcSurface BaseSurface { get; }
        /// <summary>
        /// Plain bool here; Xbim declares IfcBoolean, which converts implicitly to bool.
        /// </summary>
        bool AgreementFlag { get; }
    }

    public partial interface IIfcBoxedHalfSpace
    {
        IIfcBoundingBox Enclosure { get; }
    }

    public partial interface IIfcPolygonalBoundedHalfSpace
    {
        IIfcAxis2Placement3D Position { get; }
        IIfcBoundedCurve PolygonalBoundary { get; }
    }

    public partial interface IIfcBooleanResult
    {
        IfcBooleanOperator Operator { get; }
        IIfcBooleanOperand FirstOperand { get; }
        IIfcBooleanOperand SecondOperand { get; }
    }

    public partial interface IIfcBoundingBox
    {
        IIfcCartesianPoint Corner { get; }
        IfcPositiveLengthMeasure XDim { get; }
        IfcPositiveLengthMeasure YDim { get; }
        IfcPositiveLengthMeasure ZDim { get; }
    }

    public partial interface IIfcElementarySurface
    {
        IIfcAxis2Placement3D Position { get; }
    }

    public partial interface IIfcSweptSurface
    {
        IIfcProfileDef SweptCurve { get; }
        IIfcAxis2Placement3D Position { get; }
    }

    public partial interface IIfcSurfaceOfLinearExtrusion
    {
        IIfcDirection ExtrudedDirection { get; }
        IfcLengthMeasure Depth { get; }
        IIfcVector ExtrusionAxis { get; }
    }

    public partial interface IIfcSurfaceOfRevolution
    {
        IIfcAxis1Placement AxisPosition { get; }
        IIfcLine AxisLine { get; }
    }

    public partial interface IIfcCurveBoundedPlane
    {
        IIfcPlane BasisSurface { get; }
        IIfcCurve OuterBoundary { get; }
        IItemSet<IIfcCurve> InnerBoundaries { get; }
    }

    public partial interface IIfcTessellatedFaceSet
    {
        IIfcCartesianPointList3D Coordinates { get; }
        bool? Closed { get; }
    }

    public partial interface IIfcTriangulatedFaceSet
    {
        IItemSet<IItemSet<IfcPositiveInteger>> CoordIndex { get; }
    }

    public partial interface IIfcPolygonalFaceSet
    {
        IItemSet<IIfcIndexedPolygonalFace> Faces { get; }
    }

    public partial interface IIfcIndexedPolygonalFace
    {
        IItemSet<IfcPositiveInteger> CoordIndex { get; }
    }

    public partial interface IIfcIndexedPolygonalFaceWithVoids
    {
        IItemSet<IItemSet<IfcPositiveInteger>> InnerCoordIndices { get; }
    }

    public partial interface IIfcGeometricSet
    {
        IItemSet<IIfcGeometricSetSelect> Elements { get; }
    }

    public partial interface IIfcRelAssociatesMaterial
    {
        IItemSet<IIfcDefinitionSelect> RelatedObjects { get; }
    }

    public enum IfcReinforcingBarSurfaceEnum { PLAIN, TEXTURED }
}
