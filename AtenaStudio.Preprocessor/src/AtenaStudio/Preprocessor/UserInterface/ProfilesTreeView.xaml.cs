using AtenaStudio.Preprocessor.Data.Storage;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for ProfilesTreeView.xaml
    /// </summary>
    public partial class ProfilesTreeView : UserControl
    {
        public ProfilesTreeView()
        {
            InitializeComponent();
            // Bound to the shared data store, so the tree reflects the profiles currently held
            // there.
            this.DataContext = DataCenter.Instance;
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The node or a profile shows the profiles table, whose buttons edit and delete.
            PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.Profile);
        }
    }
}
