using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Global options of the mesh generator (T3dGlobalOptionsViewModel).
    /// </summary>
    public partial class T3dGlobalOptionsView : UserControl
    {
        public T3dGlobalOptionsView()
        {
            InitializeComponent();
        }
    }
}
