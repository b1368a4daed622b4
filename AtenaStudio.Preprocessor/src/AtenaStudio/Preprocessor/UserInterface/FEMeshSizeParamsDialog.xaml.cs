/*
 * Dialog window that, after loading its XAML layout, has MainWindow.SetOwnerAndIconOf set its
 * owner and icon.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for FEMeshSizeParamsDialog.xaml
    /// </summary>
    public partial class FEMeshSizeParamsDialog : Window
    {
        public FEMeshSizeParamsDialog()
        {
            InitializeComponent();

            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
