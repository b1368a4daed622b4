using System;
using System.Windows;
using System.Windows.Interop;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for ProgressReportWindow.xaml
    /// </summary>
    public partial class ProgressReportWindow : Window
    {
        // removes the usual [X] close button from the window
        const int MF_BYPOSITION = 0x400;
        const int MF_DISABLED = 0x00002;

        [DllImport("User32")]
        private static extern IntPtr GetSystemMenu(IntPtr hwnd, int revert);

        [DllImport("User32")]
        private static extern int GetMenuItemCount(IntPtr hmenu);

        [DllImport("User32")]
        private static extern int RemoveMenu(IntPtr hmenu, int npos, int wflags);

        [DllImport("User32")]
        private static extern int DrawMenuBar(IntPtr hwnd);

        /// <summary>
        /// Raised when the Cancel button is pressed
        /// </summary>
        public event EventHandler CancelPressed;

        /// <summary>
        /// Raised when the Quit button is pressed
        /// </summary>
        public event EventHandler QuitPressed;




        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="canCancel">If true, a Cancel button will be visible</param>
        /// <param name="canQuitImmediately">If true, a Quit button will be visible</param>
        /// <param name="windowTitle">Optional title of the window</param>
        public ProgressReportWindow(bool canCancel, bool canQuitImmediately, string windowTitle = null)
        {
            InitializeComponent();

            // Disable the usual close box on the title bar, so the
            // dialog can't be closed this way
            SourceInitialized += Window_SourceInitialized;

            // Make sure this shows on top of all visible windows
            MainWindow.SetOwnerAndIconOf(this);

            // A null, empty or whitespace title leaves the window with its default title.
            if (!string.IsNullOrWhiteSpace(windowTitle))
            {
                Title = windowTitle;
            }

            // Collapsed rather than Hidden, so a hidden button takes no room in the button row.
            cancelButton.Visibility = canCancel ? Visibility.Visible : Visibility.Collapsed;
            quitButton.Visibility = canQuitImmediately ? Visibility.Visible : Visibility.Collapsed;
        }

        void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            if (CancelPressed != null)
                CancelPressed(this, EventArgs.Empty);

            // Handlers run first. The button is then disabled, so one window raises CancelPressed
            // at most once. The window stays open; closing it is left to whoever handles the
            // event.
            cancelButton.IsEnabled = false;
            cancelButton.Content = "Cancelling...";
        }
        
        /// <summary>
        /// Changes what the status bar shows
        /// </summary>
        /// <param name="percent">Percentage complete; 
        /// 0 or negative number causes the progress bar to indicate indeterminate progress status</param>
        public void SetProgress(int percent)
        {
            // Zero or negative shows indeterminate progress and puts the bar at 0. The label still
            // shows the raw number, e.g. -5 gives "-5%". The bar cannot go past its Maximum of
            // 100, but the label can, e.g. "150%".
            progressBar.IsIndeterminate = percent <= 0;
            progressBar.Value = Math.Max(percent, 0);
            labelPercent.Content = percent.ToString() + "%";
        }

        /// <summary>
        /// Remove the close button on the title bar.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                // Hiding the [X] button by accessing the hosting window
                // see: http://stackoverflow.com/questions/743906/how-to-hide-close-button-in-wpf-window
                var helper = new WindowInteropHelper(this);
                // The window handle exists only once the source is initialized, which is why this
                // runs here and not in the constructor.
                IntPtr hwnd = helper.Handle;

                // Revert 0 returns the window's own copy of the system menu, which can be changed.
                var hmenu = GetSystemMenu(hwnd, 0);
                int cnt = GetMenuItemCount(hmenu);

                // remove the close entry and the separator above it
                RemoveMenu(hmenu, cnt - 1, MF_BYPOSITION | MF_DISABLED);
                // The last item goes first, so position cnt - 2 still points at the separator. In
                // the reverse order, cnt - 1 would be past the end.
                RemoveMenu(hmenu, cnt - 2, MF_BYPOSITION | MF_DISABLED);

                // Redraws the title bar so the removed close entry takes effect.
                DrawMenuBar(hwnd);
            }
            catch (Exception)
            {
                // If this fails, the close box stays and the window still works.
                Debugger.Break();
            }
        }

        private void QuitButtonClick(object sender, RoutedEventArgs e)
        {
            // The window is closed before QuitPressed is raised, so handlers always see it already
            // gone.
            Close();
            if (QuitPressed != null)
                QuitPressed(this, EventArgs.Empty);
        }
    }
}
