/*
 * Binds one AmWeight condition to the user interface through nine properties: an activation flag,
 * a numeric weight and a unit string per axis X, Y and Z. Getters read the model directly; each
 * setter compares with the model, writes the new value, converts the edit into a script with
 * BoundaryConditionEditCommand and appends it to ScriptHistory, then raises property-changed
 * events. Because every edit goes through that script step, a change made here is recorded in the
 * same history as other condition edits.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using System;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmWeightViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// The weight condition and parent view model pass straight to the base constructor.
        /// </summary>
        public AmWeightViewModel(AmWeight weight, AmConditionsViewModel parentViewModel)
            : base(weight, parentViewModel)
        {
        }

        /// <summary>
        /// "as" cast on the base Condition: null if it is another condition type, after which every
        /// property access here throws.
        /// </summary>
        public AmWeight Model => Condition as AmWeight;

        #region ActivateWeight
        /// <summary>
        /// Toggling one axis flag records a script and re-announces all three flags plus that axis
        /// value.
        /// </summary>
        public bool ActivateWeightX
        {
            get => Model.ActivateWeightX;
            set
            {
                // Unchanged values return early, so no script is added and no event is raised.
                if (Model.ActivateWeightX != value)
                {
                    // Writing the model first means the script and the notifications that follow
                    // both see the new flag.
                    Model.ActivateWeightX = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateWeightX), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // WeightX plus all three flags are refreshed, so bindings on the sibling flags
                    // re-read the model too.
                    RaisePropertyChanged(() => WeightX);
                    RaisePropertyChanged(() => ActivateWeightX);
                    RaisePropertyChanged(() => ActivateWeightY);
                    RaisePropertyChanged(() => ActivateWeightZ);
                }
            }
        }
        public bool ActivateWeightY
        {
            get => Model.ActivateWeightY;
            set
            {
                if (Model.ActivateWeightY != value)
                {
                    Model.ActivateWeightY = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateWeightY), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // As for X, with WeightY refreshed together with the flags.
                    RaisePropertyChanged(() => WeightY);
                    RaisePropertyChanged(() => ActivateWeightX);
                    RaisePropertyChanged(() => ActivateWeightY);
                    RaisePropertyChanged(() => ActivateWeightZ);
                }
            }
        }
        public bool ActivateWeightZ
        {
            get => Model.ActivateWeightZ;
            set
            {
                if (Model.ActivateWeightZ != value)
                {
                    Model.ActivateWeightZ = value;
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateWeightZ), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // As for X, with WeightZ refreshed together with the flags.
                    RaisePropertyChanged(() => WeightZ);
                    RaisePropertyChanged(() => ActivateWeightX);
                    RaisePropertyChanged(() => ActivateWeightY);
                    RaisePropertyChanged(() => ActivateWeightZ);
                }
            }
        }
        #endregion

        #region Weight
        public double WeightX
        {
            get => Model.WeightX;
            set
            {
                // Exact double comparison: 1.0 then 1.0 is skipped, while NaN over NaN passes the
                // test and is recorded again.
                if (Model.WeightX != value)
                {
                    Model.WeightX = value;

                    // nameof(Model.WeightX) supplies the property name in the tuple, and the
                    // double is boxed into the object slot.
                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.WeightX), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Only WeightX is re-announced; no other property is refreshed by a value
                    // edit.
                    RaisePropertyChanged(() => WeightX);
                }
            }
        }

        public double WeightY
        {
            get => Model.WeightY;
            set
            {
                if (Model.WeightY != value)
                {
                    Model.WeightY = value;

                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.WeightY), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);



                    RaisePropertyChanged(() => WeightY);
                }
            }
        }

        public double WeightZ
        {
            get => Model.WeightZ;
            set
            {
                if (Model.WeightZ != value)
                {
                    Model.WeightZ = value;

                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.WeightZ), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    RaisePropertyChanged(() => WeightZ);
                }
            }
        }
        #endregion

        #region WeightUnit
        public string WeightXUnit
        {
            get => Model.WeightXUnit;
            set
            {
                // Ordinal content comparison of strings; null versus "" is treated as a change and
                // produces a script.
                if (Model.WeightXUnit != value)
                {
                    Model.WeightXUnit = value;

                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.WeightXUnit), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // WeightX is refreshed with its unit so controls that show the value with the
                    // unit update together.
                    RaisePropertyChanged(() => WeightX);
                    RaisePropertyChanged(() => WeightXUnit);
                }
            }
        }
        public string WeightYUnit
        {
            get => Model.WeightYUnit;
            set
            {
                if (Model.WeightYUnit != value)
                {
                    Model.WeightYUnit = value;

                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.WeightYUnit), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // WeightY refreshed with its unit, as for X.
                    RaisePropertyChanged(() => WeightY);
                    RaisePropertyChanged(() => WeightYUnit);
                }
            }
        }
        public string WeightZUnit
        {
            get => Model.WeightZUnit;
            set
            {
                if (Model.WeightZUnit != value)
                {
                    Model.WeightZUnit = value;

                    var script = Commands.BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.WeightZUnit), value));
                    Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // WeightZ refreshed with its unit, as for X.
                    RaisePropertyChanged(() => WeightZ);
                    RaisePropertyChanged(() => WeightZUnit);
                }
            }
        }
        #endregion
    }
}
