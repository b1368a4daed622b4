/*
 * Edits one AmInitialHumidity condition for a WPF view. Each editable property reads from and
 * writes to the model directly, with no fields of its own. When a setter receives a value that
 * differs from the stored one, it stores it, builds a script line with
 * BoundaryConditionEditCommand from the condition, the property name and the new value, and
 * appends that line to the ScriptManager history. It then raises change notifications. Layout
 * helpers read the PreProject space type each time, and LinearArrayVisibility follows the model's
 * ActivateLinearArray flag.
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
    /// Sealed editor for an initial humidity condition; Condition and RaisePropertyChanged are
    /// inherited through AmConditionSubViewModel.
    /// </summary>
    public sealed class AmInitialHumidityViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Forwards the condition and its parent editor to the base; no extra state is kept.
        /// </summary>
        public AmInitialHumidityViewModel(AmInitialHumidity initialHumidity, AmConditionsViewModel parentViewModel)
            : base(initialHumidity, parentViewModel)
        {
        }

        /// <summary>
        /// The 'as' cast returns null when the inherited Condition is not an AmInitialHumidity, and
        /// every member below dereferences Model without a check.
        /// </summary>
        public AmInitialHumidity Model => Condition as AmInitialHumidity;

        /// <summary>
        /// Initial humidity value; the setter's compare, write, record, notify steps recur in each
        /// editable property of this class.
        /// </summary>
        public double InitialHumidity
        {
            get { return Model.InitialHumidity; }
            set
            {
                // Plain double inequality: re-entering the same number is skipped, so no script is
                // recorded and no event fires, while NaN differs even from itself and is always
                // recorded.
                if (Model.InitialHumidity != value)
                {
                    // Storing first means the getter call in the next line passes the new, stored
                    // value into the script.
                    Model.InitialHumidity = value;
                    // Tuple of the condition, the property name as text ("InitialHumidity") and
                    // the value boxed as object.
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.InitialHumidity), InitialHumidity));
                    // Goes to the global script history; the two true arguments are interpreted by
                    // ScriptHistory.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => InitialHumidity);
                }

            }
        }
        /// <summary>
        /// Turns the linear-array inputs on or off for this condition.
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
                    // Bound views read LinearArrayVisibility from this same flag, so its change is
                    // raised alongside the flag's own.
                    RaisePropertyChanged(() => LinearArrayVisibility);
                    RaisePropertyChanged(() => ActivateLinearArray);
                }

            }
        }
        /// <summary>
        /// Constant and the coefficients for X, Y and Z repeat the InitialHumidity setter steps,
        /// each naming its own property in the script.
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
        /// Content-based string comparison; a switch between null and an empty string still counts
        /// as a change and is recorded.
        /// </summary>
        public string InitialHumidityUnit
        {
            get { return Model.InitialHumidityUnit; }
            set
            {
                if (Model.InitialHumidityUnit != value)
                {
                    Model.InitialHumidityUnit = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.InitialHumidityUnit), InitialHumidityUnit));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // Also announces InitialHumidity, so controls bound to the value read it again
                    // after its unit changes.
                    RaisePropertyChanged(() => InitialHumidity);
                    RaisePropertyChanged(() => InitialHumidityUnit);
                }
            }
        }
        /// <summary>
        /// Coordinate unit text, stored, recorded and announced like the other editable properties.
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
        /// One star unit in Atena2D so the column fills the free width, Auto for any other space
        /// type; nothing in this class notifies a space-type change.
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
        /// Shown only for the Atena2D space type and collapsed otherwise, evaluated on each read.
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
        /// Follows the model flag directly: false gives Collapsed, true gives Visible.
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
