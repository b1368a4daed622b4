/*
 * Hosts whichever collection user control the shared collection view model publishes, and restores
 * the grid selection once that control has loaded. The constructor subscribes to the view model's
 * two events and then asks it to show its current content type. On each swap, the outgoing
 * CollectionUserControl is unhooked and disposed before the incoming control is installed. The
 * selection to restore waits in _selectedItems until the new control's Loaded event fires.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for CollectionView.xaml
    /// </summary>
    public partial class CollectionView : UserControl
    {
        /// <summary>
        /// Selection handed over with the latest content change; it is read only in
        /// UserControl_Loaded, once the new control's visual tree can be searched for its grid.
        /// </summary>
        private IEnumerable<IProjectEntity> _selectedItems;

        public CollectionView()
        {
            InitializeComponent();

            PreWindowManager.Instance.CollectionVM.ContentChanged           += CollectionVM_ContentChanged;
            PreWindowManager.Instance.CollectionVM.SelectAllSwitchChanged   += CollectionVM_SelectAllSwitchChanged;
            // Called after both subscriptions, so any content change it raises reaches the
            // handlers above.
            PreWindowManager.Instance.CollectionVM.ShowContent(PreWindowManager.Instance.CollectionVM.ContentType);
        }

        private void CollectionVM_SelectAllSwitchChanged(UserControl userControl)
        {
            // Only CollectionUserControl instances get their grid selection refreshed; other
            // controls and null are ignored.
            if (userControl is CollectionUserControl cUC)
            {
                cUC.UpdateSelectedItemsInCollectionDataGrid();
            }
        }

        private void CollectionVM_ContentChanged(UserControl userControl, object dataContext, IEnumerable<IProjectEntity> selectedItems)
        {
            if (this.collectionViewName.Content != null && this.collectionViewName.Content is UserControl control)
            {
                // Loaded is detached before disposal, so the outgoing control can no longer run a
                // selection restore.
                if (control is CollectionUserControl ccc)
                {
                    ccc.Loaded -= UserControl_Loaded;
                    ccc.Dispose();
                }
            }

            this.collectionViewName.Content = userControl;
            this.collectionViewName.DataContext = dataContext;
            _selectedItems = selectedItems;
            // A null control just empties the host and gets no Loaded hook.
            if (userControl != null)
            {
                userControl.Loaded += UserControl_Loaded;
            }
        }

        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only the first CollectionDataGrid found is used, and its selection is replaced
            // wholesale: two stored entities give exactly two selected rows, whatever was selected
            // before.
            var collectionDataGrids = WpfHelper.FindVisualChildren<CollectionDataGrid>(sender as UserControl);
            if (collectionDataGrids != null && collectionDataGrids.FirstOrDefault() != null)
            {
                var idsToSelect     = _selectedItems.ToArray();
                var collectionView  = collectionDataGrids.First();

                collectionView.SelectedItems.Clear();

                foreach (var idToSelect in idsToSelect)
                {
                    collectionView.SelectedItems.Add(idToSelect);
                }
            }
        }
    }
}
