/*
 * Exposes one initial-strain condition to WPF bindings as per-axis properties for X, Y and Z (an
 * activate flag, a strain value with its unit, a linear-array flag, a K constant and A, B, C
 * coefficients), plus one coordinate-unit string. Each setter compares the new value with the
 * model and writes the model. It then wraps the model, the property name and the value in a tuple
 * that BoundaryConditionEditCommand turns into a script, adds that script to the ScriptManager
 * history, and raises notifications. Getters read straight from the model, so this class keeps no
 * state beyond the condition handed to its base class. The visibility and column-width properties
 * are computed on every read, from the model flags and from PreProject's space type.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Edit panel for one initial-strain condition. Every setter writes the model first, then
    /// records the change as a script step, then raises change notifications, so a replayed script
    /// reproduces the same model state as the interactive edit.
    /// </summary>
    public sealed class AmInitialStrainViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// The strain is passed to the base class together with the parent conditions view model.
        /// Nothing is stored here, so every property below reaches the strain through Model rather
        /// than through a field of this class.
        /// </summary>
        public AmInitialStrainViewModel(AmInitialStrain strain, AmConditionsViewModel parentViewModel)
          : base(strain, parentViewModel)
        {
        }

        /// <summary>
        /// This is a typed view of the base-class Condition. Because it uses as, a Condition that
        /// is not an AmInitialStrain gives null, and every getter and setter below then throws
        /// NullReferenceException on first access instead of an invalid-cast error.
        /// </summary>
        public AmInitialStrain Model
        {
            get { return this.Condition as AmInitialStrain; }
        }

        /// <summary>
        /// Switching this off leaves the X strain, unit, constant and coefficients in the model
        /// untouched, so switching it back on shows the earlier values again.
        /// </summary>
        public bool ActivateInitialStrainX
        {
            get { return Model.ActivateInitialStrainX; }
            set
            {
                // The equality guard keeps redundant writes, such as a binding echoing the current
                // value, out of the script history and stops notification loops.
                if (Model.ActivateInitialStrainX != value)
                {
                    // Writing the model before building the script means that anything reading the
                    // condition during ToScript or AddScript already sees the new value.
                    Model.ActivateInitialStrainX = value;

                    // The property name is passed as a plain string, so it must match the model
                    // member name exactly for the script step to replay. Renaming a model property
                    // without changing this string breaks replay.
                    var tuple = new Tuple<AmCondition, string, object>(Model, "ActivateInitialStrainX", value);
                    // The tuple carries the condition itself, the property name and the new value
                    // boxed to object. The script step therefore records which condition it
                    // targets as well as what changed.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    // Recorded after the model write, so the script captures the value that was
                    // actually stored.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Notifications come only after the script step has been added, so a handler
                    // reacting to them finds both the model and the history already updated.
                    RaisePropertyChanged(() => ActivateInitialStrainX);
                    // All three activate flags are re-raised, not just X. This keeps bound
                    // controls that depend on the whole group in step whichever axis changed. The
                    // Y and Z setters do the same.
                    RaisePropertyChanged(() => ActivateInitialStrainY);
                    RaisePropertyChanged(() => ActivateInitialStrainZ);
                    // InitialStrainX is raised even though its value did not change, so that
                    // controls bound to the strain refresh alongside the activate flag.
                    RaisePropertyChanged(() => InitialStrainX);
                    // The linear-array fields depend on both the activate flag and the
                    // linear-array flag, so visibility has to be refreshed from here as well as
                    // from the linear-array setter.
                    RaisePropertyChanged(() => LinearArrayXVisibility);
                }
            }
        }

        /// <summary>
        /// The strain value is stored and recorded whether or not ActivateInitialStrainX is on,
        /// because the setter never checks that flag.
        /// </summary>
        public double InitialStrainX
        {
            get { return Model.InitialStrainX; }
            set
            {
                // Exact floating-point comparison. Any difference at all, however small, counts as
                // a change and adds a script step.
                if (Model.InitialStrainX != value)
                {
                    // NaN never equals itself. Assigning NaN while the model already holds NaN
                    // therefore passes the guard and records another script step every time.
                    Model.InitialStrainX = value;

                    // The tuple has the same shape as in the activate setters: the condition, the
                    // exact model property name, and the double boxed to object.
                    var tuple = new Tuple<AmCondition, string, object>(Model,  "InitialStrainX", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    // Every accepted change adds its own step. A binding that pushes several
                    // intermediate numbers while the user edits records one step per distinct
                    // value pushed.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Only InitialStrainX is raised. No computed property in this class reads the
                    // strain value, so nothing else needs refreshing.
                    RaisePropertyChanged(() => InitialStrainX);
                }
            }
        }

        /// <summary>
        /// The X linear-array fields appear only when both this flag and ActivateInitialStrainX are
        /// true, as LinearArrayXVisibility computes.
        /// </summary>
        public bool ActivateLinearArrayX
        {
            get { return Model.ActivateLinearArrayX; }
            set
            {
                if (Model.ActivateLinearArrayX != value)
                {
                    Model.ActivateLinearArrayX = value;

                    var tuple = new Tuple<AmCondition, string, object>(Model, "ActivateLinearArrayX", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateLinearArrayX);
                    // LinearArrayXVisibility reads this flag, so it is refreshed here. The
                    // constant and coefficient properties are not raised because their values have
                    // not changed.
                    RaisePropertyChanged(() => LinearArrayXVisibility);
                    // Coordinate units are shared by all three axes, so each linear-array toggle
                    // must refresh their visibility.
                    RaisePropertyChanged(() => CoordinateUnitsVisibility);
                }
            }
        }

        /// <summary>
        /// The K constant of the X linear array is stored and scripted even while the linear array
        /// or the strain is switched off. Hidden fields keep their last value.
        /// </summary>
        public double KXConstant
        {
            get { return Model.KXConstant; }
            set
            {
                if (Model.KXConstant != value)
                {
                    Model.KXConstant = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "KXConstant", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => KXConstant);
                }
            }
        }

        /// <summary>
        /// The A, B and C coefficients follow the same write, record and notify sequence as
        /// KXConstant and raise only themselves, because no computed property here depends on them.
        /// </summary>
        public double AXCoefficient
        {
            get { return Model.AXCoefficient; }
            set
            {
                if (Model.AXCoefficient != value)
                {
                    Model.AXCoefficient = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "AXCoefficient", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => AXCoefficient);
                }
            }
        }

        public double BXCoefficient
        {
            get { return Model.BXCoefficient; }
            set
            {
                if (Model.BXCoefficient != value)
                {
                    Model.BXCoefficient = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "BXCoefficient", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => BXCoefficient);
                }
            }
        }

        public double CXCoefficient
        {
            get { return Model.CXCoefficient; }
            set
            {
                if (Model.CXCoefficient != value)
                {
                    Model.CXCoefficient = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "CXCoefficient", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CXCoefficient);
                }
            }
        }

        /// <summary>
        /// The unit string is compared by value, so assigning the same text again records nothing.
        /// Null and empty text count as different values.
        /// </summary>
        public string InitialStrainXUnit
        {
            get { return Model.InitialStrainXUnit; }
            set
            {
                if (Model.InitialStrainXUnit != value)
                {
                    Model.InitialStrainXUnit = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "InitialStrainXUnit", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The strain value is re-raised along with the unit, because bound controls
                    // may show the value in terms of the chosen unit.
                    RaisePropertyChanged(() => InitialStrainX);
                    RaisePropertyChanged(() => InitialStrainXUnit);
                }
            }
        }

        /// <summary>
        /// This mirrors ActivateInitialStrainX for the Y axis, with the same guard and script step,
        /// and re-raises the whole group of activate flags. It refreshes LinearArrayYVisibility in
        /// place of the X visibility.
        /// </summary>
        public bool ActivateInitialStrainY
        {
            get { return Model.ActivateInitialStrainY; }
            set
            {
                if (Model.ActivateInitialStrainY != value)
                {
                    Model.ActivateInitialStrainY = value;

                    var tuple = new Tuple<AmCondition, string, object>(Model, "ActivateInitialStrainY", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateInitialStrainX);
                    RaisePropertyChanged(() => ActivateInitialStrainY);
                    RaisePropertyChanged(() => ActivateInitialStrainZ);
                    RaisePropertyChanged(() => InitialStrainY);
                    RaisePropertyChanged(() => LinearArrayYVisibility);
                }
            }
        }

        /// <summary>
        /// The Y strain value behaves exactly like InitialStrainX, including the exact double
        /// comparison and the NaN case.
        /// </summary>
        public double InitialStrainY
        {
            get { return Model.InitialStrainY; }
            set
            {
                if (Model.InitialStrainY != value)
                {
                    Model.InitialStrainY = value;

                    var tuple = new Tuple<AmCondition, string, object>(Model, "InitialStrainY", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialStrainY);
                }
            }
        }

        /// <summary>
        /// This setter also refreshes CoordinateUnitsVisibility, because that property ORs all
        /// three linear-array flags. Example: with X and Z off, turning Y on makes the units
        /// visible, and turning Y off again collapses them.
        /// </summary>
        public bool ActivateLinearArrayY
        {
            get { return Model.ActivateLinearArrayY; }
            set
            {
                if (Model.ActivateLinearArrayY != value)
                {
                    Model.ActivateLinearArrayY = value;

                    var tuple = new Tuple<AmCondition, string, object>(Model, "ActivateLinearArrayY", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateLinearArrayY);
                    RaisePropertyChanged(() => LinearArrayYVisibility);
                    RaisePropertyChanged(() => CoordinateUnitsVisibility);
                }
            }
        }

        /// <summary>
        /// KYConstant and the AYCoefficient, BYCoefficient and CYCoefficient properties below
        /// repeat the X pattern with the Y model members. Each change adds one script step under
        /// its own property name.
        /// </summary>
        public double KYConstant
        {
            get { return Model.KYConstant; }
            set
            {
                if (Model.KYConstant != value)
                {
                    Model.KYConstant = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "KYConstant", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => KYConstant);
                }
            }
        }

        public double AYCoefficient
        {
            get { return Model.AYCoefficient; }
            set
            {
                if (Model.AYCoefficient != value)
                {
                    Model.AYCoefficient = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "AYCoefficient", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => AYCoefficient);
                }
            }
        }

        public double BYCoefficient
        {
            get { return Model.BYCoefficient; }
            set
            {
                if (Model.BYCoefficient != value)
                {
                    Model.BYCoefficient = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "BYCoefficient", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => BYCoefficient);
                }
            }
        }

        public double CYCoefficient
        {
            get { return Model.CYCoefficient; }
            set
            {
                if (Model.CYCoefficient != value)
                {
                    Model.CYCoefficient = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "CYCoefficient", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CYCoefficient);
                }
            }
        }

        public string InitialStrainYUnit
        {
            get { return Model.InitialStrainYUnit; }
            set
            {
                if (Model.InitialStrainYUnit != value)
                {
                    Model.InitialStrainYUnit = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "InitialStrainYUnit", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Re-raises the Y strain for the same reason as the X unit setter.
                    RaisePropertyChanged(() => InitialStrainY);
                    RaisePropertyChanged(() => InitialStrainYUnit);
                }
            }
        }

        /// <summary>
        /// Nothing in the Z setters checks the space type, so Z values can still be changed and
        /// scripted while Visibility3D keeps their controls collapsed.
        /// </summary>
        public bool ActivateInitialStrainZ
        {
            get { return Model.ActivateInitialStrainZ; }
            set
            {
                if (Model.ActivateInitialStrainZ != value)
                {
                    Model.ActivateInitialStrainZ = value;

                    var tuple = new Tuple<AmCondition, string, object>(Model, "ActivateInitialStrainZ", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateInitialStrainX);
                    RaisePropertyChanged(() => ActivateInitialStrainY);
                    RaisePropertyChanged(() => ActivateInitialStrainZ);
                    RaisePropertyChanged(() => InitialStrainZ);
                    RaisePropertyChanged(() => LinearArrayZVisibility);
                }
            }
        }

        public double InitialStrainZ
        {
            get { return Model.InitialStrainZ; }
            set
            {
                if (Model.InitialStrainZ != value)
                {
                    Model.InitialStrainZ = value;

                    var tuple = new Tuple<AmCondition, string, object>(Model, "InitialStrainZ", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialStrainZ);
                }
            }
        }

        /// <summary>
        /// The Z linear-array switch raises the same notifications as the X and Y switches, with
        /// LinearArrayZVisibility and the shared CoordinateUnitsVisibility.
        /// </summary>
        public bool ActivateLinearArrayZ
        {
            get { return Model.ActivateLinearArrayZ; }
            set
            {
                if (Model.ActivateLinearArrayZ != value)
                {
                    Model.ActivateLinearArrayZ = value;

                    var tuple = new Tuple<AmCondition, string, object>(Model, "ActivateLinearArrayZ", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateLinearArrayZ);
                    RaisePropertyChanged(() => LinearArrayZVisibility);
                    RaisePropertyChanged(() => CoordinateUnitsVisibility);
                }
            }
        }

        /// <summary>
        /// The Z constant and the AZCoefficient, BZCoefficient and CZCoefficient properties below
        /// follow the X pattern with the Z model members.
        /// </summary>
        public double KZConstant
        {
            get { return Model.KZConstant; }
            set
            {
                if (Model.KZConstant != value)
                {
                    Model.KZConstant = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "KZConstant", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => KZConstant);
                }
            }
        }

        public double AZCoefficient
        {
            get { return Model.AZCoefficient; }
            set
            {
                if (Model.AZCoefficient != value)
                {
                    Model.AZCoefficient = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "AZCoefficient", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => AZCoefficient);
                }
            }
        }

        public double BZCoefficient
        {
            get { return Model.BZCoefficient; }
            set
            {
                if (Model.BZCoefficient != value)
                {
                    Model.BZCoefficient = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "BZCoefficient", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => BZCoefficient);
                }
            }
        }

        public double CZCoefficient
        {
            get { return Model.CZCoefficient; }
            set
            {
                if (Model.CZCoefficient != value)
                {
                    Model.CZCoefficient = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "CZCoefficient", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CZCoefficient);
                }
            }
        }

        /// <summary>
        /// The Z unit setter behaves like the X and Y unit setters and is not limited by the space
        /// type.
        /// </summary>
        public string InitialStrainZUnit
        {
            get { return Model.InitialStrainZUnit; }
            set
            {
                if (Model.InitialStrainZUnit != value)
                {
                    Model.InitialStrainZUnit = value;

                    var tuple = new Tuple<AmCondition, string, object>(this.Model, "InitialStrainZUnit", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Re-raises the Z strain for the same reason as the X unit setter.
                    RaisePropertyChanged(() => InitialStrainZ);
                    RaisePropertyChanged(() => InitialStrainZUnit);
                }
            }
        }

        /// <summary>
        /// One unit setting serves the linear-array coefficients of all three axes.
        /// </summary>
        public string CoordinateUnits
        {
            // The setter does not check whether any linear array is on, so the unit can change
            // while CoordinateUnitsVisibility is Collapsed.
            get { return Model.CoordinateUnits; }
            set
            {
                // String comparison is by value. A change from null to the empty string still
                // counts as a change and is recorded.
                if (Model.CoordinateUnits != value)
                {
                    Model.CoordinateUnits = value;

                    var tuple = new Tuple<AmCondition, string, object>(Model, "CoordinateUnits", value);
                    var script = BoundaryConditionEditCommand.Instance.ToScript(tuple);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Only CoordinateUnits itself is raised, because its visibility depends on the
                    // linear-array flags and not on the unit text.
                    RaisePropertyChanged(() => CoordinateUnits);
                }
            }
        }

        /// <summary>
        /// Evaluated only when read. No setter here raises it, so a change of
        /// PreProject.Instance.SpaceType after binding is not reflected until the bindings re-read
        /// it.
        /// </summary>
        public GridLength ColumnWidth
        {
            get
            {
                // In 3D the column takes star-sized space shared with the Z column; otherwise it
                // sizes to its content.
                if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                {
                    // A star factor of 1 takes an equal share of the remaining grid width with any
                    // other 1-star columns, so the column stretches with the panel.
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    // Auto makes the column only as wide as its content needs.
                    return GridLength.Auto;
                }
            }
        }

        /// <summary>
        /// Like ColumnWidth, this is computed on each read, and no setter in this class raises a
        /// notification for it.
        /// </summary>
        public Visibility Visibility3D
        {
            get
            {
                // Z-axis fields are collapsed in any space type other than ThreeDim. The Z values
                // stay in the model and in the script history while hidden.
                if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Worked cases: strain on with linear array off gives Collapsed, both on gives Visible,
        /// and strain off with linear array on gives Collapsed. Only the X activate setter and the
        /// X linear-array setter raise this property.
        /// </summary>
        public Visibility LinearArrayXVisibility
        {
            get
            {
                // Both flags must be set. Turning the linear array on for an axis whose strain is
                // off keeps the fields hidden, but the model still holds the flag, and it shows
                // again once the strain is activated.
                if (this.Model.ActivateInitialStrainX == true && this.Model.ActivateLinearArrayX == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The same rule applies to Y: both Y flags read from the model must be true. Only the Y
        /// activate setter and the Y linear-array setter raise it.
        /// </summary>
        public Visibility LinearArrayYVisibility
        {
            get
            {
                if (this.Model.ActivateInitialStrainY == true && this.Model.ActivateLinearArrayY == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The same rule applies to Z, independent of Visibility3D. In a project that is not
        /// Atena3D, this can report Visible while Visibility3D is Collapsed, and which one takes
        /// effect depends on how the view binds them.
        /// </summary>
        public Visibility LinearArrayZVisibility
        {
            get
            {
                if (this.Model.ActivateInitialStrainZ == true && this.Model.ActivateLinearArrayZ == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Only the three linear-array setters raise this property. Example: X linear array on with
        /// Y and Z off gives Visible, and all three off gives Collapsed.
        /// </summary>
        public Visibility CoordinateUnitsVisibility
        {
            get
            {
                // Reads the view-model properties, which read the model, so the result matches the
                // three linear-array flags. It ignores the activate-strain flags: coordinate units
                // stay visible while any linear array is on, even if that axis's strain is
                // switched off.
                if (this.ActivateLinearArrayX == true || this.ActivateLinearArrayY == true || this.ActivateLinearArrayZ == true)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }
    }
}
