using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static class CcSubdivision
    {
        #region Intersection + Subdivision

        /// <summary>
        /// Subdivides the given geometry objects by the outcome of their mutual intersection (split at point, helix or curve intersections).
        /// </summary>
        /// <param name="firstGeometry">First intersector.</param>
        /// <param name="secondGeometry">Second intersector.</param>
        /// <param name="saveBeforeModify">Action for saving the geometry objects before they are modified/deleted.</param>
        /// <param name="firstSubGeometryItems">An enumeration of the geometry resulting from the subdivision of the first geometry object.</param>
        /// <param name="secondSubGeometryItems">An enumeration of the geometry resulting from the subdivision of the second geometry object.</param>
        /// <param name="modifiedGeometry">An enumeration of the modified geometry objects, connected to the intersection points, if an intersection exists. This might not contain the original intersector geometry objects.</param>
        /// <param name="deletedGeometry">An enumeration of the geometry objects that were deleted during the intersection.</param>
        /// <returns>True, if the operation succeeded.</returns>
        public static bool Subdivide(CcGeometryBase firstGeometry, CcGeometryBase secondGeometry, Action<IEnumerable<CcGeometryBase>> saveBeforeModify, out IEnumerable<CcGeometryBase> firstSubGeometryItems, out IEnumerable<CcGeometryBase> secondSubGeometryItems, out IEnumerable<CcGeometryBase> modifiedGeometry, out IEnumerable<CcGeometryBase> deletedGeometry)
        {
            firstSubGeometryItems = null;
            secondSubGeometryItems = null;
            modifiedGeometry = null;
            deletedGeometry = null;

            object intersectionRes;
            bool hasIntersection = CcIntersection.GeometryGeometry(firstGeometry, secondGeometry, out intersectionRes);
            if (!hasIntersection)
                return false;

            // curve-curve:
            if (firstGeometry is CcCurve firstCurve)
            {
                if (secondGeometry is CcCurve secondCurve)
                {
                    var intersectionParameters = intersectionRes as Tuple<IEnumerable<double>, IEnumerable<double>>;
                    var firstIntersectionParameters = intersectionParameters.Item1;
                    var secondIntersectionParameters = intersectionParameters.Item2;

                    Func<CcCurve, IEnumerable<double>, HashSet<CcPoint>> subdivideCurve = (curve, tParameters) =>
                    {
                        var list = tParameters.Select(t => (t - curve.Domain.T0) / curve.Domain.Length).OrderBy(t => t).ToList();
                        var subDivPoints = new HashSet<CcPoint>();

                        var current = curve;
                        for (int i = 0; i < list.Count; i++)
                        {
                            var normalizedParam = list[i];
                            var currentSubCurves = current.Subdivide(new CcSubdivisionParameters_Curves { Method = CcSubdivisionMethod_Curves.NormalizedParameter, NormalizedParameter = normalizedParam });
                            if (currentSubCurves != null)
                            {
                                current = currentSubCurves.Last();
                                foreach (var curv in currentSubCurves)
                                {
                                    subDivPoints.Add(curv.VertexAtStart);
                                    subDivPoints.Add(curv.VertexAtEnd);
                                }

                                for (int j = (i + 1); j < list.Count; j++)
                                {
                                    list[j] = (list[j] - normalizedParam) / (1 - normalizedParam);
                                }
                            }
                        }

                        return subDivPoints;
                    };

                    var firstSubDivPoints = subdivideCurve(firstCurve, firstIntersectionParameters);
                    var secondSubDivPoints = subdivideCurve(secondCurve, secondIntersectionParameters);

                    var points = new List<CcPoint>();
                    points.AddRange(firstSubDivPoints);
                    points.AddRange(secondSubDivPoints);

                    CcGeometryOrganizer.GeometryIsGoingToBeModified += saveBeforeModify;

                    CcGeometryOrganizer.Collapse(points, out var deletedDict, out var unRemoved);

                    CcGeometryOrganizer.GeometryIsGoingToBeModified -= saveBeforeModify;

                    var dict = new List<CcGeometryBase>();
                    foreach (var value in deletedDict.Values)
                    {
                        dict.AddRange(value);
                    }

                    deletedGeometry = dict.Distinct();
                    modifiedGeometry = unRemoved;
                    return true;
                }
            }            

            return false;
        }
        #endregion Intersection + Subdivision

        #region Calculate Subdivisions

        private static List<double> CalculateSubdivisionParameters(CcCurve curve, CcSubdivisionParameters_Curves parameters)
        {
            var method = parameters.Method;
            if (method == CcSubdivisionMethod_Curves.None)
                return null;

            var simpleCurve = curve as CcSimpleCurve;

            var tParameters = new List<double>();

            if (method == CcSubdivisionMethod_Curves.NearPoint)
            {
                var nearPoint = parameters.NearPoint;
                if (simpleCurve != null)
                {
                    double paramT = ((GShark.Geometry.NurbsCurve)simpleCurve.ToCcNurbsCurve(true)).ClosestParameter(new GShark.Geometry.Point3(nearPoint.X, nearPoint.Y, nearPoint.Z));
                    if (paramT == simpleCurve.Domain.T0 || paramT == simpleCurve.Domain.T1)
                    {
                        if (CcMessageLog.Active)
                            CcMessageLog.AddError("Cannot subdivide the curve in its end point.");

                        return null;
                    }

                    tParameters.Add(paramT);
                }
                else // compound curve
                {
                    double minDist = double.MaxValue;
                    CcSimpleCurve closestCurve = null;

                    int i = 0;
                    int closestIndex = 0;

                    foreach (var curCurve in (curve as CcCompoundCurve).SegmentCurves)
                    {
                        double currentDist = curCurve.CurveMesh.Polyline.GetSegments().Min(s => s.DistanceTo(nearPoint, true));
                        if (currentDist < minDist)
                        {
                            minDist = currentDist;
                            closestCurve = curCurve;
                            closestIndex = i;
                        }

                        i++;
                    }

                    if (closestCurve != null)
                    {
                        double paramT = ((GShark.Geometry.NurbsCurve)closestCurve.ToCcNurbsCurve(true)).ClosestParameter(new GShark.Geometry.Point3(nearPoint.X, nearPoint.Y, nearPoint.Z));

                        if (paramT == closestCurve.Domain.T0 || paramT == closestCurve.Domain.T1)
                        {
                            if (CcMessageLog.Active)
                                CcMessageLog.AddError("Cannot subdivide a curve in its end point.");

                            return null;
                        }

                        tParameters.Add(closestIndex + paramT);
                    }
                }
            }
            else if (method == CcSubdivisionMethod_Curves.NormalizedParameter)
            {
                tParameters.Add(curve.Domain.T0 + (curve.Domain.T1 - curve.Domain.T0) * parameters.NormalizedParameter);
            }
            else if (method == CcSubdivisionMethod_Curves.Parameter)
            {
                if (simpleCurve != null) // only simple curves have parameters
                {
                    tParameters.Add(parameters.Parameter);
                }
            }
            else if (method == CcSubdivisionMethod_Curves.Divisions)
            {
                var start = curve.Domain.T0;
                var end = curve.Domain.T1;
                var divisions = parameters.Divisions;

                if (divisions > 0)
                {
                    var divisionInterval = (end - start) / divisions;
                    var t = start + divisionInterval;
                    for (int i = 0; i < divisions - 1; i++)
                    {
                        tParameters.Add(t);
                        t += divisionInterval;
                    }
                }
            }
            else
            {
                int n;
                double interval;
                if (method == CcSubdivisionMethod_Curves.StepLength)
                {
                    n = (int)Math.Ceiling(curve.Length / parameters.StepLength - CcSettings.ZeroTolerance) - 1; // inner points only
                    interval = parameters.StepLength;
                }
                else if (method == CcSubdivisionMethod_Curves.Length)
                {
                    n = 1;
                    interval = parameters.Length;
                }
                else if (method == CcSubdivisionMethod_Curves.RelativeLength)
                {
                    n = 1;
                    interval = curve.Length * parameters.RelativeLength;
                }
                else
                {
                    throw new NotImplementedException();
                }

                var l = interval;
                for (int i = 0; i < n; i++)
                {
                    tParameters.Add(curve.ParameterAtLength(l));
                    l += interval;
                }
            }

            return tParameters;
        }

        public static List<CcPoint3d> CalculateSubdivisionLocations(CcCurve curve, CcSubdivisionParameters_Curves parameters)
        {
            var curveParameters = CalculateSubdivisionParameters(curve, parameters);

            if (curveParameters == null)
                return null;

            var points = new List<CcPoint3d>(curveParameters.Count);
            foreach (var subPar in curveParameters)
            {
                points.Add(curve.PointAt(subPar));
            }

            return points;
        }
        #endregion Calculate Subdivisions

        #region Class Curve
        public static  List<CcCurve> Subdivide(CcCurve curve, CcSubdivisionParameters_Curves parameters)
        {
            switch (curve.CurveType)
            {
                case CcCurveType.Line:
                    return Subdivide_Line(curve as CcLineCurve, parameters);
                case CcCurveType.Polyline:
                case CcCurveType.RoundedPolyline:
                case CcCurveType.Polycurve:
                    return Subdivide_CompoundCurve(curve as CcCompoundCurve, parameters);
                case CcCurveType.CircularArc:
                    return Subdivide_CircularArc(curve as CcCircularArcCurve, parameters);
                case CcCurveType.Circle:
                    return Subdivide_Circle(curve as CcCircleCurve, parameters);
                case CcCurveType.NurbsCurve:
                    return Subdivide_NurbsCurve(curve as CcNurbsCurve, parameters);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Modifies connections of curve and of input subsegments. Should be called from every subdivision method.
        /// </summary>
        private static void ResolveEndPointsLinks(CcCurve curve, List<CcCurve> segmentCurves)
        {
            curve.VertexAtStart.RemoveParent(curve);

            if (curve.VertexAtStart != curve.VertexAtEnd)
                curve.VertexAtEnd.RemoveParent(curve);

            if (curve is CcCompoundCurve)
            {
                var cc = curve as CcCompoundCurve;
                cc.VertexAtStart.RemoveParent(cc.SegmentCurves.First());

                if (curve.VertexAtStart != curve.VertexAtEnd)
                    cc.VertexAtEnd.RemoveParent(cc.SegmentCurves.Last());
            }

            if (segmentCurves.Count > 0)
            {
                curve.VertexAtStart.AddParent(segmentCurves.First());
                curve.VertexAtEnd.AddParent(segmentCurves.Last());
            }
        }

        public static List<CcCurve> Subdivide_CompoundCurve(CcCompoundCurve curve, CcSubdivisionParameters_Curves parameters)
        {
            var curveParameters = CalculateSubdivisionParameters(curve, parameters);

            if (curveParameters == null)
                return null;

            // finally:
            curveParameters.Add(curve.Domain.T1);

            var currentParam = curve.Domain.T0;
            var subCurves = new List<CcCurve>(curveParameters.Count);

            CcPoint currentStartPoint = curve.VertexAtStart;
            foreach (var param in curveParameters)
            {
                var trimmed = curve.GetTrimmed(currentParam, param);
                if (currentStartPoint != null)
                    trimmed.ReplaceStartPoint(currentStartPoint);

                if (param == curve.Domain.T1)
                    trimmed.ReplaceEndPoint(curve.VertexAtEnd);

                subCurves.Add(trimmed);

                currentStartPoint = trimmed.VertexAtEnd;
                currentParam = param;
            }

            ResolveEndPointsLinks(curve, subCurves);

            return subCurves;
        }

        public static List<CcCurve> Subdivide_Line(CcLineCurve curve, CcSubdivisionParameters_Curves parameters)
        {
            var curveParameters = CalculateSubdivisionParameters(curve, parameters);

            if (curveParameters == null)
                return null;

            // finally:
            curveParameters.Add(curve.Domain.T1);

            var currentParam = curve.Domain.T0;
            var segments = new List<CcLineSegment>(curveParameters.Count);
            foreach (var param in curveParameters)
            {
                var l = new CcLineSegment(curve.PointAt(currentParam), curve.PointAt(param));
                segments.Add(l);
                currentParam = param;
            }

            CcPoint currentStartPoint = curve.VertexAtStart;
            CcPoint currentEndPoint;
            var subCurves = new List<CcCurve>();
            foreach (var seg in segments)
            {
                if (seg != segments.Last())
                {
                    currentEndPoint = new CcPoint(seg.PointAtEnd);
                }
                else
                {
                    currentEndPoint = curve.VertexAtEnd;
                }

                var lineCurve = new CcLineCurve(currentStartPoint, currentEndPoint);

                subCurves.Add(lineCurve);

                currentStartPoint = currentEndPoint;
            }

            ResolveEndPointsLinks(curve, subCurves);

            return subCurves;
        }

        public static List<CcCurve> Subdivide_CircularArc(CcCircularArcCurve curve, CcSubdivisionParameters_Curves parameters)
        {
            var curveParameters = CalculateSubdivisionParameters(curve, parameters);

            if (curveParameters == null)
                return null;

            // finally:
            curveParameters.Add(curve.Domain.T1);

            var currentParam = curve.Domain.T0;
            var subCircularArcs = new List<CcCircularArc>(curveParameters.Count);
            foreach (var param in curveParameters)
            {
                var domain = new CcInterval(currentParam, param);

                var circularArc = new CcCircularArc(curve.Plane, curve.Radius, domain);
                subCircularArcs.Add(circularArc);

                currentParam = param;
            }

            CcPoint currentStartPoint = curve.VertexAtStart;
            CcPoint currentEndPoint;
            var subCurves = new List<CcCurve>();
            foreach (var seg in subCircularArcs)
            {
                if (seg != subCircularArcs.Last())
                {
                    currentEndPoint = new CcPoint(seg.PointAtEnd);
                }
                else
                {
                    currentEndPoint = curve.VertexAtEnd;
                }

                var lineCurve = CcCircularArcCurve.Create(seg, false, currentStartPoint, currentEndPoint);

                subCurves.Add(lineCurve);

                currentStartPoint = currentEndPoint;
            }

            ResolveEndPointsLinks(curve, subCurves);

            return subCurves;
        }

        public static List<CcCurve> Subdivide_Circle(CcCircleCurve curve, CcSubdivisionParameters_Curves parameters)
        {
            var curveParameters = CalculateSubdivisionParameters(curve, parameters);

            if (curveParameters == null)
                return null;

            // finally:
            curveParameters.Add(curve.Domain.T1);

            var currentParam = curve.Domain.T0;
            var subCircularArcs = new List<CcCircularArc>(curveParameters.Count);
            foreach (var param in curveParameters)
            {
                var domain = new CcInterval(currentParam, param);

                var circularArc = new CcCircularArc(curve.Plane, curve.Radius, domain);
                subCircularArcs.Add(circularArc);

                currentParam = param;
            }

            CcPoint currentStartPoint = curve.VertexAtStart;
            CcPoint currentEndPoint;
            var subCurves = new List<CcCurve>();
            foreach (var seg in subCircularArcs)
            {
                if (seg != subCircularArcs.Last())
                {
                    currentEndPoint = new CcPoint(seg.PointAtEnd);
                }
                else
                {
                    currentEndPoint = curve.VertexAtEnd;
                }

                var lineCurve = CcCircularArcCurve.Create(seg, false, currentStartPoint, currentEndPoint);

                subCurves.Add(lineCurve);

                currentStartPoint = currentEndPoint;
            }

            ResolveEndPointsLinks(curve, subCurves);

            return subCurves;
        }

        public static List<CcCurve> Subdivide_NurbsCurve(CcNurbsCurve curve, CcSubdivisionParameters_Curves parameters)
        {
            var curveParameters = CalculateSubdivisionParameters(curve, parameters);

            if (curveParameters == null)
                return null;

            Rhino.Geometry.Curve[] arr = curve._nurbsCurve.Split(curveParameters);

            if (arr == null || arr.Length == 0)
                return null;

            List<Rhino.Geometry.NurbsCurve> list;

            // PolyCurve problem - it's exploded and in an inverse order
            if (arr.Length == 1 && arr[0] is Rhino.Geometry.PolyCurve polyCurve)
            {
                polyCurve.RemoveNesting();
                list = polyCurve.Explode().OfType<Rhino.Geometry.NurbsCurve>().Reverse().ToList();
            }
            else
            {
                list = arr.OfType<Rhino.Geometry.NurbsCurve>().ToList();
            }

            var subCurves = new List<CcCurve>();
            CcPoint currentStartPoint = curve.VertexAtStart;
            CcPoint currentEndPoint;
            foreach (var c in list)
            {
                if (c != list.Last())
                {
                    currentEndPoint = new CcPoint(c.PointAtEnd);
                }
                else
                {
                    currentEndPoint = curve.VertexAtEnd;
                }

                var subCurve = CcNurbsCurve.Create(c, currentStartPoint, currentEndPoint);

                if (subCurve != null)
                    subCurves.Add(subCurve);

                currentStartPoint = currentEndPoint;
            }

            ResolveEndPointsLinks(curve, subCurves);

            return subCurves;
        }
        #endregion Class Curve



        #region Class Surface
        public static List<CcSurface> Subdivide(CcSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions, out List<CcSimpleCurve> firstSubCurves, out List<CcSimpleCurve> secondSubCurves)
        {
            switch (surface.SurfaceType)
            {
                case CcSurfaceType.Circular:
                case CcSurfaceType.Elliptic:
                case CcSurfaceType.Extruded:
                case CcSurfaceType.Planar:
                case CcSurfaceType.Polygonal:
                case CcSurfaceType.Profile:
                case CcSurfaceType.Rectangular:
                case CcSurfaceType.RegularPolygonal:
                case CcSurfaceType.Revolved:
                case CcSurfaceType.Ruled:
                    return Subdivide_NonNurbsSurface(surface, firstCurve, secondCurve, divisions, out firstSubCurves, out secondSubCurves);

                case CcSurfaceType.Unknown:
                default:
                    firstSubCurves = null;
                    secondSubCurves = null;
                    return null;
            }
        }

        public static List<CcSimpleCurve> GetSubdivisionCurves(CcSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions)
        {
            switch (surface.SurfaceType)
            {
                case CcSurfaceType.Extruded:
                    return GetSubdivisionCurves_AlongExtrusion(surface as CcExtrudedSurface, firstCurve, secondCurve, divisions);
                case CcSurfaceType.Revolved:
                    return GetSubdivisionCurves_AlongRevolve(surface as CcRevolvedSurface, firstCurve, secondCurve, divisions);

                case CcSurfaceType.Circular:
                case CcSurfaceType.Elliptic:
                case CcSurfaceType.Planar:
                case CcSurfaceType.Polygonal:
                case CcSurfaceType.Profile:
                case CcSurfaceType.Rectangular:
                case CcSurfaceType.RegularPolygonal:
                case CcSurfaceType.Ruled:
                    return GetSubdivisionCurves_LineSegments(surface, firstCurve, secondCurve, divisions);

                case CcSurfaceType.Unknown:
                default:
                    return null;
            }
        }

        public static bool CanSubdivide(CcSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions)
        {
            if (!CanBeBaseCurveForSubdivision(surface, firstCurve) || !CanBeBaseCurveForSubdivision(surface, secondCurve))
                return false;

            var subCurves = GetSubdivisionCurves(surface, firstCurve, secondCurve, divisions);
            if (subCurves == null)
                return false;

            foreach (var crv in surface.SurfaceBrep.OuterBoundary.Edges)
            {
                if (crv == firstCurve || crv == secondCurve)
                    continue;

                foreach (var subCurve in subCurves)
                {
                    foreach (var l1 in crv.CurveMesh.LineSegments)
                    {
                        foreach (var l2 in subCurve.CurveMesh.LineSegments)
                        {
                            if (CcIntersection.LineLine(l1, l2, out double p1, out double p2, CcSettings.CoordinateTolerance, true) && p1 != 0 && p2 != 0 && p1 != 1 && p2 != 1) // Important: do not include end points - intersections on end points are acceptable
                            {
                                if (CcMessageLog.Active)
                                    CcMessageLog.AddError("Subdivision curves don't lie completely inside of surface.");

                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        public static bool CanBeBaseCurveForSubdivision(CcSurface surface, CcSimpleCurve baseCurve)
        {
            if (CcMessageLog.Active)
                CcMessageLog.InitMethod(nameof(CanBeBaseCurveForSubdivision));

            if (baseCurve == null)
            {
                if (CcMessageLog.Active)
                    CcMessageLog.AddError($"Base curve cannot be null.");
                return false;
            }

            if (!surface.SurfaceBrep.OuterBoundary.Edges.Contains(baseCurve))
            {
                if (CcMessageLog.Active)
                    CcMessageLog.AddError($"Curve Id={baseCurve.Id} is not part of surface Id={surface.Id}.");
                return false;
            }

            return true;
        }

        private static void revertSubdivision(CcSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, List<CcSurface> subSurfaces)
        {
            firstCurve.VertexAtStart.AddParent(firstCurve);
            firstCurve.VertexAtEnd.AddParent(firstCurve);

            secondCurve.VertexAtStart.AddParent(secondCurve);
            secondCurve.VertexAtEnd.AddParent(secondCurve);

            if (subSurfaces != null)
            {
                foreach (var subSurf in subSurfaces)
                {
                    foreach (var validCurve in subSurf.SurfaceBrep.OuterBoundary.Edges)
                    {
                        validCurve.RemoveParent(subSurf);
                    }
                }
            }
            foreach (var validCurve in surface.SurfaceBrep.OuterBoundary.Edges)
            {
                validCurve.AddParent(surface);
            }
        }

        public static List<CcSurface> Subdivide_NonNurbsSurface(CcSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions, out List<CcSimpleCurve> firstSubCurves, out List<CcSimpleCurve> secondSubCurves)
        {
            var subSurfaces = new List<CcSurface>();
            var surfBrep = surface.SurfaceBrep;

            var firstSubCurvesTemp = firstCurve.Subdivide(new CcSubdivisionParameters_Curves() { Divisions = divisions, Method = CcSubdivisionMethod_Curves.Divisions }).OfType<CcSimpleCurve>();
            var secondSubCurvesTemp = secondCurve.Subdivide(new CcSubdivisionParameters_Curves() { Divisions = divisions, Method = CcSubdivisionMethod_Curves.Divisions }).OfType<CcSimpleCurve>();

            firstSubCurves = firstSubCurvesTemp.ToList();
            secondSubCurves = secondSubCurvesTemp.ToList();

            var firstCurveCurveIndex = surfBrep.OuterBoundary.Edges.IndexOf(firstCurve);
            var secondCurveCurveIndex = surfBrep.OuterBoundary.Edges.IndexOf(secondCurve);
            var firstCurveOrient = surfBrep.OuterBoundary.EdgesOrientations[firstCurveCurveIndex];
            var secondCurveOrient = surfBrep.OuterBoundary.EdgesOrientations[secondCurveCurveIndex];
            if (!firstCurveOrient)
            {
                foreach (var curSub in firstSubCurves)
                {
                    curSub.Reverse();
                }

                firstSubCurves.Reverse();
            }
            if (secondCurveOrient)
            {
                foreach (var curSub in secondSubCurves)
                {
                    curSub.Reverse();
                }

                secondSubCurves.Reverse();
            }

            List<CcSimpleCurve> subDivCurves;
            if (IsSubdivisionAlongExtrusion(surface, firstCurve, secondCurve))
            {
                subDivCurves = GetSubdivisionCurves_AlongExtrusion(surface as CcExtrudedSurface, firstCurveOrient, secondCurveOrient, firstSubCurves, secondSubCurves);
            }
            else // line segments
            {
                subDivCurves = GetSubdivisionCurves_LineSegments(firstSubCurves, secondSubCurves);
            }

            var firstSurfCrvs = new List<CcSimpleCurve>();
            firstSurfCrvs.Add(firstSubCurves.First());
            firstSurfCrvs.Add(subDivCurves[0]);
            firstSurfCrvs.Add(secondSubCurves.First());

            int indexCrv = secondCurveCurveIndex + 1;
            if (indexCrv == surfBrep.OuterBoundary.Edges.Count)
                indexCrv = 0;

            while (indexCrv != firstCurveCurveIndex)
            {
                firstSurfCrvs.Add(surfBrep.OuterBoundary.Edges[indexCrv]);

                indexCrv++;
                if (indexCrv == surfBrep.OuterBoundary.Edges.Count)
                    indexCrv = 0;
            }

            var firstSurf = CcSurfaceCreator.Create(firstSurfCrvs);
            if (firstSurf == null)
            {
                revertSubdivision(surface, firstCurve, secondCurve, subSurfaces);
                return null;
            }

            subSurfaces.Add(firstSurf);

            for (var i = 0; i < divisions - 2; i++)
            {
                var newSurf = CcSurfaceCreator.Create(new List<CcSimpleCurve> { firstSubCurves[i + 1], subDivCurves[i + 1], secondSubCurves[i + 1], subDivCurves[i] });
                if (newSurf == null)
                {
                    revertSubdivision(surface, firstCurve, secondCurve, subSurfaces);
                    return null;
                }

                subSurfaces.Add(newSurf);
            }

            var lastSurfCrvs = new List<CcSimpleCurve>();
            lastSurfCrvs.Add(firstSubCurves.Last());
            indexCrv = firstCurveCurveIndex + 1;
            if (indexCrv == surfBrep.OuterBoundary.Edges.Count)
                indexCrv = 0;

            while (indexCrv != secondCurveCurveIndex)
            {
                lastSurfCrvs.Add(surfBrep.OuterBoundary.Edges[indexCrv]);

                indexCrv++;
                if (indexCrv == surfBrep.OuterBoundary.Edges.Count)
                    indexCrv = 0;
            }
            lastSurfCrvs.Add(secondSubCurves.Last());
            lastSurfCrvs.Add(subDivCurves.Last());

            var secondSurf = CcSurfaceCreator.Create(lastSurfCrvs);
            if (secondSurf == null)
            {
                revertSubdivision(surface, firstCurve, secondCurve, subSurfaces);
                return null;
            }

            subSurfaces.Add(secondSurf);

            return subSurfaces;
        }

        public static List<CcSimpleCurve> GetSubdivisionCurves_LineSegments(CcSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions)
        {
            var firstCurveIndex = surface.SurfaceBrep.OuterBoundary.Edges.IndexOf(firstCurve);
            var secondCurveIndex = surface.SurfaceBrep.OuterBoundary.Edges.IndexOf(secondCurve);
            if (firstCurveIndex < 0 || secondCurveIndex < 0)
                return null;

            var firstCurveOrient = surface.SurfaceBrep.OuterBoundary.EdgesOrientations[firstCurveIndex];
            var secondCurveOrient = surface.SurfaceBrep.OuterBoundary.EdgesOrientations[secondCurveIndex];

            var firstSubCurveLocations = firstCurve.GetSubdivisionLocations(new CcSubdivisionParameters_Curves() { Divisions = divisions, Method = CcSubdivisionMethod_Curves.Divisions });
            var secondSubCurveLocations = secondCurve.GetSubdivisionLocations(new CcSubdivisionParameters_Curves() { Divisions = divisions, Method = CcSubdivisionMethod_Curves.Divisions });

            if (!firstCurveOrient)
            {
                firstSubCurveLocations.Reverse();
            }
            if (secondCurveOrient)
            {
                secondSubCurveLocations.Reverse();
            }

            var subDivCurves = new List<CcSimpleCurve>();

            for (int i = 0; i < firstSubCurveLocations.Count; i++)
            {
                var firstPt = new CcPoint(firstSubCurveLocations[i]);
                var secondPt = new CcPoint(secondSubCurveLocations[i]);

                var line = new CcLineCurve(firstPt, secondPt);
                subDivCurves.Add(line);
            }

            return subDivCurves;
        }

        private static bool IsSubdivisionAlongExtrusion(CcSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve)
        {
            var polySurf = surface as CcExtrudedSurface;
            if (polySurf == null)
                return false;

            if (polySurf.BaseCurve == firstCurve || polySurf.BaseCurve == secondCurve || polySurf.TargetCurve == firstCurve || polySurf.TargetCurve == secondCurve)
                return false;

            return true;
        }

        private static bool IsSubdivisionAlongRevolve(CcSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve)
        {
            var polySurf = surface as CcRevolvedSurface;
            if (polySurf == null)
                return false;

            if (polySurf.BaseCurve == firstCurve || polySurf.BaseCurve == secondCurve || polySurf.TargetCurve == firstCurve || polySurf.TargetCurve == secondCurve)
                return false;

            return true;
        }

        /// <summary>
        /// Gets divisions curves.
        /// Orientation must be done from the calling method, so it is not extracted here, but it will be different for each subdivision type.
        /// </summary>
        public static List<CcSimpleCurve> GetSubdivisionCurves_AlongExtrusion(CcExtrudedSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions)
        {
            if (!IsSubdivisionAlongExtrusion(surface, firstCurve, secondCurve))
            {
                return GetSubdivisionCurves_LineSegments(surface, firstCurve, secondCurve, divisions);
            }

            var extrusionStep = surface.ExtrusionVector / divisions;
            var translationVector = extrusionStep;

            var subDivCurves = new List<CcSimpleCurve>();
            for (int i = 0; i < divisions - 1; i++)
            {
                var divCurve = surface.BaseCurve.DuplicateCurve();
                divCurve.Translate(translationVector);

                subDivCurves.Add(divCurve as CcSimpleCurve);

                translationVector += extrusionStep;
            }

            return subDivCurves;
        }

        /// <summary>
        /// Gets divisions curves.
        /// Orientation must be done from the calling method, so it is not extracted here, but it will be different for each subdivision type.
        /// </summary>
        public static List<CcSimpleCurve> GetSubdivisionCurves_AlongRevolve(CcRevolvedSurface surface, CcSimpleCurve firstCurve, CcSimpleCurve secondCurve, int divisions)
        {
            if (!IsSubdivisionAlongRevolve(surface, firstCurve, secondCurve))
            {
                var axisOfRevolution = surface.AxisOfRevolution;
                var angle = surface.Angle;

                var curveCopy = surface.BaseCurve.DuplicateCurve() as CcSimpleCurve;
                curveCopy.Rotate(angle / 2, axisOfRevolution.Direction, axisOfRevolution.Position);

                var parameters = new CcSubdivisionParameters_Curves();
                parameters.Method = CcSubdivisionMethod_Curves.Divisions;
                parameters.Divisions = divisions;

                var firstSDStepPoints = firstCurve.GetSubdivisionLocations(parameters);
                var secondSDStepPoints = secondCurve.GetSubdivisionLocations(parameters);
                var rotSDStepPoints = curveCopy.GetSubdivisionLocations(parameters);

                if (firstSDStepPoints.Count != secondSDStepPoints.Count || firstSDStepPoints.Count != rotSDStepPoints.Count)
                {
#if DEBUG
                    System.Diagnostics.Debugger.Break();
#endif
                    return null;
                }

                var firstCurveIndex = surface.SurfaceBrep.OuterBoundary.Edges.IndexOf(firstCurve);
                var secondCurveIndex = surface.SurfaceBrep.OuterBoundary.Edges.IndexOf(secondCurve);
                if (firstCurveIndex < 0 || secondCurveIndex < 0)
                {
#if DEBUG
                    System.Diagnostics.Debugger.Break();
#endif
                    return null;
                }
                bool sameDir = surface.SurfaceBrep.OuterBoundary.EdgesOrientations[firstCurveIndex] == surface.SurfaceBrep.OuterBoundary.EdgesOrientations[secondCurveIndex];

                var subDivCurves = new List<CcSimpleCurve>();
                for (int i = 0; i < firstSDStepPoints.Count; i++)
                {
                    var curve = CcCircularArcCurve.Create(!sameDir ? new CcCircularArc(firstSDStepPoints[i], rotSDStepPoints[i], secondSDStepPoints[i])
                                                            : new CcCircularArc(firstSDStepPoints[i], rotSDStepPoints[firstSDStepPoints.Count - i - 1], secondSDStepPoints[i]));                   
                    if (curve == null)
                    {
#if DEBUG
                        System.Diagnostics.Debugger.Break();
#endif
                        return null;
                    }

                    subDivCurves.Add(curve);
                }
                return subDivCurves;
            }

            var rotationStep = surface.Angle / divisions;
            var angleValue = rotationStep;

            var subDivCurve = new List<CcSimpleCurve>();
            for (int i = 0; i < divisions - 1; i++)
            {
                var divCurve = surface.BaseCurve.DuplicateCurve();
                divCurve.Rotate(angleValue, surface.AxisOfRevolution.Direction, surface.AxisOfRevolution.Position);

                subDivCurve.Add(divCurve as CcSimpleCurve);

                angleValue += rotationStep;
            }

            return subDivCurve;
        }

        public static List<CcSimpleCurve> GetSubdivisionCurves_LineSegments(List<CcSimpleCurve> firstSubCurves, List<CcSimpleCurve> secondSubCurves)
        {
            var subDivCurves = new List<CcSimpleCurve>();

            for (int i = 0; i < firstSubCurves.Count - 1; i++)
            {
                var start = firstSubCurves[i].VertexAtEnd;
                var end = secondSubCurves[i].VertexAtEnd;

                var line = new CcLineCurve(start, end);
                subDivCurves.Add(line);
            }

            return subDivCurves;
        }

        public static List<CcSimpleCurve> GetSubdivisionCurves_AlongExtrusion(CcExtrudedSurface surface, bool firstCurveOrient, bool secondCurveOrient, List<CcSimpleCurve> firstSubCurves, List<CcSimpleCurve> secondSubCurves)
        {
            var oppositeDir = firstCurveOrient && !secondCurveOrient;

            var subDivCurves = new List<CcSimpleCurve>();

            for (int i = 0; i < firstSubCurves.Count - 1; i++)
            {
                var start = firstSubCurves[i].VertexAtEnd;
                var end = secondSubCurves[i].VertexAtEnd;

                var divCurve = surface.BaseCurve.DuplicateCurve() as CcSimpleCurve;

                CcVector3d translationVector;
                if (oppositeDir)
                {
                    translationVector = start.Location - surface.BaseCurve.VertexAtEnd.Location;
                }
                else
                {
                    translationVector = start.Location - surface.BaseCurve.VertexAtStart.Location;
                }
                divCurve.Translate(translationVector);
                if (oppositeDir)
                {
                    divCurve.ReplaceStartPoint(end);
                    divCurve.ReplaceEndPoint(start);
                }
                else
                {
                    divCurve.ReplaceStartPoint(start);
                    divCurve.ReplaceEndPoint(end);
                }

                subDivCurves.Add(divCurve);
            }

            return subDivCurves;
        }
        #endregion Class Surface
    }
}
