/*
 * Builds solids, their boundary representations and bounding boxes from sets of surfaces. Brep and
 * solid creation both run the surfaces through a fresh CcSolidAnalyzer and return null if the
 * analysis fails or the resulting brep is not valid. CreateSolid then wraps the brep in the solid
 * type matching its brep type. Each params overload converts its array to a list and forwards it,
 * so a null array is passed on as null.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static class CcSolidCreator
    {
        #region  Methods

        public static CcSolidBrep CreateBrep(params CcSurface[] surfaces)
        {
            return CreateBrep(surfaces?.ToList());
        }

        public static CcSolidBrep CreateBrep(IEnumerable<CcSurface> surfaces)
        {
            CcSolidAnalyzer solidAnalyzer = new CcSolidAnalyzer();

            solidAnalyzer.AnalyzeSurfaces(surfaces);

            if (!solidAnalyzer.Succeeded) return null;

            CcSolidBrep brep = solidAnalyzer.CreateBrep();

            // An invalid brep breaks into the debugger before null is returned.
            if (!brep.IsValid)
            {
                Debugger.Break();
                return null;
            }

            return brep;
        }

        public static CcSolid CreateSolid(params CcSurface[] surfaces)
        {
            return CreateSolid(surfaces?.ToList());
        }

        public static CcSolid CreateSolid(IEnumerable<CcSurface> surfaces)
        {
            CcSolid result = null;
            CcSolidAnalyzer solidAnalyzer = new CcSolidAnalyzer();

            solidAnalyzer.AnalyzeSurfaces(surfaces);

            if (!solidAnalyzer.Succeeded) return null;

            CcSolidBrep brep = solidAnalyzer.CreateBrep();

            if (!brep.IsValid)
            {
                Debugger.Break();
                return null;
            }

            //---------------------------------------------------------------------------------

            switch (brep.SolidBrepType)
            {
                // Only General and Faceted breps produce a solid; any other type leaves result
                // null.
                case CcSolidBrepType.General:
                    result = CcGeneralBrepSolid.Create(brep);
                    break;

                case CcSolidBrepType.Faceted:
                    result = CcFacetedBrepSolid.Create(brep);
                    break;
            }

            return result;
        }

        public static CcBoundingBox CreateBoundingBox(params CcSurface[] outerSurfaces)
        {
            return CreateBoundingBox(outerSurfaces?.ToList());
        }

        /// <summary>
        /// Merges the boxes of all surfaces: the first valid box seeds the result and later ones
        /// are added with Update. Null or empty input gives Empty, and a single invalid surface box
        /// discards everything and returns Empty.
        /// </summary>
        public static CcBoundingBox CreateBoundingBox(IEnumerable<CcSurface> outerSurfaces)
        {
            if (outerSurfaces == null) return CcBoundingBox.Empty;

            CcBoundingBox resultBox = CcBoundingBox.Empty;

            foreach (CcSurface surface in outerSurfaces)
            {
                CcBoundingBox surfaceBox = surface.Brep.BoundingBox;

                if (surfaceBox.IsValid)
                {
                    if (resultBox.IsEmpty)
                    {
                        resultBox = surfaceBox;
                    }
                    else
                    {
                        resultBox.Update(surfaceBox);
                    }
                }
                else
                {
                    return CcBoundingBox.Empty;
                }
            }

            return resultBox;
        }

        #endregion
    }
}
