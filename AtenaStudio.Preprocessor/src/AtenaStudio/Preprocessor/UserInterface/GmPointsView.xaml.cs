/*
 * Table view of geometric points in which create is always on and delete follows the selection.
 * Grid selection changes are forwarded as selected rows unless a running CAD command asks not to
 * react. Handlers attached to static point events in the constructor are detached in Dispose.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
  public partial class GmPointsView : CollectionUserControl
  {
    public GmPointsView() : base(EntityDataTypes.GmPoint)
    {
      InitializeComponent();
      createButton.IsEnabled = true;
      deleteButton.IsEnabled = false;
      GmPoint.IsVisibleChanged += Item_IsVisibleChanged;
      GmPoint.IsShownLabelChanged += Item_IsShownLabelChanged;
    }

    public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Skips the update while disposing, or while an active CAD command has
      // DontReactOnSelectionChange set. With no active command, selection is handled as usual.
      if (IsDisposing || ActiveState.ActiveCADCommand!= null && ActiveState.ActiveCADCommand.DontReactOnSelectionChange)
        return;

      var dataGrid = sender as DataGrid;

      WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, null, null, deleteButton, null);

      if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.GmPoints, e))
      {
        RaiseSelectedRowsChanged(e.AddedItems);
      }
    }

    public override void Dispose()
    {
      base.Dispose();
      
      GmPoint.IsVisibleChanged -= Item_IsVisibleChanged;
      GmPoint.IsShownLabelChanged -= Item_IsShownLabelChanged;
    }
  }
}
