/*
 * Holds the UV-space polygons of one NURBS mesh cell: one outer polygon plus optional lists of
 * hole and trim polygons. The copy constructor, which Duplicate calls, fills each list and the
 * outer polygon from the Duplicate results of the source's polygons, so a null list or outer
 * polygon on the source stays null on the copy.
 */
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    public class CcCompleteNurbsMeshCell
    {
        public CcCompleteNurbsMeshCell(CcPolygon outerPolygon_UV)
        {
            OuterPolygon_UV = outerPolygon_UV;
        }

        /// <summary>
        /// New lists are created, so adding or removing polygons on the copy does not change the
        /// source's lists.
        /// </summary>
        public CcCompleteNurbsMeshCell(CcCompleteNurbsMeshCell cell)
        {
            if (cell.HolePolygons_UV != null)
            {
                HolePolygons_UV = new List<CcPolygon>();
                foreach (CcPolygon poly in cell.HolePolygons_UV)
                {
                    HolePolygons_UV.Add(poly.Duplicate() as CcPolygon);
                }
            }
            if (cell.TrimPolygons_UV != null)
            {
                TrimPolygons_UV = new List<CcPolygon>();
                foreach (CcPolygon poly in cell.TrimPolygons_UV)
                {
                    TrimPolygons_UV.Add(poly.Duplicate() as CcPolygon);
                }
            }
            if (cell.OuterPolygon_UV != null)
            {
                OuterPolygon_UV = cell.OuterPolygon_UV.Duplicate() as CcPolygon;
            }
        }

        public List<CcPolygon> HolePolygons_UV { get; set; }

        public List<CcPolygon> TrimPolygons_UV { get; set; }

        public CcPolygon OuterPolygon_UV { get; set; }

        public CcCompleteNurbsMeshCell Duplicate()
        {
            return new CcCompleteNurbsMeshCell(this);
        }
    }
}
