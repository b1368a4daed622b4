/*
 * Builds line-only surface meshes (contour and selection outlines) for polylines that are extruded
 * along a vector or revolved about an axis. Extrusion translates a copy of the polyline and either
 * closes a two-point profile into a polygon or hands both curves to CcSurfaceMeshCreator.
 * Revolution traces arcs swept by the profile's first, centre and last points, joins them with the
 * profile and its rotated copy into one contour loop, then builds a smaller, inset selection loop.
 * The revolve path returns null when any of those arcs is invalid.
 */
using System;
using System.Linq;
using System.Collections.Generic;

// ReSharper disable once CheckNamespace

namespace CALMENO.GeometryLibrary
{
    public static class CcFastSurfaceMeshCreator
    {

        #region ExtrudePolyline

        public static CcSurfaceMesh CreateExtrudedSurfaceMesh(CcPolyline polyline, CcVector3d extrusionVector, bool triangulate)
        {
            CcSurfaceMesh res = new CcSurfaceMesh();

            // copy
            var tempCrv = new CcPolyline(polyline);
            // transform copy

            tempCrv.Translate(ref extrusionVector);

            // A two-point profile is a segment; reversing the shifted copy and appending the
            // original orders the four points as a quadrilateral without a crossing.
            if (polyline.Count == 2)
            {
                tempCrv.Reverse();
                tempCrv.AddRange(polyline);
                var plg = new CcPolygon(tempCrv, false);
                res = plg.CreateSurfaceMesh(
                    CcSurfaceMeshLevel.ContourLines | CcSurfaceMeshLevel.SelectionLines);
            }
            else
            {
                // Longer profiles pass the original and shifted curves to the shared helpers,
                // which fill the selection lines first and then the contour lines of the same
                // mesh.
                CcSurfaceMeshCreator.CreateExtrudedOrRuledSelectionLines(res, 
                    polyline, tempCrv);
                CcSurfaceMeshCreator.CreateExtrudedOrRuledContourLines(res, polyline, tempCrv);
            }
            return res;
        }

        #endregion

        #region RevolvePolyline

        public static CcSurfaceMesh CreateRevolvedSurfaceMesh(CcPolyline basePolyline, CcCircularArc arc)
        {
            // The arc's centre and plane normal define the axis, and its sweep angle becomes the
            // revolution angle.
            return CreateRevolvedSurfaceMesh(basePolyline,
                    new CcLine(arc.Center, arc.Plane.Normal), arc.Angle);
        }

        public static CcSurfaceMesh CreateRevolvedSurfaceMesh(CcPolyline basePolyline, CcLine axisOfRevolution, double angleRadians)
        {
            CcSurfaceMesh res = new CcSurfaceMesh();
           
            // Only midcrv, the profile rotated by the full angle, is used later, as the closing
            // edge of an open sweep.
            var firstcrv = new CcPolyline(basePolyline);
            var midcrv = new CcPolyline(basePolyline);
            // rotate by true angle. first copy the curve

            firstcrv.Rotate(angleRadians * 0.5, axisOfRevolution.Direction, axisOfRevolution.Position);
            midcrv.Rotate(angleRadians, axisOfRevolution.Direction, axisOfRevolution.Position);

            var firstcrv2 = new CcPolyline(basePolyline);
            var midcrv2 = new CcPolyline(basePolyline);

            firstcrv2.Rotate(angleRadians * 0.25, axisOfRevolution.Direction, axisOfRevolution.Position);
            midcrv2.Rotate(angleRadians * 0.75, axisOfRevolution.Direction, axisOfRevolution.Position);

            // The first, centre and last points each sweep an arc; arc1 and arc3 bound the contour
            // and arc2 is used only for validation and as a fallback radius.
            var c1 = basePolyline.First;
            var c2 = basePolyline.Center;
            var c3 = basePolyline.Last;

            var pl1 = axisOfRevolution.ClosestPoint(c1);
            var d = c1.DistanceTo(pl1);
            CcCircularArc arc1;
            // A point on the axis has no radius, so its arc is built from the axis point alone;
            // otherwise the arc's plane has its origin at the axis foot, X toward the point and Z
            // along the axis.
            if (d < CcSettings.ZeroTolerance)
                arc1 = new CcCircularArc(pl1, angleRadians);
            else
            {
                var pln1 = CcPlane.CreateFromXZ(pl1, c1 - pl1, axisOfRevolution.Direction);
                arc1 = new CcCircularArc(pln1, d, angleRadians);
            }
            if (!arc1.IsValid)
                return null;
            var pl2 = axisOfRevolution.ClosestPoint(c2);
            d = c2.DistanceTo(pl2);
            CcCircularArc arc2;
            if (d < CcSettings.ZeroTolerance)
                arc2 = new CcCircularArc(pl2, angleRadians);
            else
            {
                var pln2 = CcPlane.CreateFromXZ(pl2, c2 - pl2, axisOfRevolution.Direction);
                arc2 = new CcCircularArc(pln2, d, angleRadians);
            }
            if (!arc2.IsValid)
                return null;

            var pl3 = axisOfRevolution.ClosestPoint(c3);
            d = c3.DistanceTo(pl3);
            CcCircularArc arc3;
            if (d < CcSettings.ZeroTolerance)
                arc3 = new CcCircularArc(pl3, angleRadians);
            else
            {
                var pln3 = CcPlane.CreateFromXZ(pl3, c3 - pl3, axisOfRevolution.Direction);
                arc3 = new CcCircularArc(pln3, d, angleRadians);
            }
            if (!arc3.IsValid)
                return null;

            #region create contour

            var isClosed = basePolyline.IsClosed;

            // Only an angle exactly equal to 2π counts as a full turn, which leaves out the
            // closing profile copy.
            var is360Rev = angleRadians == 2 * Math.PI;

            // create contour for surface container. Set points first of above arcs
            var bp = new CcPolyline();
            // A closed profile already forms a loop, so the first point's arc is added only for
            // open profiles, reversed so that it ends where the profile begins.
            if (!isClosed)
            {
                var downPoints = arc1.Approximate(CcSettings.SmoothingQuality, false);
                if (downPoints == null) return null;
                bp.AddRange(downPoints.Reverse());
            }
            bp.AddRange(basePolyline);
            var bedPoints = arc3.Approximate(CcSettings.SmoothingQuality, false);
            if (bedPoints == null) return null;
            bp.AddRange(bedPoints);
            if (!is360Rev)
            {
                bp.AddRange(midcrv.ToArray().Reverse()); // complete loop
            }
            res.LinesContourVertices = bp;
            res.LinesContourIndices = BOHelper.CreateContinuosLinesIndices(bp.Count, 0, false).ToList();
            #endregion

            // create selection outline

            d = c1.DistanceTo(axisOfRevolution.ClosestPoint(c1));
            // If the first point lies on the axis, its radius is zero, so the larger radius of the
            // centre and last points is used instead.
            if (d < CcSettings.ZeroTolerance)
                d = Math.Max(c2.DistanceTo(pl2), c3.DistanceTo(pl3));

            double theta;
            // In offset mode the angle comes from arc length over radius: an offset of 0.1 at
            // radius 2 gives theta = 0.05 rad.
            if (CcSettings.OutlineMode == CcOutlineMode.Offset)
                theta = CcSettings.OutlineOffset / d;
            else
            {
                double min = basePolyline.Length;
                min = Math.Min(min, arc3.Length);
                min = Math.Min(min, midcrv.Length);
                min = Math.Min(min, arc1.Length);
                theta = CcSettings.OutlineRatio/2 * min;
            }

            var base2 = new CcPolyline(basePolyline);
            var first = new CcPolyline(basePolyline);
            var third = new CcPolyline(basePolyline);

            // The selection loop uses the profile rotated by theta, by half the angle and by angle
            // minus theta, so it sits inside the contour at both ends of the sweep.
            base2.Rotate(theta, axisOfRevolution.Direction, axisOfRevolution.Position);
            first.Rotate(angleRadians / 2, axisOfRevolution.Direction, axisOfRevolution.Position);
            third.Rotate(angleRadians - theta, axisOfRevolution.Direction, axisOfRevolution.Position);
             // draw the three, trim, and create the outline from endpoints
            var len = base2.Length;
            // The trim distance is a fraction of the profile length or a fixed offset: length 10
            // with ratio 0.1 trims from length 1 to 9.
            var outdist = CcSettings.OutlineMode == CcOutlineMode.Ratio ? 
                len * CcSettings.OutlineRatio : CcSettings.OutlineOffset;

            var start = base2.ParameterAtLength(outdist);
            var end = base2.ParameterAtLength(len - outdist);

            // The parameters come from base2 but are applied to all three copies; rotation keeps
            // lengths, so the same span is cut from each.
            var cut0 = base2.GetTrimmed(start, end);
            var cut1 = first.GetTrimmed(start, end);
            var cut2 = third.GetTrimmed(start, end);

            // Each new arc passes through the matching ends of the three trimmed copies, and the
            // loop runs cut0, arc1, cut2 reversed, then arc3 reversed back to the start.
            arc3 = new CcCircularArc(cut0.First, cut1.First, cut2.First);
            arc1 = new CcCircularArc(cut0.Last, cut1.Last, cut2.Last);
            if (!arc3.IsValid || !arc1.IsValid)
                return null;
            bp = new CcPolyline(cut0);
            bp.AddRange(arc1.Approximate(CcSettings.SmoothingQuality, false));
            bp.AddRange(cut2.ToArray().Reverse());
            bp.AddRange(arc3.Approximate(CcSettings.SmoothingQuality, false).Reverse()); // so that it guarantees normal outwards
            res.LinesSelectionVertices = bp;
            res.LinesSelectionIndices = BOHelper.CreateContinuosLinesIndices(bp.Count, 0, false).ToList();

            return res;
        }


        #endregion

    }

}
