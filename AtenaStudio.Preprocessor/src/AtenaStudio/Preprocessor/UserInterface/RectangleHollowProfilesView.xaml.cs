/*
 * Keeps the edit and delete buttons of a profile list consistent with the grid's selection.
 * Whenever the selection changes, the handler sets whether each button is enabled and which
 * profile Id or Ids its command will receive. Edit is limited to a single row, and delete handles
 * one or many.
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
    /// Interaction logic for RectangleHollowProfilesView.xaml
    /// </summary>
    public partial class RectangleHollowProfilesView : UserControl
    {
        public RectangleHollowProfilesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Each profile's Id is read by casting the selected item to Profile, so a non-Profile row
        /// would throw.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            // With nothing selected both buttons are disabled, and their CommandParameter keeps
            // whatever the last selection set.
            if (dataGrid.SelectedItems.Count == 0)
            {
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = false;
            }
            else if (dataGrid.SelectedItems.Count == 1)
            {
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
