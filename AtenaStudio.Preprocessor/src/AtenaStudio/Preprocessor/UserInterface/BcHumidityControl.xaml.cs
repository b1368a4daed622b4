/*
 * Code-behind that only loads this WPF user control's layout from its XAML.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcHumidityControl : UserControl
    {
        public BcHumidityControl()
        {
            InitializeComponent();
        }
    }
}
