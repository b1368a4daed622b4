/*
 * Shows the extrusion mesh-parameter collection in a data grid and keeps its buttons in step with
 * the selection, the collection and two shared commands. The constructor subscribes to static
 * events, to events on the command singletons and to the collection; Dispose removes every one of
 * those subscriptions. The show-solid button switches between a show state and a restore state
 * when the temp-show command reports back. During geometry assignment, the assign button becomes a
 * finish button, a cancel button appears and the grid is locked until assignment finishes.
 */
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for FEMeshExtrusionParamsView.xaml
    /// </summary>
    public partial class FEMeshExtrusionParamsView : CollectionUserControl
    {
        /// <summary>
        /// Icons for the two show-solid states, filled from XAML resources when the control is
        /// loaded.
        /// </summary>
        private Image _showSolidImage;
        private Image _hideSolidImage;

        public FEMeshExtrusionParamsView()
            : base(EntityDataTypes.FEMeshExtrusionParams)
        {
            InitializeComponent();

            FEMeshParams.IsVisibleChanged += Item_IsVisibleChanged;
            FEMeshExtrusionParams.IsSelectedChanged += Item_IsShownLabelChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
            FEMeshParamsTypeTempShowCommand.Instance.FEMeshParamsShowRaised += Instance_FEMeshParamsShowRaised;

            // Item1 is the button label. Item2 starts as null and is carried over unchanged each
            // time the start and finish handlers swap the label.
            assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry, null);

            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, editButton, copyButton, deleteButton, assignGeometryButton);

            cancelAssignButton.Visibility = Visibility.Collapsed;
            cancelAssignButton.CommandParameter = null;

            DataCenter.Instance.FEMeshExtrusionParams.CollectionChanged += FEMeshExtrusionParams_CollectionChanged;

            // Tells the shared command to act on solid geometry for extrusion parameters.
            solidButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Extrusion);
            // The trailing true asks the temp-show command to show. The show-raised handler flips
            // it to false once parameters are shown.
            showSolidButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Solid, FEMeshParamsType.Extrusion, true);
            showSolidButton.Content = new Image()
            {
                Source = new BitmapImage(new Uri(@"pack://application:,,,/Resources/SmallIcons/ShowSolidIcon.png"))
            };
            showSolidButton.ToolTip = FEMeshParameters.ShowSolidParams;
            // Enabled only while at least one solid extrusion parameter exists. The
            // collection-changed handler re-checks this on every change.
            showSolidButton.IsEnabled = DataCenter.Instance.FEMeshExtrusionParams.FEMeshExtrusionSolidParams.Count > 0;
        }

        private void CollectionUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Replaces the pack-URI image set in the constructor with the resource icons. The
            // show-raised handler relies on these fields.
            _showSolidImage = FindResource("ViewSolidIcon") as Image;
            _hideSolidImage = FindResource("HiddenSolidIcon") as Image;

            showSolidButton.Content = _showSolidImage;
        }

        private void FEMeshExtrusionParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            showSolidButton.IsEnabled = DataCenter.Instance.FEMeshExtrusionParams.FEMeshExtrusionSolidParams.Count > 0;
        }

        private void Instance_FEMeshParamsShowRaised(bool shown, GmObjectType gmObjectType)
        {
            // When parameters are shown, the next click must restore the view. So the parameter
            // carries false and the icon and tooltip switch to the hide state.
            if (shown)
            {
                showSolidButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Solid, FEMeshParamsType.Extrusion, false);
                showSolidButton.Content = _hideSolidImage;
                showSolidButton.ToolTip = General.RestoreView;
            }
            else
            {
                showSolidButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Solid, FEMeshParamsType.Extrusion, true);
                showSolidButton.Content = _showSolidImage;
                showSolidButton.ToolTip = FEMeshParameters.ShowSolidParams;
            }
        }

        private void Instance_StartAssigningChanged()
        {
            // Only the label changes to the finish text. Item2 is copied from the current Tag, so
            // Tag must already hold a string tuple.
            assignGeometryButton.Tag = new Tuple<string, string>(General.FinishAssigning,
                (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;
            // A true parameter makes the next click on the same button finish the assignment
            // rather than start it.
            assignGeometryButton.CommandParameter = true;
            cancelAssignButton.Visibility = Visibility.Visible;
            // Locks the grid so the selection cannot change while geometry is being assigned.
            dataGrid.IsEnabled = false;
        }

        private void Instance_FinishAssigningChanged()
        {
            assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry,
                (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;
            assignGeometryButton.CommandParameter = null;
            cancelAssignButton.Visibility = Visibility.Collapsed;
            dataGrid.IsEnabled = true;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection events raised while the control is being torn down.
            if (IsDisposing)
            {
                return;
            }

            var dg = sender as DataGrid;
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dg, editButton, copyButton, deleteButton, assignGeometryButton);

            // The cast requires that the helper call above left an int in CommandParameter. The
            // edit command then receives that int paired with the extrusion type.
            editButton.CommandParameter = new Tuple<int, FEMeshParamsType>((int)editButton.CommandParameter,
                FEMeshParamsType.Extrusion);

            // Selected rows are announced only when the helper reports that the row selection of
            // the extrusion collection actually changed.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.FEMeshExtrusionParams, e))
            {
                RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            // These publishers are static or singletons. Without unsubscribing, they would keep
            // calling into this control after disposal.
            FEMeshParams.IsVisibleChanged -= Item_IsVisibleChanged;
            FEMeshExtrusionParams.IsSelectedChanged -= Item_IsShownLabelChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;
            FEMeshParamsTypeTempShowCommand.Instance.FEMeshParamsShowRaised -= Instance_FEMeshParamsShowRaised;

            DataCenter.Instance.FEMeshExtrusionParams.CollectionChanged -= FEMeshExtrusionParams_CollectionChanged;
        }
    }
}
