/*
 * Code-behind of a dialog window that loads its layout and takes its owner and icon through
 * MainWindow.SetOwnerAndIconOf.
 */
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Cross-section profile dialog.
    /// </summary>
    public partial class ProfileDialog : Window
    {
        public ProfileDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
