/*
 * Sets up the grid of reinforcement tendon types and keeps its toolbar buttons in step with global
 * commands. The constructor sets the first button states and subscribes handlers to static
 * ElementType events and to singleton command events. Those handlers change button captions,
 * command parameters and enabled states as show filters toggle and geometry assignment starts and
 * finishes. Dispose removes exactly the handlers the constructor added; static and singleton
 * events would otherwise keep this view alive. Selection changes update the buttons and notify
 * listeners only when the row selection really changed.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for RETendonTypesView.xaml
    /// </summary>
    public partial class RETendonTypesView : RETypesControl
    {
        /// <summary>
        /// Kept as a field so the tendon show button can return to this caption after a show filter
        /// is undone.
        /// </summary>
        private readonly string _showTendonTypesButtonContent = ElementTypes.ShowTendonTypes;

        public RETendonTypesView() : base(Collections.EntityDataTypes.RETendonType)
        {
            InitializeComponent();

            createButton.IsEnabled = true;
            createButton.ToolTip = createButtonText.Text;
            copyButton.IsEnabled = false;
            editButton.IsEnabled = false;
            deleteButton.IsEnabled = false;
            assignGeometryButton.IsEnabled = false;
            // Tag holds a caption plus a second value that starts null. Both assigning handlers
            // replace only the caption and carry the second value over, so they need the Tag to
            // stay a Tuple<string, string>.
            assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry, null);
            cancelAssignButton.Visibility = Visibility.Collapsed;

            // Setup Show all RE Types button
            showMainTypeButton.IsEnabled = true;
            showMainTypeButton.Content = ElementTypes.ShowAllRETypes;
            showMainTypeButton.CommandParameter = new Tuple<Data.ElementTypes.ElementMainType, bool>(Data.ElementTypes.ElementMainType.REType, true);

            // Setup Show RE-Tendon Types button
            showTypeButton.IsEnabled = true;
            showTypeButton.Content = _showTendonTypesButtonContent;
            showTypeButton.CommandParameter = new Tuple<Data.ElementTypes.REMainType, bool>(Data.ElementTypes.REMainType.TendonType, true);

            // Setup Show Approximated Reinfs button
            showApproximatedReinfsButton.IsEnabled = true;
            showApproximatedReinfsButton.Content = ShowApproximatedReinfsContent;
            showApproximatedReinfsButton.CommandParameter = true;

            Data.ElementTypes.ElementType.ColorChanged += Item_ColorChanged;
            Data.ElementTypes.ElementType.IsVisibleChanged += Item_IsVisibleChanged;
            // These command instances are singletons, so these subscriptions outlive the view
            // unless Dispose removes them.
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += ElementTypesMainTypeAll_ElementTypesShowRaised;
            RETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += RETendonTypesShow_Raised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
            ApproximatedReinfsTempShowCommand.Instance.ApproximatedReinfsShowRaised += Instance_ApproximatedReinfsShowRaised;
        }

        private void Instance_ApproximatedReinfsShowRaised(bool obj)
        {
            ApproximatedReinfsShowAll_Raised(obj, showApproximatedReinfsButton);
        }

        private void ElementTypesMainTypeAll_ElementTypesShowRaised(Data.ElementTypes.ElementMainType mainType, bool shown)
        {
            ElementTypesShowMainType_Raised(mainType, shown, showMainTypeButton, ElementTypes.ShowAllRETypes);
        }

        private void RETendonTypesShow_Raised(Data.ElementTypes.REMainType mainType, bool shown)
        {
            // Makes the button a toggle. After shown=true for TendonType, the parameter becomes
            // (TendonType, false) with the restore caption. A later shown=false sets it back to
            // (TendonType, true) with the show caption.
            if (shown)
            {
                showTypeButton.Content = RestoreViewContent;
                showTypeButton.CommandParameter = new Tuple<Data.ElementTypes.REMainType, bool>(mainType, false); 
                return;
            }

            showTypeButton.Content = _showTendonTypesButtonContent;
            showTypeButton.CommandParameter = new Tuple<Data.ElementTypes.REMainType, bool>(mainType, true);
        }

        private void Instance_StartAssigningChanged()
        {
            // While assigning, the button stays enabled with parameter true and a finish caption,
            // the cancel button appears, and the grid is disabled so the selection cannot change
            // mid-assignment.
            assignGeometryButton.Tag = new Tuple<string, string>(General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;
            assignGeometryButton.CommandParameter = true;
            cancelAssignButton.Visibility = Visibility.Visible;
            dataGrid.IsEnabled = false;
        } 
        
        private void Instance_FinishAssigningChanged()
        {
            // Undoes every change the start handler made, keeping the Tag's second value.
            assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;
            assignGeometryButton.CommandParameter = null;
            cancelAssignButton.Visibility = Visibility.Collapsed;
            dataGrid.IsEnabled = true;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection changes raised while the view is being torn down.
            if (IsDisposing)
                return;

            DataGrid dataGrid = sender as DataGrid;
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(
                dataGrid,
                editButton, copyButton, deleteButton, assignGeometryButton);

            // Notify if rows were changed during handled event or not
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.ElementTypes, e))
            {
                // Raised only when the helper reports that the row selection really changed,
                // passing the newly added rows.
                RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        public override void Dispose()
        {
            // Base disposal runs before the unsubscriptions. Each -= here matches a += in the
            // constructor, so any handler added there must be removed here too.
            base.Dispose();
            Data.ElementTypes.ElementType.ColorChanged -= Item_ColorChanged;
            Data.ElementTypes.ElementType.IsVisibleChanged -= Item_IsVisibleChanged;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= ElementTypesMainTypeAll_ElementTypesShowRaised;
            RETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= RETendonTypesShow_Raised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;
            ApproximatedReinfsTempShowCommand.Instance.ApproximatedReinfsShowRaised -= Instance_ApproximatedReinfsShowRaised;
        }
    }
}
