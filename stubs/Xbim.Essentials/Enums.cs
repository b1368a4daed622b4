// Stands in for Xbim Essentials 6: IFC4 enumerations (Xbim.Ifc4.Interfaces) the IFC importer reads.
namespace Xbim.Ifc4.Interfaces
{
    public enum IfcBeamTypeEnum { BEAM, JOIST, HOLLOWCORE, LINTEL, SPANDREL, T_BEAM, USERDEFINED, NOTDEFINED }
    public enum IfcColumnTypeEnum { COLUMN, PILASTER, USERDEFINED, NOTDEFINED }
    public enum IfcWallTypeEnum { MOVABLE, PARAPET, PARTITIONING, PLUMBINGWALL, SHEAR, SOLIDWALL, STANDARD, POLYGONAL, ELEMENTEDWALL, USERDEFINED, NOTDEFINED }
    public enum IfcSlabTypeEnum { FLOOR, ROOF, LANDING, BASESLAB, USERDEFINED, NOTDEFINED }
    public enum IfcBuildingElementProxyTypeEnum { COMPLEX, ELEMENT, PARTIAL, PROVISIONFORVOID, PROVISIONFORSPACE, USERDEFINED, NOTDEFINED }
    public enum IfcReinforcingBarTypeEnum { ANCHORING, EDGE, LIGATURE, MAIN, PUNCHING, RING, SHEAR, STUD, USERDEFINED, NOTDEFINED }
    public enum IfcOpeningElementTypeEnum { OPENING, RECESS, USERDEFINED, NOTDEFINED }
    public enum IfcProfileTypeEnum { CURVE, AREA }
    public enum IfcBooleanOperator { UNION, INTERSECTION, DIFFERENCE }
}
