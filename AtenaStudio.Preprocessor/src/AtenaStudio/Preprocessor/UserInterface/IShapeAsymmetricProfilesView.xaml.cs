/*
 * Drives the edit and delete buttons of a profile list from the rows selected in its grid. On each
 * selection change the handler enables or disables both buttons. It also stores the selected
 * profile Ids as their command parameters, a single int for one row and a List<int> for several,
 * for the bound commands to read.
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
    /// Interaction logic for IShapeAsymmetricProfilesView.xaml
    /// </summary>
    public partial class IShapeAsymmetricProfilesView : UserControl
    {
        public IShapeAsymmetricProfilesView()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Every branch reads Ids by casting selected items to Profile, so the grid may only hold
        /// Profile objects.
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
                // Three selected rows with Ids 2, 5 and 9 give delete a list holding 2, 5 and 9;
                // edit gets no new parameter.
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
