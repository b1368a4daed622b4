/*
 * Exposes a Neumann humidity boundary condition to WPF bindings: a humidity flux with its unit,
 * one function slot with an on/off flag, and a pick list of compatible functions built once at
 * construction. Setters write through to the wrapped AmNeumannHumidity, record a script in the
 * shared history and notify bindings. The command opens the function edit dialog for slot 1.
 */
using System;
using System.Linq;
using System.Windows.Input;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmNeumannHumidityViewModel : AmConditionSubViewModel
    {
        #region Fields

        private RelayCommand _function1Command;

        #endregion

        #region Constructors

        public AmNeumannHumidityViewModel(AmNeumannHumidity humidity, AmConditionsViewModel parentViewModel) : base(humidity, parentViewModel)
        {
            SetAvailableFunctions();

            _function1Command = new RelayCommand(Function1Execute);
        }

        #endregion

        #region Properties

        public AmNeumannHumidity Model
        {
            get { return this.Condition as AmNeumannHumidity; }
        }

        public AmFunction[] AvailableFunctions1 { get; private set; }

        /// <summary>
        /// Skips unchanged values by exact comparison. Otherwise it writes the model before
        /// building the script, so the recorded change and any listener see the new flux.
        /// </summary>
        public double HumidityFlux
        {
            get { return Model.HumidityFlux; }
            set
            {
                if (Model.HumidityFlux != value)
                {
                    Model.HumidityFlux = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "HumidityFlux", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.HumidityFlux);
                }
            }
        }

        public string HumidityFluxUnit
        {
            get { return Model.HumidityFluxUnit; }
            set
            {
                if (Model.HumidityFluxUnit != value)
                {
                    Model.HumidityFluxUnit = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "HumidityFluxUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    // A unit change also re-raises HumidityFlux so a view showing the flux with
                    // its unit re-reads it. The stored number is not converted here.
                    RaisePropertyChanged(() => this.HumidityFlux);
                    RaisePropertyChanged(() => this.HumidityFluxUnit);
                }
            }
        }

        public bool ActivateFunction1
        {
            get { return Model.ActivateFunction1; }
            set
            {
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    // Only this flag is raised, since there is no second or third function slot
                    // here.
                    RaisePropertyChanged(() => ActivateFunction1);
                }
            }
        }

        public AmFunction Function1
        {
            get { return this.Model.Function1; }
            set
            {
                // Null is ignored, so a binding that clears its selection leaves the current
                // function in place and records no script.
                if (this.Model.Function1 != value && value != null)
                {
                    this.Model.Function1 = value;

                    string model_script = Commands.BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.Function1);
                }
            }
        }

        public ICommand Function1Command
        {
            get { return _function1Command; }
        }

        #endregion

        #region Methods

        private void SetAvailableFunctions()
        {
            if (this.Function1 != null)
            {
                // Uses the same filter as the acceleration view model: a different Id, matching
                // horizontal and vertical quantities, a first horizontal value of at least zero,
                // and exactly one vertical series. The current function is then put at index 0. If
                // Function1 is null at construction, the list stays null.
                var functions = DataCenter.Instance.AmFunctions.Where(f => f.Id != this.Function1.Id && f.HorizontalSeries.Quantity == this.Function1.HorizontalSeries.Quantity
                    && f.HorizontalSeries.Values[0] >= 0.0 && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == this.Function1.VerticalSeries[0].Quantity).ToList();
                functions.Insert(0, this.Function1);

                this.AvailableFunctions1 = functions.ToArray();
            }
        }

        private void Function1Execute(object param)
        {
            // Passes slot 1 with the flag set to false, where the acceleration view model passes
            // true.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(this.Function1, this.Model, 1, false));
        }

        #endregion
    }
}
