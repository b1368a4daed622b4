/*
 * Keeps the advanced FE mesh parameters in one main collection and mirrors them into four
 * observable sub-collections, one each for point, curve, surface and solid items. The base class
 * calls the Added, Removed, Replaced and Cleared overrides as the main list changes. Each override
 * routes the item by its runtime type to the matching sub-list, which keeps the sub-lists in step
 * with the main list. The set of item types to serialize is picked from the project's current
 * space type.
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
    /// Třída zajišťuji ukládání všech údajů pro kolekci pokročilých parametrů FE sítě
    /// </summary>
    [SerializeName("FEMeshAdvancedParameters")]
    [ClassDisplayString(nameof(Localization.Collections.FEMeshAdvancedParams), ResourceType = typeof(Localization.Collections))]
    public sealed class FEMeshAdvancedParamsCollection : PreprocessorCollectionWithSubCollections<FEMeshAdvancedParams> {

        /// <summary>
        /// Each sub-list is created once here and is changed only by the hooks below. The
        /// properties return these same instances, so code holding one keeps seeing later changes.
        /// </summary>
        private ObservableCollection<FEMeshAdvancedPointParams> _feMeshAdvancedPointParams = new ObservableCollection<FEMeshAdvancedPointParams>();
        private ObservableCollection<FEMeshAdvancedCurveParams> _feMeshAdvancedCurveParams = new ObservableCollection<FEMeshAdvancedCurveParams>();
        private ObservableCollection<FEMeshAdvancedSurfaceParams> _feMeshAdvancedSurfaceParams = new ObservableCollection<FEMeshAdvancedSurfaceParams>();
        private ObservableCollection<FEMeshAdvancedSolidParams> _feMeshAdvancedSolidParams = new ObservableCollection<FEMeshAdvancedSolidParams>();

        /// <summary>
        /// Konstruktor
        /// </summary>
        public FEMeshAdvancedParamsCollection() : base(CollectionDataTypes.FEMeshAdvancedParams) {
        }

        /// <summary>
        /// Dedikovaná FE Síť - parametry bodu
        /// </summary>
        public ObservableCollection<FEMeshAdvancedPointParams> FEMeshAdvancedPointParams {
            get => _feMeshAdvancedPointParams;
        }

        /// <summary>
        /// Dedikovaná FE Síť - parametry linie
        /// </summary>
        public ObservableCollection<FEMeshAdvancedCurveParams> FEMeshAdvancedCurveParams {
            get => _feMeshAdvancedCurveParams;
        }

        /// <summary>
        /// Dedikovaná FE Síť - parametry plochy
        /// </summary>
        public ObservableCollection<FEMeshAdvancedSurfaceParams> FEMeshAdvancedSurfaceParams {
            get => _feMeshAdvancedSurfaceParams;
        }

        /// <summary>
        /// Dedikovaná FE Síť - parametry tělesa
        /// </summary>
        public ObservableCollection<FEMeshAdvancedSolidParams> FEMeshAdvancedSolidParams {
            get => _feMeshAdvancedSolidParams;
        }

        /// <summary>
        /// The Id is read through IProjectEntity before any type test, so every added item must
        /// implement that interface. An item of none of the four types reaches no sub-list. The Id,
        /// the item and the matching list are handed to the base class's AddOrInsert.
        /// </summary>
        protected override void OnMainColectionItemAdded(object item) {
            int id = (item as IProjectEntity).Id;
            if (item is FEMeshAdvancedPointParams x) {
                this.AddOrInsert(id, item, _feMeshAdvancedPointParams);
            }
            else if (item is FEMeshAdvancedCurveParams y) {
                this.AddOrInsert(id, item, _feMeshAdvancedCurveParams);
            }
            else if (item is FEMeshAdvancedSurfaceParams z) {
                this.AddOrInsert(id, item, _feMeshAdvancedSurfaceParams);
            }
            else if (item is FEMeshAdvancedSolidParams s) {
                this.AddOrInsert(id, item, _feMeshAdvancedSolidParams);
            }
        }

        /// <summary>
        /// The item is dropped from the sub-list of its type. ObservableCollection.Remove does
        /// nothing when the item is absent, so a missing item leaves the lists unchanged.
        /// </summary>
        protected override void OnMainColectionItemRemoved(object item) {
            if (item is FEMeshAdvancedPointParams x) {
                _feMeshAdvancedPointParams.Remove(item as FEMeshAdvancedPointParams);
            }
            else if (item is FEMeshAdvancedCurveParams y) {
                _feMeshAdvancedCurveParams.Remove(item as FEMeshAdvancedCurveParams);
            }
            else if (item is FEMeshAdvancedSurfaceParams z) {
                _feMeshAdvancedSurfaceParams.Remove(item as FEMeshAdvancedSurfaceParams);
            }
            else if (item is FEMeshAdvancedSolidParams s) {
                _feMeshAdvancedSolidParams.Remove(item as FEMeshAdvancedSolidParams);
            }
        }

        /// <summary>
        /// The branch is chosen by the old item's type, and the new item takes the old one's index
        /// there, so its position is kept. For example, an old item at index 2 of the curve list
        /// puts the new item at index 2 of that list. If the old item is not found, IndexOf returns
        /// -1 and nothing is written.
        /// </summary>
        protected override void OnMainColectionItemReplaced(object newItem, object oldItem) {
            int index = -1;
            if (oldItem is FEMeshAdvancedPointParams x) {
                index = _feMeshAdvancedPointParams.IndexOf(oldItem as FEMeshAdvancedPointParams);
                if (index >= 0) {
                    _feMeshAdvancedPointParams[index] = newItem as FEMeshAdvancedPointParams;
                }
            }
            else if (oldItem is FEMeshAdvancedCurveParams y) {
                index = _feMeshAdvancedCurveParams.IndexOf(oldItem as FEMeshAdvancedCurveParams);
                if (index >= 0) {
                    _feMeshAdvancedCurveParams[index] = newItem as FEMeshAdvancedCurveParams;
                }
            }
            else if (oldItem is FEMeshAdvancedSurfaceParams z) {
                index = _feMeshAdvancedSurfaceParams.IndexOf(oldItem as FEMeshAdvancedSurfaceParams);
                if (index >= 0) {
                    _feMeshAdvancedSurfaceParams[index] = newItem as FEMeshAdvancedSurfaceParams;
                }
            }
            else if (oldItem is FEMeshAdvancedSolidParams s) {
                index = _feMeshAdvancedSolidParams.IndexOf(oldItem as FEMeshAdvancedSolidParams);
                if (index >= 0) {
                    _feMeshAdvancedSolidParams[index] = newItem as FEMeshAdvancedSolidParams;
                }
            }
        }

        /// <summary>
        /// All four sub-lists are emptied, so none keeps items the main collection no longer holds.
        /// </summary>
        protected override void OnMainCollectionCleared() {
            _feMeshAdvancedPointParams.Clear();
            _feMeshAdvancedCurveParams.Clear();
            _feMeshAdvancedSurfaceParams.Clear();
            _feMeshAdvancedSolidParams.Clear();
        }

        /// <summary>
        /// The available types come from PreProject.Instance.SpaceType at the moment of the call,
        /// so the serializable set follows the current space type. Clearing first drops any types
        /// left from an earlier call.
        /// </summary>
        protected override void AddAllSerializableItemTypes() {
            this.SerializableItemTypes.Clear();
            var types = FEMeshParamsConstants.GetAvailableFEMeshAdvancedParamTypes(PreProject.Instance.SpaceType);
            this.AddSerializableItemTypes(EntityDataTypesMap.Convert(types));
        }
    }
}
