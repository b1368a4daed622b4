/*
 * Converts an xbim 4x4 transform into a CcTMatrix entry by entry. Only the translation offsets are
 * multiplied by IfcImportParams.LengthFactor.
 */
using AtenaStudio.Preprocessor.Ifc.Import;
using CALMENO.GeometryLibrary;
using Xbim.Common.Geometry;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    internal static class XbimMatrix3DExtensions
    {
        internal static CcTMatrix ToCcTMatrix(this XbimMatrix3D xbimMatrix3D)
        {
            return new CcTMatrix(
                xbimMatrix3D.M11, xbimMatrix3D.M12, xbimMatrix3D.M13, xbimMatrix3D.M14,
                xbimMatrix3D.M21, xbimMatrix3D.M22, xbimMatrix3D.M23, xbimMatrix3D.M24,
                xbimMatrix3D.M31, xbimMatrix3D.M32, xbimMatrix3D.M33, xbimMatrix3D.M34,
                xbimMatrix3D.OffsetX * IfcImportParams.LengthFactor, 
                xbimMatrix3D.OffsetY * IfcImportParams.LengthFactor, 
                xbimMatrix3D.OffsetZ * IfcImportParams.LengthFactor, 
                xbimMatrix3D.M44);

        }

    }
}
