using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class Interfaces3dCreateCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to Interfaces3dCreateCSViewModel.
        /// </summary>
        public Interfaces3dCreateCSControl()
        {
            this.InitializeComponent();
        }
    }
}
