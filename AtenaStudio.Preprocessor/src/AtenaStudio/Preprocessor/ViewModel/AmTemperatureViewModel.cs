/*
 * Binds one fixed-temperature boundary condition, the AmTemperature held by the base class, to a
 * WPF view. Every editable property reads from and writes to that model directly. A setter acts
 * only on a changed value: it writes the model, records a BoundaryConditionEditCommand script in
 * the global script history, then raises notifications. The ActivateLinearArray flag drives
 * LinearArrayVisibility, and two layout properties follow the project's space type.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmTemperatureViewModel : AmConditionSubViewModel
    {
        public AmTemperatureViewModel( AmTemperature temperature, AmConditionsViewModel parentViewModel) 
            : base(temperature, parentViewModel)
        {
        }

        /// <summary>
        /// Null when Condition is not an AmTemperature, and then every property throws. The
        /// constructor relies on receiving the same temperature it passes to base.
        /// </summary>
        public AmTemperature Model => Condition as AmTemperature;

        public double Temperature
        {
            get
            {
                return Model.Temperature;
            }
            set
            {
                // An unchanged value, such as retyping the same number, adds no script to the
                // history.
                if (Model.Temperature != value)
                {
                    Model.Temperature = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Temperature), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => Temperature);
                }
            }
        }

        public bool ActivateLinearArray
        {
            get
            {
                return Model.ActivateLinearArray;
            }
            set
            {
                if (Model.ActivateLinearArray != value)
                {
                    Model.ActivateLinearArray = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(ActivateLinearArray), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // LinearArrayVisibility is computed from this flag, so it must be notified
                    // here. Without this, its binding would keep the old visibility after the flag
                    // flips.
                    RaisePropertyChanged(() => LinearArrayVisibility);
                    RaisePropertyChanged(() => ActivateLinearArray);
                }
            }
        }

        public double Constant
        {
            get
            {
                return Model.Constant;
            }
            set
            {
                if (Model.Constant != value)
                {
                    Model.Constant = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Constant), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => Constant);
                }
            }
        }

        public double CoefficientX
        {
            get
            {
                return Model.CoefficientX;
            }
            set
            {
                if (Model.CoefficientX != value)
                {
                    Model.CoefficientX = value;
                    // Each coefficient is scripted under its own property name, so changing X and
                    // then Y adds two separate history entries.
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(CoefficientX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CoefficientX);
                }
            }
        }

        public double CoefficientY
        {
            get
            {
                return Model.CoefficientY;
            }
            set
            {
                if (Model.CoefficientY != value)
                {
                    Model.CoefficientY = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(CoefficientY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CoefficientY);
                }
            }
        }

        public double CoefficientZ
        {
            get
            {
                return Model.CoefficientZ;
            }
            set
            {
                if (Model.CoefficientZ != value)
                {
                    Model.CoefficientZ = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(CoefficientZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CoefficientZ);
                }
            }
        }

        public string TemperatureUnit
        {
            get
            {
                return Model.TemperatureUnit;
            }
            set
            {
                if (Model.TemperatureUnit != value)
                {
                    Model.TemperatureUnit = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(TemperatureUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Temperature is re-notified with its unit, so the bound value is re-read
                    // after a unit change.
                    RaisePropertyChanged(() => Temperature);
                    RaisePropertyChanged(() => TemperatureUnit);
                }
            }
        }

        public string CoordinateUnits
        {
            get
            {
                return Model.CoordinateUnits;
            }
            set
            {
                if (Model.CoordinateUnits != value)
                {
                    Model.CoordinateUnits = value;
                    var script = BoundaryConditionEditCommand.Instance
                        .ToScript(new Tuple<AmCondition, string, object>(Model, nameof(CoordinateUnits), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CoordinateUnits);
                }
            }
        }

        public GridLength ColumnWidth
        {
            get
            {
                // In Atena3D the column takes the remaining width as a star size; in any other
                // space type it sizes to its content. Neither this nor Visibility3D is ever
                // notified by this class, so both reflect the space type at the time the binding
                // reads them.
                return PreProject.Instance.SpaceType == SpaceType.Atena3D ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
            }
        }

        public Visibility Visibility3D
        {
            get
            {
                // Visible only when the project space type is Atena3D, collapsed for every other
                // type.
                return PreProject.Instance.SpaceType == SpaceType.Atena3D ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility LinearArrayVisibility
        {
            get
            {
                // Reads the model flag directly; the ActivateLinearArray setter raises this
                // property's notification.
                return Model.ActivateLinearArray ? Visibility.Visible : Visibility.Collapsed;
            }
        }
    }
}
