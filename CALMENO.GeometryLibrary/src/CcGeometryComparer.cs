/*
 * Decides whether two points, curves, surfaces, solids or interfaces describe the same geometry
 * within a distance tolerance, and whether one simple curve lies along another. Public entry
 * points reject invalid input and a negative tolerance, run cheaper shared checks first (type, end
 * vertices or bounding boxes, boundary breps), then switch on the type enum to a private overload
 * that compares type-specific data. Boundaries inside surface and solid breps are compared through
 * their own IsGeometricallySameAs, so those checks recurse back into the curve and surface checks.
 * When ignoreOrientation is set, most comparisons also accept the reversed direction or swapped
 * order.
 */
using GShark;
using System;
using System.Collections.Generic;
using System.Linq;
using OTK = OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Named <see cref="CcGeometryComparer"/> to not conflict with <see cref="System.Collections.Generic.Comparer{T}"/> 
    /// </summary>
    public static class CcGeometryComparer
    {
        /// <summary>
        /// Two points match when their locations are within tolerance. Comparing squared distances
        /// avoids a square root: tolerance 0.01 gives a squared bound of 0.0001. ignoreOrientation
        /// has no effect for points, and null, invalid or negative-tolerance input returns false
        /// instead of throwing.
        /// </summary>
        public static bool IsGeometricallySameAs(CcPoint point, CcPoint other, bool ignoreOrientation, double tolerance)
        {
            if (point == null || !point.IsValid || other == null || !other.IsValid || tolerance < 0)
                return false;

            double squareTolerance = tolerance * tolerance;

            if (point.Location.DistanceToSquared(other.Location) <= squareTolerance)
                return true;

            return false;
        }

        /// <summary>
        /// Reports whether partCurve lies along baseCurve. Each curve is first reduced to a line
        /// segment or a circular arc, from its own type or, for NURBS, from its IsLine/IsArc shape.
        /// Lines are then checked against lines and arcs against arcs. When no such pair is found,
        /// two NURBS curves fall back to a full shape comparison.
        /// </summary>
        public static bool IsPartOf(CcSimpleCurve baseCurve, CcSimpleCurve partCurve, double tolerance)
        {

            if (!baseCurve.IsValid || partCurve == null || !partCurve.IsValid || tolerance < 0)
                return false;

            // Unset marks "not a line" or "not an arc", and the branch tests below depend on that.
            CcLineSegment partLine = CcLineSegment.Unset;
            CcCircularArc partArc = CcCircularArc.Unset;
            if (partCurve is CcLineCurve)
                partLine = (partCurve as CcLineCurve).LineSegment;
            else if (partCurve is CcCircularArcCurve)
                partArc = (partCurve as CcCircularArcCurve).CircularArc;
            else if (partCurve is CcNurbsCurve)
            {
                if (partCurve.IsLine)
                    (partCurve as CcNurbsCurve).TryGetLine(out partLine);
                else if (partCurve.IsArc())
                    (partCurve as CcNurbsCurve).TryGetCircularArc(out partArc);
            }

            CcLineSegment baseLine = CcLineSegment.Unset;
            CcCircularArc baseArc = CcCircularArc.Unset;
            if (baseCurve is CcLineCurve)
                baseLine = (baseCurve as CcLineCurve).LineSegment;
            else if (baseCurve is CcCircularArcCurve)
                baseArc = (baseCurve as CcCircularArcCurve).CircularArc;
            else if (baseCurve is CcNurbsCurve)
            {
                if (baseCurve.IsLine)
                    (baseCurve as CcNurbsCurve).TryGetLine(out baseLine);
                else if (baseCurve.IsArc())
                    (baseCurve as CcNurbsCurve).TryGetCircularArc(out baseArc);
            }

            // Both part endpoints are projected onto the base line, and the part counts as lying
            // on it when each projection lands within CcSettings.CoordinateTolerance of its
            // endpoint. For example, with base (0,0,0)-(10,0,0) and part (2,0,0)-(5,0,0), each
            // endpoint projects onto itself, so both distances are 0 and the result is true.
            if (baseLine != CcLineSegment.Unset && partLine != CcLineSegment.Unset)
            {
                double par0 = baseLine.ClosestParameter(partLine.StartPoint);
                double par1 = baseLine.ClosestParameter(partLine.EndPoint);
                CcPoint3d pt0 = baseLine.PointAt(par0);
                CcPoint3d pt1 = baseLine.PointAt(par1);
                CcVector3d vec0 = pt0 - partLine.StartPoint;
                // The end point is tested only after the start point is on the base; any miss
                // falls through to the final false.
                if (vec0.Length < CcSettings.CoordinateTolerance)
                {
                    vec0 = pt1 - partLine.EndPoint;
                    if (vec0.Length < CcSettings.CoordinateTolerance)
                        return true;
                }

            }
            else if (baseArc != CcCircularArc.Unset && partArc != CcCircularArc.Unset)
            {
                // The arcs must share a radius within ZeroTolerance and lie in parallel planes. A
                // flipped normal is accepted, so arcs running in opposite directions still
                // qualify.
                if (CcMath.EpsilonEquals(baseArc.Radius, partArc.Radius, CcSettings.ZeroTolerance))
                {
                    if (!baseArc.Plane.Normal.EpsilonEquals(partArc.Plane.Normal, CcSettings.ZeroTolerance) &&
                        !baseArc.Plane.Normal.EpsilonEquals(-partArc.Plane.Normal, CcSettings.ZeroTolerance))
                        return false;

                    // ClosestParameter reports success per point, and both projections must
                    // succeed before the endpoint distances are measured as in the line case.
                    bool par0Status = baseArc.ClosestParameter(partArc.StartPoint, out double par0);
                    bool par1Status = baseArc.ClosestParameter(partArc.EndPoint, out double par1);

                    if (par0Status && par1Status)
                    {
                        CcPoint3d pt0 = baseArc.PointAt(par0);
                        CcPoint3d pt1 = baseArc.PointAt(par1);
                        CcVector3d vec0 = pt0 - partArc.StartPoint;
                        if (vec0.Length < CcSettings.CoordinateTolerance)
                        {
                            vec0 = pt1 - partArc.EndPoint;
                            if (vec0.Length < CcSettings.CoordinateTolerance)
                                return true;
                        }
                    }
                }

            }
            else if (partCurve is CcNurbsCurve && baseCurve is CcNurbsCurve)
            {
                // Reached when no line pair or arc pair was found. Orientation is ignored here, so
                // a reversed part also counts.
                CcNurbsCurve parNurCurve = partCurve as CcNurbsCurve;
                CcNurbsCurve baseNurCurve = baseCurve as CcNurbsCurve;
                if (parNurCurve.IsGeometricallySameAs(baseNurCurve, true))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// When a NURBS curve is compared with a simple curve, the simple one is converted to NURBS
        /// and its degree is raised to match, so the degree test in the NURBS comparison can pass.
        /// Both curves must then report the same CurveType and matching end vertices before the
        /// type-specific check runs.
        /// </summary>
        public static bool IsGeometricallySameAs(CcCurve curve, CcCurve other, bool ignoreOrientation, double tolerance)
        {
            if (!curve.IsValid || other == null || !other.IsValid || tolerance < 0)
                return false;

            if (curve is CcNurbsCurve && !(other is CcNurbsCurve) &&
                other is CcSimpleCurve)
            {
                other = (other as CcSimpleCurve).ToCcNurbsCurve(true);
                // The degree is only raised here; if the converted curve already has the higher
                // degree, the later degree test rejects the pair.
                if (other.Degree < curve.Degree)
                    (other as CcNurbsCurve).IncreaseDegree(curve.Degree);
            }

            if (other is CcNurbsCurve && !(curve is CcNurbsCurve) &&
                curve is CcSimpleCurve)
            {
                curve = (curve as CcSimpleCurve).ToCcNurbsCurve(true);
                if (curve.Degree < other.Degree)
                    (curve as CcNurbsCurve).IncreaseDegree(other.Degree);
            }
            if (curve.CurveType != other.CurveType)
                return false;

            // End vertices are matched here first, so the arc and elliptic-arc overloads only need
            // to compare their midpoints.
            if (!IsGeometricallySameAs(curve.CurveBrep, other.CurveBrep, ignoreOrientation, tolerance))
                return false;

            switch (curve.CurveType)
            {
                // Unknown, MacroElement and any unlisted type always compare as different.
                case CcCurveType.Unknown:
                    return false;
                case CcCurveType.CircularArc:
                    return IsGeometricallySameAs(curve as CcCircularArcCurve, other as CcCircularArcCurve, ignoreOrientation, tolerance);
                case CcCurveType.Circle:
                    return IsGeometricallySameAs(curve as CcCircleCurve, other as CcCircleCurve, ignoreOrientation, tolerance);
                case CcCurveType.Ellipse:
                    return IsGeometricallySameAs(curve as CcEllipseCurve, other as CcEllipseCurve, ignoreOrientation, tolerance);
                case CcCurveType.EllipticArc:
                    return IsGeometricallySameAs(curve as CcEllipticArcCurve, other as CcEllipticArcCurve, ignoreOrientation, tolerance);
                case CcCurveType.Line:
                    return IsGeometricallySameAs(curve as CcLineCurve, other as CcLineCurve, ignoreOrientation, tolerance);
                case CcCurveType.NurbsCurve:
                    return IsGeometricallySameAs(curve as CcNurbsCurve, other as CcNurbsCurve, ignoreOrientation, tolerance);
                case CcCurveType.Polycurve:
                    return IsGeometricallySameAs(curve as CcPolyCurve, other as CcPolyCurve, ignoreOrientation, tolerance);
                case CcCurveType.Polyline:
                    return IsGeometricallySameAs(curve as CcPolylineCurve, other as CcPolylineCurve, ignoreOrientation, tolerance);
                case CcCurveType.RoundedPolyline:
                    return IsGeometricallySameAs(curve as CcRoundedPolylineCurve, other as CcRoundedPolylineCurve, ignoreOrientation, tolerance);
                case CcCurveType.MacroElement:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Compares only the locations of the start and end vertices of the two curve breps,
        /// through the four-point overload.
        /// </summary>
        private static bool IsGeometricallySameAs(CcCurveBrep brep, CcCurveBrep other, bool ignoreOrientation, double tolerance) =>
            IsGeometricallySameAs(brep.VertexAtStart.Location, brep.VertexAtEnd.Location, other.VertexAtStart.Location, other.VertexAtEnd.Location,
                ignoreOrientation, tolerance);

        public static bool IsGeometricallySameAs(CcLineCurve line, CcLineCurve other, bool ignoreOrientation, double tolerance) =>
            IsGeometricallySameAs(line.PointAtStart, line.PointAtEnd, other.PointAtStart, other.PointAtEnd,
                ignoreOrientation, tolerance);

        public static bool IsGeometricallySameAs(CcLineSegment line, CcLineSegment other, bool ignoreOrientation, double tolerance) =>
            IsGeometricallySameAs(line.StartPoint, line.EndPoint, other.StartPoint, other.EndPoint,
                ignoreOrientation, tolerance);

        /// <summary>
        /// Two segments match when start-to-start and end-to-end are both within tolerance or, with
        /// ignoreOrientation, start-to-end and end-to-start are. For example, (0,0,0)-(1,0,0)
        /// against (1,0,0)-(0,0,0) fails the first test and passes the second only when
        /// ignoreOrientation is true. The tolerance is squared before use, so its sign does not
        /// change the bound.
        /// </summary>
        public static bool IsGeometricallySameAs(CcPoint3d lineStartPoint, CcPoint3d lineEndPoint, CcPoint3d otherStartPoint, CcPoint3d otherEndPoint,
            bool ignoreOrientation, double tolerance)
        {
            double squareTolerance = tolerance * tolerance;

            if (lineStartPoint.DistanceToSquared(otherStartPoint) <= squareTolerance &&
                lineEndPoint.DistanceToSquared(otherEndPoint) <= squareTolerance)
            {
                return true;
            }

            if (ignoreOrientation && lineStartPoint.DistanceToSquared(otherEndPoint) <= squareTolerance &&
                lineEndPoint.DistanceToSquared(otherStartPoint) <= squareTolerance)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the midpoints are compared. The result relies on the dispatcher having already
        /// matched the end vertices.
        /// </summary>
        private static bool IsGeometricallySameAs(CcEllipticArcCurve curve, CcEllipticArcCurve other, bool ignoreOrientation, double tolerance)
        {
            if (!curve.PointAtMid.EpsilonEquals(other.PointAtMid, tolerance))
                return false;

            return true;
        }

        /// <summary>
        /// Ellipses must share an origin, have both semi-axes equal within ZeroTolerance, and have
        /// their first quarter points within tolerance. The second quarter point then fixes the
        /// direction of travel.
        /// </summary>
        private static bool IsGeometricallySameAs(CcEllipseCurve curve, CcEllipseCurve other, bool ignoreOrientation, double tolerance)
        {
            CcEllipse curveEllipse = curve.Ellipse;
            CcPoint3d curveOrigin = curveEllipse.Origin;
            if (!curveOrigin.EpsilonEquals(other.Ellipse.Origin))
                return false;

            if (!CcMath.EpsilonEquals(curve.SemiaxisX, other.SemiaxisX, CcSettings.ZeroTolerance))
                return false;

            if (!CcMath.EpsilonEquals(curve.SemiaxisY, other.SemiaxisY, CcSettings.ZeroTolerance))
                return false;

            CcPoint3d[] curvePoints = curve.Ellipse.QuarterPoints;
            CcPoint3d[] otherPoints = other.Ellipse.QuarterPoints;

            if (!curvePoints[0].EpsilonEquals(otherPoints[0], tolerance))
                return false;

            // With ignoreOrientation, the second quarter point may instead match the other curve's
            // fourth, which is the other neighbour of the shared first quarter point.
            if (ignoreOrientation)
            {
                if (!curvePoints[1].EpsilonEquals(otherPoints[1], tolerance) &&
                    !curvePoints[1].EpsilonEquals(otherPoints[3], tolerance))
                    return false;
            }
            else if (!curvePoints[1].EpsilonEquals(otherPoints[1], tolerance))
                return false;

            return true;
        }

        /// <summary>
        /// Relies on the dispatcher's end-vertex check: once both ends match, equal midpoints pin
        /// down the same circular arc, since three points determine one. The midpoint is the same
        /// in either direction, so ignoreOrientation needs no extra handling.
        /// </summary>
        private static bool IsGeometricallySameAs(CcCircularArcCurve curve, CcCircularArcCurve other, bool ignoreOrientation, double tolerance)
        {
            double squareTolerance = tolerance * tolerance;
            CcPoint3d curveMidPoint = curve.PointAtMid;
            CcPoint3d otherMidPoint = other.PointAtMid;

            return curveMidPoint.DistanceToSquared(otherMidPoint) <= squareTolerance;
        }

        /// <summary>
        /// Circles are compared by radius and origin within tolerance, then by quarter points as
        /// for ellipses, including the same fourth-point allowance for the opposite direction.
        /// </summary>
        private static bool IsGeometricallySameAs(CcCircleCurve curve, CcCircleCurve other, bool ignoreOrientation, double tolerance)
        {
            if (!CcMath.EpsilonEquals(curve.Radius, other.Radius, tolerance))
                return false;

            CcCircle curveCircle = curve.Circle;
            CcPoint3d curveOrigin = curveCircle.Origin;
            if (!curveOrigin.EpsilonEquals(other.Circle.Origin, tolerance))
                return false;

            CcPoint3d[] curvePoints = curve.Circle.QuarterPoints;
            CcPoint3d[] otherPoints = other.Circle.QuarterPoints;

            if (!curvePoints[0].EpsilonEquals(otherPoints[0], tolerance))
                return false;

            if (ignoreOrientation)
            {
                if (!curvePoints[1].EpsilonEquals(otherPoints[1], tolerance) &&
                    !curvePoints[1].EpsilonEquals(otherPoints[3], tolerance))
                    return false;
            }
            else if (!curvePoints[1].EpsilonEquals(otherPoints[1], tolerance))
                return false;

            return true;
        }

        /// <summary>
        /// Segments are compared pairwise by index after a quick count check. The reverse pass
        /// pairs segment i with segment n-1-i; with 3 segments that is 0 with 2, 1 with 1 and 2
        /// with 0. Each pair is compared with ignoreOrientation passed on, so single segments may
        /// also run backwards.
        /// </summary>
        private static bool IsGeometricallySameAs(CcCompoundCurve curve, CcCompoundCurve other, bool ignoreOrientation, double tolerance)
        {
            // This checking method accesses each curve with its index, comparing it with the other
            // curve that has the same index.
            if (curve.SegmentVertices.Count != other.SegmentVertices.Count)
                return false;
            if (curve.SegmentCurves.Count != other.SegmentCurves.Count)
                return false;

            bool result = true;
            for (int i = 0; i < curve.SegmentCurves.Count; i++)
            {
                if (!curve.SegmentCurves[i].IsGeometricallySameAs(other.SegmentCurves[i], ignoreOrientation, tolerance))
                {
                    result = false;
                    break;
                }
            }

            // if we have ignoreOrientation, check again with the orientation flipped
            if (result)
                return true;

            if (ignoreOrientation)
            {
                result = true;
                for (int i = 0; i < curve.SegmentCurves.Count; i++)
                {
                    if (!curve.SegmentCurves[i].IsGeometricallySameAs(other.SegmentCurves[curve.SegmentCurves.Count - i - 1], ignoreOrientation, tolerance))
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks the shared Radius and the per-corner Radiuses, in order or, with
        /// ignoreOrientation, reversed, before handing the segments to the compound-curve
        /// comparison. For example, radiuses [1,2,3] match [3,2,1] only when ignoreOrientation is
        /// true.
        /// </summary>
        private static bool IsGeometricallySameAs(CcRoundedPolylineCurve curve, CcRoundedPolylineCurve other, bool ignoreOrientation, double tolerance)
        {
            if (!CcMath.EpsilonEquals(curve.Radius, other.Radius, tolerance))
                return false;

            if (curve.Radiuses.Count != other.Radiuses.Count)
                return false;

            bool result = true;
            for (int i = 0; i < curve.Radiuses.Count; i++)
            {
                if (!CcMath.EpsilonEquals(curve.Radiuses[i], other.Radiuses[i], tolerance))
                {
                    result = false;
                    break;
                }
            }

            if (!result && ignoreOrientation)
            {
                result = true;
                for (int i = 0; i < curve.Radiuses.Count; i++)
                {
                    if (!CcMath.EpsilonEquals(curve.Radiuses[i], other.Radiuses[curve.Radiuses.Count - i - 1], tolerance))
                    {
                        result = false;
                        break;
                    }
                }
            }

            if (!result)
                return false;

            return IsGeometricallySameAs((CcCompoundCurve)curve, (CcCompoundCurve)other, ignoreOrientation, tolerance);
        }

        private static bool IsGeometricallySameAs(CcNurbsCurve curve, CcNurbsCurve other, bool ignoreOrientation, double tolerance)
        {
            if (IsGeometricallySameAs(curve, other, tolerance))
                return true;
            if (ignoreOrientation)
            {
                // flip curve and compare again
                CcNurbsCurve otherReversed = other.DuplicateCurve() as CcNurbsCurve;
                // Reverse is applied to the object returned by DuplicateCurve, not to other
                // itself.
                otherReversed.Reverse();
                return IsGeometricallySameAs(curve, otherReversed, tolerance);
            }
            return false;
        }

        /// <summary>
        /// Samples both curves at iter+1 evenly spaced normalized parameters across each curve's
        /// own domain and requires every pair of points to be within tolerance. For example, 4 and
        /// 5 control points give iter = 11, so 12 samples are taken at 0, 1/11, ..., 1. Because
        /// points are paired by normalized parameter, the curves must be parameterized alike, not
        /// only shaped alike.
        /// </summary>
        private static bool IsGeometricallySameAs(CcNurbsCurve curve, CcNurbsCurve other, double tolerance)
        {
            if (curve.Degree != other.Degree)
                return false;
            int iter = Math.Max(curve.ControlPointsCount, other.ControlPointsCount) * 2 + 1;
            CcInterval curveInterval = curve.Domain;
            CcInterval otherInterval = other.Domain;
            for (int i = 0; i <= iter; i++)
            {
                double normParam = (double)i / (double)iter;
                CcPoint3d curvePoint = curve.PointAt(curveInterval.T0 + normParam * curveInterval.Length);
                CcPoint3d otherPoint = other.PointAt(otherInterval.T0 + normParam * otherInterval.Length);

                if (!curvePoint.EpsilonEquals(otherPoint, tolerance))
                    return false;
            }
            return true;

        }

        /// <summary>
        /// Surfaces must share a type and have bounding-box min and max corners within tolerance
        /// before their boundary breps and type-specific data are compared. Surface types not
        /// listed in the switch pass as soon as the brep check succeeds.
        /// </summary>
        public static bool IsGeometricallySameAs(CcSurface surface, CcSurface otherSurface, bool ignoreOrientation, double tolerance)
        {
            if (!surface.IsValid || otherSurface == null || !otherSurface.IsValid || tolerance < 0)
                return false;

            if (surface.SurfaceType != otherSurface.SurfaceType)
                return false;

            //checking the circumscribed bounding boxes
            var surfaceMin = surface.Brep.BoundingBox.Min;
            if (!surfaceMin.EpsilonEquals(otherSurface.Brep.BoundingBox.Min, tolerance))
                return false;

            var surfaceMax = surface.Brep.BoundingBox.Max;
            if (!surfaceMax.EpsilonEquals(otherSurface.Brep.BoundingBox.Max, tolerance))
                return false;


            if (!IsGeometricallySameAs(surface.SurfaceBrep, otherSurface.SurfaceBrep, ignoreOrientation, tolerance))
                return false;

            switch (surface.SurfaceType)
            {
                case CcSurfaceType.Circular:
                    return IsGeometricallySameAs((CcCircularSurface)surface, (CcCircularSurface)otherSurface, ignoreOrientation, tolerance);
                case CcSurfaceType.Elliptic:
                    return IsGeometricallySameAs((CcEllipticSurface)surface, (CcEllipticSurface)otherSurface, ignoreOrientation, tolerance);
                case CcSurfaceType.Revolved:
                    return IsGeometricallySameAs((CcRevolvedSurface)surface, (CcRevolvedSurface)otherSurface, ignoreOrientation, tolerance);
                case CcSurfaceType.Extruded:
                    return IsGeometricallySameAs((CcExtrudedSurface)surface, (CcExtrudedSurface)otherSurface, ignoreOrientation, tolerance);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Hole counts are taken as 0 when HoleBoundaries is null, and both breps must agree on
        /// having holes, on their hole count and on their outer boundary.
        /// </summary>
        private static bool IsGeometricallySameAs(CcSurfaceBrep firstBrep, CcSurfaceBrep secondBrep, bool ignoreOrientation, double tolerance)
        {
            if (firstBrep == null || secondBrep == null || !firstBrep.IsValid || !secondBrep.IsValid)
                return false;

            if (firstBrep.HasHoleBoundaries != secondBrep.HasHoleBoundaries)
                return false;

            int holesFirst = firstBrep.HoleBoundaries == null ? 0 : firstBrep.HoleBoundaries.Count();
            int holesSecond = secondBrep.HoleBoundaries == null ? 0 : secondBrep.HoleBoundaries.Count();
            if (holesFirst != holesSecond)
                return false;

            if (!firstBrep.OuterBoundary.IsGeometricallySameAs(secondBrep.OuterBoundary, ignoreOrientation, tolerance))
                return false;

            if (holesFirst > 0)
            {
                // Every hole of the first brep is tested against every hole of the second, and
                // countHoles grows by one for each matching pair. The check passes when the number
                // of matching pairs equals the hole count; for example, two holes that each match
                // one counterpart give 2.
                int countHoles = 0;
                for (int i = 0; i < firstBrep.HoleBoundaries.Count(); i++)
                {
                    for (int j = 0; j < secondBrep.HoleBoundaries.Count(); j++)
                    {
                        if (firstBrep.HoleBoundaries.ElementAt(i).IsGeometricallySameAs(secondBrep.HoleBoundaries.ElementAt(j), ignoreOrientation, tolerance))
                            countHoles++;
                    }
                }

                if (holesFirst != countHoles)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Circular surfaces reduce to comparing their circle base curves.
        /// </summary>
        private static bool IsGeometricallySameAs(CcCircularSurface surface, CcCircularSurface other, bool ignoreOrientation, double tolerance)
        {
            if (!surface.IsValid || other == null || !other.IsValid || tolerance < 0)
                return false;

            CcCircleCurve otherCurve = other.BaseCurve;

            if (!surface.BaseCurve.IsGeometricallySameAs(otherCurve, ignoreOrientation, tolerance))
                return false;

            return true;
        }

        /// <summary>
        /// Elliptic surfaces reduce to comparing their ellipse base curves.
        /// </summary>
        private static bool IsGeometricallySameAs(CcEllipticSurface surface, CcEllipticSurface other, bool ignoreOrientation, double tolerance)
        {
            if (!surface.IsValid || other == null || !other.IsValid || tolerance < 0)
                return false;

            CcEllipseCurve otherCurve = other.BaseCurve;
            if (!surface.BaseCurve.IsGeometricallySameAs(otherCurve, ignoreOrientation, tolerance))
                return false;

            return true;
        }

        /// <summary>
        /// The revolution axis and the angle must match before the profile curve is compared, and
        /// the same tolerance is used for the angle as for distances.
        /// </summary>
        private static bool IsGeometricallySameAs(CcRevolvedSurface surface, CcRevolvedSurface other, bool ignoreOrientation, double tolerance)
        {
            if (!surface.IsValid || other == null || !other.IsValid || tolerance < 0)
                return false;

            if (!surface.AxisOfRevolution.EpsilonEquals(other.AxisOfRevolution, tolerance))
                return false;

            if (!CcMath.EpsilonEquals(surface.Angle, other.Angle, tolerance))
                return false;

            CcSimpleCurve otherCurve = other.BaseCurve;

            if (!surface.BaseCurve.IsGeometricallySameAs(otherCurve, ignoreOrientation, tolerance))
                return false;

            return true;
        }

        /// <summary>
        /// The extrusion vector must match within tolerance, and then the base curve must match.
        /// </summary>
        private static bool IsGeometricallySameAs(CcExtrudedSurface surface, CcExtrudedSurface other, bool ignoreOrientation, double tolerance)
        {
            if (!surface.IsValid || other == null || !other.IsValid || tolerance < 0)
                return false;

            if (!surface.ExtrusionVector.EpsilonEquals(other.ExtrusionVector, tolerance))
                return false;

            CcSimpleCurve otherCurve = other.BaseCurve;

            if (!surface.BaseCurve.IsGeometricallySameAs(otherCurve, ignoreOrientation, tolerance))
                return false;

            return true;
        }

        /// <summary>
        /// Solids follow the surface pattern: type, bounding-box corners, then the solid brep. Only
        /// Block solids get a further check; all other types pass once the brep matches.
        /// </summary>
        public static bool IsGeometricallySameAs(CcSolid solid, CcSolid otherSolid, bool ignoreOrientation, double tolerance)
        {
            if (!solid.IsValid || otherSolid == null || !otherSolid.IsValid || tolerance < 0)
                return false;

            if (solid.SolidType != otherSolid.SolidType)
                return false;

            //checking the circumscribed bounding boxes
            var surfaceMin = solid.BoundingBox.Min;
            if (!surfaceMin.EpsilonEquals(otherSolid.BoundingBox.Min, tolerance))
                return false;

            var surfaceMax = solid.BoundingBox.Max;
            if (!surfaceMax.EpsilonEquals(otherSolid.BoundingBox.Max, tolerance))
                return false;

            if (!IsGeometricallySameAs(solid.SolidBrep, otherSolid.SolidBrep, ignoreOrientation, tolerance))
                return false;

            if (solid.SolidType == CcSolidType.Block)
                return IsGeometricallySameAs(solid as CcBlockSolid, otherSolid as CcBlockSolid, tolerance);
            return true;
        }

        /// <summary>
        /// Uses the same steps as the surface-brep check: hole presence and count, the outer
        /// boundary, then the pairwise hole-match count.
        /// </summary>
        private static bool IsGeometricallySameAs(CcSolidBrep brep, CcSolidBrep other, bool ignoreOrientation, double tolerance)
        {
            if (other == null || !brep.IsValid || !other.IsValid)
                return false;

            if (brep.HasHoleBoundaries != other.HasHoleBoundaries)
                return false;

            int holesFirst = brep.HoleBoundaries == null ? 0 : brep.HoleBoundaries.Count();
            int holesSecond = other.HoleBoundaries == null ? 0 : other.HoleBoundaries.Count();
            if (holesFirst != holesSecond)
                return false;

            if (!brep.OuterBoundary.IsGeometricallySameAs(other.OuterBoundary, ignoreOrientation, tolerance))
                return false;

            if (holesFirst > 0)
            {
                int countHoles = 0;
                for (int i = 0; i < brep.HoleBoundaries.Count(); i++)
                {
                    for (int j = 0; j < other.HoleBoundaries.Count(); j++)
                    {
                        if (brep.HoleBoundaries.ElementAt(i).IsGeometricallySameAs(other.HoleBoundaries.ElementAt(j), ignoreOrientation, tolerance))
                            countHoles++;
                    }
                }

                if (holesFirst != countHoles)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Block dimensions are compared with CcSettings.ZeroTolerance rather than the caller's
        /// tolerance.
        /// </summary>
        private static bool IsGeometricallySameAs(CcBlockSolid solid, CcBlockSolid otherSolid, double tolerance)
        {
            if (!CcMath.EpsilonEquals(solid.DimU, otherSolid.DimU, CcSettings.ZeroTolerance))
                return false;

            if (!CcMath.EpsilonEquals(solid.DimV, otherSolid.DimV, CcSettings.ZeroTolerance))
                return false;

            if (!CcMath.EpsilonEquals(solid.DimW, otherSolid.DimW, CcSettings.ZeroTolerance))
                return false;

            return true;
        }

        /// <summary>
        /// Interfaces match when their first and second geometries match in order or, with
        /// ignoreOrientation, crosswise, meaning this first against the other's second and this
        /// second against the other's first.
        /// </summary>
        public static bool IsGeometricallySameAs(CcInterface ccInterface, CcInterface otherInterface, bool ignoreOrientation, double tolerance)
        {
            if (ccInterface == null || !ccInterface.IsValid ||
                otherInterface == null || !otherInterface.IsValid ||
                tolerance < 0)
                return false;

            if (ccInterface.FirstGeometry.IsGeometricallySameAs(otherInterface.FirstGeometry, ignoreOrientation, tolerance) &&
                ccInterface.SecondGeometry.IsGeometricallySameAs(otherInterface.SecondGeometry, ignoreOrientation, tolerance))
            {
                return true;
            }

            if (ignoreOrientation &&
                (ccInterface.SecondGeometry.IsGeometricallySameAs(otherInterface.FirstGeometry, ignoreOrientation, tolerance) &&
                ccInterface.FirstGeometry.IsGeometricallySameAs(otherInterface.SecondGeometry, ignoreOrientation, tolerance)))
                return true;

            return false;
        }
    }
}
