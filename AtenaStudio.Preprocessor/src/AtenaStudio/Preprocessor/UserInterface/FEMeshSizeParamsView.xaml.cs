/*
 * Code-behind for a collection view of finite element mesh size parameters, built on
 * CollectionUserControl for the FEMeshSizeParams data type. The constructor gives buttons their
 * command parameters and subscribes to the shared size-parameter collection, the
 * geometry-assignment command and the temporary-show command. The handlers then switch button
 * states, icons, tooltips and parameters as those sources report changes. Assignment mode turns
 * the assign button into a finish button, shows the cancel button and disables the grid until
 * assignment ends. Dispose removes every subscription the constructor made, so it must run when
 * the view is discarded.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaktionslogik für FEMeshSizeParamsView.xaml
    /// </summary>
    public partial class FEMeshSizeParamsView : CollectionUserControl
    {
        /// <summary>
        /// Show and hide icons for each geometry type. They are read from resources in the Loaded
        /// handler and swapped into the view buttons by Instance_FEMeshParamsShowRaised. Each is
        /// null if its resource is not an Image.
        /// </summary>
        private Image _showPointImage, _showCurveImage, _showSurfaceImage, _showSolidImage,
            _hidePointImage, _hideCurveImage, _hideSurfaceImage, _hideSolidImage;

        public FEMeshSizeParamsView() : base(EntityDataTypes.FEMeshSizeParams)
        {
            InitializeComponent();
            // These subscriptions go to long-lived sources. Dispose removes each of them again, so
            // any handler added here needs a matching removal there.
            FEMeshParams.IsVisibleChanged += Item_IsVisibleChanged;
            FEMeshSizeParams.IsSelectedChanged += Item_IsShownLabelChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
            FEMeshParamsTypeTempShowCommand.Instance.FEMeshParamsShowRaised += Instance_FEMeshParamsShowRaised;
            // Tag holds a pair of strings whose first item is the button label. The assignment
            // handlers replace only the first item and carry the second over, so Tag must stay a
            // Tuple<string, string>.
            assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry, null);
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, editButton, copyButton, deleteButton, assignGeometryButton);
            // Cancel stays hidden until an assignment starts, when Instance_StartAssigningChanged
            // shows it.
            cancelAssignButton.Visibility = Visibility.Collapsed;
            cancelAssignButton.CommandParameter = null;
            DataCenter.Instance.FEMeshSizeParams.CollectionChanged += FEMeshSizeParams_CollectionChanged;
            #region Set buttons
            // Each add button passes its geometry type together with FEMeshParamsType.Size, so the
            // command receiving it gets both the geometry type and the parameter kind.
            pointButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Size);
            curveButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Size);
            surfaceButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Size);
            solidButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Solid, FEMeshParamsType.Size);
            // Visible only when the project space type is Atena3D; in any other space type it is
            // collapsed.
            solidButton.Visibility = PreProject.Instance.SpaceType == SpaceType.Atena3D ? Visibility.Visible : Visibility.Collapsed;
            // Sets the initial enabled state of the show buttons from the current collection
            // contents.
            SetButtons();
            #endregion
            #region Set view buttons
            // A third tuple item of true asks the command to show parameters of that type.
            // Instance_FEMeshParamsShowRaised changes it to false while the type is shown, so the
            // next click restores the view.
            showPointButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Point, FEMeshParamsType.Size, true);
            showCurveButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Curve, FEMeshParamsType.Size, true);
            showSurfaceButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Surface, FEMeshParamsType.Size, true);
            showSolidButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Solid, FEMeshParamsType.Size, true);
            showAllButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.All, FEMeshParamsType.Size, true);
            showAllButton.Content = FEMeshParameters.ShowAllParams;
            showPointButton.ToolTip = FEMeshParameters.ShowPointParams;
            showCurveButton.ToolTip = FEMeshParameters.ShowCurveParams;
            showSurfaceButton.ToolTip = FEMeshParameters.ShowSurfaceParams;
            showSolidButton.ToolTip = FEMeshParameters.ShowSolidParams;
            #endregion
        }

        /// <summary>
        /// Enables each per-type show button only if its geometry type has at least one size
        /// parameter, and enables the show-all button if the collection holds any. For example,
        /// with two curve parameters and nothing else, only the curve and show-all buttons are
        /// enabled.
        /// </summary>
        private void SetButtons()
        {
            showPointButton.IsEnabled = DataCenter.Instance.FEMeshSizeParams.FEMeshSizePointParams.Count > 0;
            showCurveButton.IsEnabled = DataCenter.Instance.FEMeshSizeParams.FEMeshSizeCurveParams.Count > 0;
            showSurfaceButton.IsEnabled = DataCenter.Instance.FEMeshSizeParams.FEMeshSizeSurfaceParams.Count > 0;
            showSolidButton.IsEnabled = DataCenter.Instance.FEMeshSizeParams.FEMeshSizeSolidParams.Count > 0;
            showAllButton.IsEnabled = DataCenter.Instance.FEMeshSizeParams.Count > 0;
        }

        private void FEMeshSizeParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Runs on every add, removal or reset, so the enabled states follow the collection's
            // contents.
            SetButtons();
        }

        /// <summary>
        /// Icons are looked up here and put into the four per-type show buttons. The show-all
        /// button keeps its text content, which was set in the constructor.
        /// </summary>
        private void CollectionUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _showPointImage = FindResource("ViewPointIcon") as Image;
            _showCurveImage = FindResource("ViewCurveIcon") as Image;
            _showSurfaceImage = FindResource("ViewSurfaceIcon") as Image;
            _showSolidImage = FindResource("ViewSolidIcon") as Image;
            _hidePointImage = FindResource("HiddenPointIcon") as Image;
            _hideCurveImage = FindResource("HiddenCurveIcon") as Image;
            _hideSurfaceImage = FindResource("HiddenSurfaceIcon") as Image;
            _hideSolidImage = FindResource("HiddenSolidIcon") as Image;
            showPointButton.Content = _showPointImage;
            showCurveButton.Content = _showCurveImage;
            showSurfaceButton.Content = _showSurfaceImage;
            showSolidButton.Content = _showSolidImage;
        }

        /// <summary>
        /// Keeps the show buttons in step with the temporary-show command. When shown is true,
        /// every button whose flag is contained in gmObjectType switches to restore mode, with
        /// parameter false, the hidden icon and the restore tooltip. When shown is false the test
        /// is inverted: buttons whose flag is not contained return to show mode, and buttons whose
        /// flag is contained keep their current state.
        /// </summary>
        private void Instance_FEMeshParamsShowRaised(bool shown, GmObjectType gmObjectType)
        {
            if (shown)
            {
                if (gmObjectType.HasFlag(GmObjectType.Point))
                {
                    showPointButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Point, FEMeshParamsType.Size, false);
                    showPointButton.Content = _hidePointImage;
                    showPointButton.ToolTip = General.RestoreView;
                }
                if (gmObjectType.HasFlag(GmObjectType.Curve))
                {
                    showCurveButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Curve, FEMeshParamsType.Size, false);
                    showCurveButton.Content = _hideCurveImage;
                    showCurveButton.ToolTip = General.RestoreView;
                }
                if (gmObjectType.HasFlag(GmObjectType.Surface))
                {
                    showSurfaceButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Surface, FEMeshParamsType.Size, false);
                    showSurfaceButton.Content = _hideSurfaceImage;
                    showSurfaceButton.ToolTip = General.RestoreView;
                }
                if (gmObjectType.HasFlag(GmObjectType.Solid))
                {
                    showSolidButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Solid, FEMeshParamsType.Size, false);
                    showSolidButton.Content = _hideSolidImage;
                    showSolidButton.ToolTip = General.RestoreView;
                }
                // HasFlag is true only when every bit of GmObjectType.All is set in gmObjectType,
                // so the show-all button changes only for a value that covers all of All.
                if (gmObjectType.HasFlag(GmObjectType.All))
                {
                    showAllButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.All, FEMeshParamsType.Size, false);
                    showAllButton.Content = RestoreViewContent;
                }
            }
            else
            {
                // Types not contained in gmObjectType go back to show mode, with parameter true,
                // the show icon and their own tooltip.
                if (!gmObjectType.HasFlag(GmObjectType.Point))
                {
                    showPointButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Point, FEMeshParamsType.Size, true);
                    showPointButton.Content = _showPointImage;
                    showPointButton.ToolTip = FEMeshParameters.ShowPointParams;
                }
                if (!gmObjectType.HasFlag(GmObjectType.Curve))
                {
                    showCurveButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Curve, FEMeshParamsType.Size, true);
                    showCurveButton.Content = _showCurveImage;
                    showCurveButton.ToolTip = FEMeshParameters.ShowCurveParams;
                }
                if (!gmObjectType.HasFlag(GmObjectType.Surface))
                {
                    showSurfaceButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Surface, FEMeshParamsType.Size, true);
                    showSurfaceButton.Content = _showSurfaceImage;
                    showSurfaceButton.ToolTip = FEMeshParameters.ShowSurfaceParams;
                }
                if (!gmObjectType.HasFlag(GmObjectType.Solid))
                {
                    showSolidButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Solid, FEMeshParamsType.Size, true);
                    showSolidButton.Content = _showSolidImage;
                    showSolidButton.ToolTip = FEMeshParameters.ShowSolidParams;
                }
                if (!gmObjectType.HasFlag(GmObjectType.All))
                {
                    showAllButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.All, FEMeshParamsType.Size, true);
                    showAllButton.Content = FEMeshParameters.ShowAllParams;
                }
            }
        }

        /// <summary>
        /// Enters assignment mode. The assign button becomes the finish button and passes true,
        /// cancel appears, and the grid is disabled so its selection cannot be changed while
        /// geometry is being assigned.
        /// </summary>
        private void Instance_StartAssigningChanged()
        {
            // If Tag is no longer a Tuple<string, string>, the as-cast yields null and reading
            // Item2 throws.
            assignGeometryButton.Tag = new Tuple<string, string>(General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;
            assignGeometryButton.CommandParameter = true;
            cancelAssignButton.Visibility = Visibility.Visible;
            dataGrid.IsEnabled = false;
        }

        /// <summary>
        /// Leaves assignment mode by restoring the assign label, clearing the parameter, hiding
        /// cancel and re-enabling the grid. The assign button is left disabled here.
        /// </summary>
        private void Instance_FinishAssigningChanged()
        {
            assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;
            assignGeometryButton.CommandParameter = null;
            cancelAssignButton.Visibility = Visibility.Collapsed;
            dataGrid.IsEnabled = true;
        }

        /// <summary>
        /// Returns at once while the control is being disposed. Otherwise it updates the buttons
        /// for the new selection and marks the edit parameter with FEMeshParamsType.Size. It raises
        /// the selected-rows notification with the added items only when the helper reports that
        /// the selection in the shared collection changed.
        /// </summary>
        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsDisposing)
                return;
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, editButton, copyButton, deleteButton, assignGeometryButton);
            // The unboxing cast requires CommandParameter to hold an int at this point, so the
            // helper call above must leave one there. A tuple left over from an earlier call would
            // make the cast throw.
            editButton.CommandParameter = new Tuple<int, FEMeshParamsType>((int)editButton.CommandParameter, FEMeshParamsType.Size);
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.FEMeshSizeParams, e))
                RaiseSelectedRowsChanged(e.AddedItems);
        }

        public override void Dispose()
        {
            // Base cleanup runs first, then each subscription made in the constructor is removed.
            // The command instances and the shared collection outlive this view and would
            // otherwise keep calling its handlers.
            base.Dispose();
            FEMeshParams.IsVisibleChanged -= Item_IsVisibleChanged;
            FEMeshSizeParams.IsSelectedChanged -= Item_IsShownLabelChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;
            FEMeshParamsTypeTempShowCommand.Instance.FEMeshParamsShowRaised -= Instance_FEMeshParamsShowRaised;
            DataCenter.Instance.FEMeshSizeParams.CollectionChanged -= FEMeshSizeParams_CollectionChanged;
        }
    }
}
