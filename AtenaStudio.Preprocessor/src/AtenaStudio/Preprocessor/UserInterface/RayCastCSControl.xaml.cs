using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class RayCastCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to RayCastCSViewModel.
        /// </summary>
        public RayCastCSControl()
        {
            this.InitializeComponent();
        }
    }
}
