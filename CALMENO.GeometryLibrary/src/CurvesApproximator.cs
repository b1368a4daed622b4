/*
 * Turns RhinoCommon arcs and circles into polylines by sampling points at equal angle steps. The
 * segment count comes from a target segment length, a smoothing quality or an explicit count; the
 * first two are reduced to a count and handed to the count overloads, which do the sampling.
 * Overloads taking several arcs join the per-arc polylines in order and can close the result. The
 * smoothing factors are read from SmoothingFactor.
 */
using Rhino.Geometry;
using System;
using System.Collections.Generic;

namespace CALMENO.GeometryLibrary
{
    public static class CurvesApproximator
    {
        /// <summary>
        /// The value overloads forward to the ref overloads, which only read the arc.
        /// </summary>
        public static Polyline Approximate(Arc arc, double segmentLength) => Approximate(ref arc, segmentLength);

        public static Polyline Approximate(ref Arc arc, double segmentLength)
        {
            if (!arc.IsValid || segmentLength < CcSettings.CoordinateTolerance) return null;
            // Example: an arc length of 10 and a segmentLength of 3 give Ceiling(3.33) = 4
            // segments. An arc no longer than segmentLength gives 1, which the count overload
            // rejects with null.
            double count = Math.Ceiling(arc.Length / segmentLength);

            return Approximate(ref arc, (int)count);
        }

        public static Polyline Approximate(Arc arc, SmoothingQuality smoothingQuality) => Approximate(ref arc, smoothingQuality);

        public static Polyline Approximate(ref Arc arc, SmoothingQuality smoothingQuality)
        {
            if (!arc.IsValid) return null;
            // This is the angle of one segment when a full turn is split into CircleSmoothFactor
            // pieces. Example: a factor of 10 gives 0.628 rad, so an arc of 1 rad needs
            // Ceiling(1.59) = 2 segments.
            double length = 2 * Math.PI / CircleSmoothFactor(smoothingQuality);
            double count = Math.Ceiling(arc.Angle / length);

            return Approximate(ref arc, (int)count);
        }

        public static Polyline Approximate(Arc arc, int numSegments) => Approximate(ref arc, numSegments);

        public static Polyline Approximate(ref Arc arc, int numSegments)
        {
            // Fewer than two segments returns null. Example: 4 segments over 0 to π/2 use steps of
            // π/8 and give 5 points.
            if (!arc.IsValid || numSegments < 2) return null;
            Polyline pLine = new Polyline();
            double arcAngleSegment = (arc.EndAngle - arc.StartAngle) / numSegments;
            // The start and end points come from the arc itself, so only the interior points are
            // computed from angles.
            pLine.Add(arc.StartPoint);
            for (var i = 1; i < numSegments; i++)
            {
                pLine.Add(arc.PointAt(arc.StartAngle + i * arcAngleSegment));
            }
            pLine.Add(arc.EndPoint);
            return pLine;
        }

        #region Multiple Arcs

        public static Polyline Approximate(IEnumerable<Arc> arcs, double segmentLength, bool close)
        {
            Polyline pLine = new Polyline();
            // Each arc is approximated separately and its points are appended, so where one arc
            // ends at the next one's start, that point appears twice.
            foreach (Arc arc in arcs)
            {
                Polyline arcLine = Approximate(arc, segmentLength);
                foreach (Point3d point in arcLine)
                {
                    pLine.Add(point);
                }
            }
            // DeleteShortSegments runs with zero tolerance on the joined points, before any
            // closing point is added.
            pLine.DeleteShortSegments(0);
            // Closing appends the first point again without checking whether the last point
            // already equals it.
            if (close) pLine.Add(pLine.First);
            return pLine;
        }

        public static Polyline Approximate(IEnumerable<Arc> arcs, SmoothingQuality smoothingQuality, bool close)
        {
            Polyline pLine = new Polyline();
            foreach (Arc arc in arcs)
            {
                Polyline arcLine = Approximate(arc, smoothingQuality);
                foreach (Point3d point in arcLine)
                {
                    pLine.Add(point);
                }
            }
            pLine.DeleteShortSegments(0);
            if (close) pLine.Add(pLine.First);
            return pLine;
        }

        public static Polyline Approximate(IEnumerable<Arc> arcs, int numSegments, bool close)
        {
            Polyline pLine = new Polyline();
            foreach (Arc arc in arcs)
            {
                Polyline arcLine = Approximate(arc, numSegments);
                foreach (Point3d point in arcLine)
                {
                    pLine.Add(point);
                }
            }
            pLine.DeleteShortSegments(0);
            if (close) pLine.Add(pLine.First);
            return pLine;
        }

        #endregion


        #region Circle

        public static Polyline Approximate(Circle circle, double segmentLength) => Approximate(ref circle, segmentLength);

        public static Polyline Approximate(ref Circle circle, double segmentLength)
        {
            if (!circle.IsValid || segmentLength < CcSettings.CoordinateTolerance) return null;
            // Example: radius 1 and segmentLength 1 give Ceiling(6.28) = 7 segments.
            double count = Math.Ceiling(circle.Circumference / segmentLength);

            return Approximate(ref circle, (int)count);
        }

        public static Polyline Approximate(Circle circle, SmoothingQuality smoothingQuality) => Approximate(ref circle, smoothingQuality);

        public static Polyline Approximate(ref Circle circle, SmoothingQuality smoothingQuality)
        {
            if (!circle.IsValid) return null;

            // The smoothing factor is used directly as the segment count for the full circle.
            return Approximate(ref circle, CircleSmoothFactor(smoothingQuality));
        }

        public static Polyline Approximate(Circle circle, int numSegments) => Approximate(ref circle, numSegments);

        public static Polyline Approximate(ref Circle circle, int numSegments)
        {
            // At least three segments are required. The start point is added again at the end, so
            // n segments give n + 1 points with the first equal to the last.
            if (!circle.IsValid || numSegments < 3) return null;
            Polyline pLine = new Polyline();
            double arcAngleSegment = 2 * Math.PI / numSegments;
            Point3d startPoint = circle.PointAt(0);
            pLine.Add(startPoint);
            for (var i = 1; i < numSegments; i++)
            {
                pLine.Add(circle.PointAt(i * arcAngleSegment));
            }
            pLine.Add(startPoint);
            return pLine;
        }
        public static Polyline Approximate(Circle circle, int numSegments, double rotationAngle)
        {
            Polyline returnLine = Approximate(ref circle, numSegments);
            // Rotates the sampled points about the circle's normal through its centre, which moves
            // where the first vertex lies; the circle value itself is unchanged.
            Transform rotTrans = Transform.Rotation(rotationAngle, circle.Plane.Normal, circle.Center);
            returnLine.Transform(rotTrans);
            return returnLine;
        }
        #endregion

        #region Smooth factor
        /// <summary>
        /// The circle factor is the number of segments for a full turn, as used by the quality
        /// overloads above.
        /// </summary>
        public static int CircleSmoothFactor(SmoothingQuality smoothingQuality) => SmoothingFactor.ConstantCurvature(smoothingQuality);

        public static int ConicSmoothFactor(SmoothingQuality smoothingQuality) => SmoothingFactor.ControlPoints(smoothingQuality);

        public static double NurbsSmoothFactor(SmoothingQuality smoothingQuality) => SmoothingFactor.VariableCurvature(smoothingQuality);
        #endregion
    }
}
