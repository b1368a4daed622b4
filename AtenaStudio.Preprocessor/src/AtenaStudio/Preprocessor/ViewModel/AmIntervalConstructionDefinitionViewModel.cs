/*
 * Binds one AmIntervalConstructionDefinition of an interval to the UI. Each setter writes the
 * model, records the edit as a script line through IntervalConstructionDefinitionEditCommand into
 * the ScriptManager history, and raises change notifications. Its own PropertyChanged handler then
 * validates the changed property against the model's rules, with the model published on
 * ActiveState during the check. In locked mode the start time read back is the stored value minus
 * the durations of the intervals between the owning interval and the current one.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmIntervalConstructionDefinitionViewModel: ValidatedObject
    {

        #region Constructors

        /// <summary>
        /// Creates a fresh definition for the interval with the first registered construction
        /// process, or null when DataCenter holds none, and IsLocked stays false. The handler is
        /// attached last, so nothing raised during setup is validated.
        /// </summary>
        public AmIntervalConstructionDefinitionViewModel(AmIntervalViewModel parentIntervalVM)
        {
            IntervalVM = parentIntervalVM;
            AvailableBaseConstructionProcesses = DataCenter.Instance.AmConstructionProcesses.ToList();
            ConstructionDefinition = new AmIntervalConstructionDefinition(parentIntervalVM.Interval, 
                                     AvailableBaseConstructionProcesses.FirstOrDefault());
            SetRules();
            SetLabels();

            PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Wraps an existing definition. isLocked switches RelativeStartTime to the shifted reading
        /// computed in its getter.
        /// </summary>
        public AmIntervalConstructionDefinitionViewModel(AmIntervalViewModel parentIntervalVM, AmIntervalConstructionDefinition cp, bool isLocked)
        {
            IntervalVM = parentIntervalVM;
            ConstructionDefinition = cp;
            IsLocked = isLocked;
            AvailableBaseConstructionProcesses = DataCenter.Instance.AmConstructionProcesses.ToList();
            SetRules();
            SetLabels();

            PropertyChanged += OnPropertyChanged;
        }

        #endregion

        #region Properties

        public AmIntervalViewModel IntervalVM { get; private set; }
        public AmIntervalConstructionDefinition ConstructionDefinition { get; private set; }

        public bool ActivateRow
        {
            get { return ConstructionDefinition.ActivateRow; }
            set
            {
                if (ConstructionDefinition.ActivateRow != value)
                {
                    ConstructionDefinition.ActivateRow = value;
                    // Records the edit as the property name and its new value. Here the bool
                    // itself is stored.
                    string script = IntervalConstructionDefinitionEditCommand.Instance.ToScript(
                             new Tuple<AmIntervalConstructionDefinition, string, object>(
                                 ConstructionDefinition, "ActivateRow", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // BaseConstructionProcess is re-announced too, so its binding re-reads after
                    // the row is toggled.
                    RaisePropertyChanged(() => BaseConstructionProcess);
                    RaisePropertyChanged(() => ActivateRow);
                }
            }
        }

        public List<AmConstructionProcess> AvailableBaseConstructionProcesses { get; private set; }

        public AmConstructionProcess BaseConstructionProcess
        {
            get { return ConstructionDefinition.BaseConstructionProcess; }
            set
            {
                // A null selection is ignored, so the model keeps its last process. The script
                // stores the process Name rather than the object.
                if ((ConstructionDefinition.BaseConstructionProcess != value) && (value != null))
                {
                    ConstructionDefinition.BaseConstructionProcess = value;
                    string script = IntervalConstructionDefinitionEditCommand.Instance.ToScript(
                             new Tuple<AmIntervalConstructionDefinition, string, object>(
                                 ConstructionDefinition, "BaseConstructionProcess", value.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => BaseConstructionProcess);
                }
            }
        }

        public double RelativeStartTime
        {
            get 
            {
                if (!IsLocked)
                    return ConstructionDefinition.RelativeStartTime; 
                
                AmTask task = IntervalVM.Interval.Task;
                AmInterval parentInterval = null;
                int idxPlus = 0;
                int idxInterval = IntervalVM.Interval.Task.Intervals.IndexOf(IntervalVM.Interval);
                // Finds the first interval of the task that has ConstructionDefinition set and
                // holds this definition, leaving idxPlus at its index. If there is no such
                // interval, the getter returns 0.
                foreach (AmInterval interval in task.Intervals)
                {
                    if (interval.ConstructionDefinition && 
                        interval.ConstructionDefinitions.Contains(ConstructionDefinition))
                    {
                        parentInterval = interval;
                        break;
                    }
                    idxPlus++;
                }
                if (parentInterval == null)
                    return 0;

                //  сумма всех длительностей предыдущих интервалов
                double sumPrev = 0;

                // Sums the durations from the owning interval up to, but not including, the
                // current one. Example: durations 10, 20, 30 with the owner at index 0 and the
                // current interval at index 2 give 30, so a stored 45 reads as 15. When the
                // current interval is the owner or an earlier one, the loop adds nothing and the
                // stored value is returned.
                for (int i = idxPlus; i < idxInterval; i++)
                    sumPrev += task.Intervals[i].Duration;

                return - sumPrev + ConstructionDefinition.RelativeStartTime;
            }
            set
            {
                if (ConstructionDefinition.RelativeStartTime != value)
                {
                    ConstructionDefinition.RelativeStartTime = value;
                    string script = IntervalConstructionDefinitionEditCommand.Instance.ToScript(
                             new Tuple<AmIntervalConstructionDefinition, string, object>(
                                 ConstructionDefinition, "RelativeStartTime", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // AbsoluteStartTime is re-announced so its read-only binding fetches the
                    // model's value again after the change.
                    RaisePropertyChanged(() => AbsoluteStartTime);
                    RaisePropertyChanged(() => RelativeStartTime);
                }
            }
        }

        public double AbsoluteStartTime
        {
            get { return ConstructionDefinition.AbsoluteStartTime; }
        }

        public bool IsLocked { get; private set; }

        #endregion

        #region Methods

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Skips the HasErrors notification so that reporting errors does not start another
            // validation. Every other property name is validated.
            if (e.PropertyName == "HasErrors")
                return;
            Validate(e.PropertyName);
        }

        /// <summary>
        /// Publishes the model on ActiveState.ValidatedObject for the duration of the base
        /// validation and clears it afterwards. This lets the rules see the definition itself
        /// rather than this view model.
        /// </summary>
        public override bool Validate(string propertyName, object propertyValue = null)
        {
            ActiveState.ValidatedObject = ConstructionDefinition;
            var res = base.Validate(propertyName, propertyValue);
            ActiveState.ValidatedObject = null;
            return res;
        }

        /// <summary>
        /// Rules and labels are taken from the model, so validation follows the definition's own
        /// rules.
        /// </summary>
        protected override void SetRules()
        {
            _rules = ConstructionDefinition.Rules;
        }

        protected override void SetLabels()
        {
            _propertyLabels = ConstructionDefinition.PropertyLabels;
        }

        #endregion

    }
}
