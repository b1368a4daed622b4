/*
 * Wraps one AmLoadForce condition for a WPF editor. Each getter reads straight from the model.
 * Each setter writes the model, turns the edit into a script line through
 * BoundaryConditionEditCommand or BoundaryConditionVectorSetCommand, adds that line to the shared
 * ScriptManager history, and then raises notifications for every bound property whose shown value
 * may have moved. The layout properties (column widths, visibilities, enabled flags) keep no state
 * of their own: each read works them out again from the selected coordinate system, the activation
 * flags and the project-wide PreProject.Instance.SpaceType. SelectedCoordinateSystem is the hub,
 * because its setter can switch the calculator and the Z component off through their own setters
 * before it records its own step, and it then refreshes every layout property. The list of
 * coordinate system choices and the working copy of the direction vector are both fixed once, in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Localization;
using System.Windows;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// View model for one force load condition. Every setter follows the same order: write the
    /// value to the model, record the change as a script step with executeOnAdd set, then raise
    /// change notifications for the edited property and for every property whose displayed value
    /// depends on it. A setter skips all three steps when the new value equals the stored one, so
    /// setting an unchanged value adds no script step and raises no notification.
    /// </summary>
    public sealed class AmLoadForceViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Working copy of the direction vector. The three component setters each change one field
        /// of this copy and then assign the whole vector back to the model, so the other two
        /// components come from this copy rather than from the model.
        /// </summary>
        private CcVector3d _vectorV1;

        /// <summary>
        /// The condition goes to the base, and Model later reads it back through the base's
        /// Condition property. The force argument is used again only for the vector copy below,
        /// which is read from the argument rather than through Model.
        /// </summary>
        public AmLoadForceViewModel(AmLoadForce force, AmConditionsViewModel parentViewModel)
            : base(force, parentViewModel)
        {
            // Must run after the base constructor, because it reads Model, which is available only
            // once the base has stored the condition.
            this.PrepareEnums();
            // The copy is taken once, here. If the model's vector is changed by anything other
            // than these setters, the next component edit writes the stale copy back and
            // overwrites the other two components.
            _vectorV1 = force.VectorV1;
        }

        /// <summary>
        /// This is a typed view of the base condition, cast again on every access and not cached.
        /// Every getter, setter and layout property below goes through it, so they all see the same
        /// object.
        /// </summary>
        public AmLoadForce Model
        {
            get
            {
                // The "as" cast gives null if the stored condition is not an AmLoadForce, and
                // every member below would then throw on first use.
                return Condition as AmLoadForce;
            }
        }

        /// <summary>
        /// Filled once, in the constructor, from the subject type and space type at that moment. A
        /// later change of space type does not refresh the list.
        /// </summary>
        public List<LocalizedEnumItem> CoordinateSystems { get; private set; }

        /// <summary>
        /// Bound to the coordinate system picker, whose items come from CoordinateSystems. The
        /// getter reads the model on every call, so a change made to the model by other code shows
        /// here only after a notification for this property is raised.
        /// </summary>
        public BcCoordinateSystem SelectedCoordinateSystem
        {
            get
            {
                return Model.CoordinateSystem;
            }
            set
            {
                // This equality check is what stops a binding that writes the same value back from
                // adding a duplicate script step.
                if (Model.CoordinateSystem != value)
                {
                    // The model is written before anything else, so the calculator and Z steps
                    // below, and every getter read during the notifications that follow, already
                    // see the new system.
                    Model.CoordinateSystem = value;
                    // Nt, ParX and Z switch the calculator off. The calculator is shown only for
                    // ParCs and ParSs (see CalculatorVisibility), and this goes through the
                    // ActivateCalculator setter, so it records its own script step before the
                    // coordinate system step below.
                    switch (value)
                    {
                        // Local, Projection and Global are the only values that switch the
                        // calculator off. GlobalLinear, LocalLinear and any value not listed here
                        // fall through the switch and leave ActivateCalculator as it was.
                        case BcCoordinateSystem.Local:
                        case BcCoordinateSystem.Projection:
                        case BcCoordinateSystem.Global:
                            // When the calculator is already off, this does nothing, because the
                            // ActivateCalculator setter returns early on an equal value. Only a
                            // real change adds a step and refreshes CalculatorEnabled.
                            this.ActivateCalculator = false;
                            break;
                    }

                    // Outside volumetric space the Z component is switched off on every coordinate
                    // system change, whatever system was chosen. Assigning the field directly
                    // keeps its script step out of the history, so only the coordinate system
                    // change is recorded for it.
                    if (PreProject.Instance.SpaceType != SpaceType.Atena3D)
                    {
                        // This assignment runs the ActivateForceZ setter. If Z was on, the setter
                        // records its own ActivateForceZ step ahead of the coordinate system step
                        // and raises the Z notifications itself. If Z was already off, it does
                        // nothing, and only the explicit notification below fires.
                        this.ActivateForceZ = false;
                        // The Z checkbox needs this notification because the assignment above does
                        // not go through the ActivateForceZ setter, which would raise it.
                        this.RaisePropertyChanged(() => this.ActivateForceZ);
                    }

                    // Recorded after the model is written. The step is executed as it is added, so
                    // the change is applied a second time through the script, and replaying the
                    // history reproduces the choice.
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.CoordinateSystem), value));
                    // Example: outside Atena3D, with the calculator and Z both on, switching from
                    // GlobalLinear to Local adds three steps in this order: ActivateCalculator
                    // false, ActivateForceZ false, then CoordinateSystem Local. Switching to
                    // GlobalLinear under the same conditions adds two steps: ActivateForceZ false,
                    // then CoordinateSystem.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);

                    // Refreshes the picker itself. This matters when the value came from code
                    // rather than from the picker, where the control would otherwise keep showing
                    // the old choice.
                    this.RaisePropertyChanged(() => this.SelectedCoordinateSystem);
                    // The coefficient and force values are refreshed only when the new system is
                    // ParCs or ParSs. Switching away from those systems leaves the bound values as
                    // they were last shown.
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        // The twelve notifications run in three groups, one per axis, each listing
                        // the three coefficients and then the force. The per-axis setters below
                        // use the same groups.
                        this.RaisePropertyChanged(() => this.F1XCoefficient);
                        this.RaisePropertyChanged(() => this.F2XCoefficient);
                        this.RaisePropertyChanged(() => this.F3XCoefficient);
                        this.RaisePropertyChanged(() => this.ForceX);

                        this.RaisePropertyChanged(() => this.F1YCoefficient);
                        this.RaisePropertyChanged(() => this.F2YCoefficient);
                        this.RaisePropertyChanged(() => this.F3YCoefficient);
                        this.RaisePropertyChanged(() => this.ForceY);

                        this.RaisePropertyChanged(() => this.F1ZCoefficient);
                        this.RaisePropertyChanged(() => this.F2ZCoefficient);
                        this.RaisePropertyChanged(() => this.F3ZCoefficient);
                        this.RaisePropertyChanged(() => this.ForceZ);
                    }

                    // Every layout property below depends on the coordinate system, so each needs
                    // a notification when it changes.
                    this.RaisePropertyChanged(() => this.VectorV1Visibility);
                    // CalculatorEnabled is not raised here, because it depends only on
                    // ActivateCalculator, and that setter raises it when the switch above changes
                    // the flag.
                    this.RaisePropertyChanged(() => this.CalculatorVisibility);
                    this.RaisePropertyChanged(() => this.SpaceTypeVisibility);
                    this.RaisePropertyChanged(() => this.ForceXVisibility);
                    this.RaisePropertyChanged(() => this.ForceYVisibility);
                    this.RaisePropertyChanged(() => this.ForceZVisibility);
                    // ColumnWidth and ColumnWidth_Z are refreshed here. ForceXColumnWidth,
                    // ForceYColumnWidth and ForceZColumnWidth are not, because those read only the
                    // activation flags, which this setter changes only for Z, through the
                    // ActivateForceZ setter.
                    this.RaisePropertyChanged(() => this.ColumnWidth);
                    this.RaisePropertyChanged(() => this.ColumnWidth_Z);
                    this.RaisePropertyChanged(() => this.CoordinateVisibility);
                    this.RaisePropertyChanged(() => this.Visibility3D_X);
                    this.RaisePropertyChanged(() => this.Visibility3D_Y);
                    this.RaisePropertyChanged(() => this.Visibility3D_Z);
                }
            }
        }

        /// <summary>
        /// Edits one part of a three-part direction vector. The Y and Z setters below repeat the
        /// same steps with their own field and axis letter.
        /// </summary>
        public double VectorV1_X
        {
            get
            {
                // Reads the model, not _vectorV1, so the box shows the model's vector even where
                // the two differ.
                return Model.VectorV1.X;
            }
            set
            {
                // Compares against the working copy rather than the model, so whether a change is
                // detected depends on that copy being in step with the model.
                if (_vectorV1.X != value)
                {
                    _vectorV1.X = value;
                    // The whole vector is assigned back, which suits a value-type vector whose
                    // fields cannot be changed in place on the model.
                    Model.VectorV1 = _vectorV1;

                    // The vector command records only the single component that changed, named by
                    // its lowercase axis letter.
                    string script = BoundaryConditionVectorSetCommand.Instance.ToScript(new Tuple<AmCondition, string, string, double>(Model, nameof(Model.VectorV1), "x", value));
                    // Example: changing X from 0 to 1 adds one step that carries VectorV1, "x" and
                    // 1. The Y and Z values are not part of that step.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);

                    // All three components are refreshed because the model receives a whole new
                    // vector.
                    this.RaisePropertyChanged(() => this.VectorV1_X);
                    // The other two components are also refreshed, even though only X was edited.
                    this.RaisePropertyChanged(() => this.VectorV1_Y);
                    this.RaisePropertyChanged(() => this.VectorV1_Z);
                }
            }
        }

        /// <summary>
        /// Same steps as VectorV1_X, applied to the Y component.
        /// </summary>
        public double VectorV1_Y
        {
            get
            {
                return Model.VectorV1.Y;
            }
            set
            {
                if (_vectorV1.Y != value)
                {
                    _vectorV1.Y = value;
                    Model.VectorV1 = _vectorV1;

                    // The axis letter is lowercase: the three vector setters pass "x", "y" and
                    // "z", and these are the only axis names the vector command receives from this
                    // class.
                    string script = BoundaryConditionVectorSetCommand.Instance.ToScript(new Tuple<AmCondition, string, string, double>(Model, nameof(Model.VectorV1), "y", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);

                    this.RaisePropertyChanged(() => this.VectorV1_X);
                    this.RaisePropertyChanged(() => this.VectorV1_Y);
                    this.RaisePropertyChanged(() => this.VectorV1_Z);
                }
            }
        }

        /// <summary>
        /// Same steps as VectorV1_X, applied to the Z component. The setter has no space type
        /// check, so Z can be stored even where VectorV1Visibility is Collapsed.
        /// </summary>
        public double VectorV1_Z
        {
            get
            {
                return Model.VectorV1.Z;
            }
            set
            {
                if (_vectorV1.Z != value)
                {
                    _vectorV1.Z = value;
                    // The whole working copy is assigned, so X and Y go back to the model as the
                    // copy holds them.
                    Model.VectorV1 = _vectorV1;

                    string script = BoundaryConditionVectorSetCommand.Instance.ToScript(new Tuple<AmCondition, string, string, double>(Model, nameof(Model.VectorV1), "z", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);

                    this.RaisePropertyChanged(() => this.VectorV1_X);
                    this.RaisePropertyChanged(() => this.VectorV1_Y);
                    this.RaisePropertyChanged(() => this.VectorV1_Z);
                }
            }
        }

        /// <summary>
        /// Switches the X component on or off. ForceXVisibility and ForceXColumnWidth are worked
        /// out from this flag on every read and have no storage of their own.
        /// </summary>
        public bool ActivateForceX
        {
            get
            {
                return Model.ActivateForceX;
            }
            set
            {
                if (Model.ActivateForceX != value)
                {
                    // The flag is written before the script step and the notifications, so the
                    // getters read during those notifications return the new value.
                    Model.ActivateForceX = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateForceX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);

                    // Switching one component on or off refreshes all three checkboxes and the
                    // value of this component.
                    this.RaisePropertyChanged(() => this.ActivateForceX);
                    this.RaisePropertyChanged(() => this.ActivateForceY);
                    this.RaisePropertyChanged(() => this.ActivateForceZ);
                    this.RaisePropertyChanged(() => this.ForceX);
                    this.RaisePropertyChanged(() => this.ForceXVisibility);
                    // In ParCs and ParSs the coefficients of this component and all three column
                    // widths are refreshed, since the widths follow the activation flags and the
                    // layout is proportional only in those systems.
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1XCoefficient);
                        this.RaisePropertyChanged(() => this.F2XCoefficient);
                        this.RaisePropertyChanged(() => this.F3XCoefficient);
                        // Example: under GlobalLinear, turning X off makes ForceXColumnWidth Auto
                        // while Y and Z keep 1*, so their columns take the freed space. Under
                        // Local, Projection or Global, this setter does not refresh the column
                        // widths.
                        this.RaisePropertyChanged(() => this.ForceXColumnWidth);
                        this.RaisePropertyChanged(() => this.ForceYColumnWidth);
                        this.RaisePropertyChanged(() => this.ForceZColumnWidth);
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as ActivateForceX, for Y: the Y force, its visibility and, under GlobalLinear
        /// or LocalLinear, the Y coefficients and all three column widths.
        /// </summary>
        public bool ActivateForceY
        {
            get
            {
                return Model.ActivateForceY;
            }
            set
            {
                if (Model.ActivateForceY != value)
                {
                    // The flag is written first, so ForceYVisibility and ForceYColumnWidth read
                    // the new flag when their notifications fire.
                    Model.ActivateForceY = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateForceY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);

                    this.RaisePropertyChanged(() => this.ActivateForceX);
                    this.RaisePropertyChanged(() => this.ActivateForceY);
                    this.RaisePropertyChanged(() => this.ActivateForceZ);
                    this.RaisePropertyChanged(() => this.ForceY);
                    this.RaisePropertyChanged(() => this.ForceYVisibility);
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1YCoefficient);
                        this.RaisePropertyChanged(() => this.F2YCoefficient);
                        this.RaisePropertyChanged(() => this.F3YCoefficient);
                        this.RaisePropertyChanged(() => this.ForceXColumnWidth);
                        this.RaisePropertyChanged(() => this.ForceYColumnWidth);
                        this.RaisePropertyChanged(() => this.ForceZColumnWidth);
                    }
                }
            }
        }

        /// <summary>
        /// Besides the user, the SelectedCoordinateSystem setter also sets this to false outside
        /// Atena3D, so a coordinate system change can add a step for this property.
        /// </summary>
        public bool ActivateForceZ
        {
            get
            {
                return Model.ActivateForceZ;
            }
            set
            {
                if (Model.ActivateForceZ != value)
                {
                    // Written before recording, so the history shows the change as it already
                    // stands in the model.
                    Model.ActivateForceZ = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateForceZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);

                    this.RaisePropertyChanged(() => this.ActivateForceX);
                    this.RaisePropertyChanged(() => this.ActivateForceY);
                    this.RaisePropertyChanged(() => this.ActivateForceZ);
                    this.RaisePropertyChanged(() => this.ForceZ);
                    this.RaisePropertyChanged(() => this.ForceZVisibility);
                    // Under GlobalLinear or LocalLinear, all three column widths are refreshed,
                    // because the width of each column depends only on its own flag, but the grid
                    // shares its space among the 1* columns.
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1ZCoefficient);
                        this.RaisePropertyChanged(() => this.F2ZCoefficient);
                        this.RaisePropertyChanged(() => this.F3ZCoefficient);
                        this.RaisePropertyChanged(() => this.ForceXColumnWidth);
                        this.RaisePropertyChanged(() => this.ForceYColumnWidth);
                        this.RaisePropertyChanged(() => this.ForceZColumnWidth);
                    }
                }
            }
        }

        /// <summary>
        /// Besides the user, the SelectedCoordinateSystem setter also sets this to false for Local,
        /// Projection and Global.
        /// </summary>
        public bool ActivateCalculator
        {
            get
            {
                return Model.ActivateCalculator;
            }
            set
            {
                if (Model.ActivateCalculator != value)
                {
                    Model.ActivateCalculator = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateCalculator), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);

                    this.RaisePropertyChanged(() => this.ActivateCalculator);
                    // CalculatorEnabled is worked out from this flag, and this is the only place
                    // in the class that raises it.
                    this.RaisePropertyChanged(() => this.CalculatorEnabled);
                }
            }
        }

        /// <summary>
        /// One of three coefficients for the X component. In ParCs or ParSs all three coefficients
        /// are refreshed on every edit, because the model may work them out from one another.
        /// ForceX is always refreshed.
        /// </summary>
        public double F1XCoefficient
        {
            get
            {
                return Model.F1XCoefficient;
            }
            set
            {
                // The comparison is exact floating-point equality, so even a tiny difference, such
                // as 0.1 against 0.1000001, counts as a change and adds a script step.
                if (Model.F1XCoefficient != value)
                {
                    Model.F1XCoefficient = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F1XCoefficient), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // Outside GlobalLinear and LocalLinear, this coefficient's own box is not
                    // refreshed after the edit, and only ForceX is.
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1XCoefficient);
                        this.RaisePropertyChanged(() => this.F2XCoefficient);
                        this.RaisePropertyChanged(() => this.F3XCoefficient);
                    }
                    // ForceX is refreshed whatever the coordinate system, after the coefficient
                    // notifications.
                    this.RaisePropertyChanged(() => this.ForceX);
                }
            }
        }

        /// <summary>
        /// The second X coefficient, with the same steps and refresh rules as F1XCoefficient.
        /// </summary>
        public double F2XCoefficient
        {
            get
            {
                return Model.F2XCoefficient;
            }
            set
            {
                if (Model.F2XCoefficient != value)
                {
                    // Written before the script step, matching every other setter in the class.
                    Model.F2XCoefficient = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F2XCoefficient), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1XCoefficient);
                        this.RaisePropertyChanged(() => this.F2XCoefficient);
                        this.RaisePropertyChanged(() => this.F3XCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceX);
                }
            }
        }

        /// <summary>
        /// The third X coefficient, with the same steps and refresh rules as F1XCoefficient.
        /// </summary>
        public double F3XCoefficient
        {
            get
            {
                return Model.F3XCoefficient;
            }
            set
            {
                if (Model.F3XCoefficient != value)
                {
                    Model.F3XCoefficient = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F3XCoefficient), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // Example: under Global, an edit here refreshes only ForceX. Under
                    // LocalLinear, it refreshes all three X coefficients, then ForceX.
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1XCoefficient);
                        this.RaisePropertyChanged(() => this.F2XCoefficient);
                        this.RaisePropertyChanged(() => this.F3XCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceX);
                }
            }
        }

        /// <summary>
        /// Editing the force value in ParCs or ParSs refreshes the three X coefficients, because
        /// the model may derive them from this value.
        /// </summary>
        public double ForceX
        {
            get
            {
                return Model.ForceX;
            }
            set
            {
                // Under GlobalLinear or LocalLinear, the three X coefficients are refreshed before
                // ForceX itself. In any other system, only ForceX is refreshed.
                if (Model.ForceX != value)
                {
                    Model.ForceX = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ForceX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1XCoefficient);
                        this.RaisePropertyChanged(() => this.F2XCoefficient);
                        this.RaisePropertyChanged(() => this.F3XCoefficient);
                    }
                    // ForceX is raised last, so the coefficient boxes are refreshed before the
                    // force box.
                    this.RaisePropertyChanged(() => this.ForceX);
                }
            }
        }

        /// <summary>
        /// The Y counterpart of F1XCoefficient: the Y coefficients under GlobalLinear or
        /// LocalLinear, and ForceY in every system.
        /// </summary>
        public double F1YCoefficient
        {
            get
            {
                return Model.F1YCoefficient;
            }
            set
            {
                if (Model.F1YCoefficient != value)
                {
                    Model.F1YCoefficient = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F1YCoefficient), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // The same GlobalLinear and LocalLinear pair used throughout the class decides
                    // whether the Y coefficients are refreshed.
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1YCoefficient);
                        this.RaisePropertyChanged(() => this.F2YCoefficient);
                        this.RaisePropertyChanged(() => this.F3YCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceY);
                }
            }
        }

        /// <summary>
        /// The second Y coefficient, with the same rules as F1YCoefficient.
        /// </summary>
        public double F2YCoefficient
        {
            get
            {
                return Model.F2YCoefficient;
            }
            set
            {
                if (Model.F2YCoefficient != value)
                {
                    Model.F2YCoefficient = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F2YCoefficient), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1YCoefficient);
                        this.RaisePropertyChanged(() => this.F2YCoefficient);
                        this.RaisePropertyChanged(() => this.F3YCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceY);
                }
            }
        }

        /// <summary>
        /// The third Y coefficient, with the same rules as F1YCoefficient.
        /// </summary>
        public double F3YCoefficient
        {
            get
            {
                return Model.F3YCoefficient;
            }
            set
            {
                if (Model.F3YCoefficient != value)
                {
                    Model.F3YCoefficient = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F3YCoefficient), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1YCoefficient);
                        this.RaisePropertyChanged(() => this.F2YCoefficient);
                        this.RaisePropertyChanged(() => this.F3YCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceY);
                }
            }
        }

        /// <summary>
        /// The Y counterpart of ForceX, with the same refresh rules.
        /// </summary>
        public double ForceY
        {
            get
            {
                return Model.ForceY;
            }
            set
            {
                if (Model.ForceY != value)
                {
                    Model.ForceY = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ForceY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // Outside GlobalLinear and LocalLinear, only ForceY is refreshed.
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1YCoefficient);
                        this.RaisePropertyChanged(() => this.F2YCoefficient);
                        this.RaisePropertyChanged(() => this.F3YCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceY);
                }
            }
        }

        /// <summary>
        /// The Z counterpart of F1XCoefficient. It has no space type check, so an edit outside
        /// Atena3D is still stored and recorded.
        /// </summary>
        public double F1ZCoefficient
        {
            get
            {
                return Model.F1ZCoefficient;
            }
            set
            {
                if (Model.F1ZCoefficient != value)
                {
                    Model.F1ZCoefficient = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F1ZCoefficient), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1ZCoefficient);
                        this.RaisePropertyChanged(() => this.F2ZCoefficient);
                        this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// The second Z coefficient, with the same rules as F1ZCoefficient.
        /// </summary>
        public double F2ZCoefficient
        {
            get
            {
                return Model.F2ZCoefficient;
            }
            set
            {
                if (Model.F2ZCoefficient != value)
                {
                    Model.F2ZCoefficient = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F2ZCoefficient), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1ZCoefficient);
                        this.RaisePropertyChanged(() => this.F2ZCoefficient);
                        this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// The third Z coefficient, with the same rules as F1ZCoefficient.
        /// </summary>
        public double F3ZCoefficient
        {
            get
            {
                return Model.F3ZCoefficient;
            }
            set
            {
                if (Model.F3ZCoefficient != value)
                {
                    Model.F3ZCoefficient = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F3ZCoefficient), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1ZCoefficient);
                        this.RaisePropertyChanged(() => this.F2ZCoefficient);
                        this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// When the SelectedCoordinateSystem setter switches ActivateForceZ off outside Atena3D, it
        /// leaves this value in the model untouched.
        /// </summary>
        public double ForceZ
        {
            get
            {
                return Model.ForceZ;
            }
            set
            {
                if (Model.ForceZ != value)
                {
                    Model.ForceZ = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ForceZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // Under GlobalLinear or LocalLinear, the Z coefficients are refreshed before
                    // ForceZ.
                    if (SelectedCoordinateSystem == BcCoordinateSystem.GlobalLinear || SelectedCoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        this.RaisePropertyChanged(() => this.F1ZCoefficient);
                        this.RaisePropertyChanged(() => this.F2ZCoefficient);
                        this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Coordinate of reference point A. The model may compute the coefficients and force values
        /// of all three components from the reference points, so every one of them is refreshed in
        /// any coordinate system.
        /// </summary>
        public double AXPoint
        {
            get
            {
                return Model.AXPoint;
            }
            set
            {

                // Unlike the coefficient and force setters, this has no coordinate system check:
                // every change raises thirteen notifications, the point itself plus three
                // coefficients and one force for each of X, Y and Z.
                if (Model.AXPoint != value)
                {
                    Model.AXPoint = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.AXPoint), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // The edited point is refreshed first, then the X, Y and Z groups, in that
                    // order.
                    this.RaisePropertyChanged(() => this.AXPoint);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Same refresh set as AXPoint. Only the stored field and the property name in the script
        /// differ.
        /// </summary>
        public double AYPoint
        {
            get
            {
                return Model.AYPoint;
            }
            set
            {

                if (Model.AYPoint != value)
                {
                    Model.AYPoint = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.AYPoint), value));
                    // Recorded before the notifications, like the other setters, so refresh
                    // handlers run after the step is already in the history.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.AYPoint);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Same refresh set as AXPoint. It has no space type check, so the Z coordinate is stored
        /// and recorded even outside Atena3D.
        /// </summary>
        public double AZPoint
        {
            get
            {
                return Model.AZPoint;
            }
            set
            {

                if (Model.AZPoint != value)
                {
                    Model.AZPoint = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.AZPoint), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.AZPoint);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Reference point B. This has the same refresh rules as point A.
        /// </summary>
        public double BXPoint
        {
            get
            {
                return Model.BXPoint;
            }
            set
            {

                // The equality test keeps a binding that writes the same coordinate back from
                // adding a step.
                if (Model.BXPoint != value)
                {
                    Model.BXPoint = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.BXPoint), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.BXPoint);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Same refresh set as BXPoint, for the Y coordinate of point B.
        /// </summary>
        public double BYPoint
        {
            get
            {
                return Model.BYPoint;
            }
            set
            {

                if (Model.BYPoint != value)
                {
                    Model.BYPoint = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.BYPoint), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.BYPoint);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Same refresh set as BXPoint, for the Z coordinate of point B.
        /// </summary>
        public double BZPoint
        {
            get
            {
                return Model.BZPoint;
            }
            set
            {

                if (Model.BZPoint != value)
                {
                    Model.BZPoint = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.BZPoint), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.BZPoint);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Load value at point A. Together with the point coordinates it feeds the coefficients, so
        /// all coefficients and forces are refreshed.
        /// </summary>
        public double AXValue
        {
            get
            {
                return Model.AXValue;
            }
            set
            {

                // Like the point setters, this has no coordinate system check: all twelve
                // coefficient and force notifications follow the value's own notification.
                if (Model.AXValue != value)
                {
                    Model.AXValue = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.AXValue), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.AXValue);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Same refresh set as AXValue, for the Y value at point A.
        /// </summary>
        public double AYValue
        {
            get
            {
                return Model.AYValue;
            }
            set
            {

                if (Model.AYValue != value)
                {
                    Model.AYValue = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.AYValue), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.AYValue);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Same refresh set as AXValue, for the Z value at point A.
        /// </summary>
        public double AZValue
        {
            get
            {
                return Model.AZValue;
            }
            set
            {

                if (Model.AZValue != value)
                {
                    Model.AZValue = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.AZValue), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.AZValue);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Load value at point B. This has the same refresh rules as the value at point A.
        /// </summary>
        public double BXValue
        {
            get
            {
                return Model.BXValue;
            }
            set
            {

                // The equality test skips the step and all thirteen notifications when the value
                // is unchanged.
                if (Model.BXValue != value)
                {
                    Model.BXValue = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.BXValue), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.BXValue);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Same refresh set as BXValue, for the Y value at point B.
        /// </summary>
        public double BYValue
        {
            get
            {
                return Model.BYValue;
            }
            set
            {

                if (Model.BYValue != value)
                {
                    Model.BYValue = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.BYValue), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.BYValue);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        /// <summary>
        /// Same refresh set as BXValue, for the Z value at point B.
        /// </summary>
        public double BZValue
        {
            get
            {
                return Model.BZValue;
            }
            set
            {

                if (Model.BZValue != value)
                {
                    Model.BZValue = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.BZValue), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.BZValue);
                    this.RaisePropertyChanged(() => this.F1XCoefficient);
                    this.RaisePropertyChanged(() => this.F2XCoefficient);
                    this.RaisePropertyChanged(() => this.F3XCoefficient);
                    this.RaisePropertyChanged(() => this.ForceX);

                    this.RaisePropertyChanged(() => this.F1YCoefficient);
                    this.RaisePropertyChanged(() => this.F2YCoefficient);
                    this.RaisePropertyChanged(() => this.F3YCoefficient);
                    this.RaisePropertyChanged(() => this.ForceY);

                    this.RaisePropertyChanged(() => this.F1ZCoefficient);
                    this.RaisePropertyChanged(() => this.F2ZCoefficient);
                    this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    this.RaisePropertyChanged(() => this.ForceZ);
                }
            }
        }

        public string FXUnit
        {
            get
            {
                return Model.FXUnit;
            }
            set
            {
                // The string comparison is ordinal and case-sensitive, so "kN" and "KN" count as
                // different units and add a step. A change from null to an empty string also
                // counts.
                if (Model.FXUnit != value)
                {
                    Model.FXUnit = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.FXUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // The coefficients are refreshed for every system except Nt, which is a wider
                    // set than the ParCs/ParSs check the value setters use. CoeffXUnit is
                    // refreshed because the model may derive the coefficient unit from the force
                    // unit.
                    if (SelectedCoordinateSystem != BcCoordinateSystem.Local)
                    {
                        this.RaisePropertyChanged(() => this.F1XCoefficient);
                        this.RaisePropertyChanged(() => this.F2XCoefficient);
                        this.RaisePropertyChanged(() => this.F3XCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceX);
                    this.RaisePropertyChanged(() => this.CoeffXUnit);
                    // The unit itself is refreshed last, after ForceX and CoeffXUnit.
                    this.RaisePropertyChanged(() => this.FXUnit);
                }
            }
        }

        /// <summary>
        /// Same steps as FXUnit, for Y: the coefficients except under Local, then ForceY,
        /// CoeffYUnit and FYUnit.
        /// </summary>
        public string FYUnit
        {
            get
            {
                return Model.FYUnit;
            }
            set
            {
                if (Model.FYUnit != value)
                {
                    Model.FYUnit = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.FYUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // Example: under Projection, changing this unit refreshes the Y coefficients,
                    // although editing a Y coefficient under Projection does not refresh them.
                    if (SelectedCoordinateSystem != BcCoordinateSystem.Local)
                    {
                        this.RaisePropertyChanged(() => this.F1YCoefficient);
                        this.RaisePropertyChanged(() => this.F2YCoefficient);
                        this.RaisePropertyChanged(() => this.F3YCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceY);
                    this.RaisePropertyChanged(() => this.CoeffYUnit);
                    this.RaisePropertyChanged(() => this.FYUnit);
                }
            }
        }

        /// <summary>
        /// Same steps as FXUnit, for Z: the coefficients except under Local, then ForceZ,
        /// CoeffZUnit and FZUnit.
        /// </summary>
        public string FZUnit
        {
            get
            {
                return Model.FZUnit;
            }
            set
            {
                if (Model.FZUnit != value)
                {
                    Model.FZUnit = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.FZUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // Local is the only system in which the Z coefficients are not refreshed by a
                    // unit change.
                    if (SelectedCoordinateSystem != BcCoordinateSystem.Local)
                    {
                        this.RaisePropertyChanged(() => this.F1ZCoefficient);
                        this.RaisePropertyChanged(() => this.F2ZCoefficient);
                        this.RaisePropertyChanged(() => this.F3ZCoefficient);
                    }
                    this.RaisePropertyChanged(() => this.ForceZ);
                    this.RaisePropertyChanged(() => this.CoeffZUnit);
                    this.RaisePropertyChanged(() => this.FZUnit);
                }
            }
        }

        /// <summary>
        /// This is read-only here. It is refreshed by FXUnit, because the model may derive it from
        /// the force unit.
        /// </summary>
        public string CoeffXUnit
        {
            get
            {
                return Model.CoeffXUnit;
            }
        }

        /// <summary>
        /// No setter. The FYUnit setter is the only place that raises this.
        /// </summary>
        public string CoeffYUnit
        {
            get
            {
                return Model.CoeffYUnit;
            }
        }

        /// <summary>
        /// No setter. The FZUnit setter is the only place that raises this.
        /// </summary>
        public string CoeffZUnit
        {
            get
            {
                return Model.CoeffZUnit;
            }
        }

        /// <summary>
        /// Only the shown values of the point coordinates are refreshed here. The coefficients are
        /// not refreshed when the point unit changes.
        /// </summary>
        public string PointUnit
        {
            get
            {
                return Model.PointUnit;
            }
            set
            {
                // The comparison is ordinal, so a unit string that differs only in letter case
                // still adds a step and refreshes all six coordinates.
                if (Model.PointUnit != value)
                {
                    Model.PointUnit = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.PointUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.AXPoint);
                    this.RaisePropertyChanged(() => this.AYPoint);
                    this.RaisePropertyChanged(() => this.AZPoint);
                    this.RaisePropertyChanged(() => this.BXPoint);
                    this.RaisePropertyChanged(() => this.BYPoint);
                    this.RaisePropertyChanged(() => this.BZPoint);
                    // The unit is refreshed after the six coordinates.
                    this.RaisePropertyChanged(() => this.PointUnit);
                }
            }
        }

        /// <summary>
        /// Only the shown values at the points are refreshed here. The coefficients are not
        /// refreshed when this unit changes.
        /// </summary>
        public string ValueAtPointUnit
        {
            get
            {
                return Model.ValueAtPointUnit;
            }
            set
            {
                // Changing this unit refreshes the six values at the points and the unit itself.
                // The force values and coefficients are left as shown.
                if (Model.ValueAtPointUnit != value)
                {
                    Model.ValueAtPointUnit = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ValueAtPointUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    this.RaisePropertyChanged(() => this.AXValue);
                    this.RaisePropertyChanged(() => this.AYValue);
                    this.RaisePropertyChanged(() => this.AZValue);
                    this.RaisePropertyChanged(() => this.BXValue);
                    this.RaisePropertyChanged(() => this.BYValue);
                    this.RaisePropertyChanged(() => this.BZValue);
                    this.RaisePropertyChanged(() => this.ValueAtPointUnit);
                }
            }
        }

        /// <summary>
        /// Stored and recorded like the other settings, but no other property is refreshed when it
        /// changes.
        /// </summary>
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
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.CoordinateUnits), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, invokeEventHandler: true);
                    // Only this property's own notification is raised.
                    this.RaisePropertyChanged(() => this.CoordinateUnits);
                }
            }
        }

        /// <summary>
        /// In ParCs and ParSs the columns share the width in proportion (1*). In any other system
        /// each column sizes to its content.
        /// </summary>
        public GridLength ColumnWidth
        {
            get
            {
                if (SelectedCoordinateSystem != BcCoordinateSystem.GlobalLinear && SelectedCoordinateSystem != BcCoordinateSystem.LocalLinear)
                {
                    // Example: under Projection, the getter returns Auto. Under LocalLinear, it
                    // returns 1*.
                    return GridLength.Auto;
                }
                return new GridLength(1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// The Z column also stays at Auto size outside volumetric space, where the Z inputs are
        /// hidden.
        /// </summary>
        public GridLength ColumnWidth_Z
        {
            get
            {
                // Example: GlobalLinear in a project whose SpaceType is not Atena3D gives Auto
                // here, while ColumnWidth gives 1*.
                if ((SelectedCoordinateSystem != BcCoordinateSystem.GlobalLinear && SelectedCoordinateSystem != BcCoordinateSystem.LocalLinear) || PreProject.Instance.SpaceType != SpaceType.Atena3D)
                {
                    return GridLength.Auto;
                }
                return new GridLength(1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// An active component's column takes a proportional share, while an inactive one shrinks
        /// to its content. The ActivateForce setters refresh this only in ParCs or ParSs.
        /// </summary>
        public GridLength ForceXColumnWidth
        {
            get
            {
                // Reads the ActivateForceX property, and so the model, so the result follows the
                // flag as soon as the setter has written it.
                if (ActivateForceX)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return GridLength.Auto;
                }
            }
        }

        /// <summary>
        /// The Y counterpart of ForceXColumnWidth: 1* when Y is on, Auto when it is off.
        /// </summary>
        public GridLength ForceYColumnWidth
        {
            get
            {
                if (ActivateForceY)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return GridLength.Auto;
                }
            }
        }

        /// <summary>
        /// The Z counterpart of ForceXColumnWidth. It has no space type check, unlike
        /// ColumnWidth_Z.
        /// </summary>
        public GridLength ForceZColumnWidth
        {
            get
            {
                if (ActivateForceZ)
                {
                    return new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    return GridLength.Auto;
                }
            }
        }

        /// <summary>
        /// Visible only under GlobalLinear or LocalLinear, the same pair that gives ColumnWidth its
        /// proportional size. Unlike Visibility3D_X, it ignores SpaceType.
        /// </summary>
        public Visibility CoordinateVisibility
        {
            get
            {
                if (SelectedCoordinateSystem != BcCoordinateSystem.GlobalLinear && SelectedCoordinateSystem != BcCoordinateSystem.LocalLinear)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// This reads Model.CoordinateSystem directly. That is the same value
        /// SelectedCoordinateSystem returns.
        /// </summary>
        public Visibility CalculatorVisibility
        {
            get
            {
                if (Model.CoordinateSystem != BcCoordinateSystem.GlobalLinear && Model.CoordinateSystem != BcCoordinateSystem.LocalLinear)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// A global condition may not change its coordinate system. PrepareEnums also limits the
        /// list of choices in that case.
        /// </summary>
        public bool CoordinateSystemEnabled
        {
            get
            {
                // No setter in this class raises this, since SubjectType is not changed through
                // this view model. The value read when the binding first reads it is the one
                // shown.
                return !(Model.SubjectType == ConditionSubject.All);
            }
        }

        /// <summary>
        /// This is the inverse of ActivateCalculator. Once the calculator is active, the inputs
        /// bound to this property are disabled.
        /// </summary>
        public bool CalculatorEnabled
        {
            get
            {
                // Reads the ActivateCalculator property, so it flips as soon as that setter has
                // written the model.
                return !ActivateCalculator;
            }
        }

        /// <summary>
        /// Refreshed only by the SelectedCoordinateSystem setter. A change of SpaceType alone
        /// raises no notification for it.
        /// </summary>
        public Visibility VectorV1Visibility
        {
            get
            {
                // The direction vector is shown only in volumetric space and only for ParX or
                // ParSs. This differs from the ParCs/ParSs pair used by the other layout
                // properties.
                if (PreProject.Instance.SpaceType != SpaceType.Atena3D || (SelectedCoordinateSystem != BcCoordinateSystem.Projection && SelectedCoordinateSystem != BcCoordinateSystem.LocalLinear))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Refreshed only by the SelectedCoordinateSystem setter.
        /// </summary>
        public Visibility Visibility3D_X
        {
            get
            {
                // These three properties share one rule: they are visible only for ParCs or ParSs
                // in volumetric space.
                if (PreProject.Instance.SpaceType != SpaceType.Atena3D || (SelectedCoordinateSystem != BcCoordinateSystem.GlobalLinear && SelectedCoordinateSystem != BcCoordinateSystem.LocalLinear))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Same rule as Visibility3D_X.
        /// </summary>
        public Visibility Visibility3D_Y
        {
            get
            {
                if (PreProject.Instance.SpaceType != SpaceType.Atena3D || (SelectedCoordinateSystem != BcCoordinateSystem.GlobalLinear && SelectedCoordinateSystem != BcCoordinateSystem.LocalLinear))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Same rule as Visibility3D_X. Outside Atena3D, it stays Collapsed for every coordinate
        /// system.
        /// </summary>
        public Visibility Visibility3D_Z
        {
            get
            {
                if (PreProject.Instance.SpaceType != SpaceType.Atena3D || (SelectedCoordinateSystem != BcCoordinateSystem.GlobalLinear && SelectedCoordinateSystem != BcCoordinateSystem.LocalLinear))
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Collapsed whenever the X component is off, whatever the coordinate system or space type.
        /// </summary>
        public Visibility ForceXVisibility
        {
            get
            {
                if (!ActivateForceX)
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
        /// The Y counterpart of ForceXVisibility.
        /// </summary>
        public Visibility ForceYVisibility
        {
            get
            {
                if (!ActivateForceY)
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
        /// Depends only on ActivateForceZ, so outside Atena3D it turns Collapsed as soon as a
        /// coordinate system change switches Z off.
        /// </summary>
        public Visibility ForceZVisibility
        {
            get
            {
                if (!ActivateForceZ)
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
        /// Picks which coordinate systems the user may choose. The checks run in order, and the
        /// first one that matches wins: a global subject gets the global-only filter whatever the
        /// space type, a 2D curve outside volumetric space gets its own filter, a 3D surface in
        /// volumetric space gets its own filter, and every other case falls back to the general
        /// load force filter.
        /// </summary>
        private void PrepareEnums()
        {
            if (Model.SubjectType == ConditionSubject.All)
            {
                // ToList takes a copy at this moment, so the list does not react to later changes
                // of the project.
                CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized<int>(AmConditionConstants.CoordinateSystemFilterGlobalOnly).ToList();
            }

            else if (Model.SubjectType == ConditionSubject.Curve && PreProject.Instance.SpaceType != SpaceType.Atena3D)
            {
                // Example: a Curve subject in a project whose SpaceType is not Atena3D gets this
                // filter. The same Curve subject in Atena3D falls through to the final branch.
                CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized<int>(AmConditionConstants.CoordinateSystemFilterCurve2D).ToList();
            }

            else if (Model.SubjectType == ConditionSubject.Surface && PreProject.Instance.SpaceType == SpaceType.Atena3D)
            {
                // Example: a Surface subject outside Atena3D does not match here and gets the
                // general load force filter.
                CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized<int>(AmConditionConstants.CoordinateSystemFilterSurface3D).ToList();
            }

            else
            {
                // Reached by any subject type other than All, and by Curve in Atena3D or Surface
                // outside it.
                CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized<int>(AmConditionConstants.CoordinateSystemFilterLoadForce).ToList();
            }
        }
    }
}
