// Stand-in for AvalonDock 4.x (AvalonDock.Controls): the layout items that carry a shown content's title,
// visibility, selection and activity. The DockingManager gives each one its LayoutItemContainerStyle (or the
// style its LayoutItemContainerStyleSelector picks), whose bindings (Model.Title, Model.IsSelected...) join the
// item to the view model shown, and it shows, hides, selects and activates the content's tab from the item.
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using AvalonDock.Layout;

namespace AvalonDock.Controls
{
    public abstract class LayoutItem : FrameworkElement
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(LayoutItem));
        public static readonly DependencyProperty IconSourceProperty = DependencyProperty.Register("IconSource", typeof(ImageSource), typeof(LayoutItem));
        public static readonly DependencyProperty ContentIdProperty = DependencyProperty.Register("ContentId", typeof(string), typeof(LayoutItem));
        public static readonly DependencyProperty CanCloseProperty = DependencyProperty.Register("CanClose", typeof(bool), typeof(LayoutItem), new PropertyMetadata(true));
        public static readonly DependencyProperty CloseCommandProperty = DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(LayoutItem));
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(LayoutItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((LayoutItem)d).OnIsSelectedChanged((bool)e.NewValue)));
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(bool), typeof(LayoutItem),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((LayoutItem)d).OnIsActiveChanged((bool)e.NewValue)));

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }

        public ImageSource IconSource { get => (ImageSource)GetValue(IconSourceProperty); set => SetValue(IconSourceProperty, value); }

        public string ContentId { get => (string)GetValue(ContentIdProperty); set => SetValue(ContentIdProperty, value); }

        public bool CanClose { get => (bool)GetValue(CanCloseProperty); set => SetValue(CanCloseProperty, value); }

        public ICommand CloseCommand { get => (ICommand)GetValue(CloseCommandProperty); set => SetValue(CloseCommandProperty, value); }

        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

        public bool IsActive { get => (bool)GetValue(IsActiveProperty); set => SetValue(IsActiveProperty, value); }

        /// <summary>The layout element shown.</summary>
        public LayoutContent LayoutElement { get; private set; }

        /// <summary>The content of the layout element (the view model).</summary>
        public object Model { get; private set; }

        internal DockingManager Manager { get; private set; }

        internal void Attach(DockingManager manager, LayoutContent model)
        {
            Manager = manager;
            LayoutElement = model;
            Model = model.Content;
            // The container style binds through the item itself (Model.Title, Model.IsVisible...).
            DataContext = this;
        }

        /// <summary>Binds title and content id to the layout element where the style left them unset.</summary>
        internal void SetDefaultBindings()
        {
            if (DependencyPropertyHelper.GetValueSource(this, TitleProperty).BaseValueSource == BaseValueSource.Default)
                SetBinding(TitleProperty, new Binding("Title") { Source = LayoutElement });
            if (DependencyPropertyHelper.GetValueSource(this, ContentIdProperty).BaseValueSource == BaseValueSource.Default)
                SetBinding(ContentIdProperty, new Binding("ContentId") { Source = LayoutElement });
        }

        internal void Detach()
        {
            BindingOperations.ClearAllBindings(this);
            Manager = null;
        }

        /// <summary>The tab's close button: runs CloseCommand where the style gives one, else hides (anchorables) or closes (documents).</summary>
        internal void CloseOrHide()
        {
            var command = CloseCommand;
            if (command != null)
            {
                if (command.CanExecute(null)) command.Execute(null);
            }
            else if (this is LayoutAnchorableItem)
                SetCurrentValue(VisibilityProperty, Visibility.Hidden);
            else
                LayoutElement.Close();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == VisibilityProperty && LayoutElement != null) LayoutElement.IsHidden = Visibility != Visibility.Visible;
            if (e.Property == VisibilityProperty) Manager?.OnItemVisibilityChanged(this);
        }

        private void OnIsSelectedChanged(bool value)
        {
            if (LayoutElement != null) LayoutElement.IsSelected = value;
            if (value) Manager?.OnItemSelected(this);
        }

        private void OnIsActiveChanged(bool value)
        {
            if (value && Manager != null && Manager.ActiveContent != Model) Manager.ActiveContent = Model;
        }
    }

    public class LayoutAnchorableItem : LayoutItem { }

    public class LayoutDocumentItem : LayoutItem { }
}
