using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class CurvesDecomposeCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to CurvesDecomposeCSViewModel.
        /// </summary>
        public CurvesDecomposeCSControl()
        {
            this.InitializeComponent();
        }
    }
}
