/*
 * Lists 3D interface entities, and only the delete button follows the grid selection. A toggle
 * button flips its label and CommandParameter whenever InvalidInterfaces3dTempShowCommand raises
 * ShowRaised, so each press asks for the opposite of the current state. The constructor also hooks
 * the static visibility and label events of GmInterface3d to handlers inherited from the base
 * class. Dispose runs base cleanup first and then removes all three subscriptions.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using System.Windows;
using System.Windows.Controls;

#region usings

#endregion

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for GmInterfaces3dView.xaml
    /// </summary>
    public partial class GmInterfaces3dView : CollectionUserControl
    {
        /// <summary>
        /// Label shown on the toggle while invalid interfaces are hidden. The ShowRaised handler
        /// puts it back when shown is false.
        /// </summary>
        private readonly string showInvalidInterfaces3dContent = "Show invalid";

        public GmInterfaces3dView()
            :base(Collections.EntityDataTypes.GmInterface3d)
        {
            InitializeComponent();

            this.createButton.IsEnabled = true;

            this.deleteButton.IsEnabled = false;

            this.showInvalidInterfaces3dButton.Content = this.showInvalidInterfaces3dContent;
            // True pairs with the hidden state; the handler switches it to false once invalid
            // interfaces are shown.
            this.showInvalidInterfaces3dButton.CommandParameter = true;

            InvalidInterfaces3dTempShowCommand.Instance.ShowRaised += InvalidInterfaces3dTempShowCommand_ShowRaised;
            // These are static events, so this instance stays referenced by them until Dispose
            // detaches the handlers.
            GmInterface3d.IsVisibleChanged += Item_IsVisibleChanged;
            GmInterface3d.IsShownLabelChanged += Item_IsShownLabelChanged;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsDisposing)
            {
                return;
            }
            // Passes null for the edit, copy and assign slots, so the delete button is the only
            // one handed to the helper.
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, null, null,
                this.deleteButton, null);

            if (WpfHelper.SelectIfRowsSelectionWasChanged(Data.Storage.DataCenter.Instance.GmInterfaces3d, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        private void InvalidInterfaces3dTempShowCommand_ShowRaised(bool shown)
        {
            // Example: ShowRaised(true) makes the label RestoreViewContent and the parameter
            // false. ShowRaised(false) brings back "Show invalid" with parameter true.
            if (shown)
            {
                this.showInvalidInterfaces3dButton.Content = this.RestoreViewContent;
                this.showInvalidInterfaces3dButton.CommandParameter = false;
            }
            else
            {
                this.showInvalidInterfaces3dButton.Content = this.showInvalidInterfaces3dContent;
                this.showInvalidInterfaces3dButton.CommandParameter = true;
            }
        }

        public override void Dispose()
        {
            // Base cleanup runs before the unsubscriptions here, the reverse of the order in
            // ConstructionProcessesView.
            base.Dispose();
            GmInterface3d.IsVisibleChanged -= Item_IsVisibleChanged;
            GmInterface3d.IsShownLabelChanged -= Item_IsShownLabelChanged;
            InvalidInterfaces3dTempShowCommand.Instance.ShowRaised -= InvalidInterfaces3dTempShowCommand_ShowRaised;
        }
    }
}
