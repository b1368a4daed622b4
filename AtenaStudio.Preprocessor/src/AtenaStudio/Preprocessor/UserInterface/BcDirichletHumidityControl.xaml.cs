/*
 * Code-behind that does nothing beyond construction, where InitializeComponent builds the control
 * from its paired XAML markup.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcDirichletHumidityControl.xaml
    /// </summary>
    public partial class BcDirichletHumidityControl : UserControl
    {
        public BcDirichletHumidityControl()
        {
            InitializeComponent();
        }
    }
}
