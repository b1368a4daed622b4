/*
 * Code-behind for the humidity Neumann control; the constructor only runs InitializeComponent, so
 * all layout and bindings live in the XAML.
 */
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcNeumannHumidityControl.xaml
    /// </summary>
    public partial class BcNeumannHumidityControl : UserControl
    {
        public BcNeumannHumidityControl()
        {
            InitializeComponent();
        }
    }
}
