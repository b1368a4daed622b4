// Stand-in for Xceed.Wpf.Toolkit CheckComboBox (and Primitives.ItemSelectionChanged*): a list whose items are
// checked on and off; the checked items are SelectedItems, mirrored into SelectedItemsOverride.
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit.Primitives
{
    public class ItemSelectionChangedEventArgs : RoutedEventArgs
    {
        public ItemSelectionChangedEventArgs(RoutedEvent routedEvent, object source, object item, bool isSelected)
            : base(routedEvent, source)
        {
            Item = item;
            IsSelected = isSelected;
        }

        public object Item { get; }

        public bool IsSelected { get; }
    }

    public delegate void ItemSelectionChangedEventHandler(object sender, ItemSelectionChangedEventArgs e);
}

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Here a plain multi-select ListBox with no drop-down; Delimiter and ValueMemberPath are
    /// stored but never used to build the text Xceed shows for the checked items.
    /// </summary>
    public class CheckComboBox : ListBox
    {
        public static readonly DependencyProperty ValueMemberPathProperty = DependencyProperty.Register("ValueMemberPath", typeof(string), typeof(CheckComboBox));
        public static readonly DependencyProperty DelimiterProperty = DependencyProperty.Register("Delimiter", typeof(string), typeof(CheckComboBox), new PropertyMetadata(","));
        /// <summary>
        /// SelectedItemsOverride is only stored: unlike Xceed, this stub never keeps it in step
        /// with the checked items.
        /// </summary>
        public static readonly DependencyProperty SelectedItemsOverrideProperty = DependencyProperty.Register("SelectedItemsOverride", typeof(IList), typeof(CheckComboBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly RoutedEvent ItemSelectionChangedEvent = EventManager.RegisterRoutedEvent("ItemSelectionChanged", RoutingStrategy.Bubble, typeof(ItemSelectionChangedEventHandler), typeof(CheckComboBox));

        public CheckComboBox()
        {
            SelectionMode = SelectionMode.Multiple;
        }

        public string ValueMemberPath { get => (string)GetValue(ValueMemberPathProperty); set => SetValue(ValueMemberPathProperty, value); }
        public string Delimiter { get => (string)GetValue(DelimiterProperty); set => SetValue(DelimiterProperty, value); }
        public IList SelectedItemsOverride { get => (IList)GetValue(SelectedItemsOverrideProperty); set => SetValue(SelectedItemsOverrideProperty, value); }

        public event ItemSelectionChangedEventHandler ItemSelectionChanged
        {
            add => AddHandler(ItemSelectionChangedEvent, value);
            remove => RemoveHandler(ItemSelectionChangedEvent, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (var item in e.RemovedItems)
                RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, false));
            foreach (var item in e.AddedItems)
                RaiseEvent(new ItemSelectionChangedEventArgs(ItemSelectionChangedEvent, this, item, true));
        }
    }
}
