/*
 * Code-behind for a window that has no logic of its own: it builds its XAML content, then passes
 * itself to MainWindow.SetOwnerAndIconOf.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for FEMeshAdvancedParamsDialog.xaml
    /// </summary>
    public partial class FEMeshAdvancedParamsDialog : Window
    {
        public FEMeshAdvancedParamsDialog()
        {
            InitializeComponent();

            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
