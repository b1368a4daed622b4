/*
 * Represents a closed planar polygon built on CcPolyline. Construction removes short segments,
 * repeats the first point at the end to close the list, rejects self-intersecting input, fits a
 * plane, and caches per-vertex angles and the area. Validity is settled once, along the chain
 * Initialize → SetMainProperties → TrySetupPlaneAndAngles, and _isValid becomes true only after
 * the plane, angles and area are stored. Angle, outline and convex hull work is done on points
 * mapped into the plane's local coordinates with PointsToPlane, and results are mapped back with
 * PointsToWorld. Containment and closest-point queries build a fresh triangle mesh on each call,
 * and the transform overrides move the points and the cached Plane together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// After construction the point list is closed: its last point repeats the first.
    /// ComputeAnglesInPlane, GetArea, OutlineInPlane and UnclosedPolyline all index on that layout.
    /// </summary>
    public sealed class CcPolygon : CcPolyline
    {
        /// <summary>
        /// Lower bound for the half corner angle in OutlineInPlane. It keeps the sine divisor there
        /// away from zero, so the offset at a corner whose angle is 0 or very sharp stays finite.
        /// </summary>
        private const double MinHalfAngle = 0.05235987755982988;

        /// <summary>
        /// Maximum deviation of the points of this <see cref="CcPolygon"/> from its fitted <see cref="Plane"/>.
        /// </summary>
        public double MaxPlaneDistance { get; private set; } = CcMath.UnsetDouble;

        /// <summary>
        /// <see cref="CcPlane"/> of this <see cref="CcPolygon"/>.
        /// If <see cref="IsValid"/> is <see langword="false"/> this property will be <see cref="CcPlane.Unset"/>.
        /// </summary>
        public CcPlane Plane { get; private set; } = CcPlane.Unset;

        /// <summary>
        /// Polygon as it was given, before short segments were deleted. <see langword="null"/> if none were deleted.
        /// </summary>
        public CcPolyline RawPolygon { get; private set; }

        /// <summary>
        /// Creates a <see cref="CcSurfaceMesh"/> from this <see cref="CcPolygon"/> with specified <paramref name="level"/> of meshing.
        /// </summary>
        /// <param name="level">Level of mesh requested.</param>
        /// <returns>Returns <see langword="null"/> if this <see cref="CcPolygon"/> is not valid.</returns>
        public CcSurfaceMesh CreateSurfaceMesh(CcSurfaceMeshLevel level)
        {
            return CreateSurfaceMesh(level, MinSegmentLength);
        }

        /// <summary>
        /// Creates a <see cref="CcSurfaceMesh"/> from this <see cref="CcPolygon"/> with specified <paramref name="level"/> of meshing.
        /// </summary>
        /// <param name="level">Level of mesh requested.</param>
        /// <param name="minSegmentLength">Minimum length of a segment that can be created wile meshing this <see cref="CcSurfaceMesh"/>.</param>
        /// <returns>Returns <see langword="null"/> if this <see cref="CcPolygon"/> is not valid.</returns>
        public CcSurfaceMesh CreateSurfaceMesh(CcSurfaceMeshLevel level, double minSegmentLength)
        {
            // ClosestPoint, IsInside and IsOutside obtain their triangle meshes through this
            // overload, so each of those calls builds a new mesh.
            return CcSurfaceMeshCreator.CreatePolygonalSurfaceMesh(this, minSegmentLength, level);
        }

        /// <summary>
        /// Area of this <see cref="CcPolygon"/>.
        /// </summary>
        public double Area { get; private set; }

        /// <summary>
        /// Array of computed angles at each <see cref="CcPoint3d"/> of this <see cref="CcPolygon"/>.
        /// </summary>
        public double[] Angles { get; private set; } = null;

        /// <summary>
        /// <see cref="CcVector3d"/> representing normal to the <see cref="Plane"/> of this <see cref="CcPolygon"/>.
        /// </summary>
        public CcVector3d Normal
        {
            get
            {
                // Plane is only set by a successful SetMainProperties, or copied or transformed
                // from such a plane, so an invalid polygon reports CcVector3d.Unset.
                if (!Plane.IsValid)
                {
                    return CcVector3d.Unset;
                }
                return Plane.ZAxis;
            }
        }

        /// <summary>
        /// Tests whether this <see cref="CcPolygon"/> is convex.
        /// </summary>
        public bool IsConvex
        {
            get
            {
                // Angles is null on an invalid polygon, so validity has to be checked before the
                // array is read.
                if (!_isValid)
                {
                    return false;
                }
                if (
                    Angles.Where(a => CcAngle.IsReflex(a)).Count() > 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Tests whether this <see cref="CcPolygon"/> is a convex quadrangle.
        /// </summary>
        public bool IsConvexQuadrangle
        {
            get
            {
                // A polygon that lost short segments during construction is rejected even if four
                // corners remain. Otherwise the test requires exactly four angles.
                if (!_isValid || RawPolygon != null || Angles.Length != 4)
                {
                    return false;
                }
                if (Angles.Where(a => CcAngle.IsReflex(a)).Count() > 0)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Stays false unless SetMainProperties completes. A self-intersection or a failed plane
        /// fit, planarity check or angle-sum check leaves it false.
        /// </summary>
        private bool _isValid = false;
        public override bool IsValid => _isValid;

        /// <summary>
        /// Outputs a <see cref="CcPolyline"/> that will be guaranteed to be closed and therefore will have the <see cref="CcPolyline.IsClosed"/> property set to <see langword="true"/>.
        /// </summary>
        public CcPolyline ClosedPolyline => new CcPolyline(this);

        /// <summary>
        /// Outputs a <see cref="CcPolyline"/> that will be unclosed, removing the last point that is always a duplicate of the first point in any <see cref="CcPolygon"/>.
        /// </summary>
        public CcPolyline UnclosedPolyline => new(GetRange(0, Count - 1));

        /// <summary>
        /// The base stores the points, then short segments are removed. A non-zero removal count
        /// keeps a polyline built from the untouched input in RawPolygon, before Initialize closes
        /// and validates the result.
        /// </summary>
        public CcPolygon(bool writeToLog = false, params CcPoint3d[] pointsArray) : base(pointsArray)
        {
            if (DeleteShortSegments() != 0)
            {
                RawPolygon = new CcPolyline(pointsArray);
            }
            Initialize(writeToLog);
        }

        public CcPolygon(IEnumerable<CcPoint3d> pointsCollection, bool writeToLog = false) : this(writeToLog, pointsCollection.ToArray()) { }

        /// <summary>
        /// Only each vertex's Location is used.
        /// </summary>
        public CcPolygon(IEnumerable<CcPoint> vertices, bool writeToLog = false) : this(vertices.Select(v => v.Location).ToArray(), false) { }

        /// <summary>
        /// Copies the cached results instead of recomputing them, so the copy's validity, plane and
        /// angles match the source whatever FastMode is now. Angles gets a new array and RawPolygon
        /// is duplicated, so later edits to the copy do not reach the source.
        /// </summary>
        public CcPolygon(CcPolygon polygon) : base(polygon)
        {
            Area = polygon.Area;
            RawPolygon = polygon.RawPolygon != null ? polygon.RawPolygon.Duplicate() as CcPolyline : null;
            MaxPlaneDistance = polygon.MaxPlaneDistance;
            Plane = polygon.Plane;
            Angles = polygon.Angles != null ? polygon.Angles.ToArray() : null;
            _isValid = polygon.IsValid;
        }

        private void Initialize(bool writeToLog)
        {
            // Whether the input arrives open or closed, it ends with the first point repeated.
            // RawPolygon is closed the same way, so both lists follow one layout.
            if (!IsClosed)
            {
                Add(this[0]);
                if (RawPolygon != null) RawPolygon.Add(this[0]);
            }
            // Runs before the plane fit unless FastMode contains NoCheckSelfIntersection. On
            // failure the method returns with _isValid false, Plane unset and Angles null, but the
            // list stays closed.
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoCheckSelfIntersection))
            {
                if (SelfIntersects())
                {
                    if (writeToLog && CcMessageLog.Active)
                    {
                        CcMessageLog.AddError("Polygon is self-intersected");
                    }
                    return;
                }
            }
            SetMainProperties(writeToLog);
        }

        /// <summary>
        /// Goes through the copy constructor, so the duplicate is not revalidated.
        /// </summary>
        public override CcPointList Duplicate()
        {
            return new CcPolygon(this);
        }

        private double[] GetAngles(CcPlane plane)
        {
            double[] angles = new double[SegmentCount];
            var segments = GetSegments();
            for (int i = 0; i < SegmentCount; i++)
            {
                int prevIndex = i == 0 ? SegmentCount - 1 : i - 1;
                angles[i] = CcVector3d.Angle(segments[i].Direction, -segments[prevIndex].Direction, plane, true);
            }
            return angles;
        }

        /// <summary>
        /// Fills angles[i] with the corner at vertex i, measured from the edge to the next vertex
        /// round to the edge to the previous vertex, using the plane's Z as the reference side.
        /// Example for a unit square (0,0),(1,0),(1,1),(0,1): at (0,0), ab=(1,0,0) and ad=(0,1,0),
        /// so cross=(0,0,1) and dot=0. Atan2(1,0) gives π/2, which is kept because Z is positive.
        /// </summary>
        public void ComputeAnglesInPlane(List<CcPoint3d> planePoints, ref double[] angles)
        {
            // planePoints is closed, so Count - 1 distinct vertices are visited. The previous
            // vertex of the first one is at Count - 2, which skips the closing duplicate.
            for (int i = 0; i < planePoints.Count - 1; i++)
            {
                int j = i == 0 ? planePoints.Count - 2 : i - 1;

                var ab = planePoints[i + 1] - planePoints[i];
                var ad = planePoints[j] - planePoints[i];

                var cross = CcVector3d.CrossProduct(ab, ad);

                // A near-zero cross product means the two neighbours lie on one line through the
                // vertex. That corner gets π and is counted as straight.
                if (!cross.EpsilonEquals(CcVector3d.Zero, CcSettings.ZeroTolerance / 100))
                {
                    var dot = CcVector3d.DotProduct(ab, ad);

                    // Atan2 of the cross length and the dot product gives the unsigned angle in
                    // [0, π] without dividing by edge lengths.
                    var angle = Math.Atan2(cross.Length, dot);
                    // A negative Z means the turn goes the other way round the plane normal, so
                    // the corner is reflex and becomes 2π minus the angle. For example, π/2
                    // becomes 3π/2.
                    if (cross.Z < 0)
                    {
                        angle = CcAngle.DoublePI - angle;
                    }

                    // An angle within AngleTolerance of a full turn is snapped to 0. This changes
                    // the sum by about 2π, which the relaxed check in CheckAnglesSum allows for.
                    if (angle > CcAngle.DoublePI - CcSettings.AngleTolerance)
                    {
                        angle = 0;
                    }

                    angles[i] = angle;
                }
                else
                {
                    angles[i] = Math.PI;
                }
            }
        }

        /// <summary>
        /// Compares the sum with the interior-angle total (n − 2)π, allowing n·AngleTolerance·50.
        /// For four right angles the sum is 2π and the expected total is (4 − 2)π = 2π, so the
        /// difference is 0. If the orientation is reversed, each angle becomes 2π − a, the sum
        /// becomes (n + 2)π and the difference is 4π.
        /// </summary>
        public bool CheckAnglesSum(double[] angles, bool eliminateFullRevolution = false)
        {
            var ansislesSum = angles.Sum();
            var tr = (angles.Length - 2) * Math.PI;
            var translationTolerance = angles.Length * CcSettings.AngleTolerance * 50;
            var difference = Math.Abs(ansislesSum - tr);
            if (eliminateFullRevolution)
            {
                // In relaxed mode the difference only has to be close to a whole number of turns.
                // The reversed square's 4π leaves remainder 0 and passes, and so does a 2π error
                // from snapped angles.
                var divisionReminder = difference % CcAngle.DoublePI;
                return divisionReminder <= translationTolerance || divisionReminder >= CcAngle.DoublePI - translationTolerance;
            }
            return difference <= translationTolerance;
        }

        /// <summary>
        /// Fits the plane, checks planarity, then computes angles in plane coordinates, retrying
        /// with the flipped plane and finally the original plane if the sum is off. On failure it
        /// returns false with _isValid false. SetMainProperties stores the results only on success.
        /// </summary>
        public bool TrySetupPlaneAndAngles(bool writeToLog, out double[] angles, out CcPlane plane)
        {
            plane = CcPlane.Unset;
            angles = null;
            // The closing duplicate is left out of the fit so that the first point is not counted
            // twice.
            if (!CcPlane.FitPlaneToPointsOrthoReg(GetRange(0, Count - 1), out plane, out double distance))
            {
                if (writeToLog && CcMessageLog.Active)
                {
                    CcMessageLog.AddError("Unable to fit points to plane");
                }
                angles = null;
                _isValid = false;
                return false;
            }
            // A deviation above PlanarityTolerance rejects the polygon unless FastMode contains
            // NoCheckPlaneDeviation. MaxPlaneDistance is written only after this check, but before
            // the angles are tried.
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoCheckPlaneDeviation) && distance > CcSettings.PlanarityTolerance)
            {
                if (writeToLog && CcMessageLog.Active)
                {
                    CcMessageLog.AddError("Max deviation of points from the plane is greater than planarity tolerance.");
                }
                _isValid = false;
                return false;
            }

            MaxPlaneDistance = distance;

            angles = new double[SegmentCount];
            // The local points keep the closing duplicate, which ComputeAnglesInPlane needs for
            // its wrap-around indexing.
            var planePoints = plane.PointsToPlane(this).ToList();


            ComputeAnglesInPlane(planePoints, ref angles);
            bool success = CheckAnglesSum(angles);

            var originalPlane = plane;
            // Fallback order: first the strict sum in the fitted plane, then the relaxed sum in
            // the flipped plane, then the relaxed sum in the original plane. The plane returned is
            // whatever plane holds after the flip.
            if (!success)
            {
                plane.Flip();
                planePoints = plane.PointsToPlane(this).ToList();
                ComputeAnglesInPlane(planePoints, ref angles);
                if (!CheckAnglesSum(angles, true))
                {
                    planePoints = originalPlane.PointsToPlane(this).ToList();
                    ComputeAnglesInPlane(planePoints, ref angles);
                    if (!CheckAnglesSum(angles, true))
                    {
                        if (writeToLog && CcMessageLog.Active)
                        {
                            CcMessageLog.AddError("Unable to compute angles of the polygon.");
                        }
                        _isValid = false;
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Stores Angles and Plane only after TrySetupPlaneAndAngles succeeds. _isValid is set
        /// last, so the public properties never report a valid polygon with missing data.
        /// </summary>
        private void SetMainProperties(bool writeToLog)
        {
            if (!TrySetupPlaneAndAngles(writeToLog, out double[] angles, out CcPlane plane))
            {
                _isValid = false;
                return;
            }
            Angles = angles;
            Plane = plane;
            // With FastMode containing NoArea, Area keeps its default of 0 even on a valid
            // polygon.
            if (!CcGlobals.FastMode.HasFlag(CcFastMode.NoArea))
            {
                Area = GetArea(plane.Normal);
            }
            
            _isValid = true;
        }

        /// <summary>
        /// Sums the cross products of consecutive position vectors, halved, to get an area vector,
        /// then projects it on normal. For the unit square (0,0),(1,0),(1,1),(0,1), the terms give
        /// Z values 0, 0, 0.5 and 0.5, so the sum is (0,0,1) and the area is 1.
        /// </summary>
        public double GetArea(CcVector3d normal)
        {
            var areaSum = CcVector3d.Zero;

            for (int i = 0; i < Count - 1; i++)
            {
                int prev = i == 0 ? Count - 2 : i - 1;
                areaSum += CcVector3d.CrossProduct((CcVector3d)this[prev], (CcVector3d)this[i]) / 2d;
            }
            // The absolute value makes the result the same whether normal points up or down. The
            // result scales with normal's length, so a unit normal gives the true area.
            return Math.Abs(CcVector3d.DotProduct(normal, areaSum));
        }

        /// <summary>
        /// Returns null for an invalid polygon, otherwise a CcPolygonProperties built from this
        /// polygon.
        /// </summary>
        public CcPolygonProperties GetProperties()
        {
            if (!IsValid)
            {
                return null;
            }
            return new(this);
        }

        public List<CcPointList> Outline(double? minSegmentLength = null)
        {
            return Outline(CcSettings.OutlineMode, minSegmentLength);
        }

        /// <summary>
        /// Only Offset and Ratio are handled, and any other mode throws NotImplementedException.
        /// The single-argument overload takes the mode from CcSettings.OutlineMode.
        /// </summary>
        public List<CcPointList> Outline(CcOutlineMode mode, double? minSegmentLength = null)
        {
            switch (mode)
            {
                case CcOutlineMode.Offset:
                    return OutlineByOffset();
                case CcOutlineMode.Ratio:
                    return OutlineByRatio(minSegmentLength);
                default:
                    throw new NotImplementedException();
            }
        }

        public List<CcPointList> OutlineByOffset()
        {
            return OutlineByOffset(CcSettings.OutlineOffset);
        }
        
        public List<CcPointList> OutlineByOffset(double offset)
        {
            if (!IsValid)
            {
                return null;
            }
            // A zero offset returns a list holding this polygon itself, not a copy, so changes to
            // that entry change this polygon.
            if (offset == 0)
            {
                return new List<CcPointList>() { this };
            }
            // The outline is computed in plane coordinates with the cached Angles, then each
            // result is mapped back to world coordinates.
            var planePoints = Plane.PointsToPlane(this).ToList();
            var outlinePlanePoints = OutlineInPlane(planePoints, offset);

            List<CcPointList> outlines = new();

            foreach (var polyline in outlinePlanePoints)
            {
                outlines.Add(new(Plane.PointsToWorld(polyline)));
            }

            return outlines;
        }

        public List<CcPointList> OutlineByRatio(double? minSegmentLength)
        {
            return OutlineByRatio(CcSettings.OutlineRatio, minSegmentLength);
        }

        /// <summary>
        /// Ratio 0 returns null rather than this polygon, while ratio 1 returns this polygon
        /// itself. An invalid polygon also returns null.
        /// </summary>
        public List<CcPointList> OutlineByRatio(double ratio, double? minSegmentLength = null)
        {
            if (!IsValid || ratio == 0)
            {
                return null;
            }
            if (ratio == 1)
            {
                return new List<CcPointList>() { this };
            }
            var planePoints = Plane.PointsToPlane(this).ToList();
            double size =  0;
            // Without minSegmentLength, the base size is the smallest bounding-box extent above
            // ZeroTolerance. For a diagonal of (4, 2, 0), X gives 4, Y lowers it to 2 and Z is
            // skipped, so ratio 0.1 gives offset 0.2. If every extent is below tolerance, the size
            // stays 0 and so does the offset.
            if (!minSegmentLength.HasValue)
            {
                var bbSize = BoundingBox.Diagonal;

                double lenX = Math.Abs(bbSize.X);
                double lenY = Math.Abs(bbSize.Y);
                double lenZ = Math.Abs(bbSize.Z);
                if (lenX > CcSettings.ZeroTolerance)
                {
                    size = lenX;
                }
                if (lenY > CcSettings.ZeroTolerance)
                {
                    size = size != 0 ? Math.Min(size, lenY) : lenY;
                }
                if (lenZ > CcSettings.ZeroTolerance)
                {
                    size = size != 0 ? Math.Min(size, lenZ) : lenZ;
                }
            }
            else
            {
                size = (double)minSegmentLength!;
            }

            double offset = size * ratio;
            
            var outlinePlanePoints = OutlineInPlane(planePoints, offset);

            List<CcPointList> outlines = new();

            foreach(var polyline in outlinePlanePoints)
            {
                outlines.Add(new(Plane.PointsToWorld(polyline)));
            }

            return outlines;
        }

        /// <summary>
        /// Moves each vertex along a direction turned by half its corner angle from the outgoing
        /// edge, then closes the result. It returns one outline in plane coordinates and relies on
        /// Angles having been computed against the same plane as planePoints.
        /// </summary>
        private List<CcPointList> OutlineInPlane(List<CcPoint3d> planePoints, double distance)
        {
            List<CcPointList> outlines = new();

            var outline = new CcPointList(planePoints);

            int cornerFromIndex = 0;

            for (cornerFromIndex = 0; cornerFromIndex < planePoints.Count - 1; cornerFromIndex++)
            {
                // Half angles below MinHalfAngle are raised to it, which covers corners snapped to
                // 0 and very sharp spikes.
                double tAngle = Angles[cornerFromIndex] / 2;
                if (tAngle < MinHalfAngle)
                {
                    tAngle = MinHalfAngle;
                }

                // A point at length dist along a line at angle tAngle to the edge lies
                // dist·sin(tAngle) = distance from that edge's line. For a right angle, tAngle =
                // π/4, so dist ≈ 1.414·distance and the perpendicular distance is 1.414·distance ×
                // 0.707 ≈ distance.
                double dist = distance / Math.Abs(Math.Sin(tAngle));


                // The outgoing edge's unit direction is scaled to dist, then turned by tAngle
                // about the local Z axis, which is the axis the angles were measured around.
                var dir = ((planePoints[cornerFromIndex + 1] - planePoints[cornerFromIndex]).ToUnitVector()) * dist;
                dir.Rotate(tAngle, CcVector3d.ZAxis);

                outline[cornerFromIndex] = planePoints[cornerFromIndex] + dir;
            }
            // The closing point is copied from the first moved vertex, so the outline stays closed
            // like its source.
            outline.Last = outline[0];
            outlines.Add(outline);

            return outlines;
        }

        [Obsolete("Use \"OutlineInPlane(List<CcPoint3d> planePoints, double distance)\" method instead.", true)]
        private IEnumerable<CcPoint3d> OutlineInPlane(List<CcPoint3d> planePoints, double[] angles, double distance)
        {
            var polyOutput = new CcPolygon(this);
            for (int i = 0; i < planePoints.Count - 1; i++)
            {
                double internalHalfAngle = angles[i] / 2;
                double segmentVectorAngle = Math.Atan2(planePoints[i + 1].Y - planePoints[i].Y, planePoints[i + 1].X - planePoints[i].X);
                var distanceCloasereToPointOnSegment = Math.Abs(distance) / Math.Sin(internalHalfAngle);

                var finalAngle = internalHalfAngle + segmentVectorAngle;
                var offsetVector = new CcVector3d(Math.Cos(finalAngle) * distanceCloasereToPointOnSegment, Math.Sin(finalAngle) * distanceCloasereToPointOnSegment, 0);

                if (distance < 0)
                {
                    offsetVector *= -1;
                }
                polyOutput[i] = planePoints[i] + offsetVector;
            }
            polyOutput.Last = polyOutput[0];
            return polyOutput;
        }

        #region CheckIntegrity

        public override bool TryGetPlane(out CcPlane plane)
        {
            return TryGetPlane(out plane, out double maxDeviation, CcSettings.PlanarityTolerance);
        }

        public override bool TryGetPlane(out CcPlane plane, out double maxDeviation)
        {
            return TryGetPlane(out plane, out maxDeviation, CcSettings.PlanarityTolerance);
        }

        public override bool TryGetPlane(out CcPlane plane, double tolerance)
        {
            return TryGetPlane(out plane, out double maxDeviation, tolerance);
        }

        /// <summary>
        /// Uses the cached Plane and MaxPlaneDistance instead of refitting. It returns false if the
        /// plane is unset or the stored deviation exceeds tolerance, and it still hands both values
        /// out in that case.
        /// </summary>
        public override bool TryGetPlane(out CcPlane plane, out double maxDeviation, double tolerance)
        {
            plane = Plane;
            maxDeviation = MaxPlaneDistance;
            if (!plane.IsValid)
            {
                return false;
            }
            if (maxDeviation > tolerance)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gift-wrapping hull on the points in plane coordinates. It starts at a leftmost point and
        /// repeatedly picks the point with no other point on its counterclockwise side, until it
        /// returns to the start. It returns false when TryGetPlane fails.
        /// </summary>
        public bool TryGetConvexHull(out CcPolygon convexHull)
        {
            convexHull = null;
            if (!TryGetPlane(out CcPlane plane))
            {
                return false;
            }

            var points = plane.PointsToPlane(this).ToArray();
            int p = 0;

            // The point with the lowest local X always lies on the hull. The strict comparison
            // keeps the first such index, so index 0 wins over the closing duplicate.
            for (int i = 1; i < points.Length; i++)
            {
                if (points[i].X < points[p].X)
                {
                    p = i;
                }

            }

            int pCopy = p;
            var res = new List<CcPoint3d>();

            do
            {
                res.Add(points[p]);
                int q = (p + 1) % points.Length;

                // Starting from the next index, any i that makes p → i → q a counterclockwise turn
                // replaces q. Collinear points (orientation 0) do not replace it.
                for (int i = 0; i < points.Length; i++)
                {
                    if (OrientationIn2D(points[p], points[i], points[q]) == 2)
                    {
                        q = i;
                    }
                }
                p = q;
            } while (p != pCopy);

            // The hull is mapped back to world coordinates, and the polygon constructor closes and
            // validates it again.
            convexHull = new(plane.PointsToWorld(res), false);
            return true;
        }

        /// <summary>
        /// Classifies the turn p → q → r from local X and Y only: 0 means collinear, 1 clockwise, 2
        /// counterclockwise. Example: p=(0,0), q=(1,0), r=(1,1) gives d = 0·0 − 1·1 = −1, so the
        /// result is 2.
        /// </summary>
        private int OrientationIn2D(CcPoint3d p, CcPoint3d q, CcPoint3d r)
        {
            double d = ((q.Y - p.Y) * (r.X - q.X)) - ((q.X - p.X) * (r.Y - q.Y));

            if (d == 0)
            {
                return 0;

            }
            else if (d > 0)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// Builds an orthonormal frame from the first three points and transforms every point in
        /// place with the matrix made from it. The first three points must not be collinear, or the
        /// normal has no direction.
        /// </summary>
        public void TransformToXYPlane(out CcTMatrix rotationMatrixToXYPlane)
        {
            #region RotatingShape https://i.stack.imgur.com/UjlNs.gif
            var v1 = this[1] - this[0];
            var v2 = this[2] - this[0];

            // The normal comes from the first two edges and the first frame axis from the first
            // edge. Their cross product completes a right-handed set of unit vectors, with no
            // translation in the matrix.
            var normal = CcVector3d.CrossProduct(v1, v2).ToUnitVector();
            var robotFacingVector = v1.ToUnitVector();
            var lastColumn = CcVector3d.CrossProduct(normal, robotFacingVector);

            rotationMatrixToXYPlane = new(robotFacingVector.X, lastColumn.X, normal.X, 0,
                                       robotFacingVector.Y, lastColumn.Y, normal.Y, 0,
                                       robotFacingVector.Z, lastColumn.Z, normal.Z, 0,
                                       0, 0, 0, 1);

            // Only the points change. Plane, Angles, Area and MaxPlaneDistance keep the values
            // computed before the transform.
            for (int i = 0; i < Count; i++)
            {
                var point = new CcPoint3d(this[i]);
                point.Transform(ref rotationMatrixToXYPlane);
                this[i] = point;
            }
            #endregion
        }

        #endregion
        #region Manipulation

        /// <summary>
        /// Projects testPoint onto Plane and returns the projection when the triangle mesh reports
        /// it inside, on an edge or on a vertex. Otherwise it falls back to the base polyline's
        /// closest point, the same result as ClosestPointToBoundary.
        /// </summary>
        public override CcPoint3d ClosestPoint(CcPoint3d testPoint)
        {
            var projected = Plane.ClosestPoint(testPoint);
            switch (CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles).GetPointRelation(ref projected, CcSettings.ZeroTolerance))
            {
                case PointRelation.Inside:
                case PointRelation.OnVertex:
                case PointRelation.OnEdge:
                    return projected;
            }
            return base.ClosestPoint(testPoint);
        }

        public CcPoint3d ClosestPointToBoundary(CcPoint3d testPoint)
        {
            return base.ClosestPoint(testPoint);
        }
        public bool IsInSamePlane(CcPolygon polygon)
        {
            var plane = Plane;
            var otherPlane = polygon.Plane;

            // IsParallelTo returning 1 or −1 both count, so polygons with opposite normals can
            // still share a plane.
            switch (plane.Normal.IsParallelTo(otherPlane.Normal))
            {
                case -1:
                case 1:
                    break;
                default:
                    return false;
            }

            // With parallel normals, checking one point of this plane against the other plane
            // within PlanarityTolerance is enough to decide coplanarity.
            if (!plane.Origin.IsInPlane(otherPlane, CcSettings.PlanarityTolerance))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// True when the planes match and every point of polygon, including its closing duplicate,
        /// is inside, on an edge or on a vertex of this polygon's mesh within tolerance.
        /// </summary>
        public bool IsInside(CcPolygon polygon, double tolerance)
        {
            if (!IsInSamePlane(polygon))
            {
                return false;
            }
            var mesh = CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles);

            foreach (var point in polygon)
            {
                var checkPoint = point;
                switch (mesh.GetPointRelation(ref checkPoint, tolerance))
                {
                    case PointRelation.Outside:
                    case PointRelation.OutOfPlane:
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Different planes count as outside. Otherwise any point of polygon found inside, on an
        /// edge or on a vertex within tolerance makes the result false.
        /// </summary>
        public bool IsOutside(CcPolygon polygon, double tolerance)
        {
            if (!IsInSamePlane(polygon))
            {
                return true;
            }
            var mesh = CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles);

            foreach (var point in polygon)
            {
                var checkPoint = point;
                switch (mesh.GetPointRelation(ref checkPoint, tolerance))
                {
                    case PointRelation.Inside:
                    case PointRelation.OnEdge:
                    case PointRelation.OnVertex:
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Moves the points first, then applies the same operation to a copy of the cached Plane
        /// and stores it back. Angles, Area and MaxPlaneDistance are left as they were, and the
        /// other transform overrides follow this pattern.
        /// </summary>
        public override bool Scale(CcPoint3d scaleCenter, CcVector3d scaleFactor)
        {
            if (!base.Scale(scaleCenter, scaleFactor))
            {
                return false;
            }
            // An unset plane, as on an invalid polygon, is left untouched.
            if (Plane.IsValid)
            {
                CcPlane plane = Plane;
                if (!plane.Scale(scaleCenter, scaleFactor))
                {
                    return false;
                }
                Plane = plane;
            }
            return true;
        }
        /// <summary>
        /// Same pattern as Scale: the points are rotated, then the cached plane.
        /// </summary>
        public override bool Rotate(CcPoint3d firstPoint, CcPoint3d secondPoint, CcPoint3d centerOfRotation)
        {
            if (!base.Rotate(firstPoint, secondPoint, centerOfRotation))
            {
                return false;
            }
            if (Plane.IsValid)
            {
                CcPlane plane = Plane;
                if (!plane.Rotate(firstPoint, secondPoint, centerOfRotation))
                {
                    return false;
                }
                Plane = plane;
            }
            return true;
        }
        /// <summary>
        /// Same pattern as Scale, translating the points and then the cached plane by the same
        /// vector.
        /// </summary>
        public override bool Translate(ref CcVector3d vector)
        {
            if (!base.Translate(ref vector))
            {
                return false;
            }
            if (Plane.IsValid)
            {
                CcPlane plane = Plane;
                if (!plane.Translate(ref vector))
                {
                    return false;
                }
                Plane = plane;
            }
            return true;
        }
        public override bool Rotate(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            if (!base.Rotate(angleRadians, rotationAxis, rotationCenter))
            {
                return false;
            }
            if (Plane.IsValid)
            {
                CcPlane plane = Plane;
                if (!plane.Rotate(angleRadians, rotationAxis, rotationCenter))
                {
                    return false;
                }
                Plane = plane;
            }
            return true;
        }
        /// <summary>
        /// Same pattern as Scale. tMatrix is applied to the points and then to the cached plane.
        /// </summary>
        public override bool Transform(ref CcTMatrix tMatrix)
        {
            if (!base.Transform(ref tMatrix))
            {
                return false;
            }
            if (Plane.IsValid)
            {
                CcPlane plane = Plane;
                if (!plane.Transform(ref tMatrix))
                {
                    return false;
                }
                Plane = plane;
            }
            return true;
        }
        #endregion
    }
}
