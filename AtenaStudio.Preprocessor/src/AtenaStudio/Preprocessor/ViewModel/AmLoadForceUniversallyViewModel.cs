/*
 * Exposes the settings of a force load condition for binding. Every setter returns early on an
 * unchanged value. Otherwise it writes the new value into the underlying AmLoadForceUniversally,
 * turns the edit into script text through BoundaryConditionEditCommand, appends that text to the
 * ScriptManager history and raises change notifications. The three activation flags drive
 * CurveVisibility and SurfaceVisibility, so toggling any one re-notifies every dependent property.
 * Unit changes re-notify the value they qualify.
 */
using System;
using System.Linq.Expressions;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// View model of surface load by force (universally) type
    /// </summary>
    public sealed class AmLoadForceUniversallyViewModel : AmConditionSubViewModel
    {
        #region Constructor

        /// <summary>
        /// Model below recovers the typed condition from the base class's Condition property.
        /// </summary>
        public AmLoadForceUniversallyViewModel(AmLoadForceUniversally force, AmConditionsViewModel parentViewModel)
            : base(force, parentViewModel)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Model reference
        /// </summary>
        public AmLoadForceUniversally Model
        {
            // Requires Condition to be an AmLoadForceUniversally; with any other type the as cast
            // yields null and the properties below cannot read the model.
            get { return Condition as AmLoadForceUniversally; }
        }

        /// <summary>
        /// ActivateForce X
        /// </summary>
        public bool ActivateForceX
        {
            get { return Model.ActivateForceX; }
            set
            {
                // Unchanged values return early, so a no-op assignment records no script entry.
                if (Model.ActivateForceX != value)
                {
                    Model.ActivateForceX = value;
                    // The tuple carries the condition, the property name as a hand-written string
                    // and the new value; the compiler does not check the string against the
                    // property.
                    string scriptText = BoundaryConditionEditCommand.Instance.ToScript(Tuple.Create<AmCondition, string, object>(Model, "ActivateForceX", value));
                    // Recorded after the model is updated, so the history entry describes a change
                    // already applied.
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
                    // All three flags and both visibilities are re-notified because
                    // CurveVisibility and SurfaceVisibility read every flag; clearing X while Y
                    // and Z are already off collapses both.
                    RaisePropertyChanged(() => ActivateForceX);
                    RaisePropertyChanged(() => ActivateForceY);
                    RaisePropertyChanged(() => ActivateForceZ);
                    RaisePropertyChanged(() => CurveVisibility);
                    RaisePropertyChanged(() => SurfaceVisibility);
                }
            }
        }

        /// <summary>
        /// ActivateForce Y
        /// </summary>
        public bool ActivateForceY
        {
            get { return Model.ActivateForceY; }
            set
            {
                if (Model.ActivateForceY != value)
                {
                    Model.ActivateForceY = value;

                    string scriptText = BoundaryConditionEditCommand.Instance.ToScript(Tuple.Create<AmCondition, string, object>(Model, "ActivateForceY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);

                    // Same notifications as ActivateForceX, since both visibilities depend on all
                    // three flags.
                    RaisePropertyChanged(() => ActivateForceX);
                    RaisePropertyChanged(() => ActivateForceY);
                    RaisePropertyChanged(() => ActivateForceZ);
                    RaisePropertyChanged(() => CurveVisibility);
                    RaisePropertyChanged(() => SurfaceVisibility);
                }
            }
        }

        /// <summary>
        /// ActivateForce Z
        /// </summary>
        public bool ActivateForceZ
        {
            get { return Model.ActivateForceZ; }
            set
            {
                if (Model.ActivateForceZ != value)
                {
                    Model.ActivateForceZ = value;

                    string scriptText = BoundaryConditionEditCommand.Instance.ToScript(Tuple.Create<AmCondition, string, object>(Model, "ActivateForceZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);

                    // Same notifications as ActivateForceX, since both visibilities depend on all
                    // three flags.
                    RaisePropertyChanged(() => ActivateForceX);
                    RaisePropertyChanged(() => ActivateForceY);
                    RaisePropertyChanged(() => ActivateForceZ);
                    RaisePropertyChanged(() => CurveVisibility);
                    RaisePropertyChanged(() => SurfaceVisibility);
                }
            }
        }

        /// <summary>
        /// Force
        /// </summary>
        public double Force
        {
            get { return Model.Force; }
            set
            {
                // Double equality is exact, so any difference, however small, writes the model and
                // records a script entry.
                if (Model.Force != value)
                {
                    Model.Force = value;

                    string scriptText = BoundaryConditionEditCommand.Instance.ToScript(Tuple.Create<AmCondition, string, object>(Model, "Force", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);

                    RaisePropertyChanged(() => Force);
                }
            }
        }

        /// <summary>
        /// A division
        /// </summary>
        public int ADivision
        {
            get { return Model.ADivision; }
            set
            {
                if (Model.ADivision != value)
                {
                    // The count is written to the model as given; no range check is made here.
                    Model.ADivision = value;
                    string scriptText = BoundaryConditionEditCommand.Instance.ToScript(Tuple.Create<AmCondition, string, object>(Model, "ADivision", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
                    RaisePropertyChanged(() => ADivision);
                }
            }
        }

        /// <summary>
        /// B division
        /// </summary>
        public int BDivision
        {
            get { return Model.BDivision; }
            set
            {
                if (Model.BDivision != value)
                {
                    // The count is written to the model as given; no range check is made here.
                    Model.BDivision = value;
                    string scriptText = BoundaryConditionEditCommand.Instance.ToScript(Tuple.Create<AmCondition, string, object>(Model, "BDivision", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
                    RaisePropertyChanged(() => BDivision);
                }
            }
        }

        /// <summary>
        /// Distance
        /// </summary>
        public double Distance
        {
            get { return Model.Distance; }
            set
            {
                if (Model.Distance != value)
                {
                    Model.Distance = value;
                    string scriptText = BoundaryConditionEditCommand.Instance.ToScript(Tuple.Create<AmCondition, string, object>(Model, "Distance", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
                    RaisePropertyChanged(() => Distance);
                }
            }
        }

        /// <summary>
        /// ForceUnit
        /// </summary>
        public string ForceUnit
        {
            get { return Model.ForceUnit; }
            set
            {
                if (Model.ForceUnit != value)
                {
                    Model.ForceUnit = value;
                    string scriptText = BoundaryConditionEditCommand.Instance.ToScript(Tuple.Create<AmCondition, string, object>(Model, "ForceUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
                    // Force is re-notified together with its unit so controls bound to Force
                    // refresh when the unit changes.
                    RaisePropertyChanged(() => Force);
                    RaisePropertyChanged(() => ForceUnit);
                }
            }
        }

        /// <summary>
        /// DistanceUnit
        /// </summary>
        public string DistanceUnit
        {
            get { return Model.DistanceUnit; }
            set
            {
                if (Model.DistanceUnit != value)
                {
                    Model.DistanceUnit = value;
                    string scriptText = BoundaryConditionEditCommand.Instance.ToScript(Tuple.Create<AmCondition, string, object>(Model, "DistanceUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptText, true, true);
                    // Distance is re-notified together with its unit so controls bound to Distance
                    // refresh when the unit changes.
                    RaisePropertyChanged(() => Distance);
                    RaisePropertyChanged(() => DistanceUnit);
                }
            }
        }

        /// <summary>
        /// Decides wheter Curve should be visible or not
        /// </summary>
        public System.Windows.Visibility CurveVisibility
        {
            get
            {
                // Collapsed only when all three directions are off; any single active direction
                // makes it visible.
                if ((!ActivateForceX) && (!ActivateForceY) && (!ActivateForceZ))
                    return System.Windows.Visibility.Collapsed;
                else
                    return System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Decides wheter Surface should be visible or not
        /// </summary>
        public System.Windows.Visibility SurfaceVisibility
        {
            get
            {
                // && binds tighter than ||, so this collapses when no direction is active or when
                // the subject is not a surface; X active on a curve subject is collapsed here
                // while CurveVisibility stays visible.
                if ((!ActivateForceX) && (!ActivateForceY) && (!ActivateForceZ) || Model.SubjectType != Settings.ConditionSubject.Surface)
                    return System.Windows.Visibility.Collapsed;
                else
                    return System.Windows.Visibility.Visible;
            }
        }

        /// <summary>
        /// Decides wheter Z values should be visible or not
        /// </summary>
        public System.Windows.Visibility ZVisibility
        {
            get
            {
                // Depends only on the project-wide space type and is visible just for Atena3D; no
                // setter in this class notifies it.
                if (Settings.PreProject.Instance.SpaceType != Settings.SpaceType.Atena3D)
                    return System.Windows.Visibility.Collapsed;
                else
                    return System.Windows.Visibility.Visible;
            }
        }

        #endregion
    }
}
