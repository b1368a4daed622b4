/*
 * Backs the selection toolbar by mirroring state held on the SelectionManager singleton. That
 * state covers which entity kinds are being selected, whether each kind may be changed, the
 * selection mode and the select-through-all switch. Static SelectionManager events drive handlers
 * that re-raise the matching properties. The two setters write back to SelectionManager before
 * raising their own change. A space-type change toggles which of the 2D and 3D tool groups is
 * shown, and every subscription made in the constructor is undone in Dispose.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ToolbarsTabViewModel : ObservableObject
    {
        /// <summary>
        /// Eight SelectionManager events and the space-type event are subscribed here. Each handler
        /// only raises property changes and does not use its event argument.
        /// </summary>
        public ToolbarsTabViewModel()
        {
            SelectionManager.SelectionEntityTypeChanged += SelectionManager_SelectionEntityTypeChanged;
            SelectionManager.SelectionModeChanged += SelectionManager_SelectionModeChanged;
            SelectionManager.CanChangeSelectionPointTypeChanged += SelectionManager_CanChangeSelectionPointTypeChanged;
            SelectionManager.CanChangeSelectionCurveTypeChanged += SelectionManager_CanChangeSelectionCurveTypeChanged;
            SelectionManager.CanChangeSelectionSurfaceTypeChanged += SelectionManager_CanChangeSelectionSurfaceTypeChanged;
            SelectionManager.CanChangeSelectionSolidTypeChanged += SelectionManager_CanChangeSelectionSolidTypeChanged;
            SelectionManager.CanChangeSelectionInterface2dTypeChanged += SelectionManager_CanChangeSelectionInterface2dTypeChanged;
            SelectionManager.CanChangeSelectionInterface3dTypeChanged += SelectionManager_CanChangeSelectionInterface3dTypeChanged;

            SharedSettingsObject.SpaceTypeChanged += SpaceTypeChanged_Execute;
        }

        private void SelectionManager_SelectionThroughAllChanged(bool obj)
        {
            this.RaisePropertyChanged(nameof(CanSelectThroughAll), true);
        }

        private void SelectionManager_SelectionModeChanged(SelectionMode obj)
        {
            this.RaisePropertyChanged(nameof(SelectionMode), true);
        }

        /// <summary>
        /// A single entity-type change can set or clear any flag, so all six IsSelecting properties
        /// are raised rather than only the one that changed.
        /// </summary>
        private void SelectionManager_SelectionEntityTypeChanged(SelectionEntityType obj)
        {
            this.RaisePropertyChanged(nameof(IsSelectingPoints), true);
            this.RaisePropertyChanged(nameof(IsSelectingCurves), true);
            this.RaisePropertyChanged(nameof(IsSelectingSurfaces), true);
            this.RaisePropertyChanged(nameof(IsSelectingSolids), true);
            this.RaisePropertyChanged(nameof(IsSelectingInterfaces2d), true);
            this.RaisePropertyChanged(nameof(IsSelectingInterfaces3d), true);
        }

        /// <summary>
        /// These six CanChange handlers each refresh exactly one matching read-only property.
        /// </summary>
        private void SelectionManager_CanChangeSelectionSolidTypeChanged()
        {
            this.RaisePropertyChanged(nameof(CanChangeSelectionSolidType), true);
        }

        private void SelectionManager_CanChangeSelectionSurfaceTypeChanged()
        {
            this.RaisePropertyChanged(nameof(CanChangeSelectionSurfaceType), true);
        }

        private void SelectionManager_CanChangeSelectionCurveTypeChanged()
        {
            this.RaisePropertyChanged(nameof(CanChangeSelectionCurveType), true);
        }

        private void SelectionManager_CanChangeSelectionPointTypeChanged()
        {
            this.RaisePropertyChanged(nameof(CanChangeSelectionPointType), true);
        }

        private void SelectionManager_CanChangeSelectionInterface2dTypeChanged()
        {
            this.RaisePropertyChanged(nameof(CanChangeSelectionInterface2dType), true);
        }

        private void SelectionManager_CanChangeSelectionInterface3dTypeChanged()
        {
            this.RaisePropertyChanged(nameof(CanChangeSelectionInterface3dType), true);
        }

        #region Events

        /// <summary>
        /// Both visibilities depend on the same space type, so they are re-raised together.
        /// </summary>
        private void SpaceTypeChanged_Execute(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => Space2dVisibility);
            this.RaisePropertyChanged(() => Space3dVisibility);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The CanChange properties are read-only pass-throughs to SelectionManager. A binding sees
        /// a new value only when the matching CanChange...Changed handler above raises it.
        /// </summary>
        public bool CanChangeSelectionPointType
        {
            get { return SelectionManager.Instance.CanChangeSelectionPointType; }
        }

        public bool CanChangeSelectionCurveType
        {
            get { return SelectionManager.Instance.CanChangeSelectionCurveType; }
        }

        public bool CanChangeSelectionSurfaceType
        {
            get { return SelectionManager.Instance.CanChangeSelectionSurfaceType; }
        }

        public bool CanChangeSelectionSolidType
        {
            get { return SelectionManager.Instance.CanChangeSelectionSolidType; }
        }

        public bool CanChangeSelectionInterface2dType
        {
            get { return SelectionManager.Instance.CanChangeSelectionInterface2dType; }
        }

        public bool CanChangeSelectionInterface3dType
        {
            get { return SelectionManager.Instance.CanChangeSelectionInterface3dType; }
        }

        /// <summary>
        /// Each IsSelecting property tests a single flag with HasFlag, so several can be true at
        /// once. Example: with SelectionEntityType set to Points | Curves, both IsSelectingPoints
        /// and IsSelectingCurves return true.
        /// </summary>
        public bool IsSelectingPoints
        {
            get { return SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Points); }
        }

        public bool IsSelectingCurves
        {
            get { return SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Curves); }
        }

        public bool IsSelectingSurfaces
        {
            get { return SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Surfaces); }
        }

        public bool IsSelectingSolids
        {
            get { return SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Solids); }
        }

        public bool IsSelectingInterfaces2d
        {
            get { return SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces2d); }
        }

        public bool IsSelectingInterfaces3d
        {
            get { return SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces3d); }
        }

        /// <summary>
        /// The setter writes through only when the value actually differs, so assigning the current
        /// mode raises no notification.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get { return SelectionManager.Instance.SelectionMode; }
            set
            {
                if (SelectionManager.Instance.SelectionMode != value)
                {
                    SelectionManager.Instance.SelectionMode = value;
                    this.RaisePropertyChanged(nameof(SelectionMode), true);
                }
            }
        }



        /// <summary>
        /// Visible for Atena2D and Axisymmetric and Collapsed for every other space type.
        /// Space3dVisibility is Visible only for Atena3D, so for these three types exactly one
        /// group shows, and for any other type both collapse.
        /// </summary>
        public Visibility Space2dVisibility
        {
            get
            {
                if(PreProject.Instance.SpaceType != SpaceType.Atena2D && PreProject.Instance.SpaceType != SpaceType.Axisymmetric)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public Visibility Space3dVisibility
        {
            get
            {
                if (PreProject.Instance.SpaceType != SpaceType.Atena3D)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Uses the same write-through-on-change pattern as SelectionMode, but raises its
        /// notification through the expression overload of RaisePropertyChanged.
        /// </summary>
        public bool CanSelectThroughAll
        {
            get { return SelectionManager.Instance.CanSelectThroughAll; }
            set
            {
                if(SelectionManager.Instance.CanSelectThroughAll != value)
                {
                    SelectionManager.Instance.CanSelectThroughAll = value;
                    this.RaisePropertyChanged(() => CanSelectThroughAll);
                }
            }
        }

        /// <summary>
        /// Always returns Collapsed, with no condition.
        /// </summary>
        public Visibility OnlyInDebugVisibility
        {
            get { return Visibility.Collapsed; }
        }

        #endregion

        /// <summary>
        /// Each removal here matches one subscription in the constructor. A new subscription needs
        /// a matching removal, or the static event keeps this instance alive.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            SelectionManager.SelectionEntityTypeChanged -= SelectionManager_SelectionEntityTypeChanged;
            SelectionManager.SelectionModeChanged -= SelectionManager_SelectionModeChanged;
            SelectionManager.CanChangeSelectionPointTypeChanged -= SelectionManager_CanChangeSelectionPointTypeChanged;
            SelectionManager.CanChangeSelectionCurveTypeChanged -= SelectionManager_CanChangeSelectionCurveTypeChanged;
            SelectionManager.CanChangeSelectionSurfaceTypeChanged -= SelectionManager_CanChangeSelectionSurfaceTypeChanged;
            SelectionManager.CanChangeSelectionSolidTypeChanged -= SelectionManager_CanChangeSelectionSolidTypeChanged;
            SelectionManager.CanChangeSelectionInterface2dTypeChanged -= SelectionManager_CanChangeSelectionInterface2dTypeChanged;
            SelectionManager.CanChangeSelectionInterface3dTypeChanged -= SelectionManager_CanChangeSelectionInterface3dTypeChanged;

            SharedSettingsObject.SpaceTypeChanged -= SpaceTypeChanged_Execute;

            base.Dispose(disposing);
        }
    }
}
