/*
 * Gives DataCenter two jobs: looking up a project entity by collection or entity type plus id, and
 * managing entity visibility across its collections. TryFindEntity turns the requested type into a
 * typed lookup against one collection and returns the match as IProjectEntity.
 * GetCentersFromVisibleGeometry lazily yields point locations and the centers of visible geometry.
 * ShowOnlySelectedEntities makes each entity's visibility follow its selection flag. SetShowAll,
 * with its ShowAll and HideAll wrappers, applies one visibility value to a fixed set of
 * collections and skips geometry that is hidden from its collection.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Storage
{
    /// <summary>
    /// make root of the data structure
    /// </summary>
    public sealed partial class DataCenter : ObservableObject
    {
        /// <summary>
        /// find a specific entity by providing collection type and its id
        /// </summary>
        public bool TryFindEntity(CollectionDataTypes collectionType, int id, out IProjectEntity foundEntity)
        {
            // Both outputs are set before the switch, so the out parameter has a value on every
            // path, including the early return in the default branch.
            var res = false;
            foundEntity = null;
            switch (collectionType)
            {
                case CollectionDataTypes.GmPoint:
                    // Every case follows one pattern: a typed lookup in the matching collection
                    // with MessageDisplayType.None, so no message is shown on a miss. The result
                    // is cast to IProjectEntity only on success, so a failed lookup always leaves
                    // foundEntity null.
                    res = FindHelper.TryFindEntity<GmPoint>(id, GmPoints, out var foundGmPoint, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundGmPoint : null;

                    break;
                case CollectionDataTypes.GmCurve:
                    res = FindHelper.TryFindEntity<GmCurve>(id, GmCurves, out var foundGmCurve, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundGmCurve : null;

                    break;
                case CollectionDataTypes.GmSurface:
                    res = FindHelper.TryFindEntity<GmSurface>(id, GmSurfaces, out var foundGmSurface, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundGmSurface : null;

                    break;
                case CollectionDataTypes.GmSolid:
                    res = FindHelper.TryFindEntity<GmSolid>(id, GmSolids, out var foundGmSolid, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundGmSolid : null;

                    break;
                case CollectionDataTypes.GmInterface2d:
                    res = FindHelper.TryFindEntity<GmInterface2d>(id, GmInterfaces2d, out var foundGmInterface2d, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundGmInterface2d : null;

                    break;
                case CollectionDataTypes.GmInterface3d:
                    res = FindHelper.TryFindEntity<GmInterface3d>(id, GmInterfaces3d, out var foundGmInterface3d, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundGmInterface3d : null;

                    break;

                case CollectionDataTypes.GmGroup:
                    res = FindHelper.TryFindEntity<GmGroup>(id, GmGroups, out var foundGmGroup, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundGmGroup : null;

                    break;
                case CollectionDataTypes.Profile:
                    res = FindHelper.TryFindEntity<Profile>(id, Profiles, out var foundProfile, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundProfile : null;

                    break;

                case CollectionDataTypes.FEMeshSizeParams:
                    res = FindHelper.TryFindEntity<FEMeshSizeParams>(id, FEMeshSizeParams, out var foundFEMeshSize, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundFEMeshSize : null;

                    break;
                case CollectionDataTypes.FEMeshTypeParams:
                    res = FindHelper.TryFindEntity<FEMeshTypeParams>(id, FEMeshTypeParams, out var foundFEMeshType, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundFEMeshType : null;

                    break;
                case CollectionDataTypes.FEMeshAdvancedParams:
                    res = FindHelper.TryFindEntity<FEMeshAdvancedParams>(id, FEMeshAdvancedParams, out var foundFEMeshAdvancedParams, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundFEMeshAdvancedParams : null;

                    break;
                case CollectionDataTypes.FEMeshExtrusionParams:
                    res = FindHelper.TryFindEntity<FEMeshExtrusionParams>(id, FEMeshExtrusionParams, out var foundFEMeshExtrusionParams, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundFEMeshExtrusionParams : null;

                    break;

                case CollectionDataTypes.ElementType:
                    res = FindHelper.TryFindEntity<ElementType>(id, ElementTypes, out var foundElementTypes, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundElementTypes : null;

                    break;
                case CollectionDataTypes.Material:
                    res = FindHelper.TryFindEntity<Material>(id, Materials, out var foundMaterial, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundMaterial : null;

                    break;
                case CollectionDataTypes.AmCondition:
                    res = FindHelper.TryFindEntity<AmCondition>(id, AmConditions, out var foundAmCondition, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundAmCondition : null;

                    break;
                case CollectionDataTypes.AmLoadCase:
                    res = FindHelper.TryFindEntity<AmLoadCase>(id, AmLoadCases, out var foundAmLoadCase, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundAmLoadCase : null;

                    break;
                case CollectionDataTypes.AmMonitor:
                    res = FindHelper.TryFindEntity<AmMonitor>(id, AmMonitors, out var foundAmMonitor, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundAmMonitor : null;

                    break;
                case CollectionDataTypes.AmParameters:
                    res = FindHelper.TryFindEntity<AmParameters>(id, AmParameters, out var foundAmParameters, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundAmParameters : null;

                    break;
                case CollectionDataTypes.Plugin:
                    res = FindHelper.TryFindEntity<Plugin>(id, Plugins, out var foundPlugins, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundPlugins : null;

                    break;
                case CollectionDataTypes.AmTask:
                    res = FindHelper.TryFindEntity<AmTask>(id, AmTasks, out var foundTask, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundTask : null;

                    break;
                case CollectionDataTypes.AmFunction:
                    res = FindHelper.TryFindEntity<AmFunction>(id, AmFunctions, out var foundAmFunction, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundAmFunction : null;

                    break;
                case CollectionDataTypes.GlobalParameter:
                    res = FindHelper.TryFindEntity<GlobalParameter>(id, GlobalParameters, out var foundGlobalParameter, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundGlobalParameter : null;

                    break;
                case CollectionDataTypes.Layer:
                    res = FindHelper.TryFindEntity<Layer>(id, Layers, out var foundLayer, MessageDisplayType.None, false);
                    foundEntity = res ? (IProjectEntity)foundLayer : null;

                    break;
                // A collection type with no case here returns false with a null entity.
                // AmSelections, which both visibility methods below update, is one such type.
                default:
                    foundEntity = null;
                    return false;
            }

            // Each case passes on the helper's boolean unchanged, so a found entity and a true
            // result always come together.
            return res;

        }

        /// <summary>
        /// find a specific entity by providing entity type and its id
        /// </summary>
        public bool TryFindEntity(EntityDataTypes entityType, int id, out IProjectEntity foundEntity)
        {
            // The entity type is first mapped to its collection type, and the search then runs
            // through the switch above. A mapped type with no case there fails in the default
            // branch.
            var collectionType = GetCollectionTypeFromEntityType(entityType);
            return TryFindEntity(collectionType, id, out foundEntity);
        }

        /// <summary>
        /// Iterator method: nothing runs until the caller enumerates it, and each enumeration reads
        /// the collections again as they are at that moment. The result can hold the same center
        /// more than once. For example, with usePoints and useCurves true, a visible curve whose
        /// two vertices are visible points yields its center once per vertex in the point loop and
        /// once more in the curve loop, three times in all.
        /// </summary>
        public IEnumerable<CcPoint3d> GetCentersFromVisibleGeometry(bool usePoints, bool useCurves, bool useSurfaces, bool useSolids)
        {
            if (usePoints)
            {
                // Only visible points are considered, and each one yields its own location before
                // the centers of any visible curves, surfaces or solids that contain it.
                foreach (var point in GmPoints.Where(p => p.IsVisible))
                {
                    yield return point.Location;
                    //non points
                    if (!useCurves && !useSurfaces && !useSolids)
                        continue;
                    //curves 
                    foreach (var hasCurve in GmCurves.Where(c => c.IsVisible))
                    {
                        // A curve counts as connected when any entry in AllVertices equals this
                        // point under ==. Its center is yielded once per matching point, not once
                        // per curve.
                        if(hasCurve.AllVertices.Any(p => p == point))
                            yield return hasCurve.CenterPoint;

                    }
                    //surfaces
                    foreach (var hasSurface in GmSurfaces.Where(c => c.IsVisible))
                    {
                        // CcBoundaryType.All asks for the surface's points from every boundary, so
                        // a point on an inner boundary also links the surface.
                        if (hasSurface.GetAllPoints(CcBoundaryType.All).Any(p => p == point))
                            yield return hasSurface.CenterPoint;

                    }
                    //solids
                    foreach (var hasSolids in GmSolids.Where(c => c.IsVisible))
                    {
                        // Solids are matched the same way, by every point they report for
                        // CcBoundaryType.All.
                        if (hasSolids.GetAllPoints(CcBoundaryType.All).Any(p => p == point))
                            yield return hasSolids.CenterPoint;

                    }

                }
            }

            // This block does not depend on usePoints, so every visible curve yields its center
            // here even if it was already yielded above through one of its points.
            if (useCurves)
            {
                foreach (var curve in GmCurves.Where(c => c.IsVisible))
                {
                    yield return curve.CenterPoint;
                }
            }
            // Every visible surface yields its center here, whatever the point pass above
            // produced.
            if (useSurfaces)
            {
                foreach (var surface in GmSurfaces.Where(c => c.IsVisible))
                {
                    yield return surface.CenterPoint;
                }
            }
            // Every visible solid yields its center here, whatever the point pass above produced.
            if (useSolids)
            {
                foreach (var solid in GmSolids.Where(c => c.IsVisible))
                {
                    yield return solid.CenterPoint;
                }
            }

        }

        /// <summary>
        /// Sets each entity's visibility to its own IsSelected value: selected entities are shown
        /// and unselected ones hidden. Collections not listed, such as groups, profiles, mesh
        /// parameters, tasks and layers, keep their current visibility.
        /// </summary>
        public void ShowOnlySelectedEntities()
        {
            foreach (var p in GmPoints)
            {
                // Unlike SetShowAll, no IsVisibleInCollection filter is applied here, so inner
                // vertices and segments are also hidden or shown by their selection state.
                p.SetVisible(p.IsSelected);
            }
            foreach (var p in GmCurves)
            {
                p.SetVisible(p.IsSelected);
            }
            foreach (var p in GmSurfaces)
            {
                p.SetVisible(p.IsSelected);
            }
            foreach (var p in GmSolids)
            {
                p.SetVisible(p.IsSelected);
            }

            foreach (var p in GmInterfaces2d)
            {
                p.SetVisible(p.IsSelected);
            }
            foreach (var p in GmInterfaces3d)
            {
                p.SetVisible(p.IsSelected);
            }

            // ElementTypes is updated here but not in SetShowAll, so a later ShowAll does not
            // reveal element types that this method hid.
            foreach (var p in ElementTypes)
            {
                p.SetVisible(p.IsSelected);
            }
            foreach (var p in Materials)
            {
                p.SetVisible(p.IsSelected);
            }

            foreach (var p in AmLoadCases)
            {
                p.SetVisible(p.IsSelected);
            }
            foreach (var p in AmConditions)
            {
                p.SetVisible(p.IsSelected);
            }
            foreach (var p in AmMonitors)
            {
                p.SetVisible(p.IsSelected);
            }
            foreach (var p in AmSelections)
            {
                p.SetVisible(p.IsSelected);
            }
        }

        /// <summary>
        /// Applies one visibility value to the interfaces, filtered geometry, conditions, load
        /// cases, materials, monitors and selections. Any collection not listed keeps its
        /// visibility, whatever the status.
        /// </summary>
        public void SetShowAll(bool status)
        {
            // Interfaces are not filtered by IsVisibleInCollection, so all of them take the new
            // status.
            foreach (var p in GmInterfaces3d)
            {
                p.SetVisible(status);
            }

            foreach (var p in GmInterfaces2d)
            {
                p.SetVisible(status);
            }

            // Geometry hidden from its collection (inner vertices and segments of compound curves)
            // keeps its current visibility, so ShowAll cannot bring it back. Interfaces, loads and
            // the other non-geometric collections have no such filter.
            foreach (var p in GmSolids.Where(g => g.IsVisibleInCollection))
            {
                p.SetVisible(status);
            }
            foreach (var p in GmSurfaces.Where(g => g.IsVisibleInCollection))
            {
                p.SetVisible(status);
            }

            foreach (var p in GmCurves.Where(g => g.IsVisibleInCollection))
            {
                p.SetVisible(status);
            }
            foreach (var p in GmPoints.Where(g => g.IsVisibleInCollection))
            {
                p.SetVisible(status);
            }
            
            // Conditions, load cases, materials, monitors and selections are set one by one with
            // the same status and no filter.
            foreach (var p in AmConditions)
            {
                p.SetVisible(status);
            }
            foreach (var p in AmLoadCases)
            {
                p.SetVisible(status);
            }

            foreach (var p in Materials)
            {
                p.SetVisible(status);
            }
            foreach (var p in AmMonitors)
            {
                p.SetVisible(status);
            }
            foreach (var p in AmSelections)
            {
                p.SetVisible(status);
            }
        }

        /// <summary>
        /// Reveals everything SetShowAll covers, except geometry hidden from its collection.
        /// </summary>
        public void ShowAll()
        {
            SetShowAll(true);
        }

        /// <summary>
        /// Hides everything SetShowAll covers. Geometry that is hidden from its collection is
        /// already excluded by the filter and keeps its current state.
        /// </summary>
        public void HideAll()
        {
            SetShowAll(false);
        }
    }

}
