/*
 * Dialog window that takes its owner and icon from the main window when created, and disposes its
 * DataContext before the base close handling runs, but only when that DataContext is a
 * NewOrOpenProjectViewModel.
 */
using AtenaStudio.ViewModel;
using System;
using System.Windows;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// CreateOrOpenProjectDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CreateOrOpenProjectDialog : Window
    {
        public CreateOrOpenProjectDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }
        protected override void OnClosed(EventArgs e)
        {
            if(DataContext is NewOrOpenProjectViewModel viewModel)
            {
                viewModel.Dispose();
            }
            base.OnClosed(e);
        }
    }
}
