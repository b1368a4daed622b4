using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class RuledSurfacesCreateCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to RuledSurfacesCreateCSViewModel.
        /// </summary>
        public RuledSurfacesCreateCSControl()
        {
            this.InitializeComponent();
        }
    }
}
