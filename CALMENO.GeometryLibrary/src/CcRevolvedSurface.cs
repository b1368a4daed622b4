using CALMENO.GeometryLibrary;
using CALMENO.GeometryLibrary.Localization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace CALMENO.GeometryLibrary
{
    /// <summary>Defines a surface of revolution.</summary>
    [DebuggerDisplay("Revolved surface Id = {" + nameof(Id) + "}, Edges = {" + nameof(SurfaceBrep) + "."
        +nameof(SurfaceBrep.OuterBoundary) + "." + nameof(SurfaceBrep.OuterBoundary.Edges) + ".Count}, Vertices = {"
        + nameof(SurfaceBrep) + "." + nameof(SurfaceBrep.OuterBoundary) + "." + nameof(SurfaceBrep.OuterBoundary.Vertices)
        + ".Count}")]
    public sealed class CcRevolvedSurface : CcSurface, IToCcNurbsSurface<CcSurface>
    {
        #region Constructors

        private CcRevolvedSurface() : base(CcGlobals.NewFaceId(), [])
        {
        }

        private CcRevolvedSurface(CcRevolvedSurface other, bool copyHoles) :
            base(other, copyHoles)
        {
            // Update BaseCurve to match the referenced edge
            int edgeIndex = other.SurfaceBrep.OuterBoundary.Edges.IndexOf(other.BaseCurve);
            // The copied brep holds new edge objects, so BaseCurve must point to the copy at the
            // same index, not the source's edge.
            BaseCurve = SurfaceBrep.OuterBoundary.Edges[edgeIndex];

            AxisOfRevolution = other.AxisOfRevolution;
            Angle = other.Angle;
        }

        private static CcRevolvedSurface CreateSurface(CcSimpleCurve baseCurve, CcLine axisOfRevolution,
            double angleRadians)
        {
            CcRevolvedSurface surface = new()
            {
                BaseCurve = baseCurve,
                AxisOfRevolution = axisOfRevolution,
                Angle = angleRadians,
            };

            surface.CreateGeometry();

            return surface;
        }

        /// <summary>Creates a revolved surface from a base curve and an axis of revolution. A full circle turn is assumed.</summary>
        /// <param name="baseCurve">The base curve. Must be valid.</param>
        /// <param name="axisOfRevolution">The axis of revolution. Must be valid.</param>
        public static CcRevolvedSurface Create(CcSimpleCurve baseCurve, CcLine axisOfRevolution)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Revolved, nameof(Create));
                CcMessageLog.ValidateOtherObject(nameof(baseCurve), baseCurve);
                CcMessageLog.ValidateCcLine(nameof(axisOfRevolution), axisOfRevolution);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else
            {
                if (baseCurve is null || !baseCurve.IsValid
                    || !axisOfRevolution.IsValid)
                    return null;
            }

            return CreateSurface(baseCurve, axisOfRevolution, CcAngle.DoublePI);
        }

        /// <summary>Creates a revolved surface from a base curve, an axis of revolution and a rotation angle.</summary>
        /// <param name="baseCurve">The base curve. Must be valid.</param>
        /// <param name="axisOfRevolution">The axis of revolution. Must be valid.</param>
        /// <param name="angleRadians">The rotation angle (in radians). A full circle rotation is 2 π radians.</param>
        public static CcRevolvedSurface Create(CcSimpleCurve baseCurve, CcLine axisOfRevolution, double angleRadians)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Revolved, nameof(Create));
                CcMessageLog.ValidateOtherObject(nameof(baseCurve), baseCurve);
                CcMessageLog.ValidateCcLine(nameof(axisOfRevolution), axisOfRevolution);
                CcMessageLog.ValidateAngle(nameof(angleRadians), angleRadians);
                if (CcMessageLog.HasErrors)
                    return null;
            }
            else
            {
                if (baseCurve is null || !baseCurve.IsValid
                    || !axisOfRevolution.IsValid || !CcAngle.IsValid(angleRadians))
                    return null;
            }

            return CreateSurface(baseCurve, axisOfRevolution, angleRadians);
        }

        /// <summary>Creates a revolved surface from four edges and a line indicating the axis of revolution.</summary>
        /// <param name="outerCurves">Four curves that are simple curve kinds: CcLineSegment, CcCircleCurve, CcCircularArcCurve, CcEllipseCurve or CcNurbsCurve.</param>
        /// <param name="axisOfRevolution">The axis of revolution.</param>
        /// <param name="angleRadians">Angle in radians.</param>
        /// <returns>CcRevolvedSurface or null if not possible to create.</returns>
        public static CcRevolvedSurface Create(CcSimpleCurve[] outerCurves, CcLine axisOfRevolution,
            double angleRadians)
        {
            if (CcMessageLog.Active)
                CcMessageLog.Init(0, CcSurfaceType.Revolved, nameof(Create));

            if (outerCurves.Any(c => c is null))
            {
                if (CcMessageLog.Active)
                    CcMessageLog.AddError($"Revolved surface cannot have null edge.");
                return null;
            }

            if (outerCurves.Count() != 4)
            {
                if (CcMessageLog.Active)
                    CcMessageLog.AddError($"Revolved surface must have exactly four edges.");
                return null;
            }

            // If the base curve is a line segment then the target curve must also be a line segment
            if (outerCurves[0].CurveType != outerCurves[2].CurveType || outerCurves[1].CurveType != outerCurves[3].CurveType)
            {
                if (CcMessageLog.Active)
                    CcMessageLog.AddError($"Revolved surface must have same curve type of opposite curves.");
                return null;
            }

            // find the left and right curve
            bool leftCurve = false;
            bool rightCurve = false;
            bool topCurve = false;
            bool bottomCurve=false;

            // Each edge is rotated by the angle and compared with its opposite; the first match
            // fixes which edge is the base, checked in order 0, 1, 2, 3.
            var curve = outerCurves[0].DuplicateCurve();
            curve.Rotate(angleRadians, axisOfRevolution.Direction, axisOfRevolution.Position);
            if (curve.IsGeometricallySameAs(outerCurves[2], true))
                leftCurve = true;

            if(!leftCurve)
            {
                curve = outerCurves[1].DuplicateCurve();
                curve.Rotate(angleRadians, axisOfRevolution.Direction, axisOfRevolution.Position);
                if (curve.IsGeometricallySameAs(outerCurves[3], true))
                    rightCurve = true;
            }

            if(!leftCurve && !rightCurve)
            {
                curve = outerCurves[2].DuplicateCurve();
                curve.Rotate(angleRadians, axisOfRevolution.Direction, axisOfRevolution.Position);
                if (curve.IsGeometricallySameAs(outerCurves[0], true))
                    topCurve = true;
            }

            if(!leftCurve && !rightCurve && !topCurve)
            {
                curve = outerCurves[3].DuplicateCurve();
                curve.Rotate(angleRadians, axisOfRevolution.Direction, axisOfRevolution.Position);
                if (curve.IsGeometricallySameAs(outerCurves[1], true))
                    bottomCurve = true;
            }

            if (!leftCurve && !rightCurve && !topCurve && !bottomCurve)
            {
                if (CcMessageLog.Active)
                    CcMessageLog.AddError($"Not found a base curve of the revolved surface.");
                return null;
            }

            List<bool>? orientations;
            List<CcPoint>? vertices;
            // Two closed edges (full-turn arcs) need the sorting variant that handles closed
            // curves.
            var edgesValid = outerCurves.Count(c => c.IsClosed) == 2
                ? CcCurvesHelper.SortCurvesIncludingTwoClosed(outerCurves, out orientations, out vertices)
                : CcCurvesHelper.SortCurves(outerCurves, out orientations, out vertices);

            if (edgesValid is null || orientations is null || vertices is null)
                return null;

            // Create surface object
            CcRevolvedSurface surface = new();

            // First edge is used as BaseCurve, same index as leftCurve, rightCurve or topCurve
            // Find base edge to ensure proper orientation of vertices
            // Second Edge is the arc, if it does not have calculated angle then ignore it
            // Third edge is TargetCurve
            CcSimpleCurve? arc;
            CcSimpleCurve targetCurve;
            if (leftCurve)
            {
                surface.BaseCurve = outerCurves[0];
                arc = outerCurves[1];
                targetCurve = outerCurves[2];
            }
            else if (rightCurve)
            {
                surface.BaseCurve = outerCurves[1];
                arc = outerCurves[2];
                targetCurve = outerCurves[3];
            }
            else if (topCurve)
            {
                surface.BaseCurve = outerCurves[2];
                arc = outerCurves[3];
                targetCurve = outerCurves[0];
            }
            else
            {
                surface.BaseCurve = outerCurves[3];
                arc = outerCurves[0];
                targetCurve = outerCurves[1];
            }

            // Arc angle has to be same as input angle (between base curve and target curve)
            double arcAngle = (arc as CcCircularArcCurve)?.AngleRadians ?? angleRadians;
            if (!CcMath.EpsilonEquals(arcAngle, angleRadians, CcSettings.AngleTolerance) &&
                    !CcMath.EpsilonEquals(arcAngle, -angleRadians, CcSettings.AngleTolerance))
            {
                if (CcMessageLog.Active)
                    CcMessageLog.AddError($"Revolved surface must have a defined angle same as the intervening arc angle.");
                return null;
            }

            surface.Angle = angleRadians;
            surface.AxisOfRevolution = axisOfRevolution;

            CcSurfaceBrep surfaceBrep = new(surface);
            surface.Brep = surfaceBrep;

            // The box is the union of the two profile edges chosen by the base index.
            if (leftCurve|topCurve)
                surfaceBrep.BoundingBox = CcBoundingBox.Union(
                    outerCurves[0].BoundingBox, outerCurves[2].BoundingBox);
            else
                surfaceBrep.BoundingBox = CcBoundingBox.Union(
                    outerCurves[1].BoundingBox, outerCurves[3].BoundingBox);
            surfaceBrep.OuterBoundary.Edges.Add(outerCurves[0]);
            surfaceBrep.OuterBoundary.Edges.Add(outerCurves[1]);
            surfaceBrep.OuterBoundary.Edges.Add(outerCurves[2]);
            surfaceBrep.OuterBoundary.Edges.Add(outerCurves[3]);
            surfaceBrep.OuterBoundary.EdgesOrientations = orientations;
            // Coincident vertices from closed or degenerate edges are merged so each corner
            // appears once.
            surfaceBrep.OuterBoundary.Vertices = vertices.Distinct().ToList();

            // Shared endpoints on the axis are reused from the base curve so target and base hold
            // one vertex object.
            if (surface.BaseCurve.PointAtStart.EpsilonEquals(targetCurve.PointAtStart))
            {
                targetCurve.VertexAtStart = surface.BaseCurve.VertexAtStart;
                targetCurve.VertexAtStart.AddParent(targetCurve);
            }

            if (surface.BaseCurve.PointAtEnd.EpsilonEquals(targetCurve.PointAtEnd))
            {
                targetCurve.VertexAtEnd = surface.BaseCurve.VertexAtEnd;
                targetCurve.VertexAtEnd.AddParent(targetCurve);
            }

            surface.UpdateBrep(surfaceBrep);
            surfaceBrep.AddParent(surface);

            // If mesh creation fails, the brep's parent link is removed before returning null.
            if (!CreateMeshAndBOData(surface, CcSurfaceType.Revolved, nameof(Create)))
            {
                surfaceBrep.RemoveParent(surface);
                return null;
            }

            surface.IsValid = true;

            return surface;
        }

        #endregion

        #region Public properties

        /// <summary>Gets the base curve of revolution.</summary>
        public CcSimpleCurve BaseCurve { get; internal set; }

        /// <summary>Gets the target curve, which is the blend of source curve and the complete revolution.
        /// May be null in a surface that is under creation.</summary>
        public CcSimpleCurve? TargetCurve
        {
            get 
            {
                if (SurfaceBrep != null && SurfaceBrep.OuterBoundary != null && SurfaceBrep.OuterBoundary.Edges.Count == 4)
                {
                    // The target edge is opposite the base edge in the four-edge loop; adding 2
                    // with wrap gives, e.g., base index 3 → target 1.
                    int indx = SurfaceBrep.OuterBoundary.Edges.IndexOf(BaseCurve)+2;
                    if (indx > 3)
                        indx -= 4;
                    return SurfaceBrep.OuterBoundary.Edges[indx];
                }
                return null;
            }
        }

        /// <summary>Gets the line indicating the axis of revolution.
        /// An arrow points in the direction of the positive angle of revolution.</summary>
        public CcLine AxisOfRevolution { get; internal set; }

        /// <summary>Gets the angle in radians. Half of a circle is π.</summary>
        public double Angle { get; internal set; }

        /// <summary>Gets the type of surface.</summary>
        public override CcSurfaceType SurfaceType => CcSurfaceType.Revolved;

        /// <summary>Gets the type of T3D face.</summary>
        public override T3dFaceType T3dFaceType => T3dFaceType.Surface;

        public override bool IsQuad => SurfaceBrep.OuterBoundary.Vertices.Count == 4;

        public override bool IsPlanarQuad => IsQuad && IsPlanar;

        #endregion

        #region Public methods

        /// <summary>
        /// Detects whether a revolved surface's outer profile curve self-intersects during rotation,
        /// using an analytical method without any discretization.
        /// </summary>
        /// <param name="tolerance">Distance at which two profile points are considered coincident.</param>
        /// <param name="intersectionMesh">CcHighlightMesh containing the intersection points if intersected, null otherwise.</param>
        /// <returns>True if the surface self-intersects, false otherwise.</returns>
        public bool SelfIntersectsAnalytic(double tolerance, out CcHighlightMesh intersectionMesh)
        {
            intersectionMesh = null;

            if (BaseCurve is null || !BaseCurve.IsValid)
                return false;
            if (!AxisOfRevolution.IsValid || !CcAngle.IsValid(Angle))
                return false;

            int segmentsCount = BaseCurve.ApproximationSegmentsCount(CcSettings.SmoothingQuality);
            if (segmentsCount < 1)
                return false;

            CcPoint3d[] profileInput = BaseCurve.Approximate(segmentsCount, false);
            if (profileInput is null || profileInput.Length < 2)
                return false;

            // A sweep beyond a full turn overlaps itself regardless of profile shape, so every
            // sampled profile point is reported.
            if (Math.Abs(Angle) > CcAngle.DoublePI + CcSettings.AngleTolerance)
            {
                CcHighlightMesh x = new()
                {
                    PointsVertices = new(profileInput.ToList())
                };

                intersectionMesh = x;

                return true;
            }

            // Two samples give one segment, and the pair loop needs segments at least two apart,
            // so fewer than three points cannot cross.
            if (profileInput.Length < 3)
                return false;

            // Cylindrical (ρ, z) coordinates per sample: ρ = distance from axis, z = axial position.
            int count = profileInput.Length;
            CcPoint3d[] profile = new CcPoint3d[count];
            var axisDir = AxisOfRevolution.Direction.ToUnitVector();
            var axisOrigin = AxisOfRevolution.Position;

            for (int i = 0; i < count; i++)
            {
                var closest = AxisOfRevolution.ClosestPoint(profileInput[i]);
                double rho = profileInput[i].DistanceTo(closest);
                double z = CcVector3d.DotProduct(profileInput[i] - axisOrigin, axisDir);
                profile[i] = new CcPoint3d(rho, z, 0.0);
            }

            int segs = count - 1;
            var profSegments = new CcLineSegment[segs];
            var boxes = new CcBoundingBox[segs];

            for (int i = 0; i < segs; i++)
            {
                profSegments[i] = new CcLineSegment(profile[i], profile[i + 1]);
                var box = profSegments[i].BoundingBox!;
                box.Inflate(tolerance);
                boxes[i] = box;
            }

            ConcurrentBag<CcPoint3d> crossingPoints = new();
            // Each iteration only reads shared arrays and adds to a concurrent bag, so the order
            // of reported points is not fixed.
            Parallel.For(0, segs, (i) =>
            {
                var s1 = profSegments[i];
                if (s1.Length < tolerance)
                    return;

                // Neighbouring segments share an endpoint and would always count as touching.
                for (int j = i + 2; j < segs; j++) // i+2 skips adjacent pairs
                {
                    if (!boxesOverlap(boxes[i], boxes[j]))
                        continue;

                    var s2 = profSegments[j];
                    if (s2.Length < tolerance)
                        continue;

                    double u, v;
                    if (s1.MinimumDistanceTo(s2, out u, out v) > tolerance)
                        continue;

                    // Hits within 1e-6 of a segment end in parameter are treated as shared
                    // vertices, not crossings.
                    if (u <= 1e-6 || u >= 1 - 1e-6 || v <= 1e-6 || v >= 1 - 1e-6)
                        continue;

                    // The reported point is mapped back onto the original 3D profile using
                    // parameter u, not the (ρ, z) coordinates.
                    crossingPoints.Add(profileInput[i] + (profileInput[i + 1] - profileInput[i]) * u);
                }
            });

            if (crossingPoints.IsEmpty)
                return false;

            CcHighlightMesh m = new()
            {
                PointsVertices = new(crossingPoints.ToList())
            };

            intersectionMesh = m;

            return true;
        }

        /// <summary>
        /// Detects whether a revolved surface's outer profile curve self-intersects during rotation,
        /// using an analytical method without any discretization.
        /// </summary>
        /// <param name="tolerance">Distance at which two profile points are considered coincident.</param>
        /// <returns>True if the surface self-intersects, false otherwise.</returns>
        public bool SelfIntersectsAnalytic(double tolerance)
            => SelfIntersectsAnalytic(tolerance, out _);


        ///  <summary>Checks whether two bounding boxes overlap along all three axes.</summary>
        private static bool boxesOverlap(CcBoundingBox a, CcBoundingBox b) =>
            a.Min.X <= b.Max.X && a.Max.X >= b.Min.X &&
            a.Min.Y <= b.Max.Y && a.Max.Y >= b.Min.Y &&
            a.Min.Z <= b.Max.Z && a.Max.Z >= b.Min.Z;

        /// <summary>
        /// Replace the edge in the surface's outer boundary specified at index with the edge given, reverse orientation of the new edge if needed.
        /// </summary>
        /// <param name="newEdge">The edge to put.</param>
        /// <param name="index">The index where to put.</param>
        /// <param name="orientation">The orientation of the new edge.</param>
        /// <returns>True if succeeded, false otherwise.</returns>
        public override bool ReplaceOuterBoundaryEdge(CcSimpleCurve newEdge, int index, bool orientation)
        {
            // The check happens before replacement, because afterwards the old edge is no longer
            // at that index.
            bool isBaseCurve = ReferenceEquals(BaseCurve, SurfaceBrep.OuterBoundary.Edges[index]);   // Prepare BaseCurve replacement
            bool wasChanged = base.ReplaceOuterBoundaryEdge(newEdge, index, orientation);
            if (wasChanged && isBaseCurve)
            {
                BaseCurve = newEdge;
            }
            return wasChanged;
        }

        /// <summary>
        /// Replace all the edges in the surface's outer boundary at index with the lists given.
        /// Does NOT check or orient connecting curves properly if not the same on both edges.
        /// </summary>
        /// <param name="newEdges">The list of edges to put.</param>
        /// <param name="newOrientations">The list of the respective edges orientation.</param>
        /// <returns>True if succeeded, false otherwise.</returns>
        /// <remarks>
        /// - Warning! Replaces whole boundary, is able to replace any quadrifocal boundary to another.
        /// - Supports quadrifocal boundaries only.
        /// - Changes curve types and orientations.
        /// - Both lists must have same items count.
        /// </remarks>
        public override bool ReplaceAllOuterBoundaryEdges(List<CcSimpleCurve> newEdges, List<bool> newOrientations)
        {
            // BaseCurve is tracked by index since the edge objects are replaced.
            int cachedIndex = SurfaceBrep.OuterBoundary.Edges.IndexOf(BaseCurve);   // Determine original index of BaseCurve

            if (base.ReplaceAllOuterBoundaryEdges(newEdges, newOrientations))   // Attempt replacement
            {
                BaseCurve = SurfaceBrep.OuterBoundary.Edges[cachedIndex];   // Update BaseCurve
                return true;
            }
            return false;
        }

        #endregion

        #region Protected methods

        internal override CcBrep CreateBrep()
        {
            CcSurfaceBrep surfaceBrep = new(this);

            // Create target curve
            CcSimpleCurve targetCurve = TargetCurve ?? BaseCurve.DuplicateCurve() as CcSimpleCurve;

            if (TargetCurve is null)
            {
                targetCurve.Rotate(Angle, AxisOfRevolution.Direction, AxisOfRevolution.Position);
            }

            targetCurve!.Brep.SetResolved();

            // A target that lands back on the base curve for anything but a full turn collapses
            // the surface, so creation fails.
            if (CcAngle.DoublePI != Angle && targetCurve.IsGeometricallySameAs(BaseCurve, false))
            {
                return null;
            }

            if (TargetCurve is null)
            {
                // When an end of the base curve lies on the axis, rotation leaves it in place, so
                // base and target share that vertex instead of holding two coincident ones.
                if (BaseCurve.PointAtStart.EpsilonEquals(targetCurve.PointAtStart))
                {
                    targetCurve.VertexAtStart.RemoveParent(targetCurve);
                    targetCurve.VertexAtStart = BaseCurve.VertexAtStart;
                    targetCurve.VertexAtStart.AddParent(targetCurve);
                }

                if (BaseCurve.PointAtEnd.EpsilonEquals(targetCurve.PointAtEnd))
                {
                    targetCurve.VertexAtEnd.RemoveParent(targetCurve);
                    targetCurve.VertexAtEnd = BaseCurve.VertexAtEnd;
                    targetCurve.VertexAtEnd.AddParent(targetCurve);
                }
            }

            CcPoint3d baseStart = BaseCurve.VertexAtStart.Location;
            CcPoint3d baseEnd = BaseCurve.VertexAtEnd.Location;

            // segment A,B of edge 1 of the outer boundary
            CcSimpleCurve edge0 = default;

            // make an arc from vertex on base end to target end
            var AxisBasePoint = AxisOfRevolution.ClosestPoint(baseEnd);
            // A base endpoint on the axis gives a zero-radius arc; the point form is used for that
            // degenerate edge.
            if (AxisBasePoint.EpsilonEquals(baseEnd))
            {
                edge0 = CcCircularArcCurve.Create(AxisBasePoint, Angle);
            }
            else
            {
                double radius = baseEnd.DistanceTo(AxisBasePoint);
                edge0 = CcCircularArcCurve.Create(
                    CcPlane.CreateFromXZ(AxisBasePoint,
                    baseEnd - AxisBasePoint,
                    AxisOfRevolution.Direction), radius, Angle);
            }
            // On failure, the parent links added to the shared base vertices for the target curve
            // are undone, so the base curve carries no dangling parents.
            if (edge0 is null)
            {
                if (BaseCurve.VertexAtStart.Parents.Contains(targetCurve))
                {
                    BaseCurve.VertexAtStart.RemoveParent(targetCurve);
                }
                if (BaseCurve.VertexAtEnd.Parents.Contains(targetCurve))
                {
                    BaseCurve.VertexAtEnd.RemoveParent(targetCurve);
                }
                return null;
            }

            BaseCurve.VertexAtEnd.AddParent(edge0);
            targetCurve.VertexAtEnd.AddParent(edge0);

            edge0.VertexAtStart = BaseCurve.VertexAtEnd;
            edge0.VertexAtEnd = targetCurve.VertexAtEnd;

            // segment C,D of edge 3 of the outer Boundary
            CcSimpleCurve edge3 = default;

            // make an arc from vertex on target to the base
            AxisBasePoint = AxisOfRevolution.ClosestPoint(baseStart);
            if (AxisBasePoint.EpsilonEquals(baseStart))
            {
                edge3 = CcCircularArcCurve.Create(AxisBasePoint, Angle);
            }
            else
            {
                double radius = baseStart.DistanceTo(AxisBasePoint);
                edge3 = CcCircularArcCurve.Create(
                    CcPlane.CreateFromXZ(AxisBasePoint,
                    baseStart - AxisBasePoint,
                    AxisOfRevolution.Direction), radius, Angle);
            }
            if (edge3 is null)
            {
                if (BaseCurve.VertexAtStart.Parents.Contains(targetCurve))
                {
                    BaseCurve.VertexAtStart.RemoveParent(targetCurve);
                }
                if (BaseCurve.VertexAtEnd.Parents.Contains(targetCurve))
                {
                    BaseCurve.VertexAtEnd.RemoveParent(targetCurve);
                }
                return null;
            }

            BaseCurve.VertexAtStart.AddParent(edge3);
            targetCurve.VertexAtStart.AddParent(edge3);

            edge3.VertexAtStart = BaseCurve.VertexAtStart;
            edge3.VertexAtEnd = targetCurve.VertexAtStart;

            // fill OuterBoundary data with edges data
            surfaceBrep.OuterBoundary.Edges.Add(BaseCurve);
            surfaceBrep.OuterBoundary.Edges.Add(edge0);
            surfaceBrep.OuterBoundary.Edges.Add(targetCurve);
            surfaceBrep.OuterBoundary.Edges.Add(edge3);
            // Base and first arc run forward; target and closing arc are stored reversed so the
            // loop goes base start, base end, target end, target start.
            surfaceBrep.OuterBoundary.EdgesOrientations = new List<bool> { true, true, false, false };
            surfaceBrep.OuterBoundary.Vertices.Add(BaseCurve.VertexAtStart);
            surfaceBrep.OuterBoundary.Vertices.Add(BaseCurve.VertexAtEnd);
            surfaceBrep.OuterBoundary.Vertices.Add(targetCurve.VertexAtEnd);
            surfaceBrep.OuterBoundary.Vertices.Add(targetCurve.VertexAtStart);

            surfaceBrep.OuterBoundary.LoadVerticesFromEdges();

            if (!UpdateBrep(surfaceBrep))
            {
                if (BaseCurve.VertexAtStart.Parents.Contains(targetCurve))
                {
                    BaseCurve.VertexAtStart.RemoveParent(targetCurve);
                }
                if (BaseCurve.VertexAtEnd.Parents.Contains(targetCurve))
                {
                    BaseCurve.VertexAtEnd.RemoveParent(targetCurve);
                }
                // Undoes every parent link this method added before returning null.
                BaseCurve.VertexAtEnd.RemoveParent(edge0);
                targetCurve.VertexAtEnd.RemoveParent(edge0);
                BaseCurve.VertexAtStart.RemoveParent(edge3);
                targetCurve.VertexAtStart.RemoveParent(edge3);
                return null;
            }

            return surfaceBrep;
        }

        /// <summary>Updates the brep.</summary>
        public override bool UpdateBrep(CcBrep brep)
        {
            CcSurfaceBrep surfaceBrep = brep as CcSurfaceBrep;

            int index = surfaceBrep.OuterBoundary.Edges.IndexOf(BaseCurve);

            var targetCurve = surfaceBrep.OuterBoundary.Edges[index].DuplicateCurve() as CcSimpleCurve;
            // The profile turned by half the angle gives the centroid and normal; quarter and
            // three-quarter copies widen the box to cover the bulge between the edges.
            targetCurve.Rotate(Angle * .5, AxisOfRevolution.Direction, AxisOfRevolution.Position);

            var edge1 = surfaceBrep.OuterBoundary.Edges[index].DuplicateCurve();
            var edge2 = surfaceBrep.OuterBoundary.Edges[index].DuplicateCurve();
            edge1.Rotate(Angle * .25, AxisOfRevolution.Direction, AxisOfRevolution.Position);
            edge2.Rotate(Angle * .75, AxisOfRevolution.Direction, AxisOfRevolution.Position);

            // determine point of createSimpleCurveHorizontal between BaseCurve and TargetCurve
            var midPoint = surfaceBrep.OuterBoundary.Edges[index].PointAtMid;
            var closestPoint = AxisOfRevolution.ClosestPoint(midPoint);

            CcSimpleCurve centerPointCurve;
            // make an arc starting and ending on middle point, of radius base curve middle point - closest point
            // and of certain angle
            if (closestPoint.EpsilonEquals(midPoint))
            {
                centerPointCurve = CcCircularArcCurve.Create(closestPoint, Angle);
            }
            else
            {
                var radius = midPoint.DistanceTo(closestPoint);
                var arcPlane = CcPlane.CreateFromXZ(closestPoint, midPoint - closestPoint, AxisOfRevolution.Direction);
                centerPointCurve = CcCircularArcCurve.Create(arcPlane, radius, Angle);
            }

            // update bbox by including bbox of newly created cylinder base, edge1, edge2 and targetCurve ("1/4" and "3/4" of revolution)
            var bbox = surfaceBrep.OuterBoundary.Edges[0].BoundingBox;
            // Degenerate arcs at the axis have zero length and are left out of the box.
            if (surfaceBrep.OuterBoundary.Edges[1].Length > CcSettings.ZeroTolerance)
            {
                bbox.Update(surfaceBrep.OuterBoundary.Edges[1].BoundingBox);
            }
            bbox.Update(surfaceBrep.OuterBoundary.Edges[2].BoundingBox);
            if (surfaceBrep.OuterBoundary.Edges[3].Length > CcSettings.ZeroTolerance)
            {
                bbox.Update(surfaceBrep.OuterBoundary.Edges[3].BoundingBox);
            }
            if (centerPointCurve is not null)
            {
                bbox.Update(centerPointCurve.BoundingBox);
            }
            bbox.Update(edge1.BoundingBox);
            bbox.Update(edge2.BoundingBox);
            surfaceBrep.BoundingBox = bbox;

            surfaceBrep.Centroid = targetCurve.PointAtMid;

            // The mid tangent is flipped when the base edge runs reversed, so the normal keeps a
            // fixed side relative to loop direction.
            var x = surfaceBrep.OuterBoundary.EdgesOrientations[index] ? targetCurve.TangentAtMid : -targetCurve.TangentAtMid;
            var y = centerPointCurve.TangentAtMid;
            var plane = CcPlane.CreateFromXY(CcPoint3d.Origin, x, y);
            surfaceBrep.NormalAtCentroid = plane.ZAxis;

            var poly = CcSurfaceAnalyzer.CreateOutlinePolyline(surfaceBrep.OuterBoundary.Edges,
                surfaceBrep.OuterBoundary.EdgesOrientations);

            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, nameof(UpdateBrep));
                CcMessageLog.ValidatePolylineSelfIntersecting(poly, true);
                if (CcMessageLog.HasErrors)
                    return false;
            }
            else
            {
                if (poly.SelfIntersects())
                    return false;
            }

            // Plane is set only when the outline is planar; ValidateVectorV1 relies on this to
            // choose the planar path.
            if (poly.TryGetPlane(out var planeX))
                surfaceBrep.Plane = planeX;

            surfaceBrep.SurfaceBrepType = CcSurfaceBrepType.Revolved;

            surfaceBrep.CalculateAreaFromMesh();

            return true;
        }

        /// <summary>Duplicates the surface.</summary>
        /// <param name="copyHoles">True to copy the holes, null otherwise.</param>
        /// <returns>The duplicate surface.</returns>
        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            if (!IsValid)
                return null;

            return new CcRevolvedSurface(this, copyHoles);
        }

        /// <summary>Gets the geometric validity of the surface.</summary>
        protected override bool GetIsValid()
        {
            if (BaseCurve is null || !BaseCurve.IsValid)
                return false;

            if (!AxisOfRevolution.IsValid)
                return false;

            if (!CcAngle.IsValid(Angle))
                return false;

            return true;
        }

        /// <summary>Validates the object.</summary>
        protected override void ValidateObject()
        {

        }

        /// <summary>Rotates the object.</summary>
        /// <param name="angleRadians">The angle of rotation in radians.</param>
        /// <param name="rotationAxis">The rotation axis.</param>
        /// <param name="rotationCenter">The rotation center.</param>
        protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            base.RotateObject(angleRadians, rotationAxis, rotationCenter);

            var axisOfRevolution = AxisOfRevolution;
            // The axis is changed only when its own transform succeeds and stays valid; otherwise
            // the old axis is kept while base geometry is still transformed.
            if (!axisOfRevolution.Rotate(angleRadians, rotationAxis, rotationCenter))
                return;
            if (!axisOfRevolution.IsValid)
                return;

            AxisOfRevolution = axisOfRevolution;
        }

        /// <summary>Translates the object.</summary>
        /// <param name="translationVector">The translation vector.</param>
        protected override void TranslateObject(CcVector3d translationVector)
        {
            base.TranslateObject(translationVector);

            var axisOfRevolution = AxisOfRevolution;
            if (!axisOfRevolution.Translate(translationVector))
                return;
            if (!axisOfRevolution.IsValid)
                return;

            AxisOfRevolution = axisOfRevolution;
        }

        /// <summary>Scales the object.</summary>
        /// <param name="scaleCenter">The scale center.</param>
        /// <param name="scaleVector">The scale vector.</param>
        protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            base.ScaleObject(scaleCenter, scaleVector);

            var axisOfRevolution = AxisOfRevolution;
            if (!axisOfRevolution.Scale(scaleCenter, scaleVector))
                return;
            if (!axisOfRevolution.IsValid)
                return;
            AxisOfRevolution = axisOfRevolution;
        }

        /// <summary>Transforms the object.</summary>
        /// <param name="tMatrix">The transformation matrix.</param>
        protected override void TransformObject(ref CcTMatrix tMatrix)
        {
            base.TransformObject(ref tMatrix);

            var axisOfRevolution = AxisOfRevolution;
            if (! axisOfRevolution.Transform(ref tMatrix))
                return;
            if (!axisOfRevolution.IsValid)
                return;

            AxisOfRevolution = axisOfRevolution;
        }

        internal override void CreateLCSs(CcShell2dProperties shellProperties)
        {
            base.CreateLCSs(shellProperties);
        }

        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            if (Plane.IsValid)
            {
                ValidateVectorV1Planar(shellProperties);
            }
            else
            {
                // Non-planar revolved faces check the vector against their spline form; an invalid
                // conversion marks the shell properties invalid.
                var nurbs = ToNurbsSurface(true);
                if (!nurbs.IsValid)
                {
                    shellProperties.IsValid = false;
                    return;
                }
                nurbs.ValidateVectorV1(shellProperties);
            }
        }

        /// <summary>
        /// Returns a string representation 
        /// </summary>
        public override string ToString()
        {
            return FormattableString.Invariant($"Revolved surface ID={Id} (base curve={BaseCurve.Id}, angle={Angle}, axis position=({AxisOfRevolution.Position.X}, {AxisOfRevolution.Position.Y}, {AxisOfRevolution.Position.Z}), axis direction=({AxisOfRevolution.Direction.X}, {AxisOfRevolution.Direction.Y}, {AxisOfRevolution.Direction.Z}))");
        }

        /// <summary>
        /// Index i counts from the end of the control point arrays, matching the reversed order
        /// used when filling surface rows.
        /// </summary>
        private CcCircularArc createArcBetweenMidControlPoints(CcNurbsCurve baseCurve, CcNurbsCurve targetCurve, int i)
        {
            CcControlPoint baseCurvePoint = baseCurve.ControlPoints[baseCurve.ControlPointsCount - 1 - i];
            CcPoint3d baseCurvePointLocation = baseCurvePoint.Location;
            CcControlPoint targetCurvePoint = targetCurve.ControlPoints[targetCurve.ControlPointsCount - 1 - i];
            CcPoint3d targetCurvePointLocation = targetCurvePoint.Location;
            CcPlane vcsPlane = CcPlane.CreateFromXZ(baseCurvePointLocation, targetCurvePointLocation - baseCurvePointLocation, AxisOfRevolution.Direction);
            CcLineSegment AxisSegment = new(AxisOfRevolution.Position, AxisOfRevolution.Position + AxisOfRevolution.Direction);
            // The arc centre is where the axis meets the plane through the base point, spanned by
            // the chord to the target point and the axis direction.
            CcIntersection.LinePlane(AxisSegment, vcsPlane, false, out double t);
            CcPoint3d axisPoint = AxisSegment.PointAt(t);
            double radius = (axisPoint - baseCurvePointLocation).Length;
            CcVector3d plane_x = baseCurvePointLocation - axisPoint;
            CcVector3d plane_y = targetCurvePointLocation - axisPoint;
            double angle = CcVector3d.Angle(plane_x, plane_y); // Angle between baseCurvePointLocation - axisPoint and targetCurvePointLocation - axisPoint
            CcPlane arcPlane;
            // When the two radius vectors are opposite, their cross product degenerates, so the
            // plane is built from the axis direction instead.
            if (CcMath.EpsilonEquals(angle, Math.PI, CcSettings.AngleTolerance) || CcMath.EpsilonEquals(angle, -Math.PI, CcSettings.AngleTolerance))
            {
                arcPlane = CcPlane.CreateFromXZ(axisPoint, plane_x, -AxisOfRevolution.Direction);
            }
            else
            {
                arcPlane = new CcPlane(axisPoint, plane_x, plane_y);
            }
            // At half a turn or more, the plane is flipped so the arc runs the positive Angle way
            // rather than the shorter way round.
            if(Angle >= Math.PI - CcSettings.AngleTolerance || Angle <= -Math.PI + CcSettings.AngleTolerance)
            {
                arcPlane.Reverse(); // Reverse angle direction when Angle is larger than half circle
            }
            return new CcCircularArc(arcPlane, radius, Angle);
        }

        /// <summary>
        /// Converts the surface to a NurbsSurface.
        /// </summary>
        /// <param name="createNewBoundary">True to create a new surface boundary (safer), 
        /// false to use the same outer boundary objects in the new NurbsSurface created (faster).</param>
        public CcNurbsSurface ToNurbsSurface(bool createNewBoundary)
        {
            // Creating NurbsSurface from Revolved surface with ToNurbsSurface method

            // Length of u-axis is 4, v-axis is equal to base curve control point lenght
            // Curve degree in u-axis is 3, in v-axis is equal to base curve degree

            // Create new knot vector and control points for Nurbs curve that is used to create the Nurbs surface
            // The order of edges does not correspond to how the surface is actually made.
            CcNurbsCurve baseCurve = SurfaceBrep.OuterBoundary.Edges[0].ToCcNurbsCurve(createNewBoundary);
            if (!SurfaceBrep.OuterBoundary.EdgesOrientations[0])
                baseCurve.Reverse();
            CcNurbsCurve midCurve1 = SurfaceBrep.OuterBoundary.Edges[1].ToCcNurbsCurve(createNewBoundary);
            if (!SurfaceBrep.OuterBoundary.EdgesOrientations[1])
                midCurve1.Reverse();
            CcNurbsCurve targetCurve = SurfaceBrep.OuterBoundary.Edges[2].ToCcNurbsCurve(createNewBoundary);
            if (SurfaceBrep.OuterBoundary.EdgesOrientations[2])
                targetCurve.Reverse();
            CcNurbsCurve midCurve2 = SurfaceBrep.OuterBoundary.Edges[3].ToCcNurbsCurve(createNewBoundary);
            if (SurfaceBrep.OuterBoundary.EdgesOrientations[3])
                midCurve2.Reverse();
            
            baseCurve.NormalizeKnotVector();
            targetCurve.NormalizeKnotVector();
            midCurve1.NormalizeKnotVector();
            midCurve2.NormalizeKnotVector();

            // Create NurbsSurface
            int baseIdx = SurfaceBrep.OuterBoundary.Edges.IndexOf(BaseCurve);
            // The lambda's parameter is the Rhino surface being filled, whatever its name says.
            // When BaseCurve sits at index 0 or 2, the base curve runs along U and the arcs along
            // V; otherwise the roles swap.
            Action<Rhino.Geometry.NurbsSurface> FiillSurfaceCtrlPoints = isBaseHorizontal =>
            {
                if (baseIdx == 0 || baseIdx == 2)
                {
                    // Base, mid and target curves are created to be horizontal edges
                    for (int i = 0; i < baseCurve.KnotsCount; i++)
                    {
                        isBaseHorizontal.KnotsU[i] = baseCurve.Knots[i];
                    }
                    for (int i = 0; i < baseCurve.ControlPointsCount; i++)
                    {
                        // Base control points are written in reverse index order, so the first
                        // surface row starts at the base curve's last control point.
                        isBaseHorizontal.Points.SetControlPoint(i, 0, baseCurve.ControlPoints[baseCurve.ControlPointsCount - i - 1]);
                    }
                    for (int i = 0; i < targetCurve.ControlPointsCount; i++)
                    {
                        isBaseHorizontal.Points.SetControlPoint(i, isBaseHorizontal.Points.CountV - 1, targetCurve.ControlPoints[targetCurve.ControlPointsCount - i - 1]);
                    }
                    for (int i = 0; i < midCurve1.ControlPointsCount; i++)
                    {
                        isBaseHorizontal.Points.SetControlPoint(0, i, midCurve1.ControlPoints[i]);
                    }
                    for (int i = 0; i < midCurve2.ControlPointsCount; i++)
                    {
                        isBaseHorizontal.Points.SetControlPoint(isBaseHorizontal.Points.CountU - 1, i, midCurve2.ControlPoints[i]);
                    }
                }
                else
                {
                    // Base, mid and target curves are created to be vertical edges
                    for (int i = 0; i < baseCurve.KnotsCount; i++)
                    {
                        isBaseHorizontal.KnotsV[i] = baseCurve.Knots[i];
                    }
                    for (int i = 0; i < baseCurve.ControlPointsCount; i++)
                    {
                        isBaseHorizontal.Points.SetControlPoint(0, i, baseCurve.ControlPoints[baseCurve.ControlPointsCount - i - 1]);
                    }
                    for (int i = 0; i < targetCurve.ControlPointsCount; i++)
                    {
                        isBaseHorizontal.Points.SetControlPoint(isBaseHorizontal.Points.CountU - 1, i, targetCurve.ControlPoints[targetCurve.ControlPointsCount - i - 1]);
                    }
                    for (int i = 0; i < midCurve1.ControlPointsCount; i++)
                    {
                        isBaseHorizontal.Points.SetControlPoint(i, 0, midCurve1.ControlPoints[i]);
                    }
                    for (int i = 0; i < midCurve2.ControlPointsCount; i++)
                    {
                        isBaseHorizontal.Points.SetControlPoint(i, isBaseHorizontal.Points.CountV - 1, midCurve2.ControlPoints[i]);
                    }
                }
            };

            // Create 3x3 surface
            Rhino.Geometry.NurbsSurface nurbsSurface;
            // Three control points on both side arcs means one rational quadratic span; any other
            // count falls through to the four-point layout, which assumes exactly four.
            if (midCurve1.ControlPointsCount == 3 && midCurve2.ControlPointsCount == 3)
            {
                if (baseIdx == 0 || baseIdx == 2)
                {
                    // The arguments are dimension 3, rational, order in U, order in V, count in U,
                    // count in V; the side arcs are always order 3 (degree 2).
                    nurbsSurface = Rhino.Geometry.NurbsSurface.Create(3, true, baseCurve.Degree + 1, 3, baseCurve.ControlPointsCount, 3);
                }
                else
                {
                    // isBaseHorizontal = false
                    nurbsSurface = Rhino.Geometry.NurbsSurface.Create(3, true, 3, baseCurve.Degree + 1, 3, baseCurve.ControlPointsCount);
                }
                FiillSurfaceCtrlPoints(nurbsSurface); // Fill control point

                // Manually fill center mid-spans to properly define center of circles
                if (baseIdx == 0 || baseIdx == 2)
                {
                    // Quadratic single-span knots in Rhino's form without end multiplicity: {0, 0,
                    // 1, 1}. For the four-point branch the vector is {0, 0, 0.5, 1, 1}.
                    for (int i = 0; i < 2; i++)
                    {
                        nurbsSurface.KnotsV[i] = 0;
                    }
                    for (int i = 2; i < 4; i++)
                    {
                        nurbsSurface.KnotsV[i] = 1;
                    }
                }
                else
                {
                    // isBaseHorizontal = false
                    for (int i = 0; i < 2; i++)
                    {
                        nurbsSurface.KnotsU[i] = 0;
                    }
                    for (int i = 2; i < 4; i++)
                    {
                        nurbsSurface.KnotsU[i] = 1;
                    }
                }
                
                // Create arcs between midpoints:
                // tangent vector at the end of the cirlcle arc is perpendicular to the
                // radius vector of the circle
                for (int c = 1; c < baseCurve.ControlPointsCount - 1; c++)
                {
                    CcCircularArc arc = createArcBetweenMidControlPoints(baseCurve, targetCurve, c);
                    Rhino.Geometry.NurbsCurve arNurbsCurve = arc.ToNurbsCurve();
                    CcControlPoint normalControlPoint = baseCurve.ControlPoints[baseCurve.ControlPointsCount - 1 - c];
                    // The interior weight is the base control point weight times the side arc's
                    // middle weight, so each row keeps the same rational arc shape scaled by its
                    // profile weight.
                    CcControlPoint arcMidControlPoint = new((CcPoint3d)arNurbsCurve.Points[1].Location, normalControlPoint.Weight * midCurve1.ControlPoints[1].Weight);
                    if (baseIdx == 0 || baseIdx == 2)
                    {
                        // isBaseHorizontal = true:
                        nurbsSurface.Points.SetControlPoint(c, 1, arcMidControlPoint);
                    }
                    else
                    {
                        // isBaseHorizontal = false:
                        nurbsSurface.Points.SetControlPoint(1, c, arcMidControlPoint);
                    }
                }
            }
            else
            {
                // Create 3x4 surface
                if (baseIdx == 0 || baseIdx == 2)
                {
                    nurbsSurface = Rhino.Geometry.NurbsSurface.Create(3, true, baseCurve.Degree + 1, 3, baseCurve.ControlPointsCount, 4);
                }
                else
                {
                    // isBaseHorizontal = false
                    nurbsSurface = Rhino.Geometry.NurbsSurface.Create(3, true, 3, baseCurve.Degree + 1, 4, baseCurve.ControlPointsCount);
                }
                FiillSurfaceCtrlPoints(nurbsSurface); // Fill control point

                // Manually fill center mid-spans to properly define center of circles
                if (baseIdx == 0 || baseIdx == 2)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        nurbsSurface.KnotsV[i] = 0;
                    }
                    nurbsSurface.KnotsV[2] = 0.5;
                    for (int i = 3; i < 5; i++)
                    {
                        nurbsSurface.KnotsV[i] = 1;
                    }
                }
                else
                {
                    // isBaseHorizontal = false
                    for (int i = 0; i < 2; i++)
                    {
                        nurbsSurface.KnotsU[i] = 0;
                    }
                    nurbsSurface.KnotsU[2] = 0.5;
                    for (int i = 3; i < 5; i++)
                    {
                        nurbsSurface.KnotsU[i] = 1;
                    }
                }

                // Fill 2 arcs between midpoints:
                // For a 4-points equation of circle to be correct, there must be 4 constraints on the circle equation:
                // three are the points themselves but the fourth constraint is that tangent vectors at the end of the cirlcle arc
                // must be perpendicular to the outwards pointing radius vector.
                // From the 4 constraints we can derive the formula for the control points
                for (int c = 1; c < baseCurve.ControlPointsCount - 1; c++)
                {
                    CcControlPoint normalControlPoint = baseCurve.ControlPoints[baseCurve.ControlPointsCount - 1 - c];
                    CcCircularArc arc = createArcBetweenMidControlPoints(baseCurve, targetCurve, c);
                    // This circular arc is base-edge(normalControlPoint)-cntrl_pt-target
                    // We need points on perpedicular tangents at start and end of circular arc

                    var v0 = arc.TangentAt(arc.AngleDomain.T0);
                    var v1 = arc.TangentAt(arc.AngleDomain.Mid);
                    var v2 = arc.TangentAt(arc.AngleDomain.T1);
                    CcPoint3d currentCntrlPoint1, currentCntrlPoint2, dummy;
                    CcIntersection.LineLine(arc.StartPoint, v0, arc.MidPoint, v1, out currentCntrlPoint1, out dummy, CcSettings.CoordinateTolerance);
                    CcIntersection.LineLine(arc.EndPoint, v2, arc.MidPoint, v1, out currentCntrlPoint2, out dummy, CcSettings.CoordinateTolerance);
                    CcControlPoint outerControlPoint1 = new(currentCntrlPoint1, normalControlPoint.Weight * midCurve1.ControlPoints[1].Weight);
                    // The second point takes the weight of the side arc's third control point, so
                    // it matches the side arc's weight at the same index.
                    CcControlPoint outerControlPoint2 = new(currentCntrlPoint2, normalControlPoint.Weight * midCurve1.ControlPoints[2].Weight);
                    
                    // Fill 2 mid-edge control points to create surface the way we want it
                    if (baseIdx == 0 || baseIdx == 2)
                    {    
                        // isBaseHorizontal = true:
                        nurbsSurface.Points.SetControlPoint(c, 1, outerControlPoint1);
                        nurbsSurface.Points.SetControlPoint(c, 2, outerControlPoint2);
                    }
                    else
                    {
                        // isBaseHorizontal = false:
                        nurbsSurface.Points.SetControlPoint(1, c, outerControlPoint1);
                        nurbsSurface.Points.SetControlPoint(2, c, outerControlPoint2);
                    }
                }
            }
            // The result is built from the four boundary edges in stored order, not from
            // BaseCurve; orientation flags decide reversal (edges 0 and 1 reversed when false,
            // edges 2 and 3 when true) so opposite edges run the same way before their control
            // points are copied.
            return CcNurbsSurface.Create(true, nurbsSurface);
        }

        #endregion
    }
}
