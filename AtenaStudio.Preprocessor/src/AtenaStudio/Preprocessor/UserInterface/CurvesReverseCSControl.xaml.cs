using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class CurvesReverseCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to CurvesReverseCSViewModel.
        /// </summary>
        public CurvesReverseCSControl()
        {
            this.InitializeComponent();
        }
    }
}
