/*
 * Code-behind for the initial-velocity control; its constructor calls InitializeComponent to build
 * the XAML layout and adds no behavior of its own.
 */
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcInitialVelocityControl.xaml
    /// </summary>
    public partial class BcInitialVelocityControl : UserControl
    {
        public BcInitialVelocityControl()
        {
            InitializeComponent();
        }
    }
}
