/*
 * Code-behind that turns the regression delete button on or off and hands it the selected
 * regression's Id as its command parameter.
 */
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface {
    public partial class TaskDynamicUserControl : UserControl {
        public TaskDynamicUserControl() {
            InitializeComponent();
        }

        private void Regressions_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var dataGrid = sender as DataGrid;
            if (dataGrid.SelectedItems.Count == 0) {
                deleteButton.IsEnabled = false;
            } else if (dataGrid.SelectedItems.Count == 1) {
                int id = ((AmRegressionViewModel)dataGrid.SelectedItem).Id;
                deleteButton.IsEnabled = true;
                deleteButton.CommandParameter = id;
            }
        }
    }
}
