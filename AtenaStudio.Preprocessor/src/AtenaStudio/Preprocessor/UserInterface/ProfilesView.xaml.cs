/*
 * Code-behind for a profiles data grid that only drives its edit and delete buttons from the
 * grid's selection. CommandParameter is set to a single profile Id for one selected row and to a
 * list of Ids for several. That parameter is what the bound commands later receive.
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
    /// Interaction logic for ProfilesView.xaml
    /// </summary>
    public partial class ProfilesView : UserControl
    {
        public ProfilesView()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Zero selected rows disables both buttons. One row enables both buttons and gives each
        /// that row's Id. Several rows disable edit and give delete every selected Id, for example
        /// [2, 5, 9] for three rows.
        /// </summary>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            // The old CommandParameter is not cleared here; the disabled state alone blocks it.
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
                // Delete takes an int here but a List<int> for multiple rows, so its consumer must
                // handle both.
                this.deleteButton.CommandParameter = (dataGrid.SelectedItem as Profile).Id;
            }
            else if (dataGrid.SelectedItems.Count > 1)
            {
                // Prepare data.
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = true;
                // A fresh list per change keeps earlier parameter lists untouched.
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
