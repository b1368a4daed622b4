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
        /// The XAML holds only an empty Grid, so this panel has no tree content of its own.
        /// </summary>
        public ProjectTreeView()
        {
            InitializeComponent();
        }
    }
}
