using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class Interfaces2dCreateCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to Interfaces2dCreateCSViewModel.
        /// </summary>
        public Interfaces2dCreateCSControl()
        {
            this.InitializeComponent();
        }
    }
}
