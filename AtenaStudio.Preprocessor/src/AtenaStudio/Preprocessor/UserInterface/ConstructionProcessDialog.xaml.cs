/*
 * A WPF window that loads its XAML layout first and then passes itself to
 * MainWindow.SetOwnerAndIconOf.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class ConstructionProcessDialog : Window
    {
        public ConstructionProcessDialog()
        {
            this.InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
