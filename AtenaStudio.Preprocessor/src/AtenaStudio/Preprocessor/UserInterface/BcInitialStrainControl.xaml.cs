/*
 * Code-behind with no logic of its own: the constructor only builds the control from its XAML
 * markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcInitialStrainControl.xaml
    /// </summary>
    public partial class BcInitialStrainControl : UserControl
    {
        public BcInitialStrainControl()
        {
            InitializeComponent();
        }
    }
}
