/*
 * Code-behind that sets the dialog's owner and icon and binds it to an EmailNotificationsViewModel
 * built with this window's Dispatcher.
 */
using System.Windows;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for EmailNotificationsDialog.xaml
    /// </summary>
    public partial class EmailNotificationsDialog : Window
    {
        public EmailNotificationsDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
            DataContext = new EmailNotificationsViewModel(Dispatcher);
        }
    }
}
