/*
 * User control code-behind that only loads its XAML-defined content.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcForcesForNATMControl : UserControl
    {
        public BcForcesForNATMControl()
        {
            InitializeComponent();
        }
    }
}
