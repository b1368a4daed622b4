/*
 * Code-behind for the rebar-type grid, built on RETypesControl with EntityDataTypes.REBarType. The
 * constructor sets the starting button states and subscribes to static ElementType events and to
 * events of singleton commands. Dispose removes each of those handlers, because a static or
 * singleton publisher keeps referencing and calling the view as long as a handler stays attached.
 * Show-command events flip toggle buttons between a show state and a restore state by swapping
 * Content and CommandParameter. Geometry-assign events lock the grid for the duration of an
 * assignment, and selection changes update the buttons and forward newly selected rows through the
 * base class.
 */
using RennoVex;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using CALMENO.GeometryLibrary;
using System;
using System.Windows;
using System.Windows.Controls;


namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for REBarTypesView.xaml
    /// </summary>
    public partial class REBarTypesView : RETypesControl
    {
        /// <summary>
        /// Stored so that REBarTypesShow_Raised can put this label back after the button has shown
        /// the restore text.
        /// </summary>
        private readonly string _showRebarTypesButtonContent = Localization.ElementTypes.ShowBarTypes;
        public REBarTypesView()
            :base(EntityDataTypes.REBarType)
        {
            InitializeComponent();

            // Only create and the show toggles start enabled, while copy, edit, delete and assign
            // start disabled with nothing selected.
            this.createButton.IsEnabled = true;
            this.createButton.ToolTip = this.createButtonText.Text;
            this.copyButton.IsEnabled = false;
            this.editButton.IsEnabled = false;
            this.deleteButton.IsEnabled = false;
            this.assignGeometryButton.IsEnabled = false;
            // Tag pairs the label text (Item1) with a second string that the assign handlers carry
            // over unchanged; the second string starts as null.
            this.assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, null);
            this.cancelAssignButton.Visibility = Visibility.Collapsed;
            this.showMainTypeButton.IsEnabled = true;
            this.showMainTypeButton.Content = Localization.ElementTypes.ShowAllRETypes;
            this.showMainTypeButton.CommandParameter = new Tuple<ElementMainType, bool>(ElementMainType.REType, true);
            this.showTypeButton.IsEnabled = true;
            this.showTypeButton.Content = this._showRebarTypesButtonContent;
            // A Tuple of a main type and true asks the command to show. REBarTypesShow_Raised
            // swaps the bool once the types are shown, turning the button into a restore toggle.
            this.showTypeButton.CommandParameter = new Tuple<REMainType, bool>(REMainType.BarType, true);
            this.showApproximatedReinfsButton.IsEnabled = true;
            this.showApproximatedReinfsButton.Content = ShowApproximatedReinfsContent;
            this.showApproximatedReinfsButton.CommandParameter = true;

            // These are static events, so the subscriptions outlive the control unless Dispose
            // removes them.
            ElementType.ColorChanged += this.Item_ColorChanged;

            ElementType.IsVisibleChanged += this.Item_IsVisibleChanged;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += this.ElementTypesMainTypeAll_ElementTypesShowRaised;
            RETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += this.REBarTypesShow_Raised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged += this.Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged += this.Instance_FinishAssigningChanged;
            ApproximatedReinfsTempShowCommand.Instance.ApproximatedReinfsShowRaised += this.Instance_ApproximatedReinfsShowRaised;
        }

        /// <summary>
        /// Passes this view's button to the base helper so the base class can update its state.
        /// </summary>
        private void Instance_ApproximatedReinfsShowRaised(bool obj)
        {
            this.ApproximatedReinfsShowAll_Raised(obj, this.showApproximatedReinfsButton);
        }

        private void ElementTypesMainTypeAll_ElementTypesShowRaised(ElementMainType mainType, bool shown)
        {
            this.ElementTypesShowMainType_Raised(mainType, shown, this.showMainTypeButton, Localization.ElementTypes.ShowAllRETypes);
        }

        /// <summary>
        /// Relabels assign to finish assigning and keeps Tag.Item2. It enables the button with
        /// parameter true, shows cancel, and disables the grid so the selection cannot change
        /// during assignment.
        /// </summary>
        private void Instance_StartAssigningChanged()
        {
            // This line requires Tag to already hold a Tuple<string, string>, which the
            // constructor sets up.
            this.assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.FinishAssigning, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
            this.assignGeometryButton.IsEnabled = true;
            this.assignGeometryButton.CommandParameter = true;
            this.cancelAssignButton.Visibility = Visibility.Visible;
            this.dataGrid.IsEnabled = false;
        }

        /// <summary>
        /// Undoes the start state: the assign label returns, the button is disabled with a null
        /// parameter, cancel is hidden, and the grid is usable again.
        /// </summary>
        private void Instance_FinishAssigningChanged()
        {
            this.assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
            this.assignGeometryButton.IsEnabled = false;
            this.assignGeometryButton.CommandParameter = null;
            this.cancelAssignButton.Visibility = Visibility.Collapsed;
            this.dataGrid.IsEnabled = true;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events can arrive while the control is being torn down, and returning
            // early keeps buttons and DataCenter untouched then.
            if (this.IsDisposing)
            {
                return;
            }

            DataGrid dataGrid = sender as DataGrid;
            Button copyButton = this.copyButton;
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, this.editButton, copyButton, this.deleteButton, this.assignGeometryButton);
            // The newly added items are raised through the base class only when the helper reports
            // that the row selection in DataCenter.Instance.ElementTypes changed.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.ElementTypes, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        /// <summary>
        /// When the bar types are shown, the button offers RestoreViewContent with false; when they
        /// are hidden, it offers the rebar label with true. For example, the event (BarType, true)
        /// leaves the parameter (BarType, false), so the next click restores the view.
        /// </summary>
        private void REBarTypesShow_Raised(REMainType mainType, bool shown)
        {
            if (shown)
            {
                this.showTypeButton.Content = this.RestoreViewContent;
                this.showTypeButton.CommandParameter = new Tuple<REMainType, bool>(mainType, false);
            }
            else
            {
                this.showTypeButton.Content = this._showRebarTypesButtonContent;
                this.showTypeButton.CommandParameter = new Tuple<REMainType, bool>(mainType, true);
            }
        }

        /// <summary>
        /// base.Dispose runs first, then each subscription made in the constructor is removed with
        /// the same handler. Any handler added to the constructor needs a matching removal here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ElementType.ColorChanged -= this.Item_ColorChanged;
            ElementType.IsVisibleChanged -= this.Item_IsVisibleChanged;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= this.ElementTypesMainTypeAll_ElementTypesShowRaised;
            RETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= this.REBarTypesShow_Raised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged -= this.Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged -= this.Instance_FinishAssigningChanged;
            ApproximatedReinfsTempShowCommand.Instance.ApproximatedReinfsShowRaised -= this.Instance_ApproximatedReinfsShowRaised;
        }
    }
}
