/*
 * Sets up a toolbar and data grid for listing BE element types, configuring the create and show
 * buttons from the BEMainType passed in, and keeps the buttons in step with the grid selection and
 * with events raised by shared command singletons. The constructor subscribes eight handlers to
 * static events and command instances, and Dispose removes the same eight before calling the base
 * Dispose, so each view must be disposed to stop receiving them. Each selection change refreshes
 * the edit, copy, delete and assign buttons and picks a local coordinate system command that
 * matches the geometry of the selected rows. Start and finish events from the geometry assignment
 * command switch the grid between disabled and enabled.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Zoombox;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for BETypesView.xaml
    /// </summary>
    public partial class BETypesView : ElementTypesControl
    {
        /// <summary>
        /// Localized label used for the main-type button at construction and passed to the base
        /// handler whenever the main-type show event fires.
        /// </summary>
        private readonly string _showAllBETypesContent = AtenaStudio.Localization.ElementTypes.ShowAllBETypes;

        public BETypesView(BEMainType type) : base(EntityDataTypes.BEType)
        {
            InitializeComponent();

            var defaultBeamMainType = BEMainType.BeamType;

            // When type is None the create command parameter falls back to BeamType, although the
            // create button is then collapsed below; any other type is passed through unchanged.
            createButton.CommandParameter = type == BEMainType.None ? defaultBeamMainType : type;
            createButton.IsEnabled = true;
            // Edit, copy, delete and assign start disabled because nothing is selected yet; they
            // are handed to the selection helper on each selection change.
            editButton.IsEnabled = false;
            copyButton.IsEnabled = false;
            deleteButton.IsEnabled = false;
            // The Tag carries a (label, second value) pair; the start and finish assignment
            // handlers replace only the label and keep the second value, which starts as null.
            assignGeometryButton.Tag = Tuple.Create(General.AssignGeometry, (string)null);
            assignGeometryButton.IsEnabled = false;
            cancelAssignButton.Visibility = Visibility.Collapsed;

            // With no main type the view offers a show-all toggle instead of the per-type toggle;
            // with a specific type the create button is labeled with that type and the per-type
            // toggle is shown.
            if (type == BEMainType.None)
            {
                createButton.Visibility = Visibility.Collapsed;

                showAllButton.IsEnabled = true;
                showAllButton.Content = ShowAllElementTypesContent;
                showAllButton.CommandParameter = true;

                showTypeButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                createButtonText.Text = EnumToStringConverter.ConvertValue(type);
                createButton.ToolTip = createButtonText.Text;
                showAllButton.Visibility = Visibility.Collapsed;

                showTypeButton.IsEnabled = true;
                SetupShowTypeButtonContent(type, show: true);
                // The bool travels with the button text: true goes with the Show label and false
                // with the restore label, as BETypeMainTypeAll_ElementTypesShowRaised swaps them.
                showTypeButton.CommandParameter = Tuple.Create(type, true);
            }


            // The main-type button is enabled in both branches and always targets
            // ElementMainType.BEType.
            showMainTypeButton.IsEnabled = true;
            showMainTypeButton.Content = _showAllBETypesContent;
            showMainTypeButton.CommandParameter = Tuple.Create(ElementMainType.BEType, true);

            // ElementType events are static, so the view stays referenced by them until Dispose
            // removes these handlers.
            ElementType.ColorChanged += Item_ColorChanged;
            ElementType.IsVisibleChanged += Item_IsVisibleChanged;
            ElementTypesAllTempShowCommand.Instance.ElementTypesShowRaised += ElementTypesAll_ElementTypesShowRaised;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += ElementTypesMainTypeAll_ElementTypesShowRaised;
            BETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised += BETypeMainTypeAll_ElementTypesShowRaised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
            ElementTypeEditCommand.Instance.EditDialogSuccessWasClosed += Instance_EditDialogSuccessWasClosed;

        }

        private void ElementTypesAll_ElementTypesShowRaised(bool shown)
        {
            ElementTypesShowAll_Raised(shown, showAllButton);
        }

        private void ElementTypesMainTypeAll_ElementTypesShowRaised(ElementMainType mainType, bool shown)
        {
            ElementTypesShowMainType_Raised(mainType, shown, showMainTypeButton, _showAllBETypesContent);
        }

        /// <summary>
        /// Flips the per-type toggle after the command reports a change: once a type is shown the
        /// button offers the restore text with false, otherwise it returns to the Show label with
        /// true, so the next click requests the opposite state.
        /// </summary>
        private void BETypeMainTypeAll_ElementTypesShowRaised(BEMainType mainType, bool shown)
        {
            if (shown)
            {
                SetupShowTypeButtonContent(mainType, false);
                showTypeButton.CommandParameter = Tuple.Create(mainType, false);
            }
            else
            {
                SetupShowTypeButtonContent(mainType, true);
                showTypeButton.CommandParameter = Tuple.Create(mainType, true);
            }
        }

        /// <summary>
        /// While assignment runs, the assign button becomes a Finish button that stays enabled with
        /// parameter true, the cancel button appears and the grid is disabled, so the selection
        /// cannot change until assignment ends.
        /// </summary>
        private void Instance_StartAssigningChanged()
        {
            this.assignGeometryButton.Tag = Tuple.Create(General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            this.assignGeometryButton.IsEnabled = true;
            this.assignGeometryButton.CommandParameter = true;
            this.cancelAssignButton.Visibility = Visibility.Visible;
            this.dataGrid.IsEnabled = false;
        }

        /// <summary>
        /// Undoes each change made at the start of assignment, leaving the assign button disabled
        /// with a null parameter and the grid usable again.
        /// </summary>
        private void Instance_FinishAssigningChanged()
        {
            this.assignGeometryButton.Tag = Tuple.Create(General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            this.assignGeometryButton.IsEnabled = false;
            this.assignGeometryButton.CommandParameter = null;
            this.cancelAssignButton.Visibility = Visibility.Collapsed;
            this.dataGrid.IsEnabled = true;
        }

        /// <summary>
        /// Re-evaluates the LCS button for the current selection after the edit dialog closes
        /// successfully, since its state depends on the geometry of the selected types.
        /// </summary>
        private void Instance_EditDialogSuccessWasClosed()
        {
            UpdateLCSButton();
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events raised while the view is being disposed are ignored.
            if (IsDisposing)
            {
                return;
            }

            var dataGrid = (sender as DataGrid);

            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, editButton, copyButton, deleteButton, assignGeometryButton);

            // UpdateLCSButton runs before the label is set because the label depends on whether it
            // left the button enabled.
            UpdateLCSButton();

            if (changeLCSButton.IsEnabled)
            {
                // One row shows its Id, for example ID=12; several rows show the count, for
                // example (3) for three selected rows.
                if (dataGrid.SelectedItems.Count == 1)
                {
                    var firstSelected = dataGrid.SelectedItems.OfType<BEType>().First();
                    changeLCSButton.Content = $"{General.ChangeLCS} ID={firstSelected.Id}";
                }
                else
                {
                    changeLCSButton.Content = $"{General.ChangeLCS} ({dataGrid.SelectedItems.Count})";
                }
            }
            else
            {
                changeLCSButton.Content = General.ChangeLCS;
            }

            // Listeners receive the added rows only when the helper reports that the selection in
            // DataCenter's element types changed.
            if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.ElementTypes, e))
            {
                RaiseSelectedRowsChanged(e.AddedItems);
            }
        }

        /// <summary>
        /// Enables the LCS button only when every selected type shares one of four geometry types
        /// and binds the command for that geometry; the first matching check wins and returns.
        /// </summary>
        private void UpdateLCSButton()
        {
            if (dataGrid.SelectedItems.Count > 0)
            {
                if (dataGrid.SelectedItems.Cast<ElementType>().All(g => g.Geometry.GeometryType == ElementGeometryType.GeometryBeam1D))
                {
                    changeLCSButton.IsEnabled = true;
                    changeLCSButton.Command = CurvesBeamVectorChangeCommand.Instance;
                    // ToList copies the selection at this moment, so later selection changes do
                    // not alter the parameter until this method runs again.
                    changeLCSButton.CommandParameter = dataGrid.SelectedItems.OfType<ElementType>().ToList();
                    return;
                }

                if (dataGrid.SelectedItems.Cast<ElementType>().All(g => g.Geometry.GeometryType == ElementGeometryType.GeometryBeam3D))
                {
                    changeLCSButton.IsEnabled = true;
                    changeLCSButton.Command = SolidsBeamVectorsChangeCommand.Instance;
                    changeLCSButton.CommandParameter = dataGrid.SelectedItems.OfType<ElementType>().ToList();
                    return;
                }

                if (dataGrid.SelectedItems.Cast<ElementType>().All(g => g.Geometry.GeometryType == ElementGeometryType.GeometryShell2D))
                {
                    changeLCSButton.IsEnabled = true;
                    changeLCSButton.Command = SurfacesShellVectorChangeCommand.Instance;
                    changeLCSButton.CommandParameter = dataGrid.SelectedItems.OfType<ElementType>().ToList();
                    return;
                }

                if (dataGrid.SelectedItems.Cast<ElementType>().All(g => g.Geometry.GeometryType == ElementGeometryType.GeometryShell3D))
                {
                    changeLCSButton.IsEnabled = true;
                    changeLCSButton.Command = SolidsShellVectorsChangeCommand.Instance;
                    changeLCSButton.CommandParameter = dataGrid.SelectedItems.OfType<ElementType>().ToList();
                    return;
                }
            }

            // Reached with an empty selection or a mix of geometries, for example one Beam1D row
            // and one Shell2D row; the previous Command stays assigned but the button is disabled.
            changeLCSButton.IsEnabled = false;
        }

        private void SetupShowTypeButtonContent(BEMainType mainType, bool show)
        {
            string content;
            // With show true the text is the localized Show word, a space and the lowercased type
            // name; otherwise the base restore text is used.
            if (show == true)
            {
                var type = EnumToStringConverter.ConvertValue(mainType).ToLower();
                content = General.Show + " " + type;
            }
            else
            {
                content = RestoreViewContent;
            }
            showTypeButton.Content = content;
        }

        public override void Dispose()
        {
            // Removes exactly the eight handlers added in the constructor, before the base cleanup
            // runs.
            ElementType.ColorChanged -= Item_ColorChanged;
            ElementType.IsVisibleChanged -= Item_IsVisibleChanged;
            ElementTypesAllTempShowCommand.Instance.ElementTypesShowRaised -= ElementTypesAll_ElementTypesShowRaised;
            ElementTypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= ElementTypesMainTypeAll_ElementTypesShowRaised;
            BETypeMainTypeTempShowCommand.Instance.ElementTypesShowRaised -= BETypeMainTypeAll_ElementTypesShowRaised;
            ElementTypeToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
            ElementTypeToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;
            ElementTypeEditCommand.Instance.EditDialogSuccessWasClosed -= Instance_EditDialogSuccessWasClosed;
            base.Dispose();
        }
    }
}
