/*
 * Updates the edit and delete buttons of a profile list whenever the grid's selection changes.
 * Edit is enabled only for a single selected row, and delete for any non-empty selection. The
 * selected profile Ids reach the bound commands through each button's CommandParameter.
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
    /// Interaction logic for RoundedRectangleHollowProfilesView.xaml
    /// </summary>
    public partial class RoundedRectangleHollowProfilesView : UserControl
    {
        public RoundedRectangleHollowProfilesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Casts each selected item to Profile to read its Id, so the grid must contain Profile
        /// objects only.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (dataGrid.SelectedItems.Count == 0)
            {
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = false;
            }
            else if(dataGrid.SelectedItems.Count == 1)
            {
                this.editButton.IsEnabled = true;
                this.editButton.CommandParameter = ((Profile)dataGrid.SelectedItem).Id;
                this.deleteButton.IsEnabled = true;
                this.deleteButton.CommandParameter = ((Profile)dataGrid.SelectedItem).Id;
            }
            else if(dataGrid.SelectedItems.Count > 1)
            {
                // A multi-row selection leaves edit disabled and keeps its last parameter, while
                // delete receives a fresh List<int> of every selected Id.
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = true;
                List<int> items = new List<int>();
                foreach(object item in dataGrid.SelectedItems)
                {
                    items.Add(((Profile)item).Id);
                }
                this.deleteButton.CommandParameter = items;
            }
        }
    }
}
