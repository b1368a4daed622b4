/*
 * A dialog that creates its own MonitorRequestViewModel, disposes of it once the window has
 * closed, and steps through its tab control with a Next button that is disabled on the last tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for MonitorRequestDialog.xaml
	/// </summary>
	public partial class MonitorRequestDialog : Window
	{
		public MonitorRequestDialog()
		{
			InitializeComponent();

			MainWindow.SetOwnerAndIconOf(this);

			this.DataContext = new MonitorRequestViewModel();
		}

		protected override void OnClosed(EventArgs e)
		{
			var vm = this.DataContext as MonitorRequestViewModel;
			if (vm != null)
				vm.Dispose();
			base.OnClosed(e);
		}

		private void OnButtonNextClick(object sender, RoutedEventArgs e)
		{
			// Stops at the last tab: with 3 tabs, index 2 stays at 2.
			if (tabControl.SelectedIndex < tabControl.Items.Count - 1)
				tabControl.SelectedIndex += 1;
		}

		private void OnTabControlSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged is a bubbling routed event and can also arrive from selectors
			// inside the tabs. Recomputing from the current index keeps the button correct
			// whatever raised it.
			buttonNext.IsEnabled = tabControl.SelectedIndex < tabControl.Items.Count - 1;
		}
	}
}
