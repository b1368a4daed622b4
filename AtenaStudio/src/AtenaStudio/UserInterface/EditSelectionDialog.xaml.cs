/*
 * Code-behind for a dialog with three data grids whose selections are mirrored into the IsSelected
 * flags of their row objects. While an ID text box has focus, its add button is made the default
 * button, so Enter adds instead of pressing OK. Losing focus hands the default role back to OK.
 */
using AtenaStudio.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for EditSelectionDialog.xaml
    /// </summary>
    public partial class EditSelectionDialog : Window
    {
        public EditSelectionDialog()
        {
            this.InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }

        /// <summary>
        /// Deselected rows are cleared before newly selected rows are set. The direct cast requires
        /// every row of this grid to be a SelectedNodePresentation; any other row type throws
        /// InvalidCastException.
        /// </summary>
        private void DataGridNodes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems != null)
            {
                // Unselect removed items.
                foreach (var removedItem in e.RemovedItems)
                {
                    SelectedNodePresentation selectedNodePresentation = (SelectedNodePresentation)removedItem;

                    selectedNodePresentation.IsSelected = false;
                }
            }

            if (e.AddedItems != null)
            {
                // Select added items.
                foreach (var addedItem in e.AddedItems)
                {
                    SelectedNodePresentation selectedNodePresentation = (SelectedNodePresentation)addedItem;

                    selectedNodePresentation.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Same mirroring as the node grid, for SelectedElementPresentation rows.
        /// </summary>
        private void DataGridElements_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems != null)
            {
                // Unselect removed items.
                foreach (var removedItem in e.RemovedItems)
                {
                    SelectedElementPresentation selectedElementPresentation = (SelectedElementPresentation)removedItem;

                    selectedElementPresentation.IsSelected = false;
                }
            }

            if (e.AddedItems != null)
            {
                // Select added items.
                foreach (var addedItem in e.AddedItems)
                {
                    SelectedElementPresentation selectedElementPresentation = (SelectedElementPresentation)addedItem;

                    selectedElementPresentation.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Same mirroring again, for SelectedElementIpPresentation rows.
        /// </summary>
        private void DataGridElementIps_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems != null)
            {
                // Unselect removed items.
                foreach (var removedItem in e.RemovedItems)
                {
                    SelectedElementIpPresentation selectedElementPresentation = (SelectedElementIpPresentation)removedItem;

                    selectedElementPresentation.IsSelected = false;
                }
            }

            if (e.AddedItems != null)
            {
                // Select added items.
                foreach (var addedItem in e.AddedItems)
                {
                    SelectedElementIpPresentation selectedElementPresentation = (SelectedElementIpPresentation)addedItem;

                    selectedElementPresentation.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// While the node ID box has focus, Enter presses the add-node button instead of OK.
        /// </summary>
        private void NodeIDTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.okButton.IsDefault = false;
            this.addNodeButton.IsDefault = true;
        }

        /// <summary>
        /// Makes OK the default again once focus leaves the box.
        /// </summary>
        private void NodeIDTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.okButton.IsDefault = true;
            this.addNodeButton.IsDefault = false;
        }

        /// <summary>
        /// Same default-button swap, for the element ID box and its add button.
        /// </summary>
        private void ElementIDTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.okButton.IsDefault = false;
            this.addElementButton.IsDefault = true;
        }

        private void ElementIDTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.okButton.IsDefault = true;
            this.addElementButton.IsDefault = false;
        }

        /// <summary>
        /// Same default-button swap, for the element IP ID box and its add button.
        /// </summary>
        private void ElementIpIDTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            this.okButton.IsDefault = false;
            this.addElementIpButton.IsDefault = true;
        }

        private void ElementIpIDTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.okButton.IsDefault = true;
            this.addElementIpButton.IsDefault = false;
        }
    }
}
