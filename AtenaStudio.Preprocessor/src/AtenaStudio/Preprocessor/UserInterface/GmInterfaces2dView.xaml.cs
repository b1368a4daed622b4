/*
 * Lists the 2D interfaces in the data grid of the shared collection control and keeps the row
 * selection and the Delete button in step with it. The constructor subscribes to the
 * IsVisibleChanged and IsShownLabelChanged events of GmInterface2d, and Dispose unsubscribes them.
 * Dispose must therefore be called when the view goes away. Otherwise the handlers stay attached
 * after the view is gone.
 */
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for GmInterfaces2dView.xaml
    /// </summary>
    public partial class GmInterfaces2dView : CollectionUserControl
    {
        public GmInterfaces2dView()
            : base(Collections.EntityDataTypes.GmInterface2d)
        {
            InitializeComponent();

            // Create is available at once, but Delete stays off until rows are selected; the
            // selection handler switches it.
            this.createButton.IsEnabled = true;
            this.deleteButton.IsEnabled = false;

            GmInterface2d.IsVisibleChanged += Item_IsVisibleChanged;
            GmInterface2d.IsShownLabelChanged += Item_IsShownLabelChanged;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes that arrive while the grid is being torn down are ignored, so a
            // closing view pushes no selection into the data.
            if (this.IsDisposing)
            {
                return;
            }
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, null, null,
                this.deleteButton, null);

            // The store is updated, and listeners are told, only when the selected rows really
            // changed. A merely refocused cell raises nothing.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(Data.Storage.DataCenter.Instance.GmInterfaces2d, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            // The base class is disposed first; the event handlers are detached afterwards.
            GmInterface2d.IsVisibleChanged -= Item_IsVisibleChanged;
            GmInterface2d.IsShownLabelChanged -= Item_IsShownLabelChanged;
        }
    }
}
