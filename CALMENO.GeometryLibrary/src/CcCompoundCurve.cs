/*
 * Represents one curve built from a chain of simple segment curves, each flagged as running with
 * or against the compound direction, with the chain's joints kept in SegmentVertices. A compound
 * parameter t runs over [0, segment count]: its integer part picks the segment and its fraction is
 * that segment's normalized parameter, mirrored for reversed segments. Replacing an end point
 * updates the base vertex, the matching entry of SegmentVertices and the boundary segment
 * together. Moves and transforms are passed on to every segment, and lengths are summed from the
 * segments.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public abstract class CcCompoundCurve : CcCurve
    {
        #region Constructor

        protected CcCompoundCurve(CcPoint startVertex, CcPoint endVertex, IEnumerable<CcSimpleCurve> segmentCurves,
                IEnumerable<bool> segmentOrientations, IEnumerable<CcPoint> segmentVertices, int id)
                : base(startVertex, endVertex, id)
        {
            // A missing start or end vertex leaves all three segment lists null, so members that
            // read them (Degree, PointAt, the Replace methods) cannot be used on such an instance;
            // ToString still works.
            if (startVertex == null || endVertex == null)
            {
                SegmentCurves = null;
                SegmentOrientations = null;
                SegmentVertices = null;
                return;
            }
            // The incoming sequences are materialized into new lists, so later changes to them do
            // not reach this curve.
            SegmentCurves = segmentCurves.ToList();
            SegmentOrientations = segmentOrientations.ToList(); 
            SegmentVertices = segmentVertices.ToList();
        }

        protected CcCompoundCurve(CcCompoundCurve curve)
            : base(curve)
        {
            // Deep copy: the vertices are duplicated first so the duplicated segments can be bound
            // to them below.
            SegmentVertices = new List<CcPoint>();
            int i;
            foreach (var point in curve.SegmentVertices)
            {
                SegmentVertices.Add(point.DuplicatePoint());
            }
            SegmentCurves = new List<CcSimpleCurve>();

            foreach (var segment in curve.SegmentCurves)
            {
                var newSegment = segment.DuplicateCurve();
                // Each copied segment is bound to the duplicated point found at the position its
                // source vertex has in the source list, so segments that shared a joint in the
                // source also share one duplicate.
                var startIndex = curve.SegmentVertices.IndexOf(segment.VertexAtStart);
                newSegment.ReplaceStartPoint(SegmentVertices[startIndex]);
                var endIndex = curve.SegmentVertices.IndexOf(segment.VertexAtEnd);
                newSegment.ReplaceEndPoint(SegmentVertices[endIndex]);
                SegmentCurves.Add(newSegment as CcSimpleCurve);
            }

            SegmentOrientations = curve.SegmentOrientations.ToList();   

            // The compound's own end vertices are bound the same way, so they are the same objects
            // as the first and last duplicated joints.
            i = curve.SegmentVertices.IndexOf(curve.VertexAtStart);
            ReplaceStartPoint(SegmentVertices[i]);
            i = curve.SegmentVertices.IndexOf(curve.VertexAtEnd);
            ReplaceEndPoint(SegmentVertices[i]);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Individual segments that make up the compound curve. This property is used to replace the start/end point of the curve segments
        /// when updating the start/end point.
        /// </summary>
        public List<CcSimpleCurve> SegmentCurves { get; internal set; }

        /// <summary>
        /// A list of 'true' and 'false' values indicating whether the corresponding segment curve runs in the direction of the compound curve (True) 
        /// or in the opposite direction (False).
        /// </summary>
        public List<bool> SegmentOrientations { get; internal set; }

        /// <summary>
        /// Contains references to the CcPoint instances that are the start- and endpoints of the segment curves.
        /// </summary>
        public List<CcPoint> SegmentVertices { get; internal set; }

        /// <summary>
        /// Fixed at 0 here; derived curves can override it.
        /// </summary>
        protected virtual int MidSegmentIndex
        {
            get { return 0; }
        }
        public override int Degree
        {
            // The highest segment degree; an empty segment list makes Max throw.
            get { return SegmentCurves.Select(sc => sc.Degree).Max(); }
        }

        public override CcInterval Domain
        {
            // One parameter unit per segment, e.g. three segments give [0, 3].
            get { return new CcInterval(0, SegmentCurves.Count); }
        }


        public override CcPoint3d PointAtStart
        {
            get
            {
                // A reversed first segment starts the compound curve at its own end. The
                // segment's own Domain bounds are passed here as the segment parameters.
                if (!SegmentOrientations.First())
                {
                    return SegmentCurves.First().PointAt(SegmentCurves.First().Domain.T1);
                }
                return SegmentCurves.First().PointAt(SegmentCurves.First().Domain.T0);
            }
        }

        public override CcPoint3d PointAtEnd
        {
            get
            {
                // A reversed last segment ends the compound curve at its own start.
                if (!SegmentOrientations.Last())
                {
                    return SegmentCurves.Last().PointAt(SegmentCurves.Last().Domain.T0);
                }
                return SegmentCurves.Last().PointAt(SegmentCurves.Last().Domain.T1);
            }
        }

        public override CcVector3d TangentAtStart
        {
            get
            {
                // A reversed first segment is walked backwards, so its tangent at its own end is
                // negated to point along the compound direction.
                if (!SegmentOrientations.First())
                {
                    return -SegmentCurves.First().TangentAt(SegmentCurves.First().Domain.T1);
                }
                return SegmentCurves.First().TangentAt(SegmentCurves.First().Domain.T0);
            }
        }

        public override CcVector3d TangentAtEnd
        {
            get
            {
                // A reversed last segment ends at its own start; negating the tangent there gives
                // the compound direction.
                if (!SegmentOrientations.Last())
                {
                    return -SegmentCurves.Last().TangentAt(SegmentCurves.Last().Domain.T0);
                }
                return SegmentCurves.Last().TangentAt(SegmentCurves.Last().Domain.T1);
            }
        }

        public override HashSet<CcSolid> BeamShell3dShortEdge => null;

        #endregion

        #region Public methods

        public override CcCurve GetTrimmed(double t1, double t2)
        {
            // Out-of-domain or inverted bounds give null instead of a curve.
            if (t1 < 0 || t2 > SegmentCurves.Count || t1 > t2)
            { return null; }
            // The integer parts select the first and last segment touched. Example with three
            // segments, t1 = 0.5 and t2 = 2.25: i = 0 and j = 2, so the result is segment 0 from
            // 0.5 to 1, segment 1 whole and segment 2 from 0 to 0.25.
            int i = (int)t1;
            int j = (int)t2;
            // t equal to the segment count belongs to the last segment at local parameter 1, not
            // to a segment past the end.
            if (i == SegmentCurves.Count())
            { i--; }
            if (j == SegmentCurves.Count())
            { j--; }
            // Both bounds fall in the same segment, so a single trimmed simple curve is returned
            // rather than a compound one.
            if (i == j)
            {
                if (SegmentOrientations[i])
                {
                    return SegmentCurves[i].GetTrimmedNormalized(t1 - i, t2 - j);
                }
                else
                {
                    return SegmentCurves[i].GetTrimmedNormalizedReverse(t1 - i, t2 - j);
                }
            }
            // The first piece keeps the part of segment i from the local start parameter to 1.
            CcSimpleCurve newStart;
            if (SegmentOrientations[i])
            {
                newStart = SegmentCurves[i].GetTrimmedNormalized(t1 - i, 1) as CcSimpleCurve;
            }
            else
            {
                newStart = SegmentCurves[i].GetTrimmedNormalizedReverse(t1 - i, 1) as CcSimpleCurve;
            }
            // The last piece keeps the part of segment j from 0 to the local end parameter.
            CcSimpleCurve newEnd;
            if (SegmentOrientations[j])
            {
                newEnd = SegmentCurves[j].GetTrimmedNormalized(0, t2 - j) as CcSimpleCurve;
            }
            else
            {
                newEnd = SegmentCurves[j].GetTrimmedNormalizedReverse(0, t2 - j) as CcSimpleCurve;
            }
            var middleSegments = new List<CcSimpleCurve>();
            // Segments strictly between i and j are copied whole.
            if (i + 1 != j)
            {
                for (int counter = i + 1; counter < j; counter++)
                {
                    middleSegments.Add(SegmentCurves[counter].DuplicateCurve() as CcSimpleCurve);
                }
            }
            var newSegments = new List<CcSimpleCurve> { newStart };
            newSegments.AddRange(middleSegments);
            newSegments.Add(newEnd);
            // The pieces are normalized by Collapse before a new compound curve is built from
            // them; the two out results are not used.
            CcGeometryOrganizer.Collapse(newSegments, out _, out _);
            return CcCompoundCurveCreator.Create(newSegments);
        }
        public override CcPoint3d PointAt(double t)
        {
            // Example: t = 2.3 gives segment 2 at local 0.3, or 0.7 if that segment is reversed; t
            // equal to the count gives the last segment at local 1.
            int segmentIndex = (int)t;
            if (segmentIndex == SegmentCurves.Count)
            { segmentIndex--; }
            t -= segmentIndex;
            if (segmentIndex < 0 || segmentIndex >= SegmentCurves.Count)
            {
                // Stops in an attached debugger and returns CcPoint3d.Unset for a parameter that
                // maps to no segment.
                Debugger.Break();
                return CcPoint3d.Unset;
            }
            // Evaluates with the segment's own normalized parameter, mirrored when the segment
            // runs against the compound direction.
            if (!SegmentOrientations[segmentIndex])
            { t = 1 - t; }
            return SegmentCurves[segmentIndex].PointAtNormalized(t);
        }

        public override bool ReplaceStartPoint(CcPoint newStartPoint, bool updateSegmentVertexParent = true, double tolerance = 0)
        {
            // A tolerance of 0 stands for the global coordinate tolerance.
            if (tolerance == 0)
            {
                tolerance = CcSettings.CoordinateTolerance;
            }
            // The base replacement always runs with its parent flag set to true, whatever was
            // passed; if it fails, nothing below is changed.
            var result = base.ReplaceStartPoint(newStartPoint, true, tolerance);
            if (!result)
            { return false; }
            // The new point must sit at the location of the current first joint, so the segment
            // chain stays connected.
            if (SegmentVertices[0].Location != newStartPoint.Location)
            {
                Debugger.Break();
                return false;
            }

            SegmentVertices[0] = newStartPoint;
            // The compound start is the first segment's own start when it runs forward, and its
            // own end when it is reversed.
            if (SegmentOrientations[0])
            {
                result = SegmentCurves[0].ReplaceStartPoint(newStartPoint, updateSegmentVertexParent, tolerance);
            }
            else
            {
                result = SegmentCurves[0].ReplaceEndPoint(newStartPoint, updateSegmentVertexParent, tolerance);
            }
            return result;
        }

        public override bool ReplaceEndPoint(CcPoint newEndPoint, bool updateSegmentVertexParent = true, double tolerance = 0)
        {
            // A tolerance of 0 stands for the global coordinate tolerance.
            if (tolerance == 0)
            {
                tolerance = CcSettings.CoordinateTolerance;
            }
            var result = base.ReplaceEndPoint(newEndPoint, true, tolerance);
            if (!result)
            { return false; }
            // The new point must sit at the location of the current last joint.
            if (SegmentVertices[SegmentVertices.Count - 1].Location != newEndPoint.Location)
            {
                Debugger.Break();
                return false;
            }
            SegmentVertices[SegmentVertices.Count - 1] = newEndPoint;
            // The compound end is the last segment's own end when it runs forward, and its own
            // start when it is reversed.
            if (SegmentOrientations.Last())
            {
                result = SegmentCurves[SegmentCurves.Count - 1].ReplaceEndPoint(newEndPoint, updateSegmentVertexParent, tolerance);
            }
            else
            {
                result = SegmentCurves[SegmentCurves.Count - 1].ReplaceStartPoint(newEndPoint, updateSegmentVertexParent, tolerance);
            }
            return result;
        }

        public override bool ReplaceEndPoints(CcPoint newStartPoint, CcPoint newEndPoint, bool updateParent = true, double tolerance = 0)
        {
            if (tolerance == 0)
            {
                tolerance = CcSettings.CoordinateTolerance;
            }
            var result = base.ReplaceEndPoints(newStartPoint, newEndPoint, updateParent, tolerance);
            if (!result)
            { return false; }
            // Both new points must coincide with the current first and last joints before either
            // is stored.
            if ((SegmentVertices[0].Location != newStartPoint.Location) || (SegmentVertices[SegmentVertices.Count - 1].Location != newEndPoint.Location))
            {
                Debugger.Break();
                return false;
            }

            SegmentVertices[0] = newStartPoint;
            SegmentVertices[SegmentVertices.Count - 1] = newEndPoint;
            // Start side first; a failure there returns before the last segment is touched.
            if (SegmentOrientations[0])
            {
                result = SegmentCurves[0].ReplaceStartPoint(newStartPoint, updateParent, tolerance);
            }
            else
            {
                result = SegmentCurves[0].ReplaceEndPoint(newStartPoint, updateParent, tolerance);
            }
            if (!result)
            { return false; }
            // The last segment is called without the tolerance argument.
            if (SegmentOrientations.Last())
            {
                result = SegmentCurves[SegmentCurves.Count - 1].ReplaceEndPoint(newEndPoint, updateParent);
            }
            else
            {
                result = SegmentCurves[SegmentCurves.Count - 1].ReplaceStartPoint(newEndPoint, updateParent);
            }
            return result;
        }

        /// <summary>
        /// Every existing segment is compared with its replacement before anything is changed, so a
        /// mismatch returns false and leaves the curve as it was. Both lists must hold at least as
        /// many entries as SegmentCurves.
        /// </summary>
        public bool ReplaceAllSegmentCurves(List<CcSimpleCurve> newEdges, List<bool> newOrientations)
        {
            for (int counter = 0; counter < SegmentCurves.Count; counter++)
            {
                if (!SegmentCurves[counter].IsGeometricallySameAs(newEdges[counter], true))
                {
                    Debugger.Break();
                    return false;
                }
            }

            for (int counter = 0; counter < SegmentCurves.Count; counter++)
            {
                SegmentCurves[counter] = newEdges[counter];
                SegmentOrientations[counter] = newOrientations[counter];
            }

            // The joints are rebuilt from the new segments. Each segment adds the vertex at its
            // compound-end side, and only the first one (while isLast is still true) also adds its
            // compound-start side, so n segments give n + 1 joints.
            SegmentVertices.Clear();
            var isLast = true;
            for (int i = 0; i < SegmentCurves.Count; i++)
            {
                var curve = SegmentCurves[i];
                if (SegmentOrientations[i])
                {
                    if (isLast)
                    {
                        SegmentVertices.Add(curve.VertexAtStart);
                    }
                    SegmentVertices.Add(curve.VertexAtEnd);
                }
                else
                {
                    if (isLast)
                    {
                        SegmentVertices.Add(curve.VertexAtEnd);
                    }
                    SegmentVertices.Add(curve.VertexAtStart);
                }
                isLast = false;
            }

            return true;
        }

        public override void Reverse()
        {
            // Reversing the three lists reverses the chain order. A segment's own direction is
            // unchanged, so each orientation flag is flipped, because the segment now runs against
            // the new compound direction.
            SegmentCurves.Reverse();
            SegmentOrientations.Reverse();
            SegmentVertices.Reverse();
            for (int i = 0; i < SegmentOrientations.Count; i++)
            {
                SegmentOrientations[i] = !SegmentOrientations[i];
            }
            // The compound curve's own start and end vertices swap to match.
            SwapVertices();
            UpdateGeometry();
        }
        public override List<(int, CcPoint3d)> ApproximateReinforcement(bool orientation, double minSegmentLength, double? maxSegmentLength, double? maxSegmentsAngle)
        {
            // Segments and orientations must pair one to one; otherwise null is returned.
            if (SegmentCurves.Count != SegmentOrientations.Count)
            {
                return null;
            }

            var points = new List<(int, CcPoint3d)>();
            for (int i = 0; i < SegmentCurves.Count; i++)
            {
                var curve = SegmentCurves[i];
                var bOrientation = SegmentOrientations[i];
                // Each segment is approximated in its own orientation, so its points follow the
                // compound direction.
                var curvePoints = curve.ApproximateReinforcement(bOrientation, minSegmentLength, maxSegmentLength, maxSegmentsAngle);
                if (i == 0)
                {
                    points.AddRange(curvePoints);
                    continue;
                }
                // For every segment after the first, its first point is skipped, so a joint
                // between consecutive segments is listed once.
                points.AddRange(curvePoints.GetRange(1, curvePoints.Count - 1));
            }

            return points;
        }

        #endregion

        #region Protected methods

        protected override void TranslateObject(CcVector3d translationVector)
        {
            // Moves are applied segment by segment; the compound curve holds no geometry of its
            // own to move.
            foreach (var curve in SegmentCurves)
            {
                curve.Translate(translationVector);
            }
        }
        protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            // Scaling is applied to each segment about the same centre.
            foreach (var curve in SegmentCurves)
            {
                curve.Scale(scaleCenter, scaleVector);
            }
        }

        protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            // Every segment is rotated about the same axis and centre.
            foreach (var curve in SegmentCurves)
            {
                curve.Rotate(angleRadians, rotationAxis, rotationCenter);
            }
        }

        protected override void TransformObject(ref CcTMatrix tMatrix)
        {
            // The same matrix is applied to each segment in turn.
            foreach (var curve in SegmentCurves)
            {
                curve.Transform(ref tMatrix);
            }
        }
        public override double ParameterAtLength(double length)
        {
            // Lengths outside (0, Length) clamp to the ends of the domain.
            if (length <= 0)
            {
                return Domain.T0;
            }
            if (length >= Length)
            {
                return Domain.T1;
            }
            // Walks the segments, adding up their lengths until the running total passes the
            // target. Example with lengths 2, 3 and 5 and target 4: segment 0 brings the total to
            // 2, segment 1 to 5 > 4, so the result is 1 plus segment 1's parameter at length 4 - 2
            // = 2.
            double totalLength = 0;
            double previousLength = 0;
            int counter = 0;
            foreach (var curve in SegmentCurves)
            {
                totalLength += curve.Length;
                if (totalLength > length)
                {
                    return counter + curve.ParameterAtLength(length - previousLength);
                }
                previousLength = totalLength;
                counter++;
            }
            // Reached only if the segment lengths sum to no more than the target even though it is
            // below Length.
            Debugger.Break();
            return 0;
        }

        protected List<double> GetSegmentLengths()
        {
            return GetSegmentLengths(CcSettings.FractionalTolerance);
        }
        protected virtual List<double> GetSegmentLengths(double fractionalTolerance)
        {
            // In the NoLength fast mode, lengths are not computed and null is returned.
            if (CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                return null;
            }
            // A non-positive tolerance gives null.
            if (fractionalTolerance <= 0)
            { return null;}
            var lengths = new List<double>(SegmentCurves.Count);
            foreach (var curve in SegmentCurves)
            {
                var segmentLength = curve.GetLength(fractionalTolerance);
                // One segment whose length cannot be computed makes the whole list null, so
                // callers never get a partial list.
                if (double.IsNaN(segmentLength))
                { return null; }
                lengths.Add(segmentLength);
            }
            if (lengths.Count != SegmentCurves.Count)
            { 
                return null;
            }
            return lengths;
        }
        protected virtual double GetTotalLength()
        {
            // The NoLength fast mode gives NaN instead of a length.
            if (CcGlobals.FastMode.HasFlag(CcFastMode.NoLength))
            {
                return Double.NaN;
            }
            double total = 0;
            foreach (var curve in SegmentCurves)
            {
                // Sums each segment's Length property rather than computing with an explicit
                // tolerance.
                total += curve.Length;
            }
            return total;
        }

        /// <summary>
        /// Resolve the references between the start and end point if these are shared by several curves, so that the start and end point only have a ref to this curve
        /// </summary>
        public void ResolveLinksAfterDecomposing()
        {
            // On a closed chain the first and last joints are one object, so the parent link is
            // removed only once.
            SegmentVertices.First().RemoveParent(this);
            if (SegmentVertices.First() != SegmentVertices.Last())
            {
                SegmentVertices.Last().RemoveParent(this);
            }
        }

        public override CcCoordinateSystem CreateBeamLCSAt(double t)
        {
            // No beam local coordinate system is built for a compound curve; null is returned.
            return null;
        }

        /// <summary>
        /// Null, as for the non-normalized overload.
        /// </summary>
        public override CcCoordinateSystem CreateBeamLCSAtNormalizedT(double normalizedT)
        {
            return null;
        }

        #endregion

        #region Object overrides

        public override string ToString()
        {
            // The null-conditional operators let this format an instance whose vertices or segment
            // lists are null, as the first constructor leaves them.
            return string.Format(CultureInfo.InvariantCulture, "Compound curve ID={0} (start={1}, end={2}, segment curves={3})", Id, VertexAtStart?.Id, VertexAtEnd?.Id, SegmentCurves?.Count);
        }

        #endregion

    }
}
