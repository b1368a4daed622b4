/*
 * Exposes one acceleration boundary condition to WPF bindings: three per-axis acceleration values
 * with units and on/off flags, plus three function slots with on/off flags and pick lists. Each
 * setter ignores a value equal to the current one. Otherwise it writes the value into the wrapped
 * AmAcceleration, adds a script for the change to the shared script history, and raises change
 * notifications. Switching an axis flag also refreshes that axis's value and its Visibility, which
 * collapses the axis when the flag is off. The pick lists are built once in the constructor from
 * the function store, and the three commands open the function edit dialog for their slot.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Scripting;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmAccelerationViewModel : AmConditionSubViewModel
    {
        #region Fields

        /// <summary>
        /// Each command field is created once in the constructor and is exposed only through its
        /// ICommand property. Each command runs the execute method for the matching slot number.
        /// </summary>
        private RelayCommand _function1Command;
        private RelayCommand _function2Command;
        private RelayCommand _function3Command;

        #endregion

        #region Constructors

        /// <summary>
        /// The base constructor runs before this body, so the function slots can be read through
        /// Model when SetAvailableFunctions fills the pick lists. The commands are created
        /// afterwards because they don't depend on the lists.
        /// </summary>
        public AmAccelerationViewModel(AmAcceleration acceleration, AmConditionsViewModel parentViewModel) : base(acceleration, parentViewModel)
        {
            SetAvailableFunctions();

            _function1Command = new RelayCommand(Function1Execute);
            _function2Command = new RelayCommand(Function2Execute);
            _function3Command = new RelayCommand(Function3Execute);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Casts Condition with as, so it yields null when Condition holds another condition type,
        /// and every property below would then throw a NullReferenceException.
        /// </summary>
        public AmAcceleration Model
        {
            get { return this.Condition as AmAcceleration; }
        }

        /// <summary>
        /// Pick list for slot 1: the current function at index 0, followed by compatible functions
        /// from the store. It stays null when the slot was empty at construction, and the Function1
        /// setter doesn't rebuild it.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        public AmFunction[] AvailableFunctions2 { get; private set; }

        public AmFunction[] AvailableFunctions3 { get; private set; }

        /// <summary>
        /// Every setter follows the same order: compare, write to the model, build and record the
        /// script, then notify. Because the model is written first, anything reading it during
        /// notification sees the new value. Raising AccelerationX and its Visibility lets the view
        /// show or hide that axis, and all three flags are raised, not just this one.
        /// </summary>
        public bool ActivateAccelerationX
        {
            get { return Model.ActivateAccelerationX; }
            set
            {
                if (Model.ActivateAccelerationX != value)
                {
                    Model.ActivateAccelerationX = value;

                    // The tuple carries the model, the property name as text and the boxed new
                    // value. Because the name is a string literal, renaming the property doesn't
                    // update it.
                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateAccelerationX", value));
                    // Each effective change adds exactly one script entry; assigning the current
                    // value again adds none.
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.AccelerationX);
                    RaisePropertyChanged(() => this.AccelerationXVisibility);

                    RaisePropertyChanged(() => ActivateAccelerationX);
                    RaisePropertyChanged(() => ActivateAccelerationY);
                    RaisePropertyChanged(() => ActivateAccelerationZ);
                }
            }
        }

        /// <summary>
        /// Same pattern as the X flag, here refreshing the Y value and its Visibility.
        /// </summary>
        public bool ActivateAccelerationY
        {
            get { return Model.ActivateAccelerationY; }
            set
            {
                if (Model.ActivateAccelerationY != value)
                {
                    Model.ActivateAccelerationY = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateAccelerationY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.AccelerationY);
                    RaisePropertyChanged(() => this.AccelerationYVisibility);

                    RaisePropertyChanged(() => ActivateAccelerationX);
                    RaisePropertyChanged(() => ActivateAccelerationY);
                    RaisePropertyChanged(() => ActivateAccelerationZ);
                }
            }
        }

        public bool ActivateAccelerationZ
        {
            get { return Model.ActivateAccelerationZ; }
            set
            {
                if (Model.ActivateAccelerationZ != value)
                {
                    Model.ActivateAccelerationZ = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateAccelerationZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.AccelerationZ);
                    RaisePropertyChanged(() => this.AccelerationZVisibility);

                    RaisePropertyChanged(() => ActivateAccelerationX);
                    RaisePropertyChanged(() => ActivateAccelerationY);
                    RaisePropertyChanged(() => ActivateAccelerationZ);
                }
            }
        }

        /// <summary>
        /// Uses exact double comparison. Setting 1.0 when the model holds 1.0 records nothing, but
        /// NaN never equals itself, so assigning NaN records a script on every set.
        /// </summary>
        public double AccelerationX
        {
            get { return Model.AccelerationX; }
            set
            {
                if (Model.AccelerationX != value)
                {
                    Model.AccelerationX = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AccelerationX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.AccelerationX);
                }
            }
        }

        public double AccelerationY
        {
            get { return Model.AccelerationY; }
            set
            {
                if (Model.AccelerationY != value)
                {
                    Model.AccelerationY = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AccelerationY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.AccelerationY);
                }
            }
        }

        public double AccelerationZ
        {
            get { return Model.AccelerationZ; }
            set
            {
                if (Model.AccelerationZ != value)
                {
                    Model.AccelerationZ = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AccelerationZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.AccelerationZ);
                }
            }
        }

        /// <summary>
        /// A unit change also raises AccelerationX so a view showing the value with its unit
        /// re-reads it. The number stored in the model is not converted here.
        /// </summary>
        public string AccelerationXUnit
        {
            get { return Model.AccelerationXUnit; }
            set
            {
                if (Model.AccelerationXUnit != value)
                {
                    Model.AccelerationXUnit = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AccelerationXUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.AccelerationX);
                    RaisePropertyChanged(() => this.AccelerationXUnit);
                }
            }
        }

        public string AccelerationYUnit
        {
            get { return Model.AccelerationYUnit; }
            set
            {
                if (Model.AccelerationYUnit != value)
                {
                    Model.AccelerationYUnit = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AccelerationYUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.AccelerationY);
                    RaisePropertyChanged(() => this.AccelerationYUnit);
                }
            }
        }

        public string AccelerationZUnit
        {
            get { return Model.AccelerationZUnit; }
            set
            {
                if (Model.AccelerationZUnit != value)
                {
                    Model.AccelerationZUnit = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AccelerationZUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.AccelerationZ);
                    RaisePropertyChanged(() => this.AccelerationZUnit);
                }
            }
        }

        /// <summary>
        /// Function slots are recorded through BoundaryConditionFunctionSetCommand instead of the
        /// generic edit command, with the function itself in the tuple. Unlike the humidity view
        /// model, a null value is accepted and written to the model.
        /// </summary>
        public AmFunction Function1
        {
            get { return this.Model.Function1; }
            set
            {
                if (this.Model.Function1 != value)
                {
                    this.Model.Function1 = value;

                    string model_script = Commands.BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.Function1);
                }
            }
        }

        public AmFunction Function2
        {
            get { return this.Model.Function2; }
            set
            {
                if (this.Model.Function2 != value)
                {
                    this.Model.Function2 = value;

                    string model_script = Commands.BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.Function2);
                }
            }
        }

        public AmFunction Function3
        {
            get { return this.Model.Function3; }
            set
            {
                if (this.Model.Function3 != value)
                {
                    this.Model.Function3 = value;

                    string model_script = Commands.BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, "Function3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.Function3);
                }
            }
        }

        /// <summary>
        /// Changing any function flag notifies all three function flags; no Visibility property
        /// depends on them here.
        /// </summary>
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

                    RaisePropertyChanged(() => this.ActivateFunction1);
                    RaisePropertyChanged(() => this.ActivateFunction2);
                    RaisePropertyChanged(() => this.ActivateFunction3);
                }
            }
        }

        public bool ActivateFunction2
        {
            get { return Model.ActivateFunction2; }
            set
            {
                if (Model.ActivateFunction2 != value)
                {
                    Model.ActivateFunction2 = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.ActivateFunction1);
                    RaisePropertyChanged(() => this.ActivateFunction2);
                    RaisePropertyChanged(() => this.ActivateFunction3);
                }
            }
        }

        public bool ActivateFunction3
        {
            get { return Model.ActivateFunction3; }
            set
            {
                if (Model.ActivateFunction3 != value)
                {
                    Model.ActivateFunction3 = value;

                    string model_script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateFunction3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(model_script);

                    RaisePropertyChanged(() => this.ActivateFunction1);
                    RaisePropertyChanged(() => this.ActivateFunction2);
                    RaisePropertyChanged(() => this.ActivateFunction3);
                }
            }
        }

        /// <summary>
        /// Uses Collapsed rather than Hidden, so a disabled axis takes up no layout space.
        /// </summary>
        public Visibility AccelerationXVisibility
        {
            get { return ActivateAccelerationX ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility AccelerationYVisibility
        {
            get { return ActivateAccelerationY ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility AccelerationZVisibility
        {
            get { return ActivateAccelerationZ ? Visibility.Visible : Visibility.Collapsed; }
        }

        public ICommand Function1Command
        {
            get { return _function1Command; }
        }

        public ICommand Function2Command
        {
            get { return _function2Command; }
        }

        public ICommand Function3Command
        {
            get { return _function3Command; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds each pick list by filtering DataCenter.Instance.AmFunctions against the slot's
        /// current function. Example: slot 1 holds A. B shares A's horizontal and vertical
        /// quantities, starts its horizontal series at 0 and has one vertical series. C has two
        /// vertical series. The resulting list is [A, B].
        /// </summary>
        private void SetAvailableFunctions()
        {
            if (this.Function1 != null)
            {
                // A function is kept if it has a different Id, the same horizontal quantity, a
                // first horizontal value of zero or more, exactly one vertical series, and the
                // same vertical quantity as the current function. The Count == 1 test
                // short-circuits before VerticalSeries[0], so that index stays in range. Values[0]
                // needs every stored function to have at least one horizontal value, and the
                // current function needs at least one vertical series.
                var functions1 = DataCenter.Instance.AmFunctions.Where(f => f.Id != this.Function1.Id && f.HorizontalSeries.Quantity == this.Function1.HorizontalSeries.Quantity
                    && f.HorizontalSeries.Values[0] >= 0.0 && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == this.Function1.VerticalSeries[0].Quantity).ToList();
                // The current function goes first, and since the filter excluded its Id it appears
                // only once.
                functions1.Insert(0, this.Function1);

                this.AvailableFunctions1 = functions1.ToArray();
            }

            if (this.Function2 != null)
            {
                var functions2 = DataCenter.Instance.AmFunctions.Where(f => f.Id != this.Function2.Id && f.HorizontalSeries.Quantity == this.Function2.HorizontalSeries.Quantity
                    && f.HorizontalSeries.Values[0] >= 0.0 && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == this.Function2.VerticalSeries[0].Quantity).ToList();
                functions2.Insert(0, this.Function2);

                this.AvailableFunctions2 = functions2.ToArray();
            }

            // Slots are handled independently; a null slot leaves its list as it was, which is
            // null at construction.
            if (this.Function3 != null)
            {
                var functions3 = DataCenter.Instance.AmFunctions.Where(f => f.Id != this.Function3.Id && f.HorizontalSeries.Quantity == this.Function3.HorizontalSeries.Quantity
                    && f.HorizontalSeries.Values[0] >= 0.0 && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == this.Function3.VerticalSeries[0].Quantity).ToList();
                functions3.Insert(0, this.Function3);

                this.AvailableFunctions3 = functions3.ToArray();
            }
        }

        /// <summary>
        /// Hands the edit dialog command a tuple of the slot's current function, the condition, the
        /// slot number, and a flag that is true here but false in the humidity view model. The
        /// param from the command binding is not used.
        /// </summary>
        private void Function1Execute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(this.Function1, this.Model, 1, true));
        }

        private void Function2Execute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(this.Function2, this.Model, 2, true));
        }

        private void Function3Execute(object param)
        {
            FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(this.Function3, this.Model, 3, true));
        }

        #endregion
    }
}
