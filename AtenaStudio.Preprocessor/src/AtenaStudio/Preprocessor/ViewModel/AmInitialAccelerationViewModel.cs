/*
 * Exposes one initial-acceleration condition to a bound view, with an activation flag, a magnitude
 * and a unit string for each of the X, Y and Z axes. Each getter reads straight from the model.
 * Each setter acts only when the value differs from the stored one. It then writes the model,
 * turns the change into a script through BoundaryConditionEditCommand, appends that script to the
 * shared ScriptManager history, and raises change notifications. The model is updated before the
 * script is built, and the script carries the same value that was stored.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using System;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Adds no state of its own; every property forwards to the condition object held by the base
    /// class.
    /// </summary>
    public sealed  class AmInitialAccelerationViewModel : AmConditionSubViewModel
    {

        /// <summary>
        /// The acceleration is handed to the base class, and Model later reads it back from the
        /// base's Condition.
        /// </summary>
        public AmInitialAccelerationViewModel(AmInitialAcceleration acceleration, AmConditionsViewModel parentViewModel) : base(acceleration, parentViewModel)
        {
        }

        /// <summary>
        /// The `as` cast yields null when Condition is not an AmInitialAcceleration, and every
        /// accessor below would then throw NullReferenceException.
        /// </summary>
        public AmInitialAcceleration Model => Condition as AmInitialAcceleration;


        public bool ActivateInitialAccelerationX
        {
            get => Model.ActivateInitialAccelerationX;
            set
            {
                // Setting the value already stored, such as true when the flag is already true,
                // does nothing: no script is recorded and no notification is raised.
                if (Model.ActivateInitialAccelerationX != value)
                {
                    Model.ActivateInitialAccelerationX = value;
                    // The tuple holds the edited condition, the model property name and the new
                    // value; nameof ties the name to the model property, so renaming it keeps the
                    // script in step.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateInitialAccelerationX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // The X magnitude is raised with the flag so anything bound to it re-reads
                    // after activation flips. All three flags are raised, so bindings that depend
                    // on the combination refresh too.
                    RaisePropertyChanged(() => InitialAccelerationX);
                    RaisePropertyChanged(() => ActivateInitialAccelerationX);
                    RaisePropertyChanged(() => ActivateInitialAccelerationY);
                    RaisePropertyChanged(() => ActivateInitialAccelerationZ);
                }
            }
        }
        public bool ActivateInitialAccelerationY
        {
            get => Model.ActivateInitialAccelerationY;
            set
            {
                if (Model.ActivateInitialAccelerationY != value)
                {
                    // Mirrors the X flag setter, but raises the Y magnitude alongside all three
                    // flags.
                    Model.ActivateInitialAccelerationY = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateInitialAccelerationY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => InitialAccelerationY);
                    RaisePropertyChanged(() => ActivateInitialAccelerationX);
                    RaisePropertyChanged(() => ActivateInitialAccelerationY);
                    RaisePropertyChanged(() => ActivateInitialAccelerationZ);
                }
            }
        }
        public bool ActivateInitialAccelerationZ
        {
            get => Model.ActivateInitialAccelerationZ;
            set
            {
                if (Model.ActivateInitialAccelerationZ != value)
                {
                    // Mirrors the X flag setter for Z; the order of model write, script, history
                    // and notification is the same.
                    Model.ActivateInitialAccelerationZ = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateInitialAccelerationZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => InitialAccelerationZ);
                    RaisePropertyChanged(() => ActivateInitialAccelerationX);
                    RaisePropertyChanged(() => ActivateInitialAccelerationY);
                    RaisePropertyChanged(() => ActivateInitialAccelerationZ);
                }
            }
        }

        public double InitialAccelerationX
        {
            get => Model.InitialAccelerationX;
            set
            {
                // Doubles are compared exactly, so 9.81 replacing 9.81 is a no-op. NaN never
                // equals itself, so assigning NaN over NaN still records a script.
                if (Model.InitialAccelerationX != value)
                {
                    Model.InitialAccelerationX = value;
                    // Only this magnitude is notified below, because changing a value does not
                    // alter the activation flags or the unit.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialAccelerationX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => InitialAccelerationX);
                }
            }
        }
        public double InitialAccelerationY
        {
            get => Model.InitialAccelerationY;
            set
            {
                if (Model.InitialAccelerationY != value)
                {
                    Model.InitialAccelerationY = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialAccelerationY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => InitialAccelerationY);
                }
            }
        }
        public double InitialAccelerationZ
        {
            get => Model.InitialAccelerationZ;
            set
            {
                if (Model.InitialAccelerationZ != value)
                {
                    Model.InitialAccelerationZ = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialAccelerationZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => InitialAccelerationZ);
                }
            }
        }

        public string InitialAccelerationXUnit
        {
            get => Model.InitialAccelerationXUnit;
            set
            {
                // String inequality here compares contents ordinally, so a change of case counts
                // as an edit, and null differs from an empty string.
                if(Model.InitialAccelerationXUnit != value)
                {
                    Model.InitialAccelerationXUnit = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialAccelerationXUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // The X magnitude is re-raised so bindings on it refresh after the unit
                    // changes. The stored number itself is not converted here.
                    RaisePropertyChanged(() => InitialAccelerationX);
                    RaisePropertyChanged(() => InitialAccelerationXUnit);
                }
            }
        }
        public string InitialAccelerationYUnit
        {
            get => Model.InitialAccelerationYUnit;
            set
            {
                if (Model.InitialAccelerationYUnit != value)
                {
                    Model.InitialAccelerationYUnit = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialAccelerationYUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // Same pattern as the X unit, refreshing the Y magnitude together with its
                    // unit.
                    RaisePropertyChanged(() => InitialAccelerationY);
                    RaisePropertyChanged(() => InitialAccelerationYUnit);
                }
            }
        }
        public string InitialAccelerationZUnit
        {
            get => Model.InitialAccelerationZUnit;
            set
            {
                if (Model.InitialAccelerationZUnit != value)
                {
                    Model.InitialAccelerationZUnit = value;
                    var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialAccelerationZUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // Same pattern as the X unit; each axis's unit setter notifies only that
                    // axis's magnitude and unit.
                    RaisePropertyChanged(() => InitialAccelerationZ);
                    RaisePropertyChanged(() => InitialAccelerationZUnit);
                }
            }
        }
    }
}
