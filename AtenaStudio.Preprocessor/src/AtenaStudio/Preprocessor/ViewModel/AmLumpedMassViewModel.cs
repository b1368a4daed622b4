/*
 * Exposes an AmLumpedMass condition to the UI as bindable properties, with an on/off switch, a
 * mass value and a unit string for each of the X, Y and Z axes. Every setter follows one path: it
 * compares the new value with the model and acts only on a real change. It then writes the model,
 * turns the edit into a script through BoundaryConditionEditCommand, appends that script to the
 * shared ScriptManager history and raises change notifications. Getters read straight from the
 * model, so the view model keeps no state of its own. The visibility properties are derived from
 * the switches, and the switch setters refresh them.
 */
using System;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;


namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    ///  The ViewModel handling the lumped mass boudary condition.
    /// </summary>
    public sealed class AmLumpedMassViewModel : AmConditionSubViewModel
    {
        #region Constructor
        /// <summary>
        /// Passes the condition and the owning conditions view model to the base, which exposes the
        /// condition as Condition; nothing else is set up here.
        /// </summary>
        public AmLumpedMassViewModel(AmLumpedMass mass, AmConditionsViewModel parentViewModel) : base(mass, parentViewModel) { }
        #endregion

        #region Properties

        /// <summary>
        /// The 'as' cast yields null when Condition is not an AmLumpedMass, and every property
        /// below dereferences it, so the constructor's parameter type is what keeps it set.
        /// </summary>
        public AmLumpedMass Model => Condition as AmLumpedMass;

        public bool ActivateLumpedMassX
        {
            get { return Model.ActivateLumpedMassX; }
            set
            {
                // The equality guard keeps a rebind of the same value from adding a duplicate
                // script entry or firing notifications.
                if (Model.ActivateLumpedMassX != value)
                {
                    Model.ActivateLumpedMassX = value;
                    // The model is written before the script is built, so the script records an
                    // edit that is already applied; the tuple carries the model, the property name
                    // and the new value boxed as object.
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateLumpedMassX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);

                    // The mass value and its visibility are raised along with the switch so the
                    // mass field shows or collapses at once; all three switches are raised, so
                    // bindings that depend on several axes also refresh.
                    RaisePropertyChanged(() => LumpedMassX);
                    RaisePropertyChanged(() => LumpedMassXVisibility);
                    RaisePropertyChanged(() => ActivateLumpedMassX);
                    RaisePropertyChanged(() => ActivateLumpedMassY);
                    RaisePropertyChanged(() => ActivateLumpedMassZ);
                }
            }
        }

        public bool ActivateLumpedMassY
        {
            get { return Model.ActivateLumpedMassY; }
            set
            {
                // Same path as the X switch, applied to the Y axis, again raising all three
                // switches.
                if (Model.ActivateLumpedMassY != value)
                {
                    Model.ActivateLumpedMassY = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateLumpedMassY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                    RaisePropertyChanged(() => LumpedMassY);
                    RaisePropertyChanged(() => LumpedMassYVisibility);
                    RaisePropertyChanged(() => ActivateLumpedMassX);
                    RaisePropertyChanged(() => ActivateLumpedMassY);
                    RaisePropertyChanged(() => ActivateLumpedMassZ);
                }
            }
        }

        public bool ActivateLumpedMassZ
        {
            get { return Model.ActivateLumpedMassZ; }
            set
            {
                // Same path as the X switch, applied to the Z axis.
                if (Model.ActivateLumpedMassZ != value)
                {
                    Model.ActivateLumpedMassZ = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "ActivateLumpedMassZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                    RaisePropertyChanged(() => LumpedMassZ);
                    RaisePropertyChanged(() => LumpedMassZVisibility);
                    RaisePropertyChanged(() => ActivateLumpedMassX);
                    RaisePropertyChanged(() => ActivateLumpedMassY);
                    RaisePropertyChanged(() => ActivateLumpedMassZ);
                }
            }
        }

        public double LumpedMassX
        {
            get { return Model.LumpedMassX; }
            set
            {
                // Exact double comparison: any difference counts as a change and produces a script
                // entry, while entering 5.0 over a stored 5.0 produces none.
                if (Model.LumpedMassX != (value))
                {
                    Model.LumpedMassX = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "LumpedMassX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                    // Only the value is raised, because neither the switches nor the visibility
                    // depend on it.
                    RaisePropertyChanged(() => LumpedMassX);
                }
            }
        }

        public double LumpedMassY
        {
            get { return Model.LumpedMassY; }
            set
            {
                // Same exact comparison as X; a value differing only in its last bit still adds a
                // script entry.
                if (Model.LumpedMassY != (value))
                {
                    Model.LumpedMassY = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "LumpedMassY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                    RaisePropertyChanged(() => LumpedMassY);
                }
            }
        }

        public double LumpedMassZ
        {
            get { return Model.LumpedMassZ; }
            set
            {
                // Same exact comparison as X, for the Z mass.
                if (Model.LumpedMassZ != (value))
                {
                    Model.LumpedMassZ = value;
                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "LumpedMassZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                    RaisePropertyChanged(() => LumpedMassZ);
                }
            }
        }

        public string LumpedMassXUnit
        {
            get { return Model.LumpedMassXUnit; }
            set
            {
                // Ordinal string comparison, so case matters and a null unit differs from any
                // non-null one.
                if (Model.LumpedMassXUnit != value)
                {
                    Model.LumpedMassXUnit = value;

                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "LumpedMassXUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                    // The mass value is raised as well, so views bound to it re-read it after a
                    // unit change; the stored number itself is not converted here.
                    RaisePropertyChanged(() => LumpedMassX);
                    RaisePropertyChanged(() => LumpedMassXUnit);
                }
            }
        }

        public string LumpedMassYUnit
        {
            get { return Model.LumpedMassYUnit; }
            set
            {
                if (Model.LumpedMassYUnit != value)
                {
                    Model.LumpedMassYUnit = value;

                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "LumpedMassYUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                    // As for X, the Y value is raised alongside its unit and is left unconverted.
                    RaisePropertyChanged(() => LumpedMassY);
                    RaisePropertyChanged(() => LumpedMassYUnit);
                }
            }
        }

        public string LumpedMassZUnit
        {
            get { return Model.LumpedMassZUnit; }
            set
            {
                if (Model.LumpedMassZUnit != value)
                {
                    Model.LumpedMassZUnit = value;

                    string script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, "LumpedMassZUnit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                    // As for X, the Z value is raised alongside its unit and is left unconverted.
                    RaisePropertyChanged(() => LumpedMassZ);
                    RaisePropertyChanged(() => LumpedMassZUnit);
                }
            }
        }

        public Visibility LumpedMassXVisibility
        {
            get
            {
                // Collapsed rather than Hidden, so an inactive axis takes no layout space; for
                // example, with only X active, the Y and Z fields vanish entirely.
                if (ActivateLumpedMassX == false)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility LumpedMassYVisibility
        {
            get
            {
                // Recomputed on each read from the Y switch, whose setter raises this property.
                if (ActivateLumpedMassY == false)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility LumpedMassZVisibility
        {
            get
            {
                // Recomputed on each read from the Z switch, whose setter raises this property.
                if (ActivateLumpedMassZ == false)
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        #endregion

    }
}
