/*
 * Table view of geometric curves that offers line, NURBS and circular-arc creation. Delete follows
 * the selection, edit works only for one NURBS curve, and row-selection changes are forwarded.
 * Handlers attached to static curve events in the constructor are detached in Dispose.
 */
using AtenaStudio.Preprocessor.Data.Storage;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.UserInterface
{
  public partial class GmCurvesView : CollectionUserControl
  {
    public GmCurvesView() : base(EntityDataTypes.GmCurve)
    {
      InitializeComponent();
      createLineButton.IsEnabled = true;
      createNurbsCurveButton.IsEnabled = true;
      createCircularArcCurveButton.IsEnabled = true;
      convertToNurbsName.Visibility = System.Windows.Visibility.Hidden;
      deleteButton.IsEnabled = false;
      editButton.IsEnabled = false;
      GmCurve.IsVisibleChanged += Item_IsVisibleChanged;
      GmCurve.IsShownLabelChanged += Item_IsShownLabelChanged;
      GmSimpleCurve.IsShownLCSsChanged += Item_IsShownLCSsChanged;
    }

    /// <summary>
    /// Does nothing once disposal has started. Edit is turned off first and turned back on only
    /// when exactly one row is selected and it is a GmNurbsCurve, which becomes the command
    /// parameter. A single line, or two NURBS rows, leave edit off.
    /// </summary>
    public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if(IsDisposing)
        return;

      var dataGrid = sender as DataGrid;

      WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, null, null, deleteButton, null);

      editButton.IsEnabled = false;
      if (dataGrid.SelectedItems.Count == 1)
      {
        var selectedItem = dataGrid.SelectedItems[0];
        if (selectedItem is GmNurbsCurve nt)
        {
          editButton.IsEnabled = true;
          editButton.CommandParameter = selectedItem;
        }
      }

      if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.GmCurves, e))
      {
        RaiseSelectedRowsChanged(e.AddedItems);
      }
    }

    public override void Dispose()
    {
      base.Dispose();
      
      GmCurve.IsVisibleChanged -= Item_IsVisibleChanged;
      GmCurve.IsShownLabelChanged -= Item_IsShownLabelChanged;
      GmSimpleCurve.IsShownLCSsChanged -= Item_IsShownLCSsChanged;
    }
  }
}
