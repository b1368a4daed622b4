/*
 * Code-behind of a dialog window that loads its layout and takes its owner and icon through
 * MainWindow.SetOwnerAndIconOf.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Load case dialog (AmLoadCaseViewModel).
    /// </summary>
    public partial class LoadCaseDialog : Window
    {
        public LoadCaseDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
