/*
 * Code-behind for a settings control with no logic of its own; the constructor only loads its
 * markup through InitializeComponent.
 */
using AtenaStudio.Preprocessor.Helpers;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for ViewportsGeneralSettingsControl.xaml
    /// </summary>
    public partial class ViewportsGeneralSettingsControl : UserControl
    {
        public ViewportsGeneralSettingsControl()
        {
            InitializeComponent();
        }
    }
}
