/*
 * Turns an IFC bounding box, given as one corner and three extents, into a min/max box in the
 * library's length units.
 */
using CALMENO.GeometryLibrary;
using Xbim.Ifc4.Interfaces;

namespace AtenaStudio.Preprocessor.Ifc.Import
{    
    internal static class XbimBoundingBoxExtensions
    {
        /// <summary>
        /// Provides conversion from IIfcBoundingBox to CcBoundingBox
        /// </summary>
        /// <param name="ifcBoundingBox">IIfcBoundingBox to convert.</param>
        /// <returns>A CcBoundingBox corresponding to source IIfcBoundingBox.</returns>
        internal static CcBoundingBox ToCcBoundingBox(this IIfcBoundingBox ifcBoundingBox)
        {
            // A null box yields CcBoundingBox.Unset rather than null.
            if (ifcBoundingBox == null)
                return CcBoundingBox.Unset;

            CcPoint3d cornerMin = ifcBoundingBox.Corner.ToCcPoint3d();
            // Extents are multiplied by IfcImportParams.LengthFactor before being added to the
            // converted corner; with XDim 2000 and a factor of 0.001, max X is min X plus 2.
            CcPoint3d cornerMax = new CcPoint3d(cornerMin.X + ifcBoundingBox.XDim * IfcImportParams.LengthFactor,
                                                cornerMin.Y + ifcBoundingBox.YDim * IfcImportParams.LengthFactor,
                                                cornerMin.Z + ifcBoundingBox.ZDim * IfcImportParams.LengthFactor);
            CcBoundingBox ret = new CcBoundingBox(cornerMin, cornerMax);

            return ret;
        }
    }
}
