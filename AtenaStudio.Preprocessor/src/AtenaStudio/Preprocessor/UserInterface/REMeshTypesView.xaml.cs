/*
 * Lists reinforcement mesh element types on top of ElementTypesControl and tracks three
 * independent button states. These are a toggle for all RE types, a toggle for the mesh main type,
 * and geometry-assigning mode. Each state follows an event from its own command singleton, and the
 * handlers rewrite the button label and CommandParameter so the next press requests the reverse.
 * Static ElementType events route color and visibility changes to base handlers. Row selection is
 * matched against DataCenter's shared element-types collection. Dispose detaches every
 * subscription after base cleanup.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using Newtonsoft.Json;
using System;
using System.Windows;
using System.Windows.Controls;

#region usings

#endregion

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for REMeshTypesView.xaml
    /// </summary>
    public partial class REMeshTypesView : ElementTypesControl
    {
        /// <summary>
        /// Localized default label for the mesh toggle, kept in a field because
        /// REMeshTypesShow_Raised restores it when shown is false.
        /// </summary>
        private readonly string _showMeshTypesButtonContent = AtenaStudio.Localization.ElementTypes.ShowReinfRegionTypes;

        public REMeshTypesView()
            :base(Collections.EntityDataTypes.REMeshType)
        {

            InitializeComponent();

            addButton.IsEnabled = true;
            // The tooltip reuses the text of the createButtonText element from the markup.
            addButton.ToolTip = createButtonText.Text;

            copyButton.IsEnabled = false;
            editButton.IsEnabled = false;
            deleteButton.IsEnabled = false;
            assignGeometryButton.IsEnabled = false;

            // Must be a (label, string) tuple before either assigning handler runs, since both
            // cast Tag and read Item2.
            assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, null);

            cancelAssignButton.Visibility = Visibility.Collapsed;

            showMainTypeButton.IsEnabled = true;
            showMainTypeButton.Content = AtenaStudio.Localization.ElementTypes.ShowAllRETypes;
            // Pairs the main type with true, so the first press asks to show all RE types.
            showMainTypeButton.CommandParameter = new Tuple<ElementMainType, bool>(ElementMainType.REType, true);

            showTypeButton.IsEnabled = true;
            showTypeButton.Content = _showMeshTypesButtonContent;
            // Pairs MeshType with true, which is the request to show that type.
            showTypeButton.CommandParameter = new Tuple<REMainType, bool>(REMainType.MeshType, true);

            ElementType.ColorChanged += Item_ColorChanged;
            ElementType.IsVisibleChanged += Item_IsVisibleChanged;
            // The all-RE-types toggle and the mesh toggle listen to two different command
            // singletons, so their states change independently.
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += ElementTypesMainTypeAll_ElementTypesShowRaised;
            RETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += REMeshTypesShow_Raised;

            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
        }

        private void ElementTypesMainTypeAll_ElementTypesShowRaised(ElementMainType mainType, bool shown)
        {
            // Delegates to the base helper, passing the all-types button and the label to restore
            // on hide.
            ElementTypesShowMainType_Raised(mainType, shown, showMainTypeButton, AtenaStudio.Localization.ElementTypes.ShowAllRETypes);
        }

        private void REMeshTypesShow_Raised(REMainType mainType, bool shown)
        {
            // Uses the mainType from the event rather than a fixed value. Example: (MeshType,
            // true) yields the RestoreViewContent label and parameter (MeshType, false), and
            // (MeshType, false) yields the mesh label and (MeshType, true).
            if (shown)
            {
                this.showTypeButton.Content = this.RestoreViewContent;
                this.showTypeButton.CommandParameter = new Tuple<REMainType, bool>(mainType, false);
            }
            else
            {
                this.showTypeButton.Content = this._showMeshTypesButtonContent;
                this.showTypeButton.CommandParameter = new Tuple<REMainType, bool>(mainType, true);
            }
        }

        private void Instance_StartAssigningChanged()
        {
            // Enters assigning mode: finish label, Item2 kept, parameter true, cancel shown, grid
            // locked against selection changes.
            assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;
            assignGeometryButton.CommandParameter = true;
            cancelAssignButton.Visibility = Visibility.Visible;
            this.dataGrid.IsEnabled = false;
        }

        private void Instance_FinishAssigningChanged()
        {
            // Leaves assigning mode and leaves the assign button disabled with a null parameter
            // until the selection helper changes it.
            assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;
            assignGeometryButton.CommandParameter = null;
            cancelAssignButton.Visibility = Visibility.Collapsed;
            this.dataGrid.IsEnabled = true;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsDisposing)
            {
                return;
            }
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, this.editButton, this.copyButton,
                this.deleteButton, this.assignGeometryButton);

            // Compared against the shared ElementTypes collection; only the newly added rows are
            // raised.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(Data.Storage.DataCenter.Instance.ElementTypes, e))
            {
                this.RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        #region IDisposable Members
        public override void Dispose()
        {
            // Base cleanup first, then each of the six subscriptions made in the constructor is
            // removed.
            base.Dispose();
            ElementType.ColorChanged -= Item_ColorChanged;
            ElementType.IsVisibleChanged -= Item_IsVisibleChanged;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= ElementTypesMainTypeAll_ElementTypesShowRaised;
            RETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= REMeshTypesShow_Raised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;
        }
        #endregion
    }
}
