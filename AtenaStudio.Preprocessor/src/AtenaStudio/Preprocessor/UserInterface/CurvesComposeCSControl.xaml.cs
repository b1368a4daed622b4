using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class CurvesComposeCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to CurvesComposeCSViewModel.
        /// </summary>
        public CurvesComposeCSControl()
        {
            this.InitializeComponent();
        }
    }
}
