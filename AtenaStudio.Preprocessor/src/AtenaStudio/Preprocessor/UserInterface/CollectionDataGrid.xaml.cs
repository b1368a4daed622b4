/*
 * A DataGrid that passes its events on to the code around it. Selection changes go to the nearest
 * CollectionUserControl ancestor, and a row double-click opens the edit dialog for the selected
 * project entity. Delete sends the selected entities to the shared delete command, and the
 * select-all handler flips the view model's SelectAllSwitch. When the grid loads, every text
 * column gets ellipsis trimming added to its existing element style.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.UserInterface {

    public partial class CollectionDataGrid : DataGrid {
        public CollectionDataGrid() {
            InitializeComponent();
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // While a select-all switch is in progress, the selection changes it causes are not
            // forwarded to the enclosing control.
            if (!Settings.ActiveState.IsSwitchSelectAllInProcess) {
                // If the grid has no CollectionUserControl ancestor, the event is dropped.
                if (WpfHelper.TryFindAncestor(this, out CollectionUserControl userControl)) {
                    userControl.DataGrid_SelectionChanged(sender, e);
                }
            }
        }

        private void dataGrid_RowDoubleClick(object sender, MouseButtonEventArgs e) {
            CollectionDataGrid collectionDataGrid = sender as CollectionDataGrid;
            if (collectionDataGrid != null && collectionDataGrid.SelectedItem != null) {
                IProjectEntity projectEntity = collectionDataGrid.SelectedItem as IProjectEntity;
                if (projectEntity != null) {
                    PreWindowManager.Instance.CollectionVM.ShowEditDialogOfEntity(projectEntity);
                }
            }
        }

        private void dataGrid_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Delete) {
                var entitiesDeleteCommand = (BaseCommand)EntitiesDeleteCommand.Instance;
                // Only selected rows that are IProjectEntity are passed to the delete command;
                // OfType drops any other row objects, and the list is the form the command takes.
                entitiesDeleteCommand.Execute(this.SelectedItems.OfType<IProjectEntity>().ToList());
            }

            // The grid's default key handling still runs for every key, Delete included.
            base.OnKeyDown(e);
        }

        private void dataGrid_Loaded(object sender, RoutedEventArgs e) {
            // One Setter instance is shared by every text column.
            Setter trimming = new Setter(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);

            foreach (DataGridTextColumn column in this.Columns.OfType<DataGridTextColumn>()) {
                // Builds a new style based on the column's current ElementStyle instead of editing
                // that style in place, so its setters are kept and trimming is added on top.
                Style existingStyle = new Style(typeof(TextBlock), column.ElementStyle);
                existingStyle.Setters.Add(trimming);
                column.ElementStyle = existingStyle;
            }
        }

        private void SelectAll_Executed(object sender, ExecutedRoutedEventArgs e) {
            var collectionVM = (this.DataContext as ViewModel.CollectionViewModel);
            // A null switch counts as false, so null or false becomes true and true becomes false.
            collectionVM.SelectAllSwitch = !collectionVM.SelectAllSwitch.GetValueOrDefault();
        }

    }
}
