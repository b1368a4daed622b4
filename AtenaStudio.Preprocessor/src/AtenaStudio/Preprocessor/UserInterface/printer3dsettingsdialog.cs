/*
 * Code-behind for a settings dialog whose DataContext is a Printer3dSettingsViewModel. OK closes
 * the dialog with DialogResult true only after the view model validates and applies the changes;
 * Cancel sets it to false and closes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.ViewModel;

namespace AtenaStudio.Preprocessor.UserInterface {
	/// <summary>
	/// Printer3dSettingsDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class Printer3dSettingsDialog : Window {
		public Printer3dSettingsDialog() {
			InitializeComponent();
			MainWindow.SetOwnerAndIconOf(this);
		}

		private void OkButton_Click(object sender, RoutedEventArgs e) 
        {
			Printer3dSettingsViewModel viewModel = this.DataContext as Printer3dSettingsViewModel;

			// If validation or ApplyChanges fails, the dialog stays open and DialogResult is left
			// unchanged.
			if (viewModel.ValidateAllAndShowMessage())
			{
				if (viewModel.ApplyChanges())
				{
					viewModel.DialogResult = true;
					this.Close();
				}
			}
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e) {
			(this.DataContext as Printer3dSettingsViewModel).DialogResult = false;
			this.Close();
		}
	}
}
