/*
 * Links a profile grid's selection to its edit and delete buttons. The selection handler decides
 * which buttons are enabled from how many rows are selected. It then hands the selected profile
 * Ids to the buttons' commands through CommandParameter, so each command knows which profiles to
 * act on.
 */
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Profiles;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for IShapeProfilesView.xaml
    /// </summary>
    public partial class IShapeProfilesView : UserControl
    {
        public IShapeProfilesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Branches on SelectedItems.Count: zero disables both buttons, one enables both, and more
        /// than one enables only delete.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid.SelectedItems.Count == 0)
            {
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = false;
            }
            else if (dataGrid.SelectedItems.Count == 1)
            {
                // With one row selected, SelectedItem is that row, so both buttons receive the
                // same single int Id.
                this.editButton.IsEnabled = true;
                this.editButton.CommandParameter = ((Profile)dataGrid.SelectedItem).Id;
                this.deleteButton.IsEnabled = true;
                this.deleteButton.CommandParameter = ((Profile)dataGrid.SelectedItem).Id;
            }
            else if (dataGrid.SelectedItems.Count > 1)
            {
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = true;
                List<int> items = new List<int>();
                foreach (object item in dataGrid.SelectedItems)
                {
                    items.Add(((Profile)item).Id);
                }
                this.deleteButton.CommandParameter = items;
            }
        }
    }
}
