/*
 * Keeps a profile grid's edit and delete buttons in step with the grid's current selection. The
 * selection handler sets each button's enabled state and CommandParameter. The commands bound to
 * those buttons then receive the chosen profile's Id, or a list of Ids when several rows are
 * picked.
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
    /// Interaction logic for CShapeProfilesView.xaml
    /// </summary>
    public partial class CShapeProfilesView : UserControl
    {
        public CShapeProfilesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Runs on each selection change of the grid passed as sender. Every selected item must be
        /// a Profile, since each one is cast to read its Id.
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
                this.editButton.IsEnabled = false;
                this.deleteButton.IsEnabled = true;
                List<int> items = new List<int>();
                foreach (object item in dataGrid.SelectedItems)
                {
                    items.Add(((Profile)item).Id);
                }
                // Delete gets a List<int> here but a single int in the one-row branch, so its
                // command has to accept both shapes.
                this.deleteButton.CommandParameter = items;
            }
        }
    }
}
