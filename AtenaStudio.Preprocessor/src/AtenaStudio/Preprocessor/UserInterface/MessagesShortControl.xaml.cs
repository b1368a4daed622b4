/*
 * Provides a shared table of small state icons and a compact message list control. The icon table
 * is filled once from application resources the first time it is used. The control creates its own
 * view model and keeps the selected message scrolled into view whenever the list's items change.
 * On a double-click it opens the full messages dialog on the chosen message.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.ViewModel;
using ICSharpCode.AvalonEdit.Utils;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Base;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public static class BooleanIconsSmall
    {
        /// <summary>
        /// Holds one image for each on and off state of deleted, frozen, locked and visible, keyed
        /// by the state names added below.
        /// </summary>
        public static SortedList<string, Image> Icons = new SortedList<string, Image>(8);

        /// <summary>
        /// Runs on first access, so Application.Current and its resources must already exist. An
        /// entry whose resource is missing or is not an Image is stored as null, and Add throws if
        /// a key repeats.
        /// </summary>
        static BooleanIconsSmall()
        {
            Icons.Add("UnDeleted", Application.Current.Resources["NoneIconSmall"] as Image);
            Icons.Add("Deleted", Application.Current.Resources["DeletedIconSmall"] as Image);
            Icons.Add("Frozen", Application.Current.Resources["FrozenIconSmall"] as Image);
            Icons.Add("UnFrozen", Application.Current.Resources["UnFrozenIconSmall"] as Image);
            Icons.Add("Locked", Application.Current.Resources["LockedIconSmall"] as Image);
            Icons.Add("UnLocked", Application.Current.Resources["UnLockedIconSmall"] as Image);
            Icons.Add("Visible", Application.Current.Resources["VisibleIconSmall"] as Image);
            Icons.Add("Invisible", Application.Current.Resources["InvisibleIconSmall"] as Image);
        }
    }

    public partial class MessagesShortControl
    {
        public MessagesShortControl()
        {
            InitializeComponent();
            DataContext = new MessagesShortViewModel();
            ((INotifyCollectionChanged)listView.Items).CollectionChanged += ListView_CollectionChanged;
        }

        /// <summary>
        /// Scrolls only when something is selected. Calling UpdateLayout straight away forces the
        /// scroll into the current layout pass.
        /// </summary>
        private void ListView_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (listView.SelectedItem != null)
            {
                listView.ScrollIntoView(listView.SelectedItem);
                listView.UpdateLayout();
                UpdateLayout();
            }
        }

        private void Messages_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject parent = VisualTreeHelper.GetParent((DependencyObject)e.OriginalSource);
            // Goes on only when the element hit sits directly inside a ListViewItem or a
            // WrapPanel, so double-clicks on other parts of the control do nothing.
            if (parent is Control && parent.GetType() == typeof(ListViewItem) || parent.GetType() == typeof(WrapPanel))
            {
                ExtendedMessage obj = listView.SelectedItem as ExtendedMessage;
                if (obj != null)
                {
                    // Each dialog gets a new view model, preset to the double-clicked message.
                    MessagesViewModel messagesViewModel = new MessagesViewModel();
                    messagesViewModel.SelectedMessage = obj;
                    PreWindowManager.Instance.ShowDialog(DialogTypes.Messages, false, messagesViewModel);
                }
            }
        }
    }
}
