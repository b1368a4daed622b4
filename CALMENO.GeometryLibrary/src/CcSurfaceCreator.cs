/*
 * Turns simple curves into a boundary representation and then into a concrete surface object, and
 * merges the bounding boxes of curves. CreateBrep and Create run the same sequence: a new
 * CcSurfaceAnalyzer analyzes the curves, and only if it succeeded is a brep built and checked for
 * validity before use. Create then picks the surface class from the brep's type. The params
 * overloads copy the array into a list and forward to the enumerable overloads. Each call uses its
 * own analyzer, so no state is shared between calls.
 */
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static class CcSurfaceCreator
    {
        /// <summary>
        /// Create a brep only for a simple closed curves.
        /// </summary>
        /// <param name="curves"></param>
        /// <returns></returns>
        public static CcSurfaceBrep CreateBrep(params CcSimpleCurve[] curves)
        {
            // A null array stays null through the ?. operator, so the enumerable overload receives
            // null, not an empty list.
            return CreateBrep(curves?.ToList());
        }

        /// <summary>
        /// Create a brep only for a simple closed curves.
        /// </summary>
        /// <param name="curves"></param>
        /// <returns></returns>
        public static CcSurfaceBrep CreateBrep(IEnumerable<CcSimpleCurve> curves)
        {
            // A fresh analyzer is used per call, and CreateBrep is only called after AnalyzeCurves
            // has run and Succeeded is true.
            CcSurfaceAnalyzer lAnalyzer = new CcSurfaceAnalyzer();
            lAnalyzer.AnalyzeCurves(curves);
            if (lAnalyzer.Succeeded)
            {
                CcSurfaceBrep lBrep = lAnalyzer.CreateBrep();
                if (lBrep.IsValid)
                {
                    return lBrep;
                }
                else
                {
                    // An invalid brep breaks into an attached debugger so it can be inspected,
                    // then null is returned; without a debugger the caller only gets null.
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                    return null;
                }
            }
            else
            {
                // A failed analysis also yields null, so the return value alone does not tell an
                // analysis failure from an invalid brep.
                return null;
            }
        }

        public static CcSurface Create(params CcSimpleCurve[] curves)
        {
            return Create(curves?.ToList());
        }

        public static CcSurface Create(IEnumerable<CcSimpleCurve> curves)
        {
            // The message log is initialized only when logging is active.
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, nameof(Create), null);
            }
            CcSurface lSurface = null;
            CcSurfaceAnalyzer lAnalyzer = new CcSurfaceAnalyzer();
            lAnalyzer.AnalyzeCurves(curves);
            // If analysis fails, lSurface stays null and that null is returned at the end.
            if (lAnalyzer.Succeeded)
            {
                CcSurfaceBrep lBrep = lAnalyzer.CreateBrep();
                if (lBrep.IsValid)
                {
                    // Each brep type maps to one surface class, and the three conic types all
                    // produce a ruled surface. Circle and Ellipse return at once, while the others
                    // assign lSurface and reach the final return, which has the same effect. A
                    // type not listed here leaves lSurface null.
                    switch (lBrep.SurfaceBrepType)
                    {
                        case CcSurfaceBrepType.Circle:
                            return CcCircularSurface.Create(lBrep);
                        case CcSurfaceBrepType.Conic0v2:
                        case CcSurfaceBrepType.Conic1v0:
                        case CcSurfaceBrepType.Conic2v1:
                            lSurface = CcRuledSurface.Create(lBrep);
                            break;
                        case CcSurfaceBrepType.Ellipse:
                            return CcEllipticSurface.Create(lBrep);
                        case CcSurfaceBrepType.Nurbs:
                            lSurface = CcNurbsSurface.Create(lBrep);
                            break;
                        case CcSurfaceBrepType.Planar:
                            lSurface = CcPlanarSurface.Create(lBrep);
                            break;
                        case CcSurfaceBrepType.Polygon:
                            lSurface = CcPolygonalSurface.Create(lBrep);
                            break;
                        case CcSurfaceBrepType.Ruled01:
                            if (lBrep.SurfaceBrepType == CcSurfaceBrepType.Planar)
                            {
                                lSurface = CcPlanarSurface.Create(lBrep);
                            }
                            else
                            {
                                lSurface = CcRuledSurface.Create(lBrep);
                            }
                            break;
                        case CcSurfaceBrepType.Ruled02:
                        case CcSurfaceBrepType.Ruled12:
                        case CcSurfaceBrepType.Ruled13:
                            lSurface = CcRuledSurface.Create(lBrep);
                            break;
                    }
                }
                else
                {
                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        System.Diagnostics.Debugger.Break();
                    }
                    return null;
                }
            }
            return lSurface;
        }

        /// <summary>
        /// Create a bounding box of the outer curves.
        /// </summary>
        /// <param name="outerCurves">Outer curves.</param>
        /// <returns>Bounding box.</returns>
        public static CcBoundingBox CreateBoundingBox(params CcCurve[] outerCurves)
        {
            return CreateBoundingBox(outerCurves?.ToList());
        }

        /// <summary>
        /// Create a bounding box of the outer curves.
        /// </summary>
        /// <param name="outerCurves">Outer curves.</param>
        /// <returns>Bounding box.</returns>
        public static CcBoundingBox CreateBoundingBox(IEnumerable<CcCurve> outerCurves)
        {
            // A null sequence yields the empty box instead of throwing.
            if(outerCurves == null)
            {
                return CcBoundingBox.Empty;
            }

            CcBoundingBox lBoundingBox = CcBoundingBox.Empty;

            foreach (CcCurve lCurve in outerCurves)
            {
                CcBoundingBox bbox = lCurve.Brep.BoundingBox;
                // A single invalid curve box discards everything merged so far. For example, with
                // three curves whose second box is invalid, Empty is returned even though the
                // first box was already taken.
                if (bbox.IsValid)
                {
                    // The first valid box seeds the result. Each later box is merged in through
                    // Update, so the result covers every curve.
                    if (lBoundingBox.IsEmpty)
                    {
                        lBoundingBox = bbox;
                    }
                    else
                    {
                        lBoundingBox.Update(bbox);
                    }
                }
                else
                {
                    return CcBoundingBox.Empty;
                }
            }

            // An empty sequence never enters the loop and returns Empty.
            return lBoundingBox;
        }
    }
}
