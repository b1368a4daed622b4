/*
 * Code-behind whose constructor only loads this WPF user control's layout from its XAML.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcInitialHumidityControl : UserControl
    {
        public BcInitialHumidityControl()
        {
            InitializeComponent();
        }
    }
}
