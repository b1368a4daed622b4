/*
 * A dialog window that creates its own CustomOutputCommandViewModel as its data context and
 * disposes that view model when the window closes.
 */
using System.Windows;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for CustomOutputCommandDialog.xaml
    /// </summary>
    public partial class CustomOutputCommandDialog : Window
    {

        public CustomOutputCommandDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);

            DataContext = new CustomOutputCommandViewModel();
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // The as-cast yields null if the DataContext was replaced with another type, so
            // disposal is skipped instead of throwing.
            var viewModel = this.DataContext as CustomOutputCommandViewModel;
            if (viewModel != null)
            {
                viewModel.Dispose();
            }
            base.OnClosed(e);
        }
    }
}
