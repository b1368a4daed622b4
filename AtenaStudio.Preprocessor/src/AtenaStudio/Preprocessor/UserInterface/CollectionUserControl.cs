/*
 * Base class for collection panels that keeps a data grid's row selection matching the selection
 * DataCenter holds for one entity type. The constructor subscribes to two static events:
 * DataCenter.SelectOrUnselectAllWasDone and ModelViewControl.SelectionWasDone. Each of them copies
 * DataCenter's selection back into the grid and then raises SelectedRowsChanged with null. The
 * item change handlers refresh the view model's show-all switches and redraw the viewports, but
 * only when ActiveState shows no bulk operation is running. Dispose must be called to unsubscribe,
 * because static events hold a reference to the control.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface {

    public abstract class CollectionUserControl : UserControl, IDisposable {
        /// <summary>
        /// The entity type whose DataCenter selection this control mirrors; it is fixed at
        /// construction.
        /// </summary>
        private readonly EntityDataTypes entityType;

        /// <summary>
        /// Static, so one event is shared by all instances; subscribers get the added rows, or null
        /// when the whole selection was rebuilt.
        /// </summary>
        public static event Action<IList> SelectedRowsChanged;

        public readonly string RestoreViewContent = General.RestoreView;

        /// <summary>
        /// Set to true by Dispose and left for derived classes to read.
        /// </summary>
        protected bool IsDisposing;

        public abstract void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e);

        public CollectionUserControl(EntityDataTypes type) {
            this.entityType = type;
            DataCenter.SelectOrUnselectAllWasDone += DataCenter_SelectOrUnselectAllWasDone;
            ModelViewControl.SelectionWasDone += ModelViewControl_SelectionWasDone;
            this.IsDisposing = false;
        }

        public void UpdateSelectedItemsInCollectionDataGrid() {
            // If no CollectionDataGrid child is found, dataGrid is null and the update below does
            // nothing.
            var dataGrid = this.GetChildOfType<CollectionDataGrid>();
            UpdateSelectedItemsInDataGrid(dataGrid);
        }

        protected void UpdateSelectedItemsInDataGrid(DataGrid dataGrid) {
            // A table of several kinds (the Analysis table) has no one selection to mirror.
            var selected = DataCenter.Instance.GetSelectedObjects(entityType);
            if (dataGrid != null && selected != null) {
                // A single snapshot that the add loop, the count test, Contains and Last all use.
                var selectedObjects = selected.ToArray();
                // Viewport redraws are off while rows are added one by one, so a single redraw
                // follows once the grid holds the full selection.
                ActiveState.CanRedrawViewports = false;
                dataGrid.SelectedItems.Clear();
                foreach (var entity in selectedObjects) {
                    dataGrid.SelectedItems.Add(entity);
                }
                ActiveState.CanRedrawViewports = true;

                PreWindowManager.Instance.RedrawAllViewports(false, true);
                // Layout is updated first so ScrollIntoView works with the rows just selected.
                dataGrid.UpdateLayout();
                if (selectedObjects.Count() > 0) {
                    // With selection {A, B, C}, it scrolls to B if B was selected last; if the
                    // last selected entity is D, which is not in the set, it scrolls to C.
                    if (SelectionManager.Instance.LastSelectedEntity != null &&
                        selectedObjects.Contains(SelectionManager.Instance.LastSelectedEntity)) {
                        dataGrid.ScrollIntoView(SelectionManager.Instance.LastSelectedEntity);
                    } else {
                        dataGrid.ScrollIntoView(selectedObjects.Last());
                    }
                }
            }
        }

        protected virtual void Item_IsVisibleChanged(object sender, EventArgs e) {
            // Skipped while show-all runs, while a temporary show command is active, or during
            // import, deserialization or scripting, so bulk changes do not update the switch item
            // by item.
            if (!ActiveState.IsShowAllInProcesss && ActiveState.TempShowCommand == null && ActiveState.NotImportingDeserializingScripting) {
                PreWindowManager.Instance.CollectionVM.UpdateShowAllSwitch();
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        protected virtual void Item_IsShownLabelChanged(object sender, EventArgs e) {
            if (!ActiveState.IsShowAllLabelsInProcesss && ActiveState.NotImportingDeserializingScripting) {
                PreWindowManager.Instance.CollectionVM.UpdateShowAllLabelsSwitch();
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        protected virtual void Item_IsShownLCSsChanged(object sender, EventArgs e) {
            if (!ActiveState.IsShowAllLCSsInProcess && ActiveState.NotImportingDeserializingScripting) {
                PreWindowManager.Instance.CollectionVM.UpdateShowAllLCSsSwitch();
                PreWindowManager.Instance.RedrawAllViewports(false, true);
            }
        }

        /// <summary>
        /// The entity is always unselected, but the redraw happens only outside import,
        /// deserialization and scripting.
        /// </summary>
        protected virtual void Item_ColorChanged(object sender, EventArgs e) {
            (sender as IProjectEntity).Unselect();
            if (ActiveState.NotImportingDeserializingScripting) PreWindowManager.Instance.RedrawAllViewports(false, true);
        }

        protected void RaiseSelectedRowsChanged(IList addedItems) {
            // SelectedRowsChanged is never raised while scripting.
            if (!ActiveState.Scripting) {
                SelectedRowsChanged?.Invoke(addedItems);
            }
        }

        protected virtual void DataCenter_SelectOrUnselectAllWasDone() {
            UpdateSelectedItemsInCollectionDataGrid();
            // Null tells subscribers the grid selection was replaced as a whole rather than
            // extended.
            RaiseSelectedRowsChanged(null);
        }

        protected virtual void ModelViewControl_SelectionWasDone() {
            UpdateSelectedItemsInCollectionDataGrid();
            RaiseSelectedRowsChanged(null);
        }

        /// <summary>
        /// Removes the static event subscriptions made in the constructor.
        /// </summary>
        public virtual void Dispose() {
            this.IsDisposing = true;
            ModelViewControl.SelectionWasDone -= ModelViewControl_SelectionWasDone;
            DataCenter.SelectOrUnselectAllWasDone -= DataCenter_SelectOrUnselectAllWasDone;
        }

    }
}
