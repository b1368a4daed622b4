/*
 * Code-behind for a color scale property panel: it loads the XAML layout and reacts to
 * double-clicks, both in its grid of color scale items and in its submit text boxes.
 */
using AtenaStudio.Graphics.ColorScale;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for ColorScalePropertiesView.xaml
    /// </summary>
    public partial class ColorScalePropertiesView : UserControl
    {
        public ColorScalePropertiesView()
        {
            InitializeComponent();
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            ColorScaleItem item = dataGrid.SelectedItem as ColorScaleItem;
            if (item != null)
            {
                // Only rows that are not boundary items react. DisplayIndex is the column's
                // on-screen position, so a double-click in the second visible column sets
                // IsCheckedValue, one in the fourth sets IsCheckedColor, and other columns change
                // nothing.
                if (!item.IsBoundaryItem && dataGrid.CurrentColumn.DisplayIndex == 1)
                {
                    item.IsCheckedValue = true;
                }
                if (!item.IsBoundaryItem && dataGrid.CurrentColumn.DisplayIndex == 3)
                {
                    item.IsCheckedColor = true;
                }
            }
        }

        private void SubmitTextBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is SubmitTextBox temp)
            {
                // Selecting the whole contents lets the next typed text replace the old value.
                temp.SelectAll();
            }
        }
    }
}
