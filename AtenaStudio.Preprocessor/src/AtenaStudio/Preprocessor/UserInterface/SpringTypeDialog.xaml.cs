/*
 * Code-behind for a window that has no logic of its own: the constructor builds the XAML content,
 * then hands the window to MainWindow.SetOwnerAndIconOf.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for SpringTypeDialog.xaml
    /// </summary>
    public partial class SpringTypeDialog : Window
    {
        public SpringTypeDialog()
        {
            InitializeComponent();

            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
