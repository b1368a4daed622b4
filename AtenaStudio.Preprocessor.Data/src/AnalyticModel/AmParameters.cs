/*
 * Holds the solver settings for one analysis step and moves them along three paths: project XML
 * through Serialize and DeserializeFromProject, copies through the copy constructor and
 * CreateClone, and solver input text through InpStringbeforeStep and InpString. Most properties
 * are backing-field wrappers routed through SetProperty. A few do more: SolutionMethodSubtype also
 * rewrites UpdateStrategy and PredictorType, UseLineSearch reads false in Transport, and
 * BestIterationMinId is computed rather than stored. Labels, rules, defaults, the XML layout and
 * the emitted commands all read PreProject.Instance.AnalysisType when they run, so their output
 * follows the project's analysis type at that moment. Tasks, Intervals and IsUsed are not stored;
 * each read scans DataCenter.Instance.AmTasks.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Solution settings for one analysis step: solver choice, convergence and stopping criteria,
    /// line search and arc-length options. The object is stored as project XML and also turned into
    /// command lines for the solver input file.
    /// </summary>
    [SerializeName("AmParameters")]
    [ClassDisplayString("Solution parameters")]
    public sealed class AmParameters : AmObject, ISerializableObject, ICreateClone<AmParameters>, ITemplated<AmParameters>
    {
        #region Properties

        /// <summary>
        /// This is the prototype key returned by Prototype. Every instance shares it, so templates
        /// of this type are matched by this string.
        /// </summary>
        public const string PrototypeConst = "CcParameters";

        #region EventHandler

        /// <summary>
        /// This is a static event, so subscribers hear about selection changes on every instance.
        /// The sender is the instance that changed, and the event args are always null.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        #endregion EventHandler

        #region General

        /// <summary>
        /// General solver choices. SolutionMethod decides whether InpString writes the
        /// Newton-Raphson line or the whole arc-length block. SolutionMethodSubtype alone decides
        /// between the Full_NR and Modified_NR output lines.
        /// </summary>
        private SolutionMethod _solutionMethod;
        private OptimizationAlgorithm _optimizationAlgorithm;
        private SolutionMethodSubtype _solutionMethodSubtype;
        /// <summary>
        /// UpdateStrategy and PredictorType are forced by the SolutionMethodSubtype setter and
        /// saved to and loaded from XML. InpString never reads either of them when it builds the
        /// solver text.
        /// </summary>
        private UpdateStrategy _updateStrategy;
        private PredictorType _predictorType;
        private LinearSolverType _linearSolver;
        /// <summary>
        /// _iterationLimit is used in two places: the SET ITERATION limit command, and
        /// BestIterationMinId, where the search range is subtracted from it to find the first
        /// iteration searched.
        /// </summary>
        private int _iterationLimit;
        /// <summary>
        /// Each of the three values that follow is written to the input file only for some linear
        /// solvers. _extendAccuracyFactor goes out for any solver other than LU.
        /// _solverIterationLimit goes out only for DCG, ICCG, DCGN and LUCN.
        /// _pardisoRequiredAccuracy goes out only for PARDISO.
        /// </summary>
        private double _extendAccuracyFactor;
        private int _solverIterationLimit;
        private double _pardisoRequiredAccuracy;
        /// <summary>
        /// Both negligible-size values are always stored and serialized. InpString writes at most
        /// one of them, chosen by _negligibleSizeType, and writes neither for any other type value.
        /// </summary>
        private NegligibleSizeType _negligibleSizeType;
        private double _negligibleSizeRelative;
        private double _negligibleSizeAbsolute;

        /// <summary>
        /// The four main convergence tolerances. Their meaning depends on the analysis type. In
        /// Transport they are relative temperature, absolute temperature, relative humidity and
        /// absolute humidity errors. In every other type they are displacement, relative residual,
        /// absolute residual and energy errors.
        /// </summary>
        private double _convergenceMainCriteria_1;
        private double _convergenceMainCriteria_2;
        private double _convergenceMainCriteria_3;
        private double _convergenceMainCriteria_4;

        private bool _useCustomBreakCriteria;
        /// <summary>
        /// Each step and iteration stop factor belongs to the main criterion with the same number.
        /// InpString writes them as STEP_STOP and ITER_STOP lines for that criterion's quantity,
        /// next to each other.
        /// </summary>
        private double _convergenceStepCriteria_1;
        private double _convergenceStepCriteria_2;
        private double _convergenceStepCriteria_3;
        private double _convergenceStepCriteria_4;
        private double _convergenceIterCriteria_1;
        private double _convergenceIterCriteria_2;
        private double _convergenceIterCriteria_3;
        private double _convergenceIterCriteria_4;

        /// <summary>
        /// Best-iteration settings. The flag switches the feature on, the four booleans pick which
        /// criteria take part, and _bestIterationSearchRange sets how far back from the iteration
        /// limit the search starts, through BestIterationMinId.
        /// </summary>
        private bool _useIterationWithLowestError;
        private bool _bestIterationForCriteria_1;
        private bool _bestIterationForCriteria_2;
        private bool _bestIterationForCriteria_3;
        private bool _bestIterationForCriteria_4;
        private int _bestIterationSearchRange;

        /// <summary>
        /// When _repeatNoConvergedStep is false, InpString writes an allowance of 0 and leaves out
        /// the coefficient. The allowance and coefficient below reach the solver only when the flag
        /// is true, but they are always serialized.
        /// </summary>
        private bool _repeatNoConvergedStep;
        private int _stepLoadReductionAllowance;
        private double _reduceStepLoadCoeff;


        #endregion General

        #region LineSearch

        /// <summary>
        /// Line-search settings. In Transport, UseLineSearch reads false, and neither Serialize nor
        /// DeserializeFromProject touches the LineSearch element. These values therefore stay at
        /// their defaults or earlier values there.
        /// </summary>
        private bool _useLineSearch;
        private LineSearchIterationsUsage _lineSearchIteration;
        /// <summary>
        /// _lineSearchIterationLimit is written only when _lineSearchIteration is WithIterations.
        /// For any other usage value only the without-iterations switch appears.
        /// </summary>
        private int _lineSearchIterationLimit;
        private double _unbalancedEnergyLimit;
        private double _minimumEta;
        private double _maximumEta;
        #endregion LineSearch

        #region ArcLength

        /// <summary>
        /// Arc-length settings. They are always serialized, but InpString writes them only when
        /// SolutionMethod is ArcLength.
        /// </summary>
        private ArcLengthType _arcLengthType;
        private ArcLengthOptimization _arcLengthOptimization;
        private double _loadDisplacementRatio;
        private ArcLengthLoadingDisplacement _loadingDisplacement;
        private int _referenceNumberOfIterations;

        /// <summary>
        /// _baseStepLength chooses how the arc-length step length is set. _stepLength is written
        /// only for Specify. The First case also makes InpStringbeforeStep return a reset line.
        /// </summary>
        private ArcLengthBaseStepLength _baseStepLength;
        private double _stepLength;
        /// <summary>
        /// The three node-location fields are written only when _stepLengthAtNode is true. They go
        /// out as one LOCATION NODE command holding the node number, the direction's input name and
        /// the multiplier.
        /// </summary>
        private bool _stepLengthAtNode;
        private int _stepLengthOnceNode;
        private StepLengthDirection _stepLengthOnceDirection;
        private double _stepLengthOnceDistance;

        #endregion ArcLength

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Fields start at their language defaults here. The base constructor argument is what
        /// decides whether defaults get applied.
        /// </summary>
        public AmParameters() : base(true) { }
        /// <summary>
        /// Copy constructor used by CreateClone. Each field is copied through its public getter, so
        /// UseLineSearch is copied as false in a Transport project even if the stored flag is true.
        /// </summary>
        public AmParameters(AmParameters parameters, CloneTypes cloneType) :
            base(parameters, cloneType)
        {
            // Fields are copied in declaration order, mostly through public getters. A field added
            // to the class must also be added here, or clones will not carry its value. It also
            // has to go into Serialize and DeserializeFromProject, and into InpString if the
            // solver needs it.
            _solutionMethod = parameters.SolutionMethod;
            _optimizationAlgorithm = parameters.OptimizationAlgorithm;
            _solutionMethodSubtype = parameters.SolutionMethodSubtype;
            _updateStrategy = parameters.UpdateStrategy;
            _predictorType = parameters.PredictorType;
            _linearSolver = parameters.LinearSolver;
            _iterationLimit = parameters.IterationLimit;
            _extendAccuracyFactor = parameters.ExtendAccuracyFactor;
            _solverIterationLimit = parameters.SolverIterationLimit;
            _pardisoRequiredAccuracy = parameters.PardisoRequiredAccuracy;
            _negligibleSizeAbsolute = parameters.NegligibleSizeAbsolute;
            _negligibleSizeRelative = parameters.NegligibleSizeRelative;
            _negligibleSizeType = parameters.NegligibleSizeType;
            _convergenceMainCriteria_1 = parameters.ConvergenceMainCriteria_1;
            _convergenceMainCriteria_2 = parameters.ConvergenceMainCriteria_2;
            _convergenceMainCriteria_3 = parameters.ConvergenceMainCriteria_3;
            _convergenceMainCriteria_4 = parameters.ConvergenceMainCriteria_4;
            _useCustomBreakCriteria = parameters.UseCustomBreakCriteria;
            _convergenceStepCriteria_1 = parameters.ConvergenceStepCriteria_1;
            _convergenceStepCriteria_2 = parameters.ConvergenceStepCriteria_2;
            _convergenceStepCriteria_3 = parameters.ConvergenceStepCriteria_3;
            _convergenceStepCriteria_4 = parameters.ConvergenceStepCriteria_4;
            _convergenceIterCriteria_1 = parameters.ConvergenceIterCriteria_1;
            _convergenceIterCriteria_2 = parameters.ConvergenceIterCriteria_2;
            _convergenceIterCriteria_3 = parameters.ConvergenceIterCriteria_3;
            _convergenceIterCriteria_4 = parameters.ConvergenceIterCriteria_4;
            _useIterationWithLowestError = parameters.UseIterationWithLowestError;
            _bestIterationForCriteria_1 = parameters.BestIterationForCriteria_1;
            _bestIterationForCriteria_2 = parameters.BestIterationForCriteria_2;
            _bestIterationForCriteria_3 = parameters.BestIterationForCriteria_3;
            _bestIterationForCriteria_4 = parameters.BestIterationForCriteria_4;
            _bestIterationSearchRange = parameters.BestIterationSearchRange;
            _repeatNoConvergedStep = parameters.RepeatNoConvergedStep;
            _stepLoadReductionAllowance = parameters.StepLoadReductionAllowance;
            _reduceStepLoadCoeff = parameters.ReduceStepLoadCoeff;
            _useLineSearch = parameters.UseLineSearch;
            _lineSearchIteration = parameters.LineSearchIteration;
            _lineSearchIterationLimit = parameters.LineSearchIterationLimit;
            _unbalancedEnergyLimit = parameters.UnbalancedEnergyLimit;
            _minimumEta = parameters.MinimumEta;
            _maximumEta = parameters.MaximumEta;
            _arcLengthType = parameters.ArcLengthType;
            _arcLengthOptimization = parameters.ArcLengthOptimization;
            _loadDisplacementRatio = parameters.LoadDisplacementRatio;
            _loadingDisplacement = parameters.LoadingDisplacement;
            _referenceNumberOfIterations = parameters.ReferenceNumberOfIterations;
            _baseStepLength = parameters.BaseStepLength;
            _stepLength = parameters.StepLength;
            _stepLengthAtNode = parameters.StepLengthAtNode;
            _stepLengthOnceNode = parameters.StepLengthOnceNode;
            _stepLengthOnceDirection = parameters.StepLengthOnceDirection;
            // The public name for this field is StepLengthOnceMultiplier. Serialization and the
            // input file both use that name.
            _stepLengthOnceDistance = parameters.StepLengthOnceMultiplier;
            // IsMine and IsModified are not part of the base copy, so they are carried over by
            // hand here.
            IsMine = parameters.IsMine;
            IsModified = parameters.IsModified;
        }

        #endregion Constructors

        #region InterFace

        /// <summary>
        /// The _isSelected backing field is not declared in this class, so it comes from the base
        /// type. The setter is protected, so outside callers cannot change selection through this
        /// property.
        /// </summary>
        public override bool IsSelected
        {
            get => _isSelected;
            protected set
            {
                // The event is raised only when the value actually changes. Setting the same value
                // again is silent.
                if (SetProperty(ref _isSelected, value))
                    IsSelectedChanged?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Returns the same constant for every instance, so it identifies the kind of object, not a
        /// particular parameter set.
        /// </summary>
        public string Prototype => PrototypeConst;

        /// <summary>
        /// IsModified and IsMine are plain auto-properties. Setting them does not go through
        /// SetProperty, and this class's Serialize does not write them.
        /// </summary>
        public bool IsModified { get; set; }

        public bool IsMine { get; set; }

        /// <summary>
        /// This recomputes Tasks on every read, which means walking every task and interval in the
        /// DataCenter.
        /// </summary>
        public bool IsUsed => Tasks.Count > 0;

        /// <summary>
        /// Intervals are matched by parameter Name, while Tasks match by reference. Two parameter
        /// sets with the same name would both report the other's intervals here.
        /// </summary>
        public List<AmInterval> Intervals
        {
            get
            {
                var list = new List<AmInterval>();
                // A new list is built on every read, with intervals in task order. Changing the
                // returned list does not change any task.
                foreach (var task in DataCenter.Instance.AmTasks)
                {
                    list.AddRange(task.Intervals.Where(i => i.Parameters.Name == Name));
                }
                return list;
            }
        }

        /// <summary>
        /// Each task is added at most once, however many of its intervals use this object.
        /// </summary>
        public List<AmTask> Tasks
        {
            get
            {
                var list = new List<AmTask>();
                // If there are no tasks, or no interval refers to this object, the list is empty
                // and IsUsed reports false.
                foreach (var task in DataCenter.Instance.AmTasks)
                {
                    if (task.Intervals.Any(i => i.Parameters == this))
                    {
                        list.Add(task);
                    }
                }

                return list;
            }
        }
        #endregion InterFace

        #region General

        public SolutionMethod SolutionMethod
        {
            get => _solutionMethod;
            set => SetProperty(ref _solutionMethod, value);
        }

        public OptimizationAlgorithm OptimizationAlgorithm
        {
            get => _optimizationAlgorithm;
            set => SetProperty(ref _optimizationAlgorithm, value);
        }

        /// <summary>
        /// Choosing ModifiedNr or FullNr also overwrites UpdateStrategy and PredictorType with the
        /// matching predictor. Any other subtype leaves them as they are.
        /// </summary>
        public SolutionMethodSubtype SolutionMethodSubtype
        {
            get => _solutionMethodSubtype;
            set
            {
                // The guard stops a repeated assignment from resetting a predictor that was chosen
                // by hand after the subtype.
                if (value != _solutionMethodSubtype)
                {
                    // These two setters run before the subtype field changes. Anything listening
                    // for their change notices will still see the old subtype.
                    if (value == SolutionMethodSubtype.ModifiedNR)
                    {
                        UpdateStrategy = UpdateStrategy.EachStep;
                        PredictorType = PredictorType.Elastic;
                    }
                    else if (value == SolutionMethodSubtype.FullNR)
                    {
                        UpdateStrategy = UpdateStrategy.EachIteration;
                        PredictorType = PredictorType.Tangential;
                    }
                    // By the time this assignment runs, the forced UpdateStrategy and
                    // PredictorType for ModifiedNR or FullNR are already stored.
                    SetProperty(ref _solutionMethodSubtype, value);
                }
            }
        }

        public UpdateStrategy UpdateStrategy
        {
            get => _updateStrategy;
            set => SetProperty(ref _updateStrategy, value);
        }

        public PredictorType PredictorType
        {
            get => _predictorType;
            set => SetProperty(ref _predictorType, value);
        }

        public LinearSolverType LinearSolver
        {
            get => _linearSolver;
            set => SetProperty(ref _linearSolver, value);
        }

        public int IterationLimit
        {
            get => _iterationLimit;
            set => SetProperty(ref _iterationLimit, value);
        }

        public double ExtendAccuracyFactor
        {
            get => _extendAccuracyFactor;
            set => SetProperty(ref _extendAccuracyFactor, value);
        }

        public int SolverIterationLimit
        {
            get => _solverIterationLimit;
            set => SetProperty(ref _solverIterationLimit, value);
        }

        public double PardisoRequiredAccuracy
        {
            get => _pardisoRequiredAccuracy;
            set => SetProperty(ref _pardisoRequiredAccuracy, value);
        }

        public NegligibleSizeType NegligibleSizeType
        {
            get => _negligibleSizeType;
            set => SetProperty(ref _negligibleSizeType, value);
        }

        public double NegligibleSizeRelative
        {
            get => _negligibleSizeRelative;
            set => SetProperty(ref _negligibleSizeRelative, value);
        }

        public double NegligibleSizeAbsolute
        {
            get => _negligibleSizeAbsolute;
            set => SetProperty(ref _negligibleSizeAbsolute, value);
        }

        #region Break Criteria

        public double ConvergenceMainCriteria_1
        {
            get => _convergenceMainCriteria_1;
            set => SetProperty(ref _convergenceMainCriteria_1, value);
        }

        public double ConvergenceMainCriteria_2
        {
            get => _convergenceMainCriteria_2;
            set => SetProperty(ref _convergenceMainCriteria_2, value);
        }

        public double ConvergenceMainCriteria_3
        {
            get => _convergenceMainCriteria_3;
            set => SetProperty(ref _convergenceMainCriteria_3, value);
        }

        public double ConvergenceMainCriteria_4
        {
            get => _convergenceMainCriteria_4;
            set => SetProperty(ref _convergenceMainCriteria_4, value);
        }

        public bool UseCustomBreakCriteria
        {
            get => _useCustomBreakCriteria;
            set => SetProperty(ref _useCustomBreakCriteria, value);
        }

        public double ConvergenceStepCriteria_1
        {
            get => _convergenceStepCriteria_1;
            set => SetProperty(ref _convergenceStepCriteria_1, value);
        }

        public double ConvergenceStepCriteria_2
        {
            get => _convergenceStepCriteria_2;
            set => SetProperty(ref _convergenceStepCriteria_2, value);
        }

        public double ConvergenceStepCriteria_3
        {
            get => _convergenceStepCriteria_3;
            set => SetProperty(ref _convergenceStepCriteria_3, value);
        }

        public double ConvergenceStepCriteria_4
        {
            get => _convergenceStepCriteria_4;
            set => SetProperty(ref _convergenceStepCriteria_4, value);
        }

        public double ConvergenceIterCriteria_1
        {
            get => _convergenceIterCriteria_1;
            set => SetProperty(ref _convergenceIterCriteria_1, value);
        }

        public double ConvergenceIterCriteria_2
        {
            get => _convergenceIterCriteria_2;
            set => SetProperty(ref _convergenceIterCriteria_2, value);
        }

        public double ConvergenceIterCriteria_3
        {
            get => _convergenceIterCriteria_3;
            set => SetProperty(ref _convergenceIterCriteria_3, value);
        }

        public double ConvergenceIterCriteria_4
        {
            get => _convergenceIterCriteria_4;
            set => SetProperty(ref _convergenceIterCriteria_4, value);
        }

        public bool UseIterationWithLowestError
        {
            get => _useIterationWithLowestError;
            set => SetProperty(ref _useIterationWithLowestError, value);
        }

        public bool BestIterationForCriteria_1
        {
            get => _bestIterationForCriteria_1;
            set => SetProperty(ref _bestIterationForCriteria_1, value);
        }

        public bool BestIterationForCriteria_2
        {
            get => _bestIterationForCriteria_2;
            set => SetProperty(ref _bestIterationForCriteria_2, value);
        }

        public bool BestIterationForCriteria_3
        {
            get => _bestIterationForCriteria_3;
            set => SetProperty(ref _bestIterationForCriteria_3, value);
        }

        public bool BestIterationForCriteria_4
        {
            get => _bestIterationForCriteria_4;
            set => SetProperty(ref _bestIterationForCriteria_4, value);
        }

        /// <summary>
        /// This is the first iteration to search for the best result, and the solver receives it as
        /// BEST_ITERATION_MIN_ID. Example: IterationLimit 40 with range 10 gives 30. With range 38
        /// the result would be 2, which is below 5, so 1 is returned and the whole run is searched.
        /// </summary>
        public int BestIterationMinId
        {
            get
            {
                // This is an integer subtraction. A search range larger than the limit gives a
                // negative value, which also falls under the threshold. Example: limit 20 with
                // range 30 gives -10, so 1 is returned.
                var minisearchvalue = _iterationLimit - _bestIterationSearchRange;
                // The threshold is 5, so results of 1 to 4 are also replaced by 1. A result of
                // exactly 5 is kept as 5.
                return minisearchvalue < 5 ? 1 : minisearchvalue;
            }
        }

        public int BestIterationSearchRange
        {
            get => _bestIterationSearchRange;
            set => SetProperty(ref _bestIterationSearchRange, value);
        }

        public bool RepeatNoConvergedStep
        {
            get => _repeatNoConvergedStep;
            set => SetProperty(ref _repeatNoConvergedStep, value);
        }

        public int StepLoadReductionAllowance
        {
            get => _stepLoadReductionAllowance;
            set => SetProperty(ref _stepLoadReductionAllowance, value);
        }

        public double ReduceStepLoadCoeff
        {
            get => _reduceStepLoadCoeff;
            set => SetProperty(ref _reduceStepLoadCoeff, value);
        }

        #endregion Break Criteria
        #endregion

        #region LineSearch

        /// <summary>
        /// Heat-and-moisture (Transport) analysis has no line search. The getter reports false there,
        /// but the stored flag is kept in case the analysis type changes.
        /// </summary>
        public bool UseLineSearch
        {
            get => PreProject.Instance.AnalysisType == AnalysisType.Transport ? false : _useLineSearch;
            // The setter always stores the value, even in Transport. A later read outside
            // Transport returns whatever was stored last.
            set => SetProperty(ref _useLineSearch, value);
        }

        public LineSearchIterationsUsage LineSearchIteration
        {
            get => _lineSearchIteration;
            set => SetProperty(ref _lineSearchIteration, value);
        }

        public int LineSearchIterationLimit
        {
            get => _lineSearchIterationLimit;
            set => SetProperty(ref _lineSearchIterationLimit, value);
        }

        public double UnbalancedEnergyLimit
        {
            get => _unbalancedEnergyLimit;
            set => SetProperty(ref _unbalancedEnergyLimit, value);
        }

        public double MinimumEta
        {
            get => _minimumEta;
            set => SetProperty(ref _minimumEta, value);
        }

        public double MaximumEta
        {
            get => _maximumEta;
            set => SetProperty(ref _maximumEta, value);
        }
        #endregion LineSearch

        #region ArcLength

        public ArcLengthType ArcLengthType
        {
            get => _arcLengthType;
            set => SetProperty(ref _arcLengthType, value);
        }

        public ArcLengthOptimization ArcLengthOptimization
        {
            get => _arcLengthOptimization;
            set => SetProperty(ref _arcLengthOptimization, value);
        }

        public double LoadDisplacementRatio
        {
            get => _loadDisplacementRatio;
            set => SetProperty(ref _loadDisplacementRatio, value);
        }

        public ArcLengthLoadingDisplacement LoadingDisplacement
        {
            get => _loadingDisplacement;
            set => SetProperty(ref _loadingDisplacement, value);
        }

        public int ReferenceNumberOfIterations
        {
            get => _referenceNumberOfIterations;
            set => SetProperty(ref _referenceNumberOfIterations, value);
        }

        public ArcLengthBaseStepLength BaseStepLength
        {
            get => _baseStepLength;
            set => SetProperty(ref _baseStepLength, value);
        }

        public double StepLength
        {
            get => _stepLength;
            set => SetProperty(ref _stepLength, value);
        }

        public bool StepLengthAtNode
        {
            get => _stepLengthAtNode;
            set => SetProperty(ref _stepLengthAtNode, value);
        }

        public int StepLengthOnceNode
        {
            get => _stepLengthOnceNode;
            set => SetProperty(ref _stepLengthOnceNode, value);
        }

        public StepLengthDirection StepLengthOnceDirection
        {
            get => _stepLengthOnceDirection;
            set => SetProperty(ref _stepLengthOnceDirection, value);
        }

        public double StepLengthOnceMultiplier
        {
            get => _stepLengthOnceDistance;
            set => SetProperty(ref _stepLengthOnceDistance, value);
        }

        #endregion ArcLength

        #region Methods
        /// <summary>
        /// Display labels for the property grid. They depend on the current analysis type, so the
        /// criteria labels change meaning between Transport and the other types.
        /// </summary>
        protected override void SetLabels()
        {
            // The keys are property names written as strings. Renaming a property means changing
            // its key here, or its label entry no longer matches.
            base.SetLabels();
            _propertyLabels["SolutionMethod"] = Localization.Analysis.SolutionMethod;
            _propertyLabels["OptimizationAlgorithm"] = Localization.Analysis.OptimizeBandWidth;
            _propertyLabels["SolutionMethodSubtype"] = Localization.Analysis.SolutionMethodSubtype;
            _propertyLabels["UpdateStrategy"] = Localization.Analysis.StiffnessMatrixUpdate;
            _propertyLabels["PredictorType"] = Localization.Analysis.StiffnessType;

            _propertyLabels["IterationLimit"] = Localization.Analysis.IterationLimit;
            _propertyLabels["LinearSolver"] = Localization.Analysis.LinearSolver;
            _propertyLabels["ExtendAccuracyFactor"] = Localization.Analysis.ExtendAccuracyFactor;
            _propertyLabels["SolverIterationLimit"] = Localization.Analysis.SolverIterationLimit;
            _propertyLabels["PardisoRequiredAccuracy"] = Localization.Analysis.PardisoRequiredAccuracy;

            _propertyLabels["NegligibleSizeType"] = Localization.Analysis.NegligibleSizeType;
            _propertyLabels["NegligibleSizeRelative"] = Localization.Analysis.NegligibleSizeRelative;
            _propertyLabels["NegligibleSizeAbsolute"] = Localization.Analysis.NegligibleSizeAbsolute;

            _propertyLabels["ArcLengthType"] = Localization.Analysis.Method;
            _propertyLabels["ArcLengthOptimization"] = Localization.Analysis.AdjustmentMethod;
            _propertyLabels["LoadDisplacementRatio"] = Localization.Analysis.LoadDisplacementRatio;
            _propertyLabels["LoadingDisplacement"] = Localization.Analysis.LoadDisplacementRatioAdjustmentMethod;
            _propertyLabels["ReferenceNumberOfIterations"] = Localization.Analysis.OptimalNumberOfIterations;

            // One label is shared by StepLength and BaseStepLength.
            _propertyLabels["StepLength"] = _propertyLabels["BaseStepLength"] = Localization.Analysis.StepLength;
            _propertyLabels["StepLengthAtNode"] = _propertyLabels["StepLengthAtNode"] = Localization.Analysis.StepLengthAtNode;
            _propertyLabels["StepLengthOnceNode"] = _propertyLabels["StepLengthOnceNode"] = Localization.Analysis.StepLengthOnceNode;
            _propertyLabels["StepLengthOnceDirection"] = _propertyLabels["StepLengthOnceDirection"] = Localization.Analysis.StepLengthOnceDirection;
            _propertyLabels["StepLengthOnceMultiplier"] = _propertyLabels["StepLengthOnceMultiplier"] = Localization.Analysis.StepLengthOnceMultiplier;

            _propertyLabels["UseLineSearch"] = Localization.Analysis.UseLineSearch;
            _propertyLabels["LineSearchIteration"] = Localization.Analysis.IterationProcess;
            _propertyLabels["LineSearchIterationLimit"] = Localization.Analysis.LimitOfIterations;
            _propertyLabels["UnbalancedEnergyLimit"] = Localization.Analysis.UnbalancedEnergyLimit;
            _propertyLabels["MinimumEta"] = Localization.Analysis.MinimumEta;
            _propertyLabels["MaximumEta"] = Localization.Analysis.MaximumEta;


            _propertyLabels["UseCustomBreakCriteria"] = Localization.Analysis.UseCustomBreakCriteria;
            // The Transport pairing is relative then absolute for each quantity. Criterion 1 is
            // relative temperature, 2 is absolute temperature, 3 is relative humidity and 4 is
            // absolute humidity.
            if (PreProject.Instance.AnalysisType == AnalysisType.Transport)
            {
                _propertyLabels["ConvergenceMainCriteria_1"] = Localization.Analysis.TemperatureError;
                _propertyLabels["ConvergenceMainCriteria_2"] = Localization.Analysis.TemperatureErrorAbsolute;
                _propertyLabels["ConvergenceMainCriteria_3"] = Localization.Analysis.HumidityError;
                _propertyLabels["ConvergenceMainCriteria_4"] = Localization.Analysis.HumidityErrorAbsolute;

                _propertyLabels["ConvergenceIterCriteria_1"] = Localization.Analysis.TemperatureErrorFactor;
                _propertyLabels["ConvergenceIterCriteria_2"] = Localization.Analysis.TemperatureErrorFactorAbsolute;
                _propertyLabels["ConvergenceIterCriteria_3"] = Localization.Analysis.HumidityErrorFactor;
                _propertyLabels["ConvergenceIterCriteria_4"] = Localization.Analysis.HumidityErrorFactorAbsolute;
            }
            else
            {
                // Outside Transport, criteria 2 and 3 form the relative and absolute residual
                // pair, while 1 and 4 stand alone. So criterion 2 means an absolute value in
                // Transport but a relative one here.
                _propertyLabels["ConvergenceMainCriteria_1"] = Localization.Analysis.DisplacementError;
                _propertyLabels["ConvergenceMainCriteria_2"] = Localization.Analysis.ResidualError;
                _propertyLabels["ConvergenceMainCriteria_3"] = Localization.Analysis.ResiduaErrorAbsolute;
                _propertyLabels["ConvergenceMainCriteria_4"] = Localization.Analysis.EnergyError;

                _propertyLabels["ConvergenceIterCriteria_1"] = Localization.Analysis.DisplacementErrorFactor;
                _propertyLabels["ConvergenceIterCriteria_2"] = Localization.Analysis.ResidualErrorFactor;
                _propertyLabels["ConvergenceIterCriteria_3"] = Localization.Analysis.ResidualErrorFactorAbsolute;
                _propertyLabels["ConvergenceIterCriteria_4"] = Localization.Analysis.EnergyErrorFactor;
            }
            // The step and iteration stop factors share a label for each criterion, and the
            // best-iteration flags reuse the main-criterion labels. This keeps criteria 1 to 4
            // named the same way across groups.
            _propertyLabels["ConvergenceStepCriteria_1"] = _propertyLabels["ConvergenceIterCriteria_1"];
            _propertyLabels["ConvergenceStepCriteria_2"] = _propertyLabels["ConvergenceIterCriteria_2"];
            _propertyLabels["ConvergenceStepCriteria_3"] = _propertyLabels["ConvergenceIterCriteria_3"];
            _propertyLabels["ConvergenceStepCriteria_4"] = _propertyLabels["ConvergenceIterCriteria_4"];
            _propertyLabels["BestIterationForCriteria_1"] = _propertyLabels["ConvergenceMainCriteria_1"];
            _propertyLabels["BestIterationForCriteria_2"] = _propertyLabels["ConvergenceMainCriteria_2"];
            _propertyLabels["BestIterationForCriteria_3"] = _propertyLabels["ConvergenceMainCriteria_3"];
            _propertyLabels["BestIterationForCriteria_4"] = _propertyLabels["ConvergenceMainCriteria_4"];
            _propertyLabels["UseIterationWithLowestError"] = Localization.Analysis.UseIterationWithLowestError;
            _propertyLabels["BestIterationSearchRange"] = Localization.Analysis.BestIterationSearchRange;
            // BestIterationMinId gets a label even though it has no setter. It is shown as a value
            // computed from IterationLimit and BestIterationSearchRange.
            _propertyLabels["BestIterationMinId"] = Localization.Analysis.BestIterationMinId;

            _propertyLabels["RepeatNoConvergedStep"] = Localization.Analysis.RepeatNoConvergedStep;
            _propertyLabels["StepLoadReductionAllowance"] = Localization.Analysis.StepLoadReductionAllowance;
            _propertyLabels["ReduceStepLoadCoeff"] = Localization.Analysis.ReduceStepLoadCoefficient;
        }

        /// <summary>
        /// Validation rules build up in layers: the common set first, then a Static-only set,
        /// then a set for every type except Transport.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            // Worked cases for the layers. Static gets the common rules, RulesS and RulesCDS,
            // because Static is also not Transport. Transport gets only the common rules. Any
            // other type gets the common rules plus RulesCDS.
            _rules.Append(AmParametersConstants.Rules);
            if (PreProject.Instance.AnalysisType == AnalysisType.Static)
            {
                _rules.Append(AmParametersConstants.RulesS);
            }
            if (PreProject.Instance.AnalysisType != AnalysisType.Transport)
            {
                _rules.Append(AmParametersConstants.RulesCDS);
            }
        }

        /// <summary>
        /// The name is made unique against every other parameter set in the DataCenter. This
        /// instance is left out so it does not clash with its own name.
        /// </summary>
        public override string GetAutomaticName()
        {
            // The candidate names come from the live DataCenter collection. A set that is not yet
            // in the collection is compared against every stored name.
            return NamesHelper.GetSuitableName(Localization.Analysis.SolutionParameters,
                    from p in DataCenter.Instance.AmParameters
                    where p != this
                    select p.Name);

        }

        /// <summary>
        /// Common defaults are applied first, then the criteria defaults for the analysis type. The
        /// order matters because the later sets overwrite any keys they share with the common set.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmParametersConstants.DefaultValues);

            // Exactly one branch runs, so the criteria defaults come either from both T sets or
            // from both CDS sets for the type current at that moment.
            if (PreProject.Instance.AnalysisType == AnalysisType.Transport)
            {
                this.SetDefaultValues(AmParametersConstants.DefaultMainCriteriaT);
                this.SetDefaultValues(AmParametersConstants.DefaultBreakCriteriaT);
            }
            else
            {
                this.SetDefaultValues(AmParametersConstants.DefaultMainCriteriaCDS);
                this.SetDefaultValues(AmParametersConstants.DefaultBreakCriteriaCDS);
            }
        }

        /// <summary>
        /// Writes one element holding the flag attributes and the child groups General, ArcLength,
        /// LineSearch (skipped for Transport), ConditionalBreakCriteria and Others. Doubles go through
        /// ToInvariantString so that files load the same way under any culture.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            // The attribute is looked up on the runtime type. For this sealed class that is always
            // AmParameters, so the root element is named AmParameters.
            var att = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(att.Name);
            // XmlWriter needs attributes written before any child content of the open element.
            // That is why the four flag attributes come after base.Serialize and before the
            // General child element.
            base.Serialize(writer);


            // UseLineSearch is left out for Transport because the getter would always write false
            // there.
            if (PreProject.Instance.AnalysisType != AnalysisType.Transport)
                writer.WriteAttributeString("UseLineSearch", UseLineSearch.ToString());
            writer.WriteAttributeString("UseCustomBreakCriteria", UseCustomBreakCriteria.ToString());
            writer.WriteAttributeString("UseIterationWithLowestError", UseIterationWithLowestError.ToString());
            writer.WriteAttributeString("RepeatNoConvergedStep", RepeatNoConvergedStep.ToString());
            // Main criteria are written under General, while the step and iteration factors go
            // under ConditionalBreakCriteria. Both elements have to be read to get a full set of
            // criteria.
            writer.WriteStartElement("General");

            writer.WriteAttributeString("SolutionMethod", SolutionMethod.ToString());
            writer.WriteAttributeString("OptimizationAlgorithm", OptimizationAlgorithm.ToString());
            writer.WriteAttributeString("SolutionMethodSubtype", SolutionMethodSubtype.ToString());
            writer.WriteAttributeString("UpdateStrategy", UpdateStrategy.ToString());
            writer.WriteAttributeString("PredictorType", PredictorType.ToString());
            writer.WriteAttributeString("LinearSolver", LinearSolver.ToString());
            writer.WriteAttributeString("ExtendAccuracyFactor", ExtendAccuracyFactor.ToInvariantString());
            writer.WriteAttributeString("SolverIterationLimit", SolverIterationLimit.ToString());
            writer.WriteAttributeString("PardisoRequiredAccuracy", PardisoRequiredAccuracy.ToInvariantString());
            writer.WriteAttributeString("IterationLimit", IterationLimit.ToString());

            writer.WriteAttributeString("NegligibleSizeType", NegligibleSizeType.ToString());
            writer.WriteAttributeString("NegligibleSizeRelative", NegligibleSizeRelative.ToInvariantString());
            writer.WriteAttributeString("NegligibleSizeAbsolute", NegligibleSizeAbsolute.ToInvariantString());

            writer.WriteAttributeString("ConvergenceMainCriteria_1", ConvergenceMainCriteria_1.ToInvariantString());
            writer.WriteAttributeString("ConvergenceMainCriteria_2", ConvergenceMainCriteria_2.ToInvariantString());
            writer.WriteAttributeString("ConvergenceMainCriteria_3", ConvergenceMainCriteria_3.ToInvariantString());
            writer.WriteAttributeString("ConvergenceMainCriteria_4", ConvergenceMainCriteria_4.ToInvariantString());


            writer.WriteEndElement();

            writer.WriteStartElement("ArcLength");

            writer.WriteAttributeString("ArcLengthType", ArcLengthType.ToString());
            writer.WriteAttributeString("ArcLengthOptimization", ArcLengthOptimization.ToString());
            writer.WriteAttributeString("LoadDisplacementRatio", LoadDisplacementRatio.ToInvariantString());
            writer.WriteAttributeString("LoadingDisplacement", LoadingDisplacement.ToString());
            writer.WriteAttributeString("ReferenceNumberOfIterations", ReferenceNumberOfIterations.ToString());
            writer.WriteAttributeString("BaseStepLength", BaseStepLength.ToInvariantString());
            writer.WriteAttributeString("StepLength", StepLength.ToInvariantString());
            writer.WriteAttributeString("StepLengthAtNode", StepLengthAtNode.ToString());
            writer.WriteAttributeString("StepLengthOnceNode", StepLengthOnceNode.ToString());
            writer.WriteAttributeString("StepLengthOnceDirection", StepLengthOnceDirection.ToString());
            writer.WriteAttributeString("StepLengthOnceMultiplier", StepLengthOnceMultiplier.ToInvariantString());

            writer.WriteEndElement();

            if (PreProject.Instance.AnalysisType != AnalysisType.Transport)
            {
                writer.WriteStartElement("LineSearch");
                writer.WriteAttributeString("LineSearchIteration", LineSearchIteration.ToString());
                writer.WriteAttributeString("LineSearchIterationLimit", LineSearchIterationLimit.ToString());
                writer.WriteAttributeString("UnbalancedEnergyLimit", UnbalancedEnergyLimit.ToInvariantString());
                writer.WriteAttributeString("MinimumEta", MinimumEta.ToInvariantString());
                writer.WriteAttributeString("MaximumEta", MaximumEta.ToInvariantString());
                writer.WriteEndElement();
            }
            // Iteration and step factors are interleaved per criterion here. The order does not
            // matter for loading, because the reader looks up each attribute by name.
            writer.WriteStartElement("ConditionalBreakCriteria");

            writer.WriteAttributeString("ConvergenceIterCriteria_1", ConvergenceIterCriteria_1.ToInvariantString());
            writer.WriteAttributeString("ConvergenceStepCriteria_1", ConvergenceStepCriteria_1.ToInvariantString());
            writer.WriteAttributeString("ConvergenceIterCriteria_2", ConvergenceIterCriteria_2.ToInvariantString());
            writer.WriteAttributeString("ConvergenceStepCriteria_2", ConvergenceStepCriteria_2.ToInvariantString());
            writer.WriteAttributeString("ConvergenceIterCriteria_3", ConvergenceIterCriteria_3.ToInvariantString());
            writer.WriteAttributeString("ConvergenceStepCriteria_3", ConvergenceStepCriteria_3.ToInvariantString());
            writer.WriteAttributeString("ConvergenceIterCriteria_4", ConvergenceIterCriteria_4.ToInvariantString());
            writer.WriteAttributeString("ConvergenceStepCriteria_4", ConvergenceStepCriteria_4.ToInvariantString());

            writer.WriteEndElement();
            // The best-iteration flags and range are always written. DeserializeFromProject reads
            // them back only when UseIterationWithLowestError is true.
            writer.WriteStartElement("Others");
            writer.WriteAttributeString("BestIterationForCriteria_1", BestIterationForCriteria_1.ToString());
            writer.WriteAttributeString("BestIterationForCriteria_2", BestIterationForCriteria_2.ToString());
            writer.WriteAttributeString("BestIterationForCriteria_3", BestIterationForCriteria_3.ToString());
            writer.WriteAttributeString("BestIterationForCriteria_4", BestIterationForCriteria_4.ToString());
            writer.WriteAttributeString("BestIterationSearchRange", BestIterationSearchRange.ToString());
            writer.WriteAttributeString("StepLoadReductionAllowance", StepLoadReductionAllowance.ToString());
            writer.WriteAttributeString("ReduceStepLoadCoeff", ReduceStepLoadCoeff.ToInvariantString());

            writer.WriteEndElement();

            // Closes the root element opened at the top, so everything base.Serialize wrote stays
            // inside it.
            writer.WriteEndElement();

        }

        /// <summary>
        /// Builds a new instance from project XML. Any attribute that is missing or does not parse
        /// leaves the value the constructor gave it.
        /// </summary>
        public static AmParameters DeserializeFromProject(XElement element)
        {
            var p = new AmParameters();
            // The base DeserializeFrom runs before any attribute here is read. All later values
            // are assigned through the public setters, so each goes through SetProperty like a
            // user edit.
            p.DeserializeFrom(element);
            // The root flags are read before the child groups. The "Others" block checks
            // UseIterationWithLowestError, so that flag has to be known first.
            var att = element.Attribute("UseLineSearch");
            // This flag is read in every analysis type. A Transport project can therefore still
            // store true in the backing field, while the getter keeps reporting false.
            if (att != null && ParserHelper.TryParse(att.Value, out bool val))
                p.UseLineSearch = val;

            att = element.Attribute("UseCustomBreakCriteria");
            if (att != null && ParserHelper.TryParse(att.Value, out val))
                p.UseCustomBreakCriteria = val;

            att = element.Attribute("UseIterationWithLowestError");
            if (att != null && ParserHelper.TryParse(att.Value, out val))
                p.UseIterationWithLowestError = val;
            att = element.Attribute("RepeatNoConvergedStep");
            if (att != null && ParserHelper.TryParse(att.Value, out val))
                p.RepeatNoConvergedStep = val;

            // Each child group is optional. A missing General, ArcLength, LineSearch,
            // ConditionalBreakCriteria or Others element leaves that whole group at its
            // constructor values.
            var el = element.Element("General");
            if (el != null)
            {
                att = el.Attribute("SolutionMethod");
                if (att != null && ParserHelper.TryParse(att.Value, out SolutionMethod solu))
                    p.SolutionMethod = solu;

                att = el.Attribute("OptimizationAlgorithm");
                if (att != null && ParserHelper.TryParse(att.Value, out OptimizationAlgorithm optio))
                    p.OptimizationAlgorithm = optio;

                // The subtype is read before UpdateStrategy and PredictorType. Setting it forces
                // both predictor values, and any saved values read afterwards then take their
                // place.
                att = el.Attribute("SolutionMethodSubtype");
                if (att != null && ParserHelper.TryParse(att.Value, out SolutionMethodSubtype solm))
                    p.SolutionMethodSubtype = solm;

                // Example: a file holding FullNR, EachStep and Elastic ends up with EachStep and
                // Elastic. The subtype setter forces EachIteration and Tangential first, and these
                // two attributes then replace them.
                att = el.Attribute("UpdateStrategy");
                if (att != null && ParserHelper.TryParse(att.Value, out UpdateStrategy update))
                    p.UpdateStrategy = update;

                att = el.Attribute("PredictorType");
                if (att != null && ParserHelper.TryParse(att.Value, out PredictorType predi))
                    p.PredictorType = predi;

                att = el.Attribute("LinearSolver");
                if (att != null && ParserHelper.TryParse(att.Value, out LinearSolverType ls))
                    p.LinearSolver = ls;

                att = el.Attribute("ExtendAccuracyFactor");
                // Out variables declared in an if condition stay in scope for the rest of the
                // enclosing block. That is why later lines here reuse d and i without declaring
                // them again.
                if (att != null && ParserHelper.TryParse(att.Value, out double d))
                    p.ExtendAccuracyFactor = d;

                att = el.Attribute("SolverIterationLimit");
                if (att != null && ParserHelper.TryParse(att.Value, out int i))
                    p.SolverIterationLimit = i;

                att = el.Attribute("PardisoRequiredAccuracy");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.PardisoRequiredAccuracy = d;

                att = el.Attribute("IterationLimit");
                if (att != null && ParserHelper.TryParse(att.Value, out i))
                    p.IterationLimit = i;

                att = el.Attribute("NegligibleSizeType");
                if (att != null && ParserHelper.TryParse(att.Value, out NegligibleSizeType negle))
                    p.NegligibleSizeType = negle;

                att = el.Attribute("NegligibleSizeRelative");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.NegligibleSizeRelative = d;

                att = el.Attribute("NegligibleSizeAbsolute");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.NegligibleSizeAbsolute = d;

                att = el.Attribute("ConvergenceMainCriteria_1");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceMainCriteria_1 = d;
                att = el.Attribute("ConvergenceMainCriteria_2");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceMainCriteria_2 = d;
                att = el.Attribute("ConvergenceMainCriteria_3");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceMainCriteria_3 = d;
                att = el.Attribute("ConvergenceMainCriteria_4");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceMainCriteria_4 = d;
            }

            // element1 is reused for each remaining child group. Each block tests it for null
            // before reading any attribute.
            var element1 = element.Element("ArcLength");
            if (element1 != null)
            {
                att = element1.Attribute("ArcLengthType");
                if (att != null && ParserHelper.TryParse(att.Value, out ArcLengthType ard))
                    p.ArcLengthType = ard;

                att = element1.Attribute("ArcLengthOptimization");
                if (att != null && ParserHelper.TryParse(att.Value, out ArcLengthOptimization lengthOptimization))
                    p.ArcLengthOptimization = lengthOptimization;

                att = element1.Attribute("LoadDisplacementRatio");
                if (att != null && ParserHelper.TryParse(att.Value, out double d))
                    p.LoadDisplacementRatio = d;

                att = element1.Attribute("LoadingDisplacement");
                if (att != null && ParserHelper.TryParse(att.Value, out ArcLengthLoadingDisplacement dis))
                    p.LoadingDisplacement = dis;

                att = element1.Attribute("ReferenceNumberOfIterations");
                if (att != null && ParserHelper.TryParse(att.Value, out int i))
                    p.ReferenceNumberOfIterations = i;

                att = element1.Attribute("BaseStepLength");
                if (att != null && ParserHelper.TryParse(att.Value, out ArcLengthBaseStepLength step))
                    p.BaseStepLength = step;

                att = element1.Attribute("StepLength");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.StepLength = d;

                att = element1.Attribute("StepLengthAtNode");
                if (att != null && ParserHelper.TryParse(att.Value, out bool b))
                    p.StepLengthAtNode = b;

                att = element1.Attribute("StepLengthOnceNode");
                if (att != null && ParserHelper.TryParse(att.Value, out i))
                    p.StepLengthOnceNode = i;

                att = element1.Attribute("StepLengthOnceDirection");
                if (att != null && ParserHelper.TryParse(att.Value, out StepLengthDirection dir))
                    p.StepLengthOnceDirection = dir;

                att = element1.Attribute("StepLengthOnceMultiplier");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.StepLengthOnceMultiplier = d;
            }

            // LineSearch is read only outside Transport, which matches the way Serialize writes it.
            if (PreProject.Instance.AnalysisType != AnalysisType.Transport)
            {
                element1 = element.Element("LineSearch");
                if (element1 != null)
                {
                    att = element1.Attribute("LineSearchIteration");
                    if (att != null && ParserHelper.TryParse(att.Value, out LineSearchIterationsUsage line))
                        p.LineSearchIteration = line;

                    att = element1.Attribute("LineSearchIterationLimit");
                    if (att != null && ParserHelper.TryParse(att.Value, out int lin))
                        p.LineSearchIterationLimit = lin;

                    att = element1.Attribute("UnbalancedEnergyLimit");
                    if (att != null && ParserHelper.TryParse(att.Value, out double lines))
                        p.UnbalancedEnergyLimit = lines;

                    att = element1.Attribute("MinimumEta");
                    if (att != null && ParserHelper.TryParse(att.Value, out double ab))
                        p.MinimumEta = ab;
                    att = element1.Attribute("MaximumEta");
                    if (att != null && ParserHelper.TryParse(att.Value, out double cd))
                        p.MaximumEta = cd;
                }
            }
            // ConditionalBreakCriteria is read in every analysis type. This matches Serialize,
            // which always writes that element.
            element1 = element.Element("ConditionalBreakCriteria");

            if (element1 != null)
            {
                att = element1.Attribute("ConvergenceIterCriteria_1");
                if (att != null && ParserHelper.TryParse(att.Value, out double d))
                    p.ConvergenceIterCriteria_1 = d;

                att = element1.Attribute("ConvergenceStepCriteria_1");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceStepCriteria_1 = d;

                att = element1.Attribute("ConvergenceIterCriteria_2");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceIterCriteria_2 = d;

                att = element1.Attribute("ConvergenceStepCriteria_2");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceStepCriteria_2 = d;

                att = element1.Attribute("ConvergenceIterCriteria_3");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceIterCriteria_3 = d;

                att = element1.Attribute("ConvergenceStepCriteria_3");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceStepCriteria_3 = d;

                att = element1.Attribute("ConvergenceIterCriteria_4");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceIterCriteria_4 = d;

                att = element1.Attribute("ConvergenceStepCriteria_4");
                if (att != null && ParserHelper.TryParse(att.Value, out d))
                    p.ConvergenceStepCriteria_4 = d;
            }

            element1 = element.Element("Others");

            if (element1 != null)
            {

                // The best-iteration flags and search range are loaded only when the feature is
                // on. Otherwise they keep their defaults even if the file holds other values.
                if (p.UseIterationWithLowestError)
                {
                    att = element1.Attribute("BestIterationForCriteria_1");
                    if (att != null && ParserHelper.TryParse(att.Value, out val))
                        p.BestIterationForCriteria_1 = val;

                    att = element1.Attribute("BestIterationForCriteria_2");
                    if (att != null && ParserHelper.TryParse(att.Value, out val))
                        p.BestIterationForCriteria_2 = val;

                    att = element1.Attribute("BestIterationForCriteria_3");
                    if (att != null && ParserHelper.TryParse(att.Value, out val))
                        p.BestIterationForCriteria_3 = val;

                    att = element1.Attribute("BestIterationForCriteria_4");
                    if (att != null && ParserHelper.TryParse(att.Value, out val))
                        p.BestIterationForCriteria_4 = val;

                    att = element1.Attribute("BestIterationSearchRange");
                    if (att != null && ParserHelper.TryParse(att.Value, out int it))
                        p.BestIterationSearchRange = it;
                }
                // These two values are read whatever UseIterationWithLowestError or
                // RepeatNoConvergedStep hold, so they load even when the solver text will not use
                // them.
                att = element1.Attribute("StepLoadReductionAllowance");
                if (att != null && ParserHelper.TryParse(att.Value, out int i))
                    p.StepLoadReductionAllowance = i;

                att = element1.Attribute("ReduceStepLoadCoeff");
                if (att != null && ParserHelper.TryParse(att.Value, out double d))
                    p.ReduceStepLoadCoeff = d;
            }
            // The new set is not added to the DataCenter here. Its Tasks stay empty and IsUsed
            // stays false until some task's interval refers to this exact object.
            return p;
        }

        /// <summary>
        /// The cloneType is passed only to the base copy. This class copies every one of its own
        /// fields the same way for any clone type.
        /// </summary>
        public AmParameters CreateClone(CloneTypes cloneType) => new AmParameters(this, cloneType);



        /// <summary>
        /// Extra command written ahead of the step itself. It appears only when the arc-length step
        /// length is reset on every loading.
        /// </summary>
        public string InpStringbeforeStep()
        {
            // The result is an empty string for every BaseStepLength other than First, and one
            // newline-terminated line for First. This check does not look at SolutionMethod, so
            // the line also appears for Newton-Raphson when First is chosen.
            var str = new StringBuilder();
            if (BaseStepLength == ArcLengthBaseStepLength.First)
            {
                str.AppendLine("SET ARC-LENGTH ARC_LENGTH_RESET_STEP_LENGTH");
            }           
            return str.ToString();
        }

        /// <summary>
        /// Builds this set's block of solver commands. Arc-length options are written only for the
        /// ArcLength method. An enum value with no match is written as a comment line, so the
        /// solver input still parses.
        /// </summary>
        public string InpString()
        {
            var str = new StringBuilder();

            // The block opens with a solver comment line carrying the set's Name. The trailing
            // space in the format string stays in the output.
            str.FormatInvariantAppendLine("//   Setting of Method - {0} ", Name);

            // A SolutionMethod that is neither NewtonRaphson nor ArcLength writes no method line.
            // The convergence and solver settings below are still written.
            if (SolutionMethod == SolutionMethod.NewtonRaphson)
            {
                str.AppendLine("SET NEWTON-RAPHSON");
            }
            else if (SolutionMethod == SolutionMethod.ArcLength)
            {
                str.AppendLine("SET ARC-LENGTH");

                if (ArcLengthType == ArcLengthType.NormalUpdate)
                {
                    str.AppendLine("SET ARC-LENGTH NORMAL_UPDATE");
                }
                else if (ArcLengthType == ArcLengthType.Crisfield)
                {
                    str.AppendLine("SET ARC-LENGTH CRISFIELD");
                }
                else if (ArcLengthType == ArcLengthType.ConsistentlyLinearised)
                {
                    str.AppendLine("SET ARC-LENGTH CONSISTENTLY_LINEARISED");
                }
                else if (ArcLengthType == ArcLengthType.ExplicitOrthogonal)
                {
                    str.AppendLine("SET ARC-LENGTH EXPLICIT_ORTHOGONAL");
                }
                else
                {
                    str.AppendLine("   // unknown ArcLengthType");
                }


                if (ArcLengthOptimization == ArcLengthOptimization.Constant)
                {
                    str.AppendLine("SET ARC-LENGTH ARC_LENGTH_CONSTANT");
                }
                else if (ArcLengthOptimization == ArcLengthOptimization.VariableConservativeHalf)
                {
                    // The 1/2 and 1/4 in these keywords are literal parts of the solver command,
                    // not divisions.
                    str.AppendLine("SET ARC-LENGTH ARC_LENGTH_VARIABLE_CONSERVATIVE_1/2");
                }
                else if (ArcLengthOptimization == ArcLengthOptimization.VariableConservativeQuarter)
                {
                    str.AppendLine("SET ARC-LENGTH ARC_LENGTH_VARIABLE_CONSERVATIVE_1/4");
                }
                else if (ArcLengthOptimization == ArcLengthOptimization.VariableProgressive)
                {
                    str.AppendLine("SET ARC-LENGTH ARC_LENGTH_VARIABLE_PROGRESSIVE");
                }
                else
                {
                    str.AppendLine("   // unknown ArcLengthOptimization");
                }

                // Numbers use invariant "E" formatting, so the decimal separator is always a
                // point, for example 1.000000E-003.
                str.FormatInvariantAppendLine("SET ARC-LENGTH LOAD_DISPLACEMENT_RATIO {0:E}", LoadDisplacementRatio);

                if (LoadingDisplacement == ArcLengthLoadingDisplacement.RatioConstant)
                {
                    str.AppendLine("SET ARC-LENGTH LOADING_DISPLACEMENT_RATIO_CONSTANT");
                }
                else if (LoadingDisplacement == ArcLengthLoadingDisplacement.ScaleConstant)
                {
                    str.AppendLine("SET ARC-LENGTH LOADING_DISPLACEMENT_SCALE_CONSTANT");
                }
                else if (LoadingDisplacement == ArcLengthLoadingDisplacement.BerganConstant)
                {
                    str.AppendLine("SET ARC-LENGTH LOADING_DISPLACEMENT_BERGAN_CONSTANT");
                }
                else
                {
                    str.AppendLine("   // unknown LoadingDisplacement");
                }


                // ReferenceNumberOfIterations is an int with no format specifier, so a value of 6
                // appears as the plain text 6.
                str.FormatInvariantAppendLine("SET ARC-LENGTH REFERENCE_NUMBER_OF_ITERATIONS {0}", ReferenceNumberOfIterations);
 
                // resetAlwaysLoad appears here and is also written by InpStringbeforeStep.
                if (BaseStepLength == ArcLengthBaseStepLength.Previous)
                {
                    str.AppendLine("SET ARC-LENGTH ARC_LENGTH_PREVIOUS_STEP_LENGTH");
                }
                else if (BaseStepLength == ArcLengthBaseStepLength.Current)
                {
                    str.AppendLine("SET ARC-LENGTH ARC_LENGTH_RESET_STEP_LENGTH_ONCE");
                }
                else if (BaseStepLength == ArcLengthBaseStepLength.First)
                {
                    str.AppendLine("SET ARC-LENGTH ARC_LENGTH_RESET_STEP_LENGTH");
                }
                else if (BaseStepLength == ArcLengthBaseStepLength.Specify)
                {
                    // Example: a StepLength of 0.5 is written as SET ARC-LENGTH STEP_LENGTH
                    // 5.000000E-001, with six decimals and a three-digit exponent.
                    str.FormatInvariantAppendLine("SET ARC-LENGTH STEP_LENGTH {0:E}", StepLength);
                }
                else
                {
                    str.AppendLine("   // unknown BaseStepLength");
                }

                // The node, degree-of-freedom name and coefficient are formatted with the
                // invariant culture and no format specifier.
                if (StepLengthAtNode)
                {
                    // Example: node 12 with multiplier 1.5 gives "LOCATION NODE AT 12 DOF AT",
                    // then the direction's input name, then "COEFF 1.5".
                    str.FormatInvariantAppendLine("SET ARC-LENGTH LOCATION NODE AT {0} DOF AT {1} COEFF {2}",
                        StepLengthOnceNode, StepLengthOnceDirection.GetInpName(), StepLengthOnceMultiplier);
                }
            }

            // A blank line separates the method settings from the convergence tolerances. It is
            // written for both solution methods.
            str.AppendLine();

            // Criteria 1 to 4 map to different solver quantities depending on the analysis type.
            // Any change to the label order in SetLabels has to follow this mapping.
            if (PreProject.Instance.AnalysisType == AnalysisType.Transport)
            {
                // In Transport the relative lines come from criteria 1 and 3 and the absolute
                // lines from 2 and 4. The written order 1, 3, 2, 4 therefore differs from the
                // storage order.
                str.FormatInvariantAppendLine("SET relative TEMPERATURE Error {0:E}", ConvergenceMainCriteria_1);
                str.FormatInvariantAppendLine("SET relative HUMIDITY Error {0:E}", ConvergenceMainCriteria_3);
                str.FormatInvariantAppendLine("SET absolute TEMPERATURE Error {0:E}", ConvergenceMainCriteria_2);
                str.FormatInvariantAppendLine("SET absolute HUMIDITY Error {0:E}", ConvergenceMainCriteria_4);
                str.FormatInvariantAppendLine("SET relative STEP_STOP_TEMPERATURE error factor {0:E}", ConvergenceStepCriteria_1);
                str.FormatInvariantAppendLine("SET relative ITER_STOP_TEMPERATURE error factor {0:E}", ConvergenceIterCriteria_1);
                str.FormatInvariantAppendLine("SET absolute STEP_STOP_TEMPERATURE error factor {0:E}", ConvergenceStepCriteria_2);
                str.FormatInvariantAppendLine("SET absolute ITER_STOP_TEMPERATURE error factor {0:E}", ConvergenceIterCriteria_2);
                str.FormatInvariantAppendLine("SET relative STEP_STOP_HUMIDITY error factor {0:E}", ConvergenceStepCriteria_3);
                str.FormatInvariantAppendLine("SET relative ITER_STOP_HUMIDITY error factor {0:E}", ConvergenceIterCriteria_3);
                str.FormatInvariantAppendLine("SET absolute STEP_STOP_HUMIDITY error factor {0:E}", ConvergenceStepCriteria_4);
                str.FormatInvariantAppendLine("SET absolute ITER_STOP_HUMIDITY error factor {0:E}", ConvergenceIterCriteria_4);
            }
            else
            {
                // Outside Transport the four main tolerances are written in storage order 1 to 4.
                // Each step factor then comes before the iteration factor of the same criterion.
                str.FormatInvariantAppendLine("SET relative DISPLACEMENT Error {0:E}", ConvergenceMainCriteria_1);
                str.FormatInvariantAppendLine("SET relative RESIDUAL Error {0:E}", ConvergenceMainCriteria_2);
                str.FormatInvariantAppendLine("SET absolute RESIDUAL Error {0:E}", ConvergenceMainCriteria_3);
                str.FormatInvariantAppendLine("SET relative ENERGY Error {0:E}", ConvergenceMainCriteria_4);

                str.FormatInvariantAppendLine("SET relative STEP_STOP_DISPLACEMENT error factor {0:E}", ConvergenceStepCriteria_1);
                str.FormatInvariantAppendLine("SET relative ITER_STOP_DISPLACEMENT error factor {0:E}", ConvergenceIterCriteria_1);
                str.FormatInvariantAppendLine("SET relative STEP_STOP_RESIDUAL error factor {0:E}", ConvergenceStepCriteria_2);
                str.FormatInvariantAppendLine("SET relative ITER_STOP_RESIDUAL error factor {0:E}", ConvergenceIterCriteria_2);
                str.FormatInvariantAppendLine("SET absolute STEP_STOP_RESIDUAL error factor {0:E}", ConvergenceStepCriteria_3);
                str.FormatInvariantAppendLine("SET absolute ITER_STOP_RESIDUAL error factor {0:E}", ConvergenceIterCriteria_3);
                str.FormatInvariantAppendLine("SET relative STEP_STOP_ENERGY error factor {0:E}", ConvergenceStepCriteria_4);
                str.FormatInvariantAppendLine("SET relative ITER_STOP_ENERGY error factor {0:E}", ConvergenceIterCriteria_4);
            }


            str.AppendLine();

            // No NEGLIGIBLE_SIZE line is written for any type other than Absolute or Relative.
            if (NegligibleSizeType == NegligibleSizeType.Absolute)
            {
                // The format string ends in a newline, and AppendLine adds another line break, so
                // an extra line break follows this command.
                str.FormatInvariantAppendLine("SET absolute NEGLIGIBLE_SIZE {0:E}\n", NegligibleSizeAbsolute);
            }
            else if (NegligibleSizeType == NegligibleSizeType.Relative)
            {
                str.FormatInvariantAppendLine("SET relative NEGLIGIBLE_SIZE {0:E}\n", NegligibleSizeRelative);
            }
            // The iteration limit is written for every solution method and analysis type.
            str.FormatInvariantAppendLine("SET ITERATION limit {0}", IterationLimit);
            // Only Sloan and GibbsPoole produce an Optimize width line. Any other algorithm value
            // writes nothing for bandwidth optimization.
            if (OptimizationAlgorithm == OptimizationAlgorithm.Sloan)
            {
                str.AppendLine("SET Optimize width SLOAN");
            }
            else if (OptimizationAlgorithm == OptimizationAlgorithm.GibbsPoole)
            {
                str.AppendLine("SET Optimize width GIBBS-POOLE");
            }

            str.AppendLine();


            // Only FullNr gets the tangent predictor. Every other subtype is written as Modified
            // NR, whatever UpdateStrategy or PredictorType hold.
            if (SolutionMethodSubtype == SolutionMethodSubtype.FullNR)
            {
                str.AppendLine("SET Tangent_Predictor");
                str.AppendLine("SET Full_NR");
            }
            else
            {
                str.AppendLine("SET Elastic_Predictor");
                str.AppendLine("SET Modified_NR");
            }

            // This uses the getter, so TEMPER never produces line-search commands.
            if (UseLineSearch)
            {
                str.AppendLine();
                str.AppendLine("SET Line-Search");
                // Any LineSearchIteration other than WithIterations falls to the
                // without-iterations line, and then the iteration limit is left out.
                if (LineSearchIteration == LineSearchIterationsUsage.WithIterations)
                {
                    str.AppendLine("SET Line_Search_With_Iterations");
                    str.FormatInvariantAppendLine("SET Line_Search_Iteration_Limit {0}", LineSearchIterationLimit);
                }
                else
                {
                    str.AppendLine("SET Line_Search_Without_Iterations");
                }

                // The energy limit and both eta bounds are written whether or not line-search
                // iterations are used.
                str.FormatInvariantAppendLine("SET Unbalanced_Energy_Limit {0:E}", UnbalancedEnergyLimit);

                str.FormatInvariantAppendLine("SET Minimum_Eta {0:E}", MinimumEta);

                str.FormatInvariantAppendLine("SET Maximum_Eta {0:E}", MaximumEta);
            }

            str.AppendLine();

            // The enum member name is written as the solver keyword. Example: PARDISO produces SET
            // SOLVER PARDISO, so member names have to stay in step with the solver's keywords.
            str.FormatInvariantAppendLine("SET SOLVER {0}", LinearSolver.ToString());

            if (LinearSolver == LinearSolverType.PARDISO)
            {
                str.FormatInvariantAppendLine("SET PARDISO_REQUIRED_ACCURACY {0:E}", PardisoRequiredAccuracy);
            }

            // EXTEND_ACCURACY_FACTOR is written for every solver except Direct, including Pardiso.
            if (LinearSolver != LinearSolverType.LU)
            {
                str.FormatInvariantAppendLine("SET EXTEND_ACCURACY_FACTOR {0:E}", ExtendAccuracyFactor);
            }

            // Only these four solvers get the SLAP iteration limit line. PARDISO, LU and any other
            // solver value write none.
            if (LinearSolver == LinearSolverType.DCG || LinearSolver == LinearSolverType.ICCG
                || LinearSolver == LinearSolverType.DCGN || LinearSolver == LinearSolverType.LUCN)
            {
                str.FormatInvariantAppendLine("SET SLAP_ITERATION LIMIT {0:E}", SolverIterationLimit);
            }

            // The criterion numbers are listed with a space after each and the list is closed with
            // " ; ". If no flag is set, the list is empty but still terminated.
            if (UseIterationWithLowestError)
            {
                str.AppendLine();
                // Example: with criteria 1 and 3 flagged, the line reads SET
                // USE_BEST_ITERATION_FOR_CRITERION 1 3  ; with two spaces before the semicolon.
                // One space comes from "3 " and one from " ; ".
                str.Append("SET USE_BEST_ITERATION_FOR_CRITERION ");
                if (BestIterationForCriteria_1)
                    str.Append("1 ");
                if (BestIterationForCriteria_2)
                    str.Append("2 ");
                if (BestIterationForCriteria_3)
                    str.Append("3 ");
                if (BestIterationForCriteria_4)
                    str.Append("4 ");
                str.AppendLine(" ; ");
                // The minimum id is computed from IterationLimit and BestIterationSearchRange at
                // the moment InpString runs, using the threshold rule in BestIterationMinId.
                str.FormatInvariantAppendLine("SET BEST_ITERATION_MIN_ID {0}", BestIterationMinId);
            }
            else
            {
                str.AppendLine();
                // Zero switches best-iteration selection off explicitly, so a value set earlier in
                // the input file does not carry over.
                str.FormatInvariantAppendLine("SET USE_BEST_ITERATION_FOR_CRITERION {0}", 0);
            }
            if (RepeatNoConvergedStep)
            {
                str.AppendLine();
                // Example: an allowance of 3 with coefficient 0.5 gives SET
                // STEP_LOAD_REDUCTION_ALLOWANCE 3, then SET REDUCE_STEP_LOAD_COEFF 5.000000E-001.
                str.FormatInvariantAppendLine("SET STEP_LOAD_REDUCTION_ALLOWANCE {0}", StepLoadReductionAllowance);
                str.FormatInvariantAppendLine("SET REDUCE_STEP_LOAD_COEFF {0:E}", ReduceStepLoadCoeff);
            }
            else
            {
                str.AppendLine();
                // An allowance of zero turns off step repetition explicitly, and the reduction
                // coefficient is not written.
                str.FormatInvariantAppendLine("SET STEP_LOAD_REDUCTION_ALLOWANCE {0}", 0);
            }

            str.AppendLine();
            // This line is always written last in each parameter block.
            str.AppendLine("Output Record Length 9000");

            // The returned text always ends with a line break after the record length line, so
            // blocks from several parameter sets can be joined directly.
            return str.ToString();
        }

        #endregion Methods
    }
}
