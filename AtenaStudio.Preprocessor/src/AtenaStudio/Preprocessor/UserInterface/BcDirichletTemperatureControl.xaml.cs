/*
 * Code-behind for a boundary-condition editor control whose layout is defined in XAML; the
 * constructor only builds that markup through InitializeComponent.
 */
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcDirichletTemperatureControl.xaml
    /// </summary>
    public partial class BcDirichletTemperatureControl : UserControl
    {
        public BcDirichletTemperatureControl()
        {
            InitializeComponent();
        }
    }
}
