/*
 * Code-behind with no logic of its own: the constructor only builds the control from its XAML
 * markup through InitializeComponent.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcDisplacementControl.xaml
    /// </summary>
    public partial class BcDisplacementControl : UserControl
    {
        public BcDisplacementControl()
        {
            InitializeComponent();
        }
    }
}
