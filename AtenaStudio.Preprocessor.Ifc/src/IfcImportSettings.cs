/*
 * Exposes global, mutable switches and defaults for the IFC import as static fields, read without
 * any instance, covering invalid solids, spheres, swept disk solids and unassigned element types.
 */
namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public static class IfcImportSettings
    {
        public static bool CreateSurfacesInsteadOfInvalidSolids = true;
        public static bool ImportGeometryIfNoElems = true;
        public static IfcSphereImportEnum SphereImport = IfcSphereImportEnum.Four;
        public static IfcSweptDiskSolidImportEnum SweptDiskSolidImport = IfcSweptDiskSolidImportEnum.AxesOnly;
        /// <summary>
        /// Minimum radius paired with the swept disk solid import mode above.
        /// </summary>
        public static double SweptDiskSolidImportMinRadius = 0.05d;
        public static bool TryToCollapseSurfacesOfInvalidSolids = true;
        public static bool RemoveUnassignedElementTypes = true;
    }
}
