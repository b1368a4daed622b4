/*
 * A WPF window that loads its XAML layout first and then passes itself to
 * MainWindow.SetOwnerAndIconOf.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class SelectionDialog : Window
    {
        public SelectionDialog()
        {
            this.InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
