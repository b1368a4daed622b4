using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class SolidsBySurfacesCreateCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to SolidsBySurfacesCreateCSViewModel.
        /// </summary>
        public SolidsBySurfacesCreateCSControl()
        {
            this.InitializeComponent();
        }
    }
}
