/*
 * Code-behind for a general property panel; it only loads its XAML layout and, when a
 * SubmitTextBox is double-clicked, selects all of that box's contents for quick replacement.
 */
using AtenaStudio.Common;
using RennoVex;
using AtenaStudio.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// GeneralPropertiesView.xaml 的交互逻辑
    /// </summary>
    public partial class GeneralPropertiesView : UserControl
    {
        public GeneralPropertiesView()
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
