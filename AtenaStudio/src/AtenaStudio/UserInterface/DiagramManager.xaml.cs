/*
 * Code-behind that creates its own DiagramManagerViewModel, closes the window once the view model
 * raises a change of DialogResult to a non-null value, and disposes the view model after the
 * window closes. The window becomes topmost whenever it is activated. It gives that up only when
 * focus leaves both its owner and every other window that owner owns.
 */
using System;
using System.Windows;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for DiagramManager.xaml
    /// </summary>
    public partial class DiagramManager : Window
    {
        public DiagramManager()
        {
            this.InitializeComponent();
            this.Activated += new System.EventHandler(this.dialog_Activated);
            this.Deactivated += new System.EventHandler(this.dialog_Deactivated);
            MainWindow.SetOwnerAndIconOf(this);

            DiagramManagerViewModel viewModel = new DiagramManagerViewModel();

            viewModel.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "DialogResult")
                    if (viewModel.DialogResult != null)
                        this.Close();
            };

            this.DataContext = viewModel;
        }

        protected override void OnClosed(EventArgs e)
        {
            DiagramManagerViewModel viewModel = DataContext as DiagramManagerViewModel;

            if (viewModel != null)
                viewModel.Dispose();

            base.OnClosed(e);
        }
        private void dialog_Activated(object sender, System.EventArgs e)
        {
            this.Topmost = true;
        }

        private void dialog_Deactivated(object sender, System.EventArgs e)
        {
            // With no owner, or with focus moved to the owner, the window stays topmost.
            if (Owner == null || Owner.IsActive) return;

            bool keepTopmost = false;
            // Focus moving to any sibling owned window keeps this one on top.
            foreach (Window window in Owner.OwnedWindows)
                if (window.IsActive) keepTopmost = true;
            if (!keepTopmost) Topmost = false;
        }
    }
}
