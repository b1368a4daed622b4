/*
 * Code-behind for a WPF collection view of finite-element mesh parameters. The constructor hooks
 * element events and the start and finish events of the singleton geometry-assign command. Those
 * two handlers switch the assign button between its assign and finish captions, and they lock the
 * grid while an assignment is running. A selection change in the grid sets which buttons are
 * enabled. It also copies the selection onto the matching entries in the four DataCenter
 * mesh-parameter dictionaries, and raises SelectedRowsChanged only when at least one of those
 * entries changed. Dispose removes every handler the constructor added.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public partial class FEMeshParamsView : CollectionUserControl
    {
        public const string ShowFEMeshParamsContent = "Show all params";

        public FEMeshParamsView() : base(EntityDataTypes.FEMeshParams)
        {
            InitializeComponent();

            // Each subscription made here is removed in Dispose, in the same pairs; otherwise the
            // event sources would keep this view reachable after it closes.
            FEMeshParams.IsVisibleChanged         += Item_IsVisibleChanged;
            FEMeshExtrusionParams.IsSelectedChanged += Item_IsShownLabelChanged;


            FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged  += Instance_StartAssigningChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;


            // The Tag pairs the button caption (Item1) with a second string (Item2). Item2 starts
            // as null, and both assign handlers carry it over unchanged when they swap the
            // caption.
            assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, null);
            CollectionDataGrid dataGridName = dataGrid;
            Button button = copyButton;
            // Sets the initial button states from the grid's current selection.
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGridName, editButton, button, deleteButton, assignGeometryButton);
            // The cancel button stays hidden until an assignment starts.
            cancelAssignButton.Visibility = Visibility.Collapsed;
        }

        private void Instance_StartAssigningChanged()
        {
            // Tag must still hold a Tuple<string, string>, because Item2 is read through an `as`
            // cast with no null check.
            assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.FinishAssigning, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = true;
            // The button stays enabled while assigning and sends true on its next click; the
            // finish handler puts the parameter back to null.
            assignGeometryButton.CommandParameter = true;
            cancelAssignButton.Visibility = Visibility.Visible;
            // Locking the grid keeps the selection fixed while geometry is being assigned.
            dataGrid.IsEnabled = false;
        }

        private void Instance_FinishAssigningChanged()
        {
            assignGeometryButton.Tag = new Tuple<string, string>(Localization.General.AssignGeometry, (assignGeometryButton.Tag as Tuple<string, string>).Item2);
            assignGeometryButton.IsEnabled = false;
            assignGeometryButton.CommandParameter = null;
            cancelAssignButton.Visibility = Visibility.Collapsed;
            dataGrid.IsEnabled = true;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignores selection events raised while the control is being torn down.
            if (IsDisposing)
                return;

            DataGrid dataGridName = sender as DataGrid;
            // The edit button is passed as null here because its state is set just below. It is
            // enabled only for exactly one selected row, and that row's item becomes its command
            // parameter.
            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGridName, null, copyButton, deleteButton, assignGeometryButton);

            if (dataGridName.SelectedItems.Count == 1)
            {
                editButton.IsEnabled = true;
                editButton.CommandParameter = dataGridName.SelectedItems[0];
            }
            else
            {
                editButton.IsEnabled = false;
            }

            // The non-short-circuit `|` makes both lists always processed. With `||`, the
            // deselections would be skipped whenever the added items already changed something.
            if (processAddedOrRemovedItems(e.AddedItems, true) | processAddedOrRemovedItems(e.RemovedItems, false))
                RaiseSelectedRowsChanged(e.AddedItems);
        }

        /// <summary>
        /// For each project entity, the method matches the item's runtime type against four
        /// mesh-parameter types. It looks up the item's Id in the matching DataCenter dictionary
        /// and calls SetSelected on the stored instance, not on the grid item. The returned flags
        /// are ORed together, so an empty list, or one with no known Ids, returns false.
        /// </summary>
        private bool processAddedOrRemovedItems(IList items, bool selectStatus)
        {
            bool result = false;

            foreach (var item in items)
            {
                if (item is Interfaces.IProjectEntity)
                {
                    // FEMeshSize ---------------------------------------
                    FEMeshSizeParams femeshSize = item as FEMeshSizeParams;

                    // Items whose Id is not in the dictionary are skipped silently.
                    if (femeshSize != null && DataCenter.Instance.FEMeshSizeParams.ContainsKey(femeshSize.Id))
                        result |= DataCenter.Instance.FEMeshSizeParams[femeshSize.Id].SetSelected(selectStatus);

                    // FEMeshType -----------------------------------------
                    FEMeshTypeParams femeshType = item as FEMeshTypeParams;

                    if (femeshType != null && DataCenter.Instance.FEMeshTypeParams.ContainsKey(femeshType.Id))
                        result |= DataCenter.Instance.FEMeshTypeParams[femeshType.Id].SetSelected(selectStatus);

                    // FEMeshAdvancedParams ---------------------------------
                    FEMeshAdvancedParams femeshAdvancedParams = item as FEMeshAdvancedParams;

                    if (femeshAdvancedParams != null && DataCenter.Instance.FEMeshAdvancedParams.ContainsKey(femeshAdvancedParams.Id))
                        result |= DataCenter.Instance.FEMeshAdvancedParams[femeshAdvancedParams.Id].SetSelected(selectStatus);

                    // FEMeshExtrusionParams ---------------------------------
                    FEMeshExtrusionParams femeshExtrusionParams = item as FEMeshExtrusionParams;

                    if (femeshExtrusionParams != null && DataCenter.Instance.FEMeshExtrusionParams.ContainsKey(femeshExtrusionParams.Id))
                        result |= DataCenter.Instance.FEMeshExtrusionParams[femeshExtrusionParams.Id].SetSelected(selectStatus);
                }
            }

            return result;
        }

        public override void Dispose()
        {
            FEMeshParams.IsVisibleChanged         -= Item_IsVisibleChanged;
            FEMeshExtrusionParams.IsSelectedChanged -= Item_IsShownLabelChanged;

            FEMeshParamsToGeometryAssignCommand.Instance.StartAssigningChanged  -= Instance_StartAssigningChanged;
            FEMeshParamsToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;

            base.Dispose();
        }
    }
}
