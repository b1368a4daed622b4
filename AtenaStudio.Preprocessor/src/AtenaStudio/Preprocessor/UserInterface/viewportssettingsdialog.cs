/*
 * Code-behind for a settings dialog with a tree of sections beside a set of tabs. Selecting a tree
 * item selects the tab named by that item's Tag. The last selected tab name is kept in a static
 * field, so the next dialog opened starts on the same section. OK and Apply both validate through
 * the ViewportsSettingsViewModel before applying, and OK and Cancel then close and reactivate the
 * application's main window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.UserInterface {
	/// <summary>
	/// ViewportsSettingsDialog.xaml の相互作用ロジック
	/// </summary>
	public partial class ViewportsSettingsDialog : Window {
		/// <summary>
		/// Static, so it outlives each dialog instance for the life of the process. It holds a
		/// tab's Name, not a tree item's Tag.
		/// </summary>
		private static string lastSelectedTreeViewItem = null;
		public ViewportsSettingsDialog() {
			InitializeComponent();
			MainWindow.SetOwnerAndIconOf(this);
			if (lastSelectedTreeViewItem != null)
			{
				SelectTreeViewItem(lastSelectedTreeViewItem);
			}
		}

		/// <summary>
		/// TreeViewで選択アイテムが変更されたときのイベントハンドラ
		/// </summary>
		private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			TreeView tree = sender as TreeView;
			TreeViewItem selectedItem = tree.SelectedItem as TreeViewItem;
			if (selectedItem == null)
			{
				return;
			}
			string tag = selectedItem.Tag as string;

			SelectTabItem(tag);
		}

		/// <summary>
		/// Looks the name up with a General suffix first and then as given; for a name X it tries
		/// the tag XGeneral, then X. It expands the parents of the first match and selects it.
		/// </summary>
		private void SelectTreeViewItem(string tagString)
        {
			TreeView tree = this.FindName("MainTreeView") as TreeView;
			TreeViewItem item = null;
			if (tree != null)
			{
                item = tree.GetItemByTagString(tagString + "General");
                if (item == null)
                {
					item = tree.GetItemByTagString(tagString);
				}

				if (item != null)
				{
					item.ExpandParentItems();
					item.IsSelected = true;
				}
			}
		}

		// ツリービューで選択されたタブアイテムを表示する
		public void SelectTabItem(string name) {
			// Tries the exact name before the General suffix, the reverse of SelectTreeViewItem's
			// order. Only a tab that is found updates lastSelectedTreeViewItem.
			TabItem tabItem = null;
			tabItem = this.FindName(name) as TabItem;
			if (tabItem == null)
			{
                tabItem = this.FindName(name + "General") as TabItem;
            }
			if (tabItem != null)
			{
				tabItem.IsSelected = true;
				lastSelectedTreeViewItem = tabItem.Name;
			}
		}

		private void OkButton_Click(object sender, RoutedEventArgs e) 
        {
			ViewportsSettingsViewModel viewModel = this.DataContext as ViewportsSettingsViewModel;

			if (viewModel.ValidateAllAndShowMessage())
			{
				if (viewModel.ApplyChanges())
				{
					viewModel.DialogResult = true;
					this.Close();
					System.Windows.Application.Current.MainWindow.Activate();
					System.Windows.Application.Current.MainWindow.Focus();
				}
			}
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e) 
        {
			(this.DataContext as ViewportsSettingsViewModel).DialogResult = false;
			this.Close();
			System.Windows.Application.Current.MainWindow.Activate();
			System.Windows.Application.Current.MainWindow.Focus();
		}

		private void ApplyButton_Click(object sender, RoutedEventArgs e)
		{
			ViewportsSettingsViewModel viewModel = this.DataContext as ViewportsSettingsViewModel;

			if (viewModel.ValidateAllAndShowMessage())
			{
				// The ApplyChanges result is not checked, and the dialog stays open either way.
				viewModel.ApplyChanges();
			}
		}

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
			if (e.Key == Key.Return)
			{
				// ウィンドウ上でリターンキーが押された場合、共通設定のReturn系の処理を実行
				if (PreWindowManager.Instance.FinishSharedSettingsCommands())
				{
					// The key is marked handled only when FinishSharedSettingsCommands returns
					// true, so other Return handling still runs otherwise.
					e.Handled = true;
				}
			}
		}

		private void Window_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// Moving the mouse over the dialog gives it focus and activates it.
			this.Focus();
			this.Activate();
		}
	}
}
