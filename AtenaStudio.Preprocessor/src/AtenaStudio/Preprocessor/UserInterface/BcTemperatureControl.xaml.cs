/*
 * Code-behind that only loads this WPF user control's layout from its XAML.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcTemperatureControl : UserControl
    {
        public BcTemperatureControl()
        {
            InitializeComponent();
        }
    }
}
