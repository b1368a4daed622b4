using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class RuledSolidsCreateCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to RuledSolidsCreateCSViewModel.
        /// </summary>
        public RuledSolidsCreateCSControl()
        {
            this.InitializeComponent();
        }
    }
}
