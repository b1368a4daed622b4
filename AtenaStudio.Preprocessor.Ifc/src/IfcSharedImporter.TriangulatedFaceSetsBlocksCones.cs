/*
 * Converts three kinds of IFC solid geometry (triangulated face sets, blocks and right circular
 * cones) into geometry-library solids, adds each successful result to DataCenter.Instance.GmSolids
 * and returns it as a GmSolid. Each method builds points in the library's types, applies the
 * entity's own Position where it has one and then the caller's tMatrix, and builds edge curves
 * that neighbouring faces reuse. It then creates surfaces from those curves and asks
 * CcSolidCreator for a solid. A null return means no solid was registered; for a face set that is
 * open or invalid, surfaces may have been imported through ImportSurfaces instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using Xbim.Ifc2x3.GeometricModelResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.MeasureResource;
using Xbim.Ifc4.Tessellation;
using Xbim.Ifc4x3.GeometricModelResource;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    public sealed partial class IfcSharedImporter : IfcMainImporter
    {
        /// <summary>
        /// Works in three passes over the flattened index list: collect the three sides of every
        /// triangle, reduce them to one edge per vertex pair, then build one polygonal surface per
        /// triangle from those shared edges before attempting the solid.
        /// </summary>
        private GmSolid ImportIfcTriangulatedFaceSet(IIfcTriangulatedFaceSet solid, ref CcTMatrix tMatrix)
        {
            // The Closed flag decides the outcome: an open set never becomes a solid and ends in
            // ImportSurfaces with a null return.
            var closed = (bool) solid.Closed.Value;
            if (!closed)
                ActiveState.Log.Warning($"IfcTriangulatedFaceSet ID={solid.EntityLabel} is not closed.",
                    $"IfcTriangulatedFaceSet ID={solid.EntityLabel} will be imported only as a set of surfaces.");

            var faceEdges = new List<CcLineSegment>();
            var faceEdgesUnique = new List<CcLineSegment>();
            var edges = new List<CcLineCurve>();

            var vertices = solid.Coordinates.ToCcPointList().ToArray();
            // Vertices are transformed once here, so every later location comparison and every
            // curve is already in the target coordinate system.
            if (!tMatrix.IsIdentity) vertices = vertices.TransformPoints(ref tMatrix).ToArray();

            // Each coordinate gets its own CcPoint; edges created below look these up by location,
            // so triangles meeting at a coordinate share the same CcPoint object.
            var points = new List<CcPoint>(vertices.Length);
            foreach (var pnt in vertices) points.Add(new CcPoint(pnt));

            var indices = new List<int>();
            // CoordIndex is a list of index triples; after flattening, triangle k occupies
            // indices[3k] to indices[3k+2]. The cast goes through long before int.
            foreach (var ind in solid.CoordIndex)
            foreach (var id in ind)
                indices.Add((int) (long) id);
            // Used only to decide whether progress text is shown (more than 100 triangles) and for
            // the total in that text.
            var countOfSurfaces = indices.Count / 3;

            for (var i = 0; i < indices.Count; i += 3)
            {
                var index1 = indices[i];
                var index2 = indices[i + 1];
                var index3 = indices[i + 2];

                // IFC indices are 1-based, hence the -1; index 1 selects vertices[0].
                var p1 = vertices[index1 - 1];
                var p2 = vertices[index2 - 1];
                var p3 = vertices[index3 - 1];

                var l1 = new CcLineSegment(p1, p2);
                var l2 = new CcLineSegment(p2, p3);
                var l3 = new CcLineSegment(p3, p1);

                faceEdges.Add(l1);
                faceEdges.Add(l2);
                faceEdges.Add(l3);
            }

            // Keeps the first occurrence of each edge in either direction. Example: triangles
            // (1,2,3) and (3,2,4) both produce the side between points 2 and 3, as 2→3 and then
            // 3→2; the second matches same2 and is skipped, so only one edge exists for it.
            foreach (var line in faceEdges)
            {
                if (countOfSurfaces > 100)
                    ProgressReporter.Text("Creating edges of triangulated face set");

                var same1 = faceEdgesUnique.Where(e => e.StartPoint == line.StartPoint && e.EndPoint == line.EndPoint);
                if (same1 != null && same1.Count() > 0) continue;
                var same2 = faceEdgesUnique.Where(e => e.StartPoint == line.EndPoint && e.EndPoint == line.StartPoint);
                if (same2 != null && same2.Count() > 0) continue;
                faceEdgesUnique.Add(line);
            }

            foreach (var line in faceEdgesUnique)
            {
                // FirstOrDefault takes the first CcPoint at that location, so repeated coordinates
                // in the input end on one vertex object.
                var v1 = points.Where(v => v.Location == line.StartPoint).FirstOrDefault();
                var v2 = points.Where(v => v.Location == line.EndPoint).FirstOrDefault();
                edges.Add(CcLineCurve.Create(v1, v2));
            }

            var faces = new List<CcPolygonalSurface>();
            // Second pass over the triangles: each side is matched against the unique edges in
            // either direction, so adjacent faces receive the same CcLineCurve instance.
            for (var i = 0; i < indices.Count; i += 3)
            {
                // i is a multiple of 3, so Math.Ceiling(i / 3.0) is the zero-based triangle
                // number; at i = 6 it reports 2.
                if (countOfSurfaces > 100) ProgressReporter.Text($"Importing triangular surfaces ({Math.Ceiling(i / 3.0)} of {countOfSurfaces})");

                var faceCurves = new List<CcLineCurve>();

                var index1 = indices[i];
                var index2 = indices[i + 1];
                var index3 = indices[i + 2];

                var pnt1 = vertices[index1 - 1];
                var pnt2 = vertices[index2 - 1];
                var pnt3 = vertices[index3 - 1];

                var curve1 = edges.Where(e =>
                        e.PointAtStart == pnt1 && e.PointAtEnd == pnt2 || e.PointAtStart == pnt2 && e.PointAtEnd == pnt1)
                    .FirstOrDefault();
                // A side with no matching edge is left out, giving the surface creator fewer than
                // three curves.
                if (curve1 != null) faceCurves.Add(curve1);

                var curve2 = edges.Where(e =>
                        e.PointAtStart == pnt2 && e.PointAtEnd == pnt3 || e.PointAtStart == pnt3 && e.PointAtEnd == pnt2)
                    .FirstOrDefault();
                if (curve2 != null) faceCurves.Add(curve2);

                var curve3 = edges.Where(e =>
                        e.PointAtStart == pnt3 && e.PointAtEnd == pnt1 || e.PointAtStart == pnt1 && e.PointAtEnd == pnt3)
                    .FirstOrDefault();
                if (curve3 != null) faceCurves.Add(curve3);

                // ErrorsOnly batching gathers the library's errors from this creation call so they
                // can be read back with BatchErrorDetails.
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                var srf = CcSurfaceCreator.Create(faceCurves);
                CcMessageLog.EndBatch();

                // Only polygonal surfaces are kept; a null result or a surface of another type
                // adds no face, and the later steps work with the remaining triangles.
                if (srf is CcPolygonalSurface)
                    faces.Add(srf as CcPolygonalSurface);

                if (srf == null)
                {
                    CcMessageLog.BatchErrorDetails();
                    System.Diagnostics.Debugger.Break();
                }
            }

            if (!closed)
            {
                // Open sets stop here: the triangles go to ImportSurfaces and no solid is
                // registered.
                ImportSurfaces(faces, ref tMatrix);
                return null;
            }
            
            if (countOfSurfaces > 100) ProgressReporter.Text("Creating triangulated solid");

            CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
            CcSolid solid2 = CcSolidCreator.CreateSolid(faces);
            CcMessageLog.EndBatch();

            // Optional retry controlled by import settings: the faces are passed through
            // CcGeometryOrganizer.Collapse, both out results discarded, and solid creation is
            // tried once more on the same list.
            if (solid2 == null && IfcImportSettings.TryToCollapseSurfacesOfInvalidSolids)
            {
                ActiveState.Log.Information(
                    $"Trying to collapse surfaces of IfcTriangulatedFaceSet solid ID={solid.EntityLabel}.",
                    $"Import of IfcTriangulatedFaceSet ID={solid.EntityLabel} failed.");
                CcGeometryOrganizer.Collapse(faces, out _, out _);
                
                CcMessageLog.StartBatch(CcLogMode.ErrorsOnly);
                solid2 = CcSolidCreator.CreateSolid(faces);
                CcMessageLog.EndBatch();
            }

            if (solid2 == null)
            {
                // The error text carries the batch details gathered from the last CreateSolid
                // call.
                ActiveState.Log.Error(
                    $"IfcTriangulatedFaceSet solid ID={solid.EntityLabel} cannot be imported.",
                    $"Import of IfcTriangulatedFaceSet ID={solid.EntityLabel} failed.\nGL ERROR: {CcMessageLog.BatchErrorDetails()}");
                // A second setting decides whether the triangles are still imported as surfaces
                // after the solid failed; either way the method returns null.
                if (IfcImportSettings.CreateSurfacesInsteadOfInvalidSolids)
                {
                    ActiveState.Log.Information(
                        $"Trying to create surfaces of IfcTriangulatedFaceSet ID={solid.EntityLabel}.");
                    ImportSurfaces(faces, ref tMatrix);
                }

                return null;
            }

            // Only a faceted B-rep is accepted; it is wrapped with the IFC entity label as
            // ImportedId and added to the shared GmSolids collection before being returned.
            if (solid2 is CcFacetedBrepSolid)
            {
                GmFacetedBrepSolid gmSolid = new GmFacetedBrepSolid(solid2 as CcFacetedBrepSolid)
                    { ImportedId = solid.EntityLabel };
                DataCenter.Instance.GmSolids.Add(gmSolid);
                return gmSolid;
            }

            System.Diagnostics.Debugger.Break();
            return null;
        }

        /// <summary>
        /// Builds the box as eight corners spanning from the origin to (XLength, YLength, ZLength)
        /// scaled by LengthFactor; for example XLength 2000 with a factor of 0.001 gives an x
        /// extent of 2.0.
        /// </summary>
        private GmSolid ImportIfcBlock(IIfcBlock block, ref CcTMatrix tMatrix)
        {
            var xLength = (double) block.XLength * IfcImportParams.LengthFactor;
            var yLength = (double) block.YLength * IfcImportParams.LengthFactor;
            var zLength = (double) block.ZLength * IfcImportParams.LengthFactor;

            var pnt0 = new CcPoint3d(0, 0, 0);
            var pnt1 = new CcPoint3d(xLength, 0, 0);
            var pnt2 = new CcPoint3d(xLength, yLength, 0);
            var pnt3 = new CcPoint3d(0, yLength, 0);

            var pnt4 = new CcPoint3d(0, 0, zLength);
            var pnt5 = new CcPoint3d(xLength, 0, zLength);
            var pnt6 = new CcPoint3d(xLength, yLength, zLength);
            var pnt7 = new CcPoint3d(0, yLength, zLength);

            var points = new[]
            {
                pnt0, pnt1, pnt2, pnt3, pnt4, pnt5, pnt6, pnt7
            };

            // Position is applied before the caller's tMatrix, so the block is placed in its own
            // frame first and then carried by the outer transform; a pure translation takes the
            // translate path instead of a full transform.
            if (block.Position != null)
            {
                var tBlock = block.Position.ToCcTMatrix();
                if (tBlock.IsPureTranslation)
                {
                    var trans = tBlock.TranslationVector;
                    points = points.TranslatePoints(ref trans).ToArray();
                }
                else
                {
                    points = points.TransformPoints(ref tBlock).ToArray();
                }
            }

            if (tMatrix != CcTMatrix.Identity)
            {
                if (tMatrix.IsPureTranslation)
                {
                    var trans = tMatrix.TranslationVector;
                    points = points.TranslatePoints(ref trans).ToArray();
                }
                else
                {
                    points = points.TransformPoints(ref tMatrix).ToArray();
                }
            }

            var vertices = points.ToCcPoints().ToArray();
            // Curves 0–3 form the bottom loop (z = 0), 4–7 the top loop, and 8–11 the vertical
            // edges from corner k to corner k+4.
            var curves = new[]
            {
                new CcLineCurve(vertices[0], vertices[1]),
                new CcLineCurve(vertices[1], vertices[2]),
                new CcLineCurve(vertices[2], vertices[3]),
                new CcLineCurve(vertices[3], vertices[0]),
                new CcLineCurve(vertices[4], vertices[5]),
                new CcLineCurve(vertices[5], vertices[6]),
                new CcLineCurve(vertices[6], vertices[7]),
                new CcLineCurve(vertices[7], vertices[4]),
                new CcLineCurve(vertices[0], vertices[4]),
                new CcLineCurve(vertices[1], vertices[5]),
                new CcLineCurve(vertices[2], vertices[6]),
                new CcLineCurve(vertices[3], vertices[7])
            };
            // The six faces reuse the twelve curves, so each curve is shared by exactly two faces.
            // Example: [0, 9, 4, 8] runs corner 0→1, 1→5, 5→4 (curve 4 stored as 4→5) and 4→0, the
            // side at y = 0 before transformation.
            var solid = CcSolidCreator.CreateSolid(
            [
                CcSurfaceCreator.Create([curves[0], curves[1], curves[2], curves[3]]),
                CcSurfaceCreator.Create([curves[4], curves[5], curves[6], curves[7]]),
                CcSurfaceCreator.Create([curves[0], curves[9], curves[4], curves[8]]),
                CcSurfaceCreator.Create([curves[1], curves[10], curves[5], curves[9]]),
                CcSurfaceCreator.Create([curves[2], curves[11], curves[6], curves[10]]),
                CcSurfaceCreator.Create([curves[3], curves[8], curves[7], curves[11]])
            ]);

            // Any result other than a faceted B-rep is not registered and the method returns null.
            if (solid is CcFacetedBrepSolid)
            {
                var gmSolid = new GmFacetedBrepSolid(solid as CcFacetedBrepSolid) {ImportedId = block.EntityLabel};
                DataCenter.Instance.GmSolids.Add(gmSolid);
                return gmSolid;
            }

            System.Diagnostics.Debugger.Break();
            return null;
        }

        /// <summary>
        /// Builds the cone from a circular base made of two arcs and two side surfaces, each a line
        /// from the base rim to the apex revolved by π about the axis through base centre and apex.
        /// </summary>
        private GmSolid ImportIfcCone(IIfcRightCircularCone cone, ref CcTMatrix tMatrix)
        {
            // Radius and height are scaled by LengthFactor; the apex lies Height above the circle
            // centre along the Z axis before any placement.
            var circle = new CcCircle((double) cone.BottomRadius * IfcImportParams.LengthFactor);
            var points = circle.QuarterPoints;
            var origin = circle.Center;
            var top = circle.Center + CcVector3d.ZAxis * (double) cone.Height * IfcImportParams.LengthFactor;

            // The rim points, the centre and the apex receive the same transforms in the same
            // order, Position first and then tMatrix, so the revolve axis still passes through the
            // transformed base centre and apex.
            if (cone.Position != null)
            {
                var trImt = cone.Position.ToCcTMatrix();
                if (trImt != CcTMatrix.Identity)
                {
                    if (trImt.IsPureTranslation)
                    {
                        var trans = trImt.TranslationVector;
                        points = points.TranslatePoints(ref trans).ToArray();
                        origin.Translate(ref trans);
                        top.Translate(ref trans);
                    }
                    else
                    {
                        points = points.TransformPoints(ref trImt).ToArray();
                        origin.Transform(ref trImt);
                        top.Transform(ref trImt);
                    }
                }
            }

            if (tMatrix != CcTMatrix.Identity)
            {
                if (tMatrix.IsPureTranslation)
                {
                    var trans = tMatrix.TranslationVector;
                    points = points.TranslatePoints(ref trans).ToArray();
                    origin.Translate(ref trans);
                    top.Translate(ref trans);
                }
                else
                {
                    points = points.TransformPoints(ref tMatrix).ToArray();
                    origin.Transform(ref tMatrix);
                    top.Transform(ref tMatrix);
                }
            }

            // Arcs through points[0..2] and through points[2], points[3], points[0] together cover
            // the full circle, meeting at points[0] and points[2].
            var curve1 = CcCircularArcCurve.Create(points[0], points[1], points[2]);
            var curve2 = CcCircularArcCurve.Create(points[2], points[3], points[0]);
            // Replacing curve2's end vertices with curve1's makes the two arcs share vertex
            // objects, so the base loop is closed topologically and not only by coincident
            // coordinates.
            curve2.ReplaceStartPoint(curve1.VertexAtEnd, true, 0);
            curve2.ReplaceEndPoint(curve1.VertexAtStart, true, 0);

            var baseSurface = CcSurfaceCreator.Create(new CcSimpleCurve[] {curve1, curve2});
            // A failed base surface returns null before anything is registered.
            if (baseSurface == null) return null;

            var vertex = new CcPoint(top);
            var axis = new CcLine(origin, top);
            // Each generator runs from an arc's start vertex to the shared apex vertex; revolving
            // each by π covers one half of the side, starting from points[0] and points[2]
            // respectively.
            var lineCurve1 = CcLineCurve.Create(curve1.VertexAtStart, vertex);
            var lineCurve2 = CcLineCurve.Create(curve2.VertexAtStart, vertex);

            var surface1 = CcRevolvedSurface.Create(lineCurve1, axis, Math.PI);
            var surface2 = CcRevolvedSurface.Create(lineCurve2, axis, Math.PI);

            // The three surfaces pass through Collapse and only the CcSurface items of its result
            // are used for solid creation.
            var surfaces = CcGeometryOrganizer
                .Collapse(new CcSurface[] {baseSurface, surface1, surface2}, out _, out _).OfType<CcSurface>().ToArray();
            var solid = CcSolidCreator.CreateSolid(surfaces);

            // With curved faces the accepted result is a general B-rep, wrapped as
            // GmGeneralBrepSolid and registered like the other shapes.
            if (solid is CcGeneralBrepSolid)
            {
                var gmSolid = new GmGeneralBrepSolid(solid as CcGeneralBrepSolid) {ImportedId = cone.EntityLabel};
                DataCenter.Instance.GmSolids.Add(gmSolid);
                return gmSolid;
            }

            System.Diagnostics.Debugger.Break();
            return null;
        }
    }
}
