/*
 * Code-behind with no behaviour beyond construction, where InitializeComponent builds the control
 * and its named elements from the XAML markup.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcInitialStressControl.xaml
    /// </summary>
    public partial class BcInitialStressControl : UserControl
    {
        public BcInitialStressControl()
        {
            InitializeComponent();
        }
    }
}
