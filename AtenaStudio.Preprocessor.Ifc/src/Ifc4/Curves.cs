/*
 * Converts an IFC indexed poly curve into a geometry-library curve. It reads a 2D or 3D point list
 * and transforms those points once, so every piece built afterwards is already placed. It then
 * picks the result type from the segment data. With no segments, two points give a line and more
 * give a polyline. Any arc segment produces a compound curve of arcs and lines. A single two-index
 * line gives one line, and anything else gives a polyline through the concatenated indices.
 * Segment indices are 1-based and are reduced by one before they index the points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;

namespace AtenaStudio.Preprocessor.Ifc.Import.Ifc4
{
    internal static class Curves
    {
        /// <summary>
        /// Returns null when the point list is neither 2D nor 3D. The matrix is applied to the
        /// points before any curve is built, so no curve needs a later transform.
        /// </summary>
        internal static CcCurve ToCcCurve(IIfcIndexedPolyCurve ifcIndexedPolyCurve, ref CcTMatrix tMatrix)
        {
            CcPointList ptList = null;
            if (ifcIndexedPolyCurve.Points is IIfcCartesianPointList2D)
            {
                ptList = (ifcIndexedPolyCurve.Points as IIfcCartesianPointList2D).ToCcPointList();
            }
            else if (ifcIndexedPolyCurve.Points is IIfcCartesianPointList3D)
            {
                ptList = (ifcIndexedPolyCurve.Points as IIfcCartesianPointList3D).ToCcPointList();
            }
            if (ptList == null)
                return null;
            // The identity check avoids a pass over every point that would leave them unchanged.
            if (!tMatrix.IsIdentity)
            {
                ptList.Transform(ref tMatrix);
            }

            Xbim.Common.IItemSet<IIfcSegmentIndexSelect> segments = null;
            if (ifcIndexedPolyCurve.Segments != null)
            {
                segments = ifcIndexedPolyCurve.Segments;
            }
            // Without segments, the points are joined in order: exactly two points become one line
            // curve, and any other count becomes a polyline curve.
            if (segments == null)
            {
                if (ptList.Count == 2)
                {
                    return CcLineCurve.Create(ptList[0], ptList[1]);
                }
                else
                {
                    CcPolyline polyline = new CcPolyline(ptList);
                    CcPolylineCurve polylineCurve = CcPolylineCurve.Create(polyline);
                    return polylineCurve;
                }
            }

            // A single arc anywhere switches the whole curve to the compound path, where straight
            // runs are split into separate line pieces.
            if (segments.OfType<IfcArcIndex>().Count() > 0)
            {
                // Wraps every point in a CcPoint once, so each arc and line below can take its
                // points by index.
                List<CcPoint> pts = new List<CcPoint>(ptList.Count);
                foreach (var item in ptList)
                {
                    pts.Add(new CcPoint(item));
                }
                List<CcSimpleCurve> curveList = new List<CcSimpleCurve>();
                foreach (var seg in segments)
                {
                    // Segment values are 1-based point indices. For example, an arc index (1,2,3)
                    // reads pts[0], pts[1] and pts[2].
                    var segValues = seg.Value as IList<IfcPositiveInteger>;
                    if (seg is IfcArcIndex)
                    {
                        CcPoint pt1 = pts[(int)segValues[0] - 1];
                        CcPoint pt2 = pts[(int)segValues[1] - 1];
                        CcPoint pt3 = pts[(int)segValues[2] - 1];
                        // The arc runs from the first to the third point, and the middle point's
                        // location gives the point it passes through.
                        CcCircularArcCurve arcCurve = CcCircularArcCurve.Create(pt1, pt2.Location, pt3);
                        curveList.Add(arcCurve);
                    }
                    else
                    {
                        for (int i = 1; i < segValues.Count; i++)
                        {
                            CcPoint pt1 = pts[(int)segValues[i - 1] - 1];
                            CcPoint pt2 = pts[(int)segValues[i] - 1];
                            CcLineCurve line = CcLineCurve.Create(pt1, pt2);

                            curveList.Add(line);
                        }
                    }
                }

                // The pieces are combined in segment order, so each piece starts where the
                // previous one ended when the indices chain that way.
                return CcCompoundCurveCreator.Create(curveList);
            }

            // A single line segment with exactly two indices gives one line; any other case is
            // built as a polyline below.
            if (segments.Count == 1 && (segments[0].Value as IList<IfcPositiveInteger>).Count == 2)
            {
                IIfcSegmentIndexSelect segment = segments[0];
                var values = segment.Value as IList<IfcPositiveInteger>;
                int n = (int)values[0] - 1;
                int n2 = (int)values[1] - 1;
                return CcLineCurve.Create(ptList[n], ptList[n2]);
            }
            else
            {
                // Joins the indices of all segments into one run and drops an index equal to the
                // one just before it, so shared endpoints appear once. For example, segments
                // (1,2,3) and (3,4) give indices 0,1,2,3. Only neighbouring repeats are removed,
                // so a closing index equal to the first one is kept.
                List<int> newIndicesList = new List<int>();
                foreach (var seg in segments)
                {
                    var values = seg.Value as IList<IfcPositiveInteger>;
                    foreach (var item in values)
                    {
                        int index = (int)item - 1;
                        if (newIndicesList.Count == 0 || (index != newIndicesList.Last<int>()))
                        {
                            newIndicesList.Add(index);
                        }
                    }
                }

                CcPolyline newPlList = new CcPolyline();
                foreach (var item in newIndicesList)
                {
                    newPlList.Add(ptList[item]);
                }
                return CcPolylineCurve.Create(newPlList);
            }
        }
    }
}
