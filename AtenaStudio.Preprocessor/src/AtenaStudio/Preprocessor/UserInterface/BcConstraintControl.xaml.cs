/*
 * Builds the control from its XAML markup and adds one handler: each left-button press routed to
 * Popup_MouseLeftButtonDown inverts inclinedImage.IsChecked, so repeated presses switch it back
 * and forth.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BcConstraintControl.xaml
    /// </summary>
    public partial class BcConstraintControl : UserControl
    {
        public BcConstraintControl()
        {
            InitializeComponent();
        }

        private void Popup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            inclinedImage.IsChecked = !inclinedImage.IsChecked; 
        }         
    }
}
