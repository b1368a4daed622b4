/*
 * Finds and merges geometrically identical boundary-representation entities (points, curves,
 * surfaces, solids and interfaces), and splits entities that two parts of a model share. Separate
 * expands both inputs into their full hierarchies, duplicates the entities they have in common and
 * points the changed side at the duplicates. Both Collapse methods expand their inputs with
 * GetCompleteHiearchy and then work upward by dimension. For each kind, a complete pass records in
 * a keeper-to-collapsed dictionary which entity absorbs which and detaches the absorbed one. A
 * partial pass then rewires survivors that still reference absorbed children, which is why points
 * must come before curves, curves before surfaces, and so on. Changes are announced beforehand
 * through GeometryIsGoingToBeModified, and the touched entities are collected for the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMENO.GeometryLibrary;

/// <summary>
/// A static class containing methods for organizing boundary representation (BRep) geometry.
/// </summary>
public static class CcGeometryOrganizer
{
    #region GeometricalContinuity

    /// <summary>
    /// Raised before references inside entities are replaced, removed or reparented. The payload
    /// can mix old entities, their replacements and the parent that owns them, in the order each
    /// call site passes them.
    /// </summary>
    public static event Action<IEnumerable<CcGeometryBase>>? GeometryIsGoingToBeModified;

    /// <summary>
    /// The params array itself is the event payload. When nothing is subscribed, the
    /// null-conditional invoke does nothing.
    /// </summary>
    private static void RaiseGeometryIsGoingToBeModified(params CcGeometryBase[] geometry)
    {
        GeometryIsGoingToBeModified?.Invoke(geometry);
    }

    /// <summary>
    /// Separates the changed geometry from the geometry it shares with the unchanged geometry by duplicating the shared geometry.
    /// </summary>
    /// <param name="unchanged">The unchanged geometry.</param>
    /// <param name="changed">The changed geometry.</param>
    /// <param name="duplicated">The shared geometry mapped to its duplicates.</param>
    /// <param name="modified">The modified geometry.</param>
    /// <returns>True if shared geometry was found and separated; otherwise, false.</returns>
    public static bool Separate(IEnumerable<CcGeometryBase> unchanged, IEnumerable<CcGeometryBase> changed, out Dictionary<CcGeometryBase, CcGeometryBase>? duplicated, out List<CcGeometryBase> modified)
    {
        //All modified geometry is collected here
        modified = new List<CcGeometryBase>();

        // Stays null when no shared geometry is found, so callers must check the return value
        // before reading it.
        duplicated = null;

        //Find all geometry hiearchies
        GetCompleteHiearchy(unchanged, CcBoundaryType.OuterBoundary, out List<CcGeometryBase> unchangedGeometry);
        // Only outer boundaries are expanded for both sides, so entities reachable only through
        // holes are never seen as shared and are not separated.
        GetCompleteHiearchy(changed, CcBoundaryType.OuterBoundary, out List<CcGeometryBase> changedGeometry);

        //Find duplicates
        IEnumerable<CcGeometryBase> duplicatedGeometrySets = unchangedGeometry.Join(changedGeometry, x => x, y => y, (x, y) => x);

        //Check if there are any duplicates
        if (duplicatedGeometrySets.Count() == 0) { return false; }

        //Duplicate the unchanged geometry
        CcGeometryDuplicater.Duplicate(duplicatedGeometrySets, out duplicated);

        //Detach the shared geometry from the changed parents
        foreach (CcGeometryBase geometryKeep in duplicatedGeometrySets.Where(p => p.Parents != null))
        {
            // Each shared entity with parents is tested against every changed entity that is not
            // itself shared. duplicatedGeometrySets is a deferred LINQ join, so every Contains,
            // Where or Count re-runs it over both hierarchy lists. Those lists are not altered
            // here, so its result stays the same throughout.
            foreach (CcGeometryBase parentToChange in changedGeometry)
            {
                //If the parent to change is not contained in the duplicatedGeometry set
                if (!duplicatedGeometrySets.Contains(parentToChange))
                {
                    // Only direct links one level up are cut: point under curve, simple curve
                    // under surface, surface under solid. For example, a point shared by an
                    // unchanged curve and a changed curve loses only the changed curve as its
                    // parent and stays attached to the unchanged one.
                    if ((geometryKeep is CcPoint && parentToChange is CcCurve) ||
                        (geometryKeep is CcSimpleCurve && parentToChange is CcSurface) ||
                        (geometryKeep is CcSurface && parentToChange is CcSolid))
                    {
                        if (geometryKeep.Parents.Contains(parentToChange))
                        {
                            RaiseGeometryIsGoingToBeModified(geometryKeep);
                            geometryKeep.RemoveParent(parentToChange);
                            // The shared entity stays with the unchanged side. It is listed as
                            // modified because its parent list shrank.
                            modified.Add(geometryKeep);
                        }
                    }
                    // Like the pairs above, the interface link of a curve or surface is cleared only
                    // when this non-shared 2d or 3d interface is its parent.
                    if (geometryKeep is CcSimpleCurve && parentToChange is CcInterface2d && (geometryKeep as CcSimpleCurve)!.ParentInterface == parentToChange)
                    {
                        // The interface link is cleared only when this non-shared 2d interface is
                        // exactly the curve's current parent interface, compared by reference.
                        RaiseGeometryIsGoingToBeModified(geometryKeep);
                        (geometryKeep as CcSimpleCurve)!.ParentInterface = null;
                        modified.Add(geometryKeep);
                    }
                    if (geometryKeep is CcSurface && parentToChange is CcInterface3d && (geometryKeep as CcSurface)!.ParentInterface == parentToChange)
                    {
                        RaiseGeometryIsGoingToBeModified(geometryKeep);
                        (geometryKeep as CcSurface)!.ParentInterface = null;
                        modified.Add(geometryKeep);
                    }
                }
            }
        }

        //Change the entities in the collapsed geometry
        foreach (CcGeometryBase geometryCollapse in changedGeometry)
        {
            // Second phase: every changed entity that is not shared has its references to shared
            // children redirected to the duplicates. The changed side ends up holding the copies
            // and the unchanged side keeps the originals.
            if (!duplicatedGeometrySets.Contains(geometryCollapse))
            {
                if (geometryCollapse is CcSolid)
                {
                    // Replace the surface stored in Faces list
                    var tmpSolid = geometryCollapse as CcSolid;
                    // Faces are swapped by index and keep their existing orientation flag, so the
                    // face order of the solid's outer boundary does not change.
                    for (int i = 0; i < tmpSolid!.SolidBrep.OuterBoundary.Faces.Count; i++)
                    {
                        var tmpFace = tmpSolid.SolidBrep.OuterBoundary.Faces[i];
                        // duplicated was assigned by Duplicate as an out argument, and the early
                        // return above leaves only the path where that call ran.
                        if (duplicated.ContainsKey(tmpFace))
                        {
                            var replacementFace = duplicated[tmpFace] as CcSurface;
                            RaiseGeometryIsGoingToBeModified(tmpFace, replacementFace!, tmpSolid);
                            tmpSolid.ReplaceOuterBoundaryFace(replacementFace!, i, tmpSolid.SolidBrep.OuterBoundary.FacesOrientations[i]);
                            modified.Add(tmpSolid);
                        }
                    }
                    // Each branch ends in continue, so an entity matching several type tests is
                    // handled only by the first. Solids are tested first, then surfaces, curves
                    // and interfaces.
                    continue;
                }
                if (geometryCollapse is CcSurface)
                {
                    // Replace the curve stored in Edges list
                    var tmpSurface = geometryCollapse as CcSurface;
                    // Edges are redirected by position and keep their stored orientation, as faces
                    // are for solids.
                    for (int i = 0; i < tmpSurface!.SurfaceBrep.OuterBoundary.Edges.Count; i++)
                    {
                        var tmpEdge = tmpSurface.SurfaceBrep.OuterBoundary.Edges[i];
                        if (duplicated.ContainsKey(tmpEdge))
                        {
                            var replacementEdge = duplicated[tmpEdge] as CcSimpleCurve;
                            RaiseGeometryIsGoingToBeModified(tmpEdge, replacementEdge!, tmpSurface);
                            tmpSurface.ReplaceOuterBoundaryEdge(replacementEdge!, i, tmpSurface.SurfaceBrep.OuterBoundary.EdgesOrientations[i]);
                            modified.Add(tmpSurface);
                        }
                    }

                    // Replace the point stored in Vertices list
                    for (int i = 0; i < tmpSurface!.SurfaceBrep.OuterBoundary.Vertices.Count; i++)
                    {
                        // The outer boundary's vertex list is redirected by index in the same way
                        // as its edges.
                        var tmpVertex = tmpSurface.SurfaceBrep.OuterBoundary.Vertices[i];
                        if (duplicated.ContainsKey(tmpVertex))
                        {
                            var replacementVertex = duplicated[tmpVertex] as CcPoint;
                            RaiseGeometryIsGoingToBeModified(tmpVertex, replacementVertex!, tmpSurface);
                            tmpSurface.ReplaceOuterBoundaryVertex(replacementVertex!, i);
                            modified.Add(tmpSurface);
                        }
                    }
                    // A surface whose 3d interface is shared moves to that interface's duplicate.
                    // The new interface, read back after the assignment, is what gets listed as
                    // modified.
                    if (tmpSurface.ParentInterface != null)
                    {
                        if (duplicated.ContainsKey(tmpSurface.ParentInterface))
                        {
                            RaiseGeometryIsGoingToBeModified(tmpSurface);
                            // The surface takes the duplicate of its current interface.
                            tmpSurface.ParentInterface = (duplicated[tmpSurface.ParentInterface] as CcInterface3d)!;
                            modified.Add(tmpSurface.ParentInterface);
                        }
                    }
                    continue;
                }
                if (geometryCollapse is CcCurve)
                {
                    //Replace the points
                    CcCurve? tmpCurve = geometryCollapse as CcCurve;
                    // Start and end are checked separately, so a curve may receive one duplicate
                    // end point, both, or neither.
                    if (duplicated.ContainsKey(tmpCurve!.VertexAtStart))
                    {
                        RaiseGeometryIsGoingToBeModified(tmpCurve.VertexAtStart, duplicated[tmpCurve.VertexAtStart], tmpCurve);

                        tmpCurve.ReplaceStartPoint((duplicated[tmpCurve.VertexAtStart] as CcPoint)!, true);
                        modified.Add(tmpCurve);
                        // A compound curve also reports its first segment vertex and first segment
                        // curve, the members at its start.
                        if (tmpCurve is CcCompoundCurve)
                        {
                            modified.Add((tmpCurve as CcCompoundCurve)!.SegmentVertices.First());
                            modified.Add((tmpCurve as CcCompoundCurve)!.SegmentCurves.First());
                        }
                    }
                    if (duplicated.ContainsKey(tmpCurve.VertexAtEnd))
                    {
                        RaiseGeometryIsGoingToBeModified(tmpCurve.VertexAtEnd, duplicated[tmpCurve.VertexAtEnd], tmpCurve);

                        tmpCurve.ReplaceEndPoint((duplicated[tmpCurve.VertexAtEnd] as CcPoint)!, true);
                        modified.Add(tmpCurve);
                        // Same as for the start, but with the last segment vertex and last segment
                        // curve.
                        if (tmpCurve is CcCompoundCurve)
                        {
                            modified.Add((tmpCurve as CcCompoundCurve)!.SegmentVertices.Last());
                            modified.Add((tmpCurve as CcCompoundCurve)!.SegmentCurves.Last());
                        }
                    }

                    //Replace the parent interface
                    CcSimpleCurve? tmpSimpleCurve = geometryCollapse as CcSimpleCurve;
                    // When the curve is not a CcSimpleCurve, the cast yields null and the
                    // interface step is skipped.
                    if (tmpSimpleCurve != null && tmpSimpleCurve.ParentInterface != null)
                    {
                        if (duplicated.ContainsKey(tmpSimpleCurve.ParentInterface))
                        {
                            RaiseGeometryIsGoingToBeModified(tmpCurve);
                            tmpSimpleCurve.ParentInterface = (duplicated[tmpSimpleCurve.ParentInterface] as CcInterface2d)!;
                            modified.Add(tmpSimpleCurve.ParentInterface);
                        }
                    }
                    continue;
                }
                // Both 2d and 3d interfaces reach this branch. Each of the two linked geometries
                // is redirected on its own when it was shared.
                if (geometryCollapse is CcInterface)
                {
                    //Replace geometry
                    CcInterface interface2d = geometryCollapse as CcInterface;
                    if (duplicated.ContainsKey(interface2d!.FirstGeometry))
                    {
                        // In this branch the duplicate comes before the original in the event
                        // payload, the reverse of the order used in the branches above.
                        RaiseGeometryIsGoingToBeModified(duplicated[interface2d.FirstGeometry], interface2d.FirstGeometry, interface2d);

                        interface2d.ReplaceFirstGeometry(duplicated[interface2d.FirstGeometry]);
                        modified.Add(interface2d);
                    }
                    if (duplicated.ContainsKey(interface2d.SecondGeometry))
                    {
                        RaiseGeometryIsGoingToBeModified(duplicated[interface2d.SecondGeometry], interface2d.SecondGeometry, interface2d);

                        interface2d.ReplaceSecondGeometry(duplicated[interface2d.SecondGeometry]);
                        modified.Add(interface2d);
                    }
                    continue;
                }
            }
        }

        // The same entity can be added once per replaced face, edge or vertex, so duplicates are
        // removed before returning.
        modified = modified.Distinct().ToList();
        return true;

    }

    #endregion

    #region Collapse

    /// <summary>
    /// Collapses the geometrically identical entities of the specified geometry.
    /// </summary>
    /// <param name="geometryToCollapse">The collection of geometry to collapse.</param>
    /// <param name="deletedGeometry">The kept geometry mapped to the geometry collapsed into it.</param>
    /// <param name="modifiedGeometry">The modified geometry.</param>
    /// <returns>The complete hierarchy of the geometry to collapse.</returns>
    public static List<CcGeometryBase> Collapse(IEnumerable<CcGeometryBase> geometryToCollapse, out Dictionary<CcGeometryBase, List<CcGeometryBase>> deletedGeometry, out HashSet<CcGeometryBase> modifiedGeometry)
    {
        //Entities to collapse
        deletedGeometry = new Dictionary<CcGeometryBase, List<CcGeometryBase>>();
        // deletedGeometry maps each surviving entity to the list of entities merged into it.
        // modifiedGeometry is a set, so adding the same entity again is harmless.
        modifiedGeometry = new HashSet<CcGeometryBase>();

        //Find all geo hierarchies
        GetCompleteHiearchy(geometryToCollapse, CcBoundaryType.All, out List<CcGeometryBase> geometryCollapse);

        //ENUMERABLE STACK:
        //POINT, CURVE, SURFACE, SOLID, INTERFACE

        var points = geometryCollapse.Where(g => g.Brep.IsCollapsible).OfType<CcPoint>().OrderBy(p=>p.Id).ToArray();
        // Each kind is filtered to collapsible entities and sorted by Id. The pair loops below
        // depend on that sort to decide which entity survives.
        var curves = geometryCollapse.Where(g => g.Brep.IsCollapsible).OfType<CcCurve>().OrderBy(p => p.Id).ToArray();
        var surfaces = geometryCollapse.Where(g => g.Brep.IsCollapsible).OfType<CcSurface>().OrderBy(p => p.Id).ToArray();
        var solids = geometryCollapse.Where(g => g.Brep.IsCollapsible).OfType<CcSolid>().OrderBy(p => p.Id).ToArray();
        var interfaces = geometryCollapse.Where(g => g.Brep.IsCollapsible).OfType<CcInterface>().OrderBy(p => p.Id).ToArray();

        // Every unordered pair is compared once, with the lower index as keeper, so the lower Id
        // survives. For identical points with Ids 4, 9 and 12, points 9 and 12 merge into 4. The
        // later pair (9, 12) is then skipped because 9 is already recorded as collapsed.
        for (int i = 0; i < points.Length - 1; i++) for (int j = i + 1; j < points.Length; j++)
            {
                collapsePoint_completely(points[i], points[j], ref deletedGeometry, ref modifiedGeometry);
            }

        // Curves are compared only after points because two curves merge only when their end
        // points are the same objects. The point pass makes that true by putting the keeper point
        // into every parent curve.
        for (int i = 0; i < curves.Length - 1; i++) for (int j = i + 1; j < curves.Length; j++)
            {
                collapseCurve_completely(curves[i], curves[j], ref deletedGeometry, ref modifiedGeometry);
            }
        // The partial pass covers curves that were not merged themselves but still reference
        // merged points, and swaps those end points for the keepers.
        for (int i = 0; i < curves.Length; i++)
        {
            collapseCurve_partially(curves[i], ref deletedGeometry, ref modifiedGeometry);
        }


        // Surfaces come after curves: surface merging reads shared edges, and the partial pass
        // looks up merged edges and vertices.
        for (int i = 0; i < surfaces.Length - 1; i++) for (int j = i + 1; j < surfaces.Length; j++)
            {
                collapseSurface_completely(surfaces[i], surfaces[j], ref deletedGeometry, ref modifiedGeometry);
            }

        for (int i = 0; i < surfaces.Length; i++)
        {
            collapseSurface_partially(surfaces[i], ref deletedGeometry, ref modifiedGeometry);
        }


        // Solids use the same pattern of complete pass then partial pass. Merging a solid detaches
        // it from its faces but leaves its own parents untouched.
        for (int i = 0; i < solids.Length - 1; i++) for (int j = i + 1; j < solids.Length; j++)
                collapseSolid_completely(solids[i], solids[j], ref deletedGeometry, ref modifiedGeometry);

        for (int i = 0; i < solids.Length; i++)
            collapseSolid_partially(solids[i], ref deletedGeometry, ref modifiedGeometry);




        // Interfaces come last because they link curves or surfaces whose merges must already be
        // recorded.
        for (int i = 0; i < interfaces.Length - 1; i++) for (int j = i + 1; j < interfaces.Length; j++)
                collapseInterface_completely(interfaces[i], interfaces[j], ref deletedGeometry, ref modifiedGeometry);

        for (int i = 0; i < interfaces.Length; i++)
            collapseInterface_partially(interfaces[i], ref deletedGeometry, ref modifiedGeometry);

        // The whole expanded hierarchy is returned, not only the merged entities.
        return geometryCollapse;

    }

    #region InterfaceCollapser

    /// <summary>
    /// Records a one-to-one mapping from the collapsed interface to the keeper, in a single-valued
    /// dictionary rather than the list-valued map the Collapse methods use. It then marks the
    /// keeper's linked geometry and boundary members as modified, along with the parents of the
    /// collapsed interface's geometry.
    /// </summary>
    private static void collapseInterface_Deeply(CcInterface interfaceToKeep, CcInterface interfaceToCollapse, ref Dictionary<CcGeometryBase, CcGeometryBase> deletedGeometry, ref HashSet<CcGeometryBase> modifiedGeometry)
    {
        if (interfaceToKeep == interfaceToCollapse) { return; }
        if (interfaceToCollapse.IsGeometricallySameAs(interfaceToKeep))
        {
            deletedGeometry[interfaceToCollapse] = interfaceToKeep;
            modifiedGeometry.Add(interfaceToKeep.FirstGeometry);
            modifiedGeometry.Add(interfaceToKeep.SecondGeometry);
            if (interfaceToCollapse is CcInterface2d)
            {
                // For a 2d interface, both linked geometries are read as simple curves and their
                // start and end vertices are marked.
                Action<CcSimpleCurve,HashSet<CcGeometryBase>> addVertices = (CcSimpleCurve c, HashSet<CcGeometryBase> modif)=>
                {
                    modif.Add(c.VertexAtStart);
                    modif.Add(c.VertexAtEnd);
                };
                var curve1 = interfaceToKeep.FirstGeometry as CcSimpleCurve;
                var curve2 = interfaceToKeep.SecondGeometry as CcSimpleCurve;
                addVertices(curve1!, modifiedGeometry);
                addVertices(curve2!, modifiedGeometry);
            }
            else
            {
                // For a 3d interface, the outer-boundary edges and vertices of every surface
                // returned by GetAllSurfaces are marked.
                Action<CcSurface, HashSet<CcGeometryBase>> addCurves = (CcSurface s, HashSet<CcGeometryBase> modif)=>
                {
                    foreach(var surface in s.GetAllSurfaces())
                    {
                        foreach(var curve in surface.SurfaceBrep.OuterBoundary.Edges)
                        {
                            modif.Add(curve);
                        }
                        foreach (var vertices in surface.SurfaceBrep.OuterBoundary.Vertices)
                        {
                            modif.Add(vertices);
                        }
                    }
                };
                var surface1 = interfaceToKeep.FirstGeometry as CcSurface;
                var surface2 = interfaceToKeep.FirstGeometry as CcSurface;
                addCurves(surface1!, modifiedGeometry);
                addCurves(surface2!, modifiedGeometry);
            }
            if (!modifiedGeometry.Contains(interfaceToCollapse.FirstGeometry))
            {
                deletedGeometry[interfaceToCollapse.FirstGeometry] = interfaceToKeep.FirstGeometry;
            }
            if (!modifiedGeometry.Contains(interfaceToCollapse.SecondGeometry))
            {
                deletedGeometry[interfaceToCollapse.SecondGeometry] = interfaceToKeep.FirstGeometry;
            }
            deletedGeometry[interfaceToCollapse.SecondGeometry] = interfaceToCollapse.SecondGeometry;
            foreach (var parentFirst in interfaceToCollapse.FirstGeometry.Parents)
            {
                modifiedGeometry.Add(parentFirst);
            }
            foreach (var parentSecond in interfaceToCollapse.SecondGeometry.Parents)
            {
                modifiedGeometry.Add(parentSecond);
            }
        }
    }

    #endregion

    #region Collapsers

    #region SolidCollapser

    private static void collapsSolid(CcSolid solidToKeep, CcSolid solidToCollapse, ref Dictionary<CcGeometryBase, CcGeometryBase> deletedGeometry, ref HashSet<CcGeometryBase> modifiedGeometry)
    {
        if (solidToKeep == solidToCollapse) { return; }
        _ = solidToKeep.IsGeometricallySameAs(solidToCollapse);
    }

    #endregion

    #region DuplicateGeometrySearch

    /// <summary>
    /// Returns false after logging a warning when an entity to collapse matches a keeper that has
    /// an identical twin inside the keep set, because the merge target would then be ambiguous.
    /// Returns true when the keep set has no internal twins or nothing to collapse matches them.
    /// </summary>
    private static bool duplicateGeometrySearch(IEnumerable<CcGeometryBase> entitiesToKeep, IEnumerable<CcGeometryBase> entitiesToCollapse, string entityName)
    {
        var duplicates = new Dictionary<CcGeometryBase, List<CcGeometryBase>>();
        // Works as a visited set: an entity that has already joined a group is never a group head
        // or member again, so each entity belongs to at most one group.
        var duplicatesList = new Dictionary<CcGeometryBase, bool>();

        var keeps = entitiesToKeep.ToArray();
        for(int i = 0; i < keeps.Length; i++)
        {
            var first = keeps[i];
            if (!duplicatesList.ContainsKey(first))
            {
                // Only later entities are compared with the head, so each pair is tested once.
                // Keepers A, B and C that are all identical produce a single group A -> [B, C].
                for(int j = i+1; j< keeps.Length; j++)
                {
                    var second = keeps[j];
                    if (!duplicatesList.ContainsKey(second)){
                        if (first.IsGeometricallySameAs(second)){
                            if (!duplicates.ContainsKey(first))
                            {
                                duplicates[first] = new List<CcGeometryBase>() { second };
                            }
                            else
                            {
                                duplicates[first].Add(second);
                            }
                            duplicatesList[first] = true;
                            duplicatesList[second] = true;
                        }
                    }
                }
            }
        }

        var idDuplicates = new List<Tuple<int, int>>();
        foreach (var entityCollapse in entitiesToCollapse)
        {
            foreach (var duplicate in duplicates)
            {
                // Only group heads are tested. Members are identical to their head, so a match on
                // the head stands for the whole group.
                if (entityCollapse.IsGeometricallySameAs(duplicate.Key))
                {
                    idDuplicates.Add(Tuple.Create(entityCollapse.Id, duplicate.Key.Id));
                }
            }
        }

        if (idDuplicates.Count > 0)
        {
            // Pairs are written as collapseId-headId. For example, "15-3, 15-8" means entity 15
            // matches the groups headed by 3 and 8.
            var bsldisplayText = string.Join(", ", idDuplicates.Select(t => $"{t.Item1}-{t.Item2}"));
            CcMessageLog.AddWarning($"Collapse was not performed because there are duplicate "+entityName+"s ("+ bsldisplayText + ") at this location.");

            return false;
        }
        return true;
    }

    #endregion

    #region PointCollapser

    /// <summary>
    /// Stops before changing anything when the keep set contains identical twins. Otherwise every
    /// point to collapse is tried against every keeper, and collapsePoint_completely ignores pairs
    /// that differ. Returns true even when some pairs were refused.
    /// </summary>
    private static bool collapsePoints(IEnumerable<CcPoint> pointsToKeep, IEnumerable<CcPoint> pointsToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deletedGeometry, ref HashSet<CcGeometryBase> modifiedGeometry)
    {
        //Check for duplicates in keep set
        if (!duplicateGeometrySearch(pointsToKeep, pointsToCollapse, "point")) { return false; }

        //Collapse points
        foreach (var pointToCollapse in pointsToCollapse)
        {
            foreach (var pointToKeep in pointsToKeep)
            {
                collapsePoint_completely(pointToKeep, pointToCollapse, ref deletedGeometry, ref modifiedGeometry);
            }
        }
        return true;
    }

    /// <summary>
    /// Merges pointToCollapse into pointToKeep when they are different objects at the same
    /// geometric location. The merge is refused, with a warning when logging is active, if both
    /// points reach a common 3d interface or a common 2d interface through their curves.
    /// </summary>
    private static void collapsePoint_completely(CcPoint pointToKeep, CcPoint pointToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deletedGeometry, ref HashSet<CcGeometryBase> modifiedGeometry)
    {
        if (pointToKeep != pointToCollapse && pointToCollapse.IsGeometricallySameAs(pointToKeep))
        {

            //Check if collapse is performed in the same interface3d
            var tmpInterface3d = new HashSet<CcInterface3d>();
            var tmpInterface2d = new HashSet<CcInterface3d>();

            // 3d interfaces are found two levels up: from the point to its parent simple curves,
            // then to their surfaces, then to each surface's parent interface.
            foreach (var parentCurve in pointToCollapse.Parents.OfType<CcSimpleCurve>())
            {
                foreach (var parentSurface in parentCurve.Parents.OfType<CcSurface>().Where(s => s.ParentInterface != null))
                {
                    tmpInterface3d.Add(parentSurface.ParentInterface!);
                }
            }
            // tmpInterface2d gathers the same kind of 3d interfaces for the keeper, so the
            // intersection below finds an interface reached from both points.
            foreach (var parentCurve in pointToKeep.Parents.OfType<CcSimpleCurve>())
            {
                foreach (var parentSurface in parentCurve.Parents.OfType<CcSurface>().Where(s => s.ParentInterface != null))
                {
                    tmpInterface2d.Add(parentSurface.ParentInterface!);
                }
            }
            if (tmpInterface3d.Intersect(tmpInterface2d).Count() > 0)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.AddWarning($"Points {pointToKeep.Id}, {pointToCollapse.Id} cannot be collapsed because they are part of the same interface 3d.");
                }
                return;
            }

            //Check if collapse is performed in the same interface2d
            var liinterface2d = new HashSet<CcInterface2d>();
            var liinterface2d2 = new HashSet<CcInterface2d>();
            // The 2d check goes only one level up: the parent interfaces of each point's simple
            // curves.
            foreach (var parentCurve in pointToCollapse.Parents.OfType<CcSimpleCurve>().Where(s => s.ParentInterface != null))
            {
                liinterface2d.Add(parentCurve.ParentInterface);
            }
            foreach (var parentCurve in pointToKeep.Parents.OfType<CcSimpleCurve>().Where(s => s.ParentInterface != null))
            {
                liinterface2d2.Add(parentCurve.ParentInterface);
            }
            if (liinterface2d.Intersect(liinterface2d2).Count() > 0)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.AddWarning($"Points {pointToKeep.Id}, {pointToCollapse.Id} cannot be collapsed because they are part of the same interface 2d.");
                }
                return;
            }

            //Check if the point is already a part of another pair
            if (!isGoingToBeDeleted(pointToKeep, ref deletedGeometry, out CcGeometryBase geometryCollapse))
            {

                //For each collapse, store all the keeps
                if(!deletedGeometry.ContainsKey(pointToKeep))
                {
                    // The guard above skips a keeper that is already recorded as merged into
                    // another point, so a collapsed point never becomes a keeper. The list is
                    // created on first use and the collapsed point is appended.
                    deletedGeometry[pointToKeep] = new List<CcGeometryBase>();
                }
                deletedGeometry[pointToKeep].Add(pointToCollapse);

                //Go through all parents
                var tmpParents = pointToCollapse.Parents.ToArray();
                // Parents are copied to an array so the loop walks a fixed snapshot while the
                // calls below change curve end points. Every parent is iterated as a CcCurve.
                foreach (CcCurve parent in tmpParents)
                {
                    //Notify that the parent is going to be modified
                    RaiseGeometryIsGoingToBeModified(parent, pointToKeep);

                    //Replace start point
                    if (parent.VertexAtStart.Id == pointToCollapse.Id)
                    {
                        RaiseGeometryIsGoingToBeModified(parent.VertexAtStart);

                        // Matching is by Id, and both checks run, so a closed curve that starts
                        // and ends at the collapsed point has both ends replaced. The second
                        // argument is true unless the parent is a compound curve.
                        parent.ReplaceStartPoint(pointToKeep, parent is not CcCompoundCurve);
                        modifiedGeometry.Add(pointToKeep);
                        modifiedGeometry.Add(parent);
                    }

                    //Replace end point
                    if (parent.VertexAtEnd.Id == pointToCollapse.Id)
                    {

                        RaiseGeometryIsGoingToBeModified(parent.VertexAtEnd);
                        parent.ReplaceEndPoint(pointToKeep, parent is not CcCompoundCurve);
                        modifiedGeometry.Add(pointToKeep);
                        modifiedGeometry.Add(parent);
                    }

                    //Replace the point in surface outer boundaries
                    foreach (var surface in parent.Parents.OfType<CcSurface>())
                    {
                        // The vertex array fixes the positions that id counts. Only the first
                        // matching vertex in each surface is replaced, because of the break.
                        var surfaceVertices = surface.SurfaceBrep.OuterBoundary.Vertices.ToArray();
                        int id = 0;
                        foreach (var vertex in surfaceVertices)
                        {
                            if (vertex == pointToCollapse)
                            {
                                RaiseGeometryIsGoingToBeModified(surface);
                                surface.ReplaceOuterBoundaryVertex(pointToKeep, id);
                                modifiedGeometry.Add(surface);
                                break;
                            }
                            id++;
                        }
                    }
                }
            }
        }
    }


    #endregion

    #region CurveCollapser

    /// <summary>
    /// Unlike collapsePoints, the first refused curve pair ends the whole curve step with false and
    /// skips the partial pass. In the two-set Collapse, this also stops surfaces and solids.
    /// </summary>
    private static bool collapseCurves(IEnumerable<CcCurve> curvesToKeep, IEnumerable<CcCurve> curvesToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deletedGeometry, ref HashSet<CcGeometryBase> modifiedGeometry)
    {
        //Check for duplicates in keep set
        if (!duplicateGeometrySearch(curvesToKeep, curvesToCollapse, "curve")) { return false; }

        //Collapse curves
        foreach(var curveToCollapse in curvesToCollapse)
        {
            foreach(var curveToKeep in curvesToKeep)
            {
                if (!collapseCurve_completely(curveToKeep, curveToCollapse, ref deletedGeometry, ref modifiedGeometry))
                {
                    return false;
                }                
            }
        }
        foreach (var curveToCollapse in curvesToCollapse)
        {
            collapseCurve_partially(curveToCollapse, ref deletedGeometry, ref modifiedGeometry);
        }
        return true;

    }

    /// <summary>
    /// Scans every keeper's list and returns the first keeper whose list holds the entity.
    /// geometryToKeep stays null when none does, and a keeper is reported only if it also appears
    /// in some list. The cost grows with the total number of recorded merges.
    /// </summary>
    private static bool isGoingToBeDeleted(CcGeometryBase geometryToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deletedGeometry, out CcGeometryBase geometryToKeep)
    {
        geometryToKeep = null;
        foreach (var keep in deletedGeometry)
        {
            if (keep.Value.Contains(geometryToCollapse))
            {
                geometryToKeep = keep.Key;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true when the pair merges, when the two curves are the same object, and when they
    /// are not identical. Returns false only when an identical pair is refused.
    /// </summary>
    private static bool collapseCurve_completely(CcCurve curveToKeep, CcCurve curveToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deleted, ref HashSet<CcGeometryBase> modified)
    {
        if (curveToKeep == curveToCollapse) { return true; }

        //Check if the collapse is valid
        if (curveToCollapse.IsGeometricallySameAs(curveToKeep))
        {
            //Check shared end points
            {
                // End points are compared by reference, in either direction: keeper A->B matches a
                // collapsing A->B or B->A. Identical curves whose ends sit at the same positions
                // but are different point objects are refused here.
                if (!((curveToKeep.VertexAtStart == curveToCollapse.VertexAtStart && curveToKeep.VertexAtEnd == curveToCollapse.VertexAtEnd) ||
                    (curveToKeep.VertexAtStart == curveToCollapse.VertexAtEnd && curveToKeep.VertexAtEnd == curveToCollapse.VertexAtStart)))
                {

                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.AddWarning($"Curves {curveToKeep.Id}, {curveToCollapse.Id} cannot be collapsed because they don't have shared end points.");
                    }
                    return false;
                }
            }
            //Check if curve to collapse is part of an interface - if it is then they can't be collapsed
            if (curveToCollapse is CcSimpleCurve && curveToKeep is CcSimpleCurve)
            {
                // The interface checks run only when both curves are simple curves, and only the
                // collapsing curve is checked. A keeper that belongs to an interface can still
                // absorb a free curve.
                CcSimpleCurve? tmpCurveToCollapse = curveToCollapse as CcSimpleCurve;
                if (tmpCurveToCollapse.ParentInterface != null)
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.AddWarning($"Curve {curveToCollapse.Id} cannot be collapsed because it is a part of an interface 2d.");
                    }
                    return false;
                }
                if (tmpCurveToCollapse.Parents.OfType<CcSurface>().Any(s => s.ParentInterface != null))
                {
                    if (CcMessageLog.Active)
                    {
                        CcMessageLog.AddWarning($"Curve {curveToCollapse.Id} cannot be collapsed because it is a part of an interface 3d.");
                    }
                    return false;
                }
            }

            //Tell where the curve is going to be collapsed
            if (!deleted.ContainsKey(curveToKeep))
            {
                deleted[curveToKeep] = new List<CcGeometryBase>();
            }
            deleted[curveToKeep].Add(curveToCollapse);

            //If the curve is to be modified, cancel modification
            if (modified.Contains(curveToCollapse))
            {
                // A curve that disappears is taken out of the modified set, so callers see it only
                // among the deleted entries.
                modified.Remove(curveToCollapse);
            }

            //Remove parent from the end points
            if (!isGoingToBeDeleted(curveToCollapse.VertexAtStart, ref deleted, out CcGeometryBase g))
            {
                // An end point is detached from the disappearing curve only if that point is not
                // itself recorded as merged away.
                RaiseGeometryIsGoingToBeModified(curveToCollapse.VertexAtStart);
                curveToCollapse.VertexAtStart.RemoveParent(curveToCollapse);
                modified.Add(curveToCollapse.VertexAtStart);
            }
            if (!isGoingToBeDeleted(curveToCollapse.VertexAtEnd, ref deleted, out g))
            {
                RaiseGeometryIsGoingToBeModified(curveToCollapse.VertexAtEnd);
                curveToCollapse.VertexAtEnd.RemoveParent(curveToCollapse);
                modified.Add(curveToCollapse.VertexAtEnd);
            }

            //Replace parent curve in the surface
            if (curveToCollapse.Parents.Count > 0)
            {
                RaiseGeometryIsGoingToBeModified(curveToKeep, curveToCollapse);
            }

            // Parents are snapshotted and iterated as surfaces. Each edge slot holding the
            // collapsing curve is replaced by the keeper.
            foreach(CcSurface parent in curveToCollapse.Parents.ToArray())
            {
                RaiseGeometryIsGoingToBeModified(parent);
                for (int i = 0; i < parent.SurfaceBrep.OuterBoundary.Edges.Count; i++)
                {
                    if (parent.SurfaceBrep.OuterBoundary.Edges[i] == curveToCollapse)
                    {
                        // Orientation is kept when the starts share an Id or the ends share an Id,
                        // and inverted otherwise. For example, with keeper A->B and collapsing
                        // curve B->A, start Ids B versus A and end Ids A versus B both differ, so
                        // the stored flag is flipped.
                        if (curveToCollapse.VertexAtStart.Id == curveToKeep.VertexAtStart.Id || curveToCollapse.VertexAtEnd.Id == curveToKeep.VertexAtEnd.Id)
                        {
                            parent.ReplaceOuterBoundaryEdge(curveToKeep as CcSimpleCurve, i, parent.SurfaceBrep.OuterBoundary.EdgesOrientations[i]);
                        }
                        else
                        {
                            parent.ReplaceOuterBoundaryEdge(curveToKeep as CcSimpleCurve, i, !parent.SurfaceBrep.OuterBoundary.EdgesOrientations[i]);
                        }
                        modified.Add(parent);
                        modified.Add(parent.SurfaceBrep.OuterBoundary.Edges[i]);
                    }
                }
            }
        }
        return true;

    }

    /// <summary>
    /// Applies only to curves that were not merged. Each end point recorded as merged is replaced
    /// by its keeper, and the curve is listed as modified if either end changed.
    /// </summary>
    private static void collapseCurve_partially(CcCurve curveToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deleted, ref HashSet<CcGeometryBase> modified)
    {
        // Check if curve to collapse has alread been collapsed
        if (!isGoingToBeDeleted(curveToCollapse, ref deleted, out CcGeometryBase g))
        {

            //Collapse points
            bool isCollapsed = false;
            if (isGoingToBeDeleted(curveToCollapse.VertexAtStart, ref deleted, out CcGeometryBase pointKeep))
            {
                RaiseGeometryIsGoingToBeModified(curveToCollapse.VertexAtStart,pointKeep, curveToCollapse);

                curveToCollapse.ReplaceStartPoint(pointKeep as CcPoint,true);
                modified.Add(pointKeep);
                isCollapsed = true;
            }
            if (isGoingToBeDeleted(curveToCollapse.VertexAtEnd, ref deleted, out CcGeometryBase pointKeep2))
            {

                RaiseGeometryIsGoingToBeModified(curveToCollapse.VertexAtEnd, pointKeep2, curveToCollapse);
                curveToCollapse.ReplaceEndPoint(pointKeep2 as CcPoint,true);
                modified.Add(pointKeep2);
                isCollapsed = true;
            }

            if (isCollapsed)
            {
                modified.Add(curveToCollapse);
            }
        }
    }

    #endregion

    #region SurfaceCollapser

    /// <summary>
    /// Like collapseCurves: a duplicate-twin warning or the first refused pair returns false before
    /// the partial pass.
    /// </summary>
    private static bool collapseSurfaces(IEnumerable<CcSurface> surfacesToKeep, IEnumerable<CcSurface> surfacesToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deletedGeometry, ref HashSet<CcGeometryBase> modifiedGeometry)
    {
        //Check for duplicates in keep set
        if (!duplicateGeometrySearch(surfacesToKeep, surfacesToCollapse, "surface")) { return false; }

        //Do the collapsing
        foreach (var surfaceToCollapse in surfacesToCollapse)
        {
            foreach (var surfaceToKeep in surfacesToKeep)
            {
                if (!collapseSurface_completely(surfaceToKeep, surfaceToCollapse, ref deletedGeometry, ref modifiedGeometry))
                {
                    return false;
                }
            }
        }
        foreach (var surfaceToCollapse in surfacesToCollapse)
        {
            collapseSurface_partially(surfaceToCollapse, ref deletedGeometry, ref modifiedGeometry);
        }
        return true;
    }

    /// <summary>
    /// Refused only when the collapsing surface belongs to a 3d interface. The curve pass must have
    /// run first so both surfaces share edge objects, which the solid rewiring below relies on.
    /// </summary>
    private static bool collapseSurface_completely(CcSurface surfaceToKeep, CcSurface surfaceToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deleted, ref HashSet<CcGeometryBase> modified)
    {
        if (surfaceToKeep == surfaceToCollapse)
        {
            return true;
        }
        if (surfaceToCollapse.IsGeometricallySameAs(surfaceToKeep))
        {
            //Check if surface to collapse is part of interface3d - if it is then they can't be collapsed
            if (surfaceToCollapse.ParentInterface != null)
            {
                if (CcMessageLog.Active)
                {
                    CcMessageLog.AddWarning($"Surface {surfaceToCollapse.Id} cannot be collapsed because it is a part of an interface 3d.");
                }
                return false;
            }

            //Tell where the surface is going to be collapsed
            if (!deleted.ContainsKey(surfaceToKeep))
            {
                deleted[surfaceToKeep] = new List<CcGeometryBase>();
            }
            deleted[surfaceToKeep].Add(surfaceToCollapse);

            //If the surface is to be modified, cancel modification
            if (modified.Contains(surfaceToCollapse))
            {
                modified.Remove(surfaceToCollapse);
            }

            //Remove parent from the edges
            foreach (var surface in surfaceToCollapse.GetAllSurfaces())
            {
                // Each surface from the collapsing surface's GetAllSurfaces removes itself as a
                // parent of its outer edges, except for edges that are themselves recorded as
                // merged.
                foreach (var edge in surface.SurfaceBrep.OuterBoundary.Edges)
                {
                    if (!isGoingToBeDeleted(edge, ref deleted, out CcGeometryBase g))
                    {
                        RaiseGeometryIsGoingToBeModified(edge);
                        edge.RemoveParent(surface);
                        modified.Add(edge);
                    }
                }
            }

            //Replace parent surface in the solid
            foreach (CcSolid parent in surfaceToCollapse.Parents.ToArray())
            {
                // The face orientation is decided by one shared edge: the collapsing boundary's
                // first edge is looked up in the keeper's boundary. If it is found at index 2 and
                // both edge flags are true, the face flag is kept; if the flags are true and
                // false, it is inverted.
                var keepBoundary = surfaceToKeep.SurfaceBrep.OuterBoundary;
                var collapseBoundary = surfaceToCollapse.SurfaceBrep.OuterBoundary;
                var edge = keepBoundary.Edges.FirstOrDefault(e => e == collapseBoundary.Edges[0]);
                var index = keepBoundary.Edges.IndexOf(edge!);
                // When that edge is not in the keeper's boundary, index is -1 and the solid keeps
                // referencing the collapsing surface.
                if (index >= 0)
                {
                    RaiseGeometryIsGoingToBeModified(surfaceToCollapse, surfaceToKeep, parent);

                    var indexF = parent.SolidBrep.OuterBoundary.Faces.IndexOf(surfaceToCollapse);
                    if (keepBoundary.EdgesOrientations[index] == collapseBoundary.EdgesOrientations[0])
                    {
                        parent.ReplaceOuterBoundaryFace(surfaceToKeep, indexF, parent.SolidBrep.OuterBoundary.FacesOrientations[indexF]);
                    }
                    else
                    {
                        parent.ReplaceOuterBoundaryFace(surfaceToKeep, indexF, !parent.SolidBrep.OuterBoundary.FacesOrientations[indexF]);
                    }
                    modified.Add(parent);
                    modified.Add(parent.SolidBrep.OuterBoundary.Faces[indexF]);
                }

            }
        }

        return true;
    }

    /// <summary>
    /// Surviving surfaces swap merged edges and vertices for their keepers. An edge keeps its
    /// orientation when the old and new edges start at the same vertex Id, and is flipped
    /// otherwise; for example, an old edge C-&gt;D replaced by a keeper D-&gt;C flips the flag.
    /// </summary>
    private static void collapseSurface_partially(CcSurface surfaceToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deleted, ref HashSet<CcGeometryBase> modified)
    {
        // Check if surface to collapse has alread been collapsed
        if (!isGoingToBeDeleted(surfaceToCollapse, ref deleted, out CcGeometryBase g))
        {
            foreach (var surface in surfaceToCollapse.GetAllSurfaces())
            {
                //Collapse curves
                bool isCollapsed = false;
                for (int i = 0; i < surface.SurfaceBrep.OuterBoundary.Edges.Count; i++)
                {
                    var edge = surface.SurfaceBrep.OuterBoundary.Edges[i];
                    if (isGoingToBeDeleted(edge, ref deleted, out CcGeometryBase edgeKeep))
                    {
                        RaiseGeometryIsGoingToBeModified(edge, edgeKeep, surface);
                        
                        if (edge.VertexAtStart.Id == (edgeKeep as CcCurve)!.VertexAtStart.Id)
                        {
                            surface.ReplaceOuterBoundaryEdge(edgeKeep as CcSimpleCurve, i, surface.SurfaceBrep.OuterBoundary.EdgesOrientations[i]);

                        }
                        else
                        {
                            surface.ReplaceOuterBoundaryEdge(edgeKeep as CcSimpleCurve, i, !surface.SurfaceBrep.OuterBoundary.EdgesOrientations[i]);
                        }
                        modified.Add(edgeKeep);
                        isCollapsed = true;
                    }
                }

                //Collapse points
                for (int i = 0; i < surface.SurfaceBrep.OuterBoundary.Vertices.Count; i++)
                {
                    if (isGoingToBeDeleted(surface.SurfaceBrep.OuterBoundary.Vertices[i], ref deleted, out CcGeometryBase pointKeep))
                    {
                        RaiseGeometryIsGoingToBeModified(surface);
                        surface.ReplaceOuterBoundaryVertex(pointKeep as CcPoint, i);
                        modified.Add(pointKeep);
                        isCollapsed = true;
                    }
                }

                if (isCollapsed)
                {
                    modified.Add(surface);
                }
            }
        }
    }

    #endregion

    #region SolidCollapser

    /// <summary>
    /// There is no duplicate search and no early exit: every pair is tried, and the partial pass
    /// always runs.
    /// </summary>
    private static void collapseSolids(IEnumerable<CcSolid> solidsToKeep, IEnumerable<CcSolid> solidsToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deleted, ref HashSet<CcGeometryBase> modified)
    {
        //Do the collapsing
        foreach (var solidToCollapse in solidsToCollapse)
        {
            foreach (var solidToKeep in solidsToKeep)
            {
                collapseSolid_completely(solidToKeep, solidToCollapse, ref deleted, ref modified);
            }
        }
        foreach (var solidToCollapse in solidsToCollapse)
        {
            collapseSolid_partially(solidToCollapse, ref deleted, ref modified);
        }
    }

    /// <summary>
    /// Records the merge and drops the solid from the modified set. The solid, and each solid from
    /// its GetAllSolids, is then removed as a parent of its outer faces, except faces recorded as
    /// merged.
    /// </summary>
    private static void collapseSolid_completely(CcSolid solidToKeep, CcSolid solidToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deletedGeometry, ref HashSet<CcGeometryBase> modifiedGeometry)
    {
        if (solidToKeep == solidToCollapse)
        {
            return;
        }

        if (solidToCollapse.IsGeometricallySameAs(solidToKeep))
        {
            //Tell where the solid is going to be collapsed
            if (!deletedGeometry.ContainsKey(solidToKeep))
            {
                deletedGeometry[solidToKeep] = new List<CcGeometryBase>();
            }
            deletedGeometry[solidToKeep].Add(solidToCollapse);

            //If the solid is to be modified, cancel modification
            if (modifiedGeometry.Contains(solidToCollapse))
            {
                modifiedGeometry.Remove(solidToCollapse);
            }

            //Remove parent from the faces
            foreach (var solid in solidToCollapse.GetAllSolids())
            {
                foreach (var face in solid.SolidBrep.OuterBoundary.Faces)
                {
                    if (!isGoingToBeDeleted(face, ref deletedGeometry, out CcGeometryBase g))
                    {
                        RaiseGeometryIsGoingToBeModified(face);
                        face.RemoveParent(solid);
                        modifiedGeometry.Add(face);
                    }
                }
            }
            return;
        }
    }

    /// <summary>
    /// Surviving solids swap merged faces for their keepers and keep each face's orientation flag
    /// unchanged.
    /// </summary>
    private static void collapseSolid_partially(CcSolid solidToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deletedGeometry, ref HashSet<CcGeometryBase> modifiedGeometry)
    {
        // Check if solid to collapse has alread been collapsed
        if (!isGoingToBeDeleted(solidToCollapse, ref deletedGeometry, out CcGeometryBase g))
        {
            foreach (var solid in solidToCollapse.GetAllSolids())
            {
                //Collapse faces
                bool isCollapsed = false;
                for (int i = 0; i < solid.SolidBrep.OuterBoundary.Faces.Count; i++)
                {
                    var face = solid.SolidBrep.OuterBoundary.Faces[i];
                    if (isGoingToBeDeleted(face, ref deletedGeometry, out CcGeometryBase faceKeep))
                    {
                        RaiseGeometryIsGoingToBeModified(face, faceKeep, solid);
                        solid.ReplaceOuterBoundaryFace(faceKeep as CcSurface, i, solid.SolidBrep.OuterBoundary.FacesOrientations[i]);
                        modifiedGeometry.Add(faceKeep);
                        isCollapsed = true;
                    }
                }

                if (isCollapsed)
                {
                    modifiedGeometry.Add(solid);
                }
            }
        }
    }

    #endregion

    #region InterfaceCollapsers

    /// <summary>
    /// Same shape as collapseSolids: every pair is tried, then every interface to collapse gets the
    /// partial pass.
    /// </summary>
    private static void collapseInterfaces(IEnumerable<CcInterface> interfacesToKeep, IEnumerable<CcInterface> interfacesToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deleted, ref HashSet<CcGeometryBase> modified)
    {
        //Do the collapsing
        foreach (var interfaceToCollapse in interfacesToCollapse)
        {
            foreach (var interfaceToKeep in interfacesToKeep)
            {
                collapseInterface_completely(interfaceToKeep, interfaceToCollapse, ref deleted, ref modified);
            }
        }
        foreach (var interfaceToCollapse in interfacesToCollapse)
        {
            collapseInterface_partially(interfaceToCollapse, ref deleted, ref modified);
        }
    }

    /// <summary>
    /// For an interface that was not merged, each linked geometry recorded as merged is redirected
    /// to its keeper.
    /// </summary>
    private static void collapseInterface_partially(CcInterface interfaceToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deleted, ref HashSet<CcGeometryBase> modified)
    {

        // Check if interface to collapse has alread been collapsed
        if (!isGoingToBeDeleted(interfaceToCollapse, ref deleted, out CcGeometryBase g))
        {

            //Collapse geometry
            bool isCollapsed = false;
            if (isGoingToBeDeleted(interfaceToCollapse.FirstGeometry, ref deleted, out CcGeometryBase geometryKeep))
            {
                
                RaiseGeometryIsGoingToBeModified(interfaceToCollapse.FirstGeometry, geometryKeep, interfaceToCollapse);


                interfaceToCollapse.ReplaceFirstGeometry(geometryKeep);
                modified.Add(geometryKeep);
                isCollapsed = true;
            }
            if (isGoingToBeDeleted(interfaceToCollapse.SecondGeometry, ref deleted, out CcGeometryBase geometryKeep2))
            {

                RaiseGeometryIsGoingToBeModified(interfaceToCollapse.SecondGeometry, geometryKeep2, interfaceToCollapse);

                interfaceToCollapse.ReplaceSecondGeometry(geometryKeep2);
                modified.Add(geometryKeep2);
                isCollapsed = true;
            }

            if (isCollapsed)
            {
                modified.Add(interfaceToCollapse);
            }
        }
    }

    /// <summary>
    /// Records an identical interface under its keeper and marks the keeper's two geometries as
    /// modified unless they are themselves recorded as merged. No references are rewired in this
    /// method.
    /// </summary>
    private static void collapseInterface_completely(CcInterface interfaceToKeep, CcInterface interfaceToCollapse, ref Dictionary<CcGeometryBase, List<CcGeometryBase>> deleted, ref HashSet<CcGeometryBase> modified)
    {
        if (interfaceToKeep == interfaceToCollapse && !deleted.ContainsKey(interfaceToKeep)) { return; }
        if (interfaceToCollapse.IsGeometricallySameAs(interfaceToKeep))
        {

            //Tell where the interfaces are going to be collapsed
            if (!deleted.ContainsKey(interfaceToKeep))
            {
                deleted[interfaceToKeep] = new List<CcGeometryBase>();
            }
            deleted[interfaceToKeep].Add(interfaceToCollapse);

            // Modified Geometry
            if (!isGoingToBeDeleted(interfaceToKeep.FirstGeometry, ref deleted, out CcGeometryBase g))
            {
                modified.Add(interfaceToKeep.FirstGeometry);
            }
            if (!isGoingToBeDeleted(interfaceToKeep.SecondGeometry, ref deleted, out g))
            {
                modified.Add(interfaceToKeep.SecondGeometry);
            }


        }
    }

    #endregion

    #endregion

    /// <summary>
    /// Collapses the changed geometry onto the geometrically identical unchanged geometry.
    /// </summary>
    /// <param name="unchangedGeometry">The geometry to keep.</param>
    /// <param name="changedGeometry">The geometry to collapse.</param>
    /// <param name="deleted">The kept geometry mapped to the geometry collapsed into it.</param>
    /// <param name="modified">The modified geometry.</param>
    public static void Collapse(IEnumerable<CcGeometryBase> unchangedGeometry, IEnumerable<CcGeometryBase> changedGeometry, out Dictionary<CcGeometryBase, List<CcGeometryBase>> deleted, out HashSet<CcGeometryBase> modified)
    {
        deleted = new Dictionary<CcGeometryBase, List<CcGeometryBase>>();
        modified = new HashSet<CcGeometryBase>();

        //Find all geo hierarchies
        GetCompleteHiearchy(unchangedGeometry, CcBoundaryType.All, out List<CcGeometryBase> keepGeometry);
        GetCompleteHiearchy(changedGeometry, CcBoundaryType.All, out List<CcGeometryBase> collapseGeometry);
        // Anything reachable from the changed input is removed from the keeper candidates, so a
        // changed entity is never chosen as keeper even when the two inputs overlap.
        var completeCollapsedSet = new HashSet<CcGeometryBase>(collapseGeometry);

        // Fast mode with all flags is enabled for the duration of the merge and disabled after the
        // interface step.
        CcGlobals.EnableFastMode(CcFastMode.All);

        //Collapse points, curves, surfaces and solids as long as no duplicates are found
        if (collapsePoints(keepGeometry.OfType<CcPoint>().Where(p => p.Brep.IsCollapsible && !completeCollapsedSet.Contains(p)), collapseGeometry.OfType<CcPoint>().Where(c => c.Brep.IsCollapsible), ref deleted, ref modified))
        {
            // Each level runs only when the one before returned true. A duplicate-twin warning or
            // a refused curve or surface stops the higher levels, but the interface step below
            // still runs.
            if (collapseCurves(keepGeometry.OfType<CcCurve>().Where(p => p.Brep.IsCollapsible && !completeCollapsedSet.Contains(p)), collapseGeometry.OfType<CcCurve>().Where(c => c.Brep.IsCollapsible), ref deleted, ref modified))
            {
                if (collapseSurfaces(keepGeometry.OfType<CcSurface>().Where(p => p.Brep.IsCollapsible && !completeCollapsedSet.Contains(p)), collapseGeometry.OfType<CcSurface>().Where(c => c.Brep.IsCollapsible), ref deleted, ref modified))
                {
                    collapseSolids(keepGeometry.OfType<CcSolid>().Where(p => p.Brep.IsCollapsible && !completeCollapsedSet.Contains(p)), collapseGeometry.OfType<CcSolid>().Where(c => c.Brep.IsCollapsible), ref deleted, ref modified);
                }
            }
        }

        //Collapse interfaces
        collapseInterfaces(keepGeometry.OfType<CcInterface>().Where(p => p.Brep.IsCollapsible && !completeCollapsedSet.Contains(p)), collapseGeometry.OfType<CcInterface>().Where(c => c.Brep.IsCollapsible), ref deleted, ref modified);

        CcGlobals.DisableFastMode();
    }

    #endregion

    /// <summary>
    /// Gets the complete hierarchy of geometry boundaries, including all underlying boundaries.
    /// </summary>
    /// <param name="geometry">The list of geometry.</param>
    /// <param name="boundaryType">The boundaries to include.</param>
    /// <param name="completeHiearchy">The complete geometry hierarchy.</param>
    public static void GetCompleteHiearchy(IEnumerable<CcGeometryBase> geometry, CcBoundaryType boundaryType, out List<CcGeometryBase> completeHiearchy)
    {
        // The result is ordered by dimension: vertices, curves, surfaces, solids, then interfaces.
        // Distinct keeps first occurrences, so that order survives deduplication.
        completeHiearchy = new List<CcGeometryBase>();

        GetAllVertices(geometry, boundaryType, out List<CcPoint> vertices);
        completeHiearchy.AddRange(vertices);

        GetAllCurves(geometry, boundaryType, out List<CcCurve> curves);
        completeHiearchy.AddRange(curves);

        GetAllSurfaces(geometry, boundaryType, out List<CcSurface> surfaces);
        completeHiearchy.AddRange(surfaces);

        GetAllSolids(geometry, boundaryType, out List<CcSolid> solids);
        completeHiearchy.AddRange(solids);

        // Interfaces are included only when passed in directly; interfaces linked to the entities
        // found are not searched.
        completeHiearchy.AddRange(geometry.OfType<CcInterface>());

        completeHiearchy = completeHiearchy.Distinct().ToList();
    }

    /// <summary>
    /// Gets all vertices of the complete hierarchy of geometry boundaries.
    /// </summary>
    /// <param name="geometry">The list of geometry.</param>
    /// <param name="boundaryType">The boundaries to include.</param>
    /// <param name="allVertices">All vertices found.</param>
    public static void GetAllVertices(IEnumerable<CcGeometryBase> geometry, CcBoundaryType boundaryType, out List<CcPoint> allVertices)
    {
        // The set starts with the points passed in directly. The HashSet drops points reached
        // several times, such as a corner shared by three edges.
        var vertices = geometry.OfType<CcPoint>().Count() > 0 ? new HashSet<CcPoint>(geometry.OfType<CcPoint>()) : new HashSet<CcPoint>();
        foreach (var curve in geometry.OfType<CcCurve>())
        {
            // Curve points come from GetAllPoints without the boundary filter, unlike the surface
            // and solid points below.
            foreach (var vertex in curve.CurveBrep.GetAllPoints())
            {
                _ = vertices.Add(vertex);
            }
        }
        foreach (var surface in geometry.OfType<CcSurface>())
        {
            foreach (var vertex in surface.SurfaceBrep.GetAllPoints(boundaryType))
            {
                _ = vertices.Add(vertex);
            }
        }
        foreach (var solid in geometry.OfType<CcSolid>())
        {
            foreach (var vertex in solid.SolidBrep.GetAllPoints(boundaryType))
            {
                _ = vertices.Add(vertex);
            }
        }
        foreach (var inter2d in geometry.OfType<CcInterface2d>())
        {
            // For each 2d interface, both linked geometries are read as curves and contribute
            // their points.
            foreach (var curve in new CcCurve[] { inter2d.FirstGeometry as CcCurve, inter2d.SecondGeometry as CcCurve })
            {
                foreach (var vertex in curve.CurveBrep.GetAllPoints())
                {
                    _ = vertices.Add(vertex);
                }
            }
        }
        foreach (var inter3d in geometry.OfType<CcInterface3d>())
        {
            foreach (var surface in new CcSurface[] { inter3d.FirstGeometry as CcSurface, inter3d.SecondGeometry as CcSurface })
            {
                foreach (var vertex in surface.SurfaceBrep.GetAllPoints(boundaryType))
                {
                    _ = vertices.Add(vertex);
                }
            }
        }
        allVertices = vertices.ToList();
    }

    /// <summary>
    /// Gets all curves of the complete hierarchy of geometry boundaries.
    /// </summary>
    /// <param name="geometry">The list of geometry.</param>
    /// <param name="boundaryType">The boundaries to include.</param>
    /// <param name="allCurves">All curves found.</param>
    public static void GetAllCurves(IEnumerable<CcGeometryBase> geometry, CcBoundaryType boundaryType, out List<CcCurve> allCurves)
    {
        // The set starts with curves passed in directly, then adds boundary curves of surfaces,
        // solids and interface geometries.
        var curves = geometry.OfType<CcCurve>().Count() > 0 ? new HashSet<CcCurve>(geometry.OfType<CcCurve>()) : new HashSet<CcCurve>();
        foreach (var surface in geometry.OfType<CcSurface>())
        {
            foreach (var curve in surface.SurfaceBrep.GetAllCurves(boundaryType))
            {
                _ = curves.Add(curve);
            }
        }
        foreach (var solid in geometry.OfType<CcSolid>())
        {
            foreach (var curve in solid.SolidBrep.GetAllCurves(boundaryType))
            {
                _ = curves.Add(curve);
            }
        }
        foreach (var inter2d in geometry.OfType<CcInterface2d>())
        {
            // A 2d interface contributes its two curves themselves rather than their sub-curves.
            _ = curves.Add(inter2d.FirstGeometry as CcCurve);
            _ = curves.Add(inter2d.SecondGeometry as CcCurve);
        }
        foreach (var inter3d in geometry.OfType<CcInterface3d>())
        {
            foreach (var surface in new CcSurface[] { inter3d.FirstGeometry as CcSurface, inter3d.SecondGeometry as CcSurface })
            {
                foreach (var curve in surface.SurfaceBrep.GetAllCurves(boundaryType))
                {
                    _ = curves.Add(curve);
                }
            }
        }
        allCurves = curves.ToList();
    }

    /// <summary>
    /// Gets all surfaces of the complete hierarchy of geometry boundaries.
    /// </summary>
    /// <param name="geometry">The list of geometry.</param>
    /// <param name="boundaryType">The boundaries to include.</param>
    /// <param name="allSurfaces">All surfaces found.</param>
    public static void GetAllSurfaces(IEnumerable<CcGeometryBase> geometry, CcBoundaryType boundaryType, out List<CcSurface> allSurfaces)
    {
        var surfaces = geometry.OfType<CcSurface>().Count() > 0 ? new HashSet<CcSurface>(geometry.OfType<CcSurface>()) : new HashSet<CcSurface>();

        if (boundaryType.HasFlag(CcBoundaryType.Holes))
        {
            // Holes are expanded only for surfaces passed in directly, and only one level deep.
            // The array copy is needed because adding to the HashSet while enumerating it would
            // throw.
            foreach (var surf in surfaces.ToArray())
            {
                if (surf.HasHoleSurfaces)
                {
                    foreach (var holeSurf in surf.HoleSurfaces!)
                    {
                        surfaces.Add(holeSurf);
                    }
                }
            }
        }

        foreach (var solid in geometry.OfType<CcSolid>())
        {
            foreach (var surface in solid.SolidBrep.GetAllSurfaces(boundaryType))
            {
                _ = surfaces.Add(surface);
            }
        }
        foreach (var inter3d in geometry.OfType<CcInterface3d>())
        {
            // Surfaces of 3d interfaces are added after the hole step, so their hole surfaces are
            // not expanded here.
            _ = surfaces.Add(inter3d.FirstGeometry as CcSurface);
            _ = surfaces.Add(inter3d.SecondGeometry as CcSurface);
        }
        allSurfaces = surfaces.ToList();
    }

    /// <summary>
    /// Gets all solids of the complete hierarchy of geometry boundaries.
    /// </summary>
    /// <param name="geometry">The list of geometry.</param>
    /// <param name="boundaryType">The boundaries to include.</param>
    /// <param name="allSolids">All solids found.</param>
    public static void GetAllSolids(IEnumerable<CcGeometryBase> geometry, CcBoundaryType boundaryType, out List<CcSolid> allSolids)
    {
        var solids = geometry.OfType<CcSolid>().Count() > 0 ? new HashSet<CcSolid>(geometry.OfType<CcSolid>()) : new HashSet<CcSolid>();
        // Hole solids are added only for solids passed in directly, one level deep. Solids owning
        // the given surfaces are not looked up.
        if (boundaryType.HasFlag(CcBoundaryType.Holes))
        {
            foreach (var solid in geometry.OfType<CcSolid>())
            {
                if (solid.HasHoleSolids)
                {
                    foreach (var hsolid in solid.HoleSolids!)
                    {
                        solids.Add(hsolid);
                    }
                }
            }
        }
        allSolids = solids.ToList();
    }
}
