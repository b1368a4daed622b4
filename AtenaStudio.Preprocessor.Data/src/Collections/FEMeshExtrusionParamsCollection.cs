/*
 * Keeps FE mesh extrusion parameters in the main collection and mirrors the solid extrusion items
 * into one observable sub-collection. The base class keeps that sub-list current through the
 * Added, Removed, Replaced and Cleared overrides. Serializable item types are taken from the
 * project's current space type.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Common;
using System.Collections.ObjectModel;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Interfaces;

namespace AtenaStudio.Preprocessor.Data.Collections {
    /// <summary>
    /// Třída zajišťuji ukládání všech údajů pro kolekci parametrů vytažení FE sítě
    /// </summary>
    [SerializeName("FEMeshExtrusionParameters")]
    [ClassDisplayString(nameof(Localization.Collections.FEMeshExtrusionParams), ResourceType = typeof(Localization.Collections))]
    public sealed class FEMeshExtrusionParamsCollection : PreprocessorCollectionWithSubCollections<FEMeshExtrusionParams> {
        /// <summary>
        /// This list is filled and emptied only by the hooks below, and the property returns this
        /// same instance.
        /// </summary>
        private ObservableCollection<FEMeshExtrusionSolidParams> _feMeshExtrusionSolidParams = new ObservableCollection<FEMeshExtrusionSolidParams>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        public FEMeshExtrusionParamsCollection() : base(CollectionDataTypes.FEMeshExtrusionParams) {
        }

        /// <summary>
        /// Dedikovaná FE Síť - parametry tělesa
        /// </summary>
        public ObservableCollection<FEMeshExtrusionSolidParams> FEMeshExtrusionSolidParams {
            get => _feMeshExtrusionSolidParams;
        }

        /// <summary>
        /// The Id is read before the type test, so every added item must implement IProjectEntity.
        /// Only FEMeshExtrusionSolidParams items go on to the sub-list through the base class's
        /// AddOrInsert.
        /// </summary>
        protected override void OnMainColectionItemAdded(object item) {
            int id = (item as IProjectEntity).Id;
            if (item is FEMeshExtrusionSolidParams s) {
                this.AddOrInsert(id, item, _feMeshExtrusionSolidParams);
            }
        }

        protected override void OnMainColectionItemRemoved(object item) {
            if (item is FEMeshExtrusionSolidParams s) {
                _feMeshExtrusionSolidParams.Remove(item as FEMeshExtrusionSolidParams);
            }
        }

        /// <summary>
        /// The new item is written at the old item's index, so it keeps its place. When the old
        /// item is absent, IndexOf returns -1 and the sub-list stays as it is.
        /// </summary>
        protected override void OnMainColectionItemReplaced(object newItem, object oldItem) {
            int index = -1;
            if (oldItem is FEMeshExtrusionSolidParams s) {
                index = _feMeshExtrusionSolidParams.IndexOf(oldItem as FEMeshExtrusionSolidParams);
                if (index >= 0) {
                    _feMeshExtrusionSolidParams[index] = newItem as FEMeshExtrusionSolidParams;
                }
            }
        }

        protected override void OnMainCollectionCleared() {
            _feMeshExtrusionSolidParams.Clear();
        }

        /// <summary>
        /// The type list is rebuilt from PreProject.Instance.SpaceType on each call, after the
        /// previous contents are cleared.
        /// </summary>
        protected override void AddAllSerializableItemTypes() {
            this.SerializableItemTypes.Clear();
            var types = FEMeshParamsConstants.GetAvailableFEMeshExtrusionParamTypes(PreProject.Instance.SpaceType);
            this.AddSerializableItemTypes(EntityDataTypesMap.Convert(types));
        }
    }
}
