/*
 * Code-behind for a user control whose only work is loading its XAML-defined component.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for CustomCommandView.xaml
    /// </summary>
    public partial class CustomCommandView : UserControl
    {
        public CustomCommandView()
        {
            InitializeComponent();
        }
    }
}
