/*
 * Code-behind whose only work is the constructor calling InitializeComponent, which builds the
 * control from its paired XAML markup.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcInitialAccelerationControl.xaml
    /// </summary>
    public partial class BcInitialAccelerationControl : UserControl
    {
        public BcInitialAccelerationControl()
        {
            InitializeComponent();
        }
    }
}
