/*
 * Code-behind for the velocity control; the constructor only runs InitializeComponent, leaving all
 * layout and bindings to the XAML.
 */
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcVelocityControl.xaml
    /// </summary>
    public partial class BcVelocityControl : UserControl
    {
        public BcVelocityControl()
        {
            InitializeComponent();
        }
    }
}
