/*
 * Code-behind for a dialog bound to an AnimationCreatorViewModel. It shortens the window when no
 * diagram window holds a diagram. It refuses to close while the view model reports work in
 * progress. Toggling a diagram's check box also selects that diagram in the list.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    public partial class AnimationCreatorDialog : Window
    {
        public AnimationCreatorDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            // Counts only diagram windows that actually hold a diagram; when there are none, the
            // height is fixed at 740 before base initialization runs.
            int nToShow = WindowManager.CurrentInstance.DiagramWindows.Count(dw => dw.Diagram != null);
            if (nToShow == 0)
            {
                Height = 740;
            }
            base.OnInitialized(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            AnimationCreatorViewModel viewModel = DataContext as AnimationCreatorViewModel;
            // A data context of any other type casts to null, and the window then closes normally;
            // only a running job cancels the close, after warning the user.
            if (viewModel != null && viewModel.WorkInProgress)
            {
                WindowManager.ReportMessage("Can not close window. Work in progress." + System.Environment.NewLine + "Please wait for finish or click to interrupt process.", "Video creation in progress", MessageBoxButton.OK, MessageBoxImage.Warning, MessageBoxResult.OK);
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        private void IsEnabled_CheckedUnchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                // The check box's Tag must carry the DiagramDisplay it stands for; any other Tag
                // is ignored.
                DiagramDisplay display = checkbox.Tag as DiagramDisplay;
                if (display != null)
                {
                    diagramDisplaysName.SelectedItem = display;
                }
            }
        }
    }
}
