using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.UserInterface
{
	/// <summary>
	/// Interaction logic for UserPreferencesDialog.xaml
	/// </summary>
	public partial class UserPreferencesDialog : Window
	{
		/// <summary>
		/// Static so the last chosen page is remembered across dialog instances for the lifetime of
		/// the application.
		/// </summary>
		private static string lastSelectedTreeViewItem;

		public UserPreferencesDialog()
		{
			this.InitializeComponent();
			MainWindow.SetOwnerAndIconOf(this);
			//Set previously row
			if (lastSelectedTreeViewItem != null)
			{
				// Runs after InitializeComponent because the tree must exist before an item in it
				// can be found.
				SelectTreeViewItem(lastSelectedTreeViewItem);
			}
		}

		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			// Only TreeViewItem selections carry a Tag naming the tab; anything else is ignored.
			TreeViewItem newSelectedItem = ((TreeView)sender).SelectedItem as TreeViewItem;
			if (newSelectedItem == null) return;
			// Find by name
			string name = newSelectedItem.Tag as string;
			this.SelectTabItem(name);
		}

		/// <summary>
		/// Tries the "General" and "AutoSave" variants before the exact tag, so a stored child tab
		/// name can map back to its tree item.
		/// </summary>
		private void SelectTreeViewItem(string tagString)
		{
			TreeView searchTreeView = this.FindName("MainTreeView") as TreeView;

			TreeViewItem foundItem = null;
			if (searchTreeView != null)
			{
				// First check if we are not asking for a parent item
				foundItem = searchTreeView.GetItemByTagString(tagString + "General");
				if(foundItem == null)
				{
					foundItem = searchTreeView.GetItemByTagString(tagString + "AutoSave");
				}
				// Then look for item normaly
				if (foundItem == null)
				{
					foundItem = searchTreeView.GetItemByTagString(tagString);
				}
				if (foundItem != null)
				{
					// Parents are expanded first so the selected item is visible in the tree.
					foundItem.ExpandParentItems();
					foundItem.IsSelected = true;
				}
			}
		}

		/// <summary>
		/// Try to find tab item and select it
		/// </summary>
		/// <param name="name"></param>
		public void SelectTabItem(string name)
		{
			TabItem tabItem = null;
			// The tab is looked up by name, then by the same name with "General" and then
			// "AutoSave" appended, so a parent node selects its first page.
			tabItem = this.FindName(name) as TabItem;
			if (tabItem == null)
			{
				tabItem = this.FindName(name + "General") as TabItem;
			}
			if (tabItem == null)
			{
				tabItem = this.FindName(name + "AutoSave") as TabItem;
			}
			if (tabItem != null)
			{
				tabItem.IsSelected = true;
				// The resolved tab name is stored, not the tree tag, and SelectTreeViewItem
				// accounts for that difference.
				lastSelectedTreeViewItem = tabItem.Name;
			}
		}

		private void OkButton_Click(object sender, RoutedEventArgs e)
		{
			UserPreferencesViewModel viewModel;
			viewModel = this.DataContext as UserPreferencesViewModel;

			// Changes are applied and the dialog closed only when every value validates; otherwise
			// it stays open with the message shown.
			if (viewModel.ValidateAllAndShowMessage())
			{
				viewModel.ApplyChanges();
				viewModel.DialogResult = true;
				this.Close();
				//Must be because when closing we call to main window
                Application.Current.MainWindow.Activate();
				Application.Current.MainWindow.Focus();
			}
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			UserPreferencesViewModel viewModel;
			viewModel = this.DataContext as UserPreferencesViewModel;
			viewModel.DialogResult = false;
			this.Close();
            // Focus is handed back to the main window after closing, as in OkButton_Click.
            Application.Current.MainWindow.Activate();
			Application.Current.MainWindow.Focus();
		}

		private void ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			UserPreferencesViewModel viewModel;
			viewModel = this.DataContext as UserPreferencesViewModel;
			// Ask viewModel for validaion
			if (viewModel.ValidateAllAndShowMessage())
			{
				// Applies without closing, so the dialog stays open for further edits.
				viewModel.ApplyChanges();
			}
		}

		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Enter)
			{
				// Attempt to finish active commands that are in Settings view
				if (PreWindowManager.Instance.FinishSharedSettingsCommands())
				{
					// Enter is marked handled only when a shared settings command actually
					// finished, so otherwise it still reaches the default button.
					e.Handled = true;
				}
			}
		}
		/// <summary>
		///		Transfers focus to this window when mouse enters it.
		/// </summary>
		/// <param name="sender">object, whose event called this method.</param>
		/// <param name="e">event arguments for mouse event.</param>
		private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			this.Focus();
			Activate();
		}
	}
}
