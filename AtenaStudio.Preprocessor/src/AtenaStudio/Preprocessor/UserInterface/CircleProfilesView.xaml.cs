/*
 * Keeps the edit and delete buttons of a profiles data grid in step with the grid's selection. It
 * sets their enabled state and their command parameters. DataGrid_SelectionChanged is wired to the
 * grid from the XAML. The button commands later read CommandParameter, which holds one profile Id
 * when one row is selected and a List<int> of Ids when several rows are.
 */
using RennoVex;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for CircleProfilesView.xaml
    /// </summary>
    public partial class CircleProfilesView : UserControl
    {
        public CircleProfilesView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Works by the number of selected rows. None turns off both buttons. One gives both
        /// buttons that profile's Id. More than one leaves only delete enabled, with a list of Ids:
        /// rows with Ids 3 and 7 give [3, 7].
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            // CommandParameter keeps its last value here, and only IsEnabled keeps the buttons
            // from acting on it.
            if (dataGrid.SelectedItems.Count == 0)
            {
                // Disable editButton and deleteButton.
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = false;
            }
            else if (dataGrid.SelectedItems.Count == 1)
            {
                // Enable buttons.
                this.editButton.IsEnabled = true;
                this.editButton.CommandParameter = (dataGrid.SelectedItem as Profile).Id;
                this.deleteButton.IsEnabled = true;
                // deleteButton gets a plain int in this branch and a List<int> in the next one, so
                // whatever reads it sees both types.
                this.deleteButton.CommandParameter = (dataGrid.SelectedItem as Profile).Id;
            }
            else if (dataGrid.SelectedItems.Count > 1)
            {
                // Prepare data.
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = true;
                // A new list is built on each change, so a list handed out earlier is never
                // altered.
                List<int> deleteIds = new List<int>();
                foreach (object profile in dataGrid.SelectedItems)
                {
                    deleteIds.Add((profile as Profile).Id);
                }
                this.deleteButton.CommandParameter = deleteIds;
            }
        }
    }
}
