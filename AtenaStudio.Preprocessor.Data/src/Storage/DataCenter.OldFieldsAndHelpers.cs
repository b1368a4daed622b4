/*
 * Tracks which project entities are selected or focused, computes bounding boxes and sample points
 * of visible geometry, and renumbers entity ids. The constructor builds every entity collection
 * with this DataCenter as its owner. The query methods filter those collections on IsSelected,
 * IsFocused, visibility and layer state. Renumbering shares idQueue_ and nextId_: a queue method
 * first fills idQueue_ with the ids to hand out, then each reindex method zeroes one collection's
 * ids and hands out queued ids in enumeration order. The queue step must run first, or the reindex
 * methods find no ids to take and leave entities at 0.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using CALMENO.GeometryLibrary;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Data.Storage
{
    /// <summary>
    ///     Class containing data.
    /// </summary>
    public sealed partial class DataCenter : ObservableObject
    {
        /// <summary>
        /// Returns true as soon as any one of the given types has at least one selected entity. An
        /// empty types array gives false, because Any over no elements is false. Types are compared
        /// with ==, so they must match exactly: passing a derived type such as
        /// typeof(ParametrizedProfile) matches no branch and counts as false, even when a selected
        /// profile of that kind exists.
        /// </summary>
        public bool HasSelectedEntities(params Type[] types) =>
            types.Any(t =>
            {
                // Each branch scans its whole collection until it finds a selected item, so the
                // cost grows with the size of the model. Only the first matching branch runs for a
                // given type.
                if (t == typeof(GmPoint)) return GmPoints.Any(p => p.IsSelected);
                if (t == typeof(GmCurve)) return GmCurves.Any(p => p.IsSelected);
                if (t == typeof(GmSurface)) return GmSurfaces.Any(p => p.IsSelected);
                if (t == typeof(GmSolid)) return GmSolids.Any(p => p.IsSelected);
                if (t == typeof(GmInterface2d)) return GmInterfaces2d.Any(p => p.IsSelected);
                if (t == typeof(GmInterface3d)) return GmInterfaces3d.Any(p => p.IsSelected);
                if (t == typeof(Profile)) return Profiles.Any(p => p.IsSelected);
                if (t == typeof(FEMeshSizeParams)) return FEMeshSizeParams.Any(p => p.IsSelected);
                if (t == typeof(FEMeshTypeParams)) return FEMeshTypeParams.Any(p => p.IsSelected);
                if (t == typeof(FEMeshAdvancedParams)) return FEMeshAdvancedParams.Any(p => p.IsSelected);
                if (t == typeof(FEMeshExtrusionParams)) return FEMeshExtrusionParams.Any(p => p.IsSelected);
                if (t == typeof(ElementType)) return ElementTypes.Any(p => p.IsSelected);
                if (t == typeof(Material)) return Materials.Any(p => p.IsSelected);
                if (t == typeof(AmCondition)) return AmConditions.Any(p => p.IsSelected);
                if (t == typeof(AmSelection)) return AmSelections.Any(p => p.IsSelected);
                if (t == typeof(AmLoadCase)) return AmLoadCases.Any(p => p.IsSelected);
                if (t == typeof(AmMonitor)) return AmMonitors.Any(p => p.IsSelected);
                if (t == typeof(AmParameters)) return AmParameters.Any(p => p.IsSelected);
                if (t == typeof(AmTask)) return AmTasks.Any(p => p.IsSelected);
                if (t == typeof(AmFunction)) return AmFunctions.Any(p => p.IsSelected);
                if (t == typeof(AmConstructionProcess)) return AmConstructionProcesses.Any(p => p.IsSelected);
                if (t == typeof(GlobalParameter)) return GlobalParams.Any(g => g.IsSelected);
                if (t == typeof(Layer)) return Layers.Any(l => l.IsSelected);
                if (t == typeof(Plugin)) return Plugins.Any(l => l.IsSelected);

                // Any type not listed above, for example Layer subclasses or ElementType
                // subclasses, falls through to false rather than throwing.
                return false;
            });
        /// <summary>
        /// Checks a single type, again by exact Type equality. It covers fewer types than
        /// HasSelectedEntities: for example Profile, AmSelection, AmTask, GlobalParameter, Layer
        /// and Plugin all reach the final false, even when some of those entities have IsFocused
        /// set.
        /// </summary>
        public bool HasFocusedEntitiesOfType(Type t)
        {
            if (t == typeof(GmPoint)) return GmPoints.Any(p => p.IsFocused);
            if (t == typeof(GmCurve)) return GmCurves.Any(p => p.IsFocused);
            if (t == typeof(GmSurface)) return GmSurfaces.Any(p => p.IsFocused);
            if (t == typeof(GmSolid)) return GmSolids.Any(p => p.IsFocused);
            if (t == typeof(GmInterface2d)) return GmInterfaces2d.Any(p => p.IsFocused);
            if (t == typeof(GmInterface3d)) return GmInterfaces3d.Any(p => p.IsFocused);
            if (t == typeof(FEMeshSizeParams)) return FEMeshSizeParams.Any(p => p.IsFocused);
            if (t == typeof(FEMeshTypeParams)) return FEMeshTypeParams.Any(p => p.IsFocused);
            if (t == typeof(FEMeshAdvancedParams)) return FEMeshAdvancedParams.Any(p => p.IsFocused);
            if (t == typeof(FEMeshExtrusionParams)) return FEMeshExtrusionParams.Any(p => p.IsFocused);
            if (t == typeof(ElementType)) return ElementTypes.Any(p => p.IsFocused);
            if (t == typeof(Material)) return Materials.Any(p => p.IsFocused);
            if (t == typeof(AmLoadCase)) return AmLoadCases.Any(p => p.IsFocused);
            if (t == typeof(AmCondition)) return AmConditions.Any(p => p.IsFocused);
            if (t == typeof(AmMonitor)) return AmMonitors.Any(p => p.IsFocused);
            // Reached for every type without its own branch above, so callers cannot tell "no
            // focused entity" from "type not handled".
            return false;
        }

        /// <summary>
        /// These are deferred LINQ queries. The filter runs again each time the result is
        /// enumerated, so the result reflects selection changes made after the call. Callers that
        /// change the collection while enumerating should materialise the result first, for example
        /// with ToList.
        /// </summary>
        public IEnumerable<GmPoint> GetSelectedPoints() => GmPoints.Where(p => p.IsSelected);
        public IEnumerable<GmCurve> GetSelectedCurves() => GmCurves.Where(p => p.IsSelected);
        public IEnumerable<GmSurface> GetSelectedSurfaces() => GmSurfaces.Where(p => p.IsSelected);
        public IEnumerable<GmSolid> GetSelectedSolids() => GmSolids.Where(p => p.IsSelected);
        public IEnumerable<GmInterface2d> GetSelectedInterfaces2d() => GmInterfaces2d.Where(p => p.IsSelected);
        public IEnumerable<GmInterface3d> GetSelectedInterfaces3d() => GmInterfaces3d.Where(p => p.IsSelected);
        public IEnumerable<GlobalParameter> GetSelectedGlobalParams() => GlobalParams.Where(g => g.IsSelected);

        /// <summary>
        /// Same deferred filtering as the selection getters above, but on IsFocused. Each call
        /// returns a new query, not a snapshot.
        /// </summary>
        public IEnumerable<GmPoint> GetFocusedPoints() => GmPoints.Where(p => p.IsFocused);
        public IEnumerable<GmCurve> GetFocusedCurves() => GmCurves.Where(p => p.IsFocused);
        public IEnumerable<GmSurface> GetFocusedSurfaces() => GmSurfaces.Where(p => p.IsFocused);
        public IEnumerable<GmSolid> GetFocusedSolids() => GmSolids.Where(p => p.IsFocused);
        public IEnumerable<GmInterface2d> GetFocusedInterfaces2d() => GmInterfaces2d.Where(p => p.IsFocused);
        public IEnumerable<GmInterface3d> GetFocusedInterfaces3d() => GmInterfaces3d.Where(p => p.IsFocused);
        public IEnumerable<FEMeshSizeParams> GetFocusedFeMeshSizeParamses() => FEMeshSizeParams.Where(b => b.IsFocused);
        public IEnumerable<FEMeshTypeParams> GetFocusedFeMeshTypeParamses() => FEMeshTypeParams.Where(b => b.IsFocused);
        public IEnumerable<FEMeshAdvancedParams> GetFocusedFeMeshAdvancedParamses() => FEMeshAdvancedParams.Where(b => b.IsFocused);
        public IEnumerable<FEMeshExtrusionParams> GetFocusedFeMeshExtrusionParamses() => FEMeshExtrusionParams.Where(b => b.IsFocused);
        public IEnumerable<ElementType> GetFocusedElementTypes() => ElementTypes.Where(b => b.IsFocused);
        public IEnumerable<Material> GetFocusedMaterials() => Materials.Where(m => m.IsFocused);
        public IEnumerable<AmLoadCase> GetFocusedAmLoadCases() => AmLoadCases.Where(l => l.IsFocused);
        public IEnumerable<AmCondition> GetFocusedAmConditions() => AmConditions.Where(c => c.IsFocused);
        public IEnumerable<AmMonitor> GetFocusedAmMonitors() => AmMonitors.Where(m => m.IsFocused);

        /// <summary>
        /// Uses "is" tests, so subclasses of the listed types match too, and the first test that
        /// fits wins. Geometric entities return their stored BoundingBox. ElementType and
        /// AmCondition compute theirs through GetBB. Every other listed kind, and any unknown
        /// entity or null, yields CcBoundingBox.Unset.
        /// </summary>
        public CcBoundingBox GetEntityBB(IProjectEntity entity)
        {
            if (entity is GmPoint) return ((GmPoint)entity).BoundingBox;
            if (entity is GmCurve) return ((GmCurve)entity).BoundingBox;
            if (entity is GmSurface) return ((GmSurface)entity).BoundingBox;
            if (entity is GmSolid) return ((GmSolid)entity).BoundingBox;
            if (entity is GmInterface2d) return ((GmInterface2d)entity).BoundingBox;
            if (entity is GmInterface3d) return ((GmInterface3d)entity).BoundingBox;
            // Mesh parameter sets, materials, selections, load cases and monitors have no geometry
            // of their own, so they report an unset box. Those explicit branches give the same
            // result as the final fallback.
            if (entity is FEMeshSizeParams) return CcBoundingBox.Unset;
            if (entity is FEMeshTypeParams) return CcBoundingBox.Unset;
            if (entity is FEMeshAdvancedParams) return CcBoundingBox.Unset;
            if (entity is FEMeshExtrusionParams) return CcBoundingBox.Unset;
            // Unlike the AmCondition branch below, this result is returned as is, with no null
            // check.
            if (entity is ElementType) return ((ElementType)entity).GetBB();
            // The null-coalescing operator turns a null from AmCondition.GetBB into Unset, so
            // callers always receive a box object from this branch.
            if (entity is AmCondition) return ((AmCondition)entity).GetBB() ?? CcBoundingBox.Unset;
            if (entity is Material) return CcBoundingBox.Unset;
            if (entity is AmSelection) return CcBoundingBox.Unset;
            if (entity is AmLoadCase) return CcBoundingBox.Unset;
            if (entity is AmMonitor) return CcBoundingBox.Unset;
            return CcBoundingBox.Unset;
        }

        /// <summary>
        /// Builds one union box from six partial unions, one per geometric collection. The three
        /// flags can only exclude points, curves and surfaces. Solids and both interface kinds are
        /// always included. An entity counts only when both IsVisible and IsLayerVisible are true,
        /// and entities whose box is unset are dropped before their category is merged.
        /// </summary>
        public CcBoundingBox GetAllVisibleBB(bool gmPoints = true, bool gmCurves = true, bool gmSurfaces = true)
        {
            // A disabled category puts CcBoundingBox.Unset into the array instead of a computed
            // union. The outer Union then merges all six entries. For example, with gmPoints false
            // and two visible curves, entry one is Unset and entry two is the union of the two
            // curve boxes.
            return new[]
            {
                !gmPoints ? CcBoundingBox.Unset : GmPoints.Where(i => i.IsVisible && i.IsLayerVisible).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union(),

                !gmCurves ? CcBoundingBox.Unset : GmCurves.Where(i => i.IsVisible && i.IsLayerVisible).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union(),

                !gmSurfaces ? CcBoundingBox.Unset : GmSurfaces.Where(i => i.IsVisible && i.IsLayerVisible).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union(),

                GmSolids.Where(i => i.IsVisible && i.IsLayerVisible).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union(),
                GmInterfaces2d.Where(i => i.IsVisible && i.IsLayerVisible).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union(),
                GmInterfaces3d.Where(i => i.IsVisible && i.IsLayerVisible).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union()
            }.Union();
        }

        /// <summary>
        ///     Gets the bounding box of all geometrical entities in active view
        /// </summary>
        public CcBoundingBox GetGmAllVisibleBB()
        {
            // Differs from GetAllVisibleBB in two ways. Visibility is checked through the Layer
            // object itself, so an entity with a null Layer, or on a hidden or frozen layer, is
            // skipped. Interfaces are not part of this box at all. The && chain tests Layer for
            // null before reading its properties, which keeps the lambdas from throwing.
            return new[]
            {
                GmPoints.Where(p => p.IsVisible && p.Layer != null && p.Layer.IsVisible && p.Layer.IsFrozen == false).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union(),

                GmCurves.Where(c => c.IsVisible && c.Layer != null && c.Layer.IsVisible && c.Layer.IsFrozen == false).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union(),

                GmSurfaces.Where(s => s.IsVisible && s.Layer != null && s.Layer.IsVisible && s.Layer.IsFrozen == false).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union(),

                GmSolids.Where(s => s.IsVisible && s.Layer != null && s.Layer.IsVisible && s.Layer.IsFrozen == false).Select(p => p.BoundingBox).Where(b => !b.IsUnset).Union()
            }.Union();
        }

        /// <summary>
        ///     Gets representative points of visible geometrical entities on visible, unfrozen layers.
        /// </summary>
        public IEnumerable<CcPoint3d> GetVisibleEntityPoints(bool usePoints, bool useCurves, bool useSurfaces, bool useSolids)
        {
            // This is an iterator, so nothing runs until the caller enumerates. The collections
            // are read at that time, not at the call. Points come first, then curves, surfaces and
            // solids, each in collection order.
            if (usePoints)
            {
                // Points contribute their Location, while curves use MidPoint and surfaces and
                // solids use CenterPoint. So each entity gives exactly one representative point.
                foreach (GmPoint p in GmPoints.Where(p => p.IsVisible && p.Layer != null && p.Layer.IsVisible && !p.Layer.IsFrozen))
                    yield return p.Location;
            }

            if (useCurves)
            {
                // The same layer test as in GetGmAllVisibleBB applies here: a null, hidden or
                // frozen layer excludes the curve.
                foreach (GmCurve c in GmCurves.Where(c => c.IsVisible && c.Layer != null && c.Layer.IsVisible && !c.Layer.IsFrozen))
                    yield return c.MidPoint;
            }

            if (useSurfaces)
            {
                // Surfaces and solids share the CenterPoint choice, so a solid and a surface
                // centred on the same spot yield two equal points.
                foreach (GmSurface s in GmSurfaces.Where(s => s.IsVisible && s.Layer != null && s.Layer.IsVisible && !s.Layer.IsFrozen))
                    yield return s.CenterPoint;
            }

            if (useSolids)
            {
                foreach (GmSolid s in GmSolids.Where(s => s.IsVisible && s.Layer != null && s.Layer.IsVisible && !s.Layer.IsFrozen))
                    yield return s.CenterPoint;
            }
        }

        #region vars

        // Unique ids of objects of all geometric entities and analytic model - initiated from 1, 0 means none
        private readonly ConcurrentQueue<long> idQueue_ = new ConcurrentQueue<long>();
        /// <summary>
        /// Starts at 1 in the constructor, since 0 stands for "no id". queueAllIndices treats it as
        /// one past the highest id handed out so far and resets it to 1. ReindexMaterials and
        /// ReindexAll compare it with their thresholds to decide whether to renumber.
        /// </summary>
        private long nextId_;

        // Dirty bit - on true there are some unsaved changes in Project
        private bool changesPending_;

        // Data collections
        private readonly CommandCollection commands_;
        /// <summary>
        /// Every collection below receives this DataCenter in its constructor, so each one is tied
        /// to the instance that created it.
        /// </summary>
        private readonly GlobalParametersCollection globalParams_;

        // Geometric model
        private readonly GmPointsCollection gmPoints_;
        private readonly GmCurvesCollection gmCurves_;
        private readonly GmSurfacesCollection gmSurfaces_;
        private readonly GmSolidsCollection gmSolids_;
        private readonly GmInterfaces2dCollection gmInterfaces2d_;
        private readonly GmInterfaces3dCollection gmInterfaces3d_;
        private readonly GmControlPointsCollection gmControlPoints_;
        private readonly LayersCollection layers_;
        private readonly ProfilesCollection profiles_;

        // FEM model
        private readonly FEMeshSizeParamsCollection feM_MeshSizeParams;
        private readonly FEMeshTypeParamsCollection feM_MeshTypeParams;
        private readonly FEMeshAdvancedParamsCollection feM_MeshAdvancedParams;
        private readonly FEMeshExtrusionParamsCollection feM_MeshExtrusionParams;
        private readonly ElementTypesCollection elementTypes_;
        private readonly MaterialsCollection materials_;

        // Analytical model
        private readonly AmConditionsCollection amConditions_;
        private readonly AmSelectionsCollection amSelections_;
        private readonly AmLoadCasesCollection amLoadCases_;
        private readonly AmMonitorsCollection amMonitors_;
        private readonly AmParametersCollection amParameters_;
        private readonly AmTasksCollection amTasks_;
        private readonly AmFunctionsCollection amFunctions_;
        private readonly AmConstructionProcessesCollection amConstructionProcesses_;

        /// <summary>
        /// Built last in the constructor, after all entity collections exist.
        /// </summary>
        private readonly Plugins _plugins;

        #endregion

        /// <summary>
        ///     Constructor.
        /// </summary>
        public DataCenter()
        {
            // The counter starts at 1 because 0 marks an entity that has no id.
            nextId_ = 1;

            // Each collection is created with this as its owner. The fields are readonly, so these
            // instances stay for the lifetime of the DataCenter.
            commands_ = new CommandCollection(this);
            globalParams_ = new GlobalParametersCollection(this);

            gmPoints_ = new GmPointsCollection(this);
            gmCurves_ = new GmCurvesCollection(this);
            gmSurfaces_ = new GmSurfacesCollection(this);
            gmSolids_ = new GmSolidsCollection(this);
            gmInterfaces2d_ = new GmInterfaces2dCollection(this);
            gmInterfaces3d_ = new GmInterfaces3dCollection(this);
            gmControlPoints_ = new GmControlPointsCollection(this);
            profiles_ = new ProfilesCollection(this);
            layers_ = new LayersCollection(this);
            elementTypes_ = new ElementTypesCollection(this);

            // Mesh parameters collections
            feM_MeshSizeParams = new FEMeshSizeParamsCollection(this);
            feM_MeshTypeParams = new FEMeshTypeParamsCollection(this);
            feM_MeshAdvancedParams = new FEMeshAdvancedParamsCollection(this);
            feM_MeshExtrusionParams = new FEMeshExtrusionParamsCollection(this);

            // Analytic Model collections
            amConditions_ = new AmConditionsCollection(this);
            amSelections_ = new AmSelectionsCollection(this);
            amLoadCases_ = new AmLoadCasesCollection(this);
            amMonitors_ = new AmMonitorsCollection(this);
            amParameters_ = new AmParametersCollection(this);
            amTasks_ = new AmTasksCollection(this);
            amFunctions_ = new AmFunctionsCollection(this);
            amConstructionProcesses_ = new AmConstructionProcessesCollection(this);
            materials_ = new MaterialsCollection(this);

            _plugins = new Plugins(this);
        }

        #region private methods

        /// <summary>
        ///     Chack if changes have to be marked as pending.
        /// </summary>
        /// <returns>Do not mark it.</returns>
        private bool allowedMarkChangesPending() => CalculationManager.ActiveTask == null;

        /// <summary>
        ///     Reindex all materials.
        /// </summary>
        public void ReindexMaterials()
        {
            // Reindex only if values are now big enough - prevention against 'id overflow'
            if (nextId_ <= 10000) return;
            // The queue is refilled from the materials' own current ids before renumbering. This
            // keeps the materials inside the id range they already occupy.
            queueMaterialsIndices();
            // Materials are renumbered on their own above 10000 from the ids they already hold,
            // while every other entity keeps its id.
            reindexMaterials(null);
        }

        /// <summary>
        ///     Reindex all mesh elements.
        /// </summary>
        public void ReindexAll()
        {
            // Reindex only if values are now big enough - prevention against 'id overflow'
            if (nextId_ <= 100000) return;
            // Fills idQueue_ with 1 to nextId_ - 1 and resets the counter. Every reindex call
            // below then takes ids from that one shared queue. For example, with nextId_ at 100006
            // the queue holds 1 to 100005.
            queueAllIndices();
            // The call order decides which ids each kind receives. With three points and two
            // curves, the points get 1, 2 and 3, and the curves get 4 and 5, before surfaces take
            // the next ids.
            reindexGmPoints();
            reindexGmCurves();
            reindexGmSurfaces();
            reindexGmSolids();
            reindexGmInterfaces2d();
            reindexGmInterfaces3d();
            reindexGmControlPoints();
            reindexFeMeshSizeParamses();
            reindexFeMeshTypeParamses();
            reindexFeMeshAdvancedParamses();
            reindexFeMeshExtrusionParamses();
            // Passing null excludes no material, so every material is renumbered and renamed in
            // this pass.
            reindexMaterials(null);

            // Analytic model entities draw from the same queue after all geometric, mesh and
            // material entities. Element types, profiles, layers, global parameters and plugins
            // are not renumbered by this method.
            reindexAmConditions();
            reindexAmSelections();
            reindexAmLoadCases();
            reindexAmMonitors();
            reindexAmParameters();
            reindexAmTasks();
            reindexAmFunctions();
            reindexAmConstructionProcesses();

            // An empty property name is the INotifyPropertyChanged convention for "all properties
            // changed", so bound views refresh everything after the ids move.
            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        ///     Reindex all geometric points.
        /// </summary>
        private void reindexGmPoints()
        {
            // All ids are cleared before any new id is given out. This way no point keeps an old
            // id that could equal one handed out in the second loop.
            foreach (var p in GmPoints)
                p.Id = 0;

            // Points are numbered in collection enumeration order, each taking the next id from
            // the front of the queue.
            foreach (GmPoint p in GmPoints)
            {
                // When the queue runs dry, the remaining points keep the 0 set above, which marks
                // them as having no id.
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                p.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all geometric curves.
        /// </summary>
        private void reindexGmCurves()
        {
            // Same two-pass pattern as for points: zero every id, then assign from the shared
            // queue in enumeration order.
            foreach (GmCurve c in GmCurves)
                c.Id = 0;

            foreach (GmCurve c in GmCurves)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                c.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all geometric surfaces.
        /// </summary>
        private void reindexGmSurfaces()
        {
            foreach (var p in GmSurfaces)
                p.Id = 0;

            foreach (GmSurface p in GmSurfaces)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                p.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all geometric solids.
        /// </summary>
        private void reindexGmSolids()
        {
            foreach (var p in GmSolids)
                p.Id = 0;

            foreach (GmSolid p in GmSolids)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                p.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all geometric control points.
        /// </summary>
        private void reindexGmControlPoints()
        {
            // Control points take part in ReindexAll, even though HasSelectedEntities and the
            // focus queries have no branch for them.
            foreach (var p in GmControlPoints)
                p.Id = 0;

            foreach (GmControlPoint p in GmControlPoints)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                p.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all geometric interfaces 2d.
        /// </summary>
        private void reindexGmInterfaces2d()
        {
            // reset
            foreach (var p in GmInterfaces2d)
                p.Id = 0;

            // reindex
            foreach (GmInterface2d i in GmInterfaces2d)
            {
                // Interfaces take their ids only after solids have taken theirs, because of the
                // call order in ReindexAll.
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                i.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all geometric interfaces 3d.
        /// </summary>
        private void reindexGmInterfaces3d()
        {
            // reset
            foreach (var p in GmInterfaces3d)
                p.Id = 0;

            // reindex
            foreach (GmInterface3d i in GmInterfaces3d)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                i.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all feMesh size params.
        /// </summary>
        private void reindexFeMeshSizeParamses()
        {
            // reset
            foreach (FEMeshSizeParams p in FEMeshSizeParams)
            {
                // Mesh size parameters are cleared first, like the geometric entities, so that
                // each one can get a fresh id in the loop below.
                p.Id = 0;
            }

            // reindex
            foreach (FEMeshSizeParams p in FEMeshSizeParams)
            {
                if (!idQueue_.TryDequeue(out long id))
                    continue; // no more free indices

                p.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all feMesh type params.
        /// </summary>
        private void reindexFeMeshTypeParamses()
        {
            // reset
            foreach (FEMeshTypeParams p in FEMeshTypeParams)
            {
                p.Id = 0;
            }

            // reindex
            foreach (FEMeshTypeParams p in FEMeshTypeParams)
            {
                if (!idQueue_.TryDequeue(out long id))
                    continue; // no more free indices

                p.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all feMesh advanced params.
        /// </summary>
        private void reindexFeMeshAdvancedParamses()
        {
            // reset
            foreach (FEMeshAdvancedParams p in FEMeshAdvancedParams)
            {
                p.Id = 0;
            }

            // reindex
            foreach (FEMeshAdvancedParams p in FEMeshAdvancedParams)
            {
                if (!idQueue_.TryDequeue(out long id))
                    continue; // no more free indices

                p.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all feMesh extrusion params.
        /// </summary>
        private void reindexFeMeshExtrusionParamses()
        {
            // reset
            foreach (FEMeshExtrusionParams p in FEMeshExtrusionParams)
            {
                p.Id = 0;
            }

            // reindex
            foreach (FEMeshExtrusionParams p in FEMeshExtrusionParams)
            {
                if (!idQueue_.TryDequeue(out long id))
                    continue; // no more free indices

                p.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex materials
        /// </summary>
        private void reindexMaterials(Material activeMaterial)
        {
            // A non-null activeMaterial is skipped in both loops, so it keeps its id and name
            // unchanged. With null, every material is cleared.
            foreach (Material m in Materials.Where(m => m != activeMaterial))
            {
                m.Id = 0;
                // The name is cleared together with the id. A material that then finds the queue
                // empty keeps Id 0 and an empty name.
                m.Name = "";
            }

            foreach (Material m in Materials.Where(m => m != activeMaterial))
            {
                // On the materials-only path the queue holds only the materials' existing positive
                // ids. So a material that held 0 before can stay at 0 once the others have used up
                // the queue.
                if (!idQueue_.TryDequeue(out long id))
                    continue; // no more free indices

                // The new name is built from the runtime type name, so two materials of the same
                // type differ only in their id suffix.
                var name = m.GetType().Name;
                // The pattern inserts "_" between a non-uppercase character and an uppercase
                // letter, and between a letter and a non-letter, then lowercases the result. For
                // example, a type named SteelBar becomes "steel_bar".
                name = Regex.Replace(name, @"(?<=[^A-Z])(?=[A-Z])|(?<=[A-Za-z])(?=[^A-Za-z])", "_").ToLower();

                m.Id = id;
                // The id is appended to the name, so with id 12 the SteelBar example is named
                // "steel_bar-id12". Names therefore stay unique as long as the ids are unique.
                m.Name = name + "-id" + id;
            }

            // set next id
            reindexIndex();
        }

        #endregion

        #region Analytic model methods

        /// <summary>
        ///     Reindex all analytic conditions.
        /// </summary>
        private void reindexAmConditions()
        {
            // Conditions follow the same pattern: clear every id, then hand out queued ids in
            // collection order. Any surplus keeps 0.
            foreach (AmCondition f in AmConditions)
                f.Id = 0;
            foreach (AmCondition f in AmConditions)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                f.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all analytic selections.
        /// </summary>
        private void reindexAmSelections()
        {
            foreach (AmSelection f in AmSelections)
                f.Id = 0;
            foreach (AmSelection f in AmSelections)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                f.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all analytic load cases.
        /// </summary>
        private void reindexAmLoadCases()
        {
            // reset
            foreach (AmLoadCase l in AmLoadCases)
            {
                l.Id = 0;
            }

            // reindex
            foreach (AmLoadCase l in AmLoadCases)
            {
                // The out variable is typed long here, matching the queue's element type, where
                // other loops use var.
                if (!idQueue_.TryDequeue(out long id))
                    continue; // no more free indices

                l.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all analytic monitors.
        /// </summary>
        private void reindexAmMonitors()
        {
            // reset
            foreach (AmMonitor f in AmMonitors)
            {
                f.Id = 0;
            }

            // reindex
            foreach (AmMonitor f in AmMonitors)
            {
                if (!idQueue_.TryDequeue(out long id))
                    continue; // no more free indices

                f.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all analytic parameters.
        /// </summary>
        private void reindexAmParameters()
        {
            // Parameters are renumbered in AmParameters enumeration order, after the analytic
            // monitors.
            foreach (AmParameters f in AmParameters)
                f.Id = 0;
            foreach (AmParameters f in AmParameters)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                f.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all analytic tasks.
        /// </summary>
        private void reindexAmTasks()
        {
            foreach (AmTask f in AmTasks)
                f.Id = 0;
            foreach (AmTask f in AmTasks)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                f.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all analytic functions.
        /// </summary>
        private void reindexAmFunctions()
        {
            foreach (AmFunction f in AmFunctions)
                f.Id = 0;
            foreach (AmFunction f in AmFunctions)
            {
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                f.Id = id;
            }

            // set next id
            reindexIndex();
        }

        /// <summary>
        ///     Reindex all analytic construction processes.
        /// </summary>
        private void reindexAmConstructionProcesses()
        {
            foreach (AmConstructionProcess f in AmConstructionProcesses)
                f.Id = 0;
            foreach (AmConstructionProcess f in AmConstructionProcesses)
            {
                // Construction processes are the last kind in ReindexAll. They get whatever ids
                // remain in the queue, or 0 if none remain.
                if (!idQueue_.TryDequeue(out var id)) continue; // no more free indices

                f.Id = id;
            }

            // set next id
            reindexIndex();
        }

        #endregion

        /// <summary>
        ///     Queue all indices in order to enumerate objects from 1.
        /// </summary>
        private void queueAllIndices()
        {
            // empty queue
            while (idQueue_.TryDequeue(out _)) { }
            // The queue is refilled with every id below the current counter, and counting starts
            // over from 1. Entities then take ids from the queue in order, starting at 1.
            for (long i = 1; i < nextId_; i++)
                idQueue_.Enqueue(i);
            // The counter restarts at 1, while the queue still holds every old id in ascending
            // order for the reindex methods to take.
            nextId_ = 1;
        }

        /// <summary>
        /// Prepares the queue for material renumbering only. Ids of 0 are left out, and sorting
        /// means the first material in collection order gets the smallest existing id. For example,
        /// materials holding 10007, 10003 and 0 queue up 10003 and 10007, and the third material is
        /// left without an id. Duplicate ids are queued twice.
        /// </summary>
        private void queueMaterialsIndices()
        {
            // empty queue
            while (idQueue_.TryDequeue(out _)) { }
            // Only the ids the materials already hold are queued, and the counter is kept, so
            // materials cannot take an id held by another entity. It is reached only from the
            // materials-only path.
            foreach (var id in Materials.Select(m => m.Id).Where(i => i > 0).OrderBy(i => i))
                idQueue_.Enqueue(id);
        }
    }
}
