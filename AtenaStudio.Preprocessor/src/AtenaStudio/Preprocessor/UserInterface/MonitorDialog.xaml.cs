/*
 * Code-behind for the monitor dialog; the constructor builds its XAML layout and then passes the
 * window to MainWindow.SetOwnerAndIconOf, with no other logic.
 */
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for MonitorDialog.xaml
    /// </summary>
    public partial class MonitorDialog : Window
    {
        public MonitorDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
