/*
 * Code-behind for the RE type grid, built on RETypesControl with EntityDataTypes.REType. The
 * constructor sets the starting button states and subscribes to static ElementType events and to
 * singleton command events, and Dispose detaches each of them again. Show-all, show-main-type and
 * approximated-reinforcement events are passed to base helpers together with the matching button.
 * Geometry-assign start and finish events switch the assign and cancel buttons and lock or unlock
 * the grid, and selection changes forward newly selected rows through the base class.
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
    /// Interaction logic for RETypesView.xaml
    /// </summary>
    public partial class RETypeView : RETypesControl
    {
        public RETypeView()
            : base(EntityDataTypes.REType)
        {
            InitializeComponent();

            // Edit, copy, delete and assign start disabled because no row is selected yet.
            this.editButton.IsEnabled = false;
            this.copyButton.IsEnabled = false;
            this.deleteButton.IsEnabled = false;
            this.assignGeometryButton.IsEnabled = false;
            this.cancelAssignButton.Visibility = Visibility.Collapsed;
            // Item1 of the Tag is the assign label, and Item2 is carried unchanged by both assign
            // handlers; it starts as null.
            this.assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, null);
            this.showAllButton.IsEnabled = true;
            this.showAllButton.Content = this.ShowAllElementTypesContent;
            // true means the next click shows all element types, and the base handler can flip
            // this parameter after the show event.
            this.showAllButton.CommandParameter = true;
            this.showMainTypeButton.IsEnabled = true;
            this.showMainTypeButton.Content = Localization.ElementTypes.ShowAllRETypes;
            this.showMainTypeButton.CommandParameter = new Tuple<ElementMainType, bool>(ElementMainType.REType, true);
            this.showApproximatedReinfsButton.IsEnabled = true;
            this.showApproximatedReinfsButton.Content = ShowApproximatedReinfsContent;
            this.showApproximatedReinfsButton.CommandParameter = true;

            ApproximatedReinfsTempShowCommand.Instance.ApproximatedReinfsShowRaised += this.Instance_ApproximatedReinfsShowRaised;
            // The static ElementType events hold this view until Dispose unsubscribes it.
            ElementType.ColorChanged += this.Item_ColorChanged;
            ElementType.IsVisibleChanged += this.Item_IsVisibleChanged;
            ElementTypesAllTempShowCommand.Instance.ElementTypesShowRaised += this.ElementTypesAll_ElementTypesShowRaised;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += this.ElementTypesMainTypeAll_ElementTypesShowRaised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged += this.Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged += this.Instance_FinishAssigningChanged;
            this.showApproximatedReinfsButton.IsEnabled = true;
            this.showApproximatedReinfsButton.Content = ShowApproximatedReinfsContent;
            this.showApproximatedReinfsButton.CommandParameter = true;
        }

        private void Instance_ApproximatedReinfsShowRaised(bool obj)
        {
            this.ApproximatedReinfsShowAll_Raised(obj, this.showApproximatedReinfsButton);
        }

        /// <summary>
        /// While assigning, the button reads finish assigning with parameter true, cancel appears,
        /// and the grid is disabled so the selected types stay fixed.
        /// </summary>
        private void Instance_StartAssigningChanged()
        {
            // Relies on the constructor having stored a Tuple<string, string> in Tag.
            this.assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.FinishAssigning, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
            this.assignGeometryButton.IsEnabled = true;
            this.assignGeometryButton.CommandParameter = true;
            this.cancelAssignButton.Visibility = Visibility.Visible;
            this.dataGrid.IsEnabled = false;
        }

        /// <summary>
        /// Returns to the idle state: assign is disabled with a null parameter, cancel is collapsed
        /// and the grid is re-enabled.
        /// </summary>
        private void Instance_FinishAssigningChanged()
        {
            this.assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
            this.assignGeometryButton.IsEnabled = false;
            this.assignGeometryButton.CommandParameter = null;
            this.cancelAssignButton.Visibility = Visibility.Collapsed;
            this.dataGrid.IsEnabled = true;
        }

        /// <summary>
        /// The base class updates showAllButton from the shown flag.
        /// </summary>
        private void ElementTypesAll_ElementTypesShowRaised(bool shown)
        {
            this.ElementTypesShowAll_Raised(shown, this.showAllButton);
        }

        /// <summary>
        /// Passes the RE-types label so the base helper can restore it when the view is reset.
        /// </summary>
        private void ElementTypesMainTypeAll_ElementTypesShowRaised(ElementMainType mainType, bool shown)
        {
            this.ElementTypesShowMainType_Raised(mainType, shown, this.showMainTypeButton, Localization.ElementTypes.ShowAllRETypes);
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selection events fired during teardown, so disposed state is never touched.
            if (this.IsDisposing)
            {
                return;
            }

            DataGrid dataGrid = sender as DataGrid;
            Button copyButton = this.copyButton;
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, this.editButton, copyButton, this.deleteButton, this.assignGeometryButton);
            // The added rows are raised only when the row selection in
            // DataCenter.Instance.ElementTypes actually changed.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.ElementTypes, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        /// <summary>
        /// After base.Dispose, every handler attached in the constructor is detached using the same
        /// method group.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ElementType.ColorChanged -= this.Item_ColorChanged;
            ElementType.IsVisibleChanged -= this.Item_IsVisibleChanged;
            ElementTypesAllTempShowCommand.Instance.ElementTypesShowRaised -= this.ElementTypesAll_ElementTypesShowRaised;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= this.ElementTypesMainTypeAll_ElementTypesShowRaised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged -= this.Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged -= this.Instance_FinishAssigningChanged;
            ApproximatedReinfsTempShowCommand.Instance.ApproximatedReinfsShowRaised -= this.Instance_ApproximatedReinfsShowRaised;
        }
    }
}
