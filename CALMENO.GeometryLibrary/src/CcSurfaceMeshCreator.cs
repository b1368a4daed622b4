/*
 * Builds triangle and line meshes for the different kinds of surface boundary representations.
 * CreateSurfaceMesh switches on the brep's surface type and hands it to one builder per shape.
 * Each builder fills only the parts that the CcSurfaceMeshLevel flags ask for: triangle vertices,
 * indices and normals, wireframe indices, and contour, selection, surface and control lines.
 * Extruded and ruled surfaces share getBotTopPolylinesOfExtrudedOrRuled, which yields two
 * polylines of equal length that are stitched into a strip. Trimmed and holed surfaces are cut as
 * polygons, triangulated and, for NURBS, mapped back from parameter space. Most builders wrap
 * their work in CcGlobals.EnableFastMode/DisableFastMode and read the global CcSettings outline
 * values.
 */
using GShark.Core;
using GShark.Geometry;
using OpenTK;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Holds no state of its own. Every result is built from the arguments plus the global
    /// CcSettings and CcGlobals values, so the same brep and level can give different meshes when
    /// those settings change between calls.
    /// </summary>
    public static class CcSurfaceMeshCreator
    {
        #region Static Methods

        /// <summary>
        /// Gets a value indicating whether the specified surface mesh level contains
        /// triangle vertices (VerticesOnly, Triangles, or MeshLines).
        /// </summary>
        /// <param name="level">The surface mesh level to check.</param>
        /// <returns>True if the level includes triangle vertices; otherwise, false.</returns>
        internal static bool HasTriangleVertices(CcSurfaceMeshLevel level)
        {
            // MeshLines counts as needing triangle vertices because wireframe indices point into
            // TriasVertices. A mesh with only MeshLines therefore still needs the vertex list even
            // though no triangle indices or normals are built.
            return level.HasFlag(CcSurfaceMeshLevel.VerticesOnly) ||
                   level.HasFlag(CcSurfaceMeshLevel.Triangles) ||
                   level.HasFlag(CcSurfaceMeshLevel.MeshLines);
        }

        /// <summary>
        /// Uses the global CcSettings.SmoothingQuality, so the result depends on that setting at
        /// the time of the call.
        /// </summary>
        internal static CcSurfaceMesh CreateSurfaceMesh(CcSurfaceBrep brep, CcSurfaceMeshLevel level)
        {
            return CreateSurfaceMesh(brep, CcSettings.SmoothingQuality, level);
        }

        /// <summary>
        /// Returns null for a null brep and for any surface type not listed in the switch. Every
        /// builder it calls may also return null on invalid or failed input, so callers must handle
        /// a null mesh. Polygonal surfaces ignore the quality argument.
        /// </summary>
        internal static CcSurfaceMesh CreateSurfaceMesh(CcSurfaceBrep brep, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            if (brep == null)
                return null;

            CcSurfaceMesh mesh = null;
            switch (brep.SurfaceBrepType)
            {
                case CcSurfaceBrepType.Circle:
                    mesh = CreateCircularSurfaceMesh(brep, quality, level);
                    break;
                case CcSurfaceBrepType.Ellipse:
                    mesh = CreateEllipticSurfaceMesh(brep, quality, level);
                    break;
                case CcSurfaceBrepType.Extruded:
                    mesh = CreateExtrudedSurfaceMesh(brep, quality, level);
                    break;
                case CcSurfaceBrepType.Nurbs:
                    mesh = CreateNurbsSurfaceMesh(brep, quality, level);
                    break;
                case CcSurfaceBrepType.Planar:
                    mesh = CreatePlanarSurfaceMesh(brep, quality, level);
                    break;
                case CcSurfaceBrepType.Polygon:
                    mesh = CreatePolygonalSurfaceMesh(brep, level);
                    break;
                case CcSurfaceBrepType.Revolved:
                    mesh = CreateRevolvedSurfaceMesh(brep, quality, level);
                    break;
                // The three conic variants and the four ruled variants all go through the same
                // two-directrix strip builder, CreateRuledSurfaceMesh.
                case CcSurfaceBrepType.Conic0v2:
                case CcSurfaceBrepType.Conic1v0:
                case CcSurfaceBrepType.Conic2v1:
                case CcSurfaceBrepType.Ruled01:
                case CcSurfaceBrepType.Ruled02:
                case CcSurfaceBrepType.Ruled12:
                case CcSurfaceBrepType.Ruled13:
                    mesh = CreateRuledSurfaceMesh(brep, quality, level);
                    break;
                case CcSurfaceBrepType.MacroElement:
                    mesh = CreateMacroElementSurfaceMesh(brep, quality, level);
                    break;
                default:
                    return null;
            }
            return mesh;
        }

        /// <summary>
        /// Gets the bottom and top polylines of an extruded or ruled surface.
        /// </summary>
        /// <param name="brep">The surface brep containing the loft data.</param>
        /// <param name="quality">The smoothing quality for curve approximation.</param>
        /// <param name="onlyTwoLines">Outputs true if both directrix lines have only 2 control points (straight lines).</param>
        /// <param name="bottomPolyline">The bottom polyline of the extruded or ruled surface.</param>
        /// <param name="topPolyline">The top polyline of the extruded or ruled surface.</param>
        /// <param name="botMidPoint">The mid point of the bottom directrix.</param>
        /// <param name="topMidPoint">The mid point of the top directrix.</param>
        /// <param name="secMidPoint">The mid point of one of the connecting segments.</param>
        /// <param name="fourthMidPoint">The mid point of the opposite connecting segment.</param>
        internal static void getBotTopPolylinesOfExtrudedOrRuled(CcSurfaceBrep brep, SmoothingQuality quality,
            out bool onlyTwoLines,
            out CcPolyline bottomPolyline, out CcPolyline topPolyline,
            out CcPoint3d botMidPoint, out CcPoint3d topMidPoint, out CcPoint3d secMidPoint, out CcPoint3d fourthMidPoint)
        {
            // Finds two opposite boundary edges (the bottom and top directrices) from the owner
            // geometry. Ruled and extruded owners are tried first, and CcInterface2d owners after
            // that. If none of these matches, both directrices stay null and every out value keeps
            // its unset default.
            var loftSurf = brep.Owner as CcSurface;
            CcSimpleCurve botDirectrix = null;
            CcSimpleCurve topDirectrix = null;
            var ruled = loftSurf as CcRuledSurface;
            if (ruled != null)
            {
                botDirectrix = ruled.FirstDirectrix;
                topDirectrix = ruled.SecondDirectrix;
            }
            else
            {
                var extruded = loftSurf as CcExtrudedSurface;
                if (extruded != null)
                {
                    botDirectrix = extruded.BaseCurve;
                    // The edge opposite the base curve is taken two places further along the
                    // boundary, wrapping past index 3. This relies on an outer boundary of exactly
                    // four edges. Example: base curve at index 3 gives 5, wrapped to 1; base at
                    // index 0 gives 2.
                    var topDirIndex = brep.OuterBoundary.Edges.IndexOf(botDirectrix) + 2;
                    if (topDirIndex > 3)
                        topDirIndex -= 4;
                    topDirectrix = brep.OuterBoundary.Edges[topDirIndex];
                }
                else
                {
                    // For an interface surface, the directrices are the boundary edges that
                    // geometrically match its first and second curves. FirstOrDefault yields null
                    // when no edge matches, which leaves the polylines null below.
                    var owner = brep.Owner;
                    var coonsSurf = owner as CcInterface2d;
                    if (coonsSurf != null)
                    {
                        botDirectrix = brep.OuterBoundary.Edges.FirstOrDefault(e => e.IsGeometricallySameAs(coonsSurf.FirstCurve));
                        topDirectrix = brep.OuterBoundary.Edges.FirstOrDefault(e => e.IsGeometricallySameAs(coonsSurf.SecondCurve));
                    }
                }
            }

            // Init out vars
            onlyTwoLines = false;
            // The outputs are set only after the directrix lookup, so a failed lookup leaves null
            // polylines and Unset midpoints. The callers treat a null polyline as "no mesh" and
            // return null.
            bottomPolyline = null;
            topPolyline = null;
            botMidPoint = CcPoint3d.Unset;
            topMidPoint = CcPoint3d.Unset;
            secMidPoint = CcPoint3d.Unset;
            fourthMidPoint = CcPoint3d.Unset;

            if (botDirectrix != null && topDirectrix != null)
            {
                var botIndex = brep.OuterBoundary.Edges.IndexOf(botDirectrix);
                var topIndex = brep.OuterBoundary.Edges.IndexOf(topDirectrix);
                // Each directrix reports how many segments it needs at this quality. The larger
                // count is used for both lines, so the two approximations below come out with the
                // same number of points.
                var botCount = botDirectrix.ApproximationSegmentsCount(quality);
                var topCount = topDirectrix.ApproximationSegmentsCount(quality);

                onlyTwoLines = false;
                var segmentsNumber = Math.Max(botCount, topCount);
                // A count of one on both sides means both directrices are straight. The strip is
                // then subdivided using the constant-curvature factor instead: the full factor at
                // Rawest, otherwise half the factor of the next lower quality. onlyTwoLines tells
                // the callers to draw the simple four-sided outlines.
                if (segmentsNumber == 1)
                {
                    onlyTwoLines = true;
                    segmentsNumber = quality == SmoothingQuality.Rawest
                        ? SmoothingFactor.ConstantCurvature(quality)
                        : SmoothingFactor.ConstantCurvature(quality - 1) / 2;
                }

                // Compares the loop orientation flags of the two edges. When they match, the top
                // line is reversed, either in place or through the second Approximate argument.
                // Point i of the bottom then pairs with point i of the top, which the strip
                // triangulation needs.
                var firstEquallyOriented = brep.OuterBoundary.EdgesOrientations[botIndex] == brep.OuterBoundary.EdgesOrientations[topIndex];

                // An existing curve mesh takes precedence over a fresh approximation. That is why
                // the two polylines can end up with different point counts even though
                // segmentsNumber was shared.
                bottomPolyline =
                    botDirectrix.CurveMesh != null
                        ? botDirectrix.CurveMesh.Polyline
                        : new CcPolyline(botDirectrix.Approximate(segmentsNumber, false));

                if (topDirectrix.CurveMesh != null)
                {
                    topPolyline = topDirectrix.CurveMesh.Polyline;

                    if (firstEquallyOriented)
                        topPolyline.Reverse();
                }
                else
                    topPolyline = new CcPolyline(topDirectrix.Approximate(segmentsNumber, firstEquallyOriented));

                // Stitching needs equal counts, so the shorter polyline is resampled up to the
                // longer one's count. Example: a bottom mesh of 5 points and a top of 9 points
                // resamples the bottom to 9 points. The callers reject any pair whose counts still
                // differ.
                if (bottomPolyline != null && topPolyline != null && bottomPolyline.Count != topPolyline.Count)
                {
                    var maxCount = Math.Max(bottomPolyline.Count, topPolyline.Count);
                    if (bottomPolyline.Count < maxCount)
                    {
                        bottomPolyline = resamplePolyline(bottomPolyline, maxCount);
                    }
                    else
                    {
                        topPolyline = resamplePolyline(topPolyline, maxCount);
                    }
                }

                // The directrix midpoints and the midpoints of the two connecting edges feed the
                // surface lines. When onlyTwoLines is set, all four are used to draw a simple
                // cross.
                botMidPoint = botDirectrix.PointAtMid;
                topMidPoint = topDirectrix.PointAtMid;
                // The connecting edges are the edges that follow the bottom and the top in loop
                // order, wrapping 3 to 0. Example: bottom at 0 and top at 2 give connecting edges
                // 1 and 3.
                var secIndex = botIndex == 3 ? 0 : botIndex + 1;
                var fourthIndex = topIndex == 3 ? 0 : topIndex + 1;
                secMidPoint = brep.OuterBoundary.Edges[secIndex].PointAtMid;
                fourthMidPoint = brep.OuterBoundary.Edges[fourthIndex].PointAtMid;
            }
        }

        /// <summary>
        /// Resamples a polyline to have exactly the target number of vertices.
        /// </summary>
        private static CcPolyline resamplePolyline(CcPolyline polyline, int targetCount)
        {
            // Returns the input unchanged when there is nothing to resample: a null polyline,
            // fewer than two points, a target below two, or a count that already matches.
            if (polyline == null || polyline.Count < 2 || targetCount < 2)
                return polyline;

            if (polyline.Count == targetCount)
                return polyline;

            // The first and last points are copied exactly rather than recomputed, so the ends of
            // the directrix do not drift. Only the interior points are placed by arc length.
            var resampled = new CcPolyline(targetCount);
            var totalLength = polyline.Length;

            // Add first point
            resampled.Add(polyline.First);

            // Add intermediate points at equal length intervals
            for (int i = 1; i < targetCount - 1; i++)
            {
                // Interior points sit at equal fractions of the total length. Example: targetCount
                // 5 places points at 0.25, 0.5 and 0.75 of the length, between the copied first
                // and last points. Each length is turned into a polyline parameter and then into a
                // point.
                double t = (double)i / (targetCount - 1);
                double param = polyline.ParameterAtLength(t * totalLength);
                var pt = polyline.PointAt(param);
                resampled.Add(pt);
            }

            // Add last point
            resampled.Add(polyline.Last);

            return resampled;
        }

        /// <summary>
        /// Builds the strip mesh for ruled and conic-style surfaces. The steps run in order: get
        /// two matched polylines, triangulate, optionally check for self-intersection, then add
        /// selection, contour and surface lines.
        /// </summary>
        internal static CcSurfaceMesh CreateRuledSurfaceMesh(CcSurfaceBrep brep,
          SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            if (brep == null || !brep.IsValid)
                return null;

            bool onlyTwoLines;
            CcPolyline bottomPolyline;
            CcPolyline topPolyline;
            CcPoint3d botMidPoint;
            CcPoint3d topMidPoint;
            CcPoint3d secMidPoint;
            CcPoint3d fourthMidPoint;
            getBotTopPolylinesOfExtrudedOrRuled(brep, quality,
              out onlyTwoLines, out bottomPolyline, out topPolyline,
              out botMidPoint, out topMidPoint, out secMidPoint, out fourthMidPoint);

            // Rejects a missing polyline, a count mismatch, and the case where both polylines have
            // zero length, i.e. both directrices collapse to points and no strip can be built.
            if (bottomPolyline == null || topPolyline == null ||
              bottomPolyline.Count != topPolyline.Count ||
              (CcMath.IsZero(bottomPolyline.Length) && CcMath.IsZero(topPolyline.Length)))
                return null;

            var mesh = new CcSurfaceMesh();
            // Triangulation runs before the self-intersection check because the fallback check in
            // checkSelfIntersection tests the mesh triangles. The check runs only while the
            // message log is active and only for non-planar breps.
            TriangulateExtrudedOrRuled(mesh, bottomPolyline, topPolyline, brep.Plane, level);

            // Internal intersection check, have no intersection report as extended error
            if (CcMessageLog.Active && !brep.IsPlanar && checkSelfIntersection(brep, mesh))
                return null;

            if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
            {
                // For two straight directrices, the contour is the closed loop of the four
                // boundary vertices (0-1, 1-2, 2-3, 3-0), and the inset selection quad comes from
                // CreateRuledSelectionLines. In this branch contour lines are filled whenever
                // SelectionLines is requested, even without the ContourLines flag.
                if (onlyTwoLines)
                {
                    mesh.LinesContourVertices = new CcPointList(
                      brep.OuterBoundary.Vertices.Select(v => v.Location));
                    mesh.LinesContourIndices = new List<int>
                    {
                        0, 1, 1, 2, 2, 3, 3, 0
                    };
                    CreateRuledSelectionLines(mesh,
                      brep.OuterBoundary.Vertices.Select(v => v.Location).ToArray());
                }
                else
                {
                    // For curved directrices, the selection lines are an inset band between the
                    // two polylines. Contour lines are built here only when both SelectionLines
                    // and ContourLines are requested, because this call sits inside the selection
                    // block.
                    CreateExtrudedOrRuledSelectionLines(mesh, bottomPolyline, topPolyline);

                    if (level.HasFlag(CcSurfaceMeshLevel.ContourLines))
                    {
                        CreateExtrudedOrRuledContourLines(mesh, bottomPolyline, topPolyline);
                    }
                }
            }
            // Surface lines are skipped for planar breps.
            if (!brep.IsPlanar && level.HasFlag(CcSurfaceMeshLevel.SurfaceLines))
            {
                var p0 = botMidPoint;
                var p1 = topMidPoint;

                if (onlyTwoLines)
                {
                    var p2 = secMidPoint;
                    var p3 = fourthMidPoint;

                    // Two crossing lines: bottom midpoint to top midpoint (indices 0-1), and
                    // between the midpoints of the two connecting edges (indices 2-3).
                    mesh.LinesSurfaceVertices = new CcPointList(new[] { p0, p1, p2, p3 });
                    mesh.LinesSurfaceIndices = new List<int>
                    {
                        0, 1, 2, 3
                    };
                }
                else
                {
                    CreateExtrudedOrRuledSurfaceLines(mesh, bottomPolyline, topPolyline,
                      botMidPoint, topMidPoint);
                }
            }
            return mesh;
        }

        /// <summary>
        /// Setup scale factor for the outer boundary of the planar surface.
        /// </summary>
        internal static CcVector3d SetupOuterScaleFactor()
        {
            // Setup scale factor
            var sInner = 1.0 - 2.0 * CcSettings.OutlineRatio;
            // Turns OutlineRatio into a uniform shrink factor that takes the ratio off each side.
            // Example: OutlineRatio 0.05 gives 0.9 on every axis.
            return new CcVector3d(sInner, sInner, sInner);
        }

        /// <summary>
        /// Setup scale factor for the inner boundary of the planar surface (hole).
        /// </summary>
        internal static CcVector3d SetupHoleScaleFactor()
        {
            // Setup scale factor
            var sInner = 1.0 + 2.0 * CcSettings.OutlineRatio;
            // Mirror of SetupOuterScaleFactor that enlarges instead. Example: OutlineRatio 0.05
            // gives 1.1 on every axis, used to draw outlines around holes.
            return new CcVector3d(sInner, sInner, sInner);
        }

        /// <summary>
        /// Builds a macro element's mesh by stitching together meshes that already exist. Contour
        /// lines come from the boundary edges' curve meshes and triangles from the internal
        /// surfaces' surface meshes. Nothing is approximated here, so those meshes must already be
        /// built.
        /// </summary>
        internal static CcSurfaceMesh CreateMacroElementSurfaceMesh(CcSurfaceBrep brep, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            if (brep == null || !brep.IsValid)
                return null;

            var mesh = new CcSurfaceMesh();
            var ownerGeometry = brep.Owner;
            var edges = brep.OuterBoundary.Edges;

            #region Contour and Selection lines
            if (level.HasFlag(CcSurfaceMeshLevel.ContourLines) || level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
            {
                CcPointList linesVertices = new CcPointList();
                List<int> linesIndices = new List<int>();
                int lastIndex = 0;
                // Edge line meshes are concatenated, and each edge's indices are shifted by the
                // number of vertices gathered so far. Example: if the first edge adds 3 vertices
                // with indices 0,1,1,2, the second edge's index 0 becomes 3.
                foreach (var edge in edges.Where(m => m.Mesh != null))
                {
                    linesVertices.AddRange(edge.CurveMesh.LinesVertices);
                    foreach (var index in edge.CurveMesh.LinesIndices)
                    {
                        linesIndices.Add(index + lastIndex);
                    }
                    lastIndex += edge.CurveMesh.LinesVertices.Count;
                }
                mesh.LinesContourVertices = linesVertices;
                mesh.LinesContourIndices = linesIndices;

                // The selection outline is a copy of the contour vertices scaled about the owner's
                // centroid by the outer shrink factor. Duplicate keeps the contour vertices
                // unscaled, and ToList gives the selection its own copy of the index list.
                var outline = CcSurfaceMeshCreator.SetupOuterScaleFactor();
                CcPointList outlinedPoints = linesVertices.Duplicate();
                CcMeshHelper.ScaleVertices(outlinedPoints, brep.Owner.Centroid, outline);

                mesh.LinesSelectionVertices = outlinedPoints;
                mesh.LinesSelectionIndices = linesIndices.ToList();
            }
            #endregion

            #region Triangles
            if (level.HasFlag(CcSurfaceMeshLevel.Triangles))
            {
                CcPointList triasVertices = new CcPointList();
                List<CcVector3d> triasNormals = new List<CcVector3d>();
                List<int> triasIndices = new List<int>();
                int lastIndex = 0;

                // Uses the same offset scheme for the triangles of each internal surface, merging
                // vertices, normals and indices. This block runs only for the Triangles flag, so
                // VerticesOnly or MeshLines alone produce no vertices for a macro element.
                foreach (var surface in (ownerGeometry as CcMacroElementSurface).InternalSurfaces)
                {
                    triasVertices.AddRange(surface.SurfaceMesh.TriasVertices);
                    triasNormals.AddRange(surface.SurfaceMesh.TriasNormals);

                    foreach (var index in surface.SurfaceMesh.TriasIndices)
                    {
                        triasIndices.Add(index + lastIndex);
                    }
                    lastIndex += surface.SurfaceMesh.TriasVertices.Count;
                }

                mesh.TriasVertices = triasVertices;
                mesh.TriasNormals = triasNormals;
                mesh.TriasIndices = triasIndices;
            }
            #endregion
            return mesh;
        }

        /// <summary>
        /// Lines are built first and triangles last. CreateRevolvedMesh runs the self-intersection
        /// check and returns early on a hit, so a self-intersecting revolved surface still returns
        /// a mesh that carries only its line data.
        /// </summary>
        internal static CcSurfaceMesh CreateRevolvedSurfaceMesh(CcSurfaceBrep brep, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            if (brep == null || !brep.IsValid)
                return null;

            var mesh = new CcSurfaceMesh();

            #region Contour Lines
            if (level.HasFlag(CcSurfaceMeshLevel.ContourLines))
            {
                CreateRevolvedContourLines(mesh, brep, quality);
            }
            #endregion

            #region Selection Lines
            if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
            {
                CreateRevolvedSelectionLines(mesh, brep, quality);
            }
            #endregion

            #region Surface Lines
            if (level.HasFlag(CcSurfaceMeshLevel.SurfaceLines))
            {
                CreateRevolvedSurfaceLines(mesh, brep, quality);
            }
            #endregion

            #region Triangles (incl. MeshLines)
            CreateRevolvedMesh(mesh, brep, quality, level, out int numSegmentsU, out int numSegmentsV);
            #endregion

            return mesh;
        }

        /// <summary>
        /// Same pipeline as the ruled builder, with two differences. The self-intersection check
        /// runs regardless of the message log and planarity, and a hit returns null. Contour lines
        /// here follow the ContourLines flag directly.
        /// </summary>
        internal static CcSurfaceMesh CreateExtrudedSurfaceMesh(CcSurfaceBrep brep, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            if (brep == null || !brep.IsValid)
                return null;

            CcPolyline bottomPolyline;
            CcPolyline topPolyline;
            CcPoint3d botMidPoint;
            CcPoint3d topMidPoint;
            CcPoint3d secondMidPoint;
            CcPoint3d fourthMidPoint;
            bool onlyTwoLines;
            getBotTopPolylinesOfExtrudedOrRuled(brep, quality, out onlyTwoLines,
                out bottomPolyline, out topPolyline, out botMidPoint, out topMidPoint, out secondMidPoint, out fourthMidPoint);

            // Only missing or mismatched polylines are rejected here; zero-length directrices are
            // not tested as they are in the ruled builder.
            if (bottomPolyline == null || topPolyline == null || bottomPolyline.Count != topPolyline.Count)
                return null;

            var mesh = new CcSurfaceMesh();
            TriangulateExtrudedOrRuled(mesh, bottomPolyline, topPolyline, brep.Plane, level);

            if (checkSelfIntersection(brep, mesh))
                return null;

            if (level.HasFlag(CcSurfaceMeshLevel.ContourLines))
            {
                CreateExtrudedOrRuledContourLines(mesh, bottomPolyline, topPolyline);
            }
            if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
            {
                CreateExtrudedOrRuledSelectionLines(mesh, bottomPolyline, topPolyline);
            }
            if (!brep.IsPlanar && level.HasFlag(CcSurfaceMeshLevel.SurfaceLines))
            {
                CreateExtrudedOrRuledSurfaceLines(mesh, bottomPolyline, topPolyline, botMidPoint, topMidPoint);
            }
            return mesh;
        }

        /// <summary>
        /// Joins the outer boundary edges into one point loop and meshes it as a polygon. Each edge
        /// follows its loop orientation: an existing curve mesh polyline is reversed when the
        /// orientation flag is false, otherwise the edge is approximated with the reverse argument
        /// set.
        /// </summary>
        internal static CcSurfaceMesh CreatePlanarSurfaceMesh(CcSurfaceBrep brep, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            var points = new CcPointList();
            for (int i = 0; i < brep.OuterBoundary.Edges.Count; i++)
            {
                var edge = brep.OuterBoundary.Edges[i];
                var orientation = brep.OuterBoundary.EdgesOrientations[i];
                CcPoint3d[] edgePoints;
                if (edge.CurveMesh != null)
                {
                    var polyline = edge.CurveMesh.Polyline;
                    if (!orientation)
                        polyline.Reverse();
                    edgePoints = polyline.ToArray();
                }
                else
                    edgePoints = edge.Approximate(quality, !orientation);

                if (edgePoints != null)
                {
                    // The first edge adds all its points. Later edges skip their first point,
                    // which repeats the previous edge's last point. Example: four edges of 3
                    // points each give 3+2+2+2 = 9 points.
                    if (i == 0)
                        points.AddRange(edgePoints);
                    else
                        points.AddRange(edgePoints.Skip(1));
                }
            }

            if (points.Count == 0)
                return null;

            var polygon = new CcPolygon(points, false);
            if (!polygon.IsValid)
                return null;

            // The shortest edge of positive length sets the minimum segment length for the
            // selection outline. If every edge has zero length, Min throws
            // InvalidOperationException.
            return CreatePolygonalSurfaceMesh(polygon, brep.OuterBoundary.Edges.Where(e => e.Length > 0.0).Min(e => e.Length), level);
        }

        internal static CcSurfaceMesh CreatePolygonalSurfaceMesh(CcSurfaceBrep brep, CcSurfaceMeshLevel level)
        {
            if (brep == null || !brep.IsValid)
                return null;

            // Prefers the polygon stored on a polygonal owner. Otherwise it builds an open polygon
            // from the outer boundary vertices.
            var polygon = brep.Owner is CcPolygonalSurface
                ? (brep.Owner as CcPolygonalSurface).Polygon
                : new CcPolygon(brep.OuterBoundary.Vertices, false);

            return CreatePolygonalSurfaceMesh(polygon, brep.OuterBoundary.Edges.Where(e => e.Length > 0.0).Min(e => e.Length), level);
        }

        /// <summary>
        /// Core polygon mesher that the planar and polygonal builders and the hole and trim code
        /// all reach. It triangulates the polygon once and derives every requested part from that
        /// triangulation and the polygon's outline.
        /// </summary>
        internal static CcSurfaceMesh CreatePolygonalSurfaceMesh(CcPolygon polygon, double minSegmentLength, CcSurfaceMeshLevel level)
        {
            if (polygon == null || !polygon.IsValid)
                return null;

            CcGlobals.EnableFastMode(CcFastMode.All);

            var mesh = new CcSurfaceMesh();
            // The complete polygonal cell is set for every level, so hole and trim code can rely
            // on it even when no triangles were requested.
            mesh.CompletePolygonalCell = new CcCompletePolygonalMeshCell(polygon);

            var triangulator = new CcTriangulator(polygon);
            var triangles = triangulator.GetTriangles();
            // TriasVertices is set whatever the level. The flattened triangle triples and the
            // wireframe indices both point into this unclosed vertex list.
            mesh.TriasVertices = polygon.UnclosedPolyline;

            if (level.HasFlag(CcSurfaceMeshLevel.Triangles))
            {
                List<int> indices = new List<int>();
                foreach (var triangle in triangles)
                {
                    indices.AddRange(triangle);
                }
                mesh.TriasIndices = indices;

                // A polygon is flat, so the triangulator's single normal is copied to every
                // vertex.
                mesh.TriasNormals = new List<CcVector3d>(mesh.TriasVertices.Count);
                var normal = triangulator.Normal;
                for (int i = 0; i < mesh.TriasVertices.Count; i++)
                {
                    mesh.TriasNormals.Add(normal);
                }
            }

            if (level.HasFlag(CcSurfaceMeshLevel.MeshLines))
            {
                mesh.LinesMeshIndices = BOHelper.CreateLinesIndices(triangles).ToList();
            }

            if (level.HasFlag(CcSurfaceMeshLevel.ContourLines))
            {
                mesh.LinesContourVertices = polygon.UnclosedPolyline.Duplicate();
                // The contour is a closed loop over polygon.Count - 1 points, with indices
                // starting at 0 and a closing segment back to the start.
                mesh.LinesContourIndices = BOHelper.CreateContinuosLinesIndices(polygon.Count - 1, 0, true).ToList();
            }

            if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
            {
                mesh.LinesSelectionVertices = new CcPointList();
                mesh.LinesSelectionIndices = new List<int>();

                int offset = 0;
                // Outline can return several loops. Each loop is cleaned of short segments and its
                // last point is dropped, so the closing segment added by the index builder does
                // not double it. Each loop's indices are then offset by the vertices already
                // stored. Example: a first loop of 4 points shifts the second loop's indices by 4.
                foreach (var outline in polygon.Outline(minSegmentLength))
                {
                    var polyline = new CcPolyline(outline);
                    polyline.DeleteShortSegments();
                    var points = polyline.GetRange(0, polyline.Count - 1);

                    mesh.LinesSelectionIndices.AddRange(BOHelper.CreateContinuosLinesIndices(points.Count, offset, true));
                    mesh.LinesSelectionVertices.AddRange(points);
                    offset = mesh.LinesSelectionVertices.Count;
                }
            }

            // Fast mode is turned on only after the validity check, so the early null return needs
            // no matching DisableFastMode.
            CcGlobals.DisableFastMode();
            return mesh;
        }

        internal static CcSurfaceMesh CreateCircularSurfaceMesh(CcSurfaceBrep brep, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            if (brep == null || !brep.IsValid)
                return null;

            // Casts the owner to CcCircularSurface, so a Circle-typed brep must be owned by a
            // circular surface.
            return CreateCircularSurfaceMesh((brep.Owner as CcCircularSurface).Circle, quality, level);
        }

        internal static CcSurfaceMesh CreateCircularSurfaceMesh(CcCircle circle, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            var mesh = new CcSurfaceMesh();

            // The contour vertices come from the circle's curve mesh. They are needed beyond the
            // contour itself because TriangulateConic builds its fan from them.
            if (level.HasFlag(CcSurfaceMeshLevel.ContourLines))
            {
                var contourMesh = circle.CreateCurveMesh(quality, CcCurveMeshLevel.Lines);
                mesh.LinesContourIndices = contourMesh.LinesIndices;
                mesh.LinesContourVertices = contourMesh.LinesVertices;

                List<CcPoint3d> vertices = new List<CcPoint3d>();
                // Walks the index list two at a time and adds both endpoints of each segment.
                // Shared vertices therefore appear twice in the polygon used for the complete
                // polygonal cell.
                for (int i = 0; i < mesh.LinesContourIndices.Count - 1; i += 2)
                {
                    vertices.Add(mesh.LinesContourVertices[mesh.LinesContourIndices[i]]);
                    vertices.Add(mesh.LinesContourVertices[mesh.LinesContourIndices[i + 1]]);
                }
                mesh.CompletePolygonalCell = new CcCompletePolygonalMeshCell(new CcPolygon(vertices, false));
            }

            // TriangulateConic reads LinesContourVertices, which is filled only under
            // ContourLines. Requesting Triangles without ContourLines therefore yields no
            // triangles for a circle.
            TriangulateConic(mesh, circle.Center, circle.Normal, level);

            if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
            {
                // The selection circle is concentric: offset mode subtracts OutlineOffset from the
                // radius, and ratio mode scales it by 1 - OutlineRatio. Abs keeps the radius
                // positive; for example radius 2 with offset 3 gives -1, which becomes 1.
                var radius = circle.Radius;
                if (CcSettings.OutlineMode == CcOutlineMode.Offset)
                    radius -= CcSettings.OutlineOffset;
                else
                    radius *= 1.0 - CcSettings.OutlineRatio;
                radius = Math.Abs(radius);

                var selectionCircle = new CcCircle(circle.Plane, radius);
                var selectionMesh = selectionCircle.CreateCurveMesh(quality, CcCurveMeshLevel.Lines);
                if (selectionMesh != null)
                {
                    mesh.LinesSelectionIndices = selectionMesh.LinesIndices;
                    mesh.LinesSelectionVertices = selectionMesh.LinesVertices;
                }
            }
            return mesh;
        }

        internal static CcSurfaceMesh CreateEllipticSurfaceMesh(CcSurfaceBrep brep, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            if (brep == null || !brep.IsValid)
                return null;

            return CreateEllipticSurfaceMesh((brep.Owner as CcEllipticSurface).Ellipse, quality, level);
        }

        /// <summary>
        /// Mirrors the circular builder without the complete polygonal cell. Triangles again depend
        /// on ContourLines having filled the contour vertices.
        /// </summary>
        internal static CcSurfaceMesh CreateEllipticSurfaceMesh(CcEllipse ellipse, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            var mesh = new CcSurfaceMesh();

            if (level.HasFlag(CcSurfaceMeshLevel.ContourLines))
            {
                var contourMesh = ellipse.CreateCurveMesh(quality, CcCurveMeshLevel.Lines);
                mesh.LinesContourIndices = contourMesh.LinesIndices;
                mesh.LinesContourVertices = contourMesh.LinesVertices;
            }

            TriangulateConic(mesh, ellipse.Center, ellipse.Normal, level);

            if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
            {
                // Each semiaxis is reduced on its own: offset mode subtracts OutlineOffset, ratio
                // mode multiplies by 1 - OutlineRatio. Unlike the circle, no Abs is applied here.
                var semiaxisX = ellipse.SemiaxisX;
                var semiaxisY = ellipse.SemiaxisY;
                if (CcSettings.OutlineMode == CcOutlineMode.Offset)
                {
                    semiaxisX -= CcSettings.OutlineOffset;
                    semiaxisY -= CcSettings.OutlineOffset;
                }
                else
                {
                    semiaxisX *= 1.0 - CcSettings.OutlineRatio;
                    semiaxisY *= 1.0 - CcSettings.OutlineRatio;
                }

                var selectionEllipse = new CcEllipse(ellipse.Plane, semiaxisX, semiaxisY);
                var selectionMesh = selectionEllipse.CreateCurveMesh(quality, CcCurveMeshLevel.Lines);
                mesh.LinesSelectionIndices = selectionMesh.LinesIndices;
                mesh.LinesSelectionVertices = selectionMesh.LinesVertices;
            }
            return mesh;
        }

        /// <summary>
        /// Samples the NURBS on a regular parameter grid. Triangles, wireframe, contour, selection
        /// and surface lines all index into or copy from that grid, and the control net is drawn
        /// from the control points.
        /// </summary>
        internal static CcSurfaceMesh CreateNurbsSurfaceMesh(CcSurfaceBrep brep, SmoothingQuality quality, CcSurfaceMeshLevel level)
        {
            if (brep == null || !brep.IsValid)
                return null;

            CcGlobals.EnableFastMode(CcFastMode.All);

            var mesh = new CcSurfaceMesh();
            var nurbs = brep.Owner as CcNurbsSurface;
            if (nurbs == null)
                return null;

            // Grid density is the quality's control-point factor times the control-point count,
            // capped at 30 segments per direction. Example: a factor of 4 with 5 control points
            // gives 20 segments, and with 10 control points gives 40, capped to 30.
            int numSegmentsU = Math.Min(SmoothingFactor.ControlPoints(quality) * nurbs.ControlPointsCountU, 30);
            int numSegmentsV = Math.Min(SmoothingFactor.ControlPoints(quality) * nurbs.ControlPointsCountV, 30);
            int numVertsU = numSegmentsU + 1;
            int numVertsV = numSegmentsV + 1;
            int numVerts = numVertsU * numVertsV;
            double deltaU = nurbs.DomainU.Length / numSegmentsU;
            double deltaV = nurbs.DomainV.Length / numSegmentsV;

            #region Triangles
            if (HasTriangleVertices(level))
            {
                CcPoint3d[] vertices = new CcPoint3d[numVerts];
                CcVector3d[] normals = new CcVector3d[numVerts];

                for (int v = 0; v <= numSegmentsV; v++)
                {
                    // The last row and column use the domain end exactly instead of T0 + n *
                    // delta, so rounding cannot leave the grid short of the edge.
                    double paramV = v == numSegmentsV ? nurbs.DomainV.T1 : nurbs.DomainV.T0 + v * deltaV;

                    for (int u = 0; u <= numSegmentsU; u++)
                    {
                        double paramU = u == numSegmentsU ? nurbs.DomainU.T1 : nurbs.DomainU.T0 + u * deltaU;

                        // Vertices are stored row by row: row v, column u sits at v * numVertsU +
                        // u. The index helpers below all assume this layout.
                        int index = v * numVertsU + u;
                        vertices[index] = nurbs.PointAt(paramU, paramV);

                        // Normals are evaluated only when Triangles is requested. VerticesOnly and
                        // MeshLines need just the positions.
                        if (level.HasFlag(CcSurfaceMeshLevel.Triangles))
                            normals[index] = nurbs.NormalAt(paramU, paramV);
                    }
                }

                mesh.TriasVertices = new CcPointList(vertices);

                if (level.HasFlag(CcSurfaceMeshLevel.Triangles))
                {
                    mesh.TriasNormals = normals.ToList();
                    mesh.TriasIndices = CreateTriasIndices(numVertsU, numVertsV);
                }
            }
            #endregion

            // An offset of one grid step moves the selection ring one row and one column inward
            // from the surface edge.
            int offsetU = 1;
            int offsetV = 1;

            if (mesh.TriasVertices != null)
            {
                if (level.HasFlag(CcSurfaceMeshLevel.MeshLines))
                {
                    mesh.LinesMeshIndices = CreateLinesMeshIndices(numVertsU, numVertsV);
                }

                if (level.HasFlag(CcSurfaceMeshLevel.ContourLines))
                {
                    // The contour is the ring of grid boundary indices. Those vertices are copied
                    // into their own list and joined as a closed loop.
                    var contourIndices = CreateLinesIndicesToTriasVertices(numVertsU, numVertsV, 0, 0);
                    mesh.LinesContourVertices = new CcPointList(contourIndices.Count);
                    for (int i = 0; i < contourIndices.Count; i++)
                    {
                        mesh.LinesContourVertices.Add(mesh.TriasVertices[contourIndices[i]]);
                    }
                    mesh.LinesContourIndices = CreateLinesIndices(contourIndices.Count, true);
                }

                if (level.HasFlag(CcSurfaceMeshLevel.SurfaceLines))
                {
                    // Surface lines are the middle grid row and middle grid column. Their vertices
                    // are copied in that order, matching the two strips CreateLinesSurfaceIndices
                    // produces.
                    var surfaceIndices = CreateLinesSurfaceIndicesToTriasVertices(numVertsU, numVertsV);
                    mesh.LinesSurfaceVertices = new CcPointList(surfaceIndices.Count);
                    for (int i = 0; i < surfaceIndices.Count; i++)
                    {
                        mesh.LinesSurfaceVertices.Add(mesh.TriasVertices[surfaceIndices[i]]);
                    }
                    mesh.LinesSurfaceIndices = CreateLinesSurfaceIndices(numVertsU, numVertsV);
                }

                if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
                {
                    var selectionIndices = CreateLinesIndicesToTriasVertices(numVertsU, numVertsV, offsetU, offsetV);
                    mesh.LinesSelectionVertices = new CcPointList(selectionIndices.Count);
                    for (int i = 0; i < selectionIndices.Count; i++)
                    {
                        mesh.LinesSelectionVertices.Add(mesh.TriasVertices[selectionIndices[i]]);
                    }
                    mesh.LinesSelectionIndices = CreateLinesIndices(selectionIndices.Count, true);
                }
            }

            #region Control Lines
            if (level.HasFlag(CcSurfaceMeshLevel.ControlLines))
            {
                // The control net is drawn from the control points in their stored row-by-row
                // order.
                var controlVertices = new CcPointList(nurbs.ControlPoints.Count);
                foreach (var controlPoint in nurbs.ControlPoints)
                {
                    controlVertices.Add(controlPoint.Location);
                }
                mesh.LinesControlVertices = controlVertices;

                int countU = nurbs.ControlPointsCountU;
                int countV = nurbs.ControlPointsCountV;
                List<int> controlIndices = new List<int>();
                // Each control point links to its right neighbour and to the point in the next
                // row. Example with countU 3: point 1 links to 2 and to 4.
                for (int v = 0; v < countV; v++)
                {
                    for (int u = 0; u < countU; u++)
                    {
                        int index = v * countU + u;
                        if (u < countU - 1)
                        {
                            controlIndices.Add(index);
                            controlIndices.Add(index + 1);
                        }
                        if (v < countV - 1)
                        {
                            controlIndices.Add(index);
                            controlIndices.Add(index + countU);
                        }
                    }
                }
                mesh.LinesControlIndices = controlIndices;
            }
            #endregion

            CcGlobals.DisableFastMode();
            return mesh;
        }

        /// <summary>
        /// Fans triangles from the center to the contour points. It does nothing unless contour
        /// vertices exist, at least three distinct points remain, and some triangle-vertex level is
        /// requested.
        /// </summary>
        private static void TriangulateConic(CcSurfaceMesh mesh, CcPoint3d center, CcVector3d normal, CcSurfaceMeshLevel level)
        {
            if (mesh == null || !center.IsValid || !normal.IsValid)
                return;

            if (!HasTriangleVertices(level))
                return;

            if (mesh.LinesContourVertices == null || mesh.LinesContourVertices.Count == 0)
                return;

            int countPoints = mesh.LinesContourVertices.Count;
            // A closed contour repeats its first point at the end. That duplicate is left out of
            // the fan so no zero-area triangle is produced.
            if (Enumerable.First(mesh.LinesContourVertices) == Enumerable.Last(mesh.LinesContourVertices))
                countPoints--;

            if (countPoints < 3)
                return;

            // Vertex 0 is the center and vertices 1..n are the contour points. All normals are the
            // conic's single normal.
            mesh.TriasVertices = new CcPointList(countPoints + 1);
            mesh.TriasVertices.Add(center);
            for (int i = 0; i < countPoints; i++)
            {
                mesh.TriasVertices.Add(mesh.LinesContourVertices[i]);
            }

            if (level.HasFlag(CcSurfaceMeshLevel.Triangles))
            {
                mesh.TriasNormals = new List<CcVector3d>(countPoints + 1);
                for (int i = 0; i <= countPoints; i++)
                {
                    mesh.TriasNormals.Add(normal);
                }

                List<int> indices = new List<int>();
                // Triangles (0, i-1, i) for i = 2..n, plus a closing triangle (0, n, 1). Example n
                // = 4: (0,1,2), (0,2,3), (0,3,4) and (0,4,1).
                for (int i = 2; i <= countPoints; i++)
                {
                    indices.Add(0);
                    indices.Add(i - 1);
                    indices.Add(i);
                }
                indices.Add(0);
                indices.Add(countPoints);
                indices.Add(1);
                mesh.TriasIndices = indices;
            }

            if (level.HasFlag(CcSurfaceMeshLevel.MeshLines))
            {
                // Each step adds a spoke from the center and a rim segment. The closing step adds
                // the spoke 0-n and the rim segment n-1 back to the first contour point.
                List<int> linesIndices = new List<int>();
                for (int i = 2; i <= countPoints; i++)
                {
                    linesIndices.Add(0);
                    linesIndices.Add(i - 1);
                    linesIndices.Add(i - 1);
                    linesIndices.Add(i);
                }
                linesIndices.Add(0);
                linesIndices.Add(countPoints);
                linesIndices.Add(countPoints);
                linesIndices.Add(1);
                mesh.LinesMeshIndices = linesIndices;
            }
        }

        /// <summary>
        /// Stitches two polylines of equal count into a strip. Bottom points come first and top
        /// points after them, so top point i sits at i + countPoints. Nothing is built unless
        /// triangle vertices are requested.
        /// </summary>
        private static void TriangulateExtrudedOrRuled(CcSurfaceMesh mesh, CcPolyline bottom, CcPolyline top, CcPlane plane, CcSurfaceMeshLevel level)
        {
            if (mesh == null || bottom == null || top == null || bottom.Count != top.Count)
                return;

            // Early exit if no triangle data is needed
            if (!HasTriangleVertices(level))
                return;

            int countPoints = bottom.Count;
            var vertices = new CcPointList(bottom);
            vertices.AddRange(top);
            mesh.TriasVertices = vertices;

            if (level.HasFlag(CcSurfaceMeshLevel.Triangles))
            {
                mesh.TriasNormals = new List<CcVector3d>(vertices.Count);

                // A valid brep plane means a flat strip, so its Z axis serves as every normal.
                if (plane.IsValid)
                {
                    var normalPlane = plane.ZAxis;
                    for (int i = 0; i < vertices.Count; i++)
                    {
                        mesh.TriasNormals.Add(normalPlane);
                    }
                }
                else
                {
                    // For curved strips, each of the four corners gets the normal of its single
                    // adjacent triangle. The corner formulas index the second and second-to-last
                    // points of each row, so they assume at least two points per polyline.
                    CcVector3d[] normals = new CcVector3d[vertices.Count];

                    CcVector3d outerNormal = CcVector3d.CrossProduct(vertices[1] - vertices[0], vertices[countPoints] - vertices[0]).ToUnitVector();
                    CcVector3d innerNormal;
                    normals[0] = outerNormal;
                    innerNormal = CcVector3d.CrossProduct(vertices[countPoints - 1 + countPoints] - vertices[countPoints - 1], vertices[countPoints - 2] - vertices[countPoints - 1]).ToUnitVector();
                    normals[countPoints - 1] = innerNormal;
                    outerNormal = CcVector3d.CrossProduct(vertices[0] - vertices[countPoints], vertices[countPoints + 1] - vertices[countPoints]).ToUnitVector();
                    normals[countPoints] = outerNormal;
                    innerNormal = CcVector3d.CrossProduct(vertices[countPoints * 2 - 2] - vertices[countPoints * 2 - 1], vertices[countPoints - 1] - vertices[countPoints * 2 - 1]).ToUnitVector();
                    normals[countPoints * 2 - 1] = innerNormal;

                    // Each interior point averages the cross products of its two neighbouring
                    // triangle edge pairs, then normalizes the sum.
                    for (int i = 1; i < countPoints - 1; i++)
                    {
                        innerNormal = CcVector3d.CrossProduct(vertices[i + countPoints] - vertices[i], vertices[i - 1] - vertices[i]);
                        outerNormal = CcVector3d.CrossProduct(vertices[i + 1] - vertices[i], vertices[i + countPoints] - vertices[i]);
                        normals[i] = (innerNormal + outerNormal).ToUnitVector();

                        innerNormal = CcVector3d.CrossProduct(vertices[i] - vertices[i + countPoints], vertices[i + countPoints + 1] - vertices[i + countPoints]);
                        outerNormal = CcVector3d.CrossProduct(vertices[i + countPoints - 1] - vertices[i + countPoints], vertices[i] - vertices[i + countPoints]);
                        normals[i + countPoints] = (innerNormal + outerNormal).ToUnitVector();
                    }
                    mesh.TriasNormals = normals.ToList();
                }

                // Two triangles per quad: (i, i+1, i+n) and (i+1, i+n+1, i+n). Example with n = 3
                // (bottom 0..2, top 3..5): (0,1,3), (1,4,3), (1,2,4) and (2,5,4).
                List<int> indices = new List<int>();

                for (int i = 0; i < countPoints - 1; i++)
                {
                    indices.Add(i);
                    indices.Add(i + 1);
                    indices.Add(i + countPoints);

                    indices.Add(i + 1);
                    indices.Add(i + countPoints + 1);
                    indices.Add(i + countPoints);
                }
                mesh.TriasIndices = indices;
            }

            if (level.HasFlag(CcSurfaceMeshLevel.MeshLines))
            {
                List<int> linesIndices = new List<int>();
                // The first rung (top 0 to bottom 0) is added once. Each quad then adds its bottom
                // edge, its diagonal from i+1 to i+n, the rung at i+1 and its top edge, so every
                // rung, rail segment and diagonal appears exactly once.
                linesIndices.Add(countPoints);
                linesIndices.Add(0);

                for (int i = 0; i < countPoints - 1; i++)
                {
                    //Curves
                    linesIndices.Add(i);
                    linesIndices.Add(i + 1);
                    linesIndices.Add(i + 1);
                    linesIndices.Add(i + countPoints);
                    linesIndices.Add(i + 1);
                    linesIndices.Add(i + countPoints + 1);
                    linesIndices.Add(i + countPoints + 1);
                    linesIndices.Add(i + countPoints);
                }
                mesh.LinesMeshIndices = linesIndices;
            }
        }

        /// <summary>
        /// The contour is the bottom polyline forward followed by the top polyline backward. Where
        /// the ends meet within epsilon, for example at a ruled surface's collapsed side, the
        /// repeated point is dropped from one of the two lists.
        /// </summary>
        public static void CreateExtrudedOrRuledContourLines(CcSurfaceMesh mesh, CcPolyline bottom, CcPolyline top)
        {
            if (mesh == null || bottom == null || top == null)
                return;

            var countPolyline1 = new CcPolyline(bottom);
            var countPolyline2 = new CcPolyline(top);
            countPolyline2.Reverse();

            if (countPolyline1.Last.EpsilonEquals(countPolyline2.First))
                countPolyline1.RemoveAt(countPolyline1.Count - 1);

            if (countPolyline1.First.EpsilonEquals(countPolyline2.Last))
                countPolyline2.RemoveAt(countPolyline2.Count - 1);

            countPolyline1.AddRange(countPolyline2);

            CcPlane plane;
            // A complete polygonal cell is set only when the joined contour lies in a plane. The
            // contour lines themselves are set in every case, as a closed loop.
            if (countPolyline1.TryGetPlane(out plane))
            {
                var polygon = new CcPolygon(countPolyline1, false);
                mesh.CompletePolygonalCell = new CcCompletePolygonalMeshCell(polygon);
            }
            mesh.LinesContourVertices = countPolyline1;
            mesh.LinesContourIndices = BOHelper.CreateContinuosLinesIndices(countPolyline1.Count, 0, true).ToList();
        }

        /// <summary>
        /// Insets each rung from both ends: by OutlineRatio in ratio mode, or by OutlineOffset over
        /// the rung's length in offset mode. This gives two inner polylines. Example: ratio 0.1 on
        /// a rung of length 10 places the two points at 1 and 9.
        /// </summary>
        public static void CreateExtrudedOrRuledSelectionLines(CcSurfaceMesh mesh, CcPolyline bottom, CcPolyline top)
        {
            if (mesh == null || bottom == null || top == null || bottom.Count != top.Count)
                return;

            var countPolyline1 = new CcPolyline(bottom.Count);
            var countPolyline2 = new CcPolyline(top.Count);

            for (int i = 0; i < bottom.Count; i++)
            {
                var line = new CcLineSegment(bottom[i], top[i]);
                var ratio = CcSettings.OutlineMode == CcOutlineMode.Ratio
                    ? CcSettings.OutlineRatio
                    : CcSettings.OutlineOffset / line.Length;

                var p1 = line.PointAt(ratio);
                countPolyline1.Add(p1);

                var p2 = line.PointAt(1.0 - ratio);
                countPolyline2.Add(p2);
            }

            var lengthPolyline1 = countPolyline1.Length;
            var lengthPolyline2 = countPolyline2.Length;

            // Each inner polyline is then trimmed at both ends by the same kind of amount measured
            // along its own length. The second one is reversed and appended, so the band closes
            // into a single loop.
            var offsetLength = CcSettings.OutlineMode == CcOutlineMode.Ratio ? lengthPolyline1 * CcSettings.OutlineRatio : CcSettings.OutlineOffset;

            var parameter1 = countPolyline1.ParameterAtLength(offsetLength);
            var parameter2 = countPolyline1.ParameterAtLength(lengthPolyline1 - offsetLength);
            var selectionPolyline1 = countPolyline1.GetTrimmed(parameter1, parameter2);

            offsetLength = (CcSettings.OutlineMode == CcOutlineMode.Ratio) ? lengthPolyline2 * CcSettings.OutlineRatio : CcSettings.OutlineOffset;

            parameter1 = countPolyline2.ParameterAtLength(offsetLength);
            parameter2 = countPolyline2.ParameterAtLength(lengthPolyline2 - offsetLength);
            var selectionPolyline2 = countPolyline2.GetTrimmed(parameter1, parameter2);
            selectionPolyline2.Reverse();

            selectionPolyline1.AddRange(selectionPolyline2);

            mesh.LinesSelectionVertices = selectionPolyline1;
            mesh.LinesSelectionIndices = BOHelper.CreateContinuosLinesIndices(selectionPolyline1.Count, 0, true).ToList();
        }

        public static void CreateExtrudedOrRuledSurfaceLines(CcSurfaceMesh mesh, CcPolyline bottom, CcPolyline top, CcPoint3d bottomMid, CcPoint3d topMid)
        {
            if (mesh == null || bottom == null || top == null || bottom.Count != top.Count)
                return;

            // The midpoint of each rung forms an open polyline running across the strip.
            var surfacePolyline = new CcPolyline(bottom.Count);

            for (int i = 0; i < bottom.Count; i++)
            {
                var p0 = bottom[i];
                var p1 = top[i];
                surfacePolyline.Add(new CcLineSegment(p0, p1).MidPoint);
            }

            // Indices for the midpoint polyline are taken before the two directrix midpoints are
            // appended. The extra pair (Count, Count+1) then points at those two points once they
            // are added.
            var draftingLinesIndices = BOHelper.CreateContinuosLinesIndices(surfacePolyline.Count, 0, false).ToList();

            draftingLinesIndices.Add(surfacePolyline.Count);
            draftingLinesIndices.Add(surfacePolyline.Count + 1);

            mesh.LinesSurfaceIndices = draftingLinesIndices;

            surfacePolyline.Add(bottomMid);
            surfacePolyline.Add(topMid);

            mesh.LinesSurfaceVertices = surfacePolyline;
        }

        public static void CreateRuledSelectionLines(CcSurfaceMesh mesh, CcPoint3d[] vertices)
        {
            // The vertices form a quad 0-1-2-3. line1 (0 to 1) and line2 (3 to 2) run the same
            // way, as do line3 (0 to 3) and line4 (1 to 2), so equal ratios give points across
            // from each other.
            var line1 = new CcLineSegment(vertices[0], vertices[1]);
            var line2 = new CcLineSegment(vertices[3], vertices[2]);
            var line3 = new CcLineSegment(vertices[0], vertices[3]);
            var line4 = new CcLineSegment(vertices[1], vertices[2]);

            var lines = new List<CcLineSegment> { line1, line2, line3, line4 };
            var countShortestLineLength = lines.Select(c => c.Length).Min();

            double percentage = CcSettings.OutlineRatio;

            // In ratio mode, every side uses the same fraction: OutlineRatio divided by the length
            // of the first side found with the shortest length. In offset mode, each side uses
            // OutlineOffset over its own length.
            foreach (var tempLine in lines)
            {
                if (tempLine.Length == countShortestLineLength)
                {
                    percentage = CcSettings.OutlineRatio / tempLine.Length;
                    break;
                }
            }

            var ratio1 = (CcSettings.OutlineMode == CcOutlineMode.Ratio)
                ? percentage
                : CcSettings.OutlineOffset / line1.Length;
            var ratio2 = (CcSettings.OutlineMode == CcOutlineMode.Ratio)
                ? percentage
                : CcSettings.OutlineOffset / line2.Length;
            var ratio3 = (CcSettings.OutlineMode == CcOutlineMode.Ratio)
                ? percentage
                : CcSettings.OutlineOffset / line3.Length;
            var ratio4 = (CcSettings.OutlineMode == CcOutlineMode.Ratio)
                ? percentage
                : CcSettings.OutlineOffset / line4.Length;

            // p1-p2 and p3-p4 are inset lines near the vertex 0-3 side and the vertex 1-2 side.
            // p5-p6 and p7-p8 are inset near the 0-1 side and the 3-2 side.
            var p1 = line1.PointAt(ratio1);
            var p2 = line2.PointAt(ratio2);

            var p3 = line1.PointAt(1.0 - ratio1);
            var p4 = line2.PointAt(1.0 - ratio2);

            var p5 = line3.PointAt(ratio3);
            var p6 = line4.PointAt(ratio4);

            var p7 = line3.PointAt(1.0 - ratio3);
            var p8 = line4.PointAt(1.0 - ratio4);

            // Each pair of crossing inset lines is intersected, and the parameter on the first
            // line locates the point. The four points fall near corners 0, 1, 2 and 3 in turn and
            // are joined as a closed loop.
            CcIntersection.LineLine(new CcLineSegment(p1, p2), new CcLineSegment(p5, p6),
                                    out double ratio1New11, out double _, CcSettings.ZeroTolerance, false);
            CcIntersection.LineLine(new CcLineSegment(p3, p4), new CcLineSegment(p5, p6),
                                    out double ratio2New22, out double _, CcSettings.ZeroTolerance, false);
            CcIntersection.LineLine(new CcLineSegment(p3, p4), new CcLineSegment(p7, p8),
                                    out double ratio3New33, out double _, CcSettings.ZeroTolerance, false);
            CcIntersection.LineLine(new CcLineSegment(p1, p2), new CcLineSegment(p7, p8),
                                    out double ratio4New44, out double _, CcSettings.ZeroTolerance, false);

            var ip11 = new CcLineSegment(p1, p2).PointAt(ratio1New11);
            var ip22 = new CcLineSegment(p3, p4).PointAt(ratio2New22);
            var ip33 = new CcLineSegment(p3, p4).PointAt(ratio3New33);
            var ip44 = new CcLineSegment(p1, p2).PointAt(ratio4New44);

            mesh.LinesSelectionVertices = new CcPointList(new[] { ip11, ip22, ip33, ip44 });
            mesh.LinesSelectionIndices = new List<int> { 0, 1, 1, 2, 2, 3, 3, 0 };
        }

        private static void CreateRevolvedContourLines(CcSurfaceMesh mesh, CcSurfaceBrep brep, SmoothingQuality quality)
        {
            // isClosed compares the sweep angle with 2π exactly. Only a full turn counts as
            // closed, and then the edge 2 points are left out.
            var loftSurf = brep.Owner as CcRevolvedSurface;
            var profileIsClosed = loftSurf.BaseCurve.IsClosed;
            var isClosed = loftSurf.Angle == 2.0 * Math.PI;

            var contour = new CcPolyline();
            // The loop is assembled as edge 3 reversed (only when the profile is open), then edge
            // 0, edge 1, and edge 2 reversed (only for a partial sweep). The index list is an open
            // strip over these points.
            if (!profileIsClosed)
            {
                var edge3Pts = brep.OuterBoundary.Edges[3].Approximate(quality, false);
                if (edge3Pts != null)
                    contour.AddRange(edge3Pts.Reverse());
            }
            contour.AddRange(brep.OuterBoundary.Edges[0].Approximate(quality, false));
            var edge1Pts = brep.OuterBoundary.Edges[1].Approximate(quality, false);
            if (edge1Pts != null)
                contour.AddRange(edge1Pts);

            if (!isClosed)
                contour.AddRange(brep.OuterBoundary.Edges[2].Approximate(quality, false).Reverse());

            mesh.LinesContourVertices = contour;
            var indices = BOHelper.CreateContinuosLinesIndices(contour.Count, 0, false).ToList();
            mesh.LinesContourIndices = indices;

            // The segment endpoint pairs are copied into a polygon, so shared points appear twice.
            // The cell is set only when that polygon is valid.
            List<CcPoint3d> vertices = new List<CcPoint3d>();
            for (int i = 0; i < mesh.LinesContourIndices.Count; i += 2)
            {
                int first = mesh.LinesContourIndices[i];
                int second = mesh.LinesContourIndices[i + 1];
                vertices.Add(mesh.LinesContourVertices[first]);
                vertices.Add(mesh.LinesContourVertices[second]);
            }

            var polygon = new CcPolygon(vertices, false);
            if (polygon.IsValid)
                mesh.CompletePolygonalCell = new CcCompletePolygonalMeshCell(polygon);
        }

        private static void CreateRevolvedSelectionLines(CcSurfaceMesh mesh, CcSurfaceBrep brep, SmoothingQuality quality)
        {
            CcGlobals.EnableFastMode(CcFastMode.All);

            var loftSurf = brep.Owner as CcRevolvedSurface;
            // The profile start's distance from the axis turns the offset into an angle. When the
            // start lies on the axis, the profile midpoint is measured instead, so the division
            // does not go through zero.
            var axis = loftSurf.AxisOfRevolution;
            var angle = loftSurf.Angle;
            var tempPoint = loftSurf.BaseCurve.VertexAtStart.Location;
            double axisDistance = tempPoint.DistanceTo(axis.ClosestPoint(tempPoint));
            if (axisDistance < CcSettings.ZeroTolerance)
            {
                tempPoint = loftSurf.BaseCurve.PointAtMid;
                axisDistance = tempPoint.DistanceTo(axis.ClosestPoint(tempPoint));
            }
            double trimParameter = 0.0;

            // The trim amount is a rotation angle. In offset mode it is the offset divided by the
            // profile start's distance from the axis, giving the angle of an arc of that length. A
            // profile start on the axis takes the profile midpoint's distance instead.
            if (CcSettings.OutlineMode == CcOutlineMode.Offset)
                trimParameter = CcSettings.OutlineOffset / axisDistance;
            else
            {
                // In ratio mode, the trim angle is OutlineRatio divided by twice the shortest edge
                // of positive length.
                var edgeMinLength = brep.OuterBoundary.Edges.Where(e => e.Length > 0.0).Min(e => e.Length);
                trimParameter = CcSettings.OutlineRatio / (2.0 * edgeMinLength);
            }

            // Three copies of the profile are rotated to the trim angle, half the sweep, and the
            // sweep minus the trim angle. Together they give the inset profile at each side plus a
            // middle one for fitting arcs.
            var loftCurvePlus = loftSurf.BaseCurve.DuplicateCurve() as CcSimpleCurve;
            var loftCurveMiddle = loftSurf.BaseCurve.DuplicateCurve() as CcSimpleCurve;
            var loftCurveMinus = loftSurf.BaseCurve.DuplicateCurve() as CcSimpleCurve;

            loftCurvePlus.Rotate(trimParameter, axis.Direction, axis.Position);
            loftCurveMiddle.Rotate(angle / 2.0, axis.Direction, axis.Position);
            loftCurveMinus.Rotate(angle - trimParameter, axis.Direction, axis.Position);

            var crurve1 = new CcPolyline(loftCurvePlus.Approximate(quality, false));
            var crurve2 = new CcPolyline(loftCurveMiddle.Approximate(quality, false));
            var crurve3 = new CcPolyline(loftCurveMinus.Approximate(quality, false));

            var curveLength = crurve1.Length;
            var trimDistance =
                (CcSettings.OutlineMode == CcOutlineMode.Ratio)
                ? curveLength * CcSettings.OutlineRatio
                : CcSettings.OutlineOffset;

            // The trim distance is capped at the profile length, so the parameters below stay
            // within the curve.
            if (trimDistance > curveLength)
                trimDistance = curveLength;

            // The trim parameters are measured on the first rotated copy and reused on the other
            // two. This keeps the three trimmed profiles in step, which the three-point arcs
            // depend on.
            var param1 = crurve1.ParameterAtLength(trimDistance);
            var param2 = crurve1.ParameterAtLength(curveLength - trimDistance);
            var arc = crurve1.GetTrimmed(param1, param2);
            var middle = crurve2.GetTrimmed(param1, param2);
            var end = crurve3.GetTrimmed(param1, param2);

            var arc0 = new CcCircularArc(arc.First, middle.First, end.First);
            var arcEnd = new CcCircularArc(arc.Last, middle.Last, end.Last);

            // If either arc through corresponding endpoints cannot be built, no selection lines
            // are set, and fast mode is turned off before returning.
            if (!arc0.IsValid || !arcEnd.IsValid)
            {
                CcGlobals.DisableFastMode();
                return;
            }

            // Outline order: first trimmed profile, the arc through the trimmed ends, the last
            // profile reversed, then the arc through the trimmed starts reversed. The last point
            // returns to the start, so open-strip indices still close the loop.
            var selectionOutline = new CcPolyline(arc);
            selectionOutline.AddRange(arcEnd.Approximate(quality, false));
            selectionOutline.AddRange(end.ToArray().Reverse());
            selectionOutline.AddRange(arc0.Approximate(quality, false).Reverse());

            mesh.LinesSelectionVertices = selectionOutline;
            mesh.LinesSelectionIndices = BOHelper.CreateContinuosLinesIndices(selectionOutline.Count, 0, false).ToList();

            CcGlobals.DisableFastMode();
        }

        private static void CreateRevolvedSurfaceLines(CcSurfaceMesh mesh, CcSurfaceBrep brep, SmoothingQuality quality)
        {
            var loftSurf = brep.Owner as CcRevolvedSurface;
            var axis = loftSurf.AxisOfRevolution;
            var angle = loftSurf.Angle;
            var curve = loftSurf.BaseCurve.DuplicateCurve() as CcSimpleCurve;
            // One profile copy is rotated to half the sweep. A circular arc through the original
            // profile's midpoint, around the axis and over the full sweep, gives the second
            // surface line.
            curve.Rotate(angle / 2.0, axis.Direction, axis.Position);
            var midPoint = loftSurf.BaseCurve.PointAtMid;
            var closestPt = axis.ClosestPoint(midPoint);
            double axisDistance = midPoint.DistanceTo(closestPt);

            var plane = CcPlane.CreateFromXZ(closestPt, midPoint - closestPt, axis.Direction);
            // The arc plane has its X axis from the axis toward the midpoint. When the midpoint
            // lies on the axis the plane is invalid, and the arc is built from the axis point and
            // the angle instead.
            CcCircularArc axisArc = plane.IsValid ? new CcCircularArc(plane, axisDistance, angle) : new CcCircularArc(closestPt, angle);

            var crurve0 = new CcPolyline(axisArc.Approximate(quality, false));
            // The arc strip is indexed first. The profile strip is then indexed with an offset of
            // the arc's point count, matching the order in which the points are appended.
            var surfLinesIndices = new List<int>(BOHelper.CreateContinuosLinesIndices(crurve0.Count, 0, false));

            var pts = curve.Approximate(quality, false);
            surfLinesIndices.AddRange(BOHelper.CreateContinuosLinesIndices(pts.Count(), crurve0.Count, false));
            crurve0.AddRange(pts);

            mesh.LinesSurfaceVertices = crurve0;
            mesh.LinesSurfaceIndices = surfLinesIndices;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Uses the owner's analytic test for ruled, extruded and revolved surfaces, and otherwise
        /// falls back to testing the mesh triangles. On a hit it logs an error, replaces the error
        /// highlight data with the returned highlight mesh, and returns true, which makes the
        /// callers skip or drop the mesh.
        /// </summary>
        private static bool checkSelfIntersection(CcSurfaceBrep brep, CcSurfaceMesh mesh)
        {
            #region analytic self intersection check
            bool isSelfIntersecting;
            CcHighlightMesh highlightMesh;
            var owner_ruled = brep.Owner as CcRuledSurface;
            if (owner_ruled != null)
            {
                isSelfIntersecting = owner_ruled.SelfIntersectsAnalytic(CcSettings.ZeroTolerance, out highlightMesh);
            }
            else
            {
                var owner_extrud = brep.Owner as CcExtrudedSurface;
                if (owner_extrud != null)
                {
                    isSelfIntersecting = owner_extrud.SelfIntersectsAnalytic(CcSettings.ZeroTolerance, out highlightMesh);
                }
                else
                {
                    var owner_revolved = brep.Owner as CcRevolvedSurface;
                    if (owner_revolved != null)
                    {
                        isSelfIntersecting = owner_revolved.SelfIntersectsAnalytic(CcSettings.ZeroTolerance, out highlightMesh);
                    }
                    else
                    {
                        isSelfIntersecting = mesh.SelfIntersects(CcSettings.ZeroTolerance, out highlightMesh);
                    }
                }
            }

            if (isSelfIntersecting)
            {
                CcMessageLog.Init(0, CcObjectType.Surface, "checkSelfIntersection", null);
                CcMessageLog.AddError("The surface self-intersects. See highlighted intersections.");
                if (highlightMesh != null)
                {
                    CcMessageLog.ErrorBOData.Clear();
                    CcMessageLog.ErrorBOData.Add(highlightMesh.CreateBOData() as HighlightBOData);
                }

                return true;
            }
            #endregion
            return false;
        }

        private static void CreateRevolvedMesh(CcSurfaceMesh mesh, CcSurfaceBrep brep, SmoothingQuality quality, CcSurfaceMeshLevel level, out int numSegmentsU, out int numSegmentsV)
        {
            numSegmentsU = 0;
            numSegmentsV = 0;

            if (!HasTriangleVertices(level))
                return;

            // Runs before any vertices exist. The revolved owner's analytic test is used here, so
            // the still-empty mesh is not what gets tested.
            if (checkSelfIntersection(brep, mesh))
                return;

            CcGlobals.EnableFastMode(CcFastMode.All);

            var revolvedSrf = brep.Owner as CcRevolvedSurface;

            // Start points
            var basePolyline = revolvedSrf.BaseCurve.CurveMesh.Polyline;
            // U segments come from the base curve mesh, where each segment takes two line indices,
            // or otherwise from the approximation count.
            numSegmentsU = basePolyline != null
                ? revolvedSrf.BaseCurve.CurveMesh.LinesIndices.Count / 2
                : revolvedSrf.BaseCurve.ApproximationSegmentsCount(quality);
            int ccCount = SmoothingFactor.ConstantCurvature(quality);

            // V segments scale with the sweep: the constant-curvature count times |angle| / 2π,
            // rounded up. Example: a count of 24 and a quarter turn (π/2) give 6 segments of π/12
            // each.
            numSegmentsV = (int)Math.Ceiling(ccCount * Math.Abs(revolvedSrf.Angle) / (2 * Math.PI));
            double deltaAngle = revolvedSrf.Angle / numSegmentsV;
            CcPointList vertices = new CcPointList(numSegmentsU * numSegmentsV);

            // Outer circumferencial curve
            var outerPolyline = basePolyline ?? new CcPointList(revolvedSrf.BaseCurve.Approximate(numSegmentsU, false));
            // Row 0 is the base profile, rows 1..V-1 are rotated copies of its curve mesh, and the
            // last row is edge 2 approximated with U segments. CreateRevolvedTriasIndices and the
            // normal code treat this as a grid of V+1 rows with U+1 points each.
            vertices.AddRange(outerPolyline);

            // Vertical profile lines
            for (int i = 1; i < numSegmentsV; i++)
            {
                var mesh_i = revolvedSrf.BaseCurve.CurveMesh.Duplicate(null);
                mesh_i.Rotate(i * deltaAngle, revolvedSrf.AxisOfRevolution.Direction, revolvedSrf.AxisOfRevolution.Position);
                vertices.AddRange((mesh_i as CcCurveMesh).Polyline);
            }

            // Inner circumferencial curve
            var innerPolyline = new CcPointList(brep.OuterBoundary.Edges[2].Approximate(numSegmentsU, false));
            vertices.AddRange(innerPolyline);

            // Round data 
            for (int key = 0; key < vertices.Count; key++)
            {
                // Coordinates are rounded to six decimals. The seam tests in
                // CreateRevolvedTriasNormals compare these rounded points.
                vertices[key] = new CcPoint3d(Math.Round(vertices[key].X, 6), Math.Round(vertices[key].Y, 6), Math.Round(vertices[key].Z, 6));
            }

            mesh.TriasVertices = vertices;

            if (level.HasFlag(CcSurfaceMeshLevel.Triangles))
            {
                // The grid size passed on is points per row (U+1) and number of rows (V+1).
                CreateRevolvedTriasIndices(mesh, numSegmentsU + 1, numSegmentsV + 1);
                CreateRevolvedTriasNormals(mesh, vertices.ToArray(), numSegmentsU + 1, numSegmentsV + 1);
            }
            if (level.HasFlag(CcSurfaceMeshLevel.MeshLines))
            {
                CreateRevolvedLinesMeshIndices(mesh, numSegmentsU + 1, numSegmentsV + 1);
            }

            CcGlobals.DisableFastMode();
        }

        /// <summary>
        /// Same two-triangles-per-cell scheme as CreateTriasIndices, applied to the revolved grid,
        /// where u runs along the profile and v across the rotation steps.
        /// </summary>
        private static void CreateRevolvedTriasIndices(CcSurfaceMesh mesh, int numVertsU, int numVertsV)
        {
            List<int> indices = new List<int>();
            for (int v = 0; v < numVertsV - 1; ++v)
            {
                for (int u = 0; u < numVertsU - 1; ++u)
                {
                    int pointKey = v * numVertsU + u;
                    indices.Add(pointKey);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU + 1);
                    indices.Add(pointKey + numVertsU);
                }
            }
            mesh.TriasIndices = indices;
        }

        private static void CreateRevolvedTriasNormals(CcSurfaceMesh mesh, CcPoint3d[] vertices, int numVertsU, int numVertsV)
        {
            // hasStartSeam holds when point 0 matches the first point of the second row and the
            // final point matches the last point of the row before it. hasEndSeam compares point 0
            // with that same point, and the second row's first point with the final point. Each
            // flag lets the neighbour lookup below wrap past a row or column end.
            bool hasStartSeam = (vertices[0].EpsilonEquals(vertices[numVertsU])) &&
                                (vertices[vertices.Length - 1].EpsilonEquals(vertices[vertices.Length - numVertsU - 1]));

            bool hasEndSeam = (vertices[0].EpsilonEquals(vertices[vertices.Length - numVertsU - 1])) &&
                              (vertices[numVertsU].EpsilonEquals(vertices[vertices.Length - 1]));

            mesh.TriasNormals = new List<CcVector3d>(vertices.Length);

            CcVector3d[] normals = new CcVector3d[vertices.Length];
            for (int v = 0; v < numVertsV; ++v)
            {
                for (int u = 0; u < numVertsU; ++u)
                {
                    int indW, indN, indE, indS; // these are the indices of the neighbours of an element
                    int ind = v * numVertsU + u; // index of the point itselfs

                    // For each point, W/E are its neighbours along the row and N/S its neighbours
                    // in the adjacent rows. A missing neighbour is -1, unless the matching seam
                    // flag allows the index to wrap.
                    if (u == 0) // first element in a row
                    {
                        indW = hasStartSeam ? ind + (numVertsU - 2) : -1;
                        indE = ind + 1;
                    }
                    else if (u == numVertsU - 1) // last element in a row
                    {
                        indE = hasStartSeam ? ind - (numVertsU - 2) : -1;
                        indW = ind - 1;
                    }
                    else // central element of a row
                    {
                        indW = ind - 1;
                        indE = ind + 1;
                    }

                    if (v == 0) // first element in a line
                    {
                        indS = hasEndSeam ? ind + (numVertsV - 1) * numVertsU : -1;
                        indN = ind + numVertsU;
                    }
                    else if (v == numVertsV - 1) // last element in a line
                    {
                        indN = ind - numVertsU;
                        indS = hasEndSeam ? u + numVertsU : -1;
                    }
                    else // central element of a line
                    {
                        indN = ind - numVertsU;
                        indS = ind + numVertsU;
                    }

                    List<(CcVector3d, CcVector3d)> adjTriangles = new List<(CcVector3d, CcVector3d)>();

                    // The neighbour edge pairs go around the point in a fixed order, so their
                    // cross products point the same way. An interior point gets four pairs, a
                    // corner without seams gets one.
                    if (indW > -1 && indN > -1)
                        adjTriangles.Add((vertices[indW] - vertices[ind], vertices[indN] - vertices[ind]));
                    if (indN > -1 && indE > -1)
                        adjTriangles.Add((vertices[indN] - vertices[ind], vertices[indE] - vertices[ind]));
                    if (indE > -1 && indS > -1)
                        adjTriangles.Add((vertices[indE] - vertices[ind], vertices[indS] - vertices[ind]));
                    if (indS > -1 && indW > -1)
                        adjTriangles.Add((vertices[indS] - vertices[ind], vertices[indW] - vertices[ind]));

                    CcVector3d normal = CcVector3d.Zero;
                    int counter = 0;
                    // Pairs for which IsParallelTo returns 1 are left out. The others add unit
                    // cross products, and the sum is divided by their count. If pairs exist but
                    // all were left out, the Z axis is used.
                    foreach (var item in adjTriangles)
                    {
                        var val = item.Item1.IsParallelTo(item.Item2);
                        if (val != 1)
                        {
                            normal += CcVector3d.CrossProduct(item.Item1, item.Item2).ToUnitVector();
                            counter++;
                        }
                    }

                    if (counter > 0)
                        normal /= (double)counter;
                    else if (adjTriangles.Count > 0)
                        normal = CcVector3d.ZAxis;
                    normals[ind] = normal.ToUnitVector();
                }
            }

            mesh.TriasNormals = normals.ToList();
        }

        /// <summary>
        /// Per grid cell: bottom edge, diagonal, left edge, then right edge and top edge. Example
        /// with numVertsU 3, cell at 0: 0-1, 1-3, 3-0, 1-4 and 4-3. The right edge of one cell is
        /// the left edge of the next, so those segments appear twice.
        /// </summary>
        private static void CreateRevolvedLinesMeshIndices(CcSurfaceMesh mesh, int numVertsU, int numVertsV)
        {
            List<int> indices = new List<int>();
            for (int v = 0; v < numVertsV - 1; ++v)
            {
                for (int u = 0; u < numVertsU - 1; ++u)
                {
                    int pointKey = v * numVertsU + u;
                    indices.Add(pointKey);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU);
                    indices.Add(pointKey + numVertsU);
                    indices.Add(pointKey);

                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU + 1);
                    indices.Add(pointKey + numVertsU + 1);
                    indices.Add(pointKey + numVertsU);
                }
            }
            mesh.LinesMeshIndices = indices;
        }

        /// <summary>
        /// Creates the trias indices.
        /// </summary>
        /// <param name="boData">The surface BO data.</param>
        /// <param name="numVertsU">The number verts u.</param>
        /// <param name="numVertsV">The number verts v.</param>
        private static void CreateTriasIndices(SurfaceBOData boData, int numVertsU, int numVertsV)
        {
            // Same cell triangulation as the list-returning CreateTriasIndices, but it writes the
            // result into the BO data as an array.
            List<int> indices = new List<int>();
            for (int v = 0; v < numVertsV - 1; ++v)
            {
                for (int u = 0; u < numVertsU - 1; ++u)
                {
                    int pointKey = v * numVertsU + u;
                    indices.Add(pointKey);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU + 1);
                    indices.Add(pointKey + numVertsU);
                }
            }
            boData.TriasIndices = indices.ToArray();
        }

        /// <summary>
        /// Wraps a single trim loop and its orientations as one-element lists for the shared
        /// trim/hole routine.
        /// </summary>
        public static CcSurfaceMesh CreateTrimNurbsSurfaceMesh(CcNurbsSurface ns,
          List<CcSimpleCurve> trimLoop, List<bool> trimOrientationLoop, CcSurfaceMeshLevel level, out bool trimLoopLiesOnBgSurfaceEdges)
        {
            var trimLoops = new List<List<CcSimpleCurve>> { trimLoop };
            var trimOrientationLoops = new List<List<bool>> { trimOrientationLoop };

            return CcSurfaceMeshCreator.trimOrHoleNurbsSurfaceMesh(true, ns, trimLoop, trimLoops, trimOrientationLoops, level, out trimLoopLiesOnBgSurfaceEdges);
        }

        /// <summary>
        /// Passes the hole loops on. The original trim curves are still needed to draw the outer
        /// contour and selection lines.
        /// </summary>
        public static CcSurfaceMesh CreateHoleNurbsSurfaceMesh(CcNurbsSurface ns,
          List<CcSimpleCurve> originTrimCurves, List<List<CcSimpleCurve>> holeLoops, List<List<bool>> holeOrientationLoops,
          CcSurfaceMeshLevel level, out bool trimLoopLiesOnBgSurfaceEdges)
        {
            return CcSurfaceMeshCreator.trimOrHoleNurbsSurfaceMesh(false, ns, originTrimCurves, holeLoops, holeOrientationLoops, level, out trimLoopLiesOnBgSurfaceEdges);
        }

        private static CcSurfaceMesh trimOrHoleNurbsSurfaceMesh(bool isTrim, CcNurbsSurface ns,
                                        List<CcSimpleCurve> originTrimCurves, List<List<CcSimpleCurve>> loops, List<List<bool>> orientationLoops,
                                        CcSurfaceMeshLevel level, out bool trimLoopLiesOnBgSurfaceEdges)
        {
            trimLoopLiesOnBgSurfaceEdges = false;

            CcGlobals.EnableFastMode(CcFastMode.All);
            // The parameter-space cells are created lazily on the surface mesh, which all later
            // steps change.
            if (ns.SurfaceMesh.NurbsCells == null)
                ns.SurfaceMesh.SetupNurbsCells(ns);

            // With one trim loop, every curve is tested for lying on some outer boundary edge
            // within coordinate tolerance. If all of them do, the trim changes nothing: the outer
            // UV polygon is recorded as the trim polygon and the existing mesh is returned with
            // the flag set. An empty loop leaves lies true and takes this path.
            if (isTrim && loops.Count == 1)
            {
                bool lies = true;
                foreach (var ls in loops)
                {
                    foreach (var lc in ls)
                    {
                        lies = false;
                        foreach (var lb in ns.SurfaceBrep.OuterBoundary.Edges)
                        {
                            lies = CcGeometryComparer.IsPartOf(lb, lc, CcSettings.CoordinateTolerance);
                            if (lies) break;
                        }
                        if (!lies)
                            break;
                    }
                    if (!lies)
                        break;
                }
                if (lies)
                {
                    trimLoopLiesOnBgSurfaceEdges = true;
                    CcGlobals.DisableFastMode();
                    ns.SurfaceMesh.CompleteNurbsCell.TrimPolygons_UV = new List<CcPolygon>
          {
            ns.SurfaceMesh.CompleteNurbsCell.OuterPolygon_UV
          };
                    return ns.SurfaceMesh;
                }
            }

            var cells = ns.SurfaceMesh.NurbsCells;
            var geometricalStuff = (GShark.Geometry.NurbsSurface)ns;

            List<System.Tuple<double, double, CcLineSegment>> projLines = new List<System.Tuple<double, double, CcLineSegment>>();

            List<CcPolygon> projPolys = null;

            // The curves are projected onto the surface within ten times the planarity tolerance
            // and come back as polygons in parameter space. A failed or null projection returns
            // null.
            double projDist = 10.0 * CcSettings.PlanarityTolerance;
            bool notnull = CcProjectingTool.MapCurveSegmentsToNurbsSurface(ns, geometricalStuff, loops, orientationLoops, projDist, out projPolys, ref projLines);

            if (!notnull || projPolys == null)
            {
                CcGlobals.DisableFastMode();
                return null;
            }

            bool inside = true;

            if (projPolys != null)
            {
                foreach (var p in projPolys)
                {

                    // A hole loop must lie inside every existing trim polygon. Otherwise, in trim
                    // mode or when there are no trims yet, the loop must lie inside the outer UV
                    // polygon. Any failure is logged and clears inside.
                    if (ns.SurfaceMesh.CompleteNurbsCell.TrimPolygons_UV != null && !isTrim)
                    {
                        foreach (var tp in ns.SurfaceMesh.CompleteNurbsCell.TrimPolygons_UV)
                        {
                            if (!tp.IsInside(p, CcSettings.CoordinateTolerance))
                            {
                                if (CcMessageLog.Active) CcMessageLog.AddError(string.Format("{0} loop is out of given surface.", isTrim ? "Trim" : "Hole"));
                                inside = false;
                                break;
                            }
                        }
                    }
                    else if (!ns.SurfaceMesh.CompleteNurbsCell.OuterPolygon_UV.IsInside(p, CcSettings.CoordinateTolerance))
                    {
                        if (CcMessageLog.Active) CcMessageLog.AddError(string.Format("{0} loop is out of given surface.", isTrim ? "Trim" : "Hole"));
                        inside = false;
                        break;
                    }

                    // In trim mode, each existing hole polygon must pass IsOutside against the new
                    // polygon. A failure only leaves the inner loop, but inside stays false, so
                    // the method still returns null below.
                    if (ns.SurfaceMesh.CompleteNurbsCell.HolePolygons_UV != null & isTrim)
                    {
                        foreach (var hp in ns.SurfaceMesh.CompleteNurbsCell.HolePolygons_UV)
                        {
                            if (!hp.IsOutside(p, CcSettings.CoordinateTolerance))
                            {
                                if (CcMessageLog.Active) CcMessageLog.AddError(string.Format("{0} loop is out of given surface.", isTrim ? "Trim" : "Hole"));
                                inside = false;
                                break;
                            }
                        }
                    }
                }
            }

            if (!inside)
            {
                CcGlobals.DisableFastMode();
                return null;
            }

            // The new polygons replace any trim or hole polygons stored earlier on the complete
            // cell.
            if (isTrim)
            {
                ns.SurfaceMesh.CompleteNurbsCell.TrimPolygons_UV = projPolys;
            }
            else
            {
                ns.SurfaceMesh.CompleteNurbsCell.HolePolygons_UV = projPolys;
            }

            // Each cell's result polygon is cut by every projected polygon in turn. Each cut works
            // on the result of the one before, so the order of projPolys affects intermediate
            // results.
            for (int i = 0; i < ns.SurfaceMesh.NumNurbsCellsU; i++)
            {
                for (int j = 0; j < ns.SurfaceMesh.NumNurbsCellsV; j++)
                {
                    var cell = cells[i, j];

                    foreach (var p in projPolys)
                    {
                        CcPolygon outerPolyResult;
                        CcPolygon outerPoly;
                        List<CcPolygon> holePolys;

                        CcTrimHoleTool.TrimOrHole(false, cell.ResultPolygon_UV, p, !isTrim, out outerPolyResult, out outerPoly, out holePolys);

                        cell.ResultPolygon_UV = outerPolyResult;
                        cell.OuterPolygon_UV = outerPoly;
                        cell.HolePolygons_UV = holePolys;
                    }
                }
            }

            List<CcSurfaceMesh> cellMeshes = new List<CcSurfaceMesh>();
            for (int i = 0; i < ns.SurfaceMesh.NumNurbsCellsU; i++)
            {
                for (int j = 0; j < ns.SurfaceMesh.NumNurbsCellsV; j++)
                {
                    var cell = cells[i, j];

                    if (cell.ResultPolygon_UV == null || cell.ResultPolygon_UV.Count == 0)
                        continue;

                    // The UV result polygon is triangulated as a flat polygon, and each vertex is
                    // then mapped to the surface, with X as u and Y as v. The mapping keeps the
                    // vertex order, so the polygon's triangle and line indices are reused
                    // unchanged.
                    var mesh = (cell.ResultPolygon_UV.Duplicate() as CcPolygon).CreateSurfaceMesh(level);
                    if (mesh != null)
                    {
                        List<CcPoint3d> triasVertices = new List<CcPoint3d>();
                        List<CcVector3d> triasNormals = new List<CcVector3d>();

                        foreach (var v in mesh.TriasVertices)
                        {
                            CcPoint3d surfPt = ns.PointAt(v.X, v.Y);
                            triasVertices.Add(surfPt);

                            if (level.HasFlag(CcSurfaceMeshLevel.Triangles))
                            {
                                var normal = ns.NormalAt(v.X, v.Y);
                                triasNormals.Add(normal);
                            }
                        }

                        var nurbsMesh = new CcSurfaceMesh();
                        if (CcSurfaceMeshCreator.HasTriangleVertices(level))
                            nurbsMesh.TriasVertices = new CcPointList(triasVertices);

                        if (level.HasFlag(CcSurfaceMeshLevel.Triangles))
                        {
                            nurbsMesh.TriasIndices = mesh.TriasIndices;
                            nurbsMesh.TriasNormals = triasNormals;
                        }

                        if (level.HasFlag(CcSurfaceMeshLevel.MeshLines))
                        {
                            nurbsMesh.LinesMeshIndices = mesh.LinesMeshIndices;
                        }

                        cellMeshes.Add(nurbsMesh);
                    }
                }
            }

            // The per-cell meshes are merged into the returned mesh, and the lines are added to it
            // afterward.
            CcSurfaceMesh ret = new CcSurfaceMesh(cellMeshes);

            if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines) ||
                level.HasFlag(CcSurfaceMeshLevel.ContourLines))
            {
                // A trim draws its own loop as the contour. A hole draws the original trim curves
                // plus every hole loop.
                List<CcSimpleCurve> contourSegments = isTrim ? loops[0] : originTrimCurves;
                List<List<CcSimpleCurve>> holeLoops = isTrim ? null : loops;

                // Curve meshes are duplicated so the scaling done for selection lines leaves the
                // curves' own meshes untouched. The contour is assembled from these copies before
                // they are scaled, so it must stay ahead of the selection block.
                List<CcCurveMesh> contourMeshes = contourSegments.Select(c => c.CurveMesh.Duplicate(null) as CcCurveMesh).ToList();
                List<List<CcCurveMesh>> holesMeshes = holeLoops != null ? holeLoops.Select(c => c.Select(s => s.CurveMesh.Duplicate(null) as CcCurveMesh).ToList()).ToList() : null;

                if (level.HasFlag(CcSurfaceMeshLevel.ContourLines))
                {
                    // Loop meshes are concatenated with offset indices. Example: a first mesh with
                    // 5 vertices shifts the next mesh's indices by 5.
                    int lastIndex = 0;
                    var linesIndices = new List<int>();
                    var linesVertices = new CcPointList();

                    foreach (var mesh in contourMeshes)
                    {
                        linesVertices.AddRange(mesh.LinesVertices);
                        linesIndices.AddRange(mesh.LinesIndices.Select(li => li + lastIndex));
                        lastIndex += mesh.LinesVertices.Count;
                    }

                    if (holesMeshes != null)
                    {
                        foreach (var loop in holesMeshes)
                        {
                            foreach (var mesh in loop)
                            {
                                linesVertices.AddRange(mesh.LinesVertices);
                                linesIndices.AddRange(mesh.LinesIndices.Select(li => li + lastIndex));
                                lastIndex += mesh.LinesVertices.Count;
                            }
                        }
                    }
                    ret.LinesContourIndices = linesIndices;
                    ret.LinesContourVertices = linesVertices;
                }

                if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
                {
                    // The outer centroid is the average of the curve centroids. The outer copies
                    // shrink about it by 1 - OutlineRatio, while each hole loop grows about its
                    // own averaged centroid by 1 + 2 * OutlineRatio.
                    var centroid = new CcPoint3d(originTrimCurves.Sum(c => c.Centroid.X), originTrimCurves.Sum(c => c.Centroid.Y), originTrimCurves.Sum(c => c.Centroid.Z));
                    centroid /= originTrimCurves.Count;

                    foreach (var mesh in contourMeshes)
                    {
                        mesh.Scale(centroid, new CcVector3d(1.0 - CcSettings.OutlineRatio, 1.0 - CcSettings.OutlineRatio, 1.0 - CcSettings.OutlineRatio));
                    }

                    if (holesMeshes != null)
                    {
                        int i = 0;
                        foreach (var l in holesMeshes)
                        {
                            var holeCentroid = new CcPoint3d(holeLoops[i].Sum(c => c.Centroid.X), holeLoops[i].Sum(c => c.Centroid.Y), holeLoops[i].Sum(c => c.Centroid.Z));
                            holeCentroid /= holeLoops[i].Count;

                            foreach (var mesh in l)
                            {
                                mesh.Scale(holeCentroid, new CcVector3d(1.0 + 2.0 * CcSettings.OutlineRatio, 1.0 + 2.0 * CcSettings.OutlineRatio, 1.0 + 2.0 * CcSettings.OutlineRatio));
                            }

                            i++;
                        }
                    }

                    // Same concatenation as the contour, now over the scaled copies.
                    int lastIndex = 0;
                    var linesIndices = new List<int>();
                    var linesVertices = new CcPointList();

                    foreach (var mesh in contourMeshes)
                    {
                        linesVertices.AddRange(mesh.LinesVertices);
                        linesIndices.AddRange(mesh.LinesIndices.Select(li => li + lastIndex));
                        lastIndex += mesh.LinesVertices.Count;
                    }

                    if (holesMeshes != null)
                    {
                        foreach (var loop in holesMeshes)
                        {
                            foreach (var mesh in loop)
                            {
                                linesVertices.AddRange(mesh.LinesVertices);
                                linesIndices.AddRange(mesh.LinesIndices.Select(li => li + lastIndex));
                                lastIndex += mesh.LinesVertices.Count;
                            }
                        }
                    }
                    ret.LinesSelectionIndices = linesIndices;
                    ret.LinesSelectionVertices = linesVertices;
                }
            }

            CcGlobals.DisableFastMode();
            return ret;
        }

        /// <summary>
        /// Creates the hole surface mesh.
        /// </summary>
        /// <param name="polygon">The polygon.</param>
        /// <param name="originOuterCurves">The origin outer curves needed for SelectionLines.</param>
        /// <param name="holeLoops">The hole loops.</param>
        /// <param name="holeOrientationLoops">The hole orientation loops.</param>
        /// <param name="level">The surface mesh level.</param>
        public static CcSurfaceMesh CreateHolePlanarSurfaceMesh(CcPolygon polygon, List<CcSimpleCurve> originOuterCurves,
            List<List<CcSimpleCurve>> holeLoops, List<List<bool>> holeOrientationLoops, CcSurfaceMeshLevel level)
        {
            // Starts a log entry under this method's name so that validation errors below are
            // attributed to it.
            if (CcMessageLog.Active) CcMessageLog.InitMethod(System.Reflection.MethodBase.GetCurrentMethod().Name);

            CcGlobals.EnableFastMode(CcFastMode.All);

            var cell = new CcCompletePolygonalMeshCell(polygon);

            List<CcPolygon> holePolygons;
            // createPolygonsFromLoops returns null polygons for null loops, and that case skips
            // both validation and hole cutting.
            createPolygonsFromLoops(holeLoops, holeOrientationLoops, out holePolygons);

            #region Validity checks
            bool inside = true;
            bool inters = true;

            if (holePolygons != null)
            {
                foreach (var hp in holePolygons)
                {
                    // Every hole is checked against the outer polygon and each failure is logged.
                    // Overlap between holes is checked only when all holes are inside, and the
                    // check stops at the first pair that is not disjoint.
                    if (!polygon.IsInside(hp, CcSettings.CoordinateTolerance))
                    {
                        if (CcMessageLog.Active) CcMessageLog.AddError("Hole loop is out of given polygon.");

                        inside = false;
                    }
                }

                if (inside && holePolygons.Count > 1)
                {
                    for (int i = 0; i < holePolygons.Count; ++i)
                    {
                        for (int j = i + 1; j < holePolygons.Count; ++j)
                        {
                            if (!holePolygons[i].IsOutside(holePolygons[j], CcSettings.CoordinateTolerance))
                            {
                                if (CcMessageLog.Active) CcMessageLog.AddError("Hole surfaces intersect each other.");

                                inters = false;
                                break;
                            }
                        }
                        if (!inters)
                        {
                            break;
                        }
                    }
                }
            }
            #endregion

            if (!inside || !inters)
            {
                CcGlobals.DisableFastMode();
                return null;
            }

            CcGlobals.EnableFastMode(CcFastMode.All);

            if (holePolygons != null)
            {
                cell.OuterPolygon = polygon;

                // Holes are flattened onto the outer polygon's plane only to sort them. The
                // polygons actually cut are the original hole polygons, found again by their
                // position in pts.
                var pts = holePolygons.Select(h => polygon.Plane.PointsToPlane(h)).ToList();

                var projected3dPolygons = new List<CcPolygon>();

                // Cut order: descending largest planar X, and within equal X, descending smallest
                // Y. Each cut works on the previous result, and the final result stays on the
                // cell.
                foreach (var group in pts.GroupBy(h => h.Max(p => p.X)).OrderByDescending(h => h.Key))
                {
                    foreach (var hp in group.OrderByDescending(g => g.Min(j => j.Y)))
                    {
                        projected3dPolygons.Add(holePolygons[pts.IndexOf(hp)]);
                    }
                }

                foreach (var p in projected3dPolygons)
                {
                    CcPolygon outerPolyResult;

                    CcTrimHoleTool.CreateHole(polygon, p, out outerPolyResult);

                    cell.ResultPolygon = outerPolyResult;
                    polygon = outerPolyResult;
                }
                cell.HolePolygons = holePolygons;
            }

            // Without a result polygon there is nothing to triangulate, so null is returned.
            if (cell.ResultPolygon == null)
            {
                CcGlobals.DisableFastMode();
                return null;
            }

            var mesh = new CcSurfaceMesh();
            mesh.CompletePolygonalCell = cell;

            if (level.HasFlag(CcSurfaceMeshLevel.Triangles) || level.HasFlag(CcSurfaceMeshLevel.MeshLines))
            {
                // Only the triangle and wireframe flags are passed on. Triangulating the result
                // polygon therefore builds no outline lines that would be thrown away.
                var triangulationLevel = level & (CcSurfaceMeshLevel.Triangles | CcSurfaceMeshLevel.MeshLines);
                var wrkMesh = cell.ResultPolygon.CreateSurfaceMesh(triangulationLevel);
                if (wrkMesh != null)
                {
                    #region Triangles
                    if (triangulationLevel.HasFlag(CcSurfaceMeshLevel.Triangles))
                    {
                        mesh.TriasIndices = wrkMesh.TriasIndices;
                        mesh.TriasVertices = wrkMesh.TriasVertices;
                        mesh.TriasNormals = wrkMesh.TriasNormals;
                    }
                    #endregion

                    #region Lines (Mesh)
                    if (triangulationLevel.HasFlag(CcSurfaceMeshLevel.MeshLines))
                    {
                        // MeshLines indices point into the triangle vertices, so the vertices are
                        // copied here as well, for when Triangles is not requested.
                        mesh.TriasVertices = wrkMesh.TriasVertices;
                        mesh.LinesMeshIndices = wrkMesh.LinesMeshIndices;
                    }
                    #endregion
                }
            }

            if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines) ||
               level.HasFlag(CcSurfaceMeshLevel.ContourLines))
            {
                CcSurfaceMeshLevel desiredLinesLevel = CcSurfaceMeshLevel.None;
                if (level.HasFlag(CcSurfaceMeshLevel.SelectionLines))
                {
                    desiredLinesLevel = CcSurfaceMeshLevel.SelectionLines;
                }

                if (level.HasFlag(CcSurfaceMeshLevel.ContourLines))
                {
                    desiredLinesLevel |= CcSurfaceMeshLevel.ContourLines;
                }

                // The outer outline uses the shortest original outer curve as its minimum segment
                // length when those curves are given.
                var outer = (originOuterCurves != null) ? cell.OuterPolygon.CreateSurfaceMesh(desiredLinesLevel, originOuterCurves.Min(c => c.Length)) : cell.OuterPolygon.CreateSurfaceMesh(desiredLinesLevel);
                var meshes = new List<CcSurfaceMesh> { outer };

                if (cell.HolePolygons != null && cell.HolePolygons.Count > 0)
                {
                    // Outline mode toggle
                    var outlineRatioTemp = CcSettings.OutlineRatio;
                    var outlineOffsetTemp = CcSettings.OutlineOffset;
                    // The hole outlines are made with OutlineRatio and OutlineOffset negated.
                    // These are global settings that are restored right after the loop, so nothing
                    // between the two points may return early or throw.
                    CcSettings.OutlineRatio = -CcSettings.OutlineRatio;
                    CcSettings.OutlineOffset = -CcSettings.OutlineOffset;

                    int count = 0;
                    foreach (var pt in cell.HolePolygons)
                    {
                        // Each hole uses its own loop's shortest curve length. Holes without a
                        // matching loop use the polygon's shortest segment.
                        var originCurves = (count < holeLoops.Count) ? holeLoops[count].Min(c => c.Length) : pt.MinSegmentLength;
                        meshes.Add(pt.CreateSurfaceMesh(desiredLinesLevel, originCurves));
                        count++;
                    }

                    // Outline mode toggle back
                    CcSettings.OutlineRatio = outlineRatioTemp;
                    CcSettings.OutlineOffset = outlineOffsetTemp;
                }

                // Null outline meshes are dropped before merging. The merged selection and contour
                // lines then replace the ones on the result mesh.
                var inner = new CcSurfaceMesh(meshes.Where(m => m != null));

                if (desiredLinesLevel.HasFlag(CcSurfaceMeshLevel.SelectionLines))
                {
                    mesh.LinesSelectionIndices = inner.LinesSelectionIndices;
                    mesh.LinesSelectionVertices = inner.LinesSelectionVertices;
                }

                if (desiredLinesLevel.HasFlag(CcSurfaceMeshLevel.ContourLines))
                {
                    mesh.LinesContourIndices = inner.LinesContourIndices;
                    mesh.LinesContourVertices = inner.LinesContourVertices;
                }
            }
            CcGlobals.DisableFastMode();

            return mesh;
        }

        /// <summary>
        /// Builds a polygon from a loop's curve meshes, walking each mesh's line index pairs
        /// forward or backward according to its orientation flag. Example: indices [0,1,1,2] read
        /// forward give pairs (0,1) and (1,2); read backward they give (2,1) and (1,0). Both
        /// endpoints of each segment are added, so shared points repeat.
        /// </summary>
        private static CcPolygon createPolygonFromLoop(List<CcSimpleCurve> loop, List<bool> orientationLoop)
        {
            if (loop == null || orientationLoop == null)
                return null;

            List<CcPoint3d> pts = new List<CcPoint3d>();

            for (int i = 0; i < loop.Count; ++i)
            {
                var crv = loop[i];
                var orient = orientationLoop[i];
                var mesh = crv.CurveMesh;

                int j = orient ? 0 : mesh.LinesIndices.Count - 1;
                int step = orient ? 2 : -2;
                Predicate<int> predicate = orient ? idx => idx < mesh.LinesIndices.Count - 1 : idx => idx > 0;

                for (; predicate(j); j += step)
                {
                    var i0 = mesh.LinesIndices[j];
                    var i1 = mesh.LinesIndices[orient ? j + 1 : j - 1];

                    var p0 = mesh.LinesVertices[i0];
                    var p1 = mesh.LinesVertices[i1];
                    pts.Add(p0);
                    pts.Add(p1);
                }
            }
            return new CcPolygon(pts, false);
        }

        /// <summary>
        /// Gives null for null loops and otherwise one polygon per loop. The orientation list must
        /// have at least as many entries as there are loops.
        /// </summary>
        private static void createPolygonsFromLoops(List<List<CcSimpleCurve>> curveLoops, List<List<bool>> curveOrientationLoops, out List<CcPolygon> polygons)
        {
            if (curveLoops == null)
            {
                polygons = null;
                return;
            }

            polygons = new List<CcPolygon>();

            for (int i = 0; i < curveLoops.Count; ++i)
            {
                var loop = curveLoops[i];
                var orientLoop = curveOrientationLoops[i];
                var outerLoop = createPolygonFromLoop(loop, orientLoop);
                polygons.Add(outerLoop);
            }
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Creates the trias indices.
        /// </summary>
        /// <param name="numVertsU">The number verts u.</param>
        /// <param name="numVertsV">The number verts v.</param>
        /// <returns>The trias indices.</returns>
        internal static List<int> CreateTriasIndices(int numVertsU, int numVertsV)
        {
            // Two triangles per grid cell with row-major vertices. Example with a 3 x 2 grid:
            // (0,1,3), (1,4,3), (1,2,4) and (2,5,4). The capacity is only a size hint.
            List<int> indices = new List<int>(numVertsU * numVertsV * 3);
            for (int v = 0; v < numVertsV - 1; ++v)
            {
                for (int u = 0; u < numVertsU - 1; ++u)
                {
                    int pointKey = v * numVertsU + u;
                    indices.Add(pointKey);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU + 1);
                    indices.Add(pointKey + numVertsU);
                }
            }
            return indices;
        }

        /// <summary>
        /// Creates the lines mesh indices.
        /// </summary>
        /// <param name="numVertsU">The number verts u.</param>
        /// <param name="numVertsV">The number verts v.</param>
        /// <returns>List&lt;System.Int32&gt;.</returns>
        internal static List<int> CreateLinesMeshIndices(int numVertsU, int numVertsV)
        {
            // Five segments per cell: bottom, diagonal, left, right and top. Neighbouring cells
            // each add the edge they share, so shared edges appear twice.
            List<int> indices = new List<int>();

            for (int v = 0; v < numVertsV - 1; ++v)
            {
                for (int u = 0; u < numVertsU - 1; ++u)
                {
                    int pointKey = v * numVertsU + u;
                    indices.Add(pointKey);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU);
                    indices.Add(pointKey + numVertsU);
                    indices.Add(pointKey);

                    indices.Add(pointKey + 1);
                    indices.Add(pointKey + numVertsU + 1);
                    indices.Add(pointKey + numVertsU + 1);
                    indices.Add(pointKey + numVertsU);
                }
            }
            return indices;
        }

        internal static List<int> CreateLinesIndicesToTriasVertices(int numVertsU, int numVertsV, int offsetU, int offsetV)
        {
            List<int> indices = new List<int>();

            // Walks the ring of a grid rectangle inset by offsetU columns and offsetV rows,
            // listing each ring vertex once in the order bottom, right, top, left. Example: 4 x 3
            // with no offset gives 0,1,2, 3,7, 11,10,9, 8,4, which the caller closes with
            // CreateLinesIndices.
            int nU = numVertsU - 1 - 2 * offsetU;
            int nV = numVertsV - 1 - 2 * offsetV;

            int start0 = offsetU + offsetV * numVertsU; int end0 = start0 + nU;
            int end1 = end0 + nV * numVertsU;
            int end2 = start0 + nV * numVertsU;

            for (int i = start0; i < end0; i++) indices.Add(i);
            for (int i = end0; i < end1; i += numVertsU) indices.Add(i);
            for (int i = end1; i > end2; i--) indices.Add(i);
            for (int i = end2; i > start0; i -= numVertsU) indices.Add(i);
            return indices;
        }

        internal static List<int> CreateLinesIndices(int numPoints, bool close)
        {
            List<int> indices = new List<int>();
            // Joins consecutive points into segments, and when close is set adds a closing segment
            // from the last point back to 0. Example: 3 points closed give 0-1, 1-2 and 2-0.
            for (int i = 1; i < numPoints; i++)
            {
                indices.Add(i - 1);
                indices.Add(i);
            }
            if (close)
            {
                indices.Add(numPoints - 1);
                indices.Add(0);
            }
            return indices;
        }

        internal static List<int> CreateLinesSurfaceIndicesToTriasVertices(int numVertsU, int numVertsV)
        {
            List<int> indices = new List<int>();

            // Selects the middle row and then the middle column, using integer division for the
            // middle. Example with a 5 x 5 grid: row 10..14 and column 2,7,12,17,22. Point 12
            // appears in both lists.
            var start1 = (numVertsV - 1) / 2 * numVertsU; var end1 = start1 + numVertsU;
            for (int i = start1; i < end1; i++) indices.Add(i);

            var start0 = (numVertsU - 1) / 2; var end0 = start0 + numVertsV * numVertsU;
            for (int i = start0; i < end0; i += numVertsU) indices.Add(i);

            return indices;
        }

        internal static List<int> CreateLinesSurfaceIndices(int numVertsU, int numVertsV)
        {
            List<int> indices = new List<int>();
            int start = 1;

            // Two separate open strips: one over the first numVertsU points (the middle row) and
            // one over the next numVertsV points (the middle column). No segment joins the end of
            // the row to the start of the column.
            for (int i = start; i < numVertsU; i++)
            {
                indices.Add(i - 1); indices.Add(i);
            }

            for (int i = numVertsU + start; i < numVertsU + numVertsV; i++)
            {
                indices.Add(i - 1); indices.Add(i);
            }
            return indices;
        }
        #endregion
    }
}
