/*
 * Turns the selection in a grid of profiles into button state. Edit is allowed for exactly one row
 * and delete for one or more. The selected profile Ids are passed to the buttons' commands through
 * CommandParameter, so those commands act on whatever rows are selected at click time.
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
    /// Interaction logic for EllipseProfilesView.xaml
    /// </summary>
    public partial class EllipseProfilesView : UserControl
    {
        public EllipseProfilesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Handles the grid's SelectionChanged event. It works from SelectedItems.Count alone, so
        /// the buttons always reflect the latest selection rather than the rows added or removed in
        /// this event.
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
                this.editButton.IsEnabled = true;
                this.editButton.CommandParameter = ((Profile)dataGrid.SelectedItem).Id;
                this.deleteButton.IsEnabled = true;
                this.deleteButton.CommandParameter = ((Profile)dataGrid.SelectedItem).Id;
            }
            else if (dataGrid.SelectedItems.Count > 1)
            {
                // Editing works on one profile only, so it is turned off for a multi-row selection
                // while delete stays available.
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
