/*
 * Models a surface swept by translating a base curve along a fixed extrusion vector, stored as a
 * four-edge outer boundary: the base curve, a side line, the translated target curve and a second
 * side line. Factory methods either start from one curve and a vector (CreateSurface then
 * CreateGeometry) or take four ready-made curves and find the base by translating each curve onto
 * its opposite. CreateBrep and the four-curve Create both hand the boundary to UpdateBrep, which
 * derives the box, centroid, area, normal, plane and brep type. The edge-replacement overrides
 * keep BaseCurve pointing at the edge in the base slot, and the remaining members test
 * self-intersection, apply scale and rotation to the vector and convert to a NURBS surface.
 */
using CALMENO.GeometryLibrary.Localization;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace CALMENO.GeometryLibrary
{
    [DebuggerDisplay("Extruded surface Id = {Id}, Edges = {SurfaceBrep.OuterBoundary.Edges.Count}, Vertices = {SurfaceBrep.OuterBoundary.Vertices.Count}")]
    public sealed class CcExtrudedSurface : CcSurface, IToCcNurbsSurface<CcSurface>
    {
        #region Constructors.

        /// <summary>
        /// Used only by the factories, which assign BaseCurve and ExtrusionVector themselves after
        /// the new face id is taken.
        /// </summary>
        private CcExtrudedSurface() : base(CcGlobals.NewFaceId())
        {
        }

        private CcExtrudedSurface(CcExtrudedSurface surface, bool copyHoles) : base(surface, copyHoles)
        {
            // BaseCurve is re-resolved by position: the slot the source's base curve holds in the
            // source boundary is used to pick the edge at the same slot in this surface's
            // boundary, so the copy points at an edge of its own boundary.
            var i = surface.SurfaceBrep.OuterBoundary.Edges.IndexOf(surface.BaseCurve);
            BaseCurve = SurfaceBrep.OuterBoundary.Edges[i];
            ExtrusionVector = surface.ExtrusionVector;
        }

        private static CcExtrudedSurface CreateSurface(CcSimpleCurve baseCurve, CcVector3d extrusionVector)
        {
            // Both values must be assigned before CreateGeometry runs, because the geometry is
            // built from them.
            var ccsrf = new CcExtrudedSurface
            {
                BaseCurve = baseCurve,
                ExtrusionVector = extrusionVector
            };
            ccsrf.CreateGeometry();

            return ccsrf;
        }

        public static CcExtrudedSurface Create(CcSimpleCurve baseCurve, double depth)
        {
            // With the message log active, each bad argument is recorded as an error and null is
            // returned; otherwise the same checks fail silently with null.
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Extruded, "Create", null);

                CcMessageLog.ValidateOtherObject("baseCurve", baseCurve);
                CcMessageLog.ValidateCoordinateDouble("depth", depth);

                if (CcMessageLog.HasErrors) return null;
            }
            else if (baseCurve == null || !baseCurve.IsValid || !CcSettings.IsValidCoordinateDouble(depth)) return null;

            // The extrusion direction is taken from the curve's plane, so a curve without a valid
            // plane cannot give an upright extrusion.
            if (!baseCurve.Plane.IsValid)
            {
                if (CcMessageLog.Active) CcMessageLog.AddError(string.Format(CcErrors.NonplanarForUprightExtrusionFmt, "baseCurve"));
                return null;
            }

            // Example: a plane Z axis of (0,0,1) and depth 2.5 give the vector (0,0,2.5); a
            // negative depth extrudes to the other side of the plane.
            return CreateSurface(baseCurve, baseCurve.Plane.ZAxis * depth);
        }

        public static CcExtrudedSurface Create(CcSimpleCurve baseCurve, CcPoint3d startPoint, CcPoint3d endPoint)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Extruded, "Create", null);

                CcMessageLog.ValidateOtherObject("baseCurve", baseCurve);
                CcMessageLog.ValidateCcPoint3d("startPoint", startPoint);
                CcMessageLog.ValidateCcPoint3d("endPoint", endPoint);

                if (CcMessageLog.HasErrors) return null;
            }
            else if (baseCurve == null || !baseCurve.IsValid || !startPoint.IsValid || !endPoint.IsValid) return null;

            // The vector runs from start to end, e.g. start (1,0,0) and end (1,0,4) give (0,0,4);
            // the base curve itself is not moved to startPoint.
            return CreateSurface(baseCurve, endPoint - startPoint);
        }

        public static CcExtrudedSurface Create(CcSimpleCurve baseCurve, CcVector3d extrusionVector)
        {
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcSurfaceType.Extruded, "Create", null);

                CcMessageLog.ValidateOtherObject("baseCurve", baseCurve);
                CcMessageLog.ValidateCcVector3dLength("extrusionVector", extrusionVector);

                if (CcMessageLog.HasErrors) return null;
            }
            else if (baseCurve == null || !baseCurve.IsValid || !extrusionVector.IsValid || extrusionVector.Length < CcSettings.CoordinateTolerance) return null;

            return CreateSurface(baseCurve, extrusionVector);
        }

        /// <summary>
        /// Creates a new extruded surface from pre-existing curves. The method can construct a new surface with two closed opposite curves.
        /// ATTENTION: all begin/end points of curves must match within a tolerance.
        /// </summary>
        /// <param name="outerCurves">A set of curves that must contain exactly four <see cref="CcSimpleCurve"/> objects.</param>
        /// <returns>Returns an extruded surface if successful.</returns>
        public static CcExtrudedSurface Create(CcSimpleCurve[] outerCurves, CcVector3d extrusionVector)
        {
            // Unlike the other overloads, the log is only initialised here; each failed check
            // below adds its own message.
            if (CcMessageLog.Active) CcMessageLog.Init(0, CcSurfaceType.Extruded, "Create", null);

            //Null tests.
            if (outerCurves.Any(c => c == null))
            {
                if (CcMessageLog.Active) CcMessageLog.AddError("Extruded surface cannot have null edge.");
                return null;
            }

            // Four edges check.
            if (outerCurves.Count() != 4)
            {
                if (CcMessageLog.Active) CcMessageLog.AddError("Extruded surface must have exactly four edges.");
                return null;
            }

            // Graph test.
            if (outerCurves[0].CurveType != outerCurves[2].CurveType
                || outerCurves[1].CurveType != outerCurves[3].CurveType)
            {
                if (CcMessageLog.Active) CcMessageLog.AddError("Extruded surface must have same curve type of opposite curves.");
                return null;
            }

            // Find the baseCurve.
            var c1IsBase = false;
            // Flag cN marks outerCurves[N-1] as the base, i.e. c1IsBase refers to index 0 and
            // c4IsBase to index 3.
            var c2IsBase = false;
            var c3IsBase = false;
            var c4IsBase = false;

            //Initial translating.
            var c0 = outerCurves[0].DuplicateCurve();
            // Each test translates a duplicate so the caller's curves are left in place; the first
            // match wins and the later tests are skipped.
            c0.Translate(extrusionVector);
            if (c0.IsGeometricallySameAs(outerCurves[2], true))
                c1IsBase = true;
            if (!c1IsBase)
            {
                var c1 = outerCurves[1].DuplicateCurve();
                c1.Translate(extrusionVector);
                if (c1.IsGeometricallySameAs(outerCurves[3], true))
                    c2IsBase = true;
            }
            if (!c1IsBase && !c2IsBase)
            {
                // Testing curve 2 onto curve 0 also covers a vector pointing from the index-2 edge
                // back to the index-0 edge, in which case curve 2 is the base.
                var c2 = outerCurves[2].DuplicateCurve();
                c2.Translate(extrusionVector);
                if (c2.IsGeometricallySameAs(outerCurves[0], true))
                    c3IsBase = true;
            }
            if (!c1IsBase && !c2IsBase && !c3IsBase)
            {
                var c3 = outerCurves[3].DuplicateCurve();
                c3.Translate(extrusionVector);
                if (c3.IsGeometricallySameAs(outerCurves[1], true))
                    c4IsBase = true;
            }

            // No curve maps onto its opposite edge by the given vector, so the four curves are not
            // an extrusion of it.
            if (!c1IsBase && !c2IsBase && !c3IsBase && !c4IsBase)
            {
                if (CcMessageLog.Active) CcMessageLog.AddError("Base curve for extrusion of surface not found.");
                return null;
            }

            List<bool> edgesDirections;
            List<CcPoint> sortedCoords;
            // Sort Curves.
            if (outerCurves.Count(c => c.IsClosed == true) == 2)
            {
                if (CcCurvesHelper.SortCurvesIncludingTwoClosed(outerCurves, out edgesDirections, out sortedCoords) == null
                    || edgesDirections == null || sortedCoords == null) return null;
            }
            else if (CcCurvesHelper.SortCurves(outerCurves, out edgesDirections, out sortedCoords) == null
                || edgesDirections == null || sortedCoords == null) return null;

            // Create Surface.
            var ccsrf = new CcExtrudedSurface();

            // Create Brep.
            var srfBrep = new CcSurfaceBrep(ccsrf);
            // The brep is attached before the edges are added, and the edges keep the caller's
            // order, so the base slot index used later by TargetCurve and UpdateBrep is the index
            // found above.
            ccsrf.Brep = srfBrep;

            if (c1IsBase)
                ccsrf.BaseCurve = outerCurves[0];
            else if (c2IsBase)
                ccsrf.BaseCurve = outerCurves[1];
            else if (c3IsBase)
                ccsrf.BaseCurve = outerCurves[2];
            else
                ccsrf.BaseCurve = outerCurves[3];

            ccsrf.ExtrusionVector = extrusionVector;

            // Add edges to brep and orientate them.
            srfBrep.OuterBoundary.Edges.Add(outerCurves[0]);
            srfBrep.OuterBoundary.Edges.Add(outerCurves[1]);
            srfBrep.OuterBoundary.Edges.Add(outerCurves[2]);
            srfBrep.OuterBoundary.Edges.Add(outerCurves[3]);
            // The orientations and vertices come from the sort helper, not from the order of the
            // input array.
            srfBrep.OuterBoundary.EdgesOrientations = edgesDirections;

            // Add vertices.
            srfBrep.OuterBoundary.Vertices = sortedCoords;

            // Calculate BoundingBox.
            if (c1IsBase | c3IsBase)
                srfBrep.BoundingBox = CcBoundingBox.Union(outerCurves[0].BoundingBox, outerCurves[2].BoundingBox);
            else
                srfBrep.BoundingBox = CcBoundingBox.Union(outerCurves[1].BoundingBox, outerCurves[3].BoundingBox);

            // Add surface as parents to Brep.
            srfBrep.AddParent(ccsrf);

            // Update surface with Brep data.
            if (!ccsrf.UpdateBrep(srfBrep) || !CreateMeshAndBOData(ccsrf, CcSurfaceType.Extruded, "Create"))
            {
                // On failure the parent link added above is undone so the edges are not left
                // pointing at a surface that is never returned.
                srfBrep.RemoveParent(ccsrf);
                return null;
            }

            // IsValid is set directly here, since this path bypasses CreateGeometry.
            ccsrf.IsValid = true;
            return ccsrf;
        }


        #endregion Constructors.

        #region Public properties.

        /// <summary>
        /// Gets the base curve of the extrusion.
        /// </summary>
        public CcSimpleCurve BaseCurve { get; internal set; }

        /// <summary>
        /// Gets the target curve of the extrusion.
        /// </summary>
        public CcSimpleCurve TargetCurve
        {
            get
            {
                // The opposite edge is only defined on a four-edge boundary; anything else yields
                // null.
                if (SurfaceBrep != null && SurfaceBrep.OuterBoundary != null && SurfaceBrep.OuterBoundary.Edges.Count == 4)
                {
                    var i = SurfaceBrep.OuterBoundary.Edges.IndexOf(BaseCurve);

                    // Opposite slot is two steps on, wrapping round four: base at 1 gives 3, base
                    // at 3 gives 5 - 4 = 1.
                    if ((i += 2) > 3) i = i - 4;

                    return SurfaceBrep.OuterBoundary.Edges[i];
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the extrusion vector of the curve extrusion.
        /// </summary>
        public CcVector3d ExtrusionVector { get; internal set; }

        /// <summary>
        /// Gets the surface type.
        /// </summary>
        public override CcSurfaceType SurfaceType => CcSurfaceType.Extruded;

        public override T3dFaceType T3dFaceType
        {
            get
            {
                // A line base gives a flat quad, reported as a patch; any curved base gives a
                // general surface.
                if (BaseCurve.CurveType == CcCurveType.Line)
                    return T3dFaceType.Patch;

                return T3dFaceType.Surface;
            }
        }

        public override bool IsQuad => true;

        /// <summary>
        /// Planar-quad status rests on the base curve's runtime type, not on a geometric flatness
        /// test.
        /// </summary>
        public override bool IsPlanarQuad => BaseCurve is CcLineCurve;


        /// <summary>
        /// Analytic self-intersection detection for extruded surfaces.
        /// The base curve is sampled at the global approximation resolution, projected onto the plane
        /// perpendicular to the extrusion vector, and non-consecutive segments of the projected polyline
        /// are tested for crossings within a tolerance.
        /// </summary>
        /// <param name="tolerance">The coordinate tolerance. Segments closer than this are treated as crossing.</param>
        /// <param name="intersectionMesh">
        /// Optional output mesh containing the 3d positions of the crossing points (along the base polyline).
        /// Null when no intersection is found.
        /// </param>
        /// <returns>True when the surface self-intersects, false otherwise.</returns>
        public bool SelfIntersectsAnalytic(double tolerance, out CcHighlightMesh intersectionMesh)
        {
            // The out value is set first so every early return leaves it null.
            intersectionMesh = null;

            if (BaseCurve == null || !BaseCurve.IsValid || !ExtrusionVector.IsValid)
                return false;

            var extrusionLength = ExtrusionVector.Length;
            // A vector shorter than the zero tolerance has no usable axis to project along.
            if (extrusionLength < CcSettings.ZeroTolerance)
                return false;

            var axis = ExtrusionVector.ToUnitVector();

            // Sample the base curve at the global approximation resolution.
            var segmentsCount = BaseCurve.ApproximationSegmentsCount(CcSettings.SmoothingQuality);
            if (segmentsCount < 1)
                return false;

            var pts = BaseCurve.Approximate(segmentsCount, false);
            // Fewer than three points give at most two adjacent segments, and adjacent segments
            // are never tested against each other, so no crossing can be found.
            if (pts == null || pts.Length < 3)
                return false;

            // Project the base polyline onto the plane with normal = extrusion axis anchored at the origin.
            var n = pts.Length;
            var projected = new CcPoint3d[n];
            for (var i = 0; i < n; i++)
            {
                // Removes the component along the axis, e.g. axis (0,0,1) sends point (1,2,5) to
                // (1,2,0); all points land on one plane through the origin, so generators of the
                // surface collapse to single points.
                var squashDelta = CcVector3d.DotProduct(pts[i] - CcPoint3d.Zero, axis);
                projected[i] = pts[i] - (axis * squashDelta);
            }

            // Prepare a bounding box per segment of the projected polyline;
            // cheap early-reject before paying for the closest-point solve (the intersect algorithm).
            var segs = n - 1;
            var projSegments = new CcLineSegment[segs];
            var boxes = new CcBoundingBox[segs];
            for (var i = 0; i < segs; i++)
            {
                projSegments[i] = new CcLineSegment(projected[i], projected[i + 1]);
                var box = projSegments[i].BoundingBox;
                // Boxes are grown by the tolerance so that segments within tolerance of each other
                // still pass the overlap test.
                box.Inflate(tolerance);
                boxes[i] = box;
            }

            // A concurrent bag is used because the outer loop runs on several threads and each may
            // add points.
            var crossingPoints = new ConcurrentBag<CcPoint3d>();

            // Skip pairs of consecutive segments in the projected polyline (they naturally share endpoints),
            // so segment i is only paired with i+2..n-1.
            Parallel.For(0, segs, i =>
            {
                var projectedA = projSegments[i];
                // Segments shorter than the tolerance are skipped on both sides, since their
                // closest-point parameters carry no meaning.
                if (projectedA.Length < tolerance) return;

                for (var j = i + 2; j < segs; j++)
                {
                    if (!boxesOverlap(boxes[i], boxes[j])) continue;
                    var projectedB = projSegments[j];
                    if (projectedB.Length < tolerance) continue;

                    var minDistance = projectedA.MinimumDistanceTo(projectedB, out var tA, out var tB);
                    if (minDistance > tolerance) continue;
                    // Hits within 1e-6 of either segment end are dropped, so touching at a shared
                    // vertex, such as the first and last segments of a closed base, is not
                    // reported as a crossing.
                    if (tA <= 1e-6 || tA >= 1.0 - 1e-6) continue;
                    if (tB <= 1e-6 || tB >= 1.0 - 1e-6) continue;

                    // Lift the 2D hit back to 3D via segment lerp, then verify the gap along the axis lies within the extrusion.
                    var pA = pts[i] + (pts[i + 1] - pts[i]) * tA;
                    var pB = pts[j] + (pts[j + 1] - pts[j]) * tB;
                    var deltaNormal = Math.Abs(CcVector3d.DotProduct(pA - pB, axis));
                    // The two points lie on one generator line; the strips swept from them overlap
                    // only if their offset along the axis is at most the extrusion length, e.g.
                    // with length 3 an offset of 4 is no crossing.
                    if (deltaNormal > extrusionLength + tolerance) continue;

                    crossingPoints.Add(pA);
                }
            });

            if (crossingPoints.IsEmpty)
                return false;

            // The mesh holds only the point on segment i for each hit, so one crossing may show up
            // once per qualifying pair.
            intersectionMesh = new CcHighlightMesh
            {
                PointsVertices = new CcPointList(crossingPoints.ToList())
            };
            return true;
        }

        public bool SelfIntersectsAnalytic(double tolerance)
        {
            // Discards the highlight mesh and returns only the boolean result.
            return SelfIntersectsAnalytic(tolerance, out _);
        }

        private static bool boxesOverlap(CcBoundingBox a, CcBoundingBox b)
        {
            // Inclusive axis-aligned test on all three axes; boxes that merely touch count as
            // overlapping.
            return a.Min.X <= b.Max.X && a.Max.X >= b.Min.X &&
                   a.Min.Y <= b.Max.Y && a.Max.Y >= b.Min.Y &&
                   a.Min.Z <= b.Max.Z && a.Max.Z >= b.Min.Z;
        }

        #endregion Public properties.

        #region Public methods.

        public override bool ReplaceOuterBoundaryEdge(CcSimpleCurve newEdge, int index, bool orientation)
        {
            // The check must happen before the base replacement, because afterwards the slot holds
            // the new edge and the comparison would no longer show whether the base was replaced.
            var tf = BaseCurve == SurfaceBrep.OuterBoundary.Edges[index];

            var res = base.ReplaceOuterBoundaryEdge(newEdge, index, orientation);
            if (res && tf)
                BaseCurve = newEdge;

            return res;
        }

        public override bool ReplaceAllOuterBoundaryEdges(List<CcSimpleCurve> newEdges, List<bool> newOrientations)
        {
            // The base slot is captured before the edges are swapped out, since IndexOf on the old
            // curve would fail afterwards.
            var i = SurfaceBrep.OuterBoundary.Edges.IndexOf(BaseCurve);

            // BaseCurve is re-pointed to the new edge in the same slot. This method returns the
            // result of the base replacement.
            var res = base.ReplaceAllOuterBoundaryEdges(newEdges, newOrientations);
            if (res)
                BaseCurve = SurfaceBrep.OuterBoundary.Edges[i];

            return res;
        }

        internal override CcBrep CreateBrep()
        {
            // Builds the boundary loop base, end line, target, start line; orientations true,
            // true, false, false walk it as base start to end, up to target end, back along the
            // target, then down to the base start.
            var brep = new CcSurfaceBrep(this);

            // The target is a translated duplicate, so base and target share structure and each
            // end vertex pairs with the matching end of the other.
            var crv2Duplicate = BaseCurve.DuplicateCurve() as CcSimpleCurve;
            crv2Duplicate.Translate(ExtrusionVector);
            crv2Duplicate.Brep.SetResolved();

            brep.OuterBoundary.Edges.Add(BaseCurve);
            var line = CcLineCurve.Create(BaseCurve.VertexAtEnd, crv2Duplicate.VertexAtEnd);
            if (line == null)
                return null;

            brep.OuterBoundary.Edges.Add(line);
            brep.OuterBoundary.Edges.Add(crv2Duplicate);
            var line2 = CcLineCurve.Create(BaseCurve.VertexAtStart, crv2Duplicate.VertexAtStart);
            if (line2 == null)
            {
                // The line was already built on these vertices, so it is removed from their
                // parents before giving up.
                BaseCurve.VertexAtEnd.RemoveParent(line);
                crv2Duplicate.VertexAtEnd.RemoveParent(line);
                return null;
            }

            brep.OuterBoundary.Edges.Add(line2);
            brep.OuterBoundary.EdgesOrientations = new List<bool> { true, true, false, false };
            // Vertices are listed in loop order: base start, base end, target end, target start.
            brep.OuterBoundary.Vertices.Add(BaseCurve.VertexAtStart);
            brep.OuterBoundary.Vertices.Add(BaseCurve.VertexAtEnd);
            brep.OuterBoundary.Vertices.Add(crv2Duplicate.VertexAtEnd);
            brep.OuterBoundary.Vertices.Add(crv2Duplicate.VertexAtStart);

            var tf = UpdateBrep(brep);
            if (!tf)
            {
                // Both side lines are detached from their vertices so a failed brep leaves no
                // dangling parent links.
                BaseCurve.VertexAtEnd.RemoveParent(line);
                crv2Duplicate.VertexAtEnd.RemoveParent(line);
                BaseCurve.VertexAtStart.RemoveParent(line2);
                crv2Duplicate.VertexAtStart.RemoveParent(line2);
                return null;
            }

            return brep;
        }

        public override bool UpdateBrep(CcBrep brep)
        {
            var srfBrep = brep as CcSurfaceBrep;

            // Index of the base slot; the opposite slot follows by adding two and wrapping, as in
            // TargetCurve.
            var index = srfBrep.OuterBoundary.Edges.IndexOf(BaseCurve);

            var indexP2 = index + 2;
            if (indexP2 > 3)
                indexP2 -= 4;

            // Set basic properties.
            srfBrep.BoundingBox = CcBoundingBox.Union(srfBrep.OuterBoundary.Edges[index].BoundingBox,
                srfBrep.OuterBoundary.Edges[indexP2].BoundingBox);
            // The centroid is the base curve's midpoint moved halfway along the extrusion vector.
            srfBrep.Centroid = BaseCurve.PointAtMid + (ExtrusionVector * 0.5);
            srfBrep.Area = BaseCurve.Length * ExtrusionVector.Length;
            // The tangent is flipped for a reversed base edge so that the plane's X axis follows
            // the loop direction and the normal agrees with the boundary orientation.
            var temp = srfBrep.OuterBoundary.EdgesOrientations[index] ? BaseCurve.TangentAtMid : -BaseCurve.TangentAtMid;
            // X along the base tangent and Y along the extrusion vector; the plane's Z axis serves
            // as the normal at the centroid.
            var basePlane = CcPlane.CreateFromXY(BaseCurve.PointAtStart, temp, ExtrusionVector);
            srfBrep.NormalAtCentroid = basePlane.ZAxis.ToUnitVector();

            // Get outline polyline and validate it.
            var outline = CcSurfaceAnalyzer.CreateOutlinePolyline(srfBrep.OuterBoundary.Edges, srfBrep.OuterBoundary.EdgesOrientations);
            if (CcMessageLog.Active)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, "UpdateBrep", null);

                // A self-intersecting outline is rejected whether or not logging is on; only the
                // reporting differs.
                CcMessageLog.ValidatePolylineSelfIntersecting(outline, true);

                if (CcMessageLog.HasErrors) return false;
            }
            else if (outline.SelfIntersects()) return false;

            // Set p-curves, plane.
            if (BaseCurve.IsLine)
            {
                if (!basePlane.IsValid)
                {
                    if (CcMessageLog.Active) CcMessageLog.AddError("Extruded surface has an invalid plane.");
                    return false;
                }

                srfBrep.Plane = basePlane;
                srfBrep.SurfaceBrepType = CcSurfaceBrepType.Polygon;
            }
            else
            {
                // Set flat curve on base plane.
                if (BaseCurve.IsPlanar() && basePlane.IsValid)
                {
                    double d;
                    var end = srfBrep.OuterBoundary.Edges[indexP2];
                    var endPlane = end.Plane;
                    // The opposite edge's plane must pass within the planarity tolerance of the
                    // base plane's origin for the surface to be given the base plane; otherwise it
                    // stays a curved extrusion without a plane.
                    d = Math.Abs(endPlane.DistanceTo(BaseCurve.Plane.Origin));
                    if (CcSettings.PlanarityTolerance - d >= 0.0)
                        srfBrep.Plane = basePlane;
                }

                srfBrep.SurfaceBrepType = CcSurfaceBrepType.Extruded;
            }

            return true;
        }

        /// <summary>
        /// Duplicates the current <see cref="CcExtrudedSurface"/>.
        /// </summary>
        /// <param name="copyHoles">True to copy the holes of the current surface to the duplicated one, otherwise false.</param>
        /// <returns>The duplicated surface.</returns>
        public override CcSurface DuplicateSurface(bool copyHoles)
        {
            // Invalid surfaces are not copied; null is returned instead.
            if (!IsValid) return null;

            return new CcExtrudedSurface(this, copyHoles);
        }

        protected override bool GetIsValid()
        {
            // Validity rests only on the base curve and the vector, with the same minimum length
            // the creating overloads enforce.
            if (BaseCurve != null && BaseCurve.IsValid && ExtrusionVector.IsValid && ExtrusionVector.Length >= CcSettings.CoordinateTolerance)
                return true;

            return false;
        }

        protected override void ValidateObject()
        {
        }

        protected override void ScaleObject(CcPoint3d scaleCenter, CcVector3d scaleVector)
        {
            // The base class scales the boundary; the vector is scaled here component by
            // component, e.g. scale (2,1,1) turns (1,0,3) into (2,0,3).
            base.ScaleObject(scaleCenter, scaleVector);

            var extrusionVector = ExtrusionVector;
            extrusionVector.X *= scaleVector.X;
            extrusionVector.Y *= scaleVector.Y;
            extrusionVector.Z *= scaleVector.Z;

            // An invalid scaled vector is dropped, so the previous vector is kept.
            if (!extrusionVector.IsValid) return;

            ExtrusionVector = extrusionVector;
        }

        protected override void RotateObject(double angleRadians, CcVector3d rotationAxis, CcPoint3d rotationCenter)
        {
            base.RotateObject(angleRadians, rotationAxis, rotationCenter);

            // The matrix is built from the sine and cosine of the angle; if it is invalid the
            // vector is left unchanged.
            var transf = CcTMatrix.CreateRotation(Math.Sin(angleRadians), Math.Cos(angleRadians), rotationAxis, rotationCenter);
            if (!transf.IsValid) return;

            var extrusionVector = ExtrusionVector;
            extrusionVector.Transform(ref transf);

            // As with scaling, the vector is only replaced when the rotated result is valid.
            if (!extrusionVector.IsValid) return;

            ExtrusionVector = extrusionVector;
        }

        internal override void CreateLCSs(CcShell2dProperties shellProperties)
        {
            base.CreateLCSs(shellProperties);
        }

        internal override void ValidateVectorV1(CcShell2dProperties shellProperties)
        {
            // A surface with a valid plane uses the planar check; others go through a NURBS copy,
            // and an invalid copy marks the shell properties invalid.
            if (Plane.IsValid)
            {
                ValidateVectorV1Planar(shellProperties);
                return;
            }

            var nurbsSurface = ToNurbsSurface(false);
            if (!nurbsSurface.IsValid)
            {
                shellProperties.IsValid = false;
                return;
            }
            nurbsSurface.ValidateVectorV1(shellProperties);
        }

        public override string ToString()
        {
            // Invariant culture keeps the decimal separator fixed regardless of the current
            // locale.
            return string.Format(CultureInfo.InvariantCulture,
                "Extruded surface ID={0} (base curve={1}, extrusion vector=({2}, {3}, {4}))",
                Id, BaseCurve.Id, ExtrusionVector.X, ExtrusionVector.Y, ExtrusionVector.Z);
        }

        /// <summary>
        /// Converts this extruded surface to a <see cref="CcNurbsSurface"/>.
        /// </summary>
        /// <param name="createNewBoundary">True to create a new boundary for the new surface, otherwise false. Set to <c>false</c> if you need some performance boost.</param>
        /// <returns>The converted nurbs surface.</returns>
        public CcNurbsSurface ToNurbsSurface(bool createNewBoundary)
        {
            // Both curves have their knot vectors normalized so that they share a parameter range
            // before being combined into one surface.
            var rcBaseCurve = BaseCurve.ToCcNurbsCurve(createNewBoundary);
            rcBaseCurve.NormalizeKnotVector();
            var targetCurve = TargetCurve.ToCcNurbsCurve(createNewBoundary);
            targetCurve.NormalizeKnotVector();

            Rhino.Geometry.NurbsSurface rdCoons;

            var i = SurfaceBrep.OuterBoundary.Edges.IndexOf(BaseCurve);
            // The base slot decides which direction follows the curve: slots 0 and 2 put the curve
            // in U, slots 1 and 3 in V.
            if ((i == 0) || (i == 2))
            {
                // The curve direction takes the base curve's order and control point count; the
                // other direction is order 2 with two control rows, i.e. linear between base and
                // target.
                rdCoons = Rhino.Geometry.NurbsSurface.Create(3, true, rcBaseCurve.Degree + 1, 2, rcBaseCurve.ControlPointsCount, 2);
                for (var j = 0; j < rcBaseCurve.KnotsCount; j++)
                    rdCoons.KnotsU[j] = rcBaseCurve.Knots[j];
                // The linear direction has knots 0 and 1, matching one span between the two
                // control rows.
                rdCoons.KnotsV[0] = 0.0;
                rdCoons.KnotsV[1] = 1.0;
                for (var j = 0; j < rcBaseCurve.ControlPointsCount; j++)
                {
                    // Row 0 holds the base curve's control points and row 1 the target's, index
                    // for index, so both curves must have the same control point count.
                    rdCoons.Points.SetControlPoint(j, 0, (Rhino.Geometry.ControlPoint)rcBaseCurve.ControlPoints[j]);
                    rdCoons.Points.SetControlPoint(j, 1, (Rhino.Geometry.ControlPoint)targetCurve.ControlPoints[j]);
                }
            }
            else
            {
                // Mirror of the branch above with the roles of U and V swapped.
                rdCoons = Rhino.Geometry.NurbsSurface.Create(3, true, 2, rcBaseCurve.Degree + 1, 2, rcBaseCurve.ControlPointsCount);
                for (var j = 0; j < rcBaseCurve.KnotsCount; j++)
                    rdCoons.KnotsV[j] = rcBaseCurve.Knots[j];
                rdCoons.KnotsU[0] = 0.0;
                rdCoons.KnotsU[1] = 1.0;
                for (var j = 0; j < rcBaseCurve.ControlPointsCount; j++)
                {
                    rdCoons.Points.SetControlPoint(0, j, (Rhino.Geometry.ControlPoint)rcBaseCurve.ControlPoints[j]);
                    rdCoons.Points.SetControlPoint(1, j, (Rhino.Geometry.ControlPoint)targetCurve.ControlPoints[j]);
                }
            }

            return CcNurbsSurface.Create(true, rdCoons);
        }

        #endregion Public methods.
    }
}
