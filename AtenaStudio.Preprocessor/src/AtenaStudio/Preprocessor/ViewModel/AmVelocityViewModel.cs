/*
 * Binds an AmVelocity boundary condition to the editor. It exposes per-axis activation flags,
 * component values and units, and three modulating functions with their activation flags. Each
 * setter writes the model only when the value changes, records a matching script line in the
 * shared ScriptManager history, and raises change notifications for the property and for anything
 * derived from it. On construction, three candidate-function arrays are built from DataCenter's
 * function list, filtered to be compatible with the functions currently assigned. Three commands
 * are also created, each opening the function edit dialog for its slot number, 1 to 3.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Every member reads through Model, which is the base Condition cast with "as". The condition
    /// handed to the base constructor must therefore be an AmVelocity, or each access fails with a
    /// NullReferenceException.
    /// </summary>
    public sealed class AmVelocityViewModel : AmConditionSubViewModel
    {
        #region Fields

        /// <summary>
        /// Created once in the constructor and exposed read-only as ICommand, so views always bind
        /// to the same command instances.
        /// </summary>
        private RelayCommand _function1Command;
        private RelayCommand _function2Command;
        private RelayCommand _function3Command;

        #endregion Fields

        #region Constructors & destructor

        /// <summary>
        /// Initializes a new instance of <see cref="AmVelocityViewModel"/>.
        /// </summary>
        /// <param name="velocity"></param>
        /// <param name="parentViewModel"></param>
        public AmVelocityViewModel(AmVelocity velocity, AmConditionsViewModel parentViewModel)
            : base(velocity, parentViewModel)
        {
            // Reads Function1..3 through Model, so it relies on the base constructor having stored
            // the condition first. It runs only here, so the candidate arrays keep the filter from
            // construction time even if a function is later replaced. A slot whose function is
            // null leaves its array null.
            SetAvailableFunctions();
            _function1Command = new RelayCommand(Function1Execute);
            _function2Command = new RelayCommand(Function2Execute);
            _function3Command = new RelayCommand(Function3Execute);
        }
        #endregion Constructors & destructor

        #region Properties

        /// <summary>
        /// Gets the model associated with this view model.
        /// </summary>
        public AmVelocity Model => Condition as AmVelocity;

        /// <summary>
        /// Gets the available <see cref="AmFunction" />s for function 1.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        /// <summary>
        /// Gets the available <see cref="AmFunction" />s for function 2.
        /// </summary>
        public AmFunction[] AvailableFunctions2 { get; private set; }

        /// <summary>
        /// Gets the available <see cref="AmFunction" />s for function 3.
        /// </summary>
        public AmFunction[] AvailableFunctions3 { get; private set; }

        /// <summary>
        /// Gets or sets whether velocity X is activated
        /// </summary>
        public bool ActivateVelocityX
        {
            get
            {
                return Model.ActivateVelocityX;
            }
            set
            {
                // The equality guard stops a binding that writes back the current value from
                // adding duplicate script entries or firing needless notifications.
                if (Model.ActivateVelocityX != value)
                {
                    // The model is updated before the script is recorded. The history therefore
                    // only gains an entry after the change has really been applied.
                    Model.ActivateVelocityX = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateVelocityX), value));
                    // Every setter in this class records through the same ScriptHistory singleton
                    // with the same arguments. The history is therefore one sequence shared by all
                    // condition editors, not a per-view-model list.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // VelocityXVisibility is computed from the flag, so it must be raised here or
                    // the X input would keep its old visibility. VelocityX is raised so its bound
                    // field refreshes when it reappears.
                    RaisePropertyChanged(() => VelocityX);
                    RaisePropertyChanged(() => VelocityXVisibility);

                    // All three axis flags are raised, not just the changed one, so bindings on
                    // the other axes re-read their state too. The Y and Z setters follow the same
                    // pattern.
                    RaisePropertyChanged(() => ActivateVelocityX);
                    RaisePropertyChanged(() => ActivateVelocityY);
                    RaisePropertyChanged(() => ActivateVelocityZ);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether velocity Y is activated
        /// </summary>
        public bool ActivateVelocityY
        {
            get
            {
                return Model.ActivateVelocityY;
            }
            set
            {
                if (Model.ActivateVelocityY != value)
                {
                    Model.ActivateVelocityY = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateVelocityY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Same dependency as for X: the Y value and its visibility depend on this
                    // flag.
                    RaisePropertyChanged(() => VelocityY);
                    RaisePropertyChanged(() => VelocityYVisibility);

                    RaisePropertyChanged(() => ActivateVelocityX);
                    RaisePropertyChanged(() => ActivateVelocityY);
                    RaisePropertyChanged(() => ActivateVelocityZ);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether velocity Z is activated
        /// </summary>
        public bool ActivateVelocityZ
        {
            get
            {
                return Model.ActivateVelocityZ;
            }
            set
            {
                if (Model.ActivateVelocityZ != value)
                {
                    Model.ActivateVelocityZ = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateVelocityZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Same dependency as for X: the Z value and its visibility depend on this
                    // flag.
                    RaisePropertyChanged(() => VelocityZ);
                    RaisePropertyChanged(() => VelocityZVisibility);

                    RaisePropertyChanged(() => ActivateVelocityX);
                    RaisePropertyChanged(() => ActivateVelocityY);
                    RaisePropertyChanged(() => ActivateVelocityZ);
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity X
        /// </summary>
        public double VelocityX
        {
            get
            {
                return Model.VelocityX;
            }
            set
            {
                // Doubles are compared with !=, so 1.0 replacing 1.0 is ignored. NaN never equals
                // itself, though, so assigning NaN again still counts as a change and adds another
                // script entry.
                if (Model.VelocityX != value)
                {
                    Model.VelocityX = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.VelocityX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Only the value itself is raised; no other property here is derived from it.
                    RaisePropertyChanged(() => VelocityX);
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity Y
        /// </summary>
        public double VelocityY
        {
            get
            {
                return Model.VelocityY;
            }
            set
            {
                if (Model.VelocityY != value)
                {
                    Model.VelocityY = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.VelocityY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => VelocityY);
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity Z
        /// </summary>
        public double VelocityZ
        {
            get
            {
                return Model.VelocityZ;
            }
            set
            {
                if (Model.VelocityZ != value)
                {
                    Model.VelocityZ = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.VelocityZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => VelocityZ);
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity X unit
        /// </summary>
        public string VelocityXUnit
        {
            get
            {
                return Model.VelocityXUnit;
            }
            set
            {
                // String != compares contents, so a new string with the same text ("m/s" replacing
                // "m/s") is ignored. Null replacing null is ignored too.
                if (Model.VelocityXUnit != value)
                {
                    Model.VelocityXUnit = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.VelocityXUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // VelocityX is raised along with the unit so that any binding showing the
                    // value re-reads it after a unit change.
                    RaisePropertyChanged(() => VelocityX);
                    RaisePropertyChanged(() => VelocityXUnit);
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity Y unit
        /// </summary>
        public string VelocityYUnit
        {
            get
            {
                return Model.VelocityYUnit;
            }
            set
            {
                if (Model.VelocityYUnit != value)
                {
                    Model.VelocityYUnit = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.VelocityYUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Same as for X: the Y value is refreshed when its unit changes.
                    RaisePropertyChanged(() => VelocityY);
                    RaisePropertyChanged(() => VelocityYUnit);
                }
            }
        }

        /// <summary>
        /// Gets or sets the velocity Z unit
        /// </summary>
        public string VelocityZUnit
        {
            get
            {
                return Model.VelocityZUnit;
            }
            set
            {
                if (Model.VelocityZUnit != value)
                {
                    Model.VelocityZUnit = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.VelocityZUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Same as for Z: the Z value is refreshed when its unit changes.
                    RaisePropertyChanged(() => VelocityZ);
                    RaisePropertyChanged(() => VelocityZUnit);
                }
            }
        }

        /// <summary>
        /// Gets or sets the first <see cref="AmFunction"/> to modulate the velocity.
        /// </summary>
        public AmFunction Function1
        {
            get
            {
                return Model.Function1;
            }
            set
            {
                // A null value is ignored, so clearing a selection in the view cannot unassign the
                // function. The model keeps its previous function and no script is recorded.
                if ((Model.Function1 != value) && (value != null))
                {
                    Model.Function1 = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionFunctionSetCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, AmFunction>(Model, nameof(Model.Function1), value));
                    // Function assignments go through BoundaryConditionFunctionSetCommand rather
                    // than the edit command the scalar setters use. The tuple is typed to carry
                    // the AmFunction itself instead of a boxed object.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => Function1);
                }
            }
        }

        /// <summary>
        /// Gets or sets the second <see cref="AmFunction"/> to modulate the velocity.
        /// </summary>
        public AmFunction Function2
        {
            get
            {
                return Model.Function2;
            }
            set
            {
                // Same null and equality rule as Function1.
                if ((Model.Function2 != value) && (value != null))
                {
                    Model.Function2 = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionFunctionSetCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, AmFunction>(Model, nameof(Model.Function2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => Function2);
                }
            }
        }

        /// <summary>
        /// Gets or sets the third <see cref="AmFunction"/> to modulate the velocity.
        /// </summary>
        public AmFunction Function3
        {
            get
            {
                return Model.Function3;
            }
            set
            {
                // Same null and equality rule as Function1.
                if ((Model.Function3 != value) && (value != null))
                {
                    Model.Function3 = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionFunctionSetCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, AmFunction>(Model, nameof(Model.Function3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => Function3);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether function 1 is activated
        /// </summary>
        public bool ActivateFunction1
        {
            get
            {
                return Model.ActivateFunction1;
            }
            set
            {
                // Toggling any function flag raises all three function flags, mirroring the
                // velocity axis flags.
                if (Model.ActivateFunction1 != value)
                {
                    Model.ActivateFunction1 = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether function 2 is activated
        /// </summary>
        public bool ActivateFunction2
        {
            get
            {
                return Model.ActivateFunction2;
            }
            set
            {
                if (Model.ActivateFunction2 != value)
                {
                    // Same notification pattern as ActivateFunction1.
                    Model.ActivateFunction2 = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }

        /// <summary>
        /// Gets or sets whether function 3 is activated
        /// </summary>
        public bool ActivateFunction3
        {
            get
            {
                return Model.ActivateFunction3;
            }
            set
            {
                if (Model.ActivateFunction3 != value)
                {
                    // Same notification pattern as ActivateFunction1.
                    Model.ActivateFunction3 = value;

                    // Add Script to ScriptHistory
                    string script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateFunction1);
                    RaisePropertyChanged(() => ActivateFunction2);
                    RaisePropertyChanged(() => ActivateFunction3);
                }
            }
        }

        /// <summary>
        /// Gets the velocity X visibility
        /// </summary>
        public Visibility VelocityXVisibility
        {
            get
            {
                // Collapsed, unlike Hidden, also removes the element from layout. Deactivating X
                // therefore frees the space of the X input; for example, ActivateVelocityX false
                // gives Collapsed and true gives Visible.
                if (!ActivateVelocityX)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the velocity Y visibility
        /// </summary>
        public Visibility VelocityYVisibility
        {
            get
            {
                // Same mapping as VelocityXVisibility, driven by the Y flag.
                if (!ActivateVelocityY)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the velocity Z visibility
        /// </summary>
        public Visibility VelocityZVisibility
        {
            get
            {
                // Same mapping as VelocityXVisibility, driven by the Z flag.
                if (!ActivateVelocityZ)
                    return Visibility.Collapsed;
                else
                    return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the function 1 command.
        /// </summary>
        public ICommand Function1Command => _function1Command;

        /// <summary>
        /// Gets the function 2 command.
        /// </summary>
        public ICommand Function2Command => _function2Command;

        /// <summary>
        /// Gets the function 3 command.
        /// </summary>
        public ICommand Function3Command => _function3Command;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Loads the available functions.
        /// </summary>
        private void SetAvailableFunctions()
        {
            // Reused for all three slots. Each block assigns a fresh list before converting it to
            // an array, so no entries carry over between slots.
            System.Collections.Generic.List<AmFunction> availableFunctions;
            // A candidate must have a different Id from the current function and the same
            // horizontal quantity. Its first horizontal value must be non-negative, and it must
            // have exactly one vertical series whose quantity matches the current function's first
            // vertical series. The Count == 1 test comes before VerticalSeries[0], and &&
            // short-circuits, so candidates with zero or several vertical series are rejected
            // without being indexed.
            if (Function1 != null)
            {
                // Values[0] assumes each candidate listed in DataCenter has at least one
                // horizontal value. Function1.VerticalSeries[0] likewise assumes the current
                // function has a vertical series.
                availableFunctions = DataCenter.Instance.AmFunctions.Where(
                    f => (f.Id != Function1.Id) && (f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity)
                    && (f.HorizontalSeries.Values[0] >= 0)
                    && (f.VerticalSeries.Count == 1) && (f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity)).ToList();
                // The current function is excluded by Id in the filter and then inserted at index
                // 0. It therefore appears exactly once and first, so the bound selection always
                // finds its own value in the list. Example: current A (Id 1); B matches with first
                // x 0; C matches but starts at x -1. The result is [A, B].
                availableFunctions.Insert(0, Function1);
                this.AvailableFunctions1 = availableFunctions.ToArray();
            }

            // Same filter and ordering as slot 1, keyed on Function2.
            if (Function2 != null)
            {
                availableFunctions = DataCenter.Instance.AmFunctions.Where(
                    f => (f.Id != Function2.Id) && (f.HorizontalSeries.Quantity == Function2.HorizontalSeries.Quantity)
                    && (f.HorizontalSeries.Values[0] >= 0) &&
                    (f.VerticalSeries.Count == 1) && (f.VerticalSeries[0].Quantity == Function2.VerticalSeries[0].Quantity)).ToList();
                availableFunctions.Insert(0, Function2);
                this.AvailableFunctions2 = availableFunctions.ToArray();
            }

            // Same filter and ordering as slot 1, keyed on Function3.
            if (Function3 != null)
            {
                availableFunctions = DataCenter.Instance.AmFunctions.Where(
                    f => (f.Id != Function3.Id) && (f.HorizontalSeries.Quantity == Function3.HorizontalSeries.Quantity)
                    && (f.HorizontalSeries.Values[0] >= 0) &&
                    (f.VerticalSeries.Count == 1) && (f.VerticalSeries[0].Quantity == Function3.VerticalSeries[0].Quantity)).ToList();
                availableFunctions.Insert(0, Function3);
                this.AvailableFunctions3 = availableFunctions.ToArray();
            }
        }

        /// <summary>
        /// Execute function 1 edit dialog.
        /// </summary>
        /// <param name="param"></param>
        private void Function1Execute(object param)
        {
            // The command parameter is ignored. The dialog receives the current function, this
            // condition, the slot number 1 and a true flag in one tuple. The slot number is what
            // distinguishes the three commands.
            FunctionEditDialogCommand.Instance.Execute(new System.Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, true));
        }

        /// <summary>
        /// Execute function 2 edit dialog.
        /// </summary>
        /// <param name="param"></param>
        private void Function2Execute(object param)
        {
            // Same as Function1Execute, with Function2 and slot number 2.
            FunctionEditDialogCommand.Instance.Execute(new System.Tuple<AmFunction, AmCondition, int, bool>(Function2, Model, 2, true));
        }

        /// <summary>
        /// Execute function 3 edit dialog.
        /// </summary>
        /// <param name="param"></param>
        private void Function3Execute(object param)
        {
            // Same as Function1Execute, with Function3 and slot number 3.
            FunctionEditDialogCommand.Instance.Execute(new System.Tuple<AmFunction, AmCondition, int, bool>(Function3, Model, 3, true));
        }

        #endregion Methods
    }
}
