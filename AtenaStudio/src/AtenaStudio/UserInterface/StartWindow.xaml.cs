/*
 * Dockable document page that reuses the main window's data context; the main window must exist
 * before construction, or MainWindow is null.
 */
using System.Windows;
using AvalonDock;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for StartWindow.xaml
    /// </summary>
    public partial class StartWindow : DocumentContent
    {
        public StartWindow()
        {
            InitializeComponent();
            DataContext = Application.Current.MainWindow.DataContext;
        }
    }
}
