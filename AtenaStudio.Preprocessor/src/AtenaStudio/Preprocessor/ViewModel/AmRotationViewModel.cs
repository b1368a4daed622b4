using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Each property setter writes to the model first, then records a script step through the
    /// script history, and only then raises change notifications. Setting a value equal to the
    /// current one records nothing, so replayed scripts contain only real changes.
    /// </summary>
    public sealed class AmRotationViewModel : AmConditionSubViewModel
    {
        #region Private Fields

        #region Commands

        /// <summary>
        /// One command per axis; each opens the function edit dialog for the function in the same
        /// slot.
        /// </summary>
        private RelayCommand _function1Command;
        private RelayCommand _function2Command;
        private RelayCommand _function3Command;

        #endregion Commands

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AmRotationViewModel"/> class.
        /// </summary>
        /// <param name="Rotation">The <see cref="AmRotation"/> model.</param>
        /// <param name="parentViewModel">The parent view model.</param>
        public AmRotationViewModel(AmRotation Rotation, AmConditionsViewModel parentViewModel) : base(Rotation, parentViewModel)
        {
            // Runs before the commands are created; SetAvailableFunctions reads the model's
            // functions, so the base constructor must already have stored the condition.
            PrepareEnums();

            // Function commands
            _function1Command = new RelayCommand(Function1Execute);
            // Function2Command and Function3Command follow the same pattern for the Y and Z slots.
            _function2Command = new RelayCommand(Function2Execute);
            _function3Command = new RelayCommand(Function3Execute);
        }

        #endregion Constructors

        #region Public Properties

        #region Model Property

        /// <summary>
        /// Gets a reference to the model.
        /// </summary>
        public AmRotation Model => Condition as AmRotation;

        #endregion Model Property


        #region Enums

        /// <summary>
        /// Gets the <see cref="BcCoordinateSystem"/> items.
        /// </summary>
        public List<LocalizedEnumItem> CoordinateSystems { get; private set; }

        /// <summary>
        /// Gets or sets the selected coordinate system.
        /// </summary>
        public BcCoordinateSystem SelectedCoordinateSystem { get => Model.CoordinateSystem; set { if (Model.CoordinateSystem != value) { Model.CoordinateSystem = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.CoordinateSystem), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => SelectedCoordinateSystem); } } }

        #endregion Enums


        #region AvailableFunctions

        /// <summary>
        /// Gets the available <see cref="AmFunction"/> list for the Rotation X.
        /// </summary>
        public AmFunction[] AvailableFunctions1 { get; private set; }

        /// <summary>
        /// Gets the available <see cref="AmFunction"/> list for the Rotation Y.
        /// </summary>
        public AmFunction[] AvailableFunctions2 { get; private set; }

        /// <summary>
        /// Gets the available <see cref="AmFunction"/> list for the Rotation Z.
        /// </summary>
        public AmFunction[] AvailableFunctions3 { get; private set; }

        #endregion AvailableFunctions


        #region ActivateRotation

        /// <summary>
        /// Gets or sets the activation state of the Rotation X.
        /// </summary>
        public bool ActivateRotationX { get => Model.ActivateRotationX; set { if (Model.ActivateRotationX != value) { Model.ActivateRotationX = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateRotationX), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => RotationX); RaisePropertyChanged(() => ActivateRotationX); RaisePropertyChanged(() => ActivateRotationY); RaisePropertyChanged(() => ActivateRotationZ); } } }

        /// <summary>
        /// Gets or sets the activation state of the Rotation Y.
        /// </summary>
        public bool ActivateRotationY { get => Model.ActivateRotationY; set { if (Model.ActivateRotationY != value) { Model.ActivateRotationY = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateRotationY), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => RotationY); RaisePropertyChanged(() => ActivateRotationX); RaisePropertyChanged(() => ActivateRotationY); RaisePropertyChanged(() => ActivateRotationZ); } } }

        /// <summary>
        /// Gets or sets the activation state of the Rotation Z.
        /// </summary>
        public bool ActivateRotationZ { get => Model.ActivateRotationZ; set { if (Model.ActivateRotationZ != value) { Model.ActivateRotationZ = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateRotationZ), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => RotationZ); RaisePropertyChanged(() => ActivateRotationX); RaisePropertyChanged(() => ActivateRotationY); RaisePropertyChanged(() => ActivateRotationZ); } } }

        #endregion ActivateRotation        


        #region Rotation


        /// <summary>
        /// Gets or sets the Rotation X value.
        /// </summary>
        public double RotationX { get => Model.RotationX; set { if (Model.RotationX != value) { Model.RotationX = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.RotationX), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => RotationX); } } }

        /// <summary>
        /// Gets or sets the Rotation Y value.
        /// </summary>
        public double RotationY { get => Model.RotationY; set { if (Model.RotationY != value) { Model.RotationY = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.RotationY), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => RotationY); } } }

        /// <summary>
        /// Gets or sets the Rotation Z value.
        /// </summary>
        public double RotationZ { get => Model.RotationZ; set { if (Model.RotationZ != value) { Model.RotationZ = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.RotationZ), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => RotationZ); } } }

        /// <summary>
        /// Gets or sets the unit for the Rotation X.
        /// </summary>
        public string RotationXUnit { get => Model.RotationXUnit; set { if (Model.RotationXUnit != value) { Model.RotationXUnit = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.RotationXUnit), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => RotationX); RaisePropertyChanged(() => RotationXUnit); } } }

        /// <summary>
        /// Gets or sets the unit for the Rotation Y.
        /// </summary>
        public string RotationYUnit { get => Model.RotationYUnit; set { if (Model.RotationYUnit != value) { Model.RotationYUnit = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.RotationYUnit), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => RotationY); RaisePropertyChanged(() => RotationYUnit); } } }

        /// <summary>
        /// Gets or sets the unit for the Rotation Z.
        /// </summary>
        public string RotationZUnit { get => Model.RotationZUnit; set { if (Model.RotationZUnit != value) { Model.RotationZUnit = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.RotationZUnit), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => RotationZ); RaisePropertyChanged(() => RotationZUnit); } } }

        /// <summary>
        /// Gets a reference to the command for editing Function1.
        /// </summary>
        public ICommand Function1Command => _function1Command;

        /// <summary>
        /// Gets a reference to the command for editing Function2.
        /// </summary>
        public ICommand Function2Command => _function2Command;

        /// <summary>
        /// Gets a reference to the command for editing Function3.
        /// </summary>
        public ICommand Function3Command => _function3Command;

        #endregion Rotation

        #region Function

        /// <summary>
        /// Gets or sets the assigned <see cref="AmFunction"/> for the Rotation X.
        /// </summary>
        public AmFunction Function1 { get => Model.Function1; set { if (Model.Function1 != value && value != null) { Model.Function1 = value; string script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, nameof(Model.Function1), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => Function1); } } }

        /// <summary>
        /// Gets or sets the assigned <see cref="AmFunction"/> for the Rotation Y.
        /// </summary>
        public AmFunction Function2 { get => Model.Function2; set { if (Model.Function2 != value && value != null) { Model.Function2 = value; string script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, nameof(Model.Function2), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => Function2); } } }

        /// <summary>
        /// Gets or sets the assigned <see cref="AmFunction"/> for the Rotation Z.
        /// </summary>
        public AmFunction Function3 { get => Model.Function3; set { if (Model.Function3 != value && value != null) { Model.Function3 = value; string script = BoundaryConditionFunctionSetCommand.Instance.ToScript(new Tuple<AmCondition, string, AmFunction>(Model, nameof(Model.Function3), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => Function3); } } }

        /// <summary>
        /// Gets or sets the activation state of the function for the Rotation X.
        /// </summary>
        public bool ActivateFunction1 { get => Model.ActivateFunction1; set { if (Model.ActivateFunction1 != value) { Model.ActivateFunction1 = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction1), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => ActivateFunction1); RaisePropertyChanged(() => ActivateFunction2); RaisePropertyChanged(() => ActivateFunction3); } } }

        /// <summary>
        /// Gets or sets the activation state of the function for the Rotation Y.
        /// </summary>
        public bool ActivateFunction2 { get => Model.ActivateFunction2; set { if (Model.ActivateFunction2 != value) { Model.ActivateFunction2 = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction2), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => ActivateFunction1); RaisePropertyChanged(() => ActivateFunction2); RaisePropertyChanged(() => ActivateFunction3); } } }

        /// <summary>
        /// Gets or sets the activation state of the function for the Rotation Z.
        /// </summary>
        public bool ActivateFunction3 { get => Model.ActivateFunction3; set { if (Model.ActivateFunction3 != value) { Model.ActivateFunction3 = value; string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateFunction3), value)); ScriptManager.Instance.ScriptHistory.AddScript(script, true, true); RaisePropertyChanged(() => ActivateFunction1); RaisePropertyChanged(() => ActivateFunction2); RaisePropertyChanged(() => ActivateFunction3); } } }

        #endregion Function

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Builds the drop-down lists for the three axis functions. A list is rebuilt only when
        /// that axis has a function; for a null function the matching AvailableFunctions property
        /// keeps its previous value, which is null on first construction. The lists are a snapshot
        /// taken at the time of the call, so functions added to the data centre later do not appear
        /// until this runs again.
        /// </summary>
        private void SetAvailableFunctions()
        {
            // Function 1
            if (Function1 != null)
            {
                // Candidates must share the current function's horizontal quantity and its single
                // vertical quantity, and must start at a non-negative horizontal value. Each
                // candidate is indexed at Values[0] and VerticalSeries[0], so a function with an
                // empty horizontal series throws here; the Count == 1 test runs before
                // VerticalSeries[0] is read and so guards that index for candidates only. The
                // current function's own VerticalSeries[0] is read unguarded.
                var functions = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function1.Id && f.HorizontalSeries.Quantity == Function1.HorizontalSeries.Quantity && f.HorizontalSeries.Values[0] >= 0 && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == Function1.VerticalSeries[0].Quantity).ToList();
                // The current function is excluded by Id in the filter and put back at index 0, so
                // it is always offered first and listed exactly once, even when it would fail the
                // non-negative start test itself.
                functions.Insert(0, Function1);
                AvailableFunctions1 = functions.ToArray();
            }

            // Function 2
            if (Function2 != null)
            {
                // Same filter as for Function1, applied to the Y-axis function.
                var functions = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function2.Id && f.HorizontalSeries.Quantity == Function2.HorizontalSeries.Quantity && f.HorizontalSeries.Values[0] >= 0 && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == Function2.VerticalSeries[0].Quantity).ToList();
                functions.Insert(0, Function2);
                AvailableFunctions2 = functions.ToArray();
            }

            // Function 3
            if (Function3 != null)
            {
                // Same filter as for Function1, applied to the Z-axis function.
                var functions = DataCenter.Instance.AmFunctions.Where(f => f.Id != Function3.Id && f.HorizontalSeries.Quantity == Function3.HorizontalSeries.Quantity && f.HorizontalSeries.Values[0] >= 0 && f.VerticalSeries.Count == 1 && f.VerticalSeries[0].Quantity == Function3.VerticalSeries[0].Quantity).ToList();
                functions.Insert(0, Function3);
                AvailableFunctions3 = functions.ToArray();
            }
        }

        #region Command Execution Functions

        /// <summary>
        /// The integer passed is the 1-based function slot, matching Function1..Function3, and the
        /// flag is passed as false. The function may be null if none is assigned; the dialog
        /// command receives it as is.
        /// </summary>
        private void Function1Execute(object param) { FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function1, Model, 1, false)); }

        /// <summary>
        /// Slot 2 corresponds to the Y-axis function.
        /// </summary>
        private void Function2Execute(object param) { FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function2, Model, 2, false)); }

        /// <summary>
        /// Slot 3 corresponds to the Z-axis function.
        /// </summary>
        private void Function3Execute(object param) { FunctionEditDialogCommand.Instance.Execute(new Tuple<AmFunction, AmCondition, int, bool>(Function3, Model, 3, false)); }

        #endregion Command Execution Functions

        #region PrepareEnums

        private void PrepareEnums()
        {
            // Only the coordinate systems allowed by the global-only filter are offered, so
            // SelectedCoordinateSystem can hold a model value that is not in this list.
            CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized(AmConditionConstants.CoordinateSystemFilterGlobalOnly).ToList();
            // Called from the constructor only, so the available function lists reflect the
            // functions that existed when this view model was created.
            SetAvailableFunctions();
        }

        #endregion PrepareEnums

        #endregion Private Methods
    }
}
