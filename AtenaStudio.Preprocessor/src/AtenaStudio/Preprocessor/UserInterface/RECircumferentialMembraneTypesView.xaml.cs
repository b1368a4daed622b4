/*
 * Code-behind for the circumferential-membrane reinforcement type list, which drives its toolbar
 * from shared commands. The constructor sets starting button states and subscribes to
 * ElementType.IsVisibleChanged and to the singleton show and geometry-assign commands. Unlike its
 * sibling views, it does not subscribe to ColorChanged. Dispose removes exactly the same set of
 * handlers. Show events toggle the show buttons between a show label and RestoreViewContent, and
 * assign events switch the assign button and the grid between idle and assigning states.
 */
using System;
using System.Windows;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for RECircumferentialMembraneTypesView.xaml
    /// </summary>
    public partial class RECircumferentialMembraneTypesView : ElementTypesControl
    {
        // ------------------------ Constants -----------------------------------------------
        private readonly string _showAxiRotationalTypesButtonContent = ElementTypes.ShowAxiRotationalTypes;

        // =================================================================================
        #region Constructors

        public RECircumferentialMembraneTypesView() : base(EntityDataTypes.RECircumferentialMembraneType)
        {
            // Must precede the setup below, since the named buttons and grid exist only after the
            // XAML is loaded.
            InitializeComponent();

            // Disable non-default buttons
            createButton.IsEnabled = true;
            createButton.ToolTip = createButtonText.Text;
            editButton.IsEnabled = false;
            // No rows are selected at creation, so selection-dependent buttons wait for
            // DataGrid_SelectionChanged.
            deleteButton.IsEnabled = false;
            assignGeometryButton.IsEnabled = false;
            // Item2 starts as null and is copied unchanged by both assign handlers, which rewrite
            // only the label in Item1.
            assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry, null);
            cancelAssignButton.Visibility = Visibility.Hidden;
            showMainTypeButton.IsEnabled = true;
            showMainTypeButton.Content = ElementTypes.ShowAllRETypes;
            // The true flag makes the first click a show request; the main-type handler later
            // flips it.
            showMainTypeButton.CommandParameter = new Tuple<ElementMainType, bool>(ElementMainType.REType, true);
            showTypeButton.IsEnabled = true;
            showTypeButton.Content = _showAxiRotationalTypesButtonContent;
            // CircumferentialMembrane is only the starting type; the RE show handler overwrites
            // the parameter with the raised type.
            showTypeButton.CommandParameter = new Tuple<REMainType, bool>(REMainType.CircumferentialMembrane, true);

            // Add event delegates
            ElementType.IsVisibleChanged += Item_IsVisibleChanged;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += ElementTypesMainTypeAll_ElementTypesShowRaised;
            RETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += RETendonTypesShow_Raised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
        }

        private void ElementTypesMainTypeAll_ElementTypesShowRaised(ElementMainType mainType, bool shown)
        {
            ElementTypesShowMainType_Raised(mainType, shown, showMainTypeButton, ElementTypes.ShowAllRETypes);
        }

        /// <summary>
        /// Responds to every raise, whatever the type. For example, (CircumferentialBar, false)
        /// restores the show label and sets the parameter (CircumferentialBar, true).
        /// </summary>
        private void RETendonTypesShow_Raised(REMainType mainType, bool shown)
        {
            if (shown)
            {
                showTypeButton.Content = RestoreViewContent;
                showTypeButton.CommandParameter = new Tuple<REMainType, bool>(mainType, false);
            }
            else
            {
                showTypeButton.Content = _showAxiRotationalTypesButtonContent;
                showTypeButton.CommandParameter = new Tuple<REMainType, bool>(mainType, true);
            }
        }

        /// <summary>
        /// Enters assigning mode: the label becomes FinishAssigning, the button stays usable with
        /// parameter true, cancel appears and the grid is locked.
        /// </summary>
        private void Instance_StartAssigningChanged()
        {
            // Requires Tag to still be the constructor's tuple; any other object would make the
            // cast null and the Item2 access fail.
            assignGeometryButton.Tag = new Tuple<string, string>(General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;
            assignGeometryButton.CommandParameter = true;
            cancelAssignButton.Visibility = Visibility.Visible;
            dataGrid.IsEnabled = false;
        }

        /// <summary>
        /// Leaves assigning mode, disabling assign with a null parameter, hiding cancel and
        /// re-enabling the grid.
        /// </summary>
        private void Instance_FinishAssigningChanged()
        {
            assignGeometryButton.Tag = new Tuple<string, string>(General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;
            assignGeometryButton.CommandParameter = null;
            cancelAssignButton.Visibility = Visibility.Hidden;
            dataGrid.IsEnabled = true;
        }
        #endregion

        // =================================================================================
        #region Event handlers

        public override void DataGrid_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Skips all work once disposal has begun, so teardown-time selection events do not
            // update buttons or notify listeners.
            if (IsDisposing)
            {
                return;
            }
            // Visibility of buttons
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as System.Windows.Controls.DataGrid, editButton, null, deleteButton, assignGeometryButton);

            // Add updating for all other user interface parts
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.ElementTypes, e))
            {
                // Raised only when the helper reports the row selection actually changed, passing
                // just the newly added items.
                RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        #endregion

        // =================================================================================
        #region Dispose

        public override void Dispose()
        {
            // Unsubscribes the same five handlers the constructor attached, so the static event
            // and singletons release this view.
            base.Dispose();
            ElementType.IsVisibleChanged -= Item_IsVisibleChanged;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= ElementTypesMainTypeAll_ElementTypesShowRaised;
            RETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= RETendonTypesShow_Raised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;
        }

        #endregion
    }
}
