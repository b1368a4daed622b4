/*
 * Models a straight curve as a CcLineSegment between two CcPoint vertices, and hands most
 * geometric queries to that segment. When the segment is invalid, those queries return Unset, NaN,
 * null or an empty box. The Create factories check their input in one of two ways: through
 * CcMessageLog when it is active, which records the errors, or through direct IsValid checks
 * otherwise. Each factory then constructs the curve with a fresh edge id from CcGlobals. Cutting
 * by a plane first classifies the endpoints with PlaneRelation, then calls
 * CcIntersection.LinePlane and builds a lower and an upper line curve that meet at the cut point.
 * The beam overrides fill CcBeam1dProperties with local coordinate systems and a validity flag.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using CALMENO.GeometryLibrary.Interfaces;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a single segment of a polyline curve. That is, just the start and end node of the segment.
    /// </summary>
    [DebuggerDisplay("Line Id = {Id}, StartPoint = {VertexAtStart.Id}, EndPoint = {VertexAtEnd.Id}, SurfacesCount = {Parents.Count}")]
    public sealed class CcLineCurve : CcSimpleCurve
    {
        public override int T3dDegree { get; internal set; } = 1;

        /// <summary>
        /// The count comes from LineSegment alone; smoothingQuality is ignored because a straight
        /// segment needs no refinement.
        /// </summary>
        public override int ApproximationSegmentsCount(SmoothingQuality smoothingQuality) =>
            LineSegment.ApproximationSegmentsCount();

        public override CcPoint3d[] Approximate(int numSegments, bool reversed = false) =>
            LineSegment.Approximate(numSegments, reversed);

        /// <summary>
        /// A line has no defined normal, so null is returned for every segment count.
        /// </summary>
        internal override Vector3h[] Normals3h(int numSegments) => null;

        /// <summary>
        /// Only the two end vertices are returned, with their ids, and the length and angle limits
        /// are ignored. Example: with start id 5 and end id 9, orientation true gives [(5, start),
        /// (9, end)] and false gives [(9, end), (5, start)].
        /// </summary>
        public override List<(int, CcPoint3d)> ApproximateReinforcement(bool orientation, double minSegmentLength, double? maxSegmentLength, double? maxSegmentsAngle)
        {
            List<(int id, CcPoint3d point)> list = new List<(int id, CcPoint3d point)>(2);
            if (orientation)
            {
                list.Add((VertexAtStart.Id, VertexAtStart.Location));
                list.Add((VertexAtEnd.Id, VertexAtEnd.Location));
            }
            else
            {
                list.Add((VertexAtEnd.Id, VertexAtEnd.Location));
                list.Add((VertexAtStart.Id, VertexAtStart.Location));
            }
            return list;
        }

        /// <summary>
        /// Internal constructors wrap raw points in new CcPoint vertices and draw a new edge id, so
        /// the curve shares no vertex objects with the caller.
        /// </summary>
        internal CcLineCurve(CcLineSegment lineSegment) :
            this(new CcPoint(lineSegment.StartPoint), new CcPoint(lineSegment.EndPoint), CcGlobals.NewEdgeId()) { }

        internal CcLineCurve(CcPoint3d startPoint, CcPoint3d endPoint) :
            this(new CcPoint(startPoint), new CcPoint(endPoint), CcGlobals.NewEdgeId()) { }

        public CcLineCurve(CcPoint startVertex, CcPoint endVertex) :
            this(startVertex, endVertex, CcGlobals.NewEdgeId()) { }

        /// <summary>
        /// The params array becomes a list; a null array passes null through, which means no parent
        /// surfaces.
        /// </summary>
        public CcLineCurve(CcPoint startVertex, CcPoint endVertex, int id, params CcGeometryBase[] parentSurfacesIds) :
            this(startVertex, endVertex, id, parentSurfacesIds?.ToList()) { }

        /// <summary>
        /// If either vertex is null, LineSegment becomes Unset, so GetIsValid reports false and
        /// most queries return Unset values. LineSegment is assigned before CreateGeometry runs, so
        /// anything that method reads from the segment already sees these endpoints.
        /// </summary>
        public CcLineCurve(CcPoint startVertex, CcPoint endVertex, int id,
            IEnumerable<CcGeometryBase> parentSurfacesIds = null)
            : base(startVertex, endVertex, id, parentSurfacesIds)
        {
            LineSegment = startVertex == null || endVertex == null ?
                CcLineSegment.Unset : new CcLineSegment(startVertex.Location, endVertex.Location);
            CreateGeometry();
        }

        /// <summary>
        /// Used by DuplicateCurve: the base copies the shared curve state and the segment is taken
        /// from the source curve.
        /// </summary>
        private CcLineCurve(CcLineCurve curve) : base(curve) => LineSegment = curve.LineSegment;

        // Factory methods //
        public static CcLineCurve Create(CcLine line, double segmentLength)
        {
            // In log mode, errors are recorded and null is returned; otherwise the same checks run
            // silently. The end vertex is line.PointAt(segmentLength) measured from line.Position,
            // so a segmentLength of 2 ends the curve at PointAt(2) on the line.
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Line, nameof(Create));
                CcMessageLog.ValidateCcLine(nameof(line), line);
                CcMessageLog.ValidateDouble(nameof(segmentLength), segmentLength);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else if (!line.IsValid || !CcMath.IsValidDouble(segmentLength))
                return null;
            return new CcLineCurve(new CcPoint(line.Position), new CcPoint(line.PointAt(segmentLength)),
                CcGlobals.NewEdgeId());
        }

        /// <summary>
        /// New vertices are made at both segment endpoints, so the result is independent of any
        /// existing points.
        /// </summary>
        public static CcLineCurve Create(CcLineSegment lineSegment)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Line, nameof(Create));
                CcMessageLog.ValidateCcLineSegment(nameof(lineSegment), lineSegment);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else if (!lineSegment.IsValid)
                return null;
            return new CcLineCurve(new CcPoint(lineSegment.StartPoint), new CcPoint(lineSegment.EndPoint),
                CcGlobals.NewEdgeId());
        }

        /// <summary>
        /// Both points must be valid; each one is wrapped in a fresh CcPoint.
        /// </summary>
        public static CcLineCurve Create(CcPoint3d startPoint, CcPoint3d endPoint)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Line, nameof(Create));
                CcMessageLog.ValidateCcPoint3d(nameof(startPoint), startPoint);
                CcMessageLog.ValidateCcPoint3d(nameof(endPoint), endPoint);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else if (!startPoint.IsValid || !endPoint.IsValid)
                return null;
            return new CcLineCurve(new CcPoint(startPoint), new CcPoint(endPoint), CcGlobals.NewEdgeId());
        }

        /// <summary>
        /// Unlike the other overloads, this one uses the given vertices directly, so the curve
        /// shares them with the caller. The silent path also rejects the same vertex passed twice,
        /// detected by ReferenceEquals.
        /// </summary>
        public static CcLineCurve Create(CcPoint startVertex, CcPoint endVertex)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Line, nameof(Create));
                CcMessageLog.ValidateOtherObject(nameof(startVertex), startVertex);
                CcMessageLog.ValidateOtherObject(nameof(endVertex), endVertex);
                if (CcMessageLog.HasErrors)
                    return null;
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else if (startVertex == null || !startVertex.IsValid ||
                endVertex == null || !endVertex.IsValid || ReferenceEquals(startVertex, endVertex))
                return null;
            return new CcLineCurve(startVertex, endVertex, CcGlobals.NewEdgeId());
        }

        /// <summary>
        /// New vertices are made at the source endpoints and a new id is drawn. Parent surfaces are
        /// not carried over, because the constructor receives none.
        /// </summary>
        public static CcLineCurve Create(CcLineCurve lineCurve)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcCurveType.Line, nameof(Create));
                CcMessageLog.ValidateOtherObject(nameof(lineCurve), lineCurve);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else if (lineCurve == null || !lineCurve.IsValid)
                return null;
            return new CcLineCurve(new CcPoint(lineCurve.PointAtStart), new CcPoint(lineCurve.PointAtEnd),
                CcGlobals.NewEdgeId());
        }

        // Properties //
        public CcLineSegment LineSegment { get; internal set; }

        /// <summary>
        /// The setter casts, so assigning a geometry that is not a CcLineSegment throws
        /// InvalidCastException.
        /// </summary>
        public override ITransformableGeometry UnderlyingGeometry
        {
            get => LineSegment;
            protected set => LineSegment = (CcLineSegment)value;
        }

        public override CcCurveType CurveType => CcCurveType.Line;
        public override int Degree => 1;
        /// <summary>
        /// Every endpoint, tangent and domain property returns Unset when the segment is invalid;
        /// the start and end tangents are equal because the direction is constant.
        /// </summary>
        public override CcInterval Domain => IsValid ? LineSegment.Domain : CcInterval.Unset;
        public override bool IsClosed => false;
        /// <summary>
        /// The comparison with zero is exact, so a very short but nonzero segment is not
        /// degenerate.
        /// </summary>
        public override bool IsDegenerate => Length == 0;
        public override bool IsLine => true;
        public override CcPoint3d PointAtEnd => IsValid ? LineSegment.EndPoint : CcPoint3d.Unset;
        public override CcPoint3d PointAtMid => IsValid ? LineSegment.MidPoint : CcPoint3d.Unset;
        public override CcPoint3d PointAtStart => IsValid ? LineSegment.StartPoint : CcPoint3d.Unset;
        public override CcVector3d TangentAtEnd => IsValid ? LineSegment.Tangent : CcVector3d.Unset;
        public override CcVector3d TangentAtStart => IsValid ? LineSegment.Tangent : CcVector3d.Unset;

        // Methods //
        public override CcCurve GetTrimmed(double t1, double t2) =>
            t1 < 0 || t2 > 1 || t1 > t2 ? null : new CcLineCurve(PointAt(t1), PointAt(t2));

        /// <summary>
        /// Returns null for an invalid segment or when UpdateBrep fails; otherwise it returns a
        /// CcCurveBrep filled from the segment.
        /// </summary>
        internal override CcBrep CreateBrep() 
        {
            if (!LineSegment.IsValid)
                return null;
            var brep = new CcCurveBrep(this);
            if (!UpdateBrep(brep))
                return null;
            return brep;
        }

        /// <summary>
        /// The brep must be a CcCurveBrep. A line defines no single plane, so Plane is Unset, and
        /// the centroid is the segment midpoint, with the segment tangent stored there.
        /// </summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            (brep as CcCurveBrep).Plane = CcPlane.Unset;
            ((CcCurveBrep)brep).BoundingBox = LineSegment.BoundingBox;
            ((CcCurveBrep)brep).Centroid = LineSegment.MidPoint;
            ((CcCurveBrep)brep).TangentAtCentroid = LineSegment.Tangent;
            ((CcCurveBrep)brep).Length = LineSegment.Length;
            return true;
        }

        /// <summary>
        /// Returns null rather than a copy when the curve is invalid.
        /// </summary>
        public override CcCurve DuplicateCurve() => IsValid ? new CcLineCurve(this) : null;
        public override double GetLength() => IsValid ? LineSegment.Length : double.NaN;
        /// <summary>
        /// The tolerance is unused because a segment's length is exact.
        /// </summary>
        public override double GetLength(double fractionalTolerance) => IsValid ? LineSegment.Length : double.NaN;
        public override bool IsArc(double tolerance) => false;

        /// <summary>
        /// Distance to a plane changes linearly along a line, so both endpoints lying within
        /// tolerance means the whole segment does. Math.Abs is used because the distance is signed.
        /// Example: with tolerance 0.01, a start distance of 0.005 passes and an end distance of
        /// -0.02 fails, giving false.
        /// </summary>
        public override bool IsInPlane(CcPlane testPlane, double tolerance)
        {
            if (!IsValid || !testPlane.IsValid || tolerance < 0)
                return false;
            var distStart = testPlane.DistanceTo(LineSegment.StartPoint);
            if (Math.Abs(distStart) > tolerance)
                return false;
            var distEnd = testPlane.DistanceTo(LineSegment.EndPoint);
            if (Math.Abs(distEnd) > tolerance)
                return false;
            return true;
        }

        /// <summary>
        /// A segment shorter than tolerance is reported as not linear.
        /// </summary>
        public override bool IsLinear(double tolerance) => IsValid && Length >= tolerance;
        public override bool IsPlanar(double tolerance) => false;
        public override CcVector3d NormalAt(double t) => CcVector3d.Unset;
        public override CcPoint3d PointAt(double t) => IsValid ? LineSegment.PointAt(t) : CcPoint3d.Unset;
        /// <summary>
        /// Returns 0 instead of Unset when the curve is invalid.
        /// </summary>
        public override double ParameterAtLength(double length) => IsValid ? LineSegment.ParameterAtLength(length) : 0D;
        public override CcVector3d TangentAt(double t) => IsValid ? LineSegment.Tangent : CcVector3d.Unset;

        /// <summary>
        /// The segment is reversed in a local and stored back through the setter, so the change
        /// reaches the property whether or not the segment type is a value type.
        /// </summary>
        protected override void DoReverse()
        {
            CcLineSegment line = this.LineSegment;
            line.Reverse();
            this.LineSegment = line;
        }

        /// <summary>
        /// The plane comes from the segment; tolerance only has to be non-negative and is otherwise
        /// unused.
        /// </summary>
        public override bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            plane = CcPlane.Unset;
            if (IsValid && tolerance >= 0)
                return LineSegment.TryGetPlane(out plane);
            return false;
        }

        
        /// <summary>
        /// With createNewEndPoints true, the NURBS curve gets duplicated vertices that are
        /// independent of this curve; with false, it shares this curve's vertex objects.
        /// </summary>
        public override CcNurbsCurve ToCcNurbsCurve(bool createNewEndPoints)
        {
            if (createNewEndPoints) {
                return CcNurbsCurve.Create(LineSegment.ToNurbsCurve(), VertexAtStart.DuplicatePoint(), VertexAtEnd.DuplicatePoint());
            } else {
                return CcNurbsCurve.Create(LineSegment.ToNurbsCurve(), VertexAtStart, VertexAtEnd);
            }
        }

        /// <summary>
        /// CopyParallel and Offset both go through Create(CcLineSegment), so each result has new
        /// vertices and a new id, and is null if the moved segment is invalid.
        /// </summary>
        public override CcCurve CopyParallel(CcVector3d vec) => Create(LineSegment.CopyParallel(vec));

        // Methods //
        public override CcCurve Offset(double offset) => Create(LineSegment.Offset(offset));
        /// <summary>
        /// The relation is classified from the two endpoints only. Mixed cases involving Contained
        /// fall through to Unknown: for example, start Above and end Contained gives Unknown, not
        /// Intersected.
        /// </summary>
        public override CcGeometryToPlaneRelation PlaneRelation(CcPlane plane)
        {
            if (!plane.IsValid)
                return CcGeometryToPlaneRelation.Unknown;
            var startRel = PointAtStart.PlaneRelation(plane);
            var endRel = PointAtEnd.PlaneRelation(plane);
            if (startRel == CcGeometryToPlaneRelation.Contained && endRel == CcGeometryToPlaneRelation.Contained)
                return CcGeometryToPlaneRelation.Contained;
            if (startRel == CcGeometryToPlaneRelation.Above && endRel == CcGeometryToPlaneRelation.Above)
                return CcGeometryToPlaneRelation.Above;
            if (startRel == CcGeometryToPlaneRelation.Below && endRel == CcGeometryToPlaneRelation.Below)
                return CcGeometryToPlaneRelation.Below;
            if ((startRel == CcGeometryToPlaneRelation.Below && endRel == CcGeometryToPlaneRelation.Above) || 
                (startRel == CcGeometryToPlaneRelation.Above && endRel == CcGeometryToPlaneRelation.Below))
                return CcGeometryToPlaneRelation.Intersected;
            return CcGeometryToPlaneRelation.Unknown;
        }
        /// <summary>
        /// Each output is a single-element list. True is returned only when the typed overload
        /// produced a lower curve, an upper curve and a cut point.
        /// </summary>
        public override bool Cut(CcPlane cuttingPlane, out IEnumerable<CcCurve> lowerCurves,
            out IEnumerable<CcCurve> upperCurves, out IEnumerable<CcPoint3d> cutPoints)
        {
            lowerCurves = null;
            upperCurves = null;
            cutPoints = null;
            if (!cuttingPlane.IsValid)
                return false;
            if (!Cut(cuttingPlane, out CcLineCurve lowerCurve, out CcLineCurve upperCurve, out CcPoint3d cutPoint))
                return false;
            if (lowerCurve != null)
                lowerCurves = new List<CcCurve>() { lowerCurve };
            if (upperCurve != null)
                upperCurves = new List<CcCurve>() { upperCurve };
            if (cutPoint != CcPoint3d.Unset)
                cutPoints = new List<CcPoint3d>() { cutPoint};
            return lowerCurves != null && upperCurves != null && cutPoints != null;
        }
        /// <summary>
        /// Only a segment whose endpoints lie on opposite sides of the plane goes on to the cut.
        /// The sign of the start distance decides which piece is lower. Example: a start distance
        /// of -2 and an end distance of +3 give lower = start to cut and upper = cut to end; a
        /// positive start distance swaps the ends. A start distance of exactly zero returns false.
        /// </summary>
        public bool Cut(CcPlane cuttingPlane, out CcLineCurve lowerCurve, out CcLineCurve upperCurve, out CcPoint3d cutPoint)
        {
            lowerCurve = null;
            upperCurve = null;
            cutPoint = CcPoint3d.Unset;
            if (PlaneRelation(cuttingPlane) != CcGeometryToPlaneRelation.Intersected)
                return false;
            if (!CcIntersection.LinePlane(this, cuttingPlane, true, out CcCurveIntersection intersection))
                return false;
            CcCurveIntersection_Point pointIntersection = intersection as CcCurveIntersection_Point;
            cutPoint = pointIntersection.Intersection;
            double startDist = cuttingPlane.DistanceTo(PointAtStart);
            double endDist = cuttingPlane.DistanceTo(PointAtEnd);
            CcPoint p1;
            CcPoint p2;
            if (startDist < 0)
            {
                p1 = new CcPoint(PointAtStart);
                p2 = new CcPoint(PointAtEnd);
            }
            else if (startDist > 0)
            {
                p1 = new CcPoint(PointAtEnd);
                p2 = new CcPoint(PointAtStart);
            }
            else
                return false;
            // Each piece gets its own new CcPoint at the cut, so the two pieces do not share a
            // vertex object.
            lowerCurve = new CcLineCurve(p1, new CcPoint(cutPoint));
            upperCurve = new CcLineCurve(new CcPoint(cutPoint), p2);
            return true;
        }
        /// <summary>
        /// An invalid curve gives CcBoundingBox.Empty rather than a box built from Unset points.
        /// </summary>
        public override CcBoundingBox GetBoundingBox(bool accurate) => IsValid ?
            LineSegment.BoundingBox : CcBoundingBox.Empty;

        /// <summary>
        /// Validity depends only on the segment, not on the vertex objects.
        /// </summary>
        protected override bool GetIsValid() {
            var line = this.LineSegment;
            return line.IsValid;
        }
        /// <summary>
        /// Records a log error for each Unset endpoint and for a negative length.
        /// </summary>
        protected override void ValidateObject()
        {
            CcMessageLog.ValidateCcPoint3d(
                nameof(PointAtStart), PointAtStart);
            CcMessageLog.ValidateCcPoint3d(
                nameof(PointAtEnd), PointAtEnd);
            CcMessageLog.ValidateNonNegativeDouble(
                nameof(Length), Length);
        }

        /// <summary>
        /// Up to three local systems are built, at 10%, 50% and 90% along the segment. Their
        /// direction is the tangent, negated when OrientationReversed is set, and they are combined
        /// with VectorV3 through CreateFromXZ. Null or invalid systems are dropped, so the list can
        /// hold fewer than three. An invalid beamProperties sets LCSs to null.
        /// </summary>
        protected override void CreateLCSs(CcBeam1dProperties beamProperties)
        {
            if (beamProperties.IsValid)
            {
                CcVector3d dir = beamProperties.OrientationReversed ? -TangentAtStart : TangentAtStart;
                CcCoordinateSystem lcs1 = CcCoordinateSystem.CreateFromXZ(PointAtNormalized(0.1), dir, beamProperties.VectorV3);
                CcCoordinateSystem lcs2 = CcCoordinateSystem.CreateFromXZ(PointAtMid, dir, beamProperties.VectorV3);
                CcCoordinateSystem lcs3 = CcCoordinateSystem.CreateFromXZ(PointAtNormalized(0.9), dir, beamProperties.VectorV3);
                beamProperties.LCSs = new List<CcCoordinateSystem>(3);
                if (lcs1 != null && lcs1.IsValid)
                    beamProperties.LCSs.Add(lcs1);
                if (lcs2 != null && lcs2.IsValid)
                    beamProperties.LCSs.Add(lcs2);
                if (lcs3 != null && lcs3.IsValid)
                {
                    beamProperties.LCSs.Add(lcs3);
                    return;
                }
            }
            else
                beamProperties.LCSs = null;
        }

        /// <summary>
        /// VectorV3 is accepted only when it is valid and IsParallelTo returns 0 against the
        /// tangent under CcSettings.AngleTolerance. Otherwise the properties are marked invalid and
        /// receive data from CreateInvalidBOData.
        /// </summary>
        protected override void ValidateVectorV3(CcBeam1dProperties beamProperties)
        {
            if (beamProperties.VectorV3.IsValid &&
                TangentAtStart.IsParallelTo(beamProperties.VectorV3, CcSettings.AngleTolerance) == 0)
            {
                beamProperties.InvalidBOData = null;
                beamProperties.IsValid = true;
                return;
            }
            else
            {
                beamProperties.IsValid = false;
                beamProperties.InvalidBOData = CreateInvalidBOData();
                return;
            }
        }

        /// <summary>
        /// The invariant culture keeps the id formatting independent of locale; both vertices must
        /// be non-null because their ids are read.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture,
            "Line segment ID={0} (start={1}, end={2})", Id, VertexAtStart.Id, VertexAtEnd.Id);
    }

}
