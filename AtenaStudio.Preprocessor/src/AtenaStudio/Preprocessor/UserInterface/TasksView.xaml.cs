/*
 * Shows the task collection in a grid and ties its toolbar to the selection. Edit, copy and delete
 * follow the shared helper. Preview, save-as and run are enabled only when exactly one task is
 * selected, and they receive that task's Id as command parameter. Selection changes are forwarded
 * to the task collection and reported to listeners.
 */
namespace AtenaStudio.Preprocessor.UserInterface
{
    using System.Windows.Controls;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Settings;

    /// <summary>
    /// Логика взаимодействия для TasksView.xaml
    /// </summary>
    public partial class TasksView : CollectionUserControl
    {
        public TasksView()
            : base(EntityDataTypes.AmTask | EntityDataTypes.AmTask)
        {
            this.InitializeComponent();
            this.ShowHideColumns();
            // Create is enabled and copy starts disabled; refreshButtons then sets the
            // selection-dependent buttons.
            this.createButton.IsEnabled = true;
            this.copyButton.IsEnabled = false;

            this.refreshButtons();
        }

        private void ShowHideColumns()
        {
            var proj = PreProject.Instance.AnalysisType;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsDisposing)
            {
                return;
            }

            this.refreshButtons();
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.AmTasks, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        private void refreshButtons()
        {
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(this.dataGrid, this.editButton, this.copyButton, this.deleteButton, null);
            // With no selection the three task actions are disabled and keep whatever parameter
            // they had.
            if (this.dataGrid.SelectedItems.Count == 0)
            {
                this.previewButton.IsEnabled = false;
                this.runButton.IsEnabled = false;
                this.saveAsButton.IsEnabled = false;
            }
            else if (this.dataGrid.SelectedItems.Count == 1)
            {
                // SelectedItem must be an AmTask for this cast; a task with Id 7 makes all three
                // commands receive 7.
                var max = ((AmTask)this.dataGrid.SelectedItem).Id;
                this.previewButton.IsEnabled = true;
                this.previewButton.CommandParameter = max;
                this.saveAsButton.IsEnabled = true;
                this.saveAsButton.CommandParameter = max;
                this.runButton.IsEnabled = true;
                this.runButton.CommandParameter = max;

            }
            else if (this.dataGrid.SelectedItems.Count > 1)
            {
                // With several rows selected there is no single Id to pass, so the three actions
                // are disabled.
                this.previewButton.IsEnabled = false;
                this.saveAsButton.IsEnabled = false;
                this.runButton.IsEnabled = false;
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
