/*
 * Exposes the shared T3d mesh-generator option set as bindable properties and records each edit as
 * a script line. Every setter compares the incoming value with the stored one and writes it into
 * T3dGlobalOptions.Instance. It then asks FEMeshGeneratorEditCommand.Instance for the script text
 * of a key/value tuple, appends that text to ScriptManager's history and raises a change
 * notification. Changes made elsewhere flow back the other way: after a script runs or the base
 * unit system changes, all properties are re-announced so bindings re-read the singleton. Event
 * subscriptions made in the constructor are removed in Dispose.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Utils;
using System;
using System.Linq.Expressions;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Each editable property passes straight through to a member of Options, and the view model
    /// keeps no copy of option values. The getters therefore reflect the singleton's current state,
    /// including changes made by scripts or by SetDefault.
    /// </summary>
    public class T3dGlobalOptionsViewModel : AnchorableViewModel
    {
        //CONSTRUCTORS
        public T3dGlobalOptionsViewModel(string title)
            : base(title, AnchorableWindows.T3dGlobalOptions)
        {
            // Binds to the shared singleton rather than a fresh instance, so everything that
            // touches T3dGlobalOptions.Instance sees and changes the same values. The private
            // setter is assigned only here.
            this.Options = T3dGlobalOptions.Instance;
            // Both arrays are filled once from whatever HelperFunctions.GetValuesOfEnum returns
            // for each enum and are not rebuilt after construction.
            this.AvailableGeometryFilters = HelperFunctions.GetValuesOfEnum<T3dGeometryFilter>();
            this.AvailableMidNodesConflicts = HelperFunctions.GetValuesOfEnum<T3dMidNodesConflict>();

            // ScriptManager.Instance and the static SharedSettingsObject event hold a reference to
            // this instance through these handlers. Dispose must run to detach them, or the
            // handlers keep firing and keep the instance reachable.
            ScriptManager.Instance.ScriptWasExecuted += this.ScriptManager_ScriptWasExecuted;
            // The units event is static, so it is subscribed through the type rather than through
            // an instance.
            SharedSettingsObject.UnitsBaseSystemChanged += this.UnitsBaseSystemChanged;
        }


        //PROPERTIES
        public T3dGlobalOptions Options { get; private set; }

        /// <summary>
        /// This is the template for every setter in the class. Because of the inequality check,
        /// assigning the value already stored adds no script line and raises no notification, so a
        /// repeated assignment cannot fill the history with duplicates.
        /// </summary>
        public T3dGeometryFilter GeometryFilter
        {
            get
            {
                return this.Options.GeometryFilter;
            }
            set
            {
                if (this.Options.GeometryFilter != value)
                {
                    // The option is written before the script is built, so the singleton already
                    // holds the new value when ToScript runs and when the history receives the
                    // line.
                    this.Options.GeometryFilter = value;
                    // The key string must match the name the script command expects for this
                    // option. The value travels as the tuple's object item, which is how value
                    // edits are passed throughout this class.
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("GeometryFilter", value));
                    // Recording happens synchronously inside the setter, so one assignment yields
                    // one history entry. IsEnabledUserDefinedEpsilon is the only setter here that
                    // can yield two.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The notification comes last, after both the option and the history are
                    // updated, so anything reacting to it sees a consistent state. The lambda
                    // names the property without a string literal.
                    this.RaisePropertyChanged(() => this.GeometryFilter);
                }
            }
        }

        /// <summary>
        /// Flag options are objects whose Value holds the boolean. This property and the flags that
        /// follow repeat the GeometryFilter pattern, with only the option and the key name changed.
        /// </summary>
        public Boolean SilentMode
        {
            get
            {
                return this.Options.SilentMode.Value;
            }
            set
            {
                if (this.Options.SilentMode.Value != value)
                {
                    // The write goes to the wrapper's Value, not to the wrapper itself, so the
                    // same option object stays in place inside the singleton.
                    this.Options.SilentMode.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("SilentMode", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.SilentMode);
                }
            }
        }

        public Boolean SuppressWarnings
        {
            get
            {
                return this.Options.SuppressWarnings.Value;
            }
            set
            {
                if (this.Options.SuppressWarnings.Value != value)
                {
                    this.Options.SuppressWarnings.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("SuppressWarnings", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.SuppressWarnings);
                }
            }
        }

        public Boolean IncludeVirtualEntities
        {
            get
            {
                return this.Options.IncludeVirtualEntities.Value;
            }
            set
            {
                if (this.Options.IncludeVirtualEntities.Value != value)
                {
                    this.Options.IncludeVirtualEntities.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("IncludeVirtualEntities", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.IncludeVirtualEntities);
                }
            }
        }

        public Boolean EnableCurvatureViolation
        {
            get
            {
                return this.Options.EnableCurvatureViolation.Value;
            }
            set
            {
                if (this.Options.EnableCurvatureViolation.Value != value)
                {
                    this.Options.EnableCurvatureViolation.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("EnableCurvatureViolation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.EnableCurvatureViolation);
                }
            }
        }

        /// <summary>
        /// This setter does not consult IsEnabledBoundaryConforming. That property is computed
        /// separately from ElementDegree.
        /// </summary>
        public Boolean BoundaryConforming
        {
            get
            {
                return this.Options.BoundaryConforming.Value;
            }
            set
            {
                if (this.Options.BoundaryConforming.Value != value)
                {
                    this.Options.BoundaryConforming.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("BoundaryConforming", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.BoundaryConforming);
                }
            }
        }

        /// <summary>
        /// Derived, with no stored state. It is true only when ElementDegree equals 2, so degree 1
        /// gives false and degree 2 gives true.
        /// </summary>
        public Boolean IsEnabledBoundaryConforming
        {
            get
            {
                // With no setter of its own, this property relies on the ElementDegree setter to
                // raise its change notification.
                return this.ElementDegree == 2;
            }
        }

        public Boolean DisableDefaultDesignation
        {
            get
            {
                return this.Options.DisableDefaultDesignation.Value;
            }
            set
            {
                if (this.Options.DisableDefaultDesignation.Value != value)
                {
                    this.Options.DisableDefaultDesignation.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("DisableDefaultDesignation", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.DisableDefaultDesignation);
                }
            }
        }

        public Boolean DisableNodalSmoothing
        {
            get
            {
                return this.Options.DisableNodalSmoothing.Value;
            }
            set
            {
                if (this.Options.DisableNodalSmoothing.Value != value)
                {
                    this.Options.DisableNodalSmoothing.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("DisableNodalSmoothing", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.DisableNodalSmoothing);
                }
            }
        }

        public Boolean DisableQuadAndHexa
        {
            get
            {
                return this.Options.DisableQuadAndHexa.Value;
            }
            set
            {
                if (this.Options.DisableQuadAndHexa.Value != value)
                {
                    this.Options.DisableQuadAndHexa.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("DisableQuadAndHexa", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.DisableQuadAndHexa);
                }
            }
        }

        public Boolean EnableConvexityCheck
        {
            get
            {
                return this.Options.EnableConvexityCheck.Value;
            }
            set
            {
                if (this.Options.EnableConvexityCheck.Value != value)
                {
                    this.Options.EnableConvexityCheck.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("EnableConvexityCheck", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.EnableConvexityCheck);
                }
            }
        }

        public Boolean IncludeReinforcements
        {
            get
            {
                return this.Options.IncludeReinforcements.Value;
            }
            set
            {
                if (this.Options.IncludeReinforcements.Value != value)
                {
                    this.Options.IncludeReinforcements.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("IncludeReinforcements", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.IncludeReinforcements);
                }
            }
        }

        /// <summary>
        /// Doubles are compared with exact inequality, so any difference at all, for example 0.5 to
        /// 0.5000001, is stored and recorded as a new script line.
        /// </summary>
        public Double DefaultMeshSize
        {
            get
            {
                return this.Options.DefaultMeshSize.Value;
            }
            set
            {
                if (this.Options.DefaultMeshSize.Value != value)
                {
                    this.Options.DefaultMeshSize.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("DefaultMeshSize", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.DefaultMeshSize);
                }
            }
        }

        public Double UniformMeshSize
        {
            get
            {
                return this.Options.UniformMeshSize.Value;
            }
            set
            {
                if (this.Options.UniformMeshSize.Value != value)
                {
                    this.Options.UniformMeshSize.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("UniformMeshSize", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.UniformMeshSize);
                }
            }
        }

        public Double DefaultCurveDensity
        {
            get
            {
                return this.Options.DefaultCurveDensity.Value;
            }
            set
            {
                if (this.Options.DefaultCurveDensity.Value != value)
                {
                    this.Options.DefaultCurveDensity.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("DefaultCurveDensity", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.DefaultCurveDensity);
                }
            }
        }

        /// <summary>
        /// This property only switches the user-defined epsilon on or off; the number lives in
        /// UserDefinedEpsilon. The key is the same one the value setter uses, but it is passed as a
        /// Tuple&lt;string, bool&gt;. The tuple type is the only thing that separates this enable
        /// edit from a value edit in what ToScript receives.
        /// </summary>
        public Boolean IsEnabledUserDefinedEpsilon
        {
            get
            {
                return this.Options.UserDefinedEpsilon.IsEnabled;
            }
            set
            {
                if (this.Options.UserDefinedEpsilon.IsEnabled != value)
                {
                    this.Options.UserDefinedEpsilon.IsEnabled = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, bool>("UserDefinedEpsilon", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The re-read returns the value just stored, so this branch runs exactly when
                    // the toggle has been switched off.
                    if (!this.IsEnabledUserDefinedEpsilon)
                    {
                        // This reset goes through the UserDefinedEpsilon setter, so it is recorded
                        // as a second script line after the toggle line and raises its own
                        // notification. Example: with epsilon 0.001 and a coordinate tolerance of
                        // 0.0001, switching off adds two history entries. If the epsilon already
                        // equals the tolerance, only the toggle line is added.
                        this.UserDefinedEpsilon = ProjectSettings.Instance.CoordinateTolerance;
                    }
                    this.RaisePropertyChanged(() => this.IsEnabledUserDefinedEpsilon);
                }
            }
        }

        public Double UserDefinedEpsilon
        {
            get
            {
                return this.Options.UserDefinedEpsilon.Value;
            }
            set
            {
                if (this.Options.UserDefinedEpsilon.Value != value)
                {
                    this.Options.UserDefinedEpsilon.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("UserDefinedEpsilon", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.UserDefinedEpsilon);
                }
            }
        }

        /// <summary>
        /// Uses the same enable/value split as the epsilon pair, but switching it off leaves
        /// MeshSizeMultFactor unchanged.
        /// </summary>
        public Boolean IsEnabledMeshSizeMultFactor
        {
            get
            {
                return this.Options.MeshSizeMultFactor.IsEnabled;
            }
            set
            {
                if (this.Options.MeshSizeMultFactor.IsEnabled != value)
                {
                    this.Options.MeshSizeMultFactor.IsEnabled = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, bool>("MeshSizeMultFactor", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.IsEnabledMeshSizeMultFactor);
                }
            }
        }

        /// <summary>
        /// Recorded under the same key as IsEnabledMeshSizeMultFactor, but with an object payload,
        /// which marks it as the value edit.
        /// </summary>
        public Double MeshSizeMultFactor
        {
            get
            {
                return this.Options.MeshSizeMultFactor.Value;
            }
            set
            {
                if (this.Options.MeshSizeMultFactor.Value != value)
                {
                    this.Options.MeshSizeMultFactor.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("MeshSizeMultFactor", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MeshSizeMultFactor);
                }
            }
        }

        public Boolean IsEnabledDefaultCurvatureRate
        {
            get
            {
                return this.Options.DefaultCurvatureRate.IsEnabled;
            }
            set
            {
                if (this.Options.DefaultCurvatureRate.IsEnabled != value)
                {
                    this.Options.DefaultCurvatureRate.IsEnabled = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, bool>("DefaultCurvatureRate", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.IsEnabledDefaultCurvatureRate);
                }
            }
        }

        /// <summary>
        /// The rate can be written whether or not IsEnabledDefaultCurvatureRate is set, and each
        /// change is recorded as its own script line.
        /// </summary>
        public Double DefaultCurvatureRate
        {
            get
            {
                return this.Options.DefaultCurvatureRate.Value;
            }
            set
            {
                if (this.Options.DefaultCurvatureRate.Value != value)
                {
                    this.Options.DefaultCurvatureRate.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("DefaultCurvatureRate", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.DefaultCurvatureRate);
                }
            }
        }

        /// <summary>
        /// The toggle and the factor below are independent setters. Changing one never writes,
        /// records or notifies the other.
        /// </summary>
        public Boolean IsEnabledCurvatureRateMultFactor
        {
            get
            {
                return this.Options.CurvatureRateMultFactor.IsEnabled;
            }
            set
            {
                if (this.Options.CurvatureRateMultFactor.IsEnabled != value)
                {
                    this.Options.CurvatureRateMultFactor.IsEnabled = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, bool>("CurvatureRateMultFactor", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.IsEnabledCurvatureRateMultFactor);
                }
            }
        }

        public Double CurvatureRateMultFactor
        {
            get
            {
                return this.Options.CurvatureRateMultFactor.Value;
            }
            set
            {
                if (this.Options.CurvatureRateMultFactor.Value != value)
                {
                    this.Options.CurvatureRateMultFactor.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("CurvatureRateMultFactor", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.CurvatureRateMultFactor);
                }
            }
        }


        /// <summary>
        /// Enabling or disabling the element degree does not notify IsEnabledBoundaryConforming,
        /// because that property depends only on the degree value.
        /// </summary>
        public Boolean IsEnabledElementDegree
        {
            get
            {
                return this.Options.ElementDegree.IsEnabled;
            }
            set
            {
                if (this.Options.ElementDegree.IsEnabled != value)
                {
                    this.Options.ElementDegree.IsEnabled = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, bool>("ElementDegree", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.IsEnabledElementDegree);
                }
            }
        }

        public Int32 ElementDegree
        {
            get
            {
                return this.Options.ElementDegree.Value;
            }
            set
            {
                if (this.Options.ElementDegree.Value != value)
                {
                    this.Options.ElementDegree.Value = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("ElementDegree", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Raised before ElementDegree's own notification so the dependent enable state
                    // refreshes with the same change. Without it, a move from degree 1 to 2 would
                    // leave BoundaryConforming's enable state stale until the next full refresh.
                    this.RaisePropertyChanged(() => this.IsEnabledBoundaryConforming);
                    this.RaisePropertyChanged(() => this.ElementDegree);
                }
            }
        }

        public Boolean IsEnabledMidNodesConflict
        {
            get
            {
                return this.Options.MidNodesConflict.IsEnabled;
            }
            set 
            {
                if (this.Options.MidNodesConflict.IsEnabled != value)
                {
                    this.Options.MidNodesConflict.IsEnabled = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, bool>("MidNodesConflict", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.IsEnabledMidNodesConflict);
                }
            }
        }

        public T3dMidNodesConflict MidNodesConflict
        {
            get
            {
                // The option stores the choice as an integer and the getter casts it back to the
                // enum. An integer with no matching member comes back as an unnamed enum value
                // rather than failing.
                return (T3dMidNodesConflict)this.Options.MidNodesConflict.Value;
            }
            set 
            {
                // The comparison and the write both use int, so the check matches the option's
                // storage type.
                if (this.Options.MidNodesConflict.Value != (int)value)
                {
                    this.Options.MidNodesConflict.Value = (int)value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object>("MidNodesConflict", (int)value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MidNodesConflict);
                }
            }
        }

        public Boolean MeshQualityReport1
        {
            get
            {
                // Property suffix n maps to Selected[n], so MeshQualityReport3 reads and writes
                // Selected[3]. Indexes 1 through 8 must be valid for Selected.
                return this.Options.MeshQualityReport.Selected[1];
            }
            set 
            {
                if (this.Options.MeshQualityReport.Selected[1] != value)
                {
                    this.Options.MeshQualityReport.Selected[1] = value;
                    // A three-item tuple carries the slot index alongside the key and the flag, so
                    // one script key covers all eight report switches. The index passed here must
                    // match the index written above.
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("MeshQualityReport", value, 1));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MeshQualityReport1);
                }
            }
        }

        public Boolean MeshQualityReport2
        {
            get
            {
                return this.Options.MeshQualityReport.Selected[2];
            }
            set 
            {
                if (this.Options.MeshQualityReport.Selected[2] != value)
                {
                    this.Options.MeshQualityReport.Selected[2] = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("MeshQualityReport", value, 2));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MeshQualityReport2);
                }
            }
        }

        public Boolean MeshQualityReport3
        {
            get
            {
                return this.Options.MeshQualityReport.Selected[3];
            }
            set 
            {
                if (this.Options.MeshQualityReport.Selected[3] != value)
                {
                    this.Options.MeshQualityReport.Selected[3] = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("MeshQualityReport", value, 3));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MeshQualityReport3);
                }
            }
        }

        public Boolean MeshQualityReport4
        {
            get
            {
                return this.Options.MeshQualityReport.Selected[4];
            }
            set 
            {
                if (this.Options.MeshQualityReport.Selected[4] != value)
                {
                    this.Options.MeshQualityReport.Selected[4] = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("MeshQualityReport", value, 4));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MeshQualityReport4);
                }
            }
        }

        public Boolean MeshQualityReport5
        {
            get
            {
                return this.Options.MeshQualityReport.Selected[5];
            }
            set 
            {
                if (this.Options.MeshQualityReport.Selected[5] != value)
                {
                    this.Options.MeshQualityReport.Selected[5] = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("MeshQualityReport", value, 5));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MeshQualityReport5);
                }
            }
        }

        public Boolean MeshQualityReport6
        {
            get
            {
                return this.Options.MeshQualityReport.Selected[6];
            }
            set 
            {
                if (this.Options.MeshQualityReport.Selected[6] != value)
                {
                    this.Options.MeshQualityReport.Selected[6] = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("MeshQualityReport", value, 6));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MeshQualityReport6);
                }
            }
        }

        public Boolean MeshQualityReport7
        {
            get
            {
                return this.Options.MeshQualityReport.Selected[7];
            }
            set 
            {
                if (this.Options.MeshQualityReport.Selected[7] != value)
                {
                    this.Options.MeshQualityReport.Selected[7] = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("MeshQualityReport", value, 7));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MeshQualityReport7);
                }
            }
        }

        public Boolean MeshQualityReport8
        {
            get
            {
                return this.Options.MeshQualityReport.Selected[8];
            }
            set 
            {
                if (this.Options.MeshQualityReport.Selected[8] != value)
                {
                    this.Options.MeshQualityReport.Selected[8] = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("MeshQualityReport", value, 8));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.MeshQualityReport8);
                }
            }
        }

        /// <summary>
        /// Weighting follows the MeshQualityReport layout, with slots 1 and 2 only, recorded under
        /// the Weighting key together with the slot index.
        /// </summary>
        public Boolean Weighting1
        {
            get
            {
                return this.Options.Weighting.Selected[1];
            }
            set 
            {
                if (this.Options.Weighting.Selected[1] != value)
                {
                    this.Options.Weighting.Selected[1] = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("Weighting", value, 1));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.Weighting1);
                }
            }
        }

        public Boolean Weighting2
        {
            get
            {
                return this.Options.Weighting.Selected[2];
            }
            set 
            {
                if (this.Options.Weighting.Selected[2] != value)
                {
                    this.Options.Weighting.Selected[2] = value;
                    string script = FEMeshGeneratorEditCommand.Instance.ToScript(
                        new Tuple<string, object, int>("Weighting", value, 2));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.Weighting2);
                }
            }
        }
        /// <summary>
        /// Assigned once in the constructor and never notified, so callers see the same array
        /// instance for the object's lifetime.
        /// </summary>
        public T3dGeometryFilter[] AvailableGeometryFilters { get; private set; }

        public T3dMidNodesConflict[] AvailableMidNodesConflicts { get; private set; }

        //EVENT METHODS
        private void ScriptManager_ScriptWasExecuted()
        {
            // A script can change T3dGlobalOptions.Instance without going through these setters.
            // Every property is therefore re-announced so the getters are read again against the
            // singleton's new values.
            base.UpdateAllProperties();
        }

        private void UnitsBaseSystemChanged(Object sender, EventArgs e)
        {
            // Replaces the current option values with the singleton's defaults when the unit base
            // system changes. This handler adds no script line for the reset.
            T3dGlobalOptions.Instance.SetDefault();
            // The reset has to come first; refreshing before it would re-announce the old values.
            base.UpdateAllProperties();
        }

        //OVERRIDES
        protected override void Dispose(bool disposing)
        {
            // Both handlers are detached before base cleanup. Without this, the static units event
            // would keep this instance reachable for the life of the process and keep invoking its
            // handler.
            ScriptManager.Instance.ScriptWasExecuted -= this.ScriptManager_ScriptWasExecuted;
            SharedSettingsObject.UnitsBaseSystemChanged -= this.UnitsBaseSystemChanged;

            // Base disposal runs last, after both subscriptions are gone, so neither event can
            // reach the instance during or after it.
            base.Dispose(disposing);
        }
    }
}
