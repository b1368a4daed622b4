using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class NurbsSurfaceEditCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to NurbsSurfaceEditCSViewModel.
        /// </summary>
        public NurbsSurfaceEditCSControl()
        {
            this.InitializeComponent();
        }
    }
}
