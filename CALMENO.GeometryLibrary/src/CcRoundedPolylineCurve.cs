/*
 * Represents a compound curve whose geometry is a polyline, optionally with rounded corners given
 * by one Radius or a per-corner Radiuses list, held as simple segment curves. The polyline is
 * exposed as UnderlyingGeometry. Length, bounding box and validity come from the segments, except
 * that an unrounded curve reads its length straight from the polyline. CreateBrep checks validity
 * first and then fills only bounding box and length through UpdateBrep. Copies come from the
 * private copy constructor, which also carries Radius and Radiuses over.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    [DebuggerDisplay("Rounded polyline Id = {Id}, StartPoint = {VertexAtStart.Id}, EndPoint = {VertexAtEnd.Id}, SegmentCurves = {SegmentCurves.Count}, SegmentVertices = {SegmentVertices.Count}")]
    public sealed class CcRoundedPolylineCurve : CcCompoundCurve
    {
        #region Constructors

        private CcRoundedPolylineCurve(CcPoint startVertex, CcPoint endVertex, IEnumerable<CcSimpleCurve> segments, IEnumerable<bool> segmentOrientations, IEnumerable<CcPoint> segmentVertices, int id)
            : base(startVertex, endVertex, segments, segmentOrientations, segmentVertices, id)
        {
            CreateGeometry();
        }

        private CcRoundedPolylineCurve(CcRoundedPolylineCurve curve)
            : base(curve)
        {
            Radius = curve.Radius;
            // ToList gives the copy its own list, so changing one curve's radii leaves the other's
            // alone; a null list stays null.
            Radiuses = curve.Radiuses?.ToList();
        }

        #endregion // Constructors

        #region Properties

        public CcPolyline Polyline { get; private set; }

        public double Radius { get; private set; }

        public List<double> Radiuses { get; private set; }

        /// <summary>
        /// A non-null Radiuses list counts as rounded even when it is empty; Radius 0 with no list
        /// means plain corners.
        /// </summary>
        public bool IsRounded => Radius > 0
                                 || Radiuses != null;

        public override Interfaces.ITransformableGeometry UnderlyingGeometry
        {
            get => Polyline;
            // The cast throws InvalidCastException for any value that is not a CcPolyline.
            protected set => Polyline = (CcPolyline)value;
        }

        public override CcCurveType CurveType => CcCurveType.RoundedPolyline;

        #endregion // Properties

        #region Methods

        internal override CcBrep CreateBrep()
        {
            // Checking validity first keeps GetBoundingBox from indexing a null or empty segment
            // list.
            if (!GetIsValid())
                return null;
            var brep = new CcCurveBrep(this);
            if (!UpdateBrep(brep))
                return null;
            return brep;
        }

        protected override void ValidateObject()
        {
            // Nothing to validate apart from the segments, which GetIsValid already checks.
        }

        /// <summary>
        /// Only bounding box and length are set here; centroid, tangent and plane on the brep are
        /// left as they are.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            ((CcCurveBrep)brep).BoundingBox = GetBoundingBox(accurate: true);
            ((CcCurveBrep)brep).Length = GetLength();

            return true;
        }

        /// <summary>
        /// Copy of this curve moved by <paramref name="vec"/>; null when this curve is not valid.
        /// </summary>
        public override CcCurve CopyParallel(CcVector3d vec)
        {
            var copy = DuplicateCurve();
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
            throw new System.NotImplementedException();
        }

        public override CcCurve DuplicateCurve()
        {
            if (!IsValid)
                return null;

            return new CcRoundedPolylineCurve(this);
        }

        public override double GetLength()
        {
            // Without rounding the length is read from Polyline rather than summed over the
            // segments.
            if (!IsRounded)
                return Polyline.Length;

            var length = 0.0;

            foreach (var segmentCurve in SegmentCurves)
            {
                length += segmentCurve.GetLength();
            }

            return length;
        }

        /// <summary>
        /// Same shortcut for an unrounded curve; a rounded one sums segment lengths and returns NaN
        /// as soon as one segment length is NaN.
        /// </summary>
        public override double GetLength(double fractionalTolerance)
        {
            if (!IsRounded)
                return Polyline.Length;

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

        /// <summary>
        /// Merges segment boxes starting from the first one, so at least one segment is needed.
        /// </summary>
        public override CcBoundingBox GetBoundingBox(bool accurate)
        {
            var bb = SegmentCurves[0]
                .GetBoundingBox(accurate);

            for (var i = 1; i < SegmentCurves.Count; i++)
            {
                bb.Update(SegmentCurves[i]
                    .GetBoundingBox(accurate));
            }

            return bb;
        }

        /// <summary>
        /// Valid when there is at least one segment and each segment is both valid and open.
        /// </summary>
        protected override bool GetIsValid()
        {
            if (SegmentCurves == null
                || SegmentCurves.Count == 0)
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

        #endregion // Methods
    }
}
