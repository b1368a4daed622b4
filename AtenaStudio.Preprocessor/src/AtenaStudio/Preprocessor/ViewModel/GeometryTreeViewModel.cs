/*
 * Exposes the geometric model collections held by DataCenter.Instance to a tree view, with a count
 * for each kind, a grand total, and which of the solid and interface branches are shown. The
 * constructor subscribes to each collection's change and ItemAdded events, to DataCenter's
 * geometry event, to undo/redo and to the static curve visibility event. Most handlers re-raise
 * all count notifications, and those tied to collection changes skip the refresh while ActiveState
 * reports importing or deserializing. The visibility getters depend on PreProject's space and
 * analysis type and are re-announced by the two settings events. Dispose detaches every handler
 * that the constructor attached.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System.Runtime;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Collections;

namespace AtenaStudio.Preprocessor.ViewModel {
    public class GeometryTreeViewModel : ObservableObject {
        /// <summary>
        /// Each geometry collection gets two hooks, one on its change event and one on ItemAdded.
        /// Any of these events can lead to count notifications.
        /// </summary>
        public GeometryTreeViewModel() {
            SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;
            SharedSettingsObject.AnalysisTypeChanged += AnalysisTypeChanged_Execute;
            DataCenter.Instance.GeometryCollectionChanged += Geometry_CollectionChanged;
            DataCenter.Instance.GmPoints.CollectionChanged += Geometry_CollectionChanged;
            DataCenter.Instance.GmCurves.CollectionChanged += Geometry_CollectionChanged;
            DataCenter.Instance.GmSurfaces.CollectionChanged += Geometry_CollectionChanged;
            DataCenter.Instance.GmSolids.CollectionChanged += Geometry_CollectionChanged;
            DataCenter.Instance.GmInterfaces2d.CollectionChanged += Geometry_CollectionChanged;
            DataCenter.Instance.GmInterfaces3d.CollectionChanged += Geometry_CollectionChanged;
            DataCenter.Instance.GmGroups.CollectionChanged += Geometry_CollectionChanged;

            DataCenter.Instance.GmPoints.ItemAdded += Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmCurves.ItemAdded += Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmSurfaces.ItemAdded += Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmSolids.ItemAdded += Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmInterfaces2d.ItemAdded += Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmInterfaces3d.ItemAdded += Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmGroups.ItemAdded += Geometry_PreprocessorItemAdded;

            UndoRedo.Instance.UndoRedoWasDone += UndoRedo_UndoRedoWasDone;
            GmSimpleCurve.IsVisibleInCollectionChanged += GmSimpleCurve_IsVisibleInCollectionChanged;
        }

        /// <summary>
        /// This event is static on GmSimpleCurve, so it fires for a change on any curve. It
        /// refreshes the two counts that use IsVisibleInCollectionCount, plus the total, and it is
        /// not gated by import state.
        /// </summary>
        private void GmSimpleCurve_IsVisibleInCollectionChanged(object sender, EventArgs e) {
            RaisePropertyChanged(() => GmPointsCount);
            RaisePropertyChanged(() => GmCurvesCount);
            RaisePropertyChanged(() => GmObjectsCount);
        }

        /// <summary>
        /// This generic method group is attached to the ItemAdded event of every collection, and T
        /// is inferred from each event's delegate. The added item is ignored. The check prevents
        /// eight notifications per item during bulk loads, so counts after a load depend on a later
        /// refresh such as UpdatePropertiesCount.
        /// </summary>
        private void Geometry_PreprocessorItemAdded<T>(T obj) {
            if(!ActiveState.Importing && !ActiveState.Deserializing) {
                UpdatePropertiesCount();
            }
        }

        /// <summary>
        /// Undo or redo can add or remove any kind of geometry, so every count is refreshed, with
        /// no import or deserialize check.
        /// </summary>
        private void UndoRedo_UndoRedoWasDone() {
            UpdatePropertiesCount();
        }

        /// <summary>
        /// The compiler binds this parameterless overload where the event's delegate takes no
        /// arguments. It refreshes every count unless a bulk load is in progress.
        /// </summary>
        private void Geometry_CollectionChanged() {
            if(!ActiveState.Importing && !ActiveState.Deserializing) {
                UpdatePropertiesCount();
            }
        }

        /// <summary>
        /// All three visibility getters read SpaceType, so all three are re-announced.
        /// </summary>
        private void SpaceTypeChanged_Execute(object sender, System.EventArgs e) {
            RaisePropertyChanged(() => SolidsVisibility);
            RaisePropertyChanged(() => Interfaces2dVisibility);
            RaisePropertyChanged(() => Interfaces3dVisibility);
        }

        /// <summary>
        /// SolidsVisibility is left out because it does not read AnalysisType.
        /// </summary>
        private void AnalysisTypeChanged_Execute(object sender, System.EventArgs e) {
            RaisePropertyChanged(() => Interfaces2dVisibility);
            RaisePropertyChanged(() => Interfaces3dVisibility);
        }

        /// <summary>
        /// The compiler binds this overload where the delegate passes a sender and
        /// NotifyCollectionChangedEventArgs. It refreshes only the total and does not check import
        /// state.
        /// </summary>
        private void Geometry_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            RaisePropertyChanged(() => GmObjectsCount);
        }



        /// <summary>
        /// Points and curves add their IsVisibleInCollectionCount, and the other kinds add their
        /// full Count. For example, 5 visible points, 3 visible curves, 2 surfaces, 1 solid, no
        /// interfaces and 1 group give 12.
        /// </summary>
        public int GmObjectsCount {
            get {
                return GmPointsCount + GmCurvesCount + GmSurfacesCount + GmSolidsCount + GmInterfaces2dCount + GmInterfaces3dCount + GmGroupsCount;
            }
        }

        public GmPointsCollection GmPoints {
            get {
                return DataCenter.Instance.GmPoints;
            }
        }

        public int GmPointsCount {
            get {
                // This counts only points that IsVisibleInCollectionCount includes, not every item
                // in the collection, so it can be smaller than GmPoints.Count.
                return DataCenter.Instance.GmPoints.IsVisibleInCollectionCount;
            }
        }

        public GmCurvesCollection GmCurves {
            get {
                return DataCenter.Instance.GmCurves;
            }
        }

        public int GmCurvesCount {
            get {
                return DataCenter.Instance.GmCurves.IsVisibleInCollectionCount;
            }
        }

        public GmSurfacesCollection GmSurfaces {
            get {
                return DataCenter.Instance.GmSurfaces;
            }
        }

        public int GmSurfacesCount {
            get {
                // Surfaces and the kinds below it count every item, with no visibility filter.
                return DataCenter.Instance.GmSurfaces.Count;
            }
        }

        public GmSolidsCollection GmSolids {
            get {
                return DataCenter.Instance.GmSolids;
            }
        }

        public int GmSolidsCount {
            get {
                return DataCenter.Instance.GmSolids.Count;
            }
        }

        public GmInterfaces2dCollection GmInterfaces2d {
            get {
                return DataCenter.Instance.GmInterfaces2d;
            }
        }

        public int GmInterfaces2dCount {
            get {
                return DataCenter.Instance.GmInterfaces2d.Count;
            }
        }

        public GmInterfaces3dCollection GmInterfaces3d {
            get {
                return DataCenter.Instance.GmInterfaces3d;
            }
        }

        public int GmInterfaces3dCount {
            get {
                return DataCenter.Instance.GmInterfaces3d.Count;
            }
        }

        public GmGroupsCollection GmGroups {
            get {
                return DataCenter.Instance.GmGroups;
            }
        }

        public int GmGroupsCount {
            get {
                return DataCenter.Instance.GmGroups.Count;
            }
        }


        public Visibility SolidsVisibility {
            get {
                // Solids exist only in Atena3D projects.
                if(PreProject.Instance.SpaceType != SpaceType.Atena3D) {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility Interfaces2dVisibility {
            get {
                // The branch is visible only for a non-3D space with a non-Transport analysis. For
                // example, a 2D space with a Transport analysis gives Collapsed.
                if(PreProject.Instance.SpaceType == SpaceType.Atena3D || PreProject.Instance.AnalysisType == AnalysisType.Transport) {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility Interfaces3dVisibility {
            get {
                // This is the mirror of the 2D rule. The branch is visible only in Atena3D with a
                // non-Transport analysis, so at most one interface branch is visible at a time.
                if(PreProject.Instance.SpaceType != SpaceType.Atena3D || PreProject.Instance.AnalysisType == AnalysisType.Transport) {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// These notifications are raised by string name, so each string must match its property
        /// name exactly, and renaming a property needs the matching change here.
        /// </summary>
        public void UpdatePropertiesCount() {
            RaisePropertyChanged("GmObjectsCount", true);
            RaisePropertyChanged("GmPointsCount", true);
            RaisePropertyChanged("GmCurvesCount", true);
            RaisePropertyChanged("GmSurfacesCount", true);
            RaisePropertyChanged("GmSolidsCount", true);
            RaisePropertyChanged("GmInterfaces2dCount", true);
            RaisePropertyChanged("GmInterfaces3dCount", true);
            RaisePropertyChanged("GmGroupsCount", true);
        }

        /// <summary>
        /// Each removal mirrors one subscription in the constructor. The sources are static or
        /// singletons and would otherwise keep this view model alive and notified.
        /// </summary>
        protected override void Dispose(bool disposing) {
            SharedSettingsObject.SpaceTypeChanged -= SpaceTypeChanged_Execute;
            SharedSettingsObject.AnalysisTypeChanged -= AnalysisTypeChanged_Execute;
            DataCenter.Instance.GeometryCollectionChanged -= Geometry_CollectionChanged;
            DataCenter.Instance.GmPoints.CollectionChanged -= Geometry_CollectionChanged;
            DataCenter.Instance.GmCurves.CollectionChanged -= Geometry_CollectionChanged;
            DataCenter.Instance.GmSurfaces.CollectionChanged -= Geometry_CollectionChanged;
            DataCenter.Instance.GmSolids.CollectionChanged -= Geometry_CollectionChanged;
            DataCenter.Instance.GmInterfaces2d.CollectionChanged -= Geometry_CollectionChanged;
            DataCenter.Instance.GmInterfaces3d.CollectionChanged -= Geometry_CollectionChanged;
            DataCenter.Instance.GmGroups.CollectionChanged -= Geometry_CollectionChanged;

            DataCenter.Instance.GmPoints.ItemAdded -= Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmCurves.ItemAdded -= Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmSurfaces.ItemAdded -= Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmSolids.ItemAdded -= Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmInterfaces2d.ItemAdded -= Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmInterfaces3d.ItemAdded -= Geometry_PreprocessorItemAdded;
            DataCenter.Instance.GmGroups.ItemAdded -= Geometry_PreprocessorItemAdded;

            UndoRedo.Instance.UndoRedoWasDone -= UndoRedo_UndoRedoWasDone;
            GmSimpleCurve.IsVisibleInCollectionChanged -= GmSimpleCurve_IsVisibleInCollectionChanged;
            base.Dispose(disposing);
        }
    }
}
