/*
 * Code-behind for a structure property panel; it loads its XAML layout and, on a double-click in a
 * SubmitTextBox, selects all of that box's contents.
 */
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// StructurePropertiesView.xaml 的交互逻辑
    /// </summary>
    public partial class StructurePropertiesView : UserControl
    {
        public StructurePropertiesView()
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
