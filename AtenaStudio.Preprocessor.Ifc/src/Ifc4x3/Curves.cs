/*
 * Builds geometry-library curves from IFC indexed poly curves. ToCcCurve converts the 2D or 3D
 * point list and applies the caller's transformation. It then picks a representation: a line or
 * polyline when segments are absent, a compound curve of arcs and lines when any arc segment
 * exists, otherwise a single line or a polyline over the flattened indices. IndexedPolyCurveStatic
 * separately turns an IFC4x3 curve's segments into zero-based line and arc index objects.
 */
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4x3.GeometryResource;

namespace AtenaStudio.Preprocessor.Ifc.Import.Ifc4x3
{
    /// <summary>
    /// Staticka klasa za rad sa linijom ili poligonskom linijom
    /// </summary>
    internal static class Curves
    {
        /// <summary>
        /// Konverzija IfcCurve entiteta u CcCurve objekta
        /// </summary>
        internal static CcCurve ToCcCurve(IIfcIndexedPolyCurve ifcIndexedPolyCurve, ref CcTMatrix tMatrix)
        {
            IndexedPolyCurve iPolyCurve = new IndexedPolyCurve(ifcIndexedPolyCurve);

            CcPointList pointList = null;

            // define points
            if (ifcIndexedPolyCurve.Points is IIfcCartesianPointList2D)
                pointList = (ifcIndexedPolyCurve.Points as IIfcCartesianPointList2D).ToCcPointList();
            else if (ifcIndexedPolyCurve.Points is IIfcCartesianPointList3D)
                pointList = (ifcIndexedPolyCurve.Points as IIfcCartesianPointList3D).ToCcPointList();

            // Point lists of any type other than 2D or 3D Cartesian lists end here, and the caller
            // gets null instead of a curve.
            if (pointList == null)
                return null;

            // transform points
            if (!tMatrix.IsIdentity)
                pointList.Transform(ref tMatrix);

            var segments = ifcIndexedPolyCurve.Segments;
            // if no segments we simply connect points with lines
            if (segments == null)
            {
                // Without segments the points are joined in stored order: exactly two points give
                // a single line, and any other count gives a polyline through all of them.
                if (pointList.Count == 2)
                    return CcLineCurve.Create(pointList[0], pointList[1]);
                else
                    return CcPolylineCurve.Create(new CcPolyline(pointList));
            }

            // there are arcs, so we must generate compound curve
            int noArcs = segments.OfType<Xbim.Ifc4.GeometryResource.IfcArcIndex>().Count();
            // One arc is enough to switch the whole curve to the compound path, and then even pure
            // line segments are built as separate line curves.
            if (noArcs > 0)
            {
                // Each list point is wrapped in a CcPoint, and the arc and line branches below
                // index into this list with the zero-based form of the IFC indices.
                List<CcPoint> curvePoints = new List<CcPoint>(pointList.Count);
                foreach (var p in pointList)
                    curvePoints.Add(new CcPoint(p));

                List<CcSimpleCurve> simpleCurves = new List<CcSimpleCurve>();

                foreach (var s in segments)
                {
                    var ind = s.Value as System.Collections.Generic.IList<Xbim.Ifc4.MeasureResource.IfcPositiveInteger>;
                    if (s is Xbim.Ifc4.GeometryResource.IfcArcIndex)
                    {
                        // Arc indices are 1-based; the first and third points become the arc ends,
                        // and the second supplies only its location as the intermediate point.
                        var p1 = curvePoints[(int)ind[0] - 1];
                        var p2 = curvePoints[(int)ind[1] - 1];
                        var p3 = curvePoints[(int)ind[2] - 1];
                        var arc = CcCircularArcCurve.Create(p1, p2.Location, p3);
                        simpleCurves.Add(arc);
                    }
                    else
                    {
                        // A line segment of n indices yields n-1 line curves, so (1,2,3) gives one
                        // line from point 0 to 1 and one from 1 to 2.
                        for (int i = 1; i < ind.Count; i++)
                        {
                            var p1 = curvePoints[(int)ind[i - 1] - 1];
                            var p2 = curvePoints[(int)ind[i] - 1];
                            var line = CcLineCurve.Create(p1, p2);
                            simpleCurves.Add(line);
                        }
                    }
                }

                // The simple curves are handed over in segment order, arcs and lines interleaved
                // as they appear in the IFC data.
                return CcCompoundCurveCreator.Create(simpleCurves);
            }

            // there are no arcs
            // simplest line
            if (segments.Count == 1 && (segments[0].Value as System.Collections.Generic.IList<Xbim.Ifc4.MeasureResource.IfcPositiveInteger>).Count == 2)
            {
                // A single segment of two indices is treated as one line through them; longer
                // segments are grouped into a polyline below.
                var ind = (segments[0].Value as System.Collections.Generic.IList<Xbim.Ifc4.MeasureResource.IfcPositiveInteger>);
                int ind1 = (int)ind[0] - 1;
                int ind2 = (int)ind[1] - 1;
                return CcLineCurve.Create(pointList[ind1], pointList[ind2]);
            }

            // we simply grouping the points

            List<int> indVals = new List<int>();
            foreach (var s in segments)
            {
                var ind = s.Value as System.Collections.Generic.IList<Xbim.Ifc4.MeasureResource.IfcPositiveInteger>;
                foreach (var i in ind)
                {
                    int intVal = (int)i - 1;
                    // Consecutive equal indices are dropped because adjacent segments share their
                    // end point: segments (1,2,3) and (3,4) flatten to 0,1,2,3 rather than
                    // 0,1,2,2,3.
                    if (indVals.Count == 0 || intVal != indVals.Last())
                        indVals.Add(intVal);
                }
            }

            CcPolyline ccPolyline = new CcPolyline();
            foreach (var i in indVals)
                ccPolyline.Add(pointList[i]);

            return CcPolylineCurve.Create(ccPolyline);
        }
    }

    /// <summary>
    /// Does the same conversion as the IFC4 version, but the curve is cast to the IFC4x3 class, and
    /// IfcLineIndex and IfcArcIndex here are the IFC4x3 types.
    /// </summary>
    public static class IndexedPolyCurveStatic
    {
        public static List<IndexedPolyCurveIndex> GetIndices(Xbim.Ifc4.Interfaces.IIfcIndexedPolyCurve ifcIndexedPolyCurve)
        {
            var ifcIndexedPolyCurveTemp = ifcIndexedPolyCurve as Xbim.Ifc4x3.GeometryResource.IfcIndexedPolyCurve;
            // Null Segments gives a null result, not an empty list.
            if (ifcIndexedPolyCurveTemp.Segments == null)
                return null;

            List<IndexedPolyCurveIndex> indices = new List<IndexedPolyCurveIndex>();

            foreach (var segment in ifcIndexedPolyCurveTemp.Segments)
            {
                var seg = (segment.Value as System.Collections.Generic.IList<Xbim.Ifc4x3.MeasureResource.IfcPositiveInteger>);
                if (segment is IfcLineIndex)
                {
                    IndexedPolyCurveLineIndex ipi = new IndexedPolyCurveLineIndex();
                    foreach (var v in seg)
                        ipi.Indices.Add((int)v - 1);
                    indices.Add(ipi);
                }
                if (segment is IfcArcIndex)
                {
                    IndexedPolyCurveArcIndex ipi = new IndexedPolyCurveArcIndex();
                    // Only the first three entries are read, as the arc's start, intermediate and
                    // end points.
                    ipi.Indices = new List<int>() { (int)seg[0] - 1, (int)seg[1] - 1, (int)seg[2] - 1 };
                    indices.Add(ipi);
                }
            }

            return indices;
        }
    }

}
