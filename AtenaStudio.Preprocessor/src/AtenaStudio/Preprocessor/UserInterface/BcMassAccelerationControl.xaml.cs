/*
 * User control code-behind; construction only loads its content defined in XAML.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcMassAccelerationControl : UserControl
    {
        public BcMassAccelerationControl()
        {
            InitializeComponent();
        }
    }
}
