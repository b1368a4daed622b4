/*
 * Presents an AmInternalTemperatureSource condition for editing. It follows the same write-through
 * pattern as the other condition viewmodels: each setter changes the model, records a script in
 * ScriptManager's history, and then notifies the view. The edited values are the source value, its
 * unit, the flag that activates Function1, and Function1 itself. The constructor fills the
 * candidate list for Function1 once and creates the command that opens the function editor for the
 * current function.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using System;
using System.Linq;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// AM internal temperature source viewmodel class
    /// </summary>
    public sealed class AmInternalTemperatureSourceViewModel: AmConditionSubViewModel
    {
        #region Private Fields

        /// <summary>
        /// Backs Function1Command. It is assigned in the constructor after the candidate list has
        /// been built.
        /// </summary>
        private RelayCommand _function1Command = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Inizializes the instance
        /// </summary>
        /// <param name="source">model</param>
        /// <param name="parentViewModel">parentViewModel</param>
        public AmInternalTemperatureSourceViewModel(AmInternalTemperatureSource source, AmConditionsViewModel parentViewModel)
            : base(source, parentViewModel)
        {
            // Runs only during construction. If Function1 is null here, AvailableFunctions1 stays
            // null for the life of this instance.
            SetAvailableFunctions();
            _function1Command = new RelayCommand(Function1Execute);
        }


        #endregion

        #region Model Properties

        /// <summary>
        /// All properties read and write through this cast. The as-cast gives null if Condition is
        /// of another type.
        /// </summary>
        public AmInternalTemperatureSource Model => Condition as AmInternalTemperatureSource;

        #endregion

        #region ViewModel Properties
        
        /// <summary>
        /// Collection of Functions
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        /// <summary>
        /// Gets and sets internal temperature source
        /// </summary>
        public double InternalTemperatureSource
        {
            get
            {
                return Model.InternalTemperatureSource;
            }
            set
            {
                // An exact double comparison, so only a real change produces a script entry and a
                // notification.
                if (Model.InternalTemperatureSource != value)
                {
                    Model.InternalTemperatureSource = value;

                    // The model property name is taken with nameof, so the script names the same
                    // property that was just written.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InternalTemperatureSource), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    RaisePropertyChanged(() => InternalTemperatureSource);
                }
            }
        }


        /// <summary>
        /// Gets and sets internal temperature source unit
        /// </summary>
        public string InternalTemperatureSourceUnit
        {
            get
            {
                return Model.InternalTemperatureSourceUnit;
            }
            set
            {
                if (Model.InternalTemperatureSourceUnit != value)
                {
                    Model.InternalTemperatureSourceUnit = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InternalTemperatureSourceUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // The value is re-announced with its unit so that the displayed number is
                    // re-read next to the new unit.
                    RaisePropertyChanged(() => InternalTemperatureSource);
                    RaisePropertyChanged(() => InternalTemperatureSourceUnit);
                }
            }
        }

        #region TemperatureSequence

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
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script);

                    // Only the flag itself is announced. No other property in this class depends
                    // on it.
                    RaisePropertyChanged(() => ActivateFunction1);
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
                // A null selection is ignored without notice, so the function can be replaced but
                // not removed from here.
                if (Model.Function1 != value && value != null)
                {
                    Model.Function1 = value;

                    // Function changes go through the function-set command with the literal name
                    // "Function1", separate from the scalar edits.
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

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Sets the list of available functions
        /// </summary>
        private void SetAvailableFunctions()
        {
            // The candidates are matched against the current function, so none are computed
            // without one.
            if (Function1 != null)
            {
                // Candidates have a different Id, the same horizontal quantity, a non-negative
                // first horizontal value, and exactly one vertical series of the same quantity as
                // Function1's first vertical series. Indexing [0] requires each of those series to
                // hold at least one entry.
                var items = DataCenter.Instance.AmFunctions
                .Where(f => f.Id != Function1.Id &&
                f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity &&
                f.HorizontalSeries.Values[0] >= 0 &&
                f.VerticalSeries.Count == 1 &&
                f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity).ToList();

                // The current function goes first, so the bound selection is present in the list,
                // and it appears only once.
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
            // Opens the editor for the current function of this condition, passing the fixed
            // values 1 and false. Function1 may be null if the model has none.
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false));
        }
        #endregion
    }
}
