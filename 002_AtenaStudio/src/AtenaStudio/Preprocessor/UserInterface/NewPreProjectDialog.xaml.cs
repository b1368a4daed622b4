using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// New project: name, location, analysis, space and units (NewPreProjectViewModel).
    /// </summary>
    public partial class NewPreProjectDialog : Window
    {
        public NewPreProjectDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
            DataContext = new NewPreProjectViewModel();
        }
    }
}
