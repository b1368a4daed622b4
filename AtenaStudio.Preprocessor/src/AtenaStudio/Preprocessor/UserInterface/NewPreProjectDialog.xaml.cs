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
            var viewModel = new NewPreProjectViewModel();
            // A declined overwrite hands the name back to the user, selected for retyping.
            viewModel.SelectAllTextInTextBox += sender =>
            {
                projectNameTextBox.Focus();
                projectNameTextBox.SelectAll();
            };
            DataContext = viewModel;
        }
    }
}
