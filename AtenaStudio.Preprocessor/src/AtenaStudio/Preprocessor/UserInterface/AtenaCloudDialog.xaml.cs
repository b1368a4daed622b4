using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Runs a task on ATENA Cloud and shows its progress and outputs (AtenaCloudViewModel).
    /// </summary>
    public partial class AtenaCloudDialog : Window
    {
        public AtenaCloudDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }
    }
}
