/*
 * Code-behind for a window that has no logic of its own: the constructor builds the XAML content,
 * then passes the finished window to MainWindow.SetOwnerAndIconOf.
 */
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for InterfaceTypeDialog.xaml
    /// </summary>
    public partial class InterfaceTypeDialog : Window
    {
        public InterfaceTypeDialog()
        {
            InitializeComponent();

            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
