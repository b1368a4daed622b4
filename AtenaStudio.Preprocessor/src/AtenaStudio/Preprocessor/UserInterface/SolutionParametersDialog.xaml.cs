/*
 * Code-behind of a dialog window that loads its layout and takes its owner and icon through
 * MainWindow.SetOwnerAndIconOf.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Solution parameters dialog.
    /// </summary>
    public partial class SolutionParametersDialog : Window
    {
        public SolutionParametersDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
