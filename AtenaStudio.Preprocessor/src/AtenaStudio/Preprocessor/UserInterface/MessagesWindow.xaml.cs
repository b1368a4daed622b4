/*
 * Sets up the messages window and makes the application's main window its owner.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class MessagesWindow
    {
        public MessagesWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
        }
    }
}
