/*
 * User control code-behind whose constructor only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcCarbonationControl : UserControl
    {
        public BcCarbonationControl()
        {
            InitializeComponent();
        }
    }
}
