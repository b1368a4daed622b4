/*
 * Lists every monitor of the current analysis as an unchecked checklist item. Apply removes the
 * checked ones after a Yes/No confirmation, then rebuilds the list and saves the model of the
 * active step. Apply is enabled only while at least one item is checked.
 */
using RennoVex;
using AtenaStudio.Utils;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;
using Microsoft.Win32;
using System.Linq;
using System.Windows;
using AtenaStudio.ViewModel;

namespace AtenaStudio.ViewModel
{
    public class RemoveMonitorsViewModel : DialogViewModel
    {
        private CheckedListItem[] availableMonitorItems;

        public RemoveMonitorsViewModel()
        {
            setupAvailableMonitorItems();
        }

        public CheckedListItem[] AvailableMonitorItems
        {
            get
            {
                return this.availableMonitorItems;
            }
            set
            {
                if (this.availableMonitorItems != value)
                {
                    this.availableMonitorItems = value;
                    this.OnPropertyChanged("AvailableMonitorItems");
                }
            }
        }

        /// <summary>
        /// The base Apply handling runs first, then the removal runs under a wait cursor.
        /// </summary>
        protected override void ApplyExecute()
        {
            base.ApplyExecute();

            using (new WaitCursor())
            {
                // Checked items are mapped back to monitor objects by looking up their Name in
                // Analysis.Current.Monitors.
                var selectedMonitors = this.availableMonitorItems.Where(item => item.IsChecked).Select(item => Analysis.Current.Monitors[item.Name]).ToArray();

                var caption = "Removing monitor";
                var text = "Are you sure you want to remove ";
                if (selectedMonitors.Length == 1)
                {
                    // One monitor gives "Are you sure you want to remove monitor "X"?", with the
                    // name cut to 30 characters by TrimText. Three monitors give "Are you sure you
                    // want to remove 3 monitors?".
                    text += "monitor \"" + HelperFunctions.TrimText(selectedMonitors[0].Name, 30) + "\"?";
                }
                else
                {
                    text += selectedMonitors.Length.ToString() + " monitors?";
                }

                // The length check short-circuits, so no question is shown when nothing is
                // checked. The dialog's default answer is No.
                if (selectedMonitors.Length > 0 && 
                    WindowManager.ReportMessage(text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    Analysis.Current.RemoveMonitors(selectedMonitors);
                    // Rebuilding drops the removed names and resets every remaining check to
                    // false.
                    setupAvailableMonitorItems();

                    Analysis.Current.ActiveStep.SaveModel();
                }
            }
        }

        protected override bool ApplyCanExecute
        {
            get
            {
                return this.availableMonitorItems.Any(item => item.IsChecked);
            }
        }

        private void setupAvailableMonitorItems()
        {
            // ID is the key's position in the enumeration, so keys A and B become items with IDs 0
            // and 1.
            this.AvailableMonitorItems = Analysis.Current.Monitors.Keys.Select((s, i) => new CheckedListItem() { ID = i, Name = s, IsChecked = false }).ToArray();
        }
    }
}
