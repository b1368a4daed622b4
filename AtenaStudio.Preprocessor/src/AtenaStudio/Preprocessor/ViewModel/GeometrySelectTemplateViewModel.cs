/*
 * Backs a geometry selection panel. Six toggle commands each set the global selection entity type
 * to one kind: points, curves, surfaces, solids, 2d interfaces or 3d interfaces. Six text
 * properties show and edit the ids of the currently selected entities of each kind. The view model
 * keeps no selection of its own: it reads and writes the shared SelectionManager and DataCenter
 * instances, and it re-raises property-change notifications whenever static events from
 * SelectionManager, InteractiveCommand or CollectionUserControl report a change. Because those
 * static subscriptions are removed only in Dispose, an instance that is never disposed stays
 * subscribed.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor;
using AtenaStudio.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class GeometrySelectTemplateViewModel : ViewModelBase
    {
        private RichCommand _selectPointsCommand;
        private RichCommand _selectCurvesCommand;
        private RichCommand _selectSurfacesCommand;
        private RichCommand _selectSolidsCommand;
        private RichCommand _selectInterfaces2dCommand;
        private RichCommand _selectInterfaces3dCommand;
        /// <summary>
        /// Command whose DontReactOnSelectionChange flag is set to true while an ids setter
        /// rewrites the selection, and set back to false once the new selection is in place.
        /// </summary>
        private CADCommand _cadCommand;

        /// <summary>
        /// These fields start as Visibility.Visible, the enum's default value, so each button is
        /// shown until the constructor or InvisibleAll collapses it.
        /// </summary>
        private Visibility _selectPointsVisibility;
        private Visibility _selectCurvesVisibility;
        private Visibility _selectSurfacesVisibility;
        private Visibility _selectSolidsVisibility;
        private Visibility _selectInterfaces2dVisibility;
        private Visibility _selectInterfaces3dVisibility;

        /// <summary>
        /// Raised with null event args by every ids setter, after the selection has been rebuilt
        /// and the command flag has been cleared.
        /// </summary>
        public event EventHandler GeometrySelectionWasChanged;

        #region Constructors
        public GeometrySelectTemplateViewModel(CADCommand cadCommand)
        {
            _cadCommand = cadCommand;

            // Each command wraps a private execute method that ignores its parameter.
            _selectPointsCommand = new RichCommand(selectPointsExecute);
            _selectCurvesCommand = new RichCommand(selectCurvesExecute);
            _selectSurfacesCommand = new RichCommand(selectSurfacesExecute);
            _selectSolidsCommand = new RichCommand(selectSolidsExecute);
            _selectInterfaces2dCommand = new RichCommand(selectInterfaces2dExecute);
            _selectInterfaces3dCommand = new RichCommand(selectInterfaces3dExecute);

            // The toggle states start from the current selection type; afterwards, type changes
            // refresh them in udateSelectCommands.
            _selectPointsCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Points);
            _selectCurvesCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Curves);
            _selectSurfacesCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Surfaces);
            _selectSolidsCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Solids);
            _selectInterfaces2dCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces2d);
            _selectInterfaces3dCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces3d);
            // The Atena3D space type hides only the 2d-interface button; any other space type
            // hides the 3d-interface and solid buttons. The point, curve and surface buttons stay
            // visible in both cases.
            if (ProjectSettings.Instance.SpaceType == SpaceType.Atena3D)
            {
                SelectInterfaces2dVisibility = Visibility.Collapsed;
            }
            else
            {
                SelectInterfaces3dVisibility = Visibility.Collapsed;
                SelectSolidsVisibility = Visibility.Collapsed;
            }


            // Entity-type changes and the start of selecting refresh the toggle states. Selection
            // changes, applied commands and table row changes refresh the id texts and labels.
            SelectionManager.SelectionEntityTypeChanged += SelectionManager_SelectionEntityTypeChanged;
            InteractiveCommand.GeometrySelectingWasStarted += CADCommand_GeometrySelectingWasStarted;
            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;

            // The same handler instance is unsubscribed in Dispose; without that, the static event
            // would keep this view model reachable.
            UserInterface.CollectionUserControl.SelectedRowsChanged += CollectionUserControl_SelectedRowsChanged;
        }
        #endregion Constructors

        #region Public methods
        /// <summary>
        /// Each execute method assigns one flag, replacing any previous combination of types. The
        /// toggles are not updated here; udateSelectCommands updates them when the type-change or
        /// selecting-started event arrives.
        /// </summary>
        private void selectPointsExecute(object param)
        {
            SelectionManager.Instance.SelectionEntityType = SelectionEntityType.Points;
        }

        private void selectCurvesExecute(object param)
        {
            SelectionManager.Instance.SelectionEntityType = SelectionEntityType.Curves;
        }

        private void selectSurfacesExecute(object param)
        {
            SelectionManager.Instance.SelectionEntityType = SelectionEntityType.Surfaces;
        }

        private void selectSolidsExecute(object param)
        {
            SelectionManager.Instance.SelectionEntityType = SelectionEntityType.Solids;
        }

        private void selectInterfaces2dExecute(object param)
        {
            SelectionManager.Instance.SelectionEntityType = SelectionEntityType.Interfaces2d;
        }

        private void selectInterfaces3dExecute(object param)
        {
            SelectionManager.Instance.SelectionEntityType = SelectionEntityType.Interfaces3d;
        }

        /// <summary>
        /// The list of added rows is not used; any row change triggers a refresh of all six id
        /// texts and labels.
        /// </summary>
        private void CollectionUserControl_SelectedRowsChanged(IList addedItems)
        {
            updateSelectedEntityIds();
        }

        private void SelectionManager_SelectionEntityTypeChanged(SelectionEntityType newType)
        {
            udateSelectCommands();
        }

        private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            updateSelectedEntityIds();
        }

        /// <summary>
        /// Toggle states are re-read when selecting starts as well as on type changes, so they
        /// match the type that is current at that moment.
        /// </summary>
        private void CADCommand_GeometrySelectingWasStarted(object sender, EventArgs e)
        {
            udateSelectCommands();
        }

        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            updateSelectedEntityIds();
        }

        /// <summary>
        /// Collapses all six buttons. After this call, setting an individual visibility property is
        /// the only way shown to bring a button back.
        /// </summary>
        public void InvisibleAll()
        {
            SelectPointsVisibility = Visibility.Collapsed;
            SelectCurvesVisibility = Visibility.Collapsed;
            SelectSurfacesVisibility = Visibility.Collapsed;
            SelectSolidsVisibility = Visibility.Collapsed;
            SelectInterfaces2dVisibility = Visibility.Collapsed;
            SelectInterfaces3dVisibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The same HasFlag checks as in the constructor, repeated against the current type.
        /// Raising change notifications for the command properties makes bindings re-read the same
        /// command objects and their new IsChecked state.
        /// </summary>
        private void udateSelectCommands()
        {
            _selectPointsCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Points);
            _selectCurvesCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Curves);
            _selectSurfacesCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Surfaces);
            _selectSolidsCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Solids);
            _selectInterfaces2dCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces2d);
            _selectInterfaces3dCommand.IsChecked = SelectionManager.Instance.SelectionEntityType.HasFlag(SelectionEntityType.Interfaces3d);
            RaisePropertyChanged(() => SelectPointsCommand);
            RaisePropertyChanged(() => SelectCurvesCommand);
            RaisePropertyChanged(() => SelectSurfacesCommand);
            RaisePropertyChanged(() => SelectSolidsCommand);
            RaisePropertyChanged(() => SelectInterfaces2dCommand);
            RaisePropertyChanged(() => SelectInterfaces3dCommand);
        }

        /// <summary>
        /// Only raises notifications and stores nothing. Each getter rebuilds its text or count
        /// from the current selection whenever a binding reads it.
        /// </summary>
        private void updateSelectedEntityIds()
        {
            RaisePropertyChanged(() => SelectedPointIds);
            RaisePropertyChanged(() => SelectedCurveIds);
            RaisePropertyChanged(() => SelectedSurfaceIds);
            RaisePropertyChanged(() => SelectedSolidIds);
            RaisePropertyChanged(() => SelectedInterface2dIds);
            RaisePropertyChanged(() => SelectedInterface3dIds);

            RaisePropertyChanged(() => SelectedPointsLabel);
            RaisePropertyChanged(() => SelectedCurvesLabel);
            RaisePropertyChanged(() => SelectedSurfacesLabel);
            RaisePropertyChanged(() => SelectedSolidsLabel);
            RaisePropertyChanged(() => SelectedInterfaces2dLabel);
            RaisePropertyChanged(() => SelectedInterfaces3dLabel);
        }
        #endregion Public methods

        #region Properties
        public Visibility SelectPointsVisibility
        {
            get => _selectPointsVisibility;

            set
            {
                // Notification is raised only when the value actually changes, so setting an
                // unchanged value does not refresh bindings.
                if (_selectPointsVisibility != value)
                {
                    _selectPointsVisibility = value;
                    RaisePropertyChanged(() => SelectPointsVisibility);
                }
            }
        }

        public Visibility SelectCurvesVisibility
        {
            get => _selectCurvesVisibility;

            set
            {
                if (_selectCurvesVisibility != value)
                {
                    _selectCurvesVisibility = value;
                    RaisePropertyChanged(() => SelectCurvesVisibility);
                }
            }
        }

        public Visibility SelectSurfacesVisibility
        {
            get => _selectSurfacesVisibility;

            set
            {
                if (_selectSurfacesVisibility != value)
                {
                    _selectSurfacesVisibility = value;
                    RaisePropertyChanged(() => SelectSurfacesVisibility);
                }
            }
        }

        public Visibility SelectSolidsVisibility
        {
            get => _selectSolidsVisibility;

            set
            {
                if (_selectSolidsVisibility != value)
                {
                    _selectSolidsVisibility = value;
                    RaisePropertyChanged(() => SelectSolidsVisibility);
                }
            }
        }

        public Visibility SelectInterfaces2dVisibility
        {
            get => _selectInterfaces2dVisibility;

            set
            {
                if (_selectInterfaces2dVisibility != value)
                {
                    _selectInterfaces2dVisibility = value;
                    RaisePropertyChanged(() => SelectInterfaces2dVisibility);
                }
            }
        }

        public Visibility SelectInterfaces3dVisibility
        {
            get => _selectInterfaces3dVisibility;

            set
            {
                if (_selectInterfaces3dVisibility != value)
                {
                    _selectInterfaces3dVisibility = value;
                    RaisePropertyChanged(() => SelectInterfaces3dVisibility);
                }
            }
        }

        /// <summary>
        /// The RichCommand fields are exposed as ICommand; the IsChecked state is set only inside
        /// this class.
        /// </summary>
        public ICommand SelectPointsCommand => _selectPointsCommand;
        public ICommand SelectCurvesCommand => _selectCurvesCommand;

        public ICommand SelectSurfacesCommand => _selectSurfacesCommand;

        public ICommand SelectSolidsCommand => _selectSolidsCommand;

        public ICommand SelectInterfaces2dCommand => _selectInterfaces2dCommand;

        public ICommand SelectInterfaces3dCommand => _selectInterfaces3dCommand;

        /// <summary>
        /// The getter rebuilds the text from the points selected right now, through
        /// ActiveCommandSettingsViewModel.
        /// </summary>
        public string SelectedPointIds
        {
            get => ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Point);

            set
            {
                // The sequence matters: raise the command flag, unselect all points, select by the
                // entered ids, clear the flag, raise GeometrySelectionWasChanged, redraw, then
                // notify. Only points are replaced; for example, selected curves stay selected.
                _cadCommand.DontReactOnSelectionChange = true;

                // ToArray takes a snapshot before the loop, so the iteration does not run over the
                // live selection while items are being unselected.
                foreach(GmPoint selectedGmPoint in DataCenter.Instance.SelectedGmPoints.ToArray())
                {
                    selectedGmPoint.Unselect();
                }

                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Point, value);

                // The flag is cleared before the event is raised, so handlers of
                // GeometrySelectionWasChanged run while the command reacts to selection changes
                // normally.
                _cadCommand.DontReactOnSelectionChange = false;
                GeometrySelectionWasChanged?.Invoke(this, null);
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                // Bindings re-read the text as the getter rebuilds it from the actual selection.
                // That text can differ from the value that was entered.
                RaisePropertyChanged(nameof(SelectedPointIds));
                RaisePropertyChanged(nameof(SelectedPointsLabel));
            }
        }

        /// <summary>
        /// Counts the selection on every read; for example, three selected points give "Points
        /// (3):".
        /// </summary>
        public string SelectedPointsLabel => $"Points ({DataCenter.Instance.SelectedGmPoints.Count()}):";

        /// <summary>
        /// Works like SelectedPointIds but replaces only the curve selection, using the same flag,
        /// event, redraw and notification order.
        /// </summary>
        public string SelectedCurveIds
        {
            get => ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Curve);

            set
            {
                _cadCommand.DontReactOnSelectionChange = true;

                foreach (GmCurve selectedGmCurve in DataCenter.Instance.SelectedGmCurves.ToArray())
                {
                    selectedGmCurve.Unselect();
                }

                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Curve, value);

                _cadCommand.DontReactOnSelectionChange = false;
                GeometrySelectionWasChanged?.Invoke(this, null);
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(nameof(SelectedCurveIds));
                RaisePropertyChanged(nameof(SelectedCurvesLabel));
            }
        }

        /// <summary>
        /// Counts the selected curves on every read; for example, no selected curves gives "Curves
        /// (0):".
        /// </summary>
        public string SelectedCurvesLabel => $"Curves ({DataCenter.Instance.SelectedGmCurves.Count()}):";

        /// <summary>
        /// Works like SelectedPointIds but replaces only the surface selection.
        /// </summary>
        public string SelectedSurfaceIds
        {
            get => ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Surface);

            set
            {
                _cadCommand.DontReactOnSelectionChange = true;

                foreach (GmSurface selectedGmSurface in DataCenter.Instance.SelectedGmSurfaces.ToArray())
                {
                    selectedGmSurface.Unselect();
                }

                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Surface, value);

                _cadCommand.DontReactOnSelectionChange = false;
                GeometrySelectionWasChanged?.Invoke(this, null);
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(nameof(SelectedSurfaceIds));
                RaisePropertyChanged(nameof(SelectedSurfacesLabel));
            }
        }

        public string SelectedSurfacesLabel => $"Surfaces ({DataCenter.Instance.SelectedGmSurfaces.Count()}):";

        /// <summary>
        /// Works like SelectedPointIds but replaces only the solid selection. The solid button is
        /// collapsed outside the Atena3D space type, but this property is still bound and readable.
        /// </summary>
        public string SelectedSolidIds
        {
            get => ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Solid);

            set
            {
                _cadCommand.DontReactOnSelectionChange = true;

                foreach (GmSolid selectedGmSolid in DataCenter.Instance.SelectedGmSolids.ToArray())
                {
                    selectedGmSolid.Unselect();
                }

                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Solid, value);

                _cadCommand.DontReactOnSelectionChange = false;
                GeometrySelectionWasChanged?.Invoke(this, null);
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(nameof(SelectedSolidIds));
                RaisePropertyChanged(nameof(SelectedSolidsLabel));
            }
        }

        public string SelectedSolidsLabel => $"Solids ({DataCenter.Instance.SelectedGmSolids.Count()}):";

        /// <summary>
        /// Works like SelectedPointIds but replaces only the 2d-interface selection.
        /// </summary>
        public string SelectedInterface2dIds
        {
            get => ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Interface2d);

            set
            {
                _cadCommand.DontReactOnSelectionChange = true;

                foreach (GmInterface2d selectedGmInterface2d in DataCenter.Instance.SelectedGmInterfaces2d.ToArray())
                {
                    selectedGmInterface2d.Unselect();
                }

                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Interface2d, value);

                _cadCommand.DontReactOnSelectionChange = false;
                GeometrySelectionWasChanged?.Invoke(this, null);
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(nameof(SelectedInterface2dIds));
                RaisePropertyChanged(nameof(SelectedInterfaces2dLabel));
            }
        }

        public string SelectedInterfaces2dLabel => $"Interfaces 2d ({DataCenter.Instance.SelectedGmInterfaces2d.Count()}):";

        /// <summary>
        /// Works like SelectedPointIds but replaces only the 3d-interface selection.
        /// </summary>
        public string SelectedInterface3dIds
        {
            get => ActiveCommandSettingsViewModel.GetIdsFromSelectedEntitiesAsText(GmObjectType.Interface3d);

            set
            {
                _cadCommand.DontReactOnSelectionChange = true;

                foreach (GmInterface3d selectedGmInterface3d in DataCenter.Instance.SelectedGmInterfaces3d.ToArray())
                {
                    selectedGmInterface3d.Unselect();
                }

                ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Interface3d, value);

                _cadCommand.DontReactOnSelectionChange = false;
                GeometrySelectionWasChanged?.Invoke(this, null);
                PreWindowManager.Instance.RedrawAllViewports(false, true);

                RaisePropertyChanged(nameof(SelectedInterface3dIds));
                RaisePropertyChanged(nameof(SelectedInterfaces3dLabel));
            }
        }

        public string SelectedInterfaces3dLabel => $"Interfaces 3d ({DataCenter.Instance.SelectedGmInterfaces3d.Count()}):";
        #endregion Properties

        #region Private methods
        /// <summary>
        /// Removes the five static subscriptions made in the constructor before calling the base
        /// Dispose, so later selection events no longer reach this instance.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            SelectionManager.SelectionEntityTypeChanged -= SelectionManager_SelectionEntityTypeChanged;
            InteractiveCommand.GeometrySelectingWasStarted -= CADCommand_GeometrySelectingWasStarted;
            InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;

            UserInterface.CollectionUserControl.SelectedRowsChanged -= CollectionUserControl_SelectedRowsChanged;

            base.Dispose(dispose);
        }
        #endregion Private methods  
    }
}
