/*
 * Keeps a tree of layer nodes in step with the shared layer collection and mirrors the tree's
 * selection into the view model. The constructor subscribes to the collection's changes: a Reset
 * event rebuilds the whole tree through setupLayerTree, while added or removed items are patched
 * in place by addLayers and removeLayers. setupLayerTree also runs when the control loads and when
 * the view model asks for a reload. It needs the LayersViewModel in DataContext and returns early
 * without one. Dispose detaches every handler the control attached to the singleton, the static
 * node event and the view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Data;
using System.Linq.Expressions;
using AtenaStudio.Preprocessor.Collections;
using static AtenaStudio.Preprocessor.ViewModel.LayerNode;
using Color = System.Windows.Media.Color;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class LayersView : UserControl, IDisposable
    {
        public LayersView()
        {
            InitializeComponent();

            DataCenter.Instance.Layers.CollectionChanged += Layers_CollectionChanged;

            treeView.PreviewKeyDown += TreeView_PreviewKeyDown;
        }

        /// <summary>
        /// On any key press, each column is set back to auto width (NaN), and columns already on
        /// auto are first pinned to their current width. The assignment then changes, so WPF
        /// measures them again.
        /// </summary>
        private void TreeView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            foreach (var column in gridView.Columns)
            {
                if (double.IsNaN(column.Width))
                {
                    column.Width = column.ActualWidth;
                }

                column.Width = Double.NaN;
            }
        }

        private void Layers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes made during undo/redo, import or deserialization are ignored here, so those
            // operations must leave the tree consistent on their own. For example, they can raise
            // a Reset or ask the view model to reload.
            if (!ActiveState.UndoRedoInProcess && !ActiveState.Importing && !ActiveState.Deserializing)
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    setupLayerTree();
                }
                else
                {
                    // Both branches can run for one event, such as a Replace, which adds first and
                    // then removes.
                    if (e.NewItems != null)
                    {
                        addLayers(e.NewItems.OfType<Layer>());
                    }
                    if (e.OldItems != null)
                    {
                        removeLayers(e.OldItems.OfType<Layer>());
                    }
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            setupLayerTree();

            // Removing before adding keeps repeated Loaded events from attaching the reload
            // handler more than once.
            var viewModel = DataContext as LayersViewModel;
            viewModel.NeedToReloadTree -= ViewModel_NeedToReloadTree;
            viewModel.NeedToReloadTree += ViewModel_NeedToReloadTree;
        }

        private void ViewModel_NeedToReloadTree()
        {
            setupLayerTree();
        }

        private void addLayers(IEnumerable<Layer> newLayers)
        {
            // Holds the last node created, even if no parent was found for it, so the editing step
            // at the end targets the last layer in the batch.
            LayerNode newLastNode = null;

            foreach (Layer layer in newLayers)
            {
                var layerNode = new LayerNode(layer);
                newLastNode = layerNode;

                LayerNode parentLayerNode = null;
                // Top-level layers go directly under the synthetic root. Other layers need a
                // depth-first search that compares each node's Layer with the parent by reference.
                if (layer.ParentNode == null)
                {
                    parentLayerNode = treeView.Root as LayerNode;
                }
                else
                {
                    Stack<LayerNode> stack = new Stack<LayerNode>();

                    stack.Push(treeView.Root as LayerNode);

                    while (stack.Count > 0)
                    {
                        var node = stack.Pop();

                        if (node.Layer == layer.ParentNode)
                        {
                            parentLayerNode = node;
                            break;
                        }

                        foreach (var child in node.Children)
                        {
                            stack.Push(child as LayerNode);
                        }
                    }
                }

                // If no parent node is found, the new node is never placed in the tree.
                if (parentLayerNode != null)
                {
                    parentLayerNode.Children.Add(layerNode);
                }
            }

            if (this.DataContext != null)
            {
                var viewModel = this.DataContext as LayersViewModel;
                viewModel.UpdateAllIsActive();
            }

            // Setting the first column to 0 and then back to auto forces it to resize to the
            // changed tree contents. Assigning NaN alone would not change the value when the
            // column is already on auto.
            gridView.Columns[0].Width = 0;
            gridView.Columns[0].Width = Double.NaN;

            // Only interactive additions put the new node into editing. Bulk loading, importing
            // and scripting leave it alone.
            if (newLastNode != null && !ActiveState.Deserializing && !ActiveState.Importing && !ActiveState.Scripting)
            {
                newLastNode.IsEditing = true;
            }
        }

        private void removeLayers(IEnumerable<Layer> layersToRemove)
        {
            foreach (Layer layerToRemove in layersToRemove)
            {
                Stack<LayerNode> stack = new Stack<LayerNode>();

                stack.Push(treeView.Root as LayerNode);

                while (stack.Count > 0)
                {
                    var node = stack.Pop();

                    if (node != null)
                    {
                        // The parent is found by layer reference, or, for top-level layers, by the
                        // root flag. The child is then matched by Name, so if two siblings share a
                        // name, the first one is removed.
                        if (node.Layer == layerToRemove.ParentNode
                            || (node.IsRoot && layerToRemove.ParentNode == null))
                        {
                            var nodeToHide = node.Children.FirstOrDefault
                                 (n => (n as LayerNode).Name == layerToRemove.Name) as LayerNode;

                            // The search stops once the parent is found, whether or not a child
                            // matched.
                            if (nodeToHide == null)
                                break;
                            node.Children.Remove(nodeToHide);
                            break;
                        }

                        foreach (var child in node.Children)
                        {
                            stack.Push(child as LayerNode);
                        }
                    }
                }
            }

            gridView.Columns[0].Width = 0;
            gridView.Columns[0].Width = Double.NaN;
        }

        private void setupLayerTree()
        {
            var viewModel = DataContext as LayersViewModel;
            if (viewModel == null) return;

            // The synthetic root layer wraps the top-level layers in OrderIndex order. For
            // example, indexes 2, 0 and 1 become children in the order 0, 1, 2.
            Layer root = new Layer(null, true, null) { Name = "Main root" };
            foreach (Layer layer in DataCenter.Instance.Layers.Where(l => l.ParentNode == null).OrderBy(l => l.OrderIndex))
            {
                root.AddChildNode(layer, null);
            }
            LayerNode rootNode = new LayerNode(root);
            treeView.Root = rootNode;
            viewModel.RootNode = rootNode;
            treeView.Reload();

            // IsExpandedChanged is a static event and this method runs on every rebuild, so the
            // handler is removed first to keep it attached only once.
            LayerNode.IsExpandedChanged -= LayerNode_IsExpandedChanged;
            LayerNode.IsExpandedChanged += LayerNode_IsExpandedChanged;
        }

        private void LayerNode_IsExpandedChanged()
        {
            // Expanding or collapsing a node triggers the same auto-width reset, except during
            // import or deserialization.
            if (!ActiveState.Importing && !ActiveState.Deserializing)
            {
                gridView.Columns[0].Width = 0;
                gridView.Columns[0].Width = Double.NaN;
            }
        }

        private void TreeView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as LayersViewModel;
        }

        private void TreeView_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Applies the tree's selection changes to SelectedNodes. Items already present are not
            // added again, and items absent are not removed, so no duplicates appear.
            var viewModel = DataContext as LayersViewModel;

            if (e.AddedItems != null)
            {
                foreach (var item in e.AddedItems)
                {
                    if (item != null && item is LayerNode && !viewModel.SelectedNodes.Contains(item))
                    {
                        viewModel.SelectedNodes.Add(item as LayerNode);
                    }
                }
            }
            if (e.RemovedItems != null)
            {
                foreach (var item in e.RemovedItems)
                {
                    if (item != null && item is LayerNode && viewModel.SelectedNodes.Contains(item))
                    {
                        viewModel.SelectedNodes.Remove(item as LayerNode);
                    }
                }
            }
        }

        public void Dispose()
        {
            DataCenter.Instance.Layers.CollectionChanged -= Layers_CollectionChanged;
            treeView.PreviewKeyDown -= TreeView_PreviewKeyDown;
            // A static event keeps a reference to its handler's target, so this line releases the
            // view from LayerNode.
            LayerNode.IsExpandedChanged -= LayerNode_IsExpandedChanged;
            if (this.DataContext is LayersViewModel)
            {
                (this.DataContext as LayersViewModel).NeedToReloadTree -= ViewModel_NeedToReloadTree;
            }
        }

        private void toolBar_Loaded(object sender, RoutedEventArgs e)
        {
            UserControlExtensions.FixToolbarOverflow(this, toolBar);
        }

        private void LowerHigherGeometry_CheckedUnChecked(object sender, RoutedEventArgs e)
        {
            // Both checking and unchecking the control open the addSelectedEntitiesName popup.
            addSelectedEntitiesName.IsOpen = true; 
        }
    }
}
