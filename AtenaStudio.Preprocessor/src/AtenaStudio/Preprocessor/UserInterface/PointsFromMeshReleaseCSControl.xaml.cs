using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class PointsFromMeshReleaseCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to PointsFromMeshReleaseCSViewModel.
        /// </summary>
        public PointsFromMeshReleaseCSControl()
        {
            this.InitializeComponent();
        }
    }
}
