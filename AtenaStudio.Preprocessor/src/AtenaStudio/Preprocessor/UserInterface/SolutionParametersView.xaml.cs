/*
 * Shows the solution parameter collection in a grid. Edit, copy and delete follow the selection
 * through the shared helper, called with no assign button, and selected rows are forwarded to the
 * parameter collection and reported to listeners.
 */
namespace AtenaStudio.Preprocessor.UserInterface
{
    using System.Windows.Controls;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Helpers;

    /// <summary>
    /// Логика взаимодействия для SolutionParametersView.xaml
    /// </summary>
    public partial class SolutionParametersView : CollectionUserControl
    {
        public SolutionParametersView()
            : base(EntityDataTypes.AmParameters | EntityDataTypes.AmParameters)
        {
            this.InitializeComponent();
            // Create does not depend on the selection; copy starts disabled before refreshButtons
            // applies the current selection.
            this.createButton.IsEnabled = true;
            this.copyButton.IsEnabled = false;

            this.refreshButtons();
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsDisposing)
            {
                return;
            }

            this.refreshButtons();
            // Listeners hear of the added rows only when the helper reports that the row selection
            // changed.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.AmParameters, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        private void refreshButtons()
        {
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(this.dataGrid, this.editButton, this.copyButton, this.deleteButton, null);
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
