/*
 * Hosts a DataRequestViewModel in a window that closes itself once the view model reports a dialog
 * result, and disposes that view model when the window closes. While active, the window stays on
 * top. It drops the topmost flag only when it has an owner, the owner is inactive, and no other
 * window the owner owns is active.
 */
using AtenaStudio.ViewModel;
using System;
using System.Windows;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for DataRequestDialog.xaml
    /// </summary>
    public partial class DataRequestDialog : Window
    {
        public DataRequestDialog()
        {
            InitializeComponent();
            Activated += dialog_Activated;
            Deactivated += dialog_Deactivated;

            MainWindow.SetOwnerAndIconOf(this);
            var viewModel = new DataRequestViewModel();
            // The handler ignores other property changes and a DialogResult reset to null, so only
            // a concrete true or false closes the window.
            viewModel.PropertyChanged += (s, e) => 
            {
                if ((e.PropertyName == "DialogResult") && viewModel.DialogResult.HasValue)
                    Close();
            };
            this.DataContext = viewModel;
        }

        protected override void OnClosed(EventArgs e)
        {
            var viewModel = this.DataContext as DataRequestViewModel;
            if (viewModel != null) viewModel.Dispose();
            base.OnClosed(e);
        }

        void dialog_Activated(object sender, EventArgs e)
        {
            this.Topmost = true;
        }

        void dialog_Deactivated(object sender, EventArgs e)
        {
            if (this.Owner == null || this.Owner.IsActive)
                return;

            // Let's check that no other windows are still active...
            bool appIsInactive = false;
            foreach (Window window in this.Owner.OwnedWindows)
            {
                if (window.IsActive)
                    appIsInactive = true;
            }

            if (!appIsInactive)
                this.Topmost = false;
        }
    }
}
