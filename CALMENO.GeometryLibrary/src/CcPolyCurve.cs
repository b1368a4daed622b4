/*
 * Represents a compound curve built from a chain of simple segment curves, each with a direction
 * flag, and lets the segments answer for the whole. Create turns a polyline into such a chain,
 * with arcs where the polyline converts them, and passes it to the base constructor. The instance
 * constructor then calls CreateGeometry. Length, bounding box and validity are folded over
 * SegmentCurves, and UpdateBrep fills a CcCurveBrep from the middle segment and those totals.
 * DuplicateCurve and CopyParallel go through the private copy constructor and return null for an
 * invalid curve.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    [DebuggerDisplay("Poly curve Id = {Id}, StartPoint = {VertexAtStart.Id}, EndPoint = {VertexAtEnd.Id}, SegmentCurves = {SegmentCurves.Count}, SegmentVertices = {SegmentVertices.Count}")]
    public sealed class CcPolyCurve : CcCompoundCurve
    {
        #region Constructors

        internal CcPolyCurve(CcPoint startVertex, CcPoint endVertex, IEnumerable<CcSimpleCurve> segmentCurves, IEnumerable<bool> segmentOrientations, IEnumerable<CcPoint> segmentVertices, int id)
            : base(startVertex, endVertex, segmentCurves, segmentOrientations, segmentVertices, id)
        {
            CreateGeometry();
        }

        private CcPolyCurve(CcPolyCurve curve)
            : base(curve)
        {
        }

        #endregion // Constructors

        #region functions

        public static CcPolyCurve Create(CcPolyline polyline)
        {
            // For a closed polyline the end vertex is the same object as the start vertex, so the
            // curve begins and ends on one shared CcPoint.
            var vertexAtStart = new CcPoint(polyline.First);
            var vertexAtEnd = polyline.IsClosed
                ? vertexAtStart
                : new CcPoint(polyline.Last);

            // Cast throws InvalidCastException if any returned segment curve is not a
            // CcSimpleCurve.
            var segmentCurves = polyline.GetSegmentCurves(convertToArcs: true).Cast<CcSimpleCurve>().ToList();
            var orientations = new List<bool>();
            // SegmentVertices holds the start vertex followed by each segment's end vertex, so it
            // has one more entry than SegmentCurves. Every orientation is true because the
            // segments are taken in the polyline's own direction.
            var segmentVertices = new List<CcPoint> { vertexAtStart };
            // Last throws on an empty list, so the polyline must yield at least one segment.
            // Replacing the last segment's end point makes the chain finish on vertexAtEnd, which
            // for a closed polyline is the start vertex.
            segmentCurves.Last().ReplaceEndPoint(vertexAtEnd, true);
            foreach (var segmentCurve in segmentCurves)
            {
                segmentVertices.Add(segmentCurve.VertexAtEnd);
                orientations.Add(true);
            }

            return new CcPolyCurve(vertexAtStart, vertexAtEnd, segmentCurves, orientations, segmentVertices, CcGlobals.NewEdgeId());
        }

        #endregion functions

        #region Properties

        /// <summary>
        /// Picks the segment used for the centroid: 5 segments give index 2 (the third), 4 segments
        /// also give 2, and 1 segment gives 0.
        /// </summary>
        protected override int MidSegmentIndex => (int)Math.Floor(SegmentCurves.Count / 2.0);

        public override CcCurveType CurveType => CcCurveType.Polycurve;

        #endregion // Properties

        #region Methods

        internal override CcBrep CreateBrep()
        {
            var brep = new CcCurveBrep(this);
            if (!UpdateBrep(brep))
                return null;

            return brep;
        }

        public override bool UpdateBrep(CcBrep brep)
        {
            ((CcCurveBrep)brep).BoundingBox = GetBoundingBox(accurate: true);
            var curveBrep = (CcCurveBrep)brep;
            // Centroid and tangent are taken at the middle parameter of the middle segment, not at
            // half the total length. When that segment runs against the curve (orientation false),
            // its tangent is negated so it points along the whole curve.
            var midSegment = SegmentCurves[MidSegmentIndex];
            curveBrep.Centroid = midSegment.PointAt(midSegment.Domain.Mid);
            curveBrep.TangentAtCentroid = SegmentOrientations[MidSegmentIndex]
                ? midSegment.TangentAt(midSegment.Domain.Mid)
                : -midSegment.TangentAt(midSegment.Domain.Mid);

            // With the NoLength fast-mode flag set, the length is left as NaN and GetLength is not
            // called.
            curveBrep.Length = CcGlobals.FastMode.HasFlag(CcFastMode.NoLength)
                ? double.NaN
                : GetLength();
            // No plane is computed for this curve type; the brep plane is set to Unset.
            curveBrep.Plane = CcPlane.Unset;

            // Returns true in every case, so CreateBrep here returns the filled brep.
            return true;
        }

        /// <summary>
        /// Copy of this curve moved by <paramref name="vec"/>; null when this curve is not valid.
        /// </summary>
        public override CcCurve CopyParallel(CcVector3d vec)
        {
            var copy = DuplicateCurve();
            // A copy whose Translate reports failure also gives null.
            if (copy == null || !copy.Translate(vec))
            {
                return null;
            }
            return copy;
        }

        /// <summary>
        /// An offset in the curve's plane is not available for this curve type, as for
        /// <see cref="CcPolylineCurve"/>.
        /// </summary>
        public override CcCurve Offset(double offset)
        {
            throw new NotImplementedException();
        }

        public override CcCurve DuplicateCurve()
        {
            if (!IsValid)
                return null;

            return new CcPolyCurve(this);
        }

        /// <summary>
        /// Adds up segment lengths; one NaN segment makes the whole result NaN, e.g. lengths 2,
        /// NaN, 3 give NaN rather than 5.
        /// </summary>
        public override double GetLength()
        {
            var length = 0.0;
            foreach (var segmentCurve in SegmentCurves)
            {
                var cur = segmentCurve.GetLength();
                if (double.IsNaN(cur))
                    return double.NaN;

                length += cur;
            }

            return length;
        }

        public override double GetLength(double fractionalTolerance)
        {
            var length = 0.0;
            foreach (var segmentCurve in SegmentCurves)
            {
                var cur = segmentCurve.GetLength(fractionalTolerance);
                if (double.IsNaN(cur))
                    return double.NaN;

                length += cur;
            }

            return length;
        }

        public override CcBoundingBox GetBoundingBox(bool accurate)
        {
            // Starts from the first segment's box and grows it with each further segment's box, so
            // at least one segment is expected.
            var bb = SegmentCurves[0]
                .GetBoundingBox(accurate);

            for (var i = 1; i < SegmentCurves.Count; i++)
            {
                bb.Update(SegmentCurves[i]
                    .GetBoundingBox(accurate));
            }

            return bb;
        }

        protected override bool GetIsValid()
        {
            // A valid curve has at least one segment, one orientation per segment, and only
            // segments that are valid and open; a closed segment such as a full circle makes the
            // whole curve invalid.
            if (SegmentCurves == null
                || SegmentCurves.Count == 0)
            {
                return false;
            }

            if (SegmentOrientations.Count != SegmentCurves.Count)
            {
                return false;
            }

            foreach (var segment in SegmentCurves)
            {
                if (!segment.IsValid
                    || segment.IsClosed)
                {
                    return false;
                }
            }

            return true;
        }

        protected override void ValidateObject()
        {
        }

        public override string ToString()
        {
            // With SegmentCurves null, the count prints as an empty string.
            return string.Format(CultureInfo.InvariantCulture,
                "Polycurve ID={0} (start={1}, end={2}, segment curves={3})",
                Id,
                VertexAtStart.Id,
                VertexAtEnd.Id,
                SegmentCurves?.Count);
        }

        #endregion // Methods
    }
}
