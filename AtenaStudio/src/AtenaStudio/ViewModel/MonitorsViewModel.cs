/*
 * Lists the user monitors of the current analysis as bindable rows for a monitoring window and
 * offers commands that open the add and remove dialogs. The constructor fills the list and
 * subscribes to the current analysis; each MonitorsUpdated event rebuilds the rows through
 * setupValues, and ActiveStepChanged only moves MonitoredStep. Every row is a MonitorPresentation
 * with a title, bracketed units and the last value. Both commands depend on the program mode fixed
 * at construction, and Dispose detaches the handlers.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using AtenaStudio.ObjectModel;
using AtenaStudio.UserInterface;

namespace AtenaStudio.ViewModel
{
    public class MonitorsViewModel : ViewModelBase
    {
        private readonly static String MonitoringPointsWindowTitle = "Monitoring points";
        /// <summary>
        /// Follows the active step through ActiveStepChanged; setupValues does not read it, so
        /// changing it alone leaves the rows as they are.
        /// </summary>
        private AnalysisStep monitoredStep;
        private String windowTitle;
        /// <summary>
        /// Set once in the constructor, so whether adding is allowed never changes during the view
        /// model's life.
        /// </summary>
        private ProgramMode programMode;

        private RelayCommand addMonitorCommand;
        private RelayCommand removeMonitorCommand;

        public ICommand AddMonitorCommand
        {
            get { return addMonitorCommand; }
        }
        public ICommand RemoveMonitorCommand
        {
            get { return removeMonitorCommand; }
        }

        /// <summary>
        /// Created once in the constructor and then only cleared and refilled, so a binding to this
        /// collection keeps working across updates.
        /// </summary>
        public ObservableCollection<MonitorPresentation> MonitorComponents
        {
            get;
            private set;
        }

        public AnalysisStep MonitoredStep
        {
            get { return monitoredStep; }
            set
            {
                // Compares identity, so assigning the same instance again raises nothing, while a
                // different step object always raises MonitoredStep.
                if (ReferenceEquals(monitoredStep, value) == false)
                {
                    monitoredStep = value;
                    OnPropertyChanged("MonitoredStep");
                }
            }
        }

        public String WindowTitle
        {
            get { return windowTitle; }
            set
            {
                if (windowTitle != value)
                {
                    windowTitle = value;
                    OnPropertyChanged("WindowTitle");
                }
            }
        }

        public MonitorsViewModel(ProgramMode programMode)
            : base()
        {
            this.programMode  = programMode;

            addMonitorCommand = new RelayCommand(addMonitorExecute, addMonitorCanExecute);
            removeMonitorCommand = new RelayCommand(removeMonitorExecute, removeMonitorCanExecute);

            // The collection must exist before setupValues runs below, because setupValues clears
            // and fills it.
            MonitorComponents = new ObservableCollection<MonitorPresentation>();

            WindowTitle = MonitoringPointsWindowTitle;

            // With no current analysis, nothing is subscribed, MonitoredStep stays null and the
            // list stays empty; an analysis opened later is not picked up by this instance.
            if (Analysis.Current != null)
            {
                MonitoredStep = Analysis.Current.ActiveStep;

                setupValues();

                Analysis.Current.ActiveStepChanged += new Action<AnalysisStep, AnalysisStep>(Analysis_ActiveStepChanged);
                Analysis.Current.MonitorsUpdated += new Action(Analysis_MonitorsUpdated);
            }
        }

        private void Analysis_ActiveStepChanged(AnalysisStep activatedStep, AnalysisStep deactivatedStep)
        {
            // Only the monitored step follows the active step; the rows are refreshed on
            // MonitorsUpdated, not here.
            MonitoredStep = activatedStep;
        }

        private void Analysis_MonitorsUpdated()
        {
            setupValues();
        }

        private void updateWindowTitle()
        {
            WindowTitle = MonitoringPointsWindowTitle;
        }

        private void addMonitorExecute(Object param)
        {
            // The dialog is modal and its result is ignored; the rows change only when the
            // analysis raises MonitorsUpdated.
            MonitorRequestDialog dialog = new MonitorRequestDialog();
            dialog.ShowDialog();
        }
        private Boolean addMonitorCanExecute(Object param)
        {
            // Adding depends only on the mode, not on how many rows are listed.
            return programMode == ProgramMode.Postprocessor;
        }

        private void removeMonitorExecute(Object param)
        {
            RemoveMonitorsDialog dialog = new RemoveMonitorsDialog();
            dialog.ShowDialog();
        }
        private Boolean removeMonitorCanExecute(Object param)
        {
            // Removing needs result analysis mode and at least one listed row.
            return programMode == ProgramMode.Postprocessor && MonitorComponents.Count > 0;
        }


        protected override void Dispose(Boolean disposing)
        {
            // Handlers are detached from whichever analysis is current at dispose time; if it
            // changed since construction, the original subscriptions stay.
            if (Analysis.Current != null)
            {
                Analysis.Current.ActiveStepChanged -= new Action<AnalysisStep, AnalysisStep>(Analysis_ActiveStepChanged);
                Analysis.Current.MonitorsUpdated -= new Action(Analysis_MonitorsUpdated);
            }

            base.Dispose(disposing);
        }

        private void setupValues()
        {
            // Without a current analysis the method returns before clearing, so any existing rows
            // stay.
            if (Analysis.Current == null)
            {
                return;
            }

            // The list is rebuilt from scratch each time monitors are updated, so rows never
            // duplicate.
            MonitorComponents.Clear();

            // The three time monitors are skipped, so only user monitors are listed.
            foreach (var monitor in Analysis.Current.Monitors.Values)
            {
                if (!ReferenceEquals(monitor, Analysis.Current.TimeMonitorSteps) &&
                    !ReferenceEquals(monitor, Analysis.Current.TimeMonitorIterations) &&
                    !ReferenceEquals(monitor, Analysis.Current.TimeMonitorIterationsInSteps))
                {
                    // A monitor without components still gets one row, showing its name with NaN
                    // as the value and "[-]" as units.
                    if (monitor.Components.Count == 0)
                    {
                        // Passing null units makes the row show "[-]".
                        MonitorPresentation component = new MonitorPresentation(monitor.Name, null);
                        MonitorComponents.Add(component);
                        // The value is set after the row is in the collection; since a new row
                        // starts at 0, setting NaN raises CurrentValue for listeners on that row.
                        component.CurrentValue = Double.NaN;
                    }
                    else
                    {
                        foreach (var component in monitor.Components)
                        {
                            // Each component becomes its own row titled by the component, so a
                            // monitor with three components gives three rows and its own name is
                            // not shown.
                            MonitorPresentation presentation = new MonitorPresentation(component.Title, component.Units);
                            MonitorComponents.Add(presentation);
                            presentation.CurrentValue = component.GetLastValue();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// One display row: Title and CurrentValue can change and notify, while Units is fixed when the
    /// row is created.
    /// </summary>
    public class MonitorPresentation : INotifyPropertyChanged
    {
        private String title;
        private Double currentValue;
        private String units;

        public String Title
        {
            get { return title; }
            set
            {
                // String comparison is by value, so assigning equal text raises nothing.
                if (title != value)
                {
                    title = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Title"));
                    }
                }
            }
        }
        public Double CurrentValue
        {
            get { return currentValue; }
            set
            {
                // For NaN, the inequality is always true, so setting NaN again still raises
                // PropertyChanged.
                if (currentValue!=value)
                {
                    currentValue = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("CurrentValue"));
                    }
                }
            }
        }
        /// <summary>
        /// Has no setter, so the bracketed text built in the constructor is the only value.
        /// </summary>
        public String Units
        {
            get { return units; }
        }

        /// <summary>
        /// Raised only from the Title and CurrentValue setters; the constructor writes fields
        /// directly and raises nothing.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public MonitorPresentation(String title, String units)
        {
            // Writing the field directly skips the Title setter, so no PropertyChanged fires
            // during construction.
            this.title = title;

            // Empty, null or "None" in any casing shows as "[-]"; otherwise units are bracketed,
            // for example "m/s" becomes "[m/s]".
            if (String.IsNullOrEmpty(units) || units.Equals("None", StringComparison.InvariantCultureIgnoreCase))
            {
                this.units = "[-]";
            }
            else
            {
                this.units = "[" + units + "]";
            }
        }
    }
}
