/*
 * Project settings window whose tree picks which tab is shown: a tree item's string Tag names a
 * tab, matched by name or by name plus "General". The static field remembers the chosen tab's name
 * across dialog instances, and the constructor uses it to reopen the same page. OK and Apply both
 * validate the ProjectSettingsViewModel before applying. OK closes the dialog and reactivates the
 * main window only when validation and application both succeed. Cancel sets the view model's
 * DialogResult to false.
 */
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interakční logika pro ProjectSettingsDialog.xaml
    /// </summary>
    public partial class ProjectSettingsDialog : Window
    {
        /// <summary>
        /// Static, so it outlives each dialog; it stores a tab name, not a tree item tag.
        /// </summary>
        static string lastSelectedTreeViewItem = null;

        public ProjectSettingsDialog()
        {
            this.InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
            if (lastSelectedTreeViewItem != null)
            {
                SelectTreeViewItem(lastSelectedTreeViewItem);
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var senderItem = ((TreeView)sender).SelectedItem as TreeViewItem;

            if (senderItem == null)
            {
                return;
            }

            string tagString = senderItem.Tag as string;

            SelectTabItem(tagString);
        }

        private void SelectTreeViewItem(string tagString)
        {
            var mainTreeView = this.FindName("MainTreeView") as TreeView;
            TreeViewItem item = null;
            if (mainTreeView != null)
            {
                // The General variant is tried first: restoring the stored name "XGeneral" looks
                // for tag "XGeneralGeneral", then "XGeneral".
                item = mainTreeView.GetItemByTagString(tagString + "General");
                if (item == null)
                {
                    item = mainTreeView.GetItemByTagString(tagString);
                }
                if (item != null)
                {
                    item.ExpandParentItems();
                    item.IsSelected = true;
                }
            }
        }

        public void SelectTabItem(string name)
        {
            TabItem item = null;
            // A tag "X" with no tab named X falls back to tab "XGeneral", whose name is then
            // stored.
            item = this.FindName(name) as TabItem;
            if (item == null)
            {
                item = this.FindName(name + "General") as TabItem;
            }

            if (item != null)
            {
                item.IsSelected = true;
                lastSelectedTreeViewItem = item.Name;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var data = (DataContext as ProjectSettingsViewModel);
            if (data.ValidateAllAndShowMessage() == true && data.ApplyChanges() == true)
            {
                data.DialogResult = true;
                this.Close();
                Application.Current.MainWindow.Activate();
                Application.Current.MainWindow.Focus();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as ProjectSettingsViewModel).DialogResult = false;
            this.Close();
            Application.Current.MainWindow.Activate();
            Application.Current.MainWindow.Focus();
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            var data = (DataContext as ProjectSettingsViewModel);
            if (data.ValidateAllAndShowMessage() == true)
            {
                // Apply ignores the result of ApplyChanges and keeps the dialog open.
                data.ApplyChanges();
            }
        }
    }
}
