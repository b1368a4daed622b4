/*
 * Builds only the line data of a solid, its contour edges and a scaled copy used for selection,
 * from a planar surface swept along a vector or revolved about an axis. Both methods first move a
 * duplicate of the surface's line data to the far end of the sweep. They then add side edges from
 * every boundary vertex of the outer boundary and of each hole's outer boundary, then each contour
 * segment at both ends. The selection copy reuses the contour indices and shrinks the vertices
 * toward a centre by 1 − 2·OutlineRatio.
 */
using OpenTK;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static class CcFastSolidMeshCreator
    {
        public static CcSolidMesh CreateExtrudedSolidMesh(CcSurface baseSurface, CcVector3d extrusionVector)
        {
            // The duplicate is moved so that the base surface's own data still describes the
            // bottom face; the moved copy supplies the top contour.
            SurfaceBOData surfaceBOData = baseSurface.SurfaceBOData.Duplicate() as SurfaceBOData;
            Vector3 translation = extrusionVector.ToVector3();
            surfaceBOData.Translate(ref translation);


            // Create the new solid
            CcSolidMesh solid = new CcSolidMesh();
            CcPointList vertices = new CcPointList();
            List<int> verticesIndices = new List<int>();


            List<CcPoint3d> pts = baseSurface.SurfaceBrep.OuterBoundary.Vertices.Select(v => v.Location).ToList();

            if (baseSurface.HasHoleSurfaces)
            {
                foreach (var item in baseSurface.HoleSurfaces)
                {
                    pts.AddRange(item.SurfaceBrep.OuterBoundary.Vertices.Select(v => v.Location));
                }
            }

            // Each boundary vertex adds a bottom and a top vertex joined by one straight side
            // segment. For example, a rectangle with no holes adds 8 vertices and 4 segments.
            foreach (var pt in pts)
            {
                vertices.Add(pt);
                CcPoint3d topPt = pt;
                topPt.Translate(ref extrusionVector);
                vertices.Add(topPt);

                // Linea lato
                verticesIndices.Add(vertices.Count - 2);
                verticesIndices.Add(vertices.Count - 1);
            }


            // Linee contorno
            for (int i = 1; i < baseSurface.SurfaceBOData.LinesContourIndices.Length; i += 2)
            {
                int ini = baseSurface.SurfaceBOData.LinesContourIndices[i - 1];
                int fin = baseSurface.SurfaceBOData.LinesContourIndices[i];
                vertices.Add((CcPoint3d)baseSurface.SurfaceBOData.LinesContourVertices[ini]);
                vertices.Add((CcPoint3d)baseSurface.SurfaceBOData.LinesContourVertices[fin]);
                verticesIndices.Add(vertices.Count - 2);
                verticesIndices.Add(vertices.Count - 1);

                vertices.Add((CcPoint3d)surfaceBOData.LinesContourVertices[ini]);
                vertices.Add((CcPoint3d)surfaceBOData.LinesContourVertices[fin]);
                verticesIndices.Add(vertices.Count - 2);
                verticesIndices.Add(vertices.Count - 1);
            }

            solid.LinesContourVertices = vertices;
            solid.LinesContourIndices = verticesIndices;

            // For example, an OutlineRatio of 0.05 gives a factor of 0.9. The centre sits halfway
            // up the extrusion, so both ends shrink toward the middle.
            double scaleFactor = 1.0 - 2.0 * CcSettings.OutlineRatio;
            CcVector3d scaleVector = new CcVector3d(scaleFactor, scaleFactor, scaleFactor);
            CcPoint3d scaleVectorCenter = baseSurface.Centroid + 0.5 * extrusionVector;

            // Create lines selection indices
            List<int> linesSelectionIndices = solid.LinesContourIndices.ToArray().ToList();

            // Create lines selection vertices
            CcPointList pointsSelectionCollection = solid.LinesContourVertices.Duplicate();
            CcMeshHelper.ScaleVertices(pointsSelectionCollection, scaleVectorCenter, scaleVector);
            solid.LinesSelectionIndices = linesSelectionIndices;
            solid.LinesSelectionVertices = pointsSelectionCollection;
            return solid;
        }

        /// <summary>
        /// Revolves by the arc's own angle about its axis, in its plane.
        /// </summary>
        public static CcSolidMesh CreateRevolvedSolidMesh(
            CcSurface baseSurface,
            CcCircularArc rotationArc)
        {
            return CreateRevolvedSolidMesh(
                baseSurface,
                rotationArc.Axis,
                rotationArc.Angle,
                rotationArc.Plane);
        }

        public static CcSolidMesh CreateRevolvedSolidMesh(
            CcSurface baseSurface,
            CcLine axisOfRevolution,
            double angleRadians,
            CcPlane rotationPlane)
        {
            // The rotated duplicate supplies the contour at the end of the revolution.
            SurfaceBOData surfaceBOData = baseSurface.SurfaceBOData.Duplicate() as SurfaceBOData;
            surfaceBOData.Rotate(
                rotationPlane,
                axisOfRevolution.Position,
                angleRadians);

            // Create the new solid
            CcSolidMesh solid = new CcSolidMesh();
            var vertices = new CcPointList();
            var indices = new List<int>();

            var pts = baseSurface.SurfaceBrep.OuterBoundary.Vertices.Select(v => v.Location).ToList();

            if (baseSurface.HasHoleSurfaces)
            {

                foreach (var item in baseSurface.HoleSurfaces)
                {
                    pts.AddRange(item.SurfaceBrep.OuterBoundary.Vertices.Select(v => v.Location));

                }
            }

            // Each boundary vertex is swept along a circular arc through its start, half-angle and
            // full-angle positions. Arcs that are invalid or have zero length, for example when
            // the three points coincide, add no lines.
            foreach (var pt in pts)
            {
                // Perimeter arc
                CcPoint3d pt1 = pt;
                pt1.Rotate(angleRadians, axisOfRevolution.Direction, axisOfRevolution.Position);

                CcPoint3d pt2 = pt;
                pt2.Rotate(angleRadians * 0.5, axisOfRevolution.Direction, axisOfRevolution.Position);

                CcCircularArc arc = new CcCircularArc(pt, pt2, pt1);
                if (arc.IsValid && arc.Length > 0)
                {
                    var mesh = arc.CreateCurveMesh(CcCurveMeshLevel.Lines);


                    if (mesh != null)
                    {
                        // The arc mesh's indices are local to that mesh, so each one is offset by
                        // the number of vertices already collected.
                        int i0 = vertices.Count;
                        var pp = mesh.LinesVertices;
                        vertices.AddRange(pp);

                        foreach (var ppp in mesh.LinesIndices)
                        {
                            indices.Add(ppp + i0);
                        }
                    }
                }
            }


            // Linee contorno
            for (int i = 1; i < baseSurface.SurfaceBOData.LinesContourIndices.Length; i += 2)
            {
                int ini = baseSurface.SurfaceBOData.LinesContourIndices[i - 1];
                int fin = baseSurface.SurfaceBOData.LinesContourIndices[i];
                vertices.Add((CcPoint3d)baseSurface.SurfaceBOData.LinesContourVertices[ini]);
                vertices.Add((CcPoint3d)baseSurface.SurfaceBOData.LinesContourVertices[fin]);
                indices.Add(vertices.Count - 2);
                indices.Add(vertices.Count - 1);

                vertices.Add((CcPoint3d)surfaceBOData.LinesContourVertices[ini]);
                vertices.Add((CcPoint3d)surfaceBOData.LinesContourVertices[fin]);
                indices.Add(vertices.Count - 2);
                indices.Add(vertices.Count - 1);
            }

            solid.LinesContourVertices = vertices;
            solid.LinesContourIndices = indices;


            // Create lines selection indices
            double scaleFactor = 1.0 - 2.0 * CcSettings.OutlineRatio;
            CcVector3d scaleVector = new CcVector3d(scaleFactor, scaleFactor, scaleFactor);
            // The centroid is turned half the angle, so the scaling centre lies midway along the
            // revolution.
            CcPoint3d scaleVectorCenter = baseSurface.Centroid;
            scaleVectorCenter.Rotate(angleRadians / 2, axisOfRevolution.Direction, axisOfRevolution.Position);
            var linesSelectionIndices = solid.LinesContourIndices;

            // Create lines selection vertices
            CcPointList pointsSelectionCollection = solid.LinesContourVertices.Duplicate();
            CcMeshHelper.ScaleVertices(pointsSelectionCollection, scaleVectorCenter, scaleVector);
            solid.LinesSelectionVertices = pointsSelectionCollection;
            // ToList gives the selection lines their own list, separate from the contour index
            // list they were read from.
            solid.LinesSelectionIndices = linesSelectionIndices.ToList();
            return solid;
        }


    }
}
