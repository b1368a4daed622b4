/*
 * Tests whether a solid is beam-like from its outer-boundary faces: no face may have holes, and at
 * least two must be quads with exactly four line edges.
 */
using System.Linq;

namespace CALMENO.GeometryLibrary
{
	public static class CcBeamTopologyExplorer
	{
		public static bool IsBeam(this CcSolid solid)
		{
			if (solid.SolidBrep.OuterBoundary.Faces.Any(f => f.HasHoleSurfaces))
			{
				return false;
			}
			var candidate_surfaces = solid.SolidBrep.OuterBoundary.Faces.Where(f => f.SurfaceBrep.OuterBoundary.Edges.Count(e => e.CurveType == CcCurveType.Line) == 4 && f.IsQuad).ToList();
			if (candidate_surfaces.Count() < 2)
			{
				return false;
			}
			if (candidate_surfaces.Count() == 2)
			{
				var edges1 = candidate_surfaces[0].SurfaceBrep.GetAllCurves( CcBoundaryType.OuterBoundary).ToList();
				var edges2 = candidate_surfaces[1].SurfaceBrep.GetAllCurves(CcBoundaryType.OuterBoundary).ToList();
				
				// With exactly two candidates, any shared outer-boundary curve rejects the solid;
				// three or more candidates pass without this check.
				if (edges1.Intersect(edges2).Count() != 0 )
				{
					return false;
				}
			}
			return true;
		}
	}
}
