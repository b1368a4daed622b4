/*
 * Turns the segment list of an IFC4 indexed poly curve into IndexedPolyCurveLineIndex and
 * IndexedPolyCurveArcIndex objects that hold zero-based point indices, keeping the segments in
 * their stored order.
 */
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using Xbim.Ifc4.GeometryResource;

namespace AtenaStudio.Preprocessor.Ifc.Import.Ifc4
{
    public static class IndexedPolyCurveStatic
    {
        public static List<IndexedPolyCurveIndex> GetIndices(Xbim.Ifc4.Interfaces.IIfcIndexedPolyCurve ifcIndexedPolyCurve)
        {
            var ifcIndexedPolyCurveTemp = ifcIndexedPolyCurve as Xbim.Ifc4.GeometryResource.IfcIndexedPolyCurve;
            // A curve without Segments yields null rather than an empty list, so callers must tell
            // "no segments" apart from "no recognised segments".
            if (ifcIndexedPolyCurveTemp.Segments == null)
                return null;

            List<IndexedPolyCurveIndex> indices = new List<IndexedPolyCurveIndex>();

            foreach (var segment in ifcIndexedPolyCurveTemp.Segments)
            {
                var seg = (segment.Value as System.Collections.Generic.IList<Xbim.Ifc4.MeasureResource.IfcPositiveInteger>);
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
                    // Only the first three entries of an arc segment are read, as its start,
                    // intermediate and end points; (3,4,5) becomes [2,3,4].
                    ipi.Indices = new List<int>() { (int)seg[0] - 1, (int)seg[1] - 1, (int)seg[2] - 1 };
                    indices.Add(ipi);
                }
            }

            return indices;
        }
    }
}
