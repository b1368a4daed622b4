/*
 * Code-behind for a window that builds its XAML content and then passes itself to
 * MainWindow.SetOwnerAndIconOf; everything else it does comes from its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for FEMeshTypeParamsDialog.xaml
    /// </summary>
    public partial class FEMeshTypeParamsDialog : Window
    {
        public FEMeshTypeParamsDialog()
        {
            InitializeComponent();

            MainWindow.SetOwnerAndIconOf(this);
        }
        private void CheckBox_Checked()
        {
        }
    }
}
