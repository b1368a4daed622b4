using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// A class representing the hierarchical model to support 
    /// the results of a surface intersection operation where the result is a surface.
    /// </summary>
    public class CcSurfaceIntersection_Surface : CcSurfaceIntersection
    {
        /// <summary>
        /// The boundary intersections are kept as the given enumerable, with no copy taken, so a
        /// lazy sequence is evaluated again on every read.
        /// </summary>
        public CcSurfaceIntersection_Surface(CcSurface intersectedSurface,
                                             IEnumerable<CcCurveIntersection_Point> boundaryIntersections,
                                             CcSurface resultSurface) 
            : base(intersectedSurface)
        {
            IntersectedBoundaryIntersections = boundaryIntersections;
            ResultSurface = resultSurface;
        }

        /// <summary>
        /// Collection of boundary-curve point intersections that the intersected surface 
        /// has with other element.
        /// </summary>
        public IEnumerable<CcCurveIntersection_Point> IntersectedBoundaryIntersections { get; private set; }

        /// <summary>
        /// Represents a surface resulting as intersection between a certain surface and an element.
        /// </summary>
        public CcSurface ResultSurface { get; private set; }
    }

    /// <summary>
    /// A class representing the hierarchical model to support 
    /// the results of a surface-curve intersection operation where 
    /// the result of the intersection is a subcurve of the surface boundary.
    /// </summary>
    public class CcSurfaceIntersection_Curve : CcSurfaceIntersection
    {
        /// <summary>
        /// Used when the resulting curve runs between two points where it crosses the surface
        /// boundary.
        /// </summary>
        public CcSurfaceIntersection_Curve(CcSurface intersectedSurface,
                                           CcCurveIntersection_Point firstBoundaryIntersection,
                                           CcCurveIntersection_Point secondBoundaryIntersection,
                                           CcCurveIntersection_Curve resultCurveIntersection)
            : base(intersectedSurface)
        {
            FirstBoundaryIntersection = firstBoundaryIntersection;
            SecondBoundaryIntersection = secondBoundaryIntersection;
            ResultCurveIntersection = resultCurveIntersection;
        }

        /// <summary>
        /// Used when no boundary crossings are known, for instance when the whole curve lies on the
        /// surface.
        /// </summary>
        public CcSurfaceIntersection_Curve(CcSurface intersectedSurface,
                                           CcCurveIntersection_Curve resultCurveIntersection)
            : base(intersectedSurface)
        {
            ResultCurveIntersection = resultCurveIntersection;

            // Null marks that there are no boundary crossings, so readers must check both
            // properties before using them.
            FirstBoundaryIntersection = null;
            SecondBoundaryIntersection = null;
        }

        /// <summary>
        /// First boundary-curve point intersection that the intersected surface 
        /// is in with the intersecting curve when the intersection is a subcurve.
        /// </summary>
        public CcCurveIntersection_Point FirstBoundaryIntersection { get; private set; }

        /// <summary>
        /// Second boundary-curve point intersection that the intersected surface 
        /// is in with the intersecting curve when the intersection is a subcurve.
        /// </summary>
        public CcCurveIntersection_Point SecondBoundaryIntersection { get; private set; }

        /// <summary>
        /// Represents a curve resulting as intersection between a certain surface and a certain curve.
        /// </summary>
        public CcCurveIntersection_Curve ResultCurveIntersection { get; private set; }
    }

    /// <summary>
    /// A class representing the hierarchical model to support 
    /// the results of a surface-point intersection operation.
    /// </summary>
    public class CcSurfaceIntersection_Point : CcSurfaceIntersection
    {
        /// <summary>
        /// Holds a single point result together with the surface it was tested against.
        /// </summary>
        public CcSurfaceIntersection_Point(CcSurface intersectedSurface, CcPoint3d resultIntersection) 
            : base(intersectedSurface)
        {
            ResultIntersection = resultIntersection;
        }

        /// <summary>
        /// Represents a point resulting as intersection between a certain surface and an element.
        /// </summary>
        public CcPoint3d ResultIntersection { get; private set; }
    }
}
