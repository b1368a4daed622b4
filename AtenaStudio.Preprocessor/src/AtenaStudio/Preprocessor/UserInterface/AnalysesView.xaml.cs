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

            deleteButton.IsEnabled = false;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (this.IsDisposing) return;

            WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid,
                                                                 null,
                                                                 null,
                                                                 deleteButton,
                                                                 null);
            // The non-short-circuit | makes removed items always get processed, even when the
            // added items already returned true.
            bool addedOrRemovedFlag = this.processAddedOrRemovedItems(e.AddedItems, true) | this.processAddedOrRemovedItems(e.RemovedItems, false);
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
            bool addedOrRemovedFlag = false;

            foreach (var item in items) {
                if (item is IProjectEntity) {
                    var temp = item as AmTask;
                    if (temp != null && DataCenter.Instance.AmTasks.ContainsKey(temp.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmTasks[temp.Id].SetSelected(selectStatus);
                    }
                    var temp1 = item as AmCondition;
                    if (temp1 != null && DataCenter.Instance.AmConditions.ContainsKey(temp1.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmConditions[temp1.Id].SetSelected(selectStatus);
                    }
                    var temp2 = item as AmLoadCase;
                    if (temp2 != null && DataCenter.Instance.AmLoadCases.ContainsKey(temp2.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmLoadCases[temp2.Id].SetSelected(selectStatus);
                    }
                    var temp3 = item as AmMonitor;
                    if (temp3 != null && DataCenter.Instance.AmMonitors.ContainsKey(temp3.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmMonitors[temp3.Id].SetSelected(selectStatus);
                    }
                    var temp4 = item as AmParameters;
                    if (temp4 != null && DataCenter.Instance.AmParameters.ContainsKey(temp4.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmParameters[temp4.Id].SetSelected(selectStatus);
                    }
                    var temp5 = item as AmFunction;
                    if (temp5 != null && DataCenter.Instance.AmFunctions.ContainsKey(temp5.Id)) {
                        addedOrRemovedFlag |= DataCenter.Instance.AmFunctions[temp5.Id].SetSelected(selectStatus);
                    }

                }
            }
            return addedOrRemovedFlag;
        }
    }
}
