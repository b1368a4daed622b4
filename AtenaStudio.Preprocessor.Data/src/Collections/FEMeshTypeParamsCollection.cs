/*
 * Keeps FE mesh type parameters in the main collection and mirrors them into two observable
 * sub-collections, one for surface items and one for solid items. The base class reports changes
 * to the main list through the Added, Removed, Replaced and Cleared overrides. These overrides
 * route each item by its runtime type to its sub-list. Serializable item types depend on the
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
    /// Třída zajišťuji ukládání všech údajů pro kolekci parametrů typu FE sítě
    /// </summary>
    [SerializeName("FEMeshTypeParameters")]
    [ClassDisplayString(nameof(Localization.Collections.FEMeshTypeParams), ResourceType = typeof(Localization.Collections))]
    public sealed class FEMeshTypeParamsCollection : PreprocessorCollectionWithSubCollections<FEMeshTypeParams> {
        /// <summary>
        /// These lists are changed only by the hooks below, and the properties expose these same
        /// instances.
        /// </summary>
        private ObservableCollection<FEMeshTypeSurfaceParams> _feMeshTypeSurfaceParams = new ObservableCollection<FEMeshTypeSurfaceParams>();
        private ObservableCollection<FEMeshTypeSolidParams> _feMeshTypeSolidParams = new ObservableCollection<FEMeshTypeSolidParams>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        public FEMeshTypeParamsCollection() : base(CollectionDataTypes.FEMeshTypeParams) {
        }

        /// <summary>
        /// Dedikovaná FE Síť - parametry plochy
        /// </summary>
        public ObservableCollection<FEMeshTypeSurfaceParams> FEMeshTypeSurfaceParams {
            get => _feMeshTypeSurfaceParams;
        }

        /// <summary>
        /// Dedikovaná FE Síť - parametry tělesa
        /// </summary>
        public ObservableCollection<FEMeshTypeSolidParams> FEMeshTypeSolidParams {
            get => _feMeshTypeSolidParams;
        }

        /// <summary>
        /// The Id is read through IProjectEntity before the type test, so each added item must
        /// implement that interface. An item that is neither a surface nor a solid item goes to no
        /// sub-list. The base class's AddOrInsert receives the Id, the item and the chosen list.
        /// </summary>
        protected override void OnMainColectionItemAdded(object item) {
            int id = (item as IProjectEntity).Id;
            if (item is FEMeshTypeSurfaceParams x) {
                this.AddOrInsert(id, item, _feMeshTypeSurfaceParams);
            }
            else if (item is FEMeshTypeSolidParams s) {
                this.AddOrInsert(id, item, _feMeshTypeSolidParams);
            }
        }

        /// <summary>
        /// Remove leaves a list unchanged when the item is not in it, so removing an absent item
        /// needs no check.
        /// </summary>
        protected override void OnMainColectionItemRemoved(object item) {
            if (item is FEMeshTypeSurfaceParams x) {
                _feMeshTypeSurfaceParams.Remove(item as FEMeshTypeSurfaceParams);
            }
            else if (item is FEMeshTypeSolidParams y) {
                _feMeshTypeSolidParams.Remove(item as FEMeshTypeSolidParams);
            }
        }

        /// <summary>
        /// The old and new items share a slot. For an old surface item at index 0, the new item is
        /// stored at index 0 of the surface list. An old item that is not found gives -1, and
        /// nothing is written.
        /// </summary>
        protected override void OnMainColectionItemReplaced(object newItem, object oldItem) {
            int index = -1;
            if (oldItem is FEMeshTypeSurfaceParams x) {
                index = _feMeshTypeSurfaceParams.IndexOf(oldItem as FEMeshTypeSurfaceParams);
                if (index >= 0) {
                    _feMeshTypeSurfaceParams[index] = newItem as FEMeshTypeSurfaceParams;
                }
            }
            else if (oldItem is FEMeshTypeSolidParams y) {
                index = _feMeshTypeSolidParams.IndexOf(oldItem as FEMeshTypeSolidParams);
                if (index >= 0) {
                    _feMeshTypeSolidParams[index] = newItem as FEMeshTypeSolidParams;
                }
            }
        }

        protected override void OnMainCollectionCleared() {
            _feMeshTypeSurfaceParams.Clear();
            _feMeshTypeSolidParams.Clear();
        }

        /// <summary>
        /// Clearing before adding leaves only the types available for the present space type.
        /// </summary>
        protected override void AddAllSerializableItemTypes() {
            this.SerializableItemTypes.Clear();
            var types = FEMeshParamsConstants.GetAvailableFEMeshTypeParamTypes(PreProject.Instance.SpaceType);
            this.AddSerializableItemTypes(EntityDataTypesMap.Convert(types));
        }
    }
}
