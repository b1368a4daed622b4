using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
  public partial class GeometryTreeView : UserControl
  {
    /// <summary>
    /// The tree's items carry their entity type: selecting one shows its data table.
    /// </summary>
    public GeometryTreeView()
    {
      InitializeComponent();
    }

    private void Add_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      if ((tree.SelectedItem as TreeViewItem)?.Tag is AtenaStudio.Preprocessor.Collections.EntityDataTypes type)
      {
        PreWindowManager.Instance.ElementsTreeVM?.StartCreatingNewEntity(type);
      }
    }
  }
}
