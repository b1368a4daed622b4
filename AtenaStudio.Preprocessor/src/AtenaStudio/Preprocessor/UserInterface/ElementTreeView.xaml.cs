/*
 * Keeps a tree of entity types in step with the collection view model, where each item's Tag holds
 * an EntityDataTypes value. When the user selects an item, ShowContent is called for that type. A
 * double click starts creating a new entity of that type. When the view model reports new content,
 * the matching item is selected in code. ActiveState holds the last selected item and a flag that
 * is set around every selection made in code, so the SelectedItemChanged handler skips those
 * changes and does not call ShowContent back.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interakční logika pro ElementTreeView.xaml
    /// </summary>
    public partial class ElementTreeView : TreeView
    {
        public ElementTreeView()
        {
            InitializeComponent();
            // Subscribes only when the window manager exists; without it the tree still builds but
            // never follows content changes.
            if(PreWindowManager.Instance != null)
            {
                PreWindowManager.Instance.CollectionVM.ContentChanged += CollectionVM_ContentChanged;
            }
        }

        private void CollectionVM_ContentChanged(UserControl userControl, object dataContext, IEnumerable<IProjectEntity> selectedItems)
        {
            if(!(dataContext is CollectionViewModel collectionViewModel))
            {
                System.Diagnostics.Debugger.Break();
                return;
            }

            // Gathers the top-level items and then, from a snapshot, their direct children, so
            // only two levels are searched and deeper items are never matched.
            List<TreeViewItem> items = this.Items.OfType<TreeViewItem>().ToList();
            foreach (var item in items.ToArray())
            {
                items.AddRange(item.Items.OfType<TreeViewItem>());
            }

            foreach (var item in items)
            {
                // The first item whose tag equals the shown content type wins and the loop
                // returns, so later items with the same tag stay unselected.
                if ((EntityDataTypes)item.Tag == collectionViewModel.ContentType)
                {
                    // Clearing the previously recorded item before selecting the new one keeps
                    // ActiveState pointing at the single item selected in code.
                    ActiveState.ProgramaticallySelectingTreeViewItem = true;
                    if (ActiveState.LastSelectedTreeViewItem != null)
                    {
                        ActiveState.LastSelectedTreeViewItem.IsSelected = false;
                    }
                    ActiveState.LastSelectedTreeViewItem = item;
                    item.IsSelected = true;
                    ActiveState.ProgramaticallySelectingTreeViewItem = false;
                    return;
                }
            }
        }

        private void Tree_SelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
        {
            if(ActiveState.ProgramaticallySelectingTreeViewItem == true)
            {
                return;
            }

            var treeView = (TreeView)sender;
            var senderItem = treeView.SelectedItem as TreeViewItem;
            
            if(senderItem == null)
            {
                return;
            }

            EntityDataTypes itemType = (EntityDataTypes)senderItem.Tag;

            PreWindowManager.Instance.CollectionVM.ShowContent(itemType);
        }

        private void Tree_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        private void Tree_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var treeView = sender as TreeView;
            var senderItem = treeView.SelectedItem as TreeViewItem;

            if (senderItem != null && senderItem.Tag is EntityDataTypes)
            {
                PreWindowManager.Instance.ElementsTreeVM.StartCreatingNewEntity((EntityDataTypes)senderItem.Tag);
            }
        }

        private void TreeView_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var senderItem = (sender as TreeView).SelectedItem as TreeViewItem;

            // Re-selects the tree's current item on focus and deselects the previously recorded
            // one; the flag stops Tree_SelectedItemChanged from reacting to these changes.
            ActiveState.ProgramaticallySelectingTreeViewItem = true;
            if (ActiveState.LastSelectedTreeViewItem != null)
            {
                ActiveState.LastSelectedTreeViewItem.IsSelected = false;
            }
            ActiveState.LastSelectedTreeViewItem = senderItem;
            if (senderItem != null)
            {
                senderItem.IsSelected = true;
            }
            ActiveState.ProgramaticallySelectingTreeViewItem = false;
        }
    }
}
