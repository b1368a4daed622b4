using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for AnalysisControlView.xaml
    /// </summary>
    public partial class AnalysisControlView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; its controls bind to the main window's view model it inherits.
        /// </summary>
        public AnalysisControlView()
        {
            InitializeComponent();
        }
    }
}
