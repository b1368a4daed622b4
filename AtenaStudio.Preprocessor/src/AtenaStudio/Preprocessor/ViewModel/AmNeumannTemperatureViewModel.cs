/*
 * Exposes an AmNeumannTemperature condition to the UI: a flux value, its unit, a switch for an
 * attached function, and the function itself. Setters write the model only on a real change,
 * record the edit as a script in the shared ScriptManager history, then notify bindings. The
 * function setter builds its script with BoundaryConditionFunctionSetCommand instead of the
 * generic edit command. The constructor builds the list of selectable functions from DataCenter
 * once, and Function1Command opens the function edit dialog for the current function.
 */
using System.Windows.Input;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.Scripting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// The ViewModel handling the temperature flux boundary condition.
    /// </summary>
    public sealed class AmNeumannTemperatureViewModel : AmConditionSubViewModel
    {
        #region Constructor
        public AmNeumannTemperatureViewModel(AmNeumannTemperature temperature, AmConditionsViewModel parentViewModel) : base(temperature, parentViewModel)
        {
            // The list is built only here, so functions added to DataCenter later are missing
            // until a new view model is created.
            SetAvailableFunctions();

            _function1Command = new RelayCommand(Function1Execute);
        }
        #endregion

        #region Properties

        public AmNeumannTemperature Model => Condition as AmNeumannTemperature;

        /// <summary>
        /// Stays null when the condition had no function at construction; otherwise the current
        /// function is its first entry.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        public double TemperatureFlux
        {
            get { return Model.TemperatureFlux; }
            set
            {
                // Exact double comparison, as in the other condition view models.
                if (Model.TemperatureFlux != value)
                {
                    Model.TemperatureFlux = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TemperatureFlux", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);

                    RaisePropertyChanged(() => TemperatureFlux);
                }
            }
        }

        public string TemperatureFluxUnit
        {
            get { return Model.TemperatureFluxUnit; }
            set
            {
                if (Model.TemperatureFluxUnit != value)
                {
                    Model.TemperatureFluxUnit = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "TemperatureFluxUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);

                    // The flux value is raised too so bound views re-read it; the number is not
                    // converted on a unit change.
                    RaisePropertyChanged(() => TemperatureFlux);
                    RaisePropertyChanged(() => TemperatureFluxUnit);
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
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);

                    RaisePropertyChanged(() => ActivateFunction1);
                }
            }
        }

        public AmFunction Function1
        {
            get { return Model.Function1; }
            set
            {
                // A null selection is ignored, so this setter can replace the function but never
                // clear it.
                if (Model.Function1 != value && value != null)
                {
                    Model.Function1 = value;
                    // Functions use their own command, and the tuple's value is typed as
                    // AmFunction rather than object.
                    string script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                    RaisePropertyChanged(() => Function1);
                }
            }
        }
        #endregion

        #region Command

        /// <summary>
        /// Created once in the constructor and exposed below as ICommand.
        /// </summary>
        private RelayCommand _function1Command;
        public ICommand Function1Command => _function1Command;
        
        private void SetAvailableFunctions()
        {
           // Without a current function there is nothing to match against, so no list is built.
           if (Function1 != null)
            {
                // Keeps functions other than the current one whose horizontal quantity matches,
                // whose first horizontal value is not negative, and which have exactly one
                // vertical series of the same quantity as the current function's first series. For
                // example, a candidate whose first horizontal value is 0 qualifies, while one
                // starting at -1 or having two vertical series does not. Values[0] is read, so
                // each candidate is expected to hold at least one horizontal value.
                List<AmFunction> functions1 = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function1.Id && f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity && f.HorizontalSeries.Values[0] >= 0 && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity).ToList();
                // The current function was excluded by Id above, so inserting it here places it
                // exactly once, at the top.
                functions1.Insert(0, Function1);
                AvailableFunctions1 = functions1.ToArray();
            }
        }

        private void Function1Execute(object param)
        {
            // Hands the current function and this condition, with the literal 1 and false, to the
            // shared dialog command as one tuple; Function1 is not checked before the call.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
        }
        #endregion
    }
}
