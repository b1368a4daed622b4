/*
 * Exposes one AmParameters set to a WPF dialog as bindable properties, reaching the model through
 * the Parameters cast of the base Model. A constructor assigns Model and the title, and then
 * SetRules and SetLabels point the base class at the model's own rule and label collections. The
 * edit constructor also validates at that point. A setter that accepts a change stores the value
 * into the model. It then hands a tuple of the model, the property name and the new value to
 * SolutionParametersEditCommand.ToScript, and the resulting text goes into ScriptManager's
 * history. The visibility, span and enabled getters hold no state and are recomputed from the
 * model or from PreProject's analysis type on every read, so a setter must raise them for the view
 * to refresh. Some setters call other setters, so a single edit can leave several script lines in
 * a fixed order.
 */
using System;
using AtenaStudio.Common;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.T3d;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// This is the view model for the solution-parameters dialog. Every setter follows one pattern:
    /// skip when the value is unchanged, write the value to the model, record a replayable
    /// SolutionParametersEditCommand script, then raise change notifications for the property and
    /// for any visibility or dependent fields bound to it.
    /// </summary>
    public sealed class AmParametersViewModel : AmViewModel
    {
        #region Fields
        /// <summary>
        /// This is the shared collection of parameter sets, captured when the view model is built.
        /// </summary>
        private AmParametersCollection _collection = DataCenter.Instance.AmParameters;
        #endregion

        #region Constructors
        /// <summary>
        ///  Konstruktor za novu komponentu. 
        /// </summary>
        public AmParametersViewModel()
            : base(false)
        {
            // A new set starts from a fresh model and is not validated on open, unlike the edit
            // constructor.
            Model              = new AmParameters();
            // The new-set title is a fixed localized string with no placeholder, while the edit
            // constructor formats the set's Id into its own title.
            DialogTitle        = Analysis.NewParametersHdr;

            // Rules and labels come from the model, so Model must be assigned before these calls.
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Konstruktor za postojecu komponentu.
        /// </summary>
        /// <param name="parameters">Model koji se edituje.</param>
        public AmParametersViewModel(AmParameters parameters)
            : base(true)
        {
            // The model is edited in place, and every setter writes straight to it as it runs.
            Model              = parameters;
            // Parameters is read right after Model is assigned, so a null argument makes
            // Parameters.Id throw a NullReferenceException here. The argument must therefore be a
            // real AmParameters instance.
            DialogTitle        = string.Format(Analysis.EditParametersHdrFmt, Parameters.Id);

            // The rules are installed before ValidateAll below, so validation on open runs against
            // the model's own rule collection.
            SetRules();
            SetLabels();
            // An existing set is validated as soon as the dialog opens, so stored invalid values
            // are flagged immediately.
            ValidateAll();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Every getter and setter goes through this cast on each access instead of a cached field,
        /// so any later assignment to Model is picked up at once.
        /// </summary>
        public AmParameters Parameters
        {
            // Returns null if Model holds something other than AmParameters. Every member below
            // dereferences it.
            get { return Model as AmParameters; }
        }

        #region Common

        /// <summary>
        /// Only this setter calls a validation method before storing. Every other setter here
        /// stores the incoming value as delivered, apart from the BestIterationForCriteria guards.
        /// </summary>
        public string Name
        {
            get { return Parameters.Name; }
            set
            {
                // String comparison is by value, so re-entering the same text is a no-op. Null and
                // the empty string count as different values.
                if (Parameters.Name != value)
                {
                    // A rejected name leaves the model untouched and records no script.
                    if (!ValidateName(value, DataCenter.Instance.AmParameters))
                        return;

                    // Unlike the other setters, this one records the script line before the value
                    // is assigned to the model.
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "Name", value));
                    // The tuple already carries the new value, so the recorded line holds the new
                    // name even though the model still holds the old one at this point.
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    Parameters.Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        /// <summary>
        /// Switching the flag off leaves the current name as it is, and only switching it on
        /// rewrites the name.
        /// </summary>
        public bool AutomaticName
        {
            get { return Parameters.AutomaticName; }
            set
            {
                if (Parameters.AutomaticName != value)
                {
                    // The flag and its script line are committed before the name is generated. If
                    // ValidateName rejects the generated name, the flag stays on, its line stays
                    // in the history and the old name remains.
                    Parameters.AutomaticName = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "AutomaticName", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Switching automatic naming on regenerates the name through the Name setter.
                    // That setter validates the name and records its own script line after the
                    // AutomaticName line.
                    if(value)
                        Name = Parameters.GetAutomaticName();

                    // The flag is notified last, after any Name change made by the nested setter,
                    // so bound views receive the new name before the flag update.
                    RaisePropertyChanged(() => AutomaticName);
                }
            }
        }

        /// <summary>
        /// Description has no validation and nothing depends on it. Any string the binding delivers
        /// is stored and recorded, and only its own name is raised.
        /// </summary>
        public string Description
        {
            get { return Parameters.Description; }
            set
            {
                if (Parameters.Description != value)
                {
                    Parameters.Description = value;
                    // Each script entry bundles the model, the property name as a literal string
                    // and the new value boxed as object. The literal must stay in step with the
                    // property it stands for, because ToScript receives only that text.
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "Description", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Description);
                }
            }
        }

        /// <summary>
        /// This reads the project singleton, not the model, so the result is the same for every
        /// parameter set in the project. No setter in this class notifies it.
        /// </summary>
        public bool SolutionMethodIsEnabled
        {
            // Solution method choice is only editable for load-controlled analyses.
            get { return PreProject.Instance.AnalysisType == AnalysisType.Static; }
        }

        /// <summary>
        /// For example, LU gives Collapsed, PARDISO gives Collapsed, and any other LinearSolverType
        /// value gives Visible. The LinearSolver setter raises this.
        /// </summary>
        public Visibility SolverIterationLimitVisibility
        {
            // Skyline and Pardiso hide the solver iteration limit, and every other solver shows
            // it.
            get { return (LinearSolver == LinearSolverType.LU || LinearSolver == LinearSolverType.PARDISO) ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Any method other than ArcLength collapses the tab. The arc-length values keep their
        /// stored numbers while the tab is hidden, because nothing resets them.
        /// </summary>
        public Visibility ArcLengthTabVisibility
        {
            // The arc-length tab appears only for the load-controlled arc-length method.
            // SolutionMethod's setter raises this.
            get { return SolutionMethod == SolutionMethod.ArcLength ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Visibility LineSearchVisibility
        {
            get
            {
                // Line search is hidden for transport analyses, which have none. This depends on
                // the project, not the model, so no setter here raises it.
                return PreProject.Instance.AnalysisType == AnalysisType.Transport
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }
        #endregion

        #region Solution Method

        /// <summary>
        /// Together with PardisoAccuracyVisibility this gives three layouts: LU shows neither
        /// accuracy field, PARDISO shows both, and any other solver shows only the accuracy factor.
        /// </summary>
        public Visibility ExtendAccuracyVisibility
        {
            get
            {
                // The accuracy factor is shown for every solver except Skyline.
                return LinearSolver != LinearSolverType.LU
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public Visibility PardisoAccuracyVisibility
        {
            get
            {
                // The Pardiso accuracy field is shown only for the Pardiso solver.
                return LinearSolver != LinearSolverType.PARDISO
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        /// <summary>
        /// If NegligibleSizeType holds a value other than Absolute or Relative, this field and the
        /// relative one both collapse. The NegligibleSizeType setter raises both.
        /// </summary>
        public Visibility NegligibleSizeAbsVisibility
        {
            // Only the field matching the chosen negligible-size type is visible. The other one
            // collapses.
            get { return NegligibleSizeType != NegligibleSizeType.Absolute ? Visibility.Collapsed : Visibility.Visible; }

        }
        public Visibility NegligibleSizeRelVisibility
        {
            get { return NegligibleSizeType != NegligibleSizeType.Relative ? Visibility.Collapsed : Visibility.Visible; }

        }

        /// <summary>
        /// With Specify the span is 1 and StepLengthVisibility is Visible. With any other choice
        /// the span is 2 and the length field is Hidden, so the selector stretches over the slot
        /// the field still reserves.
        /// </summary>
        public int StepLengthColumnSpan
        {
            // Without a user-defined step length, the selector spans both grid columns, because
            // the length field beside it is hidden.
            get { return BaseStepLength != ArcLengthBaseStepLength.Specify ? 2 : 1; }
        }

        public Visibility StepLengthVisibility
        {
            // Hidden rather than Collapsed keeps the field's layout slot, which the column span
            // above adjusts for.
            get { return BaseStepLength != ArcLengthBaseStepLength.Specify ? Visibility.Hidden :  Visibility.Visible; }
        }

        public Visibility StepLengthAtNodeVisibility
        {
            // Hidden rather than Collapsed keeps the node fields' layout space reserved.
            get { return !StepLengthAtNode ? Visibility.Hidden : Visibility.Visible; }
        }

        /// <summary>
        /// This follows only the UseLineSearch flag. The surrounding line-search section is
        /// governed separately by LineSearchVisibility, which depends on the analysis type.
        /// </summary>
        public Visibility LineSearchGroupVisibility
        {
            get { return !UseLineSearch ? Visibility.Collapsed : Visibility.Visible; }
        }

        #endregion

        #region Solution Break Criteria

        /// <summary>
        /// The UseCustomBreakCriteria setter raises this together with all eight step and iteration
        /// values.
        /// </summary>
        public Visibility CustomBreakCriteriaVisibility
        {
            get { return !UseCustomBreakCriteria ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// The UseIterationWithLowestError setter raises this, and the RepeatNoConvergedStep setter
        /// raises the group visibility below.
        /// </summary>
        public Visibility LowestErrorGroupVisibility
        {
            get { return !UseIterationWithLowestError ? Visibility.Collapsed : Visibility.Visible; }
        }

        public Visibility NoConvergedStepGroupVisibility
        {
            get { return !RepeatNoConvergedStep ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// Like SolutionMethodIsEnabled, this depends on the project's analysis type, and no setter
        /// in this class notifies it.
        /// </summary>
        public bool RepeatNoConvergedStepIsEnabled
        {
            // Repeating an unconverged step is unavailable for transport analyses.
            get { return PreProject.Instance.AnalysisType != AnalysisType.Transport; }
        }

        #endregion

        #region Solution Method Controls

        /// <summary>
        /// Changing the method resets no arc-length value, so switching away and back keeps
        /// LoadDisplacementRatio, ReferenceNumberOfIterations and StepLength as they were.
        /// </summary>
        public SolutionMethod SolutionMethod
        {
            get { return Parameters.SolutionMethod; }
            set
            {
                if (Parameters.SolutionMethod != value)
                {
                    Parameters.SolutionMethod = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "SolutionMethod", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // The arc-length tab and its fields are refreshed because their visibility or
                    // meaning depends on the method.
                    RaisePropertyChanged(() => ArcLengthTabVisibility);
                    RaisePropertyChanged(() => LoadDisplacementRatio);
                    RaisePropertyChanged(() => ReferenceNumberOfIterations);
                    RaisePropertyChanged(() => StepLength);

                    RaisePropertyChanged(() => SolutionMethod);
                }
            }
        }

        /// <summary>
        /// This is a plain pass-through. No getter here depends on it, so only its own name is
        /// raised.
        /// </summary>
        public OptimizationAlgorithm OptimizationAlgorithm 
        {
            get { return Parameters.OptimizationAlgorithm; }
            set
            {
                if (Parameters.OptimizationAlgorithm != value)
                {
                    Parameters.OptimizationAlgorithm = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "OptimizationAlgorithm", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => OptimizationAlgorithm);
                }
            }
        }

        /// <summary>
        /// Only SolutionMethodSubtype is written here. UpdateStrategy and PredictorType are re-read
        /// rather than assigned, so the bindings show whatever the model returns for them after the
        /// change.
        /// </summary>
        public SolutionMethodSubtype SolutionMethodSubtype 
        {
            get { return Parameters.SolutionMethodSubtype; }
            set
            {
                if (Parameters.SolutionMethodSubtype != value)
                {
                    Parameters.SolutionMethodSubtype = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "SolutionMethodSubtype", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // Update strategy and predictor are refreshed as well, since their displayed
                    // values may depend on the subtype.
                    RaisePropertyChanged(() => SolutionMethodSubtype);
                    RaisePropertyChanged(() => UpdateStrategy);
                    RaisePropertyChanged(() => PredictorType);
                }
            }
        }

        /// <summary>
        /// This is also re-notified, without being written, by the SolutionMethodSubtype setter.
        /// </summary>
        public UpdateStrategy UpdateStrategy 
        {
            get { return Parameters.UpdateStrategy; }
            set
            {
                if (Parameters.UpdateStrategy != value)
                {
                    Parameters.UpdateStrategy = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "UpdateStrategy", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => UpdateStrategy);
                }
            }
        }

        /// <summary>
        /// Like UpdateStrategy, this is re-notified by the SolutionMethodSubtype setter and
        /// otherwise changes only through this setter.
        /// </summary>
        public PredictorType PredictorType
        {
            get { return Parameters.PredictorType; }
            set
            {
                if (Parameters.PredictorType != value)
                {
                    Parameters.PredictorType = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "PredictorType", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => PredictorType);
                }
            }
        }

        #endregion

        #region SolutionMethod Data

        /// <summary>
        /// For example, switching from LU to PARDISO leaves the iteration-limit field collapsed and
        /// makes both accuracy fields visible. Switching on to any other solver shows the iteration
        /// limit and the accuracy factor and collapses the Pardiso field.
        /// </summary>
        public LinearSolverType LinearSolver 
        {
            get { return Parameters.LinearSolver; }
            set
            {
                if (Parameters.LinearSolver != value)
                {
                    // Solver-specific values such as SolverIterationLimit and
                    // PardisoRequiredAccuracy are left untouched when the solver changes, so they
                    // reappear with their old numbers.
                    Parameters.LinearSolver = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "LinearSolver", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // All three solver-dependent visibilities must be raised here; otherwise the
                    // bound fields keep the old solver's layout.
                    RaisePropertyChanged(() => SolverIterationLimitVisibility);
                    RaisePropertyChanged(() => ExtendAccuracyVisibility);
                    RaisePropertyChanged(() => PardisoAccuracyVisibility);

                    RaisePropertyChanged(() => LinearSolver);
                }
            }
        }

        /// <summary>
        /// A zero or negative limit is stored as given, and any range check lives in the rules
        /// installed by SetRules.
        /// </summary>
        public int IterationLimit 
        {
            get { return Parameters.IterationLimit; }
            set
            {
                if (Parameters.IterationLimit != value)
                {
                    Parameters.IterationLimit = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "IterationLimit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => IterationLimit);
                    // BestIterationMinId is read-only and derived by the model; it may depend on
                    // the iteration limit, so it is refreshed here.
                    RaisePropertyChanged(() => BestIterationMinId);
                }
            }
        }

        /// <summary>
        /// Doubles are compared with !=, so a difference in the last bit counts as a new value and
        /// records a script line. NaN never equals itself, so assigning NaN records a line every
        /// time.
        /// </summary>
        public double ExtendAccuracyFactor 
        {
            get { return Parameters.ExtendAccuracyFactor; }
            set
            {
                if (Parameters.ExtendAccuracyFactor != value)
                {
                    Parameters.ExtendAccuracyFactor = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ExtendAccuracyFactor", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ExtendAccuracyFactor);
                }
            }
        }

        /// <summary>
        /// The field for this value is visible only when the solver is neither LU nor PARDISO, but
        /// the stored value survives solver changes.
        /// </summary>
        public int SolverIterationLimit 
        {
            get { return Parameters.SolverIterationLimit; }
            set
            {
                if (Parameters.SolverIterationLimit != value)
                {
                    Parameters.SolverIterationLimit = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "SolverIterationLimit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => SolverIterationLimit);
                }
            }
        }

        /// <summary>
        /// The field for this value is shown only for PARDISO. The value is stored and recorded as
        /// given, with no range check here.
        /// </summary>
        public double PardisoRequiredAccuracy 
        {
            get { return Parameters.PardisoRequiredAccuracy; }
            set
            {
                if (Parameters.PardisoRequiredAccuracy != value)
                {
                    Parameters.PardisoRequiredAccuracy = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "PardisoRequiredAccuracy", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => PardisoRequiredAccuracy);
                }
            }
        }

        /// <summary>
        /// The NegligibleSizeType setter also writes this property when the type becomes Relative,
        /// so that switch produces a script line for this property as well.
        /// </summary>
        public double NegligibleSizeRelative
        {
            get { return Parameters.NegligibleSizeRelative; }
            set
            {
                if (Parameters.NegligibleSizeRelative != value)
                {
                    Parameters.NegligibleSizeRelative = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "NegligibleSizeRelative", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => NegligibleSizeRelative);
                }
            }
        }

        /// <summary>
        /// Choosing a type overwrites the matching size every time. A number the user entered
        /// earlier is lost when the type is switched away and back.
        /// </summary>
        public NegligibleSizeType NegligibleSizeType
        {
            get { return Parameters.NegligibleSizeType; }
            set
            {
                if (Parameters.NegligibleSizeType != value)
                {
                    // If the new type is neither Absolute nor Relative, neither size is touched
                    // and only the type line is recorded.
                    Parameters.NegligibleSizeType = value;

                    // The dependent size is seeded through its own property setter. That setter
                    // records its own script line, which lands in the history before the line
                    // recording the type change below.
                    if (value == NegligibleSizeType.Absolute)
                    {
                        // An absolute size starts from the global user-defined epsilon, replacing
                        // whatever was stored before.
                        NegligibleSizeAbsolute = T3dGlobalOptions.Instance.UserDefinedEpsilon.Value;
                    }
                    else if (value == NegligibleSizeType.Relative)
                    {
                        // The diagonal is read from the current bounding box at the moment of
                        // switching, so the seeded ratio follows the geometry as it is then.
                        double diag = DataCenter.Instance.BoundingBox.Diagonal.Length;

                        // A bounding-box diagonal below 1 is raised to 1, so the derived ratio
                        // never exceeds the coordinate tolerance itself. For example, with a
                        // tolerance of 0.001, a diagonal of 0.5 gives 0.001 / 1 = 0.001, and a
                        // diagonal of 20 gives 0.00005.
                        if (diag < 1)
                            diag = 1;

                        // The value is rounded to 6 decimal places, so very small ratios round to
                        // 0. For example, 0.001 / 3 gives 0.000333, and 0.001 / 5000 gives 0.0
                        // after rounding.
                        NegligibleSizeRelative = Math.Round(CALMENO.GeometryLibrary.CcSettings.CoordinateTolerance / diag, 6);
                    }

                    // If a seeded size equals the stored one, the size setter is a no-op, and this
                    // type line is the only one recorded for the edit.
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "NegligibleSizeType", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => NegligibleSizeAbsVisibility);
                    // Both visibility notifications are needed, because one field appears while
                    // the other collapses.
                    RaisePropertyChanged(() => NegligibleSizeRelVisibility);
                    RaisePropertyChanged(() => NegligibleSizeType);
                }
            }
        }

        /// <summary>
        /// The NegligibleSizeType setter writes this property through its setter when the type
        /// becomes Absolute, which also records the value's own script line.
        /// </summary>
        public double NegligibleSizeAbsolute 
        {
            get { return Parameters.NegligibleSizeAbsolute; }
            set
            {
                if (Parameters.NegligibleSizeAbsolute != value)
                {
                    Parameters.NegligibleSizeAbsolute = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "NegligibleSizeAbsolute", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => NegligibleSizeAbsolute);
                }
            }
        }

        #endregion

        #region Solution Break Criteria

        /// <summary>
        /// The four main criteria are plain pass-throughs. Unlike the step and iteration criteria,
        /// they are not re-notified when UseCustomBreakCriteria changes.
        /// </summary>
        public double ConvergenceMainCriteria_1 
        {
            get { return Parameters.ConvergenceMainCriteria_1; }
            set
            {
                if (Parameters.ConvergenceMainCriteria_1 != value)
                {
                    Parameters.ConvergenceMainCriteria_1 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceMainCriteria_1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceMainCriteria_1);
                }
            }
        }

        /// <summary>
        /// This is the same pattern as the first main criterion: exact double comparison, then
        /// store, record and notify.
        /// </summary>
        public double ConvergenceMainCriteria_2 
        {
            get { return Parameters.ConvergenceMainCriteria_2; }
            set
            {
                if (Parameters.ConvergenceMainCriteria_2 != value)
                {
                    Parameters.ConvergenceMainCriteria_2 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceMainCriteria_2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceMainCriteria_2);
                }
            }
        }

        /// <summary>
        /// This is the same pattern as the other main criteria, with no range check here.
        /// </summary>
        public double ConvergenceMainCriteria_3 
        {
            get { return Parameters.ConvergenceMainCriteria_3; }
            set
            {
                if (Parameters.ConvergenceMainCriteria_3 != value)
                {
                    Parameters.ConvergenceMainCriteria_3 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceMainCriteria_3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceMainCriteria_3);
                }
            }
        }

        /// <summary>
        /// This is the last of the four main criteria and has the same pass-through pattern.
        /// </summary>
        public double ConvergenceMainCriteria_4 
        {
            get { return Parameters.ConvergenceMainCriteria_4; }
            set
            {
                if (Parameters.ConvergenceMainCriteria_4 != value)
                {
                    Parameters.ConvergenceMainCriteria_4 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceMainCriteria_4", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceMainCriteria_4);
                }
            }
        }

        /// <summary>
        /// Switching custom criteria on keeps the current values as the starting point for editing,
        /// and only switching off loads defaults.
        /// </summary>
        public bool UseCustomBreakCriteria 
        {
            get { return Parameters.UseCustomBreakCriteria; }
            set
            {
                if (Parameters.UseCustomBreakCriteria != value)
                {
                    Parameters.UseCustomBreakCriteria = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "UseCustomBreakCriteria", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Turning custom criteria off resets the values to the defaults for the
                    // current analysis type. Transport analyses use the T set, and every
                    // other type uses the CDS set.
                    if (value == false)
                    {
                        // The analysis type is read when the flag is switched off, so the defaults
                        // follow the project's current type, not the type in effect when the set
                        // was created.
                        if (PreProject.Instance.AnalysisType == AnalysisType.Transport)
                        {
                            // The reset runs after the flag is stored and its script line
                            // recorded.
                            this.SetDefaultValues(AmParametersConstants.DefaultBreakCriteriaT);
                        }
                        else
                        {
                            this.SetDefaultValues(AmParametersConstants.DefaultBreakCriteriaCDS);
                        }
                    }

                    // Notifications for all step and iteration criteria are raised on both on and
                    // off. When switching off, the reset above may have changed the stored values
                    // behind the bindings.
                    RaisePropertyChanged(() => ConvergenceStepCriteria_1);
                    RaisePropertyChanged(() => ConvergenceStepCriteria_2);
                    RaisePropertyChanged(() => ConvergenceStepCriteria_3);
                    RaisePropertyChanged(() => ConvergenceStepCriteria_4);

                    RaisePropertyChanged(() => ConvergenceIterCriteria_1);
                    RaisePropertyChanged(() => ConvergenceIterCriteria_2);
                    RaisePropertyChanged(() => ConvergenceIterCriteria_3);
                    RaisePropertyChanged(() => ConvergenceIterCriteria_4);

                    RaisePropertyChanged(() => UseCustomBreakCriteria);
                    RaisePropertyChanged(() => CustomBreakCriteriaVisibility);
                }
            }
        }

        #region Break Before Solution

        /// <summary>
        /// The default reset in UseCustomBreakCriteria can change the four step criteria without
        /// going through these setters, which is why that setter re-notifies them.
        /// </summary>
        public double ConvergenceStepCriteria_1
        {
            get { return Parameters.ConvergenceStepCriteria_1; }
            set
            {
                if (Parameters.ConvergenceStepCriteria_1 != value)
                {
                    Parameters.ConvergenceStepCriteria_1 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceStepCriteria_1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceStepCriteria_1);
                }
            }
        }

        /// <summary>
        /// This is the same pass-through pattern as the first step criterion.
        /// </summary>
        public double ConvergenceStepCriteria_2 
        {
            get { return Parameters.ConvergenceStepCriteria_2; }
            set
            {
                if (Parameters.ConvergenceStepCriteria_2 != value)
                {
                    Parameters.ConvergenceStepCriteria_2 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceStepCriteria_2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceStepCriteria_2);
                }
            }
        }

        /// <summary>
        /// This is the same pass-through pattern as the first step criterion.
        /// </summary>
        public double ConvergenceStepCriteria_3 
        {
            get { return Parameters.ConvergenceStepCriteria_3; }
            set
            {
                if (Parameters.ConvergenceStepCriteria_3 != value)
                {
                    Parameters.ConvergenceStepCriteria_3 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceStepCriteria_3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceStepCriteria_3);
                }
            }
        }

        /// <summary>
        /// This is the same pass-through pattern as the first step criterion.
        /// </summary>
        public double ConvergenceStepCriteria_4 
        {
            get { return Parameters.ConvergenceStepCriteria_4; }
            set
            {
                if (Parameters.ConvergenceStepCriteria_4 != value)
                {
                    Parameters.ConvergenceStepCriteria_4 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceStepCriteria_4", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceStepCriteria_4);
                }
            }
        }

        #endregion

        #region Every Iteration

        /// <summary>
        /// Like the step criteria, the four iteration criteria can be reset behind their setters by
        /// switching custom criteria off, and are re-notified there.
        /// </summary>
        public double ConvergenceIterCriteria_1 
        {
            get { return Parameters.ConvergenceIterCriteria_1; }
            set
            {
                if (Parameters.ConvergenceIterCriteria_1 != value)
                {
                    Parameters.ConvergenceIterCriteria_1 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceIterCriteria_1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceIterCriteria_1);
                }
            }
        }

        /// <summary>
        /// This is the same pass-through pattern as the first iteration criterion.
        /// </summary>
        public double ConvergenceIterCriteria_2 
        {
            get { return Parameters.ConvergenceIterCriteria_2; }
            set
            {
                if (Parameters.ConvergenceIterCriteria_2 != value)
                {
                    Parameters.ConvergenceIterCriteria_2 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceIterCriteria_2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceIterCriteria_2);
                }
            }
        }

        /// <summary>
        /// This is the same pass-through pattern as the first iteration criterion.
        /// </summary>
        public double ConvergenceIterCriteria_3 
        {
            get { return Parameters.ConvergenceIterCriteria_3; }
            set
            {
                if (Parameters.ConvergenceIterCriteria_3 != value)
                {
                    Parameters.ConvergenceIterCriteria_3 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceIterCriteria_3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceIterCriteria_3);
                }
            }
        }

        /// <summary>
        /// This is the same pass-through pattern as the first iteration criterion.
        /// </summary>
        public double ConvergenceIterCriteria_4 
        {
            get { return Parameters.ConvergenceIterCriteria_4; }
            set
            {
                if (Parameters.ConvergenceIterCriteria_4 != value)
                {
                    Parameters.ConvergenceIterCriteria_4 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ConvergenceIterCriteria_4", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ConvergenceIterCriteria_4);
                }
            }
        }

        #endregion

        #region Iteration With Lowest Error

        /// <summary>
        /// Switching this off keeps the criterion choices and the search range as stored, and only
        /// the group is hidden.
        /// </summary>
        public bool UseIterationWithLowestError 
        {
            get { return Parameters.UseIterationWithLowestError; }
            set
            {
                if (Parameters.UseIterationWithLowestError != value)
                {
                    Parameters.UseIterationWithLowestError = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "UseIterationWithLowestError", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The minimum id is refreshed along with the group, since the model derives
                    // it.
                    RaisePropertyChanged(() => LowestErrorGroupVisibility);
                    RaisePropertyChanged(() => BestIterationMinId);
                    RaisePropertyChanged(() => UseIterationWithLowestError);
                }
            }
        }

        /// <summary>
        /// For example, with only criterion 3 checked, clearing 3 is ignored. Clearing 1, which is
        /// already false, passes the guard and then stops at the equality test. Checking any
        /// criterion always passes the guard.
        /// </summary>
        public bool BestIterationForCriteria_1 
        {
            get { return Parameters.BestIterationForCriteria_1; }
            set
            {
                // The last checked criterion cannot be cleared, so at least one of the four stays
                // selected. The guard runs before the equality test, so the ignored edit records
                // no script and raises no notification.
                if(value == false && BestIterationForCriteria_2 == false && BestIterationForCriteria_3 == false && BestIterationForCriteria_4 == false)
                    return;

                if (Parameters.BestIterationForCriteria_1 != value)
                {
                    Parameters.BestIterationForCriteria_1 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "BestIterationForCriteria_1", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => BestIterationForCriteria_1);
                }
            }
        }

        /// <summary>
        /// The guard reads the other three through their properties, which read the model, so it
        /// sees the state left by any earlier edit.
        /// </summary>
        public bool BestIterationForCriteria_2
        {
            get { return Parameters.BestIterationForCriteria_2; }
            set
            {
                // This is the same rule as for criterion 1: an edit that would leave none of the
                // four selected is dropped.
                if (value == false && BestIterationForCriteria_1 == false && BestIterationForCriteria_3 == false && BestIterationForCriteria_4 == false)
                    return;

                if (Parameters.BestIterationForCriteria_2 != value)
                {
                    Parameters.BestIterationForCriteria_2 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "BestIterationForCriteria_2", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => BestIterationForCriteria_2);
                }
            }
        }

        public bool BestIterationForCriteria_3
        {
            get { return Parameters.BestIterationForCriteria_3; }
            set
            {
                // This is the same rule as for criterion 1: an edit that would leave none of the
                // four selected is dropped.
                if (value == false && BestIterationForCriteria_1 == false && BestIterationForCriteria_2 == false && BestIterationForCriteria_4 == false)
                    return;

                if (Parameters.BestIterationForCriteria_3 != value)
                {
                    Parameters.BestIterationForCriteria_3 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "BestIterationForCriteria_3", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => BestIterationForCriteria_3);
                }
            }
        }

        public bool BestIterationForCriteria_4
        {
            get { return Parameters.BestIterationForCriteria_4; }
            set
            {
                // This is the same rule as for criterion 1: an edit that would leave none of the
                // four selected is dropped.
                if (value == false && BestIterationForCriteria_1 == false && BestIterationForCriteria_2 == false && BestIterationForCriteria_3 == false)
                    return;

                if (Parameters.BestIterationForCriteria_4 != value)
                {
                    Parameters.BestIterationForCriteria_4 = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "BestIterationForCriteria_4", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => BestIterationForCriteria_4);
                }
            }
        }

        /// <summary>
        /// This is read-only, taken from the model. The setters for the iteration limit, the search
        /// range and the lowest-error switch raise it.
        /// </summary>
        public int BestIterationMinId 
        {
            get { return Parameters.BestIterationMinId; }
        }

        /// <summary>
        /// A zero or negative range is stored as given, with no bounds check in this setter.
        /// </summary>
        public int BestIterationSearchRange 
        {
            get { return Parameters.BestIterationSearchRange; }
            set
            {
                if (Parameters.BestIterationSearchRange != value)
                {
                    Parameters.BestIterationSearchRange = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "BestIterationSearchRange", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => BestIterationSearchRange);
                    // The search range feeds the derived minimum id, so that value is refreshed
                    // too.
                    RaisePropertyChanged(() => BestIterationMinId);
                }
            }
        }

        #endregion

        #region Repeat Step With Reduced Load If There Was No Convergence

        /// <summary>
        /// Switching this off keeps StepLoadReductionAllowance and ReduceStepLoadCoeff, which are
        /// only hidden.
        /// </summary>
        public bool RepeatNoConvergedStep 
        {
            get { return Parameters.RepeatNoConvergedStep; }
            set
            {
                if (Parameters.RepeatNoConvergedStep != value)
                {
                    Parameters.RepeatNoConvergedStep = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "RepeatNoConvergedStep", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The reduction fields are refreshed together with their group visibility.
                    RaisePropertyChanged(() => NoConvergedStepGroupVisibility);
                    RaisePropertyChanged(() => StepLoadReductionAllowance);
                    RaisePropertyChanged(() => ReduceStepLoadCoeff);
                    RaisePropertyChanged(() => RepeatNoConvergedStep);
                }
            }
        }

        /// <summary>
        /// This is an integer allowance stored as given. RepeatNoConvergedStep re-notifies it when
        /// the group is toggled.
        /// </summary>
        public int StepLoadReductionAllowance 
        {
            get { return Parameters.StepLoadReductionAllowance; }
            set
            {
                if (Parameters.StepLoadReductionAllowance != value)
                {
                    Parameters.StepLoadReductionAllowance = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "StepLoadReductionAllowance", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => StepLoadReductionAllowance);
                }
            }
        }

        /// <summary>
        /// This is stored with exact double comparison and re-notified by RepeatNoConvergedStep
        /// alongside the allowance.
        /// </summary>
        public double ReduceStepLoadCoeff 
        {
            get { return Parameters.ReduceStepLoadCoeff; }
            set
            {
                if (Parameters.ReduceStepLoadCoeff != value)
                {
                    Parameters.ReduceStepLoadCoeff = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ReduceStepLoadCoeff", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ReduceStepLoadCoeff);
                }
            }
        }

        #endregion

        #endregion

        #region Line Search

        /// <summary>
        /// The line-search values keep their stored numbers when this is switched off.
        /// LineSearchIteration is the one line-search value not re-notified here.
        /// </summary>
        public bool UseLineSearch
        {
            get { return Parameters.UseLineSearch; }
            set
            {
                if (Parameters.UseLineSearch != value)
                {
                    Parameters.UseLineSearch = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "UseLineSearch", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => UseLineSearch);
                    // The line-search fields are refreshed along with the group that shows or
                    // hides them.
                    RaisePropertyChanged(() => LineSearchGroupVisibility);
                    RaisePropertyChanged(() => LineSearchIterationLimit);
                    RaisePropertyChanged(() => UnbalancedEnergyLimit);
                    RaisePropertyChanged(() => MinimumEta);
                    RaisePropertyChanged(() => MaximumEta);
                }
            }
        }

        /// <summary>
        /// This is a plain enum pass-through that no other setter refreshes.
        /// </summary>
        public LineSearchIterationsUsage LineSearchIteration
        {
            get { return Parameters.LineSearchIteration; }
            set
            {
                if (Parameters.LineSearchIteration != value)
                {
                    Parameters.LineSearchIteration = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "LineSearchIteration", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => LineSearchIteration);
                }
            }
        }

        /// <summary>
        /// This is re-notified by UseLineSearch and otherwise changes only through this setter.
        /// </summary>
        public int LineSearchIterationLimit
        {
            get { return Parameters.LineSearchIterationLimit; }
            set
            {
                if (Parameters.LineSearchIterationLimit != value)
                {
                    Parameters.LineSearchIterationLimit = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "LineSearchIterationLimit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => LineSearchIterationLimit);
                }
            }
        }

        /// <summary>
        /// This is re-notified by UseLineSearch. It is stored with exact double comparison.
        /// </summary>
        public double UnbalancedEnergyLimit
        {
            get { return Parameters.UnbalancedEnergyLimit; }
            set
            {
                if (Parameters.UnbalancedEnergyLimit != value)
                {
                    Parameters.UnbalancedEnergyLimit = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "UnbalancedEnergyLimit", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => UnbalancedEnergyLimit);
                }
            }
        }

        /// <summary>
        /// MinimumEta and MaximumEta are set independently, and nothing in this class keeps the
        /// minimum at or below the maximum. Any ordering rule would have to come from the
        /// validation rules.
        /// </summary>
        public double MinimumEta
        {
            get { return Parameters.MinimumEta; }
            set
            {
                if (Parameters.MinimumEta != value)
                {
                    Parameters.MinimumEta = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "MinimumEta", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => MinimumEta);
                }
            }
        }

        /// <summary>
        /// This is re-notified by UseLineSearch, like MinimumEta.
        /// </summary>
        public double MaximumEta
        {
            get { return Parameters.MaximumEta; }
            set
            {
                if (Parameters.MaximumEta != value)
                {
                    Parameters.MaximumEta = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "MaximumEta", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => MaximumEta);
                }
            }
        }

        #endregion

        #region Solution Method LCAL

        /// <summary>
        /// This is a plain pass-through on the arc-length tab, stored even while the tab is
        /// collapsed.
        /// </summary>
        public ArcLengthType ArcLengthType 
        {
            get { return Parameters.ArcLengthType; }
            set
            {
                if (Parameters.ArcLengthType != value)
                {
                    Parameters.ArcLengthType = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ArcLengthType", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ArcLengthType);
                }
            }
        }

        /// <summary>
        /// This is a plain pass-through on the arc-length tab, with no dependent getters.
        /// </summary>
        public ArcLengthOptimization ArcLengthOptimization
        {
            get { return Parameters.ArcLengthOptimization; }
            set
            {
                if (Parameters.ArcLengthOptimization != value)
                {
                    Parameters.ArcLengthOptimization = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ArcLengthOptimization", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ArcLengthOptimization);
                }
            }
        }

        /// <summary>
        /// The SolutionMethod setter also re-notifies this without writing it.
        /// </summary>
        public double LoadDisplacementRatio 
        {
            get { return Parameters.LoadDisplacementRatio; }
            set
            {
                if (Parameters.LoadDisplacementRatio != value)
                {
                    Parameters.LoadDisplacementRatio = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "LoadDisplacementRatio", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => LoadDisplacementRatio);
                }
            }
        }

        /// <summary>
        /// This is a plain enum pass-through on the arc-length tab.
        /// </summary>
        public ArcLengthLoadingDisplacement LoadingDisplacement 
        {
            get { return Parameters.LoadingDisplacement; }
            set
            {
                if (Parameters.LoadingDisplacement != value)
                {
                    Parameters.LoadingDisplacement = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "LoadingDisplacement", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => LoadingDisplacement);
                }
            }
        }

        /// <summary>
        /// The SolutionMethod setter also re-notifies this. An integer is stored as given, with no
        /// range check here.
        /// </summary>
        public int ReferenceNumberOfIterations 
        {
            get { return Parameters.ReferenceNumberOfIterations; }
            set
            {
                if (Parameters.ReferenceNumberOfIterations != value)
                {
                    Parameters.ReferenceNumberOfIterations = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "ReferenceNumberOfIterations", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ReferenceNumberOfIterations);
                }
            }
        }

        /// <summary>
        /// Leaving Specify hides StepLength but keeps its stored number, so choosing Specify again
        /// restores it.
        /// </summary>
        public ArcLengthBaseStepLength BaseStepLength 
        {
            get { return Parameters.BaseStepLength; }
            set
            {
                if (Parameters.BaseStepLength != value)
                {
                    Parameters.BaseStepLength = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "BaseStepLength", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The column span must change with visibility, or the selector and the length
                    // field overlap or leave a gap.
                    RaisePropertyChanged(() => StepLengthVisibility);
                    RaisePropertyChanged(() => BaseStepLength);
                    RaisePropertyChanged(() => StepLengthColumnSpan);
                }
            }
        }

        /// <summary>
        /// The SolutionMethod setter also re-notifies this, and its field is shown only when
        /// BaseStepLength is Specify.
        /// </summary>
        public double StepLength 
        {
            get { return Parameters.StepLength; }
            set
            {
                if (Parameters.StepLength != value)
                {
                    Parameters.StepLength = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "StepLength", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => StepLength);
                }
            }
        }
        
        /// <summary>
        /// Clearing this flag keeps StepLengthOnceNode, StepLengthOnceDirection and
        /// StepLengthOnceMultiplier as stored.
        /// </summary>
        public bool StepLengthAtNode
        {
            get { return Parameters.StepLengthAtNode; }
            set
            {
                if (Parameters.StepLengthAtNode != value)
                {
                    Parameters.StepLengthAtNode = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "StepLengthAtNode", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => StepLengthAtNode);
                    // The node fields' visibility follows this flag.
                    RaisePropertyChanged(() => StepLengthAtNodeVisibility);
                }
            }
        }

        /// <summary>
        /// The node number is stored as given, and this setter does not check whether it names an
        /// existing node.
        /// </summary>
        public int StepLengthOnceNode
        {
            get { return Parameters.StepLengthOnceNode; }
            set
            {
                if (Parameters.StepLengthOnceNode != value)
                {
                    Parameters.StepLengthOnceNode = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "StepLengthOnceNode", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => StepLengthOnceNode);
                }
            }
        }

        /// <summary>
        /// This is a plain enum pass-through among the node fields.
        /// </summary>
        public StepLengthDirection StepLengthOnceDirection
        {
            get { return Parameters.StepLengthOnceDirection; }
            set
            {
                if (Parameters.StepLengthOnceDirection != value)
                {
                    Parameters.StepLengthOnceDirection = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "StepLengthOnceDirection", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => StepLengthOnceDirection);
                }
            }
        }

        /// <summary>
        /// The multiplier is stored with exact double comparison and no range check here.
        /// </summary>
        public double StepLengthOnceMultiplier
        {
            get { return Parameters.StepLengthOnceMultiplier; }
            set
            {
                if (Parameters.StepLengthOnceMultiplier != value)
                {
                    Parameters.StepLengthOnceMultiplier = value;
                    string script = SolutionParametersEditCommand.Instance.ToScript(new Tuple<AmParameters, string, object>(Parameters, "StepLengthOnceMultiplier", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => StepLengthOnceMultiplier);
                }
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Validation rules are shared with the model, not copied per dialog.
        /// </summary>
        protected override void SetRules()
        {
            // Parameters must be non-null here, which is why both constructors assign Model before
            // calling this.
            _rules = Parameters.Rules;
        }

        /// <summary>
        /// Labels are shared with the model, in the same way as the rules.
        /// </summary>
        protected override void SetLabels()
        {
            // This depends only on Model, not on the rules, and both constructors call it right
            // after SetRules.
            _propertyLabels = Parameters.PropertyLabels;
        }

        #endregion
    }
}
