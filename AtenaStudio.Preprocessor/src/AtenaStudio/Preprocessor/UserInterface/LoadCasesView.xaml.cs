/*
 * Collection view for load cases that also drives boundary-condition assignment. It subscribes to
 * the static AmLoadCase visibility and colour events and to the singleton assign command's start
 * and finish events, and Dispose removes all four handlers. While an assignment runs, Add and the
 * grid are disabled and Finish and Cancel are shown; the finish event reverses this. Each
 * selection change recalculates which boundary-condition subject buttons apply to the single
 * selected load case.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for LoadCasesView.xaml
    /// </summary>
    public partial class LoadCasesView : CollectionUserControl
    {
        /// <summary>
        /// Lists load cases and, while exactly one is selected, enables the boundary-condition
        /// buttons whose subject the selected load case allows.
        /// </summary>
        public LoadCasesView() : base(Collections.EntityDataTypes.AmLoadCase)
        {
            InitializeComponent();
            // These are static events, so the type itself keeps this view reachable until the
            // removals in Dispose run; without them a replaced view would keep handling them.
            AmLoadCase.IsVisibleChanged += Item_IsVisibleChanged;
            AmLoadCase.ColorChanged += Item_ColorChanged;
            BoundaryConditionToGeometryAssignCommand.Instance.StartAssigningChanged    += instance_StartAssigningChanged;
            BoundaryConditionToGeometryAssignCommand.Instance.FinishAssigningChanged   += instance_FinishAssigningChanged;

            this.addButton.IsEnabled = true;

            // Sets edit, copy and delete from the grid's current selection before any
            // SelectionChanged has fired.
            Helpers.WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(dataGrid, editButton, copyButton, deleteButton);

            // Finish and Cancel stay enabled; only their visibility is toggled, and Hidden rather
            // than Collapsed keeps their layout space reserved so the toolbar does not shift.
            finishAssignButton.IsEnabled = true;
            cancelAssignButton.IsEnabled = true;
            finishAssignButton.Visibility = Visibility.Hidden;
            cancelAssignButton.Visibility = Visibility.Hidden;

            // With zero or several load cases selected, the whole bcButtons group starts disabled.
            refreshCreateButtons();
        }

        /// <summary>
        /// Restores the state that instance_StartAssigningChanged changed, re-enabling Add and the
        /// grid.
        /// </summary>
        private void instance_FinishAssigningChanged()
        {
            this.addButton.IsEnabled = true;

            this.finishAssignButton.Visibility = Visibility.Hidden;
            this.cancelAssignButton.Visibility = Visibility.Hidden;
            this.dataGrid.IsEnabled = true;
        }

        /// <summary>
        /// Disabling the grid fixes the selection, and with it the load case id held in the subject
        /// buttons' command parameters, until the assignment finishes.
        /// </summary>
        private void instance_StartAssigningChanged()
        {
            this.addButton.IsEnabled = false;

            this.finishAssignButton.Visibility = Visibility.Visible;
            this.cancelAssignButton.Visibility = Visibility.Visible;
            this.dataGrid.IsEnabled = false;
        }

        public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.IsDisposing) return;

            Helpers.WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, editButton, copyButton, deleteButton);
            var wereAdded = Helpers.WpfHelper.SelectIfRowsSelectionWasChanged(Data.Storage.DataCenter.Instance.AmLoadCases, e);

            if (wereAdded)
                RaiseSelectedRowsChanged(e.AddedItems);

            // refreshCreateButtons reads DataCenter's SelectedAmLoadCases rather than the grid, so
            // it runs after the helper has processed e.
            refreshCreateButtons();
        }

        #region MathModel assignment

        /// <summary>
        /// With a count other than one, only the group is disabled and the individual buttons keep
        /// their old state. With exactly one, each subject button is enabled only if
        /// IsSubjectEnabled allows it for that case, and it gets a parameter carrying the subject
        /// and the case id. For example, a case allowing Point and Surface enables those two, with
        /// BcCommandParameter(Point, id) and BcCommandParameter(Surface, id); the other three stay
        /// disabled and keep whatever parameter they last held.
        /// </summary>
        private void refreshCreateButtons()
        {
            var selected = Data.Storage.DataCenter.Instance.SelectedAmLoadCases;
            if (selected.Count() != 1)
            {
                bcButtons.IsEnabled = false;
                return;
            }
            else
                bcButtons.IsEnabled = true;

            // Every subject button starts disabled and is re-enabled below only if the selected load
            // case allows it, so stale state never survives.
            bcPointButton.IsEnabled = false;
            bcCurveButton.IsEnabled = false;
            bcSurfaceButton.IsEnabled = false;
            bcSolidButton.IsEnabled = false;
            bcReinfButton.IsEnabled = false;

            // The count is exactly one here, so First() always finds an element.
            var selectedMathModelId = selected.First().Id;
            // Iterates only the selected load case, so a subject is enabled only if that case
            // allows it; the id passed is the selected one.
            foreach (AmLoadCase loadCase in selected)
            {
                if (AmConditionConstants.IsSubjectEnabled(Settings.ConditionSubject.Point, loadCase))
                {
                    bcPointButton.IsEnabled = true;
                    bcPointButton.CommandParameter = new BcCommandParameter(Settings.ConditionSubject.Point, selectedMathModelId);
                }
                if (AmConditionConstants.IsSubjectEnabled(Settings.ConditionSubject.Curve, loadCase))
                {
                    bcCurveButton.IsEnabled = true;
                    bcCurveButton.CommandParameter = new BcCommandParameter(Settings.ConditionSubject.Curve, selectedMathModelId);
                }
                if (AmConditionConstants.IsSubjectEnabled(Settings.ConditionSubject.Surface, loadCase))
                {
                    bcSurfaceButton.IsEnabled = true;
                    bcSurfaceButton.CommandParameter = new BcCommandParameter(Settings.ConditionSubject.Surface, selectedMathModelId);
                }
                if (AmConditionConstants.IsSubjectEnabled(Settings.ConditionSubject.Solid, loadCase))
                {
                    bcSolidButton.IsEnabled = true;
                    bcSolidButton.CommandParameter = new BcCommandParameter(Settings.ConditionSubject.Solid, selectedMathModelId);
                }
                if (AmConditionConstants.IsSubjectEnabled(Settings.ConditionSubject.Reinforcement, loadCase))
                {
                    bcReinfButton.IsEnabled = true;
                    bcReinfButton.CommandParameter = new BcCommandParameter(Settings.ConditionSubject.Reinforcement, selectedMathModelId);
                }
            }
        }

        #endregion

        /// <summary>
        /// Removes exactly the four handlers the constructor added, after the base class has
        /// disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            AmLoadCase.ColorChanged     -= Item_ColorChanged;
            AmLoadCase.IsVisibleChanged -= Item_IsVisibleChanged;
            BoundaryConditionToGeometryAssignCommand.Instance.StartAssigningChanged     -= instance_StartAssigningChanged;
            BoundaryConditionToGeometryAssignCommand.Instance.FinishAssigningChanged    -= instance_FinishAssigningChanged;
        }
    }
}
