/*
 * Exposes one moment load condition as bindable UI properties: three activation flags, three
 * moment components and their three unit strings, plus a flag for whether a coordinate system may
 * be chosen. Every setter follows the same path. It does nothing when the model already holds the
 * value. Otherwise it writes the model, turns the edit into a script line through
 * BoundaryConditionEditCommand using a tuple of condition, property name and new value, appends
 * that line to the ScriptManager history, and then raises change notifications. Getters read
 * straight from the model, so the view model keeps no copy of the values.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// \ingroup TelreZaPreprocessorViewModel
    public sealed class AmLoadMomentViewModel : AmConditionSubViewModel
    {
        /// <summary>
        /// The condition is handed to the base class, and Model later reads it back through
        /// Condition; the parent conditions view model is passed on unchanged.
        /// </summary>
        public AmLoadMomentViewModel(AmLoadMoment force, AmConditionsViewModel parentViewModel) : base(force, parentViewModel)
        {
        }

        /// <summary>
        /// Uses as, so if Condition is not an AmLoadMoment this returns null and every accessor
        /// below fails with a NullReferenceException.
        /// </summary>
        public AmLoadMoment Model { get { return Condition as AmLoadMoment; } }

        public List<LocalizedEnumItem> CoordinateSystems { get; private set; }

        public bool CoordinateSystemEnabled
        {
            // Only a condition whose subject is a Point disables the coordinate system choice;
            // every other subject type enables it.
            get { return Model.SubjectType != ConditionSubject.Point; }
        }

        /// <summary>
        /// 拘束条件X   プロパティ type.bool 
        /// </summary>
        public bool ActivateMomentX
        {
            get { return Model.ActivateMomentX; }
            set
            {
                // Skipping equal values means a binding that writes the current value back adds no
                // script entry and raises no notifications.
                if (Model.ActivateMomentX != value)
                {
                    Model.ActivateMomentX = value;
                    // The property name comes from nameof, so renaming the property also changes
                    // the name written into the script.
                    string cmdscript = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(ActivateMomentX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(cmdscript, true, true);
                    RaisePropertyChanged(() => ActivateMomentX);
                    RaisePropertyChanged(() => ActivateMomentY);
                    RaisePropertyChanged(() => ActivateMomentZ);
                    // MomentX is raised along with the flags so that controls whose state depends
                    // on whether X is active read their value again.
                    RaisePropertyChanged(() => MomentX);
                }
            }
        }

        /// <summary>
        /// 拘束条件Y   プロパティ type.bool 
        /// </summary>
        public bool ActivateMomentY
        {
            get { return Model.ActivateMomentY; }
            set
            {
                if (Model.ActivateMomentY != value)
                {
                    // As with X, the model is written first, and the change is then scripted and
                    // announced.
                    Model.ActivateMomentY = value;
                    string cmdscript = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(ActivateMomentY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(cmdscript, true, true);
                    RaisePropertyChanged(() => ActivateMomentY);
                    RaisePropertyChanged(() => ActivateMomentY);
                    RaisePropertyChanged(() => ActivateMomentZ);
                    RaisePropertyChanged(() => MomentY);
                }
            }
        }

        /// <summary>
        /// 拘束条件Z   プロパティ type.bool 
        /// </summary>
        public bool ActivateMomentZ
        {
            get { return Model.ActivateMomentZ; }
            set
            {
                if (Model.ActivateMomentZ != value)
                {
                    // Same order as for X and Y: model, then script history, then notifications.
                    Model.ActivateMomentZ = value;
                    string cmdscript = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(ActivateMomentZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(cmdscript, true, true);
                    RaisePropertyChanged(() => ActivateMomentZ);
                    RaisePropertyChanged(() => ActivateMomentY);
                    RaisePropertyChanged(() => ActivateMomentZ);
                    RaisePropertyChanged(() => MomentZ);
                }
            }
        }

        /// <summary>
        /// 荷重X   プロパティ type.double 
        /// </summary>
        public double MomentX
        {
            get { return Model.MomentX; }
            set
            {
                // Doubles are compared exactly, so any difference at all counts as an edit. NaN
                // never equals itself, so assigning NaN records a script entry every time.
                if (Model.MomentX != value)
                {
                    Model.MomentX = value;
                    // The script is built after the model is updated, so the history entry
                    // describes an edit that has already been applied.
                    string cmdscript = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(MomentX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(cmdscript, true, true);
                    RaisePropertyChanged(() => MomentX);
                }
            }
        }

        /// <summary>
        /// 荷重Y   プロパティ type.double 
        /// </summary>
        public double MomentY
        {
            get { return Model.MomentY; }
            set
            {
                // Same exact comparison as MomentX. For example, changing 1.0 to 1.0 records
                // nothing, while changing 1.0 to 1.0000001 records an entry.
                if (Model.MomentY != value)
                {
                    Model.MomentY = value;
                    string cmdscript = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(MomentY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(cmdscript, true, true);
                    RaisePropertyChanged(() => MomentY);
                }
            }
        }

        /// <summary>
        /// 荷重Z   プロパティ type.double 
        /// </summary>
        public double MomentZ
        {
            get { return Model.MomentZ; }
            set
            {
                if (Model.MomentZ != value)
                {
                    Model.MomentZ = value;
                    string cmdscript = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(MomentZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(cmdscript, true, true);
                    RaisePropertyChanged(() => MomentZ);
                }
            }
        }

        public string MomentXUnit
        {
            get { return Model.MomentXUnit; }
            set
            {
                // Strings are compared by value, but a null unit differs from an empty one, so
                // switching between them is recorded as an edit.
                if (Model.MomentXUnit != value)
                {
                    Model.MomentXUnit = value;
                    string cmdscript = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(MomentXUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(cmdscript, true, true);
                    // MomentX is raised together with its unit so that controls showing the X
                    // value read it again after the unit changes.
                    RaisePropertyChanged(() => MomentX);
                    RaisePropertyChanged(() => MomentXUnit);
                }
            }
        }

        public string MomentYUnit
        {
            get { return Model.MomentYUnit; }
            set
            {
                if (Model.MomentYUnit != value)
                {
                    Model.MomentYUnit = value;
                    string cmdscript = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(MomentYUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(cmdscript, true, true);
                    // Same pairing as for X: the Y value is read again whenever its unit changes.
                    RaisePropertyChanged(() => MomentY);
                    RaisePropertyChanged(() => MomentYUnit);
                }
            }
        }

        public string MomentZUnit
        {
            get { return Model.MomentZUnit; }
            set
            {
                if (Model.MomentZUnit != value)
                {
                    Model.MomentZUnit = value;
                    string cmdscript = BoundaryConditionEditCommand.Instance.ToScript(new System.Tuple<AmCondition, string, object>(Model, nameof(MomentZUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(cmdscript, true, true);
                    // Likewise for Z: the value notification comes before the unit notification,
                    // matching the X and Y setters.
                    RaisePropertyChanged(() => MomentZ);
                    RaisePropertyChanged(() => MomentZUnit);
                }
            }
        }
    }
}
