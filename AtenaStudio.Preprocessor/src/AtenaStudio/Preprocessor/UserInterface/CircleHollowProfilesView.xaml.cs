/*
 * Keeps the edit and delete buttons of a profile table in step with its row selection, and passes
 * the selected profile ids to those buttons as command parameters.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data.Profiles;

namespace AtenaStudio.Preprocessor.UserInterface
{
  /// <summary>
  /// Interaction logic for CircleHollowProfilesView.xaml
  /// </summary>
  public partial class CircleHollowProfilesView : UserControl
  {
    public CircleHollowProfilesView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// With no rows selected, both buttons are off. With one row, both are on and each gets that
    /// profile's Id as an int. With more rows, edit is off and delete gets a List&lt;int&gt; of
    /// every selected Id, so the delete command's parameter can be either type.
    /// </summary>
    private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      var table = sender as DataGrid;
      if (table.SelectedItems.Count == 0)
      {
        editButton.IsEnabled = false;
        deleteButton.IsEnabled = false;
      }
      else if (table.SelectedItems.Count == 1)
      {
        editButton.IsEnabled = true;
        editButton.CommandParameter = ((sender as DataGrid).SelectedItem as Profile).Id;

        deleteButton.IsEnabled = true;
        deleteButton.CommandParameter = ((sender as DataGrid).SelectedItem as Profile).Id;
      }
      else if (table.SelectedItems.Count > 1)
      {
        editButton.IsEnabled = false;
        deleteButton.IsEnabled = true;
        // For selected rows with Ids 4, 7 and 9, delete receives the list [4, 7, 9] in
        // SelectedItems order.
        var items = new List<int>();
        foreach (var item in table.SelectedItems)
        {
          items.Add((item as Profile).Id);
        } 
        deleteButton.CommandParameter = items;
      }
    }


  }
}
