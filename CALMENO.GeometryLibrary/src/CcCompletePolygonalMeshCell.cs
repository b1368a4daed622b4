/*
 * Holds a polygonal mesh cell as a result polygon, an outer polygon and optional hole polygons,
 * with copying, translation and a bounding box taken from the result polygon. The polygon
 * constructor keeps the given polygon as the result and stores its Duplicate result as the outer
 * polygon. The copy constructor, which Duplicate calls, fills each part that is set on the source
 * from the Duplicate results of the source's polygons.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace CALMENO.GeometryLibrary
{
    public class CcCompletePolygonalMeshCell
    {
        /// <summary>
        /// The polygon must not be null, because Duplicate is called on it.
        /// </summary>
        public CcCompletePolygonalMeshCell(CcPolygon polygon)
        {
            ResultPolygon = polygon;
            OuterPolygon = polygon.Duplicate() as CcPolygon;
        }

        public CcCompletePolygonalMeshCell(CcCompletePolygonalMeshCell cell)
        {
            if (cell.ResultPolygon != null)
            {
                ResultPolygon = cell.ResultPolygon.Duplicate() as CcPolygon;
            }
            if (cell.HolePolygons != null)
            {
                HolePolygons = new List<CcPolygon>();
                foreach (CcPolygon poly in cell.HolePolygons)
                {
                    HolePolygons.Add(poly.Duplicate() as CcPolygon);
                }
            }
            if (cell.OuterPolygon != null)
            {
                OuterPolygon = cell.OuterPolygon.Duplicate() as CcPolygon;
            }
        }

        public CcPolygon ResultPolygon { get; set; }

        public List<CcPolygon> HolePolygons { get; set; }

        public CcPolygon OuterPolygon { get; set; }

        /// <summary>
        /// Unset when there is no result polygon; the outer and hole polygons do not count toward
        /// the box.
        /// </summary>
        public CcBoundingBox BoundingBox => ResultPolygon == null ? CcBoundingBox.Unset : ResultPolygon.BoundingBox;

        public CcCompletePolygonalMeshCell Duplicate()
        {
            return new CcCompletePolygonalMeshCell(this);
        }

        /// <summary>
        /// Moves the result, outer and hole polygons by the same vector so they stay aligned, and
        /// skips any part that is null.
        /// </summary>
        public void Translate(ref CcVector3d transVector)
        {
            if (ResultPolygon != null)
            {
                ResultPolygon.Translate(ref transVector);
            }
            if (OuterPolygon != null)
            {
                OuterPolygon.Translate(ref transVector);
            }
            if (HolePolygons != null)
            {
                foreach (CcPolygon poly in HolePolygons)
                {
                    poly.Translate(ref transVector);
                }
            }
        }
    }
}
