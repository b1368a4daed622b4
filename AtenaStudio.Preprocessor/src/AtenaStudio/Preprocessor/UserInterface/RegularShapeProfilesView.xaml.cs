/*
 * Ties a profile grid's selection to its edit and delete buttons. The handler turns the number of
 * selected rows into button state: none disables both, one enables both, and several enable only
 * delete. It also passes the selected profile Ids to each button's command through
 * CommandParameter.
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
    /// Interaction logic for RegularShapeProfilesView.xaml
    /// </summary>
    public partial class RegularShapeProfilesView : UserControl
    {
        public RegularShapeProfilesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Recomputes button state from the whole selection each time, rather than from the rows
        /// added or removed in this event.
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
                // Both buttons carry the same single int Id, so edit and delete act on the one
                // selected profile.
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
