/*
 * User control code-behind; the constructor does nothing but load the XAML content.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcNotImplementedControl : UserControl
    {
        public BcNotImplementedControl()
        {
            InitializeComponent();
        }
    }
}
