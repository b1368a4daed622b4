using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Ordered list of points joined by straight segments. It is closed when the last point
    /// equals the first. This is the underlying geometry of <see cref="CcPolylineCurve"/>.
    /// </summary>
    public class CcPolyline : CcPointList
    {
        public CcPolyline()
        {
        }

        public CcPolyline(int capacity) : base(capacity)
        {
        }

        public CcPolyline(params CcPoint3d[] pointsArray) : base(pointsArray)
        {
        }

        public CcPolyline(IEnumerable<CcPoint3d> pointsCollection) : base(pointsCollection)
        {
        }

        public CcPolyline(IEnumerable<CcPoint> vertices) : base(vertices.Select(v => v.Location))
        {
        }

        /// <summary>
        /// Segments shorter than this are removed by <see cref="DeleteShortSegments()"/>.
        /// </summary>
        public double MinSegmentLength { get; set; } = CcSettings.MinimalLength;

        /// <summary>
        /// At least two points, all valid, and at least one segment of non zero length.
        /// </summary>
        public virtual bool IsValid
        {
            get
            {
                if (Count < 2 || this.Any(p => !p.IsValid))
                {
                    return false;
                }
                return Length > 0.0;
            }
        }

        /// <summary>
        /// Number of segments: one less than the number of points.
        /// </summary>
        public int SegmentCount => Math.Max(0, Count - 1);

        /// <summary>
        /// Closed when it has at least three segments and the last point equals the first.
        /// </summary>
        public bool IsClosed => Count > 3 && this[0].EpsilonEquals(this[Count - 1]);

        /// <summary>
        /// Sum of the segment lengths.
        /// </summary>
        public double Length
        {
            get
            {
                double length = 0.0;
                for (int i = 1; i < Count; i++)
                {
                    length += this[i - 1].DistanceTo(this[i]);
                }
                return length;
            }
        }

        /// <summary>
        /// Segment between points index and index + 1.
        /// </summary>
        public CcLineSegment SegmentAt(int index)
        {
            if (index < 0 || index >= SegmentCount)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            return new CcLineSegment(this[index], this[index + 1]);
        }

        /// <summary>
        /// All segments in order.
        /// </summary>
        public CcLineSegment[] GetSegments()
        {
            var segments = new CcLineSegment[SegmentCount];
            for (int i = 0; i < segments.Length; i++)
            {
                segments[i] = new CcLineSegment(this[i], this[i + 1]);
            }
            return segments;
        }

        /// <summary>
        /// One <see cref="CcLineCurve"/> per segment. With shareVertices, neighbouring segments
        /// share one <see cref="CcPoint"/> at their common end.
        /// </summary>
        public IEnumerable<CcLineCurve> GetSegmentCurves(bool shareVertices)
        {
            var curves = new List<CcLineCurve>(SegmentCount);
            CcPoint previous = null;
            for (int i = 0; i < SegmentCount; i++)
            {
                CcPoint start = shareVertices && previous != null ? previous : new CcPoint(this[i]);
                CcPoint end = new CcPoint(this[i + 1]);
                if (shareVertices && IsClosed && i == SegmentCount - 1 && curves.Count > 0)
                {
                    end = curves[0].VertexAtStart;
                }
                var curve = CcLineCurve.Create(start, end);
                if (curve == null)
                {
                    continue;
                }
                curves.Add(curve);
                previous = curve.VertexAtEnd;
            }
            return curves;
        }

        /// <summary>
        /// Segment curves; with convertToArcs, runs of segments on one circle become arcs (see
        /// <see cref="GetSegmentCurvesWithArcs"/>).
        /// </summary>
        public IEnumerable<CcSimpleCurve> GetSegmentCurves(bool shareVertices = true, bool convertToArcs = false)
        {
            return convertToArcs ? GetSegmentCurvesWithArcs() : GetSegmentCurves(shareVertices);
        }

        /// <summary>
        /// Segment curves where every run of at least three equally long segments whose vertices
        /// lie on one circle becomes one circular arc; the other segments stay lines. Neighbours
        /// share their end vertices.
        /// </summary>
        private List<CcSimpleCurve> GetSegmentCurvesWithArcs()
        {
            var curves = new List<CcSimpleCurve>();
            double tolerance = CcSettings.CoordinateTolerance;
            CcPoint start = new CcPoint(this[0]);
            CcPoint first = start;
            int i = 0;
            while (i < SegmentCount)
            {
                int end = i + 1;
                if (i + 3 <= SegmentCount)
                {
                    var arc = new CcCircularArc(this[i], this[i + 1], this[i + 2]);
                    double chord = this[i].DistanceTo(this[i + 1]);
                    if (arc.IsValid)
                    {
                        int j = i + 2;
                        while (j + 1 <= SegmentCount
                               && Math.Abs(this[j + 1].DistanceTo(arc.Center) - arc.Radius) < tolerance
                               && Math.Abs(this[j].DistanceTo(this[j + 1]) - chord) < tolerance
                               && Math.Abs((this[j + 1] - arc.Center) * arc.Plane.ZAxis) < tolerance)
                        {
                            j++;
                        }
                        if (j - i >= 3)
                        {
                            end = j;
                        }
                    }
                }
                bool closing = IsClosed && end == SegmentCount;
                CcPoint endVertex = closing ? first : new CcPoint(this[end]);
                CcSimpleCurve curve = end - i >= 3
                    ? CcCircularArcCurve.Create(start, this[i + 1], endVertex)
                    : CcLineCurve.Create(start, endVertex);
                if (curve != null)
                {
                    curves.Add(curve);
                    start = endVertex;
                }
                i = end;
            }
            return curves;
        }

        /// <summary>
        /// Closes the polyline by repeating its first point at the end, unless it is closed already.
        /// </summary>
        public void Close()
        {
            if (Count > 2 && !this[0].EpsilonEquals(this[Count - 1]))
            {
                Add(this[0]);
            }
        }

        /// <summary>
        /// Parameter (segment index plus fraction) of the point of the polyline closest to
        /// <paramref name="testPoint"/>.
        /// </summary>
        public double ClosestParameter(CcPoint3d testPoint)
        {
            double best = 0.0;
            double bestDistance = double.MaxValue;
            for (int i = 0; i < SegmentCount; i++)
            {
                var segment = SegmentAt(i);
                double t = segment.ClosestParameter(testPoint, true);
                double distance = segment.PointAt(t).DistanceToSquared(testPoint);
                if (distance < bestDistance)
                {
                    bestDistance = distance;
                    best = i + t;
                }
            }
            return best;
        }

        /// <summary>
        /// The part of the polyline between parameters t0 and t1 (segment index plus fraction),
        /// keeping the vertices in between.
        /// </summary>
        public CcPolyline GetTrimmed(double t0, double t1)
        {
            var trimmed = new CcPolyline { PointAt(t0) };
            for (int i = (int)Math.Floor(t0) + 1; i < t1 && i < Count; i++)
            {
                if (i > t0)
                {
                    trimmed.Add(this[i]);
                }
            }
            trimmed.Add(PointAt(t1));
            return trimmed;
        }

        /// <summary>
        /// Point at parameter t: the integer part is the segment index, the fraction the
        /// position along that segment.
        /// </summary>
        public CcPoint3d PointAt(double t)
        {
            if (Count == 0)
            {
                return CcPoint3d.Unset;
            }
            if (t <= 0 || Count == 1)
            {
                return this[0];
            }
            if (t >= SegmentCount)
            {
                return this[Count - 1];
            }
            int i = (int)Math.Floor(t);
            double s = t - i;
            return this[i] + (this[i + 1] - this[i]) * s;
        }

        /// <summary>
        /// Parameter (segment index plus fraction) at the given length from the start.
        /// </summary>
        public double ParameterAtLength(double length)
        {
            if (length <= 0)
            {
                return 0.0;
            }
            double run = 0.0;
            for (int i = 0; i < SegmentCount; i++)
            {
                double segmentLength = this[i].DistanceTo(this[i + 1]);
                if (run + segmentLength >= length)
                {
                    return segmentLength > 0 ? i + (length - run) / segmentLength : i;
                }
                run += segmentLength;
            }
            return SegmentCount;
        }

        /// <summary>
        /// Removes points that lie closer than <see cref="MinSegmentLength"/> to the point kept
        /// before them. The first and last points are kept.
        /// </summary>
        /// <returns>Number of points removed.</returns>
        public int DeleteShortSegments()
        {
            return DeleteShortSegments(MinSegmentLength);
        }

        /// <summary>
        /// Removes points that lie closer than <paramref name="tolerance"/> to the point kept
        /// before them. The first and last points are kept.
        /// </summary>
        /// <returns>Number of points removed.</returns>
        public int DeleteShortSegments(double tolerance)
        {
            if (Count < 3)
            {
                return 0;
            }
            int removed = 0;
            for (int i = Count - 2; i > 0; i--)
            {
                if (this[i].DistanceTo(this[i - 1]) < tolerance || this[i].DistanceTo(this[i + 1]) < tolerance)
                {
                    RemoveAt(i);
                    removed++;
                }
            }
            return removed;
        }

        /// <summary>
        /// Tests whether two segments that are not neighbours cross or touch.
        /// </summary>
        public bool SelfIntersects()
        {
            return SelfIntersects(out _, true);
        }

        /// <summary>
        /// Tests whether two segments that are not neighbours cross or touch, and gives each
        /// crossing as the two segment curves and the crossing point.
        /// </summary>
        public bool SelfIntersects(out List<(CcLineCurve, CcLineCurve, CcPoint3d)> intersections)
        {
            return SelfIntersects(out intersections, false);
        }

        private bool SelfIntersects(out List<(CcLineCurve, CcLineCurve, CcPoint3d)> intersections, bool stopAtFirst)
        {
            intersections = null;
            var segments = GetSegments();
            bool closed = IsClosed;
            for (int i = 0; i < segments.Length; i++)
            {
                for (int j = i + 2; j < segments.Length; j++)
                {
                    // The first and last segments of a closed polyline share the start point.
                    if (closed && i == 0 && j == segments.Length - 1)
                    {
                        continue;
                    }
                    if (CcIntersection.LineLine(segments[i], segments[j], out double t, out _, CcSettings.ZeroTolerance, true))
                    {
                        if (stopAtFirst)
                        {
                            return true;
                        }
                        intersections ??= new List<(CcLineCurve, CcLineCurve, CcPoint3d)>();
                        intersections.Add((CcLineCurve.Create(segments[i]), CcLineCurve.Create(segments[j]), segments[i].PointAt(t)));
                    }
                }
            }
            return intersections != null;
        }

        /// <summary>
        /// Fits a plane through the points.
        /// </summary>
        public virtual bool TryGetPlane(out CcPlane plane)
        {
            return TryGetPlane(out plane, out _, CcSettings.PlanarityTolerance);
        }

        public virtual bool TryGetPlane(out CcPlane plane, out double maxDeviation)
        {
            return TryGetPlane(out plane, out maxDeviation, CcSettings.PlanarityTolerance);
        }

        public virtual bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            return TryGetPlane(out plane, out _, tolerance);
        }

        public virtual bool TryGetPlane(out CcPlane plane, out double maxDeviation, double tolerance)
        {
            if (!CcPlane.FitPlaneToPoints(this, out plane, out maxDeviation))
            {
                plane = CcPlane.Unset;
                return false;
            }
            return maxDeviation <= tolerance;
        }


        public override CcPointList Duplicate()
        {
            return new CcPolyline(this);
        }
    }
}
