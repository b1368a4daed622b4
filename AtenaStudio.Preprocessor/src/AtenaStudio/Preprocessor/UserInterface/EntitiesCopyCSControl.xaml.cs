using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class EntitiesCopyCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to EntitiesCopyCSViewModel.
        /// </summary>
        public EntitiesCopyCSControl()
        {
            this.InitializeComponent();
        }
    }
}
