/*
 * A WPF user control that loads its XAML layout and flips the fireImage toggle when its popup gets
 * a left click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class BcFireBoundaryControl : UserControl
    {
        public BcFireBoundaryControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Negating a null IsChecked gives null, so an indeterminate toggle stays indeterminate.
        /// </summary>
        private void FirePopup_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            fireImage.IsChecked = !fireImage.IsChecked;
        }
    }
}
