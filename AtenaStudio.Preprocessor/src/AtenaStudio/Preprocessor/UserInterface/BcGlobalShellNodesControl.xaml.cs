/*
 * Code-behind of a user control; its constructor only loads the XAML content.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcGlobalShellNodesControl : UserControl
    {
        public BcGlobalShellNodesControl()
        {
            InitializeComponent();
        }
    }
}
