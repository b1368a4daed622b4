/*
 * Shows construction-process entities in a WPF grid and keeps its buttons in step with both the
 * row selection and a geometry-assigning mode owned by the
 * ConstructionProcessToGeometryAssignCommand singleton. The constructor subscribes to the
 * singleton's start and finish events. The start handler locks the grid and reveals a cancel
 * button, and the finish handler undoes both. Dispose removes the two subscriptions before base
 * cleanup, so the singleton no longer references this view.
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
    /// Interaction logic for ConstructionProcessesView.xaml
    /// </summary>
    public partial class ConstructionProcessesView : CollectionUserControl
    {
        public ConstructionProcessesView()
            :base(Collections.EntityDataTypes.AmConstructionProcess)
        {
            InitializeComponent();

            // Tag holds a (label, second string) pair. Both assigning handlers rebuild it with a
            // new label and keep Item2, so Tag must already be this tuple type; otherwise the `as`
            // cast gives null and reading Item2 throws.
            assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, null);

            // Applies the same button update used on selection changes, here to the grid as it
            // stands right after InitializeComponent.
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(this.dataGrid, this.editButton, this.copyButton,
                this.deleteButton, this.assignGeometryButton);
            this.cancelAssignButton.Visibility = Visibility.Collapsed;

            ConstructionProcessToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            ConstructionProcessToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;

            // These run after the helper call above, so they override whatever it set for edit,
            // copy and delete.
            this.createButton.IsEnabled = true;
            this.editButton.IsEnabled = false;
            this.copyButton.IsEnabled = false;
            this.deleteButton.IsEnabled = false;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection events raised while the control is being torn down.
            if (this.IsDisposing)
            {
                return;
            }
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, this.editButton, this.copyButton,
                this.deleteButton, this.assignGeometryButton);

            // Only the newly added rows are forwarded, and only when the helper reports a change
            // against the construction-process collection.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(Data.Storage.DataCenter.Instance.AmConstructionProcesses, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        private void Instance_StartAssigningChanged()
        {
            // Swaps the label to the finish text and sets CommandParameter to true. Disabling the
            // grid stops the selection from changing while geometry is being assigned.
            assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;
            assignGeometryButton.CommandParameter = true;
            this.cancelAssignButton.Visibility = Visibility.Visible;
            this.dataGrid.IsEnabled = false;
        }

        private void Instance_FinishAssigningChanged()
        {
            // Restores the assign label and re-enables the grid. The assign button is left
            // disabled with a null parameter.
            assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;
            assignGeometryButton.CommandParameter = null;
            this.cancelAssignButton.Visibility = Visibility.Collapsed;
            this.dataGrid.IsEnabled = true;
        }

        public override void Dispose()
        {
            // Unsubscribes before base.Dispose.
            ConstructionProcessToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            ConstructionProcessToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;

            base.Dispose();
        }
    }
}
