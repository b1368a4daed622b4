/*
 * Splits and rebuilds model topology and reorients geometry so that paired surfaces and curves can
 * be extruded. It splits curves and surfaces at intersections or into equal parts, inserts the
 * pieces into their parent boundaries and solids, and moves links from each original onto its
 * pieces. New entities are registered in DataCenter.Instance collections with the CommandStamp,
 * and several methods save the original first when a stamp is given. Intersection splits run
 * CcGeometryOrganizer.Collapse with GeometryIsGoingToBeModified attached, then pass the merged
 * geometry to BrepConverter.ConvertAfterCollapsing. The extrudability pass gathers surface pairs
 * with GetExtrudableCandidates, walks them from FE mesh extrusion seeds and then from the least
 * shared surfaces, reorders edges with setSurfacesExtrudable and swaps interface sides.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using AtenaStudio.Common.Helpers;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
    /// <summary>
    /// Contains so-called topology modifying procedures.
    /// Topology modifying procedures use, change or create topological entities.
    /// </summary>
    /// <seealso cref="TopologyExplorer" />
    public static class TopologyModifier
    {

        #region boolean operations

        /// <summary>
        /// Subdivides a simple curve at given curve parameters.
        /// Returns the vertices of the resulting subcurves.
        /// </summary>
        private static HashSet<GmPoint> subdivideCurveAtT(GmSimpleCurve curve, IEnumerable<double> tParameters, CommandStamp stamp, out List<GmSimpleCurve> resultSubCurves)
        {
            // resultSubCurves receives the pieces in order from the curve start. points is a set,
            // so a cut point shared by two neighbouring pieces is stored once.
            resultSubCurves = new List<GmSimpleCurve>();
            var points = new HashSet<GmPoint>();

            //parameters at the curve ends only - nothing to subdivide
            if (tParameters.Count() == 2 && (tParameters.Contains(curve.CcSimpleCurve.Domain.T0) && tParameters.Contains(curve.CcSimpleCurve.Domain.T1)) ||
                tParameters.Count() == 1 && (tParameters.Contains(curve.CcSimpleCurve.Domain.T0) || tParameters.Contains(curve.CcSimpleCurve.Domain.T1)))
            {
                // The test is grouped as (two values that are both domain ends) or (one value that
                // is a domain end), because && binds tighter than ||. For domain [0, 5] and
                // parameters {0, 5}, only the two end points come back and resultSubCurves stays
                // empty, which callers read as "nothing was split".
                points.Add(curve.StartPoint);
                points.Add(curve.EndPoint);
                return points;
            }

            // Each parameter is mapped to [0, 1] within the curve domain and sorted, because
            // Subdivide is called with NormalizedParameter. Example: domain [2, 6] with t = 3 and
            // t = 5 gives 0.25 and 0.75.
            List<double> normalizedParameters = tParameters.Select(t => (t - curve.CcCurve.Domain.T0) / curve.CcCurve.Domain.Length).OrderBy(t => t).ToList();

            // Each cut splits only the part not yet cut, so the loop keeps cutting the last piece
            // of the previous split.
            GmCurve remainingCurve = curve;
            for (int i = 0; i < normalizedParameters.Count; i++)
            {
                // A value that has already been rescaled below is read here, so later values are
                // relative to the current remainder and not to the original curve.
                double t = normalizedParameters[i];
                // Exact values 0 and 1 mean a cut at an end of the remainder, which would make no
                // new piece, so they are skipped. A value that only comes close to an end through
                // rescaling is still passed on.
                if (t != 0d && t != 1d)
                {
                    List<GmCurve> subCurves;
                    // If Subdivide fails, the later parameters are not rescaled and the same
                    // remainder is tried with the next value.
                    if (remainingCurve.Subdivide(new CcSubdivisionParameters_Curves { Method = CcSubdivisionMethod_Curves.NormalizedParameter, NormalizedParameter = t }, false, stamp, out subCurves))
                    {
                        foreach (GmCurve subCurve in subCurves)
                        {
                            // Vertices of both new pieces go into the set. The cut point they
                            // share is added once, and both original end points end up in the set
                            // after the first successful cut.
                            foreach (GmPoint point in subCurve.AllVertices)
                            {
                                points.Add(point);
                            }
                        }

                        //remaining parameters are related to the remaining part of the curve
                        for (int j = i + 1; j < normalizedParameters.Count; j++)
                        {
                            // The remainder covers [t, 1] of the previous curve, so later values
                            // are mapped back to [0, 1]. Example: 0.25 and 0.75. After the cut at
                            // 0.25, 0.75 becomes (0.75 - 0.25) / 0.75 = 0.667 of the remainder,
                            // which is the same location.
                            normalizedParameters[j] = (normalizedParameters[j] - t) / (1d - t);
                        }

                        // The piece before the cut is final, because every later parameter lies in
                        // the remainder. The as cast gives null if Subdivide returned a piece that
                        // is not a simple curve.
                        resultSubCurves.Add(subCurves.First() as GmSimpleCurve);
                        remainingCurve = subCurves.Last();
                        // The remainder is added to the results only after the last cut that
                        // splits it. Because of that, the result list holds every piece exactly
                        // once, in order from the curve start.
                        if (normalizedParameters.Skip(i + 1).All(p => p == 0d || p == 1d))
                        {
                            resultSubCurves.Add(subCurves.Last() as GmSimpleCurve);
                        }
                    }
                }
            }
            // If no interior parameter produced a cut (for example three values that are all 0 or
            // 1), both the returned set and resultSubCurves are empty.
            return points;
        }

        /// <summary>
        /// Makes surface subdivision (intersection) of one curve by another curve.
        /// </summary>
        /// <param name="createOnlyIntersection">If false, the whole resulted intervention splits into subcurves
        /// and the original curves are replaced by subcurves in their parents.</param>
        public static bool SubdivideCurveCurve(GmCurve firstGeometry, GmCurve secondGeometry, bool createOnlyIntersection, CommandStamp stamp)
        {
            object intersection;
            // When the intersection routine reports nothing, the method returns false and the
            // model is left unchanged.
            if (!CcIntersection.GeometryGeometry(firstGeometry.CcGeometry, secondGeometry.CcGeometry, out intersection))
            {
                return false;
            }

            HashSet<CcGeometryBase> geometryToConvert = new HashSet<CcGeometryBase>();
            // For two curves the result is expected to be a pair of parameter lists: Item1 holds
            // parameters on the first curve and Item2 parameters on the second, in matching order.
            // Any other result shape leaves parameters null.
            var parameters = intersection as Tuple<IEnumerable<double>, IEnumerable<double>>;

            if (createOnlyIntersection)
            {
                // With createOnlyIntersection, one new point is registered at each parameter on
                // the first curve and neither curve is modified. The second Add argument is true
                // only when a stamp exists.
                foreach (double t in parameters.Item1)
                {
                    // The point is evaluated on the first curve with its own parameter. Item2 is
                    // not used in this branch because both lists describe the same locations.
                    GmPoint intersectionPoint = new GmPoint(((firstGeometry).CcGeometry as CcCurve).PointAt(t));
                    DataCenter.Instance.GmPoints.Add(intersectionPoint, stamp != null, stamp);
                    geometryToConvert.Add(intersectionPoint.CcGeometry);
                }
            }
            else
            {
                // Splitting is only implemented for two simple curves. A compound curve on either
                // side raises NotSupportedException.
                var firstSimpleCurve = firstGeometry as GmSimpleCurve;
                if (firstSimpleCurve != null)
                {
                    var secondSimpleCurve = secondGeometry as GmSimpleCurve;
                    if (secondSimpleCurve != null)
                    {
                        List<GmSimpleCurve> subGmCurves;
                        // Each curve is cut at its own parameters. Both calls write to
                        // subGmCurves, and only the vertex sets are used afterwards. The two sets
                        // hold coincident points at each crossing, which the collapse below merges
                        // into one.
                        HashSet<GmPoint> points1 = subdivideCurveAtT(firstSimpleCurve, parameters.Item1, stamp, out subGmCurves);
                        HashSet<GmPoint> points2 = subdivideCurveAtT(secondSimpleCurve, parameters.Item2, stamp, out subGmCurves);
                        var commonPoints = new List<GmPoint>();
                        commonPoints.AddRange(points1);
                        commonPoints.AddRange(points2);
                        // The handler is attached only for the duration of Collapse, so geometry
                        // about to be changed is saved under the running command's stamp.
                        // Detaching it right after keeps other Collapse calls from triggering it.
                        CcGeometryOrganizer.GeometryIsGoingToBeModified += CcGeometryOrganizer_GeometryIsGoingToBeModified;
                        Dictionary<CcGeometryBase, List<CcGeometryBase>> pointToOverlappedPoints;
                        HashSet<CcGeometryBase> collapsedGeometry;

                        // Collapse reports which points each kept point absorbed, and the set of
                        // geometry it changed. Both are needed to rebuild the Gm side.
                        CcGeometryOrganizer.Collapse(commonPoints.Select(p => p.CcGeometry), out pointToOverlappedPoints, out collapsedGeometry);
                        CcGeometryOrganizer.GeometryIsGoingToBeModified -= CcGeometryOrganizer_GeometryIsGoingToBeModified;
                        var overlappedCcGeometries = new List<CcGeometryBase>();
                        // The absorbed geometries of all kept points are flattened into one list.
                        // Distinct then drops repeats, so each one is converted once.
                        foreach (List<CcGeometryBase> ovelappedCcGeometry in pointToOverlappedPoints.Values)
                        {
                            overlappedCcGeometries.AddRange(ovelappedCcGeometry);
                        }
                        // The converter brings the Gm objects in line with the collapsed Cc
                        // geometry under the same stamp.
                        BrepConverter.ConvertAfterCollapsing(overlappedCcGeometries.Distinct(), collapsedGeometry, stamp);
                    }
                    else
                    {
                        throw new NotSupportedException();
                    }
                }
                else
                {
                    throw new NotSupportedException();
                }
            }
            // true only means an intersection was found. It does not say that a cut happened,
            // because parameters at curve ends make no new pieces.
            return true;
        }


        /// <summary>
        /// Makes surface subdivision (intersection) of one curve by surface.
        /// </summary>
        /// <param name="createOnlyIntersection">If false, the whole resulted intervention splits into subcurves
        /// and the original curves are replaced by subcurves in their parents.</param>
        public static bool SubdivideCurveSurface(GmCurve firstGeometry, GmSurface secondGeometry, bool createOnlyIntersection, CommandStamp stamp)
        {

            object intersection;
            // Same early exit as the curve and curve case: no intersection means no change and
            // false.
            if (!CcIntersection.GeometryGeometry(firstGeometry.CcGeometry, secondGeometry.CcGeometry, out intersection))
            {
                return false;
            }

            HashSet<CcGeometryBase> geometryToConvert = new HashSet<CcGeometryBase>();
            // For a curve and a surface, Item1 lists intersections along the curve (points or
            // overlapping segments) and Item2 lists intersections on the surface side.
            var parameters = intersection as Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSurfaceIntersection>>;
            if (createOnlyIntersection)
            {
                //intersection points
                foreach (CcCurveIntersection curveIntersection in parameters.Item1)
                {
                    //intersection point
                    if (curveIntersection is CcCurveIntersection_Point)
                    {
                        // A point result is evaluated on the curve that was intersected, at that
                        // curve's parameter T.
                        GmPoint intersectionPoint = new GmPoint(curveIntersection.IntersectedCurve.PointAt((curveIntersection as CcCurveIntersection_Point).T));
                        DataCenter.Instance.GmPoints.Add(intersectionPoint, stamp != null, stamp);
                        geometryToConvert.Add(intersectionPoint.CcGeometry);
                    }
                    //intersection curve
                    else
                    {
                        // Each result that is not a point is treated as a curve overlap.
                        // TrimmedCurve is the overlapping segment, and it is wrapped as a simple
                        // or compound Gm curve to match its type. A null segment or a failed wrap
                        // is skipped.
                        CcCurve ccCurve = (curveIntersection as CcCurveIntersection_Curve).TrimmedCurve;
                        if (ccCurve != null)
                        {
                            GmCurve gmCurve = null;
                            if (ccCurve is CcSimpleCurve)
                            {
                                gmCurve = GmSimpleCurve.Create(ccCurve as CcSimpleCurve);
                            }
                            else
                            {
                                gmCurve = GmCompoundCurve.Create(ccCurve as CcCompoundCurve);
                            }
                            if (gmCurve != null)
                            {
                                DataCenter.Instance.GmCurves.Add(gmCurve, stamp != null, stamp);
                                geometryToConvert.Add(gmCurve.CcGeometry);
                            }
                        }
                    }
                }
            }
            else
            {
                IEnumerable<CcCurveIntersection> curveCurveIntersections = parameters.Item1;
                IEnumerable<CcSurfaceIntersection> curveSurfaceIntersections = parameters.Item2;
                // Snapshots of all existing points and curves, taken before any splitting, so that
                // the later collapses can merge the new geometry into what was already in the
                // model.
                List<GmPoint> originalPoints = DataCenter.Instance.GmPoints.ToList();
                List<GmCurve> originalCurves = DataCenter.Instance.GmCurves.ToList();

                // Point-only crossings, which includes an empty list because All is true on an
                // empty sequence. The first curve is cut at those parameters and the new vertices
                // are merged with the original points. The surface is not rebuilt.
                if (curveCurveIntersections.All(c => c is CcCurveIntersection_Point))
                {
                    List<GmSimpleCurve> subGmCurves;
                    // With an empty parameter list subdivideCurveAtT makes no cut and returns an
                    // empty set, so the collapse below has nothing new to merge.
                    HashSet<GmPoint> points1 = subdivideCurveAtT(firstGeometry as GmSimpleCurve, curveCurveIntersections.OfType<CcCurveIntersection_Point>().Select(i => i.T), stamp, out subGmCurves);

                    CcGeometryOrganizer.GeometryIsGoingToBeModified += CcGeometryOrganizer_GeometryIsGoingToBeModified;
                    Dictionary<CcGeometryBase, List<CcGeometryBase>> pointToOverlappedPoints;
                    HashSet<CcGeometryBase> collapsedGeometry;
                    // This Collapse overload takes the existing points and the new points
                    // separately, so the new vertices are merged onto points that were already in
                    // the model.
                    CcGeometryOrganizer.Collapse(originalPoints.Select(p => p.CcGeometry), points1.Select(p => p.CcGeometry), out pointToOverlappedPoints, out collapsedGeometry);
                    CcGeometryOrganizer.GeometryIsGoingToBeModified -= CcGeometryOrganizer_GeometryIsGoingToBeModified;
                    var overlappedCcGeometries = new List<CcGeometryBase>();
                    foreach (List<CcGeometryBase> ovelappedCcGeometry in pointToOverlappedPoints.Values)
                    {
                        overlappedCcGeometries.AddRange(ovelappedCcGeometry);
                    }
                    BrepConverter.ConvertAfterCollapsing(overlappedCcGeometries.Distinct(), collapsedGeometry, stamp);
                }
                else
                {
                    // The curve lies in the surface along segments. The curve is cut at the
                    // segment ends, the inside pieces and the surface's outer edges are turned
                    // into new surfaces by loop search, and each parent solid is rebuilt from
                    // them.
                    var points = new List<GmPoint>();
                    var newCurves = new List<GmSimpleCurve>();
                    // Parent solids are copied before the original surface is deleted further
                    // down, because that deletion changes the links.
                    var parentSolids = secondGeometry.ParentSolids.ToList();
                    var curvesNotToSubdivide = new List<GmSimpleCurve>();
                    {
                        //curve x curve intersections
                        foreach (CcSurfaceIntersection_Curve surfaceCurveIntersection in curveSurfaceIntersections.OfType<CcSurfaceIntersection_Curve>())
                        {
                            //subdivide second curve
                            if (surfaceCurveIntersection.FirstBoundaryIntersection != null && DataCenter.Instance.GmCurves.ContainsKey(surfaceCurveIntersection.FirstBoundaryIntersection.IntersectedCurve.Id))
                            {
                                // Where an overlap meets a boundary edge of the surface, that edge
                                // is cut at the crossing parameter. This happens only if the edge
                                // is still registered in DataCenter under that Id, because an
                                // earlier cut may have replaced it.
                                List<GmSimpleCurve> newCurves1;
                                HashSet<GmPoint> points1 = subdivideCurveAtT(DataCenter.Instance.GmCurves[surfaceCurveIntersection.FirstBoundaryIntersection.IntersectedCurve.Id] as GmSimpleCurve,
                                    new double[] { surfaceCurveIntersection.FirstBoundaryIntersection.T }, stamp, out newCurves1);
                                // Points and pieces from the boundary edge cuts are kept, so that
                                // they are merged in the collapses below together with the pieces
                                // of the first curve.
                                points.AddRange(points1);
                                newCurves.AddRange(newCurves1);
                            }
                            if (surfaceCurveIntersection.SecondBoundaryIntersection != null && DataCenter.Instance.GmCurves.ContainsKey(surfaceCurveIntersection.SecondBoundaryIntersection.IntersectedCurve.Id))
                            {
                                List<GmSimpleCurve> newCurves2;
                                HashSet<GmPoint> points2 = subdivideCurveAtT(DataCenter.Instance.GmCurves[surfaceCurveIntersection.SecondBoundaryIntersection.IntersectedCurve.Id] as GmSimpleCurve,
                                    new double[] { surfaceCurveIntersection.SecondBoundaryIntersection.T }, stamp, out newCurves2);
                                points.AddRange(points2);
                                newCurves.AddRange(newCurves2);
                            }
                        }
                    }

                    {//freezing curves which do not bound the second geometry
                        // Each unfrozen simple curve other than the first curve that does not
                        // bound the second surface is frozen and remembered. This keeps the
                        // collapse and loop search from changing it. The flag is cleared again
                        // after the new surfaces are built.
                        foreach (GmCurve c in DataCenter.Instance.GmCurves)
                        {
                            if (c != firstGeometry && c.IsFrozen == false)//the first one must be subdivided
                            {
                                var sc = c as GmSimpleCurve;
                                if (sc != null)
                                {
                                    if (!sc.ParentSurfaces.Contains(secondGeometry))
                                    {
                                        sc.IsFrozen = true;
                                        curvesNotToSubdivide.Add(sc);
                                    }
                                }
                            }
                        }
                    }
                    // Both ends of each overlap segment become cut parameters. The set drops an
                    // end shared by two touching segments.
                    var tParameters = new HashSet<double>();
                    foreach (CcCurveIntersection_Curve c in curveCurveIntersections.OfType<CcCurveIntersection_Curve>())
                    {
                        tParameters.Add(c.T1);
                        tParameters.Add(c.T2);
                    }

                    List<GmSimpleCurve> firstCurveSubCurves;
                    // The first curve is cut at the overlap ends. Its pieces come back in order
                    // from the curve start, which the trimming and parity steps below rely on.
                    HashSet<GmPoint> morepoints = subdivideCurveAtT(firstGeometry as GmSimpleCurve, tParameters, stamp, out firstCurveSubCurves);
                    points.AddRange(morepoints);
                    newCurves.AddRange(firstCurveSubCurves);
                    //if curve was subdivided
                    if (firstCurveSubCurves.Count > 0)
                    {
                        // If the lowest cut is not the start of the curve, the first piece runs
                        // from the curve start to the first overlap and is not part of any
                        // overlap. It is frozen and dropped. The check on the last cut does the
                        // same for the piece after the final overlap. Both comparisons are exact.
                        IOrderedEnumerable<double> subdividedT = tParameters.OrderBy(t => t);
                        if (subdividedT.First() != firstGeometry.CcSimpleCurve.Domain.T0)
                        {
                            //its leftmost subcurve should not be subdivided
                            GmSimpleCurve c = firstCurveSubCurves.First();
                            firstCurveSubCurves.Remove(c);
                            c.IsFrozen = true;
                            curvesNotToSubdivide.Add(c);
                        }
                        if (subdividedT.Last() != firstGeometry.CcSimpleCurve.Domain.T1)
                        {
                            //its rightmost subcurve should not be subdivided
                            GmSimpleCurve c = firstCurveSubCurves.Last();
                            firstCurveSubCurves.Remove(c);
                            c.IsFrozen = true;
                            curvesNotToSubdivide.Add(c);
                        }
                    }
                    // After trimming, the remaining pieces alternate between inside and outside an
                    // overlap, starting inside. Example: domain [0, 10] with overlaps [2, 4] and
                    // [6, 8] gives pieces [0,2] [2,4] [4,6] [6,8] [8,10]. The ends are dropped,
                    // and parity then freezes [4,6], leaving [2,4] and [6,8].
                    bool reverseParity = false;
                    // The loop runs over a copy because pieces are removed from
                    // firstCurveSubCurves while it goes.
                    foreach (GmSimpleCurve c in firstCurveSubCurves.ToArray())
                    {
                        if (reverseParity)
                        {
                            //its subcurves should not be subdivided
                            firstCurveSubCurves.Remove(c);
                            c.IsFrozen = true;
                            curvesNotToSubdivide.Add(c);
                        }
                        reverseParity = !reverseParity;
                    }

                    // First collapse: new points and new pieces are merged among themselves, so
                    // the boundary edge cuts and the curve cuts share vertices.
                    var geometry = new List<GmObject>();
                    geometry.AddRange(points);
                    geometry.AddRange(newCurves);
                    CcGeometryOrganizer.GeometryIsGoingToBeModified += CcGeometryOrganizer_GeometryIsGoingToBeModified;
                    Dictionary<CcGeometryBase, List<CcGeometryBase>> pointToOverlappedPoints;
                    HashSet<CcGeometryBase> collapsedGeometry;
                    CcGeometryOrganizer.Collapse(geometry.Select(p => p.CcGeometry), out pointToOverlappedPoints, out collapsedGeometry);
                    CcGeometryOrganizer.GeometryIsGoingToBeModified -= CcGeometryOrganizer_GeometryIsGoingToBeModified;
                    var overlappedCcGeometries = new List<CcGeometryBase>();
                    foreach (List<CcGeometryBase> ovelappedCcGeometry in pointToOverlappedPoints.Values)
                    {
                        overlappedCcGeometries.AddRange(ovelappedCcGeometry);
                    }
                    BrepConverter.ConvertAfterCollapsing(overlappedCcGeometries.Distinct(), collapsedGeometry, stamp);

                    //collapse new points with the original ones
                    CcGeometryOrganizer.GeometryIsGoingToBeModified += CcGeometryOrganizer_GeometryIsGoingToBeModified;
                    // Second collapse: the new points are merged into the points that existed
                    // before the operation.
                    CcGeometryOrganizer.Collapse(originalPoints.Select(p => p.CcGeometry), points.Select(p => p.CcGeometry), out pointToOverlappedPoints, out collapsedGeometry);
                    CcGeometryOrganizer.GeometryIsGoingToBeModified -= CcGeometryOrganizer_GeometryIsGoingToBeModified;
                    overlappedCcGeometries = new List<CcGeometryBase>();
                    foreach (List<CcGeometryBase> ovelappedCcGeometry in pointToOverlappedPoints.Values)
                    {
                        overlappedCcGeometries.AddRange(ovelappedCcGeometry);
                    }
                    BrepConverter.ConvertAfterCollapsing(overlappedCcGeometries.Distinct(), collapsedGeometry, stamp);

                    //collapse new subcurves with the original curves
                    CcGeometryOrganizer.GeometryIsGoingToBeModified += CcGeometryOrganizer_GeometryIsGoingToBeModified;
                    // Third collapse: the kept inside pieces are merged into the original curves,
                    // so a piece that lies on an existing edge becomes that edge.
                    CcGeometryOrganizer.Collapse(originalCurves.Select(p => p.CcGeometry), firstCurveSubCurves.Select(p => p.CcGeometry), out pointToOverlappedPoints, out collapsedGeometry);
                    CcGeometryOrganizer.GeometryIsGoingToBeModified -= CcGeometryOrganizer_GeometryIsGoingToBeModified;
                    overlappedCcGeometries = new List<CcGeometryBase>();
                    foreach (List<CcGeometryBase> ovelappedCcGeometry in pointToOverlappedPoints.Values)
                    {
                        overlappedCcGeometries.AddRange(ovelappedCcGeometry);
                    }
                    BrepConverter.ConvertAfterCollapsing(overlappedCcGeometries.Distinct(), collapsedGeometry, stamp);

                    /////////////////////////
                    ///Create a new surface from all new subcurves. OuterBoundary curves of secondGeometry are included as well. 
                    /////////////////////////
                    var curvesForAllSurfaces = new List<GmSimpleCurve>();
                    // The loop search gets the surface's outer edges together with the inside
                    // pieces that still remain. Frozen pieces are left out.
                    curvesForAllSurfaces.AddRange(secondGeometry.OuterBoundary.Edges);
                    curvesForAllSurfaces.AddRange(firstCurveSubCurves);

                    // The current selection is saved and the surface is made the only selected
                    // object, so GetEntitiesToDelete computes what goes with the surface alone.
                    // The saved selection is then selected again before the deletion runs and
                    // released afterwards.
                    DataCenter.Instance.SaveSelectedOnlyTheHighestGeometry();
                    DataCenter.Instance.UnselectAllGmObjects();
                    secondGeometry.Select();
                    var entitiesGroup = EntitiesDeleteHelper_New.GetEntitiesToDelete(false, true);
                    foreach (var geometryGmObject in DataCenter.Instance.SavedSelectedOnlyTheHighestGmObjects.AllGeometry)
                    {
                        geometryGmObject.Select();
                    }
                    EntitiesDeleteHelper_New.DeleteEntities(entitiesGroup, stamp);
                    DataCenter.Instance.ReleaseSavedSelectedOnlyTheHighestGeometry();
                    var allSurfaces = new List<GmSurface>();
                    // Each closed loop found among the candidate curves becomes one new surface.
                    // The limit passed is the number of outer edges plus the number of frozen
                    // curves.
                    foreach (var surfaceCurves in TopologyExplorer.FindShortestLoopsFromGivenCurves(curvesForAllSurfaces, secondGeometry.OuterBoundary.Edges.Count + curvesNotToSubdivide.Count, false))
                    {
                        // The message log is switched on only around surface creation, so
                        // HasErrors reflects this creation attempt. A loop that raised errors is
                        // skipped.
                        CcMessageLog.Active = true;
                        var ccSurface = CcSurfaceCreator.Create(surfaceCurves.Select(c => c.CcCurve as CcSimpleCurve));
                        CcMessageLog.Active = false;
                        if (!CcMessageLog.HasErrors)
                        {
                            if (ccSurface is CcNurbsSurface)
                            {
                                // When a NURBS surface would be built from at least one curve that
                                // is not NURBS, the user is asked to allow conversion. Any answer
                                // other than Yes skips this loop.
                                if (surfaceCurves.FirstOrDefault(c => c.CcCurveType != CcCurveType.NurbsCurve) != null && MessageBoxStd.Show(MessageType.Question, Geometry.ConvertingToNurbsCurves, Geometry.SelectedCurvesMustBeConvertedToNurbsCurves, MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                                {
                                    continue;
                                }
                            }
                            // Only created surfaces that report IsValid are registered and used to
                            // rebuild solids.
                            var surface = GmSurface.Create(ccSurface, null, stamp, true);
                            if (surface != null && surface.IsValid)
                            {
                                DataCenter.Instance.GmSurfaces.Add(surface, true, stamp);
                                allSurfaces.Add(surface);
                            }
                        }
                    }
                    foreach (var c in curvesNotToSubdivide)
                    {
                        // Frozen curves are unfrozen here, so the flag does not stay set after the
                        // operation.
                        c.IsFrozen = false;
                    }
                    //process the new surface as a single entity added to the solid 
                    foreach (var solid in parentSolids)
                    {
                        //it will be edited
                        var newSolidSurfaces = new List<GmSurface>();
                        // Each parent solid is rebuilt from all new surfaces plus its other outer
                        // faces. The original surface is left out, and a new solid is registered
                        // only if it is valid.
                        newSolidSurfaces.AddRange(allSurfaces);
                        foreach (var surface in solid.OuterBoundary.Faces)
                        {
                            //initial one will be a toBeRemoved one
                            if (surface != secondGeometry)
                            {
                                newSolidSurfaces.Add(surface);
                            }
                        }
                        {
                            var newSolid = GmSolid.Create(newSolidSurfaces, null, stamp);

                            if (newSolid != null && newSolid.IsValid)
                            {
                                DataCenter.Instance.GmSolids.Add(newSolid, stamp != null, stamp);
                            }
                        }

                    }
                }
            }

            return true;
        }
        #endregion boolean operations

        /// <summary>
        /// Turns each intersection of two surfaces into new model geometry: a point, a trimmed
        /// curve or an overlapping surface, depending on the result type. Neither input surface is
        /// split, and only Item1 of the result is read. Returns false when there is no
        /// intersection.
        /// </summary>
        public static bool SubdivideSurfaceSurface(GmSurface firstGeometry, GmSurface secondGeometry, bool createOnlyIntersection, CommandStamp stamp)
        {
            object intersection;
            if (!CcIntersection.GeometryGeometry(firstGeometry.CcGeometry, secondGeometry.CcGeometry, out intersection))
            {
                return false;
            }

            HashSet<CcGeometryBase> geometryToConvert = new HashSet<CcGeometryBase>();
            var parameters = intersection as Tuple<IEnumerable<CcSurfaceIntersection>, IEnumerable<CcSurfaceIntersection>>;

            foreach (var surfaceIntersection in parameters.Item1)
            {
                //intersection point
                if (surfaceIntersection is CcSurfaceIntersection_Point)
                {
                    GmPoint intersectionPoint = new GmPoint(((surfaceIntersection as CcSurfaceIntersection_Point).ResultIntersection));
                    DataCenter.Instance.GmPoints.Add(intersectionPoint, stamp != null, stamp);
                    geometryToConvert.Add(intersectionPoint.CcGeometry);
                }
                //intersection curve
                else if (surfaceIntersection is CcSurfaceIntersection_Curve)
                {
                    // For a curve result, the segment comes from
                    // ResultCurveIntersection.TrimmedCurve and is wrapped as a simple or compound
                    // curve to match its type.
                    CcCurve ccCurve = (surfaceIntersection as CcSurfaceIntersection_Curve).ResultCurveIntersection.TrimmedCurve;
                    if (ccCurve != null)
                    {
                        GmCurve gmCurve = null;
                        if (ccCurve is CcSimpleCurve)
                        {
                            gmCurve = GmSimpleCurve.Create(ccCurve as CcSimpleCurve);
                        }
                        else
                        {
                            gmCurve = GmCompoundCurve.Create(ccCurve as CcCompoundCurve);
                        }
                        if (gmCurve != null)
                        {
                            DataCenter.Instance.GmCurves.Add(gmCurve, stamp != null, stamp);
                            geometryToConvert.Add(gmCurve.CcGeometry);
                        }
                    }
                }
                else if (surfaceIntersection is CcSurfaceIntersection_Surface)
                {
                    // An overlap region is given as a surface, which is created with the stamp and
                    // registered. A null surface is skipped.
                    CcSurface ccSurface = (surfaceIntersection as CcSurfaceIntersection_Surface).ResultSurface;
                    if (ccSurface != null)
                    {
                        GmSurface gmSurface = GmSurface.Create(ccSurface, null, stamp, true);
                        if (gmSurface != null)
                        {
                            DataCenter.Instance.GmSurfaces.Add(gmSurface, stamp != null, stamp);
                            geometryToConvert.Add(gmSurface.CcGeometry);
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Turns each intersection of a curve with a solid into a new point or a new curve segment.
        /// The curve and the solid are left unchanged, and only Item1 of the result is read.
        /// </summary>
        public static bool SubdivideCurveSolid(GmCurve firstGeometry, GmSolid secondGeometry, bool creteOnlyIntersection, CommandStamp stamp)
        {
            object intersection;
            if (!CcIntersection.GeometryGeometry(firstGeometry.CcGeometry, secondGeometry.CcGeometry, out intersection))
            {
                return false;
            }

            HashSet<CcGeometryBase> geometryToConvert = new HashSet<CcGeometryBase>();
            var parameters = intersection as Tuple<IEnumerable<CcCurveIntersection>, IEnumerable<CcSolidIntersection>>;

            foreach (var curveIntersection in parameters.Item1)
            {
                //intersection point
                if (curveIntersection is CcCurveIntersection_Point)
                {
                    GmPoint intersectionPoint = new GmPoint(curveIntersection.IntersectedCurve.PointAt((curveIntersection as CcCurveIntersection_Point).T));
                    DataCenter.Instance.GmPoints.Add(intersectionPoint, stamp != null, stamp);
                    geometryToConvert.Add(intersectionPoint.CcGeometry);
                }
                //intersection curve
                else
                {
                    var curveIntersectionCurve = (curveIntersection as CcCurveIntersection_Curve);
                    // Unlike the surface cases, the segment is cut from the intersected curve
                    // between T1 and T2 with GetTrimmed.
                    CcCurve ccCurve = curveIntersection.IntersectedCurve.GetTrimmed(curveIntersectionCurve.T1, curveIntersectionCurve.T2);
                    if (ccCurve != null)
                    {
                        GmCurve gmCurve = null;
                        if (ccCurve is CcSimpleCurve)
                        {
                            gmCurve = GmSimpleCurve.Create(ccCurve as CcSimpleCurve);
                        }
                        else
                        {
                            gmCurve = GmCompoundCurve.Create(ccCurve as CcCompoundCurve);
                        }
                        if (gmCurve != null)
                        {
                            DataCenter.Instance.GmCurves.Add(gmCurve, stamp != null, stamp);
                            geometryToConvert.Add(gmCurve.CcGeometry);
                        }
                    }
                }
            }
            return true;
        }

        #region VisualModelCallbacks

        private static void CcGeometryOrganizer_GeometryIsGoingToBeModified(
          IEnumerable<CcGeometryBase> geometryCollection)
        {
            // The script command's stamp takes priority. Otherwise the active interactive
            // command's stamp is used, so there must be an interactive command whenever no script
            // stamp is set.
            CommandStamp stamp = null;
            if (ActiveState.StampOfScriptExecuteCommand != null)
            {
                stamp = ActiveState.StampOfScriptExecuteCommand;
            }
            else
            {
                stamp = ActiveState.ActiveInteractiveCommand.Stamp;
            }

            // The geometry Collapse is about to change is saved under that stamp before the change
            // happens, so the command keeps its prior state.
            DataCenter.Instance.SaveCcGeometryObjects(geometryCollection, stamp);
        }

        #endregion VisualModelCallbacks

        #region topology structure modifying

        /// <summary>
        /// Subdivides curve according to given subdivision parameters.
        /// </summary>
        public static bool SubdivideCurve(GmCompoundCurve curve, CcSubdivisionParameters_Curves parameters, bool showBox, CommandStamp stamp, out List<GmCurve> subGmCurves)
        {
            // subGmCurves stays null on early failure, so callers must check the return value
            // before reading it.
            subGmCurves = null;

            if (stamp != null)
            {
                // The curve is saved before it is split, and only when a stamp is given.
                DataCenter.Instance.GmCurves.Save(curve, stamp);
            }

            //in order to get correct area of splitting curve
            curve.Unselect();

            var newCcCurves = curve.CcCompoundCurve.Subdivide(parameters);

            // Subdivision fails on a null result, an empty list or any null piece, and nothing is
            // created in that case.
            if (newCcCurves == null || newCcCurves.Any(c => c == null) || newCcCurves.Count == 0)
            {
                return false;
            }

            var myOldLayer = ActiveState.Layer;
            // The active layer is switched to the curve's layer, so the new pieces are created on
            // that layer. It is restored after all pieces are made.
            ActiveState.Layer = curve.Layer;

            subGmCurves = new List<GmCurve>();

            foreach (CcCurve ccCurve in newCcCurves)
            {

                GmCurve gmCurve;

                // Each piece is wrapped as compound or simple depending on what subdivision
                // returned, and is registered in the order returned.
                if (ccCurve is CcCompoundCurve)
                {
                    gmCurve = GmCompoundCurve.Create(ccCurve as CcCompoundCurve, null, stamp);
                }
                else
                {
                    gmCurve = GmSimpleCurve.Create(ccCurve as CcSimpleCurve, null, stamp);
                }

                if (gmCurve != null)
                {
                    subGmCurves.Add(gmCurve);
                    DataCenter.Instance.GmCurves.Add(gmCurve, stamp != null, stamp);
                }
                else
                {
                    // A piece that cannot be wrapped makes the whole call return false. Pieces
                    // created before it stay registered.
                    return false;
                }
            }
            ActiveState.Layer = myOldLayer;
            return true;
        }


        /// <summary>
        /// Subdivides curve according to given subdivision parameters and replaces it by its subcurves in its parent surfaces.
        /// </summary>
        public static bool SubdivideCurve(GmSimpleCurve curve, CcSubdivisionParameters_Curves parameters, bool showBox, CommandStamp stamp, out List<GmSimpleCurve> subGmSimpleCurves)
        {
            subGmSimpleCurves = null;

            if (stamp != null)
            {
                DataCenter.Instance.GmCurves.Save(curve, stamp);
            }

            //in order to get correct area of splitting curve
            curve.Unselect();

            var newCcCurves = curve.CcSimpleCurve.Subdivide(parameters);

            if (newCcCurves == null || newCcCurves.Any(c => c == null) || newCcCurves.Count == 0)
            {
                return false;
            }

            // Only simple pieces are kept, since this overload inserts them into surface
            // boundaries that take simple edges.
            var newCcSimpleCurves = newCcCurves.OfType<CcSimpleCurve>().ToList();

            //setups GM layer of new curves
            var myOldLayer = ActiveState.Layer;
            ActiveState.Layer = curve.Layer;

            subGmSimpleCurves = new List<GmSimpleCurve>();

            foreach (CcSimpleCurve gmCurve in newCcSimpleCurves)
            {
                // Unlike the compound overload, a piece whose wrap fails is skipped and does not
                // make the call fail.
                GmSimpleCurve c = GmSimpleCurve.Create(gmCurve, null, stamp);

                if (c != null)
                {
                    subGmSimpleCurves.Add(c);
                    DataCenter.Instance.GmCurves.Add(c, stamp != null, stamp);
                }
            }

            ActiveState.Layer = myOldLayer;

            // Each parent surface is saved when a stamp exists, then in its first boundary that
            // contains the curve, the curve is replaced by the pieces. The pieces also gain the
            // surface as parent.
            foreach (GmSurface surface in curve.ParentSurfaces)
            {
                if (stamp != null)
                {
                    DataCenter.Instance.GmSurfaces.Save(surface, stamp);
                }

                foreach (GmSurfaceBoundary boundary in surface.AllBoundaries)
                {
                    if (boundary != null && boundary.Edges.Contains(curve))
                    {

                        //insert resulting curves into the place of the original one
                        int index = boundary.Edges.IndexOf(curve);
                        // Every piece takes the orientation flag the original edge had in that
                        // boundary.
                        bool orientation = boundary.EdgesOrientations[index];
                        boundary.RemoveEdge(curve);
                        foreach (GmSimpleCurve resultingCurve in subGmSimpleCurves)
                        {
                            // With positive orientation the index advances, so pieces A, B, C at
                            // index 2 are stored in that order. With negative orientation each
                            // piece goes in at the same index and pushes the earlier ones right,
                            // giving C, B, A, which matches a traversal against the curve
                            // direction.
                            boundary.InsertEdge(index, resultingCurve, orientation);
                            resultingCurve.AddParentSurface(surface);
                            if (orientation)
                            {
                                index++;
                            }
                        }
                        // Only the first boundary holding the curve is updated for each surface.
                        break;
                    }
                }
            }
            return true;
        }



        /// <summary>
        /// Exchanges the curve, its boundary index and its orientation flag as one unit, so the
        /// three values stay consistent with each other.
        /// </summary>
        private static void swapCurves(ref GmSimpleCurve firstCurve, ref int firstCurveIndex, ref bool firstCurveOrientation, ref GmSimpleCurve secondCurve, ref int secondCurveIndex, ref bool secondCurveOrientation)
        {
            GmSimpleCurve firstCurveHelper = firstCurve;
            int firstCurveIndexHelper = firstCurveIndex;
            bool firstCurveOrientationHelper = firstCurveOrientation;

            firstCurve = secondCurve;
            firstCurveIndex = secondCurveIndex;
            firstCurveOrientation = secondCurveOrientation;

            secondCurve = firstCurveHelper;
            secondCurveIndex = firstCurveIndexHelper;
            secondCurveOrientation = firstCurveOrientationHelper;
        }

        /// <summary>
        /// Builds the curve that joins a division point on one split boundary curve to the matching
        /// point on the opposite one. For extruded and revolved surfaces it also returns the
        /// extrusion vector, or the axis and angle, needed to rebuild a piece of the same kind.
        /// Unused outputs stay Unset or zero.
        /// </summary>
        private static GmSimpleCurve createInterveningCurveForSurfaceSubdivision(GmSurface surface, GmSimpleCurve firstSubCurve, GmSimpleCurve secondSubCurve,
          bool dividingAlongExtOrRel, bool dividingOppExtOrRel, int indexOfSubCurve, int divisions, CommandStamp stamp,
          out CcVector3d extrusionVector, out CcLine axisOfRevolution, out double axisAngle)
        {

            extrusionVector = CcVector3d.Unset;
            axisOfRevolution = CcLine.Unset;
            axisAngle = 0;

            // Positions and orientation flags are read from the Cc outer boundary of the surface,
            // in which the pieces must already appear.
            int firstCurveIndex = surface.CcSurface.SurfaceBrep.OuterBoundary.Edges.IndexOf(firstSubCurve.CcSimpleCurve);
            int secondCurveIndex = surface.CcSurface.SurfaceBrep.OuterBoundary.Edges.IndexOf(secondSubCurve.CcSimpleCurve);
            bool firstCurveOrientation = surface.CcSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[firstCurveIndex];
            bool secondCurveOrientation = surface.CcSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[secondCurveIndex];

            // start is where the first piece ends in traversal order, and end is where the second
            // piece begins in traversal order. A positive flag means traversal runs from
            // StartPoint to EndPoint.
            GmPoint start = firstCurveOrientation ? firstSubCurve.EndPoint : firstSubCurve.StartPoint;
            GmPoint end = secondCurveOrientation ? secondSubCurve.StartPoint : secondSubCurve.EndPoint;

            GmSimpleCurve interveningCurve = null;
            if (surface is GmExtrudedSurface || surface is GmRevolvedSurface)
            {
                // Only the two dividing configurations get shaped curves. Any other pair of edges
                // on an extruded or revolved surface gets a straight line below.
                if (dividingAlongExtOrRel | dividingOppExtOrRel)
                {

                    if (surface is GmExtrudedSurface)
                    {
                        if (dividingOppExtOrRel)
                        {
                            // Dividing across the extrusion: the joining curve is a straight line,
                            // and the same start-to-end vector is used as the extrusion vector for
                            // the piece.
                            interveningCurve = new GmLineCurve(start, end, null, stamp, true);
                            extrusionVector = end.Location - start.Location;
                        }
                        else
                        {
                            //take original curve and move it to new location, as instructed by linear transformation
                            //from the start point of the original curve to the start of the intervening curve.
                            CcSimpleCurve curveToAdd = surface.CcSurface.SurfaceBrep.OuterBoundary.Edges[0].DuplicateCurve() as CcSimpleCurve;
                            // Dividing along the extrusion: a copy of outer edge 0 is moved so
                            // that its traversal start lands on start, and its ends are then
                            // replaced by start and end.
                            CcPoint originalCurveStart = surface.OuterBoundary.EdgesOrientations[0] ? surface.CcSurface.SurfaceBrep.OuterBoundary.Edges[0].VertexAtEnd : surface.CcSurface.SurfaceBrep.OuterBoundary.Edges[0].VertexAtStart;
                            CcVector3d translationVector = start.Location - originalCurveStart.Location;
                            curveToAdd.Translate(translationVector.X, translationVector.Y, translationVector.Z);
                            // Replacing the ends in this order keeps the copy running in the same
                            // direction as edge 0 runs in the boundary.
                            if (surface.OuterBoundary.EdgesOrientations[0])
                            {
                                curveToAdd.ReplaceEndPoints(end.CcPoint, start.CcPoint, true);
                            }
                            else
                            {
                                curveToAdd.ReplaceEndPoints(start.CcPoint, end.CcPoint, true);
                            }

                            interveningCurve = GmSimpleCurve.Create(curveToAdd, null, null, false);
                            // The extrusion vector follows the first piece in its traversal
                            // direction, from its traversal start to its traversal end.
                            extrusionVector = firstCurveOrientation ? firstSubCurve.EndPoint.Location - firstSubCurve.StartPoint.Location : firstSubCurve.StartPoint.Location - firstSubCurve.EndPoint.Location;
                        }
                    }
                    else
                    {
                        var revolvedSurface = surface as GmRevolvedSurface;

                        if (dividingOppExtOrRel)
                        {
                            // Dividing across a revolved surface: the joining curve is a circular
                            // arc through start, a point on the rotated base curve and end.
                            axisOfRevolution = revolvedSurface.AxisOfRevolution;
                            double subdividedAngle = revolvedSurface.Angle;

                            //axis and angle of subdivided surface
                            CcSimpleCurve subdividedCurve = revolvedSurface.BaseCurve.CcSimpleCurve.DuplicateCurve() as CcSimpleCurve;
                            // A copy of the base curve is rotated by half of the revolution angle,
                            // so the arc's middle point is taken halfway around the revolution.
                            subdividedCurve.Rotate(subdividedAngle / 2, axisOfRevolution.Direction, axisOfRevolution.Position);

                            //constructing arc
                            CcSubdivisionParameters_Curves subdivisionParams = new CcSubdivisionParameters_Curves { Method = CcSubdivisionMethod_Curves.Divisions, Divisions = divisions };
                            // That copy is split into the same number of divisions, and the
                            // location at this piece's index is used as the arc's middle point.
                            CcPoint3d midPoint = subdividedCurve.GetSubdivisionLocations(subdivisionParams)[indexOfSubCurve];
                            CcCircularArc subSurfaceArc = new CcCircularArc(start.Location, midPoint, end.Location);
                            CcCircularArcCurve arc = CcCircularArcCurve.Create(subSurfaceArc);

                            //orient arc
                            if (!surface.OuterBoundary.EdgesOrientations[0])
                            {
                                // The arc's ends are set according to edge 0's orientation flag,
                                // which is the opposite of the extruded case.
                                arc.ReplaceEndPoints(end.CcPoint, start.CcPoint, true);
                            }
                            else
                            {
                                arc.ReplaceEndPoints(start.CcPoint, end.CcPoint, true);
                            }

                            interveningCurve = GmSimpleCurve.Create(arc, null, null, false);
                            // The revolution angle for the piece is the angle of the arc through
                            // the three points.
                            axisAngle = subSurfaceArc.Angle;
                        }
                        else //not dividing opp
                        {
                            // Dividing along a revolved surface: a copy of outer edge 0 is rotated
                            // onto the new position, and the angle at the axis between the old and
                            // the new position is returned.
                            CcSimpleCurve curveToAdd = surface.CcSurface.SurfaceBrep.OuterBoundary.Edges[0].DuplicateCurve() as CcSimpleCurve;
                            axisOfRevolution = (surface.CcSurface as CcRevolvedSurface).AxisOfRevolution;
                            CcPoint3d originalCurveStart = surface.OuterBoundary.EdgesOrientations[0] ? surface.CcSurface.SurfaceBrep.OuterBoundary.Edges[0].VertexAtEnd.Location : surface.CcSurface.SurfaceBrep.OuterBoundary.Edges[0].VertexAtStart.Location;
                            CcPoint3d originalCurveEnd = firstCurveOrientation ? firstSubCurve.EndPoint.Location : firstSubCurve.StartPoint.Location;
                            // A plane through the original start, spanned by the direction toward
                            // the new end and the axis direction, is intersected with the axis
                            // line. The intersection point is the centre used for the rotation and
                            // for the angle.
                            CcPlane plane = CcPlane.CreateFromXZ(originalCurveStart, originalCurveEnd - originalCurveStart, axisOfRevolution.Direction);
                            CcLineSegment ls = new CcLineSegment(axisOfRevolution.Position, axisOfRevolution.Position + axisOfRevolution.Direction);
                            double curveParameter;
                            CcIntersection.LinePlane(ls, plane, false, out curveParameter);
                            CcPoint3d intersectionPoint = ls.PointAt(curveParameter);

                            //rotate
                            curveToAdd.Rotate(originalCurveStart, originalCurveEnd, intersectionPoint);

                            //orient curve
                            if (surface.OuterBoundary.EdgesOrientations[0])
                            {
                                curveToAdd.ReplaceEndPoints(end.CcPoint, start.CcPoint, true);
                            }
                            else
                            {
                                curveToAdd.ReplaceEndPoints(start.CcPoint, end.CcPoint, true);
                            }

                            // The revolution angle is the angle between the directions from that
                            // centre to the original start and to the new end.
                            CcVector3d vector1 = originalCurveStart - intersectionPoint;
                            CcVector3d vector2 = originalCurveEnd - intersectionPoint;
                            axisAngle = CcVector3d.Angle(vector1, vector2);
                            interveningCurve = GmSimpleCurve.Create(curveToAdd, null, null, false);
                        }
                    }
                }
                else //not dividing ext
                {
                    // Extruded or revolved, but not in a dividing configuration: a straight line
                    // is used and no extrusion or revolution data is returned.
                    interveningCurve = new GmLineCurve(start, end, null, stamp, false);
                }
            }
            else //normal surface
            {
                interveningCurve = new GmLineCurve(start, end, null, stamp, false);
            }

            return interveningCurve;
        }

        /// <summary>
        /// Inherits all links that original object had (geometry, T3d, analytic data)
        /// Source object is the object on which the subdivision command is called, 
        /// target objects are subGmObjects (subdivided objects).
        /// </summary>
        public static void ResolveLinksAfterSubdivision<T>(T gmObject, List<T> subGmObjects, CommandStamp stamp) where T : GmObject
        {
            // inherit T3d links (Elements)
            if (gmObject.ElementType != null)
            {
                // For each mesh or element container the pieces are added before the original is
                // removed, so the container is not left without the object's geometry in between.
                foreach (T precievedGeometry in subGmObjects)
                {
                    gmObject.ElementType.AddGmObject(precievedGeometry, true, stamp, false);
                }

                gmObject.ElementType.RemoveGmObject(gmObject, true, stamp, false);
            }

            if (gmObject.FEMeshAdvancedParams != null)
            {
                foreach (T precievedGeometry in subGmObjects)
                {
                    gmObject.FEMeshAdvancedParams.AddGmObject(precievedGeometry, true, stamp, false);
                }

                gmObject.FEMeshAdvancedParams.RemoveGmObject(gmObject, true, stamp, false);
            }

            if (gmObject.FEMeshExtrusionParams != null)
            {
                foreach (T precievedGeometry in subGmObjects)
                {
                    gmObject.FEMeshExtrusionParams.AddGmObject(precievedGeometry, true, stamp, false);
                }

                gmObject.FEMeshExtrusionParams.RemoveGmObject(gmObject, true, stamp, false);
            }

            if (gmObject.FEMeshSizeParams != null)
            {
                foreach (T precievedGeometry in subGmObjects)
                {
                    gmObject.FEMeshSizeParams.AddGmObject(precievedGeometry, true, stamp, false);
                }

                gmObject.FEMeshSizeParams.RemoveGmObject(gmObject, true, stamp, false);
            }

            if (gmObject.FEMeshTypeParams != null)
            {
                foreach (T precievedGeometry in subGmObjects)
                {
                    gmObject.FEMeshTypeParams.AddGmObject(precievedGeometry, true, stamp, false);
                }

                gmObject.FEMeshTypeParams.RemoveGmObject(gmObject, true, stamp, false);
            }

            // inherit analytic links (AmLoads, AmMonitors etc.)
            foreach (T precievedGeometry in subGmObjects)
            {
                // Each condition and monitor of the original is added to each piece.
                foreach (AmCondition amCondition in gmObject.AmConditions)
                {
                    amCondition.AddGeometrySubject(precievedGeometry, true, stamp);
                }
                foreach (AmMonitor amMonitor in gmObject.AmMonitors)
                {
                    amMonitor.AddGeometrySubject(precievedGeometry, true, stamp);
                }
            }

            // Copies are iterated because removing the original changes the collections it reads
            // from.
            foreach (AmCondition amCondition in gmObject.AmConditions.ToArray())
            {
                amCondition.RemoveGeometrySubject(gmObject, true, stamp);
            }

            foreach (AmMonitor amMonitor in gmObject.AmMonitors.ToArray())
            {
                amMonitor.RemoveGeometrySubject(gmObject, true, stamp);
            }

            if (gmObject.AmSelection != null)
            {
                // The analytic selection gets the pieces, then loses the original, in the same
                // order as the containers above.
                foreach (GmObject precievedGeometry in subGmObjects)
                {
                    gmObject.AmSelection.AddGeometrySubject(precievedGeometry, true, stamp);
                }

                gmObject.AmSelection.RemoveGeometrySubject(gmObject, true, stamp);
            }
        }

        #endregion topology structure


        #region surface subdivision
        public static bool SubdivideSurfaceByCurve(GmSurface surface, GmCurve subdividingCurve, CommandStamp stamp, out List<GmSurface> subSurfaces)
        {
            subSurfaces = null;
            if (stamp != null)
            {
                DataCenter.Instance.GmSurfaces.Save(surface, stamp);
            }

            return false;
        }

        /// <summary>
        /// Splits a surface into divisions strips between two of its outer boundary curves. Both
        /// curves are cut into equal parts, intervening curves join matching division points, and
        /// each strip is built as a surface of the same kind as the original. The strips then
        /// replace the original in its parent solids.
        /// </summary>
        public static bool SubdivideSurface(
          GmSurface surface, GmSimpleCurve firstCurve, GmSimpleCurve secondCurve, int divisions,
          bool showBox, CommandStamp stamp, out List<GmSurface> subSurfaces)
        {
            subSurfaces = null;
            if (stamp != null)
            {
                DataCenter.Instance.GmSurfaces.Save(surface, stamp);
            }

            // The surface and both curves are unselected before splitting, as the curve
            // subdivision methods do for their own curve.
            surface.Unselect();
            firstCurve.Unselect();
            secondCurve.Unselect();

            // Both curves must be outer edges of the surface. The positions and flags read here
            // decide how the pieces are paired.
            int firstCurveIndex = surface.OuterBoundary.Edges.IndexOf(firstCurve);
            bool firstCurveOrientation = surface.OuterBoundary.EdgesOrientations[firstCurveIndex];
            int secondCurveIndex = surface.OuterBoundary.Edges.IndexOf(secondCurve);
            bool secondCurveOrientation = surface.OuterBoundary.EdgesOrientations[secondCurveIndex];

            //assure firstCurveIndex is lower index
            if (firstCurveIndex > secondCurveIndex)
            {
                // After the swap the first curve always has the lower boundary index, so the index
                // sums below do not depend on the order of the arguments.
                swapCurves(ref firstCurve, ref firstCurveIndex, ref firstCurveOrientation, ref secondCurve, ref secondCurveIndex, ref secondCurveOrientation);
            }

            var subCurvesFirst = new List<GmCurve>();
            var subCurvesSecond = new List<GmCurve>();

            // Each curve is cut into divisions equal parts. The simple curve overload also inserts
            // the pieces into the surface boundary, which the index lookups below rely on.
            if (!firstCurve.Subdivide(
                      new CcSubdivisionParameters_Curves { Divisions = divisions, Method = CcSubdivisionMethod_Curves.Divisions },
                      showBox, stamp, out subCurvesFirst))
            {
                return false;
            }

            if (!secondCurve.Subdivide(
                      new CcSubdivisionParameters_Curves { Divisions = divisions, Method = CcSubdivisionMethod_Curves.Divisions },
                      showBox, stamp, out subCurvesSecond))
            {
                return false;
            }

            // The configuration is told apart only by the edge index sum. On a four-edge boundary,
            // edges 1 and 3 give 4 (along) and edges 0 and 2 give 2 (across). Any other sum gives
            // straight lines and a plain surface.
            bool dividingAlongExt = firstCurveIndex + secondCurveIndex == 4;
            bool dividingOppExt = firstCurveIndex + secondCurveIndex == 2;

            GmSimpleCurve interveningCurve = null;
            //boundary subcurves must be retrieved in correct order - from 0-th index to N-th index
            //listOfSubCurvesFirst follows the orientation of the curve (first-last or last-first)
            //listOfSubCurvesSecond always follows last-first

            subSurfaces = new List<GmSurface>();
            CcVector3d extrusionVector = CcVector3d.Unset;
            CcLine axisOfRevolution = CcLine.Unset;
            double axisAngle = 0;

            for (int curveIndex = 0; curveIndex < subCurvesFirst.Count; curveIndex++)
            {
                var surfaceBoundaryEdges = new List<GmSimpleCurve>();

                // Pieces are paired in strip order: the first list is read in traversal order and
                // the second in reverse. Example: three divisions, both flags positive, curveIndex
                // 0 pairs first[0] with second[2].
                int firstSubCurveIndex = firstCurveOrientation ? curveIndex : subCurvesFirst.Count - 1 - curveIndex;
                int secondSubCurveIndex = secondCurveOrientation ? subCurvesSecond.Count - 1 - curveIndex : curveIndex;
                var splittedSurfaceCurveFirst = subCurvesFirst[firstSubCurveIndex] as GmSimpleCurve;
                var splittedSurfaceCurveSecond = subCurvesSecond[secondSubCurveIndex] as GmSimpleCurve;

                // The first strip also takes the boundary edges that lie outside the two curves.
                // The walk starts just after the second curve's piece and goes around, wrapping at
                // the end of the list, until it reaches the first curve's piece.
                if (curveIndex == 0)
                {
                    int currentIndex = surface.OuterBoundary.Edges.IndexOf(splittedSurfaceCurveFirst);
                    int lastIndex = surface.OuterBoundary.Edges.IndexOf(splittedSurfaceCurveSecond);

                    // Returns -1 when a piece is not in the outer boundary, which means the
                    // boundary was not updated by the subdivision, so the method stops.
                    if (currentIndex == -1 || lastIndex == -1)
                    {
                        Debugger.Break();
                        return false;
                    }

                    while (true)
                    {
                        lastIndex++;

                        if (lastIndex == surface.OuterBoundary.Edges.Count)
                        {
                            lastIndex = 0;
                        }

                        if (currentIndex == lastIndex)
                        {
                            break;
                        }

                        surfaceBoundaryEdges.Add(surface.OuterBoundary.Edges[lastIndex]);
                    }
                }
                else
                {
                    // Each strip after the first begins with the intervening curve that closed the
                    // previous strip.
                    surfaceBoundaryEdges.Add(interveningCurve);
                }

                surfaceBoundaryEdges.Add(splittedSurfaceCurveFirst); //orientation is always followed-up

                // The last strip closes with the remaining boundary edges, walked from just after
                // the first curve's piece around to the second curve's piece.
                if (curveIndex == subCurvesFirst.Count - 1)
                {
                    int currentIndex = surface.OuterBoundary.Edges.IndexOf(splittedSurfaceCurveFirst);
                    int lastIndex = surface.OuterBoundary.Edges.IndexOf(splittedSurfaceCurveSecond);

                    if (currentIndex == -1 || lastIndex == -1)
                    {
                        Debugger.Break();
                        return false;
                    }

                    while (true)
                    {
                        currentIndex++;

                        if (currentIndex == surface.OuterBoundary.Edges.Count)
                        {
                            currentIndex = 0;
                        }

                        if (currentIndex == lastIndex)
                        {
                            break;
                        }

                        surfaceBoundaryEdges.Add(surface.OuterBoundary.Edges[currentIndex]);
                    }
                }
                else
                {
                    // Inner strips are closed by a new intervening curve. That curve is registered
                    // and is also the opening edge of the next strip.
                    GmSimpleCurve newInterveningCurve = createInterveningCurveForSurfaceSubdivision(surface, splittedSurfaceCurveFirst, splittedSurfaceCurveSecond,
                                dividingAlongExt, dividingOppExt, curveIndex, divisions, stamp, out extrusionVector, out axisOfRevolution, out axisAngle);

                    if (newInterveningCurve != null)
                    {
                        surfaceBoundaryEdges.Add(newInterveningCurve);
                        interveningCurve = newInterveningCurve;
                        DataCenter.Instance.GmCurves.Add(newInterveningCurve, stamp != null, stamp);
                    }
                }

                surfaceBoundaryEdges.Add(splittedSurfaceCurveSecond);

                // An extruded strip is built only when an extrusion vector came back. When
                // dividing across, the first edge is moved to the end of the list before creation.
                if (surface is GmExtrudedSurface && !extrusionVector.IsUnset)
                {
                    if (dividingOppExt)
                    {
                        var list = surfaceBoundaryEdges.ToList();
                        var first = list.First();
                        list.RemoveAt(0);
                        list.Add(first);
                        surfaceBoundaryEdges = list;
                    }

                    // A strip that cannot be built as an extruded surface is left out of the
                    // result.
                    CcExtrudedSurface extruded = CcExtrudedSurface.Create(surfaceBoundaryEdges.Select(c => c.CcSimpleCurve).ToArray(), extrusionVector);
                    if (extruded != null)
                    {
                        GmExtrudedSurface gmSurface = new GmExtrudedSurface(extruded, null, stamp, true);
                        DataCenter.Instance.GmSurfaces.Add(gmSurface, stamp != null, stamp);
                        subSurfaces.Add(gmSurface);
                    }
                    else
                    {
                        Debugger.Break();
                    }
                }
                else if (surface is GmRevolvedSurface && axisOfRevolution != CcLine.Unset)
                {
                    // Same reordering as the extruded case, then the strip is built from the
                    // returned axis and angle.
                    if (dividingOppExt)
                    {
                        var list = surfaceBoundaryEdges.ToList();
                        var first = list.First();
                        list.RemoveAt(0);
                        list.Add(first);
                        surfaceBoundaryEdges = list;
                    }

                    CcRevolvedSurface revolved = CcRevolvedSurface.Create(surfaceBoundaryEdges.Select(c => c.CcSimpleCurve).ToArray(), axisOfRevolution, axisAngle);
                    if (revolved != null)
                    {
                        GmRevolvedSurface gmSurface = new GmRevolvedSurface(revolved, null, stamp, true);
                        DataCenter.Instance.GmSurfaces.Add(gmSurface, stamp != null, stamp);
                        subSurfaces.Add(gmSurface);
                    }
                    else
                    {
                        Debugger.Break();
                    }
                }
                else if (surface is GmTrimSurface)
                {
                    // A trim surface keeps its background surface. Only a new outer trim boundary
                    // is formed from the strip edges.
                    CcSurfaceBoundary newOuterBoundary = CcTrimHoleTool.SetupSurfaceBoundary(
                              surfaceBoundaryEdges.Select(l => l.CcSimpleCurve).ToList());
                    var newCcSurface = CcTrimSurface.Create((surface as GmTrimSurface).BackgroundSurface.CcSurface, newOuterBoundary, CcSurfaceMeshLevel.All);
                    if (newCcSurface != null)
                    {
                        // The background surface's edges and vertices are locked after the trim
                        // surface is created, as the comment below explains.
                        CcTrimHoleTool.FixEdgeOrientationsBetweenTrimAndBgSurfaces(newCcSurface);
                        //Geometry is locked - shouldn't be changed by ccOperations, eg.CcSurfaceCreator.Create(newSimpleCurves)
                        foreach (GmSimpleCurve line in (surface as GmTrimSurface).BackgroundSurface.OuterBoundary.Edges)
                        {
                            line.IsLocked = true;
                        }

                        foreach (GmPoint point in (surface as GmTrimSurface).BackgroundSurface.OuterBoundary.Vertices)
                        {
                            point.IsLocked = true;
                        }

                        GmSurface newSurface = new GmTrimSurface(newCcSurface, null, stamp, false);
                        DataCenter.Instance.GmSurfaces.Add(newSurface, stamp != null, stamp);
                        subSurfaces.Add(newSurface);
                    }
                }
                else
                {
                    // Other surfaces are rebuilt directly from the strip edges.
                    GmSurface newSurface = GmSurface.Create(surfaceBoundaryEdges, null, stamp, true);
                    if (newSurface != null)
                    {
                        DataCenter.Instance.GmSurfaces.Add(newSurface, stamp != null, stamp);
                        subSurfaces.Add(newSurface);
                    }
                }
            }

            // The original outer edges no longer list the surface as parent. Pieces inserted into
            // its boundary are included, since they are now in its edge list.
            foreach (GmSimpleCurve curve in surface.OuterBoundary.Edges)
            {
                curve.RemoveParentSurface(surface, stamp);
            }

            if (surface.ParentSolids != null)
            {
                // A copy of the solid list is used because the surface is removed from each solid
                // inside the loop.
                foreach (GmSolid parentSolid in surface.ParentSolids.ToArray())
                {
                    foreach (GmSolidBoundary boundary in parentSolid.AllBoundaries)
                    {
                        if (boundary.Faces.Contains(surface))
                        {
                            // The surface is removed from the Gm and Cc face lists and the Cc
                            // orientation list at the same index, and the strips are inserted
                            // there, so the three lists stay aligned.
                            int index = boundary.Faces.IndexOf(surface);
                            bool orientation = boundary.FacesOrientations[index];
                            boundary.Faces.RemoveAt(index);
                            boundary.CcSolidBoundary.Faces.RemoveAt(index);
                            boundary.CcSolidBoundary.FacesOrientations.RemoveAt(index);
                            surface.RemoveParentSolid(parentSolid, stamp);
                            foreach (GmSurface resultingSurface in subSurfaces)
                            {
                                // A strip whose normal at its centroid is antiparallel
                                // (IsParallelTo returns -1) to the original's normal gets the
                                // opposite orientation flag. Otherwise it takes the original flag.
                                bool actualNormal = surface.CcSurface.NormalAtCentroid.IsParallelTo(resultingSurface.CcSurface.NormalAtCentroid) == -1 ? !orientation : orientation;

                                resultingSurface.AddParentSolid(parentSolid);
                                boundary.CcSolidBoundary.Faces.Insert(index, resultingSurface.CcSurface);
                                boundary.CcSolidBoundary.FacesOrientations.Insert(index, actualNormal);
                                boundary.Faces.Insert(index, resultingSurface);
                                index++;

                            }

                            // Change notifications are raised only after all strips are in place.
                            boundary.RaisePropertyChanged(() => boundary.FacesOrientationsText);
                            boundary.RaisePropertyChanged(() => boundary.Faces);

                            break;
                        }
                    }
                }
            }
            return true;
        }
        #endregion surface subdivision

        #region Subdivide all sections to 2 parts

        public static void SubdivideAllClosedCurvesToTwoParts(CommandStamp stamp)
        {
            // Each closed curve is cut into two halves, after which matching ruled surfaces and 2D
            // interfaces are rebuilt from the halves.
            var subdivisionParameters = new CcSubdivisionParameters_Curves
            {
                Divisions = 2,
                Method = CcSubdivisionMethod_Curves.Divisions
            };

            Dictionary<GmSimpleCurve, List<GmSimpleCurve>> dictionaryCurveToSubCurves = new Dictionary<GmSimpleCurve, List<GmSimpleCurve>>();

            //Subdivide all closed curves, that's all that model needed (circle to be in 2 parts).
            foreach (GmCurve closedCurve in DataCenter.Instance.GmCurves.Where(c => c.IsClosed).ToList())
            {
                // Only closed simple curves are split. The map from each original to its halves
                // drives both the surface and the interface rebuilding below.
                var gmCurve = closedCurve as GmSimpleCurve;
                List<GmCurve> subGmSimpleCurves;
                if (gmCurve != null && gmCurve.Subdivide(subdivisionParameters, false, stamp, out subGmSimpleCurves))
                {
                    dictionaryCurveToSubCurves[gmCurve] = subGmSimpleCurves.OfType<GmSimpleCurve>().ToList();
                }
            }

            var subdividedSurfaces = new List<GmSurface>();
            foreach (var ruledSurface in DataCenter.Instance.GmSurfaces.OfType<GmRuledSurface>().ToList())
            {
                // A ruled surface is replaced only when it has more than four outer edges and both
                // guide curves were split.
                if (ruledSurface.OuterBoundary.Edges.Count > 4 &&
                    ruledSurface.FirstCurve is GmSimpleCurve firstGuideCurve && dictionaryCurveToSubCurves.ContainsKey(firstGuideCurve) &&
                    ruledSurface.SecondCurve is GmSimpleCurve secondGuideCurve && dictionaryCurveToSubCurves.ContainsKey(secondGuideCurve))
                {
                    var newSubSurfaces = new List<GmSurface>();

                    // Both guide curves were split above, which the condition has checked.
                    var curvesL = dictionaryCurveToSubCurves[firstGuideCurve];
                    var curvesR = dictionaryCurveToSubCurves[secondGuideCurve];
                    if (curvesL.Count == curvesR.Count)
                    {
                        // Halves are matched by their centre points. dif1 scores the direct
                        // pairing and dif2 the crossed one. Example: left centres (0,0) and
                        // (0,10), right (5,10) and (5,0). dif1 = 125 + 125 = 250 and dif2 = 25 +
                        // 25 = 50, so the right halves are swapped.
                        CcPoint3d l1StartPoint = curvesL[0].CenterPoint;
                        CcPoint3d l1EndPoint = curvesL[1].CenterPoint;

                        CcPoint3d r1StartPoint = curvesR[0].CenterPoint;
                        CcPoint3d r1EndPoint = curvesR[1].CenterPoint;

                        double dif1 = (l1StartPoint - r1StartPoint).SquareLength + (l1EndPoint - r1EndPoint).SquareLength;
                        double dif2 = (l1StartPoint - r1EndPoint).SquareLength + (l1EndPoint - r1StartPoint).SquareLength;

                        //turn the order of sides so that sides in the same place have closes resulting boundary curve
                        if (dif1 > dif2)
                        {
                            GmSimpleCurve temp = curvesR[0];
                            curvesR[0] = curvesR[1];
                            curvesR[1] = temp;
                        }

                        for (int i = 0; i < curvesL.Count; i++)
                        {
                            GmSimpleCurve c1 = curvesL[i];
                            GmSimpleCurve c3 = curvesR[i];

                            // The halves stop listing the old surface as parent before they are
                            // used in new surfaces.
                            c1.RemoveParentSurface(ruledSurface);
                            c3.RemoveParentSurface(ruledSurface);

                            // Any simple curve that already joins the two start points, or the two
                            // end points, is reused as a side. A missing one is made as a new
                            // line.
                            GmSimpleCurve existingStartCurve = DataCenter.Instance.GmCurves.OfType<GmSimpleCurve>().FirstOrDefault(c => c.AllVertices.Contains(c1.StartPoint) && c.AllVertices.Contains(c3.StartPoint));
                            GmSimpleCurve existingEndCurve = DataCenter.Instance.GmCurves.OfType<GmSimpleCurve>().FirstOrDefault(c => c.AllVertices.Contains(c1.EndPoint) && c.AllVertices.Contains(c3.EndPoint));
                            GmSimpleCurve startSide;
                            GmSimpleCurve endSide;
                            if (existingStartCurve != null || existingEndCurve != null)
                            {
                                // If neither straight pairing has an existing curve, the halves
                                // may run in opposite directions, so the cross pairings (start to
                                // end, end to start) are tried in the else branch.
                                startSide = existingStartCurve ?? new GmLineCurve(c1.StartPoint, c3.StartPoint, null, null, false);
                                endSide = existingEndCurve ?? new GmLineCurve(c1.EndPoint, c3.EndPoint, null, null, false);
                            }
                            else
                            {
                                //sides connect the opposite ends
                                existingStartCurve = DataCenter.Instance.GmCurves.OfType<GmSimpleCurve>().FirstOrDefault(c => c.AllVertices.Contains(c1.StartPoint) && c.AllVertices.Contains(c3.EndPoint));
                                startSide = existingStartCurve ?? new GmLineCurve(c1.StartPoint, c3.EndPoint, null, null, false);
                                existingEndCurve = DataCenter.Instance.GmCurves.OfType<GmSimpleCurve>().FirstOrDefault(c => c.AllVertices.Contains(c1.EndPoint) && c.AllVertices.Contains(c3.StartPoint));
                                endSide = existingEndCurve ?? new GmLineCurve(c1.EndPoint, c3.StartPoint, null, null, false);
                            }

                            // Reused sides also drop the old surface as parent.
                            if (existingStartCurve != null && existingStartCurve.ParentSurfaces.Contains(ruledSurface))
                            {
                                existingStartCurve.RemoveParentSurface(ruledSurface);
                            }

                            if (existingEndCurve != null && existingEndCurve.ParentSurfaces.Contains(ruledSurface))
                            {
                                existingEndCurve.RemoveParentSurface(ruledSurface);
                            }

                            // Each new quad surface is bounded by a half, a side, the opposite
                            // half and the other side, and is registered without a stamp.
                            var newSubSurface = GmSurface.Create(new[] { c1, startSide, c3, endSide });
                            if (newSubSurface != null)
                            {
                                DataCenter.Instance.GmSurfaces.Add(newSubSurface);
                                newSubSurfaces.Add(newSubSurface);
                            }
                        }
                    }

                    // Each parent solid swaps the old surface for the new quads. Then the
                    // non-geometry links move to the quads and are cleared on the original.
                    foreach (var solid in ruledSurface.ParentSolids.ToArray())
                    {
                        solid.OuterBoundary.ReplaceSurfaceByMore(ruledSurface, newSubSurfaces);
                    }
                    subdividedSurfaces.Add(ruledSurface);

                    ruledSurface.CopyAllNonGeometryLinks(newSubSurfaces.OfType<GmObject>().ToList(), stamp, AssignItemsEnum.All);
                    ruledSurface.ClearAllNonGeometryLinks(stamp);
                }
            }

            // Old surfaces are removed after all replacements. Edges that still list the old
            // surface as parent are removed with it, while halves and reused sides were detached
            // above and stay.
            foreach (var subdividedSurface in subdividedSurfaces)
            {
                foreach (var c in subdividedSurface.OuterBoundary.Edges)
                {
                    if (c.ParentSurfaces.Contains(subdividedSurface) && DataCenter.Instance.GmCurves.Contains(c))
                    {
                        DataCenter.Instance.GmCurves.Remove(c.Id);
                    }
                }

                DataCenter.Instance.GmSurfaces.Remove(subdividedSurface.Id);
            }

            var subdividedInterfaces2d = new List<GmInterface2d>();
            //Interfaces 2d of subdivided curves are subdivided as well and inherit links of the original ones
            foreach (var interface2d in DataCenter.Instance.GmInterfaces2d.ToList())
            {
                // A 2D interface is rebuilt only when both of its curves were split. The halves
                // are paired by index, without the centre matching used for surfaces.
                if (dictionaryCurveToSubCurves.ContainsKey(interface2d.FirstCurve) && dictionaryCurveToSubCurves.ContainsKey(interface2d.SecondCurve))
                {
                    List<GmInterface2d> newInterfaces1d = new List<GmInterface2d>();
                    var curvesL = dictionaryCurveToSubCurves[interface2d.FirstCurve];
                    var curvesR = dictionaryCurveToSubCurves[interface2d.SecondCurve];

                    if (curvesL.Count == curvesR.Count)
                    {
                        for (int i = 0; i < curvesL.Count; i++)
                        {

                            CcInterface2d ccInterface2d = CcInterface2d.Create(curvesL[i].CcSimpleCurve, curvesR[i].CcSimpleCurve);
                            if (ccInterface2d != null)
                            {
                                GmInterface2d gmInterface2d = new GmInterface2d(ccInterface2d, null, true, null, false);
                                newInterfaces1d.Add(gmInterface2d);
                                DataCenter.Instance.GmInterfaces2d.Add(gmInterface2d);
                            }
                        }
                    }

                    // Links are moved with a null stamp, then the non-geometry links are copied
                    // and cleared with the caller's stamp. The old interfaces are removed after
                    // the loop.
                    ResolveLinksAfterSubdivision(interface2d, newInterfaces1d, null);
                    subdividedInterfaces2d.Add(interface2d);
                    interface2d.CopyAllNonGeometryLinks(newInterfaces1d.OfType<GmObject>().ToList(), stamp, AssignItemsEnum.All);
                    interface2d.ClearAllNonGeometryLinks(stamp);
                }
            }

            foreach (var interface2d in subdividedInterfaces2d)
            {
                DataCenter.Instance.GmInterfaces2d.Remove(interface2d.Id);
            }
        }
        #endregion

        #region light operations

        #region Msgs to Output window

        private static void writeToOutput(string text)
        {
        }

        #endregion Msgs to Output window

        private static string getType(GmObject gmObject)
        {
            // Any object that is not a solid is labelled as an interface 3d in output messages.
            return gmObject is GmSolid ? "solid" : "interface 3d";
        }

        public static void MakeExtrudable(IEnumerable<GmSolid> solids, IEnumerable<GmInterface3d> interfaces3d,
                                          CommandStamp stamp,
                                          out List<GmObject> fixedGmObjects, out List<GmObject> unfixedGmObjects,
                                          out List<GmObject> alreadyExtrudableGmObjects, out string error)
        {
            // When both input lists are null or empty, all three lists stay null and error stays
            // empty.
            error = string.Empty;
            fixedGmObjects = null;
            unfixedGmObjects = null;
            alreadyExtrudableGmObjects = null;

            if ((solids == null || solids.Count() == 0) && (interfaces3d == null || interfaces3d.Count() == 0))
            {
                return;
            }

            fixedGmObjects = new List<GmObject>();
            unfixedGmObjects = new List<GmObject>();
            alreadyExtrudableGmObjects = new List<GmObject>();

            #region 1 fill candidates

            // Each candidate maps to its surface pairs that are directly extrudable or extrudable
            // after reordering. FE mesh extrusion solids get one item with the FE flag set.
            Dictionary<GmObject, List<CcExtrudable3dItem>> ccObjectToSurfaces = GetExtrudableCandidates(solids, interfaces3d, out error);

            // With no candidates at all, every input object is reported as unfixed. The later
            // steps then find nothing, and the duplicates added at the end are removed by
            // Distinct.
            if (ccObjectToSurfaces.Count == 0)
            {
                if (solids != null)
                {
                    unfixedGmObjects.AddRange(solids);
                }

                if (interfaces3d != null)
                {
                    unfixedGmObjects.AddRange(interfaces3d);
                }
            }

            #endregion 1 fill candidates

            #region 2 action

            List<GmObject> orderOfProcessedCandidates = new List<GmObject>();

            // gmSurfacesAdded holds surfaces whose edge order is settled and must not change
            // again. nextSurfaces is the stack from which propagation goes on to neighbouring
            // candidates.
            HashSet<GmSurface> gmSurfacesAdded = new HashSet<GmSurface>();
            var nextSurfaces = new Stack<GmSurface>();

            #region 2.1 handle FE mesh extrusions

            Dictionary<GmSurface, int> repetitions;

            foreach (var iterValues in
                  ccObjectToSurfaces.Where(c => c.Value.Any(l => l.IsFEMeshExtrusion)).ToList())
            {
                var ccObject = iterValues.Key;
                var surfacesItem = iterValues.Value;
                orderOfProcessedCandidates.Add(ccObject);

                if (surfacesItem.Count == 1) //always is so
                {
                    // FE mesh extrusion solids are handled first because their base and target
                    // surfaces are fixed by the mesh settings.
                    bool add2nextSurfaces = false;
                    CcExtrudable3dItem extrudable3dItem = surfacesItem[0];
                    // A Direct pair is already usable: both surfaces become settled and the solid
                    // counts as already extrudable.
                    if (extrudable3dItem.Extrudability == CcExtrudability.Direct)
                    {
                        alreadyExtrudableGmObjects.Add(ccObject);
                        gmSurfacesAdded.Add(extrudable3dItem.BaseSurface);
                        gmSurfacesAdded.Add(extrudable3dItem.TargetSurface);
                        add2nextSurfaces = true;
                        writeToOutput(string.Format("Directly extrudable solid Id={0} with FE mesh params Id={1}.",
                                            ccObject.Id, ccObject.FEMeshExtrusionParams.Id));
                    }
                    else if (extrudable3dItem.Extrudability == CcExtrudability.ReorderNeeded)
                    {
                        if (!gmSurfacesAdded.Contains(extrudable3dItem.TargetSurface))
                        {
                            // ReorderNeeded reorders the target surface's edges against the base
                            // surface, but only when the target is not settled yet. If
                            // setSurfacesExtrudable fails, nothing is added.
                            if (setSurfacesExtrudable(extrudable3dItem.TargetSurface, extrudable3dItem.BaseSurface, stamp))
                            {
                                gmSurfacesAdded.Add(extrudable3dItem.BaseSurface);
                                gmSurfacesAdded.Add(extrudable3dItem.TargetSurface);
                                extrudable3dItem.Extrudability = CcExtrudability.Direct;
                                fixedGmObjects.Add(ccObject);
                                add2nextSurfaces = true;
                                writeToOutput(string.Format("Reordered surface Id={0} of solid Id={1} with FE mesh params Id={2}.",
                                                    extrudable3dItem.TargetSurface.Id, ccObject.Id, ccObject.FEMeshExtrusionParams.Id));
                            }
                        }
                    }

                    if (add2nextSurfaces)
                    {
                        // The target surface seeds propagation. Items of other candidates that use
                        // the same surface are reset to None, because its edges may have just
                        // changed, so their extrudability is computed again when they are reached.
                        nextSurfaces.Push(extrudable3dItem.TargetSurface);
                        foreach (var other3dItems in ccObjectToSurfaces)
                        {
                            if (other3dItems.Key != iterValues.Key)
                            {
                                foreach (var item in other3dItems.Value)
                                {
                                    if (item.BaseSurface == extrudable3dItem.TargetSurface || item.TargetSurface == extrudable3dItem.TargetSurface)
                                    {
                                        var type = getType(other3dItems.Key);
                                        writeToOutput(string.Format("Touched {0} Id={1} where its extrudibility is needed to be recalculated", type, other3dItems.Key.Id));
                                        item.Extrudability = CcExtrudability.None;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            #endregion 2.1 handle FE mesh extrusions

            // Logs the stack contents, built with the shared ToStringSeparatedByComma helper.
            writeToOutput(string.Format("Next surfaces ({0}): {1}", nextSurfaces.Count, nextSurfaces.Select(s => s.Id).ToArray().ToStringSeparatedByComma(null, null, true)));

            #region 2.2. while there are surfaces to process, do next:

            string recalculationError;

            // Propagation: each popped surface looks for a candidate without FE items that has a
            // pair touching it. That pair's opposite surface is aligned, settled and pushed, so
            // alignment spreads through connected objects.
            while (nextSurfaces.Count > 0)
            {
                GmObject toBeProccesedCandidate = null;
                CcExtrudable3dItem surface2d = null;

                GmSurface nextSurface = nextSurfaces.Pop();

                // Once a candidate is chosen, a later solid cannot replace it, but a later
                // interface can. The last matching interface therefore wins over any solid.
                foreach (var iterValues in
                  ccObjectToSurfaces.Where(c => c.Value.Any(l => !l.IsFEMeshExtrusion)).ToList())
                {
                    var candidate = iterValues.Key;
                    var surfacesItem = iterValues.Value;

                    foreach (CcExtrudable3dItem item in surfacesItem)
                    {
                        if (toBeProccesedCandidate == null || candidate is GmInterface3d) //solid is not used if interface can be used
                        {
                            if (item.BaseSurface == nextSurface || item.TargetSurface == nextSurface)
                            {
                                toBeProccesedCandidate = candidate;
                                surface2d = item;
                            }
                        }
                    }
                }

                if (toBeProccesedCandidate == null)
                {
                    writeToOutput(string.Format("Next candidate with surface {0} was not found. Continue...", nextSurface.Id));
                }
                else
                {
                    orderOfProcessedCandidates.Add(toBeProccesedCandidate);
                    writeToOutput(string.Format("Next candidate is {0} ID={1}", getType(toBeProccesedCandidate), toBeProccesedCandidate.Id));

                    // A reset pair is checked again using only its two surfaces.
                    if (surface2d.Extrudability == CcExtrudability.None)
                    {
                        //recompute extrudability
                        surface2d.Extrudability = CcExtrudabilityHelper.GetExtrudability(surface2d.BaseSurface.CcSurface, surface2d.TargetSurface.CcSurface, out recalculationError);
                        writeToOutput(string.Format("Recalculated extrudability to {0}", surface2d.Extrudability));
                    }

                    /////////////////
                    //process opposite surface of the candidate
                    GmSurface oppositeSurface = surface2d.BaseSurface != nextSurface ? surface2d.BaseSurface : surface2d.TargetSurface;

                    // If the opposite surface is already settled, nothing is changed, and the
                    // candidate stays in the map for the ordering step below.
                    if (gmSurfacesAdded.Contains(oppositeSurface))
                    {
                        writeToOutput(string.Format("Opposite surface {0} of next candidate {1} {2} is touched.", oppositeSurface.Id, getType(toBeProccesedCandidate), toBeProccesedCandidate.Id));
                    }
                    else
                    {
                        // Only Direct or ReorderNeeded pairs continue. Others are removed from the
                        // map without being reported, and end up unfixed in the finish step.
                        if (surface2d.Extrudability == CcExtrudability.Direct || surface2d.Extrudability == CcExtrudability.ReorderNeeded)
                        {
                            //reorder opposite surface if needed
                            if (surface2d.Extrudability == CcExtrudability.ReorderNeeded)
                            {
                                // The opposite surface is aligned to the popped one, and other
                                // pairs using this pair's target surface are reset to be checked
                                // again.
                                setSurfacesExtrudable(oppositeSurface, nextSurface, stamp);
                                writeToOutput(string.Format("Reordered surface Id={0} of next candidate. Opposite surface is Id={1}.", oppositeSurface.Id, nextSurface.Id));
                                surface2d.Extrudability = CcExtrudability.Direct;
                                fixedGmObjects.Add(toBeProccesedCandidate);
                                foreach (var iterValues in
                                  ccObjectToSurfaces.Where(c => c.Value.Any(l => !l.IsFEMeshExtrusion)).ToList())
                                {
                                    if (iterValues.Key != toBeProccesedCandidate)
                                    {
                                        foreach (var item in iterValues.Value)
                                        {
                                            if (item.BaseSurface == surface2d.TargetSurface || item.TargetSurface == surface2d.TargetSurface)
                                            {
                                                item.Extrudability = CcExtrudability.None;
                                                var type = getType(iterValues.Key);
                                                writeToOutput(string.Format("Touched {0} Id={1} where its extrudibility is needed to be recalculated", type, iterValues.Key.Id));
                                            }
                                        }
                                    }
                                }
                            }

                            bool secondIntfChanged = false;
                            if (toBeProccesedCandidate is GmInterface3d)
                            {
                                // An interface may also need its two sides swapped. A swap makes
                                // it count as fixed instead of already extrudable.
                                secondIntfChanged = swapInterface3dSurfacesIfNeeded(toBeProccesedCandidate as GmInterface3d, stamp);
                                if (secondIntfChanged)
                                {
                                    fixedGmObjects.Add(toBeProccesedCandidate);
                                }
                            }

                            if (surface2d.Extrudability == CcExtrudability.Direct && !secondIntfChanged)
                            {
                                alreadyExtrudableGmObjects.Add(toBeProccesedCandidate);
                            }
                            // The opposite surface is now settled and pushed, so propagation
                            // continues from it.
                            gmSurfacesAdded.Add(oppositeSurface);
                            nextSurfaces.Push(oppositeSurface);
                        }

                        // Once processed, a candidate is removed so that it is not picked again
                        // from another surface.
                        ccObjectToSurfaces.Remove(toBeProccesedCandidate);
                    }
                }
            }

            #endregion

            #region 3 order the remaining candidates (all surfaces are already added). The algorithm starts with the candidate having the lowest occurance

            // Ordering step: for candidates without FE items, counts how many pairs use each
            // surface that is not settled yet.
            repetitions = new Dictionary<GmSurface, int>();

            List<KeyValuePair<GmObject, List<CcExtrudable3dItem>>> candidates =
                ccObjectToSurfaces.Where(c => c.Value.All(l => !l.IsFEMeshExtrusion)).ToList();

            foreach (var iterValues in candidates)
            {
                var surfacesItem = iterValues.Value;//guaranteed no more than 2 surfaces
                foreach (CcExtrudable3dItem item in surfacesItem)
                {
                    foreach (GmSurface surface in new GmSurface[] { item.BaseSurface, item.TargetSurface })
                    {
                        if (!gmSurfacesAdded.Contains(surface))
                        {
                            if (!repetitions.ContainsKey(surface))
                            {
                                repetitions[surface] = 1;
                            }
                            else
                            {
                                repetitions[surface]++;
                            }
                        }
                    }
                }
            }

            // Each round takes the least used surface; OrderBy keeps dictionary order among ties.
            // For each candidate with a pair using that surface, the first such pair is handled.
            while (repetitions.Count > 0)
            {
                var minSurface = repetitions.OrderBy(s => s.Value).FirstOrDefault();
                GmSurface surface = minSurface.Key;

                List<KeyValuePair<GmObject, List<CcExtrudable3dItem>>> toRemove = new List<KeyValuePair<GmObject, List<CcExtrudable3dItem>>>();

                foreach (var iterValues in candidates)
                {
                    var candidate = iterValues.Key;
                    var surfacesItem = iterValues.Value;
                    foreach (CcExtrudable3dItem item in surfacesItem)
                    {
                        if (item.BaseSurface == surface || item.TargetSurface == surface)
                        {
                            orderOfProcessedCandidates.Add(candidate);

                            // A pair reset earlier is checked again before it is used.
                            if (item.Extrudability == CcExtrudability.None)
                            {
                                item.Extrudability = CcExtrudabilityHelper.GetExtrudability(item.BaseSurface.CcSurface, item.TargetSurface.CcSurface, out recalculationError);
                            }
                            if (item.Extrudability == CcExtrudability.Direct || item.Extrudability == CcExtrudability.ReorderNeeded)
                            {
                                GmSurface oppositeSurface = item.BaseSurface != surface ? item.BaseSurface : item.TargetSurface;

                                // The opposite surface's count drops by one, and the entry is
                                // removed when it reaches zero.
                                if (repetitions.ContainsKey(oppositeSurface))
                                {
                                    if (repetitions[oppositeSurface] == 1)
                                    {
                                        repetitions.Remove(oppositeSurface);
                                    }
                                    else
                                    {
                                        repetitions[oppositeSurface]--;
                                    }
                                }

                                // If the opposite surface is settled, only a Direct pair is
                                // reported. continue then goes to the candidate's next pair, so
                                // the candidate is not queued for removal by this pair.
                                if (gmSurfacesAdded.Contains(oppositeSurface))
                                {
                                    if (item.Extrudability != CcExtrudability.Direct)
                                    {
                                        continue;
                                    }

                                    if (candidate is GmInterface3d)
                                    {
                                        if (swapInterface3dSurfacesIfNeeded(candidate as GmInterface3d, stamp))
                                        {
                                            fixedGmObjects.Add(candidate);
                                        }
                                        else
                                        {
                                            alreadyExtrudableGmObjects.Add(candidate);
                                        }
                                    }
                                    else
                                    {
                                        alreadyExtrudableGmObjects.Add(candidate);
                                    }

                                    continue;
                                }

                                if (item.Extrudability == CcExtrudability.ReorderNeeded)
                                {
                                    // A ReorderNeeded pair aligns the opposite surface to the
                                    // current one, and pairs of other candidates using its target
                                    // surface are reset.
                                    setSurfacesExtrudable(oppositeSurface, surface, stamp);
                                    item.Extrudability = CcExtrudability.Direct;
                                    fixedGmObjects.Add(candidate);
                                    foreach (var iterValues2 in ccObjectToSurfaces)
                                    {
                                        if (iterValues2.Key != candidate)
                                        {
                                            foreach (var item2 in iterValues2.Value)
                                            {
                                                if (item2.BaseSurface == item.TargetSurface || item2.TargetSurface == item.TargetSurface)
                                                {
                                                    item2.Extrudability = CcExtrudability.None;
                                                }
                                            }
                                        }
                                    }
                                }

                                bool secondIntfChanged = false;
                                if (candidate is GmInterface3d)
                                {
                                    secondIntfChanged = swapInterface3dSurfacesIfNeeded(candidate as GmInterface3d, stamp);
                                    if (secondIntfChanged)
                                    {
                                        fixedGmObjects.Add(candidate);
                                    }
                                }

                                if (item.Extrudability == CcExtrudability.Direct && !secondIntfChanged)
                                {
                                    alreadyExtrudableGmObjects.Add(candidate);
                                }

                                // The opposite surface becomes settled, so pairs reached later
                                // treat it as fixed.
                                gmSurfacesAdded.Add(oppositeSurface);
                            }

                            toRemove.Add(iterValues);
                            break;
                        }
                    }
                }

                // Candidates are removed after the scan, because removing them during the loop
                // would change the list being iterated.
                foreach (var item in toRemove)
                {
                    candidates.Remove(item);
                }

                //items is removed
                if (repetitions[surface] == 1)
                {
                    // The chosen surface's own count drops by one, so the loop ends once every
                    // counted use has been handled.
                    repetitions.Remove(surface);
                }
                else
                {
                    repetitions[surface]--;
                }
            }

            // Logs the order in which candidates were handled.
            writeToOutput(string.Format("Candidates order: {0}", orderOfProcessedCandidates.Select(c => string.Format("{0} {1}", getType(c), c.Id)).ToArray().ToStringSeparatedByComma(null, null, false)));

            #endregion

            #region 4 finish

            if (solids != null)
            {
                foreach (var solid in solids)
                {
                    // An object that ends up in both lists is reported only as fixed. An object in
                    // neither list is reported as unfixed.
                    if (fixedGmObjects.Contains(solid) && alreadyExtrudableGmObjects.Contains(solid))
                    {
                        alreadyExtrudableGmObjects.Remove(solid);
                    }
                    else if (!fixedGmObjects.Contains(solid) && !alreadyExtrudableGmObjects.Contains(solid))
                    {
                        unfixedGmObjects.Add(solid);
                    }
                }
            }

            if (interfaces3d != null)
            {
                foreach (var interface3d in interfaces3d)
                {
                    if (fixedGmObjects.Contains(interface3d) && alreadyExtrudableGmObjects.Contains(interface3d))
                    {
                        alreadyExtrudableGmObjects.Remove(interface3d);
                    }
                    else if (!fixedGmObjects.Contains(interface3d) && !alreadyExtrudableGmObjects.Contains(interface3d))
                    {
                        unfixedGmObjects.Add(interface3d);
                    }
                    // Validity of each input interface is refreshed after its surfaces may have
                    // been swapped or reordered.
                    interface3d.UpdateIsValid();
                }
            }

            // Distinct removes repeats, since several steps may add the same object more than
            // once.
            fixedGmObjects = fixedGmObjects.Distinct().ToList();
            unfixedGmObjects = unfixedGmObjects.Distinct().ToList();
            alreadyExtrudableGmObjects = alreadyExtrudableGmObjects.Distinct().ToList();

            #endregion 4 finish

            #endregion 2 action
        }

        /// <summary>
        /// Returns the orientation flag of the face in the solid's outer boundary. If the face is
        /// not there, the last hole boundary that contains it is used. null means the face was not
        /// found.
        /// </summary>
        private static bool? getFaceOrientation(CcSolid solid, CcSurface face)
        {
            bool? isEdgePositiveOriented = null;

            CcSolidBrep brep = solid.SolidBrep;
            int index = brep.OuterBoundary.Faces.IndexOf(face);
            if (index >= 0)
            {
                isEdgePositiveOriented = brep.OuterBoundary.FacesOrientations[index];
            }
            else if (brep.HasHoleBoundaries)
            {
                foreach (CcSolidBoundary holeBoundary in brep.HoleBoundaries)
                {
                    index = holeBoundary.Faces.IndexOf(face);
                    if (index >= 0)
                    {
                        isEdgePositiveOriented = holeBoundary.FacesOrientations[index];
                    }
                }
            }
            else
            {
                Debugger.Break();
            }

            return isEdgePositiveOriented;
        }

        /// <summary>
        /// The second side is set before the first is reassigned, and the original first surface is
        /// kept in a local, so the two simply exchange places.
        /// </summary>
        private static void swapInterface3dSurfaces(GmInterface3d interface3d, CommandStamp stamp)
        {
            GmSurface firstSurface = interface3d.FirstSurface;
            GmSurface secondSurface = interface3d.SecondSurface;
            interface3d.SetFirstSurface(secondSurface, true, stamp);
            interface3d.SetSecondSurface(firstSurface, true, stamp);

            writeToOutput(string.Format("Swapped surfaces of interface 3d ID={0}. Result is FirstSurface={1}, SecondSurface={2}",
                        interface3d.Id, interface3d.FirstSurface.Id, interface3d.SecondSurface.Id));
        }

        /// <summary>
        /// Decides the side order of a 3D interface from how a surface is oriented in its parent
        /// solid. If exactly one surface has a single parent, a positively oriented one must be
        /// first and a negatively oriented one second. Returns true only when a swap was made.
        /// </summary>
        private static bool swapInterface3dSurfacesIfNeeded(GmInterface3d interface3d, CommandStamp stamp)
        {
            T3dFaceType firstFaceType = interface3d.FirstSurface.CcSurface.T3dFaceType;
            T3dFaceType secondFaceType = interface3d.SecondSurface.CcSurface.T3dFaceType;

            CcSurface child = null;
            bool? faceOrientation;
            if (interface3d.FirstSurface.CcSurface.Parents.Count == 1 && interface3d.SecondSurface.CcSurface.Parents.Count == 0 ||
                (interface3d.FirstSurface.CcSurface.Parents.Count == 0 && interface3d.SecondSurface.CcSurface.Parents.Count == 1))
            {
                // The surface that has a parent solid supplies the orientation.
                child = (interface3d.FirstSurface.CcSurface.Parents.Count == 1) ? interface3d.FirstSurface.CcSurface : interface3d.SecondSurface.CcSurface;
                faceOrientation = getFaceOrientation((child.Parents.FirstOrDefault() as CcSolid), child);
                if (faceOrientation != null)
                {
                    if (faceOrientation == false && (interface3d.FirstSurface.CcSurface == child))
                    {
                        swapInterface3dSurfaces(interface3d, stamp);
                        return true;
                    }

                    if ((bool)faceOrientation && (interface3d.SecondSurface.CcSurface == child))
                    {
                        swapInterface3dSurfaces(interface3d, stamp);
                        return true;
                    }
                }
            }
            else if (interface3d.FirstSurface.CcSurface.Parents.Count == 1 && interface3d.SecondSurface.CcSurface.Parents.Count == 1)
            {
                // When both surfaces have one parent, the first surface's orientation is used. The
                // rule is the same for equal face types and inverted for differing ones.
                CcSolid parent = interface3d.FirstSurface.CcSurface.Parents.FirstOrDefault() as CcSolid;
                faceOrientation = getFaceOrientation(parent, interface3d.FirstSurface.CcSurface);
                child = interface3d.FirstSurface.CcSurface;

                if (faceOrientation != null)
                {
                    if (firstFaceType == secondFaceType)
                    {
                        if (faceOrientation == false && (interface3d.FirstSurface.CcSurface == child))
                        {
                            swapInterface3dSurfaces(interface3d, stamp);
                            return true;
                        }

                        if ((bool)faceOrientation && (interface3d.SecondSurface.CcSurface == child))
                        {
                            swapInterface3dSurfaces(interface3d, stamp);
                            return true;
                        }
                    }
                    else
                    {
                        if ((bool)faceOrientation && (interface3d.FirstSurface.CcSurface == child))
                        {
                            swapInterface3dSurfaces(interface3d, stamp);
                            return true;
                        }

                        if (faceOrientation == false && (interface3d.SecondSurface.CcSurface == child))
                        {
                            swapInterface3dSurfaces(interface3d, stamp);
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Rotates and reverses the outer edges of surfaceToRepair so that its edges line up index
        /// by index with oppositeSurface, including edge directions. Holes are paired and aligned
        /// first when both surfaces have them.
        /// </summary>
        private static bool setSurfacesExtrudable(GmSurface surfaceToRepair, GmSurface oppositeSurface, CommandStamp stamp)
        {
            #region edge case (analytic surfaces)

            if (surfaceToRepair.HasHoleSurfaces && oppositeSurface.HasHoleSurfaces)
            {
                var holePairs = new List<(GmSurface, GmSurface)>();

                foreach (GmSurface cutoutSurfaceToRepair in surfaceToRepair.HoleSurfaces)
                {
                    double minimalHoleDeviation = double.MaxValue;
                    GmSurface newHolePair = null;
                    // Each hole of the surface being repaired is paired with the nearest unused
                    // opposite hole that has the same edge count. An opposite hole already paired
                    // is skipped, so each is used at most once.
                    foreach (GmSurface cutoutOppositeSurface in oppositeSurface.HoleSurfaces.Where(s => holePairs.All(p => p.Item2 != s)))
                    {
                        if (cutoutSurfaceToRepair.OuterBoundary.Edges.Count == cutoutOppositeSurface.OuterBoundary.Edges.Count)
                        {
                            var thisDeviation = (cutoutSurfaceToRepair.CenterPoint - cutoutOppositeSurface.CenterPoint).SquareLength;
                            if (thisDeviation < minimalHoleDeviation)
                            {
                                newHolePair = cutoutOppositeSurface;
                                minimalHoleDeviation = thisDeviation;
                            }
                        }
                    }

                    if (newHolePair != null)
                    {
                        holePairs.Add((cutoutSurfaceToRepair, newHolePair));
                    }
                }

                foreach ((GmSurface, GmSurface) holePair in holePairs)
                {
                    // Paired holes are aligned by the same method recursively. A hole with no
                    // partner is left as it is.
                    setSurfacesExtrudable(holePair.Item1, holePair.Item2, stamp);
                }

            }
            #endregion edge case (analytic surfaces)

            GmSimpleCurve firstEdgeOfOpposed = oppositeSurface.OuterBoundary.Edges[0];

            //new order of curves (A1 to B1)
            GmSimpleCurve aFirstCurve = null;
            double minimalDeviation = double.MaxValue;
            foreach (GmSimpleCurve curveToRepair in surfaceToRepair.OuterBoundary.Edges)
            {
                // The edge nearest to the opposite surface's first edge wins, measured in either
                // direction by the sum of squared end-point distances. Example: opposite
                // (0,0)-(1,0) against candidate (1,0)-(0,0) gives deviation1 = 2 and deviation2 =
                // 0, so the score is 0.
                double deviation1 = (firstEdgeOfOpposed.StartPoint.Location - curveToRepair.StartPoint.Location).SquareLength +
                                    (firstEdgeOfOpposed.EndPoint.Location - curveToRepair.EndPoint.Location).SquareLength;
                double deviation2 = (firstEdgeOfOpposed.StartPoint.Location - curveToRepair.EndPoint.Location).SquareLength +
                                    (firstEdgeOfOpposed.EndPoint.Location - curveToRepair.StartPoint.Location).SquareLength;

                double deviation = Math.Min(deviation1, deviation2);

                if (deviation < minimalDeviation)
                {
                    aFirstCurve = curveToRepair;
                    minimalDeviation = deviation;
                }
            }

            if (aFirstCurve == null)
            {
                Debugger.Break();
                return false;
            }

            //already repaired per surface
            int indexDiff = surfaceToRepair.OuterBoundary.Edges.IndexOf(aFirstCurve);
            // The boundary is rotated so that the best matching edge moves to index 0. The check
            // below stops if it did not.
            if (indexDiff > 0)
            {
                surfaceToRepair.RotateBoundary(-indexDiff, stamp);
            }

            if (surfaceToRepair.OuterBoundary.Edges.IndexOf(aFirstCurve) != 0)
            {
                Debugger.Break(); //should not be
                return false;
            }

            // change surface normal
            if (CcVector3d.Angle(surfaceToRepair.CcSurface.NormalAtCentroid, oppositeSurface.CcSurface.NormalAtCentroid) >=
         Math.PI - CcSettings.AngleTolerance)
            {
                // Nearly opposite normals, at least pi minus the angle tolerance apart, are
                // flipped. Hole surfaces are left to the hole pairing above.
                ChangeSurfacesNormal(new[] { surfaceToRepair }, stamp, false);
            }

            //Surfaces to be extrudable will be set
            for (int i = 1; i < surfaceToRepair.OuterBoundary.Edges.Count; i++)
            {
                // Edge 0 is left as it is. Each later edge is reversed when its orientation flag
                // differs from the opposite edge at the same index, so the opposite surface needs
                // at least as many edges.
                bool arezCurr = surfaceToRepair.OuterBoundary.EdgesOrientations[i];
                bool arezOpp = oppositeSurface.OuterBoundary.EdgesOrientations[i];

                if (arezCurr != arezOpp)
                {
                    surfaceToRepair.OuterBoundary.Edges[i].Reverse(stamp); //rotate curve (switch end points) and create a corresponding curve edit command
                }
            }


            return true;
        }

        public static Dictionary<GmObject, List<CcExtrudable3dItem>> GetExtrudableCandidates(
      IEnumerable<GmSolid> solids, IEnumerable<GmInterface3d> interfaces3d, out string error)
        {

            error = null;
            Dictionary<GmObject, List<CcExtrudable3dItem>> ccObjectToSurfaces = new Dictionary<GmObject, List<CcExtrudable3dItem>>();

            // fill candidates
            if (solids != null)
            {

                foreach (GmSolid solid in solids)
                {
                    // Solids that have holes, or that are holes, are not candidates.
                    if (solid.HasHoleSolids || solid.ParentHoleSolid != null)
                    {
                        continue;
                    }

                    var solidParams = solid.FEMeshExtrusionParams as FEMeshExtrusionSolidParams;
                    if (solidParams != null)
                    {
                        // For a solid with FE mesh extrusion by surface number or Id, only the
                        // given base surface is tried, against each other face until the first
                        // that is Direct or ReorderNeeded.
                        if (solidParams.ExtrusionDefinition == FEMeshExtrusionDefinition.SurfaceNumber ||
                                solidParams.ExtrusionDefinition == FEMeshExtrusionDefinition.SurfaceId)
                        {
                            GmSurface baseSurface = null;
                            if (solidParams.ExtrusionDefinition == FEMeshExtrusionDefinition.SurfaceId)
                            {
                                baseSurface = solid.OuterBoundary.Faces.FirstOrDefault(s => s.Id == solidParams.ExtrudeSurfaceId);
                            }
                            else if (solidParams.ExtrusionDefinition == FEMeshExtrusionDefinition.SurfaceNumber)
                            {
                                List<GmSurface> surfaces = solid.OuterBoundary.Faces;
                                int n = solidParams.ExtrudeSurfaceNumber;
                                // ExtrudeSurfaceNumber counts from 1. Zero or a value beyond the
                                // face count gives no base surface, and an error is logged.
                                baseSurface = n > 0 && n <= surfaces.Count ? surfaces[n - 1] : null;
                            }
                            if (baseSurface != null)
                            {
                                GmSurface oppositeSurface = null;
                                CcExtrudability extrudability = default(CcExtrudability);
                                foreach (GmSurface surface in solid.OuterBoundary.Faces)
                                {
                                    if (surface != baseSurface)
                                    {
                                        extrudability = CcExtrudabilityHelper.GetExtrudability(solid.CcSolid, baseSurface.CcSurface, surface.CcSurface, true);
                                        if (extrudability == CcExtrudability.Direct || extrudability == CcExtrudability.ReorderNeeded)
                                        {
                                            oppositeSurface = surface;
                                            break;
                                        }
                                    }
                                }
                                if (oppositeSurface != null)
                                {
                                    if (!ccObjectToSurfaces.ContainsKey(solid))
                                    {
                                        ccObjectToSurfaces[solid] = new List<CcExtrudable3dItem>();
                                    }

                                    // The final true marks this as an FE mesh extrusion item,
                                    // which keeps it apart from general candidates in
                                    // MakeExtrudable.
                                    ccObjectToSurfaces[solid].Add(new CcExtrudable3dItem(baseSurface, oppositeSurface,
                                        extrudability, true));
                                }
                                else
                                {
                                    MessageLoggingCenter.Instance.ErrorMessage(string.Format("Not found an opposite surface of a FE mesh extrusion for a solid ID={0}", solid.Id));
                                }
                            }
                            else
                            {
                                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Not found a base surface of a FE mesh extrusion for a solid ID={0}", solid.Id));
                            }
                            // A solid with these FE settings never reaches the pairwise search,
                            // even when no base or opposite surface was found.
                            continue;
                        }
                    }

                    // Every unordered pair of outer faces is tested once. Six faces give 15 pairs.
                    for (int i = 0; i < solid.OuterBoundary.Faces.Count; i++)
                    {
                        for (int j = i + 1; j < solid.OuterBoundary.Faces.Count; j++)
                        {
                            GmSurface surface1 = solid.OuterBoundary.Faces[i];
                            GmSurface surface2 = solid.OuterBoundary.Faces[j];

                            CcExtrudability extrudability = CcExtrudabilityHelper.GetExtrudability(solid.CcSolid, surface1.CcSurface, surface2.CcSurface, true);
                            if (extrudability == CcExtrudability.Direct || extrudability == CcExtrudability.ReorderNeeded)
                            {
                                if (!ccObjectToSurfaces.ContainsKey(solid))
                                {
                                    ccObjectToSurfaces[solid] = new List<CcExtrudable3dItem>();
                                }

                                ccObjectToSurfaces[solid].Add(new CcExtrudable3dItem(surface1, surface2, extrudability, false));
                            }
                        }
                    }
                }
            }

            if (interfaces3d != null)
            {
                foreach (GmInterface3d interface3d in interfaces3d)
                {
                    GmSurface surface1 = interface3d.FirstSurface;
                    GmSurface surface2 = interface3d.SecondSurface;

                    // Each interface checks its own two surfaces, and error keeps the message from
                    // the last interface checked.
                    CcExtrudability extrudability = CcExtrudabilityHelper.GetExtrudability(surface1.CcSurface, surface2.CcSurface, out error);
                    if (extrudability == CcExtrudability.Direct || extrudability == CcExtrudability.ReorderNeeded)
                    {
                        if (!ccObjectToSurfaces.ContainsKey(interface3d))
                        {
                            ccObjectToSurfaces[interface3d] = new List<CcExtrudable3dItem>();
                        }

                        ccObjectToSurfaces[interface3d].Add(new CcExtrudable3dItem(surface1, surface2, extrudability, false));
                    }
                }
            }

            return ccObjectToSurfaces;
        }

        public static void SwapInterfaces2d(IEnumerable<GmInterface2d> interfaces2d, CommandStamp stamp)
        {
            foreach (GmInterface2d interface2d in interfaces2d)
            {
                interface2d.SwapCurves(stamp);
            }
        }

        public static void SwapInterfaces3d(IEnumerable<GmInterface3d> interfaces3d, CommandStamp stamp)
        {
            foreach (GmInterface3d interface3d in interfaces3d)
            {
                interface3d.SwapSurfaces(stamp);
            }
        }

        private static void setCurveExtrudable(GmSimpleCurve curveToRepair, CommandStamp stamp)
        {
            // Reversing swaps the curve's end points under the stamp, which is all that aligning
            // one curve of a 2D interface needs.
            curveToRepair.Reverse(stamp); //rotate curve (switch end points) and create a corresponding curve edit command
        }

        public static void MakeInterfaces2dExtrudable(IEnumerable<GmInterface2d> interfaces2d, CommandStamp stamp,
            out List<GmInterface2d> fixedInterfaces2d,
            out List<GmInterface2d> unfixedInterfaces2d,
            out List<GmInterface2d> alreadyInterfaces2d)
        {
            fixedInterfaces2d = null;
            unfixedInterfaces2d = null;
            alreadyInterfaces2d = null;

            // An empty input returns with all three output lists null.
            if (interfaces2d.Count() == 0)
            {
                return;
            }

            fixedInterfaces2d = new List<GmInterface2d>();
            unfixedInterfaces2d = new List<GmInterface2d>();
            alreadyInterfaces2d = new List<GmInterface2d>();

            Dictionary<GmInterface2d, List<CcExtrudable2dItem>> ccObjectToCurves = GetExtrudableCandidates(interfaces2d);

            foreach (var iterValues in ccObjectToCurves)
            {
                // Only the first usable pair of each interface is handled. ReorderNeeded reverses
                // the target curve and always counts as fixed, while a Direct pair counts as fixed
                // only if the sides had to be swapped.
                var surfacesItem = iterValues.Value;//guaranteed no more than 2 surfaces
                foreach (var item in surfacesItem)
                {
                    if (item.Extrudability == CcExtrudability.Direct || item.Extrudability == CcExtrudability.ReorderNeeded)
                    {
                        GmSimpleCurve curveToRepair = item.TargetCurve;
                        if (item.Extrudability == CcExtrudability.ReorderNeeded)
                        {
                            setCurveExtrudable(curveToRepair, stamp);
                            fixedInterfaces2d.Add(iterValues.Key);

                            swapInterface2dCurvesIfNeeded(iterValues.Key, stamp);
                            break;
                        }

                        if (!swapInterface2dCurvesIfNeeded(iterValues.Key, stamp))
                        {
                            alreadyInterfaces2d.Add(iterValues.Key);
                            break;
                        }
                        else
                        {
                            fixedInterfaces2d.Add(iterValues.Key);
                            break;
                        }
                    }
                }
            }

            // As in MakeExtrudable, an interface in both lists is reported as fixed, and one in
            // neither is reported as unfixed.
            foreach (var item in interfaces2d)
            {
                if (fixedInterfaces2d.Contains(item) && alreadyInterfaces2d.Contains(item))
                {
                    alreadyInterfaces2d.Remove(item);
                }
                else if (!fixedInterfaces2d.Contains(item) && !alreadyInterfaces2d.Contains(item))
                {
                    unfixedInterfaces2d.Add(item);
                }
            }

            fixedInterfaces2d = fixedInterfaces2d.Distinct().ToList();
            unfixedInterfaces2d = unfixedInterfaces2d.Distinct().ToList();
            alreadyInterfaces2d = alreadyInterfaces2d.Distinct().ToList();
        }

        public static Dictionary<GmInterface2d, List<CcExtrudable2dItem>> GetExtrudableCandidates(IEnumerable<GmInterface2d> interfaces2d)
        {
            Dictionary<GmInterface2d, List<CcExtrudable2dItem>> ccObjectToCurves = new Dictionary<GmInterface2d, List<CcExtrudable2dItem>>();

            // fill candidates
            if (interfaces2d != null)
            {
                foreach (GmInterface2d item in interfaces2d)
                {
                    GmSimpleCurve surface1 = item.FirstCurve;
                    GmSimpleCurve surface2 = item.SecondCurve;

                    // Curves are stored in variables named for surfaces. One pair per interface is
                    // added when it is usable.
                    CcExtrudability extrudability = CcExtrudabilityHelper.GetExtrudability(surface1.CcSimpleCurve, surface2.CcSimpleCurve);
                    if (extrudability == CcExtrudability.Direct || extrudability == CcExtrudability.ReorderNeeded)
                    {
                        if (!ccObjectToCurves.ContainsKey(item))
                        {
                            ccObjectToCurves[item] = new List<CcExtrudable2dItem>();
                        }

                        ccObjectToCurves[item].Add(new CcExtrudable2dItem(surface1, surface2, extrudability));
                    }
                }
            }

            return ccObjectToCurves;
        }

        private static bool swapInterface2dCurvesIfNeeded(GmInterface2d interface2d, CommandStamp stamp)
        {
            CcSimpleCurve firstCurve = interface2d.FirstCurve.CcSimpleCurve;
            CcSimpleCurve secondCurve = interface2d.SecondCurve.CcSimpleCurve;
            // The decision depends on how many parent surfaces the two curves have together. With
            // no parent at all, nothing is swapped.
            int count = firstCurve.Parents.Count + secondCurve.Parents.Count;

            CcSimpleCurve child = null;
            bool? faceOrientation = null;
            CcVector3d normal;

            if (count == 1)
            {
                // With a single parent, that parent's curve is the reference. Its orientation is
                // inverted when the parent's normal equals the Z axis within tolerance.
                child = (firstCurve.Parents.Count == 1) ? firstCurve : secondCurve;
                CcSurface parent = child.Parents.FirstOrDefault() as CcSurface;
                faceOrientation = getEdgeOrientation(parent, child);
                normal = parent.NormalAtCentroid;
                if (normal.EpsilonEquals(CcVector3d.ZAxis))
                {
                    faceOrientation = faceOrientation != null ? !(bool)faceOrientation : faceOrientation;
                }

            }
            else if (firstCurve.Parents.Count == 1 && secondCurve.Parents.Count == 1)
            {
                // When each curve has one parent, the first curve is the reference. Its
                // orientation is inverted only when the two parent normals are antiparallel and
                // the first parent's normal is the Z axis.
                CcSurface parent1 = firstCurve.Parents.FirstOrDefault() as CcSurface;
                CcSurface parent2 = secondCurve.Parents.FirstOrDefault() as CcSurface;

                faceOrientation = getEdgeOrientation(parent1, firstCurve);
                child = firstCurve;
                normal = parent1.NormalAtCentroid;
                if (normal.IsParallelTo(parent2.NormalAtCentroid) == -1)
                {
                    normal = parent1.NormalAtCentroid;
                    if (normal.EpsilonEquals(CcVector3d.ZAxis))
                    {
                        faceOrientation = faceOrientation != null ? !(bool)faceOrientation : faceOrientation;
                    }
                }
            }
            else //there is no parents
            {
                return false;
            }

            if (faceOrientation != null)
            {
                // The same rule as for 3D interfaces: a positively oriented reference curve must
                // be first and a negatively oriented one second. Otherwise the two curves are
                // swapped.
                if (faceOrientation == false && (interface2d.FirstCurve.CcSimpleCurve == child))
                {
                    swapInterface2dCurves(interface2d, stamp);
                    return true;
                }

                if ((bool)faceOrientation && (interface2d.SecondCurve.CcSimpleCurve == child))
                {
                    swapInterface2dCurves(interface2d, stamp);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the orientation flag of the edge in the surface's outer boundary, or from the
        /// last hole boundary that contains it, or null when it is not found.
        /// </summary>
        private static bool? getEdgeOrientation(CcSurface surface, CcSimpleCurve edge)
        {
            bool? isEdgePositiveOriented = null;

            CcSurfaceBrep brep = surface.SurfaceBrep;
            int index = brep.OuterBoundary.Edges.IndexOf(edge);
            if (index >= 0)
            {
                isEdgePositiveOriented = brep.OuterBoundary.EdgesOrientations[index];
            }
            else if (brep.HasHoleBoundaries)
            {
                foreach (CcSurfaceBoundary holeBoundary in brep.HoleBoundaries)
                {
                    index = holeBoundary.Edges.IndexOf(edge);
                    if (index >= 0)
                    {
                        isEdgePositiveOriented = holeBoundary.EdgesOrientations[index];
                    }
                }
            }
            else
            {
                Debugger.Break();
            }

            return isEdgePositiveOriented;
        }

        private static void swapInterface2dCurves(GmInterface2d interface2d, CommandStamp stamp)
        {
            GmSimpleCurve firstCurve = interface2d.FirstCurve;
            GmSimpleCurve secondCurve = interface2d.SecondCurve;
            // The original first curve is kept in a local, so the two sides simply exchange
            // places.
            interface2d.SetFirstCurve(secondCurve, true, stamp);
            interface2d.SetSecondCurve(firstCurve, true, stamp);

            writeToOutput(string.Format("Swapped curves of interface 2d ID={0}. Result is FirstCurve={1}, SecondCurve={2}",
                        interface2d.Id, interface2d.FirstCurve.Id, interface2d.SecondCurve.Id));
        }

        /// <summary>
        /// Changes surface(s) normal 180 degree, i.e. surface(s) to the opposite position.
        /// </summary>
        public static void ChangeSurfacesNormal(IEnumerable<GmSurface> surfaces, CommandStamp stamp, bool holeSurfacesToo = true)
        {

            //using HashSet to avoid duplicates
            HashSet<GmSimpleCurve> startEdges = new HashSet<GmSimpleCurve>();
            // Each surface's first outer edge is reversed to flip that surface. Collecting the
            // edges in a set means an edge shared by two listed surfaces is reversed only once.
            foreach (GmSurface surface in surfaces)
            {
                startEdges.Add(surface.OuterBoundary.Edges[0]);
                if (holeSurfacesToo && surface.HasHoleSurfaces)
                {
                    foreach (GmSurface holeSurface in surface.HoleSurfaces)
                    {
                        // Hole surfaces are flipped the same way unless holeSurfacesToo is false,
                        // as setSurfacesExtrudable passes.
                        startEdges.Add(holeSurface.OuterBoundary.Edges[0]);
                    }
                }
            }
            foreach (GmSimpleCurve startEdge in startEdges)
            {
                startEdge.Reverse(stamp);
            }
        }

        #endregion light operations
    }
}
