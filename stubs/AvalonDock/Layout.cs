// Stand-in for AvalonDock 4.x (AvalonDock.Layout): the layout model the pre-processor's window manager reads and fills.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }
        LayoutRoot Root { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }
        int ChildrenCount { get; }
    }

    public interface ILayoutUpdateStrategy
    {
        bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer);
        void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown);
        bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer);
        void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown);
    }

    public abstract class LayoutElement : DependencyObject, ILayoutElement
    {
        public ILayoutContainer Parent { get; internal set; }

        public LayoutRoot Root
        {
            get
            {
                ILayoutElement e = this;
                while (e != null && !(e is LayoutRoot)) e = e.Parent;
                return e as LayoutRoot;
            }
        }

        /// <summary>All elements below this one, depth first.</summary>
        public IEnumerable<ILayoutElement> Descendents()
        {
            var container = this as ILayoutContainer;
            if (container == null) yield break;
            foreach (var child in container.Children.ToList())
            {
                yield return child;
                if (child is LayoutElement element)
                    foreach (var d in element.Descendents()) yield return d;
            }
        }
    }

    /// <summary>A layout element holding an ordered list of children of type T.</summary>
    public abstract class LayoutGroup<T> : LayoutElement, ILayoutContainer where T : class, ILayoutElement
    {
        protected LayoutGroup()
        {
            Children = new ObservableCollection<T>();
            Children.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (LayoutElement old in e.OldItems.OfType<LayoutElement>())
                        if (old.Parent == this) old.Parent = null;
                if (e.NewItems != null)
                    foreach (LayoutElement item in e.NewItems.OfType<LayoutElement>())
                    {
                        if (item.Parent != null && item.Parent != this && item.Parent is ILayoutGroupRemover remover)
                            remover.RemoveChild(item);
                        item.Parent = this;
                    }
                Root?.RaiseUpdated();
            };
        }

        public ObservableCollection<T> Children { get; }

        IEnumerable<ILayoutElement> ILayoutContainer.Children => Children;

        public int ChildrenCount => Children.Count;
    }

    internal interface ILayoutGroupRemover
    {
        void RemoveChild(ILayoutElement element);
    }

    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        private LayoutPanel rootPanel;

        public LayoutRoot()
        {
            RootPanel = new LayoutPanel(new LayoutDocumentPane());
        }

        public LayoutPanel RootPanel
        {
            get => rootPanel;
            set
            {
                if (rootPanel != null) rootPanel.Parent = null;
                rootPanel = value;
                if (rootPanel != null) rootPanel.Parent = this;
                RaiseUpdated();
            }
        }

        /// <summary>
        /// Children yields only the root panel and ChildrenCount is at most 1 in this stub, unlike
        /// AvalonDock's LayoutRoot, which also counts its side panels, floating windows and hidden
        /// anchorables among its children.
        /// </summary>
        public IEnumerable<ILayoutElement> Children
        {
            get { if (rootPanel != null) yield return rootPanel; }
        }

        public int ChildrenCount => rootPanel == null ? 0 : 1;

        /// <summary>Raised whenever an element is added to or removed from the layout.</summary>
        public event EventHandler Updated;

        internal void RaiseUpdated() => Updated?.Invoke(this, EventArgs.Empty);
    }

    public class LayoutPanel : LayoutGroup<ILayoutElement>, ILayoutGroupRemover
    {
        public LayoutPanel() { }

        public LayoutPanel(ILayoutElement firstChild) { Children.Add(firstChild); }

        public Orientation Orientation { get; set; } = Orientation.Horizontal;

        void ILayoutGroupRemover.RemoveChild(ILayoutElement element) => Children.Remove(element);
    }

    /// <summary>A pane holding contents shown as tabs.</summary>
    public abstract class LayoutPane : LayoutGroup<LayoutContent>, ILayoutGroupRemover
    {
        public string Name { get; set; }

        public string Id { get; set; }

        public GridLength DockWidth { get; set; } = new GridLength(1, GridUnitType.Star);

        public GridLength DockHeight { get; set; } = new GridLength(1, GridUnitType.Star);

        void ILayoutGroupRemover.RemoveChild(ILayoutElement element) => Children.Remove(element as LayoutContent);
    }

    public class LayoutDocumentPane : LayoutPane { }

    public class LayoutAnchorablePane : LayoutPane { }

    public abstract class LayoutContent : LayoutElement
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(LayoutContent));
        public static readonly DependencyProperty ContentIdProperty = DependencyProperty.Register("ContentId", typeof(string), typeof(LayoutContent));
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(LayoutContent));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        public string ContentId { get => (string)GetValue(ContentIdProperty); set => SetValue(ContentIdProperty, value); }

        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

        public object Content { get; set; }

        /// <summary>Whether the content's tab is hidden; the layout keeps it, and a saved layout restores it hidden.</summary>
        public bool IsHidden { get; internal set; }

        /// <summary>
        /// Close here only removes the content from its parent, with no Closing or Closed event to
        /// cancel or observe, unlike AvalonDock's LayoutContent.Close.
        /// </summary>
        public void Close()
        {
            (Parent as ILayoutGroupRemover)?.RemoveChild(this);
        }
    }

    public class LayoutAnchorable : LayoutContent
    {
        /// <summary>
        /// Hide removes the anchorable from the layout in this stub, unlike AvalonDock, which moves
        /// it to the root's hidden list so that it can be shown again.
        /// </summary>
        public void Hide() => Close();
    }

    public class LayoutDocument : LayoutContent { }
}
