/*
 * Edits one AmInitialTemperature condition for a WPF view, with every editable property reading
 * and writing the model directly. When a setter gets a value different from the stored one, the
 * model is updated first. The edit is then encoded by BoundaryConditionEditCommand as a script
 * from the condition, the property name and the new value, and added to the shared ScriptManager
 * history. Change notifications come last. Grid width and the 2D-dependent visibility are
 * recomputed from the PreProject space type on each read, and LinearArrayVisibility from the
 * model's ActivateLinearArray flag.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using System.Linq.Expressions;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Sealed editor for an initial temperature condition, inheriting Condition and
    /// RaisePropertyChanged through AmConditionSubViewModel.
    /// </summary>
    public sealed class AmInitialTemperatureViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Everything is handed to the base constructor; this class stores nothing itself.
        /// </summary>
        public AmInitialTemperatureViewModel(AmInitialTemperature initialTemperature, AmConditionsViewModel parentViewModel)
            : base(initialTemperature, parentViewModel)
        {
        }

        /// <summary>
        /// The 'as' cast gives null when the inherited Condition is some other condition type, and
        /// all members below then throw NullReferenceException on first use.
        /// </summary>
        public AmInitialTemperature Model => Condition as AmInitialTemperature;

        /// <summary>
        /// Initial temperature value; its setter shows the sequence every editable property here
        /// repeats.
        /// </summary>
        public double InitialTemperature
        {
            get { return Model.InitialTemperature; }
            set
            {
                // Exact double comparison: an unchanged value records nothing and raises nothing,
                // whereas NaN never compares equal and is recorded on each assignment.
                if (Model.InitialTemperature != value)
                {
                    // The model is updated before the script is built, so the getter read for the
                    // script returns the stored value.
                    Model.InitialTemperature = value;
                    // The tuple holds the condition, the property name as text
                    // ("InitialTemperature") and the value boxed as object.
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.InitialTemperature), InitialTemperature));
                    // Adds the line to the global script history; ScriptHistory decides what the
                    // two true flags do.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => InitialTemperature);
                }

            }
        }
        /// <summary>
        /// Enables or disables the linear-array inputs of this condition.
        /// </summary>
        public bool ActivateLinearArray
        {
            get { return Model.ActivateLinearArray; }
            set
            {
                if (Model.ActivateLinearArray != value)
                {
                    Model.ActivateLinearArray = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateLinearArray), ActivateLinearArray));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // LinearArrayVisibility is derived from this flag, so without this call bound
                    // panels would not appear or hide when it toggles.
                    RaisePropertyChanged(() => LinearArrayVisibility);
                    RaisePropertyChanged(() => ActivateLinearArray);
                }

            }
        }
        /// <summary>
        /// Constant and the X, Y and Z coefficients below repeat the same steps, each passing its
        /// own property name into the script.
        /// </summary>
        public double Constant
        {
            get { return Model.Constant; }
            set
            {
                if (Model.Constant != value)
                {
                    Model.Constant = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.Constant), Constant));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Constant);
                }
            }
        }
        public double CoefficientX
        {
            get { return Model.CoefficientX; }
            set
            {
                if (Model.CoefficientX != value)
                {
                    Model.CoefficientX = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.CoefficientX), CoefficientX));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => CoefficientX);
                }
            }
        }
        public double CoefficientY
        {
            get { return Model.CoefficientY; }
            set
            {
                if (Model.CoefficientY != value)
                {
                    Model.CoefficientY = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.CoefficientY), CoefficientY));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => CoefficientY);
                }
            }
        }
        public double CoefficientZ
        {
            get { return Model.CoefficientZ; }
            set
            {
                if (Model.CoefficientZ != value)
                {
                    Model.CoefficientZ = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.CoefficientZ), CoefficientZ));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => CoefficientZ);
                }
            }
        }
        /// <summary>
        /// Strings compare by content; null and an empty string are distinct, so a change between
        /// them is recorded.
        /// </summary>
        public string InitialTemperatureUnit
        {
            get { return Model.InitialTemperatureUnit; }
            set
            {
                if (Model.InitialTemperatureUnit != value)
                {
                    Model.InitialTemperatureUnit = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.InitialTemperatureUnit), InitialTemperatureUnit));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // Re-announces InitialTemperature so controls bound to the value refresh once
                    // its unit text changes.
                    RaisePropertyChanged(() => InitialTemperature);
                    RaisePropertyChanged(() => InitialTemperatureUnit);
                }
            }
        }
        /// <summary>
        /// Coordinate unit text with the usual compare, write, record and single notification.
        /// </summary>
        public string CoordinateUnits
        {
            get { return Model.CoordinateUnits; }
            set
            {
                if (Model.CoordinateUnits != value)
                {
                    Model.CoordinateUnits = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.CoordinateUnits), CoordinateUnits));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => CoordinateUnits);
                }
            }
        }
        /// <summary>
        /// Atena2D yields star sizing of 1, so the column stretches over the free width, and any
        /// other space type yields Auto; no space-type change notification is raised in this class.
        /// </summary>
        public System.Windows.GridLength ColumnWidth
        {
            get
            {
                if (PreProject.Instance.SpaceType != SpaceType.Atena2D)
                {
                    return GridLength.Auto;
                }
                else
                {
                    return new GridLength(1, GridUnitType.Star);
                }
            }
        }
        /// <summary>
        /// Visible for the Atena2D space type only and collapsed for all others, read afresh from
        /// PreProject on every get.
        /// </summary>
        public System.Windows.Visibility Visibility3D
        {
            get
            {
                if (PreProject.Instance.SpaceType != SpaceType.Atena2D)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Mirrors the model's ActivateLinearArray flag: false collapses the linear-array panel,
        /// true shows it.
        /// </summary>
        public System.Windows.Visibility LinearArrayVisibility
        {
            get
            {
                if (Model.ActivateLinearArray == false)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }
    }
}
