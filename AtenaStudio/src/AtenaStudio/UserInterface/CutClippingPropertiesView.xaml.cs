/*
 * Code-behind for a cut clipping property panel; it loads its XAML layout and, on a double-click
 * in a SubmitTextBox, selects all of that box's contents.
 */
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for CutClippingPropertiesView.xaml
    /// </summary>
    public partial class CutClippingPropertiesView : UserControl
    {
        public CutClippingPropertiesView()
        {
            InitializeComponent();
        }
        private void SubmitTextBox_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (sender is SubmitTextBox temp)
            {
                temp.SelectAll();
            }
        }
    }
}
