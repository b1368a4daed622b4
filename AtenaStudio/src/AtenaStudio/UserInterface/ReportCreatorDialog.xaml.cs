/*
 * Shows the report creator dialog. It takes its owner and icon from MainWindow, shrinks its height
 * when no diagram window holds a diagram, and refuses to close while its AnimationCreatorViewModel
 * reports work in progress.
 */
using AtenaStudio;
using AtenaStudio.UserInterface;
using AtenaStudio.ViewModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    public partial class ReportCreatorDialog : Window
    {

        public ReportCreatorDialog()
        {
            InitializeComponent();

            MainWindow.SetOwnerAndIconOf(this);
        }

        protected override void OnInitialized(EventArgs e)
        {
            // Counted once at initialisation, so the height only reflects the diagram windows open
            // when the dialog is built.
            if (WindowManager.CurrentInstance.DiagramWindows.Count(dw => dw.Diagram != null) == 0)
            {
                Height = 740;
            }

            base.OnInitialized(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (DataContext is AnimationCreatorViewModel vm)
            {
                if (vm.WorkInProgress)
                {
                        WindowManager.ReportMessage("Can not close window. Work in progress." + Environment.NewLine + "Please wait for finish or click to interrupt process.",
                            "Video creation in progress", MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
                        // Cancelling before base.OnClosing keeps the window open. The check
                        // applies only when the data context is an AnimationCreatorViewModel.
                        e.Cancel = true;
                }
            }

            base.OnClosing(e);
        }
    }
}
