/*
 * Code-behind that loads the XAML layout and sets the dialog's owner and icon; it assigns no data
 * context itself.
 */
using System.Windows;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for ProjectPropertiesDialog.xaml
    /// </summary>
    public partial class ProjectPropertiesDialog : Window
    {
        #region Constructors
        public ProjectPropertiesDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }
        #endregion
    }
}
