/*
 * A dialog window that loads its XAML, calls MainWindow.SetOwnerAndIconOf on itself, and binds to
 * a new RemoveMonitorsViewModel created for each instance.
 */
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for RemoveMonitorsDialog.xaml
    /// </summary>
    public partial class RemoveMonitorsDialog : Window
    {


        public RemoveMonitorsDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);

            DataContext = new RemoveMonitorsViewModel();
        }

    }
}
