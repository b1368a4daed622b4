/*
 * Converts library-side geometry into model entities held by the DataCenter store and keeps the
 * two sides linked. An object whose Id is negative is not yet in the store: it gets a new entity,
 * which is added and whose Id is written back. Convert(dictionary) works on the new geometry by
 * kind (points, curves, surfaces, solids, 2D interfaces, 3D interfaces) and first brings in each
 * item's boundary points and curves through the brep overloads. The separation and collapsing
 * entry points pair this with deletion and link reloading, and ReplaceOriginWithNewGeometry then
 * swaps old entities for new ones in a group.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel;

/// <summary>
/// Stateless helper, but it reads and changes shared state: the DataCenter.Instance collections and
/// ActiveState.Layer.
/// </summary>
public static class BrepConverter
{


    /// <summary>
    /// Each key of newGeometry is a source object and each value is the geometry that replaced it.
    /// Layers are taken from the key, and store entries are created for the value.
    /// </summary>
    public static void ConvertAfterSeparation(Dictionary<CcGeometryBase, CcGeometryBase> newGeometry, IEnumerable<CcGeometryBase> modifiedGeometry,
        bool respectLayers, CommandStamp? stamp = null, bool addHighestToDataCenter = false)
    {
        // The Boolean result is dropped here, so a failed conversion still goes on to
        // synchronisation.
        Convert(newGeometry, respectLayers, stamp: stamp, addHighestToDataCenter: addHighestToDataCenter);

        // Modified objects already exist in the store, so they only get their links reloaded. This
        // runs after conversion so that links to the new entities can be found.
        SynchronizeWithCcGeometry(modifiedGeometry, stamp);
    }

    /// <summary>
    /// Collapsing removes entities instead of creating them, so there is no conversion step.
    /// </summary>
    public static void ConvertAfterCollapsing(IEnumerable<CcGeometryBase> deletedGeometry, IEnumerable<CcGeometryBase> modifiedGeometry,
        CommandStamp? stamp = null)
    {
        // Deletion comes before link reloading so that the modified objects do not reload links to
        // entities that are about to be removed.
        DeleteGeometry(deletedGeometry, stamp);

        SynchronizeWithCcGeometry(modifiedGeometry, stamp);
    }

    /// <summary>
    /// Makes the source geometry's layer the active one, so entities created next are placed on it.
    /// </summary>
    private static void setLayer(CcGeometryBase geometry)
    {

        // A LayerId of 0 or less, or one missing from Layers, falls through to the entity lookup.
        // If that lookup also fails, ActiveState.Layer keeps its previous value, which may be the
        // layer set for the previous item.
        if (geometry.LayerId > 0 && DataCenter.Instance.Layers.TryGetValue(geometry.LayerId, out var layer))
        {
            ActiveState.Layer = layer;
        }
        else
        {
            // Uses the layer of the model entity that already represents this geometry.
            GmObject obj;
            if (DataCenter.Instance.TryFindGmEntity(geometry, out obj))
            {
                ActiveState.Layer = obj.Layer;
            }
        }


    }

    /// <summary>
    /// Returns false at the first creation or Add that fails, and entities registered before that
    /// point remain in the store. The kinds run in dependency order: a curve needs its end points,
    /// a surface needs its curves, and a solid needs its surfaces. Within each kind, the brep parts
    /// are converted whether or not addHighestToDataCenter is set, but the top-level object is
    /// added only when it is set.
    /// </summary>
    public static bool Convert(Dictionary<CcGeometryBase, CcGeometryBase> geometry, bool respectLayers,
      CommandStamp? stamp = null, bool addHighestToDataCenter = false)
    {
        // The active layer is saved because setLayer changes it for each item. It is put back only
        // on the path that returns true.
        var oldLayer = ActiveState.Layer;

        // Free-standing points are added only when top-level objects are requested, because every
        // other kind brings in its own vertices through its brep.
        if (addHighestToDataCenter)
        {
            var addedPoints = geometry.Where(v => v.Value is CcPoint);
            foreach (var item in addedPoints)
            {
                if (respectLayers) setLayer(item.Key);

                var ccPoint = item.Value as CcPoint;
                // A point that already has a store Id is skipped. Duplicates in the dictionary
                // values are therefore added only once.
                if (ccPoint.Id < 0)
                {
                    //not found(not added)
                    var newPoint = new GmPoint(ccPoint);
                    // A return value of 0 from Add is treated as failure.
                    if (DataCenter.Instance.GmPoints.Add(newPoint, commandStamp: stamp) == 0)
                        return false;

                    ccPoint.Id = newPoint.Id;
                }
            }
        }

        // Curves: the end vertices are registered first, then the curve entity if it is requested.
        var addedCurves = geometry.Where(v => v.Value is CcCurve);
        foreach (var item in addedCurves)
        {
            if (respectLayers) setLayer(item.Key);

            var ccBrep2d = (item.Value as CcCurve);

            // Converting the curve's brep registers its start and end vertices, which must exist
            // before the curve entity is created.
            if (!Convert(ccBrep2d.CurveBrep, stamp))
            {
                return false;
            }

            if (addHighestToDataCenter)
            {
                // Any curve that is not a CcSimpleCurve goes down the compound branch through an
                // 'as CcCompoundCurve' cast.
                if (ccBrep2d.Id < 0)
                {
                    //not found(not added)
                    GmCurve newCurve;
                    if (ccBrep2d is CcSimpleCurve)
                    {
                        newCurve = GmSimpleCurve.Create(ccBrep2d as CcSimpleCurve, stamp: stamp);
                    }
                    else
                    {
                        newCurve = GmCompoundCurve.Create(ccBrep2d as CcCompoundCurve, stamp: stamp);
                    }

                    // A null from Create means failure. It is checked before Add, so nothing is
                    // stored for this curve.
                    if (newCurve == null) return false;

                    DataCenter.Instance.GmCurves.Add(newCurve, commandStamp: stamp);
                    ccBrep2d.Id = newCurve.Id;
                }
            };
        }

        // Surfaces: the brep's points and curves come first, then the background surface, the
        // surface itself and its holes.
        var addedSurfaces = geometry.Where(v => v.Value is CcSurface);
        foreach (var item in addedSurfaces)
        {
            if (respectLayers) setLayer(item.Key);

            var ccSurface = (item.Value as CcSurface);

            // The brep supplies the trim curves and points that GmSurface.Create and the later
            // link loading look up by Id.
            if (!Convert(ccSurface.SurfaceBrep, stamp)) return false;

            if (addHighestToDataCenter)
            {
                if (ccSurface.Id < 0)
                {
                    List<GmSurface> newGmSurfaces = new List<GmSurface>();
                    // A trim surface's background surface must be in the store before the trimmed
                    // surface is created, so it is registered first.
                    if (ccSurface is CcTrimSurface && ((ccSurface as CcTrimSurface).BackgroundSurface.Id) < 0)
                    {
                        //add the background surface instance

                        var bkSurface = GmSurface.Create((ccSurface as CcTrimSurface).BackgroundSurface, stamp: stamp);
                        // Failure to create the background ends the whole conversion before the
                        // trimmed surface is attempted.
                        if (bkSurface != null)
                        {
                            DataCenter.Instance.GmSurfaces.Add(bkSurface, commandStamp: stamp);
                            newGmSurfaces.Add(bkSurface);
                        }
                        else
                            //The background surface failed.
                            return false;
                    }

                    GmSurface newSurface;
                    // Id is checked a second time after the background step. If it is no longer
                    // negative, the stored surface is fetched by Id instead, so holes can still be
                    // attached to it.
                    if (ccSurface.Id < 0)
                    {
                        newSurface = GmSurface.Create(ccSurface, stamp: stamp);
                        if (newSurface == null)
                            //Failed.
                            return false;
                        newGmSurfaces.Add(newSurface);
                        DataCenter.Instance.GmSurfaces.Add(newSurface, commandStamp: stamp);
                    }
                    else
                    {
                        //Maybe because background.
                        newSurface = DataCenter.Instance.GmSurfaces[ccSurface.Id];
                    }

                    //Add a hole to the surface.
                    if (ccSurface.HasHoleSurfaces)
                    {
                        // Only holes without a store Id are created. Existing holes are left as
                        // they are and are not attached again.
                        foreach (var holeSurface in ccSurface.HoleSurfaces.Where(h => h.Id < 0))
                        {
                            var hSurface = GmSurface.Create(holeSurface, stamp: stamp);
                            if (hSurface == null)
                            {
                                //error
                                return false;
                            }

                            DataCenter.Instance.GmSurfaces.Add(hSurface, commandStamp: stamp);
                            holeSurface.Id = hSurface.Id;

                            // The hole is attached only after it has been added to the store and
                            // its Id written back.
                            newSurface.AddHoleSurface(hSurface, false);
                            newGmSurfaces.Add(hSurface);
                        }
                    }

                    // Links are loaded only after every new surface is in the store, so that
                    // background, surface and holes can resolve one another. A surface fetched
                    // from the store rather than created is not in this list and keeps its
                    // existing links.
                    foreach (var newGmSurface in newGmSurfaces)
                    {
                        newGmSurface.LoadLinksFromCcGeometry(null, true);
                    }
                }
            }
        };

        // Solids: the brep's points, curves and surfaces first, then the solid and any of its
        // holes that are new.
        var addedSolids = geometry.Where(v => v.Value is CcSolid);
        foreach (var item in addedSolids)
        {
            if (respectLayers) setLayer(item.Key);

            var ccSolid = (item.Value as CcSolid);

            // This converts the solid's whole boundary (points, then curves, then surfaces) before
            // GmSolid.Create reads it.
            if (!Convert(ccSolid.SolidBrep, stamp)) return false;

            if (addHighestToDataCenter)
            {
                if (ccSolid.Id < 0)
                {
                    //not found(not added)
                    var newSolid = GmSolid.Create(ccSolid, stamp: stamp);
                    if (newSolid == null)
                        return false;

                    DataCenter.Instance.GmSolids.Add(newSolid, commandStamp: stamp);
                    ccSolid.Id = newSolid.Id;

                    // Holes are created after the parent solid has an Id, and each is attached
                    // with AddHoleSolid.
                    if (ccSolid.HasHoleSolids)
                    {
                        foreach (var holeSolid in ccSolid.HoleSolids.Where(h => h.Id < 0))
                        {
                            var hSolid = GmSolid.Create(holeSolid, stamp: stamp);
                            if (hSolid == null)
                            {
                                //error
                                return false;
                            }

                            DataCenter.Instance.GmSolids.Add(hSolid, commandStamp: stamp);
                            holeSolid.Id = hSolid.Id;

                            //Add a hole.
                            newSolid.AddHoleSolid(hSolid, false);
                        }
                    }
                }
            }
        }

        // 2D interfaces join two curves. A new interface gets an entity; otherwise the curve breps
        // of both sides are converted.
        var addedInterface2ds = geometry.Where(v => v.Value is CcInterface2d);
        foreach (var item in addedInterface2ds)
        {
            if (respectLayers) setLayer(item.Key);
            var ccInterface = (item.Value as CcInterface2d);

            // When the interface is created here, the two sides' breps are not converted in this
            // branch.
            if (addHighestToDataCenter && ccInterface.Id < 0)
            {
                //not found(not added)
                var newInterface = new GmInterface2d(ccInterface, stamp: stamp);
                DataCenter.Instance.GmInterfaces2d.Add(newInterface, commandStamp: stamp);
                ccInterface.Id = newInterface.Id;
            }
            else
            {
                // Both sides are read as CcCurve, so the breps of their end vertices are
                // registered.
                if (!Convert(((ccInterface.FirstGeometry as CcCurve).CurveBrep), stamp))
                    return false;
                if (!Convert(((ccInterface.SecondGeometry as CcCurve).CurveBrep), stamp))
                    return false;
            };
        }


        var addedInterface3ds = geometry.Where(v => v.Value is CcInterface3d);
        foreach (var item in addedInterface3ds)
        {
            if (respectLayers) setLayer(item.Key);
            var ccInterface = (item.Value as CcInterface3d);

            if (addHighestToDataCenter && ccInterface.Id < 0)
            {
                //not found(not added)
                var newInterface = new GmInterface3d(ccInterface, stamp: stamp);
                DataCenter.Instance.GmInterfaces3d.Add(newInterface, commandStamp: stamp);
                ccInterface.Id = newInterface.Id;
            }
            else
            {
                if (!Convert(((ccInterface.FirstGeometry as CcSurface).SurfaceBrep), stamp))
                    return false;
                if (!Convert(((ccInterface.SecondGeometry as CcSurface).SurfaceBrep), stamp))
                    return false;
            };
        }

        // The caller's active layer is restored only when all kinds succeed. Early returns leave
        // the last item's layer active.
        ActiveState.Layer = oldLayer;
        return true;
    }


    /// <summary>
    /// A curve brep contributes only its two end vertices. The set removes a duplicate when start
    /// and end are the same object, as on a closed curve, so that point is added once.
    /// </summary>
    public static bool Convert(CcCurveBrep brep, CommandStamp? stamp = null)
    {
        //Add new points
        return ConvertPoints(new HashSet<CcPoint>() { brep.VertexAtStart, brep.VertexAtEnd }, stamp);
    }
    /// <summary>
    /// Points come before curves because GmSimpleCurve.Create needs the vertices to be stored
    /// already.
    /// </summary>
    public static bool Convert(CcSurfaceBrep brep, CommandStamp? stamp = null)
    {
        //Add new points
        if (!ConvertPoints(brep.GetAllPoints(), stamp))
            return false;

        if (!ConvertCurves(brep.GetAllCurves(), stamp))
            return false;

        return true;
    }

    /// <summary>
    /// A solid brep fills the store in the order points, curves, surfaces. ConvertSurfaces depends
    /// on the trim curves already being present.
    /// </summary>
    public static bool Convert(CcSolidBrep brep, CommandStamp? stamp = null)
    {
        //Add new points
        if (!ConvertPoints(brep.GetAllPoints(), stamp))
            return false;

        if (!ConvertCurves(brep.GetAllCurves(), stamp))
            return false;

        if (!ConvertSurfaces(brep.GetAllSurfaces(), stamp))
            return false;

        return true;
    }

    /// <summary>
    /// Registers each point that has no Id yet and writes the new Id back onto the point. It stops
    /// at the first point whose Add returns 0.
    /// </summary>
    private static bool ConvertPoints(HashSet<CcPoint> pointsSet, CommandStamp? stamp)
    {
        foreach (var point in pointsSet)
        {
            if (point.Id < 0)
            {
                //not found(not added)
                var newPoint = new GmPoint(point);
                // Points added before a failure stay in the store.
                if (DataCenter.Instance.GmPoints.Add(newPoint, commandStamp: stamp) == 0)
                    return false;

                point.Id = newPoint.Id;
            }
        }
        return true;
    }

    /// <summary>
    /// Only simple curves come from a brep's GetAllCurves. A null from GmSimpleCurve.Create stops
    /// the loop with false.
    /// </summary>
    private static bool ConvertCurves(HashSet<CcSimpleCurve> curvesSet, CommandStamp? stamp)
    {
        foreach (var curve in curvesSet)
        {
            //Add new curves
            if (curve.Id < 0)
            {
                var newCurve = GmSimpleCurve.Create(curve, stamp: stamp);
                if (newCurve != null)
                {
                    DataCenter.Instance.GmCurves.Add(newCurve, commandStamp: stamp);
                    curve.Id = newCurve.Id;
                }
                else
                    return false;
            }
        }

        return true;

    }

    /// <summary>
    /// Creation and link loading are done in two passes, so every surface in the set, including
    /// backgrounds, is stored before any of them loads its links.
    /// </summary>
    private static bool ConvertSurfaces(HashSet<CcSurface> surfacesSet, CommandStamp? stamp)
    {
        //Add new surfaces
        //surfaces should be loaded after the trim curves are loaded and updated.

        var newGmSurfaces = new List<GmSurface>();

        foreach (var surface in surfacesSet)
        {
            if (surface.Id < 0)
            {
                // The background of a trimmed surface is created before the surface that is cut
                // from it.
                if (surface is CcTrimSurface && ((CcTrimSurface)surface).BackgroundSurface.Id < 0)
                {
                    //add the background surface instance
                    var background = GmSurface.Create(((CcTrimSurface)surface).BackgroundSurface, stamp: stamp);
                    if (background != null)
                    {
                        DataCenter.Instance.GmSurfaces.Add(background, commandStamp: stamp);
                        newGmSurfaces.Add(background);
                    }
                    else
                        return false;

                }

                // Id is checked again after the background step. If it is no longer negative, the
                // surface is not created a second time.
                if (surface.Id < 0)
                {
                    var newSurface = GmSurface.Create(surface, stamp: stamp);
                    if (newSurface != null)
                    {
                        DataCenter.Instance.GmSurfaces.Add(newSurface, commandStamp: stamp);
                        newGmSurfaces.Add(newSurface);
                    }
                    else
                        //Failed.
                        return false;
                }
            }
        }

        // Links are loaded with a null stamp and true as the second argument, the same call that
        // Convert(dictionary) makes for new surfaces.
        foreach (var newSurface in newGmSurfaces)
        {
            newSurface.LoadLinksFromCcGeometry(null, true);
        }

        return true;
    }
    #region Collapsing
    /// <summary>
    /// Removes the store entity of each collapsed object, found through its Id. The indexers expect
    /// the Id to be present. Each type is tested in turn, and continue skips the rest once one
    /// matches.
    /// </summary>
    private static void DeleteGeometry(IEnumerable<CcGeometryBase> geometry, CommandStamp? stamp = null)
    {
        foreach (var cadGeometry in geometry)
        {
            if (cadGeometry is CcPoint)
            {
                // Before a point is removed, it is unregistered from every parameter that appears
                // in its defined expressions, so those parameters no longer refer to it.
                var eachGmPoint = DataCenter.Instance.GmPoints[cadGeometry.Id];

                // Only entries that are defined expressions are checked. Plain values have no
                // parameters to release.
                foreach (var eachValueOrExpressiong in eachGmPoint.ValuesOrExpressions.ValuesOrExpressions)
                {
                    if (eachValueOrExpressiong.IsDefinedExpression)
                    {
                        foreach (var eachParameter in eachValueOrExpressiong.ExpressionObject.IncludedParameters)
                        {
                            eachParameter.UnregisterEntity(eachGmPoint, stamp);
                        }
                    }
                }
                // Non-geometry links are cleared first, then the entity is removed. Every kind
                // below does the same.
                eachGmPoint.ClearAllNonGeometryLinks(stamp);
                // The second argument is true exactly when a stamp was supplied. The same pattern
                // is used for every kind.
                DataCenter.Instance.GmPoints.Remove(cadGeometry.Id, stamp != null, stamp);

                continue;
            }

            if (cadGeometry is CcCurve)
            {
                DataCenter.Instance.GmCurves[cadGeometry.Id].ClearAllNonGeometryLinks(stamp);
                DataCenter.Instance.GmCurves.Remove(cadGeometry.Id, stamp != null, commandStamp: stamp);

                continue;
            }

            if (cadGeometry is CcSurface)
            {
                DataCenter.Instance.GmSurfaces[cadGeometry.Id].ClearAllNonGeometryLinks(stamp);
                DataCenter.Instance.GmSurfaces.Remove(cadGeometry.Id, stamp != null, commandStamp: stamp);

                continue;
            }

            if (cadGeometry is CcSolid)
            {
                DataCenter.Instance.GmSolids[cadGeometry.Id].ClearAllNonGeometryLinks(stamp);
                DataCenter.Instance.GmSolids.Remove(cadGeometry.Id, stamp != null, commandStamp: stamp);

                continue;
            }

            if (cadGeometry is CcInterface2d)
            {
                DataCenter.Instance.GmInterfaces2d[cadGeometry.Id].ClearAllNonGeometryLinks(stamp);
                DataCenter.Instance.GmInterfaces2d.Remove(cadGeometry.Id, stamp != null, commandStamp: stamp);

                continue;
            }

            if (cadGeometry is CcInterface3d)
            {
                DataCenter.Instance.GmInterfaces3d[cadGeometry.Id].ClearAllNonGeometryLinks(stamp);
                DataCenter.Instance.GmInterfaces3d.Remove(cadGeometry.Id, stamp != null, commandStamp: stamp);
            }
        }
    }
    #endregion

    /// <summary>
    /// Synchronize with CadGeometry
    /// 　after all geometry is converted.
    /// </summary>
    /// <param name="geometry"></param>
    private static void SynchronizeWithCcGeometry(IEnumerable<CcGeometryBase> geometry, CommandStamp? stamp = null)
    {
        // Reloads the links of each modified object that has a matching store entity. Lookups show
        // no error, and an object with no match is skipped.
        foreach (var cadGeometry in geometry)
        {
            GmObject obj = null;

            // The first type test whose lookup succeeds picks the entity. A failed lookup for one
            // type then tries the later branches, whose type tests do not match.
            if (cadGeometry is CcPoint &&
                FindHelper.TryFindEntity<GmPoint>(cadGeometry.Id, DataCenter.Instance.GmPoints, out GmPoint pointObject,
                  errorDisplay: MessageDisplayType.None))
            {
                obj = pointObject;
            }
            else if (cadGeometry is CcCurve &&
                FindHelper.TryFindEntity<GmCurve>(cadGeometry.Id, DataCenter.Instance.GmCurves, out GmCurve curveObject,
                errorDisplay: MessageDisplayType.None))
            {
                obj = curveObject;
            }
            else if (cadGeometry is CcSurface &&
                FindHelper.TryFindEntity<GmSurface>(cadGeometry.Id, DataCenter.Instance.GmSurfaces, out GmSurface surfaceObject,
                errorDisplay: MessageDisplayType.None))
            {
                obj = surfaceObject;
            }
            else if (cadGeometry is CcSolid &&
                FindHelper.TryFindEntity<GmSolid>(cadGeometry.Id, DataCenter.Instance.GmSolids, out GmSolid solidObject,
                errorDisplay: MessageDisplayType.None))
            {
                obj = solidObject;
            }
            else if (cadGeometry is CcInterface2d &&
                FindHelper.TryFindEntity<GmInterface2d>(cadGeometry.Id, DataCenter.Instance.GmInterfaces2d, out GmInterface2d interfaceObject,
                errorDisplay: MessageDisplayType.None))
            {
                obj = interfaceObject;
            }
            else if (cadGeometry is CcInterface3d &&
                FindHelper.TryFindEntity<GmInterface3d>(cadGeometry.Id, DataCenter.Instance.GmInterfaces3d, out GmInterface3d interfaceObject3d,
                errorDisplay: MessageDisplayType.None))
            {
                obj = interfaceObject3d;
            }

            // Unlike the loading after creation, this passes the caller's stamp.
            if (obj != null)
            {
                obj.LoadLinksFromCcGeometry(stamp, true);
            }
        }
    }




    /// <summary>
    /// For each source-to-new pair, the old entity in the matching collection of the group is
    /// replaced by the new one. The swap happens only when both Ids are found in the store, so the
    /// new geometry must already have been added, for example by Convert with
    /// addHighestToDataCenter.
    /// </summary>
    public static void ReplaceOriginWithNewGeometry(ref EntitiesGroup originGeometry, Dictionary<CcGeometryBase, CcGeometryBase> newGeometry)
    {
        foreach (var cadGeometry in newGeometry)
        {
            //replace the old gm-geometry with the new one
            if (cadGeometry.Key is CcPoint)
            {
                // If either the old or the new point is missing, that pair is left unchanged in
                // the group.
                if (FindHelper.TryFindEntity<GmPoint>(cadGeometry.Key.Id, DataCenter.Instance.GmPoints, out GmPoint oldPoint,
                    errorDisplay: MessageDisplayType.None) && FindHelper.TryFindEntity<GmPoint>(cadGeometry.Value.Id, DataCenter.Instance.GmPoints, out GmPoint newPoint,
                    errorDisplay: MessageDisplayType.None))
                {
                    originGeometry.Points.Remove(oldPoint);
                    originGeometry.Points.Add(newPoint);
                }
                continue;
            }

            //same to curve, surface and solid
            if (cadGeometry.Key is CcCurve)
            {
                if (FindHelper.TryFindEntity<GmCurve>(cadGeometry.Key.Id, DataCenter.Instance.GmCurves, out GmCurve oldCurve,
                    errorDisplay: MessageDisplayType.None) && FindHelper.TryFindEntity<GmCurve>(cadGeometry.Value.Id, DataCenter.Instance.GmCurves, out GmCurve newCurve,
                    errorDisplay: MessageDisplayType.None))
                {
                    originGeometry.Curves.Remove(oldCurve);
                    originGeometry.Curves.Add(newCurve);
                }
                continue;
            }

            if (cadGeometry.Key is CcSurface)
            {
                if (FindHelper.TryFindEntity<GmSurface>(cadGeometry.Key.Id, DataCenter.Instance.GmSurfaces, out GmSurface oldSurface,
                    errorDisplay: MessageDisplayType.None) && FindHelper.TryFindEntity<GmSurface>(cadGeometry.Value.Id, DataCenter.Instance.GmSurfaces, out GmSurface newSurface,
                    errorDisplay: MessageDisplayType.None))
                {
                    originGeometry.Surfaces.Remove(oldSurface);
                    originGeometry.Surfaces.Add(newSurface);
                }
                continue;
            }

            // Solids repeat the swap in a single condition. Interface pairs fall through every
            // test and are left unchanged.
            if (cadGeometry.Key is CcSolid && FindHelper.TryFindEntity<GmSolid>(cadGeometry.Key.Id, DataCenter.Instance.GmSolids, out GmSolid oldSolid,
                    errorDisplay: MessageDisplayType.None) && FindHelper.TryFindEntity<GmSolid>(cadGeometry.Value.Id, DataCenter.Instance.GmSolids, out GmSolid newSolid,
                    errorDisplay: MessageDisplayType.None))
            {
                originGeometry.Solids.Remove(oldSolid);
                originGeometry.Solids.Add(newSolid);
            }
        }
    }




}
