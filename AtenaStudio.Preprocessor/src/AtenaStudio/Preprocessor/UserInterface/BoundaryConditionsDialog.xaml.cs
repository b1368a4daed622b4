/*
 * Window for editing boundary conditions; the constructor builds the XAML and hands the window to
 * MainWindow.SetOwnerAndIconOf, and once loaded the window asks its view model to select a
 * control.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media.Animation;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BoundaryConditionsDialog.xaml
    /// </summary>
    public partial class BoundaryConditionsDialog : Window
    {
        public BoundaryConditionsDialog()
        {
            InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
        }

        private void Window_Loaded(object sender, EventArgs e)
        {
            // The DataContext must already be an AmConditionsViewModel when this handler runs,
            // because the as-cast yields null for any other value.
            var viewModel = this.DataContext as AmConditionsViewModel;
            viewModel.SelectControl();
        }
    }
}
