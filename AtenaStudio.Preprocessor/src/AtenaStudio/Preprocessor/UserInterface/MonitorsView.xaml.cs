/*
 * Presents the monitor collection in a grid and keeps its toolbar in step with the data and with
 * two command singletons. SetButtons decides which per-subject show buttons are enabled, at
 * construction and on every collection change. MonitorToGeometryAssignCommand moves the view into
 * and out of an assigning mode through its start and finish events. MonitorsTempShowCommand flips
 * each show button between show and restore through its show event. Handlers are attached to
 * static and singleton events in the constructor and detached in Dispose, and the show and hidden
 * icons exist only after Loaded has run.
 */
namespace AtenaStudio.Preprocessor.UserInterface
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using AtenaStudio.Localization;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Settings;

    /// <summary>
    /// Interaction logic for MonitorsView.xaml
    /// </summary>
    public partial class MonitorsView : CollectionUserControl
    {
        /// <summary>
        /// Icons cached on Loaded so Instance_MonitorsShowRaised can swap each subject button
        /// between its show and hidden picture; they stay null until Loaded runs, so a show event
        /// before then sets the button content to null.
        /// </summary>
        private Image _showPointImage;
        private Image _showCurveImage;
        private Image _showSurfaceImage;
        private Image _showSolidImage;
        private Image _hidePointImage;
        private Image _hideCurveImage;
        private Image _hideSurfaceImage;
        private Image _hideSolidImage;

        public MonitorsView()
            : base(EntityDataTypes.AmMonitor | EntityDataTypes.AmMonitor)
        {
            this.InitializeComponent();

            // Tag holds a (label, extra) pair; the start and finish handlers replace only the
            // label and carry Item2 over, so they rely on Tag being this tuple type.
            this.assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry, null);
            // Same helper that DataGrid_SelectionChanged calls; running it here applies it before
            // any selection event arrives.
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(this.dataGrid, this.editButton, this.copyButton, this.deleteButton, this.assignGeometryButton);

            // Cancel is visible only between the start and finish assigning events.
            this.cancelAssignButton.Visibility = Visibility.Collapsed;

            // Static and singleton events hold a reference to this view through these handlers
            // until Dispose removes the same handlers.
            AmMonitor.ColorChanged += this.Item_ColorChanged;
            AmMonitor.IsVisibleChanged += this.Item_IsVisibleChanged;
            AmMonitor.IsShownLabelChanged += this.Item_IsShownLabelChanged;
            DataCenter.Instance.AmMonitors.CollectionChanged += this.AmMonitors_CollectionChanged;

            MonitorToGeometryAssignCommand.Instance.StartAssigningChanged += this.Instance_StartAssigningChanged;
            MonitorToGeometryAssignCommand.Instance.FinishAssigningChanged += this.Instance_FinishAssigningChanged;

            MonitorsTempShowCommand.Instance.MonitorsShowRaised += this.Instance_MonitorsShowRaised;

            // Each show button carries (subject, true) in show mode; Instance_MonitorsShowRaised
            // sets the bool to false once that subject is shown and back to true on restore.
            this.showPointButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Point, true);
            this.showCurveButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Curve, true);
            this.showSurfaceButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Surface, true);
            this.showSolidButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Solid, true);
            this.showAllButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.All, true);

            this.showAllButton.Content = Analysis.ShowAllConditions;
            this.showPointButton.ToolTip = Analysis.ShowPointConditions;
            this.showCurveButton.ToolTip = Analysis.ShowCurveConditions;
            this.showSurfaceButton.ToolTip = Analysis.ShowSurfaceConditions;
            this.showSolidButton.ToolTip = Analysis.ShowSolidConditions;
            this.showAllButton.ToolTip = Analysis.ShowAllConditions;

            // Sets the initial enabled state from the monitors already in the collection.
            this.SetButtons();
        }

        private void CollectionUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // FindResource throws if a key cannot be found, and the as-cast leaves a field null if
            // the resource is not an Image.
            this._showPointImage = this.FindResource("ViewPointIcon") as Image;
            this._showCurveImage = this.FindResource("ViewCurveIcon") as Image;
            this._showSurfaceImage = this.FindResource("ViewSurfaceIcon") as Image;
            this._showSolidImage = this.FindResource("ViewSolidIcon") as Image;

            this._hidePointImage = this.FindResource("HiddenPointIcon") as Image;
            this._hideCurveImage = this.FindResource("HiddenCurveIcon") as Image;
            this._hideSurfaceImage = this.FindResource("HiddenSurfaceIcon") as Image;
            this._hideSolidImage = this.FindResource("HiddenSolidIcon") as Image;

            // Only the four subject buttons get icons; the show-all button keeps the text set in
            // the constructor.
            this.showPointButton.Content = this._showPointImage;
            this.showCurveButton.Content = this._showCurveImage;
            this.showSurfaceButton.Content = this._showSurfaceImage;
            this.showSolidButton.Content = this._showSolidImage;
        }

        private void AmMonitors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetButtons();
        }

        /// <summary>
        /// Example: with two Curve monitors and nothing else, only the curve and show-all buttons
        /// are enabled; with an empty collection every button is disabled.
        /// </summary>
        private void SetButtons()
        {
            this.showPointButton.IsEnabled = DataCenter.Instance.AmMonitors.Count(m => m.SubjectType == MonitorSubject.Point) > 0;
            this.showCurveButton.IsEnabled = DataCenter.Instance.AmMonitors.Count(m => m.SubjectType == MonitorSubject.Curve) > 0;
            this.showSurfaceButton.IsEnabled = DataCenter.Instance.AmMonitors.Count(m => m.SubjectType == MonitorSubject.Surface) > 0;
            this.showSolidButton.IsEnabled = DataCenter.Instance.AmMonitors.Count(m => m.SubjectType == MonitorSubject.Solid) > 0;
            this.showAllButton.IsEnabled = DataCenter.Instance.AmMonitors.Count > 0;
        }

        private void Instance_StartAssigningChanged()
        {
            // Swaps the label to FinishAssigning and sets the parameter to true while keeping
            // Item2 from the current Tag.
            this.assignGeometryButton.Tag = new Tuple<string, string>(General.FinishAssigning, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
            this.assignGeometryButton.IsEnabled = true;
            this.assignGeometryButton.CommandParameter = true;
            this.cancelAssignButton.Visibility = Visibility.Visible;
            // The grid is disabled while assigning, so the selection cannot change until the
            // finish event enables it again.
            this.dataGrid.IsEnabled = false;
        }

        private void Instance_FinishAssigningChanged()
        {
            this.assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
            // The button is left disabled with a null parameter; the selection helper, which also
            // receives this button, runs again on the next selection change.
            this.assignGeometryButton.IsEnabled = false;
            this.assignGeometryButton.CommandParameter = null;
            this.cancelAssignButton.Visibility = Visibility.Collapsed;
            this.dataGrid.IsEnabled = true;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events raised while the control is being torn down are ignored.
            if (this.IsDisposing)
            {
                return;
            }

            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, this.editButton, this.copyButton, this.deleteButton, this.assignGeometryButton);
            // Selection is forwarded to the monitor collection, and listeners get the added rows
            // only when the helper reports a change.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.AmMonitors, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        /// <summary>
        /// shown is true after subjects were shown and false on restore. In the shown branch each
        /// button whose flag monitorSubject has goes to restore mode: bool false, hidden icon,
        /// RestoreView tooltip. In the restore branch the test is inverted, so buttons whose flags
        /// are set keep their state and the others return to show mode. For example, shown false
        /// with Curve set but not Point leaves the curve button as it is and returns the point
        /// button to show mode.
        /// </summary>
        private void Instance_MonitorsShowRaised(bool shown, MonitorSubject monitorSubject)
        {
            // Show all
            if (shown)
            {
                if (monitorSubject.HasFlag(MonitorSubject.Point))
                {
                    this.showPointButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Point, false);
                    this.showPointButton.Content = this._hidePointImage;
                    this.showPointButton.ToolTip = General.RestoreView;
                }

                if (monitorSubject.HasFlag(MonitorSubject.Curve))
                {
                    this.showCurveButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Curve, false);
                    this.showCurveButton.Content = this._hideCurveImage;
                    this.showCurveButton.ToolTip = General.RestoreView;
                }

                if (monitorSubject.HasFlag(MonitorSubject.Surface))
                {
                    this.showSurfaceButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Surface, false);
                    this.showSurfaceButton.Content = this._hideSurfaceImage;
                    this.showSurfaceButton.ToolTip = General.RestoreView;
                }

                if (monitorSubject.HasFlag(MonitorSubject.Solid))
                {
                    this.showSolidButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Solid, false);
                    this.showSolidButton.Content = this._hideSolidImage;
                    this.showSolidButton.ToolTip = General.RestoreView;
                }

                if (monitorSubject.HasFlag(MonitorSubject.All))
                {
                    this.showAllButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.All, false);
                    // The show-all button shows RestoreViewContent in place of text and keeps its
                    // tooltip.
                    this.showAllButton.Content = this.RestoreViewContent;
                }
            }
            // Restore shown state
            else
            {
                if (!monitorSubject.HasFlag(MonitorSubject.Point))
                {
                    this.showPointButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Point, true);
                    this.showPointButton.Content = this._showPointImage;
                    this.showPointButton.ToolTip = Analysis.ShowPointConditions;
                }

                if (!monitorSubject.HasFlag(MonitorSubject.Curve))
                {
                    this.showCurveButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Curve, true);
                    this.showCurveButton.Content = this._showCurveImage;
                    this.showCurveButton.ToolTip = Analysis.ShowCurveConditions;
                }

                if (!monitorSubject.HasFlag(MonitorSubject.Surface))
                {
                    this.showSurfaceButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Surface, true);
                    this.showSurfaceButton.Content = this._showSurfaceImage;
                    this.showSurfaceButton.ToolTip = Analysis.ShowSurfaceConditions;
                }

                if (!monitorSubject.HasFlag(MonitorSubject.Solid))
                {
                    this.showSolidButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.Solid, true);
                    this.showSolidButton.Content = this._showSolidImage;
                    this.showSolidButton.ToolTip = Analysis.ShowSolidConditions;
                }

                if (!monitorSubject.HasFlag(MonitorSubject.All))
                {
                    this.showAllButton.CommandParameter = new Tuple<MonitorSubject, bool>(MonitorSubject.All, true);
                    // Restoring sets only the content; the show-all tooltip stays as set in the
                    // constructor.
                    this.showAllButton.Content = Analysis.ShowAllConditions;
                }
            }
        }

        public override void Dispose()
        {
            // Base cleanup runs first, then every subscription made in the constructor is removed
            // so the static and singleton events no longer reference this view.
            base.Dispose();

            MonitorToGeometryAssignCommand.Instance.StartAssigningChanged -= this.Instance_StartAssigningChanged;
            MonitorToGeometryAssignCommand.Instance.FinishAssigningChanged -= this.Instance_FinishAssigningChanged;

            MonitorsTempShowCommand.Instance.MonitorsShowRaised -= this.Instance_MonitorsShowRaised;

            AmMonitor.ColorChanged -= this.Item_ColorChanged;
            AmMonitor.IsVisibleChanged -= this.Item_IsVisibleChanged;
            AmMonitor.IsShownLabelChanged -= this.Item_IsShownLabelChanged;
            DataCenter.Instance.AmMonitors.CollectionChanged -= this.AmMonitors_CollectionChanged;
        }
    }
}
