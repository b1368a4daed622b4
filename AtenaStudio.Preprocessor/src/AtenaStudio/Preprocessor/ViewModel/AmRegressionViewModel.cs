/*
 * Wraps an AmRegression model object so its fields can be edited and validated. Each setter writes
 * to the model only when the new value differs, turns the edit into a script in the shared script
 * history, then raises a change notification. That notification reaches this object's own
 * PropertyChanged handler, which validates the changed property while ActiveState.ValidatedObject
 * points at the regression. Validation rules and labels are taken from the regression rather than
 * defined here.
 */
using System;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Commands;
using System.ComponentModel;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.Scripting;
namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmRegressionViewModel : ValidatedObject
    {
        /// <summary>
        /// The handler is subscribed before SetRules and SetLabels, so rules and labels come from
        /// the regression passed in here.
        /// </summary>
        public AmRegressionViewModel(AmTaskViewModel task, AmRegression regression)
        {
            TaskVM = task;
            Regression = regression;
            
            PropertyChanged += AmRegressionViewModel_PropertyChanged;

            SetRules();
            SetLabels();
            
        }
        public AmTaskViewModel TaskVM { get; private set; }
        public AmRegression Regression { get; private set; }

        public int Id { get { return Regression.Id; } }
        public int TaskId { get { return TaskVM.Id; } }

        public bool IsActive
        {
            get { return Regression.IsActive; }
            set
            {
                // Assigning the current value records no script and raises no notification.
                if (Regression.IsActive != value)
                {
                    Regression.IsActive = value;
                    // Unlike the numeric setters, this script tuple also carries the regression Id
                    // between the model and the property name.
                    string script = Commands.RegressionEditCommand.Instance.ToScript(new Tuple<AmRegression, int, string, object>(Regression, Id, "IsActive", value));
                    // The edit is added to the history before RaisePropertyChanged, so the
                    // validating handler runs after the script is recorded.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }

        public double AngularVelocity
        {
            get { return Regression.AngularVelocity; }
            set
            {
                // Plain double comparison: for example, 0.5 then 0.5 again is skipped, but NaN
                // never equals itself, so assigning NaN always records a script.
                if (Regression.AngularVelocity != value)
                {
                    Regression.AngularVelocity = value;
                    string script = Commands.RegressionEditCommand.Instance.ToScript(new Tuple<AmRegression, string, object>(Regression, "AngularVelocity", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged("AngularVelocity", verify: true);
                }
            }
        }
        public double Damping
        {
            get { return Regression.Damping; }
            set
            {
                if (Regression.Damping != value)
                {
                    Regression.Damping = value;
                    string script = Commands.RegressionEditCommand.Instance.ToScript(new Tuple<AmRegression, string, object>(Regression, "Damping", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged("Damping", verify: true);
                }
            }
        }
        public double Weight
        {
            get { return Regression.Weight; }
            set
            {
                if (Regression.Weight != value)
                {
                    Regression.Weight = value;
                    string script = Commands.RegressionEditCommand.Instance.ToScript(new Tuple<AmRegression, string, object>(Regression, "Weight", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true, removeEmptyEntries: true);

                    RaisePropertyChanged("Weight", verify: true);
                }
            }
        }

        /// <summary>
        /// Display labels for validation come from the regression.
        /// </summary>
        protected override void SetLabels()
        {
            this._propertyLabels = Regression.PropertyLabels;
        }

        /// <summary>
        /// Rules come from the regression.
        /// </summary>
        protected override void SetRules()
        {
            this._rules = Regression.Rules;
        }

        public override bool ValidateAll()
        {
            // The regression is set as the validated object only for the duration of the base
            // validation, then cleared.
            ActiveState.ValidatedObject = Regression;

            var valid = base.ValidateAll();
            
            ActiveState.ValidatedObject = null;
            return valid;
        }

        private void AmRegressionViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications about HasErrors are skipped, so they are not validated as if they were
            // an edited property.
            if (e.PropertyName == "HasErrors")
                return;

            ActiveState.ValidatedObject = Regression;
            // Validate receives only the property name and a null value.
            Validate(e.PropertyName, (object)null);
            ActiveState.ValidatedObject = null;
        }
    }
}
