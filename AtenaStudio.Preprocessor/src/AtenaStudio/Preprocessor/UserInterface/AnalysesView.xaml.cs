/*
 * Mirrors row selection from a table of mixed analysis entities into the data center. Each
 * selection change first updates the delete button through the helper. It then marks the stored
 * entity of every added row as selected and the stored entity of every removed row as unselected.
 * When any of those calls reports a change, the base class raises its static SelectedRowsChanged
 * event with the added rows.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System.Collections;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface {

    public partial class AnalysesView : CollectionUserControl {
        /// <summary>
        /// This table mixes several analysis entity kinds, so no single entity type is given to the
        /// base.
        /// </summary>
        public AnalysesView() : base(EntityDataTypes.None) {
            InitializeComponent();

            // The view starts with the delete button off; after that, the button is updated on
            // each selection change.
            deleteButton.IsEnabled = false;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Dispose sets this flag, so selection changes that arrive while the control is being
            // torn down are ignored.
            if (this.IsDisposing) return;

            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid,
                                                                 null,
                                                                 null,
                                                                 deleteButton,
                                                                 null);
            // The non-short-circuit | makes removed items always get processed, even when the
            // added items already returned true.
            bool addedOrRemovedFlag = this.processAddedOrRemovedItems(e.AddedItems, true) | this.processAddedOrRemovedItems(e.RemovedItems, false);
            // Listeners receive only the added rows, even when the change came from removals
            // alone, in which case that list is empty.
            if (addedOrRemovedFlag) {
                base.RaiseSelectedRowsChanged(e.AddedItems);
            }

        }

        /// <summary>
        /// Sets the stored entity's selection for each row, looked up by Id in that kind's
        /// data-center dictionary. Rows whose Id is no longer stored are skipped. Returns true if
        /// any SetSelected call returned true.
        /// </summary>
        private bool processAddedOrRemovedItems(IList items, bool selectStatus) {
            // Stays false for an empty list, or when no stored entity reports a change.
            bool addedOrRemovedFlag = false;

            foreach (var item in items) {
                // Rows that are not IProjectEntity are skipped. Each kind check below is
                // independent, so a row is tried against all six dictionaries by its runtime type.
                if (item is IProjectEntity) {
                    var amTask = item as AmTask;
                    if (amTask != null && DataCenter.Instance.AmTasks.ContainsKey(amTask.Id)) {
                        // The instance held in the dictionary is the one changed. The |= keeps the
                        // flag true once any call has returned true, so a later false cannot clear
                        // it.
                        addedOrRemovedFlag |= DataCenter.Instance.AmTasks[amTask.Id].SetSelected(selectStatus);
                    }
                    var amCondition = item as AmCondition;
                    if (amCondition != null && DataCenter.Instance.AmConditions.ContainsKey(amCondition.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmConditions[amCondition.Id].SetSelected(selectStatus);
                    }
                    var amLoadCase = item as AmLoadCase;
                    if (amLoadCase != null && DataCenter.Instance.AmLoadCases.ContainsKey(amLoadCase.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmLoadCases[amLoadCase.Id].SetSelected(selectStatus);
                    }
                    var amMonitor = item as AmMonitor;
                    if (amMonitor != null && DataCenter.Instance.AmMonitors.ContainsKey(amMonitor.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmMonitors[amMonitor.Id].SetSelected(selectStatus);
                    }
                    var amParameters = item as AmParameters;
                    if (amParameters != null && DataCenter.Instance.AmParameters.ContainsKey(amParameters.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmParameters[amParameters.Id].SetSelected(selectStatus);
                    }
                    var amFunction = item as AmFunction;
                    if (amFunction != null && DataCenter.Instance.AmFunctions.ContainsKey(amFunction.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmFunctions[amFunction.Id].SetSelected(selectStatus);
                    }

                }
            }
            return addedOrRemovedFlag;
        }
    }
}
