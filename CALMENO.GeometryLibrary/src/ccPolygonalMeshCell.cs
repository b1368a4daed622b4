/*
 * A mesh cell bundles a result polygon, an outer polygon and an optional list of hole polygons.
 * The copy constructor behind Duplicate rebuilds each non-null member through its own Duplicate.
 * Translate moves all of them by one vector, and the bounding box comes from the result polygon
 * alone.
 */
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
	public class CcPolygonalMeshCell
	{
		public CcPolygonalMeshCell(CcPolygon polygon)
		{
			// The given polygon becomes the result as is, the outer polygon comes from its
			// Duplicate, and HolePolygons stays null.
			ResultPolygon = polygon;
			OuterPolygon = polygon.Duplicate() as CcPolygon;
		}

		public CcPolygonalMeshCell(CcPolygonalMeshCell cell)
		{
			if (cell.ResultPolygon != null)
			{
				ResultPolygon = cell.ResultPolygon.Duplicate() as CcPolygon;
			}

			if (cell.HolePolygons != null)
			{
				HolePolygons = new List<CcPolygon>();
				foreach (var hole in cell.HolePolygons)
				{
					HolePolygons.Add(hole.Duplicate() as CcPolygon);
				}
			}

			if (cell.OuterPolygon != null)
			{
				OuterPolygon = cell.OuterPolygon.Duplicate() as CcPolygon;
			}
		}

		public CcPolygon ResultPolygon 
		{ 
			get; 
			set; 
		}

		public List<CcPolygon> HolePolygons 
		{ 
			get; 
			set; 
		}

		public CcPolygon OuterPolygon 
		{ 
			get; 
			set; 
		}

		public CcBoundingBox BoundingBox
		{
			get
			{
				// With no result polygon the box is Unset, even when outer or hole polygons exist.
				if (ResultPolygon == null)
				{
					return CcBoundingBox.Unset;
				}

				return ResultPolygon.BoundingBox;
			}
		}

		public CcPolygonalMeshCell Duplicate()
		{
			return new CcPolygonalMeshCell(this);
		}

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
				foreach (var hole in HolePolygons)
				{
					hole.Translate(ref transVector);
				}
			}
		}
	}
}
