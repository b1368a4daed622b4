/*
 * Converts IFC curve entities, read through the xBIM interfaces, into CALMENO geometry library
 * curves, scaling lengths by IfcImportParams.LengthFactor and trimming angles by
 * IfcImportParams.AngleFactor. ToCcCurve checks the runtime interface of a curve and hands it to
 * the polyline, trimmed-curve, composite, circle or ellipse converters; for most other kinds it
 * logs an error through ActiveState.Log and returns null. ToCcPolyCurve flattens composite
 * segments, recursing into nested composites, into a list of simple curves. It then merges tiny
 * pieces into a neighbour, makes touching ends share one CcPoint within IfcImportParams.Precision,
 * and builds a compound curve inside a CcMessageLog batch. The circle, ellipse and line Trim
 * helpers turn IFC trimming parameters or points into arcs and segments.
 */
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Xbim.Ifc4.Interfaces;
using System;


namespace AtenaStudio.Preprocessor.Ifc.Import
{
    internal static partial class XbimCurvesExtensions
    {
        /// <summary>
        /// Checks the IFC curve hierarchy from the outside in and returns at the first convertible
        /// match; any branch that does not return falls through to the final null, so callers must
        /// handle null for unsupported curves, including IIfcLine and the B-spline curves.
        /// </summary>
        internal static CcCurve ToCcCurve(this IIfcCurve ifcCurve)
        {
            #region IIfcCurve

            if (ifcCurve is IIfcBoundedCurve)
            {
                if (ifcCurve is IIfcBSplineCurve)
                {
                    // IfcRationalBSplineCurveWithKnots is a subtype of IfcBSplineCurveWithKnots in
                    // the IFC schema, so the more derived test must come first or its message
                    // would never be logged.
                    if (ifcCurve is IIfcRationalBSplineCurveWithKnots)
                        ActiveState.Log.Error("The IfcRationalBSplineCurveWithKnots curve is not supported.");

                    else if (ifcCurve is IIfcBSplineCurveWithKnots)
                        ActiveState.Log.Error("The IfcBSplineCurveWithKnots curve is not supported.");
                }

                else if (ifcCurve is IIfcCompositeCurve)
                {
                    // The boundary tests go from the most derived type upward (outer boundary,
                    // then boundary, then curve on surface), because a later test would also match
                    // the earlier subtype.
                    if (ifcCurve is IIfcOuterBoundaryCurve)
                        ActiveState.Log.Error("The IfcOuterBoundaryCurve curve is not supported.");

                    else if (ifcCurve is IIfcBoundaryCurve)
                        ActiveState.Log.Error("The IfcBoundaryCurve curve is not supported.");

                    else if (ifcCurve is IIfcCompositeCurveOnSurface)
                        ActiveState.Log.Error("The IfcCompositeCurveOnSurface curve is not supported.");

                    else if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcGradientCurve)
                        ActiveState.Log.Error("The IfcGradientCurve curve is not supported.");

                    else if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcSegmentedReferenceCurve)
                        ActiveState.Log.Error("The IfcSegmentedReferenceCurve curve is not supported.");

                    // Every composite kind reaches this line, so the subtypes logged above as
                    // unsupported are still converted as plain composite curves after their error
                    // is written.
                    return ToCcPolyCurve(ifcCurve as IIfcCompositeCurve);
                }

                else if (ifcCurve is IIfcIndexedPolyCurve)
                    ActiveState.Log.Error("The IfcIndexedPolyCurve curve is not supported.");

                else if (ifcCurve is IIfcPolyline)
                    return ToCcCurve(ifcCurve as IIfcPolyline);

                else if (ifcCurve is IIfcTrimmedCurve)
                    return ToCcCurve(ifcCurve as IIfcTrimmedCurve);

            }
            else if (ifcCurve is IIfcConic)
            {
                // Only circles and ellipses are handled among conics; any other conic falls
                // through to null without a log entry.
                if (ifcCurve is IIfcCircle)
                    return ToCcCircleCurve(ifcCurve as IIfcCircle);

                else if (ifcCurve is IIfcEllipse)
                    return ToCcEllipseCurve(ifcCurve as IIfcEllipse);
            }
            else if (ifcCurve is IIfcLine)
            {
            }
            else if (ifcCurve is IIfcOffsetCurve)
            {
                // Offset curves are only reported; none of these branches returns, so the method
                // yields null for them.
                if (ifcCurve is IIfcOffsetCurve2D)
                    ActiveState.Log.Error("The IfcOffsetCurve2D curve is not supported.");

                else if (ifcCurve is IIfcOffsetCurve3D)
                    ActiveState.Log.Error("The IfcOffsetCurve3D curve is not supported.");

                else if (ifcCurve is IIfcOffsetCurveByDistances)
                    ActiveState.Log.Error("The IfcOffsetCurveByDistances curve is not supported.");

            }
            else if (ifcCurve is IIfcPcurve)
            {
                ActiveState.Log.Error("The IfcPcurve curve is not supported.");

            }
            else if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcPolynomialCurve)
            {
                ActiveState.Log.Error("The IfcPolynomialCurve curve is not supported.");

            }
            else if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcSpiral)
            {
                if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcClothoid)
                    ActiveState.Log.Error("The IfcClothoid curve is not supported.");

                else if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcCosineSpiral)
                    ActiveState.Log.Error("The IfcCosineSpiral curve is not supported.");

                else if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcSecondOrderPolynomialSpiral)
                    ActiveState.Log.Error("The IfcSecondOrderPolynomialSpiral curve is not supported.");

                else if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcSeventhOrderPolynomialSpiral)
                    ActiveState.Log.Error("The IfcSeventhOrderPolynomialSpiral curve is not supported.");

                else if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcSineSpiral)
                    ActiveState.Log.Error("The IfcSineSpiral curve is not supported.");

                else if (ifcCurve is Xbim.Ifc4x3.GeometryResource.IfcThirdOrderPolynomialSpiral)
                    ActiveState.Log.Error("The IfcThirdOrderPolynomialSpiral curve is not supported.");

            }
            else if (ifcCurve is IIfcSurfaceCurve)
            {
                // Surface curve subtypes get two log entries, their own message and the general
                // IfcSurfaceCurve message below, because the last call is not inside an else.
                if (ifcCurve is IIfcIntersectionCurve)
                    ActiveState.Log.Error("The IfcIntersectionCurve curve is not supported.");

                else if (ifcCurve is Xbim.Ifc4.Interfaces.IIfcSeamCurve)
                    ActiveState.Log.Error("The IfcSeamCurve curve is not supported.");

                ActiveState.Log.Error("The IfcSurfaceCurve curve is not supported.");

            }
            else
            {
                // Reached only for curve types that none of the tests above recognise, so it calls
                // Debugger.Break and then returns null.
                Debugger.Break();

            }
            #endregion

            return null;
        }

        /// <summary>
        /// Converts with the identity matrix, which the overload below treats as "no transform" and
        /// so skips every transform step.
        /// </summary>
        internal static CcCompoundCurve ToCcPolyCurve(this IIfcCompositeCurve ifcCompositeCurve)
        {
            CcTMatrix tMatrix = CcTMatrix.Identity;
            return ToCcPolyCurve(ifcCompositeCurve, ref tMatrix);
        }

        /// <summary>
        /// Builds one CcSimpleCurve list from all segments, transforming polyline and trimmed
        /// segments by tMatrix and passing the same matrix into nested composites, then cleans and
        /// joins the pieces before creating the compound curve; returns null on zero segments or
        /// when creation fails.
        /// </summary>
        internal static CcCompoundCurve ToCcPolyCurve(this IIfcCompositeCurve ifcCompositeCurve, ref CcTMatrix tMatrix)
        {
            if (ifcCompositeCurve.NSegments == 0)
                return null;

            // NSegments serves only as the list's initial capacity; a polyline segment can add
            // several curves and a skipped segment adds none.
            var curves = new List<CcSimpleCurve>((int)ifcCompositeCurve.NSegments);
            foreach (IIfcCompositeCurveSegment curveSegment in ifcCompositeCurve.Segments)
            {
                if (curveSegment == null || curveSegment == null)
                    continue;

                // Polyline segments are split into their line pieces, so a composite of one
                // 4-point polyline adds three line curves to the list.
                if (curveSegment.ParentCurve is IIfcPolyline)
                {
                    var crv = ToCcPolylineCurve(curveSegment.ParentCurve as IIfcPolyline, ref tMatrix);
                    // SameSense false means the segment runs against its parent curve, so the
                    // whole polyline is reversed before its pieces are taken.
                    if (!curveSegment.SameSense)
                        crv.Reverse();

                    // The temporary polyline curve is dropped once its segment curves are copied
                    // out, so it is removed as a parent of the vertices those pieces share.
                    foreach (CcPoint point in crv.SegmentVertices)
                        point.RemoveParent(crv);

                    curves.AddRange(crv.SegmentCurves);
                }
                else if (curveSegment.ParentCurve is IIfcTrimmedCurve)
                {
                    // Uses the trimmed-curve overload of ToCcCurve, which converts without
                    // tMatrix; the matrix is applied afterwards, and results that are not simple
                    // curves are not added.
                    var curve = ToCcCurve(curveSegment.ParentCurve as IIfcTrimmedCurve);

                    if (curve is CcSimpleCurve)
                    {
                        curve = curve as CcSimpleCurve;

                        if (!curveSegment.SameSense)
                            curve.Reverse();

                        // Skipping the identity matrix avoids a needless transform; polyline
                        // segments were already transformed while they were built.
                        if (tMatrix != CcTMatrix.Identity)
                            curve.Transform(ref tMatrix);

                        curves.Add(curve as CcSimpleCurve);
                    }
                    else
                    {
                        Debugger.Break();
                    }
                }
                else if (curveSegment.ParentCurve is IIfcCompositeCurve)
                {
                    // Nested composites are flattened by recursion with the same matrix, and a
                    // null result from an empty nested composite adds nothing.
                    var compCurve = ToCcPolyCurve(curveSegment.ParentCurve as IIfcCompositeCurve, ref tMatrix);
                    if (compCurve != null)
                        curves.AddRange(compCurve.SegmentCurves);
                }
                else
                {
                    // Segment parent curves other than polylines, trimmed curves and composites
                    // are skipped after Debugger.Break, so they leave a gap in the chain.
                    Debugger.Break();
                }
            }

            // Repeats passes until a pass finds no tiny curve, because a merged replacement line
            // can itself be tiny; the Count > 1 tests keep at least one curve, so a single tiny
            // curve stays and the loop ends.
            int rc = 1;
            do
            {
                var indexToRemove = new List<int>();
                for (int i = 0; i < curves.Count; i++)
                {
                    if (curves[i].IsTiny() && curves.Count > 1)
                        indexToRemove.Add(i);
                }

                rc = indexToRemove.Count;
                if (rc > 0)
                {
                    // Walks from the end so RemoveAt does not shift the indices still to be
                    // visited in indexToRemove.
                    for (int i = (curves.Count - 1); i >= 0; i--)
                    {
                        if (indexToRemove.Contains(i) && curves.Count > 1)
                        {
                            if (i == (curves.Count - 1))
                            {
                                // A tiny curve is merged into its predecessor, which becomes a
                                // straight line from the predecessor's start to the tiny curve's
                                // end; e.g. A (0,0)-(10,0) followed by tiny B ending at
                                // (10.0001,0) gives the line (0,0)-(10.0001,0). An arc predecessor
                                // is straightened by this.
                                curves[i - 1] = CcLineCurve.Create(curves[i - 1].VertexAtStart, curves[i].VertexAtEnd);
                                curves.RemoveAt(i);
                            }
                            else if (i == 0)
                            {
                                // A tiny first curve has no predecessor, so the second curve is
                                // rebuilt as a line from the first curve's start to the second
                                // curve's end before the first is removed.
                                curves[1] = CcLineCurve.Create(curves[0].VertexAtStart, curves[1].VertexAtEnd);
                                curves.RemoveAt(i);
                            }
                            else
                            {
                                curves[i - 1] = CcLineCurve.Create(curves[i - 1].VertexAtStart, curves[i].VertexAtEnd);
                                curves.RemoveAt(i);
                            }
                        }
                    }
                }

            } while (rc > 0);

            // Joins each pair of neighbours so the end of curve i and the start of curve i+1 share
            // one CcPoint, which the compound curve builder relies on.
            for (int i = 0; i < curves.Count - 1; i++)
            {
                CcPoint pnt1 = curves[i].VertexAtEnd;
                CcPoint pnt2 = curves[i + 1].VertexAtStart;

                if (pnt1 != pnt2)
                {
                    // If curve i ends where the next curve ends, the next curve points the wrong
                    // way and is reversed, so its old end becomes its new start.
                    if (pnt1.Location.EpsilonEquals(curves[i + 1].VertexAtEnd.Location, IfcImportParams.Precision))
                    {
                        curves[i + 1].Reverse();
                        pnt2 = curves[i + 1].VertexAtStart;
                    }

                    // Within IfcImportParams.Precision the next curve's start is swapped for the
                    // previous curve's end point object; gaps wider than the tolerance are left
                    // unchanged.
                    if (pnt1.Location.EpsilonEquals(pnt2.Location, IfcImportParams.Precision))
                        curves[i + 1].ReplaceStartPoint(pnt1, true, IfcImportParams.Precision);
                }
            }

            // For closed composites the last curve's end is snapped onto the first start, and that
            // point also gets the last curve as a parent, so the loop is shared at its seam.
            if (ifcCompositeCurve.ClosedCurve.Value)
            {
                CcPoint pnt1 = curves.First().VertexAtStart;

                if (curves.Last().VertexAtEnd.Location.EpsilonEquals(pnt1.Location, IfcImportParams.Precision))
                {
                    curves.Last().ReplaceEndPoint(pnt1, true, IfcImportParams.Precision);

                    pnt1.AddParent(curves.Last());
                }
            }

            // Messages from CcCompoundCurveCreator.Create are gathered in a batch; BatchHasErrors
            // is read only after EndBatch, so the batch must be closed first.
            CcMessageLog.StartBatch(CcLogMode.Full);

            CcCompoundCurve compoundCurve = CcCompoundCurveCreator.Create(curves);

            CcMessageLog.EndBatch();

            // On failure or logged errors the batch details are written out and Debugger.Break is
            // called; a curve that was built is still returned despite logged errors.
            if (compoundCurve == null || CcMessageLog.BatchHasErrors)
            {
                CcMessageLog.BatchErrorDetails();
                Debugger.Break();
            }

            if (compoundCurve == null)
                return null;

            // A chain vertex should have at most two parent curves, its two neighbours; extra
            // parents come from curves that were replaced during merging, so those not in the
            // result's segment list are removed.
            foreach (CcPoint pnt in compoundCurve.SegmentVertices)
            {
                if (pnt.Parents.Count > 2)
                {
                    // ToArray takes a snapshot because RemoveParent changes pnt.Parents while it
                    // is being enumerated.
                    foreach (CcGeometryBase parent in pnt.Parents.ToArray())
                    {
                        if (!compoundCurve.SegmentCurves.Contains(parent))
                            pnt.RemoveParent(parent);
                    }
                }
            }

            // Only the two known compound kinds are returned; any other result from the creator
            // yields null after Debugger.Break.
            if (compoundCurve is CcPolyCurve)
                return compoundCurve as CcPolyCurve;
            else if (compoundCurve is CcPolylineCurve)
                return compoundCurve as CcPolylineCurve;
            else
                Debugger.Break();

            return null;
        }

        #region IIfcCircle

        /// <summary>
        /// The radius is scaled to model units; a non-positive radius only calls Debugger.Break and
        /// is still used.
        /// </summary>
        internal static CcCircle ToCcCircle(this IIfcCircle ifcCircle)
        {
            if (ifcCircle.Radius <= 0)
                Debugger.Break();

            var radius = ifcCircle.Radius * IfcImportParams.LengthFactor;

            // Without a placement the circle uses the default CcCircle constructor; a placement
            // that is neither 2D nor 3D falls back to WorldXY.
            if (ifcCircle.Position == null)
                return new CcCircle(radius);

            var pln = CcPlane.WorldXY;

            if (ifcCircle.Position is IIfcAxis2Placement2D)
                pln = (ifcCircle.Position as IIfcAxis2Placement2D).ToCcPlane();

            else if (ifcCircle.Position is IIfcAxis2Placement3D)
                pln = (ifcCircle.Position as IIfcAxis2Placement3D).ToCcPlane();

            return new CcCircle(pln, radius);
        }

        internal static CcCircleCurve ToCcCircleCurve(this IIfcCircle ifcCircle) => CcCircleCurve.Create(ifcCircle.ToCcCircle());

        /// <summary>
        /// angleFactor converts IFC trim parameters to the angle unit CcCircle.Trim expects; with a
        /// factor of 1 values are only rounded to 10 decimals, otherwise they are rounded to 8
        /// decimals first, so 45.123456789 becomes 45.12345679 before scaling.
        /// </summary>
        internal static CcCircularArc TrimCircle(CcCircle circle, double t1, double t2, bool senseAgreement, double angleFactor)
        {
            if (CcMath.EpsilonEquals(t1, t2, CcSettings.AngleTolerance))
                Debugger.Break();

            double tStart, tEnd;
            
            if (angleFactor == 1)
            {
                tStart = Math.Round(t1, 10);
                tEnd = Math.Round(t2, 10);
            }
            else 
            {
                var v1 = Math.Round(t1, 8);
                var v2 = Math.Round(t2, 8);

                tStart = v1 * angleFactor;
                tEnd = v2 * angleFactor;
            }

            return circle.Trim(tStart, tEnd, senseAgreement);
        }

        /// <summary>
        /// Uses the global IfcImportParams.AngleFactor; equal t1 and t2 only call Debugger.Break
        /// and are still trimmed.
        /// </summary>
        internal static CcCircularArc Trim(this IIfcCircle ifcCircle, double t1, double t2, bool senseAgreement)
        {
            if (CcMath.EpsilonEquals(t1, t2, CcSettings.AngleTolerance))
                Debugger.Break();

            return TrimCircle(ifcCircle.ToCcCircle(), t1, t2, senseAgreement, IfcImportParams.AngleFactor);
        }

        /// <summary>
        /// Builds the arc through three points: both ends and the circle point halfway between
        /// their parameters, which fixes which way round the circle the arc goes.
        /// </summary>
        internal static CcCircularArc Trim(this IIfcCircle ifcCircle, CcPoint3d pnt1, CcPoint3d pnt2, bool senseAgreement)
        {
            CcCircle circle = ifcCircle.ToCcCircle();

            if (circle.ClosestParameter(pnt1, out double t1) && circle.ClosestParameter(pnt2, out double t2))
            {
                // Adding 2π keeps the arc running in increasing parameter; e.g. t1 = 5.5 and t2 =
                // 0.5 give t2 ≈ 6.78 and a midpoint near 6.14, so the arc passes through parameter
                // 0 instead of the long way back.
                if (t1 > t2)
                    t2 += CcAngle.DoublePI;

                double t = (t1 + t2) * 0.5f;
                CcPoint3d pntOut = circle.PointAt(t);

                CcCircularArc arc = new CcCircularArc(pnt1, pntOut, pnt2);
                if (!senseAgreement)
                    arc.Reverse();

                return arc;
            }

            // If either point cannot be projected onto the circle, Unset is returned instead of
            // null, so callers must test for it.
            return CcCircularArc.Unset;
        }

        #endregion

        #region IIfcEllipse

        /// <summary>
        /// Both semi-axes are scaled to model units; placement handling matches ToCcCircle, with
        /// WorldXY for other placement kinds and the default constructor when no position is given.
        /// </summary>
        internal static CcEllipse ToCcEllipse(this IIfcEllipse ifcEllipse)
        {
            if (ifcEllipse.SemiAxis1 <= 0 ||  ifcEllipse.SemiAxis2 <= 0)
                Debugger.Break();

            var SemiAxis1 = ifcEllipse.SemiAxis1 * IfcImportParams.LengthFactor;
            var SemiAxis2 = ifcEllipse.SemiAxis2 * IfcImportParams.LengthFactor;

            if (ifcEllipse.Position == null)
                return new CcEllipse(SemiAxis1, SemiAxis2);

            var pln = CcPlane.WorldXY;

            if (ifcEllipse.Position is IIfcAxis2Placement2D)
                pln = (ifcEllipse.Position as IIfcAxis2Placement2D).ToCcPlane();

            else if (ifcEllipse.Position is IIfcAxis2Placement3D)
                pln = (ifcEllipse.Position as IIfcAxis2Placement3D).ToCcPlane();

            return new CcEllipse(pln, SemiAxis1, SemiAxis2);
        }

        internal static CcEllipseCurve ToCcEllipseCurve(this IIfcEllipse ifcEllipse)
        {
            return CcEllipseCurve.Create(ifcEllipse.ToCcEllipse());
        }

        /// <summary>
        /// Rounds and scales t1 and t2 as TrimCircle does, then builds the arc on an increasing
        /// interval, since CcInterval is given its smaller bound first.
        /// </summary>
        internal static CcEllipticArc Trim(this IIfcEllipse ifcEllipse, double t1, double t2)
        {
            if (CcMath.EpsilonEquals(t1, t2, CcSettings.AngleTolerance))
                Debugger.Break();

            var ci = ifcEllipse.ToCcEllipse();

            double tStart, tEnd;
            
            if (IfcImportParams.AngleFactor == 1)
            {
                tStart = Math.Round(t1, 10);
                tEnd = Math.Round(t2, 10);
            }
            else 
            {
                var v1 = Math.Round(t1, 8);
                var v2 = Math.Round(t2, 8);

                tStart = v1 * IfcImportParams.AngleFactor;
                tEnd = v2 * IfcImportParams.AngleFactor;
            }

            // Negative parameters only call Debugger.Break; the arc is still built from them.
            if (tStart < 0 || tEnd < 0)
                Debugger.Break();

            if (tStart < tEnd)
                 return new CcEllipticArc(ci, new CcInterval(tStart, tEnd));

            var arc = new CcEllipticArc(ci, new CcInterval(tEnd, tStart));
            arc.Reverse();
                        
            // When tStart is not below tEnd, the arc is built over [tEnd, tStart] and reversed so
            // it still starts at t1; equal values also take this path.
            return new CcEllipticArc(ci, new CcInterval(tEnd, tStart)).CreateReversed();
        }

        internal static CcEllipticArc Trim(this IIfcEllipse ifcEllipse, CcPoint3d pnt1, CcPoint3d pnt2)
        {
            CcEllipse ellipse = ifcEllipse.ToCcEllipse();

            // Unwraps the end parameter past 2π, as in the circle overload, so the interval
            // stays increasing.
            if (ellipse.ClosestParameter(pnt1, out double t1) && ellipse.ClosestParameter(pnt2, out double t2))
            {
                if (t1 > t2)
                    t2 += CcAngle.DoublePI;

                // Unlike the circle overload this takes no sense flag, so the arc always follows
                // increasing parameter from pnt1 to pnt2.
                return new CcEllipticArc(ellipse, new CcInterval(t1, t2));
            }

            return CcEllipticArc.Unset;
        }
        #endregion

        #region IIfcIndexedPolyCurve

        /// <summary>
        /// Reads only the Points list, so the result holds the stored coordinates in order and
        /// ignores any segment indices; unknown point list types yield null.
        /// </summary>
        internal static CcPointList ToCcPointList(this IIfcIndexedPolyCurve ifcIndexedPolyCurve)
        {
            if (ifcIndexedPolyCurve.Points is IIfcCartesianPointList2D)
                return (ifcIndexedPolyCurve.Points as IIfcCartesianPointList2D).ToCcPointList();

            else if (ifcIndexedPolyCurve.Points is IIfcCartesianPointList3D)
                return (ifcIndexedPolyCurve.Points as IIfcCartesianPointList3D).ToCcPointList();

            return null;
        }

        #endregion

        #region IIfcLine

        /// <summary>
        /// Line, segment and ray are all built from the same Pnt and Dir, so they share origin and
        /// direction and differ only in extent.
        /// </summary>
        internal static CcLine ToCcLine(this IIfcLine ifcLine) => new CcLine(ifcLine.Pnt.ToCcPoint3d(), ifcLine.Dir.ToCcVector3d());

        internal static CcLineSegment ToCcLineSegment(this IIfcLine ifcLine) => new CcLineSegment(ifcLine.Pnt.ToCcPoint3d(), ifcLine.Dir.ToCcVector3d());

        internal static CcRay ToCcRay(this IIfcLine ifcLine) => new CcRay(ifcLine.Pnt.ToCcPoint3d(), ifcLine.Dir.ToCcVector3d());

        internal static CcLineSegment Trim(this IIfcLine ifcLine, double t1, double t2)
        {
            var line = ifcLine.ToCcLine();

            // IFC line parameters are scaled by the direction's magnitude, so they are multiplied
            // by it and the length factor here. For example, with |Dir| = 2 and t = 4, the point
            // lies 8 file units along the unit direction, assuming CcLine normalizes Dir.
            var magnitude = ifcLine.Dir.Magnitude * IfcImportParams.LengthFactor;
                
            var pnt1 = line.PointAt(t1 * magnitude);
            var pnt2 = line.PointAt(t2 * magnitude);

            return new CcLineSegment(pnt1, pnt2);
        }

        internal static CcLineSegment Trim(this IIfcLine ifcLine, CcPoint3d pnt1, CcPoint3d pnt2)
        {
            CcLine trimLine = ifcLine.ToCcLine();

            // Both trim points are projected onto the infinite line, so points off the line are
            // replaced by their closest points before the segment is made.
            var pntStart = trimLine.ClosestPoint(pnt1);
            var pntEnd = trimLine.ClosestPoint(pnt2);

            return new CcLineSegment(pntStart, pntEnd);
        }
        #endregion

        #region IIfcPolyline

        /// <summary>
        /// Two points give a single line curve and more give a polyline curve; fewer than two
        /// return null. The polyline is rebuilt from the IFC points for the longer case.
        /// </summary>
        internal static CcCurve ToCcCurve(this IIfcPolyline ifcPolyline)
        {
            var polyline = ifcPolyline.ToCcPolyline();

            if (polyline.Count == 2)
                return CcLineCurve.Create(polyline[0], polyline[1]);

            if (polyline.Count > 2)
                return CcPolylineCurve.Create(ifcPolyline.ToCcPolyline());

            return null;
        }

        /// <summary>
        /// joined is passed straight to GetSegmentCurves, and the curves come from a fresh polyline
        /// on each call.
        /// </summary>
        internal static IEnumerable<CcLineCurve> ToCcLineCurves(this IIfcPolyline ifcPolyline, bool joined = true)
        {
            return ifcPolyline.ToCcPolyline().GetSegmentCurves(joined);
        }

        internal static IEnumerable<CcLineSegment> ToCcLineSegments(this IIfcPolyline ifcPolyline)
        {
            return ifcPolyline.ToCcPolyline().GetSegments();
        }

        internal static CcPointList ToCcPointList(this IIfcPolyline ifcPolyline)
        {
            // Null input returns null, which the CcPolyline and CcPolygon wrappers below pass on
            // to their constructors.
            if (ifcPolyline == null)
                return null;

            var res = new CcPointList();

            // Every coordinate is scaled by LengthFactor and Z is 0 unless Dim is 3; with a factor
            // of 0.001 the 2D point (1000, 2000) becomes (1, 2, 0).
            foreach (IIfcCartesianPoint pnt in ifcPolyline.Points)
                res.Add(new CcPoint3d(pnt.X * IfcImportParams.LengthFactor, pnt.Y * IfcImportParams.LengthFactor, ifcPolyline.Dim == 3 ? (pnt.Z * IfcImportParams.LengthFactor) : 0));

            return res;
        }

        internal static CcPolygon ToCcPolygon(this IIfcPolyline ifcPolyline)
        {
            return new CcPolygon(ifcPolyline.ToCcPointList(), false);
        }

        internal static CcPolyline ToCcPolyline(this IIfcPolyline ifcPolyline)
        {
            return new CcPolyline(ifcPolyline.ToCcPointList());
        }

        internal static CcPolylineCurve ToCcPolylineCurve(this IIfcPolyline ifcPolyline)
        {
            return CcPolylineCurve.Create(ifcPolyline.ToCcPolyline());
        }

        /// <summary>
        /// The transform is applied to a copy of the point array that is then wrapped in a new
        /// polyline, so the untransformed polyline is not used further.
        /// </summary>
        internal static CcPolylineCurve ToCcPolylineCurve(this IIfcPolyline ifcPolyline, ref CcTMatrix tMatrix)
        {
            CcPolyline polyline = ifcPolyline.ToCcPolyline();

            if (tMatrix != CcTMatrix.Identity)
                polyline = new CcPolyline(polyline.ToArray().TransformPoints(ref tMatrix));

            return CcPolylineCurve.Create(polyline);
        }

        /// <summary>
        /// Unlike ToCcPolylineCurve, this transforms the polyline in place before wrapping it as a
        /// CcPolyCurve.
        /// </summary>
        internal static CcPolyCurve ToCcPolyCurve(this IIfcPolyline ifcPolyline, ref CcTMatrix tMatrix)
        {
            CcPolyline polyline = ifcPolyline.ToCcPolyline();

            if (tMatrix != CcTMatrix.Identity)
                polyline.Transform(ref tMatrix);

            return CcPolyCurve.Create(polyline);
        }
#endregion
    }
}
