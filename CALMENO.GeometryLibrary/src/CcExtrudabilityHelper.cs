using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static partial class CcExtrudabilityHelper
    {
        /// <summary>
        /// looks for solid's second surface opposite to the input surface and returns the extrudability between those two surfaces
        /// </summary>
        /// <param name="solid"></param>
        /// <param name="surfaceId"></param>
        /// <returns></returns>
        public static CcExtrudability GetExtrudabilityBySurfaceId(CcSolid solid, int surfaceId)
        {
            // A surface id of 0 is treated like a missing argument, so it yields None rather than
            // Unknown.
            if (solid == null || surfaceId == 0) { return CcExtrudability.None; }

            IEnumerable<CcSurface> surfaces = solid.SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary).Where(s => s.Id == surfaceId);
            // Zero matches or a duplicated id both count as Unknown, since no single base surface
            // can be chosen.
            if (surfaces.Count() != 1) { return CcExtrudability.Unknown; }

            return GetExtrudabilityBySurface(solid, surfaces.First());
        }

        public static CcExtrudability GetExtrudabilityBySurfaceNumber(CcSolid solid, int surfaceNumber)
        {
            if (solid == null || surfaceNumber < 1) { return CcExtrudability.None; }

            List<CcSurface> surfaces = solid.SolidBrep.GetAllSurfaces(CcBoundaryType.OuterBoundary).ToList();
            // The surface number is 1-based, so number 3 reads index 2 of the outer-boundary
            // surface list.
            if (surfaces.Count() < surfaceNumber) { return CcExtrudability.Unknown; }

            return GetExtrudabilityBySurface(solid, surfaces[surfaceNumber - 1]);
        }

        public static CcExtrudability GetExtrudabilityBySurface(CcSolid solid, CcSurface surface)
        {
            if (solid == null || surface == null) { return CcExtrudability.None; }

            CcSurface oppositeSurface = GetOppositeSurface(solid, surface);
            if (oppositeSurface == null)
            {
                return CcExtrudability.None;
            }

            // GetOppositeSurface only returns a surface that already passed EdgesCountsMatch, so
            // the count check is skipped here.
            return GetExtrudability(solid, surface, oppositeSurface, false);  //we check only surfaces that have the same edges count, we don't need to do it twice
        }

        public static CcSurface GetOppositeSurface(CcSolid solid, CcSurface baseSurface)
        {
            if (solid == null || baseSurface == null) { return null; }

            HashSet<CcSurface> surfaces = solid.SolidBrep.GetAllSurfaces(CcBoundaryType.All);
            // Fewer than four surfaces cannot enclose a volume, so no opposite face is searched
            // for.
            if (surfaces.Count < 4) { return null; } //makes sure it's a 3D object

            List<CcSurface> options = new List<CcSurface>();
            foreach (CcSurface oppositeSurface in surfaces)
            {
                if (oppositeSurface != baseSurface && EdgesCountsMatch(baseSurface, oppositeSurface))
                {
                    options.Add(oppositeSurface);
                }
            }

            // The opposite face must be unique; a box where several faces share the base face's
            // edge counts gets no opposite at all.
            if (options.Count != 1) { return null; }  //no opposite or multiple options

            return options[0];
        }
    }
}
