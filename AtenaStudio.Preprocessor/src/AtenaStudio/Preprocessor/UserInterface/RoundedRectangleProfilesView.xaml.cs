/*
 * Keeps a profile grid's edit and delete buttons matched to the selected rows. The selection
 * handler enables the buttons according to how many rows are selected. It then stores the profile
 * Id, or a list of Ids for several rows, as each button's CommandParameter for the commands bound
 * in the view.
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
    /// Interaction logic for RoundedRectangleProfilesView.xaml
    /// </summary>
    public partial class RoundedRectangleProfilesView : UserControl
    {
        public RoundedRectangleProfilesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Handles the grid's SelectionChanged event and branches only on SelectedItems.Count;
        /// every selected item is cast to Profile.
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
                // For one selected profile with Id 6, edit and delete both receive the int 6 as
                // their command parameter.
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
