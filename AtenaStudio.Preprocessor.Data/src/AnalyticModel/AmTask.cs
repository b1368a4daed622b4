/*
 * Defines the abstract base for an analytic-model task: an ordered list of intervals, and for
 * dynamic analyses regressions, from which the task derives its step count, duration and end time.
 * Validation results are collected from the task's own rules and its intervals. The task also
 * builds the .inp file name and directory it is calculated under, and reads and writes itself to
 * project XML through protected serialize/deserialize pairs that subclasses can combine. Interval
 * changes should go through AddInterval, InsertInterval, RemoveInterval and RemoveAllIntervals,
 * because UpdateStepsAndTime must re-chain start steps and start times after each change. Template
 * generators and sub-generators run as scripts in the scripting engine, with
 * ActiveState.TemplatedObject pointing at this task.
 */
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Concrete task types supply Prototype and CreateClone. The copying constructor below does the
    /// shared part of a clone.
    /// </summary>
    [ClassDisplayString("Task")]
    public abstract class AmTask : AmObject, ISerializableObject, ICreateClone<AmTask>, ILinked
        , ITemplated<AmTask>, IHasTemplateGenerator<AmTask>, IHasTemplateSubGenerators<AmTask>
    {
        /// <summary>
        /// Backing fields shared with subclasses. The copying constructor copies each of them one
        /// by one, so a new field must be added there too or clones will lose it.
        /// </summary>
        protected double _startTime;
        protected bool _activateRestartAnalysis;
        protected int _storedStepForRestart;
        protected OldResultsDeletion _oldResultDeletion;
        //creep specific
        protected bool _activateCreepMaterials;
        protected int _numberOfIntervalsTemperature;
        protected int _numberOfIntervalsHumidity;

        /// <summary>
        /// Implementations are expected to call the copying constructor, which copies intervals,
        /// regressions, templates and settings.
        /// </summary>
        public abstract AmTask CreateClone(CloneTypes cloneType);

        //converter
        public static event EventHandler? IsSelectedChanged;
        //
        #region

        private ObservableCollection<AmInterval> _intervals = new ObservableCollection<AmInterval>();

        /// <summary>
        /// Only the copying constructor fills this list when the project analysis type is Dynamic.
        /// Deserialization and AddRegression fill it for any analysis type.
        /// </summary>
        private ObservableCollection<AmRegression> _regressions = new ObservableCollection<AmRegression>();
        #endregion

        /// <summary>
        /// Calculation settings start from the user's preferences. setupSubGenerators must run
        /// before setupGenerateParameters, because the test parameter takes its default name from
        /// the first sub-generator registered. Both read Prototype from this base constructor,
        /// before any subclass constructor body has run.
        /// </summary>
        public AmTask() : base(true)
        {
            CalculationSettings = new CalculationSettings(UserPreferences.Instance.CalculationSettings);
            SubGenerators = new Dictionary<string, TemplateGenerator<AmTask>>();

            IsModified = false;

            setupSubGenerators();
            setupGenerateParameters();
        }

        /// <summary>
        /// Copies scalar state, templates, intervals and, for dynamic projects, regressions from
        /// the source task. Each copied child is re-parented to the new task.
        /// </summary>
        public AmTask(AmTask task, CloneTypes cloneType) : base(task, cloneType)
        {
            _startTime = task._startTime;
            _activateRestartAnalysis = task._activateRestartAnalysis;
            _storedStepForRestart = task._storedStepForRestart;
            _oldResultDeletion = task._oldResultDeletion;
            _activateCreepMaterials = task._activateCreepMaterials;
            _numberOfIntervalsHumidity = task._numberOfIntervalsHumidity;
            _numberOfIntervalsTemperature = task._numberOfIntervalsTemperature;
            IsModified = task.IsModified;
            IsMine = task.IsMine;
            DefaultTimeUnit = task.DefaultTimeUnit;
            StartTimeUnit = task.StartTimeUnit;
            IsManualInpFileName = task.IsManualInpFileName;
            InpManualFileNameWithoutExtension = task.InpManualFileNameWithoutExtension;

            #region Clone Templates
            // A new CalculationSettings instance is built from the source's settings, so the clone
            // does not hold the source's instance. Each sub-generator and the generator are cloned
            // with this task as their owner.
            CalculationSettings = new CalculationSettings(task.CalculationSettings);
            SubGenerators = new Dictionary<string, TemplateGenerator<AmTask>>();
            foreach (var item in task.SubGenerators)
            {
                SubGenerators[item.Key] = item.Value.Clone(this);
            }

            if (task.Generator != null)
            {
                Generator = task.Generator.Clone(this);
            }
            #endregion

            // Cloned intervals are added to the backing list directly, not through AddInterval.
            // For that reason no property notifications fire and UpdateStepsAndTime is not run
            // here.
            foreach (var interval in task.Intervals)
            {
                var copiedInterval = interval.CreateClone(cloneType);
                copiedInterval.SetTask(this, null);
                _intervals.Add(copiedInterval);
            }

            // In a project whose analysis type is not Dynamic, the clone ends up with no
            // regressions, even if the source has some.
            if (PreProject.Instance.AnalysisType == AnalysisType.Dynamic)
                foreach (AmRegression regression in task.Regressions)
                {
                    AmRegression copiedRegression = regression.CreateClone(cloneType);
                    copiedRegression.SetTask(this, null);
                    _regressions.Add(copiedRegression);
                }

            // Link ids are refreshed only for these two clone types. Any other clone type leaves
            // them as the interval clones produced them.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                case CloneTypes.WithoutLinks:
                    UpdateLinkIds();
                    break;
            }
        }

        #region Validation & Display
        /// <summary>
        /// The event is static, so one subscriber hears selection changes from every task. The
        /// sender is the task whose selection changed, and the event args are null.
        /// </summary>
        public override bool IsSelected
        {
            get { return _isSelected; }
            protected set
            {
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// A task with no intervals is never valid. Every interval must be valid, inactive ones
        /// included, whereas Warnings and Errors only look at active intervals.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                bool result = base.IsValid && Intervals.Count > 0;
                if (result)
                {
                    result = Intervals.All(i => i.IsValid);
                }
                return result;
            }
        }

        /// <summary>
        /// Each read rebuilds the full warning list, including those of all active intervals. The
        /// same holds for HasTrueErrors with the error list.
        /// </summary>
        public override bool HasWarnings
        {
            get { return Warnings.Count() > 0; }
        }

        public override bool HasTrueErrors
        {
            get { return Errors.Count() > 0; }
        }

        /// <summary>
        /// Base warnings come first, followed by the warnings of the active intervals in collection
        /// order.
        /// </summary>
        public override IEnumerable<string> Warnings
        {
            get
            {
                List<string> warnings = new List<string>();
                warnings.AddRange(base.Warnings);
                warnings.AddRange(getIntervalWarningsOrErrors(ErrorType.Warning));
                return warnings;
            }
        }

        public override IEnumerable<string> Errors
        {
            get
            {
                List<string> errors = new List<string>();
                errors.AddRange(base.Errors);
                errors.AddRange(getIntervalWarningsOrErrors(ErrorType.Error));
                return errors;
            }
        }
        #endregion

        #region Intervals & Regressions
        /// <summary>
        /// This is the live collection. Adding to it directly skips the re-chaining and link-id
        /// refresh that AddInterval does. deserializeIntervals does this and then calls
        /// UpdateStepsAndTime itself.
        /// </summary>
        public ObservableCollection<AmInterval> Intervals
        {
            get { return _intervals; }
        }

        public IEnumerable<AmInterval> ActiveIntervals
        {
            get { return _intervals.Where(i => i.IsActive); }
        }

        public ObservableCollection<AmRegression> Regressions
        {
            get
            {
                return _regressions;
            }
        }

        public IEnumerable<AmRegression> ActiveRegressions
        {
            get
            {
                return _regressions.Where(i => i.IsActive);
            }
        }

        // Calculation Phase settings
        public int NumberOfIntervals
        {
            // Counts only active intervals, so it can be smaller than Intervals.Count.
            get { return ActiveIntervals.Count(); }
        }
        public int NumberOfSteps
        {
            // Sums steps over active intervals only. For example, active intervals of 10 and 5
            // steps with an inactive one of 20 steps give 15.
            get { return ActiveIntervals.Sum(i => i.NumberOfSteps); }
        }

        public double Duration
        {
            get { return ActiveIntervals.Sum(i => i.Duration); }
        }
        public double DurationInpUnits
        {
            get
            {
                // Duration is held in DefaultTimeUnit and is converted as a TIME quantity against
                // the project's base unit system.
                return UnitsConverter.Convert("TIME", DefaultTimeUnit, Duration, PreProject.Instance.UnitsBaseSystem);
            }
        }

        public double StartTime
        {
            get { return _startTime; }
            set
            {
                // EndTime depends on StartTime, so its change is raised here too, and the
                // interval chain is re-based on the new start time.
                if (SetProperty(ref _startTime, value))
                {
                    UpdateStepsAndTime();
                    RaisePropertyChanged("EndTime");
                }
            }
        }

        public double EndTime
        {
            get
            {
                // Derived on each read, e.g. StartTime 2 with active durations 3 and 5 gives 10.
                // Interval edits made through this class do not raise a change event for EndTime;
                // only the StartTime setter does.
                return StartTime + Duration;
            }
        }

        public bool ActivateRestartAnalysis
        {
            get { return _activateRestartAnalysis; }
            set { SetProperty(ref _activateRestartAnalysis, value); }
        }
        public int StoredStepForRestart
        {
            get { return _storedStepForRestart; }
            set { SetProperty(ref _storedStepForRestart, value); }
        }

        public OldResultsDeletion OldResultDeletion
        {
            get { return _oldResultDeletion; }
            set { SetProperty(ref _oldResultDeletion, value); }
        }

        //creep specific
        public bool ActivateCreepMaterials
        {
            get { return _activateCreepMaterials; }
            set { SetProperty(ref _activateCreepMaterials, value); }
        }
        public int NumberOfIntervalsTemperature
        {
            get { return _numberOfIntervalsTemperature; }
            set { SetProperty(ref _numberOfIntervalsTemperature, value); }
        }

        public int NumberOfIntervalsHumidity
        {
            get { return _numberOfIntervalsHumidity; }
            set { SetProperty(ref _numberOfIntervalsHumidity, value); }
        }
        /// <summary>
        /// Plain auto-properties with no change notification. Both are copied by the copying
        /// constructor, and StartTimeUnit is also written and read by the start-time serialization
        /// helpers.
        /// </summary>
        public string DefaultTimeUnit { get; set; }
        public string StartTimeUnit { get; set; }
        /// <summary>
        /// Same TIME conversion as DurationInpUnits, applied to the start and end times.
        /// </summary>
        public double StartTimeInpUnits => UnitsConverter.Convert("TIME", DefaultTimeUnit, StartTime, PreProject.Instance.UnitsBaseSystem);
        public double EndTimeInpUnits => UnitsConverter.Convert("TIME", DefaultTimeUnit, EndTime, PreProject.Instance.UnitsBaseSystem);

        //converter
        public bool HasHorizontalAxisStepUnit { get; set; }
        public bool ShowPointsInCourseFunction { get; set; }
        #endregion

        #region Models & Files
        /// <summary>
        /// Replaced only in the constructors. Deserialization fills the existing instance instead
        /// of swapping it.
        /// </summary>
        public CalculationSettings CalculationSettings { get; private set; }

        /// <summary>
        /// An unsaved task (Id 0 or less) uses the id the task collection would hand out next. For
        /// example, Id 0 with NextId 4 gives 4, so file names exist before the task is stored.
        /// </summary>
        public int InpPathId => Id > 0 ? Id : DataCenter.Instance.AmTasks.NextId;


        //modif file support
        //.inp file
        public string? InpManualFileName => InpManualFileNameWithoutExtension + ".inp";

        public string? InpManualFileNameWithoutExtension { get; set; } = null;

        public string? InpManualDirectoryName => InpManualFileNameWithoutExtension + "_AtenaCalculation";

        public bool IsManualInpFileName { get; set; } = false;

        public string InpAutoFileName => InpAutoFileNameWithoutExtension + ".inp";
        /// <summary>
        /// Combines the project name from ProjectSettings, the path id and the task Name. The auto
        /// directory name uses PreProject.Instance.Name instead of ProjectSettings.
        /// </summary>
        public string InpAutoFileNameWithoutExtension => ProjectSettings.Instance.ProjectName + "_" + InpPathId.ToString() + "_" + Name;

        public string InpAutoDirectoryName => PreProject.Instance.Name + "_" + InpPathId.ToString() + "_AtenaCalculation";


        //inp active 
        public string InpFileName => IsManualInpFileName ? InpManualFileName : InpAutoFileName;
        /// <summary>
        /// IsManualInpFileName switches the file name, the name without extension and the directory
        /// together, so the three always come from the same source.
        /// </summary>
        public string InpFileNameWithoutExtension => IsManualInpFileName ? InpManualFileNameWithoutExtension : InpAutoFileNameWithoutExtension;
        public string InpDirectoryName => IsManualInpFileName ? InpManualDirectoryName : InpAutoDirectoryName;

        /// <summary>
        /// Paths are joined with backslashes: project directory, then task directory, then file
        /// name. For example, with project path C:\P and manual name "run", the path is
        /// C:\P\run_AtenaCalculation\run.inp.
        /// </summary>
        public string InpFilePath => InpDirectoryPath + "\\" + InpFileName;
        public string InpFileZipPath => InpDirectoryPath + "\\" + InpFileNameWithoutExtension + ".zip";
        public string InpDirectoryPath => PreProject.Instance.ProjectDirectoryPath + "\\" + InpDirectoryName;
        #endregion

        //generators
        public string GenerateSubName => "TaskSubName";
        /// <summary>
        /// Cleared by RunGenerator and shown as the " - modif." suffix in GeneratorNameInTable. It
        /// is restored from the IsModified attribute only when deserializeGeneratorAndSubGenerators
        /// finds a usable generator.
        /// </summary>
        public bool IsModified { get; set; }
        public bool IsMine { get; set; }
        /// <summary>
        /// RunGenerator and ExecuteAllOnChangeFunctions dereference this without a null check, so
        /// both need a generator assigned first.
        /// </summary>
        public TemplateGenerator<AmTask>? Generator { get; set; }
        public string? GeneratorName
        {
            get
            {
                if (Generator == null) return string.Empty;
                return Generator.Name;
            }
        }
        /// <summary>
        /// For example, a generator named "Default" on a modified task shows as "Default - modif.".
        /// Without a generator, it shows an empty string.
        /// </summary>
        public string? GeneratorNameInTable
        {
            get
            {
                if (Generator == null) return string.Empty;
                return Generator.Name + (IsModified ? " - modif." : string.Empty);
            }
        }
        /// <summary>
        /// Keys come from TemplatesManager.GetGenOrSubGenKey(Prototype, name). The same key form is
        /// used when these entries are set up, serialized and deserialized.
        /// </summary>
        public Dictionary<string, TemplateGenerator<AmTask>> SubGenerators { get; private set; }
        /// <summary>
        /// Only setupGenerateParameters assigns this, and only the parameterless constructor calls
        /// that method. The copying constructor shown here does not assign it, and serialization
        /// checks it for null.
        /// </summary>
        public GeneratorTemplateParameter<AmTask> GeneratorTestParameter { get; private set; }
        /// <summary>
        /// Yields exactly one parameter, the test parameter. This matches the single-entry tuple
        /// arrays used in the generator serialization code.
        /// </summary>
        public IEnumerable<GeneratorTemplateParameter<AmTask>> GeneratorParameters
        {
            get
            {
                yield return GeneratorTestParameter;
            }
        }

        #region Methods
        /// <summary>
        /// Maps property names to localized labels from the Analysis resources. These labels are
        /// added after the base labels, so they override any the base set for the same names.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
            _propertyLabels[nameof(StartTime)] = Analysis.StartTime;
            _propertyLabels[nameof(EndTime)] = Analysis.EndTime;
            _propertyLabels[nameof(NumberOfIntervalsTemperature)] = Analysis.NumberOfIntervalsTemperature;
            _propertyLabels[nameof(NumberOfIntervalsHumidity)] = Analysis.NumberOfIntervalsHumidity;
            _propertyLabels[nameof(StoredStepForRestart)] = Analysis.StoredStepForRestart;
            _propertyLabels[nameof(OldResultDeletion)] = Analysis.DeleteOldResultsAtAnalysisStart;
        }

        /// <summary>
        /// Rule order is: base rules, the common task rules, then the set for the project's
        /// analysis type. Static projects and any unlisted analysis type get only the common task
        /// rules.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();

            _rules.Append(AmTaskConstants.Rules);
            switch (PreProject.Instance.AnalysisType)
            {
                case AnalysisType.Static:
                    break;
                case AnalysisType.Dynamic:
                    _rules.Append(AmTaskConstants.RulesDynamic);
                    break;
                case AnalysisType.Transport:
                    _rules.Append(AmTaskConstants.RulesTransport);
                    break;
                case AnalysisType.Creep:
                    _rules.Append(AmTaskConstants.RulesCreep);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// ActiveState.ValidatedObject points at this task only while the base validation runs, and
        /// is cleared before the intervals validate. Each interval's ValidateAll is called before
        /// the &amp;&amp; with the running result, so every interval, inactive ones included, still
        /// validates after an earlier failure.
        /// </summary>
        public override bool ValidateAll()
        {
            ActiveState.ValidatedObject = this;
            bool result = base.ValidateAll();
            ActiveState.ValidatedObject = null;
            foreach (AmInterval interval in Intervals)
            {
                result = interval.ValidateAll() && result;
            }
            return result;
        }

        /// <summary>
        /// Only active intervals contribute. The errorType argument selects which of their lists is
        /// gathered, and anything other than Warning gathers errors.
        /// </summary>
        private IEnumerable<string> getIntervalWarningsOrErrors(ErrorType errorType)
        {
            List<string> errors = new List<string>();
            foreach (AmInterval interval in Intervals.Where(i => i.IsActive))
            {
                if (errorType == ErrorType.Warning)
                    errors.AddRange(interval.Warnings);
                else
                    errors.AddRange(interval.Errors);
            }
            return errors;
        }

        /// <summary>
        /// Applies the task defaults from AmTaskConstants through the SetDefaultValues extension.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmTaskConstants.DefaultValues);
        }

        /// <summary>
        /// crossLink decides whether the interval's back reference to this task is set as well.
        /// After the add, the interval chain is re-based, the collection and count properties are
        /// announced, and the link ids are refreshed.
        /// </summary>
        public void AddInterval(AmInterval interval, bool crossLink)
        {
            _intervals.Add(interval);
            if (crossLink)
                interval.SetTask(this);
            UpdateStepsAndTime();
            RaisePropertyChanged(() => Intervals);
            RaisePropertyChanged(() => ActiveIntervals);
            RaisePropertyChanged(() => NumberOfIntervals);
            RaisePropertyChanged(() => NumberOfSteps);
            UpdateLinkIds();
        }

        /// <summary>
        /// The index follows ObservableCollection.Insert, which throws ArgumentOutOfRangeException
        /// outside 0..Count. The follow-up work is the same as in AddInterval.
        /// </summary>
        public void InsertInterval(int index, AmInterval interval, bool crossLink)
        {
            _intervals.Insert(index, interval);
            if (crossLink)
                interval.SetTask(this);
            UpdateStepsAndTime();
            RaisePropertyChanged(() => Intervals);
            RaisePropertyChanged(() => ActiveIntervals);
            RaisePropertyChanged(() => NumberOfIntervals);
            RaisePropertyChanged(() => NumberOfSteps);
            UpdateLinkIds();
        }

        /// <summary>
        /// If the interval is not in the list, Remove leaves the list unchanged. The back reference
        /// is still cleared when crossLink is true, and the chain is still recomputed.
        /// </summary>
        public void RemoveInterval(AmInterval interval, bool crossLink)
        {
            _intervals.Remove(interval);
            if (crossLink)
                interval.SetTask(null);
            UpdateStepsAndTime();
            RaisePropertyChanged(() => Intervals);
            RaisePropertyChanged(() => ActiveIntervals);
            RaisePropertyChanged(() => NumberOfIntervals);
            RaisePropertyChanged(() => NumberOfSteps);
            UpdateLinkIds();
        }

        /// <summary>
        /// Back references are cleared before Clear, because afterwards the intervals can no longer
        /// be reached through the list.
        /// </summary>
        public void RemoveAllIntervals(bool crossLink)
        {
            if (crossLink)
            {
                foreach (AmInterval ai in _intervals)
                    ai.SetTask(null);
            }
            _intervals.Clear();
            UpdateStepsAndTime();
            RaisePropertyChanged(() => Intervals);
            RaisePropertyChanged(() => ActiveIntervals);
            RaisePropertyChanged(() => NumberOfIntervals);
            RaisePropertyChanged(() => NumberOfSteps);
            UpdateLinkIds();
        }

        /// <summary>
        /// First resets StartStep to 0 on every interval, inactive ones included. The first active
        /// interval then starts at step 0 at the task's StartTime. Each later active interval
        /// starts at the previous active interval's LastStep and EndTime, and copies its
        /// ActivateTimeDefinition. Inactive intervals are skipped in the chain, so with A active, B
        /// inactive and C active, C follows directly from A, while B keeps StartStep 0 and its old
        /// StartTime.
        /// </summary>
        public void UpdateStepsAndTime()
        {
            foreach (var i in Intervals)
                i.StartStep = 0;
            AmInterval? prevInterval = null;
            foreach (var i in ActiveIntervals)
            {
                if (prevInterval == null)
                {
                    i.StartStep = 0;
                    i.StartTime = StartTime;
                }
                else
                {
                    i.StartStep = prevInterval.LastStep;
                    i.StartTime = prevInterval.EndTime;
                    i.ActivateTimeDefinition = prevInterval.ActivateTimeDefinition;
                }
                prevInterval = i;
            }
        }

        /// <summary>
        /// Unlike intervals, regressions have no chain, so adding, inserting or removing one only
        /// announces the two collection properties. Link ids are not refreshed.
        /// </summary>
        public void AddRegression(AmRegression regression, bool crossLink)
        {
            _regressions.Add(regression);
            if (crossLink)
                regression.SetTask(this);
            RaisePropertyChanged(() => Regressions);
            RaisePropertyChanged(() => ActiveRegressions);
        }

        public void InsertRegression(int index, AmRegression regression, bool crossLink)
        {
            _regressions.Insert(index, regression);
            if (crossLink)
                regression.SetTask(this);
            RaisePropertyChanged(() => Regressions);
            RaisePropertyChanged(() => ActiveRegressions);
        }

        public void RemoveRegression(AmRegression regression, bool crossLink)
        {
            _regressions.Remove(regression);
            if (crossLink)
                regression.SetTask(null);
            RaisePropertyChanged(() => Regressions);
            RaisePropertyChanged(() => ActiveRegressions);
        }

        /// <summary>
        /// Steps are numbered from 1 and counted over active intervals only. Numbers outside
        /// 1..NumberOfSteps give NaN.
        /// </summary>
        public double StepStartTimeInpUnits(int stepNumber)
        {
            if (stepNumber < 1 || stepNumber > NumberOfSteps)
                return double.NaN;

            if (stepNumber == 1)
                return StartTimeInpUnits;

            double intervalStartTime = StartTime;

            int intervalStartStep = 1;

            foreach (var interval in ActiveIntervals)
            {
                // The range is inclusive at both ends, so a boundary step is found in the earlier
                // interval. For example, with StartTime 0 and a first interval of 10 steps of 0.5,
                // step 11 falls in [1,11] and gives 0 + 0.5 × 10 = 5, the end of that interval.
                // Step 12 moves on with intervalStartTime 5 and intervalStartStep 11, and gives 5
                // plus one step of the next interval.
                int intervalEndStep = intervalStartStep + interval.NumberOfSteps;

                if (stepNumber >= intervalStartStep && stepNumber <= intervalEndStep)
                {
                    double stepStartTimeInCurrentUnits = intervalStartTime + interval.StepDuration * (stepNumber - intervalStartStep);
                    return UnitsConverter.Convert("TIME", DefaultTimeUnit, stepStartTimeInCurrentUnits, PreProject.Instance.UnitsBaseSystem);
                }

                // Moves on by the whole interval's Duration and step count, so the next interval's
                // times start from where this one ends.
                intervalStartTime += interval.Duration;
                intervalStartStep += interval.NumberOfSteps;
            }

            return double.NaN;
        }
        #endregion

        #region Name
        /// <summary>
        /// Writes the chosen name straight into the base's _name field and returns it. The task's
        /// own name is excluded from the taken names, so keeping its current name is allowed.
        /// </summary>
        public override string GetAutomaticName()
        {
            return _name = NamesHelper.GetSuitableName(Analysis.Task, DataCenter.Instance.AmTasks.Where((AmTask c) => c != this).Select((AmTask t) => t.Name));
        }
        #endregion

        #region Serialize
        /// <summary>
        /// Booleans are written with ToString ("True"/"False"). The manual file name attribute is
        /// left out when it is null, and DeserializeFrom then leaves the property unchanged.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            base.Serialize(writer);

            //converter
            writer.WriteAttributeString("ShowPointsInCourseFunction", ShowPointsInCourseFunction.ToString());
            writer.WriteAttributeString("HasHorizontalAxisStepUnit", HasHorizontalAxisStepUnit.ToString());
            writer.WriteAttributeString("IsManualInpFileName", IsManualInpFileName.ToString());
            if (InpManualFileNameWithoutExtension != null)
                writer.WriteAttributeString("InpManualFileNameWithoutExtension", InpManualFileNameWithoutExtension);
        }

        /// <summary>
        /// Writes the generator under a Generator element. For the test parameter, it writes the
        /// sub-generator the parameter names under a TestGenerator element. That sub-generator must
        /// exist in SubGenerators under the key built from this task's Prototype, or the dictionary
        /// indexer throws KeyNotFoundException.
        /// </summary>
        protected void serializeGeneratorAndSubGenerators(XmlWriter writer)
        {
            if (Generator != null)
            {
                writer.WriteStartElement("Generator");
                Generator.Serialize(writer);
                writer.WriteEndElement();
            }

            if (GeneratorTestParameter != null)
            {
                // Each tuple pairs a template parameter with the XML element name it is stored
                // under. The deserializer uses the same pairs.
                foreach (var templateData in new[] { new Tuple<GeneratorTemplateParameter<AmTask>, string>(GeneratorTestParameter, "TestGenerator") })
                {
                    if (!string.IsNullOrEmpty(templateData.Item1.GeneratorName))
                    {
                        writer.WriteStartElement(templateData.Item2);
                        string subGenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, templateData.Item1.GeneratorName!);
                        SubGenerators[subGenKey].Serialize(writer);
                        writer.WriteEndElement();
                    }
                }
            }

        }

        /// <summary>
        /// Nothing is restored, not even IsModified or the sub-generators, unless the element has a
        /// Prototype attribute and a named Generator child that TemplatesManager knows. The
        /// generator lookup uses the saved prototype, while the sub-generator keys use this task's
        /// current Prototype.
        /// </summary>
        protected void deserializeGeneratorAndSubGenerators(XElement element)
        {
            XAttribute prototypeAttr = element.Attribute("Prototype");
            XElement genElement = element.Element("Generator");
            if (prototypeAttr == null || genElement == null || genElement.Attribute("Name") == null) return;

            string genName = genElement.Attribute("Name").Value;
            var genTemplate = TemplatesManager.GetGeneratorTemplate<AmTask>(prototypeAttr.Value, genName);
            if (genTemplate == null) return;

            XAttribute isModifiedAttr = element.Attribute("IsModified");
            if (isModifiedAttr != null) IsModified = (bool)isModifiedAttr;

            if (genElement != null)
                Generator = TemplateGenerator<AmTask>.DeserializeFromProject(genElement, this);

            foreach (var templateData in new[] { new Tuple<GeneratorTemplateParameter<AmTask>, string>(GeneratorTestParameter, "TestGenerator") })
            {
                XElement sGenElement = element.Element(templateData.Item2);
                if (sGenElement != null)
                {
                    XAttribute nameAttr = sGenElement.Attribute("Name");
                    if (nameAttr != null)
                    {
                        string subGenName = nameAttr.Value;
                        string subGenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, subGenName);
                        // The parameter takes the saved name only when an entry exists under that
                        // key. If the sub-generator fails to deserialize, the default registered
                        // entry is kept under that key.
                        var subGen = TemplateGenerator<AmTask>.DeserializeFromProject(sGenElement, this);
                        if (subGen != null)
                            SubGenerators[subGenKey] = subGen;
                        if (SubGenerators.ContainsKey(subGenKey))
                            templateData.Item1.GeneratorName = subGenName;
                    }
                }
            }
        }

        /// <summary>
        /// StartTime is held in default units and is converted to StartTimeUnit for storage. It is
        /// written with the invariant culture so the decimal separator does not depend on the
        /// machine's locale.
        /// </summary>
        protected void serializeStartTime(XmlWriter writer)
        {
            writer.WriteAttributeString("StartTime", UnitsConverter.ConvertToUserUnits(StartTimeUnit, StartTime).ToInvariantString());
            writer.WriteAttributeString("StartTimeUnit", StartTimeUnit.ToString());
        }

        /// <summary>
        /// The unit is read first because converting the stored value back to default units depends
        /// on it. Assigning through the StartTime property rather than the field also re-chains any
        /// intervals that are already loaded.
        /// </summary>
        protected void deserializeStartTime(XElement element)
        {
            double value;
            var attr = element.Attribute("StartTimeUnit");
            if (attr != null)
                StartTimeUnit = attr.Value;

            attr = element.Attribute("StartTime");
            if (attr != null && ParserHelper.TryParse(attr.Value, out value))
                StartTime = UnitsConverter.ConvertToDefaultUnits(StartTimeUnit, value);
        }

        /// <summary>
        /// The settings object writes and reads its own XML. These two helpers only hand it the
        /// writer or the element.
        /// </summary>
        protected void serializeCalculationSettings(XmlWriter writer)
        {
            CalculationSettings.Serialize(writer);
        }

        protected void deserializeCalculationSettings(XElement element)
        {
            CalculationSettings.DeserializeFrom(element);
        }

        /// <summary>
        /// The enum is written by name and parsed back with ParserHelper.TryParse. A missing
        /// element, or an attribute that is missing or cannot be parsed, leaves the current value
        /// unchanged.
        /// </summary>
        protected void serializeRestartAnalysis(XmlWriter writer)
        {
            writer.WriteStartElement("RestartAnalysis");
            writer.WriteAttributeString("Activate", ActivateRestartAnalysis.ToString());
            writer.WriteAttributeString("StoredStepForRestart", StoredStepForRestart.ToString());
            writer.WriteAttributeString("OldResultDeletion", OldResultDeletion.ToString());
            writer.WriteEndElement();
        }

        protected void deserializeRestartAnalysis(XElement element)
        {
            XElement? restartElement = element.Element("RestartAnalysis");
            if (restartElement == null) return;

            XAttribute? attribute = restartElement.Attribute("Activate");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool value))
                ActivateRestartAnalysis = value;
            attribute = restartElement.Attribute("StoredStepForRestart");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int intValue))
                StoredStepForRestart = intValue;
            attribute = restartElement.Attribute("OldResultDeletion");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out OldResultsDeletion enumValue))
                OldResultDeletion = enumValue;
        }

        /// <summary>
        /// All intervals are written, inactive ones included, in collection order. On reading, that
        /// order becomes the chain order.
        /// </summary>
        protected void serializeIntervals(XmlWriter writer)
        {
            writer.WriteStartElement("Intervals");
            foreach (AmInterval item in Intervals)
            {
                item.Serialize(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Only child elements carrying AmInterval's serialize name are read, and entries that fail
        /// to deserialize are skipped. They are added directly to the collection, and the chain is
        /// recomputed once at the end. No property notifications or link-id refresh happen here.
        /// </summary>
        protected void deserializeIntervals(XElement element)
        {
            XElement? intervalsElement = element.Element("Intervals");
            if (intervalsElement != null)
            {
                foreach (XElement intervalElement in intervalsElement.Elements(AttributeHelper.GetSerializeName(typeof(AmInterval))))
                {
                    AmInterval? interval = AmInterval.DeserializeFromProject(intervalElement, this);
                    if (interval != null)
                        Intervals.Add(interval);
                }
                UpdateStepsAndTime();
            }
        }

        protected void serializeRegressions(XmlWriter writer)
        {
            writer.WriteStartElement("Regressions");
            foreach (AmRegression item in Regressions)
            {
                item.Serialize(writer);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Regressions are read whatever the analysis type, unlike the copying constructor, which
        /// copies them only for Dynamic projects.
        /// </summary>
        protected void deserializeRegressions(XElement element)
        {
            XElement? regressionsElement = element.Element("Regressions");
            if (regressionsElement != null)
            {
                foreach (XElement regressionElement in regressionsElement.Elements(AttributeHelper.GetSerializeName(typeof(AmRegression))))
                {
                    AmRegression? regression = AmRegression.DeserializeFromProject(regressionElement, this);
                    if (regression != null)
                        Regressions.Add(regression);
                }
            }
        }


        /// <summary>
        /// The Transport element is always written, but its creep attributes only for AmTaskCreep
        /// instances. The reader applies the same type check, so other task types ignore these
        /// attributes.
        /// </summary>
        protected void serializeTransportSection(XmlWriter writer)
        {
            writer.WriteStartElement("Transport");
            if (this is AmTaskCreep amTaskCreep)
            {

                writer.WriteAttributeString("ActivateCreepMaterials", ActivateCreepMaterials.ToString());
                writer.WriteAttributeString("NumberOfIntervalsTemperature", NumberOfIntervalsTemperature.ToString());
                writer.WriteAttributeString("NumberOfIntervalsHumidity", NumberOfIntervalsHumidity.ToString());
            }
            writer.WriteEndElement();
        }
        protected void deserializeTransportSection(XElement element)
        {
            XElement? transportElement = element.Element("Transport");
            if (transportElement == null) return;

            if (this is AmTaskCreep amTaskCreep)
            {
                XAttribute? attribute = transportElement.Attribute("ActivateCreepMaterials");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool value))
                    ActivateCreepMaterials = value;

                attribute = transportElement.Attribute("NumberOfIntervalsTemperature");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out int intValue))
                    NumberOfIntervalsTemperature = intValue;

                attribute = transportElement.Attribute("NumberOfIntervalsHumidity");
                if (attribute != null && ParserHelper.TryParse(attribute.Value, out intValue))
                    NumberOfIntervalsHumidity = intValue;
            }
        }

        #endregion

        #region Deserialize
        /// <summary>
        /// Reads only the attributes written by Serialize. The sections written by the protected
        /// helpers are read by their matching deserialize helpers, not here. Attributes that are
        /// missing or cannot be parsed keep their current values.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            //converter
            XAttribute? attribute = element.Attribute("ShowPointsInCourseFunction");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool value))
                ShowPointsInCourseFunction = value;

            attribute = element.Attribute("HasHorizontalAxisStepUnit");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool hasHorizAxis))
                HasHorizontalAxisStepUnit = hasHorizAxis;

            attribute = element.Attribute("IsManualInpFileName");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool isManualInpFileName))
                IsManualInpFileName = isManualInpFileName;

            attribute = element.Attribute("InpManualFileNameWithoutExtension");
            if (attribute != null)
                InpManualFileNameWithoutExtension = attribute.Value;
        }
        #endregion

        #region Link

        /// <summary>
        /// Links and link-id updates go to every interval, inactive ones included. Both methods are
        /// virtual, so subclasses can extend them to other children.
        /// </summary>
        public virtual void Link()
        {
            foreach (AmInterval interval in Intervals)
                interval.Link();
        }

        public virtual void UpdateLinkIds()
        {
            foreach (AmInterval interval in Intervals)
                interval.UpdateLinkIds();
        }
        #endregion

        #region Prototypes

        public abstract string Prototype { get; }

        /// <summary>
        /// ActiveState.TemplatedObject tells the script which task it acts on, so it must be set
        /// before Execute. The script's result is discarded, and IsModified is cleared after it
        /// runs.
        /// </summary>
        public void RunGenerator()
        {
            ActiveState.TemplatedObject = this;
            ScriptingEngine.Instance.Execute(Generator!.GenerateScript, false, out _);
            IsModified = false;
        }

        /// <summary>
        /// Marks the sub-generator as used, but does not touch IsModified.
        /// </summary>
        public void RunSubGenerator(TemplateGenerator<AmTask> subGenerator)
        {
            ActiveState.TemplatedObject = this;
            ScriptingEngine.Instance.Execute(subGenerator.GenerateScript!, false, out _);
            subGenerator.IsUsedSubgenerator = true;
        }

        /// <summary>
        /// Builds one script from several parts: the generator's OnChange script, then, for each
        /// sub-generator, its OnChange script followed by a call line for each non-function
        /// parameter's OnChangeFunction. For example, a parameter whose OnChangeFunction is
        /// "updateLoads" adds the line "updateLoads()". The combined script runs once and its
        /// result is returned. If nothing was collected, the script is not run and null is
        /// returned.
        /// </summary>
        public object? ExecuteAllOnChangeFunctions()
        {
            StringBuilder stb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(Generator!.OnChangeScript))
            {
                stb.AppendLine(Generator.OnChangeScript);
            }

            foreach (var gen in SubGenerators.Values)
            {
                if (!string.IsNullOrWhiteSpace(gen.OnChangeScript))
                {
                    stb.AppendLine(gen.OnChangeScript);
                }

                foreach (var function in gen.Parameters.Values
                    .Where(param => !(param is FunctionTemplateParameter<AmTask>) && !string.IsNullOrWhiteSpace(param.OnChangeFunction))
                    .Select(param => param.OnChangeFunction))
                {
                    stb.AppendLine(function + "()");
                }
            }

            var result = stb.ToString();

            if (!string.IsNullOrWhiteSpace(result))
            {
                ActiveState.TemplatedObject = this;
                ScriptingEngine.Instance.Execute(result, false, out object execPyResult);
                return execPyResult;
            }


            return null;
        }

        /// <summary>
        /// Clones every sub-generator template whose SubName equals GenerateSubName, with this task
        /// as its owner. A later template with the same key replaces an earlier one.
        /// </summary>
        private void setupSubGenerators()
        {
            foreach (var sgTemplate in TemplatesManager.AmTaskSubGeneratorTemplates.Values.Where(sg => sg.SubName == GenerateSubName))
            {
                string subGenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, sgTemplate.Name);
                SubGenerators[subGenKey] = sgTemplate.Clone(this);
            }
        }
        /// <summary>
        /// The test parameter defaults to the first sub-generator in the dictionary's enumeration.
        /// With no sub-generators, its GeneratorName is not set here, and serialization then skips
        /// the TestGenerator element.
        /// </summary>
        private void setupGenerateParameters()
        {
            GeneratorTestParameter = new GeneratorTemplateParameter<AmTask>("Test", "Test", this, null, GenerateSubName);
            var defTestGen = SubGenerators.Values.FirstOrDefault();
            if (defTestGen != null)
                GeneratorTestParameter.GeneratorName = defTestGen.Name;
        }
        #endregion
    }
}
