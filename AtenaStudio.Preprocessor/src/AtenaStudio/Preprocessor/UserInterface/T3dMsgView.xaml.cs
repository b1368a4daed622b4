using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Message log of the mesh generator (T3dMsgViewModel.Text).
    /// </summary>
    public partial class T3dMsgView : UserControl
    {
        public T3dMsgView()
        {
            InitializeComponent();
        }
    }
}
