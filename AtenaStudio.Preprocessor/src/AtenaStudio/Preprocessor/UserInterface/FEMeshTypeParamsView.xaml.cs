/*
 * Shows finite-element mesh type parameter sets in a data grid, with edit, copy, delete,
 * assign-to-geometry and temporary show buttons. The constructor subscribes to static item events,
 * to the assign and temporary-show command singletons and to the data center collection. Dispose
 * removes each of those subscriptions. The show buttons carry tuples of (object type, params type,
 * show flag). The show handler flips that flag and swaps the icon and tooltip, so one button
 * toggles between showing and restoring the view. The icons are read from resources in the Loaded
 * handler, so they only exist after the control has loaded.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows;
using System.Linq;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// FEMeshTypeParamsView.xaml için etkileşim mantığı
    /// </summary>
    public partial class FEMeshTypeParamsView : CollectionUserControl
    {
        /// <summary>
        /// Filled in the Loaded handler and null before it. The "as" casts also leave a field null
        /// if its resource is not an Image.
        /// </summary>
        Image _showSurfaceImage, _showSolidImage, _hideSurfaceImage, _hideSolidImage;

        /// <summary>
        /// The base control is told which entity collection this view edits.
        /// </summary>
        public FEMeshTypeParamsView() : base(Collections.EntityDataTypes.FEMeshTypeParams)
        {
            InitializeComponent();

            Data.T3d.FEMeshParams.IsVisibleChanged += Item_IsVisibleChanged;
            Data.T3d.FEMeshTypeParams.IsSelectedChanged += Item_IsShownLabelChanged;

            Commands.FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            Commands.FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;

            Commands.FEMeshParamsTypeTempShowCommand.Instance.FEMeshParamsShowRaised += Instance_FEMeshParamsShowRaised;

            // Item1 is the button caption and Item2 is an extra value. The start and finish
            // assigning handlers copy Item2 forward, so their casts depend on this tuple being
            // present.
            assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, null);

            // Sets the initial content of the row buttons from the grid's current selection. The
            // same helper runs again on every selection change.
            Helpers.WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, editButton, copyButton, deleteButton, assignGeometryButton);

            // Cancel is only offered while an assignment is running. The start and finish
            // assigning handlers toggle its visibility.
            cancelAssignButton.Visibility = Visibility.Collapsed;
            cancelAssignButton.CommandParameter = null;

            Data.Storage.DataCenter.Instance.FEMeshTypeParams.CollectionChanged += FEMeshTypeParams_CollectionChanged;

            // These buttons choose the geometric object type for a new parameter set.
            surfaceButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType>(Data.GeometricModel.GmObjectType.Surface, Data.T3d.FEMeshParamsType.Type);
            solidButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType>(Data.GeometricModel.GmObjectType.Solid, Data.T3d.FEMeshParamsType.Type);

            // Solid objects are only offered in 3D projects.
            solidButton.Visibility = Settings.PreProject.Instance.SpaceType == Settings.SpaceType.Atena3D ? Visibility.Visible : Visibility.Collapsed;

            SetButtons();

            // The last item, true, asks the command to show. After a show, the show handler
            // rewrites it to false, so the next click restores the view.
            showSurfaceButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType, bool>(Data.GeometricModel.GmObjectType.Surface, Data.T3d.FEMeshParamsType.Type, true);
            showSolidButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType, bool>(Data.GeometricModel.GmObjectType.Solid, Data.T3d.FEMeshParamsType.Type, true);
            showAllButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType, bool>(Data.GeometricModel.GmObjectType.All, Data.T3d.FEMeshParamsType.Type, true);

            showAllButton.Content = Localization.FEMeshParameters.ShowAllParams;

            showSurfaceButton.ToolTip = Localization.FEMeshParameters.ShowSurfaceParams;

            showSolidButton.ToolTip = Localization.FEMeshParameters.ShowSolidParams;
        }

        /// <summary>
        /// Enables each show button only when its subset is non-empty. For example, with two
        /// surface sets and no solid sets, the surface and all buttons are enabled and the solid
        /// button is not. It is re-run on every collection change.
        /// </summary>
        void SetButtons()
        {
            showSurfaceButton.IsEnabled = Data.Storage.DataCenter.Instance.FEMeshTypeParams.FEMeshTypeSurfaceParams.Count > 0;
            showSolidButton.IsEnabled = Data.Storage.DataCenter.Instance.FEMeshTypeParams.FEMeshTypeSolidParams.Count > 0;
            showAllButton.IsEnabled = Data.Storage.DataCenter.Instance.FEMeshTypeParams.Count > 0;
        }

        void FEMeshTypeParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetButtons();
        }

        /// <summary>
        /// FindResource throws if a key cannot be resolved. Until this runs, the surface and solid
        /// show buttons have no content.
        /// </summary>
        void CollectionUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _showSurfaceImage = FindResource("ViewSurfaceIcon") as Image;
            _showSolidImage = FindResource("ViewSolidIcon") as Image;
            _hideSurfaceImage = FindResource("HiddenSurfaceIcon") as Image;
            _hideSolidImage = FindResource("HiddenSolidIcon") as Image;

            showSurfaceButton.Content = _showSurfaceImage;
            showSolidButton.Content = _showSolidImage;
        }

        /// <summary>
        /// When shown is true, each button whose object type is in gmObjectType switches to restore
        /// mode. When shown is false, the test is inverted and each button whose type is NOT in
        /// gmObjectType goes back to show mode. For example, false with Surface resets the solid
        /// and all buttons (unless All includes Surface's bit) and leaves the surface button as it
        /// is.
        /// </summary>
        void Instance_FEMeshParamsShowRaised(bool shown, Data.GeometricModel.GmObjectType gmObjectType)
        {
            if (shown)
            {
                if (gmObjectType.HasFlag(Data.GeometricModel.GmObjectType.Surface))
                {
                    showSurfaceButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType, bool>(Data.GeometricModel.GmObjectType.Surface, Data.T3d.FEMeshParamsType.Type, false);
                    showSurfaceButton.Content = _hideSurfaceImage;
                    showSurfaceButton.ToolTip = Localization.General.RestoreView;
                }

                if (gmObjectType.HasFlag(Data.GeometricModel.GmObjectType.Solid))
                {
                    showSolidButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType, bool>(Data.GeometricModel.GmObjectType.Solid, Data.T3d.FEMeshParamsType.Type, false);
                    showSolidButton.Content = _hideSolidImage;
                    showSolidButton.ToolTip = Localization.General.RestoreView;
                }

                if (gmObjectType.HasFlag(Data.GeometricModel.GmObjectType.All))
                {
                    showAllButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType, bool>(Data.GeometricModel.GmObjectType.All, Data.T3d.FEMeshParamsType.Type, false);
                    // Unlike the other two, this button shows text content and keeps its tooltip.
                    showAllButton.Content = RestoreViewContent;
                }
            }
            else
            {
                // The restore branch resets only the types absent from gmObjectType.
                if (!gmObjectType.HasFlag(Data.GeometricModel.GmObjectType.Surface))
                {
                    showSurfaceButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType, bool>(Data.GeometricModel.GmObjectType.Surface, Data.T3d.FEMeshParamsType.Type, true);
                    showSurfaceButton.Content = _showSurfaceImage;
                    showSurfaceButton.ToolTip = Localization.FEMeshParameters.ShowSurfaceParams;
                }

                if (!gmObjectType.HasFlag(Data.GeometricModel.GmObjectType.Solid))
                {
                    showSolidButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType, bool>(Data.GeometricModel.GmObjectType.Solid, Data.T3d.FEMeshParamsType.Type, true);
                    showSolidButton.Content = _showSolidImage;
                    showSolidButton.ToolTip = Localization.FEMeshParameters.ShowSolidParams;
                }

                if (!gmObjectType.HasFlag(Data.GeometricModel.GmObjectType.All))
                {
                    showAllButton.CommandParameter = new Tuple<Data.GeometricModel.GmObjectType, Data.T3d.FEMeshParamsType, bool>(Data.GeometricModel.GmObjectType.All, Data.T3d.FEMeshParamsType.Type, true);
                    showAllButton.Content = Localization.FEMeshParameters.ShowAllParams;
                }
            }
        }

        /// <summary>
        /// While assigning, the button becomes the finish button: it is forced enabled and its
        /// parameter is true. The grid is disabled so the selection cannot change mid-assignment.
        /// </summary>
        void Instance_StartAssigningChanged()
        {
            assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;

            assignGeometryButton.CommandParameter = true;

            cancelAssignButton.Visibility = Visibility.Visible;
            dataGrid.IsEnabled = false;
        }

        /// <summary>
        /// Returns the button to its idle caption and disables it. The cleared parameter marks the
        /// next assignment as a fresh start. Re-enabling the grid makes selection possible again.
        /// </summary>
        void Instance_FinishAssigningChanged()
        {
            assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;

            assignGeometryButton.CommandParameter = null;

            cancelAssignButton.Visibility = Visibility.Collapsed;
            dataGrid.IsEnabled = true;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events can still fire while the base control tears down; they are ignored
            // then.
            if (IsDisposing) return;

            var dataGrid = sender as DataGrid;
            Helpers.WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, editButton, copyButton, deleteButton, assignGeometryButton);

            // The cast relies on the helper above having just stored an int in the parameter. That
            // value is wrapped with the params type so the edit command knows which kind of set it
            // edits.
            editButton.CommandParameter = new Tuple<int, Data.T3d.FEMeshParamsType>((int)editButton.CommandParameter, Data.T3d.FEMeshParamsType.Type);

            // The row-selection change is only forwarded when the helper reports that the
            // selection in the collection actually changed.
            if (Helpers.WpfHelper.SelectIfRowsSelectionWasChanged(Data.Storage.DataCenter.Instance.FEMeshTypeParams, e))
                RaiseSelectedRowsChanged(e.AddedItems);
        }

        public override void Dispose()
        {
            base.Dispose();

            // These publishers are static or singletons and outlive the view, so leaving the
            // handlers attached would keep the disposed view referenced and reacting to events.
            Data.T3d.FEMeshParams.IsVisibleChanged -= Item_IsVisibleChanged;
            Data.T3d.FEMeshTypeParams.IsSelectedChanged -= Item_IsShownLabelChanged;

            Commands.FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            Commands.FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;

            Commands.FEMeshParamsTypeTempShowCommand.Instance.FEMeshParamsShowRaised -= Instance_FEMeshParamsShowRaised;
            Data.Storage.DataCenter.Instance.FEMeshTypeParams.CollectionChanged -= FEMeshTypeParams_CollectionChanged;
        }
    }
}
