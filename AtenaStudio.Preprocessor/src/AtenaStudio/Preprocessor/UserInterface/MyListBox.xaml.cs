using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for MyListBox.xaml
    /// </summary>
    public partial class MyListBox : ListBox
    {
        public static readonly DependencyProperty AllSelectedProperty =
        DependencyProperty.Register(

            //Property name
            nameof(AllSelected),
            //Type for it:
            typeof(bool),
            //And which object kind of contain it:
            typeof(MyListBox),
            //PropertyMetadata for default value and callback
            new PropertyMetadata
            (
                // default value
                false,

                // PropertyChangedCallback provide us to write some 
                //logics so that we can trigger every time once the value get changed:+
                new PropertyChangedCallback(OnAllSelectedChanged)
            )
        );

        public bool AllSelected
        {
            get => (bool)GetValue(AllSelectedProperty);
            set => SetValue(AllSelectedProperty, value);
        }

        //Call back is static and parameter contain the instance and event args
        private static void OnAllSelectedChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            //Convert object to MyListBox
            var myListBox = depObj as MyListBox;
            if (depObj != null)
            {
                // Only true selects everything; setting false leaves the current selection as it
                // is. SelectAll is queued at Loaded priority so it runs after items have been
                // generated.
                if ((bool)e.NewValue)
                {
                    //Dispatch to UI thread
                    myListBox.Dispatcher.BeginInvoke(new Action(myListBox.SelectAll), System.Windows.Threading.DispatcherPriority.Loaded);
                }
            }
        }

        public static readonly DependencyProperty SelectedItemsListProperty =
            //GetValue(property)/SetValue(property, value)    
            DependencyProperty.Register(
                nameof(SelectedItemsList),
                typeof(IList),
                typeof(MyListBox),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    OnSelectedItemsListChanged
                )
            );

        public IList SelectedItemsList
        {
            get => (IList)GetValue(SelectedItemsListProperty);
            set => SetValue(SelectedItemsListProperty, value);
        }

        private static void OnSelectedItemsListChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs e)
        {
            var listBox = (MyListBox)depObj;

            // A handler is attached to each new observable list and removed from the list it
            // replaces, so only the current list drives the selection when it changes.
            if (e.OldValue is INotifyCollectionChanged oldObservable)
            {
                oldObservable.CollectionChanged -= listBox.OnSelectedItemsListCollectionChanged;
            }

            if (e.NewValue is INotifyCollectionChanged observable)
            {
                observable.CollectionChanged += listBox.OnSelectedItemsListCollectionChanged;
            }

            listBox.UpdateInternalSelection(e.NewValue as IList);
        }

        private void OnSelectedItemsListCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            UpdateInternalSelection(sender as IList);
        }

        private void UpdateInternalSelection(IList list)
        {
            // The flag stops OnSelectionChanged from writing these changes back into the bound
            // list while it is being copied into SelectedItems.
            _isInternalChange = true;

            // Clearing first makes the control selection an exact copy of the list; a null list
            // leaves nothing selected.
            SelectedItems.Clear();

            if (list != null)
            {
                foreach (var item in list)
                {
                    SelectedItems.Add(item);
                }
            }

            _isInternalChange = false;
        }

        private bool _isInternalChange;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Skips changes made by UpdateInternalSelection, which would otherwise be written back
            // into the list they came from.
            if (_isInternalChange) return;
            if (SelectedItemsList == null) return;

            _isInternalChange = true;

            // Remove unselected
            foreach (var item in e.RemovedItems)
            {
                SelectedItemsList.Remove(item);
            }

            // Add selected
            foreach (var item in e.AddedItems)
            {
                // Only adds items that are missing, so the bound list never holds the same item
                // twice.
                if (!SelectedItemsList.Contains(item))
                    SelectedItemsList.Add(item);
            }

            _isInternalChange = false;
        }

        public MyListBox()
        {
            InitializeComponent();
        }
    }
}
