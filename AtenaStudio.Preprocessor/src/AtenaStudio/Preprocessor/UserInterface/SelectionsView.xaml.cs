/*
 * Lists analytic-model selections, with edit, copy, delete and assign buttons that follow the grid
 * selection. Geometry-assigning mode is driven by the SelectionToGeometryAssignCommand singleton:
 * its start event locks the grid and shows a cancel button, and its finish event reverses both.
 * Static AmSelection events for visibility, label and color are routed to handlers inherited from
 * the base class. Dispose runs base cleanup and then detaches all five subscriptions.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

#region usings

#endregion

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for SelectionsView.xaml
    /// </summary>
    public partial class SelectionsView : CollectionUserControl
    {
        public SelectionsView()
            :base(Collections.EntityDataTypes.AmSelection)
        {
            InitializeComponent();

            this.createButton.IsEnabled = true;
            // The tooltip reuses the text of the createButtonText element from the markup.
            this.createButton.ToolTip = createButtonText.Text;

            editButton.IsEnabled = false;
            copyButton.IsEnabled = false;
            deleteButton.IsEnabled = false;

            // Must be a (label, string) tuple before either assigning handler runs, because both
            // cast Tag and keep its Item2.
            assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, null);

            // Unlike ConstructionProcessesView, this runs after the explicit disables, so whatever
            // the helper sets for those buttons wins.
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(this.dataGrid, this.editButton, this.copyButton,
                this.deleteButton, this.assignGeometryButton);
            this.cancelAssignButton.Visibility = Visibility.Collapsed;

            // Static events keep this instance referenced until Dispose removes the handlers.
            AmSelection.IsVisibleChanged += Item_IsVisibleChanged;
            AmSelection.IsShownLabelChanged += Item_IsShownLabelChanged;
            AmSelection.ColorChanged += Item_ColorChanged;

            SelectionToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            SelectionToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips selection work once disposal has started.
            if (this.IsDisposing)
            {
                return;
            }
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, this.editButton, this.copyButton,
                this.deleteButton, this.assignGeometryButton);

            // Forwards only the added rows, and only when the helper reports a change against the
            // AmSelections collection.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(Data.Storage.DataCenter.Instance.AmSelections, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        private void Instance_StartAssigningChanged()
        {
            // Switches the label to finish, sets the parameter to true, and disables the grid so
            // the selection stays fixed during assigning.
            assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;
            assignGeometryButton.CommandParameter = true;
            cancelAssignButton.Visibility = Visibility.Visible;
            this.dataGrid.IsEnabled = false;
        }

        private void Instance_FinishAssigningChanged()
        {
            // Restores the assign label and grid, and leaves the assign button disabled with a
            // null parameter.
            assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;
            assignGeometryButton.CommandParameter = null;
            cancelAssignButton.Visibility = Visibility.Collapsed;
            this.dataGrid.IsEnabled = true;
        }

        #region IDisposable Members
        public override void Dispose()
        {
            // Base cleanup first, then the static AmSelection handlers and the two command-event
            // handlers are removed.
            base.Dispose();
            AmSelection.IsVisibleChanged -= Item_IsVisibleChanged;
            AmSelection.IsShownLabelChanged -= Item_IsShownLabelChanged;
            AmSelection.ColorChanged -= Item_ColorChanged;

            SelectionToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            SelectionToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;
        }
        #endregion
    }
}
