using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class EntitiesSeparateCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to EntitiesSeparateCSViewModel.
        /// </summary>
        public EntitiesSeparateCSControl()
        {
            this.InitializeComponent();
        }
    }
}
