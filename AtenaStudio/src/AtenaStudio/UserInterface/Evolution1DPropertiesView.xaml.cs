/*
 * Code-behind for a one-dimensional evolution property panel; it loads its XAML layout and, on a
 * double-click in a SubmitTextBox, selects all of its contents.
 */
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for Evolution1DPropertiesView.xaml
    /// </summary>
    public partial class Evolution1DPropertiesView : UserControl
    {
        public Evolution1DPropertiesView()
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
