/*
 * Declares option enums for IFC import: how a sphere is split into surface patches, how swept disk
 * solids are handled, and the segment kind of an indexed poly curve. Display names on the sphere
 * options supply readable labels.
 */
namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public enum IfcSphereImportEnum
    {
        [System.ComponentModel.DataAnnotations.Display(Name = "Two surfaces (1 north and 1 south)")]
        Two,
        [System.ComponentModel.DataAnnotations.Display(Name = "Four surfaces (2 north and 2 south)")]
        Four,
        [System.ComponentModel.DataAnnotations.Display(Name = "Four vertical surfaces (lunes)")]
        FourVertical,
        [System.ComponentModel.DataAnnotations.Display(Name = "Eight surfaces (4 north and 4 south)")]
        Eight
    }

    public enum IfcSweptDiskSolidImportEnum
    {
        AxesOnly,
        AxesAndSolids,
        ByRadius,
        SolidsOnly
    }

    public enum IndexedPolyCurveIndexType
    {
        Arc,
        Line
    }
}
