/*
 * Exposes one initial stress condition's settings for the X, Y and Z axes to a WPF view, with no
 * state of its own: every getter reads straight from the wrapped model. Each setter runs the same
 * sequence: skip if unchanged, write the model, record an edit script with the boundary-condition
 * edit command in the global script history, then raise change notifications. The visibility and
 * width properties are read-only values derived from the model's flags and the project's space
 * type. They refresh only when a flag setter raises a notification for them, so the notification
 * lists in the setters must match what each derived getter reads.
 */
using System;
using System.Windows;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Wraps an AmInitialStress held by the base condition view model; all edits go through the
    /// setters below so each one is written to the model and recorded as a script.
    /// </summary>
    public sealed class AmInitialStressViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// The stress object is handed to the base as its condition, and Model later casts it back,
        /// so this constructor is what keeps that cast non-null.
        /// </summary>
        public AmInitialStressViewModel(AmInitialStress stress, AmConditionsViewModel parentViewModel) : base(stress, parentViewModel)
        {
        }

        /// <summary>
        /// Uses "as", so it would yield null for any condition that is not an AmInitialStress, and
        /// every accessor here dereferences it without a check.
        /// </summary>
        public AmInitialStress Model => Condition as AmInitialStress;

        /// <summary>
        /// Switches initial stress on or off for the X axis; LinearArrayXVisibility reads this
        /// flag, which is why the setter notifies it.
        /// </summary>
        public bool ActivateInitialStressX
        {
            get { return Model.ActivateInitialStressX; }
            set
            {
                // The equality guard means a binding that writes back the value it just read
                // records no script and raises no notifications.
                if (Model.ActivateInitialStressX != value)
                {
                    Model.ActivateInitialStressX = value;
                    // The edited property is named by a string literal, so renaming the property
                    // does not update the name that goes into the script.
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateInitialStressX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // After any one axis flag changes, all three activation flags are
                    // re-announced, so the view re-reads the X, Y and Z states together.
                    RaisePropertyChanged(() => ActivateInitialStressX);
                    RaisePropertyChanged(() => ActivateInitialStressY);
                    RaisePropertyChanged(() => ActivateInitialStressZ);
                    RaisePropertyChanged(() => InitialStressX);
                    // Needed because LinearArrayXVisibility depends on this flag; without it the
                    // linear array fields would keep their old visibility.
                    RaisePropertyChanged(() => LinearArrayXVisibility);
                }
            }
        }

        /// <summary>
        /// Stress value for the X axis; the double comparison is exact, so 1.0 then 1.0000001
        /// counts as a change and records a second script, and NaN never equals itself, so
        /// assigning NaN always records one.
        /// </summary>
        public double InitialStressX
        {
            get { return Model.InitialStressX; }
            set
            {
                if (Model.InitialStressX != value)
                {
                    Model.InitialStressX = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitialStressX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialStressX);
                }
            }
        }

        /// <summary>
        /// Turns the linear array option on or off for X. It feeds both LinearArrayXVisibility and
        /// CoordinateUnitsVisibility, so both are notified along with the flag.
        /// </summary>
        public bool ActivateLinearArrayX
        {
            get { return Model.ActivateLinearArrayX; }
            set
            {
                if (Model.ActivateLinearArrayX != value)
                {
                    Model.ActivateLinearArrayX = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateLinearArrayX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateLinearArrayX);
                    RaisePropertyChanged(() => LinearArrayXVisibility);
                    RaisePropertyChanged(() => CoordinateUnitsVisibility);
                }
            }
        }

        /// <summary>
        /// KXConstant and the three X coefficients below only write and record themselves. No
        /// derived property here reads them, so each raises only its own notification.
        /// </summary>
        public double KXConstant
        {
            get { return Model.KXConstant; }
            set
            {
                if (Model.KXConstant != value)
                {
                    Model.KXConstant = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "KXConstant", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => KXConstant);
                }
            }
        }

        public double AXCoefficient
        {
            get { return Model.AXCoefficient; }
            set
            {
                if (Model.AXCoefficient != value)
                {
                    Model.AXCoefficient = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AXCoefficient", value));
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
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "BXCoefficient", value));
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
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "CXCoefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CXCoefficient);
                }
            }
        }

        /// <summary>
        /// The unit setter also announces InitialStressX, so any binding on the stress value
        /// re-reads Model.InitialStressX after the unit changes. This class converts nothing
        /// itself.
        /// </summary>
        public string InitialStressXUnit
        {
            get { return Model.InitialStressXUnit; }
            set
            {
                if (Model.InitialStressXUnit != value)
                {
                    Model.InitialStressXUnit = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitialStressXUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialStressX);
                    RaisePropertyChanged(() => InitialStressXUnit);
                }
            }
        }

        /// <summary>
        /// Y counterpart of ActivateInitialStressX. It likewise re-announces all three activation
        /// flags, plus the Y stress value and LinearArrayYVisibility.
        /// </summary>
        public bool ActivateInitialStressY
        {
            get { return Model.ActivateInitialStressY; }
            set
            {
                if (Model.ActivateInitialStressY != value)
                {
                    Model.ActivateInitialStressY = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateInitialStressY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateInitialStressX);
                    RaisePropertyChanged(() => ActivateInitialStressY);
                    RaisePropertyChanged(() => ActivateInitialStressZ);
                    RaisePropertyChanged(() => InitialStressY);
                    // LinearArrayYVisibility needs both this flag and ActivateLinearArrayY to be
                    // true, so changing either one must raise it.
                    RaisePropertyChanged(() => LinearArrayYVisibility);
                }
            }
        }

        public double InitialStressY
        {
            get { return Model.InitialStressY; }
            set
            {
                if (Model.InitialStressY != value)
                {
                    Model.InitialStressY = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitialStressY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialStressY);
                }
            }
        }

        /// <summary>
        /// Like the X version, this also raises CoordinateUnitsVisibility, because that property is
        /// visible whenever any axis has its linear array switched on.
        /// </summary>
        public bool ActivateLinearArrayY
        {
            get { return Model.ActivateLinearArrayY; }
            set
            {
                if (Model.ActivateLinearArrayY != value)
                {
                    Model.ActivateLinearArrayY = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateLinearArrayY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateLinearArrayY);
                    RaisePropertyChanged(() => LinearArrayYVisibility);
                    RaisePropertyChanged(() => CoordinateUnitsVisibility);
                }
            }
        }

        /// <summary>
        /// KYConstant and the Y coefficients follow the same write, record and notify-self pattern
        /// as their X counterparts.
        /// </summary>
        public double KYConstant
        {
            get { return Model.KYConstant; }
            set
            {
                if (Model.KYConstant != value)
                {
                    Model.KYConstant = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "KYConstant", value));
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
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AYCoefficient", value));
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
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "BYCoefficient", value));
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
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "CYCoefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CYCoefficient);
                }
            }
        }

        /// <summary>
        /// Changing the Y unit re-announces InitialStressY as well as the unit, mirroring the X
        /// unit setter.
        /// </summary>
        public string InitialStressYUnit
        {
            get { return Model.InitialStressYUnit; }
            set
            {
                if (Model.InitialStressYUnit != value)
                {
                    Model.InitialStressYUnit = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitialStressYUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialStressY);
                    RaisePropertyChanged(() => InitialStressYUnit);
                }
            }
        }

        /// <summary>
        /// Z counterpart of the activation setters. Note that Visibility3D does not depend on this
        /// flag, so no 3D-only visibility is refreshed here.
        /// </summary>
        public bool ActivateInitialStressZ
        {
            get { return Model.ActivateInitialStressZ; }
            set
            {
                if (Model.ActivateInitialStressZ != value)
                {
                    Model.ActivateInitialStressZ = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateInitialStressZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateInitialStressX);
                    RaisePropertyChanged(() => ActivateInitialStressY);
                    RaisePropertyChanged(() => ActivateInitialStressZ);
                    RaisePropertyChanged(() => InitialStressZ);
                    // Without this notification the Z linear array fields would not follow the Z
                    // activation flag.
                    RaisePropertyChanged(() => LinearArrayZVisibility);
                }
            }
        }

        public double InitialStressZ
        {
            get { return Model.InitialStressZ; }
            set
            {
                if (Model.InitialStressZ != value)
                {
                    Model.InitialStressZ = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitialStressZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialStressZ);
                }
            }
        }

        /// <summary>
        /// Raises CoordinateUnitsVisibility for the same reason as the X and Y linear array
        /// setters. A new axis added here would need the same notification list.
        /// </summary>
        public bool ActivateLinearArrayZ
        {
            get { return Model.ActivateLinearArrayZ; }
            set
            {
                if (Model.ActivateLinearArrayZ != value)
                {
                    Model.ActivateLinearArrayZ = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateLinearArrayZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => ActivateLinearArrayZ);
                    RaisePropertyChanged(() => LinearArrayZVisibility);
                    RaisePropertyChanged(() => CoordinateUnitsVisibility);
                }
            }
        }

        /// <summary>
        /// KZConstant and the Z coefficients repeat the self-only notification pattern, since
        /// nothing derived reads them.
        /// </summary>
        public double KZConstant
        {
            get { return Model.KZConstant; }
            set
            {
                if (Model.KZConstant != value)
                {
                    Model.KZConstant = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "KZConstant", value));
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
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "AZCoefficient", value));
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
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "BZCoefficient", value));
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
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "CZCoefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CZCoefficient);
                }
            }
        }

        /// <summary>
        /// Changing the Z unit also refreshes InitialStressZ so its binding re-reads the model
        /// value.
        /// </summary>
        public string InitialStressZUnit
        {
            get { return Model.InitialStressZUnit; }
            set
            {
                if (Model.InitialStressZUnit != value)
                {
                    Model.InitialStressZUnit = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "InitialStressZUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialStressZ);
                    RaisePropertyChanged(() => InitialStressZUnit);
                }
            }
        }

        /// <summary>
        /// A single coordinate unit is shared by all three axes. Its visibility comes from
        /// CoordinateUnitsVisibility, so this setter needs to notify only itself.
        /// </summary>
        public string CoordinateUnits
        {
            get { return Model.CoordinateUnits; }
            set
            {
                if (Model.CoordinateUnits != value)
                {
                    Model.CoordinateUnits = value;
                    string script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "CoordinateUnits", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => CoordinateUnits);
                }
            }
        }

        /// <summary>
        /// Read from the PreProject singleton on every get. In 3D the column takes a star share of
        /// the space, and otherwise it sizes to its content. No notification is raised here when
        /// the space type changes, so a binding shows the new width only when it re-reads.
        /// </summary>
        public GridLength ColumnWidth
        {
            get { return PreProject.Instance.SpaceType != SpaceType.Atena3D ? GridLength.Auto : new GridLength(1, GridUnitType.Star); }
        }

        /// <summary>
        /// Collapsed for any space type other than Atena3D. Like ColumnWidth, it has no change
        /// notification of its own in this class.
        /// </summary>
        public Visibility Visibility3D
        {
            get { return PreProject.Instance.SpaceType != SpaceType.Atena3D ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Reads the model flags directly. Example: initial stress X on with linear array X off
        /// gives Collapsed; with both on it gives Visible.
        /// </summary>
        public Visibility LinearArrayXVisibility
        {
            get { return !Model.ActivateInitialStressX || !Model.ActivateLinearArrayX ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Same rule for the Y axis: the linear array fields appear only when both Y flags are
        /// true.
        /// </summary>
        public Visibility LinearArrayYVisibility
        {
            get { return !Model.ActivateInitialStressY || !Model.ActivateLinearArrayY ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Same rule for the Z axis. It is refreshed by both the ActivateInitialStressZ and
        /// ActivateLinearArrayZ setters.
        /// </summary>
        public Visibility LinearArrayZVisibility
        {
            get { return !Model.ActivateInitialStressZ || !Model.ActivateLinearArrayZ ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Unlike the per-axis visibilities, this ignores the initial stress activation flags.
        /// Example: with only ActivateLinearArrayZ true and Z stress itself off, the coordinate
        /// units still show, which is why only the linear array setters raise this property.
        /// </summary>
        public Visibility CoordinateUnitsVisibility
        {
            get
            {
                if (ActivateLinearArrayX || ActivateLinearArrayY || ActivateLinearArrayZ) { return Visibility.Visible; }
                return Visibility.Collapsed;
            }
        }
    }
}
