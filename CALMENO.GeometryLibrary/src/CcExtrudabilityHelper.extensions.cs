/*
 * Decides whether two surfaces of a solid, or two curves, can be joined by an extrusion, and
 * whether their edges already line up or need reordering. The surface overloads run a chain of
 * checks and return None at the first failure. The checks are: matching edge and hole counts with
 * no shared edge, the same number of fixed-geometry children, and then either the same mix of
 * curve kinds or, when a solid is given, straight lines for every solid curve outside both
 * surfaces. Pairs that pass become Direct when their normals and edge orientations agree, else
 * ReorderNeeded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static partial class CcExtrudabilityHelper
    {
        /// <summary>
        /// Callers that already chose surface2 through EdgesCountsMatch can pass false to skip
        /// repeating that check; the later orientation loop indexes both surfaces by the same edge
        /// positions, so it depends on counts having matched somewhere.
        /// </summary>
        public static CcExtrudability GetExtrudability(CcSolid solid, CcSurface surface1, CcSurface surface2, bool checkEdgesCountsMatch = true)
        {
            if (solid == null || surface1 == null || surface2 == null)
            {
                return CcExtrudability.None;
            }

            if (checkEdgesCountsMatch && !EdgesCountsMatch(surface1, surface2))
            {
                return CcExtrudability.None;
            }

            if (!CheckFixedGeometry(surface1, surface2))
            {
                return CcExtrudability.None;
            }

            // Only this solid-based overload inspects the curves joining the two surfaces; the
            // overload below compares curve kinds instead.
            if (!CheckTopologyBetweenSurfaces(solid, surface1, surface2))
            {
                return CcExtrudability.None;
            }

            if (CheckDirectExtrudability(surface1, surface2))
            {
                return CcExtrudability.Direct;
            }
            
            return CcExtrudability.ReorderNeeded;
        }

        /// <summary>
        /// Works without a solid and reports the first failed check in error, which stays null when
        /// the result is Direct or ReorderNeeded.
        /// </summary>
        public static CcExtrudability GetExtrudability(CcSurface surface1, CcSurface surface2, out string error)
        {
            error = null;

            if (surface1 == null || surface2 == null)
            {
                error = "First or second surface is null";
                return CcExtrudability.None;
            }

            if (!EdgesCountsMatch(surface1, surface2))
            {
                error = "Edge count between selected surfaces doesn't match or some edge is shared by both surfaces.";
                return CcExtrudability.None;
            }

            if (!EdgesTopologyMatch(surface1, surface2))
            {
                error = "Edge topology between selected surfaces doesn't match.";
                return CcExtrudability.None;
            }

            if (!CheckFixedGeometry(surface1, surface2))
            {
                error = "One of the selected surfaces has a fixed geometry.";
                return CcExtrudability.None;
            }

            if (CheckDirectExtrudability(surface1, surface2))
            {
                return CcExtrudability.Direct;
            }

            return CcExtrudability.ReorderNeeded;
        }

        /// <summary>
        /// A prism whose side edges are straight passes, while a solid where an arc or spline runs
        /// between the two faces fails. Contains works on set membership, so a curve counts as part
        /// of a surface only if that surface's set holds it.
        /// </summary>
        private static bool CheckTopologyBetweenSurfaces(CcSolid solid, CcSurface surface1, CcSurface surface2)
        {
            HashSet<CcSimpleCurve> lines = solid.SolidBrep.GetAllCurves();
            HashSet<CcSimpleCurve> linesSurface1 = surface1.SurfaceBrep.GetAllCurves();
            HashSet<CcSimpleCurve> linesSurface2 = surface2.SurfaceBrep.GetAllCurves();

            foreach (CcSimpleCurve line in lines)
            {
                if (!linesSurface1.Contains(line) && !linesSurface2.Contains(line) && !line.IsLine)
                {
                    return false;
                }
            }

            return true;
        }

        public static CcExtrudability GetExtrudability(CcSimpleCurve curve1, CcSimpleCurve curve2)
        {
            if (curve1 == null || curve2 == null)
            {
                return CcExtrudability.None;
            }

            if (CheckDirectExtrudability(curve1, curve2))
            {
                return CcExtrudability.Direct;
            }

            return CcExtrudability.ReorderNeeded;
        }

        /// <summary>
        /// Compares pairing start-to-start and end-to-end against start-to-end and end-to-start
        /// using summed squared distances. Example: curve1 (0,0,0)-(1,0,0) and curve2
        /// (0,0,5)-(1,0,5) give 25+25=50 against 26+26=52, so Direct. A tie also counts as Direct.
        /// </summary>
        private static bool CheckDirectExtrudability(CcSimpleCurve curve1, CcSimpleCurve curve2)
        {
            CcPoint3d s1 = curve1.VertexAtStart.Location;
            CcPoint3d e1 = curve1.VertexAtEnd.Location;

            CcPoint3d s2 = curve2.VertexAtStart.Location;
            CcPoint3d e2 = curve2.VertexAtEnd.Location;

            double distParallel = (s1 - s2).SquareLength + (e1 - e2).SquareLength;
            double distCross = (s1 - e2).SquareLength + (e1 - s2).SquareLength;

            return distParallel <= distCross;
        }

        /// <summary>
        /// Only the numbers of fixed-geometry children are compared, not which children they are;
        /// two surfaces with none each pass.
        /// </summary>
        private static bool CheckFixedGeometry(CcSurface surface1, CcSurface surface2)
        {
            return surface1.FixedGeometryChildren.Count == surface2.FixedGeometryChildren.Count;
        }

        /// <summary>
        /// Direct needs three things: normals less than a right angle minus the tolerance apart,
        /// every outer edge with the same orientation flag at the same index, and every hole pair
        /// passing the same test recursively.
        /// </summary>
        private static bool CheckDirectExtrudability(CcSurface surface1, CcSurface surface2)
        {
            double angle = CcVector3d.Angle(surface1.NormalAtCentroid, surface2.NormalAtCentroid);
            // Normals pointing the same way (angle 0) pass, while exactly opposite normals (angle
            // π) return false here.
            if (angle >= Math.PI / 2 - CcSettings.AngleTolerance)
            {
                return false;
            }

            // Iterates surface1's edge count and reads surface2's orientation list at the same
            // index, so surface2 needs at least as many entries.
            for (int i = 0; i < surface1.SurfaceBrep.OuterBoundary.Edges.Count; i++)
            {
                bool orientation1 = surface1.SurfaceBrep.OuterBoundary.EdgesOrientations[i];
                bool orientation2 = surface2.SurfaceBrep.OuterBoundary.EdgesOrientations[i];
                if (orientation1 != orientation2)
                {
                    return false;
                }
            }

            // Holes are paired by their position in HoleSurfaces. If only one surface has holes,
            // this block is skipped entirely.
            if (surface1.HasHoleSurfaces && surface2.HasHoleSurfaces)
            {
                for (int i = 0; i < surface1.HoleSurfaces.Count(); i++)
                {
                    CcSurface holeSurface1 = surface1.HoleSurfaces.ElementAt(i);
                    CcSurface holeSurface2 = surface2.HoleSurfaces.ElementAt(i);

                    if (!CheckDirectExtrudability(holeSurface1, holeSurface2))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Cheap size comparisons run first, and the hole histogram runs last. The outer curves,
        /// all curves and hole boundaries must match in number, and the two surfaces must share no
        /// curve at all.
        /// </summary>
        private static bool EdgesCountsMatch(CcSurface surface1, CcSurface surface2)
        {
            HashSet<CcSimpleCurve> allCurves1 = surface1.SurfaceBrep.GetAllCurves();
            HashSet<CcSimpleCurve> outerBoundaryCurves1 = surface1.SurfaceBrep.GetAllCurves(type: CcBoundaryType.OuterBoundary);
            // A null HoleBoundaries counts as zero holes, so it equals a surface whose hole list
            // is empty.
            int holesCount1 = surface1.SurfaceBrep.HoleBoundaries?.Count() ?? 0;

            HashSet<CcSimpleCurve> outerBoundaryCurves2 = surface2.SurfaceBrep.GetAllCurves(type: CcBoundaryType.OuterBoundary);
            if (outerBoundaryCurves1.Count != outerBoundaryCurves2.Count)
            {
                return false;
            }

            HashSet<CcSimpleCurve> allCurves2 = surface2.SurfaceBrep.GetAllCurves();
            if (allCurves1.Count != allCurves2.Count)
            {
                return false;
            }

            int holesCount2 = surface2.SurfaceBrep.HoleBoundaries?.Count() ?? 0;
            if (holesCount1 != holesCount2)
            {
                return false;
            }

            // Any curve present in both sets means the surfaces touch along an edge, which is
            // reported as a mismatch.
            if (allCurves1.Intersect(allCurves2).Count() != 0)
            {
                return false;
            }

            if (!HolesEdgesCountsMatch(surface1, surface2))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts curves per kind, testing line, then arc, then NURBS, so each curve lands in the
        /// first kind it matches. An empty input gives an empty dictionary.
        /// </summary>
        private static Dictionary<CcCurveType, int> SetupCurveTypes(IEnumerable<CcSimpleCurve> curves)
        {
            Dictionary<CcCurveType, int> curvesTypes = new Dictionary<CcCurveType, int>();
            foreach (CcSimpleCurve curve in curves)
            {
                if (curve.IsLine)
                {
                    if (!curvesTypes.ContainsKey(CcCurveType.Line)) { curvesTypes[CcCurveType.Line] = 0; }
                    curvesTypes[CcCurveType.Line]++;
                    continue;
                }

                if (curve.IsArc())
                {
                    if (!curvesTypes.ContainsKey(CcCurveType.CircularArc)) { curvesTypes[CcCurveType.CircularArc] = 0; }
                    curvesTypes[CcCurveType.CircularArc]++;
                    continue;
                }

                if (curve is CcNurbsCurve)
                {
                    if (!curvesTypes.ContainsKey(CcCurveType.NurbsCurve)) { curvesTypes[CcCurveType.NurbsCurve] = 0; }
                    curvesTypes[CcCurveType.NurbsCurve]++;
                    continue;
                }
                // A curve of any other kind makes the whole tally null, which EdgesTopologyMatch
                // treats as a mismatch.
                if (Debugger.IsAttached) Debugger.Break();
                return null;
            }

            return curvesTypes;
        }

        /// <summary>
        /// Equal key counts, plus every key of the first present in the second with the same value,
        /// means the two tallies are identical.
        /// </summary>
        private static bool EdgesTopologyMatch(Dictionary<CcCurveType, int> curvesTypes1, Dictionary<CcCurveType, int> curvesTypes2)
        {
            if (curvesTypes1 == null || curvesTypes2 == null) { return false; }
            if (curvesTypes1.Count != curvesTypes2.Count) { return false; }

            foreach (KeyValuePair<CcCurveType, int> curveType in curvesTypes1)
            {
                CcCurveType type = curveType.Key;
                int count = curveType.Value;

                if (!curvesTypes2.ContainsKey(type))
                {
                    return false;
                }

                if (curvesTypes2[type] != count)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares the outer boundary first, then all curves, so differences in hole curves
        /// surface in the second comparison. Example: a square with a square hole against a square
        /// with a circular hole match on four outer lines but differ once the hole curves are
        /// included.
        /// </summary>
        private static bool EdgesTopologyMatch(CcSurface surface1, CcSurface surface2)
        {
            HashSet<CcSimpleCurve> outerBoundaryCurves1 = surface1.SurfaceBrep.GetAllCurves(type: CcBoundaryType.OuterBoundary);
            HashSet<CcSimpleCurve> outerBoundaryCurves2 = surface2.SurfaceBrep.GetAllCurves(type: CcBoundaryType.OuterBoundary);

            Dictionary<CcCurveType, int> outerCurvesTypes1 = SetupCurveTypes(outerBoundaryCurves1);
            Dictionary<CcCurveType, int> outerCurvesTypes2 = SetupCurveTypes(outerBoundaryCurves2);
            if (!EdgesTopologyMatch(outerCurvesTypes1, outerCurvesTypes2))
            {
                return false;
            }

            // The set from GetAllCurves without a type is treated as including the hole curves,
            // since comparing it adds nothing beyond the outer check otherwise.
            HashSet<CcSimpleCurve> allCurves1 = surface1.SurfaceBrep.GetAllCurves();
            HashSet<CcSimpleCurve> allCurves2 = surface2.SurfaceBrep.GetAllCurves();

            Dictionary<CcCurveType, int> allCurvesTypes1 = SetupCurveTypes(allCurves1);
            Dictionary<CcCurveType, int> allCurvesTypes2 = SetupCurveTypes(allCurves2);
            if (!EdgesTopologyMatch(allCurvesTypes1, allCurvesTypes2))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a histogram of edge counts per hole for each surface, so hole order does not
        /// matter. Holes with 3, 4 and 4 edges give {3:1, 4:2}, which matches holes with 4, 3 and 4
        /// edges but not 3, 3 and 4.
        /// </summary>
        private static bool HolesEdgesCountsMatch(CcSurface surface1, CcSurface surface2)
        {
            Dictionary<int, int> holeEdgesCounts1 = new Dictionary<int, int>();
            Dictionary<int, int> holeEdgesCounts2 = new Dictionary<int, int>();

            if (surface1.HasHoleSurfaces)
            {
                foreach (CcSurface hole in surface1.HoleSurfaces)
                {
                    int edgesCount = hole.SurfaceBrep.OuterBoundary.Edges.Count;
                    if (holeEdgesCounts1.ContainsKey(edgesCount))
                    {
                        holeEdgesCounts1[edgesCount]++;
                        continue;
                    }

                    holeEdgesCounts1.Add(edgesCount, 1);
                }
            }

            if (surface2.HasHoleSurfaces)
            {
                foreach (CcSurface hole in surface2.HoleSurfaces)
                {
                    int edgesCount = hole.SurfaceBrep.OuterBoundary.Edges.Count;
                    if (holeEdgesCounts2.ContainsKey(edgesCount))
                    {
                        holeEdgesCounts2[edgesCount]++;
                        continue;
                    }

                    holeEdgesCounts2.Add(edgesCount, 1);
                }
            }

            // Different numbers of distinct edge counts already rule out equal histograms; the
            // loop after this checks each count and its frequency.
            if (holeEdgesCounts1.Count != holeEdgesCounts2.Count)
            {
                return false;
            }

            foreach (KeyValuePair<int, int> valuePair in holeEdgesCounts1)
            {
                if (!holeEdgesCounts2.ContainsKey(valuePair.Key))
                {
                    return false;
                }

                if (holeEdgesCounts1[valuePair.Key] != holeEdgesCounts2[valuePair.Key])
                {
                    return false;
                }
            }

            return true;
        }
    }
}
