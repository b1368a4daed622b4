using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class EntitiesToMeshForceCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to EntitiesToMeshForceCSViewModel.
        /// </summary>
        public EntitiesToMeshForceCSControl()
        {
            this.InitializeComponent();
        }
    }
}
