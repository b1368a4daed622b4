/*
 * Models one analysis interval of a task: its step count and time span, the step and interval load
 * multipliers, result saving, fatigue, eigenvalue and transport-import options, and three owned
 * lists of interval load cases, construction processes and construction definitions. A new
 * interval gets layered defaults chosen by analysis type, three generated default functions and a
 * locked spring load case. A copy is made through the copy constructor, and a saved interval is
 * rebuilt by DeserializeFromProject, which keeps links as ids that Link must later turn into
 * references; UpdateLinkIds writes the ids back from the references. Most setters raise change
 * notifications on the interval and its owning task, and several keep paired values consistent:
 * the step and interval multipliers, their activation flags, and the three transport-import flags.
 * GetIncrement turns the multiplier settings into the load factor applied to one interval load
 * case at one local step.
 */
using System.Linq;
using System.Xml;
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Attributes;
using System.Collections.ObjectModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
   /// <summary>
   /// SerializeName supplies the XML element name, which Serialize looks up at run time through
   /// AttributeHelper, so changing it changes the element that is written.
   /// </summary>
   [SerializeName("Interval"), ClassDisplayString("Interval")]
   public sealed class AmInterval : AmObject, ISerializableObject, ILinked, ITemplated<AmInterval>, ICreateClone<AmInterval>, IHasTemplateSubGenerators<AmInterval>
   {
      /// <summary>
      /// Ids of the linked parameters and functions, with 0 meaning no link. They are filled by
      /// DeserializeFrom, a WithLinkIds clone, SetParameters and UpdateLinkIds, and read only by
      /// Link, so they can differ from the current references until one of those runs.
      /// </summary>
      int _parametersLinkId, _functionForTimeLinkId, _functionForMultiplierLinkId, _functionForCyclesLinkId;
      /// <summary>
      /// Every child added by this class is parented to this interval, either through SetInterval
      /// in the copy constructor or by passing this to the child's constructor or
      /// DeserializeFromProject. Assigning a collection through its property setter replaces the
      /// whole instance.
      /// </summary>
      private ObservableCollection<AmIntervalLoadCase> _intervalLoadCases = new ObservableCollection<AmIntervalLoadCase>();
      private ObservableCollection<AmIntervalConstructionProcess> _constructionProcesses = new ObservableCollection<AmIntervalConstructionProcess>();
      private ObservableCollection<AmIntervalConstructionDefinition> _constructionDefinitions = new ObservableCollection<AmIntervalConstructionDefinition>();

      /// <summary>
      /// Owner of the interval. Setters use it to raise task-level notifications and skip that step
      /// when it is null; writing construction definitions reads its Intervals.
      /// </summary>
      private AmTask _task;
      private AmParameters _parameters;
      private bool _isActive;
      /// <summary>
      /// _startStep counts the steps before this interval. With 10 earlier steps and 5 here,
      /// FirstStep is 11 and LastStep is 15.
      /// </summary>
      int _startStep, _numberOfSteps;
      double _startTime, _duration, _integrationTime;
      bool _activateTimeDefinition, _timeDefinitionByFunction, _multiplierDefinitionByFunction;
      AmFunction _functionForTime, _functionForMultiplier, _functionForCycles;
      /// <summary>
      /// The setters keep IntervalMultiplier equal to StepMultiplier times NumberOfSteps, and keep
      /// the two activation flags opposite after a real change through either flag setter.
      /// </summary>
      bool _activateStepMultiplier;
      double _stepMultiplier;
      bool _activateIntervalMultiplier;
      double _intervalMultiplier;
      SavingMode _savingMode;
      int _nthStepToSave;
      FatigueInterval _fatigueInterval;
      int _numberOfFatigueCycles;
		double _fatigueCodLoadCoeff;
		int _numStepLoad, _numStepApply, _numStepUnload;
		FatigueMode _fatigueApply;
      bool _eigenvalue;
      int _numberOfEigenvalues;
      bool _constructionProcess;
      bool _constructionDefinition;
      double _maxEigenvalError;
      int _maxNumberSubspaceIterations;
      bool _sturmSequence;
      int _maxNumberJacobiIterations;
      int _numberProjectionVectors;
      double _shiftEigenvalues;
      bool _normalizeEigenvectors;
      bool _temperatureAndMoisture;
      bool _onlyTemperature;
      bool _onlyMoisture;

      #region Shared constructor

      /// <summary>
      /// Legacy constructor which is currently used by Deserialize. For some reason similar constructors in other Preprocessor entities
      /// are right in the DeserializeFrom method but here is not, so I kept it this way.
      /// </summary>
      AmInterval(AmTask task) : base(true)
      {
         // Leaves the fields at their language defaults and skips SetDefault, the default
         // functions and the spring load case. DeserializeFrom fills the fields, and Link either
         // finds the functions or creates defaults when they are absent.
         _task = task;

         // SubGenerators must exist before setupSubGenerators fills it, and
         // setupGenerateParameters reads its first entry, so these three steps keep this order.
         SubGenerators = new Dictionary<string, TemplateGenerator<AmInterval>>();
         setupSubGenerators();
         setupGenerateParameters();
      }

      /// <summary>
      /// Builds a fresh interval. _id is set before the name and the default functions because
      /// GetAutomaticName and the generated function names both use it. SetDefault runs before
      /// SetupFunctionForMultiplier, which copies TimeUnit onto the function's horizontal axis.
      /// </summary>
      public AmInterval(AmTask task, int intervalId)
         : base(false)
      {
         _task = task;
         _id = intervalId;
         _name = GetAutomaticName();
         // No parameters are linked until SetParameters or Link assigns them.
         _parameters = null;

         SubGenerators = new Dictionary<string, TemplateGenerator<AmInterval>>();
         SetDefault();
         setupSubGenerators();
         setupGenerateParameters();

         SetupFunctionForTime();
         SetupFunctionForMultiplier();
         SetupFunctionForCycles();

         // When the project has a spring load case, it becomes the first, locked entry of the
         // still-empty load case list.
         SetSpringLoadCase();
      }

      #endregion

      #region Copy constructor

      /// <summary>
      /// WithLinks and WithoutLinks share the source's parameters and functions. WithLinkIds
      /// keeps only their ids, leaving the references null until Link resolves them; any other
      /// clone type copies neither. Child items are cloned and re-parented to this interval.
      /// </summary>
      public AmInterval(AmInterval interval, CloneTypes cloneType)
         : base(interval, cloneType)
      {
         // Scalar settings are read through the source's public getters rather than its fields.
         _isActive = interval.IsActive;
         _startStep = interval.StartStep;
         _startTime = interval.StartTime; TimeUnit = interval.TimeUnit;
         _integrationTime = interval.IntegrationTime; IntegrationTimeUnit = interval.IntegrationTimeUnit; 

         _activateTimeDefinition = interval.ActivateTimeDefinition;
         _timeDefinitionByFunction = interval.TimeDefinitionByFunction;
         _duration = interval.Duration; DurationUnit = interval.DurationUnit;

         _multiplierDefinitionByFunction = interval.MultiplierDefinitionByFunction;
         _numberOfSteps = interval.NumberOfSteps;
         _activateStepMultiplier = interval.ActivateStepMultiplier; _stepMultiplier = interval.StepMultiplier;
         // IntervalMultiplier is read through its getter, so when the source has
         // MultiplierDefinitionByFunction set, the copy stores 1.0 and not the source's stored
         // value.
         _activateIntervalMultiplier = interval.ActivateIntervalMultiplier; _intervalMultiplier = interval.IntervalMultiplier;

         _savingMode = interval.SavingMode; _nthStepToSave = interval.NthStepToSave;

         _fatigueInterval = interval.FatigueInterval;
         _numberOfFatigueCycles = interval.NumberOfFatigueCycles;
		   _fatigueCodLoadCoeff = interval.FatigueCodLoadCoeff;

		   _numStepLoad = interval.NumStepLoad;
		   _numStepApply = interval.NumStepApply;
		   _numStepUnload = interval.NumStepUnload;

			_fatigueApply = interval.FatigueApply;

         _eigenvalue = interval.Eigenvalue;
         _numberOfEigenvalues = interval.NumberOfEigenvalues;
         _constructionProcess = interval.ConstructionProcess;
         _constructionDefinition = interval.ConstructionDefinition;
         _maxEigenvalError = interval.MaxEigenvalError;
         _maxNumberSubspaceIterations = interval.MaxNumberSubspaceIterations;
         _sturmSequence = interval.SturmSequence;
         _maxNumberJacobiIterations = interval.MaxNumberJacobiIterations;
         _numberProjectionVectors = interval.NumberProjectionVectors;
         _shiftEigenvalues = interval.ShiftEigenvalues;
         _normalizeEigenvectors = interval.NormalizeEigenvectors;

         _temperatureAndMoisture = interval.TemperatureAndMoisture;
         _onlyTemperature = interval.OnlyTemperature;
         _onlyMoisture = interval.OnlyMoisture;

         // The copy keeps the same owner reference; the constructor does not add it to that task's
         // intervals.
         _task = interval.Task;

         // Each child is cloned with the same clone type and re-pointed to this interval before it
         // is added, so no child object is shared with the source.
         foreach (AmIntervalLoadCase ilc in interval.IntervalLoadCases)
         {
            var clonedIlc = ilc.CreateClone(cloneType);
            clonedIlc.SetInterval(this);
            IntervalLoadCases.Add(clonedIlc);
         }

         foreach (AmIntervalConstructionProcess item in interval.ConstructionProcesses)
         {
            var clone = item.CreateClone(cloneType);
            clone.SetInterval(this);
            ConstructionProcesses.Add(clone);
         }

         foreach (AmIntervalConstructionDefinition item in interval.ConstructionDefinitions)
         {
            var clone = item.CreateClone(cloneType);
            clone.SetInterval(this);
            ConstructionDefinitions.Add(clone);
         }

         #region Clone templates

         // Sub-generators are cloned against this interval under the source's keys, instead of
         // being rebuilt from the template store as the other constructors do.
         SubGenerators = new Dictionary<string, TemplateGenerator<AmInterval>>();
         foreach (var sg in interval.SubGenerators)
         {
            SubGenerators[sg.Key] = sg.Value.Clone(this);
         }

         // The generator parameter is cloned under its own name and bound to this interval; the
         // as-cast yields null if Clone returns a different type.
         GenerateIntervalParameter = interval.GenerateIntervalParameter.Clone(interval.GenerateIntervalParameter.Name, this, null) as GeneratorTemplateParameter<AmInterval>;

         #endregion

         switch (cloneType)
         {
            case CloneTypes.WithLinks:
            case CloneTypes.WithoutLinks:
               _parameters = interval.Parameters;
               _functionForTime = interval.FunctionForTime;
               _functionForMultiplier = interval.FunctionForMultiplier;
               _functionForCycles = interval.FunctionForCycles;
               // Sets the link ids from the shared references, and through UpdateLinkIds also sets
               // the ids of the cloned children.
               UpdateLinkIds();
               break;
            case CloneTypes.WithLinkIds:
               _parametersLinkId = interval.Parameters != null ? interval.Parameters.Id : 0;
               _functionForTimeLinkId = interval.FunctionForTime != null ? interval.FunctionForTime.Id : 0;
               _functionForMultiplierLinkId = interval.FunctionForMultiplier != null ? interval.FunctionForMultiplier.Id : 0;
               _functionForCyclesLinkId = interval.FunctionForCycles != null ? interval.FunctionForCycles.Id : 0;
               break;
         }
      }

      #endregion
      #region Public properties

      /// <summary>
      /// False when there are no interval load cases. Otherwise every load case must pass
      /// ValidateAll, which runs as part of reading this property; All stops at the first failure.
      /// </summary>
      public override bool IsValid
      {
         get
         {
            if (base.IsValid && IntervalLoadCases.Count > 0)
            {
               return IntervalLoadCases.All(ilc => ilc.ValidateAll());
            }

            return false;
         }
      }

      public override string Name
      {
         get
         {
            return _name;
         }
         set
         {
            SetProperty(ref _name, value);
         }
      }

      public override bool HasWarnings
      {
         get
         {
            // Builds the full warning list on every read, so the cost grows with the number of
            // messages and active load cases.
            return Warnings.Count() > 0;
         }
      }

      public override bool HasTrueErrors
      {
         get
         {
            return Errors.Count() > 0;
         }
      }

      /// <summary>
      /// The interval's own messages come first, followed by those of active interval load cases
      /// only; inactive load cases never add anything.
      /// </summary>
      public override IEnumerable<string> Warnings
      {
         get
         {
            var warnings = new List<string>();
            warnings.AddRange(getIntervalWarningsOrErrors(ErrorType.Warning));
            warnings.AddRange(getIlcWarningsOrErrors(ErrorType.Warning));
            return warnings;
         }
      }

      public override IEnumerable<string> Errors
      {
         get
         {
            var errors = new List<string>();
            errors.AddRange(getIntervalWarningsOrErrors(ErrorType.Error));
            errors.AddRange(getIlcWarningsOrErrors(ErrorType.Error));
            return errors;
         }
      }

      public ObservableCollection<AmIntervalLoadCase> IntervalLoadCases
      {
         get { return _intervalLoadCases; }
         set { SetProperty(ref _intervalLoadCases, value); }
      }

      public ObservableCollection<AmIntervalConstructionProcess> ConstructionProcesses
      {
         get { return _constructionProcesses; }
         set { SetProperty(ref _constructionProcesses, value); }
      }

      public ObservableCollection<AmIntervalConstructionDefinition> ConstructionDefinitions
      {
         get { return _constructionDefinitions; }
         set { SetProperty(ref _constructionDefinitions, value); }
      }

      public AmTask Task
      {
         get { return _task; }
      }

      public string DefaultTimeUnit
      {
         // Looked up from the units converter on every read and never stored; all the InpUnits
         // properties convert with it.
         get { return Preprocessor.Common.UnitsConverter.GetDefaultUnitsFor("TIME"); }
      }

      public AmParameters Parameters
      {
         get { return _parameters; }
      }

      public bool IsActive
      {
         get { return _isActive; }
         set
         {
            // A real change raises notifications on the owning task under these interval property
            // names; an unchanged value or a null Task raises none.
            if (SetProperty(ref _isActive, value))
            {
               if (Task != null)
               {
                  Task.RaisePropertyChanged(() => NumberOfSteps);
                  Task.RaisePropertyChanged(() => DurationInpUnits);
                  Task.RaisePropertyChanged(() => StartTimeInpUnits);
                  Task.RaisePropertyChanged(() => EndTimeInpUnits);
               }
            }
         }
      }

      public int StartStep
      {
         get { return _startStep; }
         set
         {
            if (SetProperty(ref _startStep, value))
            {
               if (Task != null)
               {
                  Task.RaisePropertyChanged(() => DurationInpUnits);
                  Task.RaisePropertyChanged(() => StartTimeInpUnits);
                  Task.RaisePropertyChanged(() => EndTimeInpUnits);
               }
            }
         }
      }

      /// <summary>
      /// One-based global index of this interval's first step, so StartStep 0 gives 1.
      /// </summary>
      public int FirstStep
      {
         get { return (_startStep + 1); }
      }

      public int LastStep
      {
         get { return _startStep + _numberOfSteps; }
      }

      public int NumberOfSteps
      {
         get { return _numberOfSteps; }
         set
         {
            // Only a real change continues. With the step multiplier active, IntervalMultiplier is
            // recomputed: 0.1 per step over 20 steps gives 2.0. With the interval multiplier
            // active, StepMultiplier is recomputed instead: 1.0 over 4 steps gives 0.25. The
            // backing fields are set directly, so the multiplier setters do not run again.
            if (SetProperty(ref _numberOfSteps, value))
            {
               if (ActivateStepMultiplier)
               {
                  SetProperty(ref _intervalMultiplier, _stepMultiplier * value);
               }
               else if (ActivateIntervalMultiplier)
               {
                  SetProperty(ref _stepMultiplier, _intervalMultiplier / value);
               }

               // UpdateStepsAndTime runs on the task before StepDuration and the task-level
               // NumberOfSteps notifications are raised; a null Task skips both task calls.
               Task?.UpdateStepsAndTime();
               RaisePropertyChanged(() => StepDuration);
               Task?.RaisePropertyChanged(() => NumberOfSteps);
            }
         }
      }

      public double StartTime
      {
         get { return _startTime; }
         set
         {
            if (SetProperty(ref _startTime, value))
            {
               // EndTime and the task notifications are raised only when a Task is set, even
               // though EndTime depends on this value alone.
               if (Task != null)
               {
                  RaisePropertyChanged(() => EndTime);
                  Task.RaisePropertyChanged(() => DurationInpUnits);
                  Task.RaisePropertyChanged(() => StartTimeInpUnits);
                  Task.RaisePropertyChanged(() => EndTimeInpUnits);
               }
            }
         }
      }

      /// <summary>
      /// Derived and not stored: StartTime 2 and Duration 3 give 5, in the same stored units.
      /// </summary>
      public double EndTime
      {
         get { return _startTime + _duration; }
      }

      /// <summary>
      /// Unit name strings. TimeUnit is written with the time definition and becomes the horizontal
      /// unit of a newly generated multiplier function; DurationUnit and IntegrationTimeUnit are
      /// the units that Duration and IntegrationTime are converted into when written and converted
      /// from when read.
      /// </summary>
      public string TimeUnit { get; set; }


      public double Duration
      {
         get { return _duration; }
         set
         {
            if (SetProperty(ref _duration, value))
            {
               if (Task != null)
               {
                  RaisePropertyChanged(() => EndTime);
                  RaisePropertyChanged(() => StepDuration);
                  Task.RaisePropertyChanged(() => DurationInpUnits);
                  Task.RaisePropertyChanged(() => StartTimeInpUnits);
                  Task.RaisePropertyChanged(() => EndTimeInpUnits);
               }
            }
         }
      }

      public string DurationUnit { get; set; }

      public double DurationInpUnits
      {
         // Converts the stored Duration for the TIME quantity using DefaultTimeUnit and the
         // project's base unit system; the other InpUnits properties follow the same pattern.
         get { return Preprocessor.Common.UnitsConverter.Convert("TIME", DefaultTimeUnit, Duration, PreProject.Instance.UnitsBaseSystem); }
      }

      public double StepDuration
      {
         // Duration 10 over 4 steps gives 2.5. With NumberOfSteps 0, the double division gives
         // infinity, or NaN when Duration is also 0, instead of throwing.
         get { return Duration / NumberOfSteps; }
      }

      public double StepDurationInpUnits
      {
         get { return Preprocessor.Common.UnitsConverter.Convert("TIME", DefaultTimeUnit, StepDuration, PreProject.Instance.UnitsBaseSystem); }
      }

      public double IntegrationTime
      {
         get { return _integrationTime; }
         set { SetProperty(ref _integrationTime, value); }
      }

      public string IntegrationTimeUnit { get; set; }

      public double IntegrationTimeInpUnits
      {
         get
         {
            return Preprocessor.Common.UnitsConverter.Convert("TIME", DefaultTimeUnit, IntegrationTime,
                 PreProject.Instance.UnitsBaseSystem);
         }
      }

      public double EndTimeInpUnits
      {
         get { return Preprocessor.Common.UnitsConverter.Convert("TIME", DefaultTimeUnit, EndTime, PreProject.Instance.UnitsBaseSystem); }
      }

      public bool ActivateTimeDefinition
      {
         get { return _activateTimeDefinition; }
         set { SetProperty(ref _activateTimeDefinition, value); }
      }

      public bool TimeDefinitionByFunction
      {
         get { return _timeDefinitionByFunction; }
         set { SetProperty(ref _timeDefinitionByFunction, value); }
      }

      public bool MultiplierDefinitionByFunction
      {
         get { return _multiplierDefinitionByFunction; }
         set
         {
            // UpdateAllProperties runs on every interval load case after the assignment, even when
            // the value did not change.
            SetProperty(ref _multiplierDefinitionByFunction, value);
            foreach (var ilc in IntervalLoadCases)
            {
               ilc.UpdateAllProperties();
            }
         }
      }

      /// <summary>
      /// Plain references: assigning a function does not update its link id until UpdateLinkIds,
      /// SetParameters-like helpers or a clone run.
      /// </summary>
      public AmFunction FunctionForTime
      {
         get { return _functionForTime; }
         set
         {
            SetProperty(ref _functionForTime, value);
         }
      }

      public AmFunction FunctionForMultiplier
      {
         get { return _functionForMultiplier; }
         set
         {
            SetProperty(ref _functionForMultiplier, value);
         }
      }

      public AmFunction FunctionForCycles
      {
         get { return _functionForCycles; }
         set
         {
            SetProperty(ref _functionForCycles, value);
         }
      }

      public bool ActivateStepMultiplier
      {
         get { return _activateStepMultiplier; }
         set
         {
            // A real change writes the opposite value straight into the other flag's backing
            // field. For example, setting ActivateStepMultiplier to false turns the interval
            // multiplier on. Setting the same value again does nothing.
            if (SetProperty(ref _activateStepMultiplier, value))
            {
               SetProperty(ref _activateIntervalMultiplier, !value);
            }
         }
      }

      public double StepMultiplier
      {
         get { return _stepMultiplier; }
         set
         {
            // Always recomputes IntervalMultiplier, whichever flag is active: 0.5 per step over 4
            // steps gives 2.0.
            SetProperty(ref _stepMultiplier, value);
            SetProperty(ref _intervalMultiplier, value * _numberOfSteps);
         }
      }

      public bool ActivateIntervalMultiplier
      {
         get { return _activateIntervalMultiplier; }
         set
         {
            if (SetProperty(ref _activateIntervalMultiplier, value))
            {
               SetProperty(ref _activateStepMultiplier, !value);
            }
         }
      }

      public double IntervalMultiplier
      {
         get
         { 
            // Reads as 1.0 while MultiplierDefinitionByFunction is set, without changing the
            // stored value. Serialization, cloning and GetIncrement all read through this getter.
            return MultiplierDefinitionByFunction ? 1.0 : _intervalMultiplier; 
         }
         set
         {
            SetProperty(ref _intervalMultiplier, value);
            // StepMultiplier follows as the value divided by NumberOfSteps: 2.0 over 4 steps gives
            // 0.5.
            SetProperty(ref _stepMultiplier, value / _numberOfSteps);
         }
      }

      public SavingMode SavingMode
      {
         get { return _savingMode; }
         set { SetProperty(ref _savingMode, value); }
      }

      public int NthStepToSave
      {
         get { return _nthStepToSave; }
         set { SetProperty(ref _nthStepToSave, value); }
      }

      public FatigueInterval FatigueInterval
      {
         get { return _fatigueInterval; }
         set { SetProperty(ref _fatigueInterval, value); }
      }

      public int NumberOfFatigueCycles
      {
         get { return _numberOfFatigueCycles; }
         set { SetProperty(ref _numberOfFatigueCycles, value); }
      }

      public double FatigueCodLoadCoeff
      {
         get { return _fatigueCodLoadCoeff; }
         set { SetProperty(ref _fatigueCodLoadCoeff, value); }
      }

		public int NumStepLoad
		{
			get { return _numStepLoad; }
			set { SetProperty(ref _numStepLoad, value); }
		}

		public int NumStepApply
		{
			get { return _numStepApply; }
			set { SetProperty(ref _numStepApply, value); }
		}

		public int NumStepUnload
		{
			get { return _numStepUnload; }
			set { SetProperty(ref _numStepUnload, value); }
		}

		public FatigueMode FatigueApply
		{
			get { return _fatigueApply; }
			set { SetProperty(ref _fatigueApply, value); }
		}

		public bool Eigenvalue
      {
         get { return _eigenvalue; }
         set { SetProperty(ref _eigenvalue, value); }
      }

      public int NumberOfEigenvalues
      {
         get { return _numberOfEigenvalues; }
         set { SetProperty(ref _numberOfEigenvalues, value); }
      }

      public bool ConstructionProcess
      {
         get { return _constructionProcess; }
         set { SetProperty(ref _constructionProcess, value); }
      }

      public bool ConstructionDefinition
      {
         get { return _constructionDefinition; }
         set { SetProperty(ref _constructionDefinition, value); }
      }

      public double MaxEigenvalError
      {
         get { return _maxEigenvalError; }
         set { SetProperty(ref _maxEigenvalError, value); }
      }

      public int MaxNumberSubspaceIterations
      {
         get { return _maxNumberSubspaceIterations; }
         set { SetProperty(ref _maxNumberSubspaceIterations, value); }
      }

      public bool SturmSequence
      {
         get { return _sturmSequence; }
         set { SetProperty(ref _sturmSequence, value); }
      }

      public int MaxNumberJacobiIterations
      {
         get { return _maxNumberJacobiIterations; }
         set { SetProperty(ref _maxNumberJacobiIterations, value); }
      }

      public int NumberProjectionVectors
      {
         get { return _numberProjectionVectors; }
         set { SetProperty(ref _numberProjectionVectors, value); }
      }

      public double ShiftEigenvalues
      {
         get { return _shiftEigenvalues; }
         set { SetProperty(ref _shiftEigenvalues, value); }
      }

      public bool NormalizeEigenvectors
      {
         get { return _normalizeEigenvectors; }
         set { SetProperty(ref _normalizeEigenvectors, value); }
      }

      public bool TemperatureAndMoisture
      {
         get { return _temperatureAndMoisture; }
         set
         {
            // The three transport-import flags exclude each other only when set true: turning one
            // on clears the other two through their setters, and those false assignments stop
            // there because only a true value clears anything. Turning one off leaves the others
            // alone, so all three can be false.
            if (SetProperty(ref _temperatureAndMoisture, value))
            {
               if (value)
                  OnlyTemperature = OnlyMoisture = false;
            }
         }
      }

      public bool OnlyTemperature
      {
         get { return _onlyTemperature; }
         set
         {
            if (SetProperty(ref _onlyTemperature, value))
            {
               if (value)
                  OnlyMoisture = TemperatureAndMoisture = false;
            }
         }
      }

      public bool OnlyMoisture
      {
         get { return _onlyMoisture; }
         set
         {
            if (SetProperty(ref _onlyMoisture, value))
            {
               if (value)
                  OnlyTemperature = TemperatureAndMoisture = false;
            }
         }
      }

      #endregion

      #region Templating related values

      /// <summary>
      /// Keyed by TemplatesManager.GetGenOrSubGenKey of Prototype and the generator name, the same
      /// key that Serialize and DeserializeFrom use.
      /// </summary>
      public Dictionary<string, TemplateGenerator<AmInterval>> SubGenerators { get; private set; }

      public string GenerateIntervalSubName
      {
         get
         {
            // Only templates with this SubName are copied into SubGenerators, and the same
            // sub-name is handed to the generator parameter.
            return "FatigueSubsteps"; //Note: the subname could be select from a combobox in the future versions
         }
      }

      public GeneratorTemplateParameter<AmInterval> GenerateIntervalParameter { get; private set; }

      /// <summary>
      /// Yields exactly one parameter.
      /// </summary>
      public IEnumerable<GeneratorTemplateParameter<AmInterval>> GeneratorParameters
      {
         get
         {
            yield return GenerateIntervalParameter;
         }
      }

      /// <summary>
      /// Prefix part of every sub-generator key built from this interval.
      /// </summary>
      public string Prototype { get { return "IntervalFatigue"; } }

      private void setupSubGenerators()
      {
         // Clones each matching template from the store, bound to this interval; a later template
         // that maps to the same key replaces an earlier one.
         foreach (var sg in TemplatesManager.AmIntervalSubGeneratorTemplates.Values.Where(sg => sg.SubName == GenerateIntervalSubName))
         {
            string genOrSubgenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, sg.Name);
            SubGenerators[genOrSubgenKey] = sg.Clone(this);
         }
      }

      private void setupGenerateParameters()
      {
         GenerateIntervalParameter = new GeneratorTemplateParameter<AmInterval>("Interval", "Interval", this, null, GenerateIntervalSubName);
         // The parameter's generator name defaults to the name of the first sub-generator in the
         // dictionary's enumeration order. When there is none, the name is left as the parameter's
         // constructor sets it.
         var sg = SubGenerators.Values.FirstOrDefault();
         if (sg != null)
            GenerateIntervalParameter.GeneratorName = sg.Name;
      }

      #endregion

      public double StartTimeInpUnits
      {
         get { return Preprocessor.Common.UnitsConverter.Convert("TIME", DefaultTimeUnit, StartTime, PreProject.Instance.UnitsBaseSystem); }
      }

      public bool IsModified { get; set; }

      public bool IsMine
      {
         // Always false for intervals.
         get { return false; }
      }

      private void SetupFunctionForTime()
      {
         // Builds a new function named Function_for_Time_ plus Id, made unique against the names
         // already in DataCenter, and assigns it through the setter. It is incremental, with local
         // step indices 0 to 4 on a monotone horizontal axis and the listed time values on the
         // first vertical series. Nothing here adds it to DataCenter.
         var name = NamesHelper.GetSuitableName(string.Format("Function_for_Time_{0}", Id), DataCenter.Instance.AmFunctions.Select(c => c.Name));
         FunctionForTime = new AmFunction(name);
         FunctionForTime.FunctionType = AmFunctionType.Incremental;
         FunctionForTime.CanChangeFunctionType = true;
         FunctionForTime.HorizontalSeries.Name = "Local step index";
         FunctionForTime.HorizontalSeries.MustBeMonotone = true;
         FunctionForTime.HorizontalSeries.IsMonotone = true;

         FunctionForTime.HorizontalSeries.Values.Clear();
         FunctionForTime.HorizontalSeries.Values.Add(0);
         FunctionForTime.HorizontalSeries.Values.Add(1);
         FunctionForTime.HorizontalSeries.Values.Add(2);
         FunctionForTime.HorizontalSeries.Values.Add(3);
         FunctionForTime.HorizontalSeries.Values.Add(4);

         FunctionForTime.VerticalSeries[0].Name = "Time";

         FunctionForTime.VerticalSeries[0].Values.Clear();
         FunctionForTime.VerticalSeries[0].Values.Add(0);
         FunctionForTime.VerticalSeries[0].Values.Add(0.5);
         FunctionForTime.VerticalSeries[0].Values.Add(0.5);
         FunctionForTime.VerticalSeries[0].Values.Add(0.6);
         FunctionForTime.VerticalSeries[0].Values.Add(0.6);
      }

      private void SetupFunctionForMultiplier()
      {
         // The listed points are sin(x*2*pi) sampled at x = 0, 0.2, ..., 1 (x = 0.2 gives
         // 0.9510565). Because IsDefinedByListOfCoords is false, the equation with six samples
         // from 0 to 1 is what defines the function. Its type is total, and its horizontal axis is
         // TIME in TimeUnit.
         var name = NamesHelper.GetSuitableName(string.Format("Function_for_Multiplier_{0}", Id), DataCenter.Instance.AmFunctions.Select(c => c.Name));
         FunctionForMultiplier = new AmFunction(name);
         FunctionForMultiplier.FunctionType = AmFunctionType.Total;
         FunctionForMultiplier.CanChangeFunctionType = true;
         FunctionForMultiplier.HorizontalSeries.Name = "Time";
         FunctionForMultiplier.HorizontalSeries.Quantity = "TIME";
         FunctionForMultiplier.HorizontalSeries.Unit = TimeUnit;
         FunctionForMultiplier.HorizontalSeries.MustBeMonotone = true;
         FunctionForMultiplier.HorizontalSeries.IsMonotone = true;

         FunctionForMultiplier.HorizontalSeries.Values.Clear();
         FunctionForMultiplier.HorizontalSeries.Values.Add(0);
         FunctionForMultiplier.HorizontalSeries.Values.Add(0.2);
         FunctionForMultiplier.HorizontalSeries.Values.Add(0.4);
         FunctionForMultiplier.HorizontalSeries.Values.Add(0.6);
         FunctionForMultiplier.HorizontalSeries.Values.Add(0.8);
         FunctionForMultiplier.HorizontalSeries.Values.Add(1);

         FunctionForMultiplier.VerticalSeries[0].Name = "Step multiplier";

         FunctionForMultiplier.VerticalSeries[0].Values.Clear();
         FunctionForMultiplier.VerticalSeries[0].Values.Add(0);
         FunctionForMultiplier.VerticalSeries[0].Values.Add(0.9510565);
         FunctionForMultiplier.VerticalSeries[0].Values.Add(0.5877853);
         FunctionForMultiplier.VerticalSeries[0].Values.Add(-0.5877853);
         FunctionForMultiplier.VerticalSeries[0].Values.Add(-0.9510565);
         FunctionForMultiplier.VerticalSeries[0].Values.Add(0);

         // the equation settings
         FunctionForMultiplier.IsDefinedByListOfCoords = false;
         FunctionForMultiplier.Equation = "sin(x*2*pi)";
         FunctionForMultiplier.EquationSamplesCount = 6;
         FunctionForMultiplier.EquationFrom = "0";
         FunctionForMultiplier.EquationTo = "1";
      }

      private void SetupFunctionForCycles()
      {
         // The horizontal axis is disabled and not required to be monotone. The function holds two
         // entries, 1 and 2, each with 1000 on the vertical series, and CanBeEmpty is false.
         var name = NamesHelper.GetSuitableName(string.Format("Function_for_Cycles_{0}", Id), DataCenter.Instance.AmFunctions.Select(c => c.Name));
         FunctionForCycles = new AmFunction(name);
         FunctionForCycles.FunctionType = AmFunctionType.Incremental;
         FunctionForCycles.CanChangeFunctionType = true;
         FunctionForCycles.HorizontalAxisEnabled = false;
         FunctionForCycles.CanBeEmpty = false;
         FunctionForCycles.HorizontalSeries.Name = null;
         FunctionForCycles.HorizontalSeries.MustBeMonotone = false;

         FunctionForCycles.HorizontalSeries.Values.Clear();
         FunctionForCycles.HorizontalSeries.Values.Add(1.0);
         FunctionForCycles.HorizontalSeries.Values.Add(2.0);

         FunctionForCycles.VerticalSeries[0].Name = "Number of cycles";

         FunctionForCycles.VerticalSeries[0].Values.Clear();
         FunctionForCycles.VerticalSeries[0].Values.Add(1000);
         FunctionForCycles.VerticalSeries[0].Values.Add(1000);
      }

      #region Private methods

      protected override void SetLabels()
      {
         // These labels are what GetLabel returns when messages are built. A property without a
         // label here may still get one from the base; otherwise the raw property name appears in
         // the message.
         base.SetLabels();
         _propertyLabels["Duration"] = Localization.Analysis.Duration;
         _propertyLabels["StepDuration"] = Localization.Analysis.StepDuration;
         _propertyLabels["IntegrationTime"] = Localization.Analysis.IntegrationTime;
         _propertyLabels["NumberOfSteps"] = Localization.Analysis.NumberOfSteps;
         _propertyLabels["ActivateStepMultiplier"] = Localization.Analysis.StepMultiplier;
         _propertyLabels["ActivateIntervalMultiplier"] = Localization.Analysis.IntervalMultiplier;
         _propertyLabels["NthStepToSave"] = Localization.Analysis.NthStepToSave;
         _propertyLabels["NumberOfFatigueCycles"] = Localization.Analysis.NumberOfFatigueCycles;
         _propertyLabels["FatigueCodLoadCoeff"] = Localization.Analysis.FatigueCodLoadCoeff;
         _propertyLabels["NumStepLoad"] = Localization.Analysis.NumStepLoad;
         _propertyLabels["NumStepUnload"] = Localization.Analysis.NumStepUnload;
         _propertyLabels["NumStepApply"] = Localization.Analysis.NumStepApply;
         _propertyLabels["FatigueApply"] = Localization.Analysis.FatigueApply;
         _propertyLabels["NumberOfEigenvalues"] = Localization.Analysis.NumberOfEigenvalues;
         _propertyLabels["MaxEigenvalError"] = Localization.Analysis.MaxEigenvalError;
         _propertyLabels["MaxNumberSubspaceIterations"] = Localization.Analysis.MaxNumberSubspaceIterations;
         _propertyLabels["MaxNumberJacobiIterations"] = Localization.Analysis.MaxNumberJacobiIterations;
         _propertyLabels["NumberProjectionVectors"] = Localization.Analysis.NumberProjectionVectors;
         _propertyLabels["ShiftEigenvalues"] = Localization.Analysis.ShiftEigenvalues;
      }

      protected override void SetRules()
      {
         // Rules are rebuilt on every call, and the dynamic set is appended only when the
         // project's analysis type is Dynamic at that moment.
         _rules = new RulesCollection();
         _rules.Append(AmIntervalConstants.Rules);
         if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Dynamic)
         {
            _rules.Append(AmIntervalConstants.RulesDynamic);
         }
      }

      public override bool ValidateAll()
      {
         // ActiveState.ValidatedObject points at this interval only while the base validation
         // runs.
         ActiveState.ValidatedObject = this;
         bool ret = base.ValidateAll();
         ActiveState.ValidatedObject = null;

         foreach (AmIntervalLoadCase item in IntervalLoadCases)
         {
            // The child call sits on the left of a non-short-circuit &, so every load case,
            // construction process and construction definition is validated even after an earlier
            // failure. A ret of true and a failing child give false.
            ret = item.ValidateAll() & ret;
         }

         foreach (AmIntervalConstructionProcess item in ConstructionProcesses)
         {
            ret = item.ValidateAll() & ret;
         }

         foreach (AmIntervalConstructionDefinition item in ConstructionDefinitions)
         {
            ret = item.ValidateAll() & ret;
         }

         return ret;
      }

      #endregion

      #region Validation - notify interface members (IDataErrorInfo)

      private IEnumerable<string> getIntervalWarningsOrErrors(ErrorType errorType)
      {
         var messages = new List<string>();

         // _propertyErrors maps a property name to its registered messages. Each message that
         // matches the requested type under Validator becomes "interval name - label: content",
         // using the localized label when GetLabel finds one and the raw property key otherwise.
         foreach (var item in _propertyErrors)
         {
            // must go through all registered messages
            foreach (var message in item.Value)
            {
               if ((errorType == ErrorType.Warning && Validator.IsWarningMessage(message)) ||
                   (errorType == ErrorType.Error && Validator.IsErrorMessage(message)))
               {
                  string content = Validator.GetErrorContent(message);
                  string localizedPropertyName = GetLabel(item.Key);
                  string fullMessage;
                  if (localizedPropertyName != null)
                  {
                     // there's a localized name - use it
                     fullMessage = string.Format("{0} - {1}: {2}", Name, localizedPropertyName, content);
                  }
                  else
                  {
                     // can't find a localized name for this property - use skeleton name
                     fullMessage = string.Format("{0} - {1}: {2}", Name, item.Key, content);
                  }

                  messages.Add(fullMessage);
               }
            }
         }

         return messages;
      }

      private IEnumerable<string> getIlcWarningsOrErrors(ErrorType errorType)
      {
         var messages = new List<string>();
         // Inactive load cases are skipped; each active one contributes its own full list of the
         // requested type.
         foreach (var ilc in IntervalLoadCases.Where(ilc => ilc.IsActive))
         {
            if (errorType == ErrorType.Warning)
            {
               messages.AddRange(ilc.Warnings);
            }
            else
            {
               messages.AddRange(ilc.Errors);
            }
         }

         return messages;
      }

      #endregion


      public override string GetAutomaticName()
      {
         // Derived only from _id, so _id must be set before this is called.
         return AmIntervalConstants.GetUniqueName(_id);
      }


      public void SetSpringLoadCase()
      {
         // Uses the first load case in DataCenter whose type is spring, appends it locked, and
         // adds nothing when there is none. Each call adds another entry without checking for one
         // already present.
         var loadCase = DataCenter.Instance.AmLoadCases.FirstOrDefault(s => s.LoadType == LoadType.Spring);
         if (loadCase != null)
         {
            var ilc = new AmIntervalLoadCase(this, loadCase);
            ilc.IsLocked = true;
            IntervalLoadCases.Add(ilc);
         }
      }

      public void SetTransportLoadCase()
      {
         // Works like SetSpringLoadCase for the transport load type, but inserts at index 0 so the
         // entry precedes all existing ones.
         var loadCase = DataCenter.Instance.AmLoadCases.FirstOrDefault(s => s.LoadType == LoadType.Transport);
         if (loadCase != null)
         {
            var ilc = new AmIntervalLoadCase(this, loadCase);
            ilc.IsLocked = true;
            IntervalLoadCases.Insert(0, ilc);
         }
      }

      protected override void SetDefault()
      {

         // Defaults are applied in layers: the common set first, then either the creep set, or the
         // DST set followed by one set for static, dynamic or transport analysis. Any other
         // analysis type stops after the DST set.
         this.SetDefaultValues(AmIntervalConstants.DefaultValues);
         if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Creep)
            this.SetDefaultValues(AmIntervalConstants.DefaultValuesCreep);
         else
         {
            this.SetDefaultValues(AmIntervalConstants.DefaultValuesDST);
            if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Static)
               this.SetDefaultValues(AmIntervalConstants.DefaultValuesStatic);
            else if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Dynamic)
               this.SetDefaultValues(AmIntervalConstants.DefaultValuesDynamic);
            else if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Transport)
               this.SetDefaultValues(AmIntervalConstants.DefaultValuesTransport);
         }
      }

      public void SetParameters(AmParameters parameters)
      {
         // Sets the reference and its link id together, with 0 for null, so Link and later saving
         // see the same parameters.
         _parameters = parameters;
         RaisePropertyChanged(() => Parameters);
         _parametersLinkId = Parameters != null ? Parameters.Id : 0;
      }
      public void SetTask(AmTask task, CommandStamp stamp = null)
      {
         // Replaces the owner reference and raises the Task notification; the interval is not
         // added to or removed from any task's list here.
         _task = task;
         RaisePropertyChanged(() => Task);
      }

      public double StepStartTimeInpUnits(int stepNumber, bool global = false)
      {
         // With global set, the step number goes to the task instead, and NaN is returned when
         // there is no task. Otherwise local step numbers run from 1 to NumberOfSteps, and any
         // other number gives NaN.
         if (global)
         {
            if (Task == null)
               return double.NaN;
            return Task.StepStartTimeInpUnits(stepNumber);
         }
         if (stepNumber < 1 || stepNumber > NumberOfSteps)
            return double.NaN;
         // StartTime 2, Duration 10 and 4 steps: step 3 starts at 2 + 2.5 * 2 = 7 before
         // conversion.
         double time = StartTime + StepDuration * (stepNumber - 1);
         return Preprocessor.Common.UnitsConverter.Convert("TIME", DefaultTimeUnit, time, PreProject.Instance.UnitsBaseSystem);
      }

      public double GetIncrement(AmIntervalLoadCase ilc, int localStep)
      {
         // The function path runs only when the load case is not total and the multiplier is
         // defined by function; otherwise the interval multiplier is split evenly over the steps.
         // Either result is finally multiplied by the interval load case's and the load case's own
         // multipliers.
         double increment = 0.0;
         if (!ilc.LoadCase.IsTotal && MultiplierDefinitionByFunction)
         {
            // Local time at the end of the step, measured from the interval start and not from
            // StartTime: StepDuration 0.2 and step 2 give 0.4.
            double timeTo = StepDuration * localStep;
            // Walks the points in order and stops at the first one that equals timeTo within 1e-12
            // or starts a segment strictly containing it. If neither happens, the increment stays
            // 0. Past the last point, x1 and y1 default to 0 through ElementAtOrDefault.
            for (int i = 0; i < FunctionForMultiplier.HorizontalSeries.Values.Count; i++)
            {
               double x0 = FunctionForMultiplier.HorizontalSeries.Values[i];
               double y0 = FunctionForMultiplier.VerticalSeries[0].Values[i];
               double x1 = FunctionForMultiplier.HorizontalSeries.Values.ElementAtOrDefault(i + 1);
               double y1 = FunctionForMultiplier.VerticalSeries[0].Values.ElementAtOrDefault(i + 1);
               if (Math.Abs(x0 - timeTo) < 1e-12)
               {
                  // For an incremental function after the first step, the result is the value at
                  // timeTo minus the value at the previous step's end, read from the segment that
                  // starts at the last point strictly before that time. With the default points
                  // taken as incremental, Duration 1 and 5 steps, step 2 gives 0.5877853 -
                  // 0.9510565 = -0.3632712. Here 0.2 is the segment's end, so LinearInterpolation
                  // returns that point's y exactly.
                  if (FunctionForMultiplier.FunctionType == AmFunctionType.Incremental && timeTo > StepDuration)
                  {
                     double prevTimeStep = timeTo - StepDuration;
                     // FindLastIndex uses a strict less-than, so a previous time lying exactly on
                     // a point picks the segment ending there, not the one starting there.
                     int indexOfA = FunctionForMultiplier.HorizontalSeries.Values.FindLastIndex(value => { return value < prevTimeStep; });
                     if (indexOfA == -1)
                        indexOfA = 0;
                     double a0 = FunctionForMultiplier.HorizontalSeries.Values[indexOfA];
                     double b0 = FunctionForMultiplier.VerticalSeries[0].Values[indexOfA];
                     double a1 = FunctionForMultiplier.HorizontalSeries.Values[indexOfA + 1];
                     double b1 = FunctionForMultiplier.VerticalSeries[0].Values[indexOfA + 1];
                     increment = y0 - LinearInterpolation(prevTimeStep, a0, b0, a1, b1);
                  }
                  else
                  {
                     // For a total function, or on the first step, the function value itself is
                     // used: the default points give 0.5877853 at time 0.4.
                     increment = y0;
                  }
                  break;
               }
               else if (x0 < timeTo && timeTo < x1)
               {
                  if (FunctionForMultiplier.FunctionType == AmFunctionType.Incremental && timeTo > StepDuration)
                  {
                     double prevTimeStep = timeTo - StepDuration;
                     // As in the exact-hit branch, -1 falls back to index 0.
                     int first = FunctionForMultiplier.HorizontalSeries.Values.FindLastIndex(value => { return value < prevTimeStep; });
                     if (first == -1)
                        first = 0;

                     double xx0 = FunctionForMultiplier.HorizontalSeries.Values[first];
                     double yy0 = FunctionForMultiplier.VerticalSeries[0].Values[first];
                     double xx1 = FunctionForMultiplier.HorizontalSeries.Values[first + 1];
                     double yy1 = FunctionForMultiplier.VerticalSeries[0].Values[first + 1];
                     // Between points, timeTo is interpolated on the bracketing segment, and for
                     // an incremental function past the first step, the previous step's
                     // interpolated value is subtracted.
                     increment = LinearInterpolation(timeTo, x0, y0, x1, y1) - LinearInterpolation(prevTimeStep, xx0, yy0, xx1, yy1);
                  }
                  else
                  {
                     // For example, timeTo 0.3 on the default segment from (0.2, 0.9510565) to
                     // (0.4, 0.5877853) gives 0.7694209.
                     increment = LinearInterpolation(timeTo, x0, y0, x1, y1);
                  }
                  break;
               }
            }
         }
         else
         {
            // Even split: IntervalMultiplier 2 over 4 steps gives 0.5 per step. When a total load
            // case reaches here with MultiplierDefinitionByFunction set, the getter yields 1.0, so
            // 4 steps give 0.25.
            increment = IntervalMultiplier / NumberOfSteps;
         }

         // For example, 0.25 with an interval load case multiplier of 2 and a load case multiplier
         // of 1.5 gives 0.75.
         return increment * ilc.Multiplier * ilc.LoadCase.Multiplier;
      }

      double LinearInterpolation(double x, double x0, double y0, double x1, double y1)
      {
         // Returns the end values exactly when x equals x0 or x1, so a query on a point involves
         // no division. Otherwise it takes the straight line through both points, which also
         // extrapolates when x lies outside them.
         if (x == x0)
            return y0;
         if (x == x1)
            return y1;
         return y0 + (x - x0) * (y1 - y0) / (x1 - x0);
      }

      public override void Serialize(XmlWriter writer)
      {
         // All attributes of the interval element are written before any child section, as
         // XmlWriter requires once child content has started.
         SerializeNameAttribute sna = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
         writer.WriteStartElement(sna.Name);

         AsIProjectEntity.Serialize(writer);

         if (!string.IsNullOrWhiteSpace(Description))
            writer.WriteAttributeString("Description", Description);

         // The parameters id is written only when parameters are set, while DeserializeFrom stops
         // reading the element when this attribute is absent or unparsable.
         if (Parameters != null)
            writer.WriteAttributeString("SolutionParameters", Parameters.Id.ToString());
         writer.WriteAttributeString("IsActive", IsActive.ToString());
         // Integration time is written only for dynamic analysis, converted into
         // IntegrationTimeUnit; DeserializeFrom reads it whenever it is present.
         if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Dynamic)
         {
            writer.WriteAttributeString("IntegrationTime", Preprocessor.Common.UnitsConverter.ConvertToUserUnits(IntegrationTimeUnit, IntegrationTime).ToInvariantString());
            writer.WriteAttributeString("IntegrationTimeUnit", IntegrationTimeUnit.ToString());
         }

         writer.WriteAttributeString("SavingMode", SavingMode.ToString());
         writer.WriteAttributeString("NthStepToSave", NthStepToSave.ToString());

			// Each helper writes its own child element, and the readers find them by name, so this
			// order only affects the file layout.
			serializeTimeDefinition(writer);
			serializeMultiplierDefinition(writer);
			serializeTransportImport(writer);
			serializeFatigue(writer);
         serializeEigenvalue(writer);
         serializeIntervalLoadCases(writer);
         serializeConstructionProcesses(writer);
         serializeConstructionDefinitions(writer);

         // Pairs each generator parameter with the name of its element; only the interval
         // generator exists. An element is written only when a generator name is chosen, and it
         // wraps the sub-generator stored under the matching key.
         foreach (var item in new Tuple<GeneratorTemplateParameter<AmInterval>, string>[]
      {
         Tuple.Create(GenerateIntervalParameter, "IntervalGenerator"),
      })
         {
            if (!string.IsNullOrEmpty(item.Item1.GeneratorName))
            {
               writer.WriteStartElement(item.Item2); // name of param element
               string genOrSubgenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, item.Item1.GeneratorName);
               SubGenerators[genOrSubgenKey].Serialize(writer);
               writer.WriteEndElement(); // name of param element
            }
         }
         //end of element
         writer.WriteEndElement();
      }

      private void serializeIntervalLoadCases(XmlWriter writer)
      {
         // An empty list writes no element at all, which the reader treats as no load cases.
         if (IntervalLoadCases.Count == 0)
         {
            return;
         }

         writer.WriteStartElement("IntervalLoadCases");
         foreach (var ilc in IntervalLoadCases)
         {
            ilc.Serialize(writer);
         }

         writer.WriteEndElement();
      }

      private void deserializeIntervalLoadCases(XElement element)
      {
         var intervalLoadCasesElement = element.Element("IntervalLoadCases");
         if (intervalLoadCasesElement == null)
         {
            return;
         }

         // Children are matched by the SerializeName of AmIntervalLoadCase, and items for which
         // DeserializeFromProject returns null are dropped.
         string name = AttributeHelper.GetAttribute<SerializeNameAttribute>(typeof(AmIntervalLoadCase), true).Name;
         var intervalLoadCaseElements = intervalLoadCasesElement.Elements(name);
         foreach (var intervalLoadCaseElement in intervalLoadCaseElements)
         {
            var ilc = AmIntervalLoadCase.DeserializeFromProject(intervalLoadCaseElement, this);
            if (ilc != null)
            {
               IntervalLoadCases.Add(ilc);
            }
         }
      }

      private void serializeConstructionDefinitions(XmlWriter writer)
      {
         // should we serialize? (only if some elements are present OR if this is the first "usable" interval with CD activated)
         bool allowSerialization = true;
         // Example: with intervals 1, 2 and 3 in Id order, where interval 1 has construction
         // definitions active and listed and interval 3 has none, interval 3 still writes an empty
         // element carrying its Activate flag. The scan follows Id order, not list order, and
         // stops on reaching this interval.
         if (ConstructionDefinitions.Count == 0)
         {
            allowSerialization = false;
            // try to find another interval prior to this one which has active CD and some elements
            foreach (var interval in Task.Intervals.OrderBy(i => i.Id))
            {
               // exit the loop when self is reached
               if (interval == this)
               {
                  break;
               }

               if (interval.ConstructionDefinition && interval.ConstructionDefinitions.Count > 0)
               {
                  allowSerialization = true;
                  break;
               }
            }
         }

         if (!allowSerialization)
         {
            return;
         }

         writer.WriteStartElement("IntervalConstructionDefinitions");
         // The flag is written as the bool's text and read back through ParserHelper.
         writer.WriteAttributeString("Activate", ConstructionDefinition.ToString());
         foreach (var processCase in ConstructionDefinitions)
         {
            processCase.Serialize(writer);
         }

         writer.WriteEndElement();
      }

      private void deserializeConstructionDefinitions(XElement element)
      {
         var constructionDefinitionsElement = element.Element("IntervalConstructionDefinitions");
         // An absent element switches ConstructionDefinition off, while an Activate attribute that
         // fails to parse leaves the current value.
         if (constructionDefinitionsElement == null)
         {
            ConstructionDefinition = false;
            return;
         }

         var attr = constructionDefinitionsElement.Attribute("Activate");
         if (attr != null)
         {
            bool activateChecker;
            if (ParserHelper.TryParse(attr.Value, out activateChecker))
            {
               ConstructionDefinition = activateChecker;
            }
         }

         string name = AttributeHelper.GetAttribute<SerializeNameAttribute>(typeof(AmIntervalConstructionDefinition), true).Name;
         var constructionDefinitionElements = constructionDefinitionsElement.Elements(name);
         foreach (var constructionDefinitionElement in constructionDefinitionElements)
         {
            var constructionDefinition = AmIntervalConstructionDefinition.DeserializeFromProject(constructionDefinitionElement, this);
            if (constructionDefinition != null)
            {
               ConstructionDefinitions.Add(constructionDefinition);
            }
         }
      }

      private void serializeConstructionProcesses(XmlWriter writer)
      {
         // Written only when there are items, so an activated flag with an empty list is not saved
         // and reads back as off.
         if (ConstructionProcesses.Count == 0)
         {
            return;
         }

         writer.WriteStartElement("IntervalConstructionProcesses");

         writer.WriteAttributeString("Activate", ConstructionProcess.ToString());

         foreach (var processCase in ConstructionProcesses)
         {
            processCase.Serialize(writer);
         }

         writer.WriteEndElement();
      }

      private void deserializeConstructionProcesses(XElement element)
      {
         var constructionProcessesElement = element.Element("IntervalConstructionProcesses");
         if (constructionProcessesElement == null)
         {
            // As with construction definitions, an absent element switches the flag off.
            ConstructionProcess = false;
            return;
         }

         var attr = constructionProcessesElement.Attribute("Activate");
         if (attr != null)
         {
            bool activateChecker;
            if (ParserHelper.TryParse(attr.Value, out activateChecker))
            {
               ConstructionProcess = activateChecker;
            }
         }
         
         string name = AttributeHelper.GetAttribute<SerializeNameAttribute>(typeof(AmIntervalConstructionProcess), true).Name;
         var constructionProcessElements = constructionProcessesElement.Elements(name);
         foreach (var constructionProcessElement in constructionProcessElements)
         {
            var constructionProcess = AmIntervalConstructionProcess.DeserializeFromProject(constructionProcessElement, this);
            if (constructionProcess != null)
            {
               ConstructionProcesses.Add(constructionProcess);
            }
         }
      }

      private void serializeTimeDefinition(XmlWriter writer)
      {
         writer.WriteStartElement("TimeDefinition");
         writer.WriteAttributeString("Activate", ActivateTimeDefinition.ToString());
         writer.WriteAttributeString("TimeDefinitionByFunction", TimeDefinitionByFunction.ToString());
         // The function id is written only when a function is set; Duration is converted from its
         // stored value into DurationUnit.
         if (FunctionForTime != null)
         {
            writer.WriteAttributeString("FunctionForTime", FunctionForTime.Id.ToString());
         }
         writer.WriteAttributeString("TimeUnit", TimeUnit.ToString());
         writer.WriteAttributeString("Duration", Preprocessor.Common.UnitsConverter.ConvertToUserUnits(DurationUnit, Duration).ToInvariantString());
         writer.WriteAttributeString("DurationUnit", DurationUnit.ToString());
         writer.WriteEndElement();      
      }

      private void deserializeTimeDefinition(XElement element)
      {
         var timeDefinition = element.Element("TimeDefinition");
         // An absent section leaves every time field as it was.
         if (timeDefinition == null)
         {
            return;
         }

         var attr = timeDefinition.Attribute("Activate");
         if (attr != null)
         {
            bool activateInfoHolder;
            if (ParserHelper.TryParse(attr.Value, out activateInfoHolder))
            {
               ActivateTimeDefinition = activateInfoHolder;
            }
         }

         attr = timeDefinition.Attribute("TimeDefinitionByFunction");
         if (attr != null)
         {
            bool timeDefinitionByFunction;
            if (ParserHelper.TryParse(attr.Value, out timeDefinitionByFunction))
            {
               TimeDefinitionByFunction = timeDefinitionByFunction;
            }
         }

         attr = timeDefinition.Attribute("TimeUnit");
         if (attr != null)
         {
            TimeUnit = attr.Value;
         }

         // DurationUnit is read before Duration so that the conversion back to stored units uses
         // the saved unit; reading them in the other order would convert with whatever unit was
         // set before.
         attr = timeDefinition.Attribute("DurationUnit");
         if (attr != null)
         {
            DurationUnit = attr.Value;
         }

         attr = timeDefinition.Attribute("Duration");
         if(attr != null)
         {
            double duration;
            if (ParserHelper.TryParse(attr.Value, out duration))
            {
               Duration = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(DurationUnit, duration);
            }
         }

         attr = timeDefinition.Attribute("FunctionForTime");
         if (attr != null)
         {
            int functionForTimeId;
            if (ParserHelper.TryParse(attr.Value, out functionForTimeId))
            {
               // Only the id is kept here; Link resolves it to a function.
               _functionForTimeLinkId = functionForTimeId;
            }
         }
      }

      private void serializeMultiplierDefinition(XmlWriter writer)
      {
         // IntervalMultiplier is written through its getter, so 1.0 is saved while
         // MultiplierDefinitionByFunction is set.
         writer.WriteStartElement("MultiplierDefinition");
         writer.WriteAttributeString("MultiplierDefinitionByFunction", MultiplierDefinitionByFunction.ToString());
         if (FunctionForMultiplier != null)
         {
            writer.WriteAttributeString("FunctionForMultiplier", FunctionForMultiplier.Id.ToString());
         }
         writer.WriteAttributeString("NumberOfSteps", NumberOfSteps.ToString());

         writer.WriteAttributeString("ActivateStepMultiplier", ActivateStepMultiplier.ToString());
         writer.WriteAttributeString("StepMultiplier", StepMultiplier.ToInvariantString());

         writer.WriteAttributeString("ActivateIntervalMultiplier", ActivateIntervalMultiplier.ToString());
         writer.WriteAttributeString("IntervalMultiplier", IntervalMultiplier.ToInvariantString());

			writer.WriteEndElement();
      }

      private void deserializeMultiplierDefinition(XElement element)
      {
         var multiplierDefinition = element.Element("MultiplierDefinition");
         if (multiplierDefinition == null)
         {
            return;
         }

         var attr = multiplierDefinition.Attribute("MultiplierDefinitionByFunction");
         if (attr != null)
         {
            bool multiplierDefinitionByFunction;
            if (ParserHelper.TryParse(attr.Value, out multiplierDefinitionByFunction))
            {
               // When called from DeserializeFromProject, the load cases are read later, so this
               // setter's refresh loop finds an empty list at this point.
               MultiplierDefinitionByFunction = multiplierDefinitionByFunction;
            }
         }

         attr = multiplierDefinition.Attribute("FunctionForMultiplier");
         if (attr != null)
         {
            int functionForTimeId;
            if (ParserHelper.TryParse(attr.Value, out functionForTimeId))
            {
               _functionForMultiplierLinkId = functionForTimeId;
            }
         }

         // NumberOfSteps is read before the multipliers, so their divisions and products use the
         // loaded count.
         attr = multiplierDefinition.Attribute("NumberOfSteps");
         if (attr != null)
         {
            int numberOfSteps;
            if (ParserHelper.TryParse(attr.Value, out numberOfSteps))
            {
               NumberOfSteps = numberOfSteps;
            }
         }

         attr = multiplierDefinition.Attribute("ActivateStepMultiplier");
         if (attr != null)
         {
            bool activateStepMultiplier;
            if (ParserHelper.TryParse(attr.Value, out activateStepMultiplier))
            {
               ActivateStepMultiplier = activateStepMultiplier;
            }
         }

         attr = multiplierDefinition.Attribute("StepMultiplier");
         if (attr != null)
         {
            double stepMultiplier;
            if (ParserHelper.TryParse(attr.Value, out stepMultiplier))
            {
               StepMultiplier = stepMultiplier;
            }
         }

         attr = multiplierDefinition.Attribute("ActivateIntervalMultiplier");
         if (attr != null)
         {
            bool activateIntervalMultiplier;
            if (ParserHelper.TryParse(attr.Value, out activateIntervalMultiplier))
            {
               ActivateIntervalMultiplier = activateIntervalMultiplier;
            }
         }

         // IntervalMultiplier comes last, and its setter sets StepMultiplier to IntervalMultiplier
         // divided by NumberOfSteps, overriding the step value read just before: a saved 2.0 with
         // 4 steps gives 0.5.
         attr = multiplierDefinition.Attribute("IntervalMultiplier");
         if (attr != null)
         {
            double intervalMultiplier;
            if (ParserHelper.TryParse(attr.Value, out intervalMultiplier))
            {
               IntervalMultiplier = intervalMultiplier;
            }
         }
      }

		private void serializeTransportImport(XmlWriter writer)
		{
			// The three flags are always written, whether or not any is set.
			writer.WriteStartElement("TransportImportSection");
			writer.WriteAttributeString("TemperatureAndMoisture", TemperatureAndMoisture.ToString());
			writer.WriteAttributeString("OnlyTemperature", OnlyTemperature.ToString());
			writer.WriteAttributeString("OnlyMoisture", OnlyMoisture.ToString());
			writer.WriteEndElement();
		}

		private void deserializeTransportImport(XElement element)
		{
			var transportImport = element.Element("TransportImportSection");
			if (transportImport == null)
			{
				return;
			}


			// Each true value clears the other two, so if the file holds more than one true flag,
			// the last one read wins.
			var attr = transportImport.Attribute("TemperatureAndMoisture");
			if (attr != null)
			{
				bool temperatureAndMoisture;
				if (ParserHelper.TryParse(attr.Value, out temperatureAndMoisture))
				{
					TemperatureAndMoisture = temperatureAndMoisture;
				}
			}

			attr = transportImport.Attribute("OnlyTemperature");
			if (attr != null)
			{
				bool onlyTemperature;
				if (ParserHelper.TryParse(attr.Value, out onlyTemperature))
				{
					OnlyTemperature = onlyTemperature;
				}
			}

			attr = transportImport.Attribute("OnlyMoisture");
			if (attr != null)
			{
				bool onlyMoisture;
				if (ParserHelper.TryParse(attr.Value, out onlyMoisture))
				{
					OnlyMoisture = onlyMoisture;
				}
			}

		}



		private void serializeFatigue(XmlWriter writer)
      {
         // Doubles are written with ToInvariantString, while ints, bools and enums are written
         // with ToString.
         writer.WriteStartElement("Fatigue");
         writer.WriteAttributeString("FatigueInterval", FatigueInterval.ToString());
         writer.WriteAttributeString("NumberOfFatigueCycles", NumberOfFatigueCycles.ToString());
         writer.WriteAttributeString("FatigueCodLoadCoeff", FatigueCodLoadCoeff.ToInvariantString());
         writer.WriteAttributeString("FunctionForCycles", FunctionForCycles.Id.ToString());

			writer.WriteAttributeString("NumStepLoad", NumStepLoad.ToString());
			writer.WriteAttributeString("NumStepApply", NumStepApply.ToString());
			writer.WriteAttributeString("NumStepUnload", NumStepUnload.ToString());

			writer.WriteAttributeString("FatigueApply", FatigueApply.ToString());

			writer.WriteEndElement();
      }

      private void deserializeFatigue(XElement element)
      {
         // An absent section leaves the fatigue fields unchanged, and each attribute is applied
         // only when it is present and parses.
         var fatigue = element.Element("Fatigue");
         if (fatigue == null)
         {
            return;
         }

         var attr = fatigue.Attribute("FatigueInterval");
         if (attr != null)
         {
            FatigueInterval fi;
            if (ParserHelper.TryParse(attr.Value, out fi))
            {
               FatigueInterval = fi;
            }
         }

         attr = fatigue.Attribute("NumberOfFatigueCycles");
         if (attr != null)
         {
            int numberOfFatigueCyckles;
            if (ParserHelper.TryParse(attr.Value, out numberOfFatigueCyckles))
            {
               NumberOfFatigueCycles = numberOfFatigueCyckles;
            }
         }

         attr = fatigue.Attribute("FatigueCodLoadCoeff");
         if (attr != null)
         {
            double fatigueCodLoadCoeff;
            if (ParserHelper.TryParse(attr.Value, out fatigueCodLoadCoeff))
            {
               FatigueCodLoadCoeff = fatigueCodLoadCoeff;
            }
         }

         attr = fatigue.Attribute("FunctionForCycles");
         if (attr != null)
         {
            int functionForCyclesId;
            if (ParserHelper.TryParse(attr.Value, out functionForCyclesId))
            {
               // Only the id is kept; Link resolves it or generates a default function.
               _functionForCyclesLinkId = functionForCyclesId;
            }
         }

			attr = fatigue.Attribute("NumStepLoad");
			if (attr != null)
			{
				int numStepLoad;
				if (ParserHelper.TryParse(attr.Value, out numStepLoad))
				{
					NumStepLoad = numStepLoad;
				}
			}
			attr = fatigue.Attribute("NumStepApply");
			if (attr != null)
			{
				int numStepApply;
				if (ParserHelper.TryParse(attr.Value, out numStepApply))
				{
					NumStepApply = numStepApply;
				}
			}
			attr = fatigue.Attribute("NumStepUnload");
			if (attr != null)
			{
				int numStepUnload;
				if (ParserHelper.TryParse(attr.Value, out numStepUnload))
				{
					NumStepUnload = numStepUnload;
				}
			}
			attr = fatigue.Attribute("FatigueApply");
			if (attr != null)
			{
				FatigueMode fm;
				if (ParserHelper.TryParse(attr.Value, out fm))
				{
					FatigueApply = fm;
				}
			}
		}

		private void serializeEigenvalue(XmlWriter writer)
      {
         // The Activate attribute carries the Eigenvalue flag, and the remaining attributes hold
         // the solver settings.
         writer.WriteStartElement("Eigenvalue");
         writer.WriteAttributeString("Activate", Eigenvalue.ToString());
         writer.WriteAttributeString("NumberOfEigenvalues", NumberOfEigenvalues.ToString());
         writer.WriteAttributeString("MaxEigenvalError", MaxEigenvalError.ToInvariantString());
         writer.WriteAttributeString("MaxNumberSubspaceIterations", MaxNumberSubspaceIterations.ToString());
         writer.WriteAttributeString("SturmSequence", SturmSequence.ToString());
         writer.WriteAttributeString("MaxNumberJacobiIterations", MaxNumberJacobiIterations.ToString());
         writer.WriteAttributeString("NumberProjectionVectors", NumberProjectionVectors.ToString());
         writer.WriteAttributeString("ShiftEigenvalues", ShiftEigenvalues.ToInvariantString());
         writer.WriteAttributeString("NormalizeEigenvectors", NormalizeEigenvectors.ToString());

         writer.WriteEndElement();
      }

      private void deserializeEigenvalue(XElement element)
      {
         // An absent section leaves the eigenvalue settings as they were; each attribute goes
         // through its setter only when it parses.
         var eigenvalue = element.Element("Eigenvalue");
         if (eigenvalue == null)
         {
            return;
         }

         var attr = eigenvalue.Attribute("Activate");
         if (attr != null)
         {
            bool activateChecker;
            if (ParserHelper.TryParse(attr.Value, out activateChecker))
            {
               Eigenvalue = activateChecker;
            }
         }

         attr = eigenvalue.Attribute("NumberOfEigenvalues");
         if (attr != null)
         {
            int numberOfEigenvalues;
            if (ParserHelper.TryParse(attr.Value, out numberOfEigenvalues))
            {
               NumberOfEigenvalues = numberOfEigenvalues;
            }
         }

         attr = eigenvalue.Attribute("MaxEigenvalError");
         if (attr != null)
         {
            double maxEigenvalError;
            if (ParserHelper.TryParse(attr.Value, out maxEigenvalError))
            {
               MaxEigenvalError = maxEigenvalError;
            }
         }

         attr = eigenvalue.Attribute("MaxNumberSubspaceIterations");
         if (attr != null)
         {
            int maxNumberSubspaceIterations;
            if (ParserHelper.TryParse(attr.Value, out maxNumberSubspaceIterations))
            {
               MaxNumberSubspaceIterations = maxNumberSubspaceIterations;
            }
         }

         attr = eigenvalue.Attribute("SturmSequence");
         if (attr != null)
         {
            bool sturmSequence;
            if (ParserHelper.TryParse(attr.Value, out sturmSequence))
            {
               SturmSequence = sturmSequence;
            }
         }

         attr = eigenvalue.Attribute("MaxNumberJacobiIterations");
         if (attr != null)
         {
            int maxNumberJacobiIterations;
            if (ParserHelper.TryParse(attr.Value, out maxNumberJacobiIterations))
            {
               MaxNumberJacobiIterations = maxNumberJacobiIterations;
            }
         }

         attr = eigenvalue.Attribute("NumberProjectionVectors");
         if (attr != null)
         {
            int numberProjectionVectors;
            if (ParserHelper.TryParse(attr.Value, out numberProjectionVectors))
            {
               NumberProjectionVectors = numberProjectionVectors;
            }
         }

         attr = eigenvalue.Attribute("ShiftEigenvalues");
         if (attr != null)
         {
            double shiftEigenvalues;
            if (ParserHelper.TryParse(attr.Value, out shiftEigenvalues))
            {
               ShiftEigenvalues = shiftEigenvalues;
            }
         }

         attr = eigenvalue.Attribute("NormalizeEigenvectors");
         if (attr != null)
         {
            bool normalizeEigenvectors;
            if (ParserHelper.TryParse(attr.Value, out normalizeEigenvectors))
            {
               NormalizeEigenvectors = normalizeEigenvectors;
            }
         }
      }

      #region Public static methods

      public static AmInterval DeserializeFromProject(XElement element, AmTask parentTask)
      {
         // Uses the light constructor, fills it from XML and returns it with links still held as
         // ids; Link must run once the referenced parameters and functions are loaded.
         var interval = new AmInterval(parentTask);
         interval.DeserializeFrom(element);
         return interval;
      }


      /// <summary>
      /// Deserializes instance data from specified project XML element.
      /// Links to other entities are stored as ids and resolved later by Link.
      /// </summary>
      /// <param name="element"></param>
      public override void DeserializeFrom(XElement element)
      {
         AsIProjectEntity.DeserializeFrom(element);

         if (element.Attribute("Description") is XAttribute descriptionAttr)
            Description = descriptionAttr.Value;

         XAttribute attr = element.Attribute("SolutionParameters");
         // An absent or unparsable SolutionParameters attribute is reported through the message
         // center and ends reading at once, leaving every later field, section and child list
         // unread.
         if (attr == null || !ParserHelper.TryParse(attr.Value, out int solutionParametersId))
         {
            Messaging.RegularMessages.ErrorNotFoundSerializeAttribName("SolutionParameters", element.Name.LocalName);
            return;
         }
         _parametersLinkId = solutionParametersId;

         attr = element.Attribute("IsActive");
         // Values go through the public setters, so with a task already set they raise the same
         // notifications as during editing.
         if (attr != null && ParserHelper.TryParse(attr.Value, out bool isActive))
         {
            IsActive = isActive;
         }

         // IntegrationTimeUnit is read before IntegrationTime so the conversion uses the saved
         // unit.
         attr = element.Attribute("IntegrationTimeUnit");
         if (attr != null)
         {
            IntegrationTimeUnit = attr.Value;
         }

         attr = element.Attribute("IntegrationTime");
         if (attr != null && ParserHelper.TryParse(attr.Value, out double integrationTime))
         {
            IntegrationTime = Preprocessor.Common.UnitsConverter.ConvertToDefaultUnits(IntegrationTimeUnit, integrationTime);
         }

         attr = element.Attribute("SavingMode");
         if (attr != null)
         {
            SavingMode savingMode;
            if (ParserHelper.TryParse(attr.Value, out savingMode))
            {
               SavingMode = savingMode;
            }
         }

         attr = element.Attribute("NthStepToSave");
         if (attr != null)
         {
            int nthStepToSave;
            if (ParserHelper.TryParse(attr.Value, out nthStepToSave))
            {
               NthStepToSave = nthStepToSave;
            }
         }

			// Each reader looks up its own child element and returns quietly when it is absent,
			// except the two construction readers, which then switch their activation flag off.
			deserializeTimeDefinition(element);
			deserializeMultiplierDefinition(element);
			deserializeTransportImport(element);
			deserializeFatigue(element);
         deserializeEigenvalue(element);
         deserializeIntervalLoadCases(element);
         deserializeConstructionProcesses(element);
         deserializeConstructionDefinitions(element);

         // For each generator parameter, a child element with a Name attribute is deserialized
         // into a sub-generator. A non-null result replaces the entry under its key, and the
         // parameter takes that name only when the key then exists, either from this file or from
         // the templates set up in the constructor.
         foreach (var item in new Tuple<GeneratorTemplateParameter<AmInterval>, string>[]
         {
            Tuple.Create(GenerateIntervalParameter, "IntervalGenerator"),
         })
         {
            var xParameter = element.Element(item.Item2);
            if (xParameter != null)
            {
               attr = xParameter.Attribute("Name");
               if (attr != null)
               {
                  var name = attr.Value;
                  var intervalGenOrSubgenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, name);

                  var sg = TemplateGenerator<AmInterval>.DeserializeFromProject(xParameter, this);
                  if (sg != null)
                     SubGenerators[intervalGenOrSubgenKey] = sg;
                  if (SubGenerators.ContainsKey(intervalGenOrSubgenKey))
                     item.Item1.GeneratorName = name;
               }
            }

         }
      }



      #endregion

      #region Link and update methods

      /// <summary>
      /// Call after deserialization in order to connect the envelope with actual entities.
      /// </summary>
      public void Link()
      {
         AmParameters parameters;
         // An id that is not found leaves the interval with no parameters rather than keeping an
         // earlier reference.
         if (FindHelper.TryFindEntity<AmParameters>(_parametersLinkId, DataCenter.Instance.AmParameters, out parameters,
            Messaging.MessageDisplayType.MLCenter, false))
         {
            _parameters = parameters;
         }
         else
         {
            _parameters = null;
         }

         // A function made in the task dialog and not stored yet (id 0) has no id to be found by
         // and is kept as it is; one not found in the store is replaced by a default.
         AmFunction function;
         // After DeserializeFromProject the function references start out null, so any id that is
         // not found yields a freshly generated default.
         if (FindHelper.TryFindEntity<AmFunction>(_functionForTimeLinkId, DataCenter.Instance.AmFunctions, out function,
            Messaging.MessageDisplayType.MLCenter, false))
         {
            FunctionForTime = function;
         }
         else if (FunctionForTime == null || FunctionForTime.Id != 0)
         {
            SetupFunctionForTime();
         }

         AmFunction functionM;
         if (FindHelper.TryFindEntity<AmFunction>(_functionForMultiplierLinkId, DataCenter.Instance.AmFunctions, out functionM,
            Messaging.MessageDisplayType.MLCenter, false))
         {
            FunctionForMultiplier = functionM;
         }
         else if (FunctionForMultiplier == null || FunctionForMultiplier.Id != 0)
         {
            SetupFunctionForMultiplier();
         }

         AmFunction functionC;
         if (FindHelper.TryFindEntity<AmFunction>(_functionForCyclesLinkId, DataCenter.Instance.AmFunctions, out functionC,
            Messaging.MessageDisplayType.MLCenter, false))
         {
            FunctionForCycles = functionC;
         }
         else if (FunctionForCycles == null || FunctionForCycles.Id != 0)
         {
            SetupFunctionForCycles();
         }

         // Only link-type template parameters are linked; the children then resolve their own
         // stored ids.
         foreach (var sg in SubGenerators.Values)
         {
            foreach (var param in sg.Parameters.Values.OfType<LinkTemplateParameter<AmInterval>>())
            {
               param.Link();
            }
         }

         foreach (var ilc in IntervalLoadCases)
         {
            ilc.Link();
         }

         foreach (var proc in ConstructionProcesses)
         {
            proc.Link();
         }

         foreach (var def in ConstructionDefinitions)
         {
            def.Link();
         }
      }

      /// <summary>
      /// Use this method to update the link id fields according to the properties which they refer to.
      /// This should be called each time before saving this AM resource instance to Project or as a part of copy constructor.
      /// Transient references are used when deserializing data from the project.
      /// </summary>
      public void UpdateLinkIds()
      {
         // Null references store 0, and each child then refreshes its own ids.
         _parametersLinkId = Parameters != null ? Parameters.Id : 0;
         _functionForTimeLinkId = FunctionForTime != null ? FunctionForTime.Id : 0;
         _functionForMultiplierLinkId = FunctionForMultiplier != null ? FunctionForMultiplier.Id : 0;
         _functionForCyclesLinkId = FunctionForCycles != null ? FunctionForCycles.Id : 0;

         foreach (var ilc in IntervalLoadCases)
         {
            ilc.UpdateLinkIds();
         }

         foreach (var proc in ConstructionProcesses)
         {
            proc.UpdateLinkIds();
         }

         foreach (var def in ConstructionDefinitions)
         {
            def.UpdateLinkIds();
         }
      }


      #endregion


      public AmInterval CreateClone(CloneTypes cloneType)
      {
         // Delegates to the copy constructor, so the rules on shared and id-only links there
         // apply.
         return new AmInterval(this, cloneType);
      }

      public void RunSubGenerator(TemplateGenerator<AmInterval> subGenerator)
      {
         // ActiveState exposes this interval and the sub-generator to the script while
         // GenerateScript runs, and both are cleared once Execute returns.
         ActiveState.TemplatedObject = this;
         ActiveState.TemplatedSubgenerator = subGenerator;
         object answer;
         ScriptingEngine.Instance.Execute(subGenerator.GenerateScript, false, out answer);
         ActiveState.TemplatedObject = null;
         ActiveState.TemplatedSubgenerator = null;
      }
   }
}
