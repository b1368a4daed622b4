using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows.Forms;
using System.Windows.Media.Media3D;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for NewProjectDialog.xaml
    /// </summary>
    public partial class NewProjectDialog : Window
    {
        public NewProjectDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);

            NewProjectViewModel viewModel = new NewProjectViewModel();
            // The view model asks for the name to be selected when the user declines to overwrite
            // an existing project of that name.
            viewModel.SelectAllTextInTextBox += (sender) =>
            {
                projectNameTextBox.Focus();
                projectNameTextBox.SelectAll();
            };
            DataContext = viewModel;
        }

        /// <summary>
        /// Disposes the view model this dialog created. The type check skips it if DataContext now
        /// holds something else. Disposal happens before base.OnClosed, so Closed handlers see it
        /// already disposed.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            var viewModel = this.DataContext as NewProjectViewModel;
            if (viewModel != null)
            {
                viewModel.Dispose();
            }
            base.OnClosed(e);
        }

    }
}
