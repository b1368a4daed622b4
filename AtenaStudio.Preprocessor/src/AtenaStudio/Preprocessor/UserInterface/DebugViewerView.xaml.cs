/*
 * Code-behind that only loads the view's XAML layout; the text it shows comes from its bound view
 * model.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Debug output (DebugViewerViewModel.Text).
    /// </summary>
    public partial class DebugViewerView : UserControl
    {
        public DebugViewerView()
        {
            InitializeComponent();
        }
    }
}
