// Stand-in for ICSharpCode.TreeView.SharpTreeNode (SharpDevelop-era API): a tree view model node with children,
// lazy loading, expansion, editing, clipboard, drag-and-drop and delete hooks for derived nodes to override.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace ICSharpCode.TreeView
{
    public class SharpTreeNodeCollection : ObservableCollection<SharpTreeNode>
    {
        private readonly SharpTreeNode parent;

        public SharpTreeNodeCollection(SharpTreeNode parent)
        {
            this.parent = parent;
        }

        protected override void InsertItem(int index, SharpTreeNode node)
        {
            // The node's Parent is overwritten without checking whether it already belongs to
            // another node. The real collection refuses a node that already has a parent by
            // throwing.
            node.Parent = parent;
            base.InsertItem(index, node);
        }

        protected override void SetItem(int index, SharpTreeNode node)
        {
            this[index].Parent = null;
            node.Parent = parent;
            base.SetItem(index, node);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var node in this) node.Parent = null;
            base.ClearItems();
        }
    }

    public class SharpTreeNode : INotifyPropertyChanged
    {
        private SharpTreeNodeCollection children;
        private bool isExpanded;
        private bool isSelected;
        private bool isHidden;
        private bool lazyLoading;

        public event PropertyChangedEventHandler PropertyChanged;

        public SharpTreeNode Parent { get; internal set; }

        public SharpTreeNodeCollection Children => children ?? (children = new SharpTreeNodeCollection(this));

        /// <summary>Depth below the root (the root is level 0).</summary>
        public int Level => Parent == null ? 0 : Parent.Level + 1;

        public virtual object Text => null;

        public virtual object Icon => null;

        public virtual object ToolTip => null;

        public virtual bool IsEditable => false;

        public virtual bool ShowExpander => LazyLoading || Children.Any(c => !c.IsHidden);

        public bool IsRoot => Parent == null;

        public bool IsHidden
        {
            get => isHidden;
            set { if (isHidden != value) { isHidden = value; RaisePropertyChanged(nameof(IsHidden)); RaisePropertyChanged(nameof(IsVisible)); } }
        }

        /// <summary>Shown when no ancestor is collapsed or hidden.</summary>
        public bool IsVisible
        {
            get
            {
                for (var n = this; n != null; n = n.Parent)
                {
                    if (n.IsHidden) return false;
                    if (n != this && !n.IsExpanded) return false;
                }
                return true;
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set { if (isSelected != value) { isSelected = value; RaisePropertyChanged(nameof(IsSelected)); } }
        }

        public virtual bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value) return;
                isExpanded = value;
                if (isExpanded)
                {
                    EnsureLazyChildren();
                    OnExpanding();
                }
                else
                {
                    OnCollapsing();
                }
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }

        public bool LazyLoading
        {
            get => lazyLoading;
            set { lazyLoading = value; RaisePropertyChanged(nameof(LazyLoading)); RaisePropertyChanged(nameof(ShowExpander)); }
        }

        /// <summary>Loads the children once, when LazyLoading is set.</summary>
        public void EnsureLazyChildren()
        {
            if (LazyLoading)
            {
                LazyLoading = false;
                LoadChildren();
            }
        }

        protected virtual void LoadChildren() { }

        protected virtual void OnExpanding() { }

        protected virtual void OnCollapsing() { }

        public virtual string LoadEditText() => null;

        public virtual bool SaveEditText(string value) => true;

        private bool isEditing;
        private bool wasEditing;

        /// <summary>True while the node's text is being edited in the tree.</summary>
        public bool IsEditing
        {
            get => isEditing;
            set
            {
                if (isEditing == value) return;
                // The first edit a node gets is its initial naming.
                if (value && !wasEditing) IsInitEditing = true;
                wasEditing |= value;
                isEditing = value;
                RaisePropertyChanged(nameof(IsEditing));
            }
        }

        /// <summary>Set while the first edit of the node runs; the node clears it when the edit is saved.</summary>
        public bool IsInitEditing { get; set; }

        /// <summary>Tells the descendants that their visibility may have changed.</summary>
        protected void UpdateChildIsVisible(bool updateFlattener)
        {
            // The updateFlattener argument is ignored in this stub, and only IsVisible change
            // notices are raised down the tree. The real node also updates the tree view's
            // flattened node list here.
            foreach (var child in Children)
            {
                child.RaisePropertyChanged(nameof(IsVisible));
                child.UpdateChildIsVisible(updateFlattener);
            }
        }

        public virtual void ActivateItem(RoutedEventArgs e) { }

        public virtual bool CanCopy(SharpTreeNode[] nodes) => false;

        public virtual bool CanPaste(IDataObject data) => false;

        public virtual void Paste(IDataObject data) { }

        protected virtual IDataObject GetDataObject(SharpTreeNode[] nodes) => null;

        /// <summary>Puts the nodes' data object on the clipboard.</summary>
        public virtual void Copy(SharpTreeNode[] nodes)
        {
            var data = GetDataObject(nodes);
            if (data != null) Clipboard.SetDataObject(data, true);
        }

        public virtual bool CanDelete(SharpTreeNode[] nodes) => false;

        public virtual void Delete(SharpTreeNode[] nodes) { }

        public virtual void DeleteWithConfirmation(SharpTreeNode[] nodes) => Delete(nodes);

        public virtual bool CanDrag(SharpTreeNode[] nodes) => false;

        public virtual void StartDrag(DependencyObject dragSource, SharpTreeNode[] nodes)
        {
            var data = GetDataObject(nodes);
            if (data != null) DragDrop.DoDragDrop(dragSource, data, DragDropEffects.All);
        }

        public virtual bool CanDrop(DragEventArgs e, int index) => false;

        public virtual void Drop(DragEventArgs e, int index) { }

        public void RaisePropertyChanged(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        public override string ToString() => Text?.ToString() ?? base.ToString();
    }
}
