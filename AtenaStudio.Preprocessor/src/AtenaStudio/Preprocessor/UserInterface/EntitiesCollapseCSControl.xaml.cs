using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class EntitiesCollapseCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to EntitiesCollapseCSViewModel.
        /// </summary>
        public EntitiesCollapseCSControl()
        {
            this.InitializeComponent();
        }
    }
}
