// Stand-in for ICSharpCode.TreeView.SharpTreeView: a ListView showing the visible nodes below Root as a flat,
// indented list (a GridView in View gives the columns); expanding or collapsing a node refreshes the list.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ICSharpCode.TreeView
{
    public class SharpTreeView : ListView
    {
        public static readonly DependencyProperty RootProperty = DependencyProperty.Register("Root", typeof(SharpTreeNode), typeof(SharpTreeView),
            new PropertyMetadata(null, (d, e) => ((SharpTreeView)d).Reload()));
        public static readonly DependencyProperty ShowRootProperty = DependencyProperty.Register("ShowRoot", typeof(bool), typeof(SharpTreeView),
            new PropertyMetadata(true, (d, e) => ((SharpTreeView)d).Reload()));

        private readonly ObservableCollection<SharpTreeNode> flatNodes = new ObservableCollection<SharpTreeNode>();
        private readonly List<SharpTreeNode> watched = new List<SharpTreeNode>();

        public SharpTreeView()
        {
            ItemsSource = flatNodes;
        }

        public SharpTreeNode Root { get => (SharpTreeNode)GetValue(RootProperty); set => SetValue(RootProperty, value); }

        public bool ShowRoot { get => (bool)GetValue(ShowRootProperty); set => SetValue(ShowRootProperty, value); }

        /// <summary>Rebuilds the list of shown nodes from Root.</summary>
        public void Reload()
        {
            foreach (var node in watched)
            {
                node.PropertyChanged -= Node_PropertyChanged;
                node.Children.CollectionChanged -= Children_CollectionChanged;
            }
            watched.Clear();
            var selected = SelectedItem;
            flatNodes.Clear();
            if (Root != null)
            {
                if (ShowRoot) Add(Root);
                else
                {
                    Watch(Root);
                    Root.EnsureLazyChildren();
                    foreach (var child in Root.Children) Add(child);
                }
            }
            if (selected is SharpTreeNode selectedNode && flatNodes.Contains(selectedNode)) SelectedItem = selectedNode;
        }

        private void Add(SharpTreeNode node)
        {
            Watch(node);
            if (node.IsHidden) return;
            flatNodes.Add(node);
            if (node.IsExpanded)
                foreach (var child in node.Children) Add(child);
        }

        private void Watch(SharpTreeNode node)
        {
            node.PropertyChanged += Node_PropertyChanged;
            node.Children.CollectionChanged += Children_CollectionChanged;
            watched.Add(node);
        }

        private void Node_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The whole list is rebuilt later through the dispatcher, so it lags behind the node
            // until the queued work runs. The real view updates its flattened list at once,
            // without rebuilding it.
            if (e.PropertyName == nameof(SharpTreeNode.IsExpanded) || e.PropertyName == nameof(SharpTreeNode.IsHidden))
                Dispatcher.BeginInvoke(new System.Action(Reload));
        }

        private void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Dispatcher.BeginInvoke(new System.Action(Reload));
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (SelectedItem is SharpTreeNode node)
            {
                node.ActivateItem(e);
                if (!e.Handled && node.ShowExpander) node.IsExpanded = !node.IsExpanded;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || !(SelectedItem is SharpTreeNode node)) return;
            if (e.Key == Key.Delete)
            {
                var nodes = new[] { node };
                if (node.CanDelete(nodes)) node.DeleteWithConfirmation(nodes);
                e.Handled = true;
            }
            else if (e.Key == Key.F2 && node.IsEditable)
            {
                // The key is only marked handled and IsEditing is never set, so F2 starts no edit
                // in this stub. In the real tree view, F2 opens the in-place editor for an
                // editable node.
                e.Handled = true;
            }
        }
    }
}
