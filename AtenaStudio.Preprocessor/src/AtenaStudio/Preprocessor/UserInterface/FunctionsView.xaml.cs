/*
 * Collection view for AmFunction entities; the base class is given that entity type. Grid
 * selection changes are passed to the data center's function collection and, when rows were added,
 * to listeners of the base class. Only Create starts enabled; edit, copy and delete depend on the
 * selection.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Properties;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for FunctionsView.xaml
    /// </summary>
    public partial class FunctionsView : CollectionUserControl
    {
        public FunctionsView() : base(Collections.EntityDataTypes.AmFunction)
        {

            InitializeComponent();

            this.createButton.IsEnabled = true;
            this.editButton.IsEnabled   = false;
            this.copyButton.IsEnabled   = false;
            this.deleteButton.IsEnabled = false;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes arriving while the control is being disposed are dropped.
            if (this.IsDisposing) return;

            Helpers.WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, editButton, copyButton, deleteButton);
            // Listeners hear about e.AddedItems only when the helper reports true.
            var wereAdded = Helpers.WpfHelper.SelectIfRowsSelectionWasChanged(Data.Storage.DataCenter.Instance.AmFunctions, e);

            if (wereAdded)
                RaiseSelectedRowsChanged(e.AddedItems);
        }

        /// <summary>
        /// Only defers to the base; this view adds no subscriptions of its own.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
