/*
 * Drives the toolbar and grid of the advanced finite-element mesh parameters view, keeping button
 * state in step with shared data and command events. The constructor subscribes to static events,
 * to the singleton assign and temporary-show commands, and to the shared advanced-params
 * collection; Dispose removes each of those six subscriptions. Collection changes re-run
 * SetButtons, which enables the show buttons only when their category has entries. The show
 * buttons toggle between a show state and a restore state when the show command reports back.
 * While geometry assignment runs, the grid is locked and a cancel button appears.
 */
namespace AtenaStudio.Preprocessor.UserInterface {

    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Data.T3d;
    using AtenaStudio.Preprocessor.Helpers;

    public partial class FEMeshAdvancedParamsView : CollectionUserControl {

        /// <summary>
        /// Icons for the show and restore states of each show button; they stay null until the
        /// Loaded handler resolves them from resources.
        /// </summary>
        private Image _showPointImage;
        private Image _showCurveImage;
        private Image _showSurfaceImage;
        private Image _hidePointImage;
        private Image _hideCurveImage;
        private Image _hideSurfaceImage;

        /// <summary>
        /// The tuples built below are the command parameters each button passes to its command,
        /// always tagged as Advanced so the shared commands know which parameter set the click
        /// refers to.
        /// </summary>
        public FEMeshAdvancedParamsView() : base(EntityDataTypes.FEMeshAdvancedParams) {
            InitializeComponent();
            FEMeshParams.IsVisibleChanged += Item_IsVisibleChanged;
            FEMeshAdvancedParams.IsSelectedChanged += Item_IsShownLabelChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
            FEMeshParamsTypeTempShowCommand.Instance.FEMeshParamsShowRaised += Instance_FEMeshParamsShowRaised;
            // Item1 is the assign button's label and Item2 starts as null; the assign start and
            // finish handlers replace only Item1 and carry Item2 over.
            this.assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, null);
            // Run once here so the edit, copy, delete and assign buttons match the grid before any
            // selection event arrives.
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(this.dataGrid, this.editButton, this.copyButton, this.deleteButton, this.assignGeometryButton);
            // Cancel is only shown while an assignment is in progress.
            this.cancelAssignButton.Visibility = Visibility.Collapsed;
            this.cancelAssignButton.CommandParameter = null;
            DataCenter.Instance.FEMeshAdvancedParams.CollectionChanged += FEMeshAdvancedParams_CollectionChanged;
            // Each button pairs a geometry kind with the Advanced parameter type.
            this.pointButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Point, FEMeshParamsType.Advanced);
            this.curveButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Curve, FEMeshParamsType.Advanced);
            this.surfaceButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType>(GmObjectType.Surface, FEMeshParamsType.Advanced);
            // Enable the show buttons from the current collection counts before any change event
            // fires.
            SetButtons();
            // The third item asks the command to show when true; the show handler flips it to
            // false so the next click restores the view instead.
            this.showPointButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Point, FEMeshParamsType.Advanced, true);
            this.showCurveButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Curve, FEMeshParamsType.Advanced, true);
            this.showSurfaceButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Surface, FEMeshParamsType.Advanced, true);
            this.showAllButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.All, FEMeshParamsType.Advanced, true);
            this.showAllButton.Content = AtenaStudio.Localization.FEMeshParameters.ShowAllParams;
            this.showPointButton.ToolTip = AtenaStudio.Localization.FEMeshParameters.ShowPointParams;
            this.showCurveButton.ToolTip = AtenaStudio.Localization.FEMeshParameters.ShowCurveParams;
            this.showSurfaceButton.ToolTip = AtenaStudio.Localization.FEMeshParameters.ShowSurfaceParams;
        }

        /// <summary>
        /// Icons are resolved here rather than in the constructor; until this runs, the show
        /// handler would assign null images.
        /// </summary>
        private void CollectionUserControl_Loaded(object sender, RoutedEventArgs e) {
            _showPointImage = this.FindResource("ViewPointIcon") as Image;
            _showCurveImage = this.FindResource("ViewCurveIcon") as Image;
            _showSurfaceImage = this.FindResource("ViewSurfaceIcon") as Image;
            _hidePointImage = this.FindResource("HiddenPointIcon") as Image;
            _hideCurveImage = this.FindResource("HiddenCurveIcon") as Image;
            _hideSurfaceImage = this.FindResource("HiddenSurfaceIcon") as Image;
            showPointButton.Content = _showPointImage;
            showCurveButton.Content = _showCurveImage;
            showSurfaceButton.Content = _showSurfaceImage;
        }

        /// <summary>
        /// Any add, remove or reset in the shared collection can empty or fill a category, so the
        /// enable state is recomputed.
        /// </summary>
        private void FEMeshAdvancedParams_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            SetButtons();
        }

        /// <summary>
        /// Example: with two curve entries and no point or surface entries, only the curve and all
        /// buttons are enabled, since the all button tests the whole collection count.
        /// </summary>
        private void SetButtons() {
            showPointButton.IsEnabled = DataCenter.Instance.FEMeshAdvancedParams.FEMeshAdvancedPointParams.Count > 0;
            showCurveButton.IsEnabled = DataCenter.Instance.FEMeshAdvancedParams.FEMeshAdvancedCurveParams.Count > 0;
            showSurfaceButton.IsEnabled = DataCenter.Instance.FEMeshAdvancedParams.FEMeshAdvancedSurfaceParams.Count > 0;
            showAllButton.IsEnabled = DataCenter.Instance.FEMeshAdvancedParams.Count > 0;
        }

        /// <summary>
        /// When shown is true, each button whose flag is present in gmObjectType switches to
        /// restore mode. When false, each button whose flag is absent switches back to show mode,
        /// so the kinds named in gmObjectType keep their current state.
        /// </summary>
        private void Instance_FEMeshParamsShowRaised(bool shown, GmObjectType gmObjectType) {
            if (shown) {
                if (gmObjectType.HasFlag(GmObjectType.Point)) {
                    showPointButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Point, FEMeshParamsType.Advanced, false);
                    showPointButton.Content = _hidePointImage;
                    showPointButton.ToolTip = AtenaStudio.Localization.General.RestoreView;
                }
                if (gmObjectType.HasFlag(GmObjectType.Curve)) {
                    showCurveButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Curve, FEMeshParamsType.Advanced, false);
                    showCurveButton.Content = _hideCurveImage;
                    showCurveButton.ToolTip = AtenaStudio.Localization.General.RestoreView;
                }
                if (gmObjectType.HasFlag(GmObjectType.Surface)) {
                    showSurfaceButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Surface, FEMeshParamsType.Advanced, false);
                    showSurfaceButton.Content = _hideSurfaceImage;
                    showSurfaceButton.ToolTip = AtenaStudio.Localization.General.RestoreView;
                }
                // HasFlag is true only when gmObjectType holds every bit of All, so a single-kind
                // value leaves the all button unchanged here.
                if (gmObjectType.HasFlag(GmObjectType.All)) {
                    showAllButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.All, FEMeshParamsType.Advanced, false);
                    // The all button shows text rather than an icon, so it takes the restore
                    // content instead of an image.
                    showAllButton.Content = RestoreViewContent;
                    return;
                }
            } else {
                // Example: shown false with Curve resets the point and surface buttons and leaves
                // the curve button as it was.
                if (!gmObjectType.HasFlag(GmObjectType.Point)) {
                    showPointButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Point, FEMeshParamsType.Advanced, true);
                    showPointButton.Content = _showPointImage;
                    showPointButton.ToolTip = AtenaStudio.Localization.FEMeshParameters.ShowPointParams;
                }
                if (!gmObjectType.HasFlag(GmObjectType.Curve)) {
                    showCurveButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Curve, FEMeshParamsType.Advanced, true);
                    showCurveButton.Content = _showCurveImage;
                    showCurveButton.ToolTip = AtenaStudio.Localization.FEMeshParameters.ShowCurveParams;
                }
                if (!gmObjectType.HasFlag(GmObjectType.Surface)) {
                    showSurfaceButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.Surface, FEMeshParamsType.Advanced, true);
                    showSurfaceButton.Content = _showSurfaceImage;
                    showSurfaceButton.ToolTip = AtenaStudio.Localization.FEMeshParameters.ShowSurfaceParams;
                }
                // The all button is reset unless gmObjectType contains every bit of All.
                if (!gmObjectType.HasFlag(GmObjectType.All)) {
                    showAllButton.CommandParameter = new Tuple<GmObjectType, FEMeshParamsType, bool>(GmObjectType.All, FEMeshParamsType.Advanced, true);
                    showAllButton.Content = AtenaStudio.Localization.FEMeshParameters.ShowAllParams;
                }
            }
        }

        /// <summary>
        /// Switches the assign button into finish mode: enabled, labelled to finish, with a true
        /// command parameter. The grid is disabled so the selection cannot change during the
        /// assignment.
        /// </summary>
        private void Instance_StartAssigningChanged() {
            // Relies on Tag still holding the Tuple<string, string> set in the constructor; the as
            // cast yields null for any other value.
            this.assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.FinishAssigning, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
            this.assignGeometryButton.IsEnabled = true;
            this.assignGeometryButton.CommandParameter = true;
            this.cancelAssignButton.Visibility = Visibility.Visible;
            this.dataGrid.IsEnabled = false;
        }

        /// <summary>
        /// Reverses the start handler: restores the assign label, disables the button, clears its
        /// parameter, hides cancel and unlocks the grid.
        /// </summary>
        private void Instance_FinishAssigningChanged() {
            this.assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
            this.assignGeometryButton.IsEnabled = false;
            this.assignGeometryButton.CommandParameter = null;
            this.cancelAssignButton.Visibility = Visibility.Collapsed;
            this.dataGrid.IsEnabled = true;
        }

        /// <summary>
        /// Selection events can still arrive while the control is being torn down, so they are
        /// ignored once disposal has begun.
        /// </summary>
        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (IsDisposing) {
                return;
            }
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, this.editButton, this.copyButton, this.deleteButton, this.assignGeometryButton);
            // Assumes the helper call above has left an int in the edit button's parameter; the
            // cast fails otherwise. The value is then wrapped with the Advanced type for the edit
            // command.
            this.editButton.CommandParameter = new Tuple<int, FEMeshParamsType>((int)this.editButton.CommandParameter, FEMeshParamsType.Advanced);
            // Selected rows are reported only when the helper finds that the row selection itself
            // changed and applies it to the shared collection.
            if (WpfHelper.SelectIfRowsSelectionWasChanged<FEMeshAdvancedParams>(DataCenter.Instance.FEMeshAdvancedParams, e)) {
                RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        /// <summary>
        /// The static events and singleton commands hold references to these handlers, so without
        /// removing them they would keep this control alive and keep invoking it after disposal.
        /// </summary>
        public override void Dispose() {
            base.Dispose();
            FEMeshParams.IsVisibleChanged -= Item_IsVisibleChanged;
            FEMeshAdvancedParams.IsSelectedChanged -= Item_IsShownLabelChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;
            FEMeshParamsTypeTempShowCommand.Instance.FEMeshParamsShowRaised -= Instance_FEMeshParamsShowRaised;
            DataCenter.Instance.FEMeshAdvancedParams.CollectionChanged -= FEMeshAdvancedParams_CollectionChanged;
        } 
    }
}
