/*
 * Wraps one AmInterval of a task for WPF binding. Each settable property writes straight through
 * to the Interval model, records the change as a script in ScriptManager's history, and raises
 * PropertyChanged for itself and for the derived visibility, step, time and multiplier properties
 * that read it. Rows for interval load cases, construction processes and construction definitions
 * are built from the model's lists in the constructor. The add and delete commands then change the
 * view-model collection and the model list together and script each change. Edits that touch
 * timing or loading call back into the owning AmTaskViewModel, which recomputes start times,
 * revalidates intervals and regenerates the course function. Validation runs on each property
 * change and gathers results from every child row, with ActiveState.ValidatedObject set to the
 * Interval during each base call.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AtenaStudio.Preprocessor.Data.Templating;

namespace AtenaStudio.Preprocessor.ViewModel
{
	/// <summary>
	/// Derives from ValidatedObject, but takes its rule set and label set from the Interval model
	/// (see SetRules and SetLabels), so validation and labels follow the model's definitions.
	/// </summary>
	public sealed class AmIntervalViewModel : ValidatedObject
	{
		/// <summary>
		/// The interval is held by reference, so every setter below changes the model directly. The
		/// constructor dereferences task without a check, so task must not be null, even though
		/// several setters test TaskVM for null.
		/// </summary>
		public AmIntervalViewModel(AmTaskViewModel task, AmInterval interval)
		{
			TaskVM = task;
			Interval = interval;
			// Goes through the Parameters setter. If the interval already has parameters, the
			// value is equal and nothing happens. Otherwise the first entry of
			// DataCenter.Instance.AmParameters is assigned and scripted. With no parameters
			// defined anywhere, both values are null and nothing is recorded.
			Parameters = interval.Parameters ?? (DataCenter.Instance.AmParameters.FirstOrDefault());

			// Fills the AvailableFunctionsFor* arrays before any selector reads them; a slot whose
			// function is null keeps a null array.
			SetAvailableFunctions();

			_multiplierFunctionCommand = new RelayCommand(functionMultiplierExecute);
			_timeFunctionCommand = new RelayCommand(functionTimeExecute);

			_functionCyclesCommand = new RelayCommand(functionCyclesExecute);
			_generateCyclesCommand = new RelayCommand(generateCyclesExecute);

			// All commands are created before UpdateLoadCaseList runs below. That method calls
			// RaiseCanExecuteChanged on AddLoadCaseCommand, AddAllLoadCasesCommand and
			// DeleteLoadCaseCommand, so they must already exist.
			AddLoadCaseCommand = new RelayCommand(AddLoadCaseExecute,
												   AddLoadCaseCanExecute);

			AddAllLoadCasesCommand = new RelayCommand(AddAllLoadCasesExecute,
													   AddAllLoadCasesCanExecute);

			DeleteLoadCaseCommand = new RelayCommand(DeleteLoadCaseExecute,
													  DeleteLoadCaseCanExecute);
			_intervalLoadCases = new ObservableCollection<AmIntervalLoadCaseViewModel>();

			AddConstructionProcessCommand = new RelayCommand(AddConstructionProcessExecute);

			DeleteConstructionProcessCommand = new RelayCommand(DeleteConstructionProcessExecute,
														 DeleteConstructionProcessCanExecute);

			AddConstructionDefinitionCommand = new RelayCommand(AddConstructionDefinitionExecute);

			DeleteConstructionDefinitionCommand = new RelayCommand(DeleteConstructionDefinitionExecute,
														 DeleteConstructionDefinitionCanExecute);
			// Both collections must exist before the else branch fills them and before
			// UpdateIntervalConstructionDefinitionVMs reads and clears
			// _intervalConstructionDefinition at the end.
			_intervalConstructionProcess = new ObservableCollection<AmIntervalConstructionProcessViewModel>();
			_intervalConstructionDefinition = new ObservableCollection<AmIntervalConstructionDefinitionViewModel>();

			// A task whose Id is 0 takes a shorter path. Load case rows are wrapped, but the
			// model's construction processes and construction definitions are not. The offered
			// list is built inline, excluding used load cases by reference identity rather than by
			// Id as UpdateLoadCaseList does. Any other task wraps all three lists.
			if (task.Id == 0)
			{
				foreach (var il in Interval.IntervalLoadCases)
				{
					var ilVM = new AmIntervalLoadCaseViewModel(this, il);
					IntervalLoadCaseVMs.Add(ilVM);
				}

				// Restart and Temperature load cases are never offered for manual adding; a
				// temperature row only appears through InsertTransportLC.
				LoadCaseList = new List<AmLoadCase>(
					DataCenter.Instance.AmLoadCases.Values
							  .Where(t => t.LoadType != LoadType.Restart)
							  .Where(t => t.LoadType != LoadType.Temperature)
							  .Where(t => IntervalLoadCaseVMs.All(i => !ReferenceEquals(i.IntervalLoadCase.LoadCase, t))));

				SelectedLoadCase = LoadCaseList.FirstOrDefault();
				// OnPropertyChanged is attached only further down, so neither this raise nor the
				// one inside the setter triggers validation.
				RaisePropertyChanged(() => SelectedLoadCase);
			}
			else
			{
				foreach (var il in Interval.IntervalLoadCases)
				{
					var ilVM = new AmIntervalLoadCaseViewModel(this, il);
					IntervalLoadCaseVMs.Add(ilVM);
				}

				// SelectedLoadCase is still null here, so UpdateLoadCaseList selects the first
				// offered load case, or null when every candidate is already used by a row.
				UpdateLoadCaseList();
				foreach (var cp in Interval.ConstructionProcesses)
				{
					var cpVM = new AmIntervalConstructionProcessViewModel(this, cp);
					IntervalConstructionProcessVMs.Add(cpVM);
				}

				foreach (var cd in Interval.ConstructionDefinitions)
				{
					// Rows read from the model get false as the third argument. The copies that
					// UpdateIntervalConstructionDefinitionVMs makes from earlier intervals get
					// true instead.
					var cdVM = new AmIntervalConstructionDefinitionViewModel(this, cd, false);
					IntervalConstructionDefinitionVMs.Add(cdVM);
				}
			}

			TaskVM.Task.UpdateStepsAndTime();

			// Handlers are attached only after the initial rows exist. Filling the collections
			// above therefore neither validates each property nor calls ValidateIntervals and
			// GenerateCourseFunctionWithRefresh once per row.
			this.PropertyChanged += OnPropertyChanged;
			IntervalLoadCaseVMs.CollectionChanged += LoadCases_CollectionChanged;

			TaskVM.ValidateIntervals();
			SetRules();
			SetLabels();
			// Runs last because it clears and rebuilds the definition rows just created. If this
			// view model is not found in TaskVM.IntervalVMs, only its own rows are kept.
			UpdateIntervalConstructionDefinitionVMs();
		}

		/// <summary>
		/// Both column headers embed the current TimeUnit, e.g. "Relative start time [days]" when
		/// TimeUnit is "days". The TimeUnit setter raises both names.
		/// </summary>
		public string ConstructionDefinitionRelStartTimeHeader => $"Relative start time [{TimeUnit}]";

		public string ConstructionDefinitionAbsStartTimeHeader => $"Absolute start time [{TimeUnit}]";

		public string StringFormat => TaskVM.StringFormat;

		/// <summary>
		/// Visibility properties are computed on each read, from PreProject.Instance.AnalysisType
		/// or from this interval's flags. Bindings refresh them only when a setter below raises
		/// their names.
		/// </summary>
		public Visibility DynamicTimesVisibility
		{
			get
			{
				if (PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Dynamic)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public Visibility NthStepVisibility
		{
			get
			{
				if (SavingMode != SavingMode.SaveEachNthPlusLastOne)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		/// <summary>
		/// The inverse of DynamicTimesVisibility: visible for every analysis type except Dynamic.
		/// </summary>
		public Visibility TimeVisibility
		{
			get
			{
				if (PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Dynamic)
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}

		public Visibility TimeDefinitionVisibility
		{
			get
			{
				if (!ActivateTimeDefinition)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public Visibility TimeDefinitionCheckBoxVisibility
		{
			get
			{
				if (PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Dynamic)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		/// <summary>
		/// With time definition active, exactly one of this and TimeFunctionDefinitionVisibility is
		/// Visible, chosen by TimeDefinitionByFunction; with it inactive, both are collapsed.
		/// Outside Dynamic analysis ActivateTimeDefinition reads true, so this choice always
		/// applies there.
		/// </summary>
		public Visibility TimeLinearDefinitionVisibility
		{
			get
			{
				if (!ActivateTimeDefinition || TimeDefinitionByFunction)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public Visibility TimeFunctionDefinitionVisibility
		{
			get
			{
				if (!ActivateTimeDefinition || !TimeDefinitionByFunction)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		/// <summary>
		/// This and MultiplierFunctionDefinitionVisibility are complementary;
		/// MultiplierDefinitionByFunction decides which one is shown.
		/// </summary>
		public Visibility MultiplierLinearDefinitionVisibility
		{
			get
			{
				if (MultiplierDefinitionByFunction)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public Visibility MultiplierFunctionDefinitionVisibility
		{
			get
			{
				if (!MultiplierDefinitionByFunction)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		/// <summary>
		/// Transport analysis hides the import panel and, below, the eigenvalue panel;
		/// TransportVisibility is the reverse and shows only in Transport analysis.
		/// </summary>
		public Visibility TransportImportVisibility
		{
			get
			{
				if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Transport)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public Visibility FatigueVisibility
		{
			get
			{
				if (PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Dynamic)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public Visibility EigenvalueVisibility
		{
			get
			{
				if (PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Transport)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}
		public Visibility TransportVisibility
		{
			get
			{
				if (PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Transport)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}
		/// <summary>
		/// Visible when the interval is inactive. For an active interval, visible only when
		/// FatigueInterval is neither No nor UserDefined, for example Automatic.
		/// </summary>
		public Visibility TabFatigueIntervalVisibility
		{
			get
			{
				if (!IsActive || (FatigueInterval != FatigueInterval.No && FatigueInterval != FatigueInterval.UserDefined))
					return Visibility.Visible;
				return Visibility.Collapsed;
			}
		}

		/// <summary>
		/// The eigenvalue, construction process and construction definition tabs show only when the
		/// interval is active and the matching flag is set. Their setters reset SelectedTabIndex to
		/// 0 when the flag is cleared, so a hidden tab does not stay selected.
		/// </summary>
		public Visibility TabEigenvalueVisibility
		{
			get
			{
				if (!IsActive || !Eigenvalue)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public Visibility TabConstructionProcessVisibility
		{
			get
			{

				if (!IsActive || !ConstructionProcess)
					return Visibility.Collapsed;
				return Visibility.Visible;

			}
		}

		public Visibility TabConstructionDefinitionVisibility
		{
			get
			{

				if (!IsActive || !ConstructionDefinition)
					return Visibility.Collapsed;
				return Visibility.Visible;

			}
		}

		public Visibility AutomaticFatigueVisibility
		{
			get
			{
				if (FatigueInterval != FatigueInterval.Automatic)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		public Visibility IntegrationTimeVisibility
		{
			get
			{
				if (PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Dynamic)
					return Visibility.Collapsed;
				return Visibility.Visible;
			}
		}

		/// <summary>
		/// Returns a fresh list on each read: every parameter set from the data center, plus the
		/// interval's own set appended when it is not among them. The current Parameters value can
		/// therefore always be found in the list a selector binds to.
		/// </summary>
		public IEnumerable<AmParameters> ParametersList
		{
			get
			{
				var list = DataCenter.Instance.AmParameters.Values.ToList();
				if ((Interval.Parameters != null) && (!list.Contains(Interval.Parameters)))
					list.Add(Interval.Parameters);

				return list;
			}
		}

		public List<AmLoadCase> LoadCaseList { get; private set; }

		/// <summary>
		/// False when every eligible load case is already used by a row. It reads LoadCaseList, so
		/// it must be raised whenever that list object is replaced, as UpdateLoadCaseList does.
		/// </summary>
		public bool SelectedLoadCaseEnabled => LoadCaseList.Count > 0;

		/// <summary>
		/// Rebuilt on each read: this object's own errors first, then those of each load case row,
		/// construction process row and construction definition row, in that order.
		/// </summary>
		public override IEnumerable<string> Errors
		{
			get
			{
				var errors = new List<string>();
				errors.AddRange(base.Errors);

				foreach (var ilcVM in IntervalLoadCaseVMs)
				{
					errors.AddRange(ilcVM.Errors);
				}

				foreach (var cpVM in IntervalConstructionProcessVMs)
				{
					errors.AddRange(cpVM.Errors);
				}

				foreach (var cdVM in IntervalConstructionDefinitionVMs)
				{
					errors.AddRange(cdVM.Errors);
				}
				return errors;
			}
		}

		/// <summary>
		/// Collected in the same order and from the same sources as Errors.
		/// </summary>
		public override IEnumerable<string> Warnings
		{
			get
			{
				var warnings = new List<string>();
				warnings.AddRange(base.Warnings);

				foreach (var ilcVM in IntervalLoadCaseVMs)
				{
					warnings.AddRange(ilcVM.Warnings);
				}

				foreach (var cpVM in IntervalConstructionProcessVMs)
				{
					warnings.AddRange(cpVM.Warnings);
				}

				foreach (var cdVM in IntervalConstructionDefinitionVMs)
				{
					warnings.AddRange(cdVM.Warnings);
				}
				return warnings;
			}
		}

		public string Name
		{
			get { return Interval.Name; }
			// Two inputs are rejected without touching the model: a null or empty name, and a name
			// used by another interval of Interval.Task, where this interval is excluded from the
			// comparison. In both cases PropertyChanged is raised, so the bound control re-reads
			// the unchanged Name and drops the typed text. An accepted name is scripted before the
			// model is changed.
			set
			{
				if (Interval.Name == value)
					return;

				if (string.IsNullOrEmpty(value))
				{
					RegularMessages.ErrorNameCannotBeEmpty(Interval.Name, MessageDisplayType.Box);
					RaisePropertyChanged(() => Name);
					return;
				}

				var intv = Interval.Task.Intervals.FirstOrDefault(i => i.Name == value && (i != this.Interval));
				if (intv != null)
				{
					RegularMessages.ErrorNameAlreadyExists(value, intv.Id, MessageDisplayType.Box);
					RaisePropertyChanged(() => Name);
					return;
				}

				var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(Interval, "Name", (object)value));
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

				Interval.Name = value;
				RaisePropertyChanged(() => Name);
			}
		}

		public string Description
		{
			get { return Interval.Description; }
			// Unlike Name, any text is accepted here, including empty text or text already used by
			// another interval.
			set
			{
				if (Interval.Description != value)
				{
					Interval.Description = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(Interval, "Description", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
					RaisePropertyChanged(() => Description);
				}
			}
		}

		public AmTaskViewModel TaskVM { get; private set; }

		public AmInterval Interval { get; private set; }

		public int Id => Interval.Id;

		public int TaskId => TaskVM.Id;

		private AmIntervalLoadCaseViewModel _selectedIntervalLoadCase;

		public AmIntervalLoadCaseViewModel SelectedIntervalLoadCaseVM
		{
			get { return _selectedIntervalLoadCase; }
			// Besides refreshing DeleteLoadCaseCommand, every change of selection regenerates the
			// task's course function. Adding or deleting rows sets this property, so each of them
			// causes a regeneration too.
			set
			{
				if (_selectedIntervalLoadCase != value)
				{
					SetProperty(ref _selectedIntervalLoadCase, value);
					DeleteLoadCaseCommand.RaiseCanExecuteChanged();

					TaskVM.GenerateCourseFunctionWithRefresh();
				}
			}
		}

		private ObservableCollection<AmIntervalLoadCaseViewModel> _intervalLoadCases;

		public ObservableCollection<AmIntervalLoadCaseViewModel> IntervalLoadCaseVMs
		{
			get { return _intervalLoadCases; }
			set { SetProperty(ref _intervalLoadCases, value); }
		}

		private AmIntervalConstructionProcessViewModel _selectedIntervalConstructionProcessVM;

		public AmIntervalConstructionProcessViewModel SelectedIntervalConstructionProcessVM
		{
			get { return _selectedIntervalConstructionProcessVM; }
			// A change of selection here only refreshes the enabled state of the matching delete
			// command; no regeneration happens.
			set
			{
				if (_selectedIntervalConstructionProcessVM != value)
				{
					SetProperty(ref _selectedIntervalConstructionProcessVM, value);
					DeleteConstructionProcessCommand.RaiseCanExecuteChanged();
				}
			}
		}
		private AmIntervalConstructionDefinitionViewModel _selectedIntervalConstructionDefinitionVM;
		public AmIntervalConstructionDefinitionViewModel SelectedIntervalConstructionDefinitionVM
		{
			get { return _selectedIntervalConstructionDefinitionVM; }
			set
			{
				if (_selectedIntervalConstructionDefinitionVM != value)
				{
					SetProperty(ref _selectedIntervalConstructionDefinitionVM, value);
					DeleteConstructionDefinitionCommand.RaiseCanExecuteChanged();
				}
			}
		}

		private ObservableCollection<AmIntervalConstructionProcessViewModel> _intervalConstructionProcess;

		public ObservableCollection<AmIntervalConstructionProcessViewModel> IntervalConstructionProcessVMs
		{
			get { return _intervalConstructionProcess; }
			set { SetProperty(ref _intervalConstructionProcess, value); }
		}
		private ObservableCollection<AmIntervalConstructionDefinitionViewModel> _intervalConstructionDefinition;

		public ObservableCollection<AmIntervalConstructionDefinitionViewModel> IntervalConstructionDefinitionVMs
		{
			get { return _intervalConstructionDefinition; }
			set { SetProperty(ref _intervalConstructionDefinition, value); }
		}
		/// <summary>
		/// Checked on every read: visible only when a file exists at
		/// AppFoldersHelper.ImportGCodeDllPath and ActiveState.IsAvailable3dPrinting is true.
		/// </summary>
		public Visibility IntervalConstructionDefinitionsVisibility
		{
			get
			{
				if (!File.Exists(AppFoldersHelper.ImportGCodeDllPath) || !ActiveState.IsAvailable3dPrinting)
				{
					return Visibility.Collapsed;
				}
				return Visibility.Visible;
			}
		}


		/// <summary>
		/// The list becomes copies of definitions from earlier intervals, followed by this
		/// interval's own rows. The task view model's refresh and this constructor call it whenever
		/// that inheritance may have changed.
		/// </summary>
		public void UpdateIntervalConstructionDefinitionVMs()
		{
			// Rows whose IsLocked is false are treated as this interval's own. They are saved
			// before the clear so the same instances can be re-added after the inherited ones.
			var constrictionDefinitions = _intervalConstructionDefinition.Where(vm => vm.IsLocked == false).ToList();
			_intervalConstructionDefinition.Clear();
			// Only intervals before this one in TaskVM.IntervalVMs contribute, and only those
			// whose ConstructionDefinition flag is set. Example: at index 2, with interval 0
			// holding one unlocked row and interval 1 two, the list becomes those three copies
			// followed by this interval's own rows. If interval 0's flag were false, only two
			// copies would be made.
			var index = TaskVM.IntervalVMs.IndexOf(this);
			if (index >= 0)
			{
				for (int i = 0; i < index; i++)
				{
					var iVM = TaskVM.IntervalVMs[i];
					if (iVM.ConstructionDefinition) 
					{
						foreach (var cdvm in iVM.IntervalConstructionDefinitionVMs)
						{
							// Only rows with IsLocked false are copied. Each copy wraps the same
							// ConstructionDefinition model object, with true as the third
							// argument.
							if (cdvm.IsLocked == false)
							{
								var tmpcdVM = new AmIntervalConstructionDefinitionViewModel(this, cdvm.ConstructionDefinition, true);
								IntervalConstructionDefinitionVMs.Add(tmpcdVM);
							}
						}
					}
				}
				
			}
			// Own rows are appended after the inherited ones as the same view model instances, not
			// new ones, so the objects bound elsewhere stay valid.
			foreach (var child in constrictionDefinitions)
			{
				IntervalConstructionDefinitionVMs.Add(child);
			}

		}

		public AmParameters Parameters
		{
			get { return Interval.Parameters; }
			// Uses Interval.SetParameters rather than a plain assignment and records the change
			// with IntervalParametersSetCommand rather than the generic edit command.
			set
			{
				if (Interval.Parameters != value)
				{
					Interval.SetParameters(value);
					var script = IntervalParametersSetCommand.Instance.ToScript(Tuple.Create(Interval, value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
					RaisePropertyChanged(() => Parameters);
				}
			}
		}

		private AmLoadCase _selectedLoadCase;

		public AmLoadCase SelectedLoadCase
		{
			get { return _selectedLoadCase; }
			// AddLoadCaseCanExecute reads this value; UpdateLoadCaseList raises that command's
			// CanExecuteChanged after it sets the value.
			set { SetProperty(ref _selectedLoadCase, value); }
		}

		private AmIntervalConstructionProcess _selectedConstructionProcess;

		public AmIntervalConstructionProcess SelectedConstructionProcess
		{
			get { return _selectedConstructionProcess; }
			set
			{
				SetProperty(ref _selectedConstructionProcess, value);
				DeleteConstructionProcessCommand.RaiseCanExecuteChanged();
			}
		}

		private AmIntervalConstructionDefinition _selectedConstructionDefinition;

		public AmIntervalConstructionDefinition SelectedConstructionDefinition
		{
			get { return _selectedConstructionDefinition; }
			set
			{
				SetProperty(ref _selectedConstructionDefinition, value);
				DeleteConstructionDefinitionCommand.RaiseCanExecuteChanged();
			}
		}

		public bool IsActive
		{
			get { return Interval.IsActive; }
			// Start times are recomputed first, then intervals are revalidated, then the course
			// function is regenerated, the last only while the task reports more than zero
			// intervals. The names raised afterwards are the interval values and tab visibilities
			// that bindings re-read once activity changes.
			set
			{
				if (Interval.IsActive != value)
				{
					Interval.IsActive = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "IsActive", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					if (TaskVM != null)
					{
						TaskVM.UpdateStartTimes();
						TaskVM.ValidateIntervals();

						if (TaskVM.NumberOfIntervals > 0)
							TaskVM.GenerateCourseFunctionWithRefresh();

						// Raised on the task view model so its bindings to the selected interval
						// and to the stored restart step re-read them.
						TaskVM.RaisePropertyChanged(() => TaskVM.SelectedIntervalVM);
						TaskVM.RaisePropertyChanged(() => TaskVM.StoredStepForRestart);
					}

					RaisePropertyChanged(() => IsActive);
					RaisePropertyChanged(() => Parameters);
					RaisePropertyChanged(() => Duration);
					RaisePropertyChanged(() => NumberOfSteps);
					RaisePropertyChanged(() => IntervalMultiplier);
					RaisePropertyChanged(() => NthStepToSave);
					RaisePropertyChanged(() => TabFatigueIntervalVisibility);
					RaisePropertyChanged(() => TabEigenvalueVisibility);
					RaisePropertyChanged(() => TabConstructionProcessVisibility);
				}
			}
		}

		public string DefaultTimeUnit => Interval.DefaultTimeUnit;

		public string TimeUnit
		{
			get { return Interval.TimeUnit; }
			// The task function's horizontal series takes the new unit first, so
			// GenerateCourseFunctionWithRefresh runs with that unit already set. The start-time
			// headers of construction definitions include TimeUnit, so they are raised too.
			set
			{
				if (Interval.TimeUnit != value)
				{
					Interval.TimeUnit = value;
					TaskVM.Function.HorizontalSeries.Unit = value;
					TaskVM.GenerateCourseFunctionWithRefresh();

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "TimeUnit", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => StepDuration);
					RaisePropertyChanged(() => StartTime);
					RaisePropertyChanged(() => TimeUnit);
					RaisePropertyChanged(() => ConstructionDefinitionAbsStartTimeHeader);
					RaisePropertyChanged(() => ConstructionDefinitionRelStartTimeHeader);
				}
			}
		}

		public string DurationUnit
		{
			get { return Interval.DurationUnit; }
			// Only Duration and StepDuration are re-read here; unlike the Duration setter, no
			// start times are recomputed and no course function is regenerated.
			set
			{
				if (Interval.DurationUnit != value)
				{
					Interval.DurationUnit = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(Interval, "DurationUnit", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => Duration);
					RaisePropertyChanged(() => StepDuration);
					RaisePropertyChanged(() => DurationUnit);
				}
			}
		}

		/// <summary>
		/// Duration divided by NumberOfSteps, e.g. 10 over 4 steps gives 2.5. A zero or negative
		/// step count gives 0 instead of a division by zero. Because the value is derived, the
		/// setters of Duration, NumberOfSteps, DurationUnit and TimeUnit raise it.
		/// </summary>
		public double StepDuration
		{
			get
			{
				if (NumberOfSteps <= 0)
					return 0.0;

				return Duration / NumberOfSteps;
			}
		}

		/// <summary>
		/// Also raised by the NumberOfSteps, Duration and IntegrationTimeUnit setters, so bindings
		/// re-read it after any of them changes.
		/// </summary>
		public double IntegrationTime
		{
			get { return Interval.IntegrationTime; }
			set
			{
				if (Interval.IntegrationTime != value)
				{
					Interval.IntegrationTime = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "IntegrationTime", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => IntegrationTime);
				}
			}
		}

		public string IntegrationTimeUnit
		{
			get { return Interval.IntegrationTimeUnit; }
			set
			{
				if (Interval.IntegrationTimeUnit != value)
				{
					Interval.IntegrationTimeUnit = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "IntegrationTimeUnit", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => IntegrationTime);
					RaisePropertyChanged(() => IntegrationTimeUnit);
				}
			}
		}

		/// <summary>
		/// Step range read from the model; the NumberOfSteps setter raises both FirstStep and
		/// LastStep after the count changes.
		/// </summary>
		public int FirstStep => Interval.FirstStep;

		public int LastStep => Interval.LastStep;

		public int NumberOfSteps
		{
			get { return Interval.NumberOfSteps; }
			// SetNumberOfSteps also assigns through this setter, so a step count computed from
			// fatigue cycles is scripted and regenerates the course function just like a typed
			// value. The names raised afterwards, including the task-level NumberOfSteps, Duration
			// and EndTimeInpUnits on TaskVM.Task, make their bindings re-read.
			set
			{
				if (Interval.NumberOfSteps != value)
				{
					Interval.NumberOfSteps = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(Interval, "NumberOfSteps", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					if (TaskVM != null && TaskVM.NumberOfIntervals > 0)
						TaskVM.GenerateCourseFunctionWithRefresh();

					RaisePropertyChanged(() => IntegrationTime);
					RaisePropertyChanged(() => FirstStep);
					RaisePropertyChanged(() => LastStep);
					RaisePropertyChanged(() => StepDuration);
					RaisePropertyChanged(() => StepMultiplier);
					RaisePropertyChanged(() => IntervalMultiplier);
					TaskVM.RaisePropertyChanged(() => TaskVM.StoredStepForRestart);
					RaisePropertyChanged(() => NumberOfSteps);
					TaskVM.Task.RaisePropertyChanged(() => TaskVM.Task.NumberOfSteps);
					TaskVM.Task.RaisePropertyChanged(() => TaskVM.Task.Duration);
					TaskVM.Task.RaisePropertyChanged(() => TaskVM.Task.EndTimeInpUnits);
				}
			}
		}

		public double StartTime => Interval.StartTime;

		/// <summary>
		/// StartTime plus Duration, e.g. 5 + 2.5 = 7.5. StartTime comes from the model and is
		/// refreshed by TaskVM.UpdateStartTimes.
		/// </summary>
		public double EndTime => (StartTime + Duration);

		public double Duration
		{
			get { return Interval.Duration; }
			// After UpdateStartTimes, the construction definition rows of every interval in the
			// task, not only this one, have AbsoluteStartTime and RelativeStartTime raised.
			// Recomputed start times can affect any interval, so all rows are refreshed.
			set
			{
				if (Interval.Duration != value)
				{
					Interval.Duration = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "Duration", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					if (TaskVM != null && TaskVM.NumberOfIntervals > 0)
					{
						TaskVM.UpdateStartTimes();
						TaskVM.GenerateCourseFunctionWithRefresh();
						foreach (var iVM in TaskVM.IntervalVMs)
						{
							foreach (var cDefVM in iVM.IntervalConstructionDefinitionVMs)
							{
								cDefVM.RaisePropertyChanged("AbsoluteStartTime");
								cDefVM.RaisePropertyChanged("RelativeStartTime");
							}
						}
					}

					RaisePropertyChanged(() => StepDuration);
					TaskVM.Task.RaisePropertyChanged(() => TaskVM.Task.Duration);
					TaskVM.Task.RaisePropertyChanged(() => TaskVM.Task.EndTimeInpUnits);
					RaisePropertyChanged(() => IntegrationTime);
					RaisePropertyChanged(() => StartTime);
					RaisePropertyChanged(() => EndTime);
					RaisePropertyChanged(() => Duration);
				}
			}
		}

		public bool ActivateTimeDefinition
		{
			get
			{
				// Outside Dynamic analysis this always reads true, whatever flag is stored in the
				// model.
				return PreProject.Instance.AnalysisType == AtenaStudio.Common.AnalysisType.Dynamic
					? Interval.ActivateTimeDefinition
					: true;
			}

			// The comparison uses this interval's stored flag, but the new value is written to
			// every interval in TaskVM.Task.Intervals, each with its own script. The flag
			// therefore stays uniform across the task.
			set
			{
				if (Interval.ActivateTimeDefinition != value)
				{
					foreach (var intrv in TaskVM.Task.Intervals)
					{
						intrv.ActivateTimeDefinition = value;
						var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(intrv, "ActivateTimeDefinition", (object)value));
						ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
					}
					RaisePropertyChanged(() => ActivateTimeDefinition);
					RaisePropertyChanged(() => TimeDefinitionVisibility);
					RaisePropertyChanged(() => TimeLinearDefinitionVisibility);
					RaisePropertyChanged(() => TimeFunctionDefinitionVisibility);
				}
			}
		}

		public bool TimeDefinitionByFunction
		{
			get { return Interval.TimeDefinitionByFunction; }
			set
			{
				if (Interval.TimeDefinitionByFunction != value)
				{
					Interval.TimeDefinitionByFunction = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "TimeDefinitionByFunction", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
					RaisePropertyChanged(() => TimeDefinitionByFunction);
					RaisePropertyChanged(() => TimeLinearDefinitionVisibility);
					RaisePropertyChanged(() => TimeFunctionDefinitionVisibility);
				}
			}
		}

		public bool MultiplierDefinitionByFunction
		{
			get { return Interval.MultiplierDefinitionByFunction; }
			set
			{
				// Each load case row re-reads FinalMultiplier and IntervalMultiplier after the
				// switch between linear and function-based multiplier, and the course function is
				// regenerated while the task has intervals.
				if (Interval.MultiplierDefinitionByFunction != value)
				{
					Interval.MultiplierDefinitionByFunction = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "MultiplierDefinitionByFunction", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					if (TaskVM != null && TaskVM.NumberOfIntervals > 0)
						TaskVM.GenerateCourseFunctionWithRefresh();

					RaisePropertyChanged(() => MultiplierDefinitionByFunction);
					RaisePropertyChanged(() => NumberOfSteps);
					RaisePropertyChanged(() => StepDuration);
					RaisePropertyChanged(() => MultiplierLinearDefinitionVisibility);
					RaisePropertyChanged(() => MultiplierFunctionDefinitionVisibility);

					foreach (var loadCase in IntervalLoadCaseVMs)
					{
						loadCase.RaisePropertyChanged(() => loadCase.FinalMultiplier);
						loadCase.RaisePropertyChanged(() => loadCase.IntervalMultiplier);

					}
				}
			}
		}

		/// <summary>
		/// Filled by SetAvailableFunctions with the current function first; stays null while the
		/// interval has no time function.
		/// </summary>
		public AmFunction[] AvailableFunctionsForTime { get; private set; }

		public AmFunction FunctionForTime
		{
			get { return Interval.FunctionForTime; }
			set
			{
				// A null value is ignored, so a selector cannot clear the function. The three
				// FunctionFor* setters share this pattern: assign, call Interval.UpdateLinkIds,
				// then script with the function object itself as the value.
				if ((Interval.FunctionForTime != value) && (value != null))
				{
					Interval.FunctionForTime = value;
					Interval.UpdateLinkIds();

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "FunctionForTime", value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => FunctionForTime);
				}
			}
		}

		public AmFunction[] AvailableFunctionsForMultiplier { get; private set; }

		public AmFunction FunctionForMultiplier
		{
			get { return Interval.FunctionForMultiplier; }
			set
			{
				if ((Interval.FunctionForMultiplier != value) && (value != null))
				{
					Interval.FunctionForMultiplier = value;
					Interval.UpdateLinkIds();

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "FunctionForMultiplier", value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => FunctionForMultiplier);
				}
			}
		}

		public AmFunction[] AvailableFunctionsForCycles { get; private set; }

		public AmFunction FunctionForCycles
		{
			get { return Interval.FunctionForCycles; }
			set
			{
				if ((Interval.FunctionForCycles != value) && (value != null))
				{
					Interval.FunctionForCycles = value;
					Interval.UpdateLinkIds();

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "FunctionForCycles", value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => FunctionForCycles);
				}
			}
		}

		public bool ActivateStepMultiplier
		{
			get { return Interval.ActivateStepMultiplier; }
			set
			{
				// This setter and ActivateIntervalMultiplier's each raise both names, so the bound
				// controls re-read both flags from the model after either one changes.
				if (Interval.ActivateStepMultiplier != value)
				{
					Interval.ActivateStepMultiplier = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "ActivateStepMultiplier", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => ActivateStepMultiplier);
					RaisePropertyChanged(() => ActivateIntervalMultiplier);
				}
			}
		}

		public bool ActivateIntervalMultiplier
		{
			get { return Interval.ActivateIntervalMultiplier; }
			set
			{
				if (Interval.ActivateIntervalMultiplier != value)
				{
					Interval.ActivateIntervalMultiplier = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "ActivateIntervalMultiplier", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => ActivateIntervalMultiplier);
					RaisePropertyChanged(() => ActivateStepMultiplier);
				}
			}
		}

		public double StepMultiplier
		{
			get { return Interval.StepMultiplier; }
			set
			{
				if (Interval.StepMultiplier != value)
				{
					Interval.StepMultiplier = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "StepMultiplier", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => IntervalMultiplier);
					RaisePropertyChanged(() => StepMultiplier);
				}
			}
		}

		public double IntervalMultiplier
		{
			get { return Interval.IntervalMultiplier; }
			set
			{
				// The StepMultiplier and IntervalMultiplier setters raise each other's name too.
				// Only this one also regenerates the course function and makes each load case row
				// re-read its multipliers.
				if (Interval.IntervalMultiplier != value)
				{
					Interval.IntervalMultiplier = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "IntervalMultiplier", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					if (TaskVM != null && TaskVM.NumberOfIntervals > 0)
						TaskVM.GenerateCourseFunctionWithRefresh();

					RaisePropertyChanged(() => StepMultiplier);
					RaisePropertyChanged(() => IntervalMultiplier);

					foreach (var loadCase in IntervalLoadCaseVMs)
					{
						loadCase.RaisePropertyChanged(() => loadCase.FinalMultiplier);
						loadCase.RaisePropertyChanged(() => loadCase.IntervalMultiplier);

					}
				}
			}
		}

		public SavingMode SavingMode
		{
			get { return Interval.SavingMode; }
			set
			{
				// The NthStepToSave input is shown only in SaveEachNthPlusLastOne mode, so
				// NthStepVisibility is raised along with the mode.
				if (Interval.SavingMode != value)
				{
					Interval.SavingMode = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "SavingMode", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => NthStepVisibility);
					RaisePropertyChanged(() => SavingMode);
				}
			}
		}

		public int NthStepToSave
		{
			get { return Interval.NthStepToSave; }
			set
			{
				if (Interval.NthStepToSave != value)
				{
					Interval.NthStepToSave = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "NthStepToSave", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => NthStepToSave);
				}
			}
		}

		public FatigueInterval FatigueInterval
		{
			get { return Interval.FatigueInterval; }
			set
			{
				// Automatic recomputes NumberOfSteps from the cycle step counts and forces linear
				// multiplier definition. Each goes through its own setter and is scripted
				// separately after this edit. That path dereferences FunctionForCycles, so it must
				// be set. No and UserDefined write 0 straight into the tab-index field, and
				// SelectedTabIndex is raised afterwards for every value.
				if (Interval.FatigueInterval != value)
				{
					Interval.FatigueInterval = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "FatigueInterval", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					if (value == FatigueInterval.Automatic)
					{
						SetNumberOfSteps();
						MultiplierDefinitionByFunction = false;
					}
					else if (value == FatigueInterval.No || value == FatigueInterval.UserDefined)
						_selectedTabIndex = 0;

					RaisePropertyChanged(() => SelectedTabIndex);
					RaisePropertyChanged(() => TabFatigueIntervalVisibility);
					RaisePropertyChanged(() => AutomaticFatigueVisibility);
					RaisePropertyChanged(() => FatigueInterval);
					RaisePropertyChanged(() => DefinitionByFunctionEnabled);
					// NumberOfStepsEnabled and DefinitionByFunctionEnabled depend only on
					// FatigueInterval, so this setter is the one place they are raised.
					RaisePropertyChanged(() => NumberOfStepsEnabled);

				}
			}
		}

		public int NumberOfFatigueCycles
		{
			get { return Interval.NumberOfFatigueCycles; }
			set
			{
				if (Interval.NumberOfFatigueCycles != value)
				{
					Interval.NumberOfFatigueCycles = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "NumberOfFatigueCycles", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => NumberOfFatigueCycles);
				}
			}
		}

		public double FatigueCodLoadCoeff
		{
			get { return Interval.FatigueCodLoadCoeff; }
			set
			{
				if (Interval.FatigueCodLoadCoeff != value)
				{
					Interval.FatigueCodLoadCoeff = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "FatigueCodLoadCoeff", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => FatigueCodLoadCoeff);

				}
			}
		}
		#region Cycles Functions

		ICommand _functionCyclesCommand;
		ICommand _generateCyclesCommand;

		public ICommand FunctionCyclesCommand => _functionCyclesCommand;

		public ICommand GenerateCyclesCommand => _generateCyclesCommand;

		/// <summary>
		/// NumStepLoad, NumStepUnload and NumStepApply each recompute NumberOfSteps through
		/// SetNumberOfSteps after their own script, whatever FatigueInterval is set to.
		/// </summary>
		public int NumStepLoad
		{
			get { return Interval.NumStepLoad; }
			set
			{
				if (Interval.NumStepLoad != value)
				{
					Interval.NumStepLoad = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "NumStepLoad", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					SetNumberOfSteps();
					RaisePropertyChanged(() => NumStepLoad);
				}
			}
		}

		public int NumStepUnload
		{
			get { return Interval.NumStepUnload; }
			set
			{
				if (Interval.NumStepUnload != value)
				{
					Interval.NumStepUnload = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "NumStepUnload", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					SetNumberOfSteps();
					RaisePropertyChanged(() => NumStepUnload);
				}
			}
		}

		public int NumStepApply
		{
			get { return Interval.NumStepApply; }
			set
			{
				if (Interval.NumStepApply != value)
				{
					Interval.NumStepApply = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "NumStepApply", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					SetNumberOfSteps();
					RaisePropertyChanged(() => NumStepApply);
				}
			}
		}

		public FatigueMode FatigueApply
		{
			get { return Interval.FatigueApply; }
			set
			{
				if (Interval.FatigueApply != value)
				{
					Interval.FatigueApply = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "FatigueApply", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => FatigueApply);
				}
			}
		}

		#endregion

		/// <summary>
		/// Clearing the flag hides the eigenvalue tab, so the tab index field is reset to 0 before
		/// SelectedTabIndex and the visibility are raised.
		/// </summary>
		public bool Eigenvalue
		{
			get { return Interval.Eigenvalue; }
			set
			{
				if (Interval.Eigenvalue != value)
				{
					Interval.Eigenvalue = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "Eigenvalue", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					if (!value)
						_selectedTabIndex = 0;

					RaisePropertyChanged(() => SelectedTabIndex);
					RaisePropertyChanged(() => TabEigenvalueVisibility);
					RaisePropertyChanged(() => Eigenvalue);
				}
			}
		}

		/// <summary>
		/// The eigenvalue settings from here on follow the plain pattern: write to the model,
		/// script with the property's name as the string key, and raise that one name.
		/// </summary>
		public int NumberOfEigenvalues
		{
			get { return Interval.NumberOfEigenvalues; }
			set
			{
				if (Interval.NumberOfEigenvalues != value)
				{
					Interval.NumberOfEigenvalues = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "NumberOfEigenvalues", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => NumberOfEigenvalues);
				}
			}
		}

		public double MaxEigenvalError
		{
			get { return Interval.MaxEigenvalError; }
			set
			{
				if (Interval.MaxEigenvalError != value)
				{
					Interval.MaxEigenvalError = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "MaxEigenvalError", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => MaxEigenvalError);
				}
			}
		}

		public int MaxNumberSubspaceIterations
		{
			get { return Interval.MaxNumberSubspaceIterations; }
			set
			{
				if (Interval.MaxNumberSubspaceIterations != value)
				{
					Interval.MaxNumberSubspaceIterations = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "MaxNumberSubspaceIterations", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => MaxNumberSubspaceIterations);
				}
			}
		}

		public bool SturmSequence
		{
			get { return Interval.SturmSequence; }
			set
			{
				if (Interval.SturmSequence != value)
				{
					Interval.SturmSequence = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "SturmSequence", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => SturmSequence);
				}
			}
		}

		public int MaxNumberJacobiIterations
		{
			get { return Interval.MaxNumberJacobiIterations; }
			set
			{
				if (Interval.MaxNumberJacobiIterations != value)
				{
					Interval.MaxNumberJacobiIterations = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "MaxNumberJacobiIterations", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => MaxNumberJacobiIterations);
				}
			}
		}

		public int NumberProjectionVectors
		{
			get { return Interval.NumberProjectionVectors; }
			set
			{
				if (Interval.NumberProjectionVectors != value)
				{
					Interval.NumberProjectionVectors = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "NumberProjectionVectors", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => NumberProjectionVectors);
				}
			}
		}

		public double ShiftEigenvalues
		{
			get { return Interval.ShiftEigenvalues; }
			set
			{
				if (Interval.ShiftEigenvalues != value)
				{
					Interval.ShiftEigenvalues = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "ShiftEigenvalues", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => ShiftEigenvalues);
				}
			}
		}

		public bool NormalizeEigenvectors
		{
			get { return Interval.NormalizeEigenvectors; }
			set
			{
				if (Interval.NormalizeEigenvectors != value)
				{
					Interval.NormalizeEigenvectors = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "NormalizeEigenvectors", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => NormalizeEigenvectors);
				}
			}
		}

		private int _selectedTabIndex;

		/// <summary>
		/// The fatigue, eigenvalue and construction setters write the backing field directly and
		/// then raise this name themselves.
		/// </summary>
		public int SelectedTabIndex
		{
			get { return _selectedTabIndex; }
			set
			{
				if (_selectedTabIndex != value)
				{
					_selectedTabIndex = value;
					RaisePropertyChanged(() => SelectedTabIndex);
				}
			}
		}

		#region Construction process

		public bool ConstructionProcess
		{
			get { return Interval.ConstructionProcess; }
			set
			{
				if (Interval.ConstructionProcess != value)
				{
					Interval.ConstructionProcess = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "ConstructionProcess", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					if (!value)
						_selectedTabIndex = 0;

					RaisePropertyChanged(() => SelectedTabIndex);
					RaisePropertyChanged(() => TabConstructionProcessVisibility);
					RaisePropertyChanged(() => ConstructionProcess);
				}
			}
		}
		/// <summary>
		/// Later intervals read this flag when they rebuild their definition lists in
		/// UpdateIntervalConstructionDefinitionVMs: only intervals with it set pass their rows on.
		/// </summary>
		public bool ConstructionDefinition
		{
			get { return Interval.ConstructionDefinition; }
			set
			{
				if (Interval.ConstructionDefinition != value)
				{
					Interval.ConstructionDefinition = value;

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "ConstructionDefinition", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					if (!value)
						_selectedTabIndex = 0;

					RaisePropertyChanged(() => SelectedTabIndex);
					RaisePropertyChanged(() => TabConstructionDefinitionVisibility);
					RaisePropertyChanged(() => ConstructionDefinition);
				}
			}
		}

		#endregion

		#region Transport

		/// <summary>
		/// Turning this on removes the temperature-type row, while turning OnlyTemperature or
		/// OnlyMoisture on inserts one; turning any of the three off changes no rows. All three
		/// names are raised together so the options re-read from the model.
		/// </summary>
		public bool TemperatureAndMoisture
		{
			get { return Interval.TemperatureAndMoisture; }
			set
			{
				if (Interval.TemperatureAndMoisture != value)
				{
					Interval.TemperatureAndMoisture = value;
					// The row change reaches both the view model collection and the model list. It
					// is not scripted on its own; only the flag change below is recorded.
					if (value)
						RemoveTransportLC();

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "TemperatureAndMoisture", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => TemperatureAndMoisture);
					RaisePropertyChanged(() => OnlyTemperature);
					RaisePropertyChanged(() => OnlyMoisture);

				}
			}
		}

		public bool OnlyTemperature
		{
			get { return Interval.OnlyTemperature; }
			set
			{
				if (Interval.OnlyTemperature != value)
				{
					Interval.OnlyTemperature = value;
					if (value)
						InsertTransportLC();

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "OnlyTemperature", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => OnlyTemperature);
					RaisePropertyChanged(() => OnlyMoisture);
					RaisePropertyChanged(() => TemperatureAndMoisture);
				}
			}
		}

		public bool OnlyMoisture
		{
			get { return Interval.OnlyMoisture; }
			set
			{
				if (Interval.OnlyMoisture != value)
				{
					Interval.OnlyMoisture = value;
					if (value)
						InsertTransportLC();

					var script = IntervalEditCommand.Instance.ToScript(Tuple.Create(this.Interval, "OnlyMoisture", (object)value));
					ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

					RaisePropertyChanged(() => OnlyMoisture);
					RaisePropertyChanged(() => OnlyTemperature);
					RaisePropertyChanged(() => TemperatureAndMoisture);

				}
			}
		}
		#endregion

		/// <summary>
		/// In Automatic fatigue mode SetNumberOfSteps computes the step count and the multiplier is
		/// forced to linear. Both inputs are therefore disabled.
		/// </summary>
		public bool NumberOfStepsEnabled
		{
			get
			{
				return !(this.FatigueInterval == FatigueInterval.Automatic);
			}
		}

		public bool DefinitionByFunctionEnabled
		{
			get
			{
				return !(this.FatigueInterval == FatigueInterval.Automatic);
			}
		}

		/// <summary>
		/// Replaces LoadCaseList with the load cases that are neither Restart nor Temperature and
		/// are not yet used by a row, matched by Id, then restores the selection by position.
		/// Example: with index 2 of 5 selected, adding that load case leaves 4, and index 2 now
		/// holds the former fourth candidate. If the list shrinks below the old index, the last
		/// item is chosen. With no prior selection the first is chosen, and with an empty list the
		/// selection is null.
		/// </summary>
		void UpdateLoadCaseList()
		{
			// The position is taken from the old list before it is replaced, since
			// SelectedLoadCase may no longer be in the new one.
			var selectedLoadCaseIndex = (SelectedLoadCase != null)
				? LoadCaseList.IndexOf(SelectedLoadCase)
				: -1;

			LoadCaseList = new List<AmLoadCase>();
			foreach (var lc in DataCenter.Instance.AmLoadCases.Values
										 .Where(t => t.LoadType != LoadType.Restart)
										 .Where(t => t.LoadType != LoadType.Temperature))
			{
				if (IntervalLoadCaseVMs.Where(l => l.LoadCase.Id == lc.Id)
									   .FirstOrDefault() == null)
				{
					LoadCaseList.Add(lc);
				}
			}

			if (selectedLoadCaseIndex > -1)
			{
				if (selectedLoadCaseIndex < LoadCaseList.Count)
					SelectedLoadCase = LoadCaseList[selectedLoadCaseIndex];
				else
					SelectedLoadCase = LoadCaseList.LastOrDefault();
			}
			else
				SelectedLoadCase = LoadCaseList.FirstOrDefault();

			// The list object itself is new, so bindings and all three load-case commands are
			// refreshed.
			RaisePropertyChanged(() => LoadCaseList);
			RaisePropertyChanged(() => SelectedLoadCase);
			RaisePropertyChanged(() => SelectedLoadCaseEnabled);

			AddLoadCaseCommand.RaiseCanExecuteChanged();
			AddAllLoadCasesCommand.RaiseCanExecuteChanged();
			DeleteLoadCaseCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Fires for every add, insert or remove on IntervalLoadCaseVMs, so AddAllLoadCasesExecute
		/// and multi-row deletes validate and regenerate once per row.
		/// </summary>
		void LoadCases_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			TaskVM.ValidateIntervals();
			TaskVM.GenerateCourseFunctionWithRefresh();
		}

		/// <summary>
		/// Steps per cycle are NumStepLoad + NumStepUnload + NumStepApply, multiplied by the number
		/// of horizontal values in FunctionForCycles. Example: 3 + 2 + 1 = 6 with a function of 4
		/// points gives 24 steps. The result is assigned through NumberOfSteps, so it is scripted
		/// and regenerates the course function. FunctionForCycles must not be null.
		/// </summary>
		void SetNumberOfSteps()
		{
			NumberOfSteps = (NumStepLoad + NumStepUnload + NumStepApply)
							* (this.FunctionForCycles.HorizontalSeries.Values.Count());
		}


		/// <summary>
		/// Returns true as soon as one material matching both literal prototype strings has an
		/// element type with at least one point, curve, surface or solid assigned. Returns false
		/// when no such material is used by any geometry.
		/// </summary>
		public Boolean CheckFatigueMaterials()
		{
			var list = DataCenter.Instance.Materials.Where(m =>
																(m.Prototype == "CC3DNonLinCementitious2") &&
																(m.Parameters["Material_Prototype"].GetValue().ToString() == "CC3DNonLinCementitious2Fatigue")
																).ToList();
			foreach (Material material in list)
			{
				if (material.ElementTypes.Count() > 0)
				{
					foreach (ElementType elementType in material.ElementTypes)
					{
						if ((elementType.Points.Count() > 0) || ((elementType.Curves.Count() > 0) || (elementType.Surfaces.Count() > 0) || (elementType.Solids.Count() > 0)))
						{
							return true;

						}
					}

				}
			}

			return false;
		}

		/// <summary>
		/// Exposes the interval through ActiveState.TemplatedObject while the generator dialog is
		/// open; it is reset to null on every exit, including the early return below.
		/// </summary>
		private void generateCyclesExecute(object param)
		{
			ActiveState.TemplatedObject = Interval;
			var cycleGenVM = new TemplateSubGenerateViewModel<AmInterval>(Interval.GenerateIntervalParameter);

			using (var w = new TemplateSubGenerateWindow<AmInterval>(cycleGenVM))
			{
				// The available sub-generators are saved so Cancel can restore them. The currently
				// selected sub-generator's on-change functions run once before the dialog is
				// shown.
				cycleGenVM.SaveAvailableSubGenerators();
				var key = TemplatesManager.GetGenOrSubGenKey(cycleGenVM.Prototype, cycleGenVM.SelectedSubGenerator);
				var subgen = cycleGenVM.ParentObjectWithSubGenerators.SubGenerators[key];
				subgen.ExecuteOnChangeFunctions();

				// The inner batch is opened before the dialog. It is ended on a successful run and
				// cancelled on Cancel or on a missing sub-generator, so the scripts from the run
				// are collected in that batch.
				ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();

				// If everything is fine, then script and execute the commands
				if (w.ShowDialog() == true)
				{
					// The key is rebuilt after the dialog because SelectedSubGenerator can differ
					// from the one used to build the key before it.
					key = TemplatesManager.GetGenOrSubGenKey(cycleGenVM.ParentObject.Prototype, cycleGenVM.SelectedSubGenerator);
					// If the chosen sub-generator is not found, the inner batch is cancelled, the
					// sub-generators are restored and TemplatedObject is cleared before returning.
					if (FindHelper.TryFindEntity(key, cycleGenVM.ParentObjectWithSubGenerators.SubGenerators, out subgen, MessageDisplayType.MLCenter) == false)
					{
						ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
						cycleGenVM.RestoreAvailableSubGenerators();
						ActiveState.TemplatedObject = null;
						return;
					}

					// The chosen generator's name is stored on the interval's generator parameter
					// before the run command executes. Every bound property is then re-raised,
					// since the run can change many interval values.
					Interval.GenerateIntervalParameter.GeneratorName = subgen.Name;
					IntervalSubGeneratorRunCommand.Instance.Execute(Tuple.Create(cycleGenVM.ParentObject, subgen));
					UpdateAllProperties();

					ScriptManager.Instance.ScriptHistory.EndInnerBatchScript();
				}
				else
				{
					ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
					cycleGenVM.RestoreAvailableSubGenerators();
				}
			}
			ActiveState.TemplatedObject = null;
		}

		/// <summary>
		/// For each slot that has a current function, the choices are other functions that start at
		/// a horizontal value of at least 0, share its horizontal quantity, and have exactly one
		/// vertical series of the same quantity. The current function is inserted first. Example:
		/// current F1 with matching F3 and F7 gives [F1, F3, F7]. A slot whose function is null
		/// keeps its previous array.
		/// </summary>
		void SetAvailableFunctions()
		{
			List<AmFunction> funcs;

			if (FunctionForTime != null)
			{
				funcs = DataCenter.Instance.AmFunctions
										   .Where(f => f.Id != FunctionForTime.Id)
										   .Where(f => f.HorizontalSeries.Quantity == FunctionForTime.HorizontalSeries.Quantity)
										   .Where(f => f.HorizontalSeries.Values.First() >= 0.0)
										   .Where(f => f.VerticalSeries.Count == 1)
										   .Where(f => f.VerticalSeries[0].Quantity == FunctionForTime.VerticalSeries[0].Quantity)
										   .ToList();
				funcs.Insert(0, FunctionForTime);
				AvailableFunctionsForTime = funcs.ToArray();
			}

			if (FunctionForMultiplier != null)
			{
				funcs = DataCenter.Instance.AmFunctions
										   .Where(f => f.Id != FunctionForMultiplier.Id)
										   .Where(f => f.HorizontalSeries.Quantity == FunctionForMultiplier.HorizontalSeries.Quantity)
										   .Where(f => f.HorizontalSeries.Values.First() >= 0.0)
										   .Where(f => f.VerticalSeries.Count == 1)
										   .Where(f => f.VerticalSeries[0].Quantity == FunctionForMultiplier.VerticalSeries[0].Quantity)
										   .ToList();
				funcs.Insert(0, FunctionForMultiplier);
				AvailableFunctionsForMultiplier = funcs.ToArray();
			}

			if (FunctionForCycles != null)
			{
				funcs = DataCenter.Instance.AmFunctions
										   .Where(f => f.Id != FunctionForCycles.Id)
										   .Where(f => f.HorizontalSeries.Quantity == FunctionForCycles.HorizontalSeries.Quantity)
										   .Where(f => f.HorizontalSeries.Values.First() >= 0.0)
										   .Where(f => f.VerticalSeries.Count == 1)
										   .Where(f => f.VerticalSeries[0].Quantity == FunctionForCycles.VerticalSeries[0].Quantity)
										   .ToList();
				funcs.Insert(0, FunctionForCycles);
				AvailableFunctionsForCycles = funcs.ToArray();
			}
		}

		ICommand _multiplierFunctionCommand, _timeFunctionCommand;

		/// <summary>
		/// Opens the function editor for the time function, passing 1, while the multiplier and
		/// cycles variants pass 2 and 3. When ExecuteSuccess is false, all three available-function
		/// arrays are rebuilt.
		/// </summary>
		private void functionTimeExecute(object param)
		{
			FunctionEditDialogCommand.Instance.Execute(Tuple.Create(FunctionForTime, Interval, 1, false));
			if (FunctionEditDialogCommand.Instance.ExecuteSuccess == false)
				SetAvailableFunctions();
		}

		/// <summary>
		/// On success the course function is regenerated; on failure only the available-function
		/// arrays are rebuilt.
		/// </summary>
		private void functionMultiplierExecute(object param)
		{
			FunctionEditDialogCommand.Instance.Execute(Tuple.Create(FunctionForMultiplier, Interval, 2, false));
			if (FunctionEditDialogCommand.Instance.ExecuteSuccess == false)
				SetAvailableFunctions();
			else
				TaskVM.GenerateCourseFunctionWithRefresh();
		}

		/// <summary>
		/// On success the step count is recomputed from the edited cycles function's number of
		/// points (see SetNumberOfSteps).
		/// </summary>
		private void functionCyclesExecute(object param)
		{
			FunctionEditDialogCommand.Instance.Execute(Tuple.Create(FunctionForCycles, Interval, 3, false));
			if (FunctionEditDialogCommand.Instance.ExecuteSuccess == false)
				SetAvailableFunctions();
			else
				SetNumberOfSteps();
		}

		/// <summary>
		/// This method and the two below apply one action to each load case row of this interval.
		/// </summary>
		public void AddFunctionToAllIntervalLCs(AmFunction function)
		{
			foreach (var item in IntervalLoadCaseVMs)
			{
				item.AddFunctionILCVM(function);
			}
		}

		public void RefreshFunctionNamesInAllILCs()
		{
			foreach (var item in IntervalLoadCaseVMs)
			{
				// Rows without a function view model are skipped by the null-conditional call.
				item.FunctionILCVM?.RaisePropertyChanged("Name");
			}
		}


		public void SetupAvailableFunctionsInAllIntervalILCs()
		{
			foreach (var item in IntervalLoadCaseVMs)
			{
				item.SetupAvailableFunctions();
			}
		}

		/// <summary>
		/// Takes the first Temperature-type load case in the data center and puts its row at
		/// position 0 of both the view model collection and the model list, keeping the two in the
		/// same order. Nothing is added when a temperature row already exists, so turning on
		/// OnlyTemperature and then OnlyMoisture yields one row. The insert raises
		/// CollectionChanged, which revalidates and regenerates.
		/// </summary>
		void InsertTransportLC()
		{
			var TransportLC = DataCenter.Instance.AmLoadCases.
				FirstOrDefault(t => t.LoadType == LoadType.Temperature);
			var ilTransportLC = new AmIntervalLoadCaseViewModel(this, TransportLC);
			if (!IntervalLoadCaseVMs.Any(vm => vm.LoadCase.LoadType == LoadType.Temperature))
			{
				IntervalLoadCaseVMs.Insert(0, ilTransportLC);
				Interval.IntervalLoadCases.Insert(0, ilTransportLC.IntervalLoadCase);
				RaisePropertyChanged(() => IntervalLoadCaseVMs);
			}
		}

		/// <summary>
		/// Removes the first temperature row from both the view model collection and the model
		/// list; with none present, nothing changes.
		/// </summary>
		void RemoveTransportLC()
		{
			if(IntervalLoadCaseVMs.FirstOrDefault(t => t.LoadCase.LoadType == LoadType.Temperature) !=null)
			{
				var TransportLC = IntervalLoadCaseVMs.
				FirstOrDefault(t => t.LoadCase.LoadType == LoadType.Temperature);

				IntervalLoadCaseVMs.Remove(TransportLC);
				Interval.IntervalLoadCases.Remove(TransportLC.IntervalLoadCase);
				RaisePropertyChanged(() => IntervalLoadCaseVMs);
			}
		}

		public ICommand MultiplierFunctionCommand => _multiplierFunctionCommand;

		public ICommand TimeFunctionCommand => _timeFunctionCommand;

		#region LoadCaseList Command

		public RelayCommand AddLoadCaseCommand { get; set; }

		/// <summary>
		/// Any parameter that is not an AmLoadCase, including null, does nothing. The row is
		/// appended to both lists, then selected, which regenerates the course function.
		/// LoadCaseList is then rebuilt so the added load case is no longer offered, and the add is
		/// scripted before all intervals are revalidated.
		/// </summary>
		public void AddLoadCaseExecute(object param)
		{
			var lc = param as AmLoadCase;
			if (lc != null)
			{
				var ilVM = new AmIntervalLoadCaseViewModel(this, lc);
				IntervalLoadCaseVMs.Add(ilVM);
				Interval.IntervalLoadCases.Add(ilVM.IntervalLoadCase);
				
				SelectedIntervalLoadCaseVM = ilVM;
				UpdateLoadCaseList();

				var script = IntervalLoadCasesAddCommand.Instance.ToScript(ilVM.IntervalLoadCase);
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

				TaskVM.ValidateIntervals();
			}
		}

		/// <summary>
		/// Enabled by SelectedLoadCase, not by the command parameter that Execute uses.
		/// </summary>
		public Boolean AddLoadCaseCanExecute(object param) => (SelectedLoadCase != null);

		#endregion

		#region AddAllLoadCasesCommand

		public RelayCommand AddAllLoadCasesCommand { get; set; }

		/// <summary>
		/// The parameter must be a boxed bool; it becomes IsActive on every new row. One row per
		/// offered load case is appended to both lists, and all of them are recorded in a single
		/// IntervalLoadCasesAddCommand script. The loop reads LoadCaseList, which
		/// UpdateLoadCaseList replaces only after the loop, so the iteration is not disturbed.
		/// </summary>
		public void AddAllLoadCasesExecute(object param)
		{
			var isLoadActive = (bool)param;
			var intLCls = new List<AmIntervalLoadCase>();

			foreach (var lc in LoadCaseList)
			{
				var ilVM = new AmIntervalLoadCaseViewModel(this, lc);
				ilVM.IsActive = isLoadActive;
				IntervalLoadCaseVMs.Add(ilVM);
				Interval.IntervalLoadCases.Add(ilVM.IntervalLoadCase);

				intLCls.Add(ilVM.IntervalLoadCase);
			}

			var script = IntervalLoadCasesAddCommand.Instance.ToScript(intLCls);
			ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

			
			// The last row becomes the selection, which regenerates the course function once more.
			SelectedIntervalLoadCaseVM = IntervalLoadCaseVMs.LastOrDefault();
			UpdateLoadCaseList();
			// Each row was validated before its load case reached the interval, so the last one is
			// checked here, as a single add does.
			TaskVM.ValidateIntervals();
		}
		/// <summary>
		/// Adding all load cases at once is allowed only while the interval has none, so no
		/// duplicates can arise, and there is a load case to add.
		/// </summary>
		public Boolean AddAllLoadCasesCanExecute(object param) => (IntervalLoadCaseVMs.Count == 0 && LoadCaseList.Count > 0);

		#endregion
		
		#region DeleteLoadCaseCommand

		public RelayCommand DeleteLoadCaseCommand { get; set; }

		/// <summary>
		/// The deletion is scripted while the row still belongs to the interval. The row is then
		/// removed from the model list and the view model collection, and its neighbour is
		/// selected: the row that moved into its index, or the previous one when it was last.
		/// Example: deleting index 2 of 3 rows selects index 1, deleting index 0 of 3 selects the
		/// new index 0, and deleting the only row leaves no selection.
		/// </summary>
		void deleteLoadCaseVM(AmIntervalLoadCaseViewModel viewModel)
		{
			var script = IntervalLoadCaseDeleteCommand.Instance.ToScript(viewModel.IntervalLoadCase);
			ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

			var index = IntervalLoadCaseVMs.IndexOf(viewModel);

			Interval.IntervalLoadCases.Remove(viewModel.IntervalLoadCase);
			IntervalLoadCaseVMs.Remove(viewModel);

			if (index == IntervalLoadCaseVMs.Count)
			{
				if (index == 0)
					SelectedIntervalLoadCaseVM = null;
				else
					SelectedIntervalLoadCaseVM = IntervalLoadCaseVMs[index - 1];
			}
			else
				SelectedIntervalLoadCaseVM = IntervalLoadCaseVMs[index];
		}

		/// <summary>
		/// Accepts any sequence of row view models; other parameter types do nothing. ToArray
		/// copies the sequence first, so removing rows cannot change a sequence backed by a live
		/// collection while it is enumerated. LoadCaseList is rebuilt once after all deletions, so
		/// the freed load cases are offered again.
		/// </summary>
		public void DeleteLoadCaseExecute(object param)
		{
			if (param is IEnumerable<AmIntervalLoadCaseViewModel>)
			{
				var ls = param as IEnumerable<AmIntervalLoadCaseViewModel>;
				if (ls.Count() > 0)
				{
					foreach (var viewModel in ls.ToArray())
					{
						deleteLoadCaseVM(viewModel);
					}
					UpdateLoadCaseList();
				}
			}
		}

		/// <summary>
		/// Disabled while a Restart-type row is selected, so such rows cannot be deleted through
		/// this command.
		/// </summary>
		public Boolean DeleteLoadCaseCanExecute(object param) => (IntervalLoadCaseVMs.Count() != 0) &&
																 (SelectedIntervalLoadCaseVM != null) &&
																 (SelectedIntervalLoadCaseVM.IntervalLoadCase.LoadCase.LoadType != LoadType.Restart);

		#endregion

		#region Construction Process Command

		public RelayCommand AddConstructionProcessCommand { get; set; }

		/// <summary>
		/// Requires at least one element type in the data center; otherwise an error box is shown
		/// and nothing is added. The new row is added to both lists, selected and scripted, and
		/// intervals are revalidated. UpdateLoadCaseList refreshes the offered load cases and the
		/// command states.
		/// </summary>
		public void AddConstructionProcessExecute(object param)
		{
			if (DataCenter.Instance.ElementTypes.Count() > 0)
			{
				var iLCpVM = new AmIntervalConstructionProcessViewModel(this);

				IntervalConstructionProcessVMs.Add(iLCpVM);
				Interval.ConstructionProcesses.Add(iLCpVM.ConstructionProcess);

				SelectedIntervalConstructionProcessVM = iLCpVM;
				UpdateLoadCaseList();

				var script = IntervalConstructionProcessAddCommand.Instance.ToScript(iLCpVM.ConstructionProcess);
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

				TaskVM.ValidateIntervals();
			}
			else
			{
				RegularMessages.ErrorNotFoundMaterialOrElementType(true, MessageDisplayType.Box);
			}
		}

		public RelayCommand DeleteConstructionProcessCommand { get; set; }

		/// <summary>
		/// Acts on the selected row, not on the parameter. The deletion is scripted first, then the
		/// row is removed and a neighbour reselected with the same index rule as deleteLoadCaseVM.
		/// </summary>
		public void DeleteConstructionProcessExecute(object param)
		{
			if (SelectedIntervalConstructionProcessVM != null)
			{
				var script = IntervalConstructionProcessDeleteCommand.Instance.ToScript(SelectedIntervalConstructionProcessVM.ConstructionProcess);
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

				var index = IntervalConstructionProcessVMs.IndexOf(SelectedIntervalConstructionProcessVM);

				Interval.ConstructionProcesses.Remove(SelectedIntervalConstructionProcessVM.ConstructionProcess);
				IntervalConstructionProcessVMs.Remove(SelectedIntervalConstructionProcessVM);

				if (index == IntervalConstructionProcessVMs.Count)
				{
					if (index == 0)
						SelectedIntervalConstructionProcessVM = null;
					else
						SelectedIntervalConstructionProcessVM = IntervalConstructionProcessVMs[index - 1];
				}
				else
					SelectedIntervalConstructionProcessVM = IntervalConstructionProcessVMs[index];
				UpdateLoadCaseList();
			}
		}

		public Boolean DeleteConstructionProcessCanExecute(object param) => (IntervalConstructionProcessVMs.Count() != 0) &&
																 (SelectedIntervalConstructionProcessVM != null);

		#endregion

		#region Construction Definition
		public RelayCommand AddConstructionDefinitionCommand { get; set; }
		/// <summary>
		/// Requires at least one construction process in the data center; otherwise an error box is
		/// shown. After the row joins both lists and is selected,
		/// TaskVM.UpdateAllIntervalConstructionDefinitionVMs runs before scripting, because each
		/// interval's list includes copies of earlier intervals' rows.
		/// </summary>
		public void AddConstructionDefinitionExecute(object param)
		{
			if (DataCenter.Instance.AmConstructionProcesses.Count() > 0)
			{
				var iLCdVM = new AmIntervalConstructionDefinitionViewModel(this);

				IntervalConstructionDefinitionVMs.Add(iLCdVM);
				Interval.ConstructionDefinitions.Add(iLCdVM.ConstructionDefinition);

				SelectedIntervalConstructionDefinitionVM = iLCdVM;
				TaskVM.UpdateAllIntervalConstructionDefinitionVMs();
				var script = IntervalConstructionDefinitionAddCommand.Instance.ToScript(iLCdVM.ConstructionDefinition);
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

				TaskVM.ValidateIntervals();
			}
			else
			{
				string message = "There is no construction process.";
				string details = "There is no construction process in project. Create at least one construction process and retry.";
				RegularMessages.MessageToMLCenterOrShowBox(message, details, MessageDisplayType.Box, MessageType.Error);

			}
		}

		public RelayCommand DeleteConstructionDefinitionCommand { get; set; }

		/// <summary>
		/// Works on the selected row. The neighbour is chosen by the same index rule as
		/// deleteLoadCaseVM, applied to the list after
		/// TaskVM.UpdateAllIntervalConstructionDefinitionVMs has run.
		/// </summary>
		public void DeleteConstructionDefinitionExecute(object param)
		{
			if (SelectedIntervalConstructionDefinitionVM != null)
			{
				var script = IntervalConstructionDefinitionDeleteCommand.Instance.ToScript(SelectedIntervalConstructionDefinitionVM.ConstructionDefinition);
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

				var index = IntervalConstructionDefinitionVMs.IndexOf(SelectedIntervalConstructionDefinitionVM);

				Interval.ConstructionDefinitions.Remove(SelectedIntervalConstructionDefinitionVM.ConstructionDefinition);
				IntervalConstructionDefinitionVMs.Remove(SelectedIntervalConstructionDefinitionVM);
				TaskVM.UpdateAllIntervalConstructionDefinitionVMs();
				if (index == IntervalConstructionDefinitionVMs.Count)
				{
					if (index == 0)
						SelectedIntervalConstructionDefinitionVM = null;
					else
						SelectedIntervalConstructionDefinitionVM = IntervalConstructionDefinitionVMs[index - 1];
				}
				else
					SelectedIntervalConstructionDefinitionVM = IntervalConstructionDefinitionVMs[index];
				UpdateLoadCaseList();
			}
		}

		public Boolean DeleteConstructionDefinitionCanExecute(object param) => (IntervalConstructionDefinitionVMs.Count() != 0) &&
														 (SelectedIntervalConstructionDefinitionVM != null);

		#endregion

		/// <summary>
		/// Validation uses the rule set and label set exposed by the Interval model rather than
		/// sets defined in this class.
		/// </summary>
		protected override void SetRules() => _rules = Interval.Rules;

		protected override void SetLabels() => _propertyLabels = Interval.PropertyLabels;

		/// <summary>
		/// Every PropertyChanged raised by this object, except HasErrors, validates that property
		/// name, so each setter's RaisePropertyChanged also runs validation for the name it raises.
		/// </summary>
		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "HasErrors")
				return;

			Validate(e.PropertyName);
		}

		/// <summary>
		/// ActiveState.ValidatedObject points at the Interval only during the base call and is
		/// cleared before the rows validate. Because each row's ValidateAll() is written before
		/// &amp;&amp; ret, every row is validated even after a failure; ret &amp;&amp;
		/// row.ValidateAll() would short-circuit and skip the remaining rows.
		/// </summary>
		public override bool ValidateAll()
		{
			ActiveState.ValidatedObject = Interval;
			var ret = base.ValidateAll();
			ActiveState.ValidatedObject = null;

			foreach (var ilVM in IntervalLoadCaseVMs)
			{
				ret = ilVM.ValidateAll() && ret;
			}

			foreach (var cpVM in IntervalConstructionProcessVMs)
			{
				ret = cpVM.ValidateAll() && ret;
			}

			foreach (var cdVM in IntervalConstructionDefinitionVMs)
			{
				ret = cdVM.ValidateAll() && ret;
			}

			return ret;
		}

		/// <summary>
		/// Puts the same ActiveState.ValidatedObject scope as ValidateAll around the validation of
		/// a single property.
		/// </summary>
		public override bool Validate(string propertyName, object propertyValue = null)
		{
			ActiveState.ValidatedObject = Interval;
			var ret = base.Validate(propertyName, propertyValue);
			ActiveState.ValidatedObject = null;

			return ret;
		}
	}
}
