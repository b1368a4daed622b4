/*
 * Code-behind for a dialog bound to a StepsManagerViewModel built from the checkAllSteps flag. As
 * the list view's highlighting changes, the highlighted rows are copied into the view model's
 * SelectedSteps collection. Double-clicking a row unchecks every available step and checks only
 * that row's step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AtenaStudio.ViewModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for StepsManagerDialog.xaml
    /// </summary>
    public partial class StepsManagerDialog : Window
    {
        public StepsManagerDialog(bool checkAllSteps)
        {
            this.InitializeComponent();
            MainWindow.SetOwnerAndIconOf(this);
            DataContext = new StepsManagerViewModel(checkAllSteps);
        }

        /// <summary>
        /// The highlighted rows are the view model's SelectedSteps, which check changes spread to
        /// and "Invert highlighted" flips.
        /// </summary>
        private void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StepsManagerViewModel stepsManagerViewModel = DataContext as StepsManagerViewModel;

            if (stepsManagerViewModel != null)
            {
                // Removals run first, and additions skip steps already present, so SelectedSteps
                // holds each highlighted step at most once.
                foreach (StepsManagerViewModel.AnalysisStepView removed in e.RemovedItems)
                    stepsManagerViewModel.SelectedSteps.Remove(removed);
                foreach (StepsManagerViewModel.AnalysisStepView added in e.AddedItems)
                    if (!stepsManagerViewModel.SelectedSteps.Contains(added))
                        stepsManagerViewModel.SelectedSteps.Add(added);
            }
        }

        private void OnListViewItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            StepsManagerViewModel stepsManagerViewModel = DataContext as StepsManagerViewModel;

            if (stepsManagerViewModel != null)
            {
                // A sender that is not a ListViewItem, or a row whose data is not an
                // AnalysisStepView, is ignored.
                var listViewItem = sender as ListViewItem;

                if (listViewItem != null)
                {
                    StepsManagerViewModel.AnalysisStepView analysisStepsView = listViewItem.DataContext as StepsManagerViewModel.AnalysisStepView;

                    if (analysisStepsView != null)
                    {
                        // Acts as "check only this step": with steps A, B and C checked,
                        // double-clicking B leaves only B checked.
                        foreach (var availableStep in stepsManagerViewModel.AvailableSteps)
                            availableStep.IsChecked = false;

                        analysisStepsView.IsChecked = true;
                    }
                }
            }
        }
    }
}
