/*
 * Exposes one AmInitialVelocity condition to data binding as nine properties: an on/off flag, a
 * value and a unit string for each of the X, Y and Z axes. Every getter reads straight from the
 * model, and every setter takes the same path: skip if unchanged, write into the model, turn the
 * edit into a script through BoundaryConditionEditCommand, add that script to the shared
 * ScriptHistory, then raise change notifications. The class keeps no fields of its own, so the
 * model is the single place these values live.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using System;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmInitialVelocityViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// Hands the condition and its parent straight to the base; nothing else is set up here.
        /// </summary>
        public AmInitialVelocityViewModel(AmInitialVelocity velocity, AmConditionsViewModel parentViewModel)
            : base(velocity, parentViewModel)
        {
        }

        /// <summary>
        /// Casts the base Condition with "as", so it is null when Condition is not an
        /// AmInitialVelocity, and every property below would then throw NullReferenceException on
        /// first use.
        /// </summary>
        public AmInitialVelocity Model => Condition as AmInitialVelocity;

        #region ActivateInitialVelocity
        /// <summary>
        /// Getter reads the model flag directly; the setter records the change as a script and
        /// refreshes the bound flags and the X value.
        /// </summary>
        public bool ActivateInitialVelocityX
        {
            get => Model.ActivateInitialVelocityX;
            set
            {
                // Equality guard keeps a binding that pushes back the current value from adding a
                // redundant script to the history or raising notifications.
                if (Model.ActivateInitialVelocityX != value)
                {
                    // The model is written before the script is built, so the getters already
                    // return the new value when the notifications below fire.
                    Model.ActivateInitialVelocityX = value;
                    // The tuple carries the condition, the property name via nameof (renaming the
                    // model property keeps this string in step) and the new value boxed as object.
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateInitialVelocityX), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The matching value and all three flags are re-announced, so controls bound
                    // to any sibling flag or to the X value re-read the model.
                    RaisePropertyChanged(() => InitialVelocityX);
                    RaisePropertyChanged(() => ActivateInitialVelocityX);
                    RaisePropertyChanged(() => ActivateInitialVelocityY);
                    RaisePropertyChanged(() => ActivateInitialVelocityZ);
                }
            }
        }
        public bool ActivateInitialVelocityY
        {
            get => Model.ActivateInitialVelocityY;
            set
            {
                if (Model.ActivateInitialVelocityY != value)
                {
                    Model.ActivateInitialVelocityY = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateInitialVelocityY), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Same pattern as X, but the Y value is the one refreshed alongside the three
                    // flags.
                    RaisePropertyChanged(() => InitialVelocityY);
                    RaisePropertyChanged(() => ActivateInitialVelocityX);
                    RaisePropertyChanged(() => ActivateInitialVelocityY);
                    RaisePropertyChanged(() => ActivateInitialVelocityZ);
                }
            }
        }
        public bool ActivateInitialVelocityZ
        {
            get => Model.ActivateInitialVelocityZ;
            set
            {
                if (Model.ActivateInitialVelocityZ != value)
                {
                    Model.ActivateInitialVelocityZ = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateInitialVelocityZ), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Same pattern again, refreshing the Z value with the three flags.
                    RaisePropertyChanged(() => InitialVelocityZ);
                    RaisePropertyChanged(() => ActivateInitialVelocityX);
                    RaisePropertyChanged(() => ActivateInitialVelocityY);
                    RaisePropertyChanged(() => ActivateInitialVelocityZ);
                }
            }
        }
        #endregion

        #region InitialVelocity
        public double InitialVelocityX
        {
            get => Model.InitialVelocityX;
            set
            {
                // Plain double comparison: assigning NaN when the model already holds NaN still
                // counts as a change, since NaN != NaN is true, and adds another script each time.
                if (Model.InitialVelocityX != value)
                {
                    Model.InitialVelocityX = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialVelocityX), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Only this value is re-announced; the activation flags do not depend on it
                    // here.
                    RaisePropertyChanged(() => InitialVelocityX);
                }
            }
        }

        public double InitialVelocityY
        {
            get => Model.InitialVelocityY;
            set
            {
                if (Model.InitialVelocityY != value)
                {
                    Model.InitialVelocityY = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialVelocityY), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialVelocityY);
                }
            }
        }

        public double InitialVelocityZ
        {
            get => Model.InitialVelocityZ;
            set
            {
                if (Model.InitialVelocityZ != value)
                {
                    Model.InitialVelocityZ = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialVelocityZ), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => InitialVelocityZ);
                }
            }
        }
        #endregion

        #region InitialVelocityUnit
        public string InitialVelocityXUnit
        {
            get => Model.InitialVelocityXUnit;
            set
            {
                // String != compares by content, so "m/s" to "m/s" is skipped, but null to ""
                // counts as a change and is recorded.
                if (Model.InitialVelocityXUnit != value)
                {
                    Model.InitialVelocityXUnit = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialVelocityXUnit), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The X value is re-announced with its unit so controls showing the value
                    // together with its unit refresh.
                    RaisePropertyChanged(() => InitialVelocityX);
                    RaisePropertyChanged(() => InitialVelocityXUnit);
                }
            }
        }
        public string InitialVelocityYUnit
        {
            get => Model.InitialVelocityYUnit;
            set
            {
                if (Model.InitialVelocityYUnit != value)
                {
                    Model.InitialVelocityYUnit = value;

                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialVelocityYUnit), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Y value re-announced alongside its unit, as for X.
                    RaisePropertyChanged(() => InitialVelocityY);
                    RaisePropertyChanged(() => InitialVelocityYUnit);
                }
            }
        }
        public string InitialVelocityZUnit
        {
            get => Model.InitialVelocityZUnit;
            set
            {
                if (Model.InitialVelocityZUnit != value)
                {
                    Model.InitialVelocityZUnit = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.InitialVelocityZUnit), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Z value re-announced alongside its unit, as for X.
                    RaisePropertyChanged(() => InitialVelocityZ);
                    RaisePropertyChanged(() => InitialVelocityZUnit);
                }
            }
        }
        #endregion
    }
}
