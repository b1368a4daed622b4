using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class CurvesBeamVectorChangeCSControl : UserControl
    {
        /// <summary>
        /// Settings panel of the command; its fields bind to CurvesBeamVectorChangeCSViewModel.
        /// </summary>
        public CurvesBeamVectorChangeCSControl()
        {
            this.InitializeComponent();
        }
    }
}
