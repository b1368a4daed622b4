using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class SurfacesByEdgesCreateCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to SurfacesByEdgesCreateCSViewModel.
        /// </summary>
        public SurfacesByEdgesCreateCSControl()
        {
            this.InitializeComponent();
        }
    }
}
