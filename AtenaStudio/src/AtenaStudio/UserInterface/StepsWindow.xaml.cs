/*
 * Lists analysis steps in a list view whose columns are rebuilt on every data context change, with
 * a fourth column only in parametric-calculation mode. Each context change also hooks the current
 * analysis's step events, so the list scrolls to a newly begun or newly active step. ClearContent
 * disposes the old view model, installs an empty one and unhooks those events, and double-clicking
 * a row makes that step active when the view model allows step selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AtenaStudio.ObjectModel;
using AtenaStudio.ViewModel;
using AvalonDock;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for StepsWindow.xaml
    /// </summary>
    public partial class StepsWindow : DockableContent, IToolWindow
    {
        public StepsWindow()
        {
            InitializeComponent();

            // setting datacontext to null workaround
            DataContextChanged += StepsWindow_DataContextChanged;
            DataContext = new StepsViewModel(null);
        }

        void StepsWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StepsViewModel vm = DataContext as StepsViewModel;
            contextMenu.DataContext = vm;

            GridView view = new GridView();
            view.Columns.Add(new GridViewColumn
            {
                Header = "Number",
                CellTemplate = Resources["StepNumberTemplate"] as DataTemplate
            });
            view.Columns.Add(new GridViewColumn
            {
                Header = "State",
                CellTemplate = Resources["StateTemplate"] as DataTemplate,
                Width = 130
            });
            view.Columns.Add(new GridViewColumn
            {
                Header = "Iterations",
                CellTemplate = Resources["IterationsTemplate"] as DataTemplate
            });
            // The Keep in Memory column is added only in parametric-calculation mode, and only
            // when the context is a StepsViewModel.
            if (vm != null && vm.ProgramMode == ProgramMode.ParametricCalculation)
            {
                view.Columns.Add(new GridViewColumn
                {
                    Header = "Keep in Memory",
                    CellTemplate = Resources["InMemoryTemplate"] as DataTemplate
                });
            }
            this.listView.View = view;

            // The handlers are attached to whichever analysis is current when the context changes.
            if (Analysis.Current != null)
            {
                Analysis.Current.BeginStep += analysis_BeginStep;
                Analysis.Current.ActiveStepChanged += analysis_ActiveStepChanged;
            }
        }

        void analysis_BeginStep()
        {
            if (Analysis.Current != null)
            {
                this.listView.ScrollIntoView(Analysis.Current.LastStep);
            }
        }

        void analysis_ActiveStepChanged(AnalysisStep activeStep, AnalysisStep previous)
        {
            this.listView.ScrollIntoView(activeStep);
        }

        private void OnListViewItemPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the right-button press handled stops it from being routed any further
            // through the list item.
            e.Handled = true;
        }

        private void OnListViewItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            StepsViewModel vm = DataContext as StepsViewModel;
            // A double-click changes the active step only when the view model enables step
            // selection and the row holds an AnalysisStep.
            if (vm != null && vm.IsEnabledStepSelection)
            {
                ListViewItem item = sender as ListViewItem;
                if (item != null)
                {
                    AnalysisStep step = item.DataContext as AnalysisStep;
                    if (step != null && Analysis.Current != null)
                    {
                        Analysis.Current.ActiveStep = step;
                    }
                }
            }
        }

        #region IToolWindow interface

        /// <summary>
        /// Clears content of tool window.
        /// </summary>
        public void ClearContent()
        {
            // The old view model is disposed before it is replaced, if it implements IDisposable.
            IDisposable disposableDataContext = DataContext as IDisposable;
            if (disposableDataContext != null)
            {
                disposableDataContext.Dispose();
            }
            DataContext = new StepsViewModel(null);

            // The handlers are detached from the analysis that is current now, which is only the
            // one they were attached to if it has not changed.
            if (Analysis.Current != null)
            {
                Analysis.Current.BeginStep -= analysis_BeginStep;
                Analysis.Current.ActiveStepChanged -= analysis_ActiveStepChanged;
            }
        }

        #endregion
    }
}
