/*
 * Edits one AmHumidity condition for a WPF view. Every editable property reads straight from the
 * model. When a setter gets a value that really differs, it writes the model, turns the edit into
 * a script through BoundaryConditionEditCommand, appends that script to the shared ScriptManager
 * history, and then raises change notifications. The model holds the only copy of the values,
 * because this class keeps no fields of its own. ColumnWidth and Visibility3D are derived on each
 * read from the project-wide PreProject space type, and LinearArrayVisibility from the model's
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
    /// Sealed editor for a humidity condition; Condition and RaisePropertyChanged come from the
    /// AmConditionSubViewModel base chain.
    /// </summary>
    public sealed class AmHumidityViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Passes the condition and the parent editor to the base constructor; nothing else is
        /// stored here.
        /// </summary>
        public AmHumidityViewModel(AmHumidity humidity, AmConditionsViewModel parentViewModel)
            : base(humidity, parentViewModel)
        {
        }

        /// <summary>
        /// Uses an 'as' cast on the inherited Condition, so if that is not an AmHumidity this
        /// yields null and every getter and setter below throws NullReferenceException.
        /// </summary>
        public AmHumidity Model => Condition as AmHumidity;

        /// <summary>
        /// Humidity value of the condition; its setter shows the compare, write, record, notify
        /// sequence that every editable property in this class repeats.
        /// </summary>
        public double Humidity
        {
            get { return Model.Humidity; }
            set
            {
                // Exact double comparison: assigning the current value records no script and
                // raises no event, so repeated identical input adds nothing to the history; NaN
                // never equals itself, so assigning NaN is recorded every time.
                if (Model.Humidity != value)
                {
                    // The model is written before the script is built, so the getter used on the
                    // next line returns the stored value.
                    Model.Humidity = value;
                    // The tuple carries the condition itself, the property name as text (here
                    // "Humidity") and the new value boxed as object.
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.Humidity), Humidity));
                    // Appends the script to the global history; what the two true flags select is
                    // defined in ScriptHistory.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // Notification comes after the model and the history are both updated.
                    RaisePropertyChanged(() => Humidity);
                }

            }
        }
        /// <summary>
        /// Flag that switches the linear-array inputs on and off.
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
                    // LinearArrayVisibility is computed from the same flag, so it must be
                    // announced as well, or bound panels would keep their old visibility.
                    RaisePropertyChanged(() => LinearArrayVisibility);
                    RaisePropertyChanged(() => ActivateLinearArray);
                }

            }
        }
        /// <summary>
        /// Constant and the three coefficients below follow the same sequence as Humidity, each
        /// passing its own property name into the script.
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
        /// String comparison is by content; null and an empty string count as different values, so
        /// switching between them is recorded.
        /// </summary>
        public string HumidityUnit
        {
            get { return Model.HumidityUnit; }
            set
            {
                if (Model.HumidityUnit != value)
                {
                    Model.HumidityUnit = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(Model.HumidityUnit), HumidityUnit));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Constant);
                    RaisePropertyChanged(() => HumidityUnit);
                }
            }
        }
        /// <summary>
        /// Coordinate unit text, handled like the other editable properties with a single
        /// notification.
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
        /// Star sizing of 1 when the project space type is Atena2D, so the column takes the
        /// remaining width, and Auto for any other type; this class raises no notification when the
        /// space type changes.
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
        /// Visible only when the project space type is Atena2D, collapsed for every other type; it
        /// is re-read from PreProject on each get.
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
        /// Collapsed while the model's ActivateLinearArray is false, visible when it is true; the
        /// ActivateLinearArray setter raises this property's change.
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
