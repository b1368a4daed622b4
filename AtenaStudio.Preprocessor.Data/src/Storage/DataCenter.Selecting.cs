/*
 * Sets the selection flag on every object of the data center's collections, grouped into geometric
 * collections and all the others, and can also select only geometric objects that have a geometric
 * duplicate. Each bulk setter takes an optional list of collections to skip, tested by LINQ
 * Contains, and a null list skips none. The geometry-only pass is shared: SetSelectedAll runs it
 * last and then raises SelectOrUnselectAllWasDone once. SetSelectedAllGmObjects itself raises
 * nothing, so the public geometry wrappers raise the event themselves. GetCollections is a lazy
 * filter over the internal collection list by collection type.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Storage
{
    public sealed partial class DataCenter : ObservableObject
    {
        /// <summary>
        /// Visits the six geometric collections in a fixed order, interfaces 3d and 2d, solids,
        /// surfaces, curves, points, and calls SetSelected on each object of every collection not
        /// listed in except. It raises no event, so callers must raise SelectOrUnselectAllWasDone
        /// after it, as SetSelectedAll, SelectAllGmObjects and UnselectAllGmObjects do.
        /// </summary>
        public void SetSelectedAllGmObjects(bool status, params IPreprocessorCollection[] except)
        {
            //Gm
            if (except == null || !except.Contains(GmInterfaces3d))
                foreach (GmInterface3d interface3d1 in (AVLObservableDictionary<int, GmInterface3d>)this.GmInterfaces3d)
                    interface3d1.SetSelected(status);
            if (except == null || !except.Contains(GmInterfaces2d))
                foreach (GmInterface2d interface2d1 in (AVLObservableDictionary<int, GmInterface2d>)this.GmInterfaces2d)
                    interface2d1.SetSelected(status);
            if (except == null || !except.Contains(GmSolids))
                foreach (GmSolid solid1 in (AVLObservableDictionary<int, GmSolid>)this.GmSolids)
                    solid1.SetSelected(status);
            if (except == null || !except.Contains(GmSurfaces))
                foreach (GmSurface surface1 in (AVLObservableDictionary<int, GmSurface>)this.GmSurfaces)
                    surface1.SetSelected(status);
            if (except == null || !except.Contains(GmCurves))
                foreach (GmCurve curve1 in (AVLObservableDictionary<int, GmCurve>)this.GmCurves)
                    curve1.SetSelected(status);
            if (except == null || !except.Contains(GmPoints))
                foreach (GmPoint point1 in (AVLObservableDictionary<int, GmPoint>)this.GmPoints)
                    point1.SetSelected(status);
        }

        /// <summary>
        /// Applies the same skip rule to every non-geometric collection (mesh parameters, element
        /// types, conditions, load cases, materials, monitors, global parameters, layers,
        /// functions, parameters, plugins, tasks, selections, construction processes), then
        /// delegates geometry with the same except list.
        /// </summary>
        public void SetSelectedAll(bool status, params IPreprocessorCollection[] except)
        {
            //Mesh Size
            if (except == null || !except.Contains(this.FEMeshSizeParams))
                foreach (FEMeshSizeParams msp in this.FEMeshSizeParams)
                    msp.SetSelected(status);

            //Elem Type
            if (except == null || !except.Contains(FEMeshTypeParams))
                foreach (FEMeshTypeParams tp in FEMeshTypeParams)
                    tp.SetSelected(status);

            if (except == null || !except.Contains(FEMeshAdvancedParams))
                foreach (FEMeshAdvancedParams feadvpar in FEMeshAdvancedParams)
                    feadvpar.SetSelected(status);

            // Extrusion parameters
            if (except == null || !except.Contains(FEMeshExtrusionParams))
                foreach (FEMeshExtrusionParams extpar in this.FEMeshExtrusionParams)
                    extpar.SetSelected(status);

            //Element Types
            if (except == null || !except.Contains(this.ElementTypes))
                foreach (ElementType elementType in (AVLObservableDictionary<int, ElementType>)this.ElementTypes)
                    elementType.SetSelected(status);
            
            //FeCondition
            if (except == null || !except.Contains(this.AmConditions))
                foreach (AmCondition feCondition in (AVLObservableDictionary<int, AmCondition>)this.AmConditions)
                    feCondition.SetSelected(status);
            //FeLoadCase
            if (except == null || !except.Contains(this.AmLoadCases))
                foreach (AmLoadCase loadCase in (AVLObservableDictionary<int, AmLoadCase>)this.AmLoadCases)
                    loadCase.SetSelected(status);
            //Material
            if (except == null || !except.Contains(this.Materials))
                foreach (Material material in (AVLObservableDictionary<int, Material>)this.Materials)
                    material.SetSelected(status);
            //Monitor
            if (except == null || !except.Contains(this.AmMonitors))
                foreach (AmMonitor feMonitor in (AVLObservableDictionary<int, AmMonitor>)this.AmMonitors)
                    feMonitor.SetSelected(status);
            //Global Param
            if (except == null || !except.Contains(this.GlobalParameters))
                foreach (GlobalParameter globalParameter in (AVLObservableDictionary<int, GlobalParameter>)this.GlobalParameters)
                    globalParameter.SetSelected(status);
            //Layer
            if (except == null || !except.Contains(Layers))
                foreach (Layer layer in (AVLObservableDictionary<int, Layer>)Layers)
                    layer.SetSelected(status);
            //Function
            if (except == null || !except.Contains(this.AmFunctions))
                foreach (AmFunction amFunction in (AVLObservableDictionary<int, AmFunction>)this.AmFunctions)
                    amFunction.SetSelected(status);
            //AmParams
            if (except == null || !except.Contains(this.AmParameters))
                foreach (AmParameters amParameters in (AVLObservableDictionary<int, AmParameters>)this.AmParameters)
                    amParameters.SetSelected(status);
            //Plugin
            if (except == null || !except.Contains(this.Plugins))
                foreach (Plugin plugin in (AVLObservableDictionary<int, Plugin>)this.Plugins)
                    plugin.SetSelected(status);
            //Task
            if (except == null || !except.Contains(AmTasks))
                foreach (AmTask feTask in (AVLObservableDictionary<int, AmTask>)AmTasks)
                    feTask.SetSelected(status);
            //Selection
            if (except == null || !except.Contains(AmSelections))
                foreach (AmSelection feSelection in (AVLObservableDictionary<int, AmSelection>)AmSelections)
                    feSelection.SetSelected(status);
            //ConstructionProcess
            if (except == null || !except.Contains(AmConstructionProcesses))
                foreach (AmConstructionProcess constructionProcess in (AVLObservableDictionary<int, AmConstructionProcess>)AmConstructionProcesses)
                    constructionProcess.SetSelected(status);


            //Gm coll
            SetSelectedAllGmObjects(status, except);


            // The event fires once, after every collection including geometry has been updated.
            SelectOrUnselectAllWasDone?.Invoke();
        }

        /// <summary>
        /// Select all except opened param form.
        /// </summary>
        public void SelectAll(params IPreprocessorCollection[] except)
        {
            // The except list is passed through unchanged, so a collection shown in an open
            // parameter form keeps its current selection state.
            SetSelectedAll(true, except);
        }


        /// <summary>
        /// Unselect all except opened param form.
        /// </summary>
        public void UnselectAll(params IPreprocessorCollection[] except)
        {
            SetSelectedAll(false, except);
        }


        /// <summary>
        /// Select all except opened param form.
        /// </summary>
        public void SelectAllGmObjects(params IPreprocessorCollection[] except)
        {
            // Only geometric collections change here; other collections keep their selection
            // state.
            SetSelectedAllGmObjects(true, except);
            SelectOrUnselectAllWasDone?.Invoke();
        }
        /// <summary>
        /// Select only geometricaly same geometrical elements.
        /// </summary>
        public void FilterOnlySelectedGmDuplicities(Dictionary<GmObject, List<GmObject>> selectedDuplicitiesMap)
        {
            
            // Only objects listed in their collections are compared, so the inner vertices and
            // segments of compound curves are never marked as duplicates.
            GmPoint[] points = this.GmPoints.Where(point => point.IsVisibleInCollection).ToArray();
            // Each array is materialized before UnselectAllGmObjects runs, so the sets to compare
            // are fixed before any selection change.
            GmCurve[] curves = this.GmCurves.Where(curve => curve.IsVisibleInCollection).ToArray();
            GmSurface[] surfaces = this.GmSurfaces.Where(surface => surface.IsVisibleInCollection).ToArray();
            GmSolid[] solids = this.GmSolids.Where(solid => solid.IsVisibleInCollection).ToArray();
            GmInterface2d[] interfaces2d = this.GmInterfaces2d.Where(interf2d => interf2d.IsVisibleInCollection).ToArray();
            GmInterface3d[] interfaces3d = this.GmInterfaces3d.Where(interf3d => interf3d.IsVisibleInCollection).ToArray();

            // Clearing geometry selection first leaves only the objects that selectGmDuplicities
            // marks as selected. This raises SelectOrUnselectAllWasDone, and the later Select
            // calls do not raise it again.
            UnselectAllGmObjects();

            // Each call compares objects of one collection only, so a point is never paired with a
            // curve. All six calls share the same map, so groups from every type end up in one
            // dictionary.
            selectGmDuplicities(points, selectedDuplicitiesMap);
            selectGmDuplicities(curves, selectedDuplicitiesMap);
            selectGmDuplicities(surfaces, selectedDuplicitiesMap);
            selectGmDuplicities(solids, selectedDuplicitiesMap);
            selectGmDuplicities(interfaces2d, selectedDuplicitiesMap);
            selectGmDuplicities(interfaces3d, selectedDuplicitiesMap);
        }

        /// <summary>
        /// Select geometricaly duplicit geometry objects in passed array. Selected duplicities are stored in map.
        /// </summary>
        /// <typeparam name="T">Type derived from GmObject.</typeparam>
        /// <param name="geometry">Geometry array.</param>
        /// <param name="selectedDuplicitiesMap">Map for storing duplicities.</param>
        private void selectGmDuplicities<T>( T[] geometry, Dictionary<GmObject, List<GmObject>> selectedDuplicitiesMap) where T: GmObject
        {
            // Checks every unordered pair once, because b starts after a. For n objects that is
            // n(n-1)/2 calls to IsGeometricallySameAs, so the cost grows with the square of the
            // collection size.
            for (int a = 0; a < geometry.Length; a++)
            {
                GmObject firstElem = geometry[a];
                for (int b = a + 1; b < geometry.Length; b++)
                {
                    GmObject secondElem = geometry[b];
                    if (firstElem.IsGeometricallySameAs(secondElem))
                    {
                        // Both members of a matching pair are selected even when
                        // selectedDuplicitiesMap is null. The map only records the groups.
                        firstElem.Select();
                        secondElem.Select();
                        if (selectedDuplicitiesMap != null)
                        {
                            // The map groups duplicates under a key object, and the key itself is
                            // not stored in its own list. Only the value lists are searched here,
                            // so a group is found only when firstElem was earlier recorded as a
                            // duplicate of some key.
                            GmObject dictKey = null;
                            foreach (KeyValuePair<GmObject, List<GmObject>> keyValuePair in selectedDuplicitiesMap)
                            {
                                if (keyValuePair.Value.Contains(firstElem))
                                {
                                    dictKey = keyValuePair.Key;
                                    break;
                                }
                            }

                            // Example with three identical points P0, P1, P2. Pair (0,1): no list
                            // holds P0, so map[P0] = [P1]. Pair (0,2): still no list holds P0, so
                            // P2 is appended and map[P0] = [P1, P2]. Pair (1,2): the list of P0
                            // holds P1, so dictKey is P0, and P2 is already present and is
                            // skipped.
                            if (dictKey != null)
                            {
                                if (!selectedDuplicitiesMap[dictKey].Contains(secondElem))
                                    selectedDuplicitiesMap[dictKey].Add(secondElem);
                            }
                            else
                            {
                                // When firstElem is already a key, as P0 is at pair (0,2), its
                                // existing list is reused rather than replaced, so earlier
                                // duplicates stay recorded.
                                if (!selectedDuplicitiesMap.ContainsKey(firstElem))
                                    selectedDuplicitiesMap[firstElem] = new List<GmObject>();
                                selectedDuplicitiesMap[firstElem].Add(secondElem);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        ///Unselect GmObjects.
        /// </summary>
        public void UnselectAllGmObjects(params IPreprocessorCollection[] except)
        {
            // Unlike SetSelectedAllGmObjects, this wrapper notifies listeners, so it also suits
            // callers such as FilterOnlySelectedGmDuplicities.
            SetSelectedAllGmObjects(false, except);
            SelectOrUnselectAllWasDone?.Invoke();
        }
        /// <summary>
        /// Enumerates collections by types.
        /// </summary>
        public IEnumerable<IPreprocessorCollection> GetCollections(IEnumerable<CollectionDataTypes> types)
        {
            // This is an iterator: nothing is filtered until the result is enumerated, and every
            // enumeration walks _collections again.
            foreach (IPreprocessorCollection c in _collections)
            {
                // The types sequence is searched once per collection. A lazily built sequence is
                // therefore enumerated many times, and an empty one yields nothing.
                if (types.Contains(c.CollectionType)) yield return c;
            }
        }
    }
}
