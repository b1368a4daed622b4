/*
 * Presents an AmPrestressing condition for editing. It exposes two localized enum lists, for the
 * prestressing direction and the stress-strain direction, built once in the constructor, along
 * with the prestressing value and its unit, the flag that activates Function1, and Function1
 * itself. Each setter writes into the model, records a script in ScriptManager's shared history,
 * and then raises notifications. Turning the activation flag on or off also refreshes the
 * prestressing value and its visibility, since PrestressingVisibility is computed from that flag.
 * The Function1 candidate list and the editor command are both prepared once at construction.
 */
using AtenaStudio.Localization;
using AtenaStudio.ObjectModel;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// AM prestressing viewmodel class
    /// </summary>
    public sealed class AmPrestressingViewModel: AmConditionSubViewModel
    {
        #region Private Fields

        /// <summary>
        /// Function1Command
        /// </summary>
        private RelayCommand _function1Command;
        #endregion

        #region Constructors

        /// <summary>
        /// Inizializes the instance
        /// </summary>
        /// <param name="prestressing">model</param>
        /// <param name="parentViewModel">parentViewModel</param>
        public AmPrestressingViewModel(AmPrestressing prestressing, AmConditionsViewModel parentViewModel)
            : base(prestressing, parentViewModel)
        {
            // Localized items for every PrestressingDirection value, used as the choices for
            // SelectedPrestressingDirection.
            AvailablePrestressingDirection = typeof(PrestressingDirection).GetLocalized().ToList();
            // Localized items for every StressStrainDirection value. Like the list above, it is
            // built once and not refreshed.
            AvailableStressStrainDirection = typeof(StressStrainDirection).GetLocalized().ToList();
            // Builds the candidate list only once. A function assigned after construction does not
            // rebuild AvailableFunctions1.
            SetAvailableFunctions();
            _function1Command = new RelayCommand(Function1Execute);
        }


        #endregion

        #region Model Properties

        /// <summary>
        /// Every property below relies on Condition being an AmPrestressing. The as-cast returns
        /// null otherwise.
        /// </summary>
        public AmPrestressing Model => Condition as AmPrestressing;

        #endregion

        #region ViewModel Properties

        /// <summary>
        /// List of available Prestressing directions
        /// </summary>
        public List<LocalizedEnumItem> AvailablePrestressingDirection { get; private set; }

        
        /// <summary>
        /// Selected prestressing direction
        /// </summary>
        public PrestressingDirection SelectedPrestressingDirection
        {
            get
            {
                return Model.PrestressingDirection;
            }
            set
            {
                // Enum values compare by value, so choosing the current direction again records
                // nothing.
                if (Model.PrestressingDirection != value)
                {
                    Model.PrestressingDirection = value;

                    // The script stores the condition, the model property name and the new enum
                    // value.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.PrestressingDirection), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => SelectedPrestressingDirection);
                }
            }
        }

        /// <summary>
        /// Gets and sets Prestressing
        /// </summary>
        public double Prestressing
        {
            get
            {
                return Model.Prestressing;
            }
            set
            {
                // An exact double comparison decides whether an edit is recorded.
                if (Model.Prestressing != value)
                {
                    Model.Prestressing = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.Prestressing), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Prestressing);
                }
            }
        }



        /// <summary>
        /// Gets and sets Prestressing Unit
        /// </summary>
        public string PrestressingUnit
        {
            get
            {
                return Model.PrestressingUnit;
            }
            set
            {
                if (Model.PrestressingUnit != value)
                {
                    Model.PrestressingUnit = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.PrestressingUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Prestressing is re-announced with its unit so the displayed number is
                    // re-read in the new unit.
                    RaisePropertyChanged(() => Prestressing);
                    RaisePropertyChanged(() => PrestressingUnit);
                }
            }
        }

        /// <summary>
        /// List of available stress-strain directions
        /// </summary>
        public List<LocalizedEnumItem> AvailableStressStrainDirection { get; private set; }

        /// <summary>
        /// Selected stress-strain direction
        /// </summary>
        public StressStrainDirection SelectedStressStrainDirection
        {
            get
            {
                return Model.StressStrainDirection;
            }
            set
            {
                // Same guard, model write, script entry and notification pattern as
                // SelectedPrestressingDirection.
                if (Model.StressStrainDirection != value)
                {
                    Model.StressStrainDirection = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.StressStrainDirection), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => SelectedStressStrainDirection);
                }
            }
        }
        /// <summary>
        /// Collection of Functions
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }


        /// <summary>
        /// Activate function 1
        /// </summary>
        public bool ActivateFunction1
        {
            get
            {
                return Model.ActivateFunction1;
            }
            set
            {
                // A repeated value changes nothing and adds no script entry.
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => ActivateFunction1);
                    // Prestressing is re-announced and PrestressingVisibility is refreshed,
                    // because that visibility is computed from this flag.
                    RaisePropertyChanged(() => Prestressing);
                    RaisePropertyChanged(() => PrestressingVisibility);
                }
            }
        }

        /// <summary>
        /// Function1
        /// </summary>
        public AmFunction Function1
        {
            get
            {
                return Model.Function1;
            }
            set
            {
                // A null selection is ignored without notice, so Function1 can be replaced but not
                // cleared through this property.
                if (Model.Function1 != value && value != null)
                {
                    Model.Function1 = value;

                    // Function changes are recorded with the function-set command under the
                    // literal name "Function1", not with the generic edit command.
                    var script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => Function1);
                }
            }
        }

        /// <summary>
        /// Function1Command
        /// </summary>
        public ICommand Function1Command
        {
            get
            {
                return _function1Command;
            }
        }

        /// <summary>
        /// Gets the visibility of Prestressing label
        /// </summary>
        public Visibility PrestressingVisibility
        {
            get
            {
                // Reads the flag directly from the model: Collapsed when it is off and Visible
                // when it is on, so the label follows ActivateFunction1.
                if (!Model.ActivateFunction1)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }
        
        #endregion

        #region Private methods

        /// <summary>
        /// Sets the list of available functions
        /// </summary>
        private void SetAvailableFunctions()
        {
            // The candidate filter needs the current function's quantities, so nothing is built
            // without one.
            if (Function1 != null)
            {
                // The filter keeps functions with a different Id, the same horizontal quantity, a
                // first horizontal value of at least 0, and exactly one vertical series whose
                // quantity matches Function1's first. The [0] indexes require those series to be
                // non-empty.
                var items = DataCenter.Instance.AmFunctions
                .Where(f => f.Id != Function1.Id &&
                f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity &&
                f.HorizontalSeries.Values[0] >= 0 &&
                f.VerticalSeries.Count == 1 &&
                f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity).ToList();

                // The current function is put at index 0, so the selection always appears in the
                // list, once.
                items.Insert(0, Function1);
                AvailableFunctions1 = items.ToArray();
            }
        }
        
        /// <summary>
        /// Execution method for function edit command.
        /// </summary>
        /// <param name="param">user defined parameter</param>
        private void Function1Execute(object param)
        {
            // Hands the current function and this condition, with the fixed values 1 and false, to
            // the shared function-edit dialog command.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
        }
        #endregion
    }
}
