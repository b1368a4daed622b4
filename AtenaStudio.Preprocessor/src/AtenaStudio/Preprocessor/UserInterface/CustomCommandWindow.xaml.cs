/*
 * Code-behind for a window whose only logic, besides setting up its components, is a button that
 * closes it.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class CustomCommandWindow
    {
        public CustomCommandWindow()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
