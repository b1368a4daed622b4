/*
 * Code-behind that adds no logic: the constructor only builds the control from its XAML markup
 * through InitializeComponent.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcLoadForceControl.xaml
    /// </summary>
    public partial class BcLoadForceControl : UserControl
    {
        public BcLoadForceControl()
        {
            InitializeComponent();
        }
    }
}
