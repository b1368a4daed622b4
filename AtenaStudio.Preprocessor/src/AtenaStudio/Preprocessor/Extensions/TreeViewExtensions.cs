using System.Linq;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Extensions
{
    /// <summary>
    /// Container class for extension methods.
    /// </summary>
    public static class TreeViewExtensions
    {
        #region TreeViewItem extension methods.

        /// <summary>
        /// Recursively gets specific tree view item by tag string.
        /// </summary>
        /// <param name="treeView">Tree view owner.</param>
        /// <param name="tagString">Tag to search for.</param>
        /// <returns>Tree view item, null if no match.</returns>
        public static TreeViewItem GetItemByTagString(this TreeView treeView, string tagString)
        {
            // A null tree returns null. Every item must have a non-null Tag, or ToString throws.
            if (treeView != null)
            {
                // Only items that are TreeViewItem containers are searched, so data-bound items
                // that are not TreeViewItems are skipped.
                var children = treeView.Items.OfType<TreeViewItem>();

                // Direct children are checked first, and only then are their subtrees searched.
                // This gives the shallower match preference over deeper matches under earlier
                // siblings.
                foreach (var child in children)
                {
                    if (child.Tag.ToString() == tagString)
                        return child;
                }

                foreach (var child in children)
                {
                    var item = GetTreeViewItemByTagString(child, tagString);

                    if (item != null)
                        return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Recursively gets specific tree view item by tag string.
        /// </summary>
        /// <param name="treeViewItem">Tree view item owner.</param>
        /// <param name="tagString">Tag to search for.</param>
        /// <returns>Tree view item, null if no match.</returns>
        public static TreeViewItem GetItemByTagString(this TreeViewItem treeViewItem, string tagString)
        {
            return GetTreeViewItemByTagString(treeViewItem, tagString);
        }

        #endregion

        #region Underneath

        /// <summary>
        /// The item itself is not compared; only its descendants are. Apart from that, it follows
        /// the same order as the TreeView overload.
        /// </summary>
        private static TreeViewItem GetTreeViewItemByTagString(TreeViewItem treeViewItem, string tagString)
        {
            if (treeViewItem != null)
            {
                var children = treeViewItem.Items.OfType<TreeViewItem>();

                foreach (var child in children)
                {
                    if (child.Tag.ToString() == tagString)
                        return child;
                }

                foreach (var child in children)
                {
                    var item = GetTreeViewItemByTagString(child, tagString);

                    if (item != null)
                        return item;
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Expands all parent items of specific tree view item.
        /// </summary>
        /// <param name="treeViewItem">Tree view item owner.</param>
        public static void ExpandParentItems(this TreeViewItem treeViewItem)
        {
            ExpandTreeViewItemParentItems(treeViewItem);
        }
        /// <summary>
        /// Expands all parent items recursively.
        /// </summary>
        /// <param name="treeViewItem">Object to expand parent items.</param>
        private static void ExpandTreeViewItemParentItems(TreeViewItem treeViewItem)
        {
            if (treeViewItem != null)
            {
                var parent = treeViewItem.Parent as TreeViewItem;
                if (parent == null)
                    return;

                parent.IsExpanded = true;
                ExpandTreeViewItemParentItems(parent);
            }
        }
    }
}
