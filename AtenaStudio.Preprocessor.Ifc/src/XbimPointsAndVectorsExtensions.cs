/*
 * Converts xbim IFC geometry interfaces (directions, Cartesian points, point lists, poly loops,
 * vectors and vertex points) into the CALMENO geometry types used by the import. Coordinates that
 * are lengths are multiplied by IfcImportParams.LengthFactor, while direction components are
 * copied unscaled. Two-dimensional inputs get z = 0. Polygons and polylines are built from the
 * point-list conversions, so scaling happens there and only once.
 */
using AtenaStudio.Preprocessor.Ifc.Import;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using Xbim.Common.Geometry;
using Xbim.Ifc4.Interfaces;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    internal static class XbimPointsAndVectorsExtensions
    {
        // IIfcDirection
        internal static CcVector3d ToCcVector3d(this IIfcDirection ifcDirection)
        {
            // A direction is unitless, so no length factor is applied; a 2D direction (Dim 2) gets
            // z = 0 instead of reading Z.
            double z = ifcDirection.Dim == 3 ? ifcDirection.Z : 0;
            return new CcVector3d(ifcDirection.X, ifcDirection.Y, z);
        }

        // IIfcCartesianPoint
        internal static CcPoint ToCcPoint(this IIfcCartesianPoint ifcPoint)
        {
            // Only the Z read is guarded by Dim; with a factor of 0.001, the 2D point (3, 4)
            // becomes (0.003, 0.004, 0).
            double z = ifcPoint.Dim == 3 ? ifcPoint.Z * IfcImportParams.LengthFactor : 0;
            return new CcPoint(new CcPoint3d(ifcPoint.X * IfcImportParams.LengthFactor, ifcPoint.Y * IfcImportParams.LengthFactor, z));
        }
        internal static CcPoint3d ToCcPoint3d(this IIfcCartesianPoint ifcPoint)
        {
            double z = ifcPoint.Dim == 3 ? ifcPoint.Z * IfcImportParams.LengthFactor : 0;
            return new CcPoint3d(ifcPoint.X * IfcImportParams.LengthFactor, ifcPoint.Y * IfcImportParams.LengthFactor, z);
        }
        /// <summary>
        /// Treats the point as a position vector from the origin and scales it like a point, unlike
        /// the unscaled IIfcDirection overload.
        /// </summary>
        internal static CcVector3d ToCcVector3d(this IIfcCartesianPoint ifcPoint)
        {
            double z = ifcPoint.Dim == 3 ? ifcPoint.Z * IfcImportParams.LengthFactor : 0;
            return new CcVector3d(ifcPoint.X * IfcImportParams.LengthFactor, ifcPoint.Y * IfcImportParams.LengthFactor, z);
        }

        // IIfcCartesianPointList2D
        internal static CcPolygon ToCcPolygon(this IIfcCartesianPointList2D ifcList)
        {
            // The scaled points and the same false flag are also passed by the 3D list and poly
            // loop overloads.
            return new CcPolygon(ToCcPointList(ifcList), false);
        }

        internal static CcPolyline ToCcPolyline(this IIfcCartesianPointList2D ifcList)
        {
            return new CcPolyline(ToCcPointList(ifcList));
        }

        internal static CcPointList ToCcPointList(this IIfcCartesianPointList2D ifcList)
        {
            CcPointList ccList = new CcPointList();
            foreach (var item in ifcList.CoordList)
            {
                // Each coordinate entry is read by index; only x and y are scaled, and z is fixed
                // at 0.
                ccList.Add(new CcPoint3d(item[0] * IfcImportParams.LengthFactor, item[1] * IfcImportParams.LengthFactor, 0));
            }
            return ccList;
        }

        // IIfcCartesianPointList3D
        internal static CcPolygon ToCcPolygon(this IIfcCartesianPointList3D ifcList)
        {
            return new CcPolygon(ToCcPointList(ifcList), false);
        }

        internal static CcPolyline ToCcPolyline(this IIfcCartesianPointList3D ifcList)
        {
            return new CcPolyline(ToCcPointList(ifcList));
        }

        internal static CcPointList ToCcPointList(this IIfcCartesianPointList3D ifcList)
        {
            CcPointList ccList = new CcPointList();
            foreach (var item in ifcList.CoordList)
            {
                // All three indexed components are scaled by the length factor.
                ccList.Add(new CcPoint3d(item[0] * IfcImportParams.LengthFactor, item[1] * IfcImportParams.LengthFactor, item[2] * IfcImportParams.LengthFactor));
            }
            return ccList;
        }

        // IIfcPolyLoop
        internal static CcPolygon ToCcPolygon(this IIfcPolyLoop ifcPolyLoop)
        {
            return new CcPolygon(ToCcPointList(ifcPolyLoop), false);
        }

        /// <summary>
        /// Each vertex goes through ToCcPoint(IIfcCartesianPoint), so the scaling and the 2D z = 0
        /// rule come from there; an empty Polygon gives an empty list.
        /// </summary>
        internal static IEnumerable<CcPoint> ToCcPointList(this IIfcPolyLoop ifcPolyLoop)
        {
            List<CcPoint> ccPoints = new List<CcPoint>();
            foreach (var ifcPoint in ifcPolyLoop.Polygon)
            {
                ccPoints.Add(ifcPoint.ToCcPoint());
            }
            return ccPoints;
        }

        // IIfcVector
        internal static CcVector3d ToCcVector3d(this IIfcVector ifcVector)
        {
            // Orientation is a direction, so its components are read unscaled; a 2D vector takes z
            // = 0.
            double z = ifcVector.Dim == 3 ? ifcVector.Orientation.Z : 0;
            CcVector3d ccOrientation = new CcVector3d(ifcVector.Orientation.X, ifcVector.Orientation.Y, z);
            // The orientation is normalised first, so Magnitude alone sets the length, which is
            // then scaled: orientation (3, 4, 0) with magnitude 2 and factor 1 gives (1.2, 1.6,
            // 0).
            return ccOrientation.ToUnitVector() * ifcVector.Magnitude * IfcImportParams.LengthFactor;
        }

        // IIfcVertexPoint
        internal static CcPoint ToCcPoint(this IIfcVertexPoint ifcVertexPoint)
        {
            // Only a Cartesian point geometry is converted; any other VertexGeometry yields null,
            // which callers have to check for.
            if (ifcVertexPoint.VertexGeometry is IIfcCartesianPoint ifcPoint)
            {
                double z = ifcPoint.Dim == 3 ? ifcPoint.Z * IfcImportParams.LengthFactor : 0;
                return new CcPoint(new CcPoint3d(ifcPoint.X * IfcImportParams.LengthFactor, ifcPoint.Y * IfcImportParams.LengthFactor, z));
            }
            return null;
        }
        internal static CcPoint3d ToCcPoint3d(this IIfcVertexPoint ifcVertexPoint)
        {
            if (ifcVertexPoint.VertexGeometry is IIfcCartesianPoint ifcPoint)
            {
                double z = ifcPoint.Dim == 3 ? ifcPoint.Z * IfcImportParams.LengthFactor : 0;
                return new CcPoint3d(ifcPoint.X * IfcImportParams.LengthFactor, ifcPoint.Y * IfcImportParams.LengthFactor, z);
            }
            // This variant marks a non-Cartesian vertex with CcPoint3d.Unset rather than null.
            return CcPoint3d.Unset;
        }

        // XbimVector3D
        internal static CcVector3d ToCcVector3d(this XbimVector3D vec)
        {
            // Components are copied one by one with no length factor applied, unlike the IFC point
            // conversions.
            return new CcVector3d(vec.X, vec.Y, vec.Z);
        }

    }
}
