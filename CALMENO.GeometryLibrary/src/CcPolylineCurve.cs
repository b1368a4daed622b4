using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using System.Diagnostics;
using System.Security.Permissions;

using CALMENO.GeometryLibrary.Interfaces;

// ReSharper disable SuggestBaseTypeForParameter
// ReSharper disable ImplicitlyCapturedClosure

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a Polyline curve. Consequently the underlying geometry of this curve is the CcPolyline.
    /// </summary>
    [DebuggerDisplay("Polyline Id = {Id}, StartPoint = {VertexAtStart.Id}, EndPoint = {VertexAtEnd.Id}, SegmentCurves = {SegmentCurves.Count}, SegmentVertices = {SegmentVertices.Count}")]
    public sealed class CcPolylineCurve : CcCompoundCurve
    {
        /// <summary>
        /// Standard constructor of CcPolylineCurve. This is the one that will be used for
        /// 'everyday' usage. Other constructors are used to create an instance of CcPolylineCurve
        /// for specific use cases. Such constructors are NOT meant for 'everyday' usage.
        /// </summary>
        /// <param name="startVertex"></param>
        /// <param name="endVertex"></param>
        /// <param name="segmentCurves"></param>
        /// <param name="segmentOrientations"></param>
        /// <param name="segmentVertices"></param>
        /// <param name="polyline"></param>
        /// <param name="id">Id of the curve.</param>
        internal CcPolylineCurve(CcPoint startVertex, CcPoint endVertex, IEnumerable<CcSimpleCurve> segmentCurves,
            IEnumerable<bool> segmentOrientations, IEnumerable<CcPoint> segmentVertices, CcPolyline polyline, int id)
            : base(startVertex, endVertex, segmentCurves, segmentOrientations, segmentVertices, id)
        {
            Polyline = polyline;
            CreateGeometry();
        }

        private CcPolylineCurve(CcPolylineCurve curve)
            : base(curve)
        {
            Polyline = new CcPolyline(curve.Polyline);
        }

        /// <summary>
        /// Creates an instance of CcPolylineCurve from another instance of CcPolyline.
        /// It basically wraps a CcPolyline to make it work with the CcCurve API.
        /// </summary>
        /// <param name="polyline"></param>
        /// <returns></returns>
        public static CcPolylineCurve Create(CcPolyline polyline)
        {
            // Start and end are new CcPoint objects built from the polyline's coordinates; the
            // polyline itself is not made to share them.
            CcPoint startVertex = new CcPoint(polyline.First);
            CcPoint endVertex;
            // If it's a closed Polyline, we want the start and end vertices to be the same
            if(polyline.IsClosed)
            {
                // For a closed polyline one object serves as both start and end vertex, so a move
                // shifts both ends together.
                endVertex = startVertex;
            }
            // Otherwise, we create a copy of the last point in the polyline as the end vertex
            else
            {
                endVertex = new CcPoint(polyline.Last);
            }

            // GetSegmentCurves must return at least one segment here, because First and Last throw
            // on an empty sequence.
            var segments = polyline.GetSegmentCurves(true).Cast<CcSimpleCurve>().ToList();
            // First and last segment curves in the curveStops list should have
            // the start and end vertices of the PolylineCurve to use them to convert into NURBS
            var orientations = new List<bool>();
            var vertices = new List<CcPoint>();

            vertices.Add(startVertex);
            // Outer segment ends are replaced by the curve's vertices so that segments and curve
            // share end points.
            segments.First().ReplaceStartPoint(startVertex, true);
            segments.Last().ReplaceEndPoint(endVertex, true);
            foreach(var segment in segments)
            {
                // vertices ends up with one more entry than there are segments: the start, then
                // the end of each segment in order.
                vertices.Add(segment.VertexAtEnd);
                orientations.Add(true);
            }

            return new CcPolylineCurve(startVertex, endVertex, segments, orientations, vertices, polyline, CcGlobals.NewEdgeId());
        }

        /// <summary>
        /// Get the underlying CcPolyline of this curve.
        /// </summary>
        public CcPolyline Polyline { get; internal set; }

        /// <summary>
        /// The floor of half the count is taken, so 5 segments give index 2 and 4 segments give
        /// index 2.
        /// </summary>
        protected override int MidSegmentIndex => (int)Math.Floor(Polyline.SegmentCount / 2.0);

        public override ITransformableGeometry UnderlyingGeometry
        {
            get => Polyline;
            protected set => Polyline = (CcPolyline)value;
        }

        #region CcCurve overridden functions
        #region Property(ies)
        public override CcCurveType CurveType => CcCurveType.Polyline;
        public override int Degree => 1;

        public override CcPoint3d PointAtEnd => Polyline.Last();
        public override CcPoint3d PointAtStart => Polyline[0];

        /// <summary>
        /// At least two points are needed; the tangent is the last segment's vector without
        /// normalisation.
        /// </summary>
        public override CcVector3d TangentAtEnd => Polyline.Last() - Polyline[Polyline.Count - 2];
        public override CcVector3d TangentAtStart => Polyline[1] - Polyline[0];
        #endregion

        #region Method(s)
        public override void Reverse()
        {
            base.Reverse();
            // The base reverses the segment data and the coordinate list is then reversed, so both
            // orders stay in step.
            Polyline.Reverse();
        }

        protected override List<double> GetSegmentLengths(double fractionalTolerance)
        {
            if ((CcGlobals.FastMode).HasFlag(CcFastMode.NoLength))
                return null;
            // A tolerance of zero or less yields null instead of a list.
            if (fractionalTolerance <= 0)
                return null;
            var lengths = new List<double>(Polyline.SegmentCount);
            for (var i = 0; i < Polyline.SegmentCount; i++)
                lengths.Add(Polyline.SegmentAt(i).Length);
            return lengths;
        }

        protected override double GetTotalLength()
        {
            if (CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
                return double.NaN;
            return Polyline.Length;
        }

        /// <summary>
        /// Creates or updates a Brep on the underlying Curve.
        /// CAUTION:
        /// CcPolylineCurve does no need a Brep as the underlying geometry is a CcPolyline.
        /// To get compatibility between NURBS curves and polylines a Brep has been created.
        /// It uses the mid-segmnent as the centroid and its associated tangent.
        /// It's just a wrapper for a CcPolyline that takes advantage of the other CcCurve properties
        /// and methods to work with NURBS and Polyline curves transparently for the CALMENO algorithms.
        /// This approach could be also useful for other curve types.
        /// </summary>
        /// <returns></returns>
        internal override CcBrep CreateBrep()
        {
            if (!Polyline.IsValid)
                return null;
            // If the Underlying polyline is valid, setting the bounding box of the brep will result on
            // the brep being reported as valid. This is ok, go with it
            var brep = new CcCurveBrep(this);
            if (!UpdateBrep(brep))
                return null;
            return brep;
        }

        /// <summary>
        /// Updates the Brep of a PolylineCurve taking the mid-segment as the centroid
        /// and its associated tangent.
        /// It's just a wrapper for a CcPolyline that takes advantage of the other CcCurve properties
        /// and methods to work with NURBS and Polyline curves transparently for the CALMENO algorithms.
        /// </summary>
        /// <param name="brep"></param>
        /// <returns></returns>
        public override bool UpdateBrep(CcBrep brep)
        {
            (brep as CcCurveBrep).BoundingBox = Polyline.BoundingBox;

            var curveBrep = brep as CcCurveBrep;
            // Instead of the true centroid which for a Polyline is the centroid of the Brep,
            // use the mid-segment's midpoint as centroid
            var firstSegment = SegmentCurves[MidSegmentIndex];
            // This midpoint comes from the middle segment, whose index is taken from
            // MidSegmentIndex.
            curveBrep.Centroid = firstSegment.PointAt(firstSegment.Domain.Mid);
            // Instead of the true tangent at centroid which for a Polyline is not aplicable for the brep,
            // use the mid-segment's tangent at midpoint
            curveBrep.TangentAtCentroid = SegmentOrientations[MidSegmentIndex] ?
                firstSegment.TangentAt(firstSegment.Domain.Mid) :
                -firstSegment.TangentAt(firstSegment.Domain.Mid);
            // Any value written here is overwritten on the next line, so Length always ends up as
            // Polyline.Length.
            curveBrep.Length = CcGlobals.FastMode.HasFlag(CcFastMode.NoLength) ? double.NaN : GetLength();
            curveBrep.Length = Polyline.Length;
            // Plane is always unset, so IsPlanar is false for a polyline brep even when the
            // polyline is flat.
            curveBrep.Plane = CcPlane.Unset;

            return true;
        }

        public override CcCurve DuplicateCurve()
        {
            if (!IsValid)
                return null;

            return new CcPolylineCurve(this);
        }

        public override double GetLength() => Polyline.Length;

        public override double GetLength(double fractionalTolerance) => Polyline.Length;

        public override CcCurve CopyParallel(CcVector3d vec)
        {
            throw new NotImplementedException();
        }

        public override CcCurve Offset(double offset)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion

        // ##################################################################################################
        #region CcObject overridden functions
        #region BoundingBox related
        public override CcBoundingBox GetBoundingBox(bool accurate)
        {
            return  Polyline.BoundingBox;
        }
        #endregion

        #region Validity
        protected override bool GetIsValid()
        {
            return Polyline.IsValid;
        }

        protected override void ValidateObject()
        {
            // There is nothing to validate apart from the polyline, which GetIsValid already
            // checks.
            return;
        }

        #endregion

        #region ToString()
        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "Polyline curve ID={0} (start={1}, end={2}, segment curves={3})",
                                 Id, VertexAtStart.Id, VertexAtEnd.Id, SegmentCurves?.Count);
        }
        #endregion
        #endregion
    }
}
