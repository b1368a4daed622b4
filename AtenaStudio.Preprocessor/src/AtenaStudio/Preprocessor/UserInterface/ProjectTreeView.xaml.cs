using AtenaStudio.Localization;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for ProjectTreeView.xaml
    /// </summary>
    public partial class ProjectTreeView : UserControl
    {
        /// <summary>
        /// Shows the model's geometry tree and its profiles.
        /// </summary>
        public ProjectTreeView()
        {
            InitializeComponent();
        }
    }
}
