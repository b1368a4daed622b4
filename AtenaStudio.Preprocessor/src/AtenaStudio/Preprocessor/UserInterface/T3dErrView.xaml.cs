using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Error log of the mesh generator (T3dErrViewModel.Text).
    /// </summary>
    public partial class T3dErrView : UserControl
    {
        public T3dErrView()
        {
            InitializeComponent();
        }
    }
}
