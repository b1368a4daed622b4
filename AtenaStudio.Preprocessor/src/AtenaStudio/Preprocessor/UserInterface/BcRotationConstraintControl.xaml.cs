/*
 * A WPF user control that loads its XAML layout and flips the inclinedImage toggle when its popup
 * gets a left click.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcRotationConstraintControl : UserControl
    {
        public BcRotationConstraintControl()
        {
            InitializeComponent();
        }

        private void Popup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Negating a null IsChecked gives null, so an indeterminate toggle stays
            // indeterminate.
            inclinedImage.IsChecked = !inclinedImage.IsChecked;
        }
    }
}
