using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Output log of the mesh generator (T3dOutViewModel.Text).
    /// </summary>
    public partial class T3dOutView : UserControl
    {
        public T3dOutView()
        {
            InitializeComponent();
        }
    }
}
