/*
 * Builds a solid's line mesh from the per-face line data of its boundary faces, choosing by solid
 * kind which parts to make. CreateSolidMesh dispatches on the solid type. Each builder creates an
 * empty CcSolidMesh for the owner and, for each flag in the requested level, fills contour lines,
 * surface lines or selection lines. Contour and surface lines are joined from each face's
 * SurfaceMesh, outer boundary first and then holes. Selection lines are either contour points
 * scaled toward a centre, or, for faceted solids, points offset from each corner where three or
 * more edges meet and joined along the edges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GShark;
using Rhino.Runtime;

namespace CALMENO.GeometryLibrary
{
    public static class CcSolidMeshCreator
    {

        /// <summary>
        /// Returns null for a null or invalid solid and for any type not listed below; extruded,
        /// general, revolved and ruled solids all share the general builder.
        /// </summary>
        internal static CcSolidMesh CreateSolidMesh(CcSolidBrep brep, SmoothingQuality quality, CcSolidMeshLevel level)
        {
            if (brep == null || !brep.IsValid) return null;

            switch (brep.SolidBrepType)
            {
                case CcSolidBrepType.Extruded:
                case CcSolidBrepType.General:
                case CcSolidBrepType.Revolved:
                case CcSolidBrepType.Ruled:
                    return CreateGeneralSolidMesh(brep, quality, level);
                case CcSolidBrepType.Faceted:
                    return CreateFacetedSolidMesh(brep, quality, level);
                case CcSolidBrepType.MacroElement:
                    return CreateMacroElementSolidMesh(brep, quality, level);
                default:
                    return null;
            }
        }


        #region Specific

        /// <summary>
        /// Places one offset point per branched corner (three or more incident edges) and links
        /// those points with line indices that are appended to the mesh's selection data. Each
        /// point moves off its corner along the averaged direction of its edges; for the holes pass
        /// the distance is negated. If any corner gives a degenerate direction and contours exist,
        /// the whole pass falls back to scaled contour selection lines and returns.
        /// </summary>
        private static void CreateSelectionLinesOfFacetedSolidMesh(ref CcSolidMesh mesh,
            CcSolidBrep brep, CcBoundaryType boundaryType, SmoothingQuality quality)
        {
            var brepCornerVertices = brep.GetAllPoints(boundaryType);
            var brepCurves = brep.GetAllCurves(boundaryType);
            var brepSurfaces = brep.GetAllSurfaces(boundaryType);
            var offsetDistance = 0d;

            // Offset mode uses a fixed distance of three times the setting; otherwise the distance
            // is a ratio of the solid's size.
            if (CcSettings.OutlineMode == CcOutlineMode.Offset)
                offsetDistance = 3 * CcSettings.OutlineOffset;
            else
            {
                var boundingBox = brep.BoundingBox;
                if (boundingBox.IsValid == false)
                {
                    // Without a usable bounding box, the shortest edge sets the size: for example,
                    // edges of length 2, 5 and 8 with ratio 0.1 give 0.2.
                    offsetDistance = brepCurves.Select(c => c.Length).Min() * CcSettings.OutlineRatio;
                }
                else
                {
                    // When all three extents of the diagonal are nonzero, the smallest is taken
                    // and doubled: a diagonal of (4, 2, 6) with ratio 0.05 gives 2 * 2 * 0.05 =
                    // 0.2.
                    var brepDiagonal = boundingBox.Diagonal;
                    var theLowestPositive = -1.0;

                    if (brepDiagonal.X != 0) theLowestPositive = Math.Abs(brepDiagonal.X);
                    if (brepDiagonal.Y != 0)
                        theLowestPositive = Math.Min(Math.Abs(theLowestPositive), Math.Abs(brepDiagonal.Y));
                    if (brepDiagonal.Z != 0)
                        theLowestPositive = Math.Min(Math.Abs(theLowestPositive), Math.Abs(brepDiagonal.Z));

                    offsetDistance = theLowestPositive * 2 * CcSettings.OutlineRatio;
                }
            }

            if (boundaryType == CcBoundaryType.Holes)
                offsetDistance = -offsetDistance;

            // Maps each branched corner to its offset point; corners with fewer than three edges
            // get no entry.
            var selectionLinesVertices = new Dictionary<CcPoint, CcPoint3d>();

            foreach (var vertex in brepCornerVertices)
            {
                var curves = GetParentCurves(vertex, brepCurves);

                // Only corners where at least three edges meet get an offset point; corners inside
                // an edge chain are bridged later by FindFirstBranchedVertex.
                if (curves.Count() >= 3)
                {
                    var vertexVectors = new CcVector3d[curves.Count()];
                    var i = 0;

                    foreach (var curve in curves)
                    {
                        // Each vector runs from the corner to the far end of the edge, whichever
                        // end the corner is, so all vectors point away from it.
                        vertexVectors[i++] = curve.VertexAtEnd != vertex
                            ? curve.VertexAtEnd.Location - curve.VertexAtStart.Location
                            : curve.VertexAtStart.Location - curve.VertexAtEnd.Location;
                    }

                    // Pairs each edge with its away-pointing vector so that the sign can be
                    // flipped per edge below.
                    var curveVectors = new Dictionary<CcCurve, CcVector3d>();
                    i = 0;

                    foreach (var curve in curves)
                        curveVectors[curve] = vertexVectors[i++];

                    var parentSurfaceHasBiggerAngleAtVertex = false;

                    // Looks for the first polygonal face around these edges whose polygon angle at
                    // the corner exceeds π. The vectors of every edge bounding that face are
                    // reversed. Only the first such face is handled, because the flag ends both
                    // loops.
                    foreach (var curve in curves)
                    {
                        var curveParents = new HashSet<CcPolygonalSurface>();

                        foreach (var curveParent in curve.Parents)
                        {
                            // Keeps only parent faces that belong to this boundary's surfaces, and
                            // only polygonal ones.
                            var surf = brepSurfaces.FirstOrDefault(s => s == curveParent);
                            if (surf is CcPolygonalSurface ps)
                                curveParents.Add(ps);
                        }
                        foreach (var polygonalSurface in curveParents)
                        {
                            if (polygonalSurface.Polygon.IsValid is false) continue;

                            // The corner's position in the face's outer boundary vertex list is
                            // used as the index into the polygon's angle list.
                            var indx = polygonalSurface.SurfaceBrep.OuterBoundary.Vertices.IndexOf(vertex);
                            if (polygonalSurface.Polygon.Angles[indx] > Math.PI)
                            {
                                foreach (var keyCurve in curveVectors.Keys.ToArray())
                                {
                                    if (keyCurve.Parents.Contains(polygonalSurface))
                                        curveVectors[keyCurve] = -curveVectors[keyCurve];
                                }

                                parentSurfaceHasBiggerAngleAtVertex = true;
                                break;
                            }
                        }

                        if (parentSurfaceHasBiggerAngleAtVertex)
                            break;
                    }

                    // Sums unit vectors, so each edge counts equally regardless of its length:
                    // edges along (1,0,0), (0,1,0) and (0,0,1) give (1,1,1), which is about
                    // (0.577, 0.577, 0.577) once unitized.
                    var offsetVector = CcVector3d.Zero;
                    var vectors = new List<CcVector3d>();

                    foreach (var cv in curveVectors)
                    {
                        var unitVector = cv.Value.ToUnitVector();
                        offsetVector += unitVector;
                        vectors.Add(unitVector);
                    }

                    // With exactly three edges, two opposite vectors cancel and leave only the
                    // third: (1,0,0), (-1,0,0) and (0,0,1) sum to (0,0,1), so the point would lie
                    // along one edge. Such corners also take the fallback.
                    var specialForAsymetricalTetra = false;

                    if (vectors.Count == 3)
                    {
                        var vector0 = vectors[0];
                        var vector1 = vectors[1];
                        var vector2 = vectors[2];

                        if (vector0 == -vector1 || vector0 == -vector2 || vector1 == -vector2)
                            specialForAsymetricalTetra = true;
                    }

                    // The fallback needs contour vertices. It rewrites the mesh's selection
                    // vertices and indices and ends this pass, dropping the offset points gathered
                    // so far.
                    if ((offsetVector.IsZero || specialForAsymetricalTetra) && mesh.LinesContourVertices != null)
                    {
                        CreateSelectionLinesUsingScale(brep, ref mesh, quality);
                        return;
                    }

                    // Dividing by the count does not change the direction; Unitize sets the length
                    // to one, so the point lies exactly offsetDistance from the corner.
                    offsetVector /= curveVectors.Values.Count;
                    offsetVector.Unitize();

                    selectionLinesVertices[vertex] = vertex.Location + offsetVector * offsetDistance;
                }
            }

            // Maps each offset point to its position in this pass's list. The base offset shifts
            // those positions past selection vertices already in the mesh, such as those from the
            // outer pass when holes are processed.
            var pointsDictionary = new Dictionary<CcPoint3d, int>();
            var selectionMeshFirstVertexIndexOffset = 0;

            if (mesh.LinesSelectionVertices == null || mesh.LinesSelectionVertices.Count == 0)
                mesh.LinesSelectionVertices = new CcPointList();
            else selectionMeshFirstVertexIndexOffset = mesh.LinesSelectionVertices.Count;

            for (var i = 0; i < selectionLinesVertices.Values.Count; i++)
            {
                var vertex = selectionLinesVertices.Values.ElementAt(i);
                pointsDictionary[vertex] = i;
                mesh.LinesSelectionVertices.Add(vertex);
            }

            // Builds line index pairs. An edge whose two ends are both branched connects their
            // offset points directly.
            var selectionMeshLineIndices = new List<int>(brepCurves.Count * 2);

            foreach (var curve in brepCurves)
            {
                var parentsOfStart = GetParentCurves(curve.VertexAtStart, brepCurves);
                var parentsOfEnd = GetParentCurves(curve.VertexAtEnd, brepCurves);

                if (!(parentsOfStart.Count() >= 3 || parentsOfEnd.Count() >= 3)) continue;

                CcPoint otherVertex = null;
                CcPoint topVertex = null;

                // If only one end is branched, topVertex is the unbranched end and otherVertex is
                // the branched end; if both stay null, both ends are branched.
                if (parentsOfStart.Count() < 3)
                {
                    otherVertex = curve.VertexAtEnd;
                    topVertex = curve.VertexAtStart;
                }
                else if (parentsOfEnd.Count() < 3)
                {
                    otherVertex = curve.VertexAtStart;
                    topVertex = curve.VertexAtEnd;
                }

                if (topVertex == null)
                {
                    selectionMeshLineIndices.Add(pointsDictionary[selectionLinesVertices[curve.VertexAtStart]] +
                        selectionMeshFirstVertexIndexOffset);
                    selectionMeshLineIndices.Add(pointsDictionary[selectionLinesVertices[curve.VertexAtEnd]] +
                        selectionMeshFirstVertexIndexOffset);
                    continue;
                }

                // Walks along the unbranched chain from topVertex to the next branched corner, so
                // a run of edges becomes one line from otherVertex's point to that corner's point.
                // The run is reached from both of its end edges, which gives the pair in both
                // orders.
                var firstBranchedAcrossVertex = FindFirstBranchedVertex(topVertex,
                    brepCurves.Except(new[] { curve }));

                // If no branched corner is reached, the edge adds no line.
                if (firstBranchedAcrossVertex == null) continue;

                selectionMeshLineIndices.Add(pointsDictionary[selectionLinesVertices[otherVertex]] +
                    selectionMeshFirstVertexIndexOffset);
                selectionMeshLineIndices.Add(pointsDictionary[
                    selectionLinesVertices[firstBranchedAcrossVertex]] +
                    selectionMeshFirstVertexIndexOffset);
            }

            // Appends to any existing indices so that the holes pass extends the outer boundary's
            // lines.
            if (mesh.LinesSelectionIndices == null)
            {
                mesh.LinesSelectionIndices = selectionMeshLineIndices;
            }
            else
            {
                mesh.LinesSelectionIndices.AddRange(selectionMeshLineIndices);
            }
        }

        #endregion

        /// <summary>
        /// Faceted solids get offset-corner selection lines for the outer boundary and, if present,
        /// for hole boundaries; each part is chosen by testing its flag bit in level.
        /// </summary>
        internal static CcSolidMesh CreateFacetedSolidMesh(CcSolidBrep brep, SmoothingQuality quality,
            CcSolidMeshLevel level)
        {
            var mesh = new CcSolidMesh(brep.Owner);

            if ((level & CcSolidMeshLevel.ContourLines) == CcSolidMeshLevel.ContourLines)
                CreateContours(brep, ref mesh, quality);

            if ((level & CcSolidMeshLevel.SurfaceLines) == CcSolidMeshLevel.SurfaceLines)
                CreateSurfaceLines(brep, ref mesh);

            if ((level & CcSolidMeshLevel.SelectionLines) == CcSolidMeshLevel.SelectionLines)
            {
                CreateSelectionLinesOfFacetedSolidMesh(ref mesh, brep, CcBoundaryType.OuterBoundary, quality);

                if (brep.HasHoleBoundaries)
                    CreateSelectionLinesOfFacetedSolidMesh(ref mesh, brep, CcBoundaryType.Holes, quality);
            }

            return mesh;
        }

        /// <summary>
        /// Macro elements always use scaled contour selection lines; contours are built first
        /// because that method reuses the contour indices.
        /// </summary>
        internal static CcSolidMesh CreateMacroElementSolidMesh(CcSolidBrep brep, SmoothingQuality quality,
            CcSolidMeshLevel level)
        {
            var mesh = new CcSolidMesh(brep.Owner);

            if ((level & CcSolidMeshLevel.ContourLines) == CcSolidMeshLevel.ContourLines)
                CreateContours(brep, ref mesh, quality);

            if ((level & CcSolidMeshLevel.SelectionLines) == CcSolidMeshLevel.SelectionLines)
                CreateSelectionLinesUsingScale(brep, ref mesh, quality);

            if ((level & CcSolidMeshLevel.SurfaceLines) == CcSolidMeshLevel.SurfaceLines)
                CreateSurfaceLines(brep, ref mesh);

            return mesh;
        }

        /// <summary>
        /// Returns the distinct curves among the vertex's parents that also appear in allCurves,
        /// compared with ==. The count is the vertex's number of edges within that set, which
        /// callers compare against 3.
        /// </summary>
        internal static IEnumerable<CcCurve> GetParentCurves(CcPoint vertex, IEnumerable<CcCurve> allCurves)
        {
            var curves = new HashSet<CcCurve>();

            foreach (var curveParent in vertex.Parents)
            {
                var curve = allCurves.FirstOrDefault(c => c == curveParent);
                if (curve != null)
                    curves.Add(curve);
            }

            return curves;
        }

        /// <summary>
        /// Starting at originVertex, follows edges from the current vertex to their other ends. It
        /// moves on while the reached vertex has fewer than three edges in the set and records it
        /// once it has three or more. Each pass scans every curve and may advance several steps.
        /// The loop ends after the pass that finds a branched vertex; after 1001 passes without
        /// one, it returns null.
        /// </summary>
        internal static CcPoint FindFirstBranchedVertex(CcPoint originVertex,
            IEnumerable<CcSimpleCurve> allCurvesExceptCurrent)
        {
            CcPoint firstBranchedVertex = null;
            var nextBranch = originVertex;
            CcPoint vertex;
            var loopCount = 0;

            while (firstBranchedVertex == null)
            {
                foreach (var curve in allCurvesExceptCurrent)
                {
                    vertex = null;

                    if (curve.VertexAtStart == nextBranch)
                        vertex = curve.VertexAtEnd;
                    else if (curve.VertexAtEnd == nextBranch) vertex = curve.VertexAtStart;

                    if (vertex != null)
                    {
                        if (GetParentCurves(vertex, allCurvesExceptCurrent).Count() >= 3)
                            firstBranchedVertex = vertex;
                        else nextBranch = vertex;
                    }
                }

                loopCount++;
                if (1000 < loopCount) break;
            }

            return firstBranchedVertex;
        }

        /// <summary>
        /// General solids build contours, then surface lines, then scaled selection lines, as the
        /// flags in level request.
        /// </summary>
        internal static CcSolidMesh CreateGeneralSolidMesh(CcSolidBrep brep, SmoothingQuality quality,
            CcSolidMeshLevel level)
        {
            var mesh = new CcSolidMesh(brep.Owner);

            if ((level & CcSolidMeshLevel.ContourLines) == CcSolidMeshLevel.ContourLines)
                CreateContours(brep, ref mesh, quality);

            if ((level & CcSolidMeshLevel.SurfaceLines) == CcSolidMeshLevel.SurfaceLines)
                CreateSurfaceLines(brep, ref mesh);

            if ((level & CcSolidMeshLevel.SelectionLines) == CcSolidMeshLevel.SelectionLines)
                CreateSelectionLinesUsingScale(brep, ref mesh, quality);

            return mesh;
        }

        /// <summary>
        /// Collects each face's contour vertex list and index list, outer boundary faces first and
        /// then each hole boundary's faces, and skips faces that lack a surface mesh or either
        /// array. The helper merges them into one vertex list and one index list, which replace the
        /// mesh's contour data.
        /// </summary>
        private static void CreateContours(CcSolidBrep brep, ref CcSolidMesh mesh, SmoothingQuality quality)
        {
            var singleVertices = new List<CcPointList>();
            var singleIndices = new List<List<int>>();

            foreach (var f in brep.OuterBoundary.Faces)
                if (f.SurfaceMesh != null && f.SurfaceMesh.LinesContourVertices != null &&
                    f.SurfaceMesh.LinesContourIndices != null)
                {
                    singleVertices.Add(f.SurfaceMesh.LinesContourVertices);
                    singleIndices.Add(f.SurfaceMesh.LinesContourIndices);
                }

            if (brep.HasHoleBoundaries)
                foreach (var b in brep.HoleBoundaries)
                {
                    foreach (var f in b.Faces)
                        if (f.SurfaceMesh != null && f.SurfaceMesh.LinesContourVertices != null &&
                            f.SurfaceMesh.LinesContourIndices != null)
                        {
                            singleVertices.Add(f.SurfaceMesh.LinesContourVertices);
                            singleIndices.Add(f.SurfaceMesh.LinesContourIndices);
                        }
                }

            var contourVertices = new CcPointList();
            var contourIndices = new List<int>();

            CcMeshHelper.JoinVerticesAndIndicesArrays(singleVertices, singleIndices, out contourVertices,
                out contourIndices);

            mesh.LinesContourVertices = contourVertices;
            mesh.LinesContourIndices = contourIndices;
        }

        /// <summary>
        /// Gathers the same way as CreateContours, but uses the faces' surface lines and writes the
        /// mesh's surface line data.
        /// </summary>
        private static void CreateSurfaceLines(CcSolidBrep brep, ref CcSolidMesh mesh)
        {
            var singleVertices = new List<CcPointList>();
            var singleIndices = new List<List<int>>();

            foreach (var f in brep.OuterBoundary.Faces)
                if (f.SurfaceMesh != null && f.SurfaceMesh.LinesSurfaceVertices != null &&
                    f.SurfaceMesh.LinesSurfaceIndices != null)
                {
                    singleVertices.Add(f.SurfaceMesh.LinesSurfaceVertices);
                    singleIndices.Add(f.SurfaceMesh.LinesSurfaceIndices);
                }

            if (brep.HasHoleBoundaries)
                foreach (var b in brep.HoleBoundaries)
                {
                    foreach (var f in b.Faces)
                        if (f.SurfaceMesh != null && f.SurfaceMesh.LinesSurfaceVertices != null &&
                            f.SurfaceMesh.LinesSurfaceIndices != null)
                        {
                            singleVertices.Add(f.SurfaceMesh.LinesSurfaceVertices);
                            singleIndices.Add(f.SurfaceMesh.LinesSurfaceIndices);
                        }
                }

            var contourVertices = new CcPointList();
            var contourIndices = new List<int>();

            CcMeshHelper.JoinVerticesAndIndicesArrays(singleVertices, singleIndices, out contourVertices,
                out contourIndices);

            mesh.LinesSurfaceVertices = contourVertices;
            mesh.LinesSurfaceIndices = contourIndices;
        }

        /// <summary>
        /// Shrink factor for outer selection lines: a ratio of 0.05 gives 0.9 on every axis,
        /// pulling points 10% toward the centre.
        /// </summary>
        internal static CcVector3d SetupOuterScaleFactor()
        {
            var ratio = 1 - 2 * CcSettings.OutlineRatio;
            return new CcVector3d(ratio, ratio, ratio);
        }

        /// <summary>
        /// Grow factor for hole selection lines: a ratio of 0.05 gives 1.1, pushing points 10% away
        /// from the holes' centre.
        /// </summary>
        internal static CcVector3d SetupHoleScaleFactor()
        {
            var ratio = 1 + 2 * CcSettings.OutlineRatio;
            return new CcVector3d(ratio, ratio, ratio);
        }

        /// <summary>
        /// Copies the outer contour points and shrinks them toward the owner's centroid. If hole
        /// meshes exist, it also copies all hole contour points and enlarges them about their mean
        /// point. The index list is a copy of the contour indices, so selection vertices are
        /// addressed by the same positions as the contour vertices they came from.
        /// LinesContourIndices must already be set.
        /// </summary>
        private static void CreateSelectionLinesUsingScale(CcSolidBrep brep, ref CcSolidMesh mesh,
            SmoothingQuality quality)
        {
            var scaleFactor = SetupOuterScaleFactor();
            var outerContourPoints = new CcPointList();

            foreach (var submesh in mesh.OuterSurfaceMeshes.Where(m => m.LinesContourVertices != null))
                outerContourPoints.AddRange(submesh.LinesContourVertices);

            // Duplicate leaves the contour points untouched while the copy is scaled in place.
            var outerSelectionLinesPoints = outerContourPoints.Duplicate();
            CcMeshHelper.ScaleVertices(outerSelectionLinesPoints, brep.Owner.Centroid, scaleFactor);

            mesh.LinesSelectionVertices = outerSelectionLinesPoints;

            if (mesh.HoleSurfaceMeshes != null)
            {
                var scaleFactorHoles = SetupHoleScaleFactor();
                var selectionLinesPoints = new CcPointList();

                foreach (var holeBoundarySubmeshes in mesh.HoleSurfaceMeshes)
                foreach (var submesh in holeBoundarySubmeshes.Where(m => m.LinesContourVertices != null))
                        selectionLinesPoints.AddRange(submesh.LinesContourVertices);

                var linesPointsOfAllHoleBoundaries = selectionLinesPoints.Duplicate();
                var vertexCount = linesPointsOfAllHoleBoundaries.Count;

                // The mean of all hole contour points: points (0,0,0) and (2,4,0) give (1,2,0).
                var centroidOfHoleBoundaries = new CcPoint3d(
                    linesPointsOfAllHoleBoundaries.Sum(p => p.X) / vertexCount,
                    linesPointsOfAllHoleBoundaries.Sum(p => p.Y) / vertexCount,
                    linesPointsOfAllHoleBoundaries.Sum(p => p.Z) / vertexCount);

                CcMeshHelper.ScaleVertices(linesPointsOfAllHoleBoundaries, centroidOfHoleBoundaries,
                    scaleFactorHoles);

                mesh.LinesSelectionVertices.AddRange(linesPointsOfAllHoleBoundaries);
            }

            mesh.LinesSelectionIndices = mesh.LinesContourIndices.ToList();
        }
    }
}
