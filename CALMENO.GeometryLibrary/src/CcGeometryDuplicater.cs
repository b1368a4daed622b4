/*
 * Copies a set of geometry objects so that the copies connect to one another the same way the
 * originals do. Duplicate gathers every vertex, curve, surface and solid reachable from the input
 * through CcGeometryOrganizer and copies them in that order. At each stage, a copy's references
 * are replaced with copies made by earlier stages, looked up in one dictionary keyed by original.
 * Interfaces from the input come last and are rewired to the copies of their two geometries, and
 * the dictionary is handed back through the out argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary
{
    public static class CcGeometryDuplicater
    {
        #region - Methods -

        /// <summary>
        /// Rewires a surface copy so that its outer-boundary edges and vertices, and those of each
        /// hole, are the dictionary copies of the original's, keeping each edge's orientation flag.
        /// Edge j of the copy takes the copy of the original's edge j, and hole i corresponds to
        /// the original's hole i, so both must list them in the same order. Any original element
        /// missing from the dictionary makes the indexer throw KeyNotFoundException.
        /// </summary>
        private static void replaceEdgesAndVerticesInSurface(CcSurface newSurface, CcSurface originSurface, Dictionary<CcGeometryBase, CcGeometryBase> duplicate)
        {
            //replace outerBoundaryEdges
            for (int j = 0; j < newSurface.SurfaceBrep.OuterBoundary.Edges.Count; j++)
            {
                newSurface.ReplaceOuterBoundaryEdge(
                    duplicate[originSurface.SurfaceBrep.OuterBoundary.Edges[j]] as CcSimpleCurve,
                    j,
                    originSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[j]);
            }
            for (int j = 0; j < newSurface.SurfaceBrep.OuterBoundary.Vertices.Count; j++)
            {
                newSurface.ReplaceOuterBoundaryVertex(
                    duplicate[originSurface.SurfaceBrep.OuterBoundary.Vertices[j]] as CcPoint, j);
            }

            //replace holeEdges
            if (newSurface.SurfaceBrep.HasHoleBoundaries)
            {
                for (int i = 0; i < newSurface.HoleSurfaces.Count(); i++)
                {
                    CcSurfaceBoundary holeBoundary = newSurface.HoleSurfaces.ElementAt(i).SurfaceBrep.OuterBoundary;

                    for (int j = 0; j < holeBoundary.Vertices.Count; j++)
                    {
                        newSurface.ReplaceHoleBoundaryVertex(
                            duplicate[originSurface.HoleSurfaces.ElementAt(i).SurfaceBrep.OuterBoundary.Vertices[j]] as CcPoint, i, j);
                    }

                    for (int j = 0; j < holeBoundary.Edges.Count; j++)
                    {
                        newSurface.ReplaceHoleBoundaryEdge(
                            duplicate[originSurface.HoleSurfaces.ElementAt(i).SurfaceBrep.OuterBoundary.Edges[j]] as CcSimpleCurve, i, j,
                            originSurface.HoleSurfaces.ElementAt(i).SurfaceBrep.OuterBoundary.EdgesOrientations[j]);
                    }

                }

            }
        }

        /// <summary>
        /// Duplicate all <see cref="CcGeometryBase"/> in an <see cref="IEnumerable{T}"/> of <see cref="CcGeometryBase"/>.
        /// Returns a <see cref=" Dictionary{TKey, TValue}"/> with the old objects(key) and the new objects(value), a duplicated dictionary.
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="duplicateGeometry"></param>
        public static void Duplicate(IEnumerable<CcGeometryBase> origin, out Dictionary<CcGeometryBase, CcGeometryBase> duplicateGeometry)
        {
            // A new dictionary is created on every call.
            duplicateGeometry = new Dictionary<CcGeometryBase, CcGeometryBase>();

            //First duplicate points
            CcGeometryOrganizer.GetAllVertices(origin, CcBoundaryType.All, out List<CcPoint> originPoints);
            CcGeometryOrganizer.GetAllCurves(origin, CcBoundaryType.All, out List<CcCurve> originCurves);
            CcGeometryOrganizer.GetAllSurfaces(origin, CcBoundaryType.All, out List<CcSurface> originSurfaces);
            CcGeometryOrganizer.GetAllSolids(origin, CcBoundaryType.All, out List<CcSolid> originSolids);
            IEnumerable<CcInterface> originInterfaces = origin.OfType<CcInterface>();

            // Points go first because curves, surfaces and solids all look up their vertex copies.
            foreach (CcPoint point in originPoints)
            {
                CcPoint duplicatePoint = point.DuplicatePoint();
                duplicateGeometry[point] = duplicatePoint;
            }

            foreach (CcCurve curve in originCurves)
            {
                CcCurve duplicateCurve = curve.DuplicateCurve();
                // The copy's end vertices are swapped for the shared point copies, so curves
                // meeting at one original vertex meet at one copy.
                duplicateCurve.ReplaceStartPoint(duplicateGeometry[curve.VertexAtStart] as CcPoint, true, 0);
                duplicateCurve.ReplaceEndPoint(duplicateGeometry[curve.VertexAtEnd] as CcPoint, true, 0);

                duplicateGeometry[curve] = duplicateCurve;
            }

            foreach (CcSurface surface in originSurfaces)
            {
                // The surface is stored before hole linking, so that a hole surface processed
                // later can find it as its parent.
                CcSurface duplicateSurface = surface.DuplicateSurface(false);
                //replace all points and all edges with the new duplicated ones
                replaceEdgesAndVerticesInSurface(duplicateSurface, surface, duplicateGeometry);
                duplicateGeometry[surface] = duplicateSurface;

                //link hole surfaces that are already duplicated
                if (surface.HasHoleSurfaces)
                {
                    foreach (CcSurface holeSurface in surface.HoleSurfaces)
                    {
                        // A hole is linked from whichever side is processed second: here when the
                        // hole came earlier, below when the parent came earlier. Provided parent
                        // and hole refer to each other, list order does not matter and each link
                        // is made once.
                        if (duplicateGeometry.ContainsKey(holeSurface))
                            duplicateSurface.AddHoleSurfaceAndUpdateMesh(duplicateGeometry[holeSurface] as CcSurface, CcSurfaceMeshLevel.All);
                    }
                }

                if (surface.ParentHoleSurface != null && duplicateGeometry.ContainsKey(surface.ParentHoleSurface))
                    (duplicateGeometry[surface.ParentHoleSurface] as CcSurface).AddHoleSurfaceAndUpdateMesh(duplicateSurface, CcSurfaceMeshLevel.All);
            }

            foreach (CcSolid solid in originSolids)
            {
                CcSolid duplicateSolid = solid.DuplicateSolid(false);
                //replace all faces and all edges
                for (int j = 0; j < duplicateSolid.SolidBrep.OuterBoundary.Faces.Count; j++)
                {
                    duplicateSolid.ReplaceOuterBoundaryFace(
                        duplicateGeometry[solid.SolidBrep.OuterBoundary.Faces[j]] as CcSurface, j,
                        solid.SolidBrep.OuterBoundary.FacesOrientations[j]);

                    CcSurface originSurface = solid.SolidBrep.OuterBoundary.Faces[j];
                    CcSurface duplicateFaceInDict = duplicateGeometry[(solid.SolidBrep.OuterBoundary.Faces[j])] as CcSurface;

                    replaceEdgesAndVerticesInSurface(duplicateFaceInDict, originSurface, duplicateGeometry);
                }

                //link hole solids that are already duplicated
                if (solid.HasHoleSolids)
                {
                    // Hole solids are linked from both sides as hole surfaces are, but the solid
                    // enters the dictionary only after this linking.
                    foreach (CcSolid holeSolid in solid.HoleSolids)
                    {
                        if (duplicateGeometry.ContainsKey(holeSolid))
                            duplicateSolid.AddHoleSolid(duplicateGeometry[holeSolid] as CcSolid);
                    }
                }

                if (solid.ParentHoleSolid != null && duplicateGeometry.ContainsKey(solid.ParentHoleSolid))
                    (duplicateGeometry[solid.ParentHoleSolid] as CcSolid).AddHoleSolid(duplicateSolid);

                duplicateGeometry[solid] = duplicateSolid;
            }

            foreach (CcInterface originInterface in originInterfaces)
            {
                // Both geometries of the interface must already be in the dictionary, meaning they
                // were collected from origin by the organizer, or the lookup throws.
                CcInterface duplicateInterface = originInterface.DuplicateInterface();
                duplicateGeometry[originInterface] = duplicateInterface;
                duplicateInterface.ReplaceFirstGeometry(duplicateGeometry[originInterface.FirstGeometry]);
                duplicateInterface.ReplaceSecondGeometry(duplicateGeometry[originInterface.SecondGeometry]);
            }
        }

        #endregion
    }
}
