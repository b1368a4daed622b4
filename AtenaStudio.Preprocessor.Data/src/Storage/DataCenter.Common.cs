/*
 * Holds DataCenter's project-wide work: listing every stored entity, attaching change handlers to
 * its collections, writing and reading them as XML, and passing on selection, focus, layer and
 * undo/redo notifications. Most loops run over the private lists _collections, _gmCollections,
 * _feMeshCollections and _amCollections. Every entry in _collections therefore gets the same dirty
 * tracking, added-item batching and undo/redo trimming and clearing. Change events on the grouped
 * lists refresh the aggregate counters and raise GeometryCollectionChanged,
 * FEMeshCollectionChanged or AnalysesCollectionChanged. Several handlers check ActiveState flags,
 * so loading, importing, scripting and undo/redo skip per-item work or show messages differently.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Storage
{
    public sealed partial class DataCenter : ObservableObject
    {
        /// <summary>
        /// Возвращает все объекты реализующие IProjectEntity.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IProjectEntity> GetAllEntities()
        {
            // The iterator is lazy, so each enumeration reads the collections as they are at that
            // moment. Items come in a fixed order: geometry first, then profiles, mesh parameters,
            // element types, materials, analysis objects, layers and plugins.
            foreach (var item in GmPoints) yield return item;
            foreach (var item in GmCurves) yield return item;
            foreach (var item in GmSurfaces) yield return item;
            foreach (var item in GmSolids) yield return item;
            foreach (var item in GmInterfaces2d) yield return item;
            foreach (var item in GmInterfaces3d) yield return item;

            foreach (var item in Profiles) yield return item;

            foreach (var item in FEMeshSizeParams) yield return item;
            foreach (var item in FEMeshTypeParams) yield return item;
            foreach (var item in FEMeshAdvancedParams) yield return item;
            foreach (var item in FEMeshExtrusionParams) yield return item;

            foreach (var item in ElementTypes) yield return item;
            foreach (var item in Materials) yield return item;

            foreach (var item in AmTasks) yield return item;
            foreach (var item in AmConditions) yield return item;
            foreach (var item in AmLoadCases) yield return item;
            foreach (var item in AmMonitors) yield return item;
            foreach (var item in AmParameters) yield return item;
            foreach (var item in AmFunctions) yield return item;
            foreach (var item in AmConstructionProcesses) yield return item;
            foreach (var item in AmSelections) yield return item;

            foreach (var item in Layers) yield return item;

            foreach (var item in Plugins) yield return item;
        }

        /// <summary>
        /// Goes through the static Instance rather than this, so it fills the sub-collections of
        /// whichever DataCenter is currently registered as the instance.
        /// </summary>
        public void AddAllItemsToSubCollections()
        {
            Instance.Materials.AddAllItemsToSubCollections();
            Instance.ElementTypes.AddAllItemsToSubCollections();

            Instance.FEMeshSizeParams.AddAllItemsToSubCollections();
            Instance.FEMeshTypeParams.AddAllItemsToSubCollections();
            Instance.FEMeshAdvancedParams.AddAllItemsToSubCollections();
            Instance.FEMeshExtrusionParams.AddAllItemsToSubCollections();

            Instance.Profiles.AddAllItemsToSubCollections();
        }

        /// <summary>
        /// increment is the number of points about to be added. For example, with a limit of 100
        /// and 95 existing points, an increment of 10 gives 105, so the check fails and returns
        /// false. Outside demo mode the method always returns true, whatever the count.
        /// </summary>
        public static bool CheckDemoModeLimits(int increment = 0)
        {
            if (ActiveState.AtenaMode == AtenaMode.Demo && Instance.GmPoints.Count + increment > MaxPointsCountInDemo)
            {
                string msg = $"Your demo licence supports only {MaxPointsCountInDemo} number of points.\nPlease, contact us to get more information about new licence.";
                // When no loading, importing or scripting is running, the message is shown in a
                // box. During those operations it goes only to the message log, so batch work is
                // not interrupted by a dialog.
                if (!ActiveState.Deserializing && !ActiveState.Importing && !ActiveState.Scripting)
                {
                    AtenaStudio.Preprocessor.Messaging.MessageBoxStd.Fatal(msg);
                }
                else
                {
                    AtenaStudio.Preprocessor.Messaging.MessageLoggingCenter.Instance.FatalMessage(msg);
                }
                return false;
            }
            return true;
        }

        private void GmCurves_PreprocessorItemAdded(IProjectEntity obj)
        {
            // Child links are not loaded during deserialization or undo/redo. For loading,
            // Deserialize instead calls LinkAll after every collection has been read.
            if (!ActiveState.Deserializing && !ActiveState.UndoRedoInProcess)
                (obj as GmCurve).LoadChildrenLinksFromCcGeometry();
        }

        private void GmSurfaces_PreprocessorItemAdded(IProjectEntity obj)
        {
            if (!ActiveState.Deserializing && !ActiveState.UndoRedoInProcess)
                (obj as GmSurface).LoadChildrenLinksFromCcGeometry();
        }

        private void GmSolids_PreprocessorItemAdded(IProjectEntity obj)
        {
            if (!ActiveState.Deserializing && !ActiveState.UndoRedoInProcess)
                (obj as GmSolid).LoadChildrenLinksFromCcGeometry();
        }

        private void GmInterfaces2d_PreprocessorItemAdded(IProjectEntity obj)
        {
            if (!ActiveState.Deserializing && !ActiveState.UndoRedoInProcess)
                (obj as GmInterface2d).LoadChildrenLinksFromCcGeometry();
        }

        private void GmInterfaces3d_PreprocessorItemAdded(IProjectEntity obj)
        {
            if (!ActiveState.Deserializing && !ActiveState.UndoRedoInProcess)
                (obj as GmInterface3d).LoadChildrenLinksFromCcGeometry();
        }

        public void RaiseAllCollectionAndPropertyChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs args)
        {
            foreach (var item in _collections)
            {
                item.RaiseCollectionAndPropertyChanged(args);
            }
        }

        /// <summary>
        /// Recomputes the total from all six geometry collections on every change, so it never
        /// drifts. For example, 10 points and 4 curves with the others empty gives 14. It also
        /// marks the bounding box as stale before raising GeometryCollectionChanged.
        /// </summary>
        private void GmCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            GmObjectsCount = GmPoints.Count + GmCurves.Count + GmSurfaces.Count + GmSolids.Count +
                           GmInterfaces2d.Count + GmInterfaces3d.Count;
            NeedToUpdateBoundingBox = true;
            OnGeometryCollectionChanged();
        }

        private void OnGeometryCollectionChanged()
        {
            GeometryCollectionChanged?.Invoke();
        }

        /// <summary>
        /// Mesh parameter changes also mark the bounding box as needing an update, just as geometry
        /// changes do.
        /// </summary>
        private void FEMeshParamsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            FEMeshParamsCount = FEMeshSizeParams.Count + FEMeshTypeParams.Count + FEMeshAdvancedParams.Count + FEMeshExtrusionParams.Count;
            NeedToUpdateBoundingBox = true;
            OnFEMeshParamsCollectionChanged();
        }

        private void OnFEMeshParamsCollectionChanged()
        {
            FEMeshCollectionChanged?.Invoke();
        }

        /// <summary>
        /// Unlike the geometry and mesh handlers, this one leaves the bounding box flag alone.
        /// AmSelections is listed in GetAllEntities but is not part of this sum.
        /// </summary>
        private void AmCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            AmObjectsCount = AmTasks.Count + AmConditions.Count + AmLoadCases.Count +
                AmMonitors.Count + AmParameters.Count + AmFunctions.Count + AmConstructionProcesses.Count;
            OnAnalysesCollectionChanged();
        }

        private void OnAnalysesCollectionChanged()
        {
            AnalysesCollectionChanged?.Invoke();
        }

        /// <summary>
        /// The handlers added here must match the ones removed in
        /// UnregisterCollectionChangedListeners. A C# event subscribed twice calls its handler
        /// twice, so calling this method again without unregistering doubles every notification.
        /// </summary>
        private void RegisterCollectionChangedListeners()
        {
            foreach (var item in _collections)
            {
                item.CollectionChanged += SomeCollectionChanged;
                item.ItemAdded += CollectionItemAdded;
            }

            foreach (var item in _gmCollections)
            {
                item.CollectionChanged += GmCollectionChanged;
            }

            foreach (var item in _feMeshCollections)
            {
                item.CollectionChanged += FEMeshParamsCollectionChanged;
            }

            foreach (var item in _amCollections)
            {
                item.CollectionChanged += AmCollectionChanged;
            }
        }

        private void UnregisterCollectionChangedListeners()
        {
            foreach (var item in _collections)
            {
                item.CollectionChanged -= SomeCollectionChanged;
                item.ItemAdded -= CollectionItemAdded;
            }

            foreach (var item in _gmCollections)
            {
                item.CollectionChanged -= GmCollectionChanged;
            }

            foreach (var item in _feMeshCollections)
            {
                item.CollectionChanged -= FEMeshParamsCollectionChanged;
            }

            foreach (var item in _amCollections)
            {
                item.CollectionChanged -= AmCollectionChanged;
            }
        }

        /// <summary>
        /// The undo/redo service reports the record it dropped, and each collection is told to trim
        /// its own stack to match, so the per-collection stacks stay in step with the global one.
        /// </summary>
        private void UndoRedo_SizeOfRedoStackLimited(Commands.UndoRedoGlobalStackRecord record)
        {
            foreach (var item in _collections)
            {
                item.DecreaseSizeOfRedoStack(record);
            }
        }

        private void UndoRedo_SizeOfUndoStackLimited(Commands.UndoRedoGlobalStackRecord record)
        {
            foreach (var item in _collections)
            {
                item.DecreaseSizeOfUndoStack(record);
            }
        }

        /// <summary>
        /// Any change to any collection marks the project as unsaved. The one exception is the undo
        /// that follows a cancelled operation, which must not make the project look modified.
        /// </summary>
        private void SomeCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!ActiveState.UndoAfterCancel) PreProject.Instance.NeedToSave = true;
        }

        private void GmCollectionChanged(object sender, System.EventArgs e)
        {
            NeedToUpdateBoundingBox = true;
        }

        /// <summary>
        /// Items are collected only while ActiveState.DataCenter_SaveAddedItemsToList is set.
        /// Whoever sets that flag is responsible for reading BatchOfAddedItems.
        /// </summary>
        private void CollectionItemAdded(IProjectEntity obj)
        {
            if (ActiveState.DataCenter_SaveAddedItemsToList) BatchOfAddedItems.Add(obj);
        }

        private void AmObject_IsSelectedChanged(object sender, EventArgs e)
        {
            IsSelectedChanged?.Invoke(sender as IProjectEntity);
            // Raising the change for SelectedAmObjects lets bindings on the analysis selection
            // list re-query it after any analysis object's selection flips.
            RaisePropertyChanged(() => SelectedAmObjects);
        }

        private void GmObject_IsSelectedChanged(object sender, EventArgs e)
        {
            IsSelectedChanged?.Invoke(sender as IProjectEntity);
            RaisePropertyChanged(() => SelectedGmObjects);
        }

        /// <summary>
        /// Used for objects that have no dedicated selected-objects list, so only the generic event
        /// is raised.
        /// </summary>
        private void Other_IsSelectedChanged(object sender, EventArgs e)
        {
            IsSelectedChanged?.Invoke(sender as IProjectEntity);
        }

        private void GmObject_IsFocusedChanged(object sender, EventArgs e)
        {
            IsFocusedChanged?.Invoke(sender as IDrawable);
        }

        /// <summary>
        /// Очищает стек redo у всех объектов с которыми можно сделать Undo/Redo System.Collections.Generic.IEnumerable.
        /// </summary>
        public void ClearRedo(object sender, System.EventArgs e)
        {
            foreach (var item in _collections)
            {
                item.ClearRedo();
            }
        }

        /// <summary>
        /// Очищает стеки конкретного экземпляра Undo/Redo для всех объектов System.Collections.Generic.IEnumerable.
        /// </summary>
        public void ClearUndoRedo(object sender, System.EventArgs e)
        {
            // While clearing for its own sender, the method detaches itself from UndoRedoClearAll
            // around the ClearAll call and reattaches afterwards. That way, if ClearAll raises
            // UndoRedoClearAll, this handler is not run again from inside itself. When another
            // sender calls it, only the per-collection stacks are cleared.
            if (sender == this)
            {
                Commands.UndoRedo.Instance.UndoRedoClearAll -= ClearUndoRedo;
                Commands.UndoRedo.Instance.ClearAll();
            }
            foreach (var item in _collections)
            {
                item.ClearUndoRedo();
            }
            if (sender == this)
            {
                Commands.UndoRedo.Instance.UndoRedoClearAll += ClearUndoRedo;
            }
        }

        /// <summary>
        /// Вызывается при изменении <see cref="Layer.IsVisible"/>.
        /// Вызывает метод <see cref="Layer_IsVisibleFrozenChanged(Layer, string)"/>.
        /// </summary>
        private void Layer_IsVisibleChanged(object sender, System.EventArgs e)
        {
            Layer_IsVisibleFrozenChanged(sender as Layer, nameof(GmObject.IsLayerVisible));
        }

        /// <summary>
        /// Вызывается при изменении <see cref="Layer.IsFrozen"/>.
        /// Вызывает метод <see cref="Layer_IsVisibleFrozenChanged(Layer, string)"/>.
        /// </summary>
        private void Layer_IsFrozenChanged(object sender, System.EventArgs e)
        {
            Layer_IsVisibleFrozenChanged(sender as Layer, nameof(GmObject.IsFrozen));
        }

        /// <summary>
        /// Вызывает <see cref="GmObject.RaisePropertyChanged(string, bool)"/>
        /// у всех объектов на слое и на всех дочерних слоях.
        /// </summary>
        private void Layer_IsVisibleFrozenChanged(Layer layer, string propertyName)
        {
            // Walks the layer tree with an explicit stack instead of recursion. Each popped layer
            // notifies its own geometry and then pushes its children. Children are therefore
            // visited in reverse order of ChildNodes, which does not matter here because every
            // layer is reached exactly once in a tree.
            System.Collections.Generic.Stack<Layer> layersStack = new System.Collections.Generic.Stack<Layer>();
            layersStack.Push(layer);
            while (layersStack.Count > 0)
            {
                var tempLayer = layersStack.Pop();
                foreach (var item in tempLayer.AllGeometry)
                {
                    // The property name passed in is IsLayerVisible or IsFrozen. Each geometry
                    // object re-reads it from its layer, so no state is copied here.
                    item.RaisePropertyChanged(propertyName, true);
                }

                if (tempLayer.HasChildNodes)
                {
                    foreach (var item in tempLayer.ChildNodes)
                    {
                        layersStack.Push(item);
                    }
                }
            }
        }

        /// <summary>
        /// Записывает данные объекта в xml-объект.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            // Produces a Data element that holds a Geometry element wrapping the geometry
            // collections, followed by every other collection written directly under Data.
            // Deserialize expects this same layout.
            writer.WriteStartElement(XmlTagNames.Data);

            writer.WriteStartElement(XmlTagNames.Geometry);
            foreach (var item in Geometry)
            {
                if (item is ISerializableCollection z) z.Serialize(writer);
            }
            writer.WriteEndElement();

            // Except removes the geometry collections so they are not written a second time
            // outside the Geometry element. Collections that do not implement
            // ISerializableCollection are silently left out.
            foreach (var item in _collections.Except(Geometry))
            {
                if (item is ISerializableCollection z) z.Serialize(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Заполняет данные объекта из xml-объекта.
        /// </summary>
        public void Deserialize(System.Xml.Linq.XElement element, DoWorkEventArgs e)
        {
            if (element != null)
            {
                // Cancellation is checked once before anything is read and again before each
                // collection. After a break inside a loop, the follow-up steps at the end still
                // run on whatever was loaded so far.
                if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                var geomel = element.Element(XmlTagNames.Geometry);
                // In demo mode, the point elements in the file are counted before anything is
                // loaded. Too many points replaces the data with the default items and returns
                // early without setting e.Cancel.
                if (ActiveState.AtenaMode == AtenaMode.Demo && geomel != null)
                {
                    var gmpointsel = geomel.Element(AttributeHelper.GetSerializeName(typeof(GmPointsCollection)));
                    if (gmpointsel != null)
                    {
                        var gmpointel = gmpointsel.Elements(AttributeHelper.GetSerializeName(typeof(GmPoint)));
                        if (gmpointel != null && !CheckDemoModeLimits(gmpointel.Count()))
                        {
                            AtenaStudio.Preprocessor.Data.DataHelper.AddDefaultItemsToDataCenter(true);
                            return;
                        }
                    }
                }
                // GlobalParameters is read from the Data element before the geometry. It is then
                // excluded from the loop below so it is not read twice.
                GlobalParameters.DeserializeFrom(element, e); // Здесь десериализуется объект GlobalParameters, не входящий в коллекцию Geometry.
                if (geomel != null)
                {
                    foreach (var item in Geometry)
                    {
                        if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending)
                        {
                            e.Cancel = true;
                            break;
                        }
                        if (item is ISerializableCollection z)
                            z.DeserializeFrom(geomel, e);
                    }
                }
                // The exclusion list is the geometry collections plus GlobalParameters, so each
                // collection is read exactly once, either from the Geometry element or from the
                // Data element.
                var all = new System.Collections.Generic.List<IPreprocessorCollection>(Geometry);
                all.Add(GlobalParameters);
                foreach (var item in _collections.Except(all))
                {
                    if (ActiveState.DeserializingImportingWorker != null && ActiveState.DeserializingImportingWorker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                    if (item is ISerializableCollection z)
                        z.DeserializeFrom(element, e);
                }
                // These steps run only after every collection has been read. LinkAll sits between
                // the two load-case calls, so the spring load case is added before links are
                // resolved and the transport load case after. Invalid geometry is then removed,
                // and expression results are recomputed on the final data.
                AmLoadCase.AddLoadCaseForSpring(false, null);
                LinkAll();
                AmLoadCase.AddLoadCaseForTransportToTask();
                EntitiesDeleteHelper_New.DeleteInvalidGeometry();
                UpdateAllExpressionResults();
            }
        }

        /// <summary>
        /// Возвращает список выбранных объектов указанного типа.
        /// </summary>
        public System.Collections.Generic.IEnumerable<GmObject> GetSelectedGmObjects(GmObjectType type)
        {
            // Returns null for any type outside the six geometry kinds, so callers must check for
            // null before enumerating.
            switch (type)
            {
                case GmObjectType.Point:
                    return SelectedGmPoints;
                case GmObjectType.Curve:
                    return SelectedGmCurves;
                case GmObjectType.Surface:
                    return SelectedGmSurfaces;
                case GmObjectType.Solid:
                    return SelectedGmSolids;
                case GmObjectType.Interface2d:
                    return SelectedGmInterfaces2d;
                case GmObjectType.Interface3d:
                    return SelectedGmInterfaces3d;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Возвращает список выделенных (highlighted) объектов указанного типа.
        /// </summary>
        public System.Collections.Generic.IEnumerable<GmObject> GetHighlightedGmObjects(GmObjectType type)
        {
            // Works like GetSelectedGmObjects but reads the highlighted lists, and likewise
            // returns null for unmatched types.
            switch (type)
            {
                case GmObjectType.Point:
                    return HighlightedGmPoints;
                case GmObjectType.Curve:
                    return HighlightedGmCurves;
                case GmObjectType.Surface:
                    return HighlightedGmSurfaces;
                case GmObjectType.Solid:
                    return HighlightedGmSolids;
                case GmObjectType.Interface2d:
                    return HighlightedGmInterfaces2d;
                case GmObjectType.Interface3d:
                    return HighlightedGmInterfaces3d;
                default:
                    return null;
            }
        }
    }
}
