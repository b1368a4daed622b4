/*
 * Keeps four typed observable lists of mesh-size parameters (point, curve, surface and solid) in
 * step with the main collection of FEMeshSizeParams items. Each add, remove, replace and clear
 * override checks an item's runtime type and applies the same change to the matching list. Items
 * that match none of the four kinds are left out of every list. Adds go through AddOrInsert with
 * the item's Id, and a replacement keeps the old item's position. The set of serializable item
 * types is rebuilt from the parameter types available for the project's current space type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Collections
{
    [ClassDisplayString(nameof(Localization.Collections.FEMeshSizeParams), ResourceType = typeof(Localization.Collections))]
    [SerializeNameAttribute("FEMeshSizeParameters")]
    public sealed class FEMeshSizeParamsCollection : PreprocessorCollectionWithSubCollections<FEMeshSizeParams>
    {
        /// <summary>
        /// These lists are never reassigned in this class, so the instances handed out by the
        /// properties stay the same for the collection's lifetime.
        /// </summary>
        private ObservableCollection<FEMeshSizePointParams> _feMeshSizePointParams = new ObservableCollection<FEMeshSizePointParams>();
        private ObservableCollection<FEMeshSizeCurveParams> _feMeshSizeCurveParams = new ObservableCollection<FEMeshSizeCurveParams>();
        private ObservableCollection<FEMeshSizeSurfaceParams> _feMeshSizeSurfaceParams = new ObservableCollection<FEMeshSizeSurfaceParams>();
        private ObservableCollection<FEMeshSizeSolidParams> _feMeshSizeSolidParams = new ObservableCollection<FEMeshSizeSolidParams>();

        #region Properties

        /// <summary>
        /// These expose the live lists, so bound views follow changes through their
        /// collection-changed events rather than through copies.
        /// </summary>
        public ObservableCollection<FEMeshSizePointParams> FEMeshSizePointParams { get { return _feMeshSizePointParams; } }
        public ObservableCollection<FEMeshSizeCurveParams> FEMeshSizeCurveParams { get { return _feMeshSizeCurveParams; } }
        public ObservableCollection<FEMeshSizeSurfaceParams> FEMeshSizeSurfaceParams { get { return _feMeshSizeSurfaceParams; } }
        public ObservableCollection<FEMeshSizeSolidParams> FEMeshSizeSolidParams { get { return _feMeshSizeSolidParams; } }

        #endregion Properties

        public FEMeshSizeParamsCollection() : base(CollectionDataTypes.FEMeshSizeParams) { }

        protected override void OnMainColectionItemAdded(object item)
        {
            // The cast runs before any type test, so every added item must implement
            // IProjectEntity or an InvalidCastException is thrown. Its Id is then passed to
            // AddOrInsert as the parent.
            int parent = ((IProjectEntity)item).Id;

            if (item is FEMeshSizePointParams)
                AddOrInsert<FEMeshSizePointParams>(parent, item, _feMeshSizePointParams);
            else if (item is FEMeshSizeCurveParams)
                AddOrInsert<FEMeshSizeCurveParams>(parent, item, _feMeshSizeCurveParams);
            else if (item is FEMeshSizeSurfaceParams)
                AddOrInsert<FEMeshSizeSurfaceParams>(parent, item, _feMeshSizeSurfaceParams);
            else if (item is FEMeshSizeSolidParams)
                AddOrInsert<FEMeshSizeSolidParams>(parent, item, _feMeshSizeSolidParams);
        }

        protected override void OnMainColectionItemRemoved(object item)
        {
            // Remove on an item that is not in its list just returns false, so removing an item
            // that was never routed here changes nothing.
            if (item is FEMeshSizePointParams)
                _feMeshSizePointParams.Remove(item as FEMeshSizePointParams);
            else if (item is FEMeshSizeCurveParams)
                _feMeshSizeCurveParams.Remove(item as FEMeshSizeCurveParams);
            else if (item is FEMeshSizeSurfaceParams)
                _feMeshSizeSurfaceParams.Remove(item as FEMeshSizeSurfaceParams);
            else if (item is FEMeshSizeSolidParams)
                _feMeshSizeSolidParams.Remove(item as FEMeshSizeSolidParams);
        }

        protected override void OnMainColectionItemReplaced(object newItem, object oldItem)
        {
            // Dispatch follows oldItem's type. If oldItem is in its list, the new item takes the
            // same slot, e.g. an old item at index 2 is replaced at index 2. If it is absent,
            // IndexOf gives -1 and nothing is written.
            int index = -1;
            if (oldItem is FEMeshSizePointParams)
            {
                index = _feMeshSizePointParams.IndexOf(oldItem as FEMeshSizePointParams);
                if (index >= 0)
                    _feMeshSizePointParams[index] = newItem as FEMeshSizePointParams;
            }
            else if (oldItem is FEMeshSizeCurveParams)
            {
                index = _feMeshSizeCurveParams.IndexOf(oldItem as FEMeshSizeCurveParams);
                if (index >= 0)
                    _feMeshSizeCurveParams[index] = newItem as FEMeshSizeCurveParams;
            }
            else if (oldItem is FEMeshSizeSurfaceParams)
            {
                index = _feMeshSizeSurfaceParams.IndexOf(oldItem as FEMeshSizeSurfaceParams);
                if (index >= 0)
                    _feMeshSizeSurfaceParams[index] = newItem as FEMeshSizeSurfaceParams;
            }
            else if (oldItem is FEMeshSizeSolidParams)
            {
                index = _feMeshSizeSolidParams.IndexOf(oldItem as FEMeshSizeSolidParams);
                if (index >= 0)
                    _feMeshSizeSolidParams[index] = newItem as FEMeshSizeSolidParams;
            }
        }

        /// <summary>
        /// All four lists are cleared in turn, and each raises its own reset notification.
        /// </summary>
        protected override void OnMainCollectionCleared()
        {
            _feMeshSizePointParams.Clear();
            _feMeshSizeCurveParams.Clear();
            _feMeshSizeSurfaceParams.Clear();
            _feMeshSizeSolidParams.Clear();
        }

        protected override void AddAllSerializableItemTypes()
        {
            // Clearing first makes repeated calls rebuild the set instead of adding the same types
            // again.
            SerializableItemTypes.Clear();
            // The available types are read from PreProject.Instance.SpaceType at call time, so the
            // registered set follows whatever space type is set at that moment.
            AddSerializableItemTypes(EntityDataTypesMap.Convert(FEMeshParamsConstants.GetAvailableFEMeshSizeParamTypes(PreProject.Instance.SpaceType)));
        }
    }
}
