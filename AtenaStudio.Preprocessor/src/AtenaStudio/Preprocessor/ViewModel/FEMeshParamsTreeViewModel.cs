/*
 * Gives a tree view access to the finite element mesh parameter collections held by
 * DataCenter.Instance, along with their total count and whether the extrusion branch is shown. The
 * constructor hooks the four collections' change events, a DataCenter-wide mesh change event and
 * the static space type event. Each handler only re-raises property notifications, and every
 * getter reads DataCenter or PreProject on each call. Dispose removes the same handlers that the
 * constructor added.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel {
    public class FEMeshParamsTreeViewModel : ObservableObject {
        public FEMeshParamsTreeViewModel() {
            SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;
            DataCenter.Instance.FEMeshSizeParams.CollectionChanged += FEMeshParams_CollectionChanged;
            DataCenter.Instance.FEMeshTypeParams.CollectionChanged += FEMeshParams_CollectionChanged;
            DataCenter.Instance.FEMeshAdvancedParams.CollectionChanged += FEMeshParams_CollectionChanged;
            DataCenter.Instance.FEMeshExtrusionParams.CollectionChanged += FEMeshParams_CollectionChanged;
            DataCenter.Instance.FEMeshCollectionChanged += FEMeshParams_CollectionChanged;
        }

        /// <summary>
        /// The compiler binds this overload wherever the event's delegate passes a sender and
        /// NotifyCollectionChangedEventArgs. Only the total count is re-announced, because bound
        /// lists follow item changes through the collections' own CollectionChanged events.
        /// </summary>
        private void FEMeshParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            RaisePropertyChanged(() => FEMeshParamsCount);
        }

        /// <summary>
        /// The value is read from DataCenter on every get, so a binding sees a new total only after
        /// one of the handlers raises a notification for it.
        /// </summary>
        public int FEMeshParamsCount {
            get {
                return DataCenter.Instance.FEMeshParamsCount;
            }
        }

        public IEnumerable<FEMeshParams> FEMeshParams {
            get {
                return DataCenter.Instance.FEMeshParams;
            }
        }

        public FEMeshSizeParamsCollection FEMeshSizeParams {
            get {
                return DataCenter.Instance.FEMeshSizeParams;
            }
        }

        public FEMeshTypeParamsCollection FEMeshTypeParams {
            get {
                return DataCenter.Instance.FEMeshTypeParams;
            }
        }

        public FEMeshAdvancedParamsCollection FEMeshAdvancedParams {
            get {
                return DataCenter.Instance.FEMeshAdvancedParams;
            }
        }

        public FEMeshExtrusionParamsCollection FEMeshExtrusionParams {
            get {
                return DataCenter.Instance.FEMeshExtrusionParams;
            }
        }

        public Visibility ExtrusionVisibility {
            get {
                // Extrusion parameters apply only to Atena3D projects. Collapsed also removes the
                // branch from layout instead of leaving an empty gap.
                if(PreProject.Instance.SpaceType != SpaceType.Atena3D) {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        private void SpaceTypeChanged_Execute(object sender, System.EventArgs e) {
            RaisePropertyChanged(() => ExtrusionVisibility);
        }

        /// <summary>
        /// The compiler binds this parameterless overload where the subscribed event's delegate
        /// takes no arguments. Besides the count, it re-announces FEMeshSizeParams so that bindings
        /// read that collection again.
        /// </summary>
        private void FEMeshParams_CollectionChanged() {
            RaisePropertyChanged(() => FEMeshParamsCount);
            RaisePropertyChanged(() => FEMeshSizeParams);
        }

        /// <summary>
        /// Each removal mirrors one subscription in the constructor. An event added there without a
        /// removal here keeps this object referenced by the static or singleton source, and it
        /// keeps raising notifications after disposal.
        /// </summary>
        protected override void Dispose(bool disposing) {
            SharedSettingsObject.SpaceTypeChanged -= SpaceTypeChanged_Execute;
            DataCenter.Instance.FEMeshSizeParams.CollectionChanged -= FEMeshParams_CollectionChanged;
            DataCenter.Instance.FEMeshTypeParams.CollectionChanged -= FEMeshParams_CollectionChanged;
            DataCenter.Instance.FEMeshAdvancedParams.CollectionChanged -= FEMeshParams_CollectionChanged;
            DataCenter.Instance.FEMeshExtrusionParams.CollectionChanged -= FEMeshParams_CollectionChanged;
            DataCenter.Instance.FEMeshCollectionChanged -= FEMeshParams_CollectionChanged;

            base.Dispose(disposing);
        }
    }
}
