/*
 * User control code-behind; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcFixed1dBeamToSolidControl : UserControl
    {
        public BcFixed1dBeamToSolidControl()
        {
            InitializeComponent();
        }
    }
}
