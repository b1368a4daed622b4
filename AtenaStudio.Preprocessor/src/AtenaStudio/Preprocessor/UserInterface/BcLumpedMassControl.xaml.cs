/*
 * Code-behind with no logic of its own: the constructor only builds the control from its XAML
 * markup via InitializeComponent.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcLumpedMassControl.xaml
    /// </summary>
    public partial class BcLumpedMassControl : UserControl
    {
        public BcLumpedMassControl()
        {
            InitializeComponent();
        }
    }
}
